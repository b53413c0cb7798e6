/*
 * Empty result of aborting a multipart upload; it carries no data.
 */
namespace JaltaLio.Storage
{
    public class UploadPartAbortResponse
    {
    }
}
