/*
 * Manages the SmsReceivedImages rows that tie stored image ids to received message ids, with the
 * image bytes kept in storage referenced by ContentStorageId. DeletedUserId acts as a visibility
 * flag: rows with a non-zero value are hidden from GetForListView until ClearDeletedUserId resets
 * them. Helpers for the Content column allow the bytes still held there to be found, read and
 * cleared.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class SmsReceivedImages : DataAccessObject, ISmsReceivedImages
    {
        public DataSet GetForListView(int nSmsReceivedId)
        {
            string strSQL = @"SELECT SmsReceivedImages.SmsReceivedImageId, SmsReceivedImages.ContentStorageId, SmsMessages.Date
                            FROM SmsMessages
                            INNER JOIN SmsReceivedImages ON(SmsReceivedImages.SmsReceivedId = SmsMessages.Id)
                            WHERE SmsReceivedImages.SmsReceivedId = ?SmsReceivedId AND SmsReceivedImages.DeletedUserId = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedId", nSmsReceivedId } };

            return Client.GetDataSet(strSQL, parameters);
        }

        public int GetContentStorageIdById(int nId)
        {
            // Resolves the storage slot for one image row through Client.Storage, passing the
            // table, key column, storage column, folder and the "jpg" extension.
            return Client.Storage.GetStorageIdBy("SmsReceivedImages", "SmsReceivedImageId", nId, "ContentStorageId", "SmsReceivedImages/Content", true, "jpg");
        }

        public DataRow GetById(int nId)
        {
            string strSQL = "SELECT * FROM SmsReceivedImages WHERE SmsReceivedImageId=?nId";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nId", nId } };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Upserts by image id. An existing row only gets its SmsReceivedId changed and keeps its
        /// DeletedUserId. A new row gets the logged user id as DeletedUserId when bInsertAsDeleted
        /// is true, otherwise 0. Returns the value of Client.Execute.
        /// </summary>
        public int Insert(int nId, int nSmsReceivedId,bool bInsertAsDeleted=false)
        {
            DataRow dr = GetById(nId);

            string strSQL = "";
            if (dr != null)
            {
                strSQL = "UPDATE SmsReceivedImages SET SmsReceivedId=?SmsReceivedId WHERE SmsReceivedImageId=?SmsReceivedImageId";
            }
            else
            {
                strSQL = "INSERT INTO SmsReceivedImages (SmsReceivedImageId, SmsReceivedId, DeletedUserId) VALUES (?SmsReceivedImageId, ?SmsReceivedId, ?deleteduserid)";
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?SmsReceivedImageId", nId},
                { "?SmsReceivedId", nSmsReceivedId },
                {"?deleteduserid", bInsertAsDeleted?Client.LoggedUserId:0 }
            };

            return Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// The argument is a message id, not an image id: every image row of that message is
        /// removed.
        /// </summary>
        public void Delete(int nId)
        {
            string strSQL = "DELETE FROM SmsReceivedImages WHERE SmsReceivedId=?SmsReceivedId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedId", nId } };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Lists images whose bytes are still in the Content column, for use with GetContentById
        /// and DeleteContentById.
        /// </summary>
        public DataSet GetAllIdsWithContent()
        {
            string strSQL = "SELECT SmsReceivedImageId FROM SmsReceivedImages WHERE !ISNULL(Content)";

            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Has no DeletedUserId filter, so it also returns images still hidden during upload.
        /// </summary>
        public List<int> GetAllImageIds(int nSmsReceivedId)
        {
            string strSQL = "SELECT SmsReceivedImageId FROM SmsReceivedImages WHERE SmsReceivedId=?SmsReceivedId";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedId", nSmsReceivedId } };

            return Client.GetList<int>(strSQL, parameters);
        }


        public byte[] GetContentById(int nId)
        {
            string strSQL = "SELECT Content FROM SmsReceivedImages WHERE SmsReceivedImageId = ?SmsReceivedImageId";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedImageId", nId } };

            return Client.GetValue<byte[]>(strSQL, parameters);
        }

        public void DeleteContentById(int nId)
        {
            string strSQL = "UPDATE SmsReceivedImages SET Content = NULL WHERE SmsReceivedImageId = ?SmsReceivedImageId";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedImageId", nId } };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Resets DeletedUserId to 0 for every image of the message, not just one, which makes them
        /// all visible again in GetForListView.
        /// </summary>
        public void ClearDeletedUserId(int SmsReceivedId)
        {
            string strSQL = "UPDATE SmsReceivedImages SET deleteduserid = '0' WHERE SmsReceivedId=?SmsReceivedId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SmsReceivedId", SmsReceivedId } };

            Client.Execute(strSQL, parameters);
        }
    }
}
