/*
 * Gathers the constants, unit conversions, C-style array and string helpers, and record layouts
 * that the PDF writer's other classes share. An instance is built around a PdfDocument, and SetRef
 * then copies that document's misc, Flow, Encoder and Objects references into local fields. The
 * screen-unit conversions read ScrResX and ScrResY from the document on every call, and TraceStack
 * writes through misc, so both need the document, and for TraceStack SetRef, in place first. The
 * byte readers and writers (MakeUshort, SaveUint and the rest) advance an offset the caller holds,
 * and the ClsOffset, ClsTableDir and ClsCmap* constructors chain them to read font table headers
 * field by field. The nested StrPdf* structs and PdfBookmark use sequential layout and carry a
 * small sign array, which their init, SetSize and Copy methods allocate so that copies do not
 * share it.
 */
using CalvoTia.Pdf;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using MSG = System.Windows.Forms.Message;

namespace CalvoTia.Pdf
{
    /// <summary>
    /// The public members are const, so an assembly built against them holds its own copies of
    /// their values; changing one needs those assemblies rebuilt before they see the new number.
    /// </summary>
    public class PdfConverter
    {
        /// <summary>
        /// Each PFLAG value is its own bit, so callers can OR the two into one flags word and test
        /// each with a bitwise AND.
        /// </summary>
        public const int PFLAG_RETURN_MSG_ID = 0x0001;
        public const int PFLAG_FIRST_MSG_ONLY = 0x0002;

        /// <summary>
        /// PERM_PRINT, PERM_COPY and PERM_PRINT_HI_RES are single bits, but PERM_MOD is 0x28, which
        /// sets both 0x08 and 0x20. A test such as (perm &amp; PERM_MOD) != 0 is therefore true
        /// when either of those bits is set, not only when both are.
        /// </summary>
        public const int PERM_PRINT = 0x0004;
        public const int PERM_MOD = 0x0028;
        public const int PERM_COPY = 0x0010;
        public const int PERM_PRINT_HI_RES = 0x0800;

        /// <summary>
        /// PDC_FILE and PDC_BUF are separate bits, so both can be held in one int such as
        /// PdcInitFlags and tested apart.
        /// </summary>
        public const int PDC_FILE = 0x0001;
        public const int PDC_BUF = 0x0002;

        /// <summary>
        /// The paragraph flags share one int and each takes a different bit, so they combine with
        /// OR. CENTER, RIGHT_JUSTIFY, LEFT and JUSTIFY are separate bits rather than a single
        /// alignment field, so nothing here stops more than one of them from being set.
        /// </summary>
        public const int CENTER = 0x00000001;
        public const int RIGHT_JUSTIFY = 0x00000002;
        public const int DOUBLE_SPACE = 0x00000004;
        public const int BULLET = 0x00000008;
        public const int PARA_BOX_TOP = 0x00000010;
        public const int PARA_BOX_BOT = 0x00000020;
        public const int PARA_BOX_LEFT = 0x00000040;
        public const int PARA_BOX_RIGHT = 0x00000080;
        public const int PARA_BOX_DOUBLE = 0x00000100;
        public const int PARA_BOX_THICK = 0x00000200;
        /// <summary>
        /// PARA_BOX_ATTRIB equals PARA_BOX_TOP through PARA_BOX_THICK ORed together
        /// (0x10|0x20|0x40|0x80|0x100|0x200 = 0x3F0). Masking with it keeps only the box bits, and
        /// ResetFlag(flags, PARA_BOX_ATTRIB) clears all six at once.
        /// </summary>
        public const int PARA_BOX_ATTRIB = 0x000003F0;
        public const int LEFT = 0x00000400;
        public const int JUSTIFY = 0x00000800;
        public const int PAGE_HDR = 0x00001000;
        public const int PAGE_FTR = 0x00002000;
        /// <summary>
        /// PAGE_HDR_FTR is PAGE_HDR|PAGE_FTR (0x1000|0x2000), so (flags &amp; PAGE_HDR_FTR) != 0
        /// holds for a header, a footer or both.
        /// </summary>
        public const int PAGE_HDR_FTR = 0x00003000;

        /// <summary>
        /// These bits continue above PAGE_FTR without overlapping any earlier paragraph flag, so
        /// they fit in the same flags word.
        /// </summary>
        public const int PARA_KEEP = 0x00004000;
        public const int PARA_KEEP_NEXT = 0x00008000;
        public const int PARA_BOX_BETWEEN = 0x00010000;

        /// <summary>
        /// AUTO_SPACE_BEFORE, AUTO_SPACE_AFTER and HTML_TEMP_PARA take the next three bits, 0x20000
        /// to 0x80000, again clear of every value above.
        /// </summary>
        public const int AUTO_SPACE_BEFORE = 0x00020000;
        public const int AUTO_SPACE_AFTER = 0x00040000;
        public const int HTML_TEMP_PARA = 0x00080000;

        /// <summary>
        /// The flow values are a small enumeration, not bit flags. FLOW_DEF is zero, so it cannot
        /// be found with a bitwise AND and must be tested with equality; an int that was never
        /// assigned reads as FLOW_DEF.
        /// </summary>
        public const int FLOW_DEF = 0x0;
        public const int FLOW_LTR = 0x1;
        public const int FLOW_RTL = 0x2;

        /// <summary>
        /// The EMF object type codes run 0 to 9 and are compared by equality. Zero is the invalid
        /// type, which is also what a zero-initialized field such as StrMetaObject.ObjectType holds
        /// until it is set.
        /// </summary>
        public const int EmfObjectTypeInvalid = 0;
        public const int EmfObjectTypeBrush = 1;
        public const int EmfObjectTypePen = 2;
        public const int EmfObjectTypePath = 3;
        public const int EmfObjectTypeRegion = 4;
        public const int EmfObjectTypeImage = 5;
        public const int EmfObjectTypeFont = 6;
        public const int EmfObjectTypeStringFormat = 7;
        public const int EmfObjectTypeImageAttributes = 8;
        public const int EmfObjectTypeCustomLineCap = 9;

        public const int META_WMF = 1;  // Standard WMF metafile
        public const int META_WMF_PLACEABLE = 2;  // Custom placeable WMF metafile
        public const int META_EMF = 3;  // Standard EMF metafile (no EMF+ records)
        public const int META_EMF_PLUS_ONLY = 4;  // EMF+ file with only EMF+ records
        public const int META_EMF_PLUS_DUAL = 5;  // EMF+ file with both EMF and EMF+ records

        /// <summary>
        /// The RMSG codes run 0 to 32 with RMSG_NO_ERROR as zero, so a zero result means no error.
        /// RMSG_TEMP, further down, sits at 48, outside that run.
        /// </summary>
        public const int RMSG_NO_ERROR = 0;
        public const int RMSG_BAD_BMP_FILE = 1;
        public const int RMSG_CREATE_NEW_FILE = 2;
        public const int RMSG_ERR_DIB_CREATE = 3;
        public const int RMSG_ERR_FILE_LENGTH = 4;
        public const int RMSG_ERR_FILE_OPEN = 5;
        public const int RMSG_ERR_FILE_READ = 6;
        public const int RMSG_ERR_FILE_SEEK = 7;
        public const int RMSG_ERR_FILE_WRITE = 8;
        public const int RMSG_ERR_FONT_CREATE = 9;
        public const int RMSG_ERR_FONT_SELECT = 10;
        public const int RMSG_ERR_INIT_BMP = 11;
        public const int RMSG_ERR_MEM_LOCK = 12;
        public const int RMSG_ERR_META_ACCESS = 13;
        public const int RMSG_ERR_META_BAD_FILE = 14;
        public const int RMSG_ERR_META_COPY = 15;
        public const int RMSG_ERR_META_CREATE = 16;
        public const int RMSG_ERR_META_READ = 17;
        public const int RMSG_ERR_META_RECREATE = 18;
        public const int RMSG_ERR_PICT_FILE_FMT = 19;
        public const int RMSG_ERR_PICT_FILE_OPEN = 20;
        public const int RMSG_ERR_PICT_FILE_READ = 21;
        public const int RMSG_LINE_TOO_LONG = 22;
        public const int RMSG_OUT_OF_MEM = 23;
        public const int RMSG_READ_ABORTED = 24;
        public const int RMSG_REPLACE_STRING = 25;
        public const int RMSG_SAVE_INCOMPL = 26;
        public const int RMSG_UNEXPECTED_EOF = 27;
        public const int RMSG_ERR_FILE_ACCESS = 28;
        public const int RMSG_ERR_ENH_META_HDR = 29;
        public const int RMSG_GET_ENH_META = 30;
        public const int RMSG_ENH_META_REC = 31;
        public const int RMSG_EXPIRED = 32;

        /// <summary>
        /// The field type codes start at 1, so a zero type matches neither PDFFIELD_SIGNATURE nor
        /// PDFFIELD_TEXT.
        /// </summary>
        public const int PDFFIELD_SIGNATURE = 1;
        public const int PDFFIELD_TEXT = 2;

        /// <summary>
        /// MAX_MSGS sets the length of MsgString, so any index into that array must stay within 0
        /// to 199.
        /// </summary>
        internal const int MAX_MSGS = 200;

        internal const int INDENT = 2;

        internal const int UNICHAR_DEF_WIDTH = 1000;

