/*
 * Names the target path for which a multipart upload is started.
 */
namespace JaltaLio.Storage
{
    public class UploadPartInitiateRequest
    {
        public string Path { get; set; }
    }
}
