using System;
using System.IO;
using System.Text;

namespace CalvoTia.Pdf
{

    internal class PdfDocumentWriter : DrawingOperations
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentWriter" /> class.
        /// </summary>
        /// <param name="Pdn">The PDF document.</param>
        internal PdfDocumentWriter(PdfDocument Pdn) : base(Pdn)
        {
        }

        /// <summary>
        /// Starts a new PDF document and writes its header.
        /// </summary>
        internal bool PdfNewDoc()
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;

            // The four characters after '%' are all above 127. PdfOut writes each character as one
            // byte, so this comment line carries high bytes that mark the file as binary, as the
            // PDF header convention expects.
            String MagicHeader = "%" + (char)0xe2 + (char)0xe3 + (char)0xcf + (char)0xd3;

            // With caching off, the file is recreated from scratch. If it cannot be opened, output
            // falls back to the in-memory cache instead of failing.
            if (!Context.PropDoCaching)
            {
                if (File.Exists(Context.OutFile)) File.Delete(Context.OutFile);
                try
                {
                    FileStream f = new FileStream(Context.OutFile, FileMode.CreateNew);
                    pPdf.oFile = new BinaryWriter(f);
                }
                catch (System.Exception)
                {
                    Context.PropDoCaching = true;
                }
            }
            if (Context.PropDoCaching)
            {
                // The cache starts at UNICHAR_DEF_WIDTH characters and grows in PdfOut as needed.
                pPdf.BufLen = UNICHAR_DEF_WIDTH;
                pPdf.buf = new char[pPdf.BufLen];
            }
            // BufIndex counts characters passed to PdfOut in both file and cache mode, so it
            // serves as the byte offset recorded for each object.
            pPdf.BufIndex = 0;

            // The AES branch writes a 1.6 header; every other document is declared as 1.4.
            if (Context.UseAes)
                WritePdfText(pPdf, "%PDF-1.6", true);
            else
                WritePdfText(pPdf, "%PDF-1.4", true);

            WritePdfText(pPdf, MagicHeader, true);

