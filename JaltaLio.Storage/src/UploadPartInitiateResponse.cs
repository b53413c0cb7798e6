/*
 * Returns the id that later multipart calls must pass back.
 */
namespace JaltaLio.Storage
{
    public class UploadPartInitiateResponse
    {
        public string UploadId { get; set; }
    }
}
