/*
 * Writes a paragraph's formatting to an RTF stream as control words, emitting only what differs
 * from the previous paragraph's format. WriteRtfParaFmt reads both formats from e.PfmtId and cell
 * and frame data from e.cell and e.ParaFrame. It then decides whether a full \pard reset is
 * needed; after a reset it sets the Prev values back to defaults, so every later comparison
 * rewrites each non-default new value. Frame entry and exit, table rows and nesting are handled
 * before the per-property controls are written. When revision data is present,
 * WriteRtfOldTrackPara writes an \*\oldpprops group holding the paragraph's original properties.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CalvoTia.TE
{
    partial class CRtfw : COp
    {
        /// <summary>
        /// Returns false as soon as a checked write fails. It returns true without writing anything
        /// when either format index is at or past e.TotalPfmts, or when NewPfmt is negative. A
        /// PrevPfmt of 0 leaves every Prev value at its default, so each non-default New value gets
        /// written.
        /// </summary>
        internal bool WriteRtfParaFmt(tc.ClsRtfOut rtf, int NewPfmt, int PrevPfmt, int NewCell, int PrevCell, int NewFID, int PrevFID, int line)
        {
            // PrevPfmt - the paragraph format used in the previous paragraph 
            int ColorIndex, NewLeftIndent;
            // These defaults match the values assigned after a frame change or \pard reset below,
            // so "no previous format" compares the same way as "just reset".
            int PrevLeftIndent = 0;
            int NewRightIndent;
            int PrevRightIndent = 0;
            int NewFirstIndent;
            int PrevFirstIndent = 0;
            int NewTabId;
            int PrevTabId = 0;
            int NewBltId;
            int PrevBltId = 0;

            int NewFlags;
            int PrevFlags = 0;
            int ParaFlagMask, StyleFlagMask, NewCellId;
            int PrevCellId = 0;
            int NewRow;
            int PrevRow = 0;
            int NewShading;
            int PrevShading = 0;
            int NewFrameId;
            int PrevFrameId = 0;
            int NewSpaceBefore;
            int PrevSpaceBefore = 0;
            int NewSpaceAfter;
            int PrevSpaceAfter = 0;
            int NewSpaceBetween;
            int PrevSpaceBetween = 0;
            int NewLineSpacing;
            int PrevLineSpacing = 0;
            int NewStyId;
            int PrevStyId = 0;
            int NewPflags;
            int PrevPflags = 0;
            int NewFlow;
            int PrevFlow = 0;
            int NewLevel;
            int PrevLevel = 0;
            int NewAuxId;
            int PrevAuxId = 0;
            int NewOutline;
            // -1 means no outline level; \outlinelevel is only written for a new level of 0 or
            // more.
            int PrevOutline = -1;
            System.Drawing.Color NewBkColor;
            System.Drawing.Color PrevBkColor = tc.CLR_WHITE;
            System.Drawing.Color NewBorderColor;
            System.Drawing.Color PrevBorderColor = tc.CLR_AUTO;
            bool result;
            bool ParaReset = false;
            bool ResetFont = false;
            bool TableEnd = false;
            int NewFmtRev;
            int PrevFmtRev = 0;
            tc.ClsDateTime NewFmtTime = null;
            tc.ClsDateTime PrevFmtTime = null;
            int NewOrigPara;
            int PrevOrigPara = 0;
            bool WriteOldPara = false;

            int NewSpaceLeft;
            int PrevSpaceLeft = 0;
            int NewSpaceRight;
            int PrevSpaceRight = 0;
            int NewSpaceTop;
            int PrevSpaceTop = 0;
            int NewSpaceBot;
            int PrevSpaceBot = 0;
            int NewBorderWidth;
            int PrevBorderWidth = 0;
            int NewVAlign;
            int PrevVAlign = 0;

            // Range guard on both format indices; neither the cell nor the frame index is checked
            // here.
            if (PrevPfmt >= e.TotalPfmts || NewPfmt >= e.TotalPfmts) return true;
            else if (NewPfmt < 0) return true;

            // Initialize format
            if (PrevPfmt > 0)
            {
                PrevLeftIndent = e.PfmtId[PrevPfmt].LeftIndentTwips;
                PrevRightIndent = e.PfmtId[PrevPfmt].RightIndentTwips;
                PrevFirstIndent = e.PfmtId[PrevPfmt].FirstIndentTwips;

                PrevFlags = e.PfmtId[PrevPfmt].flags;
                // When the paragraph is in both a frame and a cell, PARA_BOX is cleared so the box
                // bit takes no part in comparisons. The same clearing is applied to NewFlags, so
                // both sides compare alike. PAGE_HDR_FTR is always cleared, so that bit never
                // causes output.
                if (True(PrevFID) && True(PrevCell)) tc.ResetUintFlag(ref PrevFlags, PARA_BOX);
                tc.ResetUintFlag(ref PrevFlags, PAGE_HDR_FTR);

                PrevTabId = e.PfmtId[PrevPfmt].TabId;
                PrevBltId = e.PfmtId[PrevPfmt].BltId;
                PrevShading = e.PfmtId[PrevPfmt].shading;

                PrevStyId = e.PfmtId[PrevPfmt].StyId;
                PrevSpaceBefore = e.PfmtId[PrevPfmt].SpaceBefore;
                PrevSpaceAfter = e.PfmtId[PrevPfmt].SpaceAfter;
                PrevSpaceBetween = e.PfmtId[PrevPfmt].SpaceBetween;
                PrevLineSpacing = e.PfmtId[PrevPfmt].LineSpacing;
                PrevVAlign = e.PfmtId[PrevPfmt].TextVAlign;

                PrevBkColor = e.PfmtId[PrevPfmt].BkColor;
                PrevBorderColor = e.PfmtId[PrevPfmt].BorderColor;
                PrevFlow = e.PfmtId[PrevPfmt].flow;
                PrevPflags = e.PfmtId[PrevPfmt].pflags & PFLAG_STYLES;

                PrevAuxId = e.PfmtId[PrevPfmt].AuxId;

                PrevFmtRev = e.PfmtId[PrevPfmt].FmtRev;
                // The time is taken through Copy(), or null when absent, and later compared with
                // ClsDateTime.Same.
                PrevFmtTime = (e.PfmtId[PrevPfmt].FmtTime == null) ? null : e.PfmtId[PrevPfmt].FmtTime.Copy();
                PrevOrigPara = e.PfmtId[PrevPfmt].FmtOrigPara;
                PrevOutline = e.PfmtId[PrevPfmt].OutlineLevel;
                // A border space counts only when its flag bit is set (64 left, 128 right, 16 top,
                // 32 bottom), and the width counts only when PARA_BOX is set. A stored space whose
                // bit is clear compares as 0.
                PrevSpaceLeft = True(PrevFlags & 64) ? e.PfmtId[PrevPfmt].BorderSpaceLeft : 0;
                PrevSpaceRight = True(PrevFlags & 128) ? e.PfmtId[PrevPfmt].BorderSpaceRight : 0;
                PrevSpaceTop = True(PrevFlags & 16) ? e.PfmtId[PrevPfmt].BorderSpaceTop : 0;
                PrevSpaceBot = True(PrevFlags & 32) ? e.PfmtId[PrevPfmt].BorderSpaceBot : 0;
                PrevBorderWidth = True(PrevFlags & PARA_BOX) ? e.PfmtId[PrevPfmt].BorderWidth : 0;
            }
            // Cell and frame come from the arguments, not from the format, so they are read even
            // when PrevPfmt is 0.
            PrevCellId = PrevCell;
            PrevRow = e.cell[PrevCellId].row;
            PrevLevel = e.cell[PrevCell].level;
            PrevFrameId = PrevFID;

            NewLeftIndent = e.PfmtId[NewPfmt].LeftIndentTwips;
            NewRightIndent = e.PfmtId[NewPfmt].RightIndentTwips;
            NewFirstIndent = e.PfmtId[NewPfmt].FirstIndentTwips;

            NewFlags = e.PfmtId[NewPfmt].flags;
            if (True(NewFID) && True(NewCell)) tc.ResetUintFlag(ref NewFlags, PARA_BOX);
            tc.ResetUintFlag(ref NewFlags, PAGE_HDR_FTR);

            NewTabId = e.PfmtId[NewPfmt].TabId;
            NewBltId = e.PfmtId[NewPfmt].BltId;
            NewCellId = NewCell;
            NewRow = e.cell[NewCellId].row;
            NewShading = e.PfmtId[NewPfmt].shading;
            NewFrameId = NewFID;

            NewStyId = e.PfmtId[NewPfmt].StyId;
            NewSpaceBefore = e.PfmtId[NewPfmt].SpaceBefore;
            NewSpaceAfter = e.PfmtId[NewPfmt].SpaceAfter;
            NewSpaceBetween = e.PfmtId[NewPfmt].SpaceBetween;
            NewLineSpacing = e.PfmtId[NewPfmt].LineSpacing;
            NewVAlign = e.PfmtId[NewPfmt].TextVAlign;

            NewBkColor = e.PfmtId[NewPfmt].BkColor;
            NewBorderColor = e.PfmtId[NewPfmt].BorderColor;
            NewFlow = e.PfmtId[NewPfmt].flow;
            NewPflags = e.PfmtId[NewPfmt].pflags & PFLAG_STYLES;
            NewAuxId = e.PfmtId[NewPfmt].AuxId;

            NewFmtRev = e.PfmtId[NewPfmt].FmtRev;
            NewFmtTime = (e.PfmtId[NewPfmt].FmtTime == null) ? null : e.PfmtId[NewPfmt].FmtTime.Copy();
            NewOrigPara = e.PfmtId[NewPfmt].FmtOrigPara;
            NewOutline = e.PfmtId[NewPfmt].OutlineLevel;
            NewSpaceLeft = True(NewFlags & 64) ? e.PfmtId[NewPfmt].BorderSpaceLeft : 0;
            NewSpaceRight = True(NewFlags & 128) ? e.PfmtId[NewPfmt].BorderSpaceRight : 0;
            NewSpaceTop = True(NewFlags & 16) ? e.PfmtId[NewPfmt].BorderSpaceTop : 0;
            NewSpaceBot = True(NewFlags & 32) ? e.PfmtId[NewPfmt].BorderSpaceBot : 0;
            NewBorderWidth = True(NewFlags & PARA_BOX) ? e.PfmtId[NewPfmt].BorderWidth : 0;

            NewLevel = e.cell[NewCell].level;

            // A change in nesting level flushes the pending output line before any row or table
            // controls are written.
            if (NewLevel != PrevLevel) FlushRtfLine(rtf);

            // When leaving a frame whose flags have bit 128 set, its object tail is written;
            // failure aborts the whole call.
            if (PrevFrameId > 0 && PrevFrameId != NewFrameId)
            {
                if (True(e.ParaFrame[PrevFrameId].flags & 128))
                    if (!WritePfObjectTail(rtf, PrevFID)) return false; // Write paraframe object picture control
            }
            // When entering a new frame, either the object info or the frame dimensions are
            // written. The Prev values are then set to defaults and ParaReset is set, so style,
            // tab, border and every non-default property are written again for the framed
            // paragraph.
            if (NewFrameId != PrevFrameId && NewFrameId > 0)
            {
                if (True(e.ParaFrame[NewFrameId].flags & PARA_FRAME_OBJECT)) WriteRtfDoInfo(rtf, NewFrameId, NewFlags, NewFID);
                else WriteRtfFrameInfo(rtf, NewFrameId); // Write paraframe dimensions
                PrevBltId = PrevTabId = PrevFirstIndent = PrevRightIndent = PrevLeftIndent = 0;
                PrevLineSpacing = PrevSpaceBetween = PrevSpaceAfter = PrevSpaceBefore = 0;
                PrevFlags = PrevPflags = PrevStyId = 0;
                PrevBkColor = System.Drawing.Color.White;
                PrevBorderColor = tc.CLR_AUTO;
                PrevFlow = 0;
                PrevOutline = -1;
                PrevSpaceLeft = PrevSpaceRight = PrevSpaceTop = PrevSpaceBot = PrevBorderWidth = 0;
                PrevVAlign = 0;
                ParaReset = true;
            }
            // Row handling runs only when the row number changes between the two cells.
            if (NewRow != PrevRow) // Write row/header/footer 
            {
                int parent = e.cell[NewCell].ParentCell;
                int ParentRow = e.cell[parent].row;

                // A nested previous row is closed with WriteRtfRow(PrevCell). This happens only if
                // its level is deeper than RtfInitLevel, it is not the new cell's parent row, and
                // the previous line's info has bit 32 set.
                if (PrevLevel > e.RtfInitLevel && PrevRow != ParentRow)
                {
                    if (line > 0 && LineInfo(line - 1, 32))
                        WriteRtfRow(rtf, 0, PrevCell, PrevLevel, line);
                }
                // A new row at the initial nesting level gets its row definition written and marks
                // the output as being inside a table.
                if (NewLevel == e.RtfInitLevel && NewRow > 0) // New row 
                {
                    WriteRtfRow(rtf, NewCell, 0, PrevLevel, line);
                    e.RtfInTable = true;
                }
            }
            // A fully default new format outside any frame or cell needs only \pard. The method
            // returns right away, so style, aux id and revision controls are skipped.
            if (NewLeftIndent == 0 && NewRightIndent == 0 && NewFirstIndent == 0 && NewFlags == 0 && NewTabId == 0 && NewCellId == 0 && NewShading == 0 && NewFrameId == 0 &&
                PrevFrameId == 0 && NewSpaceBefore == 0 && NewSpaceAfter == 0 && NewSpaceBetween == 0 && NewLineSpacing == 0 && NewStyId == 0 && NewFlow == 0 && NewPflags == 0
                && IsSameColor(NewBkColor, tc.CLR_WHITE) && NewFmtRev == 0 && NewOutline == -1 &&
                NewSpaceLeft == 0 && NewSpaceRight == 0 && NewSpaceTop == 0 && NewSpaceBot == 0 && NewBorderWidth == 0 && NewVAlign == 0)
            {
                return WriteRtfControl(rtf, "pard");
            }
            // A change in flag bits selected by ParaFlagMask, or in pflag bits under
            // StyleFlagMask, forces a reset. Changes outside these masks do not force one on their
            // own.
            ParaFlagMask = 1098748;
            StyleFlagMask = ID_BLOCK_MOVE;
            TableEnd = (line > 0 && line < e.TotalLines && True(e.text[line - 1].tabw) && True(e.text[line - 1].tabw.type & 2));
            // Any listed difference forces \pard. A right-to-left flow (2) always forces it, and
            // so does bit 2097152 in rtf.flags, for every paragraph.
            if (NewCellId != PrevCellId || NewTabId != PrevTabId || NewBltId != PrevBltId || NewFrameId != PrevFrameId || NewStyId != PrevStyId || ((PrevFlow != 0) && (NewFlow == 0)) ||
               ((NewFlags & ParaFlagMask) != (PrevFlags & ParaFlagMask)) || ((NewPflags & StyleFlagMask) != (PrevPflags & StyleFlagMask)) ||
               ((NewFlags & LFLAG_FHDR_FFTR) != (PrevFlags & LFLAG_FHDR_FFTR))
                || TableEnd || NewFmtRev != PrevFmtRev || !tc.ClsDateTime.Same(NewFmtTime, PrevFmtTime) || NewOrigPara != PrevOrigPara
                || NewOutline != PrevOutline || !IsSameColor(NewBkColor, PrevBkColor) || NewSpaceLeft != PrevSpaceLeft || NewSpaceRight != PrevSpaceRight ||
                NewSpaceTop != PrevSpaceTop || NewSpaceBot != PrevSpaceBot || NewBorderWidth != PrevBorderWidth || NewVAlign != PrevVAlign || NewFlow == 2 || True(rtf.flags & 2097152))
            {
                // \pard clears table membership, so \intbl is restated for cells at or below the
                // initial level. \itap gives the depth, for example NewLevel 2 with RtfInitLevel 0
                // writes \itap3. It is written only when NewLevel is deeper than RtfInitLevel.
                WriteRtfControl(rtf, "pard");
                if (False(e.ParaFrame[NewFrameId].flags & PARA_FRAME_OBJECT)) WriteRtfFrameInfo(rtf, NewFrameId); // Write paraframe dimensions
                if (NewCellId > 0 && e.cell[NewCellId].level >= e.RtfInitLevel)
                {
                    WriteRtfControl(rtf, "intbl");
                    if (NewLevel > e.RtfInitLevel) WriteRtfControl(rtf, "itap", 1, NewLevel - e.RtfInitLevel + 1);
                }
                // The Prev values are reset to mirror the state after \pard. PrevAuxId, PrevCellId
                // and PrevFrameId are kept; the aux id is still rewritten through ParaReset.
                PrevBltId = PrevTabId = PrevFirstIndent = PrevRightIndent = PrevLeftIndent = 0;
                PrevLineSpacing = PrevSpaceBetween = PrevSpaceAfter = PrevSpaceBefore = 0;
                PrevFlags = PrevPflags = PrevStyId = PrevShading = 0;
                PrevFlow = 0;
                PrevBkColor = tc.CLR_WHITE;
                PrevBorderColor = tc.CLR_AUTO;
                PrevOutline = -1;
                PrevSpaceLeft = PrevSpaceRight = PrevSpaceTop = PrevSpaceBot = PrevBorderWidth = 0;
                PrevVAlign = 0;
                ParaReset = true;
            }

            // The aux id is only written when not in HTML mode, either on change or after any
            // reset.
            if ((NewAuxId != PrevAuxId || ParaReset) && !e.HtmlMode && !WriteRtfControl(rtf, "ssparaaux", 1, NewAuxId)) return false;

            if (NewStyId != PrevStyId || ParaReset)
            {
                bool WriteStyle = true;
                // Bit 1 of TerFlags2 suppresses style numbers inside table cells.
                if (True(e.TerFlags2 & 1) && NewCellId > 0) WriteStyle = false;
                if (WriteStyle && !WriteRtfControl(rtf, "s", 1, NewStyId)) return false;
            }
            // After a tab definition is written, the listed Prev values are zeroed. The following
            // checks therefore rewrite bullets, indents, spacing and alignment; shading, outline
            // and pflags are not zeroed here.
            if (NewTabId != PrevTabId || ParaReset)
            {
                if (!WriteRtfTab(rtf, NewTabId)) return false;
                PrevBltId = PrevRightIndent = PrevLeftIndent = PrevFirstIndent = 0;
                PrevLineSpacing = PrevSpaceBetween = PrevSpaceAfter = PrevSpaceBefore = 0;
                PrevFlags = PrevFlags = 0;
                PrevFlow = 0;
                PrevBkColor = tc.CLR_WHITE;
                PrevBorderColor = tc.CLR_AUTO;
                PrevBorderWidth = 0;
                PrevVAlign = 0;
            }
            // The bullet is written when bit 8 is newly set or after a reset. A bullet id change
            // alone already forced a reset at the check above.
            if (True(NewFlags & 8) && (ParaReset || False(PrevFlags & 8)))
            {
                if (!WriteRtfBullet(rtf, NewBltId, line)) return false;
            }
            // With no bit of 66544 set, the border color is treated as auto, so a stored color
            // without a border never triggers output.
            if (False(NewFlags & 66544)) NewBorderColor = tc.CLR_AUTO;
            if (False(PrevFlags & 66544)) PrevBorderColor = tc.CLR_AUTO;
            // This compares only whether any border bit is set on each side, plus the colors.
            if (ParaReset || True(NewFlags & 66544) != True(PrevFlags & 66544)
               || !IsSameColor(NewBorderColor, PrevBorderColor))
            {
                // Bit 268435456 of TerFlags5 suppresses border output, but the Prev values below
                // are still zeroed.
                if (False(e.TerFlags5 & 268435456)
                    && !WriteRtfParaBorder(rtf, NewFlags, NewBorderColor, NewFrameId, NewSpaceLeft, NewSpaceRight, NewSpaceTop, NewSpaceBot, NewBorderWidth))
                    return false;
                // Zeroing flags and indents here makes the indent and alignment checks below write
                // their values again after the border.
                PrevFlags = PrevRightIndent = PrevLeftIndent = PrevFirstIndent = 0;
                PrevPflags = 0;
                PrevFlow = 0;
            }
            if (NewFirstIndent != PrevFirstIndent)
            {
                if (!WriteRtfControl(rtf, "fi", 1, NewFirstIndent)) return false;
            }
            if (NewLeftIndent != PrevLeftIndent)
            {
                if (!WriteRtfControl(rtf, "li", 1, NewLeftIndent)) return false;
            }
            if (NewRightIndent != PrevRightIndent)
            {
                if (!WriteRtfControl(rtf, "ri", 1, NewRightIndent)) return false;
            }
            if (NewSpaceBefore != PrevSpaceBefore)
            {
                // An explicit \sb is skipped when auto space-before (bit 131072) is on; that case
                // is written further down as \sb100\sbauto1.
                if (False(NewFlags & 131072) && !WriteRtfControl(rtf, "sb", 1, NewSpaceBefore)) return false;
            }
            if (NewSpaceAfter != PrevSpaceAfter)
            {
                if (False(NewFlags & 262144) && !WriteRtfControl(rtf, "sa", 1, NewSpaceAfter)) return false;
            }
            // An exact SpaceBetween change takes precedence. LineSpacing is only compared when
            // SpaceBetween is unchanged.
            if (NewSpaceBetween != PrevSpaceBetween)
            {
                if (!WriteRtfControl(rtf, "sl", 1, NewSpaceBetween)) return false;
            }
            else if (NewLineSpacing != PrevLineSpacing)
            {
                // LineSpacing is a percentage above single spacing, written as a multiple of 240.
                // For example, 50 gives MulDiv(50,240,100)+240 = 360, and with \slmult1 that is
                // 1.5 lines.
                if (!WriteRtfControl(rtf, "sl", 1, MulDiv(NewLineSpacing, 240, 100) + 240)) return false;
                if (!WriteRtfControl(rtf, "slmult", 1, 1)) return false;
            }
            // TextVAlign values 0 to 3 map to \faroman, \fahang, \favar and \facenter. Any other
            // value writes nothing.
            if (NewVAlign != PrevVAlign)
            {
                if (NewVAlign == 1 && !WriteRtfControl(rtf, "fahang", 1, 1)) return false;
                if (NewVAlign == 2 && !WriteRtfControl(rtf, "favar", 1, 1)) return false;
                if (NewVAlign == 3 && !WriteRtfControl(rtf, "facenter", 1, 1)) return false;
                if (NewVAlign == 0 && !WriteRtfControl(rtf, "faroman", 1, 1)) return false;
            }
            // Flow 2 writes \rtlpar and 1 writes \ltrpar; a flow of 0 writes nothing.
            if (NewFlow != PrevFlow)
            {
                if (NewFlow == 2 && !WriteRtfControl(rtf, "rtlpar", 0, 0)) return false;
                if (NewFlow == 1 && !WriteRtfControl(rtf, "ltrpar", 0, 0)) return false;
            }
            // Alignment is chosen by priority: bit 2 right, then bit 1 center, then bit 2048
            // justified (\qd instead of \qj when bit 2097152 is set), else left. Left applies when
            // bit 1024 is set or none of those three bits (2051 = 2048+2+1) are set. Each is
            // rewritten when the flow changed too.
            if (True(NewFlags & 2))
            {
                if (False(PrevFlags & 2) || PrevFlow != NewFlow)
                {
                    result = WriteRtfControl(rtf, "qr");
                    if (!result) return false;
                }
            }
            else if (True(NewFlags & 1))
            {
                if (False(PrevFlags & 1) || PrevFlow != NewFlow)
                {
                    result = WriteRtfControl(rtf, "qc");
                    if (!result) return false;
                }
            }
            else if (True(NewFlags & 2048))
            {
                if (False(PrevFlags & 2048) || (NewFlags & 2097152) != (PrevFlags & 2097152) || PrevFlow != NewFlow)
                {
                    if (True(NewFlags & 2097152)) result = WriteRtfControl(rtf, "qd");
                    else result = WriteRtfControl(rtf, "qj");
                    if (!result) return false;
                }
            }
            else if (True(NewFlags & 1024) || False(NewFlags & 2051))
            {
                if (False(PrevFlags & 1024) || True(PrevFlags & 2051) || PrevFlow != NewFlow)
                {
                    result = WriteRtfControl(rtf, "ql");
                    if (!result) return false;
                }
            }
            // Bit 4 gives double spacing (\sl480\slmult1), and clearing it writes \sl0. This only
            // applies when neither explicit spacing value changed, so it never overrides the
            // controls written above. The first write's result is overwritten by the second.
            if (True(NewFlags & 4) != True(PrevFlags & 4) && NewSpaceBetween == PrevSpaceBetween && NewLineSpacing == PrevLineSpacing)
            {
                if (True(NewFlags & 4))
                {
                    result = WriteRtfControl(rtf, "sl", 1, 240 * 2);
                    result = WriteRtfControl(rtf, "slmult", 1, 1);
                }
                else result = WriteRtfControl(rtf, "sl", 1, 0);
                if (!result) return false;
            }
            // These flags are written only when newly set, and their write results are not
            // checked. Nothing here writes an off form, so turning one off depends on a preceding
            // \pard.
            if (True(NewFlags & 1048576) && False(PrevFlags & 1048576))
            {
                result = WriteRtfControl(rtf, "contextualspace");
            }
            if (True(NewFlags & 16384) && False(PrevFlags & 16384))
            {
                result = WriteRtfControl(rtf, "keep");
            }
            if (True(NewFlags & 32768) && False(PrevFlags & 32768))
            {
                result = WriteRtfControl(rtf, "keepn");
            }
            if (True(NewFlags & 131072) && False(PrevFlags & 131072))
            {
                // Auto space-before is written as a nominal \sb100 followed by \sbauto1; the
                // ternary is always 1 inside this branch.
                WriteRtfControl(rtf, "sb", 1, 100);
                result = WriteRtfControl(rtf, "sbauto", 1, True(NewFlags & 131072) ? 1 : 0);
            }
            if (True(NewFlags & 262144) && False(PrevFlags & 262144))
            {
                WriteRtfControl(rtf, "sa", 1, 100);
                result = WriteRtfControl(rtf, "saauto", 1, True(NewFlags & 262144) ? 1 : 0);
            }
            // NewPflags and PrevPflags were masked with PFLAG_STYLES when read, so only those bits
            // can reach these checks.
            if (True(NewPflags & 32) && False(PrevPflags & 32))
            {
                result = WriteRtfControl(rtf, "widctlpar");
            }
            if (True(NewPflags & 512) && False(PrevPflags & 512))
            {
                result = WriteRtfControl(rtf, "nosnaplinegrid");
            }
            if (True(NewPflags & 16) && False(PrevPflags & 16))
            {
                result = WriteRtfControl(rtf, "ssparnw");
            }
            if (True(NewPflags & 64) && False(PrevPflags & 64))
            {
                result = WriteRtfControl(rtf, "pagebb");
            }
            if (NewOutline != PrevOutline && NewOutline >= 0)
            {
                if (!WriteRtfControl(rtf, "outlinelevel", 1, NewOutline)) return false;
                // An outline level or shading change sets ResetFont, so the next character-format
                // control is written even if unchanged.
                ResetFont = true;
            }
            if (NewShading != PrevShading)
            {
                if (!WriteRtfControl(rtf, "shading", 1, NewShading)) return false;
                ResetFont = true;
            }
            // The background color's index comes from a linear search of the RTF color table,
            // falling back to 0 when it is not found. For example, a color stored at index 3
            // writes \cbpat3.
            if (NewBkColor != PrevBkColor)
            {
                for (ColorIndex = 0; ColorIndex < rtf.TotalColors; ColorIndex++)
                    if (IsSameColor(rtf.color[ColorIndex].color, NewBkColor)) break;
                if (ColorIndex == rtf.TotalColors) ColorIndex = 0;
                if (!WriteRtfControl(rtf, "cbpat", 1, ColorIndex)) return false;
            }
            // Revision data is compared by reviser, time and original-format index.
            if (NewFmtRev != PrevFmtRev || !tc.ClsDateTime.Same(NewFmtTime, PrevFmtTime) || NewOrigPara != PrevOrigPara)
            {
                // Revision controls are written when rtf.output is below 2, or when change
                // tracking is off.
                if (rtf.output < 2 || !e.TrackChanges)
                {
                    if (NewFmtRev != 0)
                    {
                        // The pending line is flushed before \prauth and \prdate, and WriteOldPara
                        // is set so the original properties group follows.
                        FlushRtfLine(rtf);
                        if (!WriteRtfControl(rtf, "prauth", 1, NewFmtRev)) return false;
                        if (!WriteRtfControl(rtf, "prdate", 1, (int)GetRtfTrackingTime(NewFmtTime))) return false;
                        WriteOldPara = true;
                    }
                }
            }
            if (WriteOldPara)
                if (!WriteRtfOldTrackPara(rtf, NewPfmt, line)) return false;

            if (ResetFont) ResetRtfFont(rtf); // To force writing of next control
            return true;
        }
        /// <summary>
        /// Writes an {\*\oldpprops\pard ...} group with the properties of the paragraph's original
        /// format (FmtOrigPara), each compared against the current format CurPara. Because the
        /// group starts from \pard, a value is written whenever it is non-zero on either side.
        /// Returns false on a failed checked write.
        /// </summary>
        internal bool WriteRtfOldTrackPara(tc.ClsRtfOut rtf, int CurPara, int line)
        {
            // Save formatting command
            int ColorIndex;
            int OrigPara = e.PfmtId[CurPara].FmtOrigPara;
            bool result = false;
            int AlignMask;
            int OrigFlags = e.PfmtId[OrigPara].flags;
            int OrigLeftIndent = e.PfmtId[OrigPara].LeftIndentTwips;
            int OrigRightIndent = e.PfmtId[OrigPara].RightIndentTwips;
            int OrigFirstIndent = e.PfmtId[OrigPara].FirstIndentTwips;
            int OrigTabId = e.PfmtId[OrigPara].TabId;
            int OrigBltId = e.PfmtId[OrigPara].BltId;
            int OrigShading = e.PfmtId[OrigPara].shading;
            int OrigSpaceBefore = e.PfmtId[OrigPara].SpaceBefore;
            int OrigSpaceAfter = e.PfmtId[OrigPara].SpaceAfter;
            int OrigSpaceBetween = e.PfmtId[OrigPara].SpaceBetween;
            int OrigLineSpacing = e.PfmtId[OrigPara].LineSpacing;
            int OrigFlow = e.PfmtId[OrigPara].flow;

            int OrigPflags = e.PfmtId[OrigPara].pflags;
            int OrigAuxId = e.PfmtId[OrigPara].AuxId;

            System.Drawing.Color OrigBkColor = e.PfmtId[OrigPara].BkColor;
            System.Drawing.Color OrigBorderColor = e.PfmtId[OrigPara].BorderColor;

            int CurFlags = e.PfmtId[CurPara].flags;
            int CurLeftIndent = e.PfmtId[CurPara].LeftIndentTwips;
            int CurRightIndent = e.PfmtId[CurPara].RightIndentTwips;
            int CurFirstIndent = e.PfmtId[CurPara].FirstIndentTwips;
            int CurTabId = e.PfmtId[CurPara].TabId;
            int CurBltId = e.PfmtId[CurPara].BltId;
            int CurShading = e.PfmtId[CurPara].shading;
            int CurSpaceBefore = e.PfmtId[CurPara].SpaceBefore;
            int CurSpaceAfter = e.PfmtId[CurPara].SpaceAfter;
            int CurSpaceBetween = e.PfmtId[CurPara].SpaceBetween;
            int CurLineSpacing = e.PfmtId[CurPara].LineSpacing;
            int CurFlow = e.PfmtId[CurPara].flow;

            int CurPflags = e.PfmtId[CurPara].pflags;
            int CurAuxId = e.PfmtId[CurPara].AuxId;

            System.Drawing.Color CurBkColor = e.PfmtId[CurPara].BkColor;
            System.Drawing.Color CurBorderColor = e.PfmtId[CurPara].BorderColor;

            // The \* destination and \pard make the group self-contained, starting from default
            // paragraph properties; EndRtfGroup below closes it.
            if (!BeginRtfGroup(rtf)) return false;
            if (!WriteRtfControl(rtf, "*", 0, 0)) return false;
            if (!WriteRtfControl(rtf, "oldpprops", 0, 0)) return false;
            if (!WriteRtfControl(rtf, "pard", 0, 0)) return false;

            // The original tab set is written only when its id differs from the current one.
            if (e.PfmtId[CurPara].TabId != e.PfmtId[OrigPara].TabId)
            {
                if (!WriteRtfTab(rtf, e.PfmtId[OrigPara].TabId)) return false;
            }
            // The original bullet is written only when the original has bit 8 set and its bullet
            // id differs.
            if (True(OrigFlags & 8) && e.PfmtId[OrigPara].BltId != e.PfmtId[CurPara].BltId)
            {
                if (!WriteRtfBullet(rtf, e.PfmtId[OrigPara].BltId, line)) return false;
            }
            if (False(OrigFlags & 66544)) OrigBorderColor = tc.CLR_AUTO;
            if (False(CurFlags & 66544)) CurBorderColor = tc.CLR_AUTO;
            // Borders are written when the border bits or colors differ, or whenever the current
            // format has a border. The original flags and color are used, together with the
            // current format's spacing and width and frame 0.
            if ((OrigFlags & 66544) != (CurFlags & 66544)
                || !IsSameColor(OrigBorderColor, CurBorderColor)
                || True(CurFlags & 66544))
            {
                if (False(e.TerFlags5 & 268435456)
                    && !WriteRtfParaBorder(rtf, OrigFlags, OrigBorderColor, 0, e.PfmtId[CurPara].BorderSpaceLeft, e.PfmtId[CurPara].BorderSpaceRight, e.PfmtId[CurPara].BorderSpaceTop, e.PfmtId[CurPara].BorderSpaceBot, e.PfmtId[CurPara].BorderWidth))
                    return false;
                // Zeroing the Cur values after a border write turns the checks below into
                // "original value differs from zero".
                CurFlags = CurLeftIndent = CurRightIndent = CurFirstIndent = 0;
                CurFlow = CurPflags = CurFlags = 0;
            }
            // Each value is written when the current value is non-zero or the two differ, so it is
            // written whenever either side is non-zero.
            if (CurFirstIndent != 0 || OrigFirstIndent != CurFirstIndent) { if (!WriteRtfControl(rtf, "fi", 1, OrigFirstIndent)) return false; }
            if (CurLeftIndent != 0 || OrigLeftIndent != CurLeftIndent) { if (!WriteRtfControl(rtf, "li", 1, OrigLeftIndent)) return false; }
            if (CurRightIndent != 0 || OrigRightIndent != CurRightIndent) { if (!WriteRtfControl(rtf, "ri", 1, OrigRightIndent)) return false; }
            if (CurSpaceBefore != 0 || OrigSpaceBefore != CurSpaceBefore) { if (!WriteRtfControl(rtf, "sb", 1, OrigSpaceBefore)) return false; }
            if (CurSpaceAfter != 0 || OrigSpaceAfter != CurSpaceAfter) { if (!WriteRtfControl(rtf, "sa", 1, OrigSpaceAfter)) return false; }
            // Here LineSpacing is checked before SpaceBetween, the reverse of the order in
            // WriteRtfParaFmt; the same percentage-to-240ths conversion is used.
            if (CurLineSpacing != 0 || OrigLineSpacing != CurLineSpacing)
            {
                if (!WriteRtfControl(rtf, "sl", 1, MulDiv(OrigLineSpacing, 240, 100) + 240)) return false;
                if (!WriteRtfControl(rtf, "slmult", 1, 1)) return false;
            }
            else if (CurSpaceBetween != 0 || OrigSpaceBetween != CurSpaceBetween) { if (!WriteRtfControl(rtf, "sl", 1, OrigSpaceBetween)) return false; }
            // Flow is skipped only when both sides are 1. Otherwise the original flow writes
            // \rtlpar for 2 or \ltrpar for 1, and nothing for 0.
            if (CurFlow != 1 || OrigFlow != CurFlow)
            {
                if (OrigFlow == 2 && !WriteRtfControl(rtf, "rtlpar", 0, 0)) return false;
                if (OrigFlow == 1 && !WriteRtfControl(rtf, "ltrpar", 0, 0)) return false;
            }
            // 3075 is 2048+1024+2+1, the justified, left, right and center bits used by the chain
            // below.
            AlignMask = 3075;
            // Alignment is restated when the current format has a non-left alignment bit or the
            // aligned bits differ. It follows the same priority as WriteRtfParaFmt, and these
            // write results are not checked.
            if (True(CurFlags & 2051) ||
                (OrigFlags & AlignMask) != (CurFlags & AlignMask))
            {
                if (True(OrigFlags & 2)) WriteRtfControl(rtf, "qr");
                else if (True(OrigFlags & 1)) WriteRtfControl(rtf, "qc");
                else if (True(OrigFlags & 2048))
                {
                    if (True(OrigFlags & 2097152)) WriteRtfControl(rtf, "qd");
                    else WriteRtfControl(rtf, "qj");
                }
                else WriteRtfControl(rtf, "ql");
            }
            // Double spacing is restated when bit 4 differs, or when it is set and the explicit
            // spacing values match.
            if ((OrigFlags & 4) != (CurFlags & 4) || (True(CurFlags & 4) && (OrigSpaceBetween == CurSpaceBetween && OrigLineSpacing == CurLineSpacing)))
            {
                if (True(OrigFlags & 4))
                {
                    result = WriteRtfControl(rtf, "sl", 1, 240 * 2);
                    result = WriteRtfControl(rtf, "slmult", 1, 1);
                }
                else result = WriteRtfControl(rtf, "sl", 1, 0);
                if (!result) return false;
            }
            // Inside the group every flag set in the original is written, regardless of the
            // current format, because the group starts from \pard.
            if (True(OrigFlags & 1048576))
            {
                result = WriteRtfControl(rtf, "contextualspace");
            }
            if (True(OrigFlags & 16384))
            {
                result = WriteRtfControl(rtf, "keep");
            }
            if (True(OrigFlags & 32768))
            {
                result = WriteRtfControl(rtf, "keepn");
            }
            if (True(OrigFlags & 131072))
            {
                WriteRtfControl(rtf, "sb", 1, 100);
                result = WriteRtfControl(rtf, "sbauto", 1, True(OrigFlags & 131072) ? 1 : 0);
            }
            if (True(OrigFlags & 262144))
            {
                WriteRtfControl(rtf, "sa", 1, 100);
                result = WriteRtfControl(rtf, "saauto", 1, True(OrigFlags & 262144) ? 1 : 0);
            }
            if (True(OrigPflags & 32))
            {
                result = WriteRtfControl(rtf, "widctlpar");
            }
            if (True(OrigPflags & 512))
            {
                result = WriteRtfControl(rtf, "nosnaplinegrid");
            }
            if (True(OrigPflags & 16))
            {
                result = WriteRtfControl(rtf, "ssparnw");
            }
            if (True(OrigPflags & 64))
            {
                result = WriteRtfControl(rtf, "pagebb");
            }
            // Shading is written when the two differ or the current shading is non-zero.
            if (OrigShading != CurShading || CurShading != 0)
            {
                if (!WriteRtfControl(rtf, "shading", 1, OrigShading)) return false;
            }
            // The original background color is written when the colors differ or the current one
            // is not white. Its index is looked up the same way as in WriteRtfParaFmt, with 0 as
            // the fallback.
            if (!IsSameColor(e.PfmtId[OrigPara].BkColor,
                e.PfmtId[CurPara].BkColor) || !IsSameColor(e.PfmtId[CurPara].BkColor, tc.CLR_WHITE))
            {
                for (ColorIndex = 0; ColorIndex < rtf.TotalColors; ColorIndex++)
                    if (IsSameColor(rtf.color[ColorIndex].color, e.PfmtId[OrigPara].BkColor)) break;
                if (ColorIndex == rtf.TotalColors) ColorIndex = 0;
                if (!WriteRtfControl(rtf, "cbpat", 1, ColorIndex)) return false;
            }
            if (!EndRtfGroup(rtf)) return false;

            return true;
        }
    }
}
