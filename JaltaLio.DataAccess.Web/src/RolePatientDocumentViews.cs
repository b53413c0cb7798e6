/*
 * Keeps role-to-patient-document-view rows through the web service. Every method sends the same
 * three keys: role id, view id and order number. Insert, Delete and the two move calls differ only
 * in route and verb. Each write clears the RolePatientDocumentViews cache entry, when a cache
 * client exists, after its request returns.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class RolePatientDocumentViews : DataAccessObject, IRolePatientDocumentViews
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("RolePatientDocumentViews");
		}

		public int Insert(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			var dict = new Dictionary<string, object>
            {
                { "nRoleID", nRoleID },
                { "nPatientDocumentViewID", nPatientDocumentViewID },
                { "nOrderNum", nOrderNum }
            };
			var result = Client.Execute<int>("RolePatientDocumentViews", "POST", dict);
            Client.CacheClient?.ClearCache("RolePatientDocumentViews");
            return result;
        }

		/// <summary>
		/// Move up and move down send identical keys and differ only in route. This method sends
		/// the row's current order number as given and does not compute a new one.
		/// </summary>
		public void UpdateMoveUp(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
            var dict = new Dictionary<string, object>
            {
                { "nRoleID", nRoleID },
                { "nPatientDocumentViewID", nPatientDocumentViewID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("RolePatientDocumentViews/UpdateMoveUp", "PUT", dict);
            Client.CacheClient?.ClearCache("RolePatientDocumentViews");
        }

		public void UpdateMoveDown(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
			var dict = new Dictionary<string, object>
            {
                { "nRoleID", nRoleID },
                { "nPatientDocumentViewID", nPatientDocumentViewID },
                { "nOrderNum", nOrderNum }
            };
			Client.Execute("RolePatientDocumentViews/UpdateMoveDown", "PUT", dict);
            Client.CacheClient?.ClearCache("RolePatientDocumentViews");
        }

		/// <summary>
		/// Delete identifies the row by all three values, including nOrderNum. An order number read
		/// before a move is sent unchanged.
		/// </summary>
		public void Delete(int nRoleID, int nPatientDocumentViewID, int nOrderNum)
		{
            var dict = new Dictionary<string, object>
            {
                { "nRoleID", nRoleID },
                { "nPatientDocumentViewID", nPatientDocumentViewID },
                { "nOrderNum", nOrderNum }
            };
            Client.Execute("RolePatientDocumentViews", "DELETE", dict);
            Client.CacheClient?.ClearCache("RolePatientDocumentViews");
        }
	}
}
