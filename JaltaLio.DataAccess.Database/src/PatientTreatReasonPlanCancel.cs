/*
 * Records why a patient's treatment plan was cancelled, as one new row per Insert call in
 * PatientTreatReasonPlanCancel.
 */
using System.Collections.Generic;



namespace JaltaLio.DataAccess.Database
{
    public class PatientTreatReasonPlanCancel : DataAccessObject, IPatientTreatReasonPlanCancel
    {
        public PatientTreatReasonPlanCancel() { }

        public void Insert(int nPatientTreatmentPlanId, int nReasonId, string strNotes)
        {
            // The timestamp is taken from the database clock and the user from Client.LoggedUserId
            // at call time. Only the plan id, reason id and notes come from the caller.
            var strSQL = "INSERT INTO PatientTreatReasonPlanCancel (PatientTreatmentPlanId, ReasonId, Notes, EntryDate, UserId) VALUES (?patienttreatmentplanid, ?reasonid, ?notes, NOW(), ?userid)";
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
