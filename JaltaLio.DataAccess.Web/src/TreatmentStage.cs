/*
 * Reads and writes treatment stages through the Client inherited from DataAccessObject. Get
 * fetches the whole named dataset. Insert and Update send a name-keyed parameter dictionary to the
 * TreatmentStage route, then drop the cached copy so the next Get reloads it.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class TreatmentStage : DataAccessObject, ITreatmentStage
    {
        public System.Data.DataSet Get()
        {
            return Client.GetDataSetByName("TreatmentStage");
        }

        public int Insert(string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType, bool bDisabled, bool bMarkAsSkipped, bool bInquiry)
        {
            var parameters = new Dictionary<string, object> {
				{"strLabel", strLabel},
				{"strName", strName},
				{"nChangePlanStatus", nChangePlanStatus},
				{"nPlanCancelType", nPlanCancelType},
				{"bDisabled", bDisabled},
				{"bMarkAsSkipped", bMarkAsSkipped},
				{"bInquiry", bInquiry}
			};

            // POST returns the new row's id as an int, which Insert hands straight back to the
            // caller.
            int nId = Client.Execute<int>("TreatmentStage", "POST", parameters);

            // Runs only after Execute returns, so a request that throws leaves the cache
            // untouched; when CacheClient is null the null-conditional skips the call.
            Client.CacheClient?.ClearCache("TreatmentStage");

            return nId;
        }

        public void Update(int nTreatmentStageId, string strLabel, string strName, int nChangePlanStatus, int nPlanCancelType,
			bool bDisabled, bool bMarkAsSkipped, bool bInquiry)
        {
            var parameters = new Dictionary<string, object> {
				{"strLabel", strLabel},
				{"strName", strName},
				{"nChangePlanStatus", nChangePlanStatus},
				{"nPlanCancelType", nPlanCancelType},
				{"bDisabled", bDisabled},
				{"bMarkAsSkipped", bMarkAsSkipped},
				{"nTreatmentStageId", nTreatmentStageId},
				{"bInquiry", bInquiry}
			};

            Client.Execute("TreatmentStage", "PUT", parameters);

            Client.CacheClient?.ClearCache("TreatmentStage");
        }
    }
}
