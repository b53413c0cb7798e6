/*
 * Maintains the Loinc entries within each category through the inherited Client, following the
 * category class one level down with nCategoryID in place of the template id. Get loads all
 * entries by name. Insert, Update, the two move methods and the two deletes send keyed
 * dictionaries with POST, PUT or DELETE. Each write clears the OrderTemplate_Loincs cache entry
 * once Execute returns and a CacheClient is present.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplate_Loincs : DataAccessObject, IOrderTemplate_Loincs
    {
        #region IOrderTemplate_Loincs Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplate_Loincs"); return dataSet;
        }

        /// <summary>
        /// The pair nCategoryID and nLoincId is what Delete and the move methods later send to name
        /// an entry. Insert returns the integer that Execute&lt;int&gt; yields.
        /// </summary>
        public int Insert(int nCategoryID, int nLoincId, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID },
                { "nLoincId", nLoincId },
                { "nOrderNum", nOrderNum }
            };
            int result = Client.Execute<int>("OrderTemplate_Loincs", "POST", parameterDictionary);
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplate_Loincs", null);
            return result;
        }

        /// <summary>
        /// Sends the category id and nOrderNum alone, without nLoincId.
        /// </summary>
        public void Update(int nCategoryID, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loincs", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loincs", null); return;
        }

        /// <summary>
        /// The direction is carried only by the route: UpdateMoveDown sends the same keys to a
        /// different path.
        /// </summary>
        public void UpdateMoveUp(int nCategoryID, int nLoincId, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID },
                { "nLoincId", nLoincId },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loincs/UpdateMoveUp", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loincs", null); return;
        }

        public void UpdateMoveDown(int nCategoryID, int nLoincId, int nOrderNum)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID },
                { "nLoincId", nLoincId },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("OrderTemplate_Loincs/UpdateMoveDown", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loincs", null); return;
        }

        /// <summary>
        /// Removes one entry, named by its category id and Loinc id.
        /// </summary>
        public void Delete(int nCategoryID, int nLoincId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID },
                { "nLoincId", nLoincId }
            };
            // Clearing follows each delete the same way as the writes above, and is skipped if
            // Execute throws.
            Client.Execute("OrderTemplate_Loincs", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loincs", null); return;
        }

        /// <summary>
        /// Sends only nCategoryID, to its own DeleteDeleteByCategoryId route, whereas Delete also
        /// sends nLoincId.
        /// </summary>
        public void DeleteDeleteByCategoryId(int nCategoryID)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nCategoryID", nCategoryID }
            };
            Client.Execute("OrderTemplate_Loincs/DeleteDeleteByCategoryId", "DELETE", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplate_Loincs", null); return;
        }


        #endregion
    }

}
