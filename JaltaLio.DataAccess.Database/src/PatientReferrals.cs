/*
 * Records referral links between two patients, each optionally tied to a treatment plan, and lists
 * the patients whose PatientReferredId points at a given patient. The list query returns
 * display-ready columns (a formatted name and date) ordered by name, and Insert writes one link
 * row. Both methods pass their ids to Client as named parameters.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientReferrals : DataAccessObject, IPatientReferrals
    {
        /// <summary>
        /// Selects patients whose referral row has PatientReferredId equal to the given id,
        /// skipping patients with a non-zero DeletedUserId. The name comes back as "Last, First"
        /// and DOB in MySQL month-name form, such as "March 05, 2001". DISTINCT collapses rows that
        /// come out identical when the joins match more than once for the same patient.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strQuery = @"SELECT DISTINCT Patients.PatientId, 
                                            CONCAT(Patients.LastName, ', ', Patients.FirstName) AS name,
                                            DATE_FORMAT(Patients.DOB, '%M %d, %Y') as DOB,
                                            PatientPersonalInfo.PatientNumber
                            FROM PatientReferrals
                                INNER JOIN Patients ON (Patients.PatientId = PatientReferrals.PatientId)
                                INNER JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                                LEFT JOIN PatientTreatmentPlans  ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientReferrals.PatientTreatmentPlanId AND PatientTreatmentPlans.DeletedUserId = 0)
                                LEFT JOIN RefSource AS RefSource1 ON (PatientTreatmentPlans.ReferralSourceId = RefSource1.RefSourceId AND RefSource1.RefSourceType = 1)
                                LEFT JOIN RefSource AS RefSource2 ON (PatientTreatmentPlans.ReferralSourceId2 = RefSource2.RefSourceId AND RefSource2.RefSourceType = 1)
                                LEFT JOIN RefSource AS RefSource3 ON (PatientTreatmentPlans.ReferralSourceId3 = RefSource3.RefSourceId AND RefSource3.RefSourceType = 1)
                            WHERE PatientReferrals.PatientReferredId = ?patientid
                                AND Patients.DeletedUserId = 0
                            ORDER BY Patients.LastName, Patients.FirstName;";
            Dictionary<string, object> keyParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetDataSet(strQuery, keyParams, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// The first argument is the referred id and the second the patient id, while the column
        /// list names PatientId first, so callers must keep the argument order straight; the return
        /// value is whatever Client.Execute reports.
        /// </summary>
        public int Insert(int nPatientReferredId, int nPatientId, int nPatientTreatmentPlanId)
        {
            string strQuery = @"INSERT INTO PatientReferrals (PatientId, PatientReferredId, PatientTreatmentPlanId) VALUES (?patientid,?patientreferredid,?patienttreatmentplanid)";
            Dictionary<string, object> keyParams = new Dictionary<string, object>
                                                       {
                                                           {"?patientid", nPatientId},
                                                           {"?patientreferredid", nPatientReferredId},
                                                           {"?patienttreatmentplanid", nPatientTreatmentPlanId}
                                                       };

            return Client.Execute(strQuery, keyParams);
        }
    }
}
