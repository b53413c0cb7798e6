/*
 * Builds the rows of a compliance dashboard, one row per measure, and stores the attest, enable
 * and exclusion choices made for each measure under a set of provider and facility ids.
 * GetCoreObjectivesRows reads the stored choices once through Get. It then fills each row from
 * COUNT queries, which GetQueryValue rewrites by turning the ?strSubquery, ?Provider and ?Facility
 * markers into id filters. Where a row lists patients, GetPatients reuses the same queries as id
 * lists and returns the patients in the full set who are not in the qualifying set. Update saves a
 * choice by calling ExistsItem and then running UPDATE or Insert. Stored choices are keyed by item
 * number plus the comma-joined id strings.
 */
using System;
using System.Linq;
using System.Data;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

namespace JaltaLio.DataAccess.Database
{

    /// <summary>
    /// Every database call goes through the inherited Client member. Its own Get and Insert are
    /// also reached through Client.ComplianceDashboardStage20142 rather than on this object. The
    /// class declares no fields, so each call builds its SQL text and parameter dictionary afresh,
    /// and calls share no state except what is stored in the database table.
    /// </summary>
    public class ComplianceDashboardStage20142 : DataAccessObject, IComplianceDashboardStage20142
    {
        /// <summary>
        /// Null id strings are stored and matched as "", so the choices for "no providers" and "no
        /// facilities" have their own rows.
        /// </summary>
        public DataSet Get(string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The selected rows must carry Item, Attest, Enable and Exclusion columns, because
            // GetAttest, GetExclusion and GetEnable read those names from Tables[0]. Both markers
            // are bound parameters, so an id string such as "3,7" is compared as one whole text
            // value and is never split into separate ids.
            string query = @"
                SELECT * 
                FROM ComplianceDashboardStage20142
                WHERE Providers = ?Providers
                  AND ServiceFacilities = ?ServiceFacilities;
                ";

            // The ?? step gives a null argument the same key as an empty list, because string.Join
            // over an empty list also returns "". For example, Get(null, "5") and Get("", "5")
            // read the same rows.
            var parameters = new Dictionary<string, object> {
                { "?Providers", strProvidersIds??"" },
                { "?ServiceFacilities", strServiceFacilitiesIds??"" }
            };

            // The result can hold rows for many items under the same key. The readers below handle
            // a null DataSet or one with no tables by falling back to false, so an id set that was
            // never saved still renders, with every choice unset.
            return Client.GetDataSet(query, parameters);
        }

