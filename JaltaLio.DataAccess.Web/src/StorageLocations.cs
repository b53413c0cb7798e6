/*
 * Wraps the StorageLocations resource. Get reads the table by name, Insert posts a new location
 * and Update replaces one, each sending a name, server directory, mirror directory and disabled
 * flag. After a write returns, the "StorageLocations" cache entry is cleared; it is the name Get
 * reads by, so a cached copy is dropped whenever a cache client is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class StorageLocations : DataAccessObject, IStorageLocations, IDataAccessCacheObject
    {
        /// <summary>
        /// Gets StorageLocations.
        /// </summary>
        /// <returns></returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("StorageLocations");
        }

        /// <summary>
        /// Creates a new StorageLocations.
        /// </summary>
        /// <param name="strStorageLocationName"></param>
        /// <param name="strServerDirectory"></param>
        /// <param name="strMirrorDirectory"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public int Insert(string strStorageLocationName, string strServerDirectory, string strMirrorDirectory, bool bDisabled)
        {
            // Directories are passed as plain strings; the shown code checks neither their format
            // nor whether they exist.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strStorageLocationName", strStorageLocationName},
                    {"strServerDirectory", strServerDirectory},
                    {"strMirrorDirectory", strMirrorDirectory},
                    {"bDisabled", bDisabled}
                };
            // The int reply is held so it can be returned after the cache clear. If Execute
            // throws, the clear is skipped.
            int result = this.Client.Execute<int>("StorageLocations", "POST", param);
            this.Client.CacheClient?.ClearCache("StorageLocations");
            return result;
        }

        /// <summary>
        /// Updates an existing StorageLocations.
        /// </summary>
        /// <param name="nStorageLocationID"></param>
        /// <param name="strStorageLocationName"></param>
        /// <param name="strServerDirectory"></param>
        /// <param name="strMirrorDirectory"></param>
        /// <param name="bDisabled"></param>
        public void Update(int nStorageLocationID, string strStorageLocationName, string strServerDirectory, string strMirrorDirectory, bool bDisabled)
        {
            // The id is sent as nStorageLocationID with a capital ID, and that spelling is what
            // the endpoint reads.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageLocationID", nStorageLocationID},
                    {"strStorageLocationName", strStorageLocationName},
                    {"strServerDirectory", strServerDirectory},
                    {"strMirrorDirectory", strMirrorDirectory},
                    {"bDisabled", bDisabled}
                };
            this.Client.Execute("StorageLocations", "PUT", param);
            this.Client.CacheClient?.ClearCache("StorageLocations");
        }
    }
}
