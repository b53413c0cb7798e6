/*
 * Reads the patient alert list and marks alerts as checked, either one id or a list of ids at a
 * time. Both updates send a PUT and then clear the cache entry named PatientAlert, which is the
 * same name Get reads by, so the two names must stay matched.
 */
namespace JaltaLio.DataAccess.Web
{
    using System.Collections.Generic;
    using System.Data;

    public class PatientAlert : DataAccessObject, IPatientAlert
    {
        #region SelectMethod

        public DataSet Get()
        {
            return Client.GetDataSetByName("PatientAlert");
        }

        #endregion
        #region HTTP Methods

        public void UpdateCheckByPatientAlertId(int nPatientAlertId, int nCheck)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAlertId", nPatientAlertId },
                { "nCheck", nCheck }
            };
            Client.Execute("PatientAlert/UpdateCheckByPatientAlertId", "PUT", dictArgs);
            // The null-conditional skips clearing when no cache client is set. Clearing runs only
            // after the PUT returns, so an exception from the PUT leaves the cache untouched.
            Client.CacheClient?.ClearCache("PatientAlert");
        }

        public void UpdateCheckByPatientAlertIds(List<int> nPatientAlertIds, int nCheck)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientAlertIds", nPatientAlertIds },
                { "nCheck", nCheck }
            };
            Client.Execute("PatientAlert/UpdateCheckByPatientAlertIds", "PUT", dictArgs);
            // The batch update clears the same single cache name as the one-id version; it does
            // not clear per-id entries.
            Client.CacheClient?.ClearCache("PatientAlert");
        }

        #endregion
    }
}
