/*
 * Plain data holders for the Swell integration. SwellPayload carries one appointment's status
 * change with its patient, provider and location details. The response classes map Swell's JSON
 * answers onto typed arrays and fields through Newtonsoft JsonProperty names.
 */
using System;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// One appointment status change queued for Swell, with the sync bookkeeping of its row.
    /// </summary>
    public class SwellPayload
    {
        public int Id { get; set; }
        public int ApptId { get; set; }
        public string AppointmentType { get; set; }
        public string Status { get; set; }
        public DateTime StatusUpdatedAt { get; set; }
        public string Timezone { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Notes { get; set; }
        public int ProviderId { get; set; }
        public string ProviderName { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientMobilePhone { get; set; }
        public string PatientCountryCode { get; set; }
        public string PatientEmail { get; set; }
        /// <summary>
        /// Synced, SyncedDate, LastError and LastErrorDate record how the row fared. The dates are
        /// non-nullable, so a date that was never set holds DateTime.MinValue.
        /// </summary>
        public bool Synced { get; set; }
        public DateTime SyncedDate { get; set; }
        public string LastError { get; set; }
        public DateTime LastErrorDate { get; set; }
    }

    /// <summary>Answer of GET /api/v1/integrations/users.</summary>
    public class SwellUsersResponse
    {
        /// <summary>
        /// Json.NET matches the lowercase key "users"; an answer without that key leaves Users
        /// null.
        /// </summary>
        [JsonProperty("users")]
        public SwellUser[] Users { get; set; }
    }

    public class SwellUser
    {
        [JsonProperty("userId")]
        public int UserId { get; set; }
    }

    /// <summary>Answer of GET /api/v1/integrations/users/sso-token.</summary>
    public class SwellSSOTokenResponse
    {
        /// <summary>
        /// The token is read as a string under the key "token".
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
    }

    /// <summary>Answer of GET /api/v1/teams.</summary>
    public class SwellTeamResponse
    {
        /// <summary>
        /// Teams arrive wrapped in a "data" array; a missing key leaves Data null.
        /// </summary>
        [JsonProperty("data")]
        public SwellTeam[] Data { get; set; }
    }

    public class SwellTeam
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
