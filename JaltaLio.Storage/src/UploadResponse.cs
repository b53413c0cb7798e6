/*
 * Empty result of a single upload; it carries no data back.
 */
namespace JaltaLio.Storage
{
    public class UploadResponse
    {
    }
}
