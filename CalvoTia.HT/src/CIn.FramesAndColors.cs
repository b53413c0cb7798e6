/*
 * Turns parsed HTML content and markup into editor content, frame layouts and colors. SendHtmlText
 * flushes the pending output buffer into one of three places: the text of a multi-line input
 * field, the selected combo item's text, or the document through ImportHtmlData. It also sets the
 * ParaEnded and LineBreak state that TerminatePrevLine2 reads later. Frames go through a set
 * order: BuildFrameSet and AddFrame build a tree of frame nodes from the tags, and CalcFrameSizes
 * computes each node's rectangle. CreateFrames then builds a view for each leaf frame that has a
 * source, and ResizeFrames repositions views that already exist. Most methods read and change the
 * group stack html.group, indexed by html.GroupLevel.
 */
using CalvoTia;
using CalvoTia.TE;

namespace CalvoTia.HT
{
    using System;
    using System.Text;
    using System.Drawing;

    internal partial class CIn : COp
    {
        

        #region

        /// <summary>
        /// Returns false only when a table cell id cannot be assigned. Otherwise it returns the
        /// result of ImportHtmlData, or true when that import step does not run. Outside a title
        /// the output buffer is always emptied by the end, so each call consumes what was buffered
        /// since the last flush.
        /// </summary>
        internal bool SendHtmlText(hc.ClsHtml html)
        {
            bool ret;
            int n, f, len;
            hc.ClsHtmlGroup[] g;
            // A fresh object keeps pField non-null when no form field is current. It is replaced
            // only when both CurForm and CurField are non-negative.
            hc.ClsField pField = new hc.ClsField();
            bool IsHtmlEditField = false;
            bool IsComboField = false;

            ret = true;
            f = html.GroupLevel;
            g = html.group;
            // A group that ignores text discards the buffer, so the empty-buffer return below
            // fires and no state is touched.
            if (g[f].IgnoreText)
            {
                html.OutBufLen = 0;
                html.OutBuf = "";
            }
            // With nothing buffered, ParaEnded, LineBreak and the list indents stay exactly as
            // they were.
            if (html.OutBufLen == 0) return true;
            // Inside a table, unless bit 2 of html.flags is set, the current cell needs an id
            // before any text is stored. If SetCellId fails, the method returns false and leaves
            // the buffer intact.
            if (html.InTable && !True(html.flags & 2) && GetTablePtr(html).CellId == 0 && !SetCellId(html))
                return false;

            if (html.CurForm >= 0 && html.CurField >= 0)
            {
                // Field type 4 takes text into its value string. Type 9 takes it into the item
                // chosen by iData, but only when iData is non-negative. Any other type falls
                // through to the document import below.
                pField = e.InField[html.CurField];
                if (pField.type == 4)
                    IsHtmlEditField = true;
                else if (pField.type == 9)
                {
                    if (pField.iData >= 0)
                    {
                        IsComboField = true;
                    }
                }
            }

            // Title text is not written here; it stays in OutBuf, because the buffer is cleared
            // further down only outside a title.
            if (html.InBody || (html.InHead && !html.InTitle))
            {
                if (IsHtmlEditField)
                {
                    string pVal = pField.pData;
                    int nValLen = pVal.Length;

                    // The limit is raised so that appended HTML text is never cut off. Example: a
                    // 50-character value, a 60-character buffer and MaxLength 100 give 110 >= 100,
                    // so MaxLength becomes 210.
                    if (nValLen + html.OutBufLen >= pField.MaxLength)
                    {
                        pField.MaxLength = nValLen + html.OutBufLen + 100;
                    }

                    pVal += html.OutBuf;
                    nValLen = pVal.Length;
                    // Only a trailing paragraph marker becomes CRLF, so the field value holds
                    // plain text lines. Paragraph markers earlier in the buffer are kept as they
                    // are.
                    if (nValLen > 0 && pVal[nValLen - 1] == e.ParaChar)
                    {
                        pVal = pVal.Substring(0, nValLen - 1);
                        pVal += "\r\n";
                    }
                    pField.pData = pVal;
                    html.ParaEnded = false;
                }
                else if (IsComboField)
                {
                    hc.ClsSelectItem pItem;
                    pItem = pField.pItem[pField.iData];
                    pItem.pText += html.OutBuf;
                    html.ParaEnded = false;
                }
                else
                {
                    // The buffer length is saved before the import; the TextAftObject test below
                    // needs it.
                    len = html.OutBufLen;
                    int nSetFlags = html.SetParaFlags;
                    // Inside a table, bit 1 is dropped from the flags to add. The pending flags
                    // are OR'd into the group only around the ImportHtmlData call and removed
                    // right after, so they apply to this text alone and do not stay in the group.
                    if (html.InTable) nSetFlags = hc.ResetUintFlag(ref nSetFlags, 1);
                    if (True(html.SetParaFlags)) g[f].ParaFlags |= nSetFlags;
                    ret = ImportHtmlData(4, g[f], g[f], html.OutBuf);
                    if (True(html.SetParaFlags)) g[f].ParaFlags = hc.ResetUintFlag(ref g[f].ParaFlags, nSetFlags);

                    char ch = html.OutBuf[html.OutBuf.Length - 1];
                    if (ch == e.ParaChar || ch == '\u0013' || ch == '\u0012' || ch == '\u000C')
                    {
                        html.ParaEnded = true;
                    }
                    else
                    {
                        html.ParaEnded = false;
                    }
                    if (ch == '\u000F')
                        html.LineBreak = true;
                    else
                        html.LineBreak = false;
                    // This is true only when the last character is neither a marker nor a space.
                    // Example: "abc " gives false and "abc" gives true.
                    html.NonSpaceTextWritten = !html.LineBreak && !html.ParaEnded && ch != '\u000C' && ch != ' ';
                    // Any buffer longer than one character, or a single character that is not a
                    // break marker, flags the enclosing block-level group found by GetOuterGroup.
                    if (len > 1 || (!html.LineBreak && !html.ParaEnded && ch != '\u000C'))
                    {
                        n = GetOuterGroup(html, html.GroupLevel);
                        g[n].TextAftObject = true;
                    }
                    // Reset flags apply once. At the first paragraph end they are removed from
                    // both the pending SetParaFlags and the group's ParaFlags, and then cleared.
                    if (html.ParaEnded && True(html.ResetParaFlags))
                    {
                        html.SetParaFlags = hc.ResetUintFlag(ref html.SetParaFlags, html.ResetParaFlags);
                        g[f].ParaFlags = hc.ResetUintFlag(ref g[f].ParaFlags, html.ResetParaFlags);
                        html.ResetParaFlags = 0;
                    }

                }
            }
            // Skipping the clear inside a title lets title text build up across calls.
            if (!html.InTitle)
            {
                html.OutBuf = "";
                html.OutBufLen = 0;
            }
            if (html.ParaEnded && g[f].ListCounter > 0)
            {
                /* Remove the First indent of inner groups, for parsing list item
                 * text belonging to an outer group.
                 */
                int nx;
                // Example: with ListGroupIndex 3 and a current level of 5, FirstIndent is zeroed
                // in groups 3, 4 and 5. This runs only when ListCounter is positive.
                int start = g[f].ListGroupIndex;
                for (nx = start; nx <= f; nx++)
                    g[nx].FirstIndent = 0;
            }
            return ret;
        }

