using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Records of the storage upgrade in its custom upload database (UpgradeStorageExtensions.CustomUploadDatabase):
    /// the content hash of each uploaded path, the Storage rows, the record each storage id belongs to, and
    /// the page rows of clinical documents. With no custom database named, nothing is recorded.
    /// Tables: StorageHashes (Path key, Hash), Storage (Id key, Path, Extension),
    /// StorageIds (StorageId key, StorageType, RecordId), StoragePages (ClinicalDocumentId and Page key,
    /// Extension, PageDate, StorageId).
    /// </summary>
    public partial class Storage
    {
        /// <summary>
        /// SHA-256 of the bytes as lower-case hex.
        /// </summary>
        public string GetHash(byte[] bytes)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            }
        }

        public string GetHashByPath(string database, string path)
        {
            if (String.IsNullOrEmpty(database)) return null;
            string sql = String.Format("SELECT Hash FROM `{0}`.StorageHashes WHERE Path = ?Path", database);
            return Client.GetValue<string>(sql, new Dictionary<string, object> { { "?Path", path } });
        }

        public void UpdateHashByPath(string database, string path, string hash)
        {
            executeIn(database, "INSERT INTO `{0}`.StorageHashes (Path, Hash) VALUES (?Path, ?Hash) ON DUPLICATE KEY UPDATE Hash = ?Hash",
                new Dictionary<string, object> { { "?Path", path }, { "?Hash", hash } });
        }

        public void UpdateStorage(string database, int nStorageId, string path, string ext)
        {
            executeIn(database, "INSERT INTO `{0}`.Storage (Id, Path, Extension) VALUES (?Id, ?Path, ?Extension) ON DUPLICATE KEY UPDATE Path = ?Path, Extension = ?Extension",
                new Dictionary<string, object> { { "?Id", nStorageId }, { "?Path", path }, { "?Extension", ext } });
        }

        public void UpdateStorageIds(string database, int nStorageId, StorageType storageType, int nRecordId)
        {
            executeIn(database, "INSERT INTO `{0}`.StorageIds (StorageId, StorageType, RecordId) VALUES (?StorageId, ?StorageType, ?RecordId) ON DUPLICATE KEY UPDATE StorageType = ?StorageType, RecordId = ?RecordId",
                new Dictionary<string, object> { { "?StorageId", nStorageId }, { "?StorageType", (int)storageType }, { "?RecordId", nRecordId } });
        }

        public void UpdateStoragePageIds(string database, int nClinicalDocumentId, string ext, int nPage, DateTime date, int nPageStorageId)
        {
            executeIn(database, "INSERT INTO `{0}`.StoragePages (ClinicalDocumentId, Page, Extension, PageDate, StorageId) VALUES (?ClinicalDocumentId, ?Page, ?Extension, ?PageDate, ?StorageId) ON DUPLICATE KEY UPDATE Extension = ?Extension, PageDate = ?PageDate, StorageId = ?StorageId",
                new Dictionary<string, object> { { "?ClinicalDocumentId", nClinicalDocumentId }, { "?Page", nPage }, { "?Extension", ext }, { "?PageDate", date }, { "?StorageId", nPageStorageId } });
        }

        private void executeIn(string database, string sql, Dictionary<string, object> parameters)
        {
            if (String.IsNullOrEmpty(database)) return;
            Client.Execute(String.Format(sql, database), parameters);
        }
    }
}
