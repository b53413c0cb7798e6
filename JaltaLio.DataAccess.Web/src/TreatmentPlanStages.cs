using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITreatmentPlanStages" />
    public class TreatmentPlanStages : DataAccessObject, ITreatmentPlanStages
    {



        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet Get()
        {
            // The cache key matches the name used in Insert, Update and Delete.
            return Client.GetDataSetByName("TreatmentPlanStages");
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTreatmentPlanID"></param>
        /// <param name="nTreatmentStageID"></param>
        /// <param name="nOrderNum"></param>
        /// <returns></returns>
        public new int Insert(int nTreatmentPlanID, int nTreatmentStageID, int nOrderNum)
        {
            // nOrderNum sets the stage's position within the plan.
            var parameters = new Dictionary<string, object> {
                { "nTreatmentPlanID", nTreatmentPlanID },
                { "nTreatmentStageID", nTreatmentStageID },
                { "nOrderNum", nOrderNum }
            };
            // The new plan-stage link id is returned.
            var retVal = Client.Execute<int>("TreatmentPlanStages", "POST", parameters);
            Client.CacheClient?.ClearCache("TreatmentPlanStages");
            return retVal;
        }



        /// <summary>
        /// Update data.
        /// </summary>
        /// <param name="dtTreatmentPlanStages">Datatable of treatment plan stages.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new void Update(DataTable dtTreatmentPlanStages)
        {
            // The whole DataTable is sent in one request, so many stages can be updated in one
            // call.
            var parameters = new Dictionary<string, object> {
                { "dtTreatmentPlanStages", dtTreatmentPlanStages }
            };

            // The table is passed as one object; which rows change is decided by the service.
            Client.Execute("TreatmentPlanStages", "PUT", parameters);
            // The cache is cleared after a successful write.
            Client.CacheClient?.ClearCache("TreatmentPlanStages");
        }

        /// <summary>
        /// Delete a treatment plan stage.
        /// </summary>
        /// <param name="nTreatmentPlanStageID"></param>
        /// <returns></returns>
        public new void Delete(int nTreatmentPlanStageID)
        {
            var parameters = new Dictionary<string, object> {
                { "nTreatmentPlanStageID", nTreatmentPlanStageID }
            };
            
            // The link is deleted by its own id.
            Client.Execute("TreatmentPlanStages", "DELETE", parameters);
            // The cache is cleared after the delete so that Get no longer lists the stage.
            Client.CacheClient?.ClearCache("TreatmentPlanStages");
        }
    }
}
