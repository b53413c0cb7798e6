// Stands for the practice web API (not in this repository), the HTTP service the HTTP back end
// (JaltaLio.DataAccess.Web) talks to. It signs in on the "Token" route through the Database back end
// and hands every other call to that back end's area classes by reflection: class from the first
// URL segment, method from the second or from the verb, overload by parameter names. Tables go
// back as a JSON DataSet, other values as plain JSON.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using JaltaLio.DataAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JaltaLio.WebApi
{
    public sealed class WebApiHost : IDisposable
    {
        class Session
        {
            public string Practice, User;
            public DateTime Expires;
        }

        static readonly JsonSerializer serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

        readonly object client;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        Session signedIn;

        /// <summary>Lifetime of a token, as its expires_in.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromDays(1);

        /// <summary>The address to give the web client as its BaseUrl.</summary>
        public Uri Address { get; }

        /// <summary>
        /// Serves on 127.0.0.1 at the port given. The client is a Database back end client
        /// (JaltaLio.DataAccess.Database.DataAccessClient) with its connection string bases set; each
        /// call signs it in (ChangeTo) as the practice and user of the token the call carries.
        /// </summary>
        public WebApiHost(IDataAccessClient client, int port)
        {
            this.client = client;
            Address = new Uri("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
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
            try
            {
                Answer(context);
            }
            catch (Exception ex)
            {
                Reply(context, 500, Error(ex));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string[] url = request.RawUrl.Split(new[] { '?' }, 2);
            string[] route = url[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();

            string body;
            Stream input = request.InputStream;
            if ((request.Headers["Content-Encoding"] ?? "").Contains("gzip"))
            {
                input = new GZipStream(input, CompressionMode.Decompress);
            }
            using (StreamReader reader = new StreamReader(input, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (route.Length == 1 && route[0] == "Token" && request.HttpMethod == "POST")
            {
                Token(context, HttpUtility.ParseQueryString(body));
                return;
            }

            string authorization = request.Headers["Authorization"] ?? "";
            Session session;
            if (!authorization.StartsWith("Bearer ") || !sessions.TryGetValue(authorization.Substring(7), out session) || session.Expires < DateTime.UtcNow)
            {
                Reply(context, 401, new JObject { ["Message"] = "Authorization has been denied for this request." });
                return;
            }

            // Query values arrive as text; body values as JSON. Names match without regard to case.
            JObject parameters = new JObject();
            if (url.Length > 1)
            {
                var query = HttpUtility.ParseQueryString(url[1]);
                foreach (string key in query.AllKeys.Where(k => !string.IsNullOrEmpty(k)))
                {
                    parameters[key] = query[key];
                }
            }
            if (request.HttpMethod != "GET" && body.TrimStart().StartsWith("{"))
            {
                parameters.Merge(serializer.Deserialize<JObject>(new JsonTextReader(new StringReader(body))));
            }

            string action = route.Length > 1 ? route[1] : Verb(request.HttpMethod, parameters);
            lock (client)
            {
                PropertyInfo property = client.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, route[0], StringComparison.OrdinalIgnoreCase));
                object area = property?.GetValue(client);
                MethodInfo method = null;
                object[] arguments = null;
                if (area != null)
                {
                    method = Choose(area.GetType(), action, parameters, out arguments);
                }
                if (method == null)
                {
                    Reply(context, 501, new JObject { ["Message"] = "No action was found on the controller '" + route[0] + "' that matches the request '" + action + "'." });
                    return;
                }

                if (signedIn != session)
                {
                    signedIn = null;
                    ChangeTo(session.Practice, session.User);
                    signedIn = session;
                }

                object value;
                try
                {
                    value = method.Invoke(area, arguments);
                }
                catch (TargetInvocationException ex)
                {
                    Reply(context, 500, Error(ex.InnerException));
                    return;
                }
                if (method.ReturnType == typeof(void))
                {
                    Reply(context, 204, null);
                    return;
                }
                Reply(context, 200, JToken.FromObject(AsDataSet(value) ?? value ?? JValue.CreateNull()));
            }
        }

        /// <summary>
        /// The method of a route without one: GET gives Get, or GetById when an id is sent; POST
        /// Insert, PUT Update, DELETE Delete.
        /// </summary>
        static string Verb(string httpMethod, JObject parameters)
        {
            switch (httpMethod)
            {
                case "GET": return parameters.Properties().Any(p => p.Name.EndsWith("Id", StringComparison.OrdinalIgnoreCase)) ? "GetById" : "Get";
                case "POST": return "Insert";
                case "PUT": return "Update";
                case "DELETE": return "Delete";
                default: return httpMethod;
            }
        }

        /// <summary>
        /// The overload of the action whose parameters are all sent (or optional), taking most of
        /// the values sent, then the one with fewest parameters. Sent values it has no parameter for
        /// are left out.
        /// </summary>
        static MethodInfo Choose(Type type, string action, JObject parameters, out object[] arguments)
        {
            arguments = null;
            MethodInfo chosen = null;
            int chosenSent = -1;
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => string.Equals(m.Name, action, StringComparison.OrdinalIgnoreCase)))
            {
                ParameterInfo[] methodParameters = method.GetParameters();
                if (methodParameters.Any(p => p.IsOut || p.ParameterType.IsByRef || (!p.IsOptional && Find(parameters, p.Name) == null)))
                {
                    continue;
                }
                int sent = methodParameters.Count(p => Find(parameters, p.Name) != null);
                if (sent > chosenSent || (sent == chosenSent && methodParameters.Length < chosen.GetParameters().Length))
                {
                    chosen = method;
                    chosenSent = sent;
                }
            }
            if (chosen != null)
            {
                arguments = chosen.GetParameters().Select(p => Find(parameters, p.Name) is JToken token ? Convert(token, p.ParameterType) : p.DefaultValue).ToArray();
            }
            return chosen;
        }

        static JToken Find(JObject parameters, string name)
        {
            return parameters.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        static object Convert(JToken token, Type type)
        {
            if (token.Type == JTokenType.String && type != typeof(string))
            {
                string text = (string)token;
                if (text.Length == 0)
                {
                    return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                }
                Type plain = Nullable.GetUnderlyingType(type) ?? type;
                if (plain.IsPrimitive || plain.IsEnum || plain == typeof(DateTime) || plain == typeof(decimal) || plain == typeof(Guid))
                {
                    return System.ComponentModel.TypeDescriptor.GetConverter(plain).ConvertFromInvariantString(text);
                }
            }
            return token.ToObject(type, serializer);
        }

        /// <summary>A table or row goes back in a data set of its own.</summary>
        static DataSet AsDataSet(object value)
        {
            if (value is DataRow row)
            {
                DataTable table = row.Table.Clone();
                table.ImportRow(row);
                value = table;
            }
            if (value is DataTable dataTable)
            {
                DataSet dataSet = new DataSet();
                dataSet.Tables.Add(dataTable.DataSet == null ? dataTable : dataTable.Copy());
                return dataSet;
            }
            return null;
        }

        /// <summary>
        /// The password grant: username is "practice/user". The client is signed in to the practice
        /// as the user and the password checked (Login); the answer is the token with the signed-in
        /// ids, or an OAuth error the client reports as a failed sign-in.
        /// </summary>
        void Token(HttpListenerContext context, System.Collections.Specialized.NameValueCollection form)
        {
            if (form["grant_type"] != "password")
            {
                Reply(context, 400, new JObject { ["error"] = "unsupported_grant_type" });
                return;
            }
            string[] name = (form["username"] ?? "").Split(new[] { '/' }, 2);
            if (name.Length < 2)
            {
                Reply(context, 400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "The user name must be practice/user." });
                return;
            }
            IDataAccessClient database = (IDataAccessClient)client;
            lock (client)
            {
                signedIn = null;
                try
                {
                    ChangeTo(name[0], name[1]);
                    database.Login(name[0], name[1], form["password"] ?? "");
                }
                catch (Exception ex)
                {
                    Reply(context, 400, new JObject { ["error"] = "invalid_grant", ["error_description"] = ex.Message });
                    return;
                }
                Session session = new Session { Practice = name[0], User = name[1], Expires = DateTime.UtcNow + TokenLifetime };
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = session;
                signedIn = session;
                Reply(context, 200, new JObject
                {
                    ["access_token"] = token,
                    ["token_type"] = "bearer",
                    ["expires_in"] = (int)TokenLifetime.TotalSeconds,
                    ["userId"] = database.LoggedUserId,
                    ["practiceId"] = database.LoggedPracticeId,
                    ["practiceMembershipUserName"] = database.LoggedPracticeMembershipUserName,
                    ["practiceTimeZone"] = database.LoggedPracticeTimeZone,
                    ["groupId"] = database.LoggedGroupId,
                });
            }
        }

        /// <summary>Points the client at the practice's database and signs the user in without a password.</summary>
        void ChangeTo(string practice, string user)
        {
            try
            {
                client.GetType().GetMethod("ChangeTo", new[] { typeof(string), typeof(string) }).Invoke(client, new object[] { practice, user });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        static JObject Error(Exception ex)
        {
            return new JObject { ["Message"] = "An error has occurred.", ["ExceptionMessage"] = ex.Message, ["ExceptionType"] = ex.GetType().FullName };
        }

        static void Reply(HttpListenerContext context, int status, JToken answer)
        {
            context.Response.StatusCode = status;
            if (answer != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }
    }
}
