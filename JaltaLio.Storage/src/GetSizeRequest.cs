/*
 * Names the stored file whose size in bytes is requested.
 */
namespace JaltaLio.Storage
{
    public class GetSizeRequest
    {
        public string Path { get; set; }
    }
}
