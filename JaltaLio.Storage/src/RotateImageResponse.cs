/*
 * Empty result of a rotation; it carries no data back.
 */
namespace JaltaLio.Storage
{
    public class RotateImageResponse
    {
    }
}
