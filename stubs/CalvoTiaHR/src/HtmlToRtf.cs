// Part of the CalvoTia.HR stand-in: HTML to RTF. Keeps paragraphs and line breaks, bold, italic and
// underline, the first font family and the size of style attributes, list items, table rows and
// cells, and pictures given inline as data: URIs or as files (written as PNG pictures).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CalvoTia.HR
{
    internal class HtmlToRtf
    {
        private static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol", "blockquote", "pre" };

        private readonly List<string> fonts = new List<string> { "Arial" };
        private readonly StringBuilder body = new StringBuilder();
        private bool lineStart = true;

        public int PictureCount { get; private set; }

        private class Style
        {
            public string Tag;
            public bool Bold, Italic, Underline;
            public int Font;
            public int HalfPoints = 24;
        }

        public string Convert(string html)
        {
            var stack = new Stack<Style>();
            stack.Push(new Style());
            foreach (Match m in Regex.Matches(html ?? "", @"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline))
            {
                if (m.Value.StartsWith("<!--")) continue;
                if (!m.Groups[2].Success)
                {
                    if (stack.Any(s => s.Tag == "style" || s.Tag == "script" || s.Tag == "head" || s.Tag == "title")) continue;
                    string text = WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " "));
                    if (lineStart) text = text.TrimStart();
                    if (text.Length == 0) continue;
                    Text(stack.Peek(), text);
                    continue;
                }
                string tag = m.Groups[2].Value.ToLowerInvariant();
                string attributes = m.Groups[3].Value;
                if (m.Groups[1].Value == "/")
                {
                    if (stack.Count > 1 && stack.Any(s => s.Tag == tag))
                    {
                        while (stack.Pop().Tag != tag) { }
                    }
                    if (Blocks.Contains(tag)) Paragraph();
                    else if (tag == "td" || tag == "th") Append(stack.Peek(), "\\tab ");
                    continue;
                }
                if (tag == "br") { Append(stack.Peek(), "\\line "); lineStart = true; continue; }
                if (tag == "img") { Picture(attributes); continue; }
                if (Blocks.Contains(tag)) Paragraph();
                if (tag == "li") Text(stack.Peek(), "\u2022 ");
                if (attributes.EndsWith("/") || tag == "hr" || tag == "meta" || tag == "link" || tag == "input") continue;

                var parent = stack.Peek();
                var style = new Style
                {
                    Tag = tag,
                    Bold = parent.Bold || tag == "b" || tag == "strong" || tag == "th" || (tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1])),
                    Italic = parent.Italic || tag == "i" || tag == "em",
                    Underline = parent.Underline || tag == "u",
                    Font = parent.Font,
                    HalfPoints = parent.HalfPoints
                };
                string css = Attribute(attributes, "style") ?? "";
                var family = Regex.Match(css, @"font-family\s*:\s*['""]?([^;,'""]+)");
                if (family.Success)
                {
                    string name = family.Groups[1].Value.Trim();
                    if (!fonts.Contains(name)) fonts.Add(name);
                    style.Font = fonts.IndexOf(name);
                }
                var size = Regex.Match(css, @"font-size\s*:\s*([\d.]+)\s*(pt|px)");
                if (size.Success)
                {
                    double points = double.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) * (size.Groups[2].Value == "px" ? 0.75 : 1);
                    style.HalfPoints = (int)Math.Round(points * 2);
                }
                if (Regex.IsMatch(css, @"font-weight\s*:\s*(bold|[6-9]00)")) style.Bold = true;
                if (Regex.IsMatch(css, @"font-style\s*:\s*italic")) style.Italic = true;
                if (Regex.IsMatch(css, @"text-decoration\s*:\s*underline")) style.Underline = true;
                stack.Push(style);
            }

            var rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
            for (int i = 0; i < fonts.Count; i++) rtf.Append("{\\f" + i + "\\fnil " + fonts[i] + ";}");
            rtf.Append("}\n").Append(body.ToString().TrimEnd());
            if (!lineStart) rtf.Append("\\par");
            return rtf.Append("\n}").ToString();
        }

        private void Paragraph()
        {
            if (!lineStart) body.Append("\\par\n");
            lineStart = true;
        }

        private void Text(Style style, string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c > 127) sb.Append("\\u" + (short)c + "?");
                else sb.Append(c);
            }
            Append(style, sb.ToString());
            lineStart = false;
        }

        private void Append(Style style, string rtf)
        {
            body.Append("{\\f" + style.Font + "\\fs" + style.HalfPoints + (style.Bold ? "\\b" : "") + (style.Italic ? "\\i" : "") + (style.Underline ? "\\ul" : "") + " " + rtf + "}");
        }

        private void Picture(string attributes)
        {
            string src = WebUtility.HtmlDecode(Attribute(attributes, "src") ?? "");
            byte[] bytes;
            var data = Regex.Match(src, @"^data:[^;,]*;base64,(.*)$", RegexOptions.Singleline);
            if (data.Success) bytes = System.Convert.FromBase64String(data.Groups[1].Value);
            else if (src.StartsWith("file:")) bytes = File.ReadAllBytes(new Uri(src).LocalPath);
            else if (src.Length > 0 && File.Exists(src)) bytes = File.ReadAllBytes(src);
            else return;

            // A picture that can't be read is left out too.
            Image image;
            try
            {
                image = Image.FromStream(new MemoryStream(bytes));
            }
            catch (ArgumentException)
            {
                return;
            }
            using (image)
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                // Sizes in twips, from the pixels at 96 per inch.
                body.Append("{\\pict\\pngblip\\picw" + image.Width + "\\pich" + image.Height + "\\picwgoal" + image.Width * 15 + "\\pichgoal" + image.Height * 15 + "\n");
                body.Append(BitConverter.ToString(png.ToArray()).Replace("-", "")).Append("}");
            }
            PictureCount++;
            lineStart = false;
        }

        private static string Attribute(string attributes, string name)
        {
            var m = Regex.Match(attributes, "\\b" + name + "\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", RegexOptions.IgnoreCase);
            return !m.Success ? null : m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
        }
    }
}
