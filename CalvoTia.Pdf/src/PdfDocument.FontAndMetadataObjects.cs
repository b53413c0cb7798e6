/*
 * Writes the PDF objects for one font (its embedded font program, ToUnicode CMap and CIDSet), as
 * well as embedded-file streams and the XMP metadata stream, all through the shared pPdf writer.
 * Most stream objects follow one order. First the body is composed while pPdf.StreamType is 2.
 * Then StreamType returns to 0 and BeginPdfObject yields the object number. Next the dictionary
 * with /Length is written, the body is encrypted with that number when encrypt is set, and
 * FlushPdfResource emits it. WriteFontObjects calls WriteCMapObject and WriteCIDSetObject, and
 * WriteMetaObject fans out through WriteMetaData to the per-element writers, which escape text
 * with EscapeXmlText. Object numbers of embedded font files and CMaps are stored back into
 * FontFile, so a later font sharing that file reuses them.
 */
#nullable disable
using System;
using System.Text;

namespace CalvoTia.Pdf
{
    public partial class PdfDocument : DrawingOperations
    {
        /// <summary>
        /// Writes every object for font[idx] and returns the object number of its /Type/Font
        /// dictionary, or -1 when CreateFontIndirect fails. A GDI font is selected into hDC to read
        /// metrics and widths, then deselected and deleted before returning. Non-Unicode fonts get
        /// a /Widths array, a FontDescriptor and a simple font dict. Unicode fonts get an optional
        /// embedded FontFile2 with its CMap, a FontDescriptor, a CIDFontType2 descendant and a
        /// Type0 font dict. Objects are written bottom-up, so each dictionary already knows the
        /// numbers it refers to.
        /// </summary>
        private unsafe int WriteFontObjects(int idx, IntPtr hDC)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int WObj = 0;

            // Mode single byte (1byte = 1charcter) is only supported.

            int WidthsPerLine = 30;
            int ch, Nwrite;
            // Widths are written only for codes 30 to 255, which must match /FirstChar 30 and
            // /LastChar 255 in the font dict; codes below 30 get no entry.
            int FirstCharIdx = 30;
            int WObjNbr = 0;
            int WidthsObj = 0;
            int CIDFontObjNbr = 0;
            int FontFileObjNbr = 0;
            int CMObjNbr = 0;
            int CIDSetObjNbr = 0;
            int ErrorFlag = 0;
            int FontFileIdx;

            DrawingOperations.LOGFONT LFont;
            DrawingOperations.TEXTMETRIC TM;
            IntPtr hFont, hfontOld;
            // Receives GetCharWidth results for codes 0 to 255; only indexes from FirstCharIdx up
            // are read.
            int[] abc = new int[256];
            // Largest width among codes 30 to 255, used as the FontBBox right edge for non-Unicode
            // fonts. It stays 0 for Unicode fonts, whose box uses UNICHAR_DEF_WIDTH instead.
            int wmax = 0;
            bool IsUnicode;
            // Starts true; it turns false only when SsDeflate reports no output, which switches
            // the font stream to ASCIIHex.
            bool DoFlate = true;

            // Becomes true only when this call must embed the font program, because its FontFile
            // entry has no object number yet.
            bool DoFont = false;
            string s, FStr;

            byte[] str = null;
            int strLen = 0;

            LFont = font[idx].lFont;
            IsUnicode = font[idx].IsUnicode;

            LFont.lfHeight = -1000; // 文字高さの基準を1000

            // Font
            LFont.lfWidth = 0;
            // Returns before anything is selected or written, so the caller gets no partial
            // objects.
            if ((hFont = CreateFontIndirect(ref LFont)) == IntPtr.Zero)
            {
                ErrorFlag = -1;
                return ErrorFlag;
            }

            // The previous font is kept so it can be reselected at the end; hFont can only be
            // deleted once it is no longer selected.
            hfontOld = SelectObject(hDC, hFont);
            DrawingOperations.Win32.GetTextMetrics(hDC, out TM);

            // Widths come back in the 1000-unit scale set by lfHeight, which is the glyph space a
            // PDF /Widths array uses.
            DrawingOperations.Win32.GetCharWidth(hDC, 0, 255, abc); // ASCII width
            if (!IsUnicode)
            {
                // CharWidth
                WidthsObj = BeginPdfObject();
                WritePdfText(pPdf, "[ ", false);

                // Nwrite counts entries per output line. A line break goes with the entry where
                // Nwrite reaches 30, and the counter restarts, so the first line holds 31 widths
                // (codes 30 to 60) and later lines hold 30.
                for (ch = FirstCharIdx, Nwrite = 0; ch < 256; ch++, Nwrite++)
                {
                    s = string.Format("{0} ", abc[ch]);
                    WritePdfText(pPdf, s, (Nwrite == WidthsPerLine) ? true : false);
                    if (Nwrite == WidthsPerLine) Nwrite = 0;

                    if (abc[ch] > wmax) wmax = abc[ch];
                }

                WritePdfText(pPdf, "] ", true);
                // Closes the Widths object; its number, WidthsObj, is referenced later from the
                // font dict.
                EndPdfObject();
            }

            // Buffer of 100 chars, so both the cleaned face name and its multibyte form must fit
            // in 100.
            char[] sLFont = new char[100];
            char ch2;
            int NameLen;

            // Copies the face name and drops spaces and the PDF delimiters ( ) [ ] < >, because
            // FStr is written after "/FontName/" and "/BaseFont/" as a PDF name, where those
            // characters would end the name. NameLen is the count of characters kept.
            for (ch = 0, NameLen = 0; ch < LFont.lfFaceName.Length; ch++, NameLen++)
            {
                ch2 = LFont.lfFaceName[ch];
                if (ch2 == ' ' || ch2 == '(' || ch2 == ')' || ch2 == '[' || ch2 == ']' || ch2 == '<' || ch2 == '>')
                {
                    // Undoes the loop header's NameLen++, so a dropped character takes no slot; "A
                    // B(C)" leaves "ABC" with NameLen 3.
                    NameLen--;
                }
                else
                {
                    sLFont[NameLen] = ch2;
                }
            }

