/*
 * Asks for a thumbnail of the image at Path, sized Width by Height, optionally written to Stream.
 */
using System.IO;

namespace JaltaLio.Storage
{
    public class DownloadImageThumbnailRequest
    {
        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Stream Stream { get; set; }
    }
}
