/*
 * Declares sliding commission tiers, each a percent with start and end doubles, listed and deleted
 * by commission id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;
    using System.Data.SqlClient;

    public interface IUserCommissionSliding : IDataAccessObject
    {
        int Insert(int nUserCommissionId, double dPercent, double dSlidingStart, double dSlidingEnd);
        void Delete(int nUserCommissionId);
        DataSet GetByUserCommissionId(int nUserCommissionId);
    }
}
