/*
 * Reads a tag's inline style into the current html group, and opens and closes table levels while
 * the html is parsed. Font settings and colors go into html.group[html.GroupLevel]. The font stack
 * and the table stack save and restore that state in matching pairs: PushFontStack with
 * PopFontStack, and PushTableStack with PopTableStack. A div becomes a one-cell table through
 * BeginTableForDiv and is closed by TerminateTableForDiv. TerminateTable and CloseTableRow close
 * real tables by sending cell and row markers and applying outline borders. Every method works on
 * the table returned by GetTablePtr for the current html.TableLevel and shares e.TempString as
 * scratch space, so each value read into it must be used before the next extraction overwrites it.
 */
using System;
using System.Drawing;

namespace CalvoTia
{
    namespace HT
    {
        using static hc;

        internal partial class CIn : COp
        {
            /// <summary>
            /// Passes UseOnlyAvailableFont as false, so a family name from the "font" shorthand is
            /// taken whether or not the font is available, unless group.font equals 12.
            /// </summary>
            internal bool ReadFontStyles(ClsHtml html)
            {
                return ReadFontStyles2(html, false);
            }

            // Read font attributes immediately after open tag
            internal bool ReadFontStyles2(ClsHtml html, bool UseOnlyAvailableFont)
            {
                string ArgsStr;
                // Every setting read below is written to the group at the current nesting level.
                ClsHtmlGroup group = html.group[html.GroupLevel];

                // When the tag has no style attribute, nothing changes and the method still
                // returns true.
                if (ExtractHtmlAttrib(html.CtrlArgs, "style", out ArgsStr))
                {
                    if (ExtractSpanStyleAttrib(ArgsStr, "color", out e.TempString))
                    {
                        group.TextColor = ExtractColor(e.TempString);
                    }
                    else
                    {
                        // With no color property, TextColor takes the style-sheet color only when
                        // bit 256 of StyPropUsed is set; otherwise it keeps its current value.
                        if (True(group.StyPropUsed & 256))
                            group.TextColor = group.StyColor;
                    }

                    int i;
                    // Background properties are read only for span and font tags, matched without
                    // regard to case.
                    if ((strcmpi(html.CurWord, "span") == 0) ||
                        (strcmpi(html.CurWord, "font") == 0))
                    {
                        // The "background" shorthand is tried before "background-color". A value
                        // containing "transparent" or "url" leaves TextBkColor unchanged.
                        // Otherwise only the text before the first space is used, e.g. "#ff0000
                        // none" gives "#ff0000"; a space at index 0 is not cut, because the test
                        // needs i > 0.
                        if (ExtractSpanStyleAttrib(ArgsStr, "background", out e.TempString))
                        {
                            if (((e.TempString.IndexOf("transparent")) < 0) &&
                                ((e.TempString.IndexOf("url")) < 0))
                            {
                                if ((i = e.TempString.IndexOf(' ')) > 0)
                                    e.TempString = e.TempString.Substring(0, i);
                                group.TextBkColor = ExtractColor(e.TempString);
                            }
                        }
                        else if (ExtractSpanStyleAttrib(ArgsStr, "background-color", out e.TempString))
                        {
                            // Unlike the shorthand test above, this is a whole-value,
                            // case-insensitive compare, so only exactly "transparent" is skipped.
                            if (strcmpi(e.TempString, "transparent") != 0)
                                group.TextBkColor = ExtractColor(e.TempString);
                        }
                        else
                        {
                            // The style-sheet background color is used only when bit 512 of
                            // StyPropUsed is set.
                            if (True(group.StyPropUsed & 512))
                                group.TextBkColor = group.StyBkColor;
                        }
                    }

                    if (ExtractSpanStyleAttrib(ArgsStr, "font-family", out e.TempString))
                    {
                        // Family names are cut to 31 characters; the "font" shorthand below
                        // applies the same limit.
                        if (e.TempString.Length > 31)
                            e.TempString = e.TempString.Substring(0, 31);
                        group.FontFace = e.TempString;
                    }

                    int FontSizeUnit;

                    if (ExtractSpanStyleAttrib(ArgsStr, "font-size", out e.TempString))
                    {
                        // FontSizeUnit first holds the length of the value; in the percent branch
                        // it is reused to hold the parsed number.
                        FontSizeUnit = e.TempString.Length;
                        // Each unit test needs more than two characters, so a bare "pt" falls
                        // through. Example: "12pt" is cut to "12", giving PointSize 12.
                        if ((FontSizeUnit > 2) && OurCmp(e.TempString.Substring(FontSizeUnit - 2), "pt"))
                        {   // Change to points
                            e.TempString = e.TempString.Substring(0, FontSizeUnit - 2);
                            group.PointSize = ToInt(e.TempString);
                        }
                        else if ((FontSizeUnit > 2) && OurCmp(e.TempString.Substring(FontSizeUnit - 2), "px"))
                        {   // Change px to points
                            e.TempString = e.TempString.Substring(0, FontSizeUnit - 2);
                            // Pixels become points as px * 72 / ScrResY, using the screen's
                            // vertical resolution. At 96 dpi, "16px" gives 16 * 72 / 96 = 12.
                            group.PointSize = MulDiv(ToInt(e.TempString), 72, e.ScrResY);
                        }
                        else if ((FontSizeUnit > 2) && OurCmp(e.TempString.Substring(FontSizeUnit - 2), "em"))
                        {   //  this many times default font size
                            // An em size is relative to the parent group's PointSize. It falls
                            // back to HtsFont[0] at level 0 or when the parent's size is 0.
                            // Example: "1.5em" with a parent of 10 gives 15; the int cast drops
                            // any fraction.
                            int OldDefSize = (html.GroupLevel > 0) ?
                                html.group[html.GroupLevel - 1].PointSize : 0;
                            if (OldDefSize == 0) OldDefSize = e.HtsFont[0].PointSize;
                            e.TempString = e.TempString.Substring(0, FontSizeUnit - 2);
                            group.PointSize = ((int)(OldDefSize * ToDouble(e.TempString)));
                        }
                        else if ((FontSizeUnit > 0) && OurCmp(e.TempString.Substring(FontSizeUnit - 1), "%"))
                        {   // Percent of default font size
                            // A percent size is relative to the outermost group, group[0], not the
                            // parent, with HtsFont[0] as the fallback. Example: "150%" of 10 gives
                            // 10 * 150 / 100 = 15.
                            int OldDefSize = (html.group[0].PointSize > 0) ?
                                html.group[0].PointSize : e.HtsFont[0].PointSize;
                            e.TempString = e.TempString.Substring(0, FontSizeUnit - 1);
                            FontSizeUnit = ToInt(e.TempString);
                            group.PointSize = MulDiv(OldDefSize, FontSizeUnit, 100);
                        }
                        else if (OurCmp(e.TempString, "xx-large"))
                            group.PointSize = e.HtsFont[0].PointSize + 10;
                        else if (OurCmp(e.TempString, "x-large"))
                            group.PointSize = e.HtsFont[0].PointSize + 7;
                        else if (OurCmp(e.TempString, "large"))
                            group.PointSize = e.HtsFont[0].PointSize + 4;
                        else if (OurCmp(e.TempString, "medium"))
                            group.PointSize = e.HtsFont[0].PointSize;
                        else if (OurCmp(e.TempString, "small"))
                            group.PointSize = e.HtsFont[0].PointSize - 2;
                        else if (OurCmp(e.TempString, "x-small"))
                            group.PointSize = e.HtsFont[0].PointSize - 3;
                        else if (OurCmp(e.TempString, "xx-small"))
                            group.PointSize = e.HtsFont[0].PointSize - 4;

                        // FontSize is cleared whenever a font-size property is present, even when
                        // no case above changed PointSize.
                        group.FontSize = 0;  // Keep this!!!
                    }

                    if (ExtractSpanStyleAttrib(ArgsStr, "text-decoration", out e.TempString))
                    {
                        // text-decoration only adds bits: underline sets 1 and line-through sets
                        // 8. A value such as "none" clears nothing.
                        if (!((e.TempString.IndexOf("underline")) < 0)) group.style |= 1;
                        if (!((e.TempString.IndexOf("line-through")) < 0)) group.style |= 8;
                    }

                    if (ExtractSpanStyleAttrib(ArgsStr, "font-weight", out e.TempString))
                    {
                        // Any value containing "bold", including "bolder", sets bit 2, and exactly
                        // "normal" clears it. Numeric weights such as "700" leave the bit
                        // unchanged.
                        if (!((e.TempString.IndexOf("bold")) < 0))
                            group.style |= 2;
                        else if (strcmpi(e.TempString, "normal") == 0)
                            ResetUintFlag(ref group.style, 2);
                    }

                    if (ExtractSpanStyleAttrib(ArgsStr, "font-style", out e.TempString))
                    {
                        // Only adds the italic bit 4; "normal" does not clear it.
                        if (!((e.TempString.IndexOf("italic")) < 0)) group.style |= 4;
                    }

                    if (ExtractSpanStyleAttrib(ArgsStr, "vertical-align", out e.TempString))
                    {
                        // "super" is tested first, so a value containing both words sets only bit
                        // 16; "sub" sets bit 32.
                        if (!((e.TempString.IndexOf("super")) < 0))
                            group.style |= 16;
                        else if (!((e.TempString.IndexOf("sub")) < 0))
                            group.style |= 32;
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "text-transform", out e.TempString))
                    {   // Allow override of uppercase
                        // "uppercase" sets bit 65536, and any other value, such as "none" or
                        // "lowercase", clears it.
                        if (!((e.TempString.IndexOf("uppercase")) < 0))
                            group.style |= 65536;
                        else
                            ResetUintFlag(ref group.style, 65536);
                    }

                    // The "font" shorthand is read after the separate properties and scans for the
                    // same keywords as substrings, so it can add style bits but never removes
                    // them.
                    if (ExtractSpanStyleAttrib(ArgsStr, "font", out e.TempString))
                    {
                        if (!((e.TempString.IndexOf("underline")) < 0)) group.style |= 1;
                        if (!((e.TempString.IndexOf("line-through")) < 0)) group.style |= 8;
                        if (!((e.TempString.IndexOf("bold")) < 0)) group.style |= 2;
                        if (!((e.TempString.IndexOf("italic")) < 0)) group.style |= 4;
                        if (!((e.TempString.IndexOf("super")) < 0))
                            group.style |= 16;
                        else if (!((e.TempString.IndexOf("sub")) < 0))
                            group.style |= 32;

                        string TempStr;
                        char sepChar;
                        int Quote;
                        // Only sizes in pt are parsed from the shorthand. The loop walks back from
                        // the first "pt" over digits and dots. Example: "bold 10.5pt Arial" leaves
                        // "bold 10.5", stops at the space at index 4, keeps "10.5" and sets
                        // PointSize to 10. If every character is a digit or a dot, Quote ends at
                        // -1 and the whole prefix is kept.
                        if ((e.TempString.IndexOf("pt")) >= 0)
                        {
                            TempStr = e.TempString;
                            Quote = TempStr.IndexOf("pt");
                            TempStr = TempStr.Substring(0, Quote);
                            FontSizeUnit = TempStr.Length;
                            if (FontSizeUnit > 0)
                            {
                                for (Quote = (FontSizeUnit - 1); Quote >= 0; Quote--)
                                {
                                    if (((TempStr[Quote] < '0') || (TempStr[Quote] > '9'))
                                        && (TempStr[Quote] != '.'))
                                        break;
                                }
                                TempStr = TempStr.Substring(Quote + 1);
                                group.PointSize = ((int)ToDouble(TempStr));
                            }
                        }
                        else if ((e.TempString.IndexOf("x-large")) >= 0)
                            group.PointSize = e.HtsFont[0].PointSize + 10;
                        else if ((e.TempString.IndexOf("large")) >= 0)
                            group.PointSize = e.HtsFont[0].PointSize + 4;
                        else if ((e.TempString.IndexOf("small")) >= 0)
                            group.PointSize = e.HtsFont[0].PointSize - 2;

                        // As with font-size, FontSize is cleared whenever the shorthand is
                        // present.
                        group.FontSize = 0; // Keep this!!!
                        // The family is taken from the first quoted run, using double quotes first
                        // and then single quotes. Example: 12pt "Times New Roman", serif gives
                        // Times New Roman. Without a closing quote, the rest of the string is
                        // used; an unquoted family is never taken.
                        sepChar = '"';
                        Quote = e.TempString.IndexOf(sepChar);
                        if (Quote < 0)
                        {
                            sepChar = '\'';
                            Quote = e.TempString.IndexOf(sepChar);
                        }
                        if (Quote >= 0)
                        {
                            Quote++;
                            TempStr = e.TempString.Substring(Quote);
                            Quote = TempStr.IndexOf(sepChar);
                            if (Quote < 0) Quote = TempStr.Length;
                            TempStr = TempStr.Substring(0, Quote);
                            if (TempStr.Length > 31)
                                TempStr = TempStr.Substring(0, 31);
                            // When availability checking is on, FontFace is replaced only if
                            // tern.TerIsAvailableFont accepts the name; group.font equal to 12
                            // forces the check on.
                            if (group.font == 12) UseOnlyAvailableFont = true;
                            if (!UseOnlyAvailableFont || tern.TerIsAvailableFont(TempStr))
                                group.FontFace = TempStr;
                        }
                    }
                    // On font and span tags, a bottom border with a positive width from
                    // ExtractBorderWidth sets the underline bit 1.
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-bottom", out e.TempString))
                    {   // Underline font or span
                        if ((strcmpi(html.CurWord, "font") == 0) ||
                            (strcmpi(html.CurWord, "span") == 0))
                        {
                            int Width;
                            Width = ExtractBorderWidth(html, e.TempString);
                            if (Width > 0)
                                group.style |= 1;
                        }
                    }
                }

