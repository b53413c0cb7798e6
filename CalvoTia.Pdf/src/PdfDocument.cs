using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using Microsoft.Win32;


namespace CalvoTia.Pdf
{
    /**
    <summary>"PdfDocument" Performs the Main PDF creation. Like beginning a document, drawing into it and then finalizing it.</summary>  
    */
    public partial class PdfDocument : DrawingOperations
    {
        internal string PropAuthor;
        internal string PropTitle;
        internal string PropProducer;
        internal string PropSubject;
        internal string PropKeywords;
        internal string PropCreDate;
        internal string PropModDate;
        internal bool PropCompressText;
        internal bool PropRoundImageData;
        internal bool PropEmbedFonts;
        internal bool PropExactTextPlacement;
        internal bool PropBinaryHint;
        internal bool PropDoCaching;
        internal bool PropMultiDoc;
        internal bool PropClearBknd;
        internal bool PropRC4_128;
        internal bool PropAES_128;
        internal bool PropBookmark;
        internal int PropPictQuality;
        internal bool PropOpenBookmarkPane;
        internal bool PropHyperlink;
        internal bool PropMacCompatible;
        internal int PropPermFlags;
        internal int PropZoomFactor;
        internal int PropCharScale;
        internal string PropUserPassword;
        internal string PropOwnerPassword;
        internal bool PropPdfA;
        internal bool PropPdfA3;
        internal bool PropPdfUA;
        internal bool PropPdfA1b;
        internal bool PropTagged;
        internal bool PropDebug;
        internal bool PropMinimizeFileSize;
        internal bool PropNoScaling;
        internal bool PropDuplexShort;
        internal bool PropDuplexLong;

        internal bool InIE;
        internal bool InServer;

        internal bool PdfA;
        internal bool PdfA3;
        internal bool PdfUA;
        internal bool PdfA1b;
        internal bool tagged;

        internal int CurMCID;
        internal int TagArtifact;
        internal PdfConverter.StrHandleTable[] HandleTable;
        internal int HandleTableSize;
        internal PdfConverter.StrMetaObject[] MetaObject;
        internal PdfConverter.ClsMcid[] mcid;
        internal int TotalMcids;
        internal int MaxMcids;
        internal PdfConverter.ClsPdfElem[] Elements;
        internal int TotalEles;
        internal int MaxEles;
        internal int CurEleLastLine;
        internal int PrevEleTotalLines;
        internal PdfConverter.ClsPdfFont[] font;
        internal int TotalFonts;
        internal int MaxFonts;
        internal PdfConverter.ClsPdfPict[] pict;
        internal int TotalPicts;
        internal int MaxPicts;
        internal int TerPictId;
        internal int SubPictId;
        internal int PictXparentId;
        internal bool PictXparent;
        internal int PictXparentColor;
        internal PdfConverter.ClsEmbedFile[] EmbedFile;
        internal int TotalEmbedFiles;
        internal int MaxEmbedFiles;
        internal PdfConverter.ClsPatObject[] PatObject;
        internal int TotalPatObjects;
        internal int MaxPatObjects;
        internal PdfConverter.ClsFontFile[] FontFile;
        internal int TotalFontFiles;
        internal int MaxFontFiles;
        internal int ExtFontId;
        internal int ExtExpand;
        internal int ExtBaseHeight;
        internal int ExtScaleX;
        internal int ExtCellId;
        internal int ExtTwipsSize;
        internal int ExtYAdj;
        internal bool ExtHideText;
        internal string ExtAltText;
        internal int ExtAltTextCharSet;
        internal byte[] ExtFontData;
        internal uint ExtTextBkColor;
        internal uint PermFlagsOrg;
        internal bool encrypt;
        internal bool UseAes;
        internal int ObjEnc;
        internal int ObjMeta;
        internal byte[] OwnerString;
        internal byte[] UserString;
        internal byte[] FileId;
        internal byte[] EncKey;
        internal int EncKeyLen;

        nint hRefDC;
        nint hMetaDC;

        System.Drawing.Graphics MetaGr;
        Metafile metafile;
        internal int PageWidth;
        internal int PageHeight;
        internal int WinOrgX;
        internal int WinOrgY;
        internal int VpOrgX;
        internal int VpOrgY;
        internal int WinExtX;
        internal int WinExtY;
        internal int ViewportExtentX;
        internal int ViewportExtentY;
        internal int MetafileNo;

