/*
 * Writes the tagged-PDF logical structure and the ICC colour-profile stream, and keeps the glyph
 * tables used when embedding TrueType fonts. WriteStructTreeObject emits objects in a fixed order:
 * font and paragraph attribute objects, one StructElem per marked-content item, one per element,
 * then Part, Document, the parent tree and its per-page arrays, and last the StructTreeRoot whose
 * number it returns. Because it predicts many object numbers in advance, it relies on
 * BeginPdfObject numbering objects consecutively. SortStructEleTable orders the element table and
 * links parents and children before those objects are written, and AllocMcid and AllocEleTable
 * grow the shared mcid and Elements arrays that feed it. The glyph methods read TrueType tables
 * through GetFontTablePtr to record used glyphs, pull in compound-glyph components and compute
 * advance widths.
 */
using System;

namespace CalvoTia.Pdf
{
  public partial class PdfDocument : DrawingOperations
  {
    /// <summary>
    /// Writes the ICC profile as a three-component stream with a DeviceRGB alternate and returns
    /// its object number. The profile is deflated into pPdf.pResource first; only when SsDeflate
    /// yields no bytes does it fall back to the hex text form with ASCIIHexDecode.
    /// </summary>
    int WriteColorProfileObject()
    {
      PdfConverter.ClsPdfOut pPdf = this.pPdf;
      int obj = 0;
      string sz, buf;
      bool CanCompress = true;
      string Filter = "";
      int AttribLen = 0;
      // StreamType stays 2 while the profile data, compressed or hex, is produced, and it is set
      // back to 0 before BeginPdfObject writes the object header.
      pPdf.StreamType = 2;
      pPdf.ResourceLen = 0;
      pPdf.indents = 8;
      if (CanCompress)
      {
        int outLen = 0;
        byte[] myIn = GetColorProfileBin();
        AttribLen = myIn.Length;
        byte[] OutBytes = this.SsDeflate(myIn, AttribLen, out outLen, false);
        if (outLen > 0)
        {
          // Each deflated byte is widened to one char, so pResource holds the binary stream one
          // byte per char; ResourceLen is the count that the encryption step and FlushPdfResource
          // use.
          pPdf.pResource = new char[outLen];
          for (int i = 0; i < outLen; i++)
            pPdf.pResource[i] = (char)OutBytes[i];
          pPdf.ResourceLen = outLen;
          Filter = "FlateDecode";
        }
        else
          CanCompress = false;
      }
      if (!CanCompress)
      {
        buf = GetColorProfile();
        AttribLen = buf.Length;
        WritePdfText(pPdf, buf, true);
        this.WritePdfText(pPdf, ">", true);
        Filter = "ASCIIHexDecode";
      }
      pPdf.StreamType = 0;
      pPdf.indents = 0;
      obj = BeginPdfObject();
      pPdf.indents = 0;
      // /Length goes through Encoder.AesLen so that it matches the byte count after the optional
      // encryption below, not the raw ResourceLen.
      sz = string.Format("<</Length {0}", Encoder.AesLen(pPdf.ResourceLen));
      WritePdfText(pPdf, sz, false);
      sz = string.Format("/N 3 /Alternate /DeviceRGB /Filter /{0}>>", Filter);
      WritePdfText(pPdf, sz, true);
      WritePdfTextCrLf(pPdf, "stream", true);
      pPdf.indents = 0;
      // Encryption runs in place on pResource, with the object number as key input. With AES the
      // buffer is first grown by 33 chars so the longer encrypted output fits, and ResourceLen is
      // updated by reference.
      if (encrypt && pPdf.ResourceLen > 0)
      {
        if (UseAes)
          pPdf.pResource = ReAlloc(pPdf.pResource, pPdf.ResourceLen + 32 + 1);
        Encoder.EncryptString(pPdf.pResource, ref pPdf.ResourceLen, obj, 0);
      }
      this.FlushPdfResource(pPdf);
      this.WritePdfText(pPdf, "\r\nendstream", true);
      this.EndPdfObject();
      return obj;
    }