                // Always returns true, so callers cannot tell whether any property was recognized.
                return true;
            }

            internal bool ExpandFields()
            {
                int i;

                // The first call allocates 200 fields plus one extra slot (indices 0 to 200); each
                // later call adds 50.
                if (e.MaxFields == 0)
                {
                    e.MaxFields = 200;
                    e.InField = new ClsField[e.MaxFields + 1];
                    // Every slot gets an initialized ClsField, so no entry in the new array is
                    // null.
                    for (i = 0; i < (e.MaxFields + 1); i++)
                        e.InField[i] = new ClsField().init();
                }
                else
                {
                    int OldMax = e.MaxFields;
                    e.MaxFields += 50;
                    // After growing, for example from 200 to 250, the array holds 251 entries, and
                    // slots 200 through 250 each get a fresh ClsField.
                    e.InField = ReAlloc(e.InField, e.MaxFields + 1);
                    for (i = OldMax; i < (e.MaxFields + 1); i++)
                        e.InField[i] = new ClsField().init();
                }

                return true;
            }

            internal bool ExpandForms()
            {
                int i;

                // Expands form list 50 at a time

                if (e.MaxForms == 0)
                {
                    // The first call allocates 100 forms plus one extra slot; later calls grow the
                    // list as ExpandFields does.
                    e.MaxForms = 100;
                    e.form = new ClsForm[e.MaxForms + 1];
                    for (i = 0; i < (e.MaxForms + 1); i++) e.form[i] = new ClsForm().init();
                }
                else
                {
                    int OldMax = e.MaxForms;
                    e.MaxForms += 50;
                    // Example: growing from 100 to 150 gives 151 entries, and slots 100 through
                    // 150 get fresh ClsForm objects.
                    e.form = ReAlloc(e.form, e.MaxForms + 1);
                    for (i = OldMax; i < (e.MaxForms + 1); i++) e.form[i] = new ClsForm().init();
                }

                return true;
            }

