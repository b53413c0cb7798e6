/*
 * Stores per-measure Attest, Enable and Exclusion flags in the ComplianceDashboardStage20152 table
 * and builds the rows of a compliance dashboard for a date range and a set of providers and
 * facilities. Update calls ExistsItem to choose between an in-place UPDATE and an Insert made
 * through Client.ComplianceDashboardStage20152. GetCoreObjectivesRows reads the stored flags once
 * through Get. It then builds a fixed array of anonymous measure rows, taking counts from
 * GetQueryValue and missed-patient lists from GetPatients, and turns the array into a DataSet with
 * ToDataSet. GetQueryValue and GetPatients apply the same text substitution for the provider,
 * facility and appointment-subquery markers. GetAttest and GetExclusion scan table 0 of the stored
 * set for the first row whose Item matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the 2015 Stage 2 compliance dashboard. It stores one row of Attest, Enable
    /// and Exclusion flags per measure Item, keyed by the exact provider-id and facility-id
    /// strings. It also builds the measure rows, with their counts and patient lists, that the
    /// dashboard shows.
    /// </summary>
    public class ComplianceDashboardStage20152 : DataAccessObject, IComplianceDashboardStage20152
    {
        #region Table methods

        /// <summary>
        /// Returns every stored measure row for one provider/facility selection. The keys are
        /// compared as whole strings, so "1,2" and "2,1" are different selections and do not share
        /// rows. A null id string is sent as an empty string, so "no selection" has its own set of
        /// rows.
        /// </summary>
        public DataSet Get(string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The filter is plain equality on the joined id lists. Callers must build these
            // strings the same way Update and GetCoreObjectivesRows do: string.Join(",") in the
            // caller's list order.
            string strQuery = "SELECT * FROM ComplianceDashboardStage20152 WHERE Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

            // Each key here matches a ?name placeholder in strQuery by its full text, question
            // mark included. The null-coalescing runs only in this method. A caller passing null
            // therefore reads the rows stored under the empty string, which is also the value
            // GetCoreObjectivesRows produces from an empty id list through string.Join.
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                {"?Providers", strProvidersIds ?? ""},
                {"?ServiceFacilities", strServiceFacilitiesIds ?? ""},
            };
            // Table 0 of the returned set is what GetAttest and GetExclusion search. A missing row
            // there makes both of them report false.
            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Tells Update whether to update or insert. A row counts as present only when Item,
        /// Providers and ServiceFacilities all match exactly.
        /// </summary>
        public bool ExistsItem(int nItem, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // Only the existence of a row matters here, so a single column is enough.
            string strQuery = "SELECT item FROM ComplianceDashboardStage20152 WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

            // Unlike Get, the two key strings go in as given, with no null-to-empty mapping. Here
            // a null is not the same key as the empty string that Get would look up. Only Item is
            // compared as a number; the other two columns are compared as text.
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                {"?Item", nItem},
                {"?Providers", strProvidersIds},
                {"?ServiceFacilities", strServiceFacilitiesIds},
            };
            // GetDataRow yields null when no row matches. That null is the only signal for "not
            // stored yet".
            DataRow drRecord = Client.GetDataRow(strQuery, parameters);
            // Any non-null row means at least one record has this key. One matching row and
            // several matching rows both give the same true answer, because only the first row
            // returned is looked at.
            if (drRecord != null)
            {
                // Update takes true as the signal to run its UPDATE statement. That statement's
                // WHERE clause uses the same three columns, so it reaches every row counted here.
                return true;
            }
            // False sends Update down the insert path, which adds a new row with these exact key
            // strings.
            return false;
        }

        /// <summary>
        /// Adds one measure row for a selection. It does not check for an existing row; Update is
        /// the path that avoids a second row for the same key.
        /// </summary>
        public int Insert(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The column list and the VALUES list must line up one to one. The six placeholders
            // map to the six method arguments in the same order, so adding a column means changing
            // both lists and the dictionary below.
            string strQuery = "INSERT INTO ComplianceDashboardStage20152 (Item, Attest, Enable, Exclusion, Providers, ServiceFacilities) VALUES (?Item, ?Attest, ?Enable, ?Exclusion, ?Providers, ?ServiceFacilities);";

            // The two key strings are stored exactly as given. Get, ExistsItem and Update find
            // this row later only through a string equal to the stored one. The three flags are
            // passed as .NET bool values.
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                {"?Item", nItem},
                {"?Attest", bAttest},
                {"?Enable", bEnable},
                {"?Exclusion", bExclusion},
                {"?Providers", strProvidersIds},
                {"?ServiceFacilities", strServiceFacilitiesIds},
                    };
            // Returns whatever Client.Execute reports for the insert.
            return Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Saves a measure's flags as an upsert. It updates the row when one exists for the same
        /// Item and selection strings, otherwise it inserts. The existence check and the write are
        /// two separate statements.
        /// </summary>
        public void Update(int nItem, bool bAttest, bool bEnable, bool bExclusion, string strProvidersIds, string strServiceFacilitiesIds)
        {
            // The key strings must match the ones stored earlier byte for byte. A different id
            // order or spacing makes this miss and leads to an insert instead.
            if (ExistsItem(nItem, strProvidersIds, strServiceFacilitiesIds))
            {
                // Only the three flags change. Item, Providers and ServiceFacilities form the key
                // and stay as stored.
                string strQuery = "UPDATE ComplianceDashboardStage20152 SET Attest = ?Attest, Enable = ?Enable, Exclusion = ?Exclusion WHERE Item = ?Item AND Providers = ?Providers AND ServiceFacilities = ?ServiceFacilities;";

                // The dictionary carries one entry for each of the six placeholders in the UPDATE
                // text. The three flag values come first and the three key columns after; each
                // entry is found through its placeholder name, not its position.
                Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?Attest", bAttest},
                    {"?Enable", bEnable},
                    {"?Exclusion", bExclusion},
                    {"?Item", nItem},
                    {"?Providers", strProvidersIds},
                    {"?ServiceFacilities", strServiceFacilitiesIds},
                };
                // The result of Execute is not returned, so callers of Update get no count of
                // changed rows. If several rows share this key, for example from repeated direct
                // Insert calls, the WHERE clause gives all of them the new flags.
                Client.Execute(strQuery, parameters);
            }
            else
            {
                // The insert goes through the client's ComplianceDashboardStage20152 instance, not
                // through this object directly.
                Client.ComplianceDashboardStage20152.Insert(nItem, bAttest, bEnable, bExclusion, strProvidersIds, strServiceFacilitiesIds);
            }
        }
        #endregion
        #region Extra methods
        /// <summary>
        /// Builds the dashboard rows for one period and provider/facility selection. When
        /// bGenerateCompliance is false, no count query runs: Total, Denominator, Numerator and
        /// MinReq stay at -1, and Patients holds only the placeholder entry. Only the stored attest
        /// and exclusion flags are read. bHasPrescribersAdvancedRole gates just the eRx Total.
        /// </summary>
        public DataSet GetCoreObjectivesRows(DateTime dtStart, DateTime dtEnd, List<int> nProviderIds, List<int> nFacilityIds, bool bGenerateCompliance, bool bHasPrescribersAdvancedRole)
        {
            // An unset start date (DateTime.MinValue) becomes 1900-01-01, so BETWEEN has a real
            // lower bound instead of year 1.
            if (dtStart == DateTime.MinValue)
            {
                // Only exactly DateTime.MinValue is treated as unset. Any other early date, such
                // as a day in year 2, is passed through unchanged. Every query compares
                // DATE(?date1), so the time of day in dtStart has no effect.
                dtStart = new DateTime(1900, 1, 1);
            }
            // An unset end date becomes 2900-01-01, so an open-ended period still covers every
            // record.
            if (dtEnd == DateTime.MinValue)
            {
                // As with the start date, only DateTime.MinValue triggers the default. An end date
                // earlier than the start is not swapped, and every BETWEEN test then matches
                // nothing, giving zero counts and placeholder-only patient lists.
                dtEnd = new DateTime(2900, 1, 1);
            }
            // The ids are joined in the caller's order. The saved flags are found only when this
            // string matches the one used when they were stored.
            string strProviderIds = string.Join(",", nProviderIds);
            // For provider list [3, 7] and an empty facility list, this yields "3,7" and "". The
            // flag rows are then read with those two exact strings. string.Join throws
            // ArgumentNullException for a null list, so both lists must be non-null here, even
            // though GetQueryValue and GetPatients accept null.
            string strFacilityIds = string.Join(",", nFacilityIds);
            // The stored rows are read once here and then searched for each measure by GetAttest
            // and GetExclusion.
            DataSet dataSetItems = Client.ComplianceDashboardStage20152.Get(strProviderIds, strFacilityIds);
            // These are real query parameters. ?Provider, ?Facility and ?strSubquery are not
            // parameters: GetQueryValue and GetPatients replace them as text before the query
            // runs. The table id and action codes for the audit-trail subquery come from the
            // Tables and Actions constants.
            Dictionary<string, object> dqParameters = new Dictionary<string, object> { { "?date1", dtStart }, { "?date2", dtEnd }, { "?nTablePrescriptions", Tables.TablePrescriptions }, { "?nActionPrint", (int)Actions.ActionPrint }, { "?nActionFax", (int)Actions.ActionFax } };
            // Id numbers the rows in display order. Some rows use "Id = i" without the increment
            // and so carry the same Id as the row before them.
            int i = 0;
            // Every element must have the same anonymous type for new[] to compile. That is why
            // fields are cast to shared types: "as Items_2015_Stage_2?", "as object",
            // "default(bool?)" and -1.0. A measure without a stored item uses
            // default(Items_2015_Stage_2?), and Patients is typed as object so it can hold either
            // the placeholder array or GetPatients' result.
            return (new[] {
                new { 
                    // Rows without counts use -1 in MinReq, Total, Denominator and Numerator to
                    // mean "not computed". MinReq is a fraction: 0.6 means at least 60 percent.
                    Id = ++i,
                    Item = Items_2015_Stage_2.Protect_Electronic_Health_Information as Items_2015_Stage_2?,
                    ItemName = "Protect Patient Health Information",
                    ItemLegalMeaning = "",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Protect_Electronic_Health_Information),
                    Tooltip = "" as object,
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = Exclusion_Column_Type.NoExclusion,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = -1,
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = ++i,
                    Item = Items_2015_Stage_2.Clinical_Decision_Support_Rule_Measure_1 as Items_2015_Stage_2?,
                    ItemName = "Clinical Decision Support Rule - Measure 1",
                    ItemLegalMeaning = "",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Clinical_Decision_Support_Rule_Measure_1),
                    Tooltip = "" as object,
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = Exclusion_Column_Type.NoExclusion,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = -1,
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = i,
                    Item = Items_2015_Stage_2.Clinical_Decision_Support_Rule_Measure_2 as Items_2015_Stage_2?,
                    ItemName = "Clinical Decision Support Rule - Measure 2",
                    ItemLegalMeaning = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions if fewer than 100",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Clinical_Decision_Support_Rule_Measure_2),
                    Tooltip = (!bGenerateCompliance ? "-" : "") as object,
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = !bGenerateCompliance ? Exclusion_Column_Type.NoExclusion : Exclusion_Column_Type.CheckBoxAndText,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                                @"SELECT COUNT(*)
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
                                AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = ++i,
                    Item = default(Items_2015_Stage_2?),
                    ItemName = "CPOE: Medication Orders",
                    ItemLegalMeaning = "Can be excluded if fewer than 100 prescriptions are written during the reporting period. Enter the number of prescriptions written if fewer than 100",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = (!bGenerateCompliance ? "-" : "") as object,
                    HideCheckbox = false,
                    Section = Sections.SectionE26,
                    ExclusionType = !bGenerateCompliance ? Exclusion_Column_Type.NoExclusion : Exclusion_Column_Type.CheckBoxAndText,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.6,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                            AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                            AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                            AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = i,
                    Item = default(Items_2015_Stage_2?),
                    ItemName = "CPOE: Laboratory Orders",
                    ItemLegalMeaning = "Can be excluded if fewer than 100 lab orders are entered during the reporting period. Enter the number of lab orders if fewer than 100",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = (!bGenerateCompliance ? "-" : "") as object,
                    HideCheckbox = false,
                    Section = Sections.SectionEM,
                    ExclusionType = !bGenerateCompliance ? Exclusion_Column_Type.NoExclusion : Exclusion_Column_Type.CheckBoxAndText,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.3,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                            FROM Patients
                                INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                                LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                                LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                            WHERE ?Provider
                                DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                                AND Patients.DeletedUserId = 0
                                AND OrderTemplates.OrderType = 1", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                        FROM Patients
                            INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                            LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                            LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        WHERE ?Provider
                            DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND Patients.DeletedUserId = 0
                            AND OrderTemplates.OrderType = 1", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                        FROM Patients
                            INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                            LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                            LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        WHERE ?Provider
                            DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND Patients.DeletedUserId = 0
                            AND OrderTemplates.OrderType = 1", dqParameters, nProviderIds, nFacilityIds),
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = i,
                    Item = default(Items_2015_Stage_2?),
                    ItemName = "CPOE: Radiology Orders",
                    ItemLegalMeaning = "Can be excluded if fewer than 100 radiology orders are entered during the reporting period. Enter the number of radiology orders if fewer than 100",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = (!bGenerateCompliance ? "-" : "") as object,
                    HideCheckbox = false,
                    Section = Sections.SectionEM,
                    ExclusionType = !bGenerateCompliance ? Exclusion_Column_Type.NoExclusion : Exclusion_Column_Type.CheckBoxAndText,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.3,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                        FROM Patients
                            INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                            LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                            LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        WHERE ?Provider
                            DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND Patients.DeletedUserId = 0
                            AND OrderTemplates.OrderType = 2", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                        FROM Patients
                            INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                            LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                            LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        WHERE ?Provider
                            DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND Patients.DeletedUserId = 0
                            AND OrderTemplates.OrderType = 2", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
                        FROM Patients
                            INNER JOIN Orders ON (Patients.PatientId = Orders.PatientId)
                            LEFT JOIN OrderTemplates ON (Orders.OrderTemplateId = OrderTemplates.OrderTemplateId)
                            LEFT JOIN providers ON (providers.providerid = Orders.providerid)
                        WHERE ?Provider
                            DATE(OrderDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND Patients.DeletedUserId = 0
                            AND OrderTemplates.OrderType = 2", dqParameters, nProviderIds, nFacilityIds),
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = ++i,
                    Item = default(Items_2015_Stage_2?),
                    ItemName = "Electronic Prescribing (eRx)",
                    ItemLegalMeaning = "Can be excluded if fewer than 100 prescriptions are written during the reporting period or if no pharmacies within 10 miles allow eRx. Enter the number of prescriptions if fewer than 100 or select yes if there are no available eRx pharmacies within 10 miles",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = (!bGenerateCompliance ? "-" : "") as object,
                    HideCheckbox = false,
                    Section = Sections.SectionE20,
                    ExclusionType = !bGenerateCompliance ? Exclusion_Column_Type.NoExclusion : Exclusion_Column_Type.CheckBoxAndText,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.5,
                    Total = (!bGenerateCompliance || !bHasPrescribersAdvancedRole) ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                            AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),

                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                                AND prescriptiondetails.ScheduleLevel = ''
                                AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                            @"SELECT COUNT(*)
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
                            AND prescriptiondetails.DeletedUserId = 0", dqParameters, nProviderIds, nFacilityIds),
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new {
                    Id = ++i,
                    Item = Items_2015_Stage_2.Summary_of_Care_Measure_2 as Items_2015_Stage_2?,
                    ItemName = "Health Information Exchange",
                    ItemLegalMeaning = "Can be excluded if the provider transfers a patient ot another setting or refers a patient to another provider fewer than 100 times during the reporting period",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Summary_of_Care_Measure_2),
                    HideCheckbox = true,
                    Section = Sections.SectionE26,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.1,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(@"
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
                        ", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"
                        SELECT
                            COUNT(Patients.PatientId) AS CountPatientId
                        FROM Patients
                            LEFT JOIN PatientPersonalInfo ON(Patients.PatientID = PatientPersonalInfo.PatientID)
                            LEFT JOIN Providers ON (providers.providerid = PatientPersonalInfo.mainproviderid)
                        WHERE ?Provider DeletedUserId = 0
                            AND Patients.PatientId IN (SELECT PatientId FROM clinicalreferralsotherproviders WHERE DATE(date) BETWEEN DATE(?date1) AND DATE(?date2) AND Deleted = 0)
                        ", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"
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
                        ", dqParameters, nProviderIds, nFacilityIds)

                },
                new { 
                    Id = ++i,
                    Item = Items_2015_Stage_2.Patient_Specific_Educational_Resources as Items_2015_Stage_2?,
                    ItemName = "Patient Specific Education",
                    ItemLegalMeaning = "Can be excluded if there are no office visits during the reporting period",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Patient_Specific_Educational_Resources),
                    HideCheckbox = true,
                    Section = Sections.SectionE24,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.1,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                                        @"SELECT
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
                            )", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                        @"SELECT
                            COUNT(*) AS CountTemp
                        FROM Patients
                        WHERE DeletedUserId = 0
                            ?strSubquery", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"SELECT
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
                            )", @"SELECT
                            COUNT(*) AS CountTemp
                        FROM Patients
                        WHERE DeletedUserId = 0
                            ?strSubquery", dqParameters, nProviderIds, nFacilityIds)
                },
                new { 
                    Id = ++i,
                    Item = Items_2015_Stage_2.Medication_Reconciliation as Items_2015_Stage_2?,
                    ItemName = "Medication Reconciliation",
                    ItemLegalMeaning = "Can be excluded if no transitions of care occur during the reporting period",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Medication_Reconciliation),
                    HideCheckbox = true,
                    Section = Sections.SectionE26,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.5,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(@"SELECT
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
                                      )", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"SELECT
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
                                      )", @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                      AND PatientId IN (SELECT PatientId FROM PatientPersonalInfo WHERE PatientPersonalInfo.PatientId = Patients.PatientId AND TransitionOfCare = 1 AND DATE(TransitionOfCareDate) BETWEEN DATE(?date1) AND DATE(?date2))", dqParameters, nProviderIds, nFacilityIds)
                },
                new { 
                    Id = ++i,
                    Item = default(Items_2015_Stage_2?),
                    ItemName = "Patient Electronic Access - Measure 1",
                    ItemLegalMeaning = "",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = "" as object,
                    HideCheckbox = true,
                    Section = Sections.SectionE25,
                    ExclusionType = Exclusion_Column_Type.NoExclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.5,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                        @"SELECT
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
                            )", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                        @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"SELECT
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
                            )", @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds)
                },
                new {
                    Id = i,
                    Item = Items_2015_Stage_2.Patient_Electronic_Access_Measure_2 as Items_2015_Stage_2?,
                    ItemName = "Patient Electronic Access - Measure 2",
                    ItemLegalMeaning = "(1) Doesn’t order or create any of the information listed for inclusion as part of both measures." + Environment.NewLine +
                                        "(2) Conducts 50 percent or more of his or her patient encounters in a county that does not have 50 percent or more of its housing units with 4Mbps broadband availability according to the latest information available from the FCC on the first day of the EHR reporting period.",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Patient_Electronic_Access_Measure_2),
                    HideCheckbox = true,
                    Section = Sections.SectionE25,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.0,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(
                                                        @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType in (12,13))
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(
                                                        @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND MyJaltaLioId > 0
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType in (12,13))
                        AND PatientID IN (SELECT PatientId FROM ClinicalAuditTrail WHERE TableId = 19 AND ActionType IN (100, 101, 104, 103))"
                        , @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds)
                },
                new {
                    Id = ++i,
                    Item = Items_2015_Stage_2.Use_Secure_Electronic_Messaging as Items_2015_Stage_2?,
                    ItemName = "Secure Messaging",
                    ItemLegalMeaning = "Any EP who has no office visits during the EHR reporting period, or any EP who conducts 50 percent or more of his or her patient encounters" +
                                        " in a county that does not have 50 percent or more of its housing  units with 4Mbps broadband availability according to the latest" +
                                        " information available from the FCC on the first day of the EHR reporting period",
                    Enable = default(bool?),
                    Attest = null as object,
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Use_Secure_Electronic_Messaging),
                    HideCheckbox = true,
                    Section = Sections.SectionE28,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = !bGenerateCompliance ? -1.0 : 0.0,
                    Total = !bGenerateCompliance ? -1 : GetQueryValue(@"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (SELECT psm.PatientId FROM PatientSecureMessages AS psm WHERE psm.FromPractice = 1 AND DATE(psm.Date) BETWEEN DATE(?date1) AND DATE(?date2))", dqParameters, nProviderIds, nFacilityIds),
                    Denominator = !bGenerateCompliance ? -1 : GetQueryValue(@"                    SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds),
                    Numerator = -1,
                    Patients = !bGenerateCompliance ? new[]{ new { Id = -1, Value = "" } } : GetPatients(@"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery
                        AND PatientID IN (SELECT psm.PatientId FROM PatientSecureMessages AS psm WHERE psm.FromPractice = 1 AND DATE(psm.Date) BETWEEN DATE(?date1) AND DATE(?date2))"
                        , @"SELECT
                        COUNT(*) AS CountTemp
                    FROM Patients
                    WHERE DeletedUserId = 0
                        ?strSubquery", dqParameters, nProviderIds, nFacilityIds)
                },
                new { 
                    Id = ++i,
                    Item = Items_2015_Stage_2.Immunization_Registries_Data_Submission as Items_2015_Stage_2?,
                    ItemName = "Public Health - Measure 1: Immunization Registry Reporting",
                    ItemLegalMeaning = "Any EP meeting one or more of the following criteria may be excluded from the syndromic surveillance reporting measure if the EP:" + Environment.NewLine +
                                        "(1) Is not in a category of providers from which ambulatory syndromic surveillance data is collected by their jurisdiction's syndromic surveillance system;" + Environment.NewLine +
                                        "(2) Operates in a jurisdiction for which no public health agency is capable of receiving electronic syndromic surveillance data from EPs in the specific standards required to meet the CEHRT definition at the start of the EHR reporting period; or" + Environment.NewLine +
                                        "(3) Operates in a jurisdiction where no public health agency has declared readiness to receive syndromic surveillance data from EPs at the start of the EHR reporting period.",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Immunization_Registries_Data_Submission),
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Immunization_Registries_Data_Submission),
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = -1,
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = i,
                    Item = Items_2015_Stage_2.Syndromic_Surveillance_Data_Submission as Items_2015_Stage_2?,
                    ItemName = "Public Health - Measure 2: Syndromic Surveillance Reporting",
                    ItemLegalMeaning = "Any EP meeting one or more of the following criteria may be excluded from the syndromic surveillance reporting measure if the EP:" + Environment.NewLine +
                                        "(1) Is not in a category of providers from which ambulatory syndromic surveillance data is collected by their jurisdiction's syndromic surveillance system;" + Environment.NewLine +
                                        "(2) Operates in a jurisdiction for which no public health agency is capable of receiving electronic syndromic surveillance data from EPs in the specific standards required to meet the CEHRT definition at the start of the EHR reporting period; or" + Environment.NewLine +
                                        "(3) Operates in a jurisdiction where no public health agency has declared readiness to receive syndromic surveillance data from EPs at the start of the EHR reporting period.",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Syndromic_Surveillance_Data_Submission),
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Syndromic_Surveillance_Data_Submission),
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = -1,
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
                new { 
                    Id = i,
                    Item = Items_2015_Stage_2.Report_Specific_Cases as Items_2015_Stage_2?,
                    ItemName = "Public Health - Measure 3: Specialized Registry Reporting",
                    ItemLegalMeaning = "Any EP meeting at least one of the following criteria may be excluded from the specialized registry reporting measure if the EP:" + Environment.NewLine +
                                        "(1) Does not diagnose or treat any disease or condition associated with, or collect relevant data that is collected by, a specialized" +
                                            " registry in their jurisdiction during the EHR reporting period;" + Environment.NewLine +
                                            "(2) Operates in a jurisdiction for which no specialized registry is capable of accepting electronic registry transactions in the specific" +
                                            " standards required to meet the CEHRT definition at the start of the EHR reporting period; or" + Environment.NewLine +
                                            "(3) Operates in a jurisdiction where no specialized registry for which the EP is eligible has declared readiness to receive electronic" +
                                            " registry transactions at the beginning of the EHR reporting period.",
                    Enable = default(bool?),
                    Attest = GetAttest(dataSetItems, Items_2015_Stage_2.Report_Specific_Cases),
                    Tooltip = GetExclusion(dataSetItems, Items_2015_Stage_2.Report_Specific_Cases),
                    HideCheckbox = false,
                    Section = Sections.None,
                    ExclusionType = Exclusion_Column_Type.Exclusion,
                    MinReq = -1.0,
                    Total = -1,
                    Denominator = -1,
                    Numerator = -1,
                    Patients = new[]{ new { Id = -1, Value = "" } } as object
                },
            }).ToDataSet();
        }

        /// <summary>
        /// Runs one COUNT query and returns it as an int. Before running, it swaps the "
        /// ?strSubquery", " ?Provider" and " ?Facility" markers for SQL text. A marker is matched
        /// only when a space comes right before it. For "WHERE ?Provider ?Facility DATE(...)" with
        /// providers [3,7] and no facilities, the result reads "WHERE Providers.ProviderId IN (3,7)
        /// AND DATE(...)".
        /// </summary>
        private int GetQueryValue(string query, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds)
        {
            // An empty string means "no filter". A null or empty list removes that condition
            // entirely, so all providers or all facilities are counted.
            string strProviderIds = "";
            // Both strings stay empty unless the matching list has ids. The empty value later
            // selects the blank replacement, which deletes the marker instead of inserting an IN
            // filter.
            string strFacilityIds = "";
            // The null test comes first and short-circuits, so Count is never read on a null list.
            // A null list and an empty list both mean that no provider filter is applied.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // For [3, 7] this gives "3,7", which the format string below turns into
                // "Providers.ProviderId IN (3,7) AND ". A one-element list [5] gives "5" and the
                // filter IN (5).
                strProviderIds = string.Join(",", nProviderIds);
            }
            // Facility ids are handled on their own, apart from providers, so either filter can
            // apply without the other. Providers only with no facilities, or facilities only with
            // no providers, are both valid inputs.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                // For [12] this gives "12", which becomes "ServiceFacilities.servicefacilityid IN
                // (12) AND " wherever a facility marker stands after a space.
                strFacilityIds = string.Join(",", nFacilityIds);
            }

            // Shared subquery that limits patients to those with an appointment in the period that
            // was checked in and not cancelled or deleted. It is filtered by the same providers
            // and facilities as the outer query.
            string strSubquery = @"AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // The inserted fragment ends in " AND " so the next condition follows it directly.
            // With no ids, the marker and its leading space are removed together and the WHERE
            // clause still reads correctly.
            strSubquery = strSubquery.Replace(
                " ?Provider",
                strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : ""
                );
            // The facility marker is replaced after the provider marker. With providers [3,7] and
            // facilities [12], "WHERE ?Provider ?Facility DATE(" becomes "WHERE
            // Providers.ProviderId IN (3,7) AND  ServiceFacilities.servicefacilityid IN (12) AND
            // DATE(". The doubled spaces do not change the SQL.
            strSubquery = strSubquery.Replace(
                " ?Facility",
                strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : ""
                );
            // The subquery is inserted with its own markers already filled in. The outer
            // replacements that follow therefore only touch markers in the measure's query itself.
            query = query.Replace(" ?strSubquery", strSubquery);
            // Provider markers left in the measure's own text are filled here. Queries such as the
            // Patient Specific Education count carry no provider marker of their own. They are
            // narrowed to the selected providers only through the appointment subquery inserted
            // just above.
            query = query.Replace(
                " ?Provider",
                strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : ""
                );
            // Queries with no ServiceFacilities join, such as the CPOE laboratory and radiology
            // counts, contain only the provider marker. nFacilityIds therefore has no effect on
            // those rows.
            query = query.Replace(
                " ?Facility",
                strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : ""
                );
            // The ids are written into the SQL as text from int lists, so only digits and commas
            // reach the statement.
            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Returns the patients counted in the denominator but not in the numerator: the ones who
        /// missed the measure. The first entry is always the placeholder {Id = -1, Value = ""},
        /// followed by matching patients ordered by last name, then first name. The marker handling
        /// here must match GetQueryValue, so both queries are filtered the same way as the
        /// dashboard counts.
        /// </summary>
        private object GetPatients(string numeratorQuery, string denominatorQuery, Dictionary<string, object> parameters, List<int> nProviderIds, List<int> nFacilityIds)
        {
            // Built exactly as in GetQueryValue, so the patient list is filtered by the same
            // providers and facilities as the numbers on the same dashboard row.
            string strProviderIds = "";
            string strFacilityIds = "";
            // Null and empty lists both leave the provider filter out of the numerator and
            // denominator queries.
            if (nProviderIds != null && nProviderIds.Count > 0)
            {
                // For [3, 7] this gives "3,7". Because the ids come from int values, the text
                // holds only digits and commas.
                strProviderIds = string.Join(",", nProviderIds);
            }
            // The facility list is checked on its own, in the same way as the provider list above.
            if (nFacilityIds != null && nFacilityIds.Count > 0)
            {
                strFacilityIds = string.Join(",", nFacilityIds);
            }

            // This copy of the appointment subquery must stay identical in text to the one in
            // GetQueryValue. If only one copy is edited, the patient list and the Total or
            // Denominator shown beside it are filtered differently.
            string strSubquery = @"AND PatientID IN (SELECT PatientId FROM PatientAppointments LEFT JOIN Providers ON PatientAppointments.Provider = Providers.Provider LEFT JOIN ServiceFacilities ON PatientAppointments.Facility = ServiceFacilities.Name WHERE ?Provider ?Facility DATE(PatientAppointments.ApptDate) BETWEEN DATE(?date1) AND DATE(?date2) AND PatientAppointments.DeletedUserId = 0 AND PatientAppointments.Cancelled = 0 AND PatientAppointments.CheckedIn = 1)";
            // Markers inside the subquery are filled first, before the subquery is inserted into
            // the two measure queries. The later replacements on those queries then find no
            // provider marker left inside the inserted text.
            strSubquery = strSubquery.Replace(
                " ?Provider",
                strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : ""
                );
            // With no facility ids, the marker and its leading space are removed. For example "
            // ?Facility DATE(" becomes " DATE(", so the WHERE clause still reads as valid SQL.
            strSubquery = strSubquery.Replace(
                " ?Facility",
                strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : ""
                );
            // The numerator gets the finished subquery. For queries that contain no "
            // ?strSubquery", such as the Health Information Exchange ones, this Replace leaves the
            // text unchanged.
            numeratorQuery = numeratorQuery.Replace(" ?strSubquery", strSubquery);
            // Provider markers in the numerator's own text are replaced with the same IN list or
            // with nothing, as in GetQueryValue.
            numeratorQuery = numeratorQuery.Replace(
                " ?Provider",
                strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : ""
                );
            // The numerator's facility markers are handled last, after the subquery and provider
            // replacements, in the same order GetQueryValue uses.
            numeratorQuery = numeratorQuery.Replace(
                " ?Facility",
                strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : ""
                );
            // The denominator is prepared the same way but separately, because the two queries can
            // carry different markers. In Patient Electronic Access - Measure 1, for example, only
            // the numerator holds its own provider and facility markers.
            denominatorQuery = denominatorQuery.Replace(" ?strSubquery", strSubquery);
            denominatorQuery = denominatorQuery.Replace(
                " ?Provider",
                strProviderIds != "" ? string.Format(" Providers.ProviderId IN ({0}) AND ", strProviderIds) : ""
                );
            // After this step neither query contains a marker. The date and table values in
            // parameters are the only remaining placeholders.
            denominatorQuery = denominatorQuery.Replace(
                " ?Facility",
                strFacilityIds != "" ? string.Format(" ServiceFacilities.servicefacilityid IN ({0}) AND ", strFacilityIds) : ""
                );

            // Each COUNT header is rewritten into a patient-id column so the same query text
            // returns ids instead of a count. The match is on exact text: a COUNT written with
            // different spacing or alias stays a COUNT and yields one number instead of ids.
            numeratorQuery = numeratorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");
            // The same header rewrite on the denominator gives both result sets the same shape: a
            // single patient-id column first, which the position-based reads further down rely on.
            denominatorQuery = denominatorQuery.Replace("COUNT(*) AS CountTemp", "PatientId");

            // A header that sums CountTemp becomes a DISTINCT patient-id column. Each patient then
            // appears once in place of one summed number.
            numeratorQuery = numeratorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");
            // The denominator is rewritten the same way, so both sides of the comparison change
            // together whenever this header is present.
            denominatorQuery = denominatorQuery.Replace("SUM(CountTemp) AS CountTemp", "DISTINCT(PatientId)");

            // The header with the Patients prefix is replaced before the DISTINCT forms are. The
            // search strings differ, so neither replacement changes text meant for the other.
            numeratorQuery = numeratorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // The Health Information Exchange queries use this header. After the rewrite they
            // return Patients.PatientId once for each row of the LEFT JOINs with
            // PatientPersonalInfo and Providers.
            denominatorQuery = denominatorQuery.Replace("COUNT(Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // The Patient Electronic Access - Measure 1 numerator uses this header. The rewrite
            // leaves a plain PatientId column without DISTINCT, so the id list built from it may
            // repeat ids.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");
            // On the denominator this replacement only acts when that query also counts distinct
            // unprefixed ids. Otherwise the text stays as it is.
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT PatientId) AS CountPatientId", "PatientId");

            // The prefixed DISTINCT form gets its own replacement because "COUNT(DISTINCT
            // PatientId)" is not part of this string. The earlier replacement does not catch this
            // header.
            numeratorQuery = numeratorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");
            // After all header rewrites, a query whose header matched none of the forms above
            // still selects a count. Its single number is then read as if it were a patient id.
            denominatorQuery = denominatorQuery.Replace("COUNT(DISTINCT Patients.PatientId) AS CountPatientId", "Patients.PatientId");

            // Filled by one of the two branches below. The empty starting value is always replaced
            // before the final query runs.
            string strQuery = "";
            // Order-level comparison applies only when both queries select COUNT(Orders.OrderId).
            // In that case a patient is listed when at least one of their denominator orders has
            // no matching numerator order. IndexOf > 0 holds for any real match, because the
            // header is never the first character of the query.
            if (numeratorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0 && denominatorQuery.IndexOf("COUNT(Orders.OrderId) AS CountOrderId") > 0)
            {
                // Each side now yields one row per patient and order. Orders from the denominator
                // can then be matched one by one against orders in the numerator.
                numeratorQuery = numeratorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                // The denominator gets the same two-column select, so the join below can compare
                // PatientId and OrderId on both sides.
                denominatorQuery = denominatorQuery.Replace("COUNT(Orders.OrderId) AS CountOrderId", "Patients.PatientId, Orders.OrderId");
                // The LEFT JOIN with "IS NULL" keeps orders that have no numerator match. DISTINCT
                // then collapses several missed orders of one patient into one row.
                strQuery = @"SELECT DISTINCT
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
                // Otherwise the comparison is by patient. Both id sets are loaded into memory and
                // written into the final query as literal lists.
                string strDenominatorIds = "";
                // The numerator ids are collected the same way. Their empty default also becomes
                // "0" further down.
                string strNumeratorIds = "";

                #region denominatorQuery
                // The denominator query runs first with the shared date and table parameters. Each
                // returned row adds one id to a comma-separated string.
                DataTable dtDenominator = Client.GetDataTable(denominatorQuery, parameters);
                // A null table or an empty result leaves strDenominatorIds empty. That value is
                // later turned into the single id 0.
                if (dtDenominator != null && dtDenominator.Rows.Count > 0)
                {
                    // Rows are read in the order the database returns them. The final query sorts
                    // by name, so this order does not reach the caller.
                    foreach (DataRow drRecord in dtDenominator.Rows)
                    {
                        // Column 0 is the patient id left behind by the header rewrite above. Any
                        // query whose first column is not an id gives wrong values here.
                        int nPatientId = Convert.ToInt32(drRecord[0]);
                        // A separator goes before every id except the first. Ids 5, 9 and 14 build
                        // "5, 9, 14".
                        if (strDenominatorIds != "")
                        {
                            strDenominatorIds = strDenominatorIds + ", ";
                        }
                        // Concatenating an int to a string uses its decimal text, so 14 adds "14".
                        strDenominatorIds = strDenominatorIds + nPatientId;
                    }
                }
                #endregion
                #region numeratorQuery
                // The same variable is reused to hold the numerator rows.
                dtDenominator = Client.GetDataTable(numeratorQuery, parameters);
                // The numerator rows are collected like the denominator's, into their own string,
                // so the two id sets stay apart.
                if (dtDenominator != null && dtDenominator.Rows.Count > 0)
                {
                    foreach (DataRow drRecord in dtDenominator.Rows)
                    {
                        // As in the denominator loop, column 0 is read by position.
                        // Convert.ToInt32 throws if that column holds a DBNull.
                        int nPatientId = Convert.ToInt32(drRecord[0]);
                        if (strNumeratorIds != "")
                        {
                            // The separator rule is the same as for the denominator: none before
                            // the first id.
                            strNumeratorIds = strNumeratorIds + ", ";
                        }
                        strNumeratorIds = strNumeratorIds + nPatientId;
                    }
                }
                #endregion
                // A "0" stands in for an empty list, because "IN ()" is not valid SQL. An empty
                // denominator then returns no patients, and an empty numerator excludes nobody.
                if (strDenominatorIds == "")
                {
                    // With the single id 0, IN (0) can only match a patient whose id is 0. The
                    // loop at the end drops such a patient, because it keeps only ids above 0.
                    strDenominatorIds = "0";
                }
                if (strNumeratorIds == "")
                {
                    // Example: denominator ids 5, 9, 14 and numerator ids 9 give patients 5 and
                    // 14, sorted by last name, then first name. With no numerator ids, all three
                    // are listed.
                    strNumeratorIds = "0";
                }
                // Duplicate ids in either list do not change the result, because IN compares by
                // membership.
                strQuery = @"SELECT
                                PatientId,
                                LastName,
                                FirstName
                            FROM Patients
                            WHERE PatientId IN (" + strDenominatorIds + @") AND
                                  PatientId NOT IN (" + strNumeratorIds + @")
                            ORDER BY LastName, FirstName
                            ";
            }
            // The text of strQuery already contains everything it needs. The parameters are passed
            // along as they are.
            DataTable dtTemp = Client.GetDataTable(strQuery, parameters);
            // The placeholder entry matches the empty Patients value of the other rows and gives
            // the anonymous array its element type.
            var oPatients = new[] { new { Id = -1, Value = "" } };
            // A null table or no rows leaves only the placeholder. The caller always gets at least
            // a one-element array.
            if (dtTemp != null && dtTemp.Rows.Count > 0)
            {
                // The rows arrive sorted by LastName, then FirstName, and that order is kept in
                // the array after the placeholder.
                foreach (DataRow drPatient in dtTemp.Rows)
                {
                    // Columns are read by name here, not by position as above. Both final query
                    // shapes select PatientId, LastName and FirstName under these names.
                    int nPatientId = Convert.ToInt32(drPatient["PatientId"]);
                    // Convert.ToString turns a DBNull last name into an empty string. The
                    // name-joining step below then treats that part as absent.
                    string strLastName = Convert.ToString(drPatient["LastName"]);
                    // A DBNull first name also becomes an empty string, so a patient with neither
                    // name gets an empty Value but is still listed.
                    string strFirstName = Convert.ToString(drPatient["FirstName"]);
                    // Ids of zero or below are skipped, so the id 0 used for an empty list and the
                    // -1 of the placeholder never show up as patient entries.
                    if (nPatientId > 0)
                    {
                        // The comma goes in only when both parts are present. "Doe" and "Ann" give
                        // "Doe, Ann"; "Doe" and "" give "Doe"; "" and "Ann" give "Ann".
                        string strPatientName = strLastName;
                        // string.Empty and "" are equal, so these tests check for empty text. A
                        // name made only of spaces counts as present.
                        if (strPatientName != string.Empty && strFirstName != string.Empty)
                        {
                            strPatientName = strPatientName + ", ";
                        }
                        // Appending an empty first name leaves the last name as it is, which gives
                        // the "Doe" case described above.
                        strPatientName = strPatientName + strFirstName;
                        // The array is copied to a list and back to add each entry, because the
                        // anonymous element type can only be written through inference.
                        var oPatients2 = oPatients.ToList();
                        // The new element has the same property names, types and order as the
                        // placeholder. It is therefore the same anonymous type and can be added to
                        // the list.
                        oPatients2.Add(new { Id = nPatientId, Value = strPatientName });
                        // The array is replaced on every patient added, so earlier references to
                        // oPatients still point at the shorter array.
                        oPatients = oPatients2.ToArray();
                    }
                }
            }
            // Returned as object so it fits the Patients property, which is typed object in
            // GetCoreObjectivesRows and otherwise holds a placeholder array.
            return oPatients;
        }

        /// <summary>
        /// Returns the stored Attest flag of the first row for this item, boxed as object. It
        /// returns false when there is no data set, no table, or no such row.
        /// </summary>
        private object GetAttest(DataSet dataSetItems, Items_2015_Stage_2 item)
        {
            // A null data set, one with no tables, and an item stored with Attest false all end in
            // the same false. A caller cannot tell "not stored" from "stored false".
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // Rows are scanned in table order and the first match wins. A second row for the
                // same item, which a direct Insert can create, is never read.
                foreach (DataRow drRecord in dataSetItems.Tables[0].Rows)
                {
                    // Item is stored as the enum's int value, so the enum numbers must stay the
                    // same for saved rows to be found again.
                    if (Convert.ToInt32(drRecord["Item"]) == (int)item)
                    {
                        // Convert.ToBoolean accepts a stored bool or a number, where nonzero means
                        // true. A DBNull Attest value throws InvalidCastException.
                        return (Convert.ToBoolean(drRecord["Attest"]));
                    }
                }
            }
            // The result is boxed, so the Attest property, typed object, can hold this bool or the
            // null used by rows that have no stored item.
            return false;
        }

        /// <summary>
        /// Same lookup as GetAttest, but for the Exclusion flag. The result becomes the Tooltip of
        /// the exclusion-type rows.
        /// </summary>
        private object GetExclusion(DataSet dataSetItems, Items_2015_Stage_2 item)
        {
            // The same guards as GetAttest apply. A data set that is null or has no tables gives
            // false without touching Rows.
            if (dataSetItems != null && dataSetItems.Tables.Count > 0)
            {
                // Only table 0 is searched, the table filled by Get's single SELECT.
                foreach (DataRow drRecord in dataSetItems.Tables[0].Rows)
                {
                    // Convert.ToInt32 throws if a stored Item is DBNull. The match is against the
                    // enum's int value, not its name.
                    if (Convert.ToInt32(drRecord["Item"]) == (int)item)
                    {
                        // Only the Exclusion column is read. The Attest and Enable values of the
                        // same row do not affect this result.
                        return (Convert.ToBoolean(drRecord["Exclusion"]));
                    }
                }
            }
            // A missing row shows as false in the Tooltip column of that measure's row.
            return false;
        }

        /// <summary>
        /// Reads a dictionary value converted to T. It returns default(T) when the dictionary is
        /// null, the key is missing, or the value is null. Convert.ChangeType throws when the value
        /// cannot be converted to T.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            // The three checks run left to right and short-circuit. The indexer is never reached
            // for a null dictionary or a missing key, so no KeyNotFoundException can occur.
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                // Convert.ChangeType needs an IConvertible value. A boxed long 5 with T = int
                // gives 5, while the string "abc" with T = int throws FormatException. T cannot be
                // a Nullable type, because ChangeType does not convert to Nullable<>.
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }
            else
            {
                // default(T) is 0 for int, false for bool and null for reference types. For value
                // types, a missing key and a stored zero or false give the same result.
                return default(T);
            }
        }
        #endregion
    }
}
