/*
 * Builds treatment-plan-stage query results from cached rows. Each method reads the plan-stage
 * rows from GetCacheDataRows, and most join them on TreatmentStageId with the stage rows cached
 * under obj.Client.TreatmentStage. The join is an inner join, so a plan-stage row whose stage id
 * has no cached stage row is dropped. The Disabled filter on the stage side hides stages that were
 * turned off. Results come back as a DataSet built by ToDataSet, a count, or a yes/no existence
 * check.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TreatmentPlanStages
    {
        /// <summary>
        /// Returns the plan's enabled stages in OrderNum order, each with the plan-stage id and the
        /// stage's label and name. A plan with no rows gives an empty result.
        /// </summary>
        public static DataSet GetForListView(this ITreatmentPlanStages obj, int nTreatmentPlanId)
        {
            return
                (from row  in obj.GetCacheDataRows()
                 join rowTreatmentStage  in obj.Client.TreatmentStage.GetCacheDataRows() on Convert.ToInt32(row["TreatmentStageId"]) equals Convert.ToInt32(rowTreatmentStage["TreatmentStageId"])
                 where Convert.ToInt32(row["TreatmentPlanId"])==nTreatmentPlanId && !Convert.ToBoolean(rowTreatmentStage["Disabled"])
                 orderby row["OrderNum"]
                     select new
                     {
                         treatmentPlanStageId = Convert.ToInt32(row["TreatmentPlanStageId"]),
                         label = Convert.ToString(rowTreatmentStage["Label"]),
                         name = Convert.ToString(rowTreatmentStage["Name"])
                     }).ToDataSet();
        }

        /// <summary>
        /// Uses the same filter and order as GetForListView, but the id it carries is the stage's
        /// own TreatmentStageId, not the plan-stage id.
        /// </summary>
        public static DataSet GetForComboBox(this ITreatmentPlanStages obj, int nTreatmentPlanId)
        {
            return
                (from row  in obj.GetCacheDataRows()
                 let treatmentStageId = Convert.ToInt32(row["TreatmentStageId"])
                 let treatmentPlanId = Convert.ToInt32(row["TreatmentPlanId"])
                 join rowTreatmentStage in obj.Client.TreatmentStage.GetCacheDataRows() on treatmentStageId equals Convert.ToInt32(rowTreatmentStage["TreatmentStageId"])
                 where treatmentPlanId == nTreatmentPlanId && !Convert.ToBoolean(rowTreatmentStage["disabled"])
                 orderby row["OrderNum"]
                     select new
                     {
                         treatmentStageId = Convert.ToInt32(rowTreatmentStage["TreatmentStageId"]),
                         label = Convert.ToString(rowTreatmentStage["Label"])
                     }).ToDataSet();
        }

        /// <summary>
        /// Counts every row of the plan without the stage join, so rows that point at disabled or
        /// uncached stages are counted too.
        /// </summary>
        public static int GetCountByTreatmentPlanId(this ITreatmentPlanStages obj, int nTreatmentPlanID)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["TreatmentPlanID"]) == nTreatmentPlanID).Select(row => Convert.ToInt32(row["treatmentstageid"])).Count();
        }

        /// <summary>
        /// True only when the plan holds the given stage and that stage is enabled. A disabled
        /// stage gives false even if the plan row exists.
        /// </summary>
        public static bool ExistsByTreatmentPlanIdAndTreatmentStageId(this ITreatmentPlanStages obj, int nTreatmentPlanId, int nTreatmentStageId)
        {
            return
                (from row in obj.GetCacheDataRows()
                 join rowTreatmentStage in obj.Client.TreatmentStage.GetCacheDataRows() on Convert.ToInt32(row["TreatmentStageId"]) equals Convert.ToInt32(rowTreatmentStage["TreatmentStageId"])
                 where
                    !Convert.ToBoolean(rowTreatmentStage["Disabled"]) && Convert.ToInt32(row["TreatmentPlanId"]) == nTreatmentPlanId && Convert.ToInt32(rowTreatmentStage["TreatmentStageId"]) == nTreatmentStageId
                 select Convert.ToInt32(row["treatmentstageid"])).Count() > 0;
        }


        /// <summary>
        /// Does no join and no Disabled filter, so any row for the plan makes this true.
        /// </summary>
        public static bool ExistsByTreatmentPlanId(this ITreatmentPlanStages obj, int nTreatmentPlanId)
        {
            return
                (
                 from row in obj.GetCacheDataRows()
                 where
                    Convert.ToInt32(row["TreatmentPlanId"]) == nTreatmentPlanId
                 select Convert.ToInt32(row["treatmentstageid"])).Count() > 0;
        }
    }
}
