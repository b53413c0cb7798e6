using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Queries over the link rows that tie treatment steps to plans.
    /// </summary>
    public static class TreatmentPlanSteps
    {
        public static DataSet GetForListView(this ITreatmentPlanSteps obj, int nTreatmentPlanID)
        {
            // The join compares the raw column values as objects, so both TreatmentStepId columns
            // must hold the same boxed type for rows to match.
            return
                (from
                    row
                    in
                        obj.GetCacheDataRows()
                 join
                    rowTreatmentSteps in obj.Client.TreatmentSteps.GetCacheDataRows()
                on
                    row["TreatmentStepId"] equals rowTreatmentSteps["TreatmentStepId"]
                 where Convert.ToInt32(row["TreatmentPlanId"]) == nTreatmentPlanID
                 orderby row["OrderNum"]
                 select new
                 {
                     // StepType is turned into its display text for each row.
                     treatmentPlanStepId = Convert.ToInt32(row["TreatmentPlanStepId"]),
                     stepName = Convert.ToString(rowTreatmentSteps["StepName"]),
                     type = TreatmentSteps.getTreatmentStepType(obj.Client.TreatmentSteps, Convert.ToInt32(rowTreatmentSteps["StepType"]))
                 }).
                ToDataSet();
        }
    }
}
