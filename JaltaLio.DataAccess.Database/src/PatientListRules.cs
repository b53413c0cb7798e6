using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// This class defines methods for handle Patient List Rules.
    /// </summary>
    public class PatientListRules : DataAccessObject, IPatientListRules
    {
        #region Get
        /// <summary>
        /// Return all Rules.
        /// </summary>
        /// <returns>Data set.</returns>
        public DataSet Get()
        {
            // This returns the cached named data set, which is why every write below refreshes
            // that same name straight after executing.
            return Client.GetDataSetByName("PatientListRules");
        }
        #endregion

        #region Insert
        /// <summary>
        /// Register a new rule.
        /// </summary>
        /// <param name="strRuleName">Rule name.</param>
        /// <param name="ePatientListRuleType">Patient list rule type.</param>
        /// <returns>Result of the insert.</returns>
        public int Insert(string strRuleName, int ePatientListRuleType)
        {
            // The Type value is cast to int even though it is already an int, so it is stored as a
            // plain number.
            string strSql = "INSERT INTO PatientListRules (RuleName, Type) VALUES (?RuleName, ?Type)";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?RuleName", strRuleName }, 
                { "?Type", ePatientListRuleType }
            };

            // The cache refresh runs only if the insert succeeds; a failed insert leaves the cache
            // untouched.
            int result = Client.Execute(strSql, oParams);

            Client.DataSetCaching.Update("PatientListRules");
            
            //Clear dataset cache for all users of the tenant
            Client.CacheClient?.ClearCache("PatientListRules");

            return result;
        }
        #endregion

        #region Update
        /// <summary>
        /// Updates a Patient List Rule.
        /// </summary>
        /// <param name="nPatientListRuleId">Patient list rule identifier.</param>
        /// <param name="strRuleName">Rule name.</param>
        public void Update(int nPatientListRuleId, string strRuleName)
        {
            // Only the name can change; Type is fixed once the rule is inserted.
            string strSql = "UPDATE PatientListRules SET RuleName=?rulename WHERE PatientListRuleId=?patientlistruleid";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?rulename", strRuleName }, 
                { "?patientlistruleid", nPatientListRuleId }
            };

            Client.Execute(strSql, oParams);

            Client.DataSetCaching.Update("PatientListRules");

            //Clear dataset cache for all users of the tenant
            Client.CacheClient?.ClearCache("PatientListRules");
        }

        #endregion

        #region Delete
        /// <summary>
        /// Removes a Patient List Rule.
        /// </summary>
        /// <param name="nPatientListRuleId">Patient list rule identifier.</param>
        public void Delete(int nPatientListRuleId)
        {
            // Only the rule row is removed here. Its conditions are removed by
            // PatientListRuleDetails.Delete, which the caller must invoke separately.
            string strSql = "DELETE FROM PatientListRules WHERE PatientListRuleId=?patientlistruleid";
            Dictionary<string, object> oParams = new Dictionary<string, object>()
            {
                { "?patientlistruleid", nPatientListRuleId }
            };

            Client.Execute(strSql, oParams);

            // The local set is refreshed first, then the shared cache is cleared. When CacheClient
            // is null, only this process sees the change.
            Client.DataSetCaching.Update("PatientListRules");

            //Clear dataset cache for all users of the tenant
            Client.CacheClient?.ClearCache("PatientListRules");
        }
        #endregion
    }
}
