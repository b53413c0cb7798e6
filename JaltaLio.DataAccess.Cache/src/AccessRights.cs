/*
 * Answers access-right queries from the cached access-rights rows by filtering on the objecttype,
 * objectid, rightvalue and rightname columns. Three methods hand rightname/rightvalue pairs to
 * ToDataSet, and the fourth returns object ids. GetByUserId first asks obj.Client.UserRoles for
 * the user's role ids, so it can match both rows held by the user and rows held through roles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache {
    public static class AccessRights {
        /// <summary>
        /// Keeps rows of object type 1 whose objectid equals nRoleId and whose rightvalue is above
        /// zero, so rights stored as zero or less are left out.
        /// </summary>
        public static DataSet GetByRoleId(this IAccessRights obj, int nRoleId) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["objecttype"]) == 1 && Convert.ToInt32(row["objectid"]) == nRoleId && Convert.ToInt32(row["rightvalue"]) > 0).Select(
                row => new {
                    rightname = Convert.ToString(row["rightname"]),
                    rightvalue = Convert.ToInt32(row["rightvalue"])
                }).ToDataSet();
        }

        public static DataSet GetByUserId(this IAccessRights obj, int nUserId) {
            var listRoleId = obj.Client.UserRoles.GetRoleIdByUserId(nUserId);

            // && binds tighter than ||, so a row passes if it is a User row for nUserId or a
            // type-1 row for one of the user's roles, and then only if rightvalue is above zero.
            // For example, user 7 in roles 2 and 5 gets rows (User,7), (1,2) and (1,5), and a
            // right held through two of them appears once per row.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => (Convert.ToInt32(row["objecttype"]) == (int)AccessRightsObjectType.User && Convert.ToInt32(row["objectid"]) == nUserId || Convert.ToInt32(row["objecttype"]) == 1 && listRoleId.Contains(Convert.ToInt32(row["objectid"]))) && Convert.ToInt32(row["rightvalue"]) > 0).Select(
                row => new {
                    rightname = Convert.ToString(row["rightname"]),
                    rightvalue = Convert.ToInt32(row["rightvalue"])
                }).ToDataSet();
        }

        /// <summary>
        /// rightvalue is not filtered here, so zero-valued rights are listed too.
        /// </summary>
        public static DataSet GetForListView(this IAccessRights obj, int nObjectType, int nObjectId) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["objecttype"]) == nObjectType && Convert.ToInt32(row["objectid"]) == nObjectId).Select(
                row => new {
                    rightname = Convert.ToString(row["rightname"]),
                    rightvalue = Convert.ToInt32(row["rightvalue"])
                }).ToDataSet();
        }

        /// <summary>
        /// Returns the objectid of each row of the given type whose rightvalue is exactly 1 and
        /// whose rightname is one of the two secure-messaging rights. An id that holds both rights
        /// appears twice.
        /// </summary>
        public static List<int> GetUserIdsForSecureMessages(this IAccessRights obj, int nObjectType) {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row =>
                Convert.ToInt32(row["objecttype"]) == nObjectType
                && Convert.ToInt32(row["rightvalue"]) == 1
                && (Convert.ToString(row["rightname"]) == "Workflow - Task List - My Secure Messaging" || Convert.ToString(row["rightname"]) == "Workflow - Task List - All Secure Messaging")
            ).Select(row => 
                Convert.ToInt32(row["objectid"])
            ).ToList();
        }
    }
}
