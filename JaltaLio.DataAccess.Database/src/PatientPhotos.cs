/*
 * Keeps one PatientPhotos row per patient and pairs it with a jpg object in Client.Storage, whose
 * id is looked up from that row. Methods that touch storage first confirm the row exists through
 * getPatientIdByPatientId, so a patient without a row has storage id 0 and no storage calls are
 * made. The Photo column is read and cleared directly by SQL, separately from the storage object.
 * Thumbnail URLs are fetched in parallel, one task per storage id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace JaltaLio.DataAccess.Database
{
    public class PatientPhotos : DataAccessObject, IPatientPhotos
    {
      /// <summary>
      /// Yields false both when no storage id is found and when Client.Storage.Exists reports the
      /// object missing.
      /// </summary>
      public  bool ExistsByPatientId(int nPatientId)
        {
            bool bResult = false;
            int nStorageId = GetStorageIdByPatientId(nPatientId);
            if (nStorageId > 0)
            {
                bResult = Client.Storage.Exists(nStorageId);
            }
            return bResult;
        }
        public int GetStorageIdByPatientId(int nPatientId)
        {
            int nStorageId = 0;
            // A non-positive result means no PatientPhotos row, so the storage lookup is skipped
            // and 0 is returned.
            int patientId = getPatientIdByPatientId(nPatientId);
            if (patientId > 0)
            {
                nStorageId = Client.Storage.GetStorageIdBy("PatientPhotos", "PatientId", nPatientId, "StorageId", "PatientPhotos", false, "jpg");
            }
            return nStorageId;
        }
        public void InsertByPatientId(int nPatientId)
        {
            // Insert only when no row exists yet, so calling this twice for the same patient
            // leaves one row.
            int patientId = getPatientIdByPatientId(nPatientId);
            if (patientId <= 0) {
                insertByPatientId(nPatientId);
            }
        }
        public void DeleteByPatientId(int nPatientId)
        {
            // The storage id must be read before deleteByPatientId, because the lookup depends on
            // the row still existing. The row is deleted even when no storage object is found.
            int nStorageId = GetStorageIdByPatientId(nPatientId);
            if (nStorageId > 0)
            {
                Client.Storage.Remove(nStorageId);
            }
            deleteByPatientId(nPatientId);
        }

        public DataSet GetAllIdsWithPhoto()
        {
            string sSql = "SELECT PatientId FROM PatientPhotos WHERE !ISNULL(Photo)";
            return Client.GetDataSet(sSql, null, 1000);
        }

        public byte[] GetPhotoByPatientId(int nPatientId)
        {
            // Reads the Photo column directly rather than going through Client.Storage.
            string sSql = "SELECT Photo FROM PatientPhotos WHERE PatientId = ?patientid";
            Dictionary<string, object> dctParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<byte[]>(sSql, dctParams);
        }

        public void DeletePhotoByPatientId(int nPatientId)
        {
            // Clears only the Photo column; the row and any storage object stay, unlike
            // DeleteByPatientId.
            string sSql = "UPDATE PatientPhotos SET Photo = NULL WHERE PatientId = ?patientid";
            Dictionary<string, object> dctParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            Client.Execute(sSql, dctParams);
        }

        public Dictionary<int, string> GetPresignedThumbnailUrlsByStorageIds(List<int> lstStorageIds, int nWidth, int nHeight, int nExpireMinutes)
        {
            // An empty list gives null, not an empty dictionary.
            if (lstStorageIds.Count <= 0)
            {
                return null;
            }
            var arrTasks = new Task[lstStorageIds.Count];
            for (int i = 0; i < lstStorageIds.Count; i++)
            {
                // Copied into a per-iteration local so each lambda captures its own id rather than
                // the shared loop counter.
                var nStorageId = lstStorageIds[i];
                arrTasks[i] = Task.Factory.StartNew(() => Client.Storage.GetPresignedThumbnailUrl(nStorageId, nWidth, nHeight, nExpireMinutes));
            }
            // If any task throws, WaitAll rethrows and no dictionary is returned.
            Task.WaitAll(arrTasks.ToArray());
            var dct = new Dictionary<int, string>();
            for (int i = 0; i < arrTasks.Length; i++)
            {
                var nStorageId = lstStorageIds[i];
                // The cast holds because StartNew on a lambda returning string creates a
                // Task<string>; results line up with lstStorageIds by index. A storage id listed
                // twice makes Add throw.
                var task = (Task<string>)arrTasks[i];
                string sUrl = task.Result;
                dct.Add(nStorageId, sUrl);
            }
            return dct;
        }

        #region Private Methods
        private int getPatientIdByPatientId(int nPatientId)
        {
            string sSql = "SELECT PatientId FROM PatientPhotos WHERE PatientId = ?patientid";
            Dictionary<string, object> dctParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.GetValue<int>(sSql, dctParams);
        }
        private int insertByPatientId(int nPatientId)
        {
            string sSql = "INSERT INTO PatientPhotos (PatientId) VALUES (?patientid)";
            Dictionary<string, object> dctParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            return Client.Execute(sSql, dctParams);
        }
        

        private void deleteByPatientId(int nPatientId)
        {
            string sSql = "DELETE FROM PatientPhotos WHERE PatientId = ?patientid";
            Dictionary<string, object> dctParams = new Dictionary<string, object> { { "?patientid", nPatientId } };
            Client.Execute(sSql, dctParams);
        }
        #endregion
    }

   
}
