/*
 * Loads images from files or byte arrays through GdPicture and returns them as GDI+ bitmaps, or
 * counts their pages. Each operation gets a new GdPictureImaging from
 * GetGdPictureImagingNewInstance, which registers the license key first, and disposes it at the
 * end of a using block. The image methods share one path: load into a GdPicture image id, throw
 * with the library status if the id is 0, choose a page and target size, resize inside GdPicture,
 * draw onto a new white-cleared Bitmap, then release the id. The caller owns and must dispose the
 * returned Bitmap.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using GdPicture12;

    public class ImageUtilities
    {
        /// <summary>
        /// Runs before every GdPictureImaging this class creates, so the key is registered again on
        /// each call.
        /// </summary>
        public static void RegisterGdPictureLicense()
        {
            GdPicture12.LicenseManager clsLicenseManager = new GdPicture12.LicenseManager();
            clsLicenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY");
        }

        /// <summary>
        /// Every method here gets its GdPictureImaging from this method, which registers the
        /// license first; callers must dispose the instance.
        /// </summary>
        public static GdPictureImaging GetGdPictureImagingNewInstance()
        {
            RegisterGdPictureLicense();
            return new GdPictureImaging();
        }

        /// <summary>
        /// Uses HighQualityBicubic as the default interpolation.
        /// </summary>
        public static Image Resize(Image source, int width, int height)
        {
            return Resize(source, width, height, InterpolationMode.HighQualityBicubic);
        }

        /// <summary>
        /// Stretches source to exactly width by height without keeping its aspect ratio. source is
        /// cast to Bitmap, so it must be a Bitmap and not another Image type.
        /// </summary>
        public static Image Resize(Image source, int width, int height, InterpolationMode interpolationMode)
        {
            // Created outside the using block so the result outlives the GdPicture instance that
            // is disposed before the return.
            Bitmap bitmap = new Bitmap(width, height);

            using (GdPictureImaging gdPictureImaging = GetGdPictureImagingNewInstance())
            {
                int imageId = gdPictureImaging.CreateGdPictureImageFromBitmap((Bitmap)source);
                // An id of 0 means the load failed; the exception message carries the GdPicture
                // status text from GetStat.
                if (imageId == 0)
                    throw new Exception(gdPictureImaging.GetStat().ToString());
                gdPictureImaging.Resize(imageId, width, height, interpolationMode);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // Clearing first means any transparent pixels in the drawn image end up over
                    // white.
                    graphics.Clear(Color.White);
                    gdPictureImaging.DrawGdPictureImageOnGraphics(imageId, graphics, 0, 0, width, height, interpolationMode);
                }

                // Frees the GdPicture image once it has been drawn into the Bitmap.
                gdPictureImaging.ReleaseGdPictureImage(imageId);
            }

            return bitmap;
        }

        /// <summary>
        /// Passing 0 for both limits leaves the page at its original size.
        /// </summary>
        public static Image GetImage(string strName, int nPage)
        {
            return GetImage(strName, nPage, 0, 0);
        }

        /// <summary>
        /// Loads the file, picks a page, and shrinks the image to fit inside nMaxWidth by
        /// nMaxHeight while keeping its aspect ratio; it never enlarges.
        /// </summary>
        public static Image GetImage(string strFileName, int nPage, int nMaxWidth, int nMaxHeight)
        {
            Bitmap bitmap = null;

            using (GdPictureImaging gdPictureImaging = GetGdPictureImagingNewInstance())
            {
                int imageId = gdPictureImaging.CreateGdPictureImageFromFile(strFileName);
                if (imageId == 0)
                    throw new Exception(gdPictureImaging.GetStat().ToString());

                // The page is selected only when the document has at least nPage pages; otherwise
                // the page loaded by default is used.
                if (gdPictureImaging.GetPageCount(imageId) >= nPage)
                    gdPictureImaging.SelectPage(imageId, nPage);

                int nHeight = gdPictureImaging.GetHeight(imageId);
                int nWidth = gdPictureImaging.GetWidth(imageId);

                // The size limits apply only when both are positive; otherwise the image keeps its
                // original size.
                if (nMaxWidth > 0 && nMaxHeight > 0)
                {
                    if (nHeight > nMaxHeight || nWidth > nMaxWidth)
                    {
                        // For a 2000x1000 image and a 500x500 box, dHeightPercent is 0.5 and
                        // dWidthPercent is 0.25.
                        double dHeightPercent = nMaxHeight / (double)nHeight;
                        double dWidthPercent = nMaxWidth / (double)nWidth;

                        // The smaller ratio limits the size, so both sides fit. In the 2000x1000
                        // example the height becomes 1000*0.25 = 250 and the width stays 500,
                        // giving 500x250.
                        if (dWidthPercent < dHeightPercent)
                            nMaxHeight = (int)(nHeight * dWidthPercent);
                        else
                            nMaxWidth = (int)(nWidth * dHeightPercent);

                        // Very thin images can truncate to 0, and a Bitmap needs positive sides.
                        // For example, 10000x10 in a 100x100 box gives a height of 10*0.01 = 0.1,
                        // which truncates to 0 and is raised to 1.
                        if (nMaxHeight <= 0) nMaxHeight = 1;
                        if (nMaxWidth <= 0) nMaxWidth = 1;
                    }
                    else
                    {
                        // The image already fits, so it keeps its own size instead of being scaled
                        // up to the box.
                        nMaxHeight = nHeight;
                        nMaxWidth = nWidth;
                    }
                }
                else
                {
                    nMaxHeight = nHeight;
                    nMaxWidth = nWidth;
                }

                // Resize runs even when the size is unchanged.
                gdPictureImaging.Resize(imageId, nMaxWidth, nMaxHeight, InterpolationMode.HighQualityBicubic);

                // Sized to the computed target so the drawing below fills it exactly.
                bitmap = new Bitmap(nMaxWidth, nMaxHeight);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    gdPictureImaging.DrawGdPictureImageOnGraphics(imageId, graphics, 0, 0, nMaxWidth, nMaxHeight,
                        InterpolationMode.HighQualityBicubic);
                }

                gdPictureImaging.ReleaseGdPictureImage(imageId);
            }

            return bitmap;
        }

        /// <summary>
        /// Passing 0 for both limits leaves the page at its original size.
        /// </summary>
        public static Image GetImage(byte[] bytes, int nPage)
        {
            return GetImage(bytes, nPage, 0, 0);
        }

        /// <summary>
        /// Works the same as the file overload, including page selection, fitting and the minimum
        /// size of 1; only the load call differs.
        /// </summary>
        public static Image GetImage(byte[] bytes, int nPage, int nMaxWidth, int nMaxHeight)
        {
            Bitmap bitmap = null;

            using (GdPictureImaging gdPictureImaging = GetGdPictureImagingNewInstance())
            {
                int imageId = gdPictureImaging.CreateGdPictureImageFromByteArray(bytes);
                if (imageId == 0)
                    throw new Exception(gdPictureImaging.GetStat().ToString());

                if (gdPictureImaging.GetPageCount(imageId) >= nPage)
                    gdPictureImaging.SelectPage(imageId, nPage);

                int nHeight = gdPictureImaging.GetHeight(imageId);
                int nWidth = gdPictureImaging.GetWidth(imageId);

                if (nMaxWidth > 0 && nMaxHeight > 0)
                {
                    if (nHeight > nMaxHeight || nWidth > nMaxWidth)
                    {
                        double dHeightPercent = nMaxHeight / (double)nHeight;
                        double dWidthPercent = nMaxWidth / (double)nWidth;

                        if (dWidthPercent < dHeightPercent)
                            nMaxHeight = (int)(nHeight * dWidthPercent);
                        else
                            nMaxWidth = (int)(nWidth * dHeightPercent);

                        if (nMaxHeight <= 0) nMaxHeight = 1;
                        if (nMaxWidth <= 0) nMaxWidth = 1;
                    }
                    else
                    {
                        nMaxHeight = nHeight;
                        nMaxWidth = nWidth;
                    }
                }
                else
                {
                    nMaxHeight = nHeight;
                    nMaxWidth = nWidth;
                }

                gdPictureImaging.Resize(imageId, nMaxWidth, nMaxHeight, InterpolationMode.HighQualityBicubic);

                bitmap = new Bitmap(nMaxWidth, nMaxHeight);

                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    gdPictureImaging.DrawGdPictureImageOnGraphics(imageId, graphics, 0, 0, nMaxWidth, nMaxHeight,
                        InterpolationMode.HighQualityBicubic);
                }

                gdPictureImaging.ReleaseGdPictureImage(imageId);
            }

            return bitmap;
        }

        /// <summary>
        /// Returns at least 1 whenever it returns: both branches turn a count of 0 into 1.
        /// </summary>
        public static int GetNumberOfPages(string strFileName)
        {
            int nNumberOfPages = 0;

            using (GdPictureImaging gdPictureImaging = GetGdPictureImagingNewInstance())
            {
                int nImageId = gdPictureImaging.CreateGdPictureImageFromFile(strFileName, false,true);
                // When the imaging load fails, a GdViewer loads the same file and its PageCount is
                // used.
                if (nImageId == 0)
                {
                    using (GdViewer gdViewer = new GdViewer())
                    {
                        gdViewer.DisplayFromFile(strFileName);
                        nNumberOfPages = gdViewer.PageCount;
                        if (nNumberOfPages == 0)
                            nNumberOfPages = 1;
                        // Clears the viewer's document before the using block disposes it.
                        gdViewer.Clear();
                    }
                }
                else
                {
                    // Counts pages with TiffGetPageCount on the loaded image; a result of 0 is
                    // counted as one page.
                    nNumberOfPages = gdPictureImaging.TiffGetPageCount(nImageId);
                    if (nNumberOfPages == 0)
                        nNumberOfPages = 1;
                }
                gdPictureImaging.ReleaseGdPictureImage(nImageId);
            }

            return nNumberOfPages;
        }

        /// <summary>
        /// Does the same as the file overload, loading from the byte array in both the imaging path
        /// and the viewer fallback.
        /// </summary>
        public static int GetNumberOfPages(byte[] bytes)
        {
            int nNumberOfPages = 0;

            using (GdPictureImaging gdPictureImaging = GetGdPictureImagingNewInstance())
            {
                int nImageId = gdPictureImaging.CreateGdPictureImageFromByteArray(bytes);
                if (nImageId == 0)
                {
                    using (GdViewer gdViewer = new GdViewer())
                    {
                        gdViewer.DisplayFromByteArray(bytes);
                        nNumberOfPages = gdViewer.PageCount;
                        if (nNumberOfPages == 0)
                            nNumberOfPages = 1;
                        gdViewer.Clear();                        
                    }
                }
                else
                {
                    nNumberOfPages = gdPictureImaging.TiffGetPageCount(nImageId);
                    if (nNumberOfPages == 0)
                        nNumberOfPages = 1;
                }
                gdPictureImaging.ReleaseGdPictureImage(nImageId);
            }

            return nNumberOfPages;
        }
    }
}