        #endregion

        #region
        /// <summary>
        /// Walks down from StartGroup to the nearest group whose control word is a block-level tag.
        /// The loop stops at index 0 whatever that group's word is, so 0 is the result when no
        /// block tag is found. Example: levels body, p, b, i with StartGroup 3 return 1, the p
        /// group.
        /// </summary>
        internal int GetOuterGroup(hc.ClsHtml html, int StartGroup)
        {
            int gx;

            for (gx = StartGroup; gx > 0; gx--)
            {
                if (IsWordInList("p,div,td,th,li,ul,ol,address,pre", html.group[gx].ControlWord))
                    break;
            }
            if (gx < 0) gx = 0;
            return gx;
        }

        /// <summary>
        /// The match is a case-insensitive whole-entry match, done by wrapping the list and the
        /// word in commas. Example: "td" finds ",td," in ",p,div,td,...", but "t" does not match
        /// because ",t," never occurs. The length test only skips IndexOf when the word cannot fit.
        /// </summary>
        internal bool IsWordInList(string WordList, string word)
        {
            string wd = "," + WordList + ",";
            wd = wd.ToLower();
            string word2 = "," + word + ",";
            word2 = word2.ToLower();
            if (wd.Length < word2.Length)
                return false;
            return (wd.IndexOf(word2) >= 0);
        }

        /// <summary>
        /// At a group start the font stack is pushed and the level steps back one, folding the
        /// tag's group into its parent. The parent gets the style bit and one more ignored level.
        /// At a group end the stack is popped and the ignored count drops, but the style bit stays
        /// set in the group. The method always returns true.
        /// </summary>
        internal bool SetCharStyle(hc.ClsHtml html, int style)  // Add style flag
        {
            int g = html.GroupLevel;
            hc.ClsHtmlGroup[] p = html.group;

            if (html.GroupBegin)
            {
                PushFontStack(html);
                if (html.GroupLevel > 0) html.GroupLevel--;
                g = html.GroupLevel;
                p[g].style |= style;
                p[g].IgnoredLevels++;
            }
            else
            {
                PopFontStack(html);
                if (p[g].IgnoredLevels > 0) p[g].IgnoredLevels--;
            }

            return true;
        }

        #endregion

