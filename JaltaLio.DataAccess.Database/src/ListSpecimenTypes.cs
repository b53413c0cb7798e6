/*
 * Reads the shared ListSpecimenTypes table through the inherited Client, either whole as a DataSet
 * or as the id matching one concept code.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public class ListSpecimenTypes : DataAccessObject, IListSpecimenTypes {
        public DataSet Get() {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListSpecimenTypes");
        }

        /// <summary>
        /// The concept code is passed as a parameter and compared for equality with ConceptCode.
        /// </summary>
        public int GetIdByConceptCode(string strConceptCode) {
            var sql = @"SELECT ListSpecimenTypesId from {SharedTablesPrefix}ListSpecimenTypes Where ConceptCode = ?ConceptCode";

            var parameters = new Dictionary<string, object> {
                { "?ConceptCode", strConceptCode }
            };
            return Client.GetValue<int>(sql, parameters);
        }
    }
}
