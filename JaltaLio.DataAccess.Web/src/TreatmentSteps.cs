/*
 * Creates, edits and reads treatment step definitions through the TreatmentSteps route of the
 * shared Client. Insert and Update build the same fifteen named values, and Update adds
 * nTreatmentStepId as the row key. Both clear the TreatmentSteps cache once the server call
 * returns, so the next Get fetches fresh data.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class TreatmentSteps : DataAccessObject, ITreatmentSteps
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("TreatmentSteps");
		}

		public int Insert(string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2, 
			int nDaysAfter, int nDaysRelation, bool bDisabled, int nAssignedToId, int nTreatmentStageId, 
			int nStepCategory, bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue)
		{
            // Keys match the parameter names exactly. The collection initializer calls Add, so
            // repeating a key would throw ArgumentException at runtime before any request is sent.
            var parameters = new Dictionary<string, object> {
				{"strStepName", strStepName},
				{"strDisplayName", strDisplayName},
				{"nStepType", nStepType},
				{"nObjectId", nObjectId},
				{"nObjectId2", nObjectId2},
				{"nDaysAfter", nDaysAfter},
				{"nDaysRelation", nDaysRelation},
				{"bDisabled", bDisabled},
				{"nAssignedToId", nAssignedToId},
				{"nTreatmentStageId", nTreatmentStageId},
				{"nStepCategory", nStepCategory},
				{"bAutomaticallyPerform", bAutomaticallyPerform},
				{"strMessage", strMessage},
				{"bSkipManualStep", bSkipManualStep},
				{"nSkipManualStepAfterValue", nSkipManualStepAfterValue}
			};

            // The int from Execute is the id of the new step and becomes Insert's return value.
            int nId = Client.Execute<int>("TreatmentSteps", "POST", parameters);

            Client.CacheClient?.ClearCache("TreatmentSteps");

            return nId;
        }

        public void Update(int nTreatmentStepId, string strStepName, string strDisplayName, int nStepType, int nObjectId, int nObjectId2,
			int nDaysAfter, int nDaysRelation, bool bDisabled, int nAssignedToId, int nTreatmentStageId, int nStepCategory, 
			bool bAutomaticallyPerform, string strMessage, bool bSkipManualStep, int nSkipManualStepAfterValue)
        {
            // nTreatmentStageId is a field of the step and is sent next to the row key
            // nTreatmentStepId. Both are plain ints in one dictionary, so swapping the two keys
            // would not be caught at compile time.
            var parameters = new Dictionary<string, object> {
				{"strStepName", strStepName},
				{"strDisplayName", strDisplayName},
				{"nStepType", nStepType},
				{"nObjectId", nObjectId},
				{"nObjectId2", nObjectId2},
				{"nDaysAfter", nDaysAfter},
				{"nDaysRelation", nDaysRelation},
				{"bDisabled", bDisabled},
				{"nAssignedToId", nAssignedToId},
				{"nTreatmentStageId", nTreatmentStageId},
				{"nStepCategory", nStepCategory},
				{"bAutomaticallyPerform", bAutomaticallyPerform},
				{"strMessage", strMessage},
				{"nTreatmentStepId", nTreatmentStepId},
				{"bSkipManualStep", bSkipManualStep},
				{"nSkipManualStepAfterValue", nSkipManualStepAfterValue}
			};

            Client.Execute("TreatmentSteps", "PUT", parameters);

            Client.CacheClient?.ClearCache("TreatmentSteps");
        }
    }
}
