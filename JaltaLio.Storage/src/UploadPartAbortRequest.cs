/*
 * Names the target path and upload id of a multipart upload to abort.
 */
namespace JaltaLio.Storage
{
    public class UploadPartAbortRequest
    {
        public string Path { get; set; }
        public string UploadId { get; set; }
    }
}
