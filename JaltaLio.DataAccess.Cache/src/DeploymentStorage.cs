/*
 * Extension methods that move deployment content between memory, local disk and the storage
 * backend. Uploads either go as a single call or, above 5 MB, as a multipart sequence of initiate,
 * one upload per part and complete, with an abort if anything fails. Each single or part upload is
 * retried up to three times, and the concrete storage type picks between streaming through the web
 * client and handing bytes to the database client. Downloads write to a random .zip file under a
 * per-cache local folder, which UnzipFile can then extract and CopyFiles can copy into place.
 * Every async method reports progress through an optional IProgress and checks an optional
 * CancellationTokenSource.
 */
using NLog;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaltaLio.DataAccess.Cache
{
    public static class DeploymentStorage
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static string GetLocalDirectory(this IDeploymentStorage obj)
        {
            // Gives LocalApplicationData\JaltaLioDeployments\<cache client name>, so each cache
            // client gets its own folder; CreateDirectory does nothing when the folder already
            // exists.
            var strLocalDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLioDeployments", obj.Client.CacheClient.Name);
            Directory.CreateDirectory(strLocalDirectory);
            return strLocalDirectory;
        }

        #region UploadBytes

        public static void UploadBytes(this IDeploymentStorage obj, string strKey, byte[] bytes)
        {
            // Blocks on the async overload with no progress or cancellation; Task.Wait wraps any
            // failure in an AggregateException.
            UploadBytes(obj, strKey, bytes, null, null).Wait();
        }

        public static async Task UploadBytes(this IDeploymentStorage obj, string strKey, byte[] bytes, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // A null or empty key makes this a no-op with no error.
            if (!string.IsNullOrEmpty(strKey))
            {
                await uploadBytesAsync(obj, strKey, bytes, progress, cancellationTokenSource).ConfigureAwait(false);
            }
        }

        private static async Task uploadBytesAsync(this IDeploymentStorage obj, string strKey, byte[] bytes, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nPartSize = 1024 * 1024 * 5; //5 MB

            // Only data strictly larger than 5 MB is split, so exactly 5 MB still goes as one
            // upload.
            if (bytes.Length > nPartSize)
            {
                // Declared outside the try so the catch can tell whether the multipart upload was
                // started and needs aborting.
                string strUploadId = null;

                try
                {
                    int nPartNumber = 1;
                    var strCheckSums = new List<string>();

                    // The returned id ties every part, the completion and any abort to this one
                    // multipart upload.
                    strUploadId = obj.UploadPartInitiate(strKey);

                    for (int nPosition = 0; nPosition < bytes.Length; nPosition += nPartSize)
                    {
                        // For 12 MB, parts start at 0, 5 and 10 MB, with part numbers 1 to 3; only
                        // the third is last because 10 + 5 >= 12, and it holds 2 MB.
                        bool bIsLastPart = nPosition + nPartSize >= bytes.Length;

                        // Skip and Take copy just this part into its own array.
                        var partBytes = bytes.Skip(nPosition).Take(nPartSize).AsEnumerable().ToArray();

                        var messageProgress = new Progress<StreamProgress>();
                        // Turns progress within a part into progress over the whole array by
                        // adding the part's start offset.
                        messageProgress.ProgressChanged += (sender, e) =>
                        {
                            var progressEvent = new UploadProgress
                            {
                                Minimum = 0,
                                Maximum = bytes.Length,
                                Value = nPosition + e.Value
                            };
                            if (progress != null)
                            {
                                progress.Report(progressEvent);
                            }
                        };

                        // Parts are sent one after another, so checksums are added in part-number
                        // order.
                        string strCheckSum = await uploadBytesPartAsync(obj, strKey, strUploadId, nPartNumber, bIsLastPart, partBytes, messageProgress, cancellationTokenSource).ConfigureAwait(false);
                        strCheckSums.Add(strCheckSum);

                        nPartNumber++;
                    }

                    // The checksum array has one entry per part, in part order.
                    obj.UploadPartComplete(strKey, strUploadId, strCheckSums.ToArray());
                }
                catch (Exception)
                {
                    if (strUploadId != null)
                    {
                        // An abort is sent only if initiation returned an id; the original
                        // exception is then rethrown unchanged.
                        obj.UploadPartAbort(strKey, strUploadId);
                    }

                    throw;
                }
            }
            else
            {
                var messageProgress = new Progress<StreamProgress>();
                messageProgress.ProgressChanged += (sender, e) =>
                {
                    var progressEvent = new UploadProgress
                    {
                        Minimum = 0,
                        Maximum = bytes.Length,
                        Value = e.Value
                    };
                    if (progress != null)
                    {
                        progress.Report(progressEvent);
                    }
                };

                // Data of 5 MB or less goes in one upload, and its progress already counts from
                // the start of the array.
                await uploadBytesFullAsync(obj, strKey, bytes, messageProgress, cancellationTokenSource).ConfigureAwait(false);
            }
        }

        private static async Task<string> uploadBytesPartAsync(this IDeploymentStorage obj, string strKey, string strUploadId, int nPartNumber, bool bIsLastPart, byte[] bytesPart, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nAttempts = 0;
            while (true)
            {
                // A new stream for each attempt, so a retry reads the part from its beginning.
                using (var memoryStream = new MemoryStream(bytesPart))
                {
                    try
                    {
                        if (obj is JaltaLio.DataAccess.Web.DeploymentStorage web)
                        {
                            // The web path streams the part and passes the key's extension along;
                            // its result is the part's checksum.
                            return await web.UploadPartToStream(strKey, strUploadId, nPartNumber, bIsLastPart, memoryStream, Path.GetExtension(strKey), progress, cancellationTokenSource).ConfigureAwait(false);
                        }
                        else if (obj is JaltaLio.DataAccess.Database.DeploymentStorage database)
                        {
                            // The database path takes the raw bytes and does not read the stream.
                            return database.UploadPart(strKey, strUploadId, nPartNumber, bytesPart, bIsLastPart);
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception, "Error while trying to upload bytes part");

                        // At most three attempts in all; the third failure is rethrown to the
                        // caller.
                        nAttempts++;
                        if (nAttempts >= 3)
                        {
                            throw;
                        }

                        // Cancellation is checked only after a failure, so a failed attempt is not
                        // retried once cancellation has been requested.
                        if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        private static async Task uploadBytesFullAsync(this IDeploymentStorage obj, string strKey, byte[] bytes, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            int nAttempts = 0;
            while (true)
            {
                using (var memoryStream = new MemoryStream(bytes))
                {
                    try
                    {
                        // Same dispatch and retry rules as the part upload, but the loop ends with
                        // break because nothing is returned.
                        if (obj is JaltaLio.DataAccess.Web.DeploymentStorage web)
                        {
                            await web.UploadToStream(strKey, memoryStream, Path.GetExtension(strKey), progress, cancellationTokenSource).ConfigureAwait(false);
                            break;
                        }
                        else if (obj is JaltaLio.DataAccess.Database.DeploymentStorage database)
                        {
                            database.Upload(strKey, bytes);
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception, "Error while trying to upload bytes");

                        nAttempts++;
                        if (nAttempts >= 3)
                        {
                            throw;
                        }

                        if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        #endregion

        #region UploadFile

        public static void UploadFile(this IDeploymentStorage obj, string strKey, string strFileName)
        {
            // Blocks on the async overload with no progress or cancellation.
            UploadFile(obj, strKey, strFileName, null, null).Wait();
        }

        public static async Task UploadFile(this IDeploymentStorage obj, string strKey, string strFileName, IProgress<UploadProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (!string.IsNullOrEmpty(strKey))
            {
                // A missing file is skipped without error; an existing one is read fully into
                // memory and then follows the byte upload path.
                if (File.Exists(strFileName))
                {
                    var bytes = File.ReadAllBytes(strFileName);
                    await UploadBytes(obj, strKey, bytes, progress, cancellationTokenSource).ConfigureAwait(false);
                }
            }
        }

        #endregion

        #region Download

        public static async Task<string> DownloadFile(this IDeploymentStorage obj, int nStorageId, string strFileName, Progress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // A non-positive id or an id that GetById cannot find returns an empty string, not an
            // exception.
            if (nStorageId > 0)
            {
                if (obj.GetById(nStorageId) != null)
                {
                    var strLocalDirectory = GetLocalDirectory(obj);
                    // The random name keeps downloads from overwriting one another; the caller
                    // gets the path and owns the file from then on.
                    var strFullPath = Path.Combine(strLocalDirectory, Path.GetRandomFileName() + ".zip");
                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));

                    using (var fileStream = File.OpenWrite(strFullPath))
                    {
                        // Downloading is done through the web storage type.
                        await ((JaltaLio.DataAccess.Web.DeploymentStorage)obj).DownloadToStream(nStorageId, fileStream, progress, cancellationTokenSource);
                    }

                    return strFullPath;
                }
            }

            return "";
        }

        public static async Task<string> DownloadFileFromPresignedUrl(this IDeploymentStorage obj, int nStorageId, string strFileName, Progress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            if (nStorageId > 0)
            {
                if (obj.GetById(nStorageId) != null)
                {
                    var strLocalDirectory = GetLocalDirectory(obj);
                    var strFullPath = Path.Combine(strLocalDirectory, Path.GetRandomFileName() + ".zip");
                    Directory.CreateDirectory(Path.GetDirectoryName(strFullPath));

                    using (var fileStream = File.OpenWrite(strFullPath))
                    {
                        // Same as DownloadFile, but the content is fetched through the presigned
                        // URL method.
                        await ((JaltaLio.DataAccess.Web.DeploymentStorage)obj).DownloadFromPresignedUrlToStream(nStorageId, fileStream, progress, cancellationTokenSource);
                    }

                    return strFullPath;
                }
            }

            return "";
        }

        #endregion

        #region UnzipFile

        public static async Task<string> UnzipFile(this IDeploymentStorage obj, string strFileName, IProgress<UnzipFileProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            var strLocalDirectory = GetLocalDirectory(obj);
            // GetRandomFileName returns a name like "abcdefgh.ijk"; with the dot removed it
            // becomes a fresh folder name for the extracted files.
            var strFullPath = Path.Combine(strLocalDirectory, Path.GetRandomFileName().Replace(".", ""));

            using (var zipFile = Ionic.Zip.ZipFile.Read(strFileName))
            {
                // Progress and cancellation both run inside the extract event.
                zipFile.ExtractProgress += new EventHandler<Ionic.Zip.ExtractProgressEventArgs>((sender, e) =>
                {
                    if (cancellationTokenSource != null)
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            // Setting Cancel and then throwing stops the extraction; the exception
                            // comes out of ExtractAll inside Task.Run and so reaches the caller's
                            // await.
                            e.Cancel = true;
                            throw new OperationCanceledException();
                        }
                    }

                    // Events with no current entry or no known total are not reported; Value
                    // counts entries extracted so far out of EntriesTotal.
                    if (e.CurrentEntry != null)
                    {
                        if (e.EntriesTotal > 0)
                        {
                            var progressEvent = new UnzipFileProgress
                            {
                                Minimum = 0,
                                Maximum = e.EntriesTotal,
                                Value = e.EntriesExtracted,
                                FileName = e.CurrentEntry.FileName
                            };
                            if (progress != null)
                            {
                                progress.Report(progressEvent);
                            }
                        }
                    }

                });

                // ExtractAll runs on the thread pool; the zip is disposed only after it finishes.
                await Task.Run(() =>
                {
                    zipFile.ExtractAll(strFullPath);
                });
            }

            return strFullPath;
        }

        #endregion

        #region CopyFiles

        public static async Task CopyFiles(this IDeploymentStorage obj, string strSourceFolder, string strDestinationFolder, IProgress<CopyFilesProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // Files in all subfolders are listed once up front, so files added during the copy are
            // not picked up.
            string[] sourceFiles = Directory.GetFiles(strSourceFolder, "*", SearchOption.AllDirectories);
            for (int i = 0; i < sourceFiles.Length; i++)
            {
                // Cancellation is checked before each file, so a copy already started always
                // finishes.
                if (cancellationTokenSource != null)
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                }

                string sourceFile = sourceFiles[i];

                FileInfo sourceFileInfo = new FileInfo(sourceFile);
                // Progress is reported before the copy, so Value is the number of files already
                // done, going from 0 to Length - 1.
                var progressEvent = new CopyFilesProgress
                {
                    Minimum = 0,
                    Maximum = sourceFiles.Length,
                    Value = i,
                    FileName = sourceFileInfo.Name
                };
                if (progress != null)
                {
                    progress.Report(progressEvent);
                }

                // The destination mirrors the source's relative path by swapping the source folder
                // text for the destination folder.
                string destinationFilePath = sourceFile.Replace(strSourceFolder, strDestinationFolder);
                FileInfo destinationFileInfo = new FileInfo(destinationFilePath);

                // Attributes such as read-only are cleared on both files so the overwrite below
                // can replace the destination.
                File.SetAttributes(sourceFileInfo.FullName, FileAttributes.Normal);
                if (File.Exists(destinationFileInfo.FullName))
                {
                    File.SetAttributes(destinationFileInfo.FullName, FileAttributes.Normal);
                }

                // Creates any missing subfolders of the destination tree before copying.
                Directory.CreateDirectory(destinationFileInfo.DirectoryName);
                await Task.Run(() =>
                {
                    // Overwrite is true, so existing destination files are replaced.
                    return sourceFileInfo.CopyTo(destinationFileInfo.FullName, true);
                });
            }
        }

        #endregion
    }
}
