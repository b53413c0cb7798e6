/*
 * Saved report filters are driven through the reporting client against a ReportsService on a free
 * loopback port, with its files under the test folder's reports directory. The test saves two
 * filters, backs them up under a name, removes one and restores it, then restores from another
 * practice's filters.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class ReportFilterTests : PracticeJobTest
    {
        readonly PartnerServices.ReportsService service;

        public ReportFilterTests() : base("t031r")
        {
            // Binding to port 0 lets the system choose an unused port. The port is read back and
            // the listener released, so one address goes both into the app settings and to the
            // service.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SetAppSettings("JaltaLioReportsApiUrl=http://127.0.0.1:" + port + "/", "ReportsServiceFolder=" + Path.Combine(folder, "reports"));
            service = new PartnerServices.ReportsService("http://127.0.0.1:" + port + "/");
        }

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        [Fact]
        public void SavedFiltersAreBackedUpAndRestored()
        {
            service.SaveFilter("demo", "Sales", "Monthly", "from=2026-01-01");
            service.SaveFilter("demo", "Patients", "New", "created=last-30-days");
            Assert.True(client.Reporting.CreateSavedFiltersBackup("demo", "nightly"));
            service.RemoveFilter("demo", "Sales", "Monthly");

            Assert.True(client.Reporting.RestoreSavedFiltersFromBackup("demo", "nightly"));
            Assert.Equal(new[] { "Sales/Monthly", "Patients/New" }, service.Filters("demo").Select(f => f.Report + "/" + f.Name));
            // A backup name that was never created returns false.
            Assert.False(client.Reporting.RestoreSavedFiltersFromBackup("demo", "weekly"));
            service.SaveFilter("other", "Sales", "Yearly", "from=2026-01-01");
            // Restoring from practice "other" leaves demo with only other's one filter, so demo's
            // earlier two are replaced, not merged.
            Assert.True(client.Reporting.RestoreSavedFiltersFromPractice("demo", "other"));
            Assert.Equal("Sales/Yearly", service.Filters("demo").Select(f => f.Report + "/" + f.Name).Single());
        }
    }
}
