/*
 * Records deleted photos in the DeletedPhotos table and resolves their ids to storage ids, using
 * each row's stored extension in the lookup.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class DeletedPhotos : DataAccessObject, IDeletedPhotos
    {
        public int GetStorageIdById(int nId)
        {
            string strExtension = GetExtensionById(nId);
            // The extension is read first because the storage lookup takes it as its last
            // argument, along with the table, key column and id.
            return Client.Storage.GetStorageIdBy("DeletedPhotos", "Id", nId, "StorageId", "DeletedPhotos", false, strExtension);
        }

        public int Insert(string strExtension)
        {
            // Both the photo and deletion dates are set to the current time, and the deleter is
            // the logged-in user; Client.Execute's result is returned unchanged.
            string sql = @"INSERT INTO DeletedPhotos (PhotoDate, DeletedDate, DeletedUserId, Extension) VALUES (NOW(), NOW(), ?nDeletedUserId, ?strExtension)";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?nDeletedUserId", Client.LoggedUserId },
                { "?strExtension", strExtension }
            };

            int nStorageId = Client.Execute(sql, pars);
            return nStorageId;
        }

        public string GetExtensionById(int nId)
        {
            string sql = @"SELECT Extension FROM DeletedPhotos WHERE Id = ?Id";
            Dictionary<string, object> pars = new Dictionary<string, object>
            {
                { "?Id", nId }
            };

            string strResult = Client.GetValue<string>(sql, pars);
            return strResult;
        }
    }
}
