using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Configuration;
using Amazon.S3;
using Amazon.SimpleNotificationService;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using JaltaLio.Storage;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>Practice files under ./storage, or on the S3 server of AWS_ENDPOINT_URL_S3 (a local moto server is started without it).</summary>
        static IStorageClient PracticeStorage(String kind, out Process s3Server)
        {
            s3Server = null;
            if (kind != "s3") return new LocalStorageClient { InitialPath = Path.GetFullPath("storage") };
            s3Server = StartS3();
            var bucket = Environment.GetEnvironmentVariable("JALTALIO_S3_BUCKET") ?? "jaltalio";
            using (var s3 = new AmazonS3Client())
                if (!Amazon.S3.Util.AmazonS3Util.DoesS3BucketExistV2(s3, bucket)) s3.PutBucket(bucket);
            return new AmazonStorageClient { BucketName = bucket, PrefixKeyBase = "practices/{practice}/" };
        }

        static void StopServer(Process server)
        {
            if (server != null && !server.HasExited) server.Kill();
        }

        static void PrintRow(String title, DataRow row, params String[] columns)
        {
            Console.WriteLine(title + ": " + (row == null ? "(none)" : String.Join(", ", columns.Select(c => c + "=" + row[c]))));
        }

        // JaltaLio.DataAccess.Database: a patient document in the practice's file store (Storage over IStorageClient)
        // and its record.
        static void RegisterDocuments()
        {
            Job("db-document", "local|s3 PATIENTID FILE [DOCUMENTTYPE]   (file FILE as a document of the patient, store it through the practice storage and fetch it back)", args =>
            {
                if (args.Length < 3) return 1;
                if (!File.Exists(args[2]))
                {
                    Console.WriteLine("there is no file " + args[2]);
                    return 1;
                }
                var storage = PracticeStorage(args[0], out Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var row = client.ClinicalDocuments.Insert(Int32.Parse(args[1]), args.Length > 3 ? args[3] : "PDF Document", "DOCUMENTS", Path.GetFileName(args[2]), DateTime.Now, 0);
                        if (row["Error"].ToString() != "")
                        {
                            Console.WriteLine(row["Error"]);
                            return 1;
                        }
                        var documentId = Convert.ToInt32(row["CDocumentId"]);
                        var bytes = File.ReadAllBytes(args[2]);
                        client.Storage.Upload(Convert.ToInt32(row["StorageId"]), bytes);
                        Console.WriteLine("stored " + args[2] + " (" + bytes.Length + " bytes) as document " + documentId);

                        var storageId = client.ClinicalDocuments.GetFileStorageIdById(documentId);
                        var back = client.Storage.Download(storageId);
                        PrintRow("document", client.ClinicalDocuments.GetById(documentId), "CDocumentId", "PatientId", "DocumentTypeId", "Description", "FileStorageId");
                        PrintRow("storage", client.Storage.GetById(storageId), "Id", "Path", "Extension");
                        Console.WriteLine("fetched " + back.Length + " bytes, same as stored: " + back.SequenceEqual(bytes));
                        return back.SequenceEqual(bytes) ? 0 : 1;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });
        }

        /// <summary>The SMS, e-prescribing and mail settings the jobs need, unless the program's config already has them.</summary>
        static void DefaultAppSettings(params String[] settings)
        {
            foreach (var setting in settings)
            {
                var pair = setting.Split(new[] { '=' }, 2);
                if (ConfigurationManager.AppSettings[pair[0]] == null) SetAppSetting(pair[0], pair[1]);
            }
        }

        // JaltaLio.DataAccess.Database: a mail read from an Outlook .msg file (Email.ConvertMsgToPdf through MsgReader) is
        // answered from the practice's Google mailbox (JaltaLio.OAuthEmails' path, to its stand-in); a text goes to the
        // patient's cell phone and the reply comes back through the carrier the practice's SMS settings name (Twilio or
        // Telnyx stand-ins). Each message leaves its row in the practice database. Files are kept on the local S3 server,
        // which also takes the SNS notice of a received text.
        static void RegisterMessaging()
        {
            Job("db-messaging", "PATIENTID FILE.msg PRACTICEMAIL twilio|telnyx PRACTICEPHONE CELLPHONE [REPLY]   (file and answer a .msg mail through the practice's mailbox, text the patient and take the reply)", args =>
            {
                if (args.Length < 6) return 1;
                DefaultAppSettings("TwillioAccountSid=AC" + Guid.Empty.ToString("N"), "TwillioAuthToken=token", "TelnyxApiKey=KEY", "TelnyxWebhookUrl=http://127.0.0.1/telnyx",
                    "TelnyxWebhookFailoverUrl=http://127.0.0.1/telnyx-failover", "TelnyxMessagingProfilePrefix=JaltaLio");
                int patientId = Int32.Parse(args[0]);
                bool telnyx = args[3] == "telnyx";
                var storage = PracticeStorage("s3", out Process server);
                if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_SNS") == null)
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SNS", Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3"));
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    using (var sns = new AmazonSimpleNotificationServiceClient())
                    {
                        client.AmazonSNSTopic = sns.CreateTopic("jaltalio-inbox").TopicArn;

                        // The mail: filed as a document of the patient, read into its editor form, and answered from
                        // the practice's Google mailbox (UserId 0), signed in through the stand-in.
                        // Enrolling a mailbox also registers it with the email sending service, which can't be had here:
                        // the row its first Google sign-in leaves is made directly, later sign-ins renew the token.
                        if (client.EmailServers.GetByUserId(0) == null)
                            client.Execute("INSERT INTO EmailServers (UserId, EmailServerType, CreatedDate, Account, JsonToken) VALUES (0, ?type, NOW(), ?account, '')",
                                new System.Collections.Generic.Dictionary<String, Object> { { "?type", (int)EmailServerType.Gmail }, { "?account", args[2] } });
                        client.EmailServers.InsertOrUpdate(EmailServerType.Gmail, DateTime.Now, args[2], OAuthSignIn.SignIn.GoogleToken(), 0);
                        var mail = new MsgReader.Msg(args[1]);
                        String subject, sender;
                        try
                        {
                            subject = mail.GetSubjectProperty();
                            sender = mail.GetSenderProperty();
                        }
                        finally
                        {
                            mail.Close();
                        }
                        var msg = File.ReadAllBytes(args[1]);
                        var filed = client.ClinicalDocuments.Insert(patientId, "Email", "DOCUMENTS", subject, DateTime.Now, 0);
                        client.Storage.Upload(Convert.ToInt32(filed["StorageId"]), msg);
                        var read = new Email(client).ConvertMsgToPdf(msg, Convert.ToInt32(filed["StorageId"]));
                        Console.WriteLine("mail \"" + subject + "\" from " + sender + " filed as document " + filed["CDocumentId"] + ", read into " + (read == null ? 0 : read.Length) + " bytes");

                        var answer = new MimeMessage { Subject = "RE: " + subject, Body = new TextPart("plain") { Text = "We received your mail." } };
                        answer.From.Add(MailboxAddress.Parse(args[2]));
                        answer.To.Add(MailboxAddress.Parse(sender));
                        var reply = client.ClinicalDocuments.Insert(patientId, "Email", "DOCUMENTS", answer.Subject, DateTime.Now, 0);
                        using (var stream = new MemoryStream())
                        {
                            answer.WriteTo(stream);
                            client.Storage.Upload(Convert.ToInt32(reply["StorageId"]), stream.ToArray());
                        }
                        Console.WriteLine("answer sent to " + sender + ": " + client.ClinicalDocuments.SendEmailById(Convert.ToInt32(reply["CDocumentId"])));

                        // The text: the practice's SMS settings choose the carrier and its numbers.
                        client.Sms.InsertOrUpdatePractice(client.LoggedPracticeId, client.LoggedPracticeName, client.LoggedPracticeMembershipUserName, args[4], false,
                            telnyx ? (int)SmsMessagesInterfaceType.Telnyx : (int)SmsMessagesInterfaceType.Twilio, args[4], args[4], client.Sms.GetGlobalConfigurationMessagePageLimitMaximum(), client.LoggedUserName);
                        // The patient's cell phone on the present address, as the practice keeps it: the number after the
                        // country code of the practice's culture. A reply from it is filed under the patient.
                        var countryCode = client.Cultures.GetDefaultCountryPhoneCode();
                        var cell = SmsNumber(args[5]);
                        client.PatientPresentAddress.InsertIfNotExits(patientId);
                        client.PatientPresentAddress.UpdateCell(patientId, cell.StartsWith("+" + countryCode) ? cell.Substring(countryCode.Length + 1) : cell.TrimStart('+'));
                        client.SmsMessages.SendCorrespondenceMessage(patientId, args[5], "We received your mail \"" + subject + "\".");
                        Console.WriteLine("texted " + args[5] + " from " + client.Sms.GetCorrespondencePhoneNumber());

                        // The patient's reply reaches the carrier, which hands it on: a Twilio account lists it, Telnyx
                        // posts an event to the practice's webhook.
                        var text = args.Length > 6 ? args[6] : "Thank you";
                        if (telnyx)
                            client.TelnyxEvents.Insert(JsonConvert.SerializeObject(new
                            {
                                record_type = "event",
                                data = new
                                {
                                    event_type = "message.received",
                                    payload = new
                                    {
                                        id = Guid.NewGuid().ToString(),
                                        from = new { phone_number = args[5] },
                                        to = args[4],
                                        text,
                                        media = new object[0],
                                        messaging_profile_id = Convert.ToString(client.Sms.GetPracticeById(client.LoggedPracticeId)["CorrespondenceTelnyxProfileId"])
                                    }
                                }
                            }));
                        else
                            TwilioInbound(args[5], args[4], text);
                        if (telnyx) client.Sms.DownloadTelnyxMessages();
                        else client.Sms.DownloadTwilioMessages();
                        client.Sms.DownloadMessagesForPractice(telnyx);

                        foreach (var message in client.SmsMessages.GetMessages(patientId, SmsNumber(args[5]), SmsNumber(args[4]), 0, Int32.MaxValue, 1, 50))
                            Console.WriteLine("  text " + message.messageEvent + " " + message.messageDateTime.ToString("s") + ": " + message.messageText);
                        foreach (DataRow row in client.SmsReceived.GetForListView(true, true, 4, DateTime.Today, DateTime.Today).Tables[0].Rows)
                            Console.WriteLine("  text received " + Convert.ToDateTime(row["Date"]).ToString("s") + " from " + row["From"] + " (patient " + row["PatientId"] + "): " + row["Body"]);
                        foreach (DataRow row in client.PatientCommunications.GetByPatientForMessageListBox(patientId).Tables[0].Rows)
                            Console.WriteLine("  communication " + String.Join(" | ", row.ItemArray));
                        return 0;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });
        }

        // A US number as the practice's text messages store it: +1 and ten digits.
        static String SmsNumber(String number)
        {
            var digits = new String(number.Where(Char.IsDigit).ToArray());
            return digits.Length == 10 ? "+1" + digits : "+" + digits;
        }

        /// <summary>A text the Twilio account receives: the stand-in keeps it as a message file of the account's folder.</summary>
        static void TwilioInbound(String from, String to, String body)
        {
            var folder = ConfigurationManager.AppSettings["TwilioFolder"] ?? Environment.GetEnvironmentVariable("TwilioFolder") ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "twilio");
            folder = Path.Combine(folder, "2010-04-01", "Accounts", ConfigurationManager.AppSettings["TwillioAccountSid"], "Messages");
            Directory.CreateDirectory(folder);
            var message = new Twilio.Message { Sid = "SM" + Guid.NewGuid().ToString("N"), AccountSid = ConfigurationManager.AppSettings["TwillioAccountSid"], From = from, To = to, Body = body, Direction = "inbound", Status = "received", DateCreated = DateTime.UtcNow, DateSent = DateTime.UtcNow };
            File.WriteAllText(Path.Combine(folder, message.Sid + ".json"), JsonConvert.SerializeObject(message));
        }

        /// <summary>
        /// A partner of the HL7 service signed in as the web service signs it in, by its claims: its messages go
        /// through the HL7 database and the HL7 folder of the storage, not through a practice database of its own.
        /// </summary>
        static DataAccessClient PartnerClient(DataAccessClient practice, String membershipUserName)
        {
            var partner = new DataAccessClient
            {
                PracticesPrefix = practice.PracticesPrefix,
                SharedTablesPrefix = practice.SharedTablesPrefix,
                ConnectionString = practice.GetConnectionStringForPractices(),
                ConnectionStringReadOnly = practice.GetConnectionStringReadOnlyForPractices(),
                ConnectionStringMain = practice.ConnectionStringMain,
                ConnectionStringReadOnlyMain = practice.ConnectionStringReadOnlyMain,
                StorageClient = practice.StorageClient
            };
            var claims = new[] { "LoginId=0", "UserName=" + membershipUserName, "PracticeId=0", "PracticeName=" + membershipUserName, "PracticeMembershipUserName=" + membershipUserName,
                "PracticeVersion=" + practice.LoggedPracticeVersion, "PracticeTimeZone=+00:00", "UserId=0", "UserTimeZone=+00:00" };
            partner.Login(new System.Security.Claims.ClaimsPrincipal(new System.Security.Claims.ClaimsIdentity(claims.Select(c => new System.Security.Claims.Claim(c.Split('=')[0], c.Substring(c.IndexOf('=') + 1))))), "");
            return partner;
        }

        // JaltaLio.DataAccess.Database: the Compass partner sends a patient (ADT) through the HL7 service; Received.Run
        // files it into the practice database. A lab result (ORU) is filed as the lab result of its patient; LabCorp
        // results also fill the practice's report-of-record template (an RTF file given here) into a document.
        static void RegisterHl7Receive()
        {
            Job("db-hl7-receive", "ADTFILE cpl|labcorp ORUFILE [TEMPLATE.rtf]   (receive a Compass patient through the HL7 message table and file a lab result)", args =>
            {
                if (args.Length < 3) return 1;
                var storage = new LocalStorageClient { InitialPath = Path.GetFullPath("storage") };
                using (var client = OpenDatabase(storage: storage))
                using (var partner = PartnerClient(client, "compass"))
                {
                    var adt = Hl7Text(args[0]);
                    var header = new JaltaLio.HL7.Default.Incoming.DefaultMessage();
                    header.Parse(adt);
                    var config = client.HL7.GetConfig();
                    config.CompassEnabled = true;
                    config.CompassFacilityId = header.Header.RecevingFacility;
                    config.CompassThirdPartyFacilityId = header.Header.SendingFacility;
                    client.HL7.UpdateConfig(config);

                    var messageId = partner.HL7.CreateMessage(adt);
                    Console.WriteLine("Compass sent message " + messageId);
                    client.Received.Run();
                    var received = client.Received.GetMessagesProcessed(DateTime.Today, DateTime.Today).Tables[0];
                    var errors = client.Received.GetMessagesErrors(DateTime.Today, DateTime.Today).Tables[0];
                    foreach (DataRow row in received.Rows) Console.WriteLine("  filed message " + row["messageid"]);
                    foreach (DataRow row in errors.Rows) Console.WriteLine("  not filed message " + row["messageid"] + ": " + row["error"]);
                    foreach (DataRow row in partner.HL7.GetResponses(0).Tables[0].Rows) Console.WriteLine("  answer to message " + row["MessageId"] + ": " + String.Join(" | ", row["ResponseText"].ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)));

                    DataRow lab;
                    if (args[1] == "labcorp")
                    {
                        if (args.Length > 3)
                        {
                            var templateId = client.DocumentTemplates.Insert(1, "LabCorpReportOfRecord", "LabCorp report of record", "PDF Document", "Labs", false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
                            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId), File.ReadAllText(args[3]));
                        }
                        using (var control = new FullTextControl(client))
                            lab = client.HL7OrderLabResults.ProcessLabCorpHl7Messages(control, Hl7Lines(args[2]), false, false);
                    }
                    else
                        lab = client.HL7OrderLabResults.ProcessCPLHl7Messages(Hl7Lines(args[2]), false, false);
                    PrintRow("lab result", lab, "PatientId", "LastName", "FirstName", "TestResultId");
                    var report = client.ClinicalDocuments.GetByPatientIdAndDescription(Convert.ToInt32(lab["PatientId"]), "LabCorp Lab Report: %");
                    if (report != null)
                        Console.WriteLine("  report of record: document " + report["CDocumentId"] + ", " + client.Storage.Download(Convert.ToInt32(report["FileStorageId"])).Length + " bytes");
                    return errors.Rows.Count == 0 && received.Rows.Count > 0 ? 0 : 1;
                }
            });
        }

        /// <summary>
        /// Points the endpoint the prescribing code opens (Update1Soap) at the address given, in this program's config
        /// file, and has the running program read the file again.
        /// </summary>
        static void SetUpdate1Endpoint(Uri address)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var client = ServiceModelSectionGroup.GetSectionGroup(config).Client;
            foreach (ChannelEndpointElement old in client.Endpoints.Cast<ChannelEndpointElement>().Where(e => e.Name == "Update1Soap").ToList()) client.Endpoints.Remove(old);
            client.Endpoints.Add(new ChannelEndpointElement { Name = "Update1Soap", Address = address, Binding = "basicHttpBinding", Contract = "NewCropUpdate1.Update1Soap" });
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("system.serviceModel/client");
            var system = typeof(ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.GetValue(null);
            system?.GetType().GetField("cfg", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.SetValue(system, null);
        }

        /// <summary>
        /// Starts the e-prescribing stand-in on a thread of its own: Mono's service host leaves an ambient transaction on
        /// the thread that opens it, which the database connections opened there afterwards would be enlisted in.
        /// </summary>
        static NewCropWebServices.Update1 StartUpdate1(String partnerName, String name, String password)
        {
            NewCropWebServices.Update1 service = null;
            var thread = new System.Threading.Thread(() => service = new NewCropWebServices.Update1(FreePort(), partnerName, name, password));
            thread.Start();
            thread.Join();
            return service;
        }

        static Int32 FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // JaltaLio.DataAccess.Database: e-prescribing against the stand-in service. A new-prescription script is built
        // for a patient of the practice database and posted to the service's compose page, where DRUG is prescribed;
        // the pharmacy asks for a renewal; the patient's medication and allergy history and the renewal requests are
        // read back.
        static void RegisterPrescribe()
        {
            Job("db-prescribe", "PROVIDERID LOCATIONID PATIENTID DRUG   (prescribe DRUG for the patient through the e-prescribing stand-in and read the history back)", args =>
            {
                if (args.Length < 4) return 1;
                DefaultAppSettings("NewCropPartnerName=JaltaLio", "NewCropName=demo", "NewCropPassword=demo", "NewCropProductName=JaltaLio", "NewCropProductVersion=1.0");
                using (var service = StartUpdate1(ConfigurationManager.AppSettings["NewCropPartnerName"], ConfigurationManager.AppSettings["NewCropName"], ConfigurationManager.AppSettings["NewCropPassword"]))
                {
                    SetUpdate1Endpoint(service.Address);
                    using (var client = OpenDatabase())
                    {
                        int patientId = Int32.Parse(args[2]);
                        var request = client.RXOrderXmlRequests.InsertPrescriptionScript(Int32.Parse(args[0]), Int32.Parse(args[1]), patientId);
                        if (Convert.ToBoolean(request["ErrorReceived"]) || !Convert.ToBoolean(request["IsPatientInformationValid"]))
                        {
                            Console.WriteLine(request["ErrorText"] + " " + request["ShowPatientInformationAlert"]);
                            return 1;
                        }
                        Console.WriteLine("script of request " + request["RxOrderXmlRequestId"] + ": " + request["Script"].ToString().Length + " characters");

                        String prescription;
                        using (var web = new WebClient())
                        {
                            var form = new System.Collections.Specialized.NameValueCollection { { "RxInput", request["Script"].ToString() }, { "drug", args[3] }, { "dispense", "30" }, { "refills", "1" }, { "sig", "1 daily" } };
                            prescription = System.Text.Encoding.UTF8.GetString(web.UploadValues(service.ComposeAddress, form));
                        }
                        Console.WriteLine("prescribed " + args[3] + ": " + prescription + ", renewal asked: " + service.RequestRenewal(prescription));

                        foreach (DataRow row in client.Prescribe.GetPrescriptionDetails(patientId, DateTime.Today.AddYears(-1), DateTime.Today.AddDays(1)).Rows)
                            Console.WriteLine("  medication " + row["DrugInfo"] + " (" + row["PrescriptionDate"] + ")");
                        foreach (DataRow row in client.Prescribe.GetPatientAllergies(patientId).Rows)
                            Console.WriteLine("  allergy " + String.Join(" | ", row.ItemArray));
                        foreach (DataRow row in client.Prescribe.GetPatientFreeTextAllergies(patientId).Rows)
                            Console.WriteLine("  allergy (free text) " + String.Join(" | ", row.ItemArray));
                        var renewals = client.Prescribe.GetRefillRequests();
                        foreach (DataRow row in renewals.Rows)
                            Console.WriteLine("  renewal request " + String.Join(" | ", row.ItemArray));
                        return renewals.Rows.Count > 0 ? 0 : 1;
                    }
                }
            });
        }
    }
}
