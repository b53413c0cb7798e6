/*
 * Reads and writes the WorkflowDocumentViews table through the shared Client. Get fetches a data
 * set by that name; Insert and Update run parameterized SQL, then refresh the named data set and
 * clear the cache entry of the same name. The refresh comes after Execute so it reflects the
 * write.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class WorkflowDocumentViews : DataAccessObject, IWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("WorkflowDocumentViews");
        }

        public int Insert(string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled)
        {
            string strSql = "INSERT INTO WorkflowDocumentViews (ViewName, TabName, TabColor, SavedSearch, Workflows, Disabled) VALUES " +
                "(?viewname,?tabname,?tabcolor,?savedsearch,?workflows,?disabled)";

            // Keys must match the ?name markers in the SQL text.
            Dictionary<string, object> dictParams = new Dictionary<string, object>
                {
                    {"?viewname", strViewName},
                    {"?tabname", strTabName},
                    {"?tabcolor", strTabColor},
                    {"?savedsearch", strSavedSearch},
                    {"?workflows", strWorkflows},
                    {"?disabled", bDisabled},
                };

            // The count Execute returns goes back to the caller; the cache steps below run
            // whatever it is, even zero.
            int nResult = Client.Execute(strSql, dictParams);
            Client.DataSetCaching.Update("WorkflowDocumentViews");
            // CacheClient may be null; then only the data set refresh happens.
            Client.CacheClient?.ClearCache("WorkflowDocumentViews");
            return nResult;
        }

        public void Update(int nWorkflowDocumentViewID, string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled)
        {
            string strSql = "UPDATE WorkflowDocumentViews SET ViewName=?viewname, TabName=?tabname, TabColor=?tabcolor, " +
                "SavedSearch=?savedsearch, Workflows=?workflows, Disabled=?disabled " +
                "WHERE WorkflowDocumentViewId=?workflowdocumentviewid";

            // The id feeds only the WHERE clause; an id matching no row changes nothing, yet the
            // caches are still refreshed.
            Dictionary<string, object> dictParams = new Dictionary<string, object>
                {
                    {"?viewname", strViewName},
                    {"?tabname", strTabName},
                    {"?tabcolor", strTabColor},
                    {"?savedsearch", strSavedSearch},
                    {"?workflows", strWorkflows},
                    {"?disabled", bDisabled},
                    {"?workflowdocumentviewid", nWorkflowDocumentViewID},
                };

            // Execute's result is dropped, so callers cannot tell whether any row was updated.
            Client.Execute(strSql, dictParams);

            Client.DataSetCaching.Update("WorkflowDocumentViews");
            Client.CacheClient?.ClearCache("WorkflowDocumentViews");
        }
    }
}
