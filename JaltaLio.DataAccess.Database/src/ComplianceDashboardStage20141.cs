/*
 * Reads the saved per-measure choices for one provider and facility selection, then assembles a
 * fixed list of measure rows and returns it as a DataSet through ToDataSet. Each computed row
 * passes SQL count templates to GetQueryValue, and its patient list to GetPatients. Both first
 * splice the joined id lists and an appointment-based patient filter into the text, then bind one
 * shared dictionary of dates and audit keys. GetAttest, GetExclusion and GetEnable read the stored
 * choices back in memory, matched on the item's integer value. Writes go through Update, which
 * asks ExistsItem first and then either updates the row or calls Insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the stage 1 (2014) compliance dashboard. It builds one row per measure with
    /// counts and patient lists, and it stores the attest, enable and exclusion choices. Those
    /// choices are kept per item and per exact provider and facility selection.
    /// </summary>
    public class ComplianceDashboardStage20141 : DataAccessObject, IComplianceDashboardStage20141
    {
        /// <summary>
        /// Returns every stored choice row for one provider and facility selection. The match is an
        /// exact string match, so "3,7" and "7,3" are two different selections with separate rows.
        /// Callers must build these strings the same way GetCoreObjectivesRows does, with
        /// string.Join(",") over the id lists.
        /// </summary>
        public DataSet Get(string strProvidersIds, string strServiceFacilitiesIds)
        {
            // SELECT * returns every column, and the lookups later read them by name (Item,
            // Attest, Enable, Exclusion), so those column names must not change. Both conditions
            // are plain equality tests, so no partial or reordered selection matches. There is no
            // item filter, so all items saved for this pair come back in one table. A pair with
            // nothing saved gives an empty table rather than an error.
            string strQuery = "SELECT * FROM ComplianceDashboardStage20141 WHERE Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

            // The keys are spelled exactly like the placeholders in the SQL text, including the
            // leading '?', because the names are the only link between a value and the spot it
            // fills.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // A null selection is looked up as an empty string, so "no provider chosen" finds the
            // rows that were saved with an empty provider list.
            parameters["?Providers"] = strProvidersIds != null ? strProvidersIds : "";
            // The facility string follows the same null rule as the provider string. For example,
            // facilities [2, 5] arrive as "2,5", and only rows stored with exactly "2,5" come
            // back; rows stored as "5,2" or "2, 5" do not.
            parameters["?ServiceFacilities"] = strServiceFacilitiesIds != null ? strServiceFacilitiesIds : "";

            // GetCoreObjectivesRows only reads Tables[0] of this result. GetAttest, GetExclusion
            // and GetEnable scan its rows once for every measure that asks. If nothing was saved
            // for the selection, each of those lookups falls back to false.
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Builds the full dashboard as a DataSet of measure rows. When bGenerateCompliance is
        /// false, no count or patient query runs at all. Counts, targets and patient lists then
        /// hold the -1 or placeholder values, so the row layout stays the same whether or not
        /// compliance is generated. bHasPrescribersAdvancedRole only affects the attest value of
        /// the prescriber measures (drug interaction and formulary checks). Without the role, those
        /// rows always show false instead of the stored choice.
        /// </summary>
        public DataSet GetCoreObjectivesRows(DateTime dtStart, DateTime dtEnd, List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
        {
            // DateTime.MinValue means "no start chosen". It is widened to a date before any
            // realistic record so the BETWEEN filters keep working.
            if (dtStart == DateTime.MinValue)
            {
                // dtStart is a value-type parameter, so only the local copy changes and the
                // caller's value stays as it was. The parameter dictionary is built after this
                // step, which is why ?date1 receives the widened date and not DateTime.MinValue.
                dtStart = new DateTime(1900, 1, 1);
            }

            // The same applies to an unset end date. With both unset, the range is 1900-01-01 to
            // 2900-01-01, which in practice means all records.
            if (dtEnd == DateTime.MinValue)
            {
                // Queries that shift ?date2 move with this value too. For example, the patient
                // reminders rule computes DATE_ADD(?date2, INTERVAL -6 YEAR). With the 2900 end
                // date that becomes 2894-01-01, so its young-patient test reads dob > 2894-01-01
                // whenever no end date was chosen.
                dtEnd = new DateTime(2900, 1, 1);
            }

            // The id lists must not be null, because string.Join throws on a null sequence. An
            // empty list gives an empty string, which matches choice rows saved with no selection.
            string strProvidersIds = string.Join(",", nProviderIds);
            // Both strings come from string.Join over the raw lists, in list order, with no
            // sorting and no duplicate removal. For example, [7, 3, 3] gives "7,3,3", which Get
            // treats as a different selection from "3,7". The lists themselves are passed
            // unchanged to GetQueryValue and GetPatients, which join them again for the SQL text.
            string strServiceFacilitiesIds = string.Join(",", nFacilityIds);
            // The stored choices are read once and then searched in memory by GetAttest,
            // GetExclusion and GetEnable for each measure row.
            DataSet dataSetItems = Client.ComplianceDashboardStage20141.Get(strProvidersIds, strServiceFacilitiesIds);

            // One parameter set is shared by every query below. Provider and facility filters are
            // not passed as parameters. They are spliced into the SQL text by GetQueryValue and
            // GetPatients. The ?nTablePrescriptions, ?nActionPrint and ?nActionFax values let the
            // prescription queries count a prescription as transmitted when the audit trail shows
            // it was printed or faxed.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?date1", dtStart },
                { "?date2", dtEnd },
                { "?nTablePrescriptions", Tables.TablePrescriptions },
                { "?nActionPrint", (int)Actions.ActionPrint },
                { "?nActionFax", (int)Actions.ActionFax }
            };

            // Two numbering sequences are kept. item numbers the first group of measures and item2
            // restarts at 1 for the second group, starting with Drug Formulary Checks. A row
            // written as "item = item" reuses the previous number instead of taking a new one,
            // which ties an alternative calculation to its main measure. The first group is
            // numbered as follows. CPOE and its alternative are both 1. Drug interaction is 2,
            // problem list 3, eRx 4, active medication list 5, allergy list 6 and demographics 7.
            // Vital signs and its three alternatives all share 8. Smoking status is 9, clinical
            // decision support rule 10, patient electronic access 11, clinical summaries 12 and
            // protect electronic health information 13.
            int item = 0;
            // The second group is numbered as follows. Drug formulary is 1, lab results 2, patient
            // lists 3, reminders 4, education resources 5, medication reconciliation 6, transition
            // of care 7, immunization registries 8 and syndromic surveillance 9.
            int item2 = 0;

            // All entries must have the same property names, in the same order and with the same
            // types, or the implicitly typed array will not compile. That is why constants are
            // cast to types such as (object), (bool?), (Items_2014_Stage_1?) and -1d; the casts
            // keep every entry on one shared anonymous type. In each row, noInputQuery is the
            // count that meets the measure and inputQuery is the count it is measured against.
            // complianceTarget is the required share, so 0.8 means 80 percent; for example, 40 of
            // 50 patients gives 0.8 and just meets it. A value of -1 in a count or target means
            // "not computed". A measure with cms set to null has no stored choice and always reads
            // its defaults. exclusionType switches to a text box only when compliance is
            // generated. The table is converted with ToDataSet, so renaming or adding a property
            // changes the columns the caller reads.
            return (new[]
            {
                new
                {
                    // C# evaluates the array elements in written order. This pre-increment
                    // therefore moves the local item from 0 to 1 before any later entry reads it.
                    // Every GetQueryValue and GetPatients call in the array also runs here, one
                    // database round trip after another. On the right-hand side, item is the local
                    // counter, not the property being declared. In this entry, noInputQuery counts
                    // patients whose medication entry links to a transmitted prescription.
                    // inputQuery counts patients with any qualifying medication entry in the
                    // range. resultQuery counts transmitted prescription detail rows, not
                    // patients.
                    item = ++item,
                    title = "CPOE for Medication Orders",
                    tooltip = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions written if fewer than 100",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Medications,
                    exclusionType = (!bGenerateCompliance ? Exclusion_Column_Type.Numeric : Exclusion_Column_Type.Textbox),
                    exclusionValue = (object) (!bGenerateCompliance ? "-" : ""),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.3),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (
                                        SELECT ClinicalMedications.PatientId 
                                        FROM ClinicalMedications 
                                            LEFT JOIN providers ON (providers.providerid = ClinicalMedications.providerid)
                                        WHERE ?Provider 
                                            ClinicalMedications.PatientId = Patients.PatientId 
                                            AND DATE(ClinicalMedications.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                            AND LOWER(ClinicalMedications.MedName) != 'none indicated'   
                                            AND LOWER(ClinicalMedications.MedName) != 'up to date' 
                                            AND ClinicalMedications.DeletedUserId = 0
                                            AND ClinicalMedications.PrescriptionDetailId > 0 
                                            AND ClinicalMedications.PrescriptionDetailId IN (
                                                    SELECT 
                                                        PrescriptionDetailId 
                                                    FROM 
                                                        PrescriptionDetails 
                                                    WHERE 
                                                        PrescriptionDetails.PrescriptionDetailId = ClinicalMedications.PrescriptionDetailId 
                                                        AND 
                                                        (
                                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1 AND PrescriptionCancelled = 0) 
                                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax)) 
                                                            OR Status IN('Success', 'Verified') # Success(fax), Verified(electronically) 
                                                            OR Destination = 'Print' 
                                                        )
                                                )
                                        )
                                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (
                                        SELECT ClinicalMedications.PatientId 
                                        FROM ClinicalMedications 
                                            LEFT JOIN providers ON (providers.providerid = ClinicalMedications.providerid)
                                        WHERE ?Provider 
                                            ClinicalMedications.PatientId = Patients.PatientId 
                                            AND DATE(ClinicalMedications.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                            AND LOWER(ClinicalMedications.MedName) != 'none indicated'   
                                            AND LOWER(ClinicalMedications.MedName) != 'up to date' 
                                            AND ClinicalMedications.DeletedUserId = 0)
                                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      ?strSubquery
                                      AND PatientId IN (
                                        SELECT ClinicalMedications.PatientId 
                                        FROM ClinicalMedications 
                                            LEFT JOIN providers ON (providers.providerid = ClinicalMedications.providerid)
                                        WHERE ?Provider 
                                            ClinicalMedications.PatientId = Patients.PatientId 
                                            AND DATE(ClinicalMedications.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                            AND LOWER(ClinicalMedications.MedName) != 'none indicated'   
                                            AND LOWER(ClinicalMedications.MedName) != 'up to date' 
                                            AND ClinicalMedications.DeletedUserId = 0
                                            AND ClinicalMedications.PrescriptionDetailId > 0 
                                            AND ClinicalMedications.PrescriptionDetailId IN (
                                                    SELECT 
                                                        PrescriptionDetailId 
                                                    FROM 
                                                        PrescriptionDetails 
                                                    WHERE 
                                                        PrescriptionDetails.PrescriptionDetailId = ClinicalMedications.PrescriptionDetailId 
                                                        AND 
                                                        (
                                                            (PrescriberOrderNumber != '' AND SureScriptsVerified = 1 AND PrescriptionCancelled = 0) 
                                                            OR PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax)) 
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
                                      AND PatientId IN (
                                        SELECT ClinicalMedications.PatientId 
                                        FROM ClinicalMedications 
                                            LEFT JOIN providers ON (providers.providerid = ClinicalMedications.providerid)
                                        WHERE ?Provider 
                                            ClinicalMedications.PatientId = Patients.PatientId 
                                            AND DATE(ClinicalMedications.EntryDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                            AND LOWER(ClinicalMedications.MedName) != 'none indicated'   
                                            AND LOWER(ClinicalMedications.MedName) != 'up to date' 
                                            AND ClinicalMedications.DeletedUserId = 0)
                                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = item,
                    title = "CPOE for Medication Orders - Alternative Stage 1",
                    tooltip = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions written if fewer than 100",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = false,
                    sectionId = Sections.Patients_Clinical_Information_Medications,
                    exclusionType = (!bGenerateCompliance ? Exclusion_Column_Type.Numeric : Exclusion_Column_Type.Textbox),
                    exclusionValue = (object) (!bGenerateCompliance ? "-" : ""),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.3),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Drug Interaction Check",
                    tooltip = "",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Drug_Interaction_Check),
                    enable = (bool?) null,
                    attest = (!bHasPrescribersAdvancedRole ?  false : GetAttest(dataSetItems, Items_2014_Stage_1.Drug_Interaction_Check)),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Maintain Problem List",
                    tooltip = "",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Diagnoses,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.8),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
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
                                                AND DeletedUserId = 0 
                                                AND Active = 1))
                                        ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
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
                                                AND DeletedUserId = 0 
                                                AND Active = 1))
                                        ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "ePrescribing (eRx)",
                    tooltip = "Can be excluded if fewer than 100 prescriptions are written during the reporting period or if no pharmacies within 10 miles accept eRx. \nEnter the number of prescriptions written if fewer than 100 or select yes if there are no available eRx pharmacies within 10 miles",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = false,
                    sectionId = Sections.Rx_Orders_Prescription_Writer_Prescription_History,
                    exclusionType = (!bGenerateCompliance ? Exclusion_Column_Type.Numeric : Exclusion_Column_Type.Textbox),
                    exclusionValue = (object) (!bGenerateCompliance ? "-" : ""),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.4),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR (PrescriptionDetails.Status IN('Success', 'Verified') AND PrescriptionDetails.Destination = 'Electronic/Surescripts Retail'))
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.ScheduleLevel = ''
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.ScheduleLevel = ''
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Active Medication List",
                    tooltip = "",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Medications,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.8),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Medication Allergy List",
                    tooltip = "",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Allergies,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.8),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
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
                                        AND Active = 1 
                                        AND DeletedUserId = 0 
                                        AND ( 
                                              Medication = 1 OR 
                                              Allergy = 'No Known Drug Allergies (NKDA)' OR 
                                              Allergy = 'Up to date' 
                                            ) 
                                ) 
                            ) 
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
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
                                        AND Active = 1 
                                        AND DeletedUserId = 0 
                                        AND ( 
                                              Medication = 1 OR 
                                              Allergy = 'No Known Drug Allergies (NKDA)' OR 
                                              Allergy = 'Up to date' 
                                            ) 
                                ) 
                            ) 
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Record Demographics",
                    tooltip = "",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Patient_Information,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (
                            SELECT PatientPersonalInfo.PatientId
                            FROM Patients
                                INNER JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                                INNER JOIN patientraces ON (Patients.PatientId = patientraces.PatientId)
                                INNER JOIN {SharedTablesPrefix}races ON (patientraces.RaceId = races.RaceId)
                            WHERE Patients.DOB > '1900-01-01'
                                AND LENGTH(sex) > 0
                                AND LENGTH(races.description) > 0 AND LOWER(races.description) != 'unknown'
                                AND LENGTH(`language`) > 0 AND LOWER(`language`) != 'unknown'
                                AND LENGTH(Ethnicity) > 0 AND LOWER(Ethnicity) != 'unknown'                      )
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (
                            SELECT PatientPersonalInfo.PatientId
                            FROM Patients
                                INNER JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                                INNER JOIN patientraces ON (Patients.PatientId = patientraces.PatientId)
                                INNER JOIN {SharedTablesPrefix}races ON (patientraces.RaceId = races.RaceId)
                            WHERE Patients.DOB > '1900-01-01'
                                AND LENGTH(sex) > 0
                                AND LENGTH(races.description) > 0 AND LOWER(races.description) != 'unknown'
                                AND LENGTH(`language`) > 0 AND LOWER(`language`) != 'unknown'
                                AND LENGTH(Ethnicity) > 0 AND LOWER(Ethnicity) != 'unknown'                      )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Record Vital Signs",
                    tooltip = "Can be excluded if height, weight, and blood pressure have no relevance to the scope of practice or if using one of the alternative calculations because BP or Height and Weight are out of scope",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Record_Vital_Signs),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Vital_Signs,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Record_Vital_Signs),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 2
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND bpsystolic > 0 AND bpdiastolic > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 2
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 2
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2)) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND bpsystolic > 0 AND bpdiastolic > 0 AND DATE(EntryDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 2
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = item,
                    title = "Record Vital Signs - Alternative Stage 1",
                    tooltip = "Can be excluded if height, weight, and blood pressure have no relevance to the scope of practice or if using one of the alternative calculations because BP or Height and Weight are out of scope",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Record_Vital_Signs_Alternative_Stage_1),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Vital_Signs,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Record_Vital_Signs_Alternative_Stage_1),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND (DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 < 3 OR (bpsystolic > 0 AND bpdiastolic > 0)))
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds, Items_2014_Stage_1.Record_Vital_Signs_Alternative_Stage_1)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND (DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 < 3 OR (bpsystolic > 0 AND bpdiastolic > 0)))
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = item,
                    title = "Record Vital Signs - Blood Pressure Out of Scope",
                    tooltip = "Can be excluded if height and weight have no relevance to the scope of practice or if testing on the full measure for Record Vital Signs because BP is not out of scope",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Record_Vital_Signs_Blood_Pressure_Out_of_Scope),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Vital_Signs,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Record_Vital_Signs_Blood_Pressure_Out_of_Scope),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = item,
                    title = "Record Vital Signs - Height and Weight out of Scope",
                    tooltip = "Can be excluded if there are no patients over 3 years old or blood pressure has no relevance to the scope of practice or if testing on the full measure Record Vital Signs because height and weight are not out of scope",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Record_Vital_Signs_Height_and_Weight_out_of_Scope),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Vital_Signs,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Record_Vital_Signs_Height_and_Weight_out_of_Scope),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND bpsystolic > 0 AND bpdiastolic > 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND bpsystolic > 0 AND bpdiastolic > 0)
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Record Smoking Status",
                    tooltip = "Can be excluded the practice does not see any patients 13 years old or older",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Record_Smoking_Status),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Social_History,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Record_Smoking_Status),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                      AND PatientId IN (SELECT PatientId FROM ClinicalSocialHistory WHERE DeletedUserId = 0 AND SmokingStatusId > 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                      AND PatientId IN (SELECT PatientId FROM ClinicalSocialHistory WHERE DeletedUserId = 0 AND SmokingStatusId > 0)
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Clinical Decision Support Rule",
                    tooltip = "",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Clinical_Decision_Support_Rule),
                    enable = (bool?) null,
                    attest =  GetAttest(dataSetItems, Items_2014_Stage_1.Clinical_Decision_Support_Rule),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Patient Electronic Access",
                    tooltip = "",
                    cms = (Items_2014_Stage_1?) null,
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Clinical_Summaries,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId 
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (
                            SELECT PatientId 
                            FROM PatientAppointments
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                AND DeletedUserId = 0 
                                AND Cancelled = 0 
                                AND CheckedIn = 1
                                AND ApptId IN (
                                    SELECT ApptId
                                    FROM ClinicalDocuments
                                    WHERE ActionType = 12
                                      AND NOT TransitionOfCare
                                      AND DocumentDate BETWEEN DATE(PatientAppointments.ApptDate)
                                      AND DATE(
                                        CASE DAYOFWEEK(PatientAppointments.ApptDate)
                                          WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY) # 4 days
                                          WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                          WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                        END)
                                    )
                            )
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId 
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId 
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (
                            SELECT PatientId 
                            FROM PatientAppointments 
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                AND DeletedUserId = 0 
                                AND Cancelled = 0 
                                AND CheckedIn = 1
                                AND ApptId IN (
                                    SELECT ApptId
                                    FROM ClinicalDocuments
                                    WHERE ActionType = 12
                                      AND NOT TransitionOfCare
                                      AND DocumentDate BETWEEN DATE(PatientAppointments.ApptDate)
                                      AND DATE(
                                        CASE DAYOFWEEK(PatientAppointments.ApptDate)
                                          WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY) # 4 days
                                          WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                          WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 7 DAY)
                                          WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                        END)
                                    )
                            )
                    ", @"
                    SELECT
                        COUNT(DISTINCT PatientId) AS CountPatientId 
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Clinical Summaries",
                    tooltip = "Can be excluded if there were no office visits for this provider during the attestation period",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Clinical_Summaries),
                    enable = (bool?) null,
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Clinical_Summaries,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Clinical_Summaries),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(*) AS CountTemp 
                    FROM PatientAppointments 
                    LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                    LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                    WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                        AND DeletedUserId = 0 
                        AND Cancelled = 0 
                        AND CheckedIn = 1
                        AND PatientID IN (SELECT PatientId FROM Patients WHERE DeletedUserId = 0)
                        AND 
                        ( 
                            ApptId IN 
                            ( 
                                SELECT ApptId
                                FROM ClinicalDocuments
                                WHERE ActionType IN (4, 12, 13, 15)
                                    AND NOT TransitionOfCare
                                    AND DocumentDate BETWEEN DATE(PatientAppointments.ApptDate)
                                    AND DATE(
                                        CASE DAYOFWEEK(ApptDate)
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY) # 3 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                        END) 
                            ) 
                            OR 
                            ApptId IN 
                            ( 
                                SELECT PatientApptId 
                                FROM Tasks 
                                WHERE Category = 'Send Clinical Summary to Patient' 
                                    AND Method = 'Print' 
                                    AND Status = 1 
                                    AND DeletedUserId = 0 
                                    AND Finished BETWEEN DATE(PatientAppointments.ApptDate) 
                                    AND DATE(
                                        CASE DAYOFWEEK(ApptDate)
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY) # 3 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                        END) 
                            ) 
                        ) 
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(*) AS CountTemp 
                    FROM PatientAppointments 
                    LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                    LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                    WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                        AND DeletedUserId = 0 
                        AND Cancelled = 0 
                        AND CheckedIn = 1
                        AND PatientID IN (SELECT PatientId FROM Patients WHERE DeletedUserId = 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT COUNT(*) AS CountTemp 
                    FROM PatientAppointments 
                    LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                    LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                    WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                        AND DeletedUserId = 0 
                        AND Cancelled = 0 
                        AND CheckedIn = 1
                        AND PatientID IN (SELECT PatientId FROM Patients WHERE DeletedUserId = 0)
                        AND 
                        ( 
                            ApptId IN 
                            ( 
                                SELECT ApptId
                                FROM ClinicalDocuments
                                WHERE ActionType IN (4, 12, 13, 15)
                                    AND NOT TransitionOfCare
                                    AND DocumentDate BETWEEN DATE(PatientAppointments.ApptDate)
                                    AND DATE(
                                        CASE DAYOFWEEK(ApptDate)
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY) # 3 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                        END) 
                            ) 
                            OR 
                            ApptId IN 
                            ( 
                                SELECT PatientApptId 
                                FROM Tasks 
                                WHERE Category = 'Send Clinical Summary to Patient' 
                                    AND Method = 'Print' 
                                    AND Status = 1 
                                    AND DeletedUserId = 0 
                                    AND Finished BETWEEN DATE(PatientAppointments.ApptDate) 
                                    AND DATE(
                                        CASE DAYOFWEEK(ApptDate)
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY) # 3 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 6 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 5 DAY)
                                        END) 
                            ) 
                        ) 
                    ", @"
                    SELECT COUNT(*) AS CountTemp 
                    FROM PatientAppointments 
                    LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                    LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                    WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                        AND DeletedUserId = 0 
                        AND Cancelled = 0 
                        AND CheckedIn = 1
                        AND PatientID IN (SELECT PatientId FROM Patients WHERE DeletedUserId = 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = false
                },
                new
                {
                    item = ++item,
                    title = "Protect Electronic Health Information",
                    tooltip = "",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Protect_Electronic_Health_Information),
                    enable = (bool?) null,
                    attest =  GetAttest(dataSetItems, Items_2014_Stage_1.Protect_Electronic_Health_Information),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = false
                },
                new
                {
                    item = ++item2,
                    title = "Drug Formulary Checks",
                    tooltip = "Can be excluded if fewer than 100 prescriptions are written in the reporting time period",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Drug_Formulary_Checks),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Drug_Formulary_Checks),
                    attest = (!bHasPrescribersAdvancedRole ?  false : GetAttest(dataSetItems, Items_2014_Stage_1.Drug_Formulary_Checks)),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = (!bGenerateCompliance ? Exclusion_Column_Type.Numeric : Exclusion_Column_Type.Textbox),
                    exclusionValue = (object) (!bGenerateCompliance ? "-" : ""),
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions  AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds)),
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Clinical Lab-Test Results",
                    tooltip = "Can be excluded if there are no lab orders",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Clinical_Lab_Test_Results),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Clinical_Lab_Test_Results),
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Rx_Orders_Orders_Requisitions,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Clinical_Lab_Test_Results),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.4),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(Orders.OrderId) AS CountOrderId
                    FROM Patients
                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        LEFT JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId 
                    WHERE ?Provider
                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        AND Patients.DeletedUserId = 0
                        AND OrderTemplates.TemplateType != 1
                        AND OrderServices.ReceivedUserId > 0", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(Orders.OrderId) AS CountOrderId
                    FROM Patients
                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        LEFT JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId 
                    WHERE ?Provider
                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        AND Patients.DeletedUserId = 0
                        AND OrderTemplates.TemplateType != 1", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT COUNT(Orders.OrderId) AS CountOrderId
                    FROM Patients
                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        LEFT JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId 
                    WHERE ?Provider
                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        AND Patients.DeletedUserId = 0
                        AND OrderTemplates.TemplateType != 1
                        AND OrderServices.ReceivedUserId > 0", @"
                    SELECT COUNT(Orders.OrderId) AS CountOrderId
                    FROM Patients
                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        LEFT JOIN OrderServices ON OrderServices.OrderId=Orders.OrderId 
                    WHERE ?Provider
                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                        AND Patients.DeletedUserId = 0
                        AND OrderTemplates.TemplateType != 1", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Patient Lists",
                    tooltip = "",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Patient_Lists),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Patient_Lists),
                    attest = GetAttest(dataSetItems, Items_2014_Stage_1.Patient_Lists),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Patient Reminders",
                    tooltip = "Can be excluded if no patients 65 or older or 5 or younger exist in JaltaLio",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Patient_Reminders),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Patient_Reminders),
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Patient_Information,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Patient_Reminders),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.2),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(*) AS CountTemp
                    FROM patients
                    WHERE DeletedUserId = 0
                        AND dob > '1900-01-01'
                        AND (dob > DATE_ADD(?date2, INTERVAL -6 YEAR) OR dob <= DATE_ADD(?date1, INTERVAL -65 YEAR))
                        AND PatientId IN (
                            SELECT PatientId 
                            FROM patientclinicalreminders 
                                INNER JOIN ClinicalReminders ON (patientclinicalreminders.ClinicalReminderId = ClinicalReminders.ClinicalReminderId) 
                            WHERE ClinicalReminders.ComplianceDashboard 
                                AND patientclinicalreminders.DeletedUserId = 0 
                                AND patientclinicalreminders.Status = 'Completed' 
                                AND DATE(patientclinicalreminders.CompletedDate) BETWEEN ?date1 AND ?date2)
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(*) AS CountTemp
                    FROM patients
                    WHERE DeletedUserId = 0
                        AND dob > '1900-01-01'
                        AND (dob > DATE_ADD(?date2, INTERVAL -6 YEAR) OR dob <= DATE_ADD(?date1, INTERVAL -65 YEAR))
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT COUNT(*) AS CountTemp
                    FROM patients
                    WHERE DeletedUserId = 0
                        AND dob > '1900-01-01'
                        AND (dob > DATE_ADD(?date2, INTERVAL -6 YEAR) OR dob <= DATE_ADD(?date1, INTERVAL -65 YEAR))
                        AND PatientId IN (
                            SELECT PatientId 
                            FROM patientclinicalreminders 
                                INNER JOIN ClinicalReminders ON (patientclinicalreminders.ClinicalReminderId = ClinicalReminders.ClinicalReminderId) 
                            WHERE ClinicalReminders.ComplianceDashboard 
                                AND patientclinicalreminders.DeletedUserId = 0 
                                AND patientclinicalreminders.Status = 'Completed' 
                                AND DATE(patientclinicalreminders.CompletedDate) BETWEEN ?date1 AND ?date2)
                    ", @"
                    SELECT COUNT(*) AS CountTemp
                    FROM patients
                    WHERE DeletedUserId = 0
                        AND dob > '1900-01-01'
                        AND (dob > DATE_ADD(?date2, INTERVAL -6 YEAR) OR dob <= DATE_ADD(?date1, INTERVAL -65 YEAR))
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Patient-Specific Educational Resources",
                    tooltip = "",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Patient_Specific_Educational_Resources),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Patient_Specific_Educational_Resources),
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Patient_Communications_Educational_Handouts,
                    exclusionType = Exclusion_Column_Type.Numeric,
                    exclusionValue = (object) "",
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.1),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND (
                            PatientId IN (SELECT DISTINCT PatientId FROM ClinicalDiagnoses WHERE DeletedUserId = 0 AND CDiagnosisId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 6 AND (ActionType = 4 OR ActionType = 18))) OR
                            PatientId IN (SELECT DISTINCT PatientId FROM ClinicalMedications WHERE DeletedUserId = 0 AND CMedicationId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 33 AND (ActionType = 4 OR ActionType = 18))) OR
                            PatientId IN (SELECT DISTINCT PatientId FROM PatientHandouts WHERE DeletedUserId = 0) OR 
                            PatientId IN (SELECT DISTINCT PatientId FROM PatientHandouts WHERE DeletedUserId = 0 AND ClinicalDocumentId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (4, 5, 6))) OR 
                            PatientId IN (SELECT DISTINCT PatientId FROM Prescriptions INNER JOIN PrescriptionDetails ON(PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId) WHERE DeletedUserId = 0 AND PrescriptionDetails.`PrintLeaflet` = 'T')
                        )
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND (
                            PatientId IN (SELECT DISTINCT PatientId FROM ClinicalDiagnoses WHERE DeletedUserId = 0 AND CDiagnosisId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 6 AND (ActionType = 4 OR ActionType = 18))) OR
                            PatientId IN (SELECT DISTINCT PatientId FROM ClinicalMedications WHERE DeletedUserId = 0 AND CMedicationId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 33 AND (ActionType = 4 OR ActionType = 18))) OR
                            PatientId IN (SELECT DISTINCT PatientId FROM PatientHandouts WHERE DeletedUserId = 0) OR 
                            PatientId IN (SELECT DISTINCT PatientId FROM PatientHandouts WHERE DeletedUserId = 0 AND ClinicalDocumentId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (4, 5, 6))) OR 
                            PatientId IN (SELECT DISTINCT PatientId FROM Prescriptions INNER JOIN PrescriptionDetails ON(PrescriptionDetails.PrescriptionId = Prescriptions.PrescriptionId) WHERE DeletedUserId = 0 AND PrescriptionDetails.`PrintLeaflet` = 'T')
                        )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Medication Reconciliation",
                    tooltip = "May be excluded if no transitions of care occur during the reporting period",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Medication_Reconciliation),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Medication_Reconciliation),
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Medications,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Medication_Reconciliation),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                                      AND PatientId IN (
                                                SELECT
                                                    ClinicalMedications.PatientId
                                                FROM
                                                    ClinicalMedications
                                                WHERE
                                                    ClinicalMedications.PatientId = Patients.PatientId 
                                                    AND LOWER(ClinicalMedications.MedName) = 'up to date'
                                                    AND ClinicalMedications.DeletedUserId = 0 
                                      )
                                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                                    SELECT
                                        COUNT(*) AS CountTemp
                                    FROM Patients
                                    WHERE DeletedUserId = 0
                                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                                      AND PatientId IN (
                                                SELECT
                                                    ClinicalMedications.PatientId
                                                FROM
                                                    ClinicalMedications
                                                WHERE
                                                    ClinicalMedications.PatientId = Patients.PatientId 
                                                    AND LOWER(ClinicalMedications.MedName) = 'up to date'
                                                    AND ClinicalMedications.DeletedUserId = 0 
                                      )
                                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Transition of Care Summary",
                    tooltip = "Can be excluded if the provider does not transfer a patient to another setting or refer a patient to another provider during the reporting period",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Transition_of_Care_Summary),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Transition_of_Care_Summary),
                    attest = (object) null,
                    exclusion = true,
                    sectionId = Sections.Patients_Clinical_Information_Medications,
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Transition_of_Care_Summary),
                    complianceTarget = (!bGenerateCompliance ? -1 : 0.5),
                    noInputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                        AND Patients.PatientId IN (
                            SELECT DISTINCT PatientId
                            FROM ClinicalDocuments
                            WHERE ActionType IN (4, 12, 15)
                                AND TransitionOfCare
                                AND DocumentDate BETWEEN DATE(?date1) AND DATE_ADD(DATE(?date2), INTERVAL 1 DAY)
                        )
                    ", parameters, nProviderIds, nFacilityIds)),
                    inputQuery = (!bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    resultQuery = -1,
                    noInputPatients = (!bGenerateCompliance ? new[]{new { patientId = -1, name = "" } } : GetPatients(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                        AND Patients.PatientId IN (
                            SELECT DISTINCT PatientId
                            FROM ClinicalDocuments
                            WHERE ActionType IN (4, 12, 15)
                                AND TransitionOfCare
                                AND DocumentDate BETWEEN DATE(?date1) AND DATE_ADD(DATE(?date2), INTERVAL 1 DAY)
                        )
                    ", @"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds)),
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Immunization Registries Data Submission",
                    tooltip = "Can be excluded if the provider does not perform any immunizations during the reporting period, there is no immunization registry that has the capacity to receive the information electronically, or it is prohibited",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Immunization_Registries_Data_Submission),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Immunization_Registries_Data_Submission),
                    attest = GetAttest(dataSetItems, Items_2014_Stage_1.Immunization_Registries_Data_Submission),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Immunization_Registries_Data_Submission),
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = true
                },
                new
                {
                    item = ++item2,
                    title = "Syndromic Surveillance Data Submission",
                    tooltip = "Can be excluded if no syndromic information is recorded during reporting period, such information is not submitted to any public health agency that has the capacity to receive it electronically, or if it's prohibited",
                    cms = new Items_2014_Stage_1?(Items_2014_Stage_1.Syndromic_Surveillance_Data_Submission),
                    enable = GetEnable(dataSetItems, Items_2014_Stage_1.Syndromic_Surveillance_Data_Submission),
                    attest = GetAttest(dataSetItems, Items_2014_Stage_1.Syndromic_Surveillance_Data_Submission),
                    exclusion = false,
                    sectionId = default(Sections),
                    exclusionType = Exclusion_Column_Type.label,
                    exclusionValue = GetExclusion(dataSetItems, Items_2014_Stage_1.Syndromic_Surveillance_Data_Submission),
                    complianceTarget = -1d,
                    noInputQuery = -1,
                    inputQuery = -1,
                    resultQuery = -1,
                    noInputPatients = (object) new[]{new { patientId = -1, name = "" } },
                    multiPatientIds = true
                }
            }).ToDataSet();
        }

        /// <summary>
        /// Returns true when a choice row exists for this item and this exact provider and facility
        /// string pair. This check decides between UPDATE and INSERT in Update.
        /// </summary>
        public bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Only whether a row exists matters, so selecting the single item column is enough.
            // The key has three parts: the item number, the provider string and the facility
            // string. Each part is matched by equality, so "3,7" and "3, 7" are treated as two
            // different keys.
            string strQuery = "SELECT item FROM ComplianceDashboardStage20141 WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

            // The names set below must match the ?Item, ?Providers and ?ServiceFacilities
            // placeholders in the statement above, one for one.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // nItem is compared with the Item column. GetAttest, GetExclusion and GetEnable later
            // compare that same column with (int) of an Items_2014_Stage_1 value. Callers must
            // therefore pass that integer, or a saved choice will never show on the dashboard.
            parameters["?Item"] = nItem;
            // The strings are bound exactly as given. A choice saved here is only found by Get if
            // the strings written now equal, character for character, the ones Get later receives.
            parameters["?Providers"] = strProvidersIds;
            parameters["?ServiceFacilities"] = strServiceFacilitiesIds;

            // A null row is read as "no match". Any number of matching rows gives true, because
            // only the presence of the first one is checked.
            DataRow dataRowItem = Client.GetDataRow(strQuery, parameters);

            // A true result sends Update down the UPDATE branch, and false sends it to Insert.
            // This check is the only thing that decides between the two.
            if (dataRowItem != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a choice row. The provider and facility strings become part of the key that Get,
        /// ExistsItem and Update later match exactly. Returns the result of Client.Execute.
        /// </summary>
        public int Insert(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // All six columns are written in one statement. Item, Providers and ServiceFacilities
            // form the lookup key the other methods use, and the three flags are stored as passed
            // in.
            string strQuery = "INSERT INTO ComplianceDashboardStage20141 (Item, Attest, Enable, Exclusion, Providers, ServiceFacilities) "
                            + "VALUES (?Item, ?Attest, ?Enable, ?Exclusion, ?Providers, ?ServiceFacilities);"
                            ;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The same item-number rule as in ExistsItem applies. The value must be the
            // Items_2014_Stage_1 member as an int, because that is what the dashboard lookups
            // compare against.
            parameters["?Item"] = nItem;
            // All three flags are saved for every item, even where the dashboard row reads only
            // one of them. GetAttest, GetEnable and GetExclusion each read back their own column
            // with Convert.ToBoolean.
            parameters["?Attest"] = bAttest;
            parameters["?Enable"] = bEnable;
            parameters["?Exclusion"] = bExclusion;
            // These two strings become part of the row's key. A row saved with "" is the one Get
            // finds for a null selection, because Get binds null as "".
            parameters["?Providers"] = strProvidersIds;
            parameters["?ServiceFacilities"] = strServiceFacilitiesIds;

            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Saves choices as an upsert keyed by item, providers and facilities. An existing row is
        /// overwritten; otherwise a new row is inserted.
        /// </summary>
        public void Update(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Every call rewrites all three flags, on both the UPDATE and the INSERT path. A
            // caller that wants to change only Attest must also pass the current Enable and
            // Exclusion values, or those columns take whatever values it passes.
            if (ExistsItem(nItem, strProvidersIds, strServiceFacilitiesIds))
            {
                // The WHERE clause uses the same three-part key as ExistsItem, so the row the
                // check found is the row this statement changes. If several rows share the key,
                // all of them receive the same three values.
                string strQuery = "UPDATE ComplianceDashboardStage20141 SET Attest = ?Attest, Enable = ?Enable, Exclusion = ?Exclusion WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

                // This dictionary is local to the UPDATE branch. It holds the same key values that
                // ExistsItem has just checked, plus the three flags.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters["?Attest"] = bAttest;
                parameters["?Enable"] = bEnable;
                parameters["?Exclusion"] = bExclusion;
                parameters["?Item"] = nItem;
                parameters["?Providers"] = strProvidersIds;
                parameters["?ServiceFacilities"] = strServiceFacilitiesIds;

                Client.Execute(strQuery, parameters);
            }
            else
            {
                // Insert is reached through Client.ComplianceDashboardStage20141 and not on this
                // instance, and its return value is dropped. Update therefore reports no
                // affected-row count on either path.
                Client.ComplianceDashboardStage20141.Insert(nItem, bAttest, bEnable, bExclusion, strProvidersIds, strServiceFacilitiesIds);
            }
        }

        /// <summary>
        /// Runs one count query after splicing in the provider and facility filters. Empty or null
        /// id lists remove the placeholders, so no filter is applied. Each replacement ends in "AND
        /// " so the next condition follows it. For example, providers [3, 7] give "
        /// Providers.ProviderId IN (3,7) AND ". The placeholders are matched together with their
        /// leading space, so a query must write " ?Provider", " ?Facility" and " ?strSubquery" with
        /// a space before each. Otherwise the literal text reaches MySQL as-is.
        /// </summary>
        private int GetQueryValue(string query,
            Dictionary<string, object> parameters,
            List<int> nProviderIds,
            List<int> nFacilityIds,
            Items_2014_Stage_1 itemType = Items_2014_Stage_1.None)
        {
            // An empty string means "no filter". Each list stays empty unless its id list has at
            // least one element.
            string providerList = "";
            // facilityList follows the same rule for facility ids. An empty value removes the
            // facility placeholders without adding any condition.
            string facilityList = "";
            // This filter keeps only patients with at least one appointment between ?date1 and
            // ?date2 that is checked in, not cancelled and not deleted. Providers and facilities
            // are joined by name: PatientAppointments.Provider to Providers.Provider, and Facility
            // to ServiceFacilities.Name. The id filters spliced in below therefore test the
            // provider and facility rows matched that way. Because the filter names ?date1 and
            // ?date2, any query using ?strSubquery needs both keys in the shared dictionary.
            string dateFilter = "AND PatientID IN " +
                                "(SELECT PatientId " +
                                "FROM PatientAppointments " +
                                "LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider " +
                                "LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name " +
                                "WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) " +
                                "AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";

            // A null list is accepted here and treated like an empty one, so the filter is simply
            // left out.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // The ids are ints, so the joined text holds only digits, minus signs and commas,
                // for example "3,7". It goes straight into an IN list as literal SQL text, not as
                // a bound parameter.
                providerList = string.Join(",", nProviderIds);
            }

            // Facilities follow the same rule: a null or empty list means no facility filter in
            // any of the replacements below.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                facilityList = string.Join(",", nFacilityIds);
            }

            // The appointment subquery is filled in before it is inserted into the query, so it
            // carries the same provider and facility filter as the outer query.
            dateFilter = dateFilter.Replace(" ?Provider", (providerList != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", providerList) : ""));
            // Example: with providers [3] and no facilities, the filter's WHERE first becomes
            // "WHERE Providers.ProviderId IN (3) AND  ?Facility DATE(...". The empty facility
            // replacement then drops " ?Facility", which leaves "WHERE Providers.ProviderId IN (3)
            // AND  DATE(...". With both lists empty, the result is "WHERE DATE(...".
            dateFilter = dateFilter.Replace(" ?Facility", (facilityList != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", facilityList) : ""));
            // Templates that write ?strSubquery get the patients-seen-in-period filter. Templates
            // without it, such as the patient reminders and medication reconciliation ones, are
            // not narrowed by appointment, provider or facility, because they write neither
            // ?Provider nor ?Facility.
            query = query.Replace(" ?strSubquery", dateFilter);
            // The inserted filter has no placeholders left, so each placeholder in the final text
            // is resolved exactly once. A template that writes ?Provider must join a providers
            // table the spliced "Providers.ProviderId" can refer to. A template that writes
            // ?Facility must likewise join servicefacilities.
            query = query.Replace(" ?Provider", (providerList != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", providerList) : ""));
            // Example: facilities [2, 5], no providers, and the fragment "WHERE ?Provider
            // ?Facility DATE(PrescribedDate)". The empty provider replacement gives "WHERE
            // ?Facility DATE(...". The facility replacement then gives "WHERE
            // ServiceFacilities.servicefacilityid IN (2,5) AND  DATE(PrescribedDate)".
            query = query.Replace(" ?Facility", (facilityList != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", facilityList) : ""));

            // Other text, such as {SharedTablesPrefix} in the demographics template, is left
            // exactly as written by this method. Only the three placeholders change before the
            // query and the shared dictionary go to Client.GetValue<int>. Any key the template
            // does not name is simply not used by that query.
            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Lists patients who are in the denominator query but not in the numerator query. This is
        /// done by rewriting each count query into an id query. The rewrite uses exact text matches
        /// on the SELECT heads listed below, so a count written any other way stays a count.
        /// </summary>
        private object GetPatients(string numeratorQuery,
            string denominatorQuery,
            Dictionary<string, object> parameters,
            List<int> nProviderIds,
            List<int> nFacilityIds)
        {
            // The convention is the same as in GetQueryValue: an empty list string means that part
            // of the filter is left out of both queries.
            string providerList = "";
            string facilityList = "";
            // This text must stay identical to the filter in GetQueryValue. Otherwise a row's
            // patient list would come from a different set of patients than its numerator and
            // denominator counts.
            string dateFilter = "AND PatientID IN " +
                                "(SELECT PatientId " +
                                "FROM PatientAppointments " +
                                "LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider " +
                                "LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name " +
                                "WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) " +
                                "AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";

            // A null or empty provider list leaves the provider filter out, exactly as in
            // GetQueryValue.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // The ids are joined without spaces, for example [3, 7] becomes "3,7", and spliced
                // in as literal text.
                providerList = string.Join(",", nProviderIds);
            }

            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                facilityList = string.Join(",", nFacilityIds);
            }

            // The appointment filter is completed once and then inserted into both queries, so the
            // numerator and the denominator see the same patients-seen-in-period set.
            dateFilter = dateFilter.Replace(" ?Provider", (providerList != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", providerList) : ""));
            // This is the facility part of the filter. When it is empty, only the placeholder and
            // its leading space are removed.
            dateFilter = dateFilter.Replace(" ?Facility", (facilityList != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", facilityList) : ""));
            // The numerator's placeholders are filled in the same order as in GetQueryValue:
            // ?strSubquery first, then ?Provider and ?Facility.
            numeratorQuery = numeratorQuery.Replace(" ?strSubquery", dateFilter);
            // The provider text is the same as the one GetQueryValue writes, so each patient list
            // is filtered exactly like the counts beside it.
            numeratorQuery = numeratorQuery.Replace(" ?Provider", (providerList != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", providerList) : ""));
            numeratorQuery = numeratorQuery.Replace(" ?Facility", (facilityList != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", facilityList) : ""));
            // The denominator gets identical treatment. The final list comes from comparing the
            // two queries, so a filter present in only one of them would change which patients
            // appear.
            denominatorQuery = denominatorQuery.Replace(" ?strSubquery", dateFilter);
            denominatorQuery = denominatorQuery.Replace(" ?Provider", (providerList != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", providerList) : ""));
            denominatorQuery = denominatorQuery.Replace(" ?Facility", (facilityList != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", facilityList) : ""));

            // From here on, the count heads are turned into id selects. Replace changes every
            // occurrence, so the same head inside a nested subquery would be rewritten too.
            // Example: "SELECT COUNT(*) AS CountTemp FROM Patients WHERE ..." becomes "SELECT
            // PatientId FROM Patients WHERE ...", which returns one row per patient the count
            // would have included.
            numeratorQuery = numeratorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // The denominator head is rewritten the same way. Both queries then return patient ids
            // in their first column, which the else branch below reads by position.
            denominatorQuery = denominatorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // A head that sums CountTemp becomes DISTINCT(PatientId), so each patient id is
            // returned once instead of a single summed number.
            numeratorQuery = numeratorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            denominatorQuery = denominatorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            // The table prefix is kept because the template with this head joins
            // PatientPersonalInfo, which also has a PatientID column. A bare PatientId there would
            // be ambiguous to the database.
            numeratorQuery = numeratorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // The DISTINCT is dropped in this rewrite. A repeated id would not change the IN lists
            // built below, so the result is the same either way.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            // The qualified form keeps its prefix for the same reason as above: a joined table
            // with its own PatientId column would otherwise make the column ambiguous.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // Exactly one of the two branches below fills this string, and it runs once at the
            // end.
            string strPatientsQuery = "";

            // Lab order queries are compared per order, not per patient. A patient is listed when
            // at least one of their orders has no received match, even if other orders were
            // received.
            if (numeratorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0 && denominatorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0)
            {
                // The rewritten heads select the patient id first and the order id second. The
                // join relies on both columns being present.
                numeratorQuery = numeratorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                // The IndexOf tests above run on the original head text and must come before these
                // rewrites, because afterwards that text is gone. The tests use > 0, which holds
                // because every template starts with a line break and spaces, so the head is never
                // at position 0. Both queries are then nested whole inside one statement and are
                // not run separately.
                denominatorQuery = denominatorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");

                // The denominator lists every qualifying order with its patient. The LEFT JOIN
                // looks for the same patient and order among the received orders, and IS NULL
                // keeps those with no match. Example: patient 5 has orders 10 and 11, and only
                // order 10 has a received service. Order 11 finds no match, so patient 5 appears,
                // and DISTINCT keeps them to one row even if several of their orders are
                // unmatched.
                strPatientsQuery = "SELECT DISTINCT " +
                                    "Patients.PatientId, " +
                                    "LastName, " +
                                    "FirstName " +
                                "FROM Patients " +
                                "INNER JOIN  (" + denominatorQuery + ") AllOrders ON Patients.PatientId = AllOrders.PatientId " +
                                "LEFT JOIN(" + numeratorQuery + ") ReceivedOrders ON AllOrders.PatientId = ReceivedOrders.PatientId AND AllOrders.OrderId = ReceivedOrders.OrderId " +
                                "WHERE ReceivedOrders.OrderId IS NULL " +
                                "ORDER BY LastName, FirstName" +
                                "";
            }
            else
            {
                // Outside the order case, the first column of each rewritten query is read as a
                // patient id. The heads above are rewritten to put PatientId there.
                string orderList = "";
                // Both lists hold the first column of each result row, which after the head
                // rewrites is the patient id. receivedOrderList collects the numerator's ids.
                string receivedOrderList = "";
                // The denominator runs first, with the shared parameters. Repeated ids are kept as
                // returned, for example when a template counts appointment rows as the clinical
                // summaries one does. Repeats do not change what an IN list matches.
                DataTable dataTable = Client.GetDataTable(denominatorQuery, parameters);

                // A null or empty result leaves orderList empty. The "0" rule below then turns it
                // into a list that matches no real patient.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // Each row adds one id, in the order the database returns them. That order
                    // does not matter inside an IN list.
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // The id is read by position, not by name. Convert.ToInt32 throws on a
                        // DBNull value, so the first column of these rewritten queries must never
                        // be NULL.
                        int nOrderIdTemp = Convert.ToInt32(dataRow[0]);

                        // The separator goes before every id except the first. For example, ids 4,
                        // 9 and 12 build "4", then "4, 9", then "4, 9, 12".
                        if (orderList != "")
                        {
                            orderList += ", ";
                        }

                        // The int is appended as its decimal text, so only digits and an optional
                        // minus sign enter the SQL.
                        orderList += nOrderIdTemp;
                    }
                }

                // The numerator runs second, reusing the same variable. The earlier table is no
                // longer needed once its ids are in orderList.
                dataTable = Client.GetDataTable(numeratorQuery, parameters);

                // The same collection as above, this time into receivedOrderList. A null or empty
                // result leaves that list empty.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int nOrderIdTemp = Convert.ToInt32(dataRow[0]);

                        if (receivedOrderList != "")
                        {
                            receivedOrderList += ", ";
                        }

                        // The same decimal-text append as for orderList, with ", " between ids.
                        receivedOrderList += nOrderIdTemp;
                    }
                }

                // An empty list is replaced by "0" so that "IN ()" never reaches MySQL as invalid
                // syntax.
                if (orderList == "") { orderList = "0"; }
                // Trace: if the numerator is empty, the clause becomes NOT IN (0), which removes
                // nothing except a patient id of 0. If the denominator is empty, IN (0) can only
                // match a row with id 0. Such a row is dropped later by the nPatientId > 0 check,
                // so the result is just the placeholder.
                if (receivedOrderList == "") { receivedOrderList = "0"; }

                // This selects patients in the denominator but not in the numerator, ordered by
                // name. Example: denominator ids 4, 9 and 12 with numerator id 9 give patients 4
                // and 12, each listed once even if their id repeats in the list.
                strPatientsQuery = "SELECT " +
                                        "PatientId, " +
                                        "LastName, " +
                                        "FirstName " +
                                    "FROM Patients " +
                                    "WHERE PatientId IN (" + orderList + ") AND " +
                                          "PatientId NOT IN (" + receivedOrderList + ") " +
                                    "ORDER BY LastName, FirstName " +
                                    "";
            }

            // The query runs with the shared parameters. In the order branch, the nested queries
            // still contain ?date1 and ?date2 and need them. In the else branch, the text holds
            // only literal ids.
            DataTable dataTablePatients = Client.GetDataTable(strPatientsQuery, parameters);
            // The result always starts with the {-1, ""} placeholder entry. Real patients follow
            // in last-name, first-name order, and ids of 0 or below are skipped.
            var nPatientIds = new[] { new { patientId = -1, name = "" } };

            // A null or empty result returns just the placeholder. That is the same value the
            // dashboard uses when compliance is not generated, so callers always receive a list
            // that starts with the placeholder.
            if (dataTablePatients != null && dataTablePatients.Rows.Count > 0)
            {
                // Rows arrive sorted by last name and then first name, and the list keeps that
                // order after the placeholder.
                foreach (DataRow dataRow in dataTablePatients.Rows)
                {
                    // Columns are read by name here, unlike the position-based reads above. The
                    // final query in both branches selects PatientId, LastName and FirstName.
                    int nPatientId = Convert.ToInt32(dataRow["PatientId"]);
                    // Convert.ToString turns a DBNull name into an empty string, so a missing name
                    // does not throw. It just drops out of the formatted name below.
                    string strLastName = Convert.ToString(dataRow["LastName"]);
                    string strFirstName = Convert.ToString(dataRow["FirstName"]);
                    // The display name starts as the last name. The first name and the comma are
                    // added only for ids that pass the check below.
                    string strPatientName = strLastName;

                    // Ids of 0 or below are dropped. The "0" filler from the IN lists and any
                    // negative id never reach the list, so the -1 placeholder stays the only entry
                    // of its kind.
                    if (nPatientId > 0)
                    {
                        // The comma is added only when both parts are present. For example,
                        // "Smith" and "Ann" give "Smith, Ann", and a missing first name gives just
                        // "Smith".
                        if (strPatientName != string.Empty && strFirstName != string.Empty) { strPatientName += ", "; }
                        // Example: an empty last name with first name "Ann" gives "Ann" with no
                        // comma. If both names are empty, the entry has an empty name.
                        strPatientName += strFirstName;

                        // Arrays cannot grow, so for each patient the array is copied into a list,
                        // one entry is added, and the list is copied back. The new entry has the
                        // same property names, types and order as the placeholder, so C# treats it
                        // as the same anonymous type and Add compiles.
                        var nPatientIdsTemp = nPatientIds.ToList();
                        // The entry is appended at the end, after the placeholder and the patients
                        // already added.
                        nPatientIdsTemp.Add(new { patientId = nPatientId, name = strPatientName });
                        nPatientIds = nPatientIdsTemp.ToArray();
                    }
                }
            }

            // The list is returned as object. Each row in GetCoreObjectivesRows either takes this
            // value or casts its placeholder array to object, which keeps noInputPatients the same
            // type across all the anonymous rows.
            return nPatientIds;
        }

        /// <summary>
        /// Returns the stored Attest value of the first row for this item. It returns false when
        /// there is no row or no table. Rows are matched on the enum's integer value.
        /// </summary>
        private object GetAttest(DataSet dataSetItems, Items_2014_Stage_1 item)
        {
            // The return type is object, not bool, because the attest property in
            // GetCoreObjectivesRows is typed object so that other rows can hold null. A null
            // DataSet, or one with no tables, gives false.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // Only Tables[0] is scanned, in row order.
                foreach (DataRow dataRow in dataSetItems.Tables[0].Rows)
                {
                    // The Item column is compared with the enum's integer value. A DBNull Item
                    // would make Convert.ToInt32 throw before any later row is checked.
                    if (Convert.ToInt32(dataRow["Item"]) == (int)item)
                    {
                        // The first match wins, and later rows for the same item are ignored. For
                        // a numeric Attest column, any nonzero value reads as true.
                        return Convert.ToBoolean(dataRow["Attest"]);
                    }
                }
            }

            // When no row matches, the result is false, so an item that was never saved shows as
            // not attested.
            return false;
        }

        /// <summary>
        /// Returns the stored Exclusion value using the same matching rules as GetAttest, with
        /// false as the default.
        /// </summary>
        private object GetExclusion(DataSet dataSetItems, Items_2014_Stage_1 item)
        {
            // The null checks and the scan are the same as in GetAttest; only the column read on a
            // match differs.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dataRow in dataSetItems.Tables[0].Rows)
                {
                    // Items are matched on their integer value, as in GetAttest, and a DBNull Item
                    // throws in the same way.
                    if (Convert.ToInt32(dataRow["Item"]) == (int)item)
                    {
                        // The boxed bool goes into exclusionValue. Other rows fill that property
                        // with strings such as "" or "-", which is why the return type is object.
                        return Convert.ToBoolean(dataRow["Exclusion"]);
                    }
                }
            }

            // An item with no saved row shows as not excluded.
            return false;
        }

        /// <summary>
        /// Returns the stored Enable value using the same matching rules as GetAttest. The default
        /// is false rather than null, even though the return type is nullable.
        /// </summary>
        private bool? GetEnable(DataSet dataSetItems, Items_2014_Stage_1 item)
        {
            // The scan is the same as in GetAttest and GetExclusion. The bool? return type matches
            // the enable property, which rows without a stored choice set to null directly.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dataRow in dataSetItems.Tables[0].Rows)
                {
                    // Matching on the integer value, with the same DBNull behavior as the other
                    // lookups.
                    if (Convert.ToInt32(dataRow["Item"]) == (int)item)
                    {
                        // The first match wins, as in GetAttest, and any later duplicate rows are
                        // ignored.
                        return Convert.ToBoolean(dataRow["Enable"]);
                    }
                }
            }

            // Rows that call GetEnable therefore show false for a never-saved item. Rows that set
            // enable themselves show null, so the two groups differ for the same saved state.
            return false;
        }

        /// <summary>
        /// Reads a parameter converted to T with Convert.ChangeType. Returns default(T) when the
        /// dictionary, the key or the value is missing.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            // All three checks must pass before any conversion. ContainsKey runs before the
            // indexer, so a missing key gives default(T) instead of a KeyNotFoundException.
            // Example: with the shared dictionary, GetValue<DateTime>(parameters, "?date1")
            // returns the start date after the 1900 widening.
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                // Convert.ChangeType needs a value that can be converted to T. A value that
                // cannot, such as a DateTime requested as int, throws instead of returning
                // default(T).
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }

            // The result is default(T): null for reference types, 0 for int and false for bool.
            return default(T);
        }
    }
}
