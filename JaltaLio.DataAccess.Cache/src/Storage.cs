/*
 * Static extension methods on IStorage that cache storage metadata rows in memory, lay out
 * per-client folders under the user's local application data, and move stored content up and down
 * through either a web or a database storage back end. Downloads first look for a local cache file
 * named from the row's Path and Timestamp, plus any thumbnail size or background colour. On a miss
 * they fetch the content, write the JaltaLioAES.Encrypt output to disk and return the plain bytes;
 * on a hit they return JaltaLioAES.Decrypt of the file. Uploads larger than 5 MiB use a multipart
 * initiate, part and complete sequence that is aborted on failure, smaller ones go in one call,
 * and each call is tried up to three times. The shared state is the lock-guarded metadata
 * dictionary and the static JaltaLioAES._encryptionEnabled flag, which every encrypting or
 * decrypting path sets from the client settings first.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Image = System.Drawing.Image;

namespace JaltaLio.DataAccess.Cache
{
    public static class Storage
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Metadata cache keyed by storage id and shared by all callers; every read and write of it
        /// takes a lock on the dictionary itself. Entries count as fresh for 300 seconds after
        /// DateDownloaded.
        /// </summary>
        static Dictionary<int, StorageInfo> DictionaryStorageInfo = new Dictionary<int, StorageInfo>();

        /// <summary>
        /// One cached metadata entry: the four values read from a storage row, plus the local time
        /// it was stored, which GetByIdCache uses to judge staleness.
        /// </summary>
        class StorageInfo
        {
            public int Id;
            public string Path;
            public string Extension;
            public DateTime Timestamp;

            /// <summary>
            /// Overwritten again by the four-argument constructor. The default constructor keeps
            /// this initializer value, so an entry built that way counts as freshly loaded.
            /// </summary>
            public DateTime DateDownloaded = DateTime.Now;

            public StorageInfo()
            {
                Id = 0;
                Path = "";
                Extension = "";
                Timestamp = new DateTime(2000, 1, 1);
            }

            /// <summary>
            /// Reads the Id, Path, Extension and Timestamp columns. A missing column or a value
            /// that cannot be converted throws here, before anything is stored in the cache.
            /// </summary>
            public StorageInfo(DataRow dataRow)
                : this(Convert.ToInt32(dataRow["Id"]),
                        dataRow["Path"].ToString(),
                        dataRow["Extension"].ToString(),
                        Convert.ToDateTime(dataRow["Timestamp"])) { }

            public StorageInfo(int nId, string strPath, string strExtension, DateTime dtTimestamp)
            {
                Id = nId;
                Path = strPath;
                Extension = strExtension;
                Timestamp = dtTimestamp;
                DateDownloaded = DateTime.Now;
            }

            /// <summary>
            /// Returns a new row built from the four cached values, not the row GetById returned,
            /// so callers never hold a reference into the cache. DateDownloaded is not carried
            /// over.
            /// </summary>
            public DataRow ToDataRow()
            {
                return new { Id, Path, Extension, Timestamp }.ToDataRow();
            }
        }

        /// <summary>
        /// Returns metadata for one id and goes to GetById only when the entry is missing or older
        /// than 300 seconds. For example, an entry stored 301 seconds ago is refetched, while one
        /// stored 299 seconds ago is served from memory. If GetById returns null, the method
        /// returns null and leaves any stale entry in place.
        /// </summary>
        public static async Task<DataRow> GetByIdCache(this IStorage obj, int nStorageId)
        {
            bool bUpdateCache = false;

            // The lock covers only the lookup. It is released before the fetch, so two callers
            // that both miss may each call GetById, and the later result overwrites the earlier
            // one.
            lock (DictionaryStorageInfo)
            if (DictionaryStorageInfo.ContainsKey(nStorageId))
            {
                StorageInfo storageInfo = DictionaryStorageInfo[nStorageId];

                TimeSpan timeSpanDownloaded = DateTime.Now - storageInfo.DateDownloaded;

                bUpdateCache = timeSpanDownloaded.TotalSeconds > 300;
            }
            else
            {
                bUpdateCache = true;
            }

            if (bUpdateCache)
            {
                // GetById is synchronous, so it runs on a pool task and the await does not hold
                // the lock. ConfigureAwait(false) lets the blocking wrappers in this class wait on
                // the result without needing the caller's synchronization context.
                var task = new Task<DataRow>(() => obj.GetById(nStorageId));
                task.Start();

                DataRow dataRow = await task.ConfigureAwait(false);
                if (dataRow != null)
                {
                    lock (DictionaryStorageInfo) DictionaryStorageInfo[nStorageId] = new StorageInfo(dataRow);
                }
                else
                    return null;
            }

            // Reads the entry again under the lock, so the caller gets a copy of whatever is
            // current rather than the row fetched above.
            lock (DictionaryStorageInfo) return DictionaryStorageInfo[nStorageId].ToDataRow();
        }

        /// <summary>
        /// Seeds the cache from a query result in which the storage id is in a column named
        /// StorageId, not Id. Rows with an id of zero or below are skipped. Each entry is stamped
        /// with the current time, so it is treated as fresh for the next 300 seconds, and existing
        /// entries with the same id are replaced.
        /// </summary>
        public static void AddCacheItems(this IStorage obj, DataTable dataTable)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                int nStorageId = Convert.ToInt32(dataRow["StorageId"]);
                if (nStorageId <= 0)
                    continue;

                string strPath = Convert.ToString(dataRow["Path"]);
                string strExtension = Convert.ToString(dataRow["Extension"]);
                DateTime dtTimestamp = Convert.ToDateTime(dataRow["Timestamp"]);

                lock (DictionaryStorageInfo) DictionaryStorageInfo[nStorageId] = new StorageInfo(nStorageId, strPath, strExtension, dtTimestamp);
            }
        }

        public static void RemoveCacheItem(this IStorage obj, int nStorageId)
        {
            lock (DictionaryStorageInfo)
            if (DictionaryStorageInfo.ContainsKey(nStorageId))
                DictionaryStorageInfo.Remove(nStorageId);
        }

        public static void ClearCacheItem(this IStorage obj)
        {
            lock (DictionaryStorageInfo) DictionaryStorageInfo.Clear();
        }

        public static string GetProfileDirectory(this IStorage obj)
        {
            // Unlike the other folders here, this one does not depend on the client name, so all
            // clients share it. CreateDirectory does nothing if the folder already exists, so
            // calling this repeatedly is cheap.
            string strDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLio", "_Profile");
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        #region Local Directory

        //You should use only this function to get the local directory where you are supposed to store your files.
        //This function guarrantees actuality - it does not guarrantee uniqueness across different clients unless it stated in the document explicitly!
        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetLocalDirectory(this IStorage obj)
        {
            // The per-client root that every other local path in this class is built under,
            // including the encrypted download cache files. Reading Client.CacheClient.Name means
            // obj must have a client attached.
            string strDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLio", obj.Client.CacheClient.Name);
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        public static string GetLocalCacheDirectory(this IStorage obj)
        {
            // Sibling of the local directory with "_cache" appended to the client name. For a
            // client named "X" that is "JaltaLio\X_cache".
            string strDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLio", obj.Client.CacheClient.Name + "_cache");
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        public static string GetLocalTableCacheDirectory(this IStorage obj)
        {
            // Tables and Fullscript both sit inside the _cache sibling folder rather than inside
            // the per-client local directory, so RemoveLocalDirectory leaves them in place.
            string strCacheDirectory = GetLocalCacheDirectory(obj);
            string strDirectory = Path.Combine(strCacheDirectory, "Tables");
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        public static string GetLocalFullscriptCacheDirectory(this IStorage obj)
        {
            string strCacheDirectory = GetLocalCacheDirectory(obj);
            string strDirectory = Path.Combine(strCacheDirectory, "Fullscript");
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        public static string GetLocalDirectory(this IStorage obj, string strSubDirectory)
        {
            // strSubDirectory is joined under the per-client root. A rooted value would make
            // Path.Combine discard the root, so callers pass relative names such as "BatchScan" or
            // "Temporary".
            string strDirectory = Path.Combine(obj.GetLocalDirectory(), strSubDirectory);
            Directory.CreateDirectory(strDirectory);

            return strDirectory;
        }

        public static string GetBatchScanDirectory(this IStorage obj)
        {
            return obj.GetLocalDirectory("BatchScan");
        }

        //You should use only this function to get the temporary local directory where you are supposed to store your intermediate files.
        //This function guarrantees uniqueness across different clients but does not guarrantee actuality!
        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetTemporaryDirectory(this IStorage obj)
        {
            // Resolves to the per-client Temporary folder, so two clients with different names
            // never share it.
            return obj.GetLocalDirectory("Temporary");
        }

        public static string GetTemporaryRandomSubDirectory(this IStorage obj, string strSubDirectoryParent = "")
        {
            // Path.GetRandomFileName yields an eight-character name, a dot and a three-character
            // extension. Cutting at the dot keeps the eight-character part as the folder name. An
            // empty strSubDirectoryParent is skipped by Path.Combine, giving Temporary\name; a
            // value such as "Scan" gives Temporary\Scan\name.
            string strRandomStart = Path.GetRandomFileName();
            strRandomStart = strRandomStart.Remove(strRandomStart.IndexOf('.'));

            string strTempDirectory = Path.Combine(obj.GetTemporaryDirectory(), strSubDirectoryParent, strRandomStart);
            Directory.CreateDirectory(strTempDirectory);

            return strTempDirectory;
        }

        //Use this function to get realy random file name with speciified extension
        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetRandomFileName(this IStorage obj, string strExtension)
        {
            return obj.GetRandomFileName(obj.GetLocalDirectory(), strExtension);
        }

        //Use this function to get realy random file name with speciified extension
        public static string GetRandomFileName(this IStorage obj, string strDirectory, string strExtension)
        {
            // The random name keeps its own three-character extension, so with "pdf" the result
            // looks like abcdefgh.ijk.pdf. The file itself is not created here.
            string strFileName = string.Format("{0}.{1}", Path.GetRandomFileName(), strExtension);
            return Path.Combine(strDirectory, strFileName);
        }

        #endregion

        #region Temporary Local Directory

        //Use this function to get the temporary local directory where you are supposed to store your intermediate files.
        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetTemporaryLocalDirectory(this IStorage obj)
        {
            return obj.GetTemporaryDirectory();
        }

        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetTemporaryLocalSubDirectory(this IStorage obj, string strSubDirectoryParent = "")
        {
            return obj.GetTemporaryRandomSubDirectory(strSubDirectoryParent);
        }

        //Use this function to get realy random file name with speciified extension
        //Invoking this function can lock the calling thread (until it finishes creating a new folder) but never blocks the I/O thread
        public static string GetTemporaryLocalFileName(this IStorage obj, string strExtension)
        {
            return obj.GetRandomFileName(strExtension);
        }

        #endregion

        #region Upload

        public static void UploadBytes(this IStorage obj, int nStorageId, byte[] bytes)
        {
            // Blocks the calling thread until the upload finishes. Any failure surfaces wrapped in
            // an AggregateException, and the byte count is discarded.
            obj.UploadBytes(nStorageId, bytes, null, null).Wait();
        }

        /// <summary>
        /// Uploads only when the id is positive and GetByIdCache finds a row; otherwise it returns
        /// 0 without contacting the back end. The extension sent to the back end comes from the
        /// Path column and includes its leading dot.
        /// </summary>
        public static async Task<int> UploadBytes(this IStorage obj, int nStorageId, byte[] bytes, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nBytesSent = 0;

            if (nStorageId > 0)
            {
                DataRow dataRow = await obj.GetByIdCache(nStorageId).ConfigureAwait(false);
                if (dataRow != null)
                {
                    string strPath = Convert.ToString(dataRow["Path"]);
                    string strExtension = Path.GetExtension(strPath);
                    string strTimestamp = Convert.ToDateTime(dataRow["Timestamp"]).ToString("yyyyMMddHHmmss");
                    // Builds the same local file name that DownloadBytes looks for. For a Path of
                    // scans/a.jpg and a timestamp string T, this gives scans/a.jpg_T.jpg. The
                    // timestamp is taken from the row read before the upload.
                    string strPath2 = string.Format("{0}_{1}{2}", strPath, strTimestamp, strExtension);
                    string strLocalDirectory = obj.GetLocalDirectory();

                    nBytesSent = await uploadBytesAsync(obj, nStorageId, bytes, strExtension, progress, cancellationTokenSource).ConfigureAwait(false);

                    // When the client keeps files, the uploaded content is also written to the
                    // local cache in encrypted form, so a later download by the same name can be
                    // read from disk. The flag is set just before Encrypt so that call follows the
                    // client's current encryption setting.
                    if (obj.Client.CacheClient.StorageKeepPatientFiles)
                    {
                        string strFullPath = Path.Combine(strLocalDirectory, strPath2);
                        Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));

                        JaltaLioAES._encryptionEnabled = obj.Client.CacheClient.StorageEncryptionEnabled;
                        byte[] bytesEncrypted = JaltaLioAES.Encrypt(bytes);

                        File.WriteAllBytes(strFullPath, bytesEncrypted);
                    }

                    // Dropping the metadata entry makes the next GetByIdCache go back to GetById
                    // and pick up the values the upload left on the server.
                    RemoveCacheItem(obj, nStorageId);
                }
            }

            return nBytesSent;
        }

        // read the array in batches
        // initiate multipart upload
        // upload each batch separately
        static async Task<int> uploadBytesAsync(this IStorage obj, int nStorageId, byte[] bytes, string strExtension, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // 5 MiB, which is 5,242,880 bytes. An array of exactly this size still takes the
            // single-call branch, because the test is strictly greater than.
            int nPartSize = 5 * 1024 * 1024;
            int nBytesSent = 0;

            if (bytes.Length > nPartSize)
            {
                string strUploadId = null;
                try
                {
                    int nPartNumber = 1;
                    List<string> strCheckSums = new List<string>();

                    strUploadId = obj.UploadPartInitiate(nStorageId);

                    // Walks the array in 5 MiB steps. A 12 MiB array gives parts at 0, 5 and 10
                    // MiB, sized 5, 5 and 2 MiB. Only the third is flagged as the last part,
                    // because 10 + 5 >= 12. Part numbers start at 1, and each part's checksum is
                    // kept in order for the completion call.
                    for (int nPosition = 0; nPosition < bytes.Length; nPosition += nPartSize)
                    {
                        bool bIsLastPart = (nPosition + nPartSize) >= bytes.Length;
                        // Copies one slice into its own array. Take stops at the end of the
                        // source, so the final part is shorter than the part size.
                        byte[] bytesPart = bytes.Skip(nPosition).Take(nPartSize).AsEnumerable<byte>().ToArray();

                        var p = new Progress<StreamProgress>();
                        p.ProgressChanged += (sender, e) =>
                        {
                            UploadProgress uploadProgress = new UploadProgress
                            {
                                Minimum = 0,
                                Maximum = bytes.Length,
                                Value = nPosition + e.Value
                            };

                            progress?.Report(uploadProgress);
                        };

                        string strCheckSumPart = await uploadBytesPartAsync(obj,
                            nStorageId,
                            strUploadId,
                            nPartNumber,
                            bIsLastPart,
                            bytesPart,
                            strExtension,
                            p,
                            cancellationTokenSource).ConfigureAwait(false);

                        strCheckSums.Add(strCheckSumPart);

                        nBytesSent += bytesPart.Length;
                        nPartNumber++;
                    }

                    // Completion is called only after every part has been sent, passing the
                    // checksums in part order.
                    obj.UploadPartComplete(nStorageId, strUploadId, strCheckSums.ToArray());
                }
                catch (Exception e)
                {
                    // If initiation itself threw, there is no upload id and nothing to abort.
                    // Otherwise the server-side multipart upload is aborted before the exception
                    // is rethrown unchanged.
                    if(strUploadId != null)
                        obj.UploadPartAbort(nStorageId, strUploadId);

                    e.ToString();
                    throw;
                }
            }
            else
            {
                var p = new Progress<StreamProgress>();
                p.ProgressChanged += (sender, e) =>
                {
                    UploadProgress uploadProgress = new UploadProgress
                    {
                        Minimum = 0,
                        Maximum = bytes.Length,
                        Value = e.Value
                    };

                    progress?.Report(uploadProgress);
                };

                await uploadBytesFullAsync(obj, nStorageId, bytes, strExtension, p, cancellationTokenSource).ConfigureAwait(false);
                nBytesSent = bytes.Length;
            }

            return nBytesSent;
        }

        /// <summary>
        /// Sends one part and returns its checksum, choosing the web or database back end by its
        /// runtime type. On an exception the method logs the error and retries while fewer than
        /// three tries have been made and no cancellation was requested: a first and second failure
        /// retry, and a third rethrows. A fresh stream over the same bytes is made on each try, so
        /// a retry starts again from position zero.
        /// </summary>
        static async Task<string> uploadBytesPartAsync(this IStorage obj, int nStorageId, string strUploadId, int nPartNumber, bool bIsLastPart, byte[] bytesPart, string strExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nAttempts = 0;

            while (true)
            {
                using (MemoryStream stream = new MemoryStream(bytesPart))
                {
                    try
                    {
                        if (obj is DataAccess.Web.Storage storageWeb)
                        {
                            return await storageWeb.UploadPartToStream(nStorageId, strUploadId, nPartNumber, bIsLastPart, stream, strExtension, progress, cancellationTokenSource).ConfigureAwait(false);
                        }

                        if (obj is DataAccess.Database.Storage storageDatabase)
                        {
                            // The database path sends the raw array and does not report progress,
                            // so the caller's progress callback stays silent for database storage.
                            return storageDatabase.UploadPart(nStorageId, strUploadId, nPartNumber, bytesPart, bIsLastPart);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error while trying to upload bytes part");

                        if (++nAttempts < 3 &&
                            !(cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested))
                        {
                            continue;
                        }

                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Whole-array counterpart of uploadBytesPartAsync, with the same back-end choice, the same
        /// limit of three tries and the same check for cancellation. The break leaves the loop
        /// after one successful send.
        /// </summary>
        static async Task uploadBytesFullAsync(this IStorage obj, int nStorageId, byte[] bytes, string strExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nAttempts = 0;

            while (true)
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    try
                    {
                        if (obj is DataAccess.Web.Storage storageWeb)
                        {
                            await storageWeb.UploadToStream(nStorageId, stream, strExtension, progress, cancellationTokenSource).ConfigureAwait(false);
                            break;
                        }

                        if (obj is DataAccess.Database.Storage storageDatabase)
                        {
                            storageDatabase.Upload(nStorageId, bytes);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Error while trying to upload bytes");

                        if (++nAttempts < 3 &&
                            !(cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested))
                        {
                            continue;
                        }

                        throw;
                    }
                }
            }
        }

        public static void UploadFile(this IStorage obj, int nStorageId, string strFileName)
        {
            obj.UploadFile(nStorageId, strFileName, null, null).Wait();
        }

        public static async Task<int> UploadFile(this IStorage obj, int nStorageId, string strFileName, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nBytesSent = 0;

            // A missing file or an id of zero or below returns 0 without raising an error. The
            // whole file is read into memory before the upload begins.
            if (nStorageId > 0 && File.Exists(strFileName))
            {
                byte[] bytes = File.ReadAllBytes(strFileName);
                nBytesSent = await obj.UploadBytes(nStorageId, bytes, progress, cancellationTokenSource).ConfigureAwait(false);
            }

            return nBytesSent;
        }

        public static void UploadString(this IStorage obj, int nStorageId, string str, EncodingTypes encodingType = EncodingTypes.ASCII)
        {
            obj.UploadString(nStorageId, str, null, null, encodingType).Wait();
        }

        public static async Task UploadString(this IStorage obj, int nStorageId, string str, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource, EncodingTypes encodingType = EncodingTypes.ASCII)
        {
            if (nStorageId > 0)
            {
                byte[] bytes;
                // ASCII is the default. With it, characters outside that range are replaced by
                // '?', so text that must survive intact needs EncodingTypes other than ASCII,
                // which selects UTF-8.
                if (encodingType == EncodingTypes.ASCII)
                    bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(str);
                else
                    bytes = System.Text.UTF8Encoding.UTF8.GetBytes(str);

                await obj.UploadBytes(nStorageId, bytes, progress, cancellationTokenSource).ConfigureAwait(false);
            }
        }

        public static void UploadImage(this IStorage obj, int nStorageId, Image image)
        {
            obj.UploadImage(nStorageId, image, null, null).Wait();
        }

        public static async Task UploadImage(this IStorage obj, int nStorageId, Image image, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                // Images sent through this overload are always re-encoded as JPEG.
                await obj.UploadImage(nStorageId, image, ImageFormat.Jpeg, progress, cancellationTokenSource).ConfigureAwait(false);
            }
        }

        public static void UploadImage(this IStorage obj, int nStorageId, Image image, ImageFormat imageFormat)
        {
            obj.UploadImage(nStorageId, image, imageFormat, null, null).Wait();
        }

        public static async Task UploadImage(this IStorage obj, int nStorageId, Image image, ImageFormat imageFormat, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // A null image is skipped here, so an empty array is uploaded instead. That
                    // goes through the single-call branch with a length of zero.
                    image?.Save(memoryStream, imageFormat);
                    memoryStream.Position = 0;

                    byte[] bytes = memoryStream.ToArray();
                    await obj.UploadBytes(nStorageId, bytes, progress, cancellationTokenSource).ConfigureAwait(false);
                }
            }
        }

        #endregion

        #region Download

        public static byte[] DownloadBytes(this IStorage obj, DataRow dataRow)
        {
            // Blocks on the asynchronous download. It returns null when dataRow is null.
            return obj.DownloadBytes(dataRow, null, null).Result;
        }

        /// <summary>
        /// The cache file name joins the row's Path, Timestamp and extension, so a changed
        /// Timestamp points at a new file and forces a fresh download, while the old file stays on
        /// disk. Whether the file is written encrypted depends on _encryptionEnabled, which is set
        /// from the client setting before either Encrypt or Decrypt is used.
        /// </summary>
        public static async Task<byte[]> DownloadBytes(this IStorage obj, DataRow dataRow, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (dataRow != null)
            {
                int nStorageId = Convert.ToInt32(dataRow["Id"]);
                string strPath = Convert.ToString(dataRow["Path"]);
                string strTimestamp = Convert.ToDateTime(dataRow["Timestamp"]).ToString("yyyyMMddHHmmss");
                string strPath2 = string.Format("{0}_{1}{2}", strPath, strTimestamp, Path.GetExtension(strPath));
                string strLocalDirectory = obj.GetLocalDirectory();

                string strFullPath = Path.Combine(strLocalDirectory, strPath2);

                JaltaLioAES._encryptionEnabled = obj.Client.CacheClient.StorageEncryptionEnabled;
                if (!File.Exists(strFullPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));

                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Each branch fills the same stream. For any other IStorage type the
                        // stream stays empty, so a zero-length array is encrypted, cached and
                        // returned.
                        if (obj is DataAccess.Web.Storage storageWeb)
                        {
                            await storageWeb.DownloadToStream(nStorageId, stream, progress, cancellationTokenSource).ConfigureAwait(false);
                        }

                        if (obj is DataAccess.Database.Storage storageDatabase)
                        {
                            new MemoryStream(storageDatabase.Download(nStorageId)).CopyTo(stream);
                        }

                        byte[] bytes = stream.ToArray();
                        if (bytes != null)
                        {
                            byte[] bytesEncrypted = JaltaLioAES.Encrypt(bytes);

                            File.WriteAllBytes(strFullPath, bytesEncrypted);
                        }
                        else
                        {
                            File.Create(strFullPath).Dispose();
                        }

                        // The plain bytes are returned. Only the file on disk holds the output of
                        // JaltaLioAES.Encrypt.
                        return bytes;
                    }
                }
                else
                {
                    byte[] bytes = File.ReadAllBytes(strFullPath);
                    // A cache hit never contacts the back end, even if the server content changed
                    // without a change to Timestamp.
                    return JaltaLioAES.Decrypt(bytes);
                }
            }

            return null;
        }

        public static byte[] DownloadBytes(this IStorage obj, int nStorageId)
        {
            return obj.DownloadBytes(nStorageId, null, null).Result;
        }

        public static async Task<byte[]> DownloadBytes(this IStorage obj, int nStorageId, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                // A null row from GetByIdCache flows into the overload above, which returns null.
                DataRow dataRow = await obj.GetByIdCache(nStorageId).ConfigureAwait(false);

                return await obj.DownloadBytes(dataRow, progress, cancellationTokenSource).ConfigureAwait(false);
            }

            return null;
        }

        public static string DownloadFile(this IStorage obj, int nStorageId, string strFileName = null)
        {
            return obj.DownloadFile(nStorageId, strFileName, null, null).Result;
        }

        public static async Task<string> DownloadFile(this IStorage obj, int nStorageId, string strFileName, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                DataRow dataRow = await obj.GetByIdCache(nStorageId).ConfigureAwait(false);
                if (dataRow != null)
                {
                    string strExtension = Convert.ToString(dataRow["Extension"]);

                    // Without a target name, the file goes to a random name in the per-client
                    // local directory that ends with the row's Extension column. The returned path
                    // is the caller's to use and delete.
                    string strFullPath = strFileName ?? obj.GetRandomFileName(strExtension);

                    byte[] bytes = await obj.DownloadBytes(dataRow, progress, cancellationTokenSource).ConfigureAwait(false);

                    // An empty string, not null, signals that there was nothing to write.
                    if (bytes == null)
                        return "";

                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));
                    // This copy is written in plain form, unlike the encrypted cache file that
                    // DownloadBytes keeps.
                    File.WriteAllBytes(strFullPath, bytes);

                    return strFullPath;
                }
            }

            return "";
        }

        public static string DownloadString(this IStorage obj, int nStorageId, EncodingTypes encodingType = EncodingTypes.ASCII)
        {
            return obj.DownloadString(nStorageId, null, null, encodingType).Result;
        }

        public static async Task<string> DownloadString(this IStorage obj, int nStorageId, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource, EncodingTypes encodingType = EncodingTypes.ASCII)
        {
            if (nStorageId > 0)
            {
                byte[] bytes = await obj.DownloadBytes(nStorageId, progress, cancellationTokenSource).ConfigureAwait(false);
                // A null or empty download yields an empty string, so the caller cannot tell a
                // missing item from an empty one.
                if (bytes != null && bytes.Length > 0)
                {
                    string str;
                    if (encodingType == EncodingTypes.ASCII)
                        str = System.Text.ASCIIEncoding.ASCII.GetString(bytes);
                    else
                        str = System.Text.UTF8Encoding.UTF8.GetString(bytes);

                    return str;
                }
            }

            return "";
        }

        public static Image DownloadImage(this IStorage obj, int nStorageId)
        {
            return obj.DownloadImage(nStorageId, null, null).Result;
        }

        public static async Task<Image> DownloadImage(this IStorage obj, int nStorageId, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                byte[] bytes = await obj.DownloadBytes(nStorageId, progress, cancellationTokenSource).ConfigureAwait(false);
                if (bytes != null && bytes.Length > 0)
                {
                    // The stream stays open for as long as the image uses it.
                    MemoryStream memoryStream = new MemoryStream(bytes);
                    // Image.FromStream throws ArgumentException if the bytes are not a readable
                    // image format.
                    return Image.FromStream(memoryStream);
                }
            }

            return null;
        }

        public static byte[] DownloadThumbnailBytes(this IStorage obj, DataRow dataRow, int nWidth, int nHeight, Color? backgroundColor = null)
        {
            return obj.DownloadThumbnailBytes(dataRow, nWidth, nHeight, backgroundColor, null, null).Result;
        }

        /// <summary>
        /// Same cache pattern as DownloadBytes, but the file name also carries the width and
        /// height. For example, 64 by 64 gives scans/a.jpg_T_64_64.jpg. Each requested size is
        /// cached separately, and the thumbnail cached here never has a background drawn on it.
        /// </summary>
        public static async Task<byte[]> DownloadThumbnailBytes(this IStorage obj, DataRow dataRow, int nWidth, int nHeight, Color? backgroundColor, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (dataRow != null)
            {
                int nStorageId = Convert.ToInt32(dataRow["Id"]);
                string strPath = Convert.ToString(dataRow["Path"]);
                string strTimestamp = Convert.ToDateTime(dataRow["Timestamp"]).ToString("yyyyMMddHHmmss");
                string strPath2 = string.Format("{0}_{1}_{2}_{3}{4}", strPath, strTimestamp, nWidth, nHeight, Path.GetExtension(strPath));
                string strLocalDirectory = obj.GetLocalDirectory();

                string strFullPath = Path.Combine(strLocalDirectory, strPath2);

                byte[] bytes = null;

                JaltaLioAES._encryptionEnabled = obj.Client.CacheClient.StorageEncryptionEnabled;
                if (!File.Exists(strFullPath))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));

                    using (MemoryStream stream = new MemoryStream())
                    {
                        if (obj is DataAccess.Web.Storage storageWeb)
                        {
                            await storageWeb.DownloadThumbnailToStream(nStorageId, nWidth, nHeight, stream, progress, cancellationTokenSource).ConfigureAwait(false);
                        }

                        if (obj is DataAccess.Database.Storage storageDatabase)
                        {
                            new MemoryStream(storageDatabase.DownloadThumbnail(nStorageId, nWidth, nHeight)).CopyTo(stream);
                        }

                        bytes = stream.ToArray();
                        if (bytes != null)
                        {
                            byte[] bytesEncrypted = JaltaLioAES.Encrypt(bytes);

                            File.WriteAllBytes(strFullPath, bytesEncrypted);
                        }
                        else
                            File.Create(strFullPath).Dispose();
                    }
                }
                else
                {
                    byte[] bytesFull = File.ReadAllBytes(strFullPath);
                    bytes = JaltaLioAES.Decrypt(bytesFull);
                }

                if (bytes != null)
                {
                    // With a background colour, the plain thumbnail just fetched or read is passed
                    // on to be composited, and that result is cached under its own file name.
                    if (!backgroundColor.HasValue)
                        return bytes;
                    else
                        return obj.DrawBackgroundThumbnailBytes(dataRow, nWidth, nHeight, bytes, backgroundColor.Value);
                }
            }

            return null;
        }

        public static byte[] DownloadThumbnailBytes(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor = null)
        {
            return obj.DownloadThumbnailBytes(nStorageId, nWidth, nHeight, backgroundColor, null, null).Result;
        }

        public static async Task<byte[]> DownloadThumbnailBytes(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                // The thumbnail is requested only by id. The row read here supplies the Path and
                // Timestamp that name the local cache files.
                DataRow dataRow = await obj.GetByIdCache(nStorageId).ConfigureAwait(false);

                return await obj.DownloadThumbnailBytes(dataRow, nWidth, nHeight, backgroundColor, progress, cancellationTokenSource).ConfigureAwait(false);
            }

            return null;
        }

        public static string DownloadThumbnailFile(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor = null)
        {
            return obj.DownloadThumbnailFile(nStorageId, nWidth, nHeight, backgroundColor, null, null).Result;
        }

        public static async Task<string> DownloadThumbnailFile(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                DataRow dataRow = await obj.GetByIdCache(nStorageId).ConfigureAwait(false);
                if (dataRow != null)
                {
                    string strExtension = Convert.ToString(dataRow["Extension"]);

                    // The random name takes the row's Extension column, even though
                    // DrawBackgroundThumbnailBytes re-encodes the content as JPEG.
                    string strFullPath = obj.GetRandomFileName(strExtension);

                    byte[] bytes = await obj.DownloadThumbnailBytes(dataRow, nWidth, nHeight, backgroundColor, progress, cancellationTokenSource).ConfigureAwait(false);

                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));
                    File.WriteAllBytes(strFullPath, bytes);

                    return strFullPath;
                }
            }

            return "";
        }

        public static Image DownloadThumbnailImage(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor = null)
        {
            return DownloadThumbnailImage(obj, nStorageId, nWidth, nHeight, backgroundColor, null, null).Result;
        }

        public static async Task<Image> DownloadThumbnailImage(this IStorage obj, int nStorageId, int nWidth, int nHeight, Color? backgroundColor, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                byte[] bytes = await obj.DownloadThumbnailBytes(nStorageId, nWidth, nHeight, backgroundColor, progress, cancellationTokenSource).ConfigureAwait(false);
                if (bytes != null && bytes.Length > 0)
                {
                    // As with DownloadImage, the stream is left open for the image's lifetime.
                    MemoryStream memoryStream = new MemoryStream(bytes);
                    return Image.FromStream(memoryStream);
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Places a thumbnail in the centre of a canvas of the requested size filled with
        /// backgroundColor, and returns the result as JPEG at quality 90. It returns null if the
        /// row or the bytes are null, or if the colour is Color.Empty. The result is cached under a
        /// name that also includes the colour's Name, so each colour gets its own file.
        /// </summary>
        public static byte[] DrawBackgroundThumbnailBytes(this IStorage obj, DataRow dataRow, int nWidth, int nHeight, byte[] bytes, Color backgroundColor)
        {
            if (dataRow != null && bytes != null && backgroundColor != Color.Empty)
            {
                int nStorageId = Convert.ToInt32(dataRow["Id"]);
                string strPath = Convert.ToString(dataRow["Path"]);
                DateTime dtTimestamp = Convert.ToDateTime(dataRow["Timestamp"]);
                string strTimestamp = dtTimestamp.ToString("yyyyMMddHHmmss");
                string strPath2 = string.Format("{0}_{1}_{2}_{3}_{4}{5}", strPath, strTimestamp, nWidth, nHeight, backgroundColor.Name, Path.GetExtension(strPath));
                string strLocalDirectory = obj.GetLocalDirectory();

                string strFullPath = Path.Combine(strLocalDirectory, strPath2);

                JaltaLioAES._encryptionEnabled = obj.Client.CacheClient.StorageEncryptionEnabled;
                if (!File.Exists(strFullPath))
                {
                    using (GdPicture12.GdPictureImaging gdPictureImaging = new GdPicture12.GdPictureImaging())
                    {
                        int nSaveStatus = 0;
                        byte[] bytesNew = null;

                        int nImageId = gdPictureImaging.CreateGdPictureImageFromByteArray(bytes);
                        int nHeightNew = gdPictureImaging.GetHeight(nImageId);
                        int nWidthNew = gdPictureImaging.GetWidth(nImageId);

                        int nNewImageId = gdPictureImaging.CreateNewGdPictureImage(nWidth, nHeight, PixelFormat.Format32bppArgb, backgroundColor);

                        // The offsets centre the image. An 80 by 60 thumbnail on a 100 by 100
                        // canvas is drawn at (10, 20). An image larger than the canvas gets
                        // negative offsets, and its edges fall outside the canvas.
                        gdPictureImaging.DrawGdPictureImage(nImageId, nNewImageId, (nWidth - nWidthNew) / 2, (nHeight - nHeightNew) / 2, nWidthNew, nHeightNew, InterpolationMode.Low);
                        gdPictureImaging.SaveAsByteArray(nNewImageId, ref bytesNew, ref nSaveStatus, GdPicture12.DocumentFormat.DocumentFormatJPEG, 90);

                        // Both GdPicture images are released before the result is encrypted and
                        // written, so neither outlives this call.
                        gdPictureImaging.ReleaseGdPictureImage(nNewImageId);
                        gdPictureImaging.ReleaseGdPictureImage(nImageId);

                        byte[] bytesEncrypted = JaltaLioAES.Encrypt(bytesNew);

                        Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));
                        File.WriteAllBytes(strFullPath, bytesEncrypted);

                        // The caller receives the unencrypted JPEG bytes. Only the file on disk
                        // goes through Encrypt.
                        return bytesNew;
                    }
                }
                else
                {
                    bytes = File.ReadAllBytes(strFullPath);
                    return JaltaLioAES.Decrypt(bytes);
                }
            }

            return null;
        }

        #region Download Path

        public static string GetFileName(this IStorage obj, int nStorageId)
        {
            if (nStorageId > 0)
            {
                // Blocks on the cache lookup and returns the stored Path value. An id of zero or
                // below, or an unknown id, gives an empty string.
                DataRow dataRow = obj.GetByIdCache(nStorageId).Result;
                if (dataRow != null)
                {
                    string strFileName = Convert.ToString(dataRow["Path"]);
                    return strFileName;
                }
            }

            return "";
        }
        #endregion

        #region Remove

        public static void RemoveEncryptionKey(this IStorage obj)
        {
            // Only calls JaltaLioAES.ResetKey. No cache files or metadata entries are touched.
            JaltaLioAES.ResetKey();
        }

        //Use this function to remove the local directory and all its files. You should do it on the failed program run when you no longer need it.
        //Invoking this function can lock the calling thread (until it finishes removing a folder) but never blocks the I/O thread
        public static void RemoveLocalDirectory(this IStorage obj)
        {
            // Removes the per-client root, which includes the encrypted download cache files and
            // the Temporary and BatchScan folders. GetLocalDirectory recreates the folder before
            // it is removed.
            obj.RemoveDirectory(obj.GetLocalDirectory());
        }

        //Use this function to remove the local cache directory and all its files. You should do it on the failed program run when you no longer need it.
        //Invoking this function can lock the calling thread (until it finishes removing a folder) but never blocks the I/O thread
        public static void RemoveLocalCacheDirectory(this IStorage obj)
        {
            obj.RemoveDirectory(obj.GetLocalCacheDirectory());
        }

        //Use this function to remove the local temporary directory and all its files. You should do it on the failed program run when you no longer need it.
        //Invoking this function can lock the calling thread (until it finishes removing a folder) but never blocks the I/O thread
        public static void RemoveTemporaryLocalDirectory(this IStorage obj)
        {
            obj.RemoveDirectory(obj.GetTemporaryDirectory());
        }

        /// <summary>
        /// Empties a folder but keeps the folder itself. Subfolders are removed through
        /// RemoveDirectory, which calls back into this method, so the whole tree is walked depth
        /// first before files at each level are deleted. A missing folder is ignored.
        /// </summary>
        public static void ClearDirectory(this IStorage obj, string strDirectory)
        {
            if (!Directory.Exists(strDirectory))
                return;

            foreach (string strSubDirectory in Directory.GetDirectories(strDirectory))
            {
                obj.RemoveDirectory(strSubDirectory);
            }

            foreach (string strFileName in Directory.GetFiles(strDirectory))
            {
                obj.RemoveFile(strFileName);
            }
        }

        public static void RemoveDirectory(this IStorage obj, string strDirectory)
        {
            if (!Directory.Exists(strDirectory))
                return;

            obj.ClearDirectory(strDirectory);

            try
            {
                // After a first failure, the method waits 500 ms and tries once more. A second
                // failure propagates to the caller. The wait blocks the calling thread.
                Directory.Delete(strDirectory);
            }
            catch (Exception)
            {
                Task.Delay(500).Wait();
                Directory.Delete(strDirectory);
            }
        }

        public static void RemoveFile(this IStorage obj, string strFileName)
        {
            // A missing file is skipped silently. A file that exists but cannot be deleted still
            // throws.
            if (File.Exists(strFileName))
                File.Delete(strFileName);
        }

        #endregion
    }
}
