// Stand-in for the editor control (see Tern.cs): the document calls. Text is kept as lines; a line
// ends at a paragraph mark (ParaChar) or a cell mark (CellChar). Each character has a font id, each
// line a paragraph id and a cell id. Fonts, paragraphs, cells, lists and pictures are tables of the
// values they were created with.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CalvoTia.TE
{
    public partial class Tern
    {
        /// <summary>
        /// Ends a paragraph line. TerAppendTextEx2 opens a new line after it, and OnPaint trims it
        /// from what it shows. The field is public and writable, so changing it changes how text
        /// appended later is split into lines.
        /// </summary>
        public char ParaChar = '\u0015';
        /// <summary>
        /// The link is passed by reference, so a handler can replace the object the caller holds.
        /// </summary>
        public delegate void EventHypertext(object sender, ref tc.StrHyperlink link);
        public event EventHypertext Hypertext;

        /// <summary>
        /// Holds the field code for each font id and runs parallel to FontFieldId. Slot 0 belongs
        /// to the default font and starts with no code. TerCreateFont3 and TerSetFontField pad both
        /// lists so they stay at least as long as the font ids they receive.
        /// </summary>
        private readonly List<string> FontField = new List<string> { null };
        private readonly List<int> FontFieldId = new List<int> { 0 };
        private readonly List<int> CellRowId = new List<int> { 0 };
        /// <summary>
        /// Maps a bullet id to a list-override index. Slot 0 stands for no bullet, so ids from
        /// TerCreateListBulletId2 start at 1.
        /// </summary>
        private readonly List<int> BulletListOr = new List<int> { 0 };
        /// <summary>
        /// Maps a list-override index to a list id. Slot 0 is a placeholder, so TerEditListOr hands
        /// out indexes from 1.
        /// </summary>
        private readonly List<int> ListOrList = new List<int> { 0 };
        /// <summary>
        /// Keyed by list id * 16 + level. ParaListType reads only the level-0 entry.
        /// </summary>
        private readonly Dictionary<int, string> ListLevelText = new Dictionary<int, string>();
        /// <summary>
        /// The last list id handed out by TerEditList, so the first list created gets 1.
        /// </summary>
        private int ListCount;
        private bool modified, ReadOnly;
        private string DocName = "";
        /// <summary>
        /// The row number of the last cell made. TerCreateCellId increments it when a row starts.
        /// </summary>
        private int CurRow;

        /// <summary>
        /// Returns an array with at least count slots, grown to the larger of count and twice the
        /// old length, with each new slot filled with a fresh T so it can be indexed at once.
        /// Callers must keep the returned reference. Example: length 4 and count 5 give 8 slots,
        /// with slots 4 to 7 new. The table's Total counter, not the array length, tells how many
        /// slots are in use.
        /// </summary>
        private static T[] Grow<T>(T[] array, int count) where T : new()
        {
            if (count <= array.Length) return array;
            int old = array.Length;
            Array.Resize(ref array, Math.Max(count, old * 2));
            for (int i = old; i < array.Length; i++) array[i] = new T();
            return array;
        }

        // ---- what the HTML writer reads ----
        public int TotalLineCount { get { return TotalLines; } }
        /// <summary>
        /// A line out of range reports paragraph 0, the default record, so LineParaFlags and
        /// TerGetParaInfo always index inside PfmtId.
        /// </summary>
        public int LineParaId(int line) { return line >= 0 && line < TotalLines ? text[line].pfmt : 0; }
        public int LineCellId(int line) { return line >= 0 && line < TotalLines ? text[line].cid : 0; }
        public int LineParaFlags(int line) { return PfmtId[LineParaId(line)].flags; }
        /// <summary>
        /// Cell 0 and ids past the table give row 0. Rows of real cells start at 1, as
        /// TerCreateCellId numbers them.
        /// </summary>
        public int CellRow(int CellId) { return CellId > 0 && CellId < TotalCells ? cell[CellId].row : 0; }
        // heading level of a line: the HTML font kind (1-6 for h1-h6) its first character has
        public int LineHeadingLevel(int line)
        {
            // An empty or out-of-range line has no first character and counts as level 0. An
            // Aux1Id outside 1 to 6 also gives 0.
            if (line < 0 || line >= TotalLines || text[line].len == 0) return 0;
            int aux = TerFont[text[line].fontList[0]].Aux1Id;
            return aux >= 1 && aux <= 6 ? aux : 0;
        }
        // 1 = numbered list, 2 = bullet list, 0 = none
        public int ParaListType(int ParaId)
        {
            // Follows bullet id to BulletListOr, then to ListOrList, then to a list id, and looks
            // up the level-0 text at key list*16. A tilde in that text means numbered; anything
            // else, including no stored text, means bullet. Example: BltId 3, BulletListOr[3]=2,
            // ListOrList[2]=5, key 80 holds a text with a tilde, so the result is 1.
            int blt = PfmtId[ParaId].BltId;
            // A bullet id that is 0, negative or never created means the paragraph is not in a
            // list.
            if (blt <= 0 || blt >= BulletListOr.Count) return 0;
            int or = BulletListOr[blt];
            // An override index out of range falls back to list 0, and key 0 is then looked up
            // like any other.
            int list = or > 0 && or < ListOrList.Count ? ListOrList[or] : 0;
            string lvl;
            return ListLevelText.TryGetValue(list * 16, out lvl) && lvl != null && lvl.Contains("~") ? 1 : 2;
        }

        // ---- fields of the control ----
        public bool GetTerFields(out tc.StrTerField fld)
        {
            fld = new tc.StrTerField();
            fld.TotalLines = TotalLines; fld.TotalFonts = TotalFonts; fld.CurLine = CurLine; fld.CurCol = CurCol;
            // The cursor line is clamped to the last line, which always exists because text keeps
            // at least one line. font gets a new array from the fonts property, so changing it
            // does not change the line.
            fld.LineLen = text[Math.Min(CurLine, TotalLines - 1)].len; fld.pfmt = text[Math.Min(CurLine, TotalLines - 1)].pfmt;
            fld.font = text[Math.Min(CurLine, TotalLines - 1)].fonts; fld.modified = modified; fld.HtmlMode = HtmlMode; fld.TerWinRect = ClientRectangle;
            return true;
        }
        public bool GetTerFieldsAlt(out tc.StrTerField fld, int flags) { return GetTerFields(out fld); }
        public bool SetTerFields(tc.StrTerField fld)
        {
            // Only HtmlMode and modified are read back from fld. Counts, cursor and font values in
            // it have no effect.
            HtmlMode = fld.HtmlMode; modified = fld.modified;
            return true;
        }
        /// <summary>
        /// Returns the font of the character under the cursor, with the column clamped to the
        /// line's last character. An empty line gives font 0. Example: CurCol 10 on a 4-character
        /// line reads the font of character 3.
        /// </summary>
        private int GetCurFontId() { LineInfoRec l = text[Math.Min(CurLine, TotalLines - 1)]; return l.len == 0 ? 0 : l.fontList[Math.Min(CurCol, l.len - 1)]; }
        public int TerGetCurFont(int line, int col)
        {
            // A negative line means the cursor position, and col is then not used.
            if (line < 0) return GetCurFontId();
            LineInfoRec l = text[Math.Min(line, TotalLines - 1)];
            // The column is clamped into 0..len-1, so any col on a non-empty line reads a real
            // character.
            return l.len == 0 ? 0 : l.fontList[Math.Max(0, Math.Min(col, l.len - 1))];
        }
        public bool TerSetModify(bool modify) { modified = modify; return true; }
        public bool TerGetReadOnly() { return ReadOnly; }
        public bool TerSetReadOnly(bool ro) { ReadOnly = ro; return true; }
        /// <summary>
        /// Param 1 gives the line count; every other param gives 0.
        /// </summary>
        public int TerGetParam(int param) { return param == 1 ? TotalLines : 0; }
        public int TerGetSectParam(int sect, int param) { return 0; }
        public bool TerGetPageOrientEx(int sect, out int orient, out int flags) { orient = 0; flags = 0; return true; }
        public bool TerSetPageBkColor(Color color) { BackColor = color; return true; }
        public bool TerCommand(int command) { return true; }
        public bool TerGetDir(string path, out string dir) { dir = Path.GetDirectoryName(path ?? "") ?? ""; return true; }
        /// <summary>
        /// GDI+ substitutes another family when the face is not installed, so a name that differs
        /// means the face is missing. The using statement disposes the test font.
        /// </summary>
        public bool TerIsAvailableFont(string face) { using (Font f = new Font(face, 10)) return string.Equals(f.Name, face, StringComparison.OrdinalIgnoreCase); }
        public char[] TerFileToMem(string file, out int len)
        {
            // Reads the whole file as text, so len counts characters, not bytes.
            char[] data = File.ReadAllText(file).ToCharArray();
            len = data.Length;
            return data;
        }
        /// <summary>
        /// Replaces the whole text: every character gets font 0 and paragraph 0, and the path
        /// becomes DocName.
        /// </summary>
        public bool ReadTerFile(string file) { SetTerBuffer(File.ReadAllText(file), file); return true; }

        // ---- lines ----
        public int TerGetLine(int line, out string chars, out int[] fonts)
        {
            // The line is clamped at both ends, so a negative or too large number reads the first
            // or last line. chars includes the closing mark when the line has one.
            LineInfoRec l = text[Math.Max(0, Math.Min(line, TotalLines - 1))];
            chars = l.chars.ToString(); fonts = l.fonts;
            return l.len;
        }
        // Without fonts, the characters keep the fonts they had (a new one takes the last font).
        public bool TerSetLine(int line, string chars, int[] fonts)
        {
            if (line < 0 || line >= TotalLines) return false;
            LineInfoRec l = text[line];
            int[] old = l.fonts;
            l.chars.Clear(); l.chars.Append(chars ?? "");
            l.fontList.Clear();
            // When fonts is given, characters past its end get font 0. Without it, each character
            // takes the old font at its position, and positions past the old length take the old
            // last font. Example: old fonts [2,5] and new text "abcd" give 2,5,5,5; an empty old
            // line gives all 0. A mark inside chars does not split the line here.
            for (int i = 0; i < l.chars.Length; i++)
                l.fontList.Add(fonts != null ? (i < fonts.Length ? fonts[i] : 0) : old.Length == 0 ? 0 : old[Math.Min(i, old.Length - 1)]);
            Invalidate();
            return true;
        }
        public bool TerGetLineInfo(int line, out int x, out int offset, out int len, out int height, out int y, out int width, out int ParaFlags, out int CellId)
        {
            x = y = width = offset = 0;
            line = Math.Max(0, Math.Min(line, TotalLines - 1));
            // Positions and widths are not computed. height is a sixth of ScrResY, which is 16
            // with the default of 96.
            len = text[line].len; height = ScrResY / 6; ParaFlags = PfmtId[text[line].pfmt].flags; CellId = text[line].cid;
            return true;
        }
        public bool TerGetParaInfo(int line, out int LeftIndent, out int RightIndent, out int FirstIndent, out int TabId, out int BorderId, out int AuxId, out int shading, out int pflags, out int SpaceBefore, out int SpaceAfter, out int SpaceBetween, out int ParaFlags)
        {
            // A line out of range reads paragraph 0 through LineParaId.
            ParaRec p = PfmtId[LineParaId(line)];
            LeftIndent = p.LeftIndentTwips; RightIndent = p.RightIndentTwips; FirstIndent = p.FirstIndentTwips; TabId = p.TabId; BorderId = p.BltId;
            AuxId = p.AuxId; shading = p.shading; pflags = p.pflags; SpaceBefore = p.SpaceBefore; SpaceAfter = p.SpaceAfter; SpaceBetween = p.SpaceBetween; ParaFlags = p.flags;
            return true;
        }
        public bool TerSetParaId(int line, int ParaId, int count)
        {
            for (int i = Math.Max(0, line); i < TotalLines && i < line + Math.Max(1, count); i++) text[i].pfmt = ParaId;
            return true;
        }

        // Appends text at the end: each paragraph or cell mark closes the line it ends.
        public bool TerAppendTextEx2(string chars, int FontId, int ParaId, int CellId, int ParaFID, int InsertBefCell, int InsertBefFrame, bool repaint)
        {
            // null returns false and changes nothing. An empty string still sets modified.
            if (chars == null) return false;
            foreach (char c in chars)
            {
                // Always writes to text[TotalLines-1], the open line, so this only ever appends
                // and never inserts in the middle.
                LineInfoRec l = text[TotalLines - 1];
                // The paragraph, cell and frame ids apply only to a line that has no character
                // yet; a partly filled line keeps its own. A negative ParaId leaves the line's
                // paragraph unchanged.
                if (l.len == 0 && ParaId >= 0) l.pfmt = ParaId;
                if (l.len == 0) { l.cid = CellId > 0 ? CellId : 0; l.fid = ParaFID; }
                // The mark itself is stored as the line's last character with the same font, so
                // GetTerBuffer returns it.
                l.chars.Append(c); l.fontList.Add(FontId < 0 ? 0 : FontId);
                if (c == ParaChar || c == CellChar || c == RowChar)
                {
                    text = Grow(text, TotalLines + 1);
                    text[TotalLines] = new LineInfoRec { pfmt = l.pfmt };
                    TotalLines++;
                }
            }
            modified = true;
            if (repaint) Invalidate();
            return true;
        }
        /// <summary>
        /// Appends at the end of the document, not at the cursor, with no cell or frame.
        /// </summary>
        public bool TerInsertText(string chars, int FontId, int ParaId, bool repaint) { return TerAppendTextEx2(chars, FontId, ParaId, 0, 0, 0, 0, repaint); }
        public int TerSearchReplace2(string find, string replace, int flags, int from, int to)
        {
            // Works on the whole text with the marks included, so from and to count the mark
            // characters too.
            string all = GetTerBuffer();
            if ((flags & 4) == 0 || from < 0 || to < from || to >= all.Length)
                return find == null ? -1 : all.IndexOf(find, Math.Max(0, from), StringComparison.Ordinal);
            // Flag 4 replaces the characters from..to (inclusive) with the replacement text.
            string name = DocName;
            // The whole text is rebuilt, so line formatting resets to font 0 and paragraph 0. The
            // saved name is passed back so DocName is kept. Example: "abcdef" with from 1, to 3
            // and replace "X" gives "aXef" and returns 1.
            SetTerBuffer(all.Substring(0, from) + (replace ?? "") + all.Substring(to + 1), name);
            return from;
        }
        public bool SetTerBuffer(string data, string title)
        {
            // Only the line table is reset. Fonts, paragraphs, cells and lists created before
            // remain, and the new text is appended in font 0 and paragraph 0, outside any cell.
            text = new[] { new LineInfoRec() }; TotalLines = 1;
            TerAppendTextEx2(data ?? "", 0, 0, 0, 0, 0, 0, true);
            // A null title gives an empty name, so setting Data clears DocName.
            DocName = title ?? "";
            return true;
        }
        public string GetTerBuffer()
        {
            StringBuilder s = new StringBuilder();
            // Each line still ends with its mark, so passing the result back to SetTerBuffer
            // restores the same line breaks.
            for (int i = 0; i < TotalLines; i++) s.Append(text[i].chars);
            return s.ToString();
        }
        public string Data { get { return GetTerBuffer(); } set { SetTerBuffer(value, null); } }
        public bool GetTerCursorPos(out int line, ref int col) { line = CurLine; col = CurCol; return true; }
        public bool SetTerCursorPos(int line, int col, bool repaint)
        {
            // The line is clamped into the document, but only a negative column is corrected. col
            // can therefore lie past the line end until GetCurFontId clamps it on reading.
            CurLine = Math.Max(0, Math.Min(line, TotalLines - 1)); CurCol = col < 0 ? 0 : col;
            return true;
        }

        // ---- fonts ----
        public int TerCreateFont3(int reuse, bool shared, string face, int PointSize, int style, Color TextColor, Color TextBkColor, int FieldId, int AuxId, int Aux1Id, int CharStyId, int ParaStyId, int CharSet)
        {
            int id = reuse;
            // A reuse id inside the table overwrites that font in place; any other value appends a
            // new font. The new slot already holds a FontRec from Grow.
            if (id < 0 || id >= TotalFonts) { id = TotalFonts; TerFont = Grow(TerFont, TotalFonts + 1); TotalFonts++; }
            FontRec f = TerFont[id];
            // The point size is stored in twips (times 20), so 12 pt becomes 240.
            f.TypeFace = face; f.TwipsSize = PointSize * 20; f.style = style; f.TextColor = TextColor; f.TextBkColor = TextBkColor;
            f.FieldId = FieldId; f.AuxId = AuxId; f.Aux1Id = AuxId; f.CharStyId = CharStyId; f.CharSet = CharSet;
            // Keeps the field lists as long as the font table, so field lookups by this id stay in
            // range.
            while (FontField.Count <= id) { FontField.Add(null); FontFieldId.Add(0); }
            return id;
        }
        public bool GetFontInfo(int font, out string face, out int PointSize, out int style)
        {
            if (font < 0 || font >= TotalFonts) { face = null; PointSize = 0; style = 0; return false; }
            // Integer division, so 250 twips reads back as 12 pt.
            face = TerFont[font].TypeFace; PointSize = TerFont[font].TwipsSize / 20; style = TerFont[font].style;
            return true;
        }
        public int TerGetEffectiveFont() { return GetCurFontId(); }
        public int TerGetFontAux1Id(int font) { return font >= 0 && font < TotalFonts ? TerFont[font].Aux1Id : 0; }
        // the stand-in keeps no text direction on its fonts, and no picture sizes
        public int TerGetFlowFont(int font, int flow) { return font; }
        public int TerGetFontParam(int font, int param) { return 0; }
        public bool TerGetTextColor(int font, out Color TextColor, out Color TextBkColor)
        {
            // The font id is clamped into the table, so any int returns the colors of some font.
            FontRec f = TerFont[Math.Max(0, Math.Min(font, TotalFonts - 1))];
            TextColor = f.TextColor; TextBkColor = f.TextBkColor;
            return true;
        }
        public bool TerSetFontField(int font, int FieldId, string code)
        {
            while (FontField.Count <= font) { FontField.Add(null); FontFieldId.Add(0); }
            FontField[font] = code; FontFieldId[font] = FieldId;
            return true;
        }
        public bool TerGetFontFieldCode(int font, out string code)
        {
            code = font >= 0 && font < FontField.Count ? FontField[font] : null;
            // Returns true only when a code was stored. A font without one, or past the list,
            // gives null and false.
            return code != null;
        }
        // the font FontId with a field (a hyperlink) on it: a copy of the font that carries the field
        public int TerGetFieldFont(int FontId, int FieldId, string code)
        {
            // With no field id and no code, the font itself is returned. Otherwise each call
            // appends a new font copying face, size, style, colors and ids, then attaches the
            // field. Repeated calls with the same values therefore return different ids.
            if (FieldId <= 0 && string.IsNullOrEmpty(code)) return FontId;
            FontRec f = TerFont[Math.Max(0, Math.Min(FontId, TotalFonts - 1))];
            int id = TerCreateFont3(-1, true, f.TypeFace, f.TwipsSize / 20, f.style, f.TextColor, f.TextBkColor, FieldId, f.AuxId, f.Aux1Id, f.CharStyId, 0, f.CharSet);
            TerSetFontField(id, FieldId, code);
            return id;
        }
        public int TerGetFontFieldId(int font) { return font >= 0 && font < FontFieldId.Count ? FontFieldId[font] : 0; }

        // ---- paragraphs, lists and cells ----
        public int TerCreateParaId(int reuse, bool shared, int LeftIndent, int RightIndent, int FirstIndent, int TabId, int BltId, int AuxId, int shading, int pflags, int SpaceBefore, int SpaceAfter, int SpaceBetween, int flags)
        {
            // Passes balance 0 and a white background to TerCreateParaIdEx, with the same reuse
            // rule.
            return TerCreateParaIdEx(reuse, shared, LeftIndent, RightIndent, FirstIndent, TabId, 0, AuxId, shading, pflags, SpaceBefore, SpaceAfter, SpaceBetween, flags, BltId, Color.White);
        }
        public int TerCreateParaIdEx(int reuse, bool shared, int LeftIndent, int RightIndent, int FirstIndent, int TabId, int balance, int AuxId, int shading, int pflags, int SpaceBefore, int SpaceAfter, int SpaceBetween, int flags, int BltId, Color BkColor)
        {
            int id = reuse;
            // Same rule as for fonts: a reuse id inside the table overwrites that record;
            // otherwise a new record is appended.
            if (id < 0 || id >= TotalPfmts) { id = TotalPfmts; PfmtId = Grow(PfmtId, TotalPfmts + 1); TotalPfmts++; }
            ParaRec p = PfmtId[id];
            p.LeftIndentTwips = LeftIndent; p.RightIndentTwips = RightIndent; p.FirstIndentTwips = FirstIndent; p.TabId = TabId; p.AuxId = AuxId;
            p.shading = shading; p.pflags = pflags; p.SpaceBefore = SpaceBefore; p.SpaceAfter = SpaceAfter; p.SpaceBetween = SpaceBetween;
            p.flags = flags; p.BltId = BltId; p.BkColor = BkColor;
            return id;
        }
        // A paragraph id with one more property: the stand-in's paragraph ids are not shared, so the id itself takes it.
        public int TerSetParaIdWidthHeight(int ParaId, int width, int height)
        {
            // Paragraph 0, the default record, and unknown ids are left unchanged and returned as
            // given. The flow, border-color and div setters below follow the same rule.
            if (ParaId <= 0 || ParaId >= TotalPfmts) return ParaId;
            PfmtId[ParaId].FrameWidth = width; PfmtId[ParaId].FrameHeight = height;
            return ParaId;
        }
        public int TerSetParaIdTextFlow(int ParaId, int flow)
        {
            if (ParaId > 0 && ParaId < TotalPfmts) PfmtId[ParaId].flow = flow;
            return ParaId;
        }
        public int TerSetParaIdBorderColor(int ParaId, Color color, int space)
        {
            if (ParaId > 0 && ParaId < TotalPfmts) PfmtId[ParaId].BorderColor = color;
            return ParaId;
        }
        public int TerSetParaIdDiv(int ParaId, int DivId)
        {
            if (ParaId > 0 && ParaId < TotalPfmts) PfmtId[ParaId].DivId = DivId;
            return ParaId;
        }
        /// <summary>
        /// With create, the next list id is returned, starting at 1; otherwise id comes back
        /// unchanged.
        /// </summary>
        public int TerEditList(bool create, int id, bool delete, string name, bool update, int flags) { return create ? ++ListCount : id; }
        public int TerEditListOr(bool create, int id, bool delete, int ListId, bool update, int flags)
        {
            if (!create) return id;
            // The returned id indexes ListOrList, and slot 0 is already taken, so the first id is
            // 1.
            ListOrList.Add(ListId);
            return ListOrList.Count - 1;
        }
        public bool TerEditListLevel(bool create, int ListId, int level, int start, int type, int flags, string text, int font, int indent)
        {
            // There is one entry per list and level; storing the same pair again replaces its
            // text. ParaListType decides numbered or bullet from level 0.
            ListLevelText[ListId * 16 + level] = text;
            return true;
        }
        public int TerCreateListBulletId2(int ListOrId, int level, int style)
        {
            // The bullet id is its index in BulletListOr, starting at 1.
            BulletListOr.Add(ListOrId);
            return BulletListOr.Count - 1;
        }
        public int TerCreateCellId(bool NewRow, int PrevCell, int align, int indent, int height, int width, int border, int BorderWidth, int shading, int ColSpan, int RowSpan, int VAlign, int flags, int level)
        {
            // Rows start at 1. The first cell made always opens a row; later cells open one only
            // when NewRow is set. Example: NewRow false, false, true gives rows 1, 1, 2.
            if (NewRow || TotalCells == 1) CurRow++;
            cell = Grow(cell, TotalCells + 1);
            CellRec c = cell[TotalCells];
            c.CellId = TotalCells; c.row = CurRow; c.width = width; c.ColSpan = ColSpan; c.RowSpan = RowSpan; c.level = level; c.PrevCell = PrevCell;
            // Returns the new cell's id, then counts the cell.
            return TotalCells++;
        }

        // A plain view: the lines top to bottom in the control's font.
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            int y = 2;
            // Draws one line per row from the top, each Font.Height+2 pixels below the last, until
            // the control's height. The marks are trimmed, and the per-character fonts are not
            // used.
            for (int i = 0; i < TotalLines && y < Height; i++)
            {
                pe.Graphics.DrawString(text[i].chars.ToString().TrimEnd(ParaChar, CellChar, RowChar), Font, Brushes.Black, 2, y);
                y += Font.Height + 2;
            }
        }
    }
}
