/*
 * Links and unlinks clinical problems and patient bills in the PatientBillProblems table, where
 * each row pairs one bill id with one clinical problem id.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillProblems : DataAccessObject, IPatientBillProblems
    {
        /// <summary>
        /// Adds a link row for the pair; nothing here checks whether that pair already exists.
        /// </summary>
        public int Insert(int nPatientBillId, int nClinicalProblemId)
        {
            string sql = @"INSERT INTO PatientBillProblems (PatientBillId, ClinicalProblemId) VALUES (?patientbillid, ?clinicalproblemid);";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillid", nPatientBillId},
                {"?clinicalproblemid", nClinicalProblemId}
            };
            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Deletes every row matching both ids, so a pair stored twice goes in one call; a pair
        /// with no row deletes nothing.
        /// </summary>
        public void Delete(int nPatientBillId, int nClinicalProblemId)
        {
            string sql = @"DELETE FROM PatientBillProblems WHERE PatientBillId = ?patientbillid AND ClinicalProblemId = ?clinicalproblemid;";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillid", nPatientBillId},
                {"?clinicalproblemid", nClinicalProblemId}
            };
            Client.Execute(sql, parameters);
        }
    }
}
