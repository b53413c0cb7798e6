/*
 * Runs the Booker import against a local fake Booker service. The constructor points the settings
 * at a free loopback port, starts the fake there, creates a merchant and stores the two values it
 * returns as the practice's BookerId and AccessToken. The test builds a location, employee,
 * customer and appointment in the fake. It then checks that the client reads each one back and
 * maps it to a local facility, resource or patient id, and that a replaced token makes calls fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, never in parallel with each
    /// other.
    /// </summary>
    [Collection("service databases")]
    public class BookerTests : PracticeJobTest
    {
        readonly PartnerServices.BookerService booker;

        public BookerTests() : base("t031k", "booker")
        {
            // Binding port 0 makes the system choose an unused loopback port; the listener is
            // stopped at once so the fake service can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SetAppSettings("Booker.BaseUrl=http://127.0.0.1:" + port, "Booker.SubscriptionKey=key", "BookerServiceFolder=" + Path.Combine(folder, "booker"));
            booker = new PartnerServices.BookerService("http://127.0.0.1:" + port, "key");
            var account = booker.Merchant("Glow Spa");
            // The merchant's two values become the practice row the client reads its Booker id and
            // token from.
            Database.Run("INSERT INTO Practices (PracticeId, MembershipUserName, BookerId, AccessToken) VALUES (1, 'demo', '" + account.Item1 + "', '" + account.Item2 + "');", "booker");
        }

        public override void Dispose()
        {
            booker.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TheMerchantsLocationEmployeeCustomerAndAppointmentAreImported()
        {
            var location = booker.Location("Glow Spa", "Glow Downtown");
            var employee = booker.Employee("Glow Spa", location, "Mia", "Chen");
            var customer = booker.Customer("Glow Spa", location, "Ann", "Lee", new DateTime(1990, 5, 6), "5555550123", "ann@example.test");
            var booked = booker.Book("Glow Spa", location, employee, customer, new DateTime(2026, 3, 4, 9, 0, 0), 60, "Facial");

            var locations = client.Booker.GetLocations();
            Assert.Equal("Glow Downtown", locations.Rows.Cast<DataRow>().Single()["BusinessName"]);
            // The location is mapped to the facility inserted here and the employee to resource 5,
            // and each mapping is then looked up by the fake's id.
            var facility = client.ServiceFacilities.Insert("Glow Downtown", "", "", "", "", "", "", "", "", false, false, "", "", "", "", "", "", "", "", "");
            client.BookerLocations.Insert(facility, locations);
            Assert.Equal(facility, client.BookerLocations.GetServiceFacilityIdByLocationId(location));
            client.BookerEmployees.Insert(5, client.Booker.GetEmployees(location));
            Assert.Equal(5, client.BookerEmployees.GetApptResourceIdByBookerId(employee));

            // Page 1, with a page size of 50, holds the one customer created in the two-hour
            // window around now, so page 2 of the same window must be empty.
            var customers = client.Booker.GetCustomersCreated(location, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), 1, 50).Tables["Customers"].Rows.Cast<DataRow>().Single();
            var patient = client.Patients.InsertBooker((String)customers["LastName"], (String)customers["FirstName"], (DateTime)customers["DateOfBirth"], true, false, (Int32)customers["Id"]);
            Assert.Equal(patient, client.Patients.GetIdByBookerId(customer));
            Assert.Empty(client.Booker.GetCustomersCreated(location, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), 2, 50).Tables["Customers"].Rows);

            var modified = client.Booker.GetAppointmentsModified(location, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), 1, 50);
            var appointment = modified.Tables["Appointments"].Rows.Cast<DataRow>().Single();
            Assert.Equal(new Object[] { booked, new DateTime(2026, 3, 4, 9, 0, 0), "Facial", employee, "Booked" },
                new[] { appointment["Id"], appointment["StartDateTime"], appointment["TreatmentName"], appointment["EmployeeId"], appointment["Status"] });
            Assert.Equal(new Object[] { customer, booked, "ann@example.test" }, modified.Tables["Customers"].Rows.Cast<DataRow>().Select(c => new[] { c["Id"], c["AppointmentId"], c["Email"] }).Single());
            // A window that starts an hour ahead holds no change, so it must return no
            // appointments.
            Assert.Empty(client.Booker.GetAppointmentsModified(location, DateTime.Now.AddHours(1), DateTime.Now.AddHours(2), 1, 50).Tables["Appointments"].Rows);

            // The token is replaced after the earlier calls succeeded, so the failure shows it is
            // read from the row again rather than kept.
            Database.Run("UPDATE Practices SET AccessToken = 'revoked';", "booker");
            Assert.Contains("Invalid access token", Assert.ThrowsAny<Exception>(() => client.Booker.GetLocations()).Message);
        }
    }
}
