/*
 * Runs an HttpListener on a free loopback port and serves it from a background thread. Requests
 * ending in /Token get a fresh numbered token. Every other request gets the next status and body
 * that the test queued beforehand. Each request is logged as its method, raw URL, Authorization
 * header and body, so tests can assert on the exact wire format, the order of calls and the number
 * of tokens issued. xUnit makes a new instance for each test, so the listener, log, queue and
 * counter belong to that one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using Xunit;

namespace JaltaLio.Tests.Web
{
    // JaltaLio.DataAccess.Web.Common (and JaltaLio.DataAccess.Web's sign-in) against a listener on this machine: the token request, URL and body
    // building, one new token on a 401, and error statuses mapped to the data-access exceptions.
    public class DataAccessBaseClientTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<String> requests = new List<String>();
        /// <summary>
        /// Answers are used in order. Each test queues exactly the answers its non-token calls
        /// need.
        /// </summary>
        readonly Queue<Tuple<Int32, String>> answers = new Queue<Tuple<Int32, String>>();
        /// <summary>
        /// Version "1.2" fills the {version} placeholder as "-1-2", as the logged URLs show.
        /// </summary>
        readonly DataAccessBaseClient client = new DataAccessBaseClient { Practice = "clinic1", User = "user1", Password = "pw", TimeZone = "UTC", Version = "1.2" };
        /// <summary>
        /// Counts the tokens issued. It also numbers them: t1, t2 and so on.
        /// </summary>
        Int32 tokens;

        public DataAccessBaseClientTests()
        {
            // The free port is found by binding to port 0 and releasing it before the listener
            // takes it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            client.BaseUrl = "http://127.0.0.1:" + port + "/api{version}/";
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                String body = new StreamReader(context.Request.InputStream).ReadToEnd();
                Tuple<Int32, String> answer;
                // The log, the token counter and the answer queue are changed together under one
                // lock.
                lock (requests)
                {
                    requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + context.Request.Headers["Authorization"] + " " + body);
                    if (context.Request.RawUrl.EndsWith("/Token"))
                        answer = Tuple.Create(200, "{\"access_token\":\"t" + (++tokens) + "\",\"expires_in\":3600,\"userId\":5,\"practiceId\":7,\"practiceMembershipUserName\":\"m7\"}");
                    else
                        answer = answers.Dequeue();
                }
                var bytes = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.StatusCode = answer.Item1;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response sends it and ends the request.
                context.Response.Close();
            }
        }

        [Fact]
        public void ANewTokenIsTakenOnceOn401AndParametersGoIntoQueryOrBody()
        {
            // The first call gets 401 and then 7 on its retry. The second call gets the text null.
            answers.Enqueue(Tuple.Create(401, ""));
            answers.Enqueue(Tuple.Create(200, "7"));
            answers.Enqueue(Tuple.Create(200, "null"));

            // Trace: request 0 asks for token t1, request 1 is the GET with t1 and gets 401,
            // request 2 asks for t2, request 3 retries with t2 and gets 7, request 4 is the POST.
            // Both GET parameters go into the query, with or without a leading "?".
            Assert.Equal(7, client.Execute<Int32>("Items/GetCount", "GET", new Dictionary<String, Object> { { "?nId", 1 }, { "strName", "a b" } }));
            // For the POST, the "?"-prefixed parameter goes into the JSON body. The text null
            // reads as 0.
            Assert.Equal(0, client.Execute<Int32>("Items", "POST", new Dictionary<String, Object> { { "?strName", "x" } }, WebExecuteType.ExecuteScalar));

            // The token request is form-encoded, with the username written as practice/user and
            // the slash encoded. Two spaces appear because it has no Authorization header.
            Assert.StartsWith("POST /api-1-2/Token  grant_type=password&username=clinic1%2fuser1&password=pw&timezone=UTC&device=windows&os=", requests[0]);
            // The space is encoded as %20, and the query ends with "&".
            Assert.Equal("GET /api-1-2/Items/GetCount?nId=1&strName=a%20b& Bearer t1 ", requests[1]);
            Assert.Equal("GET /api-1-2/Items/GetCount?nId=1&strName=a%20b& Bearer t2 ", requests[3]);
            Assert.Equal("POST /api-1-2/Items Bearer t2 {\"strName\":\"x\"}", requests[4]);
            Assert.Equal(5, client.Token.userId);
        }

        [Fact]
        public void ErrorStatusesBecomeDataAccessExceptionsWithTheServiceMessage()
        {
            answers.Enqueue(Tuple.Create(500, "{\"Message\":\"An error has occurred.\",\"ExceptionMessage\":\"Item not found\"}"));
            answers.Enqueue(Tuple.Create(401, ""));
            answers.Enqueue(Tuple.Create(401, "{\"Message\":\"Authorization has been denied for this request.\"}"));

            // For a 500, ExceptionMessage from the JSON becomes the exception's message.
            Assert.Equal("Item not found", Assert.Throws<DataAccessException>(() => client.Execute("Items/GetById", "GET", null)).Message);
            // A 401 gets one new token and one retry. A second 401 is not retried, and its Message
            // is used.
            Assert.Equal("Authorization has been denied for this request.", Assert.Throws<DataAccessException>(() => client.Execute("Items", "PUT", null)).Message);
            // Tokens: the first on the first call, the second after the 401.
            Assert.Equal(2, tokens);
        }

        [Fact]
        public void LoginSignsInUnderMonoAndTakesTheIdsFromTheToken()
        {
            // The web client points at the same listener.
            var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = client.BaseUrl, Version = "1.2" };
            web.Login("clinic1", "user1", "pw");

            // The timezone and os values must not be empty.
            Assert.Matches("&timezone=[^&]+&device=windows&os=[^&]+$", requests[0]);
            Assert.Equal(5, web.LoggedUserId);
            Assert.Equal(7, web.LoggedPracticeId);
            Assert.Equal("m7", web.LoggedPracticeMembershipUserName);
        }

        [Fact]
        public void LoginReportsASuccessfulSignIn()
        {
            var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = client.BaseUrl, Version = "1.2" };

            Assert.True(web.Login("clinic1", "user1", "pw"));
        }

        [Fact]
        public void APatientFromTheImagingIntegrationIsPostedWithItsDetailsInTheBody()
        {
            var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = client.BaseUrl, Version = "1.2" };
            web.Login("clinic1", "user1", "pw");
            answers.Enqueue(Tuple.Create(200, "{\"Result\":[{\"PatientId\":9,\"HasPicture\":false}]}"));

            // The first row of the Result array comes back, with PatientId 9.
            Assert.Equal(9, Convert.ToInt32(web.Patients.AddOrUpdateFromCanfield(0, "Doe", "Jane", "", new DateTime(1980, 2, 15), "F", "", "123-45-6789", true, false, "", "", "", "", "", "", "", "C1")["PatientId"]));
            Assert.StartsWith("POST /api-1-2/Patients/AddOrUpdateFromCanfield Bearer t1 {", requests[1]);
            // Details travel in the JSON body of the POST, not in the URL.
            Assert.Contains("\"strSSN\":\"123-45-6789\"", requests[1]);
        }

        [Fact]
        public void APasswordCheckSendsThePasswordInTheBody()
        {
            var web = new JaltaLio.DataAccess.Web.DataAccessClient { BaseUrl = client.BaseUrl, Version = "1.2" };
            web.Login("clinic1", "user1", "pw");
            answers.Enqueue(Tuple.Create(200, "true"));

            Assert.True(web.Users.IsPasswordValid("S3cret!"));
            // The endpoint name differs from the method name. The password goes in the JSON body,
            // not in the URL.
            Assert.Equal("POST /api-1-2/Users/IsValidatePassword Bearer t1 {\"strPassword\":\"S3cret!\"}", requests[1]);
        }

        [Fact]
        public void AContentUploadIsSentAgainWholeAfterA401()
        {
            answers.Enqueue(Tuple.Create(401, ""));
            answers.Enqueue(Tuple.Create(204, ""));

            using (var content = new MemoryStream(Encoding.UTF8.GetBytes("scan")))
                client.Execute("Storage/UploadToStream", "PUT", new Dictionary<String, Object> { { "nStorageId", 3 }, { "Request.Content", content }, { "Request.ContentType.Extension", "txt" } }, WebExecuteType.Content);

            Assert.Equal("PUT /api-1-2/Storage/UploadToStream?nStorageId=3& Bearer t1 scan", requests[1]);
            // The retry after the 401 sends the whole content "scan" again with the new token.
            Assert.Equal("PUT /api-1-2/Storage/UploadToStream?nStorageId=3& Bearer t2 scan", requests[3]);
        }

        public void Dispose()
        {
            // Closing the listener makes Serve's GetContext throw, which stops the thread.
            listener.Close();
        }
    }
}
