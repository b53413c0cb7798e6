/*
 * Tests the demo practice's marketing features: web leads from the lead form, batch messages,
 * marketing texts through the Telnyx interface, revenue by referral source and birthday emails.
 * The constructor first sets the Telnyx settings and a folder for outgoing texts. It then makes
 * the database server know the UTC time zone and sets every practice to UTC. Last, it switches the
 * client to the demo practice and registers that practice for texting. Each test builds its own
 * records through the client and checks what the listing, report or send calls return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Tests.DatabaseMoreJobs;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Xunit;

namespace JaltaLio.Tests.MarketingJobs
{
    /// <summary>
    /// The marketing jobs (db-lead, db-batch-message, db-marketing-text, db-referral-revenue, db-birthday-emails) on the
    /// practice demo, whose texting (membership role) goes through the Telnyx stand-in.
    /// </summary>
    [Collection("service databases")]
    public class MarketingJobTests : PracticeJobTest
    {
        public MarketingJobTests() : base("t028m", "membership", "sms", "practices")
        {
            SetAppSettings("TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx", "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
            // Outgoing texts are written as JSON files in the messages subfolder of this folder,
            // which the marketing text test reads back.
            Environment.SetEnvironmentVariable("TelnyxFolder", Path.Combine(folder, "telnyx"));
            // Texts are dated in the practice's time zone, which the database server must know by name as well.
            using (var connection = new MySqlConnection(Database.ConnectionString("mysql")))
            {
                connection.Open();
                // Adds UTC only when no zone of that name exists, so a rerun against the same
                // server still leaves one entry. The script takes the new zone id from
                // LAST_INSERT_ID for the name row and for a single zero-offset transition type.
                if (Convert.ToInt32(new MySqlCommand("SELECT COUNT(*) FROM time_zone_name WHERE Name = 'UTC'", connection).ExecuteScalar()) == 0)
                    new MySqlScript(connection, "INSERT INTO time_zone (Use_leap_seconds) VALUES ('N'); SET @id = LAST_INSERT_ID(); INSERT INTO time_zone_name (Name, Time_zone_id) VALUES ('UTC', @id); " +
                        "INSERT INTO time_zone_transition_type (Time_zone_id, Transition_type_id, `Offset`, Is_DST, Abbreviation) VALUES (@id, 0, 0, 0, 'UTC');").Execute();
            }
            Database.Run("UPDATE Practices SET TimeZone = 'UTC'; ", "t028m_practices");
            // The next line uses LoggedPracticeId, so it registers the practice switched to here.
            client.ChangeTo("demo");
            client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, "Demo Practice", "demo", "", false, (int)SmsMessagesInterfaceType.Telnyx, "", "", 2000, "admin");
        }

        /// <summary>A referral source and a procedure of interest that the lead form offers.</summary>
        (int Source, int Interest) LeadForm()
        {
            var source = client.RefSource.Insert("Instagram", "", 4, false);
            var interest = client.ProcedureCategories.Insert("Botox", false, 0, 0, true, 0);
            // Offers just this one procedure and this one source on the form. A source left out of
            // the list is refused, as the refusal test shows.
            client.ConfigRamp.Update(0, false, 0, 0, false, "", new List<int> { interest }, new List<int> { source }, new List<int>());
            return (source, interest);
        }

        /// <summary>
        /// The result row holds the new lead id in Item1, an error text in Item2 (empty on success)
        /// and an email notice in Item4. The lead data is fixed, so a second call with the same
        /// arguments is a duplicate.
        /// </summary>
        DataRow Lead(int source, int interest) =>
            client.RampLeads.InsertFromRamp("Ann", "Lee", "", new DateTime(1990, 5, 4), "5555550123", "ann@example.test", source, 0, "", interest.ToString(), "", 0, "", "", "", "", 0);

        [Fact]
        public void WebLeadIsListedAndAcceptedAsAPatient()
        {
            var (source, interest) = LeadForm();
            var result = Lead(source, interest);
            Assert.Equal("", result["Item2"]);
            Assert.Equal("The email template has not been set.", result["Item4"]);
            var lead = Convert.ToInt32(result["Item1"]);
            // With the first flag set, the new lead is listed with status New and the names of its
            // source and interest. After acceptance, the second flag lists it together with the
            // created patient.
            var row = client.RampLeads.GetForUltraGrid(DateTime.Today, DateTime.Today, true, false, false).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { lead, "New", "Instagram", "Botox" }, new[] { row["Id"], row["StatusText"], row["RefSource"], row["ProcedureOfInterests"] });

            // Accepting creates a patient and copies the lead's email, referral source, cell phone
            // and procedure of interest onto it, as the following asserts read back.
            client.RampLeads.AcceptById(lead, "pc", "user");
            row = client.RampLeads.GetForUltraGrid(DateTime.Today, DateTime.Today, false, true, false).Tables[0].Rows.Cast<DataRow>().Single();
            var patient = Convert.ToInt32(row["PatientId"]);
            Assert.Equal("Lee", row["AcceptedPatientLastName"]);
            Assert.Equal("ann@example.test", client.PatientPersonalInfo.GetByPatientId(patient)["Email"]);
            Assert.Equal(source, Convert.ToInt32(client.PatientPersonalInfo.GetByPatientId(patient)["RefSourceId"]));
            Assert.Equal("5555550123", client.PatientPresentAddress.GetByPatientId(patient)["Cell"]);
            Assert.Equal("Botox", client.PatientProceduresOfInterest2.GetByPatientForListView(patient).Tables[0].Rows[0]["Name"]);
        }

        [Fact]
        public void LeadIsRefusedTwiceOrFromASourceTheFormDoesNotOffer()
        {
            var (source, interest) = LeadForm();
            var hidden = client.RefSource.Insert("Walk-in", "", 4, false);
            // Checks, in turn, a source the form does not offer, an interest id 99 the form does
            // not know, a valid lead and the same lead again. Only the valid one is stored, so all
            // three flags together list a single row.
            Assert.Equal("Referral Source is not available in RAMP", Lead(hidden, interest)["Item2"]);
            Assert.Equal("Procedure of Interest not found", Lead(source, 99)["Item2"]);
            Assert.Equal("", Lead(source, interest)["Item2"]);
            Assert.Equal("The lead could not be added because a lead with the same data already exists", Lead(source, interest)["Item2"]);
            Assert.Single(client.RampLeads.GetForUltraGrid(DateTime.Today, DateTime.Today, true, true, true).Tables[0].Rows);
        }

        [Fact]
        public void BatchMessageGoesToThePatientsThatExist()
        {
            var rule = client.PatientListRules.Insert("Adults", 0);
            client.PatientListRuleDetails.Insert(rule, 0, 1, 3, "18 yrs", "", "", "", 0, 0, 1, 0, 0);
            Assert.Equal("18 yrs", client.PatientListRuleDetails.Get().Tables[0].Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["PatientListRuleId"]) == rule)["RangeField1String"]);

            var patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            var batch = client.BatchMessages.Insert(new DateTime(2026, 3, 2, 9, 0, 0), "Spring offers", 0, "", false);
            // Id 99 goes in alongside the real patient but gets no detail row, so only the
            // existing patient is kept.
            client.BatchMessageDetails.Insert(batch, new List<int> { patient, 99 });
            var details = client.BatchMessageDetails.GetByBatchMessageId(batch).Tables[0].Rows.Cast<DataRow>().Single();
            // Details give the name as first then last and the birth date as month-day-year.
            Assert.Equal(new object[] { patient, "Jane Doe", "02-15-1980", "Not Sent" }, new[] { details["PatientId"], details["patientname"], details["dob"], details["Status"] });
            var listed = client.BatchMessages.GetByStartDateEndDate(new DateTime(2026, 3, 2), new DateTime(2026, 3, 2)).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "Email", "Not Started" }, new[] { listed["type"], listed["status"] });
        }

        [Fact]
        public void MarketingTextGoesOutFromTheNumberOrderedAtTheCarrier()
        {
            // Ordering leaves an order row with Status 1, and its number becomes the practice's
            // marketing number.
            client.Sms.InsertMarketingPhoneNumberOrder(client.LoggedPracticeId);
            var order = client.Sms.GetMarketingPhoneNumberOrder(client.LoggedPracticeId);
            Assert.Equal(1, Convert.ToInt32(order["Status"]));
            Assert.Equal(order["PhoneNumber"], client.Sms.GetMarketingPhoneNumber(false));

            var patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            // The text is stored in the patient's conversation with that number. It also leaves
            // exactly one JSON file in the messages folder, sent from the ordered number to the
            // patient's phone.
            client.SmsMessages.SendMarketingMessage(patient, "+15555550199", "Spring offers");
            Assert.Equal("Spring offers", client.SmsMessages.GetMessages(patient, "+15555550199", order["PhoneNumber"].ToString(), 0, Int32.MaxValue, 1, 10, true).Single().messageText);
            var sent = Directory.GetFiles(Path.Combine(folder, "telnyx", "messages")).Select(f => JsonConvert.DeserializeObject<Telnyx.MessagingSenderId>(File.ReadAllText(f))).Single();
            Assert.Equal(new[] { order["PhoneNumber"].ToString(), "+15555550199" }, new[] { sent.From, sent.To });
        }

        [Fact]
        public void NetRevenueIsCountedByTheSourceThatReferredThePatient()
        {
            var source = client.RefSource.Insert("Instagram", "", 4, false);
            var referred = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            var walkIn = client.Patients.Insert("Roe", "Rick", new DateTime(1970, 1, 1), true, false);
            client.PatientPersonalInfo.UpdateRefSource(referred, source, "Spring", 0);
            var procedure = client.Procedures.Insert(0, "Facial", "", true, "", false, false, 0, 50, 0, 0, 0, "", false);
            // The referred patient buys the procedure priced 50 twice and the walk-in buys it
            // once, each on a bill of its own that is then locked.
            foreach (var (patient, quantity) in new[] { (referred, 2), (walkIn, 1) })
            {
                var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, 0, 0, "", "", 0);
                client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, quantity, 0, 50, client.LoggedUserId, 0, client.LoggedUserId, false, "pc", "user", true);
                client.PatientBills.LockById(bill, 0, DateTime.Now);
            }

            // tabla1 sums revenue per source label (source and detail joined by a slash): 2 × 50 =
            // 100, and 50 for the patient with no source. tabla2 gives 1 for each, not the
            // quantity 2, so it counts per source rather than summing units.
            var report = client.Reports.GetNetRevenueByReferralSource(DateTime.Today, DateTime.Today, "", "", "", 0);
            Assert.Equal(new[] { "Instagram / Spring 100", "None Selected 50" }, report.Tables["tabla1"].Rows.Cast<DataRow>().Select(r => r["RefSourceLabel_Detail"] + " " + Convert.ToDouble(r["Total"])));
            Assert.Equal(new[] { "Instagram / Spring 1", "None Selected 1" }, report.Tables["tabla2"].Rows.Cast<DataRow>().Select(r => r["RefSourceLabel_Detail"] + " " + r["Total"]));
        }

        [Fact]
        public void BirthdayEmailIsDueOnceAYearToPatientsWhoTakeOffers()
        {
            client.BirthdayEmails.Get();
            // Emails go out 2 days before the birthday. The checked day is the base day plus 2,
            // which is both patients' shared birthday in that year.
            client.BirthdayEmails.Update((int)TimePriorToSendType.Days, 2, 0, 0, "Happy birthday", false);
            Assert.Equal(2, Convert.ToInt32(client.BirthdayEmails.GetTemplateInformation()["TimePriorToSendValue"]));
            var offers = client.Patients.Insert("Lee", "Ann", new DateTime(1990, 3, 4), true, false);
            var noOffers = client.Patients.Insert("Roe", "Rick", new DateTime(1970, 3, 4), true, false);
            foreach (var patient in new[] { offers, noOffers })
            {
                client.PatientPersonalInfo.UpdateEmail(patient, "p" + patient + "@example.test");
                // Both patients get an email address. Only the fifth consent flag differs, and it
                // is set just for the patient who takes offers.
                client.PatientConsent.UpdateSendEmailText(patient, true, true, true, true, patient == offers, true, true, true, true);
            }

            var day = new DateTime(2026, 3, 2).AddDays(2);
            // Only the consenting patient is due. Once a sent row is recorded for that year,
            // nobody is due that day, and the same day one year later finds the patient due again.
            Assert.Equal(new object[] { offers }, client.Patients.GetByBirthday(day).Tables[0].Rows.Cast<DataRow>().Select(r => r["PatientId"]));
            client.BirthdayEmailsSent.Insert(offers, 2026, 0);
            Assert.Empty(client.Patients.GetByBirthday(day).Tables[0].Rows);
            Assert.Single(client.Patients.GetByBirthday(day.AddYears(1)).Tables[0].Rows);
        }
    }
}
