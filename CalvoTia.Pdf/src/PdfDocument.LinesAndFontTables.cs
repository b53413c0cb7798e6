/*
 * Turns recorded drawing calls into PDF content-stream operators and picks or embeds font data for
 * runs of text. DoRectangle handles plain, hatched and rounded rectangles. DoLineTo and DoLineTo2
 * handle lines. Both first check the shared PdfRadio regions, so a shape drawn over a radio button
 * is snapped or redrawn as an ellipse. When PDF/A or tagged output is on, drawing is wrapped in
 * BeginNonStruct/EndNonStruct marked-content pairs, which also fill the mcid and Elements tables.
 * GetUnicodeFontFile searches the shared FontFile table, and falls back to installed fonts, for
 * data that can render a string; AddToFontFileTable, AddToCharTable and AddExtFontId keep that
 * table.
 */
using System;
using System.Windows.Forms;

namespace CalvoTia.Pdf {
	//
	// Enhanced Metafile functions
	//
	public partial class PdfDocument : DrawingOperations {

		/// <summary>
		/// Handles the EmfRectangle record type and draws every other type as a rounded rectangle;
		/// it always returns true. Y values are negated on output so that the device's downward y
		/// becomes PDF's upward y.
		/// </summary>
		internal bool DoRectangle(
			System.Drawing.Imaging.EmfPlusRecordType type,
			PdfConverter.StrRectangle rect,
			int CornerWidth, int CornerHeight)
		{
			PdfConverter.ClsPdfOut pPdf = this.pPdf;
			int width, height, k;
			PdfConverter.LOGPEN pen;
			PdfConverter.LOGBRUSH B;
			string str;
			bool IsPenNull, IsBrushNull;
			bool IsBrushTrans = false;

			// A rectangle whose four edges each lie within 5 units of a radio region snaps that
			// region to its exact bounds, and drawing still goes on. For a region spanning left
			// 100 to right 120, a left edge of 97 passes because 97 >= 95.
			if (TotalPdfRadios > 0) {
				//Detect rectangle that is a surrogate radio button
				for (int i = 0; i < TotalPdfRadios; i++) {
					int fuzz = 5;
					bool IsMatch = true;
					if (IsMatch && (rect.BoundsLeft  < PdfRadio[i].left  - fuzz || rect.BoundsLeft  > PdfRadio[i].right  + fuzz))  IsMatch = false;
					if (IsMatch && (rect.BoundsRight < PdfRadio[i].left  - fuzz || rect.BoundsRight > PdfRadio[i].right  + fuzz))  IsMatch = false;
					if (IsMatch && (rect.BoundsTop   < PdfRadio[i].top   - fuzz || rect.BoundsTop   > PdfRadio[i].bottom + fuzz))  IsMatch = false;
					if (IsMatch && (rect.BoundsBottom < PdfRadio[i].top  - fuzz || rect.BoundsBottom > PdfRadio[i].bottom + fuzz)) IsMatch = false;
					if (IsMatch) {
						PdfRadio[i].left   = rect.BoundsLeft;
						PdfRadio[i].right  = rect.BoundsRight;
						PdfRadio[i].top    = rect.BoundsTop;
						PdfRadio[i].bottom = rect.BoundsBottom;
                        break;
					}
				}
			}

			pen = GetLogPen(out IsPenNull);
			B = GetLogBrush(out IsBrushNull);
			// Style 2 is GDI's hatched-brush style, so instead of a solid fill such a brush gets
			// an optional background fill and the hatch lines below.
			if (B.lbStyle == 2) IsBrushTrans = true;
			// A colour with a nonzero high byte and white RGB counts as no brush, so no fill is
			// emitted.
			if ((B.lbColor & 0xFF000000) != 0 && (B.lbColor & 0x00FFFFFF) == 0x00FFFFFF) IsBrushNull = true;

			if (IsPenNull && IsBrushNull) return true;

			if (!IsBrushNull)	WriteColor(B.lbColor, false);
			if (!IsPenNull)		WriteColor(pen.lopnColor, true);

			// Sets the line width and round line caps ("1 J"), but only outside a path under
			// construction.
			str = string.Format("{0} w 1 J ", pen.lopnWidthX);
			if (!WritingPath) WritePdfText(pPdf, str, false);

			
			// Normalizes the rectangle so that top <= bottom and left <= right, which keeps width
			// and height non-negative for every formula below.
			if (rect.BoundsTop > rect.BoundsBottom) {
				k = rect.BoundsTop;
				rect.BoundsTop = rect.BoundsBottom;
				rect.BoundsBottom = k;
			}
			if (rect.BoundsLeft > rect.BoundsRight) {
				k = rect.BoundsLeft;
				rect.BoundsLeft = rect.BoundsRight;
				rect.BoundsRight = k;
			}

			width  = rect.BoundsRight  - rect.BoundsLeft;
			height = rect.BoundsBottom - rect.BoundsTop;

			// A false result means no marked content was opened, so EndNonStruct must be skipped
			// for this shape.
			bool IsNonStruct = BeginNonStruct();

			if (type == System.Drawing.Imaging.EmfPlusRecordType.EmfRectangle) {
				// While a path is being built, only the "re" subpath is appended and painting is
				// left to the path's end.
				if (WritingPath) {
					str = string.Format("{0} {1} {2} {3} re ",
					rect.BoundsLeft,
					-rect.BoundsTop,
					width,
					-height);
					WritePdfText(pPdf, str, false);
				} else {
					if (IsBrushTrans) {
						// In opaque background mode, a hatched rectangle is first filled with the
						// DC background colour so the hatch lines sit on top of it.
						if (DrawingOperations.Win32.GetBkMode(this.hMetaDC) == OPAQUE) {
							int width2, height2;
							uint lb;
							width2  = width;
							height2 = height;
							lb = DrawingOperations.Win32.GetBkColor(this.hMetaDC);
							WriteColor(lb, false);
							if (InWebHpn) {
								//Screen occasionally has odd white-line at right edge
								width2--;
							}
							height--;

							str = string.Format("{0} {1} {2} {3} re f ",
							rect.BoundsLeft,
							-rect.BoundsTop, 
							width2,
							-height2);
							WritePdfText(pPdf, str, false);
						}
					} else if (!IsBrushNull) {
						int width2 = width, height2 = height;
						if (InWebHpn) { width2--; } height--; 
						str = string.Format("{0} {1} {2} {3} re f ",
							rect.BoundsLeft,
							-rect.BoundsTop, 
							width2,
							-height2);
						WritePdfText(pPdf, str, false);
					}
					// The outline is stroked after the fill, with the full width and height, so
					// the border stays visible over the fill.
					if (!IsPenNull) {
						str = string.Format("{0} {1} {2} {3} re S ",
							rect.BoundsLeft,
							-rect.BoundsTop, 
							width,
							-height);
						WritePdfText(pPdf, str, false);
					}
					if (IsBrushTrans) {
						//
						// ::: HATCH BRUSH :::
						//
						int RectW, y, lx1, rx1, rx2;
						int SecBegS, SecBegT, SecEndS, SecEndT, RectR, RectB;
						int HatchLineFuzz;
						// The sweep runs y from top to top+width+height, so the diagonals cover
						// the whole rectangle. The step is (w+h)/100 when w+h >= 100 and 1
						// otherwise, and is then raised to at least 6; for 900+300 the step is 12.
						RectW = width + height;
						if (RectW >= 100) HatchLineFuzz = RectW/100; else HatchLineFuzz = 1;
						RectR = rect.BoundsLeft + width;
						RectB = rect.BoundsTop  + height;
						lx1 = rect.BoundsLeft;
						y   = rect.BoundsTop;
						rx1 = rect.BoundsLeft;
						rx2 = rect.BoundsTop;
						SecBegS = 0;
						SecBegT = 0;
						SecEndS = 0;
						SecEndT = 0;
						// Hatch lines are stroked in the brush colour with width 0, the thinnest
						// line PDF can draw.
						FlushPdfLine(this.pPdf);
						WriteColor(B.lbColor, true);
						str = string.Format("{0} w 1 J ", 0);
						if (!WritingPath) WritePdfText(pPdf, str, false);
						
						if (HatchLineFuzz < 6) HatchLineFuzz = 6;
						// Each step moves y down the left edge and rx1 along the top edge (rx2
						// stays at the top). Lines that pass the right or bottom edge are slid
						// back along that edge. With left 0, top 0, width 20, height 10 and step
						// 6, the third step gives y=18 > 10, so the start becomes (8,10) and the
						// line runs to (18,0).
						while (y <= (rect.BoundsTop + RectW)) {
							y   += HatchLineFuzz;
							rx1 += HatchLineFuzz;
							if (y > (rect.BoundsTop + RectW)) break;
							if (B.lbHatch == HS_DIAGCROSS || B.lbHatch == HS_FDIAGONAL || B.lbHatch == HS_BDIAGONAL) { 
								//Diagonal lines - Up
								SecBegS = lx1; SecBegT = y; SecEndS = rx1; SecEndT = rx2;
								if (SecEndS > RectR) { 
									SecEndT = rect.BoundsTop + (SecEndS - RectR);
									SecEndS = RectR;
								}
								if (SecBegT > RectB) { 
									SecBegS = rect.BoundsLeft + (SecBegT - RectB);
									SecBegT = RectB;
								}
								// Backward diagonals mirror x across the rectangle as left +
								// (right - x); with left 0 and right 20, x 6 becomes 14.
								if (B.lbHatch == HS_BDIAGONAL) {
									SecBegS = rect.BoundsLeft + (RectR - SecBegS);
									SecEndS = rect.BoundsLeft + (RectR - SecEndS);
								}
								str = string.Format("{0} {1} m {2} {3} l S ",
									SecBegS, -SecBegT,
									SecEndS, -SecEndT);
								WritePdfText(pPdf, str, false);
								// For a diagonal cross, the mirror of the line just drawn is
								// added.
								if (B.lbHatch == HS_DIAGCROSS) { 
									//Diagonal lines - Down
									SecBegS = rect.BoundsLeft + (RectR - SecBegS);
									SecEndS = rect.BoundsLeft + (RectR - SecEndS);
									str = string.Format("{0} {1} m {2} {3} l S ",
										SecBegS, -SecBegT,
										SecEndS, -SecEndT);
									WritePdfText(pPdf, str, false);
								}
							} else if (B.lbHatch == HS_VERTICAL || B.lbHatch == HS_HORIZONTAL || B.lbHatch == HS_CROSS) {
								// Horizontal and vertical lines sit half a step before the current
								// position. Because the loop runs to width+height, positions past
								// the bottom or right edge are skipped rather than drawn.
								if (B.lbHatch == HS_HORIZONTAL || B.lbHatch == HS_CROSS) {
									SecBegS = rect.BoundsLeft;
									SecEndS = rect.BoundsRight;
									SecBegT = y - HatchLineFuzz/2;
	    							SecEndT = y - HatchLineFuzz/2;
									if (SecBegT < RectB) {
										str = string.Format("{0} {1} m {2} {3} l S ",
											SecBegS, -SecBegT,
											SecEndS, -SecEndT);
										WritePdfText(pPdf, str, false);
									}
								}
								if (B.lbHatch == HS_VERTICAL || B.lbHatch == HS_CROSS) {
									SecBegS = rx1 - HatchLineFuzz/2;
	    							SecEndS = rx1 - HatchLineFuzz/2;
									SecBegT = rect.BoundsTop;
	    							SecEndT = rect.BoundsBottom;
									if (SecBegS < RectR) {
										str = string.Format("{0} {1} m {2} {3} l S ",
											SecBegS, -SecBegT, 
											SecEndS, -SecEndT);
										WritePdfText(pPdf, str, false);
									}
								}
							}
						}
					}
				}
			} else {
				// Corner sizes are clamped below half the side so the straight segments stay
				// positive; width 20 with corner 15 gives 9. Each corner is a cubic curve whose
				// two control points both sit on the sharp corner.
				int[] x = new int[4];
				int[] y = new int[4];
				if (CornerWidth >= width/2)  CornerWidth  = width/2 - 1;
				if (CornerHeight >= height/2) CornerHeight = height/2 - 1;
				x[0] = rect.BoundsLeft;
				x[1] = rect.BoundsLeft + CornerWidth;
				x[2] = rect.BoundsLeft + width - CornerWidth;
				x[3] = rect.BoundsLeft + width;
				y[0] = rect.BoundsTop;
				y[1] = rect.BoundsTop + CornerHeight;
				y[2] = rect.BoundsTop + height - CornerHeight;
				y[3] = rect.BoundsTop + height;
				str = string.Format("{0} {1} m ", x[0],-y[1]); 
				str += string.Format("{0} {1} {2} {3} {4} {5} c ", x[0],-y[0], x[0],-y[0], x[1],-y[0]); 
				str += string.Format("{0} {1} l ", x[2],-y[0]); 
				str += string.Format("{0} {1} {2} {3} {4} {5} c ", x[3],-y[0], x[3],-y[0], x[3],-y[1]); 
				str += string.Format("{0} {1} l ", x[3],-y[2]); 
				str += string.Format("{0} {1} {2} {3} {4} {5} c ", x[3],-y[3], x[3],-y[3], x[2],-y[3]); 
				str += string.Format("{0} {1} l ", x[1],-y[3]); 
				str += string.Format("{0} {1} {2} {3} {4} {5} c ", x[0],-y[3], x[0],-y[3], x[0],-y[2]); 
				str += string.Format("{0} {1} l ", x[0],-y[1]); 
				if (WritingPath) {
					WritePdfText(pPdf, str, false);
				} else {
					// Fill and stroke each write the full path again, because each painting
					// operator ends the current path.
					if (!IsBrushNull) {
						WritePdfText(pPdf, str, false);
						WritePdfText(pPdf, "f ", false);
					}
					if (!IsPenNull) {
						WritePdfText(pPdf, str, false);
						WritePdfText(pPdf, "S ", false);
					}
				}
			}
			if (IsNonStruct) EndNonStruct();

			return true;
		}

