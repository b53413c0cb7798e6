/*
 * Presents cached nurse rows as list-view and combo-box data sorted by name parts, and reads
 * single fields of one nurse by id through GetById. Each single-field reader returns an empty
 * string or 0 when the id is not found.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Nurses
    {
        public static DataSet GetForListView(this INurses obj)
        {
            // Sorts as strings by first name, middle name, last name and then suffix.
            // Convert.ToString turns DBNull into "", which sorts ahead of any text.
            return (from rowData in obj.GetCacheDataRows()
                        orderby Convert.ToString(rowData["FirstName"]), Convert.ToString(rowData["Middle"]), Convert.ToString(rowData["LastName"]), Convert.ToString(rowData["Suffix"])
                        select new
                        {
                            NurseId = Convert.ToInt32(rowData["NurseId"]),
                            FullName = String.Format("{0} {1} {2} {3}", rowData["FirstName"], rowData["Middle"], rowData["LastName"], rowData["Suffix"]).Trim(),
                            Disabled = Convert.ToBoolean(rowData["Disabled"])
                        }).ToDataSet();
        }

        public static DataSet GetForComboBox(this INurses obj)
        {
            // Uses the same ordering and name format as the list view, but leaves out disabled
            // nurses and returns no Disabled column.
            return (from rowData in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(rowData["Disabled"])
                    orderby Convert.ToString(rowData["FirstName"]), Convert.ToString(rowData["Middle"]), Convert.ToString(rowData["LastName"]), Convert.ToString(rowData["Suffix"])
                    select new
                    {
                        NurseId = Convert.ToInt32(rowData["NurseId"]),
                        FullName = String.Format("{0} {1} {2} {3}", rowData["FirstName"], rowData["Middle"], rowData["LastName"], rowData["Suffix"]).Trim()
                    }).ToDataSet();
        }

        public static DataRow GetById(this INurses obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        public static string GetNameById(this INurses obj, int id)
        {
            DataRow row = obj.GetById(id);

            // Uses only first and last name, so middle name and suffix are dropped.
            if (row != null)
                return String.Format("{0} {1}", row["FirstName"], row["LastName"]).Trim();

            return "";
        }

        public static double GetFeeToPatientById(this INurses obj, int id)
        {
            DataRow row = obj.GetById(id);

            // An unknown id yields 0, the same as a stored fee of zero.
            if (row != null)
                return Convert.ToDouble(row["FeeToPatient"]);

            return 0;
        }

        public static int GetUserIdById(this INurses obj, int id)
        {
            DataRow row = obj.GetById(id);

            if (row != null)
                return Convert.ToInt32(row["userid"]);
            
            return 0;
        }
    }
}
