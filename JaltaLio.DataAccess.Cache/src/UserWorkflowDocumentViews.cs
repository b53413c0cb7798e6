/*
 * Builds one user's list of workflow document views by joining the shared view cache, reached
 * through obj.Client, with this cache of user-to-view assignments on WorkflowDocumentViewId.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserWorkflowDocumentViews
    {
        /// <summary>
        /// Gets the enabled workflow document views assigned to a user, in the user's order.
        /// </summary>
        public static DataSet GetForListView(this IUserWorkflowDocumentViews obj, Int32 nUserID)
        {
            // Being an inner join, it drops an assignment whose view id is missing from the view
            // cache, and it filters out Disabled views even when they are assigned. Rows sort by
            // the assignment's OrderNum, compared as raw column objects.
            return (from workflowDocumentViews in obj.Client.WorkflowDocumentViews.GetCacheDataRows()
                    join UserWorkflowDocumentViews in obj.GetCacheDataRows()
                        on Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]) equals Convert.ToInt32(UserWorkflowDocumentViews["WorkflowDocumentViewId"])

                    where !Convert.ToBoolean(workflowDocumentViews["Disabled"]) &&
                          Convert.ToInt32(UserWorkflowDocumentViews["UserId"]) == nUserID
                    orderby UserWorkflowDocumentViews["OrderNum"]
                    select new
                    {
                        // A view assigned twice to the same user appears twice, because nothing
                        // here removes duplicates.
                        nWorkflowDocumentViewID = Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]),
                        strViewName = Convert.ToString(workflowDocumentViews["ViewName"]),
                        strTabName = Convert.ToString(workflowDocumentViews["tabname"]),
                        strTabColor = Convert.ToString(workflowDocumentViews["tabcolor"]),
                        strSavedSearch = Convert .ToString(workflowDocumentViews["SavedSearch"]),
                        strWorkflows = Convert.ToString(workflowDocumentViews["Workflows"])
                    }).ToDataSet();
        }
    }
}
