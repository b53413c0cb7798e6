/*
 * Names a file to remove and whether its thumbnails are kept.
 */
namespace JaltaLio.Storage
{
    public class RemoveRequest
    {
        public string Path { get; set; }
        public bool IgnoreThumbnails { get; set; }
    }
}
