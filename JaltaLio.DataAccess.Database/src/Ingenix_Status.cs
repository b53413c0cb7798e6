/*
 * Reads the Ingenix_Status lookup table, whose name in queries carries the {SharedTablesPrefix}
 * token, either as a whole data set or as a single Description for a given code.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Ingenix_Status : DataAccessObject, IIngenix_Status
    {
        public DataSet Get()
        {
            // The prefix token is joined to the table name here, so GetDataSetByName receives the
            // token-bearing name rather than the bare class name.
            return Client.GetDataSetByName("{SharedTablesPrefix}" + nameof(Ingenix_Status));
        }

        /// <summary>
        /// Selects the description of the given code.
        /// </summary>
        public string GetDescriptionsByCode(string strCode)
        {
            string query = @"SELECT Description 
                            FROM {SharedTablesPrefix}Ingenix_Status
                            WHERE code = ?strCode";

            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?strCode", strCode }
            };

            // The code is bound as ?strCode, and the single Description column is read as a
            // string.
            return Client.GetValue<string>(query, parameters);
        }
    }
}
