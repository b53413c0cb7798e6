using System;
using System.Data;
using System.Linq;
using System.Security.Claims;
using JaltaLio.DataAccess.Database;
using JaltaLio.HL7;
using Xunit;

namespace JaltaLio.Tests.DatabaseMoreJobs
{
    [Collection("service databases")]
    public class Hl7ReceiveJobTests : PracticeJobTest
    {
        readonly DataAccessClient partner;

        public Hl7ReceiveJobTests() : base("t016j10", "membership", "hl7")
        {
            // The Compass partner, signed in by its claims as the HL7 web service signs partners in.
            partner = new DataAccessClient { ConnectionString = client.GetConnectionStringForPractices(), ConnectionStringReadOnly = client.GetConnectionStringReadOnlyForPractices(), ConnectionStringMain = client.ConnectionStringMain, ConnectionStringReadOnlyMain = client.ConnectionStringReadOnlyMain, StorageClient = client.StorageClient };
            partner.Login(new ClaimsPrincipal(new ClaimsIdentity(new[] { "LoginId=0", "UserName=compass", "PracticeId=0", "PracticeName=compass", "PracticeMembershipUserName=compass",
                "PracticeVersion=1.0.0.0", "PracticeTimeZone=+00:00", "UserId=0", "UserTimeZone=+00:00" }.Select(c => new Claim(c.Split('=')[0], c.Split('=')[1])))), "");
            var config = client.HL7.GetConfig();
            config.CompassEnabled = true;
            config.CompassFacilityId = "PRACTICE";
            config.CompassThirdPartyFacilityId = "FAC";
            client.HL7.UpdateConfig(config);
        }

        static String Adt(String control, String pid) => String.Join(HL7Message.DefaultSegmentDelimiter, "MSH|^~\\&|COMPASS|FAC|JaltaLio|PRACTICE|20260115||ADT^A08|" + control + "|P|2.6", "EVN|A08|||01", pid) + HL7Message.DefaultSegmentDelimiter;

        [Fact]
        public void CompassPatientIsFiledAndAnswered()
        {
            var messageId = partner.HL7.CreateMessage(Adt("MSG42", "PID|1|555|||DOE^JOHN^A||19750704|M||2106-3^White|12 Main St^Apt 4^Springfield^IL^62701^US^H|||||||CH77"));
            client.Received.Run();

            var filed = client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0];
            Assert.Equal(messageId, Convert.ToInt32(filed.Rows.Cast<DataRow>().Single()["messageid"]));
            var patientId = client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JOHN", new DateTime(1975, 7, 4));
            Assert.True(patientId > 0);
            var answer = partner.HL7.GetResponses(0).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Contains("MSA|AA|MSG42", answer["ResponseText"].ToString());

            // Run again: nothing new, nothing filed twice.
            client.Received.Run();
            Assert.Single(client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0].Rows);
        }

        [Fact]
        public void MessageOfATypeTheInterfaceDoesNotTakeIsLoggedAsNotFiled()
        {
            var text = Adt("MSG1", "PID|1|556|||ROE^JANE||19800101|F").Replace("ADT^A08", "ORU^R01");
            partner.HL7.CreateMessage(text);
            client.Received.Run();

            Assert.Single(client.Received.GetMessagesErrors(DateTime.Today, DateTime.Today).Tables[0].Rows);
            Assert.Empty(client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0].Rows);
            Assert.Equal(0, client.Patients.GetIdByLastNameAndFirstNameAndDob("ROE", "JANE", new DateTime(1980, 1, 1)));
        }

        [Fact]
        public void LabResultIsFiledForItsPatient()
        {
            var lines = new[] { "MSH|^~\\&|LAB|CPL|JaltaLio|PRACTICE|202601151030||ORU^R01|CTRL001|P|2.3", "PID|1|A100|12345||DOE^JANE||19800215|F",
                "ORC|RE|ORD1^JL", "OBR|1|ORD1^JL|ACC1^LAB|CBC^Complete blood count^L|||202601150800|||||||202601150900||||||||202601151000",
                "OBX|1|NM|WBC^White blood count^L||6.1|x10E3/uL|4.0-10.5|N|||F|||202601150800|CPL" };
            var lab = client.HL7OrderLabResults.ProcessCPLHl7Messages(lines, false, false);

            var patientId = Convert.ToInt32(lab["PatientId"]);
            Assert.Equal(patientId, client.Patients.GetIdByLastNameAndFirstNameAndDob("DOE", "JANE", new DateTime(1980, 2, 15)));
            Assert.True(Convert.ToInt32(lab["TestResultId"]) > 0);
        }

        public override void Dispose()
        {
            partner.Dispose();
            base.Dispose();
        }
    }
}
