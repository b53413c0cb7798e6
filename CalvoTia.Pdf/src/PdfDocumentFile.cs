/*
 * Finishes a PDF page and turns metafiles into page content. PdcEndPage closes open marked content
 * and saved graphics states, then writes the buffered content as a stream object, deflated and
 * encrypted when those options are on. It then writes the Page object, which references the
 * annotations for links and form fields added since the previous page. PdcDrawMetafile resets the
 * coordinate mapping and wraps the metafile in its own graphics state, then enumerates it on a
 * memory device context through EnhMetafileProc. That callback hands each record to DoMetafileProc
 * and replays it. PdcDrawWebHpnMetafile stores band geometry and resets the drawing state before
 * calling PdcDrawMetafile, and PdcSetHlinkBase trims a base URL to its scheme and host.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CalvoTia.Pdf
{
    //
    //
    //  PdfDocument.File.cs  -  Page finalization and metafile drawing
    //
    //
    public partial class PdfDocument : DrawingOperations
    {

        /// <summary>
        /// Each "q" counted in StateCount must be matched by a "Q" before the stream is closed, and
        /// the content buffer must be complete before it is compressed, encrypted and written. So
        /// flushing, closing states and writing the stream happen in this order, and the Page
        /// object comes last.
        /// </summary>
        public unsafe bool PdcEndPage()
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            string str; 
            int n;
            bool	DoCompressText = PropCompressText;

            FlushPdfLine(pPdf);
            // From here on hRefDC is released, so any metafile drawing that needs it as its
            // reference DC belongs before this call.
            Win32.ReleaseDC(IntPtr.Zero, hRefDC);

            //   Close marked content sections:
            if (TagArtifact > 0)
                WritePdfText(pPdf, "EMC ", true);
            // Cleared even when nothing was open, so the next page starts outside any artifact
            // section.
            TagArtifact = 0;

            //  Reset state:
            for (n = 0; n < pPdf.StateCount; ++n)
                WritePdfText(pPdf, "Q" , true);
            // The counter is reset only after every saved state has been popped with "Q", which
            // leaves the next page's content balanced.
            pPdf.StateCount = 0;
            FlushPdfLine(pPdf);

            //   Content stream:
            pPdf.StreamType = 0;
            pPdf.indents = 0;     
            // The object number returned here is kept in ObjContent, because the page's /Contents
            // entry and the encryption key both need it later.
            ObjContent = BeginPdfObject();

	        str = "";
	        if (DoCompressText) {
		        int		newlen = 0;
		        char[]	newbuf;
		        newbuf = SsDeflate(pPdf.pContent, pPdf.ContentLen, out newlen, false );
		        // A zero length from SsDeflate means no compressed data came back, so the stream
		        // falls back to an uncompressed one with a plain /Length.
		        if (newlen > 0) {
			        pPdf.pContent = newbuf;
			        pPdf.ContentLen = newlen;
                    // The /Length entry must give the byte count as written to the file, so it
                    // goes through Encoder.AesLen rather than the raw deflated length.
                    str = string.Format("<</Filter /FlateDecode /Length {0}>>", Encoder.AesLen(pPdf.ContentLen));
		        }
		        else
			        DoCompressText = false;
	        }
	        if (!DoCompressText)
                str = string.Format("<</Length {0}>>", Encoder.AesLen(pPdf.ContentLen));
            WritePdfText(pPdf, str, true);

            WritePdfTextCrLf(pPdf, "stream", true);
            PdfConverter.ResetUintFlag(ref pPdf.flags, 1);
            pPdf.indents += 2;

            // Empty content is not encrypted. With AES, the buffer is enlarged by 33 chars first
            // to leave room for the growth that encryption adds to the data.
            if (encrypt && pPdf.ContentLen > 0)	{
		        if (UseAes)
			        pPdf.pContent = ReAlloc(pPdf.pContent, pPdf.ContentLen + 32 + 1);   //  Reallocate more mem for AES encryption

		        // ContentLen is passed by ref so that it holds the encrypted length afterwards.
		        // The object number ObjContent with generation 0 selects the per-object key, as
		        // PDF encryption requires.
		        Encoder.EncryptString( pPdf.pContent, ref pPdf.ContentLen, ObjContent, 0);
	        }
			FlushPdfContent(pPdf);         //  Output content via encryption if needed
            pPdf.indents -= 2;

	        // Indentation is zeroed only for this write so that "endstream" starts at the
	        // beginning of its line, and then it is restored.
	        n = pPdf.indents;
	        pPdf.indents = 0;
	        WritePdfText(pPdf, "\r\nendstream", true);
	        pPdf.indents = n;

            EndPdfObject();     // End of Content stream

            //  Page object:
            if (pPdf.TotalPages + 1 >= pPdf.MaxPages) {
		        pPdf.MaxPages = pPdf.MaxPages * 5/4;
		        if (pPdf.MaxPages <= pPdf.TotalPages + 1)
			        pPdf.MaxPages = pPdf.TotalPages + 50;
		        if (pPdf.pPageObj == null)
                    pPdf.pPageObj = new int[pPdf.MaxPages];
                else
                  pPdf.pPageObj = ReAlloc(pPdf.pPageObj, pPdf.MaxPages);

		        if (pPdf.pPageContentObj == null)
                    pPdf.pPageContentObj = new int[pPdf.MaxPages];
		        else 
			        pPdf.pPageContentObj = ReAlloc(pPdf.pPageContentObj, pPdf.MaxPages);
	        }

	        // Both arrays are filled at index TotalPages before it is incremented, so entry k
	        // belongs to page k counted from zero.
	        pPdf.pPageObj[pPdf.TotalPages] = BeginPdfObject() ;
	        pPdf.pPageContentObj[pPdf.TotalPages] = ObjContent;
	        ++pPdf.TotalPages;
	        WritePdfText(pPdf, "<<" , true);
            pPdf.indents += 2;
            WritePdfText(pPdf, "/Type/Page", true);
            str = string.Format("/Parent {0} 0 R", ObjPageTable);
            WritePdfText(pPdf, str, true);
            str = string.Format("/Resources {0} 0 R", ObjResource);
            WritePdfText(pPdf, str, true);
            // The page size is in twentieths of a point, so dividing by 20 gives points; for
            // example, 12240 becomes 612.
            str = string.Format("/MediaBox [0 0 {0} {1}]", FloatToStr((float)PageWidth / 20), FloatToStr((float)PageHeight / 20));
            WritePdfText(pPdf, str, true);
            str = string.Format("/Contents {0} 0 R", ObjContent);
            WritePdfText(pPdf, str, true);
            // The transparency group is left out for PDF/A-1b, which does not allow transparency.
            if (!PdfA1b) {
                str = string.Format("/Group << /S /Transparency /CS /DeviceRGB /I false /K false >>");
                WritePdfText(pPdf, str, true);
            }
            if (tagged) {
                // TotalPages was already incremented, so TotalPages - 1 is this page's zero-based
                // index.
                str = string.Format("/StructParents {0} ", pPdf.TotalPages - 1);
                WritePdfText(pPdf, str, true);
                WritePdfText(pPdf, "/Tabs/S", true);
            }
	        
	        //  Link annotations:
	        bool	firstflag = false;

            // 1. Count link objects:
            for( n=PageFirstLnk; n<TotalPdfLnks; n++)
		        if( PdfLnk[n].type != 0 && PdfLnk[n].type != 1)
			        break;

	        // Links of type 0 or 1 get no entry here. /Annots is opened only if at least one link
	        // since PageFirstLnk has another type.
	        if( n < TotalPdfLnks ) {
		        if( firstflag == false )
			        WritePdfText (pPdf, "/Annots [ ", true);

                firstflag = true;
		        for( n=PageFirstLnk; n<TotalPdfLnks; n++ ) {
			        if( PdfLnk[n].type == 0 || PdfLnk[n].type == 1) continue;

			        // Each qualifying link reserves the next object number and keeps it in
			        // PdfLnk[n].obj, so its annotation object can be written under that number.
			        pPdf.TotalObjects++;
			        PdfLnk[n].obj = pPdf.TotalObjects;
			        str = string.Format ("{0} 0 R ", PdfLnk[n].obj);
			        WritePdfText (pPdf, str, true);
		        }
	        }
	        // The next page starts scanning after the links handled here.
	        PageFirstLnk = TotalPdfLnks;

	        // 2.  Form fields:
            if (PageFirstField < TotalPdfFields) {
		        // Links and fields share one /Annots array, which firstflag keeps from being
		        // opened twice.
		        if( !firstflag )
			        WritePdfText (pPdf, "/Annots [ ", true);

                firstflag = true;
		        // Every field added since PageFirstField gets a new object number, stored in
		        // ObjField.
		        for (n=PageFirstField; n<TotalPdfFields; n++) {
			        pPdf.TotalObjects++;
			        PdfField[n].ObjField = pPdf.TotalObjects;
			        str = string.Format ("{0} 0 R ", PdfField[n].ObjField);
			        WritePdfText (pPdf, str, true);
		        }
	        }
	        PageFirstField = TotalPdfFields;
            // The array is closed only if links or fields opened it.
            if (firstflag)
                WritePdfText(pPdf, "] ", true);

            pPdf.indents -= 2;
            WritePdfText(pPdf, ">>", true);    // End of dictionary
            EndPdfObject();

	        return true;
        }
        
        public bool PdcSetHlinkBase( string BaseUrl )
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            int		i = 0;

            LinkBase = BaseUrl;

            if (LinkBase.IndexOf("http://") == 0) i = 7;            
            if (LinkBase.IndexOf("https://") == 0) i = 8;
            if (LinkBase.IndexOf("www.") == 0) i = 4;
            if( i > 0 ) {
                //  Eliminate all text after base Url
		        int len = LinkBase.Length;
                for (; i<len; ++i)
                   if (LinkBase[i] == '/') break;
		        LinkBase = LinkBase.Substring(0, i);
            }
            i = 0;
            if (LinkBase.IndexOf("file://") == 0)  i = 7;

            if( i > 0 ) {
                //  Eliminate all text after base Url
		        int len = LinkBase.Length;
                for (; i<len; ++i)
                   if (LinkBase[i] == '\\') break;
		        LinkBase = LinkBase.Substring(0, i);
            }
            return true;
        }


        /* Port specific for Web meta handling in PdfDocument: */
        public bool PdcDrawWebHpnMetafile(Metafile mfile, int ResX, int ResY,
            bool InWeb, bool FilterRecords,
		    int BandNo, int PageBandNo,
	        short[] RecY, int RecCount,
            int DestX, int DestY, int DestWidth, int DestHeight,
            int BandWidth, int BandHeight, int StripHeight, int HExtra)
        {
            PdfConverter.ClsPdfOut	pPdf = this.pPdf;
            int		i;
            string	str;
            bool	ret;

            // The two flags are stored even when InWeb is false, because PdcDrawMetafile and the
            // record handlers read InWebHpn.
            InWebHpn = InWeb;
            FilterHpnRecords = FilterRecords;

            if( InWebHpn == true ) {
	            WebRecY = RecY;
	            WebRecCount = RecCount;
	            WebBandWidth = BandWidth;
	            WebBandHeight = BandHeight;
	            // The usable band height leaves out the strip. For example, BandHeight 1000 and
	            // StripHeight 200 give 800.
	            WebBandLimitHeight = BandHeight - StripHeight;
	            WebExtraWidth = HExtra;
	            WebDestWidth = DestWidth;
	            WebDestHeight = DestHeight;
	            WebPageBandNo = PageBandNo;
	            WebBandNo = BandNo;

	            pPdf.StreamType = 1;
	            WriteMatrix = false;

	            //  Reset state:
	            pPdf.StateCount = 0;
	            pPdf.indents = 8;
	            ObjContent = 0;	

                CurSx = CurSy = 1;
                CurTx = CurTy = 0;
	            CurBrushIdx = IDX_NULL_BRUSH;
	            CurMapMode = Win32.MM_TEXT;
	            CurXm = default(XFORM);
	            CurXm.eM11 = CurXm.eM22 = 1;
	            PathWritten = false;
	            WritingPath = false;
	            PathEndWritten = false;

                WritePdfText(pPdf, "q ", false);
                PushState();		//  initial state
                WinOrgX = WinOrgY = 0;
                VpOrgX = VpOrgY = 0;
                WinExtX = ViewportExtentX = ScrResX;
                WinExtY = ViewportExtentY = ScrResY;

	            // Screen pixels are mapped to points, with y flipped from the page top. With
	            // ScrResX 96 and DestX 96, PageTx is 72. With a page height of 15840 and DestY 0,
	            // PageTy is 792.
	            PageTx = (float)DestX * 72 / ScrResX;
                PageTy = ((float)PageHeight / 20) - (float)DestY * 72 / ScrResY;
                PageSx = 72 / (float)ScrResX;
                PageSy = 72 / (float)ScrResY;

                str = string.Format("{0} 0 0 {1} {2} {3} cm ", FloatToStr(PageSx),
						            FloatToStr(PageSy),
						            FloatToStr(PageTx),
						            FloatToStr(PageTy));
	            WritePdfText(pPdf, str, true);

                // A second saved state on top of the "cm" mapping lets a later "Q" return to that
                // mapping without undoing it.
                WritePdfText(pPdf, "q ", false);
	            PushState();

	            //  Objects and handletables:
	            HandleTableSize = 1;
                HandleTable = new PdfConverter.StrHandleTable[HandleTableSize];
                HandleTable[0] = new PdfConverter.StrHandleTable();

	            MetaObject = new PdfConverter.StrMetaObject[64];			
            }

            ret = PdcDrawMetafile(mfile, ResX, ResY);
            // Every state still open after drawing is closed. InWebHpn is then cleared so that a
            // later plain PdcDrawMetafile call does not use the web band geometry.
            for (i = 0; i < pPdf.StateCount; ++i)
                WritePdfText(pPdf, "Q", true);

	        pPdf.StateCount = 0;
	        InWebHpn = false;

	        return ret;
        }

        /* PdfDocument specific metafile drawing: */

        public bool PdcDrawMetafile(Metafile mfile, int ResX, int ResY)
        {
            PdfConverter.ClsPdfOut pPdf = this.pPdf;
            metafile = mfile;
            MetafileHeader header = metafile.GetMetafileHeader();
            MetaDevResX = header.DpiX;
            MetaDevResY = header.DpiY;

            int w, h;
            IntPtr hbitmap, oldhbitmap;
            Graphics.EnumerateMetafileProc proc;

	        // For the second and later metafiles, "Q q" drops the previous metafile's state and
	        // opens a clean one, and the mapping is reset to match.
	        if( MetafileNo > 0 ) {
		        WritePdfText(pPdf, "Q ", true);
                WritePdfText(pPdf, "q ", false);
                CurSx = CurSy = 1;
                CurTx = CurTy = 0;
                CurMapMode = Win32.MM_TEXT;
                WinOrgX = WinOrgY = 0;
                VpOrgX = VpOrgY = 0;
                WinExtX = ViewportExtentX = ScrResX;
                WinExtY = ViewportExtentY = ScrResY;
	        }
            
            // The window extent takes the caller's logical resolution, which overrides the screen
            // resolution set above, before the matrix is written.
            WinExtX = ResX;
            WinExtY = ResY;
	        WriteMatrix = true;
	        DoWriteMatrix();

            // The scale in force is kept in MetaSx/MetaSy, and the current scale restarts at 1 for
            // records inside the metafile scope.
            MetaSx = CurSx;		//  remember matrix
            MetaSy = CurSy;
            CurSx = CurSy = 1;

            WritePdfText(pPdf, "q ", true);
            PushState();		//  Metafile scope
	        MetaLogResX = ResX;
	        MetaLogResY = ResY;
            // The page size is in 1440ths of an inch and is converted to metafile device pixels.
            // For example, 12240 * 96 / 1440 = 816.
            w = (int)(PageWidth * header.DpiX / 1440);
            h = (int)(PageHeight * header.DpiY / 1440);

            if (InWebHpn == true) {
		        h = (int)(WebDestHeight * header.DpiY / ScrResY);
		        w = (int)(WebDestWidth * header.DpiX / ScrResX);
            }
            
            // The bitmap uses the unscaled w and h, because the RealDpi rescaling below only
            // changes the enumeration rectangle.
            hMetaDC = Win32.CreateCompatibleDC(hRefDC);
	        hbitmap = Win32.CreateCompatibleBitmap(hRefDC, w, h );
            oldhbitmap = Win32.SelectObject(hMetaDC, hbitmap);
        
            MetaGr = Graphics.FromHdc(hMetaDC);
	        RecNo = 0;
            NestedLevel = 0;
	        // MulDiv rescales when the real DPI differs from the screen DPI. For example, w 816
	        // with RealDpiX 120 and ScrResX 96 becomes 1020.
	        if( RealDpiX > 0 && RealDpiX != ScrResX )		w = MulDiv(w, RealDpiX, ScrResX );
	        if( RealDpiY > 0 && RealDpiY != ScrResY )		h = MulDiv(h, RealDpiY, ScrResY );

	        proc = new Graphics.EnumerateMetafileProc(EnhMetafileProc);
	        // The destination height is kept at 10 or more.
	        int	tmp = h > 10 ? h : 10;
            MetaGr.EnumerateMetafile(metafile, new Rectangle(0, 0, w, tmp), proc);
            MetaGr.Dispose();

	        // The original bitmap is selected back into the DC before the created one is deleted,
	        // and then the DC itself is freed.
	        Win32.SelectObject(hMetaDC, oldhbitmap);
            Win32.DeleteObject(hbitmap);
            Win32.DeleteDC(hMetaDC);

	        // The metafile-scope state opened above is closed only if a state is still counted.
	        if( pPdf.StateCount > 0) {
                WritePdfText(pPdf, "Q ", true);
                PopState();
            }

	        MetafileNo++;		//  to force new global state after next metafile drawn
	        return true;
        }

        /// <summary>
        /// Passes the record to DoMetafileProc, then copies its data into a managed array, which
        /// stays null when pData is zero, and replays it. Returning true lets the enumeration
        /// continue.
        /// </summary>
        internal bool EnhMetafileProc5(
            EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
          Byte[]    rdata = null;
          DoMetafileProc(type, flags, DataSize, pData, callback);
          if (pData != IntPtr.Zero)
          {
            rdata = new Byte[DataSize];
            System.Runtime.InteropServices.Marshal.Copy(pData, rdata, 0, DataSize);
          }
          metafile.PlayRecord(type, flags, DataSize, rdata);
          return true;
        }

        /// <summary>
        /// Same steps as EnhMetafileProc5.
        /// </summary>
        internal bool EnhMetafileProc4(
            EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
          Byte[]    rdata = null;
          DoMetafileProc(type, flags, DataSize, pData, callback);
          if (pData != IntPtr.Zero)
          {
            rdata = new Byte[DataSize];
            System.Runtime.InteropServices.Marshal.Copy(pData, rdata, 0, DataSize);
          }
          metafile.PlayRecord(type, flags, DataSize, rdata);
          return true;
        }

        /// <summary>
        /// Same steps as EnhMetafileProc5.
        /// </summary>
        internal bool EnhMetafileProc3(
            EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
          Byte[]    rdata = null;
          DoMetafileProc(type, flags, DataSize, pData, callback);
          if (pData != IntPtr.Zero)
          {
            rdata = new Byte[DataSize];
            System.Runtime.InteropServices.Marshal.Copy(pData, rdata, 0, DataSize);
          }
          metafile.PlayRecord(type, flags, DataSize, rdata);
          return true;
        }

        /// <summary>
        /// Same steps as EnhMetafileProc5.
        /// </summary>
        internal bool EnhMetafileProc2(
            EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
          Byte[]    rdata = null;
          DoMetafileProc(type, flags, DataSize, pData, callback);
          if (pData != IntPtr.Zero)
          {
            rdata = new Byte[DataSize];
            System.Runtime.InteropServices.Marshal.Copy(pData, rdata, 0, DataSize);
          }
          metafile.PlayRecord(type, flags, DataSize, rdata);
          return true;
        }

        /// <summary>
        /// This is the callback PdcDrawMetafile passes to EnumerateMetafile. It differs from the
        /// numbered versions in that it reads played after DoMetafileProc has run and skips
        /// PlayRecord when played is true.
        /// </summary>
        internal bool	EnhMetafileProc(
            EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
          PdfConverter.ClsPdfOut pPdf = this.pPdf;
          Byte[] rdata = null;

          DoMetafileProc(type, flags, DataSize, pData, callback);
          if (pData != IntPtr.Zero) {
            rdata = new Byte[DataSize];
            System.Runtime.InteropServices.Marshal.Copy(pData, rdata, 0, DataSize);
          }
          if (!played)
            metafile.PlayRecord(type, flags, DataSize, rdata);
          return true;
        }

    }
}
