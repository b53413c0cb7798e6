/*
 * Turns one played metafile record at a time into PDF output and saved drawing state. Records that
 * set the window or viewport origin or extent only store coordinates and set WriteMatrix. Other
 * drawing records go to a Do* handler, mostly bracketed by PreProcess and PostProcess. Most are
 * skipped while WritingPath marks an open BeginPath/EndPath bracket. GDI comment records are
 * matched against a set of signed structures (alt text, form fields, bookmarks, links, font and
 * picture ids, embedded fonts, JPEG and alpha images, shapes and structure elements), and each
 * match updates fields or arrays read later. DoObject splits an EMF+ Object record's flags into an
 * object type and a slot number.
 */
using System;
using System.Security;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf
{
	public partial class PdfDocument : DrawingOperations
	{
		//
		// Returns false if PDFN fails to process this Emf+ record.
		//
		internal bool DoMetafileProc(EmfPlusRecordType type, int flags, int DataSize, System.IntPtr pData, PlayRecordCallback callback)
		{
			// PageStream and FieldStream are compared with Pdf.StreamType. TopArtifact and
			// BottomArtifact are compared with FontId.artifact to pick the header or footer
			// artifact tag.
			const int PageStream = 1;
			const int FieldStream = 3;
			const int TopArtifact = 1;
			const int BottomArtifact = 2;

			PdfConverter.ClsPdfOut Pdf = pPdf;

			PdfConverter.StrOrgEx Org;
			PdfConverter.StrExtEx Ext;

			DispMetaRecType(type, true);

			// These per-record flags are reset before every record, so any value a handler sets
			// lasts only until the next record arrives.
			played = false;
			RecType = type;
			ClipSet = false;

			// None of these four records writes PDF output here. Each one only stores two integers
			// and sets WriteMatrix, and they skip the try block and its error path.
			if (type == EmfPlusRecordType.EmfSetWindowOrgEx || type == EmfPlusRecordType.EmfSetViewportOrgEx || type == EmfPlusRecordType.EmfSetWindowExtEx || type == EmfPlusRecordType.EmfSetViewportExtEx)
			{
				if (type == EmfPlusRecordType.EmfSetWindowOrgEx)
				{
					Org = new PdfConverter.StrOrgEx();
					// PtrToStructure reads the record data with the StrOrgEx layout, so the
					// instance created on the line before is replaced straight away. The
					// coordinates are cast to int.
					Org = (PdfConverter.StrOrgEx)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrOrgEx));
					WinOrgX = (int)Org.x;
					WinOrgY = (int)Org.y;
				}
				else if (type == EmfPlusRecordType.EmfSetViewportOrgEx)
				{
					Org = new PdfConverter.StrOrgEx();
					Org = (PdfConverter.StrOrgEx)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrOrgEx));
					VpOrgX = (int)Org.x;
					VpOrgY = (int)Org.y;
				}
				else if (type == EmfPlusRecordType.EmfSetWindowExtEx)
				{
					Ext = new PdfConverter.StrExtEx();
					Ext = (PdfConverter.StrExtEx)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrExtEx));
					WinExtX = (int)Ext.cx;
					WinExtY = (int)Ext.cy;
				}
				else if (type == EmfPlusRecordType.EmfSetViewportExtEx)
				{
					Ext = new PdfConverter.StrExtEx();
					Ext = (PdfConverter.StrExtEx)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrExtEx));
					ViewportExtentX = (int)Ext.cx;
					ViewportExtentY = (int)Ext.cy;
				}
				WriteMatrix = true;
			}
			else
			{
				// Any exception thrown by a handler below ends the record with the result of
				// PrintError(31, ...), and RecNo is then not incremented.
				try
				{
					if (type == EmfPlusRecordType.EmfSaveDC)
					{
						// SaveDC emits the PDF save operator and pushes the matching internal
						// state, so the PDF state stack and PushState stay in step.
						WritePdfText(Pdf, "q ", false);
						PushState();
					}
					else if (type == EmfPlusRecordType.EmfRestoreDC)
					{
						// A restore is emitted only while Pdf.StateCount is positive, so an
						// unmatched RestoreDC writes no Q and pops nothing.
						if (Pdf.StateCount > 0)
						{
							WritePdfText(Pdf, "Q ", true);
							PopState();
						}
					}
					else if (type == EmfPlusRecordType.EmfSetMapMode)
					{
						// The map mode is the first 32-bit integer of the record data.
						CurMapMode = Marshal.ReadInt32(pData);
					}
					else if (type == EmfPlusRecordType.EmfBeginPath)
					{
						// PathFlag is 1 between BeginPath and EndPath, 2 after EndPath, and 0 once
						// a path has been used or aborted. WritingPath is true only inside the
						// bracket, and that is what the !WritingPath guards below test. CurXm is
						// saved as PathBeginXm.
						PathFlag = 1;
						WritingPath = true;
						PathWritten = false;
						PathEndWritten = false;
						PathBeginXm = CurXm;
					}
					else if (type == EmfPlusRecordType.EmfEndPath)
					{
						WritingPath = false;
						PathFlag = 2;
					}
					else if (type == EmfPlusRecordType.EmfAbortPath)
					{
						// The PDF "n" operator ends the current path without painting it. All four
						// path flags then go back to their idle values.
						WritePdfText(Pdf, "n ", true);
						PathFlag = 0;
						PathWritten = false;
						WritingPath = false;
						PathEndWritten = false;
					}
					else if (type == EmfPlusRecordType.EmfFillRgn)
					{
						// The argument to PreProcess is true for vector and text records and false
						// for bitmap, shape and EMF+ records. FillRgn is handled even inside a
						// path bracket.
						PreProcess(true);
						DoFillRgn(DataSize, pData);
						PostProcess();
					}
					else if (type == EmfPlusRecordType.EmfMoveToEx)
					{
						// MoveToEx sets both the current point, which LineTo draws from, and
						// StartX/StartY.
						if (!WritingPath)
						{
							PdfConverter.StrPointRec Pt = new PdfConverter.StrPointRec();

							Pt = (PdfConverter.StrPointRec)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPointRec));
							MoveToX = StartX = (int)Pt.x;
							MoveToY = StartY = (int)Pt.y;
						}
					}
					else if (type == EmfPlusRecordType.EmfLineTo)
					{
						// The line runs from the stored current point, which then advances to the
						// end point, so LineTo records chain. For example, MoveTo(10,10),
						// LineTo(20,10), LineTo(20,30) draws (10,10)-(20,10) and then
						// (20,10)-(20,30).
						if (!WritingPath)
						{
							PdfConverter.StrPointRec Pt = new PdfConverter.StrPointRec();

							Pt = (PdfConverter.StrPointRec)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPointRec));
							int LineToX = (int)Pt.x;
							int LineToY = (int)Pt.y;

							PreProcess(true);
							DoLineTo(MoveToX, MoveToY, LineToX, LineToY);
							MoveToX = LineToX;
							MoveToY = LineToY;
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfRectangle || type == EmfPlusRecordType.EmfRoundRect)
					{
						if (!WritingPath)
						{
							bool WriteRect = true;
							int Round_x = 0, Round_y = 0;

							PdfConverter.StrRectangle Rect = new PdfConverter.StrRectangle();
							Rect = (PdfConverter.StrRectangle)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrRectangle));

							// Only plain rectangles are filtered, and only when both InWebHpn and
							// FilterHpnRecords are set. With WebBandWidth 100 and WebExtraWidth
							// 20: right edge 110 is dropped by the first test (100<110<120). Left
							// 100 with right 125 passes the first test but is dropped by the
							// second (125 < 100+60/2 = 130). A top at or past WebBandHeight is
							// dropped by the third test.
							if (type == EmfPlusRecordType.EmfRectangle && InWebHpn && FilterHpnRecords)
							{
								if (Rect.BoundsRight > WebBandWidth && Rect.BoundsRight < WebBandWidth + WebExtraWidth)
									WriteRect = false;

								if (WriteRect && Rect.BoundsLeft >= WebBandWidth && Rect.BoundsRight < WebBandWidth + 3 * WebExtraWidth / 2)
									WriteRect = false;

								if (WriteRect && Rect.BoundsTop >= WebBandHeight)
									WriteRect = false;
							}

							if (WriteRect)
							{
								if (type == EmfPlusRecordType.EmfRoundRect)
								{
									// For RoundRect, the corner width and height are two 32-bit
									// integers stored right after the rectangle structure.
									IntPtr Rp = IntPtrOffset(pData, Marshal.SizeOf(Rect));
									Round_x = Marshal.ReadInt32(Rp);
									Round_y = Marshal.ReadInt32(IntPtrOffset(Rp, sizeof(int)));
								}

								PreProcess(true);
								DoRectangle(type, Rect, Round_x, Round_y);
								PostProcess();
							}
						}
					}
					else if (type == EmfPlusRecordType.EmfExtTextOutA || type == EmfPlusRecordType.EmfExtTextOutW)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoExtTextOut(type, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfStretchDIBits)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoStretchDiBits(DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfStretchBlt)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoStretchBlt(DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfAlphaBlend)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoAlphaBlend(DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfBitBlt)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoBitBlt(type, flags, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfMaskBlt)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoMaskBlt(type, flags, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfStrokePath)
					{
						// A stroke is handled only with no path open (PathFlag 0) or after EndPath
						// (PathFlag 2). A StrokePath arriving inside an open bracket is ignored
						// and leaves the path state as it is.
						bool DoProc = (PathFlag == 0 || PathFlag == 2);

						if (DoProc)
						{
							// PathEndWritten is true only while the stroke handler runs.
							// Afterwards all path flags are reset, so the next record starts with
							// no path.
							PathEndWritten = true;

							PreProcess(true);
							DoStrokePath(DataSize, pData);
							PostProcess();

							PathFlag = 0;
							PathWritten = false;
							WritingPath = false;
							PathEndWritten = false;
						}
					}
					else if (type == EmfPlusRecordType.EmfFillPath)
					{
						// Unlike StrokePath, FillPath has no PathFlag check. It runs and resets
						// the path state whatever bracket state it finds.
						PathEndWritten = true;

						PreProcess(true);
						DoFillPath(DataSize, pData);
						PostProcess();

						PathFlag = 0;
						PathWritten = false;
						WritingPath = false;
						PathEndWritten = false;
					}
					else if (type == EmfPlusRecordType.EmfStrokeAndFillPath)
					{
						// StrokeAndFillPath follows the same pattern as FillPath: it has no
						// PathFlag check and clears all path flags afterwards.
						PathEndWritten = true;

						PreProcess(true);
						DoStrokeFillPath(DataSize, pData);
						PostProcess();

						PathFlag = 0;
						PathWritten = false;
						WritingPath = false;
						PathEndWritten = false;
					}
					else if (type == EmfPlusRecordType.EmfPolygon || type == EmfPlusRecordType.EmfPolyline || type == EmfPlusRecordType.EmfPolyLineTo)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							// The record type is passed on so one handler serves the polygon,
							// polyline and polyline-to forms with 32-bit points. The 16-bit forms
							// go to DoPolygon16.
							DoPolygon(type, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfPolygon16 || type == EmfPlusRecordType.EmfPolyline16 || type == EmfPlusRecordType.EmfPolylineTo16)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoPolygon16(type, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfPolyPolygon16 || type == EmfPlusRecordType.EmfPolyPolyline16)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoPolyPolygon16(type, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfEllipse)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoEllipse(DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfRoundArc)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							// The three booleans pick the arc variant: all false for RoundArc, the
							// second for ArcTo, the first for Pie and the third for Chord.
							DoArc(DataSize, pData, false, false, false);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfArcTo)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoArc(DataSize, pData, false, true, false);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfPie)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoArc(DataSize, pData, true, false, false);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfChord)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							DoArc(DataSize, pData, false, false, true);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfPolyBezier16 || type == EmfPlusRecordType.EmfPolyBezierTo16)
					{
						if (!WritingPath)
						{
							PreProcess(true);
							// The last argument is true only for PolyBezierTo16.
							DoPolyBezier16(DataSize, pData, type == EmfPlusRecordType.EmfPolyBezierTo16);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.EmfSelectObject)
					{
						// Object-table records are not bracketed by PreProcess/PostProcess. They
						// are still skipped inside a path bracket.
						if (!WritingPath)
							DoSelectObject(DataSize, pData);
					}
					else if (type == EmfPlusRecordType.EmfDeleteObject)
					{
						if (!WritingPath)
							DoDeleteObject(DataSize, pData);
					}
					else if (type == EmfPlusRecordType.EmfCreateBrushIndirect)
					{
						if (!WritingPath)
						{
							DoCreateBrushIndirect(DataSize, pData);
						}
					}
					else if (type == EmfPlusRecordType.DrawRects)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							// DrawRects, FillRects and DrawImagePoints are EMF+ records, so their
							// record flags go to the handler as well.
							DoDrawRects(flags, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.FillRects)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoFillRects(flags, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.DrawImagePoints)
					{
						if (!WritingPath)
						{
							PreProcess(false);
							DoDrawImagePoints(flags, DataSize, pData);
							PostProcess();
						}
					}
					else if (type == EmfPlusRecordType.Object)
					{
						// EMF+ Object records are handled even while a path bracket is open.
						DoObject(flags, DataSize, pData);
					}
					else if (type == EmfPlusRecordType.EmfGdiComment)
					{
						// In a GDI comment, the first 32-bit integer is the payload length
						// DataSize2, and the payload starts four bytes in. Each block below tests
						// size and signature on its own and rebuilds pData from pDataSave.
						// Fixed-size structures need DataSize2 equal to the structure size and
						// DataSize equal to DataSize2 + 4. Variable-length ones need DataSize2
						// larger than the structure and a rounded total equal to DataSize.
						int DataSize2 = Marshal.ReadInt32(pData);

						// These instances exist mainly so Marshal.SizeOf can give each structure's
						// size for the length checks before any data is read.
						PdfConverter.PdfBookmark Bookmark = new PdfConverter.PdfBookmark();
						PdfConverter.StrPdfHlink PdfLink = new PdfConverter.StrPdfHlink();
						PdfConverter.StrPdfFontId FontId = new PdfConverter.StrPdfFontId();
						PdfConverter.StrPdfJpeg Jpeg = new PdfConverter.StrPdfJpeg();
						PdfConverter.StrPdfPictAltText PictAltText = new PdfConverter.StrPdfPictAltText();
						PdfConverter.StrPdfAlphaPict AlphaPict = new PdfConverter.StrPdfAlphaPict();
						PdfConverter.StrPdfShape Shape = new PdfConverter.StrPdfShape();
						PdfConverter.StrPdfElem Ele = new PdfConverter.StrPdfElem();
						PdfConverter.StrPdfField FormField = new PdfConverter.StrPdfField();
						PdfConverter.StrPdfEmbedFont EmbedFont = new PdfConverter.StrPdfEmbedFont();

						IntPtr pDataSave = pData;

						if (DataSize2 > Marshal.SizeOf(PictAltText))
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							PictAltText = (PdfConverter.StrPdfPictAltText)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfPictAltText));
							if (PictAltText.sign[0] == 'P' && PictAltText.sign[1] == 'A' && PictAltText.sign[2] == 'T')
							{
								int AltTextLen = PictAltText.len;
								int CharSet = PictAltText.charset;
								int CellId = PictAltText.CellId;
								int szPictAltText = Marshal.SizeOf(PictAltText);

								// Header, plus two bytes per character, plus the leading length
								// integer, rounded up to a multiple of 4. With a 24-byte header
								// and 5 characters: 24 + 10 + 4 = 38, which rounds to 40.
								int TotalSize = szPictAltText + 2 * AltTextLen + sizeof(int);
								if ((TotalSize % 4) > 0)
									TotalSize = (TotalSize / 4) * 4 + 4;

								if (TotalSize == DataSize)
								{
									char[] CharArray = new char[AltTextLen];
									long l = pData.ToInt64() + szPictAltText;

									// Each pass reads two bytes, high byte first, and bumps i
									// twice, so CharArray[i / 2] gets index 0 when i is 1, index 1
									// when i is 3, and so on. The address is cast to int on 32-bit
									// processes.
									for (int i = 0; i < 2 * AltTextLen; i++, l++)
									{
										byte HiByte, LoByte;

										if (IntPtr.Size == 8)
											HiByte = Marshal.ReadByte(new IntPtr(l));
										else
											HiByte = Marshal.ReadByte(new IntPtr((int)l));

										i++;
										l++;

										if (IntPtr.Size == 8)
											LoByte = Marshal.ReadByte(new IntPtr(l));
										else
											LoByte = Marshal.ReadByte(new IntPtr((int)l));

										CharArray[i / 2] = (char)((HiByte << 8) + LoByte);
									}
									// The alt text, its charset and its cell id are kept in the
									// Ext fields for records that follow.
									ExtAltText = new string(CharArray);
									ExtAltTextCharSet = CharSet;
									ExtCellId = CellId;
								}
							}
						}

						if (DataSize2 == Marshal.SizeOf(FormField) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							FormField = (PdfConverter.StrPdfField)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfField));
							if (FormField.sign[0] == 'F' && FormField.sign[1] == 'L')
							{
								// begin opens a field. The field is stored only if output is not
								// already in the field stream. A comment with begin false while
								// the field stream is active closes it.
								InField = FormField.begin;

								if (InField && Pdf.StreamType != FieldStream)
								{
									if (TotalPdfFields + 1 > MaxPdfFields)
									{
										// When full, capacity grows to ten more than the current
										// count, and the array is one entry longer than that. From
										// an empty state, Max becomes 10 with 11 slots.
										MaxPdfFields = TotalPdfFields + 10;

										if (PdfField == null)
											PdfField = new PdfConverter.StrPdfField[MaxPdfFields + 1];
										else
											PdfField = ReAlloc(PdfField, MaxPdfFields + 1);
									}

									FieldX = FormField.x;
									FieldY = FormField.y;
									FormField.OrigY = FormField.y;

									// y is flipped against the page top. With PageHeight 15840,
									// PageHeight / 20 is 792, so y 100 becomes 692. The unflipped
									// value is kept in OrigY.
									FormField.y = PageHeight / 20 - FormField.y;
									FormField.page = Pdf.TotalPages;

									PdfField[TotalPdfFields] = FormField.Copy();
									// obj is set to -1 in the stored copy. The field's page is the
									// current Pdf.TotalPages.
									PdfField[TotalPdfFields].obj = -1;
									TotalPdfFields++;

									// The pending page line is flushed before BeginFieldStream
									// switches output to the new field's stream.
									FlushPdfLine(Pdf);

									BeginFieldStream(TotalPdfFields - 1);
								}
								else if (!InField && Pdf.StreamType == FieldStream)
								{
									// The field stream is written for the last stored field, and
									// output goes back to the page stream.
									WriteFieldStream(TotalPdfFields - 1);
									Pdf.StreamType = PageStream;
								}
							}
						}

						if (PropBookmark && DataSize2 == Marshal.SizeOf(Bookmark) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							Bookmark = (PdfConverter.PdfBookmark)Marshal.PtrToStructure(pData, typeof(PdfConverter.PdfBookmark));
							// The bookmark y is scaled by ZoomFactor / UNICHAR_DEF_WIDTH through
							// MulDiv, then flipped against the page top. This happens before the
							// signature test, but only a matching bookmark is stored.
							Bookmark.y = PageHeight / 20 - MulDiv(Bookmark.y, ZoomFactor, UNICHAR_DEF_WIDTH);

							if (Bookmark.sign[0] == 'T' && Bookmark.sign[1] == 'E')
							{
								if (TotalPdfBkms + 1 > MaxPdfBkms)
								{
									MaxPdfBkms = TotalPdfBkms + 10;

									if (PdfBkm == null)
										PdfBkm = new PdfConverter.PdfBookmark[MaxPdfBkms + 1];
									else
										PdfBkm = ReAlloc(PdfBkm, MaxPdfBkms + 1);
								}

								PdfBkm[TotalPdfBkms] = Bookmark.Copy();
								TotalPdfBkms++;
							}
						}

						if (PropHyperlink && DataSize2 == Marshal.SizeOf(PdfLink) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							PdfLink = (PdfConverter.StrPdfHlink)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfHlink));
							// The link rectangle is scaled the same way: x, width and height only
							// scaled, y also flipped. Bookmarks and links are read only when
							// PropBookmark or PropHyperlink is set.
							PdfLink.x = MulDiv(PdfLink.x, ZoomFactor, UNICHAR_DEF_WIDTH);
							PdfLink.y = PageHeight / 20 - MulDiv(PdfLink.y, ZoomFactor, UNICHAR_DEF_WIDTH);
							PdfLink.width = MulDiv(PdfLink.width, ZoomFactor, UNICHAR_DEF_WIDTH);
							PdfLink.height = MulDiv(PdfLink.height, ZoomFactor, UNICHAR_DEF_WIDTH);

							if (PdfLink.sign[0] == 'L' && PdfLink.sign[1] == 'N')
							{
								if (TotalPdfLnks + 1 > MaxPdfLnks)
								{
									MaxPdfLnks = TotalPdfLnks + 10;

									if (PdfLnk == null)
										PdfLnk = new PdfConverter.StrPdfHlink[MaxPdfLnks + 1];
									else
										PdfLnk = ReAlloc(PdfLnk, MaxPdfLnks + 1);
								}

								PdfLnk[TotalPdfLnks] = PdfLink.Copy();
								PdfLnk[TotalPdfLnks].obj = -1;
								// SetLinkBase gets the new link's index before the count is
								// incremented.
								SetLinkBase(TotalPdfLnks);
								TotalPdfLnks++;
							}
						}

						if (DataSize2 == Marshal.SizeOf(FontId) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							FontId = (PdfConverter.StrPdfFontId)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfFontId));

							if (FontId.sign[0] == 'F' && FontId.sign[1] == 'I')
							{
								ExtFontId = FontId.FontId;
								ExtExpand = FontId.expand;
								ExtBaseHeight = FontId.BaseHeight;
								ExtScaleX = FontId.ScaleX;
								ExtTwipsSize = FontId.TwipsSize;
								ExtHideText = FontId.NonStruct;
								// Font bytes stored by an earlier EF comment are cleared, so a new
								// font id starts with none. ExtCellId changes only when NonStruct
								// is false.
								ExtFontData = null;

								if (!ExtHideText)
									ExtCellId = FontId.CellId;

								ExtTextBkColor = (uint)FontId.BkColor;
								ExtYAdj = FontId.YAdj;

								// When the artifact kind changes, an open artifact (TagArtifact >
								// 0) is closed with EMC. Then a new one is opened: kind 1 is a
								// header, kind 2 a footer, any other positive kind a generic
								// pagination artifact, and 0 opens nothing.
								if (TagArtifact != FontId.artifact)
								{
									if (TagArtifact > 0)
										WritePdfText(Pdf, "EMC ", true);

									if (FontId.artifact == TopArtifact)
										WritePdfText(Pdf, "/Artifact <</Attached [/Top]/Type/Pagination/Subtype/Header>> BDC ", true);
									else if (FontId.artifact == BottomArtifact)
										WritePdfText(Pdf, "/Artifact <</Attached [/Bottom]/Type/Pagination/Subtype/Footer>> BDC ", true);
									else if (FontId.artifact > 0)
										WritePdfText(Pdf, "/Artifact <</Type/Pagination>> BDC ", true);
								}
								// TagArtifact takes the new kind even when it has not changed, so
								// BDC and EMC stay paired one to one.
								TagArtifact = FontId.artifact;
							}
							else if (FontId.sign[0] == 'P' && FontId.sign[1] == 'I')
							{
								// A PI comment sets the picture id and its transparency settings
								// and resets SubPictId to -1. A PC comment only sets CropPict. A
								// DB comment only prints two values.
								TerPictId = FontId.FontId;
								SubPictId = -1;
								PictXparentId = FontId.FontId;
								PictXparent = FontId.IsXparent;
								PictXparentColor = FontId.XparentColor;
							}
							else if (FontId.sign[0] == 'P' && FontId.sign[1] == 'C')
							{
								CropPict = true;
							}
							else if (FontId.sign[0] == 'D' && FontId.sign[1] == 'B')
							{
								DbPrintf("************* Debug: ", FontId.FontId, ",", FontId.expand);
							}
						}

						if (DataSize2 > Marshal.SizeOf(EmbedFont))
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							EmbedFont = (PdfConverter.StrPdfEmbedFont)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfEmbedFont));
							if (EmbedFont.sign[0] == 'E' && EmbedFont.sign[1] == 'F')
							{
								int FontLen = EmbedFont.length;
								int szEmbedFont = Marshal.SizeOf(EmbedFont);

								// Header, plus font length, plus the leading length integer,
								// rounded up to a multiple of 4. With a 16-byte header and a
								// 1000-byte font: 1020, already aligned. The bytes are copied only
								// when that rounded total equals DataSize.
								int TotalSize = szEmbedFont + FontLen + sizeof(int);
								if ((TotalSize % 4) > 0)
									TotalSize = (TotalSize / 4) * 4 + 4;

								if (TotalSize == DataSize)
								{
									ExtFontData = new byte[FontLen];
									long l = pData.ToInt64() + szEmbedFont;

									for (int i = 0; i < FontLen; i++, l++)
									{
										if (IntPtr.Size == 8)
											ExtFontData[i] = Marshal.ReadByte(new IntPtr(l));
										else
											ExtFontData[i] = Marshal.ReadByte(new IntPtr((int)l));
									}
								}
							}
						}

						if (DataSize2 > Marshal.SizeOf(Jpeg))
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							Jpeg = (PdfConverter.StrPdfJpeg)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfJpeg));
							if (Jpeg.sign[0] == 'J' && Jpeg.sign[1] == 'P')
							{
								int JpgLen = Jpeg.length;
								int szJpg = Marshal.SizeOf(Jpeg);

								int TotalSize = szJpg + JpgLen + sizeof(int);

								if ((TotalSize % 4) > 0)
									TotalSize = (TotalSize / 4) * 4 + 4;

								if (TotalSize == DataSize)
								{
									byte[] ByteArray = new byte[JpgLen];
									long l = pData.ToInt64() + szJpg;

									for (int i = 0; i < JpgLen; i++, l++)
									{
										if (IntPtr.Size == 8)
											ByteArray[i] = Marshal.ReadByte(new IntPtr(l));
										else
											ByteArray[i] = Marshal.ReadByte(new IntPtr((int)l));
									}
									// The image is wrapped in q/Q, so any graphics state
									// WriteJpegImage sets is undone afterwards. The size check
									// rounds the same way as for embedded fonts.
									WritePdfText(Pdf, "q ", false);
									WriteJpegImage(Jpeg, ByteArray);
									WritePdfText(Pdf, "Q ", true);
								}
							}
						}

						if (DataSize2 > Marshal.SizeOf(AlphaPict))
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							AlphaPict = (PdfConverter.StrPdfAlphaPict)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfAlphaPict));
							if (AlphaPict.sign[0] == 'A' && AlphaPict.sign[1] == 'P')
							{
								int PngLen = AlphaPict.length;
								int szAlphaPict = Marshal.SizeOf(AlphaPict);

								int TotalSize = szAlphaPict + PngLen + sizeof(int);

								if ((TotalSize % 4) > 0)
									TotalSize = (TotalSize / 4) * 4 + 4;

								if (TotalSize == DataSize)
								{
									byte[] ByteArray = new byte[PngLen];
									long l = pData.ToInt64() + szAlphaPict;

									for (int i = 0; i < PngLen; i++, l++)
									{
										if (IntPtr.Size == 8)
											ByteArray[i] = Marshal.ReadByte(new IntPtr(l));
										else
											ByteArray[i] = Marshal.ReadByte(new IntPtr((int)l));
									}
									// The alpha image is checked, copied and wrapped in q/Q just
									// like the JPEG block above.
									WritePdfText(Pdf, "q ", false);
									WriteAlphaImage(AlphaPict, ByteArray);
									WritePdfText(Pdf, "Q ", true);
								}
							}
						}

						if (DataSize2 == Marshal.SizeOf(Shape) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							Shape = (PdfConverter.StrPdfShape)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfShape));
							if (Shape.sign[0] == 'S' && Shape.sign[1] == 'H')
							{
								// Shapes are bracketed with PreProcess(false), like bitmap
								// records.
								PreProcess(false);
								WriteShape(Shape);
								PostProcess();
							}
						}

						// Structure elements are recorded only when PdfA or tagged output is on.
						if ((PdfA || tagged) && DataSize2 == Marshal.SizeOf(Ele) && DataSize2 + sizeof(int) == DataSize)
						{
							pData = IntPtrOffset(pDataSave, sizeof(int));

							Ele = (PdfConverter.StrPdfElem)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrPdfElem));
							if (Ele.sign[0] == 'E' && Ele.sign[1] == 'L')
							{
								int EleTableIndex = AllocEleTable();

								Elements[EleTableIndex].type = Ele.type;
								Elements[EleTableIndex].level = Ele.level;
								// Element lines are offset by PrevEleTotalLines, and
								// CurEleLastLine keeps the highest line seen.
								Elements[EleTableIndex].line = PrevEleTotalLines + Ele.line;

								if (Elements[EleTableIndex].line > CurEleLastLine)
									CurEleLastLine = Elements[EleTableIndex].line;

								Elements[EleTableIndex].HeadingLevel = Ele.HeadingLevel;
								Elements[EleTableIndex].LeftIndent = Ele.LeftIndent;
								Elements[EleTableIndex].RightIndent = Ele.RightIndent;
								Elements[EleTableIndex].FirstIndent = Ele.FirstIndent;
								Elements[EleTableIndex].ParaFlags = Ele.ParaFlags;
								Elements[EleTableIndex].pflags = Ele.pflags;
								Elements[EleTableIndex].SpaceBefore = Ele.SpaceBefore;
								Elements[EleTableIndex].SpaceAfter = Ele.SpaceAfter;
								Elements[EleTableIndex].SpaceBetween = Ele.SpaceBetween;
								Elements[EleTableIndex].flow = Ele.flow;
								Elements[EleTableIndex].TextAngle = Ele.TextAngle;
								Elements[EleTableIndex].filled = Ele.filled;
								Elements[EleTableIndex].BkColor = Ele.BkColor;
								Elements[EleTableIndex].x = Ele.x;
								Elements[EleTableIndex].y = Ele.y;
								Elements[EleTableIndex].width = Ele.width;
								Elements[EleTableIndex].height = Ele.height;
								Elements[EleTableIndex].LeftMargin = Ele.LeftMargin;
								Elements[EleTableIndex].RightMargin = Ele.RightMargin;
								Elements[EleTableIndex].TopMargin = Ele.TopMargin;
								Elements[EleTableIndex].BotMargin = Ele.BotMargin;
								Elements[EleTableIndex].LeftBrdrWidth = Ele.LeftBrdrWidth;
								Elements[EleTableIndex].RightBrdrWidth = Ele.RightBrdrWidth;
								Elements[EleTableIndex].TopBrdrWidth = Ele.TopBrdrWidth;
								Elements[EleTableIndex].BotBrdrWidth = Ele.BotBrdrWidth;
								Elements[EleTableIndex].flags = Ele.flags;
								Elements[EleTableIndex].LeftBrdrColor = Ele.LeftBrdrColor;
								Elements[EleTableIndex].RightBrdrColor = Ele.RightBrdrColor;
								Elements[EleTableIndex].TopBrdrColor = Ele.TopBrdrColor;
								Elements[EleTableIndex].BotBrdrColor = Ele.BotBrdrColor;
								Elements[EleTableIndex].ListText = Ele.ListText;
								Elements[EleTableIndex].RowSpan = Ele.RowSpan;
								Elements[EleTableIndex].ColSpan = Ele.ColSpan;
								Elements[EleTableIndex].CellId = Ele.CellId;
								Elements[EleTableIndex].CellLevel = Ele.CellLevel;
								Elements[EleTableIndex].row = Ele.row;
								Elements[EleTableIndex].ParentCell = Ele.ParentCell;
								Elements[EleTableIndex].ParaId = Ele.ParaId;
								// FirstMcid starts at -1, meaning no marked-content id has been
								// assigned yet.
								Elements[EleTableIndex].FirstMcid = -1;
							}
						}
					}
				}
				catch (System.Exception Ex)
				{
					return PrintError(31, Ex.ToString());
				}
			}
			// RecNo counts every record that finishes without an exception, including the
			// coordinate records that skip the try block.
			RecNo++;
			return true;
		}
		internal bool DoObject(int flags, int DataSize, System.IntPtr pData)
		{
			// Bits 8 and up give the object type, and the low byte gives the slot. For example,
			// flags 0x0203 gives type 2 and slot 3. Slots 64 to 255 make the method return false
			// without touching MetaObject.
			int ObjectType = flags >> 8;
			int ObjectId = flags & 0xFF;

			if (ObjectId < 0 || ObjectId > 63)
				return false;

			if (ObjectType == 2)
			{
				// Pen object
				MetaObject[ObjectId].InUse = true;
				MetaObject[ObjectId].ObjectType = ObjectType;
				// DoPenObject returns an offset into the record data, and DoBrushObject continues
				// reading from that offset.
				int Offset = DoPenObject(flags, ObjectId, pData, DataSize, 0);

				Offset = DoBrushObject(flags, ObjectId, pData, DataSize, Offset);
			}
			else if (ObjectType == 5)
			{
				// Image object
				MetaObject[ObjectId].InUse = true;
				MetaObject[ObjectId].ObjectType = ObjectType;
				DoImageObject(flags, ObjectId, pData, DataSize, 0);
			}
			// Object types other than 2 and 5 are accepted and ignored.
			return true;
		}
	}
}
