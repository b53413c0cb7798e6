/*
 * Fetches the document rows linked to one ReleaseHistory record for a list view. It calls a named
 * sub-route and returns a DataTable instead of a DataSet.
 */
using System.Collections.Generic;
using System.Data;
using static JaltaLio.DataAccess.Web.Common.WebDataAccessUtility;
namespace JaltaLio.DataAccess.Web {
    public class ReleaseDocuments : DataAccessObject, IReleaseDocuments  {
        ///<summary>
        ///Get records for listview by ReleaseHistoryId specified in
        ///parameters.
        ///</summary>
        ///<param name="nReleaseHistoryId">ReleaseHistoryId</param>
        public DataTable GetForListViewByReleaseHistoryId(int nReleaseHistoryId) {
            // The history id is the only filter sent.
            var getParams = new Dictionary<string, object>() {
                { FIELD_RELEASEDOCUMENTS_NRELEASEHISTORYID, nReleaseHistoryId }
            };

            // A read only, so no cache entry is cleared.
            var result = Client.GetDataTable(DB_SP_RELEASEDOCUMENTS + "/GetForListViewByReleaseHistoryId", Common.HttpMethods.GET, getParams);
            return result;
        }
    }
}
