/*
 * Logs Payrix payment requests and their outcomes for the logged-in practice. Insert records a
 * request, with RequestDate taken from the database clock. Later calls fill in the same row by its
 * Id: Update adds the response and the error state, UpdatePatientBill adds the bill and payment
 * ids, and the two UpdateTerminalPayment overloads add terminal status fields and the transaction
 * reference. GetById and GetRequestTerminalById read the row back.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PayrixTransactions : DataAccessObject, IPayrixTransactions
    {
        #region SELECTS

        /// <summary>
        /// Returns every column of the transaction row with the given Id.
        /// </summary>
        public DataRow GetById(int nId)
        {
            string strQuery =
                @"SELECT * FROM {PracticesPrefix}PayrixTransactions WHERE Id = ?id;";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?id", nId } };

            return Client.GetDataRow(strQuery, diPars);
        }

        /// <summary>
        /// Reads only the stored RequestTerminal value for that row.
        /// </summary>
        public string GetRequestTerminalById(int nId)
        {
            string strQuery =
                @"SELECT RequestTerminal FROM {PracticesPrefix}PayrixTransactions WHERE Id = ?id;";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?id", nId } };

            return Client.GetValue<string>(strQuery, diPars);
        }

        #endregion SELECTS

        #region INSERTS
        /// <summary>
        /// Stores the request fields as given, tags the row with Client.LoggedPracticeId, and
        /// returns the result of Client.Execute for the insert.
        /// </summary>
        public int Insert(string strRequestType,
                          string strRequestFirst,
                          string strRequestLast,
                          string strRequestEmail,
                          string strRequestCustomerId,
                          string strRequestPaymentMethod,
                          string strRequestPaymentNumberMasked,
                          string strRequestMerchant,
                          string strRequestTerminal,
                          string strRequestCreditCardToken,
                          string strRequestTransactionId,
                          double dRequestTotal)
        {
            // The response columns are left out here; only the update methods below write them.
            string strQuery =
                @"INSERT INTO {PracticesPrefix}PayrixTransactions (PracticeId, RequestDate, RequestType, RequestFirst, RequestLast, RequestEmail, RequestCustomerId, RequestPaymentMethod, RequestPaymentNumberMasked, RequestMerchant, RequestTerminal, RequestCreditCardToken, RequestTransactionId, RequestTotal) VALUES (?PracticeId, NOW(), ?RequestType, ?RequestFirst, ?RequestLast, ?RequestEmail, ?RequestCustomerId, ?RequestPaymentMethod, ?RequestPaymentNumberMasked, ?RequestMerchant, ?RequestTerminal, ?RequestCreditCardToken, ?RequestTransactionId, ?RequestTotal);";

            // Each key must match a ?Name marker in the query text exactly, leading question mark
            // included.
            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?PracticeId", Client.LoggedPracticeId},
                {"?RequestType", strRequestType},
                {"?RequestFirst", strRequestFirst},
                {"?RequestLast", strRequestLast},
                {"?RequestEmail", strRequestEmail},
                {"?RequestCustomerId", strRequestCustomerId},
                {"?RequestPaymentMethod", strRequestPaymentMethod},
                {"?RequestPaymentNumberMasked", strRequestPaymentNumberMasked},
                {"?RequestMerchant", strRequestMerchant},
                {"?RequestTerminal", strRequestTerminal},
                {"?RequestCreditCardToken", strRequestCreditCardToken},
                {"?RequestTransactionId", strRequestTransactionId},
                {"?RequestTotal", dRequestTotal},
            };

            return Client.Execute(strQuery, diPars);
        }

        /// <summary>
        /// Records the response against an earlier request row and stamps ResponseDate with the
        /// database time.
        /// </summary>
        public void Update(int nPayrixTransactionId, string strResponseId, string strResponseToken, string strErrors)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}PayrixTransactions SET ResponseDate=NOW(), ResponseId=?ResponseId, ResponseToken=?ResponseToken, Error=?Error, ErrorMessage=?ErrorMessage WHERE Id = ?PayrixTransactionId;";

            // Error is derived from strErrors: an empty string stores false and any text stores
            // true, so "Declined" sets Error true and ErrorMessage "Declined"; strErrors must not
            // be null, because its Length is read.
            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?PayrixTransactionId", nPayrixTransactionId},
                {"?ResponseId", strResponseId},
                {"?ResponseToken", strResponseToken},
                {"?Error", (strErrors.Length > 0)},
                {"?ErrorMessage", strErrors},
            };

            // An Id with no matching row updates nothing.
            Client.Execute(strQuery, diPars);
        }        

        /// <summary>
        /// Links the transaction row to the given patient bill and bill payment ids and leaves the
        /// other columns unchanged.
        /// </summary>
        public void UpdatePatientBill(int nPayrixTransactionId, int nPatientBillId, int nPatientBillPaymentId)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}PayrixTransactions SET PatientBillId = ?PatientBillId, PatientBillPaymentId = ?PatientBillPaymentId WHERE Id = ?PayrixTransactionId;";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?PayrixTransactionId", nPayrixTransactionId},
                {"?PatientBillId", nPatientBillId},
                {"?PatientBillPaymentId", nPatientBillPaymentId},
            };

            Client.Execute(strQuery, diPars);
        }

        /// <summary>
        /// Writes the terminal's reported status, approval, signature and tip as integers;
        /// strStatus is an int and goes into ResponseStatus.
        /// </summary>
        public void UpdateTerminalPayment(int nPayrixTransactionId, int strStatus, int nApproved, int nSignature, int nTip)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}PayrixTransactions SET ResponseStatus=?ResponseStatus, ResponseApproved=?ResponseApproved, ResponseSignature=?ResponseSignature, ResponseTip=?ResponseTip WHERE Id = ?PayrixTransactionId;";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?PayrixTransactionId", nPayrixTransactionId},
                {"?ResponseStatus", strStatus},
                {"?ResponseApproved", nApproved},
                {"?ResponseSignature", nSignature},
                {"?ResponseTip", nTip},
            };

            Client.Execute(strQuery, diPars);
        }

        /// <summary>
        /// This overload stores only the transaction reference text in ResponseTxn and leaves the
        /// other terminal fields untouched.
        /// </summary>
        public void UpdateTerminalPayment(int nPayrixTransactionId, string strTxn)
        {
            string strQuery =
                @"UPDATE {PracticesPrefix}PayrixTransactions SET ResponseTxn=?ResponseTxn WHERE Id = ?PayrixTransactionId;";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?PayrixTransactionId", nPayrixTransactionId},
                {"?ResponseTxn", strTxn},
            };

            Client.Execute(strQuery, diPars);
        }                
        #endregion INSERTS
    }
}