    /// <summary>
    /// Calls SortStructEleTable itself after the paragraph attribute pass, so element indices
    /// before that call are unsorted positions and indices after it are sorted ones.
    /// </summary>
    internal int WriteStructTreeObject()
    {
      PdfConverter.ClsPdfOut pPdf = this.pPdf;
      int i, j, k, m, TotalKidObjs, CatalogObj;
      int IdxToObj;
      int offset, NsObj = 0, DocumentObject;
      string sz, TextAlign, WritingMode;
      string FontName = null, Lang;
      int[] ObjId;
      int ParaId, p1, p2, ParentObj;
      bool IsNonStruct = false;
      int FontFirst;
      // Each font takes PointSize2 from the mcids that use it; when several mcids share a font,
      // the last one wins.
      for (i = 0; i < TotalMcids; i++)
      {
        k = mcid[i].FontId;
        if (font != null)
          font[k].PointSize2 = mcid[i].PointSize2;
      }

      string text;
      // Writes one Layout attribute object per font. Span elements point at it through /A, so
      // AttribObj must be set here before the mcid pass.
      for (i = 0; i < TotalFonts; i++)
      {
        font[i].AttribObj = this.BeginPdfObject();
        this.WritePdfText(pPdf, "<<", false);
        text = font[i].lFont.lfFaceName;
        if (text == null) text = "";
        char[] fcopy = new char[text.Length + 1];
        int qq = 0;
        // qq trails q by the number of skipped characters, so removed characters leave no gap; for
        // example, a face of "Times New Roman" yields the name "TimesNewRoman".
        for( int q = 0; q < text.Length; ++q, ++qq )
        {
          char ch = text[q];
          // Since FontName becomes NAME of an element in PDF file, we
          // must NOT include ANY special delimiting chars here.
          if (ch == ' ' || ch == '(' || ch == ')' ||
              ch == '[' || ch == ']' || ch == '<' || ch == '>')
          {
            --qq;
            continue;
          }
          fcopy[qq] = ch;
        }
        FontName = new string(fcopy, 0, qq);
        WritePdfDict("FontFamily", FontName, 0, true, font[i].AttribObj);
        // PointSize2 is in half points, so a value of 24 writes /FontSize 12.
        sz = string.Format(" /FontSize {0} ", FloatToStr(font[i].PointSize2 / 2.0f));
        this.WritePdfText(pPdf, sz, false);
        this.WritePdfText(pPdf, "/FontStyle/Normal ", false);
        sz = string.Format("/FontWeight {0}/O/Layout/StrikeOut/{1}",
          font[i].lFont.lfWeight,
          True(font[i].lFont.lfStrikeOut) ? 'Y' : 'N');
        this.WritePdfText(pPdf, sz, false);
        // Colours come from the last mcid that uses this font, if any.
        int cm = -1;
        for (j = 0; j < TotalMcids; j++)
          if (mcid[j].FontId == i)
            cm = j;
        if (cm >= 0)
        {
          this.WritePdfText(pPdf, "/TextColor[", false);
          this.WriteColor2((uint)mcid[cm].TextColor, false, true);
          this.WritePdfText(pPdf, "] ", false);
          this.WritePdfText(pPdf, "/BackgroundColor[", false);
          this.WriteColor2((uint)mcid[cm].BkColor, false, true);
          this.WritePdfText(pPdf, "] ", false);
        }
        sz = string.Format("/Italic/{0}", True(font[i].lFont.lfItalic) ? 'Y' : 'N');
        this.WritePdfText(pPdf, sz, false);
        sz = string.Format("/Underline/{0}", True(font[i].lFont.lfUnderline) ? 'Y' : 'N');
        this.WritePdfText(pPdf, sz, false);
        this.WritePdfText(pPdf, ">>", false);
        this.EndPdfObject();
      }

      // Paragraph (type 0) attribute objects are shared by ParaId. The backward scan finds an
      // earlier paragraph with the same ParaId and reuses its AttribObj, so only the first
      // paragraph with that ParaId writes a new object; other element types get no attribute
      // object here.
      for (i = 0; i < TotalEles; i++)
      {
        if (Elements[i].type != 0)
          continue;
        for (j = i - 1; j >= 0; j--)
        {
          if (Elements[j].type == 0 && Elements[i].ParaId == Elements[j].ParaId)
          {
            break;
          }
        }
        if (j >= 0)
        {
          Elements[i].AttribObj = Elements[j].AttribObj;
        }
        else
        {
          Elements[i].AttribObj = this.BeginPdfObject();
          this.WritePdfText(pPdf, "<<", false);
          if (True(Elements[i].flags & 1))
            TextAlign = "Center";
          else if (True(Elements[i].flags & 2))
            TextAlign = "Right";
          else
            TextAlign = "Start";
          if (True(Elements[i].flow == 2))
            WritingMode = "RlTb";
          else
            WritingMode = "LrTb";
          // Indents and spacing are divided by 20, and StartIndent adds the first-line indent to
          // the left indent. For example, LeftIndent 720 and FirstIndent 360 give StartIndent 54
          // and TextIndent 18.
          sz = string.Format(
            "/EndIndent {0}/O/Layout/SpaceAfter {1}/SpaceBefore {2}/StartIndent {3}/TextAlign/{4}/TextIndent {5}/WritingMode /{6}",
            FloatToStr(Elements[i].RightIndent / 20.0f),
            FloatToStr(Elements[i].SpaceAfter / 20.0f),
            FloatToStr(Elements[i].SpaceBefore / 20.0f),
            FloatToStr(Elements[i].LeftIndent / 20.0f + Elements[i].FirstIndent / 20.0f),
            TextAlign,
            FloatToStr(Elements[i].FirstIndent / 20.0f),
            WritingMode);
          this.WritePdfText(pPdf, sz, true);
          this.WritePdfText(pPdf, ">>", false);
          this.EndPdfObject();
        }
      }

      // Sorting reorders Elements and sets UnsortedIdx. ObjId then maps an element's unsorted
      // index, which is what mcid ParaId holds, to its sorted position, which is the order in
      // which element objects are written.
      SortStructEleTable();
      ObjId = new int[TotalEles + 1];
      for (i = 0; i < TotalEles; i++)
      {
        IdxToObj = Elements[i].UnsortedIdx;
        ObjId[IdxToObj] = i;
      }
      // Object numbers are predicted here: the mcid objects are written next and take the
      // following TotalMcids numbers, so sorted element m becomes object TotalKidObjs + m. For
      // example, with TotalObjects 40 and three mcids, the mcids become 41 to 43 and element 0
      // becomes 44.
      TotalKidObjs = this.pPdf.TotalObjects + 1 + TotalMcids;
      for (i = 0; i < TotalMcids; i++)
      {
        mcid[i].obj = BeginPdfObject();
        IsNonStruct = false;
        // NonStruct items carry ActualText when they have any and a single-space Alt otherwise.
        // NsObj takes the item's own NonStructCharSet for the language lookup.
        if (mcid[i].IsNonStruct)
        {
          this.WritePdfText(pPdf, "<</Type/StructElem/S/NonStruct ", false);
          if (this.mcid[i].ActualText != null && this.mcid[i].ActualText.Length > 0)
          {
            IsNonStruct = true;
            if( this.mcid[i].SuppressText )
              this.WritePdfDict("ActualText", "", 0, true, mcid[i].obj);
            else
              this.WritePdfDictU("ActualText", this.mcid[i].ActualText, 0, true, this.mcid[i].obj);
            NsObj = mcid[i].NonStructCharSet;
            IsNonStruct = true;
          }
          else
          {
            this.WritePdfDict("Alt", " ", 0, true, mcid[i].obj);
          }
        }
        else
        {
          // Span items reference their font's attribute object only when ActualText is non-null
          // and text is not suppressed; otherwise FontFirst stays 0 and the language comes from
          // font 0's charset.
          this.WritePdfText(pPdf, "<</Type/StructElem/S/Span ", false);
          FontFirst = 0;
            if( this.mcid[i].SuppressText )
              this.WritePdfDict("ActualText", "", 0, true, this.mcid[i].obj);
            else if (this.mcid[i].ActualText != null)
            {
              FontFirst = this.mcid[i].FontId;
              sz = string.Format("/A {0} 0 R ", font[FontFirst].AttribObj);
              this.WritePdfText(pPdf, sz, false);
            }
          NsObj = font[FontFirst].lFont.lfCharSet;
          IsNonStruct = true;
        }
        // Any charset number not listed falls back to en-US.
        if (IsNonStruct){
          Lang = "en-US";
          if( NsObj == 186 ) Lang = "lt-LT"; // Baltic
          else if( NsObj == 136 ) Lang = "zh-CN"; // Chinese Big5
          else if( NsObj == 238 ) Lang = "pl-PL"; // Eastern Europe
          else if( NsObj == 130 ) Lang = "ko-KR"; // Johab (Korean)
          else if( NsObj == 134 ) Lang = "zh-CN"; // GB2312
          else if( NsObj == 161 ) Lang = "el-GR"; // Greek
          else if( NsObj == 129 ) Lang = "ko-KR"; // Hangul
          else if( NsObj == 204 ) Lang = "ru-RU"; // Russian Cyrillic
          else if( NsObj == 128 ) Lang = "ja-JP"; // Shift JIS
          else if( NsObj == 162 ) Lang = "tr-TR"; // Turkish
          else if( NsObj == 163 ) Lang = "vi-VN"; // Vietnamese
          else if( NsObj == 177 ) Lang = "he-IL"; // Hebrew
          else if( NsObj == 178 ) Lang = "ar-SA"; // Arabic
          else if( NsObj == 222 ) Lang = "th-TH"; // Thai
          this.WritePdfDict("Lang", Lang, 0, true, mcid[i].obj);
        }

        // The marked-content reference ties the item to its MCID inside the page's content stream;
        // k indexes both the page table and the content object table.
        k = mcid[i].page;
        sz = string.Format(
          "/K<</MCID {0} /Pg {1} 0 R /Stm {2} 0 R /Type/MCR>>",
          this.mcid[i].McidNbr,
          this.pPdf.pPageObj[k],
          this.pPdf.pPageContentObj[k]);
        this.WritePdfText(pPdf, sz, true);
        ParaId = this.mcid[i].ParaId;
        m = ObjId[ParaId];
        sz = string.Format("/P {0} 0 R ", TotalKidObjs + m);
        this.WritePdfText(pPdf, sz, false);
        this.WritePdfText(pPdf, ">>", false);
        this.EndPdfObject();
      }
      ObjId = null; // don't need it anymore;

      // Computed after the mcid objects and before the element objects, this is the number the
      // Part object will take once all TotalEles elements are written; top-level elements name it
      // as their parent.
      ParentObj = this.pPdf.TotalObjects + 1 + TotalEles;
      for (i = 0; i < TotalEles; i++)
      {
        Elements[i].obj = BeginPdfObject();
        if (Elements[i].type == 0)
        {
          // A paragraph whose parent is a list item (type 3) is tagged LBody; parent index 0 is
          // excluded by the p1 > 0 test.
          p1 = Elements[i].parent;
          if (Elements[i].HeadingLevel > 0)
          {
            this.WritePdfText(pPdf, "<</Type/StructElem/S/H", false);
            sz = string.Format("{0} ", Elements[i].HeadingLevel);
            this.WritePdfText(pPdf, sz, false);
          }
          else
          {
            if (p1 > 0 && Elements[p1].type == 3)
              this.WritePdfText(pPdf, "<</Type/StructElem/S/LBody ", false);
            else
              this.WritePdfText(pPdf, "<</Type/StructElem/S/P ", false);
          }
        }
        else if (Elements[i].type == 1)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/L ", false);
        else if (Elements[i].type == 2)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/L ", false);
        else if (Elements[i].type == 3)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/LI ", false);
        else if (Elements[i].type == 4)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/Table ", false);
        else if (Elements[i].type == 5)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/THead ", false);
        else if (Elements[i].type == 6)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/TBody ", false);
        else if (Elements[i].type == 7)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/TR ", false);
        else if (Elements[i].type == 8)
        {
          // A cell is tagged TH when its grandparent is a THead (type 5), that is, cell, then row,
          // then header section; otherwise it is tagged TD.
          p1 = Elements[i].parent;
          p2 = (p1 > 0) ? Elements[p1].parent : -1;
          if (p2 >= 0 && Elements[p2].type == 5)
            this.WritePdfText(pPdf, "<</Type/StructElem/S/TH ", false);
          else
            this.WritePdfText(pPdf, "<</Type/StructElem/S/TD ", false);
        }
        else if (Elements[i].type == 9)
          this.WritePdfText(pPdf, "<</Type/StructElem/S/Div ", false);
        else
          this.WritePdfText(pPdf, "<</Type/StructElem/S/P ", false); // default p
        if (Elements[i].type == 0)
        {
          sz = string.Format("/A {0} 0 R ", Elements[i].AttribObj);
          this.WritePdfText(pPdf, sz, true); // If present, this must be the first entry in the dictionary
          // FirstMcid is -1 from AllocEleTable, so a paragraph with no marked content gets no /K.
          if (Elements[i].FirstMcid >= 0)
          {
            if (Elements[i].FirstMcid == Elements[i].LastMcid)
            {
              p1 = Elements[i].FirstMcid;
              sz = string.Format("/K {0} 0 R ", mcid[p1].obj);
              this.WritePdfText(pPdf, sz, true);
            }
            else
            {
              this.WritePdfText(pPdf, "/K[ ", false);
              // The FirstMcid..LastMcid range can hold items of other paragraphs, so only mcids
              // whose ParaId equals this element's unsorted index are listed.
              for (p1 = Elements[i].FirstMcid; p1 <= Elements[i].LastMcid; p1++)
              {
                ParaId = Elements[i].UnsortedIdx;
                if (mcid[p1].ParaId != ParaId) continue;
                sz = string.Format("{0} 0 R ", mcid[p1].obj);
                this.WritePdfText(pPdf, sz, false);
              }
              this.WritePdfText(pPdf, "]", true);
            }
          }
        }
        else
        {
          // FirstChild..LastChild is a span of sorted positions that can include grandchildren, so
          // only elements whose parent is i are listed, using the predicted numbers TotalKidObjs +
          // k.
          if (Elements[i].FirstChild >= 0 && Elements[i].LastChild >= Elements[i].FirstChild)
          {
            NsObj = Elements[i].LastChild - Elements[i].FirstChild + 1;
            this.WritePdfText(pPdf, "/K[ ", false);
            for (j = 0; j < NsObj; j++)
            {
              k = Elements[i].FirstChild + j;
              if (Elements[k].parent != i) continue;
              sz = string.Format("{0} 0 R ", TotalKidObjs + k);
              this.WritePdfText(pPdf, sz, false);
            }
            this.WritePdfText(pPdf, "]", false);
          }

          if (Elements[i].type == 8)
          {
            // Table cells get an inline Table attribute dictionary; the width is divided by 20
            // with integer division, so 1500 writes 75.
            sz = string.Format("/A<</O/Table/Width {0} ", Elements[i].width / 20);
            this.WritePdfText(pPdf, sz, false);
            if (Elements[i].RowSpan > 1)
            {
              sz = string.Format("/RowSpan {0} ", Elements[i].RowSpan);
              this.WritePdfText(pPdf, sz, false);
            }
            if (Elements[i].ColSpan > 1)
            {
              sz = string.Format("/ColSpan {0} ", Elements[i].ColSpan);
              this.WritePdfText(pPdf, sz, false);
            }
            // A white background (0x00ffffff) is left out.
            if (Elements[i].BkColor != 0x00ffffff)
            {
              this.WritePdfText(pPdf, "/BackgroundColor[", false);
              this.WriteColor2((uint)Elements[i].BkColor, false, true);
              this.WritePdfText(pPdf, "] ", false);
            }
            if (Elements[i].TextAngle == 90 ||
               Elements[i].TextAngle == 270
              )
            {
              this.WritePdfText(pPdf, "/WritingMode /TbRl", false);
            }
            // Border widths are written top, bottom, left, right. The colour array uses null for
            // any side whose width is zero, so the positions stay aligned with the widths.
            if (Elements[i].LeftBrdrWidth > 0 ||
                Elements[i].RightBrdrWidth > 0 ||
                Elements[i].TopBrdrWidth > 0 ||
                Elements[i].BotBrdrWidth > 0
            )
            {
              sz = string.Format("/BorderThickness [{0} {1} {2} {3}] ",
                FloatToStr(Elements[i].TopBrdrWidth),
                FloatToStr(Elements[i].BotBrdrWidth),
                FloatToStr(Elements[i].LeftBrdrWidth),
                FloatToStr(Elements[i].RightBrdrWidth));
              this.WritePdfText(pPdf, sz, false);
              this.WritePdfText(pPdf, "/BorderColor [", false);
              if (Elements[i].TopBrdrWidth > 0)
              {
                this.WritePdfText(pPdf, "[", false);
                this.WriteColor2((uint)Elements[i].TopBrdrColor, false, true);
                this.WritePdfText(pPdf, "] ", false);
              }
              else
                this.WritePdfText(pPdf, "null ", false);
              if (Elements[i].BotBrdrWidth > 0)
              {
                this.WritePdfText(pPdf, "[", false);
                this.WriteColor2((uint)Elements[i].BotBrdrColor, false, true);
                this.WritePdfText(pPdf, "] ", false);
              }
              else
                this.WritePdfText(pPdf, "null ", false);
              if (Elements[i].LeftBrdrWidth > 0)
              {
                this.WritePdfText(pPdf, "[", false);
                this.WriteColor2((uint)Elements[i].LeftBrdrColor, false, true);
                this.WritePdfText(pPdf, "] ", false);
              }
              else
                this.WritePdfText(pPdf, "null ", false);
              if (Elements[i].RightBrdrWidth > 0)
              {
                this.WritePdfText(pPdf, "[", false);
                this.WriteColor2((uint)Elements[i].RightBrdrColor, false, true);
                this.WritePdfText(pPdf, "] ", false);
              }
              else
                this.WritePdfText(pPdf, "null ", false);
              this.WritePdfText(pPdf, "] ", false);
            }
            this.WritePdfText(pPdf, ">>", false);
          }
        }
        // Root elements, at level 0 with no parent, point to the Part object; every other element
        // points to its parent's predicted object number.
        if (Elements[i].level == 0 && Elements[i].parent < 0)
          sz = string.Format("/P {0} 0 R ", ParentObj);
        else
          sz = string.Format("/P {0} 0 R ", TotalKidObjs + Elements[i].parent);
        this.WritePdfText(pPdf, sz, false);
        this.WritePdfText(pPdf, ">>", false);
        this.EndPdfObject();
      }

      // With the elements written, Part is the next object and Document the one after, so
      // DocumentObject is TotalObjects + 2. Part lists every root element, using the same test as
      // the /P choice above.
      DocumentObject = this.pPdf.TotalObjects + 1 + 1;
      this.BeginPdfObject();
      this.WritePdfText(pPdf, "<</Type/StructElem/S/Part ", false);
      this.WritePdfText(pPdf, "/K[ ", false);
      for (i = 0; i < TotalEles; i++)
      {
        if (Elements[i].level > 0 && Elements[i].parent >= 0)
          continue;
        sz = string.Format("{0} 0 R ", Elements[i].obj);
        this.WritePdfText(pPdf, sz, false);
      }
      this.WritePdfText(pPdf, "]", true);
      sz = string.Format("/P {0} 0 R ", DocumentObject);
      this.WritePdfText(pPdf, sz, false);
      this.WritePdfText(pPdf, ">>", false);
      this.EndPdfObject();

      // After Part is written, offset is the parent tree's number: Document is TotalObjects + 1,
      // the page arrays run from offset + 1, and the StructTreeRoot is offset + TotalPages + 1.
      // Continuing the example with two elements and two pages: Part is 46, Document 47, parent
      // tree 48, page arrays 49 and 50, and the root 51.
      offset = this.pPdf.TotalObjects + 1 + 1;
      CatalogObj = offset + this.pPdf.TotalPages + 1;
      BeginPdfObject();
      sz = string.Format("<</Type/StructElem/S/Document /K {0} 0 R /P {1} 0 R>>",
        ParentObj, CatalogObj);
      WritePdfText(pPdf, sz, true);
      EndPdfObject();
      BeginPdfObject();
      // The parent tree maps page index i to the page array object offset + 1 + i.
      this.WritePdfText(pPdf, "<</Nums[", false);
      for (i = 0; i < pPdf.TotalPages; i++)
      {
        sz = string.Format("{0} {1} 0 R ", i, offset + 1 + i);
        this.WritePdfText(pPdf, sz, false);
      }
      this.WritePdfText(pPdf, "]>>", true);
      this.EndPdfObject();

      // Each page array lists, in mcid order, the StructElem of every mcid on that page; a reader
      // takes each entry's array position as its MCID.
      for (i = 0; i < pPdf.TotalPages; i++)
      {
        BeginPdfObject();
        this.WritePdfText(pPdf, "[", false);
        for (j = 0; j < TotalMcids; j++)
        {
          if (mcid[j].page != i) continue;
          sz = string.Format("{0} 0 R ", mcid[j].obj);
          this.WritePdfText(pPdf, sz, false);
        }
        this.WritePdfText(pPdf, "]", true);
        this.EndPdfObject();
      }
      // CatalogObj here becomes the StructTreeRoot number, matching the /P written into Document
      // earlier. ParentTreeNextKey is the page count because the keys run from 0 to TotalPages -
      // 1.
      CatalogObj = BeginPdfObject();
      sz = string.Format(
        "<</K {0} 0 R/Type/StructTreeRoot /ParentTree {1} 0 R /ParentTreeNextKey {2}>>",
        DocumentObject, offset, this.pPdf.TotalPages );
      this.WritePdfText(pPdf, sz, true);
      this.EndPdfObject();
      return CatalogObj;
    }

