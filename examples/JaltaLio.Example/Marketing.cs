/*
 * Registers five marketing jobs on the practice database: web leads (added, listed, accepted), a
 * patient-list rule with a batch message, a marketing text from the practice's number, net revenue
 * by referral source, and the birthday e-mails due on a day. TextingPractice makes sure the
 * practice's SMS row exists before lead acceptance and the marketing text use it. The lead and
 * referral jobs find a referral source by its label and insert it when the lookup gives no id. The
 * jobs return 1 for missing arguments, 2 when the data layer refuses with a plain Exception or a
 * refusal message, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// The practice's row of the SMS service, set up the first time with texting through Telnyx and no numbers yet:
        /// the practice demo has texting switched on, and what it does for a patient reads its numbers.
        /// </summary>
        static DataRow TextingPractice(DataAccessClient client)
        {
            // The SMS provider settings are handed to DefaultAppSettings as name=value pairs
            // before any SMS call is made.
            DefaultAppSettings("TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx", "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
            // The row is inserted only when none exists, so later calls leave an existing practice
            // row and its numbers as they are. A new row gets the global maximum as its message
            // page limit.
            if (client.Sms.GetPracticeById(client.LoggedPracticeId) == null)
                client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, client.LoggedPracticeName, client.LoggedPracticeMembershipUserName, "", false,
                    (int)SmsMessagesInterfaceType.Telnyx, "", "", client.Sms.GetGlobalConfigurationMessagePageLimitMaximum(), client.LoggedUserName);
            // The row is read again after a possible insert, so a new practice also gets its
            // stored row back.
            return client.Sms.GetPracticeById(client.LoggedPracticeId);
        }

        // JaltaLio.DataAccess.Database: marketing. Web leads come in for a referral source and a procedure of interest
        // that the lead form offers, are listed and accepted as patients; a patient-list rule and a batch message to
        // patients; a marketing text from the number the practice orders at the carrier (the Telnyx stand-in); a
        // referral source with the net revenue it brought; the birthday e-mails due on a day.
        static void RegisterMarketing()
        {
            // Commands are add, list and accept. Add needs all eight arguments, list needs the two
            // dates, and accept needs the lead id.
            Job("db-lead", "add FIRST LAST YYYY-MM-DD CELL EMAIL SOURCE INTEREST | list YYYY-MM-DD YYYY-MM-DD | accept LEADID   (a web lead taken in, listed, accepted as a patient)", args =>
            {
                // Every command needs at least one argument after its name.
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    if (args[0] == "add" && args.Length >= 8)
                    {
                        // The lead form offers the referral sources and procedures of interest that the lead settings sync.
                        var source = client.RefSource.GetIdByLabel(args[6]);
                        // A GetIdByLabel result of 0 or less means there is no such source, so one
                        // is inserted under "Web leads".
                        if (source <= 0) source = client.RefSource.Insert(args[6], "Web leads", 4, false);
                        var interest = client.ProcedureCategories.GetIdByName(args[7]);
                        // The procedure of interest follows the same pattern: it is looked up by
                        // name and inserted when there is no id.
                        if (interest <= 0) interest = client.ProcedureCategories.Insert(args[7], false, 0, 0, true, 0);
                        // The synced source ids are taken only from rows whose RefSourceItemId is
                        // 0. Union adds the lead's source once, even if it is already in the list.
                        var sources = client.RefSource.GetSyncedToRamp().Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["RefSourceItemId"]) == 0).Select(r => Convert.ToInt32(r["RefSourceId"])).Union(new[] { source }).ToList();
                        // All synced category ids are kept, with the lead's interest added once.
                        var interests = client.ProcedureCategories.GetSyncedToRamp().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["Id"])).Union(new[] { interest }).ToList();
                        // The settings are read from the first row. First throws when the settings
                        // table has no rows.
                        var settings = client.ConfigRamp.Get().Tables[0].Rows.Cast<DataRow>().First();
                        // The stored settings are written back unchanged except for the interest
                        // and source lists. The last list is passed empty.
                        client.ConfigRamp.Update(Convert.ToInt32(settings["TreatmentPlanId"]), Convert.ToBoolean(settings["UseDefaultPathway"]), Convert.ToInt32(settings["CheckInTemplatePackageId"]),
                            Convert.ToInt32(settings["EmailTemplateId"]), Convert.ToBoolean(settings["UseProcedureOfInterests"]), Convert.ToString(settings["TextTemplate"]), interests, sources, new List<int>());

                        // The result row carries Item1 as the lead, Item2 as a refusal text, Item3
                        // and Item4 as the welcome e-mail's sent flag and reason, and Item5 and
                        // Item6 as the same for the welcome text.
                        var result = client.RampLeads.InsertFromRamp(args[1], args[2], "", ParseDate(args[3]), args[4], args[5], source, 0, "", interest.ToString(), "", 0, "", "", "", "", 0);
                        // Any text in Item2 means the lead was not taken, and the job returns 2.
                        if (Convert.ToString(result["Item2"]) != "")
                        {
                            Console.WriteLine("refused: " + result["Item2"]);
                            return 2;
                        }
                        Console.WriteLine("lead " + result["Item1"] + " from " + args[6] + ", interested in " + args[7]);
                        Console.WriteLine("  welcome e-mail " + (Convert.ToBoolean(result["Item3"]) ? "sent" : "not sent: " + result["Item4"]));
                        Console.WriteLine("  welcome text " + (Convert.ToBoolean(result["Item5"]) ? "sent" : "not sent: " + result["Item6"]));
                    }
                    else if (args[0] == "list" && args.Length >= 3)
                        Print(client.RampLeads.GetForUltraGrid(ParseDate(args[1]), ParseDate(args[2]), true, true, true).Tables[0],
                            "Id", "StatusText", "FirstName", "LastName", "Cell", "Email", "RefSource", "ProcedureOfInterests", "PatientId", "ResponseTimeText");
                    else if (args[0] == "accept")
                    {
                        // A non-numeric LEADID throws here, outside the try.
                        var lead = Int32.Parse(args[1]);
                        // The catch filter matches only exceptions whose type is exactly
                        // Exception. Derived exceptions, such as a missing row, are not turned
                        // into a refusal and propagate.
                        try
                        {
                            // Only a new lead is accepted: an accepted or dismissed one has had its answer.
                            var status = (RampLeadsStatus)Convert.ToInt32(client.RampLeads.GetPatientsToAcceptLeadById(lead).Tables["Lead"].Rows[0]["Status"]);
                            if (status != RampLeadsStatus.New)
                            {
                                Console.WriteLine("refused: lead " + lead + " is " + status);
                                return 2;
                            }
                            // Called for its effect of setting up the practice's SMS row; the
                            // returned row is not used here.
                            TextingPractice(client);
                            client.RampLeads.AcceptById(lead, Environment.MachineName, Environment.UserName);
                        }
                        catch (Exception e) when (e.GetType() == typeof(Exception))
                        {
                            Console.WriteLine("refused: " + e.Message);
                            return 2;
                        }
                        // The lead is read again after acceptance to get its ReceivedDateTime.
                        var row = client.RampLeads.GetAllById(lead);
                        // The grid is queried for the single instant the lead was received, with
                        // other flags than the list command uses. Single throws unless exactly one
                        // row carries the lead's id.
                        var accepted = client.RampLeads.GetForUltraGrid(Convert.ToDateTime(row["ReceivedDateTime"]), Convert.ToDateTime(row["ReceivedDateTime"]), false, true, false).Tables[0]
                            .Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["Id"]) == lead);
                        var patient = Convert.ToInt32(accepted["PatientId"]);
                        var info = client.PatientPersonalInfo.GetByPatientId(patient);
                        // The e-mail comes from the personal info, the cell from the present
                        // address, and the referral label from the patient's RefSourceId.
                        Console.WriteLine("lead " + lead + " accepted as patient " + patient + ": " + accepted["AcceptedPatientFirstName"] + " " + accepted["AcceptedPatientLastName"]
                            + ", " + info["Email"] + ", cell " + client.PatientPresentAddress.GetByPatientId(patient)["Cell"] + ", referred by " + client.RefSource.GetLabelById(Convert.ToInt32(info["RefSourceId"])));
                        // The names of the patient's procedures of interest are joined with
                        // commas.
                        Console.WriteLine("  procedures of interest: " + String.Join(", ", client.PatientProceduresOfInterest2.GetByPatientForListView(patient).Tables[0].Rows.Cast<DataRow>().Select(r => r["Name"])));
                    }
                    else return 1;
                }
                return 0;
            });

            // Arguments are RULE, MINAGE, email or sms, SUBJECT, a start date with time, and one
            // or more patient ids.
            Job("db-batch-message", "RULE MINAGE email|sms SUBJECT \"YYYY-MM-DD HH:MM\" PATIENTID...   (a patient-list rule, a batch message to patients and its details)", args =>
            {
                // Six arguments are needed so that at least one patient id follows the start time.
                if (args.Length < 6) return 1;
                using (var client = OpenDatabase())
                {
                    // The rule: patients of at least MINAGE years (search field 1 is the age, compare type 3 at least).
                    var rule = client.PatientListRules.Insert(args[0], 0);
                    // MINAGE goes in as text with " yrs" appended; for example, MINAGE 40 is
                    // stored as "40 yrs".
                    client.PatientListRuleDetails.Insert(rule, 0, 1, 3, args[1] + " yrs", "", "", "", 0, 0, 1, 0, 0);
                    Console.WriteLine("patient-list rules:");
                    Print(client.PatientListRules.Get().Tables[0], "PatientListRuleId", "RuleName");
                    Console.WriteLine("rule " + rule + " details:");
                    // The DataView keeps only this rule's details, sorted by SearchOrder, and
                    // ToTable copies them into a table for printing.
                    Print(new DataView(client.PatientListRuleDetails.Get().Tables[0], "PatientListRuleId = " + rule, "SearchOrder", DataViewRowState.CurrentRows).ToTable(),
                        "SearchField", "CompareType", "RangeField1String");

                    var start = ParseDate(args[4]);
                    // The SMS flag is true only for exactly "sms". Any other third argument, not
                    // only "email", makes an e-mail batch.
                    var batch = client.BatchMessages.Insert(start, args[3], 0, "", args[2] == "sms");
                    // Every argument from the sixth on is parsed as a patient id; a non-numeric
                    // one throws.
                    client.BatchMessageDetails.Insert(batch, args.Skip(5).Select(Int32.Parse).ToList());
                    Console.WriteLine("batch messages of " + start.ToString("yyyy-MM-dd") + ":");
                    // The listing covers just the start's day, from start.Date to start.Date.
                    Print(client.BatchMessages.GetByStartDateEndDate(start.Date, start.Date).Tables[0], "batchmessageid", "startdate", "subject", "type", "status");
                    Console.WriteLine("batch " + batch + " details:");
                    Print(client.BatchMessageDetails.GetByBatchMessageId(batch).Tables[0], "PatientId", "patientname", "dob", "Status", "ErrorDetail");
                }
                return 0;
            });

            Job("db-marketing-text", "PATIENTID CELLPHONE TEXT   (text a patient from the practice's marketing number, ordered at the carrier (Telnyx stand-in) the first time)", args =>
            {
                if (args.Length < 3) return 1;
                // The patient id is parsed before the database is opened, so a bad id fails
                // without a connection.
                var patientId = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
                {
                    var practice = TextingPractice(client);
                    // A MarketingOrderId of 0 means the practice has no order yet, so a number is
                    // ordered only on the first run.
                    if (Convert.ToInt32(practice["MarketingOrderId"]) == 0)
                    {
                        client.Sms.InsertMarketingPhoneNumberOrder(client.LoggedPracticeId);
                        Console.WriteLine("marketing number ordered");
                    }
                    // Reading the order asks the carrier for the status of the pending orders; a completed one gives its number to the practice.
                    var order = client.Sms.GetMarketingPhoneNumberOrder(client.LoggedPracticeId);
                    // As in db-lead, only exceptions of exactly type Exception become a refusal
                    // with exit code 2.
                    try
                    {
                        client.SmsMessages.SendMarketingMessage(patientId, args[1], args[2]);
                    }
                    catch (Exception e) when (e.GetType() == typeof(Exception))
                    {
                        Console.WriteLine("refused: " + e.Message);
                        return 2;
                    }
                    // The order row was read before the send and is printed after it.
                    PrintRow("order", order, "Id", "TelnyxId", "PhoneNumber", "Status");
                    Console.WriteLine("texted " + args[1] + " from " + client.Sms.GetMarketingPhoneNumber());
                    // Lists the conversation between the patient's number and the practice's
                    // marketing number, both passed through SmsNumber.
                    foreach (var message in client.SmsMessages.GetMessages(patientId, SmsNumber(args[1]), SmsNumber(client.Sms.GetMarketingPhoneNumber(false)), 0, Int32.MaxValue, 1, 50, true))
                        Console.WriteLine("  text " + message.messageEvent + " " + message.messageDateTime.ToString("s") + ": " + message.messageText);
                }
                return 0;
            });

            Job("db-referral-revenue", "SOURCE DETAIL PATIENTID YYYY-MM-DD YYYY-MM-DD   (SOURCE (DETAIL) referred the patient; net revenue by referral source over the locked bills of the period)", args =>
            {
                if (args.Length < 5) return 1;
                using (var client = OpenDatabase())
                {
                    // Same label lookup and insert as in db-lead, here with an empty group.
                    var source = client.RefSource.GetIdByLabel(args[0]);
                    if (source <= 0) source = client.RefSource.Insert(args[0], "", 4, false);
                    // The patient's referral source is set to SOURCE, with DETAIL as its detail
                    // text.
                    client.PatientPersonalInfo.UpdateRefSource(Int32.Parse(args[2]), source, args[1], 0);
                    Console.WriteLine("referral sources:");
                    Print(client.RefSource.Get().Tables[0], "RefSourceId", "Label", "RefSourceType");
                    // The report's first table is printed as net revenue and its second as
                    // patients, both with the RefSourceLabel_Detail and Total columns.
                    var report = client.Reports.GetNetRevenueByReferralSource(ParseDate(args[3]), ParseDate(args[4]), "", "", "", 0);
                    Console.WriteLine("net revenue:");
                    Print(report.Tables["tabla1"], "RefSourceLabel_Detail", "Total");
                    Console.WriteLine("patients:");
                    Print(report.Tables["tabla2"], "RefSourceLabel_Detail", "Total");
                }
                return 0;
            });

            Job("db-birthday-emails", "YYYY-MM-DD [DAYSBEFORE]   (the birthday e-mails due on the day, DAYSBEFORE days ahead of the birthday)", args =>
            {
                if (args.Length < 1) return 1;
                // DAYSBEFORE is optional and defaults to 0.
                var days = args.Length > 1 ? Int32.Parse(args[1]) : 0;
                using (var client = OpenDatabase())
                {
                    client.BirthdayEmails.Get();
                    // Every run overwrites the settings: the time before sending is counted in
                    // days, set to DAYSBEFORE, and the subject names the logged-in practice.
                    client.BirthdayEmails.Update((int)TimePriorToSendType.Days, days, 0, 0, "Happy birthday from " + client.LoggedPracticeName, false);
                    PrintRow("settings", client.BirthdayEmails.GetTemplateInformation(), "TimePriorToSendType", "TimePriorToSendValue", "EmailSubject", "Disabled");
                    // Mails sent DAYSBEFORE days ahead fall due on the given day for birthdays
                    // that many days later. For example, with a DAYSBEFORE of 3, the patients
                    // listed have their birthday on the given day plus 3.
                    var birthday = ParseDate(args[0]).AddDays(days);
                    Console.WriteLine("due on " + args[0] + " (birthdays on " + birthday.ToString("MM-dd") + "):");
                    Print(client.Patients.GetByBirthday(birthday).Tables[0], "PatientId", "PatientFirstname", "PatientLastname", "PatientSex", "PatientEmail");
                }
                return 0;
            });
        }
    }
}
