using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// An error status answered by the web API. The message is the one the service put in its
    /// JSON error body (ExceptionMessage, Message or the OAuth error_description), else the body
    /// text, else the status description.
    /// </summary>
    public class DataAccessWebException : Exception {
        public DataAccessWebException(HttpStatusCode statusCode, string statusDescription, StreamReader reader)
            : base(GetMessage(statusCode, statusDescription, reader.ReadToEnd())) {
        }

        private static string GetMessage(HttpStatusCode statusCode, string statusDescription, string body) {
            if (body.TrimStart().StartsWith("{")) {
                try {
                    var error = JObject.Parse(body);
                    var message = (string)(error["ExceptionMessage"] ?? error["Message"] ?? error["error_description"] ?? error["error"]);
                    if (!string.IsNullOrEmpty(message)) {
                        return message;
                    }
                } catch (Exception) {
                    // Not JSON after all: the body text is used as it is.
                }
            }
            if (!string.IsNullOrWhiteSpace(body)) {
                return body;
            }
            return string.IsNullOrEmpty(statusDescription) ? statusCode.ToString() : statusDescription;
        }
    }
}
