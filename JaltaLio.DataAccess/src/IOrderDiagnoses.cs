/*
 * Declares reading an order's diagnoses, either as plain data or shaped for a list view.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderDiagnoses : IDataAccessObject
    {
        System.Data.DataSet GetByOrderId(int nOrderId);
        System.Data.DataSet GetByOrderIdForListview(int nOrderId);
    }
}
