/*
 * Answers carrier lookups from the cached carrier table. GetById finds a row by primary key and
 * GetByName by exact name. GetNameById, GetEmailDomainById and GetIdByName wrap these two and turn
 * a missing row into an empty string or 0.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Carriers
    {

        public static DataSet GetForComboBox(this ICarriers obj)
        {
            // Combo-box data leaves out disabled carriers and orders by Name.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["Name"])
                .Select(row => new
                {
                    CarrierId = Convert.ToInt32(row["CarrierId"]),
                    Name = Convert.ToString(row["Name"])
                }).ToDataSet();
        }

        public static DataRow GetById(this ICarriers obj, int id)
        {
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);
            // Returns null when the cache table is absent or empty, or when Rows.Find, which needs
            // a primary key, finds no row.
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }

        public static string GetNameById(this ICarriers obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["Name"]);
            }
            return "";
        }

        public static string GetEmailDomainById(this ICarriers obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return Convert.ToString(row["EmailDomain"]);
            }
            return "";
        }

        public static DataRow GetByName(this ICarriers obj, string strName)
        {
            // Case-sensitive exact match over all rows, disabled ones included; the first match
            // wins when names repeat.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Name"]) == strName).FirstOrDefault();
        }

        public static int GetIdByName(this ICarriers obj, string strName)
        {
            DataRow row = obj.GetByName(strName);
            if (row != null)
            {
                return Convert.ToInt32(row["CarrierId"]);
            }
            return 0;
        }

    }
}