        public const int RMSG_TEMP = 48;

        internal const int MAX_STATES = 50;

        /// <summary>
        /// PDFELE_PARA is zero, so the type field of a new ClsPdfElem, which defaults to zero,
        /// reads as a paragraph until it is set. The other element kinds follow as consecutive
        /// codes up to PDFELE_DIV at 9.
        /// </summary>
        internal const int PDFELE_PARA = 0;
        internal const int PDFELE_OL = 1;
        internal const int PDFELE_UL = 2;
        internal const int PDFELE_LI = 3;
        internal const int PDFELE_TABLE = 4;
        internal const int PDFELE_THEAD = 5;
        internal const int PDFELE_TBODY = 6;
        internal const int PDFELE_TR = 7;
        internal const int PDFELE_TD = 8;
        internal const int PDFELE_DIV = 9;

        internal const int MAX_EXT_FONTS = 500;

        internal const int HIST_BUF_SIZE = 20;
        /// <summary>
        /// PI is a ten-decimal literal rather than Math.PI, so results computed with it can differ
        /// from Math.PI-based ones in the last digits.
        /// </summary>
        internal const double PI = 3.1415926535;

        /// <summary>
        /// The link kinds are consecutive codes 0 to 2, compared by equality.
        /// </summary>
        internal const int PDFLINK_EXT = 0;
        internal const int PDFLINK_INT = 1;
        internal const int PDFLINK_DEST = 2;

        /// <summary>
        /// STREAM_NONE is zero, so the StreamType field of a new ClsPdfOut starts as STREAM_NONE.
        /// </summary>
        internal const int STREAM_NONE = 0;
        internal const int STREAM_CONTENT = 1;
        internal const int STREAM_RESOURCE = 2;
        internal const int STREAM_FIELD = 3;

        /// <summary>
        /// POFLAG_NO_CR_LF and POFLAG_NO_FLUSH are separate bits and can be ORed together.
        /// </summary>
        internal const int POFLAG_NO_CR_LF = 1;
        internal const int POFLAG_NO_FLUSH = 2;

        internal const int PARAM_NONE = 0;
        internal const int PARAM_INT = 1;
        internal const int PARAM_DBL = 2;

        /// <summary>
        /// These are ASCII character codes. A char compares with them directly, for example c ==
        /// QUOTE for the double-quote character.
        /// </summary>
        internal const int TAB = 9;
        internal const int ESCAPE = 27;
        internal const int QUOTE = 34;

        /// <summary>
        /// PATH_NONE is zero, so a new ClsState has PathFlag equal to PATH_NONE until a path is
        /// started.
        /// </summary>
        internal const int PATH_NONE = 0;
        internal const int PATH_BEGUN = 1;
        internal const int PATH_ENDED = 2;

        /// <summary>
        /// The corner codes are an enumeration 0 to 3 compared by equality, not bits.
        /// </summary>
        internal const int TOP_RIGHT = 0;
        internal const int TOP_LEFT = 1;
        internal const int BOT_LEFT = 2;
        internal const int BOT_RIGHT = 3;

        /// <summary>
        /// These values match the bit positions of the PDF font descriptor Flags entry: 1, 2, 4, 8,
        /// 32 and 64 for the low bits, and 65536, 131072 and 262144 for bits 17 to 19. Combine them
        /// with OR to build the value.
        /// </summary>
        internal const int FONT_FLAG_FIXED = 1;
        internal const int FONT_FLAG_SHERIF = 2;
        internal const int FONT_FLAG_SYMBOLIC = 4;
        internal const int FONT_FLAG_SCRIPT = 8;
        internal const int FONT_FLAG_NON_SYMBOLIC = 32;
        internal const int FONT_FLAG_ITALIC = 64;
        internal const int FONT_FLAG_CAPS = 65536;
        internal const int FONT_FLAG_SCAPS = 131072;
        internal const int FONT_FLAG_FORCE_BOLD = 262144;

        internal const int OFLAG_MSG_SHOWN = 512;

        /// <summary>
        /// These three fields are static, so every PdfConverter in the process reads and writes the
        /// same copies, not one set per document.
        /// </summary>
        internal static int PdcInitFlags;
        internal static int PdcLastMsg;
        internal static string PdcLastDebugMsg;

        /// <summary>
        /// MsgString is static and is created once with MAX_MSGS null entries. A slot stays null
        /// until code assigns it, so readers must allow for null.
        /// </summary>
        internal static string[] MsgString = new string[MAX_MSGS];

        /// <summary>
        /// Matches the Win32 LOGPEN layout: a pen style, a width held as an x/y pair, and a
        /// COLORREF.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct LOGPEN
        {
            internal uint lopnStyle;
            internal int lopnWidthX;
            internal int lopnWidthY;
            internal uint lopnColor;
        }

