/*
 * Names an image, the thumbnail width and height, and an optional stream for thumbnail creation.
 */
using System.IO;

namespace JaltaLio.Storage
{
    public class CreateImageThumbnailRequest
    {
        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Stream Stream { get; set; }
    }
}
