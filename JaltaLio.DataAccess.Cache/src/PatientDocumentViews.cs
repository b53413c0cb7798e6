/*
 * Queries cached patient document view rows for list views, combo boxes and single lookups, and
 * for one user joins them with the cached user-role and role-view link rows. Each query filters
 * and sorts the cached rows with LINQ and packs the projected fields into a new DataSet through
 * ToDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class PatientDocumentViews
    {
        /// <summary>
        /// A user id other than -1 takes precedence and leaves out views whose ids are in
        /// PatientDocumentViewIdsByUser. Otherwise, a role id other than -1 leaves out the ids in
        /// PatientDocumentViewIdsByRole, and with both ids at -1 every view is listed. A list is
        /// read only when its branch is taken.
        /// </summary>
        public static DataSet GetForListView(this IPatientDocumentViews obj, int nUserID, int nRoleID, List<int> PatientDocumentViewIdsByUser, List<int> PatientDocumentViewIdsByRole)
        {
            return
                (
                    from row in obj.GetCacheDataRows()
                    where
                        nUserID != -1
                            ? !PatientDocumentViewIdsByUser.Contains(Convert.ToInt32(row["PatientDocumentViewId"]))
                            : (
                                nRoleID != -1
                                    ? !PatientDocumentViewIdsByRole.Contains(Convert.ToInt32(row["PatientDocumentViewId"]))
                                    : true
                            )
                    orderby row["ViewName"]
                    select new
                    {
                        patientdocumentviewid = Convert.ToInt32(row["patientdocumentviewid"]),
                        viewname = Convert.ToString(row["viewname"]),
                        tabname = Convert.ToString(row["tabname"]),
                        tabcolor = Convert.ToString(row["tabcolor"]),
                        doctypes = Convert.ToString(row["doctypes"]),
                        and_or = !Convert.ToBoolean(row["and_or"]) ? "And" : "Or",
                        tabvalues = Convert.ToString(row["tabvalues"]),
                        photos = Convert.ToBoolean(row["photos"]) ? "yes" : "no"
                    }
                ).ToDataSet();
        }

        public static DataSet GetForComboBox(this IPatientDocumentViews obj)
        {
            return
            (
                from row in obj.GetCacheDataRows()
                where Convert.ToBoolean(row["Photos"])
                orderby row["ViewName"]
                select new
                {
                    patientdocumentviewid = Convert.ToInt32(row["patientdocumentviewid"]),
                    viewname = Convert.ToString(row["viewname"])
                }
            ).ToDataSet();
        }

        /// <summary>
        /// Rows.Find needs a primary key on the cached table; null comes back when the table is
        /// missing, has no rows or has no match.
        /// </summary>
        public static DataRow GetById(this IPatientDocumentViews obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();

            if ((table != null) && (table.Rows.Count > 0))
            {
                return table.Rows.Find(id);
            }

            return null;
        }

        public static DataSet GetByUserId(this IPatientDocumentViews obj, int nUserId)
        {
            // Role ids held by the user; an empty list yields an empty result.
            List<int> listUserRoles =
                (
                    from rowUserRoles in obj.Client.UserRoles.GetCacheDataRows()
                    where Convert.ToInt32(rowUserRoles["UserID"]) == nUserId
                    select Convert.ToInt32(rowUserRoles["RoleID"])
                ).ToList(); ;

            // Pairs every view with every role-view link and keeps the pairs whose ids match, so
            // the work grows with views times links.
            return (
                from rowPatientDocumentViews in obj.GetCacheDataRows()
                from rowRolePatientDocumentViews in obj.Client.RolePatientDocumentViews.GetCacheDataRows()
                where Convert.ToInt32(rowPatientDocumentViews["PatientDocumentViewId"]) == Convert.ToInt32(rowRolePatientDocumentViews["PatientDocumentViewId"])
                select new
                {
                    rowPatientDocumentViews = rowPatientDocumentViews,
                    rowRolePatientDocumentViews = rowRolePatientDocumentViews
                } into a
                where listUserRoles.Contains(Convert.ToInt32(a.rowRolePatientDocumentViews["RoleId"]))
                orderby a.rowRolePatientDocumentViews["OrderNum"]
                select new
                {
                    patientdocumentviewid = Convert.ToInt32(a.rowPatientDocumentViews["PatientDocumentViewId"]),
                    viewname = Convert.ToString(a.rowPatientDocumentViews["ViewName"]),
                    tabname = Convert.ToString(a.rowPatientDocumentViews["TabName"]),
                    tabcolor = Convert.ToString(a.rowPatientDocumentViews["TabColor"]),
                    doctypes = Convert.ToString(a.rowPatientDocumentViews["DocTypes"]),
                    and_or = Convert.ToBoolean(a.rowPatientDocumentViews["And_Or"]),
                    tabvalues = Convert.ToString(a.rowPatientDocumentViews["TabValues"]),
                    photos = Convert.ToBoolean(a.rowPatientDocumentViews["Photos"])
                }
            ).Distinct().ToDataSet();
        }

        public static DataRow GetTelehealthRow(this IPatientDocumentViews obj)
        {
            return
                (
                    from row in obj.GetCacheDataRows()
                    where Convert.ToString(row["TabName"]) == "TELEHEALTH"
                    select row
                ).FirstOrDefault();
        }
    }
}
