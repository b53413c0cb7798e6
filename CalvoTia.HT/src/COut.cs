using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using CalvoTia.TE;

namespace CalvoTia.HT
{
    /// <summary>
    /// HTML output: writes the HTML of what the editor holds, paragraph by paragraph. A heading
    /// level, list type, hyperlink and table cell come back from the editor as the reader stored
    /// them (paragraph aux id, list id, font field code, cell id).
    /// </summary>
    internal class COut : COp
    {
        internal COut(Htn Htn) : base(Htn) { }

        // output: 0 = to the file OutFile, 1 = to the string HtmlText only
        internal bool HtsSave(int output, string OutFile, out string HtmlText)
        {
            return HtsWrite(output, OutFile, out HtmlText, false);
        }

        internal bool HtsClose(int output, string OutFile, out string HtmlText)
        {
            return HtsWrite(output, OutFile, out HtmlText, false);
        }

        internal bool HtsSaveFromTer(bool ToFile, string OutFile, out string buf, string key)
        {
            if (key != null && key.Length > 0) Htn.HtsSetLicenseKey(key);
            return HtsWrite(ToFile ? 0 : 1, OutFile, out buf, false);
        }

        internal bool HtsWrite(int output, string OutFile, out string HtmlText, bool WriteSelection)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html>\r\n<body>\r\n");
            int TotalLines = tern.TotalLineCount;
            int line = 0;
            string OpenList = null;
            int CurRowCell = -1;
            while (line < TotalLines)
            {
                string text; int[] fonts;
                tern.TerGetLine(line, out text, out fonts);
                int ParaId = tern.LineParaId(line);
                int CellId = tern.LineCellId(line);
                int ListType = tern.ParaListType(ParaId);
                int HdrLevel = tern.LineHeadingLevel(line);

                string list = ListType == hc.PARA_LIST_OL ? "ol" : ListType == hc.PARA_LIST_UL ? "ul" : null;
                if (OpenList != null && OpenList != list) { html.Append("</" + OpenList + ">\r\n"); OpenList = null; }
                if (CellId > 0 && CurRowCell < 0) { html.Append("<table border=\"1\">\r\n<tr>"); CurRowCell = tern.CellRow(CellId); }
                else if (CellId > 0 && tern.CellRow(CellId) != CurRowCell) { html.Append("</tr>\r\n<tr>"); CurRowCell = tern.CellRow(CellId); }
                else if (CellId <= 0 && CurRowCell >= 0) { html.Append("</tr>\r\n</table>\r\n"); CurRowCell = -1; }
                if (list != null && OpenList == null) { html.Append("<" + list + ">\r\n"); OpenList = list; }

                string body = WriteRuns(text, fonts, HdrLevel > 0);
                int ParaFlags = tern.LineParaFlags(line);
                string align = True(ParaFlags & (int)PF.CENTER) ? " align=\"center\"" : True(ParaFlags & (int)PF.RIGHT) ? " align=\"right\""
                    : True(ParaFlags & (int)PF.JUSTIFY) ? " align=\"justify\"" : "";
                // a line that holds only the row end marker writes nothing of its own
                if (CellId > 0 && body.Length == 0 && text.IndexOf(tern.RowChar) >= 0) { line++; continue; }
                if (CellId > 0) html.Append("<td>" + body + "</td>");
                else if (list != null) html.Append("<li>" + body + "</li>\r\n");
                else if (HdrLevel > 0) html.Append("<h" + HdrLevel + align + ">" + body + "</h" + HdrLevel + ">\r\n");
                else if (body.Length > 0) html.Append("<p" + align + ">" + body + "</p>\r\n");
                line++;
            }
            if (OpenList != null) html.Append("</" + OpenList + ">\r\n");
            if (CurRowCell >= 0) html.Append("</tr>\r\n</table>\r\n");
            html.Append("</body>\r\n</html>\r\n");