		/// <summary>
		/// Draws a line with the current pen. If both endpoints lie within 5 units of a radio
		/// region, an ellipse filling that region is drawn instead and the line is dropped.
		/// </summary>
		internal bool DoLineTo(int x1, int y1, int x2, int y2) {
			PdfConverter.ClsPdfOut pPdf = this.pPdf;
			PdfConverter.LOGPEN pen;
			bool IsTrans;
			int ExtraPenStyle = 0;
			int color = 0;

			if (this.TotalPdfRadios > 0) {
				//It's a circle drawn with lines. Convert to real circle
				for (int i = 0; i < this.TotalPdfRadios; i++) {
					int fuzz = 5;
					bool IsMatch = true;

					if (IsMatch && (x1 < PdfRadio[i].left - fuzz || x1 > PdfRadio[i].right + fuzz))  IsMatch = false;
					if (IsMatch && (x2 < PdfRadio[i].left - fuzz || x2 > PdfRadio[i].right + fuzz))  IsMatch = false;
					if (IsMatch && (y1 < PdfRadio[i].top  - fuzz || y1 > PdfRadio[i].bottom + fuzz)) IsMatch = false;
					if (IsMatch && (y2 < PdfRadio[i].top  - fuzz || y2 > PdfRadio[i].bottom + fuzz)) IsMatch = false;
					if (IsMatch) {
						bool IsNonStruct = BeginNonStruct(); 
						this.DrawEllipse(
							PdfRadio[i].left,
							PdfRadio[i].top,
							PdfRadio[i].right - PdfRadio[i].left,
							PdfRadio[i].bottom - PdfRadio[i].top);
						if (IsNonStruct) EndNonStruct();
						return true;
					}
				}
			}
			pen = GetLogPen2(out IsTrans, out ExtraPenStyle, out color);

			// A transparent pen draws nothing, except when building a path, where the segment is
			// still needed for the path's shape.
			if (IsTrans && !WritingPath) return true;
			DoLineTo2(x1, y1, x2, y2, pen.lopnWidthX, pen.lopnColor, ExtraPenStyle);
			return true;
		}

