/*
 * Reads the shared ListSpecimenCondition table through the inherited Client, either whole as a
 * DataSet or as the id for a given Code.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListSpecimenCondition : DataAccessObject, IListSpecimenCondition {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListSpecimenCondition");
        }

        /// <summary>
        /// Matches Code exactly and returns ListSpecimenConditionId through GetValue&lt;int&gt;.
        /// </summary>
        public int GetIdByCode(string strCode) {
            var sql = @"SELECT ListSpecimenConditionId from {SharedTablesPrefix}ListSpecimenCondition Where Code = ?Code";

            var parameters = new Dictionary<string, object> {
                { "?Code", strCode }
            };
            return Client.GetValue<int>(sql, parameters);
        }
    }
}
