/*
 * Wraps the WorkflowDocumentViews web resource. Get reads it as a named DataSet. Insert and Update
 * send a view's name, tab name, tab colour, saved search, workflows text and disabled flag with a
 * secure call. Each write then clears the cache entry under the same name Get uses, skipping this
 * when no cache client is set.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class WorkflowDocumentViews : DataAccessObject, IWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("WorkflowDocumentViews");
        }

        /// <summary>
        /// Returns the int from the POST call after the cache clear. The string fields are sent as
        /// given, null included.
        /// </summary>
        public int Insert(string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("strViewName", strViewName);
            lstProperties.Add("strTabName", strTabName);
            lstProperties.Add("strTabColor", strTabColor);
            lstProperties.Add("strSavedSearch", strSavedSearch);
            lstProperties.Add("strWorkflows", strWorkflows);
            lstProperties.Add("bDisabled", bDisabled);

            int nRow = this.Client.Execute<int>("WorkflowDocumentViews", HttpMethods.POST, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("WorkflowDocumentViews");

            return nRow;
        }

        /// <summary>
        /// Sends the same fields as Insert plus the view id, using PUT, and returns nothing.
        /// </summary>
        public void Update(int nWorkflowDocumentViewID, string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nWorkflowDocumentViewID", nWorkflowDocumentViewID);
            lstProperties.Add("strViewName", strViewName);
            lstProperties.Add("strTabName", strTabName);
            lstProperties.Add("strTabColor", strTabColor);
            lstProperties.Add("strSavedSearch", strSavedSearch);
            lstProperties.Add("strWorkflows", strWorkflows);
            lstProperties.Add("bDisabled", bDisabled);

            this.Client.Execute("WorkflowDocumentViews", HttpMethods.PUT, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("WorkflowDocumentViews");
        }
    }
}