        /// <summary>
        /// LOGBRUSH with a 32-bit lbHatch; LOGBRUSH64 below is the same layout with an 8-byte
        /// hatch, for data whose hatch field is pointer-sized on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct LOGBRUSH
        {
            internal uint lbStyle;
            internal uint lbColor;
            internal int lbHatch;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct LOGBRUSH64
        {
            internal uint lbStyle;
            internal uint lbColor;
            internal long lbHatch;
        }

        /// <summary>
        /// elpHatch is an IntPtr, so Marshal.SizeOf of this struct, and every field offset after
        /// elpHatch, changes between 32-bit and 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct EXTLOGPEN
        {
            internal uint elpPenStyle;
            internal uint elpWidth;
            internal uint elpBrushStyle;
            internal uint elpColor;
            internal IntPtr elpHatch;
            internal uint elpNumEntries;
        }

        /// <summary>
        /// The byte order is blue, green, red, reserved, which is the order of DIB color table
        /// entries, not the red-first order of a COLORREF.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct RGBQUAD
        {
            internal byte rgbBlue;
            internal byte rgbGreen;
            internal byte rgbRed;
            internal byte rgbReserved;
        }

        /// <summary>
        /// SetRef fills misc, Flow, Encoder and Objects from Context. Gdi is not set by anything in
        /// this class, so it stays null unless other code assigns it.
        /// </summary>
        internal PdfDocument Context = null;
        internal DrawingOperations Gdi = null;
        internal PdfDocumentWriter Objects = null;
        internal CMisc misc = null;
        internal Deflater Flow = null;
        internal PdfEncryptor Encoder = null;

        /// <summary>
        /// Leaves Context null. The unit conversions dereference Context, and SetRef reads from it,
        /// so both fail until Context is given a value.
        /// </summary>
        internal PdfConverter()
        {
        }

        internal PdfConverter(PdfDocument Pdn)
        {
            Context = Pdn;
        }

        /// <summary>
        /// Copies the current references from Context into this instance's fields. If Context later
        /// replaces one of those objects, this instance keeps the old one until SetRef runs again.
        /// The method always returns true.
        /// </summary>
        internal bool SetRef()
        {
            misc = Context.misc;
            Flow = Context.Flow;
            Encoder = Context.Encoder;
            Objects = Context.Objects;

            return true;
        }

        /// <summary>
        /// Converts points (72 per inch) to screen pixels with rounding through MulDiv. At ScrResX
        /// = 96, PointsToScrX(72) = 72*96/72 = 96, and PointsToScrX(10) = 720/72 = 10.
        /// </summary>
        internal int PointsToScrX(int x)
        {
            return MulDiv(x, Context.ScrResX, 72);
        }

        /// <summary>
        /// The inverse of PointsToScrX. At ScrResX = 96, ScrToPointsX(10) = 720/96 = 7 remainder
        /// 48; 48*2 &gt;= 96, so MulDiv rounds the result up to 8.
        /// </summary>
        internal int ScrToPointsX(int x)
        {
            return MulDiv(x, 72, Context.ScrResX);
        }

        /// <summary>
        /// The Y versions use ScrResY instead of ScrResX, so they stay correct when horizontal and
        /// vertical resolution differ.
        /// </summary>
        internal int PointsToScrY(int x)
        {
            return MulDiv(x, Context.ScrResY, 72);
        }

        internal int ScrToPointsY(int x)
        {
            return MulDiv(x, 72, Context.ScrResY);
        }

        /// <summary>
        /// Twips are 1440 per inch. At ScrResX = 96, TwipsToScrX(1440) = 1440*96/1440 = 96 pixels,
        /// and ScrToTwipsX(96) gives 1440 back.
        /// </summary>
        internal int TwipsToScrX(int x)
        {
            return MulDiv(x, Context.ScrResX, 1440);
        }

        internal int ScrToTwipsX(int x)
        {
            return MulDiv(x, 1440, Context.ScrResX);
        }

        internal int TwipsToScrY(int x)
        {
            return MulDiv(x, Context.ScrResY, 1440);
        }

        internal int ScrToTwipsY(int x)
        {
            return MulDiv(x, 1440, Context.ScrResY);
        }

        /// <summary>
        /// There are 635 EMUs per twip (914400 per inch divided by 1440). The integer division
        /// truncates toward zero, so 914400 gives 1440 and 634 gives 0.
        /// </summary>
        internal int EmuToTwips(int x)
        {
            return x / 635;
        }

        /// <summary>
        /// The product is an int. Above 3,381,864 twips it exceeds int range and, in C#'s default
        /// unchecked context, wraps to a wrong value instead of throwing.
        /// </summary>
        internal int TwipsToEmu(int x)
        {
            return x * 635;
        }

        /// <summary>
        /// Float division keeps fractions: 2880 twips gives 2.0 and 720 gives 0.5.
        /// </summary>
        internal float TwipsToInches(int x)
        {
            return x / 1440f;
        }

        /// <summary>
        /// The product is cast to int before being returned as float, so the result is always a
        /// whole number truncated toward zero. For example, 1.5 inches gives 2160, and 0.0007
        /// inches (1.008 twips) gives 1.
        /// </summary>
        internal float InchesToTwips(double x)
        {
            return (int)(x * 1440.0);
        }

        /// <summary>
        /// 1440 twips is one inch, 2.54 cm, which the formula reproduces: 1440*254/144000 = 2.54.
        /// </summary>
        internal float TwipsToCm(int x)
        {
            return x * 254f / 144000f;
        }

        /// <summary>
        /// One centimetre is about 566.93 twips, and the cast truncates, so CmToTwips(1.0) returns
        /// 566.
        /// </summary>
        internal int CmToTwips(double x)
        {
            return (int)(x * 1440.0 * 100.0 / 254.0);
        }

        internal float PointsToInches(int x)
        {
            return x / 72f;
        }

        /// <summary>
        /// The cast truncates, so 1.5 inches gives 108 points, and 0.99 gives 71 (71.28 truncated).
        /// </summary>
        internal int InchesToPoints(float x)
        {
            return (int)(x * 72f);
        }

        internal float TwipsToPoints(int x)
        {
            return x / 20f;
        }

        /// <summary>
        /// There are 20 twips per point, truncated: 10.5 points gives 210, and 10.99 gives 219.
        /// </summary>
        internal int PointsToTwips(float x)
        {
            return (int)(x * 20f);
        }

        /// <summary>
        /// Takes whole millimetres as an int, so fractional millimetres have to be rounded by the
        /// caller before conversion.
        /// </summary>
        internal float MmToInches(int x)
        {
            return x / 25.4f;
        }

        internal float InchesToMm(float x)
        {
            return x * 25.4f;
        }

        internal float CmToInches(float x)
        {
            return x / 2.54f;
        }

        internal float InchesToCm(float x)
        {
            return x * 2.54f;
        }

        /// <summary>
        /// Clears the given bits in the caller's variable through the ref parameter and returns the
        /// new value. ResetLongFlag below does exactly the same on an int, despite its name.
        /// </summary>
        internal static int ResetUintFlag(ref int flags, int flag)
        {
            return flags = flags & ~flag;
        }

        internal static int ResetLongFlag(ref int flags, int flag)
        {
            return flags = flags & ~flag;
        }

        /// <summary>
        /// Unlike the two ref versions, this only returns the cleared value and leaves the caller's
        /// variable alone; example: ResetFlag(0x3F0, PARA_BOX_TOP) returns 0x3E0.
        /// </summary>
        internal static int ResetFlag(int flags, int flag)
        {
            return flags & ~flag;
        }

        /// <summary>
        /// x becomes the high byte and y the low byte, so MakeWord(0x12, 0x34) = 0x1234. This is
        /// the opposite byte order from MakeUshort further down, which takes the first byte as the
        /// low one.
        /// </summary>
        internal ushort MakeWord(byte x, byte y)
        {
            return (ushort)(x << 8 | y);
        }

        /// <summary>
        /// Checks only ASCII a to z, so accented and other non-ASCII lower-case letters return
        /// false.
        /// </summary>
        internal bool IsLcChar(char x)
        {
            return x >= 'a' && x <= 'z';
        }

        /// <summary>
        /// The True and False overloads turn each kind of value into a bool: numbers test non-zero,
        /// reference types test non-null, and IntPtr tests against IntPtr.Zero. For strings and
        /// arrays, an empty but non-null value still counts as True.
        /// </summary>
        internal bool True(int x)
        {
            return x != 0;
        }

        internal bool False(int x)
        {
            return x == 0;
        }

        internal bool True(uint x)
        {
            return x != 0;
        }

        internal bool False(uint x)
        {
            return x == 0;
        }

        internal bool True(bool x)
        {
            return x;
        }

        internal bool False(bool x)
        {
            return !x;
        }

        internal bool True(string x)
        {
            return x != null;
        }

        internal bool False(string x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Graphics x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Graphics x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Bitmap x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Bitmap x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Pen x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Pen x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Brush x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Brush x)
        {
            return x == null;
        }

        internal bool True(System.Windows.Forms.Cursor x)
        {
            return x != null;
        }

        internal bool False(System.Windows.Forms.Cursor x)
        {
            return x == null;
        }

        internal bool True(System.Windows.Forms.Control x)
        {
            return x != null;
        }

        internal bool False(System.Windows.Forms.Control x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Region x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Region x)
        {
            return x == null;
        }

        internal bool True(System.Drawing.Font x)
        {
            return x != null;
        }

        internal bool False(System.Drawing.Font x)
        {
            return x == null;
        }

        internal bool True(System.Windows.Forms.InputLanguage x)
        {
            return x != null;
        }

        internal bool False(System.Windows.Forms.InputLanguage x)
        {
            return x == null;
        }

        internal bool True(char[] x)
        {
            return x != null;
        }

        internal bool False(char[] x)
        {
            return x == null;
        }

        internal bool True(byte[] x)
        {
            return x != null;
        }

        internal bool False(byte[] x)
        {
            return x == null;
        }

        internal bool True(int[] x)
        {
            return x != null;
        }

        internal bool False(int[] x)
        {
            return x == null;
        }

        internal bool True(ushort[] x)
        {
            return x != null;
        }

        internal bool False(ushort[] x)
        {
            return x == null;
        }

        internal bool True(IntPtr x)
        {
            return x != IntPtr.Zero;
        }

        internal bool False(IntPtr x)
        {
            return x == IntPtr.Zero;
        }

        /// <summary>
        /// Scales x by y/z and rounds the quotient up when the remainder is at least half of z. For
        /// example, MulDiv(10, 72, 96): 720/96 = 7 remainder 48, and 48*2 &gt;= 96, so the result
        /// is 8.
        /// </summary>
        internal int MulDiv(int x, int y, int z)
        {
            // The product is computed in int, so x*y beyond int range wraps before the division. z
            // must not be zero, or the division throws DivideByZeroException.
            int product = x * y;
            int result = product / z;
            int remainder = product % z;
            // The half-step test doubles the remainder, so it holds for odd z too. For a negative
            // product the remainder is negative and the quotient is truncated toward zero, so
            // negatives are never incremented here.
            if (remainder * 2 >= z) result++;
            return result;
        }

        /// <summary>
        /// Rounds the magnitude to the nearest multiple of step, with halves going away from zero,
        /// then restores the sign. With step 5: 8 gives (8+2)/5*5 = 10, 7 gives 5, and -8 gives
        /// -10. step must not be zero.
        /// </summary>
        internal int RoundInt(int val, int step)
        {
            bool negative = false;
            if (val < 0)
            {
                val = -val;
                negative = true;
            }

            int rounded = step * ((val + step / 2) / step);
            return negative ? -rounded : rounded;
        }

        /// <summary>
        /// Scans only up to the first NUL or the array's end, whichever comes first. A NUL
        /// character can therefore never be found: the loop stops on it before comparing.
        /// </summary>
        internal bool lstrchr(char[] InStr, char chr)
        {
            for (int i = 0; i < InStr.Length && InStr[i] != 0; i++)
            {
                if (InStr[i] == chr) return true;
            }
            return false;
        }

        /// <summary>
        /// Always returns true, so the result carries no information.
        /// </summary>
        internal bool SwapInts(ref int pVal1, ref int pVal2)
        {
            int temp = pVal1;
            pVal1 = pVal2;
            pVal2 = temp;
            return true;
        }

        /// <summary>
        /// Turns width and height into right and bottom edges: X 10, Width 5 gives left 10, right
        /// 15. FromRect and ToRectangle do the same conversion in the other direction.
        /// </summary>
        internal DrawingOperations.RECT ToRect(System.Drawing.Rectangle rect)
        {
            return new DrawingOperations.RECT { left = rect.X, top = rect.Y, right = rect.X + rect.Width, bottom = rect.Y + rect.Height };
        }

        internal System.Drawing.Rectangle FromRect(DrawingOperations.RECT OurRect)
        {
            return System.Drawing.Rectangle.FromLTRB(OurRect.left, OurRect.top, OurRect.right, OurRect.bottom);
        }

        internal System.Drawing.Rectangle ToRectangle(DrawingOperations.RECT OurRect)
        {
            return System.Drawing.Rectangle.FromLTRB(OurRect.left, OurRect.top, OurRect.right, OurRect.bottom);
        }

        /// <summary>
        /// Assigns all four members, as an out parameter needs, and takes right and bottom as
        /// edges, not as width and height.
        /// </summary>
        internal void SetRect(out DrawingOperations.RECT OurRect, int x, int y, int right, int bottom)
        {
            OurRect.left = x;
            OurRect.top = y;
            OurRect.right = right;
            OurRect.bottom = bottom;
        }

        /// <summary>
        /// A null array gives 0, and an array without a NUL terminator gives its full length.
        /// </summary>
        internal int lstrlen(char[] str)
        {
            if (False(str)) return 0;

            int size = str.Length;
            int len = 0;
            while (len < size && str[len] != 0) len++;
            return len;
        }

        /// <summary>
        /// Copies str2 up to its NUL terminator and then writes a terminator, so str1 needs at
        /// least lstrlen(str2)+1 elements or the copy throws IndexOutOfRangeException. When str2 is
        /// null or empty, only str1[0] is set to NUL, so str1 must then have at least one element.
        /// </summary>
        internal void lstrcpy(char[] str1, char[] str2)
        {
            int len = lstrlen(str2);
            if (len > 0)
            {
                int i;
                for (i = 0; i < len; i++) str1[i] = str2[i];
                str1[i] = '\0';
            }
            else str1[0] = '\0';
        }

        /// <summary>
        /// Appends at str1's current NUL terminator. str1 needs room for both strings plus one.
        /// When str2 is null or empty, str1 is left untouched.
        /// </summary>
        internal void lstrcat(char[] str1, char[] str2)
        {
            int len = lstrlen(str2);
            if (len > 0)
            {
                int start = lstrlen(str1);
                int i;
                for (i = 0; i < len; i++) str1[start + i] = str2[i];
                str1[start + i] = '\0';
            }
        }

        /// <summary>
        /// Turns a character code into a one-character string, so 65 gives "A".
        /// </summary>
        internal string ToStr(int val)
        {
            return new string((char)val, 1);
        }

        /// <summary>
        /// Formats as lower-case hex with no zero padding, so 10 gives "a" and 255 gives "ff". A
        /// negative value shows as its 32-bit two's complement, so -1 gives "ffffffff".
        /// </summary>
        internal string ToHex2(int val)
        {
            return string.Format("{0:x}", val);
        }

        /// <summary>
        /// The FarMove overloads copy forward, element by element, and do nothing for a count of 0.
        /// They are not meant for overlapping ranges within one array; FarMoveOl handles that case.
        /// </summary>
        internal void FarMove(int[] src, int[] dest, int count)
        {
            for (int i = 0; i < count; i++) dest[i] = src[i];
        }

        internal void FarMove(char[] src, char[] dest, int count)
        {
            for (int i = 0; i < count; i++) dest[i] = src[i];
        }

        internal void FarMove(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
        {
            for (int i = 0; i < count; i++) dest[DestIdx + i] = src[SrcIdx + i];
        }

        internal void FarMove(ushort[] src, int SrcIdx, ushort[] dest, int DestIdx, int count)
        {
            for (int i = 0; i < count; i++) dest[DestIdx + i] = src[SrcIdx + i];
        }

        /// <summary>
        /// Copies within one array, choosing the direction so that overlapping ranges work. With
        /// SrcIdx 0, DestIdx 2 and count 3, it copies backward (ele[4] = ele[2] first), so each
        /// source element is read before it is overwritten.
        /// </summary>
        internal void FarMoveOl(char[] ele, int SrcIdx, int DestIdx, int count)
        {
            if (DestIdx > SrcIdx)
            {
                for (int i = count - 1; i >= 0; i--) ele[DestIdx + i] = ele[SrcIdx + i];
            }
            else
            {
                for (int i = 0; i < count; i++) ele[DestIdx + i] = ele[SrcIdx + i];
            }
        }

        internal void FarMoveOl(ushort[] ele, int SrcIdx, int DestIdx, int count)
        {
            if (DestIdx > SrcIdx)
            {
                for (int i = count - 1; i >= 0; i--) ele[DestIdx + i] = ele[SrcIdx + i];
            }
            else
            {
                for (int i = 0; i < count; i++) ele[DestIdx + i] = ele[SrcIdx + i];
            }
        }

        /// <summary>
        /// Copies through a temporary array, so the result is correct even when src and dest are
        /// the same array and the ranges overlap, at the cost of an extra allocation of count
        /// elements.
        /// </summary>
        internal void FarMoveOl(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
        {
            char[] temp = new char[count];
            for (int i = 0; i < count; i++) temp[i] = src[SrcIdx + i];
            for (int i = 0; i < count; i++) dest[DestIdx + i] = temp[i];
        }

        internal void FarMoveOl(ushort[] src, int SrcIdx, ushort[] dest, int DestIdx, int count)
        {
            ushort[] temp = new ushort[count];
            for (int i = 0; i < count; i++) temp[i] = src[SrcIdx + i];
            for (int i = 0; i < count; i++) dest[DestIdx + i] = temp[i];
        }

        /// <summary>
        /// Fills indices start through start+len-1; a len of 0 writes nothing.
        /// </summary>
        internal void FarMemSet(ushort[] obj, ushort val, int start, int len)
        {
            for (int i = start; i < start + len; i++) obj[i] = val;
        }

        /// <summary>
        /// Returns a new array of the requested size and copies over as many of the old elements as
        /// fit. Shrinking drops the tail, and growing leaves the new slots at their default value.
        /// The caller must keep the returned array, since OldObj itself is not resized, and OldObj
        /// must not be null.
        /// </summary>
        internal byte[] ReAlloc(byte[] OldObj, int count)
        {
            byte[] result = new byte[count];
            int len = Math.Min(count, OldObj.Length);
            Array.Copy(OldObj, result, len);
            return result;
        }

        /// <summary>
        /// Same as the int overload; count is cast to int only for the Math.Min bound.
        /// </summary>
        internal byte[] ReAlloc(byte[] OldObj, uint count)
        {
            byte[] result = new byte[count];
            int len = Math.Min((int)count, OldObj.Length);
            Array.Copy(OldObj, result, len);
            return result;
        }

        internal ushort[] ReAlloc(ushort[] OldObj, int count)
        {
            ushort[] result = new ushort[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal int[] ReAlloc(int[] OldObj, int count)
        {
            int[] result = new int[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal char[] ReAlloc(char[] OldObj, int count)
        {
            char[] result = new char[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        /// <summary>
        /// For these class arrays, only references are copied, so the old and new arrays point to
        /// the same ClsPdfPict objects, and a change made through one is seen through the other.
        /// </summary>
        internal ClsPdfPict[] ReAlloc(ClsPdfPict[] OldObj, int count)
        {
            ClsPdfPict[] result = new ClsPdfPict[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsMcid[] ReAlloc(ClsMcid[] OldObj, int count)
        {
            ClsMcid[] result = new ClsMcid[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsPdfElem[] ReAlloc(ClsPdfElem[] OldObj, int count)
        {
            ClsPdfElem[] result = new ClsPdfElem[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsPdfFont[] ReAlloc(ClsPdfFont[] OldObj, int count)
        {
            ClsPdfFont[] result = new ClsPdfFont[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsFontFile[] ReAlloc(ClsFontFile[] OldObj, int count)
        {
            ClsFontFile[] result = new ClsFontFile[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsPatObject[] ReAlloc(ClsPatObject[] OldObj, int count)
        {
            ClsPatObject[] result = new ClsPatObject[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal ClsEmbedFile[] ReAlloc(ClsEmbedFile[] OldObj, int count)
        {
            ClsEmbedFile[] result = new ClsEmbedFile[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        /// <summary>
        /// For struct arrays, each element is copied by value, but array fields inside a struct,
        /// such as a sign array, are still references shared with the old array's elements.
        /// </summary>
        internal DrawingOperations.LOGFONT[] ReAlloc(DrawingOperations.LOGFONT[] OldObj, int count)
        {
            DrawingOperations.LOGFONT[] result = new DrawingOperations.LOGFONT[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal PdfBookmark[] ReAlloc(PdfBookmark[] OldObj, int count)
        {
            PdfBookmark[] result = new PdfBookmark[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal StrPdfRadio[] ReAlloc(StrPdfRadio[] OldObj, int count)
        {
            StrPdfRadio[] result = new StrPdfRadio[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal StrPdfHlink[] ReAlloc(StrPdfHlink[] OldObj, int count)
        {
            StrPdfHlink[] result = new StrPdfHlink[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal StrPdfField[] ReAlloc(StrPdfField[] OldObj, int count)
        {
            StrPdfField[] result = new StrPdfField[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        internal StrHandleTable[] ReAlloc(StrHandleTable[] OldObj, int count)
        {
            StrHandleTable[] result = new StrHandleTable[count];
            for (int i = 0; i < count && i < OldObj.Length; i++) result[i] = OldObj[i];
            return result;
        }

        /// <summary>
        /// Returns the tail from idx to the end. idx equal to the array length gives an empty
        /// array.
        /// </summary>
        internal ushort[] CopyArray(ushort[] ar, int idx)
        {
            int len = ar.Length;
            ushort[] result = new ushort[len - idx];
            for (int i = idx; i < len; i++) result[i - idx] = ar[i];
            return result;
        }

        /// <summary>
        /// Returns len elements starting at idx. idx+len must not pass the end of ar, or the copy
        /// throws.
        /// </summary>
        internal ushort[] CopyArray(ushort[] ar, int idx, int len)
        {
            ushort[] result = new ushort[len];
            for (int i = 0; i < len; i++) result[i] = ar[i + idx];
            return result;
        }

        internal char[] CopyArray(char[] ar, int idx)
        {
            int len = ar.Length;
            char[] result = new char[len - idx];
            for (int i = idx; i < len; i++) result[i - idx] = ar[i];
            return result;
        }

        internal char[] CopyArray(char[] ar, int idx, int len)
        {
            char[] result = new char[len];
            for (int i = 0; i < len; i++) result[i] = ar[i + idx];
            return result;
        }

        /// <summary>
        /// Writes src[0..len-1] into dest starting at DestIdx. dest is changed in place, and
        /// nothing is returned.
        /// </summary>
        internal void CopyArray(char[] src, char[] dest, int DestIdx, int len)
        {
            for (int i = 0; i < len; i++) dest[DestIdx + i] = src[i];
        }

        internal void CopyArray(byte[] src, int SrcIdx, byte[] dest, int DestIdx, int len)
        {
            for (int i = 0; i < len; i++) dest[DestIdx + i] = src[SrcIdx + i];
        }

        /// <summary>
        /// dest itself is not changed. The result is a new array of dest.Length+len with len
        /// elements of src, starting at idx, after dest's contents, so the caller has to use the
        /// returned array.
        /// </summary>
        internal char[] AppendArray(char[] src, int idx, int len, char[] dest)
        {
            int DestLen = dest.Length;
            char[] result = ReAlloc(dest, DestLen + len);
            for (int i = 0; i < len; i++) result[DestLen + i] = src[i + idx];
            return result;
        }

        /// <summary>
        /// Reads two 16-bit values with the low word first, so bytes 01 02 03 04 give 0x04030201,
        /// and off moves forward by 4.
        /// </summary>
        internal static uint MakeUint(byte[] data, ref int off)
        {
            uint low = MakeUshort(data, ref off);
            uint high = MakeUshort(data, ref off);
            return (high << 16) + low;
        }

        /// <summary>
        /// Reads the low byte first, so bytes 34 12 give 0x1234. With null data it returns 0 but
        /// still moves off forward by 2, which is what lets the SizeOf methods below measure a
        /// layout without any bytes.
        /// </summary>
        internal static ushort MakeUshort(byte[] data, ref int off)
        {
            ushort low = (ushort)(data != null ? data[off] : 0);
            off++;
            ushort high = (ushort)(data != null ? data[off] : 0);
            off++;
            return (ushort)((high << 8) + low);
        }

        /// <summary>
        /// With null data it returns 0 but still moves off forward by one.
        /// </summary>
        internal static byte MakeByte(byte[] data, ref int off)
        {
            byte val = data == null ? (byte)0 : data[off];
            off++;
            return val;
        }

        /// <summary>
        /// Each byte becomes the char with the same code. With null data, every position becomes a
        /// space, and off still moves forward by size.
        /// </summary>
        internal static string MakeString(byte[] data, ref int off, int size)
        {
            char[] chars = new char[size];
            for (int i = 0; i < size; i++)
            {
                chars[i] = data != null ? (char)data[off] : ' ';
                off++;
            }
            return new string(chars, 0, size);
        }

        /// <summary>
        /// Writes the low 16 bits first and then the high 16 bits, mirroring MakeUint, so SaveUint
        /// followed by MakeUint at the same offset gives back the same value.
        /// </summary>
        internal static void SaveUint(uint val, byte[] data, ref int off)
        {
            SaveUshort((ushort)(val & 0xFFFF), data, ref off);
            SaveUshort((ushort)(val >> 16), data, ref off);
        }

        /// <summary>
        /// Writes the low byte first, mirroring MakeUshort, and moves off forward by 2. data must
        /// have room at off and off+1.
        /// </summary>
        internal static void SaveUshort(ushort val, byte[] data, ref int off)
        {
            data[off] = (byte)(val & 0xFF);
            off++;
            data[off] = (byte)(val >> 8);
            off++;
        }

        /// <summary>
        /// Writes exactly size bytes: longer strings are cut off at size, and shorter ones are
        /// padded with zero bytes. Each char keeps only its low 8 bits, so characters above 255 do
        /// not come through unchanged.
        /// </summary>
        internal static void SaveString(string str, byte[] data, ref int off, int size)
        {
            int len = str.Length;
            int i;
            for (i = 0; i < len && i < size; i++, off++) data[off] = (byte)str[i];
            for (i = len; i < size; i++, off++) data[off] = 0;
        }

        /// <summary>
        /// Needs misc to be set, as SetRef does; otherwise the first OurPrintf call throws
        /// NullReferenceException.
        /// </summary>
        internal void TraceStack()
        {
            StackTrace trace = new StackTrace();
            int count = trace.FrameCount;

            misc.OurPrintf(new object[] { "***************************" });
            misc.OurPrintf(new object[] { "Frame Count:", count - 1 });

            // Frame 0 is TraceStack itself, so the loop starts at 1 and the printed count is
            // reduced by one to match the frames listed.
            for (int i = 1; i < count; i++)
            {
                StackFrame frame = trace.GetFrame(i);
                System.Reflection.MethodBase method = frame.GetMethod();
                misc.OurPrintf(new object[] { "  Method:", method.Name });
            }
        }

        internal class ClsPdfPict
        {
            internal byte[] pStream;
            internal int len;
            internal int width;
            internal int height;
            internal int obj;
            internal int BitCount;
            internal RGBQUAD[] pColor;
            internal byte[] pMem;
            internal int pMemSize;
            internal int TerPict;
            internal int SubPict;
            internal bool encrypted;
            internal bool IsXparent;
            internal int XparentColor;
            internal bool HasAlphaChannel;
            internal int AlphaPictId;
            internal bool IsAlphaChannel;
            internal bool IsJpeg;
        }

        /// <summary>
        /// Sequential layout with CharSet.Unicode, so the ByValTStr string fields take two bytes
        /// per character: CertName reserves 300 characters and DateTime 50. A default instance has
        /// null sign and reserved arrays, so init or SetSize has to run before the struct is
        /// marshaled or copied.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct StrPdfField
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] sign;
            public bool begin;
            public int page;
            public int x;
            public int y;
            public int width;
            public int height;
            public int OrigY;
            public int type;
            public int obj;
            public int ObjSign;
            public int ObjField;
            public int SigSpaceOff;
            public int SigSpaceLen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 300)]
            public string CertName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string DateTime;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 300)]
            public byte[] reserved;

            /// <summary>
            /// Allocates the fixed arrays on this instance and returns a copy of it, so both the
            /// variable it was called on and the returned value hold the new arrays.
            /// </summary>
            public StrPdfField init()
            {
                SetSize();
                return this;
            }

            /// <summary>
            /// Replaces both arrays with fresh zeroed ones, sized to the SizeConst values the
            /// marshaler uses for them, so any earlier sign or reserved bytes are lost.
            /// </summary>
            public void SetSize()
            {
                sign = new byte[2];
                reserved = new byte[300];
            }

            /// <summary>
            /// MemberwiseClone copies the field values, and the copy would share the sign and
            /// reserved arrays with the original; SetSize gives it new arrays. Only the sign bytes
            /// are then copied back, so the copy's reserved array comes back all zeros.
            /// </summary>
            internal StrPdfField Copy()
            {
                StrPdfField copy = (StrPdfField)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }

            /// <summary>
            /// Marshals the struct into unmanaged memory and reads out Marshal.SizeOf(this) bytes,
            /// so the result holds the marshaled layout (4-byte bools, two-byte fixed-length
            /// strings), not the managed field values. The temporary memory is freed before
            /// returning.
            /// </summary>
            public byte[] ToByteArray()
            {
                int size = Marshal.SizeOf(this);
                IntPtr ptr = Marshal.AllocCoTaskMem(size + 1);
                Marshal.StructureToPtr(this, ptr, true);
                byte[] bytes = new byte[size];
                for (int i = 0; i < size; i++) bytes[i] = Marshal.ReadByte(ptr, i);
                Marshal.FreeCoTaskMem(ptr);
                return bytes;
            }
        }

        /// <summary>
        /// StrPdfJpeg, StrPdfEmbedFont, StrPdfAlphaPict, PdfBookmark and StrPdfHlink follow the
        /// same init, SetSize and Copy pattern as StrPdfField, but only the two-byte sign array
        /// needs allocating.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfJpeg
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int SrcWidth;
            internal int SrcHeight;
            internal int DestX;
            internal int DestY;
            internal int DestWidth;
            internal int DestHeight;
            internal int length;

            internal StrPdfJpeg init()
            {
                SetSize();
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            /// <summary>
            /// Copy gives the new value its own sign array holding the same bytes; every other
            /// field is copied as it stands.
            /// </summary>
            internal StrPdfJpeg Copy()
            {
                StrPdfJpeg copy = (StrPdfJpeg)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfEmbedFont
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int length;

            internal StrPdfEmbedFont init()
            {
                SetSize();
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            internal StrPdfEmbedFont Copy()
            {
                StrPdfEmbedFont copy = (StrPdfEmbedFont)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfAlphaPict
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int SrcWidth;
            internal int SrcHeight;
            internal int DestX;
            internal int DestY;
            internal int DestWidth;
            internal int DestHeight;
            internal int length;

            internal StrPdfAlphaPict init()
            {
                SetSize();
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            internal StrPdfAlphaPict Copy()
            {
                StrPdfAlphaPict copy = (StrPdfAlphaPict)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfShape
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int ShapeType;
            internal int x;
            internal int y;
            internal int x2;
            internal int y2;
            internal int width;
            internal int height;
            internal bool fill;
            internal int alpha;
            internal int color;
            internal int PenWidth;
            internal int PenType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] reserved;

            /// <summary>
            /// Writes a fixed two-byte signature into sign and allocates a 40-byte reserved block.
            /// This struct has no SetSize or Copy, so a plain assignment shares both arrays with
            /// the original.
            /// </summary>
            internal StrPdfShape init()
            {
                sign = new byte[2];
                sign[0] = 83;
                sign[1] = 72;
                reserved = new byte[40];
                for (int i = 0; i < 40; i++) reserved[i] = 0;
                return this;
            }
        }

        /// <summary>
        /// Holds the same list of element fields as the ClsPdfElem class, here with fixed
        /// marshaling sizes: ListText up to 10 characters, and a 40-byte reserved block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfElem
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int type;
            internal int level;
            internal int line;
            internal int HeadingLevel;
            internal int LeftIndent;
            internal int RightIndent;
            internal int FirstIndent;
            internal int ParaFlags;
            internal int pflags;
            internal int SpaceBefore;
            internal int SpaceAfter;
            internal int SpaceBetween;
            internal int flow;
            internal int TextAngle;
            internal bool filled;
            internal int BkColor;
            internal int x;
            internal int y;
            internal int width;
            internal int height;
            internal int LeftMargin;
            internal int RightMargin;
            internal int TopMargin;
            internal int BotMargin;
            internal int LeftBrdrWidth;
            internal int RightBrdrWidth;
            internal int TopBrdrWidth;
            internal int BotBrdrWidth;
            internal int flags;
            internal int LeftBrdrColor;
            internal int RightBrdrColor;
            internal int TopBrdrColor;
            internal int BotBrdrColor;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            internal string ListText;
            internal int RowSpan;
            internal int ColSpan;
            internal int FirstMcid;
            internal int LastMcid;
            internal int CellId;
            internal int CellLevel;
            internal int row;
            internal int ParentCell;
            internal int ParaId;
            internal int obj;
            internal int AttribObj;
            internal int parent;
            internal int FirstChild;
            internal int LastChild;
            internal int UnsortedIdx;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] reserved;

            /// <summary>
            /// Sets a fixed two-byte signature, different from the one StrPdfShape uses, and
            /// allocates a zeroed reserved block.
            /// </summary>
            internal StrPdfElem init()
            {
                sign = new byte[2];
                sign[0] = 69;
                sign[1] = 76;
                reserved = new byte[40];
                for (int i = 0; i < 40; i++) reserved[i] = 0;
                return this;
            }

            /// <summary>
            /// Unlike init, SetSize leaves sign zeroed, so Copy relies on copying the sign bytes
            /// back afterwards.
            /// </summary>
            internal void SetSize()
            {
                sign = new byte[2];
                reserved = new byte[40];
            }

            /// <summary>
            /// The copy gets new sign and reserved arrays; the sign bytes are copied over, and
            /// reserved starts as all zeros.
            /// </summary>
            internal StrPdfElem Copy()
            {
                StrPdfElem copy = (StrPdfElem)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct PdfBookmark
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int level;
            internal int page;
            internal int y;
            /// <summary>
            /// The name field reserves 1000 two-byte characters in the marshaled layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1000)]
            internal string name;

            internal PdfBookmark init()
            {
                SetSize();
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            internal PdfBookmark Copy()
            {
                PdfBookmark copy = (PdfBookmark)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfHlink
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int page;
            internal int x;
            internal int y;
            internal int width;
            internal int height;
            internal int type;
            internal int obj;
            /// <summary>
            /// The url field reserves 1001 characters in the marshaled layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
            internal string url;

            internal StrPdfHlink init()
            {
                SetSize();
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            internal StrPdfHlink Copy()
            {
                StrPdfHlink copy = (StrPdfHlink)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfRadio
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int page;
            internal int left;
            internal int right;
            internal int top;
            internal int bottom;

            /// <summary>
            /// init allocates sign directly instead of calling SetSize, with the same result: a new
            /// zeroed two-byte array.
            /// </summary>
            internal StrPdfRadio init()
            {
                sign = new byte[2];
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            internal StrPdfRadio Copy()
            {
                StrPdfRadio copy = (StrPdfRadio)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfFontId
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int FontId;
            internal int expand;
            internal bool IsXparent;
            internal int XparentColor;
            internal int BaseHeight;
            internal int ScaleX;
            internal int TwipsSize;
            internal int CellId;
            internal bool NonStruct;
            internal int BkColor;
            internal int YAdj;
            internal int artifact;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            internal byte[] reserved;

            /// <summary>
            /// Allocates sign and a zeroed reserved array.
            /// </summary>
            internal StrPdfFontId init()
            {
                SetSize();
                reserved = new byte[36];
                for (int i = 0; i < 36; i++) reserved[i] = 0;
                return this;
            }

            internal void SetSize()
            {
                sign = new byte[2];
            }

            /// <summary>
            /// SetSize replaces only sign, so after Copy the new value still shares its reserved
            /// array with the original, and writing to one is seen in the other.
            /// </summary>
            internal StrPdfFontId Copy()
            {
                StrPdfFontId copy = (StrPdfFontId)this.MemberwiseClone();
                copy.SetSize();
                int len;
                if (sign != null && (len = sign.Length) > 0)
                {
                    for (int i = 0; i < len; i++) copy.sign[i] = sign[i];
                }
                return copy;
            }
        }

        internal class ClsEmbedFile
        {
            internal string FileName;
            internal string desc;
            internal byte[] pData;
            internal int NameObj;
            internal int AfObj;
            internal int FileSpecObj;
            internal int DataObj;
            internal string MimeType;
        }

        /// <summary>
        /// A class rather than a struct, so saving an instance keeps a reference, and the saved
        /// state changes if that object is modified later.
        /// </summary>
        internal class ClsState
        {
            internal float sx;
            internal float sy;
            internal float tx;
            internal float ty;
            internal int PathFlag;
            internal bool PathWritten;
            internal bool WritingPath;
            internal bool PathEndWritten;
            internal DrawingOperations.XFORM xm;
            internal bool StIntersectClipRect;
            internal DrawingOperations.RECT StClipRect;
            internal int StMapMode;
            internal uint StCurBrushIdx;
        }

        internal class ClsPatObject
        {
            internal int ObjNbr;
            internal float width;
            internal float height;
            internal int HatchStyle;
            internal uint color;
            internal char[] pStream;
            internal int len;
            internal bool compressed;
        }

        internal class ClsFontFile
        {
            internal DrawingOperations.LOGFONT lFont;
            internal byte[] FontData;
            internal int FontDataSize;
            internal int ObjNbr;
            internal int CMapObjNbr;
            internal ushort[] glyph;
            internal ushort[] MapChar1;
            internal ushort[] MapChar2;
            internal ushort[] MapChar3;
            internal int TotalGlyphs;
            internal int MaxGlyphs;
            internal ushort[] chars;
            internal int TotalChars;
            internal int MaxChars;
            internal bool IsOpenType;
            internal byte[] LowGlyphs;
            internal int[] ExtFont;
            internal int TotalExtFonts;
            internal string DocTypeFace;
            internal int DocCharSet;
            internal bool IsItalic;
            internal bool IsBold;
        }

        /// <summary>
        /// Reads five 16-bit values, 10 bytes in all, through MakeUshort. The cast to short makes
        /// values of 0x8000 and above negative, so 0xFFFF reads as -1.
        /// </summary>
        internal class ClsGlyph
        {
            internal short NumContours;
            internal short xMin;
            internal short yMin;
            internal short xMax;
            internal short yMax;

            internal ClsGlyph(byte[] data, ref int off)
            {
                NumContours = (short)MakeUshort(data, ref off);
                xMin = (short)MakeUshort(data, ref off);
                yMin = (short)MakeUshort(data, ref off);
                xMax = (short)MakeUshort(data, ref off);
                yMax = (short)MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Reads two 16-bit values, moving off forward by 4 bytes.
        /// </summary>
        internal class ClsCompoundGlyph
        {
            internal ushort flags;
            internal ushort GlyphIdx;

            internal ClsCompoundGlyph(byte[] data, ref int off)
            {
                flags = MakeUshort(data, ref off);
                GlyphIdx = MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// ClsHead, ClsHhea and ClsMaxp hold fields named after the TrueType head, hhea and maxp
        /// tables. Nothing in these classes fills them; they are plain containers.
        /// </summary>
        internal class ClsHead
        {
            internal uint version;
            internal uint FontRevision;
            internal uint CheckSumAdj;
            internal uint MagicNumber;
            internal ushort flags;
            internal ushort UnitsPerEm;
            internal uint DateCreated1;
            internal uint DateCreated2;
            internal uint DateModified1;
            internal uint DateModified2;
            internal short xMin;
            internal short yMin;
            internal short xMax;
            internal short yMax;
            internal ushort MacStyle;
            internal ushort LowestRecPPEM;
            internal short fontDirectionHint;
            internal short IndexToLocFormat;
            internal short GlyphDataFormat;
        }

        internal class ClsHhea
        {
            internal uint version;
            internal short ascent;
            internal short descent;
            internal short LineGap;
            internal ushort AdvanceWidthMax;
            internal short MinLeftSideBearing;
            internal short MinRightSideBearing;
            internal short xMaxExtent;
            internal short CaretSlopeRise;
            internal short CaretSlopeRun;
            internal ushort CaretOffset;
            internal short MetricDataFormat;
            internal ushort NumOfLongHorMetrics;
            /// <summary>
            /// Each ClsHhea gets its own four-element reserved array when constructed.
            /// </summary>
            internal short[] reserved = new short[4];
        }

        internal class ClsMaxp
        {
            internal uint version;
            internal ushort NumGlyphs;
            internal ushort MaxPointers;
            internal ushort MaxContours;
            internal ushort MaxComponentPointers;
            internal ushort MaxComponentContours;
            internal ushort MaxZones;
            internal ushort MaxTwilightPointers;
            internal ushort MaxStorage;
            internal ushort MaxFunctionDefs;
            internal ushort MaxInstructionDefs;
            internal ushort MaxStackElements;
            internal ushort MaxSizeOfInstructions;
            internal ushort MaxComponentElements;
            internal ushort MaxComponentDepth;
        }

        /// <summary>
        /// With Pack = 1 and no padding, the marshaled size is 32 bytes: seven 4-byte fields and
        /// two 2-byte fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct StrPost
        {
            internal uint format;
            internal uint ItalicAngle;
            internal ushort UnderlinePosition;
            internal ushort UnderlineThickness;
            internal uint isFixedPitch;
            internal uint minMemType42;
            internal uint maxMemType42;
            internal uint minMemType1;
            internal uint maxMemType1;

            /// <summary>
            /// Copies the bytes at off through unmanaged memory into the struct in the machine's
            /// byte order. When fewer bytes remain than the struct needs, it returns a default
            /// struct with result set to false.
            /// </summary>
            public static StrPost FromByteArray(byte[] bytes, int off, out bool result)
            {
                StrPost post = default(StrPost);
                int size = Marshal.SizeOf(post);
                // Checks the remaining length against the struct size, so a table that is cut
                // short is reported through result instead of throwing in Marshal.Copy. off itself
                // must still be within the array.
                if (size > bytes.Length - off)
                {
                    result = false;
                    return post;
                }

                IntPtr ptr = Marshal.AllocCoTaskMem(size);
                Marshal.Copy(bytes, off, ptr, size);
                post = (StrPost)Marshal.PtrToStructure(ptr, typeof(StrPost));
                Marshal.FreeCoTaskMem(ptr);
                result = true;
                return post;
            }
        }

        /// <summary>
        /// With Pack = 1, the marshaled size is 68 bytes: sixteen 2-byte fields (32), the 10-byte
        /// panose array, four 4-byte ulCharRange entries (16), the 4-byte achVendID, and three more
        /// 2-byte fields (6).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        internal struct StrOS2
        {
            internal ushort version;
            internal short xAvgCharWidth;
            internal ushort usWeightClass;
            internal ushort usWidthClass;
            internal short fsType;
            internal short ySubscriptXSize;
            internal short ySubscriptYSize;
            internal short ySubscriptXOffset;
            internal short ySubscriptYOffset;
            internal short ySuperscriptXSize;
            internal short ySuperscriptYSize;
            internal short ySuperscriptXOffset;
            internal short ySuperscriptYOffset;
            internal short yStrikeoutSize;
            internal short yStrikeoutPosition;
            internal short sFamilyClass;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            internal byte[] panose;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal uint[] ulCharRange;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            internal byte[] achVendID;
            internal ushort fsSelection;
            internal ushort fsFirstCharIndex;
            internal ushort fsLastCharIndex;

            /// <summary>
            /// Same approach as StrPost.FromByteArray: it needs 68 bytes from off, otherwise it
            /// returns a default struct with result set to false.
            /// </summary>
            public static StrOS2 FromByteArray(byte[] bytes, int off, out bool result)
            {
                StrOS2 os2 = default(StrOS2);
                int size = Marshal.SizeOf(os2);
                if (size > bytes.Length - off)
                {
                    result = false;
                    return os2;
                }

                IntPtr ptr = Marshal.AllocCoTaskMem(size);
                Marshal.Copy(bytes, off, ptr, size);
                os2 = (StrOS2)Marshal.PtrToStructure(ptr, typeof(StrOS2));
                Marshal.FreeCoTaskMem(ptr);
                result = true;
                return os2;
            }
        }

        /// <summary>
        /// Reads one 4-byte and four 2-byte values, 12 bytes in all, and Save writes them back in
        /// the same order and byte order.
        /// </summary>
        internal class ClsOffset
        {
            internal uint ScalerType;
            internal ushort NumTables;
            internal ushort SearchRange;
            internal ushort EntrySelector;
            internal ushort RangeShift;

            internal ClsOffset(byte[] data, ref int off)
            {
                ScalerType = MakeUint(data, ref off);
                NumTables = MakeUshort(data, ref off);
                SearchRange = MakeUshort(data, ref off);
                EntrySelector = MakeUshort(data, ref off);
                RangeShift = MakeUshort(data, ref off);
            }

            internal void Save(byte[] data, ref int off)
            {
                SaveUint(ScalerType, data, ref off);
                SaveUshort(NumTables, data, ref off);
                SaveUshort(SearchRange, data, ref off);
                SaveUshort(EntrySelector, data, ref off);
                SaveUshort(RangeShift, data, ref off);
            }

            /// <summary>
            /// Runs the reading constructor with null data, which reads nothing but still advances
            /// the offset. The offset then equals the layout's byte count, 12, so the size always
            /// follows the field list.
            /// </summary>
            internal static int SizeOf()
            {
                int size = 0;
                new ClsOffset(null, ref size);
                return size;
            }
        }

        /// <summary>
        /// Each directory entry is a 4-character tag and three 4-byte values, 16 bytes. offset and
        /// length are cast from uint, so values above int.MaxValue turn negative.
        /// </summary>
        internal class ClsTableDir
        {
            internal string type;
            internal uint CheckSum;
            internal int offset;
            internal int length;

            internal ClsTableDir(byte[] data, ref int off)
            {
                type = MakeString(data, ref off, 4);
                CheckSum = MakeUint(data, ref off);
                offset = (int)MakeUint(data, ref off);
                length = (int)MakeUint(data, ref off);
            }

            internal void Save(byte[] data, ref int off)
            {
                SaveString(type, data, ref off, 4);
                SaveUint(CheckSum, data, ref off);
                SaveUint((uint)offset, data, ref off);
                SaveUint((uint)length, data, ref off);
            }

            /// <summary>
            /// Uses the same null-data measuring pass as ClsOffset.SizeOf and returns 16.
            /// </summary>
            internal static int SizeOf()
            {
                int size = 0;
                new ClsTableDir(null, ref size);
                return size;
            }
        }

        /// <summary>
        /// Reads 4 bytes; ClsCmapSubTable below reads 8 (two 16-bit ids and a 32-bit offset).
        /// </summary>
        internal class ClsCmapHdr
        {
            internal ushort version;
            internal ushort NumSubtables;

            internal ClsCmapHdr(byte[] data, ref int off)
            {
                version = MakeUshort(data, ref off);
                NumSubtables = MakeUshort(data, ref off);
            }
        }

        internal class ClsCmapSubTable
        {
            internal ushort PlatformId;
            internal ushort PlatformSpecId;
            internal uint offset;

            internal ClsCmapSubTable(byte[] data, ref int off)
            {
                PlatformId = MakeUshort(data, ref off);
                PlatformSpecId = MakeUshort(data, ref off);
                offset = MakeUint(data, ref off);
            }
        }

        /// <summary>
        /// Reads a 6-byte header and then exactly 256 one-byte glyph indices, one per character
        /// code 0 to 255, for 262 bytes in all. The length field is not used to limit the read.
        /// </summary>
        internal class ClsCmapFmt
        {
            internal ushort fmt;
            internal ushort length;
            internal ushort language;
            internal byte[] glyphs;

            internal ClsCmapFmt(byte[] data, ref int off)
            {
                fmt = MakeUshort(data, ref off);
                length = MakeUshort(data, ref off);
                language = MakeUshort(data, ref off);
                glyphs = new byte[256];
                for (int i = 0; i < 256; i++) glyphs[i] = MakeByte(data, ref off);
            }
        }

        /// <summary>
        /// Reads only the 14-byte header; the segment arrays that follow in the data are left for
        /// the caller to read from the updated offset.
        /// </summary>
        internal class ClsCmapFmt4
        {
            internal ushort fmt;
            internal ushort length;
            internal ushort language;
            internal ushort SegCount;
            internal ushort SearchRange;
            internal ushort EntrySelector;
            internal ushort RangeShift;

            internal ClsCmapFmt4(byte[] data, ref int off)
            {
                fmt = MakeUshort(data, ref off);
                length = MakeUshort(data, ref off);
                language = MakeUshort(data, ref off);
                SegCount = MakeUshort(data, ref off);
                SearchRange = MakeUshort(data, ref off);
                EntrySelector = MakeUshort(data, ref off);
                RangeShift = MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Reads a 16-byte header; the nGroups group records that follow are left for the caller.
        /// </summary>
        internal class ClsCmapFmt12
        {
            internal ushort fmt;
            internal ushort reserved;
            internal uint length;
            internal uint language;
            internal uint nGroups;

            internal ClsCmapFmt12(byte[] data, ref int off)
            {
                fmt = MakeUshort(data, ref off);
                reserved = MakeUshort(data, ref off);
                length = MakeUint(data, ref off);
                language = MakeUint(data, ref off);
                nGroups = MakeUint(data, ref off);
            }
        }

        internal class ClsMcid
        {
            internal int page;
            internal int McidNbr;
            internal int FontId;
            internal int PointSize2;
            internal int TextColor;
            internal int BkColor;
            internal int TextAngle;
            internal int ParaId;
            internal int obj;
            internal bool IsNonStruct;
            internal string ActualText;
            internal int NonStructCharSet;
            internal bool SuppressText;
        }

        internal class ClsPdfElem
        {
            internal int type;
            internal int level;
            internal int line;
            internal int HeadingLevel;
            internal int LeftIndent;
            internal int RightIndent;
            internal int FirstIndent;
            internal int ParaFlags;
            internal int pflags;
            internal int SpaceBefore;
            internal int SpaceAfter;
            internal int SpaceBetween;
            internal int flow;
            internal int TextAngle;
            internal bool filled;
            internal int BkColor;
            internal int x;
            internal int y;
            internal int width;
            internal int height;
            internal int LeftMargin;
            internal int RightMargin;
            internal int TopMargin;
            internal int BotMargin;
            internal int LeftBrdrWidth;
            internal int RightBrdrWidth;
            internal int TopBrdrWidth;
            internal int BotBrdrWidth;
            internal int flags;
            internal int LeftBrdrColor;
            internal int RightBrdrColor;
            internal int TopBrdrColor;
            internal int BotBrdrColor;
            internal string ListText;
            internal int RowSpan;
            internal int ColSpan;
            internal int FirstMcid;
            internal int LastMcid;
            internal int CellId;
            internal int CellLevel;
            internal int row;
            internal int ParentCell;
            internal int ParaId;
            internal int obj;
            internal int AttribObj;
            internal int parent;
            internal int FirstChild;
            internal int LastChild;
            internal int UnsortedIdx;
        }

        /// <summary>
        /// Orders by line and then by level, returning 0 only when both match. List.Sort and
        /// Array.Sort are not stable, so elements equal on both keys can come out in any order.
        /// </summary>
        internal class ClsPdfElemSortByLineAndLevel : IComparer<ClsPdfElem>
        {
            public int Compare(ClsPdfElem x, ClsPdfElem y)
            {
                int result = x.line.CompareTo(y.line);
                if (result == 0)
                {
                    result = x.level.CompareTo(y.level);
                }
                return result;
            }
        }

        internal class ClsEnumFonts
        {
            internal DrawingOperations.LOGFONT[] pLogFont;
            internal int TotalLogFonts;
            internal int MaxLogFonts;
        }

        internal class ClsPdfFont
        {
            internal string typeface;
            internal DrawingOperations.LOGFONT lFont;
            internal int obj;
            internal int AttribObj;
            internal bool IsUnicode;
            internal int FontFileIdx;
            internal int PointSize2;
        }

        internal class ClsPdfOut
        {
            internal BinaryWriter oFile;
            internal char[] buf;
            internal int BufLen;
            internal int BufIndex;
            internal int StreamType;
            internal char[] pContent;
            internal int ContentLen;
            internal int ContentMaxLen;
            internal char[] pResource;
            internal int ResourceLen;
            internal int ResourceMaxLen;
            internal char[] pField;
            internal int FieldLen;
            internal int FieldMaxLen;
            internal char[] text;
            internal int TextLen;
            internal int MaxTextLen;
            internal bool SpacePending;
            internal bool WritingControl;
            internal int GroupLevel;
            internal int flags;
            internal bool IsDbcs;
            internal int indents;
            internal int[] pObjectLoc;
            internal int TotalObjects;
            internal int MaxObjects;
            internal int[] pPageObj;
            internal int[] pPageContentObj;
            internal int TotalPages;
            internal int MaxPages;
            internal int StateCount;
        }

        /// <summary>
        /// A bool in a sequentially laid out struct marshals as a 4-byte value by default, so InUse
        /// and IsBrush each take four bytes when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrHandleTable
        {
            internal bool InUse;
            internal bool IsBrush;
            internal uint style;
            internal uint color;
            internal uint HatchStyle;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrMetaObject
        {
            internal bool InUse;
            internal int ObjectType;
            internal int ImageType;
            internal int MetaType;
            internal int PixelWidth;
            internal int PixelHeight;
            internal int stride;
            internal uint PixelFormat;
            internal int BitmapType;
            internal byte[] data;
            internal int PenUnit;
            internal float PenWidth;
            internal int StartCap;
            internal int EndCap;
            internal int LineJoin;
            internal float MeterLimit;
            internal int LineStyle;
            internal int PenAlignment;
            internal int DashedLineCapType;
            internal int DashedLineOffset;
            internal int BrushType;
            internal uint BrushColor;
            internal int HashStyle;
            internal uint ForeColor;
            internal uint BackColor;
        }

        /// <summary>
        /// The field order follows the EMF bitblt record body after its type and size: bounds,
        /// destination rectangle, raster operation, source origin, a six-float transform,
        /// background color, and the offsets and sizes of the bitmap header and bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrBitBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint crBkColorSrc;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
        }

        /// <summary>
        /// Same layout as StrBitBlt with cxSrc and cySrc added at the end, as in the EMF
        /// alpha-blend record; StrStretchBlt below has the same shape.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrAlphaBlend
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColor;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int cxSrc;
            internal int cySrc;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrStretchBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColor;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int cxSrc;
            internal int cySrc;
        }

        /// <summary>
        /// The field order differs from StrBitBlt: source extents come before the bitmap offsets,
        /// and dwRop and the destination size come last, as in the EMF stretch-DIB record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrStretchDiBits
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int xSrc;
            internal int ySrc;
            internal int cxSrc;
            internal int cySrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal uint iUsageSrc;
            internal uint dwRop;
            internal int cxDest;
            internal int cyDest;
        }

        /// <summary>
        /// StrExtEx, StrOrgEx and StrPointRec hold two unsigned 32-bit values; negative coordinates
        /// read into them come through as large unsigned numbers and need casting back to int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrExtEx
        {
            internal uint cx;
            internal uint cy;
        }

        /// <summary>
        /// Follows the EMF text-out record body: bounds, graphics mode and scales, then the
        /// reference point, character count, string offset, options, clip rectangle and the offset
        /// of the spacing array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrExtTextOut
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal uint iGraphicsMode;
            internal float exScale;
            internal float eyScale;
            internal int RefPointX;
            internal int RefPointY;
            internal uint nChars;
            internal uint offString;
            internal uint fOptions;
            internal int ClipRectLeft;
            internal int ClipRectTop;
            internal int ClipRectRight;
            internal int ClipRectBottom;
            internal uint offDx;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrOrgEx
        {
            internal uint x;
            internal uint y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrPointF
        {
            internal float x;
            internal float y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrPointRec
        {
            internal uint x;
            internal uint y;
        }

        /// <summary>
        /// Uses 16-bit fields, so this layout is 8 bytes and its values are limited to -32768
        /// through 32767.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrRect16
        {
            internal short x;
            internal short y;
            internal short width;
            internal short height;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrRectangle
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
        }

        /// <summary>
        /// StrPolygon16 and StrPolyBezier16 hold only the bounds and point count; the points
        /// themselves follow separately in the record data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrPolygon16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int count;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrPolyBezier16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int count;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrPolyPolygon16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int PolyCount;
            internal int PointCount;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrRectF
        {
            internal float x;
            internal float y;
            internal float width;
            internal float height;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct StrValF
        {
            internal float val;
        }

        /// <summary>
        /// Follows the EMF fill-region record body: bounds, the byte size of the region data, and
        /// the index of the brush in the handle table.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrFillRgn
        {
            internal DrawingOperations.RECT rclBounds;
            internal int cbRgnData;
            internal int ihBrush;
        }

        /// <summary>
        /// Follows the Win32 RGNDATAHEADER layout: header size, type, rectangle count, buffer size
        /// and bounding rectangle.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrRgnDataHeader
        {
            internal int dwSize;
            internal int iType;
            internal int nCount;
            internal int nRgnSize;
            internal DrawingOperations.RECT rcBound;
        }

        /// <summary>
        /// Follows the EMF arc record body: the bounding box and the start and end points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrArc
        {
            internal DrawingOperations.RECT rclBox;
            internal DrawingOperations.OP_POINT ptlStart;
            internal DrawingOperations.OP_POINT ptlEnd;
        }

        /// <summary>
        /// Extends the StrBitBlt layout with a mask origin, mask usage and the mask bitmap's header
        /// and bits offsets and sizes, as in the EMF mask-blt record; dwRop4 replaces dwRop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrMaskBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop4;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColorSrc;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int xMask;
            internal int yMask;
            internal uint iUsageMask;
            internal uint offBmiMask;
            internal uint cbBmiMask;
            internal uint offBitsMask;
            internal uint cbBitsMask;
        }

        /// <summary>
        /// Unlike the other sign arrays, this one is three bytes long, and the struct has no init
        /// method, so sign stays null until code assigns it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfPictAltText
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            internal byte[] sign;
            internal int len;
            internal int charset;
            internal int CellId;
        }
    }
}
