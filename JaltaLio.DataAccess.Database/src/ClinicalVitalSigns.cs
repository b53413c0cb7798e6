/*
 * Reads and writes a patient's vital-sign records in the ClinicalVitalSigns table through the
 * inherited Client, which runs each parameterized query. The read methods shape rows for a list
 * view, a short menu, a chart and full-record use, and each patient query skips soft-deleted rows
 * by requiring DeletedUserId to be 0. GetInfoByPatientId builds on GetByPatientId to collapse the
 * history into one row of latest measurements, and the height and weight getters read that row.
 * Insert, Update and Delete each write an audit-trail entry and then call
 * Client.HL7Messages.CreateADTMessagesForMyJaltaLio for the patient, so both steps follow every
 * change.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class ClinicalVitalSigns : DataAccessObject, IClinicalVitalSigns
    {
        /// <summary>
        /// Formats each record as display text, newest first. strCultureCode picks the units:
        /// 'en-AU' shows the metric columns, and any other value shows the imperial ones.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId, string strCultureCode)
        {
            string strSelect = @"SELECT cvitalsignid,
                                CAST(entrydate AS DATE) AS Date,
                                DATE_FORMAT(entrydate,'%h:%i %p') AS Time,
                                age,
                                IF(?strCultureCode = 'en-AU', CONCAT(heightcm, ' cms'), CONCAT(ROUND(height DIV 12, 0), ''' ', (height % 12), ''''' ' ) ) AS height,
                                IF(?strCultureCode = 'en-AU', CONCAT(weightkg, ' kgs'), CONCAT(weight, ' lbs')  ) AS weight,
                                CONCAT(IFNULL(bpsystolic,0), ' / ', IF(IFNULL(bpdiastolic,0) = 0, '---', bpdiastolic)) AS bloodPressure,
                                IF(IFNULL(Hemoglobine,0) = 0, '---', Hemoglobine) AS Hemoglobine,
                                IF(IFNULL(pulse,0) = 0, '---', pulse) AS pulse,
                                IF(IFNULL(respiratory,0) = 0, '---', respiratory) AS respiratory,
                                IF(IFNULL(temp,0) = 0, '---', temp) AS temp,
                                IFNULL(tempmethod, '') AS tempmethod,
                                IF(IFNULL(bmi,0) = 0, '---', bmi) AS bmi,
                                IF(IFNULL(bsa,0) = 0, '---', bsa) AS bsa,
                                IF(IFNULL(BFPercent,0) = 0, '---', BFPercent) AS BFPercent,
                                IF(IFNULL(Head,0) = 0, '---', Head) AS Head,
                                IF(IFNULL(Waist,0) = 0, '---', Waist) AS Waist,
                                IF(IFNULL(PH,0) = 0, '---', PH) AS PH,
                                IFNULL(st.Description, '---') AS SkinType,
                                IF(IFNULL(OSPercent,0) = 0, '---', OSPercent) AS OSPercent
                            FROM ClinicalVitalSigns cvs
                            LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                            WHERE PatientId=?nPatientId
                            AND DeletedUserId=0
                            ORDER BY EntryDate Desc";


            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nPatientId", nPatientId);
            parameters.Add("?strCultureCode", strCultureCode);

            return Client.GetDataSet(strSelect, parameters);
        }

        /// <summary>
        /// Returns at most the six newest records, each as its id plus one label that joins the
        /// list view's date and 12-hour time formats with a space.
        /// </summary>
        public DataSet GetByPatientForMenu(int nPatientId)
        {
            string strSelect = "SELECT cvitalsignid, CONCAT(CAST(entrydate AS DATE), ' ', DATE_FORMAT(entrydate,'%h:%i %p')) AS entrydate FROM ClinicalVitalSigns WHERE PatientId=?nPatientId AND DeletedUserId=0 ORDER BY EntryDate Desc LIMIT 6";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nPatientId", nPatientId);

            return Client.GetDataSet(strSelect, parameters);

        }


        /// <summary>
        /// Returns only records whose Age is 20 or less, newest first. Height and weight are the
        /// raw imperial columns, whatever the culture.
        /// </summary>
        public DataSet GetByPatientForChart(int nPatientId)
        {
            string strSelect = "SELECT age, AgeInMonths, height, weight, bmi, head FROM ClinicalVitalSigns WHERE PatientId=?nPatientId AND DeletedUserId=0 AND Age <= 20 ORDER BY EntryDate Desc";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nPatientId", nPatientId);

            return Client.GetDataSet(strSelect, parameters);
        }
        /// <summary>
        /// Returns full records with the skin type description added. The secondary sort on
        /// CVitalSignId descending puts records that share an EntryDate in newest-id-first order.
        /// GetInfoByPatientId and GetIdByPatientId rely on this order.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            string strSelect = @"SELECT cvs.*, IFNULL(st.Description, '---') AS SkinType
                            FROM ClinicalVitalSigns cvs
                            LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                            WHERE PatientId=?nPatientId AND DeletedUserId = 0
                            ORDER BY EntryDate Desc, CVitalSignId DESC";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nPatientId", nPatientId);

            return Client.GetDataSet(strSelect, parameters);
        }
        /// <summary>
        /// Uses the same query and order as GetByPatientId but keeps one row, so the result holds
        /// the single latest record or no rows.
        /// </summary>
        public DataSet GetMostRecentByPatientId(int nPatientId)
        {

            string strSelect = @"SELECT cvs.*, IFNULL(st.Description, '---') AS SkinType
                            FROM ClinicalVitalSigns cvs
                            LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                            WHERE PatientId=?nPatientId AND DeletedUserId = 0
                            ORDER BY EntryDate Desc, CVitalSignId DESC
                            LIMIT 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nPatientId", nPatientId);

            return Client.GetDataSet(strSelect, parameters);
        }
        /// <summary>
        /// Collapses the patient's history into one row holding the latest known height, weight,
        /// BMI, BSA and body-fat values as of dt. The returned dataset always holds exactly one
        /// row.
        /// </summary>
        public DataSet GetInfoByPatientId(int nPatientId, DateTime dt, string strCultureCode)
        {
            DataSet ds = GetByPatientId(nPatientId);
            double dHeight = 0;
            double dHeightCm = 0;
            double dWeight = 0;
            double dWeightKg = 0;
            double dBmi = 0;
            double dBsa = 0;
            double dBFPercent = 0;


            // Rows arrive newest first, and each value is fixed once a positive reading is seen.
            // Each field therefore takes its own most recent positive reading dated on or before
            // dt, so fields can come from different records. Example: if the newest record has
            // weight 180 and height 0, and an older one has height 70, the result pairs weight 180
            // with height 70.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Only the date part is compared, so any record on dt's calendar day counts,
                // whatever its time.
                if (Convert.ToDateTime(dr["EntryDate"]).Date <= dt.Date)
                {
                    double tmpDHeight = Convert.ToDouble(dr["height"]);
                    double tmpDHeightCm = Convert.ToDouble(dr["heightcm"]);
                    double tmpDWeight = Convert.ToDouble(dr["weight"]);
                    double tmpDWeightKg = Convert.ToDouble(dr["weightkg"]);
                    double tmpDBmi = Convert.ToDouble(dr["bmi"]);
                    double tmpDBsa = Convert.ToDouble(dr["bsa"]);
                    double tmpDBFPercent = Convert.ToDouble(dr["BFPercent"]);

                    if (dHeight == 0 && tmpDHeight > 0)
                        dHeight = tmpDHeight;

                    if (dHeightCm == 0 && tmpDHeightCm > 0)
                        dHeightCm = tmpDHeightCm;

                    if (dWeight == 0 && tmpDWeight > 0)
                        dWeight = tmpDWeight;

                    if (dWeightKg == 0 && tmpDWeightKg > 0)
                        dWeightKg = tmpDWeightKg;

                    if (dBmi == 0 && tmpDBmi > 0)
                        dBmi = tmpDBmi;

                    if (dBsa == 0 && tmpDBsa > 0)
                        dBsa = tmpDBsa;

                    if (dBFPercent == 0 && tmpDBFPercent > 0)
                        dBFPercent = tmpDBFPercent;
                }
            }

            // For 'en-AU', the metric values replace the imperial ones in the height and weight
            // columns; any other code keeps inches and pounds. A field with no positive reading
            // stays 0.
            if (strCultureCode == "en-AU")
            {
                dHeight = dHeightCm;
                dWeight = dWeightKg;
            }


            // Builds the result table by hand. The body-fat value is returned under the column
            // name BodyFat, not BFPercent.
            var table = new DataTable();
            table.Columns.Add("height", typeof(double));
            table.Columns.Add("weight", typeof(double));
            table.Columns.Add("bmi", typeof(double));
            table.Columns.Add("bsa", typeof(double));
            table.Columns.Add("BodyFat", typeof(double));

            DataRow workRow = table.NewRow();
            workRow["height"] = dHeight;
            workRow["weight"] = dWeight;
            workRow["bmi"] = dBmi;
            workRow["bsa"] = dBsa;
            workRow["BodyFat"] = dBFPercent;
            table.Rows.Add(workRow);
            DataSet dts = new DataSet();
            dts.Tables.Add(table);
            return dts;
        }
        public DataRow GetById(int nCVitalSignID)
        {
            string strSelect = @"SELECT cvs.*, IFNULL(st.Description, '---') AS SkinType
                            FROM ClinicalVitalSigns cvs
                            LEFT JOIN {SharedTablesPrefix}skintypes st ON cvs.skintypeid = st.skintypeid
                            WHERE CVitalSignID=?nCVitalSignID";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?nCVitalSignID", nCVitalSignID);

            return Client.GetDataRow(strSelect, parameters);
        }
        public Double GetHeigthByPatientId(int nPatientId, string strCultureCode = "")
        {
            //datatable is in descending order, so the first result found
            //will the be the most recent results found. 
            //Thats why we loop and break after first result.
            Double dHeight = 0;
            var dtToday = Client.JaltaLioClock.GetServerDateTime();

            // The cutoff is one year past the server date, so records dated up to a year ahead
            // also count as latest. GetInfoByPatientId always returns one row, so the loop reads
            // that row, and a patient with no positive height gets 0.
            DataSet ds = GetInfoByPatientId(nPatientId, dtToday.AddYears(1), strCultureCode);
            if (ds != null && ds.Tables.Count > 0)
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dHeight = Convert.ToDouble(dr["height"]);
                    break;
                }

            return dHeight;
        }
        public Double GetWeigthByPatientId(int nPatientId, string strCultureCode = "")
        {
            //datatable is in descending order, so the first result found
            //will the be the most recent results found. 
            //Thats why we loop and break after first result.
            Double dWeight = 0;
            var dtToday = Client.JaltaLioClock.GetServerDateTime();

            // Uses the same cutoff as GetHeigthByPatientId. The result is in kilograms when
            // strCultureCode is 'en-AU' and in pounds otherwise, and it is 0 when no positive
            // weight is recorded.
            DataSet ds = GetInfoByPatientId(nPatientId, dtToday.AddYears(1), strCultureCode);
            if (ds != null && ds.Tables.Count > 0)
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    dWeight = Convert.ToDouble(dr["weight"]);
                    break;
                }

            return dWeight;
        }
        /// <summary>
        /// Returns the id of the patient's newest non-deleted record, using GetByPatientId's
        /// date-then-id order, or 0 when there is none.
        /// </summary>
        public int GetIdByPatientId(int nPatientId)
        {
            //datatable is in descending order, so the first result found
            //will the be the most recent results found. 
            //Thats why we loop and break after first result.
            DataSet ds = GetByPatientId(nPatientId);
            if (ds != null && ds.Tables.Count > 0)
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    return Convert.ToInt32(dr["cvitalsignid"]);
                }
            return 0;
        }

        /// <summary>
        /// Stores a new record with Client.LoggedUserId as its creator. The caller supplies every
        /// value, including BMI, BSA and the ages; none is computed here.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, int nHeight, double dWeight, int nBPSystolic, int nBPDiastolic, int nPulse, int nRespiratory, double dTemp, string strTempMethod, double dBMI, double dBSA, double dHemoglobine, double dHeightCm, double dWeightKg, double dBFPercent, int ageYears, int ageInMonths, double head, double waist, double ph, int nSkinTypeId, double dOSPercent)
        {
            string queryText = "INSERT INTO ClinicalVitalSigns (PatientId, EntryDate, Height, Weight, BPSystolic, BPDiastolic, Pulse, Respiratory, Temp, TempMethod, BMI, BSA, UserID, Hemoglobine, HeightCm, WeightKg, BFPercent, Age, AgeInMonths, Head, Waist, PH, SkinTypeId, OSPercent) VALUES (?patientid,?entrydt,?height,?weight,?bpsystolic,?bpdiastolic,?pulse,?respiratory,?temp,?tempmethod,?bmi,?bsa,?userid, ?hemoglobine, ?HeightCm, ?WeightKg, ?BFPercent, ?ageYears, ?ageInMonths, ?head, ?waist, ?ph, ?skinTypeId, ?OSPercent)";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?patientid", nPatientId);
            parameters.Add("?entrydt", dtEntry);
            parameters.Add("?height", nHeight);
            parameters.Add("?weight", dWeight);
            parameters.Add("?bpsystolic", nBPSystolic);
            parameters.Add("?bpdiastolic", nBPDiastolic);
            parameters.Add("?pulse", nPulse);
            parameters.Add("?respiratory", nRespiratory);
            parameters.Add("?temp", dTemp);
            parameters.Add("?tempmethod", strTempMethod);
            parameters.Add("?bmi", dBMI);
            parameters.Add("?bsa", dBSA);
            parameters.Add("?userid", Client.LoggedUserId);
            parameters.Add("?hemoglobine", dHemoglobine);
            parameters.Add("?HeightCm", dHeightCm);
            parameters.Add("?WeightKg", dWeightKg);
            parameters.Add("?BFPercent", dBFPercent);
            parameters.Add("?ageYears", ageYears);
            parameters.Add("?ageInMonths", ageInMonths);
            parameters.Add("?head", head);
            parameters.Add("?waist", waist);
            parameters.Add("?ph", ph);
            parameters.Add("?skinTypeId", nSkinTypeId);
            parameters.Add("?OSPercent", dOSPercent);

            // The value Execute returns is given back to the caller and is also passed as the
            // record id of the audit-trail entry.
            int results = Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitalSigns, results, (int)Actions.ActionAdd, "");
            // Runs only after the insert and the audit entry succeed; if Execute throws, neither
            // the audit entry nor the messages are created.
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

            return results;

        }
        /// <summary>
        /// Reports whether the patient has any record dated on dtCheck's calendar day. Any such row
        /// counts, whatever its blood pressure values.
        /// </summary>
        public bool WasBloodPressureTaken(int iPatientID, DateTime dtCheck)
        {
            // The two bounds cover dtCheck's calendar day from midnight to 23:59:59 and are sent
            // as text.
            string begDate = $"{dtCheck:yyyy-MM-dd} 0:0:0";
            string endDate = $"{dtCheck:yyyy-MM-dd} 23:59:59";

            string queryText = "SELECT patientid, bpsystolic as SYSTOLIC, bpdiastolic AS DIASTOLIC, entrydate";
            queryText += " FROM clinicalvitalsigns V";
            queryText += " WHERE V.entrydate >= ?begDate";
            queryText += " AND V.entrydate <= ?endDate";
            // Unlike the other queries, this one filters on DeletedDate instead of DeletedUserId.
            // A row counts as not deleted when its DeletedDate is on or before the fixed cutoff.
            queryText += " AND V.deleteddate <= '2001-01-01 00:00:00'";
            queryText += " AND V.patientid = ?patientid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?begDate", begDate);
            parameters.Add("?endDate", endDate);
            parameters.Add("?patientid", iPatientID);

            var dataSet = Client.GetDataSet(queryText, parameters);

            return dataSet != null &&
                   dataSet.Tables.Count > 0 &&
                   dataSet.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Overwrites every editable field of the record matched by nCVitalSignID. PatientId,
        /// UserID and the deletion columns stay unchanged, and nPatientId is used only for the
        /// audit entry and the messages.
        /// </summary>
        public void Update(int nPatientId, int nCVitalSignID, DateTime dtEntry, int nHeight, double dWeight, int nBPSystolic, int nBPDiastolic, int nPulse, int nRespiratory, double dTemp, string strTempMethod, double dBMI, double dBSA, double dHemoglobine, double dHeightCm, double dWeightKg, double dBFPercent, int ageYears, int ageInMonths, double head, double waist, double ph, int nSkinTypeId, double dOSPercent)
        {
            string queryText = "UPDATE ClinicalVitalSigns SET EntryDate=?entrydt, Height=?height, Weight=?weight, BPSystolic=?bpsystolic, BPDiastolic=?bpdiastolic, Pulse=?pulse, Respiratory=?respiratory, Temp=?temp, TempMethod=?tempmethod, BMI=?bmi, BSA=?bsa, Hemoglobine =?hemoglobine, HeightCm=?HeightCm, WeightKg=?WeightKg, BFPercent=?BFPercent, Age=?ageYears, ageInMonths=?ageInMonths, head=?head, waist=?waist, ph=?ph, skinTypeId=?skintypeid, OSPercent=?OSPercent WHERE CVitalSignID=?cvitalsignid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?cvitalsignid", nCVitalSignID);
            parameters.Add("?entrydt", dtEntry);
            parameters.Add("?height", nHeight);
            parameters.Add("?weight", dWeight);
            parameters.Add("?bpsystolic", nBPSystolic);
            parameters.Add("?bpdiastolic", nBPDiastolic);
            parameters.Add("?pulse", nPulse);
            parameters.Add("?respiratory", nRespiratory);
            parameters.Add("?temp", dTemp);
            parameters.Add("?tempmethod", strTempMethod);
            parameters.Add("?bmi", dBMI);
            parameters.Add("?bsa", dBSA);
            parameters.Add("?hemoglobine", dHemoglobine);
            parameters.Add("?HeightCm", dHeightCm);
            parameters.Add("?WeightKg", dWeightKg);
            parameters.Add("?BFPercent", dBFPercent);
            parameters.Add("?ageYears", ageYears);
            parameters.Add("?ageInMonths", ageInMonths);
            parameters.Add("?head", head);
            parameters.Add("?waist", waist);
            parameters.Add("?ph", ph);
            parameters.Add("?skintypeid", nSkinTypeId);
            parameters.Add("?OSPercent", dOSPercent);

            Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitalSigns, nCVitalSignID, (int)Actions.ActionEdit, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);

        }
        /// <summary>
        /// Performs a soft delete: the row stays in the table, stamped with the current user and
        /// the database time. It then drops out of every query above that requires DeletedUserId to
        /// be 0, while GetById still returns it.
        /// </summary>
        public void Delete(int nPatientId, int nCVitalSignID)
        {
            string queryText = "UPDATE ClinicalVitalSigns SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE CVitalSignID = ?cvitalsignid";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?cvitalsignid", nCVitalSignID);
            parameters.Add("?userid", Client.LoggedUserId);

            Client.Execute(queryText, parameters);

            Client.ClinicalAuditTrail.Insert(nPatientId, (int)Tables.TableClinicalVitalSigns, nCVitalSignID, (int)Actions.ActionDelete, "");
            Client.HL7Messages.CreateADTMessagesForMyJaltaLio(nPatientId);
        }
    }
}
