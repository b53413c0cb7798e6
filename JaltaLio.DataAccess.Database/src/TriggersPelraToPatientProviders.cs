/*
 * Keeps one provider per patient for PelraTo triggers in a single table. Replace uses REPLACE
 * INTO, so a later call for a patient overwrites that patient's earlier row.
 */
using System.Collections.Generic;

using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Holds one provider per patient, for PelraTo triggers.
    /// </summary>
    [DataAccessObject("TriggersPelraToPatientProviders")]
    public class TriggersPelraToPatientProviders : DataAccessObject, ITriggersPelraToPatientProviders
    {
        /// <summary>
        /// Calling this again with the same patient and a new provider leaves only the newer
        /// pairing in the table.
        /// </summary>
        public void Replace(int nPatientId, int nProviderId)
        {
            var ssql = "REPLACE INTO TriggersPelraToPatientProviders(PatientId, ProviderId) VALUES(?PatientId, ?ProviderId)";

            var dictionary = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?ProviderId", nProviderId }
            };

            Client.Execute(ssql, dictionary);
        }
    }
}
