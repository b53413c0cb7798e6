/*
 * Reads patient appointment data by building MySQL-style SQL text, adding optional filters, and
 * handing the text plus a name-to-value parameter dictionary to Client, which returns a DataSet,
 * DataTable or DataRow. Most queries hold fixed marker conditions such as 1=1, 2=2 or 3=3, or a
 * single WHERE keyword, that string Replace calls extend with extra conditions chosen by the
 * caller's flags. Values reach the SQL as named ?parameters, and IN lists are expanded into
 * numbered parameters by AddInListParameters. Two methods also merge results from sibling Client
 * accessors (office, online, caching and Cherry data) into one DataSet under named tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientAppointments : DataAccessObject, IPatientAppointments
    {
        /// <summary>
        /// Returns the patient's details joined to their appointments on dtDate, collapsed by GROUP
        /// BY Pat.PatientId into at most one row, since the patient id is also fixed in WHERE.
        /// Because appointments come in through a LEFT JOIN, the patient row still comes back with
        /// 0 or empty-string appointment columns when nothing falls on that day.
        /// PatientAppointmentsCount comes from a separate subquery that counts the day's
        /// non-deleted appointments under the same cancelled, checked-out and facility filters. The
        /// 2=2 marker sits in that subquery and the 3=3 marker in the join condition, so the
        /// Replace calls below can extend each one independently.
        /// </summary>
        public DataSet GetScheduledApptsByDateAndPatientId(DateTime dtDate, int? nServiceFacilityId, bool bIncludeApptsCancelled, bool bIncludeApptsCheckedout, int nPatientId)
        {
            // The status CASE is evaluated top to bottom and the first match wins. For example, an
            // appointment with Cancelled = 1, NoShow = 1 and the cancel reason "rescheduled"
            // yields 'CancelledNoShow', because that branch comes before the rescheduled test. The
            // 'Confirmed' branch counts only Confirmed values after the year 2000 as a real
            // confirmation.
            string strSql =
                        @"
                        SELECT
                          Pat.PatientId AS PatientId,
                          Pat.FirstName AS PatientFirstName,
                          Pat.LastName AS PatientLastName,
                          CONCAT(Pat.FirstName, ' ', Pat.LastName) AS PatientFullName,
                          Pat.dob AS PatientDob,
                          TIMESTAMPDIFF(YEAR, Pat.dob, CURDATE()) AS PatientAge,
                          IFNULL(Pp.StorageId, 0) AS PatientPhotoStorageId,
                          IF(Ppi.Sex = '', 'F', Ppi.Sex) AS PatientSex,
                          Ppi.Transgender AS PatientTransgender,
                          IFNULL(Ppa.Cell, '') AS PatientCellPhone,
                          IFNULL(Ppa.HomePhone, '') AS PatientHomePhone,
                          IFNULL(Ppi.Email, '') AS PatientEmail,
                          IFNULL(PatRefSource.Label, '') AS PatientReferralSource,
                          IFNULL(FirstPatAppt.ApptId, 0) AS PatApptId,
                          IFNULL(FirstPatAppt.ApptDate, '') AS PatApptDate,
                          IFNULL(FirstPatAppt.EventTypeId, 0) AS PatApptEventTypeId,
                          IFNULL(PatApptEventType.Name, '') AS PatApptEventTypeName,
                          IFNULL(PatApptEventType.AppointmentCategoryId, 0) AS PatApptCategoryId, 
                          IFNULL(PatApptCategories.Name, '') AS PatApptCategory,
                          IFNULL(FirstPatAppt.ServiceFacilityId, 0) AS PatApptServiceFacilityId,
                          IFNULL(PatApptServFac.LocationCode, '') AS PatApptServiceFacilityLocationCode,
                          IFNULL(PatApptServFac.Name, '') AS PatApptServiceFacilityName,
                          IFNULL(FirstPatAppt.Provider, '') AS PatApptProvider,
                          IFNULL(FirstPatAppt.PatientTreatmentPlanId, 0) AS PatApptPatientTreatmentPlanId,
                          CASE
                            WHEN FirstPatAppt.DeletedUserID > 0 THEN 'Deleted'
                            WHEN FirstPatAppt.Cancelled = 1 AND FirstPatAppt.NoShow = 1 THEN 'CancelledNoShow'
                            WHEN FirstPatAppt.Cancelled = 1 AND LOWER(IFNULL(PatApptCancelReason.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
                            WHEN FirstPatAppt.Cancelled = 1 THEN 'Cancelled'
                            WHEN FirstPatAppt.CheckedOut = 1 THEN 'CheckedOut'
                            WHEN FirstPatAppt.CheckedIn = 1 THEN 'CheckedIn'
                            WHEN YEAR(FirstPatAppt.Confirmed) > 2000 THEN 'Confirmed'
                            ELSE ''
                          END AS PatApptStatus,
                          (SELECT COUNT(ApptId) FROM PatientAppointments WHERE 2=2 AND PatientId = Pat.PatientId AND ApptDate BETWEEN ?DateStart AND ?DateEnd AND DeletedUserId = 0 AND ServiceFacilityId = ?ServiceFacilityId) AS PatientAppointmentsCount
                        FROM Patients AS Pat
                        INNER JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pat.PatientId)
                        LEFT JOIN PatientAppointments AS FirstPatAppt ON(Pat.PatientId = FirstPatAppt.PatientId AND FirstPatAppt.ServiceFacilityId = ?ServiceFacilityId 
                            AND FirstPatAppt.ApptDate BETWEEN ?DateStart AND ?DateEnd
                            AND FirstPatAppt.DeletedUserId = 0
                            AND 3=3) 
                        LEFT JOIN PatientPresentAddress AS Ppa ON(Ppa.PatientId = Pat.PatientId)
                        LEFT JOIN PatientPhotos AS Pp ON(Pp.PatientId = Pat.PatientId)
                        LEFT JOIN RefSource AS PatRefSource ON(PatRefSource.RefSourceId = Ppi.RefSourceID)
                        LEFT JOIN EventType AS PatApptEventType ON(PatApptEventType.EventTypeId = FirstPatAppt.EventTypeId)
                        LEFT JOIN AppointmentCategories AS PatApptCategories ON(PatApptEventType.AppointmentCategoryId = PatApptCategories.Id)
                        LEFT JOIN ServiceFacilities AS PatApptServFac ON(PatApptServFac.ServiceFacilityId = FirstPatAppt.ServiceFacilityId)
                        LEFT JOIN ReasonApptCancel AS PatApptCancelReason ON(PatApptCancelReason.ReasonApptCancelId = FirstPatAppt.ReasonApptCancelId)
                        WHERE 1=1 
                          AND Pat.DeletedUserId = 0
                          AND Pat.PatientId = ?PatientId
                        GROUP BY Pat.PatientId
                        ORDER BY FirstPatAppt.ApptDate";
            // The cancelled filter is added to the join condition, not to the outer WHERE, so
            // excluding cancelled appointments blanks the appointment columns but keeps the
            // patient row. The same filter goes into the count subquery so the count agrees with
            // the joined appointment.
            if (!bIncludeApptsCancelled)
            {
                strSql = strSql.Replace("AND 3=3", "AND 3=3 AND FirstPatAppt.Cancelled = 0");
                strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND Cancelled = 0");
            }

            // Each Replace keeps its marker at the front of the inserted text, so this runs
            // correctly after the cancelled filter. With both flags false, the join ends in "AND
            // 3=3 AND FirstPatAppt.CheckedOut = 0 AND FirstPatAppt.Cancelled = 0".
            if (!bIncludeApptsCheckedout)
            {
                strSql = strSql.Replace("AND 3=3", "AND 3=3 AND FirstPatAppt.CheckedOut = 0");
                strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND CheckedOut = 0");
            }

            // The window covers the whole calendar day of dtDate whatever its time part. A value
            // at 14:30 gives DateStart at 00:00:00 and DateEnd at 23:59:59 of that day, and
            // BETWEEN includes both ends.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>
            {
                { "?DateStart", dtDate.Date },
                { "?DateEnd", dtDate.Date.AddDays(1).AddSeconds(-1) },
                { "?PatientId", nPatientId }
            };

            // With no facility, both facility conditions are cut out of the SQL text so that no
            // ?ServiceFacilityId placeholder is left without a value. The two search strings
            // differ in their table prefix, so each Replace matches only its own occurrence.
            if (nServiceFacilityId != null)
            {
                dictParameters.Add("?ServiceFacilityId", nServiceFacilityId);
            }
            else
            {
                strSql = strSql.Replace("AND ServiceFacilityId = ?ServiceFacilityId", "");
                strSql = strSql.Replace("AND FirstPatAppt.ServiceFacilityId = ?ServiceFacilityId", "");
            }

            return Client.GetDataSet(strSql, dictParameters);
        }

        /// <summary>
        /// Returns one row per non-deleted appointment of the patient on dtDate's calendar day,
        /// ordered by time. Unlike the method above, there is no patient row when no appointment
        /// matches. Inner joins to Patients also drop appointments whose patient is deleted.
        /// </summary>
        public DataSet GetByPatient(DateTime dtDate, int nPatientId, bool bIncludeApptsCancelled, bool bIncludeApptsCheckedOut)
        {
            string strSql =
                        @"
                        SELECT
                          Pat.PatientId AS PatientId,
                          PatAppt.ApptId AS PatApptId,
                          PatAppt.ApptDate AS PatApptDate,
                          PatAppt.EventTypeId AS PatApptEventTypeId,
                          IFNULL(PatApptEventType.Name, '') AS PatApptEventTypeName,
                          PatApptEventType.AppointmentCategoryId AS PatApptCategoryId, 
                          IFNULL(PatApptCategories.Name, '') AS PatApptCategory,
                          PatAppt.ServiceFacilityId AS PatApptServiceFacilityId,
                          IFNULL(PatApptServFac.LocationCode, '') AS PatApptServiceFacilityLocationCode,
                          IFNULL(PatApptServFac.Name, '') AS PatApptServiceFacilityName,
                          PatAppt.Provider AS PatApptProvider,
                          PatAppt.PatientTreatmentPlanId AS PatApptPatientTreatmentPlanId,
                          CASE
                            WHEN PatAppt.DeletedUserID > 0 THEN 'Deleted'
                            WHEN PatAppt.Cancelled = 1 AND PatAppt.NoShow = 1 THEN 'CancelledNoShow'
                            WHEN PatAppt.Cancelled = 1 AND LOWER(IFNULL(PatApptCancelReason.Label, '')) = 'rescheduled' THEN 'CancelledRescheduled'
                            WHEN PatAppt.Cancelled = 1 THEN 'Cancelled'
                            WHEN PatAppt.CheckedOut = 1 THEN 'CheckedOut'
                            WHEN PatAppt.CheckedIn = 1 THEN 'CheckedIn'
                            WHEN YEAR(PatAppt.Confirmed) > 2000 THEN 'Confirmed'
                            ELSE ''
                          END AS PatApptStatus
                        FROM PatientAppointments AS PatAppt
                        INNER JOIN Patients AS Pat ON(Pat.PatientId = PatAppt.PatientId)
                        LEFT JOIN EventType AS PatApptEventType ON(PatApptEventType.EventTypeId = PatAppt.EventTypeId)
                        LEFT JOIN AppointmentCategories AS PatApptCategories ON(PatApptEventType.AppointmentCategoryId = PatApptCategories.Id)
                        LEFT JOIN ServiceFacilities AS PatApptServFac ON(PatApptServFac.ServiceFacilityId = PatAppt.ServiceFacilityId)
                        LEFT JOIN ReasonApptCancel AS PatApptCancelReason ON(PatApptCancelReason.ReasonApptCancelId = PatAppt.ReasonApptCancelId)
                        WHERE 1=1 AND PatAppt.ApptDate BETWEEN ?DateStart AND ?DateEnd
                          AND PatAppt.DeletedUserId = 0
                          AND Pat.DeletedUserId = 0
                          AND PatAppt.PatientId = ?PatientId
                        ORDER BY PatAppt.ApptDate";

            // Here the flags extend the WHERE 1=1 marker of the single outer query, so the filters
            // remove appointment rows outright.
            if (!bIncludeApptsCancelled)
            {
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatAppt.Cancelled = 0");
                strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND Cancelled = 0");
            }

            if (!bIncludeApptsCheckedOut)
            {
                strSql = strSql.Replace("WHERE 1=1", "WHERE 1=1 AND PatAppt.CheckedOut = 0");
                strSql = strSql.Replace("WHERE 2=2", "WHERE 2=2 AND CheckedOut = 0");
            }

            // The day window is built the same way as in GetScheduledApptsByDateAndPatientId:
            // midnight through 23:59:59 of dtDate's date.
            Dictionary<string, object> dictParameters = new Dictionary<string, object>
            {
                { "?DateStart", dtDate.Date },
                { "?DateEnd", dtDate.Date.AddDays(1).AddSeconds(-1) },
                { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strSql, dictParameters);
        }

        /// <summary>
        /// Gathers everything needed to show a schedule range in one DataSet. PatientAppointments
        /// always comes from GetResourceByDates, OfficeAppointments and OnlineAppointments are
        /// added only when their flags are set, and the DataSetCaching rows for the two named
        /// schedule sets are always included. The online lookup gets dtEnd with its time part
        /// removed.
        /// </summary>
        public DataSet GetAppointmentsByDates(DateTime dtStart, DateTime dtEnd, bool bShowKeepApptCancel, bool bShowKeepApptDeleted, bool bShowOfficeAppts, bool bShowOnlineAppts)
        {
            DataSet dataSet = new DataSet();

            dataSet.AddDataTables(GetResourceByDates(dtStart, dtEnd, bShowKeepApptCancel, bShowKeepApptDeleted), "PatientAppointments");
            if (bShowOfficeAppts)
            {
                dataSet.AddDataTables(Client.OfficeAppointments.GetByRange(dtStart, dtEnd), "OfficeAppointments");
            }
            if (bShowOnlineAppts)
            {
                dataSet.AddDataTables(Client.OnlineAppointments.GetByRange(dtStart, dtEnd.Date, null, null), "OnlineAppointments");
            }

            dataSet.AddDataTables(Client.DataSetCaching.GetByDataSetNames(new List<string>() { "Schedule", "ScheduleApptResources" }), "DataSetCaching");

            // Cherry ids are looked up once for the distinct patient ids in the appointment table,
            // so a patient with three appointments adds one id to the list. The null check covers
            // a set in which the PatientAppointments table is absent.
            var dtPatientsAppointment = dataSet.Tables["PatientAppointments"];
            if (dtPatientsAppointment != null)
            {
                var lstPatIds = dtPatientsAppointment.AsEnumerable().Select(x => Convert.ToInt32(x["patientId"])).Distinct().ToList();
                dataSet.AddDataTables(Client.Cherry.GetCherryIdsForPatientIds(lstPatIds), "CherryPatients");
            }

            return dataSet;
        }

        /// <summary>
        /// Returns non-cancelled, non-deleted appointments of non-deleted patients in the date
        /// range, one row per appointment. ApptResourceIds is a comma list of that appointment's
        /// resource ids in ascending order, and is NULL when the appointment has no resources.
        /// Office and online appointments for the same range and resources are added as separate
        /// tables.
        /// </summary>
        public DataSet GetByDatesAndResourceIds(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResourceIds)
        {
            String stResourceIds = "";
            String strSql = @"SELECT PatientAppointments.ApptId, PatientAppointments.ApptDate, PatientAppointments.ApptDuration,
                                GROUP_CONCAT(ApptResources.ApptResourceId ORDER BY ApptResources.ApptResourceId SEPARATOR ',') AS ApptResourceIds,
                                PatientAppointments.ServiceFacilityId
                            FROM Patients
                                INNER JOIN PatientAppointments ON (Patients.PatientId = PatientAppointments.PatientId)
                                LEFT JOIN PatientApptResources ON (PatientAppointments.ApptId = PatientApptResources.PatientApptId)
                                LEFT JOIN ApptResources ON (PatientApptResources.ApptResourceId = ApptResources.ApptResourceid)
                            WHERE Patients.DeletedUserId = 0
                                AND PatientAppointments.DeletedUserId = 0 
                                AND PatientAppointments.Cancelled = 0 
                                AND PatientAppointments.ApptDate > ?startdate
                                AND PatientAppointments.ApptDate < ?enddate
                            GROUP BY PatientAppointments.ApptId";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();

            // A non-empty resource list turns the only WHERE into "WHERE (ApptId IN subquery)
            // AND", so the remaining conditions follow unchanged. For ids 4 and 7 the subquery
            // reads "ApptResourceId IN (?ResourceId0,?ResourceId1)". stResourceIds becomes "4,7",
            // which is passed as plain text to the office and online lookups; it stays empty when
            // no ids are given.
            if (lstResourceIds != null && lstResourceIds.Count > 0)
            {
                stResourceIds = string.Join(",", lstResourceIds.ToArray().Select(o => o.ToString()).ToArray());
                string strWhere = string.Format("WHERE (PatientAppointments.ApptId IN (SELECT ApptId FROM PatientApptResources WHERE ApptResourceId IN ({0}))) AND", AddInListParameters(iDictSqlParameters, "?ResourceId", lstResourceIds.ToArray()));
                strSql = strSql.Replace("WHERE", strWhere);
            }

            // The end bound is moved one day later and compared with a strict less-than. With a
            // midnight end date this includes appointments at any time on that end day.
            iDictSqlParameters["?startDate"] = dtStartDate;
            iDictSqlParameters["?endDate"] = dtEndDate.AddDays(1);

            DataSet ds = new DataSet();

            ds.AddDataTables(Client.GetDataSet(strSql, iDictSqlParameters), "PatientAppointments");
            ds.AddDataTables(Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, stResourceIds, null), "OfficeAppointments");
            ds.AddDataTables(Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, stResourceIds, null), "OnlineAppointments");

            return ds;
        }

        /// <summary>
        /// Lists all of the patient's non-deleted appointments, cancelled ones included, oldest
        /// first. The treatment plan id comes only from procedure-of-interest rows with
        /// ProcedureCategoryId 0, and is 0 when there is no such row.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId)
        {
            String strSql = @"SELECT PatientAppointments.apptid, 
                                PatientAppointments.apptdate, 
                                PatientAppointments.apptduration, 
                                PatientAppointments.provider, 
                                PatientAppointments.reason,
                                IFNULL(patientappointmentprocedureofinterests.PatientTreatmentPlanId, 0) AS PatientTreatmentPlanId
                        FROM PatientAppointments 
	                        LEFT JOIN  patientappointmentprocedureofinterests ON patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.apptid AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0
                        WHERE PatientAppointments.DeletedUserID = 0 
                        AND PatientAppointments.patientid = ?PatientId ORDER BY PatientAppointments.ApptDate";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();
            iDictSqlParameters["?PatientId"] = nPatientId;

            return Client.GetDataSet(strSql, iDictSqlParameters);
        }

        /// <summary>
        /// Lists the patient's upcoming live appointments, meaning not cancelled, not no-show and
        /// not deleted, to show before the patient is deleted. The column aliases are display
        /// headers. ApptDate is returned twice so that one copy can be shown as a date and the
        /// other as a time.
        /// </summary>
        public DataTable GetForDeletePatientWarning(int nPatientId, DateTime dtStartDate)
        {
            // The comparison uses DATE() on both sides, so an appointment at any hour on
            // dtStartDate's day counts, including one earlier that day than dtStartDate's time.
            String strSql = @"SELECT PtAppts.ApptDate AS 'Appointment Date', PtAppts.ApptDate AS 'Appointment Time', PtAppts.Facility AS 'Facility', PtAppts.Provider AS 'Provider', PtAppts.Reason AS 'Reason' FROM PatientAppointments AS PtAppts WHERE PtAppts.PatientId = ?PatientId AND DATE(PtAppts.ApptDate) >= DATE(?Date) AND PtAppts.Cancelled = 0 AND PtAppts.NoShow = 0 AND PtAppts.DeletedUserID = 0";

            var dictParameters = new Dictionary<string, object>();
            dictParameters["?PatientId"] = nPatientId;
            dictParameters["?Date"] = dtStartDate.Date;

            return Client.GetDataTable(strSql, dictParameters);
        }

        /// <summary>
        /// Picks the patient's latest appointment by ApptDate through ORDER BY DESC with LIMIT 1.
        /// The query has no deleted or cancelled filter, so the row may have any status.
        /// </summary>
        public DataRow GetInfoByPatientId(int nPatientId)
        {
            String strSql = "SELECT ApptDate, provider, reason  FROM patientappointments WHERE Patientid =?patientid  ORDER BY apptdate DESC LIMIT 1";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();
            iDictSqlParameters["?PatientId"] = nPatientId;

            return Client.GetDataRow(strSql, iDictSqlParameters);
        }

        /// <summary>
        /// Returns non-deleted, non-cancelled appointments strictly after dtApptDate, earliest
        /// first. An appointment at exactly dtApptDate is not included.
        /// </summary>
        public DataSet GetFutureByPatientId(int nPatientId, DateTime dtApptDate)
        {
            string strSql = @"SELECT ApptId, ApptDate, Provider, Facility, Reason FROM PatientAppointments WHERE PatientAppointments.DeletedUserID = 0 AND Cancelled = 0 AND PatientId = ?PatientId AND ApptDate > ?Date ORDER BY ApptDate";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();
            iDictSqlParameters["?PatientId"] = nPatientId;
            iDictSqlParameters["?Date"] = dtApptDate;

            return Client.GetDataSet(strSql, iDictSqlParameters);
        }

        /// <summary>
        /// Searches appointments with a MyAppointmentNowId above 0, with optional filters on create
        /// date, appointment date, provider and facility. Each filter is put in by replacing
        /// "WHERE" with "WHERE &lt;condition&gt; AND". The inserted text holds the only WHERE, so
        /// each later Replace again hits exactly one spot and ends up placed ahead of the earlier
        /// filters. The fixed MyAppointmentNowId condition always stays last and closes the AND
        /// chain.
        /// </summary>
        public DataSet GetFromMyAppointmentNow(bool bAnyCreateDate, DateTime dtCreateDateStart, DateTime dtCreateDateEnd, bool bAnyApptDate, DateTime dtApptDateStart, DateTime dtApptDateEnd, string strProviders, string strFacilities)
        {
            String strSql = @"SELECT PatientAppointments.ApptId, PatientAppointments.PatientId, PatientAppointments.ApptDate, PatientAppointments.Provider, 
                                PatientAppointments.Reason, PatientAppointments.Cancelled, PatientAppointments.CreateDate, PatientAppointments.Comments, 
                                PatientAppointments.Facility, PatientAppointments.Eventtypeid, PatientAppointments.DeletedUserID, PatientAppointments.NoShow,
                                CONCAT(Patients.LastName, ', ', Patients.FirstName) AS PatientName,
                                PatientPersonalInfo.PatientNumber,
                                Patients.DOB,
                                IFNULL(EventType.Code, '') AS EventTypeCode, IFNULL(EventType.Name, '') AS EventTypeName,
                                IFNULL(EventType.Surgery, 0) AS Surgery, PatientAppointments.PatientId as Tag1,
                                IFNULL(PatientConsent.`email`, 0) AS EmailConsent
                            FROM PatientAppointments 
                                LEFT JOIN Patients ON Patients.PatientId = PatientAppointments.PatientId 
                                LEFT JOIN PatientPersonalInfo ON Patients.PatientId = PatientPersonalInfo.PatientId 
                                LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId  
                                LEFT JOIN PatientConsent ON Patients.PatientId = PatientConsent.PatientId
                            WHERE MyAppointmentNowId > 0
                            ORDER BY CreateDate";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();

            // The date filters are switched on by a false "any" flag. Their end bounds get one day
            // added below and use a strict less-than, so a midnight end date includes the whole
            // end day.
            if (!bAnyCreateDate)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.CreateDate >= ?dtCreateDateStart AND PatientAppointments.CreateDate < ?dtCreateDateEnd AND");
            }

            if (!bAnyApptDate)
            {
                strSql = strSql.Replace("WHERE", "WHERE PatientAppointments.ApptDate >= ?dtApptDateStart AND PatientAppointments.ApptDate < ?dtApptDateEnd AND");
            }

            // The provider string is split on a single quote, optional spaces, a comma, optional
            // spaces and another single quote. For example, X','Y becomes X and Y, bound as
            // ?Provider0 and ?Provider1. Regex.Split always returns at least one element, so the
            // IN list is never empty.
            if (strProviders != null && strProviders.Length > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE Provider IN (" + AddInListParameters(iDictSqlParameters, "?Provider", Regex.Split(strProviders, @"'\s*,\s*'")) + ") AND");
            }

            if (strFacilities != null && strFacilities.Length > 0)
            {
                strSql = strSql.Replace("WHERE", "WHERE Facility IN (" + AddInListParameters(iDictSqlParameters, "?Facility", Regex.Split(strFacilities, @"'\s*,\s*'")) + ") AND");
            }

            // All four date parameters are always supplied. Any that the SQL no longer references
            // because of an "any" flag are simply unused.
            iDictSqlParameters["?dtCreateDateStart"] = dtCreateDateStart;
            iDictSqlParameters["?dtCreateDateEnd"] = dtCreateDateEnd.AddDays(1);
            iDictSqlParameters["?dtApptDateStart"] = dtApptDateStart;
            iDictSqlParameters["?dtApptDateEnd"] = dtApptDateEnd.AddDays(1);

            return Client.GetDataSet(strSql, iDictSqlParameters);
        }

        /// <summary>
        /// Builds the phone call list for appointments whose calendar day falls between the two
        /// dates, both days included. Rows are limited to non-cancelled appointments that are not
        /// deleted and whose patient is not deleted. PhoneNumber follows PreferredContactMethod: 0
        /// gives the cell phone, 1 the employer phone and 2 the home phone. Any other value, or a
        /// missing consent row, yields an empty string.
        /// </summary>
        public DataSet GetForPhoneTree(DateTime dtStartDate, DateTime dtEndDate)
        {
            string strSql = @"SELECT
                                CONCAT(Patients.FirstName,' ', Patients.LastName) AS PatientName,
                                IFNULL(CASE PatientConsent.PreferredContactMethod
                                    WHEN 0 THEN PatientPresentAddress.Cell
                                    WHEN 1 THEN PatientEmployerAddress.Phone
                                    WHEN 2 THEN PatientPresentAddress.HomePhone
                                END, '') AS PhoneNumber,
                                PatientAppointments.ApptDate,
                                PatientAppointments.Provider,
                                PatientAppointments.Facility,
                                IFNULL(EventType.Code, '') AS Code
                            FROM PatientAppointments
                                INNER JOIN Patients ON (PatientAppointments.PatientID = Patients.PatientID)
                                LEFT JOIN PatientPersonalInfo ON (Patients.PatientID = PatientPersonalInfo.PatientID)
                                LEFT JOIN PatientConsent ON (Patients.PatientID = PatientConsent.PatientID)
                                LEFT JOIN PatientPresentAddress ON (Patients.PatientID = PatientPresentAddress.PatientID)
                                LEFT JOIN PatientEmployerAddress ON (Patients.PatientID = PatientEmployerAddress.PatientID)
                                LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            WHERE Patients.DeletedUserID = 0
                                AND NOT PatientAppointments.Cancelled
                                AND NOT PatientAppointments.DeletedUserId
                                AND DATE(PatientAppointments.ApptDate) BETWEEN ?date1 AND ?date2";

            var dictParameters = new Dictionary<string, object>();
            dictParameters["?date1"] = dtStartDate;
            dictParameters["?date2"] = dtEndDate;

            return Client.GetDataSet(strSql, dictParameters);
        }

        /// <summary>
        /// Returns the patient's non-deleted, non-cancelled appointments on dtAppt's calendar day,
        /// with TeleHealth defaulting to 0. The window runs from midnight up to, but not including,
        /// the next midnight.
        /// </summary>
        public DataTable GetByPatientIdAndApptDate(int nPatientId, DateTime dtAppt)
        {
            DataTable dtbl = new DataTable();
            String strSql = @"SELECT PatientAppointments.*,
                                 IFNULL(EventType.TeleHealth, 0) AS TeleHealth 
                          FROM PatientAppointments 
                          LEFT JOIN EventType ON EventType.EventTypeId = PatientAppointments.EventTypeId
                          WHERE PatientAppointments.DeletedUserID = 0 AND PatientAppointments.Cancelled = 0 AND PatientId=?patientid AND ApptDate>=?datestart AND ApptDate<?dateend ORDER BY ApptDate";

            Dictionary<string, object> iDictSqlParameters = new Dictionary<string, object>();
            iDictSqlParameters["?patientid"] = nPatientId;
            iDictSqlParameters["?datestart"] = dtAppt.Date;
            iDictSqlParameters["?dateend"] = dtAppt.Date.AddDays(1);

            DataSet ds = Client.GetDataSet(strSql, iDictSqlParameters);

            // If no DataSet or no table comes back, the empty DataTable created above is returned,
            // so callers get an empty table instead of null.
            if (ds != null && ds.Tables.Count > 0)
            {
                dtbl = ds.Tables[0];
            }

            return dtbl;
        }

        /// <summary>
        /// Finds appointments that have an email or text reminder date set but no matching record
        /// in EventTypeRemindersSent. A reminder date counts as set only after the year 2000.
        /// SentType 1 is paired with the email date and SentType 0 with the text date, so each
        /// channel is checked on its own. The inner join keeps only appointments whose EventTypeId
        /// exists in EventType. The query takes no parameters, so the parameterless GetDataSet
        /// overload is used.
        /// </summary>
        public DataSet GetByRemindersSentWithReminderService()
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT ");
            sqlBuilder.Append("PatAppt.ApptId, PatAppt.EventTypeId, PatAppt.EmailReminderDate, PatAppt.TextReminderDate ");
            sqlBuilder.Append("FROM PatientAppointments AS PatAppt ");
            sqlBuilder.Append("INNER JOIN EventType ON PatAppt.EventTypeId = EventType.EventTypeId ");
            sqlBuilder.Append("WHERE ");
            sqlBuilder.Append("( ");
            sqlBuilder.Append("DATE(EmailReminderDate) > DATE('2000-01-01') AND ");
            sqlBuilder.Append("ApptId NOT IN (SELECT PatientAppointmentId FROM EventTypeRemindersSent WHERE SentType = 1) ");
            sqlBuilder.Append(") ");
            sqlBuilder.Append("OR ");
            sqlBuilder.Append("( ");
            sqlBuilder.Append("DATE(TextReminderDate) > DATE('2000-01-01') AND ");
            sqlBuilder.Append("ApptId NOT IN (SELECT PatientAppointmentId FROM EventTypeRemindersSent WHERE SentType = 0) ");
            sqlBuilder.Append(") ");

            return Client.GetDataSet(sqlBuilder.ToString());
        }

        /// <summary>
        /// Adds one numbered parameter per value and returns their names joined by commas for use
        /// inside an IN (...) list. With prefix ?Provider and values X and Y it stores ?Provider0
        /// and ?Provider1 and returns "?Provider0,?Provider1". Names are numbered from 0 on each
        /// call, and an existing key with the same name is overwritten. An empty sequence returns
        /// an empty string.
        /// </summary>
        private static string AddInListParameters(Dictionary<string, object> dictParameters, string strPrefix, IEnumerable<object> values)
        {
            List<string> lstNames = new List<string>();
            foreach (object value in values)
            {
                string strName = strPrefix + lstNames.Count;
                dictParameters[strName] = value;
                lstNames.Add(strName);
            }
            return string.Join(",", lstNames);
        }
    }
}