            internal bool PushFontStack(ClsHtml html)
            {
                int StackPos;
                ClsHtmlGroup group;
                StrStackFont[] StackFont = html.StackFont;

                group = html.group[html.GroupLevel];

                // The counter is raised before the bounds check. A push beyond slot 99 stores
                // nothing but still counts, which keeps later pops matched with pushes.
                html.LastStackFont++;
                StackPos = html.LastStackFont;
                if ((StackPos >= 0) && (StackPos < 100))
                {
                    StackFont[StackPos].FontFace = group.FontFace;
                    StackFont[StackPos].FontSize = group.FontSize;
                    StackFont[StackPos].PointSize = group.PointSize;
                    StackFont[StackPos].TextColor = group.TextColor;
                    StackFont[StackPos].TextBkColor = group.TextBkColor;
                    StackFont[StackPos].style = group.style;
                    // The level at push time is saved so that PopFontStack knows the lowest group
                    // to restore.
                    StackFont[StackPos].GroupLevel = html.GroupLevel;
                }
                return true;
            }

            internal bool PopFontStack(ClsHtml html)
            {
                int i, StackPos, TopFontLevel, CurGrp;
                ClsHtmlGroup group;
                StrStackFont[] StackFont = html.StackFont;

                // Popping an empty stack, where LastStackFont is below 0, does nothing.
                if (html.LastStackFont < 0) return true;

                StackPos = html.LastStackFont;
                if ((StackPos >= 0) && (StackPos < 100))
                {
                    CurGrp = html.GroupLevel;
                    // The saved font is copied into every group from the saved level up to the
                    // current one, with the saved level clamped to between 0 and CurGrp. Example:
                    // saved at level 2 and popped at level 4, groups 2, 3 and 4 all get the saved
                    // values.
                    TopFontLevel = StackFont[StackPos].GroupLevel;
                    if (TopFontLevel < 0) TopFontLevel = 0;
                    if (TopFontLevel > CurGrp) TopFontLevel = CurGrp;
                    for (i = TopFontLevel; i <= CurGrp; i++)
                    {
                        group = html.group[i];
                        group.FontFace = StackFont[StackPos].FontFace;
                        group.FontSize = StackFont[StackPos].FontSize;
                        group.PointSize = StackFont[StackPos].PointSize;
                        group.TextColor = StackFont[StackPos].TextColor;
                        group.TextBkColor = StackFont[StackPos].TextBkColor;
                        group.style = StackFont[StackPos].style;
                    }
                }
                // The counter drops even when the slot was out of range, matching the
                // unconditional increment in PushFontStack.
                html.LastStackFont--;

                return true;
            }

