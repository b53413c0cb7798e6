/*
 * Reads HCPCS code rows, either the whole table or the single row matching a code.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;
    using System.Web;

    public class HCPCS : DataAccessObject, IHCPCS
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}HCPCS");
        }

        public DataRow GetByCode(string strCode)
        {
            // Uses the same {SharedTablesPrefix} table token as Get, so both methods read one
            // table. The code is bound as a parameter and compared with = against Hcpcs_Code.
            string strSQL = "SELECT * FROM {SharedTablesPrefix}HCPCS WHERE Hcpcs_Code=?code";

            System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>() {
                { "?code", strCode }
            };

            return Client.GetDataRow(strSQL, parameters);
        }
    }
}