    /// <summary>
    /// Sorts Elements with ClsPdfElemSortByLineAndLevel and rebuilds parent and child links from
    /// levels. Each element at level c links to the nearest earlier element at level c-1 or c-2; if
    /// none is found, p is lowered and the scan repeats, down to p 0. Level 0 elements are never
    /// given a parent. Always returns true.
    /// </summary>
    internal bool SortStructEleTable()
    {
      int i, j;
      int levels = 0, k, c, p, gp;
      PdfConverter.ClsPdfElem e2;
      bool found;
      // UnsortedIdx and the deepest level are recorded, and all links are reset before sorting, so
      // links from an earlier call do not survive.
      for (i = 0; i < TotalEles; i++)
      {
        e2 = Elements[i];
        e2.UnsortedIdx = i;
        if (e2.level > levels)
          levels = e2.level;
        e2.parent = e2.FirstChild = e2.LastChild = -1;
      }
      if (Elements != null)
        Array.Sort<PdfConverter.ClsPdfElem>(Elements, 0, TotalEles, new PdfConverter.ClsPdfElemSortByLineAndLevel());
      // Example with levels 0, 1, 2, 1 in sorted order. Level 2 is handled first: element 2 gets
      // parent 1. At level 1, element 1 gets parent 0, and element 3 passes over elements 2 and 1
      // and also gets parent 0. Element 0 then has FirstChild 1 and LastChild 3, although element
      // 2 is not its child.
      for (k = levels; k > 0; k--)
      {
        for (i = 0; i < TotalEles; i++)
        {
          if (Elements[i].level != k)
            continue;
          c = Elements[i].level;
          p = c - 1;
          gp = p - 1;
          while (true)
          {
            found = false;
            for (j = i - 1; j >= 0; j--)
            {
              if (Elements[j].level == p)
                found = true;
              else if (Elements[j].level == gp)
                found = true;
              if (found)
              {
                if (Elements[j].FirstChild == -1)
                  Elements[j].FirstChild = i;
                Elements[j].LastChild = i;
                Elements[i].parent = j;
                break;
              }
            }
            if (found) break;
            if (p > 0)
              p--;
            else
              break;
          }
        }
      }
      return true;
    }


