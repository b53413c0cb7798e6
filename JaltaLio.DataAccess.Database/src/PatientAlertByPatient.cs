/*
 * Records, per patient and date, which forms have been opened, in a table with one row per patient
 * per day and one flag column per form name. It also builds the alert list for the patient care
 * screen. InsertUpdate sets flags to 1 by column name and creates the day's row on first use.
 * GetByPatientId turns a day's row back into the names of the set columns. GetPatientAllAlerts
 * combines today's opened-form names with the PatientAlert check settings and clinical counts to
 * list empty tabs. It then appends clinical decision support rule text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object for PatientAlertByPatient
    /// </summary>
    public class PatientAlertByPatient : DataAccessObject, IPatientAlertByPatient
    {
        #region Queries

        /// <summary>
        /// Returns all alerts for a patient activity
        /// </summary>
        /// <param name="nPatientId">Id of the patient</param>
        /// <returns>List of strings</returns>
        public List<String> GetByPatientId(int nPatientId, DateTime dtDate)
        {
            List<String> lstNames = new List<string>();

            // Reads the whole row for this patient and day, so the flag names come from the
            // columns, not from a fixed list.
            String strQuery = "Select * From PatientAlertByPatient Where PatientId = ?PatientId AND Date = ?Date";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?Date", dtDate }
            };
            DataSet dtsData = Client.GetDataSet(strQuery, dictParams);
            //if check is true, add field name to list
            if (dtsData != null && dtsData.Tables.Count > 0 && dtsData.Tables[0].Rows.Count > 0)
                for (int i = 2; i < dtsData.Tables[0].Columns.Count; i++)
                {
                    // Starting at index 2 skips the first two columns; only the first row is read.
                    String strFieldName = dtsData.Tables[0].Columns[i].ColumnName;
                    // Date is skipped by name. Each other column whose value converts to true adds
                    // its name; for example, vitalsigns=1 and allergies=0 yield ['vitalsigns'].
                    if (strFieldName.CompareTo("Date") != 0)
                        if (Convert.ToBoolean(dtsData.Tables[0].Rows[0][i]))
                            lstNames.Add(strFieldName);
                }

            return lstNames;
        }

        #endregion Queries

        #region Commands

        /// <summary>
        /// Each alert name is handled separately. Once the first name creates the day's row, later
        /// names find it and update it. Example: with no row yet, ['vitalsigns', 'allergies'] runs
        /// an INSERT setting vitalsigns=1, then an UPDATE setting allergies=1.
        /// </summary>
        public void InsertUpdate(int nPatientId, DateTime dtDate, List<String> lstAlerts)
        {
            foreach (String strAlert in lstAlerts)
                InsertUpdate(nPatientId, dtDate, strAlert);
        }

        /// <summary>
        /// Returns the Execute result from an insert, or 0 when the row already existed; the public
        /// overload discards it.
        /// </summary>
        private int InsertUpdate(int nPatientId, DateTime dtDate, String strAlert)
        {
            int nKey = 0;
            if (exists(nPatientId, dtDate))
                update(nPatientId, dtDate, strAlert);
            else
                nKey = insert(nPatientId, dtDate, strAlert);

            return nKey;
        }

        /// <summary>
        /// True when at least one row matches. Dates match by equality on the given DateTime, so
        /// readers and writers must pass the same value; GetPatientAllAlerts reads with the date
        /// part of server time.
        /// </summary>
        private bool exists(int nPatientId, DateTime dtDate)
        {
            String strQuery = "Select count(*) as count From PatientAlertByPatient Where PatientId = ?PatientId AND Date = ?Date";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?Date", dtDate }
            };
            return Client.GetValue<int>(strQuery, dictParams) > 0;
        }

        /// <summary>
        /// Column names cannot be bound as parameters, so the alert name is spliced in as a
        /// backtick-quoted identifier. Each backtick inside is doubled, so vital`signs becomes
        /// `vital``signs` and stays one identifier.
        /// </summary>
        private static String quoteField(String strAlert)
        {
            return "`" + (strAlert ?? String.Empty).Replace("`", "``") + "`";
        }

        private int insert(int nPatientId, DateTime dtDate, String strAlert)
        {
            // ?field is replaced textually with the quoted column before execution, leaving only
            // ?PatientId and ?Date bound. The new row gets 1 in that one column.
            String strCmd = "INSERT INTO PatientAlertByPatient (PatientId, Date, ?field) Values (?PatientId, ?Date, 1)";
            strCmd = strCmd.Replace("?field", quoteField(strAlert));
            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?Date", dtDate }
            };
            return Client.Execute(strCmd, dictParams);
        }

        private void update(int nPatientId, DateTime dtDate, String strAlert)
        {
            // Sets only the named flag to 1. Flags set earlier that day stay as they are, and
            // nothing in this class writes 0.
            String strCmd = "UPDATE PatientAlertByPatient SET " + quoteField(strAlert) + " = 1 Where PatientId = ?PatientId AND Date = ?Date";

            Dictionary<string, object> dictParams = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?Date", dtDate }
            };
            Client.Execute(strCmd, dictParams);
        }

        /// <summary>
        /// Builds a one-column table of alert texts. The no-data checks run only when the patient
        /// has an appointment on today's server date; the CDS rule texts at the end are added
        /// either way.
        /// </summary>
        public DataTable GetPatientAllAlerts(int nPatientId, Boolean bProblemsTabRenamed, Boolean bDiagnosisTabRenamed)
        {
            DataTable dtbAlerts = new DataTable();
            dtbAlerts.Columns.Add("Alert", typeof(String));

            // The appointment lookup and the opened-forms lookup both use the date part of the
            // server clock, so they refer to the same day.
            if (Client.PatientAppointments.GetIdByPatientIdAndDate(nPatientId, Client.JaltaLioClock.GetServerDateTime().Date) > 0)
            {
                // Get Setting of Alert to Check on Patient Care Screen
                List<string> lstToCheck = Client.PatientAlert.GetToCheck();

                // Check forms that have been opened
                List<string> lstAlertByPatient = Client.PatientAlertByPatient.GetByPatientId(nPatientId, Client.JaltaLioClock.GetServerDateTime().Date);

                // Get Tabs to check
                DataSet dtsClinicalInformation = Client.Patients.GetClinicalInformationCounts(nPatientId);
                // Only the first counts row is used. Each check below needs three things: the form
                // was not opened today (its lowercase name is absent from lstAlertByPatient), the
                // alert is enabled under its display name, and the matching count is 0.
                if (dtsClinicalInformation != null && dtsClinicalInformation.Tables[0].Rows.Count > 0)
                {
                    DataRow drwClinicalInformation = dtsClinicalInformation.Tables[0].Rows[0];

                    if (!lstAlertByPatient.Contains("chiefcomplaints") && lstToCheck.Contains("Chief Complaints") && Convert.ToInt32(drwClinicalInformation["ClinicalChiefComplaints"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Chief Complaints (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("problemlist") && lstToCheck.Contains("Problem List") && Convert.ToInt32(drwClinicalInformation["ClinicalProblems"]) == 0)
                    {
                        // The flag only changes the label; the check still uses problemlist,
                        // Problem List and ClinicalProblems.
                        if (bProblemsTabRenamed)
                            dtbAlerts.Rows.Add("Medical History (No Data)");
                        else
                            dtbAlerts.Rows.Add("Problem List (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("vitalsigns") && lstToCheck.Contains("Vital Signs") && Convert.ToInt32(drwClinicalInformation["ClinicalVitalSigns"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Vital Signs (No Data)");
                    }

                    // The alert fires only when ClinicalAllergies plus ClinicalMedAvoid is 0; for
                    // example, 0 and 2 sum to 2, so no alert.
                    if (!lstAlertByPatient.Contains("allergies") && lstToCheck.Contains("Allergies") && Convert.ToInt32(drwClinicalInformation["ClinicalAllergies"]) + Convert.ToInt32(drwClinicalInformation["ClinicalMedAvoid"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Allergies (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("medications") && lstToCheck.Contains("Medications") && Convert.ToInt32(drwClinicalInformation["ClinicalMedications"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Medications (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("immunizations") && lstToCheck.Contains("Immunizations") && Convert.ToInt32(drwClinicalInformation["clinicalimmunizations"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Immunizations (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("injectables") && lstToCheck.Contains("Injectables") && Convert.ToInt32(drwClinicalInformation["ClinicalInjectables"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Injectables (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("measurements") && lstToCheck.Contains("Measurements") && Convert.ToInt32(drwClinicalInformation["ClinicalLipoMeasurements"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Measurements (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("tissueexpanders") && lstToCheck.Contains("Tissue Expanders") && Convert.ToInt32(drwClinicalInformation["ClinicalTissueExpanders"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Tissue Expanders (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("implants") && lstToCheck.Contains("Implants") && Convert.ToInt32(drwClinicalInformation["ClinicalImplants"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Implants (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("massages") && lstToCheck.Contains("Massages") && Convert.ToInt32(drwClinicalInformation["ClinicalMassages"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Massages (No Data)");
                    }

                    // Sums the two facial and two peel counts, so a single entry in any of them
                    // suppresses the alert.
                    if (!lstAlertByPatient.Contains("aesthetics") && lstToCheck.Contains("Aesthetics") && Convert.ToInt32(drwClinicalInformation["ClinicalFacials1"]) + Convert.ToInt32(drwClinicalInformation["ClinicalFacials2"]) + Convert.ToInt32(drwClinicalInformation["ClinicalPeels1"]) + Convert.ToInt32(drwClinicalInformation["ClinicalPeels2"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Aesthetics (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("diagnoses") && lstToCheck.Contains("Diagnoses") && Convert.ToInt32(drwClinicalInformation["ClinicalDiagnoses"]) == 0)
                    {
                        // The flag only changes the label; the check still uses diagnoses,
                        // Diagnoses and ClinicalDiagnoses.
                        if (bDiagnosisTabRenamed)
                            dtbAlerts.Rows.Add("Problem List/Diagnoses (No Data)");
                        else
                            dtbAlerts.Rows.Add("Diagnoses (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("procedures") && lstToCheck.Contains("Procedures") && Convert.ToInt32(drwClinicalInformation["ClinicalProcedures"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Procedures (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("surgeries") && lstToCheck.Contains("Surgeries") && Convert.ToInt32(drwClinicalInformation["ClinicalSurgeries"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Surgeries (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("pastsurgicalhistory") && lstToCheck.Contains("Past Surgical History") && Convert.ToInt32(drwClinicalInformation["clinicalpastsurgeries"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Past Surgical History (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("hospitalizations") && lstToCheck.Contains("Hospitalizations") && Convert.ToInt32(drwClinicalInformation["clinicalhospitalizations"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Hospitalizations (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("productsused") && lstToCheck.Contains("Products Used") && Convert.ToInt32(drwClinicalInformation["ClinicalProducts"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Products Used (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("familyhistory") && lstToCheck.Contains("Family History") && Convert.ToInt32(drwClinicalInformation["clinicalfamilyhistory"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Family History (No Data)");
                    }

                    if (!lstAlertByPatient.Contains("lasertreatments") && lstToCheck.Contains("Laser Treatments") && Convert.ToInt32(drwClinicalInformation["ClinicalLaserTreatments"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Laser Treatments (No Data)");
                    }

                    // The opened-form key here is SocialHistory in this exact casing, and
                    // List.Contains is case-sensitive, so it must match the column name exactly as
                    // GetByPatientId returns it.
                    if (!lstAlertByPatient.Contains("SocialHistory") && lstToCheck.Contains("Social History") && Convert.ToInt32(drwClinicalInformation["ClinicalSocialHistory"]) == 0)
                    {
                        dtbAlerts.Rows.Add("Social History (No Data)");
                    }
                }
            }

            //add CDS Rules
            DataTable dtbCDSRules = Client.CDSRules.GetByPatientId(nPatientId, CDSRules.ClinicalDecisionSupportRuleType.Clinical_Decision_Support_Rules);

            // Each CDS rule returned for the patient adds its Decision text as its own row after
            // any no-data alerts, with or without an appointment today.
            foreach (DataRow drwCDSRule in dtbCDSRules.Rows)
                dtbAlerts.Rows.Add(Convert.ToString(drwCDSRule["Decision"]));

            return dtbAlerts;
        }

        #endregion Commands
    }
}
