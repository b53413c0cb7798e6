using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;
using MimeKit;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>
        /// A document template of the practice: its row (the one of that name, else a new one), and its RTF (with merge
        /// fields) in the practice storage.
        /// </summary>
        static Int32 InsertTemplate(DataAccessClient client, Int32 templateType, String name, String documentType, String tab, String rtfFile)
        {
            var rtf = File.ReadAllText(rtfFile);
            var row = client.DocumentTemplates.GetByTemplateName(name);
            var templateId = row != null ? Convert.ToInt32(row["DocumentTemplateId"]) : client.DocumentTemplates.Insert(templateType, name, name, documentType, tab, false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId), rtf);
            return templateId;
        }

        // JaltaLio.DataAccess.Database: a letter template with merge fields is added to the patient's documents filled in
        // (kept as the mail it would be sent as), an encounter note is made from it and read back as HTML, and it is given
        // as a handout.
        static void RegisterTemplateDocuments()
        {
            Job("db-letter", "PATIENTID TEMPLATE.rtf PATIENTEMAIL   (file a letter template filled for the patient, make an encounter note from it and give it as a handout; files on the local S3 server, whose practice folder the note's pictures go under)", args =>
            {
                if (args.Length < 3) return 1;
                int patientId = Int32.Parse(args[0]);
                var storage = PracticeStorage("s3", out System.Diagnostics.Process server);
                try
                {
                    using (var client = OpenDatabase(storage: storage))
                    {
                        var name = Path.GetFileNameWithoutExtension(args[1]);
                        var templateId = InsertTemplate(client, 1, name, "Email", "Letters", args[1]);
                        Console.WriteLine("template " + templateId + " \"" + name + "\"");
    
                        // The letter: its merge fields filled for the patient, the mail it makes filed as a patient document.
                        client.DocumentTemplates.AddToPatientDocuments(templateId, patientId, -1, args[2], client.LoggedPracticeName, "office@" + client.LoggedPracticeMembershipUserName + ".test",
                            client.DocumentTemplates.GetEmailSubjectById(templateId), true, "Letter " + name, name, "");
                        var letter = client.ClinicalDocuments.GetByPatientIdAndDescription(patientId, name);
                        if (letter == null) return 1;
                        PrintRow("letter", letter, "CDocumentId", "Description", "DocumentTypeId");
                        using (var stream = new MemoryStream(client.Storage.Download(Convert.ToInt32(letter["FileStorageId"]))))
                        {
                            var mail = MimeMessage.Load(stream);
                            Console.WriteLine("  to " + mail.To + ", subject \"" + mail.Subject + "\"");
                            Console.WriteLine("  " + HtmlText(mail.HtmlBody));
                        }
    
                        // The encounter note made from the same template, read back as HTML.
                        var noteId = client.PatientEncounterNotes.InsertForEncounterNote(patientId, new List<Int32> { templateId }, client.LoggedUserId, client.LoggedUserId, DateTime.Now, DateTime.Today,
                            0, 0, 0, 0, 0, 0, false);
                        Console.WriteLine("encounter note " + noteId + ": " + HtmlText(client.PatientEncounterNotes.GetNoteRtfAsHtmlById(noteId)));
    
                        // The handout: the template given to the patient, filed as a document of its own.
                        var handout = client.PatientHandouts.Insert(patientId, DateTime.Now, templateId, "PDF Document", "Handouts", name + " (handout)", DateTime.Now, DateTime.Now, true);
                        var rpn = client.GetCalvoTiaRpn();
                        var pdf = rpn.RpsStrToBytes(rpn.RpsConvertBuffer(client.DocumentTemplates.GetTemplateRtfLabs(templateId, patientId)));
                        client.Storage.Upload(Convert.ToInt32(handout["StorageId"]), pdf);
                        PrintRow("handout", handout, "PatientHandoutId", "CDocumentId", "StorageId");
                        Console.WriteLine("  printed for the patient: " + pdf.Length + " bytes of PDF");
                        Console.WriteLine("handouts:");
                        Print(client.PatientHandouts.GetByPatientForListView(patientId).Tables[0], "PatientHandoutId", "EntryDate", "DisplayName", "Username", "Tag1");
                        return 0;
                    }
                }
                finally
                {
                    StopServer(server);
                }
            });
        }

        /// <summary>The consent fields of PatientConsent.Update, in the order of its change flags (flag 0 is not used).</summary>
        static readonly String[] ConsentFields = { "", "mailaddresstype", "mail", "email", "home", "cell", "work", "emailreminder", "emailotherinfo", "workvoicemail", "workmessage",
            "cellvoicemail", "cellmessage", "homevoicemail", "homemessage", "preferredcontactmethod", "workbtcid", "homebtcid", "cellbtcid", "emailmarketing", "textpage",
            "textpagereminder", "textpagemarketing", "photosmedical", "photosoffice", "photosinternet", "photosdate", "photolimitation", "textmedicalandscheduling" };

        // JaltaLio.DataAccess.Database: a consent form (a template shared with the patient portal) is made into the
        // patient's signature document, filed as a PDF, listed among the patient's consent documents and signed with the
        // user's signature; the patient's communication consents are given and read back.
        static void RegisterConsents()
        {
            Job("db-consent", "PATIENTID TEMPLATE.rtf SIGNATURE.png CONSENT[,CONSENT...]   (sign a consent form made for the patient; CONSENT: email, emailreminder, emailotherinfo, emailmarketing, textpage, ... given)", args =>
            {
                if (args.Length < 4) return 1;
                int patientId = Int32.Parse(args[0]);
                var given = args[3].ToLowerInvariant().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var valued = new[] { "mailaddresstype", "preferredcontactmethod", "workbtcid", "homebtcid", "cellbtcid", "photosdate", "photolimitation" };
                var unknown = given.Where(c => Array.IndexOf(ConsentFields, c) < 1 || valued.Contains(c)).ToList();
                if (unknown.Count > 0)
                {
                    Console.WriteLine("unknown consent: " + String.Join(", ", unknown));
                    return 1;
                }
                var signature = File.ReadAllBytes(args[2]);
                using (var client = OpenDatabase())
                {
                    var name = Path.GetFileNameWithoutExtension(args[1]);
                    var templateId = InsertTemplate(client, 1, name, "PDF Document", "Consents", args[1]);
                    client.DocumentTemplates.UpdateSyncToMyJaltaLio(templateId, true, true);

                    // The signature documents: the form filled for the patient, filed as a PDF document of the form.
                    var rpn = client.GetCalvoTiaRpn();
                    foreach (DataRow row in client.PatientEncounterNotes.CreateSignatureDocuments(patientId, new List<Int32> { templateId }, 0, 0, 0, 1).Tables[0].Rows)
                    {
                        var document = client.ClinicalDocuments.Insert(patientId, "PDF Document", "Consents", name, DateTime.Now, 0, "", 0, Convert.ToInt32(row["DocumentTemplateId"]));
                        if (document["Error"].ToString() != "")
                        {
                            Console.WriteLine(document["Error"]);
                            return 1;
                        }
                        client.Storage.Upload(Convert.ToInt32(document["StorageId"]), rpn.RpsStrToBytes(rpn.RpsConvertBuffer(row["RTF"].ToString())));
                    }
                    Console.WriteLine("consent documents:");
                    var consents = client.ClinicalDocuments.GetConsentDocumentsByPatientId(patientId).Tables[0];
                    Print(consents, "CDocumentId", "Description", "FormId", "createddate");
                    if (consents.Rows.Count == 0) return 1;

                    // Signed by the user: the signature image goes into the user's signature file.
                    client.Storage.Upload(client.Users.GetSignatureStorageIdById(client.LoggedUserId), signature);
                    var documentId = Convert.ToInt32(consents.Rows[0]["CDocumentId"]);
                    var storageId = client.ClinicalDocuments.GetFileStorageIdById(documentId);
                    var before = client.Storage.Download(storageId).Length;
                    client.ClinicalDocuments.ApplySignatureById(documentId, false);
                    var signed = client.Storage.Download(storageId);
                    Console.WriteLine("document " + documentId + " signed: " + before + " bytes before, " + signed.Length + " after, " + new ExpertPdf.PdfCreator.Document(new MemoryStream(signed)).Pages.Count + " page(s)");

                    // The communication consents the patient gave.
                    var changed = new Boolean[ConsentFields.Length];
                    foreach (var consent in given) changed[Array.IndexOf(ConsentFields, consent)] = true;
                    Func<String, Boolean> on = field => changed[Array.IndexOf(ConsentFields, field)];
                    client.PatientConsent.Update(patientId, 0, on("mail"), on("email"), on("home"), on("cell"), on("work"), on("emailreminder"), on("emailotherinfo"), on("workvoicemail"), on("workmessage"),
                        on("cellvoicemail"), on("cellmessage"), on("homevoicemail"), on("homemessage"), 0, 0, 0, 0, on("emailmarketing"), on("textpage"), on("textpagereminder"), on("textpagemarketing"),
                        on("photosmedical"), on("photosoffice"), on("photosinternet"), DateTime.Today, "", on("textmedicalandscheduling"), changed);
                    PrintRow("consents", client.PatientConsent.GetById(patientId), "Email", "EmailReminder", "EmailOtherInfo", "EmailMarketing", "TextPage", "TextPageReminder", "TextPageMarketing");
                    Console.WriteLine("  e-mail for marketing: " + client.PatientConsent.HasEmailConsentForMarketing(patientId) + ", e-mail for medical and scheduling: " + client.PatientConsent.HasEmailMedicalScheduleConsent(patientId));
                    return 0;
                }
            });
        }

        // JaltaLio.DataAccess.Database: an outgoing fax of the patient is queued with its task and listed as pending. The
        // eFax service posts an event to the practice's webhook for each fax: the one that the outgoing fax was delivered
        // (made here, as the service sends it) and the one of a fax received at the practice's number (the JSON given). The
        // events are routed to the practice and taken: the fax is marked sent and its task done, the received fax waits to
        // be downloaded.
        static void RegisterFax()
        {
            Job("db-fax", "PATIENTID TOFAX PRACTICEFAX EVENT.json   (queue a fax and have it marked sent by the eFax event; take the eFax event of a fax received at the practice's number)", args =>
            {
                if (args.Length < 4) return 1;
                int patientId = Int32.Parse(args[0]);
                var inbound = File.ReadAllText(args[3]);
                using (var client = OpenDatabase())
                {
                    client.EFax.UpdateConfiguration(client.LoggedPracticeMembershipUserName + "-efax", args[2], true, "", "", false);

                    // Outgoing: the fax and the task that follows it until it is sent.
                    var faxNumber = "out" + DateTime.Now.Ticks;
                    var faxId = client.Faxes.Insert(Guid.NewGuid().ToString("N"), "Patients", patientId, args[1], faxNumber);
                    var taskId = client.Tasks.Insert(patientId, "Fax", "Fax", 1, "Fax to " + args[1], client.LoggedUserId, DateTime.Now, DateTime.Now.AddDays(1), client.LoggedUserName, 0, false);
                    client.Tasks.UpdatePriorityDeadline(taskId, 1, DateTime.Now.AddDays(1), faxId);
                    Console.WriteLine("fax " + faxId + " to " + args[1] + " queued with task " + taskId + "; pending faxes:");
                    Print(client.Faxes.GetPendingFaxes().Tables[0], "FaxId", "TransactionId", "Fax_Id");

                    // The webhook's events: the outgoing fax delivered, and the fax received.
                    var sent = client.EFaxEvents.Insert(Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        direction = "OUTBOUND", fax_id = faxNumber, status = "complete", completed_timestamp = DateTime.UtcNow,
                        client_data = new { client_id = client.LoggedPracticeId.ToString(), client_reference_id = client.LoggedPracticeId.ToString() }
                    }));
                    var received = client.EFaxEvents.Insert(inbound);
                    client.EFaxEvents.Process();
                    client.EFaxEvents.ProcessPractice();
                    var error = false;
                    foreach (var eventId in new[] { sent, received })
                    {
                        var faxEvent = client.GetDataRow("SELECT * FROM {PracticesPrefix}EFaxEvents WHERE Id = ?id", new Dictionary<String, Object> { { "?id", eventId } });
                        PrintRow("eFax event", faxEvent, "Id", "PracticeId", "Type", "Processed", "Error", "ErrorMessage");
                        error |= Convert.ToBoolean(faxEvent["Error"]);
                    }
                    PrintRow("fax", client.Faxes.GetById(faxId), "FaxId", "To", "Status", "SentDate");
                    PrintRow("task", client.Tasks.GetById(taskId), "TaskId", "Notes", "Status", "Finished");
                    Console.WriteLine("still pending: " + client.Faxes.GetPendingFaxes().Tables[0].Rows.Count);
                    Console.WriteLine("received faxes to download:");
                    Print(client.FaxesDownload.GetNotProcessedNotDownloaded().Tables[0], "FaxDownloadId", "FaxId", "FileName", "ReceivedDate");
                    Console.WriteLine("downloaded, not yet processed:");
                    Print(client.FaxesDownload.GetNotProcessed().Tables[0], "FaxDownloadId", "FaxId", "FileName", "ReceivedDate");
                    return error ? 1 : 0;
                }
            });
        }

        /// <summary>The chart sections whose "no data" alert PatientAlertByPatient.GetPatientAllAlerts reads.</summary>
        static readonly String[] ChartSections = { "chiefcomplaints", "problemlist", "vitalsigns", "allergies", "medications", "immunizations", "injectables", "measurements",
            "tissueexpanders", "implants", "massages", "aesthetics", "diagnoses", "procedures", "surgeries", "pastsurgicalhistory", "hospitalizations", "productsused",
            "familyhistory", "lasertreatments", "SocialHistory" };

        // JaltaLio.DataAccess.Database: a task about the patient assigned to a user, as that user's task list shows it,
        // and a chart section of the patient marked as checked today (so that its "no data" alert is not shown).
        static void RegisterTasks()
        {
            Job("db-task", "PATIENTID USERNAME CATEGORY NOTE SECTION   (assign a task about the patient to USERNAME, list it; mark the chart SECTION, e.g. allergies, as checked today)", args =>
            {
                if (args.Length < 5) return 1;
                int patientId = Int32.Parse(args[0]);
                if (!ChartSections.Contains(args[4], StringComparer.OrdinalIgnoreCase))
                {
                    Console.WriteLine("unknown chart section: " + args[4] + " (one of " + String.Join(", ", ChartSections) + ")");
                    return 1;
                }
                using (var client = OpenDatabase())
                {
                    var userId = client.Users.GetIdByUsername(args[1]);
                    if (userId <= 0)
                    {
                        Console.WriteLine("no user " + args[1]);
                        return 1;
                    }
                    var taskId = client.Tasks.Insert(patientId, args[2], "Phone", 1, args[3], userId, DateTime.Now, DateTime.Now.AddDays(2), client.LoggedUserName, 0, false);
                    Console.WriteLine("task " + taskId + " assigned to " + args[1]);
                    Console.WriteLine("tasks of the patient:");
                    Print(client.Tasks.GetByPatientForListView(patientId).Tables[0], "TaskId", "Category", "Priority", "Notes", "UserFullName", "DeadLine", "Status");

                    client.PatientAlertByPatient.InsertUpdate(patientId, DateTime.Today, new List<String> { args[4] });
                    Console.WriteLine("chart sections checked today: " + String.Join(", ", client.PatientAlertByPatient.GetByPatientId(patientId, DateTime.Today)));
                }

                // The user's own task list, signed in as that user.
                using (var user = OpenDatabase(false))
                {
                    user.ChangeTo(Environment.GetEnvironmentVariable("JALTALIO_PRACTICE") ?? "demo", args[1]);
                    Console.WriteLine("pending tasks of " + user.LoggedUserName + ":");
                    var tasks = user.Tasks.GetByAssignedToUserForListView(true, 0, 0).Tables[0];
                    Print(tasks, "TaskId", "PatientFullName", "Category", "Priority", "Notes", "DeadLine", "Bolded");
                    return tasks.Rows.Count > 0 ? 0 : 1;
                }
            });
        }

        // JaltaLio.DataAccess.Database: the patient's photo stored and read back, and a slide show with the photo as its slide.
        static void RegisterPhotos()
        {
            Job("db-photo", "PATIENTID IMAGE SLIDESHOWTITLE   (store the patient's photo and read it back; a slide show with it as a slide)", args =>
            {
                if (args.Length < 3) return 1;
                int patientId = Int32.Parse(args[0]);
                var image = File.ReadAllBytes(args[1]);
                using (var client = OpenDatabase())
                {
                    client.PatientPhotos.InsertByPatientId(patientId);
                    var storageId = client.PatientPhotos.GetStorageIdByPatientId(patientId);
                    client.Storage.Upload(storageId, image);
                    var back = client.Storage.Download(client.PatientPhotos.GetStorageIdByPatientId(patientId));
                    Console.WriteLine("photo of patient " + patientId + " stored: " + client.PatientPhotos.ExistsByPatientId(patientId) + ", " + client.Storage.GetPathById(storageId) + ", read back " + back.Length + " bytes, same: " + back.SequenceEqual(image));

                    var slideShowId = client.SlideShows.Insert(args[2]);
                    var slideId = client.Slides.Insert(slideShowId, Path.GetFileName(args[1]), 0, 0, 5);
                    client.Storage.Upload(client.Slides.GetSlideStorageIdById(slideId), image);
                    Console.WriteLine("slide shows:");
                    Print(client.SlideShows.GetForComboBox().Tables[0], "SlideShowId", "Title");
                    Console.WriteLine("slides of " + args[2] + ":");
                    foreach (DataRow slide in client.Slides.GetBySlideShowId(slideShowId).Tables[0].Rows)
                        Console.WriteLine("  " + slide["SlideId"] + " | " + slide["SlideTitle"] + " | " + slide["OrderNum"] + " | " + client.Storage.Download(client.Slides.GetSlideStorageIdById(Convert.ToInt32(slide["SlideId"]))).Length + " bytes");
                    return back.SequenceEqual(image) ? 0 : 1;
                }
            });
        }

        // JaltaLio.DataAccess.Database: a care summary received by Direct secure message is stored for the user's Direct
        // account and listed.
        static void RegisterCareSummaries()
        {
            Job("db-care-summary", "FILE FROM TO SUBJECT   (store a care summary received from FROM for the Direct address TO and list the user's incoming summaries)", args =>
            {
                if (args.Length < 4) return 1;
                var bytes = File.ReadAllBytes(args[0]);
                using (var client = OpenDatabase())
                {
                    // The message id the Direct service gives; the same message received again is not stored twice.
                    var externalId = BitConverter.ToInt32(System.Security.Cryptography.SHA1.Create().ComputeHash(bytes), 0) & Int32.MaxValue;
                    var id = client.IncomingCareSummaries.Insert(externalId, args[1], args[2], DateTime.Now, args[3], "Care summary attached", 1, Path.GetFileName(args[0]), client.LoggedUserId, client.LoggedUserId, 0);
                    if (id > 0)
                    {
                        client.Storage.Upload(client.IncomingCareSummaries.GetStorageIdById(id), bytes);
                        Console.WriteLine("care summary " + id + " stored (" + bytes.Length + " bytes)");
                    }
                    else
                        Console.WriteLine("care summary " + externalId + " was received before");
                    Console.WriteLine("incoming care summaries:");
                    foreach (DataRow row in client.IncomingCareSummaries.GetByUserForListView(client.LoggedUserId).Tables[0].Rows)
                        Console.WriteLine("  " + row["IncomingCareSummaryId"] + " | " + row["From"] + " | " + row["Subject"] + " | " + row["MailDate"] + " | " + client.Storage.Download(client.IncomingCareSummaries.GetStorageIdById(Convert.ToInt32(row["IncomingCareSummaryId"]))).Length + " bytes");
                    return 0;
                }
            });
        }

        // JaltaLio.DataAccess.Database: the patient portal registers a patient with the practice (matched to a patient of
        // the practice, or added) and books an appointment for it; the patient writes a message in the portal, which
        // reaches the practice as a secure message of the patient; the practice answers it, and the answer goes back to the
        // portal.
        static void RegisterPortalMessages()
        {
            Job("db-portal", "LAST FIRST YYYY-MM-DD EMAIL CELLPHONE \"YYYY-MM-DD HH:MM\" REASON SUBJECT MESSAGE REPLY [TYPEID LOCATIONID RESOURCEID]   (a portal patient and appointment of the type, location and resource given, else none, a message from the patient and the practice's answer)", args =>
            {
                if (args.Length < 10) return 1;
                using (var client = OpenDatabase())
                {
                    // The practice's account in the portal carries the number the portal knows it by.
                    var portalPracticeId = client.LoggedPracticeId;
                    var practice = client.LoggedPracticeMembershipUserName;
                    client.Practices.UpdateMyJaltaLioPracticeIdByMembershipUserName(practice, portalPracticeId);

                    var patient = client.MyJaltaLio.InsertPatient(new MyJaltaLioPatient
                    {
                        PracticeId = portalPracticeId, LastName = args[0], FirstName = args[1], DateOfBirth = ParseDate(args[2]), Email = args[3], CellPhone = args[4], PatientCreationEnabled = true
                    });
                    if (patient.Error)
                    {
                        Console.WriteLine(patient.ErrorMessage);
                        return 2;
                    }
                    // A patient new to the portal gets the portal's number for it, which the practice keeps.
                    if (patient.MyJaltaLioId <= 0)
                    {
                        patient.MyJaltaLioId = 1000 + patient.JaltaLioId;
                        client.MyJaltaLio.UpdatePatient(patient);
                    }
                    Console.WriteLine("portal patient " + patient.MyJaltaLioId + " is patient " + patient.JaltaLioId + " of " + client.LoggedPracticeName);

                    var portalAppointmentId = (Int32)(DateTime.Now.Ticks % 1000000);
                    Func<Int32, Int32> id = i => args.Length > i ? Int32.Parse(args[i]) : 0;
                    client.MyJaltaLio.InsertAppointment(portalPracticeId, patient.MyJaltaLioId, portalAppointmentId, 0, ParseDate(args[5]), id(11), id(12), id(10), "Booked in the portal", args[6]);
                    Console.WriteLine("appointments:");
                    Print(client.PatientAppointments.GetByPatientId(patient.JaltaLioId).Tables[0], "apptid", "apptdate", "apptduration", "provider", "reason");

                    // The patient's message, written in the portal, taken by the practice as a secure message.
                    client.MyJaltaLioMessages.InsertMessage(portalPracticeId, patient.MyJaltaLioId, DateTime.Now, args[7], args[8], 0, args[1] + " " + args[0], true, false);
                    var lastMessageId = 0;
                    foreach (DataRow message in client.MyJaltaLioMessages.GetMessagesFromPatient(portalPracticeId, patient.MyJaltaLioId).Tables[0].Rows)
                    {
                        client.PatientSecureMessages.Insert(patient.JaltaLioId, Convert.ToDateTime(message["Date"]), message["Subject"].ToString(), message["MessageContent"].ToString(), true, false, 0, message["UserName"].ToString());
                        lastMessageId = Convert.ToInt32(message["Id"]);
                    }
                    client.MyJaltaLioMessages.ClearMessagesFromPatient(portalPracticeId, patient.MyJaltaLioId, lastMessageId);
                    Console.WriteLine("messages from the patient waiting in the portal: " + client.MyJaltaLioMessages.GetMessagesFromPatient(portalPracticeId, patient.MyJaltaLioId).Tables[0].Rows.Count);

                    // The answer, kept with the patient and sent to the portal.
                    client.PatientSecureMessages.Insert(patient.JaltaLioId, DateTime.Now, "RE: " + args[7], args[9], false, true, client.LoggedUserId, client.LoggedUserName);
                    client.MyJaltaLioMessages.InsertMessage(portalPracticeId, patient.MyJaltaLioId, DateTime.Now, "RE: " + args[7], args[9], client.LoggedUserId, client.LoggedUserName, false, true);
                    Console.WriteLine("secure messages of the patient:");
                    var messages = client.PatientSecureMessages.GetByPatientForMessageListBox(patient.JaltaLioId, true).Tables[0];
                    Print(messages, "id", "Date", "Subject", "Message", "FromPatient", "UserName", "Viewed");
                    return messages.Rows.Count > 1 ? 0 : 1;
                }
            });
        }

        // JaltaLio.DataAccess.Database: template mail. The practice's mail server (the SMTP stand-in) is set in its
        // settings, which also registers it with the e-mail sending service (its stand-in at JaltaLioEmailSendingApiUrl);
        // the user who may design templates is set up there; an HTML template made in the service's template builder is
        // listed among the practice's templates and read, and filled for the patient; then a letter template of the practice
        // and the service's template are sent by mail through the practice's mail server, which keeps each mail.
        static void RegisterTemplateMail()
        {
            Job("db-template-mail", "PATIENTID TO TEMPLATE.rtf TEMPLATE.html   (set up e-mail sending, read and fill the service's HTML template, mail both templates over SMTP)", args =>
            {
                if (args.Length < 4) return 1;
                int patientId = Int32.Parse(args[0]);
                if (Environment.GetEnvironmentVariable("JALTALIO_CRYPTO_KEY") == null) DefaultAppSettings("JaltaLio.CryptoKey=JaltaLio.Example");
                using (var smtp = new SmtpServer.SmtpMailServer(FreePort()))
                using (var sending = new PartnerServices.EmailSendingService(System.Configuration.ConfigurationManager.AppSettings["JaltaLioEmailSendingApiUrl"]))
                using (var client = OpenDatabase())
                {
                    var from = "office@" + client.LoggedPracticeMembershipUserName + ".test";
                    client.GlobalSettings.UpdateApptReminderSettings(from, client.LoggedPracticeName, "office", smtp.Port.ToString(), "127.0.0.1", 0, JaltaLio.Cryptography.Crypto.EncryptString("office-password"), 0, false);
                    // The practice sends through this server: a Google or Microsoft mailbox of the practice (as db-messaging sets one up)
                    // would be used instead.
                    client.EmailServers.ClearByUserId(0);
                    Console.WriteLine("mail server 127.0.0.1:" + smtp.Port + ", mails kept in " + smtp.Folder);

                    // The user who designs e-mail templates, set up with the sending service.
                    foreach (var right in new[] { "Back Office - Design Studio", "Back Office - Design Studio - Email Template Builder - Add", "Back Office - Design Studio - Email Template Builder - Edit" })
                        if (!client.AccessRights.GetByUserId(client.LoggedUserId, right).Contains(right)) client.AccessRights.Insert(0, client.LoggedUserId, right, 1);
                    client.Users.SetupEmailSending();
                    Console.WriteLine("e-mail sending account " + client.EmailSendingInterface.GetDefaultAccountId(client.LoggedPracticeMembershipUserName) + " for " + client.LoggedUserName);

                    // The HTML template, saved in the service's template builder, and the practice's letter template.
                    var html = File.ReadAllText(args[3]);
                    var title = System.Text.RegularExpressions.Regex.Match(html, "(?is)<title>(.*?)</title>").Groups[1].Value;
                    var serviceTemplateId = sending.SaveTemplate(client.LoggedPracticeMembershipUserName, Path.GetFileNameWithoutExtension(args[3]), title, html, "Mail");
                    var letterId = InsertTemplate(client, 1, Path.GetFileNameWithoutExtension(args[2]), "Email", "Letters", args[2]);
                    Console.WriteLine("templates:");
                    Print(client.DocumentTemplates.Get().Tables[0], "documenttemplateid", "templatename", "documenttype", "tabvalue");
                    var stored = client.DocumentTemplates.GetEmailBodyHTML(serviceTemplateId);
                    Console.WriteLine("service template " + serviceTemplateId + " as kept: \"" + stored["subject"] + "\" " + HtmlText(stored["body"].ToString()));
                    // As the practice's template list numbers it: a service template is listed under its id negated.
                    var filled = client.PatientEncounterNotes.GetEmailBodyHTML(patientId, -serviceTemplateId, 0);
                    Console.WriteLine("filled for patient " + patientId + ": \"" + filled["strBody"] + "\" " + HtmlText(filled["strFooter"].ToString()));

                    // Both templates mailed through the practice's mail server; the letter is also filed with the patient.
                    var email = new Email(client);
                    email.SendEmail(letterId, new List<Int32>(), false, args[1], "", new DataPointControls(client), nPatientId: patientId, addToPatientDocuments: true,
                        patientCommunications: "Letter mailed", patientCommunicationsSubject: "Letter", bReplacePatientLinkFields: true);
                    email.SendEmail(-serviceTemplateId, new List<Int32>(), false, args[1], title, nPatientId: patientId);
                    var mails = Directory.GetFiles(smtp.Folder, "*.eml").OrderBy(f => f).ToList();
                    Console.WriteLine("mails kept by the mail server: " + mails.Count);
                    foreach (var file in mails.Skip(Math.Max(0, mails.Count - 2)))
                    {
                        var mail = MimeMessage.Load(file);
                        Console.WriteLine("  " + Path.GetFileName(file) + ": from " + mail.From + " to " + mail.To + ", \"" + mail.Subject + "\" " + HtmlText(mail.HtmlBody));
                    }
                    PrintRow("filed", client.ClinicalDocuments.GetByPatientIdAndDescription(patientId, client.DocumentTemplates.GetEmailSubjectById(letterId)), "CDocumentId", "Description", "DocumentTemplateId");
                    return 0;
                }
            });
        }

        /// <summary>The text an HTML page shows, on one line.</summary>
        static String HtmlText(String html)
        {
            if (html == null) return "";
            var body = System.Text.RegularExpressions.Regex.Replace(html, "(?is)<(head|style|script)[^>]*>.*?</\\1>", " ");
            var text = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(body, "<[^>]+>", " "));
            return System.Text.RegularExpressions.Regex.Replace(text, "\\s+", " ").Trim();
        }
    }
}