            // ShiftJIS, Hangul, GB2312, Big5
            if (LFont.lfCharSet == 136 || LFont.lfCharSet == 134 ||
                LFont.lfCharSet == 129 || LFont.lfCharSet == 128)
            {
                int MultiCP = 0;
                byte[] MbsBuf = new byte[100];
                // MultiCP receives, through the out parameter, the code page used for the
                // conversion below.
                IsMbcsCharSet(LFont.lfCharSet, out MultiCP);
                // Re-encodes the cleaned name into at most 100 bytes of that code page, and each
                // byte is then stored as one char, so FStr carries the multibyte name byte for
                // byte. nWrite is the byte count; if nothing is written, NameLen becomes 0 and the
                // name is empty.
                int nWrite = (int)DrawingOperations.Win32.WideCharToMultiByte(
                    MultiCP, 0, sLFont, NameLen, MbsBuf,
                    100, IntPtr.Zero, IntPtr.Zero);
                for (ch = 0; ch < nWrite; ch++)
                    sLFont[ch] = (char)MbsBuf[ch];
                NameLen = nWrite;
            }
            FStr = new string(sLFont, 0, NameLen);

            if (IsUnicode == true && font[idx].FontFileIdx >= 0)
            {
                // Unicode fonts with a font file get a subset tag: "AAA" plus three letters giving
                // idx in base 26 (idx / 676, then (idx % 676) / 26, then idx % 26). For idx 27 the
                // digits are 0, 1, 1, giving "AAAABB+" before the name. From idx 17576 the first
                // computed letter passes 'Z'.
                string sCharset = "";
                int FidCM = idx;

                //prefix ABCDEF+Arial
                sCharset = "AAA";
                int cn;
                cn = FidCM / 676; // 26*26
                sCharset += new string((char)('A' + cn), 1);
                FidCM -= cn * 676;
                cn = FidCM / 26;
                sCharset += new string((char)('A' + cn), 1);
                FidCM -= cn * 26;
                sCharset += new string((char)('A' + FidCM), 1);
                sCharset += '+';
                sCharset += FStr;
                FStr = sCharset;
            }

            // Any weight above FW_REGULAR appends ",Bold" and a set lfItalic appends ",Italic", so
            // a bold italic face becomes "Name,Bold,Italic". The same FStr is used in the
            // descriptor, the CIDFont and the font dict.
            if (LFont.lfWeight > FW_REGULAR)
            {
                FStr += ",Bold";
            }

            if (True(LFont.lfItalic))
            {
                FStr += ",Italic";
            }

            // This software spports only CIDFontType2.
            DoFont = false;
            // Embedding happens only when the Unicode font's file entry still has a negative
            // ObjNbr. Otherwise FontFileObjNbr and CMObjNbr keep the numbers an earlier call
            // stored, and the font refers to those objects.
            if (IsUnicode == true && font[idx].FontFileIdx >= 0)
            {
                FontFileIdx = font[idx].FontFileIdx;
                FontFileObjNbr = FontFile[FontFileIdx].ObjNbr;
                CMObjNbr = FontFile[FontFileIdx].CMapObjNbr;

                if (FontFileObjNbr < 0)
                {
                    // CompressFontFile runs only for non-OpenType files and before FontDataSize
                    // and FontData are read, so str and strLen reflect its result.
                    if (FontFile[FontFileIdx].IsOpenType == false)
                    {
                        CompressFontFile(FontFileIdx);
                    }
                    strLen = FontFile[FontFileIdx].FontDataSize;
                    str = FontFile[FontFileIdx].FontData;
                    DoFont = true;
                }
            }

            if (DoFont == true)
            {
                int iMaxSendDatalen = 5000;
                int fileLen = 0;

                int iDatalen = 0;
                byte byData;
                string strFilter = "";

                FontFileIdx = font[idx].FontFileIdx;

                // With StreamType 2 the stream body is composed before its object is opened.
                // ResourceLen 0 starts an empty body and indents 8 applies to that text.
                pPdf.StreamType = 2;
                pPdf.ResourceLen = 0;
                pPdf.indents = 8;
                if (DoFlate == true)
                {
                    fileLen = 0;
                    // On success the compressed bytes are widened one per char into pResource, and
                    // ResourceLen becomes the compressed size; a zero length sends the data down
                    // the hex path.
                    byte[] tempByte = SsDeflate(str, strLen, out fileLen, false);
                    if (fileLen > 0)
                    {
                        pPdf.pResource = new char[fileLen]; //flate圧縮したサイズ取得
                        for (ch = 0; ch < fileLen; ch++)
                            pPdf.pResource[ch] = (char)tempByte[ch];

                        pPdf.ResourceLen = fileLen;
                        strFilter = "FlateDecode";
                    }
                    else
                    {
                        DoFlate = false;
                    }
                }

                if (DoFlate == false)
                {
                    // In the hex fallback each byte goes out as two hex digits, FlushPdfLine
                    // breaks the output every 5000 bytes, and the closing ">" is the
                    // ASCIIHexDecode end-of-data marker.
                    for (ch = 0; ch < strLen; ch++, iDatalen++)
                    {
                        if (iDatalen >= iMaxSendDatalen)
                        {
                            FlushPdfLine(pPdf);
                            iDatalen = 0;
                        }
                        byData = str[ch];
                        PutPdfHexChar(pPdf, (char)byData);
                    }
                    WritePdfText(pPdf, ">", true);

                    strFilter = "ASCIIHexDecode";
                }

                pPdf.StreamType = 0;
                pPdf.indents = 0;
                // The number is taken only after the body is ready, since /Length must be known.
                // It is stored in FontFile so later fonts sharing this file reuse it.
                FontFileObjNbr = BeginPdfObject();
                FontFile[FontFileIdx].ObjNbr = FontFileObjNbr;

                WritePdfText(pPdf, "<<", false);

                // /Length1 is strLen, the font program size before flate, while /Length is the
                // stream size passed through Encoder.AesLen.
                s = string.Format("/Filter /{0} /Length {1} /Length1 {2}",
                    strFilter,
                    Encoder.AesLen(pPdf.ResourceLen),
                    strLen);
                WritePdfText(pPdf, s, false);

                WritePdfText(pPdf, ">>", true);
                WritePdfTextCrLf(pPdf, "stream", true);
                pPdf.indents = 0;

                // Encryption must follow BeginPdfObject because EncryptString takes the object
                // number. With AES the buffer is first grown by 33 chars so the encrypted data has
                // room.
                if (this.encrypt == true && pPdf.ResourceLen > 0)
                {
                    if (UseAes == true) pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);

                    Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen,
                        FontFileObjNbr, 0);
                }

