namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Class that contains all the data access functionalities for the ClinicalMassages table.
    /// </summary>
    public class ClinicalMassages : DataAccessObject, IClinicalMassages
    {
        #region Methods

        #region Read

        /// <summary>
        /// This function returns the entire record set for the clinical massages corresponding
        /// to a certain patient id.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <returns>A data set containing several data tables with the Clinical Massages for the given patient.</returns>
        public DataSet GetByPatientForListView(int nPatientId)
        {

            // This uses the same ordering rule as the lipo list: the calendar date first, then
            // newest id within a day. The trailing semicolon is part of the statement text.
            const string sql = @"SELECT cmassageid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                recentsurgery,
                                recentinjury,
                                massagefrequency,
                                areasoffocus,
                                massagetype,
                                aromatherapy,
                                musicpreference,
                                comments
                            FROM ClinicalMassages
                            WHERE PatientId=?patientid
                            AND DeletedUserId=0
                            ORDER BY DATE(EntryDate) DESC, cmassageid DESC;";

            Dictionary<string, object> parameters =
            new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// This function returns the records set for the clinical massages measurements corresponding
        /// to a certain patient id for the top 6 most recent clinical massages measurements to be used for the menu.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <returns>A data set table with the Clinical Massages Measurements for the given patient.</returns>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            // entrydate is returned unformatted here, unlike the list view, so the menu gets a
            // date value rather than mm/dd/yyyy text.
            const string sql = @"SELECT cmassageid, 
                                 massagetype, 
                                 entrydate
                            FROM ClinicalMassages 
                            WHERE PatientId=?patientid 
                            AND DeletedUserId=0 
                            ORDER BY EntryDate Desc LIMIT 6";

            Dictionary<string, object> parameters =
            new Dictionary<string, object>()
            {
                { "?patientid", nPatientId }
            };

            return this.Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// This function returns the id of the most recent record of the clinical massages measurements related
        /// to a certain patient.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <returns>An integer corresponding to the id of the most recent clinical massage for the given patient.</returns>
        public int GetLastIdByPatientId(int nPatientId)
        {
            // With no matching live row, the result is whatever GetValue returns for an empty
            // result. Ties on EntryDate are not broken by id.
            const string sql = "SELECT CMassageId FROM ClinicalMassages WHERE PatientId=?patientid AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";
            Dictionary<string, object> parameters =
                new Dictionary<string, object>()
                {
                    { "?patientid", nPatientId }
                };

            return this.Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// This function returns the record corresponding to a given Clinical Massages table id.
        /// </summary>
        /// <param name="nCMassageID">The id to look for.</param>
        /// <returns>A DataRow object containgin the record corresponding to a given clinical massages.</returns>
        public DataRow GetById(int nCMassageID)
        {
            // Soft-deleted records are not filtered out here, so a deleted massage can still be
            // read by its id.
            const string sql = "SELECT * FROM ClinicalMassages WHERE CMassageID=?cmassageid";
            Dictionary<string, object> parameters =
                new Dictionary<string, object>() { { "?cmassageid", nCMassageID } };

            return this.Client.GetDataRow(sql, parameters);
        }
        #endregion

        #region Write

        /// <summary>
        /// This method inserts certain Clinical Massages into the Clinical Massages table associated
        /// with a patient.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="dtEntry">The date that corresponds to the start of the clinical massages.</param>
        /// <param name="bRecentSurgery">Massage has recent surgery</param>
        /// <param name="bRecentInjury">Massage has recent injury</param>
        /// <param name="strMassageFrequency">How regular the customer is with massages</param>
        /// <param name="strAreasOfFocus">Common areas the customer wants to focs on</param>
        /// <param name="strMassageType">Preferrw massage type, light, medium, deep, etc</param>
        /// <param name="strAromaTherapy">Scent the customer would prefer while having the massage</param>
        /// <param name="strMusicPreference">Genre of music they would prefer, pop, country, soft, loud,etc</param>
        /// <param name="strComments">Additional comments</param>
        /// <returns>The id of the record.</returns>
        public int Insert(
            int nPatientId,
            System.DateTime dtEntry,
            bool bRecentSurgery,
            bool bRecentInjury,
            string strMassageFrequency,
            string strAreasOfFocus,
            string strMassageType,
            string strAromaTherapy,
            string strMusicPreference,
            string strComments)
        {
            // RecentSurgery and RecentInjury are bound as bools. The other preferences are free
            // text stored exactly as passed, with no check against a fixed list.
            const string sql = "INSERT INTO ClinicalMassages (PatientId, EntryDate, RecentSurgery, RecentInjury, MassageFrequency, AreasOfFocus, MassageType, AromaTherapy, MusicPreference, Comments, UserID) VALUES (?patientid,?entrydt,?recentsurgery,?recentinjury,?massagefrequency,?areasoffocus,?massagetype,?aromatherapy,?musicpreference,?comments,?userid)";

            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?entrydt", dtEntry },
                { "?recentsurgery", bRecentSurgery },
                { "?recentinjury", bRecentInjury },
                { "?massagefrequency", strMassageFrequency },
                { "?areasoffocus", strAreasOfFocus },
                { "?massagetype", strMassageType },                
                { "?aromatherapy", strAromaTherapy },
                { "?musicpreference", strMusicPreference },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId }
            };

            // The returned id feeds both the audit entry and the return value.
            int nId = this.Client.Execute(
                sql,
                parameters);
            // The audit entry is written after the insert without a transaction, so a failure here
            // leaves an unaudited row.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMassages, nId, (int)Actions.ActionAdd);
            return nId;
        }

        /// <summary>
        /// This function updates the data corresponding to a certain record in the Clinical Massages table.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="nCMassageID">Id of the record to update.</param>
        /// <param name="dtEntry">The date that corresponds to the start of the clinical massages.</param>
        /// <param name="bRecentSurgery">Massage has recent surgery</param>
        /// <param name="bRecentInjury">Massage has recent injury</param>
        /// <param name="strMassageFrequency">How regular the customer is with massages</param>
        /// <param name="strAreasOfFocus">Common areas the customer wants to focs on</param>
        /// <param name="strMassageType">Preferrw massage type, light, medium, deep, etc</param>
        /// <param name="strAromaTherapy">Scent the customer would prefer while having the massage</param>
        /// <param name="strMusicPreference">Genre of music they would prefer, pop, country, soft, loud,etc</param>
        /// <param name="strComments">Additional comments</param>
        public void Update(
            int nPatientId,
            int nCMassageID,
            System.DateTime dtEntry,
            bool bRecentSurgery,
            bool bRecentInjury,
            string strMassageFrequency,
            string strAreasOfFocus,
            string strMassageType,
            string strAromaTherapy,
            string strMusicPreference,
            string strComments)
        {
            // PatientId is never changed by an update; nPatientId is used only for the audit
            // entry. There is no DeletedUserId filter, so deleted rows can still be edited.
            const string sql = "UPDATE ClinicalMassages SET EntryDate=?entrydt, RecentSurgery=?recentsurgery, RecentInjury=?recentinjury, MassageFrequency=?massagefrequency, AreasOfFocus=?areasoffocus, MassageType=?massagetype, AromaTherapy=?aromatherapy, MusicPreference=?musicpreference, Comments=?comments WHERE CMassageID=?cmassageid";

            var parameters = new Dictionary<string, object>()
            {
                { "?entrydt", dtEntry },
                { "?recentsurgery", bRecentSurgery },
                { "?recentinjury", bRecentInjury },
                { "?massagefrequency", strMassageFrequency },
                { "?areasoffocus", strAreasOfFocus },
                { "?massagetype", strMassageType },
                { "?aromatherapy", strAromaTherapy },
                { "?musicpreference", strMusicPreference },
                { "?comments", strComments },
                { "?cmassageid", nCMassageID }
            };

            // The affected-row count is ignored, so an unknown id still produces an Edit audit
            // entry.
            this.Client.Execute(
                sql,
                parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMassages, nCMassageID, (int)Actions.ActionEdit);

        }

        /// <summary>
        /// This method removes from the Clinical Massages table a certain record corresponding to the given id.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="nCMassageID">Specific id of the Clinical Massages to remove.</param>
        public void Delete(int nPatientId, int nCMassageID)
        {
            // This is a soft delete, stamping the deleting user and the database server's time.
            // Repeating it overwrites the earlier stamp.
            const string sql = "UPDATE ClinicalMassages SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CMassageID = ?cmassageid";

            var parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?cmassageid", nCMassageID }
            };

            // The update and the audit entry are separate calls. If the audit insert fails, the
            // deletion stands without an audit record.
            this.Client.Execute(sql, parameters);
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalMassages, nCMassageID, (int)Actions.ActionDelete);
        }
        #endregion
        #endregion
    }
}
