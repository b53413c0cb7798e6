/*
 * Declares storage that uploads by string key and handles downloads, copies, removals, existence
 * checks, metadata and presigned URLs by int storage id. Multipart uploads go through
 * UploadPartInitiate, which returns a string that UploadPart, UploadPartAbort and
 * UploadPartComplete take as strUploadId together with the same key.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IDeploymentStorage : IDataAccessObject
    {
        void Upload(string strKey, byte[] bytes);
        string UploadPartInitiate(string strKey);
        /// <summary>
        /// bIsLastPart marks the final part, and each part call returns a string.
        /// UploadPartComplete takes an array of checksum strings.
        /// </summary>
        string UploadPart(string strKey, string strUploadId, int nPartNumber, byte[] bytes, bool bIsLastPart);
        void UploadPartAbort(string strKey, string strUploadId);
        void UploadPartComplete(string strKey, string strUploadId, string[] strCheckSums);
        byte[] Download(int nStorageId);
        void Copy(int nSourceStorageId, int nTargetStorageId);
        void Remove(int nStorageId);
        bool Exists(int nStorageId);
        DataRow GetById(int nStorageId);
        string GetExtensionById(int nStorageId);
        string GetPathById(int nStorageId);
        string GetPresignedUrl(int nStorageId);
    }
}
