/*
 * Resizes and rotates images for the storage client with GdPicture. Each operation registers the
 * license, creates a new GdPictureImaging, loads the bytes as an image handle, transforms it,
 * re-encodes it as JPEG at quality 90 and releases the handle. Errors are logged and rethrown
 * unchanged.
 */
using GdPicture12;
using System;

namespace JaltaLio.Storage
{
  public static class Images
  {
    private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    public static void RegisterGdPictureLicense()
    {
      LicenseManager lic = new LicenseManager();
      lic.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY");
    }

    /// <summary>
    /// The license is registered again for each new instance, so callers never need to register it
    /// beforehand.
    /// </summary>
    public static GdPictureImaging GetGdPictureImagingNewInstance()
    {
      RegisterGdPictureLicense();
      return new GdPictureImaging();
    }

    /// <summary>
    /// Scales the image to fit inside the nWidth by nHeight box while keeping its aspect ratio. A
    /// 400x200 image in a 100x100 box has ratio 2 &gt; 1, so it becomes 100x50; a 200x400 image has
    /// ratio 0.5, so it becomes 50x100.
    /// </summary>
    public static byte[] CreateImageThumbnail(byte[] bytes, int nWidth, int nHeight)
    {
      try
      {
        using (GdPictureImaging gdiSrc = GetGdPictureImagingNewInstance())
        {
          int nImageID = gdiSrc.CreateGdPictureImageFromByteArray(bytes);
          int nImageHeight = gdiSrc.GetHeight(nImageID);
          int nImageWidth = gdiSrc.GetWidth(nImageID);
          // Get actual image aspect ratio
          double dRatio = nImageWidth / (double)nImageHeight;
          // Decide in which direction the image should scale
          double dBoxRatio = nWidth / (double)nHeight;
          int nNewWidth = 0;
          int nNewHeight = 0;
          if (dRatio > dBoxRatio)
          {
            nNewWidth = nWidth;
            try
            {
              // Convert.ToInt32 rounds to the nearest integer and throws OverflowException when
              // the value is NaN or outside int range; the dimensions are logged before
              // rethrowing.
              nNewHeight = System.Convert.ToInt32(nWidth / dRatio);
            }
            catch (System.OverflowException ex)
            {
              var message = $"Error calculating nNewHeight. nImageHeight={nImageHeight}, nImageWidth={nImageWidth}, nWidth={nWidth}, nHeight={nHeight}";
              logger.Error(ex, message);
              throw;
            }
          }
          else
          {
            try
            {
              nNewWidth = System.Convert.ToInt32(nHeight * dRatio);
            }
            catch (System.OverflowException ex)
            {
              var message = $"Error calculating nNewWidth. nImageHeight={nImageHeight}, nImageWidth={nImageWidth}, nWidth={nWidth}, nHeight={nHeight}";
              logger.Error(ex, message);
              throw;
            }
            nNewHeight = nHeight;
          }

          int bufferSizeSaveAsByteArray = 0;
          byte[] bufferArraySaveAsByteArray = null;
          gdiSrc.Resize(nImageID, nNewWidth, nNewHeight, System.Drawing.Drawing2D.InterpolationMode.Low);
          // The image is encoded only if Resize reports OK; otherwise the method returns null
          // rather than bytes.
          if (gdiSrc.GetStat() == GdPictureStatus.OK && nImageID > 0)
          {
            gdiSrc.SaveAsByteArray(
              nImageID,
              ref bufferArraySaveAsByteArray,
              ref bufferSizeSaveAsByteArray,
              DocumentFormat.DocumentFormatJPEG,
              90);
          }
          // The handle is released whether or not encoding happened.
          gdiSrc.ReleaseGdPictureImage(nImageID);
          return bufferArraySaveAsByteArray;
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex, "Error creating image thumbnail: ");
        throw;
      }
    }

    /// <summary>
    /// Rotate270FlipNone turns the image 90 degrees counterclockwise for left and Rotate90FlipNone
    /// 90 degrees clockwise for right. Left wins if both flags are set, and with neither flag the
    /// image is only re-encoded as JPEG.
    /// </summary>
    public static byte[] RotateImage(byte[] bytes, bool bRotateLeft, bool bRotateRight)
    {
      try
      {
        using (GdPictureImaging gdiSrc = GetGdPictureImagingNewInstance())
        {
          int bufferSizeSaveAsByteArray = 0;
          byte[] bufferArraySaveAsByteArray = null;
          int nImageID = 0;

          nImageID = gdiSrc.CreateGdPictureImageFromByteArray(bytes);

          if (bRotateLeft)
          {
            gdiSrc.Rotate(nImageID, System.Drawing.RotateFlipType.Rotate270FlipNone);
          }
          else if (bRotateRight)
          {
            gdiSrc.Rotate(nImageID, System.Drawing.RotateFlipType.Rotate90FlipNone);
          }
          gdiSrc.SaveAsByteArray(
            nImageID,
            ref bufferArraySaveAsByteArray,
            ref bufferSizeSaveAsByteArray,
            DocumentFormat.DocumentFormatJPEG,
            90);
          gdiSrc.ReleaseGdPictureImage(nImageID);
          return bufferArraySaveAsByteArray;
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex, "Error rotating image: ");
        throw;
      }
    }

  }
}
