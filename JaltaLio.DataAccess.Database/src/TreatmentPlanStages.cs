using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object class for the TreatmentPlanStages table.
    /// </summary>
    public class TreatmentPlanStages: DataAccessObject, ITreatmentPlanStages
    {
        /// <summary>
        /// Returns TreatmentPlanStages DataSet.
        /// </summary>
        /// <returns>Data set</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("TreatmentPlanStages");
        }

        /// <summary>
        /// Check if TreatmentStage param exists in plan/stage table, or, when the plan has no stages, if the TreatmentStage exists and is enabled
        /// </summary>
        /// <param name="nTreatmentPlanId"></param>
        /// <param name="nTreatmentStageId"></param>
        /// <returns></returns>
        public bool HasTreatmentPlanStage(int nTreatmentPlanId, int nTreatmentStageId)
        {
            // When the plan has no rows of its own, any enabled stage counts as belonging to it;
            // once the plan has at least one row, only its own listed stages count.
            var exists = false;
            if (this.ExistsByTreatmentPlanId(nTreatmentPlanId))
            {
                exists = ExistsByTreatmentPlanIdAndTreatmentStageId(nTreatmentPlanId, nTreatmentStageId);
            }
            else
            {
                // This fallback checks only that the stage exists and is not disabled, so every
                // enabled stage passes for a plan with no stage rows.
                exists = this.Client.TreatmentStage.ExistsById(nTreatmentStageId);
            }

            return exists;
        }

        /// <summary>
        /// Check if any row exists under TreatmentPlanId param
        /// </summary>
        /// <param name="nTreatmentPlanId"></param>
        /// <returns></returns>
        public bool ExistsByTreatmentPlanId(int nTreatmentPlanId)
        {
            const string SQL = @"
                SELECT TreatmentStageId 
                FROM TreatmentPlanStages 
                WHERE TreatmentPlanId = ?TreatmentPlanId";


            Dictionary<string, object> Params = new Dictionary<string, object>
                {
                    {"?TreatmentPlanId", nTreatmentPlanId}
                };
            // Only the first row's TreatmentStageId is read, so the result rests on that stage id
            // being greater than zero rather than on the row count.
            var exists = this.Client.GetValue<int>(SQL, Params) > 0;
            return exists;
        }

        /// <summary>
        /// Check if any row exists under TreatmentPlanId and TreatmentStageId params
        /// </summary>
        /// <param name="nTreatmentPlanId"></param>
        /// <param name="nTreatmentStageId"></param>
        /// <returns></returns>
        public bool ExistsByTreatmentPlanIdAndTreatmentStageId(int nTreatmentPlanId, int nTreatmentStageId)
        {
            // The join with TreatmentStage drops disabled stages, so a plan row that points at a
            // disabled stage reads as absent.
            const string strSQL = @"
                SELECT TreatmentPlanStages.TreatmentStageId 
                FROM TreatmentPlanStages 
                    INNER JOIN TreatmentStage ON (TreatmentPlanStages.TreatmentStageId = TreatmentStage.TreatmentStageId)
                WHERE NOT Disabled
                    AND TreatmentPlanStages.TreatmentPlanId = ?TreatmentPlanId
                    AND TreatmentPlanStages.TreatmentStageId = ?TreatmentStageId";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?TreatmentPlanId", nTreatmentPlanId},
                    {"?TreatmentStageId", nTreatmentStageId}
                };
            // True only when the matching row's stage id is greater than zero.
            var exists = this.Client.GetValue<int>(strSQL, paramsDB) > 0;

            return exists;
        }

        /// <summary>
        /// This methods inserts a new record into the DB.
        /// Params: treatmentstageid, ordernum
        /// </summary>
        /// <returns> new id. </returns>
		public int Insert(int nTreatmentPlanID, int nTreatmentStageID, int nOrderNum)
        {
            const string strSQL = @"INSERT INTO TreatmentPlanStages (TreatmentPlanId, TreatmentStageId, OrderNum) VALUES (?id,?treatmentstageid,?ordernum)";

            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?id", nTreatmentPlanID},
                    {"?treatmentstageid", nTreatmentStageID},
                    {"?ordernum", nOrderNum}
                };

            // The value returned is whatever Execute yields for the insert, and callers receive it
            // as the new id.
            int nRet = this.Client.Execute(strSQL, paramsDB);

            // The cached data set is rebuilt after the write so later Get calls see the new row.
            this.Client.DataSetCaching.Update("TreatmentPlanStages");

            // CacheClient may be null, and then only the data set cache is refreshed.
            this.Client.CacheClient?.ClearCache("TreatmentPlanStages");

            return nRet;
        }

        /// <summary>
        /// Update a group of records using the params of the custom data table passed as a parameter
        /// </summary>
        /// <param name="dtTreatmentPlanStages">Table of new values</param>
		public void Update(DataTable dtTreatmentPlanStages)
        {
            // Each row must carry TreatmentPlanStageId and OrderNum; a missing column throws and a
            // DBNull value fails conversion, after which rows already handled stay saved.
            foreach (DataRow dataRowPlanStage in dtTreatmentPlanStages.Rows)
            {
                int nTreatmentPlanStageId = Convert.ToInt32(dataRowPlanStage["TreatmentPlanStageId"]);
                int nOrderNum = Convert.ToInt32(dataRowPlanStage["OrderNum"]);
                // Each row runs its own UPDATE and cache refresh, so a table of n rows refreshes
                // the cache n times.
                this.Update(nTreatmentPlanStageId, nOrderNum);
            }
        }

		/// <summary>
		/// Only OrderNum changes; the plan and stage of the row keep their values.
		/// </summary>
		void Update(int nTreatmentPlanStageId, int nOrderNum)
        {
            const string strSQL = @"UPDATE TreatmentPlanStages SET OrderNum=?ordernum WHERE TreatmentPlanStageId=?nTreatmentPlanStageId";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?ordernum", nOrderNum},
                    {"?nTreatmentPlanStageId", nTreatmentPlanStageId}
                };

            this.Client.Execute(strSQL, paramsDB);

            // Refreshed after every write, in the same order as the insert path: data set first,
            // then the cache client.
            this.Client.DataSetCaching.Update("TreatmentPlanStages");

            this.Client.CacheClient?.ClearCache("TreatmentPlanStages");
        }

		public void Delete(int nTreatmentPlanStageID)
        {
            const string strSQL = @"DELETE FROM TreatmentPlanStages WHERE TreatmentPlanStageID=?nTreatmentPlanStageID";

            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?nTreatmentPlanStageID", nTreatmentPlanStageID}
                };

            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentPlanStages");

            this.Client.CacheClient?.ClearCache("TreatmentPlanStages");
        }

        /// <summary>
        /// Returns a data-table which contains all TreatmentPlanStages records which match a given treatment plan Id.
        /// </summary>
        /// <param name="id"></param>
		public DataTable GetByTreatmentPlanId(int id)
        {
            // The columns come back in database order with no ORDER BY, so callers that need the
            // stages in plan order must sort on ordernum.
            const string strSQL = @"SELECT treatmentstageid, ordernum FROM TreatmentPlanStages WHERE TreatmentPlanId = ?TreatmentPlanId";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?TreatmentPlanId", id}
                };

            return this.Client.GetDataTable(strSQL, paramsDB);
        }
    }
}