        internal PdfConverter.ClsPdfOut pPdf;
        internal int ObjInfo;
        internal int ObjRoot;
        internal int ObjPages;

        internal int MoveToX;
        internal int MoveToY;
        internal int StartX;
        internal int StartY;
        internal float CurTx;
        internal float CurTy;
        internal float CurSx;
        internal float CurSy;
        internal float MetaSx;
        internal float MetaSy;
        internal int CurMapMode;
        internal float PageTx;
        internal float PageTy;
        internal float PageSx;
        internal float PageSy;

        internal PdfConverter.PdfBookmark[] PdfBkm;
        internal int TotalPdfBkms;
        internal int MaxPdfBkms;
        internal PdfConverter.StrPdfHlink[] PdfLnk;
        int TotalPdfLnks;
        int MaxPdfLnks;
        int PageFirstLnk;
        string LinkBase;
        internal PdfConverter.StrPdfRadio[] PdfRadio;
        internal int TotalPdfRadios;
        internal int MaxPdfRadios;
        internal PdfConverter.StrPdfField[] PdfField;
        internal int TotalPdfFields;
        internal int MaxPdfFields;
        internal int PageFirstField;
        internal bool InField;
        internal int FieldX;
        internal int FieldY;
        internal int FieldBeginStateCount;
        internal int ByteRangeLen1;
        internal int ByteRangeLen2;
        internal int ByteRangeOff2;
        internal int SignContentStrLen;

        internal short[] WebRecY;
        internal int WebRecCount;
        internal int WebBandWidth;
        internal int WebBandHeight;
        internal int WebBandLimitHeight;
        internal int WebExtraWidth;
        internal int WebDestWidth;
        internal int WebDestHeight;
        internal bool InWebHpn;
        internal bool FilterHpnRecords;
        internal int WebBandNo;
        internal int WebPageBandNo;

        internal int PathFlag;
        internal bool PathWritten;
        internal bool WritingPath;
        internal bool PathEndWritten;

        internal DrawingOperations.XFORM CurXm;
        internal DrawingOperations.XFORM PathBeginXm;

        internal bool IntersectClipRect;
        internal DrawingOperations.RECT ClipRect;
        internal bool CropPict;

        internal int PdcFlags;
        internal int PdcOpFlags;
        internal int ScrResX;
        internal int ScrResY;
        internal int RealDpiX;
        internal int RealDpiY;

        internal bool eval;
        internal bool expired;
        internal int EvalDaysRemaining;
        internal int EvalDaysUsed;
        internal int LicenseYYMM;
        internal string LicKey;
        internal int EvalCounter;

        internal int ClipY2;
        internal bool ClipSet;
        internal int[] HistX;
        internal int[] HistY;
        internal int HistIdx;
        internal uint CurBrushIdx;
        internal bool[] AlphaUsed;
        internal bool WriteMatrix;
        internal int MetaLogResY;
        internal int MetaLogResX;
        internal float MetaDevResX;
        internal float MetaDevResY;
        internal int NestedLevel;
        internal bool ForceCrLf;
        internal bool debug;
        internal int RecNo;
        internal System.Drawing.Imaging.EmfPlusRecordType RecType;

        internal int ObjContent;
        internal int ObjResource;
        internal int ObjPageTable;
        internal bool InDrawEval;
        internal string OutFile;
        internal int LastError;
        internal string LastMsgText;
        internal PdfConverter.RGBQUAD[] SysColor;
        internal int MaxSysColors;

        internal PdfConverter.ClsState[] state;
        internal bool played;

        int PrevFontFileIdx;
        String PrevFontTypeFace;
        int PrevFontCharSet;