		/// <summary>
		/// In path mode, or while the current record is EmfCloseFigure, only an "l" to the end
		/// point is appended, so the start is taken as the current point. Otherwise a separate
		/// stroked segment is written with its own colour, width and cap: EndCapStyle 0 gives round
		/// caps (1 J) and any other value gives butt caps (0 J).
		/// </summary>
		internal bool DoLineTo2(int x1, int y1, int x2, int y2,
				int width, uint color, int EndCapStyle) {

			PdfConverter.ClsPdfOut pPdf = this.pPdf;
			string str;

			//Edge of screen rounding
			if (InWebHpn) {
				// Endpoints snap to recently seen points, and a y one past ClipY2 is pulled back
				// by one.
				RoundAdj(ref x1, ref y1);
				if (ClipSet && y1 == ClipY2 + 1) y1--;
				RoundAdj(ref x2, ref y2);
				if (ClipSet && y2 == ClipY2 + 1) y2--;
			}

			if (WritingPath || this.RecType == System.Drawing.Imaging.EmfPlusRecordType.EmfCloseFigure) {
				str = string.Format("{0} {1} l ", x2, -y2);
				WritePdfText(pPdf, str, false);
			} else {
				bool IsNonStruct = BeginNonStruct();
				WriteColor(color, true);

				str = string.Format("{0} w {1} J ",
					width,
					(EndCapStyle == 0) ? 1 : 0);
				WritePdfText(pPdf, str, false);
				str = string.Format("{0} {1} m {2} {3} l S ",
					x1, -y1, x2, -y2);
				WritePdfText(pPdf, str, false);
				if (IsNonStruct) EndNonStruct();
			}
			return true;
		}

