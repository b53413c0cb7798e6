/*
 * Reads the shared carriers table, looking up a carrier's id by name and its name or email domain
 * by id. Both the data-set name and each query keep the {SharedTablesPrefix} token in the table
 * name as written here.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Carriers : DataAccessObject, ICarriers
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}Carriers");
        }

        public int GetIdByName(string strName)
        {
            string strSql =
                @"SELECT CarrierId 
                            FROM {SharedTablesPrefix}Carriers
                            WHERE Name = ?Name";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?Name", strName}
            };

            // Unlike the two lookups below, this result gets no null handling.
            return Client.GetValue<int>(strSql, dictionaryParams);
        }

        public string GetNameById(int id)
        {
            string strSql =
                @"SELECT Name
                            FROM {SharedTablesPrefix}Carriers
                            WHERE CarrierId  = ?Id";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?Id", id}
            };
            string name = Client.GetValue<string>(strSql, dictionaryParams);
            // A missing carrier or null name yields an empty string, so callers never receive
            // null.
            if (name != null)
            {
              return name;
            }
            return "";
        }

        public string GetEmailDomainById(int id)
        {
            string strSql =
                @"SELECT EmailDomain 
                            FROM {SharedTablesPrefix}Carriers
                            WHERE carrierid = ?carrierid";

            Dictionary<string, object> dictionaryParams = new Dictionary<string, object>()
            {
                {"?carrierid", id}
            };
            // The ?? operator turns a missing row or null domain into an empty string, as
            // GetNameById does with its if check.
            return Client.GetValue<string>(strSql, dictionaryParams) ?? "";
        }
    }
}
