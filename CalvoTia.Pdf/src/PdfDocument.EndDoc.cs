/*
 * Finishes a PDF held in an in-memory buffer and prepares each new page. PdcEndDoc appends the
 * shared objects (fonts, patterns, images, embedded files), then the resource dictionary, page
 * tree, optional outline and encryption dictionary, color profile, structure tree, form fields,
 * catalog and signature dictionaries, and finally the xref table and trailer. Each signature
 * dictionary reserves a run of spaces whose offset and length are stored on its field.
 * InsertSignature later fills that space with /ByteRange, /Contents and the hex signature, so it
 * runs only after %%EOF is written and before the bytes are copied out or saved. PdcStartPage
 * resets per-page drawing state and writes the opening graphics state and page transformation.
 */
using System;
using System.Security.Cryptography;

#pragma warning disable 162           // unreachable code detected
#pragma warning disable 219           // unreferenced local variables
#pragma warning disable 169           // field is never used

namespace CalvoTia.Pdf
{
public partial class PdfDocument : DrawingOperations
{
  /// <summary>
  /// Returns true when the caller asked for bytes or a string; otherwise it returns the result of
  /// saving to OutFile. Both out values stay null unless requested.
  /// </summary>
  internal unsafe bool PdcEndDoc(bool DoOutBytes, out byte[] OutBytes,
                         bool DoOutStr, out string OutStr)
  {
  PdfConverter.ClsPdfOut    p = pPdf;
  string    buf;
  int         i, l, l2, HashLen;
  int         ObjSign, ObjColor = -1, ObjTags = -1, ObjForm = -1, ObjOutline = -1, ObjEmbFiles;
  int         FieldObj;
  IntPtr      hRefDC;

    OutBytes = null;
    OutStr = null;

// Output Fonts.
  hRefDC = Win32.GetDC(IntPtr.Zero);
  i = 0;
  while (i < TotalFonts)
  {
    // Each font's object number is kept so the resource dictionary can reference it as /F<i>; a
    // screen device context is borrowed for this loop and released right after it.
    font[i].obj = WriteFontObjects(i, hRefDC);
      ++i;
  }
  Win32.ReleaseDC(IntPtr.Zero, hRefDC);

// Output Pattern Objects for Brushes & Pens. 
// The Patterns are output at end of document.
  i = 0;
  while (i < TotalPatObjects)
  {
    // Pattern object numbers are referenced below as /P<i>.
    PatObject[i].ObjNbr = WritePatternObject(i);
    i++;
  }


// Output Picts. 
  i = 0;
  while (i < TotalPicts)
  {
    // Picture object numbers are referenced below as /img<i>.
    pict[i].obj = WritePictObject(i);
    i++;
  }

// Output Embedded Files
  i = 0;
  while (i < TotalEmbedFiles)
  {
    // Writing the file data fills in EmbedFile[i].FileSpecObj, which the /AF array and the names
    // tree below point to.
    WriteEmbedFileData(i);
    i++;
  }

  // The /AF array object is written even with no embedded files, and then holds just "[]".
  ObjEmbFiles = BeginPdfObject();
  WritePdfText(p, "[", false);
  i = 0;
  while (i < TotalEmbedFiles)
  {
    buf = string.Format("{0} 0 R ", EmbedFile[i].FileSpecObj);
    WritePdfText(p, buf, false);
    ++i;
  }
  WritePdfText(p, "]");
  EndPdfObject();

  // Resource Objects
    BeginPdfObject2(ObjResource);
    // The resource dictionary goes into the number reserved in ObjResource. The font and XObject
    // subdictionaries are always written, but /Pattern only when patterns exist.
    WritePdfText(p, "<<");
    p.indents = p.indents +2;
    WritePdfText(p, "/ProcSet [/PDF/Text/ImageC/ImageB]");

    WritePdfText(p, "/Font << ", false);
    p.indents = p.indents +2;
    i = 0;
    while (i < TotalFonts)
    {
      buf = string.Format("/F{0} {1} 0 R", i, font[i].obj);
      WritePdfText(p, buf, i!=TotalFonts-1);
      ++i;
    }
      p.indents = p.indents -2;
      WritePdfText(p, ">>");

    if (TotalPatObjects > 0)
    {
      WritePdfText(p, "/Pattern << ", false);
      p.indents = p.indents +2;
      i = 0;
      while (i < TotalPatObjects)
      {
        buf = string.Format("/P{0} {1} 0 R", i, PatObject[i].ObjNbr);
        WritePdfText(p, buf, i!=TotalPatObjects-1);
        ++i;
      }
      p.indents = p.indents -2;
      WritePdfText(p, ">>");
    }


    WritePdfText(p, "/XObject << ", false);
    p.indents = p.indents +2;
    i = 0;
    while (i < TotalPicts)
    {
      buf = string.Format("/img{0} {1} 0 R", i, pict[i].obj);
      WritePdfText(p, buf, i!=TotalPicts-1);
      ++i;
    }
      p.indents = p.indents -2;
      WritePdfText(p, ">>");

    // PDF/A-1b gets /Normal for all five named blend states and no alpha states. Otherwise real
    // blend modes are used, and one /ALPHA<i> state is added for each opacity level marked in
    // AlphaUsed.
    if (PdfA1b)
    {// dict per Adobe 1.4 Transparency Group pp 213 into ExtGState
      WritePdfText(p, "/ExtGState <</SRCAND  <</Type /ExtGState/BM/Normal>> ", false);
      WritePdfText(p, "/SSMULT  <</Type /ExtGState/BM/Normal>> ", false);
      WritePdfText(p, "/SSDIFF  <</Type /ExtGState/BM/Normal>> ", false);
      WritePdfText(p, "/PATINVERT <</Type /ExtGState/BM/Normal>> ", true);
      WritePdfText(p, "/SRCPAINT <</Type /ExtGState/BM/Normal>> >>", true);
    }
    else
    {// dict per Adobe 2.0 Transparency Group pp 233 into ExtGState
      WritePdfText(p, "/ExtGState <</SRCAND  <</Type /ExtGState/BM/Darken>> ", false);
      WritePdfText(p, "/SSMULT  <</Type /ExtGState/BM/Multiply>> ", false);
      WritePdfText(p, "/SSDIFF  <</Type /ExtGState/BM/Difference>> ", false);
      WritePdfText(p, "/PATINVERT <</Type /ExtGState/BM/Exclusion>> ", true);
      WritePdfText(p, "/SRCPAINT <</Type /ExtGState/BM/Lighten>> ", true);
      i = 0;
      while (i < 256)
      {
        if (AlphaUsed[i])
        {
          // Stroke and fill opacity are both i/255; for example, i = 128 gives about 0.502.
          buf = string.Format("/ALPHA{0}  <</Type /ExtGState /CA {1} /ca {2} /SMask /None>> ", i,
                  FloatToStr(i/255f), FloatToStr(i/255f));
          WritePdfText(p, buf);
        }
        ++i;
      }
     WritePdfText(p, " >>");
    }
    p.indents = p.indents -2;
    WritePdfText(p, ">>");
    EndPdfObject();

  // output Page Table
    BeginPdfObject2(ObjPageTable);
    WritePdfText(p, "<<");
    p.indents = p.indents +2;
    WritePdfText(p, "/Type/Pages");
      // The stored size is divided by 20 to get points; a 12240 by 15840 page gives /MediaBox [0 0
      // 612 792].
      buf = string.Format("/MediaBox [0 0 {0} {1}]", FloatToStr((float)PageWidth/20),
                FloatToStr((float)PageHeight/20));
    WritePdfText(p, buf);
    WritePdfText(p, "/Kids [ ", false);
    i = 0;
    while (i < p.TotalPages)
    {
      buf = string.Format("{0} 0 R ",  p.pPageObj[i]);
      WritePdfText(p, buf, false);
      ++i;
    }
    WritePdfText(p, "]");
    buf = string.Format("/Count {0}", p.TotalPages);
    WritePdfText(p, buf);
    p.indents = p.indents -2;
    WritePdfText(p, ">>");
    EndPdfObject();

  // output Bookmark TOC
    if (PropBookmark && TotalPdfBkms>0)
    {
      // ObjOutline stays -1 unless bookmarks are enabled and exist; that value later decides
      // whether /Outlines, /PageMode and /Lang are written.
      ObjOutline = WriteOutlineObj();
    }

    WriteHlinkObj();
    // The value is reset so the trailer omits /Encrypt when the document is not encrypted.
    ObjEnc = -1;
    if (encrypt)
    {
      ObjEnc = BeginPdfObject();
      WritePdfText(p, "<<");
      p.indents = p.indents +2;
      // Three standard security handler variants: AES with a crypt filter (R4/V4); 128-bit RC4
      // (R3/V2) when EncKeyLen is at least 16; otherwise R2/V1. /P always carries PermFlagsOrg.
      if (UseAes)
      {
        WritePdfText(p, "/CF<</StdCF<</AuthEvent/DocOpen/CFM/AESV2/Length 16>>>>", false);
        buf = "/Filter/Standard /R 4 /V 4/StmF/StdCF/StrF/StdCF /Length 128 /P " + PermFlagsOrg.ToString();
      }
      else
      {
        if (EncKeyLen >= 16)
        {
          buf = "/Filter/Standard /R 3 /V 2 /Length 128 /P " + PermFlagsOrg.ToString();
        }
        else
        {
          buf = "/Filter/Standard /R 2 /V 1 /P " + PermFlagsOrg.ToString();
        }
      }
      WritePdfText(p, buf);
      WritePdfText(p, "/O", false);
      // The owner and user strings are each written as 32 bytes of hex.
      WritePdfHexString(OwnerString, 32);
      WritePdfText(p, "/U", false);
      WritePdfHexString(UserString, 32);
      p.indents = p.indents -2;
      WritePdfText(p, ">>");
      EndPdfObject();
    }

// ColorProfile Object
    ObjColor = -1;
  // A color profile is written only for PDF/A output that also has a metadata object; otherwise
  // ObjColor stays -1.
  if (ObjMeta >= 0)
  {
    if (PdfA || PdfA1b)
    {
      ObjColor = WriteColorProfileObject();
    }
  }

// Logical Structure Tags
    if (PdfA || tagged)
    {
      ObjTags = WriteStructTreeObject();
    }

// PDF INTERACTIVE FORM FIELDS
    i=0;
    while (i < TotalPdfFields)
    {
      // Fields of any other type get no widget here and do not trigger an AcroForm.
      if (PdfField[i].type != 1 && PdfField[i].type != 2)   // signature and text fields only
      {
        ++i;
        continue;
      }

      // The AcroForm number is allocated by the first qualifying field, so ObjForm stays -1 and no
      // /AcroForm is written when there are none.
      if (ObjForm == -1)
      {
        p.TotalObjects++;
        ObjForm = p.TotalObjects;
      }

// Signature Object
      if (PdfField[i].type == 1)
      {
        // A signature field also reserves a number for its /Sig value dictionary, which the
        // signature loop after the catalog writes. Text fields store -1 so that loop skips them.
        p.TotalObjects++;
        PdfField[i].ObjSign = p.TotalObjects;
        ObjSign = p.TotalObjects;
      }
      else
      {
        PdfField[i].ObjSign = -1;
        ObjSign = -1;
      }

      FieldObj = PdfField[i].ObjField;
      BeginPdfObject2(FieldObj);

      WritePdfText(p, "<<");
      p.indents = p.indents +2;
      WritePdfText(p, "/Type/Annot /Subtype/Widget ");

      if (PdfField[i].type == 1)
      {
        WritePdfText(p, "/FT /Sig");
      }
      else if (PdfField[i].type == 2)
      {
        WritePdfText(p, "/FT /Tx");
      }
      int page = PdfField[i].page;
      buf = string.Format("/P {0} 0 R ", p.pPageObj[page]);
      WritePdfText(p, buf);
      // The field is stored from its top-left corner, so the lower y is y minus height. For
      // example, x=100, y=700, width 200 and height 50 give [100 650 300 700].
      buf = string.Format("/Rect [{0} {1} {2} {3}] ", PdfField[i].x, PdfField[i].y-PdfField[i].height,
              PdfField[i].x+PdfField[i].width, PdfField[i].y);
      WritePdfText(p, buf);
      buf = string.Format("/AP<</N {0} 0 R>>", PdfField[i].obj);
      WritePdfText(p, buf);
      // The field name is built from its object number, for example Field12 for object 12.
      buf = string.Format("Field{0}", FieldObj);
      WritePdfDict("T", buf, 0, true, FieldObj);

      if (PdfField[i].type == 1)
      {
        buf = string.Format("/V {0} 0 R ", ObjSign);
        WritePdfText(p, buf);
      }
      else if (PdfField[i].type == 2)
      {
        // Text fields get the fixed value "Sample Text"; /DA sets a blue fill and font F0 at 14
        // points.
        WritePdfDict("V", "Sample Text", 0, true, FieldObj);
      }
      WritePdfDict("DA", "0 0 1 rg /F0 14 Tf ", 0, true, FieldObj);
      WritePdfText(p, "");

      p.indents = p.indents -2;
      WritePdfText(p, ">>");
      EndPdfObject();
      ++i;
    }

// Write ACRO FORM Object
    if (ObjForm >= 0)
    {
      BeginPdfObject2(ObjForm);
      WritePdfText(p, "<<");
      p.indents = p.indents +2;
      WritePdfText(p, "/Fields [ ", false);
      i = 0;
      // This loop lists every field whose ObjField is not -1, regardless of type.
      while (i<TotalPdfFields)
      {
        if (PdfField[i].ObjField != -1)
        {
          buf = string.Format("{0} 0 R ",  PdfField[i].ObjField);
          WritePdfText(p, buf, false);
        }
        ++i;
      }
      WritePdfText(p, "] ");
      // SigFlags 3 sets both SignaturesExist and AppendOnly.
      WritePdfText(p, "/SigFlags 3 ", true);
      p.indents = p.indents -2;
      WritePdfText(p, ">>");
      EndPdfObject();
    }

// Output simple Catalog
  ObjRoot = BeginPdfObject();
  WritePdfText(p, "<<");
  p.indents = p.indents +2;
    WritePdfText(p, "/Type/Catalog");
    if (ObjEmbFiles >= 0)
    {
      bool DoIt = true;
      buf = string.Format("/AF {0} 0 R", ObjEmbFiles);
      WritePdfText(p, buf);
      i = 0;
      // Sorts EmbedFile in place by FileName, because the EmbeddedFiles name tree needs its keys
      // in order. For each i, any later entry that compares lower is swapped in; for example
      // "b","a","c" becomes "a","b","c" on the first pass. The /AF array was already written, in
      // the previous order.
      while (i < TotalEmbedFiles)
      {
        int k = i;
        while (k < TotalEmbedFiles)
        {
          if (misc.CompareStrings(EmbedFile[k].FileName, EmbedFile[i].FileName) < 0)
          {
            PdfConverter.ClsEmbedFile EmbedFilex;

            EmbedFilex = EmbedFile[i];
            EmbedFile[i] = EmbedFile[k];
            EmbedFile[k] = EmbedFilex;
          }
          ++k;
        }
        ++i;
      }
      // PDF/A-1b output without PdfA gets no /Names entry.
      if (PdfA1b && !PdfA)
      {// A1b has no Names tree ...
        DoIt = false;
      }

      if (DoIt)
      {
        WritePdfText(p, "/Names <</EmbeddedFiles <</Names [", false);
        i = 0;
        while (i < TotalEmbedFiles)
        {
          // Each names-tree entry is a name string followed by a reference to that file's
          // specification object.
          WritePdfString(EmbedFile[i].FileName, true, ObjRoot);
          buf = string.Format("{0} 0 R ",  EmbedFile[i].FileSpecObj);
          WritePdfText(p, buf, false);
          ++i;
        }
        WritePdfText(p, " ]");
        WritePdfText(p, ">> >>");
      }
    }

    if (ObjForm >= 0)
    {
      buf = string.Format("/AcroForm {0} 0 R", ObjForm);
      WritePdfText(p, buf);
    }
    buf = string.Format("/Pages {0} 0 R", ObjPageTable);
    WritePdfText(p, buf);

    // /PageMode and /Lang are written only when an outline object exists.
    if (ObjOutline >= 0)
    {
      if (PropOpenBookmarkPane)
      {
        WritePdfText(p, "/PageMode/UseOutlines");
      }
      WritePdfDict("Lang", "en-US", 0, true, ObjRoot);

      buf = string.Format("/Outlines {0} 0 R", ObjOutline);
      WritePdfText(p, buf);
    }

    if (ObjMeta >=0)
    {
      buf = string.Format("/Metadata {0} 0 R", ObjMeta);
      WritePdfText(p, buf);
    }

    // Both PDF/A modes get /OutputIntents pointing at ObjColor. Only PdfA adds /MarkInfo and the
    // structure tree root; tagged non-PDF/A output takes the else branch.
    if (PdfA || PdfA1b)
    {
      if (PdfA)
      {
        WritePdfText(p, "/MarkInfo<</Marked true>> ");
        if (ObjTags >= 0)
        {
          buf = string.Format("/StructTreeRoot {0} 0 R ", ObjTags);
          WritePdfText(p, buf);
        }
      }
      buf = string.Format("/OutputIntents[<</Type/OutputIntent/S/GTS_PDFA1/OutputConditionIdentifier(custom) /DestOutputProfile {0} 0 R>>]", ObjColor);
      WritePdfText(p, buf);
    }
    else if (tagged)
    {
      WritePdfText(p, "/Lang(en)/MarkInfo<</Marked true>> ");
      if (ObjTags >= 0)
      {
        buf = string.Format("/StructTreeRoot {0} 0 R ", ObjTags);
        WritePdfText(p, buf);
      }
    }
    // The document opens on the first page object, so at least one page must exist. A null left,
    // top and zoom keeps the viewer's current values.
    buf = string.Format("/OpenAction [ {0} 0 R /XYZ null null null ]", p.pPageObj[0]);

    WritePdfText(p, buf);

    // /ViewerPreferences is written only when one of these options is set. When both duplex flags
    // are set, long-edge wins.
    if (PropNoScaling || PropDuplexShort || PropDuplexLong || PdfUA)
    {
      WritePdfText(p, "/ViewerPreferences<<", false);
      if (PdfUA)
      {
        WritePdfText(p, "/DisplayDocTitle true ");
      }
      if (PropNoScaling)
      {
        WritePdfText(p, "/PrintScaling /None ", false);
      }
      if (PropDuplexLong)
      {
        WritePdfText(p, "/Duplex /DuplexFlipLongEdge ", false);
      }
      else if (PropDuplexShort)
      {
        WritePdfText(p, "/Duplex /DuplexFlipShortEdge ", false);
      }
      WritePdfText(p, ">> ");
    }
  p.indents = p.indents -2;
  WritePdfText(p, ">>");
    EndPdfObject();

// Output Signatures
    for (i=0; i < TotalPdfFields; ++i)
    {
      // Second pass: writes the /Sig dictionaries numbered in the form-field loop.
      ObjSign = PdfField[i].ObjSign;
      byte[] hash = null;
      if (PdfField[i].type != 1 || ObjSign < 0) continue;

      BeginPdfObject2(ObjSign);

      WritePdfText(p, "<<");
      p.indents = p.indents +2;
      WritePdfText(p, "/Type/Sig");
      // Flushing without a line break makes BufIndex the exact offset where the reserved space
      // starts.
      FlushPdfLineNoCrLf(p);
      ByteRangeLen1 = p.BufIndex;
      // Signing the buffer at this point only yields HashLen, the size of the signature, so that
      // enough space can be reserved; this first hash is not stored.
      hash = Encoder.HashAndSign(p.buf, 0, ByteRangeLen1,
                      null, 0, 0, out HashLen, PdfField[i].CertName);

      if (hash != null)
      {
        PdfField[i].SigSpaceOff = ByteRangeLen1;
        // There are two hex digits per signature byte, plus room for the /ByteRange and /Contents
        // text; for example, HashLen 1500 reserves 3800 characters. When signing fails, no space
        // is reserved here.
        PdfField[i].SigSpaceLen = 2 * HashLen + 800;
        buf = "                                                                            ";
        l = buf.Length;
        l2 = 0;
        // Spaces are written in chunks, and the last chunk is cut so the total is exactly
        // SigSpaceLen.
        while (l2 < PdfField[i].SigSpaceLen)
        {
          if (l2 + l > PdfField[i].SigSpaceLen)
          {
            l = PdfField[i].SigSpaceLen - l2;
            buf = buf.Substring(0, l);
          }
          WritePdfText(p, buf, false);
          l2 += l;
        }
      }

      FlushPdfLine(p);
      WritePdfText(p, "/Filter/Adobe.PPKLite", false);
      FlushPdfLine(p);
      WritePdfDictU("Name", PdfField[i].CertName, 0, true, ObjSign);
      FlushPdfLine(p);
      if (PdfField[i].DateTime.Length > 0)
      {
        WritePdfDict("M", PdfField[i].DateTime, 0, true, ObjSign);
      }
      FlushPdfLine(p);
      WritePdfText(p, "/SubFilter/adbe.pkcs7.sha1", true);
      p.indents = p.indents -2;
      WritePdfText(p, ">>");
      EndPdfObject();
    }



    // The offset of the "xref" keyword is kept for startxref.
    i = p.BufIndex;
    WritePdfText(p, "xref");
      buf = string.Format("0 {0}", ObjRoot+1);
    WritePdfText(p, buf);
    // Entry 0 is the free-list head. Each later entry is a 10-digit zero-padded offset, so offset
    // 1234 becomes "0000001234 00000 n".
    WritePdfText(p, "0000000000 65535 f");

    int ii = 0;
    while (ii < p.TotalObjects)
    {
      buf = string.Format("{0}", p.pObjectLoc[ii]);
      l2 = buf.Length;
      l = 10 - l2;
      if (l > 0)
      {
        buf = new string('0', l) + buf;
      }
      buf = buf + " 00000 n";
      WritePdfText(p, buf);
      ++ii;
    }

    WritePdfText(p, "trailer");
    BeginPdfDict();
      // /Size counts object 0 in addition to the written objects.
      buf = string.Format("/Size {0}", p.TotalObjects+1);
    WritePdfText(p, buf);
      buf = string.Format("/Root {0} 0 R", ObjRoot);
      WritePdfText(p, buf);
      buf = string.Format("/Info {0} 0 R", ObjInfo);
      WritePdfText(p, buf);
    if (encrypt && ObjEnc >= 0)
    {
      buf = string.Format("/Encrypt {0} 0 R", ObjEnc);
      WritePdfText(p, buf);
    }
      WritePdfText(p, "/ID[", false);
    // FileId is written as both elements of the /ID array.
    WritePdfHexString(FileId, 16);
    WritePdfHexString(FileId, 16);
      WritePdfText(p, "] ", false);
    EndPdfDict();
    WritePdfText(p, "startxref");
      buf = string.Format("{0}", i);
      WritePdfText(p, buf);
    WritePdfText(p, "%%EOF");
    // This runs last because the second byte range ends at the current end of the buffer.
    InsertSignature();
    if (DoOutBytes)
    {// Copy pdf bytes for caller
      OutBytes = PdcGetBytes();
    }
    if (DoOutStr)
    {// Copy pdf string for caller
      OutStr = PdcGetData();
    }
    // When either output is requested, no file is saved and the method returns true.
    if (DoOutBytes || DoOutStr || PdcSaveFile(OutFile))
    {
      return true;
    }
    return false;
  }