        #region Frame
        /// <summary>
        /// Picks or creates the node for a frameset tag, then gives it one child per entry of rows
        /// or cols. A nested set reuses the next child slot of the enclosing set if one was
        /// preallocated, and otherwise appends a new one. At top level, e.frame is used only while
        /// it has no children. Any later top-level set only sets bit 4 of e.UsfList and returns.
        /// </summary>
        internal bool BuildFrameSet(hc.ClsHtml html, hc.ClsHtmlGroup pGroup)
        {
            string rows = "";
            string cols = "";
            string size;
            int i, j;
            int row_count = 0;
            int col_count = 0;
            string attrib;
            hc.ClsFrame FrameSet, parent, child;
            if (pGroup.FrameSet != null)
            {
                parent = pGroup.FrameSet;
                // When every slot is taken, the child array grows to exactly TotalFrames + 1 and a
                // new node fills the last slot. MaxFrames is then matched to the count so AddFrame
                // sees no spare slots.
                if (parent.TotalFrames + 1 > parent.MaxFrames)
                {
                    if (parent.MaxFrames == 0)
                        parent.child = new hc.ClsFrame[parent.TotalFrames + 1];
                    else
                        parent.child = ReAlloc(parent.child, parent.TotalFrames + 1);
                    parent.child[parent.TotalFrames] = child = new hc.ClsFrame().init();
                    FrameSet = child;
                    parent.TotalFrames++;
                    parent.MaxFrames = parent.TotalFrames;
                }
                else
                {
                    // This slot was created by the enclosing set's own rows/cols parsing, so it
                    // keeps the size and flags parsed there.
                    FrameSet = parent.child[parent.TotalFrames];
                    parent.TotalFrames++;
                }
                FrameSet.parent = parent;
                parent = FrameSet;
            }
            else if (e.frame.MaxFrames == 0)
            {
                parent = e.frame;
            }
            else
            {
                e.UsfList |= 4;
                return true;
            }
            pGroup.FrameSet = parent;
            parent.IsFrameSet = true;
            // Entries are counted as commas plus one. Example: "25%,*" counts 2.
            if (ExtractHtmlAttrib(html.CtrlArgs, "rows", out rows))
            {
                for (i = 0; i < rows.Length; i++) if (rows[i] == ',') row_count++;
                row_count++;
            }
            if (ExtractHtmlAttrib(html.CtrlArgs, "cols", out cols))
            {
                for (i = 0; i < cols.Length; i++) if (cols[i] == ',') col_count++;
                col_count++;
            }
            // The attribute with more entries wins. Rows set bit 2, which CalcFrameSizes reads as
            // splitting height; a tie chooses cols and sets bit 4.
            if (row_count > col_count)
            {
                attrib = rows;
                parent.flags |= 2;
            }
            else
            {
                attrib = cols;
                parent.flags |= 4;
            }
            size = "";
            // The loop runs to attrib.Length inclusive so that the last entry, which has no
            // trailing comma, is flushed. Each entry adds a child with the parent's width and
            // height, but only MaxFrames grows. TotalFrames stays put, so later frame and frameset
            // tags fill these slots in order.
            for (i = 0; i <= attrib.Length; i++)
            {
                if (i == attrib.Length || attrib[i] == ',')
                {
                    size = size.Trim();
                    parent.MaxFrames++;
                    if (parent.MaxFrames == 1)
                        parent.child = new hc.ClsFrame[parent.MaxFrames];
                    else
                        parent.child = ReAlloc(parent.child, parent.MaxFrames);
                    parent.child[parent.MaxFrames - 1] = child = new hc.ClsFrame().init();
                    FrameSet = child;
                    FrameSet.parent = parent;
                    FrameSet.width = parent.width;
                    FrameSet.height = parent.height;

                    j = (size.Length);
                    // A '%' suffix sets flag 16 and a '*' suffix sets flag 8; the rest is parsed
                    // as the size. Example: "100,25%,2*" gives a fixed 100, a percent of 25 and a
                    // star weight of 2.
                    if (j > 0 && size[j - 1] == '%')
                    {
                        FrameSet.flags |= 16;
                        size = size.Substring(0, j - 1);
                    }
                    else if (j > 0 && size[j - 1] == '*')
                    {
                        FrameSet.flags |= 8;
                        size = size.Substring(0, j - 1);
                    }
                    FrameSet.size = ToInt(size);
                    size = "";
                }
                else
                {
                    size = size + attrib[i];
                }
            }

            /* Set frame with borders */
            parent.flags |= 1;
            // Borders start on. frameborder takes precedence over border, and either attribute set
            // to "no" or "0" clears bit 1.
            if (ExtractHtmlAttrib(html.CtrlArgs, "frameborder", out attrib))
            {
                if (OurCmp(attrib, "no") || OurCmp(attrib, "0"))
                    hc.ResetUintFlag(ref parent.flags, 1);
            }
            else if (ExtractHtmlAttrib(html.CtrlArgs, "border", out attrib))
            {
                if (OurCmp(attrib, "no") || OurCmp(attrib, "0"))
                    hc.ResetUintFlag(ref parent.flags, 1);
            }

            return true;
        }

        /// <summary>
        /// Fills the next child slot of the enclosing frameset, or of e.frame when there is none,
        /// in tag order. Slots preallocated by BuildFrameSet keep their size flags. Frames beyond
        /// the declared count get new nodes. Example: cols="50%,50%" with three frame tags appends
        /// a third node that has no size flags.
        /// </summary>
        internal bool AddFrame(hc.ClsHtml html, hc.ClsHtmlGroup pGroup)
        {
            string attrib = "";
            if (pGroup.FrameSet == null)
                pGroup.FrameSet = e.frame;
            hc.ClsFrame parent = pGroup.FrameSet;
            if (parent.TotalFrames + 1 > parent.MaxFrames)
            {
                if (parent.MaxFrames == 0)
                    parent.child = new hc.ClsFrame[parent.TotalFrames + 1];
                else
                    parent.child = ReAlloc(parent.child, parent.TotalFrames + 1);
            }
            hc.ClsFrame child = parent.child[parent.TotalFrames];
            parent.TotalFrames++;
            // The count passed MaxFrames, so the slot was new and empty and needs a node linked to
            // its parent.
            if (parent.TotalFrames > parent.MaxFrames)
            {
                parent.MaxFrames = parent.TotalFrames;
                child = parent.child[parent.TotalFrames - 1] = new hc.ClsFrame().init();
                child.parent = parent;
            }
            // Missing attributes become empty strings, which CreateFrames relies on when it tests
            // name and src lengths.
            if (!ExtractHtmlAttrib(html.CtrlArgs, "name", out attrib)) attrib = "";
            child.name = attrib;
            NormalizeName(ref child.name);
            if (!ExtractHtmlAttrib(html.CtrlArgs, "src", out attrib)) attrib = "";
            child.src = attrib;
            if (!ExtractHtmlAttrib(html.CtrlArgs, "target", out attrib)) attrib = "";
            child.target = attrib;
            // Only the presence of noresize matters; its value is ignored.
            if (ExtractHtmlAttrib(html.CtrlArgs, "noresize", out attrib))
            {
                child.flags |= 32;
            }
            // Flag 64 later stops the vertical scroll bar and sets flag 128 on the new view and
            // its object.
            if (ExtractHtmlAttrib(html.CtrlArgs, "scrolling", out attrib))
            {
                if (OurCmp(attrib, "no") || OurCmp(attrib, "0"))
                    child.flags |= 64;
            }
            return true;
        }

