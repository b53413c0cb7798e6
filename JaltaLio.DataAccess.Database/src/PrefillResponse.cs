/*
 * Holds a prefill reply: response code and description, a referenceID, and two other strings.
 */
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class PrefillResponse
    {
        public string responseCode { get; set; }
        public string responseDesc { get; set; }
        public string referenceID { get; set; }
        public string parameter { get; set; }
        public string type { get; set; }
    }
}
