/*
 * Carries one numbered part of a multipart upload, its bytes, and whether it is the last part.
 */
namespace JaltaLio.Storage
{
    public class UploadPartRequest
    {
        public string Path { get; set; }
        public string UploadId { get; set; }
        public int PartNumber { get; set; }
        public byte[] PartBytes { get; set; }
        public bool IsLastPart { get; set; }
    }
}