            if (True(Context.PropBinaryHint))
            {
                String Str = "";
                // The modulo keeps every character in 128..255, so each one is written as a single
                // high byte whatever MAX_EXT_FONTS is.
                for (int i = 0; i < MAX_EXT_FONTS; i++) Str += (char)(128 + (i % 128));
                WritePdfText(pPdf, Str, true);
            }
            return true;
        }

        /// <summary>
        /// Begins a new PDF object with the next object number.
        /// </summary>
        internal int BeginPdfObject()
        {
            return BeginPdfObject2(-1);
        }

        /// <summary>
        /// Begins a PDF object with the given object number, or the next one when negative.
        /// </summary>
        /// <param name="obj">The object.</param>
        internal int BeginPdfObject2(int obj)
        {
            String ObjStr;
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            if (obj < 0)
            {
                // Object numbers are 1-based; slot obj of pObjectLoc holds the offset of object
                // obj + 1.
                obj = pPdf.TotalObjects;
                if (pPdf.TotalObjects + 1 >= pPdf.MaxObjects)
                {
                    // The table grows by a quarter, e.g. 40 to 50. When that gains nothing, as
                    // from 0 or 3, it becomes TotalObjects + 50 instead, so there is always room
                    // for the next slot.
                    pPdf.MaxObjects = (pPdf.MaxObjects * 5) / 4;
                    if (pPdf.MaxObjects <= pPdf.TotalObjects + 1) pPdf.MaxObjects = pPdf.TotalObjects + 50;
                    if (pPdf.pObjectLoc == null)
                        pPdf.pObjectLoc = new int[pPdf.MaxObjects];
                    else
                        pPdf.pObjectLoc = ReAlloc(pPdf.pObjectLoc, pPdf.MaxObjects);
                }
                // The offset is taken from BufIndex, which counts only characters already passed
                // to PdfOut. Text still in the line buffer is not included.
                pPdf.pObjectLoc[obj] = pPdf.BufIndex;
                pPdf.TotalObjects++;
            }
            else
            {
                // A given obj is already a 1-based number, so its slot must exist. TotalObjects
                // stays unchanged, and the slot is overwritten with the current offset.
                obj--;
                pPdf.pObjectLoc[obj] = pPdf.BufIndex;
            }
            ObjStr = String.Format("{0} 0 obj", obj + 1);

            WritePdfText(pPdf, ObjStr, true);
            // Each nesting level adds two spaces, applied only at the start of a line in
            // WritePdfText2.
            pPdf.indents += 2;
            return obj + 1;
        }

        /// <summary>
        /// Ends the current PDF object.
        /// </summary>
        internal int EndPdfObject()
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            // The pending line is flushed before outdenting, so it keeps the inner indentation and
            // "endobj" starts on its own line.
            FlushPdfLine(pPdf);
            pPdf.indents -= 2;
            WritePdfText(pPdf, "endobj", true);
            return pPdf.TotalObjects;
        }

        /// <summary>
        /// Begins a PDF dictionary.
        /// </summary>
        internal bool BeginPdfDict()
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            WritePdfText(pPdf, "<<", true);
            pPdf.indents += 2;
            return true;
        }

        /// <summary>
        /// Ends a PDF dictionary.
        /// </summary>
        internal bool EndPdfDict()
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            // The flush comes first for the same reason as in EndPdfObject: ">>" must start a
            // fresh line at the outer indent.
            FlushPdfLine(pPdf);
            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);
            return true;
        }

        /// <summary>
        /// Writes a dictionary entry, as a Unicode string when the value holds characters above 255.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="pValInW">The value.</param>
        /// <param name="val">The numeric value.</param>
        /// <param name="DoEncrypt">if set to <c>true</c> [do encrypt].</param>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        internal bool WritePdfDictU(string name, string pValInW, int val, bool DoEncrypt, int obj)
        {
            int len = 0;
            bool HasUnicode = false;
            string pVal = pValInW;

            len = pVal.Length;
            // A single character above 255 switches the whole value to UTF-16 with a leading
            // 0xFEFF mark. Otherwise one byte per character is enough.
            for (int i = 0; i < len; ++i) if (pVal[i] > 255) HasUnicode = true;
            if (HasUnicode)
            {
                char[] newval = new char[len + 1];
                newval[0] = (char)0xFEFF;
                for (int i = 0; i < len; ++i)
                {
                    newval[i + 1] = pVal[i];
                }
                WritePdfDict2(name, new string(newval), val, DoEncrypt, obj, true);
            }
            else
            {
                WritePdfDict(name, pVal, val, DoEncrypt, obj);
            }
            return true;
        }

        /// <summary>
        /// Writes a dictionary entry.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="pVal">The p value.</param>
        /// <param name="val">The value.</param>
        /// <param name="DoEncrypt">if set to <c>true</c> [do encrypt].</param>
        /// <param name="obj">The object.</param>
        internal bool WritePdfDict(string name, string pVal, int val, bool DoEncrypt, int obj)
        {
            return WritePdfDict2(name, pVal, val, DoEncrypt, obj, false);
        }

        /// <summary>
        /// Writes a dictionary entry with a string or numeric value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="pValIn">The p value in.</param>
        /// <param name="val">The value.</param>
        /// <param name="DoEncrypt">if set to <c>true</c> [do encrypt].</param>
        /// <param name="obj">The object.</param>
        /// <param name="IsUnicode">if set to <c>true</c> [is unicode].</param>
        internal bool WritePdfDict2(string name, string pValIn, int val, bool DoEncrypt, int obj, bool IsUnicode)
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            WritePdfText(pPdf, "/", false);
            WritePdfText(pPdf, name, false);
            // Encryption is honoured only when the document itself is encrypted, whatever the
            // caller asks.
            if (!Context.encrypt) DoEncrypt = false;
            
            // Encrypted and Unicode values skip escaping because they go out as hex, where
            // parentheses and backslashes need no quoting.
            string pVal = pValIn == null ? null : ((DoEncrypt || IsUnicode) ? pValIn : StrToPdfStr(pValIn));
            int len = pVal == null ? 0 : pVal.Length;
            if (pVal != null)
            {
                if (DoEncrypt)
                {
                    int buflen = pVal.Length;
                    byte[] buf;
                    if (IsUnicode)
                    {
                        // The 32 extra bytes give EncryptString room to lengthen the data. buflen
                        // is passed by ref and comes back as the length to write.
                        buf = new byte[(buflen * 2) + 16 + 16];
                        for (int i = 0; i < len; ++i)
                        {
                            // Each character becomes a big-endian byte pair, e.g. 0xFEFF gives FE
                            // FF.
                            buf[2 * i] = (byte)(pVal[i] >> 8);
                            buf[2 * i + 1] = (byte)(pVal[i] & 0xFF);
                        }
                        buflen *= 2;
                    }
                    else
                    {
                        buf = new byte[buflen + 16 + 16];
                        for (int i = 0; i < buflen; ++i) buf[i] = (byte)pVal[i];
                    }
                    Encoder.EncryptString(buf, ref buflen, obj, 0);
                    WritePdfHexString(buf, buflen);
                }
                else
                {
                    if (IsUnicode)
                    {
                        int buflen = len * 2;
                        byte[] buf = new byte[buflen];
                        for (int i = 0; i < len; ++i)
                        {
                            buf[2 * i] = (byte)(pVal[i] >> 8);
                            buf[2 * i + 1] = (byte)(pVal[i] & 0xFF);
                        }
                        WritePdfHexString(buf, buflen);
                    }
                    else
                    {
                        WritePdfText(pPdf, "(", false);
                        WritePdfText(pPdf, pVal, false);
                        WritePdfText(pPdf, ")", false);
                    }
                }
            }
            else
            {
                // A null pVal selects the numeric form, written as " /Name 12". String forms need
                // no space because "(" or "<" already delimits the name.
                WritePdfText(pPdf, " ", false);
                string Str = String.Format("{0}", val);
                WritePdfText(pPdf, Str, false);
            }
            return true;
        }

        /// <summary>
        /// Quotes the special characters of a PDF string.
        /// </summary>
        /// <param name="pIn">The p in.</param>
        internal string StrToPdfStr(string pIn)
        {
            int i, p, len, totallen;
            char[] SpecialChar = { '\\', '(', ')' };
            
            char [] pOut = null;
            String result;
            len = pIn.Length;
            totallen = 0;
            /* count the output length */
            for (i = 0; i < len; i++, totallen++) if (pIn[i] == SpecialChar[0] || pIn[i] == SpecialChar[1] || pIn[i] == SpecialChar[2]) totallen++;

            pOut = new char[totallen];
            //copy and quote special characters
            i = p = 0;
            for (i = 0; i < len; i++, p++)
            {
                if (pIn[i] == SpecialChar[0] || pIn[i] == SpecialChar[1] || pIn[i] == SpecialChar[2])
                {
                    pOut[p] = '\\';
                    p++;
                }
                pOut[p] = pIn[i];
            }
            // totallen equals p after the copy loop, so the whole array is used.
            result = new string(pOut, 0, totallen);
            return result;
        }

        /// <summary>
        /// Writes a PDF string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="DoEncrypt">if set to <c>true</c> [do encrypt].</param>
        /// <param name="obj">The object.</param>
        internal bool WritePdfString(string str, bool DoEncrypt, int obj)
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            if (!Context.encrypt) DoEncrypt = false;
            int len = str.Length;
            if (DoEncrypt)
            {
                int buflen;
                buflen = str.Length;
                byte[] buf = new byte[buflen + 16 + 16];
                // The cast keeps only the low 8 bits of each character.
                for (int i = 0; i < buflen; i++) buf[i] = (byte)str[i];
                Encoder.EncryptString(buf, ref buflen, obj, 0);
                WritePdfHexString(buf, buflen);
            }
            else
            {
                WritePdfText(pPdf, "(", false);
                str = str.Replace("\\", "\\\\");
                str = str.Replace("(", "\\(");
                str = str.Replace(")", "\\)");
                WritePdfText(pPdf, str, false);
                WritePdfText(pPdf, ")", false);
            }
            return true;
        }

        /// <summary>
        /// Writes bytes as a PDF hex string.
        /// </summary>
        /// <param name="ptr">The PTR.</param>
        /// <param name="len">The length.</param>
        internal bool WritePdfHexString(byte[] ptr, int len)
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;
            WritePdfText(pPdf, "<", false);
            for (int i = 0; i < len; ++i)
            {
                PutPdfHexChar(pPdf, (char)ptr[i]);
            }
            // The trailing space separates the hex string from whatever token follows on the same
            // line.
            WritePdfText(pPdf, "> ", false);
            return true;
        }

        /// <summary>
        /// Font selection; writes nothing.
        /// </summary>
        /// <param name="FontId">The font id.</param>
        /// <param name="PointSize">Size of the point.</param>
        /// <param name="style">The style.</param>
        /// <param name="set">if set to <c>true</c> [set].</param>
        internal bool WritePdfFont(int FontId, int PointSize, uint style, bool set)
        {
            PdfConverter.ClsPdfOut pPdf = Context.pPdf;

            return true;
        }

        /// <summary>
        /// Writes text, forcing a CR/LF line end.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="text">The text.</param>
        /// <param name="flush">if set to <c>true</c> [flush].</param>
        internal bool WritePdfTextCrLf(PdfConverter.ClsPdfOut pdf, string text, bool flush)
        {
            Context.ForceCrLf = true;
            bool Result = WritePdfText(pdf, text, flush);
            Context.ForceCrLf = false;
            return Result;
        }

        /// <summary>
        /// Writes the PDF text.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="len">The length.</param>
        /// <param name="flush">if set to <c>true</c> [flush].</param>
        internal bool WritePdfText(PdfConverter.ClsPdfOut pdf, byte[] bytes, int len, bool flush)
        {
            char[] charr = new char[len];
            for (int i=0; i<len;i++) charr[i] = (char)bytes[i];
            
            return WritePdfText(pdf,new string(charr,0,len), flush);
        }

        /// <summary>
        /// Writes text to the current stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="text">The text.</param>
        /// <param name="flush">if set to <c>true</c> [flush].</param>
        internal bool WritePdfText(PdfConverter.ClsPdfOut pdf, string text, bool flush)
        {
            return WritePdfText2(pdf, text, flush, pdf.StreamType);
        }

        /// <summary>
        /// Writes text to the given stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="text">The text.</param>
        /// <param name="flush">if set to <c>true</c> [flush].</param>
        internal bool WritePdfText2(PdfConverter.ClsPdfOut pdf, string text, bool flush, int StreamType)
        {
            // The line buffer belongs to one stream at a time. A pending line is flushed to its
            // old stream before the type changes.
            if (StreamType != pdf.StreamType) FlushPdfLine(pdf);
            pdf.StreamType = StreamType;
            int i;
            int len = text.Length;
            // Empty text still switches the stream but writes no indentation and leaves
            // PathWritten unchanged.
            if (len == 0) return true;
            {
                if (pdf.TextLen == 0)
                {
                    // Indentation is added only when the line buffer is empty, that is at the
                    // start of a line.
                    for (i = 0; i < pdf.indents; i++) PutPdfChar(pdf, ' ');
                }
                for (i = 0; i < len; i++) PutPdfChar(pdf, text[i]);
                if (flush) FlushPdfLine(pdf);
                // While PathFlag is 1, any non-empty write counts as path output.
                if (Context.PathFlag == 1) Context.PathWritten = true;
                return true;
            }
        }

        /// <summary>
        /// Writes a character as an escaped hex sequence.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="CurChar">The current character.</param>
        internal bool PutPdfSpecChar(PdfConverter.ClsPdfOut pdf, char CurChar)
        {
            if (!PutPdfChar(pdf, '\\')) return false;
            // Flag bit 2 stays set while the escape sequence is written and is cleared only on
            // success.
            pdf.flags |= 2;
            if (!PutPdfChar(pdf, '\'')) return false;
            else if (!PutPdfHexChar(pdf, CurChar)) return false;
            else
            {
                pdf.flags = PdfConverter.ResetUintFlag(ref pdf.flags, 2);
                return true;
            }
        }

        /// <summary>
        /// Writes a character as two hex digits.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="ChrCurChar">The chr CUR character.</param>
        internal bool PutPdfHexChar(PdfConverter.ClsPdfOut pdf, char ChrCurChar)
        {
            byte bydCurChar,L,L1,H,H1;
            bool savesw;
            bydCurChar =(byte) ChrCurChar;
            // L is the high nibble and L1 the low one, e.g. 0x3A gives '3' then 'a', in lowercase.
            L = (byte)((bydCurChar & 0xff) >>  4);
            L1 = (byte)(bydCurChar & 0xf);
            if (L <= 9) H = (byte)('0' + L);
            else H = (byte)('a' + L - 10);
            if (!PutPdfChar(pdf, (char) H)) return false;
            else
            {
                if (L1 <= 9) H1 = (byte)('0' + L1);
                else H1 = (byte)('a' + L1 - 10);
                /* write control */
                savesw = pdf.WritingControl;
                // WritingControl is raised only around the second digit and then restored. An
                // early return leaves it raised.
                pdf.WritingControl = true;
                if (!PutPdfChar(pdf, (char) H1)) return false;
                pdf.WritingControl = savesw;
                return true;
            }
        }

        /// <summary>
        /// To the hexadecimal.
        /// </summary>
        /// <param name="CurChar">The current character.</param>
        internal char[] ToHex(byte CurChar)
        {
            Char[] toHex = new Char[2];
            char L, L1, H, H1;
            L = (char)((CurChar & 0xff) >> 4);
            L1 = (char)(CurChar & 0xf);
            if (L <= 9) H = (char)('0' + L);
            else H = (char)('a' + L - 10);
            toHex[0] = H;
            if (L1 <= 9) H1 = (char)('0' + L1);
            else H1 = (char)('a' + L1 - 10);
            toHex[1] = H1;
            return toHex;
        }

        /// <summary>
        /// Appends a character to the current line.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="CurChar">The current character.</param>
        internal bool PutPdfChar(PdfConverter.ClsPdfOut pdf, char CurChar)
        {
            // At least 20 slots stay free, so FlushPdfLine can append CR and LF without a bounds
            // check. Growth runs 0 to 100, then 100 to 250.
            if (pdf.TextLen + 1 >= pdf.MaxTextLen - 20)
            {
                pdf.MaxTextLen = pdf.MaxTextLen + 100 + pdf.MaxTextLen / 2;
                if (pdf.text == null)
                    pdf.text = new char[pdf.MaxTextLen];
                else
                    pdf.text = ReAlloc(pdf.text, pdf.MaxTextLen);
            }
            pdf.text[pdf.TextLen] = CurChar;
            pdf.TextLen++;
            return true;
        }
        
        /// <summary>
        /// Flushes the current line without a line end.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        internal bool FlushPdfLineNoCrLf(PdfConverter.ClsPdfOut pdf)
        {
            int save;
            save = pdf.flags;
            // Flag bit 1 suppresses the line end in FlushPdfLine. The previous flags are restored
            // afterwards.
            pdf.flags |= 1;
            FlushPdfLine(pdf);
            pdf.flags = save;
            return true;
        }

        /// <summary>
        /// Flushes the current line to its stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        internal bool FlushPdfLine(PdfConverter.ClsPdfOut pdf)
        {
            char[] buf;
            // An empty line writes nothing, not even a line end, so repeated flushes never produce
            // blank lines.
            if (pdf.TextLen == 0) return true;
            if (False(pdf.flags & 1))
            {
                // CR is left out in Mac-compatible mode unless ForceCrLf is set. Under PDF/A or
                // PDF/A-1b it is written only for stream type 0.
                if (!Context.PropMacCompatible || Context.ForceCrLf)
                {
                    if (!Context.PdfA && !Context.PdfA1b || (pdf.StreamType == 0))
                    {
                        pdf.text[pdf.TextLen] = '\r';
                        pdf.TextLen++;
                    }
                }
                pdf.text[pdf.TextLen] = '\n';
                pdf.TextLen++;
            }
            if (pdf.StreamType == 1)
            {
                // The content and resource buffers keep a 50-character margin; the field buffer
                // grows only when the line would not fit. Each grows by a quarter, or to the exact
                // need if that is larger.
                if (pdf.ContentLen + pdf.TextLen > pdf.ContentMaxLen - 50)
                {
                    pdf.ContentMaxLen = pdf.ContentMaxLen + pdf.ContentMaxLen / 4;
                    if (pdf.ContentMaxLen < pdf.ContentLen + pdf.TextLen) pdf.ContentMaxLen = pdf.ContentLen + pdf.TextLen;
                    if (pdf.pContent == null)
                        pdf.pContent = new char[pdf.ContentMaxLen + 1];
                    else
                        pdf.pContent = ReAlloc(pdf.pContent, pdf.ContentMaxLen + 1);
                    if (null == pdf.pContent)
                    {
                        return PrintError(23, "FlushPdfLine");
                    }
                }
                CopyArray(pdf.text, pdf.pContent, pdf.ContentLen, pdf.TextLen);
                pdf.ContentLen = pdf.ContentLen + pdf.TextLen;
            }
            else if (pdf.StreamType == 3)
            {
                if (pdf.FieldLen + pdf.TextLen > pdf.FieldMaxLen)
                {
                    pdf.FieldMaxLen = pdf.FieldMaxLen + pdf.FieldMaxLen / 4;
                    if (pdf.FieldMaxLen < pdf.FieldLen + pdf.TextLen) pdf.FieldMaxLen = pdf.FieldLen + pdf.TextLen;
                    if (pdf.pField == null)
                        pdf.pField = new char[pdf.FieldMaxLen + 1];
                    else
                        pdf.pField = ReAlloc(pdf.pField, pdf.FieldMaxLen + 1);
                    if (null == pdf.pField)
                    {
                        return PrintError(23, "FlushPdfLine");
                    }
                }
                CopyArray(pdf.text, pdf.pField, pdf.FieldLen, pdf.TextLen);
                pdf.FieldLen = pdf.FieldLen + pdf.TextLen;
            }
            else if (pdf.StreamType == 2)
            {
                if (pdf.ResourceLen + pdf.TextLen > pdf.ResourceMaxLen - 50)
                {
                    pdf.ResourceMaxLen = pdf.ResourceMaxLen + pdf.ResourceMaxLen / 4;
                    if (pdf.ResourceMaxLen < pdf.ResourceLen + pdf.TextLen) pdf.ResourceMaxLen = pdf.ResourceLen + pdf.TextLen;
                    if (pdf.pResource == null)
                        pdf.pResource = new char[pdf.ResourceMaxLen + 1];
                    else
                        pdf.pResource = ReAlloc(pdf.pResource, pdf.ResourceMaxLen + 1);
                    if (null == pdf.pResource)
                    {
                        return PrintError(23, "FlushPdfLine");
                    }
                }
                CopyArray(pdf.text, pdf.pResource, pdf.ResourceLen, pdf.TextLen);
                pdf.ResourceLen = pdf.ResourceLen + pdf.TextLen;
            }
            else
            {
                // Any stream type other than 1, 2 or 3 goes straight to the file or cache.
                PdfOut(pdf, pdf.text, pdf.TextLen);
            }
            pdf.TextLen = 0;
            pdf.SpacePending = false;
            return true;
        }

        /// <summary>
        /// Writes out and releases the content stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        internal bool FlushPdfContent(PdfConverter.ClsPdfOut pdf)
        {
            if (pdf.ContentLen == 0)
            {
            }
            else PdfOut(pdf, pdf.pContent, pdf.ContentLen);
            // The buffer is released even when empty, so the next content line allocates afresh
            // from size zero.
            pdf.pContent = null;
            pdf.ContentLen = pdf.ContentMaxLen = 0;
            return true;
        }

        /// <summary>
        /// Writes out and releases the field stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        internal bool FlushPdfField(PdfConverter.ClsPdfOut pdf)
        {
            if (pdf.FieldLen == 0)
            {
            }
            else PdfOut(pdf, pdf.pField, pdf.FieldLen);
            pdf.pField = null;
            pdf.FieldLen = pdf.FieldMaxLen = 0;
            return true;
        }

        /// <summary>
        /// Writes out and releases the resource stream.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        internal bool FlushPdfResource(PdfConverter.ClsPdfOut pdf)
        {
            if (pdf.ResourceLen == 0)
            {
            }
            else PdfOut(pdf, pdf.pResource, pdf.ResourceLen);
            pdf.pResource = null;
            pdf.ResourceLen = pdf.ResourceMaxLen = 0;
            return true;
        }

        /// <summary>
        /// Writes characters to the output file or the cache.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="InBuf">The in buf.</param>
        /// <param name="len">The length.</param>
        internal bool PdfOut(PdfConverter.ClsPdfOut pdf, char[] InBuf, int len)
        {
            // Direct output needs caching off and an open file. Otherwise everything is appended
            // to buf.
            bool FlushOut = (!Context.PropDoCaching && (pdf.oFile != null));

            if (FlushOut)
            {
                try
                {
                    // Each character is written as one byte, so only its low 8 bits reach the
                    // file.
                    for (int i = 0; i < len; i++) pdf.oFile.Write((byte)InBuf[i]);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else
            {
                /* cache complete PDF file */
                if (pdf.BufIndex + len >= pdf.BufLen)
                {
                    // The cache grows by a quarter, or to the exact need plus 100 when that is
                    // larger.
                    pdf.BufLen = pdf.BufLen + pdf.BufLen / 4;
                    if (pdf.BufLen <= pdf.BufIndex + len) pdf.BufLen = pdf.BufIndex + len + 100;
                    if ((pdf.buf = ReAlloc(pdf.buf, pdf.BufLen + 1)) == null)
                    {
                        return PrintError(23, "PdfOut");
                    }
                }
                CopyArray(InBuf, pdf.buf, pdf.BufIndex, len);
            }
            // BufIndex advances in both modes, which keeps the object offsets valid whichever
            // output is used.
            pdf.BufIndex += len;

            return true;
        }

        /// <summary>
        /// Writes a string into the cache at the given offset.
        /// </summary>
        /// <param name="pdf">The PDF.</param>
        /// <param name="off">The off.</param>
        /// <param name="str">The string.</param>
        internal int InsertPdfString(PdfConverter.ClsPdfOut pdf, int off, string str)
        {
            int l, i;
            l = str.Length;
            // This overwrites the cache in place and never grows it, so off + str.Length must stay
            // within buf. The return value is the offset just past the inserted text.
            for (i = 0; i < l; i++, off++) pdf.buf[off] = str[i];

            return off;
        }
    }
}
