/*
 * Extension methods over the cached document header table: a list view in cached row order, a
 * combo box that can add a placeholder entry, a primary key lookup, and a storage id lookup by
 * header id.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class DocumentHeaders
    {
        /// <summary>
        /// Keeps the cached row order and includes disabled headers.
        /// </summary>
        public static DataSet GetForListView(this IDocumentHeaders obj)
        {
            return EnumerableRowCollectionExtensions.Select(obj.GetCacheDataRows(), row => new {
                    Id = System.Convert.ToInt32(row["DocumentHeaderId"]),
                    Name = System.Convert.ToString(row["Name"]),
                    Disabled = System.Convert.ToBoolean(row["Disabled"])
                })
                .ToDataSet();
        }
        /// <summary>
        /// When bAddDefaultDocHeader is set, a placeholder with Id -1 joins the enabled headers
        /// before the list is sorted by Name. The placeholder must match the projection's property
        /// names, order and types, so both share one anonymous type and Add compiles.
        /// </summary>
        public static DataSet GetForComboBox(this IDocumentHeaders obj, bool bAddDefaultDocHeader)
        {
            var lstSources = EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => !System.Convert.ToBoolean(row["Disabled"]))
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["DocumentHeaderId"]),
                    Name = System.Convert.ToString(row["Name"])
                }).ToList();
            if (bAddDefaultDocHeader)
            {
                var o = new { Id = -1, Name = "<Select Doc Header>" };
                lstSources.Add(o);
            }
            return lstSources.OrderBy(o => o.Name).ToDataSet();
        }

        /// <summary>
        /// Find uses the table's primary key. An empty or missing table returns null.
        /// </summary>
        public static DataRow GetById(this IDocumentHeaders obj, int nId)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(nId);
            }
            return null;
        }
        /// <summary>
        /// Scans the rows instead of using Find. Returns 0 when no header has the id, because
        /// FirstOrDefault yields the default int.
        /// </summary>
        public static int GetStorageIdByIdCache(this IDocumentHeaders obj, int nId)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => System.Convert.ToInt32(row["DocumentHeaderId"]) == nId)
                .Select(row => System.Convert.ToInt32(row["StorageId"]))
                .FirstOrDefault();
        }
    }
}