        public PdfDocument()
        {
            CurEleLastLine = 0;
            PrevEleTotalLines = 0;
            ExtFontData = null;
            // The owner and user strings are 32 bytes each and the file id is 16 bytes. The key
            // buffer holds up to 16 bytes, and EncKeyLen says how many of them are used.
            OwnerString = new byte[32];
            UserString = new byte[32];
            FileId = new byte[16];
            EncKey = new byte[16];
            hMetaDC = 0;
            OutFile = "";
            eval = true;
            expired = false;
            EvalDaysRemaining = 15;
            EvalDaysUsed = 0;
            LicenseYYMM = 0;
            LicKey = "XXXXX-XXXXX-XXXXX";
            EvalCounter = 0;
            ClipSet = false;
            ClipY2 = -1;
            // These 20-slot history arrays are reset to a sentinel value at the start of each
            // document.
            HistX = new int[20];
            HistY = new int[20];
            AlphaUsed = new bool[256];
            NestedLevel = 0;
            debug = false;
            RecNo = 0;
            PrevFontFileIdx = -1;
            PrevFontTypeFace = "";
            PrevFontCharSet = -1;
            // The state stack has a fixed depth of 50 entries.
            state = new PdfConverter.ClsState[50];
            Context = this;
            // CommonInit runs last because it needs Context to be set already and overwrites some
            // of the values above, such as eval.
            CommonInit();
        }

        // common initialization used by the constructor
        private void CommonInit()
        {
            // initial sub class objects
              Flow = new Deflater(this);
              // Each helper is created before any SetRef call, so every SetRef can reach all the
              // others through this document.
              Encoder = new PdfEncryptor(this);
              Objects = new PdfDocumentWriter(this);
            misc = new CMisc(this);
            Flow.SetRef();
            Encoder.SetRef();
            Objects.SetRef();
            misc.SetRef();

            // assume the control is evaluation mode until proven otherwise
            eval = true;

            // setup permission in order
            PropMacCompatible = false;      // mac compatible encryption
            PropOwnerPassword = "";         // owner password
            PropUserPassword = "";          // user password
            PropPermFlags = 0;              // Permission Flags
            // The default zoom equals UNICHAR_DEF_WIDTH, so that characters come out undistorted.
            PropZoomFactor = UNICHAR_DEF_WIDTH;    // default to force no char distort
            PropCharScale = 100;            // default for no character scaling

            PropBookmark = true;            // enable bookmarks by default
            PropPictQuality = 3;            // default = 3, high=5, low=1
            PropOpenBookmarkPane = true;    // open bookmark pane when PDF is displayed
            PropHyperlink = true;           // enable hyperlinks by default
            PropEmbedFonts = false;         // disable to embed fonts by default
            PropExactTextPlacement = false; // disable to reproduce exactly on the printout
            PropBinaryHint = false;         // turn off binary hint to minimize file size
            PropDoCaching = true;           // default to cache pdf data to speed up url complete call
            PropMultiDoc = false;           // start a new pdf document if new TEDoc is imported
            PropClearBknd = true;           // clear background for any text element embedded
            PropRC4_128 = false;            // enable RC4 128 bit encryption when password is specified
            PropAES_128 = false;            // enable AES 128 bit encryption when password is specified
            PropRoundImageData = true;      // round image data for better compressibility

            PropPdfA = false;               // create non PDF/A compliant PDF
            PropPdfA3=false;                // create non PDF/A3 compliant PDF
            PropPdfUA = false;              // create non PDF/UA compliant PDF PDF
            PropPdfA1b = false;             // create non PDF-A1b compliant PDF
            PropClearBknd = true;           // clear background for text
            PropTagged = false;             // create non tagged pdf file
            PropDebug = false;              // turn off debugging mode
            PropNoScaling = false;          // allow page scaling for printing
            PropDuplexShort = false;        // disable duplex edge
            PropDuplexLong = false;         // disable duplex edge
            PropMinimizeFileSize = false;   // do not minimize the file size
            LinkBase = "";                  // clear link base path

            // The table size must match the 20 SetSysColor calls below. Index 0x13 is the last
            // valid slot.
            MaxSysColors = 20;
            SysColor = new PdfConverter.RGBQUAD[20];
            // The values are packed with red in the low byte, green in the middle byte and blue in
            // the high byte. That is why 0x0000FF is red and 0xFF0000 is blue.
            SetSysColor(0x00, 0x000000);// Black
            SetSysColor(0x01, 0xFFFFFF);// White
            SetSysColor(0x02, 0x0000FF);// Red
            SetSysColor(0x03, 0x00FF00);// Green
            SetSysColor(0x04, 0x00FFFF);// Yellow
            SetSysColor(0x05, 0xFF0000);// Blue
            SetSysColor(0x06, 0xFF00FF);// Magenta
            SetSysColor(0x07, 0xFFFF00);// Cyan
            SetSysColor(0x08, 0x808080);// Dark Gray
            SetSysColor(0x09, 0xC0C0C0);// Light Gray
            SetSysColor(0x0A, 0x000080);// Dark Red
            SetSysColor(0x0B, 0x008000);// Dark Green
            SetSysColor(0x0C, 0x008080);// Dark Yellow
            SetSysColor(0x0D, 0x800000);// Dark Blue
            SetSysColor(0x0E, 0x800080);// Dark Magenta
            SetSysColor(0x0F, 0x808000);// Dark Cyan
            SetSysColor(0x10, 0xC0DCC0);// Money Green
            SetSysColor(0x11, 0xF0C8A4);// Sky Blue
            SetSysColor(0x12, 0XF0FBFF);// Cream
            SetSysColor(0x13, 0xA4A0A0);// Grey
        }
        internal void SetSysColor(int idx, int clr)
        {
            SysColor[idx] = new PdfConverter.RGBQUAD();
            SysColor[idx].rgbRed = (byte)(clr & 0xFF);
            SysColor[idx].rgbGreen = (byte)((clr >> 8) & 0xFF);
            SysColor[idx].rgbBlue = (byte)((clr >> 16) & 0xFF);
        }
        protected void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Set the PDF author
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Author")]
        public string Author
        {
            get
            {
                return PropAuthor;
            }
            set
            {
                PropAuthor = value;
            }
        }

