/*
 * Reads and edits document header records. Each write runs its SQL, then stamps DocumentHeaders in
 * DataSetCaching, and then clears the client's cache entry of the same name, so readers see both a
 * newer stamp and fresh data. An empty Header string marks a row as having no header.
 * DeleteHeaderById sets that empty string, and GetAllIdsWithHeader leaves such rows out.
 */
namespace JaltaLio.DataAccess.Database
{
    using Newtonsoft.Json;
    using NLog;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    public class DocumentHeaders : DataAccessObject, IDocumentHeaders
    {
        #region Functions
        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentHeaders");
        }

        public int GetStorageIdById(int nDocumentHeaderId)
        {
            // Delegates to the storage helper, naming the table, key column and column to read.
            // The prefix argument repeats the table name.
            return Client.Storage.GetStorageIdBy(
                tableName: "DocumentHeaders",
                nameIdColumn: "DocumentHeaderId",
                nValueId: nDocumentHeaderId,
                columnToGet: "StorageId",
                prefix: "DocumentHeaders");
        }

        public int Insert(string strDocName, bool bDisabled)
        {
            string strSql = @"INSERT INTO documentheaders (Name, Disabled) VALUES (?Name, ?Disabled)";
            var dict = new Dictionary<string, object>
            {
                {"?Name", strDocName},
                {"?Disabled", bDisabled}
            };
            var result = Client.Execute(strSql, dict, 30);
            // The stamp is written before the cache is cleared. The ?. skips clearing when the
            // client has no cache client.
            Client.DataSetCaching.Update(strName: "DocumentHeaders");
            Client.CacheClient?.ClearCache("DocumentHeaders");
            return result;
        }

        public void Update(string strDocName, bool bDisabled, int nIndex)
        {
            // An unknown DocumentHeaderId matches no row, yet the stamp and cache clear below
            // still run.
            string strSql = @"UPDATE documentheaders SET Name=?Name, Disabled=?Disabled WHERE DocumentHeaderId=?DocumentHeaderId";
            var dict = new Dictionary<string, object>
            {
                {"?Name", strDocName},
                {"?Disabled", bDisabled},
                {"?DocumentHeaderId", nIndex}
            };
            Client.Execute(strSql, dict, 30);
            Client.DataSetCaching.Update(strName: "DocumentHeaders");
            Client.CacheClient?.ClearCache("DocumentHeaders");
        }

        public DataSet GetAllIdsWithHeader()
        {
            // Rows whose Header is NULL are not returned either, since != '' is not true for NULL
            // in SQL.
            string sql = "SELECT DocumentHeaderId FROM DocumentHeaders WHERE Header != ''";
            DataSet ds = Client.GetDataSet(sql);
            return ds;
        }

        public byte[] GetHeaderById(int nDocumentHeaderId)
        {
            string strSql = @"SELECT Header FROM documentheaders WHERE DocumentHeaderId = ?DocumentHeaderId";
            var dctValues = new Dictionary<string, object>
            {
                {"?DocumentHeaderId", nDocumentHeaderId}
            };
            string header = Client.GetValue<string>(strSql, dctValues);
            // ASCII encoding turns any character above 127 into '?', so header text is expected to
            // be plain ASCII.
            return Encoding.ASCII.GetBytes(header);
        }

        public void DeleteHeaderById(int nDocumentHeaderId)
        {
            // The row is kept and only its header is emptied, so GetAllIdsWithHeader stops listing
            // it.
            string strSql = @"UPDATE documentheaders SET Header = '' WHERE DocumentHeaderId = ?DocumentHeaderId";
            var dctValues = new Dictionary<string, object>
            {
                {"?DocumentHeaderId", nDocumentHeaderId}
            };
            Client.Execute(strSql, dctValues, 30);
            Client.DataSetCaching.Update(strName: "DocumentHeaders");
            Client.CacheClient?.ClearCache("DocumentHeaders");
        }

        #endregion
    }
}
