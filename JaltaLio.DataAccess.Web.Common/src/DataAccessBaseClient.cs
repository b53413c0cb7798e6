/*
 * Wraps a remote JSON data service: typed helpers turn replies into DataSets, tables, rows or any
 * type, and every call goes through one retrying request loop. The loop builds a request for the
 * chosen call kind, streams the reply into a caller's stream and reports progress. Authenticated
 * calls first run GetToken, which logs in with practice, user and password whenever the cached
 * Token is missing or invalid; a 401 clears Token so the next pass logs in again. Request URLs
 * come from BaseUrl with its "{version}" placeholder replaced by the application version, cached
 * until a failed login drops the placeholder. Bodies over 1024 bytes are gzipped, with the
 * original size sent in PN-Content-Length, and each attempt can be recorded through TracingClient.
 */
using NLog;
using Newtonsoft.Json;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Linq;

namespace JaltaLio.DataAccess.Web.Common {
    /// <summary>
    /// Each response is disposed inside its own retry pass, so no connection stays open between
    /// calls; Dispose only closes the tracing session record.
    /// </summary>
    public class DataAccessBaseClient : IDisposable {
        private readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tracing session id that Dispose marks completed; Dispose skips the update while it is 0
        /// or less.
        /// </summary>
        private int sessionId { get; set; }

        /// <summary>
        /// Called on login web failures, on "Concurrent Login Exception" or "Not Logged Exception"
        /// replies and on repeated web errors. When it returns, the caller sends the request again;
        /// throwing from it is the way to end the request.
        /// </summary>
        public Action<Exception> WebExceptionHandler;

