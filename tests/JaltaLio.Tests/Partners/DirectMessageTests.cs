/*
 * Tests the download of Direct messages into incoming care summaries against a local fake Direct
 * message service. The fake's address is stored for the cloud and registered as a client endpoint.
 * A MIME message with one attachment is delivered to the fake, listed for the logged user and
 * downloaded into storage. The test then checks that the message is gone from the fake's mailbox.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class DirectMessageTests : PracticeJobTest
    {
        /// <summary>
        /// Not readonly because it is assigned inside the lambda run on the other thread, which C#
        /// allows only for writable fields.
        /// </summary>
        PartnerServices.DirectMessageService service;

        public DirectMessageTests() : base("t031d")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SetAppSettings("DirectMessageServiceFolder=" + Path.Combine(folder, "direct"));
            // Mono's service host leaves an ambient transaction on the thread that opens it: it is opened on one of its own.
            var thread = new System.Threading.Thread(() => service = new PartnerServices.DirectMessageService(port));
            thread.Start();
            // Join waits until the service exists, so the field is set before the lines below read
            // its address.
            thread.Join();
            client.JaltaLioCloud.UpdateDirectMessageService(service.Address.ToString());
            // Adds a client endpoint of this name and contract when the configuration has none,
            // with a placeholder address.
            CloudEndpoints.Ensure("DirectMessageService", "DirectMessageService.IDirectMessageService");
        }

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        [Fact]
        public void AMessageIsListedStoredAsACareSummaryAndRemoved()
        {
            var mail = new MimeKit.MimeMessage();
            mail.From.Add(MimeKit.MailboxAddress.Parse("dr.lee@direct.clinic.test"));
            mail.To.Add(MimeKit.MailboxAddress.Parse("admin@direct.demo.test"));
            mail.Subject = "Referral summary";
            var body = new MimeKit.BodyBuilder { TextBody = "Care summary attached." };
            body.Attachments.Add("summary.xml", new Byte[] { 60, 97, 47, 62 }, new MimeKit.ContentType("application", "xml"));
            mail.Body = body.ToMessageBody();
            Byte[] bytes;
            // The whole MIME text as bytes is what the fake receives, and it is what storage must
            // later hold byte for byte.
            using (var stream = new MemoryStream()) { mail.WriteTo(stream); bytes = stream.ToArray(); }
            var id = service.Deliver(bytes);

            client.IncomingCareSummaries.DownloadDirectMessagesList(client.LoggedUserId, "admin@direct.demo.test");
            var row = client.IncomingCareSummaries.GetByUserForListView(client.LoggedUserId).Tables[0].Rows.Cast<DataRow>().Single();
            // The count is 1: of the text body and the one attached file, only the file is
            // counted.
            Assert.Equal(new Object[] { id, "dr.lee@direct.clinic.test", "Referral summary", 1 },
                new[] { Convert.ToInt32(row["ExternalId"]), row["From"], row["Subject"], Convert.ToInt32(row["AttachmentCount"]) });
            var storageId = client.IncomingCareSummaries.DownloadDirectMailMessage(Convert.ToInt32(row["IncomingCareSummaryId"]), id);

            Assert.Equal(bytes, client.Storage.Download(storageId));
            // Downloading removes the message from the fake's mailbox, so a second download of
            // that id fails with the fake's message.
            Assert.Empty(service.GetToAll("admin@direct.demo.test"));
            Assert.Contains("There is no message " + id, Assert.ThrowsAny<Exception>(() => client.IncomingCareSummaries.DownloadDirectMailMessage(id)).Message);
        }
    }
}
