/*
 * Returns the URL produced for the requested path.
 */
namespace JaltaLio.Storage
{
    public class GetPresignedUrlResponse
    {
        public string Url { get; set; }
    }
}
