/*
 * Runs a prescribing web service on a free loopback port, points the WCF client endpoint named
 * Update1Soap at it, loads the SQL fixture and then checks prescription scripts, renewal requests,
 * pending downloads and the refusal of a prescriber without identity proofing. The constructor's
 * order matters: the service must exist before its Address can be written, the endpoint goes first
 * to the executable's configuration file and then, if the live client section still lacks that
 * address, straight into the section, and the fixture runs last. Tests talk to the service through
 * `service` and to the data layer through `client`; Dispose closes the service before the base
 * cleanup.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel.Configuration;
using JaltaLio.DataAccess.Database;
using Xunit;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    /// <summary>
    /// Classes in one xUnit collection never run in parallel, so this class and others of "service
    /// databases" do not share the process configuration or the membership database at the same
    /// time.
    /// </summary>
    [Collection("service databases")]
    public class PrescribeJobTests : PracticeJobTest
    {
        /// <summary>
        /// Assigned on a separate thread in the constructor, used by the tests to compose
        /// prescriptions and ask for renewals, and disposed in Dispose.
        /// </summary>
        NewCropWebServices.Update1 service;

        /// <summary>
        /// The fixture below runs against "t016j11_demo" with shared tables prefixed
        /// "t016j11_sharedtables.", names built on the same "t016j11" passed here.
        /// </summary>
        public PrescribeJobTests() : base("t016j11", "membership", "prescribeservice")
        {
            // The prescribing code reads its partner credentials from appSettings once, when the first client of the
            // process is made: the stand-in takes the ones it has. It opens the endpoint Update1Soap of the config.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Binding to port 0 lets the operating system choose a free port; the listener is
            // stopped again at once so the service can bind that port itself.
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Mono's service host leaves an ambient transaction on the thread that opens it: it is opened on one of its own.
            var thread = new System.Threading.Thread(() => service = new NewCropWebServices.Update1(port, NewCrop.PartnerName, NewCrop.Name, NewCrop.Password));
            thread.Start();
            // Join makes sure `service` is assigned before the lines below read its Address.
            thread.Join();
            // Opens the executable's configuration file itself, not the cached sections, so the
            // changed endpoint can be saved to disk.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var endpoints = ServiceModelSectionGroup.GetSectionGroup(config).Client.Endpoints;
            // ToList copies the matches first, because removing from the collection while
            // enumerating it would fail; every older Update1Soap entry goes, so exactly one
            // remains.
            foreach (var old in endpoints.Cast<ChannelEndpointElement>().Where(e => e.Name == "Update1Soap").ToList()) endpoints.Remove(old);
            endpoints.Add(new ChannelEndpointElement { Name = "Update1Soap", Address = service.Address, Binding = "basicHttpBinding", Contract = "NewCropUpdate1.Update1Soap" });
            config.Save(ConfigurationSaveMode.Modified);
            // Drops the cached client section so the next read loads the saved file.
            ConfigurationManager.RefreshSection("system.serviceModel/client");
            // Clearing the private configuration object forces a full reload; both
            // null-conditional steps make this a no-op where those private fields do not exist.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
            // Once System.Web has taken over the configuration, the endpoint is added to its section in place.
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // SingleOrDefault throws if the section holds more than one Update1Soap entry, and
            // gives null if it holds none.
            var endpoint = client.Endpoints.Cast<ChannelEndpointElement>().SingleOrDefault(e => e.Name == "Update1Soap");
            // The live section is changed only when the reload did not already bring the new
            // address.
            if (endpoint == null || endpoint.Address != service.Address)
            {
                // The section is locked against edits, so its read-only flags are cleared before
                // Remove and Add.
                Writable(client.Endpoints);
                if (endpoint != null) client.Endpoints.Remove(endpoint);
                client.Endpoints.Add(new ChannelEndpointElement { Name = "Update1Soap", Address = service.Address, Binding = "basicHttpBinding", Contract = "NewCropUpdate1.Update1Soap" });
            }

            // The fixture's shared-tables token is replaced textually, so every occurrence in the
            // script gets the prefix.
            Database.Run(Data().Replace("{SharedTablesPrefix}", "t016j11_sharedtables."), "t016j11_demo");
        }

        /// <summary>
        /// Walks the element's type and each base type, because private fields are returned only
        /// for the type that declares them, and sets to false every instance Boolean whose name
        /// contains "readonly" in any letter case.
        /// </summary>
        static void Writable(Object element)
        {
            for (var type = element.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(bool) && f.Name.ToLowerInvariant().Contains("readonly")))
                    field.SetValue(element, false);
        }

        /// <summary>
        /// CallerFilePath is filled at compile time with this source file's path, so
        /// prescribe-data.sql is read from beside it and the source folder must exist when the
        /// tests run.
        /// </summary>
        static String Data([CallerFilePath] String here = "") => File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "prescribe-data.sql"));

        [Fact]
        public void PrescriptionIsWrittenForAPatientAndItsRenewalRequestReadBack()
        {
            // Passing ErrorText as the assertion message shows the service's own reason when a
            // script request fails.
            var request = client.RXOrderXmlRequests.InsertPrescriptionScript(1, 1, 100);
            Assert.False(Convert.ToBoolean(request["ErrorReceived"]), request["ErrorText"].ToString());
            var prescription = service.Compose(request["Script"].ToString(), "Amoxicillin 500 mg", "30", "1", "1 daily");
            service.RequestRenewal(prescription);

            // The window from yesterday to tomorrow catches today's prescription whatever the time
            // of day; Single requires exactly one.
            var medication = client.Prescribe.GetPrescriptionDetails(100, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)).Rows.Cast<DataRow>().Single();
            Assert.Equal("Amoxicillin 500 mg", medication["DrugInfo"]);
            var renewal = client.Prescribe.GetRefillRequests().Rows.Cast<DataRow>().Single();
            // The renewal carries back the prescriber 1, location 1 and patient 100 given to
            // InsertPrescriptionScript above.
            Assert.Equal(new Object[] { 1, 1, 100, "Doe", "Amoxicillin 500 mg" }, new[] { renewal["PrescriberId"], renewal["LocationId"], renewal["PatientId"], renewal["PatientLastName"], renewal["DrugInfo"] });
        }

        [Fact]
        public void DownloadStampsThePrescriptionsPendingDownload()
        {
            var request = client.RXOrderXmlRequests.InsertPrescriptionScript(1, 1, 100);
            Assert.False(Convert.ToBoolean(request["ErrorReceived"]), request["ErrorText"].ToString());
            // Inserting the script alone is enough to list patient 100 as pending download.
            Assert.Equal(100, Convert.ToInt32(client.PatientPrescriptionDownloads.GetByDate().Tables[0].Rows.Cast<DataRow>().Single()["PatientId"]));

            // Stamping the download with the server's clock removes the patient from the pending
            // list.
            client.PatientPrescriptionDownloads.Update(100, client.JaltaLioClock.GetServerDateTime());
            Assert.Empty(client.PatientPrescriptionDownloads.GetByDate().Tables[0].Rows);
        }

        [Fact]
        public void PrescriberWithoutIdentityProofingGetsNoScript()
        {
            // Setting Status to 0 for every prescriber in the service database makes the script
            // request fail.
            Database.Run("UPDATE prescribers SET Status = 0;", "prescribeservice");
            var request = client.RXOrderXmlRequests.InsertPrescriptionScript(1, 1, 100);

            Assert.True(Convert.ToBoolean(request["ErrorReceived"]));
            Assert.Contains("identity proofing", request["ErrorText"].ToString());
            // A refused request comes back with an empty script and a request id of 0, not with an
            // exception.
            Assert.Equal("", request["Script"]);
            Assert.Equal(0, Convert.ToInt32(request["RxOrderXmlRequestId"]));
        }

        /// <summary>
        /// The service is closed before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }
    }
}
