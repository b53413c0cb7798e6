/*
 * Manages the rows that attach treatment steps to a treatment stage, each tagged with a type and
 * an order number. One read returns the step ids for a single stage and type in OrderNum order.
 * Another returns every step id, type and order number for a stage as a table. Exists tests for
 * one exact stage, step and type combination. Inserts, order changes and deletes run single
 * statements through Client, then refresh the named data set and clear the TreatmentStageSteps
 * cache entry.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access object class for the TreatmentStageSteps table.
    /// </summary>
    public class TreatmentStageSteps : DataAccessObject, ITreatmentStageSteps
    {
        /// <summary>
        /// Returns TreatmentStageSteps DataSet.
        /// </summary>
        /// <returns>Data set</returns>
        public DataSet Get()
        {
            return Client.GetDataSetByName("TreatmentStageSteps");
        }

		public List<int> GetIdsByTreatmentStageIdAndType(int nTreatmentStageId, int nType)
        {
            // Filters on both stage and type, so steps of other types under the same stage are
            // left out. The ordernum sort makes the list follow the stage's step order.
            const string SQL = @"SELECT treatmentstepid
                            FROM TreatmentStageSteps
                            WHERE treatmentstageid = ?Id AND type = ?Type
                            ORDER BY ordernum;";
            Dictionary<string, object> Params = new Dictionary<string, object>{{"?Id", nTreatmentStageId}, {"?Type", nType}};

            List<int> lRet = default(List<int>);

            lRet = Client.GetList<int>(SQL, Params);
            return lRet;
        }

		public int Insert(int nTreatmentStageId, int nTreatmentStepID, int nType, int nOrderNum)
        {
            // Fills the same three columns that Exists tests (stage, step, type), so calling
            // Exists first tells whether this combination is already present.
            const string strSQL = @"INSERT INTO TreatmentStageSteps (treatmentstageid, TreatmentStepId, type, OrderNum) VALUES (?treatmentstageid,?treatmentstepid,?type, ?ordernum)";

            var paramsDB = new Dictionary<string, object> { { "?treatmentstageid", nTreatmentStageId }, { "?type", nType }, { "?treatmentstepid", nTreatmentStepID }, { "?ordernum", nOrderNum } };

            int nRet = this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentStageSteps");

            this.Client.CacheClient?.ClearCache("TreatmentStageSteps");

            return nRet;
        }

		public void Update(int nTreatmentStageStepId, int nOrderNum)
        {
            // Rows are keyed by the id column, the same column Exists selects, and only OrderNum
            // changes.
            const string strSQL = @"UPDATE TreatmentStageSteps SET OrderNum=?nOrderNum WHERE id=?TreatmentStageStepId";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?nOrderNum", nOrderNum},
                    {"?TreatmentStageStepId", nTreatmentStageStepId}
                };

            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentStageSteps");

            this.Client.CacheClient?.ClearCache("TreatmentStageSteps");
        }

		public void Delete(int nTreatmentStageStepId)
        {
            // Deletes one row by that same id key, leaving other rows for the stage untouched.
            const string strSQL = @"DELETE FROM TreatmentStageSteps WHERE id=?TreatmentStageStepId";

            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?TreatmentStageStepId", nTreatmentStageStepId}
                };

            this.Client.Execute(strSQL, paramsDB);

            this.Client.DataSetCaching.Update("TreatmentStageSteps");

            this.Client.CacheClient?.ClearCache("TreatmentStageSteps");
        }
		public DataTable GetIdsByTreatmentStageId(int nTreatmentStageId)
        {
            // Unlike GetIdsByTreatmentStageIdAndType, there is no type filter and no ORDER BY
            // here. Callers who need step order must sort on the ordernum column themselves.
            const string strSQL = @"SELECT treatmentstepid, type, ordernum
                            FROM TreatmentStageSteps
                            WHERE treatmentstageid = ?Id;";

            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?Id", nTreatmentStageId}
                };
            return Client.GetDataTable(strSQL, paramsDB);
        }

		public bool Exists(int nTreatmentStageId, int nTreatmentStepID, int nType)
        {
            const string strSQL = @"SELECT id FROM TreatmentStageSteps WHERE treatmentstageid = ?treatmentstageid AND treatmentstepid = ?treatmentstepid AND type = ?type;";


            Dictionary<string, object> paramsDB = new Dictionary<string, object>
                {
                    {"?treatmentstageid", nTreatmentStageId},
                    {"?type", nType},
                    {"?treatmentstepid", nTreatmentStepID},
                };

            // The selected id is compared with zero, so a matching row counts as existing only
            // when its id is positive.
            var Ret = this.Client.GetValue<int>(strSQL, paramsDB);

            var result = Ret > 0 ? true : false;

            return result;
        }
    }
}
