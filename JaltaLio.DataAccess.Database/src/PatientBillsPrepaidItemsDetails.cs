/*
 * Stores the detail rows that tie a charge line and a quantity to a prepaid item on a patient
 * bill, and tracks each row's redemption through ReceivedPatientChargeDetailId. Insert adds rows,
 * and UpdateReceivedPatientChargeDetailIdById moves a row between the unredeemed set (value zero
 * or less) and the redeemed set (a positive value). The unredeemed set is read per bill by
 * GetToRedeemByPatientBillId. The redeemed set is read per bill or per prepaid item by joining to
 * the received charge line and its bill. Every statement goes through Client with ?-named
 * parameters, and each DataSet query names its result table PatientBillsPrepaidItemsDetails.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the PatientBillsPrepaidItemsDetails table; it keeps no state of its own
    /// beyond the inherited Client.
    /// </summary>
    public class PatientBillsPrepaidItemsDetails : DataAccessObject
    {
        /// <summary>
        /// Links a charge line and a quantity to a prepaid item; the return value is whatever
        /// Client.Execute reports.
        /// </summary>
        public int Insert(int nPatientBillsPrepaiditemId, int nPatientChargeDetailId, double dQuantity)
        {
            // ReceivedPatientChargeDetailId is not in the column list, so a new row's redemption
            // state is whatever the table gives that column.
            string strQuery = @"INSERT INTO PatientBillsPrepaidItemsDetails (PatientBillsPrepaiditemId, PatientChargeDetailId, Quantity) VALUES (?PatientBillsPrepaiditemId, ?PatientChargeDetailId, ?Quantity)";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?PatientBillsPrepaiditemId", nPatientBillsPrepaiditemId },
                { "?PatientChargeDetailId", nPatientChargeDetailId  },
                { "?Quantity", dQuantity }
            };

            return this.Client.Execute(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Removes every detail of the prepaid item, redeemed or not, so their links to received
        /// charge lines go with them.
        /// </summary>
        public void DeleteByPatientBillsPrepaiditemId(int nPatientBillsPrepaiditemId)
        {
            string strQuery = @"DELETE FROM PatientBillsPrepaidItemsDetails WHERE PatientBillsPrepaiditemId = ?PatientBillsPrepaiditemId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?PatientBillsPrepaiditemId", nPatientBillsPrepaiditemId }
            };

            this.Client.Execute(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Lists prepaid details not yet redeemed, meaning ReceivedPatientChargeDetailId is zero or
        /// less, together with the redeem date, provider and seller from the parent prepaid item.
        /// </summary>
        public DataSet GetToRedeemByPatientBillId(int nPatientBillId)
        {
            // The WHERE clause filters on the parent item's PatientBillId, so details of all
            // prepaid items on one bill come back together.
            string strQuery = @"SELECT det.Id AS PatientBillsPrepaidItemsDetailsId, det.PatientChargeDetailId, det.Quantity, ppi.RedeemDate, ppi.ProviderId, ppi.SellerId
                        FROM PatientBillsPrepaidItems AS ppi 
                        INNER JOIN PatientBillsPrepaidItemsDetails AS det ON(det.PatientBillsPrepaiditemId = ppi.Id)
                        WHERE ppi.PatientBillId = ?PatientBillId AND det.ReceivedPatientChargeDetailId <= 0";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };

            // The returned DataSet holds a single table named PatientBillsPrepaidItemsDetails;
            // code that reads Tables by that name depends on this last argument.
            return Client.GetDataSet(strQuery, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, null, null, new string[] { "PatientBillsPrepaidItemsDetails" });
        }

        /// <summary>
        /// Return  Destination Invoice ReceivedPatientBillId by PatientBillId(Source) tied to ReceivedPatientChargeDetailId
        /// </summary>
        /// <param name="nPatientBillId"></param>
        /// <returns></returns>
        public DataSet GetTiedToReceivedPatientBillByPatientBillId(int nPatientBillId)
        {
            // Inner joins drop details with no received charge line, so only redeemed details
            // appear, each with the invoice that holds the received line.
            string strQuery = @"SELECT det.Id, det.ReceivedPatientChargeDetailId, ReceivedPatientBill.PatientBillId AS ReceivedPatientBillId 
                        FROM PatientBillsPrepaidItems AS ppi 
                        INNER JOIN PatientBillsPrepaidItemsDetails AS det ON(det.PatientBillsPrepaiditemId = ppi.Id) 
                        INNER JOIN PatientChargeDetail AS ReceivedPatientChargeDetail ON(ReceivedPatientChargeDetail.PatientChargeDetailId = det.ReceivedPatientChargeDetailId) 
                        INNER JOIN PatientBills AS ReceivedPatientBill ON(ReceivedPatientBill.PatientBillId = ReceivedPatientChargeDetail.PatientBillQuoteId) 
                        WHERE ppi.PatientBillId = ?PatientBillId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };

            // Uses the same table name as the other queries, so callers can read any of these
            // DataSets the same way.
            return Client.GetDataSet(strQuery, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, null, null, new string[] { "PatientBillsPrepaidItemsDetails" });
        }

        /// <summary>
        /// Returns the redeemed details of one prepaid item, each with the bill that holds its
        /// received charge line; unredeemed details are left out.
        /// </summary>
        public DataSet GetRedeemedByPatientBillsPrepaidItemId(int nPatientBillsPrepaidItemId)
        {
            // The received bill is reached through the received charge line's PatientBillQuoteId,
            // so ReceivedPatientBillId is that column's value matched to PatientBills. Unlike the
            // per-bill query, this one also filters ReceivedPatientChargeDetailId > 0 explicitly.
            string strQuery = @"SELECT det.Id, det.ReceivedPatientChargeDetailId, ReceivedPatientBill.PatientBillId AS ReceivedPatientBillId 
                        FROM PatientBillsPrepaidItems AS ppi 
                        INNER JOIN PatientBillsPrepaidItemsDetails AS det ON(det.PatientBillsPrepaiditemId = ppi.Id) 
                        INNER JOIN PatientChargeDetail AS ReceivedPatientChargeDetail ON(ReceivedPatientChargeDetail.PatientChargeDetailId = det.ReceivedPatientChargeDetailId) 
                        INNER JOIN PatientBills AS ReceivedPatientBill ON(ReceivedPatientBill.PatientBillId = ReceivedPatientChargeDetail.PatientBillQuoteId) 
                        WHERE ppi.Id = ?PatientBillsPrepaidItemId AND det.ReceivedPatientChargeDetailId > 0";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?PatientBillsPrepaidItemId", nPatientBillsPrepaidItemId }
            };

            // An empty table means the item has no redeemed details, or none whose received line
            // and bill can be joined.
            return Client.GetDataSet(strQuery, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, null, null, new string[] { "PatientBillsPrepaidItemsDetails" });
        }

        /// <summary>
        /// Marks a detail as redeemed by pointing it at the received charge line; a value of zero
        /// or less puts it back in the unredeemed set.
        /// </summary>
        public void UpdateReceivedPatientChargeDetailIdById(int nId, int nReceivedPatientChargeDetailId)
        {
            // The new value is written without checking that the charge line exists, and an Id
            // that matches no row changes nothing.
            string strQuery = @"UPDATE PatientBillsPrepaidItemsDetails SET ReceivedPatientChargeDetailId = ?ReceivedPatientChargeDetailId WHERE Id = ?Id";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>()
            {
                { "?ReceivedPatientChargeDetailId", nReceivedPatientChargeDetailId },
                { "?Id", nId }
            };

            // The affected-row count from Execute is discarded, so a missing Id is not reported to
            // the caller.
            this.Client.Execute(strQuery, dictionaryParameters);
        }
    }
}
