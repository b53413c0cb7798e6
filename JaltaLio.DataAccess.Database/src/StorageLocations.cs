/*
 * Reads and writes rows of the StorageLocations table, plus two values in the GlobalSettings row
 * with id 1, all through the inherited Client. Every write to StorageLocations is followed by the
 * same two cache steps. First the "StorageLocations" data set held by DataSetCaching is refreshed.
 * Then the CacheClient entry of that name is cleared, if a CacheClient exists, so a later Get
 * reflects the change. The GlobalSettings reads and the GlobalSettings update touch no cache.
 */
using NodaTime;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    public class StorageLocations : DataAccessObject, IStorageLocations
    {
        #region Get Methods

        public DataSet Get()
        {
            // Returns the named data set that the write methods below refresh, rather than
            // querying the table.
            return Client.GetDataSetByName("StorageLocations");
        }

        public DataRow GetById(int id)
        {
            // The id is bound through the parameter dictionary rather than spliced into the SQL
            // text.
            string query = "SELECT * FROM StorageLocations WHERE StorageLocationId = ?StorageLocationId";
            var values = new Dictionary<string, object>() { { "?StorageLocationId", id } };
            return Client.GetDataRow(query, values);
        }

        #endregion Get Methods

        #region Insert / Update Methods

        public int Insert
        (
            string strStorageLocationName,
            string strServerDirectory,
            string strMirrorDirectory,
            bool bDisabled
        )
        {
            string strQuery = "INSERT INTO StorageLocations (StorageLocationName, ServerDirectory, MirrorDirectory, Disabled) " +
                "VALUES (?storagelocationname,?serverdirectory,?mirrordirectory,?disabled)";

            var values = new Dictionary<string, object>()
            {
                { "?storagelocationname", strStorageLocationName },
                { "?serverdirectory", strServerDirectory },
                { "?mirrordirectory", strMirrorDirectory },
                { "?disabled", bDisabled }
            };

            // The Execute result is held and returned only after both cache steps have run.
            int nRetVal = Client.Execute(strQuery, values);

            // Refresh the cached data set first, then drop the shared entry; the null-conditional
            // call skips the second step when no CacheClient is set.
            Client.DataSetCaching.Update("StorageLocations");
            Client.CacheClient?.ClearCache("StorageLocations");
            return nRetVal;
        }

        public void Update
        (
            int nStorageLocationID,
            string strStorageLocationName,
            string strServerDirectory,
            string strMirrorDirectory,
            bool bDisabled
        )
        {
            // Overwrites all four editable columns of the matched row, so callers must pass the
            // current value of any field they do not mean to change.
            string strQuery = "UPDATE StorageLocations " +
                        "SET StorageLocationName=?storagelocationname, " +
                        "ServerDirectory=?serverdirectory, " +
                        "MirrorDirectory=?mirrordirectory, " +
                        "Disabled=?disabled " +
                        "WHERE StorageLocationID=?storagelocationid";

            var values = new Dictionary<string, object>()
            {
                { "?storagelocationname", strStorageLocationName },
                { "?serverdirectory", strServerDirectory },
                { "?mirrordirectory", strMirrorDirectory },
                { "?disabled", bDisabled },
                { "?storagelocationid", nStorageLocationID }
            };

           Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("StorageLocations");
            Client.CacheClient?.ClearCache("StorageLocations");

        }

        #endregion Insert / Update Methods

        #region Data Manipulation

        public string GetServerDirectoryById(int nStorageLocationId)
        {
            // Reads one column for one id directly from the table, not from the named data set
            // that Get returns.
            string strQuery = "SELECT ServerDirectory FROM StorageLocations WHERE StorageLocationId = ?nStorageLocationId";
            var values = new Dictionary<string, object>() { { "?nStorageLocationId", nStorageLocationId } };
            return Client.GetValue<string>(strQuery, values);
        }

        public int GetDefaultDocumentStorageLocationId()
        {
            // GlobalSettings is addressed as a single row fixed at id 1, the same row the
            // StorageUpgraded pair below reads and writes.
            string strQuery = "SELECT DefaultDocumentStorageLocationId FROM GlobalSettings WHERE GlobalSettingsId = 1";

            return Client.GetValue<int>(strQuery);
        }

        public bool IsUpgradeStorageAsCompleted()
        {
            // Reads the flag that MarkUpgradeStorageAsCompleted sets; nothing in this class clears
            // it again, so it acts as a one-way switch.
            string strQuery = "SELECT StorageUpgraded FROM GlobalSettings WHERE GlobalSettingsId = 1";

            return Client.GetValue<bool>(strQuery);
        }

        public void MarkUpgradeStorageAsCompleted()
        {
            // A fixed query with no parameters; no cache step follows because GlobalSettings is
            // not one of the named data sets this class refreshes.
            string query = "UPDATE GlobalSettings SET StorageUpgraded = 1 WHERE GlobalSettingsId = 1";

            Client.Execute(query);
        }

        /// <summary>
        /// Update the Server Directory and the Mirror Directory.
        /// </summary>
        public void Update
        (
            int nStorageLocationID,
            string strServerDirectory,
            string strMirrorDirectory
        )
        {
            // StorageLocationName and Disabled are left as stored; the same two cache steps follow
            // so that Get sees the new directories.
            string strQuery = "UPDATE StorageLocations " +
                        "SET ServerDirectory=?serverdirectory, " +
                        "MirrorDirectory=?mirrordirectory " +
                        "WHERE StorageLocationID=?storagelocationid";

            var values = new Dictionary<string, object>()
            {
                { "?serverdirectory", strServerDirectory },
                { "?mirrordirectory", strMirrorDirectory },
                { "?storagelocationid", nStorageLocationID }
            };

            Client.Execute(strQuery, values);

            Client.DataSetCaching.Update("StorageLocations");
            Client.CacheClient?.ClearCache("StorageLocations");
        }

        #endregion Data Manipulation
    }
}
