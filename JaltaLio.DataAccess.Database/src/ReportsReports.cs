/*
 * Builds and runs report queries: pivot table data from stored SQL text, a clinical audit log, and
 * one row of aged balances for a practice scorecard. Each public method starts from SQL text,
 * either downloaded from storage or written inline. It edits that text with plain string
 * replacement of marker text such as "WHERE 1=1", "%ulimit" or "WHERE", so each filter lands right
 * after its marker. Id lists pass through SanitizeIdList and are written into the text, while
 * dates, names and user ids go into a dictionary keyed by "?name" that Client runs with the final
 * text. Some reports first call refresh methods, which must finish before the query runs at the
 * end of the method.
 */
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Looks up the pivot table row, downloads its SQL, rewrites the SQL by PivotTableType and
        /// PivotTableSubType, adds the shared id, referral and user filters, appends the sort, then
        /// binds every parameter and runs it. string.Replace changes every occurrence of a marker,
        /// so when stored SQL holds "WHERE 1=1" more than once, each copy gets the same filter.
        /// Filters added later sit nearer the marker: after two inserts the text reads "WHERE 1=1
        /// AND second AND first".
        /// </summary>
        public System.Data.DataSet GetPivotTableData(int nPivotTableId, DateTime dtStart, DateTime dtEnd, DateTime dtCurrentDate, Dictionary<string, object> parameters)
        {
            
            // A missing id stops the report here with an exception, before any storage download or
            // table refresh happens.
            DataRow drPivotTable = Client.PivotTables35.GetById(nPivotTableId);
            if (drPivotTable == null)
                throw new Exception(string.Format("The pivot table with id '{0}' does not exist", nPivotTableId));

            // Convert.ToInt32 throws on a DBNull column, so the type, subtype and storage id
            // columns must hold values.
            int nPivotTableType = Convert.ToInt32(drPivotTable["PivotTableType"]);
            int nPivotTableSubType = Convert.ToInt32(drPivotTable["PivotTableSubType"]);
            int nPivotTableSqlStorageId = Convert.ToInt32(drPivotTable["PivotTableSqlStorageId"]);
            // The stored SQL text is read as UTF-8 bytes, as GetPivotTableSqlById writes it.
            string query = System.Text.Encoding.UTF8.GetString(Client.Storage.Download(nPivotTableSqlStorageId));
            // Convert.ToString turns DBNull into an empty string, so a null sort column leads to
            // no ORDER BY further down.
            string strPivotTableSortSql = Convert.ToString(drPivotTable["PivotTableSortSql"]);
            string strPivotTableName = Convert.ToString(drPivotTable["PivotTableName"]);

            string strFullSelect;

            Dictionary<string, object> dictCommandParameters = new Dictionary<string, object>();

            bool blnDateRange = GetValue<bool>(parameters, "DateRange");

            string strDefaultProviderName = "";
            string strDefaultFacilityName = "";

            // Type 2 SQL carries two literal dates in its text; swapping them for ?date1 and
            // ?date2 lets them take this call's range, bound below after the range is widened.
            // Only exact matches are replaced, so SQL written with other literals keeps its fixed
            // dates.
            if (nPivotTableType == 2)
            {
                query = query.Replace("'2014-01-01'", "?date1");
                query = query.Replace("'2015-12-31'", "?date2");

                // Runs only when the flag key is present and true; a missing key leaves the longer
                // income facility expression in place.
                if (nPivotTableSubType == 5 && parameters.ContainsKey("PaymentsFromIncomeFacility") && Convert.ToBoolean(parameters["PaymentsFromIncomeFacility"]))
                {
                    // The replacement text must match the stored SQL character for character,
                    // trailing comma included, or nothing changes.
                    query = query.Replace("IFNULL(IF(IncServFac.ServiceFacilityId > 0, IncServFac.ServiceFacilityId, Pb.IncomeFacilityId), Pb.IncomeFacilityId) AS IncomeFacilityId,", "Pb.IncomeFacilityId AS IncomeFacilityId,");
                }
            }
            else if (nPivotTableType == 3)
            {
                if (nPivotTableSubType == 1)//Consultation and Retention Strategy
                {
                    // This refresh and the others below run before the SELECT, which is executed
                    // only on the last line of this method.
                    RefreshPathwaysInquiryToConsultTempTable();

                    // ?StartDate and ?EndDate are bound to day-only values, and DATE() strips the
                    // time from EntryDate, so whole days are compared.
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(pttp.EntryDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)");
                }
                else if (nPivotTableSubType == 2)//Conversion Rates
                {
                    // These calls get the caller's dates as passed; the whole-day widening further
                    // down changes dtStart and dtEnd only after this point.
                    RefreshConversionTemporaryTableConsults(true, dtStart, dtEnd);
                    RefreshConversionTemporaryTableSurgeries(true, dtStart, dtEnd);

                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(PtApptCon.ApptDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)");
                }
                else if (nPivotTableSubType == 3)//SalesSurgeryProfile
                {
                    // This SQL has a second marker, "WHERE 2=2", and the same creation date range
                    // is applied under both.
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(Pt.CreateDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)");
                    query = query.Replace("WHERE 2=2", "WHERE 2=2 AND DATE(Pt.CreateDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)");

                    // The default provider id is written into the SQL as an integer literal, while
                    // its name is bound as ?DefaultProviderName. When the id is 0 or negative, the
                    // name stays " Undefined", with its leading space.
                    int nDefaultProviderId = GetValue<int>(parameters, "DefaultProviderId");
                    strDefaultProviderName = " Undefined";
                    if (nDefaultProviderId > 0)
                    {
                        strDefaultProviderName = GetValue<string>(parameters, "DefaultProviderName");
                    }
                    query = query.Replace("0 AS DefaultProviderId,", string.Format("{0} AS DefaultProviderId,", nDefaultProviderId.ToString()));
                    query = query.Replace("CONVERT('' USING utf8) AS DefaultProviderName,", "CONVERT(?DefaultProviderName USING utf8) AS DefaultProviderName,");

                    int nDefaultFacilityId = GetValue<int>(parameters, "DefaultFacilityId");
                    // Unlike the provider name, the facility name is read whatever the facility id
                    // is.
                    strDefaultFacilityName = GetValue<string>(parameters, "DefaultFacilityName");

                    query = query.Replace("0 AS DefaultFacilityId,", string.Format("{0} AS DefaultFacilityId,", nDefaultFacilityId.ToString()));
                    query = query.Replace("CONVERT('' USING utf8) AS DefaultFacilityName,", "CONVERT(?DefaultFacilityName USING utf8) AS DefaultFacilityName,");
                }
                else if (nPivotTableSubType == 4)//Aged Consult to Surgery Report
                {
                    // Subtype 4 only refreshes; its SQL gets no date filter here and is narrowed
                    // only by the shared filters below.
                    RefreshScheduleConsultToSurgeryTempTable(dtStart, dtEnd);
                }
                else if (nPivotTableSubType == 5)//Treatment retention
                {
                    RefreshScheduleTreatmentRetentionTempTable(dtStart, dtEnd);

                    //for date range search
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND OriginalAppt.ApptDate BETWEEN ?dtStart AND ?dtEnd");
                }
                else if (nPivotTableSubType == 6)
                {
                    //not used
                }
                else if (nPivotTableSubType == 7)
                {
                    // Besides the date filter, subtype 7 adds the provider and facility id lists
                    // to the end of the SQL text. The same two lists are also used for the %ulimit
                    // filter further down.
                    query = query.Replace("WHERE 1=1", "WHERE 1=1 AND DATE(patientproceduresofinterest2.EntryDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)");
                    string ids = SanitizeIdList(GetValue<string>(parameters, "MainProviderIds"));
                    if (!string.IsNullOrEmpty(ids))
                    {
                        // The clause is added to whatever the stored text ends with, and any ORDER
                        // BY is appended after it later.
                        query = query + " AND PatientPersonalInfo.MainProviderID IN (" + ids + ") ";
                    }
                    string ids2 = SanitizeIdList(GetValue<string>(parameters, "MainFacilityIds"));
                    if (!string.IsNullOrEmpty(ids2))
                    {
                        query = query + " AND PatientPersonalInfo.MainFacilityID IN (" + ids2 + ") ";
                    }
                }
            }

            //if proceduresofinterest is no empty add a filter for having at least 1 procedure of interest the patients
            string strProceduresOfInterestIds = SanitizeIdList(GetValue<string>(parameters, "ProceduresOfInterestIds"));
            // An empty list means no procedure filter at all; a list with no numeric ids becomes
            // NULL, a filter that matches nothing.
            if (!string.IsNullOrEmpty(strProceduresOfInterestIds))
            {
                // Each subtype puts the procedure category list on a different table, so the
                // branch must follow the shape of that subtype's SQL. Subtype 3 filters both of
                // its marker blocks.
                if (nPivotTableSubType == 3)
                {
                    // Patients with a consult appointment pass whatever their procedures are; only
                    // those without one must have a listed procedure of interest.
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND IF(PtApptCon.ApptId > 0, 1=1, pt.PatientId IN( SELECT PatientId FROM PatientProceduresOfInterest2 WHERE ProcedureCategoryId IN({0}) ))", strProceduresOfInterestIds));
                    query = query.Replace("WHERE 2=2", string.Format("WHERE 2=2 AND PtAppt.ApptId IN( SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN({0}) )", strProceduresOfInterestIds));
                }
                else if (nPivotTableSubType == 4)
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND PtApptCon.ApptId IN( SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN({0}) )", strProceduresOfInterestIds));
                }
                else if (nPivotTableSubType == 5)
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND OriginalAppt.ApptId IN( SELECT PatientAppointmentId FROM PatientAppointmentProcedureOfInterests WHERE ProcedureCategoryId IN({0}) )", strProceduresOfInterestIds));
                }
                else if (nPivotTableSubType == 7)
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND patientproceduresofinterest2.procedurecategoryid in ({0}) ", strProceduresOfInterestIds));
                }
                else
                {
                    // The else branch covers every other subtype, including 1, 2, and all type 2
                    // tables.
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND pt.PatientId IN( SELECT PatientId FROM PatientProceduresOfInterest2 WHERE ProcedureCategoryId IN({0}) )", strProceduresOfInterestIds));
                }
            }

            //if referral sources is not empty add a filter for having at least 1 referral source source the patients
            string strReferralSourceIds = SanitizeIdList(GetValue<string>(parameters, "ReferralSourceIds"));
            if (!string.IsNullOrEmpty(strReferralSourceIds))
            {
                // Subtypes 3, 4 and 5 match one referral source column; the others match when any
                // of three referral source columns hits.
                if (nPivotTableSubType == 3 || nPivotTableSubType == 4 || nPivotTableSubType == 5)
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND RefSource.RefSourceId IN({0})", strReferralSourceIds));
                }
                else
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND (RefSource1.RefSourceId IN({0}) OR RefSource2.RefSourceId IN({0}) OR RefSource3.RefSourceId IN({0}))", strReferralSourceIds));
                }
            }

            //if referral details is not empty add a filter for having at least 1 referral detail
            string strReferralDetailNames = GetValue<string>(parameters, "ReferralDetailNames");
            if (!string.IsNullOrEmpty(strReferralDetailNames))
            {
                // Names are split rather than inlined, so each value can be bound as its own
                // parameter and no name text enters the SQL. For example "'A','B'" gives
                // "?ReferralDetailName0,?ReferralDetailName1". The index makes each key unique, so
                // Dictionary.Add cannot collide.
                List<string> lstReferralDetailNames = SplitValueList(strReferralDetailNames);
                List<string> lstReferralDetailParams = new List<string>();
                for (int i = 0; i < lstReferralDetailNames.Count; i++)
                {
                    string strParamName = "?ReferralDetailName" + i;
                    dictCommandParameters.Add(strParamName, lstReferralDetailNames[i]);
                    lstReferralDetailParams.Add(strParamName);
                }
                strReferralDetailNames = string.Join(",", lstReferralDetailParams);

                // The same subtype split as for referral sources: one detail column for 3, 4 and
                // 5, and three columns for the rest.
                if (nPivotTableSubType == 3 || nPivotTableSubType == 4 || nPivotTableSubType == 5)
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND Ppi.RefSourceDetail IN({0})", strReferralDetailNames));
                }
                else
                {
                    query = query.Replace("WHERE 1=1", string.Format("WHERE 1=1 AND (pttp.RefSourceDetail IN({0}) OR pttp.RefSourceDetail2 IN({0}) OR pttp.RefSourceDetail3 IN({0}))", strReferralDetailNames));
                }
            }

            //sql to filter results by patients related to the logged user OR by the facility
            string strProviderFilter = "";
            string strFacilityFilter = "";
            // The logged user's row decides whether report data is limited to the user's providers
            // or facilities; with no row, neither limit applies.
            var drUser = base.Client.Users.GetById(base.Client.LoggedUserId);
            if (drUser != null)
            {
                if (Convert.ToBoolean(drUser["LimitProviderReportData"]))
                {
                    // The provider and facility limits use separate parameter names, and both are
                    // bound to the logged user id further down.
                    strProviderFilter = " AND PatientPersonalInfo.MainProviderID IN (SELECT ProviderID FROM UserProviders WHERE UserID=?currentuserid) ";
                }

                if (Convert.ToBoolean(drUser["LimitFacilityReportData"]))
                {
                    strFacilityFilter = " AND PatientPersonalInfo.MainFacilityID IN (SELECT ServiceFacilityID FROM UserFacilities WHERE UserID=?currentuserid2) ";
                }
            }


            // Chosen ids are added after any user limit, so both must match when a user is limited
            // and has also picked ids.
            string strMainProviderIds = SanitizeIdList(GetValue<string>(parameters, "MainProviderIds"));
            if (!string.IsNullOrEmpty(strMainProviderIds))
            {
                strProviderFilter = strProviderFilter + " AND PatientPersonalInfo.MainProviderID IN (" + strMainProviderIds + ") ";
            }


            string strMainFacilityIds = SanitizeIdList(GetValue<string>(parameters, "MainFacilityIds"));
            if (!string.IsNullOrEmpty(strMainFacilityIds))
            {
                strFacilityFilter = strFacilityFilter + " AND PatientPersonalInfo.MainFacilityID IN (" + strMainFacilityIds + ") ";
            }
            

            // The %ulimit marker is always removed; with no limits and no chosen ids it becomes an
            // empty string.
            query = query.Replace("%ulimit", strProviderFilter + strFacilityFilter);

            strFullSelect = query;

            // ORDER BY goes after all text edits and appended filters, so it ends the statement.
            if (strPivotTableSortSql.Trim() != "")
            {
                strFullSelect = strFullSelect + " ORDER BY " + strPivotTableSortSql;
            }

            // Widens the range to whole days. For example, a start on day D becomes 23:59:59 on
            // day D-1, and an end on day D becomes 23:59:59 on day D. ?StartDate keeps day D, the
            // requested start's day.
            DateTime dtStartDay = dtStart.Date;
            // The widening applies unless DisableWideTimeFrame is set; when set, the caller's
            // exact times are kept. ?EndDate below uses dtEnd.Date, and since the widened end
            // stays on the requested end day, it keeps that day.
            if (!GetValue<bool>(parameters, "DisableWideTimeFrame"))
            {
                dtStart = dtStart.Date.AddSeconds(-1);
                dtEnd = dtEnd.Date.AddDays(1).AddSeconds(-1);
            }

            // These markers are replaced after ORDER BY is added, so they are cleared anywhere in
            // the text. {ANDFILTER1} becomes a condition that is always false and {ANDFILTER2} one
            // that is always true.
            strFullSelect = strFullSelect.Replace("{ANDFILTER1}", " AND 0");
            strFullSelect = strFullSelect.Replace("{ANDFILTER2}", " AND 1");
            strFullSelect = strFullSelect.Replace("?Having", "");
            strFullSelect = strFullSelect.Replace("?Unredeemed", "");

            // The second and third ranges are bound as read, with no whole-day widening.
            DateTime dtStart2 = GetValue<DateTime>(parameters, "Start2");
            DateTime dtEnd2 = GetValue<DateTime>(parameters, "End2");
            DateTime dtStart3 = GetValue<DateTime>(parameters, "Start3");
            DateTime dtEnd3 = GetValue<DateTime>(parameters, "End3");

            // Both names are bound for every table type; outside subtype 3 they keep the empty
            // strings they started with.
            dictCommandParameters.Add("?DefaultProviderName", strDefaultProviderName);
            dictCommandParameters.Add("?DefaultFacilityName", strDefaultFacilityName);

            // Charge types and bill flags are bound under two sets of names, so stored SQL can use
            // either spelling.
            dictCommandParameters.Add("?chargetypeprocedures", Reports.ChargeTypes.Procedure);
            dictCommandParameters.Add("?chargetypeproducts", Reports.ChargeTypes.Product);
            dictCommandParameters.Add("?chargetypeorfees", Reports.ChargeTypes.ORFee);
            dictCommandParameters.Add("?chargetypeanesthesia", Reports.ChargeTypes.Anesthesia);
            dictCommandParameters.Add("?chargetyperecovery", Reports.ChargeTypes.Recovery);
            dictCommandParameters.Add("?chargetypeassistant", Reports.ChargeTypes.Assistant);
            dictCommandParameters.Add("?chargetypemembership", Reports.ChargeTypes.Membership);
            dictCommandParameters.Add("?billquoteflag", Reports.BillQuoteFlags.Bill);

            dictCommandParameters.Add("?Procedures", Reports.ChargeTypes.Procedure);
            dictCommandParameters.Add("?Products", Reports.ChargeTypes.Product);
            dictCommandParameters.Add("?OrFees", Reports.ChargeTypes.ORFee);
            dictCommandParameters.Add("?Anesthesia", Reports.ChargeTypes.Anesthesia);
            dictCommandParameters.Add("?Recovery", Reports.ChargeTypes.Recovery);
            dictCommandParameters.Add("?Aassistant", Reports.ChargeTypes.Assistant);
            dictCommandParameters.Add("?Membership", Reports.ChargeTypes.Membership);
            dictCommandParameters.Add("?Bill", Reports.BillQuoteFlags.Bill);
            dictCommandParameters.Add("?Quote", Reports.BillQuoteFlags.Quote);
            dictCommandParameters.Add("?SalesPackage", Reports.BillQuoteFlags.SalesPackage);

            // All date parameters are bound for every table, whether its SQL uses them or not;
            // ?date1 and ?date2 share the widened values of ?dtStart and ?dtEnd.
            dictCommandParameters.Add("?CurrentDate", dtCurrentDate);
            dictCommandParameters.Add("?dtStart", dtStart);
            dictCommandParameters.Add("?dtEnd", dtEnd);
            dictCommandParameters.Add("?date1", dtStart);
            dictCommandParameters.Add("?date2", dtEnd);
            dictCommandParameters.Add("?date3", dtStart2);
            dictCommandParameters.Add("?date4", dtEnd2);
            dictCommandParameters.Add("?date5", dtStart3);
            dictCommandParameters.Add("?date6", dtEnd3);
            dictCommandParameters.Add("?StartDate", dtStartDay);
            dictCommandParameters.Add("?EndDate", dtEnd.Date);
            dictCommandParameters.Add("?currentuserid", base.Client.LoggedUserId);
            dictCommandParameters.Add("?currentuserid2", base.Client.LoggedUserId);

            // string.Replace matches case, so both spellings of the table name must be listed to
            // redirect it to the view.
            strFullSelect = strFullSelect.Replace("tmp_PatientChargeDetailDescriptions", "vpatientchargedetaildescriptions");
            strFullSelect = strFullSelect.Replace("tmp_patientchargedetaildescriptions", "vpatientchargedetaildescriptions");

            // The command timeout is the class's nCommandTimeout, not the default.
            return Client.GetDataSet(strFullSelect, dictCommandParameters, nCommandTimeout);
        }

        /// <summary>
        /// Builds an audit trail query whose filters are each switched on by a flag or id, then
        /// binds the start and end times made from separate hour and minute values. It returns the
        /// rows ordered by action date.
        /// </summary>
        public System.Data.DataSet GetAuditLog(bool bDateRange, DateTime dtStart, DateTime dtEnd, int nHourStart, int nMinuteStart, int nHourEnd, int nMinuteEnd, int nPatiendId, int nUserAuditId, int nActionTypeId, int nActionTakenId)
        {
            string strQuery = @"SELECT
                              ClinicalAudittrail.ActionDate,                                  
                              CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName,
                              IFNULL(CONCAT(Users.firstname, ' ', Users.lastname), users.username) AS UserName,
                              CASE  ClinicalAudittrail.ActionType 
	                            WHEN 0 THEN 'Add'
	                            WHEN 1 THEN 'View'
	                            WHEN 2 THEN 'Edit'
	                            WHEN 3 THEN 'Delete'
	                            WHEN 4 THEN 'Print'
	                            WHEN 5 THEN 'Fax'
	                            WHEN 6 THEN 'Email'
	                            WHEN 7 THEN 'Export'
	                            WHEN 8 THEN 'Export MxRelease'
	                            WHEN 9 THEN 'Restore'
	                            WHEN 10 THEN 'Disable'
	                            WHEN 11 THEN 'Enable'
	                            WHEN 12 THEN 'Export MyJaltaLio'
	                            WHEN 13 THEN 'Declined'
	                            WHEN 14 THEN 'Direct Sending'
	                            WHEN 15 THEN 'Direct Sent'
	                            WHEN 16 THEN 'Direct Error'
                                WHEN 19 THEN 'Cleared'
	                            WHEN 100 THEN 'MyJaltaLio View'
	                            WHEN 101 THEN 'MyJaltaLio Download'
	                            WHEN 102 THEN 'MyJaltaLio Direct Sending'
	                            WHEN 103 THEN 'MyJaltaLio Print'
	                            WHEN 104 THEN 'MyJaltaLio Direct Sent'
	                            WHEN 105 THEN 'MyJaltaLio Direct Error'
                                WHEN 106 THEN 'Waiting MDN'
                                WHEN 107 THEN 'Received'
                                WHEN 108 THEN 'Patient Registered'
                                WHEN 109 THEN 'Patient Registered MPN'
                                WHEN 110 THEN 'PatientSync'
                                WHEN 111 THEN 'PatientSync Allergies And Meds'
	                            ELSE ''
                              END AS ActionType,
                              CASE ClinicalAudittrail.TableID
	                            WHEN 0 THEN 'Patient'
	                            WHEN 1 THEN 'Vital Sign'
	                            WHEN 2 THEN 'Allergy'
	                            WHEN 3 THEN 'Measurement'
	                            WHEN 4 THEN 'Tissue Expander'
	                            WHEN 5 THEN 'Fill Volume Record'
	                            WHEN 6 THEN 'Diagnosis'
	                            WHEN 7 THEN 'Procedure'
	                            WHEN 8 THEN 'Chief Complaint'
	                            WHEN 9 THEN 'Prescription Detail'
	                            WHEN 10 THEN 'Injectable'
	                            WHEN 11 THEN 'Injectable Lot'
	                            WHEN 12 THEN 'Injectable Site'
	                            WHEN 13 THEN 'Laser Treatment'
	                            WHEN 14 THEN 'Laser Treatment Area'
	                            WHEN 15 THEN 'Problem'
	                            WHEN 16 THEN 'Massage'
	                            WHEN 17 THEN 'Task'
	                            WHEN 18 THEN 'Other Provider'
	                            WHEN 19 THEN 'Document'
	                            WHEN 20 THEN 'Implant'
	                            WHEN 21 THEN 'Facial'
	                            WHEN 22 THEN 'Microderm'
	                            WHEN 23 THEN 'Peel'
	                            WHEN 24 THEN 'Waxing'
	                            WHEN 25 THEN 'Printout'
	                            WHEN 26 THEN 'Patient Handout'
	                            WHEN 27 THEN 'Patient Note'
	                            WHEN 28 THEN 'Patient Communication'
	                            WHEN 29 THEN 'Treatment Plan'
	                            WHEN 30 THEN 'Surgery'
	                            WHEN 31 THEN 'Product'
	                            WHEN 32 THEN 'Medication Avoid'
	                            WHEN 33 THEN 'Medication'
	                            WHEN 34 THEN 'Hospitalization'
	                            WHEN 35 THEN 'Immunization'
	                            WHEN 36 THEN 'Prescription Message'
	                            WHEN 37 THEN 'Past Surgery'
	                            WHEN 38 THEN 'Order Service'
	                            WHEN 39 THEN 'Family History'
	                            WHEN 40 THEN 'Social History'
	                            WHEN 41 THEN 'Pathology'
	                            WHEN 42 THEN 'Lab Result'
	                            WHEN 43 THEN 'Lab Test Result'
	                            WHEN 44 THEN 'Prescription'
	                            WHEN 45 THEN 'Document Amendment'
	                            WHEN 46 THEN 'Google Calendar Add. Fields'
	                            ELSE ''
                              END AS ActionTaken,
                              ClinicalAudittrail.ActionComment
                            FROM ClinicalAudittrail USE INDEX(Index_tableid, Index_actiondate)
                              LEFT JOIN Patients
                                ON (ClinicalAudittrail.PatientID = Patients.PatientID)
                              INNER JOIN Users
                                ON (ClinicalAudittrail.ActionUserID = Users.UserID)
                              LEFT JOIN PatientPersonalInfo
                                ON (PatientPersonalInfo.PatientId = Patients.PatientId)
                            WHERE 1 = 1 
                            ORDER BY ClinicalAudittrail.ActionDate";
            // Each filter replaces "WHERE" with "WHERE condition AND ", and the text has one
            // WHERE, followed by "1 = 1", so the chain always ends on a true condition. With a
            // date range and patient 5, the result is "WHERE Patients.PatientID = ?PatiendId AND
            // ClinicalAudittrail.ActionDate BETWEEN ... AND 1 = 1".
            if (bDateRange)
            {
                // Adding one minute keeps actions inside the end minute: an end of 17:30 matches
                // actions up to 17:31:00.
                strQuery = strQuery.Replace("WHERE", "WHERE ClinicalAudittrail.ActionDate BETWEEN ?dtStart AND DATE_ADD(?dtEnd, INTERVAL 1 MINUTE) AND ");
            }
            // Action type and table id use -1 to switch off their filter because 0 is a real
            // value, 'Add' and 'Patient'. The user and patient ids use 0 or less instead.
            if (nActionTypeId > -1)
            {
                strQuery = strQuery.Replace("WHERE", "WHERE ClinicalAudittrail.ActionType = ?ActionTypeId AND ");
            }
            if (nUserAuditId > 0)
            {
                strQuery = strQuery.Replace("WHERE", "WHERE ClinicalAudittrail.ActionUserID = ?UserId AND ");
            }
            if (nPatiendId > 0)
            {
                strQuery = strQuery.Replace("WHERE", "WHERE Patients.PatientID = ?PatiendId AND ");
            }
            if (nActionTakenId > -1)
            {
                strQuery = strQuery.Replace("WHERE", "WHERE ClinicalAudittrail.TableID = ?ActionTakenId AND ");
            }
            // The date comes from the DateTime argument and the time from the hour and minute,
            // with seconds at zero. An hour outside 0 to 23 or a minute outside 0 to 59 throws,
            // even when bDateRange is false.
            dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, nHourStart, nMinuteStart, 0);
            dtEnd = new DateTime(dtEnd.Year, dtEnd.Month, dtEnd.Day, nHourEnd, nMinuteEnd, 0);
            // Every parameter is bound on each call, whether or not its filter was added.
            Dictionary<string, object> dictCommandParameters = new Dictionary<string, object> { { "?dtStart", dtStart}, { "?dtEnd", dtEnd }, { "?ActionTypeId", nActionTypeId }, { "?UserId", nUserAuditId }, { "?PatiendId", nPatiendId }, { "?ActionTakenId", nActionTakenId } };
            return Client.GetDataSet(strQuery, dictCommandParameters, nCommandTimeout);
        }

        /// <summary>
        /// Refreshes the insurance activity structures as of dtDate, then sums balance amounts into
        /// age buckets counted back from dtDate. The result is split by the Insurance column:
        /// patient portion for 0, insurance portion for 1, and both together.
        /// </summary>
        public System.Data.DataRow GetPracticeScoreCardInsurance(DateTime dtDate, string strProviderIds, string strServiceFacilityIds)
        {
            // These four refreshes run in this order before the SELECT; the last one takes dtDate.
            UpdateZInsuranceActivityDetail(1, new System.DateTime(1900, 1, 1), dtDate, 0);
            RefreshInsuranceActivityDetail();
            RefreshInsuranceDebtors();
            RefreshInsuranceActivityDetailBills(dtDate);

            // Aggregates with no GROUP BY give one row, and IFNULL turns an empty sum into 0. A
            // detail 45 days before dtDate falls in the 31_60 buckets, and one exactly 30 days
            // before falls in 0_30. Anything older than 120 days goes to the _120_Greater columns.
            string strQuery = @"
                SELECT                  
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalance_0_30,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -31 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalance_31_60,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -61 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalance_61_90,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -91 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalance_91_120,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalance_120_Greater,
                    IFNULL( SUM( IF(vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS PatientBalanceDue,

                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalance_0_30,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -31 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalance_31_60,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -61 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalance_61_90,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -91 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalance_91_120,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalance_120_Greater,
                    IFNULL( SUM( IF(vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0) ), 0 ) AS InsuranceBalanceDue,

                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY), vInsuranceActivityDetail.Amount, 0) ), 0 ) AS Balance_0_30,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -31 DAY), vInsuranceActivityDetail.Amount, 0) ), 0 ) AS Balance_31_60,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -61 DAY), vInsuranceActivityDetail.Amount, 0) ), 0 ) AS Balance_61_90,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL -91 DAY), vInsuranceActivityDetail.Amount, 0) ), 0 ) AS Balance_91_120,
                    IFNULL( SUM( IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL -120 DAY), vInsuranceActivityDetail.Amount, 0) ), 0 ) AS Balance_120_Greater,
                    IFNULL( SUM( vInsuranceActivityDetail.Amount ), 0 ) AS BalanceDue

                FROM PatientBills
                    LEFT JOIN Providers ON (PatientBills.ProviderId = Providers.ProviderId)
                    LEFT JOIN ServiceFacilities ON (PatientBills.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN vPatientBillInsuranceDiags2 ON (PatientChargeDetail.PatientChargeDetailId = vpatientbillinsurancediags2.PatientChargeDetailId)
                    INNER JOIN tInsuranceActivityDetail AS vInsuranceActivityDetail ON (PatientChargeDetail.PatientChargeDetailId = vInsuranceActivityDetail.PatientChargeDetailId)

                WHERE IFNULL(vInsuranceActivityDetail.Amount, 0) != 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType IN (4,5)
                    AND vInsuranceActivityDetail.ModifiesBalance = 1
                    AND DATE(vInsuranceActivityDetail.DetailDate) <= DATE(?dtDate)
                    AND PatientBills.PatientBillId IN (SELECT patientbillid FROM tInsuranceActivityDetailBills) AND (ROUND(PatientBills.BalanceDue)!=0)
                ";

            // Ids are cleaned before they are put into the SQL text; a list with no numeric ids
            // becomes NULL and matches no row.
            strProviderIds = SanitizeIdList(strProviderIds);
            // Both id lists go at the end of the WHERE clause; an empty list adds no filter.
            if (strProviderIds.Length > 0)
            {
                strQuery = strQuery + " AND Providers.ProviderId IN (" + strProviderIds + ")";
            }

            strServiceFacilityIds = SanitizeIdList(strServiceFacilityIds);
            if(strServiceFacilityIds.Length > 0)
            {
                strQuery = strQuery + " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilityIds + ")";
            }

            Dictionary<string, object> dictCommandParameters = new Dictionary<string, object> { { "?dtDate", dtDate } };

            // GetDataRow is used because the aggregate returns one row; this call passes no
            // command timeout.
            return Client.GetDataRow(strQuery, dictCommandParameters);
        }

        //splits a comma separated list of values, optionally single quoted, into its values
        private static List<string> SplitValueList(string list)
        {
            // Reads the text one character at a time. Inside single quotes, a backslash takes the
            // next character as it is, a doubled quote gives one quote, and commas are kept.
            // Outside quotes, a comma ends a value. For example "'a,b', 'c''d'" gives "a,b" and
            // "c'd".
            List<string> values = new List<string>();
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < list.Length; i++)
            {
                char c = list[i];
                if (inQuotes)
                {
                    // A backslash as the last character has nothing after it, so it falls through
                    // and is kept as written.
                    if (c == '\\' && i + 1 < list.Length)
                        current.Append(list[++i]);
                    else if (c == '\'' && i + 1 < list.Length && list[i + 1] == '\'')
                        current.Append(list[++i]);
                    else if (c == '\'')
                        inQuotes = false;
                    else
                        current.Append(c);
                }
                else if (c == '\'')
                    inQuotes = true;
                else if (c == ',')
                {
                    // Trim also removes spaces that were inside quotes, so "' a '" gives "a".
                    values.Add(current.ToString().Trim());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            // The last value is always added, so an empty string gives one empty value and a
            // trailing comma gives a final empty value. A quote left open keeps the rest of the
            // text in the last value.
            values.Add(current.ToString().Trim());
            return values;
        }
    }
}
