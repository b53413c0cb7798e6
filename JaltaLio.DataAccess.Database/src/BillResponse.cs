/*
 * Holds a bill's amount, status, completion time and expiry flag from JSON, plus a practice-zone
 * completion time.
 */
using Newtonsoft.Json;
using System;

namespace JaltaLio.DataAccess.Database
{
    public class BillResponse
    {
        [JsonProperty("billAmount")]
        public double billAmount { get; set; }
        [JsonProperty("billStatus")]
        public string billStatus { get; set; }
        [JsonProperty("completedDate")]
        public DateTime? completedDate { get; set; }
        /// <summary>
        /// Set only by code; JSON reading and writing skip it.
        /// </summary>
        [JsonIgnore]
        public DateTime? completedDateInPracticeTimeZone { get; set; }

        [JsonProperty("expired")]
        public bool? Expired { get; set; }
    }
}
