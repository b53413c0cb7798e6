/*
 * Manages the Images table and the binary data tied to each image row. Rows are written with
 * parameterized SQL, and image bytes live either in the ImageData column or in Client.Storage
 * under a storage id looked up per ImageId. InsertFromList ties these together for a batch: it
 * switches Client to a practice, resolves or creates each category, inserts the image row, and
 * then uploads the bytes to storage. Every method that writes the table then calls
 * DataSetCaching.Update and CacheClient.ClearCache with the table name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class Images : DataAccessObject, IImages
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(Images));
        }

        /// <summary>
        /// Asks Client.Storage for the StorageId linked to this ImageId row. InsertFromList uploads
        /// bytes only when the result is greater than zero.
        /// </summary>
        public int GetStorageIdById(int nImageId)
        {
            return Client.Storage.GetStorageIdBy(nameof(Images), "ImageId", nImageId, "StorageId", nameof(Images), false, "png", null);
        }

        public int Insert (string strImageName, int nDefaultMarkupTool, int nImageCategoryId, bool bDisabled)
        {
            string query = @"INSERT INTO Images (ImageName, DefaultMarkupTool, ImageCategoryId, Disabled) VALUES (?imagename, ?defaultmarkuptool, ?imagecategoryid, ?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?imagename", strImageName },
                { "?defaultmarkuptool", nDefaultMarkupTool },
                { "?imagecategoryid", nImageCategoryId },
                { "?disabled", bDisabled }
            };

            int value = Client.Execute(query, parameters);
            // The cache calls run only after Execute returns, so a failed insert leaves them
            // untouched.
            Client.DataSetCaching.Update(nameof(Images));
            Client.CacheClient?.ClearCache(nameof(Images));
            return value;
        }

        public void Update(int nImageId, string strImageName, int nDefaultMarkupTool, int nImageCategoryId, bool bDisabled)
        {
            // Resize and ResizeMaxWidth are not in this statement, so Update leaves them
            // unchanged; UpdateNotResize is the only method here that writes them.
            string query = @"UPDATE Images SET ImageName=?imagename, DefaultMarkupTool=?defaultmarkuptool, ImageCategoryId=?imagecategoryid, Disabled = ?disabled WHERE ImageId=?imageid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?imagename", strImageName },
                { "?defaultmarkuptool", nDefaultMarkupTool },
                { "?imagecategoryid", nImageCategoryId },
                { "?disabled", bDisabled },
                { "?imageid", nImageId },
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(Images));
            Client.CacheClient?.ClearCache(nameof(Images));
        }

        /// <summary>
        /// Turns resizing off for one image by setting Resize to false and ResizeMaxWidth to 0
        /// together.
        /// </summary>
        public void UpdateNotResize(int nImageId)
        {
            string query = "UPDATE Images SET Resize = ?Resize, ResizeMaxWidth = ?ResizeMaxWidth WHERE ImageId = ?ImageId";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?Resize", false },
                { "?ResizeMaxWidth", 0 },
                { "?ImageId", nImageId }
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(Images));
            Client.CacheClient?.ClearCache(nameof(Images));
        }

        public DataSet GetAllIdsWithImageData()
        {
            // Only ImageId is selected, so the blobs are not read here; callers fetch them one at
            // a time with GetImageDataById.
            string query = @"SELECT ImageId FROM Images WHERE !ISNULL(ImageData)";
            return Client.GetDataSet(query);
        }

        public byte[] GetImageDataById(int nImageId)
        {
            string query = @"SELECT ImageData FROM Images WHERE ImageId = ?imageid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?imageid", nImageId }
            };

            // Reads the ImageData blob of a single row as a byte array.
            return Client.GetValue<byte[]>(query, parameters);
        }

        /// <summary>
        /// Sets ImageData to NULL but keeps the row, so the image drops out of
        /// GetAllIdsWithImageData while its other columns and its storage id remain.
        /// </summary>
        public void DeleteImageDataById (int nImageId)
        {
            string query = @"UPDATE Images SET ImageData = NULL WHERE ImageId = ?ImageId";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?ImageId", nImageId }
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(Images));
            Client.CacheClient?.ClearCache(nameof(Images));
        }

        /// <summary>
        /// The three lists are matched by index: the item at position i in listImagesNames,
        /// listCategories and listImages describes one image. listCategories and listImages must
        /// hold at least as many items as listImagesNames, or the indexing throws partway through
        /// the batch, and the rows already inserted stay in the table.
        /// </summary>
        public void InsertFromList(string strPractice, List<string> listImagesNames, List<string> listCategories, List<byte[]> listImages)
        {
            // Switching practice comes first, so every lookup, insert and upload in the loop runs
            // after the change.
            Client.ChangeTo(strPractice);

            for (int i = 0; i < listImagesNames.Count(); i++)
            {
                byte[] byteImage = listImages[i];
                string strImagName = listImagesNames[i];
                string strNameCategory = listCategories[i];

                int nCategoryId = 0;
                // A category that already exists is reused by name. Otherwise it is inserted as
                // enabled, and the value Insert returns is used as its id.
                DataRow dataRow = Client.ImageCategories.GetByName(strNameCategory);
                if (dataRow != null)
                {
                    nCategoryId = System.Convert.ToInt32(dataRow["imagecategoryid"]);
                }
                else
                {
                    nCategoryId = Client.ImageCategories.Insert(strNameCategory, false);
                }

                // The new row is stored with DefaultMarkupTool 0 and is not disabled. The value
                // Insert returns is treated as the ImageId when looking up storage.
                int nImageId = Insert(strImagName, 0, nCategoryId, false);
                int nStorageId = GetStorageIdById(nImageId);

                // When no storage id greater than zero comes back, the row stays inserted but its
                // bytes are not uploaded, and no error is raised.
                if (nStorageId > 0)
                {
                    Client.Storage.Upload(nStorageId, byteImage);
                }
            }
        }
    }
}
