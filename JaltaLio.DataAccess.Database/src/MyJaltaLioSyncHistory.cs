/*
 * Logs a sync for a patient as a row in MyJaltaLioSyncHistory, stamped with the database clock
 * through NOW(), and returns what Client.Execute reports.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class MyJaltaLioSyncHistory : DataAccessObject, IMyJaltaLioSyncHistory
    {
        public int Insert(int nPatientId)
        {
            string strCommand = "INSERT INTO MyJaltaLioSyncHistory (PatientId, TimeStamp) VALUES (?patientId, NOW())";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientId", nPatientId }
            };

            return Client.Execute(strCommand, parameters);
        }
    }
}