		/// <summary>
		/// Always opens an Artifact sequence when marking is active.
		/// </summary>
		internal bool BeginNonStruct() {
			return BeginNonStruct2(true);
		}
		
		/// <summary>
		/// Returns false, with nothing written, when neither PdfA nor tagged is set or while
		/// TagArtifact is positive. In those cases the caller must not write EMC. Any pending
		/// ExtAltText is consumed on every path that writes BDC.
		/// </summary>
		internal bool BeginNonStruct2(bool IsArtifact) {
			PdfConverter.ClsPdfOut pPdf = this.pPdf;
			int i, j = 0;
			if (!this.PdfA && !this.tagged) return false;
			if (TagArtifact > 0) return false;
			if (IsArtifact) {
				WritePdfText(pPdf, "/Artifact << >> BDC ", true);
				this.ExtAltText = null;
				return true;
			}
			i = CurMCID - 1;
			// The previous MCID entry is reused when it was NonStruct and no alt text is pending,
			// so consecutive drawings share one MCID number.
			if (i >= 0
			&& mcid[i].IsNonStruct
			&& (this.ExtAltText == null || this.ExtAltText.Length == 0)) { 
			} else {	
				i = AllocMcid();
				mcid[i].page = pPdf.TotalPages;
				mcid[i].McidNbr = CurMCID;
				mcid[i].IsNonStruct = true;
				if (this.ExtAltText != null && this.ExtAltText.Length > 0) {
					mcid[i].ActualText = this.ExtAltText;
					mcid[i].NonStructCharSet = this.ExtAltTextCharSet;
				}
				CurMCID++;
				if (Elements == null || TotalEles == 0) AllocEleTable();
				// The new MCID is linked to the last element whose CellId equals ExtCellId, or to
				// the last element if none matches, and that element's first and last MCID range
				// is updated.
				for (j = TotalEles - 1; j >= 0; j--) {
					if (Elements[j].CellId == ExtCellId) break;
				}
				if (j < 0) j = TotalEles - 1;
				mcid[i].ParaId = j;
				if (Elements[j].FirstMcid == -1) Elements[j].FirstMcid = i;
				Elements[j].LastMcid = i;
			}
			string str = string.Format("/NonStruct <</MCID {0} >> BDC ", mcid[i].McidNbr);
			WritePdfText(pPdf, str, false);
			this.ExtAltText = null;
			return true;
		}