        /// <summary>
        /// Splits the set's height (bit 2) or width along one axis in three passes: fixed sizes
        /// first, then percentages of what is left, then star frames share the rest by weight. Each
        /// child's other dimension equals the set's. Children are then placed side by side from the
        /// set's x,y, and nested sets are computed recursively, so a parent must be sized before
        /// its children.
        /// </summary>
        internal bool CalcFrameSizes(hc.ClsFrame FrameSet)
        {
            int i, j, k;
            int sum_fixed = 0;
            int sum_percent = 0;
            int sum_rest = 0;
            int length, sum;
            hc.ClsFrame child;
            bool is_horz;
            int border = 0;
            int ssum;
            if (FrameSet.TotalFrames == 0 || !FrameSet.IsFrameSet)
                return true;
            if (True(FrameSet.flags & 1)) border = 0;
            for (i = 0; i < FrameSet.TotalFrames; i++)
            {
                child = FrameSet.child[i];
                if (True(child.flags & 8))
                {
                    // A bare "*" counts as weight 1.
                    if (child.size == 0)
                        child.size = 1;
                    sum_rest += child.size;
                }
                else if (True(child.flags & 16))
                {
                    sum_percent += child.size;
                }
                else sum_fixed += child.size;
                child.width = FrameSet.width;
                child.height = FrameSet.height;
            }/*for*/
            // With no star frames, percentages that do not total 100 are rescaled by
            // 100/sum_percent. Example: 30% and 30% each become 50.
            if (sum_rest == 0 && sum_percent != 100 && sum_percent != 0)
            {
                for (i = 0; i < FrameSet.TotalFrames; i++)
                {
                    child = FrameSet.child[i];
                    if (True(child.flags & 16))
                        child.size = MulDiv(child.size, 100, sum_percent);
                }/*for*/
            }/*if*/
            is_horz = True(FrameSet.flags & 2);
            if (is_horz) length = FrameSet.height;
            else length = FrameSet.width;

            for (i = 0; i < FrameSet.TotalFrames; i++)
            {
                child = FrameSet.child[i];
                if (!True(child.flags & (8 | 16)))
                {
                    sum = child.size + border;
                    // Each fixed size is clamped to the remaining length, so together the fixed
                    // frames never exceed the set's length.
                    if (True(FrameSet.flags & 1)) sum += 4;/* = VIEW_BORDER_EXT*2 */
                    if (sum > length) sum = length;
                    if (is_horz) child.height = sum;
                    else child.width = sum;
                    length -= sum;
                }
            }/*for*/
            // Percentages are based on the space left after the fixed frames, held in ssum.
            // Example: width 1000 with a fixed 200 gives ssum 800, so 50% gives 400.
            ssum = length;
            for (i = 0; i < FrameSet.TotalFrames; i++)
            {
                child = FrameSet.child[i];
                if (True(child.flags & 16))
                {
                    sum = MulDiv(ssum, child.size, 100);
                    if (sum > length) sum = length;
                    if (is_horz) child.height = sum;
                    else child.width = sum;
                    length -= sum;
                }
            }/*for*/
            if (sum_rest > 0)
            {
                // Integer division can leave pixels unassigned. Example: 400 left with weights 1
                // and 2 gives k = 133, so the frames get 133 and 266 and 1 pixel is left over.
                k = length / sum_rest;
                for (i = 0; i < FrameSet.TotalFrames; i++)
                {
                    child = FrameSet.child[i];
                    if (True(child.flags & 8))
                    {
                        sum = k * child.size;
                        if (sum > length) sum = length;
                        if (is_horz) child.height = sum;
                        else child.width = sum;
                        length -= sum;
                    }
                }/*for*/
            }/*if*/
            // Children are laid out one after another from the set's origin, moving down when
            // split by height and right otherwise.
            j = FrameSet.x;
            k = FrameSet.y;
            for (i = 0; i < FrameSet.TotalFrames; i++)
            {
                child = FrameSet.child[i];
                child.x = j;
                child.y = k;
                if (is_horz) k += child.height;
                else j += child.width;
                if (child.IsFrameSet)
                    CalcFrameSizes(child);
            }/*for*/
            return true;
        }

