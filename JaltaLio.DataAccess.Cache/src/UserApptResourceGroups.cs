/*
 * Reads the cached appointment resource groups: a key lookup, a name lookup built on it, and a
 * combo-box projection of one user's groups sorted by GroupName.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserApptResourceGroups
    {
        public static DataRow GetById(this IUserApptResourceGroups obj, int id)
        {
            var dtResults = obj.GetCacheDataTable();
            if (dtResults != null && dtResults.Rows.Count > 0)
            {
                return dtResults.Rows.Find(id);
            }
            return null;
        }

        public static string GetNameById(this IUserApptResourceGroups obj, int id)
        {
            var row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["groupname"]);
            }
            // A missing group gives an empty string rather than null, so callers cannot tell an
            // absent row from a blank name.
            return string.Empty;
        }

        public static DataSet GetForComboBoxByUserId(this IUserApptResourceGroups obj, int nUserId)
        {
            var rowResults = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserId"]) == nUserId)
                                               .OrderBy(row => row["GroupName"])
                                               .Select(row => new
                                               {
                                                   id = -Convert.ToInt32(row["userapptresourcegroupid"]),
                                                   text = string.Format("<{0}>", Convert.ToString(row["groupname"]))
                                               });
            return rowResults.ToDataSet();
        }
    }
}
