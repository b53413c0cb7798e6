/*
 * Names the path whose existence is being checked in storage.
 */
namespace JaltaLio.Storage
{
    public class ExistsRequest
    {
        public string Path { get; set; }
    }
}
