/*
 * Extension methods on IUserReports that work out which reports apply to a user or an object, from
 * cached rows of user-report settings, Reports35 reports and report types. Both methods join each
 * report to its type on ReportType = ReportTypeId. They drop rows where either the report or its
 * type is disabled, then order by the type's Order and then by report name. GetByUserId also joins
 * the user-report settings on the (ReportType, ReportName) pair and checks the user's roles
 * through UserRoles. GetByObjectType instead lists every enabled report with a looked-up Value
 * flag for one object.
 */
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class UserReports {
        /// <summary>
        /// Returns the reports the user is granted, either directly or through a role. Distinct
        /// collapses duplicates, for example one report granted both to the user and to one of the
        /// user's roles.
        /// </summary>
        public static System.Data.DataSet GetByUserId(this IUserReports obj,int nUserId) {
            return DataAccessCacheObject.GetCacheDataRows(obj)                
                .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.Reports35), rowUserReports => new { ReportType = Convert.ToInt32(rowUserReports["ReportType"]), ReportName = Convert.ToString(rowUserReports["ReportName"]) },
                        rowReports35 => new { ReportType = Convert.ToInt32(rowReports35["ReportType"]), ReportName = Convert.ToString(rowReports35["ReportName"]) },
                        (rowUserReports,rowReports35) => new { rowUserReports, rowReports35 })
                .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.ReportTypes), a => Convert.ToInt32(a.rowReports35["ReportType"]), rowReportTypes => Convert.ToInt32(rowReportTypes["ReportTypeId"]), (a, rowReportTypes) => new { a, rowReportTypes })
                .Where(a => {
                    if (!Convert.ToBoolean(a.a.rowReports35["Disabled"]) && !Convert.ToBoolean(a.rowReportTypes["Disabled"]))
                    {
                        // An objecttype of 0 matches objectid against the user id, and 1 matches
                        // it against the user's role ids. The role list is fetched again for each
                        // row the filter tests. Example: user 5 holds roles {2}, and a row with
                        // objecttype 1, objectid 2 and Value true keeps that report.
                        if((Convert.ToInt32(a.a.rowUserReports["objecttype"]) == 0 && Convert.ToInt32(a.a.rowUserReports["objectid"]) == nUserId) || 
                            (Convert.ToInt32(a.a.rowUserReports["objecttype"]) == 1 && obj.Client.UserRoles.GetRoleIdByUserId(nUserId).Contains(Convert.ToInt32(a.a.rowUserReports["objectid"]))))
                        {
                            // A matching grant row whose Value is false excludes the report rather
                            // than granting it.
                            return Convert.ToBoolean(a.a.rowUserReports["Value"]);                            
                        }
                    }
                    // Rows reach this point when the report or its type is disabled, or when the
                    // grant targets neither this user nor one of the user's roles.
                    return false;
                })
                .OrderBy(a => a.rowReportTypes["Order"])
                .ThenBy(a => a.a.rowReports35["ReportName"])
                .Select(a => new { ReportId = Convert.ToInt32(a.a.rowReports35["ReportId"]), ReportTypeId = Convert.ToInt32(a.rowReportTypes["ReportTypeId"]), ReportTypeName = Convert.ToString(a.rowReportTypes["Name"]), ReportName = Convert.ToString(a.a.rowReports35["ReportName"]) })
                .Distinct()
                .ToDataSet();
        }



        /// <summary>
        /// Lists every enabled report whatever its setting. DisplayName joins type and report name
        /// with " - ", or shows only the type name when the report name is empty: "Sales" plus
        /// "Daily" gives "Sales - Daily", and "Sales" plus "" gives "Sales".
        /// </summary>
        public static System.Data.DataSet GetByObjectType(this IUserReports obj, int nObjectType, int nObjectId) {
            return DataAccessCacheObject.GetCacheDataRows(obj.Client.Reports35)
                .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.ReportTypes), rowReports35 => Convert.ToInt32(rowReports35["ReportType"]),
                        rowReportTypes => Convert.ToInt32(rowReportTypes["ReportTypeId"]),
                        (rowReports35, rowReportTypes) => new { rowReports35, rowReportTypes })
                .Where(a => {
                    return !Convert.ToBoolean(a.rowReports35["Disabled"]) && !Convert.ToBoolean(a.rowReportTypes["Disabled"]);
                })
                .OrderBy(a => a.rowReportTypes["Order"])
                .ThenBy(a => a.rowReports35["ReportName"])
                .Select(a => new { ReportTypeId = Convert.ToInt32(a.rowReportTypes["ReportTypeId"]), DisplayName = $"{Convert.ToString(a.rowReportTypes["Name"])}{(Convert.ToString(a.rowReports35["ReportName"]) == "" ? "" : " - ")}{Convert.ToString(a.rowReports35["ReportName"])}",
                    ReportTypeName = Convert.ToString(a.rowReportTypes["Name"]), ReportName = Convert.ToString(a.rowReports35["ReportName"]),
                        Value = DataAccessCacheObject.GetCacheDataRows(obj.Client.UserReports)
                            .Where(rowUserReports => {
                                // Value is taken from the first user-report row matching this
                                // report's type and name, nObjectType and nObjectId. With no
                                // matching row, FirstOrDefault yields false.
                                return Convert.ToInt32(rowUserReports["ReportType"]) == Convert.ToInt32(a.rowReports35["ReportType"])  && Convert.ToString(rowUserReports["ReportName"]) == Convert.ToString(a.rowReports35["ReportName"]) &&
                                    Convert.ToInt32(rowUserReports["ObjectType"]) == nObjectType && Convert.ToInt32(rowUserReports["ObjectId"]) == nObjectId;
                            })
                            .Select(rowUserReports => rowUserReports != null && Convert.ToBoolean(rowUserReports["Value"]))
                            .FirstOrDefault() })
                .ToDataSet();
        }
    }
}
