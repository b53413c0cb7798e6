/*
 * Reads and writes the TreatmentPlanSteps table, which links a treatment plan to a treatment step
 * with an order number. Get returns the whole table as a named data set. Insert, Update and Delete
 * each run one SQL statement through the shared Client. After the statement they refresh the named
 * data set and then clear the matching cache entry, always in that order.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object class for the TreatmentPlanSteps table.
    /// </summary>
    public class TreatmentPlanSteps : DataAccessObject, ITreatmentPlanSteps
    {
        /// <summary>
        /// Returns TreatmentPlanSteps DataSet.
        /// </summary>
        /// <returns>Data set</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("TreatmentPlanSteps");
        }
        
        /// <summary>
        /// This methods inserts a new record into the DB.
        /// Params: TreatmentPlanId, treatmentstepid, ordernum
        /// </summary>
        /// <returns> new id. </returns>
		public int Insert(int nTreatmentPlanID, int nTreatmentStepID, int nOrderNum)
        {
            const string strSQL = @"INSERT INTO TreatmentPlanSteps (TreatmentPlanId, TreatmentStepId, OrderNum) VALUES (?id,?treatmentstepid,?ordernum)";

            var paramsDB = new Dictionary<string, object> { { "?id", nTreatmentPlanID }, { "?treatmentstepid", nTreatmentStepID }, { "?ordernum", nOrderNum } };

            // The value reported by Client.Execute is passed back unchanged as this method's
            // result.
            int nRet = this.Client.Execute(strSQL, paramsDB);

            // Called only after Execute, with the same name that Get() passes to GetDataSetByName,
            // so whatever is held under that name is updated after the write.
            this.Client.DataSetCaching.Update("TreatmentPlanSteps");

            // CacheClient can be null; the null-conditional call then skips clearing without
            // raising an error.
            this.Client.CacheClient?.ClearCache("TreatmentPlanSteps");

            return nRet;
        }

		/// <summary>
		/// Changes only OrderNum of the row whose own TreatmentPlanStepId matches; the plan and
		/// step links stay as they are, and an id with no row changes nothing.
		/// </summary>
		public void Update(int nTreatmentPlanStepId, int nOrderNum)
        {
            const string strSQL = @"UPDATE TreatmentPlanSteps SET OrderNum=?ordernum WHERE TreatmentPlanStepId=?nTreatmentPlanStepId";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?ordernum", nOrderNum},
                    {"?nTreatmentPlanStepId", nTreatmentPlanStepId}
                };

            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentPlanSteps");

            this.Client.CacheClient?.ClearCache("TreatmentPlanSteps");
        }

		/// <summary>
		/// Removes one link row by its own key, not by plan id or step id.
		/// </summary>
		public void Delete(int nTreatmentPlanStepId)
        {
            const string strSQL = @"DELETE FROM TreatmentPlanSteps WHERE TreatmentPlanStepId=?nTreatmentPlanStepId";

            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?nTreatmentPlanStepId", nTreatmentPlanStepId}
                };

            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentPlanSteps");

            this.Client.CacheClient?.ClearCache("TreatmentPlanSteps");
        }
    }
}
