/*
 * Reads and writes rows of the PhotoTags table through the inherited Client. Get returns the data
 * set the client holds under the name PhotoTags. Insert, Update and UpdateDisabled each run one
 * parameterised statement. Each then uses that same name to update the client's DataSetCaching
 * entry and clear the CacheClient entry.
 */
using JaltaLio.Storage;
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Http;

namespace JaltaLio.DataAccess.Database
{
    public class PhotoTags : DataAccessObject, IPhotoTags
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PhotoTags");
        }

        /// <summary>
        /// Returns whatever Client.Execute reports for the insert. The cache steps come after the
        /// statement, so if Execute throws, neither cache step runs.
        /// </summary>
        public int Insert(string strName, bool bDisabled, string strDescription)
        {
            string strSql = "INSERT INTO PhotoTags (Name, Disabled, Description) VALUES (?name,?disabled,?description)";
           
            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?name", strName },
                { "?disabled", bDisabled},
                { "?description", strDescription }
            };

            int ret = Client.Execute(strSql, parameters);

            Client.DataSetCaching.Update("PhotoTags");
            // The null-conditional call skips clearing when no CacheClient is set; the
            // DataSetCaching call above is not guarded this way.
            Client.CacheClient?.ClearCache("PhotoTags");

            return ret;
        }
        
        public void Update(int nPhotoTagId, string strName, bool bDisabled, string strDescription)
        {
            string strSql = "UPDATE PhotoTags SET Name=?name, Disabled=?disabled, Description=?description WHERE PhotoTagId=?phototagid";
            
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?disabled", bDisabled},
                { "?phototagid", nPhotoTagId },
                {"?description", strDescription}
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("PhotoTags");
            Client.CacheClient?.ClearCache("PhotoTags");
        }

        /// <summary>
        /// Changes only the Disabled flag and leaves Name and Description as stored, whereas Update
        /// overwrites all three columns.
        /// </summary>
        public void UpdateDisabled(int nPhotoTagId, bool bDisabled)
        {
            string strSql = "UPDATE PhotoTags SET Disabled=?disabled WHERE PhotoTagId=?phototagid";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>
            {
                { "?disabled", bDisabled },
                { "?phototagid", nPhotoTagId }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("PhotoTags");
            Client.CacheClient?.ClearCache("PhotoTags");
        }
    }
}
