/*
 * Extension methods over cached vaccine manufacturers: an unfiltered combo box sorted by
 * Description, and a primary-key lookup that GetCodeById reduces to the Code column, or to an
 * empty string when the id has no row.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListVaccineManufacturers
    {
        static public DataSet GetForComboBox(this IListVaccineManufacturers obj)
        {
            return obj.GetCacheDataRows()
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["Id"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        /// <summary>
        /// Null when the cached table is null or empty.
        /// </summary>
        static public DataRow GetById(this IListVaccineManufacturers obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(id) : null;
        }

        static public string GetCodeById(this IListVaccineManufacturers obj, int id)
        {
            DataRow dr = obj.GetById(id);
            return (dr != null) ? Convert.ToString(dr["Code"]) : "";
        }
    }
}
