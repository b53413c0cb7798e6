/*
 * Asks for a time-limited URL for a path; ExpireMinutes defaults to 25 in the constructor.
 */
namespace JaltaLio.Storage
{
    public class GetPresignedUrlRequest
    {
        public string Path { get; set; }
        public int ExpireMinutes { get; set; }

        public GetPresignedUrlRequest()
        {
            ExpireMinutes = 25;
        }
    }
}
