/*
 * Empty result of a copy; it carries no data back to the caller.
 */
namespace JaltaLio.Storage
{
    public class CopyResponse
    {
    }
}
