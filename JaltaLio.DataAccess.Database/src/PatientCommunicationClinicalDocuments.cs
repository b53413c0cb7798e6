/*
 * Links patient communications to clinical documents through a join table and reads those links
 * back. Insert adds one pair, GetLastClinicalDocumentIdByPatientCommunication returns the highest
 * linked document id, and GetByPatientCommunication returns the linked documents along with their
 * page storage ids.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientCommunicationClinicalDocuments : DataAccessObject, IPatientCommunicationClinicalDocuments
    {
        /// <summary>
        /// Adds one link row, with no check for an existing pair before inserting.
        /// </summary>
        public void Insert(int nPatientCommunicationId, int nClinicalDocumentId)
        {
            string strCommandText = "INSERT INTO PatientCommunicationClinicalDocuments " +
                "(PatientCommunicationId, ClinicalDocumentId) " +
                "VALUES (?PatientCommunicationId, ?ClinicalDocumentId)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?PatientCommunicationId", nPatientCommunicationId },
                { "?ClinicalDocumentId", nClinicalDocumentId }
            };
            Client.Execute(strCommandText, dicParams);
        }

        /// <summary>
        /// Returns the highest ClinicalDocumentId linked to the communication, or 0 through IFNULL
        /// when none is linked.
        /// </summary>
        public int GetLastClinicalDocumentIdByPatientCommunication(int nCommunicationId)
        {
            string strCommandText = "SELECT IFNULL(MAX(ClinicalDocumentId), 0) AS ClinicalDocumentId FROM PatientCommunicationClinicalDocuments " +
                "WHERE PatientCommunicationId=?communicationid";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?communicationid", nCommunicationId }                
            };
            return Client.GetValue<int>(strCommandText, dicParams);
        }

        public DataSet GetByPatientCommunication(int nPatientCommunicationId)
        {
            // The LEFT JOIN to clinicaldocumentspages yields one row per page. A document without
            // pages still appears once, with PageStorageId falling back to its FileStorageId, and
            // DISTINCT drops identical rows.
            string strCommandText = @"
                SELECT DISTINCT
                    PCCD.ClinicalDocumentId,
                    CD.FileStorageId,
                    CD.DocumentDate,
	                CD.Description, 
	                CD.Filepath,
                    CD.DocumentTypeId,
	                IFNULL(CDP.PageStorageId, CD.FileStorageId) AS PageStorageId
                FROM patientcommunicationclinicaldocuments PCCD
                INNER JOIN Clinicaldocuments CD ON PCCD.ClinicalDocumentId = CD.cdocumentid
                LEFT JOIN clinicaldocumentspages CDP ON PCCD.ClinicalDocumentId = CDP.cdocumentid
                WHERE PCCD.PatientCommunicationId = ?PatientCommunicationId;
                ";
            Dictionary<string, object> dicParams = new Dictionary<string, object>
            {
                { "?PatientCommunicationId", nPatientCommunicationId }
            };
            return Client.GetDataSet(strCommandText, dicParams);
        }
    }
}
