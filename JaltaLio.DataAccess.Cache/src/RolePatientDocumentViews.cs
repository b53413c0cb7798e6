/*
 * Builds read-only views from cached rows by extending IRolePatientDocumentViews. Role-to-view
 * link rows are paired with the cached PatientDocumentViews rows of the same client by view id.
 * The pairs are then filtered to one role and ordered into a DataSet for a list view. A second
 * method returns only the view ids linked to a role.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using NLog;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache
{
    public static class RolePatientDocumentViews
    {
        public static DataSet GetForListView(this IRolePatientDocumentViews obj, int nRoleID)
        {
            // The cross product filtered on equal PatientDocumentViewId acts as an inner join, so
            // a link row whose view id has no match in PatientDocumentViews is dropped. The role
            // filter runs only after every pair is built.
            return (from a in (from rowRolePatientDocumentViews in DataAccessCacheObject.GetCacheDataRows(obj)
                               from rowPatientDocumentViews in DataAccessCacheObject.GetCacheDataRows(obj.Client.PatientDocumentViews)
                               where Convert.ToInt32(rowRolePatientDocumentViews["PatientDocumentViewId"]) == Convert.ToInt32(rowPatientDocumentViews["PatientDocumentViewId"])
                               select new
                               {
                                   rowRolePatientDocumentViews,
                                   rowPatientDocumentViews
                               })
                where Convert.ToInt32(a.rowRolePatientDocumentViews["RoleId"]) == nRoleID
                orderby a.rowRolePatientDocumentViews["OrderNum"]
                select new
                {
                    // This field carries the link row's PatientDocumentViewId, not a separate
                    // link-row key.
                    RolePatientDocumentViewId = Convert.ToInt32(a.rowRolePatientDocumentViews["PatientDocumentViewId"]),
                    ViewName = Convert.ToString(a.rowPatientDocumentViews["ViewName"]),
                    TabName = Convert.ToString(a.rowPatientDocumentViews["TabName"]),
                    TabColor = Convert.ToString(a.rowPatientDocumentViews["TabColor"])
                }).ToDataSet();
        }

        public static List<int> GetIdsByRoleId(this IRolePatientDocumentViews obj, int nRoleId)
        {
            // Ids come back in cache row order, and duplicates are kept. A role with no link rows
            // gives an empty list.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                                        .Where(row => Convert.ToInt32(row["RoleID"]) == nRoleId)
                                        .Select(row => Convert.ToInt32(row["PatientDocumentViewId"]))
                                        .ToList();
        }
    }
}
