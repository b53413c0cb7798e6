/*
 * Copies an off-screen paint buffer to the window and paints every visible frame of the document
 * into a graphics target. BlastToScreen and OldBlastToScreen copy either just the dirty rectangle
 * (PaintFlag 2 or 3) or the whole window area, and copy nothing for PaintFlag 1. PaintFrames first
 * finds the frame holding the current line and moves the window origin so that line shows, setting
 * CurLineY. It then walks the frames in one sorted pass or five filtered passes, computing each
 * frame's on-screen rectangle, clipping it to the window, and drawing rows, pictures, objects,
 * borders, break lines and cell drag handles. All state is shared through fields of e such as the
 * window origin, the frame array, the Row arrays and PaintFlag; PaintFlag 2 and 3 repaint only one
 * line or a line range.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalvoTia.TE {
    internal partial class CDraw : COp {

        /// <summary>
        /// Takes a native DC from TerGr and BitBlts from hBufDC with SRCCOPY, using the same
        /// coordinates for source and destination, so the buffer DC and the window share one
        /// coordinate space, origin included.
        /// </summary>
        internal void BlastToScreen() {
            IntPtr gr;

            gr = GetOpDC(e.TerGr);

            // PaintFlag 2 or 3 copies only DirtyRect, PaintFlag 1 copies nothing, and any other
            // value copies the full window rectangle starting at the window origin.
            if (e.PaintFlag == 2 || e.PaintFlag == 3) {
                Rectangle r = ToRectangle(e.DirtyRect);
                COp.Win32.BitBlt(gr, r.X, r.Y, r.Width, r.Height, e.hBufDC, r.X, r.Y, SRCCOPY);
            }
            else if (e.PaintFlag != 1)
                COp.Win32.BitBlt(gr, e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight, e.hBufDC, e.TerWinOrgX, e.TerWinOrgY, SRCCOPY);

            // Pairs with GetOpDC above and runs whether or not a copy happened.
            ReleaseOpDC(e.TerGr);
        }

        /// <summary>
        /// GDI+ variant of the copy, which needs no native DC. BufBM is indexed from 0 at the
        /// window origin, so only the source rectangle is shifted by the origin: a DirtyRect at
        /// X=150 with TerWinOrgX=100 reads bitmap column 50 and draws at document X 150.
        /// </summary>
        internal void OldBlastToScreen() {
            if (e.PaintFlag == 2 || e.PaintFlag == 3) {
                Rectangle r = ToRectangle(e.DirtyRect);
                r.X -= e.TerWinOrgX; r.Y -= e.TerWinOrgY;
                e.TerGr.DrawImage(e.BufBM, ToRectangle(e.DirtyRect), r, GraphicsUnit.Pixel);
            }
            else if (e.PaintFlag != 1)
                e.TerGr.DrawImage(e.BufBM, new Rectangle(e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight),
                                    new Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight), GraphicsUnit.Pixel);
        }

        /// <summary>
        /// PaintLine is read only when PaintFlag is 2; for PaintFlag 3 it is overwritten with
        /// PaintBegLine..PaintEndLine. x is the next free slot in the RowX/RowY/RowHeight arrays
        /// and grows as frames are laid out.
        /// </summary>
        internal void PaintFrames(Graphics gr, int PaintLine) {
            int i, j, jj, ns, k, right, top, bottom, cur, ScrLeft,
                ScrRight, ScrTop, ScrBottom, spacebot, fid,
                scrline, PassCount, oldpaintflag, ccoor, LineCount, SaveFrame, x = 0;
            bool above = false, below = false;
            bool OrgChanged;
            int absy, saveborder;
            int PrevPass = -1, PrevZOrder = 0, PrevParaFID = 0;
            COp.RECT TopRect;
            bool NotCell, subflag, ShapedParaFrame, WasInClip, FrameHasText, ParaFrame;
            oldpaintflag = e.PaintFlag;
            WasInClip = false;
            subflag = false;

            dm("PaintFrames");
            // On full paints the drag objects of types 10 to 13 are removed, since they are
            // created again for the visible cells near the end of the frame loop.
            if (e.PaintFlag != 2 && e.PaintFlag != 3) {
                // Erase any drag objects
                DeleteDragObjects(10, 10);
                DeleteDragObjects(12, 12);
                DeleteDragObjects(11, 11);
                DeleteDragObjects(13, 13);

                if (e.WrapFlag != 1) {
                    // subflag is false for command 600, page down, up and down, scroll messages
                    // and message 258, and true otherwise; it is passed to RefreshFrames.
                    subflag = e.CommandId != 600 && e.CommandId != ID_PGDN && e.CommandId != ID_UP && e.CommandId != ID_DOWN
                              && e.MessageId != WM_HSCROLL && e.MessageId != WM_VSCROLL && e.MessageId != 258;

                    RefreshFrames(subflag);
                }
            }

            // Clamps the horizontal origin so the window does not run past the page text width:
            // with width 800, window width 600 and TerWinOrgX 300, 900 > 800 gives an origin of
            // 200. A window wider than the text gives a negative value, which is clamped to 0.
            if (e.OnWmPaint) {                        // may need to adjust the horizontal window origin
                ccoor = PageTextWidth();
                // A current line with flags2 bit 32 widens the limit by 2 pixels.
                if (e.CurLine >= 0 && e.CurLine < e.TotalLines && True(e.text[e.CurLine].flags2 & 32))
                    ccoor += 2;
                if (e.TerWinOrgX + e.TerWinWidth > ccoor) {
                    e.TerWinOrgX = ccoor - e.TerWinWidth;
                    if (e.TerWinOrgX < 0)
                        e.TerWinOrgX = 0;
                    // The DC is released before the transform changes. TerGr's translation adds
                    // the TerWinRect offset, while BufGr's does not because the buffer starts at
                    // the window's corner.
                    if (e.UseWin) {
                        ReleaseOpDC(e.TerGr, true);       // new window org will affect the window
                        e.TerGr.ResetTransform();
                        e.TerGr.TranslateTransform(-e.TerWinOrgX + e.TerWinRect.left, -e.TerWinOrgY + e.TerWinRect.top);
                    }
                    if (True(e.BufGr)) {
                        ReleaseOpDC(e.BufGr, true);      // new window org will affect the window
                        e.BufGr.ResetTransform();
                        e.BufGr.TranslateTransform(-e.TerWinOrgX, -e.TerWinOrgY);
                    }
                    // The cached clip region is dropped because it was built for the old origin.
                    if (True(e.CurClipRgn)) {
                        e.CurClipRgn.Dispose();
                        e.CurClipRgn = null;
                    }
                }
            }
            // Make sure e.CurLine is visible in this window
            j = e.CurLine;
            // If the current line has flag 2048 and is the first line of a page after
            // FirstFramePage, the frame lookup uses the line before it.
            if (j > 0 && True(e.text[j].flags & 2048) && e.CurPage > e.FirstFramePage && j == e.PageInfo[e.CurPage].FirstLine) j--;

            // With no frame for j, the nearest earlier line with a frame is used, and that frame's
            // PageLastLine is stretched to CurLine. Failing that, the first line with a frame on
            // the current page becomes CurLine. If the page has none, nothing is painted.
            if ((e.CurFrame = GetFrame(j)) < 0) {
                subflag = false;
                for (i = j - 1; i >= 0; i--) {
                    if ((e.CurFrame = GetFrame(i)) >= 0) {
                        e.frame[e.CurFrame].PageLastLine = e.CurLine;
                        subflag = true;
                        break;
                    }
                }
                if (!subflag) {
                    for (; j <= e.PageInfo[e.CurPage].LastLine; j++) {   // look for the first frame on this page
                        if ((e.CurFrame = GetFrame(j)) >= 0)
                            break;
                    }
                    if (j > e.PageInfo[e.CurPage].LastLine)
                        return;
                    e.CurLine = j;
                }
            }

            // ShapedParaFrame is true when the line's paragraph frame has flag 8, or when a line
            // with flag 16384 has a caret font carrying a ParaFID. When it is true, the
            // caret-driven scrolling below is skipped.
            fid = e.text[e.CurLine].fid;
            ShapedParaFrame = fid > 0 && True(e.ParaFrame[fid].flags & 8);
            if (!ShapedParaFrame && True(e.text[e.CurLine].flags & 16384)) {
                cur = GetCurCfmt(e.CurLine, e.CurCol);
                if (e.TerFont[cur].ParaFID > 0)
                    ShapedParaFrame = true;
            }

            // spacebot walks down from the frame's text top (y + SpaceTop), adding the height of
            // each line at the frame's table level; lines at other levels add nothing. scrline is
            // the line before the first one whose top plus a quarter of its height reaches top.
            // With top=100 and 20-pixel lines starting at 10, the line at 90 gives 95 < 100, the
            // next gives 115 >= 100, so scrline is the line at 90. The loop stops with spacebot at
            // CurLine's top.
            spacebot = e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop;
            top = e.frame[e.CurFrame].y + e.frame[e.CurFrame].height - e.frame[e.CurFrame].SpaceTop;
            scrline = -1;
            j = e.frame[e.CurFrame].PageFirstLine;
            while (j <= e.CurLine) {
                if (TableLevel(j) == e.frame[e.CurFrame].level) {
                    k = ScrLineHeight(j, true);
                    if (spacebot + k / 4 >= top && scrline < 0 && j > e.frame[e.CurFrame].PageFirstLine)
                        scrline = j - 1;
                    if (j >= e.CurLine)
                        break;
                    spacebot += k;
                }
                j++;
            }
            // above: CurLine's top is lower than the window bottom minus its full height. below:
            // its top plus the difference between the two ScrLineHeight variants lies above the
            // window origin.
            if (spacebot > e.TerWinOrgY + e.TerWinHeight - ScrLineHeight(e.CurLine, true)) above = true;
            ccoor = ScrLineHeight(j, true);
            absy = ccoor - ScrLineHeight(j, false);

            if (spacebot + absy < e.TerWinOrgY)
                below = true;

            // spacebot now holds the bottom of the current line.
            spacebot += ccoor;
            // With TerFlags3 bit 32, a caret past scrline is pulled back to the last column of
            // scrline (len - 1, at least 0). Otherwise, if the line's bottom is outside the
            // window, SetYOrigin scrolls to it; else CurLineY records its bottom relative to the
            // origin.
            if (True(e.TerFlags3 & 32) && e.CurLine > scrline && scrline >= 0) {
                e.CurLine = scrline;
                e.CurCol = e.text[e.CurLine].len - 1;
                if (e.CurCol < 0)
                    e.CurCol = 0;
            }
            else if (e.CaretEngaged && !ShapedParaFrame && False(e.ScrollBM) && !e.InDragDrop && (spacebot <= e.TerWinOrgY || spacebot > e.TerWinOrgY + e.TerWinHeight)
                )
                SetYOrigin(e.CurLine);
            else
                e.CurLineY = spacebot - e.TerWinOrgY;

            // TerFlags3 bit 128 pins the vertical origin to 0, and the horizontal origin too
            // unless the horizontal bar is shown. SetTerWindowOrg runs only if a value changed.
            if (True(e.TerFlags3 & 128)) {
                OrgChanged = false;
                if (e.TerWinOrgY != 0) {
                    e.TerWinOrgY = 0;
                    OrgChanged = true;
                }
                if (e.TerWinOrgX != 0 && !e.TerArg.ShowHorBar) {
                    e.TerWinOrgX = 0;
                    OrgChanged = true;
                }
                if (OrgChanged)
                    SetTerWindowOrg();
            }

            // load frame info
            if ((e.CurFrame = GetFrame(e.CurLine)) < 0) return;	// return if we could not find the current frame

            // When the caret line sits above the window and the current frame straddles the window
            // top, the origin snaps to a line boundary inside that frame. Lines are walked from
            // the frame's text top, stopping at the first line whose top passes the origin, or,
            // when not above, whose midpoint does. With origin 45 and 20-pixel lines from 10, the
            // midpoints are 20, 40 and 60, so the walk stops at the line at 50. The origin becomes
            // 50 and CurLineY drops by 5.
            if (e.WinYOffsetLine < 0 && below && e.CaretEngaged && !ShapedParaFrame && False(e.ScrollBM)
                    && !e.InDragDrop && False(e.TerFlags3 & 128)) {
                // Decide if we need to scroll the window origin so that the Y origin is at either of the frame edges 
                if (e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop < e.TerWinOrgY
                        && e.frame[e.CurFrame].y + e.frame[e.CurFrame].height > e.TerWinOrgY) {
                    spacebot = e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop;
                    j = e.frame[e.CurFrame].PageFirstLine;
                    while (j < e.CurLine) {
                        if (TableLevel(j) == e.frame[e.CurFrame].level) {
                            k = ScrLineHeight(j, true);
                            if (!above && spacebot + k / 2 > e.TerWinOrgY)
                                break;
                            if (spacebot > e.TerWinOrgY)
                                break;
                            spacebot += k;
                        }
                        j++;
                    }
                    if (spacebot != e.TerWinOrgY) {
                        e.CurLineY = e.CurLineY - (spacebot - e.TerWinOrgY);
                        e.TerWinOrgY = spacebot;
                        SetTerWindowOrg();
                        // A background picture's text map depends on the origin, so it is deleted
                        // after the move.
                        if (e.BkPictId > 0)
                            DeleteTextMap(true);
                    }
                }
            }

            if (e.PaintFlag == 4 && oldpaintflag != e.PaintFlag) {
                ClearScrForXparentWrite(gr);
            }

            // The loop overwrites CurFrame, so it is restored from SaveFrame at the end. The caret
            // is hidden while painting.
            SaveFrame = e.CurFrame;
            if (e.CaretEnabled && !e.CaretHidden)
                HideCaret(e.hTerWnd);

            TerSetClipRgn();

            // BeginLine -1 means no first visible line has been found yet. WinHeight counts
            // visible lines across frames.
            e.BeginLine = -1;
            e.WinHeight = 0;
            // Pre-pass for full paints: frames with flag 2097152, which the main loop skips, have
            // their paragraph frame's picture drawn first when they overlap the window.
            if (e.WmParaFID > 0 && e.PaintFlag >= 4) {
                for (i = 0; i < e.TotalFrames; i++) {
                    if (False(e.frame[i].flags & 2097152))
                        continue;
                    if (e.frame[i].ScrX >= e.TerWinOrgX + e.TerWinWidth)      // be sure frame is on window
                        continue;
                    if (e.frame[i].ScrX + e.frame[i].ScrWidth <= e.TerWinOrgX)
                        continue;
                    if (e.frame[i].y >= e.TerWinOrgY + e.TerWinHeight)
                        continue;
                    if (e.frame[i].ScrY + e.frame[i].ScrHeight <= e.TerWinOrgY)
                        continue;
                    fid = e.frame[i].ParaFrameId;
                    cur = e.ParaFrame[fid].pict;
                    if (cur > 0)
                        PictOut(gr, e.frame[i].ScrX, e.frame[i].ScrY, e.frame[i].width, e.frame[i].height, cur, 1, 0, true);
                }
            }

            // Sorted frames take one pass in DispFrame order. Unsorted frames take five passes: 0
            // draws frames without a paragraph frame; 1 and 2 draw paragraph frames, split by
            // whether a non-empty frame holds CurLine (1 skips those that do, 2 draws them and
            // skips the others); 3 draws frames flagged by ID_INSERT_CHECKBOX, unless flag 512
            // with a fill pattern clears that; 4 draws frames with any bit of 66016. Later passes
            // paint over earlier ones.
            PassCount = e.FramesSorted ? 1 : 5;
            cur = 0;
            e.CommentsFound = false;
            e.FirstComment = e.LastComment = e.PrevComment = -1;
            e.ScrFrameBorder = null;
            e.MaxScrFrameBorders = e.TotalScrFrameBorders = 0;
            for (ns = 0; ns < PassCount; ns++) {
                for (i = 0; i < e.TotalFrames; i++) {
                    // Frames are visited through DispFrame, so i is a display position and k is
                    // the frame drawn.
                    k = e.frame[i].DispFrame;
                    if (True(e.frame[k].flags & 2097152))
                        continue;
                    fid = e.frame[k].ParaFrameId;

                    // Frames skipped in every pass: paragraph frames of negative width, those with
                    // flags2 bit 2048, and shaped text boxes that are their own box frame.
                    if (fid > 0 && e.ParaFrame[fid].width < 0) continue;
                    if (fid > 0 && True(e.ParaFrame[fid].flags2 & 2048)) continue;
                    if (e.frame[k].BoxFrame == k && IsShapedTextBox(fid)) continue;

                    if (e.FramesSorted == false) {
                        if (ns == 0 && fid != 0) continue;
                        if (ns > 0 && fid == 0 && False(e.frame[k].flags & 66016))
                            continue;
                        if (ns == 1 && !e.frame[k].empty && e.CurLine >= e.frame[k].PageFirstLine && e.CurLine <= e.frame[k].PageLastLine)
                            continue;
                        if (ns > 1 && e.frame[k].empty && e.frame[k].BoxFrame == k && fid > 0)
                            continue;
                        if (ns == 2 && !e.frame[k].empty && (e.CurLine < e.frame[k].PageFirstLine || e.CurLine > e.frame[k].PageLastLine))
                            continue;
                        ParaFrame = True(e.ParaFrame[fid].flags & ID_INSERT_CHECKBOX);
                        if (ParaFrame && True(e.ParaFrame[fid].flags & 512) && e.ParaFrame[fid].FillPattern > 0)
                            ParaFrame = false;
                        if (ns != 3 && ParaFrame)
                            continue;
                        if (ns == 3 && !ParaFrame)
                            continue;
                        if (ns != 4 && True(e.frame[k].flags & 66016))
                            continue;
                        if (ns == 4 && False(e.frame[k].flags & 66016))
                            continue;
                    }

                    e.CurFrame = k;
                    e.EnableTransparent = True(e.frame[e.CurFrame].flags & 16)
                                            || True(e.TerFlags2 & 32);
                    // DispOrder is 1-based and counts every frame passing the pass filters,
                    // including frames later culled as off-window.
                    cur++;
                    e.frame[k].DispOrder = cur;

                    // With TerOpFlags bit 4, a multi-line plain frame whose first line belongs to
                    // a paragraph frame starts one line later. The change is stored in the frame.
                    if (True(e.TerOpFlags & 4) && !e.repaginating
                        && e.frame[k].ParaFrameId == 0 && e.frame[k].PageFirstLine < e.frame[k].PageLastLine) {
                        jj = e.frame[k].PageFirstLine;
                        if (jj >= 0 && jj < e.TotalLines && e.text[jj].fid > 0)
                            e.frame[k].PageFirstLine = e.frame[k].PageFirstLine + 1;
                    }

                    // The screen rectangle is the frame minus its SpaceTop band, limited by
                    // LimitY. With y=100, SpaceTop=10, height=200 and LimitY=250, ScrY is 110 and,
                    // since 200 > 150, ScrHeight is 140.
                    e.frame[k].ScrX = e.frame[k].x;
                    e.frame[k].ScrY = e.frame[k].y + e.frame[k].SpaceTop;
                    e.frame[k].ScrWidth = e.frame[k].width;
                    e.frame[k].ScrHeight = e.frame[k].height - e.frame[k].SpaceTop;
                    if (e.frame[k].LimitY != -1 && e.frame[k].height > e.frame[k].LimitY - e.frame[k].y)
                        e.frame[k].ScrHeight = e.frame[k].LimitY - e.frame[k].ScrY;
                    e.frame[k].ScrFirstLine = -1;
                    // Partial paints keep the previous ScrLastLine because they test lines against
                    // the range left by the last full paint.
                    if (e.PaintFlag != 2 && e.PaintFlag != 3)
                        e.frame[k].ScrLastLine = -1;
                    e.frame[k].flags = tc.ResetUintFlag(ref e.frame[k].flags, 4);

                    saveborder = e.frame[k].border;

                    // Rotated text (TextAngle > 0) is exempt from horizontal and top culling and
                    // from the window clipping below.
                    FrameHasText = false;
                    if (e.frame[k].ParaFrameId > 0)
                        FrameHasText = (e.ParaFrame[e.frame[k].ParaFrameId].TextAngle > 0);
                    else if (e.frame[k].CellId > 0)
                        FrameHasText = (e.cell[e.frame[k].CellId].TextAngle > 0);

                    if (e.frame[k].ScrX >= e.TerWinOrgX + e.TerWinWidth && !FrameHasText)		// be sure frame is on window
                        continue;
                    if (e.frame[k].ScrX + e.frame[k].ScrWidth <= e.TerWinOrgX && !FrameHasText)          // be sure frame is on window
                        continue;
                    if (e.frame[k].y >= e.TerWinOrgY + e.TerWinHeight)		// be sure frame is on window
                        continue;
                    if (e.frame[k].LimitY != -1 && e.frame[k].y > e.frame[k].LimitY) // is the start of this frame past the ending limit?
                        continue;
                    if (e.frame[k].ScrY + e.frame[k].ScrHeight <= e.TerWinOrgY && !FrameHasText)        // be sure frame is on window
                        continue;
                    // Cells with flag 16 are skipped unless the frame has flag 32768.
                    if (e.frame[k].CellId > 0 && True(e.cell[e.frame[k].CellId].flags & 16)
                        && False(e.frame[k].flags & 32768))
                        continue;

                    // Frames with flag 128 on pages after FirstFramePage grow one pixel upward.
                    if (True(e.frame[k].flags & 128) && e.frame[k].PageNo > e.FirstFramePage) {
                        e.frame[k].ScrY--;
                        e.frame[k].ScrHeight++;
                    }

                    // Collected border segments are drawn whenever the pass, z order or paragraph
                    // frame changes, so each group's borders are out before a later group paints.
                    // WasInClip threads the clipping state through these calls.
                    if (e.TotalScrFrameBorders > 0 && (ns > PrevPass || e.frame[k].ZOrder > PrevZOrder || PrevParaFID != e.frame[k].ParaFrameId)) {
                        WasInClip = DrawAllScrFrameBorders(gr, WasInClip);
                        e.ScrFrameBorder = null;
                        e.TotalScrFrameBorders = e.MaxScrFrameBorders = 0;
                    }
                    PrevPass = ns;
                    PrevZOrder = e.frame[k].ZOrder;
                    PrevParaFID = e.frame[k].ParaFrameId;
                    WasInClip = SetFrameBoxClipping(gr, k, WasInClip, 0, 0);

                    e.frame[k].flags |= 4;

                    // The picture's font entry records this frame as the one displaying it.
                    if (e.ParaFrame[fid].pict > 0) {
                        cur = e.ParaFrame[fid].pict;
                        if (cur >= 0 && cur < e.TotalFonts)
                            e.TerFont[cur].DispFrame = k;
                    }
                    // Non-empty frames with flag 8 hold a drawing object. On full paints they take
                    // two Row slots at x, with RowY at ScrY, and the arrays grow when x reaches
                    // MaxLinesPerWin. Except for PaintFlag 2, the line or rectangle object is
                    // drawn and a style-128 picture gets the frame's position. No text rows are
                    // painted for them.
                    if (!e.frame[k].empty && True(e.frame[k].flags & 8)) {
                        e.frame[k].ScrFirstLine = e.frame[k].ScrLastLine = e.frame[k].PageFirstLine;
                        if (e.PaintFlag != 2 && e.PaintFlag != 3) {
                            e.frame[k].ScrFirstLine = e.frame[k].ScrLastLine = e.frame[k].PageFirstLine;
                            e.frame[k].RowOffset = x;
                            e.RowX[x] = 0;
                            e.RowY[x] = e.frame[k].ScrY;
                            e.RowHeight[x] = 0;
                            x += 2;
                            if (x >= e.MaxLinesPerWin)
                                ExpandRowArrays(x);
                        }

                        if (e.PaintFlag != 2) {
                            if (True(e.ParaFrame[fid].flags & 256))
                                DrawLineObject(gr, k, 0, 0, 0, 0, 0);
                            else if (True(e.ParaFrame[fid].flags & 512))
                                DrawRectObject(gr, k, 0, 0, 0, 0, 0, 3);
                            cur = e.ParaFrame[fid].pict;
                            if (cur > 0 && cur < e.TotalFonts && True(e.TerFont[cur].style & 128)) {
                                e.TerFont[cur].PictX = e.frame[k].x;
                                e.TerFont[cur].PictY = e.frame[k].y;
                            }
                        }
                        continue;
                    }
                    // Shaped text boxes draw their shape in mode 2 before their contents and in
                    // mode 1 afterwards, once clipping is restored.
                    if (IsShapedTextBox(fid))
                        DrawRectObject(gr, k, 0, 0, 0, 0, 0, 2);
                    // An empty paragraph frame with a fill picture has the picture resized to the
                    // frame and drawn. Here bottom holds the width and top the height, converted
                    // to twips for the font entry.
                    if (e.PaintFlag >= 4 && fid > 0 && e.frame[k].empty &&
                                True(e.ParaFrame[fid].flags & 8388608) && e.ParaFrame[fid].FillPict > 0) {
                        cur = e.ParaFrame[fid].FillPict;

                        bottom = e.frame[k].width;
                        top = e.frame[k].height;

                        e.TerFont[cur].PictWidth = ScrToTwipsX(bottom);
                        e.TerFont[cur].PictHeight = ScrToTwipsY(top);
                        SetPictSize(cur, top, bottom, false);          // adjust bitmap size for new picture frame

                        PictOut(gr, e.frame[k].x, e.frame[k].y, bottom, top, cur, 1, e.frame[k].PageFirstLine, true);
                    }

                    else if (!e.frame[k].empty && True(e.frame[k].flags & 2048)) {
                        DrawPictFrame(gr, k);
                    }
                    else if (True(e.frame[k].flags & 8192)) {
                        DrawFootnote(gr, k, true);
                    }

                    else {
                        if (e.frame[k].ParaFrameId > 0 && e.frame[k].width < 0)
                            continue;

                        // Shading and background color are stored in e for the row painting.
                        // Paragraph frames with flags 131200 that are white or not cells turn
                        // shading off (-1), taking the paragraph frame's color only if it has a
                        // fill pattern.
                        e.FrameShading = e.frame[k].shading;
                        e.FrameBkColor = e.frame[k].BackColor;
                        e.PaintFrameFlags = e.frame[k].flags;
                        if (True(e.ParaFrame[fid].flags & 131200)
                            && (IsSameColor(e.FrameBkColor, tc.CLR_WHITE)
                                || e.frame[k].CellId == 0)) {
                            if (e.ParaFrame[fid].FillPattern > 0)
                                e.FrameBkColor = e.ParaFrame[fid].BackColor;
                            e.FrameShading = -1;
                        }

                        // The SpaceTop band between y and ScrY is filled by a text-less TerTextOut
                        // in the highlight or text color, only on full paints when the band is
                        // visible and not rotated.
                        top = right = bottom = 0;
                        // paint frame if not blank and not too far right
                        if (e.PaintFlag >= 4 && FrameToDraw(k, PaintLine) && e.frame[k].SpaceTop - bottom > 0
                            && e.frame[k].ScrY > e.TerWinOrgY && e.frame[k].y < e.TerWinOrgY + e.TerWinHeight
                            && LineTextAngle(-k) == 0) {
                            if (True(e.frame[k].flags & 131072))
                                right = top = 0;
                            SetRect(out TopRect,
                                e.frame[k].ScrX + right,	// compose top area
                                e.frame[k].y + bottom,
                                e.frame[k].ScrX + e.frame[k].ScrWidth - top + 1,
                                e.frame[k].ScrY);
                            if (HilightCellFrame(k))
                                SetColor(gr, 'H', 0);
                            else SetColor(gr, 'T', 0);
                            if (True(e.BkPictId))
                                e.transparent = true;
                            TerTextOut(gr, TopRect.left, TopRect.top, TopRect, null, 0, null, 0);
                        }

                        // ScrFirstLine..ScrLastLine is the frame's visible line range: on full
                        // paints it starts as the page range and is trimmed below.
                        e.frame[k].ScrFirstLine = e.frame[k].PageFirstLine;
                        if (e.PaintFlag != 2 && e.PaintFlag != 3)
                            e.frame[k].ScrLastLine = e.frame[k].PageLastLine;

                        // These edges place the drag objects. For an empty last cell with flag
                        // 1048576, one edge moves in by a pixel, the side chosen by flag 131072.
                        ScrLeft = e.frame[k].ScrX;
                        ScrRight = e.frame[k].ScrX + e.frame[k].ScrWidth;
                        ScrTop = e.frame[k].y;
                        ScrBottom = ScrTop + e.frame[k].height;
                        if (e.frame[k].empty && e.frame[k].CellId > 0 && e.cell[e.frame[k].CellId].NextCell == -1 && True(e.frame[k].flags & 1048576)) {
                            if (True(e.frame[k].flags & 131072))
                                ScrLeft++;
                            else ScrRight--;
                        }

                        if (!e.frame[k].empty && e.frame[k].ScrY < e.TerWinOrgY && !FrameHasText) {	// cut off top rows if necessary
                            spacebot = e.frame[k].ScrY;
                            j = e.frame[k].ScrFirstLine;
                            for (;;) {
                                if (TableLevel(j) != e.frame[k].level)
                                    ccoor = 0;
                                else
                                    ccoor = ScrLineHeight(j, true);
                                if (spacebot + ccoor > e.TerWinOrgY)
                                    break;
                                if (j == e.frame[k].ScrLastLine)
                                    break;
                                spacebot += ccoor;
                                j++;
                            }
                            e.frame[k].ScrHeight = e.frame[k].height - (spacebot - e.frame[k].ScrY);	// and adjust height
                            e.frame[k].ScrY = spacebot;
                            e.frame[k].ScrFirstLine = j;
                            if (e.BeginLine < 0) e.BeginLine = j;			// First line for window 
                            e.frame[k].border = e.frame[k].border & ~1;		// clear border flag if we are scrolled past first line		
                        }

                        // The bottom is clipped to the window, clearing border bit 2.
                        if (e.frame[k].ScrY + e.frame[k].ScrHeight > e.TerWinOrgY + e.TerWinHeight && !FrameHasText) {
                            e.frame[k].ScrHeight = e.TerWinOrgY + e.TerWinHeight - e.frame[k].ScrY;
                            e.frame[k].border = e.frame[k].border & ~2;
                        }

                        // Frames with flag 1 reach to the window's right edge. The last frame, or
                        // a flag-256 frame on the last page, also reaches the window bottom, and
                        // that height is stored in the frame.
                        if (k < e.TotalFrames - 1 && True(e.frame[k].flags & 1)
                            && !FrameHasText && e.frame[k].ParaFrameId == 0) {
                            e.frame[k].ScrWidth = e.TerWinOrgX + e.TerWinWidth - e.frame[k].ScrX;
                        }
                        if ((k == e.TotalFrames - 1 || True(e.frame[k].flags & 256) && e.frame[k].PageNo == e.TotalPages - 1)
                            && !FrameHasText) {
                            e.frame[k].ScrWidth = e.TerWinOrgX + e.TerWinWidth - e.frame[k].ScrX;
                            e.frame[k].height = e.frame[k].ScrHeight = e.TerWinOrgY + e.TerWinHeight - e.frame[k].ScrY;
                        }
                        e.SectLine = GetSectDisplayLine(e.CurFrame);

                        // PaintFlag 2 repaints only PaintLine, as a row index relative to
                        // ScrFirstLine. break ends this pass's frame scan once the frame holding
                        // it is found.
                        if (e.PaintFlag == 2) {
                            if (!e.frame[k].empty && TableLevel(PaintLine) == e.frame[k].level
                                    && PaintLine >= e.frame[k].ScrFirstLine && PaintLine <= e.frame[k].ScrLastLine) {

                                PaintRows(gr, PaintLine - e.frame[k].ScrFirstLine, PaintLine - e.frame[k].ScrFirstLine);
                                break;
                            }
                        }
                        else if (e.PaintFlag == 3) {
                            // PaintFlag 3 repaints each line of PaintBegLine..PaintEndLine falling
                            // in this frame, and ends the scan at the frame holding PaintEndLine.
                            PaintLine = e.PaintBegLine;
                            for (; PaintLine <= e.PaintEndLine; PaintLine++) {
                                if (!e.frame[k].empty && TableLevel(PaintLine) == e.frame[k].level
                                        && PaintLine >= e.frame[k].ScrFirstLine && PaintLine <= e.frame[k].ScrLastLine) {

                                    PaintRows(gr, PaintLine - e.frame[k].ScrFirstLine, PaintLine - e.frame[k].ScrFirstLine);
                                }
                            }
                            if (!e.frame[k].empty && e.PaintEndLine >= e.frame[k].ScrFirstLine && e.PaintEndLine <= e.frame[k].ScrLastLine) {
                                break;
                            }
                        }
                        else if (e.PaintFlag != 2 && e.PaintFlag != 3) {
                            // RowOffset maps this frame's rows to slot x of the Row arrays.
                            // PaintRows(0, 9999) paints every row unless flag 65536 is set.
                            e.frame[e.CurFrame].RowOffset = x;
                            if (False(e.frame[k].flags & 65536))
                                PaintRows(gr, 0, 9999);
                            // Setup for cell drags on window after refresh
                            if (e.frame[e.CurFrame].CellId > 0
                                && (e.HilightType == 0 || !e.StretchHilight)
                                && False(e.frame[e.CurFrame].flags & 528384)
                                && False(e.TerFlags3 & 2)) {
                                i = e.frame[e.CurFrame].RowId;
                                NotCell = True(e.frame[e.CurFrame].flags & 131072);

                                if (False(e.TerFlags5 & 1048576)) {
                                    if (e.TableRow[i].FirstCell == e.frame[e.CurFrame].CellId) {	// if the first cell of row
                                        CreateCellDragObj(11, e.frame[k].RowId, NotCell ? ScrRight : ScrLeft, ScrTop, ScrBottom);
                                    }

                                    if (!e.frame[k].empty)
                                        CreateCellDragObj(10, e.frame[k].CellId, NotCell ? ScrLeft : ScrRight, ScrTop, ScrBottom);
                                }
                                if (False(e.TerFlags5 & 131072) && !e.frame[k].empty)
                                    CreateRowDragObj(12, e.frame[k].CellId, NotCell ? ScrRight : ScrLeft, NotCell ? ScrLeft : ScrRight, ScrBottom);
                            }
                            // The extra +1 leaves a spare Row slot after each frame's lines.
                            if (!e.frame[k].empty) {
                                LineCount = e.frame[k].ScrLastLine - e.frame[k].ScrFirstLine + 1;  		// number of lines in frame
                                x += LineCount + 1;
                                if (x >= e.MaxLinesPerWin)                  // grow row arrays if needed
                                    ExpandRowArrays(x);
                            }
                            if (True(e.frame[k].flags & 2) && !e.TerArg.FittedView && False(e.TerFlags2 & 8192)) {
                                cur = e.frame[k].y + e.frame[k].height - 2;
                                if (cur >= e.TerWinOrgY && cur < e.TerWinOrgY + e.TerWinHeight)
                                    if (k == e.TotalFrames - 1 && e.LastFramePage + 1 < e.TotalPages) {
                                        if (!e.BorderShowing)
                                            WriteBreakLine(gr, e.MsgString[145], e.TerWinOrgX, cur, e.TerWinWidth, null);
                                    }
                                    else {
                                        if (k == e.FirstPage2Frame - 1) {
                                            if (e.frame[k].height > 0 && !e.BorderShowing)
                                                DrawDottedLine(gr, e.frame[k].x, cur, e.frame[k].x + e.frame[k].width, cur, Color.Black);
                                        }
                                        else if (e.EditPageHdrFtr)
                                            DrawLightDottedLine(gr, e.frame[k].x, cur, e.frame[k].x + e.frame[k].width, cur);
                                    }
                            }

                            if (True(e.frame[k].flags & FRAME_BORDER))
                                DrawPageBorder(gr, k);
                        }
                        if (IsShapedTextBox(fid)) {
                            if (WasInClip) {
                                OurRestoreDC(gr, -1);
                                WasInClip = false;
                            }
                            DrawRectObject(gr, k, 0, 0, 0, 0, 0, 1);
                        }
                        if (True(e.frame[k].flags & 65536))
                            DrawPageBorderBox(gr, k);
                        e.frame[k].border = saveborder;

                        // WinHeight adds this frame's visible line count.
                        if (!e.frame[k].empty)	// count lines
                            e.WinHeight += e.frame[k].ScrLastLine - e.frame[k].ScrFirstLine + 1;
                    }
                }
                // Flushes borders left after each pass so the next pass draws over them.
                if (e.TotalScrFrameBorders > 0) {
                    WasInClip = DrawAllScrFrameBorders(gr, WasInClip);
                    e.ScrFrameBorder = null;
                    e.TotalScrFrameBorders = e.MaxScrFrameBorders = 0;
                }
            }
            // Comments are formatted only on full paints. Clipping, CurFrame and transparency are
            // restored, and BeginLine falls back to CurLine when no frame was clipped at the top.
            e.ScrFrameBorder = null;
            e.TotalScrFrameBorders = e.MaxScrFrameBorders = 0;
            if (e.PaintFlag != 2 && e.PaintFlag != 3 && e.CommentsFound)
                FormatAndDrawComments(gr);
            if (WasInClip) OurRestoreDC(gr, -1);
            e.CurFrame = SaveFrame;
            if (e.BeginLine < 0) e.BeginLine = e.CurLine;
            e.EnableTransparent = false;
        }

    }
}
