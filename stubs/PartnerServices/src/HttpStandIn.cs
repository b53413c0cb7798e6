// The common part of the HTTP stand-ins in this folder, each standing for an outside service that
// JaltaLio.DataAccess.Database calls over HTTP (payments, financing, booking, partners, the suite's own cloud APIs),
// which can't be had here: an HttpListener on 127.0.0.1 at the address that the code's setting names, and a state
// folder, the setting "<Name>Folder" (app setting or environment variable), else <temp>/jaltalio-stubs/<name>, so that
// a later run sees what an earlier one was sent. Each service's class answers the calls that
// JaltaLio.DataAccess.Database makes, from what it was sent.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace PartnerServices
{
    /// <summary>An answer other than 200, with its body.</summary>
    public class StandInException : Exception
    {
        public int Status { get; }

        /// <summary>Headers of the answer, such as the challenge of a 401.</summary>
        public System.Collections.Generic.Dictionary<string, string> Headers { get; } = new System.Collections.Generic.Dictionary<string, string>();

        public StandInException(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>One call that the stand-in was sent.</summary>
    public class StandInRequest
    {
        public string Method, Path, Body;
        public HttpListenerRequest Request;

        /// <summary>The body read as JSON of the type given.</summary>
        public T Json<T>() => JsonConvert.DeserializeObject<T>(Body);

        /// <summary>A query string or form value of the call.</summary>
        public string Value(string name)
        {
            var value = Request.QueryString[name];
            if (value == null && (Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                value = System.Web.HttpUtility.ParseQueryString(Body)[name];
            return value;
        }
    }

    public abstract class HttpStandIn : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        /// <summary>The address that it serves, as the setting names it.</summary>
        public Uri Address { get; }

        /// <summary>The folder that keeps what it was sent.</summary>
        public string Folder { get; }

        /// <summary>Serves at the address given (http://127.0.0.1:PORT/...), keeping its state under the setting "<name>Folder".</summary>
        protected HttpStandIn(string name, string address)
        {
            Folder = ConfigurationManager.AppSettings[name + "Folder"] ?? Environment.GetEnvironmentVariable(name + "Folder")
                ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", name.ToLowerInvariant());
            Directory.CreateDirectory(Folder);
            Address = new Uri(address);
            listener.Prefixes.Add(Address.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>The answer to a call: a string goes back as it is, null as an empty body, anything else as JSON.</summary>
        protected abstract object Answer(StandInRequest request);

        /// <summary>A value kept under the name given (a path under the state folder), or the default when there is none.</summary>
        protected T Load<T>(string name, T otherwise = default(T))
        {
            var file = Path.Combine(Folder, name + ".json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(file)) : otherwise;
        }

        protected void Save(string name, object value)
        {
            var file = Path.Combine(Folder, name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        /// <summary>Whether a card number passes the Luhn check that card numbers carry.</summary>
        protected static bool Luhn(string number)
        {
            if (string.IsNullOrEmpty(number) || number.Length < 12 || !number.All(char.IsDigit)) return false;
            int sum = 0;
            for (int i = 0; i < number.Length; i++)
            {
                int digit = number[number.Length - 1 - i] - '0';
                if (i % 2 == 1) digit = digit * 2 > 9 ? digit * 2 - 9 : digit * 2;
                sum += digit;
            }
            return sum % 10 == 0;
        }

        public void Dispose()
        {
            listener.Close();
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch (Exception)
            {
                return; // closed
            }
            listener.BeginGetContext(OnRequest, null);
            int status = 200;
            string body;
            StandInException refused = null;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                    text = reader.ReadToEnd();
                object answer;
                lock (this)
                    answer = Answer(new StandInRequest { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath, Body = text, Request = context.Request });
                body = answer == null ? "" : answer as string ?? JsonConvert.SerializeObject(answer);
            }
            catch (StandInException ex)
            {
                status = ex.Status;
                body = ex.Message;
                refused = ex;
            }
            catch (Exception ex)
            {
                status = 500;
                body = JsonConvert.SerializeObject(new { error = ex.Message });
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            if (refused != null)
                foreach (var header in refused.Headers) context.Response.AddHeader(header.Key, header.Value);
            context.Response.ContentType = body.StartsWith("{") || body.StartsWith("[") ? "application/json" : "text/plain";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
