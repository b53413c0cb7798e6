/*
 * Collects helper routines for an HTML view object that works on its current handle e through that
 * handle's text engine tern. They cover resolving navigation targets across nested frame sets,
 * building and rebuilding fonts from the handle's base font table, number, hex and path parsing, a
 * download cache shared between threads, packed paragraph flag fields, a per-handle tag table, and
 * debug output. Font work flows from HtsSetFontDlg or HtsSetFont into tern.TerCreateFont3 for
 * every loaded font whose style number ties it to a base slot. Frame-wide settings are kept on the
 * top handle found by GetTopWindowPointer, and the frame routines recurse through ClsFrame
 * children.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace CalvoTia.HT
{
    internal class CMisc : COp
    {
        /// <summary>
        /// Static, so every CMisc instance shares one lock while reading or growing the cache in hc
        /// inside HtsInternetGet.
        /// </summary>
        private static readonly object CacheLock = new object();

        internal CMisc(Htn Htn)
            : base(Htn)
        {
        }

        /// <summary>
        /// Picks the handle that navigation should go to. The target name, frame set and active
        /// handle are read from the top handle, or from e when e is the top. IgnoreActiveWnd on
        /// that handle makes e the answer. "_top", "_parent" and "_self" are matched
        /// case-insensitively, and any other name is searched with LocateFrameWin. When no frame
        /// matches, the top's active handle is used only when called on the top itself; otherwise
        /// the result is e.
        /// </summary>
        internal Htn GetWindowPointer(bool CheckTarget)
        {
            Htn InHtn = e;
            Htn	TopHtn;
            string TargetFrame;
            hc.ClsFrame	frame;
            Htn NewHtn = null;
            Htn ActiveHtn = null;

            // With no top handle, or when the caller skips target checks, the current handle is
            // always the answer.
            if (e.TopHtn == null || !CheckTarget) return e;

            if (e == e.TopHtn)
            {
                if (e.IgnoreActiveWnd) return e;
                TargetFrame = e.TargetFrame;
                frame = e.frame;
                ActiveHtn = e.ActiveHtn;
            }
            else
            {
                TopHtn = e.TopHtn;
                if (TopHtn.IgnoreActiveWnd) return InHtn;
                TargetFrame = TopHtn.TargetFrame;
                frame = TopHtn.frame;
                ActiveHtn = TopHtn.ActiveHtn;
            }

            // An empty target skips frame lookup. A name that matches no frame falls through to
            // the active-handle check instead of failing. HtsSetTarget stores "" rather than null,
            // which keeps Length usable here.
            if (TargetFrame.Length > 0)
            {
                if (String.Compare(TargetFrame, "_top", true) == 0)
                    NewHtn = e.TopHtn;
                else if (String.Compare(TargetFrame, "_parent", true) == 0)
                    NewHtn = e.FrmParentHtn;
                else if (String.Compare(TargetFrame, "_self", true) == 0)
                    NewHtn = e;
                else
                    NewHtn = LocateFrameWin(e.TopHtn, frame, TargetFrame);
                if (NewHtn != null) return NewHtn;
            }

            // window may have a different ActiveHtn
            if (e == e.TopHtn && ActiveHtn != null && ActiveHtn != e.TopHtn)
            {
                return ActiveHtn;
            }

            return e;
        }

        /// <summary>
        /// Returns the top handle, or e when e is the top or no top is set. The setters below use
        /// it so that target, title and active window are stored once per frame tree.
        /// </summary>
        internal Htn GetTopWindowPointer()
        {
            if (e == e.TopHtn || e.TopHtn == null) return e;
            else return e.TopHtn;
        }

        internal string FloatToStr(float nbr)
        {
            return FloatToStr(nbr, 2);
        }

        /// <summary>
        /// Formats without culture settings, rounding the fraction half-up to dec digits. For
        /// 3.14159 with dec 2: j=3, mult=100, tempVar=14.159, k=14, remainder 0.159 gives "3.14". A
        /// zero integer part is omitted, so 0.5 gives ".50". A fraction of zero digits is omitted,
        /// so 2.0 gives "2".
        /// </summary>
        internal string FloatToStr(float nbr, int dec)
        {
            int i;
            int j;
            int k;
            int mult;
            string str;
            string buf = "";

            if (nbr < 0)
            {
                buf += "-";
                nbr = -nbr;
            }

            // The sign has already been removed, so the cast truncates to the integer part.
            j = (int)nbr;

            if (dec > 0)
            {
                nbr = nbr - j;
                mult = 1;
                for (i = 0; i < dec; i++)
                    mult *= 10;
                float tempVar = nbr * mult;
                k = (int)tempVar;
                nbr = tempVar - k;
                // Rounds on the part left after taking dec digits. For 1.005 (stored slightly
                // below) with dec 2, k stays 0 and the result is "1".
                if (nbr >= 0.5) k++;
                // Rounding carried into the integer, e.g. 2.999 with dec 2 gives k=100, which
                // becomes j=3, k=0 and prints "3".
                if (k >= mult)
                {
                    j++;
                    k = 0;
                }
                if (j > 0)
                {
                    str = j.ToString();
                    buf += str;
                }
                if (k > 0)
                {
                    buf += ".";
                    str = k.ToString();
                    int len = str.Length;
                    // Left-pads the fraction so that k=5 with dec 2 prints ".05", not ".5".
                    if (len < dec)
                    {
                        str = new string('0', dec - len) + str;
                    }
                    buf += str;
                }
            }
            else
            {
                if (j > 0)
                {
                    str = j.ToString();
                    buf += str;
                }
            }

            // A negative value that rounds to zero, such as -0.001, leaves only "-". That is
            // cleared here and then becomes "0".
            if (buf == "-") buf = "";
            if (buf == "") buf = "0";

            return buf;
        }

        /// <summary>
        /// Uses the separator style already present in path: '/' when any forward slash appears,
        /// else a backslash.
        /// </summary>
        internal char SlashChar(string path)
        {
            if (path.IndexOf('/') < 0) return '\\';
            else return '/';
        }

        internal string SlashStr(string path)
        {
            char[] c = new char[1];
            c[0] = SlashChar(path);
            return new string(c, 0, 1);
        }

        internal bool IsSlash(char chr)
        {
            return chr == '/' || chr == '\\';
        }

        /// <summary>
        /// Static: the default background in hc is shared by all handles, not just this one.
        /// </summary>
        public static bool HtsSetBkColor(Color color)
        {
            hc.DefBkColor = color;
            return true;
        }


        /// <summary>
        /// Shows dlg modally, disposes it, and returns focus to the editor control, so callers must
        /// not touch dlg afterwards. Only DialogResult.OK counts as true. Results travel back
        /// through fields on e such as DlgResult.
        /// </summary>
        internal bool CallDialogBox(Form dlg)
        {
            bool code;
            code = (DialogResult.OK == dlg.ShowDialog());
            dlg.Dispose();
            tern.Focus();
            return code;
        }


        /// <summary>
        /// Stores a ClsBox pairing the display text with its integer value, so the selected item
        /// carries its value.
        /// </summary>
        internal bool StuffListBox(Form form, ListBox box, string text, int val)
        {
            box.Items.Add(new hc.ClsBox(text, val));
            return true;
        }


        /// <summary>
        /// Centers dlg over the editor in screen coordinates. Example: editor origin at screen
        /// (100,50), width 800, dlg width 400 gives left = 100 + 200 = 300.
        /// </summary>
        internal bool CenterDlgBox(Form dlg)
        {
            int left;
            int top;
            Point Pt;

            Pt = tern.PointToScreen(new Point(0, 0));
            left = Pt.X + (tern.Width - dlg.Width) / 2;
            top = Pt.Y + (tern.Height- dlg.Height) / 2;
            dlg.Left = left;
            dlg.Top = top;

            return true;
        }

        /// <summary>
        /// Returns the byte length found by seeking the base stream to its end, or -1 when the file
        /// cannot be opened. The length is cast to int.
        /// </summary>
        internal int GetFileLength(string FlName)
        {
            StreamReader StreamIn;
            Stream Io;
            int Size = -1;

            try
            {
                StreamIn = new StreamReader(FlName);
            }
            catch (Exception)
            {
                return (Size);
            }

            Io = StreamIn.BaseStream;
            Size = (int)Io.Seek(0, SeekOrigin.End);
            StreamIn.Close();

            return Size;
        }

        public string HtsGetFileName()
        {
            return e.FileName;
        }

        /// <summary>
        /// Set ORs the bits in. Clear goes through hc.ResetUintFlag. Either way the new combined
        /// value is returned. HtsSetFlags2 does the same for the second flag word.
        /// </summary>
        public int HtsSetFlags(bool set, int flags)
        {
            if (set)
                e.HtsFlags |= flags;
            else
                e.HtsFlags = hc.ResetUintFlag(ref e.HtsFlags, flags);

            return e.HtsFlags;
        }

        public int HtsSetFlags2(bool set, int flags)
        {
            if (set)
                e.HtsFlags2 |= flags;
            else
                e.HtsFlags2 = hc.ResetUintFlag(ref e.HtsFlags2, flags);

            return e.HtsFlags2;
        }


        /// <summary>
        /// Returns a font id for base slot font, adjusted by the requested attributes. The base
        /// font is created on first use (InUse false), and 0 is returned if that creation fails.
        /// When the request adds nothing beyond the base, the cached base id is reused; otherwise a
        /// new font is created on every call.
        /// </summary>
        internal int RetrieveFont(int font, int style, Color TextColor, Color TextBkColor, bool InAnchor, int size, int PointSize, string FontFace, int CurCharSet, int expand)
        {
            int FontStyle;
            int SizedPointSize;
            bool IsDefFontFace;

            if (e.HtsFont[font].InUse == false)
            {
                e.HtsFont[font].FontId = tern.TerCreateFont3(-1, true,
                    e.HtsFont[font].typeface, e.HtsFont[font].PointSize, e.HtsFont[font].style,
                    e.HtsFont[font].TextColor, e.HtsFont[font].TextBkColor, 0, font, 1, 0, 0, e.DocWinCharSet);
                if (e.HtsFont[font].FontId >= 0)
                    e.HtsFont[font].InUse = true;
                else
                    return 0;
            }

            IsDefFontFace = (FontFace == null || FontFace.Length <= 0) ? true : false;

            // Black text and white background count as "no override", so they never force a new
            // font. The same rule picks the base colors in the TerCreateFont3 call below.
            if ((style & e.HtsFont[font].style) != style ||
                !IsSameColor(e.HtsFont[font].TextColor, TextColor) && !IsSameColor(TextColor, Color.Black) ||
                !IsSameColor(e.HtsFont[font].TextBkColor, TextBkColor) && !IsSameColor(TextBkColor, Color.White) ||
                InAnchor || True(size) || True(PointSize) || !IsDefFontFace || CurCharSet != e.DocWinCharSet || True(expand))
            {
                // The requested style is merged with the base style, so a request can add bits but
                // not remove them.
                style |= e.HtsFont[font].style;
                // The number passed as style id records the base slot plus a bank offset (20 for
                // links, 40 for anchors). HtsSetFont and HtsSetLinkInfo decode it later to find
                // derived fonts.
                FontStyle = font;
                if (True(style & 16384))
                    FontStyle += 20; // link bank
                else if (InAnchor)
                    FontStyle += 40; // anchor bank
                // get sized font
                SizedPointSize = SizeToPointSize(size, e.HtsFont[font].PointSize, font);
                // An explicit point size wins over the HTML size computed just above.
                if (True(PointSize))
                    SizedPointSize = PointSize;

                return tern.TerCreateFont3(-1, true, IsDefFontFace ? e.HtsFont[font].typeface : FontFace, SizedPointSize,
                    style,
                    IsSameColor(TextColor, Color.Black) ? e.HtsFont[font].TextColor : TextColor,
                    IsSameColor(TextBkColor, Color.White) ? e.HtsFont[font].TextBkColor : TextBkColor, 0,
                    FontStyle, 1, 0, expand, CurCharSet);
            }
            else
            {
                return e.HtsFont[font].FontId;
            }
        }

        /// <summary>
        /// Maps an HTML size code to points. 0 keeps PointSize. The code is recorded with
        /// TerSetNextFontAux1Id before any adjustment, so HtsSetFont can read it back and
        /// recompute. Codes above 100 lose 100 and use the table value directly, e.g. 105 gives
        /// hc.FontSize[4]. Otherwise, for slots 1..7 the result is offset from PointSize, e.g. size
        /// 5 gives PointSize + FontSize[4] - FontSize[BaseFontSize].
        /// </summary>
        internal int SizeToPointSize(int size, int PointSize, int font)
        {
            bool IsRel = false;

            if (size == 0) return PointSize;

            // set the size to be used by EDT_DA_FONT_AUX1_ID() for the next
            // font or paragraph
            tern.TerSetNextFontAux1Id(size);

            // check if the size is relative to current font: font+1, font+2, ...
            if (size > 100)
            {
                size -= 100;
                IsRel = true;
            }
            // Clamps to the seven table entries, so 9 behaves as 7 and 0 or negative as 1.
            if (size > 7) size = 7;
            if (size < 1) size = 1;

            if (IsRel || font < 1 || font > 7)
            {
                // our font has overriden base font, or our change is absolute
                return hc.FontSize[size - 1];
            }
            else
            {
                // relative font: our changes are relative to the current one
                return PointSize + hc.FontSize[size - 1] - hc.FontSize[e.BaseFontSize];
            }
        }

        /// <summary>
        /// Inverse of SizeToPointSize. With bit 64 of HtsFlags2 it returns pixels, e.g. 12pt at
        /// ScrResY 96 gives 16. For slots below 20, a size equal to the slot's own size returns 0
        /// unless converting RTF to HTML. Otherwise it returns 101..107 for the largest table entry
        /// not above PointSize, which SizeToPointSize maps back to that entry.
        /// </summary>
        internal int PointSizeToSize(int PointSize, int font)
        {
            if (True(e.HtsFlags2 & 64))
            {
                // return point size in pixels
                return MulDiv(PointSize, e.ScrResY, 72);
            }

            // Negative slots read slot 0's size.
            if (font < 0)
                font = 0;

            if (font < 20)
            {
                int size = e.HtsFont[font].PointSize;

                // return standard html size (1 ... 7)
                if (PointSize == size && !e.InRtfToHtml)
                    return 0;
            }

            for (int i = 6; i >= 0; i--)
            {
                if (PointSize >= hc.FontSize[i])
                {
                    return 100 + i + 1;
                }
            }

            // Sizes below every table entry map to 0, meaning no size.
            return 0;
        }

        /// <summary>
        /// An out-of-range slot is chosen by the user through a dialog whose choice arrives in
        /// e.DlgResult; -1 means nothing was picked and counts as success. The font dialog edits
        /// the slot's fields in place through ref parameters, and e.HtsSetFont then rebuilds all
        /// fonts derived from it with repaint on. A cancelled font dialog returns false.
        /// </summary>
        public bool HtsSetFontDlg(int font)
        {
            if (font < 0 || font >= 20)
            {
                CallDialogBox(new htsdlg_select_font_ele(e));
                font = e.DlgResult;
            }
            if (font == -1) return true;
            if (!ChooseFont(ref e.HtsFont[font].typeface, ref e.HtsFont[font].PointSize, ref e.HtsFont[font].style, ref e.HtsFont[font].TextColor))
            {
                return false;
            }
            e.HtsSetFont(font, e.HtsFont[font].typeface, e.HtsFont[font].PointSize, e.HtsFont[font].style, e.HtsFont[font].TextColor, e.HtsFont[font].TextBkColor, true);
            return true;
        }


        /// <summary>
        /// Replaces a base slot's definition and rebuilds every loaded font whose style id is the
        /// slot, slot+20 or slot+40. Base and anchor fonts lose the old base style bits, gain the
        /// new ones and take TextColor. Link fonts keep their style and foreground. All of them
        /// take the new typeface and background. Finally InUse is cleared so RetrieveFont recreates
        /// the base font next time.
        /// </summary>
        public bool HtsSetFont(int font, string typeface, int PointSize, int style, Color TextColor, Color TextBkColor, bool repaint)
        {
            CalvoTia.TE.tc.StrTerField fields;
            int TotFonts;
            int i;
            int ModifiedStyle;
            int AnchorModifiedStyle;
            int CurStyle;
            int CurAux1Id;
            int TmpPointSize;
            int FieldId;
            int FontStyle;
            Color CurFg;
            Color CurBg;
            Color ModifiedFg;
            string FieldCode;
            Rectangle box = new Rectangle();
            int oleid;

            if (font < 0 || font >= 20) return false;

            if (!tern.GetTerFields(out fields))
                return false;
            TotFonts = fields.TotalFonts;

            // Mask that strips the old base style bits. Example: old base style 2, current style
            // 6, new style 1 gives (6 & ~2) | 1 = 5.
            AnchorModifiedStyle = ~e.HtsFont[font].style;

            // check all loaded fonts
            for (i = 0; i < TotFonts; i++)
            {

                // retrieve currrent formatting
                if (!tern.TerGetTextColor(i, out CurFg, out CurBg)) continue;
                if (!tern.TerGetPictInfo(i, out CurStyle, out box, out oleid, out FontStyle)) continue;

                // Fonts with bit 128 in their style are left alone.
                if (True(CurStyle & 128)) continue;

                // only handle fonts derived from this base font
                if (FontStyle != font && FontStyle - 20 != font && FontStyle - 40 != font) continue;

                // Ids from the 20 bank are links. The others here are the base slot or its 40
                // bank, and they follow the new base style and color.
                if (FontStyle < 20 || FontStyle >= 40)
                {
                    // base font
                    ModifiedStyle = CurStyle & AnchorModifiedStyle;
                    ModifiedStyle = style | ModifiedStyle;
                    ModifiedFg = TextColor;
                }
                else
                {
                    // preserve anchor or hyperlink style
                    ModifiedStyle = CurStyle;
                    ModifiedFg = CurFg;
                }


                CurAux1Id = tern.TerGetFontAux1Id(i);
                // Each font keeps the HTML size it was made with. An aux id of 0 simply takes the
                // new PointSize.
                TmpPointSize = SizeToPointSize(CurAux1Id, PointSize, font);

                // save field id
                FieldId = tern.TerGetFontFieldId(i);
                tern.TerGetFontFieldCode(i, out FieldCode);

                tern.TerCreateFont3(i, false, typeface, TmpPointSize, ModifiedStyle,
                    ModifiedFg, TextBkColor, 0,
                    FontStyle, 1, 0, 0, e.DocWinCharSet);

                // restore field id
                if (FieldId > 0) tern.TerSetFontField(i, FieldId, FieldCode);
            }

            e.HtsFont[font].typeface = typeface;
            e.HtsFont[font].PointSize = PointSize;
            e.HtsFont[font].style = style;
            e.HtsFont[font].TextColor = TextColor;
            e.HtsFont[font].TextBkColor = TextBkColor;
            e.HtsFont[font].InUse = false;

            // do this so that insertion point will be update
            if (repaint) tern.DeselectTerText(true);

            return true;
        }

        /// <summary>
        /// Restyles every font in the link bank (ids 20..39). Each keeps its own face, size and
        /// background, and gets style | 16384 plus TextColor. The given style replaces the font's
        /// bits rather than merging with them. LinkStyle and LinkColor are stored for links made
        /// later.
        /// </summary>
        public bool HtsSetLinkInfo(int style, Color TextColor)
        {
            CalvoTia.TE.tc.StrTerField fields;

            int TotFonts;
            int i;
            string CurTypeface;
            int CurPointSize;
            int CurStyle;
            int FontStyle;
            Color CurFg;
            Color CurBg;
            int FieldId;
            string FieldCode;
            Rectangle box = new Rectangle();
            int dummy;

            // set hyperlink formatting
            if (!tern.GetTerFields(out fields))
                return false;
            TotFonts = fields.TotalFonts;

            // check all loaded fonts
            for (i = 0; i < TotFonts; i++)
            {

                // retrieve current formatting
                if (!tern.GetFontInfo(i, out CurTypeface, out CurPointSize, out CurStyle))
                    continue;
                if (!tern.TerGetTextColor(i, out CurFg, out CurBg))
                    continue;
                if (!tern.TerGetPictInfo(i, out dummy, out box, out dummy, out FontStyle))
                    continue;

                if (True(CurStyle & 128))
                    continue;

                // skip anything but hyperlinks
                if (FontStyle < 20) continue;
                if (FontStyle >= 40) continue;

                // save field id
                FieldId = tern.TerGetFontFieldId(i);
                tern.TerGetFontFieldCode(i, out FieldCode);

                tern.TerCreateFont3(i, false, CurTypeface, CurPointSize, style | 16384, TextColor, CurBg, 0, FontStyle, 1, 0, 0, e.DocWinCharSet);

                // restore field id
                if (FieldId > 0) tern.TerSetFontField(i, FieldId, FieldCode);
            }


            // set link globals
            e.LinkStyle = style;
            e.LinkColor = TextColor;

            // Reads the editor's field block again and writes it back with SetTerFields before
            // deselecting.
            if (!tern.GetTerFields(out fields))
                return false;
            tern.SetTerFields(fields);

            // do this so that insertion point will be updated
            tern.DeselectTerText(true);

            return true;
        }

        /// <summary>
        /// A cancelled dialog changes nothing and still reports success. On OK the dialog's result
        /// fields DlgInt1 and DlgColor1 supply style and color.
        /// </summary>
        public bool HtsSetLinkInfoDlg()
        {
            if (!CallDialogBox(new htsdlg_select_link_attrib(e))) return true;
            return HtsSetLinkInfo(e.DlgInt1, e.DlgColor1);
        }


        /// <summary>
        /// Converts style bits to a FontDialog and back: 1 underline, 2 bold, 4 italic, 8
        /// strikeout. Other bits are dropped on OK. Sizes truncate to whole points, e.g. 10.5
        /// becomes 10. On Cancel the ref arguments are left untouched and false is returned.
        /// </summary>
        internal bool ChooseFont(ref string typeface, ref int PointSize, ref int style, ref Color color)
        {
            FontDialog dlg = new FontDialog();
            System.Drawing.Font font;
            FontStyle fontStyle = FontStyle.Regular;

            if ((style & 2) != 0) fontStyle |= FontStyle.Bold;
            if ((style & 4) != 0) fontStyle |= FontStyle.Italic;
            if ((style & 1) != 0) fontStyle |= FontStyle.Underline;
            if ((style & 8) != 0) fontStyle |= FontStyle.Strikeout;

            font = new System.Drawing.Font(typeface, PointSize, fontStyle);

            dlg.Font = font;
            dlg.Color = color;
            dlg.FontMustExist = true;
            dlg.ShowColor = true;

            if (dlg.ShowDialog() == DialogResult.Cancel) return false;

            font = dlg.Font;
            PointSize = (int)font.SizeInPoints;
            style = 0;
            if (font.Bold) style |= 2;
            if (font.Italic) style |= 4;
            if (font.Underline) style |= 1;
            if (font.Strikeout) style |= 8;
            typeface = font.Name;
            color = dlg.Color;

            font.Dispose();

            return true;
        }


        /// <summary>
        /// DlgCancel starts true and is cleared only on OK; a cancel returns InColor unchanged.
        /// CLR_AUTO is shown as white because the dialog has no automatic color.
        /// </summary>
        internal Color DlgEditColor(Control parent, Color InColor, bool FullOpen)
        {
            ColorDialog dlg = new ColorDialog();
            int[] cust = new System.Int32[16];
            int i;
            int j;
            float RGB_Ratio = 15.9375f;

            e.DlgCancel = true;

            for (i = 0; i < 16; i++)
            {
                // Builds a grey ramp of 16 custom colors with equal bytes. i=0 gives 15, and i=15
                // gives 16 * 15.9375 = 255 exactly, so the byte cast never wraps.
                j = (byte)((i + 1) * RGB_Ratio);
                cust[i] = ((j << 16) + (j << 8) + j);
            }
            dlg.Color = InColor;
            if (dlg.Color == hc.CLR_AUTO) dlg.Color = hc.CLR_WHITE;
            dlg.CustomColors = cust;
            dlg.AllowFullOpen = FullOpen;
            bool ret = (DialogResult.OK == dlg.ShowDialog());
            parent.Focus();
            if (ret)
            {
                e.DlgCancel = false;
                return dlg.Color;
            }
            else
                return InColor;
        }

        internal bool MakeHttpPath(string FileBase, string file, out string path)
        {
            path = FileBase;
            int i = path.Length - 1;
            for (; i > 0; i--)
                if (path[i] == '/')
                    break;
            path = path.Substring(0, i);
            if (String.Compare(path, "http:/", true) == 0) path = FileBase;
            path = path + "/";
            path = path + file;
            return true;
        }

        /// <summary>
        /// Copies url to OutFile through a disk cache in hc shared by all handles. It is refused
        /// when HFLAG_NO_INTERNET is set, or when the word returned by TerSetFlags7(true, 0) has
        /// HFLAG_SET_CELL_SPACE. Lookup, download and copy all run under CacheLock, so concurrent
        /// downloads wait for each other.
        /// </summary>
        public bool HtsInternetGet(string url, string OutFile, bool GetFromCache)
        {
            int i;
            int j;
            string TmpFlName;

            // The thread hash code and the slot index go into the temp file name.
            int Thrd = System.Threading.Thread.CurrentThread.GetHashCode();

            if (True(e.HtsFlags & HFLAG_NO_INTERNET))
                return false;

            if (True(tern.TerSetFlags7(true, 0) & HFLAG_SET_CELL_SPACE))
                return false;

            // search local cache
            lock (CacheLock)
            {
                // The url match ignores case. A matching entry whose file has vanished gets its
                // url cleared so it never matches again.
                for (i = 0; i < hc.TotalCache; i++)
                {
                    if (hc.cache[i].url != null && String.Compare(hc.cache[i].url, url, true) == 0)
                    {
                        if (File.Exists(hc.cache[i].name))
                        {
                            break; 	// copy from local cache
                        }

                        // slot is unused once it is changed from MemCache to Actual disk file
                        hc.cache[i].url = null;
                    }
                }

                // i reaching TotalCache means no live entry was found. GetFromCache false forces a
                // download even when one was found.
                if (i == hc.TotalCache || !GetFromCache)
                {
                    // create temp fl for device
                    TmpFlName = e.DownloadDir;
                    if (TmpFlName.Length == 0)
                        TmpFlName = e.ProjectDir;
                    // Adds a trailing separator in the folder's own slash style unless one is
                    // already there.
                    if (TmpFlName.Length > 0 && !TmpFlName.EndsWith(SlashStr(TmpFlName))) TmpFlName += SlashStr(TmpFlName);
                    j = TmpFlName.Length;

                    TmpFlName = TmpFlName + "HTS_" + Thrd.ToString() + "_" + i.ToString() + ".tmp";

                    // download file
                    if (!tern.TerInternetGet(url, TmpFlName)) return false;

                    // Only a url not yet cached takes a new slot. A forced download for a cached
                    // url does not add one.
                    if (i == hc.TotalCache)
                    {
                        // we are downloading a file: save this instance in the local cache
                        if (hc.TotalCache >= hc.MaxCache)
                        {
                            hc.MaxCache = hc.TotalCache + 1000;
                            hc.cache = ReAlloc(hc.cache, hc.MaxCache);
                        }
                        hc.TotalCache++;
                        hc.cache[i].url = url;
                        hc.cache[i].name = TmpFlName;
                    }
                }

                // copy from local cache
                File.Copy(hc.cache[i].name, OutFile, true);

            } // end lock

            return true;
        }

        internal int ToInt(TextBox item)
        {
            return ToInt(item.Text);
        }

        internal int ToInt(string txt)
        {
            bool error;
            return ToInt(txt, out error);
        }

        /// <summary>
        /// Lowercases, then strips one trailing "%", then "px", then "pt", so "50%" gives 50 and
        /// "12PT" gives 12. Integer parsing is tried first. On failure, a culture-neutral double
        /// parse is rounded by adding 0.5 and truncating: "12.6" gives 13 and "-2.6" gives -2.
        /// error stays true whenever integer parsing failed, even if the fallback succeeded.
        /// Unparsable text gives 0.
        /// </summary>
        internal int ToInt(string txt, out bool error)
        {
            txt = txt.ToLower();
            int slen = txt.Length;
            if (slen >= 1 && txt.EndsWith("%")) txt = txt.Substring(0, slen - 1);
            slen = txt.Length;
            if (slen >= 2 && txt.EndsWith("px")) txt = txt.Substring(0, slen - 2);
            slen = txt.Length;
            if (slen >= 2 && txt.EndsWith("pt")) txt = txt.Substring(0, slen - 2);
            error = false;
            int val = 0;
            try
            {
                val = Convert.ToInt32(txt);
            }
            catch (Exception)
            {
                error = true;
            }

            if (error)
            {
                double dval = ToDouble(txt);
                val = (int)(dval + 0.5);
            }
            return val;
        }

        /// <summary>
        /// 'I' uses ToInt, whose error flag rejects any non-integer text, so "2.5" fails even
        /// though it would round. Other types parse with the current culture. Bounds are inclusive.
        /// On failure a message is shown, the box gets focus, and false is returned.
        /// </summary>
        internal bool CheckDlgValue(Form form, char type, TextBox tb, float BeginRange, float EndRange)
        {
            float val = 0;
            bool error = false;
            if (type == 'I')
            {
                val = ToInt(tb.Text, out error);
            }
            else
            {
                try
                {
                    val = (float)Convert.ToDouble(tb.Text);

                }
                catch (Exception)
                {
                    error = true;
                }
            }
            if (error || val < BeginRange || val > EndRange)
            {
                MessageBox.Show("Invalid value or value out of range", "", MessageBoxButtons.OK);
                tb.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses with the current culture, then optionally converts centimetres to inches through
        /// CmToInches.
        /// </summary>
        internal double ToDouble(TextBox item, bool DoCmToInches)
        {
            double val;

            val = ToDouble(item.Text, false);
            if (DoCmToInches) val = CmToInches((float)val);
            return val;
        }

        internal double ToDouble(TextBox item)
        {
            return ToDouble(item.Text, false);
        }

        /// <summary>
        /// This overload parses with the invariant culture, while the TextBox overloads use the
        /// current culture.
        /// </summary>
        internal double ToDouble(string txt)
        {
            bool error;
            return ToDouble(txt, out error, true);
        }

        internal double ToDouble(string txt, bool neutral)
        {
            bool error;
            return ToDouble(txt, out error, neutral);
        }

        internal double ToDouble(string txt, out bool error, bool neutral)
        {
            error = false;
            try
            {
                if (neutral)
                {
                    System.Globalization.CultureInfo cInfo = System.Globalization.CultureInfo.InvariantCulture;
                    System.Globalization.NumberFormatInfo numberFormat = (System.Globalization.NumberFormatInfo)cInfo.GetFormat(typeof(System.Globalization.NumberFormatInfo));
                    return double.Parse(txt, numberFormat);
                }

                return Convert.ToDouble(txt);
            }
            catch (Exception)
            {
                error = true;
                return 0;
            }
        }

        /// <summary>
        /// Adds a separator in the path's own style unless the path is empty or already ends in a
        /// slash or ':'. "C:\dl" becomes "C:\dl\", "C:" stays "C:", and "/tmp/x" becomes "/tmp/x/".
        /// </summary>
        public bool HtsSetDownloadDir(string path)
        {
            e.DownloadDir = path;
            int i = path.Length;
            if (i > 0 && !IsSlash(path[i - 1]) && path[i - 1] != ':') e.DownloadDir += SlashStr(path);
            return true;
        }

        /// <summary>
        /// The prefix test is case-sensitive, so "HTTP:" does not count.
        /// </summary>
        public bool HtsIsHttpFile(string path)
        {
            if (path.StartsWith("http:")) return true;
            else if (path.StartsWith("https:")) return true;
            else return false;
        }

        /// <summary>
        /// Counts as local when the second character is ':' (a drive letter) or when any backslash
        /// appears. Forward-slash paths such as "/a/b" are not local.
        /// </summary>
        public bool HtsIsLocalFile(string path)
        {
            int i;
            int j;

            if (path.Length >= 2 && path[1] == ':') return true;

            j = path.Length;

            // check for slashes as Win32 does (instead of unix slashes)
            for (i = 0; i < j; i++)
                if (path[i] == '\\') return true;

            return false;
        }

        /// <summary>
        /// File names must match ignoring case. If either path has no directory part, the names
        /// alone decide, so "a\x.htm" and "X.HTM" match.
        /// </summary>
        internal bool IsSameFile(string path1, string path2)
        {
            string Dir1;
            string Dir2;
            string File1;
            string File2;

            SplitPath(path1, out Dir1, out File1);
            SplitPath(path2, out Dir2, out File2);

            if (String.Compare(File1, File2, true) != 0)
                return false;
            if (Dir1.Length == 0 || Dir2.Length == 0)
                return true;
            return String.Compare(Dir1, Dir2, true) == 0;
        }

        /// <summary>
        /// Splits after the last slash or ':', and the directory keeps that character. "C:\a\b.htm"
        /// gives "C:\a\" and "b.htm"; "C:b.htm" gives "C:" and "b.htm"; "b.htm" gives "" and
        /// "b.htm". Always returns true.
        /// </summary>
        internal bool SplitPath(string path, out string pDir, out string pFile)
        {
            int i;
            int j;

            pFile = pDir = "";

            j = path.Length;

            // search for file name
            for (i = j - 1; i >= 0; i--)
                if (IsSlash(path[i]) || path[i] == ':') break;

            if (i >= 0)
            {
                pDir = path;

                // idir = slash + 1
                pDir = path.Substring(0, i + 1);
                pFile = path.Substring(i + 1);
            }
            else
            {
                pFile = path;
                pDir = "";
            }

            return true;
        }

        /// <summary>
        /// Swaps CR LF with the two characters backslash and n, or back, in place. Both forms are
        /// two characters long, so the length never changes. After a swap at i, index i+1 holds 'n'
        /// or '\n', which cannot start another match.
        /// </summary>
        internal bool XlateCrLf(ref string str, bool CrLfToN)
        {
            if (False(str)) return true;

            int i;
            int j;
            char[] ch = str.ToCharArray();

            j = str.Length;
            if (j < 2) return true;
            for (i = 0; i < j - 1; i++)
            {
                if (CrLfToN && ch[i] == '\r' && ch[i + 1] == '\n')
                {
                    ch[i] = '\\';
                    ch[i + 1] = 'n';
                }
                if (!CrLfToN && ch[i] == '\\' && ch[i + 1] == 'n')
                {
                    ch[i] = '\r';
                    ch[i + 1] = '\n';
                }
            }

            str = new string(ch);

            return true;
        }

        /// <summary>
        /// Decodes "%XX" escapes into one char each, e.g. "a%20b" gives "a b". A '%' needs two
        /// characters after it, so a trailing "%2" is copied as is. Each escape becomes one char,
        /// and multi-byte sequences are not combined. Non-hex digits add 0, so "%zz" yields char 0.
        /// </summary>
        internal bool XlateHexChars(ref string str)
        {
            int i;
            int j;
            int k;
            char[] tmp = new char[str.Length * 2];

            if (False(str)) return true;

            k = str.Length;

            if (k == 0)
                return true;

            for (i = j = 0; i < k; i++, j++)
            {
                if (i + 2 < k && str[i] == '%')
                {
                    int val = HexStrToDec(str.Substring(i + 1, 2), 2);
                    tmp[j] = (char)val;
                    i += 2;
                }
                else
                    tmp[j] = str[i];
            }
            // j never exceeds the input length and tmp is twice that, so this terminator fits. It
            // is excluded by the length passed below.
            tmp[j] = '\0';
            str = new string(tmp, 0, j);

            return true;
        }

        /// <summary>
        /// Reads len characters right to left with weights 1, 16, 256 and so on: "1F" gives 16 + 15
        /// = 31. Characters that are not hex digits add nothing but still raise the weight, so "G1"
        /// gives 1.
        /// </summary>
        internal int HexStrToDec(string str, int len)
        {
            int val = 0;
            int mult = 1;

            str = str.ToUpper();

            for (int i = len - 1; i >= 0; i--)
            {
                int c = str[i];

                if (c >= '0' && c <= '9')
                    val += mult * (c - '0');

                if (c >= 'A' && c <= 'F')
                    val += mult * (c - 'A' + 10);

                mult *= 16;
            }

            return val;
        }

        public int HtsGetUsfList()
        {
            return e.UsfList;
        }

        /// <summary>
        /// The title lives on the top handle, so any frame sets the whole window's title. When
        /// True(title) fails, "" is stored.
        /// </summary>
        public bool HtsSetDocTitle(string title)
        {
            Htn HtnHdl = GetTopWindowPointer();
            if (True(title))
                HtnHdl.DocTitle = title;
            else
                HtnHdl.DocTitle = "";
            return true;
        }


        internal bool SetFrameTop(Htn e, Htn TopHtn)
        {
            e.TopHtn = TopHtn;
            return true;
        }

        internal bool SetFrameParent(Htn e, Htn PrntHtn)
        {
            e.FrmParentHtn = PrntHtn;
            return true;
        }

        /// <summary>
        /// Stored on the top handle, where GetWindowPointer reads it. When True(target) fails, ""
        /// is stored.
        /// </summary>
        public bool HtsSetTarget(string target)
        {
            Htn HtnHdl = GetTopWindowPointer();
            if (True(target))
                HtnHdl.TargetFrame = target;
            else
                HtnHdl.TargetFrame = "";
            return true;
        }

        public bool HtsGetTarget(out string target)
        {
            Htn HtnHdl = GetTopWindowPointer();
            target = HtnHdl.TargetFrame;
            return true;
        }

        /// <summary>
        /// Name and default target, unlike the target frame, are stored on this handle itself.
        /// </summary>
        public bool HtsSetFrameName(string name)
        {
            if (name != null)
                e.FrameName = name;
            else
                e.FrameName = "";
            return true;
        }

        public bool HtsSetDefaultTarget(string target)
        {
            if (True(target))
                e.DefTarget = target;
            else
                e.DefTarget = "";
            return true;
        }

        /// <summary>
        /// When htn is e's frame parent, e.frame itself is returned. Otherwise e's frame set is
        /// searched depth-first for a leaf frame holding htn, with null when there are no frames or
        /// no match.
        /// </summary>
        internal hc.ClsFrame GetFramePtr(Htn htn)
        {
            Htn top = e.FrmParentHtn;

            if (top == htn)
                return e.frame;

            if (e.frame.TotalFrames == 0) return null;

            return GetFramePtrII(e.frame, htn);
        }

        /// <summary>
        /// Nested frame sets are searched in child order, and the first match wins.
        /// </summary>
        internal hc.ClsFrame GetFramePtrII(hc.ClsFrame FrameSet, Htn htn)
        {
            if (FrameSet.TotalFrames == 0) return null;

            for (int i = 0; i < FrameSet.TotalFrames; i++)
            {
                hc.ClsFrame frame = FrameSet.child[i];
                if (frame.IsFrameSet)
                {
                    hc.ClsFrame fr = GetFramePtrII(frame, htn);
                    if (fr != null)
                        return fr;

                }
                else if (frame.htn == htn)
                    return frame;
            }

            return null;
        }

        /// <summary>
        /// Returns the directory of e.FileName without its trailing separator: "C:\a\b.htm" gives
        /// "C:\a", and a bare name gives "".
        /// </summary>
        public bool HtsGetCurPath(out string path)
        {
            int i;
            int j;

            path = e.FileName;
            j = path.Length;

            // search for file name
            for (i = j - 1; i >= 0; i--)
                if (IsSlash(path[i]) || path[i] == ':') break;

            if (i >= 0)
                path = path.Substring(0, i);
            else
                path = "";

            return true;
        }

        public bool HtsGetFrameName(out string name)
        {
            name = e.FrameName;
            hc.ClsFrame frame = GetFramePtr(e);

            if (frame != null && frame.name == name)
                frame.name = name;

            return true;
        }

        /// <summary>
        /// Stored on the top handle; GetWindowPointer falls back to it when no target frame
        /// matches.
        /// </summary>
        public bool HtsSetActiveWnd(Htn NewHtn)
        {
            Htn HtnHdl = GetTopWindowPointer();
            HtnHdl.ActiveHtn = NewHtn;
            return true;
        }

        public Htn HtsGetActiveWnd() // return active hif-tml handle
        {
            Htn HtnHdl = GetTopWindowPointer();
            return HtnHdl.ActiveHtn;
        }

        /// <summary>
        /// Searches only inside this handle's own frame set.
        /// </summary>
        public Htn HtsGetActiveWnd2(string name) // return new active hif-tml handle given frame name
        {
            return LocateFrameWin(e, e.frame, name);
        }

        /// <summary>
        /// Depth-first search for a frame named target, ignoring case. It descends into nested
        /// frame sets and also into framed documents loaded inside a frame (frame.htn.frame). It
        /// returns the first match's handle, which is null when that frame has none. The parameter
        /// e hides the class's handle here and is only passed along.
        /// </summary>
        internal Htn LocateFrameWin(Htn e, hc.ClsFrame FrameSet, string target)
        {
            if (FrameSet.TotalFrames == 0) return null;
            Htn TmpHtn;

            for (int i = 0; i < FrameSet.TotalFrames; i++)
            {
                hc.ClsFrame frame = FrameSet.child[i];
                if (frame.IsFrameSet)
                {
                    TmpHtn = LocateFrameWin(e, frame, target);
                    if (TmpHtn != null) return TmpHtn;
                    continue;
                }

                if (String.Compare(frame.name, target, true) == 0)
                    return frame.htn;

                if (frame.htn != null && frame.htn.frame.TotalFrames > 0)
                {
                    TmpHtn = LocateFrameWin(frame.htn, frame.htn.frame, target);
                    if (TmpHtn != null) return TmpHtn;
                }
            }

            return null;
        }

        internal bool SetTopHtn(Htn e, Htn TopPtr)
        {
            e.TopHtn = TopPtr;
            return true;
        }

        /// <summary>
        /// True only when htn is e's top handle and e actually holds frames.
        /// </summary>
        internal bool IsFrameTop(Htn htn)
        {
            return htn == e.TopHtn && e.frame.TotalFrames > 0;
        }

        public bool HtsInViewMode()
        {
            return e.InViewMode;
        }


        /// <summary>
        /// For a frame-set top, the result is true if any frame's editor is modified. Otherwise the
        /// editor's own modified flag is used, and false is returned when its fields cannot be
        /// read.
        /// </summary>
        public bool HtsModified() //check if the handle's content is modified
        {
            if (IsFrameTop(e)) return FrameModified(e.frame);

            CalvoTia.TE.tc.StrTerField fields;
            if (tern.GetTerFields(out fields)) return fields.modified;
            else return false;
        }

        internal bool FrameModified(hc.ClsFrame FrameSet)
        {
            CalvoTia.TE.tc.StrTerField fields;
            for (int i = 0; i < FrameSet.TotalFrames; i++)
            {
                hc.ClsFrame frame = FrameSet.child[i];
                if (frame.IsFrameSet)
                {
                    if (FrameModified(frame)) return true;
                }
                else if (frame.htn.tern.GetTerFields(out fields) && fields.modified) return true;
            }

            return false;
        }

        /// <summary>
        /// Records view mode. For a frame-set top, every frame gets ReadOnly while the top editor
        /// itself is always made read-only.
        /// </summary>
        public bool HtsSetReadOnly(bool ReadOnly) //Set Read only attribute
        {
            e.InViewMode = ReadOnly;

            if (IsFrameTop(e))
            {
                FrameSetReadOnly(e.frame, ReadOnly);
                return tern.TerSetReadOnly(true);
            }
            else
            {
                return tern.TerSetReadOnly(ReadOnly);
            }
        }

        /// <summary>
        /// Leaf frames are set directly. Nested frame sets go through the child handle's own
        /// FrameSetReadOnly, and a true result from it ends the loop early.
        /// </summary>
        public bool FrameSetReadOnly(hc.ClsFrame FrameSet, bool ReadOnly)
        {
            for (int i = 0; i < FrameSet.TotalFrames; i++)
            {
                hc.ClsFrame frame = FrameSet.child[i];
                if (frame.IsFrameSet)
                {
                    if (frame.htn.FrameSetReadOnly(frame, ReadOnly)) return true;
                }
                else
                    frame.htn.tern.TerSetReadOnly(ReadOnly);
            }

            return false;
        }


        /// <summary>
        /// Paragraph flags pack four 3-bit fields: list level at bit 0, list type at bit 3, header
        /// at bit 6 and misc at bit 9, each holding 0..7.
        /// </summary>
        internal int GetFlagListLevel(int flag)
        {
            int Offset = 0;
            int Length = 3;
            return GetParaFlag(flag, Offset, Length);
        }

        internal int GetFlagListType(int flag)
        {
            int Offset = 3;
            int Length = 3;
            return GetParaFlag(flag, Offset, Length);
        }

        internal int GetFlagHdr(int flag)
        {
            int Offset = 6;
            int Length = 3;
            return GetParaFlag(flag, Offset, Length);
        }

        internal int GetFlagMisc(int flag)
        {
            int Offset = 9;
            int Length = 3;
            return GetParaFlag(flag, Offset, Length);
        }

        internal bool SetFlagListLevel(ref int flag, int value)
        {
            int Offset = 0;
            int Length = 3;
            flag = SetParaFlag(flag, Offset, Length, value);

            return true;
        }

        internal bool SetFlagListType(ref int flag, int value)
        {
            int Offset = 3;
            int Length = 3;
            flag = SetParaFlag(flag, Offset, Length, value);

            return true;
        }

        internal bool SetFlagHdr(ref int flag, int value)
        {
            int Offset = 6;
            int Length = 3;
            flag = SetParaFlag(flag, Offset, Length, value);

            return true;
        }

        internal bool SetFlagMisc(ref int flag, int value)
        {
            int Offset = 9;
            int Length = 3;
            flag = SetParaFlag(flag, Offset, Length, value);

            return true;
        }

        /// <summary>
        /// Builds a mask of BitCount ones, shifts value into place and keeps only the field's bits.
        /// Example: offset 3, count 3 gives mask 0x38. Value 5 becomes 0x28, and flag 0x1FF becomes
        /// 0x1C7 | 0x28 = 0x1EF. Values too wide lose their high bits, so 9 stores as 1.
        /// </summary>
        internal int SetParaFlag(int flag, int BitOffset, int BitCount, int value)
        {
            int mask;
            int i;

            mask = 1;
            for (i = 1; i < BitCount; i++)
            {
                mask = mask * 2 + 1;
            }
            mask <<= BitOffset;

            value <<= BitOffset;
            value &= mask;
            flag &= ~mask;
            flag |= value;

            return flag;
        }

        /// <summary>
        /// Masks the field and shifts it down. 0x1EF at offset 3 with count 3 gives 0x28 &gt;&gt; 3
        /// = 5.
        /// </summary>
        internal int GetParaFlag(int flag, int BitOffset, int BitCount)
        {
            int mask;
            int i;
            int value;

            mask = 1;
            for (i = 1; i < BitCount; i++)
            {
                mask = mask * 2 + 1;
            }
            mask <<= BitOffset;

            value = flag & mask;
            return value >> BitOffset;
        }

        internal int strcmpi(string str1, string str2)
        {
            return String.Compare(str1, str2, true);
        }

        /// <summary>
        /// Joins the arguments with single spaces, writing "null object" for nulls. OurPrintf and
        /// StcPrintf send to the trace window, and LogPrintf appends to the log file.
        /// </summary>
        public bool OurPrintf(params object[] msg)
        {
            string buf = "";
            foreach (Object o in msg)
            {
                if (buf.Length > 0) buf += " ";
                if (o != null) buf += o.ToString();
                else buf += "null object";
            }
            return OurPrintf(buf, false);
        }

        public bool LogPrintf(params object[] msg)
        {
            string buf = "";
            foreach (Object o in msg)
            {
                if (buf.Length > 0) buf += " ";
                if (o != null) buf += o.ToString();
                else buf += "null object";
            }
            return OurPrintf(buf, true);
        }

        public static bool StcPrintf(params object[] msg)
        {
            string buf = "";
            foreach (Object o in msg)
            {
                if (buf.Length > 0) buf += " ";
                if (o != null) buf += o.ToString();
                else buf += "null object";
            }
            return OurPrintf(buf, false);
        }

        /// <summary>
        /// With LogIt, appends a timestamped line to a fixed log file in ASCII, returning false
        /// only when the file cannot be opened. Otherwise it finds a window of class "DBWin" and a
        /// related window from GetWindow, then sends the text as three messages. Without such a
        /// window nothing is sent, but true is still returned.
        /// </summary>
        static private unsafe bool OurPrintf(object msg, bool LogIt)
        {
            string buf;
            IntPtr w;
            string LogFileName = @"c:\temp\ter.log";

            buf = msg.ToString();

            // log to file
            if (LogIt)
            {
                StreamWriter log = null;
                try
                {
                    log = new StreamWriter(LogFileName, true, System.Text.Encoding.ASCII);
                }
                catch (Exception)
                {
                    return false;
                }
                DateTime now = System.DateTime.Now;
                string nowTime = now.ToString();
                log.Write(nowTime);
                log.Write(" --> ");
                log.WriteLine(buf);
                log.Close();
                return true;
            }


            // verify trace window open
            if ((IntPtr)0 != (w = COp.Win32.FindWindow("DBWin", null)))
            {
                // verify a trace app that will accept our messages
                if ((IntPtr)0 != (w = COp.Win32.GetWindow(w, 5)))
                {
                    bool newline = false;
                    int slen = buf.Length;
                    int i;
                    // i stops at the first control character or at the end. Example: "hello" gives
                    // i=5, so CR LF is appended to the text. When i is 32 or more, CR LF is sent
                    // afterwards as a separate message instead.
                    for (i = 0; i < slen; i++) if (buf[i] < ' ') break;
                    if (i >= 32) newline = true;
                    if (!newline) buf += "\r\n";

                    COp.Win32.SendMessage(w, 177, (IntPtr)32767, (IntPtr)32767);
                    COp.Win32.SendMessage(w, 194, (IntPtr)0, buf);
                    COp.Win32.SendMessage(w, 183, (IntPtr)0, (IntPtr)0);

                    if (newline)
                    {
                        buf = "\r\n";
                        COp.Win32.SendMessage(w, 177, (IntPtr)32767, (IntPtr)32767);
                        COp.Win32.SendMessage(w, 194, (IntPtr)0, buf);
                        COp.Win32.SendMessage(w, 183, (IntPtr)0, (IntPtr)0);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Acts only when hc.eval is set, and InDrawEval blocks re-entry while the box is up.
        /// Before expiry the counter in hc is shared by all handles, and the message appears only
        /// on every sixth call before the counter restarts at 0. After expiry the message appears
        /// on every call and false is returned.
        /// </summary>
        internal bool DrawEval()
        {
            if (!hc.eval) return true;
            if (e.InDrawEval) return true;

            if (!hc.expired)
            {
                // reset counter mecause none are active, we start over
                hc.EvalCounter++;
                if (hc.EvalCounter < 6) return true;
                hc.EvalCounter = 0;
            }

            e.InDrawEval = true;

            string buf = "";
            buf += "License key not set! HTML Add-on (v15) is now running in the demo mode.\n\n";
            buf += "Please visit our web site: www.acme.example to purchase the product.\n";
            buf += "\n";
            buf += "If you have already purchased a license for this product, please set the license \n";
            buf += "using the HtsSetLicenseKey method.  Your license key is available in a \n";
            buf += "distribution file called key.txt.";
            buf += "\n";
            buf += "\n";
            buf += "\n";
            buf += "Thank you.";
            ShowMessage(buf, hc.expired ? "Evaluation Session Expired!" : "Evaluation Message", MessageBoxButtons.OK);

            e.InDrawEval = false;

            return !hc.expired;
        }

        /// <summary>
        /// Gives focus back to the editor only when it had focus before the box opened.
        /// </summary>
        internal DialogResult ShowMessage(string msg1, string msg2, MessageBoxButtons buttons)
        {
            bool flag = tern.Focused;
            DialogResult hApp = MessageBox.Show(msg1, msg2, buttons);
            if (flag) tern.Focus();
            return hApp;
        }

        /// <summary>
        /// Records code in LastError and always returns false, so callers can return its result
        /// directly.
        /// </summary>
        internal bool PrintError(string desc, int code)
        {
            e.LastError = code;
            ShowMessage(desc, "Error", MessageBoxButtons.OK);
            return false;
        }

        /// <summary>
        /// User tags are type 5 entries in e's tag table. The first tag with this id is cleared,
        /// then str is stored unless empty. An empty string only removes the tag.
        /// </summary>
        public bool HtsSetUserTag(int id, string str)
        {
            int i;

            // reset tag
            for (i = 0; i < e.TotalTags; i++)
                if (e.TagTbl[i].type == 5 && e.TagTbl[i].id == id)
                    break;
            if (i < e.TotalTags)
                ResetOneTag(i);

            if (False(str) || str.Length == 0)
                return true;

            return (SaveTag(5, id, str) >= 0);
        }

        public bool HtsGetUserTag(int id, out string str)
        {
            int int1, int2;
            string str2;
            int ret;

            ret = HtsGetTagData(5, id, 0, out int1, out int2, out str, out str2);

            return ret >= 0;
        }

        /// <summary>
        /// Finds the first entry at or after start with matching type and id, returning its index
        /// so a caller can pass index+1 to continue. With no match it returns -1 with zeroed and
        /// empty outputs. Null data comes back as "".
        /// </summary>
        public int HtsGetTagData(int type, int id, int start, out int int1, out int int2, out string str1, out string str2)
        {
            int i;

            int1 = int2 = 0;
            str1 = str2 = "";

            // search for tag
            for (i = start; i < e.TotalTags; i++)
                if (e.TagTbl[i].type == type && e.TagTbl[i].id == id)
                    break;

            if (i == e.TotalTags) return -1;

            int1 = e.TagTbl[i].int1;
            int2 = e.TagTbl[i].int2;
            if (True(e.TagTbl[i].data1))
                str1 = e.TagTbl[i].data1;
            else
                str1 = "";
            if (True(e.TagTbl[i].data2))
                str2 = e.TagTbl[i].data2;
            else
                str2 = "";

            return i;
        }


        // get space in a free tag else reallocate tag arr
        internal int SaveTag(int type, int id, string data1)
        {
            // Reuses the first slot whose type is 0, else appends. data2 is cleared and the slot
            // index is returned.
            int i;

            // look for an unused slot
            for (i = 0; i < e.TotalTags; i++)
                if (e.TagTbl[i].type == 0)
                    break;

            // look for an unused slot and allocate more space if necessary
            if (i == e.TotalTags)
            {
                // The table is created with 50 ClsTag objects on first use, then grown by 50
                // through ReAlloc.
                if (e.TotalTags >= e.MaxTags)
                {
                    if (e.MaxTags == 0)
                    {
                        e.TagTbl = new hc.ClsTag[50];
                        for (int k = 0; k < 50; k++) e.TagTbl[k] = new hc.ClsTag();
                        e.MaxTags = 50;
                    }
                    else
                    {
                        e.TagTbl = ReAlloc(e.TagTbl, e.MaxTags + 50);
                        e.MaxTags += 50;
                    }
                }

                if (e.MaxTags > e.TotalTags) e.TotalTags++;
            }

            // Appending only happens when the growth above left capacity, which makes i a valid
            // slot; -1 is returned otherwise.
            if (i == e.TotalTags) return -1;

            e.TagTbl[i].type = type;
            e.TagTbl[i].id = id;
            e.TagTbl[i].data1 = data1;
            e.TagTbl[i].data2 = null;

            return i;
        }

        /// <summary>
        /// Clears every tag and drops the array, so the next SaveTag starts again with 50 slots.
        /// </summary>
        internal bool ResetTags()
        {
            for (int i = 0; i < e.TotalTags; i++)
                ResetOneTag(i);
            e.TagTbl = null;
            e.TotalTags = e.MaxTags = 0;

            return true;
        }

        /// <summary>
        /// Type 0 marks a free slot that SaveTag will reuse. Clearing an already free slot does
        /// nothing.
        /// </summary>
        internal bool ResetOneTag(int tag)
        {
            if (e.TagTbl[tag].type == 0)
                return true;
            e.TagTbl[tag].data1 = e.TagTbl[tag].data2 = null;
            e.TagTbl[tag].type = 0;
            return true;
        }
    }
}
