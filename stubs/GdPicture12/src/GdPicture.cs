// Stand-in for the GdPicture 12 imaging toolkit (not served by NuGet): the imaging object, the viewer and the
// licence manager with the members this suite calls, doing the image work over System.Drawing (GDI+, libgdiplus on Mono).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace GdPicture12
{
    public enum GdPictureStatus { OK = 0, GenericError = 1, InvalidParameter = 2 }

    public enum DocumentFormat { DocumentFormatBMP = 0, DocumentFormatJPEG = 2, DocumentFormatPNG = 13, DocumentFormatTIFF = 18 }

    [Flags]
    public enum FontStyle { FontStyleRegular = 0, FontStyleBold = 1, FontStyleItalic = 2, FontStyleUnderline = 4, FontStyleStrikeOut = 8 }

    /// <summary>
    /// Takes the key for the toolkit's own licence. This stand-in knows no valid key: it refuses every key, and
    /// the imaging calls work as they do without one.
    /// </summary>
    public class LicenseManager
    {
        public bool RegisterKEY(string key) => false;
    }

    /// <summary>Images are held by id (from 1); the status of the last call is kept for GetStat.</summary>
    public class GdPictureImaging : IDisposable
    {
        private readonly Dictionary<int, Bitmap> images = new Dictionary<int, Bitmap>();
        private int nextId = 1;
        private GdPictureStatus stat = GdPictureStatus.OK;

        public GdPictureStatus GetStat() => stat;

        private int Add(Func<Bitmap> load)
        {
            try
            {
                images[nextId] = load();
                stat = GdPictureStatus.OK;
                return nextId++;
            }
            catch (Exception)
            {
                stat = GdPictureStatus.GenericError;
                return 0;
            }
        }

        // GDI+ reads the stream for the image's whole life, so it stays open with the image.
        public int CreateGdPictureImageFromByteArray(byte[] data) => Add(() => new Bitmap(new MemoryStream(data)));
        public int CreateGdPictureImageFromStream(Stream stream) { var ms = new MemoryStream(); stream.CopyTo(ms); return CreateGdPictureImageFromByteArray(ms.ToArray()); }
        public int CreateGdPictureImageFromFile(string path) => Add(() => new Bitmap(new MemoryStream(File.ReadAllBytes(path))));
        public int CreateGdPictureImageFromFile(string path, bool loadInMemory, bool directAccess) => CreateGdPictureImageFromFile(path);
        public int CreateGdPictureImageFromBitmap(Bitmap bitmap) => Add(() => new Bitmap(bitmap));

        public int CreateNewGdPictureImage(int width, int height, PixelFormat pixelFormat, Color backColor) => Add(() =>
        {
            var bitmap = new Bitmap(width, height, pixelFormat);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(backColor);
            return bitmap;
        });

        private Bitmap Get(int id)
        {
            if (!images.TryGetValue(id, out var bitmap)) { stat = GdPictureStatus.InvalidParameter; return null; }
            stat = GdPictureStatus.OK;
            return bitmap;
        }

        /// <summary>The image, turned into 32-bit colour first where it has a palette, so that it can be drawn on.</summary>
        private Bitmap Editable(int id)
        {
            var bitmap = Get(id);
            if (bitmap == null || (bitmap.PixelFormat & PixelFormat.Indexed) == 0) return bitmap;
            var copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
            copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            using (var g = Graphics.FromImage(copy)) g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            return images[id] = copy;
        }

        private GdPictureStatus Run(Action action)
        {
            try { action(); stat = GdPictureStatus.OK; }
            catch (Exception) { stat = GdPictureStatus.GenericError; }
            return stat;
        }

        public int GetWidth(int id) => Get(id)?.Width ?? 0;
        public int GetHeight(int id) => Get(id)?.Height ?? 0;
        public float GetHorizontalResolution(int id) => Get(id)?.HorizontalResolution ?? 0;
        public float GetVerticalResolution(int id) => Get(id)?.VerticalResolution ?? 0;

        public int GetPageCount(int id) => Get(id)?.GetFrameCount(FrameDimension.Page) ?? 0;
        public int TiffGetPageCount(int id) => Get(id)?.RawFormat.Equals(ImageFormat.Tiff) == true ? GetPageCount(id) : 0;
        public GdPictureStatus SelectPage(int id, int page) => Run(() => Get(id).SelectActiveFrame(FrameDimension.Page, page - 1));
        public GdPictureStatus TiffOpenMultiPageForWrite(bool autoPack) => stat = GdPictureStatus.OK;

        public GdPictureStatus Resize(int id, int newWidth, int newHeight, InterpolationMode interpolationMode) => Run(() =>
        {
            var source = Get(id);
            var resized = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);
            resized.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (var g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = interpolationMode;
                g.DrawImage(source, 0, 0, newWidth, newHeight);
            }
            images[id] = resized;
        });

        public GdPictureStatus Rotate(int id, RotateFlipType rotation) => Run(() => Editable(id).RotateFlip(rotation));

        public GdPictureStatus DrawGdPictureImage(int srcId, int dstId, int dstLeft, int dstTop, int dstWidth, int dstHeight, InterpolationMode interpolationMode) => Run(() =>
        {
            using (var g = Graphics.FromImage(Editable(dstId)))
            {
                g.InterpolationMode = interpolationMode;
                g.DrawImage(Get(srcId), dstLeft, dstTop, dstWidth, dstHeight);
            }
        });

        public GdPictureStatus DrawGdPictureImageOnGraphics(int id, Graphics dst, int dstLeft, int dstTop, int dstWidth, int dstHeight, InterpolationMode interpolationMode) => Run(() =>
        {
            dst.InterpolationMode = interpolationMode;
            dst.DrawImage(Get(id), dstLeft, dstTop, dstWidth, dstHeight);
        });

        public GdPictureStatus DrawText(int id, string text, int dstLeft, int dstTop, float fontSize, FontStyle fontStyle, Color textColor, string fontName, bool antiAlias) => Run(() =>
        {
            using (var g = Graphics.FromImage(Editable(id)))
            using (var font = new Font(fontName, fontSize, (System.Drawing.FontStyle)fontStyle))
            using (var brush = new SolidBrush(textColor))
            {
                g.TextRenderingHint = antiAlias ? System.Drawing.Text.TextRenderingHint.AntiAlias : System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
                g.DrawString(text, font, brush, dstLeft, dstTop);
            }
        });

        private SizeF MeasureText(int id, string text, string fontName, float fontSize, FontStyle fontStyle)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(fontName, fontSize, (System.Drawing.FontStyle)fontStyle))
                return g.MeasureString(text, font);
        }

        public float GetTextWidth(int id, string text, string fontName, float fontSize, FontStyle fontStyle) => MeasureText(id, text, fontName, fontSize, fontStyle).Width;
        public float GetTextHeight(int id, string text, string fontName, float fontSize, FontStyle fontStyle) => MeasureText(id, text, fontName, fontSize, fontStyle).Height;

        internal static void Save(Image image, Stream stream, DocumentFormat format, int quality)
        {
            var imageFormat = format == DocumentFormat.DocumentFormatPNG ? ImageFormat.Png : format == DocumentFormat.DocumentFormatTIFF ? ImageFormat.Tiff : format == DocumentFormat.DocumentFormatBMP ? ImageFormat.Bmp : ImageFormat.Jpeg;
            if (imageFormat.Equals(ImageFormat.Jpeg))
            {
                var encoder = ImageCodecInfo.GetImageEncoders().First(e => e.FormatID == ImageFormat.Jpeg.Guid);
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                image.Save(stream, encoder, parameters);
            }
            else
                image.Save(stream, imageFormat);
        }

        public GdPictureStatus SaveAsByteArray(int id, ref byte[] data, ref int dataLength, DocumentFormat imageFormat, int encoderQuality = 75)
        {
            byte[] bytes = null;
            var status = Run(() =>
            {
                using (var ms = new MemoryStream())
                {
                    Save(Get(id), ms, imageFormat, encoderQuality);
                    bytes = ms.ToArray();
                }
            });
            if (status == GdPictureStatus.OK) { data = bytes; dataLength = bytes.Length; }
            return status;
        }

        public GdPictureStatus SaveAsJPEG(int id, string filePath) => Run(() =>
        {
            using (var file = File.Create(filePath)) Save(Get(id), file, DocumentFormat.DocumentFormatJPEG, 75);
        });

        public GdPictureStatus ReleaseGdPictureImage(int id)
        {
            if (images.TryGetValue(id, out var bitmap)) { bitmap.Dispose(); images.Remove(id); }
            return stat = GdPictureStatus.OK;
        }

        public void Dispose()
        {
            foreach (var bitmap in images.Values) bitmap.Dispose();
            images.Clear();
        }
    }

    /// <summary>The document viewer: shows a document page by page; here the documents that GDI+ opens.</summary>
    public class GdViewer : IDisposable
    {
        private Bitmap document;

        public int PageCount => document?.GetFrameCount(FrameDimension.Page) ?? 0;

        public GdPictureStatus DisplayFromByteArray(byte[] data)
        {
            Clear();
            try { document = new Bitmap(new MemoryStream(data)); return GdPictureStatus.OK; }
            catch (Exception) { return GdPictureStatus.GenericError; }
        }

        public GdPictureStatus DisplayFromFile(string filePath) => File.Exists(filePath) ? DisplayFromByteArray(File.ReadAllBytes(filePath)) : GdPictureStatus.InvalidParameter;

        public GdPictureStatus DisplayPage(int page)
        {
            if (document == null || page < 1 || page > PageCount) return GdPictureStatus.InvalidParameter;
            document.SelectActiveFrame(FrameDimension.Page, page - 1);
            return GdPictureStatus.OK;
        }

        public GdPictureStatus SaveDocumentToJPEG(string filePath, int quality)
        {
            if (document == null) return GdPictureStatus.GenericError;
            using (var file = File.Create(filePath)) GdPictureImaging.Save(document, file, DocumentFormat.DocumentFormatJPEG, quality);
            return GdPictureStatus.OK;
        }

        public void Clear()
        {
            document?.Dispose();
            document = null;
        }

        public void Dispose() => Clear();
    }
}
