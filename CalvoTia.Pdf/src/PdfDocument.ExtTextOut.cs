/*
 * Turns one EMF text-output record, in its single-byte or wide-character form, into PDF text
 * operators written to the current PDF output, and always returns true, including when the record
 * is skipped. The record is first filtered and bounds-checked. Its per-character advances and
 * characters are then copied out, and the origin is moved to the baseline according to the text
 * alignment. Next it chooses between writing two-byte glyph indices, shaped through
 * GetCharacterPlacement or Uniscribe and registered in a glyph table, and writing the characters
 * as single bytes, either as one string or one at a time. The output is optional background
 * rectangles, then a BT…ET block with font, colour and rotation, scale or italic matrices, then
 * underline and strike-out lines. One-shot fields set by earlier records (ExtYAdj, ExtBaseHeight,
 * ExtFontId, ExtExpand, ExtScaleX) are consumed and reset here, and any font selected into the
 * metafile DC is restored before returning.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf
{
    /// <summary>
    /// This class is the main PDF support class, which handles EMF drawing commands.
    /// </summary>
    public partial class PdfDocument : DrawingOperations
    {
        // Extended draw text
        internal unsafe bool DoExtTextOut(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            PdfConverter.StrExtTextOut ExtTextOut = new PdfConverter.StrExtTextOut();
            // Reads the fixed part of the record (options, character count, offsets, bounds and
            // reference point) from the start of pData; the advance array and the characters are
            // read later at the offsets it gives.
            ExtTextOut = (PdfConverter.StrExtTextOut)Marshal.PtrToStructure(pData, typeof(PdfConverter.StrExtTextOut));
            // Despite its name, this value is the offset of the characters inside the record, not
            // their count.
            int lStringLength = (int)ExtTextOut.offString;
            int Option = (int)ExtTextOut.fOptions;

            int j, k;
            int uCountOfChars = (int)ExtTextOut.nChars;
            // ForceShort picks the glyph path, which writes each character as a two-byte glyph
            // index in hex; while it stays false the text goes out as single bytes.
            bool ForceShort = false;
            byte[] Str = null;
            ushort[] PdfWStr = null;
            int PdfCharCount = 0;
            string szFaceName;
            LOGFONT LogFont = new LOGFONT();
            bool ChangedLogFont = false;
            int FontId;
            int PropExExtent = 0;
            string cstr;
            PdfConverter.ClsPdfOut o = pPdf;
            TEXTMETRIC tm = new TEXTMETRIC();
            uint TextColor;
            int RotFileId = -1;
            bool InCurrentFont;
            bool IsRotatedText = false;
            // ForceClipOff stays true only while every character fits in one byte; a wide
            // character clears it. It gates the width re-measuring and the byte fallback taken
            // when no font file is found.
            bool ForceClipOff = true;
            // When set, the byte path places characters one at a time at their own advances
            // instead of writing a single string.
            bool SpecialChars = false;
            // Subtracted from every record offset before that offset is used to index pData.
            int LowValue = 8;
            // Number of overprint passes used for synthetic bold on the glyph path; some faces
            // change it below.
            int TextExtH = 5;
            // Extra advance added after every character; it is set only when ExtExpand asks for
            // expanded spacing.
            int LeftOffset = 0;
            bool IsBold = false;
            bool IsItalic = false;
            // Factor by which the font was enlarged for width measurement. The font size and every
            // advance are divided by it on output, so 1 means no enlargement.
            float FontESAdj = 1F;
            // Receives widths from GetCharWidth for character codes 0 through 0xFF, one slot per
            // code.
            int[] WorkSize = new int[256];
            IntPtr HorzFont = (IntPtr)0;
            IntPtr OldFont = (IntPtr)0;
            bool StretchNextFont = false;
            int[] msize = null;
            int[] nsize = null;
            bool HasArabic = false;
            int CurrentX, CurrentY;
            bool tx_tpos;
            // Records are filtered by web band position only when InWebHpn is set and
            // FilterHpnRecords is true; in every other case tx_tpos is true and nothing is dropped
            // here.
            if (InWebHpn)
                tx_tpos = !FilterHpnRecords;
            else
                tx_tpos = true;
            if (!tx_tpos)
            {
                // A record of one character whose right bound falls in the strip just past
                // WebBandWidth is dropped.
                if (uCountOfChars == 1 && ExtTextOut.BoundsRight > WebBandWidth && ExtTextOut.BoundsRight < WebBandWidth + WebExtraWidth)
                    return (true);
                // WebRecY gives a Y position for each record number; records at or below the band
                // limit, or above the top of the first band, are dropped.
                if (WebRecY != null && RecNo < WebRecCount)
                {
                    int YPos = WebRecY[RecNo];
                    if (YPos >= WebBandLimitHeight)
                        return (true);
                    if (WebPageBandNo == 0 && YPos < 0)
                        return (true);
                }
            }

            // A negative count is treated as an unusable record and skipped.
            if (uCountOfChars < 0)
                return (true);
            // Both arrays are bounds-checked before any copy. With ETO_PDY each advance is an x,y
            // pair of 8 bytes, otherwise 4 bytes. For example, 10 characters at offset 60 need
            // 60+40 bytes, which fits a DataSize of 100.
            if (!ExtTextRangeFits(DataSize, ExtTextOut.offDx - LowValue, uCountOfChars,
                    True(Option & 0x2000) ? 2 * sizeof(int) : sizeof(int)))
                return (true);
            if (!ExtTextRangeFits(DataSize, ExtTextOut.offString - LowValue, uCountOfChars,
                    type == EmfPlusRecordType.EmfExtTextOutW ? sizeof(short) : sizeof(byte)))
                return (true);

            // Offset of the advance array within pData.
            int ofs = (int)(ExtTextOut.offDx - LowValue);

            // Copy the DXArray out of the ptString data to a managed buffer.
            IntPtr AryPtr = IntPtrOffset(pData, ofs);
            // One extra slot beyond the character count, so later loops may index one past the
            // last character without leaving the array.
            int[] ExtArray = new int[uCountOfChars + 1];
            // With ETO_PDY the array interleaves x and y advances; only the even (x) entries are
            // kept.
            if (True(Option & 0x2000)) // ETO_PDY
            {
                // Coord array is x, y where we only currently honor x
                int[] BigArray = new int[2 * (uCountOfChars + 1)];
                Marshal.Copy(AryPtr, BigArray, 0, 2 * uCountOfChars);
                for (j = 0; j < uCountOfChars; j++)
                    ExtArray[j] = BigArray[2 * j];
            }
            else
            {
                // Without ETO_PDY the advances copy straight into ExtArray.
                Marshal.Copy(AryPtr, ExtArray, 0, uCountOfChars);
            }

            // Compute the sum of the DXArray.
            for (j = 0; j < uCountOfChars; j++)
                PropExExtent += ExtArray[j];
            // On the glyph path this receives per-glyph advances from Uniscribe, which are later
            // rescaled to the record's total width.
            int[] CompNext = null;
            int Angle = 0;
            // Get ::ExtTextOutA parameters.
            int OriginX = ExtTextOut.RefPointX;
            // ExtYAdj is a one-shot vertical correction left by an earlier record; it is applied
            // here and cleared at once so it affects only this text.
            int OriginY = ExtTextOut.RefPointY - ExtYAdj;
            ExtYAdj = 0;
            uint TextAlignment = (uint)GetTextAlign();
            // The clip rectangle size comes from the record bounds and is converted to world
            // units; it is used only for the ETO_OPAQUE fill.
            int ClipWidth = ExtTextOut.BoundsRight - ExtTextOut.BoundsLeft;
            ClipWidth = MetaLogToWorldX(ClipWidth);
            int ClipHeight = ExtTextOut.BoundsBottom - ExtTextOut.BoundsTop;
            ClipHeight = MetaLogToWorldY(ClipHeight);
            // With TA_UPDATECP the record's reference point is ignored and the current position
            // (MoveToX, MoveToY) is used; it is advanced by the text width further down.
            if (True(TextAlignment & TA_UPDATECP))
            {
                OriginX = MoveToX;
                OriginY = MoveToY;
            }

            // Compute the 'real' X-coordinate depending on the alignment settings.
            uint XAlign = TextAlignment & (TA_RIGHT | TA_CENTER);
            // TA_LEFT is zero, so neither flag being set means the origin already marks the left
            // edge.
            bool XRight = XAlign == TA_RIGHT;
            bool XCenter = XAlign == TA_CENTER;
            // Compute the 'real' Y-coordinate depending on the alignment settings.
            uint YAlign = TextAlignment & (TA_BASELINE | TA_BOTTOM);
            // TA_TOP is zero, so a zero YAlign means top alignment; TA_BASELINE needs no shift.
            bool YTop = YAlign == 0; // TA_TOP
            bool YBottom = YAlign == TA_BOTTOM;
            int OrigY = OriginY;
            tm = GetTextMetric();
            // A positive ExtBaseHeight from an earlier record replaces the font ascent for this
            // record only and is then cleared.
            if (ExtBaseHeight > 0)
                tm.tmAscent = ExtBaseHeight;
            ExtBaseHeight = 0;
            // The origin is moved to the baseline: with TA_TOP and an ascent of 800 it moves down
            // by 800; with TA_BOTTOM it moves up by the descent.
            if (YBottom)
                OriginY = OriginY - tm.tmDescent;
            else if (YTop)
                OriginY = OriginY + tm.tmAscent;

            // Wide-character records, and every record when fonts are embedded, go through the
            // wide buffer; single-byte records without embedding use the byte branch at the end.
            if ((type == EmfPlusRecordType.EmfExtTextOutW) || PropEmbedFonts)
            {
                ofs = lStringLength - LowValue;
                // The wide buffer is filled from the record either as 16-bit units or by widening
                // each byte.
                ushort[] WStr = new ushort[uCountOfChars + 1];
                if (type == EmfPlusRecordType.EmfExtTextOutW)
                {
                    // Copy the String data to a managed buffer.
                    AryPtr = IntPtrOffset(pData, ofs);
                    short[] twstr = new short[uCountOfChars + 1];
                    // Copies exactly uCountOfChars 16-bit units, which the earlier range check
                    // guarantees lie inside the record.
                    Marshal.Copy(AryPtr, twstr, 0, uCountOfChars);
                    for (j = 0; j < uCountOfChars; j++)
                    {
                        WStr[j] = (ushort)twstr[j];
                        bool GetFnt = false;
                        // Any character above 0xFF forces the glyph path and clears ForceClipOff.
                        if (WStr[j] > 0xFF)
                        {
                            ForceShort = true;
                            ForceClipOff = false;
                            if (!GetFnt)
                            {
                                LogFont = GetLogFont();
                                GetFnt = true;
                            }
                            // For fonts that are not symbol fonts, one code value is replaced by
                            // another before glyph lookup.
                            if (LogFont.lfCharSet != SYMBOL_CHARSET)
                            {
                                if (WStr[j] == 0xF09F)
                                    WStr[j] = 0x25FB;
                            }
                        }
                        else if (WStr[j] > 0x7F)
                        {
                            // Characters in 0x80–0xFF set SpecialChars, so the byte path places
                            // them one at a time.
                            SpecialChars = true;
                        }
                    }
                }
                else
                {
                    // A single-byte record reaches this branch only with embedding on; its bytes
                    // are widened one for one.
                    IntPtr strptr = IntPtrOffset(pData, ofs);
                    Str = new byte[uCountOfChars + 1];
                    Marshal.Copy(strptr, Str, 0, uCountOfChars);
                    for (j = 0; j < uCountOfChars; j++)
                        WStr[j] = Str[j];
                }
                // The metafile DC is fetched so character widths and glyphs can be measured with
                // its selected font.
                hMetaDC = GetMetaDC();
                // Re-measuring happens only when all characters are single-byte, the text is not
                // glyph indices, and the width of 'w' can be read.
                if (ForceClipOff && (uCountOfChars > 0) && False(Option & ETO_GLYPH_INDEX) &&
                    Win32.GetCharWidth(hMetaDC, 'w', 'w', WorkSize))
                {
                    // A 'w' no wider than 10 units means the integer widths are coarse. A font
                    // enlarged 2–4 times is measured instead, and its widths are divided back by
                    // FontESAdj on output.
                    if (WorkSize[0] <= 10)
                    {
                        int OptWidth = 0;
                        int CalcWidth = 0;
                        for (j = 0; j < uCountOfChars; j++)
                            OptWidth += ExtArray[j];
                        // Factor by width of 'w': 9 or 10 gives 2, 7 gives 3, 6 or less gives 4.
                        FontESAdj = 2F;
                        if (WorkSize[0] <= 7)
                            FontESAdj = 3F;
                        if (WorkSize[0] <= 6)
                            FontESAdj = 4F;
                        // The record's total advance is scaled by the same factor, so it can be
                        // compared with the widths measured in the enlarged font.
                        OptWidth = (int)(OptWidth * FontESAdj);
                        LogFont = GetLogFont();
                        // Setting lfWidth to 0 lets the scaled font keep its natural aspect ratio.
                        LogFont.lfHeight = (int)(LogFont.lfHeight * FontESAdj);
                        LogFont.lfWidth = 0;
                        HorzFont = Win32.CreateFontIndirect(ref LogFont);
                        if (HorzFont != (IntPtr)0)
                        {
                            OldFont = Win32.SelectObject(hMetaDC, HorzFont);
                        }
                        // Widths for all 256 single-byte codes are read in one call and indexed by
                        // the low byte of each character.
                        if (Win32.GetCharWidth(hMetaDC, 0, 0xFF, WorkSize))
                        {
                            for (j = 0; j < uCountOfChars; j++)
                            {
                                ExtArray[j] = WorkSize[(byte)WStr[j]];
                                CalcWidth += ExtArray[j];
                            }
                            // The measured widths are nudged until their sum matches the record's
                            // scaled total: spaces and wider-than-average characters each gain or
                            // lose one unit until the gap closes.
                            if (OptWidth != CalcWidth)
                            {
                                int DeltaWidth = OptWidth - CalcWidth;
                                int RawAvgCharSpace = CalcWidth / uCountOfChars;
                                for (j = 0; j < uCountOfChars && DeltaWidth != 0; j++)
                                {
                                    if ((WStr[j] == 0x20) || (ExtArray[j] > RawAvgCharSpace))
                                    {
                                        if (DeltaWidth > 0)
                                        {
                                            ExtArray[j]++;
                                            DeltaWidth--;
                                        }
                                        else
                                        {
                                            ExtArray[j]--;
                                            DeltaWidth++;
                                        }
                                    }
                                }
                                // Any remaining gap is shared out. For a gap of -7 over 4
                                // characters, AvgCharSpace is -1 and Remainder is -3, so the first
                                // three characters lose 2 and the last loses 1.
                                if (DeltaWidth != 0) // spread the rest over all characters
                                {
                                    int AvgCharSpace = DeltaWidth / uCountOfChars;
                                    int Remainder = DeltaWidth - AvgCharSpace * uCountOfChars;
                                    for (j = 0; j < uCountOfChars; j++)
                                    {
                                        ExtArray[j] += AvgCharSpace;
                                        if (j < Math.Abs(Remainder))
                                        {
                                            if (Remainder > 0)
                                                ExtArray[j]++;
                                            else
                                                ExtArray[j]--;
                                        }
                                    }
                                }
                            }
                            // Marks that the font size written later must be divided by FontESAdj.
                            StretchNextFont = true;
                        }
                        else
                        {
                            // If the widths can't be read, the previous font is selected again,
                            // the enlarged font is deleted, and the factor returns to 1.
                            Win32.SelectObject(hMetaDC, OldFont);
                            Win32.DeleteObject(HorzFont);
                            FontESAdj = 1F;
                        }
                    }
                }
                // Right-to-left reading and font embedding both send the text down the glyph path.
                if (True(Option & 0x80)) // ETO_RTLREADING
                    ForceShort = true;
                if (PropEmbedFonts)
                    ForceShort = true;
                // A font outside the modern, roman and swiss families takes the glyph path unless
                // its face name contains arial, roman or courier.
                if (!ForceShort && !ForceClipOff)
                {
                    // The high nibble of lfPitchAndFamily holds the font family.
                    LogFont = GetLogFont();
                    byte LFPAF = (byte)(LogFont.lfPitchAndFamily & 0xF0);
                    if ((LFPAF != 0x30) && (LFPAF != 0x10) && (LFPAF != 0x20)) // not modern, roman or swiss
                    {
                        szFaceName = GetTextFace();
                        ForceShort = true;
                        szFaceName = szFaceName.ToLower();
                        if (szFaceName.IndexOf("arial") >= 0)
                            ForceShort = false;
                        else if (szFaceName.IndexOf("roman") >= 0)
                            ForceShort = false;
                        else if (szFaceName.IndexOf("courier") >= 0)
                            ForceShort = false;
                    }
                    // Character set values above 2 also take the glyph path.
                    if (LogFont.lfCharSet > 2)
                        ForceShort = true;
                }
                // Symbol fonts, and two named faces when bolder than regular, also take the glyph
                // path.
                if (!ForceShort)
                {
                    LogFont = GetLogFont();
                    if (LogFont.lfCharSet == SYMBOL_CHARSET)
                        ForceShort = true;
                    if ((!ForceShort) && (LogFont.lfWeight > FW_REGULAR))
                        if (LogFont.lfFaceName.IndexOf("Klavika") >= 0)
                            ForceShort = true;
                    if ((!ForceShort) && (LogFont.lfWeight > FW_REGULAR))
                        if (strcmpi(LogFont.lfFaceName, "Franklin Gothic Book") == 0)
                            ForceShort = true;
                }
                // Text given as glyph indices can only be written as glyphs.
                if (!ForceShort)
                    if (True(Option & ETO_GLYPH_INDEX))
                        ForceShort = true;
                // A font id with font data supplied by an earlier record forces the glyph path.
                if (!ForceShort)
                    if (ExtFontId >= 0)
                        if (ExtFontData != null)
                            ForceShort = true;
                // Decides whether the byte path must place each character separately;
                // PropExactTextPlacement always does.
                if (!SpecialChars)
                {
                    if (PropExactTextPlacement)
                        SpecialChars = true;
                    else
                    {
                        LeftOffset = 0;
                        SpecialChars = false;
                        int TotalExtent = 0;
                        for (j = 0; j < uCountOfChars; j++)
                            TotalExtent += ExtArray[j];
                        SIZE size;
                        GetTextExtentPoint(WStr, uCountOfChars, out size);
                        // The record's advances are compared with the width GDI measures for the
                        // whole string; a match keeps the single-string output.
                        if (size.cx != 0 && size.cx != TotalExtent)
                        {
                            if (ExtExpand != 0)
                            {
                                // With ExtExpand, the difference is spread as a per-character
                                // offset: a total of 500 against a measured 440 over 6 characters
                                // gives 10.
                                LeftOffset = (TotalExtent - size.cx) / uCountOfChars;
                            }
                            else if (PropExExtent != 0)
                            {
                                // Size extent calc might suffer from rounding error
                                SpecialChars =
                                         Math.Abs(size.cx - PropExExtent) * 100 / PropExExtent > 5;
                                // Placement switches to per character when GDI differs from the
                                // record total by more than 5 percent (1060 against 1000 gives 6),
                                // or, with PropMinimizeFileSize, when GDI is wider by more than a
                                // fifth of the average advance (400 over 4, measured 425: 25 >
                                // 20).
                                if ((SpecialChars == false) &&
                                        (size.cx > TotalExtent) && (uCountOfChars > 0) && PropMinimizeFileSize)
                                {
                                    int AvgWidth = TotalExtent / uCountOfChars;
                                    int TempInt = size.cx - TotalExtent;
                                    if (TempInt > (int)(AvgWidth * 0.2))
                                        SpecialChars = true;
                                }
                            }
                        }
                    }
                }
                // Glyph path: picks a font file that covers the characters, shapes the text,
                // registers each glyph, and rebuilds the advances per glyph.
                if (ForceShort)
                {
                    IntPtr PrevFont = (IntPtr)0;
                    IntPtr NewFont = (IntPtr)0;
                    IntPtr GlyphDC;
                    int GcpFlags = 18; // GCP_REORDER | GCP_GLYPHSHAPE
                    bool RtlReading = True(Option & 0x80);
                    // Right-to-left text adds ligature forming, and its Arabic content is checked
                    // so shaping can go to Uniscribe first.
                    if (True(Option & 0x80))
                        GcpFlags |= 0x20; // GCP_LIGATE
                    if (True(Option & 0x80))
                        HasArabic = HasArabicText(WStr, uCountOfChars);
                    LogFont = GetLogFont();
                    // Bold and italic start from the logical font and are cleared below when the
                    // chosen font file already provides them.
                    if (LogFont.lfWeight > FW_REGULAR)
                        IsBold = true;
                    if (LogFont.lfItalic != 0)
                        IsItalic = true;
                    InCurrentFont = true;
                    // Returns an index into FontFile for a font that can render these characters,
                    // or a negative value; InCurrentFont tells whether the DC's selected font can
                    // be used for shaping.
                    RotFileId = GetUnicodeFontFile(WStr, uCountOfChars, out InCurrentFont, ForceClipOff, True(Option & ETO_GLYPH_INDEX));
                    // With no usable font file, wide text is dropped, while single-byte text falls
                    // back to the byte path.
                    if (RotFileId < 0)
                    {
                        if (!ForceClipOff)
                            return (true);
                        Str = new byte[uCountOfChars + 1];
                        for (j = 0; j < uCountOfChars; j++)
                            Str[j] = (byte)WStr[j];
                        Str[j] = 0;
                        ForceShort = false;
                    }
                    else
                    {
                        // A font file that is already italic or bold needs no synthetic slant or
                        // overprinting.
                        if (FontFile[RotFileId].IsItalic)
                            IsItalic = false;
                        if (FontFile[RotFileId].IsBold)
                            IsBold = false;
                        // When the chosen file has the same face as the logical font but is not
                        // itself bold, specific faces get synthetic bold with their own number of
                        // passes.
                        if (strcmpi(LogFont.lfFaceName, FontFile[RotFileId].lFont.lfFaceName) == 0 &&
                            LogFont.lfWeight > FW_REGULAR && !IsBold)
                        {
                            if (!IsBold && LogFont.lfFaceName.IndexOf("Klavika") >= 0)
                            {
                                IsBold = true;
                                TextExtH = 6;
                            }
                            if (!IsBold && strcmpi(LogFont.lfFaceName, "Franklin Gothic Book") == 0)
                            {
                                IsBold = true;
                                TextExtH = 6;
                            }
                            if (!IsBold && strcmpi(LogFont.lfFaceName, "Futura Lt BT") == 0 && PropEmbedFonts)
                            {
                                IsBold = true;
                                TextExtH = 4;
                            }
                        }
                        // Bold text starting with an Indian-script character uses only 2 overprint
                        // passes.
                        if (IsBold && IsIndianChar((char)WStr[0]))
                            TextExtH = 2;
                        // When the font file differs from the selected font, a matching font is
                        // created and selected into a screen DC for shaping, keeping the logical
                        // font's size and style.
                        if (!InCurrentFont)
                        {
                            LogFont = GetLogFont();
                            LogFont.lfFaceName = FontFile[RotFileId].lFont.lfFaceName;
                            LogFont.lfCharSet = FontFile[RotFileId].lFont.lfCharSet;
                            if (LogFont.lfCharSet <= 1 && !ForceClipOff && HasArabicText(WStr, uCountOfChars))
                                LogFont.lfCharSet = 178; // ARABIC_CHARSET
                            LogFont.lfPitchAndFamily = FontFile[RotFileId].lFont.lfPitchAndFamily;
                            ChangedLogFont = true;
                            NewFont = CreateFontIndirect(ref LogFont);
                            // If the substitute font can't be created, the record is skipped.
                            if (NewFont == (IntPtr)0)
                                return (true);
                            GlyphDC = Win32.GetDC((IntPtr)0);
                            PrevFont = Win32.SelectObject(GlyphDC, NewFont);
                        }
                        else
                        {
                            // The metafile DC is used for shaping when its current font covers the
                            // text.
                            if (False(hMetaDC))
                                hMetaDC = GetMetaDC();
                            GlyphDC = hMetaDC;
                        }
                        int maxglyphs;
                        // Shaping can produce more glyphs than characters; the buffer allows twice
                        // the count plus 16, e.g. 36 for 10 characters.
                        maxglyphs = uCountOfChars * 2 + 16;
                        PdfWStr = new ushort[maxglyphs + 1];
                        // Glyph-index input needs no shaping; each index is registered with 0xffff
                        // standing for unknown source characters.
                        if (True(Option & ETO_GLYPH_INDEX))
                        {
                            // Just use the glyph indices right off.
                            for (j = 0; j < uCountOfChars; j++)
                            {
                                PdfWStr[j] = WStr[j];
                                AddToGlyphTable(GlyphDC, RotFileId, PdfWStr[j], 0xffff, 0xffff, 0xffff);
                            }
                        }
                        else // The text is not indexed by glyph, so transform it before we add it to the font.
                        {
                            // CompNext, Orders and sizes are sized to the glyph or character
                            // counts that the shaping calls may write.
                            CompNext = new int[maxglyphs + 1];
                            int[] Orders = new int[uCountOfChars + 1];
                            byte[] sizes = new byte[uCountOfChars + 1];
                            // PdfCharCount is set only here, and only for PDF/A or tagged output;
                            // later it turns on the marked-content span and the actual-text copy.
                            if (PdfA || tagged)
                                PdfCharCount = uCountOfChars;
                            GCP_RESULTS gcpRes = new GCP_RESULTS();
                            gcpRes.lStructSize = Marshal.SizeOf(gcpRes);
                            // lpOrder gets one zeroed 32-bit slot per character.
                            // GetCharacterPlacement fills it with the output glyph position of
                            // each input character.
                            gcpRes.lpOrder = Marshal.AllocCoTaskMem((uCountOfChars + 1) * Marshal.SizeOf(Orders[0]));
                            for (j = 0; j < uCountOfChars; j++)
                                Marshal.WriteInt32(gcpRes.lpOrder, j * Marshal.SizeOf(Orders[0]), 0);

                            gcpRes.lpGlyphs = Marshal.AllocCoTaskMem((maxglyphs + 1) * Marshal.SizeOf(PdfWStr[0]));
                            for (j = 0; j < maxglyphs; j++)
                                Marshal.WriteInt16(gcpRes.lpGlyphs, j * Marshal.SizeOf(PdfWStr[0]), 0);

                            // nGlyphs tells the shaping call the buffer capacity and comes back as
                            // the number of glyphs produced.
                            gcpRes.nGlyphs = maxglyphs;
                            // k keeps the original character count, because uCountOfChars is
                            // replaced by the glyph count after shaping.
                            k = uCountOfChars;
                            if (RtlReading)
                            {
                                // For right-to-left text a class array is supplied with its first
                                // entry preset, and GCP_CLASSIN makes the call use it.
                                gcpRes.lpClass = Marshal.AllocCoTaskMem((uCountOfChars + 1) * Marshal.SizeOf(sizes[0]));
                                for (j = 0; j < uCountOfChars; j++)
                                    Marshal.WriteByte(gcpRes.lpClass, j, 0);
                                Marshal.WriteByte(gcpRes.lpClass, 0, 80);
                                GcpFlags |= 0x80000; // GCP_CLASSIN
                            }
                            int PlaceResult;
                            // Indian-script or Arabic text is shaped by Uniscribe first, which
                            // also returns per-glyph offsets in msize and nsize;
                            // GetCharacterPlacement is the fallback.
                            if (IsIndianChar((char)WStr[0]) || HasArabic)
                            {
                                msize = new int[maxglyphs + 1];
                                nsize = new int[maxglyphs + 1];
                                PlaceResult = UniscribeCharacterPlacement(
                                                            GlyphDC,                      /* device context*/
                                                            WStr,                         /* glyph indices */
                                                            uCountOfChars,                /* length of ws  */
                                                            null,                         /* cluster map */
                                                            gcpRes.lpOrder,               /* lpOrder input */
                                                            null,                         /* inGlyph Props */
                                                            gcpRes.lpGlyphs,              /* lpGlyphs out*/
                                                            ref gcpRes.nGlyphs,           /* nGlyphs  */
                                                            CompNext,
                                                            msize,
                                                            nsize);
                                // GetCharacterPlacement returns width and height packed into one
                                // value, so a zero low word is treated as failure.
                                if ((PlaceResult & 0xFFFF) == 0)
                                {
                                    PlaceResult = Win32.GetCharacterPlacement(
                                                            GlyphDC,                      /* device context*/
                                                            WStr,                         /* glyph indices */
                                                            uCountOfChars,                /* length of str */
                                                            0,                            /* no max extent */
                                                            ref gcpRes,                   /* struct back'nfo */
                                                            GcpFlags);
                                    // After the fallback there are no per-glyph offsets, so both
                                    // arrays are dropped; this also keeps the Arabic rescaling
                                    // branch below from running.
                                    nsize = null;
                                    msize = null;
                                }
                            }
                            else
                            {
                                // Other text uses GetCharacterPlacement first, and Uniscribe only
                                // if that fails.
                                PlaceResult = Win32.GetCharacterPlacement(
                                                            GlyphDC,       /* device context*/
                                                            WStr,          /* glyph indices */
                                                            uCountOfChars, /* length of str */
                                                            0,             /* no max extent */
                                                            ref gcpRes,    /* struct back'nfo */
                                                            GcpFlags);

                                if ((PlaceResult & 0xFFFF) == 0) // Try to use a best efforts placement, bad glyphs and all.
                                {
                                    PlaceResult = UniscribeCharacterPlacement(
                                                            GlyphDC,                      /* device context*/
                                                            WStr,                         /* glyph indices */
                                                            uCountOfChars,                /* length of str */
                                                            null,                         /* cluster map */
                                                            gcpRes.lpOrder,               /* lpOrder input */
                                                            null,                         /* inGlyph Props */
                                                            gcpRes.lpGlyphs,              /* lpGlyphs out*/
                                                            ref gcpRes.nGlyphs,           /* nGlyphs  */
                                                            CompNext,
                                                            null,
                                                            null);
                                }
                            }
                            // An empty string always yields zero glyphs whatever the call
                            // reported.
                            if (uCountOfChars == 0)
                                gcpRes.nGlyphs = 0;

                            // On success the loops below run over glyphs instead of characters.
                            if ((PlaceResult & 0xFFFF) != 0) // Transformation was possible.
                                uCountOfChars = gcpRes.nGlyphs;
                            // high, low and extra record up to three source characters per glyph,
                            // so a ligature can be mapped back to the text it came from.
                            ushort[] high = new ushort[uCountOfChars + 1];
                            ushort[] low = new ushort[uCountOfChars + 1];
                            ushort[] extra = new ushort[uCountOfChars + 1];
                            for (j = 0; j < uCountOfChars; j++)
                                high[j] = low[j] = extra[j] = 0;
                            int MPtr = 0;
                            int szint = Marshal.SizeOf(Type.GetType("System.Int32"));
                            // Each source character is filed under the glyph that lpOrder assigns
                            // it, or under its own index when placement returned zero; a fourth
                            // character for the same glyph replaces the one in extra.
                            for (j = 0; j < k; j++)
                            {
                                int orders = j;
                                if (PlaceResult != 0)
                                {
                                    orders = Marshal.ReadInt32(gcpRes.lpOrder, MPtr);
                                    MPtr += szint;
                                }
                                if (high[orders] == 0)
                                    high[orders] = WStr[j];
                                else if (low[orders] == 0)
                                    low[orders] = WStr[j];
                                else extra[orders] = WStr[j];
                            }
                            int ShPtr = 0; // Short pointer
                            szint = Marshal.SizeOf(Type.GetType("System.Int16"));
                            // Glyphs are read from the shaping buffer as 16-bit values in order.
                            for (j = 0; j < uCountOfChars; j++)
                            {
                                bool PlacementWorked = (PlaceResult & 0xFFFF) != 0;
                                PdfWStr[j] = (ushort)Marshal.ReadInt16(gcpRes.lpGlyphs, ShPtr);
                                // A missing glyph, or a failed placement, falls back to looking up
                                // the character's glyph directly.
                                if (PdfWStr[j] == 0 || !PlacementWorked)
                                {
                                    PdfWStr[j] = GetGlyphIndex(GlyphDC, WStr[j]);
                                    if (PdfWStr[j] == 0xFFFF)
                                    {
                                        // If even the direct lookup fails, single-byte characters
                                        // use the font file's LowGlyphs table and wider ones use a
                                        // fixed LowGlyphs entry.
                                        if (WStr[j] < 256)
                                        {
                                            PdfWStr[j] = FontFile[RotFileId].LowGlyphs[WStr[j]];
                                            high[j] = WStr[j];
                                        }
                                        else
                                        {
                                            high[j] = FontFile[RotFileId].LowGlyphs[46];
                                            PdfWStr[j] = FontFile[RotFileId].LowGlyphs[46];
                                        }
                                    }
                                }
                                ShPtr += szint;
                            }
                            // Each buffer from AllocCoTaskMem is freed once read; lpOrder stays
                            // alive until the order values have been copied.
                            Marshal.FreeCoTaskMem(gcpRes.lpGlyphs);
                            if (RtlReading)
                                Marshal.FreeCoTaskMem(gcpRes.lpClass);
                            MPtr = 0;
                            szint = Marshal.SizeOf(Type.GetType("System.Int32"));
                            // The order of each source character is copied to a managed array so
                            // advances can be regrouped per glyph.
                            for (j = 0; j < k; j++)
                            {
                                Orders[j] = Marshal.ReadInt32(gcpRes.lpOrder, MPtr);
                                MPtr += szint;
                            }
                            Marshal.FreeCoTaskMem(gcpRes.lpOrder);
                            // Each output glyph is registered with its source characters so the
                            // font table can map it back to text.
                            for (j = 0; j < uCountOfChars; j++)
                                AddToGlyphTable(GlyphDC, RotFileId, PdfWStr[j], high[j], low[j], extra[j]);
                            extra = low = high = null;
                            int[] TempArray = new int[uCountOfChars + 1];
                            for (j = 0; j < uCountOfChars; j++)
                                TempArray[j] = 0;
                            // For shaped Indian-script or Arabic text, Uniscribe's advances are
                            // scaled so their sum matches the record total. CompNext {30,50,20}
                            // with a record total of 250 gives {75,125,50}.
                            if (IsIndianChar((char)WStr[0]) && (uCountOfChars > 1) && ((PlaceResult & 0xFFFF) != 0))
                            {
                                int RefWidth = 0;
                                int NewWidth = 0;
                                for (j = 0; j < uCountOfChars; j++)
                                    NewWidth += CompNext[j];
                                for (j = 0; j < k; j++)
                                    RefWidth += ExtArray[j];
                                for (j = 0; j < uCountOfChars; j++)
                                    TempArray[j] = MulDiv(CompNext[j], RefWidth, NewWidth);
                            }
                            else if ((HasArabic == true) && (nsize != null))
                            {
                                int RefWidth = 0;
                                int NewWidth = 0;
                                for (j = 0; j < uCountOfChars; j++)
                                    NewWidth += CompNext[j];
                                for (j = 0; j < k; j++)
                                    RefWidth += ExtArray[j];
                                for (j = 0; j < uCountOfChars; j++)
                                    TempArray[j] = MulDiv(CompNext[j], RefWidth, NewWidth);
                            }
                            else
                            {
                                // Otherwise each source character's advance is added to the glyph
                                // it maps to, so a ligature of characters advancing 40 and 45 gets
                                // 85.
                                for (j = 0; j < k; j++)
                                {
                                    int pos = (PlaceResult != 0) ? Orders[j] : j;
                                    TempArray[pos] += ExtArray[j];
                                }
                            }
                            ExtArray = TempArray;
                            // On this path LeftOffset is dropped once shaping has run, since the
                            // advances were already regrouped.
                            if (ExtExpand != 0)
                                LeftOffset = 0;
                        }

                        // The temporary font and screen DC are only needed for shaping and are
                        // released before output.
                        if (!InCurrentFont)
                        {
                            Win32.SelectObject(GlyphDC, PrevFont);
                            Win32.DeleteObject(NewFont);
                            Win32.ReleaseDC((IntPtr)0, GlyphDC);
                        }
                    }
                }
                else
                {
                    // Byte string treatment
                    Str = new byte[uCountOfChars + 1];
                    // The byte path terminates the string at index uCountOfChars.
                    for (j = 0; j < uCountOfChars; j++)
                        Str[j] = (byte)WStr[j];
                    Str[j] = 0;
                }


            }
            else
            { // Byte string treatment
                // Single-byte record without embedding: the bytes are copied directly.
                ofs = lStringLength - LowValue;
                AryPtr = IntPtrOffset(pData, ofs);
                Str = new byte[uCountOfChars + 1];
                Marshal.Copy(AryPtr, Str, 0, uCountOfChars);
                // j still equals uCountOfChars from the advance-summing loop, so this writes the
                // terminator after the last byte.
                Str[j] = 0;
            }

            // Transfer cached information to local vars.
            if (ChangedLogFont)
                szFaceName = LogFont.lfFaceName;
            else
            {
                // Without a substituted font the face and LOGFONT come from the DC; the byte path
                // writes the DC face name into it for the font table.
                szFaceName = GetTextFace();
                LogFont = GetLogFont();
                if (!ForceShort)
                    LogFont.lfFaceName = szFaceName;
            }
            // Test for rotation, because it changes clipping.
            Angle = LogFont.lfEscapement / 10;
            // Measures whether device Y grows downward by transforming (0,0) and (0, ten times the
            // font height); a smaller Y for the second point means the axis points up, and the
            // text is treated as flipped.
            OP_POINT[] EscMeasure = new OP_POINT[2];
            EscMeasure[0] = new OP_POINT();
            EscMeasure[1] = new OP_POINT();
            EscMeasure[1].y = EscMeasure[0].y = EscMeasure[1].x = EscMeasure[0].x = 0;
            EscMeasure[1].y = Math.Abs(LogFont.lfHeight) * 10;
            LogicalToDevice(EscMeasure, 2);
            // Map modes 2–5 always count as flipped, without measuring.
            if (CurMapMode == 2 || CurMapMode == 3 || CurMapMode == 4 ||
                CurMapMode == 5) // metric and English mapping modes
                IsRotatedText = true;
            else
                IsRotatedText = EscMeasure[1].y < EscMeasure[0].y;

            if (IsRotatedText && Angle != 0)
            {
                // Angles from 270 up to 360 are folded into the negative range.
                if (Angle >= 270 && Angle < 360)
                    Angle = Angle - 360;
                // Only for flipped text: angles in 270–359 become negative, and those from -90 to
                // -1 become 180 plus their size, so 300 becomes -60 and then 240.
                if (Angle < 0 && Angle >= -90)
                {
                    Angle = Math.Abs(Angle);
                    Angle = Angle + 180;
                }
            }

            // Registers the face, with its glyph-path flag and font file, and returns the number
            // used in the /F font name.
            FontId = AddToFontTable(szFaceName, LogFont, ForceShort, RotFileId);

            //
            // Check for center or right alignment, and adjust the origin.
            //
            if (!XRight && !XCenter)
            { }
            else if (Angle == 0)
            {
                // Horizontal text shifts left by half or all of the summed advances.
                if (XCenter)
                    OriginX -= PropExExtent / 2;
                else if (XRight)
                    OriginX -= PropExExtent;
            }
            else
            {
                // Rotated text moves the origin back along the baseline. For Angle 90 centred with
                // extent 200, the angle becomes 270, cos is 0 and sin is -1, so OriginY grows by
                // 100.
                int angle = 180 + Angle;
                if (XCenter)
                    PropExExtent = PropExExtent / 2;
                int tdx = (int)(PropExExtent * Math.Cos(angle * PI / 180.0));
                int tdy = (int)(PropExExtent * Math.Sin(angle * PI / 180.0));
                OriginX += tdx;
                OriginY -= tdy;
                // OrigY follows the moved origin, then is taken from the baseline back to the
                // aligned edge.
                OrigY = OriginY;
                if (YBottom)
                    OrigY += tm.tmDescent;
                else if (YTop)
                    OrigY -= tm.tmAscent;
            }

            // If the text is updating the current position, do so.
            if (True(TextAlignment & TA_UPDATECP))
                MoveToX += PropExExtent;
            // The background colour is used for both fills below.
            TextColor = GetBkColor();

            // ETO_OPAQUE fills the record's clip rectangle. The q/Q pair saves and restores the
            // graphics state around the fill, so its colour and matrices don't leak into the text.
            if (True(Option & 2)) // ETO_OPAQUE
            {
                CurrentX = ExtTextOut.BoundsLeft;
                CurrentY = ExtTextOut.BoundsTop;

                WritePdfText(o, "q ", false);
                if (Angle != 0)
                {
                    float sa = (float)Math.Sin(Angle * PI / 180.0);
                    float ca = (float)Math.Cos(Angle * PI / 180.0);
                    // Flipped text first mirrors the coordinate system at the rectangle corner,
                    // then applies the rotation there.
                    if (IsRotatedText)
                    {
                        cstr = String.Format("-1 0 0 1 {0} {1} cm ", CurrentX, -CurrentY);
                        WritePdfText(o, cstr, false);
                        CurrentY = CurrentX = 0;
                    }
                    cstr = String.Format("{0} {1} {2} {3} {4} {5} cm ",
                        FloatToStr(ca), FloatToStr(sa), FloatToStr(-sa),
                        FloatToStr(ca), CurrentX, -CurrentY);
                    WritePdfText(o, cstr, false);
                    CurrentY = CurrentX = 0;
                }

                // The returned flag decides whether EndNonStruct must be called after the fill.
                bool TagImage = BeginNonStruct();
                WriteColor(TextColor, false);
                // The PDF re operator takes x, y, width and height; Y values are negated here as
                // throughout this method.
                cstr = String.Format("{0} {1} {2} {3} re f ", CurrentX, -CurrentY, ClipWidth, -ClipHeight);
                WritePdfText(o, cstr, false);
                WritePdfText(o, "Q", true);
                PopState();
                if (TagImage)
                    EndNonStruct();
            }
            // An opaque background mode also paints a rectangle behind the text, as wide as the
            // summed advances and as tall as ascent plus descent.
            if ((uCountOfChars > 0) && (GetBkMode() != TRANSPARENT))
            {
                CurrentX = OriginX;
                // The rectangle starts at the top of the text cell, one ascent above the baseline.
                CurrentY = OriginY - tm.tmAscent;
                WritePdfText(o, "q ", false);
                if (Angle != 0)
                {
                    float sa = (float)Math.Sin(Angle * PI / 180.0);
                    float ca = (float)Math.Cos(Angle * PI / 180.0);
                    if (IsRotatedText)
                    {
                        cstr = String.Format("-1 0 0 1 {0} {1} cm ", CurrentX, -CurrentY);
                        WritePdfText(o, cstr, false);
                        CurrentY = CurrentX = 0;
                    }
                    cstr = String.Format("{0} {1} {2} {3} {4} {5} cm ",
                        FloatToStr(ca), FloatToStr(sa), FloatToStr(-sa),
                        FloatToStr(ca), CurrentX, -CurrentY);
                    WritePdfText(o, cstr, false);
                    CurrentY = CurrentX = 0;
                }
                else if (IsRotatedText)
                {
                    // Flipped but unrotated text mirrors Y at the baseline; CurrentY becomes
                    // relative to it.
                    cstr = String.Format("1 0 0 -1 {0} {1} Tm ", CurrentX, -OrigY);
                    WritePdfText(o, cstr, false);
                    CurrentX = 0;
                    CurrentY = CurrentY - OrigY;
                }

                // Horizontal scaling widens or narrows the background rectangle by the same factor
                // as the text.
                if (ExtScaleX != 0 && Angle == 0)
                {
                    cstr = String.Format("{0} 0 0 1 0 0 Tm ",
                        FloatToStr((100 + ExtScaleX) / 100F));
                    WritePdfText(o, cstr, false);
                }
                // Output the opaquing rectangle.
                bool TagImage = BeginNonStruct();
                WriteColor(TextColor, false);
                cstr = String.Format("{0} {1} {2} {3} re f ", CurrentX, -CurrentY, PropExExtent,
                    -(tm.tmAscent + tm.tmDescent));
                WritePdfText(o, cstr, false);
                WritePdfText(o, "Q", true);
                PopState();
                if (TagImage)
                    EndNonStruct();
            }

            // Emit pdf parameters required to paint the text.
            cstr = String.Format("BT /F{0} {1} Tf ", FontId,
                             StretchNextFont ? FloatToStr(Math.Abs(LogFont.lfHeight) / FontESAdj) : Math.Abs(LogFont.lfHeight).ToString());
            // The Tf size is the absolute logical height, divided by FontESAdj when widths were
            // measured with the enlarged font.
            WritePdfText(o, cstr, false);

            if (PropCharScale != 100)
            {
                // Tz sets horizontal scaling as a percentage; 100 is the default and is not
                // written.
                cstr = String.Format("{0} Tz ", PropCharScale);
                WritePdfText(o, cstr, false);
            }

            // Determine the color for text.
            TextColor = GetTextColor();

            // Emit the pdf operator for setting the text color.
            if (TextColor != 0 && TextColor != 0x00010101)
            {
                // Two colour values are written as black with the gray operator instead of through
                // WriteColor.
                WriteColor(TextColor, false);
            }
            else
                WritePdfText(o, "0 g ", false);

            // Check if this is a rotated string.
            if (Angle != 0)
            {
                float sa = (float)Math.Sin(Angle * PI / 180.0);
                float ca = (float)Math.Cos(Angle * PI / 180.0);
                // Tm sets the text matrix outright, so later Td moves are relative to this origin;
                // the origin variables are zeroed to match.
                if (IsRotatedText)
                {
                    cstr = String.Format("-1 0 0 1 {0} {1} cm ", OriginX, -OrigY);
                    WritePdfText(o, cstr, false);
                    OriginX = 0;
                    OriginY = OriginY - OrigY;
                    OrigY = 0;
                }
                // Standard rotation matrix: cos, sin, -sin, cos, then the translation.
                cstr = String.Format("{0} {1} {2} {3} {4} {5} Tm ",
                    FloatToStr(ca), FloatToStr(sa), FloatToStr(-sa),
                    FloatToStr(ca), OriginX, -OrigY);
                WritePdfText(o, cstr, false);
                OriginX = 0;
                OriginY = OriginY - OrigY;
            }
            else if (IsRotatedText)  // have measured height but no angle
            {
                // Flipped text without an angle gets a text matrix that mirrors Y at the baseline.
                cstr = String.Format("1 0 0 -1 {0} {1} Tm ", OriginX, -OrigY);
                WritePdfText(o, cstr, false);
                OriginX = 0;
                OriginY = OriginY - OrigY;
            }
            if (ExtScaleX != 0)
            {
                // We need to compress or stretch the text.
                float xscale = ((100 + ExtScaleX) / 100F);
                // ExtScaleX is a percentage change: -20 gives a scale of 0.8.
                cstr = String.Format("{0} 0 0 1 {1} 0 Tm ",
                    FloatToStr(xscale), OriginX);
                WritePdfText(o, cstr, false);
                OriginX = 0;
                // The matrix also scales advances, so each is divided by the scale with rounding
                // (40 becomes 50 at 0.8) to keep positions unchanged.
                for (j = 0; j < uCountOfChars; j++)
                    ExtArray[j] = (int)(ExtArray[j] / xscale + 0.5);
                LeftOffset = (int)(LeftOffset / xscale + 0.5);
            }
            if (IsItalic && Angle == 0)
            {
                // Synthetic italic shears the text by tan(15°), about 0.268; the start moves by
                // OriginY times that, e.g. 26 for 100.
                float italic = (float)Math.Tan(PI / 12.0);
                cstr = String.Format("1 0 {0} 1 {1} 0 Tm ", FloatToStr(italic), OriginX);
                WritePdfText(o, cstr, false);
                OriginX = (int)(OriginY * italic);
            }
            if (ForceShort)
            {
                // GlyphX holds the next relative Td move: the origin for the first glyph, then the
                // previous glyph's advance.
                float GlyphX = OriginX;
                int GlyphY = OriginY;
                int Passes;
                // Bold without a bold font file overprints the string TextExtH times, each pass
                // shifted slightly.
                if (IsBold)
                    Passes = TextExtH;
                else
                    Passes = 1;
                float undone = 0F;
                bool MarkedContent = false;

                // For PDF/A or tagged output, the text is wrapped in a marked-content span tied to
                // a structure element.
                if ((PdfCharCount > 0) && (PdfA || tagged))
                {
                    int ParaId = 0;
                    if (Elements == null || TotalEles == 0)
                        AllocEleTable();
                    // Searches backwards for the last element whose CellId matches ExtCellId; if
                    // there is none, the last element is used.
                    for (j = TotalEles - 1; j >= 0; j--)
                    {
                        if (Elements[j].CellId == ExtCellId)
                            break;
                    }
                    if (j >= 0)
                        ParaId = j;
                    else
                        ParaId = TotalEles - 1;

                    // Mark begining of BDC section that wraps text
                    if (TagArtifact == 0)                          // If 1 this is an Artifact.
                    {
                        // Each span gets an MCID record carrying the page, font, colour, size and
                        // angle, and the element keeps its first and last MCID.
                        int TX = AllocMcid();
                        mcid[TX].page = o.TotalPages;
                        mcid[TX].McidNbr = CurMCID++;
                        mcid[TX].ParaId = ParaId;
                        if (Elements[ParaId].FirstMcid == -1)
                            Elements[ParaId].FirstMcid = TX;
                        Elements[ParaId].LastMcid = TX;
                        mcid[TX].FontId = FontId;
                        mcid[TX].TextColor = (int)TextColor;
                        // ExtTwipsSize is divided by 10, so 240 is stored as 24.
                        mcid[TX].PointSize2 = ExtTwipsSize / 10;
                        mcid[TX].TextAngle = Angle;
                        mcid[TX].BkColor = (int)ExtTextBkColor;
                        mcid[TX].SuppressText = ExtHideText;
                        if (!ExtHideText)
                        {
                            // Actual text is copied again from the raw record characters, up to
                            // the lesser of the current glyph count and PdfCharCount.
                            int TextLen = Math.Min(uCountOfChars, PdfCharCount);
                            if (type == EmfPlusRecordType.EmfExtTextOutW)
                            {
                                ofs = lStringLength - LowValue;
                                IntPtr vs = IntPtrOffset(pData, ofs);
                                short[] usbuf = new short[TextLen];
                                Marshal.Copy(vs, usbuf, 0, TextLen);
                                char[] cabuf = new char[TextLen];
                                for (j = 0; j < TextLen; j++)
                                    cabuf[j] = (char)usbuf[j];
                                mcid[TX].ActualText = new String(cabuf);
                            }
                            else
                            {
                                ofs = lStringLength - LowValue;
                                IntPtr vs = IntPtrOffset(pData, ofs);
                                byte[] wbuf = new byte[TextLen + 1];
                                Marshal.Copy(vs, wbuf, 0, TextLen);
                                char[] cabuf = new char[TextLen];
                                for (j = 0; j < TextLen; j++)
                                    cabuf[j] = (char)wbuf[j];
                                mcid[TX].ActualText = new String(cabuf);
                            }
                        }
                        // Opens the span with BDC; EMC closes it after every pass.
                        cstr = String.Format("/Span <</MCID {0} >> BDC ", mcid[TX].McidNbr);
                        WritePdfText(o, cstr, false);
                        MarkedContent = true;
                    }
                }
                for (k = 0; k < Passes; k++)
                {
                    int OffInitX, OffInitY;
                    OffInitX = OffInitY = 0;
                    for (j = 0; j < uCountOfChars; j++)
                    {
                        ushort gl = PdfWStr[j];
                        // msize and nsize give Uniscribe's per-glyph offsets; with no offsets both
                        // are 0.
                        int ofy = (msize != null) ? msize[j] : 0;
                        int oty = (nsize != null) ? nsize[j] : 0;
                        // Td is relative to the previous position, so the previous glyph's offset
                        // is taken back and the current one applied.
                        cstr = String.Format("{0} {1} Td", FloatToStr(GlyphX - OffInitY + ofy),
                            -GlyphY - OffInitX + oty);
                        WritePdfText(o, cstr, false);
                        OffInitY = ofy;
                        OffInitX = oty;
                        WritePdfText(o, "[<", false);
                        // Each glyph index is written as two hex bytes, high byte first, inside a
                        // TJ array.
                        int PS = gl >> 8;
                        PutPdfHexChar(o, (char)PS);
                        PS = gl & 0xff;
                        PutPdfHexChar(o, (char)PS);
                        WritePdfText(o, ">] TJ ", false);
                        // The next move is this glyph's advance plus LeftOffset, divided by
                        // FontESAdj. Vertical movement applies only to the first glyph.
                        GlyphX = (ExtArray[j] + LeftOffset) / FontESAdj;
                        undone += (ExtArray[j] + LeftOffset);
                        GlyphY = 0;
                    }
                    // Spread tracking padding around between start & end of string.
                    if (k + 1 < Passes)
                    {
                        // Between bold passes the position returns to the start of the string,
                        // shifted by the average advance divided by 200, or by 1 when that is 0;
                        // 400 over 4 glyphs gives 0.5.
                        float justify = undone / uCountOfChars / 200F;
                        if (justify == 0)
                            justify = 1.0F;
                        // The last glyph's advance was never written as a Td, so it is removed
                        // from the distance to move back.
                        undone -= ((ExtArray[uCountOfChars - 1] - OffInitY + LeftOffset) / FontESAdj);
                        cstr = String.Format("{0} {1} Td ", FloatToStr(-OriginX - undone + justify), 0);
                        WritePdfText(o, cstr, true);
                        GlyphX = OriginX;
                        undone = 0F;
                    }
                }
                if (MarkedContent)
                    WritePdfText(o, "EMC ", false);
            }
            else if (LeftOffset == 0 && !SpecialChars && (PropCharScale == 100)) /* short string writing method */
            {
                int EscapeCount = 0;
                // Single-string path: one Td to the origin, then the whole byte string as a
                // literal shown with Tj.
                cstr = String.Format("{0} {1} Td", OriginX, -OriginY);
                WritePdfText(o, cstr, false);
                WritePdfText(o, "(", false);
                int Len = uCountOfChars;
                for (j = 0; j < Len; j++)
                {
                    // PDF literal strings must escape backslash and both parentheses, so they are
                    // counted first and the plain case is written in one call.
                    if (Str[j] == '\\' || Str[j] == '(' || Str[j] == ')')
                        EscapeCount++;
                }
                if (EscapeCount == 0)
                    WritePdfText(o, Str, Len, false);
                else
                {
                    byte ch = 0;
                    byte[] s2 = new byte[Len + 1];
                    j = k = 0;
                    // Runs between escaped characters are flushed, each escaped byte gets a
                    // backslash before it, and j == Len flushes the last run.
                    while (j <= Len)
                    {
                        if (j < Len)
                            ch = Str[j];
                        bool IsEscaped = ch == '\\' || ch == '(' || ch == ')';
                        if (j == Len || IsEscaped)
                        {
                            if (k > 0)
                            {
                                s2[k] = 0;
                                WritePdfText(o, s2, k, false);
                                k = 0;
                            }
                            if (j == Len)
                                break;
                            WritePdfText(o, "\\", false);
                        }
                        s2[k] = ch;
                        j++;
                        k++;
                    }
                }
                WritePdfText(o, ") Tj ", false);
            }
            else
            {
                // Char by char placement.
                float CharX = OriginX;
                int CharY = OriginY;
                // Char-by-char path: each byte gets its own Td move and its own Tj string.
                for (j = 0; j < uCountOfChars; j++)
                {
                    char ch = (char)Str[j];
                    cstr = String.Format("{0} {1} Td", FloatToStr(CharX), -CharY);
                    WritePdfText(o, cstr, false);
                    WritePdfText(o, "(", false);
                    if (ch == '\\' || ch == '(' || ch == ')')
                        WritePdfText(o, "\\", false);
                    WritePdfText(o, new String(ch, 1), false);
                    WritePdfText(o, ") Tj ", false);
                    // The next Td moves by this character's advance divided by FontESAdj; only the
                    // first move carries the vertical offset.
                    CharX = ExtArray[j] / FontESAdj;
                    CharY = 0;
                }
            }
            // ET ends the text object; underline and strike-out are drawn afterwards as lines.
            WritePdfText(o, "ET ", false);
            if (LogFont.lfUnderline != 0)
            {
                // Underline runs along the baseline for the summed advances, with a thickness of
                // ascent/20: 40 for an ascent of 800.
                DoLineTo2(OriginX, OriginY, OriginX + PropExExtent, OriginY,
                         tm.tmAscent / 20, TextColor, 0);
            }
            if (LogFont.lfStrikeOut != 0)
            {
                // Strike-out sits a quarter of the ascent above the baseline: 200 above for an
                // ascent of 800.
                int StrikeY = OriginY - tm.tmAscent / 4;
                DoLineTo2(OriginX, StrikeY, OriginX + PropExExtent, StrikeY,
                          tm.tmAscent / 20, TextColor, 0);
            }
            // One-shot settings from earlier records are cleared so the next text record starts
            // without them.
            ExtFontId = -1;
            ExtExpand = 0;
            ExtScaleX = 0;
            // Restores the font that was replaced by the enlarged measuring font, then deletes the
            // enlarged font.
            if (OldFont != (IntPtr)0)
                Win32.SelectObject(hMetaDC, OldFont);
            Win32.DeleteObject(HorzFont);
            return (true);
        }

        // Tells whether Count elements of ElemSize bytes at Offset lie within the record data.
        private static bool ExtTextRangeFits(int DataSize, long Offset, int Count, int ElemSize)
        {
            // Nothing is read when the count is zero or negative, so any offset is accepted.
            if (Count <= 0)
                return true;
            // Long arithmetic keeps Count times ElemSize from overflowing: offset 60 with 10
            // four-byte items needs 100 bytes and fits a DataSize of 100, while 11 items don't.
            return Offset >= 0 && Offset + (long)Count * ElemSize <= DataSize;
        }
    }
}
