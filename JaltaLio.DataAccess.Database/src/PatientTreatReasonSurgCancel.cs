/*
 * Records why a patient's surgery was cancelled, as one new row per Insert call in
 * PatientTreatReasonSurgCancel.
 */
using System.Collections.Generic;



namespace JaltaLio.DataAccess.Database
{
    public class PatientTreatReasonSurgCancel : DataAccessObject, IPatientTreatReasonSurgCancel
    {
        public PatientTreatReasonSurgCancel() { }

        public void Insert(int nPatientTreatmentPlanId, int nReasonId, string strNotes)
        {
            // The row is stamped with NOW() on the database side and with the logged-in user from
            // the shared Client. No existing reason row for the plan is checked or replaced.
            var strSQL = "INSERT INTO PatientTreatReasonSurgCancel (PatientTreatmentPlanId, ReasonId, Notes, EntryDate, UserId) VALUES (?patienttreatmentplanid, ?reasonid, ?notes, NOW(), ?userid)";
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