        /// <summary>
        /// Set the title of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Title")]
        public string Title
        {
            get
            {
                return PropTitle;
            }
            set
            {
                PropTitle = value;
            }
        }

        /// <summary>
        /// Set the producer of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Producer")]
        public string Producer
        {
            get
            {
                return PropProducer;
            }
            set
            {
                PropProducer = value;
            }
        }

        /// <summary>
        /// Set the subject of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Subject")]
        public string Subject
        {
            get
            {
                return PropSubject;
            }
            set
            {
                PropSubject = value;
            }
        }

        /// <summary>
        /// Set the keywords of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Keywords")]
        public string Keywords
        {
            get
            {
                return PropKeywords;
            }
            set
            {
                PropKeywords = value;
            }
        }

        /// <summary>
        /// Set the creation date of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Creation Date")]
        public string CreDate
        {
            get
            {
                return PropCreDate;
            }
            set
            {
                PropCreDate = value;
            }
        }


        /// <summary>
        /// Set the modified date of the PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Document Header")]
        [System.ComponentModel.Description("Modification Date")]
        public string ModDate
        {
            get
            {
                return PropModDate;
            }
            set
            {
                PropModDate = value;
            }
        }

        /// <summary>
        /// Enable or disable the access to PDF content (Encryption)
        /// </summary>
        ///
        [System.ComponentModel.Category("Security")]
        [System.ComponentModel.Description("Permission flags")]
        public int PermFlags
        {
            get
            {
                return PropPermFlags;
            }
            set
            {
                PropPermFlags = value;
            }
        }

        [System.ComponentModel.Category("Security")]
        [System.ComponentModel.Description("Zoom factor (1000 equal no zoom)")]
        public int ZoomFactor
        {
            get
            {
                return PropZoomFactor;
            }
            set
            {
                PropZoomFactor = value;
            }
        }
        [System.ComponentModel.Category("Security")]
        [System.ComponentModel.Description("Character scaling percentage")]
        public int CharScale
        {
            get
            {
                return PropCharScale;
            }
            set
            {
                PropCharScale = value;
            }
        }


        [System.ComponentModel.Category("Security")]
        [System.ComponentModel.Description("Permission flags")]
        public string UserPassword
        {
            get
            {
                return PropUserPassword;
            }
            set
            {
                PropUserPassword = value;
            }
        }

        [System.ComponentModel.Category("Security")]
        [System.ComponentModel.Description("Permission flags")]
        public string OwnerPassword
        {
            get
            {
                return PropOwnerPassword;
            }
            set
            {
                PropOwnerPassword = value;
            }
        }