    /// <summary>
    /// Reserves the next mcid slot and returns its index. Capacity starts at 100 and grows by a
    /// quarter (100, 125, 156). The array keeps one spare slot beyond MaxMcids, and growth starts
    /// once TotalMcids + 1 reaches MaxMcids.
    /// </summary>
    int AllocMcid()
    {
      if (TotalMcids + 1 >= MaxMcids)
      {
        if (MaxMcids == 0 || mcid == null)
        {
          MaxMcids = 100;
          mcid = new PdfConverter.ClsMcid[MaxMcids + 1];
        }
        else
        {
          MaxMcids = MaxMcids * 5 / 4;
          mcid = ReAlloc(mcid, MaxMcids + 1);
        }
      }
      mcid[TotalMcids] = new PdfConverter.ClsMcid();
      TotalMcids++;
      return TotalMcids - 1;
    }


    /// <summary>
    /// Grows the element table the same way as AllocMcid. New elements start with FirstMcid -1,
    /// meaning no marked content, and take the current ExtCellId.
    /// </summary>
    int AllocEleTable()
    {
      if (TotalEles + 1 >= MaxEles)
      {
        if (MaxEles == 0 || Elements == null)
        {
          MaxEles = 100;
          Elements = new PdfConverter.ClsPdfElem[MaxEles + 1];
        }
        else
        {
          MaxEles = MaxEles * 5 / 4;
          Elements = ReAlloc(Elements, MaxEles + 1);
        }
      }
      Elements[TotalEles] = new PdfConverter.ClsPdfElem();
      Elements[TotalEles].FirstMcid = -1;
      Elements[TotalEles].CellId = ExtCellId;
      TotalEles++;
      return TotalEles - 1;
    }


