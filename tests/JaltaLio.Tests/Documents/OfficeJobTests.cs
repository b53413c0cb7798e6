/*
 * Exercises the practice's office jobs on a new patient inserted for each test: faxes and the eFax
 * events that close them, tasks listed per assigned user, patient alerts, photos and slide shows,
 * and incoming care summaries. The fax tests build inbound events by editing a sample JSON file,
 * store them with EFaxEvents.Insert, and only see the results after Process and then
 * ProcessPractice have both run. Each check reads rows back through the same `client` data layer
 * that wrote them, so the tests follow whole round trips instead of single calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.Documents
{
    /// <summary>Faxes, tasks and chart checks, photos and slide shows, incoming care summaries (db-fax, db-task, db-photo, db-care-summary).</summary>
    [Collection("document jobs")]
    public class OfficeJobTests : PracticeJobTest
    {
        /// <summary>
        /// The number configured as the practice's fax line and the recipient number found in the
        /// sample file; Inbound replaces it to aim an event at another number.
        /// </summary>
        const String PracticeFax = "+15555550100";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own patient from the
        /// constructor.
        /// </summary>
        readonly Int32 patientId;

        public OfficeJobTests() : base("t027b")
        {
            patientId = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
        }

        /// <summary>
        /// Both replacements are textual and hit every occurrence in the sample; passing
        /// PracticeFax as toNumber leaves the recipient unchanged.
        /// </summary>
        static String Inbound(String toNumber, String faxId) =>
            File.ReadAllText(TemplateDocumentJobTests.Sample("efax-inbound.json")).Replace(PracticeFax, toNumber).Replace("c2f4a1e07d1b4a8e9f3a2b6c5d7e8f90", faxId);

        /// <summary>
        /// The {PracticesPrefix} token is passed unresolved to GetDataRow together with the
        /// parameter dictionary.
        /// </summary>
        DataRow Event(Int32 id) => client.GetDataRow("SELECT * FROM {PracticesPrefix}EFaxEvents WHERE Id = ?id", new Dictionary<String, Object> { { "?id", id } });

        [Fact]
        public void FaxIsPendingUntilSentAndAReceivedFaxWaitsToBeDownloaded()
        {
            var faxId = client.Faxes.Insert("T1", "Patients", patientId, "+15555550123", "F1");
            var taskId = client.Tasks.Insert(patientId, "Fax", "Fax", 1, "Fax", client.LoggedUserId, DateTime.Now, DateTime.Now.AddDays(1), "admin", 0, false);
            // The fax id passed last links the task to the fax, which is how sending the fax later
            // closes the task.
            client.Tasks.UpdatePriorityDeadline(taskId, 1, DateTime.Now.AddDays(1), faxId);
            Assert.Equal(faxId, Convert.ToInt32(client.Faxes.GetPendingFaxes().Tables[0].Rows.Cast<DataRow>().Single()["FaxId"]));

            client.EFax.UpdateConfiguration("user", PracticeFax, true, "", "", false);
            // An outbound event with the fax reference "F1" used at insertion and a complete
            // status; its completed timestamp becomes the fax's SentDate checked below.
            client.EFaxEvents.Insert("{\"direction\": \"OUTBOUND\", \"fax_id\": \"F1\", \"status\": \"complete\", \"completed_timestamp\": \"2026-03-02T10:00:00\", " +
                "\"client_data\": {\"client_id\": \"1\", \"client_reference_id\": \"1\"}}");
            var eventId = client.EFaxEvents.Insert(Inbound(PracticeFax, "abc1"));
            // The same inbound fax is stored twice; the Single at the download check shows a
            // repeated fax id yields one download row.
            client.EFaxEvents.Insert(Inbound(PracticeFax, "abc1"));
            // Both passes are needed before the assertions: Process and then ProcessPractice.
            client.EFaxEvents.Process();
            client.EFaxEvents.ProcessPractice();
            Assert.Empty(client.Faxes.GetPendingFaxes().Tables[0].Rows);
            Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), Convert.ToDateTime(client.Faxes.GetById(faxId)["SentDate"]));
            // Status 1 on the linked task follows from the outbound event marking the fax sent.
            Assert.Equal(1, Convert.ToInt32(client.Tasks.GetById(taskId)["Status"]));
            Assert.True(Convert.ToBoolean(Event(eventId)["Processed"]));
            var download = client.FaxesDownload.GetNotProcessedNotDownloaded().Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("abc1", download["FaxId"]);
            // The stored received date is the sample's UTC time converted to local time, so the
            // comparison converts the same way and holds in any time zone.
            Assert.Equal(new DateTime(2026, 3, 2, 10, 30, 0, DateTimeKind.Utc).ToLocalTime(), Convert.ToDateTime(download["ReceivedDate"]));
        }

        [Fact]
        public void FaxEventForANumberOfNoPracticeIsClosedAsAnError()
        {
            client.EFax.UpdateConfiguration("user", PracticeFax, true, "", "", false);
            // Both the recipient number and the user id are changed, so the event matches no
            // practice by either.
            var eventId = client.EFaxEvents.Insert(Inbound("+15555550999", "abc2").Replace("\"user_id\": \"demo-efax-user\"", "\"user_id\": \"nobody\""));
            client.EFaxEvents.Process();
            client.EFaxEvents.ProcessPractice();

            Assert.Equal("Could not get PracticeId", Event(eventId)["ErrorMessage"]);
            // An event closed with an error creates no download.
            Assert.Empty(client.FaxesDownload.GetNotProcessedNotDownloaded().Tables[0].Rows);
        }

        [Fact]
        public void TaskIsListedForTheUserItIsAssignedTo()
        {
            var nurse = client.Users.Insert("nurse", "N#1", "");
            var taskId = client.Tasks.Insert(patientId, "Billing", "Phone", 2, "Call back", nurse, DateTime.Now, DateTime.Now.AddDays(1), "admin", 0, false);
            // The task belongs to the nurse, so the admin who inserted it sees an empty list.
            Assert.Empty(client.Tasks.GetByAssignedToUserForListView(true, 0, 0).Tables[0].Rows);

            // ChangeTo switches the logged user, and the same listing call now returns the nurse's
            // task.
            client.ChangeTo("demo", "nurse");
            var task = client.Tasks.GetByAssignedToUserForListView(true, 0, 0).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(taskId, Convert.ToInt32(task["TaskId"]));
            // The priority value 2 given at insertion is listed as "High".
            Assert.Equal("High", task["Priority"]);
            Assert.Equal(1, Convert.ToInt32(task["Bolded"]));

            client.PatientAlertByPatient.InsertUpdate(patientId, DateTime.Today, new List<String> { "allergies" });
            client.PatientAlertByPatient.InsertUpdate(patientId, DateTime.Today, new List<String> { "vitalsigns" });
            // Two calls for the same day with different alerts keep both; OrderBy makes the
            // comparison independent of the order returned, and the previous day has none.
            Assert.Equal(new[] { "allergies", "vitalsigns" }, client.PatientAlertByPatient.GetByPatientId(patientId, DateTime.Today).OrderBy(s => s));
            Assert.Empty(client.PatientAlertByPatient.GetByPatientId(patientId, DateTime.Today.AddDays(-1)));
        }

        [Fact]
        public void PhotoIsStoredAndReadBackAndSlidesKeepTheirOrder()
        {
            var photo = File.ReadAllBytes(TemplateDocumentJobTests.Sample("signature.png"));
            Assert.False(client.PatientPhotos.ExistsByPatientId(patientId));
            client.PatientPhotos.InsertByPatientId(patientId);
            // Inserting twice still leaves GetStorageIdByPatientId resolving one storage id, which
            // the upload and download below share.
            client.PatientPhotos.InsertByPatientId(patientId);
            client.Storage.Upload(client.PatientPhotos.GetStorageIdByPatientId(patientId), photo);
            Assert.True(client.PatientPhotos.ExistsByPatientId(patientId));
            Assert.Equal(photo, client.Storage.Download(client.PatientPhotos.GetStorageIdByPatientId(patientId)));

            var slideShowId = client.SlideShows.Insert("Before and after");
            client.Slides.Insert(slideShowId, "before", 0, 0, 5);
            client.Slides.Insert(slideShowId, "after", 0, 0, 5);
            // Slides inserted with the same other arguments come back in insertion order.
            Assert.Equal(new[] { "before", "after" }, client.Slides.GetBySlideShowId(slideShowId).Tables[0].Rows.Cast<DataRow>().Select(r => r["SlideTitle"]));
        }

        [Fact]
        public void CareSummaryReceivedTwiceIsStoredOnce()
        {
            var first = client.IncomingCareSummaries.Insert(42, "hospital@direct.test", "admin@demo.direct.test", DateTime.Now, "Summary of care", "", 1, "ccd.xml", client.LoggedUserId, client.LoggedUserId, 0);
            var again = client.IncomingCareSummaries.Insert(42, "hospital@direct.test", "admin@demo.direct.test", DateTime.Now, "Summary of care", "", 1, "ccd.xml", client.LoggedUserId, client.LoggedUserId, 0);
            Assert.True(first > 0);
            // The repeated insert with identical values returns 0 instead of a new id, and the
            // Single in the listing confirms one stored row.
            Assert.Equal(0, again);
            // Four bytes are uploaded, so the length of 4 read back through the listed StorageId
            // proves the listing points at this upload.
            client.Storage.Upload(client.IncomingCareSummaries.GetStorageIdById(first), new byte[] { 60, 120, 47, 62 });
            var listed = client.IncomingCareSummaries.GetByUserForListView(client.LoggedUserId).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(first, Convert.ToInt32(listed["IncomingCareSummaryId"]));
            Assert.Equal(4, client.Storage.Download(Convert.ToInt32(listed["StorageId"])).Length);
        }
    }
}
