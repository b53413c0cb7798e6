/*
 * Result of thumbnail creation, giving the path where the thumbnail is stored.
 */
namespace JaltaLio.Storage
{
    public class CreateImageThumbnailResponse
    {
        public string Path { get; set; }
    }
}