                FlushPdfResource(pPdf);
                WritePdfText(pPdf, "\r\nendstream", true);
                // The CMap follows the font stream. WriteCMapObject records its number in FontFile
                // and returns it for /ToUnicode.
                EndPdfObject();

                // write CMap
                CMObjNbr = WriteCMapObject(FontFileIdx, FStr);
            }

            // In PDF/A modes a CIDSet is written whenever the font has a file index, including
            // when an earlier call embedded the file.
            if ((PdfA == true || PdfA1b == true) && font[idx].FontFileIdx >= 0)
            {
                // write CIDSet
                CIDSetObjNbr = WriteCIDSetObject(font[idx].FontFileIdx);
            }

            // ##### write FontDescriptor font dictionary
            WObjNbr = BeginPdfObject();
            // The FontDescriptor's number, WObjNbr, is referenced from the CIDFont for Unicode
            // fonts and from the font dict otherwise.
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;

            WritePdfText(pPdf, "/Type/FontDescriptor", true);
            WritePdfText(pPdf, "/FontName/", false);
            WritePdfText(pPdf, FStr, true);

            if (CIDSetObjNbr > 0)
            {
                s = string.Format("/CIDSet {0} 0 R ", CIDSetObjNbr);
                WritePdfText(pPdf, s, true);
            }

            // CapHeight reuses tmAscent, and Descent is negated because GDI gives tmDescent as a
            // positive distance below the baseline.
            s = string.Format("/Ascent {0}/CapHeight {1}/Descent {2}",
                TM.tmAscent, TM.tmAscent, -TM.tmDescent);
            WritePdfText(pPdf, s, true);

            // write Flags
            ch = 0;
            // ch is reused as the /Flags bit set; an italic, non-symbolic, fixed-pitch font gives
            // 32 | 64 | 1 = 97.
            if (LFont.lfCharSet == SYMBOL_CHARSET)
                ch = ch | 4; // symbolic
            else
                ch = ch | 32; // non-symbolic

            if (True(TM.tmItalic))
                ch = ch | 64; // italic

            if ((TM.tmPitchAndFamily & 0xf) == 1)
                ch = ch | 1; // FixedPitch

            if ((TM.tmPitchAndFamily & 0xf0) == 0x40)
                ch = ch | 8; // Script
            s = string.Format("/Flags {0}", ch);
            WritePdfText(pPdf, s, true);

            // The box runs from 0 to UNICHAR_DEF_WIDTH for Unicode fonts and from 0 to wmax
            // otherwise, vertically from -tmDescent to tmAscent.
            if (IsUnicode == true)
            {
                s = string.Format("/FontBBox [{0} {1} {2} {3}]",
                    0,
                    -TM.tmDescent,
                    UNICHAR_DEF_WIDTH,
                    TM.tmAscent);
            }
            else
            {
                s = string.Format("/FontBBox [{0} {1} {2} {3}]",
                    0,
                    -TM.tmDescent,
                    wmax,
                    TM.tmAscent);
            }
            WritePdfText(pPdf, s, true);

            // ItalicAngle and StemV are written as 0 for every font, whatever its metrics.
            s = string.Format("/ItalicAngle {0}/StemV {1}", 0, 0);
            WritePdfText(pPdf, s, true);

            // /FontFile2 appears only when a font file object number is known, whether written in
            // this call or stored by an earlier one.
            if (FontFileObjNbr > 0)
            {
                s = string.Format("/FontFile2 {0} 0 R", FontFileObjNbr);
                WritePdfText(pPdf, s, true);
            }

            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            EndPdfObject();

            // ####### CIDFont dictionary for truetype
            if (IsUnicode == true)
            {
                // Descendant CIDFont of the Type0 font written below, which refers to it through
                // CIDFontObjNbr.
                CIDFontObjNbr = BeginPdfObject();
                WritePdfText(pPdf, "<<", true);
                pPdf.indents += 2;

                s = "/Type/Font/Subtype/" + "CIDFontType2";

                s += "/BaseFont/";
                s += FStr;

                // With /CIDToGIDMap/Identity each CID is taken directly as a glyph index of the
                // embedded font program.
                s += "/CIDToGIDMap/Identity";
                WritePdfText(pPdf, s, true);

                WritePdfText(pPdf, "/CIDSystemInfo <</Registry ", false);
                // WritePdfString is given CIDFontObjNbr, the number of the object being written,
                // for each string inside it.
                WritePdfString("Adobe", true, CIDFontObjNbr);

                WritePdfText(pPdf, "/Ordering ", false);
                WritePdfString("Identity", true, CIDFontObjNbr);
                WritePdfText(pPdf, " /Supplement 0>> ", true);

                // Description Dict
                s = string.Format("/FontDescriptor {0} 0 R", WObjNbr);
                WritePdfText(pPdf, s, true);

                // /W ( widht )
                int maxuniendidx;
                int[] pgwidth = null;
                ushort[] pgid = null;

                FontFileIdx = font[idx].FontFileIdx;
                int i;

                // Without a font file maxuniendidx is 0, so the /W loop writes nothing and only
                // /DW 1100 applies.
                maxuniendidx = FontFileIdx >= 0 ? FontFile[FontFileIdx].TotalGlyphs : 0;
                pgid = FontFileIdx >= 0 ? FontFile[FontFileIdx].glyph : null;

                WritePdfText(pPdf, "/DW 1100", false);
                WritePdfText(pPdf, "/W[", false);

                // pgwidth has TotalGlyphs + 1 slots and is filled by GetGlyphWidth for the codes
                // listed in pgid.
                pgwidth = new int[maxuniendidx + 1];
                if (FontFileIdx >= 0)
                    GetGlyphWidth(FontFileIdx, pgid, maxuniendidx, pgwidth, false); // Horizontal
                for (i = 0; i < maxuniendidx; i++)
                {
                    // Each /W entry is "cid [w]", with cid taken from glyph[i] and the raw width
                    // scaled by UNICHAR_DEF_WIDTH / 2048 through MulDiv; a raw width of 1024
                    // becomes half of UNICHAR_DEF_WIDTH.
                    s = string.Format("{0} [{1}] ", pgid[i],
                        MulDiv(pgwidth[i], UNICHAR_DEF_WIDTH, 2048));

                    WritePdfText(pPdf, s, false);
                }

                WritePdfText(pPdf, "]", true);

                pPdf.indents -= 2;
                WritePdfText(pPdf, ">>", true);
                EndPdfObject();
            }

            // ####### font dict
            WObj = BeginPdfObject();
            // Top-level font dictionary; its number, WObj, is what the method returns.
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;

            // Subtype     
            s = "/Type/Font/Subtype/";
            if (IsUnicode == true)
            {
                s += "Type0";
            }
            else if (True(TM.tmPitchAndFamily & 0xf & 0x04))
            {
                s += "TrueType";
            }
            else
            {
                s += "Type1";
            }

            // /BaseFont ( PostScript name of font )
            s += "/BaseFont/";
            s += FStr;

            s += "/Encoding";
            // Unicode fonts use Identity-H, two-byte codes mapped straight to CIDs; simple fonts
            // use WinAnsiEncoding.
            s += (IsUnicode == false ? "/WinAnsiEncoding" : "/Identity-H");
            WritePdfText(pPdf, s, true);

            // /DescendantFonts
            if (IsUnicode == true)
            {
                // Points at the CIDFont written above. /ToUnicode is added only when a CMap number
                // is known, so a Unicode font without a font file has none.
                s = string.Format("/DescendantFonts [{0} 0 R]", CIDFontObjNbr);
                WritePdfText(pPdf, s, true);

                // /ToUnicode
                if (CMObjNbr > 0)
                {
                    s = string.Format("/ToUnicode {0} 0 R", CMObjNbr);
                    WritePdfText(pPdf, s, true);
                }
            }
            else
            {
                // These bounds must agree with the Widths object: 226 widths for codes 30 to 255.
                s = string.Format("/FirstChar {0}" + "/LastChar {1}", FirstCharIdx, 255);
                WritePdfText(pPdf, s, true);

                s = string.Format("/Widths {0} 0 R", WidthsObj);
                WritePdfText(pPdf, s, true);

                s = string.Format("/FontDescriptor {0} 0 R", WObjNbr);
                WritePdfText(pPdf, s, true);
            }

            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            EndPdfObject();

            // Reselects the previous font first, because a GDI object still selected into a DC
            // cannot be deleted.
            SelectObject(hDC, hfontOld);
            DeleteObject(hFont);

            return WObj;
        }

        /// <summary>
        /// Builds the ToUnicode CMap for FontFile[FontFileIdx] and returns its object number, also
        /// stored in CMapObjNbr. FontName is used as Registry, Ordering and CMapName. The CMap text
        /// is composed into pPdf's buffer, then deflated, wrapped in an object and encrypted when
        /// encrypt is set.
        /// </summary>
        private int WriteCMapObject(int FontFileIdx, string FontName)  // Unicode変換用
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int CMapObj = 0;

            int i, hi, n;
            bool enc = true;

            // enc already starts true, so the CMap is deflated whether or not encrypt is set; only
            // a zero deflate result leaves it uncompressed.
            if (this.encrypt == true) enc = true;

            pPdf.StreamType = 2;
            pPdf.ResourceLen = 0;
            pPdf.indents = 8;
            WritePdfText(pPdf, "/CIDInit /ProcSet findresource begin", true);
            WritePdfText(pPdf, "12 dict begin", true);
            WritePdfText(pPdf, "begincmap", true);

            // CIDSystemInfo
            WritePdfText(pPdf, "/CIDSystemInfo", true);

            // Registry(Original)    
            string s;
            s = string.Format("<< /Registry ({0}) /Ordering ({1}) /Supplement 0 >> def", FontName, FontName);
            WritePdfText(pPdf, s, true);

            s = string.Format("/CMapName /{0} def", FontName);
            WritePdfText(pPdf, s, true);

            WritePdfText(pPdf, "/CMapType 2 def", true);

            WritePdfText(pPdf, "1 begincodespacerange", true);
            // A codespace of <0000> to <FFFF> declares two-byte codes, matching the Identity-H
            // encoding of the font dict.
            WritePdfText(pPdf, "<0000> <FFFF>", true);
            WritePdfText(pPdf, "endcodespacerange", true);

            // BF char
            int head;
            int ncount;
            // bfchar entries go out in blocks of at most 100, with head = TotalGlyphs / 100 + 1.
            // For 250 glyphs that is three blocks of 100, 100 and 50; for an exact multiple such
            // as 200, the last block has count 0.
            head = FontFile[FontFileIdx].TotalGlyphs / 100 + 1;
            for (hi = 0; hi < head; hi++)
            {
                ncount = hi * 100;
                n = (hi + 1) * 100;
                if (n > FontFile[FontFileIdx].TotalGlyphs) n = FontFile[FontFileIdx].TotalGlyphs;

                s = string.Format("{0} beginbfchar", n - ncount);
                WritePdfText(pPdf, s, true);

                for (i = ncount; i < n; i++)
                {
                    ushort u;
                    // The source code is glyph[i] as four hex digits, high byte first; 0x4E2D is
                    // written as <4E2D>.
                    u = FontFile[FontFileIdx].glyph[i];
                    WritePdfText(pPdf, "<", false);
                    PutPdfHexChar(pPdf, (char)(u >> 8));
                    PutPdfHexChar(pPdf, (char)(u & 0xff));
                    WritePdfText(pPdf, "> <", false);

                    // The destination is MapChar1, followed by MapChar2 and MapChar3 each when
                    // nonzero, so one code can map to up to three UTF-16 units; zero entries are
                    // skipped.
                    u = FontFile[FontFileIdx].MapChar1[i];
                    PutPdfHexChar(pPdf, (char)(u >> 8));
                    PutPdfHexChar(pPdf, (char)(u & 0xff));
                    u = FontFile[FontFileIdx].MapChar2[i];
                    if (u != 0)
                    {
                        PutPdfHexChar(pPdf, (char)(u >> 8));
                        PutPdfHexChar(pPdf, (char)(u & 0xff));
                    }
                    u = FontFile[FontFileIdx].MapChar3[i];
                    if (u != 0)
                    {
                        PutPdfHexChar(pPdf, (char)(u >> 8));
                        PutPdfHexChar(pPdf, (char)(u & 0xff));
                    }
                    WritePdfText(pPdf, ">", true);
                }
                WritePdfText(pPdf, "endbfchar", true);
            }

            WritePdfText(pPdf, "endcmap", true);
            // Registers the CMap resource, and the two "end" lines close the two begin blocks
            // opened at the top.
            WritePdfText(pPdf, "CMapName currentdict /CMap defineresource pop", true);
            WritePdfText(pPdf, "end", true);
            WritePdfText(pPdf, "end", true);

            pPdf.StreamType = 0;
            pPdf.indents = 0;
            // The object number is taken after the text is complete and stored in FontFile before
            // compression.
            CMapObj = BeginPdfObject();
            FontFile[FontFileIdx].CMapObjNbr = CMapObj;

            // Length
            s = "";

            if (enc == true)
            {
                n = 0;
                // On success pResource is replaced by the deflated chars and /Filter /FlateDecode
                // is added; otherwise the text stays as is with only /Length.
                char[] str = SsDeflate(pPdf.pResource, pPdf.ResourceLen, out n, false);
                if (n > 0)
                {
                    pPdf.pResource = str;
                    pPdf.ResourceLen = n;
                    s = string.Format("<</Filter /FlateDecode /Length {0}>>", Encoder.AesLen(pPdf.ResourceLen));
                }
                else
                {
                    enc = false;
                }
            }

            if (enc == false)
            {
                s = string.Format("<</Length {0}>>", Encoder.AesLen(pPdf.ResourceLen));
            }

            WritePdfTextCrLf(pPdf, s, true);
            WritePdfTextCrLf(pPdf, "stream", true);
            pPdf.indents = 0;

            // Encryption is keyed by CMapObj, the number just allocated, and AES first grows the
            // buffer by 33.
            if (this.encrypt == true && pPdf.ResourceLen > 0)
            {
                if (UseAes == true) pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);

                Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, CMapObj, 0);
            }

            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();
            return CMapObj;
        }

        /// <summary>
        /// Writes a CIDSet bitmap stream for FontFile[FontFileIdx] and returns its object number,
        /// which WriteFontObjects puts in the FontDescriptor. Bit n, counted from the most
        /// significant bit of byte 0, marks CID n as present.
        /// </summary>
        private int WriteCIDSetObject(int FontFileIdx)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int WriteObj;
            int i = 0;
            int n;
            int maxuniendidx, nglyphs;
            bool enc = true;

            char byData;
            string s;
            string strFilter = "";
            byte[] FontData = null;

            if (this.encrypt == true) enc = true;

            int datacount;
            // fontfileから、maxuniendidxを得る
            nglyphs = FontFile[FontFileIdx].TotalGlyphs;
            maxuniendidx = 0;
            for (i = 0; i < nglyphs; i++)
                if (FontFile[FontFileIdx].glyph[i] > maxuniendidx)
                    maxuniendidx = FontFile[FontFileIdx].glyph[i];

            // Covers CIDs 0 through the largest code plus a spare byte; a largest CID of 17 gives
            // 18 / 8 + 1 = 3 bytes.
            datacount = (maxuniendidx + 1) / 8 + 1;
            FontData = new byte[datacount];
            for (i = 0; i < datacount; i++)
                FontData[i] = 0;

            int oct, bit;
            // With PdfA3 every CID from 0 to the largest is marked; otherwise only the CIDs in
            // glyph are. CID 10 sets 0x80 >> 2 = 0x20 in byte 1.
            if (PdfA3 == true)
            {
                for (i = 0; i <= maxuniendidx; i++)
                {
                    oct = i;
                    oct = oct / 8;
                    bit = i % 8;
                    FontData[oct] |= (byte)(0x80 >> bit);
                }
            }
            else
            {
                for (i = 0; i < nglyphs; i++)
                {
                    oct = FontFile[FontFileIdx].glyph[i];
                    oct = oct / 8;
                    bit = FontFile[FontFileIdx].glyph[i] % 8;
                    FontData[oct] |= (byte)(0x80 >> bit);
                }
            }

            pPdf.StreamType = 2;
            pPdf.ResourceLen = 0;
            pPdf.indents = 8;

            if (enc == true)
            {
                n = 0;
                // Flate is tried first, since enc starts true; a zero result switches to hex.
                byte[] str = SsDeflate(FontData, datacount, out n, false);
 
                if (n > 0)
                {
                    pPdf.pResource = new char[n];
                    for (i = 0; i < n; i++)
                        pPdf.pResource[i] = (char)str[i];
                    pPdf.ResourceLen = n;
                    strFilter = "FlateDecode";
                }
                else
                {
                    enc = false;
                }
            }

            if (enc == false)
            {
                // The hex fallback matches the font stream's: two digits per byte, a line flush
                // every 5000 bytes, and ">" as end marker.
                int iMaxSendDatalen = 5000;
                n = 0;
                for (i = 0; i < datacount; i++, n++)
                {
                    if (n >= iMaxSendDatalen)
                    {
                        FlushPdfLine(pPdf);
                        n = 0;
                    }
                    byData = (char)FontData[i];
                    PutPdfHexChar(pPdf, byData);
                }
                WritePdfText(pPdf, ">", true);
                strFilter = "ASCIIHexDecode";
            }

            pPdf.StreamType = 0;
            pPdf.indents = 0;

            // The object is opened only after the body and its length are final, and its number
            // keys the encryption below.
            WriteObj = BeginPdfObject();

            WritePdfText(pPdf, "<<", false);

            s = string.Format("/Filter /{0} /Length {1}",
                                   strFilter, Encoder.AesLen(pPdf.ResourceLen));
            WritePdfText(pPdf, s, false);
            WritePdfText(pPdf, ">>", true);
            WritePdfTextCrLf(pPdf, "stream", true);
            pPdf.indents = 0;

            if (this.encrypt == true && pPdf.ResourceLen > 0)
            {
                if (UseAes == true) pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);

                Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, WriteObj, 0);
            }

            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();

            return WriteObj;
        }

        /// <summary>
        /// Writes EmbedFile[idx] as an /EmbeddedFile stream followed by a /Filespec dictionary
        /// pointing to it. It stores both numbers in EmbedFile[idx] and returns the data stream's
        /// number. Here the dictionary is written first and the body follows through PdfOut,
        /// instead of being composed in pPdf's resource buffer.
        /// </summary>
        private int WriteEmbedFileData(int idx)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int dataObj = 0;

            int fileObj;

            string str;
            string ptr;
            int i;
            int length = 0;
            bool enc = false;
            byte[] pdata = null;

            // Flate is applied only when encrypt is set; otherwise the file data goes out as
            // stored.
            if (this.encrypt == true) enc = true;

            pPdf.StreamType = 0;
            pPdf.indents = 0;

            dataObj = BeginPdfObject();

            EmbedFile[idx].DataObj = dataObj;

            str = "";
            if (enc == true)
            {
                length = 0;
                // length becomes the deflated size; zero falls back to the raw bytes.
                pdata = SsDeflate(EmbedFile[idx].pData, EmbedFile[idx].pData.Length, out length, false);
                if (length > 0)
                    str = string.Format("<</Filter /FlateDecode /Length {0} ", Encoder.AesLen(length));
                else
                    enc = false;
            }

            if (enc == false)
            {
                length = EmbedFile[idx].pData.Length;
                pdata = EmbedFile[idx].pData;
                str = string.Format("<</Length {0} ", Encoder.AesLen(length));
            }

           
            // A MimeType becomes the /Subtype name with "/" written as #2F, the PDF name escape,
            // so "text/plain" gives /text#2Fplain. Without a MimeType, ".xml", ".png" or ".jpg"
            // found anywhere in the lower-cased file name picks the subtype, and any other name
            // gets none.
            if (EmbedFile[idx].MimeType != null && EmbedFile[idx].MimeType.Length > 0)
            {
                string fStr;
                fStr = EmbedFile[idx].MimeType.Replace("/", "#2F");
                str = str.Substring(0, str.Length) + "/Subtype /" + fStr + " ";
            }
            else
            {
                ptr = EmbedFile[idx].FileName.ToLower();
                if (ptr.IndexOf(".xml") >= 0)
                    str = str + "/Subtype /text#2Fxml ";
                else if (ptr.IndexOf(".png") >= 0)
                    str = str + "/Subtype /image#2Fpng ";
                else if (ptr.IndexOf(".jpg") >= 0)
                    str = str + "/Subtype /image#2Fjpg ";
            }

            str = str + "/Type /EmbeddedFile /Params <</ModDate (";
            ptr = GetDate("", true);
            str = str + ptr;
            str = str + ")>> >>";
            WritePdfTextCrLf(pPdf, str, true);
            WritePdfTextCrLf(pPdf, "stream", true);

            pPdf.indents = 0;

            // EncryptString works on pdata and updates length by ref, keyed by dataObj; AES first
            // grows the buffer by 33.
            if (this.encrypt == true && length > 0)
            {
                if (UseAes == true) pdata = ReAlloc(pdata, length + 32 + 1);

                Encoder.EncryptString(pdata, ref length, dataObj, 0);
            }

            // Bytes are widened one per char for PdfOut, using the length as changed by
            // encryption.
            char[] fileData = new char[length];
            for (i = 0; i < length; i++)
                fileData[i] = (char)pdata[i];

            PdfOut(pPdf, fileData, length);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();

            // The Filespec follows the data stream so its /EF entry can refer to dataObj under
            // both /F and /UF.
            fileObj = BeginPdfObject();
            EmbedFile[idx].FileSpecObj = fileObj;

            WritePdfText(pPdf, "<<", false);
            // The file name is written twice, as /F through WritePdfDict and as /UF through
            // WritePdfDictU, each given fileObj.
            WritePdfDict("F", EmbedFile[idx].FileName, 0, true, fileObj);

            FlushPdfLine(pPdf);

            WritePdfText(pPdf, "/Type /Filespec ", true);

            WritePdfText(pPdf, "/EF << ", true);
            str = string.Format("/F {0} 0 R", dataObj);
            WritePdfText(pPdf, str, true);
            str = string.Format("/UF {0} 0 R", dataObj);
            WritePdfText(pPdf, str, true);
            WritePdfText(pPdf, ">>", true);

            // Every embedded file is marked /AFRelationship /Alternative.
            WritePdfText(pPdf, "/AFRelationship /Alternative ", true);
            WritePdfDictU("UF", EmbedFile[idx].FileName, 0, true, fileObj);

            FlushPdfLine(pPdf);
            WritePdfDict("Desc", EmbedFile[idx].desc, 0, true, fileObj);

            FlushPdfLine(pPdf);

            WritePdfText(pPdf, ">>", true);
            EndPdfObject();

            return dataObj;
        }

        /// <summary>
        /// Builds an XMP packet as a /Type/Metadata /Subtype/XML stream and returns its object
        /// number. The packet is composed while StreamType is 2, then deflated only when encrypt is
        /// set, and then wrapped in an object and encrypted with that object's number.
        /// </summary>
        private int WriteMetaObject(string author, string producer, string title,
                        string subject, string keywords, string date, string ModDate)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int metadata = 0;
            int version = 0;
            bool enc = false;

            if (this.encrypt == true) enc = true;

            pPdf.StreamType = 2;
            pPdf.ResourceLen = 0;
            pPdf.indents = 0;

            string s;
            // The begin attribute holds the three UTF-8 byte-order-mark bytes as chars, which
            // WritePdfText writes into the packet.
            s = string.Format("<?xpacket begin='{0}{1}{2}' id='W5M0MpCehiHzreSzNTczkc9d'?>",
                '\xEF', '\xBB', '\xBF');
            WritePdfText(pPdf, s, true);

            WritePdfText(pPdf, "  <x:xmpmeta x:xmptk='3.1-701' xmlns:x='adobe:ns:meta/'>", true);
            WritePdfText(pPdf, "    <rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>", true);

            WritePdfText(pPdf, "      <rdf:Description rdf:about='' " +
                            "xmlns:xmp='http://ns.adobe.com/xap/1.0/'>", true);
            WriteMetaData("xmp", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);

            WritePdfText(pPdf, "      <rdf:Description rdf:about='' " +
                              "xmlns:dc='http://purl.org/dc/elements/1.1/'>", true);
            WriteMetaData("dc", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);

            WritePdfText(pPdf, "      <rdf:Description rdf:about='' " +
                              "xmlns:pdf='http://ns.adobe.com/pdf/1.3/'>", true);
            WriteMetaData("pdf", author, producer, title, subject, keywords, date, ModDate);
            WritePdfText(pPdf, "      </rdf:Description>", true);

            // Exactly one identification block is written: pdfuaid when PdfUA is set, pdfaid
            // otherwise.
            if (PdfUA == true)
            {
                WritePdfText(pPdf, "     <rdf:Description rdf:about='' " +
                    "xmlns:pdfuaid='http://www.aiim.org/pdfua/ns/id/'>", true);
                WriteMetaData("pdfuaid", author, producer, title, subject, keywords, date, ModDate);
                WritePdfText(pPdf, "      </rdf:Description>", true);
            }
            else
            {
                WritePdfText(pPdf, "     <rdf:Description rdf:about='' " +
                  "xmlns:pdfaid='http://www.aiim.org/pdfa/ns/id/'>", true);
                WriteMetaData("pdfaid", author, producer, title, subject, keywords, date, ModDate);
                WritePdfText(pPdf, "      </rdf:Description>", true);
            }

            WritePdfText(pPdf, "    </rdf:RDF>", true);
            WritePdfText(pPdf, "  </x:xmpmeta>", true);
            // Ten lines of 100 spaces pad the packet ahead of end='w', the XMP marker for a
            // writable packet, so it can be edited in place.
            s = string.Format("{0}", new string(' ', 100));
            for (int i=0;i<10;i++)
                WritePdfText(pPdf, s, true);

            WritePdfText(pPdf, "<?xpacket end='w'?>", true);

            pPdf.StreamType = 0;
            pPdf.indents = 0;
            metadata = BeginPdfObject();

            pPdf.indents = 0;

            s = "";
            if (enc == true)
            {
                version = 0;
                // version receives the deflated length here; zero keeps the uncompressed packet.
                char[] str = SsDeflate(pPdf.pResource, pPdf.ResourceLen, out version, false);

                if (version > 0)
                {
                    pPdf.pResource = str;
                    pPdf.ResourceLen = version;
                    s = string.Format("<</Filter /FlateDecode /Length {0}", Encoder.AesLen(pPdf.ResourceLen));
                }
                else
                {
                    enc = false;
                }
            }

            if (enc == false)
            {
                s = string.Format("<</Length {0}", Encoder.AesLen(pPdf.ResourceLen));
            }

            WritePdfText(pPdf, s, false);
            WritePdfText(pPdf, "/Subtype/XML/Type/Metadata>>", true);
            WritePdfTextCrLf(pPdf, "stream", true);
            pPdf.indents = 0;

            if (this.encrypt == true && pPdf.ResourceLen > 0)
            {
                if (UseAes == true) pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);

                Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, metadata, 0);
            }

            FlushPdfResource(pPdf);
            WritePdfText(pPdf, "\r\nendstream", true);
            EndPdfObject();

            return metadata;
        }

        /// <summary>
        /// Writes the elements for one XMP namespace, picked by strcmpi returning 0. In the pdf and
        /// dc branches null inputs become empty strings, so those elements are always present. It
        /// returns true on every path.
        /// </summary>
        private bool WriteMetaData(string NameSpace,
            string author, string producer, string title,
            string subject, string keywords, string date, string ModDate)
        {
            if (strcmpi(NameSpace, "pdf") == 0)
            {
                WriteOneMetaData(NameSpace, "Keywords", keywords != null ? keywords : "");
                WriteOneMetaData(NameSpace, "Producer", producer != null ? producer : "");
            }
            else if (strcmpi(NameSpace, "xmp") == 0)
            {
                WriteOneMetaData(NameSpace, "CreatorTool", "CalvoTia, Inc.");
                // Both dates go through GetDate with false, unlike the true passed for the
                // embedded-file ModDate.
                WriteOneMetaData(NameSpace, "ModifyDate", GetDate(ModDate, false));
                WriteOneMetaData(NameSpace, "CreateDate", GetDate(date, false)); //作成日
            }
            else if (strcmpi(NameSpace, "dc") == 0)
            {
                WriteOneMetaData(NameSpace, "format", "application/pdf");//MIMEタイプ

                WriteOneMetaDataLevel3("rdf", "dc:creator", "rdf:Seq", "li", author != null ? author : "", "");
                WriteOneMetaDataLevel3("rdf", "dc:title", "rdf:Alt", "li", title != null ? title : "", " xml:lang='x-default'");
                WriteOneMetaDataLevel3("rdf", "dc:description", "rdf:Alt", "li", subject != null ? subject : "", " xml:lang='x-default'");
            }
            else if (strcmpi(NameSpace, "pdfuaid") == 0) //PDF/UA-1
            {
                WriteOneMetaData(NameSpace, "part", "1");
            }
            else if (strcmpi(NameSpace, "pdfaid") == 0)
            {
                // part is 3 when PdfA3 is set and 1 otherwise; conformance is A when PdfA or PdfA3
                // is set, else B. So PdfA1b alone yields part 1, conformance B.
                WriteOneMetaData(NameSpace, "part", this.PdfA3 == true ? "3" : "1");

                WriteOneMetaData(NameSpace, "conformance",
                    (this.PdfA == true || this.PdfA3==true) == true ? "A" : "B");
            }
            else
            {
                // In this branch each element is written only when its value is non-null.
                if (author != null) WriteOneMetaData(NameSpace, "Author", author);
                if (title != null) WriteOneMetaData(NameSpace, "Title", title);  //タイトル
                if (subject != null) WriteOneMetaData(NameSpace, "Subject", subject);  //SUBJECT
                if (producer != null) WriteOneMetaData(NameSpace, "Producer", producer);  //書類を作成するのに使用したプロダクト
                if (keywords != null) WriteOneMetaData(NameSpace, "Keywords", keywords);  //書類を検索する際に使用するキーワード
                if (date != null) WriteOneMetaData(NameSpace, "CreationDate", date);  //作成日
                if (ModDate != null) WriteOneMetaData(NameSpace, "ModDate", ModDate);
                WriteOneMetaData(NameSpace, "Creator", "CalvoTia, Inc.");  //書類を作成する際に使用したアプリケーション
            }

            return true;
        }

        /// <summary>
        /// Writes one element indented by eight spaces; ("pdf", "Producer", "A&amp;B") gives
        /// &lt;pdf:Producer&gt;A&amp;amp;B&lt;/pdf:Producer&gt;.
        /// </summary>
        private bool WriteOneMetaData(string NameSpace, string name, string val)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            string s;
            s = string.Format("        <{0}:{1}>{2}</{3}:{4}>",
                NameSpace, name, EscapeXmlText(val), NameSpace, name);

            WritePdfText(pPdf, s, true);
            return true;
        }

        /// <summary>
        /// Writes a three-level element, for example ("rdf", "dc:title", "rdf:Alt", "li", "T", "
        /// xml:lang='x-default'"). That gives dc:title wrapping rdf:Alt, which wraps &lt;rdf:li
        /// xml:lang='x-default'&gt;T&lt;/rdf:li&gt;; only val is escaped.
        /// </summary>
        private bool WriteOneMetaDataLevel3(string NameSpace, string NameLevel1,
            string NameLevel2, string name, string val, string lang)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            string s;

            s = string.Format("{0}<{1}>", "        ", NameLevel1);
            WritePdfText(pPdf, s, true);
            s = string.Format("{0}<{1}>", "          ", NameLevel2);
            WritePdfText(pPdf, s, true);
            s = string.Format("            <{0}:{1}{2}>{3}</{4}:{5}>",
                NameSpace, name, lang, EscapeXmlText(val), NameSpace, name);
            WritePdfText(pPdf, s, true);
            s = string.Format("{0}</{1}>", "          ", NameLevel2);
            WritePdfText(pPdf, s, true);
            s = string.Format("{0}</{1}>", "        ", NameLevel1);
            WritePdfText(pPdf, s, true);

            return true;
        }

        /// <summary>
        /// Replaces &amp;, &lt;, &gt; and " with entities one input character at a time, so
        /// "a&lt;b" becomes "a&amp;lt;b" and an existing "&amp;amp;" becomes "&amp;amp;amp;".
        /// Apostrophes pass through, and a null InText throws when Length is read.
        /// </summary>
        private string EscapeXmlText(string InText)
        {
            int i, outLen;
            string OutText = "";

            outLen = InText.Length;
            for (i = 0; i < outLen; i++)
            {
                if (InText[i] == '&')
                    OutText = OutText + "&amp;";
                else if (InText[i] == '<')
                    OutText = OutText + "&lt;";
                else if (InText[i] == '>')
                    OutText = OutText + "&gt;";
                else if (InText[i] == '"')
                    OutText = OutText + "&quot;";
                else
                    OutText = OutText + InText[i];
            }

            return OutText;
        }
    }
}
