using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.Log;
using System.Linq;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the compliance dashboard: per-measure counts and lists of patients missing
    /// each measure, stored attestation and enable flags, and SQL built from patient list rules.
    /// </summary>
    public class ComplianceDashboard : DataAccessObject, IComplianceDashboard
    {
        /// <summary>
        /// Reads the stored attest and enable rows for one provider and facility id string pair. A
        /// null argument is compared as "", so it matches rows saved with empty strings, not all
        /// rows.
        /// </summary>
        public DataSet Get(string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The provider and facility values are compared as whole strings, so the flags found
            // depend on the exact text: "1,2" and "2,1" are different keys, and nothing here
            // splits the lists into ids. Both values are bound as named parameters rather than
            // spliced into the SQL text.
            string sql = "SELECT * FROM ComplianceDashboard WHERE Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "?Providers", strProvidersIds ?? "" },
                    { "?ServiceFacilities", strServiceFacilitiesIds ?? "" }
                };
            // SELECT * returns every stored item for the pair in one table. GetAttest and
            // GetEnable later scan Tables[0] of this DataSet by its Item column, so one query
            // serves every flag lookup of a dashboard build.
            DataSet dataSetComplianceDashboard = Client.GetDataSet(sql, parameters);
            return dataSetComplianceDashboard;
        }

        /// <summary>
        /// Builds one row per dashboard measure. Each row holds the numerator and denominator
        /// counts, the fraction required to meet the measure, and the patients still missing it.
        /// When bGenerateCompliance is false, no measure query runs. Threshold and counts are -1,
        /// and Patients holds only the placeholder { -1, "" } row. bHasPrescribersAdvancedRole is
        /// not used in the shown code.
        /// </summary>
        public DataSet GetCoreObjectivesRows(DateTime dtStart, DateTime dtEnd, List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
        {
            // DateTime.MinValue means "no bound". It is widened to 1900-01-01 through 2900-01-01
            // so every BETWEEN ?date1 AND ?date2 still has real dates.
            dtStart = dtStart == DateTime.MinValue ? new DateTime(1900, 01, 01) : dtStart;
            // Only the exact DateTime.MinValue is replaced. Any other value passes through with
            // its time part, and the measure queries wrap both parameters in DATE(), so a time of
            // day never narrows a day. The far-future end fallback lets an open end take in every
            // recorded entry.
            dtEnd = dtEnd == DateTime.MinValue ? new DateTime(2900, 01, 01) : dtEnd;
            // String.Join keeps list order and adds no spaces: ids 3 and 1 in that order give
            // "3,1", which is a different stored key from "1,3". An empty list gives "", the same
            // value Get substitutes for null. These strings only key the flag rows; the measure
            // queries filter on the lists themselves.
            string strProviderIds = String.Join(",", nProviderIds);
            string strFacilityIds = String.Join(",", nFacilityIds);
            // Rows stored for this exact provider and facility id strings supply the Attest and
            // Enable flags. The strings are joined with "," and no spaces, so they must match the
            // format used when the rows were saved.
            DataSet dataSetComplianceDashboard = Client.ComplianceDashboard.Get(strProviderIds, strFacilityIds);
            // One dictionary is shared by every measure query in the array below, and
            // GetQueryValue and GetPatients only hand it on to Client. The enum members are cast
            // to int so they compare against the integer TableId and ActionType columns of
            // ClinicalAuditTrail. A query that does not mention a placeholder leaves that entry
            // unused.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?date1", dtStart },
                { "?date2", dtEnd },
                { "?nTablePrescriptions", (int)Tables.TablePrescriptions },
                { "?nActionPrint", (int)Actions.ActionPrint },
                { "?nActionFax", (int)Actions.ActionFax }
            };
            // A one-row age rule for getPatientListSQL: search field 1 (age), compare type 3 (>=)
            // and "65 yrs". This restricts the reminder measure to patients aged 65 or more.
            var dataSetSpecialAge65Plus = new[] { new { _nRuleId = 0, _nOpenParen = 0, _nSearchField = 1, _nCompareType = 3, _strRangeField1String = "65 yrs", _strRangeField1String2 = "", _strRangeField2String = "", _strRangeField2String2 = "", _nCloseParen = 0, _nAndOr = 0, _nSearchOrder = 1, _nSearchNameId = 0, _nDiagCodeIcdVersion = 0 } };
            // Same rule shape with compare type 4 (<=) and "5 yrs", for patients aged 5 or
            // younger.
            var dataSetSpecialAge5Under = new[] { new { _nRuleId = 0, _nOpenParen = 0, _nSearchField = 1, _nCompareType = 4, _strRangeField1String = "5 yrs", _strRangeField1String2 = "", _strRangeField2String = "", _strRangeField2String2 = "", _nCloseParen = 0, _nAndOr = 0, _nSearchOrder = 1, _nSearchNameId = 0, _nDiagCodeIcdVersion = 0 } };

            // Basic measures are numbered 1, 2, ... with nMeasure. Stage 2 measures restart at 1
            // with nStage2. The two clinical reminder rows share one number with "a" and "b"
            // suffixes, so the "b" row does not increment.
            int nMeasure = 0;
            // C# evaluates array initializer elements left to right, so each ++nMeasure and
            // ++nStage2 runs in row order. Moving, adding or removing a row renumbers every later
            // row within its group.
            int nStage2 = 0;

            // Every element must have the same property names, order and types, because C# infers
            // one anonymous type for the whole array. That is why rows use casts such as (object),
            // (Items?) and default(Sections). AchievementThreshold is a fraction: 0.30 means 30
            // percent of the denominator must be met. Rows with NumeratorCount -1 and a non-null
            // Attest or Enable are attestation-only items with no query.
            var dataSetItems = new[]
            {
                new { Item = (++nMeasure).ToString(), Name = "CPOE", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Medications, AchievementThreshold = !bGenerateCompliance ? -1d : 0.30, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN 
                                        (
                                            SELECT 
                                                PatientId 
                                            FROM 
                                                ClinicalMedications 
                                            WHERE 
                                                ClinicalMedications.PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND PrescriptionDetailId > 0 
                                                AND PrescriptionDetailId IN (
                                                    SELECT 
                                                        PrescriptionDetailId 
                                                    FROM 
                                                        PrescriptionDetails 
                                                    WHERE 
                                                        PrescriptionDetails.PrescriptionDetailId = ClinicalMedications.PrescriptionDetailId 
                                                        AND 
                                                        (
                                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1 AND PrescriptionCancelled = 0) 
                                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax)) 
                                                            OR Status IN('Success', 'Verified') # Success(fax), Verified(electronically) 
                                                            OR Destination = 'Print' 
                                                        )
                                                )
                                        )
                                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (SELECT PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientId AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) AND DeletedUserId = 0 AND PrescriptionDetailId > 0)
                                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN 
                                        (
                                            SELECT 
                                                PatientId 
                                            FROM 
                                                ClinicalMedications 
                                            WHERE 
                                                ClinicalMedications.PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND PrescriptionDetailId > 0 
                                                AND PrescriptionDetailId IN (
                                                    SELECT 
                                                        PrescriptionDetailId 
                                                    FROM 
                                                        PrescriptionDetails 
                                                    WHERE 
                                                        PrescriptionDetails.PrescriptionDetailId = ClinicalMedications.PrescriptionDetailId 
                                                        AND 
                                                        (
                                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1 AND PrescriptionCancelled = 0) 
                                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax)) 
                                                            OR Status IN('Success', 'Verified') # Success(fax), Verified(electronically) 
                                                            OR Destination = 'Print' 
                                                        )
                                                )
                                        )
                                    ", @"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (SELECT PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientId AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) AND DeletedUserId = 0 AND PrescriptionDetailId > 0)
                                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Drug Interaction Check", ItemId = (Items?)Items.Drug_Interaction_Check, Enable = default(bool?), Attest = GetAttest(dataSetComplianceDashboard, Items.Drug_Interaction_Check), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Up-To-Date Problem List", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Diagnoses, AchievementThreshold = !bGenerateCompliance ? -1d : 0.80, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND (PatientId IN (
                                            SELECT
                                                PatientId 
                                            FROM 
                                                ClinicalDiagnoses 
                                            WHERE 
                                                PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) <= DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND Active = 1 
                                                AND LOWER(Description) != 'none indicated' 
                                                AND LOWER(Description) != 'up to date' 
                                                AND (LongTerm OR DATE(EndDate) >= DATE(?date2) ))

                                            OR PatientId IN (
                                                SELECT
                                                    PatientId
                                                FROM 
                                                    ClinicalDiagnoses
                                              WHERE 
                                                PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) <= DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND Active = 1 
                                                AND (LOWER(Description) = 'none indicated' OR LOWER(Description) = 'up to date') 
                                                AND EntryDate >= (
                                                    SELECT 
                                                        IFNULL(MAX(EntryDate), '1900-01-01') # 'none indicated' or 'up to date' must be the most recent entry otherwise it doesnt count
                                                    FROM 
                                                        ClinicalDiagnoses AS ClinDiagTemp
                                                    WHERE 
                                                        DeletedUserId = 0
                                                        AND DATE(EntryDate) <= DATE(?date2)
                                                        AND PatientId = ClinicalDiagnoses.PatientId)))
                                        ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND (PatientId IN (
                                            SELECT
                                                PatientId 
                                            FROM 
                                                ClinicalDiagnoses 
                                            WHERE 
                                                PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) <= DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND Active = 1 
                                                AND LOWER(Description) != 'none indicated' 
                                                AND LOWER(Description) != 'up to date' 
                                                AND (LongTerm OR DATE(EndDate) >= DATE(?date2) ))

                                            OR PatientId IN (
                                                SELECT
                                                    PatientId
                                                FROM 
                                                    ClinicalDiagnoses
                                              WHERE 
                                                PatientId = Patients.PatientId 
                                                AND DATE(EntryDate) <= DATE(?date2) 
                                                AND DeletedUserId = 0 
                                                AND Active = 1 
                                                AND (LOWER(Description) = 'none indicated' OR LOWER(Description) = 'up to date') 
                                                AND EntryDate >= (
                                                    SELECT 
                                                        IFNULL(MAX(EntryDate), '1900-01-01') # 'none indicated' or 'up to date' must be the most recent entry otherwise it doesnt count
                                                    FROM 
                                                        ClinicalDiagnoses AS ClinDiagTemp
                                                    WHERE 
                                                        DeletedUserId = 0
                                                        AND DATE(EntryDate) <= DATE(?date2)
                                                        AND PatientId = ClinicalDiagnoses.PatientId)))
                                        ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Generate and Transmit eRx", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Rx_Orders_Prescription_Writer_Prescription_History, AchievementThreshold = !bGenerateCompliance ? -1d : 0.40, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Prescriptions
                    WHERE 
                      DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      AND PrescriptionId IN (SELECT PrescriptionId FROM PrescriptionDetails WHERE PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId AND ScheduleLevel = '')
                      ?strSubquery
                      AND 
                      ( 
                           PrescriptionId IN (
                                SELECT 
                                    PrescriptionId 
                                FROM 
                                    PrescriptionDetails 
                                WHERE 
                                    PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId 
                                    AND 
                                    (
                                        (
                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1) 
                                            OR FaxJobId != '' 
                                            OR Status IN('Success', 'Verified') # Success(fax), Verified(electronically) 
                                            OR PrescriptionId IN (SELECT RecordId FROM Faxes WHERE Faxes.RecordId = PrescriptionDetails.PrescriptionId AND `Table` = 'Prescriptions') 
                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND ActionType = ?nActionFax) 
                                        )
                                        AND PrescriptionId NOT IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND ActionType = ?nActionPrint) 
                                        AND Destination != 'Print' 
                                    )
                            )
                      )
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Prescriptions
                    WHERE 
                      DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                      AND PrescriptionId IN (SELECT PrescriptionId FROM PrescriptionDetails WHERE PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId AND ScheduleLevel = '')
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Prescriptions
                    WHERE 
                      DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      AND PrescriptionId IN (SELECT PrescriptionId FROM PrescriptionDetails WHERE PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId AND ScheduleLevel = '')
                      ?strSubquery
                      AND 
                      ( 
                           PrescriptionId IN (
                                SELECT 
                                    PrescriptionId 
                                FROM 
                                    PrescriptionDetails 
                                WHERE 
                                    PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId 
                                    AND 
                                    (
                                        (
                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1) 
                                            OR FaxJobId != '' 
                                            OR Status IN('Success', 'Verified') # Success(fax), Verified(electronically) 
                                            OR PrescriptionId IN (SELECT RecordId FROM Faxes WHERE Faxes.RecordId = PrescriptionDetails.PrescriptionId AND `Table` = 'Prescriptions') 
                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND ActionType = ?nActionFax) 
                                        )
                                        AND PrescriptionId NOT IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND ActionType = ?nActionPrint) 
                                        AND Destination != 'Print' 
                                    )
                            )
                      )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Prescriptions
                    WHERE 
                      DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                      AND PrescriptionId IN (SELECT PrescriptionId FROM PrescriptionDetails WHERE PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId AND ScheduleLevel = '')
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Active Medication List", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Medications, AchievementThreshold = !bGenerateCompliance ? -1d : 0.80, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM 
                        Patients
                    WHERE 
                        DeletedUserId = 0
                      ?strSubquery
                      AND (
                            PatientId IN(
                                SELECT 
                                    PatientId 
                                FROM 
                                    ClinicalMedications 
                                WHERE 
                                    PatientId = Patients.PatientId 
                                    AND Active = 1 
                                    AND DeletedUserId = 0 
                                )
                           )
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM 
                        Patients
                    WHERE 
                        DeletedUserId = 0
                      ?strSubquery
                      AND (
                            PatientId IN(
                                SELECT 
                                    PatientId 
                                FROM 
                                    ClinicalMedications 
                                WHERE 
                                    PatientId = Patients.PatientId 
                                    AND Active = 1 
                                    AND DeletedUserId = 0 
                                )
                           )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Active Medication Allergy List", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Allergies, AchievementThreshold = !bGenerateCompliance ? -1d : 0.80, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM
                        Patients
                    WHERE 
                        DeletedUserId = 0
                        ?strSubquery
                        AND (
                                PatientId IN(
                                    SELECT 
                                        PatientId 
                                    FROM 
                                        ClinicalAllergies 
                                    WHERE 
                                        PatientId = Patients.PatientId 
                                        AND Medication = 1 
                                        AND LOWER(Allergy) != 'no known drug allergies (nkda)' 
                                        AND LOWER(Allergy) != 'no non-medication allergies (nnma)' 
                                        AND LOWER(Allergy) != 'up to date' 
                                        AND DATE(EntryDate) <= DATE(?date2) 
                                        AND DeletedUserId = 0 
                                        AND Active = 1
                                )

                                OR PatientId IN(
                                    SELECT
                                        PatientId
                                    FROM 
                                        ClinicalAllergies
                                    WHERE 
                                        PatientId = Patients.PatientId 
                                        AND (LOWER(Allergy) = 'no known drug allergies (nkda)' OR LOWER(Allergy) = 'up to date') 
                                        AND DATE(EntryDate) <= DATE(?date2) 
                                        AND DeletedUserId = 0 
                                        AND Active = 1 
                                )
                            )
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM
                        Patients
                    WHERE 
                        DeletedUserId = 0
                        ?strSubquery
                        AND (
                                PatientId IN(
                                    SELECT 
                                        PatientId 
                                    FROM 
                                        ClinicalAllergies 
                                    WHERE 
                                        PatientId = Patients.PatientId 
                                        AND Medication = 1 
                                        AND LOWER(Allergy) != 'no known drug allergies (nkda)' 
                                        AND LOWER(Allergy) != 'no non-medication allergies (nnma)' 
                                        AND LOWER(Allergy) != 'up to date' 
                                        AND DATE(EntryDate) <= DATE(?date2) 
                                        AND DeletedUserId = 0 
                                        AND Active = 1
                                )

                                OR PatientId IN(
                                    SELECT
                                        PatientId
                                    FROM 
                                        ClinicalAllergies
                                    WHERE 
                                        PatientId = Patients.PatientId 
                                        AND (LOWER(Allergy) = 'no known drug allergies (nkda)' OR LOWER(Allergy) = 'up to date') 
                                        AND DATE(EntryDate) <= DATE(?date2) 
                                        AND DeletedUserId = 0 
                                        AND Active = 1 
                                )
                            )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Record Demographics", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Patient_Information, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE LENGTH(race) > 0 AND LENGTH(`language`) > 0 AND LENGTH(Ethnicity) > 0)
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE LENGTH(race) > 0 AND LENGTH(`language`) > 0 AND LENGTH(Ethnicity) > 0)
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Vitals, BMI, Growth Charts", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Vital_Signs, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 2
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0
                        AND height > 0 AND weight > 0 AND bpsystolic > 0 AND bpdiastolic > 0
                        AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 2
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 2
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0
                        AND height > 0 AND weight > 0 AND bpsystolic > 0 AND bpdiastolic > 0
                        AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 2
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Record Smoking Status", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Social_History, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 13
                      AND PatientId IN (SELECT PatientId FROM ClinicalSocialHistory WHERE DeletedUserId = 0 AND SmokingStatusId > 0)
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 13
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 13
                      AND PatientId IN (SELECT PatientId FROM ClinicalSocialHistory WHERE DeletedUserId = 0 AND SmokingStatusId > 0)
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 > 13
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Clinical Quality Measures", ItemId = (Items?)Items.Clinical_Quality_Measures, Enable = default(bool?), Attest = GetAttest(dataSetComplianceDashboard, Items.Clinical_Quality_Measures), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Clinical Decision Support", ItemId = (Items?)Items.Clinical_Decision_Support, Enable = default(bool?), Attest = GetAttest(dataSetComplianceDashboard, Items.Clinical_Decision_Support), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Electronic Copy of Patient Health Information", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Clinical_Summaries, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Health Information to Patient'
                      AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0)
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Health Information to Patient'
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Health Information to Patient'
                      AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0)
                    ", @"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Health Information to Patient'
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Clinical Summaries", ItemId = default(Items?), Enable = default(bool?), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Clinical_Summaries, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM PatientAppointments
                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                      AND DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND (
                                ApptId IN (SELECT PatientApptId FROM Tasks WHERE DeletedUserId = 0 AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0) AND category = 'Send Clinical Summary to Patient')
                              OR PatientId IN (SELECT PatientId FROM Tasks WHERE DeletedUserId = 0 AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0) AND category = 'Send Clinical Summary to Patient')
                           )", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM PatientAppointments
                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                      AND DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM PatientAppointments
                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                      AND DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND (
                                ApptId IN (SELECT PatientApptId FROM Tasks WHERE DeletedUserId = 0 AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0) AND category = 'Send Clinical Summary to Patient')
                              OR PatientId IN (SELECT PatientId FROM Tasks WHERE DeletedUserId = 0 AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0) AND category = 'Send Clinical Summary to Patient')
                           )", @"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM PatientAppointments
                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                      AND DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Electronic Exchange of Clinical Information", ItemId = (Items?)Items.Electronic_Exchange_of_Clinical_Information, Enable = default(bool?), Attest = GetAttest(dataSetComplianceDashboard, Items.Electronic_Exchange_of_Clinical_Information), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = false },
                new { Item = (++nMeasure).ToString(), Name = "Protect Electronic Health Information", ItemId = (Items?)Items.Protect_Electronic_Health_Information, Enable = default(bool?), Attest = GetAttest(dataSetComplianceDashboard, Items.Protect_Electronic_Health_Information), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = false },
                new { Item = (++nStage2).ToString(), Name = "Drug-Formulary Checks", ItemId = (Items?)Items.Drug_Formulary_Checks, Enable = GetEnable(dataSetComplianceDashboard, Items.Drug_Formulary_Checks), Attest = GetAttest(dataSetComplianceDashboard, Items.Drug_Formulary_Checks), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Incorporate Lab Test Results", ItemId = (Items?)Items.Incorporate_Lab_Test_Results, Enable = GetEnable(dataSetComplianceDashboard, Items.Incorporate_Lab_Test_Results), Attest = (object)null, Compulsory = true, Combination = Sections.Rx_Orders_Orders_Requisitions, AchievementThreshold = !bGenerateCompliance ? -1d : 0.40, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                      SUM(CountTemp) AS CountTemp
                    FROM
                      (
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM Orders
                            WHERE OrderID > 0
                              AND DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                              AND 
                                    (
                                        OrderId IN (SELECT OrderId FROM OrderServices WHERE ReceivedUserId != 0) OR 
                                        OrderId IN (SELECT Requisition FROM LabResults WHERE DeletedUserId = 0 AND Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId) AND
                                                    (LabResultId IN (SELECT LabResultsId FROM Hl7OrderLabResults) OR LabResultId IN (SELECT LabResultId FROM TestResults WHERE DeletedUserId = 0)))
                                    )
                               
                        )
                        UNION ALL
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM LabResults
                            WHERE DATE(Collected) BETWEEN DATE(?date1) AND DATE(?date2)
                                AND LabResultId NOT IN (SELECT LabResultId FROM LabResults WHERE Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId))
                                AND DeletedUserId = 0
                                AND ( LabResultId IN (SELECT LabResultsId FROM Hl7OrderLabResults) OR LabResultId IN (SELECT LabResultId FROM TestResults WHERE DeletedUserId = 0) )
                        )
                      ) AS Suma
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                      SUM(CountTemp) AS CountTemp
                    FROM
                      (
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM Orders
                            WHERE OrderID > 0
                              AND DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        )
                        UNION ALL
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM LabResults
                            WHERE DATE(Collected) BETWEEN DATE(?date1) AND DATE(?date2)
                              AND LabResultId NOT IN (SELECT LabResultId FROM LabResults WHERE Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId))
                              AND DeletedUserId = 0
                        )
                      ) AS Suma
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                      SUM(CountTemp) AS CountTemp
                    FROM
                      (
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM Orders
                            WHERE OrderID > 0
                              AND DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                              AND 
                                    (
                                        OrderId IN (SELECT OrderId FROM OrderServices WHERE ReceivedUserId != 0) OR 
                                        OrderId IN (SELECT Requisition FROM LabResults WHERE DeletedUserId = 0 AND Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId) AND
                                                    (LabResultId IN (SELECT LabResultsId FROM Hl7OrderLabResults) OR LabResultId IN (SELECT LabResultId FROM TestResults WHERE DeletedUserId = 0)))
                                    )
                               
                        )
                        UNION ALL
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM LabResults
                            WHERE DATE(Collected) BETWEEN DATE(?date1) AND DATE(?date2)
                                AND LabResultId NOT IN (SELECT LabResultId FROM LabResults WHERE Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId))
                                AND DeletedUserId = 0
                                AND ( LabResultId IN (SELECT LabResultsId FROM Hl7OrderLabResults) OR LabResultId IN (SELECT LabResultId FROM TestResults WHERE DeletedUserId = 0) )
                        )
                      ) AS Suma
                    ", @"
                    SELECT
                      SUM(CountTemp) AS CountTemp
                    FROM
                      (
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM Orders
                            WHERE OrderID > 0
                              AND DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        )
                        UNION ALL
                        (
                            SELECT
                                COUNT(*) AS CountTemp
                            FROM LabResults
                            WHERE DATE(Collected) BETWEEN DATE(?date1) AND DATE(?date2)
                              AND LabResultId NOT IN (SELECT LabResultId FROM LabResults WHERE Requisition IN (SELECT OrderId FROM Orders WHERE Orders.PatientId = LabResults.PatientId))
                              AND DeletedUserId = 0
                        )
                      ) AS Suma
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Patient Lists", ItemId = (Items?)Items.Patient_Lists, Enable = GetEnable(dataSetComplianceDashboard, Items.Patient_Lists), Attest = GetAttest(dataSetComplianceDashboard, Items.Patient_Lists), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = true },
                new { Item = (++nStage2) + "a", Name = "Clinical Reminders (65 years or older)", ItemId = (Items?)Items.Clinical_Reminder_65_years_or_older, Enable = GetEnable(dataSetComplianceDashboard, Items.Clinical_Reminder_65_years_or_older), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Patient_Information, AchievementThreshold = !bGenerateCompliance ? -1d : 0.20, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp
                                                  AND Patients.PatientId IN (SELECT PatientId FROM PatientClinicalReminders WHERE `Status` IN ('Completed') AND DeletedUserId = 0)", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge65Plus.ToDataSet()), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge65Plus.ToDataSet()), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp
                                                  AND Patients.PatientId IN (SELECT PatientId FROM PatientClinicalReminders WHERE `Status` IN ('Completed') AND DeletedUserId = 0)", @"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge65Plus.ToDataSet()), Stage2 = true },
                new { Item = nStage2 + "b", Name = "Clinical Reminders (5 years or younger)", ItemId = (Items?)Items.Clinical_Reminder_5_years_or_younger, Enable = GetEnable(dataSetComplianceDashboard, Items.Clinical_Reminder_5_years_or_younger), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Patient_Information, AchievementThreshold = !bGenerateCompliance ? -1d : 0.20, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp
                                                  AND Patients.PatientId IN (SELECT PatientId FROM PatientClinicalReminders WHERE `Status` IN ('Completed') AND DeletedUserId = 0)", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge5Under.ToDataSet()), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge5Under.ToDataSet()), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp
                                                  AND Patients.PatientId IN (SELECT PatientId FROM PatientClinicalReminders WHERE `Status` IN ('Completed') AND DeletedUserId = 0)", @"
                                                SELECT
                                                    COUNT(Patients.PatientId) AS CountPatientId
                                                FROM Patients 
                                                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)    
                                                    LEFT JOIN PatientPresentAddress ON(Patients.PatientID = PatientPresentAddress.PatientID)  
                                                WHERE Patients.DeletedUserID = 0 ?strSubqueryTemp", parameters, nProviderIds, nFacilityIds, dataSetSpecialAge5Under.ToDataSet()), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Timely Access", ItemId = (Items?)Items.Timely_Access, Enable = GetEnable(dataSetComplianceDashboard, Items.Timely_Access), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Patient_Information, AchievementThreshold = !bGenerateCompliance ? -1d : 0.10, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                        AND PatientId IN (
                            SELECT MyJaltaLioSyncHistory.PatientId
                            FROM MyJaltaLioSyncHistory
                                INNER JOIN (
                                    SELECT PatientId, MAX(ApptDate) AS ApptDate
                                    FROM PatientAppointments
                                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                                    GROUP BY PatientId
                                ) AS PatientLastAppointment ON (MyJaltaLioSyncHistory.PatientId = PatientLastAppointment.PatientId)
                            WHERE MyJaltaLioSyncHistory.TimeStamp BETWEEN PatientLastAppointment.ApptDate AND DATE_ADD(PatientLastAppointment.ApptDate, INTERVAL 4 DAY)
                        )
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                        AND PatientId IN (
                            SELECT MyJaltaLioSyncHistory.PatientId
                            FROM MyJaltaLioSyncHistory
                                INNER JOIN (
                                    SELECT PatientId, MAX(ApptDate) AS ApptDate
                                    FROM PatientAppointments
                                    WHERE DeletedUserId = 0 AND Cancelled = 0 AND CheckedIn = 1
                                    GROUP BY PatientId
                                ) AS PatientLastAppointment ON (MyJaltaLioSyncHistory.PatientId = PatientLastAppointment.PatientId)
                            WHERE MyJaltaLioSyncHistory.TimeStamp BETWEEN PatientLastAppointment.ApptDate AND DATE_ADD(PatientLastAppointment.ApptDate, INTERVAL 4 DAY)
                        )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Patient-Specific Education", ItemId = (Items?)Items.Patient_Specific_Education, Enable = GetEnable(dataSetComplianceDashboard, Items.Patient_Specific_Education), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Patient_Communications_Educational_Handouts, AchievementThreshold = !bGenerateCompliance ? -1d : 0.10, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND
                            (
                                PatientId IN (SELECT PatientId FROM PatientHandouts WHERE DeletedUserId = 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) OR
                                PatientId IN (SELECT PatientId FROM PatientPrintouts WHERE DocumentTemplateId = 0 AND TemplateType = 2000 AND DeletedUserId = 0 AND DATE(PrintDateTime) BETWEEN DATE(?date1) AND DATE(?date2))
                            )
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND
                            (
                                PatientId IN (SELECT PatientId FROM PatientHandouts WHERE DeletedUserId = 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) OR
                                PatientId IN (SELECT PatientId FROM PatientPrintouts WHERE DocumentTemplateId = 0 AND TemplateType = 2000 AND DeletedUserId = 0 AND DATE(PrintDateTime) BETWEEN DATE(?date1) AND DATE(?date2))
                            )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Medication Reconciliation", ItemId = (Items?)Items.Medication_Reconciliation, Enable = GetEnable(dataSetComplianceDashboard, Items.Medication_Reconciliation), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Medications, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1)
                                      AND PatientId IN (
                                                SELECT
                                                    UpToDate.PatientId
                                                FROM
                                                    ClinicalMedications AS UpToDate
                                                WHERE
                                                    UpToDate.PatientId = Patients.PatientId 
                                                    AND (LOWER(UpToDate.MedName) = 'up to date' || LOWER(UpToDate.MedName) = 'reconciliation')
                                                    AND DATE(UpToDate.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                                    AND UpToDate.DeletedUserId = 0 
                                      )
                                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1)
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1)
                                      AND PatientId IN (
                                                SELECT
                                                    UpToDate.PatientId
                                                FROM
                                                    ClinicalMedications AS UpToDate
                                                WHERE
                                                    UpToDate.PatientId = Patients.PatientId 
                                                    AND (LOWER(UpToDate.MedName) = 'up to date' || LOWER(UpToDate.MedName) = 'reconciliation')
                                                    AND DATE(UpToDate.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                                    AND UpToDate.DeletedUserId = 0 
                                      )
                                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1)
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Transition of Care Summary", ItemId = (Items?)Items.Transition_of_Care_Summary, Enable = GetEnable(dataSetComplianceDashboard, Items.Transition_of_Care_Summary), Attest = (object)null, Compulsory = true, Combination = Sections.Patients_Clinical_Information_Clinical_Summaries, AchievementThreshold = !bGenerateCompliance ? -1d : 0.50, NumeratorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Transition of Care Summary'
                      AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0)
                    ", parameters, nProviderIds, nFacilityIds), DenominatorCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Transition of Care Summary'
                    ", parameters, nProviderIds, nFacilityIds), Patients = !bGenerateCompliance ? new[] { new { PatientId = -1, PatientName = ""} } : GetPatients(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Transition of Care Summary'
                      AND `Status` = 1 AND (TO_DAYS(DATE(finished)) - TO_DAYS(DATE(deadline)) <= 0)
                    ", @"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId
                    FROM Tasks
                    WHERE DeletedUserId = 0
                      AND DATE(StartDate) BETWEEN DATE(?date1) AND DATE(?date2)
                      ?strSubquery
                      AND category = 'Send Transition of Care Summary'
                    ", parameters, nProviderIds, nFacilityIds), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Immunization Registries Data Submission", ItemId = (Items?)Items.Immunization_Registries_Data_Submission, Enable = GetEnable(dataSetComplianceDashboard, Items.Immunization_Registries_Data_Submission), Attest = GetAttest(dataSetComplianceDashboard, Items.Immunization_Registries_Data_Submission), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = true },
                new { Item = (++nStage2).ToString(), Name = "Syndromic Surveillance Data Submission", ItemId = (Items?)Items.Syndromic_Surveillance_Data_Submission, Enable = GetEnable(dataSetComplianceDashboard, Items.Syndromic_Surveillance_Data_Submission), Attest = GetAttest(dataSetComplianceDashboard, Items.Syndromic_Surveillance_Data_Submission), Compulsory = false, Combination = default(Sections), AchievementThreshold = -1d, NumeratorCount = -1, DenominatorCount = -1, Patients = (object)(new[] { new { PatientId = -1, PatientName = ""} }), Stage2 = true }
            };

            // ToDataSet is not shown here. It is assumed to turn each anonymous property into a
            // column of the returned table.
            return dataSetItems.ToDataSet();
        }

        /// <summary>
        /// Returns the patients for one saved patient list. The SELECT and FROM are widened for
        /// each rule field, and the WHERE is built from the rule rows. Only non-deleted patients
        /// are returned, one row per patient, ordered by creation date.
        /// </summary>
        public DataSet GetPatientListRuleForDate(bool bDateRange, System.DateTime dtStart, System.DateTime dtEnd, string strMainProvidersId, string strMainFacilitiesId, int nPatientListRuleId, string strRuleName, System.Data.DataTable dataTablePatientListRuleDetails)
        {
            // sql is replaced wholesale at the next step or by getPatientListSelectFromSQL, so
            // this empty value is never sent.
            string sql = "";
            // CreateDate must stay the first column, because the loop after the query reads column
            // 0 as the creation date. In MySQL, CONCAT returns NULL when either name part is NULL,
            // so such a patient gets a null PatientName rather than half a name. Rule builders
            // append further columns after Patients.DOB.
            string strSqlSelect = @"SELECT patients.CreateDate
                                          , CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName
                                          , Patients.DOB ";

            // Both joins are LEFT JOINs, so patients without a personal info or address row still
            // appear when no filter needs them. PatientPersonalInfo must stay joined under this
            // name because the provider and facility filters and the Sex rules refer to its
            // columns. Once a provider filter is added, a patient with no such row drops out,
            // since NULL IN (...) is not true.
            string strSqlFrom = @" FROM Patients 
                                         LEFT JOIN PatientPersonalInfo ON (Patients.PatientID = PatientPersonalInfo.PatientID) 
                                         LEFT JOIN PatientPresentAddress ON (Patients.PatientID = PatientPresentAddress.PatientID) ";

            // With no rule, the query is just the base columns and joins, and every filter is
            // added after WHERE below.
            sql = strSqlSelect + strSqlFrom;

            // A rule id of 0 or less means no rule. The list is then filtered only by provider,
            // facility, date and the deleted flag.
            if (nPatientListRuleId > 0)
            {
                // The untouched base fragments are passed in, and the returned string already
                // holds SELECT plus FROM, so it replaces sql rather than being appended to it.
                sql = this.getPatientListSelectFromSQL(strSqlSelect, strSqlFrom, dataTablePatientListRuleDetails);
            }

            // "WHERE 1 = 1" lets every later filter start with " AND ".
            sql += @" WHERE 1 = 1";

            // The literal "All Providers" disables the provider filter. Any other value is reduced
            // to its integer ids.
            if (strMainProvidersId != "All Providers")
            {
                // getIdList keeps only integer tokens, so text such as "5, 8" becomes "IN (5,8)".
                // This filter tests the patient's main provider on PatientPersonalInfo, not the
                // appointment provider that the dashboard measures use.
                sql += @" AND PatientPersonalInfo.MainProviderID IN (" + getIdList(strMainProvidersId) + ")  ";
            }

            // The literal "All Facilities" turns the facility filter off in the same way. The
            // comparison is exact and case-sensitive, so any other spelling is treated as an id
            // list.
            if (strMainFacilitiesId != "All Facilities")
            {
                // Example: "2,x,4" reaches the SQL as "IN (2,4)", because the non-integer token is
                // dropped.
                sql += @" AND PatientPersonalInfo.MainFacilityID IN (" + getIdList(strMainFacilitiesId) + ") ";
            }

            // The range is widened to whole days: start at 00:00:00 and end at 23:59:59.
            dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, 0, 0, 0);
            // Example: an end value of 14:30 on some day becomes 23:59:59 of that day. With the
            // one-minute widening below, the upper bound sent to MySQL is 00:00:59 of the next
            // day. Both values are built even when bDateRange is false, but then no clause uses
            // them.
            dtEnd = new DateTime(dtEnd.Year, dtEnd.Month, dtEnd.Day, 23, 59, 59);

            // Without bDateRange, patients of every creation date are listed, and ?dtStart and
            // ?dtEnd remain unused parameters.
            if (bDateRange)
            {
                // The extra minute after 23:59:59 also admits CreateDate values with fractional
                // seconds in the last second of the end day.
                sql += " AND patients.CreateDate BETWEEN ?dtStart AND DATE_ADD(?dtEnd, INTERVAL 1 MINUTE) ";
            }

            // This is the same test as above, so the rule WHERE group is only added for a real
            // rule id and is built from the same rule rows that widened SELECT and FROM.
            if (nPatientListRuleId > 0)
            {
                // The rule WHERE must come after the base filters. Its " AND ( ... ) " group is
                // joined to them by AND, so the rules' OR connectors cannot widen the provider,
                // facility or date filters.
                sql = this.getPatientListSQLForRuleDetails(sql, dataTablePatientListRuleDetails);
            }

            // GROUP BY collapses the duplicate rows produced by one-to-many LEFT JOINs. The
            // GROUP_CONCAT columns added for rules also rely on it.
            sql +=
                @" AND Patients.DeletedUserID = 0 GROUP BY Patients.PatientId ORDER BY Patients.CreateDate";

            // Line breaks and tabs from the verbatim SQL fragments are flattened to spaces.
            // Because each character becomes a space, tokens stay separated.
            sql = sql.Replace('\n', ' ');
            // Any carriage return left from a CR LF line ending would otherwise sit beside the
            // replaced line feed. Each one becomes one more space, which MySQL ignores between
            // tokens.
            sql = sql.Replace('\r', ' ');
            sql = sql.Replace('\t', ' ');

            // Only the two date bounds are sent as parameters. Every rule value is already written
            // into the SQL text, either escaped through sqlEscape, reduced to numbers by intParse,
            // doubleParse or getIdList, or checked by IsNumeric.
            var parameters = new Dictionary<string, object>() {
                    { "?dtStart", dtStart },
                    { "?dtEnd", dtEnd }
                };

            // The loop below reads Tables[0] of this result directly.
            DataSet dataSetPatientList = Client.GetDataSet(sql, parameters);

            // Runs once per returned patient, in CreateDate order.
            for (int i = 0; i < dataSetPatientList.Tables[0].Rows.Count; i++)
            {
                // Column 0 is CreateDate. An empty value is shown as "Unassigned". The assignment
                // fails if the column's type does not accept a string, and that failure is
                // ignored, leaving the value unchanged.
                if (dataSetPatientList.Tables[0].Rows[i][0].ToString().Length == 0)
                {
                    try
                    {
                        dataSetPatientList.Tables[0].Rows[i][0] = "Unassigned";
                    }
                    catch
                    {
                    }
                }
            }

            // The same DataSet is returned, with any blank first-column values now reading
            // "Unassigned" where the column accepted the text.
            return dataSetPatientList;
        }

        /// <summary>
        /// True when a row already exists for this item under exactly this provider and facility
        /// string pair.
        /// </summary>
        public bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The match is on all three columns, with the id strings compared exactly, so an item
            // saved under "1,2" is not found under "2,1" or "1, 2".
            string sql = "SELECT item FROM ComplianceDashboard WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "?Item", nItem },
                    { "?Providers", strProvidersIds },
                    { "?ServiceFacilities", strServiceFacilitiesIds }
                };

            // Any returned row counts as present. The column value itself is never read, and two
            // stored rows for the triple still give true.
            return Client.GetDataRow(sql, parameters) != null;
        }

        /// <summary>
        /// Inserts one flag row. Callers should use Update, which checks for an existing row first,
        /// so a pair does not gain a second row that GetAttest and GetEnable would not read.
        /// </summary>
        public int Insert(int nItem, bool bAttest, bool bEnable, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Item is stored as the plain int that GetAttest and GetEnable compare against
            // (int)Items values, so the number passed here must be an Items value for the flags to
            // be read back.
            string sql = "INSERT INTO ComplianceDashboard (Item, Attest, Enable, Providers, ServiceFacilities) VALUES (?Item, ?Attest, ?Enable, ?Providers, ?ServiceFacilities);";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "?Item", nItem },
                    { "?Attest", bAttest },
                    { "?Enable", bEnable },
                    { "?Providers", strProvidersIds },
                    { "?ServiceFacilities", strServiceFacilitiesIds }
                };

            // The result of Client.Execute is passed straight back to the caller.
            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Saves the flags: it updates the existing row for this item, provider and facility
        /// combination, or inserts one if there is none.
        /// </summary>
        public void Update(int nItem, bool bAttest, bool bEnable, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // ExistsItem runs first with the same three values, so the branch chosen matches the
            // exact strings that the write then uses.
            if (this.ExistsItem(nItem, strProvidersIds, strServiceFacilitiesIds))
            {
                // The WHERE uses the same three-column match as ExistsItem, so it changes exactly
                // the rows that made the check true. If several rows share the triple, all of them
                // get the new flags.
                string sql = "UPDATE ComplianceDashboard SET Attest = ?Attest, Enable = ?Enable WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
                Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "?Attest", bAttest },
                    { "?Enable", bEnable },
                    { "?Item", nItem },
                    { "?Providers", strProvidersIds },
                    { "?ServiceFacilities", strServiceFacilitiesIds }
                };
                // The result of Execute is ignored; Update reports nothing back to its caller.
                Client.Execute(sql, parameters);
            }
            else
            {
                // Insert is reached through Client.ComplianceDashboard, the same accessor
                // GetCoreObjectivesRows uses for Get, and it receives the arguments unchanged.
                Client.ComplianceDashboard.Insert(nItem, bAttest, bEnable, strProvidersIds, strServiceFacilitiesIds);
            }
        }

        /// <summary>
        /// Substitutes the appointment filter into a measure query and returns its single integer
        /// result. strMeasure is not used in the shown code.
        /// </summary>
        private int GetQueryValue(string query, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds, DataSet dataSetReminderDetail = null, string strMeasure = "")
        {
            // Empty means no filter: the replacements further down drop the whole provider or
            // facility clause while these stay empty.
            string strProviders = "";
            string strFacilities = "";

            // A null list and an empty list behave the same, so callers can pass either to mean
            // every provider.
            if (null != nProviderIds && nProviderIds.Count > 0)
            {
                // Example: ids 3 and 8 give "3,8", which is later placed in "Providers.ProviderId
                // IN (3,8)". The ints are formatted by the code, so only digits, minus signs and
                // commas reach the SQL.
                strProviders = String.Join(",", nProviderIds);
            }

            if (null != nFacilityIds && nFacilityIds.Count > 0)
            {
                strFacilities = String.Join(",", nFacilityIds);
            }

            // Limits each measure to patients with a checked-in, non-cancelled, non-deleted
            // appointment between ?date1 and ?date2. ?Provider and ?Facility are replaced below
            // with "X IN (...) AND " or removed. With an empty or null id list there is no
            // provider or facility filter at all, not an empty match.
            string strSubquery = "AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // The leading space in " ?Provider" is part of the token. Each replacement supplies
            // its own trailing " AND ", so the WHERE clause stays valid whether zero, one or both
            // filters are present.
            strSubquery = strSubquery.Replace(" ?Provider", strProviders != "" ? String.Format(" Providers.ProviderId IN ({0}) AND ", strProviders) : "");
            // Example with providers "3,8" and facility "2": "WHERE ?Provider ?Facility DATE("
            // becomes "WHERE Providers.ProviderId IN (3,8) AND
            // ServiceFacilities.servicefacilityid IN (2) AND  DATE(". With neither list it becomes
            // "WHERE DATE(". The facility is matched through ServiceFacilities.Name, so an
            // appointment whose Facility text matches no name never passes a facility filter.
            strSubquery = strSubquery.Replace(" ?Facility", strFacilities != "" ? String.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilities) : "");

            // The unqualified form stays in strSubquery for ?strSubquery, and this copy gets the
            // qualified column for queries that use ?strSubqueryTemp.
            string strSubqueryTemp = strSubquery;
            // "AND PatientID" is exactly 13 characters. Removing them and prefixing " AND
            // Patients.PatientID" qualifies the column. Queries that join PatientPersonalInfo and
            // PatientPresentAddress need this, because PatientID alone would be ambiguous there.
            if (strSubqueryTemp.StartsWith("AND PatientID"))
            {
                // Example: "AND PatientID IN (SELECT ..." loses its first 13 characters, leaving "
                // IN (SELECT ...". The next step turns that into " AND Patients.PatientID IN
                // (SELECT ...".
                strSubqueryTemp = strSubqueryTemp.Remove(0, 13);
                strSubqueryTemp = " AND Patients.PatientID" + strSubqueryTemp;
            }
            // " ?strSubqueryTemp" must be replaced before " ?strSubquery". The shorter token is a
            // prefix of the longer one, so the reverse order would leave a stray "Temp" in the
            // SQL.
            query = query.Replace(" ?strSubqueryTemp", strSubqueryTemp);

            // The token's leading space is consumed and the filter starts with "AND", so the
            // filter lands right after the whitespace that preceded the token. A query with
            // neither token, such as the lab test results measure, gets no appointment, provider
            // or facility filter at all.
            query = query.Replace(" ?strSubquery", strSubquery);
            // Only the clinical reminder measures pass a rule DataSet. It appends their age rule
            // as an extra AND group after the appointment filter.
            if (null != dataSetReminderDetail)
            {
                // Example for the 65-plus rule: getPatientListSQL appends " AND (  (
                // YEAR(FROM_DAYS(DATEDIFF(CURRENT_DATE, Patients.DOB)))>=65) ) " to the end of the
                // query, after the appointment filter and any numerator subquery. The rule is
                // added after the tokens are replaced, so its text is never scanned for tokens.
                query = this.getPatientListSQL(query, dataSetReminderDetail);
            }

            // The query must return a single scalar count. A query with no matching rows still
            // yields COUNT = 0 rather than no row.
            return this.Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Lists the patients who are eligible for a measure but have not met it. It rewrites the
        /// numerator and denominator COUNT queries into PatientId selects, runs them, and returns
        /// the denominator patients who are not in the numerator. The result always starts with a
        /// placeholder row { PatientId = -1, PatientName = "" }. That keeps its shape the same as
        /// the rows GetCoreObjectivesRows builds when compliance is not generated, so readers have
        /// to skip PatientId -1.
        /// </summary>
        private object GetPatients(string numeratorQuery, string denominatorQuery, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds, DataSet dataSetReminderDetail = null)
        {
            // Built exactly as in GetQueryValue. Both methods must format the lists the same way
            // for the patient list to cover the same patients as the counts.
            string strProviders = "";
            string strFacilities = "";

            if (null != nProviderIds && nProviderIds.Count > 0)
            {
                strProviders = String.Join(",", nProviderIds);
            }

            if (null != nFacilityIds && nFacilityIds.Count > 0)
            {
                strFacilities = String.Join(",", nFacilityIds);
            }

            // This appointment filter is a second copy of the one in GetQueryValue. The two must
            // stay identical, or the listed patients will not be the ones behind the numerator and
            // denominator counts.
            string strSubquery = "AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            strSubquery = strSubquery.Replace(" ?Provider", strProviders != "" ? String.Format(" Providers.ProviderId IN ({0}) AND ", strProviders) : "");
            strSubquery = strSubquery.Replace(" ?Facility", strFacilities != "" ? String.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilities) : "");

            string strSubqueryTemp = strSubquery;
            if (strSubqueryTemp.StartsWith("AND PatientID"))
            {
                strSubqueryTemp = strSubqueryTemp.Remove(0, 13);
                strSubqueryTemp = " AND Patients.PatientID" + strSubqueryTemp;
            }

            // Same ordering rule as in GetQueryValue: the longer ?strSubqueryTemp token goes first
            // so ?strSubquery does not consume its prefix.
            numeratorQuery = numeratorQuery.Replace(" ?strSubqueryTemp", strSubqueryTemp);
            numeratorQuery = numeratorQuery.Replace(" ?strSubquery", strSubquery);
            // These act only on ?Provider or ?Facility tokens written directly into a measure's
            // own text; the tokens inside the appointment filter were already replaced above.
            numeratorQuery = numeratorQuery.Replace(" ?Provider", strProviders != "" ? String.Format(" Providers.ProviderId IN ({0}) AND ", strProviders) : "");
            numeratorQuery = numeratorQuery.Replace(" ?Facility", strFacilities != "" ? String.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilities) : "");

            denominatorQuery = denominatorQuery.Replace(" ?strSubqueryTemp", strSubqueryTemp);
            denominatorQuery = denominatorQuery.Replace(" ?strSubquery", strSubquery);
            denominatorQuery = denominatorQuery.Replace(" ?Provider", strProviders != "" ? String.Format(" Providers.ProviderId IN ({0}) AND ", strProviders) : "");
            denominatorQuery = denominatorQuery.Replace(" ?Facility", strFacilities != "" ? String.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilities) : "");

            if (null != dataSetReminderDetail)
            {
                // The same age rule is added to both sides, so the numerator and the denominator
                // cover the same age group, and the difference lists only patients of that group.
                numeratorQuery = this.getPatientListSQL(numeratorQuery, dataSetReminderDetail);
                denominatorQuery = this.getPatientListSQL(denominatorQuery, dataSetReminderDetail);
            }

            // These text swaps turn every COUNT form used by the measure queries into a PatientId
            // column. They must match the query text character for character; if a measure's
            // SELECT is reworded, its patient list silently stops working while its counts still
            // run.
            numeratorQuery = numeratorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // Example: "SELECT COUNT(*) AS CountTemp FROM Patients WHERE DeletedUserId = 0 ..."
            // becomes "SELECT PatientId FROM Patients WHERE DeletedUserId = 0 ...", which returns
            // one row per counted patient.
            denominatorQuery = denominatorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");

            // Used by the lab-results measure. Its inner UNION ALL selects have already had
            // COUNT(*) swapped for PatientId, so the outer SUM becomes a distinct patient list.
            numeratorQuery = numeratorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            denominatorQuery = denominatorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");

            // "COUNT(DISTINCT Patients.PatientId)" does not contain "COUNT(Patients.PatientId)",
            // so this swap cannot damage the DISTINCT form handled further down.
            numeratorQuery = numeratorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // The reminder queries join PatientPersonalInfo and PatientPresentAddress, so the
            // column stays qualified as Patients.PatientId; a bare PatientId would be ambiguous
            // there.
            denominatorQuery = denominatorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            // The Tasks and appointment queries counted distinct patients. The plain PatientId
            // that replaces the count can repeat once per task or appointment, which does no harm
            // because the ids are only used in IN lists.
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");

            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // One of the two branches below fills this with the final name query.
            string query = "";
            // IndexOf > 0 is enough, because the marker can never sit at position 0 after the
            // leading "SELECT". This branch pairs rows by patient and order id. A patient is
            // listed if any of their orders has no numerator match, not only when the patient is
            // absent from the numerator.
            if ((numeratorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0) && (denominatorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0))
            {
                // Both sides select patient and order id pairs, so the anti-join below can match
                // them order by order.
                numeratorQuery = numeratorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                denominatorQuery = denominatorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");

                // The LEFT JOIN with "ReceivedOrders.OrderId IS NULL" is an anti-join. It keeps
                // the denominator orders that have no matching numerator order.
                query = @"SELECT DISTINCT
	                                Patients.PatientId,
	                                LastName,
	                                FirstName
                                FROM Patients
                                INNER JOIN  (" + denominatorQuery + ") AllOrders ON Patients.PatientId = AllOrders.PatientId" + @"
                                LEFT JOIN(" + numeratorQuery + @") ReceivedOrders ON AllOrders.PatientId = ReceivedOrders.PatientId AND AllOrders.OrderId = ReceivedOrders.OrderId
                                WHERE ReceivedOrders.OrderId IS NULL
                                ORDER BY LastName, FirstName
                                ";
            }
            else
            {
                // patients collects the denominator ids and hasOrders the numerator ids, each as
                // comma-separated text for the IN clauses below.
                string patients = "";
                string hasOrders = "";

                // Column 0 of each row is read as the patient id. The rewritten denominator query
                // must therefore put PatientId first.
                DataTable orderSet = Client.GetDataTable(denominatorQuery, parameters);
                // A null table and an empty one both leave patients empty.
                if (orderSet != null && orderSet.Rows.Count > 0)
                {
                    foreach (DataRow dr in orderSet.Rows)
                    {
                        // Column 0 is converted with Convert.ToInt32, which throws on a DBNull
                        // value, so a denominator row with a null first column stops the whole
                        // dashboard build.
                        int nOrderId = Convert.ToInt32(dr[0]);

                        if (patients != "")
                        {
                            patients += ", ";
                        }

                        // The ids come from Convert.ToInt32, so the text list holds only integers
                        // and ", " separators before it is spliced into SQL.
                        patients += nOrderId.ToString();
                    }
                }

                // The numerator gives the patients who already meet the measure. Reusing orderSet
                // drops the denominator table, whose ids are already held in patients.
                orderSet = Client.GetDataTable(numeratorQuery, parameters);
                if (orderSet != null && orderSet.Rows.Count > 0)
                {
                    foreach (DataRow dr in orderSet.Rows)
                    {
                        int nOrderId = Convert.ToInt32(dr[0]);

                        if (hasOrders != "")
                        {
                            hasOrders += ", ";
                        }

                        hasOrders += nOrderId.ToString();
                    }
                }

                // "0" keeps "IN ()" from being invalid SQL when a list is empty. No real patient
                // is assumed to have id 0. An empty denominator then returns no rows, and an empty
                // numerator excludes nobody.
                if (patients == "") patients = "0";

                if (hasOrders == "") hasOrders = "0";

                // Example: denominator ids 4, 7, 9 and numerator ids 7 give "IN (4, 7, 9) AND NOT
                // IN (7)", so patients 4 and 9 are listed.
                query = @"SELECT
                                PatientId,
                                LastName,
                                FirstName
                            FROM Patients
                            WHERE PatientId IN (" + patients + @") AND
                                  PatientId NOT IN (" + hasOrders + @")
                            ORDER BY LastName, FirstName
                            ";
            }

            // In the IN-list branch the query has no placeholders, because every id is already
            // literal text. In the order branch the embedded measure queries may still use the
            // date parameters.
            DataTable patientsCanReceiveResultSet = Client.GetDataTable(query, parameters);

            // The placeholder is always element 0. Real patients are appended after it, in the
            // query's last name, first name order.
            var patientsColl = new[] { new { PatientId = -1, PatientName = ""} };

            if (patientsCanReceiveResultSet != null && patientsCanReceiveResultSet.Rows.Count > 0)
            {
                foreach (DataRow dr in patientsCanReceiveResultSet.Rows)
                {
                    // Columns are read by name, so both final queries must return PatientId,
                    // LastName and FirstName.
                    int nPatientId = Convert.ToInt32(dr["PatientId"]);
                    string lastName = Convert.ToString(dr["LastName"]);
                    // Convert.ToString turns a DBNull name part into "", which the comma rule
                    // below then treats as missing.
                    string firstName = Convert.ToString(dr["FirstName"]);

                    // Ids of 0 or less are skipped, so the placeholder -1 row stays the only
                    // non-patient entry.
                    if (nPatientId > 0)
                    {
                        // Example: last name "A" and first name "B" give "A, B". An empty last
                        // name gives just "B", and an empty first name gives just "A".
                        string patientName = lastName;
                        // The name is "Last, First". The comma is added only when both parts are
                        // non-empty, so a missing part never leaves a dangling ", ".
                        if (patientName != string.Empty && firstName != string.Empty)
                            patientName += ", ";
                        patientName += firstName;

                        // Each add rebuilds the array through a List. This keeps the anonymous
                        // element type the same as the initial placeholder array.
                        var patientsCollTemp = patientsColl.ToList();
                        patientsCollTemp.Add(new { PatientId = nPatientId, PatientName = patientName });
                        patientsColl = patientsCollTemp.ToArray();
                    }
                }
            }

            // The return type is object because the anonymous array type cannot be named. In
            // GetCoreObjectivesRows, the conditional between the placeholder array and this object
            // is therefore typed object, matching the (object) cast used for attestation-only
            // rows.
            return patientsColl;
        }

        /// <summary>
        /// Looks up the stored attestation flag for one item in the rows returned by Get. If the
        /// item has no row, or the DataSet is null or has no tables, it returns false rather than
        /// null. The return type is object so it fits the Attest property, which other rows set to
        /// null.
        /// </summary>
        private object GetAttest(DataSet dataSetItems, Items item)
        {
            // A null DataSet or one with no tables falls through to false, so a failed or empty
            // Get still yields unchecked flags.
            if (null != dataSetItems && dataSetItems.Tables.Count > 0)
            {
                // Rows are scanned in the order Get returned them, and the first matching Item
                // wins. Get has no ORDER BY, so when two rows are stored for one item, this code
                // does not fix which one is read.
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    // The stored Item is converted to int and compared with the enum's numeric
                    // value, so Items values must equal the numbers saved through Insert and
                    // Update.
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // Convert.ToBoolean gives true for any non-zero number and false for 0. A
                        // DBNull Attest value throws InvalidCastException.
                        return Convert.ToBoolean(dr["Attest"]);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same lookup pattern as GetAttest, but reads the Exclusion column. A missing item gives
        /// false.
        /// </summary>
        private object GetExclusion(DataSet dataSetItems, Items item)
        {
            if (null != dataSetItems && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // A DataSet without an Exclusion column makes the DataRow indexer throw
                        // ArgumentException instead of returning false.
                        return Convert.ToBoolean(dr["Exclusion"]);
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Returns false, never null, when the item has no stored row. Null Enable values in
        /// GetCoreObjectivesRows therefore come only from the default(bool?) set there.
        /// </summary>
        private bool? GetEnable(DataSet dataSetItems, Items item)
        {
            if (null != dataSetItems && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // The bool from Convert.ToBoolean converts implicitly to bool?, so a
                        // stored row always yields true or false, never null.
                        return Convert.ToBoolean(dr["Enable"]);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads a value from the parameter dictionary and converts it with Convert.ChangeType. A
        /// missing key, a null dictionary or a null value gives default(T). A value that cannot be
        /// converted throws.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            if (null != parameters && parameters.ContainsKey(key) && parameters[key] != null)
            {
                // Example: "?date1" holds a DateTime, so GetValue<DateTime> returns it and
                // GetValue<string> returns its text form. T cannot be a nullable type, because
                // Convert.ChangeType does not convert to Nullable<T> and throws.
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// Escapes a value for a single-quoted MySQL literal. Null becomes an empty string, so
        /// callers can concatenate without a null check.
        /// </summary>
        private string sqlEscape(string strValue)
        {
            // EscapeString backslash-escapes quote and backslash characters but leaves % and _
            // alone, so inside the LIKE '%...%' patterns built here those characters still act as
            // wildcards. The caller must still wrap the result in single quotes.
            return null == strValue ? "" : MySqlHelper.EscapeString(strValue);
        }

        /// <summary>
        /// Keeps only the comma-separated tokens that parse as integers, after trimming. Example:
        /// "3, x,12" gives "3,12". Null or input with no valid tokens gives "".
        /// </summary>
        private string getIdList(string strIds)
        {
            List<string> ids = new List<string>();
            // Null input is treated as "", which splits into one empty token that fails to parse.
            foreach (string strId in (strIds ?? "").Split(','))
            {
                int nId;
                // Each token is trimmed first, and int.TryParse accepts a sign, so "-3" and "+4"
                // are kept while "4.0" and "x" are dropped.
                if (int.TryParse(strId.Trim(), out nId))
                {
                    // The parsed value is written back in normal form, so "007" becomes "7".
                    ids.Add(nId.ToString());
                }
            }
            // Example: " 5 , 0 " gives "5,0". Zero is kept, because any integer passes.
            return String.Join(",", ids);
        }

        /// <summary>
        /// Appends reminder rules to a measure query as one parenthesised group. The first row is
        /// prefixed with " AND ( " and the group is closed by " ) " at the end. A row's _nAndOr
        /// decides the connector placed before the next row, so the last row's value is not used.
        /// The rows read here use the underscore-prefixed column names of the anonymous rule
        /// arrays, not the patientlistruledetail column names.
        /// </summary>
        private string getPatientListSQL(string strSQL, DataSet dataSet)
        {
            // strRules collects every rule's SQL, and nothing is added to strSQL until the loop
            // has finished.
            string strRules = "";
            // The first row uses this opener. After that row, the connector switch overwrites it,
            // so only the first row can carry the group's opening parenthesis that the final " ) "
            // closes.
            string strAndOr = " AND ( ";
            string strOpen = "";
            string strClose = "";
            string strOpField = "=";
            // dataSet must hold at least one table. Rows are read in table order, which decides
            // where each connector and parenthesis falls.
            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                // Parentheses are reset per row, so a count set on one row never carries over to
                // the next.
                strOpen = "";
                strClose = "";

                // Every column named here must exist in the row, or the DataRow indexer throws.
                // The anonymous rule arrays therefore carry all 13 properties, even where a value
                // is 0 or empty.
                int nRuleId = Convert.ToInt32(dr["_nRuleId"]);
                int nOpenParen = Convert.ToInt32(dr["_nOpenParen"]);
                int nSearchField = Convert.ToInt32(dr["_nSearchField"]);
                int nCompareType = Convert.ToInt32(dr["_nCompareType"]);
                // The underscore names map onto the rule details layout. _strRangeField1String2 is
                // read as the second compare string, and _strRangeField2String and
                // _strRangeField2String2 as the two number strings, which only the height rule
                // uses here.
                string strCompareString = Convert.ToString(dr["_strRangeField1String"]);
                string strCompareString2 = Convert.ToString(dr["_strRangeField1String2"]);
                string strCompareNumber = Convert.ToString(dr["_strRangeField2String"]);
                string strCompareNumber2 = Convert.ToString(dr["_strRangeField2String2"]);
                int nCloseParen = Convert.ToInt32(dr["_nCloseParen"]);
                int nAndOr = Convert.ToInt32(dr["_nAndOr"]);
                int nSearchOrder = Convert.ToInt32(dr["_nSearchOrder"]);
                int nSearchNameId = Convert.ToInt32(dr["_nSearchNameId"]);
                int nDiagCodeIcdVersion = Convert.ToInt32(dr["_nDiagCodeIcdVersion"]);

                // Values 1 to 3 add that many parentheses. Any other value adds none. Open and
                // close counts across all rows must balance, or the SQL will not parse.
                switch (nOpenParen)
                {
                    case 1:
                        strOpen = "(";
                        break;
                    case 2:
                        strOpen = "((";
                        break;
                    case 3:
                        strOpen = "(((";
                        break;
                }

                switch (nCloseParen)
                {
                    case 1:
                        strClose = ")";
                        break;
                    case 2:
                        strClose = "))";
                        break;
                    case 3:
                        strClose = ")))";
                        break;
                }

                switch (nSearchField)
                {
                    case 1:
                        // "yrs" is removed before parsing. Text that does not parse becomes 0
                        // through intParse. Example: "65 yrs" gives 65.
                        int nValue1 = intParse(strCompareString.Replace("yrs", "").Trim());
                        int nValue2 = intParse(strCompareString2.Replace("yrs", "").Trim());
                        // Compare types 0 to 4 choose a single operator. The switch maps 0 to "=",
                        // 1 to ">", 2 to "<", 3 to ">=" and 4 to "<=", and any other type below 5
                        // keeps the "=" set just before it.
                        if (nCompareType < 5)
                        {
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = ">";
                                    break;
                                case 2:
                                    strOpField = "<";
                                    break;
                                case 3:
                                    strOpField = ">=";
                                    break;
                                case 4:
                                    strOpField = "<=";
                                    break;
                            }

                            // YEAR(FROM_DAYS(days since DOB)) is this query's whole-years age. The
                            // 65-plus rule (compare type 3) becomes "age >= 65", and the
                            // 5-and-under rule (compare type 4) becomes "age <= 5".
                            strRules += strAndOr + strOpen + " ( YEAR(FROM_DAYS(DATEDIFF(CURRENT_DATE, Patients.DOB)))" + strOpField + nValue1.ToString() + ")" + strClose;
                        }
                        else
                        {
                            strRules += strAndOr + strOpen + " ( YEAR(FROM_DAYS(DATEDIFF(CURRENT_DATE, Patients.DOB)))" + strOpField + nValue1.ToString() + ")" + strClose;
                        }
                        break;
                    case 2:
                        // Race compare type 1 gives "<>", and type 0 or any other gives "=". This
                        // builder reads the single Race column on PatientPersonalInfo, so the
                        // query it extends must join that table, as the reminder queries do.
                        strOpField = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = "=";
                                break;
                            case 1:
                                strOpField = "<>";
                                break;
                        }

                        // Example: value "X" with type 1 gives " (PatientPersonalInfo.Race <>
                        // 'X')". The value is escaped before it is placed between the quotes.
                        strRules += strAndOr + strOpen + @" (PatientPersonalInfo.Race " + strOpField + " '" + sqlEscape(strCompareString) + "')" + strClose;
                        break;
                    case 3:
                        // Sex accepts only "=" (type 0 or any other) and "<>" (type 1).
                        strOpField = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = "=";
                                break;
                            case 1:
                                strOpField = "<>";
                                break;
                        }
                        // Any value other than "Male" is compared as 'F'.
                        string strValue = "F";
                        if (strCompareString == "Female")
                        {
                            strValue = "F";
                        }
                        if (strCompareString == "Male")
                        {
                            strValue = "M";
                        }
                        // Example: "Male" with compare type 1 gives " (PatientPersonalInfo.Sex <>
                        // 'M')".
                        strRules += strAndOr + strOpen + @" (PatientPersonalInfo.Sex " + strOpField + " '" + strValue + "')" + strClose;
                        break;
                    case 4:
                        // Occupation uses LIKE for type 0 or any other type, and NOT LIKE for type
                        // 1. The value is wrapped in % on both sides, so it matches anywhere in
                        // the text.
                        strOpField = " LIKE ";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = " LIKE ";
                                break;
                            case 1:
                                strOpField = " NOT LIKE ";
                                break;
                        }
                        // Example: "nurse" with type 0 keeps patients who have an employer address
                        // row whose Occupation contains "nurse". With NOT LIKE, the patient must
                        // have a row whose Occupation lacks the text, so a patient with no
                        // employer row matches neither form.
                        strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT PatientEmployerAddress.PatientId FROM PatientEmployerAddress WHERE PatientEmployerAddress.PatientId=Patients.PatientID AND PatientEmployerAddress.Occupation " + strOpField + " '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                        break;
                    case 5:
                        // "lbs" is removed and the rest parsed as a whole number. Fractional
                        // weights parse to 0.
                        int nWeightValue1 = intParse(strCompareString.Replace("lbs", "").Trim());
                        int nWeightValue2 = intParse(strCompareString2.Replace("lbs", "").Trim());
                        // Compare types 0 to 4 compare the weight against one value. Type 5 or
                        // above uses the second value as the inclusive BETWEEN upper bound.
                        if (nCompareType < 5)
                        {
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = ">";
                                    break;
                                case 2:
                                    strOpField = "<";
                                    break;
                                case 3:
                                    strOpField = ">=";
                                    break;
                                case 4:
                                    strOpField = "<=";
                                    break;
                            }

                            // Each vital-sign rule checks only the patient's newest non-deleted
                            // vital signs row, picked by the highest CVitalSignId. Older readings
                            // never match.
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight " + strOpField + nWeightValue1.ToString() + "))" + strClose;
                        }
                        else
                        {
                            // Example: "150 lbs" and "200 lbs" with compare type 5 give
                            // "ClinicalVitalSigns.Weight BETWEEN 150 AND 200", tested on the
                            // newest vital signs row.
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight BETWEEN " + nWeightValue1.ToString() + " AND " + nWeightValue2.ToString() + "))" + strClose;
                        }
                        break;
                    case 6:
                        // Height is converted to total inches as feet * 12 + inches. Example: 5 ft
                        // and 10 in gives 70.
                        int nFt = intParse(strCompareString.Replace("'", "").Trim());
                        // Inches lose a doubled single quote (''), not a double quote; the second
                        // bound below also strips the double-quote character. Example: "10''"
                        // gives 10.
                        int nIn = intParse(strCompareNumber.Replace("''", "").Trim());
                        int nFt2 = intParse(strCompareString2.Replace("'", "").Replace("\"", "").Trim());
                        int nIn2 = intParse(strCompareNumber2.Replace("''", "").Replace("\"", "").Trim());
                        int nIn_Val1 = nFt * 12 + nIn;
                        // Example: a second bound of "6'" and "2\"" gives 6 * 12 + 2 = 74 inches.
                        int nIn_Val2 = nFt2 * 12 + nIn2;

                        if (nCompareType < 5)
                        {
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = ">";
                                    break;
                                case 2:
                                    strOpField = "<";
                                    break;
                                case 3:
                                    strOpField = ">=";
                                    break;
                                case 4:
                                    strOpField = "<=";
                                    break;
                            }

                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height " + strOpField + nIn_Val1.ToString() + "))" + strClose;
                        }
                        else
                        {
                            // Example: bounds of 60 and 74 inches with compare type 5 give
                            // "ClinicalVitalSigns.Height BETWEEN 60 AND 74", so the total in
                            // inches is compared with the stored Height.
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height BETWEEN " + nIn_Val1.ToString() + " AND " + nIn_Val2.ToString() + "))" + strClose;
                        }
                        break;
                    case 7:
                        double nPercent1 = Convert.ToDouble(strCompareString.Replace("%", "").Trim());
                        double nPercent2 = Convert.ToDouble(strCompareString2.Replace("%", "").Trim());

                        if (nCompareType < 5)
                        {
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = ">";
                                    break;
                                case 2:
                                    strOpField = "<";
                                    break;
                                case 3:
                                    strOpField = ">=";
                                    break;
                                case 4:
                                    strOpField = "<=";
                                    break;
                            }

                            // Example: "25" with compare type 3 gives "ClinicalVitalSigns.BMI
                            // >=25", tested on the newest vital signs row.
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI " + strOpField + nPercent1.ToString() + "))" + strClose;
                        }
                        else
                        {
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI BETWEEN " + nPercent1.ToString() + " AND " + nPercent2.ToString() + "))" + strClose;
                        }
                        break;
                    case 8:
                        // IN keeps patients with at least one active, non-deleted problem whose
                        // name contains the text. NOT IN (type 1) keeps patients with no such
                        // problem.
                        strOpField = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = " IN ";
                                break;
                            case 1:
                                strOpField = " NOT IN ";
                                break;
                        }
                        // The name is matched through the Problems table by substring, so "diab"
                        // matches any problem name that contains it.
                        strRules += strAndOr + strOpen + " (Patients.PatientID " + strOpField + " (SELECT ClinicalProblems.PatientId FROM ClinicalProblems WHERE ClinicalProblems.PatientId=Patients.PatientID AND ClinicalProblems.DeletedUserId=0 AND ClinicalProblems.ActiveProblem=1 AND ClinicalProblems.ProblemId IN (SELECT Problems.ProblemId FROM Problems WHERE Problems.Problem LIKE '%" + sqlEscape(strCompareString) + "%')))" + strClose;
                        break;
                    case 9:
                        // Medications follow the same IN / NOT IN pattern. Entries reading 'none
                        // indicated' or 'up to date' are compared in lower case and ignored, so
                        // placeholder rows never count as a medication.
                        strOpField = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = " IN ";
                                break;
                            case 1:
                                strOpField = " NOT IN ";
                                break;
                        }

                        strRules += strAndOr + strOpen + " (Patients.PatientID " + strOpField + " (SELECT ClinicalMedications.PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientID AND ClinicalMedications.DeletedUserId = 0 AND ClinicalMedications.Active = 1 AND LOWER(ClinicalMedications.MedName) != 'none indicated' AND LOWER(ClinicalMedications.MedName) != 'up to date' AND ClinicalMedications.MedName LIKE '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                        break;
                    case 10:

                        // This builder matches lab results by sub-test name.
                        // getPatientListSQLForRuleDetails matches them by LOINC number instead.
                        string strLabResult = sqlEscape(Client.SubTestNames.GetNameById(nSearchNameId));

                        // Compare types 0 to 4 use one value with the same operator table as age,
                        // and 5 or above is an inclusive range over the two compare strings.
                        if (nCompareType < 5)
                        {
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = ">";
                                    break;
                                case 2:
                                    strOpField = "<";
                                    break;
                                case 3:
                                    strOpField = ">=";
                                    break;
                                case 4:
                                    strOpField = "<=";
                                    break;
                            }

                            // Numeric text is placed unquoted so the comparison is numeric. Any
                            // other text is escaped and quoted, which makes the comparison a
                            // string comparison.
                            if (IsNumeric(strCompareString))
                            {
                                // Example: "7.5" with type 1 gives "TestResults.NumericalResult
                                // >7.5" for results of the named sub-test.
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName='" + strLabResult + "' AND TestResults.NumericalResult " + strOpField + strCompareString + "))" + strClose;
                            }
                            else
                            {
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName='" + strLabResult + "' AND TestResults.NumericalResult " + strOpField + "'" + sqlEscape(strCompareString) + "'))" + strClose;
                            }
                        }
                        else
                        {
                            // Both bounds must pass IsNumeric for the unquoted range; if either
                            // fails, both are quoted and escaped. Example: "4" and "6" give
                            // "NumericalResult BETWEEN 4 AND 6".
                            if (IsNumeric(strCompareString) && IsNumeric(strCompareString2))
                            {
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName='" + strLabResult + "' AND TestResults.NumericalResult BETWEEN " + strCompareString + " AND " + strCompareString2 + "))" + strClose;
                            }
                            else
                            {
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults, TestResults, SubTestNames WHERE LabResults.PatientId=Patients.PatientID AND TestResults.LabResultId=LabResults.LabResultId AND TestResults.SubTestNameId = SubTestNames.SubTestNameId AND SubTestNames.SubTestName='" + strLabResult + "' AND TestResults.NumericalResult BETWEEN '" + sqlEscape(strCompareString) + "' AND '" + sqlEscape(strCompareString2) + "'))" + strClose;
                            }
                        }
                        break;
                    case 11:
                        // Diagnoses use IN for type 0 and NOT IN for type 1, with the code and ICD
                        // version taken from the rule row.
                        strOpField = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = " IN ";
                                break;
                            case 1:
                                strOpField = " NOT IN ";
                                break;
                        }
                        // A diagnosis counts while it is active and either long term, ending today
                        // or later, or has the 1900-01-01 end date treated here as "no end date".
                        // It must match both the code and the ICD version.
                        strRules += strAndOr + strOpen + " (Patients.PatientID " + strOpField + " (SELECT ClinicalDiagnoses.PatientId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.PatientId = Patients.PatientID AND ClinicalDiagnoses.DeletedUserId = 0 AND ClinicalDiagnoses.Active = 1 AND ( DATE(ClinicalDiagnoses.EndDate) >= CURRENT_DATE OR ClinicalDiagnoses.LongTerm = 1 OR DATE(ClinicalDiagnoses.EndDate) = '1900-01-01' ) AND ClinicalDiagnoses.CDiagnosisId IN (SELECT ClinicalDiagnoses.CDiagnosisId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.DiagCode = '" + sqlEscape(strCompareString) + "' AND ClinicalDiagnoses.diagCodeIcdVersion = " + nDiagCodeIcdVersion + ")))" + strClose;
                        break;
                    case 12:
                        // The NNMA and NKDA placeholders are compared exactly as written, while
                        // 'up to date' is lower-cased first. An allergy name containing the text
                        // marks the patient for IN and removes them for NOT IN.
                        strOpField = " IN ";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = " IN ";
                                break;
                            case 1:
                                strOpField = " NOT IN ";
                                break;
                        }
                        strRules += strAndOr + strOpen + " (Patients.PatientID " + strOpField + " (SELECT ClinicalAllergies.PatientId FROM ClinicalAllergies WHERE ClinicalAllergies.PatientId = Patients.PatientID AND ClinicalAllergies.DeletedUserId = 0 AND ClinicalAllergies.Active = 1 AND LOWER(ClinicalAllergies.Allergy) != 'up to date' AND ClinicalAllergies.Allergy != 'No Non-Medication Allergies (NNMA)' AND ClinicalAllergies.Allergy != 'No Known Drug Allergies (NKDA)' AND ClinicalAllergies.Allergy LIKE '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                        break;
                    case 13:
                        // Contact method uses "=" for type 0 and "<>" for type 1, comparing
                        // against the number from getPatientConsentPreferredContactMethod.
                        strOpField = "=";
                        switch (nCompareType)
                        {
                            case 0:
                                strOpField = "=";
                                break;
                            case 1:
                                strOpField = "<>";
                                break;
                        }
                        // The label is mapped to the stored number. Labels that match nothing map
                        // to 0, and a patient with no consent row also compares as 0 through
                        // IFNULL.
                        int nPreferredContactMethod = getPatientConsentPreferredContactMethod(strCompareString);
                        // Example: "Send Email" with type 0 gives
                        // "IFNULL(PatientConsent.PreferredContactMethod, 0) =3".
                        strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT Patients.PatientId FROM Patients LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId WHERE IFNULL(PatientConsent.PreferredContactMethod, 0) " + strOpField + nPreferredContactMethod.ToString() + "))" + strClose;
                        break;
                    case 14:
                        // Field 14 adds no condition, yet the connector switch below still runs
                        // for it, so its andor sets the connector used by the following row.
                        break;
                }

                // The connector is chosen after the row's text, so it is written before the next
                // row. Example: rows A with andor 1 and B with andor 0 give " AND ( A OR B ) ".
                // Andor values other than 0 and 1 act as AND.
                switch (nAndOr)
                {
                    case 0:
                        strAndOr = " AND ";
                        break;
                    case 1:
                        strAndOr = " OR ";
                        break;
                    default:
                        strAndOr = " AND ";
                        break;
                }
            }

            // With no rule rows the query is returned unchanged, so no unmatched "(" is left open.
            if (strRules.Length > 0)
            {
                strSQL = strSQL + strRules + " ) ";
            }

            // With no usable rules strSQL comes back unchanged, so callers can apply this to any
            // query.
            return strSQL;
        }

        /// <summary>
        /// Accepts only digits, '.' and '-'. Text like "1-2." also passes. An empty string returns
        /// true, so an empty compare value is placed unquoted.
        /// </summary>
        private bool IsNumeric(string NumericText)
        {
            // Starts true, so an empty string passes without entering the loop.
            bool isNum = true;
            char[] charArray = NumericText.ToCharArray();
            foreach (char c in charArray)
            {
                // char.IsNumber also accepts non-ASCII numeric characters such as superscript
                // digits. The loop stops at the first character that fails.
                isNum = char.IsNumber(c) || c == '.' || c == '-';
                if (!isNum) break;
            }
            return isNum;
        }

        /// <summary>
        /// Matching is by substring after trimming and lower-casing. Example: "Call Work Number"
        /// gives 1. Unmatched text gives 0, the value the select list labels 'Call Cell Phone'.
        /// </summary>
        private int getPatientConsentPreferredContactMethod(string strPreferredContactMethod)
        {
            // The input must not be null, because Trim is called on it. The rule builders pass
            // Convert.ToString results, which are never null.
            strPreferredContactMethod = strPreferredContactMethod.Trim().ToLower();
            // The checks run in order and the first substring found wins. Example: "Call Home
            // Number" fails the first test and returns 2.
            if (strPreferredContactMethod.IndexOf("call work") != -1)
            {
                return 1;
            }

            if (strPreferredContactMethod.IndexOf("call home") != -1)
            {
                return 2;
            }

            if (strPreferredContactMethod.IndexOf("send email") != -1)
            {
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 for null, empty or unparsable text instead of throwing. A rule with a bad
        /// number therefore compares against 0.
        /// </summary>
        private int intParse(string strValue)
        {
            // This guard handles the empty case before int.Parse runs, so the common blank value
            // never reaches the try block.
            if (null == strValue || strValue.Length == 0)
            {
                return 0;
            }

            int nReturn = 0;
            try
            {
                // int.Parse accepts surrounding spaces and a sign, so " -4 " gives -4. "3.5",
                // "12a" or a value beyond the int range throw, leaving 0.
                nReturn = int.Parse(strValue);
            }
            catch (Exception)
            {
            }
            return nReturn;
        }

        /// <summary>
        /// Same as intParse for doubles. Parsing uses the current culture's decimal separator.
        /// </summary>
        private double doubleParse(string strValue)
        {
            if (null == strValue || strValue.Length == 0)
            {
                return 0.0;
            }

            double nReturn = 0.0;
            try
            {
                // Example: "24.5" gives 24.5 under a culture whose decimal separator is ".". Under
                // a "," culture the same text parses to a different value or fails, and a failure
                // leaves 0.
                nReturn = double.Parse(strValue);
            }
            catch (Exception)
            {
            }
            return nReturn;
        }

        /// <summary>
        /// Widens the SELECT and FROM of the patient list so each rule field can also be shown as a
        /// column. The IndexOf(...) &lt;= 0 checks stop a fragment from being added twice when
        /// several rules use the same field; no fragment can appear at position 0 here.
        /// Multi-valued fields (races, problems, medications, labs, diagnoses, allergies) are
        /// collected first and joined once after the loop. Their GROUP_CONCAT columns rely on the
        /// GROUP BY Patients.PatientId that the caller adds.
        /// </summary>
        private string getPatientListSelectFromSQL(string strSqlSelect, string strSqlFrom, System.Data.DataTable dataTablePatientListRuleDetails)
        {
            // strTemp holds the fragment being tested, so the same text is used both for the
            // duplicate check and for the append.
            string strTemp = "";

            // Multi-valued fields only record values during the loop. Their columns and joins are
            // written once after it, so several rules on one field share a single join and column.
            bool bRacesSearch = false;
            string strRacesSearchValues = "";
            string strRacesNOTSearchValues = "";

            bool bProblemsSearch = false;
            // Problems, medications and allergies keep their values in lists, because each value
            // becomes its own LIKE clause. Races and diagnoses build quoted IN lists directly as
            // strings.
            System.Collections.Generic.List<string> strProblemsSearchValues = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> strProblemsNOTSearchValues = new System.Collections.Generic.List<string>();

            bool bMedicinesSearch = false;
            System.Collections.Generic.List<string> strMedicinesSearchValues = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> strMedicinesNOTSearchValues = new System.Collections.Generic.List<string>();

            bool bLabResultsSearch = false;
            System.Collections.Generic.List<string> strLabResultsSearchValues = new System.Collections.Generic.List<string>();

            bool bDiagnosesSearch = false;
            string strDiagnosesSearchValues = "";
            string strDiagnosesNOTSearchValues = "";

            bool bAllergiesSearch = false;
            System.Collections.Generic.List<string> strAllergiesSearchValues = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> strAllergiesNOTSearchValues = new System.Collections.Generic.List<string>();

            // With no rule rows, the loop is skipped and no aggregate join is added, so the base
            // SELECT and FROM come back joined.
            if (null != dataTablePatientListRuleDetails && dataTablePatientListRuleDetails.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in dataTablePatientListRuleDetails.Rows)
                {
                    // DataRow lookups by column name ignore case when no two columns differ only
                    // by case, so these lower-case names match the stored columns.
                    int nRuleId = Convert.ToInt32(dr["patientlistruleid"]);
                    int nOpenParen = Convert.ToInt32(dr["openparen"]);
                    int nSearchField = Convert.ToInt32(dr["searchfield"]);
                    int nCompareType = Convert.ToInt32(dr["comparetype"]);
                    string strCompareString = Convert.ToString(dr["rangefield1string"]);
                    string strCompareNumber = Convert.ToString(dr["rangefield2string"]);
                    int nCloseParen = Convert.ToInt32(dr["closeparen"]);
                    int nAndOr = Convert.ToInt32(dr["andor"]);
                    int nSearchOrder = Convert.ToInt32(dr["searchorder"]);
                    int nSearchNameId = Convert.ToInt32(dr["searchnameid"]);
                    string strCompareString2 = Convert.ToString(dr["rangefield1string2"]);
                    string strCompareNumber2 = Convert.ToString(dr["rangefield2string2"]);
                    int nDiagCodeIcdVersion = Convert.ToInt32(dr["diagCodeIcdVersion"]);

                    switch (nSearchField)
                    {
                        case 1:
                            // The age column subtracts the boolean (RIGHT(CURRENT_DATE,5) <
                            // RIGHT(DATE(DOB),5)), which is 0 or 1, from the calendar-year
                            // difference. RIGHT(...,5) is the "MM-DD" part of the date.
                            strTemp = " , (YEAR(CURRENT_DATE) - YEAR(Patients.DOB) ) -  (RIGHT(CURRENT_DATE,5) < RIGHT(DATE(Patients.DOB),5)) AS Age ";
                            if (strSqlSelect.IndexOf(strTemp) <= 0)
                            {
                                strSqlSelect += strTemp;
                            }
                            break;
                        case 2:
                            // Race values are only gathered here. Type 0 feeds the IN list, type 1
                            // the NOT IN list, and any other type only switches on the races
                            // column.
                            bRacesSearch = true;
                            if (nCompareType == 0)
                            {
                                if (strRacesSearchValues != "")
                                {
                                    strRacesSearchValues += ", ";
                                }
                                // Example: two type 0 rules with "X" and "Y" give "'X', 'Y'". Each
                                // value is escaped before it is quoted.
                                strRacesSearchValues += "'" + sqlEscape(strCompareString) + "'";                                
                            }
                            else if (nCompareType == 1)
                            {
                                if (strRacesNOTSearchValues != "")
                                {
                                    strRacesNOTSearchValues += ", ";
                                }
                                strRacesNOTSearchValues += "'" + sqlEscape(strCompareString) + "'";                                
                            }
                            break;
                        case 3:
                            // No join is added for Sex, because PatientPersonalInfo is already in
                            // the base FROM. The CASE turns the stored letter into a display word,
                            // and any other stored value shows as an empty string.
                            strTemp = @" , CASE PatientPersonalInfo.Sex 
                                        WHEN 'F' THEN 'Female' 
                                        WHEN 'M' THEN 'Male' 
                                        ELSE '' 
                                      END AS Sex";
                            if (strSqlSelect.IndexOf(strTemp) <= 0)
                            {
                                strSqlSelect += strTemp;
                            }
                            break;
                        case 4:
                            // Occupation needs its own LEFT JOIN. If a patient has several
                            // employer rows, the GROUP BY that the caller appends folds the extra
                            // rows back into one.
                            strTemp = " , PatientEmployerAddress.Occupation ";
                            if (strSqlSelect.IndexOf(strTemp) <= 0)
                            {
                                strSqlSelect += strTemp;
                            }

                            strTemp = " LEFT JOIN PatientEmployerAddress ON (PatientEmployerAddress.PatientID = Patients.PatientID) ";
                            if (strSqlFrom.IndexOf(strTemp) <= 0)
                            {
                                strSqlFrom += strTemp;
                            }
                            break;
                        case 5:
                        case 6:
                        case 7:
                            // Weight, height and BMI each add their own column but share the
                            // single vital signs join below.
                            if (nSearchField == 5)
                            {
                                strTemp = " , ClinicalVitalSigns.Weight AS Weight ";
                            }
                            else if (nSearchField == 6)
                            {
                                strTemp = " , ClinicalVitalSigns.Height AS Height ";
                            }
                            else if (nSearchField == 7)
                            {
                                strTemp = " , ClinicalVitalSigns.BMI AS BMI ";
                            }
                            if (strSqlSelect.IndexOf(strTemp) <= 0)
                            {
                                strSqlSelect += strTemp;
                            }

                            // Only the newest non-deleted vital signs row is joined. This keeps
                            // one row per patient for Weight, Height and BMI, and weight, height
                            // and BMI rules share this single join.
                            strTemp = " LEFT JOIN ClinicalVitalSigns ON ( ClinicalVitalSigns.PatientId = Patients.PatientID AND ClinicalVitalSigns.CVitalSignId = (SELECT MAX(CVitalSignId) FROM ClinicalVitalSigns WHERE PatientId = Patients.PatientID AND DeletedUserId = 0) ) ";
                            if (strSqlFrom.IndexOf(strTemp) <= 0)
                            {
                                strSqlFrom += strTemp;
                            }
                            break;
                        case 8:
                            bProblemsSearch = true;
                            if (nCompareType == 0)
                            {
                                // Values are escaped once here and later placed inside LIKE
                                // '%...%' without any further escaping.
                                strProblemsSearchValues.Add(sqlEscape(strCompareString));
                            }
                            else if (nCompareType == 1)
                            {
                                strProblemsNOTSearchValues.Add(sqlEscape(strCompareString));
                            }
                            break;
                        case 9:
                            bMedicinesSearch = true;
                            if (nCompareType == 0)
                            {
                                strMedicinesSearchValues.Add(sqlEscape(strCompareString));
                            }
                            else if (nCompareType == 1)
                            {
                                strMedicinesNOTSearchValues.Add(sqlEscape(strCompareString));
                            }
                            break;
                        case 10:
                            // Each lab rule produces a complete filter string. Unlike the other
                            // multi-valued fields, lab values are not split into include and
                            // exclude lists.
                            bLabResultsSearch = true;

                            // The LOINC number is looked up by the rule's search name id and
                            // escaped, because it is placed inside quotes.
                            string strLabResultTemp = sqlEscape(Client.Loinc.GetNumById(nSearchNameId));
                            string strLabResult = "";
                            // The operator table matches the WHERE builder: types 0 to 4 use =, >,
                            // <, >= and <=, and 5 or above is a range.
                            if (nCompareType < 5)
                            {
                                string strLabOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strLabOpField = "=";
                                        break;
                                    case 1:
                                        strLabOpField = ">";
                                        break;
                                    case 2:
                                        strLabOpField = "<";
                                        break;
                                    case 3:
                                        strLabOpField = ">=";
                                        break;
                                    case 4:
                                        strLabOpField = "<=";
                                        break;
                                }

                                if (IsNumeric(strCompareString))
                                {
                                    // Example: type 3 with "100" gives
                                    // "TestResults.NumericalResult >=100".
                                    strLabResult = "TestResults.NumericalResult " + strLabOpField + strCompareString;
                                }
                                else
                                {
                                    strLabResult = "TestResults.NumericalResult " + strLabOpField + "'" + sqlEscape(strCompareString) + "'";
                                }
                            }
                            else
                            {
                                if (IsNumeric(strCompareString) && IsNumeric(strCompareNumber))
                                {
                                    // The range's upper bound comes from rangefield2string, the
                                    // same column the WHERE builder uses for lab ranges.
                                    strLabResult = "TestResults.NumericalResult BETWEEN " + strCompareString + " AND " + strCompareNumber;
                                }
                                else
                                {
                                    strLabResult = "TestResults.NumericalResult BETWEEN '" + sqlEscape(strCompareString) + "' AND '" + sqlEscape(strCompareNumber) + "'";
                                }
                            }

                            // Each lab rule becomes its own filter. The filters are ORed together
                            // below, so the joined results show any matching lab.
                            string strLabResultyWithOperator = string.Format(@"( TestResults.LoincNum = '{0}' AND {1} ) ", strLabResultTemp, strLabResult);

                            strLabResultsSearchValues.Add(strLabResultyWithOperator);
                            break;
                        case 11:
                            // Diagnosis codes become quoted IN and NOT IN lists, as races do, and
                            // are matched exactly in the join.
                            bDiagnosesSearch = true;
                            if (nCompareType == 0)
                            {
                                if (strDiagnosesSearchValues != "")
                                {
                                    strDiagnosesSearchValues += ", ";
                                }
                                strDiagnosesSearchValues += "'" + sqlEscape(strCompareString) + "'";
                            }
                            else if (nCompareType == 1)
                            {
                                if (strDiagnosesNOTSearchValues != "")
                                {
                                    strDiagnosesNOTSearchValues += ", ";
                                }
                                strDiagnosesNOTSearchValues += "'" + sqlEscape(strCompareString) + "'";
                            }
                            break;
                        case 12:
                            bAllergiesSearch = true;
                            if (nCompareType == 0)
                            {
                                strAllergiesSearchValues.Add(sqlEscape(strCompareString));
                            }
                            else if (nCompareType == 1)
                            {
                                strAllergiesNOTSearchValues.Add(sqlEscape(strCompareString));
                            }
                            break;
                        case 13:
                            // The CASE turns the stored number into the same labels that
                            // getPatientConsentPreferredContactMethod recognises. A value outside
                            // 0 to 3 shows as NULL.
                            strTemp = @" , CASE PatientConsent.PreferredContactMethod
	                                        WHEN 0 THEN 'Call Cell Phone'
	                                        WHEN 1 THEN 'Call Work Number'
	                                        WHEN 2 THEN 'Call Home Number'
	                                        WHEN 3 THEN 'Send Email'
                                          END AS 'Preferred Method of Communication' ";
                            if (strSqlSelect.IndexOf(strTemp) <= 0)
                            {
                                strSqlSelect += strTemp;
                            }

                            // Patients without a consent row keep their row through the LEFT JOIN
                            // and show NULL in this column.
                            strTemp = " LEFT JOIN PatientConsent ON (PatientConsent.PatientID = Patients.PatientID) ";
                            if (strSqlFrom.IndexOf(strTemp) <= 0)
                            {
                                strSqlFrom += strTemp;
                            }

                            break;
                    }
                }
            }

            if (bRacesSearch)
            {
                // The races join keeps only the races named in the IN / NOT IN lists. Other races
                // still produce an empty join rather than removing the patient, because this is a
                // LEFT JOIN. The actual filtering comes from the WHERE rules.
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(Races.Description) ORDER BY Races.Description SEPARATOR ', '), '') AS Races";

                // {SharedTablesPrefix} is left in the text unchanged at this point.
                string races = " LEFT JOIN PatientRaces ON (PatientRaces.PatientID = Patients.PatientID) LEFT JOIN {SharedTablesPrefix}Races ON (Races.RaceId = PatientRaces.RaceId";
                // Both lists can apply together, so a race must be in the IN list and absent from
                // the NOT IN list to appear in the column.
                if (strRacesSearchValues != "")
                {
                    races += " AND Races.Description IN(" + strRacesSearchValues + ")";
                }
                if (strRacesNOTSearchValues != "")
                {
                    races += " AND Races.Description NOT IN(" + strRacesNOTSearchValues + ")";
                }
                // Closes the ON clause opened after RaceId.
                races += ")";

                // Example with one IN value: the FROM gains "... ON (Races.RaceId =
                // PatientRaces.RaceId AND Races.Description IN('X'))".
                strSqlFrom += races;
            }

            if (bProblemsSearch)
            {
                // GROUP_CONCAT with DISTINCT and ORDER BY lists each problem name once,
                // alphabetically, separated by ", ". IFNULL turns a patient with no listed problem
                // into an empty string.
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(Problems.Problem) ORDER BY Problems.Problem SEPARATOR ', '), '') AS 'Medical History'";
                
                // These conditions sit in the LEFT JOIN, so they only decide which problems are
                // listed in the 'Medical History' column, not which patients are returned.
                string problems = " LEFT JOIN ClinicalProblems ON (ClinicalProblems.PatientID = Patients.PatientID AND ClinicalProblems.DeletedUserId = 0 AND ClinicalProblems.ActiveProblem = 1 AND LOWER(ClinicalProblems.Comments) != 'none indicated') LEFT JOIN Problems ON (Problems.ProblemId = ClinicalProblems.ProblemId";
                if (strProblemsSearchValues.Count > 0)
                {
                    problems += " AND (";
                    // Include values are ORed, so any one can match. Exclude values are ANDed
                    // below, so none may match.
                    for (int i = 0; i < strProblemsSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            problems += " OR ";
                        }
                        // Example: include values "a" and "b" give "AND (Problems.Problem LIKE
                        // '%a%' OR Problems.Problem LIKE '%b%')".
                        problems += "Problems.Problem LIKE '%" + strProblemsSearchValues[i] + "%'";
                    }
                    problems += ")";
                }
                if (strProblemsNOTSearchValues.Count > 0)
                {
                    problems += " AND (";
                    for (int i = 0; i < strProblemsNOTSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            problems += " AND ";
                        }
                        // Example: exclude values "c" and "d" give "AND (Problems.Problem NOT LIKE
                        // '%c%' AND Problems.Problem NOT LIKE '%d%')".
                        problems += "Problems.Problem NOT LIKE '%" + strProblemsNOTSearchValues[i] + "%'";
                    }
                    problems += ")";
                }
                // Closes the ON clause of the Problems join. A problem that fails these tests
                // leaves the name NULL, which GROUP_CONCAT skips.
                problems += ")";
                
                strSqlFrom += problems;
            }

            if (bMedicinesSearch)
            {
                // Each medication name is listed once, in alphabetical order. Rows reading 'none
                // indicated' or 'up to date' are kept out of the join, so they never show.
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(ClinicalMedications.MedName) ORDER BY ClinicalMedications.MedName SEPARATOR ', '), '') AS Medications";
                
                string medicines = " LEFT JOIN ClinicalMedications ON (ClinicalMedications.PatientID = Patients.PatientID AND ClinicalMedications.DeletedUserId = 0 AND ClinicalMedications.Active = 1 AND LOWER(ClinicalMedications.MedName) != 'none indicated' AND LOWER(ClinicalMedications.MedName) != 'up to date'";
                if (strMedicinesSearchValues.Count > 0)
                {
                    medicines += " AND (";
                    for (int i = 0; i < strMedicinesSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            medicines += " OR ";
                        }
                        // Include values are ORed and exclude values are ANDed, exactly as for
                        // problems.
                        medicines += "ClinicalMedications.MedName LIKE '%" + strMedicinesSearchValues[i] + "%'";
                    }
                    medicines += ")";
                }
                if (strMedicinesNOTSearchValues.Count > 0)
                {
                    medicines += " AND (";
                    for (int i = 0; i < strMedicinesNOTSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            medicines += " AND ";
                        }
                        medicines += "ClinicalMedications.MedName NOT LIKE '%" + strMedicinesNOTSearchValues[i] + "%'";
                    }
                    medicines += ")";
                }
                // Closes the ON clause of the medications join.
                medicines += ")";

                strSqlFrom += medicines;
            }

            if (bLabResultsSearch)
            {
                // Each entry shows a test description and its result as "name: value". CONCAT
                // yields NULL when either part is NULL, and GROUP_CONCAT leaves such entries out.
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(CONCAT(TestResults.TestName, ': ', TestResults.NumericalResult)) ORDER BY TestResults.TestName, TestResults.NumericalResult SEPARATOR ', '), '') AS 'Lab Results'";

                // The derived table is named TestResults, so the outer SELECT reaches its TestName
                // and NumericalResult columns through that alias. ?Filters is a text marker
                // replaced below, not a query parameter.
                string labResults = @" LEFT JOIN 
                                        ( 
                                            SELECT 
                                                LabResults.PatientId AS PatientId, 
                                                TestResults.LoincDescription AS TestName, 
                                                TestResults.NumericalResult AS NumericalResult 
                                            FROM 
                                                LabResults 
                                                INNER JOIN TestResults ON(TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0)
                                            WHERE 
                                                LabResults.DeletedUserId = 0 AND 
                                                ( 
                                                    ?Filters 
                                                ) 
                                        ) AS TestResults ON (TestResults.PatientId = Patients.PatientId) 
                                      ";
                string filter = "";
                if (strLabResultsSearchValues.Count > 0)
                {
                    // Filters are joined with a line break and OR. The caller later flattens the
                    // line break to a space.
                    for (int i = 0; i < strLabResultsSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            filter += Environment.NewLine + "OR ";
                        }

                        filter += strLabResultsSearchValues[i];
                    }
                }

                // "1=1" keeps "( ?Filters )" valid when no lab filter was collected.
                if (filter == "")
                {
                    filter = "1=1";
                }

                labResults = labResults.Replace("?Filters", filter);
                // The lab join comes after any problem and medication joins, so FROM order follows
                // the order of these blocks, not the order of the rule rows.
                strSqlFrom += labResults;
            }

            if (bDiagnosesSearch)
            {
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(CONCAT(ClinicalDiagnoses.DiagCode, ' - ', ClinicalDiagnoses.Description)) ORDER BY ClinicalDiagnoses.DiagCode SEPARATOR ', '), '') AS Diagnoses";

                // The diagnosis activity rule is the same one the WHERE builder uses, so the
                // listed diagnoses agree with the matched ones.
                string diagnoses = " LEFT JOIN ClinicalDiagnoses ON (ClinicalDiagnoses.PatientID = Patients.PatientID AND ClinicalDiagnoses.DeletedUserId = 0 AND ClinicalDiagnoses.Active = 1 AND ( DATE(ClinicalDiagnoses.EndDate) >= CURRENT_DATE OR ClinicalDiagnoses.LongTerm = 1 OR DATE(ClinicalDiagnoses.EndDate) = '1900-01-01' )";
                // Codes are matched exactly through IN, and NOT IN codes are removed from the
                // column.
                if (strDiagnosesSearchValues != "")
                {
                    diagnoses += " AND ClinicalDiagnoses.DiagCode IN(" + strDiagnosesSearchValues + ")";
                }
                if (strDiagnosesNOTSearchValues != "")
                {
                    diagnoses += " AND ClinicalDiagnoses.DiagCode NOT IN(" + strDiagnosesNOTSearchValues + ")";
                }
                diagnoses += ")";

                strSqlFrom += diagnoses;
            }

            if (bAllergiesSearch)
            {
                // Each allergy name appears once, alphabetically, in the 'Medication Allergies'
                // column.
                strSqlSelect += ", IFNULL(GROUP_CONCAT(DISTINCT(ClinicalAllergies.Allergy) ORDER BY ClinicalAllergies.Allergy SEPARATOR ', '), '') AS 'Medication Allergies'";

                // The placeholder entries are excluded in the join, so they never show up as
                // allergies.
                string allergies = " LEFT JOIN ClinicalAllergies ON (ClinicalAllergies.PatientID = Patients.PatientID AND ClinicalAllergies.DeletedUserId = 0 AND ClinicalAllergies.Active = 1 AND LOWER(ClinicalAllergies.Allergy) != 'up to date' AND ClinicalAllergies.Allergy != 'No Non-Medication Allergies (NNMA)' AND ClinicalAllergies.Allergy != 'No Known Drug Allergies (NKDA)'";
                if (strAllergiesSearchValues.Count > 0)
                {
                    allergies += " AND (";
                    for (int i = 0; i < strAllergiesSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            allergies += " OR ";
                        }
                        allergies += "ClinicalAllergies.Allergy LIKE '%" + strAllergiesSearchValues[i] + "%'";
                    }
                    allergies += ")";
                }
                if (strAllergiesNOTSearchValues.Count > 0)
                {
                    allergies += " AND (";
                    for (int i = 0; i < strAllergiesNOTSearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            allergies += " AND ";
                        }
                        allergies += "ClinicalAllergies.Allergy NOT LIKE '%" + strAllergiesNOTSearchValues[i] + "%'";
                    }
                    allergies += ")";
                }
                // Closes the ON clause of the allergies join.
                allergies += ")";

                strSqlFrom += allergies;
            }

            // SELECT and FROM come back joined, and the caller appends WHERE next.
            return strSqlSelect + strSqlFrom;
        }

        /// <summary>
        /// Builds the WHERE rules for a saved patient list from patientlistruledetail rows. It
        /// follows the same grouping as getPatientListSQL: the " AND ( " opener, a 1 to 3
        /// parenthesis scheme, and each row's andor applying to the next row. The second range
        /// value comes from rangefield2string, not rangefield1string2. Height is the exception,
        /// reading feet from rangefield1string and rangefield2string and inches from the *2
        /// columns.
        /// </summary>
        private string getPatientListSQLForRuleDetails(string strSQL, System.Data.DataTable dataTablePatientListRuleDetails)
        {
            // Rule text collects here and is appended to strSQL only once, after the loop.
            string strRules = "";
            // This uses the same opener scheme as getPatientListSQL: the first row carries the
            // group's opening parenthesis, and the connector chosen after each row replaces it.
            string strAndOr = " AND ( ";
            string strOpen = "";
            string strClose = "";
            string strOpField = "=";

            // A null or empty table adds nothing, leaving strSQL as it was passed in.
            if (null != dataTablePatientListRuleDetails && dataTablePatientListRuleDetails.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in dataTablePatientListRuleDetails.Rows)
                {
                    // The column names match those read in getPatientListSelectFromSQL, so the
                    // same DataTable feeds both builders.
                    int nRuleId = Convert.ToInt32(dr["patientlistruleid"]);
                    int nOpenParen = Convert.ToInt32(dr["openparen"]);
                    int nSearchField = Convert.ToInt32(dr["searchfield"]);
                    int nCompareType = Convert.ToInt32(dr["comparetype"]);
                    string strCompareString = Convert.ToString(dr["rangefield1string"]);
                    string strCompareNumber = Convert.ToString(dr["rangefield2string"]);
                    int nCloseParen = Convert.ToInt32(dr["closeparen"]);
                    int nAndOr = Convert.ToInt32(dr["andor"]);
                    int nSearchOrder = Convert.ToInt32(dr["searchorder"]);
                    int nSearchNameId = Convert.ToInt32(dr["searchnameid"]);
                    string strCompareString2 = Convert.ToString(dr["rangefield1string2"]);
                    string strCompareNumber2 = Convert.ToString(dr["rangefield2string2"]);
                    int nDiagCodeIcdVersion = Convert.ToInt32(dr["diagCodeIcdVersion"]);

                    // Parentheses are reset per row, so counts never carry over between rules.
                    strOpen = "";
                    strClose = "";

                    // Values 1 to 3 add that many opening parentheses; other values add none.
                    switch (nOpenParen)
                    {
                        case 1:
                            strOpen = "(";
                            break;
                        case 2:
                            strOpen = "((";
                            break;
                        case 3:
                            strOpen = "(((";
                            break;
                    }

                    // Closing parentheses follow the same 1 to 3 scheme.
                    switch (nCloseParen)
                    {
                        case 1:
                            strClose = ")";
                            break;
                        case 2:
                            strClose = "))";
                            break;
                        case 3:
                            strClose = ")))";
                            break;
                    }

                    switch (nSearchField)
                    {
                        case 1:
                            int nValue1 = intParse(strCompareString.Replace("yrs", "").Trim());
                            // The upper age bound comes from rangefield2string and is used only by
                            // the range form.
                            int nValue2 = intParse(strCompareNumber.Replace("yrs", "").Trim());
                            if (nCompareType < 5)
                            {
                                strOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strOpField = "=";
                                        break;
                                    case 1:
                                        strOpField = ">";
                                        break;
                                    case 2:
                                        strOpField = "<";
                                        break;
                                    case 3:
                                        strOpField = ">=";
                                        break;
                                    case 4:
                                        strOpField = "<=";
                                        break;
                                }

                                // Age here is the calendar-year difference minus the 0/1 month-day
                                // comparison, the same expression as the Age column added in
                                // getPatientListSelectFromSQL.
                                strRules += strAndOr + strOpen + " ((YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(CURRENT_DATE,5) < RIGHT(DATE(Patients.DOB),5)) " + strOpField + nValue1.ToString() + ")" + strClose;
                            }
                            else
                            {
                                // Compare type 5 or above is treated as an inclusive range.
                                // Example: 18 and 65 gives "BETWEEN 18 AND 65".
                                strRules += strAndOr + strOpen + " ((YEAR(CURRENT_DATE) - YEAR(Patients.DOB)) - (RIGHT(CURRENT_DATE,5) < RIGHT(DATE(Patients.DOB),5)) BETWEEN " + nValue1.ToString() + " AND " + nValue2.ToString() + ")" + strClose;
                            }
                            break;
                        case 2:
                            // Race compare type 1 gives NOT IN, and type 0 or any other gives IN.
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }
                            // Race is tested through PatientRaces, so a patient with several races
                            // matches if any one equals the value. NOT IN excludes the patient if
                            // any race matches.
                            strRules += strAndOr + strOpen + " (Patients.PatientID" + strOpField + "(SELECT PatientRaces.PatientId FROM PatientRaces INNER JOIN {SharedTablesPrefix}Races ON (Races.RaceId = PatientRaces.RaceId) WHERE PatientRaces.PatientId = Patients.PatientID AND Races.Description = '" + sqlEscape(strCompareString) + "'))" + strClose;
                            break;
                        case 3:
                            strOpField = "=";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = "=";
                                    break;
                                case 1:
                                    strOpField = "<>";
                                    break;
                            }
                            string strValue = "F";
                            if (strCompareString == "Female")
                            {
                                strValue = "F";
                            }
                            if (strCompareString == "Male")
                            {
                                strValue = "M";
                            }
                            // Example: "Female" with type 0 gives " (PatientPersonalInfo.Sex =
                            // 'F')".
                            strRules += strAndOr + strOpen + " (PatientPersonalInfo.Sex " + strOpField + " '" + strValue + "')" + strClose;
                            break;
                        case 4:
                            strOpField = " LIKE ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " LIKE ";
                                    break;
                                case 1:
                                    strOpField = " NOT LIKE ";
                                    break;
                            }
                            // Occupation uses the same substring test as getPatientListSQL, on the
                            // patient's employer address rows.
                            strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT PatientEmployerAddress.PatientId FROM PatientEmployerAddress WHERE PatientEmployerAddress.PatientId=Patients.PatientID AND PatientEmployerAddress.Occupation " + strOpField + " '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                            break;
                        case 5:
                            int nWeightValue1 = intParse(strCompareString.Replace("lbs", "").Trim());
                            // The upper weight comes from rangefield2string. "lbs" is stripped,
                            // and unparsable text becomes 0 through intParse.
                            int nWeightValue2 = intParse(strCompareNumber.Replace("lbs", "").Trim());
                            if (nCompareType < 5)
                            {
                                strOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strOpField = "=";
                                        break;
                                    case 1:
                                        strOpField = ">";
                                        break;
                                    case 2:
                                        strOpField = "<";
                                        break;
                                    case 3:
                                        strOpField = ">=";
                                        break;
                                    case 4:
                                        strOpField = "<=";
                                        break;
                                }

                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight " + strOpField + nWeightValue1.ToString() + "))" + strClose;
                            }
                            else
                            {
                                // Example: "120 lbs" and "180 lbs" with type 5 give "Weight
                                // BETWEEN 120 AND 180", tested on the newest vital signs row.
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Weight BETWEEN " + nWeightValue1.ToString() + " AND " + nWeightValue2.ToString() + "))" + strClose;
                            }
                            break;
                        case 6:
                            int nFt = intParse(strCompareString.Replace("'", "").Trim());
                            // Inches for the first bound come from rangefield1string2, with a
                            // doubled single quote removed.
                            int nIn = intParse(strCompareString2.Replace("''", "").Trim());
                            // Feet for the second bound come from rangefield2string, with both
                            // quote forms removed.
                            int nFt2 = intParse(strCompareNumber.Replace("'", "").Replace("\"", "").Trim());
                            int nIn2 = intParse(strCompareNumber2.Replace("''", "").Replace("\"", "").Trim());
                            // Example: feet "5'" with inches "6''" gives 5 * 12 + 6 = 66 inches.
                            int nIn_Val1 = nFt * 12 + nIn;
                            // Example: "6'" and "0\"" give 72 inches for the upper bound.
                            int nIn_Val2 = nFt2 * 12 + nIn2;

                            if (nCompareType < 5)
                            {
                                strOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strOpField = "=";
                                        break;
                                    case 1:
                                        strOpField = ">";
                                        break;
                                    case 2:
                                        strOpField = "<";
                                        break;
                                    case 3:
                                        strOpField = ">=";
                                        break;
                                    case 4:
                                        strOpField = "<=";
                                        break;
                                }

                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height " + strOpField + nIn_Val1.ToString() + "))" + strClose;
                            }
                            else
                            {
                                // Example: bounds of 66 and 72 with type 5 give "Height BETWEEN 66
                                // AND 72".
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.Height BETWEEN " + nIn_Val1.ToString() + " AND " + nIn_Val2.ToString() + "))" + strClose;
                            }
                            break;
                        case 7:
                            // doubleParse turns unparsable BMI text into 0 rather than throwing.
                            double nPercent1 = doubleParse(strCompareString.Replace("%", "").Trim());
                            double nPercent2 = doubleParse(strCompareNumber.Replace("%", "").Trim());

                            if (nCompareType < 5)
                            {
                                strOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strOpField = "=";
                                        break;
                                    case 1:
                                        strOpField = ">";
                                        break;
                                    case 2:
                                        strOpField = "<";
                                        break;
                                    case 3:
                                        strOpField = ">=";
                                        break;
                                    case 4:
                                        strOpField = "<=";
                                        break;
                                }

                                // Example: "30" with type 2 gives "BMI <30", tested on the newest
                                // vital signs row.
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI " + strOpField + nPercent1.ToString() + "))" + strClose;
                            }
                            else
                            {
                                strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT ClinicalVitalSigns.PatientId FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.CVitalSignId=(SELECT MAX(ClinicalVitalSigns.CVitalSignId) FROM ClinicalVitalSigns WHERE ClinicalVitalSigns.PatientId=Patients.PatientID AND ClinicalVitalSigns.DeletedUserID = 0) AND ClinicalVitalSigns.BMI BETWEEN " + nPercent1.ToString() + " AND " + nPercent2.ToString() + "))" + strClose;
                            }
                            break;
                        case 8:
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }
                            // Problems with the comment 'none indicated' are ignored, so a
                            // placeholder entry cannot satisfy or block a problem rule.
                            strRules += strAndOr + strOpen + " (Patients.PatientID" + strOpField + "(SELECT ClinicalProblems.PatientId FROM ClinicalProblems INNER JOIN Problems ON(Problems.ProblemId = ClinicalProblems.ProblemId) WHERE ClinicalProblems.PatientId = Patients.PatientID AND ClinicalProblems.DeletedUserId = 0 AND ClinicalProblems.ActiveProblem = 1 AND LOWER(ClinicalProblems.Comments) != 'none indicated' AND Problems.Problem LIKE '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                            break;
                        case 9:
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }

                            // Medications use the same placeholder exclusions as
                            // getPatientListSQL, so 'none indicated' and 'up to date' rows never
                            // match.
                            strRules += strAndOr + strOpen + " (Patients.PatientID" + strOpField + "(SELECT ClinicalMedications.PatientId FROM ClinicalMedications WHERE ClinicalMedications.PatientId = Patients.PatientID AND ClinicalMedications.DeletedUserId = 0 AND ClinicalMedications.Active = 1 AND LOWER(ClinicalMedications.MedName) != 'none indicated' AND LOWER(ClinicalMedications.MedName) != 'up to date' AND ClinicalMedications.MedName LIKE '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                            break;
                        case 10:
                            // The LOINC number identifies the test here. Deleted results and
                            // deleted lab rows are both left out, through the INNER JOIN condition
                            // and the WHERE.
                            string strLabResult = sqlEscape(Client.Loinc.GetNumById(nSearchNameId));

                            if (nCompareType < 5)
                            {
                                strOpField = "=";
                                switch (nCompareType)
                                {
                                    case 0:
                                        strOpField = "=";
                                        break;
                                    case 1:
                                        strOpField = ">";
                                        break;
                                    case 2:
                                        strOpField = "<";
                                        break;
                                    case 3:
                                        strOpField = ">=";
                                        break;
                                    case 4:
                                        strOpField = "<=";
                                        break;
                                }

                                if (IsNumeric(strCompareString))
                                {
                                    // Example: "5" with type 4 gives "TestResults.NumericalResult
                                    // <=5" for results carrying the rule's LOINC number.
                                    strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults INNER JOIN TestResults ON(TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) WHERE LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0 AND TestResults.LoincNum = '" + strLabResult + "' AND TestResults.NumericalResult " + strOpField + strCompareString + "))" + strClose;
                                }
                                else
                                {
                                    strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults INNER JOIN TestResults ON(TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) WHERE LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0 AND TestResults.LoincNum = '" + strLabResult + "' AND TestResults.NumericalResult " + strOpField + "'" + sqlEscape(strCompareString) + "'))" + strClose;
                                }
                            }
                            else
                            {
                                // Both bounds must pass IsNumeric for an unquoted range, and the
                                // upper bound comes from rangefield2string.
                                if (IsNumeric(strCompareString) && IsNumeric(strCompareNumber))
                                {
                                    strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults INNER JOIN TestResults ON(TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) WHERE LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0 AND TestResults.LoincNum = '" + strLabResult + "' AND TestResults.NumericalResult BETWEEN " + strCompareString + " AND " + strCompareNumber + "))" + strClose;
                                }
                                else
                                {
                                    strRules += strAndOr + strOpen + " (Patients.PatientID IN (SELECT LabResults.PatientId FROM LabResults INNER JOIN TestResults ON(TestResults.LabResultId = LabResults.LabResultId AND TestResults.DeletedUserId = 0) WHERE LabResults.PatientId = Patients.PatientId AND LabResults.DeletedUserId = 0 AND TestResults.LoincNum = '" + strLabResult + "' AND TestResults.NumericalResult BETWEEN '" + sqlEscape(strCompareString) + "' AND '" + sqlEscape(strCompareNumber) + "'))" + strClose;
                                }
                            }
                            break;
                        case 11:
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }
                            // Code and ICD version are tested on the same diagnosis row that
                            // passes the activity test, so an ended diagnosis with the right code
                            // does not satisfy IN.
                            strRules += strAndOr + strOpen + " (Patients.PatientID" + strOpField + "(SELECT ClinicalDiagnoses.PatientId FROM ClinicalDiagnoses WHERE ClinicalDiagnoses.PatientId = Patients.PatientID AND ClinicalDiagnoses.DeletedUserId = 0 AND ClinicalDiagnoses.Active = 1 AND ( DATE(ClinicalDiagnoses.EndDate) >= CURRENT_DATE OR ClinicalDiagnoses.LongTerm = 1 OR DATE(ClinicalDiagnoses.EndDate) = '1900-01-01' ) AND ClinicalDiagnoses.DiagCode = '" + sqlEscape(strCompareString) + "' AND ClinicalDiagnoses.diagCodeIcdVersion = " + nDiagCodeIcdVersion + "))" + strClose;
                            break;
                        case 12:
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }
                            // Allergy matching is the same as in getPatientListSQL, including the
                            // placeholder exclusions.
                            strRules += strAndOr + strOpen + " (Patients.PatientID " + strOpField + " (SELECT ClinicalAllergies.PatientId FROM ClinicalAllergies WHERE ClinicalAllergies.PatientId = Patients.PatientID AND ClinicalAllergies.DeletedUserId = 0 AND ClinicalAllergies.Active = 1 AND LOWER(ClinicalAllergies.Allergy) != 'up to date' AND ClinicalAllergies.Allergy != 'No Non-Medication Allergies (NNMA)' AND ClinicalAllergies.Allergy != 'No Known Drug Allergies (NKDA)' AND ClinicalAllergies.Allergy LIKE '%" + sqlEscape(strCompareString) + "%'))" + strClose;
                            break;
                        case 13:
                            strOpField = " IN ";
                            switch (nCompareType)
                            {
                                case 0:
                                    strOpField = " IN ";
                                    break;
                                case 1:
                                    strOpField = " NOT IN ";
                                    break;
                            }
                            // Example: "Call Work Number" maps to 1, so type 0 keeps patients
                            // whose consent row has PreferredContactMethod = 1.
                            int nPreferredContactMethod = getPatientConsentPreferredContactMethod(strCompareString);
                            // Unlike getPatientListSQL, a patient with no PatientConsent row never
                            // matches IN and always matches NOT IN.
                            strRules += strAndOr + strOpen + " (Patients.PatientID" + strOpField + "(SELECT PatientConsent.PatientId FROM PatientConsent WHERE PatientConsent.PatientId = Patients.PatientId AND PatientConsent.PreferredContactMethod = " + nPreferredContactMethod.ToString() + "))" + strClose;
                            break;
                        case 14:
                            // Field 14 adds no condition, but its andor still replaces the pending
                            // connector.
                            break;
                    }

                    // Connector codes: 0 gives AND, 1 gives OR, and any other value gives AND.
                    // Each connector goes before the next row's text.
                    switch (nAndOr)
                    {
                        case 0:
                            strAndOr = " AND ";
                            break;
                        case 1:
                            strAndOr = " OR ";
                            break;
                        default:
                            strAndOr = " AND ";
                            break;
                    }
                }
            }

            // With no rules the SQL is returned unchanged, so no unmatched "(" is appended.
            if (strRules.Length > 0)
            {
                strSQL = strSQL + strRules + " ) ";
            }

            // Returns the extended SQL; the caller then appends the deleted-patient filter and the
            // GROUP BY.
            return strSQL;
        }
	}
}
