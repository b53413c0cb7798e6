/*
 * Checks the patient portal's data jobs: registering a portal patient and linking its portal id,
 * booking an appointment from the portal, copying a portal message into the practice's secure
 * messages with a reply, refusing a registration without an e-mail, and clearing read messages.
 * The constructor ties the membership user "demo" to portal practice 77, and every portal call in
 * the tests passes that same practice id. Register fills a patient with fixed last name, birth
 * date and phone, varying only the first name and e-mail.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Documents
{
    /// <summary>Portal patients, appointments and messages (db-portal); the portal's message database has a fixed name.</summary>
    [Collection("service databases")]
    public class PortalJobTests : PracticeJobTest
    {
        /// <summary>
        /// Must match in the constructor and in every portal call, or the portal data would belong
        /// to no practice of this client.
        /// </summary>
        const Int32 PortalPracticeId = 77;

        public PortalJobTests() : base("t027c", "membership", "myjaltaliomessage")
        {
            client.Practices.UpdateMyJaltaLioPracticeIdByMembershipUserName("demo", PortalPracticeId);
        }

        /// <summary>
        /// PatientCreationEnabled lets the registration create a practice patient instead of only
        /// matching an existing one.
        /// </summary>
        MyJaltaLioPatient Register(String firstName, String email) => client.MyJaltaLio.InsertPatient(new MyJaltaLioPatient
        {
            PracticeId = PortalPracticeId, LastName = "Roe", FirstName = firstName, DateOfBirth = new DateTime(1975, 7, 4), Email = email, CellPhone = "(555) 555-0142", PatientCreationEnabled = true
        });

        [Fact]
        public void PortalPatientBooksAndItsMessageIsAnswered()
        {
            var patient = Register("Richard", "richard@example.test");
            Assert.False(patient.Error, patient.ErrorMessage);
            // The portal id 501 is written back with UpdatePatient; GetIdByMyJaltaLioId then maps
            // it to the same practice patient.
            patient.MyJaltaLioId = 501;
            client.MyJaltaLio.UpdatePatient(patient);
            Assert.Equal(patient.JaltaLioId, client.Patients.GetIdByMyJaltaLioId(501));
            // Registering the same name and e-mail again returns the existing patient's id instead
            // of creating a second one.
            Assert.Equal(patient.JaltaLioId, Register("Richard", "richard@example.test").JaltaLioId);

            // The appointment is addressed by portal practice and portal patient ids and lands on
            // the linked practice patient.
            client.MyJaltaLio.InsertAppointment(PortalPracticeId, 501, 9001, 0, new DateTime(2026, 3, 9, 9, 0, 0), 0, 0, 0, "Booked in the portal", "Consultation");
            var appointment = client.PatientAppointments.GetByPatientId(patient.JaltaLioId).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Consultation", appointment["reason"]);

            client.MyJaltaLioMessages.InsertMessage(PortalPracticeId, 501, DateTime.Now, "Question", "Can I bring my records?", 0, "Richard Roe", true, false);
            var message = client.MyJaltaLioMessages.GetMessagesFromPatient(PortalPracticeId, 501).Tables[0].Rows.Cast<DataRow>().Single();
            // The portal message is copied into the secure messages with its own date, subject and
            // content; the reply is dated a minute later so the ordering below is fixed.
            client.PatientSecureMessages.Insert(patient.JaltaLioId, Convert.ToDateTime(message["Date"]), message["Subject"].ToString(), message["MessageContent"].ToString(), true, false, 0, "Richard Roe");
            client.PatientSecureMessages.Insert(patient.JaltaLioId, DateTime.Now.AddMinutes(1), "RE: Question", "Yes, please.", false, true, client.LoggedUserId, client.LoggedUserName);

            var messages = client.PatientSecureMessages.GetByPatientForMessageListBox(patient.JaltaLioId, true).Tables[0].Rows.Cast<DataRow>().ToList();
            // Newest first: the reply precedes the question.
            Assert.Equal(new[] { "RE: Question", "Question" }, messages.Select(m => m["Subject"]));
            Assert.All(messages, m => Assert.True(Convert.ToBoolean(m["Viewed"])));
            // "Roe" is the last name Register always uses.
            Assert.Equal("Roe", messages[0]["LastName"]);
        }

        [Fact]
        public void PortalRegistrationWithoutAnEmailIsRefused()
        {
            var patient = Register("Richard", "");
            Assert.True(patient.Error);
            // The message text is compared exactly, including its prefix.
            Assert.Equal("Unexpected exception: The patient's email can't be empty", patient.ErrorMessage);
            Assert.Equal(0, patient.JaltaLioId);
        }

        [Fact]
        public void OnlyTheMessagesReadAreClearedFromThePortal()
        {
            client.MyJaltaLioMessages.InsertMessage(PortalPracticeId, 501, DateTime.Now, "One", "1", 0, "Richard Roe", true, false);
            // Read while the patient has one message, so row 0 is "One".
            var read = Convert.ToInt32(client.MyJaltaLioMessages.GetMessagesFromPatient(PortalPracticeId, 501).Tables[0].Rows[0]["Id"]);
            client.MyJaltaLioMessages.InsertMessage(PortalPracticeId, 501, DateTime.Now, "Two", "2", 0, "Richard Roe", true, false);
            // A message from the practice side, with its flags reversed, is not among the
            // patient's messages at all.
            client.MyJaltaLioMessages.InsertMessage(PortalPracticeId, 501, DateTime.Now, "Answer", "3", 1, "admin", false, true);

            // Clearing up to the read id removes "One" only, leaving "Two" as the single message
            // from the patient.
            client.MyJaltaLioMessages.ClearMessagesFromPatient(PortalPracticeId, 501, read);
            Assert.Equal("Two", client.MyJaltaLioMessages.GetMessagesFromPatient(PortalPracticeId, 501).Tables[0].Rows.Cast<DataRow>().Single()["Subject"]);
        }
    }
}
