/*
 * Gives access to the shared ListSpecimenRejectReasons table through the inherited Client: the
 * whole table as a DataSet, or one id for a description.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListSpecimenRejectReasons : DataAccessObject, IListSpecimenRejectReasons {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListSpecimenRejectReasons");
        }

        /// <summary>
        /// Matching is on the full Description text, sent as a parameter, and the result is
        /// whatever GetValue&lt;int&gt; makes of the selected id.
        /// </summary>
        public int GetIdByDescription(string strDescription) {
            var sql = @"SELECT ListSpecimenRejectReasonsId from {SharedTablesPrefix}ListSpecimenRejectReasons Where Description = ?Description";

            var parameters = new Dictionary<string, object> {
                { "?Description", strDescription }
            };
            return Client.GetValue<int>(sql, parameters);
        }
    }
}
