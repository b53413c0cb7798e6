/*
 * Reads the PatientAlert settings table, whose PatientAlertCheck flag selects which no-data alerts
 * are checked, and sets that flag for one alert or many. Each update then refreshes the named
 * PatientAlert dataset cache and, when a cache client exists, clears its PatientAlert entry, so
 * the name-based Get sees the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object for PatientAlert
    /// </summary>
    public class PatientAlert : DataAccessObject, IPatientAlert
    {
        #region Queries

        /// <summary>
        /// Returns all records
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet Get()
        {
            // Loads by dataset name instead of SQL text. This is the same name the update methods
            // refresh in DataSetCaching.
            return Client.GetDataSetByName("PatientAlert");
        }

        /// <summary>
        /// Returns the names of the alerts marked to be checked
        /// </summary>
        /// <returns>List of strings</returns>
        public List<string> GetToCheck()
        {
            string strQuery = "SELECT PatientAlertName FROM PatientAlert WHERE PatientAlertCheck = 1 ORDER BY PatientAlertName";

            // Returns the names flagged 1, in alphabetical order. GetPatientAllAlerts matches
            // these exact display names, such as 'Vital Signs'.
            return Client.GetList<string>(strQuery.ToString(), null);
        }

        #endregion Queries

        #region Commands

        public void UpdateCheckByPatientAlertId(int nPatientAlertId, int nCheck)
        {
            string strCmd = "Update PatientAlert Set PatientAlertCheck = ?nCheck Where PatientAlertId = ?nPatientAlertId";
            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?nPatientAlertId", nPatientAlertId },
                { "?nCheck", nCheck }
            };
            Client.Execute(strCmd, dictParams);
            //UPDATE CACHE TO REFLECT CHANGE
            Client.DataSetCaching.Update("PatientAlert");
            // The cache client may be null; in that case only the local dataset cache is
            // refreshed.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PatientAlert");
        }

        public void UpdateCheckByPatientAlertIds(List<int> nPatientAlertIds, int nCheck)
        {
            // Starts as '0' so the IN list is never empty for a null or empty input, which would
            // not be valid SQL; such a call targets only id 0. Example: [4, 9] becomes '4,9'.
            string strIdList = "0";
            if (nPatientAlertIds != null && nPatientAlertIds.Count > 0)
                strIdList = string.Join(",", nPatientAlertIds.ToArray().Select(o => o.ToString()).ToArray());

            string strCmd = "Update PatientAlert Set PatientAlertCheck = ?nCheck Where PatientAlertId IN (" + strIdList + ")";
            Dictionary<String, Object> dictParams = new Dictionary<string, object>()
            {
                { "?nCheck", nCheck }
            };
            Client.Execute(strCmd, dictParams);
            //UPDATE CACHE TO REFLECT CHANGE
            Client.DataSetCaching.Update("PatientAlert");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("PatientAlert");
        }

        #endregion Commands
    }
}