        /// <summary>
        /// Builds one row per measure for the dashboard. When bGenerateCompliance is false, no
        /// count queries run, and every Threshold, Denominator, Numerator and ExclusionCount is -1,
        /// which marks the value as not computed. Stored attest, enable and exclusion choices are
        /// still read for the given provider and facility set.
        /// </summary>
        public DataSet GetCoreObjectivesRows(DateTime dtStart, DateTime dtEnd, List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
        {
            // An unset start or end date is widened to a far-past or far-future bound. That way
            // the BETWEEN filters in every query cover all records instead of matching nothing.
            if (dtStart == DateTime.MinValue)
            {
                // For example, if only dtEnd is given, every count covers everything up to that
                // end. The queries wrap both bounds in DATE(...), so the time of day carried by
                // dtStart or dtEnd has no effect on the BETWEEN tests.
                dtStart = new DateTime(1900, 1, 1);
            }
            // Only DateTime.MinValue counts as unset. An end of DateTime.MaxValue, or any other
            // value, passes through unchanged. The end bound is inclusive in the queries, since
            // they test DATE(column) BETWEEN DATE(?date1) AND DATE(?date2).
            if (dtEnd == DateTime.MinValue)
            {
                // A start later than the end is not checked. BETWEEN with a lower bound above its
                // upper bound matches nothing, so every date-filtered count would then come out as
                // zero.
                dtEnd = new DateTime(2900, 1, 1);
            }

            // These comma-joined id strings are the key for stored choices. They must be joined in
            // the same order on every save and read, because "1,2" and "2,1" are different keys.
            string strProvidersIds = string.Join(",", nProviderIds);
            // Each list must be non-null, because string.Join throws ArgumentNullException on a
            // null sequence. GetQueryValue and GetPatients accept null, but this method does not.
            // An empty list gives "", which is the same key Get uses for a null string.
            string strServiceFacilitiesIds = string.Join(",", nFacilityIds);
            // Stored choices are read once here and then looked up by item for each row below.
            DataSet dataSetItems = Client.ComplianceDashboardStage20142.Get(strProvidersIds, strServiceFacilitiesIds);

            // One dictionary is shared by every query below. The table and action ids are passed
            // as parameters, not spliced into the SQL text.
            var parameters = new Dictionary<string, object>()
                {
                    {"?date1", dtStart},
                    {"?date2", dtEnd},
                    {"?nTablePrescriptions", (int)Tables.TablePrescriptions},
                    {"?nActionPrint", (int)Actions.ActionPrint},
                    {"?nActionFax", (int)Actions.ActionFax}
                };
            // Rows that take ++number begin a new measure number. Rows that take plain number
            // reuse the last one, so sub-measures share their parent's number. For example, Lab
            // and Radiology Orders both show 1, the same as Medication Orders.
            int number = 0;
            // Menu measures are numbered separately from 1 with their own counter, so adding a
            // core measure does not shift their numbers.
            int stageNumber = 0;

            // Every element of this array must have the same property names, order and types, or
            // C# cannot infer one anonymous type for the array; that is why each value is cast to
            // object, bool?, double or int even where the literal would do. ToDataSet then turns
            // each element into one row in array order.
            return new[] {
                new {
                    // Core numbering runs from here. The three CPOE rows get 1, eRx gets 2, Record
                    // Demographics 3, the three vital signs rows 4 and Smoking 5. Both Clinical
                    // Decision Support rows get 6, both Patient Electronic Access rows 7, and the
                    // count continues up to Use Secure Electronic Messaging at 17. The six menu
                    // rows then take 1 to 6 from stageNumber, so a core row and a menu row can
                    // share a Number. The menu rows are the only ones with ShowEnableColumn true
                    // and a non-null Enable. In the eRx row, only Denominator also becomes -1 when
                    // bHasPrescribersAdvancedRole is false.
                    Number = ++number,
                    Title = "CPOE for Medication Orders",
                    Text = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions written if fewer than 100",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = false,
                    Sections = Sections.Section_16c_Section_17b_Section_18_Section_19,
                    ColumnType = (!bGenerateCompliance ? Exclusion_Column_Type.Input : Exclusion_Column_Type.NumberFromQueryAndInput),
                    Exclusion = (object)(!bGenerateCompliance ? "-" : ""),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.6),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new {
                    Number = number,
                    Title = "CPOE for Laboratory Orders",
                    Text = "Can be excluded if fewer than 100 lab orders are entered during the reporting period. Enter the number of lab orders if fewer than 100",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = false,
                    Sections = Sections.Section_16a_Section_17b_Section_18,
                    ColumnType = (!bGenerateCompliance ? Exclusion_Column_Type.Input : Exclusion_Column_Type.NumberFromQueryAndInput),
                    Exclusion = (object)(!bGenerateCompliance ? "-" : ""),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.3),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Lab Orders'
                                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Lab Orders'
                                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Lab Orders'
                                    ", parameters, nProviderIds, nFacilityIds),
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new {
                    Number = number,
                    Title = "CPOE for Radiology Orders",
                    Text = "Can be excluded if fewer than 100 radiology orders are entered during the reporting period. Enter the number of radiology orders if fewer than 100",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = false,
                    Sections = Sections.Section_16a_Section_17b_Section_18,
                    ColumnType = (!bGenerateCompliance ? Exclusion_Column_Type.Input : Exclusion_Column_Type.NumberFromQueryAndInput),
                    Exclusion = (object)(!bGenerateCompliance ? "-" : ""),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.3),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                    ", parameters, nProviderIds, nFacilityIds),
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new {
                    Number = ++number,
                    Title = "ePrescribing (eRx)",
                    Text = "Can be excluded if fewer than 100 prescriptions are written during the reporting period or if no pharmacies within 10 miles allow eRx. Enter the number of prescriptions if fewer than 100 or select yes if there are no available eRx pharmacies within 10 miles",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = false,
                    Sections = Sections.Section_16a_Section_17b_Section_18_Section_20,
                    ColumnType = (!bGenerateCompliance ? Exclusion_Column_Type.Input : Exclusion_Column_Type.NumberFromQueryAndInput),
                    Exclusion = (object)(!bGenerateCompliance ? "-" : ""),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.5),
                    Denominator = !bGenerateCompliance || !bHasPrescribersAdvancedRole ? -1 : GetQueryValue(@"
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
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.ScheduleLevel = ''
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_4_RecordDemographics.pdf
                    Number = ++number,
                    Title = "Record Demographics",
                    Text = "",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17b_Section_18_Section_20,
                    ColumnType = Exclusion_Column_Type.Input,
                    Exclusion = (object)"",
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.8),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_5_RecordVitalSigns.pdf
                    Number = ++number,
                    Title = "Record Vital Signs",
                    Text = "Can be excluded if height, weight, and blood pressure have no relevance to the scope of practice or if using one of the alternative calculations because BP or Height and Weight are out of scope",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Record_Vital_Signs,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17c_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Record_Vital_Signs),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.8),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND (DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 < 3 OR (bpsystolic > 0 AND bpdiastolic > 0)))
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_5_RecordVitalSigns.pdf
                    Number = number,
                    Title = "Record Vital Signs - Blood Pressure Out of Scope",
                    Text = "Can be excluded if height and weight have no relevance to the scope of practice or if testing on the full measure for Record Vital Signs because BP is not out of scope",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Record_Vital_Signs_Blood_Pressure_Out_of_Scope,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17c_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Record_Vital_Signs_Blood_Pressure_Out_of_Scope),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.8),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND height > 0) 
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND weight > 0) 
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_5_RecordVitalSigns.pdf
                    Number = number,
                    Title = "Record Vital Signs - Height and Weight out of Scope",
                    Text = "Can be excluded if there are no patients over 3 years old or blood pressure has no relevance to the scope of practice or if testing on the full measure Record Vital Signs because height and weight are not out of scope",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Record_Vital_Signs_Height_and_Weight_out_of_Scope,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17c_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Record_Vital_Signs_Height_and_Weight_out_of_Scope),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.8),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                      AND PatientId IN (SELECT PatientId FROM ClinicalVitalSigns WHERE DeletedUserId = 0 AND bpsystolic > 0 AND bpdiastolic > 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 3
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_6_RecordSmokingStatus.pdf
                    Number = ++number,
                    Title = "Record Smoking Status",
                    Text = "Can be excluded the practice does not see any patients 13 years old or older",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Record_Smoking_Status,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17c_Section_18_Section_20,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Record_Smoking_Status),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.8),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                      AND PatientId IN (SELECT PatientId FROM ClinicalSocialHistory WHERE DeletedUserId = 0 AND SmokingStatusId > 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      ?strSubquery
                      AND DATE_FORMAT(FROM_DAYS(TO_DAYS(NOW())-TO_DAYS(Patients.DOB)), '%Y')+0 >= 13
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_7_ClinicalDecisionSupportRule.pdf
                    Number = ++number,
                    Title = "Clinical Decision Support Rule - Measure 1",
                    Text = "",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Clinical_Decision_Support_Rule_Measure_1,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Clinical_Decision_Support_Rule_Measure_1),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Input,
                    Exclusion = (object)"",
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_7_ClinicalDecisionSupportRule.pdf
                    Number = number,
                    Title = "Clinical Decision Support Rule - Measure 2",
                    Text = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions if fewer than 100",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Clinical_Decision_Support_Rule_Measure_2,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Clinical_Decision_Support_Rule_Measure_2),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = (!bGenerateCompliance ? Exclusion_Column_Type.Input : Exclusion_Column_Type.NumberFromQueryAndInput),
                    Exclusion = (object)(!bGenerateCompliance ? "-" : ""),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT COUNT(*)
                                    FROM Patients
                                        INNER JOIN prescriptions ON (Patients.patientid = prescriptions.patientid)
                                        INNER JOIN prescriptiondetails ON (prescriptions.prescriptionid = prescriptiondetails.prescriptionid)
                                        LEFT JOIN providers ON (providers.providerid = prescriptiondetails.providerid)
                                        LEFT JOIN servicefacilities ON (servicefacilities.servicefacilityid = prescriptiondetails.servicefacilityid)
                                    WHERE ?Provider ?Facility
                                        ((PrescriptionDetails.PrescriberOrderNumber != '' AND PrescriptionDetails.SureScriptsVerified = 1 AND PrescriptionDetails.PrescriptionCancelled = 0)
                                            OR PrescriptionDetails.PrescriptionId IN (SELECT RecordId FROM ClinicalAuditTrail WHERE ClinicalAuditTrail.RecordId = PrescriptionDetails.PrescriptionId AND TableId = ?nTablePrescriptions AND (ActionType = ?nActionPrint  OR ActionType = ?nActionFax))
                                            OR PrescriptionDetails.Status IN('Success', 'Verified') # Success(fax), Verified(electronically)
                                            OR PrescriptionDetails.Destination = 'Print')
                                        AND DATE(PrescribedDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                                        AND Patients.DeletedUserId = 0
                                        AND prescriptiondetails.DeletedUserId = 0
                                    ", parameters, nProviderIds, nFacilityIds),
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_8_PatientElectronicAccess.pdf
                    Number = ++number,
                    Title = "Patient Electronic Access - Measure 1",
                    Text = "",
                    Item = (Items_2014_Stage_2?)null,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17_Section_18,
                    ColumnType = Exclusion_Column_Type.Input,
                    Exclusion = (object)"",
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.5),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_8_PatientElectronicAccess.pdf
                    Number = number,
                    Title = "Patient Electronic Access - Measure 2",
                    Text = "Can be excluded if 50% or more of the provider's patient encounters occur in a country where 50% or more of the households do not have internet access speeds of 3 MBps or greater",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Patient_Electronic_Access_Measure_2,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17_Section_18,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Patient_Electronic_Access_Measure_2),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.05),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType = 12)
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType = 12)
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_9_ClinicalSummaries.pdf
                    Number = ++number,
                    Title = "Clinical Summaries",
                    Text = "Can be excluded if there were no office visits for this provider during the attestation period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Clinical_Summaries,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17_Section_18,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Clinical_Summaries),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.5),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY) # 1 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 3 DAY)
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
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY) # 1 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 3 DAY)
                                        END)
                            ) 
                        )
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT COUNT(*) AS CountTemp
                    FROM PatientAppointments 
                    LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                    LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                    WHERE ?Provider ?Facility DATE(ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) 
                        AND DeletedUserId = 0 
                        AND Cancelled = 0 
                        AND CheckedIn = 1
                        AND PatientID IN (SELECT PatientId FROM Patients WHERE DeletedUserId = 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY) # 1 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 3 DAY)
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
                                            WHEN 1 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY) # 1 days
                                            WHEN 2 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 3 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 4 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 5 THEN DATE_ADD(ApptDate, INTERVAL 2 DAY)
                                            WHEN 6 THEN DATE_ADD(ApptDate, INTERVAL 4 DAY)
                                            WHEN 7 THEN DATE_ADD(ApptDate, INTERVAL 3 DAY)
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_10_ProtectElectronicHealthInformation.pdf
                    Number = ++number,
                    Title = "Protect Electronic Health Information",
                    Text = "",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Protect_Electronic_Health_Information,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Protect_Electronic_Health_Information),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Input,
                    Exclusion = (object)"",
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { 
                    Number = ++number,
                    Title = "Clinical Lab-Test Results",
                    Text = "Can be excluded if there are no lab orders",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Clinical_Lab_Test_Results,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17b_Section_18,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Clinical_Lab_Test_Results),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.55),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                        AND OrderServices.ReceivedUserId > 0
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                        AND OrderServices.ReceivedUserId > 0
                    ", @"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new {
                    Number = ++number,
                    Title = "Patient Lists",
                    Text = "",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Patient_Lists,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Patient_Lists),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Input,
                    Exclusion = (object)"",
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_12_Pat-SpecEducationResourcesStp2.pdf
                    Number = ++number,
                    Title = "Preventive Care",
                    Text = "Can be excluded if the provider has not had any office visits in the 24 months prior to the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Preventive_Care,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16b_Section_18_C2,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Preventive_Care),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.1),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT Patients.PatientId) AS CountPatientId 
                    FROM Patients
                    INNER JOIN (
                            SELECT PatientId 
                            FROM PatientAppointments
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility 
                              DATE(ApptDate) BETWEEN DATE(DATE_ADD(?date1, INTERVAL -24 MONTH)) AND DATE(DATE_ADD(?date1, INTERVAL -1 DAY)) 
                              AND DeletedUserId = 0 
                              AND Cancelled = 0 
                              AND CheckedIn = 1 
                            GROUP BY PatientId HAVING COUNT(*) >= 2
                        ) Filter ON (Filter.PatientId = Patients.PatientId)
                    INNER JOIN (
                            SELECT PatientId
                            FROM patientclinicalreminders
                            WHERE DeletedUserId = 0
                                AND Status = 'Completed'
                                AND DATE(CompletedDate) BETWEEN ?date1 AND ?date2
                        ) Reminder on (Reminder.PatientId = Patients.PatientId)
                    WHERE DeletedUserId = 0
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(DISTINCT Patients.PatientId) AS CountPatientId 
                    FROM Patients
                    INNER JOIN (
                            SELECT PatientId 
                            FROM PatientAppointments
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility 
                              DATE(ApptDate) BETWEEN DATE(DATE_ADD(?date1, INTERVAL -24 MONTH)) AND DATE(DATE_ADD(?date1, INTERVAL -1 DAY)) 
                              AND DeletedUserId = 0 
                              AND Cancelled = 0 
                              AND CheckedIn = 1 
                            GROUP BY PatientId HAVING COUNT(*) >= 2
                        ) Filter ON (Filter.PatientId = Patients.PatientId)
                    WHERE DeletedUserId = 0
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                    SELECT
                        COUNT(DISTINCT Patients.PatientId) AS CountPatientId 
                    FROM Patients
                    INNER JOIN (
                            SELECT PatientId 
                            FROM PatientAppointments
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility 
                              DATE(ApptDate) BETWEEN DATE(DATE_ADD(?date1, INTERVAL -24 MONTH)) AND DATE(DATE_ADD(?date1, INTERVAL -1 DAY)) 
                              AND DeletedUserId = 0 
                              AND Cancelled = 0 
                              AND CheckedIn = 1 
                            GROUP BY PatientId HAVING COUNT(*) >= 2
                        ) Filter ON (Filter.PatientId = Patients.PatientId)
                    INNER JOIN (
                            SELECT PatientId
                            FROM patientclinicalreminders
                            WHERE DeletedUserId = 0
                                AND Status = 'Completed'
                                AND DATE(CompletedDate) BETWEEN ?date1 AND ?date2
                        ) Reminder on (Reminder.PatientId = Patients.PatientId)
                    WHERE DeletedUserId = 0
                    ", @"
                    SELECT
                        COUNT(DISTINCT Patients.PatientId) AS CountPatientId 
                    FROM Patients
                    INNER JOIN (
                            SELECT PatientId 
                            FROM PatientAppointments
                            LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider
                            LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name 
                            WHERE ?Provider ?Facility 
                              DATE(ApptDate) BETWEEN DATE(DATE_ADD(?date1, INTERVAL -24 MONTH)) AND DATE(DATE_ADD(?date1, INTERVAL -1 DAY)) 
                              AND DeletedUserId = 0 
                              AND Cancelled = 0 
                              AND CheckedIn = 1 
                            GROUP BY PatientId HAVING COUNT(*) >= 2
                        ) Filter ON (Filter.PatientId = Patients.PatientId)
                    WHERE DeletedUserId = 0
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { 
                    Number = ++number,
                    Title = "Patient-Specific Educational Resources",
                    Text = "Can be excluded if there are no office visits during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Patient_Specific_Educational_Resources,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17b_Section_18_Section_19_34,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Patient_Specific_Educational_Resources),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.1),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new {
                    Number = ++number,
                    Title = "Medication Reconciliation",
                    Text = "Can be excluded if no transitions of care occur during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Medication_Reconciliation,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16c_Section_17b_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Medication_Reconciliation),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.5),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_16_Summary-of-CareRecordStp2.pdf
                    Number = ++number,
                    Title = "Summary of Care - Measure 1",
                    Text = "Can be excluded if the provider transfers a patient ot another setting or refers a patient to another provider fewer than 100 times during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Summary_of_Care_Measure_1,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16c_Section_17b_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Summary_of_Care_Measure_1),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.5),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_16_Summary-of-CareRecordStp2.pdf
                    Number = number,
                    Title = "Summary of Care - Measure 2",
                    Text = "Can be excluded if the provider transfers a patient ot another setting or refers a patient to another provider fewer than 100 times during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Summary_of_Care_Measure_2,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16c_Section_17b_Section_18_Section_19,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Summary_of_Care_Measure_1),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.1),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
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
                    ", @"
                    SELECT
                        COUNT(Patients.PatientId) AS CountPatientId
                    FROM Patients
                        LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                        LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                    WHERE ?Provider DeletedUserId = 0
                        AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_16_Summary-of-CareRecordStp2.pdf
                    Number = number,
                    Title = "Summary of Care - Measure 3",
                    Text = "Can be excluded if the provider transfers a patient ot another setting or refers a patient to another provider fewer than 100 times during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Summary_of_Care_Measure_3,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Summary_of_Care_Measure_3),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Summary_of_Care_Measure_3),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new { // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_17_ImmunizationRegistriesDataSubmission.pdf
                    Number = ++number,
                    Title = "Immunization Registries Data Submission",
                    Text = "Can be excluded if the criteria are met. Please see the webiste for exclusion criteria: <a href=\"http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_16_ImmunizationRegistriesDataSubmission.pdf\">http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_16_ImmunizationRegistriesDataSubmission.pdf</a>",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Immunization_Registries_Data_Submission,
                    Enable = (bool?)null,
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Immunization_Registries_Data_Submission),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Immunization_Registries_Data_Submission),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = false
                },
                new {  // http://www.cms.gov/Regulations-and-Guidance/Legislation/EHRIncentivePrograms/downloads/Stage2_EPCore_18_SecureElectronicMessaging.pdf
                    Number = ++number,
                    Title = "Use Secure Electronic Messaging",
                    Text = "Can  be excluded if there are no office visits during the reporting period or the provider conducts 50% or more of patient encounters in a country where 50% or more of households do not have internet speeds of 3 MBps or greater",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Use_Secure_Electronic_Messaging,
                    Enable = (bool?)null,
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17c_Section_18_Section_34a,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Use_Secure_Electronic_Messaging),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.05),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND (
                            PatientId IN (SELECT PatientId FROM PatientSecureMessages WHERE DATE(Date) BETWEEN DATE(?date1) AND DATE(?date2) AND FromPatient)
                        )
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND (
                            PatientId IN (SELECT PatientId FROM PatientSecureMessages WHERE DATE(Date) BETWEEN DATE(?date1) AND DATE(?date2) AND FromPatient)
                        )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = false
                },
                new {
                    Number = ++stageNumber,
                    Title = "Syndromic Surveillance Data Submission",
                    Text = "Category of provider does not collect ambulatory syndromic surveillance information on patients for the reporting period \n" +
                       "No public health agency in jurisdiction capable of receiving syndrome surveillance data electronically at start of reporting period \n" +
                       "No public health agency in jurisdiction provides information timely on capability to receive syndromic surveillance data \n" +
                       "No public health agency in jurisdiction can enroll additional providers at the start of the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Syndromic_Surveillance_Data_Submission,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Syndromic_Surveillance_Data_Submission),
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Syndromic_Surveillance_Data_Submission),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Syndromic_Surveillance_Data_Submission),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = true
                },
                new {
                    Number = ++stageNumber,
                    Title = "Electronic Notes",
                    Text = "Provider has no office visits during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Electronic_Notes,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Electronic_Notes),
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_18_Section_20d,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Electronic_Notes),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.3),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientId IN (
                            SELECT PatientId
                            FROM ClinicalDocuments
                            WHERE DeletedUserId = 0
                                AND DocumentTemplateId IN (SELECT DocumentTemplateId FROM DocumentTemplates WHERE TemplateType = 2)
                                AND FilePath LIKE '%.rtf'
                        )
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientId IN (
                            SELECT PatientId
                            FROM ClinicalDocuments
                            WHERE DeletedUserId = 0
                                AND DocumentTemplateId IN (SELECT DocumentTemplateId FROM DocumentTemplates WHERE TemplateType = 2)
                                AND FilePath LIKE '%.rtf'
                        )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = true
                },
                new {
                    Number = ++stageNumber,
                    Title = "Imaging Results",
                    Text = "May be excluded if fewer than 100 tests with an image result are ordered during the reporting period or the provider has no access to electronic imaging results at the start of the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Imaging_Results,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Imaging_Results),
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_17b_Section_18,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Imaging_Results),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.1),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(Patients.PatientId) AS CountPatientId
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                        AND OrderId IN (SELECT OrderId FROM OrderServices WHERE ReceivedUserId > 0)
                                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                                    SELECT
                                        COUNT(Patients.PatientId) AS CountPatientId
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                                    SELECT
                                        COUNT(Patients.PatientId) AS CountPatientId
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                        AND OrderId IN (SELECT OrderId FROM OrderServices WHERE ReceivedUserId > 0)
                                    ", @"
                                    SELECT
                                        COUNT(Patients.PatientId) AS CountPatientId
                                    FROM Patients
                                        INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                        LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                        LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                                    WHERE ?Provider
                                        DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                        AND Patients.DeletedUserId = 0
                                        AND OrderTemplates.TemplateName = 'Radiology Requisition'
                                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = true
                },
                new {
                    Number = ++stageNumber,
                    Title = "Family Health History",
                    Text = "Provider has no office visits during the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Family_Health_History,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Family_Health_History),
                    Attest = (object)null,
                    ShowLink = true,
                    Sections = Sections.Section_16a_Section_18_AppixA,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Family_Health_History),
                    Threshold = (double)(!bGenerateCompliance ? -1 : 0.2),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientId IN (
                            SELECT PatientId
                            FROM ClinicalFamilyHistory
                            WHERE relationship IN ('Mother', 'Father', 'Brother', 'Sister', 'Son', 'Daughter')
                                AND FamilyHistoryDescriptionId IN (SELECT FamilyHistoryDescriptionId FROM FamilyHistoryDescription WHERE Label = 'Unknown' OR Snomed != '')
                                AND deleteduserid = 0
                        )
                    ", parameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ExclusionCount = -1,
                    PatientIds = !bGenerateCompliance ? (new[] { new { Key = -1, Value = "" } }) : GetPatients(@"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientId IN (
                            SELECT PatientId
                            FROM ClinicalFamilyHistory
                            WHERE relationship IN ('Mother', 'Father', 'Brother', 'Sister', 'Son', 'Daughter')
                                AND FamilyHistoryDescriptionId IN (SELECT FamilyHistoryDescriptionId FROM FamilyHistoryDescription WHERE Label = 'Unknown' OR Snomed != '')
                                AND deleteduserid = 0
                        )
                    ", @"
                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                    ", parameters, nProviderIds, nFacilityIds),
                    ShowEnableColumn = true
                },
                new {
                    Number = ++stageNumber,
                    Title = "Report Cancer Cases",
                    Text = "Does not diagnose or directly treat cancer \n" +
                       "No public health agency in jurisdiction capable of receiving electronic cancer case information at the beginning of the reporting period \n" +
                       "No public health agency in jurisdiction provides information timely on capability to receive electronic cancer case information \n" +
                       "No public health agency in jurisdiction can enroll additional providers at the start of the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Report_Cancer_Cases,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Report_Cancer_Cases),
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Report_Cancer_Cases),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Report_Cancer_Cases),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = true
                },
                new {
                    Number = ++stageNumber,
                    Title = "Report Specific Cases",
                    Text = "Does not diagnose or directly treat diseases associated with a specialized registry sponsered by a national specialty society or the public health agencies in providers jurisdiction \n" +
                       "No specialized registry sponsered by a public health agency or national specialty society in jurisdiction capable of receiving electronic specific case information at the beginning of the reporting period \n" +
                       "No specialized Registry sponsered by a public health agency or national specialty society in jurisdiction provides information timely on capability to receive electronic specific case information \n" +
                       "No specialized registry sponsered by a public health agency or national specialty society in jurisdiction can enroll additional providers at the start of the reporting period",
                    Item = (Items_2014_Stage_2?)Items_2014_Stage_2.Report_Specific_Cases,
                    Enable = GetEnable(dataSetItems, Items_2014_Stage_2.Report_Specific_Cases),
                    Attest = GetAttest(dataSetItems, Items_2014_Stage_2.Report_Specific_Cases),
                    ShowLink = false,
                    Sections = Sections.None,
                    ColumnType = Exclusion_Column_Type.Checkbox_NumberFromQueryAndTextbox,
                    Exclusion = GetExclusion(dataSetItems, Items_2014_Stage_2.Report_Specific_Cases),
                    Threshold = (double)-1,
                    Denominator = -1,
                    Numerator = -1,
                    ExclusionCount = -1,
                    PatientIds = (object)new[] { new { Key = -1, Value = "" } },
                    ShowEnableColumn = true
                },
            }.ToDataSet();
        }

        /// <summary>
        /// A row exists only when Item, Providers and ServiceFacilities all match exactly, so the
        /// id strings must be built the same way the stored ones were.
        /// </summary>
        public bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Only a single column is selected, because the caller only checks whether any row
            // comes back. The value of item itself is never read.
            string query = @"SELECT item FROM ComplianceDashboardStage20142 WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
            // Unlike Get, the id strings are bound exactly as given, with no null-to-empty step.
            // Callers should pass "" for an empty set so the key has the same form that Get reads
            // and Insert writes.
            var parameters = new Dictionary<string, object> {
                { "?Item", nItem },
                { "?Providers", strProvidersIds },
                { "?ServiceFacilities", strServiceFacilitiesIds }
            };
            // A null row is taken to mean that no row matched. If duplicate rows exist for the
            // key, any one of them makes the result true.
            if (Client.GetDataRow(query, parameters) != null)
            {
                // A match sends Update down its UPDATE branch instead of adding another row.
                return true;
            }
            // This includes a key built in a different order. For example, "7,3" passed here will
            // not find a row stored under "3,7".
            return false;
        }

        /// <summary>
        /// Adds one row for the item and id-set key, holding the three flags as given. The Get
        /// readers take the first row that matches an item, so if a key ever ends up with two rows,
        /// which flags are shown depends on the order the rows come back.
        /// </summary>
        public int Insert(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Returns what Client.Execute returns for the insert. No uniqueness is checked here;
            // Update checks first so that a second row is not added for the same item and id set.
            string query = "INSERT INTO ComplianceDashboardStage20142 (Item, Attest, Enable, Exclusion, Providers, ServiceFacilities) " +
                    "VALUES (?Item, ?Attest, ?Enable, ?Exclusion, ?Providers, ?ServiceFacilities);";
            // The flags are bound as C# bool values. The readers accept either a stored bool or a
            // number through Convert.ToBoolean, where any non-zero number reads as true.
            var parameters = new Dictionary<string, object> {
                { "?Item", nItem },
                { "?Attest", bAttest },
                { "?Enable", bEnable },
                { "?Exclusion", bExclusion },
                { "?Providers", strProvidersIds },
                { "?ServiceFacilities", strServiceFacilitiesIds }
            };
            // The value from Execute is passed straight back to the caller, and Update ignores it.
            return Client.Execute(query, parameters);
        }

        /// <summary>
        /// Writes a choice as an upsert. It updates when a row exists for the item and id set, and
        /// otherwise inserts. The check and the write are two separate statements.
        /// </summary>
        public void Update(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Both branches write all three flags. A caller that wants to change only one flag
            // must pass the other two as they are currently stored, for example as read back
            // through Get, or those two flags will be overwritten.
            if (ExistsItem(nItem, strProvidersIds, strServiceFacilitiesIds))
            {
                // The WHERE clause uses the same three-part key as ExistsItem, so the rows it
                // found are the rows changed. If duplicates exist, all of them receive the new
                // flags together.
                string query = "UPDATE ComplianceDashboardStage20142 " +
                        "SET Attest = ?Attest, Enable = ?Enable, Exclusion = ?Exclusion WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";
                // The key and flag values are the same ones the Insert branch would store, so
                // either branch leaves the item with the same Attest, Enable and Exclusion values.
                var parameters = new Dictionary<string, object> {
                    { "?Attest", bAttest },
                    { "?Enable", bEnable },
                    { "?Exclusion", bExclusion },
                    { "?Item", nItem },
                    { "?Providers", strProvidersIds },
                    { "?ServiceFacilities", strServiceFacilitiesIds }
                };
                // The count returned by Execute is dropped, so Update gives the caller no sign of
                // how many rows were changed.
                Client.Execute(query, parameters);
            }
            else
            {
                // Insert is reached through Client rather than called on this object. The key
                // strings are passed on unchanged, so they must already be in their final joined
                // form.
                Client.ComplianceDashboardStage20142.Insert(nItem, bAttest, bEnable, bExclusion, strProvidersIds, strServiceFacilitiesIds);
            }
        }
        //Common

        private int GetQueryValue(string query, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds, Items_2014_Stage_2 itemType = 0)
        {
            // Stays "" when the list is null or empty. The "" later removes the provider filter
            // altogether, so an empty selection counts across all providers instead of matching
            // none.
            string strProviderIds = "";
            // Same rule for facilities: "" means the facility filter is removed from every place
            // it appears.
            string strFacilityIds = "";
            // Both the null check and the Count check are needed. string.Join would throw on null,
            // and an empty list must leave the string "" so the filter drops out.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // For example, ids [3, 7] give "3,7", which later becomes Providers.ProviderId IN
                // (3,7).
                strProviderIds = string.Join(",", nProviderIds);
            }
            // Checked on its own, so a provider list with no facility list narrows by provider
            // only, and the reverse also holds.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                // For example, facility ids [2] give "2", which becomes
                // ServiceFacilities.servicefacilityid IN (2).
                strFacilityIds = string.Join(",", nFacilityIds);
            }
            // The appointment filter that ?strSubquery expands to. It keeps patients with a
            // checked-in, non-cancelled, non-deleted visit in the date range, narrowed to the
            // chosen providers and facilities. Its own ?Provider and ?Facility markers are filled
            // here, before the text goes into the main query.
            string subquery = @"AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // Each marker is matched with its leading space. " ?Provider" becomes "
            // Providers.ProviderId IN (3,7) AND ", so "WHERE ?Provider ?Facility DATE(...)" still
            // reads as valid SQL. With no ids the marker becomes empty and the filter drops out.
            // The lists hold ints only, so only digits and commas are spliced into the text.
            subquery = subquery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // Appointments join Providers by provider text and ServiceFacilities by facility name,
            // so a filter chosen by id only narrows appointments whose text matches that record.
            // Once a filter is set, an appointment with no matching joined row has a NULL id,
            // fails the IN test and drops out, even though the join is a LEFT JOIN.
            subquery = subquery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // ?strSubquery is swapped in first, and its markers are already filled, so the two
            // Replace calls below only affect markers written directly in the measure query. Any
            // ?-name the Replace calls leave in place, such as ?date1, is sent as a bound
            // parameter.
            query = query.Replace(" ?strSubquery", subquery);
            // A direct ?Provider marker becomes a test on Providers.ProviderId, so any measure
            // query that writes it must have a table or alias named Providers in its FROM clause.
            // Queries with neither ?strSubquery nor ?Provider, such as the Medication
            // Reconciliation ones, are not narrowed by the chosen providers at all. string.Replace
            // is ordinal and case-sensitive, so only the exact marker spelling is rewritten.
            query = query.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // Only queries that write ?Facility and join ServiceFacilities are narrowed by
            // facility directly. The order-based queries carry only ?Provider and no ?strSubquery,
            // so the facility list has no effect on them.
            query = query.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // Reads the single COUNT value that each measure query returns as an int. The same
            // shared dictionary goes with every measure query, whether or not that query's text
            // uses all of the names in it.
            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Lists the patients who are counted in the second query but not in the first. Callers
        /// pass the query that meets the measure first and the full population second, so the
        /// result is the patients who fall short. The returned array always starts with a Key -1,
        /// Value "" entry, and real patients follow in last-name, first-name order.
        /// </summary>
        private object GetPatients(string numeratorQuery, string denominatorQuery, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds)
        {
            // Builds the same id strings as GetQueryValue, so the patient list is filtered exactly
            // like the counts shown beside it on the same row.
            string strProviderIds = "";
            // "" again means the facility filter is removed from both queries.
            string strFacilityIds = "";
            // A null or empty provider list leaves the filter off here too, matching the behaviour
            // of GetQueryValue.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // For example, [3, 7] gives "3,7", the same text GetQueryValue produces for those
                // ids.
                strProviderIds = string.Join(",", nProviderIds);
            }
            // Checked separately from providers, as in GetQueryValue.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                // Joined with a bare comma and no space, like the other joins in this document.
                strFacilityIds = string.Join(",", nFacilityIds);
            }
            // Must be the same text as the appointment filter in GetQueryValue. If the two copies
            // differ, the listed patients will no longer match the counts shown for the same
            // measure.
            string subquery = @"AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // Filled before the subquery is inserted into either query, so both queries receive
            // one identical, already-filtered copy.
            subquery = subquery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // Same facility filter text as GetQueryValue writes, including the trailing AND that
            // joins it to the date test.
            subquery = subquery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // The qualifying query, which callers pass first, gets the appointment filter. Its own
            // markers are rewritten next.
            numeratorQuery = numeratorQuery.Replace(" ?strSubquery", subquery);
            // Filled the same way as in GetQueryValue, so a query that counts against a provider
            // list here lists patients against that same list.
            numeratorQuery = numeratorQuery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // A qualifying query without a ?Facility marker is left unchanged by this call.
            numeratorQuery = numeratorQuery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // The full-population query, which callers pass second, is rewritten in the same order
            // as the qualifying one.
            denominatorQuery = denominatorQuery.Replace(" ?strSubquery", subquery);
            // Both queries must end up with identical filters, or patients outside the chosen
            // providers could appear as falling short.
            denominatorQuery = denominatorQuery.Replace(" ?Provider", strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : "");
            // After this point neither query contains a ?strSubquery, ?Provider or ?Facility
            // marker. Only bound names such as ?date1 remain.
            denominatorQuery = denominatorQuery.Replace(" ?Facility", strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : "");

            // Turns each COUNT select list into a plain id column, so the same SQL text that gave
            // a count now returns the patients behind it. Each search string has to match the
            // measure query exactly, spacing and alias included, or the query stays a count and
            // row[0] becomes that count.
            numeratorQuery = numeratorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // The full-population query gets the same swap, so both queries select one patient id
            // per matching row.
            denominatorQuery = denominatorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // Handles a summed form of the count. DISTINCT(PatientId) lets a patient who appears
            // more than once be selected only once.
            numeratorQuery = numeratorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            // Same summed-form swap for the full-population query.
            denominatorQuery = denominatorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            // The Patients. qualifier is kept because these queries join other tables that also
            // have a PatientId column, and an unqualified name there could be ambiguous.
            numeratorQuery = numeratorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // Same qualified swap for the full-population query.
            denominatorQuery = denominatorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // Dropping DISTINCT can return a patient more than once. That is harmless here,
            // because the ids only feed IN and NOT IN lists, where repeats change nothing.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            // Same swap for the full-population query.
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            // For example, the Preventive Care queries select COUNT(DISTINCT Patients.PatientId)
            // and become lists of Patients.PatientId, possibly repeated by the join to reminders.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // The last of the paired swaps. Any count form not listed here reaches the branch test
            // below unchanged.
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // Filled by exactly one of the two branches below, then run once against the shared
            // parameters.
            string query = "";
            // Order-based measures count orders, not patients. For these, an anti-join on
            // (PatientId, OrderId) lists every patient who has at least one order in the full set
            // with no match in the qualifying set. Both queries must contain the
            // COUNT(Orders.OrderId) text for this branch to run.
            if ((numeratorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0) && (denominatorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0))
            {
                // Two columns are kept so each order can be matched to itself across the two
                // queries. Among the measures in GetCoreObjectivesRows, only Clinical Lab-Test
                // Results uses this count text.
                numeratorQuery = numeratorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                // Both queries must produce the same two columns for the join conditions on
                // PatientId and OrderId to line up.
                denominatorQuery = denominatorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");

                // For example, patient 5 has orders 20 and 21, and only order 20 appears in the
                // qualifying set. Order 21 finds no partner, so patient 5 is listed. SELECT
                // DISTINCT shows the patient once even if several orders are unmatched or the join
                // repeats rows. Both inner queries are inlined as text, so this branch makes one
                // database call.
                query = @"SELECT DISTINCT
	                                Patients.PatientId,
	                                LastName,
	                                FirstName
                                FROM Patients
                                INNER JOIN  (" + denominatorQuery + @") AllOrders ON Patients.PatientId = AllOrders.PatientId
                                LEFT JOIN(" + numeratorQuery + @") ReceivedOrders ON AllOrders.PatientId = ReceivedOrders.PatientId AND AllOrders.OrderId = ReceivedOrders.OrderId
                                WHERE ReceivedOrders.OrderId IS NULL
                                ORDER BY LastName, FirstName
                                ";
            }
            else
            {
                // Collects ids from the second argument, the full population, as a comma-separated
                // list.
                string dqr = "";
                // Collects ids from the first argument, the patients who meet the measure.
                string dqq = "";
                // Reused for both reads, because each list is built completely before the next
                // query runs.
                DataTable dt;

                // The first column of each row is read as the patient id, which works because the
                // Replace calls above made PatientId the first selected column.
                dt = Client.GetDataTable(denominatorQuery, parameters);
                // A null table or one with no rows leaves the list empty, and the "0" step below
                // covers that case.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Every row adds one id, repeats included.
                    foreach (DataRow row in dt.Rows)
                    {
                        // The first column is taken as the id. Convert.ToInt32 throws on a DBNull
                        // value, so that column must never be NULL.
                        int patientId = Convert.ToInt32(row[0]);
                        // The separator goes in only between items, so the list never starts with
                        // a comma.
                        if (dqr != "")
                        {
                            // For example, after ids 4 and 9, the text reads "4, 9".
                            dqr += ", ";
                        }
                        // The ids are ints, so only digits, commas, spaces and any minus sign end
                        // up in the SQL text built below.
                        dqr += patientId.ToString();
                    }
                }

                // Runs second with the same parameters, since the inserted appointment filter
                // still refers to ?date1 and ?date2.
                dt = Client.GetDataTable(numeratorQuery, parameters);
                // An empty qualifying set leaves this list empty, and every patient in the full
                // set is then listed.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Repeated ids do no harm, because they only feed a NOT IN list.
                    foreach (DataRow row in dt.Rows)
                    {
                        // Same first-column rule and DBNull limit as the full-population read.
                        int patientId = Convert.ToInt32(row[0]);
                        // Same separator rule as the first list.
                        if (dqq != "")
                        {
                            // Keeps the ", " spacing the same as the first list, although SQL
                            // ignores the space.
                            dqq += ", ";
                        }
                        // Appended as plain digits, so this list can be spliced straight into the
                        // NOT IN clause.
                        dqq += patientId.ToString();
                    }
                }

                // "0" keeps IN () and NOT IN () valid SQL when a list is empty. With an empty full
                // set nothing is returned. With an empty qualifying set the NOT IN filter excludes
                // no positive id.
                if (dqr == "")
                {
                    // With "0" as the only member of the IN list and no real patient at id 0, the
                    // final query selects nobody.
                    dqr = "0";
                }
                // An empty qualifying set becomes "0" as well.
                if (dqq == "")
                {
                    // NOT IN (0) then removes nothing, so every patient in the full set is listed.
                    dqq = "0";
                }
                // For example, a full set of 4, 9 and 12 with 9 qualifying gives IN (4, 9, 12) AND
                // NOT IN (9), so patients 4 and 12 are returned, ordered by last name and then
                // first name.
                query = @"SELECT
                                PatientId,
                                LastName,
                                FirstName
                            FROM Patients
                            WHERE PatientId IN (" + dqr + @") AND
                                  PatientId NOT IN (" + dqq + @")
                            ORDER BY LastName, FirstName
                            ";
            }

            // The final query goes through the same parameters, because ?date1 and ?date2 can
            // still appear inside the inlined SQL text.
            DataTable dataTable = Client.GetDataTable(query, parameters);
            // The leading placeholder has the same anonymous shape as the placeholders in
            // GetCoreObjectivesRows, which lets PatientIds hold either kind of value. The return
            // type is object because an anonymous type cannot be named in a method signature.
            var patientIds = new[] {
                    new {
                        // Key -1 marks the placeholder, and the filter below never adds a real
                        // patient with a key of zero or less.
                        Key = -1,
                        Value = ""
                    }
                };
            // With no rows, only the placeholder is returned. That is the same value the rows use
            // when patient lists are not computed.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // Rows arrive already sorted by the final query, and the array keeps that order.
                foreach (DataRow row in dataTable.Rows)
                {
                    // Both final queries select a column named PatientId, so this read works the
                    // same way for either branch.
                    int patientId = Convert.ToInt32(row["PatientId"]);
                    // Convert.ToString returns "" for DBNull, so a NULL name becomes an empty
                    // string instead of throwing.
                    string lastName = Convert.ToString(row["LastName"]);
                    // Also "" when NULL, which the comma rule below relies on.
                    string firstName = Convert.ToString(row["FirstName"]);
                    // Ids of zero or below are skipped, so the "0" filler and the leading -1 entry
                    // never show up as patients.
                    if (patientId > 0)
                    {
                        // The name is built as "LastName, FirstName", for example "Doe, Ann". When
                        // either part is empty the comma is left out, so a blank last name gives
                        // just "Ann".
                        string patient = lastName;
                        // The comma appears only when both parts have text. For example, "Doe"
                        // with an empty first name gives "Doe".
                        if (patient != "" && firstName != "")
                        {
                            // For example, "Doe" and "Ann" become "Doe, Ann".
                            patient += ", ";
                        }
                        // When the last name is empty, the result is just the first name, with no
                        // leading comma.
                        patient += firstName;
                        // The new element has the same property names, types and order as the
                        // placeholder, so C# treats both as one anonymous type and Concat
                        // compiles. Each addition copies the array into a new one.
                        patientIds = patientIds.Concat(new[] { new { Key = patientId, Value = patient } }).ToArray();
                    }
                }
            }
            // Always contains at least the placeholder, so callers can rely on a non-empty array.
            return patientIds;
        }

        /// <summary>
        /// Returns the Attest value from the first row whose Item matches. When there is no such
        /// row or no table, it returns false, so a measure that was never saved shows as not
        /// attested.
        /// </summary>
        private object GetAttest(System.Data.DataSet dataSetItems, Items_2014_Stage_2 item)
        {
            // Guards against a null DataSet and one with no tables. Both lead to the false
            // default.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // Scans every stored row for the key, because the DataSet holds choices for all
                // items together.
                foreach (DataRow row in dataSetItems.Tables[0].Rows)
                {
                    // Compares the stored Item against the enum's integer value, so the stored
                    // numbers must stay in step with Items_2014_Stage_2.
                    if (Convert.ToInt32(row["Item"]) == (int)item)
                    {
                        // Returns the first match and stops scanning. Convert.ToBoolean throws if
                        // the stored value is DBNull or cannot be converted.
                        return Convert.ToBoolean(row["Attest"]);
                    }
                }
            }
            // Boxed as object so it fits the Attest property, which also holds null for rows that
            // never call this method.
            return false;
        }

        /// <summary>
        /// Returns the stored Exclusion flag from the first matching row, or false when the item
        /// was never saved.
        /// </summary>
        private object GetExclusion(System.Data.DataSet dataSetItems, Items_2014_Stage_2 item)
        {
            // Same guard as GetAttest. A null DataSet or one with no tables gives false.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // Walks the same rows as GetAttest, but reads a different column.
                foreach (DataRow row in dataSetItems.Tables[0].Rows)
                {
                    // Matching uses the integer value of the enum, as in GetAttest.
                    if (Convert.ToInt32(row["Item"]) == (int)item)
                    {
                        // Boxed as object to fit Exclusion, which on other rows holds the strings
                        // "" or "-".
                        return Convert.ToBoolean(row["Exclusion"]);
                    }
                }
            }
            // False means the exclusion box starts unchecked for a measure that was never saved.
            return false;
        }

        /// <summary>
        /// Returns the stored Enable flag from the first matching row. It returns false, not null,
        /// when nothing was saved.
        /// </summary>
        private bool? GetEnable(System.Data.DataSet dataSetItems, Items_2014_Stage_2 item)
        {
            // Same null and empty guards as the other readers.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // The same linear scan over the rows stored for the key.
                foreach (DataRow row in dataSetItems.Tables[0].Rows)
                {
                    // The first row whose Item equals the enum value wins.
                    if (Convert.ToInt32(row["Item"]) == (int)item)
                    {
                        // Returned as bool? to match the Enable property, which is null on the
                        // core rows that never call this method.
                        return Convert.ToBoolean(row["Enable"]);
                    }
                }
            }
            // A menu measure that was never saved therefore shows as disabled rather than unknown.
            return false;
        }

        /// <summary>
        /// Returns default(T) when the key is missing or its value is null. Otherwise it converts
        /// the value with ChangeType, which throws if the value cannot be converted to T.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            // All three checks are needed. A missing key or a null value would make ChangeType
            // fail or give a meaningless result, so both fall through to default(T).
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                // For example, asking for "?date1" with T as DateTime returns the stored date
                // unchanged. Asking for it with T as string returns its text.
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }
            // This gives 0 for int, false for bool and null for reference types when the key is
            // missing or its value is null.
            return default(T);
        }
    }
}
