/*
 * Reads EMF+ image, pen and brush object records from unmanaged memory into the MetaObject slot
 * given by idx, and turns GDI clip regions and paths into PDF path operators. Each Do*Object
 * method takes the record's start offset and returns the offset just past the bytes it consumed;
 * DoBrushObject hands texture brushes on to DoImageObject with the same slot. BeginFieldStream
 * redirects output into the field buffer and WriteFieldStream turns that buffer into a form
 * XObject, so the two must be called as a pair. PreProcess and PostProcess likewise bracket each
 * drawing operation with a matching q/Q when no path is being built.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf {
	public partial class PdfDocument : DrawingOperations {

		/// <summary>
		/// Stores the image type and, for bitmaps, the five header ints before the pixel data;
		/// everything after them up to DataSize is taken as data. For metafiles the declared size
		/// is clamped to the bytes remaining. pos keeps the record start, because the WMF case
		/// copies relative to it. The method returns the offset past the header plus size, and
		/// leaves data untouched when size is zero or negative.
		/// </summary>
		internal int DoImageObject(int flags, int idx, IntPtr pData, int DataSize, int off) {
			int pos = off;
			// Skips the first 4-byte field of the record; the image type follows it.
			off += 4;
			IntPtr p = IntPtrOffset(pData, off); off += 4;
			int t = Marshal.ReadInt32(p);
			MetaObject[idx].ImageType = t;
			int size = 0;
			IntPtr ptr = (IntPtr)0;
			if (t == 1) { // bitmap
				MetaObject[idx].PixelWidth = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].PixelHeight = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].stride = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].PixelFormat = (uint)Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].BitmapType = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				ptr = IntPtrOffset(pData, off); size = DataSize - off;
			}
			else if (t == 2) { // metafile
				MetaObject[idx].MetaType = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				size = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				if (size > DataSize - off)
					size = DataSize - off;
				ptr = IntPtrOffset(pData, off);
			}
			// In the WMF case the buffer gets 22 extra bytes. Its first 22 bytes are the start of
			// the embedded data, and after them come the bytes that begin 24 bytes into that data
			// (record offset pos+40). With pos=0 the data starts at 16, so the second copy starts
			// at 40. The copy is limited to what remains after that point.
			if (size > 0) {
				int len = 0;
				// a bit of magic: combine winmeta and metaheader into a single block
				if (MetaObject[idx].MetaType == 2) len = 22;
				MetaObject[idx].data = new byte[len + size];
				if (MetaObject[idx].MetaType == 2) { // WMF
					Marshal.Copy(ptr, MetaObject[idx].data, 0, Math.Min(len, size));
					ptr = IntPtrOffset(pData, pos + (16 + 24));
					int avail = DataSize - (pos + (16 + 24));
					if (avail > 0)
						Marshal.Copy(ptr, MetaObject[idx].data, 22, Math.Min(size, avail));
				}
				else
					Marshal.Copy(ptr, MetaObject[idx].data, 0, size);
			}
			off += size;
			return off;
		}

		/// <summary>
		/// Skips two 4-byte fields and reads the optional-data flags, then the unit and width. Each
		/// set flag bit means its field follows, in bit order, so the checks must stay in this
		/// order or every later field is read from the wrong place. The optional fields are stored
		/// in the slot, except the transform and the arrays, which are only skipped.
		/// </summary>
		internal int DoPenObject(int flags, int idx, IntPtr pData, int DataSize, int off) {
			off += 8;
			uint OptFlags = (uint)Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
			MetaObject[idx].PenUnit = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
			MetaObject[idx].PenWidth = ReadFloat(IntPtrOffset(pData, off)); off += 4;
			if (True(OptFlags & 1)) off += 24; // skip the transform
			if (True(OptFlags & 2)) { MetaObject[idx].StartCap = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 4)) { MetaObject[idx].EndCap = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 8)) { MetaObject[idx].LineJoin = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 16)) { MetaObject[idx].MeterLimit = ReadFloat(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 32)) { MetaObject[idx].LineStyle = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 64)) { MetaObject[idx].DashedLineCapType = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			if (True(OptFlags & 128)) { MetaObject[idx].DashedLineOffset = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }
			int cnt;
			if (True(OptFlags & 0x100)) {
				cnt = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				// Clamps a negative or oversized count to the 4-byte entries left in the record.
				// For example, 20 bytes left and cnt=100 gives cnt=5, so the offset cannot pass
				// DataSize.
				if (cnt < 0 || cnt > (DataSize - off) / 4) cnt = Math.Max(0, (DataSize - off) / 4);
				off += cnt * 4; // no impact on the image
			}
			if (True(OptFlags & 0x200)) { MetaObject[idx].PenAlignment = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4; }

			if (True(OptFlags & 0x400)) {
				cnt = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				if (cnt < 0 || cnt > (DataSize - off) / 4) cnt = Math.Max(0, (DataSize - off) / 4);
				off += cnt * 4; // no impact on the image
			}
			if (True(OptFlags & 0x800)) {
				cnt = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				if (cnt < 0 || cnt > (DataSize - off) / 4) cnt = Math.Max(0, (DataSize - off) / 4);
				off += cnt * 4;
			}
			if (True(OptFlags & 0x1000)) {
				cnt = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				if (cnt < 0 || cnt > (DataSize - off) / 4) cnt = Math.Max(0, (DataSize - off) / 4);
				off += cnt * 4;
			}
			return off;
		}

		/// <summary>
		/// Skips one 4-byte field, then reads the brush type. Type 0 stores a solid color; type 1
		/// stores hatch style and fore/back colors. For type 1 the returned offset moves past all
		/// three ints, and for any other unhandled type it is just past the type field.
		/// </summary>
		internal int DoBrushObject(int flags, int idx, IntPtr pData, int DataSize, int off) {
			off += 4;
			int type = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
			MetaObject[idx].BrushType = type;
			if (type == 0) {
				MetaObject[idx].BrushColor = (uint)Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
			}
			else if (type == 1) {
				MetaObject[idx].HashStyle = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].ForeColor = (uint)Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				MetaObject[idx].BackColor = (uint)Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
			}
			else if (type == 2) {
				// For a texture brush, bit 2 of the first int means a 24-byte transform precedes
				// the image. The embedded image is then parsed into this same slot, so the slot
				// holds both brush and image fields.
				int w1 = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				int w2 = Marshal.ReadInt32(IntPtrOffset(pData, off)); off += 4;
				if (True(w1 & 2)) {
					off += 24; // the xform
				}
				off = DoImageObject(flags, idx, pData, DataSize, off);
			}
			return off;
		}

		/// <summary>
		/// Points output at the field buffer (stream type 3) and remembers the state depth, so that
		/// WriteFieldStream can unwind to it. It resets the window and viewport to the screen
		/// resolution. It then writes one cm that scales device pixels to points and moves the
		/// field's origin (for example ScrResX=96 gives 0.75). A second cm scales from the
		/// metafile's logical resolution to screen resolution, and a nested q starts the drawing
		/// state.
		/// </summary>
		bool BeginFieldStream(int FieldNo) {
			PdfConverter.ClsPdfOut pp = pPdf;
			pp.StreamType = 3;
			pp.pField = null; pp.FieldLen = pp.FieldMaxLen = 0;
			FieldBeginStateCount = pp.StateCount;
			WritePdfText(pp, "q ", false);
			PushState();
			WinOrgY = VpOrgY = 0; WinOrgX = VpOrgX = 0;
			WinExtX = ViewportExtentX = ScrResX; WinExtY = ViewportExtentY = ScrResY;
			float x = -PdfField[FieldNo].x;
			float y = PdfField[FieldNo].height + PdfField[FieldNo].OrigY;
			float vx = 72.0f / ScrResX;
			float vy = 72.0f / ScrResY;
			string pstr = string.Format("{0} 0 0 {1} {2} {3} cm ", FloatToStr(vx), FloatToStr(vy), FloatToStr(x), FloatToStr(y));
			WritePdfText(pp, pstr, true);

			pstr = string.Format("{0} 0 0 {1} {2} {3} cm ",
				FloatToStr(ScrResX / (float) MetaLogResX),
				FloatToStr(ScrResY / (float) MetaLogResY),
				0, 0);
			WritePdfText(pp, pstr, true);
			WritePdfText(pp, "q ", false);
			PushState();
			return true;
		}

		/// <summary>
		/// An empty field buffer makes no object and only lowers TotalPdfFields. Otherwise every
		/// state pushed since BeginFieldStream is closed with Q, and output returns to the main
		/// stream. The buffer is then written as a form XObject sized to the field, with
		/// indentation turned off while the object is written.
		/// </summary>
		bool WriteFieldStream(int FieldNo) {
			PdfConverter.ClsPdfOut pp = pPdf;
			if (pp.FieldLen == 0) { TotalPdfFields--; return true; }
			while (pp.StateCount > FieldBeginStateCount) { WritePdfText(pp, "Q", true); PopState(); }
			pp.StreamType = 0;
			int indents = pp.indents; pp.indents = 0;
			int obj;
			PdfField[FieldNo].obj = obj = BeginPdfObject();
			string pstr = string.Format("<</Type/XObject /Subtype/Form /BBox [{0} {1} {2} {3}] /Resources {4} 0 R ",
				0, 0, PdfField[FieldNo].width, PdfField[FieldNo].height, ObjResource);
			WritePdfText(pp, pstr, false);
			bool Compress = PropCompressText;
			pstr = "";
			// Deflate output is used only when it produced bytes; otherwise the stream is written
			// uncompressed with a plain /Length.
			if (Compress) {
				int OutLen = 0;
				char[] rr = SsDeflate(pp.pField, pp.FieldLen, out OutLen, false);
				if (OutLen > 0) {
					pp.pField = rr; pp.FieldLen = OutLen;
					// set the stream length
					pstr = string.Format("/Filter /FlateDecode /Length {0}>>", Encoder.AesLen(pp.FieldLen));
				}
				else Compress = false;
			}
			if (!Compress)
				pstr = string.Format("/Length {0}>>", Encoder.AesLen(pp.FieldLen));
			WritePdfText(pp, pstr, true);
			WritePdfTextCrLf(pp, "stream", true);
			PdfConverter.ResetUintFlag(ref pp.flags, 1);
			pp.indents += 2;
			// Encryption works on the buffer in place and can change FieldLen through ref, so for
			// AES the buffer is first grown by 33 bytes.
			if (encrypt && pp.FieldLen > 0) {
				if(UseAes) pp.pField = ReAlloc(pp.pField, pp.FieldLen + 32 + 1);
				Encoder.EncryptString(pp.pField, ref pp.FieldLen, obj, 0);
			}
			FlushPdfField(pp); pp.indents -= 2;
			int indents2 = pp.indents; pp.indents = 0;
			WritePdfText(pp, "\r\nendstream", true);
			pp.indents = indents2;
			EndPdfObject();
			pp.indents = indents; // restore
			return true;
		}

		/// <summary>
		/// Reads a 4-byte float by marshaling the StrValF struct at ptr and taking its val.
		/// </summary>
		internal float ReadFloat(IntPtr ptr) {
			return ((PdfConverter.StrValF)Marshal.PtrToStructure(ptr, typeof(PdfConverter.StrValF))).val;
		}

		/// <summary>
		/// Adds a byte offset using pointer arithmetic that matches the process's pointer size.
		/// </summary>
		internal IntPtr IntPtrOffset(IntPtr ptr, int offset) {
			if (IntPtr.Size == 8)
				return (IntPtr)((long)ptr + offset);
			else
				return (IntPtr)((int)ptr + offset);
		}

		/// <summary>
		/// Opens a saved graphics state unless a path is being built, then writes the world
		/// transform. Outside a path it turns the DC's clip region into an even-odd PDF clip. It
		/// then replays any path pending in the metafile DC as PDF path operators, with y negated
		/// to match PDF's upward y axis.
		/// </summary>
		internal bool PreProcess(bool UsableInPath) {
			PdfConverter.ClsPdfOut pp = pPdf;
			if (!WritingPath) {
				WritePdfText(pp, "q ", false); PushState();
			}
			WriteWorldTransform();

			if (!WritingPath) {
				// check for clipping
				String spdf;
				OP_POINT pt = default(OP_POINT);
				IntPtr hrgn = Win32.CreateRectRgn(0,0,1,1);
				// GetClipRgn returns 1 only when a clip region exists. GetRegionData called with a
				// null buffer returns the size needed, and the second call fills the allocated
				// block.
				if (Win32.GetClipRgn(hMetaDC, hrgn) == 1) {
					int len = Win32.GetRegionData(hrgn, 0, (IntPtr)0);
					if (len > 0) {
						IntPtr ptr = Marshal.AllocCoTaskMem(len);
						if (Win32.GetRegionData(hrgn, len, ptr) > 0) {
							int pos = 0x8;
							IntPtr p = IntPtrOffset(ptr, pos);
							int count = Marshal.ReadInt32(p);
							// Clip rectangles come back in device units, so each corner goes
							// through the inverse of the current world transform. A transform that
							// cannot be inverted adds no clip.
							Matrix xm = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);
							if (xm.IsInvertible) {
								xm.Invert();
								if (count > 1) {
									// The region header is 32 bytes, with the rectangle count at
									// offset 8, and the 16-byte rectangles follow it.
									pos = 8 * 4;
									for (int i = 0; i < count; i++) {
										p = IntPtrOffset(ptr, pos);
										PdfConverter.StrRectangle R = new PdfConverter.StrRectangle();
										R = (PdfConverter.StrRectangle)Marshal.PtrToStructure(p, typeof(PdfConverter.StrRectangle));
										spdf = "";
										// BoundsLeft..BoundsBottom
										pt.x = R.BoundsLeft; pt.y = R.BoundsTop;
										ApplyMatrix(xm, ref pt);
										spdf += string.Format("{0} {1} m ", pt.x, -pt.y);
										pt.x = R.BoundsRight; pt.y = R.BoundsTop;
										ApplyMatrix(xm, ref pt);
										spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
										pt.x = R.BoundsRight; pt.y = R.BoundsBottom;
										ApplyMatrix(xm, ref pt);
										spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
										pt.x = R.BoundsLeft; pt.y = R.BoundsBottom;
										ApplyMatrix(xm, ref pt);
										spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
										// ClipY2 keeps the transformed bottom-left y, before it is
										// negated for output.
										ClipSet = true; ClipY2 = pt.y;
										pt.x = R.BoundsLeft; pt.y = R.BoundsTop;
										ApplyMatrix(xm, ref pt);
										spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
										spdf += "h ";
										WritePdfText(pp, spdf, false);
										pos += 16;
									}
									WritePdfText(pp, "W* n ", true);
								}
								else {
									// With one rectangle or none, the header's bounding rectangle
									// at offset 16 is used instead, which for one rectangle is the
									// same box.
									pos = 16;
									p = IntPtrOffset(ptr, pos);
									PdfConverter.StrRectangle R = new PdfConverter.StrRectangle();
									R = (PdfConverter.StrRectangle)Marshal.PtrToStructure(p, typeof(PdfConverter.StrRectangle));
									spdf = "";
									// BoundsLeft..BoundsBottom
									pt.x = R.BoundsLeft; pt.y = R.BoundsTop;
									ApplyMatrix(xm, ref pt);
									spdf += string.Format("{0} {1} m ", pt.x, -pt.y);
									pt.x = R.BoundsRight; pt.y = R.BoundsTop;
									ApplyMatrix(xm, ref pt);
									spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
									pt.x = R.BoundsRight; pt.y = R.BoundsBottom;
									ApplyMatrix(xm, ref pt);
									spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
									pt.x = R.BoundsLeft; pt.y = R.BoundsBottom;
									ApplyMatrix(xm, ref pt);
									spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
									ClipSet = true; ClipY2 = pt.y;
									pt.x = R.BoundsLeft; pt.y = R.BoundsTop;
									ApplyMatrix(xm, ref pt);
									spdf += string.Format("{0} {1} l ", pt.x, -pt.y);
									WritePdfText(pp, spdf, false);
									WritePdfText(pp, "W* n ", true);
								}
							}
						}
						Marshal.FreeCoTaskMem(ptr);
					}
				}
				Win32.DeleteObject(hrgn);

				CropPict = false;
			}

			if (!WritingPath) {
				hMetaDC = GetMetaDC();
				// With null buffers GetPath returns the number of points. Paths of one point or
				// fewer are ignored.
				int count = Win32.GetPath(hMetaDC, (IntPtr)0, (IntPtr)0, 0);
				if (count > 1) {
					IntPtr points = Marshal.AllocCoTaskMem((count + 1) * 8);
					IntPtr types = Marshal.AllocCoTaskMem(count + 1);
					IntPtr p1 = points, p2 = types;
					Win32.GetPath(hMetaDC, points, types, count);
					int[] x = new int[count + 1], y = new int[count + 1];
					byte[] type = new byte[count + 1];
					for (int i = 0; i < count; i++) {
						x[i] = Marshal.ReadInt32(points); points = IntPtrOffset(points, 4);
						y[i] = Marshal.ReadInt32(points); points = IntPtrOffset(points, 4);
						type[i] = Marshal.ReadByte(types); types = IntPtrOffset(types, 1);
					}
					if (PathFlag != 0) WritePdfText(pp, "n ", true); // discard the current path
					for (int i = 0; i < count; i++) {
						string spdf = "";
						// A move is matched by equality; line, bezier and close are tested as
						// bits. A bezier consumes three points, so after i += 2 the close-figure
						// bit is read from its last point. The final write passes true.
						if (True(type[i] == PT_MOVETO)) spdf += string.Format("{0} {1} m ", x[i], -y[i]);
						else if (True(type[i] & PT_LINETO)) spdf += string.Format("{0} {1} l ", x[i], -y[i]);
						else if (True(type[i] & PT_BEZIERTO) && i + 2 < count) {
							spdf += string.Format("{0} {1} {2} {3} {4} {5} c ",
								x[i], -y[i], x[i + 1], -y[i + 1], x[i + 2], -y[i + 2]);
							i += 2;
						}
						if (True(type[i] & PT_CLOSEFIGURE)) spdf += "h ";
						if (spdf.Length > 0)
							WritePdfText(pp, spdf, (i + 1) >= count);
					}
					// points and types were advanced while reading, so the original pointers saved
					// in p1 and p2 are freed.
					Marshal.FreeCoTaskMem(p1);
					Marshal.FreeCoTaskMem(p2);
				}
			}
			return true;
		}

		/// <summary>
		/// Applies the affine transform in Matrix.Elements order (m11, m12, m21, m22, dx, dy) and
		/// truncates to int. For example, scale 2 with dx=10 maps (3,4) to (16,8).
		/// </summary>
		internal bool ApplyMatrix(Matrix xm, ref OP_POINT pt) {
			float[] el = xm.Elements;
			int x1 = (int) (el[0]* pt.x + el[2]* pt.y + el[4]);
			int y1 = (int) (el[1]* pt.x + el[3]* pt.y + el[5]);
			pt.x = x1; pt.y = y1;
			return true;
		}

		/// <summary>
		/// Closes the state that PreProcess opened; it must use the same WritingPath value so that
		/// the q and Q stay balanced.
		/// </summary>
		internal bool PostProcess() {
			PdfConverter.ClsPdfOut pp = pPdf;
			if (!WritingPath) {
				WritePdfText(pp, "Q", true); PopState();
			}
			return true;
		}

	}
}
