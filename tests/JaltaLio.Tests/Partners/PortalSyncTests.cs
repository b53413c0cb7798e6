/*
 * Tests the two-way patient sync with the patient portal against two local fakes: a SOAP sync
 * service started on its own thread and a REST auto-sync API. The constructor writes the auto-sync
 * user's parameters as files and sets the environment prefix that matches their folder. It creates
 * the portal account and a message server with the same user and password, then stores the
 * portal's member id for the practice. The test sends patient 7 to the portal, changes the record
 * online, downloads it back and requests a password reset.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    [Collection("service databases")]
    public class PortalSyncTests : PracticeJobTest
    {
        /// <summary>
        /// Assigned inside the thread's lambda, so it cannot be readonly.
        /// </summary>
        PartnerServices.MyJaltaLioSyncService portal;
        readonly PartnerServices.MyJaltaLioAutoSyncService api;
        readonly Int32 practiceId, serverId;

        public PortalSyncTests() : base("t031y", "membership")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The auto-sync user of the portal, as the deployment's parameters hold it.
            var parameters = Path.Combine(folder, "ssm");
            Directory.CreateDirectory(Path.Combine(parameters, "pn-myjaltalio", "test", "MyJaltaLioAutoSync"));
            // Each entry is split at '=': the part before names the file and the part after is its
            // content, so User=autosync gives a file User holding autosync.
            foreach (var parameter in new[] { "User=autosync", "Password=secret", "PracticeId=1" })
                File.WriteAllText(Path.Combine(parameters, "pn-myjaltalio", "test", "MyJaltaLioAutoSync", parameter.Split('=')[0]), parameter.Split('=')[1]);
            // The prefix test matches the folder of the parameter files written above.
            SetAppSettings("JaltaLio.EnvironmentPreffix=test", "JaltaLio.RegionID=us-east-1", "SimpleSystemsManagementFolder=" + parameters, "MyJaltaLioSyncServiceFolder=" + Path.Combine(folder, "portal"),
                "MyJaltaLioAutoSyncServiceFolder=" + Path.Combine(folder, "autosync"));
            // A key is set only when neither the environment variable nor the configuration gives
            // one, so an existing key is kept.
            if (Environment.GetEnvironmentVariable("JALTALIO_CRYPTO_KEY") == null && ConfigurationManager.AppSettings["JaltaLio.CryptoKey"] == null) SetAppSettings("JaltaLio.CryptoKey=t031y");
            // Mono's service host leaves an ambient transaction on the thread that opens it: it is opened on one of its own.
            var thread = new System.Threading.Thread(() => portal = new PartnerServices.MyJaltaLioSyncService(port));
            thread.Start();
            thread.Join();
            // The fake API takes the same user, password and practice id that the parameter files
            // hold.
            api = new PartnerServices.MyJaltaLioAutoSyncService(ConfigurationManager.AppSettings["JaltaLioMyJaltaLioSyncApiUrl"], "autosync", "secret", "1");
            CloudEndpoints.Ensure("MyJaltaLioMyJaltaLioSyncService", "MyJaltaLioMyJaltaLioSyncService.IMyJaltaLioMyJaltaLioSyncService");

            // The practice's portal: its account, message server (which asks the portal for the account's member id) and member id.
            client.JaltaLioCloud.UpdateMyJaltaLioSyncService(portal.Address.ToString());
            portal.Practice("demo", "sync", "portal-password");
            // The server's user and password are the ones given to the portal account just above,
            // with the password encrypted.
            serverId = client.HL7MessageServers.Insert("MyJaltaLio", 9, 0, 0, "", "DEMO", "", true, false, false, false, false, false, false, false, false, false, false, false, false, false, false,
                false, false, false, false, false, false, "", "", "sync", JaltaLio.Cryptography.Crypto.EncryptString("portal-password"), "", 0, "", "", "", 0, 0, 0, false, false, 0, 0, "", false, 0);
            // The member id is read back from the server row, and the test asserts that it is
            // positive before using it.
            practiceId = Convert.ToInt32(client.HL7MessageServers.GetById(serverId)["MyJaltaLioPracticeId"]);
            client.Practices.UpdateMyJaltaLioPracticeIdByMembershipUserName("demo", practiceId);
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15');", "t031y_demo");
            client.PatientPersonalInfo.UpdateEmailAndSex(7, "jane@example.test", "F", false);
        }

        public override void Dispose()
        {
            api.Dispose();
            portal.Dispose();
            base.Dispose();
        }

        [Fact]
        public void APatientAutoSyncedToThePortalIsDownloadedWhenChangedOnlineAndGetsAPasswordReset()
        {
            Assert.True(practiceId > 0);
            // Portal id 0 means the patient has no portal record yet; the fake API hands the
            // request back with the practice user, patient id and portal id.
            client.PatientMyJaltaLioSync.SendSync(7, 0);
            var sync = api.TakeSyncs().Single();
            Assert.Equal(new Object[] { "demo", 7, 0 }, new Object[] { (String)sync["practiceMembershipUserName"], (Int32)sync["patientId"], (Int32)sync["patientMyJaltaLioId"] });
            // Running the sync creates the one portal record, whose id is then stored on patient
            // 7.
            Assert.Equal("", client.PatientMyJaltaLioSync.Sync("demo", 7, 0).ErrorMessage);
            var record = portal.Records(practiceId).Single();
            Assert.Equal(record.MyJaltaLioId, client.Patients.GetMyJaltaLioIdById(7));

            portal.UpdateOnline(practiceId, record.MyJaltaLioId, "jane.doe@example.test", null);
            // Downloads the changes made since the server's last patients download; Tag2 of the
            // queued message holds the local patient id that the record maps to.
            client.MyJaltaLio.DownloadPatients(practiceId, Convert.ToDateTime(client.HL7MessageServers.GetById(serverId)["MyJaltaLioLastPatientsDownload"]), serverId);
            var downloaded = client.HL7MessageServerQueueMessages.GetMyJaltaLioDownloadedPatients().Tables[0].Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(7, Convert.ToInt32(downloaded["Tag2"]));
            Assert.Contains("jane.doe@example.test", System.Text.Encoding.ASCII.GetString(client.Storage.Download(client.HL7MessageServerQueueMessages.GetStorageIdById(Convert.ToInt32(downloaded["QueueMessageId"])))));

            client.MyJaltaLio.GetPatientOnlineInfo(7);
            Assert.True(client.MyJaltaLio.SendPasswordReset(7));
            // Exactly one reset is recorded on the record, while patient 8 was never synced, so
            // its reset fails with the fake's message.
            Assert.Single(portal.Records(practiceId).Single().PasswordResets);
            Assert.Contains("Unknown patient 8", Assert.ThrowsAny<Exception>(() => client.MyJaltaLio.SendPasswordReset(8)).Message);
        }
    }
}
