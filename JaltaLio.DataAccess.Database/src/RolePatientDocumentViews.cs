/*
 * Keeps an ordered list of patient document views for each role, where OrderNum gives a view's
 * position within its RoleId. Moving up or down swaps the selected row with its neighbour in two
 * statements. Delete removes a row and then shifts later positions down to close the gap. Each
 * write ends by refreshing DataSetCaching and clearing CacheClient so Get sees the new order.
 * Callers pass the row's current OrderNum, which is never read back from the table.
 */
using System;
using System.Data;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Business Access Object - RolePatientDocumentViews table
	/// </summary>
	public class RolePatientDocumentViews : DataAccessObject, IRolePatientDocumentViews
	{
		// SELECT Roles And Rights Connections
		public DataSet Get()
		{
			return Client.GetDataSetByName("RolePatientDocumentViews");
		}

		// INSERT Roles And Rights Connection
		public int Insert(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			// The caller chooses OrderNum, and nothing here checks that the position is free
			// within the role.
			string sql = @"INSERT INTO RolePatientDocumentViews (RoleId, PatientDocumentViewId, OrderNum) VALUES (?id,?patientdocumentviewid,?ordernum)";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?id", nRoleID },
				{ "?patientdocumentviewid", nPatientDocumentViewID },
				{ "?ordernum", nOrderNum }
			};

			int id = Client.Execute( sql, parameters );
			Client.DataSetCaching.Update("RolePatientDocumentViews");
			Client.CacheClient?.ClearCache("RolePatientDocumentViews");

			return id;
		}

		// UPDATE OrderNum on MoveUp Button click 
		public void UpdateMoveUp(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			// update previous on position
			string sql = "UPDATE RolePatientDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND RoleId=?id";
			// The order of steps matters: the neighbour at nOrderNum - 1 moves to nOrderNum first.
			// Moving the selected row first would leave two rows at nOrderNum - 1, and the
			// neighbour update would then move both of them.
			Dictionary<string, object> prms = new Dictionary<string, object>{
				{ "?ordernum", nOrderNum },
				{ "?oldordernum", nOrderNum - 1 },
				{ "?id", nRoleID }
			};

			Client.Execute(sql, prms);

			// update selected
			sql = "UPDATE RolePatientDocumentViews SET OrderNum=?ordernum WHERE PatientDocumentViewId=?patientdocumentviewid AND RoleId=?id";
			// Example: with the selected row at 3 and its neighbour at 2, the neighbour becomes 3
			// and then the selected row becomes 2; if no row held nOrderNum - 1, the first update
			// matches nothing and the selected row still drops to nOrderNum - 1.
			prms = new Dictionary<string, object>{
				{ "?ordernum", nOrderNum - 1 },
				{ "?patientdocumentviewid", nPatientDocumentViewID },
				{ "?id", nRoleID }
			};

			Client.Execute(sql, prms);
			Client.DataSetCaching.Update("RolePatientDocumentViews");
			Client.CacheClient?.ClearCache("RolePatientDocumentViews");
		}

		// UPDATE OrderNum on MoveDown Button click 
		public void UpdateMoveDown(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			// update next on position
			string sql = "UPDATE RolePatientDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND RoleId=?id";
			// Mirror of UpdateMoveUp: the neighbour at nOrderNum + 1 first takes nOrderNum, then
			// the selected row takes nOrderNum + 1, so a selected row at 3 and a neighbour at 4
			// end as 4 and 3.
			Dictionary<string, object> prms = new Dictionary<string, object>{
				{ "?ordernum", nOrderNum },
				{ "?oldordernum", nOrderNum + 1 },
				{ "?id", nRoleID }
			};

			Client.Execute(sql, prms);

			// update selected
			sql = "UPDATE RolePatientDocumentViews SET OrderNum=?ordernum WHERE PatientDocumentViewId=?patientdocumentviewid AND RoleId=?id";
			prms = new Dictionary<string, object>{
				{ "?ordernum", nOrderNum + 1 },
				{ "?patientdocumentviewid", nPatientDocumentViewID },
				{ "?id", nRoleID }
			};

			Client.Execute(sql, prms);
			Client.DataSetCaching.Update("RolePatientDocumentViews");
			Client.CacheClient?.ClearCache("RolePatientDocumentViews");
		}

		// DELETE Document Views and update OrderNum for rows > nOrderNum for deleted Document View 
		public void Delete(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			// Delete row
			string sql = "DELETE FROM RolePatientDocumentViews WHERE PatientDocumentViewId=?patientdocumentviewid AND RoleID=?roleid";

			Dictionary<string, object> parameters = new Dictionary<string, object> {
				{ "?patientdocumentviewid", nPatientDocumentViewID },
				{ "?roleid", nRoleID }
			};

			// The row is found by view id, but the shift below uses nOrderNum, so nOrderNum must
			// be the deleted row's position.
			Client.Execute(sql, parameters);

			//Update OrderNum
			sql = "UPDATE RolePatientDocumentViews SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND RoleID=?roleid";
			
			parameters = new Dictionary<string, object> {
				{ "?ordernum", nOrderNum },
				{ "?roleid", nRoleID }
			};

			// Example: positions 1, 2, 3, 4 with 2 deleted leave 1, 3, 4, and this shift turns
			// them into 1, 2, 3; rows of other roles keep their numbers.
			Client.Execute(sql, parameters);
			Client.DataSetCaching.Update("RolePatientDocumentViews");
			Client.CacheClient?.ClearCache("RolePatientDocumentViews");
		}
	}
}