        /// <summary>
        /// Example: "main-frame 2" becomes "main_frame_2". The method always returns true.
        /// </summary>
        internal bool NormalizeName(ref string name)
        {
            int i;
            StringBuilder sb = new StringBuilder(name);
            for (i = 0; i < sb.Length; i++)
            {
                if (sb[i] == ' ') sb[i] = '_';
                if (sb[i] == '-') sb[i] = '_';
            }
            name = sb.ToString();
            return true;
        }

        /// <summary>
        /// Moves and resizes the views made by CreateFrames to the geometry from CalcFrameSizes,
        /// recursing into nested sets. Null children and frames without a view are skipped.
        /// </summary>
        internal bool ResizeFrames(hc.ClsFrame FrameSet)
        {
            int i;
            int border = 0;
            if (True(FrameSet.flags & 1)) border = 0;
            for (i = 0; i < FrameSet.TotalFrames; i++)
            {
                hc.ClsFrame child = FrameSet.child[i];
                if (child == null)
                    continue;
                if (child.IsFrameSet)
                    ResizeFrames(child);
                else
                {
                    if (child.htn != null)
                    {
                        child.htn.tern.Location = new Point(child.x, child.y);
                        child.htn.tern.Size = new Size(child.width - border, child.height - border);
                    }
                }/*else*/
            }/*for*/
            return true;
        }

        /// <summary>
        /// Creates a view for each leaf frame with a non-empty source. e.FrameNo is reset only at
        /// the top-level set and increases once for every child entry, including nested sets and
        /// skipped frames. The numbering therefore runs in sequence across the whole tree.
        /// </summary>
        internal bool CreateFrames(hc.ClsFrame FrameSet)
        {
            hc.ClsFrame child;
            int i;
            int Border = 0;

            if (FrameSet.TotalFrames == 0 || !FrameSet.IsFrameSet)
                return true;

            string FileName;
            tc.StrTerField TerField;
            tern.GetTerFields(out TerField);
            // Bit 8 of e.UsfList is set whenever the host view's field data has more than one
            // line.
            if (TerField.TotalLines > 1)
                e.UsfList |= 8;
            if (True(FrameSet.flags & 1)) Border = 0;
            if (FrameSet == e.frame)
                e.FrameNo = 0;
            for (i = 0; i < FrameSet.TotalFrames; i++, e.FrameNo++)
            {
                child = FrameSet.child[i];
                if (child.IsFrameSet)
                    CreateFrames(child);
                else
                {
                    // Name and source are reported through events before loading. src is passed by
                    // ref so a handler can replace it; if it ends up empty, the frame gets no
                    // view.
                    if (child.name.Length > 0)
                        e.FireChildFrameName(child.name);
                    if (child.src.Length > 0)
                        e.FireChildFrameFile(ref child.src);
                    if (child.src.Length <= 0)
                        continue;
                    // A source with no directory part is resolved against the directory of
                    // e.FileName; any other source is used unchanged.
                    tern.TerGetDir(child.src, out FileName);
                    if (FileName.Length == 0 && child.src.Length > 0)
                    {
                        /* Same path of top file */
                        tern.TerGetDir(e.FileName, out FileName);
                        FileName += child.src;
                    }
                    else FileName = child.src;
                    string wp;
                    string cs;
                    Tern Ter = new Tern();
                    Ter.FittedView = true;
                    Ter.BorderMargin = true;
                    if (e.HtsInViewMode())
                        Ter.ReadOnlyMode = true;

                    Ter.Bounds = new Rectangle(
                        child.x, child.y,
                        child.width - Border,
                        child.height - Border);
                    Ter.Text = child.name;
                    // A vertical scroll bar is added only when scrolling is not disabled and the
                    // file is longer than FORM_SHADING.
                    if (!True(child.flags & 64) && child.src.Length > 0 && GetFileLength(FileName) > FORM_SHADING)
                        Ter.VertScrollBar = true;

                    Ter.Parent = tern;

                    // Example: FrameNo 3 gives the path suffix ".frames[3]" and a class suffix
                    // ending in " 3", because {0,2} pads the number to width 2.
                    wp = e.WinPath + ".frames[" + e.FrameNo + "]";
                    cs = e.ClassSuffix + string.Format("{0,2}", e.FrameNo);
                    Htn SubSub = child.htn = new Htn(Ter, wp, e.WinPath, cs, e.ScriptObject);
                    SetFrameTop(SubSub, e.TopHtn);
                    // The frame's parent is the top object when this object is the top one, and
                    // this object otherwise.
                    SetFrameParent(SubSub, (e == e.TopHtn ? e.TopHtn : e));
                    SubSub.HtsSetFrameName(child.name);
                    SubSub.HtsSetDefaultTarget(child.target);
                    SetTopHtn(SubSub, e.TopHtn);

                    e.HtsSetActiveWnd(SubSub);
                    if (True(child.flags & 64))
                    {
                        SubSub.HtsSetFlags(true, 128);
                        Ter.TerSetFlags3(true, 128);
                    }/*if*/
                    // Flag 512 is set only for the length of the HtsRead call and cleared right
                    // after.
                    Ter.TerSetFlags(true, 512);
                    SubSub.HtsRead(0, FileName, null, null);
                    Ter.TerSetFlags(false, 512);
                }/*else*/
            }/*for*/
            return true;
        }
        #endregion

        #region ColorExtractions

        /// <summary>
        /// Returns the parsed color and discards the flag that says whether the string named a
        /// color.
        /// </summary>
        internal Color ExtractColor(string str)
        {
            bool IsColor;
            return ExtractColor2(str, out IsColor);
        }

        

