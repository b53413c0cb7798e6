/*
 * Names the target path, upload id and part checksums for completing an upload.
 */
namespace JaltaLio.Storage
{
    public class UploadPartCompleteRequest
    {        
        public string Path { get; set; }
        public string UploadId { get; set; }
        public string[] CheckSums { get; set; }
    }
}
