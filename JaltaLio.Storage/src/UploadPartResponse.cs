/*
 * Returns a checksum for the part that was just uploaded.
 */
namespace JaltaLio.Storage
{
    public class UploadPartResponse
    {
        public string CheckSum { get; set; }
    }
}
