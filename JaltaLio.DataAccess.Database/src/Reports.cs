/*
 * Turns a stored report definition into a MySQL query, runs it and returns the result set. GetData
 * reads the report row and downloads its SQL text. It checks the list-valued filters with
 * ValidateReportListParameters, then edits the SQL by text replacement chosen by the report's type
 * and sub-type. Most edits put extra conditions after anchor text in the stored query, such as
 * WHERE, WHERE 1=1 or 0=0; some append conditions to the end. After the switch, shared steps add
 * per-user row limits through the %ulimit token, the sort clause, date widening and a fixed set of
 * named parameters, and then Client.GetDataSet runs the text.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
// Client is both the Client property and its type, so Client.Report*SubTypes name the enums of DataAccessClient
using Client = JaltaLio.DataAccess.Database.DataAccessClient;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports, IDataAccessObject
    {
        /// <summary>
        /// Returns the data corresponding to the specified report with the specified date-range filters.
        ///
        /// The stored queries may use:
        ///     ?dtStart
        ///     ?dtEnd
        ///     ?CurrentDate
        /// </summary>
        public DataSet GetData(int nReportId, DateTime dtStart, DateTime dtEnd, DateTime dtCurrentDate, Dictionary<string, object> parameters)
        {
            // The report row supplies the type and sub-type that pick the switch branch, the
            // storage id of the SQL text, the report name (the price-list branch compares it) and
            // a default sort clause. Convert.ToInt32 throws on a DBNull value, so the type,
            // sub-type and storage-id columns must be filled for any report to run.
            DataRow dr = Client.Reports35.GetById(nReportId);
            int nType = Convert.ToInt32(dr["ReportType"]), nSubType = Convert.ToInt32(dr["ReportSubType"]);
            int nStorageId = Convert.ToInt32(dr["ReportSqlStorageId"]);
            string strReportName = Convert.ToString(dr["ReportName"]);
            // The stored query is kept as bytes and decoded as UTF-8, and every later edit works
            // on this one string. String.Replace(string, string) compares ordinally and is
            // case-sensitive, so each anchor a branch looks for must appear in the stored text
            // with exactly that spelling and case. Where an anchor is missing, the Replace leaves
            // the text unchanged and that filter is silently absent from the query.
            string strSql = Encoding.UTF8.GetString(Client.Storage.Download(nStorageId));
            // strSortSql starts as the report row's own sort text. Some branches overwrite it: new
            // patients, the inventory grouping options and the payments-collected search names.
            // After the switch, a value that is not blank is appended as ORDER BY.
            string strSortSql = Convert.ToString(dr["ReportSortSql"]);
            String strSqlFinal;

            // These named parameters are bound when the query runs. A few branches add their own
            // keys during the switch, namely the patient-list name bounds and the insurance names.
            // The shared keys are added after the switch with Dictionary.Add, which throws
            // ArgumentException if a branch has already used one of those names.
            Dictionary<string, object> lstParameters = new Dictionary<string, object>();

            // Validation runs before any list value is spliced into the text, so a malformed ID
            // list raises ArgumentException here and no query is run. For example, FacilityIds
            // "1;2" fails while "1, 2" passes. Keys outside the validator's two sets, such as
            // PatientName, Company or InsurancesIds, are not checked by this call.
            ValidateReportListParameters(parameters);

            // The outer switch picks the report family and each inner switch the sub-type. A
            // branch edits strSql, strSortSql, dtStart, dtEnd or lstParameters, and a few also
            // refresh helper data first. A type or sub-type with no matching case leaves the
            // stored text as it is, and only the shared steps after the switch change it.
            switch (nType)
            {
                case (int)Client.ReportType.eDeveloper:
                    switch (nSubType)
                    {
                        case (int)Client.ReportDeveloperSubTypes.eSQLQuery:
                            int nPatientId = this.GetValue<int>(parameters, "PatientId");
                            if (nPatientId > 0)
                            {
                                // Every "0=0" in the stored query gains the patient condition, so
                                // the query must use the alias Pat wherever that text appears. The
                                // id is an int formatted with ToString, so only digits and
                                // possibly a minus sign reach the text, and an id of 0 or less
                                // adds nothing. Example: PatientId 42 turns "WHERE 0=0" into
                                // "WHERE 0=0 AND Pat.PatientId = 42".
                                strSql = strSql.Replace("0=0", "0=0 AND Pat.PatientId = " + nPatientId.ToString());
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case (int)Client.ReportType.ePatient:
                    switch (nSubType)
                    {
                        // The emergency-contact, next-of-kin and plain patient lists add no
                        // filters of their own. They run as stored, subject only to the %ulimit,
                        // sort and parameter steps after the switch.
                        case (int)Client.ReportPatientSubTypes.eEmergencyContact:
                            break;
                        case (int)Client.ReportPatientSubTypes.eNextOfKin:
                            break;
                        case (int)Client.ReportPatientSubTypes.ePatient:
                            break;
                        case (int)Client.ReportPatientSubTypes.eBirthdays:
                            {
                                // DateRange decides whether a date-of-birth window is added at
                                // all. IgnoreYear then chooses between comparing month and day
                                // only, and comparing full dates. With DateRange off, IgnoreYear
                                // has no effect.
                                var dateRange = this.GetValue<bool>(parameters, "DateRange");
                                var ignoreYear = this.GetValue<bool>(parameters, "IgnoreYear");
                                if (dateRange && ignoreYear)
                                {
                                    // The query for the year 2009 is arbitrary. Converting the dates to year '2009' allows
                                    // all patients to appear if the orignal birth-dates were reasonable (29 Feb -> 28 Feb)
                                    strSql = strSql.Replace("WHERE", "WHERE DATE_FORMAT(Patients.DOB,'2009-%m-%d') BETWEEN DATE_FORMAT(?dtStart,'2009-%m-%d') AND DATE_FORMAT(?dtEnd,'2009-%m-%d') AND ");
                                }
                                // With the year kept, DATE(DOB) must fall between the two dates
                                // themselves. A window covering one calendar year therefore finds
                                // only patients born within that window, not everyone whose
                                // birthday falls in it.
                                if (dateRange && !ignoreYear)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE DATE(Patients.DOB) BETWEEN DATE(?dtStart) AND DATE(?dtEnd) AND ");
                                }
                                // Each Replace("WHERE", ...) rewrites every WHERE in the stored
                                // text and puts its condition directly after the keyword, so the
                                // filter applied last ends up first. With date, facility and
                                // provider all set, the clause reads "WHERE provider AND facility
                                // AND date AND" followed by the stored conditions. Because the
                                // inserted text ends in AND, the stored query needs a condition
                                // after each WHERE.
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    // The facility list goes straight into IN (...) and relies on
                                    // ValidateReportListParameters having accepted it as a
                                    // comma-separated list of literals. Example: "3, 5" yields
                                    // "PatientPersonalInfo.MainFacilityId IN (3, 5) AND".
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityId IN (" + strFacilityIds + ") AND");
                                }
                                var strProviderIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(strProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderId IN (" + strProviderIds + ") AND");
                                }
                            }
                            break;
                        case (int)Client.ReportPatientSubTypes.eDemographicSummary:
                            // The patient type is free text, so it is escaped and put inside
                            // quotes instead of being validated as a list. Facility and provider
                            // use the same WHERE-prefix style as the birthday report, so provider
                            // ends up in front of facility, which is in front of the patient type.
                            var strPatientType = this.GetValue<string>(parameters, "PatientType");
                            if (!String.IsNullOrEmpty(strPatientType))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.PatientType = '" + MySqlHelper.EscapeString(strPatientType) + "' AND");
                            }
                            var strFacilityIds_DS = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_DS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityId IN (" + strFacilityIds_DS + ") AND");
                            }
                            var strProviderIds_DS = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_DS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderId IN (" + strProviderIds_DS + ") AND");
                            }
                            break;
                        case (int)Client.ReportPatientSubTypes.eEventType:
                            // Event-type conditions are appended to the end of the stored text.
                            // The stored query must therefore end inside its WHERE clause, with no
                            // GROUP BY, ORDER BY or LIMIT after it. The ORDER BY built from
                            // strSortSql is added only after all such appends.
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                strSql += " AND PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd ";
                            }
                            // A missing EventTypeName becomes "" through ?? before escaping, so
                            // EscapeString never gets null and the emptiness test skips the
                            // filter. The name is matched exactly, not as a prefix.
                            var strEventTypeName = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "EventTypeName") ?? "");
                            if (!String.IsNullOrEmpty(strEventTypeName))
                            {
                                strSql += " AND EventType.Name = '" + strEventTypeName + "'";
                            }
                            break;

                        case (int)Client.ReportPatientSubTypes.eNewPatients:
                            {
                                var dateRange = this.GetValue<bool>(parameters, "DateRange");
                                // New patients hook every condition onto the lower-case text
                                // "patients.deleteduserid = 0". Each replacement keeps that text
                                // at the front of its output, so a later filter lands right after
                                // it and before earlier ones. With date then facility set, the
                                // text reads "= 0 AND ...MainFacilityID IN (f) AND
                                // Patients.CreateDate BETWEEN ...".
                                if (dateRange)
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND Patients.CreateDate BETWEEN ?dtStart AND ?dtEnd ");
                                }
                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds))
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND PatientPersonalInfo.MainFacilityID IN (" + facilityIds + ")");
                                }
                                var providerIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(providerIds))
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND PatientPersonalInfo.MainProviderID IN (" + providerIds + ")");
                                }
                                // Only a positive coordinator id adds the filter; the id is
                                // written into the text as digits.
                                var coordinatorId = this.GetValue<int>(parameters, "CoordinatorId");
                                if (coordinatorId > 0)
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND Coordinators.CoordinatorId = " + coordinatorId.ToString() + " ");
                                }
                                // This report always sorts by facility name, whatever sort text
                                // its report row carries.
                                strSortSql = "ServiceFacilities.name";
                                break;
                            }

                        case (int)Client.ReportPatientSubTypes.ePatientInsurance:
                            {
                                // Insurance-list filters use the same lower-case
                                // "patients.deleteduserid = 0" anchor as the new-patients report,
                                // so conditions stack with the newest first.
                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds))
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND PatientPersonalInfo.MainFacilityID IN (" + facilityIds + ")");
                                }
                                var providerIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(providerIds))
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND PatientPersonalInfo.MainProviderID IN (" + providerIds + ")");
                                }
                                // The company filter keeps patients whose type-0 or type-1
                                // insurance row, taken by each subquery with LIMIT 1, has a
                                // company beginning with the text. EscapeString deals with quotes
                                // and backslashes, but % and _ in the value keep their LIKE
                                // meaning. Example: "Blue" matches "Blue Shield" and "Bluebird".
                                var insuranceCompany = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "InsuranceCompany") ?? "");
                                if (!String.IsNullOrEmpty(insuranceCompany))
                                {
                                    strSql = strSql.Replace("patients.deleteduserid = 0",
                                        " patients.deleteduserid = 0 AND ((SELECT patientinsurance.company FROM  patientinsurance WHERE patientinsurance.patientid = patients.patientid  " +
                                                        "AND patientinsurance.InsuranceType= 0 LIMIT 1) LIKE '" + insuranceCompany + "%'" +
                                                        " OR (SELECT patientinsurance.company FROM  patientinsurance WHERE patientinsurance.patientid = patients.patientid  " +
                                                        "AND patientinsurance.InsuranceType= 1 LIMIT 1) LIKE '" + insuranceCompany + "%' )");
                                }

                                break;
                            }

                        case (int)Client.ReportPatientSubTypes.ePatientList:
                            {
                                // The escaped name feeds LIKE 'name%' against "Last, First". An
                                // empty name gives LIKE '%', which keeps every row whose CONCAT is
                                // not null, because CONCAT returns NULL when either name part is
                                // NULL. This condition is always added and becomes the innermost
                                // of the WHERE prefixes.
                                String hasName = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "PatientName") ?? "");
                                String from = this.GetValue<string>(parameters, "From");
                                String thru = this.GetValue<string>(parameters, "Thru");
                                strSql = strSql.Replace("WHERE", "WHERE CONCAT(Patients.LastName,', ',Patients.FirstName) LIKE '" + hasName + "%' AND");
                                // From and Thru bound the last name: both set gives BETWEEN, From
                                // alone gives an open upper end, Thru alone an open lower end. The
                                // values travel as the bound parameters ?From and ?Thru, not as
                                // text in the query.
                                if (from.Length > 0 && thru.Length > 0)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Patients.LastName BETWEEN ?From AND ?Thru AND");
                                }
                                else if (from.Length > 0)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Patients.LastName >= ?From AND");
                                }
                                else if (thru.Length > 0)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Patients.LastName < ?Thru AND");
                                }
                                // Both parameters are added whether or not a range clause uses
                                // them, and they go to GetDataSet with the shared parameters.
                                lstParameters.Add("?From", from);
                                // Appending "~~" stretches the upper bound past names that begin
                                // with the Thru text, because '~' sorts after letters in ASCII
                                // order. Example: Thru "Smith" is bound as "Smith~~", so
                                // "Smithson" still falls below it; 's' comes before '~'.
                                lstParameters.Add("?Thru", thru + "~~");
                                // ORDER BY is appended here, before the provider, facility and
                                // referral edits. Those edits change WHERE or "FROM Patients",
                                // which still occur earlier in the text, so they keep working even
                                // though the text now ends in this clause.
                                strSql += " ORDER BY Patients.LastName,Patients.FirstName";
                                var providerIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(providerIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderId IN (" + providerIds + ") AND");
                                }
                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityId IN (" + facilityIds + ") AND");
                                }
                                var showRS = this.GetValue<bool>(parameters, "ShowReferralSource");
                                var showRD = this.GetValue<bool>(parameters, "ShowReferralDetail");
                                // The referral options change the column list by rewriting "FROM
                                // Patients" so the extra columns come just before it. They also
                                // replace each WHERE with a set of LEFT JOINs followed by a fresh
                                // WHERE, which puts the joins ahead of every condition inserted
                                // above.
                                if (showRS || showRD)
                                {
                                    if (showRS)
                                    {
                                        // The joins reach RefSource through the treatment plans
                                        // and the referral view. The RefSource.disabled = 0 test
                                        // sits in the join condition, not in WHERE, so a patient
                                        // whose source is disabled or missing still appears, with
                                        // a null label.
                                        var where = "LEFT JOIN PatientTreatmentPlans ON (Patients.PatientID =  PatientTreatmentPlans.PatientID)\r\n" +
                                                   "                                                   LEFT JOIN vReferralSourceData ON (PatientTreatmentPlans.patienttreatmentplanid = vReferralSourceData.PatientTreatmentPlanID)\r\n" +
                                                   "                                                   LEFT JOIN RefSource ON (vReferralSourceData.RefSourceId = RefSource.refsourceid AND RefSource.disabled = 0)\r\n" +
                                                   "                                                   WHERE ";
                                        // Without ShowReferralDetail only the source label is
                                        // added; with it the detail column from the same view is
                                        // added as well. The joins are identical either way.
                                        if (!showRD)
                                        {
                                            strSql = strSql.Replace("FROM Patients", ",RefSource.label AS 'ReferralSource' FROM Patients");
                                        }
                                        else
                                        {
                                            strSql = strSql.Replace("FROM Patients", ",RefSource.label AS 'ReferralSource', vReferralSourceData.RefSourceDetail As 'ReferralDetails' FROM Patients");
                                        }
                                        strSql = strSql.Replace("WHERE", where);
                                    }
                                }
                                else
                                {
                                    strSql = strSql.Replace("FROM Patients", ",vReferralSourceData.RefSourceDetail As 'ReferralDetails' FROM Patients");
                                    strSql = strSql.Replace("WHERE", "LEFT JOIN PatientTreatmentPlans ON (Patients.PatientID =  PatientTreatmentPlans.PatientID)\r\n" +
                                                                    "                                                                   LEFT JOIN vReferralSourceData ON (PatientTreatmentPlans.patienttreatmentplanid = vReferralSourceData.PatientTreatmentPlanID)\r\n" +
                                                                    "                                                                   WHERE ");
                                }
                            }
                            break;

                        case (int)Client.ReportPatientSubTypes.eProviderChangeRequests:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Conditions for provider change requests are appended to the end,
                                // with the same rule as event types: the stored query must end
                                // inside its WHERE clause.
                                strSql += " AND Patients.CreateDate BETWEEN ?dtStart AND ?dtEnd ";
                            }

                            var serviceids_pcr = this.GetValue<string>(parameters, "FacilityIds");
                            if (!string.IsNullOrEmpty(serviceids_pcr))
                            {
                                // Both the date and facility conditions are appended, so the
                                // facility filter comes after the date filter in the final text.
                                strSql = strSql + " AND patientpersonalinfo.MainFacilityID IN (" + serviceids_pcr + ")";
                            }

                            break;
                        case (int)Client.ReportPatientSubTypes.eProviderPatientAppointments:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // This date test uses the bare ApptDate column, so the stored
                                // query must have only one table with a column of that name in
                                // scope.
                                strSql = strSql.Replace("WHERE", "WHERE  ApptDate BETWEEN ?dtStart AND ?dtEnd AND ");
                            }
                            // Facility and provider filters compare names, not ids, and the value
                            // is placed between a pair of quotes. The value must therefore already
                            // hold the inner separators: North','South gives IN ('North','South').
                            // The validator checks this shape by wrapping the value in quotes
                            // before matching.
                            var copyFacilityNames = this.GetValue<string>(parameters, "FacilityNames");
                            if (!string.IsNullOrEmpty(copyFacilityNames))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Facility IN ('" + copyFacilityNames + "') AND ");
                            }

                            // Providers
                            var providerNames = this.GetValue<string>(parameters, "ProviderNames");
                            if (!string.IsNullOrEmpty(providerNames))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Provider IN ('" + providerNames + "') AND");
                            }

                            // NoShow and Cancelled combine like this: both set adds nothing;
                            // NoShow alone drops cancelled rows unless they are also no-shows;
                            // Cancelled alone drops no-shows; neither drops both. MySQL treats a
                            // non-zero integer as true, so NOT col keeps rows where the column is
                            // 0.
                            var showNoShow = this.GetValue<bool>(parameters, "NoShow");
                            var showCancelled = this.GetValue<bool>(parameters, "Cancelled");
                            if (!(showNoShow && showCancelled))
                            {
                                if (showNoShow)
                                    strSql = strSql.Replace("WHERE", "WHERE ((PatientAppointments.Cancelled AND PatientAppointments.NoShow) OR NOT PatientAppointments.Cancelled) AND");
                                else if (showCancelled)
                                    strSql = strSql.Replace("WHERE", "WHERE NOT PatientAppointments.NoShow AND");
                                else
                                    strSql = strSql.Replace("WHERE", "WHERE NOT PatientAppointments.Cancelled AND NOT PatientAppointments.NoShow AND");
                            }
                            break;

                        case (int)Client.ReportPatientSubTypes.eReferringDoctorList:
                            var referringDoctorId = this.GetValue<int>(parameters, "ReferringDoctorId");
                            if (referringDoctorId > 0)
                            {
                                strSql += " AND ReferringDoctors.ReferringDoctorID = " + referringDoctorId.ToString();
                            }
                            break;

                        case (int)Client.ReportPatientSubTypes.ePatientReferral:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                strSql = strSql.Replace("GROUP BY", " AND Patients.CreateDate BETWEEN ?dtStart AND ?dtEnd GROUP BY ");
                            }

                            var copyFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                            if (!string.IsNullOrEmpty(copyFacilityIds))
                            {
                                strSql = strSql.Replace("GROUP BY", " AND patientpersonalinfo.MainFacilityID IN (" + copyFacilityIds + ") GROUP BY ");
                            }

                            strSql = strSql.Replace("LEFT JOIN tReferralSourceData ON (PatientTreatmentPlans.PatientTreatmentPlanID = tReferralSourceData.PatientTreatmentPlanID)",
                                    "LEFT  JOIN tReferralSourceData    ON (PatientTreatmentPlans.PatientTreatmentPlanID = tReferralSourceData.PatientTreatmentPlanID AND tReferralSourceData.UserID = " + Client.LoggedUserId + ") ");
                            break;
                        case (int)Client.ReportPatientSubTypes.ePatientSearchReport:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientTreatmentPlans.EntryDate BETWEEN ?dtStart AND ?dtEnd AND ");
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case (int)Client.ReportType.eAppointment:
                    switch (nSubType)
                    {
                        case (int)Client.ReportAppointmentSubTypes.ePatientAppointmentConfirmation:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The date, deleted and cancelled conditions are appended to
                                    // the end, while the reminder and resource filters use the
                                    // WHERE prefix. The stored query must therefore have a WHERE
                                    // that is also its last clause. NOT
                                    // PatientAppointments.DeletedUserId is true only when that id
                                    // is 0.
                                    strSql += " AND PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd ";
                                }
                                if (!(this.GetValue<bool>(parameters, "ShowDeleted")))
                                {
                                    strSql += " AND NOT PatientAppointments.DeletedUserId";
                                }
                                if (!(this.GetValue<bool>(parameters, "ShowCancelled")))
                                {
                                    strSql += " AND NOT PatientAppointments.Cancelled";
                                }
                                var hideEmailSent_AC = this.GetValue<bool>(parameters, "HideEmailSent");
                                var hideTexPageSent_AC = this.GetValue<bool>(parameters, "HideTexPageSent");
                                // Hiding sent reminders compares each reminder date with a fixed
                                // cutoff literal. A date at or before the cutoff counts as not
                                // sent. With both flags one combined condition is added; otherwise
                                // only the matching one is added.
                                if (hideEmailSent_AC && hideTexPageSent_AC)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND PatientAppointments.textreminderdate = '1900-01-01' AND ");
                                }
                                else if (hideEmailSent_AC)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND ");
                                }
                                else if (hideTexPageSent_AC)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.textreminderdate <= '2001-01-01' AND ");
                                }

                                // Resource ids go into IN (...) after validation as a literal
                                // list. Added last, this test becomes the first condition after
                                // WHERE.
                                var strApptResourceIds = this.GetValue<string>(parameters, "ApptResourceIds");
                                if (!String.IsNullOrEmpty(strApptResourceIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientApptResources.ApptResourceID IN (" + strApptResourceIds + ") AND ");
                                }
                            }
                            break;

                        case (int)Client.ReportAppointmentSubTypes.ePatientConfirmationSummary:
                            {
                                // The confirmation summary takes the same options as the
                                // confirmation report. Here every condition goes in through the
                                // WHERE prefix, so its stored query may have GROUP BY or other
                                // clauses after WHERE.
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd AND");
                                }
                                if (!(this.GetValue<bool>(parameters, "ShowDeleted")))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE NOT PatientAppointments.DeletedUserID AND ");
                                }
                                if (!(this.GetValue<bool>(parameters, "ShowCancelled")))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE NOT PatientAppointments.cancelled AND ");
                                }
                                var hideEmailSent_APS = this.GetValue<bool>(parameters, "HideEmailSent");
                                var hideTexPageSent_APS = this.GetValue<bool>(parameters, "HideTexPageSent");
                                if (hideEmailSent_APS && hideTexPageSent_APS)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND PatientAppointments.textreminderdate = '1900-01-01' AND ");
                                }
                                else if (hideEmailSent_APS)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND ");
                                }
                                else if (hideTexPageSent_APS)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.textreminderdate <= '2001-01-01' AND ");
                                }
                                // Use facility strings instead of integers
                                var copyFacilityNames_APS = this.GetValue<string>(parameters, "FacilityNames");
                                if (!string.IsNullOrEmpty(copyFacilityNames_APS))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Facility IN ('" + copyFacilityNames_APS + "') AND ");
                                }

                                // Providers
                                var providerNames_APS = this.GetValue<string>(parameters, "ProviderNames");
                                if (!string.IsNullOrEmpty(providerNames_APS))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Provider IN ('" + providerNames_APS + "') AND ");
                                }

                                var apptResourceIds_AS = this.GetValue<string>(parameters, "ApptResourceIds");
                                if (!String.IsNullOrEmpty(apptResourceIds_AS))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientApptResources.ApptResourceID IN (" + apptResourceIds_AS + ") AND ");
                                }
                            }
                            break;

                        case (int)Client.ReportAppointmentSubTypes.ePatientCancelledAppointments:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd AND");
                                }
                                // With ShowDeleted off, three conditions are added together: not
                                // deleted, cancelled and not a no-show. With ShowDeleted on, none
                                // of the three is added and the stored query alone decides which
                                // appointments appear.
                                if (!(this.GetValue<bool>(parameters, "ShowDeleted")))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE NOT PatientAppointments.DeletedUserID AND PatientAppointments.Cancelled AND NOT PatientAppointments.NoShow AND ");
                                }
                                var copyFacilityNames_PCA = this.GetValue<string>(parameters, "FacilityNames");
                                if (!string.IsNullOrEmpty(copyFacilityNames_PCA))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Facility IN ('" + copyFacilityNames_PCA + "') AND ");
                                }

                                // Providers
                                var providerNames_PCA = this.GetValue<string>(parameters, "ProviderNames");
                                if (!string.IsNullOrEmpty(providerNames_PCA))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Provider IN ('" + providerNames_PCA + "') AND ");
                                }

                                var apptResourceIds_PCA = this.GetValue<string>(parameters, "ApptResourceIds");
                                if (!String.IsNullOrEmpty(apptResourceIds_PCA))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientApptResources.ApptResourceID IN (" + apptResourceIds_PCA + ") AND ");
                                }
                            }
                            break;

                        // The check-in, check-out, sign-in and daily-schedule sub-types share one
                        // filter block, because the case labels are stacked.
                        case (int)Client.ReportAppointmentSubTypes.ePatientCheckInReport:
                        case (int)Client.ReportAppointmentSubTypes.ePatientCheckOutReport:
                        case (int)Client.ReportAppointmentSubTypes.ePatientSignInSheet:
                        case (int)Client.ReportAppointmentSubTypes.ePatientDailySchedule:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd AND");
                                }
                                var showDeleted_APCR = this.GetValue<bool>(parameters, "ShowDeleted");
                                var showCancelled_APCR = this.GetValue<bool>(parameters, "ShowCancelled");
                                // Both ShowDeleted and ShowCancelled set adds no filter.
                                // ShowDeleted alone keeps deleted rows plus rows that are neither
                                // deleted nor cancelled. ShowCancelled alone keeps cancelled rows
                                // plus rows that are neither. With neither set, only rows that are
                                // neither deleted nor cancelled remain.
                                if (!(showDeleted_APCR && showCancelled_APCR))
                                {
                                    if (showDeleted_APCR)
                                        strSql = strSql.Replace("WHERE", "WHERE (PatientAppointments.DeletedUserID OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) AND ");
                                    else if (showCancelled_APCR)
                                        strSql = strSql.Replace("WHERE", "WHERE (PatientAppointments.Cancelled OR (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.cancelled)) AND ");
                                    else
                                        strSql = strSql.Replace("WHERE", "WHERE (NOT PatientAppointments.DeletedUserID AND NOT PatientAppointments.Cancelled) AND");
                                }
                                var hideEmailSent_APCR = this.GetValue<bool>(parameters, "HideEmailSent");
                                var hideTexPageSent_APCR = this.GetValue<bool>(parameters, "HideTexPageSent");
                                if (hideEmailSent_APCR && hideTexPageSent_APCR)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND PatientAppointments.textreminderdate <= '2001-01-01' AND ");
                                }
                                else if (hideEmailSent_APCR)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.emailreminderdate <= '2001-01-01' AND ");
                                }
                                else if (hideTexPageSent_APCR)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.textreminderdate <= '2001-01-01' AND ");
                                }
                                var copyFacilityNames_APCR = this.GetValue<string>(parameters, "FacilityNames");
                                if (!string.IsNullOrEmpty(copyFacilityNames_APCR))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Facility IN ('" + copyFacilityNames_APCR + "') AND ");
                                }

                                // Providers
                                var providerNames_APCR = this.GetValue<string>(parameters, "ProviderNames");
                                if (!string.IsNullOrEmpty(providerNames_APCR))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Provider IN ('" + providerNames_APCR + "') AND ");
                                }

                                var bShowConsentContactNumbers_APCR = this.GetValue<bool>(parameters, "ShowConsentContactNumbers");
                                // The ??ShowConsentContactNumbers token is replaced in the text
                                // itself by the literal 1 or 0, not bound as a parameter. Every
                                // occurrence is replaced, and a query without the token is left
                                // unchanged.
                                strSql = strSql.Replace("??ShowConsentContactNumbers", bShowConsentContactNumbers_APCR ? "1" : "0");

                                var apptResourceIds_APCR = this.GetValue<string>(parameters, "ApptResourceIds");
                                if (!String.IsNullOrEmpty(apptResourceIds_APCR))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientApptResources.ApptResourceID IN (" + apptResourceIds_APCR + ") AND ");
                                }
                            }
                            break;
                        case (int)Client.ReportAppointmentSubTypes.eTimeClockReport:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The time-clock report filters on session start time, service
                                    // facility ids and user ids, all through the WHERE prefix.
                                    // User ids end up first and the date last.
                                    strSql = strSql.Replace("WHERE", "WHERE (TimeClockSesions.StartTime) BETWEEN ?dtStart AND ?dtEnd AND ");
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds + ") AND ");
                                }
                                var strUserIds = this.GetValue<string>(parameters, "UserIds");
                                if (!String.IsNullOrEmpty(strUserIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Users.UserId IN (" + strUserIds + ") AND ");
                                }
                            }

                            break;
                        case (int)Client.ReportAppointmentSubTypes.eScheduleBreakOut:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The schedule breakout takes only a date window and the
                                    // quoted facility and provider name lists, in the same format
                                    // as the other appointment reports.
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.ApptDate BETWEEN ?dtStart AND ?dtEnd AND");
                                }

                                // Use facility strings instead of integers
                                var copyFacilityNames_AA_BO = this.GetValue<string>(parameters, "FacilityNames");

                                if (!string.IsNullOrEmpty(copyFacilityNames_AA_BO))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Facility IN ('" + copyFacilityNames_AA_BO + "') AND ");
                                }

                                // Providers
                                var providerNames_AA_BO = this.GetValue<string>(parameters, "ProviderNames");
                                if (!string.IsNullOrEmpty(providerNames_AA_BO))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.Provider IN ('" + providerNames_AA_BO + "') AND ");
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case (int)Client.ReportType.eInventory:
                    switch (nSubType)
                    {
                        case (int)Client.ReportInventorySubTypes.eStockAdjustments:

                            // The stock-adjustment and product-change reports call
                            // RefreshInventoryAdjustmentsCache with dtStart; the current-stock and
                            // valuation reports pass null. The value passed is the caller's
                            // dtStart, before the wide-time-frame adjustment near the end. Each
                            // call happens before the query is run.
                            RefreshInventoryAdjustmentsCache(dtStart);

                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Stock-adjustment filters hook on the exact text "WHERE 1=1".
                                // Each replacement keeps that text at the front, so conditions
                                // stack right after it, newest first. Example: facility then
                                // product gives "WHERE 1=1 AND Products.ProductID IN (p)  AND
                                // ServiceFacilities.ServiceFacilityID IN (f)". Each insert starts
                                // with AND, so the stored text may have anything after 1=1.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(vInventoryadjustments.Adjustdatetime) BETWEEN ?dtStart AND ?dtEnd ");
                            }

                            var facilityIds_SA = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(facilityIds_SA))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityID IN (" + facilityIds_SA + ") ");
                            }

                            var manufacturerIds_SA = this.GetValue<string>(parameters, "ManufacturerIds");
                            if (!String.IsNullOrEmpty(manufacturerIds_SA))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Recipients.RecipientID IN (" + manufacturerIds_SA + ") ");
                            }

                            var productCategoryIds_SA = this.GetValue<string>(parameters, "ProductCategoryIds");
                            if (!String.IsNullOrEmpty(productCategoryIds_SA))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ProductCategories.ProductCategoryID IN (" + productCategoryIds_SA + ") ");
                            }

                            var productIds_SA = this.GetValue<string>(parameters, "ProductIds");
                            if (!String.IsNullOrEmpty(productIds_SA))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Products.ProductID IN (" + productIds_SA + ") ");
                            }
                            break;
                        case (int)Client.ReportInventorySubTypes.eInventoryProductChangeReport:

                            RefreshInventoryAdjustmentsCache(dtStart);

                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // The product change report uses the bare WHERE prefix instead of
                                // the 1=1 anchor. Every WHERE keyword in its stored text,
                                // including any in subqueries, receives each condition.
                                strSql = strSql.Replace("WHERE", "WHERE DATE(vInventoryadjustments.Adjustdatetime) BETWEEN ?dtStart AND ?dtEnd AND ");
                            }

                            var facilityIds_IPCR = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(facilityIds_IPCR))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityID IN (" + facilityIds_IPCR + ") AND ");
                            }

                            var manufacturerIds_IPCR = this.GetValue<string>(parameters, "ManufacturerIds");
                            if (!String.IsNullOrEmpty(manufacturerIds_IPCR))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Recipients.RecipientID IN (" + manufacturerIds_IPCR + ") AND ");
                            }

                            var productCategoryIds_IPCR = this.GetValue<string>(parameters, "ProductCategoryIds");
                            if (!String.IsNullOrEmpty(productCategoryIds_IPCR))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + productCategoryIds_IPCR + ") AND ");
                            }

                            var productIds_IPCR = this.GetValue<string>(parameters, "ProductIds");
                            if (!String.IsNullOrEmpty(productIds_IPCR))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + productIds_IPCR + ") AND ");
                            }
                            break;
                        case (int)Client.ReportInventorySubTypes.eInventoryCurrentStockAndValue:
                            {
                                // Current stock passes null to the cache refresh instead of a
                                // start date, so that refresh is not bound to the report's start.
                                RefreshInventoryAdjustmentsCache(null);

                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds))
                                {
                                    // These filters use the "WHERE 1=1" anchor with no trailing
                                    // space after each insert, so conditions stack newest first.
                                    // Vendors are matched on the Recipients alias and
                                    // manufacturers on RecipientsManu, as the existing notes say.
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityID IN (" + facilityIds + ")");
                                }
                                var vendorIds = this.GetValue<string>(parameters, "VendorIds");
                                if (!String.IsNullOrEmpty(vendorIds))
                                {
                                    // Recipients = Vendors
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Recipients.RecipientID IN (" + vendorIds + ")");
                                }
                                var manufacturerIds = this.GetValue<string>(parameters, "ManufacturerIds");
                                if (!String.IsNullOrEmpty(manufacturerIds))
                                {
                                    // RecipientsManu = Manufacturers
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND RecipientsManu.RecipientID IN (" + manufacturerIds + ")");
                                }
                                var productCategoryIds = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!String.IsNullOrEmpty(productCategoryIds))
                                {
                                    // ProductCategories = Categories
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ProductCategories.ProductCategoryID IN (" + productCategoryIds + ")");
                                }
                                if (!this.GetValue<bool>(parameters, "DisabledProducts"))  // default = hide Disabled Product(s)
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Products.Disabled = 0");
                                }
                                // GroupBy is compared with exact lower-case strings. Any other
                                // value, including null, leaves the report row's sort text. The
                                // sort names unqualified columns, so these names must be output
                                // columns of the stored query.
                                var strGroupBy = this.GetValue<string>(parameters, "GroupBy");
                                if (strGroupBy == "category")
                                {
                                    strSortSql = "Name, Category, ProductName";
                                }
                                if (strGroupBy == "manufacturer")
                                {
                                    strSortSql = "Name, Manufacturer, ProductName";
                                }
                                if (strGroupBy == "vendor")
                                {
                                    strSortSql = "Name, Vendor, ProductName";
                                }
                                // Include 1 keeps products at or below their warning level and
                                // Include 2 only those strictly below, both on a separate "WHERE
                                // 2=2" anchor. Example: with lowstockwarning 5, a product with
                                // OnHand 5 appears for 1 but not for 2. A warning of 0 excludes
                                // the product in both modes.
                                var nInclude = this.GetValue<int>(parameters, "Include");
                                if (nInclude == 1) // Low Stock
                                {
                                    strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND (lowstockwarning > 0 AND OnHand <= lowstockwarning) ");
                                }
                                if (nInclude == 2)
                                {
                                    strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND (Lowstockwarning > 0 AND OnHand <  lowstockwarning) ");
                                }
                            }
                            break;
                        case (int)Client.ReportInventorySubTypes.eInventoryStockOnHand:
                            {
                                // Stock on hand takes the same filters as current stock but has no
                                // disabled-product or low-stock options.
                                RefreshInventoryAdjustmentsCache(null);

                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityID IN (" + facilityIds + ")");
                                }
                                var vendorIds = this.GetValue<string>(parameters, "VendorIds");
                                if (!String.IsNullOrEmpty(vendorIds))
                                {
                                    // Recipients = Vendors
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Recipients.RecipientID IN (" + vendorIds + ")");
                                }
                                var manufacturerIds = this.GetValue<string>(parameters, "ManufacturerIds");
                                if (!String.IsNullOrEmpty(manufacturerIds))
                                {
                                    // RecipientsManu = Manufacturers
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND RecipientsManu.RecipientID IN (" + manufacturerIds + ")");
                                }
                                var productCategoryIds = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!String.IsNullOrEmpty(productCategoryIds))
                                {
                                    // ProductCategories = Categories
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ProductCategories.ProductCategoryID IN (" + productCategoryIds + ")");
                                }

                                // Here the grouping sorts by table-qualified columns, so the
                                // stored query must join ServiceFacilities, ProductCategories and
                                // both Recipients aliases under those names.
                                var strGroupBy = this.GetValue<string>(parameters, "GroupBy");
                                if (strGroupBy == "category")
                                {
                                    strSortSql = "ServiceFacilities.Name, ProductCategories.Name, Products.ProductName";
                                }
                                if (strGroupBy == "manufacturer")
                                {
                                    strSortSql = "ServiceFacilities.Name, RecipientsManu.RecipientOrganization, Products.ProductName";
                                }
                                if (strGroupBy == "vendor")
                                {
                                    strSortSql = "ServiceFacilities.Name, Recipients.RecipientOrganization, Products.ProductName";
                                }
                            }
                            break;

                        case (int)Client.ReportInventorySubTypes.eInventoryCurrentStockAndValueFifo:
                            {
                                // The FIFO valuation takes only facility, manufacturer, category
                                // and product filters on the "WHERE 1=1" anchor; it has no vendor,
                                // grouping or disabled-product options.
                                RefreshInventoryAdjustmentsCache(null);

                                var facilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!string.IsNullOrEmpty(facilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityID IN (" + facilityIds + ")");
                                }
                                var manufacturerIds = this.GetValue<string>(parameters, "ManufacturerIds");
                                if (!string.IsNullOrEmpty(manufacturerIds))
                                {
                                    // RecipientsManu = Manufacturers
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND RecipientsManu.RecipientID IN (" + manufacturerIds + ")");
                                }
                                var productCategoryIds = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!string.IsNullOrEmpty(productCategoryIds))
                                {
                                    // ProductCategories = Categories
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ProductCategories.ProductCategoryID IN (" + productCategoryIds + ")");
                                }
                                var productIds = this.GetValue<string>(parameters, "ProductIds");
                                if (!string.IsNullOrEmpty(productIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Products.ProductID IN (" + productIds + ")");
                                }
                            }
                            break;
                        case (int)Client.ReportInventorySubTypes.eInventoryValuation:
                            {
                                RefreshInventoryAdjustmentsCache(null);

                                // Valuation filters use the WHERE prefix. ProductTypes goes into
                                // IN as a validated literal list, and the disabled-product test
                                // added last becomes the first condition after WHERE.
                                var facilityIds_IV = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(facilityIds_IV))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityID IN (" + facilityIds_IV + ") AND ");
                                }

                                var productTypes_IV = this.GetValue<string>(parameters, "ProductTypes");
                                if (!String.IsNullOrEmpty(productTypes_IV))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Products.ProductType IN (" + productTypes_IV + ") AND ");
                                }

                                var manufacturerIds_IV = this.GetValue<string>(parameters, "ManufacturerIds");
                                if (!String.IsNullOrEmpty(manufacturerIds_IV))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE RecipientsManu.RecipientID IN (" + manufacturerIds_IV + ") AND ");
                                }
                                var productCategoryIds_IV = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!String.IsNullOrEmpty(productCategoryIds_IV))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + productCategoryIds_IV + ") AND ");
                                }

                                if (!this.GetValue<bool>(parameters, "IncludeDisabled"))  // default = hide Disabled Product(s)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Products.Disabled = 0 AND ");
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case (int)Client.ReportType.eClinical:
                    switch (nSubType)
                    {
                        case (int)Client.ReportClinicalSubTypes.ePatientProduct:
                            {
                                // Clinical product filters are appended to the end, and only
                                // positive patient and chief-complaint ids add a condition. Both
                                // ids are written as digits.
                                var iPatientId = GetValue<int>(parameters, "PatientId");
                                if (iPatientId > 0)
                                {
                                    strSql = strSql + " AND Patients.PatientID = " + iPatientId.ToString();
                                }
                                int iChiefComplaintId = GetValue<int>(parameters, "ChiefComplaintId");
                                if (iChiefComplaintId > 0)
                                {
                                    strSql = strSql + " AND ChiefComplaints.ChiefComplaintId = " + iChiefComplaintId.ToString();
                                }
                            }
                            break;
                        case (int)Client.ReportClinicalSubTypes.ePatientPrescription:
                            {
                                int iPatientId = GetValue<int>(parameters, "PatientId");
                                if (iPatientId > 0)
                                {
                                    strSql = strSql + " AND Patients.PatientID = " + iPatientId.ToString();
                                }
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // ?date1 and ?date2 are bound after the switch to the same
                                    // adjusted values as ?dtStart and ?dtEnd, so either pair names
                                    // the report range.
                                    strSql = strSql + " AND Prescriptions.PrescribedDate BETWEEN ?date1 AND ?date2";
                                }
                                var strMedications = this.GetValue<string>(parameters, "Medications");
                                if (!String.IsNullOrEmpty(strMedications))
                                {
                                    // Medications goes into IN (...) after validation, so its
                                    // names must be quoted literals, for example
                                    // 'Aspirin','Ibuprofen'.
                                    strSql = strSql + " AND PrescriptionDetails.MedName IN(" + strMedications + ")";
                                }
                                var strProvider = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Provider") ?? "");
                                if (!String.IsNullOrEmpty(strProvider))
                                {
                                    // Provider and location are matched against the linked
                                    // record's value when there is one. Through IFNULL they fall
                                    // back to the text stored on the prescription detail, so
                                    // records with no link can still match.
                                    strSql = strSql + " AND IFNULL(Providers.Provider, PrescriptionDetails.Provider) = '" + strProvider + "'";
                                }
                                var strLocation = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Location") ?? "");
                                if (!String.IsNullOrEmpty(strLocation))
                                {
                                    strSql = strSql + " AND IFNULL(ServiceFacilities.Name, PrescriptionDetails.Location) = '" + strLocation + "'";
                                }
                                var strDestination = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Destination") ?? "");
                                if (!String.IsNullOrEmpty(strDestination))
                                {
                                    // The destination must equal the text exactly after escaping;
                                    // unlike the product and implant filters below, it is not a
                                    // prefix match.
                                    strSql = strSql + " AND PrescriptionDetails.Destination = '" + strDestination + "'";
                                }
                            }
                            break;
                        case (int)Client.ReportClinicalSubTypes.ePatientWithProduct:
                            var patientId = this.GetValue<int>(parameters, "PatientId");
                            if (patientId > 0)
                            {
                                strSql = strSql + " AND Patients.PatientID = " + patientId.ToString();
                            }
                            // The patient-with-product filters are appended. The product name is a
                            // LIKE prefix match, so "Bot" matches any product name that starts
                            // with "Bot".
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                strSql = strSql + " AND ClinicalProducts.DateUsed BETWEEN ?date1 AND ?date2";
                            }
                            var strProductName = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "ProductName") ?? "");
                            if (!String.IsNullOrEmpty(strProductName))
                            {
                                strSql = strSql + " AND Products.ProductName LIKE '" + strProductName + "%'";
                            }
                            break;
                        case (int)Client.ReportClinicalSubTypes.ePatientWithImplant:
                            // The implant report always adds its date window; unlike most reports,
                            // it has no DateRange switch.
                            strSql += " AND ClinicalImplants.EntryDate BETWEEN ?date1 AND ?date2";
                            var strManufacturer = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Manufacturer") ?? "");
                            if (!String.IsNullOrEmpty(strManufacturer))
                            {
                                strSql = strSql + " AND ClinicalImplants.Manufacturer LIKE '" + strManufacturer + "%'";
                            }
                            // Manufacturer and serial number are LIKE prefix matches after
                            // escaping, so % and _ typed in either value still act as wildcards.
                            var strSerialNumber = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "SerialNumber") ?? "");
                            if (!String.IsNullOrEmpty(strSerialNumber))
                            {
                                strSql = strSql + " AND ClinicalImplants.SerialNumber LIKE '" + strSerialNumber + "%'";
                            }
                            break;
                        case (int)Client.ReportClinicalSubTypes.ePatientInjectable:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Injectables take only the optional entry-date window.
                                strSql += " AND ClinicalInjectables.Entrydate BETWEEN ?date1 AND ?date2";
                            }
                            break;
                        case (int)Client.ReportClinicalSubTypes.eSurgery:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Surgery filters use the WHERE prefix. The date window tests
                                // vclinicalsurgery.SurgeryDate, and each named person or facility
                                // is an exact, escaped string comparison on ClinicalSurgeries.
                                strSql = strSql.Replace("WHERE", "WHERE vclinicalsurgery.SurgeryDate BETWEEN ?date1 AND ?date2 AND");
                            }
                            var strFacility = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Facility") ?? "");
                            if (!String.IsNullOrEmpty(strFacility))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ClinicalSurgeries.Facility = '" + strFacility + "' AND");
                            }
                            var strProvider_Surgery = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Provider") ?? "");
                            if (!String.IsNullOrEmpty(strProvider_Surgery))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ClinicalSurgeries.Provider = '" + strProvider_Surgery + "' AND");
                            }
                            var strNurse = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Nurse") ?? "");
                            if (!String.IsNullOrEmpty(strNurse))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ClinicalSurgeries.Nurse = '" + strNurse + "' AND");
                            }
                            var strAnesthesiologist = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Anesthesiologist") ?? "");
                            if (!String.IsNullOrEmpty(strAnesthesiologist))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ClinicalSurgeries.Anesthesiologist = '" + strAnesthesiologist + "' AND");
                            }
                            var strCoordinator = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Coordinator") ?? "");
                            if (!String.IsNullOrEmpty(strCoordinator))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ClinicalSurgeries.Coordinator = '" + strCoordinator + "' AND");
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case (int)Client.ReportType.ePriceList:
                    switch (nSubType)
                    {
                        case (int)Client.ReportPriceListSubTypes.eMedicareFee:
                            var include = this.GetValue<bool>(parameters, "IncludeDisabled");
                            // The disabled-row filter depends on the report name matching one of
                            // two exact strings from the report row. Any other name adds nothing,
                            // even with IncludeDisabled false.
                            if ((include == false) && (strReportName == "Procedure Price List")) // default = hide Disabled Procedure(s)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Procedures.Disabled = 0");
                            }
                            if ((include == false) && (strReportName == "Sales Package Configuration")) // default = hide Disabled SalesPackage(s)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND SalesPackages.Disabled = 0");
                            }
                            break;
                        case (int)Client.ReportPriceListSubTypes.eMedicareRelativeValue:
                            var nMedicareFeeScheduleId = GetValue<int>(parameters, "MedicareFeeScheduleId");
                            // The fee schedule id is written into the text as digits wherever
                            // ?MedicareFeeScheduleId appears. The connector never sees that
                            // parameter name, because the text replacement happens first.
                            strSql = strSql.Replace("?MedicareFeeScheduleId", nMedicareFeeScheduleId.ToString());
                            break;
                        case (int)Client.ReportPriceListSubTypes.eProcedurePriceListDefaultTemplate:
                            var strDefaultTreatmentPathwayName = GetValue<string>(parameters, "DefaultTreatmentPathwayName");
                            var nTreatmentPathwayId = GetValue<int>(parameters, "TreatmentPathwayId");
                            if (nTreatmentPathwayId > 0)
                            {
                                // A positive pathway id replaces the 1=1 anchor outright with the
                                // plan-id test rather than appending after it.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE tp.treatmentplanid = " + nTreatmentPathwayId.ToString());
                            }
                            // An empty DefaultTreatmentPathwayName becomes None, null becomes ""
                            // through ??, and any other text is escaped. The value is inserted as
                            // raw text, so the stored query decides whether it sits inside quotes.
                            strSql = strSql.Replace("?TreatmentPathwayName", strDefaultTreatmentPathwayName == "" ? "None" : MySqlHelper.EscapeString(strDefaultTreatmentPathwayName ?? ""));
                            break;
                        default:
                            break;
                    }
                    break;

                case (int)Client.ReportType.eBilling:
                    switch (nSubType)
                    {
                        case (int)Client.ReportBillingSubTypes.eAging:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // Aging appends the bill-date range, adds the zero-balance
                                    // test through the WHERE prefix and appends the facility list,
                                    // so its stored query must end inside the WHERE clause.
                                    strSql = strSql + " AND BillDate BETWEEN ?date1 AND ?date2 ";
                                }
                                if (!this.GetValue<bool>(parameters, "ShowZeroBalance"))
                                {
                                    // ROUND to two places lets a balance below half a cent count
                                    // as zero. For example, 0.004 rounds to 0.00 and is hidden
                                    // unless ShowZeroBalance is set.
                                    strSql = strSql.Replace("WHERE", "WHERE ROUND(PatientBills.BalanceDue, 2) > 0 AND ");
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql + " AND PatientBills.IncomeFacilityID IN (" + strFacilityIds + ")";
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.eChargeSummaryPerDay:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The charge summary per day filters on received date, the
                                    // patient's main facility and provider, product category,
                                    // product and income user. Every filter uses the WHERE prefix,
                                    // so the income user test ends up first.
                                    strSql = strSql.Replace("WHERE", "WHERE PatientChargeDetail.ReceivedDate BETWEEN ?date1 AND ?date2 AND");
                                }

                                var strMainFacilityIds = this.GetValue<string>(parameters, "MainFacilityIds");
                                if (!String.IsNullOrEmpty(strMainFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds + ") AND");
                                }

                                var strMainProviderIds = this.GetValue<string>(parameters, "MainProviderIds");
                                if (!String.IsNullOrEmpty(strMainProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds + ") AND");
                                }

                                var strProductCategoryIds = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!String.IsNullOrEmpty(strProductCategoryIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + strProductCategoryIds + ") AND");
                                }

                                var strProductIds = this.GetValue<string>(parameters, "ProductIds");
                                if (!String.IsNullOrEmpty(strProductIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + strProductIds + ") AND");
                                }

                                var nIncomeUserId = this.GetValue<int>(parameters, "IncomeUserId");
                                if (nIncomeUserId > 0)
                                {
                                    // Only a positive IncomeUserId adds the condition, compared
                                    // with Providers.UserID; the number is written as digits.
                                    strSql = strSql.Replace("WHERE", "WHERE Providers.UserID = " + nIncomeUserId.ToString() + " AND");
                                }
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.eChargeSummaryPerProcedure:
                            {
                                // The per-procedure summary shares the per-day filters, except
                                // that instead of an income user it restricts income facilities
                                // through ServiceFacilities.ServiceFacilityId.
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientChargeDetail.ReceivedDate BETWEEN ?date1 AND ?date2 AND");
                                }

                                var strMainFacilityIds = this.GetValue<string>(parameters, "MainFacilityIds");
                                if (!String.IsNullOrEmpty(strMainFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds + ") AND");
                                }

                                var strMainProviderIds = this.GetValue<string>(parameters, "MainProviderIds");
                                if (!String.IsNullOrEmpty(strMainProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds + ") AND");
                                }

                                var strProductCategoryIds = this.GetValue<string>(parameters, "ProductCategoryIds");
                                if (!String.IsNullOrEmpty(strProductCategoryIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + strProductCategoryIds + ") AND");
                                }

                                var strProductIds = this.GetValue<string>(parameters, "ProductIds");
                                if (!String.IsNullOrEmpty(strProductIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + strProductIds + ") AND");
                                }

                                var strIncomeFacilityIds = this.GetValue<string>(parameters, "IncomeFacilityIds");
                                if (!String.IsNullOrEmpty(strIncomeFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId IN (" + strIncomeFacilityIds + ") AND");
                                }
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.eCodingExceptions:
                            {
                                // DateRange works as a master switch, and each of the three
                                // sub-flags adds its own BETWEEN on A. With two sub-flags set,
                                // both conditions are ANDed, so both dates must fall in the range.
                                var bDateRange = GetValue<bool>(parameters, "DateRange");
                                var bDateRange_ChargeDate = GetValue<bool>(parameters, "DateRangeChargeDate");
                                var bDateRange_SentToPM = GetValue<bool>(parameters, "DateRangeSentToPM");
                                var bDateRange_CreateDate = GetValue<bool>(parameters, "DateRangeCreateDate");
                                if (bDateRange && bDateRange_ChargeDate)
                                {
                                    strSql += " AND A.ChargeDate BETWEEN ?date1 AND ?date2";
                                }
                                if (bDateRange && bDateRange_SentToPM)
                                {
                                    strSql += " AND A.SentDate BETWEEN ?date1 AND ?date2";
                                }
                                if (bDateRange && bDateRange_CreateDate)
                                {
                                    strSql += " AND A.CreateDate BETWEEN ?date1 AND ?date2";
                                }
                                var strProcCode = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "ProcCode") ?? "");
                                if (!String.IsNullOrEmpty(strProcCode))
                                {
                                    strSql = strSql + " AND PatientChargeProcedures.ProcCode = '" + strProcCode + "'";
                                }
                                var strDiagCode = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "DiagCode") ?? "");
                                if (!String.IsNullOrEmpty(strDiagCode))
                                {
                                    // One diagnosis code is tested against all eight DiagCode
                                    // columns on A, so a charge matches if any slot holds it.
                                    strSql = strSql + " AND (A.DiagCode1 = '" + strDiagCode + "' OR A.DiagCode2 = '" + strDiagCode + "' OR A.DiagCode3 = '" + strDiagCode + "' OR A.DiagCode4 = '" + strDiagCode + "' OR A.DiagCode5 = '" + strDiagCode + "' OR A.DiagCode6 = '" + strDiagCode + "' OR A.DiagCode7 = '" + strDiagCode + "' OR A.DiagCode8 = '" + strDiagCode + "')";
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    // Facility and provider lists test A's procedure facility and
                                    // provider, and are appended after the code filters.
                                    strSql = strSql + " AND A.ProcFacilityID IN (" + strFacilityIds + ") ";
                                }
                                var strProviderIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(strProviderIds))
                                {
                                    strSql = strSql + " AND A.ProviderID IN (" + strProviderIds + ") ";
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePaymentFormMissingPaymentMethod:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // This report's date window tests PatientBills.DeletedDate,
                                    // and only a positive IncomeUserId adds the user test.
                                    strSql = strSql + " AND PatientBills.DeletedDate BETWEEN ?date1 AND ?date2 ";
                                }
                                var nIncomeUserId = this.GetValue<int>(parameters, "IncomeUserId");
                                if (nIncomeUserId > 0)
                                {
                                    strSql = strSql + " AND Users.UserID = " + nIncomeUserId.ToString();
                                }
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.ePatientInsuranceCallList:
                            string strProviders = this.GetValue<string>(parameters, "ProviderIds");
                            if (!string.IsNullOrEmpty(strProviders))
                            {
                                // The provider list uses the "WHERE 1=1" anchor, so the stored
                                // query needs that exact text.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN (" + strProviders + ")");
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePercentageOfDoctorFeeSchedule:
                            var nAnesthesiologistId = GetValue<int>(parameters, "AnesthesiologistId");
                            if (nAnesthesiologistId > 0)
                            {
                                // The anesthesiologist test hooks onto the lower-case text
                                // "patientbills.deleteduserid = 0"; only a positive id is used.
                                strSql = strSql.Replace("patientbills.deleteduserid = 0", "patientbills.deleteduserid = 0 AND patientbills.anesthesiologistid = " + nAnesthesiologistId.ToString());
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePercentageOfFeeSchedule:
                            var nAssistantId = GetValue<int>(parameters, "AssistantId");
                            if (nAssistantId > 0)
                            {
                                // A positive AssistantId is compared with a bare NurseId column
                                // after the 1=1 anchor.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND NurseId = " + nAssistantId.ToString());
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientProductLedger:
                            {
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    // The product ledger appends its own WHERE keyword, so the
                                    // stored query must end where a WHERE clause can start and
                                    // must not already end with one.
                                    strSql = strSql + " WHERE ProcFacilityId IN (" + strFacilityIds + ")";
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.eRefunds:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // Refunds use two anchors: the date on "WHERE 0=0" and the
                                    // facility on "WHERE 1=1". The stored query decides which of
                                    // its parts carries each filter.
                                    strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Refunds.PaymentDate BETWEEN ?date1 AND ?date2");
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityID IN (" + strFacilityIds + ")");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.eProcedureChargeSummaryPerFacility:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The procedure charge summary per facility takes the
                                    // procedure-side category and id filters and the income
                                    // facility list, all through the WHERE prefix.
                                    strSql = strSql.Replace("WHERE", "WHERE PatientChargeDetail.ReceivedDate BETWEEN ?date1 AND ?date2 AND");
                                }

                                var strMainFacilityIds = this.GetValue<string>(parameters, "MainFacilityIds");
                                if (!String.IsNullOrEmpty(strMainFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds + ") AND");
                                }

                                var strMainProviderIds = this.GetValue<string>(parameters, "MainProviderIds");
                                if (!String.IsNullOrEmpty(strMainProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds + ") AND");
                                }

                                var strProcedureCategoryIds = this.GetValue<string>(parameters, "ProcedureCategoryIds");
                                if (!String.IsNullOrEmpty(strProcedureCategoryIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ProcedureCategories.ProcedureCategoryID IN (" + strProcedureCategoryIds + ") AND");
                                }

                                var strProcedureIds = this.GetValue<string>(parameters, "ProcedureIds");
                                if (!String.IsNullOrEmpty(strProcedureIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Procedures.ProcedureID IN (" + strProcedureIds + ") AND");
                                }

                                var strIncomeFacilityIds = this.GetValue<string>(parameters, "IncomeFacilityIds");
                                if (!String.IsNullOrEmpty(strIncomeFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId IN (" + strIncomeFacilityIds + ") AND");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.eProcedureChargeSummaryPerProvider:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // The per-provider summary matches the per-facility one,
                                    // except that it ends with the income user test instead of
                                    // income facilities.
                                    strSql = strSql.Replace("WHERE", "WHERE PatientChargeDetail.ReceivedDate BETWEEN ?date1 AND ?date2 AND");
                                }

                                var strMainFacilityIds = this.GetValue<string>(parameters, "MainFacilityIds");
                                if (!String.IsNullOrEmpty(strMainFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds + ") AND");
                                }

                                var strMainProviderIds = this.GetValue<string>(parameters, "MainProviderIds");
                                if (!String.IsNullOrEmpty(strMainProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds + ") AND");
                                }

                                var strProcedureCategoryIds = this.GetValue<string>(parameters, "ProcedureCategoryIds");
                                if (!String.IsNullOrEmpty(strProcedureCategoryIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE ProcedureCategories.ProcedureCategoryID IN (" + strProcedureCategoryIds + ") AND");
                                }

                                var strProcedureIds = this.GetValue<string>(parameters, "ProcedureIds");
                                if (!String.IsNullOrEmpty(strProcedureIds))
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Procedures.ProcedureID IN (" + strProcedureIds + ") AND");
                                }

                                var nIncomeUserId = this.GetValue<int>(parameters, "IncomeUserId");
                                if (nIncomeUserId > 0)
                                {
                                    strSql = strSql.Replace("WHERE", "WHERE Providers.UserID = " + nIncomeUserId.ToString() + " AND");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientPaymentHistory:
                            // DateRangeResult filters three sections of the stored query, found by
                            // the anchors 2=2, 3=3 and 4=4, on the first date pair. Two sections
                            // pick received or start date by invoice type: 1 and 2 use the
                            // received date.
                            if (this.GetValue<bool>(parameters, "DateRangeResult"))
                            {
                                strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND DATE(PatientBillPayments.PaymentDate) BETWEEN ?date1 AND ?date2");
                                strSql = strSql.Replace("WHERE 3=3", "WHERE 3=3 AND DATE(IF(PatientBills.InvoiceType IN(1,2), PatientChargeDetail.ReceivedDate, PatientChargeDetail.StartDate)) BETWEEN ?date1 AND ?date2");
                                strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND DATE(IF(PatientBills.InvoiceType IN(1,2), RefundItems.ReceivedDate, RefundItems.StartDate)) BETWEEN ?date1 AND ?date2");
                            }
                            if (this.GetValue<bool>(parameters, "DateRangeInvoice"))
                            {
                                // The invoice date uses ?date3 and ?date4, which are bound to the
                                // caller's Start2 and End2 without the wide-time-frame change.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(InvoiceDate) BETWEEN ?date3 AND ?date4");
                            }
                            var bWriteOffs = this.GetValue<bool>(parameters, "WriteOffs");
                            var strDiscountReasonIds = this.GetValue<string>(parameters, "DiscountReasonIds");
                            var strFeeAdjustmentsIds = this.GetValue<string>(parameters, "AdjustmentReasonIds");
                            // Both reason lists empty: WriteOffs keeps only rows with
                            // DiscountReasonId -20, otherwise only rows where both reason ids are
                            // 0. Both "All": WriteOffs adds nothing, otherwise rows whose discount
                            // id is -20 and that have no adjustment are dropped.
                            if (string.IsNullOrEmpty(strDiscountReasonIds) && string.IsNullOrEmpty(strFeeAdjustmentsIds))
                            {
                                if (bWriteOffs)
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId = -20)");
                                if (!bWriteOffs)
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId = 0 AND AdjustmentReasonId = 0)");
                            }
                            else
                            {
                                if (strDiscountReasonIds == "All" && strFeeAdjustmentsIds == "All")
                                {
                                    if (!bWriteOffs)
                                        strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId != -20 OR AdjustmentReasonId > 0)");
                                }
                                else
                                {
                                    // With specific lists for both, a row passes if either id is
                                    // in its list. With WriteOffs, rows with DiscountReasonId -20
                                    // pass too.
                                    if (strDiscountReasonIds != "" && strDiscountReasonIds != "All" && strFeeAdjustmentsIds != "" && strFeeAdjustmentsIds != "All")
                                    {
                                        if (bWriteOffs)
                                            strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId IN (" + strDiscountReasonIds + ") OR AdjustmentReasonId IN (" + strFeeAdjustmentsIds + ") OR (DiscountReasonId = -20))");
                                        if (!bWriteOffs)
                                            strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId IN (" + strDiscountReasonIds + ") OR AdjustmentReasonId IN (" + strFeeAdjustmentsIds + "))");
                                    }
                                    else
                                    {
                                        // The mixed cases write a {2=2} token inside the
                                        // condition, which the two replacements after this block
                                        // turn into "OR DiscountReasonId=-20 " or remove. Example:
                                        // discounts "3,4" with adjustments "All" gives
                                        // "(DiscountReasonId IN (3,4) OR AdjustmentReasonId > 0
                                        // {2=2} )". The braces keep the token apart from the
                                        // "WHERE 2=2" anchor text.
                                        if (strDiscountReasonIds != "All" && strDiscountReasonIds != "")
                                        {
                                            if (strFeeAdjustmentsIds == "")
                                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId IN (" + strDiscountReasonIds + ") {2=2} ) ");
                                            if (strFeeAdjustmentsIds != "")
                                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId IN (" + strDiscountReasonIds + ") OR AdjustmentReasonId > 0 {2=2} ) ");
                                        }
                                        else if (strFeeAdjustmentsIds != "All" && strFeeAdjustmentsIds != "")
                                        {
                                            if (strDiscountReasonIds == "")
                                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (AdjustmentReasonId IN (" + strFeeAdjustmentsIds + ") {2=2} ) ");
                                            if (strDiscountReasonIds != "")
                                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (AdjustmentReasonId IN (" + strFeeAdjustmentsIds + ") OR (DiscountReasonId > 0 OR DiscountReasonId = -10) {2=2} ) ");
                                        }
                                        else if (strDiscountReasonIds == "")
                                            strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (DiscountReasonId = 0 OR AdjustmentReasonId > 0 {2=2} ) ");
                                        else if (strFeeAdjustmentsIds == "")
                                            strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ((DiscountReasonId > 0 OR DiscountReasonId = -10 {2=2}) AND AdjustmentReasonId = 0  ) ");

                                        // The token is resolved for every mixed case. Discounts ""
                                        // with adjustments "All" keeps rows with no discount or
                                        // any adjustment. Discounts "All" with adjustments ""
                                        // keeps rows with a discount id above 0 or equal to -10
                                        // and no adjustment. In both cases WriteOffs adds the -20
                                        // rows.
                                        if (bWriteOffs)
                                            strSql = strSql.Replace("{2=2}", "OR DiscountReasonId=-20 ");
                                        if (!bWriteOffs)
                                            strSql = strSql.Replace("{2=2}", "");
                                    }
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientPaymentSummary:
                        case (int)Client.ReportBillingSubTypes.eScheduledPatientSummaryAndProductLedger:
                            {
                                // RefreshPatientChargeDetailProcedureAndFacility runs for both
                                // summary sub-types before the query is executed. Without
                                // DateRange the range becomes fixed far-apart bounds, which the
                                // later wide-time-frame step still moves to day edges.
                                RefreshPatientChargeDetailProcedureAndFacility();
                                if (!this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // Default benefit of the doubt filter
                                    dtStart = new System.DateTime(1900, 1, 1);
                                    dtEnd = new System.DateTime(2900, 1, 1);
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    // Facility and provider filters stack after "WHERE 0=0",
                                    // newest first. Each insert ends with a space, so the stored
                                    // conditions that follow stay separated.
                                    strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds + ") ");
                                }
                                var strProviderIds = this.GetValue<string>(parameters, "ProviderIds");
                                if (!String.IsNullOrEmpty(strProviderIds))
                                {
                                    strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds + ") ");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientPaymentActivity:
                            {
                                if (this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // Payment activity filters on bill date, on the charge's
                                    // income facility and on user ids after the 1=1 anchor. IFNULL
                                    // turns a missing income facility into 0, so including 0 in
                                    // the list keeps charges with no facility.
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientBills.BillDate BETWEEN ?date1 AND ?date2 ");
                                }
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ")");
                                }
                                var strUserIds = this.GetValue<string>(parameters, "UserIds");
                                if (!String.IsNullOrEmpty(strUserIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Users.UserId IN (" + strUserIds + ") ");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientPaymentSummaryCashBased:
                            {
                                // The cash-based summary has twelve sections, each marked by its
                                // own "WHERE n=n" anchor. The facility test reads PatientBills in
                                // sections 1 to 4, PatientChargeDetail in 5 to 8 and RefundedItems
                                // in 61, 71 and 81. The anchors never overlap: "WHERE 3=3" is not
                                // a substring of "WHERE 31=31".
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 3=3", "WHERE 3=3 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 31=31", "WHERE 31=31 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 5=5", "WHERE 5=5 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 6=6", "WHERE 6=6 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 61=61", "WHERE 61=61 AND IFNULL(RefundedItems.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 7=7", "WHERE 7=7 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 71=71", "WHERE 71=71 AND IFNULL(RefundedItems.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 8=8", "WHERE 8=8 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 81=81", "WHERE 81=81 AND IFNULL(RefundedItems.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }

                                // Each digit in UnearnedActivity turns its section anchor into
                                // n=0, so that section returns no rows. This runs after the
                                // facility edits and still matches, because they keep the anchor
                                // at the front: "WHERE 1=1 AND IFNULL(...)" becomes "WHERE 1=0 AND
                                // IFNULL(...)". Digit 3 also switches off 31, 6 switches off 61, 7
                                // switches off 71 and 8 switches off 81.
                                var strUnearnedActivity = this.GetValue<string>(parameters, "UnearnedActivity");
                                if (!String.IsNullOrEmpty(strUnearnedActivity))
                                {
                                    if (strUnearnedActivity.Contains("1"))
                                        strSql = strSql.Replace("WHERE 1=1", "WHERE 1=0");
                                    if (strUnearnedActivity.Contains("2"))
                                        strSql = strSql.Replace("WHERE 2=2", "WHERE 2=0");
                                    if (strUnearnedActivity.Contains("3"))
                                        strSql = strSql.Replace("WHERE 3=3", "WHERE 3=0");
                                    if (strUnearnedActivity.Contains("3"))
                                        strSql = strSql.Replace("WHERE 31=31", "WHERE 31=0");
                                    if (strUnearnedActivity.Contains("4"))
                                        strSql = strSql.Replace("WHERE 4=4", "WHERE 4=0");
                                    if (strUnearnedActivity.Contains("5"))
                                        strSql = strSql.Replace("WHERE 5=5", "WHERE 5=0");
                                    if (strUnearnedActivity.Contains("6"))
                                        strSql = strSql.Replace("WHERE 6=6", "WHERE 6=0").Replace("WHERE 61=61", "WHERE 61=0");
                                    if (strUnearnedActivity.Contains("7"))
                                        strSql = strSql.Replace("WHERE 7=7", "WHERE 7=0").Replace("WHERE 71=71", "WHERE 71=0");
                                    if (strUnearnedActivity.Contains("8"))
                                        strSql = strSql.Replace("WHERE 8=8", "WHERE 8=0").Replace("WHERE 81=81", "WHERE 81=0");
                                }
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientPaymentsCashBased:
                            {
                                // Without DateRange the dates become far-apart fixed bounds, so
                                // ?dtStart, ?date1 and their partners still receive values.
                                if (!this.GetValue<bool>(parameters, "DateRange"))
                                {
                                    // Default benefit of the doubt filter
                                    dtStart = new System.DateTime(1900, 1, 1);
                                    dtEnd = new System.DateTime(2900, 1, 1);
                                }
                                var strProcedure = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Procedure") ?? "");
                                if (!String.IsNullOrEmpty(strProcedure))
                                {
                                    // Procedure and product filters hook on "AND 1=1" rather than
                                    // a WHERE anchor. ?Procedures and ?Products are bound to the
                                    // charge-type values added after the switch, and the
                                    // description must match exactly.
                                    strSql = strSql.Replace("AND 1=1", "AND 1=1 AND (PatientChargeDetail.ChargeTypeId = ?Procedures AND PatientChargeDetail.Description = '" + strProcedure + "')");
                                }
                                var strProduct = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Product") ?? "");
                                if (!String.IsNullOrEmpty(strProduct))
                                {
                                    strSql = strSql.Replace("AND 1=1", "AND 1=1 AND (PatientChargeDetail.ChargeTypeId = ?Products AND PatientChargeDetail.Description = '" + strProduct + "')");
                                }
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.ePatientPaymentsCashBasedByDate:
                            {
                                // Different Where Clauses by type selected
                                var strResult = this.GetValue<bool>(parameters, "DateRange");
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientBills.BillDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 11=11", "WHERE 11=11 AND PatientBills.BillDate < ?date2 AND PatientBillPayments.PaymentDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND PatientBills.BillDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    // In section 21, IFNULL maps a missing payment date to a fixed
                                    // early date, so rows without a payment still fall before the
                                    // bound.
                                    strSql = strSql.Replace("WHERE 21=21", "WHERE 21=21 AND IFNULL(PatientBillPayments.PaymentDate, '1900-01-01') < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 3=3", "WHERE 3=3 AND PatientBillPayments.PaymentDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 31=31", "WHERE 31=31 AND PatientBillPayments.PaymentDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND PatientBills.BillDate < ?date2 ");
                                }
                                if (strResult == true)
                                {
                                    strSql = strSql.Replace("WHERE 41=41", "WHERE 41=41 AND RefundItems.StartDate < ?date2 ");
                                }

                                // Facilities
                                var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                                // The facility list reaches six of the eight sections. Sections 11
                                // and 21 get no facility test. PatientBills is used in 1 and 2,
                                // PatientChargeDetail in 3 and 4, and RefundedItems in 31 and 41.
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND IFNULL(PatientBills.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 3=3", "WHERE 3=3 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 31=31", "WHERE 31=31 AND IFNULL(RefundedItems.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND IFNULL(PatientChargeDetail.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }
                                if (!String.IsNullOrEmpty(strFacilityIds))
                                {
                                    strSql = strSql.Replace("WHERE 41=41", "WHERE 41=41 AND IFNULL(RefundedItems.IncomeFacilityId, 0) IN (" + strFacilityIds + ") ");
                                }

                                // As in the summary, each digit switches off its section anchor.
                                // Here digit 3 also switches off 31 and 4 switches off 41, while
                                // sections 11 and 21 cannot be switched off this way.
                                var strUnearnedActivity = this.GetValue<string>(parameters, "UnearnedActivity");
                                if (!String.IsNullOrEmpty(strUnearnedActivity))
                                {
                                    if (strUnearnedActivity.Contains("1"))
                                        strSql = strSql.Replace("WHERE 1=1", "WHERE 1=0");
                                    if (strUnearnedActivity.Contains("2"))
                                        strSql = strSql.Replace("WHERE 2=2", "WHERE 2=0");
                                    if (strUnearnedActivity.Contains("3"))
                                        strSql = strSql.Replace("WHERE 3=3", "WHERE 3=0").Replace("WHERE 31=31", "WHERE 31=0");
                                    if (strUnearnedActivity.Contains("4"))
                                        strSql = strSql.Replace("WHERE 4=4", "WHERE 4=0").Replace("WHERE 41=41", "WHERE 41=0");
                                }
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.eTaxSummary_0:
                            var strFacilityIdBetter = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIdBetter))
                            {
                                // The tax summary uses the bare anchors "0=0" and "3=3" and puts
                                // each new condition in front of the anchor, ending in "AND 0=0".
                                // Later filters therefore follow earlier ones: facility then
                                // provider gives "IFNULL(facility) IN(f) AND IFNULL(provider)
                                // IN(p) AND 0=0". The 0=0 part reads joined detail and invoice
                                // columns, while the 3=3 part reads FacilityId, ProviderId and
                                // Tax1 and Tax2.
                                strSql = strSql.Replace("0=0", "IFNULL(FacilityDetail.servicefacilityid,FacilityInvoice.servicefacilityid) IN(" + strFacilityIdBetter + ") AND 0=0");
                                strSql = strSql.Replace("3=3", "FacilityId IN(" + strFacilityIdBetter + ") AND 3=3");
                            }
                            var strProviderIdBetter = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIdBetter))
                            {
                                strSql = strSql.Replace("0=0", "IFNULL(ProviderDetail.ProviderId, ProviderInvoice.ProviderId) IN(" + strProviderIdBetter + ") AND 0=0");
                                strSql = strSql.Replace("3=3", "ProviderId IN(" + strProviderIdBetter + ") AND 3=3");
                            }
                            // Unless ShowZeroTaxAmount is set, both parts keep only rows where at
                            // least one of the two tax amounts is non-zero.
                            if (!this.GetValue<bool>(parameters, "ShowZeroTaxAmount"))
                            {
                                strSql = strSql.Replace("0=0", "(patientchargedetail.TaxAmount1 != 0 OR patientchargedetail.TaxAmount2 != 0) AND 0=0");
                                strSql = strSql.Replace("3=3", "(Tax1 != 0 OR Tax2 != 0) AND 3=3");
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.eTopFiveProceduresByFacility:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // The top-five report filters on bill date, the patient's main
                                // facility and provider, product category, product and income
                                // user, all through the WHERE prefix.
                                strSql = strSql.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?date1 AND ?date2 AND");
                            }

                            var strMainFacilityIds_TOP_5_PBF = this.GetValue<string>(parameters, "MainFacilityIds");
                            if (!String.IsNullOrEmpty(strMainFacilityIds_TOP_5_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds_TOP_5_PBF + ") AND");
                            }

                            var strMainProviderIds_TOP_5_PBF = this.GetValue<string>(parameters, "MainProviderIds");
                            if (!String.IsNullOrEmpty(strMainProviderIds_TOP_5_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds_TOP_5_PBF + ") AND");
                            }

                            var strProductCategoryIds_TOP_5_PBF = this.GetValue<string>(parameters, "ProductCategoryIds");
                            if (!String.IsNullOrEmpty(strProductCategoryIds_TOP_5_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + strProductCategoryIds_TOP_5_PBF + ") AND");
                            }

                            var strProductIds_TOP_5_PBF = this.GetValue<string>(parameters, "ProductIds");
                            if (!String.IsNullOrEmpty(strProductIds_TOP_5_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + strProductIds_TOP_5_PBF + ") AND");
                            }

                            var nIncomeUserId_TOP_5_PBF = this.GetValue<int>(parameters, "IncomeUserId");
                            if (nIncomeUserId_TOP_5_PBF > 0)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Providers.UserID = " + nIncomeUserId_TOP_5_PBF.ToString() + " AND");
                            }

                            break;

                        case (int)Client.ReportBillingSubTypes.eTopTenProceduresByFacility:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // The top-ten report shares the top-five filters, except that it
                                // restricts income facilities instead of an income user.
                                strSql = strSql.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?date1 AND ?date2 AND");
                            }

                            var strMainFacilityIds_TOP_10_PBF = this.GetValue<string>(parameters, "MainFacilityIds");
                            if (!String.IsNullOrEmpty(strMainFacilityIds_TOP_10_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds_TOP_10_PBF + ") AND");
                            }

                            var strMainProviderIds_TOP_10_PBF = this.GetValue<string>(parameters, "MainProviderIds");
                            if (!String.IsNullOrEmpty(strMainProviderIds_TOP_10_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds_TOP_10_PBF + ") AND");
                            }

                            var strProductCategoryIds_TOP_10_PBF = this.GetValue<string>(parameters, "ProductCategoryIds");
                            if (!String.IsNullOrEmpty(strProductCategoryIds_TOP_10_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + strProductCategoryIds_TOP_10_PBF + ") AND");
                            }

                            var strProductIds_TOP_10_PBF = this.GetValue<string>(parameters, "ProductIds");
                            if (!String.IsNullOrEmpty(strProductIds_TOP_10_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + strProductIds_TOP_10_PBF + ") AND");
                            }

                            var strIncomeFacilityIds_TOP_10_PBF = this.GetValue<string>(parameters, "IncomeFacilityIds");
                            if (!String.IsNullOrEmpty(strIncomeFacilityIds_TOP_10_PBF))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId IN (" + strIncomeFacilityIds_TOP_10_PBF + ") AND");
                            }

                            break;

                        case (int)Client.ReportBillingSubTypes.eVendorPayRollSummary:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Vendor payroll summary filters on procedure category and
                                // procedure rather than products, and ends with the income user
                                // test.
                                strSql = strSql.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?date1 AND ?date2 AND");
                            }

                            var strMainFacilityIds_VPS = this.GetValue<string>(parameters, "MainFacilityIds");
                            if (!String.IsNullOrEmpty(strMainFacilityIds_VPS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds_VPS + ") AND");
                            }

                            var strMainProviderIds_VPS = this.GetValue<string>(parameters, "MainProviderIds");
                            if (!String.IsNullOrEmpty(strMainProviderIds_VPS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds_VPS + ") AND");
                            }

                            var strProcedureCategoryIds_VPS = this.GetValue<string>(parameters, "ProcedureCategoryIds");
                            if (!String.IsNullOrEmpty(strProcedureCategoryIds_VPS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProcedureCategories.ProcedureCategoryID IN (" + strProcedureCategoryIds_VPS + ") AND");
                            }

                            var strProcedureIds_VPS = this.GetValue<string>(parameters, "ProcedureIds");
                            if (!String.IsNullOrEmpty(strProcedureIds_VPS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Procedures.ProcedureID IN (" + strProcedureIds_VPS + ") AND");
                            }

                            var nIncomeUserId_VPS = this.GetValue<int>(parameters, "IncomeUserId");
                            if (nIncomeUserId_VPS > 0)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Providers.UserID = " + nIncomeUserId_VPS.ToString() + " AND");
                            }

                            break;

                        case (int)Client.ReportBillingSubTypes.eVendorPayRollDetail:

                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Vendor payroll detail takes the summary's procedure filters, but
                                // with an income facility list instead of an income user.
                                strSql = strSql.Replace("WHERE", "WHERE PatientBills.BillDate BETWEEN ?date1 AND ?date2 AND");
                            }

                            var strMainFacilityIds_VPD = this.GetValue<string>(parameters, "MainFacilityIds");
                            if (!String.IsNullOrEmpty(strMainFacilityIds_VPD))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds_VPD + ") AND");
                            }

                            var strMainProviderIds_VPD = this.GetValue<string>(parameters, "MainProviderIds");
                            if (!String.IsNullOrEmpty(strMainProviderIds_VPD))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds_VPD + ") AND");
                            }

                            var strProcedureCategoryIds_VPD = this.GetValue<string>(parameters, "ProcedureCategoryIds");
                            if (!String.IsNullOrEmpty(strProcedureCategoryIds_VPD))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProcedureCategories.ProcedureCategoryID IN (" + strProcedureCategoryIds_VPD + ") AND");
                            }

                            var strProcedureIds_VPD = this.GetValue<string>(parameters, "ProcedureIds");
                            if (!String.IsNullOrEmpty(strProcedureIds_VPD))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Procedures.ProcedureID IN (" + strProcedureIds_VPD + ") AND");
                            }

                            var strIncomeFacilityIds_VPD = this.GetValue<string>(parameters, "IncomeFacilityIds");
                            if (!String.IsNullOrEmpty(strIncomeFacilityIds_VPD))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId IN (" + strIncomeFacilityIds_VPD + ") AND");
                            }

                            break;
                        case (int)Client.ReportBillingSubTypes.eCommissionableItemsWithDetail:
                            // Two fixed date literals in the stored text are swapped for ?date1
                            // and ?date2 so the report range applies. Any other date literal stays
                            // as written.
                            strSql = strSql.Replace("'2014-01-01'", "?date1");
                            strSql = strSql.Replace("'2015-12-31'", "?date2");

                            var nIncomeUserId_CommissionDetail = this.GetValue<int>(parameters, "IncomeUserId");
                            if (nIncomeUserId_CommissionDetail > 0)
                            {
                                // User, enabled-user, facility and invoice-type tests all stack
                                // after "WHERE 4=4", newest first.
                                strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND Users.UserId = " + nIncomeUserId_CommissionDetail.ToString() + " ");
                            }
                            if (!this.GetValue<bool>(parameters, "IncludeDisabledUsers"))
                            {
                                // IF(UserId=0, 0, Users.Disabled) = 0 keeps rows with no user
                                // whatever the Users join returns, and otherwise only rows whose
                                // user is enabled.
                                strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND IF(tmp_commissions.UserId=0, 0,Users.Disabled) = 0 ");
                            }

                            var strFacilityIds_Commission = this.GetValue<string>(parameters, "FacilityIds");
                            if (!string.IsNullOrEmpty(strFacilityIds_Commission))
                            {
                                strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND tmp_commissions.IncomeFacilityId IN (" + strFacilityIds_Commission + ") ");
                            }

                            var strInvoiceTypes = this.GetValue<string>(parameters, "InvoiceTypes");
                            if (!string.IsNullOrEmpty(strInvoiceTypes))
                            {
                                strSql = strSql.Replace("WHERE 4=4", "WHERE 4=4 AND tmp_commissions.InvoiceType IN (" + strInvoiceTypes + ") ");
                            }
                            var strCommissionableItems = this.GetValue<string>(parameters, "CommissionTypes");
                            // CommissionTypes lists the kinds to keep. Each kind missing from the
                            // text switches off its part by turning the bare anchor n=n into n=0
                            // everywhere it occurs. Example: "Seller,Tip" switches off 2=2 and
                            // 3=3. An empty value keeps every part, and the test is a substring
                            // match.
                            if (!String.IsNullOrEmpty(strCommissionableItems) && !strCommissionableItems.Contains("Seller"))
                            {
                                strSql = strSql.Replace("1=1", "1=0");
                            }
                            if (!String.IsNullOrEmpty(strCommissionableItems) && !strCommissionableItems.Contains("Provider"))
                            {
                                strSql = strSql.Replace("2=2", "2=0");
                            }
                            if (!String.IsNullOrEmpty(strCommissionableItems) && !strCommissionableItems.Contains("Manager"))
                            {
                                strSql = strSql.Replace("3=3", "3=0");
                            }
                            if (!String.IsNullOrEmpty(strCommissionableItems) && !strCommissionableItems.Contains("Tip"))
                            {
                                strSql = strSql.Replace("5=5", "5=0");
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.ePatientBalancesDueByProvider:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientAppointments.ApptDate BETWEEN ?date1 AND ?date2");
                            }

                            var copyFacilityNames_bl = this.GetValue<string>(parameters, "FacilityNames");
                            if (!string.IsNullOrEmpty(copyFacilityNames_bl))
                            {
                                // Facility and provider names are quoted lists in the same format
                                // as the appointment reports, inserted after the 1=1 anchor.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientAppointments.Facility IN ('" + copyFacilityNames_bl + "')");
                            }

                            var providerNames_bl = this.GetValue<string>(parameters, "ProviderNames");
                            if (!string.IsNullOrEmpty(providerNames_bl))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientAppointments.Provider IN ('" + providerNames_bl + "')");
                            }

                            if (this.GetValue<bool>(parameters, "ShowZeroBalance"))
                            {
                                // ShowZeroBalance removes the exact text "AND
                                // ROUND(Bills.BalanceDue, 2) > 0" from the stored query. Text with
                                // different spacing or case is not removed.
                                strSql = strSql.Replace("AND ROUND(Bills.BalanceDue, 2) > 0", "");
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.eCoSmePatientPaymentReport: // (新)患者支付报表(REVISED)
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // This payment report appends its date window and facility list to
                                // the end, so the stored query must end inside its WHERE clause.
                                strSql += " AND DATE(Patientbillpayments.paymentdate) BETWEEN ?date1 AND ?date2 ";
                            }
                            var strFacilityIds_pay = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_pay))
                            {
                                strSql = strSql + " AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_pay + ")";
                            }
                            break;
                        case (int)Client.ReportBillingSubTypes.ePatientAccountStatement_Cosmetic: // 病患账户结单-医疗 (OLD)
                            var strageing_Visist_sql = "";
                            // A second stored query is loaded by report name and type, and each
                            // filter below is applied to both texts so the two halves can later be
                            // combined with UNION ALL. If no report of that name exists, the
                            // second text stays empty and only has filter text appended to it.
                            var dr_ageing_Visit = Client.Reports35.GetByNameAndType("Accounts Receivable Aging - Cosmetic", (int)Client.ReportType.eBilling);
                            if (dr_ageing_Visit != null)
                            {
                                int nrptsqles = Convert.ToInt32(dr_ageing_Visit["ReportSqlStorageId"]);
                                strageing_Visist_sql = Encoding.UTF8.GetString(Client.Storage.Download(nrptsqles));
                            }

                            // 2.
                            var strFacilityIds_ledgerStatement = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_ledgerStatement))
                            {
                                strSql = strSql + " AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_ledgerStatement + ")";

                            }
                            if (!String.IsNullOrEmpty(strFacilityIds_ledgerStatement))
                            {
                                strageing_Visist_sql = strageing_Visist_sql + " AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_ledgerStatement + ")";

                            }

                            // 3.
                            var strProviderIds_ledgerStatement = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_ledgerStatement))
                            {
                                strSql = strSql + " AND Providers.ProviderId IN (" + strProviderIds_ledgerStatement + ")";
                            }
                            if (!String.IsNullOrEmpty(strProviderIds_ledgerStatement))
                            {
                                strageing_Visist_sql = strageing_Visist_sql + " AND Providers.ProviderId IN (" + strProviderIds_ledgerStatement + ")";
                            }

                            // 4.
                            var strIncomeUserIds_ledgerStatement = this.GetValue<string>(parameters, "IncomeUserIds");
                            if (!String.IsNullOrEmpty(strIncomeUserIds_ledgerStatement))
                            {
                                strSql = strSql + " AND PatientBills.UserId IN (" + strIncomeUserIds_ledgerStatement + ")";
                            }
                            if (!String.IsNullOrEmpty(strIncomeUserIds_ledgerStatement))
                            {
                                strageing_Visist_sql = strageing_Visist_sql + " AND PatientBills.UserId IN (" + strIncomeUserIds_ledgerStatement + ")";
                            }

                            // 5.
                            var strCompnay_ledgerStatement = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Company") ?? "");
                            if (!String.IsNullOrEmpty(strCompnay_ledgerStatement))
                            {
                                strSql = strSql + " AND (CASE WHEN ItemsBalances.BalanceType = 0 THEN IFNULL(IF(PatientInsurance.InsuranceId > 0, CONCAT(InsurancePlans.Company, ' - ', InsurancePlans.city ), CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city )), ' Undefined') ELSE ' Patient' END) LIKE '%" + strCompnay_ledgerStatement + "%'";
                            }
                            if (!String.IsNullOrEmpty(strCompnay_ledgerStatement))
                            {
                                // In the second query the company filter is tested against the
                                // constant ' Patient', the value its GroupBy gets for company
                                // grouping. It keeps that query only when the text is part of '
                                // Patient', as "Pat" is.
                                strageing_Visist_sql = strageing_Visist_sql + " AND ' Patient' LIKE '%" + strCompnay_ledgerStatement + "%'";
                            }

                            // 6.
                            var strProCode_ledgerStatement = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "ProcCode") ?? "");
                            if (!String.IsNullOrEmpty(strProCode_ledgerStatement))
                            {
                                strSql = strSql + " AND PatientChargeDetail.ProcCode = '" + strProCode_ledgerStatement + "'";
                            }
                            if (!String.IsNullOrEmpty(strProCode_ledgerStatement))
                            {
                                // Comparing '' with the code means any non-empty ProcCode removes
                                // every row of the second query.
                                strageing_Visist_sql = strageing_Visist_sql + " AND '' = '" + strProCode_ledgerStatement + "'";
                            }

                            // 7.
                            var strDiagCode_ledgerStatement = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "DiagCode") ?? "");
                            if (!String.IsNullOrEmpty(strDiagCode_ledgerStatement))
                            {
                                strSql = strSql + " AND(0 OR PatientBills.DiagCode1 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode2 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode3 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode4 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode5 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode6 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode7 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode8 = '" + strDiagCode_ledgerStatement + "')";
                            }
                            if (!String.IsNullOrEmpty(strDiagCode_ledgerStatement))
                            {
                                strageing_Visist_sql = strageing_Visist_sql + " AND(0 OR PatientBills.DiagCode1 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode2 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode3 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode4 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode5 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode6 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode7 = '" + strDiagCode_ledgerStatement + "' OR PatientBills.DiagCode8 = '" + strDiagCode_ledgerStatement + "')";
                            }

                            // GroupBy 0 groups by "Last, First [<id>]", 1 by insurance company
                            // (the second query always ' Patient'), 2 by provider and 3 by
                            // facility. Any other value leaves '' AS GroupBy in both texts.
                            var nGroupState_ledgerStatement = this.GetValue<int>(parameters, "GroupBy");
                            if (nGroupState_ledgerStatement == 0)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "CONCAT(Patients.LastName, ', ', Patients.FirstName, ' [<', CONVERT(Patients.PatientId, CHAR(10)), '>]') AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 0)
                            {
                                strageing_Visist_sql = strageing_Visist_sql.Replace("'' AS GroupBy", "CONCAT(Patients.LastName, ', ', Patients.FirstName, ' [<', CONVERT(Patients.PatientId, CHAR(10)), '>]') AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 1)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "CASE WHEN ItemsBalances.BalanceType = 0 THEN IFNULL(IF(PatientInsurance.InsuranceId > 0, CONCAT(InsurancePlans.Company, ' - ', InsurancePlans.city ), CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city )), ' Undefined') ELSE ' Patient' END AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 1)
                            {
                                strageing_Visist_sql = strageing_Visist_sql.Replace("'' AS GroupBy", "' Patient' AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 2)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(Providers.Provider, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 2)
                            {
                                strageing_Visist_sql = strageing_Visist_sql.Replace("'' AS GroupBy", "IFNULL(Providers.Provider, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 3)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(ServiceFacilities.Name, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_ledgerStatement == 3)
                            {
                                strageing_Visist_sql = strageing_Visist_sql.Replace("'' AS GroupBy", "IFNULL(ServiceFacilities.Name, ' Undefined') AS GroupBy");
                            }

                            // CURRENT_DATE in both texts is bound to ?date1, the start date. After
                            // AddDays(1) at the end of this branch and the wide-time-frame step, a
                            // start at any time on a day becomes the last second of that same day.
                            strSql = strSql.Replace("CURRENT_DATE", "?date1");
                            strageing_Visist_sql = strageing_Visist_sql.Replace("CURRENT_DATE", "?date1");

                            // The main statement keeps any non-zero balance, credits included,
                            // while the second query keeps only positive balances; both compare
                            // after rounding to cents.
                            strSql = strSql + " AND (ROUND(ItemsBalances.BalanceDue, 2) != 0) ";
                            strageing_Visist_sql = strageing_Visist_sql + " AND (ROUND(CosmeticStatement.balancedue, 2) > 0) ";


                            //Type  of  Age
                            var strhavingIntervalName = this.GetValue<string>(parameters, "Age");
                            var strHaving_ledgerStatement = "";
                            // The Age label picks a HAVING test on the bucket columns, and the
                            // cumulative labels OR several buckets together. An unknown or missing
                            // label adds no HAVING.
                            if (strhavingIntervalName == "0 - 30 Days")
                            {
                                strHaving_ledgerStatement = "Balance_0_30 != 0";
                            }
                            if (strhavingIntervalName == "31 - 60 Days")
                            {
                                strHaving_ledgerStatement = "Balance_31_60 != 0";
                            }
                            if (strhavingIntervalName == "0 - 60 Days")
                            {
                                strHaving_ledgerStatement = "Balance_0_30 != 0 OR Balance_31_60 != 0";
                            }
                            if (strhavingIntervalName == "61 - 90 Days")
                            {
                                strHaving_ledgerStatement = "Balance_61_90 != 0";
                            }
                            if (strhavingIntervalName == "0 - 90 Days")
                            {
                                strHaving_ledgerStatement = "Balance_0_30 != 0 OR Balance_31_60 != 0 OR Balance_61_90 != 0";
                            }
                            if (strhavingIntervalName == "91 - 120 Days")
                            {
                                strHaving_ledgerStatement = "Balance_91_120 != 0";
                            }
                            if (strhavingIntervalName == "0 - 120 Days")
                            {
                                strHaving_ledgerStatement = "Balance_0_30 != 0 OR Balance_31_60 != 0 OR Balance_61_90 != 0 OR Balance_91_120 != 0";
                            }
                            if (strhavingIntervalName == "+120 Days")
                            {
                                strHaving_ledgerStatement = "Balance_120_Greater != 0";
                            }
                            if (strHaving_ledgerStatement != "")
                            {
                                strHaving_ledgerStatement = " HAVING " + strHaving_ledgerStatement;
                            }

                            // Type 0 unions both queries with the same HAVING on each side. Types
                            // 1 and 2 restrict the main query by BalanceType, 3 uses the main
                            // query alone and 4 the second query alone. Any other Type leaves the
                            // main query without the HAVING.
                            var nCondition_ledgerStatement = this.GetValue<int>(parameters, "Type");
                            if (nCondition_ledgerStatement == 0)
                            {
                                strSql = strSql + strHaving_ledgerStatement + " UNION ALL " + strageing_Visist_sql + strHaving_ledgerStatement;
                            }
                            if (nCondition_ledgerStatement == 1)
                            {
                                strSql = strSql + " AND ItemsBalances.BalanceType = 1" + strHaving_ledgerStatement;
                            }
                            if (nCondition_ledgerStatement == 2)
                            {
                                strSql = strSql + " AND ItemsBalances.BalanceType = 0" + strHaving_ledgerStatement;
                            }
                            if (nCondition_ledgerStatement == 3)
                            {
                                strSql += strHaving_ledgerStatement;
                            }
                            if (nCondition_ledgerStatement == 4)
                            {
                                strSql = strageing_Visist_sql + strHaving_ledgerStatement;
                            }
                            // The extra day is added after the text is built but before the shared
                            // widening step, which then turns it into the last second of the
                            // chosen start day.
                            dtStart = dtStart.AddDays(1);
                            break;
                        case (int)Client.ReportBillingSubTypes.eInsuranceActivity: // 保险记录 (OLD)
                            // 1.
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Insurance activity appends all its filters, so the stored query
                                // must end inside its WHERE clause. The date window tests DATE()
                                // of the activity date, which makes both ends whole days.
                                strSql += " AND DATE(vInsuranceActivity.ActivityDate) BETWEEN ?date1 AND ?date2";
                            }
                            // 2.
                            var strFacilityIds_active = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_active))
                            {
                                strSql = strSql + " AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_active + ")";
                            }
                            // 3.
                            var strProviderIds_active = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_active))
                            {
                                strSql = strSql + " AND Providers.ProviderId IN (" + strProviderIds_active + ")";
                            }
                            // 4.
                            var strCompany_active = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Company") ?? "");
                            if (!String.IsNullOrEmpty(strCompany_active))
                            {
                                // Rows with no insurance become ' Patient Charge' through IFNULL,
                                // so a company filter such as "Charge" can select patient-paid
                                // rows.
                                strSql = strSql + " AND IFNULL(CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city) , ' Patient Charge') LIKE '%" + strCompany_active + "%'";
                            }
                            // 5.

                            var strProCode_active = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "ProcCode") ?? "");
                            if (!String.IsNullOrEmpty(strProCode_active))
                            {
                                strSql = strSql + " AND PatientChargeDetail.ProcCode = '" + strProCode_active + "'";
                            }
                            // 6.
                            var strDiagCode_active = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "DiagCode") ?? "");
                            if (!String.IsNullOrEmpty(strDiagCode_active))
                            {
                                strSql = strSql + " AND(0 OR PatientBills.DiagCode1 = '" + strDiagCode_active + "' OR PatientBills.DiagCode2 = '" + strDiagCode_active + "' OR PatientBills.DiagCode3 = '" + strDiagCode_active + "' OR PatientBills.DiagCode4 = '" + strDiagCode_active + "' OR PatientBills.DiagCode5 = '" + strDiagCode_active + "' OR PatientBills.DiagCode6 = '" + strDiagCode_active + "' OR PatientBills.DiagCode7 = '" + strDiagCode_active + "' OR PatientBills.DiagCode8 = '" + strDiagCode_active + "')";
                            }
                            // 7.
                            var nGroupState_active = this.GetValue<int>(parameters, "GroupBy");
                            // GroupBy 0 groups by patient name, adding the middle initial only
                            // when it is present. 1 groups by company, 2 by provider, 3 by
                            // facility, 4 by procedure code and description, and 5 by the
                            // diagnosis column of the view.
                            if (nGroupState_active == 0)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "CONCAT(patients.lastname, ', ', patients.firstname, IF(PatientPersonalInfo.middleinitial IS NULL OR PatientPersonalInfo.middleinitial = '', '', CONCAT(', ', PatientPersonalInfo.middleinitial))) AS GroupBy");
                            }
                            if (nGroupState_active == 1)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city) , ' Patient Charge') AS GroupBy");
                            }
                            if (nGroupState_active == 2)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(Providers.Provider, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_active == 3)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(ServiceFacilities.Name, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_active == 4)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "CONCAT(patientchargedetail.ProcCode, ' - ', patientchargedetail.Description) AS GroupBy");
                            }
                            if (nGroupState_active == 5)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "vPatientBillInsuranceDiags2.Diagnosis AS GroupBy");
                            }


                            // UpdateZInsuranceActivityDetail is called with fixed far-apart dates,
                            // whatever the report's own range, after the text is built and before
                            // GetDataSet runs the query.
                            UpdateZInsuranceActivityDetail(1, new System.DateTime(1900, 1, 1), new System.DateTime(2900, 1, 1), 0);
                            break;

                        // 病患账户结单-医疗 (OLD)
                        case (int)Client.ReportBillingSubTypes.ePatientAccountStatement:
                            // Query for UNION so that both "Insurance Balance" AND "Patient Balance" can display in case of "3"
                            var st = "";
                            // The companion statement query is loaded by name. Every filter below
                            // is mirrored onto st, so the combined output of the two queries
                            // respects the same choices.
                            var dr_age = Client.Reports35.GetByNameAndType("Patient Statement - Cosmetic", (int)Client.ReportType.eBilling);
                            if (dr_age != null)
                            {
                                int ag = Convert.ToInt32(dr_age["ReportSqlStorageId"]);
                                st = Encoding.UTF8.GetString(Client.Storage.Download(ag));
                            }

                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // With DateRange, the literal start date and CURRENT_DATE become
                                // ?date1 and ?date2 in both texts. Without it, only CURRENT_DATE
                                // is replaced and the literal start stays.
                                strSql = strSql.Replace("'1900-01-01'", "?date1");
                                strSql = strSql.Replace("CURRENT_DATE", "?date2");
                                st = st.Replace("'1900-01-01'", "?date1");
                                st = st.Replace("CURRENT_DATE", "?date2");
                            }
                            else
                            {
                                // Without a range, the end is the server clock's current time,
                                // which the wide-time-frame step later moves to the last second of
                                // that day.
                                dtEnd = Client.JaltaLioClock.GetServerDateTime();
                                strSql = strSql.Replace("CURRENT_DATE", "?date2");
                                st = st.Replace("CURRENT_DATE", "?date2");
                            }

                            var nPatientId = GetValue<int>(parameters, "PatientId");
                            if (nPatientId > 0)
                            {
                                strSql = strSql.Replace("0=0", "Patients.PatientID = " + nPatientId.ToString() + " AND 0=0");
                                st = st.Replace("0=0", "Patients.PatientID = " + nPatientId.ToString() + " AND 0=0");
                            }

                            var strLastNameStartsWith = GetValue<string>(parameters, "LastNameStartsWith");
                            var strLastNameEndsWith = GetValue<string>(parameters, "LastNameEndsWith");
                            // When the end letter sorts before the start letter, the two are
                            // swapped, so the character class below has its low bound first.
                            // Example: start "T" and end "S" become S and T, giving '^[S-T]'. A
                            // null end skips the swap.
                            if (strLastNameEndsWith != null && strLastNameEndsWith.CompareTo(strLastNameStartsWith) < 0)
                            {
                                strLastNameStartsWith = GetValue<string>(parameters, "LastNameEndsWith");
                                strLastNameEndsWith = GetValue<string>(parameters, "LastNameStartsWith");
                            }
                            // A single bound stands for both, so both halves filter on that one letter.
                            if (string.IsNullOrEmpty(strLastNameStartsWith)) strLastNameStartsWith = strLastNameEndsWith;
                            // After this fill-in, either both bounds are empty or both are set. A
                            // single letter M therefore gives '^[M-M]', which selects last names
                            // starting with M.
                            if (string.IsNullOrEmpty(strLastNameEndsWith)) strLastNameEndsWith = strLastNameStartsWith;

                            if (!string.IsNullOrEmpty(strLastNameStartsWith))
                            {
                                // REGEXP '^[S-T]' matches last names whose first character lies in
                                // the class. The main query checks the start bound and the
                                // companion query the end bound, and after the fill-in both tests
                                // agree.
                                strSql = strSql.Replace("0=0", "patients.lastname REGEXP '^[" + MySqlHelper.EscapeString(strLastNameStartsWith ?? "") + "-" + MySqlHelper.EscapeString(strLastNameEndsWith ?? "") + "]' AND 0=0");
                                //EG: LastNameStartsWith=S & LastNameEndsWith=T: patients.lastname REGEXP '^[S-T]'
                            }

                            if (!string.IsNullOrEmpty(strLastNameEndsWith))
                            {
                                st = st.Replace("0=0", "patients.lastname REGEXP '^[" + MySqlHelper.EscapeString(strLastNameStartsWith ?? "") + "-" + MySqlHelper.EscapeString(strLastNameEndsWith ?? "") + "]' AND 0=0");
                                //EG: LastNameStartsWith=S & LastNameEndsWith=T: patients.lastname REGEXP '^[S-T]'
                            }


                            var strFacilityIds_Statement = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_Statement))
                            {
                                // Facility and provider lists are put in front of the 0=0 anchor
                                // in both texts, so each later filter follows the earlier ones.
                                strSql = strSql.Replace("0=0", "patientbills.IncomeFacilityId IN (" + strFacilityIds_Statement + ")  AND 0=0");
                            }
                            if (!String.IsNullOrEmpty(strFacilityIds_Statement))
                            {
                                st = st.Replace("0=0", "patientbills.IncomeFacilityId IN (" + strFacilityIds_Statement + ")  AND 0=0");
                            }

                            var strProviderIds_Statement = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_Statement))
                            {
                                strSql = strSql.Replace("0=0", "patientbills.ProviderId IN (" + strProviderIds_Statement + ")  AND 0=0");
                            }
                            if (!String.IsNullOrEmpty(strProviderIds_Statement))
                            {
                                st = st.Replace("0=0", "patientbills.ProviderId IN (" + strProviderIds_Statement + ")  AND 0=0");
                            }


                            if (this.GetValue<bool>(parameters, "ShowZeroBalance"))
                            {
                                // ShowZeroBalance removes the exact non-zero-balance text from
                                // both queries. Any difference in spacing or case leaves the text
                                // in place.
                                strSql = strSql.Replace("AND (ROUND(PatientBills.BalanceDue, 2) <> 0)", "");
                            }
                            if (this.GetValue<bool>(parameters, "ShowZeroBalance"))
                            {
                                st = st.Replace("AND (ROUND(PatientBills.BalanceDue, 2) <> 0)", "");
                            }

                            // Patient balance needs this sub-total to narrow down the outer query
                            if (this.GetValue<bool>(parameters, "ShowPatientBalance"))
                            {
                                // The subtotal condition goes in front of the bare 1=1 anchor and
                                // ends in "AND 1=1", so the Type 1 condition below can chain after
                                // it. ?currentuserid restricts the shared z table to the logged-in
                                // user's rows.
                                strSql = strSql.Replace("1=1", "((SELECT SUM(ChargeDues.PatientBalanceDue) FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues AS ChargeDues WHERE ChargeDues.PatientBillId = InsuranceStatement.PatientBillId AND userid = ?currentuserid) > 0) AND 1=1");
                            }

                            var nCondition = this.GetValue<int>(parameters, "Type");
                            var bShowPatientBalance = this.GetValue<bool>(parameters, "IncludePatientBalance");
                            if ((nCondition == 0) && bShowPatientBalance)
                            {
                                // Type 0 with IncludePatientBalance simply appends the companion
                                // query as UNION ALL.
                                strSql = strSql + " UNION ALL " + st;
                            }
                            if ((nCondition == 0) && !bShowPatientBalance)
                            {
                                // The exact INSERT statement is kept, and "SELECT
                                // PatientStatementReport.* FROM (" is placed right after it. The
                                // appended UNION ALL and ") AS PatientStatementReport" then close
                                // the derived table around the main and companion queries. If the
                                // stored text lacks that exact INSERT, no opening is inserted.
                                var strToReplaceInStrSql = "INSERT INTO zPatientChargeDetailTotalPatientInsuranceBalanceDues ( UserId, PatientId, PatientBillId, PatientChargeDetailId, InsuranceBalanceDue, PatientBalanceDue ) SELECT ?currentuserid, PatientId, PatientBillId, PatientChargeDetailId, InsuranceBalanceDue, PatientBalanceDue FROM vPatientChargeDetailTotalPatientInsuranceBalanceDues;";

                                strSql = strSql.Replace(
                                    strToReplaceInStrSql,
                                    strToReplaceInStrSql + Environment.NewLine + Environment.NewLine +
                                    "SELECT PatientStatementReport.* FROM ( ") +
                                    " UNION ALL " + st + " ) AS PatientStatementReport";

                                // The outer filter keeps patients whose summed charge due for this
                                // user, or whose summed invoice balance, is positive after
                                // rounding. The invoice sum counts locked invoices that are not
                                // voided or deleted and not of types 4 and 5, billed up to
                                // tomorrow or having a payment count above 0.
                                strSql += @" LEFT JOIN
                                               (
                                                    SELECT
                                                        ChargeDues.PatientId as PatientId2,
                                                        SUM(ChargeDues.PatientBalanceDue) AS ChargeDue
                                                    FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues AS ChargeDues
                                                    WHERE userid = ?currentuserid
                                                    GROUP BY ChargeDues.PatientId
                                               ) AS ChargeDues ON ChargeDues.PatientId2 = PatientStatementReport.PatientId
                                               LEFT JOIN
                                               (
                                                    SELECT
                                                        CosmInv.PatientId as PatientId3,
                                                        SUM(CosmInv.BalanceDue)  AS CosmInvBalanceDue
                                                    FROM PatientBills AS CosmInv
                                                    WHERE CosmInv.Invoicetype NOT IN (4,5)
                                                      AND CosmInv.DeletedUserId = 0
                                                      AND CosmInv.Voided = 0
                                                      AND CosmInv.Locked = 1
                                                      AND (
                                                            (CosmInv.BillDate BETWEEN '1900-01-01' AND DATE_ADD(CURRENT_DATE, INTERVAL 1 DAY)) OR
                                                            (
                                                                SELECT c FROM zPatientBillPaymentsCount WHERE zPatientBillPaymentsCount.PatientBillId = CosmInv.PatientBillId
                                                            ) > 0
                                                          )
                                                    GROUP BY CosmInv.PatientId

                                               ) AS CosmInv ON CosmInv.PatientId3 = PatientStatementReport.PatientId

                                               WHERE ROUND(ChargeDues.ChargeDue, 2) > 0  OR
                                                 ROUND(CosmInv.CosmInvBalanceDue, 2) > 0
                                               ";
                            }

                            if ((nCondition == 1) && !bShowPatientBalance)
                            {
                                // Type 1 without IncludePatientBalance applies the same subtotal
                                // test, keyed on PatientId instead of the bill.
                                strSql = strSql.Replace("1=1", "((SELECT SUM(ChargeDues.PatientBalanceDue) FROM zPatientChargeDetailTotalPatientInsuranceBalanceDues AS ChargeDues WHERE ChargeDues.PatientId = InsuranceStatement.PatientId AND userid = ?currentuserid) > 0) AND 1=1");
                            }
                            if (nCondition == 2)
                            {
                                // Type 2 discards the main text and its edits and runs only the
                                // companion query with its mirrored filters.
                                strSql = st;
                            }

                            var nUsePatientId = GetValue<int>(parameters, "UsePatientId");
                            // This runs after every 0=0 edit, so the 0=n it writes is not caught
                            // by them. UsePatientId 0 gives 0=0, which is true, and 5 gives 0=5,
                            // which is false, switching that part of the stored query on or off.
                            strSql = strSql.Replace("2=2", "0=" + nUsePatientId.ToString());
                            break;

                        case (int)Client.ReportBillingSubTypes.eEOB: // EOB填报
                            // 1.
                            if (!this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Without DateRange the range becomes far-apart fixed bounds,
                                // which the date literals swapped at the end of this branch then
                                // receive.
                                dtStart = new System.DateTime(1900, 1, 1);
                                dtEnd = new System.DateTime(2900, 1, 1);
                            }

                            // 2.
                            var strFacilityIds_EOB = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_EOB))
                            {
                                // EOB filters are appended, so the stored query must end inside
                                // its WHERE clause. Company is a LIKE substring match, and a
                                // missing insurance reads as ' Undefined'.
                                strSql = strSql + " AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_EOB + ")";
                            }
                            // 3.
                            var strProviderIds_EOB = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_EOB))
                            {
                                strSql = strSql + " AND Providers.ProviderId IN (" + strProviderIds_EOB + ")";
                            }
                            // 4.
                            var strCompany_EOB = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "Company") ?? "");
                            if (!String.IsNullOrEmpty(strCompany_EOB))
                            {
                                strSql = strSql + " AND IFNULL(CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city), ' Undefined') LIKE '%" + strCompany_EOB + "%'";
                            }
                            // 5.
                            var strProCode_EOB = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "ProcCode") ?? "");
                            if (!String.IsNullOrEmpty(strProCode_EOB))
                            {
                                strSql = strSql + " AND PatientChargeDetail.ProcCode = '" + strProCode_EOB + "'";
                            }
                            // 6.
                            var strDiagCode_EOB = MySqlHelper.EscapeString(this.GetValue<string>(parameters, "DiagCode") ?? "");
                            if (!String.IsNullOrEmpty(strDiagCode_EOB))
                            {
                                strSql = strSql + " AND(0 OR PatientBills.DiagCode1 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode2 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode3 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode4 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode5 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode6 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode7 = '" + strDiagCode_EOB + "' OR PatientBills.DiagCode8 = '" + strDiagCode_EOB + "')";
                            }
                            // 7.
                            var nGroupState_EOB = this.GetValue<int>(parameters, "GroupBy");
                            // GroupBy 0 groups by company, 1 by provider, 2 by facility and 3 by
                            // procedure. 4 builds a diagnosis list, and any other value leaves ''
                            // AS GroupBy.
                            if (nGroupState_EOB == 0)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(CONCAT(PatientInsurance.Company, ' - ', PatientInsurance.city) , ' Patient Charge') AS GroupBy");
                            }
                            if (nGroupState_EOB == 1)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(Providers.Provider, ' Undefined') AS GroupBy");
                            }
                            if (nGroupState_EOB == 2)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "IFNULL(ServiceFacilities.Name, ' Undefined') AS GroupBy");
                            }

                            if (nGroupState_EOB == 3)
                            {
                                strSql = strSql.Replace("'' AS GroupBy", "CONCAT(patientchargedetail.ProcCode, ' - ', patientchargedetail.Description) AS GroupBy");
                            }
                            if (nGroupState_EOB == 4)
                            {
                                // Bit k of patientchargedetail.Diagcode selects diagcode k+1, and
                                // each selected non-empty code adds ", code". SUBSTR(..., 2) drops
                                // only the leading comma. Example: Diagcode 5 (bits 1 and 4) with
                                // codes A and C gives " A, C". When nothing is selected, the group
                                // reads '  Undefined'.
                                strSql = strSql.Replace("'' AS GroupBy", "IF(CHAR_LENGTH(SUBSTR(CONCAT(\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 1) AND (LENGTH(patientbills.diagcode1) > 0)),CONCAT(_latin1', ',patientbills.diagcode1),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 2) AND (LENGTH(patientbills.diagcode2) > 0)),CONCAT(_latin1', ',patientbills.diagcode2),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 4) AND (LENGTH(patientbills.diagcode3) > 0)),CONCAT(_latin1', ',patientbills.diagcode3),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 8) AND (LENGTH(patientbills.diagcode4) > 0)),CONCAT(_latin1', ',patientbills.diagcode4),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 16) AND (LENGTH(patientbills.diagcode5) > 0)),CONCAT(_latin1', ',patientbills.diagcode5),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 32) AND (LENGTH(patientbills.diagcode6) > 0)),CONCAT(_latin1', ',patientbills.diagcode6),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 64) AND (LENGTH(patientbills.diagcode7) > 0)),CONCAT(_latin1', ',patientbills.diagcode7),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 128) AND (LENGTH(patientbills.diagcode8) > 0)),CONCAT(_latin1', ',patientbills.diagcode8),_latin1'')),2)) > 0, \r\n" +
                                                                            "                                    SUBSTR(CONCAT(\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 1) AND (LENGTH(patientbills.diagcode1) > 0)),CONCAT(_latin1', ',patientbills.diagcode1),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 2) AND (LENGTH(patientbills.diagcode2) > 0)),CONCAT(_latin1', ',patientbills.diagcode2),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 4) AND (LENGTH(patientbills.diagcode3) > 0)),CONCAT(_latin1', ',patientbills.diagcode3),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 8) AND (LENGTH(patientbills.diagcode4) > 0)),CONCAT(_latin1', ',patientbills.diagcode4),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 16) AND (LENGTH(patientbills.diagcode5) > 0)),CONCAT(_latin1', ',patientbills.diagcode5),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 32) AND (LENGTH(patientbills.diagcode6) > 0)),CONCAT(_latin1', ',patientbills.diagcode6),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 64) AND (LENGTH(patientbills.diagcode7) > 0)),CONCAT(_latin1', ',patientbills.diagcode7),_latin1''),\r\n" +
                                                                            "                                        IF(((patientchargedetail.Diagcode & 128) AND (LENGTH(patientbills.diagcode8) > 0)),CONCAT(_latin1', ',patientbills.diagcode8),_latin1'')),2), \r\n" +
                                                                            "                                    '  Undefined') AS GroupBy");
                            }




                            // For root SQL
                            strSql = strSql.Replace("'2011-08-18'", "?date1");
                            // Two fixed date literals in the stored text become ?date1 and ?date2
                            // so the adjusted report range applies.
                            strSql = strSql.Replace("'2011-08-19'", "?date2");
                            break;

                        // 保险报销申请单
                        case (int)Client.ReportBillingSubTypes.ePreCertificationTracking:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Precertification filters use the WHERE prefix on certification
                                // date, procedure facility and provider, insurance id and status.
                                strSql = strSql.Replace("WHERE", "WHERE precertificationdate BETWEEN ?date1 AND ?date2 AND ");
                            }
                            var strFacilityIds_Certification = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_Certification))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE patientprecertifications.procfacilityid IN (" + strFacilityIds_Certification + ")  AND ");
                            }
                            var strProviderIds_Certification = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_Certification))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE patientprecertifications.ProcProviderID IN (" + strProviderIds_Certification + ")  AND ");
                            }
                            var nInsuranceId_Certification = this.GetValue<int>(parameters, "InsuranceId");
                            if (nInsuranceId_Certification > 0)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE patientinsurance.insuranceid = " + nInsuranceId_Certification.ToString() + " AND ");
                            }
                            var nStatus_Certification = this.GetValue<int>(parameters, "Status");
                            // Any status of 0 or more is applied, so -1 turns the status filter
                            // off; the insurance id is applied only when positive.
                            if (nStatus_Certification > -1)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE patientprecertifications.certstatus = " + nStatus_Certification.ToString() + " AND ");
                            }
                            break;

                        case (int)Client.ReportBillingSubTypes.ePatientPaymentsCollected:
                            if (!this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Default benefit of the doubt filter
                                dtStart = new System.DateTime(1900, 1, 1);
                                dtEnd = new System.DateTime(2900, 1, 1);
                            }
                            var strFacilityIds_PPC = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_PPC))
                            {
                                // Payments collected has two parts, marked by "WHERE 0=0" and
                                // "WHERE 1=1", and each list filter is written into both with the
                                // column name that part uses.
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strFacilityIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityId IN (" + strFacilityIds_PPC + ")");
                            }
                            var strProviderIds_PPC = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strProviderIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN (" + strProviderIds_PPC + ")");
                            }
                            var strPaymentMethodIds_PPC = this.GetValue<string>(parameters, "PaymentMethodIds");
                            if (!String.IsNullOrEmpty(strPaymentMethodIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PaymentMethodId IN (" + strPaymentMethodIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strPaymentMethodIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PaymentMethods.PaymentMethodId IN (" + strPaymentMethodIds_PPC + ") ");
                            }

                            var strPaymentTypeIds_PPC = this.GetValue<string>(parameters, "PaymentTypeIds");
                            if (!String.IsNullOrEmpty(strPaymentTypeIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PaymentTypeId IN (" + strPaymentTypeIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strPaymentTypeIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PaymentTypes.PaymentTypeId IN (" + strPaymentTypeIds_PPC + ")");
                            }
                            var strCoordinatorIds_PPC = this.GetValue<string>(parameters, "CoordinatorIds");
                            if (!String.IsNullOrEmpty(strCoordinatorIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Coordinators.CoordinatorId IN (" + strCoordinatorIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strCoordinatorIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Coordinators.CoordinatorId IN (" + strCoordinatorIds_PPC + ")");
                            }
                            var strSellerIds_PPC = this.GetValue<string>(parameters, "SellerIds");
                            if (!String.IsNullOrEmpty(strSellerIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Sellers.UserId IN (" + strSellerIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strSellerIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Sellers.UserId IN (" + strSellerIds_PPC + ")");
                            }
                            var strInsurancesIds_PPC = this.GetValue<string>(parameters, "InsurancesIds");
                            // InsurancesIds is a dash-separated list, and "0" means no filter.
                            // Example: "3-7" is parsed to [3, 7]. int.Parse throws FormatException
                            // on any non-numeric piece. The names found for those ids are bound
                            // under ??InsuranceNames, which occurs four times in the inserted
                            // text.
                            if (!String.IsNullOrEmpty(strInsurancesIds_PPC) && strInsurancesIds_PPC != "0")
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND (InsurancePlans.Company IN(??InsuranceNames) OR PatientInsurance.Company IN(??InsuranceNames))");
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (InsurancePlans.Company IN(??InsuranceNames) OR PatientInsurance.Company IN(??InsuranceNames))");
                                var lstInsurances = new List<int>(strInsurancesIds_PPC.Split('-').Select(int.Parse).ToArray());
                                var lstInsuranceNames = Client.InsurancePlans.GetNamesByIds(lstInsurances);
                                lstParameters.Add("??InsuranceNames", lstInsuranceNames);
                            }
                            var strUserIds_PPC = this.GetValue<string>(parameters, "UserIds");
                            if (!String.IsNullOrEmpty(strUserIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Activity.UserId IN (" + strUserIds_PPC + ")");
                            }
                            if (!String.IsNullOrEmpty(strUserIds_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND Users.UserId IN (" + strUserIds_PPC + ")");
                            }
                            var strProcCodes_PPC = this.GetValue<string>(parameters, "ProcCodes");
                            if (!String.IsNullOrEmpty(strProcCodes_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PatientChargeDetail.ProcCode IN (" + strProcCodes_PPC + ")");
                            }
                            var strProcCodesToExclude_PPC = this.GetValue<string>(parameters, "ProcCodesToExclude");
                            if (!String.IsNullOrEmpty(strProcCodesToExclude_PPC))
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBills.InvoiceType NOT IN (4, 5)");
                            }
                            if (!String.IsNullOrEmpty(strProcCodesToExclude_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientChargeDetail.ChargeTypeId NOT IN (" + strProcCodesToExclude_PPC + ")");
                            }
                            var strProcedures_PPC = this.GetValue<string>(parameters, "Procedures");
                            if (!String.IsNullOrEmpty(strProcedures_PPC))
                            {
                                // Procedure and product description lists only constrain charges
                                // of their own charge type. Every other charge passes through the
                                // -1 = -1 branch of the IF.
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (IF(PatientChargeDetail.ChargeTypeId = ?chargetypeprocedures, vPatientChargeDetailDescriptions.Description IN (" + strProcedures_PPC + "), -1 = -1)) ");
                            }
                            var strProducts_PPC = this.GetValue<string>(parameters, "Products");
                            if (!String.IsNullOrEmpty(strProducts_PPC))
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (IF(PatientChargeDetail.ChargeTypeId = ?chargetypeproducts, vPatientChargeDetailDescriptions.Description IN (" + strProducts_PPC + "), -1 = -1)) ");
                            }

                            var nType_PPC = this.GetValue<int>(parameters, "Type");
                            // Type 0 excludes invoice types 4 and 5 in both parts. Types 1 and 2
                            // keep only those invoice types, with non-insurance or insurance
                            // payments respectively. Type 3 keeps those invoice types with either
                            // payment kind.
                            if (nType_PPC == 0)
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBills.InvoiceType NOT IN (4, 5)");
                            }
                            if (nType_PPC == 0)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatientBills.InvoiceType NOT IN (4, 5)");
                            }
                            if (nType_PPC == 1)
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND (Activity.InsurancePayment = 0 AND PatientBills.InvoiceType IN (4, 5))");
                            }
                            if (nType_PPC == 1)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientBillPayments.InsurancePayment = 0 AND PatientBills.InvoiceType IN (4, 5))");
                            }
                            if (nType_PPC == 2)
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND (Activity.InsurancePayment = 1 AND PatientBills.InvoiceType IN (4, 5))");
                            }
                            if (nType_PPC == 2)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientBillPayments.InsurancePayment = 1 AND PatientBills.InvoiceType IN (4, 5))");
                            }
                            if (nType_PPC == 3)
                            {
                                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND (Activity.InsurancePayment = 0 OR Activity.InsurancePayment = 1) AND (PatientBills.InvoiceType IN (4, 5))");
                            }
                            if (nType_PPC == 3)
                            {
                                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND (PatientBillPayments.InsurancePayment = 0 OR PatientBillPayments.InsurancePayment = 1) AND (PatientBills.InvoiceType IN (4, 5))");
                            }
                            var strSearchName_PPC = this.GetValue<string>(parameters, "SearchName");
                            // SearchName must equal one of these titles exactly, including the en
                            // dash in "Payments – Cash In". The leading space in each sort string
                            // is harmless after " ORDER BY ".
                            if (strSearchName_PPC == "Payments – Cash In")
                            {
                                strSortSql = " Facility, PatientName, PaymentDate, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Coordinator")
                            {
                                strSortSql = " Facility, Coordinator, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Procedure")
                            {
                                strSortSql = " Facility, Procedures, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Product")
                            {
                                strSortSql = " Facility, Products, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Payment Method")
                            {
                                strSortSql = " Facility, PaymentMethod, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Payment Type")
                            {
                                strSortSql = " Facility, PaymentType, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments by Provider")
                            {
                                strSortSql = " Facility, Provider, PaymentDate, PatientName, PatientBillPaymentId";
                            }
                            if (strSearchName_PPC == "Payments Deposit Ticket")
                            {
                                strSortSql = " Facility, PaymentMethod, PaymentDate, PatientChartId, PatientBillPaymentId";

                            }


                            // Six fixed date literals become ?date1 to ?date6. The first pair
                            // carries the adjusted report range; the others carry Start2, End2,
                            // Start3 and End3 as given.
                            strSql = strSql.Replace("'2011-08-18'", "?date1");
                            strSql = strSql.Replace("'2011-08-19'", "?date2");
                            strSql = strSql.Replace("'2011-08-20'", "?date3");
                            strSql = strSql.Replace("'2011-08-21'", "?date4");
                            strSql = strSql.Replace("'2011-08-22'", "?date5");
                            strSql = strSql.Replace("'2011-08-23'", "?date6");
                            break;
                        case (int)Client.ReportBillingSubTypes.eInventoryCostSummary:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // Inventory cost filters use the WHERE prefix. With IncludeRefunds
                                // off, only charge rows whose PatientBillPaymentId is 0 are kept.
                                strSql = strSql.Replace("WHERE", "WHERE BillDate BETWEEN ?date1 AND ?date2 AND");
                            }
                            var strFacilityIds_ICS = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds_ICS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityID IN (" + strFacilityIds_ICS + ") AND");
                            }
                            var strProductCategoryIds_ICS = this.GetValue<string>(parameters, "ProductCategoryIds");
                            if (!String.IsNullOrEmpty(strProductCategoryIds_ICS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE ProductCategories.ProductCategoryID IN (" + strProductCategoryIds_ICS + ") AND");
                            }
                            var strProductIds_ICS = this.GetValue<string>(parameters, "ProductIds");
                            if (!String.IsNullOrEmpty(strProductIds_ICS))
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Products.ProductID IN (" + strProductIds_ICS + ") AND");
                            }
                            var nIncomeUserId_ICS = this.GetValue<int>(parameters, "IncomeUserId");
                            if (nIncomeUserId_ICS > 0)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE Users.UserID = " + nIncomeUserId_ICS.ToString() + " AND");
                            }
                            if (this.GetValue<bool>(parameters, "IncludeRefunds") == false)
                            {
                                strSql = strSql.Replace("WHERE", "WHERE PatientChargeDetail.PatientBillPaymentId = 0 AND");
                            }
                            break;
                    }
                    break;
                case (int)Client.ReportType.ePatientSearch:
                    switch (nSubType)
                    {
                        case (int)Client.ReportPatientSearchSubTypes.eCoordinatorAppointmentSummary:
                            if (this.GetValue<bool>(parameters, "DateRange"))
                            {
                                // The date window tests each patient's latest appointment that is
                                // not deleted, through a correlated subquery, rather than any
                                // single appointment row.
                                strSql = strSql.Replace("WHERE",
                                    "WHERE (SELECT MAX(PatientAppointments.ApptDate) FROM PatientAppointments " +
                                    "WHERE PatientAppointments.PatientID = Patients.PatientID " +
                                    "AND PatientAppointments.DeletedUserID = 0) BETWEEN ?date1 AND ?date2 AND ");
                            }
                            var strFacilityIds = this.GetValue<string>(parameters, "FacilityIds");
                            if (!String.IsNullOrEmpty(strFacilityIds))
                            {
                                // Facility and provider use the patient's main assignments and go
                                // in front of the date test.
                                strSql = strSql.Replace("WHERE",
                                    "WHERE PatientPersonalInfo.MainFacilityID IN (" + strFacilityIds + ") AND ");
                            }
                            var strProviderIds = this.GetValue<string>(parameters, "ProviderIds");
                            if (!String.IsNullOrEmpty(strProviderIds))
                            {
                                strSql = strSql.Replace("WHERE",
                                    "WHERE PatientPersonalInfo.MainProviderID IN (" + strProviderIds + ") AND ");
                            }
                            break;
                    }
                    break;
            }

            // Row-level security
            var strProviderLimit = "";
            var strFacilityLimit = "";
            // The logged-in user's row decides the row-level limits: each flag adds a subquery
            // bound to the user's id. If the user row is missing, neither limit is added.
            var drLoggedUser = Client.Users.GetById(Client.LoggedUserId);
            if (drLoggedUser != null)
            {
                if (Convert.ToBoolean(drLoggedUser["LimitProviderReportData"]))
                {
                    strProviderLimit = " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders WHERE UserID=?currentuserid) ";
                }
                if (Convert.ToBoolean(drLoggedUser["LimitFacilityReportData"]))
                {
                    strFacilityLimit = " AND PatientPersonalInfo.MainFacilityID IN (SELECT ServiceFacilityID FROM UserFacilities WHERE UserID=?currentuserid2) ";
                }
            }

            // A supplemental list of main providers and facilities may also be entered
            var strMainProviders = this.GetValue<string>(parameters, "MainProviderIds");
            // Supplemental lists are ANDed onto any user limit, so a row must satisfy both. They
            // are validated like the other list keys.
            if (!string.IsNullOrEmpty(strMainProviders))
            {
                strProviderLimit = strProviderLimit + " AND PatientPersonalInfo.MainProviderID IN (" + strMainProviders + ") ";
            }

            var strMainFacilityLimit = this.GetValue<string>(parameters, "MainFacilityIds");
            if (!string.IsNullOrEmpty(strMainFacilityLimit))
            {
                strFacilityLimit = strFacilityLimit + " AND PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityLimit + ") ";
            }

            // Every %ulimit token is replaced, by an empty string when no limit applies. A stored
            // query without the token ignores the limits. Example: a provider limit alone inserts
            // " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders
            // WHERE UserID=?currentuserid) ".
            strSql = strSql.Replace("%ulimit", strProviderLimit + strFacilityLimit);
            strSqlFinal = strSql;
            // ORDER BY is added only after %ulimit is resolved, and a sort text that is null,
            // empty or whitespace adds nothing.
            if (!string.IsNullOrWhiteSpace(strSortSql))
            {
                strSqlFinal = strSqlFinal + " ORDER BY " + strSortSql;
            }

            if (!this.GetValue<bool>(parameters, "DisableWideTimeFrame"))
            {
                // Make the dates wider so that no matter what timezone the web-browser is in, or what the UTC time is, all records get filtered-in
                dtStart = dtStart.Date.AddSeconds(-1);
                // Example: a start at 14:30 on any day becomes 23:59:59 of the previous day, and
                // an end at 09:00 becomes 23:59:59 of that same day, so the range covers whole
                // days plus one second before. Only ?dtStart, ?dtEnd, ?date1 and ?date2 see this
                // change.
                dtEnd = dtEnd.Date.AddDays(1).AddSeconds(-1);
            }

            // Any {ANDFILTER1} left in the stored text becomes a constant false condition, and
            // {ANDFILTER2} a constant true one.
            strSqlFinal = strSqlFinal.Replace("{ANDFILTER1}", " AND 0");
            strSqlFinal = strSqlFinal.Replace("{ANDFILTER2}", " AND 1");

            // Remove Having predicates if none were required
            strSqlFinal = strSqlFinal.Replace("?Having", "");
            strSqlFinal = strSqlFinal.Replace("?Unredeemed", "");

            // These four dates feed ?date3 to ?date6 exactly as given, without the whole-day
            // widening applied to the main range.
            var nStart2 = this.GetValue<System.DateTime>(parameters, "Start2");
            var nEnd2 = this.GetValue<System.DateTime>(parameters, "End2");
            var nStart3 = this.GetValue<System.DateTime>(parameters, "Start3");
            var nEnd3 = this.GetValue<System.DateTime>(parameters, "End3");

            // Add default parameters that all reports get:
            lstParameters.Add("?chargetypeprocedures", ChargeTypes.Procedure);
            lstParameters.Add("?chargetypeproducts", ChargeTypes.Product);
            lstParameters.Add("?chargetypeorfees", ChargeTypes.ORFee);
            lstParameters.Add("?chargetypeanesthesia", ChargeTypes.Anesthesia);
            lstParameters.Add("?chargetyperecovery", ChargeTypes.Recovery);
            lstParameters.Add("?chargetypeassistant", ChargeTypes.Assistant);
            lstParameters.Add("?chargetypemembership", ChargeTypes.Membership);
            lstParameters.Add("?billquoteflag", BillQuoteFlags.Bill);
            // The same charge-type and bill-flag values are bound under several names, so a stored
            // query can use any of them. ?Aassistant is the key as written, and a stored query
            // must use that spelling.
            lstParameters.Add("?Procedure", ChargeTypes.Procedure);
            lstParameters.Add("?Product", ChargeTypes.Product);
            lstParameters.Add("?Procedures", ChargeTypes.Procedure);
            lstParameters.Add("?Products", ChargeTypes.Product);
            lstParameters.Add("?OrFees", ChargeTypes.ORFee);
            lstParameters.Add("?Anesthesia", ChargeTypes.Anesthesia);
            lstParameters.Add("?Recovery", ChargeTypes.Recovery);
            lstParameters.Add("?Aassistant", ChargeTypes.Assistant);
            lstParameters.Add("?Membership", ChargeTypes.Membership);
            lstParameters.Add("?Bill", BillQuoteFlags.Bill);
            lstParameters.Add("?Quote", BillQuoteFlags.Quote);
            lstParameters.Add("?SalesPackage", BillQuoteFlags.SalesPackage);
            // ?CurrentDate carries the caller's value unchanged. ?dtStart and ?date1 carry the
            // same adjusted start, and ?dtEnd and ?date2 the same adjusted end.
            lstParameters.Add("?CurrentDate", dtCurrentDate);
            lstParameters.Add("?dtStart", dtStart);
            lstParameters.Add("?dtEnd", dtEnd);
            lstParameters.Add("?date1", dtStart);
            lstParameters.Add("?date2", dtEnd);
            lstParameters.Add("?date3", nStart2);
            lstParameters.Add("?date4", nEnd2);
            lstParameters.Add("?date5", nStart3);
            lstParameters.Add("?date6", nEnd3);
            // Both names get the logged-in user's id because the provider and facility limit
            // fragments each refer to their own parameter name.
            lstParameters.Add("?currentuserid", Client.LoggedUserId);
            lstParameters.Add("?currentuserid2", Client.LoggedUserId);


            // Both casings are replaced because Replace is case-sensitive; any other casing of the
            // name is left as written.
            strSqlFinal = strSqlFinal.Replace("tmp_PatientChargeDetailDescriptions", "vpatientchargedetaildescriptions");
            strSqlFinal = strSqlFinal.Replace("tmp_patientchargedetaildescriptions", "vpatientchargedetaildescriptions");

            // The final text and parameters go to Client.GetDataSet with nCommandTimeout, a member
            // that this method reads but never sets.
            return Client.GetDataSet(strSqlFinal, lstParameters, nCommandTimeout);
        }

        /// <summary>
        /// Ensures that the list-valued filters, which are placed into IN (...) clauses, consist only of SQL literals.
        /// </summary>
        private static void ValidateReportListParameters(Dictionary<string, object> parameters)
        {
            // A null dictionary has nothing to check, and the branches in GetData then read their
            // values through GetValue.
            if (parameters == null)
                return;

            // Name lists are spliced between quotes by GetData, so their values are wrapped in
            // quotes before matching. Example: North','South is checked as 'North','South'.
            var innerQuotedKeys = new HashSet<string>(new[] { "FacilityNames", "ProviderNames" }, StringComparer.OrdinalIgnoreCase);
            // Keys are compared case-insensitively, and keys outside both sets are skipped, so
            // free-text values such as PatientName are not checked here.
            var literalListKeys = new HashSet<string>(new[] {
                "FacilityIds", "ProviderIds", "ApptResourceIds", "UserIds", "ManufacturerIds", "ProductCategoryIds", "ProductIds",
                "VendorIds", "ProductTypes", "MainFacilityIds", "MainProviderIds", "IncomeFacilityIds", "ProcedureCategoryIds",
                "ProcedureIds", "IncomeUserIds", "DiscountReasonIds", "AdjustmentReasonIds", "PaymentMethodIds", "PaymentTypeIds",
                "CoordinatorIds", "SellerIds", "ProcCodes", "ProcCodesToExclude", "Procedures", "Products", "Medications", "InvoiceTypes" },
                StringComparer.OrdinalIgnoreCase);

            // One item is a single-quoted string with backslash escapes or doubled quotes, a
            // double-quoted string of the same form, or an optionally negative integer or decimal.
            // "1e3", "+1" and ".5" are not items.
            const string item = @"(?:'(?:[^'\\]|\\.|'')*'|""(?:[^""\\]|\\.|"""")*""|-?[0-9]+(?:\.[0-9]+)?)";
            // The anchored pattern needs one or more items separated by commas with optional
            // whitespace. Example: "1, 2,3" and "'A','B'" pass, while "1;2", "1,,2" and a trailing
            // comma fail. Singleline lets an escaped newline inside a quoted item match.
            var listPattern = new Regex(@"^\s*" + item + @"(?:\s*,\s*" + item + @")*\s*$", RegexOptions.Singleline);

            foreach (var entry in parameters)
            {
                // Invariant culture formats a non-string value such as 1.5 as "1.5", with the
                // decimal point the pattern expects.
                var value = entry.Value == null ? null : Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
                // Blank values and the word All are allowed without matching, because the branches
                // skip empty lists and the payment-history branch treats All as a keyword.
                if (String.IsNullOrWhiteSpace(value) || value == "All")
                    continue;

                bool valid;
                // For a name list, a lone quote breaks the wrapped match, while a doubled one
                // passes. O'Neil becomes 'O'Neil' and fails; O''Neil becomes 'O''Neil' and passes.
                if (innerQuotedKeys.Contains(entry.Key))
                    valid = listPattern.IsMatch("'" + value + "'");
                else if (literalListKeys.Contains(entry.Key))
                    valid = listPattern.IsMatch(value);
                else
                    continue;

                // The first invalid key stops validation with an ArgumentException that names the
                // key, so GetData never builds or runs the query.
                if (!valid)
                    throw new ArgumentException(String.Format("Report parameter '{0}' is not a valid list of values.", entry.Key));
            }
        }
    }
}
