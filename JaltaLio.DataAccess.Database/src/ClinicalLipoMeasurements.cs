namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;


    /// <summary>
    /// Class that contains all the data access functionalities for the ClinicalLipoMeasurements table.
    /// </summary>
    public class ClinicalLipoMeasurements : DataAccessObject, IClinicalLipoMeasurements
    {
        #region Methods

        #region Read

        /// <summary>
        /// This function returns the entire record set for the clinical lipo measurements corresponding
        /// to a certain patient id.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <returns>A data set containing several data tables with the Clinical Lipo Measurements for the given patient.</returns>
        public DataSet GetByPatientForListView(int nPatientId, bool bPreOp)
        {

            // Zero and NULL both show as '---', so a real reading of 0 can't be told apart from a
            // blank one. A row with weight NULL and hip 98.5 shows weight '---' and hip '98.5 cm'.
            // Every measurement column comes back as text, so callers must not parse these values
            // as numbers.
            const string sql = @"SELECT clipomeasurementid,
                                DATE_FORMAT(entrydate,'%m/%d/%Y') as entrydate,
                                IF(IFNULL(weight,0)=0,'---', weight) as weight,
                                IF(IFNULL(leftarm,0)=0,'---', CONCAT(leftarm, ' cm')) as leftarm,
                                IF(IFNULL(rightarm,0)=0,'---', CONCAT(rightarm, ' cm')) as rightarm,
                                IF(IFNULL(breast,0)=0,'---', CONCAT(breast, ' cm')) as breast,
                                IF(IFNULL(chest,0)=0,'---', CONCAT(chest, ' cm')) as chest,
                                IF(IFNULL(upperabdomen,0)=0,'---', CONCAT(upperabdomen, ' cm')) as upperabdomen,
                                IF(IFNULL(umbilical,0)=0,'---', CONCAT(umbilical, ' cm')) as umbilical,
                                IF(IFNULL(waist,0)=0,'---', CONCAT(waist, ' cm')) as waist,
                                IF(IFNULL(lowerabdomen,0)=0,'---', CONCAT(lowerabdomen, ' cm')) as lowerabdomen,
                                IF(IFNULL(hip,0)=0,'---', CONCAT(hip, ' cm')) as hip,
                                IF(IFNULL(leftthigh,0)=0,'---', CONCAT(leftthigh, ' cm')) as leftthigh,
                                IF(IFNULL(rightthigh,0)=0,'---', CONCAT(rightthigh, ' cm')) as rightthigh,
                                IF(IFNULL(leftknee,0)=0,'---', CONCAT(leftknee, ' cm')) as leftknee,
                                IF(IFNULL(rightknee,0)=0,'---', CONCAT(rightknee, ' cm')) as rightknee,
                                IF(IFNULL(leftcalf,0)=0,'---', CONCAT(leftcalf, ' cm')) as leftcalf,
                                IF(IFNULL(rightcalf,0)=0,'---', CONCAT(rightcalf, ' cm')) as rightcalf,
                                IF(IFNULL(leftankle,0)=0,'---', CONCAT(leftankle, ' cm')) as leftankle,
                                IF(IFNULL(rightankle,0)=0,'---', CONCAT(rightankle, ' cm')) as rightankle,
                                comments,
                                if(ifnull(percentoffat,0)=0,'---', percentoffat) as percentoffat,
                                if(ifnull(percentofwater,0)=0,'---', percentofwater) as percentofwater
                            FROM ClinicalLipoMeasurements 
                            WHERE PatientId=?patientid 
                            AND PreOp=?preop 
                            AND DeletedUserId=0 
                            ORDER BY DATE(EntryDate) DESC, clipomeasurementid DESC";

            // The keys must match the ?name placeholders in the SQL exactly, including the leading
            // '?'.
            Dictionary<string, object> parameters =
            new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?preop", bPreOp }
            };

            // A patient with no entries of this kind gives an empty result, not null.
            return this.Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// This method returns the Clinical Lipo Measurements tables DataSet with the records for the given patient.
        /// </summary>
        /// <param name="nPatientId">The id of the patient for which to get the clinical lipo measurements.</param>
        /// <returns>The data in a DataSet object with two tables - preOp and noPreOp</returns>
        public DataSet GetByPatientForListViews(int nPatientId)
        {
            // This makes two queries, one for pre-op rows and one for the rest, and puts each in
            // its own named table. Callers look the tables up by these names, so renaming them
            // breaks those lookups.
            var dataSet = new DataSet();
            // The pre-op table is added first; this fixes the table order for any caller that
            // reads tables by index.
            dataSet.AddDataTables(
                GetByPatientForListView(nPatientId, true),
                "ClinicalLipoMeasurementsPreOp");
            dataSet.AddDataTables(
                GetByPatientForListView(nPatientId, false),
                "ClinicalLipoMeasurementsNoPreOp");

            return dataSet;
        }

        /// <summary>
        /// This function returns the records set for the clinical lipo measurements corresponding
        /// to a certain patient id for the top 6 most recent clinical lipo measurements to be used for the menu.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <returns>A data set table with the Clinical Lipo Measurements for the given patient.</returns>
        public DataSet GetByPatientForMenu(int nPatientId, bool bPreOp)
        {
            // LIMIT 6 keeps the menu short. The sort here is on the full EntryDate with no id
            // tie-break, so same-day entries can come back in any order. That differs from the
            // list view order.
            const string sql = @"SELECT clipomeasurementid,
                                 DATE_FORMAT(entrydate,'%m/%d/%Y')  AS entrydate
                            FROM ClinicalLipoMeasurements 
                            WHERE PatientId=?patientid 
                            AND PreOp=?preop 
                            AND DeletedUserId=0 
                            ORDER BY ClinicalLipoMeasurements.EntryDate Desc LIMIT 6";

            // The flag is passed as a bool and compared to the PreOp column, so false matches
            // every non-pre-op row.
            Dictionary<string, object> parameters =
            new Dictionary<string, object>()
            {
                { "?patientid", nPatientId },
                { "?preop", bPreOp }
            };

            return this.Client.GetDataSet(sql, parameters);
        }

        /// <summary>
        /// This function returns the record corresponding to a given Clinical Lipo Measurements table id.
        /// </summary>
        /// <param name="nCLipoMeasurementID">The id to look for.</param>
        /// <returns>A DataRow object containgin the record corresponding to a given clinical lipo measurements.</returns>
        public DataRow GetById(int nCLipoMeasurementID)
        {
            // There is no DeletedUserId filter here, so a soft-deleted record can still be fetched
            // by its id. SELECT * returns the raw stored values, so zero stays zero rather than
            // turning into '---'.
            const string sql = "SELECT * FROM ClinicalLipoMeasurements WHERE CLipoMeasurementID=?clipomeasurementid";
            Dictionary<string, object> parameters =
                new Dictionary<string, object>() { { "?clipomeasurementid", nCLipoMeasurementID } };

            return this.Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// This function returns the id of the most recent record of the clinical lipo measurements related
        /// to a certain patient.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <returns>An integer corresponding to the id of the most recent clinical lipo measurement for the given patient.</returns>
        public int GetLastIdByPatientId(int nPatientId, bool bPreOp)
        {
            // When several rows share the latest EntryDate, the one returned is not fixed because
            // there is no id tie-break. A patient with no matching live row gets whatever GetValue
            // gives for an empty result.
            const string sql = "SELECT CLipoMeasurementID FROM ClinicalLipoMeasurements WHERE PatientId=?patientid AND PreOp=?preop AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";
            Dictionary<string, object> parameters =
                new Dictionary<string, object>()
                {
                    { "?patientid", nPatientId },
                    { "?preop", bPreOp }
                };

            return this.Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// This function returns the most recent clinical lipo measurement for a given patient id
        /// </summary>
        /// <param name="nPatientId">The id of the patient for which to get de most recent.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <returns>A data set containing the most recent Clinical Lipo Measurement for the given patient.</returns>
        public DataSet GetMostRecentByPatientId(int nPatientId, bool bPreOp)
        {
            // This uses the same filter and ordering as GetLastIdByPatientId, so the two should
            // point to the same record unless same-time ties exist. The result is a DataSet with
            // at most one row, holding raw unformatted values.
            const string sql = "SELECT * FROM ClinicalLipoMeasurements WHERE PatientId=?patientid AND PreOp=?preop AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 1";
            Dictionary<string, object> parameters =
                new Dictionary<string, object>()
                {
                    { "?patientid", nPatientId },
                    { "?preop", bPreOp }
                };

            return this.Client.GetDataSet(sql, parameters);
        }
        #endregion

        #region Write

        /// <summary>
        /// This method inserts certain Clinical Lipo Measurements into the Clinical Lipo Measurements table associated
        /// with a patient.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <param name="dtEntry">The date that corresponds to the start of the clinical lipo measurements.</param>
        /// <param name="dLowerAb">Lower Abdomen</param>
        /// <param name="dWaist">Waist</param>
        /// <param name="dUpperAb">Upper Abdomen</param>
        /// <param name="dRightThigh">Right Thigh</param>
        /// <param name="dLeftThigh">Left Thigh</param>
        /// <param name="dRightKnee">Right Knee</param>
        /// <param name="dLeftKnee">Left Knee</param>
        /// <param name="dRightArm">Right Arm</param>
        /// <param name="dLeftArm">Left Arm</param>
        /// <param name="dWeight">Weight</param>
        /// <param name="dBreast">Breast </param>
        /// <param name="dChest">Chest</param>
        /// <param name="dHip">Hip</param>
        /// <param name="dLeftCalf">L Calf</param>
        /// <param name="dRightCalf">R Calf</param>
        /// <param name="dLeftAnkle">L Ankle</param>
        /// <param name="dRightAnkle">R Ankle</param>
        /// <param name="dUmbilical">Umbilical</param>
        /// <param name="strComments">Comments</param>
        /// <param name="dpercentoffat">Percent of Bodyfat</param>
        /// <param name="dpercentofwater">Percent of water</param>
        /// <returns>The id of the record.</returns>
        public int Insert(
            int nPatientId,
            bool bPreOp,
            System.DateTime dtEntry,
            double dLowerAb,
            double dWaist,
            double dUpperAb,
            double dRightThigh,
            double dLeftThigh,
            double dRightKnee,
            double dLeftKnee,
            double dRightArm,
            double dLeftArm,
            double dWeight,
            double dBreast,
            double dChest,
            double dHip,
            double dLeftCalf,
            double dRightCalf,
            double dLeftAnkle,
            double dRightAnkle,
            double dUmbilical,
            string strComments,
            double dpercentoffat,
            double dpercentofwater)
        {
            // Parameters are bound by name, so the dictionary order need not match the column
            // order. Every placeholder must still have a key, including ?dpercentoffat and
            // ?dpercentofwater, which differ from the column names.
            const string sql = "INSERT INTO ClinicalLipoMeasurements (PatientId, PreOp, EntryDate, LowerAbdomen, Waist, UpperAbdomen, RightThigh, LeftThigh, RightKnee, LeftKnee, RightArm, LeftArm, Weight, Breast, Chest, Hip, LeftCalf, RightCalf, LeftAnkle, RightAnkle, Umbilical, Comments,percentoffat,percentofwater, UserID) VALUES (?patientid,?preop,?entrydt,?lowerabdomen,?waist,?upperabdomen,?rightthigh,?leftthigh,?rightknee,?leftknee,?rightarm,?leftarm,?weight,?breast,?chest,?hip,?leftcalf,?rightcalf,?leftankle,?rightankle,?umbilical,?comments, ?dpercentoffat, ?dpercentofwater, ?userid)";

            // The entering user is recorded from the logged-in session, not taken from the caller.
            var parameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?preop", bPreOp },
                { "?entrydt", dtEntry },
                { "?lowerabdomen", dLowerAb },
                { "?waist", dWaist },
                { "?upperabdomen", dUpperAb },
                { "?rightthigh", dRightThigh },
                { "?leftthigh", dLeftThigh },
                { "?rightknee", dRightKnee },
                { "?leftknee", dLeftKnee },
                { "?rightarm", dRightArm },
                { "?leftarm", dLeftArm },
                { "?weight", dWeight },
                { "?breast", dBreast },
                { "?chest", dChest },
                { "?hip", dHip },
                { "?leftcalf", dLeftCalf },
                { "?rightcalf", dRightCalf },
                { "?leftankle", dLeftAnkle },
                { "?rightankle", dRightAnkle },
                { "?umbilical", dUmbilical },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId },
                { "?dpercentoffat", dpercentoffat },
                { "?dpercentofwater", dpercentofwater }
            };

            // The returned id is used as the record id in the audit entry below and handed back to
            // the caller. Both depend on Execute returning the new row's id.
            int nId = this.Client.Execute(
                sql,
                parameters);

            // The audit entry is written only after the insert succeeds. If it throws, the
            // measurement row already exists without an audit record, because no transaction spans
            // the two steps.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLipoMeasurements, nId, (int)Actions.ActionAdd);

            return nId;
        }

        /// <summary>
        /// This function updates the data corresponding to a certain record in the Clinical Lipo Measurements table.
        /// </summary>
        /// <param name="nCLipoMeasurementID">Id of the record to update.</param>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="bPreOp">Two types of Clinical Lipo Measurments. Pre Op and Post Op</param>
        /// <param name="dtEntry">The date that corresponds to the start of the clinical lipo measurements.</param>
        /// <param name="dLowerAb">Lower Abdomen</param>
        /// <param name="dWaist">Waist</param>
        /// <param name="dUpperAb">Upper Abdomen</param>
        /// <param name="dRightThigh">Right Thigh</param>
        /// <param name="dLeftThigh">Left Thigh</param>
        /// <param name="dRightKnee">Right Knee</param>
        /// <param name="dLeftKnee">Left Knee</param>
        /// <param name="dRightArm">Right Arm</param>
        /// <param name="dLeftArm">Left Arm</param>
        /// <param name="dWeight">Weight</param>
        /// <param name="dBreast">Breast </param>
        /// <param name="dChest">Chest</param>
        /// <param name="dHip">Hip</param>
        /// <param name="dLeftCalf">L Calf</param>
        /// <param name="dRightCalf">R Calf</param>
        /// <param name="dLeftAnkle">L Ankle</param>
        /// <param name="dRightAnkle">R Ankle</param>
        /// <param name="dUmbilical">Umbilical</param>
        /// <param name="strComments">Comments</param>
        /// <param name="dpercentoffat">Percent of Bodyfat</param>
        /// <param name="dpercentofwater">Percent of water</param>
        public void Update(
            int nCLipoMeasurementID,
            int nPatientId,
            bool bPreOp,
            System.DateTime dtEntry,
            double dLowerAb,
            double dWaist,
            double dUpperAb,
            double dRightThigh,
            double dLeftThigh,
            double dRightKnee,
            double dLeftKnee,
            double dRightArm,
            double dLeftArm,
            double dWeight,
            double dBreast,
            double dChest,
            double dHip,
            double dLeftCalf,
            double dRightCalf,
            double dLeftAnkle,
            double dRightAnkle,
            double dUmbilical,
            string strComments,
            double dpercentoffat,
            double dpercentofwater)
        {
            // PatientId and PreOp are not in the SET list, so an update never moves a record to
            // another patient or between pre-op and post-op. nPatientId and bPreOp only feed the
            // audit entry, and bPreOp goes unused.
            const string sql = "UPDATE ClinicalLipoMeasurements SET EntryDate=?entrydt, LowerAbdomen=?lowerabdomen, Waist=?waist, UpperAbdomen=?upperabdomen, RightThigh=?rightthigh, LeftThigh=?leftthigh, RightKnee=?rightknee, LeftKnee=?leftknee, RightArm=?rightarm, LeftArm=?leftarm, Weight=?weight, Breast=?breast, Chest=?chest, Hip=?hip, LeftCalf=?leftcalf, RightCalf=?rightcalf, LeftAnkle=?leftankle, RightAnkle=?rightankle, Umbilical=?umbilical,percentoffat = ?percentoffat, percentofwater = ?percentofwater, Comments=?comments WHERE CLipoMeasurementID=?clipomeasurementid";

            var parameters = new Dictionary<string, object>()
            {
                { "?entrydt", dtEntry },
                { "?lowerabdomen", dLowerAb },
                { "?waist", dWaist },
                { "?upperabdomen", dUpperAb },
                { "?rightthigh", dRightThigh },
                { "?leftthigh", dLeftThigh },
                { "?rightknee", dRightKnee },
                { "?leftknee", dLeftKnee },
                { "?rightarm", dRightArm },
                { "?leftarm", dLeftArm },
                { "?weight", dWeight },
                { "?breast", dBreast },
                { "?chest", dChest },
                { "?hip", dHip },
                { "?leftcalf", dLeftCalf },
                { "?rightcalf", dRightCalf },
                { "?leftankle", dLeftAnkle },
                { "?rightankle", dRightAnkle },
                { "?umbilical", dUmbilical },
                { "?comments", strComments },
                { "?clipomeasurementid", nCLipoMeasurementID },
                { "?percentoffat", dpercentoffat },
                { "?percentofwater", dpercentofwater }
            };

            // The affected-row count is not checked, so an unknown id still writes an Edit entry
            // to the audit trail.
            this.Client.Execute(
                sql,
                parameters);

            // The audit entry is tied to the caller's nPatientId, not to the PatientId stored on
            // the row, so a mismatched pair is recorded as given.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLipoMeasurements, nCLipoMeasurementID, (int)Actions.ActionEdit);

        }

        /// <summary>
        /// This method removes from the Clinical Lipo Measurements table a certain record corresponding to the given id.
        /// </summary>
        /// <param name="nPatientId">The id of the patient.</param>
        /// <param name="nCLipoMeasurementID">Specific id of the Clinical Lipo Measurements to remove.</param>
        public void Delete(int nPatientId, int nCLipoMeasurementID)
        {
            // This is a soft delete: the row stays, stamped with who deleted it and when (database
            // server time). Read queries hide it through DeletedUserId=0. If the logged user id
            // were 0, the row would stay visible.
            const string sql = "UPDATE ClinicalLipoMeasurements SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CLipoMeasurementID = ?clipomeasurementid";

            var parameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
                { "?clipomeasurementid", nCLipoMeasurementID }
            };

            // Deleting an already-deleted id overwrites the earlier stamp and audits again.
            this.Client.Execute(sql, parameters);
            // The audit entry comes after the update with no transaction around them. A failure
            // here leaves the row deleted but unaudited.
            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalLipoMeasurements, nCLipoMeasurementID, (int)Actions.ActionDelete);
        }

        #endregion
        #endregion
    }
}
