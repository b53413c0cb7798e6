/*
 * Builds display data for document statuses from the rows that DataAccessCacheObject caches for
 * the given IDocumentStatuses instance, as extension methods. The list view includes every status,
 * sorted by name, and passes the Disabled value through as text. The combo box keeps only enabled
 * statuses, sorted the same way, as Id and Description pairs. GetById looks up one status by key
 * in the cached table.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class DocumentStatuses
    {
        public static System.Data.DataSet GetForListView(this IDocumentStatuses obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(
                    row =>
                    {
                        return row["DocumentStatus"];
                    }).Select(
                    row =>
                    {
                        // Disabled is turned into its string form, so a boolean value shows as
                        // "True" or "False" instead of staying a bool.
                        return new
                        {
                            documentstatusid = Convert.ToInt32(row["DocumentStatusId"]),
                            DocumentStatus = Convert.ToString(row["DocumentStatus"]),
                            disabled = Convert.ToString(row["Disabled"])
                        };
                    }).ToDataSet();
        }

        public static System.Data.DataSet GetForComboBox(this IDocumentStatuses obj)
        {
            // The filter runs before the sort, so only enabled rows are ordered.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(
                    row =>
                    {
                        return (!Convert.ToBoolean(row["Disabled"]));
                    }).OrderBy(
                    row =>
                    {
                        return row["DocumentStatus"];
                    }).Select(
                    row =>
                    {
                        return new
                        {
                            Id = Convert.ToInt32(row["DocumentStatusId"]),
                            Description = Convert.ToString(row["DocumentStatus"])
                        };
                    }).ToDataSet();
        }

        public static System.Data.DataRow GetById(this IDocumentStatuses obj, int id)
        {
            System.Data.DataTable dt = DataAccessCacheObject.GetCacheDataTable(obj);

            // A missing or empty table, or an id with no match, gives null; Find relies on the
            // cached table having a primary key.
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows.Find(id);
            }

            return null;
        }
    }
}