        /// <summary>
        /// Blank input gives CLR_WHITE with IsColor false. "transparent" is mapped before
        /// ColorTranslator.FromHtml is tried. Strings that FromHtml rejects with an exception are
        /// passed to OldExtractColor2, which then sets IsColor itself.
        /// </summary>
        internal Color ExtractColor2(string str, out bool IsColor)
        {
            IsColor = false;
            str = str.Trim();
            if (str == "")
                return tc.CLR_WHITE;
            IsColor = true;
            if (OurCmp(str, "transparent"))
                return ToColor(16777215);

            Color clr = tc.CLR_WHITE;
            try
            {
                clr = ColorTranslator.FromHtml(str);
            }
            catch (Exception)
            {
                clr = OldExtractColor2(str, out IsColor);
            }
            return clr;
        }

        /// <summary>
        /// Matches names first, then rgb(...), then hex digits. A string with none of these and no
        /// '#' still has its leading characters parsed as hex, but IsColor stays false.
        /// </summary>
        internal Color OldExtractColor2(string str, out bool IsColor)
        {
            int first = 0;
            int i, j, k, length;
            int[] rgb = new int[3];

            IsColor = false;
            str = str.Trim();
            if (str == "")
                return tc.CLR_WHITE;
            IsColor = true;
            if (OurCmp(str, "aqua")) return ToColor(16776960);                    // aqua   =  00ffff
            else if (OurCmp(str, "black")) return ToColor(0);                     // black  =  000000
            else if (OurCmp(str, "blue")) return ToColor(16711680);                   // blue   =  0000ff
            else if (OurCmp(str, "fuchsia")) return ToColor(16711935);                // fuchsia=  ff00ff
            else if (OurCmp(str, "gray")) return ToColor(8421504);                    // gray   =  808080
            else if (OurCmp(str, "grayText")) return ToColor(8421504);
            else if (OurCmp(str, "darkgray")) return ToColor(11119017);
            else if (OurCmp(str, "darkslategray")) return ToColor(5197615);
            else if (OurCmp(str, "lightgray")) return ToColor(12632256);
            else if (OurCmp(str, "green")) return ToColor(32768);                     // green  =  008000
            else if (OurCmp(str, "lime")) return ToColor(65280);                      // lime   =  00ff00
            else if (OurCmp(str, "maroon")) return ToColor(128);                      // maroon =  800000
            else if (OurCmp(str, "navy")) return ToColor(8388608);                    // navy   =  000080
            else if (OurCmp(str, "olive")) return ToColor(32896);                     // olive  =  808000
            else if (OurCmp(str, "purple")) return ToColor(8388736);                  // purple =  800080
            else if (OurCmp(str, "red")) return ToColor(255);                         // red    =  ff0000
            else if (OurCmp(str, "silver")) return ToColor(12632256);                 // silver =  c0c0c0
            else if (OurCmp(str, "teal")) return ToColor(8421376);                   // teal   =  008080
            else if (OurCmp(str, "white")) return ToColor(16777215);                  // white  =  ffffff
            else if (OurCmp(str, "yellow")) return ToColor(65535);                   // yellow =  ffff00
            else if (OurCmp(str, "aliceblue")) return ToColor(16775408);
            else if (OurCmp(str, "aquamarine")) return ToColor(13959039);
            else if (OurCmp(str, "beige")) return ToColor(14480885);
            else if (OurCmp(str, "blanchedalmond")) return ToColor(13495295);
            else if (OurCmp(str, "brown")) return ToColor(2763429);
            else if (OurCmp(str, "cadetblue")) return ToColor(10526303);
            else if (OurCmp(str, "chocolate")) return ToColor(1993170);
            else if (OurCmp(str, "cornflowerblue")) return ToColor(15570276);
            else if (OurCmp(str, "crimson")) return ToColor(3544284);
            else if (OurCmp(str, "darkblue")) return ToColor(9109504);
            else if (OurCmp(str, "darkgoldenrod")) return ToColor(755384);
            else if (OurCmp(str, "darkgreen")) return ToColor(25600);
            else if (OurCmp(str, "darkmagenta")) return ToColor(9109643);
            else if (OurCmp(str, "darkorange")) return ToColor(36095);
            else if (OurCmp(str, "darkred")) return ToColor(139);
            else if (OurCmp(str, "darkseagreen")) return ToColor(9419919);
            else if (OurCmp(str, "darkslategrey")) return ToColor(5197615);
            else if (OurCmp(str, "darkviolet")) return ToColor(13828244);
            else if (OurCmp(str, "deepskyblue")) return ToColor(16760576);
            else if (OurCmp(str, "dodgerblue")) return ToColor(16748574);
            else if (OurCmp(str, "floralwhite")) return ToColor(15792895);
            else if (OurCmp(str, "gainsboro")) return ToColor(14474460);
            else if (OurCmp(str, "antiquewhite")) return ToColor(14150650);
            else if (OurCmp(str, "azure")) return ToColor(16777200);
            else if (OurCmp(str, "bisque")) return ToColor(12903679);
            else if (OurCmp(str, "blueviolet")) return ToColor(14822282);
            else if (OurCmp(str, "burlywood")) return ToColor(8894686);
            else if (OurCmp(str, "chartreuse")) return ToColor(65407);
            else if (OurCmp(str, "coral")) return ToColor(5275647);
            else if (OurCmp(str, "cornsilk")) return ToColor(14481663);
            else if (OurCmp(str, "cyan")) return ToColor(16776960);
            else if (OurCmp(str, "darkcyan")) return ToColor(9145088);
            else if (OurCmp(str, "darkgrey")) return ToColor(11119017);
            else if (OurCmp(str, "darkkhaki")) return ToColor(7059389);
            else if (OurCmp(str, "darkolivegreen")) return ToColor(3107669);
            else if (OurCmp(str, "darkorchid")) return ToColor(13382297);
            else if (OurCmp(str, "darksalmon")) return ToColor(8034025);
            else if (OurCmp(str, "darkslateblue")) return ToColor(9125192);
            else if (OurCmp(str, "darkturquoise")) return ToColor(13749760);
            else if (OurCmp(str, "deeppink")) return ToColor(9639167);
            else if (OurCmp(str, "dimgrey")) return ToColor(6908265);                 // 696969
            else if (OurCmp(str, "firebrick")) return ToColor(2237106);
            else if (OurCmp(str, "forestgreen")) return ToColor(2263842);
            else if (OurCmp(str, "ghostwhite")) return ToColor(16775416);             // F8 F8 FF
            else if (OurCmp(str, "gold")) return ToColor(55295);                      // FF D700
            else if (OurCmp(str, "greenyellow")) return ToColor(3145645);
            else if (OurCmp(str, "hotpink")) return ToColor(11823615);
            else if (OurCmp(str, "indigo")) return ToColor(8519755);
            else if (OurCmp(str, "khaki")) return ToColor(9234160);
            else if (OurCmp(str, "lavenderblush")) return ToColor(16118015);
            else if (OurCmp(str, "lemonchiffon")) return ToColor(13499135);
            else if (OurCmp(str, "lightcoral")) return ToColor(8421616);              // F0 8080
            else if (OurCmp(str, "lightgoldenrodyellow")) return ToColor(13826810);
            else if (OurCmp(str, "lightgrey")) return ToColor(13882323);
            else if (OurCmp(str, "lightsalmon")) return ToColor(8036607);               // FFA07A
            else if (OurCmp(str, "lightskyblue")) return ToColor(16436871);
            else if (OurCmp(str, "lightsteelblue")) return ToColor(14599344);
            else if (OurCmp(str, "limegreen")) return ToColor(3329330);
            else if (OurCmp(str, "magenta")) return ToColor(16711935);
            else if (OurCmp(str, "mediumblue")) return ToColor(13434880);
            else if (OurCmp(str, "mediumpurple")) return ToColor(14381203);
            else if (OurCmp(str, "mediumslateblue")) return ToColor(15624315);
            else if (OurCmp(str, "mediumturquoise")) return ToColor(13422920);
            else if (OurCmp(str, "midnightblue")) return ToColor(7346457);
            else if (OurCmp(str, "mistyrose")) return ToColor(14804223);
            else if (OurCmp(str, "navajowhite")) return ToColor(11394815);
            else if (OurCmp(str, "olivedrab")) return ToColor(2330219);
            else if (OurCmp(str, "orangered")) return ToColor(17919);
            else if (OurCmp(str, "goldenrod")) return ToColor(2139610);                  // DAA520
            else if (OurCmp(str, "honeydew")) return ToColor(15794160);
            else if (OurCmp(str, "indianred")) return ToColor(6053069);
            else if (OurCmp(str, "ivory")) return ToColor(15794175);
            else if (OurCmp(str, "lavender")) return ToColor(16443110);
            else if (OurCmp(str, "lawngreen")) return ToColor(64636);
            else if (OurCmp(str, "lightblue")) return ToColor(15128749);
            else if (OurCmp(str, "lightcyan")) return ToColor(16777184);
            else if (OurCmp(str, "lightgreen")) return ToColor(9498256);
            else if (OurCmp(str, "lightpink")) return ToColor(12695295);
            else if (OurCmp(str, "lightseagreen")) return ToColor(11186720);
            else if (OurCmp(str, "lightslategrey")) return ToColor(10061943);
            else if (OurCmp(str, "lightyellow")) return ToColor(14745599);
            else if (OurCmp(str, "linen")) return ToColor(15134970);
            else if (OurCmp(str, "mediumaquamarine")) return ToColor(11193702);
            else if (OurCmp(str, "mediumorchid")) return ToColor(13850042);
            else if (OurCmp(str, "mediumseagreen")) return ToColor(7451452);
            else if (OurCmp(str, "mediumspringgreen")) return ToColor(10156544);
            else if (OurCmp(str, "mediumvioletred")) return ToColor(8721863);
            else if (OurCmp(str, "mintcream")) return ToColor(16449525);
            else if (OurCmp(str, "moccasin")) return ToColor(11920639);
            else if (OurCmp(str, "oldlace")) return ToColor(15136253);
            else if (OurCmp(str, "orange")) return ToColor(42495);
            else if (OurCmp(str, "orchid")) return ToColor(14053594);
            else if (OurCmp(str, "palegoldenrod")) return ToColor(11200750);
            else if (OurCmp(str, "paleturquoise")) return ToColor(15658671);
            else if (OurCmp(str, "papayawhip")) return ToColor(14020607);
            else if (OurCmp(str, "peru")) return ToColor(4163021);                  //CD853F
            else if (OurCmp(str, "plum")) return ToColor(14524637);
            else if (OurCmp(str, "rosybrown")) return ToColor(9408444);
            else if (OurCmp(str, "saddlebrown")) return ToColor(1262987);
            else if (OurCmp(str, "sandybrown")) return ToColor(6333684);
            else if (OurCmp(str, "seashell")) return ToColor(15660543);
            else if (OurCmp(str, "skyblue")) return ToColor(15453831);
            else if (OurCmp(str, "slategrey")) return ToColor(9470064);
            else if (OurCmp(str, "springgreen")) return ToColor(8388352);
            else if (OurCmp(str, "tan")) return ToColor(9221330);
            else if (OurCmp(str, "tomato")) return ToColor(4678655);               //FF6347
            else if (OurCmp(str, "violet")) return ToColor(15631086);
            else if (OurCmp(str, "whitesmoke")) return ToColor(16119285);
            else if (OurCmp(str, "palegreen")) return ToColor(10025880);              // 98 FB 98 
            else if (OurCmp(str, "palevioletred")) return ToColor(9662683);           // DB 7093 
            else if (OurCmp(str, "peachpuff")) return ToColor(12168703);
            else if (OurCmp(str, "pink")) return ToColor(13353215);
            else if (OurCmp(str, "powderblue")) return ToColor(15130800);
            else if (OurCmp(str, "royalblue")) return ToColor(14772545);             //4169 E1 
            else if (OurCmp(str, "salmon")) return ToColor(7504122);               //FA8072 
            else if (OurCmp(str, "seagreen")) return ToColor(5737262);
            else if (OurCmp(str, "sienna")) return ToColor(2970272);
            else if (OurCmp(str, "slateblue")) return ToColor(13458026);
            else if (OurCmp(str, "snow")) return ToColor(16448255);               //FFFAFA 
            else if (OurCmp(str, "steelblue")) return ToColor(11829830);              // 4682 B4 
            else if (OurCmp(str, "thistle")) return ToColor(14204888);
            else if (OurCmp(str, "turquoise")) return ToColor(13688896);              //40 E0 D0 
            else if (OurCmp(str, "wheat")) return ToColor(11788021);
            else if (OurCmp(str, "yellowgreen")) return ToColor(3329434);
            else if (OurCmp(str, "transparent")) return ToColor(16777215);
            else
            {
                IsColor = false;
                // The rgb() prefix must be lowercase with no space before the parenthesis. Each
                // component is read up to ',' or ')', and scanning is limited to 50 characters. A
                // missing component parses from an empty string, and values are clamped to 0..255
                // before Color.FromArgb.
                if (str.Length > 3 && str[0] == 'r' && str[1] == 'g' && str[2] == 'b' && str[3] == '(') {
                    rgb[0] = rgb[1] = rgb[2] = 255;
                    j = 4;
                    length = (str.Length); if (length > 50) length = 50;
                    string buf = "";
                    for (k = 0; k < 3; k++) {
                        for (i = j; i < length; i++) {
                            if (str[i] == ',' || str[i] == ')') {
                                break;
                            }
                            buf += (str[i]);
                        }
                        rgb[k] = Math.Max(0, Math.Min(255, ToInt(buf)));
                        buf = "";
                        j = i + 1;
                    }
                    IsColor = true;
                    return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
                }
                // str cannot be empty here because blank input returned earlier.
                if (str[0] == '#') {
                    IsColor = true;
                    first = 1;
                }
                // Each two-character pair is read only when enough characters remain, and any
                // missing component stays 0. Example: "#ab" sets only the first component, and
                // "#abcd" sets the first two.
                length = (str.Substring(first).Length);
                if (length >= 2)
                    rgb[0] = HexStrToDec(str.Substring(first), 2);
                if (length >= 4)
                    rgb[1] = HexStrToDec(str.Substring(first + 2), 2);
                if (length >= 6)
                    rgb[2] = HexStrToDec(str.Substring(first + 4), 2);
                return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
            }
        }
        #endregion

