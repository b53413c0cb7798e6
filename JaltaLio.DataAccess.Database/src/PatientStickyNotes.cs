/*
 * Stores one free-text sticky note per patient in PatientStickyNotes. Reading a note returns an
 * empty string when the patient has no row. Writing goes through InsertIfNotExists first, because
 * the UPDATE alone changes nothing when no row exists yet. After that, the UPDATE sets the text.
 * Delete removes the row, so a later read returns an empty string again.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class PatientStickyNotes : DataAccessObject, IPatientStickyNotes
    {
        /// <summary>
        /// Gets StickyNotes by its patientId
        /// </summary>
        /// <param name="nPatientId" >PatientId as int</param>
        /// <returns>returns StickyNotes information </returns>
        public string GetStickyNotesByPatientId(int nPatientId)
        {
            // Only the first row that GetDataRow returns is read.
            string strSql = "SELECT stickynotes FROM PatientStickyNotes WHERE PatientId=?patientid";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            DataRow drPatientStickyNotes = this.Client.GetDataRow(strSql, dictParams);
            // A null row means the patient has no note yet. Convert.ToString also turns a DBNull
            // column into an empty string.
            if (drPatientStickyNotes != null)
            {
                return Convert.ToString(drPatientStickyNotes["stickynotes"]);
            }

            return string.Empty;
        }

        /// <summary>
        /// Updates patient's StickyNotes information
        /// </summary>
        /// <param name="nPatientId" >PatientId as int</param>
        /// <param name="strStickyNotes"> New StickyNotes as string </param>
        public void Update(int nPatientId, string strStickyNotes)
        {
            // Ensures the row exists first, so the UPDATE below always has a row to change.
            InsertIfNotExists(nPatientId);

            string strSql = "UPDATE PatientStickyNotes SET StickyNotes=?stickynotes WHERE PatientId=?patientid";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
                ,{"?stickynotes", strStickyNotes}
            };

            this.Client.Execute(strSql, dictParams);
        }

        /// <summary>
        /// Deletes patient'sStickyNotes information
        /// </summary>
        /// <param name="nPatientId" >PatientId as int</param>
        public void Delete(int nPatientId)
        {
            string strSql = "DELETE FROM PatientStickyNotes WHERE PatientId=?patientid";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            this.Client.Execute(strSql, dictParams);
        }

        private void InsertIfNotExists(int nPatientId)
        {
            // Existence is checked and then inserted in two separate statements.
            if (!this.exists(nPatientId))
            {
                this.insert(nPatientId);
            }
        }

        private bool exists(int nPatientId)
        {
            string strSql = "SELECT count(*) as count FROM PatientStickyNotes WHERE PatientId=?patientid";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            // True for any count of one or more.
            return this.Client.GetValue<int>(strSql, dictParams) > 0;
        }

        private void insert(int nPatientId)
        {
            // Only PatientId is inserted. StickyNotes stays at the column's default until Update
            // sets it.
            string strSql = "INSERT INTO PatientStickyNotes (PatientId) VALUES (?patientid)";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            this.Client.Execute(strSql, dictParams);
        }
    }
}
