/*
 * Manages the rows linking treatment steps to stages. Get reads the TreatmentStageSteps dataset,
 * Insert adds a link and returns its id, and Update and Delete act on one link by id. Each write
 * clears that dataset's cache once the request returns.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class TreatmentStageSteps : DataAccessObject, ITreatmentStageSteps
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("TreatmentStageSteps");
		}

		public int Insert(int nTreatmentStageId, int nTreatmentStepID, int nType, int nOrderNum)
		{
			var parameters = new Dictionary<string, object> {
				{"nTreatmentStageId", nTreatmentStageId},
				{"nType", nType},
				{"nTreatmentStepID", nTreatmentStepID},
				{"nOrderNum", nOrderNum}
			};

			int nId = Client.Execute<int>("TreatmentStageSteps", "POST", parameters);

			Client.CacheClient?.ClearCache("TreatmentStageSteps");

			return nId;
		}

		/// <summary>
		/// Only nOrderNum can be changed here; the stage, step and type of an existing link are not
		/// sent.
		/// </summary>
		public void Update(int nTreatmentStageStepId, int nOrderNum)
		{
			var parameters = new Dictionary<string, object> {
				{"nOrderNum", nOrderNum},
				{"nTreatmentStageStepId", nTreatmentStageStepId}
			};

			Client.Execute("TreatmentStageSteps", "PUT", parameters);

			Client.CacheClient?.ClearCache("TreatmentStageSteps");
		}

		public void Delete(int nTreatmentStageStepId)
		{
			var parameters = new Dictionary<string, object> {
				{"nTreatmentStageStepId", nTreatmentStageStepId}
			};

			// DELETE carries the id in the same kind of parameter dictionary the other verbs use.
			Client.Execute("TreatmentStageSteps", "DELETE", parameters);

			Client.CacheClient?.ClearCache("TreatmentStageSteps");
		}
	}
}
