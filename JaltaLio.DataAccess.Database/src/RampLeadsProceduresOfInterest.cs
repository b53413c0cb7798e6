/*
 * Turns the procedure categories recorded for a ramp lead into a patient's procedures of interest
 * and treatment plans. SaveByRampLeadId reads a fallback treatment plan and the UseDefaultPathway
 * flag from the ramp configuration, then loads the lead's category ids. It either records the
 * categories and adds the fallback plan, or records them and adds one plan per category that has
 * its own, using the fallback only when none was added. InsertPatientTreatmentPlan is the shared
 * step that picks a coordinator and links a category to the new plan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;






namespace JaltaLio.DataAccess.Database
    {
    public class RampLeadsProceduresOfInterest : DataAccessObject, IRampLeadsProceduresOfInterest
        {
        public void SaveByRampLeadId(int nRampLeadId, int nPatientId, string strComputerName, string strUserName)
            {
            // Stays 0 when the config has no row, and InsertPatientTreatmentPlan ignores a 0 plan,
            // so then no fallback plan is created.
            int nTreatmentPlanId = 0;
            Boolean UseDefaultPathway = false;

            DataSet ds = Client.ConfigRamp.Get();

            if (ds != null && ds.Tables.Count > 0)
                {
                var dr = ds.Tables[0].Rows.FirstOrDefault();
                if (dr != null)
                    {
                    nTreatmentPlanId = Convert.ToInt32((dr["TreatmentPlanId"]));
                    UseDefaultPathway = Convert.ToBoolean((dr["UseDefaultPathway"]));
                    }
                }

            Boolean NoProceduresOfInterest = false;

            List<int> ProcedureCategoryIds = Client.RampLeadsProceduresOfInterest.GetProcedureCategoryIdByRampLeadId(nRampLeadId);

            // With no categories, the fallback is used. One category takes the per-category path
            // even with UseDefaultPathway on. Three categories with UseDefaultPathway on use the
            // fallback, and three with it off take the per-category path.
            if (ProcedureCategoryIds.Count == 0 || (ProcedureCategoryIds.Count > 1 && UseDefaultPathway))
                {
                NoProceduresOfInterest = true;
                }

            if (NoProceduresOfInterest)
                {
                InsertPatientTreatmentPlan(nPatientId, 0, nTreatmentPlanId, strComputerName, strUserName);
                // Here the out flag is ignored and categories are recorded without plans of their
                // own. With an empty list, only the fallback plan is inserted.
                InsertPatientProceduresOfInterest2(nPatientId, ProcedureCategoryIds, strComputerName, strUserName, out Boolean bPatientTreatmentPlanInserted, false);
                }
            else
                {
                Boolean bAddTreatmentPlansFromProcedureOfInterests; 
                InsertPatientProceduresOfInterest2(nPatientId, ProcedureCategoryIds, strComputerName, strUserName, out bAddTreatmentPlansFromProcedureOfInterests, true);

                // Covers categories whose own TreatmentPlanId is 0, so the patient still gets the
                // configured plan.
                if (!bAddTreatmentPlansFromProcedureOfInterests)
                    {
                    InsertPatientTreatmentPlan(nPatientId, 0, nTreatmentPlanId, strComputerName, strUserName);
                    }
                }
            }

        public void InsertPatientProceduresOfInterest2(int nPatientId, List<int> nProcedureCategoryIds, string strComputerName, string strUserName, out Boolean bPatientTreatmentPlanInserted, Boolean bAddTreatmentPlansFromProcedureOfInterests)
            {
            // Set before the loop so an empty list reports false.
            bPatientTreatmentPlanInserted = false;

            foreach (int nProcedureCategoryId in nProcedureCategoryIds)
                {
                // The existence check stops a duplicate row for the same patient and category. The
                // treatment-plan step below runs whether or not the row already existed.
                Boolean bExists = Client.PatientProceduresOfInterest2.ExistsByPatientAndProcedureCategory(nPatientId, nProcedureCategoryId);

                if (!bExists)
                    {
                    Client.PatientProceduresOfInterest2.Insert(nPatientId, nProcedureCategoryId);
                    }

                if (bAddTreatmentPlansFromProcedureOfInterests)
                    {
                    var nTreatmentPlanId = Client.ProcedureCategories.GetTreatmentPlanIdById(nProcedureCategoryId);

                    // A non-positive id means the category has no plan of its own.
                    if (nTreatmentPlanId > 0)
                        {
                        InsertPatientTreatmentPlan(nPatientId, nProcedureCategoryId, nTreatmentPlanId, strComputerName, strUserName);
                        bPatientTreatmentPlanInserted = true;
                        }
                    }
                }
            }

        public void InsertPatientTreatmentPlan(int nPatientId, int nProcedureCategoryId, int nTreatmentPlanId, string strComputerName, string strUserName)
            {
            // A zero or negative plan id makes the whole method a no-op.
            if (nTreatmentPlanId > 0)
                {
                int nDefaultCoordinatorId =  Client.TreatmentPlans.GetDefaultCoordinatorIdByIdDatabase(nTreatmentPlanId);

                // When the plan has no default coordinator, the one returned by
                // Coordinators.GetIdByUserId is used instead.
                if (nDefaultCoordinatorId <= 0)
                    {
                    nDefaultCoordinatorId = Client.Coordinators.GetIdByUserId();
                    }

                var PatientTreatmentPlanId = Client.PatientTreatmentPlans.Insert(nPatientId, nTreatmentPlanId, 0, 0, nDefaultCoordinatorId, strComputerName, strUserName);

                // Fallback callers pass category 0, so only per-category plans get the link row
                // tying the category to the new plan.
                if ((PatientTreatmentPlanId > 0) && (nProcedureCategoryId > 0))
                    {
                    Client.PatientAppointmentProcedureOfInterests.InsertInfo(0, nProcedureCategoryId, PatientTreatmentPlanId);
                    }
                }
            }

        public List<int> GetProcedureCategoryIdByRampLeadId(int nRampLeadId)
            {
            // Returns one ProcedureCategoryId per row stored for this lead. SaveByRampLeadId reads
            // Count on the result directly.
            string strSQL = "SELECT " +
                                "ProcedureCategoryId " +
                              "FROM RampLeadsProceduresOfInterest " +
                              "WHERE RampLeadId = ?RampLeadId";

            var parameters = new Dictionary<string, Object>();
            parameters.Add("RampLeadId", nRampLeadId);

            return Client.GetList<int>(strSQL, parameters);
            }
        }
    }
