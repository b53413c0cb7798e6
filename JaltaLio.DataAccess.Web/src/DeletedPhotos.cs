/*
 * Looks up a storage id for a deleted-photo id and posts a file extension, each call returning the
 * server's Int32 reply.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class DeletedPhotos: DataAccessObject, IDeletedPhotos
    {
        public Int32 GetStorageIdById(Int32 nId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nId", nId }};
            return this.Client.Execute<Int32>("DeletedPhotos/GetStorageIdById", "GET", parameters);
        }

        public Int32 Insert(String strExtension)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "strExtension", strExtension }};
            // Only the extension is sent; the returned Int32 is whatever the Insert route replies.
            return this.Client.Execute<Int32>("DeletedPhotos/Insert", "POST", parameters);
        }
    }
}
