/*
 * Reads and writes procedure category rows through the shared Client; each method builds one
 * parameterized SQL statement and passes its values as a name-to-value dictionary. Whole-table
 * reads come from the named cached dataset, while lookups by id, name or external id query the
 * table directly. Every write is followed by refreshing the "ProcedureCategories" dataset cache
 * and clearing the same key in the cache client when one is present, the same name Get reads by.
 * The SyncToRamp flag that UpdateAsSyncedToRamp writes in bulk is what GetSyncedToRamp filters on,
 * together with ProcedureOfInterest.
 */
using System.Data;
using System.Collections.Generic;
using System;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// provides methods for interaquery with the ProcedureCategories table 
    /// </summary>
    public class ProcedureCategories : DataAccessObject, IProcedureCategories
    {
        #region Public Methods

        /// <summary>
        /// Gets a datatable with all the ProcedureCategory rows
        /// </summary>
        /// <returns>System.Data.DataSet</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ProcedureCategories");
        }

        /// <summary>
        /// Gets a procedure Category ID based on its external id
        /// </summary>
        /// <param name="strExternalId">The external id which is used by the calling application</param>
        /// <returns>System.Int32</returns>
        public int GetIdByExternalId(string strExternalId)
        {
            // Matches the external id exactly, as InsertExternalId stores it for rows created by
            // an import.
            string strQuery = @"SELECT procedurecategoryid 
                            FROM ProcedureCategories
                            WHERE externalid = ?externalid";

            var dictionaryParameters = new Dictionary<string, object>() { { "?externalid", strExternalId } };

            return Client.GetValue<int>(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Looks a category up by exact name and returns its procedurecategoryid as an int, the
        /// same way GetIdByExternalId does for external ids.
        /// </summary>
        public int GetIdByName(string strName)
        {
            string strQuery = @"SELECT procedurecategoryid 
                            FROM ProcedureCategories
                            WHERE name = ?name";

            var dictionaryParameters = new Dictionary<string, object>() { { "?name", strName } };

            return Client.GetValue<int>(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Inserts a new Procedure Category
        /// </summary>
        /// <param name="strName">Procedure Category Name</param>
        /// <param name="bDisabled">Deleted - Active (0 or 1)</param>
        public int Insert(string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId)
        {
            // Column list and placeholders must stay in matching order; CheckInTemplatePackageId
            // binds to the placeholder named ?nCheckInTemplatePackageId, which must match the
            // dictionary key below.
            string strQuery = "INSERT INTO ProcedureCategories (" +
                                "Name, " +
                                "Disabled, " +
                                "CreationTriggerId, " +
                                "TreatmentPlanId,  " +
                                "ProcedureOfInterest, " +
                                "CheckInTemplatePackageId" +
                                ") " +
                              "VALUES (" +
                                "?name, " +
                                "?disabled, " +
                                "?CreationTriggerId, " +
                                "?TreatmentPlanId, " +
                                "?ProcedureOfInterest, " +
                                "?nCheckInTemplatePackageId" +
                                ")";

            var dictionaryParameters = new Dictionary<string, object>() { { "?name", strName }, { "?disabled", bDisabled }, { "?CreationTriggerId", CreationTriggerId }, { "?TreatmentPlanId", TreatmentPlanId }, { "?ProcedureOfInterest", ProcedureOfInterest }, { "?nCheckInTemplatePackageId",nCheckInTemplatePackageId } };
            // The value from Execute is handed straight back to the caller, and both cache calls
            // run only after the insert has executed.
            var result = Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureCategories");
            Client.CacheClient?.ClearCache("ProcedureCategories");
            return result;
        }
        /// <summary>
        /// Creates a row from an import, setting only Name, ExternalId and ImportId, so Disabled,
        /// TreatmentPlanId and the other columns take their table defaults; GetIdByExternalId later
        /// finds the row by that external id.
        /// </summary>
        public int InsertExternalId(string strName, string strExternalID, int nImportID)
        {
            string strQuery = @"INSERT INTO ProcedureCategories 
                            (Name, ExternalId, ImportId) 
                        VALUES (?name,?externalid,?importid)";

            var dictionaryParameters = new Dictionary<string, object>() {
                { "?name", strName },
                { "?externalid", strExternalID },
                { "?importid", nImportID }
            };

            var result = Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureCategories");
            Client.CacheClient?.ClearCache("ProcedureCategories");
            return result;
        }

        /// <summary>
        /// Modifies a Procedure Category
        /// </summary>
        /// <param name="nProcedureCategoryId">Procedure Category Id</param>
        /// <param name="strName">Procedure Category Name</param>
        /// <param name="bDisabled">Deleted - Active (0 or 1)</param>
        public void Update(int nProcedureCategoryId, string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId)
        {
            // Overwrites every listed column of the row chosen by ProcedureCategoryId, so callers
            // must pass the current values of any fields they do not mean to change.
            string strQuery = @"UPDATE ProcedureCategories 
            SET Name=?name, 
            Disabled=?disabled, 
            CreationTriggerId=?CreationTriggerId,
            TreatmentPlanId=?TreatmentPlanId,
            ProcedureOfInterest=?ProcedureOfInterest, 
            CheckInTemplatePackageId=?nCheckInTemplatePackageId 
            WHERE ProcedureCategoryId=?procedurecategoryid";

            var dictionaryParameters = new Dictionary<string, object>() { { "?name", strName }, { "?disabled", bDisabled }, { "?procedurecategoryid", nProcedureCategoryId }, { "?CreationTriggerId", CreationTriggerId }, { "?TreatmentPlanId", TreatmentPlanId }, { "?ProcedureOfInterest", ProcedureOfInterest }, { "?nCheckInTemplatePackageId",nCheckInTemplatePackageId } };
            Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureCategories");
            Client.CacheClient?.ClearCache("ProcedureCategories");
        }

        /// <summary>
        /// Replaces the whole sync selection: every row is cleared first, then only the listed ids
        /// are set. For example, with rows 1, 2 and 3 flagged before and lstIds = [2], only row 2
        /// ends with SyncToRamp = 1; a null or empty list leaves every row cleared.
        /// </summary>
        public void UpdateAsSyncedToRamp(List<int> lstIds)
        {
            string strQuery = @"UPDATE ProcedureCategories SET SyncToRamp = ?SyncToRamp";
            var dictionaryParameters = new Dictionary<string, object>() { { "?SyncToRamp", false } };
            Client.Execute(strQuery, dictionaryParameters);

            if (lstIds != null && lstIds.Count > 0)
            {
                // The list is passed whole as the ??Ids value inside IN(...), not as one parameter
                // per id.
                strQuery = @"UPDATE ProcedureCategories SET SyncToRamp = ?SyncToRamp WHERE ProcedureCategoryId IN(??Ids)";
                dictionaryParameters = new Dictionary<string, object>() { { "?SyncToRamp", true }, { "??Ids", lstIds } };
                Client.Execute(strQuery, dictionaryParameters);
            }
            Client.DataSetCaching.Update("ProcedureCategories");
            Client.CacheClient?.ClearCache("ProcedureCategories");
        }

        /// <summary>
        /// Returns the full row with all columns; Exists and GetTreatmentPlanIdById treat a null
        /// result as a missing id.
        /// </summary>
        public DataRow GetById(int nProcedureCategoryId)
        {
            string strQuery = @"SELECT * FROM ProcedureCategories WHERE procedurecategoryid=?nProcedureCategoryId";
            var dictionaryParameters = new Dictionary<string, object>() { { "?nProcedureCategoryId", nProcedureCategoryId } };
            return Client.GetDataRow(strQuery, dictionaryParameters);
        }
        public int GetTreatmentPlanIdById(int nProcedureCategoryId)
        {
            // A missing category yields 0 instead of reading a column from a null row.
            DataRow drNode = this.GetById(nProcedureCategoryId);
            if (drNode != null)
            {
                return Convert.ToInt32(drNode["TreatmentPlanId"]);
            }
            return 0;
        }

        /// <summary>
        /// Returns one CheckInTemplatePackageId per matching category; ids with no row add nothing,
        /// so the result can be shorter than nIds, and with no ORDER BY its order is not tied to
        /// nIds.
        /// </summary>
        public List<int> GetCheckInTemplatePackageIdById(List<int> nIds)
        {
            string strQuery = @"SELECT CheckInTemplatePackageId FROM ProcedureCategories WHERE procedurecategoryid IN (??nIds)";
            var dictionaryParameters = new Dictionary<string, object>() { { "??nIds", nIds } };
            return Client.GetList<int>(strQuery, dictionaryParameters);
        }
        public DataTable GetSyncedToRamp()
        {
            // Only categories that are both of interest and flagged by UpdateAsSyncedToRamp are
            // returned, sorted by name, with the key column renamed to Id.
            string strQuery = @"SELECT procedurecategoryid AS Id, Name FROM ProcedureCategories WHERE ProcedureOfInterest = 1 AND SyncToRamp = 1 ORDER BY name";
            return Client.GetDataTable(strQuery);
        }

        /// <summary>
        /// Checks if the procedurecategoryid exist or not
        /// </summary>
        /// <param name="nProcedureCategoryId"></param>
        /// <returns></returns>
        public bool Exists(int nProcedureCategoryId)
        {
            // Runs a full-row SELECT on each call; a category counts as existing whatever its
            // Disabled value is.
            if (GetById(nProcedureCategoryId) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Checks list of procedurecategoryid exist or not
        /// </summary>
        /// <param name="ProcedureCategoryIds"></param>
        /// <returns></returns>
        public List<int> GetNonExistIds(List<int> ProcedureCategoryIds)
        {
            // Collects the ids for which Exists returns false, in input order and keeping
            // duplicates; for [3, 7, 3] where only 7 exists, the result is [3, 3].
            var availableIds = new List<int>();
            // Issues one query per id, and a null list makes foreach throw a
            // NullReferenceException.
            foreach (int procedureCategoryId in ProcedureCategoryIds) {
                if (!Exists(procedureCategoryId)) {
                    availableIds.Add(procedureCategoryId);
                }
            }

            return availableIds;
        }
        #endregion
    }

}
