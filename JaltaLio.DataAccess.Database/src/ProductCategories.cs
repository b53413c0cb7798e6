/*
 * Adds and edits product categories, each with a name and a Disabled flag. Both writes run their
 * SQL, then update the ProductCategories dataset cache and clear the optional cache client.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class ProductCategories : DataAccessObject, IProductCategories
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProductCategories");
		}

		public int Insert(string strName, bool bDisabled)
		{
			var strSql = "INSERT INTO ProductCategories (Name, Disabled) VALUES (?name,?disabled)";
			Dictionary<string, object> aParams = new Dictionary<string, object> {
                { "?name", strName}, { "?disabled", bDisabled}
            };

			var nResult = Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("ProductCategories");
			Client.CacheClient?.ClearCache("ProductCategories");

			return nResult;
		}

		/// <summary>
		/// Rewrites the name and Disabled flag for the matching id. An unknown id updates no row,
		/// yet the caches are still refreshed.
		/// </summary>
		public void Update(int nProductCategoryId, string strName, bool bDisabled)
		{
			var strSql = "UPDATE ProductCategories SET Name=?name, Disabled=?disabled WHERE ProductCategoryId=?productcategoryid";
			Dictionary<string, object> aParams = new Dictionary<string, object> {
                { "?name", strName}, { "?disabled", bDisabled}, { "?productcategoryid", nProductCategoryId}
            };

			Client.Execute(strSql, aParams);

			Client.DataSetCaching.Update("ProductCategories");
			Client.CacheClient?.ClearCache("ProductCategories");
		}
	}
}
