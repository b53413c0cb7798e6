/*
 * Serves injectable types from the cache for list views, combo boxes, primary-key lookups and
 * label checks. The list view shows every type, disabled ones included, while the combo box leaves
 * disabled types out. Both sort by Label.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class InjectableType
    {
        public static DataSet GetForListView(this IInjectableType obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    orderby row["Label"]
                    select new { injectabletypeid = Convert.ToInt32(row["injectabletypeid"]), label = Convert.ToString(row["label"]), disabled = Convert.ToBoolean(row["disabled"]) }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IInjectableType obj)
        {
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where !Convert.ToBoolean(row["Disabled"])
                    orderby row["Label"]
                    select new { injectabletypeid = Convert.ToInt32(row["injectabletypeid"]), label = Convert.ToString(row["label"]) }).ToDataSet();
        }



        /// <summary>
        /// Goes through GetById and returns 0 when the id has no cached row.
        /// </summary>
        public static int GetImageIdById(this IInjectableType obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToInt32(row["ImageId"]);
            }

            return 0;
        }

        public static DataRow GetById(this IInjectableType obj, int id)
        {
            // Primary-key Find as in the other cache lookups: null for a missing or empty table,
            // or for an unknown id.
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);

            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }

            return null;
        }

        public static bool ExistsByLabel(this IInjectableType obj, String strLabel, int id = 0)
        {
            // The label match ignores case through ToLower, and the row with the given id is
            // skipped, so an item being edited does not collide with itself. For example, renaming
            // type 5 to "Flu" returns true only if some other type is labelled "flu".
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["injectabletypeid"]) != id && Convert.ToString(row["Label"]).ToLower() == strLabel.ToLower()).Any();
        }
    }
}
