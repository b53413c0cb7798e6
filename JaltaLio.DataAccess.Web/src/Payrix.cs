/*
 * Drives card payments through the Payrix resources of the shared Client. It creates payments,
 * refunds and voids, either directly or through a terminal, lists terminals and reads a terminal
 * payment. Payments are keyed by patient bill id and refunds and voids by patient bill payment id.
 * Every call here, reads included, uses POST. Each result is a DataRow, except the terminal list,
 * which is a DataTable.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Payrix : DataAccessObject, IPayrix
    {
        /// <summary>
        /// Amounts travel as double under the key given. For example, CreatePayment(12, 25.5) sends
        /// patientBillId=12 and paymentAmount=25.5 and returns the single row built from the reply.
        /// </summary>
        public DataRow CreatePayment(int patientBillId, double paymentAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillId", patientBillId },
                { "paymentAmount", paymentAmount }
            };
            return Client.GetDataRow("Payrix/CreatePayment", HttpMethods.POST, parameters);
        }
        /// <summary>
        /// Refund and void take the id of a bill payment rather than of the bill, so they act on
        /// one payment, not on the bill as a whole.
        /// </summary>
        public DataRow CreateRefund(int patientBillPaymentId, double refundAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillPaymentId", patientBillPaymentId },
                { "refundAmount", refundAmount }
            };
            return Client.GetDataRow("Payrix/CreateRefund", HttpMethods.POST, parameters);
        }
        public DataRow CreateVoid(int patientBillPaymentId, double voidAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillPaymentId", patientBillPaymentId },
                { "voidAmount", voidAmount }
            };
            return Client.GetDataRow("Payrix/CreateVoid", HttpMethods.POST, parameters);
        }

        public DataTable GetTerminals(int patientBillId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillId", patientBillId }
            };
            return Client.GetDataTable("Payrix/GetTerminals", HttpMethods.POST, parameters);
        }
        /// <summary>
        /// Adds the terminal string to the bill id and amount. The terminal refund and void below
        /// keep the same parameters as their direct counterparts above.
        /// </summary>
        public DataRow CreateTerminalPayment(int patientBillId, string terminal, double paymentAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillId", patientBillId },
                { "terminal", terminal },
                { "paymentAmount", paymentAmount }
            };
            return Client.GetDataRow("Payrix/CreateTerminalPayment", HttpMethods.POST, parameters);
        }
        /// <summary>
        /// Looks a terminal payment up by payrixTransactionId, a different key from the bill and
        /// payment ids the create calls take.
        /// </summary>
        public DataRow GetTerminalPayment(int payrixTransactionId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "payrixTransactionId", payrixTransactionId }
            };
            return Client.GetDataRow("Payrix/GetTerminalPayment", HttpMethods.POST, parameters);
        }
        public DataRow CreateTerminalRefund(int patientBillPaymentId, double refundAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillPaymentId", patientBillPaymentId },
                { "refundAmount", refundAmount }
            };
            return Client.GetDataRow("Payrix/CreateTerminalRefund", HttpMethods.POST, parameters);
        }
        public DataRow CreateTerminalVoid(int patientBillPaymentId, double voidAmount)
        {
            var parameters = new Dictionary<string, object>
            {
                { "patientBillPaymentId", patientBillPaymentId },
                { "voidAmount", voidAmount }
            };
            return Client.GetDataRow("Payrix/CreateTerminalVoid", HttpMethods.POST, parameters);
        }
    }
}
