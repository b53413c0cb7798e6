using JaltaLio.Storage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Practice files in storage. A file is addressed by the id of its {PracticesPrefix}Storage row,
    /// which holds its path (relative to the practice folder of the storage client) and extension;
    /// the tables that own files keep that id in a storage id column.
    /// </summary>
    public partial class Storage : DataAccessObject, IStorage
    {
        /// <summary>
        /// The storage id kept in columnToGet of the table row whose nameIdColumn is nValueId. When
        /// the row has none yet, a Storage row is made under prefix and its id stored in the row.
        /// encrypted is not recorded here: the Storage row holds only path and extension. A path,
        /// when given, is used for the new row instead of a generated one.
        /// </summary>
        public int GetStorageIdBy(string tableName, string nameIdColumn, int nValueId, string columnToGet, string prefix, bool encrypted = false, string fileExtension = "", string path = null)
        {
            // Table and column names come from the calling classes, never from input.
            string sql = String.Format("SELECT {0} FROM {1} WHERE {2} = ?nValueId", columnToGet, tableName, nameIdColumn);
            var parameters = new Dictionary<string, object> { { "?nValueId", nValueId } };
            int nStorageId = Client.GetValue<int>(sql, parameters);
            if (nStorageId > 0) return nStorageId;

            string strExtension = fileExtension ?? "";
            string strPath = path ?? prefix + "/" + Guid.NewGuid().ToString("N") + (strExtension.Length > 0 ? "." + strExtension : "");
            nStorageId = insert(strPath, strExtension);

            sql = String.Format("UPDATE {0} SET {1} = ?nStorageId WHERE {2} = ?nValueId", tableName, columnToGet, nameIdColumn);
            parameters.Add("?nStorageId", nStorageId);
            Client.Execute(sql, parameters);
            return nStorageId;
        }

        public void Upload(int nStorageId, byte[] bytes)
        {
            UploadRequest request = new UploadRequest
            {
                StorageFolder = StorageFolder.Practice,
                Path = getPathByIdThrowException(nStorageId),
                Bytes = bytes
            };
            Client.StorageClient.Upload(request);
            updateTimestamp(nStorageId);
        }

        /// <summary>
        /// The text is stored as UTF-8.
        /// </summary>
        public void UploadString(int nStorageId, string text)
        {
            Upload(nStorageId, Encoding.UTF8.GetBytes(text ?? ""));
        }

        public void Upload(string strKey, byte[] bytes)
        {
            UploadRequest request = new UploadRequest
            {
                StorageFolder = StorageFolder.Practice,
                Path = strKey,
                Bytes = bytes
            };
            Client.StorageClient.Upload(request);
        }

        public string UploadPartInitiate(int nStorageId)
        {
            UploadPartInitiateRequest request = new UploadPartInitiateRequest
            {
                Path = getPathByIdThrowException(nStorageId)
            };
            return Client.StorageClient.UploadPartInitiate(request).UploadId;
        }

        public string UploadPart(int nStorageId, string strUploadId, int nPartNumber, byte[] bytes, bool bIsLastPart)
        {
            UploadPartRequest request = new UploadPartRequest
            {
                Path = getPathByIdThrowException(nStorageId),
                UploadId = strUploadId,
                PartNumber = nPartNumber,
                PartBytes = bytes,
                IsLastPart = bIsLastPart
            };
            return Client.StorageClient.UploadPart(request).CheckSum;
        }

        public void UploadPartAbort(int nStorageId, string strUploadId)
        {
            UploadPartAbortRequest request = new UploadPartAbortRequest
            {
                Path = getPathByIdThrowException(nStorageId),
                UploadId = strUploadId
            };
            Client.StorageClient.UploadPartAbort(request);
        }

        public void UploadPartComplete(int nStorageId, string strUploadId, string[] strCheckSums)
        {
            UploadPartCompleteRequest request = new UploadPartCompleteRequest
            {
                Path = getPathByIdThrowException(nStorageId),
                UploadId = strUploadId,
                CheckSums = strCheckSums
            };
            Client.StorageClient.UploadPartComplete(request);
            updateTimestamp(nStorageId);
        }

        public byte[] Download(int nStorageId)
        {
            return Download(getPathByIdThrowException(nStorageId));
        }

        public byte[] Download(string strKey)
        {
            DownloadRequest request = new DownloadRequest
            {
                StorageFolder = StorageFolder.Practice,
                Path = strKey
            };
            return Client.StorageClient.Download(request).Bytes;
        }

        /// <summary>
        /// The stored bytes read as UTF-8; nothing stored gives an empty string.
        /// </summary>
        public string DownloadString(int nStorageId)
        {
            byte[] bytes = Download(nStorageId);
            return bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        }

        public Image DownloadImage(int nStorageId)
        {
            // Image.FromStream needs its stream for the life of the image, so it is not disposed here.
            return Image.FromStream(new MemoryStream(Download(nStorageId)));
        }

        public byte[] DownloadThumbnail(int nStorageId, int nWidth, int nHeight)
        {
            DownloadImageThumbnailRequest request = new DownloadImageThumbnailRequest
            {
                Path = getPathByIdThrowException(nStorageId),
                Width = nWidth,
                Height = nHeight
            };
            return Client.StorageClient.DownloadImageThumbnail(request).Bytes;
        }

        /// <summary>
        /// Makes the thumbnail of the image at the path and returns the thumbnail's path.
        /// </summary>
        public string CreateThumbnail(string strPath, int nWidth, int nHeight)
        {
            CreateImageThumbnailRequest request = new CreateImageThumbnailRequest
            {
                Path = strPath,
                Width = nWidth,
                Height = nHeight
            };
            return Client.StorageClient.CreateImageThumbnail(request).Path;
        }

        public string GetPresignedThumbnailUrl(int nStorageId, int nWidth, int nHeight, int nExpireMinutes)
        {
            return getPresignedThumbnailUrl(getPathByIdThrowException(nStorageId), nWidth, nHeight, nExpireMinutes);
        }

        public string GetPresignedThumbnailUrl(string strPath, int nWidth, int nHeight)
        {
            return getPresignedThumbnailUrl(strPath, nWidth, nHeight, new GetPresignedUrlRequest().ExpireMinutes);
        }

        private string getPresignedThumbnailUrl(string strPath, int nWidth, int nHeight, int nExpireMinutes)
        {
            GetPresignedUrlRequest request = new GetPresignedUrlRequest
            {
                Path = CreateThumbnail(strPath, nWidth, nHeight),
                ExpireMinutes = nExpireMinutes
            };
            return Client.StorageClient.GetPresignedUrl(request).Url;
        }

        /// <summary>
        /// Both rows must exist with paths; only the target's timestamp is touched.
        /// </summary>
        public void Copy(int nSourceStorageId, int nTargetStorageId)
        {
            CopyRequest request = new CopyRequest
            {
                SourcePath = getPathByIdThrowException(nSourceStorageId),
                TargetPath = getPathByIdThrowException(nTargetStorageId)
            };
            Client.StorageClient.Copy(request);
            updateTimestamp(nTargetStorageId);
        }

        public void RotateImage(int nStorageId, bool bRotateLeft, bool bRotateRight)
        {
            RotateImageRequest request = new RotateImageRequest
            {
                Path = getPathByIdThrowException(nStorageId),
                RotateLeft = bRotateLeft,
                RotateRight = bRotateRight
            };
            Client.StorageClient.Rotate(request);
            updateTimestamp(nStorageId);
        }

        /// <summary>
        /// Removes the file; the row stays. With no stored path there is nothing to remove.
        /// </summary>
        public void Remove(int nStorageId)
        {
            string strPath = getPathById(nStorageId);
            if (!String.IsNullOrEmpty(strPath))
            {
                Client.StorageClient.Remove(new RemoveRequest { Path = strPath });
            }
            updateTimestamp(nStorageId);
        }

        /// <summary>
        /// Removes the file and then the row, which holds the only path to it.
        /// </summary>
        public void Delete(int nStorageId)
        {
            Remove(nStorageId);
            string sql = @"DELETE FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            Client.Execute(sql, new Dictionary<string, object> { { "?nId", nStorageId } });
        }

        public bool Exists(int nStorageId)
        {
            return Exists(getPathByIdThrowException(nStorageId));
        }

        public bool Exists(string strPath)
        {
            return Client.StorageClient.Exists(new ExistsRequest { Path = strPath }).Exists;
        }

        public DataRow GetById(int nStorageId)
        {
            string sql = @"SELECT * FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            return Client.GetDataRow(sql, new Dictionary<string, object> { { "?nId", nStorageId } });
        }

        public string GetExtensionById(int nStorageId)
        {
            string sql = @"SELECT Extension FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            return Client.GetValue<string>(sql, new Dictionary<string, object> { { "?nId", nStorageId } });
        }

        public string GetPathById(int nStorageId)
        {
            return getPathById(nStorageId);
        }

        /// <summary>
        /// The practice folder of the storage client.
        /// </summary>
        public string GetPracticeDirectory()
        {
            return Client.StorageClient.GetPracticePath();
        }

        /// <summary>
        /// The folder the program runs from, where its shipped files (such as style sheets) are.
        /// </summary>
        public string GetBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private int insert(string strPath, string strExtension)
        {
            string sql = @"INSERT INTO {PracticesPrefix}Storage (Path, Extension) VALUES (?strPath, ?strExtension)";
            return Client.Execute(sql, new Dictionary<string, object> { { "?strPath", strPath }, { "?strExtension", strExtension } });
        }

        private void updateTimestamp(int nId)
        {
            string sql = @"UPDATE {PracticesPrefix}Storage SET `Timestamp`=NOW() WHERE Id = ?nId";
            Client.Execute(sql, new Dictionary<string, object> { { "?nId", nId } });
        }

        private string getPathById(int nId)
        {
            string sql = @"SELECT Path FROM {PracticesPrefix}Storage WHERE Id = ?nId";
            return Client.GetValue<string>(sql, new Dictionary<string, object> { { "?nId", nId } });
        }

        /// <summary>
        /// Throws on ids of 0 or less and on a row without a path.
        /// </summary>
        private string getPathByIdThrowException(int nId)
        {
            if (nId <= 0) throw new ArgumentException("StorageId should be greater than 0");
            string strPath = getPathById(nId);
            if (String.IsNullOrEmpty(strPath)) throw new Exception("Path cant be empty or null");
            return strPath;
        }
    }
}
