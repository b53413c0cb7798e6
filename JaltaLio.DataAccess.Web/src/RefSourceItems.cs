/*
 * Wraps the RefSourceItems web resource: Get reads the whole set by name, GetById fetches one row
 * by a two-part key, and Insert and Update send the row's fields. Both writes clear the cache
 * entry stored under the same resource name that Get reads.
 */
using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    public class RefSourceItems : DataAccessObject, IRefSourceItems  {
        public DataSet Get() { return Client.GetDataSetByName(DB_SP_REFSOURCEITEMS); } 
        ///<summary>
        ///Fetch record from RefSourceItems DB table by RefSourceId and
        ///RefSourceItemId specified.
        ///</summary>
        ///<param name="nRefSourceId">RefSourceId</param>
        ///<param name="nRefSourceItemId">RefSourceItemId</param>
        public DataRow GetById( int nRefSourceId, int nRefSourceItemId ) {
            // Both ids are sent, so a lookup needs the parent RefSource id as well as the item's
            // own id.
            var getParams = new Dictionary<string, object>() {
                { FIELD_REFSOURCEITEMS_NREFSOURCEID, nRefSourceId },
                { FIELD_REFSOURCEITEMS_NREFSOURCEITEMID, nRefSourceItemId }
            };

            return Client.GetDataRow(DB_SP_REFSOURCEITEMS, Common.HttpMethods.GET, getParams);
        }
        ///<summary>
        ///Insert record into RefSourceItems DB table.
        ///</summary>
        ///<param name="nRefSourceId">RefSourceId</param>
        ///<param name="strItemName">ItemName</param>
        ///<param name="nOrderNum">OrderNum</param>
        ///<param name="bDisabled">Disabled</param>
        ///<param name="contactId">ContactId</param>
        ///<param name="conversation">Conversation</param>
        public int Insert(
            int nRefSourceId, string strItemName, int nOrderNum, bool bDisabled,
            int contactId, string conversation)
        {
            // The keys come from the shared field-name constants. Renaming a constant changes what
            // the server receives for that value.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCEITEMS_NREFSOURCEID, nRefSourceId },
                { FIELD_REFSOURCEITEMS_STRITEMNAME, strItemName },
                { FIELD_REFSOURCEITEMS_NORDERNUM, nOrderNum },
                { FIELD_REFSOURCEITEMS_BDISABLED, bDisabled },
                { FIELD_REFSOURCEITEMS_CONTACTID, contactId },
                { FIELD_REFSOURCEITEMS_CONVERSATION, conversation }
            };

            // Sends the row with POST and returns whatever integer the endpoint replies with.
            int result = Client.Execute<int>(DB_SP_REFSOURCEITEMS, Common.HttpMethods.POST, postData);
            // Runs only after Execute returns. If the call throws, the cache is left as it was,
            // and when CacheClient is null no cache is touched.
            Client.CacheClient?.ClearCache(DB_SP_REFSOURCEITEMS);
            return result;
        }
        ///<summary>
        ///Update record in RefSourceItems DB table by RefSourceId and
        ///RefSourceItemId specified in parameters.
        ///</summary>
        ///<param name="nRefSourceItemId">RefSourceItemId</param>
        ///<param name="strItemName">ItemName</param>
        ///<param name="nOrderNum">OrderNum</param>
        ///<param name="bDisabled">Disabled</param>
        ///<param name="contactId">ContactId</param>
        ///<param name="conversation">Conversation</param>
        public void Update(
            int nRefSourceItemId, string strItemName, int nOrderNum, bool bDisabled,
            int contactId, string conversation)
        {
            // Unlike Insert, this sends no RefSourceId, so the row is identified only by
            // nRefSourceItemId.
            var postData = new Dictionary<string, object>() {
                { FIELD_REFSOURCEITEMS_NREFSOURCEITEMID, nRefSourceItemId },
                { FIELD_REFSOURCEITEMS_STRITEMNAME, strItemName },
                { FIELD_REFSOURCEITEMS_NORDERNUM, nOrderNum },
                { FIELD_REFSOURCEITEMS_BDISABLED, bDisabled },
                { FIELD_REFSOURCEITEMS_CONTACTID, contactId },
                { FIELD_REFSOURCEITEMS_CONVERSATION, conversation }
            };

            // PUT to the same route Insert posts to, with no result read back.
            Client.Execute(DB_SP_REFSOURCEITEMS, Common.HttpMethods.PUT, postData);
            Client.CacheClient?.ClearCache(DB_SP_REFSOURCEITEMS);
        }
    }
}
