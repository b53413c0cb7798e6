/*
 * Declares one Insert linking an appointment change id to an office appointment id.
 */
namespace JaltaLio.DataAccess
{
    public interface IOfficeApptExceptionsChanges : IDataAccessObject
    {
        void Insert(int nApptChangeId, int nOfficeApptId);
    }
}
