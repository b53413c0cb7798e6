using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Web-service access to referral sources. Writes clear the referral source cache.
    /// </summary>
    public class RefSource : DataAccessObject, IRefSource  {
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_REFSOURCE); } 
        ///<summary>
        ///Fetch record from RefSource DB table by RefSourceId specified.
        ///</summary>
        ///<param name="nRefSourceId">RefSourceId</param>
        public DataRow GetById( int nRefSourceId ) {
            // Fetches a single row through the same resource name, filtered by the id parameter.
            var getParams = new Dictionary<string, object>() {
                { FIELD_REFSOURCE_NREFSOURCEID, nRefSourceId }
            };

            return Client.GetDataRow(DB_SP_REFSOURCE, Common.HttpMethods.GET, getParams);
        }
        ///<summary>
        ///Insert record into RefSource DB table.
        ///</summary>
        ///<param name="strLabel">Label</param>
        ///<param name="strDesc">Desc</param>
        ///<param name="nReferralType">ReferralType</param>
        ///<param name="bDisabled">Disabled</param>
        public int Insert(string strLabel, string strDesc, int nReferralType, bool bDisabled) {
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCE_STRLABEL, strLabel },
                { FIELD_REFSOURCE_STRDESC, strDesc },
                { FIELD_REFSOURCE_NREFERRALTYPE, nReferralType },
                { FIELD_REFSOURCE_BDISABLED, bDisabled }
            };

            // Uses the shared POST method constant rather than a literal string.
            int result = Client.Execute<int>(DB_SP_REFSOURCE, Common.HttpMethods.POST, postData);
            Client.CacheClient?.ClearCache(DB_SP_REFSOURCE);

            return result;
        }
        ///<summary>
        ///Update record in RefSource DB table by RefSourceId specified in
        ///parameters.
        ///</summary>
        ///<param name="nRefSourceId">RefSourceId</param>
        ///<param name="strLabel">Label</param>
        ///<param name="strDesc">Desc</param>
        ///<param name="nReferralType">ReferralType</param>
        ///<param name="bDisabled">Disabled</param>
        public void Update( int nRefSourceId, string strLabel, string strDesc, int nReferralType, bool bDisabled ) {
            // The update sends every field, so the label, description, type and disabled flag are
            // all overwritten.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCE_NREFSOURCEID, nRefSourceId },
                { FIELD_REFSOURCE_STRLABEL, strLabel },
                { FIELD_REFSOURCE_STRDESC, strDesc },
                { FIELD_REFSOURCE_NREFERRALTYPE, nReferralType },
                { FIELD_REFSOURCE_BDISABLED, bDisabled }
            };

            Client.Execute(DB_SP_REFSOURCE, Common.HttpMethods.PUT, postData);
            Client.CacheClient?.ClearCache(DB_SP_REFSOURCE);
        }
    }
}