		/// <summary>
		/// Closes the marked-content sequence opened by a BeginNonStruct call that returned true.
		/// </summary>
		internal bool EndNonStruct() {
			PdfConverter.ClsPdfOut pPdf = this.pPdf;

			WritePdfText(pPdf, "EMC ", false);
			return true;
		}

		/// <summary>
		/// Keeps a 20-entry ring of recent points. A point within 1 unit of a stored one on both
		/// axes takes that point and is not recorded again. Otherwise x and y snap separately to
		/// the first stored value within 1, and the result is stored at HistIdx. With (100,50)
		/// stored, (101,49) becomes (100,50).
		/// </summary>
		internal bool RoundAdj(ref int x, ref int y) {
			int i;
			for (i = 0; i < 20; i++) {
				if (Math.Abs(HistX[i] - x) <= 1 && Math.Abs(HistY[i] - y) <= 1) {
					x = HistX[i];
					y = HistY[i];
					return true;
				}
			}
			for (i = 0; i < 20; i++) {
				if (Math.Abs(HistX[i] - x) <= 1) {
					x = HistX[i];
					break;
				}
			}
			for (i = 0; i < 20; i++) {
				if (Math.Abs(HistY[i] - y) <= 1) {
					y = HistY[i];
					break;
				}
			}
			HistX[HistIdx] = x;
			HistY[HistIdx] = y;
			HistIdx++;
			if (HistIdx >= 20) HistIdx = 0;
			return true;
		}

