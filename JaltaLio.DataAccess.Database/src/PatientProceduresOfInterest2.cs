/*
 * Records which procedure categories a patient is interested in (table
 * patientproceduresofinterest2) and links them to appointments and patient treatment plans. The
 * simple methods each build one SQL statement with "?name" placeholders and pass it, with a
 * matching parameter dictionary, to Client. The two Update overloads combine these methods with
 * other Client services. The appointment overload resolves or creates a treatment plan and links
 * procedure-of-interest rows to the appointment. It then passes the ids it kept to a final delete
 * for that appointment. The list overload removes unselected categories and adds newly selected
 * ones. Both check existence before inserting, so a patient and category pair is added only when
 * absent.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientProceduresOfInterest2 : DataAccessObject, IPatientProceduresOfInterest2
    {
        /// <summary>
        /// EntryDate comes from the database's NOW(), so it uses the database server's clock. No
        /// duplicate check happens here; callers test ExistsByPatientAndProcedureCategory first.
        /// The int from Client.Execute is returned unchanged.
        /// </summary>
        public int Insert(int nPatientId, int nProcedureCategoryId)
        {
            string strSQL = @"INSERT INTO patientproceduresofinterest2 (patientid, ProcedureCategoryId, EntryDate) VALUES (?patientid, ?ProcedureCategoryId, NOW())";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?ProcedureCategoryId", nProcedureCategoryId }
                };

            return Client.Execute(strSQL, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Removes every row for the patient and category pair; a pair with no row simply matches
        /// nothing.
        /// </summary>
        public void Delete(int nPatientId, int nProcedureCategoryId)
        {
            string strSQL = @"DELETE FROM patientproceduresofinterest2 WHERE patientid=?patientid AND ProcedureCategoryId=?ProcedureCategoryId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?ProcedureCategoryId", nProcedureCategoryId }
                };

            Client.Execute(strSQL, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// Clears all categories for the patient at once.
        /// </summary>
        public void DeleteAll(int nPatientId)
        {
            string strSQL = @"DELETE FROM patientproceduresofinterest2 WHERE patientid=?patientid";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId }
                };

            Client.Execute(strSQL, dictionaryParameters, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// ExistsByPatientAndProcedureCategory treats a null result from this as "no row".
        /// </summary>
        public DataRow GetByPatientAndProcedureCategory(int nPatientId, int nProcedureCategoryId)
        {
            string strSQL = @"SELECT * FROM patientproceduresofinterest2 WHERE patientid=?patientid AND ProcedureCategoryId=?ProcedureCategoryId";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
                {
                    { "?patientid", nPatientId },
                    { "?ProcedureCategoryId", nProcedureCategoryId }
                };

            return Client.GetDataRow(strSQL, dictionaryParameters);
        }

        /// <summary>
        /// Lists every enabled category flagged as a procedure of interest, for any patient; the
        /// dictionary is empty because the query has no placeholders.
        /// </summary>
        public DataSet GetForListView()
        {
            string strSQL = @"
                SELECT 
                    procedurecategories.ProcedureCategoryId, 
                    procedurecategories.Name
                FROM procedurecategories
                WHERE procedurecategories.Disabled = 0
                  AND procedurecategories.ProcedureOfInterest = 1
                ORDER BY procedurecategories.Name;";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>();

            return Client.GetDataSet(strSQL, dictionaryParameters);
        }



        /// <summary>
        /// Only categories that are still enabled and flagged appear, so a patient row whose
        /// category was later disabled stays in the table but is hidden from this list.
        /// </summary>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            string strSQL = @"
                SELECT 
                    procedurecategories.ProcedureCategoryId, 
                    patientproceduresofinterest2.EntryDate, 
                    procedurecategories.Name
                FROM patientproceduresofinterest2
                    INNER JOIN procedurecategories ON (patientproceduresofinterest2.ProcedureCategoryId = procedurecategories.ProcedureCategoryId)
                WHERE procedurecategories.Disabled = 0
                    AND procedurecategories.ProcedureOfInterest = 1
                    AND patientproceduresofinterest2.PatientId = ?patientid
                ORDER BY procedurecategories.Name;";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strSQL, dictionaryParameters);
        }


        /// <summary>
        /// The patient filter sits in the LEFT JOIN's ON clause, not in WHERE, so every enabled
        /// flagged category appears with Checked set to 1 or 0. For example, with categories A and
        /// B and a patient holding only B, the rows are A 0 and B 1. Moving the filter into WHERE
        /// would drop the unchecked rows.
        /// </summary>
        public DataSet GetByPatientForCheckListView(int nPatientId)
        {
            string strSQL = @"
                SELECT 
	                procedurecategories.ProcedureCategoryId, 
	                procedurecategories.Name,
	                IF(PatientProceduresOfInterest2.patientid IS NULL, 0, 1) AS Checked
                FROM procedurecategories
                LEFT JOIN PatientProceduresOfInterest2 ON 
			        PatientProceduresOfInterest2.ProcedureCategoryId = procedurecategories.ProcedureCategoryId AND 
			        PatientProceduresOfInterest2.patientid = ?patientid
                WHERE procedurecategories.Disabled = 0
	                AND procedurecategories.ProcedureOfInterest = 1
                ORDER BY procedurecategories.Name;";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId }
            };

            return Client.GetDataSet(strSQL, dictionaryParameters);
        }

        public bool ExistsByPatientAndProcedureCategory(int nPatientId, int nProcedureCategoryId)
        {
            DataRow drPatientProceduresOfInterest2 = GetByPatientAndProcedureCategory(nPatientId, nProcedureCategoryId);

            if (drPatientProceduresOfInterest2 != null)
                return true;

            return false;
        }



        /// <summary>
        /// The out parameter ends as the plan id linked to the appointment, or 0 when no plan could
        /// be found or created.
        /// </summary>
        public void Update(int nAppointmentId,
                           int nPatientTreatmentPlanId,
                           int nEventTypeId,
                           int nPatientId,
                           DateTime dtJaltaLioClock,
                           int nProviderId,
                           int nFacilityId,
                           int nCoordinatorId,
                           bool bSettingProcAppt,
                           int nOldCoordinatorId,
                           List<int> listProcedureCategoryIds,
                           string strComputerName,
                           string strUserName,
                           out int nAppointmentPatientTreatmentPlanId)
        {
            // Gathers the appointment procedure-of-interest ids this call creates or reuses, for
            // the final delete.
            List<int> listPatientAppointmentProcedureOfInterestsId = new List<int>();
            nAppointmentPatientTreatmentPlanId = 0;


            // With no plan supplied, the plan comes from the event type's treatment plan. An
            // existing patient plan for it is reused; otherwise a new one is inserted with the
            // given coordinator. With no event type, or an event type without a plan, the id stays
            // below 1.
            if (nPatientTreatmentPlanId < 1)
            {
                if (nEventTypeId > 0)
                {
                    int nTreatmentPlanId = Client.EventType.GetTreatmentPlanIdById(nEventTypeId);

                    if (nTreatmentPlanId > 0)
                    {
                        nPatientTreatmentPlanId = Client.PatientTreatmentPlans.GetIdByPatientIdAndTreatmentPlanId(nPatientId, nTreatmentPlanId, true);

                        if (nPatientTreatmentPlanId < 1)
                        {
                            nPatientTreatmentPlanId = Client.PatientTreatmentPlans.Insert(nPatientId,
                                                                                          nTreatmentPlanId,
                                                                                          nProviderId, //nAssignedProviderId
                                                                                          nFacilityId,
                                                                                          nCoordinatorId,
                                                                                          strComputerName,
                                                                                          strUserName);
                        }
                    }
                }
            }
            else
            {
                // A supplied plan only gets its next procedure facility updated, and only when
                // bSettingProcAppt is set.
                if (bSettingProcAppt)
                {
                    Client.PatientTreatmentPlans.UpdateNextProcDateFacility(nPatientId,
                                                                            nPatientTreatmentPlanId,
                                                                            nFacilityId);
                }
            }

            // The coordinator is written only when it differs from nOldCoordinatorId. The
            // plan-level link row is inserted with category 0, and its id joins the kept list.
            if (nPatientTreatmentPlanId > 0)
            {
                int nPatientTreatmentPlanCoordinatorId = nCoordinatorId;

                if (nOldCoordinatorId != nPatientTreatmentPlanCoordinatorId)
                {
                    Client.PatientTreatmentPlans.UpdateCoordinatorId(nPatientTreatmentPlanId, nPatientTreatmentPlanCoordinatorId);
                }

                int nPatientAppointmentProcedureOfInterestsId = Client.PatientAppointmentProcedureOfInterests.InsertInfo(nAppointmentId, 0, nPatientTreatmentPlanId);

                listPatientAppointmentProcedureOfInterestsId.Add(nPatientAppointmentProcedureOfInterestsId);

                Client.PatientAppointments.UpdatePatientTreatmentPlan(nAppointmentId, nPatientTreatmentPlanId);

                nAppointmentPatientTreatmentPlanId = nPatientTreatmentPlanId;
            }
            else
            {
                // Without a plan, the appointment's plan is set to 0.
                Client.PatientAppointments.UpdatePatientTreatmentPlan(nAppointmentId, 0);
                nAppointmentPatientTreatmentPlanId = 0;
            }


            // The variable is reused for per-category plans below; the out value already holds the
            // appointment's plan.
            nPatientTreatmentPlanId = 0;

            // A null list skips the loop, but the final delete still runs with only the ids
            // gathered above.
            if (listProcedureCategoryIds != null)
            {
                foreach (int nProcedureCategoryId in listProcedureCategoryIds)
                {
                    // An existing link for this appointment and category is reused. Only a new
                    // link creates a treatment plan, so saving the same categories again does not
                    // add more plans.
                    int nPatientAppointmentProcedureOfInterestsId = Client.PatientAppointmentProcedureOfInterests.GetIdByPatientApptId(nAppointmentId, nProcedureCategoryId);

                    if (nPatientAppointmentProcedureOfInterestsId < 1)
                    {
                        nPatientAppointmentProcedureOfInterestsId = Client.PatientAppointmentProcedureOfInterests.Insert(nAppointmentId, nProcedureCategoryId);

                        int nTreatmentPlanId = Client.ProcedureCategories.GetTreatmentPlanIdById(nProcedureCategoryId);

                        if (nTreatmentPlanId > 0)
                        {
                            // Here -2 is passed as the coordinator argument instead of
                            // nCoordinatorId.
                            nPatientTreatmentPlanId = Client.PatientTreatmentPlans.Insert(nPatientId,
                                                                                          nTreatmentPlanId,
                                                                                          nProviderId, //nAssignedProviderId
                                                                                          nFacilityId,
                                                                                          -2,
                                                                                          strComputerName,
                                                                                          strUserName);

                            if (nPatientTreatmentPlanId > 0)
                            {
                                Client.PatientAppointmentProcedureOfInterests.Update(nPatientAppointmentProcedureOfInterestsId,
                                                                                     nPatientTreatmentPlanId);
                            }
                        }
                    }

                    // The id is kept whether the link was new or reused.
                    listPatientAppointmentProcedureOfInterestsId.Add(nPatientAppointmentProcedureOfInterestsId);

                    // Also records the interest at patient level if missing; nothing in this
                    // method removes patient rows.
                    if (!ExistsByPatientAndProcedureCategory(nPatientId,
                                                             nProcedureCategoryId))
                    {
                        Insert(nPatientId, nProcedureCategoryId);
                    }
                }
            }

            // Always runs, even with no plan and no categories.
            Client.PatientAppointmentProcedureOfInterests.Delete(nAppointmentId, listPatientAppointmentProcedureOfInterestsId);
        }



        /// <summary>
        /// Deletes come before inserts, so an id in both lists ends up inserted. For example, if
        /// the not-selected list is [3], the selected list is [3, 5] and the patient has 3, then 3
        /// is deleted, then found absent and inserted again with a new plan, and 5 is added. A null
        /// list throws on its foreach.
        /// </summary>
        public void Update(List<int> nProcedureSelectedIds,
                           List<int> nProcedureNotSelectedIds,
                           int nPatientId,
                           string strComputerName,
                           string strUserName)
        {
            foreach (int nProcedureNotSelectedId in nProcedureNotSelectedIds)
            {
                Client.PatientProceduresOfInterest2.Delete(nPatientId, nProcedureNotSelectedId);

                // The current treatment plan tracing parameter is reset once per deleted category,
                // and only when a tracing client exists.
                if (Client.TracingClient != null)
                {
                    Client.TracingClient.ResetParameter(TracingParameter.CurrentPatientTreatmentPlanId);
                }
            }

            foreach (int nProcedureId in nProcedureSelectedIds)
            {
                // Categories the patient already has are left untouched, and no plan is created
                // for them.
                if (!Client.PatientProceduresOfInterest2.ExistsByPatientAndProcedureCategory(nPatientId, nProcedureId))
                {
                    Client.PatientProceduresOfInterest2.Insert(nPatientId, nProcedureId);

                    int nTreatmentPlanId = Client.ProcedureCategories.GetTreatmentPlanIdById(nProcedureId);

                    if (nTreatmentPlanId > 0)
                    {
                        // Provider and facility are passed as 0, and the coordinator as -2, since
                        // no appointment supplies them here.
                        int nPatientTreatmentPlanId = Client.PatientTreatmentPlans.Insert(nPatientId,
                                                                                          nTreatmentPlanId,
                                                                                          0,     //nAssignedProviderId
                                                                                          0,     //nFacilityId
                                                                                          -2,
                                                                                          strComputerName,
                                                                                          strUserName);

                        if (nPatientTreatmentPlanId > 0)
                        {
                            // Appointment id 0 leaves this link row without an appointment; the
                            // returned id is not used.
                            Client.PatientAppointmentProcedureOfInterests.InsertInfo(0,
                                                                                     nProcedureId,
                                                                                     nPatientTreatmentPlanId);
                        }
                    }
                }
            }
        }
    }
}
