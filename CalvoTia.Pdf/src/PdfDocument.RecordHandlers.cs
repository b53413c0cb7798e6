/*
 * Turns single EMF and EMF+ records into PDF content-stream text and the PDF objects that text
 * needs, as one part of PdfDocument. Each handler reads its record structure from pData, which
 * starts just past the record's 8-byte type and size, and checks counts against DataSize. It then
 * builds path text that PaintPath or PaintRecordedPath ends with fill and stroke operators; blt
 * records instead send their bitmap to WriteImage2 through DoBltRecord. The handlers share state:
 * the current position in MoveToX/MoveToY, the MetaObject table of EMF+ objects, the font and
 * FontFile tables, and the pPdf output, where every y coordinate is negated. The font helpers read
 * big-endian TrueType tables to check glyph coverage, to reuse an embedded font file and to blank
 * unused outlines, and they shape text with Uniscribe.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf
{
    public partial class PdfDocument : DrawingOperations
    {
        // EMF record offsets count from the record start; pData points past the 8-byte type and size.
        private const int EmrHeader = 8;

        #region bitmap records

        /// <summary>
        /// Hands the bitmap of a blt record to WriteImage2. A record without a bitmap only paints
        /// the destination with the brush (PATCOPY), as WriteImage2 does before it reads a bitmap.
        /// </summary>
        private bool DoBltRecord(IntPtr pData, uint offBmi, uint cbBmi, uint offBits, uint cbBits, int SrcX, int SrcY, int SrcWidth, int SrcHeight,
            int DestX, int DestY, int DestWidth, int DestHeight, int dwRop, int iUsage, bool IsAlphaBlend)
        {
            // A missing header or missing pixel data means there is nothing to copy. For example,
            // a PATBLT-style record with cbBits 0 can still fill its destination rectangle with
            // the brush.
            if (cbBmi == 0 || cbBits == 0)
            {
                // The alpha-blend path and every other ROP paint nothing without a source. Source
                // arguments of zero and null pointers tell WriteImage2 that there is no bitmap.
                if (!IsAlphaBlend && dwRop == PATCOPY)
                    WriteImage2(0, 0, DestWidth, DestHeight, DestX, DestY, DestWidth, DestHeight, IntPtr.Zero, IntPtr.Zero, null, dwRop, iUsage, false);
                return true;
            }
            // offBmi and offBits are counted from the start of the record, but pData already
            // points 8 bytes in. An offBmi of 76 therefore becomes pData+68.
            IntPtr pInfo = IntPtrOffset(pData, (int)offBmi - EmrHeader);
            IntPtr pBits = IntPtrOffset(pData, (int)offBits - EmrHeader);
            // The pixel bytes are copied into a managed array, and WriteImage2 receives both that
            // copy and the raw pointers into the record.
            byte[] pImage = new byte[cbBits];
            Marshal.Copy(pBits, pImage, 0, (int)cbBits);
            WriteImage2(SrcX, SrcY, SrcWidth, SrcHeight, DestX, DestY, DestWidth, DestHeight, pInfo, pBits, pImage, dwRop, iUsage, IsAlphaBlend);
            return true;
        }

        internal bool DoStretchDiBits(int DataSize, IntPtr pData)
        {
            // This handler and the three below only differ in the record structure they read and
            // in the source size and alpha flag they pass on.
            PdfConverter.StrStretchDiBits r = (PdfConverter.StrStretchDiBits)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrStretchDiBits));
            return DoBltRecord(pData, r.offBmiSrc, r.cbBmiSrc, r.offBitsSrc, r.cbBitsSrc, r.xSrc, r.ySrc, r.cxSrc, r.cySrc,
                r.xDest, r.yDest, r.cxDest, r.cyDest, (int)r.dwRop, (int)r.iUsageSrc, false);
        }

        internal bool DoStretchBlt(int DataSize, IntPtr pData)
        {
            // StretchBlt has its own source size, so cxSrc and cySrc go through unchanged. BitBlt
            // and MaskBlt below reuse the destination size as the source size.
            PdfConverter.StrStretchBlt r = (PdfConverter.StrStretchBlt)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrStretchBlt));
            return DoBltRecord(pData, r.offBmiSrc, r.cbBmiSrc, r.offBitsSrc, r.cbBitsSrc, r.xSrc, r.ySrc, r.cxSrc, r.cySrc,
                r.xDest, r.yDest, r.cxDest, r.cyDest, (int)r.dwRop, (int)r.iUsageSrc, false);
        }

        internal bool DoAlphaBlend(int DataSize, IntPtr pData)
        {
            // dwRop carries the BLENDFUNCTION: op, flags, constant alpha, alpha format (low to high byte).
            PdfConverter.StrAlphaBlend r = (PdfConverter.StrAlphaBlend)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrAlphaBlend));
            // IsAlphaBlend set to true makes DoBltRecord skip the brush-only PATCOPY case. It also
            // lets WriteImage2 read the blend function carried in dwRop.
            return DoBltRecord(pData, r.offBmiSrc, r.cbBmiSrc, r.offBitsSrc, r.cbBitsSrc, r.xSrc, r.ySrc, r.cxSrc, r.cySrc,
                r.xDest, r.yDest, r.cxDest, r.cyDest, (int)r.dwRop, (int)r.iUsageSrc, true);
        }

        internal bool DoBitBlt(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData)
        {
            PdfConverter.StrBitBlt r = (PdfConverter.StrBitBlt)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrBitBlt));
            // BitBlt copies without stretching, so the destination width and height also serve as
            // the source width and height.
            return DoBltRecord(pData, r.offBmiSrc, r.cbBmiSrc, r.offBitsSrc, r.cbBitsSrc, r.xSrc, r.ySrc, r.cxDest, r.cyDest,
                r.xDest, r.yDest, r.cxDest, r.cyDest, (int)r.dwRop, (int)r.iUsageSrc, false);
        }

        internal bool DoMaskBlt(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData)
        {
            // The source is drawn with the foreground operation, the low three bytes of the ROP4.
            PdfConverter.StrMaskBlt r = (PdfConverter.StrMaskBlt)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrMaskBlt));
            // Only the foreground operation is passed on, so the mask bitmap in the record is not
            // read here.
            return DoBltRecord(pData, r.offBmiSrc, r.cbBmiSrc, r.offBitsSrc, r.cbBitsSrc, r.xSrc, r.ySrc, r.cxDest, r.cyDest,
                r.xDest, r.yDest, r.cxDest, r.cyDest, (int)(r.dwRop4 & 0x00FFFFFF), (int)r.iUsageSrc, false);
        }

        internal bool IsImplementedRop(int dwRop)
        {
            // The raster operations SetBitmapPixel can combine with the page.
            return dwRop == SRCPAINT || dwRop == SRCAND || dwRop == SRCINVERT || dwRop == PATINVERT || dwRop == MERGECOPY;
        }

        #endregion

        #region path and shape records

        /// <summary>
        /// Paints the path just written with the current pen and brush: closed shapes are filled
        /// and stroked, open ones only stroked.
        /// </summary>
        private bool PaintPath(string path, bool closed)
        {
            // This method and PaintRecordedPath both look up the current pen and brush. The out
            // flags tell which of them is a null object, so nothing is drawn with it.
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            bool pen_is_null, brush_is_null;
            PdfConverter.LOGPEN lgPen = GetLogPen(out pen_is_null);
            PdfConverter.LOGBRUSH lgBrush = GetLogBrush(out brush_is_null);

            // Open figures such as polylines and arcs are never filled, even when a brush is
            // selected.
            if (!closed) brush_is_null = true;
            // Inside BeginPath/EndPath the geometry must still be written even with a null pen and
            // brush. A later StrokePath or FillPath paints it then.
            if (pen_is_null && brush_is_null && !WritingPath)
                return true;
            if (!brush_is_null)
                WriteColor(lgBrush.lbColor, false);
            if (!pen_is_null)
                WriteColor(lgPen.lopnColor, true);
            // The line width is written even when the pen is null, and 1 J sets round line caps.
            WritePdfText(pPdfOut, string.Format("{0} w 1 J ", lgPen.lopnWidthX), false);
            WritePdfText(pPdfOut, path, false);
            // While a path is being recorded, only the geometry is emitted. The operator is left
            // to PaintRecordedPath.
            if (!WritingPath)
            {
                // The even-odd choice only matters for filled shapes. An open path is only
                // stroked, so it never needs it.
                bool eo = closed && UseEOFillMode();
                // With no pen the shape is filled (f or f*). With no brush it is stroked, and a
                // closed shape is first closed with h so its last edge is drawn. With both it is
                // closed, filled and stroked (b or b*).
                if (pen_is_null)
                    WritePdfText(pPdfOut, eo ? "f* " : "f ", false);
                else if (brush_is_null)
                    WritePdfText(pPdfOut, closed ? "h S " : "S ", false);
                else WritePdfText(pPdfOut, eo ? "b* " : "b ", false);
            }
            return true;
        }

        /// <summary>Writes the paint operator for a path recorded between BeginPath and EndPath.</summary>
        private bool PaintRecordedPath(bool stroke, bool fill)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            bool pen_is_null, brush_is_null;
            PdfConverter.LOGPEN lgPen = GetLogPen(out pen_is_null);
            PdfConverter.LOGBRUSH lgBrush = GetLogBrush(out brush_is_null);
            // The fill rule is read from the current polygon fill mode, as in PaintPath.
            bool eo = UseEOFillMode();

            if (fill && !brush_is_null)
                WriteColor(lgBrush.lbColor, false);
            // The width and cap are only written when a stroke will really happen, unlike in
            // PaintPath.
            if (stroke && !pen_is_null)
            {
                WriteColor(lgPen.lopnColor, true);
                WritePdfText(pPdfOut, string.Format("{0} w 1 J ", lgPen.lopnWidthX), false);
            }
            // Each request is dropped when its pen or brush is null. For example, StrokeFillPath
            // with a null brush ends up as plain S.
            stroke = stroke && !pen_is_null;
            fill = fill && !brush_is_null;
            // B and B* fill and stroke without closing the path, since the recorded path carries
            // its own close operators. When neither paint applies, n still ends the path so it
            // does not stay open for the next drawing.
            if (stroke && fill) WritePdfText(pPdfOut, eo ? "B* " : "B ", true);
            else if (fill) WritePdfText(pPdfOut, eo ? "f* " : "f ", true);
            else if (stroke) WritePdfText(pPdfOut, "S ", true);
            else WritePdfText(pPdfOut, "n ", true);
            return true;
        }

        /// <summary>
        /// These three record types take no data of their own here; they only paint the path
        /// recorded so far.
        /// </summary>
        internal bool DoStrokePath(int DataSize, IntPtr pData) { return PaintRecordedPath(true, false); }
        internal bool DoFillPath(int DataSize, IntPtr pData) { return PaintRecordedPath(false, true); }
        internal bool DoStrokeFillPath(int DataSize, IntPtr pData) { return PaintRecordedPath(true, true); }

        /// <summary>
        /// Builds "m l l ..." from count points at pPts (16-bit when small). A polyline-to starts
        /// at the current position and leaves it at its last point.
        /// </summary>
        private string PolyPath(IntPtr pPts, int count, bool small, bool FromCurrent)
        {
            // For the "To" variants the figure starts at the stored current position, and every
            // record point becomes an l. Otherwise the first record point opens the figure with m.
            string str = FromCurrent ? string.Format("{0} {1} m ", MoveToX, -MoveToY) : "";
            int x = 0, y = 0;
            for (int i = 0; i < count; i++)
            {
                // 16-bit points take 4 bytes each and 32-bit points take 8. With FromCurrent
                // false, the points (1,2),(3,4) give "1 -2 m 3 -4 l ", with y negated to turn the
                // y-down EMF space into PDF's y-up space.
                if (small)
                {
                    x = Marshal.ReadInt16(pPts, i * 4);
                    y = Marshal.ReadInt16(pPts, i * 4 + 2);
                }
                else
                {
                    x = Marshal.ReadInt32(pPts, i * 8);
                    y = Marshal.ReadInt32(pPts, i * 8 + 4);
                }
                str += string.Format("{0} {1} {2} ", x, -y, (i == 0 && !FromCurrent) ? "m" : "l");
            }
            // Only the "To" forms move the current position. It ends at the last point read, and
            // an empty list leaves it unchanged.
            if (FromCurrent && count > 0)
            {
                MoveToX = x;
                MoveToY = y;
            }
            return str;
        }

        internal bool DoPolygon(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            // The 16-bit structure is only used to read count. The 32-bit points start at offset
            // 20 of the data, after the 16-byte bounds and the count.
            PdfConverter.StrPolygon16 r = (PdfConverter.StrPolygon16)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPolygon16));
            // A count larger than the data holds is rejected, not clipped. For example, DataSize
            // 100 allows at most (100-20)/8 = 10 points.
            if (r.count <= 0 || r.count > (DataSize - 20) / 8) return true;
            string path = PolyPath(IntPtrOffset(pData, 20), r.count, false, type == EmfPlusRecordType.EmfPolyLineTo);
            // Only a Polygon record is filled. Polyline and PolylineTo are only stroked.
            return PaintPath(path, type == EmfPlusRecordType.EmfPolygon);
        }

        internal bool DoPolygon16(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            PdfConverter.StrPolygon16 r = (PdfConverter.StrPolygon16)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPolygon16));
            // Here each point takes 4 bytes, so DataSize 100 allows up to 20 points.
            if (r.count <= 0 || r.count > (DataSize - 20) / 4) return true;
            string path = PolyPath(IntPtrOffset(pData, 20), r.count, true, type == EmfPlusRecordType.EmfPolylineTo16);
            return PaintPath(path, type == EmfPlusRecordType.EmfPolygon16);
        }

        internal bool DoPolyPolygon16(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            PdfConverter.StrPolyPolygon16 r = (PdfConverter.StrPolyPolygon16)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPolyPolygon16));
            // The data holds 16 bytes of bounds, the polygon count and the total point count, then
            // one 32-bit point count per polygon, then all 16-bit points. The whole layout must
            // fit in DataSize or the record is ignored.
            if (r.PolyCount <= 0 || 24 + r.PolyCount * 4 + r.PointCount * 4 > DataSize) return true;
            bool closed = type == EmfPlusRecordType.EmfPolyPolygon16;
            IntPtr pPts = IntPtrOffset(pData, 24 + r.PolyCount * 4);
            string path = "";
            // first is the index of the first point of the current polygon in the shared point
            // array.
            for (int i = 0, first = 0; i < r.PolyCount; i++)
            {
                int n = Marshal.ReadInt32(pData, 24 + i * 4);
                // A polygon that would run past the declared total ends the loop; the polygons
                // already built are still drawn.
                if (first + n > r.PointCount) break;
                path += PolyPath(IntPtrOffset(pPts, first * 4), n, true, false);
                // Each polygon is its own subpath starting with m. Only PolyPolygon16 closes the
                // subpaths with h, and PolyPolyline16 leaves them open.
                if (closed) path += "h ";
                first += n;
            }
            return PaintPath(path, closed);
        }

        internal bool DoPolyBezier16(int DataSize, IntPtr pData, bool IsBezierTo)
        {
            // Only count is read from the structure, and the 16-bit points start at offset 20, as
            // in DoPolygon16.
            PdfConverter.StrPolyBezier16 r = (PdfConverter.StrPolyBezier16)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPolyBezier16));
            if (r.count <= 0 || r.count > (DataSize - 20) / 4) return true;
            IntPtr p = IntPtrOffset(pData, 20);
            int i = 0;
            string str;
            // PolyBezierTo starts at the current position and uses every point for curves.
            // PolyBezier uses its first point as the start, so the curve loop begins at index 1.
            if (IsBezierTo) str = string.Format("{0} {1} m ", MoveToX, -MoveToY);
            else
            {
                str = string.Format("{0} {1} m ", Marshal.ReadInt16(p, 0), -Marshal.ReadInt16(p, 2));
                i = 1;
            }
            // Each curve takes three points: two control points and the end point.
            for (; i + 3 <= r.count; i += 3)
            {
                // Points left over that cannot make a full group of three are ignored. For
                // example, a PolyBezier count of 7 gives a start point and two curves, and a count
                // of 6 gives one curve plus two unused points.
                str += string.Format("{0} {1} {2} {3} {4} {5} c ",
                    Marshal.ReadInt16(p, i * 4), -Marshal.ReadInt16(p, i * 4 + 2),
                    Marshal.ReadInt16(p, i * 4 + 4), -Marshal.ReadInt16(p, i * 4 + 6),
                    Marshal.ReadInt16(p, i * 4 + 8), -Marshal.ReadInt16(p, i * 4 + 10));
                if (IsBezierTo)
                {
                    // Only the To form moves the current position, to the end point of the latest
                    // curve.
                    MoveToX = Marshal.ReadInt16(p, i * 4 + 8);
                    MoveToY = Marshal.ReadInt16(p, i * 4 + 10);
                }
            }
            // Bezier figures are always treated as open, so they are stroked and never filled.
            return PaintPath(str, false);
        }

        /// <summary>
        /// Arc, ArcTo, Pie and Chord: the elliptic arc runs counterclockwise from the radial through
        /// the start point to the radial through the end point, in Bezier pieces of at most 90 degrees.
        /// </summary>
        internal bool DoArc(int DataSize, IntPtr pData, bool IsPie, bool IsArcTo, bool IsChord)
        {
            PdfConverter.StrArc r = (PdfConverter.StrArc)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrArc));
            // A box with zero or negative width or height gives no ellipse, and the record is
            // skipped.
            double HalfW = (r.rclBox.right - r.rclBox.left) / 2.0;
            double HalfH = (r.rclBox.bottom - r.rclBox.top) / 2.0;
            if (HalfW <= 0 || HalfH <= 0) return true;
            // The centre uses integer division. A box from 0 to 5 has its centre at 2, while HalfW
            // is 2.5.
            int CtrX = (r.rclBox.left + r.rclBox.right) / 2;
            int CtrY = (r.rclBox.top + r.rclBox.bottom) / 2;
            double ang1 = GetAngleD(CtrX, CtrY, r.ptlStart.x, r.ptlStart.y);
            double ang2 = GetAngleD(CtrX, CtrY, r.ptlEnd.x, r.ptlEnd.y);
            // An end angle at or before the start angle wraps by a full turn. A start of 300 and
            // an end of 30 sweeps 300 to 390, and equal points give a whole ellipse.
            if (ang2 <= ang1) ang2 += 360.0;

            string str = "";
            // A pie starts at the centre, so the arc that follows is joined to it by a line. The
            // final h draws the second radius.
            if (IsPie) str = string.Format("{0} {1} m ", CtrX, -CtrY);
            string arc = "";
            // The sweep is cut into pieces of at most 90 degrees. From 30 to 300 gives 30-120,
            // 120-210 and 210-300.
            for (double a = ang1; a < ang2; a += 90.0)
                ArcToBezier(a, Math.Min(a + 90.0, ang2), HalfW, HalfH, CtrX, CtrY, ref arc, IsPie, IsArcTo);
            str += arc;
            // Pie and Chord are closed and filled. Arc and ArcTo stay open and are only stroked.
            if (IsPie || IsChord) str += "h ";
            return PaintPath(str, IsPie || IsChord);
        }

        #endregion

        #region EMF+ records

        /// <summary>
        /// GDI+ colours are 0xAARRGGBB, while a COLORREF holds red in the low byte and blue in byte
        /// 2. So 0x80112233 becomes 0x00332211, and the alpha is dropped here.
        /// </summary>
        private static uint ArgbToColorRef(uint argb)
        {
            return ((argb >> 16) & 0xFF) | (argb & 0xFF00) | ((argb & 0xFF) << 16);
        }

        /// <summary>Reads count rectangles, 16-bit ones when the record is compressed (flag 0x4000).</summary>
        private PdfConverter.StrRectF[] ReadEmfPlusRects(int flags, IntPtr p, int count, int avail)
        {
            // Compressed rectangles are four 16-bit values (8 bytes); otherwise they are four
            // floats (16 bytes).
            bool small = (flags & 0x4000) != 0;
            int size = small ? 8 : 16;
            // The count is clipped to what avail can hold, and a negative count also reads as many
            // as fit. With avail 40 and small rectangles, a count of 7 becomes 5.
            if (count < 0 || count > avail / size) count = Math.Max(0, avail / size);
            PdfConverter.StrRectF[] rects = new PdfConverter.StrRectF[count];
            for (int i = 0; i < count; i++)
            {
                IntPtr q = IntPtrOffset(p, i * size);
                if (small)
                {
                    PdfConverter.StrRect16 r = (PdfConverter.StrRect16)Marshal.PtrToStructure(q, typeof(PdfConverter.StrRect16));
                    // 16-bit values are widened into the float structure, so callers only deal
                    // with one form.
                    rects[i].x = r.x; rects[i].y = r.y; rects[i].width = r.width; rects[i].height = r.height;
                }
                else rects[i] = (PdfConverter.StrRectF)Marshal.PtrToStructure(q, typeof(PdfConverter.StrRectF));
            }
            return rects;
        }

        private void WriteEmfPlusAlpha(uint argb)
        {
            // The top byte of the ARGB value is the alpha.
            int alpha = (int)(argb >> 24);
            // Opaque colours write nothing. PDF/A-1b output (PdfA1b) never gets an alpha state.
            // Any other level selects the /ALPHAn graphics state and records n in AlphaUsed.
            if (alpha < 255 && !PdfA1b)
            {
                WritePdfText(pPdf, string.Format("/ALPHA{0} gs ", alpha), false);
                AlphaUsed[alpha] = true;
            }
        }

        internal bool DoDrawRects(int flags, int DataSize, IntPtr pData)
        {
            // The pen object id is the low byte of the flags. Ids above 63 or unused slots are
            // ignored.
            int pen = flags & 0xFF;
            if (pen > 63 || !MetaObject[pen].InUse) return true;
            uint argb = MetaObject[pen].BrushColor;
            // The record data starts with the rectangle count, followed by the rectangles.
            PdfConverter.StrRectF[] rects = ReadEmfPlusRects(flags, IntPtrOffset(pData, 4), Marshal.ReadInt32(pData), DataSize - 4);
            WriteEmfPlusAlpha(argb);
            WriteColor(ArgbToColorRef(argb), true);
            // The stroke colour and width come from the pen object, and every rectangle is stroked
            // with them.
            WritePdfText(pPdf, string.Format("{0} w ", FloatToStr(MetaObject[pen].PenWidth)), false);
            // Each rectangle is drawn as re with y and height negated. (10,20,30,40) becomes "10
            // -20 30 -40 re", which runs downward from y=-20 in PDF space.
            foreach (PdfConverter.StrRectF r in rects)
                WritePdfText(pPdf, string.Format("{0} {1} {2} {3} re S ", FloatToStr(r.x), FloatToStr(-r.y), FloatToStr(r.width), FloatToStr(-r.height)), false);
            return true;
        }

        internal bool DoFillRects(int flags, int DataSize, IntPtr pData)
        {
            // With flag 0x8000 the brush id is the ARGB colour itself, otherwise a brush object id.
            uint BrushId = (uint)Marshal.ReadInt32(pData);
            // Brush object ids must be below 64 and in use; otherwise the record draws nothing.
            uint argb;
            if ((flags & 0x8000) != 0) argb = BrushId;
            else if (BrushId < 64 && MetaObject[BrushId].InUse) argb = MetaObject[BrushId].BrushColor;
            else return true;
            // Here the count sits after the brush field, so the rectangles start at offset 8.
            PdfConverter.StrRectF[] rects = ReadEmfPlusRects(flags, IntPtrOffset(pData, 8), Marshal.ReadInt32(pData, 4), DataSize - 8);
            WriteEmfPlusAlpha(argb);
            WriteColor(ArgbToColorRef(argb), false);
            foreach (PdfConverter.StrRectF r in rects)
                WritePdfText(pPdf, string.Format("{0} {1} {2} {3} re f ", FloatToStr(r.x), FloatToStr(-r.y), FloatToStr(r.width), FloatToStr(-r.height)), false);
            return true;
        }

        /// <summary>
        /// Draws a bitmap image object into the parallelogram given by three points (upper-left,
        /// upper-right, lower-left), as a 24-bit top-down DIB through WriteImage2.
        /// </summary>
        internal bool DoDrawImagePoints(int flags, int DataSize, IntPtr pData)
        {
            // Only in-use image objects of ImageType 1 with data are drawn.
            int id = flags & 0xFF;
            if (id > 63 || !MetaObject[id].InUse || MetaObject[id].ImageType != 1 || MetaObject[id].data == null) return true;
            // The three points start at offset 28. They are 16-bit integers when compressed,
            // otherwise floats truncated to int.
            bool small = (flags & 0x4000) != 0;
            int[] pt = new int[6];
            for (int i = 0; i < 6; i++)
                pt[i] = small ? Marshal.ReadInt16(pData, 28 + i * 2) : (int)ReadFloat(IntPtrOffset(pData, 28 + i * 4));

            Bitmap bmp;
            // The object data stays pinned while the raw-pixel Bitmap wraps its address. The pin
            // is only freed after Clone has copied the pixels into a new 24-bit bitmap.
            GCHandle pin = GCHandle.Alloc(MetaObject[id].data, GCHandleType.Pinned);
            try
            {
                // BitmapType 0 is raw pixels with their own stride and pixel format. Any other
                // type is decoded from the bytes as an encoded image stream.
                if (MetaObject[id].BitmapType == 0)
                    bmp = new Bitmap(MetaObject[id].PixelWidth, MetaObject[id].PixelHeight, MetaObject[id].stride,
                        (PixelFormat)MetaObject[id].PixelFormat, pin.AddrOfPinnedObject());
                else bmp = new Bitmap(new MemoryStream(MetaObject[id].data));
                bmp = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), PixelFormat.Format24bppRgb);
            }
            finally { pin.Free(); }

            // LockBits gives rows top first with a stride padded to four bytes, which is the same
            // row layout a 24-bit DIB uses.
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] bits = new byte[bd.Stride * bmp.Height];
            Marshal.Copy(bd.Scan0, bits, 0, bits.Length);
            bmp.UnlockBits(bd);

            DrawingOperations.BITMAPINFOHEADER bm = new DrawingOperations.BITMAPINFOHEADER();
            bm.biSize = (uint)Marshal.SizeOf(bm);
            bm.biWidth = bmp.Width;
            // A negative height marks the DIB as top-down, matching the row order copied from
            // LockBits.
            bm.biHeight = -bmp.Height;
            bm.biPlanes = 1;
            bm.biBitCount = 24;
            bm.biSizeImage = (uint)bits.Length;
            IntPtr pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(bm));
            IntPtr pBits = Marshal.AllocHGlobal(bits.Length);
            try
            {
                Marshal.StructureToPtr(bm, pInfo, false);
                Marshal.Copy(bits, 0, pBits, bits.Length);
                // The destination box starts at the upper-left point. Its width comes from the
                // upper-right x and its height from the lower-left y. Upper-left (10,20),
                // upper-right (110,20) and lower-left (10,70) give x 10, y 20, width 100, height
                // 50.
                WriteImage2(0, 0, bmp.Width, bmp.Height, pt[0], pt[1], pt[2] - pt[0], pt[5] - pt[1], pInfo, pBits, bits,
                    SRCCOPY, (int)DrawingOperations.DIBColors.DIB_RGB_COLORS, false);
            }
            finally
            {
                // Both unmanaged buffers and the converted bitmap are released whether or not
                // WriteImage2 throws.
                Marshal.FreeHGlobal(pInfo);
                Marshal.FreeHGlobal(pBits);
                bmp.Dispose();
            }
            return true;
        }

        #endregion

        #region fonts and text

        /// <summary>
        /// TrueType tables store numbers big-endian. These read an unsigned 16-bit value and a
        /// 32-bit value from a byte offset.
        /// </summary>
        private static int BE16(byte[] d, int off) { return (d[off] << 8) | d[off + 1]; }
        private static int BE32(byte[] d, int off) { return (d[off] << 24) | (d[off + 1] << 16) | (d[off + 2] << 8) | d[off + 3]; }

        internal bool HasArabicText(ushort[] str, int count)
        {
            for (int i = 0; i < count; i++)
            {
                ushort c = str[i];
                // These are the Unicode blocks Arabic, Arabic Supplement, and Arabic Presentation
                // Forms A and B.
                if ((c >= 0x0600 && c <= 0x06FF) || (c >= 0x0750 && c <= 0x077F) || (c >= 0xFB50 && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF))
                    return true;
            }
            return false;
        }

        internal bool IsIndianChar(char c)
        {
            // Devanagari through Sinhala.
            return c >= 0x0900 && c <= 0x0DFF;
        }

        /// <summary>The font id for a face and logical font, added to the font table when new.</summary>
        internal int AddToFontTable(string szFaceName, LOGFONT LogFont, bool IsUnicode, int FontFileIdx)
        {
            int i;
            // Non-Unicode entries all use file index -1, so they match on face and style alone.
            if (!IsUnicode) FontFileIdx = -1;
            // An entry is reused only when face, Unicode mode, font file, weight, italic flag and
            // character set all match.
            for (i = 0; i < TotalFonts; i++)
            {
                if (font[i].typeface == szFaceName && font[i].IsUnicode == IsUnicode && font[i].FontFileIdx == FontFileIdx
                    && font[i].lFont.lfWeight == LogFont.lfWeight && font[i].lFont.lfItalic == LogFont.lfItalic
                    && font[i].lFont.lfCharSet == LogFont.lfCharSet)
                    return i;
            }
            // The table grows by 20 entries at a time and keeps one spare slot beyond MaxFonts.
            if (TotalFonts >= MaxFonts)
            {
                MaxFonts = TotalFonts + 20;
                font = (font == null) ? new PdfConverter.ClsPdfFont[MaxFonts + 1] : ReAlloc(font, MaxFonts + 1);
            }
            font[i] = new PdfConverter.ClsPdfFont();
            font[i].typeface = szFaceName;
            font[i].lFont = LogFont;
            font[i].IsUnicode = IsUnicode;
            font[i].FontFileIdx = FontFileIdx;
            // obj -1 marks a font whose PDF object has not been written yet.
            font[i].obj = -1;
            TotalFonts++;
            return i;
        }

        /// <summary>A font file already in the table with the same data (or face, without CompareData).</summary>
        internal int FontFileExists(byte[] FontData, int FontDataSize, LOGFONT lFont, bool CompareData)
        {
            for (int i = 0; i < TotalFontFiles; i++)
            {
                // A file of a different size can never match, so the byte compare only runs for
                // files of equal size.
                if (FontFile[i].FontDataSize != FontDataSize) continue;
                if (!CompareData)
                {
                    // Without CompareData, the first file of the same size whose stored face name
                    // matches is accepted.
                    if (FontFile[i].lFont.lfFaceName == lFont.lfFaceName) return i;
                    continue;
                }
                int j;
                // This compares byte by byte until the first difference; reaching FontDataSize
                // means the files are equal.
                for (j = 0; j < FontDataSize && FontFile[i].FontData[j] == FontData[j]; j++) ;
                if (j == FontDataSize) return i;
            }
            return -1;
        }

        /// <summary>Bold and italic from the macStyle bits of the font's head table.</summary>
        internal bool GetFontProps(byte[] FontData, out bool IsBold, out bool IsItalic)
        {
            int size;
            IsBold = IsItalic = false;
            int head = GetFontTablePtr(FontData, "head", out size);
            // Without a head table of at least 46 bytes the style can't be read, so the result is
            // false with both flags cleared.
            if (head == 0 || size < 46) return false;
            // macStyle is at offset 44 of head: bit 0 is bold and bit 1 is italic.
            int style = BE16(FontData, head + 44);
            IsBold = (style & 1) != 0;
            IsItalic = (style & 2) != 0;
            return true;
        }

        internal bool IsOTF(IntPtr hDC)
        {
            // OpenType fonts with PostScript outlines carry a 'CFF ' table.
            if (hDC == IntPtr.Zero) return false;
            // GetFontData returns GDI_ERROR (0xFFFFFFFF) when the DC's font has no table with that
            // tag.
            return Win32.GetFontData(hDC, 0x20464643, 0, null, 0) != 0xFFFFFFFF;
        }

        /// <summary>The glyph the font file's cmap (format 4) gives a character, 0 when none.</summary>
        private int CmapGlyph(byte[] FontData, int chr)
        {
            int size;
            int cmap = GetFontTablePtr(FontData, "cmap", out size);
            if (cmap == 0) return 0;
            // The cmap header holds a version, the number of encoding records, then 8-byte
            // records: platform, encoding and a 32-bit subtable offset.
            int n = BE16(FontData, cmap + 2);
            for (int t = 0; t < n; t++)
            {
                int rec = cmap + 4 + t * 8;
                int sub = cmap + BE32(FontData, rec + 4);
                // Only Windows-platform (3) subtables in format 4 are searched.
                if (BE16(FontData, rec) != 3 || BE16(FontData, sub) != 4) continue;
                // The header stores twice the segment count at offset 6. The four arrays follow
                // from offset 14: end codes, a 2-byte pad, start codes, deltas and range offsets.
                int segs = BE16(FontData, sub + 6) / 2;
                int ends = sub + 14, starts = ends + segs * 2 + 2, deltas = starts + segs * 2, ranges = deltas + segs * 2;
                for (int s = 0; s < segs; s++)
                {
                    // Segments are sorted by end code. The first segment whose end is at or above
                    // the character is the only one that can hold it.
                    if (chr > BE16(FontData, ends + s * 2)) continue;
                    int start = BE16(FontData, starts + s * 2);
                    // A character below that segment's start falls in a gap between segments and
                    // has no glyph.
                    if (chr < start) return 0;
                    int delta = BE16(FontData, deltas + s * 2), range = BE16(FontData, ranges + s * 2);
                    // With no range offset the glyph is the character plus the delta, modulo
                    // 65536. For example, character 0x41 with delta 0xFFE3 gives glyph 0x24.
                    if (range == 0) return (chr + delta) & 0xFFFF;
                    // A range offset is counted from the position of its own entry, so the glyph
                    // id is read from there plus 2 bytes per character past the start. A zero read
                    // there means no glyph, and the delta is not added.
                    int g = BE16(FontData, ranges + s * 2 + range + (chr - start) * 2);
                    return g == 0 ? 0 : (g + delta) & 0xFFFF;
                }
            }
            return 0;
        }

        /// <summary>
        /// Whether the font data has a glyph for every character of str: asked of the font selected
        /// into hDC when there is one, otherwise read from the data's cmap (low codes from LowGlyphs).
        /// </summary>
        internal bool ValidateFontData(IntPtr hDC, byte[] FontData, int FontDataSize, ushort[] str, int StrSize, byte[] LowGlyphs, LOGFONT lFont)
        {
            if (FontData == null || FontDataSize == 0) return false;
            for (int i = 0; i < StrSize; i++)
            {
                ushort c = str[i];
                // Control codes below 32 are not checked.
                if (c < 32) continue;
                if (hDC != IntPtr.Zero)
                {
                    // A glyph index of 0 (notdef) or 0xFFFF is taken as a missing character.
                    ushort g = GetGlyphIndex(hDC, c);
                    if (g == 0xFFFF || g == 0) return false;
                }
                else if (CmapGlyph(FontData, c) == 0 && (c >= 256 || LowGlyphs == null || LowGlyphs[c] == 0))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The file data of the font selected into hDC, when it has glyphs for the text. LowGlyphs
        /// receives the glyph of each code below 256.
        /// </summary>
        internal byte[] PdcGetFontData(IntPtr hDC, ushort[] str, int StrSize, out int FontDataSize, LOGFONT lFont, byte[] LowGlyphs, bool IsGlyphIndex, bool IsOpenType)
        {
            FontDataSize = 0;
            if (hDC == IntPtr.Zero) return null;
            // Table tag 0 asks GDI for the size of the whole font file.
            uint size = Win32.GetFontData(hDC, 0, 0, null, 0);
            if (size == 0xFFFFFFFF || size == 0) return null;
            // When the text already holds glyph indices there are no characters to look up, so the
            // coverage check is skipped.
            if (!IsGlyphIndex)
            {
                for (int i = 0; i < StrSize; i++)
                {
                    if (str[i] < 32) continue;
                    ushort g = GetGlyphIndex(hDC, str[i]);
                    if (g == 0xFFFF || g == 0) return null;
                }
            }
            // LowGlyphs must have room for 256 entries. A missing glyph, 0xFFFF, is stored as 0.
            for (int c = 0; c < 256; c++)
            {
                ushort g = GetGlyphIndex(hDC, (ushort)c);
                LowGlyphs[c] = (byte)(g == 0xFFFF ? 0 : g);
            }
            byte[] data = new byte[size];
            // A short read returns null and leaves FontDataSize at 0.
            if (Win32.GetFontData(hDC, 0, 0, data, size) != size) return null;
            FontDataSize = (int)size;
            return data;
        }

        /// <summary>
        /// Clears the outlines of the glyphs the document doesn't use (components of used compound
        /// glyphs are kept), so the embedded file deflates to little more than the used glyphs.
        /// The table layout and the data size stay the same; the glyf checksum is updated.
        /// </summary>
        internal bool CompressFontFile(int idx)
        {
            byte[] FontData = FontFile[idx].FontData;
            int size, glyfSize, locaSize, maxpSize;
            int head = GetFontTablePtr(FontData, "head", out size);
            int glyf = GetFontTablePtr(FontData, "glyf", out glyfSize);
            int loca = GetFontTablePtr(FontData, "loca", out locaSize);
            int maxp = GetFontTablePtr(FontData, "maxp", out maxpSize);
            if (head == 0 || glyf == 0 || loca == 0 || maxp == 0 || FontFile[idx].glyph == null) return false;
            // numGlyphs is read at maxp offset 4, and indexToLocFormat at head offset 50 selects
            // 32-bit loca offsets over 16-bit ones. The short form stores half the offset, so a
            // short entry of 100 means byte 200 of glyf.
            int NumGlyphs = BE16(FontData, maxp + 4);
            bool LongLoca = BE16(FontData, head + 50) != 0;
            // There are NumGlyphs+1 offsets, so the outline of glyph g runs from GlyphOff[g] to
            // GlyphOff[g+1].
            int[] GlyphOff = new int[NumGlyphs + 1];
            for (int g = 0; g <= NumGlyphs; g++)
                GlyphOff[g] = LongLoca ? BE32(FontData, loca + g * 4) : BE16(FontData, loca + g * 2) * 2;
            // UpdateInUseGlyphTable receives the glyph offsets before the used set below is built
            // from FontFile[idx].glyph.
            UpdateInUseGlyphTable(idx, GlyphOff, NumGlyphs);

            bool[] used = new bool[NumGlyphs];
            // Glyph 0 is always kept. Glyph ids in the table that are not below NumGlyphs are
            // ignored.
            used[0] = true;     // .notdef
            for (int i = 0; i < FontFile[idx].TotalGlyphs; i++)
                if (FontFile[idx].glyph[i] < NumGlyphs) used[FontFile[idx].glyph[i]] = true;
            for (int g = 0; g < NumGlyphs; g++)
                if (!used[g])
                    for (int k = glyf + GlyphOff[g]; k < glyf + GlyphOff[g + 1] && k < FontData.Length; k++) FontData[k] = 0;

            // the glyf entry of the table directory: tag, checksum, offset, length
            int numTables = BE16(FontData, 4);
            for (int t = 0; t < numTables; t++)
            {
                // The table directory starts at offset 12, and each entry is 16 bytes. This finds
                // the entry whose offset field points at glyf.
                int dir = 12 + t * 16;
                if (BE32(FontData, dir + 8) != glyf) continue;
                int sum = 0;
                // The table checksum is the sum of the table's big-endian 32-bit words, wrapping
                // on overflow. A final partial word is padded with zeros, so a 10-byte table sums
                // three words.
                for (int k = 0; k < (glyfSize + 3) / 4; k++)
                {
                    int o = glyf + k * 4, w = 0;
                    for (int b = 0; b < 4; b++) w = (w << 8) | (o + b < FontData.Length ? FontData[o + b] : 0);
                    sum += w;
                }
                // The new checksum replaces bytes 4 to 7 of the directory entry, most significant
                // byte first.
                FontData[dir + 4] = (byte)(sum >> 24); FontData[dir + 5] = (byte)(sum >> 16);
                FontData[dir + 6] = (byte)(sum >> 8); FontData[dir + 7] = (byte)sum;
            }
            return true;
        }

        /// <summary>
        /// Shapes the text with Uniscribe: glyphs to lpGlyphs (16-bit), the first glyph of each
        /// character to lpOrder, advances to Advance and glyph offsets to OffsetX/OffsetY. Returns
        /// the glyph count, 0 when shaping failed.
        /// </summary>
        internal int UniscribeCharacterPlacement(IntPtr hDC, ushort[] str, int count, ushort[] LogClust, IntPtr lpOrder,
            ushort[] VisAttr, IntPtr lpGlyphs, ref int nGlyphs, int[] Advance, int[] OffsetX, int[] OffsetY)
        {
            if (count <= 0) return 0;
            char[] text = new char[count];
            for (int i = 0; i < count; i++) text[i] = (char)str[i];
            // ScriptItemize ends the item list with an extra item whose iCharPos is the text
            // length, so item it+1 always marks the end of run it.
            Win32.SCRIPT_ITEM[] items = new Win32.SCRIPT_ITEM[count + 1];
            int nItems;
            if (Win32.ScriptItemize(text, count, count + 1, IntPtr.Zero, IntPtr.Zero, items, out nItems) != 0) return 0;

            IntPtr cache = IntPtr.Zero;
            // On entry nGlyphs is the room in lpGlyphs and in the per-glyph arrays. On success it
            // becomes the number of glyphs written.
            int total = 0, max = nGlyphs;
            try
            {
                for (int it = 0; it < nItems; it++)
                {
                    int start = items[it].iCharPos, len = items[it + 1].iCharPos - start;
                    char[] run = new char[len];
                    Array.Copy(text, start, run, 0, len);
                    // The glyph buffer is 1.5 times the run length plus 16. A 10-character run
                    // gets 31 slots.
                    int cMax = len * 3 / 2 + 16, cGlyphs;
                    ushort[] glyphs = new ushort[cMax], clust = new ushort[len], attr = new ushort[cMax];
                    // The script cache is shared across runs and calls. Any failed Uniscribe call
                    // returns 0, and the finally block still frees the cache.
                    if (Win32.ScriptShape(hDC, ref cache, run, len, cMax, ref items[it].a, glyphs, clust, attr, out cGlyphs) != 0) return 0;
                    int[] adv = new int[cGlyphs];
                    Win32.GOFFSET[] offs = new Win32.GOFFSET[cGlyphs];
                    int[] abc = new int[3];
                    if (Win32.ScriptPlace(hDC, ref cache, glyphs, cGlyphs, attr, ref items[it].a, adv, offs, abc) != 0) return 0;
                    // Output that would exceed the room given in nGlyphs fails the whole call
                    // instead of being cut short.
                    if (total + cGlyphs > max) return 0;
                    for (int g = 0; g < cGlyphs; g++)
                    {
                        Marshal.WriteInt16(lpGlyphs, (total + g) * 2, (short)glyphs[g]);
                        if (Advance != null) Advance[total + g] = adv[g];
                        if (OffsetX != null) OffsetX[total + g] = offs[g].du;
                        if (OffsetY != null) OffsetY[total + g] = offs[g].dv;
                    }
                    for (int c = 0; c < len; c++)
                    {
                        // Cluster indices from ScriptShape are relative to their run. Adding total
                        // makes them index glyphs across the whole text, written as 32-bit values
                        // to lpOrder and 16-bit ones to LogClust.
                        Marshal.WriteInt32(lpOrder, (start + c) * 4, total + clust[c]);
                        if (LogClust != null) LogClust[start + c] = (ushort)(total + clust[c]);
                    }
                    total += cGlyphs;
                }
            }
            finally
            {
                Win32.ScriptFreeCache(ref cache);
            }
            nGlyphs = total;
            return total;
        }

        #endregion

        #region resources

        /// <summary>The binary ICC profile from the hex text of GetColorProfile.</summary>
        private byte[] GetColorProfileBin()
        {
            string hex = GetColorProfile();
            MemoryStream ms = new MemoryStream();
            // Anything that is not part of a pair of hex digits is skipped, so "0A 1b" gives the
            // bytes 0x0A and 0x1B. A trailing odd digit is dropped.
            for (int i = 0; i + 1 < hex.Length; )
            {
                if (Uri.IsHexDigit(hex[i]) && Uri.IsHexDigit(hex[i + 1]))
                {
                    ms.WriteByte(Convert.ToByte(hex.Substring(i, 2), 16));
                    i += 2;
                }
                else i++;
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Writes the tiling pattern of a hatch brush (its stream, or hatch lines drawn in its
        /// colour) and returns the object number.
        /// </summary>
        private int WritePatternObject(int idx)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            PdfConverter.ClsPatObject pat = PatObject[idx];
            // A pattern without a positive size uses an 8 by 8 cell.
            float w = pat.width > 0 ? pat.width : 8, h = pat.height > 0 ? pat.height : 8;

            // ResourceLen is reset and StreamType is set to 2 first. The text written next is what
            // ResourceLen and pResource then hold for the stream body, so this order must come
            // before any pattern text.
            pPdf.StreamType = 2;
            pPdf.ResourceLen = 0;
            pPdf.indents = 0;
            // A stored pattern stream is used as it is. Otherwise hatch lines are drawn in the
            // brush colour, 0.5 wide, across the cell.
            if (pat.pStream != null && pat.len > 0)
                WritePdfText(pPdf, new string(pat.pStream, 0, pat.len), true);
            else
            {
                string W = FloatToStr(w), H = FloatToStr(h);
                WriteColor(pat.color, true);
                WritePdfText(pPdf, "0.5 w ", false);
                int s = pat.HatchStyle;
                // Horizontal and vertical hatches run through the middle of the cell. Cross styles
                // draw both lines.
                if (s == HS_HORIZONTAL || s == HS_CROSS) WritePdfText(pPdf, string.Format("0 {0} m {1} {0} l S ", FloatToStr(h / 2), W), false);
                if (s == HS_VERTICAL || s == HS_CROSS) WritePdfText(pPdf, string.Format("{0} 0 m {0} {1} l S ", FloatToStr(w / 2), H), false);
                // Diagonals run corner to corner, so they join up with the next cell when the
                // pattern tiles.
                if (s == HS_FDIAGONAL || s == HS_DIAGCROSS) WritePdfText(pPdf, string.Format("0 {0} m {1} 0 l S ", H, W), false);
                if (s == HS_BDIAGONAL || s == HS_DIAGCROSS) WritePdfText(pPdf, string.Format("0 0 m {0} {1} l S ", W, H), false);
                FlushPdfLine(pPdf);
            }
            // StreamType is set back to 0 so the object dictionary below goes to the normal
            // output.
            pPdf.StreamType = 0;

            // This is a coloured tiling pattern with constant spacing. The cell is repeated every
            // w by h units, matching its BBox.
            int obj = BeginPdfObject();
            WritePdfText(pPdf, string.Format("<</Type/Pattern/PatternType 1/PaintType 1/TilingType 1/BBox [0 0 {0} {1}]/XStep {0}/YStep {1}",
                FloatToStr(w), FloatToStr(h)), false);
            // Length is given by AesLen, which the encryption below must match so the declared
            // length equals the bytes written.
            WritePdfText(pPdf, string.Format("/Resources <<>>/Length {0}>>", Encoder.AesLen(pPdf.ResourceLen)), true);
            WritePdfTextCrLf(pPdf, "stream", true);
            if (encrypt && pPdf.ResourceLen > 0)
            {
                // AES output adds a 16-byte IV and up to 16 bytes of padding, so the buffer first
                // grows by 32 bytes plus one.
                if (UseAes)
                    pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);
                // The key comes from this object's number with generation 0.
                Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, obj, 0);
            }
            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();
            return obj;
        }

        #endregion
    }
}
