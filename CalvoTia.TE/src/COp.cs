/*
 * Gives the editor's helper classes one shared base whose instance helpers all read the control
 * held in e, so e must be assigned before any of them runs. Unit conversions go through MulDiv,
 * scaling by the control's screen and output resolutions. Line, frame, cell and font queries index
 * e.text, e.frame, e.cell and e.TerFont, most of them after checking the line or font index
 * against the control's counts, and fall back to a fixed answer otherwise. Drawing helpers issue
 * GDI+ calls on the Graphics they are handed. The RTF writers append control words, braces and
 * line breaks to rtf.text in call order, and many layout and drawing hooks return a constant or do
 * nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CalvoTia.TE
{
    /// <summary>
    /// Base of the editor's helper classes (CDraw, CPrt, CRtfw): holds the control (e), the
    /// Win32 declarations and the small shared helpers the helpers call. The editor's own layout
    /// engine is not part of this repository, so the layout helpers below work on what the
    /// control (Tern) holds: one frame, one screen segment per line, no comments, no tracking.
    /// </summary>
    internal class COp
    {
        /// <summary>
        /// The parameterless constructor leaves this null, and every conversion, line, frame and
        /// font helper dereferences it, so it has to be set before the first such call.
        /// </summary>
        internal Tern e;

        internal COp() { }

        /// <summary>
        /// The standard raster operation for Win32.BitBlt that copies source pixels unchanged; the
        /// two WM_ values are the standard horizontal and vertical scroll messages.
        /// </summary>
        internal const int SRCCOPY = 0x00CC0020;
        internal const int WM_HSCROLL = 0x0114;
        internal const int WM_VSCROLL = 0x0115;

        // command ids
        internal const int ID_UP = 101;
        internal const int ID_DOWN = 102;
        internal const int ID_PGDN = 106;
        internal const int ID_BLOCK_MOVE = 0x40;
        internal const int ID_INSERT_CHECKBOX = 0x1000;

        // paragraph flags
        internal const int PARA_BOX = 0x3F;
        internal const int PAGE_HDR_FTR = 0x10000;
        internal const int LFLAG_FHDR_FFTR = 0x8000;
        internal const int PFLAG_STYLES = 0xFF;
        internal const int PARA_FRAME_OBJECT = 0x20;
        internal const int FRAME_BORDER = 0x1;

        // bidirectional control characters
        internal const char LRM_CHAR = '\u200E';
        /// <summary>
        /// These are the Unicode directional marks and the embedding and override controls; U+202C
        /// is the pop that closes an embedding or override opened by LRE, RLE, LRO or RLO.
        /// </summary>
        internal const char RLM_CHAR = '\u200F';
        internal const char LRE_CHAR = '\u202A';
        internal const char RLE_CHAR = '\u202B';
        internal const char OVR_POP_CHAR = '\u202C';
        internal const char OVR_LTRCH_CHAR = '\u202D';
        internal const char OVR_RTLCH_CHAR = '\u202E';
        // characters from here up are joining (shaped) characters
        internal const char PS_JOIN_MASK = '\u0600';

        /// <summary>
        /// Sequential layout keeps the Win32 field order left, top, right, bottom so the struct can
        /// cross interop; right and bottom are edges, not sizes, which is why ToRectangle uses
        /// FromLTRB.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int left, top, right, bottom;
        }

        internal static class Win32
        {
            [DllImport("gdi32.dll")]
            internal static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int w, int h, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

            [DllImport("user32.dll")]
            internal static extern bool HideCaret(IntPtr hWnd);
        }

        /// <summary>
        /// Lets int bit tests, bools and references share one truth test, where nonzero, true and
        /// non-null read as true: True(6 &amp; 4) is true, and True(6 &amp; 1) is false.
        /// </summary>
        internal bool True(int x) { return x != 0; }
        internal bool False(int x) { return x == 0; }
        internal bool True(bool x) { return x; }
        internal bool False(bool x) { return !x; }
        internal bool True(object x) { return x != null; }
        internal bool False(object x) { return x == null; }

        /// <summary>
        /// Comparing ToArgb values ignores color names, so Color.Red and Color.FromArgb(255, 255,
        /// 0, 0) match here, although Color.Equals would report them as different.
        /// </summary>
        internal static bool IsSameColor(Color x, Color y) { return x.ToArgb() == y.ToArgb(); }

        /// <summary>
        /// The product is formed in double, so x * y cannot overflow int before the division.
        /// Math.Round rounds halves to even: MulDiv(1, 3, 2) gives 2 and MulDiv(5, 1, 2) also gives
        /// 2. A zero divisor returns -1.
        /// </summary>
        internal static int MulDiv(int x, int y, int z) { return z == 0 ? -1 : (int)Math.Round((double)x * y / z); }

        internal static Rectangle ToRectangle(RECT r) { return Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom); }

        internal static void SetRect(out RECT r, int left, int top, int right, int bottom)
        {
            r.left = left; r.top = top; r.right = right; r.bottom = bottom;
        }

        /// <summary>
        /// A null array passes through, and a start of zero or less returns the same array, not a
        /// copy. Otherwise the tail is copied: with length 5 and start 2, elements 2 to 4 are
        /// copied, and a start equal to the length gives an empty array.
        /// </summary>
        internal static T[] CopyArray<T>(T[] array, int start)
        {
            if (array == null) return null;
            if (start <= 0) return array;
            T[] result = new T[Math.Max(0, array.Length - start)];
            Array.Copy(array, start, result, 0, result.Length);
            return result;
        }

        internal void dm(string msg) { System.Diagnostics.Debug.WriteLine(msg); }

        // units: screen pixels, twips and the current output unit (the printer's when printing)
        internal int TwipsToScrX(int x) { return MulDiv(x, e.ScrResX, 1440); }
        /// <summary>
        /// A twip is 1/1440 inch and a point is 1/72 inch, so each converter scales by resolution
        /// over that count. At ScrResY 96, 720 twips become 48 pixels, and ScrToTwipsY turns 48
        /// back into 720.
        /// </summary>
        internal int TwipsToScrY(int x) { return MulDiv(x, e.ScrResY, 1440); }
        internal int ScrToTwipsX(int x) { return MulDiv(x, 1440, e.ScrResX); }
        internal int ScrToTwipsY(int x) { return MulDiv(x, 1440, e.ScrResY); }
        internal int PointsToUnitX(int x) { return MulDiv(x, e.UnitResX, 72); }
        internal int PointsToUnitY(int x) { return MulDiv(x, e.UnitResY, 72); }
        internal int TwipsToUnitY(int x) { return MulDiv(x, e.UnitResY, 1440); }
        /// <summary>
        /// Converts screen pixels straight to output units: with ScrResX 96 and UnitResX 600, 96
        /// pixels become 600.
        /// </summary>
        internal int ScrToUnitX(int x) { return MulDiv(x, e.UnitResX, e.ScrResX); }

        // device contexts
        internal IntPtr GetOpDC(Graphics gr) { return gr == null ? IntPtr.Zero : gr.GetHdc(); }
        /// <summary>
        /// Pair every GetOpDC with ReleaseOpDC before the same Graphics draws again, since GDI+
        /// refuses drawing while its HDC is out. A null Graphics yields IntPtr.Zero, and any
        /// InvalidOperationException from ReleaseHdc is swallowed.
        /// </summary>
        internal void ReleaseOpDC(Graphics gr) { ReleaseOpDC(gr, false); }
        internal void ReleaseOpDC(Graphics gr, bool all)
        {
            if (gr == null) return;
            try { gr.ReleaseHdc(); } catch (InvalidOperationException) { }
        }
        /// <summary>
        /// Restores only by dropping the Graphics clip region; a null Graphics is ignored.
        /// </summary>
        internal void OurRestoreDC(Graphics gr, int level) { if (gr != null) gr.ResetClip(); }
        internal void HideCaret(IntPtr hWnd) { Win32.HideCaret(hWnd); }

        // characters
        internal bool IsRtlChar(char c) { return c >= '\u0590' && c <= '\u08FF'; }
        /// <summary>
        /// Both tests are plain code-point ranges: U+0590 to U+08FF runs from Hebrew through the
        /// Arabic extensions, and U+0900 to U+0DFF from Devanagari through Sinhala. The three
        /// methods after them give fixed answers for every position and font.
        /// </summary>
        internal bool IsIndianChar(char c) { return c >= '\u0900' && c <= '\u0DFF'; }
        internal bool IsCompositeChar(int line, int col) { return false; }
        internal bool IsEndChar(int line, int col) { return true; }
        internal bool JustifySpace(int font) { return true; }

        // lines, frames and tables
        internal bool LineInfo(int line, int flag) { return line >= 0 && line < e.TotalLines && True(e.text[line].flags & flag); }
        /// <summary>
        /// A cid of 0 or less means the line is outside any table and gives level 0; otherwise the
        /// level is read from the cell entry that cid indexes.
        /// </summary>
        internal int TableLevel(int line) { return line >= 0 && line < e.TotalLines && e.text[line].cid > 0 ? e.cell[e.text[line].cid].level : 0; }
        /// <summary>
        /// Scans frames in index order and returns the first non-empty frame whose page line range
        /// includes the line, or -1 when none does. FrameToDraw instead tests the screen line range
        /// of one frame that the caller has already chosen.
        /// </summary>
        internal int GetFrame(int line)
        {
            for (int i = 0; i < e.TotalFrames; i++)
                if (!e.frame[i].empty && line >= e.frame[i].PageFirstLine && line <= e.frame[i].PageLastLine) return i;
            return -1;
        }
        internal bool FrameToDraw(int frame, int line) { return !e.frame[frame].empty && line >= e.frame[frame].ScrFirstLine && line <= e.frame[frame].ScrLastLine; }
        internal int GetSectDisplayLine(int frame) { return -1; }
        /// <summary>
        /// Returns the font index stored for that character, or 0 when either line or column is
        /// outside the text.
        /// </summary>
        internal int GetCurCfmt(int line, int col) { return line >= 0 && line < e.TotalLines && col >= 0 && col < e.text[line].len ? e.text[line].fonts[col] : 0; }
        /// <summary>
        /// Falls back to one sixth of the vertical screen resolution when the line is out of range
        /// or has no height yet: at ScrResY 96 that is 16 pixels.
        /// </summary>
        internal int ScrLineHeight(int line, bool full) { return line >= 0 && line < e.TotalLines && e.text[line].height > 0 ? e.text[line].height : e.ScrResY / 6; }
        internal int LineTextAngle(int line) { return 0; }
        internal int PageTextWidth() { return e.TerWinWidth; }
        internal bool IsShapedTextBox(int fid) { return false; }
        internal bool HasComments(int font) { return false; }
        internal bool HilightCellFrame(int frame) { return false; }
        /// <summary>
        /// Grows the three row arrays together, keeping their contents, to at least count + 1 and
        /// at least twice the current size. With MaxLinesPerWin 50, count 60 gives 100, while count
        /// 150 gives 151.
        /// </summary>
        internal void ExpandRowArrays(int count)
        {
            int max = Math.Max(count + 1, e.MaxLinesPerWin * 2);
            Array.Resize(ref e.RowX, max); Array.Resize(ref e.RowY, max); Array.Resize(ref e.RowHeight, max);
            e.MaxLinesPerWin = max;
        }
        internal void SetYOrigin(int line) { }
        internal void SetTerWindowOrg() { }
        internal void RefreshFrames(bool repaint) { }
        internal void TerSetClipRgn() { }
        internal bool SetFrameBoxClipping(Graphics gr, int frame, bool WasInClip, int x, int y) { return WasInClip; }
        internal void ClearScrForXparentWrite(Graphics gr) { }
        internal void DeleteTextMap(bool all) { }
        internal void DeleteDragObjects(int first, int last) { }
        internal void CreateCellDragObj(int type, int id, int x, int top, int bottom) { }
        internal void CreateRowDragObj(int type, int id, int left, int right, int y) { }
        internal void SetPictSize(int pict, int height, int width, bool screen) { }

        // drawing
        internal void SetColor(Graphics gr, char type, int font) { }
        internal void PaintRows(Graphics gr, int first, int last) { }
        internal bool DrawAllScrFrameBorders(Graphics gr, bool WasInClip) { return WasInClip; }
        internal void FormatAndDrawComments(Graphics gr) { }
        internal void DrawFootnote(Graphics gr, int frame, bool screen) { }
        internal void DrawLineObject(Graphics gr, int frame, int x1, int y1, int x2, int y2, int flags) { }
        internal void DrawRectObject(Graphics gr, int frame, int x, int y, int w, int h, int flags, int type) { }
        internal void DrawPageBorder(Graphics gr, int frame) { }
        internal void DrawPageBorderBox(Graphics gr, int frame) { }
        internal void DrawPictFrame(Graphics gr, int frame) { }
        /// <summary>
        /// Draws only for an index from 1 up to TotalFonts - 1 whose TerFont entry holds an image,
        /// scaled to the given box.
        /// </summary>
        internal void PictOut(Graphics gr, int x, int y, int width, int height, int pict, int count, int line, bool screen)
        {
            if (gr != null && pict > 0 && pict < e.TotalFonts && e.TerFont[pict].image != null) gr.DrawImage(e.TerFont[pict].image, x, y, width, height);
        }
        /// <summary>
        /// The pen is disposed after the single line is drawn, so no GDI+ pen outlives the call.
        /// </summary>
        internal void DrawDottedLine(Graphics gr, int x1, int y1, int x2, int y2, Color color)
        {
            using (Pen pen = new Pen(color)) { pen.DashStyle = DashStyle.Dot; gr.DrawLine(pen, x1, y1, x2, y2); }
        }
        internal void DrawLightDottedLine(Graphics gr, int x1, int y1, int x2, int y2) { DrawDottedLine(gr, x1, y1, x2, y2, Color.LightGray); }
        internal void DrawShadowLine(Graphics gr, int x1, int y1, int x2, int y2, Pen pen, Pen shadow) { gr.DrawLine(pen, x1, y1, x2, y2); }
        internal void DrawLeftLine(Graphics gr, int x, int y, int height) { gr.DrawLine(Pens.Black, x, y, x, y + height); }
        internal void DrawTrackingLine(Graphics gr, int x, int y, int height) { gr.DrawLine(Pens.Red, x, y, x, y + height); }
        internal void DrawSectLineNbr(Graphics gr, int number, int x, int y, int height, bool left) { }
        internal void DrawParaBorder(Graphics gr, RECT rc, bool print) { gr.DrawRectangle(Pens.Black, ToRectangle(rc)); }
        internal void DrawBullet(Graphics gr, int line, int pfmt, int x, int y, int height, bool print) { }
        internal void OurFillRectangle(Graphics gr, Color color, RECT rc)
        {
            using (SolidBrush brush = new SolidBrush(color)) gr.FillRectangle(brush, ToRectangle(rc));
        }
        /// <summary>
        /// Draws a gray rule first and then the label at the same top-left corner; a null font
        /// falls back to the system default font.
        /// </summary>
        internal void WriteBreakLine(Graphics gr, string text, int x, int y, int width, Font font)
        {
            gr.DrawLine(Pens.Gray, x, y, x + width, y);
            if (!string.IsNullOrEmpty(text)) gr.DrawString(text, font ?? SystemFonts.DefaultFont, Brushes.Gray, x, y);
        }
        /// <summary>
        /// Prints at most len characters, in the control's font and in black, whatever rc, widths
        /// and flags hold.
        /// </summary>
        internal void TerTextOut(Graphics gr, int x, int y, RECT rc, string text, int len, int[] widths, int flags)
        {
            if (text != null) gr.DrawString(text.Substring(0, Math.Min(len, text.Length)), e.Font, Brushes.Black, x, y);
        }
        internal void TextOut(Graphics gr, int x, int y, string text, int len)
        {
            gr.DrawString(text.Substring(0, Math.Min(len, text.Length)), e.Font, Brushes.Black, x, y);
        }
        /// <summary>
        /// Nothing is drawn for an empty segment. An out-of-range font index falls back to the
        /// control's font in black, and len is clamped to the buffer length before the string is
        /// built.
        /// </summary>
        internal void PrintOneSegment(Graphics gr, int font, int x, int y, char[] ptr, int len, int BaseHeight, int ExtLead, int flags, ushort[] widths, int FrameBeginY, int bottom, int line)
        {
            if (len <= 0 || ptr == null) return;
            Font f = font >= 0 && font < e.TotalFonts && e.TerFont[font].font != null ? e.TerFont[font].font : e.Font;
            using (SolidBrush brush = new SolidBrush(font >= 0 && font < e.TotalFonts ? e.TerFont[font].TextColor : Color.Black))
                gr.DrawString(new string(ptr, 0, Math.Min(len, ptr.Length)), f, brush, x, y);
        }
        internal void SetPdfTarget(Graphics gr, int x, int y, int line, int col, int page) { }
        internal bool CheckForCommentChange(bool begin, int line, int col, bool draw, int x, int y, bool screen) { return false; }
        internal void RtlRect(ref RECT rc, int frame, Tern.ScrSeg seg) { }
        /// <summary>
        /// Width and ActWidth both receive the tab's pos, or 720 with zero flags when no tab is
        /// given.
        /// </summary>
        internal void GetTabPos(int pfmt, Tern.TabStop tab, int x, out int width, out int ActWidth, out byte flags, bool screen)
        {
            width = ActWidth = tab != null ? tab.pos : 720; flags = tab != null ? tab.flags : (byte)0;
        }

        // one segment per line: the whole line in one direction
        internal Tern.ScrSeg[] GetLineSeg(int line, ushort[] widths, out int count, int col)
        {
            // Count is always 1, and the single segment spans the whole line length. Its direction
            // comes from bit value 32 of the line's flags2, and an out-of-range line gives an
            // empty segment.
            count = 1;
            Tern.ScrSeg seg = new Tern.ScrSeg();
            seg.count = line >= 0 && line < e.TotalLines ? e.text[line].len : 0;
            seg.rtl = line >= 0 && line < e.TotalLines && True(e.text[line].flags2 & 32);
            return new Tern.ScrSeg[] { seg };
        }
        /// <summary>
        /// Returns the index of the segment whose column range contains col; a column in no segment
        /// maps to segment 0.
        /// </summary>
        internal int GetCharSeg(int line, int col, int count, Tern.ScrSeg[] segs)
        {
            for (int i = 0; i < count; i++) if (col >= segs[i].col && col < segs[i].col + segs[i].count) return i;
            return 0;
        }

        // RTF output
        internal bool WriteRtfControl(tc.ClsRtfOut rtf, string control) { return WriteRtfControl(rtf, control, 0, 0); }
        /// <summary>
        /// Writes a backslash, the control word, the number only when type is 1, and a space that
        /// ends the control word: ("fs", 1, 24) gives "\fs24 ".
        /// </summary>
        internal bool WriteRtfControl(tc.ClsRtfOut rtf, string control, int type, int value)
        {
            rtf.text.Append('\\').Append(control);
            if (type == 1) rtf.text.Append(value);
            rtf.text.Append(' ');
            return true;
        }
        /// <summary>
        /// Callers must balance BeginRtfGroup and EndRtfGroup themselves. FlushRtfLine only adds CR
        /// LF, which RTF readers ignore, so it breaks lines without changing content.
        /// </summary>
        internal bool BeginRtfGroup(tc.ClsRtfOut rtf) { rtf.text.Append('{'); return true; }
        internal bool EndRtfGroup(tc.ClsRtfOut rtf) { rtf.text.Append('}'); return true; }
        internal bool FlushRtfLine(tc.ClsRtfOut rtf) { rtf.text.Append("\r\n"); return true; }
        internal void ResetRtfFont(tc.ClsRtfOut rtf) { }
        /// <summary>
        /// Packs the date and time into bit fields: minute in bits 0 to 5, hour from bit 6, day
        /// from bit 11, month from bit 16, year - 1900 from bit 20, weekday from bit 29. A time of
        /// 14:30, for example, fills the low 11 bits with 30 | 14 &lt;&lt; 6 = 926. A null time
        /// gives 0.
        /// </summary>
        internal long GetRtfTrackingTime(tc.ClsDateTime time)
        {
            if (time == null) return 0;
            DateTime t = time.time;   // the RTF DTTM packing: minute, hour, day, month, year-1900, weekday
            return t.Minute | (t.Hour << 6) | (t.Day << 11) | (t.Month << 16) | ((t.Year - 1900) << 20) | ((int)t.DayOfWeek << 29);
        }
        internal bool WriteRtfTab(tc.ClsRtfOut rtf, int TabId) { return true; }
        internal bool WriteRtfBullet(tc.ClsRtfOut rtf, int BltId, int line) { return true; }
        internal bool WriteRtfRow(tc.ClsRtfOut rtf, int NewCell, int PrevCell, int level, int line) { return true; }
        internal bool WriteRtfFrameInfo(tc.ClsRtfOut rtf, int ParaFrameId) { return true; }
        internal bool WriteRtfDoInfo(tc.ClsRtfOut rtf, int ParaFrameId, int flags, int fid) { return true; }
        internal bool WritePfObjectTail(tc.ClsRtfOut rtf, int fid) { return true; }
        /// <summary>
        /// Each low bit emits one side's border control word in the order top, bottom, left, right,
        /// so flags 5 writes "\brdrt \brdrl ". Color, frame, the sizes and the width are not
        /// written.
        /// </summary>
        internal bool WriteRtfParaBorder(tc.ClsRtfOut rtf, int flags, Color color, int frame, int left, int right, int top, int bottom, int width)
        {
            if (True(flags & 1)) WriteRtfControl(rtf, "brdrt");
            if (True(flags & 2)) WriteRtfControl(rtf, "brdrb");
            if (True(flags & 4)) WriteRtfControl(rtf, "brdrl");
            if (True(flags & 8)) WriteRtfControl(rtf, "brdrr");
            return true;
        }
    }
}
