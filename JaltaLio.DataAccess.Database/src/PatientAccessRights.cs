/*
 * Reads and writes patient access rights: rows that grant either a user (ObjectType 0) or a role
 * (ObjectType 1) access to one patient, each with a Locked flag. The ListView and ComboBox queries
 * feed the grant screens, and GetLockTypeByPatientIdAndUserId ranks the rights that apply to the
 * logged-in user. The commands insert a grant, change its Locked flag or soft-delete it. Delete
 * never removes a row; it stamps DeletedUserId, and every query here that reads
 * PatientAccessRights, except GetById, keeps only rows where DeletedUserId is 0. A deleted grant
 * therefore drops out of the lists, the lock ranking and the role exclusion. All calls go through
 * the shared Client with named ?parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object for PatientAccessRights
    /// </summary>
    public class PatientAccessRights : DataAccessObject, IPatientAccessRights
    {
        #region Queries

        /// <summary>
        /// Returns data to databind ListView
        /// </summary>
        /// <param name="nPatientId">Id of the selected patient</param>
        /// <returns>DataSet</returns>
        public DataSet GetByPatientAndUserForListView(int nPatientId)
        {
            // Joins user grants to Users and shows the name as 'lastname, firstname'. When both
            // parts are null or empty, the ifnull concat yields just ', ', whose length is 2, so
            // the login username is shown instead. Example: lastname 'Ng' and firstname 'Al' give
            // length 6 and 'Ng, Al'; both NULL give length 2 and the username. The blank col
            // column and the Locked/Unlocked text are display columns.
            string strQuery = @"SELECT PatientAccessRights.PatientAccessRightId,
                                ' ' as col,
                                if(length(concat(ifnull(lastname,''), ', ' ,ifnull(firstname,'')))=2, username, concat(lastname, ', ' ,firstname)) as username,
                                if(Locked = 0, 'Unlocked', 'Locked') as locked
                        FROM PatientAccessRights, Users 
                        WHERE PatientAccessRights.PatientId=?patientid 
                        AND PatientAccessRights.ObjectType=0 
                        AND DeletedUserId=0 
                        AND Users.UserId=PatientAccessRights.ObjectId";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strQuery, dictParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns data to databind ListView
        /// </summary>
        /// <param name="nPatientId">Id of the selected patient</param>
        /// <returns>DataSet</returns>
        public DataSet GetByPatientAndRoleForListView(int nPatientId)
        {
            // Mirrors the user list for role grants (ObjectType 1), joined to Roles for the role
            // name, and also skips soft-deleted grants.
            string strQuery = @"SELECT PatientAccessRights.PatientAccessRightId,
                                '' col,
                                Roles.RoleName,
                                if(PatientAccessRights.Locked = 0, 'Unlocked', 'Locked') as locked
                            FROM PatientAccessRights, Roles
                            WHERE PatientAccessRights.PatientId=?patientid
                            AND PatientAccessRights.ObjectType=1
                            AND DeletedUserId=0
                            AND Roles.RoleId=PatientAccessRights.ObjectId"; ;

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };
            return Client.GetDataSet(strQuery, dictParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns data to databind ComboBox
        /// </summary>
        /// <param name="nPatientId">Id of the patient</param>
        /// <param name="nSelectedRoleId">Id of the role. When >0, returns only the selected role; otherwise, returns all roles which have not been given permission for this patient</param>
        /// <returns>DataSet</returns>
        public DataSet GetByPatientAndRoleForComboBox(int nPatientId, int nSelectedRoleId)
        {
            // By default lists only the roles that have no live role grant for this patient,
            // sorted by name, so a granted role is not offered again. A grant removed by Delete
            // makes its role selectable again.
            string strQuery = "SELECT roleid, rolename FROM Roles WHERE RoleId NOT IN (SELECT ObjectId FROM PatientAccessRights WHERE PatientId=?patientid AND ObjectType=1 AND DeletedUserId=0) ORDER BY RoleName";
            // An already granted role would be filtered out by the query above, so a positive id
            // replaces it with a lookup of just that role.
            if (nSelectedRoleId > 0)
                strQuery = "SELECT roleid, rolename FROM Roles WHERE RoleId=?roleid";

            // Both parameters are always bound, but each query uses only the one it names.
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?roleid", nSelectedRoleId }
            };
            return Client.GetDataSet(strQuery, dictParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Returns Lock Type of the current patient and user
        /// </summary>
        /// <param name="nPatientId">Id of the patient</param>
        /// <returns>int</returns>
        public int GetLockTypeByPatientIdAndUserId(int nPatientId)
        {
            // Ranks every live grant on this patient that applies to the logged-in user, either
            // directly (ObjectType 0) or through one of the user's roles in userroles. The CASE is
            // checked top to bottom: a locked user grant is 1, any unlocked grant (user or role)
            // is 2, and a locked role grant is 3. Ascending order puts the lowest code first.
            // Example: a user with one unlocked role grant and one locked role grant gets rows 2
            // and 3, with 2 first.
            string strQuery = @"
                SELECT 
                    CASE
                        WHEN objecttype = 0 AND locked = 1 THEN 1
                        WHEN locked = 0 THEN 2
                        WHEN locked = 1 THEN 3
                    END AS LockType
                FROM PatientAccessRights
                WHERE PatientId = ?patientid
                    AND ((objecttype = 0 AND objectid = ?userid) OR (objecttype = 1 AND objectid IN (SELECT roleid FROM userroles WHERE userid = ?userid)))
                    AND DeletedUserId = 0
                ORDER BY LockType
                ";

            // ?userid appears twice in the query, for the direct grant and for the userroles
            // subquery. It is always the logged-in user, not a parameter of this method.
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?userid", Client.LoggedUserId }
            };
            // Only one int is returned, so the ORDER BY above decides which code stands for the
            // user.
            return Client.GetValue<int>(strQuery, dictParams);
        }

        /// <summary>
        /// Returns one specific entity by key
        /// </summary>
        /// <param name="nPatientAccessRightId">Id of the PatientAccessRight</param>
        /// <returns>DataRow</returns>
        public DataRow GetById(int nPatientAccessRightId)
        {
            // Has no DeletedUserId filter, so a soft-deleted grant is still returned by its id.
            String strQuery = "SELECT * FROM PatientAccessRights WHERE PatientAccessRightId=?patientaccessrightid";
            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?patientaccessrightid", nPatientAccessRightId }
            };
            return Client.GetDataRow(strQuery, dictParams);
        }

        /// <summary>
        /// Returns the ids of users with a live direct grant (ObjectType 0) on the given patient;
        /// role grants are not included.
        /// </summary>
        public List<int> GetObjectIdsById(int nPatientId)
        {
            List<int> lstObjectIds = new List<int>();
            String strQuery = "SELECT ObjectId FROM PatientAccessRights WHERE PatientId=?patientid AND ObjectType=0 AND DeletedUserId=0";
            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };
            DataSet dtaObjectIds = Client.GetDataSet(strQuery, dictParams, DataAccessObject.DEFAULT_TIMEOUT);
            // A null DataSet, or one with no tables, yields an empty list instead of an error.
            if (dtaObjectIds != null && dtaObjectIds.Tables.Count > 0)
                foreach (DataRow drwObjectId in dtaObjectIds.Tables[0].Rows)
                    lstObjectIds.Add(Convert.ToInt32(drwObjectId["ObjectId"]));

            return lstObjectIds;
        }

        #endregion Queries

        #region Commands

        /// <summary>
        /// Inserts the PatientAccessRights
        /// </summary>
        /// <param name="nPatientId">Id of the Patient</param>
        /// <param name="nObjectType">Type of the object</param>
        /// <param name="nObjectId">Id of the object</param>
        /// <param name="nLocked">Whether the PatientAccessRight is locked</param>
        /// <returns></returns>
        public int Insert(int nPatientId, int nObjectType, int nObjectId, int nLocked)
        {
            // Creates a grant with server-side NOW() as CreatedDate and the logged-in user as
            // creator. The queries above only see the new row if its DeletedUserId reads as 0.
            string strCmd = "INSERT INTO PatientAccessRights (PatientId, ObjectType, ObjectId, Locked, CreatedDate, CreatedUserId) VALUES (?patientid, ?objecttype, ?objectid, ?locked, NOW(), ?createduserid)";

            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?objecttype", nObjectType },
                { "?objectid", nObjectId },
                { "?locked", nLocked },
                { "?createduserid", Client.LoggedUserId }
            };
            return Client.Execute(strCmd, dictParams);
        }

        /// <summary>
        /// Updates the PatientAccessRight
        /// </summary>
        /// <param name="nPatientAccessRightId">Id of the PatientAccessRight</param>
        /// <param name="nLocked">Whether the PatientAccessRight is locked</param>
        public void Update(int nPatientAccessRightId, int nLocked)
        {
            // Changes only the Locked flag. There is no DeletedUserId filter, so a soft-deleted
            // row is updated too.
            string strCmd = "UPDATE PatientAccessRights SET Locked=?locked WHERE PatientAccessRightId=?patientaccessrightid";

            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?locked", nLocked },
                { "?patientaccessrightid", nPatientAccessRightId }
            };
            Client.Execute(strCmd, dictParams);
        }

        /// <summary>
        /// Deletes the PatientAccessRight
        /// </summary>
        /// <param name="nPatientAccessRightId">Id of the PatientAccessRight</param>
        public void Delete(int nPatientAccessRightId)
        {
            // Soft delete: the row stays, stamped with NOW() and the deleting user's id, and the
            // DeletedUserId=0 filters elsewhere hide it from then on.
            string strCmd = "UPDATE PatientAccessRights SET DeletedDate = NOW(), DeletedUserId = ?deleteduserid WHERE PatientAccessRightId = ?patientaccessrightid";

            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?deleteduserid", Client.LoggedUserId },
                { "?patientaccessrightid", nPatientAccessRightId }
            };
            Client.Execute(strCmd, dictParams);
        }

        #endregion Commands
    }
}
