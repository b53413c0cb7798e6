/*
 * Fetches a clinical injectable's image from storage. When the row is flagged, the image is scaled
 * up once toward its ResizeMaxWidth and the result is saved back. The one-argument GetImage reads
 * Resize, ResizeMaxWidth and StorageId from the row that GetById returns and passes them to the
 * four-argument overload. Null comes back for a non-positive id, a missing row or an empty
 * download.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace JaltaLio.DataAccess.Cache
{
    public static class ClinicalInjectables
    {

        public static Image GetImage(this IClinicalInjectables obj, int nCInjectableID)
        {
            if (nCInjectableID > 0)
            {
                DataRow row = obj.GetById(nCInjectableID);
                if (row != null)
                {
                    bool bResize = Convert.ToBoolean(row["Resize"]);
                    int nResizeMaxWidth = Convert.ToInt32(row["ResizeMaxWidth"]);
                    int nStorageId = Convert.ToInt32(row["StorageId"]);
                    return obj.GetImage(nCInjectableID, bResize, nResizeMaxWidth, nStorageId);
                }
            }
            return null;
        }

        public static Image GetImage(this IClinicalInjectables obj, int nCInjectableID, bool bResize, int nResizeMaxWidth, int nStorageId)
        {
            if (nCInjectableID > 0)
            {
                using (Image imageResult = Storage.DownloadImage(obj.Client.Storage, nStorageId))
                {
                    if (imageResult != null)
                    {
                        // Only images narrower than the maximum are enlarged; wider ones are
                        // returned unchanged.
                        if (bResize && nResizeMaxWidth > 0 && imageResult.Width < nResizeMaxWidth)
                        {
                            // The percentage is worked out in integer arithmetic: width 300 and
                            // max 500 give 20000 / 300 = 66, so the new size is 498 wide and, from
                            // height 200, 332 high.
                            double dPercent = ((nResizeMaxWidth - imageResult.Width) * 100) / imageResult.Width;
                            double nNewWidth = imageResult.Width + (imageResult.Width * (dPercent / 100));
                            double nNewHeight = imageResult.Height + (imageResult.Height * (dPercent / 100));

                            using (Bitmap imageResizedTemp = new Bitmap(imageResult, (int)nNewWidth, (int)nNewHeight))
                            {
                                using (MemoryStream msTemp = new MemoryStream())
                                {
                                    imageResizedTemp.Save(msTemp, ImageFormat.Png);
                                    Byte[] pdfData = msTemp.ToArray();
                                    // The PNG is written back under the same StorageId before
                                    // UpdateNotResize is called for this id.
                                    Storage.UploadBytes(obj.Client.Storage, nStorageId, pdfData);

                                    obj.UpdateNotResize(nCInjectableID);

                                    // A copy is returned because the downloaded and resized images
                                    // are disposed when their using blocks end.
                                    return new Bitmap(imageResizedTemp);
                                }
                            }
                        }
                        else
                        {
                            return new Bitmap(imageResult);
                        }
                    }
                }
            }
            return null;
        }

    }
}
