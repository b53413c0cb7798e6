/*
 * Maintains the ordered list of Loinc categories under each order template through the inherited
 * Client. Get loads every category by name. Insert, Update, UpdateMoveUp, UpdateMoveDown and
 * Delete send their ids and nOrderNum in a keyed dictionary with POST, PUT or DELETE. Each write
 * then clears the OrderTemplate_Loinc_Categories cache entry when a CacheClient is set, so that
 * cache name must stay equal to the one Get reads.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplate_Loinc_Categories : DataAccessObject, IOrderTemplate_Loinc_Categories
    {
        #region IOrderTemplate_Loinc_Categories Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplate_Loinc_Categories"); return dataSet;
        }

        /// <summary>
        /// nOrderNum is passed through unchanged; this method computes no position from existing
        /// rows.
        /// </summary>
        public int Insert(int nOrderTemplateID, string strCategoryName, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "strCategoryName", strCategoryName },
                { "nOrderNum", nOrderNum }
            };
            int result = Client.Execute<int>("OrderTemplate_Loinc_Categories", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplate_Loinc_Categories", null);
            return result;
        }

        /// <summary>
        /// Sends only the template id and nOrderNum, with no category id, to the same route as
        /// Insert but with PUT.
        /// </summary>
        public void Update(int nOrderTemplateID, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loinc_Categories", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories", null); return;
        }

        /// <summary>
        /// Move up and move down send the same three keys and differ only in route, so the
        /// direction lies wholly in the route name. nOrderNum is sent as given and is not adjusted
        /// here.
        /// </summary>
        public void UpdateMoveUp(int nOrderTemplateID, int nCategoryID, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "nCategoryID", nCategoryID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loinc_Categories/UpdateMoveUp", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories", null); return;
        }

        public void UpdateMoveDown(int nOrderTemplateID, int nCategoryID, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "nCategoryID", nCategoryID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loinc_Categories/UpdateMoveDown", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories", null); return;
        }

        /// <summary>
        /// Identifies the row by template id and category id together, on the base route with the
        /// DELETE verb.
        /// </summary>
        public void Delete(int nOrderTemplateID, int nCategoryID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateID", nOrderTemplateID },
                { "nCategoryID", nCategoryID }
            };
            Client.Execute("OrderTemplate_Loinc_Categories", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loinc_Categories", null); return;
        }


        #endregion
    }

}
