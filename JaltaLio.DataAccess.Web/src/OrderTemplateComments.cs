/*
 * Reads and writes order template comments through the inherited Client. Get fetches the full set
 * by name, while Insert (POST) and Update (PUT) send their arguments as a keyed dictionary. Both
 * writes then clear the OrderTemplateComments cache entry, the same name Get reads by, when a
 * CacheClient is present.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplateComments : DataAccessObject, IOrderTemplateComments
    {
        #region IOrderTemplateComments Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplateComments"); return dataSet;
        }

        public int Insert(int nOrderTemplateId, string strCommentName, string strCommentDetail, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateId", nOrderTemplateId },
                { "strCommentName", strCommentName },
                { "strCommentDetail", strCommentDetail },
                { "bDisabled", bDisabled }
            };
            // Execute's integer result is kept in a local so the cache can be cleared before it is
            // returned. If Execute throws, the clear is skipped.
            int result = Client.Execute<int>("OrderTemplateComments", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplateComments", null);
            return result;
        }

        public void Update(int nCommentId, string strCommentName, string strCommentDetail, bool bDisabled)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCommentId", nCommentId },
                { "strCommentName", strCommentName },
                { "strCommentDetail", strCommentDetail },
                { "bDisabled", bDisabled }
            };
            Client.Execute("OrderTemplateComments", "PUT", parameterDictionary);
            // Performs the same clear as Insert, written with the null-conditional operator. The
            // trailing return has no effect.
            this.Client.CacheClient?.ClearCache("OrderTemplateComments", null); return;
        }


        #endregion
    }
}
