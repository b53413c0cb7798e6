/*
 * Registers the "msg-read" job, which opens the .msg file named as its only argument. It prints
 * the subject, sender, To and Cc recipients, the text and RTF bodies and the attachment names. A
 * finally block closes the file whether printing succeeded or threw.
 */
using System;
using MsgReader;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // MsgReader: read an Outlook .msg file.
        static void RegisterMsgReader()
        {
            Job("msg-read", "FILE.msg   (print subject, sender, recipients, bodies and attachment names)", args =>
            {
                // Anything other than exactly one argument is refused with 1.
                if (args.Length != 1) return 1;
                Msg mail = new Msg(args[0]);
                try
                {
                    Console.WriteLine("Subject: " + mail.GetSubjectProperty());
                    Console.WriteLine("From: " + mail.GetFromProperty() + " <" + mail.GetSenderProperty() + ">");
                    Console.WriteLine("To: " + mail.GetToProperty());
                    Console.WriteLine("Cc: " + mail.GetCcProperty());
                    Console.WriteLine("Text body:");
                    Console.WriteLine(mail.GetBodyText());
                    Console.WriteLine("RTF body:");
                    Console.WriteLine(mail.GetBodyRtfText());
                    string[] attachments;
                    // The attachment names come back through the out array and are joined with
                    // commas.
                    mail.GetAttachmentList(out attachments);
                    Console.WriteLine("Attachments: " + string.Join(", ", attachments));
                }
                finally
                {
                    mail.Close();
                }
                return 0;
            });
        }
    }
}
