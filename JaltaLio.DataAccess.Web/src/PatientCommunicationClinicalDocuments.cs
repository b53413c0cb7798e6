/*
 * Reads the clinical documents linked to a patient communication through two remote endpoints.
 * Each method puts one id in a dictionary and passes it to the inherited Client with GET.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientCommunicationClinicalDocuments : DataAccessObject, IPatientCommunicationClinicalDocuments
    {
        /// <summary>
        /// Returns the last linked document id as an int from Execute&lt;int&gt;, not as a row.
        /// </summary>
        public int GetLastClinicalDocumentIdByPatientCommunication(int nCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nCommunicationId", nCommunicationId}
            };
            return Client.Execute<int>("PatientCommunicationClinicalDocuments/GetLastClinicalDocumentIdByPatientCommunication", "GET", parameters);
        }

        /// <summary>
        /// Uses the bare route, so the GET verb plus the nPatientCommunicationId key selects the
        /// list of linked documents.
        /// </summary>
        public DataSet GetByPatientCommunication(int nPatientCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientCommunicationId", nPatientCommunicationId}
            };
            return Client.GetDataSet("PatientCommunicationClinicalDocuments", "GET", parameters);
        }
    }
}