            internal bool BeginTableForDiv(ClsHtml html)
            {
                ClsHtmlTable OldPtr = null, ptable;
                string ArgsStr;
                int group = html.GroupLevel;
                ClsHtmlGroup[] groups = html.group;

                bool ValOut = false;

                // The enclosing table is captured before the level changes; it is used below as a
                // background-color fallback.
                if (html.InTable) OldPtr = GetTablePtr(html);
                // A nested div goes one table level deeper, while a div outside any table starts
                // at level 0.
                if (html.InTable)
                    html.TableLevel++;
                else
                    html.TableLevel = 0;
                // This call comes after the level change, so ptable is the table for the new
                // level, which is then reset field by field.
                ptable = GetTablePtr(html);
                html.InTable = true;
                html.TableFound = true;
                ptable.RowSpan = 1;
                ptable.ColSpan = 1;
                ptable.CellId = 0;
                ptable.NewRow = true;
                ptable.InCell = false;
                ptable.TotalCols = 0;
                ptable.CurCol = 0;
                ptable.TableAlign = 0;
                ptable.rtl = false;
                ptable.tbl.CellWidth = 0;
                ptable.RowHeight = 0;
                ptable.tbl.CellBotWidth = ptable.tbl.CellTopWidth =
                    ptable.tbl.CellRightWidth = ptable.tbl.CellLeftWidth = 0;
                ptable.TableBorderWidth = 0;
                ptable.SaveCaption = false;
                ptable.pCapFirst = ptable.pCapLast = null;

                ptable.tbl.CellMargin = -1;
                ptable.tbl.CellBackColor = TE.tc.CLR_WHITE;
                ptable.tbl.CellAlign = 0;
                // RowIndent must be read before the group's LeftIndent is zeroed a few lines
                // below.
                ptable.RowIndent = groups[group].LeftIndent;
                ptable.tbl.OrigCellSpacing = 0;
                ptable.tbl.cellspacing = 0;
                ptable.tbl.cellpadding = 0;
                ptable.tbl.CellVertAlign = 0;
                ptable.StyId = groups[group].StyId;
                ptable.TotalGrpCols = 0;
                ptable.col = null;   // This frees all col.GroupId memory
                ptable.TblPictId = 0;
                ptable.rules = 0;
                ptable.tframe = 0;
                ptable.LayoutFixed = false;

                // The group's font, colors and indents go back to defaults, so the div's content
                // starts clean before SetStyleInfo and the attribute reads.
                groups[group].font = 0;
                groups[group].style = 0;
                groups[group].FontFace = "";
                groups[group].FontSize = 0;
                groups[group].PointSize = 0;
                groups[group].TextColor = TE.tc.CLR_BLACK;
                groups[group].expand = 0;
                groups[group].FirstIndent = groups[group].RightIndent =
                    groups[group].LeftIndent = 0;
                ResetUintFlag(ref groups[group].ParaFlags, 65776);

                // SetStyleInfo runs after the reset and before the StyPropUsed, width, height and
                // sty checks that follow.
                SetStyleInfo(html, group);

                // A WIDTH attribute takes precedence over the style-sheet width (bit 131072). A
                // "width" inside the style attribute, read later, overrides both.
                if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out e.TempString))
                {
                    ptable.TableWidth = SizeToTwips(e.TempString, true, true, ref ValOut);
                }
                else
                {
                    if (True(groups[group].StyPropUsed & 131072))
                        ptable.TableWidth = groups[group].width;
                    else
                        ptable.TableWidth = 0;
                }

