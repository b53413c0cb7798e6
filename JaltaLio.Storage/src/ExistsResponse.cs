/*
 * Reports whether the requested path was found in storage.
 */
namespace JaltaLio.Storage
{
    public class ExistsResponse
    {
        public bool Exists { get; set; }
    }
}
