/*
 * Models a pullback reply as a flat set of string status codes, names and keys, plus a list of
 * per-transaction detail records. PullbackResponse holds that list in transactionDetails, and
 * PullbackResponseTransactionDetails is the element type, with no link back to its parent. Every
 * scalar, including amounts and the transaction date-time, is a string, so callers must parse
 * them.
 */
using System.Collections.Generic;
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class PullbackResponse
    {
        public string responseCode { get; set; }
        public string responseDesc { get; set; }
        public string referenceID { get; set; }
        public string clientFName { get; set; }
        public string clientLName { get; set; }
        public string anlRespCode { get; set; }
        public string qsRespText { get; set; }
        public string qspreApprovalAmt { get; set; }
        public string qsAcceptRespText { get; set; }
        public string authorizationNumber { get; set; }
        public string scResponseCode { get; set; }
        public string scAppKeyNumber { get; set; }
        public string appResponseCode { get; set; }
        public string appKeyNumber { get; set; }
        public string cliStatus { get; set; }
        public string cliKeyNumber { get; set; }
        public string merchantNumber { get; set; }
        public string userName { get; set; }
        public string transactionDateTime { get; set; }
        public string authCode { get; set; }
        /// <summary>
        /// May be null when unset, because this class never creates the list; check for null before
        /// iterating.
        /// </summary>
        public List<PullbackResponseTransactionDetails> transactionDetails { get; set; }
    }

    public class PullbackResponseTransactionDetails
    {
        public string promoCode { get; set; }
        public string practiceMemo { get; set; }
        public string cardHolderFName { get; set; }
        public string cardHolderLName { get; set; }
        public string cardHolderPhone { get; set; }
        /// <summary>
        /// Amounts are strings here as well, matching the request side.
        /// </summary>
        public string purchaseAmount { get; set; }
        public string refundAmount { get; set; }
        public string transactionStatus { get; set; }
        public string transactionID { get; set; }
        public string transactionType { get; set; }
    }
}
