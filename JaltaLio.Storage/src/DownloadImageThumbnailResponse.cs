/*
 * Holds thumbnail bytes when no caller stream received the data.
 */
namespace JaltaLio.Storage
{
    public class DownloadImageThumbnailResponse
    {
        public byte[] Bytes { get; set; }
    }
}
