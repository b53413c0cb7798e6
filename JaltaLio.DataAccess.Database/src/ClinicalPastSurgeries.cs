namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Class ClinicalPastSurgeries.
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.DataAccessObject" />
    /// <seealso cref="JaltaLio.DataAccess.Database.IClinicalPastSurgeries" />
    public class ClinicalPastSurgeries : DataAccessObject, IClinicalPastSurgeries
    {
        #region Methods


        /// <summary>
        /// Gets the by patient for ListView.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Only the year of startdate is returned, under the name startdate. Ordering uses the
            // full StartDate, with the id as a tie-breaker, newest first.
            string sql = @"SELECT cpastsurgeryid, name, city, state, year(startdate) as startdate, reason, comment FROM clinicalpastsurgeries WHERE patientid=?nPatientId AND deleteduserid=0 ORDER BY StartDate DESC, cpastsurgeryid DESC";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by patient for menu.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // The id is cast to SIGNED so that the menu column is a signed integer. The list is
            // capped at eight rows and ordered by name descending, not by date. Menu text has the
            // form "2019 - type".
            string sql = @"SELECT CAST(cpastsurgeryid AS SIGNED) as cpastsurgeryid, CONCAT(YEAR(startdate), ' - ', type) AS Type FROM ClinicalPastSurgeries WHERE PatientId=?nPatientId AND DeletedUserId=0 ORDER BY name DESC LIMIT 8";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="nPastSurgeryId">The n past surgery identifier.</param>
        /// <returns>DataRow.</returns>
        public DataRow GetById(int nPastSurgeryId)
        {
            // There is no deleteduserid filter, so soft-deleted surgeries can still be loaded by
            // id.
            string sql = @"SELECT * FROM clinicalpastsurgeries WHERE cpastsurgeryid=?nPastSurgeryId LIMIT 1 ";

            var parameters = new Dictionary<string, object>
            {
                { "?nPastSurgeryId", nPastSurgeryId }
            };

            return Client.GetDataRow(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Gets the by patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <returns>DataSet.</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            // DATE() drops the time part, so surgeries on the same day fall back to the newest id
            // first.
            string sql = @"SELECT * FROM ClinicalPastSurgeries WHERE patientid = ?nPatientId AND deleteduserid = 0 ORDER BY DATE(StartDate) DESC, cpastsurgeryid DESC";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetDataSet(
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
            // This returns the id of the live surgery with the latest StartDate, not the one
            // inserted last.
            string sql = @"SELECT cpastsurgeryid FROM ClinicalPastSurgeries WHERE patientid = ?nPatientId AND deleteduserid = 0 ORDER BY StartDate DESC Limit 1";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId }
            };

            return Client.GetValue<int>(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Inserts the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="strType">The string type.</param>
        /// <param name="bMultiCare">if set to <c>true</c> [b multi care].</param>
        /// <param name="strName">The string name.</param>
        /// <param name="strAddress">The string address.</param>
        /// <param name="strCity">The string city.</param>
        /// <param name="strState">The string state.</param>
        /// <param name="strZipCode">The string zip code.</param>
        /// <param name="strOther">The string other.</param>
        /// <param name="strPhone">The string phone.</param>
        /// <param name="strFax">The string fax.</param>
        /// <param name="dtStart">The dt start.</param>
        /// <param name="dtEnd">The dt end.</param>
        /// <param name="strReason">The string reason.</param>
        /// <param name="strComment">The string comment.</param>
        /// <returns>System.Int32.</returns>
        public int Insert(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment)
        {
            // No user id column is set on insert, unlike the other clinical tables; the creating
            // user is recorded only through the audit trail.
            string sql = @"INSERT INTO clinicalpastsurgeries (patientid, type, multisitecare, name, address, city, state, zipcode, other, phone, fax, startdate, enddate, reason, comment) VALUES(?nPatientId, ?strType, ?bMultiCare, ?strName, ?strAddress, ?strCity, ?strState, ?strZipCode, ?strOther, ?strPhone, ?strFax, ?dtStart, ?dtEnd, ?strReason, ?strComment)";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?strType", strType },
                { "?bMultiCare", bMultiCare },
                { "?strName", strName },
                { "?strAddress", strAddress },
                { "?strCity", strCity },
                { "?strState", strState },
                { "?strZipCode", strZipCode },
                { "?strOther", strOther },
                { "?strPhone", strPhone },
                { "?strFax", strFax },
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd },
                { "?strReason", strReason },
                { "?strComment", strComment }
            };

            // The value returned by Execute is taken as the new surgery id.
            int nPastSurgeryId = Client.Execute(
                query: sql,
                parameters: parameters);

            // The audit entry is written before the HL7 messages are created, so if message
            // creation throws, the row and its audit entry are already stored.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPastSurgeries, nPastSurgeryId, (int)Actions.ActionAdd);

            // create HL7 messages
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return nPastSurgeryId;
        }

        /// <summary>
        /// Updates the specified n patient identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="strType">The string type.</param>
        /// <param name="bMultiCare">if set to <c>true</c> [b multi care].</param>
        /// <param name="strName">The string name.</param>
        /// <param name="strAddress">The string address.</param>
        /// <param name="strCity">The string city.</param>
        /// <param name="strState">The string state.</param>
        /// <param name="strZipCode">The string zip code.</param>
        /// <param name="strOther">The string other.</param>
        /// <param name="strPhone">The string phone.</param>
        /// <param name="strFax">The string fax.</param>
        /// <param name="dtStart">The dt start.</param>
        /// <param name="dtEnd">The dt end.</param>
        /// <param name="strReason">The string reason.</param>
        /// <param name="strComment">The string comment.</param>
        /// <param name="nPastSurgeryId">The n past surgery identifier.</param>
        public void Update(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, DateTime dtStart, DateTime dtEnd, string strReason, string strComment, int nPastSurgeryId)
        {
            // Both the surgery id and patientid must match, so a mismatched patient leaves the row
            // unchanged, yet the audit entry and HL7 messages are still produced.
            string sql = @"UPDATE clinicalpastsurgeries SET type=?strType, multisitecare=?bMultiCare, name=?strName, address=?strAddress, city=?strCity, state=?strState, zipcode=?strZipCode, other=?strOther, phone=?strPhone, fax=?strFax, startdate=?dtStart, enddate=?dtEnd, reason=?strReason, comment=?strComment WHERE cpastsurgeryid=?nPastSurgeryId AND patientid=?nPatientId";

            var parameters = new Dictionary<string, object>
            {
                { "?strType", strType },
                { "?bMultiCare", bMultiCare },
                { "?strName", strName },
                { "?strAddress", strAddress },
                { "?strCity", strCity },
                { "?strState", strState },
                { "?strZipCode", strZipCode },
                { "?strOther", strOther },
                { "?strPhone", strPhone },
                { "?strFax", strFax },
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd },
                { "?strReason", strReason },
                { "?strComment", strComment },
                { "?nPastSurgeryId", nPastSurgeryId },
                { "?nPatientId", nPatientId }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPastSurgeries, nPastSurgeryId, (int)Actions.ActionEdit);

            // create HL7 messages
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }


        /// <summary>
        /// Updates the external identifier.
        /// </summary>
        /// <param name="nPastSurgeryId">The n past surgery identifier.</param>
        /// <param name="nExternalId">The n external identifier.</param>
        public void UpdateExternalId(int nPastSurgeryId, int nExternalId)
        {
            // There is no audit entry or HL7 message here, unlike Insert, Update and Delete.
            string sql = @"UPDATE ClinicalPastSurgeries SET ExternalId = ?nExternalId WHERE CPastSurgeryId = ?nPastSurgeryId";

            var parameters = new Dictionary<string, object>
            {
                { "?nPastSurgeryId", nPastSurgeryId },
                { "?nExternalId", nExternalId }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// This sets start and end to the same instant. It writes no audit entry and creates no HL7
        /// messages.
        /// </summary>
        public void UpdateDates(int nPastSurgeryId, DateTime dt)
        {
            string sql = @"UPDATE clinicalpastsurgeries SET startdate=?dt, enddate=?dt WHERE cpastsurgeryid=?nPastSurgeryId";

            var parameters = new Dictionary<string, object>
            {
                { "?nPastSurgeryId", nPastSurgeryId },
                { "?dt", dt }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);
        }

        /// <summary>
        /// Deletes the specified n past surgery identifier.
        /// </summary>
        /// <param name="nPatientId">The n patient identifier.</param>
        /// <param name="nPastSurgeryId">The n past surgery identifier.</param>
        public void Delete(int nPatientId, int nPastSurgeryId)
        {
            // This is a soft delete, limited to the given patient; non-zero deleteduserid hides
            // the row from the live queries. The HL7 update messages are created after the audit
            // entry.
            string sql = @"UPDATE clinicalpastsurgeries SET deleteduserid = ?nUserId, deleteddate = NOW() WHERE cpastsurgeryid = ?nPastSurgeryId AND patientid = ?nPatientId";

            var parameters = new Dictionary<string, object>
            {
                { "?nPatientId", nPatientId },
                { "?nUserId", Client.LoggedUserId },
                { "?nPastSurgeryId", nPastSurgeryId }
            };

            Client.Execute(
                query: sql,
                parameters: parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalPastSurgeries, nPastSurgeryId, (int)Actions.ActionDelete);

            // create HL7 messages
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }

        #endregion

    }
}
