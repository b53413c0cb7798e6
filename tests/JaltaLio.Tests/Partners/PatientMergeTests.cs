/*
 * Checks that merging one patient into another moves the merged patient's appointment. It also
 * checks that the photo partner's fake webhook learns which patient was merged into which. The
 * webhook address reaches the client through a parameter file: the setting names a parameter path,
 * and the file at that path under the parameters folder holds the fake's address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    [Collection("service databases")]
    public class PatientMergeTests : PracticeJobTest
    {
        readonly PartnerServices.RxPhotoService partner;

        public PatientMergeTests() : base("t031m", "membership", "sms")
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var parameters = Path.Combine(folder, "ssm");
            String[] settings = { "RXIntegration.WebhookSignal.Url=/jaltalio/test/rx-webhook", "SimpleSystemsManagementFolder=" + parameters, "RxPhotoServiceFolder=" + Path.Combine(folder, "rxphoto") };
            SetAppSettings(settings);
            partner = new PartnerServices.RxPhotoService("http://127.0.0.1:" + port + "/webhooks/jaltalio");
            Directory.CreateDirectory(Path.Combine(parameters, "jaltalio", "test"));
            // The segments of the webhook setting's path become the folders and file name under
            // the parameters folder.
            File.WriteAllText(Path.Combine(parameters, "jaltalio", "test", "rx-webhook"), partner.Address.ToString());
            // The practice has the photo partner, and texting (the patients' text threads move with them).
            client.Practices.insertRole(true, "RxPhoto");
            Database.Run("INSERT INTO practices (Id, Name, MembershipUserName, PhoneNumber) VALUES (1, 'Demo Practice', 'demo', '+15555550100');", "sms");
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15'), (8, 'Doe', 'Janet', '1980-02-15');", "t031m_demo");
            // A request context is set for the calls below; Dispose clears it first, so it does
            // not stay on the thread.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            // The web host's configuration, taken over with the request, is given the settings again.
            SetAppSettings(settings);
        }

        public override void Dispose()
        {
            HttpContext.Current = null;
            partner.Dispose();
            base.Dispose();
        }

        [Fact]
        public void ThePartnerIsToldTheMergedPatientAndTheOneKept()
        {
            var appointment = client.PatientAppointments.Insert(7, "", new DateTime(2026, 3, 2, 10, 30, 0), 30, "Dr Smith", "Consult", true, "test", "", "", 0);
            client.Patients.UpdateMergePatient(7, 8, DateTime.Now);

            // The appointment booked for patient 7 must now belong to patient 8, the one kept.
            Assert.Equal(8, Convert.ToInt32(client.PatientAppointments.GetById(appointment)["PatientId"]));
            // Merges are kept per practice name and map the merged patient's id to the kept one's,
            // here 7 to 8.
            Assert.Equal(new Dictionary<String, String> { { "7", "8" } }, partner.Merges(client.LoggedPracticeName));
        }
    }
}
