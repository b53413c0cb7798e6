/*
 * Looks up ethnicity rows in the Ethnics table, either as the whole named data set or by exact
 * description.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Ethnics : DataAccessObject, IEthnics
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Ethnics");
        }
        public DataRow GetByDescription(string strDescription)
        {
            string strSQL = @"SELECT * 
                            FROM Ethnics
                            WHERE Description = ?Description";
            // The description is bound unchanged, so it is matched without the lower-casing that
            // the document type name lookups apply.
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?Description", strDescription }
            };
            return Client.GetDataRow(strSQL, Parameters);
        }
        public string GetEthnicValueByDescription(string strDescription)
        {
            // Returns just the EthnicValue column of the row whose Description matches, for
            // callers who need that value without the row.
            string strSQL = @"SELECT EthnicValue
                            FROM Ethnics
                            WHERE Description = ?Description";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?Description", strDescription }
            };
            return Client.GetValue<string>(strSQL, Parameters);
        }
    }
}
