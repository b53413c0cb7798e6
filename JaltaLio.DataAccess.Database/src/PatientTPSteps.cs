/*
 * Reads and writes the per-plan step rows of PatientTPSteps, joined as needed with TreatmentSteps,
 * Users, PatientTreatmentPlans, Patients and related tables. Each method builds MySQL text, fills
 * a dictionary of ?-prefixed named parameters, and hands both to Client through GetDataSet,
 * GetDataRow, GetValue or Execute. Step status is stored as an integer, and most filters and bulk
 * updates select rows by sets of these codes. OrderNum is the order of steps within a plan: the
 * scheduling Insert overload appends at count plus one, Delete closes the gap it leaves, and the
 * list and position queries sort by it. Some methods call back through Client.PatientTPSteps and
 * Client.PatientTreatmentPlans rather than directly on this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using JaltaLio.Definitions;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data-access object for patient treatment-plan steps; it keeps no fields of its own, and all
    /// state lives in the database reached through the inherited Client.
    /// </summary>
    public class PatientTPSteps : DataAccessObject, IPatientTPSteps
    {

        /// <summary>
        /// Builds the step grid for one plan, either filtered to one stage and stage-step type
        /// through TreatmentStageSteps or listing every step of the plan, ordered by OrderNum. Each
        /// row also carries the plan's next action date as a constant NextActionDate column, or an
        /// empty string when it can't be shown. When bDisplayByStage is false, the stage id and
        /// type are still added as parameters but the query text never refers to them.
        /// </summary>
        public DataSet GetByPatientTreatmentPlanIdForListView(int nPatientTreatmentPlanId, int nTreatmentStageId, int nStageStepsType, bool bDisplayByStage)
        {

            int nNextStepId = 0;
            // Default used only if the plan row is missing; in that case nNextStepId stays 0, so
            // this value is never shown.
            DateTime dtNextActionDate = Client.JaltaLioClock.GetServerDateTime();
            DataRow row = Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
            String nextActionDate = "";

            // A null row means the plan was not found; the method still runs the query and returns
            // the steps with an empty NextActionDate.
            if (row != null)
            {
                nNextStepId = Convert.ToInt32(row["treatmentstepid"]);
                dtNextActionDate = Convert.ToDateTime(row["nextactiondate"]);
            }

            // The date is shown only when the plan points at a step and that step still resolves
            // through GetDetailById. For example, treatmentstepid 0, or an id whose step was
            // deleted, leaves nextActionDate as "".
            if (nNextStepId > 0 && Client.PatientTPSteps.GetDetailById(nNextStepId) != null)
            {
                // ToShortDateString follows the current culture, so the text passed to SQL and
                // echoed back in every row depends on the client's regional settings.
                nextActionDate = dtNextActionDate.ToShortDateString();
            }

            String query = "";
            if (bDisplayByStage)
            {
                // Comma joins with the WHERE equalities act as inner joins, so a step whose
                // TreatmentSteps row is missing, or which is not listed in TreatmentStageSteps for
                // this stage and type, is left out. Users are left-joined so that unassigned or
                // not-yet-performed steps still appear, and IFNULL turns missing user names into
                // empty strings.
                query = "SELECT " +
                            "PTPS.PatientTPStepID, " +
	                        "TS.StepName, " +
	                        "TS.DisplayName, " +
	                        "TS.StepType," +
	                        "PTPS.Status, " +
	                        "PTPS.ActionDate, " +
	                        "PUser.LastName AS ActionLastName, " +
	                        "PUser.FirstName AS ActionFirstName, " +
	                        "IFNULL(PUser.UserName, '') AS ActionUserName," +
	                        "IFNULL(AUser.LastName, '') AS AssignedLastName, " +
	                        "IFNULL(AUser.FirstName, '') AS AssignedFirstName, " +
	                        "IFNULL(AUser.UserName, '') AS AssignedUserName, " +
	                        "TS.StepCategory, " +
	                        "PTPS.OrderNum," +
	                        "ObjectId," +
	                        "ObjectId2," +
	                        "TS.TreatmentStageId," +
	                        "Message," +
	                        "ApptId," +
                            "?NextActionDate AS NextActionDate" +
                        " FROM (PatientTPSteps PTPS, TreatmentSteps TS, TreatmentStageSteps TSS )" +
                            " LEFT JOIN Users PUser ON PUser.UserId = PTPS.ActionUserId" +
                            " LEFT JOIN Users AUser ON AUser.UserId = PTPS.AssignedToUserId" +
                        " WHERE PTPS.PatientTreatmentPlanID = ?patienttreatmentplanid " +
                            " AND TS.TreatmentStepId = PTPS.TreatmentStepId" +
                            " AND PTPS.TreatmentStepId = TSS.treatmentstepid" +
                            " AND TSS.treatmentstageid = ?TreatmentStageId" +
                            " AND TSS.type = ?StageStepsType"+
                        " ORDER BY PTPS.OrderNum;";
            }
            else
            {
                // Same column list as the by-stage query, without the TreatmentStageSteps join, so
                // every step of the plan with a matching TreatmentSteps row is returned.
                query = "SELECT" +
	                        " PTPS.PatientTPStepID, " +
	                        "TS.StepName, " +
	                        "TS.DisplayName, " +
	                        "TS.StepType," +
	                        "PTPS.Status, " +
	                        "PTPS.ActionDate, " +
	                        "PUser.LastName AS ActionLastName, " +
	                        "PUser.FirstName AS ActionFirstName, " +
	                        "IFNULL(PUser.UserName, '') as ActionUserName," +
	                        "IFNULL(AUser.LastName, '') AS AssignedLastName," +
	                        "IFNULL(AUser.FirstName, '') AS AssignedFirstName, " +
	                        "IFNULL(AUser.UserName, '') as AssignedUserName, " +
	                        "TS.StepCategory, " +
	                        "PTPS.OrderNum," +
	                        "ObjectId," +
	                        "ObjectId2," +
	                        "TreatmentStageId," +
	                        "Message," +
	                        "ApptId," +
                            "?NextActionDate AS NextActionDate" +
                        " FROM (PatientTPSteps PTPS, TreatmentSteps TS)" +
                            " LEFT JOIN Users PUser ON PUser.UserId = PTPS.ActionUserId" +
                            " LEFT JOIN Users AUser ON AUser.UserId = PTPS.AssignedToUserId" +
                        " WHERE PTPS.PatientTreatmentPlanID = ?patienttreatmentplanid AND TS.TreatmentStepId = PTPS.TreatmentStepId" +
                        " ORDER BY PTPS.OrderNum";
            }
            
                        
            // Keys must match the ?names in the query text exactly, because the values are bound
            // by name.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId },
                { "?TreatmentStageId", nTreatmentStageId },
                { "?StageStepsType", nStageStepsType},
                { "?NextActionDate", nextActionDate }
            };

            return Client.GetDataSet(query, parameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
         
        }
        /// <summary>
        /// Get the Information of all active treatment pathways
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllTreatmentPathwayActive()
        {
            // Returns one row per distinct patient and plan pair that has at least one step in
            // status 0, 1 or 4, skipping plans or patients whose DeletedUserId is not 0; GROUP BY
            // collapses the many matching steps of a plan into that single row.
            string query = "SELECT PatientTreatmentPlans.patientid, PatientTreatmentPlans.patienttreatmentplanid\r\n" +
                                "FROM PatientTPSteps \r\n" +
                                    "INNER JOIN PatientTreatmentPlans ON PatientTPSteps.patienttreatmentplanid = PatientTreatmentPlans.patienttreatmentplanid\r\n" +
                                    "INNER JOIN Patients ON PatientTreatmentPlans.PatientId = Patients.PatientId\r\n" +
                                "WHERE PatientTPSteps.Status IN (0,1,4)\r\n" +
                                    "AND PatientTreatmentPlans.deleteduserid = 0\r\n" +
                                    "AND Patients.deleteduserid = 0\r\n" +
                                "GROUP BY PatientTreatmentPlans.patientid, PatientTreatmentPlans.patienttreatmentplanid";

            // The query takes no inputs, but an empty dictionary is still passed so this
            // GetDataSet overload, the one that accepts a timeout, can be used.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {};

            return Client.GetDataSet(query, parameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataSet GetPendingSteps()
        {
            // Finds steps the process should act on now: automatic steps (StepType > 0 and
            // AutomaticallyPerform set), or manual steps (StepType 0) flagged SkipManualStep whose
            // ActionDate plus SkipManualStepAfterValue days has passed. Only ActionDates from
            // seven days before today up to the end of today are considered. For example, with
            // today D, a manual step dated D-5 with a 3-day value qualifies because D-2 has
            // passed, but one dated D-2 does not until D+1. Several IFNULL columns have no alias.
            string query = "SELECT " +
                                "PatientTPSteps.PatientTPStepID, " +
                                "TreatmentSteps.StepName, " +
                                "TreatmentSteps.DisplayName,\r\n" +
                                "TreatmentSteps.StepType,\r\n" +
                                "TreatmentSteps.SkipManualStep,\r\n" +
                                "PatientTPSteps.Status,\r\n" +
                                "PatientTPSteps.ActionDate, " +
                                "PUser.LastName,\r\n" +
                                "PUser.FirstName, " +
                                "IFNULL(PUser.UserName, ''), " +
                                "IFNULL(AUser.LastName, ''), " +
                                "IFNULL(AUser.FirstName, ''),\r\n" +
                                "IFNULL(AUser.UserName, ''), " +
                                "TreatmentSteps.StepCategory, " +
                                "PatientTPSteps.patienttreatmentplanid,\r\n" +
                                "PatientTreatmentPlans.treatmentplanid,\r\n" +
                                "Patients.PatientId,\r\n" +
                                "TreatmentSteps.ObjectId,\r\n" +
                                "TreatmentSteps.ObjectId2,\r\n" +
                                "TreatmentSteps.ChangePlanStatus,\r\n" +
                                "TreatmentSteps.TreatmentStageId,\r\n" +
                                "PatientTPSteps.assignedtouserid,\r\n" +
                                "TreatmentSteps.Message,\r\n" +
                                "PatientTPSteps.ApptId,\r\n" +
                                "PatientPersonalInfo.email as PatientEmail,\r\n" +
                                "PatientConsent.Email as ConsentEmail,\r\n" +
                                "PatientConsent.emailotherinfo\r\n" +
                            "FROM PatientTPSteps\r\n" +
                                "LEFT JOIN PatientTreatmentPlans ON PatientTPSteps.PatientTreatmentPlanId=PatientTreatmentPlans.PatientTreatmentPlanId\r\n" +
                                "LEFT JOIN Patients ON PatientTreatmentPlans.PatientId=Patients.PatientId\r\n" +
                                "LEFT JOIN TreatmentSteps ON TreatmentSteps.TreatmentStepId=PatientTPSteps.TreatmentStepId\r\n" +
                                "LEFT JOIN Users PUser ON PUser.UserId=PatientTPSteps.ActionUserId\r\n" +
                                "LEFT JOIN Users AUser ON AUser.UserId=PatientTPSteps.AssignedToUserId\r\n" +
                                "LEFT JOIN PatientPersonalInfo on Patients.patientid = PatientPersonalInfo.patientid\r\n" +
                                "LEFT JOIN PatientConsent on Patients.patientid = PatientConsent.patientid\r\n" +
                            "WHERE PatientTPSteps.Status IN (1,4)\r\n" +  // PERFORMED_SCHEDULED or SCHEDULED
                                "AND ((TreatmentSteps.AutomaticallyPerform AND TreatmentSteps.StepType > 0)\r\n" +
                                    "OR (TreatmentSteps.StepType = 0 AND TreatmentSteps.SkipManualStep = 1\r\n" +
                                        "AND NOW() >= ADDDATE(PatientTPSteps.ActionDate, INTERVAL TreatmentSteps.SkipManualStepAfterValue DAY)\r\n" +
                                    ")\r\n" +
                                ")\r\n" +
                                "AND Patients.DeletedUserId = 0\r\n" +
                                "AND PatientTreatmentPlans.DeletedUserId = 0\r\n" +
                                "AND PatientTPSteps.ActionDate >= ADDDATE(CURDATE(), INTERVAL -7 DAY) AND PatientTPSteps.ActionDate < ADDDATE(CURDATE(), INTERVAL 1 DAY)\r\n" +
                            "ORDER BY PatientTPSteps.PatientTPStepID";

            // NOW() and CURDATE() use the database server's clock, so the window is set by the
            // server, not the client; this call passes no explicit timeout.
            return Client.GetDataSet(query);
        }

        /// <summary>
        /// Returns one step joined with its TreatmentSteps template, including scheduling fields
        /// such as DaysAfter, DaysRelation and AssignedToId. GetByPatientTreatmentPlanIdForListView
        /// treats a null result as "no such step".
        /// </summary>
        public DataRow GetDetailById(int nPatientTPStepID)
        {
            string query = "SELECT PatientTPSteps.PatientTPStepID, TreatmentSteps.TreatmentStepId, TreatmentSteps.StepName, TreatmentSteps.DisplayName, TreatmentSteps.StepType, TreatmentSteps.ObjectId, PatientTPSteps.Status, PatientTPSteps.ActionDate, TreatmentSteps.DaysAfter, TreatmentSteps.DaysRelation, TreatmentSteps.AssignedToId, TreatmentSteps.ChangePlanStatus, TreatmentSteps.TreatmentStageId, TreatmentSteps.ObjectId2, treatmentsteps.automaticallyperform, PatientTPSteps.PatientTreatmentPlanId, TreatmentSteps.Message, PatientTPSteps.ApptId, PatientTPSteps.assignedtouserid FROM PatientTPSteps, TreatmentSteps WHERE PatientTPStepID=?patienttpstepid AND TreatmentSteps.TreatmentStepId=PatientTPSteps.TreatmentStepId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttpstepid", nPatientTPStepID }
            };

            return Client.GetDataRow(query, parameters);
        }

        public DataSet GetAllByPatientTreatmentPlanId(int nPatientTreatmentPlanId)
        {
            // Returns id, type and status of every step in the plan in OrderNum order. The Users
            // joins add no columns, while the TreatmentSteps comma join drops steps without a
            // template.
            string query = "SELECT PatientTPSteps.PatientTPStepID, TreatmentSteps.StepType, PatientTPSteps.Status FROM (PatientTPSteps, TreatmentSteps) LEFT JOIN Users PUser ON PUser.UserId=PatientTPSteps.ActionUserId LEFT JOIN Users AUser ON AUser.UserId=PatientTPSteps.AssignedToUserId WHERE PatientTPSteps.PatientTreatmentPlanID=?patienttreatmentplanid AND TreatmentSteps.TreatmentStepId=PatientTPSteps.TreatmentStepId ORDER BY OrderNum";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId }
            };

            return Client.GetDataSet(query, parameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
        }

        public DataRow GetNextByPatientTreatmentPlanId(int nPatientTreatmentPlanID)
        {
            // Picks the single scheduled step (status 1 or 4) with the earliest ActionDate. If
            // several steps share that date, LIMIT 1 takes whichever row the server returns first.
            string query = "SELECT patienttpstepid, actiondate FROM PatientTPSteps WHERE PatientTreatmentPlanID=?nPatientTreatmentPlanID AND Status IN (1,4) ORDER BY ActionDate LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nPatientTreatmentPlanID", nPatientTreatmentPlanID }
            };

            return Client.GetDataRow(query, parameters);
        }


        public DataRow GetById(int nPatientTPStepID)
        {
            // Returns the raw PatientTPSteps row with every column; GetAssignedToUserIdById reads
            // assignedtouserid from it.
            string query = "SELECT * FROM PatientTPSteps WHERE PatientTPStepID=?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttpstepid", nPatientTPStepID }
            };

            return Client.GetDataRow(query, parameters);
        }

        public DataRow GetPatientIdAndPatientTreatmentPlanIdById(int nPatientTPStepID)
        {
            // The inner join means a step whose plan row no longer exists yields no row, even if
            // the step itself exists.
            string query = @"SELECT Steps.PatientTreatmentPlanId, ptp.PatientId FROM PatientTPSteps AS Steps
                INNER JOIN PatientTreatmentPlans AS ptp ON ptp.PatientTreatmentPlanId = Steps.PatientTreatmentPlanId
                WHERE Steps.PatientTPStepID = ?PatientTPStepID";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientTPStepID", nPatientTPStepID }
            };

            return Client.GetDataRow(query, parameters);
        }
        public int GetAssignedToUserIdById(int nPatientTPStepID)
        {
            // Reuses GetById and returns 0 when the step is not found, so callers can't tell a
            // missing step from one with AssignedToUserId 0.
            DataRow row = GetById(nPatientTPStepID);
            if (row != null)
                return Convert.ToInt32(row["assignedtouserid"]);
            return 0;
        }

        public int GetCountByPatientTreatmentPlanId(int nPatientTreatmentPlanID)
        {
            // Counts every step of the plan whatever its status; the scheduling Insert overload
            // adds 1 to this count to place a new step last.
            string query = "SELECT COUNT(*) as count FROM PatientTPSteps WHERE PatientTreatmentPlanID=?patienttreatmentplanid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanID }
            };
            return Client.GetValue<int>(query, parameters);
        }

        public int GetUserIdByLastStepCompleted(int nPatientTreatmentPlanId)
        {
            // Takes the ActionUserId of the most recently performed step (by DatePerformed) among
            // steps with status 2 that were not performed automatically (AutomaticallyPerformed =
            // 0).
            string query = "SELECT PatientTPSteps.actionUserId \r\n" +
                            "FROM PatientTPSteps \r\n" +
                            "WHERE PatientTPSteps.PatientTreatmentPlanId = ?patienttreatmentplanid \r\n" +
                            "AND PatientTPSteps.STATUS = 2\r\n" +
                            "AND PatientTPSteps.AutomaticallyPerformed = 0\r\n" +
                            "ORDER BY datePerformed DESC LIMIT 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId }
            };
            return Client.GetValue<int>(query, parameters);

        }
        

        public int GetStepOnByPatientTreatmentPlanId(int nPatientTreatmentPlanId, int nPatientTPStepId)
        {
            // Uses the same filter and OrderNum order as GetIdsByPatientTreatmentPlanId, so the
            // returned position indexes into that list.
            string query = "SELECT PatientTPSteps.PatientTPStepID FROM (PatientTPSteps, TreatmentSteps) LEFT JOIN Users PUser ON PUser.UserId=PatientTPSteps.ActionUserId LEFT JOIN Users AUser ON AUser.UserId=PatientTPSteps.AssignedToUserId WHERE PatientTPSteps.PatientTreatmentPlanID=?patienttreatmentplanid AND TreatmentSteps.TreatmentStepId=PatientTPSteps.TreatmentStepId ORDER BY OrderNum";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId }
            };

            // Starts at -1 and is incremented before each comparison, so the first row is position
            // 0. For example, with step ids 15, 9, 22 in order and nPatientTPStepId 22, the count
            // goes 0, 1, 2 and the method returns 2.
            int nStepOn = -1;

            DataSet ds = Client.GetDataSet(query, parameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    nStepOn++;
                    if (Convert.ToInt32(row["PatientTPStepID"]) == nPatientTPStepId)
                        return nStepOn;
                }
            }
            // Reached when the id is not among the plan's steps or no data set came back.
            return -1;
        }

        public List<int> GetIdsByPatientTreatmentPlanId(int nPatientTreatmentPlanId)
        {
            // Returned empty rather than null when the plan has no steps or the query yields no
            // table.
            List<int> ids = new List<int>();
            string query = "SELECT PatientTPSteps.PatientTPStepID FROM (PatientTPSteps, TreatmentSteps) LEFT JOIN Users PUser ON PUser.UserId=PatientTPSteps.ActionUserId LEFT JOIN Users AUser ON AUser.UserId=PatientTPSteps.AssignedToUserId WHERE PatientTPSteps.PatientTreatmentPlanID=?patienttreatmentplanid AND TreatmentSteps.TreatmentStepId=PatientTPSteps.TreatmentStepId ORDER BY OrderNum";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patienttreatmentplanid", nPatientTreatmentPlanId }
            };
            DataSet ds = Client.GetDataSet(query, parameters, commandTimeout: DataAccessObject.DEFAULT_TIMEOUT);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                    ids.Add(Convert.ToInt32(row["PatientTPStepID"]));
            }
            return ids;
        }

        public bool Exists(int nPatientId, int nPatientTreatmentPlanId, int nTreatmentStageId, int nTreatmentStepId)
        {
            // Counts steps using this treatment step in the patient's other plans at the same
            // stage. The current plan is excluded by the != test, and only plans that are not
            // deleted and have status 0 to 3 are counted.
            string query = " SELECT " +
                                "count(*) as count\r\n" +
                            "FROM\r\n" +
                                "PatientTreatmentPlans \r\n" +
                                "JOIN PatientTPSteps\r\n" +
                                    "ON PatientTreatmentPlans.patienttreatmentplanid = PatientTPSteps.patienttreatmentplanid\r\n" +
                            "WHERE PatientTreatmentPlans.Patientid = ?PatientId \r\n" +
                                "AND PatientTreatmentPlans.PatientTreatmentPlanId != ?PatientTreatmentPlanId\r\n" +
                                "AND PatientTreatmentPlans.treatmentstageid = ?TreatmentStageId\r\n" +
                                "AND PatientTreatmentPlans.DeletedUserId = 0 \r\n" +
                                "AND PatientTreatmentPlans.Status IN (0, 1, 2, 3)\r\n" +
                                "AND PatientTPSteps.TreatmentStepId = ?TreatmentStepId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientId", nPatientId },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "?TreatmentStageId", nTreatmentStageId },
                { "?TreatmentStepId", nTreatmentStepId }
            };

            // Any count above zero is true; a count of 0 is false.
            return (Client.GetValue<int>(query, parameters) > 0);
        }

        public int Insert(int nPatientTreatmentPlanID, int nTreatmentStepID, int nOrderNum, int nApptId)
        {
            // Creates a step with only plan, template, order, appointment and CreatedDate set;
            // status, dates and users are left to the table defaults until a later update.
            string query = "INSERT INTO PatientTPSteps (PatientTreatmentPlanId, TreatmentStepId, OrderNum, ApptId, CreatedDate) VALUES (?id,?treatmentstepid,?ordernum, ?ApptId, NOW())";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?id", nPatientTreatmentPlanID},
                 {"?treatmentstepid", nTreatmentStepID},
                  {"?ordernum", nOrderNum},
                   {"?ApptId", nApptId}
            };

            // The scheduling Insert overload uses this return value as the new PatientTPStepID for
            // its follow-up updates.
            return Client.Execute(query, parameters);
        }

        public int Insert(int nPatientTreatmentPlanId, int nTreatmentStepId, int nAssignedUserId, DateTime dtAction)
        {
            // Places the new step after all existing ones: a plan with 4 steps gets OrderNum 5.
            // The id returned here is needed before the two updates below can target the row, so
            // the insert must come first.
            int nPatientTPStepId = Insert(nPatientTreatmentPlanId, nTreatmentStepId, Client.PatientTPSteps.GetCountByPatientTreatmentPlanId(nPatientTreatmentPlanId) + 1, 0);
            Client.PatientTPSteps.UpdateAssignedToUserId(nPatientTPStepId, nAssignedUserId);
            // Marks the step scheduled. UpdateInfo writes dtAction into both ActionDate and
            // DatePerformed and records the logged-in user as ActionUserId, with postpone reason
            // 0.
            Client.PatientTPSteps.UpdateInfo(nPatientTPStepId, (int)(ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SCHEDULED), dtAction, 0);

            return nPatientTPStepId;
        }

        public void Update(int nPatientTPStepID, int nStatus)
        {
            // Sets both dates to the server's NOW() and credits the change to Client.LoggedUserId,
            // whatever status is passed.
            string query = "UPDATE PatientTPSteps SET Status = ?status, ActionDate = NOW(), DatePerformed = NOW(), ActionUserId = ?userid WHERE PatientTPStepID = ?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?status", nStatus},
                {"?userid", Client.LoggedUserId},
                {"?patienttpstepid", nPatientTPStepID}
            };

            Client.Execute(query, parameters);
        }

        public void UpdateAction(int nPatientTPStepID, DateTime dtAction)
        {
            // Changes only ActionDate; status, DatePerformed and ActionUserId stay as they were.
            string query = "UPDATE PatientTPSteps SET ActionDate = ?actiondate WHERE PatientTPStepID = ?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?actiondate", dtAction},
                {"?dateperformed", dtAction},
                {"?patienttpstepid", nPatientTPStepID}
            };

            Client.Execute(query, parameters);
        }

        public void UpdateInfo(int nPatientTPStepID, int nStatus, DateTime dtAction, int nPostponeReasonId)
        {
            // Overwrites status, both dates with the same dtAction, the postpone reason and the
            // acting user in one statement, so a reschedule and a status change are recorded
            // together.
            string query = "UPDATE PatientTPSteps SET Status=?status, ActionDate=?actiondate, DatePerformed=?dateperformed, PostponeId=?postponereasonid, ActionUserId=?userid WHERE PatientTPStepID=?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?status", nStatus},
                {"?actiondate", dtAction},
                {"?dateperformed", dtAction},
                {"?postponereasonid", nPostponeReasonId},
                {"?userid", Client.LoggedUserId},
                {"?patienttpstepid", nPatientTPStepID}
            };

            Client.Execute(query, parameters);
        }

        public void UpdateCompleted(int nPatientTPStepID, int nStatus, int nUserId)
        {
            // Unlike Update, the acting user is passed in rather than taken from
            // Client.LoggedUserId, and the row is flagged with STEPSTATUS_AUTOCOMPLETED.YES in
            // AutomaticallyPerformed, the column that GetUserIdByLastStepCompleted filters on.
            string query = "UPDATE PatientTPSteps SET Status = ?status, ActionDate = NOW(), DatePerformed = NOW(), ActionUserId = ?userid, AutomaticallyPerformed = ?AutomaticallyPerformed WHERE PatientTPStepID = ?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?status", nStatus},
                {"?userid", nUserId},
                {"?patienttpstepid", nPatientTPStepID},
                {"?AutomaticallyPerformed", (int)ENUM.STEPSTATUS_AUTOCOMPLETED.YES}
            };

            Client.Execute(query, parameters);
        }

        public void UpdateOrder(int nPatientTreatmentPlanId, int nTreatmentStepId, int nOrderNum)
        {
            // The nTreatmentStepId argument is matched against the PatientTPStepId column, so
            // callers pass the patient step's own id; the plan id check only limits the update to
            // that plan.
            string query = "UPDATE PatientTPSteps SET OrderNum = ?OrdenNum WHERE PatientTreatmentPlanID = ?PatientTreatmentPlanId AND PatientTPStepId = ?TreatmentStepId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId },
                { "?TreatmentStepId", nTreatmentStepId },
                { "?OrdenNum",nOrderNum }
            };

            Client.Execute(query, parameters);
        }

        public void UpdateMarkAsSkipped(int nPatientTreatmentPlanID, int nUserId)
        {
            // Sets status 3 on every step of the plan except those in status 2 or 5, using the
            // server's NOW() for both dates and the given user as the actor.
            string query = "UPDATE PatientTPSteps SET Status = ?status, ActionDate = NOW(), DatePerformed = NOW(), ActionUserId = ?userid WHERE PatientTreatmentPlanID = ?patienttreatmentplanid AND Status NOT IN (2, 5)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?status", 3},
                { "?userid", nUserId},
                {"?patienttreatmentplanid", nPatientTreatmentPlanID}
            };

            Client.Execute(query, parameters);
        }

        public void UpdateSkipRemaining(int nPatientTreatmentPlanId)
        {
            // Moves only open steps (status 0, 1 or 4) to the skipped status; steps already in any
            // other status keep their status and dates.
            string query = "UPDATE PatientTPSteps SET Status = ?Status, ActionDate = NOW(), DatePerformed = NOW(), ActionUserId = ?ActionUserId WHERE PatientTreatmentPlanID = ?PatientTreatmentPlanId AND Status IN (0, 1, 4)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Status", (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_SKIPPED },
                { "?ActionUserId", Client.LoggedUserId },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId }
            };

            Client.Execute(query, parameters);
        }

        public void UpdateCleared(int nPatientTreatmentPlanId)
        {
            // Same selection as UpdateSkipRemaining, but sets the cleared status.
            string query = "UPDATE PatientTPSteps SET Status = ?Status, ActionDate = NOW(), DatePerformed = NOW(), ActionUserId = ?ActionUserId WHERE PatientTreatmentPlanID = ?PatientTreatmentPlanId AND Status IN (0, 1, 4)";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Status", (int)JaltaLio.Definitions.ENUM.TPSTEP_STATUS.TPSTEP_STATUS_CLEARED },
                { "?ActionUserId", Client.LoggedUserId },
                { "?PatientTreatmentPlanId", nPatientTreatmentPlanId }
            };

            Client.Execute(query, parameters);
        }

        public void UpdateAssignedToUserId(int nPatientTPStepID, int nAssignedToUserId)
        {
            // Changes only the assignee; status and dates are untouched.
            string query = "UPDATE PatientTPSteps SET AssignedToUserId=?assignedtouserid WHERE PatientTPStepID=?patienttpstepid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?assignedtouserid", nAssignedToUserId},
                {"?patienttpstepid", nPatientTPStepID}
            };

            Client.Execute(query, parameters);
        }

        public void Delete(int nPatientTreatmentPlanID, int nTreatmentStepID, int nOrderNum)
        {
            // Removes the step, then shifts later steps down by one so OrderNum stays contiguous.
            // This holds only if nOrderNum is the deleted step's own OrderNum.
            delete(nPatientTreatmentPlanID, nTreatmentStepID);
            updateOrderNum(nPatientTreatmentPlanID, nOrderNum);
        }

        private void delete(int nPatientTreatmentPlanID, int nTreatmentStepID)
        {
            // As in UpdateOrder, the nTreatmentStepID argument is compared with PatientTPStepId,
            // so it must be the patient step's id; the plan id guards against deleting a step of
            // another plan.
            string query = "DELETE FROM PatientTPSteps WHERE PatientTPStepId=?treatmentstepid AND PatientTreatmentPlanID=?patienttreatmentplanid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?treatmentstepid", nTreatmentStepID},
                {"?patienttreatmentplanid", nPatientTreatmentPlanID}
            };

            Client.Execute(query, parameters);
        }
        private void updateOrderNum(int nPatientTreatmentPlanID, int nOrderNum)
        {
            // Closes the gap left by a removed step. For example, with orders 1 to 5 and nOrderNum
            // 3, rows 4 and 5 become 3 and 4, while rows at or below 3 are unchanged.
            string query = "UPDATE PatientTPSteps SET OrderNum=OrderNum-1 WHERE OrderNum>?ordernum AND PatientTreatmentPlanID=?patienttreatmentplanid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?patienttreatmentplanid", nPatientTreatmentPlanID},
                 {"?ordernum", nOrderNum}
            };

            Client.Execute(query, parameters);
        }


    }
}
