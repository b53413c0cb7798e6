using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TreatmentPlans
    {
        public static DataRow GetById(this ITreatmentPlans obj, int id)
        {
            DataTable table = obj.GetCacheDataTable();
            // Rows.Find needs the table to have a primary key, and it returns null when no row has
            // that key. A null or empty table returns null before Find is reached.
            if ((table != null) && (table.Rows.Count > 0))
                return table.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// With bShowDisabled true every plan is kept; with false, disabled plans are left out.
        /// Disabled is returned as the text "yes" or "no" rather than as a bool.
        /// </summary>
        public static DataSet GetForListView(this ITreatmentPlans obj, bool bShowDisabled)
        {
            return obj.GetCacheDataRows().Where(row => bShowDisabled || !Convert.ToBoolean(row["disabled"])).OrderBy(row => row["Name"]).Select(row => new
            {
                treatmentPlanId = Convert.ToInt32(row["treatmentplanid"]),
                name = Convert.ToString(row["name"]),
                disabled = Convert.ToBoolean(row["disabled"]) ? "yes" : "no"
            }).ToDataSet();
        }

        /// <summary>
        /// Only enabled plans are returned, sorted by Name.
        /// </summary>
        public static DataSet GetForComboBox(this ITreatmentPlans obj)
        {
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["disabled"])).OrderBy(row => row["Name"]).Select(row => new
            {
                treatmentPlanId = Convert.ToInt32(row["treatmentplanid"]),
                name = Convert.ToString(row["name"])
            }).ToDataSet();
        }

        /// <summary>
        /// Keeps the enabled plans plus the plan with the given id, even if that plan is disabled.
        /// For id 5, with plans 5 and 6 both disabled, plan 5 is listed and plan 6 is not.
        /// </summary>
        public static DataSet GetForComboBox(this ITreatmentPlans obj, int id)
        {
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["disabled"]) || Convert.ToInt32(row["treatmentplanid"]) == id).OrderBy(row => row["Name"]).Select(row => new
            {
                treatmentPlanId = Convert.ToInt32(row["treatmentplanid"]),
                name = Convert.ToString(row["name"])
            }).ToDataSet();
        }

        public static string GetNameById(this ITreatmentPlans obj, int id)
        {
            DataRow rowTreatmentPlan = obj.GetById(id);
            if (rowTreatmentPlan != null)
                return Convert.ToString(rowTreatmentPlan["Name"]);
            // An uncached plan gives an empty string, not null.
            return "";
        }

        public static int GetDefaultCoordinatorIdById(this ITreatmentPlans obj, int id)
        {
            DataRow rowTreatmentPlan = obj.GetById(id);
            if (rowTreatmentPlan != null)
                return Convert.ToInt32(rowTreatmentPlan["defaultcoordinatorid"]);
            // 0 stands for a plan that is not in the cache.
            return 0;
        }

        /// <summary>
        /// Compares each passed value with its cached column and calls Update with the full set of
        /// values when any one of them differs. If the plan is not cached, nothing is written.
        /// Because the comparison comes first, Update is reached only when something changed.
        /// </summary>
        public static void UpdateIfNeeded(this ITreatmentPlans obj,
            int nTreatmentPlanId, string strName, string strDescription,
            int nDefaultProviderId, int nDefaultAnesthId, int nDefaultNurseId, int nDefaultCoordinatorId,
            int nDefaultFacilityId, int nDefaultProcFacilityId, int nDefaultRecoveryFacilityId,
            int nStarterTreatmentStageId, bool bDisabled, bool bIsProviderRequired, bool bIsAnesthRequired, bool bIsNurseRequired, bool bIsCoordinatorRequired, bool bIsFacilityRequired, bool bIsProcFacilityRequired, bool bIsRecoveryFacilityRequired)
        {
            DataRow rowTreatmentPlan = obj.GetById(nTreatmentPlanId);
            if (rowTreatmentPlan != null)
                if (Convert.ToString(rowTreatmentPlan["Name"]) != strName ||
                    Convert.ToString(rowTreatmentPlan["Description"]) != strDescription ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultProviderId"]) != nDefaultProviderId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultAnesthId"]) != nDefaultAnesthId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultNurseId"]) != nDefaultNurseId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultCoordinatorId"]) != nDefaultCoordinatorId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultFacilityId"]) != nDefaultFacilityId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultProcFacilityId"]) != nDefaultProcFacilityId ||
                    Convert.ToInt32(rowTreatmentPlan["DefaultRecoveryFacilityId"]) != nDefaultRecoveryFacilityId ||
                    Convert.ToInt32(rowTreatmentPlan["StarterTreatmentStageId"]) != nStarterTreatmentStageId ||
                    Convert.ToBoolean(rowTreatmentPlan["Disabled"]) != bDisabled ||
                    Convert.ToBoolean(rowTreatmentPlan["IsProviderRequired"]) != bIsProviderRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsAnesthRequired"]) != bIsAnesthRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsNurseRequired"]) != bIsNurseRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsCoordinatorRequired"]) != bIsCoordinatorRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsFacilityRequired"]) != bIsFacilityRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsProcFacilityRequired"]) != bIsProcFacilityRequired ||
                    Convert.ToBoolean(rowTreatmentPlan["IsRecoveryFacilityRequired"]) != bIsRecoveryFacilityRequired)
                {
                    // The update goes through obj.Client.TreatmentPlans and passes all values, not
                    // just the changed ones.
                    obj.Client.TreatmentPlans.Update(nTreatmentPlanId, strName, strDescription,
                        nDefaultProviderId, nDefaultAnesthId, nDefaultNurseId, nDefaultCoordinatorId,
                        nDefaultFacilityId, nDefaultProcFacilityId, nDefaultRecoveryFacilityId,
                        nStarterTreatmentStageId, bDisabled, bIsProviderRequired, bIsAnesthRequired, bIsNurseRequired, bIsCoordinatorRequired, bIsFacilityRequired, bIsProcFacilityRequired, bIsRecoveryFacilityRequired);
                }
        }
    }
}
