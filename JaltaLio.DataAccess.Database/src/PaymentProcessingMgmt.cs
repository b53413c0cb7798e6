/*
 * Keeps an append-only log of payment-processing status per payment type and machine. Insert adds
 * a row stamped with the logged-in user and NOW(), and GetStatusByPaymentType reads back the
 * newest status for that pair. Changing a status therefore means inserting a new row, not updating
 * an old one.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class PaymentProcessingMgmt : DataAccessObject, IPaymentProcessingMgmt
    {
        public PaymentProcessingMgmt() { }

        // Payment type 1 and status 1 (pre processing, a cash drawer is required), as the membership refund checks them.
        public const int PaymentTypeAsInvoicePayment = 1;
        /// <summary>
        /// Pre has the value 1, matching status 1 described in the comment above.
        /// </summary>
        public enum PaymentProcessingModes { Pre = 1 }

        public int Insert(int nNewStatus, int nPaymentType, string strMachineName)
        {
            string strSQL3 =
                "INSERT INTO paymentprocessingmgmt (paymenttype, status, machinename, userid, createddatetime) " +
                "VALUES (?paymenttype, ?status, ?machinename, ?userid, NOW());";
            var strSQLParams3 = new Dictionary<string, object>()
            {
                {"?paymenttype", nPaymentType},
                {"?status", nNewStatus},
                {"?machinename", strMachineName},
                { "?userid", Client.LoggedUserId }
            };
            return Client.Execute(strSQL3, strSQLParams3);
        }

        public int GetStatusByPaymentType(int nPaymentType, string strMachineName)
        {
            // The newest row is chosen by highest paymentprocessingmgmtid, not by createddatetime,
            // and LIMIT 1 keeps only that row.
            string strSQL = "SELECT status FROM paymentprocessingmgmt WHERE paymenttype = ?paymenttype AND machinename = ?machinename ORDER BY paymentprocessingmgmtid DESC LIMIT 1;";
            var strSQLParams = new Dictionary<string, object>()
            {
                {"?paymenttype", nPaymentType},
                {"?machinename", strMachineName}
            };

            return Client.GetValue<int>(strSQL, strSQLParams);
        }
    }
}
