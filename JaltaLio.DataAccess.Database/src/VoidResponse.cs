/*
 * Reads a void call's JSON reply: a success flag, status and message, plus a separate bill status
 * string.
 */
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    public class VoidResponse
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
        [JsonProperty("billStatus")]
        public string billStatus { get; set; }
    }
}
