using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// provides methods for interaquery with the Problems table 
    /// </summary>
    public class Problems : DataAccessObject, IProblems
    {
        /// <summary>
        /// Gets all active Problems.
        /// </summary>
        /// <returns>DataSet containing all active Problems</returns>
        public DataSet Get()
        {
            // Served from the named cached DataSet, not a fresh query, so it reflects the copy
            // refreshed after each write in this class. The summary says active only, but the name
            // alone does not filter by Disabled here.
            return Client.GetDataSetByName("Problems");
        }

        /// <summary>
        /// Gets a datarow based on the Problems name if it exists
        /// </summary>
        /// <param name="strProblem">name of problem</param>
        /// <returns></returns>
        public DataRow GetByProblem(string strProblem)
        {
            // Matches on the exact Problem text; if several rows share a name, only the row
            // GetDataRow picks is returned, so callers cannot rely on names being unique.
            string strQuery = @"SELECT *
                            FROM Problems
                            WHERE Problem = ?Problem";
            var dictionaryParameters = new Dictionary<string, object>() { { "?Problem", strProblem } };

            return Client.GetDataRow(strQuery, dictionaryParameters);
        }

        /// <summary>
        /// Not cached
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetProblemById(int id)
        {
            // Reads the database directly on every call, bypassing the cached DataSet, so it sees
            // rows written by other clients before the cache is refreshed.
            string strQuery = @"SELECT Problem 
                            FROM Problems
                            WHERE problemid = ?Id";
            var dictParams = new Dictionary<string, object>() { { "?Id", id } };
            return Client.GetValue<string>(strQuery, dictParams);
        }

        /// <summary>
        /// Not cached
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataRow GetById(int id)
        {
            // Only these four columns are selected, so code that reads the codes or reminder
            // fields from this row will find no such columns.
            string strQuery = @"SELECT ProblemId,
                                Problem,
                                Disabled,
                                SyncToMpn
                            FROM Problems
                            WHERE problemid = ?Id";
            var dictParams = new Dictionary<string, object>() { { "?Id", id } };
            return Client.GetDataRow(strQuery, dictParams);
        }

        public bool ExistsById(int id)
        {
            // COUNT(*) always returns one row, so an id with no match gives 0 rather than an empty
            // result.
            string strQuery = @"SELECT COUNT(*) FROM Problems WHERE ProblemId = ?Id";
            var dictParams = new Dictionary<string, object>() { { "?Id", id } };
            var count = Client.GetValue<int>(strQuery, dictParams);
            return count > 0;
        }

        /// <summary>
        /// Inserts a new problem
        /// </summary>
        /// <param name="strProblem">Problem name</param>
        /// <param name="strICD9">ICD9 Code, optional</param>
        /// <param name="strSnomed">Snomed CT Code, optional</param>
        /// <param name="strLOINC">LOINC Code, optional</param>
        /// <param name="bDisabled">Wether it's deleted or active (1 or 0)</param>
        /// <returns></returns>
        public int Insert(
            string strProblem,
            string strICD9,
            string strSnomed,
            string strLOINC,
            bool bDisabled,
            bool bClinicalReminder,
            int nRemindeUserId,
            int RemindedTime,
            int RemindedInterval,
            bool bSyncToMPN,
            int nDiagCodeIcdVersion)
        {
            // LastModified is set by the server clock through NOW(), not by the caller, so every
            // row written here is stamped in database time.
            string strQuery = "INSERT INTO Problems " +
                                "(Problem, " +
                                "Icd9_Code, " +
                                "Snomed_Code, " +
                                "Loinc_Code, " +
                                "Disabled, " +
                                "ClinicalReminder, " +
                                "RemindedUserId, " +
                                "RemindedTime, " +
                                "RemindedInterval, " +
                                "LastModified, " +
                                "synctompn, " +
                                "diagcodeicdversion) " +
                                "VALUES (" +
                                "?problem," +
                                "?icd9," +
                                "?snomed," +
                                "?loinc," +
                                "?disabled, " +
                                "?ClinicalReminder, " +
                                "?RemindedUserId, " +
                                "?RemindedTime, " +
                                "?RemindedInterval, " +
                                "NOW()," +
                                "?synctompn, " +
                                "?diagcodeicdversion)";

            // Every placeholder in the statement must have a key here; the codes may be null or
            // empty, and the reminder fields are written even when bClinicalReminder is false.
            var dictionaryParameters = new Dictionary<string, object>() {
                { "?problem", strProblem },
                { "?icd9", strICD9 },
                { "?snomed", strSnomed },
                { "?loinc", strLOINC },
                { "?disabled", bDisabled },
                {"?ClinicalReminder", bClinicalReminder },
                {"?RemindedUserId", nRemindeUserId },
                {"?RemindedTime", RemindedTime },
                { "?RemindedInterval", RemindedInterval },
                {"?synctompn", bSyncToMPN },
                {"?diagcodeicdversion", nDiagCodeIcdVersion }
            };

            // The statement runs first and the caches are refreshed only afterwards; if Execute
            // throws, neither cache is touched and the cached copies stay as they were.
            var result = Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("Problems");
            // CacheClient may be absent, in which case only the local DataSet copy is refreshed.
            Client.CacheClient?.ClearCache("Problems");
            return result;
        }

        /// <summary>
        /// Adds a problem with only its name
        /// </summary>
        /// <param name="strProblem"></param>
        /// <returns></returns>
        public int InsertIfNotExists(string strProblem)
        {
            // The row is inserted only when no row with the same name exists; only the name is set
            // and every other column takes its table default.
            string strQuery = @"INSERT INTO Problems (
                                Problem ) 
                            SELECT ?Problem FROM DUAL
                            WHERE NOT EXISTS (
                                SELECT 1 FROM Problems WHERE Problem = ?Problem ) ";

            var dictionaryParameters = new Dictionary<string, object>() {
                { "?Problem", strProblem }
            };

            var result = Client.Execute(strQuery, dictionaryParameters);
            // Nothing was inserted when the name exists; its id is returned instead, as callers
            // store the result as the problem id.
            if (result <= 0)
            {
                DataRow dr = GetByProblem(strProblem);
                if (dr != null)
                    result = System.Convert.ToInt32(dr["ProblemId"]);
            }
            Client.DataSetCaching.Update("Problems");
            Client.CacheClient?.ClearCache("Problems");
            return result;
        }

        /// <summary>
        /// Modifies an existing Problem
        /// </summary>
        /// <param name="nProblemID">Problem Id</param>
        /// <param name="strProblem">New problem name</param>
        /// <param name="strICD9">New ICD9 Code, can be an empty string</param>
        /// <param name="strSnomed">New Snomed CT Code, can be an empty string</param>
        /// <param name="strLOINC">New LOINC Code, can be an empty string</param>
        /// <param name="bDisabled">New disabled (1 or 0)</param>
        public void Update(int nProblemID, string strProblem, string strICD9, string strSnomed, string strLOINC, bool bDisabled, bool bClinicalReminder, int nRemindeUserId, int RemindedTime, int RemindedInterval, bool bSyncToMPN, int nDiagCodeIcdVersion)
        {
            // Overwrites every coded and reminder column, so passing empty values clears what was
            // stored; use the shorter overload to change only the name and flags.
            string strQuery = "UPDATE Problems " +
                                    "SET Problem=?problem, " +
                                    "Icd9_Code=?icd9, " +
                                    "Snomed_Code=?snomed, " +
                                    "Loinc_Code=?loinc, " +
                                    "Disabled=?disabled, " +
                                    "ClinicalReminder=?ClinicalReminder, " +
                                    "RemindedUserId=?RemindedUserId, " +
                                    "RemindedTime=?RemindedTime, " +
                                    "RemindedInterval=?RemindedInterval, " +
                                    "LastModified=NOW(), " +
                                    "synctompn=?synctompn, " +
                                    "diagcodeicdversion=?diagcodeicdversion " +
                                    " WHERE ProblemID=?problemid";

            // Dictionary order does not matter, since parameters are bound by name rather than
            // position.
            var dictionaryParameters = new Dictionary<string, object>() {
                { "?problem", strProblem },
                { "?icd9", strICD9 },
                { "?snomed", strSnomed },
                { "?loinc", strLOINC },
                { "?disabled", bDisabled }
                , { "?problemid", nProblemID },
                {"?ClinicalReminder", bClinicalReminder },
                {"?RemindedUserId", nRemindeUserId },
                {"?RemindedTime", RemindedTime },
                { "?RemindedInterval", RemindedInterval },
                {"?synctompn", bSyncToMPN },
                { "?diagcodeicdversion",nDiagCodeIcdVersion } };

            Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("Problems");
            Client.CacheClient?.ClearCache("Problems");
        }

        /// <summary>
        /// Modifies an existing Problem
        /// </summary>
        /// <param name="nProblemID">Problem Id</param>
        /// <param name="strProblem">New problem name</param>
        /// <param name="bDisabled">New disabled (1 or 0)</param>
        public void Update(int nProblemID, string strProblem, bool bDisabled, bool bSyncToMPN)
        {
            // Leaves the ICD, SNOMED, LOINC and reminder columns unchanged.
            string strQuery = @"UPDATE Problems 
                                    SET Problem=?problem, 
                                    Disabled=?disabled, 
                                    LastModified=NOW(), 
                                    synctompn=?synctompn 
                                    WHERE ProblemID=?problemid";

            var dictionaryParameters = new Dictionary<string, object>() {
                { "?problem", strProblem },
                { "?disabled", bDisabled },
                { "?problemid", nProblemID },
                {"?synctompn", bSyncToMPN },
            };

            Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("Problems");
            Client.CacheClient?.ClearCache("Problems");
        }

        /// <summary>
        /// Marks a Problem as deleted (if it is active, it becomes inactive and viceversa).
        /// </summary>
        /// <param name="nProblemId">Problem Id</param>
        public void Delete(int nProblemId)
        {
            // Toggles rather than sets the flag: calling this twice on the same id restores the
            // row to its original state, so it is not idempotent. A row whose Disabled is NULL
            // ends up set to 0.
            string strQuery = @"UPDATE Problems 
                            SET Disabled = (case when disabled = 0 then 1 else 0 end), LastModified=NOW()
                            WHERE ProblemId=?problemid";

            var dictionaryParameters = new Dictionary<string, object>() { { "?problemid", nProblemId } };

            Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("Problems");
            Client.CacheClient?.ClearCache("Problems");
        }
    }

}