        #region

        /// <summary>
        /// Ends the current line without removing a trailing space.
        /// </summary>
        internal bool TerminatePrevLine(hc.ClsHtml html, bool UseParaSpacing)
        {
            return TerminatePrevLine2(html, UseParaSpacing, false);
        }

        /// <summary>
        /// Does nothing if SendHtmlText or a marker already ended the paragraph. A pending
        /// line-break marker is removed first, so a break never comes just before the paragraph
        /// marker. The result is whatever SendMarker returns.
        /// </summary>
        internal bool TerminatePrevLine2(hc.ClsHtml html, bool UseParaSpacing, bool DelLastSpc)
        {
            if (html.ParaEnded) return true;
            if (DelLastSpc) DelLastSpace(html);
            if (html.LineBreak) DelLastBreak(html, '\u000F');
            bool RealCode = SendMarker(html, e.ParaChar, UseParaSpacing);
            return RealCode;
        }
        #endregion

        /// <summary>
        /// Reads words until a group end brings the level below the starting level. The result is 1
        /// when GetHtmlWord fails before that happens, and 0 once the group has closed.
        /// </summary>
        internal int SkipHtmlGroup(hc.ClsHtml html)
        {
            int group;
            group = html.GroupLevel;
            while (true)
            {
                if (!GetHtmlWord(html))
                    return 1;
                if (html.GroupEnd && html.GroupLevel < group)
                    break;
            }
            return 0;
        }
    }
}