                if (ExtractHtmlAttrib(html.CtrlArgs, "height", out e.TempString))
                {
                    ptable.RowHeight = SizeToTwips(e.TempString, true, true, ref ValOut);
                }
                else
                {
                    // Without a height attribute, RowHeight is taken from the group's style sheet
                    // height when bit 262144 is set.
                    if (True(groups[group].StyPropUsed & 262144))
                        ptable.RowHeight = groups[group].height;
                    else
                        ptable.RowHeight = 0;
                }

                // dir="rtl" sets ParaFlow to 2; any other dir value leaves it unchanged. Without a
                // dir attribute, a style-sheet flow of 2 is copied.
                if (ExtractHtmlAttrib(html.CtrlArgs, "dir", out e.TempString))
                {
                    if (strcmpi(e.TempString, "rtl") == 0)
                        groups[group].ParaFlow = 2;
                }
                else
                    if (groups[group].sty.flow == 2)
                        groups[group].ParaFlow = 2;

                groups[group].FirstIndent = 0;
                if (groups[group].font == 9)
                {   // We have a table with indent
                    ptable.RowIndent = WM_MBUTTONUP;
                    groups[group].font = 0;
                    SetFlagMisc(ref groups[group].AuxFlags, 0);
                    groups[group].LeftIndent = 0;
                }

                // Background precedence: the bgcolor attribute, then the style-sheet color (bit
                // 512), then the enclosing table's cell color, then the window background if one
                // was set, then white. A white bgcolor is stored as CLR_WHITE_FORCE.
                if (ExtractHtmlAttrib(html.CtrlArgs, "bgcolor", out e.TempString))
                {
                    ptable.tbl.CellBackColor = ExtractColor(e.TempString);
                    if (ptable.tbl.CellBackColor == hc.CLR_WHITE)
                        ptable.tbl.CellBackColor = TE.tc.CLR_WHITE_FORCE;
                }
                else if (True(groups[group].StyPropUsed & 512))
                    ptable.tbl.CellBackColor = groups[group].StyBkColor;
                else if (OldPtr != null)
                    ptable.tbl.CellBackColor = OldPtr.cell.CellBackColor;
                else
                {
                    if (e.BkColorSet)
                        ptable.tbl.CellBackColor = e.NewWinBkColor;
                    else
                        ptable.tbl.CellBackColor = TE.tc.CLR_WHITE;
                }

                // A background image from either attribute is inserted as a picture, and its id is
                // kept in TblPictId.
                if (ExtractHtmlAttrib(html.CtrlArgs, "background", out e.TempString) ||
                    ExtractHtmlAttrib(html.CtrlArgs, "background-image", out e.TempString))
                {
                    string pict = e.TempString;
                    ptable.TblPictId = InsertHtmlPict(pict, 0);
                }

                else if (True(groups[group].StyPropUsed & 512))
                    ptable.tbl.CellBackColor = groups[group].StyBkColor;

                // bordercolor sets the table color and all four cell side colors at once; without
                // it the table color is CLR_AUTO.
                if (ExtractHtmlAttrib(html.CtrlArgs, "bordercolor", out e.TempString))
                {
                    ptable.TableBorderColor = ExtractColor(e.TempString);
                    ptable.tbl.CellLeftColor = ptable.TableBorderColor;
                    ptable.tbl.CellRightColor = ptable.TableBorderColor;
                    ptable.tbl.CellTopColor = ptable.TableBorderColor;
                    ptable.tbl.CellBotColor = ptable.TableBorderColor;
                }
                else
                    ptable.TableBorderColor = hc.CLR_AUTO;

                // The style attribute is read after the plain attributes, so its values override
                // them.
                if (ExtractHtmlAttrib(html.CtrlArgs, "style", out ArgsStr))
                {
                    int i;

                    // "transparent" keeps the earlier color, but whatever color results is still
                    // converted to CLR_WHITE_FORCE if it is white.
                    if (ExtractSpanStyleAttrib(ArgsStr, "background-color", out e.TempString))
                    {
                        if (strcmpi(e.TempString, "transparent") != 0)
                            ptable.tbl.CellBackColor = ExtractColor(e.TempString);
                        if (IsSameColor(ptable.tbl.CellBackColor, TE.tc.CLR_WHITE))
                            ptable.tbl.CellBackColor = TE.tc.CLR_WHITE_FORCE;
                    }
                    // Follows the same first-token rule as in ReadFontStyles2. Because it is read
                    // after background-color, it wins when both are present.
                    if (ExtractSpanStyleAttrib(ArgsStr, "background", out e.TempString))
                    {
                        if (((e.TempString.IndexOf("transparent")) < 0) &&
                            ((e.TempString.IndexOf("url")) < 0))
                        {
                            if ((i = e.TempString.IndexOf(' ')) > 0)
                                e.TempString = e.TempString.Substring(0, i);
                            ptable.tbl.CellBackColor = ExtractColor(e.TempString);
                        }
                        if (IsSameColor(ptable.tbl.CellBackColor, TE.tc.CLR_WHITE))
                            ptable.tbl.CellBackColor = TE.tc.CLR_WHITE_FORCE;
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "float", out e.TempString))
                    {
                        if (strcmpi(e.TempString, "right") == 0)
                            ptable.TableAlign = 2; // Shift table right
                    }