  bool InsertSignature()
  {
  PdfConverter.ClsPdfOut    p = pPdf;

  // Does nothing when caching is off and an output file object exists.
  bool c = !DoCaching && p.oFile != null;
  if (c) return true;

  string     buf;
  int         HashLen;
  int         i, i1, ii, l;
  int         signature_position;
  int         two_hashes_length, total_length;
  int         ObjSign, backpatch;
   // The current buffer end bounds the second byte range.
   i = p.BufIndex;
  for (int j=0; j < TotalPdfFields; ++j)
  {
    ObjSign = PdfField[j].ObjSign;
    byte[] hash = null;
    if (PdfField[j].type != 1 || ObjSign < 0) continue;

    // Skips any field for which no space was reserved.
    if (PdfField[j].SigSpaceLen == 0) continue;

    // The first 60 reserved characters hold /ByteRange and /Contents, and the hex string starts
    // after them. For example, offset 5000, length 3800 and buffer end 20000 give [0 5060 8800
    // 11200].
    signature_position = PdfField[j].SigSpaceOff + 60;
    two_hashes_length = PdfField[j].SigSpaceOff + PdfField[j].SigSpaceLen;

    total_length = i - two_hashes_length;

    buf = string.Format("/ByteRange[{0} {1} {2} {3}] ", 0,
            signature_position, two_hashes_length, total_length);
    InsertPdfString(p, PdfField[j].SigSpaceOff, buf);
    buf = "/Contents";
    backpatch = buf.Length;
    // /Contents is placed so that it ends right before signature_position, where the '<' goes.
    InsertPdfString(pPdf, signature_position - backpatch, buf);
    i1 = signature_position;

    // Signs both ranges, which skip the hex area. '<' is written at signature_position and the hex
    // digits follow; zeros pad the rest up to the last reserved byte, where '>' goes. Each
    // InsertPdfString return value is used as the next write position.
    if ((hash = Encoder.HashAndSign(p.buf, 0, signature_position,
                    p.buf, two_hashes_length, total_length,
                    out HashLen, PdfField[j].CertName)) != null)
    {
      i1 = InsertPdfString(pPdf, i1, "<");
      for (ii=0; ii < HashLen; ++ii, i1+=2)
      {
        char[] h = ToHex(hash[ii]);
        p.buf[i1+0] = h[0];
        p.buf[i1+1] = h[1];
      }
      buf = "0000000000000000000000000000000000";                 // 34 zeroes
      // Counts how many full 34-zero blocks fit before the last reserved byte; any remainder is
      // then padded one zero at a time.
      l = (two_hashes_length - 1 - i1) / buf.Length;
      for (ii = 0; ii < l; ++ii)
        i1 = InsertPdfString(pPdf, i1, buf);
      while (i1 < two_hashes_length - 1)
        i1 = InsertPdfString(pPdf, i1, "0");
      InsertPdfString(pPdf, i1, ">");
    }
  }
  return true;
  }
  /// <summary>
  /// Resets all per-page drawing state and opens the page's content stream with two saved graphics
  /// states around the page transform.
  /// </summary>
  public unsafe bool PdcStartPage(int width, int height)
  {
  PdfConverter.ClsPdfOut    p = pPdf;
  string    buf;
  bool        b;

  CurMCID = 0;
  TagArtifact = 0;

  PageWidth = MulDiv(width, ZoomFactor, UNICHAR_DEF_WIDTH);
  PageHeight = MulDiv(height, ZoomFactor, UNICHAR_DEF_WIDTH);

  MetafileNo = 0;

  // The device context is stored in the field for this page.
  hRefDC = Win32.GetDC(IntPtr.Zero);

  PdfRadio = null;
  MaxPdfRadios = TotalPdfRadios =0;

  p.StreamType = 1;
  WriteMatrix  = false;
  p.StateCount = 0;

  // The fixed indent of 8 marks stream-level output.
  p.indents = 8;       // stream level

  ObjContent = 0;

  CurSx = CurSy = 1.0f;
  CurTx = CurTy = 0.0f;
  CurBrushIdx = IDX_NULL_BRUSH;
  CurMapMode = MM_TEXT;

  CurXm = new XFORM();
  CurXm.eM11 = 1; CurXm.eM22 = 1;

  PathWritten = false;
  WritingPath = false;
  PathEndWritten = false;

  WritePdfText(p, "q ", false);
  PushState();

  WinOrgX = VpOrgX = WinOrgY = VpOrgY = 0;
  WinExtX = ViewportExtentX = ScrResX;
  WinExtY = ViewportExtentY = ScrResY;

  PageTx = 0;
  PageTy = PageHeight/20.0f;   // y is flipped so flip is the whole y
  // Scales screen pixels to points and moves the origin to the top edge; for example, 96 dpi gives
  // 0.75, and a height of 15840 gives a shift of 792. Content then extends downward as negative y,
  // which is why the background rectangle's height is negative.
  PageSx = 72.0f / ScrResX;
  PageSy = 72.0f / ScrResY;
  buf = string.Format("{0} 0 0 {1} {2} {3} cm ",
            FloatToStr(PageSx), FloatToStr(PageSy),
            FloatToStr(PageTx), FloatToStr(PageTy));
  WritePdfText(p, buf);

// Output Background
  if (PropClearBknd)
  {
    // EndNonStruct is called only when BeginNonStruct returned true.
    b = BeginNonStruct();
    // 0xFFFFFF sets a white fill for the background rectangle.
    WriteColor(0xFFFFFF, false);
    buf = string.Format("{0} {1} {2} {3} re f ", 0,0, TwipsToScrX(PageWidth),-TwipsToScrY(PageHeight));
    WritePdfText(p, buf);
    if (b)
    {
      EndNonStruct();
    }
  }

  // A second save level is opened, nested inside the one that precedes the page transform.
  WritePdfText(p, "q ", false);
  PushState();

// Init Handle Table
  HandleTableSize = 1;
  // Each page starts with a one-entry handle table and a fresh 64-entry MetaObject table.
  HandleTable = new PdfConverter.StrHandleTable[HandleTableSize];
  HandleTable[0] = new PdfConverter.StrHandleTable();

// Init MetaObject table
  MetaObject = new PdfConverter.StrMetaObject[64];

  return true;
  }
}
}
