/*
 * Reads a refund call's JSON reply: a success flag, a status text and a message.
 */
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    public class RefundResponse
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        [JsonProperty("status")]
        public string status { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
    }
}
