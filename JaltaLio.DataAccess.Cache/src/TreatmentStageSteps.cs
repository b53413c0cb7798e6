using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class TreatmentStageSteps
    {
        /// <summary>
        /// The inner join drops stage-step rows whose step id has no cached step row. OrderNum sets
        /// the order of the result.
        /// </summary>
        public static DataSet GetForListView(this ITreatmentStageSteps obj, int nTreatmentStageId, int nType)
        {
            return
                (from
                    row
                    in
                        obj.GetCacheDataRows()
                 join
                    rowTreatmentSteps in obj.Client.TreatmentSteps.GetCacheDataRows()
                on Convert.ToInt32(row["treatmentstepid"]) equals Convert.ToInt32(rowTreatmentSteps["treatmentstepid"])
                 where
                    Convert.ToInt32(row["treatmentstageid"]) == nTreatmentStageId &&
                     Convert.ToInt32(row["type"]) == nType
                 orderby row["OrderNum"]
                 select new
                 {
                     id = Convert.ToInt32(row["id"]),
                     stepName = Convert.ToString(rowTreatmentSteps["StepName"]),
                     type = TreatmentSteps.getTreatmentStepType(obj.Client.TreatmentSteps, Convert.ToInt32(rowTreatmentSteps["StepType"]))
                 }).
                ToDataSet();
        }
     
        /// <summary>
        /// Ids are ordered by ordernum. An empty list comes back when nothing matches.
        /// </summary>
        public static List<int> GeTreatmentStepIdByTreatmentStageId(this ITreatmentStageSteps obj, int nTreatmentStageId, int nType)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["treatmentstageid"]) == nTreatmentStageId && Convert.ToInt32(row["type"]) == nType).OrderBy(row => row["ordernum"]).Select(row => Convert.ToInt32(row["treatmentstepid"])).ToList();
        }

        /// <summary>
        /// Uses the same filter without ordering, so the ids follow the order in which
        /// GetCacheDataRows yields rows.
        /// </summary>
        public static List<int> GetIdsByTreatmentStageIdAndType(this ITreatmentStageSteps obj, int nTreatmentStageId, int nType)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["treatmentstageid"]) == nTreatmentStageId && Convert.ToInt32(row["type"]) == nType).Select(row => Convert.ToInt32(row["treatmentstepid"])).ToList();            
        }
    }
}
