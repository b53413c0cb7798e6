/*
 * Tests prescription renewals against a local fake of the NewCrop update service, started on its
 * own thread and registered as the Update1Soap endpoint at the fake's address. Shared prescribing
 * data is loaded from a SQL script, and a pharmacy's renewal request for patient 100 is downloaded
 * as a pending message. The tests answer the request by approving or denying it. They then check
 * the refill response codes, the renewal report row and which download URL is returned as the
 * latest.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    [Collection("service databases")]
    public class PrescribeRenewalTests : PracticeJobTest
    {
        NewCropWebServices.Update1 service;

        public PrescribeRenewalTests() : base("t031p", "membership", "prescribeservice")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Mono's service host leaves an ambient transaction on the thread that opens it: it is opened on one of its own.
            var thread = new System.Threading.Thread(() => service = new NewCropWebServices.Update1(port, NewCrop.PartnerName, NewCrop.Name, NewCrop.Password));
            thread.Start();
            thread.Join();
            // Passing the address makes Ensure replace an existing endpoint of this name whose
            // address differs.
            CloudEndpoints.Ensure("Update1Soap", "NewCropUpdate1.Update1Soap", service.Address);
            // The placeholder becomes the shared tables' schema name and a dot, so the script's
            // shared-table names are qualified before it runs on the demo database.
            Database.Run(Data().Replace("{SharedTablesPrefix}", "t031p_sharedtables."), "t031p_demo");
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at compile time; the script lies in the
        /// sibling DatabaseMoreJobs folder.
        /// </summary>
        static String Data([CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "DatabaseMoreJobs", "prescribe-data.sql"));

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        /// <summary>A renewal request of the pharmacy for a prescription written for patient 100, downloaded as a pending message.</summary>
        String RenewalRequest()
        {
            var request = client.RXOrderXmlRequests.InsertPrescriptionScript(1, 1, 100);
            service.RequestRenewal(service.Compose(request["Script"].ToString(), "Amoxicillin 500 mg", "30", "1", "1 daily"));
            Assert.True(client.Prescriptions.DownloadRefillRequest());
            // Tag5 of the single pending message carries the request guid that the tests answer
            // and look up.
            return Convert.ToString(client.PendingPrescriptionMessages.GetByUserId().Tables[0].Rows.Cast<DataRow>().Single()["Tag5"]);
        }

        [Fact]
        public void AnApprovedRenewalIsDownloadedAsTheRenewalPrescriptionOfItsRequest()
        {
            var guid = RenewalRequest();
            // Before any response has been composed, the download reports an empty response.
            Assert.Equal((Int32)DownloadPatientRefillRequestResponse.REFILL_RESPONSE_EMPTY, client.Prescriptions.DownloadRefillRequest(100, guid));
            var script = client.RXOrderXmlRequests.InsertRefillResponseNewCropScript(1, 1, 100, guid)["Script"].ToString();
            // Compose returns the renewal prescription's guid, which the report row must later
            // link to the request guid.
            var renewal = service.Compose(script, null, null, "2", null, "approve");

            Assert.Equal((Int32)DownloadPatientRefillRequestResponse.MEDICATION_NOT_ADDED, client.Prescriptions.DownloadRefillRequest(100, guid));
            Assert.Equal(new Object[] { "A", renewal }, new[] { client.Prescribe.GetRefillRequestStatus(guid)["ResponseCode"], client.Prescribe.GetRefillRequestStatus(guid)["PrescriptionGuid"] });
            var report = client.Prescribe.GetPrescriptions(DateTime.Today).Rows.Cast<DataRow>().Single(r => (String)r["Type"] == "Renewal");
            Assert.Equal(new[] { renewal, guid }, new[] { report["PrescriptionGuid"], report["RefillRequestGuid"] });
            // Once the request is answered, no pending message remains and no further request can
            // be downloaded.
            Assert.Empty(client.PendingPrescriptionMessages.GetByUserId().Tables[0].Rows);
            Assert.False(client.Prescriptions.DownloadRefillRequest());
        }

        [Fact]
        public void ADeniedRenewalIsNotAcceptedAndTheLatestDownloadIsRead()
        {
            var guid = RenewalRequest();
            service.Compose(client.RXOrderXmlRequests.InsertRefillResponseNewCropScript(1, 1, 100, guid)["Script"].ToString(), null, null, null, null, "deny");
            // A denied response is reported as not accepted.
            Assert.Equal((Int32)DownloadPatientRefillRequestResponse.REFILL_RESPONSE_NOT_ACCEPTED, client.Prescriptions.DownloadRefillRequest(100, guid));

            // With nothing published yet for account 1, asking for the latest download throws.
            Assert.Throws<NewCropException>(() => client.NewCrop.GetMostRecentDownloadUrl(1, out String none, out String noDate));
            service.PublishDownload(1, "http://127.0.0.1/downloads/1/old.zip", new DateTime(2026, 1, 5));
            service.PublishDownload(1, "http://127.0.0.1/downloads/1/new.zip", new DateTime(2026, 2, 3));
            // Of the two published downloads, the later-dated one is returned, with its date as
            // eight digits of year, month and day.
            client.NewCrop.GetMostRecentDownloadUrl(1, out String url, out String date);
            Assert.Equal(new[] { "http://127.0.0.1/downloads/1/new.zip", "20260203" }, new[] { url, date });
        }
    }
}
