/*
 * Reads pen, font, text and transform settings from one lazily created metafile device context,
 * and supplies helpers for PDF output. Each query method first calls GetMetaDC, so the handle in
 * hMetaDC is fetched from MetaGr once and then reused. PushState and PopState save and restore the
 * current drawing state in the shared state array, indexed by pPdf.StateCount, so calls must be
 * paired. The byte-swap, checksum and glyph helpers serve font table work, and GetDate turns a
 * date string into PDF or ISO-style text.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using win = CalvoTia.Pdf.DrawingOperations.Win32;

namespace CalvoTia.Pdf
{
    public partial class PdfDocument : DrawingOperations  
    {
        /// <summary>
        /// Stock object indices passed to GetStockObject, used only as temporary selections so the
        /// current pen or font can be read back.
        /// </summary>
        private const int StockBlackPen = 7;
        private const int StockNullPen = 8;
        private const int StockSystemFont = 13;

        /// <summary>
        /// Selecting a stock pen returns the pen that was selected before, so hp is the context's
        /// current pen; the original pen is put back before returning.
        /// </summary>
        internal PdfConverter.LOGPEN GetLogPen2(out bool IsNullPen, out int EndCapStyle, out int JoinStyle)
        {
            PdfConverter.LOGPEN lp = new PdfConverter.LOGPEN();
            PdfConverter.EXTLOGPEN elp = new PdfConverter.EXTLOGPEN();
            hMetaDC = GetMetaDC();
            IntPtr hp = SelectObject(hMetaDC, win.GetStockObject(StockBlackPen));
            
             IsNullPen = (hp == win.GetStockObject(StockNullPen));
            // GetObject with a null buffer returns the size the object needs, so a size equal to
            // LOGPEN means a plain pen, and any other size is read as an EXTLOGPEN.
            int cbElp = Marshal.SizeOf(lp);
            int i = win.GetObject(hp, cbElp, IntPtr.Zero);
            // End cap and join stay 0 unless the pen is extended, because a plain LOGPEN carries
            // no such bits.
            EndCapStyle = 0;
            JoinStyle = 0;
            
            DrawingOperations.OP_POINT[] pt;
            int sz, rc;
            if (i == cbElp) win.GetObject(hp, cbElp, out lp);
            else
            {
                // An extended pen has one width, so it is copied to both X and Y, and its style
                // word is split by mask into line style, end cap and join.
                i = win.GetObject(hp, Marshal.SizeOf(elp), out elp);
                uint u = elp.elpWidth;
                rc = ((int)u);
                lp.lopnWidthY = rc;
                lp.lopnWidthX = rc;
                lp.lopnColor = elp.elpColor;
                lp.lopnStyle = (elp.elpPenStyle & PS_STYLE_MASK);
                EndCapStyle = ((int)elp.elpPenStyle & PS_ENDCAP_MASK);
                JoinStyle = ((int)elp.elpPenStyle & PS_JOIN_MASK);
            }
            // For widths of 0 or 1 the returned lopnWidthX is always 1.
            if (lp.lopnWidthX == 0 || lp.lopnWidthX == 1)
            {
                pt = new DrawingOperations.OP_POINT[2];
                pt[0].x = pt[0].y = 0;
                pt[1].x = pt[1].y = 100;
                DeviceToLogical(pt, 2);
                sz = Math.Abs(pt[1].x - pt[0].x);
                lp.lopnWidthX = MulDiv(sz, 1, 100);
                lp.lopnWidthX = 1;
            }
            SelectObject(hMetaDC, hp);
            return lp;
        }

        /// <summary>
        /// Converts count points in place between logical and device space using the metafile
        /// context's current mapping; the bool is the Win32 call's result.
        /// </summary>
        internal bool LogicalToDevice(DrawingOperations.OP_POINT[] pt, int count)
        {
            hMetaDC = GetMetaDC();
            bool rc = win.LPtoDP(hMetaDC, pt, count);
            return rc;
        }

        internal bool DeviceToLogical(DrawingOperations.OP_POINT[] pt, int count)
        {
            hMetaDC = GetMetaDC();
            bool rc = win.DPtoLP(hMetaDC, pt, count);
            return rc;
        }

        /// <summary>
        /// Uses the same swap as GetLogPen2, briefly selecting the stock system font to get the
        /// current font handle, reading its LOGFONT and selecting it back.
        /// </summary>
        internal DrawingOperations.LOGFONT GetLogFont()
        {
            DrawingOperations.LOGFONT lf = new DrawingOperations.LOGFONT();
            hMetaDC = GetMetaDC();
            IntPtr hp;
            hp = SelectObject(hMetaDC, win.GetStockObject(StockSystemFont));
            win.GetObject(hp, Marshal.SizeOf(lf), out lf);
            SelectObject(hMetaDC, hp);
            return lf;
        }



        /// <summary>
        /// ptr holds UTF-16 code units and len is how many of them are measured with the context's
        /// current font.
        /// </summary>
        internal void GetTextExtentPoint(ushort[] ptr, int len, out DrawingOperations.SIZE size)
        {
            hMetaDC = GetMetaDC();
            win.GetTextExtentPoint(hMetaDC, ptr, len, out size);
        }

        internal DrawingOperations.TEXTMETRIC GetTextMetric()
        {
            DrawingOperations.TEXTMETRIC tm = new DrawingOperations.TEXTMETRIC();
            hMetaDC = GetMetaDC();
            win.GetTextMetrics(hMetaDC, out tm);
            return tm;
        }

        internal DrawingOperations.XFORM GetWorldTransform()
        {
            DrawingOperations.XFORM xm = new DrawingOperations.XFORM();
            hMetaDC = GetMetaDC();
            win.GetWorldTransform(hMetaDC, out xm);
            return xm;
        }

        internal int GetTextAlign()
        {
            hMetaDC = GetMetaDC();
            int a;
            a = (int)(win.GetTextAlign(hMetaDC));
            return a;
        }

        internal uint GetTextColor()
        {
            hMetaDC = GetMetaDC();
            uint a;
            a = win.GetTextColor(hMetaDC);
            return a;
        }

        internal uint GetBkColor()
        {
            hMetaDC = GetMetaDC();
            uint a;
            a = win.GetBkColor(hMetaDC);
            return a;
        }

        internal uint GetBkMode()
        {
            hMetaDC = GetMetaDC();
            uint a = (uint)win.GetBkMode(hMetaDC);
            return a;
        }

        /// <summary>
        /// The buffer holds 33 characters. TrimEnd removes trailing nulls, so the result is the
        /// same whether or not the returned count includes the terminator.
        /// </summary>
        internal string GetTextFace()
        {
            char[] aChar = new char[33];
            hMetaDC = GetMetaDC();
            int i = win.GetTextFace(hMetaDC, 33, aChar);
            return new string(aChar, 0, i).TrimEnd('\0');
        }

        internal IntPtr GetMetaDC()
        {
            // The handle is requested from MetaGr only when False(hMetaDC) holds; after that every
            // wrapper here reuses the cached handle.
            if (False(hMetaDC)) hMetaDC = MetaGr.GetHdc();
            return hMetaDC;
        }

        internal bool PushState()
        {
            PdfConverter.ClsPdfOut p = pPdf;
            int i;
            i = p.StateCount;
            // Only levels 0 to 49 are saved, but StateCount is incremented on every push so pushes
            // and pops stay balanced. After 52 pushes the count is 52, the first two pops leave it
            // at 51 and 50 and restore nothing, and the third pop restores state[49].
            if (i >= 0 && i < 50)
            {
                state[i] = new PdfConverter.ClsState();
                state[i].sx = CurSx; state[i].sy = CurSy;
                state[i].tx = CurTx; state[i].ty = CurTy;
                state[i].PathFlag = PathFlag;
                state[i].PathWritten = PathWritten;
                state[i].WritingPath = WritingPath;
                state[i].PathEndWritten = PathEndWritten;
                state[i].xm = CurXm;
                state[i].StMapMode = CurMapMode;
                state[i].StIntersectClipRect = IntersectClipRect;
                state[i].StClipRect = ClipRect;
                state[i].StCurBrushIdx = CurBrushIdx;
            }
            p.StateCount++;
            return true;
        }

        internal bool PopState()
        {
            PdfConverter.ClsPdfOut p = pPdf;
            int i;
            // The count is decremented before it is used as an index, so a pop reads the slot that
            // the matching push filled; a pop at count 0 leaves -1 and restores nothing.
            p.StateCount--;
            i = p.StateCount;
            if (i >= 0 && i < 50)
            {
                CurSx = state[i].sx; CurSy = state[i].sy;
                CurTx = state[i].tx; CurTy = state[i].ty;
                PathFlag = state[i].PathFlag;
                PathWritten = state[i].PathWritten;
                WritingPath = state[i].WritingPath;
                PathEndWritten = state[i].PathEndWritten;
                CurXm = state[i].xm;
                CurMapMode = state[i].StMapMode;
                IntersectClipRect = state[i].StIntersectClipRect;
                ClipRect = state[i].StClipRect;
                CurBrushIdx = state[i].StCurBrushIdx;
            }
            return true;
        }

        /// <summary>
        /// Sums the data as 32-bit words, rounding the byte count up: count 10 gives n = 3 words,
        /// so 12 bytes from off are read and the buffer must reach that far. off is passed by ref
        /// so each MakeUint call can move on to the next word, and the uint sum wraps modulo 2^32
        /// in the default unchecked context.
        /// </summary>
        internal uint TableCheckSum(byte[] pData, int off, int count)
        {
            uint sum = 0, val;
            int n = (count+3)/4;
            for (int i = 0; i < n; i++)
            {
                val = PdfConverter.MakeUint(pData, ref off);
                sum += val;
            }
            return sum;
        }

        /// <summary>
        /// Reverses the byte order of a 32-bit value, for example 0x11223344 becomes 0x44332211;
        /// the int overload reuses the same bits through a cast.
        /// </summary>
        int FixLong(int val) { return (int)FixLong((uint)val); }
        uint FixLong(uint val)
        {
            uint rc = 0;
            rc |= (val & 0xff000000) >> 24;
            rc |= (val & 0x00ff0000) >> 8;
            rc |= (val & 0x0000ff00) << 8;
            rc |= (val & 0x000000ff) << 24;
            return rc;
        }

        /// <summary>
        /// Swaps the two bytes of a 16-bit value, so 0x1234 becomes 0x3412; the signed overload
        /// keeps the bit pattern.
        /// </summary>
        Int16 FixShort(Int16 val) { return (Int16)FixShort((UInt16)val); }
        UInt16 FixShort(UInt16 val)
        {
            UInt16 rc = 0;
            rc |= (UInt16)((val & 0xff00) >> 8);
            rc |= (UInt16)((val & 0x00ff) << 8);
            return rc;
        }

        UInt16 GetGlyphIndex(IntPtr hDC, UInt16 chr)
        {
            UInt16[] gi = new UInt16[1];
            UInt16[] ch = new UInt16[1];
            ch[0] = chr;
            // 0xffff is preset so that, if GetGlyphIndices throws or writes nothing, the caller
            // receives 0xffff instead of a real glyph index.
            gi[0] = 0xffff;
            try
            {
                win.GetGlyphIndices(hDC, ch, 1, gi, 1);
            }
            catch (System.Exception)
            {
                return gi[0];
            }
            return gi[0];
        }

        // --- Convert Metafile date format to pdf (or XML) format("D:YYYYMMDDHHmmSSOHH'mm'")
        // --- If other than one of the acceptable date formats, return current time. 
        string GetDate(string InDate, bool GetPdfDate)
        {
            int year = 0, month = 0, day = 0, hour = 0, minute = 0, sec = 0, o_hour = 0, o_minute = 0;
            string s;
            string date = "";
            if (InDate == null) InDate = "";
            // The full form has "D:" then YYYYMMDD, with optional HH, mm and SS after it. Only a
            // length of exactly 23 reads the offset, with the sign at index 16, hours at 17 and
            // minutes at 20.
            if (InDate.Length >= 10 && InDate[0] == 'D' && InDate[1] == ':') // Full format
            {
                s = InDate.Substring(2, 4);
                year = ToInt(s);
                s = InDate.Substring(6, 2);
                month = ToInt(s);
                s = InDate.Substring(8, 2);
                day = ToInt(s);
                if (InDate.Length >= 12)
                {
                    s = InDate.Substring(10, 2);
                    hour = ToInt(s);
                }
                if (InDate.Length >= 14)
                {
                    s = InDate.Substring(12, 2);
                    minute = ToInt(s);
                }
                if (InDate.Length >= 16)
                {
                    s = InDate.Substring(14, 2);
                    sec = ToInt(s);
                }
                if (InDate.Length == 23)
                {
                    s = InDate.Substring(17, 2);
                    o_hour = ToInt(s);
                    if (InDate[16] == '-') o_hour = (-o_hour);
                    s = InDate.Substring(20, 2);
                    o_minute = ToInt(s);
                }
            }
            else if (InDate.Length >= 6)         // Partial, old format
            {
              
                // i marks where the next field starts after a slash. Month may be one or two
                // digits before a slash at index 1 or 2, and day follows the same rule. If no
                // month slash is found, i stays 0 and nothing is parsed.
                int i = 0;
                if (InDate[1] == '/')
                {
                    s = InDate.Substring(0, 1);
                    month = ToInt(s);
                    i = 2;
                }
                else if (InDate[2] == '/')
                {
                    s = InDate.Substring(0, 2);
                    month = ToInt(s);
                    i = 3;
                }
                if (i > 0)
                {
                    if (InDate[i + 1] == '/')
                    {
                        s = InDate.Substring(i, 1);
                        day = ToInt(s);
                        i = i + 2;
                    }
                    else if (InDate[i + 2] == '/')
                    {
                        s = InDate.Substring(i, 2);
                        day = ToInt(s);
                        i = i + 3;
                    }
                }
                // If the day slash is missing, the year is read from the rest of the string while
                // day stays 0, so the check below falls back to the current time.
                if (i > 0)
                {
                    s = InDate.Substring(i);
                    year = ToInt(s);
                }
            }
            DateTime t;
            TimeSpan ts;
            // Any field out of range, including the zeros left by a failed parse, replaces the
            // whole date with the local current time and its UTC offset. The old format passes no
            // time or offset, so it prints zeros for both.
            if (year < 1900 || year > 2099 || month < 1 || month > 12 || day < 1 || day > 31)
            {
                t = System.DateTime.Now;
                year = t.Year;
                month = t.Month;
                day = t.Day;
                hour = t.Hour;
                minute = t.Minute;
                sec = t.Second;
                ts = TimeZoneInfo.Local.GetUtcOffset(t);
                o_hour = ts.Hours;
                o_minute = Math.Abs(ts.Minutes);
 
             }
             // The PDF form is D:YYYYMMDDHHmmSS followed by the sign, HH'mm'. The other form is
             // YYYY-MM-DDTHH:mm:SS followed by the sign, HH:mm. The sign comes from o_hour, and
             // both offset parts are printed as absolute values.
             if (GetPdfDate)
                date = String.Format("D:{0,0:D4}{1,0:D2}{2,0:D2}{3,0:D2}{4,0:D2}{5,0:D2}{6}{7,0:D2}'{8,0:D2}'", year, month, day, hour, minute, sec, (o_hour>=0? '+':'-'), Math.Abs(o_hour), o_minute);
            else
                date = String.Format("{0,0:D4}-{1,0:D2}-{2,0:D2}T{3,0:D2}:{4,0:D2}:{5,0:D2}{6}{7,0:D2}:{8,0:D2}", year, month, day, hour, minute, sec, (o_hour >= 0 ? '+' : '-'), Math.Abs(o_hour), o_minute);
            return date;
        }
    }
}
