/*
 * Extension methods over the IProblems cache that turn its cached rows into list-view, combo-box
 * and lookup results. Listing and name lookups scan the rows from GetCacheDataRows. Id lookups go
 * through GetCacheDataTable and its primary key, and GetProblemById builds on GetById.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Problems
    {
        /// <summary>
        /// Left-joins each problem to its reminded user in the Users cache, so a problem whose
        /// RemindedUserId matches no user still appears, with empty user name fields. Disabled
        /// problems are dropped unless bShowDisabled is set, and the result is ordered by problem
        /// name.
        /// </summary>
        public static DataSet GetForListView(this IProblems obj, bool bShowDisabled)
        {
            return (from rowProblems in obj.GetCacheDataRows()
                   join rowUsers in obj.Client.Users.GetCacheDataRows() on Convert.ToInt32(rowProblems["RemindedUserId"]) equals Convert.ToInt32(rowUsers["UserId"]) into usersJoin
                   from rowUsers in usersJoin.DefaultIfEmpty()
                   where (bShowDisabled || !Convert.ToBoolean(rowProblems["Disabled"]))
                   orderby (rowProblems["Problem"])
                   select new
                   {
                       problemid = Convert.ToInt32(rowProblems["problemid"]),
                       problem = Convert.ToString(rowProblems["problem"]),
                       icd9_code = Convert.ToString(rowProblems["icd9_code"]),
                       snomed_code = Convert.ToString(rowProblems["snomed_code"]),
                       loinc_code = Convert.ToString(rowProblems["loinc_code"]),
                       disabled = Convert.ToBoolean(rowProblems["disabled"]),
                       clinicalreminder = Convert.ToBoolean(rowProblems["ClinicalReminder"]),
                       remindeduserid = Convert.ToInt32(rowProblems["RemindedUserId"]),
                       remindedtime = Convert.ToInt32(rowProblems["RemindedTime"]),
                       remindedinterval = Convert.ToInt32(rowProblems["RemindedInterval"]),
                       remindedusername = rowUsers == null ? "" : Convert.ToString(rowUsers["username"]),
                       remindedfirstname = rowUsers == null ? "" : Convert.ToString(rowUsers["firstname"]),
                       remindedlastname = rowUsers == null ? "" : Convert.ToString(rowUsers["lastname"]),
                       synctompn = Convert.ToBoolean(rowProblems["synctompn"])
                   }).ToDataSet();
        }

        /// <summary>
        /// Offers only enabled problems, as id and name pairs sorted by problem name.
        /// </summary>
        public static DataSet GetForComboBox(this IProblems obj)
        {
            return (from row in obj.GetCacheDataRows()
                   where !Convert.ToBoolean(row["Disabled"])
                   orderby (row["Problem"])
                   select new
                       {
                           id = Convert.ToInt32(row["problemid"]),
                           name = Convert.ToString(row["problem"])
                   }).ToDataSet() ;
        }

        public static DataRow GetById(this IProblems obj, int id)
        {
            DataTable cacheDataTable = obj.GetCacheDataTable();
            // Rows.Find looks up by the table's primary key, so the cached table needs one; an
            // absent or empty table yields null without a lookup.
            return (cacheDataTable != null && cacheDataTable.Rows.Count > 0) ? cacheDataTable.Rows.Find(id) : null;
        }
        public static string GetProblemById(this IProblems obj, int id)
        {
            DataRow row = obj.GetById(id);
            // A missing id gives an empty string rather than null.
            return (row == null) ? "" : Convert.ToString(row["Problem"]);
        }

        public static DataRow GetByProblem(this IProblems obj, string strProblem)
        {
            var query = from row in obj.GetCacheDataRows()
                        where Convert.ToString(row["Problem"]).ToLower() == strProblem
                        select row;
            return query.FirstOrDefault();
        }

        public static DataTable GetAll(this IProblems obj)
        {
            return (from row in obj.GetCacheDataRows()
                    orderby (row["Problem"])
                    select row).ToDataTable();
        }
    }
}
