/*
 * Names an image and the thumbnail width and height to measure.
 */
namespace JaltaLio.Storage
{
    public class GetThumbnailSizeRequest
    {
        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
