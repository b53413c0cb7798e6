/*
 * Returns the listed storage paths as a plain string array.
 */
namespace JaltaLio.Storage
{
    public class GetListResponse
    {
        public string[] Paths { get; set; }
    }
}
