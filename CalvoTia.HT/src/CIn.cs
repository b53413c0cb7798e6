/*
 * Loads HTML or RTF content into the text engine held in `tern` and turns parsed HTML groups into
 * engine text, paragraphs and pictures. The public entry points prompt, clear or save as needed
 * and then hand off to HtsRead or to the engine's RTF reader. During conversion, ImportHtmlData is
 * called with an action code: 1 prepares the engine, 4, 5 and 6 emit a text line, a picture or a
 * field, and 2 finishes colors, tables, frames and pagination. Text and picture imports share
 * state on the ClsHtml object, such as table level, field id and code, break flags and the output
 * buffer, and on `e`, such as colors and the tag table. Pictures come from inline base64 data
 * decoded here, or from files that are resolved locally or downloaded to temporary files and
 * deleted after insertion.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using CalvoTia.TE;
using CalvoTia.HT;

namespace CalvoTia.HT {
    // HTML
    // In
    //---------------------------

    internal partial class CIn : COp {

        /// <summary>
        /// Capacity of the parallel AttrString and AttrValue arrays, which are allocated with this
        /// size both here and in the constructor.
        /// </summary>
        internal const int MaxArgStrings = 30;
        internal string AttrArgs = "";
        internal string[] AttrString = new string[MaxArgStrings];
        internal string[] AttrValue = new string[MaxArgStrings];

        internal char AttrAssignChar;
        internal char AttrDelim;

        internal int AttrCount;

        /// <summary>
        /// Starts attribute parsing in an empty state: both arrays hold MaxArgStrings null slots,
        /// the assign and delimiter characters are spaces, and the count is zero.
        /// </summary>
        internal CIn(Htn Htn) : base(Htn) {
            AttrString = new string[MaxArgStrings];
            AttrValue =  new string[MaxArgStrings];

            AttrAssignChar = ' ';
            AttrDelim = ' ';
            AttrCount = 0;
        }

        /// <summary>
        /// True when x and y are equal ignoring case, using String.Compare's culture-aware
        /// comparison; two nulls compare equal. Used below to match ALIGN keywords.
        /// </summary>
        internal bool OurCmp(string x, string y) {
            return (String.Compare(x, y, true) == 0);
        }

        // In
        public bool HtsReadFromTer(bool FromFile, string InFile, string data, string key) {
            // Reads a file or a string into the engine. The engine's own link style and color are
            // used for the duration of the read, and the caller's values in `e` are put back
            // afterwards. On success the document is marked unmodified.
            bool OneTime, r;
            tc.StrTerField fld;
            int OldLinkStyle=0;
            Color OldLinkColor=Color.Blue;

            // A null or empty key leaves the license state untouched.
            if (key != null && key.Length > 0)
                Htn.HtsSetLicenseKey(key);

            OneTime = false;

            if (OneTime) {
                HtsInit(false, null, null, null, 0);
                e.HtsSetFlags(true, 16);
                e.InRtfToHtml = true;
            }
            else {
                // Saves e's link settings so they can be restored after HtsRead; the read itself
                // uses the engine's field values, with bit 128 cleared from the style.
                OldLinkStyle = e.LinkStyle;
                OldLinkColor = e.LinkColor;
                tern.GetTerFields(out fld);
                e.LinkStyle = fld.LinkStyle;
                hc.ResetUintFlag(ref e.LinkStyle, 128);
                e.LinkColor = fld.LinkColor;
            }

            // The first argument selects the source: 0 reads InFile from disk, and 1 parses the
            // `data` string.
            r = HtsRead((FromFile ? 0 : 1), InFile, data, null);

            if (!OneTime) {
                e.LinkColor = OldLinkColor;
                e.LinkStyle = OldLinkStyle;
            }
            else
                TernClosing();

            // Only a successful read clears the modified flag; after a failed read the flag stays
            // as the read left it.
            if (r)
                tern.TerSetModify(false);

            return r;
        }

        //In
        public bool HtsNewFile() {
            // In edit mode, a modified document triggers a Yes/No/Cancel prompt. Cancel, or a save
            // that fails after Yes, returns false and leaves the document intact. No discards the
            // edits. In view mode there is no prompt. The result is whatever HtsClearWindow
            // reports.
            tc.StrTerField fld;
            string fname;
            DialogResult c;

            if (!e.HtsInViewMode()) {
                tern.GetTerFields(out fld);
                if (fld.modified) {
                    c = ShowMessage("File Modified. Do You Wish " + "to Save the Modifications?", "", MessageBoxButtons.YesNoCancel);

                    if (c == DialogResult.Cancel)
                        return false;
                    if (c == DialogResult.Yes) {
                        if (!e.HtsSave(0, e.FileName, out fname))
                            return false;
                    }
                }
            }

            // The name is emptied before the window is cleared, whether or not the user saved.
            e.FileName = "";

            return e.HtsClearWindow();
        }

        //In
        public bool HtsOpenFile() {
            // Asks for a file, then replaces the current document with it. A type of 0 means
            // nothing was chosen. Type 2 is handled as RTF, which matches the second filter entry.
            // Any other nonzero type is read as HTML.
            string fname="";
            int type;

            type=GetFileName(true, ref fname, "htm",
                    "HTML Format(*.HTM)|*.HTM|Rich Text Format(*.RTF)|*.RTF|");

            if (type==0)
                return false;

            // Over-long names are rejected with error code 6 before the current document is
            // touched.
            if (fname.Length > 256)
                return PrintError("File name too int!", 6);

            // May prompt to save the current document; cancelling there aborts the open without
            // changing FileName.
            if (!HtsNewFile())
                return false;

            e.FileName=fname;

            // RTF is loaded by the engine's own reader and then passed to HtsRtfToHtmlEx. The
            // conversion runs only if the load succeeded.
            if(type==2) {
                e.IsHtmlFile=false;
                bool r = tern.ReadTerFile(fname);
                if (r)
                   r = e.HtsRtfToHtmlEx(fname, 1);
                return r;
            }
            else
                return HtsRead(0, fname, "", null);
        }

        //Cvt
        internal bool ImportHtmlData(int action, ClsHtmlGroup CurGroup, ClsHtmlGroup NextGroup, string data)
        {
            // Dispatches conversion callbacks by action code. 1 runs before content, 2 runs after
            // it, and 4, 5 and 6 delegate to the text, picture and field importers. Any other
            // code, including 3, does nothing and returns true.
            ClsHtml html;

            switch (action){
            case 1:
                html=CurGroup.html;
                tern.TerSetFlags8(true, 256);
                tc.StrTerField fld;
                tern.GetTerFields(out fld);
                // When the document holds a single line of length 1, that line is set to empty so
                // imported text does not follow it.
                if(fld.TotalLines==1 && fld.LineLen==1)
                    tern.TerSetLine(0, "", null);
                // Resets the color tracking. Tags seen during import set BkColorSet and
                // TextColorSet, and action 2 decides from these flags whether to apply colors.
                e.NewWinBkColor=e.TextDefBkColor;
                e.BkColorSet=false;
                e.TextColorSet=false;

                // Flag 65536 brackets the whole import: it is set here and cleared at the end of
                // action 2.
                tern.TerSetFlags3(true, 65536);

                // The wait cursor is shown only for the top-level object and is switched back to
                // the arrow in action 2.
                if(e==e.TopHtn)
                  tern.Cursor=Cursors.WaitCursor;
                break;

            case 2:
                html=CurGroup.html;

                e.HtsSetTarget("");
                // Table adjustment runs only when parsing found a table.
                if (html.TableFound)
                    tern.TerAdjustHtmlTable();
                e.IsHtmlFile=true;

                tern.TerRepaginate(false);

                // Positioning on the named destination happens after repagination, so the target
                // is located in the final layout.
                if(True(html.dest) && html.dest.Length > 0)
                    e.HtsPositionName(html.dest);
                tern.TerSetModify(false);

                // The default text color is black unless a text color was set during import.
                // Either way it is stored back into CurTextColor.
                Color c = (e.TextColorSet ? e.CurTextColor : Color.Black);
                tern.TerSetDefTextColor(c, false);
                e.CurTextColor = c;

                // The page background changes when a color was set explicitly or when the one
                // reset in action 1 differs from the current one.
                if(e.BkColorSet || e.NewWinBkColor!=e.CurWinBkColor) {
                    e.CurWinBkColor=e.NewWinBkColor;
                    tern.TerSetPageBkColor(e.CurWinBkColor);
                }

                tern.TerRepaint(true);
                // Frames are sized and created only when the document defines frames and the
                // engine runs with a window. A framed document is then made read-only.
                if(e.frame.TotalFrames>0 && tern.UseWindow) {
                    CalcFrameSizes(e.frame);
                    CreateFrames(e.frame);
                    tern.TerSetReadOnly(true);
                }

                if(e==e.TopHtn)
                    tern.Cursor=Cursors.Arrow;

                // Flag 32768 is turned on unless the caller asked for a fixed vertical scroll bar
                // through HFLAG_FIXED_VSCROLL.
                if (!(True(e.HtsFlags & HFLAG_FIXED_VSCROLL)))
                    tern.TerSetFlags(true, 32768);

                tern.TerSetFlags3(false, 65536);

                break;

            case 4:
                return ImportHtmlTextLine(CurGroup, data);

            case 5:
                return ImportHtmlPict(CurGroup);

            case 6:
                return ImportHtmlField(CurGroup, true, false);
            }
            return true;
        }

        //Cvt
        internal bool ImportHtmlTextLine(ClsHtmlGroup group, string text) {
            // Appends one text run for a group. The font id comes from the group's attributes,
            // then the field font, then the flow font, and finally OverrideFontId if set. A
            // paragraph id is built only when some paragraph property is non-default. Inside a
            // table with SaveCaption set, the text is queued as a caption; otherwise it is
            // appended to the engine in the current cell.
            int FontId;
            int ParaId=0;
            int Lft, ListBulletId=0;
            ClsHtml html=group.html;
            bool ReadOnly=tern.TerGetReadOnly();

            ClsHtmlTable pTbl=GetTablePtr(html);

            // A lone space in a bullet list (ListType 2) whose face is Symbol or Wingdings, as
            // strcmpi reports it, is dropped.
            if (text.Length==1 && text[0]==' ' && group.ListType==2) {
                if(strcmpi(group.FontFace, "Symbol")==0 ||
                    strcmpi(group.FontFace, "wingdings")==0)
                    return true;
            }

            int PointSize=group.PointSize;

            // don't allow 0 height newlines
            if (html.InTable && pTbl.RowHeight > 0 && pTbl.RowHeight < 180 && text.Length == 1 && text[0] == '\u0013') {
                if (PointSize == 0)
                    PointSize = MulDiv(pTbl.RowHeight, 1, 20);

                else if (PointSize > pTbl.RowHeight / 20)
                    PointSize = pTbl.RowHeight / 20;
            }

            // May update html.CurCharSet, which is passed to RetrieveFont below.
            SetTextCharSet(html, text);

            // calc font id
            int font = group.font;

            // Bit 64 is OR'ed into the group itself, so later text and pictures in the same group
            // inherit it; ImportHtmlPict skips pictures that carry this bit.
            if (group.HiddenTblRow)
                group.style |= 64;

            FontId = RetrieveFont(
                font,
                group.style,
                group.TextColor,
                group.TextBkColor,
                group.InAnchor,
                group.FontSize,
                PointSize,
                group.FontFace,
                html.CurCharSet,
                group.expand);

            if (html.FieldId>0)
                FontId = tern.TerGetFieldFont(FontId, html.FieldId, html.FieldCode);

            if (group.CharFlow!=0) 
                FontId = tern.TerGetFlowFont(FontId, group.CharFlow);

            if (group.OverrideFontId>0)
                FontId=group.OverrideFontId;

            // if processing <A> set flag

            if(group.InAnchor)
                html.AnchorTextFound=true;

            // set flag indicating text emited in list
            html.group[group.ListGroupIndex].ListTextWritten=true;

            int Style;
            bool bullet;

            //----------------------------------
            // create para id if list or has indent,
            // para border, diff para aux1, etc.
            //----------------------------------
            if(group.ListId!=0 && True(group.AuxFlags & 8192)) {
                // List bullets need a nonzero ListId and AuxFlags bit 8192. Level 1 maps to style
                // 1, level 2 to style 2, and any deeper level to style 3; HFLAG_ROUND_BULLET
                // forces style 1. The engine is given -1 instead of a style for numbered lists or
                // style 1. Example: a bullet at level 4 passes style 3.
                bullet=(group.ListType==2);
                Style=(group.ListLevel==1 ? 1 : group.ListLevel==2 ? 2 : 3);
                if(True(e.HtsFlags & HFLAG_ROUND_BULLET))
                    Style=1;
                ListBulletId=tern.TerCreateListBulletId2(group.ListOrId,
                    group.ListLevel-1, (bullet && Style!=1 ? Style : -1));
            }

            // Text in font 9 inside a table loses 520 from the left indent, and the result is
            // clamped at 0. Example: an indent of 300 gives -220, then 0.
            Lft=group.LeftIndent;
            if(group.font==9 && html.InTable) // body
                Lft -= 520;
            if(Lft<0)
                Lft=0;

            // When DelLastBreak removed a break, the paragraph format saved there is reused, so
            // the text continues that paragraph instead of starting a new one.
            if (html.LastBreakDeleted)
                ParaId = html.LastPfmt;

            else if ((True(group.SpaceBefore) || True(group.SpaceAfter) ||
                True(group.SpaceBetween) || True(group.FirstIndent) ||
                True(Lft) || True(group.RightIndent) ||
                True(group.shading) || True(group.ParaFlags) ||
                html.InTable || True(group.ParaFlags1) || True(group.AuxFlags) ||
                ListBulletId>0 || True(group.ParaAux1Id)||
                group.ListId!=0 || group.ParaWidth>0 || group.ParaHeight>0 ||
                group.ParaFlow!=0 || group.ParaBkColor!=CLR_WHITE ||
                group.ParaBorderColor!=CLR_BLACK ||group.DivId!=0)) {

                // ParaAux1Id is used once: it is handed to the engine and then cleared on the
                // group so the next paragraph does not repeat it.
                if(True(group.ParaAux1Id))
                    tern.TerSetNextParaAux1Id(group.ParaAux1Id);

                group.ParaAux1Id=0;

                // Shading becomes FORM_SHADING when AuxFlags bit 4096 is set, the engine is not
                // read-only, and HtsFlags bit 32 is clear; otherwise group.shading is used. Each
                // call that follows returns a new id derived from the one passed in, so the order
                // of the calls matters.
                ParaId = tern.TerCreateParaIdEx
                                (-1, // no cur id
                                    true, // push prev
                                    Lft, // left
                                    group.RightIndent, // right
                                    group.FirstIndent, // first
                                    0,  // tabsId
                                    0, // balancing
                                    group.AuxFlags,
                                    ((True(group.AuxFlags & 4096) &&
                                        !ReadOnly && !(True(e.HtsFlags &
                                            32)))
                                        ? FORM_SHADING
                                        : group.shading),                                        
                                    group.ParaFlags1,
                                    group.SpaceBefore, // sbefore
                                    group.SpaceAfter,  // safter
                                    group.SpaceBetween,  // sbetween
                                    group.ParaFlags, // flags, // flags
                                    ListBulletId, // FmtId
                                    group.ParaBkColor // bkcolor
                                );

                if(group.ParaWidth>0 || group.ParaHeight>0)
                    ParaId=tern.TerSetParaIdWidthHeight(ParaId,
                        group.ParaWidth, group.ParaHeight);
                if(group.ParaFlow!=0)
                    ParaId=tern.TerSetParaIdTextFlow(ParaId, group.ParaFlow);
                if(group.ParaBorderColor!=CLR_BLACK)
                    ParaId=tern.TerSetParaIdBorderColor(ParaId, group.ParaBorderColor,
                        group.ParaBorderSpace);
                if(group.DivId!=0)
                    ParaId=tern.TerSetParaIdDiv(ParaId, group.DivId);
            }

            // set caption
            if (html.InTable && pTbl.SaveCaption) {
                // Caption runs are kept in a singly linked list from pCapFirst to pCapLast, and
                // the text is not appended to the document here.
                ClsCaption cap=new ClsCaption();
                cap.pText=text;
                cap.FontId=FontId;
                cap.ParaId=ParaId;
                cap.pNext=null;
                if(True(pTbl.pCapFirst)) {
                    pTbl.pCapLast.pNext=cap;
                    pTbl.pCapLast=cap;
                }
                else
                    pTbl.pCapFirst=pTbl.pCapLast=cap;
            }
            else {
                // emit text
                int ntable;
                int TabId;

                TabId = 0;
                ntable = html.TableLevel;

                // The table index is capped at 18. Flag 2 inside a table steps back one level. A
                // negative level leaves the cell id at 0, which means text outside any table.
                if (ntable >= 19)
                    ntable = 18;

                if (True(html.flags & 2) && html.InTable)
                    --ntable;

                if(ntable>=0)
                    TabId = html.table[ntable].CellId;

                tern.TerAppendTextEx2(text, FontId, ParaId,
                                TabId,
                                group.ParaFID,
                                group.InsertBefCell,
                                group.InsertBefFrame, false);

                // Remembers the frame id of the last appended text.
                html.LastFID=group.ParaFID;
            }
            return true;
        }

        //Cvt
        internal bool DelLastSpace(ClsHtml html) {
            // Removes one trailing space from the last line of the document. An empty document or
            // an empty last line is left alone, and the method always returns true.
            tc.StrTerField fld;
            int LineNo;
            string text;
            int len;
            int[] Pilcrow=null;

            tern.GetTerFields(out fld);
            LineNo = fld.TotalLines-1;
            if (LineNo<0)
                return true;

            tern.GetTerFieldsAlt(out fld, LineNo);
            len=tern.TerGetLine(LineNo, out text, out Pilcrow);

            if(len == 0)
                return true;

            // if ended in a space, delete
            if(text[len-1]==' ') {
                text = text.Substring(0, len-1);
                tern.TerSetLine(LineNo, text, null);
            }
            return true;
        }

        //Cvt
        internal bool DelLastBreak(ClsHtml html, char BreakChar) {
            tc.StrTerField fld;
            int LineNo;
            string text;
            int len;
            int[] Pilcrow=null;

            tern.GetTerFields(out fld);
            LineNo = fld.TotalLines-1;
            if (LineNo<0)
                return true;

            tern.GetTerFieldsAlt(out fld, LineNo);
            if(BreakChar=='\u0015' && html.InTable) {
                ClsHtmlTable pTbl=GetTablePtr(html);
                if(fld.ParaCellId!=pTbl.CellId)
                    return true;

                if(fld.ParaSpaceBetween<0)
                    return true;
            }

            len=tern.TerGetLine(LineNo, out text, out Pilcrow);

            if(len == 0)
                return true;

            // if ended in break char, delete
            if(text[len-1]==BreakChar) {
                text = text.Substring(0, len-1);
                tern.TerSetLine(LineNo, text, null);

                // indicate deleted chr for post processing (lists)
                html.LastBreakDeleted=true;
                html.LastPfmt=fld.pfmt;
            }

            if(BreakChar=='\u000f') // processed?
                html.LineBreak=false;
            return true;
        }

        //Cvt
        internal bool SetTextCharSet(ClsHtml html, string text) {

            // already found a set char set?
            if(!html.IsUTF8 && html.CharSetFound)
                return true;

            // The loop picks the character set from the text. A character in 0x80–0xFF sets
            // ANSI_CHARSET when the input is UTF-8 or no character set was declared. A character
            // above 255 is matched against the ranges below, and one outside all of them keeps the
            // current set. Example: in "é中", é sets ANSI, then 中 (0x4E2D) falls in the first range
            // and sets 134.
            int i;
            int x, CurSet;
            int len=text.Length;
            for(i=0; i<len; ) {

                x=text[i];

                if(x<=255) {
                    if(x>0x7f && (html.IsUTF8 || !html.CharSetFound))
                        html.CurCharSet = TerHeader.ANSI_CHARSET;
                }
                else {
                    CurSet=html.CurCharSet;
                    // chinese
                    if((x>=0x2e00 && x<=0x9faf)
                      || (x>=0xf900 && x<0xfaff)
                      || (x>=0xfe30 && x<0xfe4f)
                      || (x>=0xff00 && x<0xffef)
                    || (x>=0x4e00 && x<=0xa7ff))
                        CurSet = 134;

                    // south korean
                    else if(x>=0xac00 && x<=0xd7af)
                        CurSet = TerHeader.HANGEUL_CHARSET;

                    // arabic
                    else if(x>=0x600 && x<=0x6ff)
                        CurSet=TerHeader.ARABIC_CHARSET;
                    else if(x>=0x750 && x<=0x76d)
                        CurSet=TerHeader.ARABIC_CHARSET;

                    // Hebrew
                    else if(x>=0x591 && x<=0x5c7)
                        CurSet=TerHeader.HEBREW_CHARSET;
                    else if(x>=0x5d0 && x<=0x5ea)
                        CurSet=TerHeader.HEBREW_CHARSET;
                    else if(x>=0x5f0 && x<=0x5f4)
                        CurSet=TerHeader.HEBREW_CHARSET;


                    // The method returns at the first character that changes the set, so later
                    // characters are not examined; ANSI assignments do not stop the scan.
                    if(CurSet!=html.CurCharSet) {
                        html.CurCharSet=CurSet;
                        return true;
                    }
                }
                i++;
            }

            return true;
        }
        
        //Cvt
        internal bool LineBreakToPara(ClsHtml html) {
            tc.StrTerField fld;
            int LineNo;
            string text;
            int len;
            int[] Pilcrow;

            tern.GetTerFields(out fld);
            LineNo = fld.TotalLines-1;
            if (LineNo<0)
                return true;

            tern.GetTerFieldsAlt(out fld, LineNo);
            len=tern.TerGetLine(LineNo, out text, out Pilcrow);

            if(len == 0)
                return true;

            // if ended in line break, change to pilcrow
            if(text[len-1]=='\u000f') {
                text = text.Substring(0, len-1) + '\u0015';
                tern.TerSetLine(LineNo, text, null);
            }

            html.LineBreak=false;
            return true;
        }

        //Cvt
        internal bool ImportHtmlPict(ClsHtmlGroup group) {
            // Imports an image tag. It reads ALIGN, WIDTH, HEIGHT, ISMAP, usemap and style, then
            // resolves SRC from inline base64 data or from a file. It inserts the picture and
            // applies size, map and frame, then appends a single character whose font id is the
            // picture id. A missing SRC or a picture that fails to load falls back to the ALT
            // text.
            ClsHtml html;
            string s, t;
            int align=0;
            int pict=0;
            int MapType;
            int frame=0;
            int hpct=0, wpct=0;
            int PctWidth=0, PctHeight=0;
            int CellId;
            bool MapFlag;
            int MapId=0;
            int FormatFlags;
            int len;
            int i;
            bool pct=false;
            byte[] pBase64=null;

            int pLength = 0;

            // Pictures in hidden groups, marked by style bit 64, are skipped entirely.
            if (True(group.style & 64))
               return true;

            html=group.html;
            html.ParaEnded=false;

            CellId=0;
            // Pictures inside a table are appended to the cell at the current table level.
            if (html.InTable)
                CellId=html.table[html.TableLevel].CellId;
            html.LineBreak=false;

            // process alignment
            if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out s)) {
                // MIDDLE maps to 1, BOTTOM to 0 and TOP to 2. LEFT and RIGHT set frame 1 or 2
                // instead and leave align at 0.
                if(OurCmp(s, "MIDDLE"))
                    align=1;
                else if(OurCmp(s, "BOTTOM"))
                    align=0;
                else if(OurCmp(s, "TOP"))
                    align=2;
                else if(OurCmp(s, "LEFT"))
                    frame=1;
                else if(OurCmp(s, "RIGHT"))
                    frame=2;
            }

            // process width and height
            if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out s)) {
                // Only positive sizes are converted here. A negative result is kept as it is and
                // is treated later as a percentage.
                wpct=SizeToTwips(s, true, true, ref pct);
                if(wpct>0)
                    wpct=TwipsToScrX(wpct);
            }
            if (ExtractHtmlAttrib(html.CtrlArgs, "HEIGHT", out s)) {
                hpct=SizeToTwips(s, false, true, ref pct);
                if(hpct>0)
                    hpct=TwipsToScrX(hpct);
            }

            MapFlag=ExtractHtmlAttrib(html.CtrlArgs, "ISMAP", out s);

            // A leading '#' in the map name is skipped before the name is looked up.
            if (ExtractHtmlAttrib(html.CtrlArgs, "usemap", out s)) {
                i=0;
                if(s[i]=='#')
                    ++i;
                MapId=tern.TerImageMapNameToId(s.Substring(i));
            }

            // process style tag
            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out t)) {
                // Width and height in a style attribute replace the WIDTH and HEIGHT attributes,
                // but only when they are positive.
                if(ExtractSpanStyleAttrib(t, "width", out e.TempString)) {
                    int twp=SizeToTwips(e.TempString, true, true, ref pct);
                    if(twp>0)
                        wpct=TwipsToScrX(twp);
                }
                if(ExtractSpanStyleAttrib(t, "height", out e.TempString)) {
                    int twp=SizeToTwips(e.TempString, true, true, ref pct);
                    if(twp>0)
                        hpct=TwipsToScrY(twp);
                }
            }

            // process src
            if (!ExtractHtmlAttrib(html.CtrlArgs, "SRC", out s))
                return ImportHtmlAltText(html);

            s=s.Trim();

            // Inline data is used only when the parser captured base64 bytes. They are consumed
            // and cleared so the next image cannot reuse them.
            if (s.StartsWith("data:image") && html.pBase64!=null) {
                 pBase64 = DecodeBase64(html, html.pBase64, html.Base64Len,
                     out pLength);
                 html.pBase64 = null;
                 html.Base64Len = 0;
            }

            if (pBase64==null) {
                if(s.Length>8 && strcmpi(s.Substring(0, 8), "file:///")==0)
                    s=s.Substring(8);
                if(s.Length>7 && strcmpi(s.Substring(0, 7), "file://")==0)
                    s=s.Substring(7);
                if(s.Length>5 && strcmpi(s.Substring(0, 5), "file:")==0)
                   s=s.Substring(5);
                XlateHexChars(ref s);

                s=s.Trim();
                len=s.Length;
                // A CSS wrapper is removed: "url(a.png)" becomes "a.png".
                if(s.StartsWith("url(") && s.EndsWith(")")) {
                    s=s.Substring(4, len-4-1);
                }

                // add project dir if spec'd by /
                if (tern.InServer && (System.Object)e.ProjectDir!=null && e.ProjectDir.Length>0) {
                    t=e.ProjectDir;
                    if(t.EndsWith("/"))
                        t=t.Substring(0, t.Length-1);
                    if(s.StartsWith("./"))
                        s=t+s.Substring(1);
                    else if(s.StartsWith("/"))
                        s=t+s;
                }

                len=s.Length;
                if(s.StartsWith("./"))
                    s=s.Substring(2);
            }

            if (pBase64!=null) {
                Image image = null;
                // Decoding errors are swallowed; image stays null, pict stays 0, and ALT text is
                // used instead.
                try{
                    MemoryStream ms=new MemoryStream(pBase64);
                    image = Image.FromStream(ms);
                }catch(Exception) {;}
                
                if(image!=null)
                    pict=tern.TerPictFromImage(image, align, true, null);
            }
            else {
                // A picture loaded from a file keeps the resolved path as its link name.
                pict=InsertHtmlPict(s, align);
                if(pict!=0)
                    tern.TerPictLinkName(pict, false, ref s);
            }

            if (pict==0)
                return ImportHtmlAltText(html);

            if (True(group.style & 64))
                tern.TerSetFontStyle(pict, 64, true);

            // The raw width and height, which may be negative percentages, are saved as a type-2
            // tag keyed by the picture so HtsSetPicture can restore them.
            if(wpct!=0 || hpct>0) 
            {
                int tag;
                if((tag=SaveTag(2, pict, ""))>=0) {
                    e.TagTbl[tag].int1=wpct;
                    e.TagTbl[tag].int2=hpct;
                }
            }

            // save usemap name to fix up later in case forward ref
            if (ExtractHtmlAttrib(html.CtrlArgs, "USEMAP", out s)) {
                SaveTag(4, pict, s);
            }

            // Every picture gets bit 128; bit 16384 is added for pictures in a link anchor or with
            // ISMAP.
            FormatFlags=128;
            if(group.InLinkAnchor)
                FormatFlags|=16384;

            if(group.InAnchor)
                html.AnchorTextFound=true;

            // if <a ismap...>
            MapType=0;
            if(MapFlag) {
                MapType=1; // 0=no map; 1=ismap, 2= usemap
                FormatFlags|=16384;
            }

            // Inside a field of type 8, MapType encodes the field index as 2 plus the index,
            // replacing any ISMAP value.
            if (html.CurField>=0 && e.InField[html.CurField].type==8)
                MapType = 2+html.CurField;

            tern.TerSetPictInfo(pict, FormatFlags, align, MapType);

            // Negative sizes are percentages. Example: a wpct of -50 becomes PctWidth 50, and -1
            // is passed as the absolute width. TerSetPictSize runs only when some absolute size is
            // positive.
            if(wpct<0) {
                PctWidth=-wpct;
                wpct=-1;
            }
            if(hpct<0) {
                PctHeight=-hpct;
                hpct=-1;
            }
            if(wpct>0 || hpct>0)
                tern.TerSetPictSize(pict, wpct, hpct);

            if(PctHeight>0) {

                // if (inside table) update picture height if TD rowheight
                // is specified.   This only works with vertical pictures,
                // since row height only corresponds to width of a picture....

                if(html.InTable) {
                    ClsHtmlTable pTbl = GetTablePtr(html);

                    if(pTbl.RowHeight>0) {
                        // Parameter 4 of the picture is compared with the row height; a picture
                        // taller than the row is shrunk to it.
                        int PicHt=tern.TerGetFontParam(pict, 4);
                        if(PicHt>pTbl.RowHeight) {
                            hpct=TwipsToScrX(pTbl.RowHeight);
                            tern.TerSetPictSize(pict, wpct, hpct);
                        }
                    }
                }
            }

            if(PctWidth>0 || PctHeight>0) {
                tern.TerSetPictPctSize(pict, PctWidth, PctHeight, html.InTable, false);
            }

            if(frame!=0)
                tern.TerSetPictFrame(pict, frame, false);

            if(MapId>0)
                tern.TerSetPictMapId(pict, MapId);

            if(html.FieldId>0) // insert pict in field 
                tern.TerGetFieldFont(pict, html.FieldId, html.FieldCode);

            // The picture enters the text as one '\x18' character whose font id is the picture id,
            // with paragraph id -1.
            s=new string('\x18', 1);

            tern.TerAppendTextEx2(s, pict, -1 ,
                CellId,
                group.ParaFID,
                group.InsertBefCell,
                group.InsertBefFrame, false);

            if (ExtractHtmlAttrib(html.CtrlArgs, "ALT", out s)) 
                 tern.TerPictAltInfo(pict, false, ref s);

            // Lets listeners know which picture id was just inserted.
            e.FirePictId(pict);
            return true;
        }

        //Cvt
        private bool ImportHtmlAltText(ClsHtml html) {
            // When ALT is present, pending text is flushed and the ALT text (UTF-8 converted when
            // that succeeds) is appended to OutBuf. If no field is open and SRC exists, the text
            // is wrapped in a temporary field 20 whose code is the source; it is flushed and the
            // field is reset afterwards. Without ALT nothing happens. The method always returns
            // true.
            string alt, src;
            string AltUTF8="";
            string SrcUTF8="";
            bool AltConverted=false;

            if (ExtractHtmlAttrib(html.CtrlArgs, "ALT", out alt)) {
                SendHtmlText(html);
                if (html.IsUTF8)
                    AltConverted=ConvertUTF8(html, alt, out AltUTF8);

                // link the text to the picture source
                if (html.FieldId==0 && ExtractHtmlAttrib(html.CtrlArgs, "SRC", out src)) {
                    bool SrcConverted=false;
                    html.FieldId=20;
                    if (html.IsUTF8)
                        SrcConverted=ConvertUTF8(html, src, out SrcUTF8);
                    if (SrcConverted)
                        html.FieldCode=SrcUTF8;
                    else
                        html.FieldCode=src;
                }

                if (AltConverted) {
                    html.OutBuf += AltUTF8;
                    html.OutBufLen += AltUTF8.Length;
                }
                else {
                    html.OutBuf += alt;
                    html.OutBufLen += alt.Length;
                }

                if (html.FieldId==20) {
                    SendHtmlText(html);
                    html.FieldId=0;
                    html.FieldCode="";
                }
            }
            return true;
        }

        /// <summary>
        /// Decodes the first len bytes of src as standard Base64. Characters outside the alphabet,
        /// including '=', map to 0. The output holds ceil(len/4)*3 bytes, reduced by one for each
        /// trailing '=', plus a terminating zero. Example: "TWFu" gives 19, 22, 5 and 46, which
        /// become 77, 97 and 110; an 8-byte input ending in "==" yields 4 bytes.
        /// </summary>
        private byte[] DecodeBase64(ClsHtml html, byte[] src, int len, out int pOutLen) {
            byte[] pDst = null;
            int i, j, o1, o2;
            int n = 0;
            pOutLen = 0;

            // 6 bit value for each character
            byte[] DecodeTable = new byte[256];
            for (i = 0; i < 256; i++)
                DecodeTable[i] = 0;

            for(i=0; i<26; i++)
                DecodeTable['A' + i] = (byte) i;
            for(i=0; i<26; i++)
                DecodeTable['a' + i] = (byte) (26 + i);
            for(i=0; i<10; i++)
                DecodeTable['0' + i] = (byte) (52 + i);
            DecodeTable['+'] = 62;
            DecodeTable['/'] = 63;

            // add space to be safe
            n = len;
            j = n/4;
            if (j*4 < n)
                j++;
            n = j*3;
            pDst = new byte[n + 1];

            // The six lesser significant bits of the first encoded character is
            // placed into out [0]
            for (i = 0; i < j; i++) {
                o1 = i*4;

                int ch0=src[o1];
                int ch1 = src[o1+1];
                int ch2 = src[o1+2];
                int ch3 = src[o1+3];
                ch0 = DecodeTable[(byte) ch0];
                ch1 = DecodeTable[(byte) ch1];
                ch2 = DecodeTable[(byte) ch2];
                ch3 = DecodeTable[(byte) ch3];

                o2 = i*3;
                // Each group of four 6-bit values is packed into three bytes: 6+2 bits, then 4+4
                // bits, then 2+6 bits.
                pDst[o2 + 0] = (byte) ((ch0 << 2) + (ch1 >> 4));
                pDst[o2 + 1] = (byte) (((byte) ((ch1 & 0xf) << 4))
                    + (byte) (ch2 >> 2));
                pDst[o2 + 2] = (byte) (((byte) ((ch2 & 3) << 6)) + (byte) ch3);
            }

            // Trailing padding is counted back from the end; the scan stops at index 1 and at the
            // first non-'=' byte.
            for (i = len - 1; i > 0; i--) {
                if (src[i] != '=')
                    break;
                n--;
            }

            pDst[n] = 0;
            pOutLen = n;

            return pDst;
        }

        /// <summary>
        /// Resolves a picture path and inserts it into the engine, returning its id or 0.
        /// FirePicture lets the host rewrite the path. A return of 7 skips the picture. A return of
        /// 0, or an http path, or a document loaded over http, sends the path through
        /// LocatePicture. A downloaded temporary file is deleted whether or not insertion succeeds.
        /// </summary>
        internal int InsertHtmlPict(string pFile, int align)
        {
            int picture=7;
            int pict=0;
            string s;
            bool IsTempFile=false;

            s=pFile;
            s=s.Trim();
            int len=s.Length;

            // strip ()
            if(s.StartsWith("url(") && s.EndsWith(")"))
                s=s.Substring(4, len-4-1);

            len=s.Length;
            if(s.StartsWith("./"))
                s=s.Substring(2);

            picture = e.FirePicture(ref s);

            if (picture==7)
                return 0;

            if(picture==0 || e.HtsIsHttpFile(s) 
                 || e.HtsIsHttpFile(e.FileName)) {
                if (!LocatePicture(ref s, out IsTempFile))
                    return 0;
            }

            // create <img> data
            if((pict=tern.TerInsertPictureFile(s,
                false, align, false))==0) {
                if(IsTempFile)
                    File.Delete(s);
                return 0;
            }

            if(IsTempFile)
                File.Delete(s);
            return pict;
        }

        /// <summary>
        /// Makes the path point at an existing local file, downloading it when needed. It returns
        /// false if the download fails or the final path does not exist. IsTempFile tells the
        /// caller to delete the file afterwards.
        /// </summary>
        internal bool LocatePicture(ref string path, out bool IsTempFile)
        {
            string s;
            string    PictExt="";
            string tempS;
            int i, len;
            // The temporary name includes the thread's hash code, so the same thread reuses the
            // same temporary name.
            int pid = Thread.CurrentThread.GetHashCode();

            IsTempFile=false;

            s=path;
            s.ToUpper();
            len=s.Length;
            for(i=len-1; i>=0; i--) {
                if(s[i]=='.')
                    break;
            }
            // The extension is taken from the last '.' only when it is at most four characters
            // including the dot. Example: ".png" is kept, while ".jpeg" yields an empty extension.
            if(i>0 && i+4>=len)
                PictExt=s.Substring(i);

            // A dot found inside a URL directory produces an extension containing '/', which is
            // replaced by ".unk".
            if (PictExt.IndexOf("/")>=0)
                PictExt=".unk";

            if (e.HtsIsHttpFile(path)) {
                // The temporary name is ProjectDir\hts_tmp<id><ext>, or DefBasePictFile + "tmp" +
                // id + ext. When strcmpi matches "HTS_", the name gets a ".\\" prefix.
                if(e.ProjectDir.Length>0)
                    tempS=e.ProjectDir + "\\hts_";
                else {
                    tempS="";
                    if(strcmpi(e.DefBasePictFile, "HTS_")==0)
                        tempS += ".\\";
                    tempS+=e.DefBasePictFile;
                }
                tempS += "tmp";
                tempS += pid.ToString();
                tempS += PictExt;

                if(!e.HtsInternetGet(path, tempS, true))
                    return false;
                path=tempS;
                IsTempFile=true;
                return true;
            }

            // localhost stuff
            s=path;
            // The "//LOCALHOST" match is case-sensitive and must be at the start; the prefix with
            // its trailing slash is removed.
            if(s.IndexOf("//LOCALHOST")==0) {
                s=path;
                path=s.Substring("//LOCALHOST/".Length);
            }

            // we are a remote file, picture probably reletive
            if(e.HtsIsHttpFile(e.FileName) && !e.HtsIsLocalFile(path)) {
                // A relative picture in a document loaded over http is turned into a full URL by
                // MakeHttpPath and downloaded with the same temporary naming as above.
                MakeHttpPath(e.FileName, path, out s);
                if(e.ProjectDir.Length>0)
                    tempS=e.ProjectDir + "\\hts_";
                else {
                    tempS="";
                    if(strcmpi(e.DefBasePictFile, "HTS_")==0)
                        tempS += ".\\";
                    tempS+=e.DefBasePictFile;
                }
                tempS += "tmp";
                tempS += pid.ToString();
                tempS += PictExt;
  
                if(!e.HtsInternetGet(s, tempS, true)) {
                    return false;
                }
                path=tempS;
                IsTempFile=true;
                return true;
            }

            bool PathFound=false;

            // if absolute path spec'd, don't override
            tern.TerGetDir(path, out s);
            // The directory part counts as absolute when it contains ':' or "//", or starts with
            // "\\"; otherwise it is discarded so the path is treated as relative.
            if(s.Length>0) {
                PathFound=false;
                len=s.Length;
                for(i=len-1; i>=0; i--) {
                    if(s[i]==':')
                        PathFound=true;
                    if(s[i]=='/' && i>0 && s[i-1]=='/')
                        PathFound=true;
                    if(PathFound)
                        break;
                }
                if(!PathFound && len>=2
                        && s[0]=='\\' && s[1]=='\\')
                    PathFound=true;
                if(!PathFound)
                    s="";
            }

            // Relative paths get the document's directory as prefix, or else ProjectDir. A
            // separator from SlashStr is inserted when the path does not already start with a
            // slash.
            if(s.Length==0 && path.Length>0) {
                tempS="";
                tern.TerGetDir(e.FileName, out tempS);
                if(tempS.Length>0) {
                    tempS += path;
                    path=tempS;
                }
                else {   // no doc path
                    if(e.ProjectDir.Length>0) {
                        if(IsSlash(path[0]))
                            path=e.ProjectDir + path;
                        else
                            path=e.ProjectDir + SlashStr(e.ProjectDir) + path;
                    }
                }
            }

            if(!File.Exists(path))
                return false;

            return true;
        }

        //Cvt
        public bool HtsSetPicture(int pict, int PictType, string PictFile) {
            // Replaces an existing picture with an image from PictFile, keeping its format flags,
            // alignment and tag. Sizes from the old picture's type-2 tag are reapplied; a negative
            // value, meaning a percentage or no size, is replaced by the old picture's rectangle
            // dimension. Returns false if the info lookup, TerSetFontId or the insertion fails.
            int FormatFlags, align;
            int i, tag;
            int w, h;
            Rectangle rect;

            // get pict info
            if(!tern.TerGetPictInfo(pict, out FormatFlags, out rect, out align, out tag))
                return false;

            if(!tern.TerSetFontId(pict))
                return false;

            // create new picture
            int OldPict=pict;
            if((pict=tern.TerInsertPictureFile(PictFile,
                false, align, false))==0)
                return false;

            // detect width and height tag
            for( i=0; i<e.TotalTags; i++) {
                // The search looks for the size tag saved by ImportHtmlPict under the old picture
                // id; if no tag is found, the new picture keeps its own size.
                if(e.TagTbl[i].type==2 && e.TagTbl[i].id==OldPict)
                    break;
            }

            if(i<e.TotalTags) {
                w=e.TagTbl[i].int1;
                h=e.TagTbl[i].int2;

                if(w<0) // was width specified?
                    w=rect.Width;
                if(h<0)
                    h=rect.Height;
                tern.TerSetPictSize(pict, w, h);
            }


            tern.TerSetPictInfo(pict, FormatFlags, align, tag);
            tern.TerRepaint(false);
            return true;
        }

        //Cvt
        internal bool AnimatePict(int pict, StrAnim anim, int align) {
            // Returns true without doing anything with the picture or animation.
            return true;
        }
    }   
}
