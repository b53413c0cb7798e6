/*
 * Extension methods that query the cached quick-pick table: the largest Id, one enabled row
 * matched on procedure category, system code type, code and parent, and a filtered, sorted
 * projection for a tree view. Each method reads rows through GetCacheDataRows or GetCacheDataTable
 * from DataAccessCacheObject, so results reflect whatever DataSet the cache client currently
 * holds. GetIdByProcedureCategoryId builds on GetByProcedureCategoryId and turns a missing row
 * into 0.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ConfigProcedureCategoryQuickPick
    {
        /// <summary>
        /// Returns 0 when no table is cached or the table has no rows. Otherwise Compute evaluates
        /// Max over the Id column, and the empty filter selects every row, so Ids 3, 7 and 5 give
        /// 7.
        /// </summary>
        public static int GetMaxId(this IConfigProcedureCategoryQuickPick obj)
        {
            DataTable dtCache = obj.GetCacheDataTable();
            if (dtCache != null && dtCache.Rows.Count > 0)
            {
                return System.Convert.ToInt32(dtCache.Compute("Max([Id])", ""));
            }
            return 0;
        }
        /// <summary>
        /// Returns the first row that matches all four keys and is not disabled, or null. A
        /// disabled row never matches, even when all its keys agree.
        /// </summary>
        public static DataRow GetByProcedureCategoryId(this IConfigProcedureCategoryQuickPick obj, int procedureCategoryId,
            int systemCodeTypeId, string code, int parentId)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row =>
                System.Convert.ToInt32(row["configProcedureCategoryId"]) == procedureCategoryId &&
                System.Convert.ToInt32(row["systemCodeTypeId"]) == systemCodeTypeId &&
                System.Convert.ToString(row["code"]) == code &&
                System.Convert.ToInt32(row["parentId"]) == parentId &&
                !System.Convert.ToBoolean(row["disabled"])).FirstOrDefault();
        }
        /// <summary>
        /// Here 0 stands for no match, so a caller cannot tell a missing row from a row whose Id is
        /// 0.
        /// </summary>
        public static int GetIdByProcedureCategoryId(this IConfigProcedureCategoryQuickPick obj, int procedureCategoryId,
            int systemCodeTypeId, string code, int parentId)
        {
            DataRow row = obj.GetByProcedureCategoryId(procedureCategoryId, systemCodeTypeId, code, parentId);
            if (row != null)
            {
                return System.Convert.ToInt32(row["Id"]);
            }
            return 0;
        }
        
        /// <summary>
        /// Keeps the enabled rows of the given category. systemCodeTypeIds filters by type only
        /// when it is non-null and non-empty, and it compares each row's systemCodeTypeId as a
        /// string, so a list holding "3" keeps rows of type 3. Rows are ordered by parentId, then
        /// type, then code, and projected to the six tree fields.
        /// </summary>
        public static DataSet GetForTreeViewByProcedureCategoryId(this IConfigProcedureCategoryQuickPick obj, int procedureCategoryId, 
            System.Collections.Generic.List<string> systemCodeTypeIds = null
            )
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row =>
                    System.Convert.ToInt32(row["configProcedureCategoryId"]) == procedureCategoryId &&
                    !System.Convert.ToBoolean(row["disabled"]) &&
                    (systemCodeTypeIds == null || systemCodeTypeIds.Count == 0 || 
                    systemCodeTypeIds.Contains(System.Convert.ToString(row["systemCodeTypeId"]))))
                .OrderBy(row => row["parentId"])
                .ThenBy(row => row["systemCodeTypeId"])
                .ThenBy(row => row["code"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["id"]),
                    SystemCodeTypeId = System.Convert.ToInt32(row["systemCodeTypeId"]), 
                    Code = System.Convert.ToString(row["code"]),
                    CodeDescription = System.Convert.ToString(row["codeDescription"]),
                    ParentId = System.Convert.ToInt32(row["parentId"]),
                    CodeShortDescription = System.Convert.ToString(row["codeShortDescription"])
                    })
                .ToDataSet();
        }
    }
}