		/// <summary>
		/// Returns a FontFile index able to render str, or -1. The order is: font data supplied
		/// with ExtFontId; existing files tagged with ExtFontId; table entries matching face,
		/// charset and style; data read from the current DC font; existing entries selected into a
		/// screen DC; and finally installed fonts. IsCurFont is true only when the data comes from
		/// the supplied or current font.
		/// </summary>
		internal int GetUnicodeFontFile(ushort[] str, int StrSize, out bool IsCurFont,
				bool IsAllLower, bool IsGlyphIndex) {

			int i, j, k, FontDataSize, RetFontFileIdx, StrSize2;
			byte[] FontData;
			IntPtr myDC = this.hMetaDC, NewGdiObj, OldGdiObj;
			PdfConverter.ClsEnumFonts pFont = new PdfConverter.ClsEnumFonts();
			LOGFONT lFont, eFont;
			bool IsOpenType = false;
			byte[] LowGlyphs = new byte[256];
			IsCurFont = false;
			if (this.ExtFontId >= 0 && this.ExtFontData != null) {
				eFont = GetLogFont();
				RetFontFileIdx = AddToFontFileTable(ExtFontData, ExtFontData.Length, eFont, LowGlyphs);
				FontFile[RetFontFileIdx].IsOpenType = true;
				IsCurFont = true;
				PrevFontFileIdx = RetFontFileIdx;
				FontFile[RetFontFileIdx].DocTypeFace = eFont.lfFaceName;
				FontFile[RetFontFileIdx].DocCharSet = eFont.lfCharSet;
				return RetFontFileIdx;
			}
			lFont = GetLogFont();
			if (this.ExtFontId >= 0) {
				for (i = 0; i < TotalFontFiles; i++) {
					for (j = 0; j < FontFile[i].TotalExtFonts; j++) {
						if (FontFile[i].ExtFont[j] == this.ExtFontId) {
							if (ValidateFontData(
							myDC,
							FontFile[i].FontData,
							FontFile[i].FontDataSize,
							str,StrSize,
							FontFile[i].LowGlyphs,
							lFont)) {
								return i;
							}
						}
					}
				}
			}
			PrevFontTypeFace = lFont.lfFaceName;
			PrevFontCharSet = lFont.lfCharSet;
			// Pass 0 requires an exact face and charset match and validates without a DC. Pass 1
			// also accepts the face and charset recorded from the document, and validates against
			// the metafile DC.
			for (j = 0; j < 2; j++) {
				for (i = 0; i < TotalFontFiles; i++) {
					bool IsMatch;
					IsMatch = true;
					if (j == 0) {
						if (FontFile[i].lFont.lfFaceName != lFont.lfFaceName 
						||  FontFile[i].lFont.lfCharSet != lFont.lfCharSet) {
							continue;
						}
					} else {
						//For docs with faulty font info where TypeFace or Charset could not be detected
						if (FontFile[i].lFont.lfFaceName != lFont.lfFaceName 
						||  FontFile[i].lFont.lfCharSet != lFont.lfCharSet) {
							if (FontFile[i].DocTypeFace != null
							&& FontFile[i].DocTypeFace == lFont.lfFaceName 
							&& FontFile[i].DocCharSet == lFont.lfCharSet) {
								//match found
							} else {
								continue;
							}
						}
					}
					if (FontFile[i].lFont.lfWeight != lFont.lfWeight)               IsMatch = false;
					if (FontFile[i].lFont.lfItalic != lFont.lfItalic)               IsMatch = false;
					if (FontFile[i].lFont.lfUnderline != lFont.lfUnderline)         IsMatch = false;
					if (FontFile[i].lFont.lfStrikeOut != lFont.lfStrikeOut)         IsMatch = false;
					if (FontFile[i].lFont.lfEscapement != lFont.lfEscapement)       IsMatch = false;
					if (FontFile[i].lFont.lfOrientation != lFont.lfOrientation)     IsMatch = false;
					if (FontFile[i].lFont.lfHeight != lFont.lfHeight)               IsMatch = false;
					if (IsMatch) {
						if (ValidateFontData(
						(j==0)?IntPtr.Zero:myDC,
						FontFile[i].FontData,
						FontFile[i].FontDataSize,
							str,StrSize,
							FontFile[i].LowGlyphs,lFont))
						{
							PrevFontFileIdx = i;
							return i;
						}
					}
				}
			}
			IsOpenType = IsOTF(myDC);
			FontData = PdcGetFontData(myDC, str, StrSize, out FontDataSize, lFont, LowGlyphs, IsGlyphIndex, IsOpenType);
			if (FontData != null) {
				RetFontFileIdx = AddToFontFileTable(FontData, FontDataSize, lFont, LowGlyphs);
				FontFile[RetFontFileIdx].IsOpenType = IsOpenType;
				IsCurFont = true;
				PrevFontFileIdx = RetFontFileIdx;
				FontFile[RetFontFileIdx].DocTypeFace = lFont.lfFaceName;
				FontFile[RetFontFileIdx].DocCharSet = lFont.lfCharSet;
				return RetFontFileIdx;
			}
			// For an OpenType current font, the search stops at -1 unless IsAllLower is set.
			if (IsOTF(myDC) && !IsAllLower) return -1;
			// This screen DC is released on both exits below, and each font created for a trial is
			// deselected and deleted before the next one.
			myDC = Win32.GetDC(IntPtr.Zero);
			if (!IsAllLower) {
				for (i = 0; i < TotalFontFiles; i++) {
					if ((NewGdiObj = Win32.CreateFontIndirect(ref FontFile[i].lFont)) == IntPtr.Zero) continue;
					OldGdiObj = Win32.SelectObject(myDC, NewGdiObj);
					if (ValidateFontData(
						myDC,
						FontFile[i].FontData,
						FontFile[i].FontDataSize,
						str,StrSize,
						FontFile[i].LowGlyphs,lFont))
					{
						PrevFontFileIdx = i;
						FontFile[i].DocTypeFace = lFont.lfFaceName;
						FontFile[i].DocCharSet = lFont.lfCharSet;
						Win32.SelectObject(myDC, OldGdiObj);
						Win32.DeleteObject(NewGdiObj);
						Win32.ReleaseDC(IntPtr.Zero, myDC);
						if (this.ExtFontId >= 0) {
							AddExtFontId(i);
						}
						return i;
					}
					Win32.SelectObject(myDC, OldGdiObj);
					Win32.DeleteObject(NewGdiObj);
				}
			}
			int strListIdx, charSet, charSet2 = 0;
			FontDataSize = 0;
			i = -1;
			OurEnumFonts(pFont);
			charSet2 = lFont.lfCharSet;
			strListIdx = 0;
			for ( ; ; ) {
				for (k = 0; k < pFont.TotalLogFonts; k++) {
					charSet = pFont.pLogFont[k].lfCharSet;
					bool headerCharSetOverriden = false;
					if (strListIdx > 0 && charSet == 1) {
						charSet = 0;
					}
					// Reads str[0], so str must hold at least one character here. For characters
					// detected by IsIndianChar, one particular face is skipped.
					if (IsIndianChar((char)str[0]) && strcmpi(pFont.pLogFont[k].lfFaceName, "Vrinda") == 0) {
						headerCharSetOverriden = false;
					}
					if (headerCharSetOverriden && charSet != charSet2) {
						if (lFont.lfFaceName != pFont.pLogFont[k].lfFaceName) continue;
					}
					if (IsIndianChar((char)str[0]) && strcmpi(pFont.pLogFont[k].lfFaceName, "Arial Unicode MS") == 0) {
						continue;
					}
					NewGdiObj = Win32.CreateFontIndirect(ref pFont.pLogFont[k]);
					if (NewGdiObj == IntPtr.Zero) continue;
					OldGdiObj = Win32.SelectObject(myDC, NewGdiObj);
					FontData = PdcGetFontData(myDC, str, StrSize, out FontDataSize, pFont.pLogFont[k], LowGlyphs, false, false);
					Win32.SelectObject(myDC, OldGdiObj);
					Win32.DeleteObject(NewGdiObj);
					if (FontData != null) {
						i = AddToFontFileTable(FontData, FontDataSize, pFont.pLogFont[k], LowGlyphs);
						break;
					}
				}
				// A second sweep runs only when the first found nothing, the charset is at most 2
				// and IsAllLower is false. It uses charset 0, so there are at most two sweeps.
				if (!(i < 0 && strListIdx == 0 && charSet2 <= 2 && !IsAllLower)) break;
				charSet2 = 0;
				strListIdx++;
			}
			// Fonts found by enumeration record every character of str in their char table.
			if (i >= 0) {
				StrSize2 = StrSize;
				for (j = 0; j < StrSize2; j++) {
					AddToCharTable(i, str[j]);
				}
			}
			Win32.ReleaseDC(IntPtr.Zero, myDC);
			if (i >= 0) {
				FontFile[i].DocTypeFace = lFont.lfFaceName;
				FontFile[i].DocCharSet = lFont.lfCharSet;
				PrevFontFileIdx = i;
			}
			return i;
		}

