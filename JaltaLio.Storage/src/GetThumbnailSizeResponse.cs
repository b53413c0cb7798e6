/*
 * Returns the thumbnail's size in bytes as an int.
 */
namespace JaltaLio.Storage
{
    public class GetThumbnailSizeResponse
    {
        public int Size { get; set; }
    }
}
