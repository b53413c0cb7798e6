using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JaltaLio.DataAccess.Cache;
using Xunit;

namespace JaltaLio.Tests.Cache
{
    // JaltaLio.DataAccess.Cache over the HTTP back end against a listener on this machine: the CacheClient set on the
    // client keeps AllergyTypes in memory and on disk, and reads it again when the server's
    // DataSetCaching stamp for it moves on.
    public class CacheClientTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly JaltaLio.DataAccess.Web.DataAccessClient client = new JaltaLio.DataAccess.Web.DataAccessClient { Version = "1" };
        readonly String name = "tests-" + Guid.NewGuid().ToString("N");
        String rows = "{\"AllergyTypeId\":1,\"Code\":\"PEN\",\"Description\":\"Penicillin\",\"Disabled\":false},{\"AllergyTypeId\":2,\"Code\":\"LTX\",\"Description\":\"Latex\",\"Disabled\":false}";
        String stamp = "2026-01-01T10:00:00";
        Int32 reads;

        public CacheClientTests()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            client.BaseUrl = "http://127.0.0.1:" + port + "/api{version}/";
            client.Login("clinic1", "user1", "pw");
            client.CacheClient = new CacheClient(client) { Name = name };
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                var path = context.Request.Url.AbsolutePath;
                String answer;
                if (path.EndsWith("/Token")) answer = "{\"access_token\":\"t\",\"expires_in\":3600,\"userId\":5,\"practiceId\":7}";
                else if (path.EndsWith("/GetServerLastModifiedByName")) answer = "\"" + stamp + "\"";
                else if (path.EndsWith("/DataSetCaching")) answer = "{\"Table\":[{\"DataSetName\":\"AllergyTypes\",\"LastModified\":\"" + stamp + "\"}]}";
                else if (path.EndsWith("/AllergyTypes")) { reads++; answer = "{\"Table\":[" + rows + "]}"; }
                else answer = "file " + context.Request.Url.Query;
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        void ServerChange(String row, String newStamp)
        {
            rows += "," + row;
            stamp = newStamp;
        }

        [Fact]
        public void AllergyTypesAreReadOnceFoundByIdCodeAndDescriptionAndReadAgainAfterAServerChange()
        {
            Assert.Equal(1, client.AllergyTypes.GetIdByCode("PEN"));
            Assert.Equal("Latex", client.AllergyTypes.GetDescriptionById(2));
            Assert.Equal(2, client.AllergyTypes.GetIdByDescription("Latex"));
            Assert.Null(client.AllergyTypes.GetById(3));
            Assert.Equal(1, reads);

            ServerChange("{\"AllergyTypeId\":3,\"Code\":\"SUL\",\"Description\":\"Sulfa\",\"Disabled\":false}", stamp);
            client.CacheClient.ClearCacheIfNeeded(client.DataSetCaching.Get().Tables[0], "AllergyTypes");
            Assert.Equal(0, client.AllergyTypes.GetIdByCode("SUL"));

            stamp = "2026-01-01T10:05:00";
            client.CacheClient.ClearCacheIfNeeded(client.DataSetCaching.Get().Tables[0], "AllergyTypes");
            Assert.Equal(3, client.AllergyTypes.GetIdByCode("SUL"));
            Assert.Equal(2, reads);
        }

        [Fact]
        public void ARestartedClientTakesTheTableFromDiskUntilTheServerStampIsNewer()
        {
            client.AllergyTypes.GetIdByCode("PEN");
            client.CacheClient.Dispose();
            client.CacheClient = new CacheClient(client) { Name = name };
            Assert.Equal(2, client.AllergyTypes.GetIdByDescription("Latex"));
            Assert.Equal(1, reads);

            ServerChange("{\"AllergyTypeId\":3,\"Code\":\"SUL\",\"Description\":\"Sulfa\",\"Disabled\":false}", "2026-01-01T10:05:00");
            client.CacheClient.Dispose();
            client.CacheClient = new CacheClient(client) { Name = name };
            Assert.Equal("Sulfa", client.AllergyTypes.GetDescriptionById(3));
            Assert.Equal(2, reads);
        }

        [Fact]
        public void AnEncryptedLocalCopyGivesBackTheDownloadedBytes()
        {
            ((CacheClient)client.CacheClient).StorageEncryptionEnabled = true;
            var table = new DataTable();
            table.Columns.Add("Id", typeof(Int32));
            table.Columns.Add("Path", typeof(String));
            table.Columns.Add("Timestamp", typeof(DateTime));
            var row = table.Rows.Add(4, "docs/a.txt", new DateTime(2026, 1, 1));

            var downloaded = client.Storage.DownloadBytes(row);
            Assert.StartsWith("file ?nStorageId=4", Encoding.UTF8.GetString(downloaded));
            Assert.NotEqual(downloaded, File.ReadAllBytes(Directory.GetFiles(client.Storage.GetLocalDirectory("docs"))[0]));
            Assert.Equal(downloaded, client.Storage.DownloadBytes(row));
        }

        public void Dispose()
        {
            JaltaLioAES._encryptionEnabled = false;
            listener.Close();
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaltaLio");
            foreach (var directory in new[] { name, name + "_cache" })
                if (Directory.Exists(Path.Combine(root, directory))) Directory.Delete(Path.Combine(root, directory), true);
        }
    }
}
