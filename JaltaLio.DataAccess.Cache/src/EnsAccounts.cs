/*
 * Extension methods on IEnsAccounts that read the cached account rows. Two methods shape the rows
 * into DataSets, one for a list view and one for a combo box. The others look up a single account
 * by primary key through GetByIdCache and return "" when it is missing.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;

#endregion

namespace JaltaLio.DataAccess.Cache
{
    public static class EnsAccounts
    {
        /// <summary>
        /// Includes disabled accounts and exposes their Disabled flag, so the list can show them.
        /// </summary>
        public static DataSet GetForListView(this IEnsAccounts obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .OrderBy(row => row["Name"])
                .Select(row => new
                {
                    EnsAccountId = Convert.ToInt32(row["EnsAccountId"]),
                    Name = Convert.ToString(row["Name"]),
                    Organization = Convert.ToString(row["Organization"]),
                    Username = Convert.ToString(row["Username"]),
                    Disabled = Convert.ToBoolean(row["Disabled"]),
                })
                .ToDataSet();
        }

        /// <summary>
        /// Leaves out disabled accounts and returns only id and name, sorted by name.
        /// </summary>
        public static DataSet GetForComboBox(this IEnsAccounts obj)
        {
            return DataAccessCacheObject
               .GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Name"])
                .Select(row => new
                {
                    EnsAccountId = Convert.ToInt32(row["EnsAccountId"]),
                    Name = Convert.ToString(row["Name"]),
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or when Rows.Find finds no row
        /// for this primary key.
        /// </summary>
        public static DataRow GetByIdCache(this IEnsAccounts obj, int id)
        {
            DataTable dt = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }

        public static string GetNameById(this IEnsAccounts obj, int id)
        {
            DataRow dr = GetByIdCache(obj, id);
            if (dr != null)
                return Convert.ToString(dr["Name"]);
            return "";
        }

        public static string GetBillingNPIById(this IEnsAccounts obj, int id)
        {
            DataRow dr = GetByIdCache(obj, id);
            if (dr != null)
                return Convert.ToString(dr["BillingNPI"]);
            return "";
        }
    }
}
