/*
 * Reads cached chief complaints in three forms: a list view that may include disabled rows, a
 * combo box of enabled complaints, and a single row by primary key. GetComplaintByIdCache returns
 * the Complaint text from GetById, or an empty string when no row is found.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ChiefComplaints
    {

        public static DataSet GetForListView(this IChiefComplaints obj, bool bShowDisabled)
        {
            // When bShowDisabled is false, only enabled complaints pass; the disabled flag is
            // shown as the text "yes" or "no" rather than as a boolean.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => (bShowDisabled || !Convert.ToBoolean(row["disabled"])))
                .OrderBy(row => row["Complaint"])
                .Select(row => new
                {
                    chiefcomplaintid = Convert.ToInt32(row["chiefcomplaintid"]),
                    complaint = Convert.ToString(row["complaint"]),
                    disabled = Convert.ToBoolean(row["disabled"]) ? "yes" : "no"
                }).ToDataSet();
        }

        public static DataSet GetForComboBox(this IChiefComplaints obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["disabled"]))
                .OrderBy(row => row["Complaint"])
                .Select(row => new
                {
                    chiefcomplaintid = Convert.ToInt32(row["chiefcomplaintid"]),
                    complaint = Convert.ToString(row["complaint"])
                }).ToDataSet();
        }

        public static string GetComplaintByIdCache(this IChiefComplaints obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["Complaint"]);
            }
            return "";
        }

        public static DataRow GetById(this IChiefComplaints obj, int id)
        {
            // Returns null for a missing or empty cache table; Rows.Find needs the cached table's
            // primary key.
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }

    }
}
