/*
 * Logs card payment attempts to a gateway in the PayeezyTransactions table, building one row per
 * attempt in stages. Insert writes the request details, Update writes the gateway response onto
 * that same row by id, and UpdatePatientBill then links the row to the bill and payment it
 * settled. GetById reads a row back. The calls run in that order, and each later step is keyed by
 * the row id.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class PayeezyTransactions : DataAccessObject, IPayeezyTransactions
    {
        public PayeezyTransactions() { }

        /// <summary>
        /// The id is the gateway log row id, not the gateway's own transaction id.
        /// </summary>
        public DataRow GetById(int nPayeezyTransactionId)
        {
            // SELECT * returns every column of the log row, request, response and bill links
            // alike, so callers read fields by column name rather than by position.
            var strSQL = "SELECT * FROM PayeezyTransactions WHERE id = ?PayeezyTransactionId;";

            var strSQLWhereParams = new Dictionary<string, object> {
                {"?PayeezyTransactionId",                   nPayeezyTransactionId },
            };

            return Client.GetDataRow(strSQL, strSQLWhereParams);
        }

        /// <summary>
        /// Written before the gateway call, so every attempt leaves a row even if no response ever
        /// arrives. The caller keeps the returned value to pass to Update.
        /// </summary>
        public int Insert(DateTime dtRequest, string strRequestCreditCardType, string strRequestCreditCardNumberMasked, double dRequestAmount)
        {
            // Only the request columns are set here, so the response and bill columns stay at
            // their table defaults until Update and UpdatePatientBill run. RequestDate comes from
            // the caller's clock, while Update stamps ResponseDate with the database's NOW(), so
            // the two times may come from different clocks.
            var strSQL = "INSERT INTO PayeezyTransactions (RequestDate, RequestCreditCardType, RequestCreditCardNumberMasked, RequestAmount) " +
                "VALUES (?RequestDate, ?RequestCreditCardType, ?RequestCreditCardNumberMasked, ?RequestAmount);";

            var strSQLParams = new Dictionary<string, object> {
                {"?RequestDate",                        dtRequest },
                {"?RequestCreditCardType",              strRequestCreditCardType },
                {"?RequestCreditCardNumberMasked",      strRequestCreditCardNumberMasked },
                {"?RequestAmount",                      dRequestAmount }
            };

            // The value from Execute is returned unchanged.
            return Client.Execute(strSQL, strSQLParams);
        }

        /// <summary>
        /// Fills in the gateway response on the row created by Insert. ResponseDate is set by the
        /// server.
        /// </summary>
        public void Update(int nPayeezyTransactionId, string strMethod, string strAmount, string strCurrency, string strAVS,
            string strCVV2, string strCreditCardType, string strCreditCardNumberMasked, string strTransactionStatus,
            string strValidationStatus, string strTransactionType, string strTransactionId, string strBankResponseCode,
            string strBankResponseMessage, string strGatewayResponseCode, string strGatewayResponseMessage,
            string strCorrelationId, string strTransactionTag, int nCreditCardId, string strErrors)
        {
            // Every response column is overwritten on each call, so a second Update for the same
            // id replaces the first response rather than merging with it. PatientBillId and
            // PatientBillPaymentId are not in this SET list, so links written by UpdatePatientBill
            // survive a later Update.
            var strSQL = "UPDATE PayeezyTransactions SET ResponseDate=NOW(), Method=?Method, Amount=?Amount, Currency=?Currency, AVS=?AVS, CVV2=?CVV2, " +
                "CreditCardType=?CreditCardType, CreditCardNumberMasked=?CreditCardNumberMasked, TransactionStatus=?TransactionStatus, ValidationStatus=?ValidationStatus, " +
                "TransactionType=?TransactionType, TransactionId=?TransactionId, BankResponseCode=?BankResponseCode, BankResponseMessage=?BankResponseMessage, " +
                "GatewayResponseCode=?GatewayResponseCode, GatewayResponseMessage=?GatewayResponseMessage, CorrelationId=?CorrelationId, TransactionTag=?TransactionTag, " +
                "CreditCardId=?CreditCardId, Error=?Error, ErrorMessage=?ErrorMessage " +
                "WHERE Id = ?PayeezyTransactionId;";

            // The Error flag is derived from strErrors: an empty string stores false, and any
            // text, for example "timeout", stores true along with that text as ErrorMessage.
            // strErrors must not be null, since its Length is read while this dictionary is built.
            // Amount is stored as the string the caller passes, not as a number.
            var strSQLWhereParams = new Dictionary<string, object> {
                {"?PayeezyTransactionId",       nPayeezyTransactionId },
                {"?Method",                     strMethod },
                {"?Amount",                     strAmount },
                {"?Currency",                   strCurrency },
                {"?AVS",                        strAVS },
                {"?CVV2",                       strCVV2 },
                {"?CreditCardType",             strCreditCardType },
                {"?CreditCardNumberMasked",     strCreditCardNumberMasked },
                {"?TransactionStatus",          strTransactionStatus },
                {"?ValidationStatus",           strValidationStatus },
                {"?TransactionType",            strTransactionType },
                {"?TransactionId",              strTransactionId },
                {"?BankResponseCode",           strBankResponseCode },
                {"?BankResponseMessage",        strBankResponseMessage },
                {"?GatewayResponseCode",        strGatewayResponseCode },
                {"?GatewayResponseMessage",     strGatewayResponseMessage },
                {"?CorrelationId",              strCorrelationId },
                {"?TransactionTag",             strTransactionTag },
                {"?CreditCardId",               nCreditCardId },
                {"?Error",                      strErrors.Length > 0 },
                {"?ErrorMessage",               strErrors }
            };

            // An id with no matching row updates nothing, and the response is then not stored
            // anywhere.
            Client.Execute(strSQL, strSQLWhereParams);
        }

        /// <summary>
        /// Links the gateway row to the bill and payment it produced, so a charge can be traced to
        /// the payment entry it settled.
        /// </summary>
        public void UpdatePatientBill(int nPayeezyTransactionId, int nPatientBillId, int nPatientBillPaymentId)
        {
            // Only the two link columns change, so the request and response data already on the
            // row stay as they are.
            var strSQL = "UPDATE PayeezyTransactions SET PatientBillId = ?PatientBillId, PatientBillPaymentId = ?PatientBillPaymentId " +
                "WHERE Id = ?PayeezyTransactionId;";

            var strSQLWhereParams = new Dictionary<string, object> {
                {"?PayeezyTransactionId",               nPayeezyTransactionId },
                {"?PatientBillId",                      nPatientBillId },
                {"?PatientBillPaymentId",               nPatientBillPaymentId }
            };

            Client.Execute(strSQL, strSQLWhereParams);
        }
    }
}
