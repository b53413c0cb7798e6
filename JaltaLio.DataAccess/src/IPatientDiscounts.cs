/*
 * Declares the data-access contract for discounts applied across a whole bill or quote, chosen by
 * id and nBillQuoteFlag. It covers bulk insert and delete, plus reads filtered by charge detail or
 * by bill.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientDiscounts : IDataAccessObject
    {
        /// <summary>
        /// An insert that returns a DataSet rather than an id, so callers get rows back from the
        /// same call.
        /// </summary>
        DataSet InsertPatientBillQuoteDiscountAll(int nPatientBillQuoteId, int nBillQuoteFlag, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        void DeletePatientBillQuoteDiscountAll(int nPatientBillQuoteId, int nBillQuoteFlag, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Has the same signature as GetAll, so the method name alone selects the result.
        /// </summary>
        DataSet GetByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId);

        DataSet GetAll(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId);

        DataTable GetAllByPatientBillId(int nPatientBillId);
    }
}
