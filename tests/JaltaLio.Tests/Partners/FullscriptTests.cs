/*
 * Tests the Fullscript dispensary link against a local fake. A practitioner signs in, and the code
 * is exchanged for the clinic. A treatment plan is then posted through the patient's link. The
 * events this produces are copied into the event table, assigned to the practice and processed
 * into a supplement row for patient 7.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Partners
{
    public class FullscriptTests : PracticeJobTest
    {
        // The dispensary's settings are read once a process.
        static readonly String address = "http://127.0.0.1:" + FreePort();
        static readonly String secret = Guid.NewGuid().ToString("N");
        const String Back = "http://127.0.0.1/fullscript/authorized";
        readonly PartnerServices.FullscriptService service;

        /// <summary>
        /// Binding port 0 makes the system pick an unused loopback port, and stopping the listener
        /// frees it for the fake; this runs once, from the static initializer of the address.
        /// </summary>
        static Int32 FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public FullscriptTests() : base("t031f")
        {
            // The settings and the fake get the same client id, secret and redirect, so the fake
            // accepts what the client sends.
            SetAppSettings("Fullscript.us.ApiUrl=" + address, "Fullscript.us.ClientId=jaltalio", "Fullscript.us.ClientSecret=" + secret, "Fullscript.us.RedirectUrl=" + Back,
                "FullscriptServiceFolder=" + Path.Combine(folder, "fullscript"));
            service = new PartnerServices.FullscriptService(address, "jaltalio", secret, Back);
            Database.Run("INSERT INTO Patients (PatientId, LastName, FirstName, DOB) VALUES (7, 'Doe', 'Jane', '1980-02-15');", "t031f_demo");
        }

        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        /// <summary>The practitioner signs in on the authorization page, which sends the browser back with a code.</summary>
        String SignIn(String clinic, String first, String last)
        {
            var page = (HttpWebRequest)WebRequest.Create(Convert.ToString(client.Fullscript.GetAuthorizationUrls()["AuthorizationCodesUrl"]));
            page.Method = "POST";
            // Redirects are not followed, so the answer's Location header can be read; its query
            // carries the authorization code.
            page.AllowAutoRedirect = false;
            page.ContentType = "application/x-www-form-urlencoded";
            var form = Encoding.UTF8.GetBytes("clinic=" + Uri.EscapeDataString(clinic) + "&first_name=" + first + "&last_name=" + last);
            using (var body = page.GetRequestStream()) body.Write(form, 0, form.Length);
            using (var answer = (HttpWebResponse)page.GetResponse())
                return System.Web.HttpUtility.ParseQueryString(new Uri(answer.Headers["Location"]).Query)["code"];
        }

        [Fact]
        public void ARecommendationOfATreatmentPlanBecomesThePatientsSupplement()
        {
            var code = SignIn("Demo Wellness", "Ann", "Lee");
            Assert.Equal("Demo Wellness", client.Fullscript.AuthorizeByLoggedUserId(code)["Name"]);
            // A code can be exchanged only once: the second attempt fails with an invalid_grant
            // message.
            Assert.StartsWith("invalid_grant", Assert.ThrowsAny<Exception>(() => client.Fullscript.AuthorizeByLoggedUserId(code)).Message);
            // Column 0 is the practitioner id passed to the link below; column 1 is the first and
            // last name joined by a space.
            var practitioner = client.Fullscript.GetPractitioners().Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Ann Lee", practitioner[1]);

            var link = client.Fullscript.GetTreatmentPlanLink(7, Convert.ToString(practitioner[0]));
            using (var web = new WebClient())
                web.UploadValues(link, new NameValueCollection { { "product", "Vitamin D3" }, { "brand", "Thorne" }, { "amount", "2" }, { "format", "capsules" }, { "frequency", "daily" },
                    { "duration", "14" }, { "info", "with a meal" }, { "units", "3" }, { "refill", "false" } });
            // Events are drained from the fake, inserted, given their practice id and then
            // processed, in that order.
            foreach (var sent in service.TakeEvents()) client.FullscriptEvents.Insert(sent);
            client.FullscriptEvents.UpdatePracticeId();
            client.FullscriptEvents.Process();

            var supplement = client.ClinicalVitaminsSupplements.GetByPatientIdForListView(7).Tables[0].Rows.Cast<DataRow>().Single();
            // Worked example: amount 2, format capsules, frequency daily, a duration of 14 days
            // and the info text give the instruction "2 capsules daily , 2 weeks with meals", and
            // units 3 becomes the recommended quantity.
            Assert.Equal(new Object[] { "Vitamin D3", "Thorne", "2 capsules daily , 2 weeks with meals", "3", "Recommended" },
                new[] { supplement["Description"], supplement["Brand"], supplement["Instructions"], supplement["FullscriptQuantityRecommended"].ToString(), supplement["FullscriptStatus"] });
        }
    }
}