                    // Style width and height override the values taken from attributes or the
                    // style sheet above.
                    if (ExtractSpanStyleAttrib(ArgsStr, "width", out e.TempString))
                    {
                        ptable.TableWidth = SizeToTwips(e.TempString, true, true, ref ValOut);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "height", out e.TempString))
                    {
                        ptable.RowHeight = SizeToTwips(e.TempString, true, true, ref ValOut);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-width", out e.TempString))
                    {   // This sets table border width
                        ptable.TableBorderWidth = SizeToTwips(e.TempString, true, true, ref ValOut);
                    }
                    // Every border color property writes the single TableBorderColor. Since they
                    // are read in this order, border-color beats the side colors, and the "border"
                    // shorthand below can override them all.
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-top-color", out e.TempString))
                    {   // This sets table border color
                        ptable.TableBorderColor = ExtractColor(e.TempString);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-bottom-color", out e.TempString))
                    {   // This sets table border color
                        ptable.TableBorderColor = ExtractColor(e.TempString);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-left-color", out e.TempString))
                    {   // This sets table border color
                        ptable.TableBorderColor = ExtractColor(e.TempString);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-right-color", out e.TempString))
                    {   // This sets table border color
                        ptable.TableBorderColor = ExtractColor(e.TempString);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border-color", out e.TempString))
                    {   // This sets table border color
                        ptable.TableBorderColor = ExtractColor(e.TempString);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "border", out e.TempString))
                    {
                        bool ValUsed = false;
                        bool ColUsed = false;
                        int Width;
                        Color Color;
                        string TempStr = e.TempString;
                        // GetStyBorder reports through ValUsed and ColUsed which parts it found,
                        // and only those parts are applied.
                        GetStyBorder(html, TempStr, out ValUsed, out Width, out ColUsed, out Color);
                        if (ValUsed)
                            ptable.TableBorderWidth = Width;
                        if (ColUsed)
                            ptable.TableBorderColor = Color;
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "text-align", out e.TempString))
                    {
                        // right gives 2, center gives 1 and justify gives 2048; any other value,
                        // including "left", gives 1024.
                        ptable.tbl.CellAlign = 0;       // Default
                        if (strcmpi(e.TempString, "right") == 0)
                            ptable.tbl.CellAlign |= 2;
                        else if (strcmpi(e.TempString, "center") == 0)
                            ptable.tbl.CellAlign |= 1;
                        else if (strcmpi(e.TempString, "justify") == 0)
                            ptable.tbl.CellAlign |= 2048;
                        else
                            ptable.tbl.CellAlign |= 1024;
                    }
                    // Top and bottom padding are converted to screen units with TwipsToScrY, while
                    // left and right padding stay in twips.
                    if (ExtractSpanStyleAttrib(ArgsStr, "padding-top", out e.TempString))
                    {
                        i = SizeToTwips(e.TempString, true, true, ref ValOut);
                        ptable.tbl.CellPaddingTop = TwipsToScrY(i);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "padding-bottom", out e.TempString))
                    {
                        i = SizeToTwips(e.TempString, true, true, ref ValOut);
                        ptable.tbl.CellPaddingBot = TwipsToScrY(i);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "padding-left", out e.TempString))
                    {
                        ptable.tbl.CellPaddingLeft = SizeToTwips(e.TempString, true, true, ref ValOut);
                    }
                    if (ExtractSpanStyleAttrib(ArgsStr, "padding-right", out e.TempString))
                    {
                        ptable.tbl.CellPaddingRight = SizeToTwips(e.TempString, true, true, ref ValOut);
                    }
                }
                // Font properties from the same style attribute are read into the freshly reset
                // group; html.CurWord decides whether background colors apply.
                ReadFontStyles(html);

                // The header row, row and cell defaults all start from the table-level settings
                // built above.
                ptable.thead = ptable.tbl; // Table default row & cell
                ptable.row = ptable.tbl;
                ptable.cell = ptable.tbl;

                // The single cell spans the full table width.
                ptable.cell.CellWidth = ptable.TableWidth;
                // If SetCellId fails, the method returns false before DivToTable is set.
                if (!SetCellId(html)) return false;

                groups[group].DivToTable = true;
                return true;
            }

            internal bool TerminateTableForDiv(ClsHtml html)
            {
                // Returns at once when no table is open.
                if (!html.InTable) return true;
                // Levels 19 and above have no table slot; only the level counter is moved for
                // them.
                if (html.TableLevel < 19)
                {
                    ClsHtmlTable ptable = GetTablePtr(html);
                    // The trailing break is removed, then the cell marker and row marker are sent,
                    // the same pair CloseTableRow sends. A failed send returns false before any
                    // level is freed or changed.
                    DelLastBreak(html, e.ParaChar);
                    if (!SendMarker(html, '\u0013', true))
                        return false;
                    if (!SendMarker(html, '\u0012', true))
                        return false;
                    FreeTableLevel(html);
                    ptable.CellId = 0;
                    ptable.SaveCaption = false;
                    // InTable is cleared only when the outermost level closes. Unlike
                    // TerminateTable, GroupLevel is left as it is.
                    if (html.TableLevel == 0) html.InTable = false;
                    html.IgnoreText = false;
                }
                if (html.TableLevel > 0) html.TableLevel--;
                return true;
            }

            // Save existing table levels
            internal bool PushTableStack(ClsHtml html)
            {
                int i;
                int StackPos = html.TableStackCount;

                // Beyond 19 saved contexts only the count rises, so the matching PopTableStack
                // calls only lower it again.
                if (html.TableStackCount >= 19)
                {   // Pushed to maximum
                    html.TableStackCount++;
                    return true;
                }
                if (StackPos < 0) StackPos = 0;
                // The saved array gets TableLevel + 2 slots, and slots 0 through TableLevel
                // receive the current table objects.
                html.TableStack[StackPos].table = new ClsHtmlTable[html.TableLevel + 2];
                for (i = 0; i <= html.TableLevel; i++)
                    html.TableStack[StackPos].table[i] = html.table[i];
                html.TableStack[StackPos].InTable = html.InTable;
                html.TableStack[StackPos].TableLevel = html.TableLevel;
                html.TableStackCount++;
                // All 19 live slots get new tables, so the inner context cannot change the saved
                // objects; it then starts outside any table at level 0.
                for (i = 0; i < 19; i++)
                    html.table[i] = new ClsHtmlTable();
                html.InTable = false;
                html.TableLevel = 0;
                return true;
            }

            internal bool PopTableStack(ClsHtml html)
            {
                int i;
                // StackPos is the newest saved entry.
                int StackPos = (html.TableStackCount - 1);

                // Example: pushes at counts 18 and 19 leave the count at 20. Pops at 20 and 19
                // then bring it to 19 without restoring anything, and then to 18 after restoring
                // slot 18.
                if (html.TableStackCount > 19)
                {   // Pop to maximum
                    html.TableStackCount--;
                    return true;
                }
                // The inner context's open table levels are freed, stepping TableLevel down,
                // before the saved state replaces them.
                if (html.InTable)
                {   // If in a table, then close it off
                    for (i = 0; i <= html.TableLevel; i++)
                    {
                        FreeTableLevel(html);
                        if (html.TableLevel > 0) html.TableLevel--;
                    }
                }
                // With no saved entry, StackPos is clamped to 0 and slot 0 is read.
                if (StackPos < 0) StackPos = 0;
                html.InTable = html.TableStack[StackPos].InTable;
                html.TableLevel = html.TableStack[StackPos].TableLevel;
                for (i = 0; i <= html.TableLevel; i++)
                    html.table[i] = html.TableStack[StackPos].table[i];
                html.TableStackCount--;
                return true;
            }

            internal bool CanDescend(ClsHtml html)
            {   // If we are currently inside this <div>, then don't
                // try HTS styles, just use existing parameters
                int group = html.GroupLevel;
                // Example: at GroupLevel 3, a DivGroup of 3 returns false and a DivGroup of 2
                // returns true.
                if (group <= html.group[group].DivGroup) return false;
                return true;
            }

            internal bool FreeTableLevel(ClsHtml html)
            {
                // Clears the caption list and column data of the current level only; neither the
                // level nor InTable changes.
                if (!html.InTable) return true;
                if (html.TableLevel < 19)
                {
                    ClsHtmlTable ptable = GetTablePtr(html);
                    ptable.pCapFirst = ptable.pCapLast = null;
                    ptable.TotalGrpCols = 0;
                    ptable.col = null;
                }
                return true;
            }

            internal bool TerminateTable(ClsHtml html)
            {
                if (!html.InTable) return true;
                if (html.TableLevel < 19)
                {
                    ClsCaption pCap, pCapNxt;
                    int StyId;
                    ClsHtmlTable ptable = GetTablePtr(html);
                    // A row still open is closed through CloseTableRow before the table ends.
                    if (ptable.RowOpened)
                        CloseTableRow(html);
                    // A CellId above 0 means cells were created. An open cell is closed with a
                    // cell marker and a group pop, and an open row with a row marker. A failed
                    // send returns false with the levels unchanged.
                    if (ptable.CellId > 0)
                    {
                        if (ptable.InCell)
                        {   // Fudge fix for forcing <td> before <table>
                            if (html.ParaEnded) DelLastBreak(html, e.ParaChar);
                            if (!SendMarker(html, '\u0013', true))
                                return false;
                            if (html.GroupLevel > 0) html.GroupLevel--;
                        }
                        if (ptable.InRow)
                        {
                            if (!SendMarker(html, '\u0012', true))
                                return false;
                        }
                    }
                    tern.TerEquateHtmlTable(ptable.CellId, ptable.TotalCols);
                    StyId = ptable.StyId;
                    // Border precedence: an explicit TableBorderWidth, then a style-sheet single
                    // border (bit 4194304, colored only if bit 8388608 is set, otherwise black),
                    // then style-sheet widths for each side.
                    if (ptable.TableBorderWidth > 0)
                    {   // Set outline border
                        tern.TerTableOutlineBorder(ptable.CellId, ptable.TableBorderWidth,
                            ptable.TableBorderColor, false);
                    }
                    else if ((StyId >= 0) && True(e.HtsStyle[StyId].PropUsed & 4194304))
                    {   // Use border from style sheet
                        int BorderWidth;
                        Color BorderColor;
                        BorderWidth = e.HtsStyle[StyId].BorderWidth;
                        BorderColor = True(e.HtsStyle[StyId].PropUsed & 8388608) ?
                            e.HtsStyle[StyId].BorderColor : hc.CLR_BLACK;
                        tern.TerTableOutlineBorder(ptable.CellId, BorderWidth,
                            BorderColor, false);
                    }
                    else if ((StyId >= 0) && True(e.HtsStyle[StyId].Prop2Used & 85))
                    {   // Use unique style sheet widths
                        int BrdrTopWidth = -1, BrdrBotWidth = -1, BrdrLeftWidth = -1, BrdrRightWidth = -1;
                        if (True(e.HtsStyle[StyId].Prop2Used & 1))
                            BrdrTopWidth = e.HtsStyle[StyId].BrdrTopWidth;
                        if (True(e.HtsStyle[StyId].Prop2Used & 4))
                            BrdrBotWidth = e.HtsStyle[StyId].BrdrBotWidth;
                        if (True(e.HtsStyle[StyId].Prop2Used & 16))
                            BrdrLeftWidth = e.HtsStyle[StyId].BrdrLeftWidth;
                        if (True(e.HtsStyle[StyId].Prop2Used & 64))
                            BrdrRightWidth = e.HtsStyle[StyId].BrdrRightWidth;
                        tern.TerTableOutlineBorder2(ptable.CellId, BrdrTopWidth,
                            e.HtsStyle[StyId].BrdrTopColor, BrdrBotWidth,
                            e.HtsStyle[StyId].BrdrBotColor, BrdrLeftWidth,
                            e.HtsStyle[StyId].BrdrLeftColor, BrdrRightWidth,
                            e.HtsStyle[StyId].BrdrRightColor, false);
                    }
                    if (ptable.tframe != 0)
                    {   // Border frame around entire table
                        int BrdrTopWidth = -1, BrdrBotWidth = -1, BrdrLeftWidth = -1, BrdrRightWidth = -1;
                        // A tframe of 16 sets all four widths to 0. Otherwise the else-if chain
                        // sets only the first side whose bit is missing, in the order top, bottom,
                        // left, right. Example: 13 (1, 4 and 8) lacks bit 2, so only the bottom is
                        // set; 15 sets nothing and no call is made.
                        if (ptable.tframe == 16)
                        {   // All sides have a border
                            BrdrTopWidth = BrdrBotWidth = BrdrLeftWidth = BrdrRightWidth = 0;
                        }
                        else if (False(ptable.tframe & 1))
                            BrdrTopWidth = 0;
                        else if (False(ptable.tframe & 2))
                            BrdrBotWidth = 0;
                        else if (False(ptable.tframe & 4))
                            BrdrLeftWidth = 0;
                        else if (False(ptable.tframe & 8))
                            BrdrRightWidth = 0;
                        if ((BrdrTopWidth != -1) || (BrdrBotWidth != -1) || (BrdrLeftWidth != -1) || (BrdrRightWidth != -1))
                            tern.TerTableOutlineBorder2(ptable.CellId, BrdrTopWidth,
                                hc.CLR_WHITE, BrdrBotWidth, hc.CLR_WHITE, BrdrLeftWidth, hc.CLR_WHITE, BrdrRightWidth, hc.CLR_WHITE, false);
                    }
                    // Saved captions are appended after the table using the current group's
                    // ParaFID, InsertBefCell and InsertBefFrame.
                    pCap = ptable.pCapFirst;
                    while (pCap != null)
                    {   // Fudge fix as we don't know if there is a caption till after the table starts
                        tern.TerAppendTextEx2(pCap.pText, pCap.FontId, pCap.ParaId, 0,
                            html.group[html.GroupLevel].ParaFID, html.group[html.GroupLevel].InsertBefCell,
                            html.group[html.GroupLevel].InsertBefFrame, false);
                        pCapNxt = pCap.pNext;
                        pCap = pCapNxt;
                    }
                    FreeTableLevel(html);
                    ptable.CellId = 0;
                    ptable.SaveCaption = false;
                    // InTable is cleared only when the outermost table closes.
                    if (html.TableLevel == 0) html.InTable = false;
                    html.IgnoreText = false;
                }
                // Both TableLevel and GroupLevel drop by one and never go below 0, even for levels
                // 19 and above where nothing else was done.
                if (html.TableLevel > 0) html.TableLevel--;
                if (html.GroupLevel > 0) html.GroupLevel--;
                return true;
            }

            internal bool CloseTableRow(ClsHtml html)
            {
                // The group index is captured at entry, so the flag reset below targets that level
                // even if GroupLevel drops before it.
                int group = html.GroupLevel;
                ClsHtmlGroup[] groups = html.group;
                ClsHtmlTable curtab = GetTablePtr(html);

                // NewRow still being set means the row has no cell yet, so an empty cell is
                // created with no attributes.
                if (curtab.NewRow)
                {   // Forced <tr> with no cell
                    html.CtrlArgs = "";
                    CreateCell(html);
                }
                if (!curtab.NewRow && curtab.CellId > 0 && curtab.InCell)
                {   // If row was not empty, then we had this offset
                    if (html.ParaEnded) DelLastBreak(html, e.ParaChar);         // Added for </td></tr><table> processing
                    if (!SendMarker(html, '\u0013', true))
                        return false;
                    if (html.GroupLevel > 0) html.GroupLevel--;
                }
                // Column-spanned cells are created after the current cell is closed.
                CreateColSpanCells(html);
                ResetUintFlag(ref groups[group].ParaFlags1, 16); // End of row, no paragraph pending
                // Text is ignored between the row end and the next cell; TerminateTable turns this
                // back off.
                html.IgnoreText = true;
                curtab.RowOpened = false;
                if (curtab.CellId > 0)
                {
                    if (curtab.InCell)
                    {   // If row was not empty, then we had this offset
                        if (html.ParaEnded) DelLastBreak(html, e.ParaChar); // Move back shift off paragraph terminator insertion marker
                        SendMarker(html, '\u0013', true);    // Some docs need a cell terminator mark
                        if (html.GroupLevel > 0) html.GroupLevel--;
                    }
                    if (curtab.InRow)
                        SendMarker(html, '\u0012', true);     // Some docs need a row terminator mark
                }
                return true;
            }

        }
    }
}
