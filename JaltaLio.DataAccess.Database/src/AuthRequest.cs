/*
 * Holds a token request as four settable strings named like OAuth 2.0 request fields.
 */
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class AuthRequest
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string scope { get; set; }
    }
}
