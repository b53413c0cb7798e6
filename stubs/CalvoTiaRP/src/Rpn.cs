// Stands for CalvoTia.RP, the RTF to PDF component (not in this repository). The RTF is read by
// RtfPipe and its paragraphs, bold and italic text, font sizes, table cells and pictures are set on
// Letter pages with PDFsharp (PageWriter). The PDF comes back as a string of one character per byte.
// A licence key is valid only against the product key the component holds; this stand-in holds none,
// so every key is refused and the converter runs unlicensed, as the other CalvoTia components do in
// their evaluation.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using RtfPipe;

namespace CalvoTia.RP
{
    public class Rpn
    {
        private static readonly Encoding OneBytePerChar = Encoding.GetEncoding(28591);
        private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol" };

        // Refuses every key: no product key is held to check it against.
        public static bool RpsSetLicenseInfo(string licenseKey, string licenseId, string company)
        {
            return false;
        }

        // Pictures are always placed from their own data and no background is painted, so these
        // settings change nothing here.
        public bool ClearBknd { get; set; }
        public int PictQuality { get; set; }
        public bool UseOrigJpg { get; set; }

        public string RpsConvertBuffer(string rtf)
        {
            var pictures = new List<byte[]>();
            string html = Rtf.ToHtml(rtf, new RtfHtmlSettings { ImageUriGetter = p => { pictures.Add(p.Bytes); return "pict:" + (pictures.Count - 1); } });

            ExpertPdf.PdfCreator.FontResolver.Install();
            var pdf = new PdfDocument();
            var writer = new PageWriter(pdf);
            var stack = new Stack<(string tag, bool bold, bool italic, double size)>();
            stack.Push(("", false, false, 12));
            foreach (Match m in Regex.Matches(html, @"<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|[^<]+"))
            {
                var top = stack.Peek();
                if (!m.Groups[2].Success)
                {
                    writer.Text(WebUtility.HtmlDecode(m.Value), top.bold, top.italic, top.size);
                    continue;
                }
                string tag = m.Groups[2].Value.ToLowerInvariant();
                if (m.Groups[1].Value == "/")
                {
                    if (stack.Count > 1 && stack.Any(s => s.tag == tag)) while (stack.Pop().tag != tag) { }
                    if (Blocks.Contains(tag)) writer.Paragraph();
                    if (tag == "td" || tag == "th") writer.Text("    ", top.bold, top.italic, top.size);
                    continue;
                }
                string attributes = m.Groups[3].Value;
                if (tag == "br") { writer.Paragraph(); continue; }
                if (tag == "img")
                {
                    var src = Regex.Match(attributes, "src=\"pict:(\\d+)\"");
                    if (src.Success) writer.Picture(pictures[int.Parse(src.Groups[1].Value)]);
                    continue;
                }
                if (Blocks.Contains(tag)) writer.Paragraph();
                if (attributes.EndsWith("/")) continue;
                var size = Regex.Match(attributes, @"font-size:\s*([\d.]+)pt");
                stack.Push((tag,
                    top.bold || tag == "strong" || tag == "b" || attributes.Contains("font-weight:bold"),
                    top.italic || tag == "em" || tag == "i" || attributes.Contains("font-style:italic"),
                    size.Success ? double.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) : top.size));
            }
            writer.Close();

            using (var stream = new MemoryStream())
            {
                pdf.Save(stream, false);
                return OneBytePerChar.GetString(stream.ToArray());
            }
        }

        public byte[] RpsStrToBytes(string buffer)
        {
            return OneBytePerChar.GetBytes(buffer);
        }
    }
}
