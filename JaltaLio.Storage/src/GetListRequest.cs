/*
 * Names the folder to list and an optional path to list after.
 */
namespace JaltaLio.Storage
{
    public class GetListRequest
    {
        public string Path { get; set; }
        public string PathAfter { get; set; }
    }
}
