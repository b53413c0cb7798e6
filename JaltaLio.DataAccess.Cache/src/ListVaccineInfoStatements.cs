/*
 * Extension methods over cached vaccine information statements: a combo box of all rows sorted by
 * Description with no disabled filter, and primary-key lookups through GetById that return the
 * published date and the document template id.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    static public class ListVaccineInfoStatements
    {
        static public DataSet GetForComboBox(this IListVaccineInfoStatements obj)
        {
            return obj.GetCacheDataRows()
                .OrderBy(row => row["Description"])
                .Select(row => new IdNameItem<int, string>(Convert.ToInt32(row["Id"]), Convert.ToString(row["Description"])))
                .ToDataSet();
        }

        static public DataRow GetById(this IListVaccineInfoStatements obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            return (dt != null && dt.Rows.Count > 0) ? dt.Rows.Find(id) : null;
        }

        static public DateTime GetPublishedDateById(this IListVaccineInfoStatements obj, int id)
        {
            DataRow dr = obj.GetById(id);
            // Uses a fixed early fallback date both for an unknown id and for a DBNull
            // PublishedDate, so callers always receive a DateTime.
            return (dr != null && dr["PublishedDate"] != DBNull.Value) ? Convert.ToDateTime(dr["PublishedDate"]) : new DateTime(1900, 1, 1);
        }

        static public int GetDocumentTemplateIdById(this IListVaccineInfoStatements obj, int id)
        {
            DataRow dr = obj.GetById(id);
            // Returns 0 for an unknown id.
            return (dr != null) ? Convert.ToInt32(dr["DocumentTemplateId"]) : 0;
        }
    }
}
