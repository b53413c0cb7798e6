/*
 * Manages a provider's ProviderPhotos row and its stored image. A lookup by ProviderId gates both
 * reading the storage id and inserting, so InsertByProviderId adds a row only when the lookup
 * finds none. DeleteByProviderId removes the stored file before the row.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ProviderPhotos : DataAccessObject, IProviderPhotos, IDataAccessObject
    {
        public int GetStorageIdByProviderId(int nProviderId)
        {
            int nStorageId = 0;

            // Only a lookup result above zero counts as present; otherwise 0 is returned without
            // calling storage.
            if (this.getProviderIdByProviderId(nProviderId) > 0)
            {
                nStorageId = this.Client.Storage.GetStorageIdBy("ProviderPhotos", "ProviderId", nProviderId, "StorageId", "ProviderPhotos", false, "jpg");
            }

            return nStorageId;
        }

        public void InsertByProviderId(int nProviderId)
        {
            if (this.getProviderIdByProviderId(nProviderId) <= 0)
            {
                this.insertByProviderId(nProviderId);
            }
        }

        public void DeleteByProviderId(int nProviderId)
        {
            // Resolved before the delete, because the storage id is read through the
            // ProviderPhotos row that the final step removes.
            int nStorageId = GetStorageIdByProviderId(nProviderId);
            if (nStorageId > 0)
            {
                Client.Storage.Remove(nStorageId);
            }
            
            // The row is deleted even when no stored file was found.
            this.deleteByProviderId(nProviderId);
        }

        private int getProviderIdByProviderId(int nProviderId)
        {
            string sCommand = "SELECT ProviderId FROM ProviderPhotos WHERE ProviderId = ?providerid";
            var oParameters = new Dictionary<string, object>() { { "?providerid", nProviderId } };
            return this.Client.GetValue<int>(sCommand, oParameters);
        }

        private int insertByProviderId(int nProviderId)
        {
            string sCommand = "INSERT INTO ProviderPhotos (ProviderId) VALUES (?providerid)";
            var oParameters = new Dictionary<string, object>() { { "?providerid", nProviderId } };
            return this.Client.Execute(sCommand, oParameters);
        }

        private void deleteByProviderId(int nProviderId)
        {
            string sCommand = "DELETE FROM ProviderPhotos WHERE ProviderId = ?providerid";
            var oParameters = new Dictionary<string, object>() { { "?providerid", nProviderId } };
            this.Client.Execute(sCommand, oParameters);
        }
    }
}
