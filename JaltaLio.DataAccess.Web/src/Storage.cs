using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Storage Object
    /// </summary>
    public class Storage : DataAccessObject, IStorage
    {
        /// <summary>
        /// Uploads a file to storage
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="bytes">Data to upload.</param>
        public void Upload(int nStorageId, byte[] bytes)
        {
            // The whole file travels in one request as a byte array, so its size is bound by
            // memory and request limits.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"bytes", bytes}
                };
            this.Client.Execute("Storage/Upload", "PUT", param);
        }

        /// <summary>
        /// Uploads a file a stream to the server.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="stream">Stream to send.</param>
        /// <param name="strStreamExtension">Extension of the stream.</param>
        /// <param name="progress">Reports any progress.</param>
        /// <param name="cancellationTokenSource">A way to cancel the stream copy or download.</param>
        /// <returns>Task.</returns>
        public async Task UploadToStream(int nStorageId, Stream stream, string strStreamExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // The "Request." keys carry the body and its content type rather than ordinary
            // parameters.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>
                {
                    {"nStorageId", nStorageId},
                    {"Request.Content", stream},
                    {"Request.ContentType.Extension", strStreamExtension }
                };
            // The stream is passed both in the dictionary and as its own argument;
            // ConfigureAwait(false) keeps the continuation off the caller's context.
            await this.Client.ExecuteAsync("Storage/UploadToStream", "PUT", param, WebExecuteType.Stream, stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        /// <summary>
        /// Initiates a multi part upload, kicking off one or more writers to the target stream.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        public string UploadPartInitiate(int nStorageId)
        {
            // Starts a multi part upload and returns the upload id that every later part, abort or
            // complete call must send.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            return this.Client.Execute<string>("Storage/UploadPartInitiate", "PUT", param);
        }

        /// <summary>
        /// Adds a fragment of the file to upload.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="strUploadId">Corresponding upload id.</param>
        /// <param name="nPartNumber">The part number this segment belongs to.</param>
        /// <param name="bytes">Data to upload</param>
        /// <param name="bIsLastPart">Indicates that this is the last part, meaning the upload will end..</param>
        public string UploadPart(int nStorageId, string strUploadId, int nPartNumber, byte[] bytes, bool bIsLastPart)
        {
            // Each part is sent with the id from UploadPartInitiate and its part number;
            // bIsLastPart marks the end.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"strUploadId", strUploadId},
                    {"nPartNumber", nPartNumber },
                    {"bytes", bytes},
                    {"bIsLastPart", bIsLastPart }
                };
            // The returned string is kept by the caller; UploadPartComplete takes an array of
            // strings.
            return this.Client.Execute<string>("Storage/UploadPart", "PUT", param);
        }

        /// <summary>
        /// Adds a fragment of the file to upload.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="strUploadId">Corresponding upload id.</param>
        /// <param name="nPartNumber">The part number this segment belongs to.</param>
        /// <param name="bIsLastPart">Indicates that this is the last part, meaning the upload will end..</param>
        /// <param name="stream">Specifies the stream.</param>
        /// <param name="strStreamExtension">The stream extension.</param>
        /// <param name="progress">Reports any progress.</param>
        /// <param name="cancellationTokenSource">A way to cancel the stream copy or download..</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public async Task<string> UploadPartToStream(int nStorageId, string strUploadId, int nPartNumber, bool bIsLastPart, Stream stream, string strStreamExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"strUploadId", strUploadId},
                    {"nPartNumber", nPartNumber },
                    {"bIsLastPart", bIsLastPart },
                    {"Request.Content", stream},
                    {"Request.ContentType.Extension", strStreamExtension }
                };
            // Unlike UploadToStream, the stream is given only inside the dictionary, not as a
            // separate argument.
            return await this.Client.ExecuteAsync<string>("Storage/UploadPartToStream", "PUT", param, WebExecuteType.Stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        /// <summary>
        /// Aborts the multi part upload.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="strUploadId">Corresponding upload id.</param>
        public void UploadPartAbort(int nStorageId, string strUploadId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"strUploadId", strUploadId}
                };
            // Abort uses the same storage id and upload id pair as the parts it cancels.
            this.Client.Execute("Storage/UploadPartAbort", "PUT", param);
        }

        /// <summary>
        /// Completes the multi part upload.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="strUploadId">Corresponding upload id.</param>
        public void UploadPartComplete(int nStorageId, string strUploadId, string[] strCheckSums)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"strUploadId", strUploadId},
                    {"strCheckSums", strCheckSums }
                };
            // strCheckSums is sent as given; the order of entries is the caller's to keep.
            this.Client.Execute("Storage/UploadPartComplete", "PUT", param);
        }

        /// <summary>
        /// Downloads a file from storage.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <returns>Data.</returns>
        public byte[] Download(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            // The whole file is returned in memory; use DownloadToStream for large files.
            return this.Client.Execute<byte[]>("Storage/Download", "GET", param);
        }

        /// <summary>
        /// Downloads a file from storage to a stream.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="stream">The stream to which to download the content.</param>
        /// <param name="progress">Reports back any progress.</param>
        /// <param name="cancellationTokenSource">A way to cancel the stream copy or download.</param>
        /// <returns>Task.</returns>
        public async Task DownloadToStream(int nStorageId, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            // default(WebExecuteType) is passed here, whereas the uploads pass
            // WebExecuteType.Stream; the target stream is written by the client.
            await this.Client.ExecuteAsync("Storage/DownloadToStream", "GET", param, default(WebExecuteType), stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        public async Task DownloadToStreamAsPdf(int nStorageId, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            // Same call shape as DownloadToStream, but the server returns the content as a PDF.
            await this.Client.ExecuteAsync("Storage/DownloadToStreamAsPdf", "GET", param, default(WebExecuteType), stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        public async Task DownloadToStreamEmailAsPDF(int nStorageId, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            await this.Client.ExecuteAsync("Storage/DownloadToStreamEmailAsPDF", "GET", param, default(WebExecuteType), stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        /// <summary>
        /// Width and height are passed to the server as given; this code applies no range check.
        /// </summary>
        public byte[] DownloadThumbnail(int nStorageId, int nWidth, int nHeight)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"nWidth", nWidth},
                    {"nHeight", nHeight}
                };
            return this.Client.Execute<byte[]>("Storage/DownloadThumbnail", "GET", param);
        }

        public async Task DownloadThumbnailToStream(int nStorageId, int nWidth, int nHeight, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"nWidth", nWidth},
                    {"nHeight", nHeight}
                };
            await this.Client.ExecuteAsync("Storage/DownloadThumbnailToStream", "GET", param, default(WebExecuteType), stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }
        /// <summary>
        /// Copies a file from one storage point to another.
        /// </summary>
        /// <param name="nSourceStorageId">Source file/location.</param>
        /// <param name="nTargetStorageId">Target file/location.</param>
        public void Copy(int nSourceStorageId, int nTargetStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nSourceStorageId", nSourceStorageId},
                    {"nTargetStorageId", nTargetStorageId}
                };
            // Source and target are separate storage ids, so the order of the two arguments
            // matters.
            this.Client.Execute("Storage/Copy", "PUT", param);
        }

        /// <summary>
        /// Rotates a stored image.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <param name="bRotateLeft">Rotate left.</param>
        /// <param name="bRotateRight">Rotate right.</param>
        public void RotateImage(int nStorageId, bool bRotateLeft, bool bRotateRight)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId},
                    {"bRotateLeft", bRotateLeft},
                    {"bRotateRight", bRotateRight}
                };
            // Both flags are sent as given; nothing here stops both being true or both false.
            this.Client.Execute("Storage/RotateImage", "PUT", param);
        }

        /// <summary>
        /// Removes a piece of storage.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        public void Remove(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            // Uses DELETE, unlike the other Storage writes, which all use PUT.
            this.Client.Execute("Storage/Remove", "DELETE", param);
        }

        /// <summary>
        /// Determines whether exists.
        /// </summary>
        /// <param name="nStorageId">Storage Id.</param>
        /// <returns>bool.</returns>
        public bool Exists(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            return this.Client.Execute<bool>("Storage/Exists", "GET", param);
        }

        /// <summary>
        /// Returns a single row; what the client does when there is no match is not decided here.
        /// </summary>
        public DataRow GetById(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            return this.Client.GetDataRow("Storage/GetById", "GET", param);
        }

        public string GetExtensionById(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            return this.Client.Execute<string>("Storage/GetExtensionById", "GET", param);
        }

        public string GetPathById(int nStorageId)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"nStorageId", nStorageId}
                };
            return this.Client.Execute<string>("Storage/GetPathById", "GET", param);
        }

        /// <summary>
        /// Uploads a file to storage
        /// </summary>
        /// <param name="strKey">Storage Key.</param>
        /// <param name="bytes">Data to upload.</param>
        public void Upload(string strKey, byte[] bytes)
        {
            // Key-based overload: it posts to UploadByKey, so files stored by key and by id are
            // addressed separately.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strKey", strKey},
                    {"bytes", bytes}
                };
            this.Client.Execute("Storage/UploadByKey", "PUT", param);
        }

        /// <summary>
        /// Downloads a file from storage.
        /// </summary>
        /// <param name="strKey">Storage Key.</param>
        /// <returns>Data.</returns>
        public byte[] Download(string strKey)
        {
            // Reads by key through DownloadByKey; it pairs with the key-based Upload.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
                {
                    {"strKey", strKey}
                };
            return this.Client.Execute<byte[]>("Storage/DownloadByKey", "GET", param);
        }
    }
}
