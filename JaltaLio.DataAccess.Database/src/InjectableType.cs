/*
 * Reads and writes the InjectableType lookup table. Get returns a named DataSet from the Client
 * instead of querying directly. Each write refreshes that cached DataSet and clears the optional
 * cache client, so later Get calls see the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class InjectableType : DataAccessObject, IInjectableType, IDataAccessCacheObject
    {
        #region IDataAccessCacheObject Members

        public DataSet Get()
        {
            // The rows come from Client's named-DataSet mechanism under the key "InjectableType".
            // This is the same key the writes below refresh.
            return Client.GetDataSetByName("InjectableType");
        }

        public int Insert(string strLabel, int nImageId, bool bDisabled)
        {
            const string sql = "INSERT INTO InjectableType (Label, ImageId, Disabled) VALUES (?label,?imageid,?disabled)";
            var parameters = new Dictionary<string, object>
            {
                {"?label", strLabel},
                {"?imageid", nImageId},
                {"?disabled", bDisabled}
            };
            int nResult = Client.Execute(sql, parameters);
            // The cache is refreshed only after Execute returns. If the write throws, both caches
            // are left as they were.
            Client.DataSetCaching.Update("InjectableType");
            // CacheClient is optional. The ?. operator skips the clear when it is null, and only
            // DataSetCaching is refreshed.
            Client.CacheClient?.ClearCache("InjectableType");

            return nResult;
        }

        public void Update(int nInjectableTypeId, string strLabel, int nImageId, bool bDisabled)
        {
            const string sql = "UPDATE InjectableType SET Label=?label, ImageId=?imageid, Disabled=?disabled WHERE InjectableTypeId=?injectabletypeid";
            var parameters = new Dictionary<string, object>
            {
                {"?label", strLabel},
                {"?imageid", nImageId},
                {"?disabled", bDisabled},
                {"?injectabletypeid", nInjectableTypeId}
            };
            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("InjectableType");
            Client.CacheClient?.ClearCache("InjectableType");
        }
        #endregion
    }
}
