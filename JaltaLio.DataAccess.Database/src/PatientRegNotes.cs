/*
 * Stores a patient's RTF registration notes in a PatientRegNotes row keyed by PatientId.
 * UpdateRftNotes first makes sure the row exists, by counting rows and inserting a bare one when
 * the count is zero, and only then runs the UPDATE, because an UPDATE against a missing row would
 * change nothing.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientRegNotes : DataAccessObject, IPatientRegNotes
    {
        public void UpdateRftNotes(int nPatientId, string strRegNotes)
        {
            // This call must come before the UPDATE; without it a patient with no notes row would
            // silently keep no notes.
            InsertIfNotExists(nPatientId);
            string strQuery = @"UPDATE PatientRegNotes SET RTFNotes=?rtfnotes WHERE PatientId=?patientid";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?rtfnotes", strRegNotes},
                                                          {"?patientid", nPatientId}
                                                      };
            Client.Execute(strQuery, paramDic);
        }
        /// <summary>
        /// Public, so other code can create the patient's row without writing any notes.
        /// </summary>
        public void InsertIfNotExists(int nPatientId)
        {
            //this should never happen. Probably because the stored procedure
            //that was supposed to create a record on every patient failed.
            if (!exists(nPatientId))
            {
                insert(nPatientId);
            }
        }
        /// <summary>
        /// Inserts a row carrying only PatientId; every other column takes the table's default
        /// until UpdateRftNotes fills RTFNotes.
        /// </summary>
        private int insert(int nPatientId)
        {
            string strQuery = @"INSERT INTO PatientRegNotes (PatientId) VALUES (?patientid)";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?patientid", nPatientId}
                                                      };
            return Client.Execute(strQuery, paramDic);
        }
        /// <summary>
        /// Counts matching rows and treats one or more as present.
        /// </summary>
        private bool exists(int nPatientId)
        {
            string strQuery = @"SELECT count(*) as count  FROM PatientRegNotes WHERE PatientId=?patientid";
            Dictionary<string, object> paramDic = new Dictionary<string, object>
                                                      {
                                                          {"?patientid", nPatientId}
                                                      };
            return Client.GetValue<int>(strQuery, paramDic) > 0;
        }
    }
}