    /// <summary>
    /// Walks the TrueType table directory for a tag, matched without regard to case, and returns
    /// the table's offset from the start of FontData, with its length in size. A result of 0 with
    /// size 0 means not found, which UpdateInUseGlyphTable checks.
    /// </summary>
    int GetFontTablePtr(byte[] FontData, string name, out int size)
    {
      int i, numTables;
      int offset = 0;
      size = 0;
      int TableLen;
      // Reading the offset table advances offset to the first directory record, and each
      // ClsTableDir read advances it to the next, so the records are walked in order.
      PdfConverter.ClsOffset Offset = new PdfConverter.ClsOffset(FontData, ref offset);
      numTables = FixShort(Offset.NumTables);
      for (i = 0; i < numTables; i++)
      {
        PdfConverter.ClsTableDir TableDir = new PdfConverter.ClsTableDir(FontData, ref offset);
        int ret = FixLong(TableDir.offset);
        TableLen = FixLong(TableDir.length);
        if (String.Compare(TableDir.type, name, true) == 0)
        {
          size = TableLen;
          return ret;
        }
      }
      return 0;
    }

    /// <summary>
    /// Records glyph in the font's used-glyph table with up to three character codes, skipping
    /// glyphs already present; always returns true. The glyph and MapChar1..3 arrays are parallel
    /// and share one TotalGlyphs count.
    /// </summary>
    internal unsafe bool AddToGlyphTable(IntPtr hDC, int idx, ushort glyph,
      ushort chr1, ushort chr2, ushort chr3)
    {
      int i;
      int TotalGlyphs = FontFile[idx].TotalGlyphs;

      for (i = 0; i < TotalGlyphs; i++)
      {
        if (FontFile[idx].glyph[i] == glyph)
          break;
      }
      if (i < TotalGlyphs)
        return true;
      // When all three codes are 0xffff, the characters are unknown. With a device context, each
      // value from 0 to 0xfffe is tried through GetGlyphIndex; if none matches, the glyph id
      // itself is stored as the character.
      if (chr1 == 0xffff && chr2 == 0xffff && chr3 == 0xffff && hDC != IntPtr.Zero)
      {
        for (i = 0; i < 0xffff; i++)
        {
          if (GetGlyphIndex(hDC, (ushort)i) == glyph)
            break;
        }
        if (i < 0xffff)
        {
          chr1 = (ushort)i;
          chr2 = chr3 = 0;
        }
        else
        {
          chr1 = glyph;
          chr2 = chr3 = 0;
        }
      }
      // Capacity grows to 100 past the current count, with one spare slot, and all four arrays are
      // resized together so their indices stay aligned.
      if (TotalGlyphs + 1 >= FontFile[idx].MaxGlyphs)
      {
        int newsize = FontFile[idx].TotalGlyphs + 100;
        if (FontFile[idx].glyph == null)
      	  FontFile[idx].glyph = new ushort[newsize + 1];
        else  
          FontFile[idx].glyph = ReAlloc(FontFile[idx].glyph, newsize + 1);
        if (FontFile[idx].MapChar1 == null)
      	  FontFile[idx].MapChar1 = new ushort[newsize + 1];
        else  
          FontFile[idx].MapChar1 = ReAlloc(FontFile[idx].MapChar1, newsize + 1);
        if (FontFile[idx].MapChar2 == null)
      	  FontFile[idx].MapChar2 = new ushort[newsize + 1];
        else
          FontFile[idx].MapChar2 = ReAlloc(FontFile[idx].MapChar2, newsize + 1);
        if (FontFile[idx].MapChar3 == null)
      	  FontFile[idx].MapChar3 = new ushort[newsize + 1];
        else
          FontFile[idx].MapChar3 = ReAlloc(FontFile[idx].MapChar3, newsize + 1);
        FontFile[idx].MaxGlyphs = newsize;
      }
      FontFile[idx].glyph[TotalGlyphs] = glyph;
      FontFile[idx].MapChar1[TotalGlyphs] = chr1;
      FontFile[idx].MapChar2[TotalGlyphs] = chr2;
      FontFile[idx].MapChar3[TotalGlyphs] = chr3;
      FontFile[idx].TotalGlyphs++;
      return true;
    }


