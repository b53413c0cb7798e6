/*
 * Reads and writes patients' treatment plans and the steps under them, using parameterized SQL
 * through the client and returning DataSets, DataRows or single values. Most single-plan writes go
 * through the private update helper, which keys on the plan id from plan() and adds the caller's
 * name and value pairs. Plans are never removed here: deleting stamps DeletedUserId, and nearly
 * every read keeps only rows whose DeletedUserId is 0. Each step action first changes
 * PatientTPSteps and only then asks a new Workflow to recompute the next action, so that it sees
 * the changed steps. Inserting a plan, changing its template or editing its detail can end in
 * ChangePatientTreatmentStage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// A patient's treatment plans (PatientTreatmentPlans) and the workflow of their steps
    /// (PatientTPSteps). Step statuses: 0 not scheduled, 1 scheduled, 2 performed, 3 skipped,
    /// 4 performed and scheduled, 5 cleared. Stage changes, consent skipping and the next action
    /// date follow the same rules as the HL7 appointment path (HL7Segment).
    /// </summary>
    public class PatientTreatmentPlans : DataAccessObject, IPatientTreatmentPlans
    {
        /// <summary>
        /// HL7Segment holds the stage change and next-action rules; this gives them a client.
        /// </summary>
        private class Workflow : HL7Segment
        {
            /// <summary>
            /// Holds only the client passed to the base; each workflow call below builds a fresh
            /// instance, so nothing carries over between calls in this class.
            /// </summary>
            internal Workflow(DataAccessClient client) : base(client) { }
        }

        /// <summary>
        /// Returns a new dictionary on each call, so callers can add their own parameters to it
        /// without touching anyone else's.
        /// </summary>
        private Dictionary<string, object> plan(int nPatientTreatmentPlanId)
        {
            return new Dictionary<string, object> { { "?PatientTreatmentPlanId", nPatientTreatmentPlanId } };
        }

        /// <summary>
        /// nameValues is read as alternating parameter names and values, such as "?Status", 4; an
        /// odd count throws IndexOutOfRangeException at the unpaired last name. strSet is pasted
        /// into the SQL as it stands, so callers pass fixed column lists and keep the values in
        /// parameters. A name equal to an earlier one, including ?PatientTreatmentPlanId,
        /// overwrites that value.
        /// </summary>
        private void update(int nPatientTreatmentPlanId, string strSet, params object[] nameValues)
        {
            var parameters = plan(nPatientTreatmentPlanId);
            for (int i = 0; i < nameValues.Length; i += 2) parameters[(string)nameValues[i]] = nameValues[i + 1];
            Client.Execute("UPDATE PatientTreatmentPlans SET " + strSet + " WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", parameters);
        }

        #region Select Methods
        /// <summary>
        /// The plan with its steps and, when asked, its notes and appointments.
        /// </summary>
        public DataSet GetByPatientTreatmentPlanId(int nPatientTreatmentPlanId, bool bDisplayAllNotes, bool bShowAllTPSteps, bool bAddPatientAppointments, bool bAddPatientAppointmentProcedures)
        {
            // Tables are added in a fixed order: the plan, then its steps, then notes and
            // appointments when asked for.
            DataSet ds = new DataSet();
            ds.AddDataTables(GetById(nPatientTreatmentPlanId), "PatientTreatmentPlans");
            DataRow drPlan = GetById(nPatientTreatmentPlanId);
            // A missing plan gives stage 0, so the steps are still listed without a stage.
            int nStageId = drPlan != null ? Convert.ToInt32(drPlan["TreatmentStageId"]) : 0;
            // The steps are listed for the plan's current stage; the last flag is the inverse of
            // bShowAllTPSteps.
            ds.AddDataTables(Client.PatientTPSteps.GetByPatientTreatmentPlanIdForListView(nPatientTreatmentPlanId, nStageId, 0, !bShowAllTPSteps), "PatientTPSteps");
            if (bDisplayAllNotes)
            {
                // Notes come newest first.
                ds.AddDataTables(Client.GetDataTable("SELECT * FROM PatientTreatmentPlanNotes WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId ORDER BY EntryDate DESC", plan(nPatientTreatmentPlanId)), "PatientTreatmentPlanNotes");
            }
            // Either flag loads the same appointment table; no separate table of procedures is
            // added here.
            if (bAddPatientAppointments || bAddPatientAppointmentProcedures)
            {
                // Appointments are reached through their procedure-of-interest links to this plan,
                // leaving out deleted ones, in appointment date order. An appointment linked to
                // the plan by more than one procedure of interest appears once per link.
                ds.AddDataTables(Client.GetDataTable(@"SELECT PatientAppointments.* FROM PatientAppointmentProcedureOfInterests
                        INNER JOIN PatientAppointments ON (PatientAppointments.ApptId = PatientAppointmentProcedureOfInterests.PatientAppointmentId)
                    WHERE PatientAppointmentProcedureOfInterests.PatientTreatmentPlanId = ?PatientTreatmentPlanId AND PatientAppointments.DeletedUserId = 0
                    ORDER BY PatientAppointments.ApptDate", plan(nPatientTreatmentPlanId)), "PatientAppointments");
            }
            return ds;
        }

        /// <summary>
        /// Steps of live plans for the task list, narrowed by the filters given (0 or less leaves a
        /// filter out) and by the next-step date range; eTaskList 1 keeps only the steps still to do.
        /// </summary>
        public DataSet GetForUltraGrid(int eTaskList, DateTime dtNextStepStartDate, DateTime dtNextStepEndDate, int nTreatmentPlanId, int nTreatmentStageId, int nTreatmentStepId, int nProviderId, int nCoordinatorId, int nAssignedUserId, int nPatientTPStepIdToSelect)
        {
            // The three fixed parameters come first; the filter names below are numbered from the
            // dictionary's size, so they start at ?F3.
            var parameters = new Dictionary<string, object> { { "?Start", dtNextStepStartDate }, { "?End", dtNextStepEndDate }, { "?Select", nPatientTPStepIdToSelect } };
            // Selected is 1 only on the row of the step to select, which the grid can use to pick
            // it. The end bound is one day past ?End and exclusive, so a step at any time on the
            // end day is kept.
            string strSql = @"SELECT PatientTPSteps.PatientTPStepId, PatientTPSteps.Status, PatientTPSteps.ActionDate, PatientTPSteps.AssignedToUserId,
                    PatientTPSteps.PatientTPStepId = ?Select AS Selected, PatientTreatmentPlans.*,
                    Patients.LastName, Patients.FirstName, TreatmentSteps.StepName
                FROM PatientTPSteps
                    INNER JOIN PatientTreatmentPlans ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientTPSteps.PatientTreatmentPlanId)
                    INNER JOIN Patients ON (Patients.PatientId = PatientTreatmentPlans.PatientId)
                    LEFT JOIN TreatmentSteps ON (TreatmentSteps.TreatmentStepId = PatientTPSteps.TreatmentStepId)
                WHERE PatientTreatmentPlans.DeletedUserId = 0 AND Patients.DeletedUserId = 0
                    AND PatientTPSteps.ActionDate >= ?Start AND PatientTPSteps.ActionDate < ADDDATE(?End, INTERVAL 1 DAY)";
            // Statuses 1 and 4 are the scheduled and the performed-and-scheduled steps, those
            // still waiting.
            if (eTaskList == 1) strSql += " AND PatientTPSteps.Status IN (1, 4)";
            // Columns are fixed text and only values go into parameters. For example, nProviderId
            // 5 and nAssignedUserId 9 with all else 0 add "ProviderId = ?F3" and "AssignedToUserId
            // = ?F4".
            foreach (var filter in new[] { Tuple.Create("PatientTreatmentPlans.TreatmentPlanId", nTreatmentPlanId), Tuple.Create("PatientTreatmentPlans.TreatmentStageId", nTreatmentStageId),
                Tuple.Create("PatientTPSteps.TreatmentStepId", nTreatmentStepId), Tuple.Create("PatientTreatmentPlans.ProviderId", nProviderId),
                Tuple.Create("PatientTreatmentPlans.CoordinatorId", nCoordinatorId), Tuple.Create("PatientTPSteps.AssignedToUserId", nAssignedUserId) })
            {
                if (filter.Item2 > 0)
                {
                    string strName = "?F" + parameters.Count;
                    parameters[strName] = filter.Item2;
                    strSql += " AND " + filter.Item1 + " = " + strName;
                }
            }
            // Sorted by due date, then patient name.
            return Client.GetDataSet(strSql + " ORDER BY PatientTPSteps.ActionDate, Patients.LastName, Patients.FirstName", parameters);
        }

        public DataSet GetPatientIdForListView(int nPatientId)
        {
            // Newest plans first; StageName is null when the plan's stage has no TreatmentStage
            // row.
            return Client.GetDataSet(@"SELECT PatientTreatmentPlans.PatientTreatmentPlanId, PatientTreatmentPlans.TreatmentPlanName, PatientTreatmentPlans.EntryDate,
                    PatientTreatmentPlans.Status, TreatmentStage.Label AS StageName, PatientTreatmentPlans.NextActionDate
                FROM PatientTreatmentPlans LEFT JOIN TreatmentStage ON (TreatmentStage.TreatmentStageId = PatientTreatmentPlans.TreatmentStageId)
                WHERE PatientTreatmentPlans.PatientId = ?PatientId AND PatientTreatmentPlans.DeletedUserId = 0
                ORDER BY PatientTreatmentPlans.EntryDate DESC", new Dictionary<string, object> { { "?PatientId", nPatientId } });
        }

        public DataSet GetPatientIdForComboBox(int nPatientId)
        {
            // Description is the entry date as month/day/year, a space, then the plan name; a null
            // name leaves the date and a trailing space.
            return Client.GetDataSet(@"SELECT PatientTreatmentPlanId, CONCAT(DATE_FORMAT(EntryDate, '%m/%d/%Y'), ' ', IFNULL(TreatmentPlanName, '')) AS Description
                FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC",
                new Dictionary<string, object> { { "?PatientId", nPatientId } });
        }

        public DataRow GetById(int nPatientTreatmentPlanId)
        {
            // Reads deleted plans too; callers filter when they need to.
            return Client.GetDataRow("SELECT * FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", plan(nPatientTreatmentPlanId));
        }

        public DataSet GetByPatientTPStepId(int nPatientTPStepId)
        {
            // Finds the plan that owns the step.
            return Client.GetDataSet(@"SELECT PatientTreatmentPlans.* FROM PatientTreatmentPlans
                    INNER JOIN PatientTPSteps ON (PatientTPSteps.PatientTreatmentPlanId = PatientTreatmentPlans.PatientTreatmentPlanId)
                WHERE PatientTPSteps.PatientTPStepId = ?PatientTPStepId", new Dictionary<string, object> { { "?PatientTPStepId", nPatientTPStepId } });
        }

        public DataSet GetByPatientIdIdAndTreatmentPlanId(int nPatientId, int nTreatmentPlanId)
        {
            // Newest entry date first; plans entered on the same date are ordered by the higher id
            // first.
            return Client.GetDataSet(@"SELECT * FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND TreatmentPlanId = ?TreatmentPlanId AND DeletedUserId = 0
                ORDER BY EntryDate DESC, PatientTreatmentPlanId DESC", new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?TreatmentPlanId", nTreatmentPlanId } });
        }

        /// <summary>
        /// The newest live plan of the patient from the template; with bOpenOnly, only plans still
        /// open (status below 4, as the procedure-of-interest lists take them).
        /// </summary>
        public int GetIdByPatientIdAndTreatmentPlanId(int nPatientId, int nTreatmentPlanId, bool bOpenOnly)
        {
            // The id breaks ties between plans with the same entry date, so the most recently
            // inserted of them wins.
            return Client.GetValue<int>(@"SELECT PatientTreatmentPlanId FROM PatientTreatmentPlans
                WHERE PatientId = ?PatientId AND TreatmentPlanId = ?TreatmentPlanId AND DeletedUserId = 0" + (bOpenOnly ? " AND Status IN (0, 1, 2, 3)" : "") + @"
                ORDER BY EntryDate DESC, PatientTreatmentPlanId DESC LIMIT 1", new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?TreatmentPlanId", nTreatmentPlanId } });
        }

        /// <summary>
        /// Closing ends the plan: its open steps are skipped and the status set to closed (4).
        /// </summary>
        public void Close(int nPatientId, int nPatientTreatmentPlanId)
        {
            // Open steps are skipped before the status changes, so no step of the closed plan is
            // left waiting.
            Client.PatientTPSteps.UpdateSkipRemaining(nPatientTreatmentPlanId);
            UpdateStatus(nPatientId, nPatientTreatmentPlanId, 4);
        }

        public int GetProcedureDateIdById(int nPatientTreatmentPlanId)
        {
            // The three getters below read one column of the plan by id, deleted or not.
            return Client.GetValue<int>("SELECT ProcedureDateId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", plan(nPatientTreatmentPlanId));
        }

        public int GetTreatmentStageIdById(int nPatientTreatmentPlanId)
        {
            return Client.GetValue<int>("SELECT TreatmentStageId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", plan(nPatientTreatmentPlanId));
        }

        public int GetTreatmentPlanIdById(int nPatientTreatmentPlanId)
        {
            return Client.GetValue<int>("SELECT TreatmentPlanId FROM PatientTreatmentPlans WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", plan(nPatientTreatmentPlanId));
        }

        public int GetLatestEnteredForPatientByPatientId(int nPatientId)
        {
            // Picks by entry date, while GetLastIdByPatientId picks by highest id; they differ
            // when a later plan is given an earlier entry date, such as plan 41 dated before plan
            // 40, where this returns 40 and that returns 41.
            return Client.GetValue<int>("SELECT PatientTreatmentPlanId FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, PatientTreatmentPlanId DESC LIMIT 1",
                new Dictionary<string, object> { { "?PatientId", nPatientId } });
        }

        public int GetLastIdByPatientId(int nPatientId)
        {
            return Client.GetValue<int>("SELECT MAX(PatientTreatmentPlanId) FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND DeletedUserId = 0",
                new Dictionary<string, object> { { "?PatientId", nPatientId } });
        }

        /// <summary>
        /// The most recent plan still open (status 0 to 3), else 0.
        /// </summary>
        public int GetMRIdByPatientId(int nPatientId)
        {
            return Client.GetValue<int>("SELECT PatientTreatmentPlanId FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Status IN (0, 1, 2, 3) ORDER BY EntryDate DESC, PatientTreatmentPlanId DESC LIMIT 1",
                new Dictionary<string, object> { { "?PatientId", nPatientId } });
        }

        public string GetLastPlanNameByPatientId(int nPatientId)
        {
            // An empty string stands for no plan or a null name.
            return Client.GetValue<string>("SELECT TreatmentPlanName FROM PatientTreatmentPlans WHERE PatientId = ?PatientId AND DeletedUserId = 0 ORDER BY EntryDate DESC, PatientTreatmentPlanId DESC LIMIT 1",
                new Dictionary<string, object> { { "?PatientId", nPatientId } }) ?? "";
        }

        /// <summary>
        /// Steps of live plans assigned to the logged user that are due by the date and not done.
        /// </summary>
        public int GetCountPendingPastDueStepsByAssignedToUserId(DateTime dtEndDate)
        {
            // Counts only steps of the logged user in statuses 1 and 4 whose action date is on or
            // before dtEndDate.
            return Client.GetValue<int>(@"SELECT COUNT(*) FROM PatientTPSteps
                    INNER JOIN PatientTreatmentPlans ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientTPSteps.PatientTreatmentPlanId)
                WHERE PatientTPSteps.AssignedToUserId = ?UserId AND PatientTPSteps.Status IN (1, 4) AND PatientTPSteps.ActionDate <= ?EndDate
                    AND PatientTreatmentPlans.DeletedUserId = 0", new Dictionary<string, object> { { "?UserId", Client.LoggedUserId }, { "?EndDate", dtEndDate } });
        }
        #endregion

        #region Insert Methods
        /// <summary>
        /// A new plan from the template at the template's starter stage, with the template's
        /// defaults for the people and places not given.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtEntry, int nTreatmentPlanId, string strExternalId, string strComputerName, string strUserName, string srtTreatmentPlanName = "", int nCoordinatorId = 0, bool bUpdateRefSourceObjId = false, int nReferralDetailObjId = 0, int nUserId = 0)
        {
            // The template supplies the name and the starter stage when it exists.
            DataRow drTemplate = Client.TreatmentPlans.GetById(nTreatmentPlanId);
            // A given name always wins; with no name and a template the template's Name is used,
            // and with no template the empty name is kept.
            string strName = srtTreatmentPlanName != "" || drTemplate == null ? srtTreatmentPlanName : Convert.ToString(drTemplate["Name"]);
            int nStageId = drTemplate != null ? Convert.ToInt32(drTemplate["StarterTreatmentStageId"]) : 0;
            // New plans start with status 0 and not deleted; a null external id is stored as
            // empty, and a user id of 0 or less means the logged user. The id returned by Execute
            // is used as the new plan's id.
            int nId = Client.Execute(@"INSERT INTO PatientTreatmentPlans (PatientId, EntryDate, TreatmentPlanId, TreatmentPlanName, ExternalId, CoordinatorId, TreatmentStageId, Status, UserId, DeletedUserId)
                VALUES (?PatientId, ?EntryDate, ?TreatmentPlanId, ?TreatmentPlanName, ?ExternalId, ?CoordinatorId, ?TreatmentStageId, 0, ?UserId, 0)",
                new Dictionary<string, object> { { "?PatientId", nPatientId }, { "?EntryDate", dtEntry }, { "?TreatmentPlanId", nTreatmentPlanId }, { "?TreatmentPlanName", strName },
                    { "?ExternalId", strExternalId ?? "" }, { "?CoordinatorId", nCoordinatorId }, { "?TreatmentStageId", nStageId }, { "?UserId", nUserId > 0 ? nUserId : Client.LoggedUserId } });
            // Runs after the insert because it needs the new plan's id.
            if (bUpdateRefSourceObjId) UpdateRefSourceObjId(nPatientId, nId, nReferralDetailObjId);
            // Only a template with a starter stage moves the plan to it and adds its steps;
            // without one the plan has no stage.
            if (nStageId > 0) ChangePatientTreatmentStage(nPatientId, nId, nStageId, true, false, strComputerName, strUserName);
            return nId;
        }

        /// <summary>
        /// A plan made by the system for an appointment or a procedure of interest; a coordinator
        /// of -2 takes the template's default coordinator.
        /// </summary>
        public int Insert(int nPatientId, int nTreatmentPlanId, int nProviderId, int nFacilityId, int nCoordinatorId, string strComputerName, string strUserName)
        {
            // Other values, 0 included, are stored unchanged.
            if (nCoordinatorId == -2) nCoordinatorId = Client.TreatmentPlans.GetDefaultCoordinatorIdByIdDatabase(nTreatmentPlanId);
            // Empty external id and empty name, so the template's name is used, dated with the
            // server's clock.
            int nId = Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), nTreatmentPlanId, "", strComputerName, strUserName, "", nCoordinatorId);
            // Provider and facility are set by a second update, after the stage change in Insert
            // has already run.
            update(nId, "ProviderId = ?ProviderId, FacilityId = ?FacilityId", "?ProviderId", nProviderId, "?FacilityId", nFacilityId);
            return nId;
        }
        #endregion

        #region Update Methods
        public void UpdateDetail(int nPatientId, int nPatientTreatmentPlanId, int nProviderId, int nAnesthId, int nNurseId, int nCoordinatorId, int nFacilityId, int nProcFacilityId, int nRecoveryFacilityId, int nTreatmentStageId, int nReferralSourceId, int nNextAppointmentDateId, int nProcedureDateId, string strReferralSourceDetail, int nReferralSourceId2, string strReferralSourceDetail2, int nReferralSourceId3, string strReferralSourceDetail3, string srtTreatmentPlanName, bool bReferralDetailUpdated, int nReferralDetailObjId, bool bReferralDetailUpdated2, int nReferralDetailObjId2, bool bReferralDetailUpdated3, int nReferralDetailObjId3, bool bReferralDetailUpdatedPersonalInfo, bool bChangeStage, int nCancelReasonId, string strCancelComment, string strComputerName, string strUserName)
        {
            // TreatmentStageId is not in this SET; the stage moves only through
            // ChangePatientTreatmentStage below when bChangeStage is set.
            update(nPatientTreatmentPlanId, @"ProviderId = ?ProviderId, AnesthId = ?AnesthId, NurseId = ?NurseId, CoordinatorId = ?CoordinatorId, FacilityId = ?FacilityId,
                    ProcFacilityId = ?ProcFacilityId, RecoveryFacilityId = ?RecoveryFacilityId, ReferralSourceId = ?ReferralSourceId, NextApptDateId = ?NextApptDateId,
                    ProcedureDateId = ?ProcedureDateId, ReferralSourceDetail = ?ReferralSourceDetail, ReferralSourceId2 = ?ReferralSourceId2, ReferralSourceDetail2 = ?ReferralSourceDetail2,
                    ReferralSourceId3 = ?ReferralSourceId3, ReferralSourceDetail3 = ?ReferralSourceDetail3, TreatmentPlanName = ?TreatmentPlanName,
                    CancelReasonId = ?CancelReasonId, CancelComment = ?CancelComment",
                "?ProviderId", nProviderId, "?AnesthId", nAnesthId, "?NurseId", nNurseId, "?CoordinatorId", nCoordinatorId, "?FacilityId", nFacilityId,
                "?ProcFacilityId", nProcFacilityId, "?RecoveryFacilityId", nRecoveryFacilityId, "?ReferralSourceId", nReferralSourceId, "?NextApptDateId", nNextAppointmentDateId,
                "?ProcedureDateId", nProcedureDateId, "?ReferralSourceDetail", strReferralSourceDetail, "?ReferralSourceId2", nReferralSourceId2, "?ReferralSourceDetail2", strReferralSourceDetail2,
                "?ReferralSourceId3", nReferralSourceId3, "?ReferralSourceDetail3", strReferralSourceDetail3, "?TreatmentPlanName", srtTreatmentPlanName,
                "?CancelReasonId", nCancelReasonId, "?CancelComment", strCancelComment);
            // Only the first referral slot can also be copied into the patient's personal info.
            if (bReferralDetailUpdated) UpdateRefSourceObjId(nPatientId, nPatientTreatmentPlanId, nReferralDetailObjId, bReferralDetailUpdatedPersonalInfo);
            if (bReferralDetailUpdated2) UpdateRefSourceObjId2(nPatientId, nPatientTreatmentPlanId, nReferralDetailObjId2);
            if (bReferralDetailUpdated3) UpdateRefSourceObjId3(nPatientId, nPatientTreatmentPlanId, nReferralDetailObjId3);
            // Runs last, after the plan's columns and referral links are saved.
            if (bChangeStage) ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTreatmentStageId, true, false, strComputerName, strUserName);
        }

        public void UpdatePrintSettings(int nPatientTreatmentPlanID, string strPrinterName, string strPrinterTry)
        {
            // The tray value is written to the PrinterTray column.
            update(nPatientTreatmentPlanID, "PrinterName = ?PrinterName, PrinterTray = ?PrinterTray", "?PrinterName", strPrinterName, "?PrinterTray", strPrinterTry);
        }

        public void UpdateStatus(int nPatientId, int nPatientTreatmentPlanID, int nStatus)
        {
            // nPatientId is not used in the update.
            update(nPatientTreatmentPlanID, "Status = ?Status", "?Status", nStatus);
        }

        public void UpdateTreatmentStageIdAndStatus(int nPatientId, int nPatientTreatmentPlanId, int nStatus, int nTreatmentStageId)
        {
            // Sets status and stage directly, without adding steps or recording a stage change.
            update(nPatientTreatmentPlanId, "Status = ?Status, TreatmentStageId = ?TreatmentStageId", "?Status", nStatus, "?TreatmentStageId", nTreatmentStageId);
        }

        /// <summary>
        /// A new template restarts the plan at the given stage; with bMarkAsSkipped the steps left
        /// from before are skipped first.
        /// </summary>
        public void UpdateEntryAndTemplateName(int nPatientId, int nPatientTreatmentPlanID, DateTime dtEntry, int nTreatmentPlanId, string strTreatmentPlanName, bool bMarkAsSkipped, int nTreatmentStageId, string strComputerName, string strUserName)
        {
            // Read before the update, since afterwards the stored template would always equal
            // nTreatmentPlanId.
            bool bNewTemplate = GetTreatmentPlanIdById(nPatientTreatmentPlanID) != nTreatmentPlanId;
            update(nPatientTreatmentPlanID, "EntryDate = ?EntryDate, TreatmentPlanId = ?TreatmentPlanId, TreatmentPlanName = ?TreatmentPlanName",
                "?EntryDate", dtEntry, "?TreatmentPlanId", nTreatmentPlanId, "?TreatmentPlanName", strTreatmentPlanName);
            // Skipping runs before any stage change, so the new stage's steps are not skipped with
            // the old ones.
            if (bMarkAsSkipped) Client.PatientTPSteps.UpdateMarkAsSkipped(nPatientTreatmentPlanID, Client.LoggedUserId);
            // Keeping the same template never restarts the stage; a stage of 0 or less also leaves
            // it.
            if (bNewTemplate && nTreatmentStageId > 0) ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanID, nTreatmentStageId, true, false, strComputerName, strUserName);
        }

        public void UpdateNextActionDate(int nPatientTreatmentPlanId, int nTPStepId, DateTime dtNextAction)
        {
            // The step id is stored in the plan's TreatmentStepId column with the date.
            update(nPatientTreatmentPlanId, "NextActionDate = ?NextActionDate, TreatmentStepId = ?TreatmentStepId", "?NextActionDate", dtNextAction, "?TreatmentStepId", nTPStepId);
        }

        public void UpdateNextApptDateId(int nPatientId, int nPatientTreatmentPlanId, int nApptId)
        {
            // The remaining setters each write one column of the plan; their patient id arguments
            // are not used.
            update(nPatientTreatmentPlanId, "NextApptDateId = ?ApptId", "?ApptId", nApptId);
        }

        public void UpdateNextProcDate(int nPatientId, int nPatientTreatmentPlanId, int nApptId)
        {
            update(nPatientTreatmentPlanId, "ProcedureDateId = ?ApptId", "?ApptId", nApptId);
        }

        public void UpdateNextProcDateFacility(int nPatientId, int nPatientTreatmentPlanId, int nFacilityId)
        {
            update(nPatientTreatmentPlanId, "ProcFacilityId = ?FacilityId", "?FacilityId", nFacilityId);
        }

        public void UpdateCoordinatorId(int nPatientTreatmentPlanId, int nCoordinatorId)
        {
            update(nPatientTreatmentPlanId, "CoordinatorId = ?CoordinatorId", "?CoordinatorId", nCoordinatorId);
        }

        /// <summary>
        /// The appointment stops being the next appointment or procedure of any plan.
        /// </summary>
        public void RemoveNextAppointmentOrProcedure(int nApptId)
        {
            // The parameters are shared by the two statements.
            var parameters = new Dictionary<string, object> { { "?ApptId", nApptId } };
            // Two separate statements, so a plan that has the appointment as both its next
            // appointment and its procedure date loses both.
            Client.Execute("UPDATE PatientTreatmentPlans SET NextApptDateId = 0 WHERE NextApptDateId = ?ApptId", parameters);
            Client.Execute("UPDATE PatientTreatmentPlans SET ProcedureDateId = 0 WHERE ProcedureDateId = ?ApptId", parameters);
        }

        /// <summary>
        /// With bInsertPatientReferral the referral also becomes the patient's own referral detail.
        /// </summary>
        public void UpdateRefSourceObjId(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false)
        {
            // The three public forms differ only in the suffix that picks RefSourceObjId,
            // RefSourceObjId2 or RefSourceObjId3.
            updateRefSourceObjId(nPatientId, nPatientTreatmentPlanId, "", nRefSourceObjId, bInsertPatientReferral);
        }

        public void UpdateRefSourceObjId2(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false)
        {
            updateRefSourceObjId(nPatientId, nPatientTreatmentPlanId, "2", nRefSourceObjId, bInsertPatientReferral);
        }

        public void UpdateRefSourceObjId3(int nPatientId, int nPatientTreatmentPlanId, int nRefSourceObjId, bool bInsertPatientReferral = false)
        {
            updateRefSourceObjId(nPatientId, nPatientTreatmentPlanId, "3", nRefSourceObjId, bInsertPatientReferral);
        }

        private void updateRefSourceObjId(int nPatientId, int nPatientTreatmentPlanId, string strSuffix, int nRefSourceObjId, bool bInsertPatientReferral)
        {
            // The suffix is fixed text from the callers above and forms the column name.
            update(nPatientTreatmentPlanId, "RefSourceObjId" + strSuffix + " = ?RefSourceObjId", "?RefSourceObjId", nRefSourceObjId);
            if (bInsertPatientReferral)
            {
                // The patient's personal info always takes the unsuffixed column, whichever slot
                // was updated.
                Client.Execute("UPDATE PatientPersonalInfo SET RefSourceObjId = ?RefSourceObjId WHERE PatientId = ?PatientId",
                    new Dictionary<string, object> { { "?RefSourceObjId", nRefSourceObjId }, { "?PatientId", nPatientId } });
            }
        }
        #endregion

        #region Delete Methods
        public void Delete(int nPatientId, int nPatientTreatmentPlanId)
        {
            // A soft delete: the row stays with the deleting user and server time, and reads that
            // require DeletedUserId = 0 no longer see it.
            update(nPatientTreatmentPlanId, "DeletedUserId = ?UserId, DeletedDate = NOW()", "?UserId", Client.LoggedUserId);
            // Appointments that point at the plan are set back to plan 0.
            RemoveFromAppointments(nPatientTreatmentPlanId);
        }

        private void RemoveFromAppointments(int nPatientTreatmentPlanId)
        {
            Client.Execute("UPDATE PatientAppointments SET PatientTreatmentPlanId = 0 WHERE PatientTreatmentPlanId = ?PatientTreatmentPlanId", plan(nPatientTreatmentPlanId));
        }
        #endregion

        #region Workflow
        /// <summary>
        /// Moves the plan to the stage and adds the stage's steps (see HL7Segment). The cancel
        /// reason asked of the user, when given for this plan, is kept on the plan.
        /// </summary>
        public void ChangePatientTreatmentStage(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentStageId, bool bRecordStageChange, bool bAskCancelReason, string strComputerName, string strUserName, Dictionary<int, Tuple<int, string>> dictionary = null, int nApptId = 0, bool bAvoidSkipOnAdd = false)
        {
            // The stage change runs first with the logged user; any cancel reason is written
            // afterwards.
            new Workflow(Client).changePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTreatmentStageId, bRecordStageChange, Client.LoggedUserId, nApptId, strComputerName, strUserName, bAvoidSkipOnAdd);
            // The dictionary maps plan ids to a cancel reason id and comment; nothing is written
            // unless the reason was asked for and this plan has an entry.
            if (bAskCancelReason && dictionary != null && dictionary.TryGetValue(nPatientTreatmentPlanId, out Tuple<int, string> cancel))
            {
                update(nPatientTreatmentPlanId, "CancelReasonId = ?CancelReasonId, CancelComment = ?CancelComment", "?CancelReasonId", cancel.Item1, "?CancelComment", cancel.Item2);
            }
        }

        /// <summary>
        /// The cancel types of the appointment's plans that the trigger's stage (nTriggerType is the
        /// stage id, as appointments pass it) would change.
        /// </summary>
        public DataSet GetPlanCancelTypes(int nAppointmentId, int nPatientCommunicationControl_nTreatmentPlanID, int nTriggerType)
        {
            // The trigger stage is joined by id, and TreatmentPlanStages keeps only plans whose
            // template includes that stage. A plan id of 0 or less takes every plan linked to the
            // appointment; only stages with a PlanCancelType above 0 are returned.
            return Client.GetDataSet(@"SELECT PatientTreatmentPlans.PatientTreatmentPlanId, PatientTreatmentPlans.TreatmentPlanName, TreatmentStage.TreatmentStageId, TreatmentStage.PlanCancelType
                FROM PatientAppointmentProcedureOfInterests
                    INNER JOIN PatientTreatmentPlans ON (PatientTreatmentPlans.PatientTreatmentPlanId = PatientAppointmentProcedureOfInterests.PatientTreatmentPlanId)
                    INNER JOIN TreatmentStage ON (TreatmentStage.TreatmentStageId = ?TriggerType)
                    INNER JOIN TreatmentPlanStages ON (TreatmentPlanStages.TreatmentPlanId = PatientTreatmentPlans.TreatmentPlanId AND TreatmentPlanStages.TreatmentStageId = TreatmentStage.TreatmentStageId)
                WHERE PatientAppointmentProcedureOfInterests.PatientAppointmentId = ?ApptId AND PatientTreatmentPlans.DeletedUserId = 0
                    AND (?PlanId <= 0 OR PatientTreatmentPlans.PatientTreatmentPlanId = ?PlanId) AND TreatmentStage.PlanCancelType > 0",
                new Dictionary<string, object> { { "?ApptId", nAppointmentId }, { "?PlanId", nPatientCommunicationControl_nTreatmentPlanID }, { "?TriggerType", nTriggerType } });
        }

        /// <summary>
        /// The patient's plans for the communication control and, when asked, the procedures of
        /// interest.
        /// </summary>
        public DataSet GetForPatientCommunicationControl(int nPatientTreatmentPlanId, int nPatientId, bool bRefreshTreatmentPlans, bool bAddProcedureOfInterest)
        {
            DataSet ds = new DataSet();
            // Table names used here: PatientTreatmentPlans for the combo list,
            // PatientTreatmentPlan for the single plan, and ProceduresOfInterest.
            if (bRefreshTreatmentPlans) ds.AddDataTables(GetPatientIdForComboBox(nPatientId), "PatientTreatmentPlans");
            ds.AddDataTables(GetById(nPatientTreatmentPlanId), "PatientTreatmentPlan");
            if (bAddProcedureOfInterest) ds.AddDataTables(Client.PatientAppointmentProcedureOfInterests.GetForListViewProceduresOfInterest(nPatientId), "ProceduresOfInterest");
            return ds;
        }

        public void DeleteStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId)
        {
            // Matching on the plan too means a step id of another plan deletes nothing.
            Client.Execute("DELETE FROM PatientTPSteps WHERE PatientTPStepId = ?PatientTPStepId AND PatientTreatmentPlanId = ?PatientTreatmentPlanId",
                new Dictionary<string, object> { { "?PatientTPStepId", nTPStepId }, { "?PatientTreatmentPlanId", nPatientTreatmentPlanId } });
            // Passes -1, the same value SkipStepsAndAssignNextActionDate passes when its step is
            // not found in the plan.
            new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, -1);
        }

        public void SkipStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId)
        {
            // The logged user is recorded as having skipped the step.
            Client.PatientTPSteps.UpdateCompleted(nTPStepId, (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SKIPPED, Client.LoggedUserId);
            new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, -1);
        }

        public void PostponeStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId, DateTime dtEntryDate, int nPostponeReasonId)
        {
            // The step goes back to scheduled with the new date and postpone reason.
            Client.PatientTPSteps.UpdateInfo(nTPStepId, (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SCHEDULED, dtEntryDate, nPostponeReasonId);
            new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, -1);
        }

        /// <summary>
        /// Adds the step after the plan's last one, assigned to the logged user for today.
        /// </summary>
        public void AddStep(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId)
        {
            // The new step is assigned to the logged user and dated by the server clock.
            Client.PatientTPSteps.Insert(nPatientTreatmentPlanId, nTPStepId, Client.LoggedUserId, Client.JaltaLioClock.GetServerDateTime());
            new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, -1);
        }

        /// <summary>
        /// The steps go back to scheduled, for the user given.
        /// </summary>
        public void ResetStep(List<int> lstPatientTPStepIDs, int nAssignedToUserId)
        {
            // An empty list changes nothing. Unlike the other step methods, this one leaves the
            // plan's next action date as it is.
            foreach (int nPatientTPStepId in lstPatientTPStepIDs)
            {
                Client.PatientTPSteps.Update(nPatientTPStepId, (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SCHEDULED);
                Client.PatientTPSteps.UpdateAssignedToUserId(nPatientTPStepId, nAssignedToUserId);
            }
        }

        /// <summary>
        /// Skips the open steps before the given one, then takes the next action from there.
        /// </summary>
        public void SkipStepsAndAssignNextActionDate(int nPatientId, int nPatientTreatmentPlanId, int nTPStepId)
        {
            // The step ids come from PatientTPSteps, and their list order decides which steps
            // count as before.
            List<int> lstStepIds = Client.PatientTPSteps.GetIdsByPatientTreatmentPlanId(nPatientTreatmentPlanId);
            // IndexOf gives -1 when the step is not in the plan; Math.Max then makes the loop take
            // no steps.
            int nStepOn = lstStepIds.IndexOf(nTPStepId);
            // Example: ids 11, 12, 13 and 14 with nTPStepId 13 give index 2, so steps 11 and 12
            // are checked.
            foreach (int nStepId in lstStepIds.Take(Math.Max(nStepOn, 0)))
            {
                int nStatus = Convert.ToInt32(Client.PatientTPSteps.GetById(nStepId)["Status"]);
                // Only statuses 0, 1 and 4 are skipped; performed, already skipped and cleared
                // steps keep their status.
                if (nStatus == 0 || nStatus == 1 || nStatus == 4)
                    Client.PatientTPSteps.UpdateCompleted(nStepId, (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SKIPPED, Client.LoggedUserId);
            }
            // The found index, or -1, is passed on as the position to continue from.
            new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, nStepOn);
        }

        /// <summary>
        /// After a step is performed: a step that changes the stage moves the plan on, else the next
        /// action is taken from the following steps.
        /// </summary>
        public void AfterPerformStep(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentPlanId, int nPatientTPStepId, int nTreatmentStageId, string strComputerName, string strUserName)
        {
            // The stage moves only when the step names a stage, it differs from the plan's current
            // one, and the plan's template contains it.
            if (nTreatmentStageId > 0 && nTreatmentStageId != GetTreatmentStageIdById(nPatientTreatmentPlanId)
                && Client.TreatmentPlanStages.HasTreatmentPlanStage(nTreatmentPlanId, nTreatmentStageId))
            {
                ChangePatientTreatmentStage(nPatientId, nPatientTreatmentPlanId, nTreatmentStageId, true, false, strComputerName, strUserName);
            }
            else
            {
                // Continues one past the performed step's position; a step at position 2 passes 3.
                new Workflow(Client).assignNextActionDate(nPatientId, nPatientTreatmentPlanId, Client.LoggedUserId, Client.PatientTPSteps.GetStepOnByPatientTreatmentPlanId(nPatientTreatmentPlanId, nPatientTPStepId) + 1);
            }
        }

        /// <summary>
        /// What performing a step needs: the plan, the patient's quote and the step's appointment.
        /// </summary>
        public DataRow GetInfoForPerformStep(int nPatientId, int nPatientTreatmentPlanId, int nPatientQuoteId, int nStepApptId)
        {
            // The quote and appointment are joined on their ids alone, so either may be absent:
            // QuoteName is then empty and StepApptDate null. A plan id that does not belong to
            // nPatientId matches no row.
            return Client.GetDataRow(@"SELECT PatientTreatmentPlans.*, IFNULL(PatientQuotes.QuoteName, '') AS QuoteName, PatientAppointments.ApptDate AS StepApptDate
                FROM PatientTreatmentPlans
                    LEFT JOIN PatientQuotes ON (PatientQuotes.PatientQuoteId = ?PatientQuoteId)
                    LEFT JOIN PatientAppointments ON (PatientAppointments.ApptId = ?ApptId)
                WHERE PatientTreatmentPlans.PatientTreatmentPlanId = ?PatientTreatmentPlanId AND PatientTreatmentPlans.PatientId = ?PatientId",
                new Dictionary<string, object> { { "?PatientTreatmentPlanId", nPatientTreatmentPlanId }, { "?PatientId", nPatientId }, { "?PatientQuoteId", nPatientQuoteId }, { "?ApptId", nStepApptId } });
        }
        #endregion
    }
}
