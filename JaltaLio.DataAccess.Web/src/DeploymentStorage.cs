/*
 * Moves files between callers and the server's deployment storage, addressed by a string key for
 * uploads and by an Int32 storage id for downloads, copies, removal and lookups. Small transfers
 * carry the whole Byte[] inside the parameter dictionary, while the ToStream variants hand a
 * Stream, a progress reporter and a CancellationTokenSource to ExecuteAsync instead. The multipart
 * methods share strKey, and all but UploadPartInitiate, which returns a String, also take a
 * strUploadId. DownloadFromPresignedUrlToStream chains two requests, first fetching a URL through
 * GetPresignedUrl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DeploymentStorage: DataAccessObject, IDeploymentStorage
    {
        /// <summary>
        /// The whole payload travels as the "bytes" entry, so the full file must already be in
        /// memory before the PUT.
        /// </summary>
        public void Upload(String strKey, Byte[] bytes)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, { "bytes", bytes }};
            this.Client.Execute("DeploymentStorage/Upload", "PUT", parameters);
        }

        public async Task UploadToStream(String strKey, Stream stream, String strStreamExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // The stream goes in twice: as the "Request.Content" entry beside its extension, and
            // as the separate stream argument to ExecuteAsync below.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, {"Request.Content", stream }, {"Request.ContentType.Extension", strStreamExtension }};
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context, so a UI thread waiting on this task is not needed to finish
            // it.
            await this.Client.ExecuteAsync("DeploymentStorage/UploadToStream", "PUT", parameters, WebExecuteType.Request, stream, progress
                                           , cancellationTokenSource).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the server's String reply for strKey; the other part methods take this key
        /// together with a strUploadId string.
        /// </summary>
        public String UploadPartInitiate(String strKey)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }};
            return this.Client.Execute<String>("DeploymentStorage/UploadPartInitiate", "PUT", parameters);
        }

        /// <summary>
        /// Sends one part's bytes with its part number and a last-part flag in a single PUT,
        /// returning the String reply.
        /// </summary>
        public String UploadPart(String strKey, String strUploadId, Int32 nPartNumber, Byte[] bytes, Boolean bIsLastPart)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, { "strUploadId", strUploadId }, { "nPartNumber", nPartNumber }, { "bytes", bytes }, { "bIsLastPart", bIsLastPart }};
            return this.Client.Execute<String>("DeploymentStorage/UploadPart", "PUT", parameters);
        }

        public async Task<String> UploadPartToStream(String strKey, String strUploadId, Int32 nPartNumber, Boolean bIsLastPart, Stream stream, String strStreamExtension, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // Unlike UploadToStream, the stream reaches ExecuteAsync only through the
            // "Request.Content" entry, since the call below passes no separate stream argument.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, { "strUploadId", strUploadId }, { "nPartNumber", nPartNumber }, { "bIsLastPart", bIsLastPart }, {"Request.Content", stream }, {"Request.ContentType.Extension", strStreamExtension }};
            return await this.Client.ExecuteAsync<String>("DeploymentStorage/UploadPartToStream", "PUT", parameters, WebExecuteType.Request, progress
                                                          , cancellationTokenSource).ConfigureAwait(false);
        }

        public void UploadPartAbort(String strKey, String strUploadId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, { "strUploadId", strUploadId }};
            this.Client.Execute("DeploymentStorage/UploadPartAbort", "PUT", parameters);
        }

        /// <summary>
        /// The checksum array goes as one entry, its length and order passed through as given.
        /// </summary>
        public void UploadPartComplete(String strKey, String strUploadId, String[] strCheckSums)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strKey", strKey }, { "strUploadId", strUploadId }, { "strCheckSums", strCheckSums }};
            this.Client.Execute("DeploymentStorage/UploadPartComplete", "PUT", parameters);
        }

        /// <summary>
        /// Returns the whole file as a Byte[] from one GET, in contrast to DownloadToStream, which
        /// writes into the caller's stream.
        /// </summary>
        public Byte[] Download(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.Execute<Byte[]>("DeploymentStorage/Download", "GET", parameters);
        }

        public async Task DownloadToStream(Int32 nStorageId, Stream stream, Progress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            // Passes WebExecuteType.Get with the caller's stream, progress and cancellation
            // source; the stream is not opened, reset or disposed here.
            await this.Client.ExecuteAsync("DeploymentStorage/DownloadToStream", "GET", parameters, WebExecuteType.Get, stream, progress, cancellationTokenSource).ConfigureAwait(false);
        }

        public async Task DownloadFromPresignedUrlToStream(Int32 nStorageId, Stream stream, Progress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            // First request: fetches the URL through Client.DeploymentStorage, so an exception
            // here ends the method before any download starts.
            var presignedUrl = Client.DeploymentStorage.GetPresignedUrl(nStorageId);
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            // Second request: the URL stands in place of the usual route and
            // WebExecuteType.AwsDownload is passed, while nStorageId still goes along as a
            // parameter.
            await this.Client.ExecuteAsync(presignedUrl, "GET", parameters, WebExecuteType.AwsDownload, stream, progress, cancellationTokenSource)
                            .ConfigureAwait(false);
        }


        public void Copy(Int32 nSourceStorageId, Int32 nTargetStorageId)
        {
            // Sends source and target storage ids in one PUT; nothing is returned.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nSourceStorageId", nSourceStorageId }, { "nTargetStorageId", nTargetStorageId }};
            this.Client.Execute("DeploymentStorage/Copy", "PUT", parameters);
        }

        public void Remove(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            // The only route in this class sent with the DELETE verb.
            this.Client.Execute("DeploymentStorage/Remove", "DELETE", parameters);
        }

        public Boolean Exists(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.Execute<Boolean>("DeploymentStorage/Exists", "GET", parameters);
        }

        /// <summary>
        /// Returns a single DataRow through GetDataRow rather than a DataSet.
        /// </summary>
        public DataRow GetById(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.GetDataRow("DeploymentStorage/GetById", "GET", parameters);
        }

        public String GetExtensionById(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.Execute<String>("DeploymentStorage/GetExtensionById", "GET", parameters);
        }

        public String GetPathById(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.Execute<String>("DeploymentStorage/GetPathById", "GET", parameters);
        }

        public String GetPresignedUrl(Int32 nStorageId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nStorageId", nStorageId }};
            return this.Client.Execute<String>("DeploymentStorage/GetPresignedUrl", "GET", parameters);
        }
    }
}
