/*
 * Records which remote patient id corresponds to each local patient within a practice and remote
 * clinic. Lookups run in both directions, and Insert adds new mappings. Each query keeps a
 * {PracticesPrefix} token in its text for Client to handle, and values are passed as named
 * ?-parameters.
 */
#region Using

using System.Collections.Generic;
using System.Data;

#endregion

namespace JaltaLio.DataAccess.Database
{
    public class FullscriptPatients : DataAccessObject, IFullscriptPatients
    {
        /// <summary>
        /// Matches on practice, patient, email and clinic together. Fullscript.GetTreatmentPlanLink
        /// treats a null or empty result as "no mapping" and then creates a remote patient.
        /// </summary>
        public string GetFullscriptPatientIdByPatientAndEmail(int nPracticeId, int nPatientId, string strEmail, string strFullscriptClinicId)
        {
            const string strQuery =
                "SELECT FullscriptPatientId " +
                "FROM {PracticesPrefix}FullscriptPatients " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND PatientId = ?PatientId " +
                    "AND Email = ?Email " +
                    "AND FullscriptClinicId = ?FullscriptClinicId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?PatientId", nPatientId },
                { "?Email", strEmail },
                { "?FullscriptClinicId", strFullscriptClinicId }
            };

            return Client.GetValue<string>(strQuery, dctParams);
        }

        /// <summary>
        /// This is the reverse lookup from a remote patient id. A list is returned because several
        /// local patients in a practice can be stored against the same remote id.
        /// </summary>
        public List<int> GetPatientIdsByFullscriptId(int nPracticeId, string strFullscriptClinicId, string strFullscriptPatientId)
        {
            const string strQuery =
                "SELECT PatientId " +
                "FROM {PracticesPrefix}FullscriptPatients " +
                "WHERE PracticeId = ?PracticeId " +
                    "AND FullscriptClinicId = ?FullscriptClinicId " +
                    "AND FullscriptPatientId = ?FullscriptPatientId";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?FullscriptPatientId", strFullscriptPatientId },
            };

            return Client.GetList<int>(strQuery, dctParams);
        }

        /// <summary>
        /// Adds a mapping without checking for an existing one. In Fullscript.GetTreatmentPlanLink
        /// it runs only after the lookup found none.
        /// </summary>
        public int Insert(int nPracticeId, int nPatientId, string strEmail, string strFullscriptClinicId, string strFullscriptPatientId)
        {
            const string strQuery =
                "INSERT INTO {PracticesPrefix}FullscriptPatients (PracticeId, PatientId, Email, FullscriptClinicId, FullscriptPatientId) " +
                "VALUES (?PracticeId, ?PatientId, ?Email, ?FullscriptClinicId, ?FullscriptPatientId)";

            var dctParams = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?PatientId", nPatientId },
                { "?Email", strEmail },
                { "?FullscriptClinicId", strFullscriptClinicId },
                { "?FullscriptPatientId", strFullscriptPatientId }
            };

            return Client.Execute(strQuery, dctParams, 30);
        }
    }
}
