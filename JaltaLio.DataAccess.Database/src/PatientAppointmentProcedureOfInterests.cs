/*
 * Maintains link rows between an appointment and procedure categories, each of which may carry a
 * patient treatment plan id, and builds procedure category pick lists for a patient. InsertHubInfo
 * follows the appointment's event type to a starter treatment plan and finds or creates the
 * patient's plan for it. It then adds a category-0 link to that plan, sets the plan on the
 * appointment, and calls Delete to drop every other link for the appointment.
 * GetPatientTreatmentPlanIdByPatientApptId reads back that category-0 link. The two list methods
 * fill a Description column in C# after their query, from the matching plan's name and entry date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Most methods run one parameterised statement through Client; InsertHubInfo chains lookups
    /// and writes across several other Client members as well as this class.
    /// </summary>
    public class PatientAppointmentProcedureOfInterests : DataAccessObject, IPatientAppointmentProcedureOfInterests
    {
        #region Fetch

        /// <summary> 
        /// GetByPatientApptId.
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet GetByPatientApptId(int nPatientAppointmentId)
        {
            // Stop SQL Injection.
            string strSql = @"SELECT DISTINCT patientappointmentprocedureofinterests.PatientTreatmentPlanId
                            FROM patientappointmentprocedureofinterests
                            WHERE patientappointmentprocedureofinterests.PatientAppointmentId = ?PatientAppointmentId";

            // DISTINCT returns each plan id once, even when several category links of the
            // appointment point to the same plan.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientAppointmentId"] = nPatientAppointmentId,
            };

            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary> 
        /// GetPatientTreatmentPlanIdByPatientApptId.
        /// </summary>
        /// <returns>int</returns>
        public int GetPatientTreatmentPlanIdByPatientApptId(int nPatientAppointmentId)
        {
            // Stop SQL Injection.
            string strSql = @"SELECT PatientTreatmentPlanId
                            FROM patientappointmentprocedureofinterests
                            WHERE patientappointmentprocedureofinterests.PatientAppointmentId = ?PatientAppointmentId
                                AND patientappointmentprocedureofinterests.ProcedureCategoryId = 0";

            // Reads only the category-0 link, which is the row InsertHubInfo writes for the plan
            // derived from the event type.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientAppointmentId"] = nPatientAppointmentId,
            };

            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary> 
        /// GetIdByPatientApptId.
        /// </summary>
        /// <returns>int</returns>
        public int GetIdByPatientApptId(int nPatientAppointmentId, int nProcedureCategoryId)
        {
            // Stop SQL Injection.
            string strSql = @"SELECT PatientAppointmentProcedureOfInterestId FROM patientappointmentprocedureofinterests WHERE PatientAppointmentId = ?PatientAppointmentId AND ProcedureCategoryId = ?ProcedureCategoryId";

            // Both the appointment id and the category id must match, so this finds the link for
            // one appointment and category pair.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?ProcedureCategoryId"] = nProcedureCategoryId,
                ["?PatientAppointmentId"] = nPatientAppointmentId,
            };

            return Client.GetValue<int>(strSql, parameters);
        }

        #endregion
        #region Insert

        /// <summary>
        /// Insert.
        /// </summary>
        /// <param name="nPatientAppointmentId"></param>
        /// <param name="nProcedureCategoryId"></param>
        /// <returns>int</returns>
        public int Insert(int nPatientAppointmentId, int nProcedureCategoryId)
        {
            // Adds a link with no treatment plan id; that column takes the table default and can
            // be set later through Update.
            string sql = @"INSERT INTO patientappointmentprocedureofinterests (PatientAppointmentId, ProcedureCategoryId) VALUES (?nPatientAppointmentId, ?nProcedureCategoryId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?nPatientAppointmentId"] = nPatientAppointmentId,
                ["?nProcedureCategoryId"] = nProcedureCategoryId,
            };

            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// InsertInfo.
        /// </summary>
        /// <param name="nPatientAppointmentId"></param>
        /// <param name="nProcedureCategoryId"></param>
        /// <param name="nPatientTreatmentPlanId"></param>
        /// <returns>int</returns>
        public int InsertInfo(int nPatientAppointmentId, int nProcedureCategoryId, int nPatientTreatmentPlanId)
        {
            string sql = @"INSERT INTO PatientAppointmentProcedureOfInterests (PatientAppointmentId, ProcedureCategoryId, PatientTreatmentPlanId) VALUES (?PatientAppointmentId, ?ProcedureCategoryId, ?PatientTreatmentPlanId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientAppointmentId"] = nPatientAppointmentId,
                ["?ProcedureCategoryId"] = nProcedureCategoryId,
                ["?PatientTreatmentPlanId"] = nPatientTreatmentPlanId,
            };

            // InsertHubInfo treats the value returned here as the new link's id and keeps that id
            // out of Delete.
            return Client.Execute(sql, parameters);
        }
        #endregion
        #region Update

        /// <summary>
        /// Update.
        /// </summary>
        /// <param name="nPatientAppointmentProcedureOfInterestId"></param>
        /// <param name="nPatientTreatmentPlanId"></param>
        public void Update(int nPatientAppointmentProcedureOfInterestId, int nPatientTreatmentPlanId)
        {
            // Changes the plan on a single link, found by its own id rather than by appointment.
            string sql = @"UPDATE patientappointmentprocedureofinterests SET PatientTreatmentPlanId=?nPatientTreatmentPlanId WHERE PatientAppointmentProcedureOfInterestId=?nPatientAppointmentProcedureOfInterestId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?nPatientAppointmentProcedureOfInterestId"] = nPatientAppointmentProcedureOfInterestId,
                ["?nPatientTreatmentPlanId"] = nPatientTreatmentPlanId
            };

            Client.Execute(sql, parameters);
        }

        #endregion
        #region Delete

        /// <summary>
        /// Delete.
        /// </summary>
        /// <param name="nPatientAppointmentId"></param>
        /// <param name="nIds"></param>
        public void Delete(int nPatientAppointmentId, List<int> nIds)
        {
            // Starting the list with 0 keeps the NOT IN list from being empty, which MySQL
            // rejects. For example, nIds [5, 9] gives "0, 5, 9", and an empty list gives "0",
            // which removes every link of the appointment except one with id 0.
            string strIds = "0";
            foreach (var nId in nIds)
            {
                strIds = strIds + ", " + nId.ToString();
            }

            // Removes each link of the appointment whose id is not in the kept list. The ids are
            // written into the SQL text as integer strings, while the appointment id is bound as a
            // parameter.
            string sql = @"DELETE FROM patientappointmentprocedureofinterests WHERE PatientAppointmentId=?nPatientAppointmentId AND PatientAppointmentProcedureOfInterestId NOT IN(" + strIds + ")";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?nPatientAppointmentId"] = nPatientAppointmentId
            };
            Client.Execute(sql, parameters);
        }
        #endregion

        #region Insert Hub Info

        /// <summary>
        /// Runs the full InsertHubInfo and discards the plan id it reports.
        /// </summary>
        public void InsertHubInfo(int nAppointmentId, int nPatientId, int nProviderId, int nFacilityId)
        {
            InsertHubInfo(nAppointmentId, nPatientId, nProviderId, nFacilityId, out int nAppointmentPatientTreatmentPlanId);
        }

        /// <summary>
        /// InsertHubInfo.
        /// </summary>
        /// <param name="nAppointmentId"></param>
        /// <param name="nPatientId"></param>
        /// <param name="nProviderId"></param>
        /// <param name="nFacilityId"></param>
        public void InsertHubInfo(int nAppointmentId, int nPatientId, int nProviderId, int nFacilityId, out int nAppointmentPatientTreatmentPlanId)
        {
            // Holds at most one id, the new category-0 link, so the Delete at the end removes
            // every other link of the appointment.
            List<int> nIds = new List<int>();

            // The chain runs appointment, event type, starter treatment plan, then the patient's
            // plan. A 0 at the event type or starter plan step leaves nPatientTreatmentPlanId at
            // 0.
            var nEventTypeId = Client.PatientAppointments.GetEventTypeIdById(nAppointmentId, true);
            var nPatientTreatmentPlanId = 0;
            if (nEventTypeId > 0)
            {
                var nStarterTreatmentPlanId = Client.EventType.GetTreatmentPlanIdById(nEventTypeId);
                if (nStarterTreatmentPlanId > 0)
                {
                    // Reuses the patient's existing plan for this treatment plan when one is
                    // found; a value below 1 means none was found.
                    nPatientTreatmentPlanId = Client.PatientTreatmentPlans.GetIdByPatientIdAndTreatmentPlanId(nPatientId, nStarterTreatmentPlanId, false);
                    if (nPatientTreatmentPlanId < 1)
                    {
                        // Creates the patient's plan from the starter treatment plan with the
                        // given provider and facility; the last three arguments are fixed values.
                        nPatientTreatmentPlanId = Client.PatientTreatmentPlans.Insert(nPatientId, nStarterTreatmentPlanId, nProviderId, nFacilityId, -2, "System", "Administrator");
                    }
                }
            }

            // With a plan, a category-0 link to it is added and the appointment's plan is set to
            // it; without one, the appointment's plan is reset to 0 and no link is added. For
            // example, event type 7 with starter plan 3, and no patient plan for 3, creates a
            // patient plan, say id 40. Id 40 is then linked and set on the appointment.
            if (nPatientTreatmentPlanId > 0)
            {
                var nPatientAppointmentProcedureOfInterestId = InsertInfo(nAppointmentId, 0, nPatientTreatmentPlanId);
                nIds.Add(nPatientAppointmentProcedureOfInterestId);
                Client.PatientAppointments.UpdatePatientTreatmentPlan(nAppointmentId, nPatientTreatmentPlanId);
            }
            else
            {
                Client.PatientAppointments.UpdatePatientTreatmentPlan(nAppointmentId, 0);
            }

            // The out value is 0 when no plan was derived, matching the 0 written to the
            // appointment.
            nAppointmentPatientTreatmentPlanId = nPatientTreatmentPlanId;

            // Runs last, after the new link exists, so the link being kept is already in place.
            // With an empty nIds, every link of the appointment is removed, including per-category
            // links added through Insert.
            Delete(nAppointmentId, nIds);
        }

        #endregion

        #region List

        /// <summary>
        /// Lists enabled categories flagged as procedures of interest, ordered by name, with GROUP
        /// BY collapsing them to one row per category. Each row carries the patient's plan for the
        /// category's treatment plan, but only when that plan is at its starter stage, not deleted
        /// and has Status 0 to 3. Checked is always 0 here.
        /// </summary>
        public DataSet GetForListViewProceduresOfInterest(int nPatientId)
        {
            string strSql = @"
                        SELECT procedurecategories.ProcedureCategoryId, procedurecategories.Name, '' As Description, 0 AS Checked,
                            patienttreatmentplans.TreatmentPlanName, patienttreatmentplans.EntryDate AS EntryDate
                        FROM procedurecategories
                            LEFT JOIN treatmentplans ON(procedurecategories.TreatmentPlanId = treatmentplans.TreatmentPlanId)
                            LEFT JOIN patienttreatmentplans ON(patienttreatmentplans.PatientId = ?PatientId  AND treatmentplans.TreatmentPlanId = patienttreatmentplans.TreatmentPlanId AND treatmentplans.startertreatmentstageid = patienttreatmentplans.treatmentstageid AND patienttreatmentplans.DeletedUserId = 0 AND patienttreatmentplans.Status IN(0, 1, 2, 3))
                        WHERE procedurecategories.Disabled = 0
                            AND procedurecategories.ProcedureOfInterest = 1
                        GROUP BY procedurecategories.ProcedureCategoryId
                        ORDER BY procedurecategories.Name;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientId"] = nPatientId
            };

            // The query returns Description as an empty placeholder column; the loop below fills
            // it in place on the rows that are returned.
            var set = Client.GetDataSet(strSql, parameters);

            if (set != null && set.Tables.Count > 0)
            {
                foreach (DataRow dr in set.Tables[0].Rows)
                {
                    string strDescription = "";
                    // A category with no matching patient plan keeps an empty Description. With a
                    // plan, Description is the plan name, followed by the entry date in
                    // parentheses in the current culture's short date format when EntryDate is
                    // set.
                    if (dr["TreatmentPlanName"] != DBNull.Value)
                    {
                        if (dr["EntryDate"] == DBNull.Value)
                        {
                            strDescription = string.Format("{0}", Convert.ToString(dr["TreatmentPlanName"]));
                        }
                        else
                        {
                            strDescription = string.Format("{0} ({1:d})", Convert.ToString(dr["TreatmentPlanName"]), Convert.ToDateTime(dr["EntryDate"]));
                        }
                    }

                    dr["Description"] = strDescription;
                }
            }

            return set;
        }

        /// <summary>
        /// Same list as GetForListViewProceduresOfInterest, but Checked holds the id of this
        /// appointment's link for the category, or 0 when there is none. A non-zero Checked
        /// therefore means the appointment already links to that category.
        /// </summary>
        public DataSet GetForListViewProceduresOfInterestByPatientAppointmentId(int nPatientId, int nPatientAppointmentId)
        {
            string strSql = @"
                        SELECT procedurecategories.ProcedureCategoryId, procedurecategories.Name, '' As Description, IFNULL(patientappointmentprocedureofinterests.PatientAppointmentProcedureOfInterestId, 0) AS Checked,
                            patienttreatmentplans.TreatmentPlanName, patienttreatmentplans.EntryDate AS EntryDate
                        FROM procedurecategories
                            LEFT JOIN patientappointmentprocedureofinterests ON(patientappointmentprocedureofinterests.PatientAppointmentId = ?PatientAppointmentId AND patientappointmentprocedureofinterests.ProcedureCategoryId = procedurecategories.ProcedureCategoryId)
                            LEFT JOIN treatmentplans ON(procedurecategories.TreatmentPlanId = treatmentplans.TreatmentPlanId)
                            LEFT JOIN patienttreatmentplans ON(patienttreatmentplans.PatientId = ?PatientId  AND treatmentplans.TreatmentPlanId = patienttreatmentplans.TreatmentPlanId AND treatmentplans.startertreatmentstageid = patienttreatmentplans.treatmentstageid AND patienttreatmentplans.DeletedUserId = 0 AND patienttreatmentplans.Status IN(0, 1, 2, 3))
                        WHERE procedurecategories.Disabled = 0
                            AND procedurecategories.ProcedureOfInterest = 1
                        GROUP BY procedurecategories.ProcedureCategoryId
                        ORDER BY procedurecategories.Name;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                ["?PatientAppointmentId"] = nPatientAppointmentId,
                ["?PatientId"] = nPatientId
            };

            // The query result is returned even when it is null or has no tables; the Description
            // loop runs only when a first table exists.
            var set = Client.GetDataSet(strSql, parameters);

            if (set != null && set.Tables.Count > 0)
            {
                foreach (DataRow dr in set.Tables[0].Rows)
                {
                    string strDescription = "";
                    // Filled the same way as in GetForListViewProceduresOfInterest: empty without
                    // a plan name, the name alone without an entry date, otherwise the name with
                    // its short date.
                    if (dr["TreatmentPlanName"] != DBNull.Value)
                    {
                        if (dr["EntryDate"] == DBNull.Value)
                        {
                            strDescription = string.Format("{0}", Convert.ToString(dr["TreatmentPlanName"]));
                        }
                        else
                        {
                            strDescription = string.Format("{0} ({1:d})", Convert.ToString(dr["TreatmentPlanName"]), Convert.ToDateTime(dr["EntryDate"]));
                        }
                    }

                    dr["Description"] = strDescription;
                }
            }

            return set;
        }

        #endregion
    }
}
