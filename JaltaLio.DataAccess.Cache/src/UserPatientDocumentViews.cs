/*
 * Lists the patient document views assigned to a user, taken from cache. GetIdsByUserId returns
 * only the view ids. The two DataSet methods inner-join the user's assignment rows to
 * PatientDocumentViews on PatientDocumentViewId, so an assignment with no matching view is
 * dropped. Both order the results by the assignment's OrderNum; one returns every view setting,
 * and the other returns just the id and tab name for a combo box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserPatientDocumentViews
    {
        public static List<int> GetIdsByUserId(this IUserPatientDocumentViews obj, int nUserId)
        {
            // Ids come back in cache row order rather than by OrderNum. Unlike the joined queries,
            // they may include ids with no matching view.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["UserID"]) == nUserId)
                .Select(row => Convert.ToInt32(row["PatientDocumentViewId"]))
                .ToList();
        }

        public static DataSet GetByUserId(this IUserPatientDocumentViews obj, int nUserId)
        {
            // All assignment rows are joined before the user filter is applied. Display fields
            // come from the view row, while ordering uses the assignment row.
            var query = DataAccessCacheObject.GetCacheDataRows(obj)
                    .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.PatientDocumentViews),
                            row => { return Convert.ToInt32(row["PatientDocumentViewId"]); },
                            rowPatientDocumentViews => { return Convert.ToInt32(rowPatientDocumentViews["PatientDocumentViewId"]); },
                            (row, rowPatientDocumentViews) => { return new { row, rowPatientDocumentViews }; })
                        .Where(a => Convert.ToInt32(a.row["UserId"]) == nUserId)
                        .OrderBy(a => a.row["OrderNum"]).Select(a => new
                        {
                            PatientDocumentViewId = Convert.ToInt32(a.row["PatientDocumentViewId"]),
                            ViewName = Convert.ToString(a.rowPatientDocumentViews["ViewName"]),
                            TabName = Convert.ToString(a.rowPatientDocumentViews["TabName"]),
                            TabColor = Convert.ToString(a.rowPatientDocumentViews["TabColor"]),
                            DocTypes = Convert.ToString(a.rowPatientDocumentViews["DocTypes"]),
                            And_Or = Convert.ToBoolean(a.rowPatientDocumentViews["And_Or"]),
                            TabValues = Convert.ToString(a.rowPatientDocumentViews["TabValues"]),
                            Photos = Convert.ToBoolean(a.rowPatientDocumentViews["Photos"])
                        });
            return query.ToDataSet();
        }

        /// <summary>
        /// The id is read from the view row, which equals the assignment's id because of the join
        /// key.
        /// </summary>
        public static DataSet GetByUserIdForComboBox(this IUserPatientDocumentViews obj, int nUserId)
        {
            var query = DataAccessCacheObject.GetCacheDataRows(obj)
                    .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.PatientDocumentViews),
                            row => { return Convert.ToInt32(row["PatientDocumentViewId"]); },
                            rowPatientDocumentViews => { return Convert.ToInt32(rowPatientDocumentViews["PatientDocumentViewId"]); },
                            (row, rowPatientDocumentViews) => { return new { row, rowPatientDocumentViews }; })
                        .Where(a => Convert.ToInt32(a.row["UserId"]) == nUserId)
                        .OrderBy(a => a.row["OrderNum"]).Select(a => new
                        {
                            PatientDocumentViewId = Convert.ToInt32(a.rowPatientDocumentViews["PatientDocumentViewId"]),
                            TabName = Convert.ToString(a.rowPatientDocumentViews["TabName"])
                        });
            return query.ToDataSet();
        }
    }
}
