using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using JaltaLio.DataAccess.Database;
using MimeKit;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>A document template of the practice: its row, and its RTF (with merge fields) in the practice storage.</summary>
        static Int32 InsertTemplate(DataAccessClient client, Int32 templateType, String name, String documentType, String tab, String rtfFile)
        {
            var templateId = client.DocumentTemplates.Insert(templateType, name, name, documentType, tab, false, 0, 0, false, "", 0, "", "", "", 0, 0, false);
            client.Storage.UploadString(client.DocumentTemplates.GetTemplateRtfStorageIdById(templateId), File.ReadAllText(rtfFile));
            return templateId;
        }

        // Job 27, 005: a letter template with merge fields is added to the patient's documents filled in (kept as the
        // mail it would be sent as), an encounter note is made from it and read back as HTML, and it is given as a handout.
        static void RegisterTemplateDocuments()
        {
            Job("db-letter", "PATIENTID TEMPLATE.rtf PATIENTEMAIL   (005: file a letter template filled for the patient, make an encounter note from it and give it as a handout)", args =>
            {
                if (args.Length < 3) return 1;
                int patientId = Int32.Parse(args[0]);
                using (var client = OpenDatabase())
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
