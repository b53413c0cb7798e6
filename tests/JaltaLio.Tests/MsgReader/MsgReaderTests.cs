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
    }
}
