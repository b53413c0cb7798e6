/*
 * Extension methods over IImages that read cached image rows, join them to image categories for
 * the list view, and fetch image content from Storage through each row's StorageId. GetImage is
 * the central method. It looks the row up with GetById and downloads the picture. When the row
 * asks for resizing and the picture is narrower than ResizeMaxWidth, it enlarges the picture,
 * writes the PNG back to the same storage id and calls UpdateNotResize. The two default-image
 * methods pick an image id from the GlobalSettings row by patient sex and pass it to GetImage.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Images
    {
        /// <summary>
        /// This is an inner join on ImageCategoryId, so an image whose category id has no cached
        /// category row is left out. Disabled images stay in the list.
        /// </summary>
        public static DataSet GetForListView(this IImages obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.ImageCategories), row => Convert.ToInt32(row["ImageCategoryId"]), rowCategory => Convert.ToInt32(rowCategory["ImageCategoryId"]), (row, rowCategory) => new { row = row, rowCategory = rowCategory })
                .OrderBy(a => a.row["ImageName"])
                .Select(a => new
                {
                    ImageId = Convert.ToInt32(a.row["ImageId"]),
                    ImageName = Convert.ToString(a.row["ImageName"]),
                    DefaultMarkupTool = getMarkupToolString(Convert.ToInt32(a.row["DefaultMarkupTool"])),
                    Name = Convert.ToString(a.rowCategory["Name"]),
                    Disabled = Convert.ToBoolean(a.row["Disabled"])
                }).ToDataSet();
        }

        /// <summary>
        /// Returns enabled images only, sorted by ImageName.
        /// </summary>
        public static DataSet GetForComboBox(this IImages obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["ImageName"])
                .Select(row => new
                {
                    ImageId = Convert.ToInt32(row["ImageId"]),
                    ImageName = Convert.ToString(row["ImageName"])
                }).ToDataSet();
        }
        /// <summary>
        /// Returns the enabled images of one category, with StorageId included so callers can fetch
        /// the content.
        /// </summary>
        public static DataSet GetByImageCategoryId(this IImages obj, int nImageCategoryId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]) && Convert.ToInt32(row["ImageCategoryId"]) == nImageCategoryId).OrderBy(row => row["ImageName"])
                .Select(row => new
                {
                    ImageId = Convert.ToInt32(row["ImageId"]),
                    ImageName = Convert.ToString(row["ImageName"]),
                    StorageId = Convert.ToInt32(row["StorageId"])
                }).ToDataSet();
        }

        public static DataRow GetById(this IImages obj, int id)
        {
            var dtResult = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtResult != null && dtResult.Rows.Count > 0)
                return dtResult.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// Unknown tool numbers give an empty string instead of failing.
        /// </summary>
        private static string getMarkupToolString(int nMarkupTool)
        {
            switch (nMarkupTool)
            {
                case 0:
                    return "Pen";
                case 1:
                    return "Highlighter";
                case 2:
                    return "Numbers";
                case 3:
                    return "X Marks";
                case 4:
                    return "Text";
            }

            return "";
        }

        /// <summary>
        /// Returns null when nImageId is 0 or negative, when the id is not cached, or when the
        /// download gives null.
        /// </summary>
        public static Image GetImage(this IImages obj, int nImageId)
        {
            if (nImageId > 0)
            {
                DataRow dataRowImage = GetById(obj, nImageId);

                if (dataRowImage != null)
                {
                    int nStorageId = Convert.ToInt32(dataRowImage["StorageId"]);
                    bool bResize = Convert.ToBoolean(dataRowImage["Resize"]);
                    int nResizeMaxWidth = Convert.ToInt32(dataRowImage["ResizeMaxWidth"]);

                    using (Image orginalImage = Storage.DownloadImage(obj.Client.Storage, nStorageId))
                    {
                        if (orginalImage != null)
                        {
                            // Only narrower images are enlarged. An image already at or above
                            // ResizeMaxWidth is returned unchanged, and UpdateNotResize is not
                            // called for it.
                            if (bResize && nResizeMaxWidth > 0 && orginalImage.Width < nResizeMaxWidth)
                            {
                                // The percentage is computed in integer arithmetic before it
                                // becomes a double. For width 300 and max 500, (200 * 100) / 300
                                // gives 66. The width then becomes 300 + 198 = 498, and a height
                                // of 150 becomes 249, keeping the aspect ratio.
                                double dPercent = ((nResizeMaxWidth - orginalImage.Width) * 100) / orginalImage.Width;

                                double dWidth = orginalImage.Width + (orginalImage.Width * (dPercent / 100));
                                double dHeight = orginalImage.Height + (orginalImage.Height * (dPercent / 100));
                                
                                using (Bitmap bmResize = new Bitmap(orginalImage, (int)dWidth, (int)dHeight))
                                {
                                    using (var ms = new MemoryStream()) {
                                        bmResize.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                                        byte[] bArray = ms.ToArray();

                                        // The resized PNG replaces the stored content under the
                                        // same storage id before UpdateNotResize is called for
                                        // this image.
                                        Storage.UploadBytes(obj.Client.Storage, nStorageId, bArray);

                                        obj.UpdateNotResize(nImageId);

                                        // A new Bitmap copy is returned because bmResize and the
                                        // original are disposed when their using blocks end.
                                        return new Bitmap(bmResize);
                                    }
                                }
                            }
                            else
                            {
                                // A copy is returned here too, since orginalImage is disposed on
                                // leaving the using block.
                                return new Bitmap(orginalImage);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the male or female default id from GlobalSettings. The sex code is compared after
        /// ToUpper, so "m" and "M" both match, and strPatientSex must not be null. Any other code,
        /// or an id of 0, gives null.
        /// </summary>
        public static Image GetDefaultInjectableImageByPatientSex(this IImages obj, string strPatientSex)
        {
            DataRow drGlobalSettings = JaltaLio.DataAccess.Cache.GlobalSettings.GetById(obj.Client.GlobalSettings);

            int nDefaultMaleInjectableImageId = Convert.ToInt32(drGlobalSettings["DefaultMaleInjectableImageId"]);
            int nDefaultFemaleInjectableImageId = Convert.ToInt32(drGlobalSettings["DefaultFemaleInjectableImageId"]);

            if ((strPatientSex.ToUpper() == "M") && (nDefaultMaleInjectableImageId > 0))
            {
                return GetImage(obj, nDefaultMaleInjectableImageId);
            }
            else if ((strPatientSex.ToUpper() == "F") && (nDefaultFemaleInjectableImageId > 0))
            {
                return GetImage(obj, nDefaultFemaleInjectableImageId);
            }
            
            return null;
        }

        /// <summary>
        /// Same selection as the injectable method, using the laser-treatment default ids instead.
        /// </summary>
        public static Image GetDefaultLaserTreatmentImageByPatientSex(this IImages obj, string strPatientSex)
        {
            DataRow drGlobalSettings = JaltaLio.DataAccess.Cache.GlobalSettings.GetById(obj.Client.GlobalSettings);

            int nDefaultMaleLaserTreatmentImageId = Convert.ToInt32(drGlobalSettings["DefaultMaleLaserTreatmentImageId"]);
            int nDefaultFemaleLaserTreatmentImageId = Convert.ToInt32(drGlobalSettings["DefaultFemaleLaserTreatmentImageId"]);

            if ((strPatientSex.ToUpper() == "M") && (nDefaultMaleLaserTreatmentImageId > 0))
            {
                return GetImage(obj, nDefaultMaleLaserTreatmentImageId);
            }
            else if ((strPatientSex.ToUpper() == "F") && (nDefaultFemaleLaserTreatmentImageId > 0))
            {
                return GetImage(obj, nDefaultFemaleLaserTreatmentImageId);
            }

            return null;
        }
    }
}
