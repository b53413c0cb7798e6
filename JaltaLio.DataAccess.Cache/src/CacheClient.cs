/*
 * Keeps named DataSets in memory in case-insensitive dictionaries, backed by XML files and a
 * LastModified.json timestamp map in the local table cache directory. GetCacheDataSet looks in
 * memory first, then on disk. It then checks the server's change table, but only after five
 * minutes have passed since the last check, and reloads from the cache object when the server
 * timestamp for that name is newer or nothing was found, writing the result back to disk.
 * ClearCache and ClearCacheIfNeeded drop entries and their files so the next get reloads. Dispose
 * disposes every held DataSet. One lock serialises changes to the dictionaries, while the server
 * round trips run outside it.
 */
using Newtonsoft.Json;
using NLog;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// One instance holds the cache for one IDataAccessClient; Name, the Storage flags and the
    /// Clock properties are settable state that no method in this class reads.
    /// </summary>
    public class CacheClient : ICacheClient, IDisposable
    {
        /// <summary>
        /// Serialises changes to the three dictionaries and the disk writes made from
        /// GetCacheDataSet, so a file and its timestamp entry are written together.
        /// </summary>
        private object lockCache = new object();
        /// <summary>
        /// Tables named here never get a first-column primary key from addPrimaryKeyIfNeeded; the
        /// match uses Enumerable.Contains, so it is exact and case-sensitive.
        /// </summary>
        private readonly string[] NoKeyTableNames = new string[]
        {
            "UserRoles",
            "UserPatientDocumentViews",
            "UserWorkflowDocumentViews",
            "UserSettings",
            "RolePatientDocumentViews",
            "RoleWorkflowDocumentViews",
            "PackageDocumentTemplates",
            "TreatmentPlanStages",
            "SalesPackagesTypes",
            "UserFacilities",
            "UserCommissionInvoiceTypes",
            "UserCommissionProcedures",
            "UserCommissionProducts",
            "UserProviders",
            "UserSyncAppointmentResources"
        };
        /// <summary>
        /// Static, so the logger is created lazily once and then shared by every instance.
        /// </summary>
        static private Logger _logger = null;
        private Logger logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = LogManager.GetCurrentClassLogger();
                }
                return _logger;
            }
        }

        #region Public

        public string Name { get; set; }
        public bool StorageEncryptionEnabled { get; set; }
        public bool StorageKeepPatientFiles { get; set; }
        public DateTime? ClockLastSync { get; set; }
        public DateTime? ClockLastSyncServerTime { get; set; }
        public TimeSpan? ClockLastSyncOffset { get; set; }
        public Stopwatch ClockStopwatch { get; set; }

        #endregion

        #region Clock

        /// <summary>
        /// All dictionaries compare names with InvariantCultureIgnoreCase, so "Users" and "users"
        /// share one entry. The timestamps start at MinValue, which is always more than five
        /// minutes ago, so the first GetCacheDataSet always checks the server.
        /// </summary>
        public CacheClient(IDataAccessClient client)
        {
            Name = "";
            Client = client;
            ClockStopwatch = new Stopwatch();

            this.dataSetCachingLastGet = DateTime.MinValue;
            this.dataSetCachingLastModified = DateTime.MinValue;
            this.dataSetCachingLastModifiedServer = DateTime.MinValue;
            this.dataSets = new Dictionary<string, DataSet>(StringComparer.InvariantCultureIgnoreCase);
            this.dataSetsLastModified = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
            this.dataSetsLastModifiedServer = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion

        public IDataAccessClient Client { get; private set; }

        #region DataSet Caching

        /// <summary>
        /// Time of the last server check; drives the five-minute throttle.
        /// </summary>
        private DateTime dataSetCachingLastGet;
        /// <summary>
        /// Overall change-table timestamp that was last loaded into dataSetsLastModifiedServer.
        /// </summary>
        private DateTime dataSetCachingLastModified;
        private DateTime dataSetCachingLastModifiedServer;
        /// <summary>
        /// A key with a null value means the name is known but its data must be reloaded.
        /// </summary>
        private Dictionary<string, DataSet> dataSets;
        /// <summary>
        /// Per-name server timestamp of the version held in memory or on disk; persisted to
        /// LastModified.json.
        /// </summary>
        private Dictionary<string, DateTime> dataSetsLastModified;
        /// <summary>
        /// Per-name timestamps from the server change table, rebuilt in full on each refresh.
        /// </summary>
        private Dictionary<string, DateTime> dataSetsLastModifiedServer;

        /// <summary>
        /// Uses column 0 of the first table as primary key when the table has none. If that column
        /// holds duplicates or nulls, the DataTable setter throws, and the table stays keyless with
        /// only an Info log entry.
        /// </summary>
        private void addPrimaryKeyIfNeeded(string name, DataSet dataSet)
        {
            if (dataSet != null && dataSet.Tables.Count > 0 && !NoKeyTableNames.Contains(name))
            {
                var dt0 = dataSet.Tables[0];
                if (dt0 != null && dt0.Columns.Count > 0)
                {
                    if (dt0.PrimaryKey == null || dt0.PrimaryKey.Length == 0)
                    {
                        try
                        {
                            dt0.PrimaryKey = new DataColumn[] { dt0.Columns[0] };
                        }
                        catch (Exception e)
                        {
                            logger.Info(e, "Could not find primary key for cache table '{0}'", name);
                        }
                    }
                }
            }
        }

        public DataSet GetCacheDataSet(IDataAccessCacheObject obj)
        {
            try
            {
                DataSet dataSetResult = null;
                string name = DataAccessCacheObject.GetCacheName(obj);

                lock (lockCache)
                {
                    // Persisted timestamps are loaded only while the map is empty; a missing or
                    // unreadable file leaves the empty map in place.
                    if (dataSetsLastModified.Count <= 0)
                    {
                        var dictionary = getLastModifiedFromDisk(obj);
                        if (dictionary != null)
                        {
                            dataSetsLastModified = dictionary;
                        }
                    }

                    // Placeholders make the later indexer reads safe. A new name gets MinValue, so
                    // any server timestamp counts as newer.
                    if (!dataSets.ContainsKey(name))
                    {
                        dataSets.Add(name, null);
                    }
                    if (!dataSetsLastModified.ContainsKey(name))
                    {
                        dataSetsLastModified.Add(name, DateTime.MinValue);
                    }
                    dataSetResult = dataSets[name];
                    if (dataSetResult == null)
                    {
                        // A disk hit restores the data but not its timestamp, which still comes
                        // from LastModified.json.
                        dataSetResult = getFromDisk(obj, name);
                        if (dataSetResult != null)
                        {
                            dataSets[name] = dataSetResult;
                        }
                    }
                }

                if (dataSetCachingLastGet < DateTime.Now.AddMinutes(-5))
                {
                    dataSetCachingLastModifiedServer = obj.Client.DataSetCaching.GetServerLastModifiedByName();

                    // The full change table is fetched only when its overall timestamp moved
                    // forward, e.g. loaded 09:00 and server 09:15.
                    if (dataSetCachingLastModifiedServer > dataSetCachingLastModified)
                    {
                        var dataSet = obj.Client.DataSetCaching.Get();

                        lock (lockCache)
                        {
                            // Rebuilt from scratch, so a name dropped from the server table falls
                            // back to MinValue. A duplicate datasetname row makes Add throw.
                            dataSetsLastModifiedServer.Clear();
                            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                            {
                                string key = Convert.ToString(dataRow["datasetname"]);
                                DateTime value = Convert.ToDateTime(dataRow["lastmodified"]);
                                dataSetsLastModifiedServer.Add(key, value);
                            }
                        }

                        dataSetCachingLastModified = dataSetCachingLastModifiedServer;
                    }

                    dataSetCachingLastGet = DateTime.Now;
                }

                DateTime dataSetLastModified = dataSetsLastModified[name];
                // MinValue when the server lists no entry for the name, so the held copy is then
                // kept unless nothing is held.
                DateTime dataSetLastModifiedServer = DateTime.MinValue;
                if (dataSetsLastModifiedServer.ContainsKey(name))
                {
                    dataSetLastModifiedServer = dataSetsLastModifiedServer[name];
                }

                // Example: held 10:00 and server 10:30 gives a reload and stores 10:30; equal
                // times keep the held copy. A reload forced only by a null result with no server
                // entry stores MinValue.
                if (dataSetLastModifiedServer > dataSetLastModified || dataSetResult == null)
                {
                    // The fetch runs outside the lock, so a slow source does not block lookups of
                    // other names.
                    dataSetResult = obj.Get();
                    addPrimaryKeyIfNeeded(name, dataSetResult);

                    lock (lockCache)
                    {
                        dataSets[name] = dataSetResult;
                        dataSetsLastModified[name] = dataSetLastModifiedServer;
                        // The XML file and the whole timestamp map are rewritten inside the lock
                        // so disk stays in step with memory.
                        saveToDisk(obj, name, dataSetResult);
                        saveLastModifiedToDisk(obj, dataSetsLastModified);
                    }
                }
                return dataSetResult;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to get dataset from cache");
                // Logged, then rethrown unchanged to the caller.
                throw;
            }
        }

        private DataSet getFromDisk(IDataAccessCacheObject obj, string name)
        {
            try
            {
                // These three names are never read from disk, matching saveToDisk, which never
                // writes them, so after a restart they always come from the source.
                if (name.ToLower() == "jaltaliocloud" ||
                    name.ToLower() == "users" ||
                    name.ToLower() == "globalsettings")
                {
                    return null;
                }

                var strFileName = System.IO.Path.Combine(Storage.GetLocalTableCacheDirectory(obj.Client.Storage), name + ".xml");
                if (System.IO.File.Exists(strFileName))
                {
                    var dataSet = new DataSet();
                    dataSet.ReadXml(strFileName);
                    return dataSet;
                }
            }
            catch (Exception e)
            {
                // A corrupt or unreadable file yields null, which makes GetCacheDataSet reload
                // from the source.
                logger.Error(e, "Error while trying to get dataset from disk");
            }
            return null;
        }

        private void saveToDisk(IDataAccessCacheObject obj, string name, DataSet dataSet)
        {
            try
            {
                var strFileName = System.IO.Path.Combine(Storage.GetLocalTableCacheDirectory(obj.Client.Storage), name + ".xml");
                switch (name.ToLower())
                {
                    case "jaltaliocloud":
                    case "users":
                    case "globalsettings":
                        break;
                    default:
                        // The schema is written inline so ReadXml can restore column types; a
                        // write failure is only logged and the memory copy is still returned.
                        dataSet.WriteXml(strFileName, XmlWriteMode.WriteSchema);
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to save dataset to disk");
            }
        }

        /// <summary>
        /// Resolves the directory through this.Client rather than a cache object; a missing file is
        /// a no-op and errors are only logged.
        /// </summary>
        private void deleteFromDisk(string name)
        {
            try
            {
                var strFileName = System.IO.Path.Combine(Storage.GetLocalTableCacheDirectory(this.Client.Storage), name + ".xml");
                if (System.IO.File.Exists(strFileName))
                {
                    System.IO.File.Delete(strFileName);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to delete dataset to disk");
            }
        }

        /// <summary>
        /// Returns null both when the file is absent and when it cannot be read, so the caller
        /// keeps its current map.
        /// </summary>
        private Dictionary<string, DateTime> getLastModifiedFromDisk(IDataAccessCacheObject obj)
        {
            try
            {
                var strFileName = System.IO.Path.Combine(Storage.GetLocalTableCacheDirectory(obj.Client.Storage), "LastModified.json");
                if (System.IO.File.Exists(strFileName))
                {
                    using (var file = System.IO.File.OpenRead(strFileName))
                    {
                        using (var sr = new System.IO.StreamReader(file))
                        {
                            using (var reader = new JsonTextReader(sr))
                            {
                                var serializer = new JsonSerializer();
                                return serializer.Deserialize<Dictionary<string, DateTime>>(reader);
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to get LastModified from disk");
            }
            return null;
        }

        private void saveLastModifiedToDisk(IDataAccessCacheObject obj, Dictionary<string, DateTime> dataSetsLastModified)
        {
            try
            {
                // File.Create truncates the existing file, so the whole map is rewritten each
                // time.
                using (var file = System.IO.File.Create(System.IO.Path.Combine(Storage.GetLocalTableCacheDirectory(obj.Client.Storage), "LastModified.json")))
                using (var sw = new System.IO.StreamWriter(file))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(sw, dataSetsLastModified);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to save LastModified to disk");
            }
        }

        /// <summary>
        /// Null is ignored and exceptions are swallowed, so Dispose can continue with the other
        /// sets.
        /// </summary>
        private void disposeDataSet(DataSet dataSet)
        {
            try
            {
                if (dataSet != null)
                {
                    dataSet.Dispose();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to dispose dataset from cache");
            }
        }

        public void ClearCacheDataSet(IDataAccessCacheObject obj)
        {
            // Uses the same GetCacheName as GetCacheDataSet, so it clears the same entry.
            ClearCache(DataAccessCacheObject.GetCacheName(obj));
        }

        /// <summary>
        /// Clears only names listed in the change table whose server time is newer than the held
        /// timestamp or that have none. Example: held 10:00 with row 10:30 clears; row 10:00 keeps.
        /// The row match uses exact, case-sensitive string equality.
        /// </summary>
        public void ClearCacheIfNeeded(DataTable dtDataSetCaching, string[] names)
        {
            if (dtDataSetCaching == null
                || dtDataSetCaching.Rows.Count <= 0
                || names == null
                || names.Length <= 0)
            {
                return;
            }

            foreach (var name in names)
            {
                var dataSetCachingRow = dtDataSetCaching.AsEnumerable().Where(row => Convert.ToString(row["DataSetName"]) == name).FirstOrDefault();
                if (dataSetCachingRow != null)
                {
                    DateTime lastModifiedServer = Convert.ToDateTime(dataSetCachingRow["LastModified"]);

                    // Null for a name never loaded, which always leads to a clear.
                    var lastModified = GetLastModified(name);
                    if (lastModified.HasValue
                        && lastModifiedServer <= lastModified.Value)
                    {
                        continue;
                    }

                    // Passing the server time lets the next GetCacheDataSet see a newer server
                    // value, but only for names already in dataSetsLastModifiedServer.
                    ClearCache(name, lastModifiedServer);
                }
            }
        }

        /// <summary>
        /// Keeps the key with a null value, deletes the file and leaves dataSetsLastModified
        /// unchanged. The next GetCacheDataSet finds neither memory nor disk data and calls the
        /// cache object's Get. Disposal happens outside the lock.
        /// </summary>
        public void ClearCache(string name, DateTime? lastModifiedServer = default(DateTime?))
        {
            try
            {
                DataSet dataSet = null;
                lock (lockCache)
                {
                    if (dataSets.ContainsKey(name))
                    {
                        dataSet = dataSets[name];
                        dataSets[name] = null;
                        deleteFromDisk(name);
                    }
                    if (lastModifiedServer.HasValue
                        && dataSetsLastModifiedServer.ContainsKey(name))
                    {
                        dataSetsLastModifiedServer[name] = lastModifiedServer.Value;
                    }
                }
                disposeDataSet(dataSet);
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to clear dataset from cache");
                throw;
            }
        }

        /// <summary>
        /// MinValue for placeholder entries; null for names this instance has never seen.
        /// </summary>
        public DateTime? GetLastModified(string name)
        {
            lock (lockCache)
            {
                if (dataSetsLastModified.ContainsKey(name))
                {
                    return dataSetsLastModified[name];
                }
                return null;
            }
        }

        /// <summary>
        /// Swaps in an empty dictionary under the lock and disposes the old sets outside it; files
        /// and timestamps stay on disk, and later gets simply reload.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dictionary<string, DataSet> localDataSets = null;
                lock (lockCache)
                {
                    localDataSets = this.dataSets;
                    this.dataSets = new Dictionary<string, DataSet>();
                }
                foreach (var dataSet in localDataSets.Values)
                {
                    disposeDataSet(dataSet);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Error while trying to clear dataset from cache");
                throw;
            }
        }

        #endregion
    }
}