        /// <summary>
        /// Compress the pdf data for smaller disk space taken up
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Compress text in PDF file")]
        public bool CompressText
        {
            get
            {
                return PropCompressText;
            }
            set
            {
                PropCompressText = value;
            }
        }

        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Round up image bits for better compression")]
        public bool RoundImageData
        {
            get
            {
                return PropRoundImageData;
            }
            set
            {
                PropRoundImageData = value;
            }
        }

        /// <summary>
        /// Embedd all fonts used by the PDF into the document
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Embed Fonts")]
        public bool EmbedFonts
        {
            get
            {
                return PropEmbedFonts;
            }
            set
            {
                PropEmbedFonts = value;
            }
        }

        /// <summary>
        /// Place the text exactly as on the printout
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Exact text placment")]
        public bool ExactTextPlacement
        {
            get
            {
                return PropExactTextPlacement;
            }
            set
            {
                PropExactTextPlacement = value;
            }
        }

        /// <summary>
        /// Create bookmarks when the PDF is created
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Create bookmarks")]
        public bool Bookmark
        {
            get
            {
                return PropBookmark;
            }
            set
            {
                PropBookmark = value;
            }
        }

        /// <summary>
        /// Open Bookmark panel when PDF is displayed
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Open the bookmark pane when PDF is displayed")]
        public bool OpenBookmarkPane
        {
            get
            {
                return PropOpenBookmarkPane;
            }
            set
            {
                PropOpenBookmarkPane = value;
            }
        }

        /// <summary>
        /// Create hyperlink when the PDF is created
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Create hyperlinks")]
        public bool Hyperlink
        {
            get
            {
                return PropHyperlink;
            }
            set
            {
                PropHyperlink = value;
            }
        }

        /// <summary>
        /// Create debug file when the PDF is created
        /// </summary>
        /// 
        [System.ComponentModel.Category("Error detection")]
        [System.ComponentModel.Description("enable debug logging")]        
        public bool Debug
        {
            get
            {
                return PropDebug;
            }
            set
            {
                PropDebug = value;
            }
        }

        /// <summary>
        /// Create smaller file to speedup the url on the web
        /// </summary>
        /// 
        [System.ComponentModel.Category("Error detection")]
        [System.ComponentModel.Description("Minimize the file size")]
        public bool MinimizeFileSize
        {
            get
            {
                return PropMinimizeFileSize;
            }
            set
            {
                PropMinimizeFileSize = value;
            }
        }

        /// <summary>
        /// Set PDF to be fully compliant to PDF/A spec
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Produce PDF/A compliant pdf")]        
        public bool PdfACompliant
        {
            get
            {
                return PropPdfA;
            }
            set
            {
                PropPdfA = value;
            }
        }


        /// <summary>
        /// Set PDF to be fully compliant to PDF/A-3 spec
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Produce PDF/A-3 compliant pdf")]        
        public bool PdfA3Compliant
        {
            get
            {
                return PropPdfA3;
            }
            set
            {
                PropPdfA3 = value;
            }
        }
        /// <summary>
        /// Set PDF to be fully compliant to PDF/UA spec
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Produce PDF/UA compliant pdf")]        
        public bool PdfUACompliant
        {
            get
            {
                return PropPdfUA;
            }
            set
            {
                PropPdfUA = value;
            }
        }

        /// <summary>
        /// Set PDF to be fully compliant to PDF-A1b spec
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Produce PDF-A1b compliant pdf")]        
        public bool PdfA1bCompliant
        {
            get
            {
                return PropPdfA1b;
            }
            set
            {
                PropPdfA1b = value;
            }
        }

        /// <summary>
        /// Set picture quality
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Picture quality, 1=lowest, 5=highest, 3=default")]
        public int PictQuality
        {
            get
            {
                return PropPictQuality;
            }
            set
            {
                PropPictQuality = value;
            }
        }

        /// <summary>
        /// Set PDF to be fully tagged to PDF spec
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Generate tagged pdf file")]        
        public bool TaggedPdf
        {
            get
            {
                return PropTagged;
            }
            set
            {
                PropTagged = value;
            }
        }

        /// <summary>
        /// Ensure the PDF is readable by the Mac PDF reader software
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Produce Mac compatible PDF File.")]
        public bool MacCompatible
        {
            get
            {
                return PropMacCompatible;
            }
            set
            {
                PropMacCompatible = value;
            }
        }

