/*
 * Maintains the ordered steps of treatment plans. Get reads the full set by the name
 * "TreatmentPlanSteps". Insert, Update and Delete each call Client.Execute and then clear the
 * CacheClient entry under that same name.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITreatmentPlanSteps" />
    public class TreatmentPlanSteps : DataAccessObject, ITreatmentPlanSteps
    {
        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet Get()
        {
            return Client.GetDataSetByName("TreatmentPlanSteps");
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTreatmentPlanID"></param>
        /// <param name="nTreatmentStepID"></param>
        /// <param name="nOrderNum"></param>
        /// <returns></returns>
        public new int Insert(int nTreatmentPlanID, int nTreatmentStepID, int nOrderNum)
        {
            // nOrderNum is sent as given; nothing here checks it for gaps or repeats within a
            // plan.
            var parameters = new Dictionary<string, object> {
                { "nTreatmentPlanID", nTreatmentPlanID },
                { "nTreatmentStepID", nTreatmentStepID },
                { "nOrderNum", nOrderNum }
            };
            var retVal = Client.Execute<int>("TreatmentPlanSteps", "POST", parameters);
            // Clearing runs only after Execute returns, so a failed write leaves the entry in
            // place. The ?. skips it when no CacheClient is set.
            Client.CacheClient?.ClearCache("TreatmentPlanSteps");
            return retVal;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTreatmentPlanStepId"></param>
        /// <param name="nOrderNum"></param>
        public new void Update(int nTreatmentPlanStepId, int nOrderNum)
        {
            // Update sends only the order number and the step row id. The plan and step ids given
            // at insert time are not among its keys.
            var parameters = new Dictionary<string, object> {
                { "nOrderNum", nOrderNum },
                { "nTreatmentPlanStepId", nTreatmentPlanStepId }
            };

            Client.Execute("TreatmentPlanSteps", "PUT", parameters);
            Client.CacheClient?.ClearCache("TreatmentPlanSteps");
        }

        /// <summary>
        /// Delete a treatment plan step.
        /// </summary>
        /// <param name="nTreatmentPlanStepId"></param>
        /// <returns></returns>
        public new void Delete(int nTreatmentPlanStepId)
        {
            var parameters = new Dictionary<string, object> {
                { "nTreatmentPlanStepId", nTreatmentPlanStepId }
            };

            Client.Execute("TreatmentPlanSteps", "DELETE", parameters);
            // Delete clears the cache like the other two writes, under the same
            // "TreatmentPlanSteps" name and only after Execute returns.
            Client.CacheClient?.ClearCache("TreatmentPlanSteps");
        }
    }
}
