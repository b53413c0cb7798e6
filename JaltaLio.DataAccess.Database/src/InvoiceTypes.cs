using System.Data;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
    /// <summary>Class providing data access operations for InvoiceTypes.</summary>
    public class InvoiceTypes : DataAccessObject, IInvoiceTypes {

        // Invoice type ids of the InvoiceTypes table, numbered as BillingInvoiceTypes.GetInvoiceTypeNumber
        // numbers them: 0 immediate sale, 1 prepaid packages, 2 surgery, 3 gift card, 4 and 5 insurance, 6 membership.
        public const int Sale = 0, Bill = 0, Patient = 0, Cash = 0;
        public const int SalesPackage = 1, Prepayment = 1, CashType1 = 1;
        public const int Service = 2, Superbill = 2, Consignment = 2, CreditMemo = 2, CashType2 = 2;
        public const int GiftCard = 3, GiftCertificate = 3, NoInvoice = 3;
        public const int Insurance = 4;
        public const int InsuranceInstitutional = 5;
        public const int Membership = 6;
        // Not one of the seven types above, so the next number.
        public const int Expense = 7;

        /// <summary>
        /// The table name carries a prefix placeholder that the client resolves to the shared
        /// tables.
        /// </summary>
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}InvoiceTypes");
        }
    }
}
