/*
 * Holds a token response; every field, including expires_in, is stored as a string.
 */
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    public class AuthResponse
    {
        public string scope { get; set; }
        public string expires_in { get; set; }
        public string token_type { get; set; }
        public string access_token { get; set; }
    }
}