		/// <summary>
		/// Adds chr to the file's char list unless it is already there, using a linear search.
		/// Capacity grows to TotalChars+100: an empty table gets a 101-slot array and MaxChars 100.
		/// </summary>
		internal bool AddToCharTable(int idx, ushort chr) {
			int i, k;
			k = FontFile[idx].TotalChars;
			for (i = 0; i < k; i++) {
				if (FontFile[idx].chars[i] == chr) break;
			}
			if (i < k) return true;
			if (k + 1 >= FontFile[idx].MaxChars) {
				int k0 = FontFile[idx].TotalChars + 100;
				if (FontFile[idx].chars == null) FontFile[idx].chars = new ushort[k0+1];
				else FontFile[idx].chars = ReAlloc(FontFile[idx].chars,k0+1);
				FontFile[idx].MaxChars = k0;
			}
			FontFile[idx].chars[k] = chr;
			FontFile[idx].TotalChars++;
			return true;
		}

		/// <summary>
		/// Appends a LOGFONT for each installed family to pFont, growing it by 50 at a time.
		/// GetObject is called first without a buffer to get the size, then to fill the structure.
		/// Families that cannot be created at size 12 are skipped.
		/// </summary>
		internal bool OurEnumFonts(PdfConverter.ClsEnumFonts pFont) {
			LOGFONT lf;
			IntPtr hFont;
			string Face;
			System.Drawing.FontFamily[] FontList = System.Drawing.FontFamily.Families;
			System.Drawing.Font FT;
			for (int i = 0; i < FontList.Length; i++) {
				Face = FontList[i].Name;
				//use try/catch, some families cannot be instantiated
				try {
					FT = new System.Drawing.Font(new System.Drawing.FontFamily(Face), 12);
				} catch (System.Exception e) {
					continue;
				}
				hFont = FT.ToHfont();
				if (hFont != IntPtr.Zero) {
					int size;
					size = DrawingOperations.Win32.GetObject(hFont, 0, IntPtr.Zero);
					if (size != 0) {
						size = DrawingOperations.Win32.GetObject(hFont, size, out lf);
						if (size != 0) {
							if (pFont.TotalLogFonts == pFont.MaxLogFonts) {
								int max = pFont.TotalLogFonts + 50;
								if (pFont.pLogFont == null || pFont.MaxLogFonts == 0) 
									pFont.pLogFont = new LOGFONT[max+1];
								else
									pFont.pLogFont = ReAlloc(pFont.pLogFont, max+1);
								pFont.MaxLogFonts = max;
							}
							pFont.pLogFont[pFont.TotalLogFonts] = new LOGFONT();
							pFont.pLogFont[pFont.TotalLogFonts] = lf;
							pFont.TotalLogFonts++;
						}
					}
				}
				DeleteObject(hFont);
				FT.Dispose();
			}
			return true;
		}

