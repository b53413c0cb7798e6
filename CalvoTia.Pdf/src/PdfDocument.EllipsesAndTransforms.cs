/*
 * Translates GDI-style drawing records, read from native memory or passed as values, into PDF
 * content-stream operators that WritePdfText sends to the output. Methods that take an IntPtr
 * unmarshal a record and then either update shared state or call a drawing routine; that state is
 * the brush handle table, CurBrushIdx and the clip rectangle, and DoFillRgn later looks brushes up
 * in that table. The ellipse and arc routines build operator text in a string. GetAngle,
 * GetAngleQuad and GetAltAngle turn points into angles, and ArcToBezier and DrawEllipseQuad append
 * Bezier pieces, with the first piece setting the current point. The transform routines keep CurXm
 * as the last matrix written so it can be undone with its inverse, and they write nothing while a
 * path is open. Every y coordinate is negated on output.
 */
namespace CalvoTia.Pdf
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;

    public partial class PdfDocument : DrawingOperations
    {
        /// <summary>
        /// Approximates one elliptical arc from ang1 to ang2 (degrees, counterclockwise with y up)
        /// by a single cubic Bezier and appends its operators to str. The ellipse has half-axes
        /// HalfW and HalfH around (CtrX, CtrY) in y-down coordinates. Always returns true.
        /// </summary>
        internal bool ArcToBezier(double ang1, double ang2,
                                  double HalfW, double HalfH,
                                  int CtrX, int CtrY,
                                  ref string str, bool IsPie, bool IsArcTo)
        {
            double  Len, t1, t2;
            int     len;
            // Polar angles become parametric angles so the endpoints land on the rays at ang1 and
            // ang2 even when HalfW differs from HalfH.
            double  AltAng1 = GetAltAngle(ang1, HalfW, HalfH);

            t1          = AltAng1 * PI / 180.0;
            double AltAng2 = GetAltAngle(ang2, HalfW, HalfH);

            t2          = AltAng2 * PI / 180.0;
            OP_POINT P1;

            // Endpoints are computed relative to the center with y pointing up, and are truncated
            // to whole units.
            P1.x = (int)(HalfW * System.Math.Cos(t1));

            P1.y = (int)(HalfH * System.Math.Sin(t1));

            OP_POINT P2;

            P2.x = (int)(HalfW * System.Math.Cos(t2));

            P2.y = (int)(HalfH * System.Math.Sin(t2));

            // Control-arm factor for a cubic Bezier matching a parametric span d = t2 - t1:
            // sin(d)·(sqrt(4 + 3·tan²(d/2)) − 1)/3. For a quarter circle this is (sqrt(7) − 1)/3 ≈
            // 0.5486. With HalfW = HalfH = 100, ang1 = 0 and ang2 = 90, this gives P1 (100,0), P1a
            // (100,54), P2a (54,100) and P2 (0,100).
            Len = System.Math.Sin(t2 - t1) *
                                                 (System.Math.Sqrt(4.0 +
                                                        3.0 * System.Math.Tan((t2 - t1) / 2.0) *
                                                        System.Math.Tan((t2 - t1) / 2.0)) - 1.0) /
                 3.0;
            OP_POINT P1a;

            // Control points step along the ellipse tangent (−HalfW·sin t, HalfH·cos t): forward
            // from P1 and backward from P2.
            P1a.x = (int)(P1.x + Len * (-HalfW * System.Math.Sin(t1)));

            P1a.y = (int)(P1.y + Len * (HalfH * System.Math.Cos(t1)));
            OP_POINT P2a;

            P2a.x = (int)(P2.x - Len * (-HalfW * System.Math.Sin(t2)));
            P2a.y = (int)(P2.y - Len * (HalfH * System.Math.Cos(t2)));

            // Shifts to the center and flips y to downward device coordinates; with CtrX = CtrY =
            // 200 the quarter-circle example gives P1 (300,200) and P2 (200,100).
            P1.x = P1.x + CtrX;
            P1.y = CtrY - P1.y;
            P2.x = P2.x + CtrX;
            P2.y = CtrY - P2.y;
            P1a.x = P1a.x + CtrX;
            P1a.y = CtrY - P1a.y;
            P2a.x = P2a.x + CtrX;
            P2a.y = CtrY - P2a.y;

            len = str.Length;
            
            // An empty str means this is the first piece of the figure, so a current point must be
            // set; otherwise the curve continues from the end of the previous piece.
            if (len == 0)
            {
                // A pie draws a straight line from the current point to the arc start instead of
                // moving there.
                if (IsPie)
                    str = str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ",
                        P1.x, -P1.y, 
                        P1a.x, -P1a.y,
                        P2a.x, -P2a.y,
                        P2.x, -P2.y);
                else if (IsArcTo)
                {
                    // Outside an open path, an arc-to first moves to the stored MoveToX/MoveToY,
                    // then draws a line to the arc start.
                    if (!WritingPath)
                    {                        
                        str = str + string.Format("{0} {1} m ", MoveToX, - MoveToY);
                        len = str.Length;
                    }
                    str = str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ",
                        P1.x, -P1.y,                        
                        P1a.x, -P1a.y,
                        P2a.x, -P2a.y,
                        P2.x, -P2.y);              
                }
                else
                    str = str + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ",
                        P1.x, -P1.y, 
                        P1a.x, -P1a.y,
                        P2a.x, -P2a.y,
                        P2.x, -P2.y);
            }
            else
                str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                        P1a.x, -P1a.y,
                        P2a.x, -P2a.y,
                        P2.x, -P2.y);
            // Arc-to leaves the stored position at the arc end, in y-down form, for the next
            // arc-to.
            if (IsArcTo)
            {
                MoveToX = P2.x;
                MoveToY = P2.y;
            }
            return (true);
        }

        /// <summary>
        /// Maps an angle in degrees to its quarter: 0 for [0,90), 1 for [90,180), 2 for [180,270),
        /// 3 for [270,360). These codes match DrawEllipseQuad's quadrants: 0 top-right, 1 top-left,
        /// 2 bottom-left, 3 bottom-right on screen.
        /// </summary>
        internal int GetAngleQuad(double ang)
        {
            // Whole turns are removed first, so 450 becomes 90 and yields 1. Negative angles are
            // not normalised and fall into 0.
            if (ang >= 360)
            {
                int i = (int)(ang / 360.0);

                ang = ang - i * 360;

            }
            if (ang >= 270) return(3);

            else if (ang >= 180) return(2);

            else if (ang >= 90) return (1);

            else return (0);
        }

        /// <summary>
        /// Returns the counterclockwise angle from (CtrX, CtrY) to (x, y) in whole degrees within
        /// [0,360), with screen y flipped to point up. Dy holds the horizontal offset and Dx the
        /// vertical one, and Atan2 takes them as (vertical, horizontal). Example: center (0,0) and
        /// point (0,−10) give 90; point (−10,0) gives 180.
        /// </summary>
        internal int GetAngle(int CtrX, int CtrY, int x, int y)
        {
            int o;
            int Dy = x - CtrX;

            int Dx = CtrY - y;



            // A zero horizontal offset is handled explicitly, so a point equal to the center
            // yields 90 rather than the 0 that Atan2 would give.
            if (Dy == 0)
            {
                if (Dx >= 0) o = 90;

                else o = -90;
            }
            else o = (int)(System.Math.Atan2(Dx, Dy) * 180.0 / PI + 0.5);
            // Adding 0.5 before truncation rounds positive angles to the nearest degree. This wrap
            // then moves negative results, such as −90 for a point straight below, to 270.
            if (o < 0) o = o + 360;
            return (o);
        }
        /// <summary>
        /// Same as GetAngle without rounding, giving a fractional angle in [0,360).
        /// </summary>
        internal double GetAngleD(int CtrX, int CtrY, int x, int y)
        {
            double o;
            int Dy = x - CtrX;
            int Dx = CtrY - y;

            if (Dy == 0)
            {
                if (Dx >= 0) o = 90.0;

                else o = -90.0;
            }
            else o = System.Math.Atan2(Dx, Dy) * 180.0 / PI;
            if (o < 0.0) o = o + 360.0;
            return (o);
        }

        /// <summary>
        /// Turns a polar angle on an ellipse into the parametric angle t for which (HalfW·cos t,
        /// HalfH·sin t) lies on the ray at that angle. It does this by solving tan t =
        /// (HalfW/HalfH)·tan ang through Atan2. Example: HalfW 200, HalfH 100 and ang 45 give about
        /// 63.43; for a circle the angle is unchanged. The result is in [0,360).
        /// </summary>
        internal double GetAltAngle(double ang, double HalfW, double HalfH)
        {
            double AltAng;

            double X = System.Math.Cos(ang * PI / 180.0) / HalfW;
            double Y = System.Math.Sin(ang * PI / 180.0) / HalfH;

            if (X == 0)
            {
                if (Y >= 0) AltAng = 90.0;

                else AltAng = -90.0;
            }
            else AltAng = System.Math.Atan2(Y, X) * 180.0 / PI;
            if (AltAng < 0) AltAng = AltAng + 360.0;
            return (AltAng);
        }

        /// <summary>
        /// Appends one quarter of the ellipse bounded by (x, y, width, height), in y-down
        /// coordinates, as a cubic Bezier. CenterDistX and CenterDistY are the control-arm lengths
        /// measured from the axis midpoints. An unknown quad returns false and leaves str
        /// unchanged.
        /// </summary>
        internal bool DrawEllipseQuad(int quad, ref string str,
                                        int x, int y, int width, int height,
                                        int CenterDistX, int CenterDistY, bool ClockWise, bool IsPie)
        {
            int h, i, j, k, l, m, n, o, len;
            int p = width / 2;
            int q = height / 2;

            // For each quad, (h,i) is the start, (j,k) and (l,m) the controls, and (n,o) the end.
            // Walking quads 1, 0, 3, 2 runs from left middle to top, right, bottom and back,
            // clockwise on screen. Example: quad 0 with x 0, y 0, width 200, height 100 and arms
            // 57/28 gives start (100,0), controls (157,0) and (200,22), and end (200,50).
            if (quad == 1)
            {
                h = x;
                i = y + q;
                j = x;
                k = y + q - CenterDistY;
                l = x + p - CenterDistX;
                m = y;
                n = x + p;
                o = y;
            }
            else if (quad == 0)
            {
                h = x + p;
                i = y;
                j = x + p + CenterDistX;
                k = y;
                l = x + width;
                m = y + q - CenterDistY;
                n = x + width;
                o = y + q;
            }
            else if (quad == 3)
            {
                h = x + width;
                i = y + q;
                j = x + width;
                k = y + q + CenterDistY;
                l = x + p + CenterDistX;
                m = y + height;
                n = x + p;
                o = y + height;
            }
            else if (quad == 2)
            {
                h = x + p;
                i = y + height;
                j = x + p - CenterDistX;
                k = y + height;
                l = x;
                m = y + q + CenterDistY;
                n = x;
                o = y + q;
            }

            else return (false);

            len = str.Length;

            // Counterclockwise output reverses the point order, so the piece runs from (n,o) to
            // (h,i). Since only the first piece sets the current point, each later quad must start
            // where the previous one ended.
            if (ClockWise)
            {
                // A pie's first piece draws a line to its start, and any other first piece moves
                // there; later pieces emit only their controls and end.
                if (len == 0)
                {
                    if (IsPie)
                        str = str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ",
                            h, -i, j, -k, l, -m, n, -o);
                    else
                        str = str + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ",
                            h, -i, j, -k, l, -m, n, -o);
                }
                else
                    str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                        j, -k, l, -m, n, -o);
            }
            else
            {
                if (len == 0)
                {
                    if (IsPie)
                        str = str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ",
                        n, -o, l, -m, j, -k, h, -i);
                    else
                        str = str + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ",
                        n, -o, l, -m, j, -k, h, -i);
                }
                else
                    str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                        l, -m, j, -k, h, -i);
            }
            return (true);
        }

        /// <summary>
        /// Reads a bounding rectangle from pData and draws the ellipse it encloses; width is right
        /// minus left and height is bottom minus top.
        /// </summary>
        internal bool DoEllipse(int DataSize, IntPtr pData)
        {
            PdfConverter.StrRectangle Rec;

            Rec = new PdfConverter.StrRectangle();

            Rec = (PdfConverter.StrRectangle)System.Runtime.InteropServices.Marshal.PtrToStructure(pData, typeof(PdfConverter.StrRectangle));

            int x = Rec.BoundsLeft;

            int y = Rec.BoundsTop;

            int width = Rec.BoundsRight - Rec.BoundsLeft;

            int height = Rec.BoundsBottom - Rec.BoundsTop;
            return (DrawEllipse(x, y, width, height));
        }
        /// <summary>
        /// Draws a full ellipse in the box (x, y, width, height) as four Bezier quarters and paints
        /// it according to which of pen and brush are present. When neither is present, nothing is
        /// written.
        /// </summary>
        internal bool DrawEllipse(int x, int y,
                                        int width, int height)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;

            int h, i, j, k, l, m, n, o;
            PdfConverter.LOGPEN lgPen;

            PdfConverter.LOGBRUSH lgBrush;

            string str = "";
            bool pen_is_null;

            lgPen = GetLogPen(out pen_is_null);

            bool brush_is_null;

            lgBrush = GetLogBrush(out brush_is_null);

            if (pen_is_null && brush_is_null)
                return true;

            // The brush color is written with false and the pen color with true. The width and cap
            // text below is written even when only a brush is present.
            if (!brush_is_null)
                WriteColor(lgBrush.lbColor, false);
            if (!pen_is_null)
                WriteColor(lgPen.lopnColor, true);
            // "w" sets the line width from the pen's horizontal width, and "1 J" selects round
            // line caps.
            str = string.Format("{0} w 1 J ", lgPen.lopnWidthX);
            WritePdfText(pPdfOut, str, false);

            int HalfW = width / 2;
            int HalfH = height / 2;
            // Control arms are 0.57 of each half-axis; for example, HalfW 100 gives Dx 57.
            float Factor = 0.57F;

            int Dx = (int)(HalfW * Factor);

            int Dy = (int)(HalfH * Factor);

            // The path starts at the left middle with a move and runs through top, right and
            // bottom back to the left. Each later segment emits only its controls and end because
            // it begins where the previous one stopped, so h and i there only name that start.
            h = x;
            i = y + HalfH;
            j = x;
            k = y + HalfH - Dy;
            l = x + HalfW - Dx;
            m = y;
            n = x + HalfW;
            o = y;
            str = str + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ",
                h, -i,
                j, -k,
                l, -m,
                n, -o);

            h = x + HalfW;
            i = y;
            j = x + HalfW + Dx;
            k = y;
            l = x + width;
            m = y + HalfH - Dy;
            n = x + width;
            o = y + HalfH;

            str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                j, -k,
                l, -m,
                n, -o);

            h = x + width;
            i = y + HalfH;
            j = x + width;
            k = y + HalfH + Dy;
            l = x + HalfW + Dx;
            m = y + height;
            n = x + HalfW;
            o = y + height;
            str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                j, -k,
                l, -m,
                n, -o);

            h = x + HalfW;
            i = y + height;
            j = x + HalfW - Dx;
            k = y + height;
            l = x;
            m = y + HalfH + Dy;
            n = x;
            o = y + HalfH;
            str = str + string.Format("{0} {1} {2} {3} {4} {5} c ",
                j, -k,
                l, -m,
                n, -o);
            WritePdfText(pPdfOut, str, false);
            // Inside an open path, painting is left to the path's end. Otherwise a brush alone
            // fills (f), a pen alone closes and strokes (h S), and both together fill and stroke
            // with B.
            if (!WritingPath)
            {
                if (pen_is_null && !brush_is_null)
                    WritePdfText(pPdfOut, "f ", false);
                else if (!pen_is_null && brush_is_null)
                    WritePdfText(pPdfOut, "h S ", false);
                else WritePdfText(pPdfOut, "B ", false);
            }
            return (true);
        }

        /// <summary>
        /// Emits a cm operator that applies the world transform from GetWorldTransform and records
        /// it in CurXm. Always returns true.
        /// </summary>
        internal bool WriteWorldTransform()
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            // Nothing is written between path construction and painting, since PDF does not allow
            // cm inside a path object.
            if (WritingPath && !PathEndWritten) return (true);

            string str;

            XFORM World;

            World = new XFORM();

            World.eM11 = World.eM22 = 1.0F;

            World = GetWorldTransform();
            // When PathFlag is set, the matrix applied last (CurXm) is undone first by
            // concatenating its inverse, because cm multiplies onto the current matrix rather than
            // replacing it. An identity or non-invertible CurXm is left alone. Without PathFlag,
            // an identity world transform returns early, writing nothing and leaving CurXm as it
            // is.
            if (PathFlag != 0)
            {
                if (CurXm.eM11 != 1.0F || CurXm.eM22 != 1.0F ||
                    CurXm.eM12 != 0.0F || CurXm.eM21 != 0.0F ||
                    CurXm.eDx != 0.0F || CurXm.eDy != 0.0F)
                {
                    Matrix ComplementMatrix = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21,
                        CurXm.eM22, CurXm.eDx, CurXm.eDy);


                    if (ComplementMatrix.IsInvertible)
                    {
                        ComplementMatrix.Invert();
                        // Matrix.Elements lists m11, m12, m21, m22, dx, dy, the same order cm
                        // takes; dy is negated to match the negated y coordinates.
                        float[] MatrixArray = ComplementMatrix.Elements;
                        str = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                            FloatToStr(MatrixArray[0]),
                            FloatToStr(MatrixArray[1]),
                            FloatToStr(MatrixArray[2]),
                            FloatToStr(MatrixArray[3]),
                            FloatToStr(MatrixArray[4]),
                            FloatToStr(-MatrixArray[5]));
                        WritePdfText(pPdfOut, str, true);
                    }
                }
            }
            else if (World.eM11 == 1.0F &&
                World.eM12 == 0.0F &&
                World.eM21 == 0.0F &&
                World.eM22 == 1.0F &&
                World.eDx == 0.0F &&
                World.eDy == 0.0F) return (true);
            // world matrix's eM12 and eM21 numbers must be negated
            World.eM12 = -World.eM12;

            // With y negated, a matrix M is written as F·M·F with F = diag(1,−1), which changes
            // the sign of eM12, eM21 and eDy. For example, (1, 0.5, 0.25, 1, 10, 20) is written as
            // 1 −0.5 −0.25 1 10 −20.
            World.eM21 = -World.eM21;
            str = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                    FloatToStr(World.eM11),
                    FloatToStr(World.eM12),
                    FloatToStr(World.eM21),
                    FloatToStr(World.eM22),
                    FloatToStr(World.eDx),
                    FloatToStr(-World.eDy));
            WritePdfText(pPdfOut, str, true);

            // CurXm keeps the negated eM12 and eM21 but the unnegated eDy; the inverse written on
            // a later call is built from these values.
            CurXm = World;
            return (true);
        }

        /// <summary>
        /// Undoes the matrix recorded in CurXm by concatenating its inverse, then applies xm and
        /// records it as CurXm. The same open-path guard as in WriteWorldTransform applies, and a
        /// non-invertible CurXm is not undone.
        /// </summary>
        internal bool ResetWorldTransform(XFORM xm)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            if (WritingPath && !PathEndWritten) return (true);

            string str;

            Matrix BackMatrix = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21,
                    CurXm.eM22, CurXm.eDx, CurXm.eDy);

            float[] BackMatrixArray;

            if (BackMatrix.IsInvertible)
            {
                BackMatrix.Invert();
                BackMatrixArray = BackMatrix.Elements;
                str = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                        FloatToStr(BackMatrixArray[0]),
                        FloatToStr(BackMatrixArray[1]),
                        FloatToStr(BackMatrixArray[2]),
                        FloatToStr(BackMatrixArray[3]),
                        FloatToStr(BackMatrixArray[4]),
                        FloatToStr(-BackMatrixArray[5]));
                WritePdfText(pPdfOut, str, true);
            }
            // xm is written with only its y offset negated; its off-diagonal terms are used as
            // given.
            str = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                    FloatToStr(xm.eM11),
                    FloatToStr(xm.eM12),
                    FloatToStr(xm.eM21),
                    FloatToStr(xm.eM22),
                    FloatToStr(xm.eDx),
                    FloatToStr(-xm.eDy));
            WritePdfText(pPdfOut, str, true);
            CurXm = xm;
            return (true);
        }

        /// <summary>
        /// Sets the clip rectangle from device coordinates: both corners are converted with
        /// DeviceToLogical before being stored, and picture cropping is turned off.
        /// </summary>
        internal bool DoExtSelectClipRgn(PdfConverter.StrRectangle rect)
        {
            OP_POINT[] Point = new OP_POINT[2];
            Point[0].x = rect.BoundsLeft;
            Point[0].y = rect.BoundsTop;
            Point[1].x = rect.BoundsRight;
            Point[1].y = rect.BoundsBottom;
            DeviceToLogical(Point, 2);
            ClipRect.left = Point[0].x;
            ClipRect.top = Point[0].y;
            ClipRect.right = Point[1].x;
            ClipRect.bottom = Point[1].y;
            IntersectClipRect = true;
            CropPict = false;
            return (true);
        }

        /// <summary>
        /// Sets the clip rectangle from the given values without conversion; unlike
        /// DoExtSelectClipRgn, it leaves CropPict unchanged.
        /// </summary>
        internal bool DoIntersectClipRect(PdfConverter.StrRectangle rect)
        {
            ClipRect.left = rect.BoundsLeft;
            ClipRect.right = rect.BoundsRight;
            ClipRect.top = rect.BoundsTop;
            ClipRect.bottom = rect.BoundsBottom;
            IntersectClipRect = true;
            return (true);
        }

        /// <summary>
        /// Reads a 32-bit object index. Only brush indices change state, becoming the current
        /// brush; the DC brush index and all other objects are ignored.
        /// </summary>
        internal bool DoSelectObject(int DataSize, IntPtr pData)
        {
            uint ihObject = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(pData);

            if (ihObject == IDX_DC_BRUSH) return (true);
            if (IsBrushHandleIdx(ihObject))
                CurBrushIdx = ihObject;
            return (true);
        }

        /// <summary>
        /// Frees the handle-table slot of a deleted object. The DC brush index stands for the
        /// current brush, and deleting the current brush falls back to the null brush index so
        /// later lookups do not use the freed slot.
        /// </summary>
        internal bool DoDeleteObject(int DataSize, IntPtr pData)
        {
            uint ihObject = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(pData);
            if (ihObject == IDX_DC_BRUSH)
                ihObject = CurBrushIdx;
            if (ihObject == CurBrushIdx)
                CurBrushIdx = IDX_NULL_BRUSH;
            // Indices with the high bit set name stock objects, which have no table slot. Indices
            // past the table end are ignored.
            if ((ihObject & 0x80000000) != 0) return (true);
            if (ihObject < HandleTableSize)
                if (HandleTable[ihObject].InUse)
                    HandleTable[ihObject].InUse = false;
            return (true);
        }

        /// <summary>
        /// Indices from 0x80000000 up to IDX_NULL_BRUSH count as stock brushes, and other high-bit
        /// indices are not brushes. A table index must be in range, in use and marked as a brush.
        /// </summary>
        internal bool IsBrushHandleIdx(uint idx)
        {
            if (idx >= 0x80000000 && idx <= IDX_NULL_BRUSH) return (true);
            if ((idx & 0x80000000) != 0) return (false);
            return ((idx < HandleTableSize) && HandleTable[idx].InUse && HandleTable[idx].IsBrush);
        }

        /// <summary>
        /// Stores a brush record in the handle table at the index it names, overwriting any earlier
        /// entry there. Stock indices with the high bit set are skipped.
        /// </summary>
        internal bool DoCreateBrushIndirect(int DataSize, IntPtr pData)
        {
            int i;

            uint ihObject = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(pData);

            // The LOGBRUSH follows the 4-byte index directly.
            pData = IntPtrOffset(pData, System.Runtime.InteropServices.Marshal.SizeOf(ihObject));
            if ((ihObject & 0x80000000) != 0) return (true);
            // The table grows to exactly ihObject + 1 entries and the new slots are initialised.
            // For example, size 4 and index 9 grow it to 10 entries and fill slots 4 to 9.
            if (ihObject >= HandleTableSize)
            {
                i = HandleTableSize;
                HandleTable = ReAlloc(HandleTable, (int)ihObject + 1);
                HandleTableSize = HandleTable.Length;
                for (; i < HandleTableSize; i++) HandleTable[i] = new PdfConverter.StrHandleTable();
            }
            HandleTable[ihObject].InUse = true;
            HandleTable[ihObject].IsBrush = true;
            PdfConverter.LOGBRUSH LogBrush = new PdfConverter.LOGBRUSH();
            LogBrush = (PdfConverter.LOGBRUSH)System.Runtime.InteropServices.Marshal.PtrToStructure(pData, typeof(PdfConverter.LOGBRUSH));

            HandleTable[ihObject].style = LogBrush.lbStyle;
            HandleTable[ihObject].color = LogBrush.lbColor;
            HandleTable[ihObject].HatchStyle = (uint)LogBrush.lbHatch;
            return (true);
        }

        /// <summary>
        /// Fills each rectangle of a region with the color of the brush it names. The region data
        /// header follows the fill record, and the rectangles follow the header.
        /// </summary>
        internal bool DoFillRgn(int DataSize, IntPtr pData)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            int i, j, k, l;
            RECT rect = new RECT();
            string str;
            long p;
            uint Color = 0x00FFFFFF;
            PdfConverter.StrFillRgn pStrFillRgn = new PdfConverter.StrFillRgn();
            pStrFillRgn = (PdfConverter.StrFillRgn)System.Runtime.InteropServices.Marshal.PtrToStructure(pData, typeof(PdfConverter.StrFillRgn));
            IntPtr pData2 = IntPtrOffset(pData, System.Runtime.InteropServices.Marshal.SizeOf(pStrFillRgn));
            PdfConverter.StrRgnDataHeader pStrRgnDataHeader = new PdfConverter.StrRgnDataHeader();
            pStrRgnDataHeader = (PdfConverter.StrRgnDataHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(pData2, typeof(PdfConverter.StrRgnDataHeader));
            i = pStrRgnDataHeader.nCount;
            // An empty region, or one whose size field does not equal nCount rectangles, draws
            // nothing and still returns true. An unknown or free brush slot returns false.
            if (i == 0) return (true);
            if (i * System.Runtime.InteropServices.Marshal.SizeOf(pStrRgnDataHeader.rcBound) != pStrRgnDataHeader.nRgnSize)
                return (true);
            if (pStrFillRgn.ihBrush < 0 || pStrFillRgn.ihBrush >= HandleTableSize ||
                !HandleTable[pStrFillRgn.ihBrush].InUse) return (false);
            Color = HandleTable[pStrFillRgn.ihBrush].color;

            // p walks the rectangle array as a 64-bit address; in 32-bit processes it is narrowed
            // to int before use.
            p = (long)pData2 + System.Runtime.InteropServices.Marshal.SizeOf(pStrRgnDataHeader);
            for (j = 0; j < i; j++)
            {

                if (System.IntPtr.Size == 8)
                    rect = (RECT)System.Runtime.InteropServices.Marshal.PtrToStructure((IntPtr)(p), typeof(RECT));
                else
                    rect = (RECT)System.Runtime.InteropServices.Marshal.PtrToStructure((IntPtr)((int)p), typeof(RECT));
                p = p + System.Runtime.InteropServices.Marshal.SizeOf(rect);
                WriteColor(Color, false);
                WriteColor(Color, true);
                // Width and height include both edges, so left 10 and right 19 give 10. The
                // rectangle is written at (left, −top) with a negative height, so it reaches
                // −(bottom+1) in the negated y used throughout.
                k = rect.right - rect.left + 1;
                l = rect.bottom - rect.top + 1;
                str = string.Format("{0} {1} {2} {3} re f ",
                    rect.left, -rect.top,
                    k, -l);
                WritePdfText(pPdfOut, str, false);
            }
            return (true);
        }

        /// <summary>
        /// Emits a move to (x, −y). MoveToX and MoveToY, which ArcToBezier reads, are not changed
        /// here.
        /// </summary>
        internal bool DoMoveTo(int x, int y)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;

            string str = string.Format("{0} {1} m ", x, -y);
            WritePdfText(pPdfOut, str, false);
            return (true);
        }

        /// <summary>
        /// Writes a simple shape: color and line state, optional transparency, then a rectangle or
        /// a horizontal line. Other ShapeType values set only color and state. Always returns true.
        /// </summary>
        internal bool WriteShape(PdfConverter.StrPdfShape shape)
        {
            PdfConverter.ClsPdfOut pPdfOut = pPdf;
            string str;
            int PenWidth;
            // A filled shape sets only the fill color. An outline sets the stroke color, a line
            // width clamped at 0, and round caps.
            if (shape.fill)
                WriteColor((uint)shape.color, false);
            else
            {
                PenWidth = shape.PenWidth;
                WriteColor((uint)shape.color, true);
                if (PenWidth <= 0) PenWidth = 0;
                str = string.Format("{0} w 1 J ", PenWidth);
                WritePdfText(pPdfOut, str, false);
            }
            // Alpha values 0 to 255 select the extended graphics state named /ALPHA plus the value
            // and mark that value in AlphaUsed. With PdfA1b set this is skipped, as PDF/A-1
            // forbids transparency; values outside the range leave alpha unchanged.
            if (shape.alpha >= 0 && shape.alpha <= 255 && !PdfA1b)
            {
                str = string.Format("/ALPHA{0} gs ", shape.alpha);
                WritePdfText(pPdfOut, str, false);
                AlphaUsed[shape.alpha] = true;
            }
            if (shape.ShapeType == 1)
            {
                // PS_RECTANGLE
                str = string.Format("{0} {1} {2} {3} re ",
                    shape.x, -shape.y,
                    shape.width, -shape.height);
                WritePdfText(pPdfOut, str, false);
                WritePdfText(pPdfOut, (shape.fill) ? "f " : "S ", false);
            }
            else if (shape.ShapeType == 20)
            {               // PS_HLINE
                // The line is always stroked, whatever shape.fill says.
                str = string.Format("{0} {1} m {2} {3} l S ",
                    shape.x, -shape.y,
                    shape.x2, -shape.y2);
                WritePdfText(pPdfOut, str, false);
            }
            return (true);
        }
    }
}