    /// <summary>
    /// Fills pGlyphWidth with advance widths scaled to 2048 units per em, or -1 for glyph ids not
    /// below the font's glyph count. With ReverseOrder, glyph i's width goes to position count - 1
    /// - i. Always returns true.
    /// </summary>
    bool GetGlyphWidth(int idx, ushort[] glf, int count,
      int[] pGlyphWidth, bool ReverseOrder)
    {
      byte[] FontData = FontFile[idx].FontData;
      int FontDataSize = FontFile[idx].FontDataSize;
      int i, offset, size;
      ushort hhea_NumberOfHMetrics;
      int hmtx_off;
      ushort hmtx_idx;
      int TotalGlyphs;
      int unitsPerEm = 2048;

      // In the TrueType format, offset 18 in head holds unitsPerEm, offset 4 in maxp holds
      // numGlyphs, and offset 34 in hhea holds numberOfHMetrics.
      offset = GetFontTablePtr(FontData, "head", out size);
      offset += 18;
      unitsPerEm = PdfConverter.MakeUshort(FontData, ref offset);
      unitsPerEm = FixShort((ushort)unitsPerEm);

      offset = GetFontTablePtr(FontData, "maxp", out size);
      offset += 4;
      TotalGlyphs = PdfConverter.MakeUshort(FontData, ref offset);
      TotalGlyphs = FixShort((ushort)TotalGlyphs);

      offset = GetFontTablePtr(FontData, "hhea", out size);
      offset += 34;
      hhea_NumberOfHMetrics = PdfConverter.MakeUshort(FontData, ref offset);
      hhea_NumberOfHMetrics = FixShort(hhea_NumberOfHMetrics);

      hmtx_off = GetFontTablePtr(FontData, "hmtx", out size);

      for (i = 0; i < count; i++)
      {
        hmtx_idx = glf[i];
        if (hmtx_idx >= TotalGlyphs){
          pGlyphWidth[ReverseOrder ? count - 1 - i : i] = -1;
          continue;
        }
        uint AdvanceWidth;
        int i1 = hmtx_idx;
        // hmtx has 4-byte records only for the first numberOfHMetrics glyphs; later glyphs reuse
        // the last record's advance width.
        if (i1 >= hhea_NumberOfHMetrics) i1 = hhea_NumberOfHMetrics - 1;
        offset = hmtx_off + 4 * i1;
        // A record's first 16 bits are the advance width, so the 32-bit read is shifted right by
        // 16 to drop the side bearing.
        AdvanceWidth = PdfConverter.MakeUint(FontData, ref offset);
        AdvanceWidth = FixLong(AdvanceWidth);
        AdvanceWidth >>= 16;
        // For example, an advance of 500 in a 1000-unit font becomes MulDiv(500, 2048, 1000) =
        // 1024.
        int width = MulDiv((int)AdvanceWidth, 2048, unitsPerEm);
        if (ReverseOrder)
          pGlyphWidth[count - 1 - i] = width;
        else
          pGlyphWidth[i] = width;
      }
      return true;
    }

