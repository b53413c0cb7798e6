/*
 * Converts the editor's rich text into HTML paragraph kinds and carries out the HTML editing
 * commands: headings, lists, rules, form regions, font sizes, colors, pictures, hyperlinks and
 * form fields. Each paragraph's kind is kept in its aux id, which is read and written through the
 * GetFlag and SetFlag helpers. Most paragraph commands follow one sequence: GetParaRange widens
 * the cursor or selection to whole paragraphs, each selected line's para info is read, the aux id
 * and spacing are changed, and a new para id is created and applied. When a paragraph's kind
 * changes, UpdateLineFont re-fonts its text, and paragraphs with misc type 3 (the type
 * HtsInsertRule gives rules) are skipped. Form fields are stored in e.InField, and a picture's aux
 * value holds the index of its input field, so JumpLink and HtsGetFieldData depend on the
 * numbering that HtsInsertPicture and PreInsertField set up.
 */
namespace CalvoTia.HT
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    /// <summary>
    /// Declares no fields of its own; every command works on e and on the editor through tern, both
    /// reached through members inherited from COp.
    /// </summary>
    internal class CEdit : COp
    {
        internal CEdit(Htn Htn) : base(Htn)
        {
        }

        /// <summary>
        /// Event handler that copies the editor window rectangle into e.frame. Frame sizes are
        /// recalculated and applied only when at least one frame exists, and nothing changes when
        /// the editor fields cannot be read.
        /// </summary>
        internal void EvResize(object sender, EventArgs ev)
        {
            CalvoTia.TE.tc.StrTerField fld;
            if (tern.GetTerFields(out fld))
            {
                this.e.frame.x = fld.TerWinRect.X;
                this.e.frame.y = fld.TerWinRect.Y;
                this.e.frame.width = fld.TerWinRect.Width;
                this.e.frame.height = fld.TerWinRect.Height;
                // With no frames there is no layout to recompute, so only the rectangle is stored.
                if (this.e.frame.TotalFrames > 0)
                {
                    base.CalcFrameSizes(this.e.frame);
                    base.ResizeFrames(this.e.frame);
                }
            }
        }

        /// <summary>
        /// Calls HtsRtfToHtmlEx with flags 0, which leaves heading detection on.
        /// </summary>
        public bool HtsRtfToHtml(string BasePictFile) => 
            this.HtsRtfToHtmlEx(BasePictFile, 0);

        public bool HtsRtfToHtmlEx(string BasePictFile, int flags)
        {
            int line;
            int first;
            int last;
            int totalSize;
            int charCount;
            int style;
            int paraAuxId;
            int oldAuxId;
            int paraFlags;
            int fontSize = 0;
            int avgSize;
            int defaultSize;
            string text;
            string face;
            int[] aid;
            int i;
            int len = 0;
            int prevFont;
            int leftIndent;
            int firstIndent;
            int paraCount;
            int dummy;
            Cursor cur = null;
            // The previous cursor is saved here and restored once the paragraph loop ends.
            cur = this.tern.Cursor;
            this.tern.Cursor = Cursors.WaitCursor;
            CalvoTia.TE.tc.StrTerField fld;
            this.tern.GetTerFields(out fld);
            // The line count is read once. TerSetParaId further down is applied only when the line
            // being changed is not the last line.
            paraCount = fld.TotalLines;
            last = -1;
            // Resets the picture counter that SetPictFileName increments each time it names a
            // saved picture.
            this.e.PictCount = 0;
            // Font 0's size is the document default. It is the fallback average for paragraphs
            // with no counted characters and the baseline for heading detection.
            this.tern.GetFontInfo(0, out face, out defaultSize, out style);
            while (this.GetParaRange(last + 1, out first, out last))
            {
                // Per-paragraph accumulators. prevFont of -1 forces a font lookup on the first
                // counted character, and paraAuxId collects the flags built for this paragraph.
                totalSize = 0;
                charCount = 0;
                prevFont = -1;
                paraAuxId = 0;
                for (line = first; line <= last; line++)
                {
                    // len keeps the length of the last line read, and the check at the end of the
                    // paragraph uses it after this loop.
                    len = this.tern.TerGetLine(line, out text, out aid);
                    if (len == 0)
                    {
                        continue;
                    }
                    // A one-line paragraph holding one character with code 20, 22 or 12 is not
                    // measured. Unless the next line is a bullet line, the character is rewritten
                    // to code 15, and when a next line exists the paragraph is given fld.pfmt as
                    // its para id.
                    if ((len == 1) && (first == last))
                    {
                        if ((text[0] == 20) || (text[0] == 22) || (text[0] == 12))
                        {
                            bool isBulletLine = this.LineIsBullet(line + 1);
                            if (!isBulletLine)
                            {
                                text = new string('\x000f', 1) + text.Substring(1);
                                this.tern.TerSetLine(line, text, aid);
                                if ((line + 1) < paraCount)
                                {
                                    this.tern.TerSetParaId(line, line, fld.pfmt);
                                }
                            }
                            continue;
                        }
                    }
                    // Characters with the listed codes are left out of the average, and so are
                    // characters whose font style has bit 0x40. Font info is fetched only when the
                    // font id changes. If it cannot be read, the rest of the line is dropped.
                    for (i = 0; i < len; i++)
                    {
                        if ((text[i] == 21) || (text[i] == 15) || (text[i] == 19) || (text[i] == 18) || (text[i] == 20) || (text[i] == 22) || (text[i] == 17) || (text[i] == 16) || (text[i] == 12))
                        {
                            continue;
                        }
                        if (aid[i] != prevFont)
                        {
                            if (!this.tern.GetFontInfo(aid[i], out face, out avgSize, out style))
                            {
                                break;
                            }
                            if (True(style & 0x40))
                            {
                                continue;
                            }
                            prevFont = aid[i];
                            fontSize = avgSize;
                        }
                        // fontSize holds the size of the last accepted font, so each counted
                        // character adds its own font's average size.
                        totalSize += fontSize;
                        charCount++;
                    }
                }
                // Example: three characters at 10 and one at 14 give totalSize 44 and charCount 4,
                // so avgSize is 11. A paragraph with nothing counted takes defaultSize.
                if (charCount == 0)
                {
                    avgSize = defaultSize;
                }
                else
                {
                    avgSize = totalSize / charCount;
                }
                // Only paragraphs larger than the default can become headings. avgSize is shifted
                // so the default maps to HtsFont[0].PointSize, then compared with HtsFont[1] down
                // to HtsFont[7], and the first size reached sets the level. Example: default 10,
                // HtsFont[0] at 12 and an average of 16 give 18; if HtsFont[1] were 24 and
                // HtsFont[2] were 18, the level would be 2. Sizes below HtsFont[7] get no heading.
                if ((avgSize > defaultSize) && !True(flags & 1))
                {
                    avgSize = (avgSize + this.e.HtsFont[0].PointSize) - defaultSize;
                    if (avgSize >= this.e.HtsFont[1].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 1);
                    }
                    else if (avgSize >= this.e.HtsFont[2].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 2);
                    }
                    else if (avgSize >= this.e.HtsFont[3].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 3);
                    }
                    else if (avgSize >= this.e.HtsFont[4].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 4);
                    }
                    else if (avgSize >= this.e.HtsFont[5].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 5);
                    }
                    else if (avgSize >= this.e.HtsFont[6].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 6);
                    }
                    else if (avgSize >= this.e.HtsFont[7].PointSize)
                    {
                        this.SetFlagHdr(ref paraAuxId, 7);
                    }
                }
                // Para info is read for the paragraph's last line. The oldAuxId read here decides
                // further down whether the computed flags are stored.
                if (this.tern.TerGetParaInfo(last, out leftIndent, out dummy, out firstIndent, out dummy, out dummy, out oldAuxId, out dummy, out dummy, out dummy, out dummy, out dummy, out paraFlags))
                {
                    // Paragraph flag 8 together with a negative first indent is read as a list
                    // item. The hanging position leftIndent + firstIndent gives one level per 720
                    // twips plus one, clamped to 1..7; for example, 1440 + (-360) = 1080 gives
                    // level 2. TerGetBulletInfo picks type 2 for a bullet or type 1 otherwise, and
                    // aux bit 0x2000 is set.
                    if (True(paraFlags & 8) && (firstIndent < 0))
                    {
                        bool isBullet = true;
                        int indent = leftIndent + firstIndent;
                        int level = (indent / 720) + 1;
                        if (level < 1)
                        {
                            level = 1;
                        }
                        if (level > 7)
                        {
                            level = 7;
                        }
                        this.tern.TerGetBulletInfo(0, last, out isBullet, out dummy, out dummy, out dummy, out dummy);
                        this.SetFlagListType(ref paraAuxId, isBullet ? 2 : 1);
                        this.SetFlagListLevel(ref paraAuxId, level);
                        paraAuxId |= 0x2000;
                    }
                    // A one-line, one-character paragraph whose flags carry any bit of 0x100f0
                    // gets misc type 3, the type HtsInsertRule uses, so later paragraph commands
                    // skip it.
                    if (True(paraFlags & 0x100f0) && (first == last) && (len == 1))
                    {
                        this.SetFlagMisc(ref paraAuxId, 3);
                    }
                }
                // A paragraph that already has an aux id keeps it. The computed flags apply only
                // to paragraphs with none.
                if (oldAuxId == 0)
                {
                    this.tern.TerSetParaAuxId(first, last, paraAuxId);
                }
            }
            this.tern.Cursor = cur;
            // The document is marked unmodified before the round trip. e.InRtfToHtml is raised
            // only around the e.HtsReformat call.
            this.tern.TerSetModify(false);
            this.e.InRtfToHtml = true;
            bool reformatted = this.e.HtsReformat();
            this.e.InRtfToHtml = false;
            return reformatted;
        }

        /// <summary>
        /// Rebuilds the document by writing it with e.HtsWrite, clearing the window and reading the
        /// written file back with e.HtsRead while bit 1 of e.HtsOpFlags is set. During the round
        /// trip, e.DefBasePictFile is replaced by a base name derived from the file name.
        /// Afterwards e.DefBasePictFile, e.FileName and e.IgnoreActiveWnd are restored, and the
        /// document is marked modified again if it was before. A failing step returns false at
        /// once, before those restores.
        /// </summary>
        public bool HtsReformat()
        {
            CalvoTia.TE.tc.StrTerField fld;
            string file;
            string pictfile;
            string filename;
            bool ignoreActiveWnd;
            ignoreActiveWnd = this.e.IgnoreActiveWnd;
            this.e.IgnoreActiveWnd = true;
            // The editor fields are read before the round trip, so fld.modified holds the state
            // from before the reload.
            this.tern.GetTerFields(out fld);
            filename = this.e.FileName;
            pictfile = this.e.DefBasePictFile;
            // With no file name, TerDocName is asked for the document name.
            if (this.e.FileName.Length == 0)
            {
                this.tern.TerDocName(true, ref this.e.FileName);
            }
            // Builds the picture base name from the file name. The backward scan stops at the last
            // slash or colon and cuts the name at each dot it passes, which removes the extension;
            // index ends at the separator or at -1. At most four characters after the separator
            // are kept, then '_' is appended. Example: C:\docs\report.htm becomes C:\docs\report,
            // index is 7, the name is cut to C:\docs\repo and ends as C:\docs\repo_.
            if (this.e.FileName.Length > 0)
            {
                this.e.DefBasePictFile = this.e.FileName;
                int index;
                for (index = this.e.DefBasePictFile.Length - 1; index >= 0; index--)
                {
                    if (IsSlash(this.e.DefBasePictFile[index]) || (this.e.DefBasePictFile[index] == ':'))
                    {
                        break;
                    }
                    if (this.e.DefBasePictFile[index] == '.')
                    {
                        this.e.DefBasePictFile = this.e.DefBasePictFile.Substring(0, index);
                    }
                }
                if (this.e.DefBasePictFile.Length > index + 5)
                {
                    this.e.DefBasePictFile = this.e.DefBasePictFile.Substring(0, index + 5);
                }
                this.e.DefBasePictFile = this.e.DefBasePictFile + "_";
            }
            // The document is written to a file whose name HtsWrite returns, and that file is read
            // back into the cleared window.
            if (!this.e.HtsWrite(1, null, out file, false))
            {
                return false;
            }
            if (!this.e.HtsClearWindow())
            {
                return false;
            }
            // Bit 1 of e.HtsOpFlags is set only while HtsRead runs and is cleared right after.
            this.e.HtsOpFlags |= 1;
            if (!this.e.HtsRead(1, null, file, null))
            {
                return false;
            }
            hc.ResetUintFlag(ref this.e.HtsOpFlags, 1);
            this.e.DefBasePictFile = pictfile;
            // The modified flag is set again only when it was set before the round trip.
            if (fld.modified)
            {
                this.tern.TerSetModify(true);
            }
            this.e.FileName = filename;
            this.e.IgnoreActiveWnd = ignoreActiveWnd;
            return true;
        }

        /// <summary>
        /// Scrolls the line that holds a named anchor to the top of the view. It searches the
        /// hyperlink fields for the name in double quotes, then in single quotes, each time with
        /// '=' followed by the name as the second pattern, and the first hit wins. Returns false,
        /// leaving the view unchanged, when both searches fail.
        /// </summary>
        public bool HtsPositionName(string name)
        {
            int anchor = 0;
            int len = 0;
            int j;
            int k = 2;
            j = 0;
            while (j < k)
            {
                string str;
                string str2;
                string quote;
                if (j == 0)
                {
                    quote = new string('"', 1);
                }
                else
                {
                    quote = new string('\'', 1);
                }
                str = quote + name + quote;
                str2 = new string('=', 1) + name;
                len = 0;
                anchor = 0;
                // anchor and len are reset before each search and receive the position of the
                // match.
                if (this.tern.TerFindHlinkField(str, str2, ref anchor, ref len))
                {
                    break;
                }
                j++;
            }
            // j reaches k only when neither quote style matched.
            if (j == k)
            {
                return false;
            }
            this.tern.TerPosLineAtTop(anchor, true);
            return true;
        }

        /// <summary>
        /// Computes the spacing a paragraph line should get from its aux id and returns it through
        /// SpaceBefore and SpaceAfter; it only reads from the editor. Both values stay 0 unless the
        /// line has offset 0 and none of flag bits 0x180, and the paragraph is not a list and has
        /// misc type other than 4 and 2. Returns false only when the line info cannot be read.
        /// </summary>
        internal bool SetParaSpace(int line, int ParaAuxId, out int SpaceBefore, out int SpaceAfter)
        {
            int ParaFlags;
            int offset;
            int dummy;
            SpaceBefore = 0;
            SpaceAfter = 0;
            if (!this.tern.TerGetLineInfo(line, out dummy, out offset, out dummy, out dummy, out dummy, out dummy, out ParaFlags, out dummy))
            {
                return false;
            }
            if ((offset == 0) && False(ParaFlags & 0x180))
            {
                int ListType = this.GetFlagListType(ParaAuxId);
                int HdrLevel = this.GetFlagHdr(ParaAuxId);
                int MiscType = this.GetFlagMisc(ParaAuxId);
                if (((ListType == 0) && (MiscType != 4)) && (MiscType != 2))
                {
                    SpaceBefore = this.e.ParaSpaceBefore;
                    // Headings get half again as much space before and half as much after. With
                    // e.ParaSpaceBefore and e.ParaSpaceAfter both 100, the results are 150 and 50.
                    // Integer division turns 101 into 151 and 51.
                    if (HdrLevel > 0)
                    {
                        SpaceBefore += this.e.ParaSpaceBefore / 2;
                    }
                    SpaceAfter = this.e.ParaSpaceAfter;
                    if (HdrLevel > 0)
                    {
                        SpaceAfter -= this.e.ParaSpaceAfter / 2;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Re-fonts every character of one line when its paragraph changes from PreAuxId to
        /// NewAuxId. Each aux id is mapped to a HtsFont slot and that slot's style bits: the
        /// heading level, otherwise the quote, address or pre slot, otherwise 0. The old bits are
        /// removed from each character's style and the new bits added, while link characters take
        /// the link style and color. New font ids come from RetrieveFont, and the line is written
        /// back with TerSetLine. Always returns true.
        /// </summary>
        internal bool UpdateLineFont(int line, int PreAuxId, int NewAuxId)
        {
            int fontAux;
            int k;
            int lineLen;
            string text;
            int[] aid;
            int ListType;
            int hdr;
            int fontIndex;
            int prevFont;
            int aux1;
            int fontsize;
            Color textColor;
            Color newTextColor;
            Color textBkColor;
            Color newBkColor;
            int pictFlags;
            int aux = 0;
            int aux2 = 0;
            int charStyle;
            string face = "";
            bool useStdFont;
            Rectangle rectangle;
            int misc;
            int dummy;
            // List type 5 with aux bit 0x4000 adds style bit 2 to the old paragraph's style set.
            // The new aux id is treated the same way below.
            ListType = this.GetFlagListType(PreAuxId);
            if ((ListType == 5) && True(PreAuxId & 0x4000))
            {
                aux |= 2;
            }
            fontIndex = 0;
            hdr = this.GetFlagHdr(PreAuxId);
            if (hdr > 0)
            {
                fontIndex = hdr;
            }
            else
            {
                misc = this.GetFlagMisc(PreAuxId);
                if (misc == PARA_BLOCKQUOTE)
                {
                    fontIndex = FONT_QUOTE;
                }
                else if (misc == PARA_ADDRESS)
                {
                    fontIndex = FONT_ADDRESS;
                }
                else if (misc == PARA_PRE)
                {
                    fontIndex = FONT_PRE;
                }
            }
            // aux now holds every style bit the old paragraph kind imposed, so those bits can be
            // removed from each character.
            aux |= this.e.HtsFont[fontIndex].style;
            ListType = this.GetFlagListType(NewAuxId);
            if ((ListType == 5) && True(NewAuxId & 0x4000))
            {
                aux2 |= 2;
            }
            fontIndex = 0;
            hdr = this.GetFlagHdr(NewAuxId);
            if (hdr > 0)
            {
                fontIndex = hdr;
            }
            else
            {
                misc = this.GetFlagMisc(NewAuxId);
                if (misc == PARA_BLOCKQUOTE)
                {
                    fontIndex = FONT_QUOTE;
                }
                else if (misc == PARA_ADDRESS)
                {
                    fontIndex = FONT_ADDRESS;
                }
                else if (misc == PARA_PRE)
                {
                    fontIndex = FONT_PRE;
                }
                else if (NewAuxId == 0)
                {
                    fontIndex = 0;
                }
            }
            // Slots 1 through 7 and slot 12 count as standard fonts. For those, the character's
            // own aux1 size, point size and face are dropped so the slot alone defines the font.
            useStdFont = ((fontIndex >= 1) && (fontIndex <= 7)) || (fontIndex == 12);
            aux2 |= this.e.HtsFont[fontIndex].style;
            lineLen = this.tern.TerGetLine(line, out text, out aid);
            // prevFont of 0 together with the k == 0 test makes the first character load its font
            // data. Later characters reload only when the font id changes.
            prevFont = 0;
            pictFlags = 0;
            fontAux = 0;
            textColor = CalvoTia.TE.tc.CLR_BLACK;
            textBkColor = CalvoTia.TE.tc.CLR_WHITE;
            aux1 = fontsize = 0;
            for (k = 0; k < lineLen; k++)
            {
                if ((aid[k] != prevFont) || (k == 0))
                {
                    this.tern.TerGetPictInfo(aid[k], out pictFlags, out rectangle, out dummy, out fontAux);
                    this.tern.TerGetTextColor(aid[k], out textColor, out textBkColor);
                    this.tern.GetFontInfo(aid[k], out face, out fontsize, out dummy);
                    aux1 = this.tern.TerGetFontAux1Id(aid[k]);
                    prevFont = aid[k];
                }
                // Characters with picture flag bits 0xc0 keep their font id.
                if (True(pictFlags & 0xc0))
                {
                    continue;
                }
                charStyle = 0;
                // The slot's text color replaces the character's only when it is not black, and
                // the slot's background only when it is not white; black and white mean the slot
                // leaves that color alone.
                if (!IsSameColor(this.e.HtsFont[fontIndex].TextColor, CalvoTia.TE.tc.CLR_BLACK))
                {
                    newTextColor = this.e.HtsFont[fontIndex].TextColor;
                }
                else
                {
                    newTextColor = textColor;
                }
                if (!IsSameColor(this.e.HtsFont[fontIndex].TextBkColor, CalvoTia.TE.tc.CLR_WHITE))
                {
                    newBkColor = this.e.HtsFont[fontIndex].TextBkColor;
                }
                else
                {
                    newBkColor = textBkColor;
                }
                // fontAux 20..39 marks link text, which gets style 0x4000 plus e.LinkStyle and the
                // link color. Values below 20 and from 40 to 59 map to slot n, which is fontAux or
                // fontAux - 40; that slot's bits and the old paragraph's bits are cleared from the
                // picture flags used as the base style, then the new bits are added. Example:
                // fontAux 43 uses slot 3. Values of 60 and above leave charStyle at 0.
                if ((fontAux >= 20) && (fontAux < 40))
                {
                    charStyle = 0x4000 | this.e.LinkStyle;
                    newTextColor = this.e.LinkColor;
                }
                else if (fontAux < 60)
                {
                    int n;
                    if (fontAux < 20)
                    {
                        n = fontAux;
                    }
                    else
                    {
                        n = fontAux - 40;
                    }
                    int Flags3 = aux | this.e.HtsFont[n].style;
                    charStyle = pictFlags;
                    hc.ResetUintFlag(ref charStyle, Flags3);
                    charStyle |= aux2;
                    if (!useStdFont)
                    {
                        fontIndex = n;
                    }
                }
                if (useStdFont)
                {
                    aux1 = fontsize = 0;
                }
                // fontAux >= 20 is passed as the link indicator, so characters in the 40..59 range
                // count as well as link text.
                aid[k] = this.RetrieveFont(fontIndex, charStyle, newTextColor, newBkColor, fontAux >= 20, aux1, fontsize, useStdFont ? null : face, this.e.DocWinCharSet, 0);
            }
            // The whole line is written back, including the picture characters that were skipped.
            this.tern.TerSetLine(line, text, aid);
            return true;
        }

        /// <summary>
        /// Replaces the seven sizes in hc.FontSize only when the values strictly increase. Any pair
        /// that is equal or out of order returns false and leaves the table unchanged. Example: 8,
        /// 10, 12, 14, 18, 24, 36 is accepted; 8, 10, 10, ... is rejected.
        /// </summary>
        public static bool HtsSetFontSizeTbl(int size1, int size2, int size3, int size4, int size5, int size6, int size7)
        {
            if (size1 >= size2)
            {
                return false;
            }
            if (size2 >= size3)
            {
                return false;
            }
            if (size3 >= size4)
            {
                return false;
            }
            if (size4 >= size5)
            {
                return false;
            }
            if (size5 >= size6)
            {
                return false;
            }
            if (size6 >= size7)
            {
                return false;
            }
            hc.FontSize[0] = size1;
            hc.FontSize[1] = size2;
            hc.FontSize[2] = size3;
            hc.FontSize[3] = size4;
            hc.FontSize[4] = size5;
            hc.FontSize[5] = size6;
            hc.FontSize[6] = size7;
            return true;
        }

        /// <summary>
        /// Sets the HTML font size 1..7 of the selection, or of the insertion font when nothing is
        /// selected. Sizes are stored in the font's aux1 as 100 + size. A relative size is added to
        /// the character's stored size, or to e.BaseFontSize when none is stored, then clamped to
        /// 1..7. Only highlight types 0 and 2 are handled; any other returns false.
        /// </summary>
        public bool HtsSetFontSize(int size, bool relative, bool repaint)
        {
            int fontAux = 0;
            int col;
            int lineLen;
            int fontIndex;
            int fid;
            string text;
            int[] aid = null;
            int prevFont;
            Color textColor = CalvoTia.TE.tc.CLR_BLACK;
            Color textBkColor = CalvoTia.TE.tc.CLR_WHITE;
            int styleOn;
            int pictFlags = 0;
            CalvoTia.TE.tc.StrTerField fld;
            int firstLine;
            int lastLine;
            int line;
            int firstCol;
            int lastCol;
            int beginCol;
            int endCol;
            int newSize;
            int aux1 = 0;
            int auxId;
            int hdr;
            int misc;
            int fieldId = 0;
            string face = "";
            string fieldcode = "";
            bool fn;
            int dummy;
            Rectangle rect;
            // A size of 0 or one outside -7..7 opens the size dialog, prefilled from
            // HtsGetFontSize. Cancelling the dialog returns false.
            if ((size == 0) || (size < -7) || (size > 7))
            {
                size = this.HtsGetFontSize(out relative);
                this.e.DlgInt1 = size;
                this.e.DlgInt2 = relative ? 1 : 0;
                if (!this.CallDialogBox(new htsdlg_font_size(this.e)))
                {
                    return false;
                }
                size = this.e.DlgInt1;
                relative = True(this.e.DlgInt2);
            }
            // After this point, absolute sizes are clamped to 1..7 and encoded as 100 + size. A
            // relative size is clamped to -7..7, and 0 returns true without touching any text.
            if (size > 7)
            {
                size = 7;
            }
            if (relative)
            {
                if (size < -7)
                {
                    size = -7;
                }
                if (size == 0)
                {
                    return true;
                }
            }
            else
            {
                if (size < 1)
                {
                    size = 1;
                }
                size += 100;
            }
            // TerNormalizeBlock runs before the highlight is read. The range is then ordered so
            // firstLine and firstCol come before lastLine and lastCol, whichever way the selection
            // was made.
            this.tern.TerNormalizeBlock();
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            if ((fld.HilightType != 2) && (fld.HilightType != 0))
            {
                return false;
            }
            // fn: with no highlight, only the effective font at the cursor is changed. The column
            // loop makes one pass and then stops.
            fn = fld.HilightType == 0;
            if (fn)
            {
                firstLine = lastLine = fld.CurLine;
                firstCol = lastCol = fld.CurCol;
            }
            else if (fld.HilightEndRow >= fld.HilightBegRow)
            {
                firstLine = fld.HilightBegRow;
                firstCol = fld.HilightBegCol;
                lastLine = fld.HilightEndRow;
                lastCol = fld.HilightEndCol;
            }
            else
            {
                firstLine = fld.HilightEndRow;
                firstCol = fld.HilightEndCol;
                lastLine = fld.HilightBegRow;
                lastCol = fld.HilightBegCol;
            }
            for (line = firstLine; line <= lastLine; line++)
            {
                // Lines whose para info cannot be read are skipped.
                if (!this.tern.TerGetParaInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out auxId, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy))
                {
                    continue;
                }
                // fontIndex picks the paragraph's HtsFont slot with the same rule as
                // UpdateLineFont: heading level, otherwise quote, address or pre slot, otherwise
                // 0.
                fontIndex = 0;
                if ((hdr = this.GetFlagHdr(auxId)) > 0)
                {
                    fontIndex = hdr;
                }
                else if ((misc = this.GetFlagMisc(auxId)) > 0)
                {
                    if (misc == PARA_BLOCKQUOTE)
                    {
                        fontIndex = FONT_QUOTE;
                    }
                    else if (misc == PARA_ADDRESS)
                    {
                        fontIndex = FONT_ADDRESS;
                    }
                    else if (misc == PARA_PRE)
                    {
                        fontIndex = FONT_PRE;
                    }
                }
                lineLen = this.tern.TerGetLine(line, out text, out aid);
                // Only the first line starts at firstCol and only the last line ends at lastCol;
                // lines in between are covered in full.
                if (line == firstLine)
                {
                    beginCol = firstCol;
                }
                else
                {
                    beginCol = 0;
                }
                if (line == lastLine)
                {
                    endCol = lastCol;
                }
                else
                {
                    endCol = lineLen;
                }
                prevFont = 0;
                // In the cursor case, fn keeps the condition true, and the body ends with a break
                // once the effective font is set.
                for (col = beginCol; (col < endCol) || fn; col++)
                {
                    if ((aid[col] != prevFont) || (col == beginCol) || fn)
                    {
                        int font;
                        if (fn)
                        {
                            font = this.tern.TerGetEffectiveFont();
                        }
                        else
                        {
                            font = aid[col];
                        }
                        // Font data is refreshed when the font id changes, at the first column,
                        // and on every pass in the cursor case.
                        this.tern.TerGetPictInfo(font, out pictFlags, out rect, out dummy, out fontAux);
                        this.tern.TerGetTextColor(font, out textColor, out textBkColor);
                        this.tern.GetFontInfo(font, out face, out dummy, out dummy);
                        aux1 = this.tern.TerGetFontAux1Id(font);
                        fieldId = this.tern.TerGetFontFieldId(font);
                        this.tern.TerGetFontFieldCode(font, out fieldcode);
                        prevFont = font;
                    }
                    if (True(pictFlags & 0xc0))
                    {
                        continue;
                    }
                    // newSize starts from the stored aux1 size. Example: aux1 104 with relative +2
                    // gives 6, stored as 106; aux1 0 with e.BaseFontSize 3 and relative -1 gives
                    // 2, stored as 102. A result outside 1..7 is clamped before 100 is added.
                    newSize = aux1;
                    if (relative)
                    {
                        if (newSize > 100)
                        {
                            newSize -= 100;
                            newSize += size;
                        }
                        else
                        {
                            newSize = this.e.BaseFontSize + size;
                        }
                        if (newSize < 1)
                        {
                            newSize = 1;
                        }
                        if (newSize > 7)
                        {
                            newSize = 7;
                        }
                        newSize += 100;
                    }
                    else
                    {
                        newSize = size;
                    }
                    styleOn = 0;
                    // Style follows UpdateLineFont's rule. Link text gets 0x4000 plus e.LinkStyle,
                    // slots below 60 have their own style bits cleared from the base flags, and
                    // fontAux 60 or more gives style 0.
                    if ((fontAux >= 20) && (fontAux < 40))
                    {
                        styleOn = 0x4000 | this.e.LinkStyle;
                    }
                    else if (fontAux < 60)
                    {
                        int index;
                        if (fontAux < 20)
                        {
                            index = fontAux;
                        }
                        else
                        {
                            index = fontAux - 40;
                        }
                        int Flags3 = this.e.HtsFont[index].style;
                        styleOn = pictFlags;
                        hc.ResetUintFlag(ref styleOn, Flags3);
                    }
                    // The new font keeps the character's colors and face and changes only the
                    // size. Fonts that belong to a field are mapped back into that field with
                    // TerGetFieldFont.
                    fid = this.RetrieveFont(fontIndex, styleOn, textColor, textBkColor, fontAux >= 20, newSize, 0, face, this.e.DocWinCharSet, 0);
                    if (fieldId > 0)
                    {
                        fid = this.tern.TerGetFieldFont(fid, fieldId, fieldcode);
                    }
                    if (fn)
                    {
                        this.tern.TerSetEffectiveFont(fid);
                        break;
                    }
                    aid[col] = fid;
                }
                this.tern.TerSetLine(line, text, aid);
            }
            // The repaint is skipped in the cursor case because no text changed.
            if (repaint && !fn)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Decodes the size stored in the effective font's aux1. Values over 100 are absolute: 105
        /// returns 5 with relative false. A value of 0 means nothing is stored and returns 3. Other
        /// values up to 100 are reported as relative and clamped below at -7. Every result is
        /// clamped to at most 7.
        /// </summary>
        public int HtsGetFontSize(out bool relative)
        {
            int fontNum;
            int i;
            fontNum = this.tern.TerGetEffectiveFont();
            i = this.tern.TerGetFontAux1Id(fontNum);
            relative = false;
            if (i <= 100)
            {
                if (i == 0)
                {
                    i = 3;
                }
                else
                {
                    relative = true;
                    if (i < -7)
                    {
                        i = -7;
                    }
                }
            }
            else
            {
                i -= 100;
            }
            if (i > 7)
            {
                i = 7;
            }
            return i;
        }

        /// <summary>
        /// Applies a new default text color only when it differs from e.CurTextColor, and records
        /// that a text color was set.
        /// </summary>
        public bool HtsSetNewTextColor(Color color)
        {
            if (!IsSameColor(color, this.e.CurTextColor))
            {
                this.tern.TerSetDefTextColor(color, true);
                this.e.CurTextColor = color;
                this.e.TextColorSet = true;
            }
            return true;
        }

        /// <summary>
        /// Sets the page background to color, or back to e.TextDefBkColor when set is false. The
        /// editor is updated and invalidated only when the color actually changes. e.BkColorSet is
        /// recomputed on every call as whether the current color differs from the default.
        /// </summary>
        public bool HtsSetNewBkColor(Color color, bool set)
        {
            if (set)
            {
                this.e.NewWinBkColor = color;
            }
            else
            {
                this.e.NewWinBkColor = this.e.TextDefBkColor;
            }
            if (!IsSameColor(this.e.NewWinBkColor, this.e.CurWinBkColor))
            {
                this.e.CurWinBkColor = this.e.NewWinBkColor;
                this.tern.TerSetPageBkColor(this.e.CurWinBkColor);
                this.tern.Invalidate();
            }
            this.e.BkColorSet = this.e.CurWinBkColor != this.e.TextDefBkColor;
            return true;
        }

        /// <summary>
        /// Only stores the base name. SetPictFileName uses it when no base is passed.
        /// </summary>
        public bool HtsSetPictFileBase(string name)
        {
            this.e.DefBasePictFile = name;
            return true;
        }

        /// <summary>
        /// A non-empty file is inserted as a picture and set as the background picture id with mode
        /// 2; if the insert returns 0, nothing changes. A null or empty file clears the background
        /// picture and e.BkndPictFile.
        /// </summary>
        public bool HtsSetBkPict(string PictFile)
        {
            if ((PictFile != null) && (PictFile.Length > 0))
            {
                int pict = this.InsertHtmlPict(PictFile, 0);
                if (pict > 0)
                {
                    this.tern.TerSetBkPictId(pict, 2, true);
                    this.e.BkndPictFile = PictFile;
                }
            }
            else
            {
                this.tern.TerSetBkPictId(0, 2, true);
                this.e.BkndPictFile = "";
            }
            return true;
        }

        /// <summary>
        /// Inserts a picture at the cursor and returns its id. Returns 0 when the position is
        /// refused, the dialog is cancelled or a given file fails. With no file, the picture dialog
        /// supplies the path, map flag and alignment, and it is shown again after a failed insert.
        /// With IsInput, a form field is also created and its index is recorded in the picture
        /// info, which JumpLink later reads to route clicks to that field.
        /// </summary>
        public int HtsInsertPicture(string file, int align, bool IsMap, bool IsInput, bool repaint)
        {
            int lineFlags;
            int pictFlags;
            string path;
            int fontnbr;
            int pict = 0;
            int fontStyle;
            string str;
            int flags;
            int dummy;
            int pictAlign;
            hc.ClsField fld;
            hc.ClsHtml h = null;
            hc.ClsHtmlGroup g = null;
            CalvoTia.TE.tc.StrTerField f;
            // An input picture needs a form paragraph. CanInsertField shows its own message when
            // it refuses.
            if (IsInput && !this.CanInsertField(true))
            {
                return 0;
            }
            if (!this.tern.GetTerFields(out f))
            {
                return 0;
            }
            int line = f.CurLine;
            if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
            {
                return 0;
            }
            // Lines with flag 0x100, the lines HtsEditRule works on, do not take pictures.
            if (True(lineFlags & 0x100))
            {
                return 0;
            }
            fontnbr = f.font[f.CurCol];
            this.tern.GetFontInfo(fontnbr, out str, out dummy, out fontStyle);
            // A cursor font with style bit 0x40 refuses the insert with a beep.
            if (True(fontStyle & 0x40))
            {
                MessageBeep(0);
                return 0;
            }
            this.e.DlgString1 = "";
            // An empty file name is turned into null so the dialog is used.
            if (True(file) && (file.Length == 0))
            {
                file = null;
            }
            while (true)
            {
                if (file == null)
                {
                    this.e.DlgInt3 = IsInput ? 1 : 0;
                    if (!this.CallDialogBox(new htsdlg_picture(this.e)))
                    {
                        return 0;
                    }
                    path = this.e.DlgString1;
                    IsMap = True(this.e.DlgInt1);
                    align = this.e.DlgInt2;
                }
                else
                {
                    // For a given file, alignments other than 1..4 become 0.
                    path = file;
                    switch (align)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            break;

                        default:
                            align = 0;
                            break;
                    }
                }
                // InsertHtmlPict receives only alignments 1 and 2. Alignments 3 and 4 are applied
                // afterwards as a picture frame, with frame index 1 for 3 and 2 for 4.
                pictAlign = align;
                switch (pictAlign)
                {
                    case 2:
                    case 1:
                        break;

                    default:
                        pictAlign = 0;
                        break;
                }
                if (0 != (pict = this.InsertHtmlPict(path, pictAlign)))
                {
                    break;
                }
                if (file != null)
                {
                    // A caller-supplied file that fails ends with an error message instead of a
                    // retry.
                    this.PrintError("Invalid Picture File", 12);
                    return 0;
                }
            }
            // The chosen path is stored as the picture's link name.
            this.tern.TerPictLinkName(pict, false, ref path);
            // Picture flag 0x80 is set on every inserted picture. 0x4000 is added for input
            // pictures, when the cursor font has style 0x4000, or when the character before the
            // cursor has style 0x40.
            pictFlags = 0x80;
            if (True(fontStyle & 0x4000) || IsInput)
            {
                pictFlags |= 0x4000;
            }
            else if (f.CurCol > 0)
            {
                int prevFont = f.font[f.CurCol - 1];
                int prevStyle;
                this.tern.GetFontInfo(prevFont, out str, out dummy, out prevStyle);
                if (True(prevStyle & 0x40))
                {
                    pictFlags |= 0x4000;
                }
            }
            if (IsInput)
            {
                if (!this.PreInsertField(out h, out g, out fld))
                {
                    return 0;
                }
                fld.type = 8;
            }
            // flags record the picture's role: 1 for a map, or 2 plus the index of the field
            // PreInsertField just appended for an input. Example: after the third field is added,
            // TotalFields is 3, which gives 4, and JumpLink subtracts 2 to get field 2 back. Input
            // wins when both are set.
            flags = 0;
            if (IsMap)
            {
                flags = 1;
            }
            if (IsInput)
            {
                flags = 2 + (this.e.TotalFields - 1);
            }
            this.tern.TerSetPictInfo(pict, pictFlags, align, flags);
            if ((align == 3) || (align == 4))
            {
                int bkIndex = (align == 3) ? 1 : 2;
                this.tern.TerSetPictFrame(pict, bkIndex, false);
            }
            this.tern.TerInsertObjectId(pict, repaint);
            return pict;
        }

        /// <summary>
        /// Gives a picture a file name and saves it there. A picture that already has a link name
        /// is left untouched and true is returned. Otherwise the name is the base plus e.PictCount
        /// after incrementing it, plus an extension chosen by flags: EMF, BMP or JPG when one of
        /// those is requested, otherwise JPG through TerSavePict2 with a PNG fallback when that
        /// call fails. The final name is stored as the link name.
        /// </summary>
        internal bool SetPictFileName(int pict, string BasePictFile)
        {
            string name = "";
            if (!this.tern.TerPictLinkName(pict, true, ref name))
            {
                return false;
            }
            if (name.Length > 0)
            {
                return true;
            }
            this.e.PictCount++;
            // With no base passed, e.DefBasePictFile is used as it is, because HtsReformat builds
            // it ending in '_'. A passed base has its extension cut the same way, without the
            // four-character limit, and '_' appended. Example: C:\out\page.htm with count 3 gives
            // C:\out\page_3.JPG.
            if ((BasePictFile == null) || (BasePictFile.Length == 0))
            {
                name = this.e.DefBasePictFile;
            }
            else
            {
                name = BasePictFile;
                for (int index = name.Length - 1; index >= 0; index--)
                {
                    if (IsSlash(name[index]) || (name[index] == ':'))
                    {
                        break;
                    }
                    if (name[index] == '.')
                    {
                        name = name.Substring(0, index);
                    }
                }
                name = name + "_";
            }
            name = name + this.e.PictCount.ToString();
            if (True(this.e.HtsFlags & HFLAG_SAVE_PICT_AS_WMF))
            {
                name = name + ".EMF";
                this.tern.TerSavePict(pict, name, ImageFormat.Emf);
            }
            else if (True(this.e.HtsFlags2 & HFLAG2_SAVE_PICT_AS_BMP))
            {
                name = name + ".BMP";
                this.tern.TerSavePict(pict, name, ImageFormat.Bmp);
            }
            else if (True(this.e.HtsFlags2 & HFLAG2_SAVE_PICT_AS_JPG))
            {
                name = name + ".JPG";
                this.tern.TerSavePict(pict, name, ImageFormat.Jpeg);
            }
            else
            {
                string saveName;
                saveName = name;
                name = saveName + ".JPG";
                if (!this.tern.TerSavePict2(pict, name, ImageFormat.Jpeg, true))
                {
                    name = saveName + ".PNG";
                    this.tern.TerSavePict(pict, name, ImageFormat.Png);
                }
            }
            this.tern.TerPictLinkName(pict, false, ref name);
            return true;
        }

        /// <summary>
        /// Inserts an empty rule paragraph ahead of the cursor line's text; the line must have flag
        /// bit 4. Heading and list data are cleared from the aux id and misc type 3 is set.
        /// SetRuleParam with width 100, thickness 0 and alignment 0x400 fills in the thin-rule
        /// layout. A new para id is created, and a CRLF inserted at column 0 with that id forms the
        /// rule paragraph.
        /// </summary>
        public bool HtsInsertRule(bool repaint)
        {
            int auxId;
            int pflags;
            int paraFlags;
            int lineFlags;
            int newId;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int shading;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int dummy;
            CalvoTia.TE.tc.StrTerField fld;
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            int line = fld.CurLine;
            if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
            {
                return false;
            }
            if (False(lineFlags & 4))
            {
                return false;
            }
            if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out auxId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
            {
                return false;
            }
            // Misc type 3 is the value the other paragraph commands test in order to skip rules.
            this.SetFlagHdr(ref auxId, 0);
            this.SetFlagListType(ref auxId, 0);
            this.SetFlagListLevel(ref auxId, 0);
            this.SetFlagMisc(ref auxId, 3);
            pflags = hc.ResetUintFlag(ref pflags, 0x10);
            this.SetRuleParam(100, 0, 0x400, ref leftIndent, ref rightIndent, ref firstIndent, ref spaceBefore, ref spaceAfter, ref spaceBetween, ref shading, ref paraFlags);
            // SetParaSpace overwrites the spacing SetRuleParam wrote. Its values are 0 unless the
            // line qualifies for normal paragraph spacing.
            this.SetParaSpace(line, auxId, out spaceBefore, out spaceAfter);
            newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, auxId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
            this.tern.SetTerCursorPos(line, 0, false);
            this.tern.TerInsertText("\r\n", 0, newId, repaint);
            return true;
        }

        /// <summary>
        /// Changes the rule paragraph at the cursor, which must be on a line with flag 0x100. A
        /// width or thickness of 0 or less makes the method read the current values back from the
        /// paragraph and open the rule dialog with them. The values are then clamped to thickness
        /// 0..50 points and width 1..100 percent, and SetRuleParam rebuilds indents, spacing and
        /// shading for a new para id applied with TerSetParaId.
        /// </summary>
        public bool HtsEditRule(int width, int thickness, int align, bool repaint)
        {
            int auxId;
            int pflags;
            int paraFlags;
            int lineFlags;
            int newId;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int shading;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int dummy;
            CalvoTia.TE.tc.StrTerField fld;
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            int line = fld.CurLine;
            if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
            {
                return false;
            }
            if (False(lineFlags & 0x100))
            {
                return false;
            }
            if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out auxId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
            {
                return false;
            }
            // Reverses SetRuleParam. Flag 0x10 marks the thin form, reported as thickness 0.
            // Otherwise the negative line spacing holds the thickness in twips, which is converted
            // to points with a minimum of 1.
            if ((width <= 0) || (thickness <= 0))
            {
                if (True(paraFlags & 0x10))
                {
                    thickness = 0;
                }
                else
                {
                    thickness = (int)this.TwipsToPoints(-spaceBetween);
                    if (thickness < 1)
                    {
                        thickness = 1;
                    }
                }
                // The width percentage is recovered from the indents. Example: with a window 800
                // pixels wide and indents worth 200 pixels, width is 600 and MulDiv gives 75,
                // clamped to 0..100. Without indents the width is 100.
                if ((leftIndent > 0) || (rightIndent > 0))
                {
                    int winWidth = fld.TerWinRect.Width;
                    width = winWidth - this.TwipsToScrX(leftIndent + rightIndent);
                    width = MulDiv(width, 100, winWidth);
                    if (width < 0)
                    {
                        width = 0;
                    }
                    if (width > 100)
                    {
                        width = 100;
                    }
                }
                else
                {
                    width = 100;
                }
                // The alignment reverses SetRuleParam: both indents set means 1 (centered), only
                // the left indent means 2, anything else means 0x400.
                align = 0x400;
                if (leftIndent > 0)
                {
                    if (rightIndent > 0)
                    {
                        align = 1;
                    }
                    else if (rightIndent == 0)
                    {
                        align = 2;
                    }
                }
                this.e.DlgInt1 = width;
                this.e.DlgInt2 = thickness;
                this.e.DlgInt3 = align;
                if (!this.CallDialogBox(new htsdlg_rule(this.e)))
                {
                    return false;
                }
                width = this.e.DlgInt1;
                thickness = this.e.DlgInt2;
                align = this.e.DlgInt3;
            }
            if (thickness < 0)
            {
                thickness = 0;
            }
            else if (thickness > 50)
            {
                thickness = 50;
            }
            if (width < 1)
            {
                width = 1;
            }
            else if (width > 100)
            {
                width = 100;
            }
            // An alignment with neither bit 1 nor bit 2 becomes 0x400.
            if (False(align & 3))
            {
                align = 0x400;
            }
            // The thickness is passed negated so that SetRuleParam reads it as points.
            this.SetRuleParam(width, -thickness, align, ref leftIndent, ref rightIndent, ref firstIndent, ref spaceBefore, ref spaceAfter, ref spaceBetween, ref shading, ref paraFlags);
            this.SetParaSpace(line, auxId, out spaceBefore, out spaceAfter);
            newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, auxId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
            this.tern.TerSetParaId(-1, -1, newId);
            if (repaint)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Fills in the values for a rule paragraph. A negative thickness is taken as points and
        /// converted to twips. Up to 25 twips gives the thin form: no shading, flags 0x210, line
        /// spacing -20 and 150 after. Thicker rules get shading 0x1f40, flags 0x20 and line spacing
        /// equal to minus the thickness, so 2 points become 40 twips and spacing -40. Always
        /// returns true.
        /// </summary>
        internal bool SetRuleParam(int width, int thickness, int align, ref int LeftIndent, ref int RightIndent, ref int FirstIndent, ref int SpaceBefore, ref int SpaceAfter, ref int SpaceBetween, ref int shading, ref int ParaFlags)
        {
            if (thickness < 0)
            {
                thickness = this.PointsToTwips(-thickness);
            }
            if (thickness <= 0x19)
            {
                shading = 0;
                ParaFlags = 0x210;
                SpaceBefore = 0;
                SpaceBetween = -20;
                SpaceAfter = 150;
            }
            else
            {
                shading = 0x1f40;
                ParaFlags = 0x20;
                SpaceBefore = 0;
                SpaceBetween = -thickness;
                SpaceAfter = 0;
            }
            CalvoTia.TE.tc.StrTerField fld;
            this.tern.GetTerFields(out fld);
            int num = 0;
            // Width 0..100 is a percentage of the editor window, and the leftover width is split
            // between both indents. Example: a window of 800 pixels and width 50 give num 400, so
            // each side gets 200 pixels converted to twips; width 100 gives no indent.
            if (width >= 0)
            {
                if (width > 100)
                {
                    width = 100;
                }
                num = MulDiv(fld.TerWinRect.Width, 100 - width, 100);
                LeftIndent = RightIndent = this.ScrToTwipsX(num / 2);
                FirstIndent = 0;
            }
            else
            {
                // A negative width is an absolute width in twips, capped at the window width, and
                // the remainder is shared equally between the indents.
                width = -width;
                num = this.ScrToTwipsX(fld.TerWinRect.Width);
                if (width > num)
                {
                    width = num;
                }
                LeftIndent = RightIndent = (num - width) / 2;
                FirstIndent = 0;
            }
            // 0x400 moves the whole indent to the right, so the rule starts at the left margin; 2
            // moves it all to the left; other values keep the rule centered.
            if (align == 0x400)
            {
                RightIndent = RightIndent + LeftIndent;
                LeftIndent = 0;
            }
            else if (align == 2)
            {
                LeftIndent = LeftIndent + RightIndent;
                RightIndent = 0;
            }
            return true;
        }

        /// <summary>
        /// Inserts a hyperlink at the cursor, showing either text or a picture. When neither
        /// LinkText nor LinkPict is given, the link dialog supplies text, picture, href and name,
        /// and it reopens if its picture cannot be inserted. The field code joins href="..." and
        /// name="..." with a space, each included only when non-empty. Returns false on a refused
        /// position, a cancelled dialog, a bad picture given by the caller, or a negative result
        /// from TerInsertHyperlink.
        /// </summary>
        public bool HtsInsertLink(string LinkText, string LinkPict, string LinkHref, string LinkName, bool IsMap, bool repaint)
        {
            int lineFlags;
            CalvoTia.TE.tc.StrTerField fld;
            int line;
            int pictFlags;
            int font;
            int fontAux;
            int pict = 0;
            string text = null;
            string pictFile = null;
            string href = null;
            string name = null;
            bool isText = true;
            bool useDialog = false;
            bool sp = false;
            string code;
            Color textColor;
            Color textBkColor;
            int dummy;
            Rectangle rect;
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            line = fld.CurLine;
            if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
            {
                return false;
            }
            // The insert is refused on 0x100 lines, when the effective font has picture flags
            // 0x4040, or when that font belongs to field id 14, with a beep in the last two cases.
            if (True(lineFlags & 0x100))
            {
                return false;
            }
            font = this.tern.TerGetEffectiveFont();
            this.tern.TerGetPictInfo(font, out pictFlags, out rect, out dummy, out fontAux);
            if (True(pictFlags & 0x4040) || (14 == this.tern.TerGetFontFieldId(font)))
            {
                MessageBeep(0);
                return false;
            }
            this.tern.TerGetTextColor(font, out textColor, out textBkColor);
            // Empty strings are treated like null, so empty text and picture together open the
            // dialog.
            if (True(LinkText) && (LinkText.Length == 0))
            {
                LinkText = null;
            }
            if (True(LinkPict) && (LinkPict.Length == 0))
            {
                LinkPict = null;
            }
            if (False(LinkText) && False(LinkPict))
            {
                useDialog = true;
            }
            // The dialog strings are cleared so the link dialog opens blank.
            this.e.DlgString4 = this.e.DlgString3 = this.e.DlgString2 = this.e.DlgString1 = "";
            while (true)
            {
                if (useDialog)
                {
                    if (!this.CallDialogBox(new htsdlg_link(this.e)))
                    {
                        return false;
                    }
                    IsMap = True(this.e.DlgInt1);
                    text = this.e.DlgString1;
                    pictFile = this.e.DlgString2;
                    href = this.e.DlgString3;
                    name = this.e.DlgString4;
                }
                else
                {
                    if (True(LinkText))
                    {
                        text = LinkText;
                    }
                    if (True(LinkPict))
                    {
                        pictFile = LinkPict;
                    }
                    if (True(LinkHref))
                    {
                        href = LinkHref;
                    }
                    if (True(LinkName))
                    {
                        name = LinkName;
                    }
                }
                // Text takes precedence: a picture is inserted only when the text is empty, and
                // its file becomes the picture's link name.
                isText = (text != null) && (text.Length > 0);
                if (!isText)
                {
                    if (0 == (pict = this.InsertHtmlPict(pictFile, 0)))
                    {
                        if (useDialog)
                        {
                            continue;
                        }
                        this.PrintError("Invalid Picture File", 12);
                        return false;
                    }
                    this.tern.TerPictLinkName(pict, false, ref pictFile);
                }
                break;
            }
            code = "";
            if ((href != null) && (href.Length > 0))
            {
                code = code + "href=";
                code = code + '"';
                code = code + href;
                code = code + '"';
                sp = true;
            }
            if ((name != null) && (name.Length > 0))
            {
                if (sp)
                {
                    code = code + ' ';
                }
                code = code + "name=";
                code = code + '"';
                code = code + name;
                code = code + '"';
            }
            font = this.tern.TerInsertHyperlink(text, code, pict, repaint);
            if (font < 0)
            {
                return false;
            }
            return true;
        }

        public bool HtsUpdateLink(string LinkHref, string LinkName, bool repaint) => 
            this.HtsUpdateLinkEx(LinkHref, LinkName, null, repaint);

        /// <summary>
        /// Edits the link under the cursor and needs TerGetHypertextEx to succeed. When all three
        /// arguments are null or empty, the link data dialog is prefilled: from the image map
        /// rectangle when the cursor font has a map id, otherwise from HtsGetLinkDataEx. For a map
        /// picture only the rectangle info is updated. Otherwise the non-empty href, name and
        /// target attributes are joined with spaces in e.TempString and passed to
        /// TerUpdateHyperlinkCode, whose result is returned.
        /// </summary>
        public bool HtsUpdateLinkEx(string LinkHref, string LinkName, string LinkTarget, bool repaint)
        {
            int pictFlags;
            int fontAux;
            int mapId;
            int font;
            CalvoTia.TE.tc.StrTerField fld;
            string link = null;
            string name = null;
            string target = null;
            string str;
            bool useDialog = false;
            bool result = false;
            bool writeComma = false;
            int dummy;
            Color textColor;
            Color textBkColor;
            Rectangle rect;
            if (!this.tern.TerGetHypertextEx(out str, out str, false))
            {
                return false;
            }
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            font = fld.font[fld.CurCol];
            this.tern.TerGetPictInfo(font, out pictFlags, out rect, out dummy, out fontAux);
            mapId = this.tern.TerGetPictMapId(font);
            this.tern.TerGetTextColor(font, out textColor, out textBkColor);
            // Empty arguments are turned into null so that the all-null test selects the dialog.
            if (True(LinkHref) && (LinkHref.Length == 0))
            {
                LinkHref = null;
            }
            if (True(LinkName) && (LinkName.Length == 0))
            {
                LinkName = null;
            }
            if (True(LinkTarget) && (LinkTarget.Length == 0))
            {
                LinkTarget = null;
            }
            if (False(LinkHref) && False(LinkName) && False(LinkTarget))
            {
                useDialog = true;
            }
            // The three strings start empty so that the Length checks below work for arguments
            // that were not given.
            target = name = link = "";
            this.e.DlgString3 = this.e.DlgString4 = "";
            if (useDialog)
            {
                if (mapId > 0)
                {
                    this.tern.TerGetImageMapRectInfo(mapId, -1, out this.e.DlgString4, out this.e.DlgString3, out this.e.DlgString5, out dummy, out dummy, out dummy, out dummy);
                }
                else
                {
                    this.HtsGetLinkDataEx(out this.e.DlgString3, out this.e.DlgString4, out this.e.DlgString5);
                }
                if (!this.CallDialogBox(new htsdlg_link_data(this.e)))
                {
                    return result;
                }
                link = this.e.DlgString3;
                name = this.e.DlgString4;
                target = this.e.DlgString5;
            }
            else
            {
                if (True(LinkHref))
                {
                    link = LinkHref;
                }
                if (True(LinkName))
                {
                    name = LinkName;
                }
                if (True(LinkTarget))
                {
                    target = LinkTarget;
                }
            }
            if (mapId > 0)
            {
                this.tern.TerSetMapRectInfo(mapId, -1, name, link, target);
                return result;
            }
            this.e.TempString = "";
            if (link.Length > 0)
            {
                this.e.TempString = this.e.TempString + "href=";
                this.e.TempString = this.e.TempString + '"';
                this.e.TempString = this.e.TempString + link;
                this.e.TempString = this.e.TempString + '"';
                writeComma = true;
            }
            if (name.Length > 0)
            {
                if (writeComma)
                {
                    this.e.TempString = this.e.TempString + ' ';
                }
                this.e.TempString = this.e.TempString + "name=";
                this.e.TempString = this.e.TempString + '"';
                this.e.TempString = this.e.TempString + name;
                this.e.TempString = this.e.TempString + '"';
                writeComma = true;
            }
            if (target.Length > 0)
            {
                if (writeComma)
                {
                    this.e.TempString = this.e.TempString + ' ';
                }
                this.e.TempString = this.e.TempString + "target=";
                this.e.TempString = this.e.TempString + '"';
                this.e.TempString = this.e.TempString + target;
                this.e.TempString = this.e.TempString + '"';
            }
            result = this.tern.TerUpdateHyperlinkCode(this.e.TempString);
            return result;
        }

        /// <summary>
        /// Wrapper that discards the target attribute.
        /// </summary>
        public bool HtsGetLinkData(out string LinkHref, out string LinkName)
        {
            string LinkTarget;
            return this.HtsGetLinkDataEx(out LinkHref, out LinkName, out LinkTarget);
        }

        /// <summary>
        /// Returns the HREF, NAME and TARGET attributes of the hyperlink at the cursor. Each output
        /// starts as an empty string, and false is returned when TerGetHypertextEx finds no
        /// hyperlink.
        /// </summary>
        public bool HtsGetLinkDataEx(out string LinkHref, out string LinkName, out string LinkTarget)
        {
            string str;
            string text;
            string str3;
            LinkTarget = str3 = "";
            LinkName = str3 = str3;
            LinkHref = str3;
            if (!this.tern.TerGetHypertextEx(out text, out str, false))
            {
                return false;
            }
            this.ExtractHtmlAttrib(str, "HREF", out LinkHref);
            this.ExtractHtmlAttrib(str, "NAME", out LinkName);
            this.ExtractHtmlAttrib(str, "TARGET", out LinkTarget);
            return true;
        }

        /// <summary>
        /// Handles a hyperlink click. The raw field code is kept in e.TempString and link.code is
        /// replaced by its HREF value; a missing or empty HREF ends the handling. The target comes
        /// from the code, or from e.DefTarget when it is empty. Unless HFLAG_NO_XLATE_LINK is set,
        /// XlateHexChars runs on both values before JumpLink.
        /// </summary>
        internal void EvHypertext(object Sender, ref CalvoTia.TE.tc.StrHyperlink link)
        {
            string str;
            this.e.TempString = link.code;
            if (!this.ExtractHtmlAttrib(this.e.TempString, "HREF", out link.code) || (link.code.Length == 0))
            {
                return;
            }
            if (!this.ExtractHtmlAttrib(this.e.TempString, "target", out str))
            {
                str = "";
            }
            if (str.Length == 0)
            {
                str = this.e.DefTarget;
            }
            if (False(this.e.HtsFlags & HFLAG_NO_XLATE_LINK))
            {
                this.XlateHexChars(ref link.code);
                this.XlateHexChars(ref str);
            }
            this.JumpLink(link.code, str);
        }

        /// <summary>
        /// Follows a link. A '#' at index 0, or a part before '#' that names the current file,
        /// makes it a jump within the document. Clicks on map or input pictures add coordinates to
        /// the link or submit a form. Other links are built on e.LinkBase and fired through
        /// e.TopHtn; in read-only child frames they may be handed to the top Htn instead. Returns
        /// the positioning or submit result on those paths and true otherwise.
        /// </summary>
        internal bool JumpLink(string code, string target)
        {
            CalvoTia.TE.tc.StrTerField fld;
            int line;
            int col;
            int i;
            int anchor;
            int pictAux;
            int pictFlags;
            int x;
            int y;
            int dummy;
            Rectangle pictRect;
            bool readOnly;
            bool sameFile;
            int fontnbr;
            int[] aid;
            string lineText;
            string str;
            str = "";
            // Read-only mode decides below between following a link and only reporting it.
            readOnly = this.tern.TerGetReadOnly();
            anchor = -1;
            // anchor ends as the index of the first '#', or -1 when there is none.
            for (i = 0; i < code.Length; i++)
            {
                if (code[i] == '#')
                {
                    break;
                }
            }
            if (i < code.Length)
            {
                anchor = i;
            }
            sameFile = false;
            if (anchor == 0)
            {
                sameFile = true;
            }
            else if (anchor > 0)
            {
                if (IsSameFile(this.e.FileName, code.Substring(0, anchor)))
                {
                    sameFile = true;
                }
            }
            // Within the document, read-only mode fires an internal-link event and HtsPositionName
            // scrolls to the name after '#'; edit mode only fires a link-info event.
            if (sameFile)
            {
                if (readOnly)
                {
                    this.e.FireInternalLink(code);
                    return this.HtsPositionName(code.Substring(anchor + 1));
                }
                this.e.FireLinkInfo(code);
                return true;
            }
            // The comparison ignores case, and an empty file name never matches here.
            if ((string.Compare(this.e.FileName, code, true) == 0) && (this.e.FileName.Length > 0))
            {
                return true;
            }
            this.tern.GetTerFields(out fld);
            line = fld.CurLine;
            col = fld.CurCol;
            this.tern.TerGetLine(line, out lineText, out aid);
            fontnbr = aid[col];
            this.tern.TerGetPictInfo(fontnbr, out pictFlags, out pictRect, out dummy, out pictAux);
            // For pictures (flag 0x80), the mouse point is made relative to the picture: MouseX
            // 150, picture X 40 and window X 10 give x = 100. A map picture (aux 1) adds ?x,y to
            // the link. An input picture (aux 2 or more) stores the point in field aux - 2, makes
            // that field e.SentField and submits its form instead of following the link.
            if (True(pictFlags & 0x80))
            {
                x = fld.MouseX - pictRect.X - fld.TerWinRect.X;
                y = fld.MouseY - pictRect.Y - fld.TerWinRect.Y;
                if (pictAux == 1)
                {
                    str = "?" + x.ToString() + "," + y.ToString();
                }
                else if (pictAux >= 2)
                {
                    int field = pictAux - 2;
                    this.e.InField[field].x = x;
                    this.e.InField[field].y = y;
                    this.e.SentField = field;
                    return this.SendFormData(this.e.InField[field].FormId);
                }
            }
            // hc.LinkPath is built from the link base, the code and any map query.
            hc.LinkPath = this.e.LinkBase;
            hc.LinkPath = hc.LinkPath + code;
            hc.LinkPath = hc.LinkPath + str;
            if (readOnly)
            {
                this.e.HtsSetTarget(target);
            }
            // In a read-only child frame whose name differs from the target, an anchored link
            // whose file part names the top document's file is passed to the top's JumpLink with
            // its default target, after the top's target is cleared.
            if (readOnly && (anchor > 0) && (this.e.TopHtn != this.e) && (string.Compare(this.e.FrameName, target, true) != 0))
            {
                Htn topHtn = this.e.TopHtn;
                string linkPath = hc.LinkPath;
                topHtn.HtsSetTarget("");
                if (IsSameFile(topHtn.FileName, linkPath.Substring(0, anchor)))
                {
                    return topHtn.edit.JumpLink(linkPath, topHtn.DefTarget);
                }
            }
            // Read-only views fire a link event; editable ones only report link info.
            if (readOnly)
            {
                this.e.TopHtn.FireLink(hc.LinkPath);
            }
            else
            {
                this.e.TopHtn.FireLinkInfo(hc.LinkPath);
            }
            return true;
        }

        /// <summary>
        /// Turns the selected paragraphs back into plain paragraphs. For each selected line whose
        /// misc type is not 3, it clears the heading, list type, list level, misc type and aux bits
        /// 0x6000, and clears pflag 0x10. It also sets the left and first indents to 0, replaces
        /// paragraph flags 0x80b with 0x400, recomputes spacing and applies a new para id. Lines
        /// whose para info cannot be read are skipped.
        /// </summary>
        public bool HtsParaNormal(bool repaint)
        {
            int line;
            int first;
            int last;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int paraId;
            int shading;
            int pflags;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int paraFlags;
            int newId;
            // GetParaRange with -1 starts from the selection or the cursor line.
            if (!this.GetParaRange(-1, out first, out last))
            {
                return false;
            }
            for (line = first; line <= last; line++)
            {
                // Lines inside the widened range that are not themselves selected are skipped.
                if (!this.tern.TerLineSelected(line))
                {
                    continue;
                }
                if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out paraId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
                {
                    continue;
                }
                if (this.GetFlagMisc(paraId) == 3)
                {
                    continue;
                }
                this.SetFlagHdr(ref paraId, 0);
                this.SetFlagListType(ref paraId, 0);
                this.SetFlagListLevel(ref paraId, 0);
                this.SetFlagMisc(ref paraId, 0);
                paraId = hc.ResetUintFlag(ref paraId, 0x6000);
                pflags = hc.ResetUintFlag(ref pflags, 0x10);
                // The cleared aux id is stored directly and is also carried in the new para id
                // created below.
                this.tern.TerSetParaAuxId(line, line, paraId);
                firstIndent = leftIndent = 0;
                paraFlags = hc.ResetUintFlag(ref paraFlags, 0x80b);
                paraFlags = paraFlags | 0x400;
                this.SetParaSpace(line, paraId, out spaceBefore, out spaceAfter);
                newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, paraId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
                this.tern.TerSetParaId(line, line, newId);
            }
            if (repaint)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Switches the standard paragraph spacing from e.ParaSpaceBefore and e.ParaSpaceAfter on
        /// or off through TerSetParaSpacing. This is allowed only when the cursor paragraph has aux
        /// id 0; any HTML paragraph kind returns false.
        /// </summary>
        public bool HtsSetParaSpace(bool space, bool repaint)
        {
            CalvoTia.TE.tc.StrTerField fld;
            int auxId;
            int dummy;
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            this.tern.TerGetParaInfo(fld.CurLine, out dummy, out dummy, out dummy, out dummy, out dummy, out auxId, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy);
            if (!this.ParaSpaceEnabled(auxId))
            {
                return false;
            }
            if (space)
            {
                this.tern.TerSetParaSpacing(this.e.ParaSpaceBefore, this.e.ParaSpaceAfter, 0, repaint);
            }
            else
            {
                this.tern.TerSetParaSpacing(0, 0, 0, repaint);
            }
            return true;
        }

        /// <summary>
        /// Sets misc type 1, 2 or 4 on the selected paragraphs and clears their heading, list data
        /// and aux bits 0x6000; any other type returns false. Type 4 sets pflag 0x10 and the other
        /// types clear it. Spacing, para id and line fonts are updated line by line. A failed para
        /// info read returns false at once, and lines already handled keep their changes.
        /// </summary>
        public bool HtsSetMiscParaType(int type, bool repaint)
        {
            int line;
            int first;
            int last;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int paraId;
            int prevParaId;
            int shading;
            int pflags;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int paraFlags;
            int newId;
            if ((type != 1) && (type != 2) && (type != 4))
            {
                return false;
            }
            if (!this.GetParaRange(-1, out first, out last))
            {
                return false;
            }
            for (line = first; line <= last; line++)
            {
                if (!this.tern.TerLineSelected(line))
                {
                    continue;
                }
                if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out paraId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
                {
                    return false;
                }
                // The aux id from before the change is kept so UpdateLineFont can strip the old
                // paragraph's styles.
                prevParaId = paraId;
                if (this.GetFlagMisc(paraId) == 3)
                {
                    continue;
                }
                this.SetFlagHdr(ref paraId, 0);
                this.SetFlagListType(ref paraId, 0);
                this.SetFlagListLevel(ref paraId, 0);
                paraId = hc.ResetUintFlag(ref paraId, 0x6000);
                this.SetFlagMisc(ref paraId, type);
                if (type == 4)
                {
                    pflags = pflags | 0x10;
                }
                else
                {
                    pflags = hc.ResetUintFlag(ref pflags, 0x10);
                }
                this.SetParaSpace(line, paraId, out spaceBefore, out spaceAfter);
                newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, paraId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
                this.tern.TerSetParaId(line, line, newId);
                this.UpdateLineFont(line, prevParaId, paraId);
            }
            if (repaint)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Uses numbering style 0.
        /// </summary>
        public bool HtsSetList(int ListType, int ListLevel, int DtDd, bool repaint)
        {
            return this.HtsSetListEx(ListType, ListLevel, DtDd, 0, repaint);
        }

        /// <summary>
        /// Makes the selected paragraphs list items. ListType 0, 1, 2 or 5, level 0..7 and DtDd
        /// 0..2 are accepted, and anything else returns false; type 0 with level 0 means removing
        /// the list. The first line handled creates a list and list override for types 1 and 2 and
        /// defines that level's bullet or number. Later lines reuse its list, override, bullet id
        /// and indents through the saved variables. Misc type 3 lines are skipped.
        /// </summary>
        public bool HtsSetListEx(int ListType, int ListLevel, int DtDd, int nbr, bool repaint)
        {
            int line;
            int first;
            int last;
            int paraId;
            int curListType;
            int level;
            int leftIndent;
            int firstIndent;
            int rightIndent;
            int shading;
            int borderId;
            int tabId;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int newId;
            int pflags;
            int paraFlags;
            int bulletAux;
            int dummy;
            int bulletId;
            int bulletFont;
            int bulletLevel = 0;
            int bulletType;
            int listOrId = 0;
            int listId = 0;
            int levelCount = 0;
            int listFlags = 0;
            int savedListOrId = 0;
            int savedListId = 0;
            int savedBulletId = 0;
            int savedFirstIndent = 0;
            int savedLeftIndent = 0;
            bool removeList = false;
            if ((ListType != 0) && (ListType != 1) && (ListType != 2) && (ListType != 5))
            {
                return false;
            }
            if ((ListLevel < 0) || (ListLevel > 7))
            {
                return false;
            }
            if ((DtDd != 0) && (DtDd != 1) && (DtDd != 2))
            {
                return false;
            }
            if ((ListType == 0) && (ListLevel == 0))
            {
                removeList = true;
            }
            // Level 0 matters only for the removal test above. From here on the level is at least
            // 1, so the ListLevel > 0 branch below always runs.
            if (ListLevel < 1)
            {
                ListLevel = 1;
            }
            // Numbering styles other than 1 and 2 become 0, so the numbering switch below yields
            // numType 3, 4 or 0.
            if ((nbr != 1) && (nbr != 2))
            {
                nbr = 0;
            }
            if (!this.GetParaRange(-1, out first, out last))
            {
                return false;
            }
            for (line = first; line <= last; line++)
            {
                if (!this.tern.TerLineSelected(line))
                {
                    continue;
                }
                if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out paraId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
                {
                    continue;
                }
                if (this.GetFlagMisc(paraId) == 3)
                {
                    continue;
                }
                this.SetFlagMisc(ref paraId, 0);
                pflags = hc.ResetUintFlag(ref pflags, 0x10);
                curListType = 0;
                bulletId = 0;
                bool isBullet;
                string listName;
                int orFlags;
                bool useList;
                int numType;
                string numText;
                // The current list type is read from the line's bullet. A bullet character is type
                // 2. With a list override, the level info decides: number type 0x17 means 2 and
                // any other means 1. A bullet without an override is type 1. If this gives 0, the
                // list type in the aux id is used.
                if ((bulletId = this.tern.TerGetBulletInfo2(0, line, out isBullet, out bulletFont, out bulletLevel, out bulletType, out listOrId, out bulletAux)) != 0)
                {
                    if (isBullet)
                    {
                        curListType = 2;
                    }
                    else if (listOrId > 0)
                    {
                        this.tern.TerGetListOrInfo(listOrId, out listId, out levelCount, out orFlags);
                        this.tern.TerGetListInfo(listId, out listName, out listFlags, out dummy);
                        // useList: when the override defines no more levels than the bullet level,
                        // the level info is read from the list itself instead of from the
                        // override.
                        useList = levelCount <= bulletLevel;
                        if (this.tern.TerGetListLevelInfo(useList, useList ? listId : listOrId, bulletLevel, out dummy, out numType, out dummy, out numText, out dummy, out dummy))
                        {
                            curListType = (numType == 0x17) ? 2 : 1;
                        }
                    }
                    else
                    {
                        curListType = 1;
                    }
                }
                if (curListType == 0)
                {
                    curListType = this.GetFlagListType(paraId);
                }
                // With ListType 0, levelCount 0 and listFlags 9, the line keeps its current list
                // type and non-list lines are skipped. ListType then holds that type for the
                // remaining lines.
                if ((ListType == 0) && (levelCount == 0) && (listFlags == 9))
                {
                    if ((curListType != 1) && (curListType != 2) && (curListType != 5))
                    {
                        continue;
                    }
                    ListType = curListType;
                }
                else
                {
                    this.SetFlagListType(ref paraId, ListType);
                    // A change of type sets aux bit 0x2000. Type 5 clears paragraph flag 8 and
                    // drops the bullet, while other types get a hanging first indent of -260.
                    // Asking for type 0 keeps the current type instead.
                    if (curListType != ListType)
                    {
                        if (ListType == 0)
                        {
                            ListType = curListType;
                        }
                        paraId |= 0x2000;
                        if (ListType == 5)
                        {
                            paraFlags = hc.ResetUintFlag(ref paraFlags, 8);
                            bulletId = 0;
                        }
                        else
                        {
                            firstIndent = -260;
                        }
                    }
                    // Bulleted and numbered types share one list per call. The first line creates
                    // a list named by GetNewListName plus an override for it, and later lines
                    // reuse the saved ids.
                    if ((ListType == 2) || (ListType == 1))
                    {
                        if (savedListId > 0)
                        {
                            listId = savedListId;
                            listOrId = savedListOrId;
                        }
                        else
                        {
                            string newListName;
                            this.GetNewListName(0, out newListName);
                            listId = this.tern.TerEditList(true, 0, false, newListName, true, 0);
                            listOrId = this.tern.TerEditListOr(true, 0, false, listId, false, 0);
                        }
                    }
                    // The level comes from the bullet level plus one when an override exists,
                    // otherwise from the aux id, and is reset to 1 when outside 1..7. Indents are
                    // 260 twips per level, with one more step for types 1 and 2: level 2 gives 520
                    // for type 5 and 780 otherwise.
                    if (listOrId > 0)
                    {
                        level = bulletLevel + 1;
                    }
                    else
                    {
                        level = this.GetFlagListLevel(paraId);
                    }
                    if ((level < 1) || (level > 7))
                    {
                        this.SetFlagListLevel(ref paraId, 1);
                        level = 1;
                    }
                    if (ListType == 5)
                    {
                        leftIndent = 260 * level;
                    }
                    else
                    {
                        leftIndent = 260 * (level + 1);
                    }
                }
                if (ListLevel > 0)
                {
                    this.SetFlagListLevel(ref paraId, ListLevel);
                    if (ListType == 5)
                    {
                        leftIndent = 260 * ListLevel;
                    }
                    else
                    {
                        leftIndent = 260 * (ListLevel + 1);
                        // The list level definition is written only for the first line handled.
                        // Bullets use a Symbol character at level 1, 'o' at level 2 and a
                        // Wingdings character below that. Numbers use the text ~N~. with numType
                        // taken from nbr; level 2 gives ~2~.
                        if (savedListId == 0)
                        {
                            numType = 0;
                            numText = "";
                            if (ListType == 2)
                            {
                                string pictfontface = "";
                                int symbolFont;
                                numType = 0x17;
                                switch (ListLevel)
                                {
                                    case 1:
                                        pictfontface = "Symbol";
                                        numText = '\xf0b7'.ToString();
                                        break;

                                    case 2:
                                        numText = 'o'.ToString();
                                        break;

                                    default:
                                        pictfontface = "Wingdings";
                                        numText = '\xf0a7'.ToString();
                                        break;
                                }
                                if (pictfontface == "")
                                {
                                    symbolFont = 0;
                                }
                                else
                                {
                                    // The symbol font takes HtsFont[0]'s size and style, black on
                                    // white.
                                    symbolFont = this.tern.TerCreateFont3(-1, true, pictfontface, this.e.HtsFont[0].PointSize, this.e.HtsFont[0].style, CalvoTia.TE.tc.CLR_BLACK, CalvoTia.TE.tc.CLR_WHITE, 0, 0, 0, 0, 0, 1);
                                }
                                this.tern.TerEditListLevel(true, listId, ListLevel - 1, 1, numType, 0, numText, symbolFont, 0);
                            }
                            else if (ListType == 1)
                            {
                                switch (nbr)
                                {
                                    case 1:
                                        numType = 3;
                                        break;

                                    case 2:
                                        numType = 4;
                                        break;

                                    case 3:
                                        numType = 1;
                                        break;

                                    case 4:
                                        numType = 2;
                                        break;

                                    default:
                                        numType = 0;
                                        break;
                                }
                                numText = "~" + ListLevel.ToString() + "~.";
                                this.tern.TerEditListLevel(true, listId, ListLevel - 1, 1, numType, 0, numText, 0, 0);
                            }
                            else
                            {
                                this.tern.TerEditListLevel(true, listId, ListLevel - 1, 1, numType, 0, numText, 0, 0);
                            }
                        }
                    }
                }
                // For type 5, DtDd 1 sets aux bit 0x4000 with a -260 hanging indent, and DtDd 2
                // clears the bit with no first indent. UpdateLineFont treats type 5 with 0x4000 as
                // adding style bit 2.
                if ((ListType == 5) && (DtDd > 0))
                {
                    if (DtDd == 1)
                    {
                        paraId |= 0x4000;
                        firstIndent = -260;
                    }
                    else
                    {
                        paraId = hc.ResetUintFlag(ref paraId, 0x4000);
                        firstIndent = 0;
                    }
                }
                // When removing, an existing override is dropped and the level set to 1. Without
                // an override, the previous line's bullet level plus one becomes ListLevel.
                if (removeList)
                {
                    if (listOrId > 0)
                    {
                        listOrId = 0;
                        level = 1;
                    }
                    else if (line > 0)
                    {
                        if (this.tern.TerGetBulletInfo2(0, line - 1, out isBullet, out bulletFont, out bulletLevel, out bulletType, out listOrId, out bulletAux) != 0)
                        {
                            ListLevel = bulletLevel + 1;
                        }
                    }
                }
                this.SetParaSpace(line, paraId, out spaceBefore, out spaceAfter);
                // With an override, paragraph flag 8 is set and a bullet id is created for level
                // ListLevel - 1, or reused from the first line.
                if (listOrId > 0)
                {
                    paraFlags |= 8;
                    if (savedBulletId > 0)
                    {
                        bulletId = savedBulletId;
                    }
                    else
                    {
                        bulletId = this.tern.TerCreateListBulletId(listOrId, ListLevel - 1);
                    }
                }
                else
                {
                    bulletId = 0;
                }
                // Lines after the first copy the first line's indents, so the list stays aligned.
                if (savedListId > 0)
                {
                    firstIndent = savedFirstIndent;
                    leftIndent = savedLeftIndent;
                }
                newId = this.tern.TerCreateParaIdEx(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, paraId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags, bulletId, CalvoTia.TE.tc.CLR_WHITE);
                this.tern.TerSetParaId(line, line, newId);
                // Only the first line processed fills in the saved values.
                if (savedListId == 0)
                {
                    savedListId = listId;
                    savedListOrId = listOrId;
                    savedBulletId = bulletId;
                    savedFirstIndent = firstIndent;
                    savedLeftIndent = leftIndent;
                }
            }
            // Repaginates rather than only repainting, since the indents changed.
            if (repaint)
            {
                this.tern.TerRepaginate(true);
            }
            return true;
        }

        /// <summary>
        /// Sets heading level 0..7 on the selected paragraphs; the code in this class treats levels
        /// above 0 as headings. It also clears the misc type and pflag 0x10, recomputes spacing,
        /// applies a new para id and re-fonts the line through UpdateLineFont. Misc type 3 lines
        /// are skipped. A failed para info read returns false, and earlier lines keep their
        /// changes.
        /// </summary>
        public bool HtsSetHeader(int HdrLevel, bool repaint)
        {
            int newId;
            int line;
            int first;
            int last;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int paraId;
            int prevParaId;
            int shading;
            int pflags;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int paraFlags;
            if ((HdrLevel < 0) || (HdrLevel > 7))
            {
                return false;
            }
            if (!this.GetParaRange(-1, out first, out last))
            {
                return false;
            }
            for (line = first; line <= last; line++)
            {
                if (!this.tern.TerLineSelected(line))
                {
                    continue;
                }
                if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out paraId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
                {
                    return false;
                }
                if (this.GetFlagMisc(paraId) == 3)
                {
                    continue;
                }
                prevParaId = paraId;
                this.SetFlagHdr(ref paraId, HdrLevel);
                this.SetFlagMisc(ref paraId, 0);
                pflags = hc.ResetUintFlag(ref pflags, 0x10);
                this.SetParaSpace(line, paraId, out spaceBefore, out spaceAfter);
                newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, paraId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
                this.tern.TerSetParaId(line, line, newId);
                this.UpdateLineFont(line, prevParaId, paraId);
            }
            if (repaint)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Decodes the cursor paragraph's aux id into heading level, list type, list level and misc
        /// type, and also returns the raw aux id. Every output stays 0 when the editor fields or
        /// the para info cannot be read.
        /// </summary>
        public bool HtsGetParaAttrib(out int HdrLevel, out int ListType, out int ListLevel, out int ParaAuxId, out int MiscType)
        {
            int auxId;
            int dummy;
            CalvoTia.TE.tc.StrTerField fld;
            MiscType = dummy = 0;
            ParaAuxId = dummy = dummy;
            ListLevel = dummy = dummy;
            ListType = dummy = dummy;
            HdrLevel = dummy;
            if (!this.tern.GetTerFields(out fld))
            {
                return false;
            }
            if (!this.tern.TerGetParaInfo(fld.CurLine, out dummy, out dummy, out dummy, out dummy, out dummy, out auxId, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy))
            {
                return false;
            }
            HdrLevel = this.GetFlagHdr(auxId);
            ListType = this.GetFlagListType(auxId);
            ListLevel = this.GetFlagListLevel(auxId);
            ParaAuxId = auxId;
            MiscType = this.GetFlagMisc(auxId);
            return true;
        }

        /// <summary>
        /// Spacing may be edited only for paragraphs that carry no HTML flags at all, that is, aux
        /// id 0.
        /// </summary>
        internal bool ParaSpaceEnabled(int ParaAuxId)
        {
            return (ParaAuxId == 0);
        }

        internal bool GetParaRange(int LineNo, out int FirstLine, out int LastLine)
        {
            int line;
            int first;
            int last;
            int lineFlags;
            int dummy;
            CalvoTia.TE.tc.StrTerField fld;
            FirstLine = LastLine = 0;
            if (LineNo >= 0)
            {
                first = last = LineNo;
            }
            else
            {
                if (!this.tern.GetTerFields(out fld))
                {
                    return false;
                }
                if (fld.HilightType == 0)
                {
                    first = last = fld.CurLine;
                }
                else if (fld.HilightEndRow >= fld.HilightBegRow)
                {
                    first = fld.HilightBegRow;
                    last = fld.HilightEndRow;
                    // A selection that ends at column 0 of a later row leaves that row out.
                    if ((last > first) && (fld.HilightEndCol == 0))
                    {
                        last--;
                    }
                }
                else
                {
                    first = fld.HilightEndRow;
                    last = fld.HilightBegRow;
                }
            }
            if (first == 0)
            {
                FirstLine = first;
            }
            else
            {
                for (line = first - 1; line >= 0; line--)
                {
                    if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
                    {
                        return false;
                    }
                    if (True(lineFlags & 3))
                    {
                        break;
                    }
                }
                FirstLine = line + 1;
            }
            line = last;
            // The forward scan has no fixed bound. It runs until a line with a paragraph-end bit
            // is found or a line info read fails.
            while (true)
            {
                if (!this.tern.TerGetLineInfo(line, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
                {
                    return false;
                }
                if (True(lineFlags & 3))
                {
                    break;
                }
                line++;
            }
            LastLine = line;
            return true;
        }

        /// <summary>
        /// Tries names built from counter until TerGetListId returns -1 for one, and returns that
        /// name.
        /// </summary>
        internal bool GetNewListName(int counter, out string name)
        {
            name = "";
            while (true)
            {
                name = "HTML-List%d" + counter.ToString();
                if (this.tern.TerGetListId(name) == -1)
                {
                    break;
                }
                counter++;
                counter++;
            }
            return true;
        }

        /// <summary>
        /// Marks the selected paragraphs as form paragraphs with aux bit 0x1000, which
        /// CanInsertField and HtsSetFormId require, or clears that mark. In edit mode, non-rule
        /// paragraphs get FORM_SHADING when marked (unless HFLAG_NO_FORM_SHADING is set) and no
        /// shading otherwise. In read-only mode, and for rules, the shading is left as it was. A
        /// failed para info read returns false at once.
        /// </summary>
        public bool HtsSetForm(bool IsForm, bool repaint)
        {
            int line;
            int first;
            int last;
            int leftIndent;
            int rightIndent;
            int firstIndent;
            int tabId;
            int borderId;
            int paraId;
            int shading;
            int pflags;
            int spaceBefore;
            int spaceAfter;
            int spaceBetween;
            int paraFlags;
            int newId;
            if (!this.GetParaRange(-1, out first, out last))
            {
                return false;
            }
            bool readOnly = this.tern.TerGetReadOnly();
            for (line = first; line <= last; line++)
            {
                if (!this.tern.TerLineSelected(line))
                {
                    continue;
                }
                if (!this.tern.TerGetParaInfo(line, out leftIndent, out rightIndent, out firstIndent, out tabId, out borderId, out paraId, out shading, out pflags, out spaceBefore, out spaceAfter, out spaceBetween, out paraFlags))
                {
                    return false;
                }
                if (IsForm)
                {
                    paraId |= 0x1000;
                }
                else
                {
                    paraId = hc.ResetUintFlag(ref paraId, 0x1000);
                }
                if ((this.GetFlagMisc(paraId) != 3) && !readOnly)
                {
                    if (True(paraId & 0x1000) && False(this.e.HtsFlags & HFLAG_NO_FORM_SHADING))
                    {
                        shading = FORM_SHADING;
                    }
                    else
                    {
                        shading = 0;
                    }
                }
                this.SetParaSpace(line, paraId, out spaceBefore, out spaceAfter);
                newId = this.tern.TerCreateParaId(-1, true, leftIndent, rightIndent, firstIndent, tabId, borderId, paraId, shading, pflags, spaceBefore, spaceAfter, spaceBetween, paraFlags);
                this.tern.TerSetParaId(line, line, newId);
            }
            // The selection is cleared after the loop that checks TerLineSelected for each line.
            this.tern.DeselectTerText(false);
            if (repaint)
            {
                this.tern.TerRepaint(false);
            }
            return true;
        }

        /// <summary>
        /// Inserts a select field (type 9) in a form paragraph and returns its CtlId, or 0. Without
        /// a name, the dialog supplies name, multi-select and row count, starting from 4 rows. Rows
        /// are clamped to 1..20, and a one-row field is never multi-select. A size of 1 later means
        /// a ComboBox and any other size a ListBox.
        /// </summary>
        public int HtsInsertSelectField(string name, bool MultSelect, int NumLines, bool repaint)
        {
            hc.ClsField field;
            hc.ClsHtml html = null;
            hc.ClsHtmlGroup group = null;
            bool flag;
            if (!this.CanInsertField(true))
            {
                return 0;
            }
            if (False(name) || (name.Length == 0))
            {
                this.e.DlgInt1 = 0;
                MultSelect = false;
                this.e.DlgInt2 = NumLines = 4;
                this.e.DlgString1 = "";
                if (!this.CallDialogBox(new htsdlg_select_field(this.e)))
                {
                    return 0;
                }
                MultSelect = True(this.e.DlgInt1);
                NumLines = this.e.DlgInt2;
            }
            else
            {
                this.e.DlgString1 = name;
            }
            // name is taken from e.DlgString1 in both branches, so a name entered in the dialog is
            // used.
            name = this.e.DlgString1;
            if (NumLines < 1)
            {
                NumLines = 1;
            }
            else if (NumLines > 20)
            {
                NumLines = 20;
            }
            if (NumLines == 1)
            {
                MultSelect = false;
            }
            if (!this.PreInsertField(out html, out group, out field))
            {
                return 0;
            }
            field.type = 9;
            field.name = name;
            field.multiple = MultSelect;
            field.size = NumLines;
            // iData -1 means no items: item count is always iData + 1. The array has room for 51
            // entries, 50 of them filled, which matches the MaxItems + 1 size that
            // HtsAddSelectionItem allocates when growing.
            field.iData = -1;
            field.pItem = new hc.ClsSelectItem[0x33];
            for (int i = 0; i < 0x32; i++)
            {
                field.pItem[i] = new hc.ClsSelectItem();
            }
            field.MaxItems = 50;
            // ImportHtmlField builds the control from the group PreInsertField prepared. CtlId is
            // returned only when it succeeds.
            flag = this.ImportHtmlField(group, false, repaint);
            if (flag)
            {
                return field.CtlId;
            }
            return 0;
        }

        /// <summary>
        /// Inserts a button-style field whose type comes from the caller or the dialog, with name,
        /// value text (empty when null) and the checked state stored in iData. Returns the new
        /// CtlId, or 0 when the position is refused, the dialog is cancelled or the import fails.
        /// </summary>
        public int HtsInsertButtonField(string name, int type, bool IsChecked, string value, bool repaint)
        {
            hc.ClsField field;
            hc.ClsHtml html = null;
            hc.ClsHtmlGroup group = null;
            bool flag;
            if (!this.CanInsertField(true))
            {
                return 0;
            }
            if (False(name) || (name.Length == 0))
            {
                this.e.DlgInt1 = -1;
                this.e.DlgInt2 = IsChecked ? 1 : 0;
                this.e.DlgString1 = "";
                this.e.DlgString2 = "";
                if (!this.CallDialogBox(new htsdlg_button_field(this.e)))
                {
                    return 0;
                }
                type = this.e.DlgInt1;
                IsChecked = True(this.e.DlgInt2);
                name = this.e.DlgString1;
                value = this.e.DlgString2;
            }
            else
            {
                this.e.DlgString1 = name;
                name = this.e.DlgString1;
                if (True(value))
                {
                    this.e.DlgString2 = value;
                    value = this.e.DlgString2;
                }
            }
            if (!this.PreInsertField(out html, out group, out field))
            {
                return 0;
            }
            field.type = type;
            field.name = name;
            if (True(value))
            {
                field.pData = value;
            }
            else
            {
                field.pData = "";
            }
            field.iData = IsChecked ? 1 : 0;
            flag = this.ImportHtmlField(group, false, repaint);
            if (flag)
            {
                return field.CtlId;
            }
            return 0;
        }

        /// <summary>
        /// Inserts a text field of the given type. The dialog, used when no name is given, starts
        /// at 30 columns, 50 maximum characters and 2 rows. A width under 1 column, or type 4 with
        /// fewer than 2 rows, returns 0 before any field is created. size and cols both take
        /// NumCols, and MaxLength takes MaxCols.
        /// </summary>
        public int HtsInsertTextField(string name, int type, int NumCols, int MaxCols, int NumRows, string InitText, bool repaint)
        {
            hc.ClsField field;
            hc.ClsHtml html = null;
            hc.ClsHtmlGroup group = null;
            bool flag;
            if (!this.CanInsertField(true))
            {
                return 0;
            }
            if (False(name) || (name.Length == 0))
            {
                this.e.DlgInt1 = -1;
                this.e.DlgInt2 = 30;
                this.e.DlgInt3 = 50;
                this.e.DlgInt4 = 2;
                this.e.DlgString1 = "";
                if (!this.CallDialogBox(new htsdlg_text_field(this.e)))
                {
                    return 0;
                }
                type = this.e.DlgInt1;
                NumCols = this.e.DlgInt2;
                MaxCols = this.e.DlgInt3;
                NumRows = this.e.DlgInt4;
                name = this.e.DlgString1;
            }
            else
            {
                this.e.DlgString1 = name;
                name = this.e.DlgString1;
            }
            if (NumCols < 1)
            {
                return 0;
            }
            if ((type == 4) && (NumRows < 2))
            {
                return 0;
            }
            if (!this.PreInsertField(out html, out group, out field))
            {
                return 0;
            }
            field.type = type;
            field.name = name;
            if (True(InitText))
            {
                field.pData = InitText;
            }
            else
            {
                field.pData = "";
            }
            field.size = field.cols = NumCols;
            field.rows = NumRows;
            field.MaxLength = MaxCols;
            flag = this.ImportHtmlField(group, false, repaint);
            if (flag)
            {
                return field.CtlId;
            }
            return 0;
        }

        /// <summary>
        /// Appends a new field to e.InField and returns it, along with a fresh ClsHtml holding 100
        /// groups, the first of which is returned as group. The field joins the form of the first
        /// form field on the cursor line, or form 0 when there is none. It gets e.NextFieldId as
        /// its CtlId, and html.CurField holds its index. The field table is grown first when it is
        /// full. Always returns true.
        /// </summary>
        private bool PreInsertField(out hc.ClsHtml html, out hc.ClsHtmlGroup group, out hc.ClsField fld)
        {
            html = null;
            group = null;
            fld = null;
            CalvoTia.TE.tc.StrTerField field;
            this.tern.GetTerFields(out field);
            int formId = 0;
            int index = this.FindFirstFormField(field.CurLine);
            if (index >= 0)
            {
                formId = this.e.InField[index].FormId;
            }
            html = new hc.ClsHtml();
            html.CurForm = formId;
            html.group = new hc.ClsHtmlGroup[100];
            for (int i = 0; i < 100; i++)
            {
                html.group[i] = new hc.ClsHtmlGroup();
            }
            group = html.group[0];
            group.html = html;
            group.TextBkColor = Color.White;
            group.html = html;
            if (this.e.TotalFields >= this.e.MaxFields)
            {
                this.ExpandFields();
            }
            fld = this.e.InField[this.e.TotalFields] = new hc.ClsField();
            html.CurField = this.e.TotalFields;
            this.e.TotalFields++;
            fld.FormId = html.CurForm;
            fld.CtlId = this.e.NextFieldId;
            this.e.NextFieldId++;
            return true;
        }

        /// <summary>
        /// Moves the first form field on the cursor line to another form. It needs at least one
        /// form, a form paragraph (aux bit 0x1000) and a field on that line. A negative FormId lets
        /// the set-form dialog choose, and a negative dialog result cancels. Only that one field's
        /// FormId changes.
        /// </summary>
        public bool HtsSetFormId(int FormId)
        {
            if (this.e.TotalForms == 0)
            {
                return this.PrintError("Form Table Empty!", 13);
            }
            CalvoTia.TE.tc.StrTerField field;
            if (!this.tern.GetTerFields(out field))
            {
                return false;
            }
            int aux2;
            int dummy;
            if (!this.tern.TerGetParaInfo(field.CurLine, out dummy, out dummy, out dummy, out dummy, out dummy, out aux2, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy))
            {
                return false;
            }
            if (!True(aux2 & 0x1000))
            {
                return false;
            }
            int fld = this.FindFirstFormField(field.CurLine);
            if (fld < 0)
            {
                return this.PrintError("Current Form Empty! The e.form must have atleast one field", 13);
            }
            if (FormId < 0)
            {
                this.e.DlgInt1 = this.e.InField[fld].FormId;
                this.CallDialogBox(new htsdlg_set_form(this.e));
                FormId = this.e.DlgResult;
                if (FormId < 0)
                {
                    return false;
                }
            }
            this.e.InField[fld].FormId = FormId;
            return true;
        }

        /// <summary>
        /// Creates or edits a form entry and returns its id, or -1. With ShowDialog, the form list
        /// picks an id, where an id at or past e.TotalForms means a new form, and the edit dialog
        /// supplies method and action. An empty action returns -1. Methods other than 1 become 0,
        /// which HtsGetFormInfo reports as GET. New forms are appended at e.TotalForms, up to 100
        /// forms.
        /// </summary>
        public int HtsEditFormId(bool NewForm, int id, int method, string action, bool ShowDialog)
        {
            if (ShowDialog)
            {
                this.CallDialogBox(new htsdlg_form_list(this.e));
                id = this.e.DlgResult;
                if (id == -1)
                {
                    return -1;
                }
                if (id >= this.e.TotalForms)
                {
                    NewForm = true;
                }
                else
                {
                    NewForm = false;
                }
                if (NewForm && (this.e.TotalForms >= 100))
                {
                    return -1;
                }
                this.e.DlgInt1 = id;
                if (!this.CallDialogBox(new htsdlg_form_edit(this.e)))
                {
                    return -1;
                }
                method = this.e.DlgInt2;
                action = this.e.DlgString1;
            }
            if (action.Length == 0)
            {
                return -1;
            }
            if (method != 1)
            {
                method = 0;
            }
            if (NewForm)
            {
                if (this.e.TotalForms >= 100)
                {
                    return -1;
                }
                id = this.e.TotalForms;
                this.e.TotalForms++;
            }
            this.e.form[id].method = method;
            this.e.form[id].action = action;
            return id;
        }

        /// <summary>
        /// Only fires e.FireForm with the form id and reports success.
        /// </summary>
        internal bool SendFormData(int frm)
        {
            this.e.FireForm(frm);
            return true;
        }

        /// <summary>
        /// Adds an item to a select field (type 9). The field is found by CtlId, or is the focused
        /// field when CtlId is negative; false is returned when nothing matches. Without text, the
        /// dialog supplies text, value, selected state and insert mode. The control's items and the
        /// pItem array are kept in step, with iData as the last used index.
        /// </summary>
        public bool HtsAddSelectionItem(int CtlId, string text, string value, bool selected, bool insert)
        {
            hc.ClsField field;
            int i;
            int count;
            int anchor;
            hc.ClsSelectItem[] pItem;
            ComboBox combo = null;
            ListBox listBox = null;
            if (CtlId < 0)
            {
                for (i = 0; i < this.e.TotalFields; i++)
                {
                    if ((this.e.InField[i].ctl != null) && this.e.InField[i].ctl.Focused)
                    {
                        CtlId = this.e.InField[i].CtlId;
                        break;
                    }
                }
            }
            else
            {
                for (i = 0; i < this.e.TotalFields; i++)
                {
                    if (this.e.InField[i].CtlId == CtlId)
                    {
                        break;
                    }
                }
            }
            if (i == this.e.TotalFields)
            {
                return false;
            }
            if (this.e.InField[i].type != 9)
            {
                return false;
            }
            field = this.e.InField[i];
            if (False(text) || (text.Length == 0))
            {
                selected = false;
                this.e.DlgInt1 = 0;
                this.e.DlgInt2 = 1;
                insert = true;
                this.e.DlgString1 = "";
                this.e.DlgString2 = "";
                if (!this.CallDialogBox(new htsdlg_add_sel_item(this.e)))
                {
                    return false;
                }
                selected = True(this.e.DlgInt1);
                insert = True(this.e.DlgInt2);
                value = this.e.DlgString2;
            }
            else
            {
                this.e.DlgString1 = text;
                if (True(value))
                {
                    this.e.DlgString2 = value;
                    value = this.e.DlgString2;
                }
            }
            text = this.e.DlgString1;
            // When the array is full, it grows by 50 entries and the existing items are copied
            // over.
            count = field.iData + 1;
            if (count >= field.MaxItems)
            {
                field.MaxItems += 50;
                hc.ClsSelectItem[] newItems = new hc.ClsSelectItem[field.MaxItems + 1];
                if (field.pItem != null)
                {
                    Array.Copy(field.pItem, newItems, Math.Min(count, field.pItem.Length));
                }
                field.pItem = newItems;
            }
            pItem = field.pItem;
            if (field.size == 1)
            {
                combo = (ComboBox) field.ctl;
            }
            else
            {
                listBox = (ListBox) field.ctl;
            }
            // In insert mode, the item goes at the control's selected index, clamped to
            // 0..count-1, and later entries shift up. Example: count 3 with selection 1 inserts at
            // 1 and moves items 1 and 2 to 2 and 3. With no items, the index becomes 0. Otherwise
            // the item is appended at the end.
            if (insert)
            {
                if (field.size == 1)
                {
                    anchor = combo.SelectedIndex;
                }
                else
                {
                    anchor = listBox.SelectedIndex;
                }
                if (anchor >= count)
                {
                    anchor = count - 1;
                }
                if (anchor < 0)
                {
                    anchor = 0;
                }
                if (field.size == 1)
                {
                    combo.Items.Insert(anchor, text);
                }
                else
                {
                    listBox.Items.Insert(anchor, text);
                }
                for (i = count - 1; i >= anchor; i--)
                {
                    pItem[i + 1] = pItem[i];
                }
            }
            else
            {
                anchor = count;
                if (field.size == 1)
                {
                    combo.Items.Add(text);
                }
                else
                {
                    listBox.Items.Add(text);
                }
            }
            // When selected is set, the control's selection moves to the new item.
            if (selected)
            {
                if (field.size == 1)
                {
                    combo.SelectedIndex = anchor;
                }
                else
                {
                    listBox.SelectedIndex = anchor;
                }
            }
            // The new entry records text and selected state. pValue is assigned only for a
            // non-null value, and HtsGetFieldData falls back to the text when it is null.
            pItem[anchor] = new hc.ClsSelectItem();
            pItem[anchor].selected = selected;
            pItem[anchor].pText = text;
            if (True(value))
            {
                pItem[anchor].pValue = value;
            }
            count++;
            field.iData = count - 1;
            this.tern.TerSetModify(true);
            return true;
        }

        /// <summary>
        /// Removes items from a select field, found the same way as in HtsAddSelectionItem. For a
        /// combo or a single-selection list, the selected item is removed; for a multi-selection
        /// list, every selected item is removed. pItem entries shift down to stay aligned with the
        /// control, iData is reduced and the document is marked modified. A field with no items
        /// returns false; with no selection, nothing is removed and true is returned.
        /// </summary>
        public bool HtsDelSelectionItem(int CtlId)
        {
            hc.ClsField field;
            int i;
            int j;
            int itemCount;
            int index;
            int selCount;
            hc.ClsSelectItem[] pItem;
            ComboBox combo = null;
            ListBox listBox = null;
            if (CtlId < 0)
            {
                for (i = 0; i < this.e.TotalFields; i++)
                {
                    if ((this.e.InField[i].ctl != null) && this.e.InField[i].ctl.Focused)
                    {
                        CtlId = this.e.InField[i].CtlId;
                        break;
                    }
                }
            }
            else
            {
                for (i = 0; i < this.e.TotalFields; i++)
                {
                    if (this.e.InField[i].CtlId == CtlId)
                    {
                        break;
                    }
                }
            }
            if (i == this.e.TotalFields)
            {
                return false;
            }
            if (this.e.InField[i].type != 9)
            {
                return false;
            }
            field = this.e.InField[i];
            pItem = field.pItem;
            itemCount = field.iData + 1;
            if (itemCount <= 0)
            {
                return false;
            }
            if (field.size == 1)
            {
                combo = (ComboBox) field.ctl;
            }
            else
            {
                listBox = (ListBox) field.ctl;
            }
            if ((field.size == 1) || !field.multiple)
            {
                if (field.size == 1)
                {
                    index = combo.SelectedIndex;
                }
                else
                {
                    index = listBox.SelectedIndex;
                }
                if ((index >= 0) && (index < itemCount))
                {
                    if (field.size == 1)
                    {
                        combo.Items.RemoveAt(index);
                    }
                    else
                    {
                        listBox.Items.RemoveAt(index);
                    }
                    for (i = index; i < (itemCount - 1); i++)
                    {
                        pItem[i] = pItem[i + 1];
                    }
                    itemCount--;
                }
            }
            else
            {
                // Selected indices are walked from the last one down, so each removal leaves the
                // indices still waiting unchanged. Example: with 1 and 3 selected, item 3 is
                // removed first, then item 1.
                selCount = listBox.SelectedIndices.Count;
                for (i = selCount - 1; i >= 0; i--)
                {
                    index = listBox.SelectedIndices[i];
                    listBox.Items.RemoveAt(index);
                    for (j = index; j < (itemCount - 1); j++)
                    {
                        pItem[j] = pItem[j + 1];
                    }
                    itemCount--;
                }
            }
            field.iData = itemCount - 1;
            this.tern.TerSetModify(true);
            return true;
        }

        /// <summary>
        /// Checks whether a form field may be placed at the cursor. If no form exists yet, form 0
        /// is first created with method 0 and action "empty", and it stays even when the check
        /// fails. The cursor line must not have flag 0x100, its paragraph must have aux bit 0x1000,
        /// and the cursor font must not have picture flags 0x4040. With msg set, a refusal shows a
        /// message or a beep.
        /// </summary>
        internal bool CanInsertField(bool msg)
        {
            CalvoTia.TE.tc.StrTerField field;
            int lineFlags;
            int pictFlags;
            int font;
            int anchor;
            int dummy;
            Rectangle rect;
            if (this.e.TotalForms == 0)
            {
                if (this.e.TotalForms >= this.e.MaxForms)
                {
                    this.ExpandForms();
                }
                this.e.form[0].method = 0;
                this.e.form[0].action = "empty";
                this.e.TotalForms++;
            }
            if (!this.tern.GetTerFields(out field))
            {
                return false;
            }
            if (!this.tern.TerGetLineInfo(field.CurLine, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy, out lineFlags, out dummy))
            {
                return false;
            }
            if (True(lineFlags & 0x100))
            {
                return false;
            }
            if (!this.tern.TerGetParaInfo(field.CurLine, out dummy, out dummy, out dummy, out dummy, out dummy, out anchor, out dummy, out dummy, out dummy, out dummy, out dummy, out dummy))
            {
                return false;
            }
            if (!True(anchor & 0x1000))
            {
                if (msg)
                {
                    this.PrintError("Must be positioned in a Form", 13);
                }
                return false;
            }
            font = field.font[field.CurCol];
            this.tern.TerGetPictInfo(font, out pictFlags, out rect, out dummy, out dummy);
            if (True(pictFlags & 0x4040))
            {
                if (msg)
                {
                    COp.Win32.MessageBeep(0);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns how many fields belong to form FormNo, along with its action and its method (GET
        /// for 0, POST otherwise). An invalid form number returns -1 with empty strings.
        /// </summary>
        public int HtsGetFormInfo(int FormNo, out string action, out string method)
        {
            int i;
            int count;
            action = method = "";
            if ((FormNo < 0) || (FormNo >= this.e.TotalForms))
            {
                return -1;
            }
            action = this.e.form[FormNo].action;
            if (this.e.form[FormNo].method == 0)
            {
                method = "GET";
            }
            else
            {
                method = "POST";
            }
            count = 0;
            for (i = 0; i < this.e.TotalFields; i++)
            {
                if (this.e.InField[i].FormId == FormNo)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Reads one field's name and value and returns its type, or -1. A negative FormNo reads
        /// e.SentField, the field JumpLink stores for a clicked input picture. Otherwise FieldNo
        /// counts the fields of that form in table order. Text types return the box text; radio and
        /// check boxes return 1 or 0 plus their value; types 6 and 2 return their value; type 8
        /// returns the click point as x,y.
        /// </summary>
        public int HtsGetFieldData(int FormNo, int FieldNo, out string name, out int IntData, out string TextData)
        {
            hc.ClsField field;
            int index;
            int count;
            int i;
            name = TextData = "";
            IntData = 0;
            if (FormNo < 0)
            {
                index = this.e.SentField;
            }
            else
            {
                if ((FormNo < 0) || (FormNo >= this.e.TotalForms))
                {
                    return -1;
                }
                if ((FieldNo < 0) || (FieldNo >= this.e.TotalFields))
                {
                    return -1;
                }
                count = 0;
                // If the form has fewer than FieldNo + 1 fields, index ends at e.TotalFields and
                // the range check below returns -1.
                for (index = 0; index < this.e.TotalFields; index++)
                {
                    if (this.e.InField[index].FormId == FormNo)
                    {
                        if (FieldNo == count)
                        {
                            break;
                        }
                        count++;
                    }
                }
            }
            if ((index < 0) || (index >= this.e.TotalFields))
            {
                return -1;
            }
            field = this.e.InField[index];
            name = field.name;
            if ((field.type == 0) || (field.type == 7) || (field.type == 4))
            {
                TextBox box = (TextBox) field.ctl;
                TextData = box.Text;
            }
            else if (field.type == 1)
            {
                RadioButton radio = (RadioButton) field.ctl;
                IntData = radio.Checked ? 1 : 0;
                if (field.pData != null)
                {
                    TextData = field.pData;
                }
            }
            else if (field.type == 5)
            {
                CheckBox check = (CheckBox) field.ctl;
                IntData = check.Checked ? 1 : 0;
                if (field.pData != null)
                {
                    TextData = field.pData;
                }
            }
            else if ((field.type == 6) || (field.type == 2))
            {
                if (field.pData != null)
                {
                    TextData = field.pData;
                }
            }
            else if (field.type == 8)
            {
                TextData = field.x.ToString() + "," + field.y.ToString();
            }
            else if (field.type == 9)
            {
                bool isCombo = false;
                hc.ClsSelectItem[] items = field.pItem;
                if (field.size == 1)
                {
                    isCombo = true;
                }
                if (isCombo)
                {
                    ComboBox combo = (ComboBox) field.ctl;
                    int sel = combo.SelectedIndex;
                    if (sel != -1)
                    {
                        if (items[sel].pValue != null)
                        {
                            TextData = items[sel].pValue;
                        }
                        else
                        {
                            TextData = items[sel].pText;
                        }
                    }
                }
                else
                {
                    ListBox.SelectedIndexCollection selectedIndices = ((ListBox) field.ctl).SelectedIndices;
                    for (i = 0; i < selectedIndices.Count; i++)
                    {
                        int sel = selectedIndices[i];
                        if (TextData.Length > 0)
                        {
                            TextData = TextData + "|";
                        }
                        if (items[sel].pValue != null)
                        {
                            TextData = TextData + items[sel].pValue;
                        }
                        else
                        {
                            TextData = TextData + items[sel].pText;
                        }
                    }
                }
            }
            return field.type;
        }

        /// <summary>
        /// Sets the width of the current HTML table. A positive width is in screen pixels and is
        /// converted to twips; zero or a negative width is passed on unchanged. On success the
        /// table is adjusted and repaginated, and the document is marked modified.
        /// </summary>
        public bool HtsSetTableWidth(int width, bool repaint)
        {
            if (width > 0)
            {
                width = this.ScrToTwipsX(width);
            }
            if (this.tern.TerSetHtmlTblWidth(-1, width))
            {
                this.tern.TerAdjustHtmlTable();
                this.tern.TerRepaginate(repaint);
                this.tern.TerSetModify(true);
                return true;
            }
            return false;
        }
    }
}
