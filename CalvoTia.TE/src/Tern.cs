// Stand-in for the editor control Tern, whose own source is not in this repository. It is a plain
// WinForms control that holds the text and formatting it is given (lines of characters with a font
// id per character, font, paragraph, cell, table and picture tables), paints the lines simply, and
// gives the members that the editor's helpers here (CDraw, CPrt, CRtfw), the HTML add-on (CalvoTia.HT) and
// the full-text control of the database part call. It has no layout engine, ruler, toolbar, spell
// checker, RTF reader or printing of its own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CalvoTia.TE
{
    public partial class Tern : UserControl
    {
        // ---- records the helpers read ----
        internal class LineInfoRec
        {
            /// <summary>
            /// Holds the line's characters, including the paragraph, cell or row mark that closes
            /// it. The last line in the table has no mark yet.
            /// </summary>
            internal StringBuilder chars = new StringBuilder();
            /// <summary>
            /// One font id per character. Every writer in TerAppendTextEx2 and TerSetLine keeps it
            /// the same length as chars.
            /// </summary>
            internal List<int> fontList = new List<int>();
            /// <summary>
            /// Builds a new array on each read, so changes to the result do not reach the line.
            /// </summary>
            internal int[] fonts { get { return fontList.ToArray(); } }
            internal int len { get { return chars.Length; } }
            /// <summary>
            /// An index into PfmtId. cid indexes cell (0 outside tables), and fid is the frame id
            /// set by TerAppendTextEx2.
            /// </summary>
            internal int pfmt;
            internal int cid;
            internal int fid;
            internal int flags;
            internal int flags2;
            internal int height;
            internal tc.ClsTabw tabw;
        }

        internal class FrameRec
        {
            internal bool empty;
            internal int x, y, width, height, ScrX, ScrY, ScrWidth, ScrHeight, SpaceLeft, SpaceTop, LimitY;
            internal int PageFirstLine, PageLastLine, ScrFirstLine, ScrLastLine, PageNo;
            internal int CellId, RowId, RowOffset, ParaFrameId, BoxFrame, DispFrame, DispOrder, ZOrder, level;
            internal int flags, border, shading;
            internal Color BackColor = Color.White;
        }

        internal class FontRec
        {
            /// <summary>
            /// These defaults make font 0 a 12-point (240-twip) Arial, black on white.
            /// </summary>
            internal string TypeFace = "Arial";
            internal int TwipsSize = 240;
            internal int style;
            internal int height, BaseHeight, CharSet, FieldId, ParaFID, DispFrame, TextAngle, AuxId, Aux1Id, FontId, CharStyId, offset;
            internal int PictX, PictY, PictWidth, PictHeight, PictFlags, PictAlign, PictType, MapId;
            internal Color TextColor = Color.Black, TextBkColor = Color.White, UlineColor = Color.Black, HilightColor = Color.Empty;
            internal string FieldCode, LinkName, AltInfo, PictFile;
            internal Image image;
            internal Font font;
            internal bool InUse = true;
        }

        internal class ParaRec
        {
            internal int LeftIndentTwips, RightIndentTwips, FirstIndentTwips, TabId, BltId, AuxId, StyId, shading, pflags, flags, flow;
            internal int SpaceBefore, SpaceAfter, SpaceBetween, LineSpacing, BorderWidth, BorderSpaceTop, BorderSpaceBot, BorderSpaceLeft, BorderSpaceRight;
            internal int TextVAlign, OutlineLevel, FmtRev, FmtOrigPara, pfmt, DivId, ListOrId, ListLevel, FrameWidth, FrameHeight;
            internal Color BkColor = Color.White, BorderColor = Color.Black;
            internal tc.ClsDateTime FmtTime;
        }

        internal class CellRec
        {
            /// <summary>
            /// Links default to -1 and spans to 1. TerCreateCellId sets the id, row, width, spans,
            /// level and previous cell.
            /// </summary>
            internal int CellId, row, level, ParentCell, NextCell = -1, PrevCell = -1, flags, TextAngle, width, ColSpan = 1, RowSpan = 1, shading, border, VAlign;
            internal int MarginLeft, MarginRight, MarginTop, MarginBottom, PctWidth;
            internal Color BackColor = Color.White;
            internal Color[] BorderColor = { Color.Black, Color.Black, Color.Black, Color.Black };
            internal int[] BorderWidth = new int[4];
        }

        internal class RowRec
        {
            internal int FirstCell, LastCell, level, ParentCell, flags, height, CellSpacing, border, align, indent, width, PctWidth, PrevRow = -1, NextRow = -1;
            internal bool keep;
        }

        internal class ParaFrameRec
        {
            internal int ParaFrameId, flags, flags2, pict, width, FillPattern, FillPict, TextAngle;
            internal Color BackColor = Color.White;
        }

        internal class PageRec { internal int FirstLine, LastLine; }

        internal class TabStop { internal int pos; internal byte flags; }

        internal class ScrSeg { internal int x, col, count; internal bool rtl, rtlch, IsDate; }

        internal class TerArgRec { internal bool ShowHorBar, FittedView, PageMode; }

        // ---- tables ----
        internal LineInfoRec[] text = { new LineInfoRec() };
        /// <summary>
        /// Always at least 1, because text[TotalLines-1] is the open line that appended text goes
        /// to. Each table starts with one default record at index 0 and its count at 1, so created
        /// ids start at 1. After Grow an array can be longer than its count, and only slots below
        /// the count are in use.
        /// </summary>
        internal int TotalLines = 1;
        internal FontRec[] TerFont = { new FontRec() };
        internal int TotalFonts = 1;
        /// <summary>
        /// The same array as TerFont, so print and screen code use the same font ids.
        /// </summary>
        internal FontRec[] PrtFont { get { return TerFont; } }
        internal ParaRec[] PfmtId = { new ParaRec() };
        internal int TotalPfmts = 1;
        internal CellRec[] cell = { new CellRec() };
        internal int TotalCells = 1;
        internal RowRec[] TableRow = { new RowRec() };
        internal int TotalTableRows = 1;
        internal ParaFrameRec[] ParaFrame = { new ParaFrameRec() };
        internal FrameRec[] frame = { new FrameRec() };
        internal int TotalFrames = 1;
        internal PageRec[] PageInfo = { new PageRec() };
        internal int TotalPages = 1;
        internal TabStop[] TerTab = { new TabStop() };
        internal ScrSeg[] pScrSeg;
        internal int TotalScrSeg, CurScrSeg;
        internal TerArgRec TerArg = new TerArgRec();
        internal string[] MsgString = new string[200];

        // ---- state the helpers read and set ----
        internal int CurLine, CurCol, CurFrame, CurPage, CurLineY, BeginLine, PaintBegLine, PaintEndLine, PaintFlag = 4, PaintFrameFlags;
        internal int TerWinOrgX, TerWinOrgY, TerWinWidth, TerWinHeight, WinHeight, WinYOffsetLine = -1, MaxLinesPerWin = 100;
        internal COp.RECT TerWinRect, DirtyRect;
        internal int[] RowX = new int[100], RowY = new int[100], RowHeight = new int[100];
        /// <summary>
        /// Defaults of 96 per inch. TerGetLineInfo derives its 16-pixel line height from ScrResY.
        /// </summary>
        internal int ScrResX = 96, ScrResY = 96, UnitResX = 96, UnitResY = 96;
        internal int TerFlags2, TerFlags3, TerFlags4, TerFlags5, TerFlags6, TerFlags7, TerFlags8, TerFlags9, TerFlags10, TerOpFlags, TerOpFlags2, TerFlags;
        internal int CommandId, MessageId, HilightType, TextBorder, TabFlags, ExtraSpacePrtX, BoxLeft, BoxRight, BkPictId, ParaShading, FrameShading, SectLine, WrapFlag = 1;
        internal int FirstFramePage, LastFramePage, FirstPage2Frame, MaxScrFrameBorders, TotalScrFrameBorders, FirstComment = -1, LastComment = -1, PrevComment = -1, RtfInitLevel, WmParaFID, PrtPage;
        internal bool BorderShowing, CaretEnabled = true, CaretEngaged, CaretHidden, CharBoxLeft, CharBoxRight, CommentBegin, CommentEnd, CommentsFound, EditPageHdrFtr;
        internal bool EnableTransparent, FramesSorted, InDragDrop, OnWmPaint, RtfInTable, RulerPending, ScrRtl, StretchHilight, TrackChanges, UseWin = true, repaginating, transparent, HtmlMode;
        internal Color CommentBkColor = Color.LightYellow, FrameBkColor = Color.White, ParaBoxColor = Color.Black, PrtTextBkColor = Color.White, StatusColor = Color.Black;
        internal Color StatusBkColor = SystemColors.Control, TextBorderColor = Color.White, TextDefBkColor = Color.White;
        /// <summary>
        /// Like ParaChar, these end a line in TerAppendTextEx2, and OnPaint trims all three.
        /// </summary>
        public char CellChar = (char)0x13, RowChar = (char)0x12;
        internal Graphics TerGr, BufGr, PrtGr;
        internal Bitmap BufBM, ScrollBM;
        internal Region CurClipRgn;
        internal IntPtr hBufDC, hTerWnd;
        internal Brush ToolbarBrush;
        internal Control TerTlb, PvTlb;
        internal object ScrFrameBorder;

        // ---- the editor's helpers ----
        internal CDraw draw;
        internal CPrt prt;
        internal CRtfw rtfw;

        public Tern()
        {
            // Each helper gets a back-reference to this control and reads and changes the tables
            // above directly. The helpers are created here, before any forwarding method below can
            // reach them.
            draw = new CDraw { e = this };
            prt = new CPrt { e = this };
            rtfw = new CRtfw { e = this };
            BackColor = Color.White;
            // Painting into an off-screen buffer avoids flicker on each Invalidate.
            DoubleBuffered = true;
        }

        /// <summary>
        /// These pass straight to CDraw, which decides the result.
        /// </summary>
        public bool TerSetStatusColor(Color TextColor, Color BkColor) { return draw.TerSetStatusColor(TextColor, BkColor); }
        public Graphics TerGetBufferGr() { return draw.TerGetBufferGr(); }
        public bool TerSetCtlColor(Color BkColor, bool repaint) { return draw.TerSetCtlColor(BkColor, repaint); }

        public bool TerCreateControl()
        {
            // Forces the window handle to exist. hTerWnd stays zero if no handle was created.
            if (!IsHandleCreated) CreateControl();
            hTerWnd = IsHandleCreated ? Handle : IntPtr.Zero;
            return true;
        }

        public bool TerRepaint(bool repaint)
        {
            if (repaint) Invalidate();
            return true;
        }
    }
}
