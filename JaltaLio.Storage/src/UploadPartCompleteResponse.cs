/*
 * Empty result of completing a multipart upload; it carries no data.
 */
namespace JaltaLio.Storage
{
    public class UploadPartCompleteResponse
    {
    }
}
