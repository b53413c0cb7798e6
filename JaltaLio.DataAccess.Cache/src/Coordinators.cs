/*
 * Extension methods over the cached coordinator table: two display projections that hide disabled
 * rows unless asked, lookups by user id or by primary key, and a sorted subset for a list of ids.
 * Lookups come in pairs, where the Id-returning method calls the row method and turns a missing
 * row into 0. All rows come from GetCacheDataRows or GetCacheDataTable, so they read the cache
 * client's current DataSet.
 */
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Coordinators
    {
        /// <summary>
        /// With bShowDisabled false, only enabled rows remain. Rows sort by lastname, then
        /// firstname. Name joins first, middle, last and suffix with single spaces, so an empty
        /// middle and suffix give "Ann  Lee " for Ann Lee, with a double space and a trailing
        /// space.
        /// </summary>
        public static DataSet GetForListView(this ICoordinators obj, bool bShowDisabled)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => bShowDisabled || !System.Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["lastname"])
                .ThenBy(row => row["firstname"])
                .Select(row => new {
                        Id = System.Convert.ToInt32(row["coordinatorid"]),
                        Name = string.Format("{0} {1} {2} {3}",
                            System.Convert.ToString(row["firstname"]),
                            System.Convert.ToString(row["middle"]),
                            System.Convert.ToString(row["lastname"]),
                            System.Convert.ToString(row["suffix"])
                        ),
                        Disabled = System.Convert.ToBoolean(row["disabled"])
                    })
                .ToDataSet();
        }
        /// <summary>
        /// Uses the same filter, order and Name as GetForListView but leaves out the Disabled
        /// column. CoordinatorId here and coordinatorid there reach one column, because DataRow
        /// lookup by name falls back to a case-insensitive match.
        /// </summary>
        public static DataSet GetForComboBox(this ICoordinators obj, bool bShowDisabled)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => bShowDisabled || !System.Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["lastname"])
                .ThenBy(row => row["firstname"])
                .Select(row => new {
                    Id = System.Convert.ToInt32(row["CoordinatorId"]),
                    Name = string.Format("{0} {1} {2} {3}",
                        System.Convert.ToString(row["firstname"]),
                        System.Convert.ToString(row["middle"]),
                        System.Convert.ToString(row["lastname"]),
                        System.Convert.ToString(row["suffix"])
                    )
                })
                .ToDataSet();
        }
        /// <summary>
        /// Returns 0 when no coordinator has this user id.
        /// </summary>
        public static int GetIdByUserId(this ICoordinators obj, int nUserId)
        {
            DataRow row = obj.GetByUserId(nUserId);
            if (row != null)
            {
                return System.Convert.ToInt32(row["coordinatorid"]);
            }
            return 0;
        }
        /// <summary>
        /// Scans the rows in order and returns the first one whose UserId matches, disabled or not,
        /// or null.
        /// </summary>
        public static DataRow GetByUserId(this ICoordinators obj, int nUserId)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(), row => System.Convert.ToInt32(row["UserId"]) == nUserId).FirstOrDefault();
        }

        /// <summary>
        /// Rows.Find searches by the table's primary key, so the cached table must define one. A
        /// missing or empty table returns null without searching.
        /// </summary>
        public static DataRow GetById(this ICoordinators obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// A missing coordinator maps to user id 0.
        /// </summary>
        public static int GetUserIdById(this ICoordinators obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
            {
                return System.Convert.ToInt32(row["userid"]);
            }
            return 0;
        }

        /// <summary>
        /// Keeps enabled coordinators whose id is in nIds, ordered by last name and then first
        /// name, and returns the full rows rather than a projection. Ids of disabled or unknown
        /// coordinators drop out silently.
        /// </summary>
        public static DataSet GetByIds(this ICoordinators obj, System.Collections.Generic.List<int> nIds)
        {
            return EnumerableRowCollectionExtensions.Where(obj.GetCacheDataRows(),
                row => !System.Convert.ToBoolean(row["Disabled"]) && nIds.Contains(System.Convert.ToInt32(row["CoordinatorId"])))
                .OrderBy(row => row["lastname"])
                .ThenBy(row => row["firstname"])
                .ToDataSet();
        }
    }
}
