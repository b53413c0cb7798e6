/*
 * Keeps a per-role, ordered list of workflow document views, where each row links a role to a view
 * with an OrderNum position. Get reads a named dataset through the shared client. Insert, move up,
 * move down and delete each run parameterized SQL through Client.Execute and then refresh the
 * cached dataset and clear the optional cache under that same name. Moving swaps a view with its
 * neighbour in two statements, and deleting closes the gap it leaves.
 */
namespace JaltaLio.DataAccess.Database
{
    using JaltaLio.DataAccess.Database.Common;
    using System.Collections.Generic;
    using System.Data;

    public class RoleWorkflowDocumentViews : DataAccessObject, IRoleWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("RoleWorkflowDocumentViews", null, null);
        }

        public int Insert(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // The ?id placeholder binds to the RoleId column; the value from Execute is returned
            // as is.
            var query = "INSERT INTO RoleWorkflowDocumentViews (RoleId, WorkflowDocumentViewId, OrderNum) VALUES (?id,?workflowdocumentviewid,?ordernum)";
            var parameters = new Dictionary<string, object>
            {
                { "?id", nRoleID },
                { "?workflowdocumentviewid", nWorkflowDocumentViewID },
                { "?ordernum", nOrderNum }
            };

            var result = this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            // Get reads the dataset under this same name, so it is refreshed after the write.
            this.Client.DataSetCaching.Update("RoleWorkflowDocumentViews");
            this.Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");

            return result;
        }


        public void UpdateMoveUp(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // The first statement moves the neighbour above (at nOrderNum - 1) down into
            // nOrderNum. For example, moving the view at 3 up sets the row at 2 to 3. This must
            // run before the target's own update: if the target were set to 2 first, this
            // statement would match both rows at 2.
            var query = "UPDATE RoleWorkflowDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND RoleId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?ordernum", nOrderNum },
                { "?oldordernum", nOrderNum - 1 },
                { "?id", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            // After the first step, two rows share nOrderNum, so the target is found by its view
            // ID rather than by position. It then takes nOrderNum - 1.
            query = "UPDATE RoleWorkflowDocumentViews SET OrderNum=?ordernum WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND RoleId=?id";
            parameters = new Dictionary<string, object>
            {
                { "?ordernum", nOrderNum - 1 },
                { "?workflowdocumentviewid", nWorkflowDocumentViewID },
                { "?id", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            this.Client.DataSetCaching.Update("RoleWorkflowDocumentViews");
            this.Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }

        public void UpdateMoveDown(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // This mirrors moving up. Moving the view at 3 down sets the row at 4 to 3, then sets
            // the target to 4. If no row sits at nOrderNum + 1, nothing changes here, but the
            // target still moves to nOrderNum + 1.
            var query = "UPDATE RoleWorkflowDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND RoleId=?id";
            var parameters = new Dictionary<string, object>
            {
                { "?ordernum", nOrderNum },
                { "?oldordernum", nOrderNum + 1 },
                { "?id", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            query = "UPDATE RoleWorkflowDocumentViews SET OrderNum=?ordernum WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND RoleId=?id";
            parameters = new Dictionary<string, object>
            {
                { "?ordernum", nOrderNum + 1 },
                { "?workflowdocumentviewid", nWorkflowDocumentViewID },
                { "?id", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            this.Client.DataSetCaching.Update("RoleWorkflowDocumentViews");
            this.Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }

        public void Delete(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // Only the role and view identify the row to delete; nOrderNum is used only by the
            // renumbering that follows.
            var query = "DELETE FROM RoleWorkflowDocumentViews WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND RoleID=?roleid";
            var parameters = new Dictionary<string, object>
            {
                { "?workflowdocumentviewid", nWorkflowDocumentViewID },
                { "?roleid", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            // Shifts every later row of the role back one position. For example, deleting position
            // 2 from 1,2,3,4 leaves 1,2,3.
            query = "UPDATE RoleWorkflowDocumentViews SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND RoleID=?roleid";
            parameters = new Dictionary<string, object>
            {
                { "?ordernum", nOrderNum },
                { "?roleid", nRoleID }
            };
            this.Client.Execute(query, parameters, DataAccessObject.DEFAULT_TIMEOUT, false, null, null);

            this.Client.DataSetCaching.Update("RoleWorkflowDocumentViews");
            this.Client.CacheClient?.ClearCache("RoleWorkflowDocumentViews");
        }
    }
}
