/*
 * Extension methods on IUserRoles that read the cached user-role link rows. They map user ids to
 * role ids and back, and check membership by role name through a join with the cached Roles rows.
 * The returned lists keep duplicates and are empty when nothing matches.
 */
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache {
    public static class UserRoles {
        public static List<int> GetUserIdByRoleId(this IUserRoles obj, int nRoleId) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["RoleID"]) == nRoleId)
                .Select(row => Convert.ToInt32(row["UserID"]))
                .ToList();
        }
        public static List<int> GetRoleIdByUserId(this IUserRoles obj, int nUserId) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["UserID"]) == nUserId)
                .Select(row => Convert.ToInt32(row["RoleID"]))
                .ToList();
        }
        /// <summary>
        /// Returns the users holding any of the given role ids. A user in two of the listed roles
        /// appears twice.
        /// </summary>
        public static List<int> GetUserIdsForSecureMessages(this IUserRoles obj, List<int> nIds) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => nIds.Contains(Convert.ToInt32(row["roleid"])))
                .Select(row => Convert.ToInt32(row["userid"]))
                .ToList();
        }
        /// <summary>
        /// True when at least one of the user's link rows joins to a role whose rolename equals
        /// strRoleName exactly, compared case-sensitively.
        /// </summary>
        public static bool HasUserRole(this IUserRoles obj, int nUserId, string strRoleName) {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                        .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.Roles), row => Convert.ToInt32(row["roleid"]), rowRoles => Convert.ToInt32(rowRoles["roleid"]), (row, rowRoles) => new { row, rowRoles })
                        .Where(a => {
                            return Convert.ToInt32(a.row["userid"]) == nUserId && Convert.ToString(a.rowRoles["rolename"]) == strRoleName;
                        })
                        .Select(a=>a.row)
                        .Count() > 0;
        }
    }
}
