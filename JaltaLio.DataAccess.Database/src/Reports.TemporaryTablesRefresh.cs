/*
 * Rebuilds reporting cache tables in MySQL from views and appointment queries, so that reports can
 * read indexed snapshots instead of recomputing them. Most methods drop the table, recreate it
 * with CREATE TABLE ... SELECT and then add indexes, because a table made that way has no indexes
 * of its own; the management methods instead truncate an existing table and reload it. Every
 * statement goes through the shared Client with the shared nCommandTimeout. The date-bound methods
 * strip the time from their arguments and compare whole days. RefreshInsuranceActivityDetailBills
 * reads tInsuranceActivityDetail, so it reflects whatever RefreshInsuranceActivityDetail last
 * loaded.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports, IDataAccessObject
    {
        #region Refresh

        /// <summary>
        /// Replaces tmp_PatientChargeDetailDescriptions with a fresh copy of
        /// vPatientChargeDetailDescriptions. The three statements go in one call and run in order:
        /// dropping first lets repeated calls start from scratch, and the final ALTER adds the
        /// patientchargedetailid index that the copied table lacks.
        /// </summary>
        public void RefreshPatientChargeDetailDescriptions()
        {
            string sSQL = @"
                    DROP TABLE IF EXISTS tmp_PatientChargeDetailDescriptions;
                    CREATE TABLE tmp_PatientChargeDetailDescriptions SELECT * FROM vPatientChargeDetailDescriptions;
                    ALTER TABLE tmp_PatientChargeDetailDescriptions 
                        ADD INDEX Index_patientchargedetailid(patientchargedetailid);";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Same drop, copy and index pattern for the charge categories view, here with two indexes
        /// added in one ALTER so the table is rebuilt only once.
        /// </summary>
        public void RefreshPatientChargeDetailCategories()
        {
            string sSQL = @"
                    DROP TABLE IF EXISTS tmp_PatientChargeDetailCategories;
                    CREATE TABLE tmp_PatientChargeDetailCategories SELECT * FROM vPatientChargeDetailCategories;
                    ALTER TABLE tmp_PatientChargeDetailCategories 
                        ADD INDEX Index_PatientChargeDetailId(PatientChargeDetailId),
                        ADD INDEX Index_ChargeTypeId(ChargeTypeId)";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Snapshots vInsuranceActivityDetailAll into tmp_InsuranceActivityDetailAll, indexed on
        /// PatientChargeDetailId.
        /// </summary>
        public void RefreshInsuranceActivityDetailAll()
        {
            string sSQL = @"
                    DROP TABLE IF EXISTS tmp_InsuranceActivityDetailAll;
                    CREATE TABLE tmp_InsuranceActivityDetailAll
                    SELECT * FROM vInsuranceActivityDetailAll;
                    ALTER TABLE tmp_InsuranceActivityDetailAll ADD INDEX Index_PatientChargeDetailId(PatientChargeDetailId);";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Snapshots the people-and-locations view, indexed on PatientChargeDetailId like the other
        /// charge-detail tables.
        /// </summary>
        public void RefreshPatientChargeDetailPeopleAndLocations()
        {
            string sSQL = @"
                    DROP TABLE IF EXISTS tmp_PatientChargeDetailPeopleAndLocations;
                    CREATE TABLE tmp_PatientChargeDetailPeopleAndLocations
                    SELECT * FROM vPatientChargeDetailPeopleAndLocations;
                    ALTER TABLE tmp_PatientChargeDetailPeopleAndLocations ADD INDEX Index_PatientChargeDetailId(PatientChargeDetailId);";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Runs drop, create and alter as three separate calls rather than one batch. The ALTER
        /// adds a primary key on PatientChargeDetailId, so the view must yield exactly one non-null
        /// row per id; with duplicates that statement fails and the table is left populated but
        /// with none of the three indexes.
        /// </summary>
        public void RefreshPatientChargeDetailProcedureAndFacility()
        {
            string sSQL = "";

            //
            // Create a temporary table for proc and service facility data
            //
            sSQL = "DROP TABLE IF EXISTS tmp_PatientChargeDetailProcedureAndFacility";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            sSQL = "CREATE TABLE tmp_PatientChargeDetailProcedureAndFacility SELECT * FROM vPatientChargeDetailProcedureAndFacility";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            sSQL = @"
                ALTER TABLE tmp_PatientChargeDetailProcedureAndFacility
                    ADD PRIMARY KEY (PatientChargeDetailId),
                    ADD INDEX Index_ProviderId(ProviderId),
                    ADD INDEX Index_ServiceFacilityId(ServiceFacilityId)";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Snapshots vPatientBillInsuranceDiags2, indexed on PatientChargeDetailId.
        /// </summary>
        public void RefreshPatientBillInsuranceDiags2()
        {
            string sSQL = @"
                DROP TABLE IF EXISTS tmp_PatientBillInsuranceDiags2;
                CREATE TABLE tmp_PatientBillInsuranceDiags2 SELECT * FROM vPatientBillInsuranceDiags2;
                ALTER TABLE tmp_PatientBillInsuranceDiags2 ADD INDEX Index_PatientChargeDetailId(PatientChargeDetailId);";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Snapshots vdiagnosispatientbills, indexed on patientbillid rather than on a
        /// charge-detail id.
        /// </summary>
        public void RefreshDiagnosisPatientbills()
        {
            string sSQL = @"
                DROP TABLE IF EXISTS tmp_diagnosispatientbills;
                CREATE TABLE tmp_diagnosispatientbills SELECT * FROM vdiagnosispatientbills;
                ALTER TABLE tmp_diagnosispatientbills ADD INDEX Index_patientbillid(patientbillid);";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }


        /// <summary>
        /// Keeps a per-user copy of the referral source view in treferralsourcedata, with rows
        /// tagged by the logged-in user's id so several users' copies can sit in the same table.
        /// </summary>
        public void RefreshResourceDataCache()
        {
            string sSQL = "";

            // Create a parameter placeholder for the loggedUserId
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic>
            {
                { "?userid", Client.LoggedUserId }
            };

            //
            // CLEAR OUT ANY OLD DATA FROM PRIOR CONVERSION RUNS
            //
            sSQL = "DELETE FROM treferralsourcedata WHERE userid = ?userid";
            // Only the current user's rows are deleted; running this before the insert stops a
            // repeated call from doubling that user's rows.
            Client.Execute(sSQL, dctParamBindings, commandTimeout: nCommandTimeout);


            //
            // PUT NEW DATA FROM REFERRALS (direct doctor assigned, referral source, and referral sources from wizard) INTO REFERRAL SOURCE DATA CACHE FOR LATER LOOKUPS
            //
            sSQL = @"INSERT INTO treferralsourcedata(userid,patienttreatmentplanid, refsourceid, refobjectid, refsourcedetail) SELECT ?userid, patienttreatmentplanid, refsourceid, refobjectid, refsourcedetail FROM vReferralSourceData";
            // The same ?userid binding is reused, so every copied row is stamped with the id whose
            // rows were just cleared.
            Client.Execute(sSQL, dctParamBindings, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Builds tmp_consults: one row per pairing of a live treatment plan with a consult
        /// appointment whose day falls in the range, numbered per plan. Unlike the surgeries table,
        /// every row is kept, so num shows each appointment's position within its plan.
        /// </summary>
        public void RefreshConversionTemporaryTableConsults(bool bExcludeCancelledAppointments, DateTime dtStart, DateTime dtEnd)
        {
            // The inner query sorts by plan, then appointment CreateDate, then ApptId. The outer
            // SELECT walks those rows: @num becomes @num + 1 while @id still equals the row's
            // plan, else it resets to 1, and only then is @id set to the current plan. The joined
            // vars subquery zeroes both variables first. Example: plan 5 with appointments 11 and
            // 12 created in that order gives num 1 and 2; plan 6 next restarts at 1.
            string sSQL =
                @"
                DROP TABLE IF EXISTS tmp_consults;
                CREATE TABLE tmp_consults
                SELECT *
                FROM
                (
                    SELECT
                        PatientTreatmentPlanId,
                        ApptId,
                        @num := IF(@id = PatientTreatmentPlanId, @num + 1,1) AS num,
                        @id := PatientTreatmentPlanId AS id

                    FROM
                    (
                        SELECT
                            PatientTreatmentPlans.PatientTreatmentPlanId,
                            PatientAppointments.ApptId

                        FROM PatientTreatmentPlans
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientTreatmentPlans.PatientTreatmentPlanId = patientappointmentprocedureofinterests.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.ApptId)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            JOIN (SELECT @num := 0, @id := 0) vars
                        WHERE PatientTreatmentPlans.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND PatientAppointments.Cancelled = 0
                            AND EventType.Consult = 1
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?Start AND ?End
                        ORDER BY PatientTreatmentPlans.PatientTreatmentPlanId, PatientAppointments.CreateDate, PatientAppointments.ApptId

                    ) AS tmp_consults
                ) AS tmp_consults;
                ALTER TABLE tmp_consults ADD INDEX Index_PatientTreatmentPlanId (PatientTreatmentPlanId), ADD INDEX Index_ApptId (ApptId);
                ";

            // Removing the exact text of the Cancelled condition lets cancelled appointments in;
            // the search string must match the SQL above character for character or the filter
            // silently stays.
            if (!bExcludeCancelledAppointments)
            {
                sSQL = sSQL.Replace("AND PatientAppointments.Cancelled = 0", "");
            }

            // Date strips the time, and the SQL compares DATE(apptdate) with BETWEEN, so both end
            // days are included whole; a start and end on the same day select that one day.
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic>
            {
                { "?Start", dtStart.Date },
                { "?End", dtEnd.Date }
            };

            Client.Execute(sSQL, parameters: dctParamBindings, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Same numbering as the consults method, but for appointments whose event type is a
        /// procedure or a surgery, and only num = 1 is kept, so each plan keeps just its
        /// earliest-created matching appointment (ties broken by the lower ApptId).
        /// </summary>
        public void RefreshConversionTemporaryTableSurgeries(bool bExcludeCancelledAppointments, DateTime dtStart, DateTime dtEnd)
        {
            string sSQL =
                @"
                DROP TABLE IF EXISTS tmp_surgeries;
                CREATE TABLE tmp_surgeries
                SELECT *
                FROM
                (
                    SELECT
                        PatientTreatmentPlanId,
                        ApptId,
                        @num := IF(@id = PatientTreatmentPlanId, @num + 1,1) AS num,
                        @id := PatientTreatmentPlanId AS id

                    FROM
                    (
                        SELECT
                            PatientTreatmentPlans.PatientTreatmentPlanId,
                            PatientAppointments.ApptId

                        FROM PatientTreatmentPlans
                            INNER JOIN patientappointmentprocedureofinterests ON (PatientTreatmentPlans.PatientTreatmentPlanId = patientappointmentprocedureofinterests.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (patientappointmentprocedureofinterests.PatientAppointmentId = PatientAppointments.ApptId)
                            LEFT JOIN EventType ON (PatientAppointments.EventTypeId = EventType.EventTypeId)
                            JOIN (SELECT @num := 0, @id := 0) vars
                        WHERE PatientTreatmentPlans.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND PatientAppointments.Cancelled = 0
                            AND (EventType.Proc = 1 OR EventType.Surgery = 1)
                            AND DATE(PatientAppointments.apptdate) BETWEEN ?Start AND ?End
                        ORDER BY PatientTreatmentPlans.PatientTreatmentPlanId, PatientAppointments.CreateDate, PatientAppointments.ApptId

                    ) AS tmp_surgeries
                ) AS tmp_surgeries

                WHERE num = 1;

                ALTER TABLE tmp_surgeries ADD INDEX Index_PatientTreatmentPlanId (PatientTreatmentPlanId), ADD INDEX Index_ApptId (ApptId);
                ";

            // Dropping the Cancelled condition here changes which appointment ranks first per
            // plan, not only how many rows there are.
            if (!bExcludeCancelledAppointments)
            {
                sSQL = sSQL.Replace("AND PatientAppointments.Cancelled = 0", "");
            }

            // Whole-day bounds, applied to DATE(apptdate) as in the consults method.
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic>
            {
                { "?Start", dtStart.Date },
                { "?End", dtEnd.Date }
            };

            Client.Execute(sSQL, parameters: dctParamBindings, commandTimeout: nCommandTimeout);
        }


        /// <summary>
        /// For each live treatment plan, keeps the first consult appointment on or after the plan's
        /// EntryDate day. There is no date range and no Cancelled filter here; sorting by ApptDate
        /// before numbering makes num = 1 the earliest such consult.
        /// </summary>
        public void RefreshPathwaysInquiryToConsultTempTable()
        {
            // Uses the same @num and @id counter as the conversion tables: reset to 1 when the
            // plan changes, otherwise incremented, with @id updated after @num is read.
            string sSQL =
                @"
                DROP TABLE IF EXISTS tmp_PathwaysInquiryToConsult;
                CREATE TABLE tmp_PathwaysInquiryToConsult
                SELECT *
                FROM
                (
                    SELECT
                        PatientTreatmentPlanId,
                        ApptId,
                        @num := IF(@id = PatientTreatmentPlanId, @num + 1,1) AS num,
                        @id := PatientTreatmentPlanId AS id
                    FROM
                    (
                        SELECT
                            PatientTreatmentPlans.PatientTreatmentPlanId,
                            IFNULL(PatientAppointments.ApptId, 0) AS ApptId
                        FROM PatientTreatmentPlans
                            INNER JOIN PatientAppointmentProcedureOfInterests ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientAppointmentProcedureOfInterests.PatientTreatmentPlanId)
                            INNER JOIN PatientAppointments ON (PatientAppointments.ApptId = PatientAppointmentProcedureOfInterests.PatientAppointmentId)
                            INNER JOIN EventType ON (EventType.EventTypeId = PatientAppointments.EventTypeId)
                            JOIN (SELECT @num := 0, @id := 0) vars
                        WHERE PatientTreatmentPlans.DeletedUserId = 0
                            AND PatientAppointments.DeletedUserId = 0
                            AND DATE(PatientAppointments.ApptDate) >= DATE(PatientTreatmentPlans.EntryDate)
                            AND EventType.Consult = 1
                        ORDER BY 
                            PatientTreatmentPlans.PatientTreatmentPlanId, PatientAppointments.ApptDate
                    ) AS tmp_PathwaysInquiryToConsult
                ) AS tmp_PathwaysInquiryToConsult
                WHERE num = 1;
                ALTER TABLE tmp_PathwaysInquiryToConsult ADD INDEX Index_PatientTreatmentPlanId (PatientTreatmentPlanId), ADD INDEX Index_ApptId (ApptId);
                ";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Pairs checked-in consults in the date range with a later surgery or procedure for the
        /// same patient and provider. Works in two stages: tmp_ScheduleConsultToSurgeryAll lists
        /// every candidate pair, then tmp_ScheduleConsultToSurgery picks at most one surgery per
        /// consult. The second stage reads the first table, so the order of the calls below
        /// matters.
        /// </summary>
        public void RefreshScheduleConsultToSurgeryTempTable(DateTime dtStartDate, DateTime dtEndDate)
        {
            string sSQL = "";

            // Create parameter placeholders for the date range
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic>
            {
                { "?StartDate", dtStartDate.Date },
                { "?EndDate", dtEndDate.Date }
            };

            // Create a temporary table to separate sql logic per biz rule of consult / surgery.  
            sSQL = "DROP TABLE IF EXISTS tmp_ScheduleConsultToSurgeryAll";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            // The LEFT JOIN keeps consults with no later surgery. Their surgery id, patient and
            // provider become 0 or empty through IFNULL, while SurgeryAppointmentApptDate stays
            // NULL. Surgeries must be live, not cancelled and have a provider, and the join
            // requires a strictly later ApptDate, so a surgery at the same moment as the consult
            // is not paired. The final ORDER BY sets the sequence that the second stage walks.
            sSQL = @"
                CREATE TABLE tmp_ScheduleConsultToSurgeryAll
                SELECT *
                FROM
                (
                    SELECT
                        PtApptCon.PatientId AS ConsultAppointmentPatientId,
                        PtApptCon.ApptId AS ConsultAppointmentId,
                        PtApptCon.ApptDate AS ConsultAppointmentApptDate,
                        PtApptCon.Provider AS ConsultAppointmentProvider,

                        IFNULL(PtApptSur.PatientId, 0) AS SurgeryAppointmentPatientId,
                        IFNULL(PtApptSur.ApptId, 0) AS SurgeryAppointmentId,
                        PtApptSur.ApptDate AS SurgeryAppointmentApptDate,
                        IFNULL(PtApptSur.Provider, '') AS SurgeryAppointmentProvider
                    FROM
                        PatientAppointments AS PtApptCon
                        INNER JOIN EventType AS Evt ON(PtApptCon.EventTypeId = Evt.EventTypeId)
                        LEFT JOIN
                        (
                        SELECT
                            PtApptSur.ApptId,
                            PtApptSur.PatientId,
                            PtApptSur.Provider,
                            PtApptSur.ApptDate
                        FROM
                            PatientAppointments AS PtApptSur
                            INNER JOIN EventType AS Evt ON(PtApptSur.EventTypeId = Evt.EventTypeId)
                        WHERE (Evt.Surgery = 1 OR Evt.Proc = 1)
                            AND PtApptSur.DeletedUserId = 0
                            AND PtApptSur.Cancelled = 0
                            AND PtApptSur.Provider != ''
                        GROUP BY
                            PtApptSur.ApptId
                        ORDER BY
                            PtApptSur.PatientId, PtApptSur.Provider, PtApptSur.ApptDate, PtApptSur.ApptId
                        ) AS PtApptSur ON PtApptCon.PatientId = PtApptSur.PatientId AND PtApptCon.Provider = PtApptSur.Provider AND PtApptSur.ApptDate > PtApptCon.ApptDate
                    WHERE DATE(PtApptCon.ApptDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)
                        AND Evt.Consult = 1
                        AND PtApptCon.DeletedUserId = 0
                        AND PtApptCon.CheckedIn = 1
                        AND PtApptCon.Provider != ''
                    ORDER BY
                        PtApptCon.PatientId, PtApptCon.Provider, PtApptCon.ApptDate, PtApptCon.ApptId, PtApptSur.ApptDate, PtApptSur.ApptId
                ) AS tmp_ScheduleConsultToSurgeryAll
                ";
            // Runs the pairing query with the whole-day ?StartDate and ?EndDate bindings; the
            // other statements in this method need no parameters.
            Client.Execute(sSQL, dctParamBindings, commandTimeout: nCommandTimeout);

            // These indexes serve lookups by consult or surgery from either side of the pair.
            sSQL = @"ALTER TABLE tmp_ScheduleConsultToSurgeryAll
                        ADD INDEX Index_ConsultAppointmentPatientId(ConsultAppointmentPatientId),
                        ADD INDEX Index_ConsultAppointmentId(ConsultAppointmentId),
                        ADD INDEX Index_SurgeryAppointmentPatientId(SurgeryAppointmentPatientId),
                        ADD INDEX Index_SurgeryAppointmentId(SurgeryAppointmentId)";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            // Create a temporary table to separate sql logic per biz rule of consult / surgery.  
            sSQL = "DROP TABLE IF EXISTS tmp_ScheduleConsultToSurgery";
            // The second table is dropped on its own before rebuilding, so a failure later in the
            // method leaves no stale result under that name.
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            // For each consult ID, find the surgery that was created latest
            sSQL = @"
                CREATE TABLE tmp_ScheduleConsultToSurgery
                SELECT
                    ConsultAppointmentId,
                    MAX(SurgeryAppointmentId) AS SurgeryAppointmentId
                FROM
                (
                    SELECT
                    t.ConsultAppointmentId AS ConsultAppointmentId,

                    IF(@PriorPatientId != t.ConsultAppointmentPatientId,
                        @PatSurApptIds := '',
                        @PatSurApptIds
                    ) AS '@PatSurApptIdsBefore',

                    IF(t.ConsultAppointmentId != @PriorConApptId,
                        @PatConApptSurApptSet := 0,
                        @PatConApptSurApptSet
                    ) AS '@PatConApptSurApptSetBefore',

                    IF(@PatConApptSurApptSet = 0 AND INSTR(@PatSurApptIds, CONCAT('|', t.SurgeryAppointmentId, '|')) <= 0,
                        @SetSurAppt := 1,
                        @SetSurAppt := 0
                    ) AS '@SetSurAppt',

                    IF(@SetSurAppt = 1,
                        t.SurgeryAppointmentId,
                        0
                    ) AS SurgeryAppointmentId,

                    IF(@SetSurAppt = 1,
                        @PatSurApptIds := CONCAT(@PatSurApptIds, '|', t.SurgeryAppointmentId, '|'),
                        @PatSurApptIds
                    ) AS '@PatSurApptIdsAfter',

                    IF(@SetSurAppt = 1,
                        @PatConApptSurApptSet := 1,
                        @PatConApptSurApptSet
                    ) AS '@PatConApptSurApptSetAfter',

                    @PriorPatientId := t.ConsultAppointmentPatientId AS '@PriorPatientId',
                    @PriorConApptId := t.ConsultAppointmentId AS '@PriorConApptId'
                    FROM
                    tmp_ScheduleConsultToSurgeryAll AS t
                    INNER JOIN (SELECT @PriorPatientId := 0, @PriorConApptId := 0, @PatSurApptIds := '', @PatConApptSurApptSet := 0, @SetSurAppt := 0) AS vars
                ) AS Temp
                GROUP BY ConsultAppointmentId
                ORDER BY ConsultAppointmentId, SurgeryAppointmentId DESC
                ";
            // The query walks the pair rows carrying state in user variables. @PatSurApptIds is a
            // pipe-delimited list of surgery ids already given to this patient, cleared when the
            // patient changes. @PatConApptSurApptSet marks whether the current consult already has
            // one and is cleared when the consult changes. A row's surgery is taken only when the
            // consult has none yet and the id is not already in the list; it is then appended. The
            // GROUP BY with MAX keeps that one id, because every other row of the consult shows 0.
            // Example: consults C1 and C2 both pair with surgery S1. C1 takes S1, giving the list
            // |S1|; C2 finds S1 listed and gets 0.
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            sSQL = @"ALTER TABLE tmp_ScheduleConsultToSurgery
                        ADD INDEX Index_ConsultAppointmentId(ConsultAppointmentId),
                        ADD INDEX Index_SurgeryAppointmentId(SurgeryAppointmentId)";

            // Indexes the final consult-to-surgery map on both columns.
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);


        }

        /// <summary>
        /// For each checked-in procedure appointment in the range, finds the next procedure
        /// appointment for the same patient with the same event type. That next appointment must be
        /// later, not cancelled and not deleted; the earliest by ApptDate, then ApptId, is chosen
        /// through LIMIT 1.
        /// </summary>
        public void RefreshScheduleTreatmentRetentionTempTable(DateTime dtStartDate, DateTime dtEndDate)
        {
            string sSQL = "";

            // Create a parameter placeholder
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic>
            {
                { "?StartDate", dtStartDate.Date },
                { "?EndDate", dtEndDate.Date }
            };

            //
            // Create a temporary table to separate the procedure details for treatment retention rules
            //

            sSQL = "DROP TABLE IF EXISTS tmp_ScheduleTreatmentRetention";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            // IFNULL turns "no later appointment" into 0, and HAVING ReTreatmentApptId > 0 drops
            // those rows, so only appointments that were followed up remain. The outer GROUP BY
            // PatientId then collapses the result to one row per patient, so a patient with
            // several qualifying appointments contributes just one pair.
            sSQL = @"
                CREATE TABLE tmp_ScheduleTreatmentRetention
                SELECT
                    OriginalApptId,
                    ReTreatmentApptId
                FROM
                (
                    SELECT
                        OriginalAppt.PatientId AS PatientId,
                        OriginalAppt.ApptId AS OriginalApptId,
                        IFNULL(
                        (
                            SELECT ReTreatmentAppt.ApptId
                            FROM PatientAppointments AS ReTreatmentAppt
                                INNER JOIN EventType AS Evt ON(ReTreatmentAppt.EventTypeId = Evt.EventTypeId)
                            WHERE Evt.Proc = 1
                                AND ReTreatmentAppt.PatientId = OriginalAppt.PatientId
                                AND ReTreatmentAppt.ApptId != OriginalAppt.ApptId
                                AND ReTreatmentAppt.EventTypeId = OriginalAppt.EventTypeId
                                AND ReTreatmentAppt.ApptDate > OriginalAppt.ApptDate
                                AND ReTreatmentAppt.Cancelled = 0
                                AND ReTreatmentAppt.DeletedUserId = 0
                            ORDER BY
                            ReTreatmentAppt.ApptDate, ReTreatmentAppt.ApptId
                            LIMIT 1
                        )
                        , 0) AS ReTreatmentApptId
                    FROM PatientAppointments AS OriginalAppt
                        INNER JOIN EventType AS Evt ON(OriginalAppt.EventTypeId = Evt.EventTypeId)
                    WHERE DATE(OriginalAppt.ApptDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate)
                        AND Evt.Proc = 1
                        AND OriginalAppt.DeletedUserId = 0
                        AND OriginalAppt.CheckedIn = 1
                    HAVING ReTreatmentApptId > 0
                    ORDER BY OriginalAppt.PatientId, OriginalAppt.ApptDate, OriginalAppt.ApptId
                ) AS tmp_ScheduleTreatmentRetention
                GROUP BY PatientId
                ";

            // Binds the whole-day range used by the BETWEEN on DATE(ApptDate).
            Client.Execute(sSQL, dctParamBindings, commandTimeout: nCommandTimeout);

            // Indexes both appointment columns so reports can join from either side.
            sSQL = @"ALTER TABLE tmp_ScheduleTreatmentRetention
                        ADD INDEX Index_OriginalApptId(OriginalApptId),
                        ADD INDEX Index_ReTreatmentApptId(ReTreatmentApptId)";

            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }
        #endregion Refresh

        #region Management

        /// <summary>
        /// Unlike the tmp_ tables, tInsuranceActivityDetail is kept and emptied rather than
        /// dropped, so its column layout and indexes survive. SELECT * fills it by position, so the
        /// view's columns must line up with the table's.
        /// </summary>
        public void RefreshInsuranceActivityDetail()
        {
            string sSQL = "";

            // TRUNCATE the destination and load in the current version of vInsuranceActivityDetail 
            sSQL = "TRUNCATE TABLE tInsuranceActivityDetail";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            sSQL = "INSERT INTO tInsuranceActivityDetail SELECT * FROM vInsuranceActivityDetail";
            // Between the truncate and this insert the table is empty; if the insert fails, it
            // stays empty until the next run.
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Reloads tInsuranceDebtors from vInsuranceDebtors with the same truncate-then-insert-all
        /// steps, so the view's columns must again match the table's by position.
        /// </summary>
        public void RefreshInsuranceDebtors()
        {
            string sSQL = "";

            // TRUNCATE the destination and load in the current version of vInsuranceDebtors
            sSQL = "TRUNCATE TABLE tInsuranceDebtors";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            sSQL = "INSERT INTO tInsuranceDebtors SELECT * FROM vInsuranceDebtors";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);
        }

        /// <summary>
        /// Lists the bills whose balance-affecting activity up to dtDate does not net to zero. It
        /// reads tInsuranceActivityDetail, so the result reflects the last load made by
        /// RefreshInsuranceActivityDetail.
        /// </summary>
        public void RefreshInsuranceActivityDetailBills(DateTime dtDate)
        {
            string sSQL = "";

            // Create a placeholder for the date
            Dictionary<string, dynamic> dctParamBindings = new Dictionary<string, dynamic> { { "?dtDate", dtDate } };

            // TRUNCATE the destination and load in the current version of vInsuranceActivityDetailBills
            sSQL = "TRUNCATE TABLE tInsuranceActivityDetailBills";
            Client.Execute(sSQL, commandTimeout: nCommandTimeout);

            // DATE() on both sides drops time, so all activity on dtDate's day counts even though
            // dtDate is bound with its time. The sum is rounded to two places before the zero
            // test: amounts 100.00, -60.00 and -40.00 net to 0 and the bill is left out, while
            // 100.00 and -60.00 leave 40.00 and it is kept.
            sSQL = @"INSERT INTO tInsuranceActivityDetailBills SELECT patientbillid FROM tInsuranceActivityDetail WHERE DATE(DetailDate) <= DATE(?dtDate) AND ModifiesBalance = 1 GROUP BY patientbillid HAVING ROUND(SUM(Amount), 2) != 0";
            // Only this insert needs the ?dtDate binding; the truncate above runs without
            // parameters.
            Client.Execute(sSQL, dctParamBindings, commandTimeout: nCommandTimeout);
        }

        #endregion
    }
}
