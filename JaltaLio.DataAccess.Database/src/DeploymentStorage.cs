/*
 * Stores and fetches files in the deployment storage area through Client.DeploymentStorageClient,
 * tracking files as rows in the prefixed Storage table. Key-based upload methods map a key
 * straight to a path under >backups/, while id-based methods first read the row's Path column. A
 * multipart upload calls UploadPartInitiate, then UploadPart for each part while keeping the
 * returned checksums, then UploadPartComplete with those checksums, or UploadPartAbort to cancel.
 * All of these calls must use the same key and upload id. Copy, Remove and Delete also refresh or
 * remove the Storage row.
 */
using JaltaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace JaltaLio.DataAccess.Database
{
    public class DeploymentStorage : DataAccessObject, IDeploymentStorage
    {
        public void Upload(string strKey, byte[] bytes)
        {
            string strPath = getPathByKey(strKey);

            UploadRequest request = new UploadRequest
            {
                StorageFolder = JaltaLio.Storage.StorageFolder.DeploymentStorage,
                Path = strPath,
                Bytes = bytes
            };
            Client.DeploymentStorageClient.Upload(request);
        }
        public string UploadPartInitiate(string strKey)
        {
            string strPath = getPathByKey(strKey);

            UploadPartInitiateRequest request = new UploadPartInitiateRequest
            {
                Path = strPath
            };
            UploadPartInitiateResponse response = Client.DeploymentStorageClient.UploadPartInitiate(request);
            return response.UploadId;
        }
        public string UploadPart(string strKey, string strUploadId, int nPartNumber, byte[] bytes, bool bIsLastPart)
        {
            string strPath = getPathByKey(strKey);

            UploadPartRequest request = new UploadPartRequest
            {
                Path = strPath,
                UploadId = strUploadId,
                PartNumber = nPartNumber,
                PartBytes = bytes,
                IsLastPart = bIsLastPart
            };
            UploadPartResponse response = Client.DeploymentStorageClient.UploadPart(request);
            return response.CheckSum;
        }
        public void UploadPartAbort(string strKey, string strUploadId)
        {
            string strPath = getPathByKey(strKey);

            UploadPartAbortRequest request = new UploadPartAbortRequest
            {
                Path = strPath,
                UploadId = strUploadId
            };
            Client.DeploymentStorageClient.UploadPartAbort(request);
        }
        public void UploadPartComplete(string strKey, string strUploadId, string[] strCheckSums)
        {
            string strPath = getPathByKey(strKey);

            UploadPartCompleteRequest request = new UploadPartCompleteRequest
            {
                Path = strPath,
                UploadId = strUploadId,
                CheckSums = strCheckSums
            };
            Client.DeploymentStorageClient.UploadPartComplete(request);
        }

        public byte[] Download(int nStorageId)
        {
            // An id of 0 or less, or a row without a path, throws before any storage call is made.
            string strPath = getPathByIdThrowException(nStorageId);
            DownloadRequest request = new DownloadRequest
            {
                StorageFolder = JaltaLio.Storage.StorageFolder.DeploymentStorage,
                Path = strPath
            };
            DownloadResponse response = Client.DeploymentStorageClient.Download(request);
            return response.Bytes;
        }
        public void Download(int nStorageId, Stream stream)
        {
            string strPath = getPathByIdThrowException(nStorageId);
            DownloadRequest request = new DownloadRequest
            {
                StorageFolder = JaltaLio.Storage.StorageFolder.DeploymentStorage,
                Path = strPath,
                Stream = stream
            };
            // The content arrives through the caller's stream set on the request, so the response
            // is not read.
            Client.DeploymentStorageClient.Download(request);
        }

        public void Copy(int nSourceStorageId, int nTargetStorageId)
        {
            // Unlike Download, these lookups do not check the id or the path, so whatever Path
            // holds, empty included, goes to the storage client.
            string strSourcePath = getPathById(nSourceStorageId);
            string strTargetPath = getPathById(nTargetStorageId);

            var request = new CopyRequest
            {
                SourcePath = strSourcePath,
                TargetPath = strTargetPath
            };
            Client.DeploymentStorageClient.Copy(request);

            // Only the target row's timestamp is refreshed; the source row is left as it was.
            updateTimestamp(nTargetStorageId);
        }
        public void Remove(int nStorageId)
        {
            string strPath = getPathById(nStorageId);

            // A row with no path has nothing in storage to remove, but its timestamp is still
            // updated below.
            if (!String.IsNullOrEmpty(strPath))
            {
                RemoveRequest request = new RemoveRequest
                {
                    Path = strPath
                };
                Client.DeploymentStorageClient.Remove(request);
            }

            updateTimestamp(nStorageId);
        }
        public void Delete(int nStorageId)
        {
            // The file is removed before the row is deleted because Remove reads the path from
            // that row.
            Remove(nStorageId);
            delete(nStorageId);
        }
        public bool Exists(int nStorageId)
        {
            string strPath = getPathByIdThrowException(nStorageId);
            ExistsRequest request = new ExistsRequest
            {
                Path = strPath
            };

            ExistsResponse response = Client.DeploymentStorageClient.Exists(request);
            return response.Exists;
        }
        public long GetSize(int nStorageId)
        {
            string strPath = getPathByIdThrowException(nStorageId);
            GetSizeRequest request = new GetSizeRequest
            {
                Path = strPath
            };

            GetSizeResponse response = Client.DeploymentStorageClient.GetSize(request);
            return response.Size;
        }

        public DataRow GetById(int nId)
        {
            string sql = @"SELECT * FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            Dictionary<string, object> pars = new Dictionary<string, object> { 
                { "nId", nId } 
            };

            return Client.GetDataRow(sql, pars);
        }
        public string GetExtensionById(int nId)
        {
            string sql = @"SELECT Extension FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            Dictionary<string, object> pars = new Dictionary<string, object> { 
                { "nId", nId } 
            };

            return Client.GetValue<string>(sql, pars);
        }

        public string GetPathById(int nStorageId)
        {
            return getPathById(nStorageId);
        }
        public string GetPresignedUrl(int nStorageId)
        {
            string strPath = getPathById(nStorageId);

            GetPresignedUrlRequest request = new GetPresignedUrlRequest
            {
                Path = strPath
            };
            GetPresignedUrlResponse response = Client.DeploymentStorageClient.GetPresignedUrl(request);
            // The presigned URL is requested for the row's path without the id and path checks
            // that Download applies.
            return response.Url;
        }

        /// <summary>
        /// Adds a Storage row with the given path and extension and returns Client.Execute's
        /// result.
        /// </summary>
        private int insert(string strPath, string strExtension)
        {
            string sql = @"INSERT INTO {PracticesPrefix}Storage (Path, Extension) VALUES (?strPath, ?strExtension)";
            Dictionary<string, object> pars = new Dictionary<string, object> { 
                { "?strPath", strPath }, 
                { "?strExtension", strExtension } 
            };

            int nId = Client.Execute(sql, pars);
            return nId;
        }
        private void updateTimestamp(int nId)
        {
            // The value comes from the database server's NOW().
            string sql = @"UPDATE {PracticesPrefix}Storage SET `Timestamp`=NOW() WHERE Id = ?nId";
            Dictionary<string, object> pars = new Dictionary<string, object> { 
                { "?nId", nId } 
            };

            Client.Execute(sql, pars);
        }

        private string getPathById(int nId)
        {
            string sql = @"SELECT Path FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            Dictionary<string, object> pars = new Dictionary<string, object> { 
                { "nId", nId } 
            };

            string path = Client.GetValue<string>(sql, pars);
            return path;
        }
        private string getPathByIdThrowException(int nId)
        {
            // Ids of 0 or less are rejected before querying; a missing row or an empty Path then
            // throws a plain Exception.
            if (nId <= 0) throw new ArgumentException($"StorageId should be greater than 0");

            string strPath = this.getPathById(nId);
            if (String.IsNullOrEmpty(strPath)) throw new Exception("Path cant be empty or null");

            return strPath;
        }
        private string getPathByKey(string strKey)
        {
            // Example: the key db.zip gives the path >backups/db.zip. Every key-based method uses
            // this mapping, so the parts and the completion call reach the same path.
            return ">backups/" + strKey;
        }

        private void delete(int nId)
        {
            // Deletes the row only; Delete calls Remove first so the stored file is removed as
            // well.
            string sql = @"DELETE FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            Dictionary<string, object> pars = new Dictionary<string, object> {
                { "?nId", nId }
            };

            Client.Execute(sql, pars);
        }
    }
}
