/*
 * Queries over the cached workflow document view table that mostly produce DataSets for list views
 * and combo boxes. Several methods combine it with other caches reached through obj.Client, namely
 * role assignments, user assignments and user roles, either to exclude views already assigned or
 * to list the assigned ones. Disabled views are left out everywhere except GetById,
 * GetSavedSearchById and GetForListView with bShowDisabled set. Column names vary in letter case,
 * which DataRow name lookup tolerates.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class WorkflowDocumentViews
    {
        /// <summary>
        /// A primary-key lookup that returns null for a missing table, an empty table or an unknown
        /// id.
        /// </summary>
        public static DataRow GetById(this IWorkflowDocumentViews obj, Int32 id)
        {
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            else
                return null;
        }
        /// <summary>
        /// Returns an empty string, not null, for an unknown id, and Convert.ToString also turns a
        /// DBNull saved search into an empty string, so callers cannot tell the two apart.
        /// </summary>
        public static String GetSavedSearchById(this IWorkflowDocumentViews obj, Int32 id)
        {
            DataRow drView = GetById(obj, id);
            if (drView != null)
                return Convert.ToString(drView["savedsearch"]);
            else
                return "";
        }
        /// <summary>
        /// When bShowDisabled is true every row is kept, and otherwise only rows whose Disabled is
        /// false. The bDisabled column lets callers mark disabled rows when they are shown.
        /// </summary>
        public static DataSet GetForListView(this IWorkflowDocumentViews obj, Boolean bShowDisabled)
        {
            return obj.GetCacheDataRows()
                .Where(row => bShowDisabled || !Convert.ToBoolean(row["Disabled"]))
                .OrderBy(row => row["ViewName"])
                .Select(row => 
                    new
                    {
                        nWorkflowDocumentViewID = Convert.ToInt32(row["workflowdocumentviewid"]),
                        strViewName = Convert.ToString(row["viewname"]),
                        strTabName = Convert.ToString(row["TabName"]),
                        strTabColor = Convert.ToString(row["tabcolor"]),
                        strSavedSearch = Convert.ToString(row["savedsearch"]),
                        bDisabled = Convert.ToBoolean(row["Disabled"])
                    }).ToDataSet();
        }
        /// <summary>
        /// Lists enabled views that the given role has not been assigned, sorted by name.
        /// </summary>
        public static DataSet GetForListViewNotInRoleWorkflow(this IWorkflowDocumentViews obj, Int32 nRoleID)
        {
            // The inner query re-reads the role assignment cache and scans it for every view row,
            // so the cost grows with views times assignments. Contains compares the boxed id
            // objects with Equals, so a match needs both columns to hold the same numeric type.
            return obj.GetCacheDataRows()
                .Where(row =>   !Convert.ToBoolean(row["Disabled"]) &&
                                !obj.Client.RoleWorkflowDocumentViews.GetCacheDataRows()
                                                        .Where(row2 => Convert.ToInt32(row2["RoleID"]) == nRoleID)
                                                        .Select(row2 => row2["WorkflowDocumentViewId"]).Contains(row["WorkflowDocumentViewId"])
                )
                .OrderBy(row => row["ViewName"])
                .Select(row =>
                    new
                    {
                        nWorkflowDocumentViewID = Convert.ToInt32(row["workflowdocumentviewid"]),
                        strViewName = Convert.ToString(row["viewname"]),
                        strTabName = Convert.ToString(row["tabname"]),
                        strTabColor = Convert.ToString(row["tabcolor"]),
                        strSavedSearch = Convert.ToString(row["savedsearch"]),
                        bDisabled = Convert.ToBoolean(row["disabled"])
                    })
                    .ToDataSet(); 
        }
        /// <summary>
        /// Mirrors the role variant, but excludes views already assigned to this user in the user
        /// assignment cache, with the same per-row rescan and boxed comparison.
        /// </summary>
        public static DataSet GetForListViewNotInUserWorkflow(this IWorkflowDocumentViews obj, Int32 nUserID)
        {
            return obj.GetCacheDataRows()
                .Where(row =>   !Convert.ToBoolean(row["Disabled"]) && 
                                !obj.Client.UserWorkflowDocumentViews.GetCacheDataRows()
                                                        .Where(row2 => Convert.ToInt32(row2["UserID"]) == nUserID)
                                                        .Select(row2 => row2["WorkflowDocumentViewId"]).Contains(row["WorkflowDocumentViewId"])
                )
                .OrderBy(row => row["ViewName"])
                .Select(row =>
                    new
                    {
                        nWorkflowDocumentViewID = Convert.ToInt32(row["workflowdocumentviewid"]),
                        strViewName = Convert.ToString(row["viewname"]),
                        strTabName = Convert.ToString(row["tabname"]),
                        strTabColor = Convert.ToString(row["tabcolor"]),
                        strSavedSearch = Convert.ToString(row["savedsearch"]),
                        bDisabled = Convert.ToBoolean(row["disabled"])
                    })
                    .ToDataSet(); 
        }
        /// <summary>
        /// Lists the enabled views assigned to the role in the assignment's OrderNum order,
        /// returning only id, name and tab fields without the saved search or workflows.
        /// </summary>
        public static DataSet GetForListViewRoles(this IWorkflowDocumentViews obj, Int32 nRoleID)
        {
            return (from workflowDocumentViews in obj.GetCacheDataRows()
                    join roleWorkflowDocumentViews in obj.Client.RoleWorkflowDocumentViews.GetCacheDataRows()
                        on Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]) equals Convert.ToInt32(roleWorkflowDocumentViews["WorkflowDocumentViewId"])

                        where !Convert.ToBoolean(workflowDocumentViews["Disabled"]) &&
                              Convert.ToInt32(roleWorkflowDocumentViews["RoleId"]) == nRoleID
                        orderby roleWorkflowDocumentViews["OrderNum"]
                        select new
                        {
                            nWorkflowDocumentViewID = Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]),
                            strViewName = Convert.ToString(workflowDocumentViews["ViewName"]),
                            strTabName = Convert.ToString(workflowDocumentViews["tabname"]),
                            strTabColor = Convert.ToString(workflowDocumentViews["tabcolor"])
                        }) 
                    .ToDataSet(); 

        }
        /// <summary>
        /// Collects the enabled views reachable through any of the user's roles by joining views to
        /// role assignments, keeping an assignment when its RoleId is among the user's RoleIDs in
        /// UserRoles. For example, if roles 2 and 5 both include view 7, the join yields view 7
        /// twice.
        /// </summary>
        public static DataSet GetForArray(this IWorkflowDocumentViews obj, Int32 nUserId)
        {
            // The user's role list is rebuilt inside the where clause for every joined row.
            return (from workflowDocumentViews in obj.GetCacheDataRows()
                            join roleWorkflowDocumentViews in obj.Client.RoleWorkflowDocumentViews.GetCacheDataRows()
                                on Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]) equals Convert.ToInt32(roleWorkflowDocumentViews["WorkflowDocumentViewId"])
                            where !Convert.ToBoolean(workflowDocumentViews["Disabled"])
                            && obj.Client.UserRoles.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserID"]) == nUserId).Select(userRoles => userRoles["RoleID"]).Contains(roleWorkflowDocumentViews["RoleId"])
                            orderby roleWorkflowDocumentViews["OrderNum"]
                            select new
                            {
                                // Anonymous types compare by all property values, so the following
                                // GroupBy collapses rows that match on every field and keeps the
                                // first in OrderNum order. For example, view 7 reached through
                                // role 2 with OrderNum 1 and role 5 with OrderNum 4 keeps its
                                // OrderNum 1 position.
                                WorkflowDocumentViewId = Convert.ToInt32(workflowDocumentViews["WorkflowDocumentViewId"]),
                                ViewName = Convert.ToString(workflowDocumentViews["ViewName"]),
                                TabName = Convert.ToString(workflowDocumentViews["tabname"]),
                                TabColor = Convert.ToString(workflowDocumentViews["tabcolor"]),
                                SavedSearch = Convert.ToString(workflowDocumentViews["SavedSearch"]),
                                Workflows = Convert.ToString(workflowDocumentViews["Workflows"])
                            })
                            //remove any dups from grouping. 
                            .GroupBy(g => g).Select(s => s.First()).ToList()
                            .ToDataSet();
        }
        /// <summary>
        /// Returns only the id and name of enabled views, sorted on the raw ViewName object.
        /// </summary>
        public static DataSet GetForComboBox(this IWorkflowDocumentViews obj)
        {
            return obj.GetCacheDataRows()
                .Where(row =>   !Convert.ToBoolean(row["Disabled"]) )
                .OrderBy(row => row["ViewName"])
                .Select(row =>
                    new
                    {
                        nWorkflowDocumentViewID = Convert.ToInt32(row["workflowdocumentviewid"]),
                        strViewName = Convert.ToString(row["viewname"])
                    })
                    .ToDataSet(); 
        }
    }
}
