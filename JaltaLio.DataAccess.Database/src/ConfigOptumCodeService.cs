/*
 * Reads and updates a one-row configuration table, Id 1, that holds a URL, a user name and a
 * password. Get returns the copy Client keeps by name, so Update refreshes Client.DataSetCaching
 * after writing and then clears the Client.CacheClient entry when that client is present.
 */
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class ConfigOptumCodeService : DataAccessObject, IConfigOptumCodeService, IDataAccessCacheObject
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ConfigOptumCodeService");
        }


        /// <summary>
        /// Not needed now but still a good example of how to get config by id type table.
        /// </summary>
        /// <returns></returns>
        public DataRow GetById()
        {
            string strSelect = @"SELECT * FROM ConfigOptumCodeService WHERE Id = 1";

            return Client.GetDataRow(strSelect, null);
        }


        /// <summary>
        /// Stores the given values in row Id 1 only, then refreshes both caches so that a later Get
        /// returns the new values.
        /// </summary>
        public void Update(string url, string user, string password)
        {
            string queryText = "UPDATE configoptumcodeservice SET Url = ?Url, User = ?User, Password = ?Password WHERE Id = 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?Url", url);
            parameters.Add("?User", user);
            parameters.Add("?Password", password);

            Client.Execute(queryText, parameters);

            Client.DataSetCaching.Update("ConfigOptumCodeService");
            Client.CacheClient?.ClearCache("ConfigOptumCodeService");
        }
    }
}
