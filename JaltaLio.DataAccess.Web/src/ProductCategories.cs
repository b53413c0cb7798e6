/*
 * Reads, inserts and updates the ProductCategories resource through the inherited Client. Each
 * write sends its fields by name and, when a cache client is set, clears the ProductCategories
 * cache entry, whose name is the one Get also uses.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class ProductCategories : DataAccessObject, IProductCategories {
        public ProductCategories() {
        }
        #region IProductCategories implementation

        public DataSet Get() {
            return Client.GetDataSetByName("ProductCategories");
        }

        public int Insert(string strName, bool bDisabled) {
            var p = new Dictionary<string, object>()
            {
                { "strName", strName }, { "bDisabled", bDisabled }
            };
            int result = Client.Execute<int>("ProductCategories", "POST", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProductCategories");

            return result;
        }

        public void Update(int nProductCategoryId, string strName, bool bDisabled) {
            var p = new Dictionary<string, object>()
            {
                { "nProductCategoryId", nProductCategoryId }, { "strName", strName }, { "bDisabled", bDisabled }
            };
            // The name and the disabled flag are always sent together with the id, so neither can
            // be changed here without supplying the other.
            Client.Execute("ProductCategories", "PUT", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProductCategories");
        }

        #endregion
    }
}
