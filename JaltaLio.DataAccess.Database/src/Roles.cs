/*
 * Manages the Roles table: load, insert, update, delete, and a check of which role names already
 * exist. Each writer refreshes Client.DataSetCaching and clears the CacheClient entry for Roles
 * after its statement, so Get sees the change.
 */
using System;
using System.Data;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Business Access Object - Roles table
	/// </summary>
	public class Roles : DataAccessObject, IRoles
	{
		// SELECT Roles
		public DataSet Get()
		{
			return Client.GetDataSetByName("Roles");
		}

		// INSERT Role
		public int Insert(string strRoleName)
		{
			// The one-argument overload stores an empty description.
			return Insert(strRoleName, "");
		}
		
		// INSERT Role
		public int Insert(string strRoleName, string strDescription)
		{
			string sql = @"INSERT INTO Roles (RoleName, Description) VALUES (?name, ?description)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?name", strRoleName },
				{ "?description", strDescription }
			};

			int id = Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("Roles");
			Client.CacheClient?.ClearCache("Roles");

			return id;
		}

		// UPDATE Role
		public void Update(int nRoleId, string strName, string strDescription)
		{
			string sql = @"UPDATE Roles SET RoleName=?name, Description=?description WHERE RoleId=?id";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?name", strName },
				{ "?description", strDescription },
				{ "?id", nRoleId }
			};

			Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("Roles");
			Client.CacheClient?.ClearCache("Roles");
		}

		// DELETE Role
		public void Delete(int nRoleID)
		{
			// Both statements go in one command: the role row is removed along with every
			// UserRoles link to it, and only the Roles caches are refreshed afterward.
			string sql = @"DELETE FROM Roles WHERE RoleId=?roleid;
                          DELETE FROM UserRoles WHERE RoleId=?roleid;";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?roleid", nRoleID }
			};

			Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("Roles");
			Client.CacheClient?.ClearCache("Roles");
		}

		// Get existed roles in table Roles
		public string[] GetRolesByNames(string[] strRolesNames)
		{
			// Returns only the given names that exist as RoleName, so names missing from the table
			// are dropped and the result can be shorter than the input; the whole array is bound
			// under the "??strRolesNames" key used in the IN list.
			string sql = @"
                SELECT RoleName FROM Roles
                WHERE RoleName IN(??strRolesNames)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "??strRolesNames", strRolesNames }
			};

			List<string> list = Client.GetList<string>(sql, parameters);

			return list.ToArray();
		}
	}
}