        /// <summary>
        /// Write binary hint to the pdf file
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Write binary hint to the pdf file.")]
        public bool BinaryHint
        {
            get
            {
                return PropBinaryHint;
            }
            set
            {
                PropBinaryHint = value;
            }
        }

        /// <summary>
        /// Cache the Pdf stream first for speedup
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Cache the pdf data before final output.")]
        public bool DoCaching
        {
            get
            {
                return PropDoCaching;
            }
            set
            {
                PropDoCaching = value;
            }
        }

        /// <summary>
        /// Do not scale pages for printing if needed
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Don't scale the document for printing")]
        public bool NoScaling
        {
            get
            {
                return PropNoScaling;
            }
            set
            {
                PropNoScaling = value;
            }
        }
        /// <summary>
        /// Enable duplex printing for the short edge
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Enable duplex printing at the short edge")]
        public bool DuplexShort
        {
            get
            {
                return PropDuplexShort;
            }
            set
            {
                PropDuplexShort = value;
            }
        }
        /// <summary>
        /// Enable duplex printing for the long edge
        /// </summary>
        ///
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Enable duplex printing at the long edge")]
        public bool DuplexLong
        {
            get
            {
                return PropDuplexLong;
            }
            set
            {
                PropDuplexLong = value;
            }
        }

        /// <summary>
        /// Allow connection of mutliple TEDocs to one PDF
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Using multiple TE documents to create one PDF document.")]        
        public bool MultiDoc
        {
            get
            {
                return PropMultiDoc;
            }
            set
            {
                PropMultiDoc = value;
            }
        }

        /// <summary>
        /// Clear page background
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Clear page background.")]
        public bool ClearBknd
        {
            get
            {
                return PropClearBknd;
            }
            set
            {
                PropClearBknd = value;
            }
        }

        /// <summary>
        /// Enable RC4 128 bit encryption
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Enable RC4 128 bit encryption when password is specified.")]
        public bool RC4_128
        {
            get
            {
                return PropRC4_128;
            }
            set
            {
                PropRC4_128 = value;
            }
        }


        /// <summary>
        /// Enable AES 128 bit encryption
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Enable RC4 128 bit encryption when password is specified.")]
        public bool AES_128
        {
            get
            {
                return PropAES_128;
            }
            set
            {
                PropAES_128 = value;
            }
        }


        /// <summary>
        /// Optimize for in web page use
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Control to be hosted inside IE")]        
        public bool InWebPage
        {
            get
            {
                return InIE;
            }
            set
            {
                InIE = value;
            }
        }


        /// <summary>
        /// Optimize for use in a server application
        /// </summary>
        /// 
        [System.ComponentModel.Category("Operating Mode")]
        [System.ComponentModel.Description("Control to be hosted in a server app")]        
        public bool InWebServer
        {
            get
            {
                return InServer;
            }
            set
            {
                InServer = value;
            }
        }

        /// <summary>
        /// Registration key
        /// </summary>
        [System.ComponentModel.Category("Licensing")]
        [System.ComponentModel.Description("License Key")]        
        public string LicenseKey
        {
            // The getter always returns an empty string, so the stored key is never read back
            // through this property.
            get { return ""; }
            set { SetLicenseKey(value); }
        }

