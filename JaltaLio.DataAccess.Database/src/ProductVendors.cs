using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the ProductVendors database table.
    /// </summary>
    public class ProductVendors : DataAccessObject, IProductVendors
    {
        /// <summary>
        /// Returns the data table of ProductVendors.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ProductVendors");
        }

        /// <summary>
        /// Add new product's vendor record to database, and return its newly generated key
        /// </summary>
        /// <param name="nProductID">Key or primary ID of various records in the database.</param>
        public int Insert(int nProductID, int nRecipientId, bool bDefault)
        {
            // Deleting any existing pair first keeps at most one row per product and vendor, so
            // inserting the same vendor twice replaces its default flag.
            Delete(nProductID, nRecipientId); // to make sure no duplicates
            // Default is quoted with backticks because it is a reserved word in MySQL.
            const string query = "INSERT INTO ProductVendors (ProductID, RecipientID, `Default`) VALUES (?productid, ?recipientid, ?default)";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?productid", nProductID },
                { "?recipientid", nRecipientId },
                { "?default", bDefault }
            };
            int nKey = Client.Execute(query, values);
            Client.DataSetCaching.Update("ProductVendors");
            Client.CacheClient?.ClearCache("ProductVendors");
            return nKey;
        }

        /// <summary>
        /// Delete the specific product's vendor record from the database.
        /// </summary>
        /// <param name="nProductID">Key or primary ID of various records in the database.</param>
        public void Delete(int nProductID, int nRecipientID)
        {
            const string query = "DELETE FROM productvendors WHERE RecipientID = ?RecipientID AND  ProductId=?productid";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?productid", nProductID },
                { "?RecipientID", nRecipientID }
            };
            // Removes every row for this product and vendor pair; no rows matching is not an
            // error.
            Client.Execute(query, values);
            Client.DataSetCaching.Update("ProductVendors");
            Client.CacheClient?.ClearCache("ProductVendors");
        }

        /// <summary>
        /// Gives the new product the same vendors, default flags and disabled states as the source
        /// product.
        /// </summary>
        public void Copy(int nProductID, int nNewProductID)
        {
            // Existing rows for the new product are not removed first, so copying twice creates
            // duplicates.
            const string query = @"INSERT INTO ProductVendors (ProductID, RecipientID, `Default`, Disabled)
                          SELECT ?nNewProductID, RecipientID, `Default`, Disabled FROM ProductVendors WHERE ProductID = ?nProductID;";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?nProductID", nProductID },
                { "?nNewProductID", nNewProductID }
            };
            Client.Execute(query, values);
            Client.DataSetCaching.Update("ProductVendors");
            Client.CacheClient?.ClearCache("ProductVendors");
        }
    }
}
