/*
 * Reads and writes the AccessRights table, where each row gives one object a value for one right
 * name. The queries treat ObjectType 0 as a user id and ObjectType 1 as a role id, and they reach
 * a user's roles through userroles. Every write that changes the table also refreshes the cached
 * "AccessRights" dataset and clears the matching cache-client entry. The readers below combine a
 * user's own rows with the rows of that user's roles, so a right counts if either source grants
 * it. Writes that can change the Email Template Builder rights finish with copyToEmailSending,
 * which sends the current holders of four of those rights to the email sending interface.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class AccessRights : DataAccessObject, IAccessRights
    {
        #region "DATASET"

        /// <summary>
        /// Returns the dataset registered under "AccessRights". Every write method that changes the
        /// table calls DataSetCaching.Update with this same name afterwards.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("AccessRights");
        }

        #endregion

        #region "CRUD"
        /// <summary>
        /// Replaces one right for one object: delete the old row, insert the new one, refresh the
        /// caches, then sync email sending if needed. Returns the result of the insert's Execute.
        /// The email sync runs only when the right name starts with the Email Template Builder
        /// prefix, so "Back Office - Design Studio - Email Template Builder - Edit" triggers it and
        /// other right names do not.
        /// </summary>
        public int Insert(int nObjectType, int nObjectId, string strRightName, int nRightValue)
        {
            // Deleting first makes a repeated Insert for the same type, id and right name replace
            // the value instead of adding a second row. The delete matches on the name only, not
            // on nRightValue.
            delete(nObjectType, nObjectId, strRightName, nRightValue);

            var result = insert(nObjectType, nObjectId, strRightName, nRightValue);

            //Update Datatable Cache
            Client.DataSetCaching.Update("AccessRights");
            // The cache client may be null; in that case only the dataset cache is refreshed.
            Client.CacheClient?.ClearCache("AccessRights");

            //Copy Access Right to Email Sending
            if (strRightName.StartsWith("Back Office - Design Studio - Email Template Builder"))
                copyToEmailSending();

            return result;
        }

        /// <summary>
        /// Only runs the INSERT; callers handle the delete, the cache refresh and the email sync.
        /// </summary>
        private int insert(int nObjectType, int nObjectId, string strRightName, int nRightValue)
        {
            string strQuery = "INSERT INTO AccessRights (ObjectType, ObjectId, RightName, RightValue) VALUES (?objecttype,?objectid,?rightname,?rightvalue)";
            
            var parameters = new Dictionary<string, object>()
            {
                {"?objecttype", nObjectType},
                {"?objectid", nObjectId},
                {"?rightname", strRightName},
                {"?rightvalue", nRightValue},
            };

            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// After setting every right of the object to one value, syncs email sending
        /// unconditionally, because the four Email Template Builder rights are among the rights
        /// rewritten.
        /// </summary>
        public void UpdateAllRightValuesByObjectId(int nObjectType, int nObjectId, int nRightValue)
        {
            updateAllRightValuesByObjectId(nObjectType, nObjectId, nRightValue);

            //Copy Access Right to Email Sending
            copyToEmailSending();
        }

        /// <summary>
        /// Rebuilds all rights of one object. It removes the object's rows, then inserts one row
        /// for every name in RightNames, so rights missing from RightNames end up removed. This
        /// method refreshes the caches but does not sync email sending; the public wrapper does
        /// that.
        /// </summary>
        internal void updateAllRightValuesByObjectId(int nObjectType, int nObjectId, int nRightValue)
        {
            // Without this delete, the INSERT ... SELECT would add a second row for every right
            // the object already had.
            deleteByObjectIdAndObjectType(nObjectId, nObjectType);

            string strQuery = "";
            // For object id 1 of type User, "Administration" and "Administration - Users" are
            // always written as 1. For example, a call with nRightValue 0 leaves those two rights
            // at 1 and sets every other right to 0.
            if (nObjectId == 1 && nObjectType == (int)AccessRightsObjectType.User)
            {
                strQuery = @"INSERT INTO AccessRights (objecttype, objectid, rightname, rightvalue)
                            SELECT ?ObjectType As objecttype, ?ObjectId As objectid, rightname, 1 As rightvalue
                            FROM RightNames
                            WHERE Rightname IN ('Administration','Administration - Users')

                            UNION ALL

                            SELECT ?ObjectType As objecttype, ?ObjectId As objectid, rightname, ?RightValue As rightvalue
                            FROM RightNames
                            WHERE Rightname NOT IN ('Administration','Administration - Users')";
            }
            else
            {
                strQuery = @"INSERT INTO AccessRights (objecttype, objectid, rightname, rightvalue)
                            SELECT ?ObjectType As objecttype, ?ObjectId As objectid, rightname, ?RightValue As rightvalue
                            FROM RightNames";
            }

            var parameters = new Dictionary<string, object>()
            {
                {"?ObjectType", nObjectType},
                {"?ObjectId", nObjectId},
                {"?RightValue", nRightValue},
            };

            Client.Execute(strQuery, parameters);

            Client.DataSetCaching.Update("AccessRights");
            Client.CacheClient?.ClearCache("AccessRights");
        }

        /// <summary>
        /// Sets the value of the listed rights on rows that already exist; a right with no row for
        /// the object gets no new row. No email sync happens here. A null array throws on Length.
        /// </summary>
        public void updateArray(int nObjectType, int nObjectId, string[] strRightNames, int nRightValue)
        {
            // An empty list returns before any query runs, so the caches are not refreshed either.
            if (strRightNames.Length == 0)
                return;

            string strQuery = "UPDATE AccessRights SET RightValue = ?RightValue WHERE ObjectType = ?ObjectType AND ObjectId = ?ObjectId AND RightName IN(??RightNames)";

            var parameters = new Dictionary<string, object>()
            {
                {"?ObjectType", nObjectType},
                {"?ObjectId", nObjectId},
                {"?RightValue", nRightValue},
                { "??RightNames", strRightNames }
            };

            Client.Execute(strQuery, parameters);

            Client.DataSetCaching.Update("AccessRights");
            Client.CacheClient?.ClearCache("AccessRights");
        }
        
        /// <summary>
        /// Leaves the cache refresh to the caller, which inserts the replacement rows first.
        /// </summary>
        private void deleteByObjectIdAndObjectType(int nObjectId, int nObjectType)
        {
            string strQuery = "DELETE FROM AccessRights WHERE ObjectId=?objectid And ObjectType = ?ObjectType";
            
            var parameters = new Dictionary<string, object>()
            {
                {"?objectid", nObjectId},
                {"?ObjectType", nObjectType},
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// nRightValue is not part of the WHERE clause, so the row is removed whatever value it
        /// held.
        /// </summary>
        private void delete(int nObjectType, int nObjectId, string strRightName, int nRightValue)
        {
            string strQuery = "DELETE FROM AccessRights WHERE ObjectType=?objecttype AND ObjectId=?objectid AND RightName=?rightname";
            
            var parameters = new Dictionary<string, object>()
            {
                {"?objecttype", nObjectType},
                {"?objectid", nObjectId},
                {"?rightname", strRightName},
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Removes every role row (ObjectType 1) for the role, refreshes the caches, then syncs
        /// email sending. Users who had the builder rights only through this role are dropped from
        /// the email sending account.
        /// </summary>
        public void DeleteByRoleId(int nRoleId)
        {
            string strQuery = "DELETE FROM AccessRights WHERE ObjectType=1 AND ObjectId=?roleid";
            
            var parameters = new Dictionary<string, object>()
            {
                {"?roleid", nRoleId},
            };

            Client.Execute(strQuery, parameters);

            Client.DataSetCaching.Update("AccessRights");
            Client.CacheClient?.ClearCache("AccessRights");

            //Copy Access Right to Email Sending
            copyToEmailSending();
        }

        /// <summary>
        /// Checks the logged-in user (Client.LoggedUserId), not an argument. Returns true when at
        /// least one of the given names has a positive value, either on the user directly or
        /// through any of the user's roles. For example, one match among three names is enough.
        /// </summary>
        public bool HasRightNames(string[] strRightNames)
        {
            string query = @"
                SELECT COUNT(*)
                FROM AccessRights 
                WHERE ((objecttype = 0 AND objectid = ?userid) OR (objecttype=1 AND objectid IN (SELECT roleid FROM userroles WHERE userid = ?userid))) 
                    AND rightvalue > 0
                    AND rightname IN (??rightnames)";

            var parameters = new Dictionary<string, object>()
            {
                { "?userid", Client.LoggedUserId },
                { "??rightnames", strRightNames}
            };
            return Client.GetValue<int>(query, parameters) > 0;
        }

        /// <summary>
        /// DISTINCT collapses a right granted both directly and through a role, or through several
        /// roles, into one name. Only rights with a value above 0 count.
        /// </summary>
        public string[] GetByUserId(int userId)
        {
            string query = @"
                SELECT DISTINCT RightName
                FROM AccessRights
                WHERE ((objecttype = 0 AND objectid = ?userid) OR (objecttype=1 AND objectid IN (SELECT roleid FROM userroles WHERE userid = ?userid)))
                    AND rightvalue > 0";

            var parameters = new Dictionary<string, object>() { { "?userid", userId } };
            return Client.GetList<string>(query, parameters).ToArray();
        }

        /// <summary>
        /// "%" is appended, so preffix matches names that start with it. An empty preffix matches
        /// every granted right, and any % or _ inside preffix acts as a LIKE wildcard.
        /// </summary>
        public List<string> GetByUserId(int userId, string preffix)
        {
            string query = @"
                SELECT DISTINCT RightName
                FROM AccessRights
                WHERE ((objecttype = 0 AND objectid = ?userid) OR (objecttype=1 AND objectid IN (SELECT roleid FROM userroles WHERE userid = ?userid)))
                    AND rightvalue > 0
                    AND RightName LIKE ?preffix";

            var parameters = new Dictionary<string, object>() { { "?userid", userId }, { "?preffix", preffix + "%" } };
            return Client.GetList<string>(query, parameters);
        }

        /// <summary>
        /// Same as the single-prefix overload, but a name matching either prefix is returned.
        /// </summary>
        public List<string> GetByUserId(int userId, string preffix1, string preffix2)
        {
            string query = @"
                SELECT DISTINCT RightName
                FROM AccessRights
                WHERE ((objecttype = 0 AND objectid = ?userid) OR (objecttype=1 AND objectid IN (SELECT roleid FROM userroles WHERE userid = ?userid)))
                    AND rightvalue > 0
                    AND (RightName LIKE ?preffix1 OR RightName LIKE ?preffix2)";

            var parameters = new Dictionary<string, object>() { { "?userid", userId }, { "?preffix1", preffix1 + "%" }, { "?preffix2", preffix2 + "%" } };
            return Client.GetList<string>(query, parameters);
        }

        /// <summary>
        /// Unlike the readers above, this requires rightvalue = 1 exactly, so a value of 2 does not
        /// count here. UNION removes a user found both directly and through a role.
        /// </summary>
        public List<int> GetUserIdsByRightName(string rightname)
        {
            string query = @"
                SELECT ObjectId AS UserId
                FROM accessrights
                WHERE rightname = ?rightname
                    AND rightvalue = 1
                    AND objecttype = 0

                UNION

                SELECT userroles.UserId
                FROM accessrights
                    INNER JOIN userroles ON (accessrights.ObjectId = userroles.RoleId)
                WHERE accessrights.rightname = ?rightname
                    AND accessrights.rightvalue = 1
                    AND accessrights.objecttype = 1
                ";

            var parameters = new Dictionary<string, object>() { { "?rightname", rightname } };
            return Client.GetList<int>(query, parameters);
        }

        /// <summary>
        /// Returns one row per (role name, right) pair for the user's roles with a positive value.
        /// Rights set on the user directly are not included.
        /// </summary>
        public DataTable GetRolesAccessRightsByUserId(int userId)
        {
            string query = @"
                SELECT Roles.RoleName, AccessRights.rightname FROM AccessRights
                INNER JOIN Roles ON (Roles.RoleId = AccessRights.objectid AND AccessRights.objecttype = 1 AND AccessRights.rightvalue > 0)
                INNER JOIN UserRoles ON (UserRoles.RoleId = Roles.RoleId)
                WHERE UserRoles.UserId = ?userid;";                

            var parameters = new Dictionary<string, object>() { { "?userid", userId } };

            return Client.GetDataTable(query, parameters);
        }
        #endregion

        #region Copy To Emailing Sending

        /// <summary>
        /// Syncs four Email Template Builder rights to email sending for the account posted under
        /// the logged practice membership user name. The base right goes first, then Add, Edit and
        /// Delete.
        /// </summary>
        internal void copyToEmailSending()
        {
            var dataTableUsers = Client.Users.GetUsernames();
            // With no users, it returns before posting the account, so nothing is sent.
            if (dataTableUsers.Rows.Count <= 0)
                return;

            //Post Account
            var accountId = Client.EmailSendingInterface.PostAccount(Client.LoggedPracticeMembershipUserName);

            //Update 4 Rights
            copyToEmailSending(accountId, dataTableUsers, "Back Office - Design Studio - Email Template Builder");
            copyToEmailSending(accountId, dataTableUsers, "Back Office - Design Studio - Email Template Builder - Add");
            copyToEmailSending(accountId, dataTableUsers, "Back Office - Design Studio - Email Template Builder - Edit");
            copyToEmailSending(accountId, dataTableUsers, "Back Office - Design Studio - Email Template Builder - Delete");
        }

        /// <summary>
        /// Collects the usernames of users who hold the right with value 1. A user id without a
        /// matching row in dataTableUsers is dropped. An empty list is still sent, which clears the
        /// holders on the email side. A right name other than the four handled below sends nothing.
        /// </summary>
        private void copyToEmailSending(int accountId, DataTable dataTableUsers, string rightname)
        {            
            List<int> userIds = this.GetUserIdsByRightName(rightname);
            // Assumes dataTableUsers has "UserId" and "Username" columns. Contains is a linear
            // search of userIds for each user row.
            List<string> usernames = dataTableUsers.AsEnumerable().Where(row => userIds.Contains(Convert.ToInt32(row["UserId"]))).Select(row => row["Username"].ToString()).ToList();

            if (rightname == "Back Office - Design Studio - Email Template Builder")
                Client.EmailSendingInterface.PutAccountUser(accountId, Client.LoggedPracticeMembershipUserName, usernames, true);
            else if (rightname == "Back Office - Design Studio - Email Template Builder - Add")
                Client.EmailSendingInterface.PutAccountUserRight(accountId, "Add", Client.LoggedPracticeMembershipUserName, usernames, true);
            else if (rightname == "Back Office - Design Studio - Email Template Builder - Edit")
                Client.EmailSendingInterface.PutAccountUserRight(accountId, "Edit", Client.LoggedPracticeMembershipUserName, usernames, true);
            else if (rightname == "Back Office - Design Studio - Email Template Builder - Delete")
                Client.EmailSendingInterface.PutAccountUserRight(accountId, "Delete", Client.LoggedPracticeMembershipUserName, usernames, true);
        }

        #endregion
    }
}
