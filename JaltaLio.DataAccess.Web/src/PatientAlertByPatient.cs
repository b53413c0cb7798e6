/*
 * Writes and reads a patient's alerts through the PatientAlertByPatient routes, sending each
 * argument under its own parameter name and keeping no state between calls.
 */
namespace JaltaLio.DataAccess.Web
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class PatientAlertByPatient : DataAccessObject, IPatientAlertByPatient
    {
        #region HTTP Methods
        public void InsertUpdate(int nPatientId, DateTime dtDate, List<string> lstAlerts)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "dtDate", dtDate },
                { "lstAlerts", lstAlerts }
            };
            // Insert and update share this one POST: the date and the whole alert list travel
            // together in a single call rather than one call per alert.
            Client.Execute("PatientAlertByPatient/InsertUpdate", "POST", dictArgs);
        }

        public DataTable GetPatientAllAlerts(int nPatientId,bool bProblemsTabRenamed, bool bDiagnosisTabRenamed)
        {
            var dictArgs = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "bProblemsTabRenamed", bProblemsTabRenamed},
                { "bDiagnosisTabRenamed", bDiagnosisTabRenamed }
            };
            // The two flags are passed through unchanged; this method only returns the single
            // DataTable that comes back.
            return Client.GetDataTable("PatientAlertByPatient/GetPatientAllAlerts", "GET", dictArgs);
        }
        #endregion
    }
}
