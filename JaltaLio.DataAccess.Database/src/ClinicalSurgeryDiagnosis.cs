/*
 * Maintains the link rows between surgeries and diagnoses: Insert adds one surgery-diagnosis pair,
 * Delete removes every pair of a surgery, and Get reads back the ids of linked diagnoses still in
 * force. Get honours soft deletion through DeletedUserID on both tables, while Delete removes rows
 * outright, so a surgery's links can be reset by Delete followed by one Insert per diagnosis.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
   public class ClinicalSurgeryDiagnosis : DataAccessObject, IClinicalSurgeryDiagnosis, IDataAccessObject
    {
        /// <summary>
        /// Get list of current List Diagnoses that doesn't deleted and Current
        /// </summary>
        public DataSet Get(int nCSurgeryID)
        {
            // A diagnosis is kept only if neither the link nor the diagnosis has a non-zero
            // DeletedUserID, it is Active, and its EndDate falls today or later or LongTerm is 1;
            // an ended diagnosis still appears while LongTerm is 1.
            string strSql = @"
                SELECT ClinicalDiagnoses.cdiagnosisid 
                FROM ClinicalSurgeryDiagnosis
                    INNER JOIN ClinicalDiagnoses ON (ClinicalSurgeryDiagnosis.cdiagnosisid = ClinicalDiagnoses.cdiagnosisid)
                WHERE ClinicalSurgeryDiagnosis.CSurgeryId = ?csurgeryid
                    AND ClinicalSurgeryDiagnosis.DeletedUserID = 0
                    AND ClinicalDiagnoses.DeletedUserID = 0
                    AND ClinicalDiagnoses.Active = 1
                    AND (DATE(EndDate)>=CURDATE() OR LongTerm=1);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID } };

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Insert object
        /// </summary>
        public int Insert(int nCSurgeryID, int nCDiagnosisID)
        {
            string strSql = @"INSERT INTO ClinicalSurgeryDiagnosis(CSurgeryId, CDiagnosisId) VALUES(?csurgeryid, ?cdiagnosisid);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID }
                                                                                      , { "?cdiagnosisid", nCDiagnosisID } };

            // Passes back whatever Client.Execute returns; this method makes no duplicate check on
            // the pair.
            return Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Delete ClinicalSurgeryDiagnosis
        /// </summary>
        public void Delete(int nCSurgeryID)
        {
            // Removes all of the surgery's links at once, including soft-deleted ones, instead of
            // marking them deleted.
            string strSql = @"DELETE FROM ClinicalSurgeryDiagnosis WHERE CSurgeryId=?csurgeryid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?csurgeryid", nCSurgeryID } };

            Client.Execute(strSql, parameters);
        }
    }
}
