/*
 * Returns the requested file's size in bytes as a long.
 */
namespace JaltaLio.Storage
{
    public class GetSizeResponse
    {
        public long Size { get; set; }
    }
}
