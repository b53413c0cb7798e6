using System.Net;
using System.Threading.Tasks;

namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// Gets the response of a request whatever its status: an error status comes back as the
    /// response instead of a WebException. A failure without a response (no connection, time-out)
    /// is still thrown.
    /// </summary>
    public static class HttpWebRequestExtensions {
        public static HttpWebResponse GetResponseNoException(this HttpWebRequest request) {
            try {
                return (HttpWebResponse)request.GetResponse();
            } catch (WebException ex) when (ex.Response is HttpWebResponse) {
                return (HttpWebResponse)ex.Response;
            }
        }

        public static async Task<HttpWebResponse> GetResponseNoExceptionAsync(this HttpWebRequest request) {
            try {
                return (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
            } catch (WebException ex) when (ex.Response is HttpWebResponse) {
                return (HttpWebResponse)ex.Response;
            }
        }
    }
}
