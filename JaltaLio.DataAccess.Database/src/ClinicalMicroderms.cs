namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Net.Http;

    /// <summary>
    /// Class ClinicalMicroderms.
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.DataAccessObject" />
    /// <seealso cref="JaltaLio.DataAccess.Database.IClinicalMicroderms" />
    public class ClinicalMicroderms : DataAccessObject, IClinicalMicroderms
    {
        #region Methods

        /// <summary>
        /// Gets the by patient for ListView.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Rows where DeletedUserId is non-zero are soft-deleted and never listed. Entries are
            // ordered by calendar day, newest first, and cmicrodermid breaks ties, so two entries
            // on the same day show the later-inserted one first and the time of day plays no part.
            string sql = @"SELECT cmicrodermid,
                                    DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                    areas,
                                    wands,
                                    pressure,
                                    products,
                                    comments
                            FROM ClinicalMicroderms
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0
                            ORDER BY DATE(EntryDate) DESC, cmicrodermid DESC;";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            // The result table is named "Microderms", so callers bind to that name and not to the
            // default table name.
            return Client.GetDataSet(
                query: sql,
                parameters: parameters,
                commandTimeout: 30,
                tableNames: new string[] { "Microderms" });
        }

        /// <summary>
        /// Gets the by patient for menu.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // Only the six most recent live entries are returned, ordered by the full EntryDate
            // including time. Rows with the same EntryDate have no tie-breaker, so their order can
            // vary between calls.
            string sql = @"SELECT cmicrodermid, areas, entrydate FROM ClinicalMicroderms WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc  LIMIT 6";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters,
                commandTimeout: 30);
        }


        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="nCMicrodermID">The n c microderm identifier.</param>
        /// <returns>DataRow.</returns>
        public DataRow GetById(int nCMicrodermID)
        {
            // There is no DeletedUserId filter here, so a soft-deleted entry can still be loaded
            // by its id.
            string sql = @"SELECT * FROM ClinicalMicroderms WHERE CMicrodermID=?cmicrodermid";

            var parameters = new Dictionary<string, object>
            {
                { "?cmicrodermid", nCMicrodermID }
            };

            return Client.GetDataRow(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the last identifier by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>System.Int32.</returns>
        public int GetLastIdByPatientId(int nPatientId)
        {
            // This picks the live entry with the latest EntryDate, not the highest id. A
            // back-dated insert is therefore not returned.
            string sql = @"SELECT CMicrodermId FROM ClinicalMicroderms WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetValue<int>(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Inserts the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="dtEntry">The dt entry.</param>
        /// <param name="strArea">The string area.</param>
        /// <param name="strWands">The string wands.</param>
        /// <param name="dPressure">The pressure.</param>
        /// <param name="strProducts">The string products.</param>
        /// <param name="strComments">The string comments.</param>
        /// <returns>System.Int32.</returns>
        public int Insert(int nPatientId, DateTime dtEntry, string strArea, string strWands, double dPressure, string strProducts, string strComments)
        {
            // UserID records who created the row, and the logged-in user is always used rather
            // than a caller-supplied value.
            string sql = @"INSERT INTO ClinicalMicroderms (PatientId, EntryDate, Areas, Wands, Pressure, Products, Comments, UserID) VALUES (?patientid,?entrydt,?area,?wands,?pressure,?products,?comments,?userid)";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?area", strArea },
                { "?wands", strWands },
                { "?pressure", dPressure },
                { "?products", strProducts },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // The value returned by Execute is taken as the new row id and is used for both the
            // audit entry and the return value.
            int nMicroDermId = Client.Execute(
                query: sql,
                parameters: parameters);

            // The audit entry is written only after the insert has run, so if the insert throws,
            // no audit row is written.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMicroderms, nMicroDermId, (int)Actions.ActionAdd);

            return nMicroDermId;
        }

        /// <summary>
        /// Updates the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nCMicrodermID">The n c microderm identifier.</param>
        /// <param name="dtEntry">The dt entry.</param>
        /// <param name="strArea">The string area.</param>
        /// <param name="strWands">The string wands.</param>
        /// <param name="dPressure">The pressure.</param>
        /// <param name="strProducts">The string products.</param>
        /// <param name="strComments">The string comments.</param>
        public void Update(int nPatientId, int nCMicrodermID, DateTime dtEntry, string strArea, string strWands, double dPressure, string strProducts, string strComments)
        {
            // The WHERE clause matches on CMicrodermID only. nPatientId is used only for the audit
            // entry, so nothing here checks that the row belongs to that patient.
            string sql = @"UPDATE ClinicalMicroderms SET EntryDate=?entrydt, Areas=?area, Wands=?wands, Pressure=?pressure, Products=?products, Comments=?comments WHERE CMicrodermID=?cmicrodermid";

            var parameters = new Dictionary<string, object>
            {
                { "?entrydt", dtEntry },
                { "?area", strArea },
                { "?wands", strWands },
                { "?pressure", dPressure },
                { "?products", strProducts },
                { "?comments", strComments },
                { "?cmicrodermid", nCMicrodermID }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMicroderms, nCMicrodermID, (int)Actions.ActionEdit);
        }

        /// <summary>
        /// Deletes the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nCMicrodermID">The n c microderm identifier.</param>
        public void Delete(int nPatientId, int nCMicrodermID)
        {
            // This is a soft delete: the row is kept, and setting DeletedUserId to the current
            // user hides it from the list, menu and last-id queries.
            string sql = @"UPDATE ClinicalMicroderms SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CMicrodermID = ?cmicrodermid";

            var parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?cmicrodermid", nCMicrodermID }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMicroderms, nCMicrodermID, (int)Actions.ActionDelete);
        }

        #endregion
    }
}
