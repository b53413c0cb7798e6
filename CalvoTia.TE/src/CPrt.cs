/*
 * Draws one laid-out text line onto the print surface. It walks the characters from 0 to len,
 * collecting runs that share a format and a script or direction class, and flushes a run whenever
 * a break condition fires. Flushing paints the background, prints the text through
 * PrintOneSegment, tracks comment boxes, draws tab fills and leader lines, and then advances
 * BeginX. After the loop it draws the paragraph box, the section line numbers and the tracking or
 * left lines. It then clears the comment and char-box flags on e, along with the right-to-left
 * segment table built at the start. pYOvershoot receives how far the last printed run reaches
 * below the line height.
 */
namespace CalvoTia.TE {
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Runtime.InteropServices;

internal partial class CPrt: COp {

/// <summary>
/// Print one line
/// </summary>
internal bool
PrintOneLine(int LineNo, Graphics gr, int BeginX, int BeginY,
             char[] ptr, ushort[] fmt, int len, int height, int BaseHeight, tc.ClsTabw CurTabw,
             int CurPara, int SpcBef, int SpcAft, int ExtLead, int FrameNo,
             int LeftMargin, int RowBeginX, ushort[] pWidth, bool HasBullet,
             int BulletX, int SectLineX, int FrameBeginY, ref int pYOvershoot)
{
    // PrevFmt is the format of the pending run and CurFmt the format at index i. Both start at 0,
    // so at i=0 with fmt[0]=5 a break fires, an empty run is flushed (nothing drawn) and PrevFmt
    // becomes 5.
    ushort PrevFmt, CurFmt;
    int aaa;
    bool BoldId;
    int PrtLen, SegBegin, SegLen, PixelSpace, _DW;
    int i, j, k;
    RECT rc = new RECT();
    bool SpecialJust = false;
    bool RtlTemp;
    int PrtBeginX = BeginX;
    // Per-character flags from the line's tabw are read only when tabw exists, has type bit 32768
    // and has a CharFlags array; TerOpFlags2 bit 8 turns this off.
    bool CharPosOn = e.text[LineNo].tabw != null && True(e.text[LineNo].tabw.type & 32768) && e.text[LineNo].tabw.CharFlags != null;
    if (CharPosOn && True(e.TerOpFlags2 & 8)) CharPosOn = false;
    int BackwardCommentBegin = -1;
    int BackwardCommentLen = 0;
    int LineOvershoot;
    bool ForceBreak;
    char PrevChar='\0';

    // When TerOpFlags2 bit 8 is set, the right-to-left setup below is skipped and e.ScrRtl and
    // e.pScrSeg keep their current values; the cleanup at the end is skipped for the same case.
    bool NoScrColComp = True(e.TerOpFlags2 & 8);
    e.CommentEnd = e.CommentBegin = false;
    PrevFmt = 0;
    CurFmt = 0;
    // SegBegin is the index in ptr of the pending run's first character, SegLen its character
    // count, PrtLen its width in units, and PixelSpace an extra x offset applied when printing it.
    SegBegin = PrtLen = SegLen = 0;
    PixelSpace = 0;
    // Tab width type bit 128 enables special justification, where spaces in JustifySpace formats
    // are split into their own runs.
    if (CurTabw != null && True(CurTabw.type & 128))
        SpecialJust = true;

    if (!NoScrColComp) {
        e.CurScrSeg = 0;
        e.ScrRtl = True(e.text[LineNo].flags2 & 32);
        // The temporary starts at the current count, so e.TotalScrSeg is unchanged when GetLineSeg
        // is not called.
        int TotalScrSegTemp = e.TotalScrSeg;
        if (e.ScrRtl)
            e.pScrSeg = GetLineSeg(LineNo, pWidth, out TotalScrSegTemp, -1);
        e.TotalScrSeg = TotalScrSegTemp;
        // A null segment table turns right-to-left handling off for this line.
        if (e.pScrSeg == null)
            e.ScrRtl = false;
    }
    if (e.ScrRtl) {
        // In this case the row start is moved left by the frame space width before it is added to
        // the segment positions.
        if (LineInfo(LineNo, 1024) &&
            e.text[LineNo].tabw.FrameCharPos == 0 &&
            False(e.TerOpFlags & 8))
            RowBeginX -= e.text[LineNo].tabw.FrameSpaceWidth;
        if (RowBeginX > 0) {
            // Segment x values become offsets from PrtBeginX by adding the row start; only a
            // positive row start is applied.
            for (i = 0; i < e.TotalScrSeg; i++) e.pScrSeg[i].x += RowBeginX;
        }
        // LineOvershoot is the first column past the segment holding character 0. With col 0 and
        // count 5 it is 5, so at i=5 the run is flushed and the next segment is taken.
        e.CurScrSeg = GetCharSeg(LineNo, 0, e.TotalScrSeg, e.pScrSeg);
        LineOvershoot = e.pScrSeg[e.CurScrSeg].col + e.pScrSeg[e.CurScrSeg].count;
        // For segments flagged IsDate, drawing restarts at the segment's own x position.
        if (e.pScrSeg[e.CurScrSeg].IsDate)
            BeginX = PrtBeginX + e.pScrSeg[e.CurScrSeg].x;
        RtlTemp = e.pScrSeg[e.CurScrSeg].rtl;
    }
    else {
        e.CurScrSeg = 0;
        RtlTemp = false;
        // Without right-to-left segments, the column limit is set high enough that it does not end
        // runs.
        LineOvershoot = 9999;
    }

    /*---Bullet---*/
    if (HasBullet) {
        DrawBullet(e.PrtGr, LineNo, e.text[LineNo].pfmt,
                   BulletX, BeginY+SpcBef+ExtLead, BaseHeight, true);
    }

    // An empty line gets only the bullet, box, section and tracking drawing below.
    if (len != 0) { // Not an empty line

        // The loop runs one step past the last character; that extra step has no character to add
        // and only flushes the final pending run before the break below.
        for (i = 0; i <= len; i++) {

            // At i == len, CurFmt keeps the last character's format, so the end step does not see
            // a format change.
            if (i < len) CurFmt = fmt[i];
            ForceBreak = (CurFmt != PrevFmt);
            if (!ForceBreak) {
                if (CharPosOn) {
                    // CharFlags bit 4 on the previous character ends the run after that character.
                    if (i > 0 && True(e.text[LineNo].tabw.CharFlags[i-1] & 4))
                        ForceBreak = true;
                }
            }

            // Inside a right-to-left segment marked rtlch, a change from a right-to-left character
            // to another character starts a new run.
            if (!ForceBreak && True(e.TerOpFlags2 & 128) && i > 0 && i < len && e.ScrRtl &&
                e.CurScrSeg >= 0 && e.pScrSeg[e.CurScrSeg].rtl && e.pScrSeg[e.CurScrSeg].rtlch) {
                if (IsRtlChar(ptr[i-1]) && !IsRtlChar(ptr[i]))
                    ForceBreak = true;
            }

            // With TerFlags7 bit 16777216, runs split wherever the text crosses between code
            // points below 256 and at or above 256.
            if (!ForceBreak && i > 0 && i < len && True(e.TerFlags7 & 16777216)) {
                if (PrevChar < 256 && ptr[i] >= 256)
                    ForceBreak = true;
                else if (PrevChar >= 256 && ptr[i] < 256)
                    ForceBreak = true;
            }
            // Characters at or above PS_JOIN_MASK are isolated: entering the range, leaving it, or
            // two in a row all break, so each one prints as its own run.
            if (!ForceBreak && i < len && True(e.TerOpFlags2 & 128)) {
                if (ptr[i] >= PS_JOIN_MASK && PrevChar < PS_JOIN_MASK)
                    ForceBreak = true;
                else if (ptr[i] < PS_JOIN_MASK && PrevChar >= PS_JOIN_MASK)
                    ForceBreak = true;
                else if (ptr[i] >= PS_JOIN_MASK && PrevChar >= PS_JOIN_MASK)
                    ForceBreak = true; // two Presentation Form B to force

                // Runs also split at the start and end of an Indic run, and after a composite
                // character that IsEndChar reports as an end.
                if (!ForceBreak && i > 0 && !IsIndianChar(ptr[i-1]) && IsIndianChar(ptr[i]))
                    ForceBreak = true; // Non-indic -> indic
                if (!ForceBreak && i > 0 && IsIndianChar(ptr[i-1]) && True(e.TerOpFlags2 & 128)) {
                    if (!IsIndianChar(ptr[i]))
                        ForceBreak = true; // indic -> non-indic
                    if (IsCompositeChar(LineNo, i-1) && IsEndChar(LineNo, i-1))
                        ForceBreak = true;
                }
                // Under special justification, a space followed by a non-space ends the space run.
                if (!ForceBreak && SpecialJust &&
                    i > 0 && ptr[i-1] == ' ' && ptr[i] != ' ' && JustifySpace(PrevFmt))
                    ForceBreak = true;
                if (!ForceBreak && i > 0) {

                    // 44032 to 55215 is the precomposed Hangul syllable block, so a run splits at
                    // each boundary into or out of that block.
                    bool hi = ptr[i] >= 44032 && ptr[i] <= 55215;
                    bool hj = ptr[i-1] >= 44032 && ptr[i-1] <= 55215;
                    ForceBreak = (hi && !hj) ||
                           (hi == false && hj);
                }

                if (!ForceBreak) {
                    // Directional marks and override characters are isolated, with a break both
                    // before and after each one.
                    if (!ForceBreak && (ptr[i] == LRM_CHAR || ptr[i] == RLM_CHAR))
                        ForceBreak = true;
                    if (!ForceBreak && i > 0 && (ptr[i-1] == LRM_CHAR || ptr[i-1] == RLM_CHAR))
                        ForceBreak = true;

                    if (!ForceBreak && (ptr[i] == OVR_LTRCH_CHAR || ptr[i] == OVR_RTLCH_CHAR || ptr[i] == OVR_POP_CHAR))
                        ForceBreak = true;
                    if (!ForceBreak && i > 0 && (ptr[i-1] == OVR_LTRCH_CHAR || ptr[i-1] == OVR_RTLCH_CHAR || ptr[i-1] == OVR_POP_CHAR))
                        ForceBreak = true;
                }

            }

            // For charset 129 fonts with style bit 2, a run within one format still splits where
            // characters cross the 255 boundary.
            if (!ForceBreak && i < len && CurFmt == PrevFmt && e.TerFont[CurFmt].CharSet == 129 && True(e.TerFont[CurFmt].style & 2)) {
                bool flag1 = ptr[i] > 255;
                bool flag2 = PrevChar > 255;
                if (flag1 != flag2)
                    ForceBreak = true;
            }

            // With TerFlags10 bit 268435456 and rotated text, every character is flushed on its
            // own; at 270 degrees _DW is minus the font height, so the text y moves down by that
            // height.
            if (e.TerFont[PrevFmt].TextAngle != 0 && True(e.TerFlags10 & 268435456)) {
                ForceBreak = true;
                _DW = 0;
                if (e.TerFont[PrevFmt].TextAngle == 270)
                    _DW = -e.PrtFont[PrevFmt].height;
            }
            else _DW = 0;

            // NoPrint true means the current character joins the pending run. Any failed condition
            // flushes the run: line end, a forced break, or a previous tab (unless the font height
            // is 0). The same happens after control characters 6, 0x1C or 4, at the segment column
            // limit, at spaces in a right-to-left run, at justified spaces, or at the frame
            // character position.
            bool NoPrint = false;
            if( i != len && !ForceBreak &&
                ( PrevChar != '\t' || e.TerFont[PrevFmt].height == 0) &&
                ( PrevChar != '\u0006' && PrevChar != '\u001C' && PrevChar != '\u0004') &&
                (i < LineOvershoot) &&
                ( !e.ScrRtl || !RtlTemp || ( (i <= 0 || ptr[i-1] != ' ') && ptr[i] != ' ') ) &&
                ( !SpecialJust || ptr[i] != ' ' || !JustifySpace(PrevFmt) ) &&
                ( !(i > 0 && CurTabw != null && True(CurTabw.type & 1024) && CurTabw.FrameCharPos == i))
              ) {
                NoPrint = true;
            }

            // Print line
            if (!NoPrint) {
                bool IsFull;

                // aaa is the count handed to PrintOneSegment, with a trailing tab or control
                // character removed. For example, a run "ab" plus a tab has SegLen 3 and aaa 2.
                aaa = SegLen;
                if (PrevChar == '\t')
                    aaa--;
                // A character 6 at the very end of the line is treated as '-', so it stays in the
                // count rather than being trimmed.
                if (i == len && PrevChar == '\u0006')
                    PrevChar = '-';
                if (PrevChar == '\u0006' || PrevChar == '\u0004')
                    aaa--;

                IsFull = false;

                // A 0x1C character is trimmed unless TerOpFlags2 bit 128 is set and the font's
                // FieldId is 14.
                if (PrevChar == '\u001C' &&
                    True(e.TerOpFlags2 & 128) &&
                    e.TerFont[PrevFmt].FieldId == 14)
                    IsFull = true;
                if (PrevChar == '\u001C' && !IsFull)
                    aaa--;
                // Bidirectional marks, embeddings and overrides at the end of a run are not
                // counted.
                if (True(e.TerOpFlags2 & 128)) {
                    char tmpCh = PrevChar;
                    if (tmpCh == LRM_CHAR || tmpCh == RLM_CHAR) aaa--;
                    if (tmpCh == LRE_CHAR || tmpCh == RLE_CHAR) aaa--;

                    if (tmpCh == OVR_LTRCH_CHAR || tmpCh == OVR_RTLCH_CHAR || tmpCh == OVR_POP_CHAR)     aaa--;
                }

                // When aaa is 0 or less (the first flush at i=0, or a run holding only a tab),
                // nothing is drawn here, but positions still advance below.
                if (aaa > 0) {
                    /* --- Text Background --- */
                    e.PrtTextBkColor = e.TerFont[PrevFmt].TextBkColor;
                    // A white text background falls back to the highlight color; the fill is drawn
                    // only if the result is not white or the run is a colored comment.
                    if (IsSameColor(e.PrtTextBkColor, tc.CLR_WHITE))
                        e.PrtTextBkColor = e.TerFont[PrevFmt].HilightColor;

                    bool IsColoredComment = False(e.TerFlags9 & 32) && HasComments(PrevFmt);
                    // The fill spans the run width PrtLen and the line height below the
                    // space-before; right-to-left lines mirror it through RtlRect.
                    if (!IsSameColor(e.PrtTextBkColor, tc.CLR_WHITE) || IsColoredComment) {
                        rc.left = BeginX;
                        rc.right = rc.left + PrtLen;
                        rc.top = BeginY+SpcBef;
                        rc.bottom = rc.top + height;
                        if (e.ScrRtl) RtlRect(ref rc, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                        OurFillRectangle(e.PrtGr,
                            (IsColoredComment ? e.CommentBkColor : e.PrtTextBkColor),
                            rc);
                    }

                    int BoldParaFID = e.TerFont[PrevFmt].ParaFID;
                    // Runs whose font has style bit 128, ParaFID > 0 and a frame without flags2
                    // bit 128 are not printed; their widths are also left out of PrtLen at the
                    // accumulation step.
                    BoldId = (True(e.TerFont[PrevFmt].style & 128) && BoldParaFID > 0 && False(e.ParaFrame[BoldParaFID].flags2 & 128));

                    // Comment start is checked at the run's first character and comment end at its
                    // last. cmtTop lies 10 twips above the bottom of the font cell placed on the
                    // line's baseline.
                    e.CommentBegin = CheckForCommentChange(true, LineNo, SegBegin, false, 0, 0, false);
                    int cmtTop = BeginY + SpcBef + BaseHeight - e.PrtFont[PrevFmt].BaseHeight + e.PrtFont[PrevFmt].height - TwipsToUnitY(10);
                    e.CommentEnd = CheckForCommentChange(false, LineNo, i-1, true, BeginX+PrtLen, cmtTop, false);
                    // When the run ends on a cell character and the next line has info bit 32, the
                    // comment end is checked at that next line's first character.
                    if (!e.CommentEnd && ptr[i-1] == e.CellChar) {
                        if (LineNo + 1 < e.TotalLines && LineInfo(LineNo+1, 32)) {
                            e.CommentEnd = CheckForCommentChange(false, LineNo+1, 0, true, BeginX+PrtLen, cmtTop, false);
                        }
                    }

                    if (!BoldId) {
                        // The text and widths are passed from index SegBegin, so PrintOneSegment
                        // sees the run's characters and widths from its start.
                        PrintOneSegment(e.PrtGr, PrevFmt, BeginX+PixelSpace, BeginY+SpcBef-_DW,
                                       CopyArray(ptr, SegBegin), aaa, BaseHeight, ExtLead, 0, CopyArray(pWidth, SegBegin), FrameBeginY,
                                       BeginY+height, LineNo);

                        // Draw a intra word hyphen
                        if (i < len && True(e.text[LineNo].flags2 & 131072) &&
                            True(e.text[LineNo].tabw) &&
                            e.text[LineNo].tabw.FrameCharPos == i) {
                            // The hyphen is drawn just past the run when line flag 131072 is set
                            // and the frame character position is at i.
                            TextOut(gr, BeginX + PixelSpace + PrtLen,
                                BeginY + SpcBef, "-", 1);
                        }
                    }
                    {
                        // Overshoot
                        int cand = SpcBef + BaseHeight - e.PrtFont[PrevFmt].BaseHeight +
                                   ExtLead + e.PrtFont[PrevFmt].height - e.text[LineNo].height;
                        pYOvershoot = (cand > 0 ? cand : 0);
                    }

                    // BackwardCommentLen holds an end x coordinate rather than a length. The four
                    // lines box the text between the two x values, inset by DX units on each side.
                    // Both values are then reset.
                    if (BackwardCommentLen > 0) {
                        int DX = e.UnitResY/e.ScrResY;
                        int CmtTop = BeginY + SpcBef + ExtLead +
                                     BaseHeight - e.PrtFont[PrevFmt].BaseHeight;
                        int CmtBtm = CmtTop + e.PrtFont[PrevFmt].height;
                        DrawShadowLine(e.PrtGr, BackwardCommentBegin+DX, CmtTop, BackwardCommentLen-DX, CmtTop,
                            Pens.Black, null);
                        DrawShadowLine(e.PrtGr, BackwardCommentBegin+DX, CmtBtm, BackwardCommentLen-DX, CmtBtm,
                            Pens.Black, null);
                        DrawShadowLine(e.PrtGr, BackwardCommentBegin+DX, CmtTop, BackwardCommentBegin+DX, CmtBtm,
                            Pens.Black, null);
                        DrawShadowLine(e.PrtGr, BackwardCommentLen-DX, CmtTop, BackwardCommentLen-DX, CmtBtm,
                            Pens.Black, null);
                        BackwardCommentBegin = -1;
                        BackwardCommentLen = 0;
                    }
                }

                // After this step SegBegin equals i, ready for the next run.
                SegBegin += SegLen;
                BeginX += PrtLen;

                // SWGrid
                if (i > 0 && CurTabw != null && True(CurTabw.type & 1024) && CurTabw.FrameCharPos == i)
                    BeginX += ScrToUnitX(CurTabw.FrameScrWidth);

                // A tab is the last character of its run, and its width was never added to PrtLen,
                // so its width pWidth[i-1] is filled and added here.
                if (PrevChar == '\t') {
                    j = pWidth[i-1];
                    if (e.TerFont[PrevFmt].TextBkColor != tc.CLR_WHITE) {
                        rc.left = BeginX;
                        rc.right = rc.left + j;
                        rc.top = BeginY+SpcBef;
                        rc.bottom = rc.top + height;
                        OurFillRectangle(e.PrtGr, e.TerFont[PrevFmt].TextBkColor, rc);
                    }
                    /*--- Tab ---*/
                    k = e.PfmtId[CurPara].TabId;

                    int aa = BeginX;
                    // In page mode the x position is made relative to the frame's text area before
                    // the tab stop is looked up; only TabFlags from GetTabPos is used.
                    if (e.TerArg.PageMode) aa -= LeftMargin + e.frame[FrameNo].x + e.frame[FrameNo].SpaceLeft;
                    int ActWidth;
                    byte TabFlags;
                    GetTabPos(e.text[LineNo].pfmt, e.TerTab[k], aa, out ActWidth, out ActWidth, out TabFlags, false);
                    e.TabFlags = TabFlags;
                    int TabLine = BeginY+SpcBef+BaseHeight+ExtLead;
                    if (e.TabFlags == 1) {
                        int PixelUnit = PointsToUnitY(1)/2;
                        if (PixelUnit < 1) PixelUnit = 1;
                        int DottedYPos = TabLine + 5*PixelUnit;
                        DrawDottedLine(e.PrtGr, BeginX, DottedYPos, BeginX+j, DottedYPos, Color.Black);
                    }
                    else if (e.TabFlags == 2) {
                        Pen Dotpen = new Pen(Color.Black);
                        Dotpen.DashStyle = DashStyle.Dot;
                        DrawShadowLine(e.PrtGr, BeginX, TabLine-2, BeginX+j, TabLine-2, Dotpen, null);
                        Dotpen.Dispose();
                    }
                    else if (e.TabFlags == 4 || True(e.TerFont[PrevFmt].style & 1048841)) { // hyphen line
                        Pen pen = null;
                        if (True(e.TerFont[PrevFmt].style & 1048833)) {
                            if (!IsSameColor(e.TerFont[PrevFmt].UlineColor, tc.CLR_AUTO))
                                pen = new Pen(e.TerFont[PrevFmt].UlineColor);
                            else if (!IsSameColor(e.TerFont[PrevFmt].TextColor, tc.CLR_AUTO))
                                pen = new Pen(e.TerFont[PrevFmt].TextColor);
                            else
                                pen = new Pen(Color.Black);
                        }
                        else if (True(e.TerFont[PrevFmt].style & 8))
                            pen = new Pen(e.TerFont[PrevFmt].TextColor);
                        else
                            pen = new Pen(Color.Black);
                        int PixelUnit = PointsToUnitY(1)/2;
                        if (PixelUnit < 1) PixelUnit = 1;
                        pen.Width = PixelUnit;
                        int LinePos = TabLine + 2*PixelUnit;
                        int MaxLinePos = BeginY + height;
                        if (True(e.TerFont[PrevFmt].style & 8)) {
                            // Style bit 8 raises the line above the baseline by two thirds of half
                            // the base height, for example 90 → 45 → 30.
                            int tmp = e.PrtFont[PrevFmt].BaseHeight/2*2/3;
                            if (tmp < 1) tmp = 1;
                            LinePos = TabLine - tmp;
                        }
                        if (TabFlags == 4 || True(e.TerFont[PrevFmt].style & 1048577))
                            LinePos += 3*PixelUnit;
                        if (True(e.TerFont[PrevFmt].style & 256))
                            LinePos -= PixelUnit;
                        // The line positions are clamped so the lines stay inside the line's
                        // bottom, BeginY + height.
                        if ((TabFlags == 4 || True(e.TerFont[PrevFmt].style & 1048577)) && LinePos+PixelUnit > MaxLinePos)
                            LinePos = MaxLinePos - PixelUnit;
                        else if (True(e.TerFont[PrevFmt].style & 256) && LinePos+3*PixelUnit > MaxLinePos)
                            LinePos = MaxLinePos - 3*PixelUnit;
                        if (e.TabFlags == 4 || True(e.TerFont[PrevFmt].style & 265))
                            DrawShadowLine(e.PrtGr, BeginX, LinePos, BeginX+j, LinePos, pen, null);
                        if (True(e.TerFont[PrevFmt].style & 256)) {
                            LinePos += 2*PixelUnit;
                            DrawShadowLine(e.PrtGr, BeginX, LinePos, BeginX+j, LinePos, pen, null);
                        }
                        if (True(e.TerFont[PrevFmt].style & 1048576)) {
                            pen.DashPattern = new float[]{2, 2};
                            DrawShadowLine(e.PrtGr, BeginX, LinePos, BeginX+j, LinePos, pen, null);
                        }
                        pen.Dispose();
                    }
                    // TabFlags is reset and BeginX moves past the tab's width.
                    e.TabFlags = 0;
                    BeginX += j;
                }
                // The accumulators reset, and PrevFmt takes the current format for the next run.
                SegLen = PrtLen = 0;
                PixelSpace = 0;
                e.CharBoxRight = e.CharBoxLeft = false;
                PrevFmt = CurFmt;
                // Once i reaches the segment limit, at most one step to the next right-to-left
                // segment happens per flush, and its limit, position and direction are loaded.
                if (e.ScrRtl && e.pScrSeg != null && i >= LineOvershoot && e.CurScrSeg+1 < e.TotalScrSeg) {
                    e.CurScrSeg++;
                    LineOvershoot = e.pScrSeg[e.CurScrSeg].col + e.pScrSeg[e.CurScrSeg].count;
                    if (e.pScrSeg[e.CurScrSeg].IsDate)
                        BeginX = PrtBeginX + e.pScrSeg[e.CurScrSeg].x;
                    RtlTemp = e.pScrSeg[e.CurScrSeg].rtl;
                }
            } // end of Print Raw

            // SetPdfTarget is called once for each character index before that character is added,
            // with BeginX still at the pending run's start.
            if (i == len) {
                break;
            }
            else
                SetPdfTarget(gr, BeginX, BeginY+SpcBef, LineNo, i, e.PrtPage);

            // At this point SegBegin + SegLen equals i, so PrevChar is ptr[i] and serves as the
            // previous character on the next step.
            PrevChar = ptr[SegBegin+SegLen]; // next character to be printed.
            // Tab widths are not added to PrtLen; the flush handles them.
            if (PrevChar != '\t') {
                bool DoNotPrint = false;
                bool SpaceOn = false;
                j = 0;

                // CharFlags bit 1 marks a character that is not printed and starts a backward
                // comment box at the current x. If it starts the run, the text is shifted by
                // ExtraSpacePrtX.
                if (CurTabw != null && (SegBegin+SegLen) < CurTabw.CharFlagsLen &&
                    True(CurTabw.CharFlags[SegBegin+SegLen] & 1))
                    DoNotPrint = true;
                // Since && binds tighter than ||, SpaceOn is also set on the last character
                // whenever a backward comment box has been started.
                if (CurTabw != null && (SegBegin+SegLen) < CurTabw.CharFlagsLen &&
                    True(CurTabw.CharFlags[SegBegin+SegLen] & 2) ||
                        (i == len - 1 && BackwardCommentBegin != -1))
                    SpaceOn = true;

                if (DoNotPrint) {
                    BackwardCommentBegin = BeginX+PrtLen;
                    if (SegLen == 0)
                        PixelSpace = e.ExtraSpacePrtX; // Not to be printed
                }

                int ab = e.TerFont[CurFmt].ParaFID;
                bool flag = (True(e.TerFont[CurFmt].style & 128) && ab > 0 && False(e.ParaFrame[ab].flags2 & 128));
                if (!flag)
                    j += pWidth[i];

                PrtLen += j;
                // The width is reduced after PrtLen has taken the full value, so the run keeps its
                // full width. The caller's pWidth array, as passed on to PrintOneSegment, holds
                // the reduced width.
                if(DoNotPrint)
                    pWidth[i] -= (ushort)e.ExtraSpacePrtX;

                if(SpaceOn)
                    pWidth[i] -= (ushort)e.ExtraSpacePrtX;

                if (SpaceOn)
                    BackwardCommentLen = BeginX+PrtLen;
            }
            SegLen++;
        } // End of for() i = 0 ~ len
    }

    // Draw Box
    if (True(e.TextBorder & PARA_BOX)) {
        rc.left = e.BoxLeft;
        rc.right = e.BoxRight;
        if (LineNo >= 0 && e.text[LineNo].fid == 0) {
            i = 20;
            if (True(e.PfmtId[e.text[LineNo].pfmt].flags & 512))
                i += 20;
            if (True(e.PfmtId[e.text[LineNo].pfmt].flags & 256))
                i += 40;
            rc.left -= PointsToUnitX(i);
            rc.right += PointsToUnitX(i);
        }
        if (LineNo >= 0 && e.text[LineNo].cid > 0) {
            rc.right -= PointsToUnitX(1);
        }
        rc.top = BeginY+ExtLead;
        rc.bottom = BeginY+height+PointsToUnitY(1);
        // The bottom includes ExtLead unless TextBorder bit 32 is set; TextBorder and ParaShading
        // are then cleared, so the box is not drawn again unless set anew.
        if (False(e.TextBorder & 32))
            rc.bottom += ExtLead;
        e.ParaBoxColor = e.PfmtId[e.text[LineNo].pfmt].BorderColor;
        DrawParaBorder(e.PrtGr, rc, true);
        e.TextBorder = 0;
        e.ParaShading = 0;
    }

    /*---Section line---*/
    if (e.SectLine >= 0) {
        // Section line numbers count from the frame's first line on the page and are drawn at both
        // the left edge and the right edge of the frame.
        DrawSectLineNbr(gr, LineNo-e.frame[FrameNo].PageFirstLine, SectLineX, BeginY+SpcBef+ExtLead, BaseHeight, true);
        DrawSectLineNbr(gr, LineNo-e.frame[FrameNo].PageFirstLine, SectLineX+e.frame[FrameNo].width, BeginY+SpcBef+ExtLead, BaseHeight, false);
    }

    /*---Tracking Line---*/
    if (True(e.text[LineNo].flags2 & 192))
        DrawTrackingLine(gr, SectLineX, BeginY+SpcBef, height);
    if (True(e.text[LineNo].flags2 & 2048))
        DrawLeftLine(gr, SectLineX, BeginY+SpcBef, height);

    // These shared flags are cleared so that later drawing does not see state left over from this
    // line.
    e.CharBoxRight = e.CharBoxLeft = false;
    e.CommentEnd = e.CommentBegin = false;

    // The segment table is dropped only in the mode where it was built at the start.
    if (False(e.TerOpFlags2 & 8)) {
        e.pScrSeg = null;
        e.ScrRtl = false;
    }
    // The method returns true on every path.
    return true;
}
}
}
