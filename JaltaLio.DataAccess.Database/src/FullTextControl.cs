/*
 * Wraps an embedded rich-text editor control (tern1) in a WinForms user control and builds
 * document operations on top of it: loading and reading plain text and RTF, placeholder search and
 * replace, image and signature insertion, and header/footer handling. Header RTF is resolved
 * through the DataAccessClient by template, provider, facility or global default in
 * getDocumentHeaderString. That RTF is then either written into the editor or converted to HTML
 * alongside the body. The RTF-to-HTML path writes images into folders under the system temp path,
 * renames them, and rewrites the HTML to point at cid: names or inline base64 data. Several
 * editing methods read the editor's cursor or search positions, change the text, then move the
 * cursor again.
 */
using JaltaLio.DataAccess;
using CalvoTia.HR;
using CalvoTia.TE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    public class FullTextControl : UserControl
    {
        /// <summary>
        /// Designer container for components; it is disposed in Dispose only when disposing is
        /// true.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// The editor every instance method works through; it is public, so callers can also drive
        /// it directly.
        /// </summary>
        public Tern tern1;

        /// <summary>
        /// Lock object for setRtf, so calls into setRtf on the same instance that come from
        /// different threads do not load the buffer at the same time.
        /// </summary>
        private object lockSetRtf = new object();

        /// <summary>
        /// Starts true, and convertRTFtoHTML sets it to false after its first run. The temp image
        /// folders are therefore emptied once per control instance, not on every conversion.
        /// </summary>
        private bool _bCleanWebFolders = true;

        /// <summary>
        /// Source of header lookups, storage downloads, the server clock, the logged-in user id and
        /// signature images.
        /// </summary>
        private DataAccessClient _dataAccessClient;

        public FullTextControl(DataAccessClient dataAccessClient)
        {
            InitializeComponent();
            _dataAccessClient = dataAccessClient;
            // Editor option flags are set after InitializeComponent has created tern1 and before
            // any document is loaded.
            tern1.TerSetFlags3(false, 1048576);
            tern1.TerSetFlags4(true, 8192);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the editor docked to fill the control, in page and print-view mode with toolbar
        /// and ruler shown and RTF output enabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tern1 = new CalvoTia.TE.Tern();
            this.SuspendLayout();
            // 
            // tern1
            // 
            this.tern1.BorderMargin = true;
            this.tern1.Command = 0;
            this.tern1.Data = "";
            this.tern1.DictPath = "";
            this.tern1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tern1.DoClassCleanup = false;
            this.tern1.DocxData = null;
            this.tern1.FittedView = false;
            this.tern1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tern1.HorzScrollBar = true;
            this.tern1.HtmlAddOnKey = "";
            this.tern1.InServer = false;
            this.tern1.InWebPage = false;
            this.tern1.Location = new System.Drawing.Point(0, 26);
            this.tern1.Name = "tern1";
            this.tern1.PageMode = true;
            this.tern1.PrintViewMode = true;
            this.tern1.ReadOnlyMode = false;
            this.tern1.RTFOutput = true;
            this.tern1.ShowRuler = true;
            this.tern1.ShowStatusBar = false;
            this.tern1.ShowToolBar = true;
            this.tern1.ShowVertRuler = false;
            this.tern1.Size = new System.Drawing.Size(688, 358);
            this.tern1.SpellTimeDllFolder = "";
            this.tern1.SpellTimeKey = "";
            this.tern1.TabIndex = 0;
            this.tern1.TabStop = false;
            this.tern1.TernKey = "TERN_LICENSE_KEY_PLACEHOLDER";
            this.tern1.UseWindow = true;
            this.tern1.VertScrollBar = true;
            this.tern1.WordWrap = true;

            this.Controls.Add(this.tern1);

            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Name = "FullTextControl";
            this.Size = new System.Drawing.Size(688, 384);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Loads plain text. Output format 0 is used here, while getRtf switches to 2, so the
        /// format follows whichever of the two was called last. The undo history is flushed first
        /// so the load cannot be undone back to the previous document. The editor is then marked
        /// unmodified.
        /// </summary>
        public void setText(string strText)
        {
            tern1.TerSetOutputFormat(0);
            tern1.TerFlushUndo();
            tern1.Data = strText;
            tern1.TerSetModify(false);
            unprotectForm();


        }

        /// <summary>
        /// Returns the editor's Data with leading and trailing whitespace removed, so an empty or
        /// blank document gives "".
        /// </summary>
        public string getText()
        {
            return tern1.Data.Trim();
        }

        /// <summary>
        /// Loads RTF through SetTerBuffer and leaves the editor unmodified with an empty undo
        /// history. Any exception is swallowed, so a failed load leaves whatever the editor already
        /// held and reports nothing.
        /// </summary>
        public void setRtf(string strRtf)
        {
            try
            {
                lock (lockSetRtf)
                {
                    tern1.TerFlushUndo();

                    tern1.TerSetFlags7(true, 536870912);
                    tern1.SetTerBuffer(strRtf, null);

                    tern1.TerSetModify(false);
                    unprotectForm();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Switches output to format 2 before reading the buffer. A failure in that switch is
        /// ignored and the buffer is still read in whatever format was active.
        /// </summary>
        public string getRtf()
        {
            try
            {
                tern1.TerSetOutputFormat(2);
            }
            catch (Exception ex)
            {
            }
            return tern1.GetTerBuffer();
        }

        /// <summary>
        /// Empties the editor in two guarded steps. The first SetTerBuffer has its own try, so an
        /// error there does not stop the second block, which clears again and sets the new-document
        /// defaults.
        /// </summary>
        public void Clear()
        {
            try
            {
                tern1.SetTerBuffer("", null);
            }
            catch (Exception ex)
            {
            }

            try
            {
                tern1.TerSetFlags7(true, 536870912);
                tern1.SetTerBuffer("", null);
                tern1.TerFlushUndo();

                tern1.TerSetFlags6(true, 2048);
                tern1.TerSetFlags8(true, 512);

                // Default typing style for a cleared document is Arial at 10 points.
                tern1.SetTerFont("Arial", true);
                tern1.SetTerPointSize(10, true);

                tern1.TerSetOutputFormat(2);
                // Equal margins of 1440 on all four sides, the same value the new-line RTF in
                // insertNewLineRTF uses for its \margl, \margr, \margt and \margb.
                tern1.TerSetMargin(1440, 1440, 1440, 1440, true);
                tern1.TerSetModify(false);
                unprotectForm();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deletes the files directly inside the folder but not its subfolders. A file that cannot
        /// be deleted is skipped, so one locked image does not stop the rest. Directory.GetFiles
        /// throws if the folder is missing, so callers create it first.
        /// </summary>
        private static void cleanWebfolder(string strFolderPath)
        {
            string[] files = System.IO.Directory.GetFiles(strFolderPath);

            foreach (string file in files)
            {
                try
                {
                    System.IO.File.Delete(file);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces a run such as " \plain\f0\fs24 " (font 0, 1 or 4, with a space on each side) by
        /// a single space. For example, "a \plain\f0\fs24 b" becomes "a b". convertRTFtoHTML
        /// applies it to the body RTF only, not to the header or footer.
        /// </summary>
        private static string getRtf2(string strRtf)
        {
            return strRtf.Replace(" \\plain\\f0\\fs24 ", " ").Replace(" \\plain\\f1\\fs24 ", " ").Replace(" \\plain\\f4\\fs24 ", " ");
        }

        /// <summary>
        /// Replaces every occurrence of strFind. A null replacement becomes "", and line breaks are
        /// removed from it before it is trimmed. Each pass searches again from the start of the
        /// document and overwrites the inclusive range pos to pos + strFind.Length - 1; for example
        /// "{NAME}" found at 10 covers 10..15. The loop stops when no match is left.
        /// </summary>
        public void Replace(string strFind, string strReplace)
        {
            char c = Convert.ToChar(21);
            if (strReplace == null)
            {
                strReplace = "";
            }
            string text = c.ToString();
            strReplace = strReplace.Replace("\r\n", "");
            strReplace = strReplace.Replace("\n", "");

            int pos = -1;
            while ((pos = tern1.TerSearchReplace2(strFind, "", 2, 0, -1)) != -1)
            {
                tern1.TerSearchReplace2(strFind, strReplace.Trim(), 4, pos, pos + strFind.Length - 1);
            }
        }

        /// <summary>
        /// Same loop as Replace, but line breaks in the replacement are kept; only the surrounding
        /// whitespace is trimmed.
        /// </summary>
        public void ReplaceReturn(string strFind, string strReplace)
        {
            char c = Convert.ToChar(21);
            if (strReplace == null)
            {
                strReplace = "";
            }
            string text = c.ToString();

            int pos = -1;
            while ((pos = tern1.TerSearchReplace2(strFind, "", 2, 0, -1)) != -1)
            {
                tern1.TerSearchReplace2(strFind, strReplace.Trim(), 4, pos, pos + strFind.Length - 1);
            }
        }

        /// <summary>
        /// Uses the same search-only call (mode 2, whole document) that the replace methods use to
        /// find positions. Any result other than -1 counts as found.
        /// </summary>
        public bool TextExists(string strFind)
        {
            if (tern1.TerSearchReplace2(strFind, "", 2, 0, -1) != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces only the first occurrence, after the same null, line-break and trim cleanup as
        /// Replace.
        /// </summary>
        public void ReplaceOne(string strFind, string strReplace)
        {
            char c = Convert.ToChar(21);
            if (strReplace == null)
            {
                strReplace = "";
            }
            string text = c.ToString();
            strReplace = strReplace.Replace("\r\n", "");
            strReplace = strReplace.Replace("\n", "");

            int pos = -1;
            if ((pos = tern1.TerSearchReplace2(strFind, "", 2, 0, -1)) != -1)
            {
                tern1.TerSearchReplace2(strFind, strReplace.Trim(), 4, pos, pos + strFind.Length - 1);
            }
        }

        /// <summary>
        /// Replaces every occurrence without trimming, and turns line breaks into the editor's
        /// line-break character in two passes. First every "\r\n" or "\n" in the replacement
        /// becomes the two-character marker "|°". Then each marker is overwritten with character
        /// code 21, the same character insertText substitutes for newlines.
        /// </summary>
        public void ReplaceNoTrim(string strFind, string strReplace)
        {
            char c = Convert.ToChar(21);
            if (strReplace == null)
            {
                strReplace = "";
            }
            string text = c.ToString();

            strReplace = strReplace.Replace("\r\n", "|°");
            strReplace = strReplace.Replace("\n", "|°");

            int pos = -1;
            while ((pos = tern1.TerSearchReplace2(strFind, "", 2, 0, -1)) != -1)
            {
                tern1.TerSearchReplace2(strFind, strReplace, 4, pos, pos + strFind.Length - 1);
            }

            pos = -1;
            while ((pos = tern1.TerSearchReplace2("|°", "", 2, 0, -1)) != -1)
            {
                // The marker is two characters long, so the range to overwrite is pos..pos+1.
                tern1.TerSearchReplace2("|°", text, 4, pos, pos + 1);
            }
        }

        /// <summary>
        /// Fits the image inside a width-by-height box without changing its aspect ratio. The
        /// result is always a width-by-height bitmap on white with the image centred. Example:
        /// 300x50 into 142x35 gives scales 0.473 and 0.7; height becomes (int)(50*0.473)=23 and
        /// width stays 142, so it is drawn at (0,6).
        /// </summary>
        private Image resizeImage(Image image, int width, int height)
        {
            int new_width = width;
            int new_height = height;
            if (image.Height > new_height || image.Width > new_width)
            {
                double h_scale = (double)new_height / (image.Height);
                double w_scale = (double)new_width / (image.Width);
                // The smaller of the two scales is the one that makes both sides fit. Only the
                // side that was not the limiting one is recomputed, because the limiting side
                // already equals the box size.
                double scale = (w_scale > h_scale) ? h_scale : w_scale;
                if (w_scale < h_scale)
                {
                    new_height = (int)((image.Height) * scale);
                }
                else
                {
                    new_width = (int)((image.Width) * scale);
                }
                // Clamped to 1 so a very thin image still has a drawable size instead of 0.
                if (new_height <= 0)
                    new_height = 1;
                if (new_width <= 0)
                    new_width = 1;
            }
            else
            {
                // An image that already fits is drawn at its own size, not enlarged. For example,
                // 100x20 in a 142x35 box is drawn at (21,7).
                new_height = image.Height;
                new_width = image.Width;
            }

            Bitmap bmResult = new Bitmap(width, height);

            Graphics g = Graphics.FromImage(bmResult);
            g.Clear(Color.White);
            g.DrawImage(image, new Rectangle((width - new_width) / 2, (height - new_height) / 2, new_width, new_height));

            return bmResult;
        }

        /// <summary>
        /// Pastes a copy of the image at the caret. It then sets the point size to 10 and moves the
        /// cursor to the start of the line after the one recorded before the paste.
        /// </summary>
        public void insertImage(Image img)
        {
            int line = 0;
            int col = -1;

            tern1.GetTerCursorPos(out line, ref col);
            Bitmap image = new Bitmap(img);
            tern1.TerPastePicture(null, image, 0, 2, true);
            tern1.SetTerPointSize(10, true);
            tern1.SetTerCursorPos(line + 1, -1, true);
        }

        /// <summary>
        /// Puts the image where the first match of strText is, then deletes every occurrence of
        /// strText. With a null image the placeholder is only removed. The cursor is then returned
        /// to the line it was on when the method started.
        /// </summary>
        public void ReplaceImage(string strText, Image img)
        {
            int curLine = 0;
            int curCol = -1;
            tern1.GetTerCursorPos(out curLine, ref curCol);

            int pos = -1;
            if ((pos = tern1.TerSearchReplace2(strText, "", 2, 0, -1)) != -1)
            {
                if (img != null)
                {
                    tern1.TerSetCaretPos(pos);
                    insertImage(img);
                }
                // ReplaceNoTrim with "" removes all matches, not only the one used for the image.
                ReplaceNoTrim(strText, "");
            }

            tern1.SetTerCursorPos(curLine, -1, true);
        }

        /// <summary>
        /// Runs editor command 801 only when TerMenuSelect2 reports it as available. setText,
        /// setRtf and Clear call this after loading.
        /// </summary>
        public void unprotectForm()
        {
            if (tern1.TerMenuSelect2(801))
            {
                tern1.TerCommand(801);
            }
        }

        public void insertDocumentHeader(String strHeaderRTF)
        {
            int curLine = 0;
            int curCol = 0;

            bool bTitlepg = strHeaderRTF.Contains("{\\headerf");

            tern1.GetTerCursorPos(out curLine, ref curCol);

            string tempStr = getRtf();
            if (tempStr.Contains("{\\header") || curLine == 0)
            {
                curLine = -2;

                if (!string.IsNullOrEmpty(strHeaderRTF) && tempStr.Contains("{\\headerf"))
                {
                    var sb = new StringBuilder(tempStr);
                    if (!bTitlepg)
                    {
                        // The new header has no first-page part, so the document's first-page
                        // header is turned into an ordinary header and \titlepg is removed.
                        sb.Replace("\\titlepg", "");
                        sb.Replace("{\\headerf", "{\\header");
                    }
                    else
                    {
                        // The new header brings its own first-page header, so the existing one is
                        // kept as a left-page header.
                        sb.Replace("{\\headerf", "{\\headerl");
                    }
                    setRtf(sb.ToString());
                }
                else if (bTitlepg)
                {
                    // Both kinds are first reduced to "{\header" because "{\header" is a prefix of
                    // "{\headerl"; renaming straight away would produce "{\headerll". In this
                    // branch the document has no "{\headerf", so the blanket rename cannot reach
                    // one.
                    var sb = new StringBuilder(tempStr);
                    sb.Replace("{\\headerr", "{\\header");
                    sb.Replace("{\\headerl", "{\\header");
                    sb.Replace("{\\header", "{\\headerl");
                    setRtf(sb.ToString());
                }
            }

            // Each header is brought to "{\headerr" by reducing to "{\header" first. Example:
            // "{\headerf" becomes "{\header" and then "{\headerr". Footers are brought to
            // "{\footerr" in the same way.
            var b = new StringBuilder(strHeaderRTF);
            b.Replace("{\\headerr", "{\\header");
            b.Replace("{\\headerf", "{\\header");
            b.Replace("{\\header", "{\\headerr");
            b.Replace("{\\footerr", "{\\footer");
            b.Replace("{\\footer", "{\\footerr");
            tern1.InsertRtfBuf(b.ToString(), curLine, curCol, false);

            // After the insert, a first-page header is restored. \titlepg is added before each
            // \marglsxn, and every "{\headerr" in the document, not only the new one, becomes
            // "{\headerf".
            if (bTitlepg)
            {
                var sb = new StringBuilder(getRtf());
                sb.Replace("\\marglsxn", "\\titlepg\\marglsxn");
                sb.Replace("{\\headerr", "{\\headerf");
                setRtf(sb.ToString());
            }
        }

        /// <summary>
        /// Writes the resolved header and footer into the document body instead of keeping them as
        /// header/footer groups. If no header record is found, the current document's own RTF is
        /// split instead. All existing header/footer groups are deleted, the header goes at the top
        /// followed by a new line, and the footer is appended at the end.
        /// </summary>
        public void insertHeaderAndFooterOnce(int nPatientId, int nDocumentTemplatedId)
        {
            string strRTF = FullTextControl.getDocumentHeaderString(_dataAccessClient, nPatientId, nDocumentTemplatedId, 0, 0);
            if (strRTF == "")
            {
                strRTF = getRtf();
            }

            string strHeader;
            string strFooter;
            getHeaderFooter(strRTF, out strHeader, out strFooter);

            cleanHeaderFooter();
            insertDocumentHeaderEmail(strHeader);
            insertNewLineRTFAtTheEnd();
            insertRTF(strFooter);
        }

        private void insertDocumentHeaderEmail(String strHeaderRTF)
        {
            if (strHeaderRTF != string.Empty)
            {
                int curLine, curCol;
                curLine = 0;
                curCol = 0;

                tern1.GetTerCursorPos(out curLine, ref curCol);
                if (curLine > 0)
                {
                    curLine = 0;
                }

                tern1.InsertRtfBuf(strHeaderRTF, curLine, curCol, false);
                tern1.GetTerCursorPos(out curLine, ref curCol);
                insertNewLineRTF(curLine, curCol);
            }
        }

        /// <summary>
        /// Splits out the first "{\header..." and first "{\footer..." groups as standalone RTF
        /// documents. A missing group leaves its output as "". Whether the f/r branch is taken
        /// depends on "{\headerf" or "{\headerr" appearing anywhere from the first header onward,
        /// not only in that group.
        /// </summary>
        private void getHeaderFooter(string strRTF, out string strHeader, out string strFooter)
        {
            strHeader = "";
            strFooter = "";

            if (strRTF.Contains("{\\header"))
            {
                string tempStr = strRTF.Substring(strRTF.IndexOf("{\\header"));
                if (tempStr.Contains("{\\headerf") || tempStr.Contains("{\\headerr"))
                {
                    // Substring(9) skips the nine characters of "{\headerr" or "{\headerf", so the
                    // keyword is dropped whole. For a plain "{\header\..." the ninth character is
                    // the following backslash, which is why the else branch puts "\" back after
                    // "{\rtf1". The cut ends just before the closing brace of the header group,
                    // so only the header itself is taken.
                    strHeader = "{\\rtf1" + tempStr.Substring(9, getGroupEnd(tempStr) - 9) + "}";
                }
                else
                {
                    strHeader = "{\\rtf1\\" + tempStr.Substring(9, getGroupEnd(tempStr) - 9) + "}";
                }
            }

            if (strRTF.Contains("{\\footer"))
            {
                string tempStr = strRTF.Substring(strRTF.IndexOf("{\\footer"));
                if (tempStr.Contains("{\\footerf") || tempStr.Contains("{\\footerr"))
                {
                    // The footer is cut the same way as the header: nine characters skip the
                    // keyword, and the end is the group's closing brace.
                    strFooter = "{\\rtf1" + tempStr.Substring(9, getGroupEnd(tempStr) - 9) + "}";
                }
                else
                {
                    strFooter = "{\\rtf1\\" + tempStr.Substring(9, getGroupEnd(tempStr) - 9) + "}";
                }
            }

        }

        /// <summary>
        /// Returns the index of the brace that closes the group opened by the first '{'. A
        /// backslash skips the next character, so "\{" and "\}" are not counted. Example: in
        /// "{\header {\b x}}" depth goes 1, 2, back to 1 and then 0 at the last '}'. If the braces
        /// never balance, it falls back to the last '}' in the string, or -1 if there is none.
        /// </summary>
        private static int getGroupEnd(string str)
        {
            int depth = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\\')
                {
                    i++;
                    continue;
                }
                if (str[i] == '{')
                {
                    depth++;
                }
                else if (str[i] == '}' && --depth == 0)
                {
                    return i;
                }
            }
            return str.LastIndexOf("}");
        }

        public void cleanHeaderFooter()
        {
            // Deletes eight header/footer kinds by their editor codes, so no kind is left behind
            // before insertHeaderAndFooterOnce writes the content into the body.
            tern1.TerDeleteHdrFtr((char)17, false);
            tern1.TerDeleteHdrFtr((char)16, false);

            tern1.TerDeleteHdrFtr((char)25, false);
            tern1.TerDeleteHdrFtr((char)26, false);

            tern1.TerDeleteHdrFtr((char)2, false);
            tern1.TerDeleteHdrFtr((char)3, false);

            tern1.TerDeleteHdrFtr((char)7, false);
            tern1.TerDeleteHdrFtr((char)8, false);
        }

        /// <summary>
        /// Root for both conversion folders, a "JaltaLio" folder under the user's temp path.
        /// </summary>
        private static string GetTemporaryLocalDirectory()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "JaltaLio");
        }

        /// <summary>
        /// Same as the overload below with images referenced as cid: names rather than embedded.
        /// </summary>
        public bool convertRTFtoHTML2(int nPatientId, int nDocumentTemplateId, string strRTF, ref string strHtml, ref ArrayList listImages)
        {
            return convertRTFtoHTML2(nPatientId, nDocumentTemplateId, strRTF, ref strHtml, ref listImages, false);
        }
        /// <summary>
        /// Converts body RTF to one HTML string with the resolved header placed first and the
        /// footer last. The header record's header and footer groups are each turned into a
        /// standalone RTF document. Each is converted in the same converter run as the body, and
        /// its inner body HTML is spliced into the main HTML. Any exception is swallowed and the
        /// method returns false.
        /// </summary>
        public bool convertRTFtoHTML2(int nPatientId, int nDocumentTemplateId, string strRTF, ref string strHtml, ref ArrayList listImages, bool bEmbedImages)
        {
            bool bRet = false;

            try
            {
                string strDocHeader = FullTextControl.getDocumentHeaderString(_dataAccessClient, nPatientId, nDocumentTemplateId, 0, 0);
                // Header and footer keywords are normalised to their r form by reducing first, so
                // the later searches for "{\headerr" and "{\footerr" find them.
                strDocHeader = strDocHeader.Replace("{\\headerr", "{\\header");
                strDocHeader = strDocHeader.Replace("{\\header", "{\\headerr");
                strDocHeader = strDocHeader.Replace("{\\footerr", "{\\footer");
                strDocHeader = strDocHeader.Replace("{\\footer", "{\\footerr");

                // Everything before the revision table, such as the font and color tables, is kept
                // as a preamble, and a fixed revision table is appended. The footer RTF gets this
                // preamble so it can be converted on its own. Without a revision table the
                // preamble stays "".
                int ilStart = strDocHeader.IndexOf("{\\*\\revtbl{");

                string strDocHeaderFooterHeadLine = "";

                if (ilStart != -1)
                {
                    strDocHeaderFooterHeadLine = strDocHeader.Substring(0, ilStart);
                    strDocHeaderFooterHeadLine += "{\\*\\revtbl{Unknown;}}";
                }

                int ilHeader = strDocHeader.IndexOf("{\\header");
                int ilFooter = strDocHeader.IndexOf("{\\footer");

                string strFooterRTF = "";
                if (ilFooter != -1)
                {
                    // Cuts from the footer group to the document's last brace, removes the
                    // "{\footerr\" opener, drops the text before the next backslash, cuts at the
                    // last brace again, then wraps the result in the preamble and a closing brace.
                    strFooterRTF = strDocHeader.Substring(strDocHeader.IndexOf("{\\footer"));
                    strFooterRTF = strFooterRTF.Substring(0, strFooterRTF.LastIndexOf("}"));
                    strFooterRTF = strFooterRTF.Replace("{\\footerr\\", "");
                    strFooterRTF = strFooterRTF.Remove(0, strFooterRTF.IndexOf(@"\"));
                    strFooterRTF = strFooterRTF.Substring(0, strFooterRTF.LastIndexOf("}"));
                    strFooterRTF = strDocHeaderFooterHeadLine + strFooterRTF + "}";
                }

                string strHeaderRTF = "";
                if (ilHeader != -1)
                {
                    if (ilFooter != -1)
                    {
                        // With a footer present, the header RTF is rebuilt as the text before the
                        // footer followed by the text from the header group onward.
                        strHeaderRTF = strDocHeader.Substring(0, strDocHeader.IndexOf("{\\footer"));
                        strHeaderRTF += strDocHeader.Substring(ilHeader);
                    }
                    else
                    {
                        strHeaderRTF = strDocHeader;
                    }


                    int ilStartHeaderRemove = strHeaderRTF.IndexOf(@"{\headerr\");
                    if (ilStartHeaderRemove == -1)
                    {
                        ilStartHeaderRemove = strHeaderRTF.IndexOf(@"{\headerr");
                    }

                    // The search starts 10 characters past the opener, the length of "{\headerr\",
                    // so the backslash found is the next control word after the keyword. The span
                    // from the opener up to it is removed, and a closing brace is appended.
                    int ilEndHeaderRemove = strHeaderRTF.IndexOf(@"\", ilStartHeaderRemove + 10);

                    if (ilStartHeaderRemove != -1 && ilEndHeaderRemove != -1)
                    {
                        strHeaderRTF = strHeaderRTF.Remove(ilStartHeaderRemove, ilEndHeaderRemove - ilStartHeaderRemove);
                        strHeaderRTF = strHeaderRTF.Replace(@"{\headerr\", "");
                        strHeaderRTF += "}";
                    }
                }

                strHtml = string.Empty;
                listImages = new ArrayList();

                string strHeaderHtml = "";
                string strFooterHtml = "";

                bool bConv = convertRTFtoHTML(strRTF, ref strHtml, ref listImages, ref strHeaderRTF, ref strHeaderHtml, ref strFooterRTF, ref strFooterHtml, bEmbedImages);

                if (strHeaderRTF != "")
                {
                    // Keeps only the content between the header HTML's opening <body ...> tag and
                    // </body>.
                    int ilEndHeadBrRemove = strHeaderHtml.IndexOf("<body");
                    strHeaderHtml = strHeaderHtml.Substring(ilEndHeadBrRemove);

                    ilEndHeadBrRemove = strHeaderHtml.IndexOf(">");
                    int iBodyEnd = strHeaderHtml.IndexOf("</body>");

                    strHeaderHtml = strHeaderHtml.Substring(ilEndHeadBrRemove + 1, iBodyEnd - ilEndHeadBrRemove - 1);


                    int ilEndHeadRemove = strHtml.IndexOf("<head>");
                    if (ilEndHeadRemove != -1)
                    {
                        strHeaderHtml += "<br><br>";
                        // Inserted right after "<head>" (6 characters), followed by two line
                        // breaks. If the main HTML has no "<head>", the header is dropped.
                        strHtml = strHtml.Insert(ilEndHeadRemove + 6, strHeaderHtml);
                    }
                }

                if (strFooterRTF != "")
                {
                    int ilEndFootBrRemove = strFooterHtml.IndexOf("<body");
                    strFooterHtml = strFooterHtml.Substring(ilEndFootBrRemove);

                    ilEndFootBrRemove = strFooterHtml.IndexOf(">");
                    int iBodyEnd = strFooterHtml.IndexOf("</body>");

                    strFooterHtml = strFooterHtml.Substring(ilEndFootBrRemove + 1, iBodyEnd - ilEndFootBrRemove - 1);


                    int ilEndHeadRemove = strHtml.IndexOf("</body>");
                    if (ilEndHeadRemove != -1)
                    {
                        // The footer content goes just before the main "</body>", after two line
                        // breaks.
                        strFooterHtml = "<br><br>" + strFooterHtml;
                        strHtml = strHtml.Insert(ilEndHeadRemove, strFooterHtml);
                    }
                }

                if (bConv)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
            }


            return bRet;
        }

        /// <summary>
        /// Converts body RTF to HTML, then converts non-empty header and footer RTF with the same
        /// converter and temp folders. Image files produced by the converter are copied under new
        /// names into the HtmlImages folder and listed in listImages. The HTML is rewritten to
        /// point at them as cid: names, or to carry them inline when bEmbedImages is set.
        /// Exceptions are swallowed and the method returns false.
        /// </summary>
        public bool convertRTFtoHTML(string strRTF, ref String strHTML, ref ArrayList listImages, ref string strHeader, ref string HeaderHtml, ref string strFooter, ref string FooterHtml, bool bEmbedImages)
        {
            bool bRet = false;

            try
            {
                strHTML = null;
                listImages = new ArrayList();

                // The converter writes its image files into HrnWebFolder. The renamed copies that
                // callers get back live in HtmlImages.
                String webFolder = System.IO.Path.Combine(GetTemporaryLocalDirectory(), "HrnWebFolder");

                if (!System.IO.Directory.Exists(webFolder))
                {
                    System.IO.Directory.CreateDirectory(webFolder);
                }

                String imagesFolder = System.IO.Path.Combine(GetTemporaryLocalDirectory(), "HtmlImages");

                if (!System.IO.Directory.Exists(imagesFolder))
                {
                    System.IO.Directory.CreateDirectory(imagesFolder);
                }

                // Cleaned only on this instance's first conversion, so image paths returned
                // earlier by the same control stay valid.
                if (_bCleanWebFolders)
                {
                    cleanWebfolder(webFolder);
                    cleanWebfolder(imagesFolder);
                    _bCleanWebFolders = false;
                }

                CalvoTia.HR.Hrn.HrsSetLicenseInfo("HRS_LICENSE_KEY_PLACEHOLDER", "HRS_LICENSE_USER_PLACEHOLDER", "HRS_LICENSE_COMPANY_PLACEHOLDER");

                Hrn hrnConverter = new Hrn();

                //Sets the path to which the images will be placed during the conversion from RTF to HTML.
                hrnConverter.WebFolder = webFolder;

                hrnConverter.HrsSetFlags(true, 4);

                string tempRtf = getRtf2(strRTF);

                string strRTFToConvert = tempRtf;


                // 2 Means RTF2HTML
                strHTML = hrnConverter.HrsConvertBuffer(strRTFToConvert, 2);

                //image handling..
                string imageUrl;
                // Each body image is renamed to a new GUID in "N" form (32 hex digits) plus its
                // original extension. The rename keeps names unique across conversions that share
                // HtmlImages.
                int numOfPics = hrnConverter.HrsGetPictCount();
                for (int i = 0; i < numOfPics; i++)
                {
                    imageUrl = "";
                    if (System.IO.File.Exists(webFolder + "\\" + hrnConverter.HrsGetPictName(i)))
                    {
                        imageUrl = webFolder + "\\" + hrnConverter.HrsGetPictName(i);

                        var folder = imageUrl.Substring(0, imageUrl.LastIndexOf("\\") + 1);
                        var fileName = imageUrl.Substring(imageUrl.LastIndexOf("\\") + 1, imageUrl.Length - imageUrl.LastIndexOf("\\") - 1);
                        var fileWithoutExtension = fileName.Substring(0, fileName.LastIndexOf("."));
                        var extension = imageUrl.Substring(imageUrl.LastIndexOf(".") + 1, imageUrl.Length - imageUrl.LastIndexOf(".") - 1);

                        var newfileName = Guid.NewGuid();
                        var imgNewName = newfileName.ToString("N") + "." + extension;
                        // Every occurrence of the converter's file name in the HTML is replaced,
                        // not only in img tags.
                        strHTML = strHTML.Replace(fileName, imgNewName);

                        System.IO.File.Copy(imageUrl, imagesFolder + "\\" + imgNewName, true);
                        listImages.Add(imagesFolder + "\\" + imgNewName);

                        if (bEmbedImages)
                        {
                            string b64 = System.Convert.ToBase64String(System.IO.File.ReadAllBytes(imagesFolder + "\\" + imgNewName));
                            // Inline images are always labelled image/png, whatever the file
                            // extension.
                            strHTML = strHTML.Replace(imgNewName, "data:image/png;base64," + b64);
                        }
                        else
                        {
                            // The file name becomes "cid:<name>", and then the folder prefix is
                            // stripped from the img src. Example:
                            // src="<temp>\JaltaLio\HrnWebFolder\pic.png" ends as
                            // src="cid:<guid>.png".
                            strHTML = strHTML.Replace(imgNewName, "cid:" + imgNewName);

                            if (folder.Length > 0)
                            {
                                strHTML = strHTML.Replace("<img src=\"" + folder, "<img src=\"");
                            }
                        }
                    }
                }

                // The picture count is read again after converting the header, so the loop covers
                // the images from that conversion.
                if (strHeader.Trim() != "")
                {
                    HeaderHtml = hrnConverter.HrsConvertBuffer(strHeader, 2);

                    //image handling..
                    numOfPics = hrnConverter.HrsGetPictCount();
                    for (int i = 0; i < numOfPics; i++)
                    {
                        string image = "";
                        if (System.IO.File.Exists(webFolder + "\\" + hrnConverter.HrsGetPictName(i)))
                        {
                            image = webFolder + "\\" + hrnConverter.HrsGetPictName(i);

                            var folder = image.Substring(0, image.LastIndexOf("\\") + 1);
                            var fileName = image.Substring(image.LastIndexOf("\\") + 1, image.Length - image.LastIndexOf("\\") - 1);
                            var fileWithoutExtension = fileName.Substring(0, fileName.LastIndexOf("."));
                            var fileWithoutExtensionWithoutNumber = "";
                            foreach (char c in fileWithoutExtension)
                            {
                                if (Char.IsNumber(c))
                                {
                                    fileWithoutExtensionWithoutNumber = fileWithoutExtension.Replace(c.ToString(), "");
                                }
                            }
                            var extension = image.Substring(image.LastIndexOf(".") + 1, image.Length - image.LastIndexOf(".") - 1);

                            // The new name ends with listImages.Count + 1 before the extension, so
                            // numbering continues after the body images. For example, with two
                            // body images listed, the first header image gets 3.
                            string imgNewName = fileWithoutExtensionWithoutNumber + (listImages.Count + 1) + "." + extension;
                            HeaderHtml = HeaderHtml.Replace(fileName, imgNewName);

                            System.IO.File.Copy(image, imagesFolder + "\\" + imgNewName, true);
                            listImages.Add(imagesFolder + "\\" + imgNewName);

                            if (bEmbedImages)
                            {
                                string b64 = System.Convert.ToBase64String(System.IO.File.ReadAllBytes(imagesFolder + "\\" + imgNewName));
                                HeaderHtml = HeaderHtml.Replace(imgNewName, "data:image/png;base64," + b64);
                            }
                            else
                            {
                                HeaderHtml = HeaderHtml.Replace(imgNewName, "cid:" + imgNewName);
                            }

                            if (folder.Length > 0)
                            {
                                HeaderHtml = HeaderHtml.Replace("<img src=\"" + folder, "<img src=\"");
                            }
                        }
                    }
                }

                // Footer images are handled like header images, with numbering continuing after
                // the header's images.
                if (strFooter.Trim() != "")
                {
                    FooterHtml = hrnConverter.HrsConvertBuffer(strFooter, 2);

                    //image handling..
                    numOfPics = hrnConverter.HrsGetPictCount();
                    for (int i = 0; i < numOfPics; i++)
                    {
                        string image = "";
                        if (System.IO.File.Exists(webFolder + "\\" + hrnConverter.HrsGetPictName(i)))
                        {
                            image = webFolder + "\\" + hrnConverter.HrsGetPictName(i);

                            var folder = image.Substring(0, image.LastIndexOf("\\") + 1);
                            var fileName = image.Substring(image.LastIndexOf("\\") + 1, image.Length - image.LastIndexOf("\\") - 1);
                            var fileWithoutExtension = fileName.Substring(0, fileName.LastIndexOf("."));
                            var fileWithoutExtensionWithoutNumber = "";
                            foreach (char c in fileWithoutExtension)
                            {
                                if (Char.IsNumber(c))
                                {
                                    fileWithoutExtensionWithoutNumber = fileWithoutExtension.Replace(c.ToString(), "");
                                }
                            }
                            var extension = image.Substring(image.LastIndexOf(".") + 1, image.Length - image.LastIndexOf(".") - 1);

                            string imgNewName = fileWithoutExtensionWithoutNumber + (listImages.Count + 1) + "." + extension;
                            FooterHtml = FooterHtml.Replace(fileName, imgNewName);

                            System.IO.File.Copy(image, imagesFolder + "\\" + imgNewName, true);
                            listImages.Add(imagesFolder + "\\" + imgNewName);

                            if (bEmbedImages)
                            {
                                string b64 = System.Convert.ToBase64String(System.IO.File.ReadAllBytes(imagesFolder + "\\" + imgNewName));
                                FooterHtml = FooterHtml.Replace(imgNewName, "data:image/png;base64," + b64);
                            }
                            else
                            {
                                FooterHtml = FooterHtml.Replace(imgNewName, "cid:" + imgNewName);
                            }

                            if (folder.Length > 0)
                            {
                                FooterHtml = FooterHtml.Replace("<img src=\"" + folder, "<img src=\"");
                            }
                        }
                    }
                }

                bRet = true;
            }
            catch (Exception ex)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Finds the header RTF for a document. A template header id of -1 means no header and
        /// returns "". A positive id is taken first. The global setting then may replace it: with
        /// Provider or Facility, a positive provider or facility id (from the patient's main one
        /// when none is passed) assigns its header id. Only when the id is still 0 or below is the
        /// global default used. The result is "" when no positive id is found.
        /// </summary>
        public static string getDocumentHeaderString(DataAccessClient dataAccessClient, int nPatientId, int nDocumentTemplateId, int nProviderId, int nFacilityId)
        {
            int nHeaderId = 0;
            string strRTF = "";

            bool bProceed = true;

            if (nDocumentTemplateId > 0)
            {
                int nDocumentHeaderId = dataAccessClient.DocumentTemplates.GetDocumentHeaderIdById(nDocumentTemplateId);
                if (nDocumentHeaderId == -1)
                {
                    bProceed = false;
                }
                else if (nDocumentHeaderId > 0)
                {
                    nHeaderId = nDocumentHeaderId;
                }
                else
                {
                    // A template id of 0 leaves the lookup to the global setting.
                    bProceed = true;
                }
            }

            if (bProceed == true)
            {
                int eUsedBy = dataAccessClient.GlobalSettings.GetUseDocumentHeadersFromById();

                switch (eUsedBy)
                {
                    case (int)SettingsView.EUsedBy.Provider:
                        {
                            if (nProviderId <= 0)
                            {
                                nProviderId = dataAccessClient.PatientPersonalInfo.GetMainProviderIdByPatientId(nPatientId);
                            }

                            if (nProviderId > 0)
                            {
                                nHeaderId = dataAccessClient.Providers.GetDocumentHeaderIdById(nProviderId);
                            }

                            break;
                        }
                    case (int)SettingsView.EUsedBy.Facility:
                        {
                            if (nFacilityId <= 0)
                            {
                                nFacilityId = dataAccessClient.PatientPersonalInfo.GetMainFacilityIdByPatientId(nPatientId);
                            }

                            if (nFacilityId > 0)
                            {
                                nHeaderId = dataAccessClient.ServiceFacilities.GetDocumentHeaderIdById(nFacilityId);
                            }

                            break;
                        }
                    case (int)SettingsView.EUsedBy.None:
                        {
                            break;
                        }
                }

                // Reached for every setting value, including None, so the default header also
                // covers documents with nothing assigned.
                if (nHeaderId <= 0)
                {
                    nHeaderId = dataAccessClient.GlobalSettings.GetDefaultDocumentHeaderIdById();
                }
            }

            if (nHeaderId > 0)
            {
                int nDocumentHeaderStorageId = dataAccessClient.DocumentHeaders.GetStorageIdById(nHeaderId);
                strRTF = dataAccessClient.Storage.DownloadString(nDocumentHeaderStorageId);
            }

            return strRTF;
        }

        /// <summary>
        /// Converts HTML to RTF with the client's shared converter in mode 1, whereas the
        /// RTF-to-HTML calls in this file use 2. Any failure is rethrown as a general Exception
        /// without the inner exception.
        /// </summary>
        public static string ConvertHTMLToRTF(DataAccessClient dataAccessClient, string strHTML)
        {
            try
            {
                Hrn hrnConverter = dataAccessClient.GetCalvoTiaHrn();

                string strRtf = hrnConverter.HrsConvertBuffer(strHTML, 1);
                var count = hrnConverter.HrsGetPictCount();

                StringBuilder sb = new StringBuilder(strRtf);
                // When the output names the "-apple-system" font, one shape fill value and the
                // first color table entry (red0 green160 blue0) are rewritten to the values in the
                // replacement strings. The color entry becomes red255 green255 blue255.
                if (sb.ToString().Contains("fnil -apple-system"))
                {
                    sb.Replace("{\\sp{\\sn fillColor}{\\sv 40960}}}}}", "{\\sp{\\sn fillColor}{\\sv 16777215}}}}}");
                    sb.Replace("{\\colortbl ;\\red0\\green160\\blue0", "{\\colortbl ;\\red255\\green255\\blue255");
                }

                return sb.ToString();
            }
            catch
            {
                throw new Exception("Error while trying to convert the html to rtf");
            }
        }

        /// <summary>
        /// Converts RTF to HTML into strTempDirectory, creating the folder if needed, and inlines
        /// every image that exists as a base64 data URI labelled image/png. Unlike
        /// convertRTFtoHTML, no copies are made and no cid: references are produced. Errors are
        /// rethrown with the original message and inner exception.
        /// </summary>
        public static string ConvertRTFToHTML(DataAccessClient dataAccessClient, string strRtf, string strTempDirectory)
        {
            List<string> allGeneratedImages = null;
            try
            {
                if (!System.IO.Directory.Exists(strTempDirectory))
                {
                    System.IO.Directory.CreateDirectory(strTempDirectory);
                }

                Hrn hrnConverter = dataAccessClient.GetCalvoTiaHrn();
                hrnConverter.WebFolder = strTempDirectory;
                hrnConverter.HrsSetFlags(true, 4);

                var sb = new StringBuilder(hrnConverter.HrsConvertBuffer(strRtf, 2));

                int numOfPics = hrnConverter.HrsGetPictCount();
                if (numOfPics > 0)
                {
                    allGeneratedImages = new List<string>();
                    for (int i = 0; i < numOfPics; i++)
                    {
                        var imageFileName = hrnConverter.HrsGetPictName(i);
                        var imageFullName = strTempDirectory + "\\" + imageFileName;

                        if (System.IO.File.Exists(imageFullName))
                        {
                            allGeneratedImages.Add(imageFullName);

                            var b64 = System.Convert.ToBase64String(System.IO.File.ReadAllBytes(imageFullName));
                            // Every occurrence of the converter's file name in the HTML is
                            // replaced, so the folder in front of it stays in the src value.
                            sb.Replace(imageFileName, "data:image/png;base64," + b64);
                        }
                    }
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Error while trying to convert the rtf to html. Error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Sets the named checkbox field. The call is skipped when TerGetInputFieldId returns a
        /// negative id.
        /// </summary>
        public void SetCheckBox(string strCheckBoxFieldName, bool bChecked)
        {
            int nCheckBoxFieldId = tern1.TerGetInputFieldId(strCheckBoxFieldName);
            if (nCheckBoxFieldId >= 0)
            {
                tern1.TerSetCheckboxInfo(nCheckBoxFieldId, bChecked);
            }
        }

        /// <summary>
        /// Fits the signature into a 142x35 white box before inserting it. The resized copy is
        /// disposed here; the caller keeps ownership of img.
        /// </summary>
        public void insertSignatureImage(Image img)
        {
            Image im3 = null;
            im3 = resizeImage(img, 142, 35);
            insertImage(im3);
            im3.Dispose();
        }

        /// <summary>
        /// Appends RTF using position -2, -1, the same position insertNewLineRTFAtTheEnd uses.
        /// </summary>
        public void insertRTF(String strRTF)
        {
            tern1.InsertRtfBuf(strRTF, -2, -1, false);
        }

        public void insertNewLineRTFAtTheEnd()
        {
            insertNewLineRTF(-2, -1);
        }

        /// <summary>
        /// Inserts a small complete RTF document at the given position. It has an Arial font table,
        /// a page of 12240 by 15840 with margins of 1440, and two paragraph marks.
        /// </summary>
        public void insertNewLineRTF(int nLine, int nCol)
        {
            String strNewLineRTF =
@"{\rtf1\sstern20000\ansi\deflang127\ftnbj\uc1\deff0
{\fonttbl{\f0 \fnil \fcharset0 Arial;}}
{\colortbl ;\red255\green255\blue255 ;\red0\green0\blue0 ;}
{\stylesheet{\f0\fs24 Normal;}{\cs1 Default Paragraph Font;}}
{\*\revtbl{Unknown;}}
\paperw12240\paperh15840\margl1440\margr1440\margt1440\margb1440\headery720\footery720\nogrowautofit\deftab720\formshade\nofeaturethrottle1\dntblnsbdb\fet4\aendnotes\aftnnrlc\pgbrdrhead\pgbrdrfoot
\sectd\pgwsxn12240\pghsxn15840\guttersxn0\marglsxn1440\margrsxn1440\margtsxn1440\margbsxn1440\headery720\footery720\sbkpage\pgncont\pgndec
\plain\plain\f0\fs24\lang2058\hich\f0\dbch\f0\loch\f0\fs24\ql\plain\f0\fs24\lang2058\hich\f0\dbch\f0\loch\f0\fs24\plain\f0\fs24\lang2058\hich\f0\dbch\f0\loch\f0\fs24\par
\par
}
";

            tern1.InsertRtfBuf(strNewLineRTF, nLine, nCol, false);
        }

        /// <summary>
        /// Inserts a list into the document, each item gets an incremental number added.
        /// </summary>
        /// <param name="listItems">The items to place inside this list (strings).</param>
        public void InsertListNumering(List<string> listItems, string listName = "newList")
        {
            // Each item is inserted as "n. item." with n starting at 1, for example "1. a." and
            // then "2. b.", each followed by a new line at the end of the document. listName is
            // not used.
            if (listItems.Count > 0)
            {
                for (int i = 0; i < listItems.Count; i++)
                {
                    tern1.TerInsertText($"{i + 1}. {listItems[i]}.", 0, 0, true);
                    this.insertNewLineRTFAtTheEnd();
                }
            }
        }

        /// <summary>
        /// Same as insertImage but pastes img itself instead of a new Bitmap copy.
        /// </summary>
        public void insertImageJPG(Image img)
        {
            int line = 0;
            int col = -1;

            tern1.GetTerCursorPos(out line, ref col);
            tern1.TerPastePicture(null, img, 0, 2, true);
            tern1.SetTerPointSize(10, true);
            tern1.SetTerCursorPos(line + 1, -1, true);
        }

        /// <summary>
        /// Returns true if "&lt;signature&gt;", "{SIGNATURE}" or "{SIGNATURE&lt;user id&gt;}" is
        /// present, for example "{SIGNATURE42}" for user 42. For each of the three, in the order
        /// below, the stored signature image goes at the first match and then every match is
        /// replaced by the signature text.
        /// </summary>
        public bool applySignature(string strUserFullName, bool bDiactatedButNotreviewed)
        {
            bool bRet = false;

            String strFT1 = "\n";
            if (bDiactatedButNotreviewed)
            {
                // The date and time come from two separate server clock calls.
                strFT1 += "Dictated but not reviewed on " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
            }
            else
            {
                strFT1 += "Electronically signed by " + strUserFullName + " on " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
            }

            // A null or empty signature means only the text is written.
            byte[] img = _dataAccessClient.Users.GetSignatureByIdFromStorage(_dataAccessClient.LoggedUserId);

            bRet = false;
            int nPos = -1;

            if ((nPos = tern1.TerSearchReplace2("<signature>", "", 2, 0, -1)) != -1)
            {
                bRet = true;
            }

            nPos = -1;
            if ((nPos = tern1.TerSearchReplace2("{SIGNATURE}", "", 2, 0, -1)) != -1)
            {
                bRet = true;
            }

            nPos = -1;
            if ((nPos = tern1.TerSearchReplace2("{SIGNATURE" + _dataAccessClient.LoggedUserId.ToString() + "}", "", 2, 0, -1)) != -1)
            {
                bRet = true;
            }

            if (img != null && img.Length > 0)
            {
                nPos = -1;
                if ((nPos = tern1.TerSearchReplace2("<signature>", "", 2, 0, -1)) != -1)
                {
                    tern1.TerSetCaretPos(nPos);
                    System.IO.MemoryStream ms2 = new System.IO.MemoryStream(img);
                    insertSignatureImage(Image.FromStream(ms2));
                    ms2.Close();
                }
            }
            // ReplaceNoTrim is used because the text contains newlines, which become line breaks
            // in the editor.
            ReplaceNoTrim(@"<signature>", strFT1);

            if (img != null && img.Length > 0)
            {
                nPos = -1;
                if ((nPos = tern1.TerSearchReplace2("{SIGNATURE" + _dataAccessClient.LoggedUserId.ToString() + "}", "", 2, 0, -1)) != -1)
                {
                    tern1.TerSetCaretPos(nPos);
                    System.IO.MemoryStream ms2 = new System.IO.MemoryStream(img);
                    insertSignatureImage(Image.FromStream(ms2));
                    ms2.Close();
                }
            }
            ReplaceNoTrim(@"{SIGNATURE" + _dataAccessClient.LoggedUserId.ToString() + "}", strFT1);

            if (img != null && img.Length > 0)
            {
                nPos = -1;
                if ((nPos = tern1.TerSearchReplace2("{SIGNATURE}", "", 2, 0, -1)) != -1)
                {
                    tern1.TerSetCaretPos(nPos);
                    System.IO.MemoryStream ms2 = new System.IO.MemoryStream(img);
                    insertSignatureImage(Image.FromStream(ms2));
                    ms2.Close();
                }
            }
            ReplaceNoTrim(@"{SIGNATURE}", strFT1);

            return bRet;
        }

        /// <summary>
        /// Used when the document has no signature placeholder. applySignature has already found
        /// nothing, so the signature is appended at the end: a new line, an image if one is stored,
        /// then the signed or dictated text.
        /// </summary>
        public void applySignature2(string strUserFullName, bool bDiactatedButNotreviewed)
        {
            if (!applySignature(strUserFullName, bDiactatedButNotreviewed))
            {
                //Moves the cursor to the end of file.
                tern1.SetTerCursorPos(-1, 0 , false);

                insertNewLineRTFAtTheEnd();
                insertText("\n");
                String strSignatureText = "";
                if (bDiactatedButNotreviewed)
                {
                    strSignatureText = "\nDictated but not reviewed on " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortTimeString() + "\n";
                }
                else
                {
                    strSignatureText = "\nElectronically signed by " + strUserFullName + " on " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortDateString() + " at " + _dataAccessClient.JaltaLioClock.GetServerDateTime().ToShortTimeString();
                }

                byte[] img = _dataAccessClient.Users.GetSignatureByIdFromStorage(_dataAccessClient.LoggedUserId);
                if (img != null && img.Length > 0)
                {
                    System.IO.MemoryStream ms2 = new System.IO.MemoryStream(img);
                    insertSignatureImage(Image.FromStream(ms2));
                    ms2.Close();
                }

                insertText(strSignatureText);
            }
        }

        /// <summary>
        /// Inserts text in the current font at the caret, with each "\r\n" or "\n" turned into
        /// character code 21. The cursor is then moved using the line recorded before the insert
        /// plus the length of the converted text.
        /// </summary>
        public void insertText(string strInsert)
        {
            char c = Convert.ToChar(21);
            string text;
            int curLine = 0;
            int curCol = -1;
            tern1.GetTerCursorPos(out curLine, ref curCol);

            text = c.ToString();

            strInsert = strInsert.Replace("\r\n", text);
            strInsert = strInsert.Replace("\n", text);

            tern1.TerInsertText(strInsert, tern1.TerGetCurFont(-1,0), -1 , true);

            tern1.SetTerCursorPos(curLine + strInsert.Length, -1, true);
        }
    }
}
