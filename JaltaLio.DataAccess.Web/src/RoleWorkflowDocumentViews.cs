/*
 * Reads and changes the links between roles and workflow document views, each link carrying an
 * order number. Reads go through GetDataSetByName with the name RoleWorkflowDocumentViews. Every
 * write sends the same three values to the Client and then clears the cache entry under that same
 * name, so callers need no extra step after a write. The move-up and move-down methods differ only
 * in route.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class RoleWorkflowDocumentViews : DataAccessObject, IRoleWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("RoleWorkflowDocumentViews");
        }

        public int Insert(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleID", nRoleID },
                { "nWorkflowDocumentViewID", nWorkflowDocumentViewID },
                { "nOrderNum", nOrderNum}
            };

            // Insert posts to the bare resource route and passes back the int the client yields,
            // unchanged.
            int result = Client.Execute<int>("RoleWorkflowDocumentViews", "POST", parameters);
            // The ?. skips the clear when CacheClient is null. If Execute throws, this line never
            // runs and the cache is left as it was.
            Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
            return result;
        }

        public void UpdateMoveUp(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleID", nRoleID },
                { "nWorkflowDocumentViewID", nWorkflowDocumentViewID },
                { "nOrderNum", nOrderNum}
            };

            // The clear comes after the move, so a failed move leaves the cache untouched.
            Client.Execute("RoleWorkflowDocumentViews/UpdateMoveUp", "PUT", parameters);
            Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }

        public void UpdateMoveDown(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleID", nRoleID },
                { "nWorkflowDocumentViewID", nWorkflowDocumentViewID },
                { "nOrderNum", nOrderNum }
            };

            Client.Execute("RoleWorkflowDocumentViews/UpdateMoveDown", "PUT", parameters);
            Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }

        public void Delete(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRoleID", nRoleID },
                { "nWorkflowDocumentViewID", nWorkflowDocumentViewID },
                { "nOrderNum", nOrderNum }
            };

            // Delete uses the same bare route as Insert but with DELETE, and it sends the order
            // number as well as the two ids.
            Client.Execute("RoleWorkflowDocumentViews", "DELETE", parameters);
            Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }
    }
}
