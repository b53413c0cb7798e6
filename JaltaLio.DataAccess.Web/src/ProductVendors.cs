/*
 * Reads and writes the ProductVendors resource through the inherited Client. It clears the
 * ProductVendors cache entry after each insert or delete when a cache client exists;
 * Products.Insert also clears this entry.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web {
    public class ProductVendors : DataAccessObject, IProductVendors {
        public ProductVendors() {
        }
        #region IProductVendors implementation

        public DataSet Get() {
            return Client.GetDataSetByName("ProductVendors");
        }

        public int Insert(int nProductID, int nRecipientId, bool bDefault) {
            var p = new Dictionary<string, object>()
            {
                { "nProductID", nProductID }, { "nRecipientId", nRecipientId }, { "bDefault", bDefault }
            };
            int result = Client.Execute<int>("ProductVendors", "POST", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProductVendors");

            return result;
        }

        /// <summary>
        /// Delete names the row by its product id and recipient id together, not by a single row
        /// id. Its key nRecipientID differs in case from Insert's nRecipientId.
        /// </summary>
        public void Delete(int nProductID, int nRecipientID) {
            var p = new Dictionary<string, object>()
            {
                { "nProductID", nProductID }, { "nRecipientID", nRecipientID }
            };
            Client.Execute("ProductVendors", "DELETE", p);
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("ProductVendors");
        }

        #endregion
    }
}