    /// <summary>
    /// Adds the components of every used compound glyph to the used-glyph table so they are
    /// embedded too. pGlyphOff gives each glyph's start within glyf, and glyph g ends where g + 1
    /// starts. Returns true, including when the font has no glyf table.
    /// </summary>
    internal unsafe bool UpdateInUseGlyphTable(int idx, int[] pGlyphOff, int GlyphCount)
    {
      byte[] FontData = FontFile[idx].FontData;
      int i, j, k, offset;
      ushort g, component, flags;
      PdfConverter.ClsGlyph glyph;
      PdfConverter.ClsCompoundGlyph mglyph;
      short NumContours;
      int glyf_off, size;
      const ushort ARG_1_AND_2_ARE_WORDS = 0x0001;
      const ushort WE_HAVE_A_SCALE = 0x0008;
      const ushort MORE_COMPONENTS = 0x0020;
      const ushort WE_HAVE_AN_X_AND_Y_SCALE = 0x0040;
      const ushort WE_HAVE_A_TWO_BY_TWO = 0x0080;

      glyf_off = GetFontTablePtr(FontData, "glyf", out size);
      if (glyf_off == 0)
        return true;
      // TotalGlyphs is read again on each pass, so components appended by AddToGlyphTable are
      // visited later, which brings in the parts of nested compound glyphs.
      for (i = 0; i < FontFile[idx].TotalGlyphs; i++)
      {
        g = FontFile[idx].glyph[i];
        offset = pGlyphOff[g];
        k = pGlyphOff[g + 1] - offset;
        offset += glyf_off;
        glyph = new PdfConverter.ClsGlyph(FontData, ref offset);
        NumContours = FixShort(glyph.NumContours);
        // A negative contour count marks a compound glyph, whose component records follow the
        // header.
        if (NumContours >= 0)
          continue; // Simple Glyph
        for (j = offset; j - glyf_off < pGlyphOff[g + 1]; )
        {
          mglyph = new PdfConverter.ClsCompoundGlyph(FontData, ref j);
          component = FixShort(mglyph.GlyphIdx);
          // A component id not below GlyphCount stops the walk for this glyph.
          if (component >= GlyphCount)
            break;
          AddToGlyphTable((IntPtr)0, idx, component, 0, 0, 0);
          flags = FixShort(mglyph.flags);
          if (False(flags & MORE_COMPONENTS)) // Most common case
            break;
          // ClsCompoundGlyph has already read the flags and glyph index. The arguments then take 4
          // bytes as words or 2 as bytes, and the optional transform takes 8, 4 or 2 bytes;
          // skipping them lands j on the next record.
          if (True(flags & ARG_1_AND_2_ARE_WORDS))
            j += 4;
          else
            j += 2;
          if (True(flags & WE_HAVE_A_TWO_BY_TWO))
            j += 8;
          else if (True(flags & WE_HAVE_AN_X_AND_Y_SCALE))
            j += 4;
          else if (True(flags & WE_HAVE_A_SCALE))
            j += 2;
        } // for
      } // for
      return true;
    }
  }
}
