/*
 * Registers images in the shared pict table and later writes each one as a PDF image XObject. A
 * JPEG entry keeps its bytes unchanged, while an alpha-mask entry is stored deflated. The same
 * partial class writes the outline tree and the link annotations, resolves relative link URLs
 * against LinkBase, and saves the cached output to a file or a string. It also keeps an
 * embedded-file table and emits colour and transformation-matrix operators. Pictures are referred
 * to by their table index: the page content draws /imgN, and WritePictObject later names the
 * XObject img{idx}. An image's /SMask reads the obj field of its alpha entry, so that field has to
 * be set before the image is written.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalvoTia.Pdf
{
    public partial class PdfDocument : DrawingOperations
    {
        /// <summary>
        /// Finds or adds a pict entry for the JPEG, then writes the operators that draw it. Reuse
        /// only happens when TerPictId is positive, and the lookup key is the pair (TerPictId,
        /// SubPictId). Returns false for a non-positive source size or when the table cannot grow.
        /// </summary>
        internal bool WriteJpegImage(PdfConverter.StrPdfJpeg jpg, byte[] PictData)
        {
            PdfConverter.ClsPdfOut o = pPdf;
            string s;
            int i;
            int PictId = -1;

            // The check comes before SubPictId is incremented, so a rejected image does not
            // advance the counter.
            if (jpg.SrcWidth <= 0 || jpg.SrcHeight <= 0)
            {
                return false;
            }

            // SubPictId counts JPEG draws and pairs with TerPictId to name the nth JPEG of a
            // picture. A later draw with the same pair reuses that entry.
            SubPictId++;
            // With TerPictId at 0 or below, no lookup is done and every call appends a new entry.
            if (TerPictId > 0)
            {
                PictId = -1;

                for (i = 0; i < TotalPicts; i++)
                {
                    if (pict[i].IsJpeg
                        && pict[i].TerPict == TerPictId
                        && pict[i].SubPict == SubPictId
                    )
                    {
                        PictId = i;
                        break;
                    }
                }
            }

            if (PictId < 0)
            {
                // The stored length comes from jpg.length, not from PictData.Length.
                // WritePictObject emits it as /Length and copies exactly that many bytes.
                int l = jpg.length;
                int maxpicts;

                /* increase pict */
                if (TotalPicts >= MaxPicts)
                {
                    // Grows the table by about a quarter. If the scaled size does not exceed
                    // TotalPicts (for example when MaxPicts is 0), the table grows by 10 entries
                    // instead.
                    maxpicts = MulDiv(MaxPicts, 5, 4);		/* x1.25 */
                    if (maxpicts <= TotalPicts) maxpicts = TotalPicts + 10;
                    // The array gets one slot more than maxpicts, while MaxPicts records maxpicts.
                    if (pict == null) pict = new PdfConverter.ClsPdfPict[maxpicts + 1];
                    else pict = ReAlloc(pict, maxpicts + 1);

                    if (pict == null)
                    {
                        PrintError(23, "DoStretchDiBits");
                        return false;
                    }

                    MaxPicts = maxpicts;
                }

                // pMem stays null because the JPEG bytes go out unchanged under DCTDecode. Only
                // alpha entries keep raw bytes for comparison.
                pict[TotalPicts] = new PdfConverter.ClsPdfPict();
                pict[TotalPicts].pStream = PictData;
                pict[TotalPicts].len = l;
                pict[TotalPicts].pMem = null;
                pict[TotalPicts].pMemSize = 0;

                pict[TotalPicts].width = jpg.SrcWidth;
                pict[TotalPicts].height = jpg.SrcHeight;

                pict[TotalPicts].TerPict = TerPictId;
                pict[TotalPicts].SubPict = SubPictId;

                pict[TotalPicts].IsXparent = false;
                pict[TotalPicts].HasAlphaChannel = false;
                pict[TotalPicts].IsAlphaChannel = false;

                pict[TotalPicts].IsJpeg = true;
                // BitCount 24 together with IsJpeg sends this entry to the DeviceRGB/DCTDecode
                // branch of WritePictObject.
                pict[TotalPicts].BitCount = 24;

                pict[TotalPicts].pColor = null;
                // obj -1 means no PDF object has been written for this entry yet.
                pict[TotalPicts].obj = -1;

                PictId = TotalPicts;
                TotalPicts++;
            }

            /* output */
            {
                // EndNonStruct runs only when BeginNonStruct2 reported that it opened something,
                // which keeps the two calls paired.
                bool L = BeginNonStruct2(false);

                {
                    // PDF draws an image into the unit square, so this cm scales it to DestWidth
                    // by DestHeight and moves its lower-left corner. Y is negated because page y
                    // grows downward here. For example, DestY 100 and DestHeight 50 give ty -150,
                    // so the image covers y -150 to -100.
                    s = string.Format("{0} 0 0 {1} {2} {3} cm ", jpg.DestWidth, jpg.DestHeight, jpg.DestX, -(jpg.DestY + jpg.DestHeight));
                    WritePdfText(o, s, false);
                }

                // The index doubles as the resource name, matching /Name/img{idx} in
                // WritePictObject.
                s = string.Format("/img{0} Do ", PictId);
                WritePdfText(o, s, false);

                if (L) EndNonStruct();
            }

            return true;
        }

        /*
         * Make a picture in the page 
         * it should be faster not make a further check here,
         * as the creator of this picture should know if it is transparent or not
         */
        internal int MakeAlphaPictId(byte[] pMem, int count, int width, int height)
        {
            int i;
            int a, b;
            int PictId = -1;

            for (i = 0; i < TotalPicts; i++)
            {
                // Checking pMemSize == count first keeps the byte loop inside pict[i].pMem. pColor
                // == null excludes palette images.
                if (pict[i].pMemSize == count
                    && pict[i].pMem != null
                    && pict[i].pColor == null
                    && pict[i].IsAlphaChannel
                )
                {
                    for (a = 0; a < count; a++)
                    {
                        if (pict[i].pMem[a] != pMem[a])
                            break;
                    }

                    // a reaches count only when no byte differed. With count 0, any empty alpha
                    // entry matches.
                    if (a == count) return i;
                }
            }

            int encodedSize;
            // The deflated bytes become the stream, and encodedSize becomes the /Length written
            // later.
            byte[] encoded = SsDeflate(pMem, count, out encodedSize, true);

            /* increase pict */
            if (TotalPicts >= MaxPicts)
            {
                int maxpicts = MulDiv(MaxPicts, 5, 4);		/* x1.25 */
                if (maxpicts <= TotalPicts) maxpicts = TotalPicts + 10;

                if (pict == null) pict = new PdfConverter.ClsPdfPict[maxpicts + 1];
                else pict = ReAlloc(pict, maxpicts + 1);

                if (pict == null)
                {
                    PrintError(23, "MakeAlphaPictId");
                    return -1;
                }

                MaxPicts = maxpicts;
            }

            pict[TotalPicts] = new PdfConverter.ClsPdfPict();
            pict[TotalPicts].pStream = encoded;
            pict[TotalPicts].len = encodedSize;
            pict[TotalPicts].pMem = pMem;
            // The raw bytes are kept only so later calls can find this mask again.
            pict[TotalPicts].pMemSize = count;

            pict[TotalPicts].width = width;
            pict[TotalPicts].height = height;
            // BitCount 8 with no palette makes WritePictObject write this entry as DeviceGray.
            pict[TotalPicts].BitCount = 8;

            // TerPict/SubPict -1, together with IsJpeg false, keeps WriteJpegImage's lookup from
            // ever choosing this entry.
            pict[TotalPicts].TerPict = -1;
            pict[TotalPicts].SubPict = -1;

            pict[TotalPicts].IsXparent = false;
            pict[TotalPicts].XparentColor = 0;
            pict[TotalPicts].HasAlphaChannel = false;
            pict[TotalPicts].AlphaPictId = -1;
            pict[TotalPicts].IsAlphaChannel = true;

            pict[TotalPicts].IsJpeg = false;

            pict[TotalPicts].pColor = null;
            // WritePictObject builds the owning image's /SMask from this field, so it must hold
            // the real object number by then.
            pict[TotalPicts].obj = -1;	/* tentative */

            PictId = TotalPicts;
            TotalPicts++;

            return PictId;
        }

        /// <summary>
        /// Combines the pixel already at (x,y) in hMetaDC with the source colour using the raster
        /// op. It writes three bytes at off in R, G, B order and returns the advanced offset. For
        /// raster ops not listed here, no bytes are written and off comes back unchanged.
        /// </summary>
        internal int SetBitmapPixel(byte[] pMem, int off, int x, int y, byte red, byte green, byte blue, uint PatColor, int dwRop)
        {
            // A Win32 COLORREF keeps red in the low byte, then green, then blue, so the shifts
            // split it that way.
            uint color = Win32.GetPixel(hMetaDC, x, y);
            byte red2, green2, blue2;

            red2 = (byte)(color & 0xFFu);
            green2 = (byte)((color >> 8) & 0xFFu);
            blue2 = (byte)((color >> 16) & 0xFFu);

            byte mask = 8;
            byte m2 = 4; /* 1/2 of the last */

            if (dwRop == SRCPAINT)
            {
                pMem[off] = (byte)(red2 | red); off++;
                pMem[off] = (byte)(green2 | green); off++;
                pMem[off] = (byte)(blue2 | blue); off++;
            }
            else if (dwRop == SRCAND)
            {
                pMem[off] = (byte)(red2 & red); off++;
                pMem[off] = (byte)(green2 & green); off++;
                pMem[off] = (byte)(blue2 & blue); off++;
            }
            else if (dwRop == SRCINVERT)
            {
                pMem[off] = (byte)(red2 ^ red); off++;
                pMem[off] = (byte)(green2 ^ green); off++;
                pMem[off] = (byte)(blue2 ^ blue); off++;
            }
            else if (dwRop == PATINVERT)
            {
                // PATINVERT ignores both source and destination. It uses the pattern colour
                // lightened by 0x50 wherever the result stays below 255: red 0x30 becomes 0x80,
                // while 0xC0 (192, not below 175) stays as it is.
                byte pred, pgreen, pblue;

                pred = (byte)(PatColor & 0xFFu);
                pgreen = (byte)((PatColor >> 8) & 0xFFu);
                pblue = (byte)((PatColor >> 16) & 0xFFu);

                byte offset = 0x50;
                if (pred < 255 - offset) pred = (byte)(pred + offset);
                if (pgreen < 255 - offset) pgreen = (byte)(pgreen + offset);
                if (pblue < 255 - offset) pblue = (byte)(pblue + offset);

                pMem[off] = pred; off++;
                pMem[off] = pgreen; off++;
                pMem[off] = pblue; off++;
            }
            else if (dwRop == MERGECOPY)
            {
                // This branch XORs the source with the pattern colour and ignores the destination
                // pixel.
                byte pred, pgreen, pblue;

                pred = (byte)(PatColor & 0xFFu);
                pgreen = (byte)((PatColor >> 8) & 0xFFu);
                pblue = (byte)((PatColor >> 16) & 0xFFu);

                pMem[off] = (byte)(red ^ pred);
                off++;
                pMem[off] = (byte)(green ^ pgreen);
                off++;
                pMem[off] = (byte)(blue ^ pblue);
                off++;
            }

            /*
             * truncate to reduce the output size of pdf
             */

            if (dwRop != PATINVERT)
            {
                // Rounds each of the three bytes just written to the nearest multiple of 8, with
                // 251 and above set to 255. For example, 13 becomes 16, 11 becomes 8 and 252
                // becomes 255. Fewer distinct values make the data compress better.
                for (int a = 0; a < 3; a++)
                {
                    byte pv = pMem[off - a - 1];
                    if (pv >= 255 - m2) pMem[off - a - 1] = 255;
                    else pMem[off - a - 1] = (byte)((pv + m2) / mask * mask);
                }
            }

            return off;
        }

        /// <summary>
        /// Writes pict[idx] as an image XObject and returns its object number. Encryption is keyed
        /// to that number, so it runs after BeginPdfObject.
        /// </summary>
        internal int WritePictObject(int idx)
        {
            PdfConverter.ClsPdfOut o = pPdf;
            string s;
            int objid = 0;
            int len;

            objid = BeginPdfObject();
            WritePdfText(o, "<<", true);
            o.indents += 2;

            // Encryption works in place on the stored stream and sets the encrypted flag, so
            // writing the same picture again does not encrypt it twice.
            if (!pict[idx].encrypted && encrypt)
            {
                // Under AES the buffer gets 32 spare bytes. len is passed by reference, so the
                // encrypted form may be longer than the plain data.
                if (UseAes) pict[idx].pStream = ReAlloc(pict[idx].pStream, pict[idx].len + 32);
                Encoder.EncryptString(pict[idx].pStream, ref pict[idx].len, objid, 0u);	/* encrypt */
                pict[idx].encrypted = true;
            }

            // A 1 to 8 bit image with a palette becomes an /Indexed colour space with n =
            // 2^BitCount entries and hival n-1. For example, BitCount 4 gives 16 entries, hival 15
            // and a 48-byte lookup string.
            if (pict[idx].BitCount >= 1 && pict[idx].BitCount <= 8 && pict[idx].pColor != null)
            {
                int n = 1 << pict[idx].BitCount;

                s = string.Format("/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent {1} /ColorSpace [/Indexed /DeviceRGB {2} ", idx, pict[idx].BitCount, n - 1);
                WritePdfText(o, s, false);
                if (encrypt)
                {
                    // The lookup string is a string inside this object, so it is encrypted with
                    // the same object number and written as hex. The extra 32 bytes leave room for
                    // growth.
                    int encsize = 3 * n;
                    byte[] enc = new byte[encsize + 32];
                    int off = 0;

                    for (int a = 0; a < n; a++)
                    {
                        enc[off] = pict[idx].pColor[a].rgbRed; off++;
                        enc[off] = pict[idx].pColor[a].rgbGreen; off++;
                        enc[off] = pict[idx].pColor[a].rgbBlue; off++;
                    }
                    Encoder.EncryptString(enc, ref encsize, objid, 0u);	/* encrypt */

                    WritePdfHexString(enc, encsize);
                }
                else
                {
                    // Unencrypted lookup data is written as one hex string of RGB triplets in
                    // palette order.
                    WritePdfText(o, "<", false);
                    for (int a = 0; a < n; a++)
                    {
                        PutPdfHexChar(o, (char)pict[idx].pColor[a].rgbRed);
                        PutPdfHexChar(o, (char)pict[idx].pColor[a].rgbGreen);
                        PutPdfHexChar(o, (char)pict[idx].pColor[a].rgbBlue);
                    }
                    WritePdfText(o, ">", false);
                }

                WritePdfText(o, "]", false);
                s = string.Format("/Width {0}/Height {1}/Length {2}/Filter [/FlateDecode]", pict[idx].width, pict[idx].height, pict[idx].len);
                WritePdfText(o, s, true);
            }
            else
            {
                // Any entry of 8 bits or fewer without a palette, including the entries from
                // MakeAlphaPictId, is written as 8-bit DeviceGray.
                if (pict[idx].BitCount <= 8)		/* alpha channel */
                {
                    s = string.Format(
                        "/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceGray/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]"
                        , idx, pict[idx].width, pict[idx].height, pict[idx].len);
                }
                else
                {
                    // A 24-bit entry takes DCTDecode when it holds JPEG bytes and FlateDecode
                    // otherwise.
                    if (pict[idx].IsJpeg)
                    {
                        s = string.Format(
                            "/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceRGB/Width {1}/Height {2}/Length {3}/Filter [/DCTDecode]"
                            , idx, pict[idx].width, pict[idx].height, pict[idx].len);
                    }
                    else
                    {
                        s = string.Format(
                            "/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceRGB/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]"
                            , idx, pict[idx].width, pict[idx].height, pict[idx].len);
                    }
                }
                WritePdfText(o, s, true);
            }

            // A colour-key /Mask with each channel's minimum equal to its maximum hides exactly
            // one colour. With PropRoundImageData on, the key is rounded like SetBitmapPixel's
            // data so it still matches: red 13 becomes 16.
            if (pict[idx].IsXparent)
            {
                int color;
                int[] maskColor;
                byte mask = 8;
                byte m2 = 4; /* 1/2 of the last */

                color = pict[idx].XparentColor;
                maskColor = new int[3];
                maskColor[0] = color & 0xFF;
                maskColor[1] = (color >> 8) & 0xFF;
                maskColor[2] = (color >> 16) & 0xFF;

                if (PropRoundImageData)
                {
                    for (int a = 0; a < 3; a++)
                    {
                        int v = maskColor[a];
                        if (v >= 255 - m2) maskColor[a] = 255;
                        else maskColor[a] = ((v + m2) / mask * mask);
                    }
                }

                s = string.Format(" /Mask [{0} {1} {2} {3} {4} {5}] ", maskColor[0], maskColor[0], maskColor[1], maskColor[1], maskColor[2], maskColor[2]);
                WritePdfText(o, s, true);
            }
            else if (pict[idx].HasAlphaChannel && !pict[idx].IsAlphaChannel
                && !this.PdfA1b
            )
            {
                // Soft masks are not written when PdfA1b is set. An out-of-range AlphaPictId
                // silently drops the mask.
                int pictid = pict[idx].AlphaPictId;

                if (pictid >= 0 && pictid < TotalPicts)
                {
                    s = string.Format("/SMask {0} 0 R ", pict[pictid].obj);
                    WritePdfText(o, s, true);
                }
            }

            o.indents -= 2;
            WritePdfText(o, ">>", true);

            WritePdfTextCrLf(o, "stream", true);

            // Indentation is cleared so that no spaces get into the binary stream data.
            o.indents = 0;

            /* this can be memcpy */
            len = pict[idx].len;
            // Each byte is sent as one char. FlushPdfResource then pushes it out before the CR LF
            // that must precede endstream.
            for (int a = 0; a < len; a++) PutPdfChar(o, (char)pict[idx].pStream[a]);

            FlushPdfResource(o);

            WritePdfText(o, "\x0d\x0aendstream", true);
            EndPdfObject();

            return objid;
        }

        /* -- OPERATION from here -- */
        internal byte[] PdcGetBytes()
        {
            byte[] ret;
            int len, i;
            string s = PdcGetData();

            len = s.Length;

            ret = new byte[len];
            for (i = 0; i < len; i++) ret[i] = (byte)s[i];

            return ret;
        }

        internal string PdcGetData()
        {
            string s = "";

            // Returns an empty string when DrawEval fails, when saving fails, and when caching is
            // off, because PdcSave then succeeds without filling OutData.
            if (!DrawEval()) return "";

            if (PdcSave(null, out s)) return s;
            else return "";
        }

        public bool PdcSaveFile(string OutFile)
        {
            string s;

            if (!DrawEval()) return false;

            return PdcSave(OutFile, out s);
        }

        /*
         * return false when error
         */
        internal bool PdcSave(string OutFile, out string OutData)
        {
            int BufPos = 0;
            BinaryWriter FileHandle = null;

            char[] OutBuf = null;
            bool ToBuffer = (OutFile == null);

            int MaxBufLen = 0;

            string Eol;

            PdfConverter.ClsPdfOut o = pPdf;

            OutData = "";

            if (!PropDoCaching)
            {
                if (o.oFile != null)
                {
                    FlushPdfLine(o);
                    o.oFile.Close();
                    o.oFile = null;
                }

                return true;
            }

            if (!ToBuffer)
            {
                // With caching on, an empty path writes nothing and still reports success.
                if (OutFile == null || OutFile.Length == 0) return true;
            }

            Eol = new string('\x0d', 1) + new string('\x0a', 1);

            if (ToBuffer)
            {
                // The buffer is sized to exactly the two cached parts, so PdcFarWrite's bounds
                // check cannot fail in this path.
                MaxBufLen = o.TextLen + o.BufIndex;
                OutBuf = new char[MaxBufLen];
            }
            else
            {
                // Any existing file is deleted first because FileMode.CreateNew fails when the
                // file exists. A failure to open returns false.
                if (File.Exists(OutFile)) File.Delete(OutFile);

                /* may throw an Exception when runs in an editor environment */
                try
                {
                    FileStream f = new FileStream(OutFile, FileMode.CreateNew);
                    FileHandle = new BinaryWriter(f);
                }
                catch (Exception)
                {
                    return false;
                }
            }
			
            /* make a large buffer (or post to file) */
            if (o.BufIndex > 0)
            {
                if (!PdcFarWrite(ToBuffer, FileHandle, OutBuf, ref BufPos, MaxBufLen, new string(o.buf, 0, o.BufIndex))) return false;
            }

            if (o.TextLen > 0)
            {
                if (!PdcFarWrite(ToBuffer, FileHandle, OutBuf, ref BufPos, MaxBufLen, new string(o.text, 0, o.TextLen))) return false;
            }

            if (ToBuffer)
            {
                // BufPos now holds the number of chars actually copied, and that count sets the
                // length of the returned string.
                MaxBufLen = BufPos;
                OutData = new string(OutBuf, 0, MaxBufLen);
            }
            else FileHandle.Close();

            return true;
        }

        /// <summary>
        /// Appends InBuf either to the file, one low byte per char, or to OutBuf at BufPos. In
        /// buffer mode it refuses input that would pass MaxBufLen. BufPos advances by the input
        /// length in both modes, and any exception while writing the file returns false.
        /// </summary>
        internal bool PdcFarWrite(bool ToBuffer, BinaryWriter OutFile, char[] OutBuf, ref int BufPos, int MaxBufLen, string InBuf)
        {
            int lenWritten = InBuf.Length;

            if (!ToBuffer)
            {
                try
                {
                    for (int a = 0; a < lenWritten; a++) OutFile.Write((byte)InBuf[a]);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                if (BufPos + lenWritten > MaxBufLen) return false;

                for (int a = 0; a < lenWritten; a++) OutBuf[BufPos + a] = InBuf[a];
            }

            BufPos = BufPos + lenWritten;

            return true;
        }

        /// <summary>
        /// Normalises the bookmark levels, then writes the outline root followed by one object per
        /// bookmark, and returns the root's object number. PdfBkm[0] is read, so at least one
        /// bookmark is required. Object references are computed as outobj + index + 1, which relies
        /// on the bookmark objects written below getting consecutive numbers right after outobj.
        /// </summary>
        private int WriteOutlineObj()
        {
            PdfConverter.ClsPdfOut o = pPdf;
            int i, j;
            int k, l;
            int outobj = -1;
            int count = 0;
            int top;
            int bottom;

            /* make the lowest level 0 */
            j = PdfBkm[0].level;
            // Finds the smallest level and subtracts it from every entry, so levels 2,4,4,3 become
            // 0,2,2,1.
            for (i = 1; i < TotalPdfBkms; i++) if (PdfBkm[i].level < j) j = PdfBkm[i].level;
            if (j > 0)
            {
                for (i = 0; i < TotalPdfBkms; i++) PdfBkm[i].level -= j;
            }

            /* no level may be more than one deeper than its predecessor */
            k = 0;
            // A jump of more than one level moves that entry, and the following run at its level
            // or deeper, up by the excess. Continuing the example, entry 1 (level 2 after level 0)
            // lowers entries 1 and 2 by one, ending at 0,1,1,1.
            for (i = 0; i < TotalPdfBkms; i++)
            {
                if (PdfBkm[i].level > k)
                {
                    if (PdfBkm[i].level > k + 1)
                    {
                        l = PdfBkm[i].level - (k + 1);
                        for (j = i + 1; j < TotalPdfBkms; j++)
                        {
                            if (PdfBkm[j].level < PdfBkm[i].level) break;
                        }
                        // The search stops at the first shallower entry, or at the end of the
                        // list, so j-- leaves the last entry of the run.
                        j--;
                        for (k = i; k <= j; k++)
                        {
                            PdfBkm[k].level -= l;
                        }
                    }
                }

                k = PdfBkm[i].level;
            }

            {
                string s;

                outobj = BeginPdfObject();
                WritePdfText(o, "<<", true);
                o.indents += 2;

                for (i = 0; i < TotalPdfBkms; i++)
                {
                    if (PdfBkm[i].level == 0) break;
                }
                // The root's /First is the first level-0 bookmark, which need not be index 0:
                // levels 1,0 point it at index 1.
                s = string.Format("/First {0} 0 R", outobj + i + 1);
                WritePdfText(o, s, true);

                for (i = TotalPdfBkms - 1; i >= 0; i--)
                {
                    if (PdfBkm[i].level == 0) break;
                }
                s = string.Format("/Last {0} 0 R", outobj + i + 1);
                WritePdfText(o, s, true);

                count = 0;
                // The root's count is the number of top-level items, written as a positive number.
                for (i = 0; i < TotalPdfBkms; i++) if (PdfBkm[i].level == 0) count++;
                s = string.Format("/Count {0}", count);
                WritePdfText(o, s, true);

                o.indents -= 2;
                WritePdfText(o, ">>", true);
                EndPdfObject();
            }

            for (l = 0; l < TotalPdfBkms; l++)
            {
                int obj;
                int parent, prev, next;

                obj = BeginPdfObject();
                WritePdfText(o, "<<", true);
                o.indents += 2;

                k = PdfBkm[l].level;

                // The bookmark's own object number is passed along with its title.
                WritePdfDictU("Title", PdfBkm[l].name, 0, true, obj);

				
                FlushPdfLine(o);

                i = PdfBkm[l].page;
                {
                    // Goes to the bookmark's page object at left 0 and height y. The null zoom
                    // keeps the viewer's current zoom.
                    string s = string.Format("/Dest [ {0} 0 R /XYZ 0 {1} null ]", o.pPageObj[i], PdfBkm[l].y);
                    WritePdfText(o, s, true);
                }

                {
                    string s;

                    /* action: parent */
                    if (k == 0) parent = -1;
                    else
                    {
                        // The parent is the nearest earlier entry one level shallower. A top-level
                        // entry has parent -1, and outobj + (-1) + 1 is the root itself.
                        for (i = l - 1; i >= 0; i--)
                        {
                            if (PdfBkm[i].level == k - 1) break;
                        }
                        parent = i;
                    }

                    s = string.Format("/Parent {0} 0 R", outobj + parent + 1);
                    WritePdfText(o, s, true);

                    if (l + 1 < TotalPdfBkms
                        && PdfBkm[l + 1].level > k
                    )
                    {
                        for (i = l + 1; i < TotalPdfBkms; i++)
                        {
                            if (PdfBkm[i].level == k + 1) break;

                            PdfBkm[i].level--;
                            if (i == l + i) PdfBkm[i].level = k + 1;
                        }
                    }


                    /* action: firstlast */
                    if (l + 1 < TotalPdfBkms
                        && PdfBkm[l + 1].level > k
                    )
                    {
                        /* has children */
                        {
                            int first, last;

                            // The children start at the next entry. The last child is the final
                            // level k+1 entry before the subtree ends at a level of k or less.
                            first = l + 1;
                            s = string.Format("/First {0} 0 R", outobj + first + 1);
                            WritePdfText(o, s, true);

                            for (i = l + 1; i < TotalPdfBkms; i++)
                            {
                                if (PdfBkm[i].level <= k) break;
                            }
                            i--;

                            for (; i > l; i--)
                            {
                                if (PdfBkm[i].level == k + 1) break;
                            }
                            last = i;

                            s = string.Format("/Last {0} 0 R", outobj + last + 1);
                            WritePdfText(o, s, true);

                            count = 0;
                            for (i = l + 1; i < TotalPdfBkms; i++)
                            {
                                if (PdfBkm[i].level <= k) break;
                                if (PdfBkm[i].level == k + 1) count++;
                            }

                            // A negative /Count tells the viewer to show this item closed. For
                            // example, three direct children give /Count -3.
                            s = string.Format("/Count {0}", -count);
                            WritePdfText(o, s, true);
                        }
                    }

                    /* action: prev */
                    top = -1;
                    if (l > 0)
                    {
                        // The search for a previous sibling stops at a shallower entry, so items
                        // under different parents are never linked.
                        for (i = l - 1; i >= 0; i--)
                        {
                            if (PdfBkm[i].level == k)
                            {
                                top = i;
                                break;
                            }
                            else
                            {
                                if (PdfBkm[i].level < k) break;
                            }
                        }
                    }

                    if (top >= 0)
                    {
                        s = string.Format("/Prev {0} 0 R", outobj + top + 1);
                        WritePdfText(o, s, true);
                    }

                    /* action: next */
                    bottom = -1;
                    if (l + 1 < TotalPdfBkms)
                    {
                        // The search for the next sibling stops the same way at a shallower entry.
                        for (i = l + 1; i < TotalPdfBkms; i++)
                        {
                            if (PdfBkm[i].level == k)
                            {
                                bottom = i;
                                break;
                            }
                            else
                            {
                                if (PdfBkm[i].level < k) break;
                            }
                        }
                    }

                    if (bottom >= 0)
                    {
                        s = string.Format("/Next {0} 0 R", outobj + bottom + 1);
                        WritePdfText(o, s, true);
                    }
                }

                o.indents -= 2;
                WritePdfText(o, ">>", true);
                EndPdfObject();
            }

            return outobj;
        }

        private bool SetLinkBase(int idx)
        {
            string url = "";
            int i, len;
            char CtrlChar = '\\';

            if (LinkBase.Length == 0) return true;
            if (PdfLnk[idx].type != 0) return true;

            url = PdfLnk[idx].url;

            len = url.Length;

            if (len == 0) return true;

            if (url.IndexOf("http://") == 0) return true;
            if (url.IndexOf("https://") == 0) return true;
            if (url.IndexOf("www.") == 0) return true;
            if (url.IndexOf("file://") == 0) return true;

            if (url[0] == '\\') return true;
            i = 0;
            while (i < len)
            {
                if (url[i] == ':') return true;
                i++;
            }

            // Web-style bases join with '/', and any other base joins with a backslash. For
            // example, base docs and url a.pdf give docs\a.pdf.
            if (LinkBase.IndexOf("http://") == 0) CtrlChar = '/';
            if (LinkBase.IndexOf("https://") == 0) CtrlChar = '/';
            if (LinkBase.IndexOf("www.") == 0) CtrlChar = '/';

            PdfLnk[idx].url = LinkBase;
            len = PdfLnk[idx].url.Length;

            if (len == 0) return true; /* weird */

            // A separator is added only when the base does not end with one and the URL does not
            // start with one. A leading backslash already returned early, so the head test matters
            // only for '/'.
            if ((PdfLnk[idx].url[len - 1] != CtrlChar)	/* tail */
                && (url[0] != CtrlChar)				/* head */
            )
            {
                PdfLnk[idx].url = PdfLnk[idx].url + CtrlChar; len = PdfLnk[idx].url.Length;
            }

            PdfLnk[idx].url = PdfLnk[idx].url + url;

            return true;
        }

        /// <summary>
        /// Writes link annotations into object numbers reserved earlier. Type 0 links become URI
        /// actions and type 1 links become GoTo destinations; other types, and entries without a
        /// reserved object, are skipped. Always returns true.
        /// </summary>
        private bool WriteHlinkObj()
        {
            PdfConverter.ClsPdfOut o = pPdf;
            int i, j;
            for (i = 0; i < TotalPdfLnks; i++)
            {
                if (PdfLnk[i].type != 0 && PdfLnk[i].type != 1) continue;

                if (PdfLnk[i].obj < 0) continue;
                BeginPdfObject2(PdfLnk[i].obj);
                WritePdfText(o, "<<", true);
                o.indents += 2;

                {
                    // The /F value is 4, the Print flag, under PDF/A-1b and 0 otherwise. /Border
                    // [0 0 0] hides the frame, and /H /I inverts the area when clicked.
                    string s = string.Format(
                        "/Type /Annot /Subtype /Link /Border [0 0 0] /H /I /F {0} ",
                        PdfA1b ? 4 : 0
                    );

                    WritePdfText(o, s, true);

                    // y is the top edge, so the rectangle runs down to y - height.
                    s = string.Format("/Rect [{0} {1} {2} {3}] ",
                        PdfLnk[i].x,
                        PdfLnk[i].y,
                        PdfLnk[i].x + PdfLnk[i].width,
                        PdfLnk[i].y - PdfLnk[i].height
                    );
                    WritePdfText(o, s, true);
                }

                if (PdfLnk[i].type == 1)
                {
                    // Looks for a type 2 entry with the same URL, compared case-insensitively.
                    // That entry's page and position become the destination; if there is none, the
                    // link's own values are used.
                    for (j = 0; j < TotalPdfLnks; j++)
                    {
                        if (j == i || PdfLnk[j].type != 2) continue;
                        if (0 == string.Compare(PdfLnk[i].url, PdfLnk[j].url, true))
                            break;
                    }

                    {
                        string s;

                        if (j < TotalPdfLnks)
                            s = string.Format("/Dest [{0} /XYZ {1} {2} null ] ", PdfLnk[j].page, PdfLnk[j].x, PdfLnk[j].y);
                        else
                            s = string.Format("/Dest [{0} /XYZ {1} {2} null ] ", PdfLnk[i].page, PdfLnk[i].x, PdfLnk[i].y);
                        WritePdfText(o, s, true);

                        s = "/A <</S /GoTo >> ";
                        WritePdfText(o, s, true);
                    }
                }
                else
                {
                    WritePdfText(o, "/A <</S /URI /URI", false);

                    // The URI is written as a string encrypted with this annotation's object
                    // number when encryption is on.
                    WritePdfString(PdfLnk[i].url, encrypt, PdfLnk[i].obj);

                    WritePdfText(o, " >> ", true);
                }

                o.indents -= 2;
                WritePdfText(o, ">>", true);
                EndPdfObject();
            }

            return true;
        }

        /// <summary>
        /// Returns the last error code and its text. The debug message is always the same fixed
        /// string.
        /// </summary>
        public int PdcGetLastMessage(out string message, out string DebugMsg)
        {
            message = LastMsgText;
            DebugMsg = "PDF Generation Error";
            return LastError;
        }

        public bool PdcResetLastMessage()
        {
            LastError = 0;
            LastMsgText = "";
            return true;
        }

        /// <summary>
        /// Sets or clears the given bits and returns the resulting flags.
        /// </summary>
        public int PdcSetFlags(bool set, int flags)
        {
            if (set) PdcFlags |= flags;
            else PdfConverter.ResetUintFlag(ref PdcFlags, flags);

            return PdcFlags;
        }

        public bool PdcEmbedFile(string FileName, byte[] pData, string desc)
        {
            return PdcEmbedFile2(FileName, pData, desc, "");
        }

        /// <summary>
        /// With pData null the data is read from FileName, and a failed read returns false. The
        /// entry's object numbers stay -1 until it is written.
        /// </summary>
        public bool PdcEmbedFile2(string FileName, byte[] pData, string desc, string MimeType)
        {
            byte[] Data;

            if (pData == null)
            {
                int Len;
                Data = FileToMemBytes(FileName, out Len);
            }
            else
            {
                Data = pData;
            }

            if (Data == null) return false;

            /* increase the embedded file table */
            if (TotalEmbedFiles >= MaxEmbedFiles)
            {
                // The table grows the same way as the picture table: about a quarter more, or 10
                // entries when that is not enough.
                int MaxCount = MulDiv(MaxEmbedFiles, 5, 4);		/* x1.25 */
                if (MaxCount <= TotalEmbedFiles) MaxCount = TotalEmbedFiles + 10;

                if (EmbedFile == null) EmbedFile = new PdfConverter.ClsEmbedFile[MaxCount + 1];
                else EmbedFile = ReAlloc(EmbedFile, MaxCount + 1);

                if (EmbedFile == null)
                {
                    PrintError(23, "AddToEmbedFileTable");
                    return false;
                }

                MaxEmbedFiles = MaxCount;
            }

            {
                int idx = TotalEmbedFiles;
                EmbedFile[idx] = new PdfConverter.ClsEmbedFile();

                EmbedFile[idx].FileName = FileName;
                EmbedFile[idx].desc = desc;
                EmbedFile[idx].pData = Data;

                EmbedFile[idx].NameObj = -1;
                EmbedFile[idx].AfObj = -1;
                EmbedFile[idx].FileSpecObj = -1;
                EmbedFile[idx].DataObj = -1;
                EmbedFile[idx].MimeType = MimeType;

                TotalEmbedFiles++;
            }

            return true;
        }

        /// <summary>
        /// Divides by the world transform's x scale and truncates toward zero: 5 with eM11 2 gives
        /// 2.
        /// </summary>
        internal int MetaLogToWorldX(int val)
        {
            XFORM xForm = GetWorldTransform();
            val = (int)(val / xForm.eM11);
            return val;
        }

        internal int MetaLogToWorldY(int val)
        {
            XFORM xForm = GetWorldTransform();
            val = (int)(val / xForm.eM22);
            return val;
        }

        /// <summary>
        /// Runs only when WriteMatrix is set. It first undoes the matrix it applied last, then
        /// applies the current window-to-viewport mapping, records it, and clears the flag.
        /// </summary>
        internal bool DoWriteMatrix()
        {
            string s;
            PdfConverter.ClsPdfOut o = pPdf;
            /* change that matrix */
            if (WriteMatrix)
            {
                float tx, ty;
                float sx, sy;

                tx = VpOrgX - WinOrgX;
                ty = VpOrgY - WinOrgY;

                sx = ViewportExtentX / (float)WinExtX;
                sy = ViewportExtentY / (float)WinExtY;

                // Inverting x' = sx*x + tx and y' = sy*y - ty gives scale 1/sx, 1/sy and
                // translation -tx/sx, ty/sy. For example, sx 2 and tx 10 give 0.5 and -5. An
                // identity previous matrix is skipped.
                if (CurSx != 1.0 || CurSy != 1.0 || CurTx != 0.0 || CurTy != 0.0)
                {
                    float ctx, cty;

                    ctx = CurTx / CurSx;
                    cty = CurTy / CurSy;

                    s = string.Format("{0} 0 0 {1} {2} {3} cm ", FloatToStr(1f / CurSx), FloatToStr(1f / CurSy), FloatToStr(-ctx), FloatToStr(cty));
                    WritePdfText(o, s, true);
                }

                // y is negated here for the same reason as in the image placement, since page y
                // grows downward.
                s = string.Format("{0} 0 0 {1} {2} {3} cm ", FloatToStr(sx), FloatToStr(sy), FloatToStr(tx), FloatToStr(-ty));
                WritePdfText(o, s, true);

                CurSx = sx;
                CurSy = sy;
                CurTx = tx;
                CurTy = ty;

                WriteMatrix = false;
            }

            return true;
        }

        internal bool WriteColor(uint color, bool IsForeground)
        {
            return WriteColor2(color, IsForeground, false);
        }
        
        /// <summary>
        /// Converts a COLORREF into 0 to 1 RGB operands followed by RG (stroke) or rg (fill). With
        /// NoOp set, only the numbers are written and the caller supplies the operator. Black and
        /// white are written as short fixed forms.
        /// </summary>
        internal bool WriteColor2(uint color, bool IsForeground, bool NoOp)
        {
            byte Red, Green, Blue;
            Red = (byte)(color & 0xFFu);
            Green = (byte)((color >> 8) & 0xFFu);
            Blue = (byte)((color >> 16) & 0xFFu);

            string cmd = IsForeground ? "RG" : "rg";
			
            string s = "";
            PdfConverter.ClsPdfOut o = pPdf;

            if (NoOp) cmd = "";

            if (Red == 0 && Green == 0 && Blue == 0)
            {
                /* is black */
                s = string.Format("0 0 0 {0} ", cmd);
                WritePdfText(o, s, false);
            }
            else if (Red == 255 && Green == 255 && Blue == 255)
            {
                /* is white */
                s = string.Format("1 1 1 {0} ", cmd);
                WritePdfText(o, s, false);
            }
            else
            {
                if (Red == 0 || Red == 255)
                {
                    if (Red == 0) WritePdfText(o, "0.0 ", false);
                    else WritePdfText(o, "1.0 ", false);
                }
                else
                {
                    // A channel other than 0 or 255 is written as value/255, so 128 becomes about
                    // 0.502.
                    s = string.Format("{0} ", FloatToStr(Red / 255f));
                    WritePdfText(o, s, false);
                }

                if (Green == 0 || Green == 255)
                {
                    if (Green == 0) WritePdfText(o, "0.0 ", false);
                    else WritePdfText(o, "1.0 ", false);
                }
                else
                {
                    s = string.Format("{0} ", FloatToStr(Green / 255f));
                    WritePdfText(o, s, false);
                }

                if (Blue == 0 || Blue == 255)
                {
                    if (Blue == 0) WritePdfText(o, "0.0 ", false);
                    else WritePdfText(o, "1.0 ", false);
                }
                else
                {
                    s = string.Format("{0} ", FloatToStr(Blue / 255f));
                    WritePdfText(o, s, false);
                }

                s = string.Format("{0} ", cmd);
                WritePdfText(o, s, false);
            }

            return true;
        }

        internal bool UseEOFillMode()
        {
            // hMetaDC is refreshed before the query. ALTERNATE means even-odd filling; any other
            // mode gets a false result.
            hMetaDC = GetMetaDC();

            return Win32.GetPolyFillMode(hMetaDC) == ALTERNATE;
        }

        /// <summary>
        /// Returns the current brush with IsNullBrush set when nothing should be filled. Stock
        /// brush indexes map to fixed colours, then the handle table is tried, and otherwise the
        /// brush is read back from the device context.
        /// </summary>
        internal PdfConverter.LOGBRUSH GetLogBrush(out bool IsNullBrush)
        {
            PdfConverter.LOGBRUSH retBrush = default(PdfConverter.LOGBRUSH);
            PdfConverter.LOGBRUSH64 retBrush64 = default(PdfConverter.LOGBRUSH64);

            IsNullBrush = false;
            retBrush.lbStyle = BS_SOLID;

            if (CurBrushIdx == IDX_WHITE_BRUSH) retBrush.lbColor = 0x00FFFFFF;
            else if (CurBrushIdx == IDX_LTGRAY_BRUSH) retBrush.lbColor = 0x00C0C0C0;
            else if (CurBrushIdx == IDX_GRAY_BRUSH) retBrush.lbColor = 0x00808080;
            else if (CurBrushIdx == IDX_DKGRAY_BRUSH) retBrush.lbColor = 0x00A9A9A9;
            else if (CurBrushIdx == IDX_BLACK_BRUSH) retBrush.lbColor = 0x00000000;
            else if (CurBrushIdx == IDX_NULL_BRUSH)
            {
                retBrush.lbStyle = BS_NULL;
            }
            else if (CurBrushIdx < HandleTableSize && HandleTable[CurBrushIdx].InUse)
            {
                retBrush.lbStyle = HandleTable[CurBrushIdx].style;
                retBrush.lbColor = HandleTable[CurBrushIdx].color;
                retBrush.lbHatch = (int)HandleTable[CurBrushIdx].HatchStyle;
            }
            else
            {
                hMetaDC = GetMetaDC();
                /* select a stock brush to obtain the current one */
                IntPtr hbr = SelectObject(hMetaDC, Win32.GetStockObject(BLACK_BRUSH));
                IsNullBrush = hbr == Win32.GetStockObject(NULL_BRUSH);

                // The 64-bit LOGBRUSH layout is tried first; if GetObject does not return that
                // size, the 32-bit layout is read instead.
                int ret = Win32.GetObject(hbr, Marshal.SizeOf(retBrush64), out retBrush64);
                if (ret == Marshal.SizeOf(retBrush64))
                {
                    retBrush.lbStyle = retBrush64.lbStyle;
                    retBrush.lbColor = retBrush64.lbColor;
                    retBrush.lbHatch = (int)retBrush64.lbHatch;
                }
                else
                {
                    ret = Win32.GetObject(hbr, Marshal.SizeOf(retBrush), out retBrush);
                }
                SelectObject(hMetaDC, hbr);	/* restore */
            }

            if ((retBrush.lbStyle == BS_HOLLOW) || (retBrush.lbStyle == BS_NULL))
            {
                IsNullBrush = true;
            }

            // Any style other than solid, hatched or pattern brushes included, is reported as a
            // null brush, so only solid fills are drawn.
            if (retBrush.lbStyle != BS_SOLID)
            {
                IsNullBrush = true;
            }

            return retBrush;
        }

        internal PdfConverter.LOGPEN GetLogPen(out bool IsNullPen)
        {
            int defwidth = 0, defheight = 0;
            // Same as GetLogPen2 but discards the default width and height.
            return GetLogPen2(out IsNullPen, out defwidth, out defheight);
        }
    }
}
