/*
 * Maintains a per-user ordered list of workflow document views, where OrderNum holds each view's
 * position among the user's rows. Insert adds a row at a given position, the two move methods swap
 * a view with its neighbour, and Delete removes a view and closes the gap. The methods take the
 * nOrderNum passed in as the view's current position rather than reading it from the table. Each
 * write ends by refreshing the DataSetCaching entry named after the class and clearing CacheClient
 * when present.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class UserWorkflowDocumentViews : DataAccessObject, IUserWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(this.GetType().Name);
        }

        /// <summary>
        /// The nUserWorkflowID argument is written into the UserId column, and the returned count
        /// comes straight from Client.Execute.
        /// </summary>
        public int Insert(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            string strQuery = "INSERT INTO UserWorkflowDocumentViews (UserId, WorkflowDocumentViewId, OrderNum) VALUES (?id,?workflowdocumentviewid,?ordernum)";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?id"] = nUserWorkflowID;
            dictParameters["?workflowdocumentviewid"] = nWorkflowDocumentViewID;
            dictParameters["?ordernum"] = nOrderNum;

            int nInsertedRows = Client.Execute(strQuery, dictParameters);

            Client.DataSetCaching.Update(this.GetType().Name);
            Client.CacheClient?.ClearCache(this.GetType().Name);

            return nInsertedRows;
        }

        public void UpdateMoveUp(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // The order of the two statements matters: the neighbour at nOrderNum-1 moves to
            // nOrderNum first, and only then does the moving view take nOrderNum-1. Run the other
            // way round, the first query would also catch the view just moved. Example: a view at
            // 3 moves up, so the row at 2 becomes 3 and then the view becomes 2.
            string strQuery = "UPDATE UserWorkflowDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND UserId=?id";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?ordernum"] = nOrderNum;
            dictParameters["?oldordernum"] = nOrderNum - 1;
            dictParameters["?id"] = nUserWorkflowID;

            int nUpdatedRows = Client.Execute(strQuery, dictParameters);

            strQuery = "UPDATE UserWorkflowDocumentViews SET OrderNum=?ordernum WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND UserId=?id";

            dictParameters = new Dictionary<string, object>();
            dictParameters["?ordernum"] = nOrderNum - 1;
            dictParameters["?workflowdocumentviewid"] = nWorkflowDocumentViewID;
            dictParameters["?id"] = nUserWorkflowID;

            nUpdatedRows = Client.Execute(strQuery, dictParameters);

            Client.DataSetCaching.Update(this.GetType().Name);
            Client.CacheClient?.ClearCache(this.GetType().Name);

        }

        public void UpdateMoveDown(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            // Mirrors UpdateMoveUp: the row at nOrderNum+1 takes nOrderNum, then the view takes
            // nOrderNum+1. For example, a view at 2 with a neighbour at 3 ends at 3, and the
            // neighbour ends at 2.
            string strQuery = "UPDATE UserWorkflowDocumentViews SET OrderNum=?ordernum WHERE OrderNum=?oldordernum AND UserId=?id";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?ordernum"] = nOrderNum;
            dictParameters["?oldordernum"] = nOrderNum + 1;
            dictParameters["?id"] = nUserWorkflowID;

            int nUpdatedRows = Client.Execute(strQuery, dictParameters);

            strQuery = "UPDATE UserWorkflowDocumentViews SET OrderNum=?ordernum WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND UserId=?id";

            dictParameters = new Dictionary<string, object>();
            dictParameters["?ordernum"] = nOrderNum + 1;
            dictParameters["?workflowdocumentviewid"] = nWorkflowDocumentViewID;
            dictParameters["?id"] = nUserWorkflowID;

            nUpdatedRows = Client.Execute(strQuery, dictParameters);

            Client.DataSetCaching.Update(this.GetType().Name);
            Client.CacheClient?.ClearCache(this.GetType().Name);
        }

        public void Delete(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            string strQuery = "DELETE FROM UserWorkflowDocumentViews WHERE WorkflowDocumentViewId=?workflowdocumentviewid AND UserID=?userid";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?workflowdocumentviewid"] = nWorkflowDocumentViewID;
            dictParameters["?userid"] = nUserWorkflowID;

            int nDeletedRows = Client.Execute(strQuery, dictParameters);

            // Each of the same user's rows above the deleted position moves down by one; for
            // example, positions 1,2,3,4 with 2 deleted become 1,2,3. The shift is correct only
            // when nOrderNum is the deleted view's position.
            strQuery = "UPDATE UserWorkflowDocumentViews SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND UserID=?userid";

            dictParameters = new Dictionary<string, object>();
            dictParameters["?ordernum"] = nOrderNum;
            dictParameters["?userid"] = nUserWorkflowID;

            nDeletedRows = Client.Execute(strQuery, dictParameters);

            Client.DataSetCaching.Update(this.GetType().Name);
            Client.CacheClient?.ClearCache(this.GetType().Name);
        }
    }
}
