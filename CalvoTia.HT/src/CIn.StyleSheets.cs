/*
 * Builds a table of CSS rules from style sheet text and applies the matching rules to the HTML
 * group stack while a page is parsed. LoadStyle strips comments from e.pStyleBuf and splits it
 * into selector and body pairs. It sends @import to GetNestedStyles, which swaps in the imported
 * text and calls LoadStyle again, and sends @media to DoMediaScript. ExtractStyles then adds one
 * rule per comma-separated selector to e.HtsStyle. When an element opens, SetStyleInfo resets the
 * group's rule state, applies body rules, then calls SetStyleInfo2 for each class name, which
 * finds matching rules in order and hands each to ApplyStyle. SaveGroupProps snapshots or restores
 * a group's formatting, and SetCharSet reads a charset from a content string.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CalvoTia.TE;

namespace CalvoTia.HT
{
internal partial class CIn:COp /* also has CNavOp, CParseCtrl */
{
/////////////////////////////////////////////////
internal bool SaveGroupProps (hc.ClsHtml html, int CurGroup, bool save)
{
        // Moves 26 formatting fields one way or the other between the group at CurGroup and its
        // SaveGroup. With save true the current values are stored, and with save false the stored
        // ones are assigned back. Fields not listed, such as PointSize, FontFace, width, height
        // and sty, are left alone. CurGroup must be a valid index into html.group. The method
        // returns true on every path.
        hc.ClsHtmlGroup[] pGroup = html.group;
        // Every line tests the same save flag, so a restore assigns back exactly what the last
        // save stored for each listed field.
        if (save) pGroup[CurGroup].SaveGroup.font = pGroup[CurGroup].font; else pGroup[CurGroup].font = pGroup[CurGroup].SaveGroup.font;
        if (save) pGroup[CurGroup].SaveGroup.style = pGroup[CurGroup].style; else pGroup[CurGroup].style = pGroup[CurGroup].SaveGroup.style;
        if (save) pGroup[CurGroup].SaveGroup.TextColor = pGroup[CurGroup].TextColor; else pGroup[CurGroup].TextColor=pGroup[CurGroup].SaveGroup.TextColor;
        if (save) pGroup[CurGroup].SaveGroup.TextBkColor = pGroup[CurGroup].TextBkColor; else pGroup[CurGroup].TextBkColor=pGroup[CurGroup].SaveGroup.TextBkColor;
        if (save) pGroup[CurGroup].SaveGroup.expand = pGroup[CurGroup].expand; else pGroup[CurGroup].expand=pGroup[CurGroup].SaveGroup.expand;
        if (save) pGroup[CurGroup].SaveGroup.CharFlow = pGroup[CurGroup].CharFlow; else pGroup[CurGroup].CharFlow=pGroup[CurGroup].SaveGroup.CharFlow;
        if (save) pGroup[CurGroup].SaveGroup.SpaceBefore = pGroup[CurGroup].SpaceBefore; else pGroup[CurGroup].SpaceBefore =pGroup[CurGroup].SaveGroup.SpaceBefore;
        if (save) pGroup[CurGroup].SaveGroup.SpaceAfter = pGroup[CurGroup].SpaceAfter; else pGroup[CurGroup].SpaceAfter=pGroup[CurGroup].SaveGroup.SpaceAfter;
        if (save) pGroup[CurGroup].SaveGroup.SpaceBetween = pGroup[CurGroup].SpaceBetween; else pGroup[CurGroup].SpaceBetween=pGroup[CurGroup].SaveGroup.SpaceBetween;
        if (save) pGroup[CurGroup].SaveGroup.LeftIndent = pGroup[CurGroup].LeftIndent; else pGroup[CurGroup].LeftIndent=pGroup[CurGroup].SaveGroup.LeftIndent;
        if (save) pGroup[CurGroup].SaveGroup.FirstIndent = pGroup[CurGroup].FirstIndent; else pGroup[CurGroup].FirstIndent=pGroup[CurGroup].SaveGroup.FirstIndent;
        if (save) pGroup[CurGroup].SaveGroup.RightIndent = pGroup[CurGroup].RightIndent; else pGroup[CurGroup].RightIndent=pGroup[CurGroup].SaveGroup.RightIndent;
        if (save) pGroup[CurGroup].SaveGroup.InitIndent = pGroup[CurGroup].InitIndent; else pGroup[CurGroup].InitIndent=pGroup[CurGroup].SaveGroup.InitIndent;
        if (save) pGroup[CurGroup].SaveGroup.shading = pGroup[CurGroup].shading; else pGroup[CurGroup].shading=pGroup[CurGroup].SaveGroup.shading;
        if (save) pGroup[CurGroup].SaveGroup.ParaFlags = pGroup[CurGroup].ParaFlags; else pGroup[CurGroup].ParaFlags=pGroup[CurGroup].SaveGroup.ParaFlags;
        if (save) pGroup[CurGroup].SaveGroup.ParaFlags1 = pGroup[CurGroup].ParaFlags1; else pGroup[CurGroup].ParaFlags1=pGroup[CurGroup].SaveGroup.ParaFlags1;
        if (save) pGroup[CurGroup].SaveGroup.AuxFlags = pGroup[CurGroup].AuxFlags; else pGroup[CurGroup].AuxFlags=pGroup[CurGroup].SaveGroup.AuxFlags;
        if (save) pGroup[CurGroup].SaveGroup.ParaAux1Id = pGroup[CurGroup].ParaAux1Id; else pGroup[CurGroup].ParaAux1Id=pGroup[CurGroup].SaveGroup.ParaAux1Id;
        if (save) pGroup[CurGroup].SaveGroup.GrpStyPropUsed = pGroup[CurGroup].GrpStyPropUsed; else pGroup[CurGroup].GrpStyPropUsed=pGroup[CurGroup].SaveGroup.GrpStyPropUsed;
        if (save) pGroup[CurGroup].SaveGroup.GrpStyProp2Used = pGroup[CurGroup].GrpStyProp2Used; else pGroup[CurGroup].GrpStyProp2Used=pGroup[CurGroup].SaveGroup.GrpStyProp2Used;
        if (save) pGroup[CurGroup].SaveGroup.ParaBkColor = pGroup[CurGroup].ParaBkColor; else pGroup[CurGroup].ParaBkColor=pGroup[CurGroup].SaveGroup.ParaBkColor;
        if (save) pGroup[CurGroup].SaveGroup.ParaBorderColor = pGroup[CurGroup].ParaBorderColor; else pGroup[CurGroup].ParaBorderColor=pGroup[CurGroup].SaveGroup.ParaBorderColor;
        if (save) pGroup[CurGroup].SaveGroup.ParaBorderSpace = pGroup[CurGroup].ParaBorderSpace; else pGroup[CurGroup].ParaBorderSpace=pGroup[CurGroup].SaveGroup.ParaBorderSpace;
        if (save) pGroup[CurGroup].SaveGroup.ParaWidth = pGroup[CurGroup].ParaWidth; else pGroup[CurGroup].ParaWidth=pGroup[CurGroup].SaveGroup.ParaWidth;
        if (save) pGroup[CurGroup].SaveGroup.ParaFlow = pGroup[CurGroup].ParaFlow; else pGroup[CurGroup].ParaFlow=pGroup[CurGroup].SaveGroup.ParaFlow;
        if (save) pGroup[CurGroup].SaveGroup.DivId = pGroup[CurGroup].DivId; else pGroup[CurGroup].DivId=pGroup[CurGroup].SaveGroup.DivId;
        return true;
}

/////////////////////////////////////////////////
internal bool SetCharSet (hc.ClsHtml html, string content)
{
        int k;
        // 1 is the fallback Windows charset used when the name is not found in the table.
        int WinCharSet = 1;
        bool NeedChange = true;

        // Lower-casing makes the search for "charset" match any casing, and the extracted name
        // comes out lower case too.
        content = content.ToLower ();
        // Content without "charset" returns at once, leaving CharSetFound, DocWinCharSet and the
        // fonts untouched.
        if ((k=content.IndexOf ("charset")) < 0)  return true;

        e.DocHtmlCharSet = "";
        string s= content.Substring(k);		// "charset" begins at index 0
        // Accepts either "charset=" or "charset:". When no value can be extracted, the method
        // returns true without setting CharSetFound.
        if (!ExtractHtmlAttrib2 (s, "charset", out e.DocHtmlCharSet, '=', ':')) 	return true;
        // for whatever it's worth, "charset=" or "charset:"

        html.CharSetFound = true;
        if (String.Compare(e.DocHtmlCharSet, "UTF-8", true) == 0) html.IsUTF8 = true;

        int n;
        // Linear scan of the parallel tables hc.HtmlCharSet and hc.WinCharSet, compared with
        // OurCmp; the first match wins.
        for (n=0; n < hc.TotalCharSets; n++)
            if (OurCmp (hc.HtmlCharSet[n], e.DocHtmlCharSet)) {
                WinCharSet = hc.WinCharSet[n];
                break;
            }
        // The loop only reaches TotalCharSets when nothing matched, so the fallback 1 is used.
        if (n == hc.TotalCharSets) WinCharSet = 1;      // can't match

        // A change is recorded unless the new value equals the current DocWinCharSet. A fallback 1
        // arriving while the document is still at 0 also does not count; for example, an unknown
        // name on a fresh document keeps the fonts.
        NeedChange = true;
        if (WinCharSet == e.DocWinCharSet)
             NeedChange = false;
        if (WinCharSet == 1 && e.DocWinCharSet == 0)
              NeedChange = false;

        // Stored even when NeedChange is false, so a 0 becomes 1 after any charset is seen.
        e.DocWinCharSet = WinCharSet;

        // special issue for Cryrillic (8859-5)  Unicode
        if (strcmpi(e.DocHtmlCharSet, "iso-8859-5") == 0)  {
            // Builds a 256-entry map. Codes 0 to 159 map to themselves, and 160 to 255 map from
            // U+0400 on; for example, byte 176 maps to 0x0400 + 16 = U+0410. Nothing here clears
            // UseCharMap when another charset is seen later.
            e.DocCharMap = new char[256];
            for (n=0; n < 256; n++)  {
                    e.DocCharMap[n] = (char) n;        // no map for 0-127
                    if (n >= 160)  e.DocCharMap[n] = (char) (0x0400 + (n - 160));   // don't convert diacritical
            }
            e.UseCharMap = true;                // for 8859-5
        }

        if (NeedChange)  {
            // Marks the first 20 entries of e.HtsFont not in use. The array must hold at least 20
            // entries.
            for (n=0; n < 20; n++)  e.HtsFont[n].InUse = false;
        }
        return true;
}	/* end of SetCharSet */


/////////////////////////////////////////////////////////////////////
internal bool SetStyleInfo (hc.ClsHtml html, int CurGroup)
{
        int n, count;
        string s = "", parent = "";

        hc.ClsHtmlGroup pGroup = html.group [CurGroup];

        // Clears the rule-derived state before matching: no property flags, black on white, and
        // StyId -1 until a rule is applied. A nonzero DivRtl is copied into ParaFlow.
        pGroup.StyPropUsed = 0;     pGroup.StyProp2Used = 0;
        pGroup.StyColor = tc.CLR_BLACK;     pGroup.StyBkColor= tc.CLR_WHITE;
        if (pGroup.DivRtl != 0)  pGroup.ParaFlow = pGroup.DivRtl;
        pGroup.StyId = -1;

        // CurWord is set to "body" for one SetStyleInfo2 pass, so body rules apply first and
        // element and class rules override them afterwards. ExtractStyles renames html rules to
        // body, so those apply here as well. CurWord is restored so the later passes match the
        // real element.
        string cw = html.CurWord;
        html.CurWord = "body";
        SetStyleInfo2 (html, CurGroup, parent);    // set body be default
        html.CurWord = cw;
        // EleClass keeps the whole raw class attribute, so a parent selector in SetStyleInfo2 must
        // match that full string, such as "div.a b" for class "a b".
        ExtractHtmlAttrib (html.CtrlArgs, "class", out s);      	//get styles to check
        pGroup.EleClass = s;
        ExtractHtmlAttrib (html.CtrlArgs, "id", out pGroup.EleId);
        
        count = s.Length;
        // With no class attribute, one pass with an empty class applies only rules that name no
        // class.
        if (count == 0)  {
            SetStyleInfo2 (html, CurGroup, s);
            return true;
        }
        int v = -1;
        // Splits the class list on spaces and commas. v is the start of the current name, or -1
        // between names. Running to n == count flushes the last name, and repeated separators
        // yield no empty names. For example, "a b,c" calls SetStyleInfo2 with "a", "b" and "c" in
        // turn. Each call rescans every rule, so a rule without a class is applied once per name.
        for (n=0; n <= count; n++)  {
            if (n == count || s[n] == ' ' || s[n] == ',')  {
                if (v < 0) continue;
                string cls = s.Substring (v, n-v);
                SetStyleInfo2 (html, CurGroup, cls);
                v = -1;
                continue;
            }
            if (v < 0) v = n;
        }
        return true;				// don't fail
}

/////////////////////////////////////////////////////////////////////
internal bool SetStyleInfo2 (hc.ClsHtml html, int CurGroup, string EleClass)
{
        int n, m, k;
        string s="", t1;
        hc.ClsHtsStyle pStyle;
        hc.ClsHtmlGroup pGroup = html.group [CurGroup];
        bool found = false;

        // The element's own id attribute, checked against rules that name an id.
        ExtractHtmlAttrib (html.CtrlArgs, "id", out s);
        t1 = html.CurWord;
        // EleName is what later, nested groups compare against when they check parent selectors.
        pGroup.EleName = t1;                // curword is valid in this context!!!
        // The outer loop resumes one past the last applied rule. Every matching rule is therefore
        // applied in sheet order, with later rules overwriting earlier ones. The loop stops when a
        // scan finds nothing.
        for (n=0; ; n++)  {
            pStyle = null;
            for (; n < e.TotalStyles; n++)  {
                found = true;
                if (found)   {
                    // A rule matches when each non-empty part matches, compared with strcmpi:
                    // element (empty or "*" accepts any), class and id.
                    if (e.HtsStyle[n].element.Length > 0 && strcmpi (e.HtsStyle[n].element, "*") != 0)
                        found = strcmpi (e.HtsStyle[n].element, t1) == 0;
                }
                if (found && e.HtsStyle[n].EleClass.Length > 0)
                    found = strcmpi (e.HtsStyle[n].EleClass, EleClass) == 0;
                if (found && e.HtsStyle[n].EleId.Length > 0)
                    found = strcmpi (e.HtsStyle[n].EleId, s) == 0;

                // parent is a semicolon-separated list of ancestor selectors built by
                // ExtractStyles, and each must equal some enclosing group's "name.class#id" text.
                // For example, "div.menu" needs a group with EleName div, EleClass menu and no id.
                // Entries of "html" are skipped. Each ancestor is searched for on its own, so the
                // order of the list is not checked.
                if (found && e.HtsStyle[n].parent.Length > 0)  {
                     char [] sep = new char [] {';'};
                     string [] pars = e.HtsStyle[n].parent.Split (sep, StringSplitOptions.RemoveEmptyEntries);
                     int j = pars.Length;
                    for (m=0; m < j; m++)  {
                        string sp = pars[m].Trim ();
                        if (strcmpi (sp, "html") == 0)
                            continue;
                        // The search starts at the nearest enclosing group and walks outward to
                        // group 0.
                        for (k = CurGroup-1; k >= 0; k--)  {        // start w parent
                            string et = html.group [k].EleName;
                            if (html.group [k].EleClass.Length > 0)  {
                                et += ".";  et += html.group[k].EleClass;
                            }
                            if (html.group [k].EleId.Length > 0)  {
                                et += "#";  et += html.group[k].EleId;
                            }
                            if (strcmpi (sp, et) == 0)   break;     // matched it
                        }
                        // Any ancestor left unmatched rejects the whole rule.
                        if (k < 0)  {   found = false;   break;  }  //didn't match, can't go beyond html
                    }
                }

                if (!found)  continue;
                pStyle = e.HtsStyle[n];
                break;
            }
            if (pStyle == null)  break;       // escape for(;;) loop
            // StyId ends up as the index of the last rule applied.
            pGroup.StyId = n;	        // for link color hack
            ApplyStyle (html, pGroup, pStyle);        //they had style spec
            // After each applied rule, a fixed bit of pGroup.style is cleared for these elements:
            // b 2, i 4, u 1, sup 16, sub 32, strike 8.
            if (strcmpi (pGroup.EleName, "b") == 0)  hc.ResetUintFlag(ref pGroup.style, 2);         // ff.bugzilla.mozilla.org/show_bug.cgi?id=63302
            if (strcmpi (pGroup.EleName, "i") == 0)  hc.ResetUintFlag(ref pGroup.style, 4);
            if (strcmpi (pGroup.EleName, "u") == 0)  hc.ResetUintFlag(ref pGroup.style, 1);
            if (strcmpi (pGroup.EleName, "sup") == 0)  hc.ResetUintFlag(ref pGroup.style, 16);
            if (strcmpi (pGroup.EleName, "sub") == 0)  hc.ResetUintFlag(ref pGroup.style, 32);
            if (strcmpi (pGroup.EleName, "strike") == 0)  hc.ResetUintFlag(ref pGroup.style, 8);
        }
        return true;
}	/* end of SetStyleInfo2 */

///////////////////////////////////////////////
internal bool ApplyStyle (hc.ClsHtml html, hc.ClsHtmlGroup pGroup, hc.ClsHtsStyle pStyle)
{
        // The group gathers the property flags of every rule applied to it. The checks below test
        // only pStyle's own flags, so each call writes just the properties this rule sets.
        pGroup.StyPropUsed |= pStyle.PropUsed;
        pGroup.StyProp2Used |= pStyle.Prop2Used;
        // StyColor and StyBkColor receive the rule's colors. TextColor and TextBkColor receive
        // them further down as well.
        if (True (pStyle.PropUsed & 0x100)) pGroup.StyColor = pStyle.color;
        if (True (pStyle.PropUsed & 0x200)) pGroup.StyBkColor = pStyle.BkColor;
        if (True (pStyle.PropUsed & 0x40))  {       // style apply
            // Em sizes use TwipsSize / 240 as the factor and scale the parent group's PointSize,
            // or HtsFont[0] when that is 0. For example, TwipsSize 360 gives 1.5, so a 10-point
            // parent yields 15. At GroupLevel 0 the em flag is ignored and the other branches
            // decide.
            if (True (pStyle.EmUsed & 0x40) && html.GroupLevel > 0)    { // ems specified
                double rr = (double) pStyle.TwipsSize / 240;
                int sz = html.group[html.GroupLevel-1].PointSize;
                if (sz == 0)  sz = e.HtsFont[0].PointSize;
                pGroup.PointSize = (int) (sz * rr);
            }
            else if (pStyle.TwipsSize < 0)  {		// % specified, it's < 0
                // A negative TwipsSize holds a percentage of group 0's size, or of HtsFont[0]. For
                // example, -125 with 12 points gives 12 * 125 / 100 = 15 in integer arithmetic.
                int pt0 = html.group[0].PointSize > 0 ? html.group[0].PointSize : e.HtsFont[0].PointSize;
                pGroup.PointSize = pt0 * -pStyle.TwipsSize/ 100;   // wmf: 125means1.25
            }
            else  pGroup.PointSize = pStyle.TwipsSize / hc.TWIPS_PER_PT;
        }
        // With the em flag, the indent is scaled by PointSize over 12 through MulDiv, so a
        // 24-point group doubles it.
        if (True (pStyle.PropUsed & 0x1))  {        // only differs at start of paragraph
            int left = pStyle.LeftIndent;
            if (True (pStyle.EmUsed & 0x1))  left = MulDiv (left, pGroup.PointSize, 12);
            // For li the indent is added to both the inherited LeftIndent and FirstIndent. Other
            // elements have their LeftIndent replaced.
            if (strcmpi (html.CurWord, "li") == 0)  {		// CS doesn't emulate IE
                pGroup.LeftIndent += left;        pGroup.FirstIndent += left;
            }
            else  pGroup.LeftIndent = left;
            pGroup.sty.LeftIndent = left;       // contains extra parent stuff
            // A label also pushes its indent into the enclosing group.
            if (html.GroupLevel > 0 && strcmpi (html.CurWord, "label") == 0)  {
                hc.ClsHtmlGroup parent = html.group [html.GroupLevel-1];
                parent.LeftIndent += left;
            }
        }
        if (True (pStyle.PropUsed & 0x2))  pGroup.RightIndent = pStyle.RightIndent;
        if (True (pStyle.PropUsed & 0x4))   pGroup.FirstIndent = pStyle.FirstIndent;
        if (True (pStyle.PropUsed & 0x100000))   pGroup.SpaceBefore = pStyle.SpaceBefore;
        if (True (pStyle.PropUsed & 0x200000))  pGroup.SpaceAfter = pStyle.SpaceAfter;
        if (True (pStyle.PropUsed & 0x10000))  {
            // Only the 0xC03 alignment bits are taken from the rule; the other ParaFlags bits stay.
            hc.ResetUintFlag(ref pGroup.ParaFlags, 0xC03);
            pGroup.ParaFlags |= pStyle.ParaFlags & 0xC03; }
        if (True (pStyle.PropUsed & 0x1000)) pGroup.sty.valign = pStyle.valign;
        if (True (pStyle.PropUsed & 0x80) && pStyle.TypeFace != null && pStyle.TypeFace.Length > 0) pGroup.FontFace = pStyle.TypeFace;
        // Each of these flags makes one style bit follow the rule's FontStyles, setting or
        // clearing it: 0x8 bit 4, 0x10 bit 0x20000, 0x20 bit 2, 0x400 bit 1, 0x800 bit 8,
        // 0x1000000 bit 0x40.
        if (True (pStyle.PropUsed & 0x8))  {
            if (True (pStyle.FontStyles & 4)) pGroup.style |= 4; else hc.ResetUintFlag(ref pGroup.style, 4);
        }
        if (True (pStyle.PropUsed & 0x10))  {
            if (True (pStyle.FontStyles & 0x20000)) pGroup.style |= 0x20000; else hc.ResetUintFlag(ref pGroup.style, 0x20000);
        }
        if (True (pStyle.PropUsed & 0x20))  {
            if (True (pStyle.FontStyles & 2)) pGroup.style |= 2; else hc.ResetUintFlag(ref pGroup.style, 2);
        }
        if (True (pStyle.PropUsed & 0x400))  {
            if (True (pStyle.FontStyles & 1)) pGroup.style |= 1; else hc.ResetUintFlag(ref pGroup.style, 1);
        }
        if (True (pStyle.PropUsed & 0x800))  {
            if (True (pStyle.FontStyles & 8)) pGroup.style |= 8; else hc.ResetUintFlag(ref pGroup.style, 8);
        }
        if (True (pStyle.PropUsed & 0x1000000))   {
            if (True (pStyle.FontStyles & 0x40)) pGroup.style |= 0x40; else hc.ResetUintFlag(ref pGroup.style, 0x40);
        }
        if (True (pStyle.PropUsed & 0x8000000))  pGroup.expand = pStyle.expand;
        if (True (pStyle.PropUsed & 0x100)) pGroup.TextColor = pStyle.color;
        if (True (pStyle.PropUsed & 0x200)) pGroup.TextBkColor = pStyle.BkColor;
        if (True (pStyle.PropUsed & 0x20000)) pGroup.width = pStyle.width;
        if (True (pStyle.PropUsed & 0x40000))  pGroup.height = pStyle.height;
        // Only sets bit 0x40 of ParaFlags1; nothing here clears it.
        if (True (pStyle.PropUsed & 0x2000000)) pGroup.ParaFlags1 |= 0x40;
        if (True (pStyle.PropUsed & 0x400000)) pGroup.sty.BorderWidth = pStyle.BorderWidth;
        if (True (pStyle.PropUsed & 0x800000)) pGroup.sty.BorderColor = pStyle.BorderColor;

        // Per-side border widths and colors each have their own Prop2Used bit, and all go into
        // sty.
        if (True (pStyle.Prop2Used & 0x1)) pGroup.sty.BrdrTopWidth = pStyle.BrdrTopWidth;
        if (True (pStyle.Prop2Used & 0x4)) pGroup.sty.BrdrBotWidth = pStyle.BrdrBotWidth;
        if (True (pStyle.Prop2Used & 0x10)) pGroup.sty.BrdrLeftWidth = pStyle.BrdrLeftWidth;
        if (True (pStyle.Prop2Used & 0x40)) pGroup.sty.BrdrRightWidth = pStyle.BrdrRightWidth;

        if (True (pStyle.Prop2Used & 0x2)) pGroup.sty.BrdrTopColor = pStyle.BrdrTopColor;
        if (True (pStyle.Prop2Used & 0x8)) pGroup.sty.BrdrBotColor = pStyle.BrdrBotColor;
        if (True (pStyle.Prop2Used & 0x20)) pGroup.sty.BrdrLeftColor = pStyle.BrdrLeftColor;
        if (True (pStyle.Prop2Used & 0x80)) pGroup.sty.BrdrRightColor = pStyle.BrdrRightColor;

        // For div, p and blockquote, borders also set paragraph flags. A whole border sets
        // 0x000100F0, and single-side widths set 0x10 top, 0x20 bottom, 0x40 left and 0x80 right.
        // These bits are only added, never cleared here.
        if (strcmpi (html.CurWord, "div") == 0 || strcmpi (html.CurWord, "p") == 0 || strcmpi (html.CurWord, "blockquote") == 0)  {
            if (True (pStyle.PropUsed & 0x400000)) pGroup.ParaFlags |= 0x000100F0;
            if (True (pStyle.Prop2Used & 0x1)) pGroup.ParaFlags |= 0x10;
            if (True (pStyle.Prop2Used & 0x4)) pGroup.ParaFlags |= 0x20;
            if (True (pStyle.Prop2Used & 0x10)) pGroup.ParaFlags |= 0x40;
            if (True (pStyle.Prop2Used & 0x40)) pGroup.ParaFlags |= 0x80;
        }
        // Bullet character and list type always travel together under one flag.
        if (True (pStyle.Prop2Used & 0x2000))  {
            pGroup.sty.BltChar = pStyle.BltChar;
            pGroup.sty.ListType = pStyle.ListType;
        }
        // A flow of 0 leaves the group's flow as it was.
        if (pStyle.flow != 0)  pGroup.sty.flow = pStyle.flow;   // set group to pstyle's spec
        // A flow of 2 with no alignment of its own replaces the alignment bits with 2 and marks
        // alignment as used, so later code sees it as specified.
        if (pStyle.flow == 2 && False (pStyle.PropUsed & 0x10000))  {       // RH has no specified align
            hc.ResetUintFlag(ref pGroup.ParaFlags, 0xC03);
            pGroup.ParaFlags |= 2;         // RH alignment default
            pGroup.StyPropUsed |= 0x10000;
        }
        // This tests the group's accumulated flags, so once any rule has set Prop2 bit 0x1000, the
        // border width and color bits 0xC00000 are cleared after every later rule too.
        if (True (pGroup.StyProp2Used & 0x1000)) { hc.ResetUintFlag(ref pGroup.StyPropUsed, 0xC00000); hc.ResetUintFlag(ref pGroup.sty.PropUsed, 0xC00000); }
        return true;
}	/* end of ApplyStyle */


/////////////////////////////////////////////////////////////////////
internal bool LoadStyle (hc.ClsHtml html)
{
        int n, m, CodeLen;
        char ch;
        int startstyle, startbrace, endbrace;
        hc.ClsHtsStyle pStyle = new hc.ClsHtsStyle();
        char [] WkBfr = null;
        string s= null;

        // With no buffer the call does nothing; an empty buffer is dropped.
        if ((object) e.pStyleBuf == null) return true;
        CodeLen = e.pStyleBuf.Length;
        if (CodeLen == 0)  {
            e.pStyleBuf = null;
            return true;
        }

        WkBfr = new char [CodeLen+1];

        m = n = 0;
        while (n < CodeLen)  {      // pull out comments three different ways
            ch = e.pStyleBuf[n];
            // Adding 3 here plus the increment at the end of the loop skips all four characters of
            // "<!--".
            if (ch == '<' && n+3 < CodeLen && e.pStyleBuf[n+1] == '!' && e.pStyleBuf[n+2] == '-' && e.pStyleBuf[n+3] == '-')  {
                n += 3;
            }
            else if (ch == '-' && n+2 < CodeLen && e.pStyleBuf[n+1] == '-' && e.pStyleBuf[n+2] == '>')  {
                n += 2;
            }
            else if (ch == '/' && n+1 < CodeLen && e.pStyleBuf[n+1] == '*')  {
                n += 2;
                for (; n < CodeLen; n++)  {
                    if (e.pStyleBuf[n] == '*' && n+1 < CodeLen && e.pStyleBuf[n+1] == '/')  {
                        n++;    break;
                    }
                }   // end of comments processing
            }
            else  WkBfr[m++] = ch;
            n++;
        }       // end of while getting chars
        // The string is CodeLen long. Positions past the last kept character hold '\0' from the
        // new array.
        s = new string (WkBfr, 0, CodeLen);

        n = 0;
        // The second pass reads "selector { body }" rules one after another. Spaces and tabs
        // between rules are skipped.
        while (n < CodeLen)  {
            ch = s[n];
            if (ch == ' ' || ch == '\t')  { n++;   continue; }      //blanks between rules
            // The text from '@' up to the ';' is handed to GetNestedStyles. On success the scan
            // moves past the ';'; on failure it carries on from the ';' into the next selector.
            if (ch == '@' && String.Compare (s.Substring (n+1), 0, "import", 0, 6) == 0)  {
                string Import = "";
                int istart = n;   n++;    // ch getting incr'd
                for (; n < CodeLen; n++)  if (s[n] == ';')  break;
                if (n > istart)  {
                    Import = s.Substring (istart, n-istart);
                    if (GetNestedStyles (html, Import))  { n++;  continue; }     // handle same as external css
                }
            }
            else if (ch == '@' && String.Compare (s.Substring (n+1), 0, "media", 0, 5) == 0)
                { n = DoMediaScript (html, s, n, CodeLen);   n++;   continue; }
            // The selector is everything before '{'. A missing '{' or an empty selector ends the
            // whole parse.
            startstyle = n;
            for (; n < CodeLen; n++)  if (s[n] == '{')  break;
            if (n == CodeLen) break;            //no { }, just skip to end
            endbrace = n;
            int slen = endbrace-startstyle;
            if (slen <= 0)  break;          //nothing to get style element from
            startbrace = n+1;
            // The body runs to '}' or, when none follows, to the end.
            for (; n < CodeLen; n++)  if (s[n] == '}')  break;
            int styl = n-startbrace;
            // The body is parsed first because ExtractStyles copies the finished pStyle once per
            // selector. For example, "h1, p.note { ... }" stores two rules with the same
            // properties.
            GetStyleProps (html, s.Substring (startbrace), styl, out pStyle);
            ExtractStyles (html, s.Substring (startstyle), slen, pStyle);
            n++;		// go beyond end brace
        }       /* end while processing attribute*/
        // Clearing the field means a repeat call does nothing until the buffer is filled again.
        e.pStyleBuf = null;       // free it now that we're done w it
        return true;
}	/* end of LoadStyle */

////////////////////////////////////////////////////////
// The imports being read, outermost first, so a sheet that imports itself is not read again inside itself.
internal System.Collections.Generic.List<string> ImportsOpen = new System.Collections.Generic.List<string> ();

internal bool GetNestedStyles (hc.ClsHtml html, string import) {
        int n;
        string pName;
        string hold = e.pStyleBuf;                      // keep going...
        // The import text starts with the '@' passed from LoadStyle, so 7 characters remove
        // "@import".
        pName = import.Substring (7);               // "@import" (should be no spaces between it and "(")
// above line designed for FF "attr: url(fnameorurl);"
        pName = pName.Trim ();                      // this is the IE echo "  abc"
        if (pName.StartsWith ("url(")) pName = pName.Substring (4);
        pName = pName.Trim ();              // eliminate illegal trailing space
        int v = pName.Length;
        if (v == 0)  return false;
        n = v-1;
        // Walks back past trailing ')' and spaces. A name made only of those returns false.
        for (; n >= 0; n--)  if (pName[n] != ')' && pName[n] != ' ') break;      //trim from right
        if (n+1 == 0)  return false;
        pName = pName.Substring (0, n+1);
        if (ImportsOpen.Contains (pName))  return true;     // already being read further out
        string sheet = pName;
        int CodeLen = 0;
        bool BrowseCreated;
        char [] newbuf = null;
        // When LocatePicture created a file, that file is deleted after the read, whether or not
        // the read succeeded.
        if (LocatePicture (ref pName, out BrowseCreated))
            newbuf = tern.TerFileToMem (pName, out CodeLen);
        if (BrowseCreated)
        	System.IO.File.Delete (pName);
        if (newbuf == null)  return false;
        // Line breaks and tabs become spaces before the text is parsed.
        for (n=0; n < CodeLen; n++)  {
            if (newbuf [n] == '\n' || newbuf[n] == '\r' || newbuf [n] == '\t') newbuf [n] = ' ';
        }
        // The nested LoadStyle consumes and clears e.pStyleBuf, so the outer value saved in hold
        // is put back afterwards.
        e.pStyleBuf = new string (newbuf, 0, CodeLen);
        ImportsOpen.Add (sheet);
        LoadStyle (html);
        ImportsOpen.Remove (sheet);
        e.pStyleBuf = hold;
        return true;
}	/* end of GetNestedStyles */


/////////////////////////////////////////////////////////////////////
internal bool ExtractStyles (hc.ClsHtml html, string pSel, int SelLen, hc.ClsHtsStyle pStyle)
{
        // Only the first SelLen characters of pSel are the selector, because LoadStyle passes the
        // rest of the sheet too. Each comma-separated part becomes one rule. In a descendant
        // selector the last word is the element part, and the earlier words are joined with ';'
        // into parent; for example, "div.menu a.x" gives element a, class x and parent "div.menu".
        string s, t;		// s is el/class/id payload; t is parent
        s = t = "";
        int n, i;
        bool spot = false;		// was there whitespace between html elements?

        for (n=0; n <= SelLen; n++) {
            if (pSel[n]==','
                || n==SelLen)   {
                if (s.Length>0 && s[s.Length-1] == '\n')    s = s.Substring (0, s.Length-1);      //\n added to end
                // When the table is full, capacity grows by 50 and the array holds MaxStyles + 1
                // entries.
                if (e.TotalStyles>=e.MaxStyles || e.HtsStyle == null)    {
                    e.MaxStyles = e.TotalStyles+50;
                    if (e.HtsStyle == null) e.HtsStyle = new hc.ClsHtsStyle [e.MaxStyles+1];
                    else e.HtsStyle = ReAlloc (e.HtsStyle, e.MaxStyles+1);
                }
                // Each rule gets its own copy of pStyle, so rules from one body can be changed
                // independently.
                e.HtsStyle [e.TotalStyles] = pStyle.Copy ();
                e.HtsStyle [e.TotalStyles].element = s;
                // Splits at the first '.' or '#'. "p.note#top" gives element p, class note and id
                // top. "#top" gives an empty element, which matches any element, and id top. In
                // "p#top.note" the id is "top.note".
                for (i=0; i < s.Length; i++)    if (s[i] == '.'  || s[i]=='#')    break;
                e.HtsStyle [e.TotalStyles].element = s.Substring (0, i);
                e.HtsStyle [e.TotalStyles].EleClass = e.HtsStyle [e.TotalStyles].EleId = "";
                if (i < s.Length && s[i]=='.')  {
                    e.HtsStyle [e.TotalStyles].EleClass = s.Substring (i+1);
                    string v = e.HtsStyle [e.TotalStyles].EleClass;
                    for (i=0; i < v.Length; i++)    if (v[i] == '#')    break;
                    if (i < v.Length) {
                        if (i+1 < v.Length) e.HtsStyle [e.TotalStyles].EleId = v.Substring (i+1);
                        e.HtsStyle [e.TotalStyles].EleClass = v.Substring (0, i);
                        }
                }
                else if (i < s.Length && s[i]=='#')  e.HtsStyle [e.TotalStyles].EleId =  s.Substring (i+1);
                //adjust the element
                if (strcmpi (e.HtsStyle [e.TotalStyles].element,"html") == 0)
                    e.HtsStyle [e.TotalStyles].element = "body";    //body hdlrs handle style def stuff
                // parent is empty when the selector has no ancestors.
                e.HtsStyle [e.TotalStyles].parent = t.Trim ();		// make it null if no parents
                e.TotalStyles++;
                if (n==SelLen)   break;
                s = t = "";        spot = false;
                continue;
            }
            // Spaces are never stored. They only set spot, so the next non-space character moves
            // the word held so far into parent. Trailing spaces before '{', as in "h1 {", leave
            // the element as "h1".
            if (pSel[n]==' ')  { spot = true;   continue; }
            if (spot)  {
                if (s.Length > 0)  {
                    s.Replace ('\n', ' ');
                    if (t.Length>0)  t += ";";
                    t += s;  t = t.Trim ();  s = "";
                }
            }
            s += pSel[n];
            spot = false;
        }
        return true;
}	/* end of ExtractStyles */

};  /* end of CIn */
}   /* end of namespace */
