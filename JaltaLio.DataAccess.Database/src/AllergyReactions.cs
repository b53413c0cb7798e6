/*
 * Reads the allergy reactions lookup table, named in every query with the {SharedTablesPrefix}
 * token, either as a whole or one column at a time by ID or by reaction text.
 */
using System.Collections.Generic;
using System.Data;
using System.Net.NetworkInformation;

namespace JaltaLio.DataAccess.Database
{
    public class AllergyReactions : DataAccessObject, IAllergyReactions
    {
        /// <summary>
        /// Retrieves the set of allergy reactions.
        /// </summary>
        /// <returns>A dataset containing a table of the allergy reactions.</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}AllergyReactions");
        }

        /// <summary>
        /// Returns the AllergyReaction text of the row whose AllergyReactionId equals id, read
        /// through Client.GetValue&lt;string&gt;.
        /// </summary>
        public string GetAllergyReactionById (int id)
        {
            string qry = "SELECT AllergyReaction";
            qry += " FROM {SharedTablesPrefix}AllergyReactions ";
            qry += "WHERE AllergyReactionId = ?id";

            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?id", id }
            };
            return Client.GetValue<string>(qry, param);
        }

        /// <summary>
        /// Looks up the Snomed column by exact match on the AllergyReaction text rather than on an
        /// ID; the description goes in as a bound parameter.
        /// </summary>
        public string GetSnomedByDescription(string strDescription)
        {
            string qry = "SELECT Snomed";
            qry += " FROM {SharedTablesPrefix}AllergyReactions ";
            qry += "WHERE AllergyReaction = ?strDescription";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?strDescription", strDescription }
            };
            return Client.GetValue<string>(qry, param);
         }
    }
}
