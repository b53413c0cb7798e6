/*
 * Declares byte storage addressed either by an int storage id or by a string key, with whole
 * uploads and downloads, thumbnails, copy, rotation, removal, existence checks and metadata reads.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface IStorage : IDataAccessObject
    {
        void Upload(int nStorageId, byte[] bytes);
        /// <summary>
        /// For multipart upload, UploadPartInitiate returns an upload id string and UploadPart
        /// sends numbered parts under it. The upload is then finished by UploadPartComplete with an
        /// array of checksum strings, or dropped by UploadPartAbort.
        /// </summary>
        string UploadPartInitiate(int nStorageId);
        string UploadPart(int nStorageId, string strUploadId, int nPartNumber, byte[] bytes, bool bIsLastPart);
        void UploadPartAbort(int nStorageId, string strUploadId);
        void UploadPartComplete(int nStorageId, string strUploadId, string[] strCheckSums);
        byte[] Download(int nStorageId);
        byte[] DownloadThumbnail(int nStorageId, int nWidth, int nHeight);
        void Copy(int nSourceStorageId, int nTargetStorageId);
        void RotateImage(int nStorageId, bool bRotateLeft, bool bRotateRight);
        void Remove(int nStorageId);
        bool Exists(int nStorageId);
        DataRow GetById(int nStorageId);
        string GetExtensionById(int nStorageId);
        string GetPathById(int nStorageId);
        void Upload(string strKey, byte[] bytes);
        byte[] Download(string strKey);
    }
}
