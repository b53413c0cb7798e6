/*
 * Carries the data for a prefill request as plain settable properties: merchant and partner
 * identifiers, customer name, address, phones, and amounts, with no validation or defaults.
 */
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class PrefillRequest
    {
        public string merchantNumber { get; set; }
        public string partnerCode { get; set; }
        public string landingPage { get; set; }
        public string recordID { get; set; }
        public string invoiceNumber { get; set; }
        public string serviceType { get; set; }
        public string clientFName { get; set; }
        public string clientLName { get; set; }
        public string clientMName { get; set; }
        public string aptNumber { get; set; }
        public string mailingAddress1 { get; set; }
        public string zipcode { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string homePhone { get; set; }
        public string cellPhone { get; set; }
        public string workPhone { get; set; }
        /// <summary>
        /// Stored as a string; no date format is enforced here.
        /// </summary>
        public string dateOfBirth { get; set; }
        public string ssnITIN { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Purchase and refund amounts are strings, so any formatting or parsing is left to
        /// callers.
        /// </summary>
        public string purchaseAmt { get; set; }
        public string refundAmt { get; set; }
        public string practiceMemo { get; set; }
        public string promoCode { get; set; }
        public string userName { get; set; }
        /// <summary>
        /// The only numeric field; it is nullable, so leaving it unset is distinct from zero.
        /// </summary>
        public double? estimatedFeeAmount { get; set; }
        public string oldRefId { get; set; }
    }
}
