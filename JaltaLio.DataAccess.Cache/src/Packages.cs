/*
 * Serves package lookups from the cached package table. GetById is the shared primary-key lookup
 * that UsePackagePricing, GetPackageNameById and UpdateIfNeeded build on. UpdateIfNeeded compares
 * the cached name and description with new values and calls Client.Packages.Update only when one
 * of them differs.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class Packages
    {
        public static DataSet GetForListView(this IPackages obj, int nPackageType)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["PackageType"]) == nPackageType
                    orderby row["PackageName"]
                    select new
                    {
                        id = Convert.ToInt32(row["packageid"]),
                        name = Convert.ToString(row["packagename"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Determines if package has package pricing configured.
        /// </summary>
        /// <param name="id">packageid to check</param>
        /// <returns>boolean value indicating if package has package pricing</returns>
        public static bool UsePackagePricing(this IPackages obj, int id)
        {
            DataRow row = obj.GetById(id);
            // An unknown package id yields false instead of an error.
            return row != null && Convert.ToBoolean(row["UsePackageCosts"]);
        }

        public static DataRow GetById(this IPackages obj, int id)
        {
            DataTable cTable = obj.GetCacheDataTable();
            if (cTable != null && cTable.Rows.Count > 0)
            {
                // Rows.Find uses the cached table's primary key. It returns null when the id is
                // absent and throws if no primary key is set.
                return cTable.Rows.Find(id);
            }

            return null;
        }

        public static DataSet GetForComboBox(this IPackages obj, int nPackageType)
        {
            // Applies the same filter, order and id/name projection as GetForListView.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["PackageType"]) == nPackageType
                    orderby row["PackageName"]
                    select new
                    {
                        id = Convert.ToInt32(row["packageid"]),
                        name = Convert.ToString(row["packagename"])
                    }).ToDataSet();
        }

        public static string GetPackageNameById(this IPackages obj, int nId)
        {
            DataRow row = obj.GetById(nId);
            if (row != null)
            {
                return Convert.ToString(row["PackageName"]);
            }

            // An unknown id gives an empty string rather than null.
            return string.Empty;
        }

        public static void UpdateIfNeeded(this IPackages obj, int nPackageId, string strName, string strDescription)
        {
            DataRow row = obj.GetById(nPackageId);
            if (row != null)
            {
                // A null cached value reads as an empty string, so a null argument still counts as
                // different and triggers an update. An id missing from the cache skips the update
                // entirely.
                if (Convert.ToString(row["PackageName"]) != strName || Convert.ToString(row["Description"]) != strDescription)
                {
                    obj.Client.Packages.Update(nPackageId, strName, strDescription);
                }
            }
        }
    }
}