        /// <summary>
        /// Start a new PDF document. Data will be written to the specified output file.
        /// </summary>
        ///
        /// <param name="OutputFile">Name of the output file</param>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        public unsafe bool PdcStartDoc(string OutputFile)
        {
            nint hdc;
            PdfConverter.ClsPdfOut pdf;
            int x;

            // The evaluation check runs before any state is touched. If it fails, nothing is set
            // up.
            if (!DrawEval())
                return (false);

            // The name is only stored here. The file is written by PdcEndDoc.
            OutFile = OutputFile;

            PdfA1b = PropPdfA1b;
            PdfA = PropPdfA;
            PdfA3 = PropPdfA3;
            PdfUA = PropPdfUA;

            // PDF/A-3 implies PDF/A, and PDF/A in turn implies PDF/A-1b, so these two checks must
            // run in this order to cascade from A3 down to A1b.
            if (PdfA3)
                PdfA = true;

            if (PdfA)
                PdfA1b = true;

            tagged = PropTagged;

            // PDF/UA output requires tagging, so tagging is forced on here even when TaggedPdf is
            // false.
            if (PdfUA)
                tagged = true;
            // Any archival or accessibility mode forces font embedding and clears both passwords,
            // so such a document is never encrypted. This overwrites the public property values,
            // and they stay changed after the call.
            if ((PdfA || PdfA1b) || PdfUA)
            {
                PropEmbedFonts = true;
                PropUserPassword = "";
                PropOwnerPassword = "";
            }

            pPdf = new PdfConverter.ClsPdfOut();
            pdf = pPdf;

            // Only bits 0x04, 0x08, 0x10 and 0x20 of PermFlags are kept. For example, PermFlags
            // 0xFF gives 0x3C here, and any other bits are dropped.
            PermFlagsOrg = (uint)(PropPermFlags & 0x3C);

            // The file id is set before the password strings are built, and it is set whether or
            // not the document is encrypted.
            Encoder.SetFileId();
            // Encryption is used when either password is non-empty. Because of the PDF/A and
            // PDF/UA reset above, those modes always come out unencrypted.
            if ((PropOwnerPassword.Length > 0) || (PropUserPassword.Length > 0))
            {
                UseAes = false;
                // The key length is 5 bytes by default (40-bit RC4). AES_128 takes priority over
                // RC4_128, and both give a 16-byte key.
                EncKeyLen = 5;
                if (PropAES_128)
                {
                    UseAes = true;
                    EncKeyLen = 16;
                    // With AES, when printing is permitted, high-resolution printing is added to
                    // the stored permission bits.
                    if (True(PropPermFlags & PERM_PRINT))
                        PermFlagsOrg |= PERM_PRINT_HI_RES;
                }
                else
                    if (PropRC4_128)
                    {
                        UseAes = false;
                        EncKeyLen = 16;
                    }
                Encoder.SetPasswordStrings(PropOwnerPassword, PropUserPassword);
                encrypt = true;
            }
            else
                encrypt = false;

            // The screen DC is read only for its logical DPI and is released right away, so no
            // handle is held across the document.
            hdc = Win32.GetDC((nint)0);
            ScrResX = GetDeviceCaps(hdc, LOGPIXELSX);
            ScrResY = GetDeviceCaps(hdc, LOGPIXELSY);
            Win32.ReleaseDC((nint)0, hdc);

            PdcFlags = PdcInitFlags;
            ExtFontId = -1;
            ExtExpand = 0;
            ExtScaleX = 0;
            ExtBaseHeight = 0;

            // PdfNewDoc must succeed before any object is written. On failure the call returns
            // false, but the flags and encryption state set above stay in place.
            if (PdfNewDoc() == false)
                return (false);

            // write doc info and let PdfOut save it
            ObjInfo = BeginPdfObject();
            BeginPdfDict();
            // Null or empty text properties are left out of the Info dictionary. The dates are
            // always written, whatever GetDate returns for a null or empty value.
            if ((PropAuthor != null) && (PropAuthor.Length > 0))
                WritePdfDict("Author", PropAuthor, 0, true, ObjInfo);
            if ((PropTitle != null) && (PropTitle.Length > 0))
                WritePdfDict("Title", PropTitle, 0, true, ObjInfo);
            if ((PropSubject != null) && (PropSubject.Length > 0))
                WritePdfDict("Subject", PropSubject, 0, true, ObjInfo);
            if ((PropProducer != null) && (PropProducer.Length > 0))
                WritePdfDict("Producer", PropProducer, 0, true, ObjInfo);
            if ((PropKeywords != null) && (PropKeywords.Length > 0))
                WritePdfDict("Keywords", PropKeywords, 0, true, ObjInfo);
            WritePdfDict("CreationDate", GetDate(PropCreDate, true), 0, true, ObjInfo);
            WritePdfDict("ModDate", GetDate(PropModDate, true), 0, true, ObjInfo);
            WritePdfDict("Creator", "Example Software Co.", 0, true, ObjInfo);
            EndPdfDict();
            EndPdfObject();

            // An XMP metadata object is written only for PDF/A, PDF/A-1b or PDF/UA output. A value
            // of -1 means there is none.
            if ((PdfA || PdfA1b) || PdfUA)
                ObjMeta = WriteMetaObject(PropAuthor, PropProducer, PropTitle,
                                      PropSubject, PropKeywords,
                                      PropCreDate, PropModDate);
            else
                ObjMeta = -1;

            // Object numbers for the resource dictionary and the page table are reserved now by
            // bumping the counter, so they can be referenced before those objects are written.
            pdf.TotalObjects++;
            ObjResource = pdf.TotalObjects;
            pdf.TotalObjects++;
            ObjPageTable = pdf.TotalObjects;

            // The history slots are filled with 999999 so that no real coordinate matches a slot
            // until it has been written.
            for (x = 0; x < 20; x++)
            {
                HistX[x] = HistY[x] = 999999;
            }
            HistIdx = 0;

            GetRealDpiMeta();
            return true;
        }

