/*
 * Builds a compliance dashboard as a DataSet of fixed measure rows, and keeps each row's saved
 * attest, enable and exclusion choices in the ComplianceDashboardStage20151 table. That table is
 * keyed by an item code plus comma-joined provider and facility id strings. GetCoreObjectivesRows
 * reads the saved choices once through Get, then builds the rows, looking up flags with GetAttest
 * and GetExclusion in that one DataSet. When compliance generation is requested, each numeric cell
 * comes from GetQueryValue and each patient list from GetPatients; both turn text placeholders for
 * provider, facility and appointment filters into SQL before running it. Update saves a choice by
 * calling ExistsItem first and then running either an UPDATE or Insert, so all of them must be
 * given identical id strings for the same selection.
 */
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every method reaches the database through the Client member inherited from DataAccessObject.
    /// Inside GetCoreObjectivesRows and Update, Get and Insert are called through
    /// Client.ComplianceDashboardStage20151 rather than on this instance, so those calls go to
    /// whatever object that member returns.
    /// </summary>
    public class ComplianceDashboardStage20151 : DataAccessObject, IComplianceDashboardStage20151
    {
        /// <summary>
        /// Returns the stored attest, enable and exclusion rows for one exact provider and facility
        /// combination. A null id string is looked up as "", which matches rows saved with no
        /// selection.
        /// </summary>
        public DataSet Get(string strProvidersIds, string strServiceFacilitiesIds)
        {
            // SELECT * brings back every stored column. GetAttest, GetExclusion and GetEnable
            // later read the Item, Attest, Exclusion and Enable columns by name, so those column
            // names must stay in the table. Both key columns are matched with plain equality, so a
            // row saved under "3,7" is not returned for "3, 7".
            string strQuery = "SELECT * FROM ComplianceDashboardStage20151 WHERE Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
            // Because null becomes "" here, a lookup from GetCoreObjectivesRows with empty id
            // lists (which string.Join turns into "") and a direct call with null ids both search
            // for the same key.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                        {
                            {"?Providers", strProvidersIds ?? ""},
                            {"?ServiceFacilities", strServiceFacilitiesIds ?? ""}
                        };

            // The flag lookups below read only the first table of this result. An empty result
            // makes each of them fall back to false.
            return Client.GetDataSet(strQuery, dictionary);
        }

        /// <summary>
        /// Returns the dashboard as a DataSet with one row per entry, in the order written below.
        /// bGenerateCompliance decides whether any count or patient-list query runs. When it is
        /// false, no such query runs, every Percentage, Numerator, Denominator and Compliance cell
        /// is -1, and every patient list holds only the Id -1 placeholder; the saved-choice lookup
        /// through Get still runs. bHasPrescribersAdvancedRole affects only the eRx Numerator. That
        /// cell stays -1 without the role, while the same row's Denominator and Compliance are
        /// still counted.
        /// </summary>
        public DataSet GetCoreObjectivesRows(DateTime dtStart, DateTime dtEnd, 
            List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
        {
            // An unset start date (MinValue) becomes a far-past date. Every `BETWEEN` filter below
            // then has a real lower bound.
            if (dtStart == DateTime.MinValue)
            {
                // Every use of ?date1 and ?date2 in the queries below is wrapped in DATE(), so
                // only the calendar day of these values matters. A time of day on either bound has
                // no effect on the counts.
                dtStart = new DateTime(1900, 1, 1);
            }
            // An unset end date becomes a far-future date, so an open range still covers all
            // records.
            if (dtEnd == DateTime.MinValue)
            {
                // Both bounds are inclusive because BETWEEN compares DATE() values. With an end of
                // 31 March, a record dated 31 March at 17:00 still counts, since DATE() drops its
                // time first. The ClinicalDocuments checks reach one step further, up to midnight
                // after the end day, because DocumentDate is compared without DATE() against
                // DATE_ADD of the end date plus one day.
                dtEnd = new DateTime(2900, 1, 1);
            }

            // These comma-joined ids are the key for stored attest and exclusion choices. Their
            // order and spacing must match what Insert and Update stored, because the lookup is
            // plain string equality. For example, "3,7" and "7,3" are different keys.
            string strProvidersIds = string.Join(",", nProviderIds);
            // Both lists must be non-null here, because string.Join throws ArgumentNullException
            // for a null sequence before GetQueryValue's own null checks are ever reached. An
            // empty list gives "", the same key Get uses for a null id string.
            string strServiceFacilitiesIds = string.Join(",", nFacilityIds);

            // The stored choices are read once and shared by every GetAttest and GetExclusion call
            // below. That avoids one query per dashboard row.
            DataSet ds = Client.ComplianceDashboardStage20151.Get(strProvidersIds, strServiceFacilitiesIds);

            // These are the named parameters the queries use. The provider, facility and subquery
            // placeholders are filled as text in GetQueryValue, because they are lists and clauses
            // rather than single values.
            var parameters = new Dictionary<string, object>
                        {
                            {"?date1", dtStart},
                            {"?date2", dtEnd},
                            {"?nTablePrescriptions", (int)Tables.TablePrescriptions},
                            {"?nActionPrint", (int)Actions.ActionPrint},
                            {"?nActionFax", (int)Actions.ActionFax},
                        };

            // The dashboard is one anonymous type. Every entry must list the same members with the
            // same types in the same order, or the array will not compile. The casts on nulls and
            // empty strings exist to keep those types equal.
            var row = 0;
            // All member values, including every GetQueryValue and GetPatients call, are evaluated
            // in written order while this array literal is built. So with bGenerateCompliance set,
            // all the database work happens here, before DataAccessCacheExtensions.ToDataSet
            // receives the finished array. Rows with ItemType null (CPOE medication orders, eRx,
            // patient electronic access measure 1) do no saved-flag lookup at all. The laboratory
            // and radiology order counts use only the provider filter and differ solely by their
            // OrderTemplates.OrderType value, 1 versus 2. Compliance is queried only for decision
            // support measure 2, CPOE medication orders and eRx.
            return DataAccessCacheExtensions.ToDataSet(new[]
            {
                new
                {
                    // Item numbers are the visible row labels, not unique keys. `++row` starts a
                    // new number, and a bare `row` makes the entry share the number of the entry
                    // above it. For example, Measure 2 shows as item 2 beside Measure 1, and the
                    // three Public Health measures all share one number. Changing a `row` to
                    // `++row` (or back) renumbers every later entry.
                    Item = ++row,
                    Name = "Protect Patient Health Information",
                    Description = "",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Protect_Electronic_Health_Information,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Protect_Electronic_Health_Information),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = Exclusion_Column_Type.Text, 
                    ExclusionText = (object) "",
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = ++row,
                    Name = "Clinical Decision Support Rule - Measure 1",
                    Description = "",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Clinical_Decision_Support_Rule_Measure_1,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Clinical_Decision_Support_Rule_Measure_1),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = Exclusion_Column_Type.Text,
                    ExclusionText = (object) "",
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = row,
                    Name = "Clinical Decision Support Rule - Measure 2",
                    Description = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions if fewer than 100",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Clinical_Decision_Support_Rule_Measure_2,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Clinical_Decision_Support_Rule_Measure_2),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = bGenerateCompliance ? Exclusion_Column_Type.Textbox : Exclusion_Column_Type.Text,
                    ExclusionText = (object) (bGenerateCompliance ? "" : "-"),
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = ++row,
                    Name = "CPOE: Medication Orders",
                    Description = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions written if fewer than 100",
                    ItemType =  (Items_2015_Stage_1?) null,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = false,
                    ExcludeSection = Sections.Stage1_Stage2 | Sections.Stage2_2016,
                    ExclusionColumnType = bGenerateCompliance ? Exclusion_Column_Type.Textbox : Exclusion_Column_Type.Text,
                    ExclusionText = (object) (bGenerateCompliance ? "" : "-"),
                    Percentage = !bGenerateCompliance ? -1 : .3,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = row,
                    Name = "CPOE: Laboratory Orders",
                    Description = "Providers scheduled to be in Stage 1 in 2015 may claim an exclusion for measure 2 (laboratory orders) of the Stage 2 CPOE objective for an EHR reporting period in 2015 because no such measure existed in Stage 1.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.CPOE_for_Laboratory_Orders,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = false,
                    ExcludeSection = Sections.Stage1_Stage2_2014_CEHRT | Sections.Stage1_Stage2_2015_CEHRT,
                    ExclusionColumnType = bGenerateCompliance ? Exclusion_Column_Type.Checkbox_And_Disable : Exclusion_Column_Type.Text,
                    ExclusionText = bGenerateCompliance ? GetExclusion(ds, Items_2015_Stage_1.CPOE_for_Laboratory_Orders) : "-",
                    Percentage = !bGenerateCompliance ? -1 : .3,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.OrderType = 1
                                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.OrderType = 1
                                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = row,
                    Name = "CPOE: Radiology Orders",
                    Description = "Providers scheduled to be in Stage 1 in 2015 may claim an exclusion for measure 3 (radiology orders) of the Stage 2 CPOE objective for an EHR reporting period in 2015 because no such measure existed in Stage 1.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.CPOE_for_Radiology_Orders,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = false,
                    ExcludeSection = Sections.Stage1_Stage2_2014_CEHRT | Sections.Stage1_Stage2_2015_CEHRT,
                    ExclusionColumnType = bGenerateCompliance ? Exclusion_Column_Type.Checkbox_And_Disable : Exclusion_Column_Type.Text,
                    ExclusionText = bGenerateCompliance ? GetExclusion(ds, Items_2015_Stage_1.CPOE_for_Radiology_Orders) : "-",
                    Percentage = !bGenerateCompliance ? -1 : .3,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0                                        
                                        AND OrderTemplates.OrderType = 2
                                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.OrderType = 2
                                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = ++row,
                    Name = "Electronic Prescribing (eRx)",
                    Description = "Can be excluded if fewer than 100 prescriptions are written during the reporting period or if no pharmacies within 10 miles allow eRx. Enter the number of prescriptions if fewer than 100 or select yes if there are no available eRx pharmacies within 10 miles",
                    ItemType =  (Items_2015_Stage_1?) null,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = false,
                    ExcludeSection = Sections.Stage1_Stage2_2014_CEHRT,
                    ExclusionColumnType = bGenerateCompliance ? Exclusion_Column_Type.Textbox : Exclusion_Column_Type.Text,
                    ExclusionText = (object) (bGenerateCompliance ? "" : "-"),
                    Percentage = !bGenerateCompliance ? -1 : .4,
                    Numerator = !bGenerateCompliance || !bHasPrescribersAdvancedRole ? -1 :
                        GetQueryValue(@"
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
                                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.ScheduleLevel = ''
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint OR ActionType = ?nActionFax ))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = ++row,
                    Name = "Health Information Exchange",
                    Description = "Providers may claim an exclusion for the Stage 2 measure that requires the electronic transmission of a summary of care document if for an EHR reporting period in 2015, they were scheduled to demonstrate Stage 1, which does not have an equivalent measure.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Summary_of_Care_Measure_2,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage1_Stage2 | Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Summary_of_Care_Measure_2),
                    Percentage = !bGenerateCompliance ? -1 : .1,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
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
                            WHERE ActionType IN (12, 15)
                                AND TransitionOfCare
                                AND DocumentDate BETWEEN DATE(?date1) AND DATE_ADD(DATE(?date2), INTERVAL 1 DAY)
                        )
                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(
                        @"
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
                            WHERE ActionType IN (12, 15)
                                AND TransitionOfCare
                                AND DocumentDate BETWEEN DATE(?date1) AND DATE_ADD(DATE(?date2), INTERVAL 1 DAY)
                        )
                    ",
                        @"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = ++row,
                    Name = "Patient Specific Education",
                    Description = "Providers may claim an exclusion for this objective if, for an EHR reporting period in 2015, they were scheduled to demonstrate Stage 1 but did not intend to select the Stage 1 Patient Specific Education menu objective.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Patient_Specific_Educational_Resources,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage1_Stage2_2014_CEHRT | Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Patient_Specific_Educational_Resources),
                    Percentage = !bGenerateCompliance ? -1 : .1,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = ++row,
                    Name = "Medication Reconciliation",
                    Description = "Provider may claim an exclusion for the measure of the Stage 2 Medication Reconciliation objective if, for an EHR reporting period in 2015, they were scheduled to demonstrate Stage 1 but did not intend to select the Stage 1 Medication Reconciliation menu objective.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Medication_Reconciliation,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage1_Stage2 | Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Medication_Reconciliation),
                    Percentage = !bGenerateCompliance ? -1 : .5,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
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
                                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(@"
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
                                    ",
                        @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = ++row,
                    Name = "Patient Electronic Access - Measure 1",
                    Description = "",
                    ItemType = (Items_2015_Stage_1?) null,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Text,
                    ExclusionText = (object) "",
                    Percentage = !bGenerateCompliance ? -1 : .5,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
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
                                    WHERE ActionType in (12,13)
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
                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(@"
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
                                    WHERE ActionType in (12,13)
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
                    ",
                        @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = row,
                    Name = "Patient Electronic Access - Measure 2",
                    Description = "Providers may claim an exclusion for the second measure if for an EHR reporting period in 2015 they were scheduled to demonstrate Stage 1, which does not have an equivalent measure.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Patient_Electronic_Access_Measure_2,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Patient_Electronic_Access_Measure_2),
                    Percentage = !bGenerateCompliance ? -1 : .0,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType in (12,13))
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))
                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType in (12,13))
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))
                    ",
                        @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = ++row,
                    Name = "Secure Messaging",
                    Description = "An EP may claim an exclusion for the measure if for an EHR reporting period in 2015 they were scheduled to demonstrate Stage 1, which does not have an equivalent measure.",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Use_Secure_Electronic_Messaging,
                    Enable = (bool?) null,
                    Attest = (object) null,
                    Exclusion = true,
                    ExcludeSection = Sections.Stage1_Stage2_2015_CEHRT | Sections.Stage2_2016,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Use_Secure_Electronic_Messaging),
                    Percentage = !bGenerateCompliance ? -1 : .0,
                    Numerator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (SELECT psm.PatientId FROM PatientSecureMessages AS psm WHERE psm.FromPractice = 1 AND DATE(psm.Date) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 :
                        GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    Compliance = -1,
                    Patients = !bGenerateCompliance ? new[] { new { Id = -1, Name = "" } }
                        : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (SELECT psm.PatientId FROM PatientSecureMessages AS psm WHERE psm.FromPractice = 1 AND DATE(psm.Date) BETWEEN DATE(?date1) AND DATE(?date2))
                    ",
                        @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds)
                },
                new
                {
                    Item = ++row,
                    Name = "Public Health - Measure 1: Immunization Registry Reporting",
                    Description = "Any EP meeting one or more of the following criteria may be excluded from the immunization registry reporting measure if the EP:" + Environment.NewLine +
                                  "(1) Does not administer any immunizations to any of the populations for which data is collected by its jurisdiction's immunization registry or immunization information system during the EHR reporting period;" + Environment.NewLine +
                                  "(2) Operates in a jurisdiction for which no immunization registry or immunization information system is capable of accepting the specific standards required to meet the CEHRT definition at the start of the EHR reporting period; or" + Environment.NewLine +
                                  "(3) Operates in a jurisdiction where no immunization registry or immunization information system has declared readiness to receive immunization data from the EP at the start of the EHR reporting period",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Immunization_Registries_Data_Submission,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Immunization_Registries_Data_Submission),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Immunization_Registries_Data_Submission),
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = row,
                    Name = "Public Health - Measure 2: Syndromic Surveillance Reporting",
                    Description = "Any EP meeting one or more of the following criteria may be excluded from the syndromic surveillance reporting measure if the EP:" + Environment.NewLine +
                                  "(1) Is not in a category of providers from which ambulatory syndromic surveillance data is collected by their jurisdiction's syndromic surveillance system;" + Environment.NewLine +
                                  "(2) Operates in a jurisdiction for which no public health agency is capable of receiving electronic syndromic surveillance data from EPs in the specific standards required to meet the CEHRT definition at the start of the EHR reporting period; or" + Environment.NewLine +
                                  "(3) Operates in a jurisdiction where no public health agency has declared readiness to receive syndromic surveillance data from EPs at the start of the EHR reporting period",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Syndromic_Surveillance_Data_Submission,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Syndromic_Surveillance_Data_Submission),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Syndromic_Surveillance_Data_Submission),
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
                new
                {
                    Item = row,
                    Name = "Public Health - Measure 3: Specialized Registry Reporting",
                    Description = "Any EP meeting at least one of the following criteria may be excluded from the specialized registry reporting measure if the EP: " + Environment.NewLine +
                                  "(1) Does not diagnose or treat any disease or condition associated with, or collect relevant data that is collected by, a specialized registry in their jurisdiction during the EHR reporting period; " + Environment.NewLine +
                                  "(2) Operates in a jurisdiction for which no specialized registry is capable of accepting electronic registry transactions in the specific standards required to meet the CEHRT definition at the start of the EHR reporting period; or " + Environment.NewLine +
                                  "(3) Operates in a jurisdiction where no specialized registry for which the EP is eligible has declared readiness to receive electronic registry transactions at the beginning of the EHR reporting period",
                    ItemType = (Items_2015_Stage_1?) Items_2015_Stage_1.Report_Specific_Cases,
                    Enable = (bool?) null,
                    Attest = GetAttest(ds, Items_2015_Stage_1.Report_Specific_Cases),
                    Exclusion = false,
                    ExcludeSection = (Sections) 0,
                    ExclusionColumnType = Exclusion_Column_Type.Checkbox_And_Disable,
                    ExclusionText = GetExclusion(ds, Items_2015_Stage_1.Report_Specific_Cases),
                    Percentage = -1.0,
                    Numerator = -1,
                    Denominator = -1,
                    Compliance = -1,
                    Patients = (object) new[] { new { Id = -1, Name = "" } }
                },
            });
        }

        /// <summary>
        /// This returns true when a row exists for the item, provider and facility combination. The
        /// id strings are compared exactly as given, and null is not turned into "" here, unlike in
        /// Get.
        /// </summary>
        public bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Selecting just the item column is enough, because the result is used only to test
            // whether a matching row came back.
            string strQuery = "SELECT item FROM ComplianceDashboardStage20151 WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
            // The key is the item plus both id strings, the same three columns that Update's WHERE
            // clause filters on and Insert writes, so a row found here is the row Update will
            // change.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                        {
                            {"?Item", nItem},
                            {"?Providers", strProvidersIds},
                            {"?ServiceFacilities", strServiceFacilitiesIds}
                        };

            // Any returned row counts as existing, so only null means absent.
            object nItemReturned = Client.GetDataRow(strQuery, dictionary);
            if (nItemReturned != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts one saved choice row without checking for duplicates. Call it through Update,
        /// which checks first.
        /// </summary>
        public int Insert(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The Item value written here is the integer that GetAttest and its sibling lookups
            // later compare with the Items_2015_Stage_1 value cast to int. Callers must therefore
            // pass that enum's integer as nItem, or the saved choice will never be matched to a
            // dashboard row.
            string strQuery = "INSERT INTO ComplianceDashboardStage20151 (Item, Attest, Enable, Exclusion, Providers, ServiceFacilities) VALUES (?Item, ?Attest, ?Enable, ?Exclusion, ?Providers, ?ServiceFacilities);";
            // The three flags are bound as bool parameters. The flag lookups later read them back
            // through Convert.ToBoolean, which accepts the usual numeric or boolean column values.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
                        {
                            {"?Item", nItem},
                            {"?Attest", bAttest},
                            {"?Enable", bEnable},
                            {"?Exclusion", bExclusion},
                            {"?Providers", strProvidersIds},
                            {"?ServiceFacilities", strServiceFacilitiesIds}
                        };

            // The client's Execute result is returned unchanged. Update calls this through the
            // client facade and discards the value.
            return Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// This is an upsert done as check-then-write. The two steps are separate statements, so
        /// two concurrent saves for the same key can both insert a row.
        /// </summary>
        public void Update(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // A key that already has duplicate rows still makes this true. The UPDATE below then
            // changes all of those duplicates together, since its WHERE clause matches every row
            // with that key.
            if (ExistsItem(nItem, strProvidersIds, strServiceFacilitiesIds))
            {
                // Only the three flags change. Item, Providers and ServiceFacilities act purely as
                // the row key and are not rewritten by this statement.
                string strQuery = "UPDATE ComplianceDashboardStage20151 SET Attest = ?Attest, Enable = ?Enable, Exclusion = ?Exclusion WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
                Dictionary<string, object> dictionary = new Dictionary<string, object>
                        {
                            {"?Attest", bAttest},
                            {"?Enable", bEnable},
                            {"?Exclusion", bExclusion},
                            {"?Item", nItem}, 
                            {"?Providers", strProvidersIds},
                            {"?ServiceFacilities", strServiceFacilitiesIds}
                        };

                // The Execute result is discarded, so Update reports nothing back to its caller.
                Client.Execute(strQuery, dictionary);
            }
            else
            {
                // The insert goes through the client facade rather than calling this.Insert
                // directly.
                Client.ComplianceDashboardStage20151.Insert(nItem, bAttest, bEnable, bExclusion, strProvidersIds, strServiceFacilitiesIds);
            }
        }

        /// <summary>
        /// Fills the placeholders in one count query and returns its single scalar. ` ?strSubquery`
        /// becomes an "appointment in range, not cancelled, checked in" filter. ` ?Provider` and `
        /// ?Facility` become `IN (...)` clauses that each end in `AND `, or they vanish when their
        /// list is null or empty. The replacement is plain text, so the leading space in each
        /// search string must match the query text exactly, or the placeholder stays in the SQL.
        /// </summary>
        private int GetQueryValue(string query, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds, Items_2015_Stage_1 itemType = 0)
        {
            // "" is the value that means no filter. The replacements below then remove the
            // placeholder altogether instead of writing an empty IN list, which would not be valid
            // SQL.
            string strProviderIds = "";
            string strFacilityIds = "";

            // Null and an empty list are handled alike. For example, nProviderIds = [] leaves
            // strProviderIds as "", so ` ?Provider` is deleted and the query counts across every
            // provider.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // With [3, 7] this gives "3,7", which is placed directly into the IN clause text
                // by the Format calls below.
                strProviderIds = string.Join(",", nProviderIds);
            }

            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                // Facility ids follow the same rule. For [12], the facility placeholder becomes "
                // ServiceFacilities.servicefacilityid IN (12) AND ".
                strFacilityIds = string.Join(",", nFacilityIds);
            }

            // This subquery holds its own ` ?Provider ?Facility` placeholders, so they must be
            // replaced here first. The outer replacements below run after the subquery is spliced
            // in. They only find the placeholders that the outer query itself contains.
            string strSubquery = "AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // With providers 3 and 7 this gives " Providers.ProviderId IN (3,7) AND ". The
            // trailing AND joins onto the next condition. That is why every query puts its
            // placeholders right before another condition and never at the end of the WHERE
            // clause.
            strSubquery = strSubquery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // In this subquery, ServiceFacilities is joined by matching
            // PatientAppointments.Facility to ServiceFacilities.Name, and Providers by
            // PatientAppointments.Provider to Providers.Provider. When a list is given, an
            // appointment whose text matches no row leaves the joined id NULL, fails the IN test
            // and is dropped.
            strSubquery = strSubquery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // The subquery goes in before the outer ` ?Provider` pass. Its own placeholders are
            // already replaced at that point, so they are not touched twice.
            query = query.Replace(" ?strSubquery", strSubquery);
            // The outer filter always names Providers.ProviderId, so a query containing `
            // ?Provider` needs a table called Providers in scope. Each query decides what
            // Providers means through its own join. Prescriptions join it on the prescribing
            // provider, orders on the ordering provider, and the Health Information Exchange
            // queries on the patient's main provider.
            query = query.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // Queries that contain no ` ?Facility`, such as the laboratory, radiology and Health
            // Information Exchange counts, are not narrowed by facility at all, even when
            // nFacilityIds is set.
            query = query.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // This runs the filled query and returns the scalar as an int. The itemType argument
            // is not read anywhere in this method.
            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Builds the list of denominator patients who are not in the numerator, which is the set
        /// shown as non-compliant. It rewrites the two count queries so they return patient ids
        /// instead. The first element of the result is always the placeholder `{ Id = -1, Name = ""
        /// }`, so the list is never empty. Callers must skip Id -1.
        /// </summary>
        private object GetPatients(string numeratorQuery, string denominatorQuery, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds)
        {
            // The ids are joined exactly as in GetQueryValue: a null or empty list gives "", and
            // the matching placeholder then disappears, so no filter applies.
            string strProviderIds = "";
            string strFacilityIds = "";
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                strProviderIds = string.Join(",", nProviderIds);
            }

            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                strFacilityIds = string.Join(",", nFacilityIds);
            }

            // This is the same filter text as in GetQueryValue, and it is filled the same way. The
            // two copies must stay identical, or the patient list would stop matching the counts
            // shown beside it.
            string strSubquery = "AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            strSubquery = strSubquery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            strSubquery = strSubquery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // Placeholders are filled in the same order as in GetQueryValue, subquery first. That
            // way each rewritten query selects the same patients its count query counted.
            numeratorQuery = numeratorQuery.Replace(" ?strSubquery", strSubquery);
            // Numerator queries that carry ` ?Provider` outside the subquery, such as the Health
            // Information Exchange numerator, get the same provider clause their count received.
            numeratorQuery = numeratorQuery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            numeratorQuery = numeratorQuery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // The denominator gets identical filters. The difference computed below is only
            // meaningful if both queries describe the same population.
            denominatorQuery = denominatorQuery.Replace(" ?strSubquery", strSubquery);
            denominatorQuery = denominatorQuery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            denominatorQuery = denominatorQuery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");
            
            // Each Replace turns one exact COUNT select-list text into an id column. The match is
            // literal, so a count query written any other way keeps its COUNT. It would then
            // return one count row, and that count would be read as a patient id. A query meant
            // for this method must use one of these exact spellings.
            numeratorQuery = numeratorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");          
            // In the Patient Specific Education numerator, for example, `SELECT COUNT(*) AS
            // CountTemp FROM Patients` becomes `SELECT PatientId FROM Patients`, with the WHERE
            // clause left as it was.
            denominatorQuery = denominatorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            
            // This Replace only affects a query whose select list is exactly `SUM(CountTemp) AS
            // CountTemp`. It leaves every other query unchanged.
            numeratorQuery = numeratorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");          
            denominatorQuery = denominatorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");

            // The Health Information Exchange queries use this form. The column stays qualified as
            // Patients.PatientId because PatientPersonalInfo is joined too and also has a
            // PatientID column.
            numeratorQuery = numeratorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // Patient Electronic Access measure 1 uses this form. A bare PatientId is enough there
            // because the outer query reads Patients alone; the PatientAppointments reference sits
            // inside a subquery.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");

            // This is the qualified variant of the same rewrite, for queries that join other
            // tables which also carry a patient id column.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // Count(*) = 0 in numerator offers non-compliance patient's list
            string strQuery = "";
            // The order-level path runs only when both queries select `COUNT(Orders.OrderId) AS
            // CountOrderId`. `IndexOf > 0` relies on the queries starting with whitespace, so a
            // match at position 0 would not count. The path pairs patient and order, so a patient
            // is listed if any one of their orders has no numerator match.
            if (numeratorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0 && denominatorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0)
            {
                // Both columns are kept so the join below can match orders one to one, not just
                // patients.
                numeratorQuery = numeratorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                // The denominator keeps the same two columns so the AllOrders and ReceivedOrders
                // derived tables can be joined on both.
                denominatorQuery = denominatorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");

                // A LEFT JOIN with `IS NULL` keeps the denominator orders that have no matching
                // numerator order. DISTINCT collapses a patient with several such orders into one
                // row.
                strQuery = @"SELECT DISTINCT
	                                Patients.PatientId,
	                                LastName,
	                                FirstName
                                FROM Patients
                                INNER JOIN  (" + denominatorQuery + ") AllOrders ON Patients.PatientId = AllOrders.PatientId" +
                                @"
                                LEFT JOIN(" + numeratorQuery + @") ReceivedOrders ON AllOrders.PatientId = ReceivedOrders.PatientId AND AllOrders.OrderId = ReceivedOrders.OrderId
                                WHERE ReceivedOrders.OrderId IS NULL
                                ORDER BY LastName, FirstName
                                ";
            }
            else
            {
                // These hold comma-separated id lists built from the two query results, for
                // example "4, 8, 15".
                string numerators = "";
                string denominators = "";

                // Here the ids are fetched in full and joined into literal lists for a final `IN`
                // / `NOT IN` query. The first column of each row must be the patient id, which is
                // why the select lists were rewritten above.
                DataTable dt = Client.GetDataTable(denominatorQuery, parameters);
                // A null table or zero rows leaves denominators empty, and the "0" fallback
                // further down covers that case.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Each row adds one id, and the ids are kept in the order they arrive.
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The first column is read by position; the rewrites above leave the
                        // patient id there. A NULL in that column makes Convert.ToInt32 throw
                        // InvalidCastException.
                        int patient = Convert.ToInt32(dr[0]);
                        if (denominators != "")
                        {
                            // The separator goes before every id after the first, so ids 4, 8 and
                            // 15 give "4, 8, 15" with no trailing comma.
                            denominators += ", ";
                        }

                        denominators += patient.ToString();
                    }
                }

                // The same variable now holds the numerator result. The denominator ids were
                // already copied into text, so nothing is lost by reusing it.
                dt = Client.GetDataTable(numeratorQuery, parameters);
                // If the numerator comes back null or empty, numerators stays "" and is replaced
                // by "0" below.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Numerator ids are read the same way, from the first column by position.
                        int patient = Convert.ToInt32(dr[0]);
                        if (numerators != "")
                        {
                            numerators += ", ";
                        }

                        numerators += patient.ToString();
                    }
                }

                // An empty denominator becomes "0", because `IN ()` is not valid SQL. The query
                // then matches no patient, assuming no patient has id 0.
                if (denominators == "")
                {
                    denominators = "0";
                }

                // An empty numerator becomes "0", so `NOT IN (0)` excludes nothing and every
                // denominator patient is listed. An empty `NOT IN ()` would be a syntax error.
                if (numerators == "")
                {
                    numerators = "0";
                }

                // As a worked example, denominators "4, 8, 15" and numerators "8" select patients
                // 4 and 15, sorted by last name then first name. With the "0" fallbacks, an empty
                // numerator lists all denominator patients, and an empty denominator lists none.
                strQuery = @"SELECT
                                PatientId,
                                LastName,
                                FirstName
                            FROM Patients
                            WHERE PatientId IN (" + denominators + @") AND
                                  PatientId NOT IN (" + numerators + @")
                            ORDER BY LastName, FirstName
                            ";
            }

            // The parameters are passed here too, although both final queries are built only from
            // literal values.
            DataTable dataTable = Client.GetDataTable(strQuery, parameters);

            // This placeholder has the same member names, types and order as the placeholders in
            // GetCoreObjectivesRows. Within this assembly both are therefore the same anonymous
            // type, and Patients holds the same shape of array whichever branch ran.
            var aVarPatients = new[] { new { Id = -1, Name = "" } };
            // A null table or zero rows returns only the placeholder, which is how an empty
            // non-compliant list reaches callers.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // Rows arrive in the final query's LastName, FirstName order, and the appended
                // list keeps that order after the placeholder.
                foreach (DataRow dr in dataTable.Rows)
                {
                    // Both final queries select PatientId, LastName and FirstName. These column
                    // names must stay in step with those SELECT lists.
                    int nId = Convert.ToInt32(dr["PatientId"]);
                    // Convert.ToString turns a database NULL into "", which the comma rule below
                    // treats as a missing name.
                    string strLast = Convert.ToString(dr["LastName"]);
                    string strFirst = Convert.ToString(dr["FirstName"]);
                    // Rows with an id of 0 or below are skipped, so they never add a second entry
                    // next to the -1 placeholder.
                    if (nId > 0)
                    {
                        string strPatient = strLast;
                        // The comma is added only when both names are present. Last "Smith" and
                        // first "Ann" give "Smith, Ann", while a missing last name gives just
                        // "Ann".
                        if(strPatient != string.Empty && strFirst != string.Empty) { strPatient += ", "; }
                        strPatient += strFirst;

                        // Anonymous-typed arrays cannot grow in place. Each append copies the
                        // array, which costs O(n²) work when there are many patients.
                        var list1 = aVarPatients.ToList();
                        list1.Add(new { Id = nId, Name = strPatient });
                        aVarPatients = list1.ToArray();
                    }
                }
            }

            // The method returns object because the caller's Patients member is typed object. The
            // value itself is the anonymous-typed array: the placeholder first, then the patients
            // in query order.
            return aVarPatients;
        }

        /// <summary>
        /// Returns the saved Attest flag of the first row for the item. When there is no data or no
        /// matching row it returns false, so an unsaved item looks not attested. It returns object
        /// so the anonymous type's Attest member can also hold null.
        /// </summary>
        private object GetAttest(DataSet dataSetItems, Items_2015_Stage_1 item)
        {
            // A null DataSet or one with no tables skips the scan and falls through to false. Only
            // the first table is searched.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // The scan walks the saved rows for this provider and facility key, and runs once
                // for each call.
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    // The enum is compared by its integer value, which makes the stored Item
                    // column an int enum code. Renumbering Items_2015_Stage_1 would detach the
                    // saved choices from their rows.
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // The first matching row wins, so any later duplicate for the same item is
                        // ignored. A NULL Attest value makes Convert.ToBoolean throw
                        // InvalidCastException.
                        return Convert.ToBoolean(dr["Attest"]);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the saved Exclusion flag in the same way, defaulting to false. It returns object
        /// because other rows put text such as "-" in the same member.
        /// </summary>
        private object GetExclusion(DataSet dataSetItems, Items_2015_Stage_1 item)
        {
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    // This uses the same integer comparison as GetAttest. Convert.ToInt32 also
                    // accepts a stored Item of another numeric type, such as a long or decimal.
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // Only the Exclusion column is read from the matching row. The boxed bool
                        // becomes the ExclusionText cell of the checkbox rows in
                        // GetCoreObjectivesRows.
                        return Convert.ToBoolean(dr["Exclusion"]);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This reads the saved Enable flag with the same first-match, default-false rule as the
        /// two methods above.
        /// </summary>
        private bool? GetEnable(DataSet dataSetItems, Items_2015_Stage_1 item)
        {
            // Although the return type is bool?, this method returns only true or false and never
            // null. A saved false therefore looks the same as an item with no saved row.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                foreach (DataRow dr in dataSetItems.Tables[0].Rows)
                {
                    if (Convert.ToInt32(dr["Item"]) == (int)item)
                    {
                        // A NULL Enable value makes Convert.ToBoolean throw InvalidCastException,
                        // just as in the other two lookups.
                        return Convert.ToBoolean(dr["Enable"]);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This converts a parameter entry to T. It returns default(T) when the dictionary is null,
        /// or the key is missing or null. Convert.ChangeType throws if the value cannot be
        /// converted.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            // Checking ContainsKey first avoids the KeyNotFoundException the indexer would throw
            // for a missing key. A key that is present but mapped to null also falls through to
            // default(T).
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                // Convert.ChangeType needs an IConvertible value. For example, an int entry asked
                // for as long or string converts, while a DateTime entry asked for as int throws
                // InvalidCastException.
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }

            // default(T) is 0 for int, false for bool and null for reference types, so a missing
            // entry cannot be told apart from a stored zero or false.
            return default(T);
        }
    }
}
