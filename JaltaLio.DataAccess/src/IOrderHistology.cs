/*
 * Declares one read that returns an order's histology data as a DataSet.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderHistology : IDataAccessObject
    {
        System.Data.DataSet GetByOrderId(int nOrderId);
    }
}
