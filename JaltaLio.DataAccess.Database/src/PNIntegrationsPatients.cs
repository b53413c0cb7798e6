/*
 * Looks up and records links between local patients and the ids an outside integration uses for
 * them, through the PNIntegrationsPatients table and the inherited Client. The id lookup finds a
 * patient that is already linked. The two name lookups find a candidate that is still unlinked for
 * this third party, and Insert records the link, after which the name lookups skip that patient.
 * Every lookup ignores patients whose DeletedUserId is nonzero and returns the lowest matching
 * PatientId.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Maps patients to the ids a third-party integration knows them by (PNIntegrationsPatients).
    /// </summary>
    public class PNIntegrationsPatients : DataAccessObject, IPNIntegrationsPatients
    {
        /// <summary>
        /// 0 when the external id is not mapped.
        /// </summary>
        public int GetPatientId(string thirdPartyId, string externalId)
        {
            // The join to Patients drops links to soft-deleted patients, and ORDER BY with LIMIT 1
            // makes duplicate links resolve to the lowest PatientId.
            string sql = @"SELECT PNIntegrationsPatients.PatientId
                FROM PNIntegrationsPatients
                    INNER JOIN Patients ON (Patients.PatientId = PNIntegrationsPatients.PatientId)
                WHERE PNIntegrationsPatients.ThirdPartyId = ?thirdPartyId AND PNIntegrationsPatients.ExternalId = ?externalId AND Patients.DeletedUserId = 0
                ORDER BY PNIntegrationsPatients.PatientId LIMIT 1";
            var parameters = new Dictionary<string, object> { { "?thirdPartyId", thirdPartyId }, { "?externalId", externalId } };
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// The first patient of that name and date of birth not yet mapped for this third party, or 0.
        /// </summary>
        public int GetIdByLastNameAndFirstNameAndDob(string thirdPartyId, string lastName, string firstName, DateTime dateOfBirth)
        {
            // The third-party filter sits in the ON clause so that the IS NULL test keeps only
            // patients without a link for this third party; moved into WHERE, it would match
            // nothing. DATE() on both sides compares days only, so a birth time of 14:30 still
            // matches a stored date of the same day.
            string sql = @"SELECT Patients.PatientId
                FROM Patients
                    LEFT JOIN PNIntegrationsPatients ON (Patients.PatientId = PNIntegrationsPatients.PatientId AND PNIntegrationsPatients.ThirdPartyId = ?thirdPartyId)
                WHERE Patients.DeletedUserId = 0 AND Patients.LastName = ?lastName AND Patients.FirstName = ?firstName AND DATE(Patients.DOB) = DATE(?dob)
                    AND PNIntegrationsPatients.PatientId IS NULL
                ORDER BY Patients.PatientId LIMIT 1";
            var parameters = new Dictionary<string, object> { { "?thirdPartyId", thirdPartyId }, { "?lastName", lastName }, { "?firstName", firstName }, { "?dob", dateOfBirth } };
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// As GetIdByLastNameAndFirstNameAndDob, by name alone.
        /// </summary>
        public int GetIdByLastNameAndFirstName(string thirdPartyId, string lastName, string firstName)
        {
            string sql = @"SELECT Patients.PatientId
                FROM Patients
                    LEFT JOIN PNIntegrationsPatients ON (Patients.PatientId = PNIntegrationsPatients.PatientId AND PNIntegrationsPatients.ThirdPartyId = ?thirdPartyId)
                WHERE Patients.DeletedUserId = 0 AND Patients.LastName = ?lastName AND Patients.FirstName = ?firstName
                    AND PNIntegrationsPatients.PatientId IS NULL
                ORDER BY Patients.PatientId LIMIT 1";
            var parameters = new Dictionary<string, object> { { "?thirdPartyId", thirdPartyId }, { "?lastName", lastName }, { "?firstName", firstName } };
            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// Insert does not check for an existing link, so calling it twice for the same pair writes
        /// two rows.
        /// </summary>
        public void Insert(int patientId, string thirdPartyId, string externalId)
        {
            string sql = "INSERT INTO PNIntegrationsPatients (PatientId, ThirdPartyId, ExternalId) VALUES (?patientId, ?thirdPartyId, ?externalId)";
            var parameters = new Dictionary<string, object> { { "?patientId", patientId }, { "?thirdPartyId", thirdPartyId }, { "?externalId", externalId } };
            Client.Execute(sql, parameters);
        }
    }
}
