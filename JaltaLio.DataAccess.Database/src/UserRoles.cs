/*
 * Reads and changes user-to-role links in the UserRoles table through the shared Client. Each
 * write runs a parameterized statement, then refreshes the cached "UserRoles" data set and clears
 * the optional external cache under that key, so a later Get sees the change.
 */
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
	public class UserRoles : DataAccessObject, IUserRoles
	{
		public DataSet Get()
		{
			return this.Client.GetDataSetByName("UserRoles");
		}

		public int Insert(int nUserRoleID, int nRoleID)
		{
			string SQLstr = "INSERT INTO UserRoles (UserId, RoleId) VALUES (?userid,?roleid)";
			Dictionary<string, object> Params = new Dictionary<string, object> { { "?userid", nUserRoleID }, { "?roleid", nRoleID } };
			int result = this.Client.Execute(SQLstr, Params);
			this.Client.DataSetCaching.Update("UserRoles");
			this.Client.CacheClient?.ClearCache("UserRoles");
			return result;
		}

		public void Delete(int nUserRoleID, int nRoleID)
		{
			string SQLstr = "DELETE FROM UserRoles WHERE UserId=?userid AND RoleId=?roleid";
			Dictionary<string, object> Params = new Dictionary<string, object> { { "?userid", nUserRoleID }, { "?roleid", nRoleID } };
			this.Client.Execute(SQLstr, Params);
			this.Client.DataSetCaching.Update("UserRoles");
			this.Client.CacheClient?.ClearCache("UserRoles");
		}

		/// <summary>
		/// The inner join gives one row per linked role; a user with no links yields an empty
		/// table.
		/// </summary>
		public DataTable GetRolesByUserId(int nUserRoleID)
		{
			string SQLstr = @"
                SELECT RoleName,Description FROM Roles
                INNER JOIN UserRoles ON(UserRoles.RoleId = Roles.RoleId)
                WHERE UserRoles.UserId = ?userid;";

			Dictionary<string, object> Params = new Dictionary<string, object> { { "?userid", nUserRoleID } };
			return this.Client.GetDataTable(SQLstr, Params);
		}

		/// <summary>
		/// Adds only the named roles the user lacks; no link is removed, so repeating the call
		/// inserts nothing, and names with no Roles row are skipped.
		/// </summary>
		public void updateArray(int nUserRoleID, string[] strRolesNames)
		{
			// An empty array returns before any statement or cache refresh runs.
			if (strRolesNames.Length == 0)
			{
				return;
			}

			string SQLstr = @"
                            INSERT INTO UserRoles(UserId, RoleId)
                                SELECT ?nUserRoleID, Roles.RoleId
                                FROM Roles
                                WHERE Roles.RoleName IN(??strRolesNames)
                                AND Roles.RoleId NOT IN(
                                    SELECT RoleId FROM UserRoles WHERE UserId = ?nUserRoleID
                                )";

			Dictionary<string, object> Params = new Dictionary<string, object> { { "?nUserRoleID", nUserRoleID }, { "??strRolesNames", strRolesNames } };
			this.Client.Execute(SQLstr, Params);
			this.Client.DataSetCaching.Update("UserRoles");
			this.Client.CacheClient?.ClearCache("UserRoles");
		}
	}
}
