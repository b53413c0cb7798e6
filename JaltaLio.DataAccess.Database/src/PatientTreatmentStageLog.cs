/*
 * Snapshots a patient treatment plan into PatientTreatmentStageLog with a single INSERT ...
 * SELECT. The statement copies the plan's current columns from PatientTreatmentPlans and adds who
 * made the change, from which computer and OS user, and when. The copy happens inside the
 * database, so no plan data is read into memory.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class PatientTreatmentStageLog : DataAccessObject, IPatientTreatmentStageLog
    {
        public PatientTreatmentStageLog() { }

        public void Insert(int nPatientTreatmentPlanId, string strComputerName, string strUserName, int nUserId)
        {

            // Values bind by position, so the insert column list and the SELECT list must keep the
            // same order and count. The first three values come from parameters, ChangeTime from
            // NOW() and the rest from the plan row. ChangeUserId is the caller's nUserId, while
            // the copied UserId keeps the plan's own value. If no plan has the given id, the
            // SELECT yields no rows and nothing is logged.
            string strSQL = "INSERT INTO PatientTreatmentStageLog (ChangeUserId, Computer, OSUser, ChangeTime, " +
                "PatientTreatmentPlanId, PatientId, TreatmentPlanId, EntryDate, Status, UserId, DeletedUserid, DeletedDate, " +
                "ProviderId, AnesthesiologistId, NurseId, CoordinatorId, FacilityId, ProcFacilityId, RecoveryFacilityId, " +
                "TreatmentStageId, ReferralSourceId, NextApptDateId, ProcedureDateId, RefSourceDetail, RefSourceObjId, " +
                "ReferralSourceId2, RefSourceObjId2, RefSourceDetail2, ReferralSourceId3, RefSourceObjId3, RefSourceDetail3) " +
                "SELECT ?changeuserid, ?computer, ?osuser, NOW(), PatientTreatmentPlanId, PatientId, TreatmentPlanId, EntryDate, Status, UserId, " +
                "DeletedUserid, DeletedDate, ProviderId, AnesthesiologistId, NurseId, CoordinatorId, FacilityId, ProcFacilityId, RecoveryFacilityId, " +
                "TreatmentStageId, ReferralSourceId, NextApptDateId, ProcedureDateId, RefSourceDetail, RefSourceObjId, ReferralSourceId2, RefSourceObjId2, RefSourceDetail2, ReferralSourceId3, RefSourceObjId3, RefSourceDetail3 " +
                "FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?patienttreatmentplanid";
            var strWhereParams = new Dictionary<string, object>()
            {
                {  "?changeuserid", nUserId },
                { "?computer", strComputerName },
                { "?osuser", strUserName },
                {  "?patienttreatmentplanid",  nPatientTreatmentPlanId  }
            };
            base.Client.Execute(strSQL, strWhereParams);
        }
    }
}
