using System;
using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Payment access. No cache is cleared here, because these results are never read through a
    /// named cached list.
    /// </summary>
    public class RefSourcePayments : DataAccessObject, IRefSourcePayments  {
        ///<summary>
        ///Get records for list view based on item Id (RefSource or Object)
        ///specified in parameters.
        ///</summary>
        ///<param name="nRefSourceId">RefSourceId</param>
        ///<param name="nType">Type</param>
        public DataSet GetForListView(int nRefSourceId, int nType) {
            // The type value picks which id the list is keyed by, as the summary above describes.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCEPAYMENTS_NREFSOURCEID, nRefSourceId },
                { FIELD_REFSOURCEPAYMENTS_NTYPE, nType }
            };

            // Parameters go with GET to the list view subpath.
            var result = Client.GetDataSet(DB_SP_REFSOURCEPAYMENTS + "/GetForListView", "GET", postData);
            return result;
        } 
        ///<summary>
        ///Update record in RefSourcePayment DB table by PaymentId specified in
        ///parameters. Insert if PaymentId doesn't existed.
        ///</summary>
        ///<param name="nPaymentId">PaymentId</param>
        ///<param name="nRefSourceId">RefSourceId</param>
        ///<param name="nObjectId">ObjectId</param>
        ///<param name="paymentDate">PaymentDate</param>
        ///<param name="paymentAmount">PaymentAmount</param>
        public int InsertUpdate(int nPaymentId, int nRefSourceId, int nObjectId, DateTime paymentDate, double paymentAmount) {
            // The id and amount are sent as given; the service decides whether to insert or
            // update.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCEPAYMENTS_NPAYMENTID, nPaymentId },
                { FIELD_REFSOURCEPAYMENTS_NREFSOURCEID, nRefSourceId },
                { FIELD_REFSOURCEPAYMENTS_NOBJECTID, nObjectId },
                { FIELD_REFSOURCEPAYMENTS_PAYMENTDATE, paymentDate },
                { FIELD_REFSOURCEPAYMENTS_PAYMENTAMOUNT, paymentAmount }
            };

            // Returns the int result from the service, and no cache is cleared afterwards.
            return Client.Execute<int>(DB_SP_REFSOURCEPAYMENTS, "POST", postData);
        } 
    }
}