        /// <summary>
        /// Cache of BaseUrl with the version substituted; null means GetVersionedBaseUrl rebuilds
        /// it on the next request. Setting BaseUrl later does not clear it.
        /// </summary>
        private string versionedBaseUrl { get; set; }
        public string BaseUrl { get; set; }
        /// <summary>
        /// When empty, GetVersion fills it from the assembly version on first use, so a value set
        /// before the first request wins.
        /// </summary>
        public string Version { get; set; }
        public string Practice { get; set; }
        public string  User { get; set; }
        public string  Password { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// Bearer token shared by all authenticated calls; null or a token whose IsValid() is false
        /// makes GetToken log in again.
        /// </summary>
        public Token Token { get; set; }

        public ITracingClient TracingClient { get; set; }

        public DataAccessBaseClient() {
        }

        /// <summary>
        /// The table name is used as a relative URL under the versioned base, e.g. "Patients"
        /// becomes "Patients?" because AddParametersToUrl always appends "?".
        /// </summary>
        public DataSet GetDataSetByName(string table) {
            return GetDataSet(table, "GET", null);
        }

        public DataSet GetDataSet(string url, string method = "GET", Dictionary<string, object> parameters = null) {
            return this.Execute<DataSet>(url, method, parameters, WebExecuteType.Default);
        }

        public DataSet[] GetDataSets(string url, string method, Dictionary<string, object> parameters) {
            return this.Execute<DataSet[]>(url, method, parameters, WebExecuteType.Default);
        }

        public DataTable GetDataTable(string url, string method = "GET", Dictionary<string, object> parameters = null) {
            // Only the first table is returned; null covers both a missing DataSet (e.g. a 204
            // reply deserializes to null) and one with no tables.
            DataSet ds = GetDataSet(url, method, parameters);
            if (ds != null && ds.Tables.Count > 0) {
                return ds.Tables[0];
            }
            return null;
        }

        public DataRow GetDataRow(string url, string method = "GET", Dictionary<string, object> parameters = null) {
            DataTable dt = GetDataTable(url, method, parameters);
            // First row only; null when there is no table or it is empty.
            if (dt != null && dt.Rows.Count > 0) {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// Logs in and stores the result in Token. Connection-level failures get one retry on the
        /// unversioned URL. Server errors become DataAccessLoginException.
        /// </summary>
        public void GetToken() {
            string url = "Token";
            string method = "POST";

            // Set after the first ProtocolError, NameResolutionFailure or ConnectFailure; from
            // then on every pass disables versioning before sending.
            bool isVersioningErrorTried = false;
            // With a valid cached token the body never runs, which lets the request loops call
            // GetToken before every attempt.
            while (Token == null || !Token.IsValid()) {
                // Rebuilt each pass. The username joins practice and user with "/", e.g. practice
                // "p1" and user "u1" send "p1/u1". Every value must be non-null because
                // AddParametersToForm calls ToString on each one.
                var parameters = new Dictionary<string, object>() {
                    {"grant_type", "password" },
                    {"username", Practice + "/" + User },
                    {"password", Password },
                    {"timezone", TimeZone },
                    {"device", "windows" },
                    {"os", getOperatingSystemName() },
                };

                // Strips "{version}" from BaseUrl and clears the cache, so this login and all
                // later requests go to the plain host.
                if (isVersioningErrorTried) {
                    DisableVersionedBaseUrl();
                }

                try {
                    // GetToken-type calls send the form without calling GetToken, so there is no
                    // recursion. ExecuteAsync retries a WebException only when a valid token
                    // exists, so during login it surfaces here wrapped in an AggregateException
                    // from Result.
                    Task < Token > task = ExecuteAsync< Token > (url, method, parameters, WebExecuteType.GetToken);
                    Token = task.Result;
                } catch (AggregateException ex) {

                    // Throw base exception
                    try {
                        // Rethrowing the innermost exception lets the clauses below dispatch on
                        // its real type; any other type leaves GetToken from this throw.
                        throw ex.GetBaseException();
                    } catch (DataAccessException daex) {
                        // Server-side login errors keep the original DataAccessException as the
                        // inner exception.
                        throw new DataAccessLoginException(daex.Message, daex);
                    } catch (WebException wex) {
                        // The first failure of these kinds sets the flag and loops, so the next
                        // pass tries the unversioned URL; a second one falls through to the
                        // handler.
                        if (wex.Status == WebExceptionStatus.ProtocolError || wex.Status == WebExceptionStatus.NameResolutionFailure || wex.Status == WebExceptionStatus.ConnectFailure) {
                            if (!isVersioningErrorTried) {
                                // Make a request to non versioned base url
                                isVersioningErrorTried = true;
                                continue;
                            }
                        }
                        // The handler receives the AggregateException, and returning from it
                        // repeats the login with no attempt limit. Without a handler, the bare
                        // WebException is rethrown.
                        if (WebExceptionHandler != null) {
                            WebExceptionHandler(ex);
                            continue;
                        } else {
                            throw;
                        }
                    }
                }

                // We're done!
                break;
            }
        }

        /// <summary>
        /// Json.NET turns an object target into a JObject, a JArray or a primitive, depending on
        /// the reply. An AggregateException is replaced by its first inner exception.
        /// </summary>
        public object Execute(string url, string method = "GET", Dictionary<string, object> parameters = null, WebExecuteType executeType=WebExecuteType.Default) {
            try {
                return Execute<object>(url, method, parameters, executeType);
            } catch (AggregateException ex) {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Synchronous typed call without progress or cancellation; an AggregateException is
        /// unwrapped to its first inner exception.
        /// </summary>
        public T Execute<T>(string url, string method = "GET", Dictionary<string, object> parameters = null, WebExecuteType executeType=WebExecuteType.Default) {
            try {
                return Execute<T>(url, method, parameters, executeType, null, null);
            } catch (AggregateException ex) {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Overload without progress reporting or cancellation.
        /// </summary>
        public async Task<T> ExecuteAsync<T>(string url, string method, Dictionary<string, object> parameters, WebExecuteType executeType) {            
            return await ExecuteAsync<T>(url, method, parameters, executeType, null, null).ConfigureAwait(false);
        }

        public async Task<T> ExecuteAsync<T>(string url, string method, Dictionary<string, object> parameters, WebExecuteType executeType, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            // The reply is buffered completely in memory before deserialization. The fresh stream
            // starts at 0, so the loop's truncation point is the start of the buffer.
            using (MemoryStream stream = new MemoryStream()) {
                await ExecuteAsync(url, method, parameters, executeType, stream, progress, cancellationTokenSource).ConfigureAwait(false);
                await stream.FlushAsync().ConfigureAwait(false);
                // Rewinding is required because the loop leaves the position at the end. A 204
                // reply writes nothing, so Deserialize reads an empty stream and returns null.
                stream.Seek(0, SeekOrigin.Begin);

                using (StreamReader sr = new StreamReader(stream)) {
                    JsonSerializer serializer = new JsonSerializer();
                    // PrimitiveJsonConverter decides from the URL whether its converter is needed;
                    // otherwise a plain serializer is used.
                    if (PrimitiveJsonConverter.ProcessWithCustomConverter(url)) {
                        serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings {
                            Converters = { new PrimitiveJsonConverter() }
                        });
                    }
                    // The cast happens after deserializing to typeof(T), so the JSON shape must
                    // match T.
                    return (T)serializer.Deserialize(sr, typeof(T));
                }
            }

        }

        /// <summary>
        /// Same as the typed ExecuteAsync but built on the blocking loop, so no task is waited on.
        /// </summary>
        public T Execute<T>(string url, string method, Dictionary<string, object> parameters, WebExecuteType executeType, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            using (MemoryStream stream = new MemoryStream()) {
                Execute(url, method, parameters, executeType, stream, progress, cancellationTokenSource);
                stream.Flush();
                stream.Seek(0, SeekOrigin.Begin);

                using (StreamReader sr = new StreamReader(stream)) {
                    JsonSerializer serializer = new JsonSerializer();
                    if (PrimitiveJsonConverter.ProcessWithCustomConverter(url)) {
                        serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings {
                            Converters = { new PrimitiveJsonConverter() }
                        }); 
                    }
                    return (T)serializer.Deserialize(sr, typeof(T));
                }
            }

        }

        /// <summary>
        /// Retry loop for one logical request. Each pass builds a fresh HttpWebRequest and copies
        /// the reply into stream, then either breaks on success or continues. A pass continues for
        /// a re-login, a connection retry, or a retry the handler allows.
        /// </summary>
        public async Task ExecuteAsync(string url, string method, Dictionary<string, object> parameters, WebExecuteType executeType, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            // Allows two IOException retries (values 0 and 1 pass the check), a single re-login on
            // 401, and two silent WebException retries.
            int connectionTries = 0;
            int tokenTries = 0;
            int wexTries = 0;
            int sessionDetailId = 0;
            // Where the caller's data starts; each successful pass truncates back here so a partly
            // written earlier attempt is not kept. Non-seekable streams cannot be truncated.
            long streamStart = stream.CanSeek ? stream.Position : 0;

            // Report URLs get a longer timeout, and their connection and web failures are not
            // retried.
            var isReport = url.IndexOf("Reports/") >= 0;

            while (true) {
                // Reset each pass so the catch block only closes a tracing record created in this
                // pass.
                sessionDetailId = 0;
                try {
                    var requestUrl = url;
                    // This local shadows the cached field; after DisableVersionedBaseUrl it
                    // returns the unversioned URL on the next pass.
                    string versionedBaseUrl = GetVersionedBaseUrl();
                    HttpWebRequest request = null;
                    // 100 s normally, 180 s for reports; only the Default branch applies it.
                    int timeOut = 100000;
                    if (isReport) {
                        timeOut = 180000;
                    }

                    switch (executeType) {
                        // The URL is already absolute, so the versioned base, token and parameters
                        // are all skipped.
                        case WebExecuteType.GetFromPreSignedURL:
                        case WebExecuteType.AwsDownload:
                            request = (HttpWebRequest)WebRequest.Create(url);
                            request.Method = method;
                        break;
                        case WebExecuteType.Default:
                        default:
                            // GET sends parameters in the query string; other methods send them as
                            // a JSON body.
                            if (method == "GET") {
                                AddParametersToUrl(ref requestUrl, parameters);
                            }

                            request = (HttpWebRequest)WebRequest.Create(versionedBaseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;
                            request.Timeout = timeOut;

                            // Refreshes the login only when Token is missing or invalid; a login
                            // failure is thrown from here into the catch below.
                            GetToken();
                            request.Headers.Add("Authorization", "Bearer " + Token.access_token);

                            if (method != "GET") {
                                AddParametersToBody(request, parameters);
                            }
                        break;
                        // Login request: form-encoded body and no Authorization header, because
                        // there is no token yet.
                        case WebExecuteType.GetToken:
                            request = (HttpWebRequest)WebRequest.Create(versionedBaseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;

                            AddParametersToForm(request, parameters);
                        break;
                        case WebExecuteType.Content:    
                        case WebExecuteType.Stream:
                        case WebExecuteType.Request:
                            // Only parameters whose keys do not start with "Request." go into the
                            // query string; those keys carry the body stream and its type.
                            AddParametersToUrl(ref requestUrl, parameters, true);
                            request = (HttpWebRequest)WebRequest.Create(versionedBaseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;
                            GetToken();
                            request.Headers.Add("Authorization", "Bearer " + Token.access_token);

                            request.Accept = "application/json";
                            // Writes the whole body before the response is requested; cancellation
                            // during the upload throws OperationCanceledException.
                            await AddParametersToBodyContentAsync(request, parameters, progress, cancellationTokenSource).ConfigureAwait(false);
                        break;
                    }

                    // The Content-Length reflects what was sent, which may be compressed.
                    // PN-Content-Length holds the size before compression. Either is -1 when its
                    // header is absent.
                    var uploadContentLength = Convert.ToInt32(request.Headers["Content-Length"] ?? "-1");
                    var uploadPNContentLength = Convert.ToInt32(request.Headers["PN-Content-Length"] ?? "-1");
                     
                    if (TracingClient != null) {
                        var parametersToLog = parameters;
                        // remove from params all things that will not be visible in the log
                        switch (executeType) {
                            // Login parameters include the password, so none are logged.
                            case WebExecuteType.GetToken:
                            parametersToLog = null;
                            break;
                            case WebExecuteType.Content:
                            case WebExecuteType.Stream:
                            case WebExecuteType.Request:
                            // A copy is made so that removing the body stream from the log leaves
                            // the caller's dictionary intact.
                            parametersToLog = new Dictionary<string, object>(parameters);
                            parametersToLog.Remove("Request.Content");
                            break;
                        }

                        // The returned id ties the later completion or error update to this
                        // attempt.
                        sessionDetailId = TracingClient.SessionsDetails.Insert(url, method, parametersToLog, 0, (int)executeType);
                    }

                    // The status branches below handle error statuses by reading
                    // response.StatusCode.
                    using (HttpWebResponse response = await request.GetResponseNoExceptionAsync().ConfigureAwait(false)) {
                        var downloadedContentLength = Convert.ToInt32(response.Headers["Content-Length"] ?? "-1");
                        var downloadedByteCount = 0;
                        var downloadedPNContentLength = Convert.ToInt32(response.Headers["PN-Content-Length"] ?? "-1");
                        // Presigned and download replies carry no PN-Content-Length, so
                        // Content-Length is used as the progress maximum.
                        if (executeType == WebExecuteType.GetFromPreSignedURL || executeType == WebExecuteType.AwsDownload) {
                            downloadedPNContentLength = downloadedContentLength;
                        }

                        // A 204 leaves the caller's stream untouched and goes straight to the
                        // tracing update.
                        if (response.StatusCode != HttpStatusCode.NoContent) {
                            if (response.StatusCode == HttpStatusCode.OK) {
                                int bytesRead = 0;

                                int bufferSize = 4096;
                                byte[] buffer = new byte[bufferSize];
                                // Drops bytes from an earlier attempt, e.g. with streamStart 100
                                // and 4096 bytes written before a failure, the length returns to
                                // 100.
                                if (stream.CanSeek) {
                                    stream.SetLength(streamStart);
                                    stream.Position = streamStart;
                                }
                                using (Stream responseStream = response.GetResponseStream()) {
                                    while (true) {
                                        if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested) {
                                            throw new OperationCanceledException();
                                        }

                                        // Progress is reported before each read, so the last
                                        // report comes before the final zero-byte read and equals
                                        // the total, e.g. 10000 of 10000.
                                        if (progress != null && downloadedPNContentLength > 0) {
                                            StreamProgress downloadProgress = new StreamProgress() {
                                                Minimum = 0,
                                                Maximum = downloadedPNContentLength,
                                                Value = downloadedByteCount
                                            };
                                            progress.Report(downloadProgress);
                                        }

                                        // The zero-byte read at the end still passes through
                                        // WriteAsync, which writes nothing, before the loop stops.
                                        bytesRead = await responseStream.ReadAsync(buffer, 0, bufferSize).ConfigureAwait(false);
                                        downloadedByteCount += bytesRead;
                                        await stream.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                            
                                        if (bytesRead <= 0)
                                            break;
                                    }
                                }
                            } else if (response.StatusCode == HttpStatusCode.Unauthorized && tokenTries <= 0) {
                                // Clearing Token makes GetToken log in on the next pass; a second
                                // 401 fails the tokenTries check and becomes a
                                // DataAccessException.
                                Token = null;
                                tokenTries++;
                                // continue the while loop
                                continue;
                            } else {
                                using (Stream responseStream = response.GetResponseStream()) 
                                using (StreamReader sr = new StreamReader(responseStream)){
                                    // Builds the error from the status and the reply body.
                                    DataAccessWebException webError = new DataAccessWebException(response.StatusCode, response.StatusDescription, sr);

                                    // For these two messages, a set handler is invoked and the
                                    // request is repeated. No counter limits this, so it repeats
                                    // while the server answers this way and the handler returns.
                                    if(webError.Message.Contains("Concurrent Login Exception")
                                        || webError.Message.Contains("Not Logged Exception")
                                    )
                                    {
                                        //attept to show the concurrent action mssge, if something goes wrong, then continue with the default DataAccess exeption.
                                        if (WebExceptionHandler != null) {
                                            WebExceptionHandler(webError);
                                            continue;
                                        }
                                    }

                                    // Thrown inside the try, so the catch below logs it, marks the
                                    // tracing record as failed and rethrows it; it is neither an
                                    // IO nor a web exception.
                                    throw new DataAccessException(webError.Message, webError);
                                }
                            }
                        }

                        // Only reached on success or 204; byte counts come from headers and from
                        // what was actually read.
                        if (TracingClient != null && sessionDetailId > 0) {
                            // Update the tracing record
                            TracingClient.SessionsDetails.UpdateAsCompleted(
                                sessionDetailId,
                                uploadContentLength,
                                uploadPNContentLength,
                                downloadedContentLength,
                                downloadedByteCount,          
                                response.StatusCode.ToString());
                        }
                    }
                } catch (Exception ex) {
                    // Every failure passes through here, including cancellation, login errors and
                    // DataAccessException; they are logged and traced before the retry decision.
                    logger.Error(ex, "Error while trying to execute request");

                    if (TracingClient != null && sessionDetailId > 0) {
                        // Update the tracing record
                        TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailId, 0, 0, 0, 0, "Error: " + ex.ToString(), true);
                    }

                    // An IOException, direct or as inner exception, is retried after a 2-second
                    // pause, at most twice, and never for reports.
                    if (ex is IOException || ex.InnerException is IOException) {
                        if(connectionTries <= 1 && isReport == false){
                            // Retry..
                            logger.Error(ex, "System.IO.IOException while trying to execute request. Try again in 2 seconds.");
                            connectionTries++;
                            await Task.Delay(2000).ConfigureAwait(false);
                            continue;
                        }
                    } else if (ex is WebException || ex.InnerException is WebException) {
                        // Web failures are only retried with a valid token and a handler present.
                        // During login the token is not valid yet, so the error goes back to
                        // GetToken instead.
                        if (Token != null && Token.IsValid() && WebExceptionHandler != null) {
                            if(wexTries <= 1 && isReport == false){
                                // For the first time, just retry..
                                wexTries++;
                                continue;
                            } else {
                                if(isReport == true){
                                    // Reports skip the silent retries and end here with a plain
                                    // Exception rather than the handler.
                                    throw new Exception("The report is taking more than expected, please try again.");
                                } else {
                                    // Show timeout modal
                                    WebExceptionHandler(ex);
                                    // After two silent retries, each further web failure invokes
                                    // the handler and retries again; wexTries is not reset.
                                    continue;
                                }
                            }
                        }
                    }

                    // By the way, throw it again...
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }
                // Reached only after a pass finishes without continue or throw.
                break;
            }
        }

        /// <summary>
        /// Blocking twin of ExecuteAsync with the same branches, counters and retry rules. It uses
        /// Thread.Sleep for the back-off and a do-while copy loop.
        /// </summary>
        public void Execute(string url, string method, Dictionary<string, object> parameters, WebExecuteType executeType, Stream stream, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            int connectionTries = 0;
            int tokenTries = 0;
            int wexTries = 0;
            // Truncation point for retries; writes from a failed attempt are cut back to it on the
            // next successful pass.
            long streamStart = stream.CanSeek ? stream.Position : 0;

            bool isReport = url.IndexOf("Reports/") >= 0;

            while (true) {
                int sessionDetailId = 0;
                try {
                    var requestUrl = url;
                    string baseUrl = GetVersionedBaseUrl();
                    HttpWebRequest request = null;
                    // 180 s for URLs containing "Reports/", otherwise 100 s.
                    int timeOut = isReport ? 180000 : 100000;

                    switch (executeType) {
                        case WebExecuteType.Default:
                        default:
                            if (method == "GET") {
                                AddParametersToUrl(ref requestUrl, parameters);
                            }

                            request = (HttpWebRequest)WebRequest.Create(baseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;
                            request.Timeout = timeOut;

                            GetToken();
                            request.Headers.Add("Authorization", "Bearer " + Token.access_token);

                            if (method != "GET") {
                                AddParametersToBody(request, parameters);
                            }
                        break;
                        case WebExecuteType.GetToken:
                            request = (HttpWebRequest)WebRequest.Create(baseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;

                            AddParametersToForm(request, parameters);
                        break;
                        case WebExecuteType.Content:
                        case WebExecuteType.Stream:
                        case WebExecuteType.Request:
                            AddParametersToUrl(ref requestUrl, parameters, true);
                            request = (HttpWebRequest)WebRequest.Create(baseUrl + requestUrl);
                            request.Method = method;
                            request.AutomaticDecompression = DecompressionMethods.GZip;
                            request.AllowWriteStreamBuffering = false;
                            GetToken();
                            request.Headers.Add("Authorization", "Bearer " + Token.access_token);

                            request.Accept = "application/json";
                            AddParametersToBodyContent(request, parameters, progress, cancellationTokenSource);
                        break;
                        // Absolute URL; no base, token or parameters.
                        case WebExecuteType.GetFromPreSignedURL:
                        case WebExecuteType.AwsDownload:
                            request = (HttpWebRequest)WebRequest.Create(url);
                            request.Method = method;
                        break;
                    }

                    var uploadContentLength = Convert.ToInt32(request.Headers["Content-Length"] ?? "-1");
                    var uploadPNContentLength = Convert.ToInt32(request.Headers["PN-Content-Length"] ?? "-1");

                    if (TracingClient != null) {
                        var loggedParameters = parameters;
                        // remove from params all things that will not be visible in the log
                        switch (executeType) {
                            case WebExecuteType.GetToken:
                            loggedParameters = null;
                            break;
                            case WebExecuteType.Content:
                            case WebExecuteType.Stream:
                            case WebExecuteType.Request:
                            loggedParameters = new Dictionary<string, object>(parameters);
                            loggedParameters.Remove("Request.Content");
                            break;
                        }

                        sessionDetailId = TracingClient.SessionsDetails.Insert(url, method, loggedParameters, 0, (int)executeType);
                    }

                    // A 401 or another error status is handled by the branches below rather than
                    // by the catch block.
                    using (HttpWebResponse response = request.GetResponseNoException()) {
                        var responseContentLength = Convert.ToInt32(response.Headers["Content-Length"] ?? "-1");
                        var receivedBytes = 0;
                        var responsePNContentLength = Convert.ToInt32(response.Headers["PN-Content-Length"] ?? "-1");
                        if (executeType == WebExecuteType.GetFromPreSignedURL || executeType == WebExecuteType.AwsDownload) {
                            responsePNContentLength = responseContentLength;
                        }

                        if (response.StatusCode != HttpStatusCode.NoContent) {
                            if (response.StatusCode == HttpStatusCode.OK) {
                                int chunkLength = 0;
                                int chunkSize = 4096;
                                byte[] chunk = new byte[chunkSize];
                                if (stream.CanSeek) {
                                    stream.SetLength(streamStart);
                                    stream.Position = streamStart;
                                }
                                using (Stream responseStream = response.GetResponseStream()) {
                                    // do-while: the cancellation and progress checks run before
                                    // each read, including the first one.
                                    do {
                                        if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested) {
                                            throw new OperationCanceledException();
                                        }

                                        if (progress != null && responsePNContentLength > 0) {
                                            progress.Report(new StreamProgress() {
                                                Minimum = 0,
                                                Maximum = responsePNContentLength,
                                                Value = receivedBytes
                                            });
                                        }

                                        // A read of 0 ends the loop after a write of zero bytes.
                                        chunkLength = responseStream.Read(chunk, 0, chunkSize);
                                        receivedBytes += chunkLength;
                                        stream.Write(chunk, 0, chunkLength);
                                    } while (chunkLength > 0);
                                }
                            } else if (response.StatusCode == HttpStatusCode.Unauthorized && tokenTries <= 0) {
                                // Ask for a new token and try again
                                Token = null;
                                // Only one re-login per call; a second 401 becomes a
                                // DataAccessException.
                                tokenTries++;
                                continue;
                            } else {
                                using (Stream responseStream = response.GetResponseStream())
                                using (StreamReader reader = new StreamReader(responseStream)) {
                                    DataAccessWebException webError = new DataAccessWebException(response.StatusCode, response.StatusDescription, reader);

                                    // A handler that returns makes the request repeat with no
                                    // limit on attempts.
                                    if (webError.Message.Contains("Concurrent Login Exception")
                                        || webError.Message.Contains("Not Logged Exception")) {
                                        if (WebExceptionHandler != null) {
                                            WebExceptionHandler(webError);
                                            continue;
                                        }
                                    }

                                    throw new DataAccessException(webError.Message, webError);
                                }
                            }
                        }

                        if (TracingClient != null && sessionDetailId > 0) {
                            // Update the tracing record
                            TracingClient.SessionsDetails.UpdateAsCompleted(
                                sessionDetailId,
                                uploadContentLength,
                                uploadPNContentLength,
                                responseContentLength,
                                receivedBytes,
                                response.StatusCode.ToString(),
                                false);
                        }
                    }
                } catch (Exception ex) {
                    logger.Error(ex, "Error while trying to execute request");

                    if (TracingClient != null && sessionDetailId > 0) {
                        // Update the tracing record
                        TracingClient.SessionsDetails.UpdateAsCompleted(sessionDetailId, 0, 0, 0, 0, "Error: " + ex.ToString(), true);
                    }

                    if (ex is IOException || ex.InnerException is IOException) {
                        if (connectionTries <= 1 && !isReport) {
                            logger.Error(ex, "System.IO.IOException while trying to execute request. Try again in 2 seconds.");
                            connectionTries++;
                            // Blocks the calling thread for the back-off.
                            Thread.Sleep(2000);
                            continue;
                        }
                    } else if (ex is WebException || ex.InnerException is WebException) {
                        // The conditions are the same as in the async loop: a valid token and a
                        // handler are needed, or the error is rethrown.
                        if (Token != null && Token.IsValid() && WebExceptionHandler != null) {
                            if (wexTries <= 1 && !isReport) {
                                wexTries++;
                                continue;
                            }

                            // Reports never get silent retries or the handler.
                            if (isReport) {
                                throw new Exception("The report is taking more than expected, please try again.");
                            }

                            // Show timeout modal
                            WebExceptionHandler(ex);
                            continue;
                        }
                    }

                    // Rethrows with the original stack for anything not retried above.
                    throw;
                }
                // Leaves the loop after a pass with no continue.
                break;
            }
        }

        /// <summary>
        /// Builds the URL once and caches it. DisableVersionedBaseUrl clears the cache, and the
        /// rebuild then finds no placeholder.
        /// </summary>
        private string GetVersionedBaseUrl() {
            if (versionedBaseUrl == null) {
                var version = GetVersion();
                var versionAsUrl = "-" + version.Replace(".", "-");
                this.versionedBaseUrl = BaseUrl.Replace("{version}", versionAsUrl);
            }

            return versionedBaseUrl;
        }


        /// <summary>
        /// The Version property wins when set; otherwise it is filled once and reused.
        /// </summary>
        private string GetVersion() {
            if (string.IsNullOrEmpty(Version)) {
                var assembly = Assembly.GetEntryAssembly();
                if (assembly == null) {
                    // Without an entry assembly, e.g. under ASP.NET, the version comes from the
                    // base type of the running application instance.
                    assembly = HttpContext.Current.ApplicationInstance.GetType().BaseType.Assembly; // Webpage
                }
                Version = assembly.GetName().Version.ToString();
            }

            return Version;
        }

        /// <summary>
        /// Removing the placeholder is permanent for this client: later rebuilds of
        /// versionedBaseUrl yield the plain host.
        /// </summary>
        private void DisableVersionedBaseUrl() {
            BaseUrl = BaseUrl.Replace("{version}", "");
            versionedBaseUrl = null;
        }

        /// <summary>
        /// Appends the parameters to url as a query string. Keys lose any "?" and both keys and
        /// values are escaped.
        /// </summary>
        private void AddParametersToUrl(ref string url, Dictionary<string, object> parameters, bool ignoreRequestParameters = false) {
            // "?" is added even with no parameters, so "Items" becomes "Items?".
            string urlPayload = "?";

            if (parameters != null) {

                foreach (var p in parameters) {
                    // Don't send to url the request content and header info
                    if(ignoreRequestParameters && p.Key.StartsWith("Request."))
                        continue;

                    // Keys lose "?", e.g. "id?" becomes "id". Without "?", two keys like "id" and
                    // "id?" both become "id" and are both sent.
                    var key = Uri.EscapeDataString(p.Key.Replace("?", ""));
                    // A null value is sent as an empty string, e.g. "note=&".
                    var value = Uri.EscapeDataString((p.Value == null ? "" : p.Value).ToString());

                    // to Fix bug: Dates on diferents cultures not is compatibles with Serlijation Moment. 
                    if (Thread.CurrentThread.CurrentCulture.Name.ToLower() != "en-us" && (p.Value != null && p.Value.GetType().Name.ToLower() == "datetime")) {
                        // Under non-en-US cultures, DateTime values are written in en-US general
                        // format (M/d/yyyy h:mm:ss tt), matching what an en-US culture produces
                        // anyway.
                        CultureInfo cultureDefault = new CultureInfo("en-US");
                        value = Uri.EscapeDataString(Convert.ToDateTime(p.Value).ToString("G", cultureDefault));
                    }

                    // Each pair ends with "&", so {id=5, q="a b"} gives "?id=5&q=a%20b&".
                    urlPayload += String.Format("{0}={1}&", key, value);
                }
            }

            url = url + urlPayload;
        }

        /// <summary>
        /// Sends the parameters as one JSON object; null or empty parameters send "{}".
        /// </summary>
        private void AddParametersToBody(HttpWebRequest request, Dictionary<string, object> parameters) {
            var bodyParameters = new Dictionary<string, object>();
            if (parameters != null) {

                foreach (var p in parameters) {
                    var value = p.Value;
                    // DateTime values get Unspecified kind so Json.NET writes them with no "Z" or
                    // offset, and the server reads the local clock time as given.
                    if (value is DateTime) {
                        // Avoid detect timezone locale on the bodyContent
                        value = DateTime.SpecifyKind(Convert.ToDateTime(value), DateTimeKind.Unspecified);
                    }
                    // Dictionary.Add throws ArgumentException when stripping "?" makes two keys
                    // equal, e.g. "id" and "id?".
                    bodyParameters.Add(p.Key.Replace("?", ""), value);
                }
            }

            // Json.NET serializes a dictionary as an object whose members are its keys.
            var body = JsonConvert.SerializeObject(bodyParameters);
            // Adds PN-Content-Length before any compression; "{}" is 2 bytes, so it is sent
            // uncompressed.
            var bytes = compressRequestBytes(request, Encoding.UTF8.GetBytes(body));

            request.ContentType = "application/json";
            request.ContentLength = bytes.Length;

            using (Stream stream = request.GetRequestStream()) {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Builds "key=value" pairs joined by "&amp;", e.g.
        /// "grant_type=password&amp;username=p1%2fu1". A null value throws from ToString.
        /// </summary>
        private void AddParametersToForm(HttpWebRequest request, Dictionary<string, object> parameters) {
            var payload = "";
            if (parameters != null) {
                foreach (var p in parameters) {
                    var key = HttpUtility.UrlEncode(p.Key);
                    var value = HttpUtility.UrlEncode(p.Value.ToString());

                    if(payload.Length > 0) {
                        payload += "&";
                    }

                    payload += string.Format("{0}={1}", key, value);
                }
            }

            // UrlEncode output is ASCII, so the ASCII encoding loses nothing; a payload over 1024
            // bytes is gzipped.
            var bytes = compressRequestBytes(request, Encoding.ASCII.GetBytes(payload));

            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = bytes.Length;

            using (Stream stream = request.GetRequestStream()) {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Streams the caller's content to the request body, compressing it when
        /// compressRequestStream decides to. It does nothing without "Request.Content" and needs a
        /// non-null parameters dictionary.
        /// </summary>
        private async Task AddParametersToBodyContentAsync(HttpWebRequest request, Dictionary<string, object> parameters, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            // Without a content entry no body is written and ContentLength stays unset.
            if (parameters.ContainsKey("Request.Content")) {

                if (parameters.ContainsKey("Request.ContentType")) {
                    request.ContentType = Convert.ToString(parameters["Request.ContentType"]);
                }

                // An extension overrides an explicit content type, e.g. "pdf" maps through
                // MimeMapping to "application/pdf".
                if (parameters.ContainsKey("Request.ContentType.Extension")) {
                    request.ContentType = MimeMapping.GetMimeMapping("file." + parameters["Request.ContentType.Extension"]?.ToString());
                }

                // The using block disposes only a compressed copy, so the caller's content stream
                // stays open and is rewound for each attempt.
                Stream content = (Stream)parameters["Request.Content"];
                // The content must be seekable and is read from 0 on every attempt.
                content.Seek(0, SeekOrigin.Begin);
                Stream stream = compressRequestStream(request, content);
                using (stream == content ? null : stream) {
                    request.ContentLength = stream.Length;

                    // Progress uses the size actually sent, which is the compressed size when gzip
                    // applies.
                    int contentLength = (int) request.ContentLength;
                    int readBytes = 0;
                    int bufferSize = 0;
                    int bufferMaxSize = 2048;

                    byte[] buffer = new byte[bufferMaxSize];

                    using (Stream requestStream = request.GetRequestStream()) {
                        while (true) {
                            if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested) {
                                throw new OperationCanceledException();
                            }

                            // Reported before each read, so the final report equals the total.
                            if (progress != null && contentLength > 0) {
                                StreamProgress streamProgress = new StreamProgress() {
                                    Minimum = 0,
                                    Maximum = contentLength,
                                    Value = readBytes
                                };
                                progress.Report(streamProgress);
                            }

                            // A read of 0 marks the end; the zero-byte write before the break
                            // sends nothing.
                            bufferSize = await stream.ReadAsync(buffer, 0, bufferMaxSize).ConfigureAwait(false);

                            readBytes += bufferSize;
                            await requestStream.WriteAsync(buffer, 0, bufferSize).ConfigureAwait(false);
                        
                            if (bufferSize <= 0)
                                break;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Blocking twin of AddParametersToBodyContentAsync with the same content-type, compression
        /// and progress rules.
        /// </summary>
        private void AddParametersToBodyContent(HttpWebRequest request, Dictionary<string, object> parameters, IProgress<StreamProgress> progress, CancellationTokenSource cancellationTokenSource) {
            if (parameters.ContainsKey("Request.Content")) {

                if (parameters.ContainsKey("Request.ContentType")) {
                    request.ContentType = Convert.ToString(parameters["Request.ContentType"]);
                }

                if (parameters.ContainsKey("Request.ContentType.Extension")) {
                    request.ContentType = MimeMapping.GetMimeMapping("file." + parameters["Request.ContentType.Extension"]?.ToString());
                }

                Stream content = (Stream)parameters["Request.Content"];
                // Rewinding here makes each retry send the full content again.
                content.Seek(0, SeekOrigin.Begin);
                Stream stream = compressRequestStream(request, content);
                // Disposes only a compressed copy; the caller's stream stays open.
                using (stream == content ? null : stream) {
                    request.ContentLength = stream.Length;

                    int contentLength = (int)request.ContentLength;
                    int readBytes = 0;
                    int bufferSize = 0;
                    int bufferMaxSize = 2048;

                    byte[] buffer = new byte[bufferMaxSize];

                    using (Stream requestStream = request.GetRequestStream()) {
                        while (true) {
                            if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested) {
                                throw new OperationCanceledException();
                            }

                            if (progress != null && contentLength > 0) {
                                StreamProgress streamProgress = new StreamProgress() {
                                    Minimum = 0,
                                    Maximum = contentLength,
                                    Value = readBytes
                                };
                                progress.Report(streamProgress);
                            }

                            bufferSize = stream.Read(buffer, 0, bufferMaxSize);

                            readBytes += bufferSize;
                            requestStream.Write(buffer, 0, bufferSize);

                            if (bufferSize <= 0)
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Records the uncompressed size in PN-Content-Length and gzips payloads over 1024 bytes,
        /// e.g. 1025 bytes is compressed and 1024 is not.
        /// </summary>
        private byte[] compressRequestBytes(HttpWebRequest request, byte[] bytes) {
            request.Headers.Add("PN-Content-Length", bytes.Length.ToString());

            if (bytes.Length > 1024) {
                request.Headers.Add("Content-Encoding", "gzip");
                using (MemoryStream outStream = new MemoryStream()) {
                    // The GZipStream is disposed before ToArray so its trailing data reaches
                    // outStream; ToArray still works after the MemoryStream is closed.
                    using (GZipStream gz = new GZipStream(outStream, CompressionMode.Compress)) {
                        gz.Write(bytes, 0, bytes.Length);
                    }
                    return outStream.ToArray();
                }
            }

            return bytes;
        }

        /// <summary>
        /// Returns either the original stream or a rewound gzip copy in a new MemoryStream, adding
        /// PN-Content-Length with the full original length.
        /// </summary>
        private Stream compressRequestStream(HttpWebRequest request, Stream stream) {
            request.Headers.Add("PN-Content-Length", stream.Length.ToString());

            // When content over 1024 bytes is considered, request.ContentType must be non-null,
            // because Contains is called on it.
            if (stream.Length > 1024) {
                string contentType = request.ContentType;

                // Media and archive types are sent as they are; e.g. "image/png" or
                // "application/zip" skip gzip.
                if (contentType.Contains("image") == false
                    && contentType.Contains("video") == false
                    && contentType.Contains("compressed") == false
                    && contentType.Contains("zip") == false
                 ) {

                    request.Headers.Add("Content-Encoding", "gzip");
                    var output = new MemoryStream();
                    // leaveOpen keeps output usable after disposing the GZipStream writes the gzip
                    // trailer; CopyTo reads from the current position, which the caller set to 0.
                    using (GZipStream gz = new GZipStream(output, CompressionMode.Compress, true)) {
                        stream.CopyTo(gz);
                    }
                    // Rewound so the upload loop reads the compressed bytes from the start and
                    // Length gives the compressed size.
                    output.Seek(0, SeekOrigin.Begin);

                    return output;
                }
            }

            // Returned unchanged for small or already compressed content; the caller compares by
            // reference to avoid disposing it.
            return stream;
        }

        private string getOperatingSystemName() {
            // Asks WMI for the Windows caption. "Unknown" is sent when no row or caption comes
            // back; where there is no WMI (Mono), the runtime's OS version string is sent.
            try {
                return new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().
                    Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault()?.ToString() ?? "Unknown";
            } catch (Exception) {
                return Environment.OSVersion.VersionString;
            }
        }

        /// <summary>
        /// Closes the tracing session only when a positive sessionId exists; requests themselves
        /// hold nothing open between calls.
        /// </summary>
        virtual public void Dispose() {
            if (TracingClient != null && sessionId > 0) {
                // Update the tracing record
                TracingClient.Sessions.UpdateAsCompleted(sessionId);
            }
        }
    }
}
