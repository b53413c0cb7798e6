/*
 * Reads and writes treatment plans, refreshing the cached plan data set after each write.
 * GetTreatmentPlanConfiguration turns a plan into a nested source object: the plan, its starter
 * stage, its ordered stages, each stage's steps and, for each step, the stage that owns it.
 * CopyTreatmentPlanToAnotherPractice takes such an object and rebuilds it through Client, reusing
 * stages matched by label and steps matched by name and inserting the rest. The copied plan gets a
 * name made unique with a numbered suffix. A per-thread set of stages being loaded stops the
 * stage-to-step-to-stage loading from looping.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TreatmentPlans : DataAccessObject, ITreatmentPlans
    {
        // Ids of the stages whose steps are being loaded on this thread.
        [ThreadStatic]
        private static HashSet<int> _stagesBeingLoaded;

        /// <summary>
        /// Served from the named cached data set, which Insert and Update refresh.
        /// </summary>
        public DataSet Get() => 
            Client.GetDataSetByName("TreatmentPlans");

        public DataRow GetById(int id)
        {
            string strSql = "SELECT * FROM TreatmentPlans WHERE TreatmentPlanId = ?TreatmentPlanId";
            var lstParam = new Dictionary<string, object>() { { "?TreatmentPlanId", id } };
            return Client.GetDataRow(strSql, lstParam);
        }

        public int GetDefaultCoordinatorIdByIdDatabase(int id)
        {
            string strSql = "SELECT DefaultCoordinatorId FROM TreatmentPlans WHERE TreatmentPlanId = ?TreatmentPlanId";
            var lstParam = new Dictionary<string, object>() { { "?TreatmentPlanId", id } };
            return Client.GetValue<int>(strSql, lstParam);
        }

        public int GetIdByName(string strTreatmentPlanName)
        {
            // GetIdFor and GetTreatmentPathwayName treat a result of 0 or less as meaning no plan
            // has this name.
            string strSql = "SELECT TreatmentPlanId FROM TreatmentPlans WHERE Name = ?Name";
            var lstParam = new Dictionary<string, object>() { { "?Name", strTreatmentPlanName } };
            return Client.GetValue<int>(strSql, lstParam);
        }

        /// <summary>
        /// Returns the id of the plan named DravaRen, inserting it as not disabled when no such
        /// plan exists.
        /// </summary>
        public int GetIdForDravaRen()
        {
            return GetIdFor("DravaRen");
        }

        /// <summary>
        /// Looks up first and inserts only on a miss, so repeated calls return the same plan. The
        /// insert's Execute result is taken as the new id.
        /// </summary>
        private int GetIdFor(string strName)
        {
            var nTreatmentPlanId = Client.TreatmentPlans.GetIdByName(strName);
            if (nTreatmentPlanId <= 0)
            {
                nTreatmentPlanId = Client.TreatmentPlans.Insert(strName, false);
            }
            return nTreatmentPlanId;
        }

        /// <summary>
        /// Creates a plan with only a name and disabled flag; the other columns keep table defaults
        /// until Update sets them. GetIdFor and CopyTreatmentPlanToAnotherPractice use the returned
        /// value as the new plan id. The cache refresh and clear let the next Get include the row.
        /// </summary>
        public int Insert(string strName, bool bDisabled)
        {
            string strSql;
            Dictionary<string, object> lstParam;
            strSql = "INSERT INTO TreatmentPlans (Name, Disabled) VALUES (?name,?disabled)";
            lstParam = new Dictionary<string, object>()
            {
                {"?name", strName},
                {"?disabled", bDisabled}
            };

            var nId = Client.Execute(strSql, lstParam);
            Client.DataSetCaching.Update("TreatmentPlans");
            Client.CacheClient?.ClearCache("TreatmentPlans");
            return nId;
        }

        /// <summary>
        /// Overwrites every editable column at once, so callers must pass current values for fields
        /// they do not mean to change. CopyTreatmentPlanToAnotherPractice passes zeros and falses
        /// to clear them.
        /// </summary>
        public void Update(int nTreatmentPlanId, string strName, string strDescription, int nDefaultProviderId, int nDefaultAnesthId, int nDefaultNurseId, int nDefaultCoordinatorId, int nDefaultFacilityId, int nDefaultProcFacilityId, int nDefaultRecoveryFacilityId, int nStarterTreatmentStageId, bool bDisabled, bool bIsProviderRequired, bool bIsAnesthRequired, bool bIsNurseRequired, bool bIsCoordinatorRequired, bool bIsFacilityRequired, bool bIsProcFacilityRequired, bool bIsRecoveryFacilityRequired)
        {
            string strSql = @"
            UPDATE TreatmentPlans SET 
                Name=?name, 
                Description=?description, 
                DefaultProviderId=?defaultproviderid, 
                DefaultAnesthId=?defaultanesthid, 
                DefaultNurseId=?defaultnurseid, 
                DefaultCoordinatorId=?defaultcoordinatorid, 
                DefaultFacilityId=?defaultfacilityid, 
                DefaultProcFacilityId=?defaultprocfacilityid, 
                DefaultRecoveryFacilityId=?defaultrecoveryfacilityid, 
                StarterTreatmentStageId=?startertreatmentstageid, 
                Disabled=?disabled, 
                IsProviderRequired=?IsProviderRequired,
                IsAnesthRequired=?IsAnesthRequired,
                IsNurseRequired=?IsNurseRequired,
                IsCoordinatorRequired=?IsCoordinatorRequired,
                IsFacilityRequired=?IsFacilityRequired,
                IsProcFacilityRequired=?IsProcFacilityRequired,
                IsRecoveryFacilityRequired=?IsRecoveryFacilityRequired
            WHERE TreatmentPlanId=?treatmentplanid";
            var lstParam = new Dictionary<string, object>()
            {
                {"?name", strName},
                {"?description", strDescription},
                {"?defaultproviderid", nDefaultProviderId},
                {"?defaultanesthid", nDefaultAnesthId},
                {"?defaultnurseid",nDefaultNurseId},
                {"?defaultcoordinatorid", nDefaultCoordinatorId},
                {"?defaultfacilityid", nDefaultFacilityId},
                {"?defaultprocfacilityid", nDefaultProcFacilityId},
                {"?defaultrecoveryfacilityid", nDefaultRecoveryFacilityId},
                {"?startertreatmentstageid", nStarterTreatmentStageId},
                {"?disabled", bDisabled},
                {"?IsProviderRequired", bIsProviderRequired},
                {"?IsAnesthRequired", bIsAnesthRequired},
                {"?IsNurseRequired", bIsNurseRequired},
                {"?IsCoordinatorRequired", bIsCoordinatorRequired},
                {"?IsFacilityRequired", bIsFacilityRequired},
                {"?IsProcFacilityRequired", bIsProcFacilityRequired},
                {"?IsRecoveryFacilityRequired", bIsRecoveryFacilityRequired},
                {"?treatmentplanid", nTreatmentPlanId}
            };

            Client.Execute(strSql, lstParam);
            Client.DataSetCaching.Update("TreatmentPlans");
            Client.CacheClient?.ClearCache("TreatmentPlans");
        }

        /// <summary>
        /// Returns an empty string when the plan does not exist.
        /// </summary>
        public string GetNameById(int id)
        {
            var dr = GetById(id);
            if(dr != null)
            {
                return Convert.ToString(dr["Name"]);
            }
            return "";
        }

        /// <summary>
        /// Returns an object with default values when the plan row is missing, so callers can check
        /// TreatmentPlanId. The starter stage is loaded apart from the stage list, with order 0; a
        /// starter id of 0 yields an empty stage.
        /// </summary>
        public TreatmentPlansSource GetTreatmentPlanConfiguration(int nTreatmentPlanId)
        {
            var oTreatmentPlan = new TreatmentPlansSource();
            var dr = Client.TreatmentPlans.GetById(nTreatmentPlanId);
            if(dr != null)
            {
                oTreatmentPlan.TreatmentPlanId = Convert.ToInt32(dr["treatmentplanid"]);
                oTreatmentPlan.Name = Convert.ToString(dr["name"]);
                oTreatmentPlan.Description = Convert.ToString(dr["description"]);
                oTreatmentPlan.Disabled = Convert.ToBoolean(dr["disabled"]);
                oTreatmentPlan.DefaultProviderId = Convert.ToInt32(dr["defaultproviderid"]);
                oTreatmentPlan.DefaultAnesthId = Convert.ToInt32(dr["defaultanesthid"]);
                oTreatmentPlan.DefaultNurseId = Convert.ToInt32(dr["defaultnurseid"]);
                oTreatmentPlan.DefaultCoordinatorId = Convert.ToInt32(dr["defaultcoordinatorid"]);
                oTreatmentPlan.DefaultFacilityId = Convert.ToInt32(dr["defaultfacilityid"]);
                oTreatmentPlan.DefaultProcFacilityId = Convert.ToInt32(dr["defaultprocfacilityid"]);
                oTreatmentPlan.DefaultRecoveryFacilityId = Convert.ToInt32(dr["defaultrecoveryfacilityid"]);
                oTreatmentPlan.StarterTreatmentStageId = Convert.ToInt32(dr["startertreatmentstageid"]);
                oTreatmentPlan.IsProviderRequired = Convert.ToBoolean(dr["IsProviderRequired"]);
                oTreatmentPlan.IsAnesthRequired = Convert.ToBoolean(dr["IsAnesthRequired"]);
                oTreatmentPlan.IsNurseRequired = Convert.ToBoolean(dr["IsNurseRequired"]);
                oTreatmentPlan.IsCoordinatorRequired = Convert.ToBoolean(dr["IsCoordinatorRequired"]);
                oTreatmentPlan.IsFacilityRequired = Convert.ToBoolean(dr["IsFacilityRequired"]);
                oTreatmentPlan.IsProcFacilityRequired = Convert.ToBoolean(dr["IsProcFacilityRequired"]);
                oTreatmentPlan.IsRecoveryFacilityRequired = Convert.ToBoolean(dr["IsRecoveryFacilityRequired"]);
                oTreatmentPlan.StarterTreatmentStageSource = GetTreatmentStageConfiguration(Convert.ToInt32(dr["startertreatmentstageid"]));
                oTreatmentPlan.TreatmentStageSource = GetTreatmentPlanStagesConfiguration(nTreatmentPlanId);
            }
            
            return oTreatmentPlan;
        }

        /// <summary>
        /// Builds stages in the order the link rows arrive, carrying each link's ordernum. A stage
        /// whose row is missing comes back with TreatmentStageId 0 and is dropped.
        /// </summary>
        private List<TreatmentStageSource> GetTreatmentPlanStagesConfiguration(int nTreatmentPlanId)
        {
            var lstTreatmentStageSource = new List<TreatmentStageSource>();

            var dt = Client.TreatmentPlanStages.GetByTreatmentPlanId(nTreatmentPlanId);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    int nTreatmentStageId = Convert.ToInt32(dr["TreatmentStageId"]);
                    int nOrderNum = Convert.ToInt32(dr["ordernum"]);

                    var oTreatmentStageSource = GetTreatmentStageConfiguration(nTreatmentStageId, nOrderNum);
                    if (oTreatmentStageSource.TreatmentStageId > 0)
                    {
                        lstTreatmentStageSource.Add(oTreatmentStageSource);
                    }
                }
            }

            return lstTreatmentStageSource;
        }

        /// <summary>
        /// Fills a stage from its row; an id of 0 or less, or a missing row, returns an empty
        /// object with TreatmentStageId 0. nOrderNum stays 0 for the starter stage and for stages
        /// reached through steps.
        /// </summary>
        private TreatmentStageSource GetTreatmentStageConfiguration(int nTreatmentStageId, int nOrderNum = 0)
        {
            var oTreatmentStageSource = new TreatmentStageSource();

            if(nTreatmentStageId > 0)
            {
                var dr = Client.TreatmentStage.GetById(nTreatmentStageId);
                if (dr != null)
                {
                    oTreatmentStageSource.TreatmentStageId = Convert.ToInt32(dr["treatmentstageid"]);
                    oTreatmentStageSource.Label = Convert.ToString(dr["label"]);
                    oTreatmentStageSource.Name = Convert.ToString(dr["name"]);
                    oTreatmentStageSource.Disabled = Convert.ToBoolean(dr["disabled"]);
                    oTreatmentStageSource.ChangePlanStatus = Convert.ToInt32(dr["changeplanstatus"]);
                    oTreatmentStageSource.PlanCancelType = Convert.ToInt32(dr["plancanceltype"]);
                    oTreatmentStageSource.MarkAsSkipped = Convert.ToBoolean(dr["markasskipped"]);
                    oTreatmentStageSource.Inquiry = Convert.ToBoolean(dr["Inquiry"]);
                    oTreatmentStageSource.OrderNumAssigned = nOrderNum;
                    // A [ThreadStatic] field initializer would run on one thread only, so the set
                    // is created lazily here on each thread's first use.
                    var setLoading = _stagesBeingLoaded ?? (_stagesBeingLoaded = new HashSet<int>());
                    // Add returns false when this stage is already being built higher up the call
                    // chain. For example, stage 5 loads a step owned by stage 7, whose step is
                    // owned by stage 5; that inner stage 5 is returned without steps.
                    if (setLoading.Add(nTreatmentStageId))
                    {
                        try
                        {
                            oTreatmentStageSource.TreatmentStageStepsSource = GetTreatmentStageStepsSourceConfiguration(nTreatmentStageId);
                        }
                        finally
                        {
                            // Removed in finally so the stage can be loaded with its steps again
                            // later, even after an exception. Two sibling steps owned by the same
                            // stage therefore each get that stage's steps.
                            setLoading.Remove(nTreatmentStageId);
                        }
                    }
                }		
            }

            return oTreatmentStageSource;
        }

        /// <summary>
        /// Link rows give the step id plus the link's type and ordernum, and the step row gives
        /// everything else. Steps whose row is missing are skipped.
        /// </summary>
        private List<TreatmentStageStepsSource> GetTreatmentStageStepsSourceConfiguration(int nTreatmentStageId)
        {
            var lstTreatmentStageStepsSource = new List<TreatmentStageStepsSource>();
            

            var dt = Client.TreatmentStageSteps.GetIdsByTreatmentStageId(nTreatmentStageId);
            if(dt!=null)
            {
                foreach (DataRow dr in dt.Rows)
                { 
                    int nTreatmentStepId = Convert.ToInt32(dr["treatmentstepid"]);
                    int nType = Convert.ToInt32(dr["type"]);
                    int nOrderNum = Convert.ToInt32(dr["ordernum"]);
                    var dr1 = Client.TreatmentSteps.GetById(nTreatmentStepId);
                    if(dr1 != null)
                    {
                        var oTreatmentStageStepsSource = new TreatmentStageStepsSource();
                        oTreatmentStageStepsSource.TreatmentStepId = Convert.ToInt32(dr1["TreatmentStepId"]);
                        oTreatmentStageStepsSource.StepType = Convert.ToInt32(dr1["steptype"]);
                        oTreatmentStageStepsSource.ObjectId = Convert.ToInt32(dr1["objectid"]);
                        oTreatmentStageStepsSource.AssignedToId = Convert.ToInt32(dr1["assignedtoid"]);
                        oTreatmentStageStepsSource.TreatmentStageId = Convert.ToInt32(dr1["treatmentstageid"]);
                        // Loads the stage that owns the step as a full stage, including its own
                        // steps. A stage that is already being built is loaded without its steps,
                        // so this recursion ends.
                        oTreatmentStageStepsSource.TreatmentStageSource = GetTreatmentStageConfiguration(Convert.ToInt32(dr1["treatmentstageid"]));
                        oTreatmentStageStepsSource.StepName = Convert.ToString(dr1["stepname"]);
                        oTreatmentStageStepsSource.DisplayName = Convert.ToString(dr1["displayname"]);
                        oTreatmentStageStepsSource.DaysAfter = Convert.ToInt32(dr1["daysafter"]);
                        oTreatmentStageStepsSource.Disabled = Convert.ToBoolean(dr1["disabled"]);
                        oTreatmentStageStepsSource.DaysRelation = Convert.ToInt32(dr1["daysrelation"]);
                        oTreatmentStageStepsSource.StepCategory = Convert.ToInt32(dr1["stepcategory"]);
                        oTreatmentStageStepsSource.AutomaticallyPerform = Convert.ToBoolean(dr1["automaticallyperform"]);
                        oTreatmentStageStepsSource.SkipManualStep = Convert.ToBoolean(dr1["SkipManualStep"]);
                        oTreatmentStageStepsSource.SkipManualStepAfterValue = Convert.ToInt32(dr1["SkipManualStepAfterValue"]);
                        oTreatmentStageStepsSource.ObjectId2 = Convert.ToInt32(dr1["objectid2"]);
                        oTreatmentStageStepsSource.Message = Convert.ToString(dr1["Message"]);
                        // Type and OrderNum come from the stage link row, not from the step row.
                        oTreatmentStageStepsSource.Type = nType;
                        oTreatmentStageStepsSource.OrderNum = nOrderNum;
                        lstTreatmentStageStepsSource.Add(oTreatmentStageStepsSource);
                    }
                }
            }
            
            return lstTreatmentStageStepsSource;
        }

        public void CopyTreatmentPlanToAnotherPractices(int nTreatmentPlanId, List<string> lstMembershipUserNames)
        {
        }

        /// <summary>
        /// Rebuilds a source plan through Client and changes the passed object along the way. Name,
        /// StarterTreatmentStageId and, per step, TreatmentStageId and AssignedToId are overwritten
        /// with local values. A null plan does nothing.
        /// </summary>
        public void CopyTreatmentPlanToAnotherPractice(TreatmentPlansSource treatmentPlan)
        {
            if (treatmentPlan != null)
            {
                // Takes a name no plan has at the time of the check, such as Knee [1] when Knee
                // exists.
                treatmentPlan.Name = GetTreatmentPathwayName(treatmentPlan.Name);

                //Create Structure
                int nTreatmentPlanIdNew = Client.TreatmentPlans.Insert(treatmentPlan.Name, true);
                if (nTreatmentPlanIdNew > 0)
                {
                    // The starter stage is matched or created before the Update below so its local
                    // id can be stored on the plan. A starter id of 0 or less is passed through
                    // unchanged.
                    if (treatmentPlan.StarterTreatmentStageId > 0)
                    {
                        treatmentPlan.StarterTreatmentStageId = CopyTreatmentStage(treatmentPlan.StarterTreatmentStageSource);
                    }

                    // Clears every default staff and facility id and every required flag, and
                    // stores the plan as not disabled, although it was inserted disabled.
                    Client.TreatmentPlans.Update(nTreatmentPlanIdNew, treatmentPlan.Name, treatmentPlan.Description, 0, 0, 0, 0, 0, 0, 0, treatmentPlan.StarterTreatmentStageId, false, false, false, false, false, false, false, false);

                    if (treatmentPlan.TreatmentStageSource.Count > 0)
                    {
                        foreach (var item in treatmentPlan.TreatmentStageSource)
                        {
                            // Each stage is matched by label or created, then linked with its
                            // OrderNumAssigned. A resulting id of 0 or less skips the stage and
                            // all its steps.
                            var nTreatmentStageId = CopyTreatmentStage(item);
                            if (nTreatmentStageId > 0)
                            {
                                Client.TreatmentPlanStages.Insert(nTreatmentPlanIdNew, nTreatmentStageId, item.OrderNumAssigned);
                                foreach (var item1 in item.TreatmentStageStepsSource)
                                {
                                    var nTreatmentStageStepId = CopyTreatmentStageSteps(item1);
                                    if (nTreatmentStageStepId > 0)
                                    {
                                        // The Exists check keeps a stage, step and type link from
                                        // being inserted twice, for example when two source steps
                                        // resolve to the same step name.
                                        if (!Client.TreatmentStageSteps.Exists(nTreatmentStageId, nTreatmentStageStepId, item1.Type))
                                        {
                                            Client.TreatmentStageSteps.Insert(nTreatmentStageId, nTreatmentStageStepId, item1.Type, item1.OrderNum);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private int CopyTreatmentStage(TreatmentStageSource TreatmentStage)
        {
            // Reuses any stage with the same label as it is, without updating its fields; only a
            // miss inserts a new stage from the source values.
            var nTreatmentStageId = Client.TreatmentStage.GetIdByLabel(TreatmentStage.Label);
            if (nTreatmentStageId <= 0)
            {
                nTreatmentStageId = Client.TreatmentStage.Insert(TreatmentStage.Label, TreatmentStage.Name, TreatmentStage.ChangePlanStatus, TreatmentStage.PlanCancelType, false, TreatmentStage.MarkAsSkipped, TreatmentStage.Inquiry);
            }

            return nTreatmentStageId;
        }

        private int CopyTreatmentStageSteps(TreatmentStageStepsSource TreatmentStageStep)
        {
            // Remaps the step's owning stage to a local stage first, because a newly inserted step
            // row stores that id.
            if (TreatmentStageStep.TreatmentStageId > 0)
            {
                TreatmentStageStep.TreatmentStageId = CopyTreatmentStage(TreatmentStageStep.TreatmentStageSource);
            }

            // Assigned-to ids are reset to 0, so new steps are stored unassigned.
            if (TreatmentStageStep.AssignedToId > 0)
            {
                TreatmentStageStep.AssignedToId = 0;
            }
            // Steps are matched by StepName and an existing step is reused unchanged, so the
            // remapped stage id and cleared assignee reach only newly inserted rows.
            var nTreatmentStepId = Client.TreatmentSteps.GetIdByName(TreatmentStageStep.StepName);
            if(nTreatmentStepId <= 0)
            {
                nTreatmentStepId = Client.TreatmentSteps.Insert(TreatmentStageStep.StepName, TreatmentStageStep.DisplayName, TreatmentStageStep.StepType, TreatmentStageStep.ObjectId, 0, TreatmentStageStep.DaysAfter, TreatmentStageStep.DaysRelation, false, TreatmentStageStep.AssignedToId, TreatmentStageStep.TreatmentStageId, TreatmentStageStep.StepCategory, TreatmentStageStep.AutomaticallyPerform, TreatmentStageStep.Message, TreatmentStageStep.SkipManualStep, TreatmentStageStep.SkipManualStepAfterValue);
            }

            return nTreatmentStepId;
        }

        /// <summary>
        /// Tries the name, then name [1], name [2] and so on, always suffixing the given name
        /// rather than stacking suffixes. With Knee and Knee [1] taken, it returns Knee [2].
        /// </summary>
        private string GetTreatmentPathwayName(string name)
        {
            bool bExists = true;
            string strTreatmentPathwayName = name;
            int nCount = 1;
            do
            {
                // The assignment sets bExists to whether a plan with this name has an id above 0;
                // a miss leaves it false and ends the loop.
                if (bExists = (Client.TreatmentPlans.GetIdByName(strTreatmentPathwayName)) > 0)
                {
                    bExists = true;
                    strTreatmentPathwayName = string.Format("{0} [{1}]", name, nCount);
                    nCount++;
                }
            } while (bExists);
            return strTreatmentPathwayName;
        }


    }
}
