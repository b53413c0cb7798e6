using System;

namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// The answer of the "Token" request: a bearer token with its lifetime in seconds, and the
    /// signed-in user and practice it belongs to.
    /// </summary>
    public class Token {
        private readonly DateTime received = DateTime.UtcNow;

        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }

        public int userId { get; set; }
        public int practiceId { get; set; }
        public string practiceMembershipUserName { get; set; }
        public string practiceTimeZone { get; set; }
        public int groupId { get; set; }

        /// <summary>
        /// A token is valid while it holds an access token and its lifetime, counted from when it
        /// was received, has not run out.
        /// </summary>
        public bool IsValid() {
            return !string.IsNullOrEmpty(access_token) && DateTime.UtcNow < received.AddSeconds(expires_in);
        }
    }
}
