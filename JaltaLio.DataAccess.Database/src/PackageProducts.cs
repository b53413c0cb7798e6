/*
 * Reads the products attached to packages, either as the whole named data set or as a filtered
 * list for one package, and removes all product links of a package. The delete refreshes the named
 * data set and clears the cache entry of the same name.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PackageProducts : DataAccessObject, IPackageProducts
    {
        #region IPackageProducts Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("PackageProducts");
        }

        /// <summary>
        /// Builds the product list for one package straight from a query instead of the named data
        /// set. It pairs PackageProducts rows with their Products and adds the manufacturer's
        /// organization name. It keeps only products with Disabled = 0, a ProductType other than 3,
        /// and a recipient with Manufacturer = 1. Results are sorted by product name, then by
        /// organization.
        /// </summary>
        public DataSet GetForListView(int nPackageId)
        {
            // The parentheses group the comma join so that the LEFT JOIN's ON clause can refer to
            // Products.
            string sQuery = "SELECT Products.ProductId, Products.ProductName, Products.Style, r.RecipientOrganization, Products.Disabled, PackageProducts.Cost FROM (Products, PackageProducts) LEFT JOIN Recipients r ON r.RecipientId=Products.ManufacturerId WHERE PackageProducts.PackageID=?packageid AND Products.ProductID=PackageProducts.ProductID AND Products.ProductType<>3 AND Products.Disabled=0 AND r.Manufacturer = 1 ORDER BY ProductName, r.RecipientOrganization";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
                                                    {
                                                        {"?packageid",nPackageId}
                                                    };

            return Client.GetDataSet(sQuery, aParams);
        }

        /// <summary>
        /// Removes every product link of the package. The refresh and cache clear then keep Get in
        /// step with the delete.
        /// </summary>
        public void DeleteByPackageId(int nPackageID)
        {
            string sQuery = "DELETE FROM PackageProducts WHERE PackageId=?packageid";

            Dictionary<string, object> aParams = new Dictionary<string, object>()
            {
                {"?packageid",nPackageID}
            };

            Client.Execute(sQuery, aParams);
            Client.DataSetCaching.Update("PackageProducts");
            Client.CacheClient?.ClearCache("PackageProducts");
        }

        #endregion
    }
}
