/*
 * Serves as the base of the PDF document's helpers. It optionally carries a PdfDocument into
 * PdfFacade and declares the native struct layouts, constant values and imports the writer needs,
 * including the Uniscribe (usp10) shaping calls. The structs use sequential layout, so they
 * marshal field for field into the calls of the nested Win32 class. A few imports are forwarded as
 * static members so derived classes call them unqualified. The key blob structs and the AES
 * constants together make up what CryptImportKey and the later encrypt calls expect for a plain
 * 128-bit key.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf
{
    /// <summary>
    /// Base of the document and its helpers: the facade over the converter plus the Win32 GDI,
    /// user, kernel and crypto declarations the writer calls.
    /// </summary>
    public class DrawingOperations : PdfFacade
    {
        /// <summary>
        /// There are two constructors: one without a document and one that hands a PdfDocument to
        /// PdfFacade. Both are internal, so only this assembly and the test assembly can build
        /// them.
        /// </summary>
        internal DrawingOperations() { }
        internal DrawingOperations(PdfDocument doc) : base(doc) { }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT { public int left, top, right, bottom; }

        /// <summary>
        /// OP_POINT matches the native POINT. LPtoDP and DPtoLP convert arrays of it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct OP_POINT { public int x, y; }

        /// <summary>
        /// SIZE receives the width and height that GetTextExtentPoint measures.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE { public int cx, cy; }

        /// <summary>
        /// XFORM matches the world-transform matrix that GetWorldTransform fills. eM11 to eM22 are
        /// the linear part, and eDx and eDy the translation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct XFORM { public float eM11, eM12, eM21, eM22, eDx, eDy; }

        /// <summary>
        /// lfFaceName is marshalled as a fixed 32-character Unicode buffer inside the struct,
        /// matching the wide LOGFONT that CreateFontIndirect and GetObject use here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOGFONT
        {
            public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
            public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string lfFaceName;
        }

        /// <summary>
        /// The Unicode layout makes the char fields 2 bytes, matching the wide GetTextMetrics that
        /// the Unicode import binds to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TEXTMETRIC
        {
            public int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
                tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
            public char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
            public byte tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
        }

        /// <summary>
        /// GetDIBits reads biSize to know the header version, so it must hold the struct's size (40
        /// bytes). A positive biHeight means the rows run bottom-up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFOHEADER
        {
            public uint biSize; public int biWidth, biHeight; public ushort biPlanes, biBitCount;
            public uint biCompression, biSizeImage; public int biXPelsPerMeter, biYPelsPerMeter; public uint biClrUsed, biClrImportant;
        }

        /// <summary>
        /// GetCPInfo fills this. MaxCharSize is 1 for single-byte code pages and 2 for double-byte
        /// ones. LeadByte holds pairs of lead-byte ranges, ended by a zero pair.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CPINFO
        {
            internal int MaxCharSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] internal byte[] DefaultChar;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)] internal byte[] LeadByte;
        }

        /// <summary>
        /// TranslateCharsetInfo fills ciCharset and ciACP, the ANSI code page of that charset. fs
        /// is the font signature as six ints: four Unicode-subset words, then two code-page words.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CHARSETINFO
        {
            internal int ciCharset, ciACP;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] internal int[] fs;
        }

        /// <summary>
        /// lStructSize must hold the marshalled size. The pointer fields point to buffers the
        /// caller allocates. nGlyphs gives their length going in and the glyph count coming out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct GCP_RESULTS
        {
            internal int lStructSize;
            internal IntPtr lpOutString, lpOrder, lpDx, lpCaretPos, lpClass, lpGlyphs;
            internal int nGlyphs, nMaxFit;
        }

        /// <summary>
        /// The blob header comes first in a key blob. bType is the blob kind (PLAINTEXTKEYBLOB),
        /// bVersion is CUR_BLOB_VERSION, and aiKeyAlg is the algorithm id, such as CALG_AES_128.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct BLOBHEADER { internal byte bType, bVersion; internal short reserved; internal int aiKeyAlg; }

        /// <summary>A plain-text key blob: header, key length, then the key bytes (28 bytes in all).</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StrKeyData
        {
            internal BLOBHEADER pkInfo;
            /// <summary>
            /// len is the key length in bytes. For CALG_AES_128 it is 16, which exactly fills
            /// KeyBytes.
            /// </summary>
            internal int len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] internal byte[] KeyBytes;
        }

        internal enum DIBColors { DIB_RGB_COLORS = 0, DIB_PAL_COLORS = 1, DIB_PAL_INDICES = 2 }
        internal enum DIBCompression { BI_RGB = 0, BI_RLE8 = 1, BI_RLE4 = 2, BI_BITFIELDS = 3, BI_JPEG = 4, BI_PNG = 5 }
        /// <summary>
        /// These are GetDeviceCaps indexes. LOGPIXELSX and LOGPIXELSY are also declared as plain
        /// ints below, for calls that take an int.
        /// </summary>
        internal enum DeviceCaps { BITSPIXEL = 12, PLANES = 14, LOGPIXELSX = 88, LOGPIXELSY = 90 }
        internal enum BrushStyle { BS_SOLID = 0, BS_NULL = 1, BS_HOLLOW = 1, BS_HATCHED = 2, BS_PATTERN = 3, BS_DIBPATTERN = 5, BS_DIBPATTERNPT = 6 }
        internal enum GetWindowTypes { GW_HWNDFIRST = 0, GW_HWNDNEXT = 2, GW_OWNER = 4, GW_CHILD = 5 }

        internal const int LOGPIXELSX = 88, LOGPIXELSY = 90;
        internal const int FW_REGULAR = 400, FW_BOLD = 700;
        internal const int SYMBOL_CHARSET = 2;
        /// <summary>
        /// OPAQUE and TRANSPARENT are the background modes GetBkMode returns. ALTERNATE is a fill
        /// mode GetPolyFillMode can return.
        /// </summary>
        internal const int OPAQUE = 2, TRANSPARENT = 1, ALTERNATE = 1;
        /// <summary>
        /// These are text-alignment bits as GetTextAlign returns them, and some values overlap.
        /// TA_BASELINE (24) contains the TA_BOTTOM bit, since 24 &amp; 8 = 8, and TA_CENTER (6)
        /// contains TA_RIGHT, since 6 &amp; 2 = 2. So baseline and centre have to be tested before
        /// bottom and right.
        /// </summary>
        internal const int TA_UPDATECP = 1, TA_RIGHT = 2, TA_CENTER = 6, TA_BOTTOM = 8, TA_BASELINE = 24;
        /// <summary>
        /// This option tells ExtTextOut that the string holds glyph indices, such as
        /// GetGlyphIndices or ScriptShape produce, rather than characters.
        /// </summary>
        internal const int ETO_GLYPH_INDEX = 0x0010;
        internal const int BS_SOLID = 0, BS_NULL = 1, BS_HOLLOW = 1;
        internal const int HS_HORIZONTAL = 0, HS_VERTICAL = 1, HS_FDIAGONAL = 2, HS_BDIAGONAL = 3, HS_CROSS = 4, HS_DIAGCROSS = 5;
        internal const int BLACK_BRUSH = 4, NULL_BRUSH = 5;
        /// <summary>
        /// These masks split an extended pen's style word into dash style, end cap and join. For
        /// example, 0x2201 gives dash 1, cap 0x200 and join 0x2000.
        /// </summary>
        internal const int PS_STYLE_MASK = 0x0F, PS_ENDCAP_MASK = 0x0F00, PS_JOIN_MASK = 0xF000;
        /// <summary>
        /// These are point types from GetPath's type array. PT_CLOSEFIGURE is ORed onto a line or
        /// Bézier point. Because PT_MOVETO (6) shares bits with both 2 and 4, a type is compared
        /// for equality after clearing bit 1, not tested bit by bit.
        /// </summary>
        internal const int PT_CLOSEFIGURE = 1, PT_LINETO = 2, PT_BEZIERTO = 4, PT_MOVETO = 6;
        internal const int SRCCOPY = 0x00CC0020, SRCPAINT = 0x00EE0086, SRCAND = 0x008800C6, SRCINVERT = 0x00660046;
        internal const int MERGECOPY = 0x00C000CA, PATCOPY = 0x00F00021, PATINVERT = 0x005A0049;
        internal const int WM_IME_ENDCOMPOSITION = 0x010E;
        internal const int MM_TEXT = 1;
        /// <summary>
        /// This is the algorithm-class field of an ALG_ID: 4 &lt;&lt; 9 is 0x800.
        /// </summary>
        internal const uint ALG_TYPE_STREAM = 4 << 9;

        /// <summary>Stock brush handles are kept in HandleTable under these ids, with 0x80000000 set as in EMF records.</summary>
        internal const uint IDX_WHITE_BRUSH = 0x80000000, IDX_LTGRAY_BRUSH = 0x80000001, IDX_GRAY_BRUSH = 0x80000002,
            IDX_DKGRAY_BRUSH = 0x80000003, IDX_BLACK_BRUSH = 0x80000004, IDX_NULL_BRUSH = 0x80000005, IDX_DC_BRUSH = 0x80000012;

        /// <summary>
        /// These are the provider type for CryptAcquireContext, the key parameter that makes
        /// CryptGetKeyParam return the initialisation vector, and the AES-128 algorithm id for the
        /// key blob.
        /// </summary>
        internal const int PROV_RSA_AES = 24, KP_IV = 1, CALG_AES_128 = 0x660E;
        /// <summary>
        /// CRYPT_VERIFYCONTEXT gets a provider without a stored key container. NTE_BAD_KEYSET is
        /// the error reported when a named container does not exist.
        /// </summary>
        internal const uint CRYPT_VERIFYCONTEXT = 0xF0000000, NTE_BAD_KEYSET = 0x80090016;
        internal const byte PLAINTEXTKEYBLOB = 0x8, CUR_BLOB_VERSION = 2;

        /// <summary>
        /// The result is lower-case hexadecimal without padding or prefix. For example, 255 gives
        /// "ff", 16 gives "10" and -1 gives "ffffffff".
        /// </summary>
        internal string hex(int val) { return String.Format("{0:x}", val); }

        /// <summary>
        /// These static forwards let derived classes call the imports unqualified. They return the
        /// native result unchanged.
        /// </summary>
        internal static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return Win32.SelectObject(hdc, obj); }
        internal static bool DeleteObject(IntPtr obj) { return Win32.DeleteObject(obj); }
        internal static IntPtr CreateFontIndirect(ref LOGFONT lf) { return Win32.CreateFontIndirect(ref lf); }
        internal static int GetDeviceCaps(IntPtr hdc, int index) { return Win32.GetDeviceCaps(hdc, index); }
        /// <summary>
        /// The import's first parameter is pointer-sized. With TCI_SRCCHARSET the API reads the
        /// charset from the pointer value itself, so the int is cast rather than passed by address.
        /// </summary>
        internal static bool TranslateCharsetInfo(int charset, out CHARSETINFO cs, int flags) { return Win32.TranslateCharsetInfo((IntPtr)charset, out cs, flags); }
        internal static bool GetCPInfo(int codePage, out CPINFO info) { return Win32.GetCPInfo(codePage, out info); }

        /// <summary>
        /// The class is public, but its members are internal, so only this assembly and the test
        /// assembly can call them.
        /// </summary>
        public class Win32
        {
            internal const int MM_TEXT = 1;

            /// <summary>
            /// A DC from GetDC must be returned through ReleaseDC with the same window handle.
            /// </summary>
            [DllImport("user32.dll")] internal static extern IntPtr GetDC(IntPtr hWnd);
            [DllImport("user32.dll")] internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
            [DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern IntPtr FindWindow(string ClsName, string WinName);
            [DllImport("user32.dll")] internal static extern IntPtr GetWindow(IntPtr hWnd, GetWindowTypes cmd);
            /// <summary>
            /// These overloads return bool, so only whether the result was nonzero reaches the
            /// caller.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern bool SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);

            /// <summary>
            /// A compatible DC is freed with DeleteDC and a bitmap with DeleteObject. An object
            /// must be selected out of a DC before DeleteObject frees it.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int cx, int cy);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateBitmap(int nWidth, int nHeight, uint nPlanes, uint nBitCount, byte[] lpBits);
            [DllImport("gdi32.dll")] internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);
            [DllImport("gdi32.dll")] internal static extern bool DeleteObject(IntPtr ho);
            [DllImport("gdi32.dll")] internal static extern bool DeleteDC(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern int GetDeviceCaps(IntPtr hdc, int index);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr CreateFontIndirect(ref LOGFONT lf);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);
            /// <summary>
            /// GetClipRgn returns 0 when the DC has no clip region and 1 when it copied one into
            /// hrgn. hrgn must already exist, for example from CreateRectRgn.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);
            /// <summary>
            /// Called with nCount 0 and a zero buffer, GetRegionData returns the byte count needed.
            /// A second call fills the buffer.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern int GetRegionData(IntPtr hrgn, int nCount, IntPtr lpRgnData);
            /// <summary>
            /// With cpt 0, GetPath returns the number of points in the current path, so the apt and
            /// aj buffers can be sized before the real call.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern int GetPath(IntPtr hdc, IntPtr apt, IntPtr aj, int cpt);
            [DllImport("gdi32.dll")] internal static extern bool LineTo(IntPtr hdc, int x, int y);
            [DllImport("gdi32.dll")] internal static extern uint GetPixel(IntPtr hdc, int x, int y);
            [DllImport("gdi32.dll")] internal static extern int GetPolyFillMode(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern IntPtr GetStockObject(int i);
            /// <summary>
            /// There is one GetObject overload per output struct, and c must be the marshalled size
            /// of that struct. The IntPtr overload takes a raw buffer instead.
            /// </summary>
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, IntPtr pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out PdfConverter.LOGPEN pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out PdfConverter.EXTLOGPEN pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out PdfConverter.LOGBRUSH pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out PdfConverter.LOGBRUSH64 pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out LOGFONT pv);
            /// <summary>
            /// [In, Out] copies the array to the native call and back again, so the points are
            /// converted in place.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern bool LPtoDP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            [DllImport("gdi32.dll")] internal static extern bool DPtoLP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            /// <summary>
            /// ushort code units and the explicit W entry point pass UTF-16 unchanged. c counts
            /// code units, so a surrogate pair counts 2.
            /// </summary>
            [DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32W")] internal static extern bool GetTextExtentPoint(IntPtr hdc, ushort[] lpString, int c, out SIZE psizl);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
            [DllImport("gdi32.dll")] internal static extern bool GetWorldTransform(IntPtr hdc, out XFORM lpxf);
            [DllImport("gdi32.dll")] internal static extern uint GetTextAlign(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetTextColor(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetBkColor(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern int GetBkMode(IntPtr hdc);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetTextFace(IntPtr hdc, int c, [Out] char[] lpName);
            [DllImport("gdi32.dll", EntryPoint = "GetGlyphIndicesW")] internal static extern uint GetGlyphIndices(IntPtr hdc, ushort[] lpstr, int c, [Out] ushort[] pgi, uint fl);
            /// <summary>
            /// lpBuffer needs iLast - iFirst + 1 entries. For example, 32 to 126 fills 95 widths.
            /// </summary>
            [DllImport("gdi32.dll", EntryPoint = "GetCharWidth32W")] internal static extern bool GetCharWidth(IntPtr hdc, uint iFirst, uint iLast, [Out] int[] lpBuffer);
            /// <summary>
            /// The return value packs width in the low word and height in the high word. 0 means
            /// the call failed.
            /// </summary>
            [DllImport("gdi32.dll", EntryPoint = "GetCharacterPlacementW")] internal static extern int GetCharacterPlacement(IntPtr hdc, ushort[] lpString, int nCount, int nMexExtent, ref GCP_RESULTS lpResults, int dwFlags);
            [DllImport("gdi32.dll")] internal static extern int SetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, IntPtr lpBits, IntPtr lpbmi, uint ColorUse);
            /// <summary>
            /// start and cLines count scan lines. Each row in lpvBits is padded to a multiple of 4
            /// bytes, so 10 pixels at 24 bits take 32 bytes, not 30.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern int GetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, [Out] byte[] lpvBits, ref BITMAPINFOHEADER lpbmi, uint usage);
            [DllImport("gdi32.dll")] internal static extern bool TranslateCharsetInfo(IntPtr lpSrc, out CHARSETINFO lpCs, int dwFlags);

            /// <summary>
            /// dwTable 0 reads the whole font file from dwOffset. A null buffer with cjBuffer 0
            /// returns the size, and 0xFFFFFFFF signals failure.
            /// </summary>
            [DllImport("gdi32.dll")] internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, [Out] byte[] pvBuffer, uint cjBuffer);

            /// <summary>
            /// The native bit fields are held as two raw ushorts, so script and state bits are read
            /// or set by masking these values.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)] internal struct SCRIPT_ANALYSIS { internal ushort flags; internal ushort state; }
            [StructLayout(LayoutKind.Sequential)] internal struct SCRIPT_ITEM { internal int iCharPos; internal SCRIPT_ANALYSIS a; }
            [StructLayout(LayoutKind.Sequential)] internal struct GOFFSET { internal int du, dv; }
            /// <summary>
            /// Uniscribe appends a terminal item, so item i spans pItems[i+1].iCharPos -
            /// pItems[i].iCharPos characters. pcItems counts only the real items.
            /// </summary>
            [DllImport("usp10.dll")] internal static extern int ScriptItemize(char[] pwcInChars, int cInChars, int cMaxItems, IntPtr psControl, IntPtr psState, [Out] SCRIPT_ITEM[] pItems, out int pcItems);
            /// <summary>
            /// psc is a shaping cache that starts as IntPtr.Zero and is filled on first use. It is
            /// reused by ScriptPlace and released by ScriptFreeCache. If the glyph buffers are too
            /// small, the call fails and must be repeated with larger ones.
            /// </summary>
            [DllImport("usp10.dll")] internal static extern int ScriptShape(IntPtr hdc, ref IntPtr psc, char[] pwcChars, int cChars, int cMaxGlyphs, ref SCRIPT_ANALYSIS psa,
                [Out] ushort[] pwOutGlyphs, [Out] ushort[] pwLogClust, [Out] ushort[] psva, out int pcGlyphs);
            /// <summary>
            /// piAdvance and pGoffset get one entry per glyph from ScriptShape's output. pABC
            /// receives the run's ABC width as three ints.
            /// </summary>
            [DllImport("usp10.dll")] internal static extern int ScriptPlace(IntPtr hdc, ref IntPtr psc, ushort[] pwGlyphs, int cGlyphs, ushort[] psva, ref SCRIPT_ANALYSIS psa,
                [Out] int[] piAdvance, [Out] GOFFSET[] pGoffset, [Out] int[] pABC);
            /// <summary>
            /// ScriptFreeCache frees the cache and sets psc back to zero.
            /// </summary>
            [DllImport("usp10.dll")] internal static extern int ScriptFreeCache(ref IntPtr psc);

            [DllImport("kernel32.dll")] internal static extern uint GetLastError();
            [DllImport("kernel32.dll")] internal static extern bool GetCPInfo(int CodePage, out CPINFO lpCPInfo);
            /// <summary>
            /// With cbMultiByte 0, WideCharToMultiByte returns the byte count needed and writes
            /// nothing.
            /// </summary>
            [DllImport("kernel32.dll")] internal static extern uint WideCharToMultiByte(int CodePage, uint dwFlags, char[] lpWideCharStr, int cchWideChar,
                [Out] byte[] lpMultiByteStr, int cbMultiByte, IntPtr lpDefaultChar, IntPtr lpUsedDefaultChar);

            /// <summary>
            /// Two overloads: a null container as IntPtr, or a named container. SetLastError makes
            /// the failure code, such as NTE_BAD_KEYSET, readable through Marshal.GetLastWin32Error
            /// after a false return.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptAcquireContext(out IntPtr phProv, IntPtr pszContainer, IntPtr pszProvider, int dwProvType, uint dwFlags);
            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)] internal static extern bool CryptAcquireContext(out IntPtr phProv, string pszContainer, IntPtr pszProvider, int dwProvType, uint dwFlags);
            /// <summary>
            /// pbData is the StrKeyData blob passed by reference. dwDataLen must be its full
            /// marshalled size, and hPubKey must be zero for a plain-text key.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptImportKey(IntPtr hProv, ref StrKeyData pbData, int dwDataLen, IntPtr hPubKey, int dwFlags, out IntPtr phKey);
            /// <summary>
            /// pdwDataLen gives the buffer size going in and the bytes written coming out. For
            /// KP_IV on an AES-128 key that is 16.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptGetKeyParam(IntPtr hKey, int dwParam, [Out] byte[] pbData, ref int pdwDataLen, int dwFlags);
            /// <summary>
            /// pdwDataLen is the plaintext length going in and the ciphertext length coming out,
            /// while dwBufLen is pbData's capacity. With Final true, the padded output grows to the
            /// next 16-byte block: 20 bytes become 32, and 16 bytes also become 32.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, [In, Out] byte[] pbData, ref int pdwDataLen, int dwBufLen);
            /// <summary>
            /// A key is destroyed before the provider context it came from is released.
            /// </summary>
            [DllImport("advapi32.dll")] internal static extern bool CryptDestroyKey(IntPtr hKey);
            [DllImport("advapi32.dll")] internal static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);
        }
    }
}
