/*
 * Records why a patient's treatment plan was exited, as one new row per Insert call in
 * PatientTreatReasonPtExit.
 */
using System.Collections.Generic;



namespace JaltaLio.DataAccess.Database
{
    public class PatientTreatReasonPTExit : DataAccessObject, IPatientTreatReasonPTExit
    {
        public PatientTreatReasonPTExit() { }

        public void Insert(int nPatientTreatmentPlanId, int nReasonId, string strNotes)
        {
            // EntryDate comes from the database's NOW() and UserId from Client.LoggedUserId, so
            // callers pass neither. Nothing here checks for an existing row for the same plan
            // first.
            var strSQL = "INSERT INTO PatientTreatReasonPtExit (PatientTreatmentPlanId, ReasonId, Notes, EntryDate, UserId) VALUES (?patienttreatmentplanid, ?reasonid, ?notes, NOW(), ?userid)";
            var strSQLParams = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId },
                { "?reasonid", nReasonId },
                { "?notes", strNotes },
                { "?userid", Client.LoggedUserId }
            };
            Client.Execute(strSQL, strSQLParams);
        }
    }
}
