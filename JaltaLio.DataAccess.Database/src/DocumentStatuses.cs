/*
 * Reads and writes document status rows, each a status text with a disabled flag. Both writes
 * follow the same order as the other lookup tables: run the SQL, stamp DocumentStatuses in
 * DataSetCaching, then clear the cache entry of that name if a cache client exists.
 */
namespace JaltaLio.DataAccess.Database
{
    using Newtonsoft.Json;
    using NLog;
    using System.Collections.Generic;
    using System.Data;

    public class DocumentStatuses : DataAccessObject, IDocumentStatuses
    {
        #region Functions

        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentStatuses");
        }
        
        public int Insert(string strDocumentStatus, bool bDisabled)
        {
            string strSql = "INSERT INTO DocumentStatuses (DocumentStatus, Disabled) VALUES (?documentstatus,?disabled)";
            var dict = new Dictionary<string, object> { { "?documentstatus", strDocumentStatus }, { "?disabled", bDisabled } };
            var result = Client.Execute(strSql, dict, 30);
            Client.DataSetCaching.Update(strName: "DocumentStatuses");
            Client.CacheClient?.ClearCache("DocumentStatuses");
            return result;
        }

        public void Update(int nDocumentStatusID, string strDocumentStatus, bool bDisabled)
        {
            // A status is turned off through the Disabled flag, not by deleting the row. An
            // unknown ID matches no row, while the stamp and cache clear still run.
            string strSql = @"UPDATE DocumentStatuses SET DocumentStatus=?documentstatus, Disabled=?disabled WHERE DocumentStatusID=?documentstatusid";
            var dict = new Dictionary<string, object> { { "?documentstatus", strDocumentStatus }, { "?disabled", bDisabled }, { "?documentstatusid", nDocumentStatusID } };
            Client.Execute(strSql, dict, 30);
            Client.DataSetCaching.Update(strName: "DocumentStatuses");
            Client.CacheClient?.ClearCache("DocumentStatuses");
        }
        #endregion
    }
}