            HtmlText = html.ToString();
            if (output == 0 && OutFile != null && OutFile.Length > 0) File.WriteAllText(OutFile, HtmlText);
            return true;
        }

        // The characters of one line, with the style, font and link of each run of one font; a line break
        // (eKey.LINE) is written as <br>.
        private string WriteRuns(string text, int[] fonts, bool heading)
        {
            StringBuilder s = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                int font = fonts != null && i < fonts.Length ? fonts[i] : 0;
                int j = i;
                while (j < text.Length && (fonts == null || j >= fonts.Length ? 0 : fonts[j]) == font) j++;
                StringBuilder chars = new StringBuilder(), plain = new StringBuilder();
                foreach (char c in text.Substring(i, j - i))
                {
                    if (c == (char)eKey.LINE) { chars.Append(WebUtility.HtmlEncode(plain.ToString())).Append("<br>"); plain.Clear(); }
                    else if (c >= ' ') plain.Append(c);
                }
                string run = chars.Append(WebUtility.HtmlEncode(plain.ToString())).ToString();
                i = j;
                if (run.Length == 0) continue;
                string face; int size, style;
                tern.GetFontInfo(font, out face, out size, out style);
                if (True(style & (int)MYF.BOLD) && !heading) run = "<b>" + run + "</b>";
                if (True(style & (int)MYF.ITALIC)) run = "<i>" + run + "</i>";
                if (True(style & (int)MYF.UNDERLINE) && False(style & (int)MYF.LINK)) run = "<u>" + run + "</u>";
                // face, size and colour where they differ from the reader's font of that kind (links and anchors
                // count their kinds from 20 and 40)
                int kind = tern.TerGetFontAux1Id(font) % 20;
                string attribs = "";
                if (face != null && string.Compare(face, e.HtsFont[kind].typeface, true) != 0)
                    attribs += " face=\"" + WebUtility.HtmlEncode(face) + "\"";
                int HtmlSize = PointSizeToSize(size, kind);
                if (HtmlSize > 100) attribs += " size=\"" + (HtmlSize - 100) + "\"";
                Color TextColor, TextBkColor;
                tern.TerGetTextColor(font, out TextColor, out TextBkColor);
                if (!TextColor.IsEmpty && !IsSameColor(TextColor, Color.Black) && !IsSameColor(TextColor, e.HtsFont[kind].TextColor))
                    attribs += " color=\"#" + (TextColor.ToArgb() & 0xFFFFFF).ToString("x6") + "\"";
                if (attribs.Length > 0) run = "<font" + attribs + ">" + run + "</font>";
                string code;
                // the field code of a link is the anchor's attribute text, as the reader took it
                string href;
                if (tern.TerGetFontFieldCode(font, out code) && code != null && ExtractHtmlAttrib(code, "href", out href))
                    run = "<a href=\"" + WebUtility.HtmlEncode(href) + "\">" + run + "</a>";
                s.Append(run);
            }
            return s.ToString();
        }

        // the first line of the form that begins at or after BeginLine, or -1
        internal int FindFirstFormField(int BeginLine)
        {
            for (int line = BeginLine; line < tern.TotalLineCount; line++)
                if (True(tern.LineParaFlags(line) & PARA_FORM)) return line;
            return -1;
        }

        internal bool LineIsBullet(int line)
        {
            return tern.ParaListType(tern.LineParaId(line)) == hc.PARA_LIST_UL;
        }

        // Asks for a file name to open or save; returns 1 when one was chosen.
        internal int GetFileName(bool open, ref string file, string DefExt, string filter)
        {
            FileDialog dlg = open ? new OpenFileDialog() : new SaveFileDialog();
            dlg.FileName = file; dlg.DefaultExt = DefExt; dlg.Filter = filter;
            if (dlg.ShowDialog() != DialogResult.OK) return 0;
            file = dlg.FileName;
            return 1;
        }
    }
}