		/// <summary>
		/// Returns the index of an identical existing entry, or adds a new one. Capacity grows to
		/// 5/4 of the current maximum, but by at least 10; 40 becomes 50 and 0 becomes 10.
		/// LowGlyphs must hold at least 256 bytes.
		/// </summary>
		internal int AddToFontFileTable(byte[] FontData,int FontDataSize,
			LOGFONT lFont, byte[] LowGlyphs) {

			int i, j;
			bool IsItalic = false, IsBold = false;
			if ((i = FontFileExists(FontData,FontDataSize,lFont,true)) >= 0) return i;
			if (TotalFontFiles == MaxFontFiles) {
				int max = MulDiv(MaxFontFiles, 5, 4);
				if (!(max > TotalFontFiles)) max = TotalFontFiles + 10;
				if (FontFile == null) FontFile = new PdfConverter.ClsFontFile[max+1];
				else FontFile = ReAlloc(FontFile,max+1);

				if (FontFile == null) {
					PrintError(23, "AddToFontFileTable");
					return -1;
				}
				MaxFontFiles = max;
			}
			i = TotalFontFiles;
			TotalFontFiles++;
			FontFile[i] = new PdfConverter.ClsFontFile();
			FontFile[i].FontData = FontData;
			FontFile[i].FontDataSize = FontDataSize;
			FontFile[i].lFont = lFont;
			FontFile[i].LowGlyphs = new byte[256];
			for (j = 0; j < 256; j++) FontFile[i].LowGlyphs[j] = LowGlyphs[j];
			// -1 marks that no PDF object has been assigned yet.
			FontFile[i].ObjNbr = -1;
			FontFile[i].ExtFont = new int[MAX_EXT_FONTS + 1];
			FontFile[i].TotalExtFonts = 0;
			if (this.ExtFontId >= 0) {
				FontFile[i].ExtFont[0] = this.ExtFontId;
				FontFile[i].TotalExtFonts = 1;
			}
			// Bold and italic come from the font data when GetFontProps succeeds; otherwise they
			// stay at the new object's defaults.
			if (GetFontProps(FontData, out IsBold, out IsItalic)) {
				FontFile[i].IsItalic = IsItalic;
				FontFile[i].IsBold = IsBold;
			}
			return i;
		}

		/// <summary>
		/// FontId is an index into FontFile. The current ExtFontId is appended if it is not yet
		/// listed and fewer than MAX_EXT_FONTS are stored; otherwise nothing changes.
		/// </summary>
		internal bool AddExtFontId(int FontId) {
			int i;
			if (this.ExtFontId < 0) return true;
			for (i = 0; i < FontFile[FontId].TotalExtFonts; i++) {
				if (FontFile[FontId].ExtFont[i] == this.ExtFontId) break;
			}
			if (i == FontFile[FontId].TotalExtFonts && i < MAX_EXT_FONTS) {
				FontFile[FontId].ExtFont[i] = this.ExtFontId;
				FontFile[FontId].TotalExtFonts++;
			}
			return true;
		}
	}
}
