/*
 * Reads the allergy severities lookup table, named with the {SharedTablesPrefix} token like the
 * allergy reactions queries, either as a whole through Get or as a single severity text by ID.
 */
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;

namespace JaltaLio.DataAccess.Database
{
    public class AllergySeverities : DataAccessObject, IAllergySeverities
    {
        /// <summary>
        /// Retrieves the set of allergy severities.
        /// </summary>
        /// <returns>A dataset containing a table of the allergy severities.</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}AllergySeverities");
        }

        /// <summary>
        /// Returns the AllergySeverity text for the given AllergySeverityId through
        /// Client.GetValue&lt;string&gt;.
        /// </summary>
        public string GetAllergySeverityById(int id)
        {
            string qry = "SELECT AllergySeverity";
            qry += " FROM {SharedTablesPrefix}AllergySeverities ";
            qry += "WHERE AllergySeverityId = ?Id";

            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?Id", id },
            };
            return Client.GetValue<string>(qry, param);
        }
    }
}
