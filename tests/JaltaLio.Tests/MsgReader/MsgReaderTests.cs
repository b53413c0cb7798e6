using System;
using System.IO;
using System.Runtime.CompilerServices;
using MsgReader;
using Xunit;

namespace JaltaLio.Tests
{
    public class MsgReaderTests
    {
        // sample.msg: an Exchange sender with transport headers, To and Cc, plain and compressed RTF
        // (HTML inside) bodies, a text attachment and an inline image referenced as cid:logo.
        static string Sample([CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "sample.msg");

        [Fact]
        public void ReadsSubjectAddressesBodiesAndAttachments()
        {
            Msg mail = new Msg(Sample());
            try
            {
                Assert.Equal("Lab results for visit 42", mail.GetSubjectProperty());
                Assert.Equal("Jane Doe", mail.GetFromProperty());
                Assert.Equal("jdoe@example.org", mail.GetSenderProperty());
                Assert.Equal("Dr Smith", mail.GetToProperty());
                Assert.Equal("Front Desk", mail.GetCcProperty());
                Assert.Equal("", mail.GetBccProperty());
                Assert.Equal("Hello,\r\nThe results are attached.\r\n", mail.GetBodyText());
                mail.GetAttachmentList(out string[] attachments);
                Assert.Equal(new[] { "results.txt", "logo.png" }, attachments);

                string rtf = mail.GetBodyRtfText();
                Assert.StartsWith("{\\rtf1\\ansi\\ansicpg1252\\fromhtml1", rtf);
                Assert.Equal("<html><body>Hello,<br>The results are attached.<img src=\"data:image/png;base64,iVBORwECAw==\"></body></html>", mail.DecodeRtfHtml(rtf));
            }
            finally
            {
                mail.Close();
            }
        }

        [Fact]
        public void DecodeRtfHtmlKeepsOneOfEachTagPairAndUnescapes()
        {
            Msg mail = new Msg(Sample());
            try
            {
                string rtf = "{\\rtf1{\\*\\htmltag1 <p>}{\\*\\mhtmltag2 <a href=\"x\">}{\\*\\htmltag2 <a href=\"cid:x\">}a\\{b\\}\\tab c\\htmlrtf \\b\\htmlrtf0 \\par}";
                Assert.Equal("<p><a href=\"x\">a{b}   c\r\n", mail.DecodeRtfHtml(rtf));
                Assert.Equal("", mail.DecodeRtfHtml("{\\rtf1 plain}"));
            }
            finally
            {
                mail.Close();
            }
        }

        // Another message, as the sample with its delivery time and sender changed: the delivery time is a UTC FILETIME
        // that comes back as that time in local time, to the second; the sender's address is taken whole from the From:
        // header line.
        [Fact]
        public void ReadsTheDeliveryTimeAndSenderOfAnotherMessage()
        {
            byte[] data = File.ReadAllBytes(Sample());
            int at = 0;
            while (!(data[at] == 0x40 && data[at + 1] == 0x00 && data[at + 2] == 0x06 && data[at + 3] == 0x0E)) at += 4;
            DateTime sent = new DateTime(2024, 11, 20, 9, 15, 40, DateTimeKind.Utc);
            BitConverter.GetBytes(sent.ToFileTimeUtc()).CopyTo(data, at + 8);
            at = System.Text.Encoding.Unicode.GetString(data).IndexOf("jdoe@example.org", StringComparison.Ordinal) * 2;
            System.Text.Encoding.Unicode.GetBytes("j.doe@mx.lab.org").CopyTo(data, at);
            string file = Path.Combine(Path.GetTempPath(), "t002-other.msg");
            File.WriteAllBytes(file, data);
            Msg mail = new Msg(file);
            try
            {
                Assert.Equal(sent.ToLocalTime(), mail.GetTimeDateProperty());
                Assert.Equal("j.doe@mx.lab.org", mail.GetSenderProperty());
            }
            finally
            {
                mail.Close();
            }
        }

        // A \'hh escape is a byte of the body's code page (\ansicpg1252 here).
        [Fact]
        public void DecodeRtfHtmlDecodesHexEscapes()
        {
            Msg mail = new Msg(Sample());
            try
            {
                Assert.Equal("<p>caf\u00e9 don\u2019t", mail.DecodeRtfHtml("{\\rtf1\\ansi\\ansicpg1252{\\*\\htmltag1 <p>}caf\\'e9 don\\'92t}"));
            }
            finally
            {
                mail.Close();
            }
        }
    }
}
