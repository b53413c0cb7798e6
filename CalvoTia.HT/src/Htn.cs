/*
 * Wraps a Tern instance behind one public object whose members hand each call to one of eight
 * helpers: init, misc, edit, scr, inp, outp, mnu and img. Every constructor first runs CommonInit,
 * which stores the Tern, builds the helpers with this Htn as their argument and only then calls
 * SetRef on each. Afterwards init sets the object up as either a normal or a scripting instance.
 * The many internal fields are shared state that code elsewhere in the assembly can read and
 * change. The public events are raised only through the internal Fire methods, each of which does
 * nothing when no handler is attached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CalvoTia.TE;
using static CalvoTia.HT.hc;

namespace CalvoTia.HT
{
    /// <summary>
    /// Public face of the component: the constructors pick the initialization mode, the designer
    /// properties map onto three internal fields, and each public method returns whatever the
    /// matching helper returns, with no checks or changes of its own.
    /// </summary>
    public class Htn
    {
        // Compatibility constructor
        public Htn(Tern Tern)
        {
            // CommonInit must run first because init stays null until it does; passing true to
            // HtsInitialize makes this constructor behave like the two-argument one called with
            // standalone set to true.
            this.CommonInit(Tern);
            this.init.HtsInitialize(true);
        }

        // Constructor with option to turn off standalone operating mode
        public Htn(Tern Tern, bool standalone)
        {
            // Same setup as the compatibility constructor, except that the caller chooses the
            // standalone flag handed to HtsInitialize.
            this.CommonInit(Tern);
            this.init.HtsInitialize(standalone);
        }

        // Constructor for scripting
        public Htn(Tern Tern, string ScriptWinPath, string ScriptParentWinPath, string ScriptClassSuffix, int ScriptObj)
        {
            // Scripting instances skip HtsInitialize and pass the script window path, parent
            // window path, class suffix and script object straight to HtsInitialize2.
            this.CommonInit(Tern);
            this.init.HtsInitialize2(ScriptWinPath, ScriptParentWinPath, ScriptClassSuffix, ScriptObj);
        }

        #region Designer Properties

        [Description("Projet Folder Name, Example c:\\inetpub\\wwwroot\\MyProject.")]
        [Category("Operating Mode")]
        public string ProjectFolder
        {
            get
            {
                return this.ProjectDir;
            }
            set
            {
                this.ProjectDir = value;
                // A null value is stored as an empty string, so once the property has been set the
                // getter never returns null; before any set, ProjectDir keeps its field default of
                // null.
                if (this.ProjectDir == null)
                    this.ProjectDir = "";
            }
        }

        [Description("Folder name to add to the SRC tag file name.")]
        [Category("Operating Mode")]
        public string SrcTagFolder
        {
            get
            {
                return this.SrcTagDir;
            }
            set
            {
                // Unlike ProjectFolder, no null check is made here, so null is stored and later
                // returned as given.
                this.SrcTagDir = value;
            }
        }

        /// <summary>
        /// Reads and writes DefBasePictFile, so an instance that never sets this property keeps
        /// that field's initial prefix of "HTS_".
        /// </summary>
        [Description("Prefix string to add to the SRC tag file name.")]
        [Category("Operating Mode")]
        public string PictureNamePrefix
        {
            get
            {
                return this.DefBasePictFile;
            }
            set
            {
                this.DefBasePictFile = value;
            } 
        }

        #endregion

        /// <summary>
        /// Static factory that returns a new Tern on each call and keeps no reference to it; the
        /// result fits the constructors' first argument, and the caller decides which Htn receives
        /// it.
        /// </summary>
        public static Tern HtnTern()
        {
            return new Tern();
        }

        /// <summary>
        /// Disposes the held Tern and then clears the field, so later code finds null rather than a
        /// disposed object; a second call, or a call on an instance built with a null Tern, throws
        /// NullReferenceException because tern is null by then.
        /// </summary>
        public void TernDispose()
        {
            this.tern.Dispose();
            this.tern = null;
        }

        /// <summary>
        /// The Tern given to the constructor; it is assigned in CommonInit and cleared only by
        /// TernDispose.
        /// </summary>
        internal Tern tern = null;

        /// <summary>
        /// One helper per area of work; all eight stay null until CommonInit assigns them, and
        /// every instance method in the Public Methods region dereferences one of them.
        /// </summary>
        internal CInit init = null;
        internal CMisc misc = null;
        internal CEdit edit = null;
        internal CScr scr = null;
        internal CIn inp = null;
        internal COut outp = null;
        internal CMnu mnu = null;
        internal CImg img = null;

        /// <summary>
        /// Shared by all three constructors, so the helper set is the same whichever initialization
        /// mode follows.
        /// </summary>
        private void CommonInit(Tern Tern)
        {
            this.tern = Tern;

            // Each helper receives this Htn as its only constructor argument.
            this.init = new CInit(this);
            this.misc = new CMisc(this);
            this.edit = new CEdit(this);
            this.scr = new CScr(this);
            this.inp = new CIn(this);
            this.outp = new COut(this);
            this.mnu = new CMnu(this);
            this.img = new CImg(this);

            // SetRef runs in a second pass, after all eight helper fields are assigned, so no
            // SetRef call can find another helper field still null; folding this into the
            // construction pass would lose that guarantee.
            this.init.SetRef();
            this.misc.SetRef();
            this.edit.SetRef();
            this.scr.SetRef();
            this.inp.SetRef();
            this.outp.SetRef();
            this.mnu.SetRef();
            this.img.SetRef();
        }

        /// <summary>
        /// Takes no action; the Tern is released only through TernDispose.
        /// </summary>
        protected void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Fixed at 20 slots from construction, so valid indexes are 0 to 19 and any other index
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal StrFont[] HtsFont = new StrFont[20];
        /// <summary>
        /// Stays null until something allocates it, unlike HtsFont, which is created along with the
        /// object.
        /// </summary>
        internal ClsHtsStyle[] HtsStyle = null;

        internal int TotalStyles;
        internal int MaxStyles;

        /// <summary>
        /// Initial picture-name prefix, returned by PictureNamePrefix until a caller replaces it.
        /// </summary>
        internal string DefBasePictFile = "HTS_";
        internal string pStyleBuf;
        /// <summary>
        /// Starts as an empty string rather than null; HtsSetDownloadDir is the public method that
        /// hands a new folder to misc.
        /// </summary>
        internal string DownloadDir = "";

        internal Htn ActiveHtn = null;
        internal int LastError;

        internal char ParaChar;
        internal char BulletChar;

        internal int ParaSpaceAfter = 0;
        internal int ParaSpaceBefore = 0;

        internal int SysCharWidth;
        internal int SysCharHeight;
        internal int ScrResX;
        internal int ScrResY;
        /// <summary>
        /// SrcTagDir and ProjectDir back the SrcTagFolder and ProjectFolder properties and start
        /// out null.
        /// </summary>
        internal string SrcTagDir;
        internal string ProjectDir;

        internal Color TextDefBkColor;
        internal Color CurWinBkColor;
        internal Color NewWinBkColor;
        internal Color CurTextColor;
        internal Color LinkColor;

        internal int LinkStyle;
        internal string LinkBase;

        internal int DlgInt1;
        internal int DlgInt2;
        internal int DlgInt3;
        internal int DlgInt4;
        internal int DlgInt5;
        internal int DlgResult;
        internal string DlgString1;
        internal string DlgString2;
        internal string DlgString3;
        internal string DlgString4;
        internal string DlgString5;
        internal string DlgTypeface;
        internal Color DlgColor1;

        internal bool DlgCancel;
        internal int DebugInt;

        // HTS_FRAME_s
        internal ClsForm[] form;        // FORM_PTR *
        internal ClsField[] InField;        // FORM_PTR *
        internal int TotalForms;
        internal int TotalFields;
        internal int NextFieldId;       // source only
        internal int SentForm;          // source only
        internal int SentField;         // source only
        internal int MaxForms;
        internal int MaxFields;

        // 20.0 5/4/99: max size of recursion stack in SaveHtmlGrp
        internal int MaxHtmlGroups;

        // 24.0 02-13-2000: target for current html file
        internal ClsFrame frame;
        internal string TargetFrame;        // char *
        internal string FrameName;      //        char *
        internal string DefTarget;      //        char *
        internal Htn TopHtn;        // top level Htn
        internal Htn FrmParentHtn;  // frame parent (immediate parent)
        internal Htn FrmHtn;       // this frame Htn or null if not frame
        internal bool IgnoreActiveWnd;
        internal int FrameNo;

        // 28.0: JavaScript
        internal ClsTag[] TagTbl;       // tag table
        internal int TotalTags;
        internal int MaxTags;
        internal int ScriptObject;
        internal int ScriptErrorObject;
        internal string pScript;
        internal int ScriptLen;
        internal string WinPath;
        internal string ParentWinPath;
        internal string ClassSuffix;
        internal int ScriptLang;

        // current file
        internal string FileName;
        internal string BkndPictFile;
        internal string DocTitle;
        internal bool IsHtmlFile;
        internal bool DivForPara;
        internal bool ParaOpened;
        internal int PictCount;

        // RTF->HTS Stuff
        internal int BaseFontSize;
        internal bool BkColorSet;
        internal bool TextColorSet;
        internal bool InRtfToHtml;
        internal bool FontTagOpen;
        internal bool SpanTagOpen;
        internal int FlowSpanType;
        internal int StyleTagOpen;
        internal bool InViewMode;

        // 31.0 = Character Set/Unicode Stuff
        internal bool IsAsianSys;       // currently always FALSE
        internal int HtsFlags;
        internal int HtsFlags2;             // used to disable font face/size via formatting
        internal int HtsOpFlags;
        internal int UsfList;               // returned by HtsGetUsfList
        internal string DocHtmlCharSet;     // maps to DOC_CHARSET
        internal int DocWinCharSet;         // maps to DOC_CHARSET
        internal char[] DocCharMap;         // maps to DOC_CHARMAP
        internal bool UseCharMap;

        // 51.0 01/21/2001: conditional Header Area
        internal string TempString;
        internal string TempString1;

        // 52.0 02/24/01
        internal ClsHtml HtmlPtr;       // used to read HTML from memory

        internal StrAnim HtsAnim;       // animation data assoc from img rule arg/value pair

        internal bool InDrawEval;           // Place holder to tell drawing code we are in eval and not a update/draw to the screen

        internal ClsSaveHtml SaveHtml;  // 7.0 pointers to copied HTML text

        /// <summary>
        /// Each flag array has a fixed length, 20 for the row and cell flags and 10 for LiOpen, so
        /// any level index at or beyond that length throws IndexOutOfRangeException.
        /// </summary>
        internal bool[]          CellOpen = new bool[20];  // used to know if end of row/cell is implicit
        internal bool[]          RowOpen = new bool[20];
        internal bool[]          OpenCellIsHdr = new bool[20];
        internal bool[]          LiOpen= new bool[10];    

        // Events...
        public delegate void EventPictId(Object Sender, int pict);
        public delegate void EventBkPict(Object Sender);
        public delegate int EventPicture(Object Sender, ref string PictFile);
        public delegate void EventFileTitle(Object Sender, string title);
        public delegate void EventDocBase(Object Sender, string FileBase);
        public delegate void EventLinkUrl(Object Sender, string url);
        public delegate void EventChildFrameName(Object Sender, string name);
        public delegate void EventChildFrameFile(Object Sender, ref string name);
        public delegate void EventInternalLink(Object Sender, string name);
        public delegate void EventLinkInfo(Object Sender, string info);
        public delegate void EventLink(Object Sender, string url);
        public delegate void EventForm(Object Sender, int form);
        public delegate void EventSavePicture(Object Sender, ref string FileName);
        public delegate void EventClose(Object Sender, string FileName);

        public event EventPictId PictId;
        /// <summary>
        /// Raises PictId with this Htn as sender, and does nothing when no handler is attached; the
        /// other void Fire methods follow the same check-then-invoke pattern for their own events.
        /// </summary>
        internal void FirePictId(int pict)
        {
            if (this.PictId != null)
            {
                this.PictId(this, pict);
            }
        }

        public event EventBkPict BkPict;
        internal void FireBkPict()
        {
            if (this.BkPict != null)
            {
                this.BkPict(this);
            }
        }

        public event EventPicture Picture;
        /// <summary>
        /// Returns 0 when no handler is attached. With several handlers, the delegate returns the
        /// last handler's value, and because the string is passed by ref, each handler sees the
        /// PictFile left by the one before it.
        /// </summary>
        internal int FirePicture(ref string PictFile)
        {
            if(this.Picture != null)
            {
                return(this.Picture(this, ref PictFile));
            }
            else
            {
                return 0;
            }
        }

        public event EventFileTitle FileTitle;
        internal void FireFileTitle(string title)
        {
            if(this.FileTitle != null)
            {
                this.FileTitle(this, title);
            }
        }

        public event EventDocBase DocBase;
        internal void FireDocBase(string FileBase)
        {
            if(this.DocBase != null)
            {
                this.DocBase(this, FileBase);
            }
        }

        public event EventLinkUrl LinkUrl;
        internal void FireLinkUrl(string url)
        {
            if(this.LinkUrl != null)
            {
                this.LinkUrl(this, url);
            }
        }

        public event EventChildFrameName ChildFrameName;
        internal void FireChildFrameName(string name)
        {
            if (this.ChildFrameName != null)
            {
                this.ChildFrameName(this, name);
            }
        }

        public event EventChildFrameFile ChildFrameFile;
        /// <summary>
        /// With no handler attached, name comes back unchanged; otherwise it holds whatever the
        /// last handler left in it.
        /// </summary>
        internal void FireChildFrameFile(ref string name)
        {
            if (this.ChildFrameFile != null)
            {
                this.ChildFrameFile(this, ref name);
            }
        }

        public event EventInternalLink InternalLink;
        internal void FireInternalLink(string name)
        {
            if(this.InternalLink != null)
            {
                this.InternalLink(this, name);
            }
        }

        public event EventLinkInfo LinkInfo;
        internal void FireLinkInfo(string info)
        {
            if (this.LinkInfo != null)
            {
                this.LinkInfo(this, info);
            }
        }

        public event EventLink Link;
        internal void FireLink(string url)
        {
            if(this.Link != null)
            {
                this.Link(this, url);
            }
        }

        public event EventForm Form;
        internal void FireForm(int form)
        {
            if(this.Form != null)
            {
                this.Form(this, form);
            }
        }

        public event EventSavePicture SavePicture;
        /// <summary>
        /// As with FireChildFrameFile, FileName is returned unchanged when nothing is subscribed,
        /// and otherwise carries the handlers' replacement.
        /// </summary>
        internal void FireSavePicture(ref string FileName)
        {
            if(this.SavePicture != null)
            {
                this.SavePicture(this, ref FileName);
            }
        }

        public event EventClose Close;
        internal void FireClose(string FileName)
        {
            if(this.Close != null)
            {
                this.Close(this, FileName);
            }
        }

        #region Public Methods
        /// <summary>
        /// Every instance method in this region forwards its arguments, including out and params
        /// parameters, to one helper and returns that helper's result unchanged, so behavior,
        /// validation and error values all live in the helpers.
        /// </summary>
        public bool OurPrintf(params Object[] msg)
        {
            return this.misc.OurPrintf(msg);
        }

        public MainMenu BuildMenu()
        {
            return this.mnu.BuildMenu();
        }

        /// <summary>
        /// Static, so it can be called without any Htn; it goes to the static CMisc.StcPrintf
        /// instead of an instance's misc helper.
        /// </summary>
        public static bool StcPrintf(params Object[] msg)
        {
            return CMisc.StcPrintf(msg);
        }

        /// <summary>
        /// HtsReadFromTer, HtsSetPicture, HtsNewFile, HtsOpenFile and HtsRead are the five entry
        /// points handled by the inp helper.
        /// </summary>
        public bool HtsReadFromTer(bool FromFile, string InFile, string data, string key)
        {
            return this.inp.HtsReadFromTer(FromFile, InFile, data, key);
        }

        public bool HtsSetPicture(int pict, int PictType, string PictFile)
        {
            return this.inp.HtsSetPicture(pict, PictType, PictFile);
        }

        public bool HtsNewFile()
        {
            return this.inp.HtsNewFile();
        }

        public bool HtsOpenFile()
        {
            return this.inp.HtsOpenFile();
        }

        public bool HtsRead(int input, string pInFile, string HtmlData, string dest)
        {
            return this.inp.HtsRead(input, pInFile, HtmlData, dest);
        }

        public int HtsSetFlags(bool set, int flags)
        {
            return this.misc.HtsSetFlags(set, flags);
        }

        // HtsSetActiveWnd
        //
        // Used by main application when HTML files with frames are loading
        // to ensure external links are loaded in correctly
        public bool HtsSetActiveWnd(Htn htn)
        {
            return this.misc.HtsSetActiveWnd(htn);
        }

        // HtsGetActiveWnd
        //
        public Htn HtsGetActiveWnd()
        {
            return this.misc.HtsGetActiveWnd();
        }

        public bool HtsInViewMode()
        {
            return this.misc.HtsInViewMode();
        }

        public bool HtsModified()
        {
            return this.misc.HtsModified();
        }

        public bool HtsSetReadOnly(bool ReadOnly)
        {
            return this.misc.HtsSetReadOnly(ReadOnly);
        }

        /// <summary>
        /// Takes the frame set as an argument rather than using this instance's frame field, and
        /// passes it to misc as given.
        /// </summary>
        public bool FrameSetReadOnly(ClsFrame FrameSet, bool ReadOnly)
        {
            return this.misc.FrameSetReadOnly(FrameSet, ReadOnly);
        }

        public bool HtsClearWindow()
        {
            return this.init.HtsClearWindow();
        }

        public bool HtsSetTarget(string target)
        {
            return this.misc.HtsSetTarget(target);
        }

        public bool HtsGetTarget(out string target)
        {
            return this.misc.HtsGetTarget(out target);
        }

        public bool HtsSetFrameName(string name)
        {
            return this.misc.HtsSetFrameName(name);
        }

        public bool HtsSetDefaultTarget(string target)
        {
            return this.misc.HtsSetDefaultTarget(target);
        }

        public bool HtsGetCurPath(out string path)
        {
            return this.misc.HtsGetCurPath(out path);
        }

        public bool HtsGetFrameName(out string name)
        {
            return this.misc.HtsGetFrameName(out name);
        }

        /// <summary>
        /// HtsSave, HtsWrite, HtsClose and HtsSaveFromTer all go to the outp helper; at this level
        /// HtsWrite differs from HtsSave only by the extra WriteSelection flag it forwards.
        /// </summary>
        public bool HtsSave(int output, string OutFile, out string HtmlText)
        {
            return this.outp.HtsSave(output, OutFile, out HtmlText);
        }

        public bool HtsRtfToHtml(string BasePictFile)
        {
            return this.edit.HtsRtfToHtml(BasePictFile);
        }

        public bool HtsRtfToHtmlEx(string BasePictFile, int flags)
        {
            return this.edit.HtsRtfToHtmlEx(BasePictFile, flags);
        }

        public bool HtsReformat()
        {
            return this.edit.HtsReformat();
        }

        public bool HtsWrite(int output, string OutFile, out string HtmlText, bool WriteSelection)
        {
            return this.outp.HtsWrite(output, OutFile, out HtmlText, WriteSelection);
        }

        public bool HtsPositionName(string name)
        {
            return this.edit.HtsPositionName(name);
        }

        public bool HtsSetUserTag(int id, string str)
        {
            return this.misc.HtsSetUserTag(id, str);
        }

        /// <summary>
        /// The int result and all four out values come from misc; this wrapper sets no defaults of
        /// its own.
        /// </summary>
        public int HtsGetTagData(int type, int id, int start, out int int1, out int int2, out string str1, out string str2)
        {
            return this.misc.HtsGetTagData(type, id, start, out int1, out int2, out str1, out str2);
        }

        public bool HtsGetUserTag(int id, out string str)
        {
            return this.misc.HtsGetUserTag(id, out str);
        }

        public int HtsGetUsfList()
        {
            return this.misc.HtsGetUsfList();
        }

        public bool HtsSetDocTitle(string title)
        {
            return this.misc.HtsSetDocTitle(title);
        }

        public bool HtsIsLocalFile(string path)
        {
            return this.misc.HtsIsLocalFile(path);
        }

        public bool HtsIsHttpFile(string path)
        {
            return this.misc.HtsIsHttpFile(path);
        }

        public bool HtsSetDownloadDir(string path)
        {
            return this.misc.HtsSetDownloadDir(path);
        }

        public bool HtsInternetGet(string url, string OutFile, bool GetFromCache)
        {
            return this.misc.HtsInternetGet(url, OutFile, GetFromCache);
        }

        /// <summary>
        /// Commands go to the mnu helper, as do BuildMenu, HtsMenuEnable and HtsMenuSelect.
        /// </summary>
        public bool HtsCommand(int CmdId)
        {
            return this.mnu.HtsCommand(CmdId);
        }

        public int HtsGetFormInfo(int FormNo, out string action, out string method)
        {
            return this.edit.HtsGetFormInfo(FormNo, out action, out method);
        }

        public int HtsGetFieldData(int FormNo, int FieldNo, out string name,
            out int IntData, out string TextData)
        {
            return this.edit.HtsGetFieldData(FormNo, FieldNo, out name, out IntData, out TextData);
        }

        public bool HtsClose(int output, string OutFile, out string phBuf)
        {
            return this.outp.HtsClose(output, OutFile, out phBuf);
        }

        public bool HtsSaveFromTer(bool ToFile, string OutFile, out string buf, string key)
        {
            return this.outp.HtsSaveFromTer(ToFile, OutFile, out buf, key);
        }

        public bool HtsGetParaAttrib (out int HdrLevel, out int ListType, out int ListLevel, out int ParaAuxId, out int MiscType)
        {
            return this.edit.HtsGetParaAttrib(out HdrLevel, out ListType, out ListLevel, out ParaAuxId, out MiscType);
        }

        public bool HtsGetLinkDataEx(out string LinkHref, out string LinkName, out string LinkTarget)
        {
            return this.edit.HtsGetLinkDataEx(out LinkHref, out LinkName, out LinkTarget);
        }

        public bool HtsGetLinkData(out string LinkHref, out string LinkName)
        {
            return this.edit.HtsGetLinkData(out LinkHref, out LinkName);
        }

        public bool HtsUpdateLinkEx(string LinkHref, string LinkName, string LinkTarget, bool repaint)
        {
            return this.edit.HtsUpdateLinkEx(LinkHref, LinkName, LinkTarget, repaint);
        }

        public bool HtsUpdateLink(string LinkHref, string LinkName, bool repaint)
        {
            return this.edit.HtsUpdateLink(LinkHref, LinkName, repaint);
        }

        public int HtsEditFormId(bool NewForm, int id, int method, string action, bool ShowDialog)
        {
            return this.edit.HtsEditFormId(NewForm, id, method, action, ShowDialog);
        }

        public bool HtsSetFormId(int FormId)
        {
            return this.edit.HtsSetFormId(FormId);
        }

        public bool HtsEditRule(int width, int thickness, int align, bool repaint)
        {
            return this.edit.HtsEditRule(width, thickness, align, repaint);
        }

        public bool HtsAddSelectionItem(int CtlId, string text, string value, bool selected, bool insert)
        {
            return this.edit.HtsAddSelectionItem(CtlId, text, value, selected, insert);
        }

        public bool HtsDelSelectionItem(int CtlId)
        {
            return this.edit.HtsDelSelectionItem(CtlId);
        }

        public bool HtsSetFontDlg(int font)
        {
            return this.misc.HtsSetFontDlg(font);
        }

        /// <summary>
        /// All seven arguments reach misc unchanged, including both Color values; the font index is
        /// not checked here against the 20 HtsFont slots.
        /// </summary>
        public bool HtsSetFont(int font, string typeface, int PointSize, 
            int style, Color TextColor, Color TextBkColor, bool repaint)
        {
            return this.misc.HtsSetFont(font, typeface, PointSize, style, TextColor, TextBkColor, repaint);
        }

        public bool HtsSetLinkInfoDlg()
        {
            return this.misc.HtsSetLinkInfoDlg();
        }

        public bool HtsSetLinkInfo(int style, Color TextColor)
        {
            return this.misc.HtsSetLinkInfo(style, TextColor);
        }

        /// <summary>
        /// HtsInsertPicture and the three HtsInsert…Field methods return an int from edit, while
        /// HtsInsertLink and HtsInsertRule return a bool.
        /// </summary>
        public int HtsInsertPicture(string file, int align, bool IsMap, bool IsInput, bool repaint)
        {
            return this.edit.HtsInsertPicture(file, align, IsMap, IsInput, repaint);
        }

        public bool HtsInsertLink(string LinkText, string LinkPict, string LinkHref,
            string LinkName, bool IsMap, bool repaint)
        {
            return this.edit.HtsInsertLink(LinkText, LinkPict, LinkHref, LinkName, IsMap, repaint);
        }

        public bool HtsInsertRule(bool repaint)
        {
            return this.edit.HtsInsertRule(repaint);
        }
        
        /*************************  Parms  ************************
        *
        * If Type = HTS_FF_NORMAL - Name/NumCols/NumRows/InitText
        * If Type = HTS_FF_HIDDEN - Name/NumCols/InitText
        * If Type = HTS_FF_PASSWORD - Name/NumCols/NumRows/InitText
        * If Type = HTS_FF_TEXTAREA = Name/NumCols/NumRows/InitText
        */
        public int HtsInsertTextField(string name, int type, int NumCols, 
            int MaxCols, int NumRows, string InitText, bool repaint)
        {
            return this.edit.HtsInsertTextField(name, type, NumCols, MaxCols, NumRows, InitText, repaint);
        }

        /*************************  Parms  ************************
        *
        * If Type = HTS_FF_CHECKBOX   - Name/IsChecked/value/CtlId
        * If Type = HTS_FF_RADIO      - Name/IsChecked/value/CtlId
        * If Type = HTS_FF_SUBMIT     - Name/value/CtlId
        * If Type = HTS_FF_SUBMIT_URL - Name/value/CtlId
        * If Type = HTS_FF_RESET      - Name/value/CtlId
        */
        public int HtsInsertButtonField(string name, int type, bool IsChecked, 
            string value, bool repaint)
        {
            return this.edit.HtsInsertButtonField(name, type, IsChecked, value, repaint);
        }

        public int HtsInsertSelectField(string name, bool MultSelect, int NumLines, bool repaint)
        {
            return this.edit.HtsInsertSelectField(name, MultSelect, NumLines, repaint);
        }

        public bool HtsSetFontSize(int size, bool relative, bool repaint)
        {
            return this.edit.HtsSetFontSize(size, relative, repaint);
        }

        /// <summary>
        /// The relative flag comes back as an out value from edit, matching the relative argument
        /// of HtsSetFontSize.
        /// </summary>
        public int HtsGetFontSize( out bool relative)
        {
            return this.edit.HtsGetFontSize(out relative);
        }

        public bool HtsParaNormal(bool repaint)
        {
            return this.edit.HtsParaNormal(repaint);
        }

        public bool HtsSetHeader(int HdrLevel, bool repaint)
        {
            return this.edit.HtsSetHeader(HdrLevel, repaint);
        }

        public bool HtsSetList(int ListType, int ListLevel, int DtDd, bool repaint)
        {
            return this.edit.HtsSetList(ListType, ListLevel, DtDd, repaint);
        }

        public bool HtsSetListEx(int ListType, int ListLevel, int DtDd, int nbr, bool repaint)
        {
            return this.edit.HtsSetListEx(ListType, ListLevel, DtDd, nbr, repaint);
        }

        public bool HtsSetMiscParaType(int type, bool repaint)
        {
            return this.edit.HtsSetMiscParaType(type, repaint);
        }

        // transfer from style to para form bool
        // if IsForm transfer form type, transfer to para form type
        public bool HtsSetForm(bool IsForm, bool repaint)
        {
            return this.edit.HtsSetForm(IsForm, repaint);
        }

        public bool HtsSetParaSpace(bool space, bool repaint)
        {
            return this.edit.HtsSetParaSpace(space, repaint);
        }

        /// <summary>
        /// Static like StcPrintf; it calls CInit.HtsSetLicenseKey, so it needs no instance and no
        /// Tern.
        /// </summary>
        public static bool HtsSetLicenseKey(string key)
        {
            return CInit.HtsSetLicenseKey(key);
        }

        public string HtsGetFileName()
        {
            return this.misc.HtsGetFileName();
        }

        /// <summary>
        /// Goes to init rather than misc; the TopHtn field on this class is not read by this
        /// wrapper.
        /// </summary>
        public Htn HtsGetTopWin()
        {
            return this.init.HtsGetTopWin();
        }

        public bool HtsMenuEnable(int MenuId)
        {
            return this.mnu.HtsMenuEnable(MenuId);
        }

        public bool HtsMenuSelect(int MenuId)
        {
            return this.mnu.HtsMenuSelect(MenuId);
        }

        // if TextBkColor is transparent then background bitmap
        // will be used for all controls and field backgrounds
        public static bool HtsSetBkColor(Color color)
        {
            // Calls the static CMisc.HtsSetBkColor, so the color is not set through this
            // instance's misc helper, unlike HtsSetNewBkColor, which goes to this instance's edit
            // helper.
            return CMisc.HtsSetBkColor(color);
        }

        public bool HtsSetBkPict(string PictFile)
        {
            return this.edit.HtsSetBkPict(PictFile);
        }

        /// <summary>
        /// The seven sizes reach the static CEdit.HtsSetFontSizeTbl in the same order, size1
        /// through size7.
        /// </summary>
        public static bool HtsSetFontSizeTbl(int size1, int size2, int size3, int size4,
            int size5, int size6, int size7)
        {
            return CEdit.HtsSetFontSizeTbl(size1, size2, size3, size4,
            size5, size6, size7);
        }

        public bool HtsSetNewBkColor(Color color, bool set)
        {
            return this.edit.HtsSetNewBkColor(color, set);
        }

        public bool HtsSetNewTextColor(Color color)
        {
            return this.edit.HtsSetNewTextColor(color);
        }

        public bool HtsSetPictFileBase(string name)
        {
            return this.edit.HtsSetPictFileBase(name);
        }

        public bool HtsSetTableWidth(int width, bool repaint)
        {
            return this.edit.HtsSetTableWidth(width, repaint);
        }

        /// <summary>
        /// Counterpart of HtsSetFlags that goes to misc.HtsSetFlags2 with the same set-and-flags
        /// argument pair.
        /// </summary>
        public int HtsSetFlags2(bool set, int flags)
        {
            return this.misc.HtsSetFlags2(set, flags);
        }

        #endregion
    }
}
