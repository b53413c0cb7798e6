/*
 * Serves patient type lookups from cached rows as extension methods on IPatientTypes, each call
 * fetching rows or the table afresh through DataAccessCacheObject and holding no state of its own.
 * The list and combo builders sort rows by Label and project them into anonymous objects that
 * ToDataSet turns into a DataSet, and the combo drops disabled rows. Single-row lookups go by
 * primary key, label or external id, and the GetId variants reduce a missed lookup to 0.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;

namespace JaltaLio.DataAccess.Cache
{
    public static class PatientTypes
    {
        /// <summary>
        /// Get Patient Types For List View
        /// </summary>
        public static DataSet GetForListView(this IPatientTypes obj)
        {
            //-------------------------------------------------------------
            return (
                from row in DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Label"])
                select new
                {
                    // Disabled rows stay in the list, with their flag carried as a column.
                    // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull value, so these
                    // columns must be filled.
                    PatientTypeId = Convert.ToInt32(row["PatientTypeId"]),
                    Label = Convert.ToString(row["Label"]),
                    MedicationReconciliation = Convert.ToBoolean(row["MedicationReconciliation"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])

                }
            ).ToDataSet();
            //-------------------------------------------------------------
        }

        /// <summary>
        /// Get Patient Types For Combo
        /// </summary>
        public static DataSet GetForComboBox(this IPatientTypes obj)
        {
            //-------------------------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row => !Convert.ToBoolean(row["Disabled"]))
                                         .OrderBy(row => row["Label"])
                select new
                {
                    // Combo columns are named Id and Name rather than the list view's names, so
                    // bound controls must use those names.
                    Id = Convert.ToInt32(row["PatientTypeId"]),
                    Name = Convert.ToString(row["Label"])
                }
            ).ToDataSet();
            //-------------------------------------------------------------
        }

        public static DataRow GetById(this IPatientTypes obj,int id)
        {
            var dt = DataAccessCacheObject.GetCacheDataTable(obj);
            // Rows.Find searches the table's primary key, so the cached table needs one; a null or
            // empty table returns null without searching.
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows.Find(id);
            }
            return null;
        }

        /// <summary>
        /// Matches the label exactly and case-sensitively, with no ordering, so among duplicate
        /// labels the first row in cache order wins; disabled rows can match too.
        /// </summary>
        public static DataRow GetByLabel(this IPatientTypes obj, string strLabel)
        {
            //-------------------------------------------------------------
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row => Convert.ToString(row["Label"]) == strLabel) select row
            ).FirstOrDefault();
            //-------------------------------------------------------------
        }


        /// <summary>
        /// Returns 0 when no row has the label, which callers can't tell apart from a real id of 0.
        /// </summary>
        public static int GetIdByLabel(this IPatientTypes obj, string strLabel)
        {
            //---------------------------------------------
            var data = GetByLabel(obj, strLabel);
            if (data != null)
            {
                return Convert.ToInt32(data["PatientTypeId"]);
            }
            return 0;
            //---------------------------------------------
        }

        /// <summary>
        /// Uses the same first-match, exact comparison as GetByLabel, applied to the ExternalId
        /// column.
        /// </summary>
        public static DataRow GetByExternalId(this IPatientTypes obj, string strExternalId)
        {
            return (
                from DataRow row in DataAccessCacheObject.GetCacheDataRows(obj)
                                         .Where(row => Convert.ToString(row["ExternalId"]) == strExternalId) select row
            ).FirstOrDefault();
        }

        public static int GetIdByExternalId(this IPatientTypes obj, string strExternalId)
        {
            //---------------------------------------------
            var data = GetByExternalId(obj, strExternalId);
            if (data != null)
            {
                return Convert.ToInt32(data["PatientTypeId"]);
            }
            return 0;
            //---------------------------------------------
        }

    }
}