        ///
        /// <summary>
        /// Add radio record and validation field to PDF
        /// </summary>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        ///
        public bool PdcAddRadioRec(int left, int right, int top, int bottom)
        {
            // The array grows in steps of 10 and is allocated with one spare element beyond
            // MaxPdfRadios. For example, the first call sets MaxPdfRadios to 10 and allocates 11
            // slots.
            if ((TotalPdfRadios + 1) > MaxPdfRadios)
            {
                MaxPdfRadios = TotalPdfRadios + 10;
                if (PdfRadio == null)
                    PdfRadio = new PdfConverter.StrPdfRadio[MaxPdfRadios + 1];
                else
                    PdfRadio = ReAlloc(PdfRadio, MaxPdfRadios + 1);
            }

            // Coordinates are stored as given, with no check that left is less than right or that
            // top is less than bottom.
            PdfRadio[TotalPdfRadios].left = left;
            PdfRadio[TotalPdfRadios].right = right;
            PdfRadio[TotalPdfRadios].top = top;
            PdfRadio[TotalPdfRadios].bottom = bottom;

            TotalPdfRadios++;
            return true;
        }

        ///
        /// <summary>
        /// Start using a new TEDoc. Used to break PDF files but doesn't restore print related params.
        /// </summary>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        public bool PdcNewTEDoc()
        {
            // Called between source documents. Font and picture tables are kept, but their
            // per-document ids are cleared, so that ids from the next document do not match
            // entries from the previous one.
            int x;

            // invalidate font embedding
            for (x = 0; x < TotalFontFiles; x++)
            {
                for (int y = 0; y < FontFile[x].TotalExtFonts; y++)
                {
                    // An ExtFont value of -1 marks the font as not yet bound in the new document.
                    // The font file data itself stays in the table.
                    FontFile[x].ExtFont[y] = -1;
                }
            }

            // invalidate image embedding
            for (x = 0; x < TotalPicts; x++)
                pict[x].TerPict = pict[x].SubPict = 0;

            // Element line numbers for the next document start after the last line of the current
            // one. For example, if CurEleLastLine is 41, the next document starts at 42.
            PrevEleTotalLines = CurEleLastLine + 1;

            return true;
        }

        ///
        /// <summary>
        /// Stop drawing into the current document and output the PDF data to the specified output file.
        /// </summary>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        public bool PdcEndDoc()
        {
            byte[] buffer;
            string StrBuf;

            // The first flag chooses byte-array output and the third chooses string output. With
            // both false, the data goes to the file given to PdcStartDoc.
            return (PdcEndDoc(false, out buffer, false, out StrBuf));
        }

        ///
        /// <summary>
        /// Stop drawing into the current document and return PDF as a byte array
        /// </summary>
        ///
        /// <param name="buffer">Bytes to stored PDF data</param>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        public bool PdcEndDoc(out byte[] buffer)
        {
            string StrBuf;

            // Byte-array output only. The string out-parameter is required by the shared overload
            // and is not used here.
            return (PdcEndDoc(true, out buffer, false, out StrBuf));
        }

        ///
        /// <summary>
        /// Stop drawing into the current document and return PDF as a string containing PDF ASCII output
        /// </summary>
        ///
        /// <param name="buffer">string to stored PDF data</param>
        ///
        /// <returns> true if output run is successful, otherwise false </returns>
        ///
        public bool PdcEndDoc(out string buffer)
        {
            byte[] MemBuf;

            // String output only. The byte-array out-parameter is required by the shared overload
            // and is not used here.
            return (PdcEndDoc(false, out MemBuf, true, out buffer));
        }


    }

}
