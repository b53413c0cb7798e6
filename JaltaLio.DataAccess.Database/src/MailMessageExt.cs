/*
 * Turns raw EML bytes into a tree of MailMessageRx objects. MimeKit parses the bytes, GetMail
 * copies the subject and passes the root body to fill, which walks the MIME tree recursively while
 * carrying the top message along. Multipart containers become nested Entities, text bodies set
 * Body and IsBodyHtml, embedded messages are descended into, and other leaf parts are decoded into
 * Attachments on the top message, so files from every depth end up in one flat list.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using MimeKit;

namespace JaltaLio.MailExtension
{
    /// <summary>
    /// A mail message read from MIME text: a multipart message keeps its parts as Entities, a text
    /// part its Body, and the files of the whole message are the Attachments of the top message.
    /// </summary>
    public class MailMessageRx : MailMessage
    {
        public System.Net.Mime.ContentType ContentType { get; set; }
        public List<MailMessageRx> Entities { get; } = new List<MailMessageRx>();
    }

    public static class MailMessageExt
    {
        /// <summary>
        /// Reads an EML message, parsing it with MimeKit.
        /// </summary>
        public static MailMessageRx GetMail(byte[] bytes)
        {
            MimeMessage message;
            using (var stream = new MemoryStream(bytes)) message = MimeMessage.Load(stream);
            var mail = new MailMessageRx();
            // A message with no Subject header yields null from MimeKit, stored here as an empty
            // string.
            mail.Subject = message.Subject ?? "";
            fill(mail, message.Body, mail);
            return mail;
        }

        private static void fill(MailMessageRx mail, MimeEntity entity, MailMessageRx top)
        {
            mail.ContentType = new System.Net.Mime.ContentType(entity.ContentType.MimeType);
            if (entity is Multipart multipart)
            {
                foreach (MimeEntity part in multipart)
                {
                    // Leaf parts that are not inline text go straight to the top message's
                    // Attachments; a text part without attachment disposition, or a nested
                    // Multipart or MessagePart (neither is a MimePart), recurses instead. Example:
                    // text/plain plus an image gives one child entity and one attachment.
                    if (part is MimePart file && !(part is TextPart && !part.IsAttachment))
                    {
                        top.Attachments.Add(toAttachment(file));
                        continue;
                    }
                    var child = new MailMessageRx();
                    fill(child, part, top);
                    mail.Entities.Add(child);
                }
            }
            else if (entity is TextPart text)
            {
                mail.Body = text.Text;
                mail.IsBodyHtml = text.IsHtml;
            }
            else if (entity is MessagePart messagePart)
            {
                var child = new MailMessageRx();
                fill(child, messagePart.Message.Body, top);
                mail.Entities.Add(child);
            }
            else if (entity is MimePart file)
            {
                top.Attachments.Add(toAttachment(file));
            }
        }

        private static Attachment toAttachment(MimePart part)
        {
            var stream = new MemoryStream();
            part.Content.DecodeTo(stream);
            // Rewound so the Attachment reads the decoded content from its start; the stream then
            // stays with the Attachment.
            stream.Position = 0;
            var attachment = new Attachment(stream, part.FileName ?? part.ContentId ?? "attachment", part.ContentType.MimeType);
            attachment.ContentId = part.ContentId;
            // Parts with no Content-Disposition header count as inline.
            attachment.ContentDisposition.Inline = part.ContentDisposition == null || part.ContentDisposition.Disposition == ContentDisposition.Inline;
            return attachment;
        }
    }
}
