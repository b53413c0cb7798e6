/*
 * Turns HTML table-cell tags into cell records on the `tern` object, and also sets list-item
 * indents and emits cell, row and paragraph markers. `CreateCell` closes any open cell through
 * `SendMarker`, then lets `CreateColSpanCells` emit filler cells for columns still covered by row
 * spans from earlier rows. It then reads ROWSPAN/COLSPAN, fills `tbl.cell` through `GetCellProps`
 * and registers the cell through `SetCellId`. All of these share the table object from
 * `GetTablePtr` (CurCol, span arrays, `cell`, NewRow, InCell, CellId) and the group at
 * `html.GroupLevel`. `SetCellId` must run after the cell properties and spans are final, because
 * it reads them and replaces `CellId`.
 */
namespace CalvoTia.HT {
using CalvoTia.TE;

using System;
using System.Drawing;
using System.Windows.Forms;

using htmfile = System.IO.StreamReader;
using ternFile = System.IO.Stream;
using htmchar = System.Char;

/**********************************************************************/
/*
**  CREATE A CELL                     CreateCell
**  CREATE SPANNED CELLS              CreateColSpanCells
**  GET/ADJUST CELL PROPERTIES        GetCellProps
**  SET LIST ITEM INDENTS             SetOpenList
**  GET CURRENT TABLE                 GetTablePtr
**  SET A CELL IN THE TABLE           SetCellId
**  SEND MARKER TO TERN               SendMarker
*/
partial class CIn : COp {

/**********************************************************************/
/*
**  Flag values used for cells, rows and paragraphs
*/
private static class CellFlags {
    // paragraph flags
    internal const int PFA_CJUST = 1;
    internal const int PFA_RJUST = 2;
    internal const int PFA_LJUST = 1024;
    internal const int PFA_JUST = 2048;
    /// <summary>
    /// Mask of all four justification bits, cleared before a new alignment is ORed in so only one
    /// alignment survives.
    /// </summary>
    internal const int PFA_ALIGN = PFA_CJUST | PFA_RJUST | PFA_LJUST | PFA_JUST;
    internal const int PFA_NOWRAP = 16;
    internal const int PFA_STARTPARA = 131072;
    internal const int PFA_ENDPARA = 262144;

    // style properties used
    internal const int HTSPROP_COL_USED = 256;
    internal const int HTSPROP_BKCOLOR_USED = 512;
    internal const int HTSPROP_VALIGN_USED = 4096;
    internal const int HTSPROP_JUST_USED = 65536;
    internal const int HTSPROP_WIDTH_USED = 131072;
    internal const int HTSPROP_HEIGHT_USED = 262144;
    internal const int HTSPROP_SPACEBEFORE_USED = 1048576;
    internal const int HTSPROP_SPACEAFTER_USED = 2097152;
    internal const int HTSPROP_BORDERWID_USED = 4194304;
    internal const int HTSPROP_BORDERCOLOR_USED = 8388608;
    internal const int HTSPROP_PAGEBREAK_USED = 67108864;

    // second set of style properties used
    internal const int HTSPROP2_BRDRTOP_USED = 1;
    internal const int HTSPROP2_BRDRTOPCOLOR_USED = 2;
    internal const int HTSPROP2_BRDRBOT_USED = 4;
    internal const int HTSPROP2_BRDRBOTCOLOR_USED = 8;
    internal const int HTSPROP2_BRDRLEFT_USED = 16;
    internal const int HTSPROP2_BRDRLEFTCOLOR_USED = 32;
    internal const int HTSPROP2_BRDRRIGHT_USED = 64;
    internal const int HTSPROP2_BRDRRIGHTCOLOR_USED = 128;
    internal const int HTSPROP2_PADDINGLEFT_USED = 256;
    internal const int HTSPROP2_PADDINGRIGHT_USED = 512;
    internal const int HTSPROP2_PADDINGTOP_USED = 1024;
    internal const int HTSPROP2_PADDINGBOT_USED = 2048;

    // cell vertical alignment
    internal const int RROW_VA_CENTER = 4096;
    /// <summary>
    /// Vertical-alignment values are ORed straight into the cell flags in SetCellId; top alignment
    /// is 0 and adds no bit.
    /// </summary>
    internal const int RROW_VA_BOTTOM = 8192;
    internal const int RROW_VA_BASETEXT = 65536;

    // row flags
    internal const int RROW_RIGHT2LEFT = 65536;
    internal const int RROW_LINE_AUTO = 524288;
    internal const int RROW_LINE_FIXED = 8388608;
    internal const int RROW_AUTOFIT = 16777216;

    // cell flags
    internal const int CELF_TABLE = 32;
    /// <summary>
    /// 160 contains the CELF_TABLE bit (32), so a header cell carries the table-cell bit as well.
    /// </summary>
    internal const int CELF_HEADER = 160;
    internal const int CELF_3D = 131072;
    internal const int CELF_HIDDEN = 4194304;

    // cell parameters
    internal const int CELLPROP_TABLE_BKGND_PICT = 14;
    internal const int CELLPROP_BKGND_PICT = 15;
    internal const int CELLPROP_TEXT_ANGLE = 16;

    internal const int SPF_CENTER = 1;
    internal const int HTSFLAG2_CELLKEEP_PART = 512;
    internal const int PLIST_NEW_LIST = 8192;

    /// <summary>
    /// ROWSPAN is clamped below MAX_CELL_SPANS and CurCol+COLSPAN below MAX_COLS in CreateCell;
    /// GetTablePtr clamps the nesting index below MAX_TABLE_LEVELS.
    /// </summary>
    internal const int MAX_CELL_SPANS = 300;
    internal const int MAX_COLS = 300;
    internal const int MAX_TABLE_LEVELS = 19;

    /// <summary>
    /// Form feed appended after a marker by SendMarker when the group style asks for a page break.
    /// </summary>
    internal const char PAGE_CHAR = '\f';
    }

/**********************************************************************/
/*
**  SUMMARY:  Create a table cell.
**            Sends the end of cell marker for the previous cell,
**            gets the row and column spans and the cell properties,
**            builds CellId and sets justification and wrapping
**            for the cell text.
*/
internal bool CreateCell (hc.ClsHtml html)
{
// Walks the extra columns covered by COLSPAN, starting at 1 because the head column is set
// separately.
int index;
// Width taken from the per-column template; when positive it overrides whatever width GetCellProps
// computes. 0 means no column width.
int oldw = 0;
int GrpLvl = html.GroupLevel;
hc.ClsHtmlGroup[] grp = html.group;
hc.ClsHtmlTable tbl = GetTablePtr (html);

    // Closes the previous cell only when a cell is open and this is not the first cell of a new
    // row. A trailing paragraph mark is deleted first when the paragraph already ended, then the
    // cell marker is sent and the group level is popped once, never below 0.
    if (!tbl.NewRow && tbl.InCell) {
        if (html.ParaEnded)
            DelLastBreak (html, e.ParaChar);
        if (!SendMarker (html, tern.CellChar, true))
            return false;
        if (html.GroupLevel > 0)
            html.GroupLevel--;
        }

    // Must run before CurCol is used, because it emits filler cells for columns occupied by row
    // spans from above and moves CurCol past them. This leaves CurCol on the first free column.
    CreateColSpanCells(html);

    // A column template, when present, becomes the cell's starting properties. A white template
    // background counts as unset and takes the back color of the cell that was current before.
    // Inside a thead, a white background and a zero alignment inherit from `tbl.thead`. Otherwise
    // the cell starts from the row defaults.
    if (tbl.CurCol < tbl.TotalGrpCols
        && tbl.col != null) {
        System.Drawing.Color clr = tbl.cell.CellBackColor;
        tbl.cell = tbl.col[tbl.CurCol];
        if (tbl.cell.CellBackColor == CalvoTia.TE.tc.CLR_WHITE)
            tbl.cell.CellBackColor = clr;
        oldw = tbl.cell.CellWidth;
        if (grp[GrpLvl].InTHead) {
            if (IsSameColor (tbl.cell.CellBackColor, hc.CLR_WHITE))
                tbl.cell.CellBackColor = tbl.thead.CellBackColor;
            if (tbl.cell.CellAlign == 0)
                tbl.cell.CellAlign = tbl.thead.CellAlign;
            }
        }
    else tbl.cell = tbl.row;
    /*
     *  Get number of rows and columns spanned
     *  Set tbl.TblRowSpan[tbl.CurCol] and
     *  tbl.TblColSpan[tbl.CurCol] to use
     *  when creating the spanned cells
     *
     *  RowSpan must be < MAX_CELL_SPANS
     *  CurCol + ColSpan must be < MAX_COLS
     */

    if (ExtractHtmlAttrib (html.CtrlArgs, "ROWSPAN", out e.TempString)) {
        // ROWSPAN is clamped to 1..MAX_CELL_SPANS-1: 500 becomes 299, and 0 or a negative value
        // becomes 1. A missing attribute means 1.
        tbl.RowSpan = ToInt (e.TempString);
        if (tbl.RowSpan >= CellFlags.MAX_CELL_SPANS)
            tbl.RowSpan = CellFlags.MAX_CELL_SPANS-1;
        if (tbl.RowSpan < 1)
            tbl.RowSpan = 1;
        }
    else tbl.RowSpan = 1;
    // Stores the rows still to come below this one, so ROWSPAN=3 stores 2; CreateColSpanCells
    // counts this down row by row.
    tbl.TblRowSpan[tbl.CurCol] = tbl.RowSpan-1;

    if (ExtractHtmlAttrib (html.CtrlArgs, "COLSPAN", out e.TempString)) {
        // ColSpan is clamped so CurCol+ColSpan stays below MAX_COLS. At CurCol 295, COLSPAN=10
        // becomes 300-1-295 = 4. It is then raised to at least 1.
        tbl.ColSpan = ToInt (e.TempString);
        if (tbl.CurCol+tbl.ColSpan >= CellFlags.MAX_COLS)
            tbl.ColSpan = CellFlags.MAX_COLS-1-tbl.CurCol;
        if (tbl.ColSpan < 1)
            tbl.ColSpan = 1;
        }
    else tbl.ColSpan = 1;
    // The head column keeps the span width. Covered columns get 0 in both arrays, so
    // CreateColSpanCells never starts a filler cell in the middle of a span.
    tbl.TblColSpan[tbl.CurCol] = tbl.ColSpan;

    for (index=1; index < tbl.ColSpan; index++) {
        tbl.TblColSpan[tbl.CurCol+index] = 0;
        tbl.TblRowSpan[tbl.CurCol+index] = 0;
        }
    // Fills tbl.cell from the group style and the tag attributes. GetCellProps multiplies widths
    // by ColSpan, so the spans must be set first.
    GetCellProps(html, ref tbl.cell);
    if (oldw > 0)
        tbl.cell.CellWidth = oldw;

    // Registers the cell with tern using the finished spans and properties, and replaces
    // tbl.CellId, which the SaveTag call below keys on.
    if (!SetCellId(html))
        return false;

    // Keeps the width of a row-spanning cell so the filler cells in the following rows get the
    // same width.
    if (tbl.RowSpan > 1)
        tbl.TblRowSpanWidth [tbl.CurCol] = tbl.cell.CellWidth;

    if (ExtractHtmlAttrib (html.CtrlArgs, "qfn", out e.TempString))
        SaveTag (1, tbl.CellId, e.TempString);

    // Moves past every spanned column. TotalCols records the widest row seen, which bounds the
    // filler-cell scan in CreateColSpanCells.
    tbl.CurCol += tbl.ColSpan;
    if (tbl.CurCol > tbl.TotalCols)
        tbl.TotalCols = tbl.CurCol;

    /*
     *  set justification for cell as centered if <TH>
     *  set any cell default properties
     */
    GrpLvl = html.GroupLevel;
    // Clears any inherited alignment, then applies the cell alignment, or centers the text when
    // the tag is th and no cell alignment exists.
    grp[GrpLvl].ParaFlags = hc.ResetUintFlag (ref grp[GrpLvl].ParaFlags,
                                CellFlags.PFA_ALIGN);
    if (True (tbl.cell.CellAlign))
        grp[GrpLvl].ParaFlags |= tbl.cell.CellAlign;
    else if (OurCmp (html.CurWord, "th"))
        grp[GrpLvl].ParaFlags |= CellFlags.PFA_CJUST;

    // The cell alignment is applied again. Without one, the ALIGN attribute is mapped; "middle"
    // counts as center, and an unrecognised value leaves the alignment cleared.
    if (True(tbl.cell.CellAlign)) {
        grp[GrpLvl].ParaFlags = hc.ResetUintFlag (ref grp[GrpLvl].ParaFlags,
                                    CellFlags.PFA_ALIGN);
        grp[GrpLvl].ParaFlags |= tbl.cell.CellAlign;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "ALIGN", out e.TempString)) {
        grp[GrpLvl].ParaFlags = hc.ResetUintFlag (ref grp[GrpLvl].ParaFlags,
                                    CellFlags.PFA_ALIGN);
        if (OurCmp (e.TempString, "center")) grp[GrpLvl].ParaFlags |= CellFlags.PFA_CJUST;
        if (OurCmp (e.TempString, "middle")) grp[GrpLvl].ParaFlags |= CellFlags.PFA_CJUST;
        if (OurCmp (e.TempString, "right"))  grp[GrpLvl].ParaFlags |= CellFlags.PFA_RJUST;
        if (OurCmp (e.TempString, "justify"))grp[GrpLvl].ParaFlags |= CellFlags.PFA_JUST;
        if (OurCmp (e.TempString, "left"))   grp[GrpLvl].ParaFlags |= CellFlags.PFA_LJUST;
        }

    // Only the presence of NOWRAP matters; its value is not read.
    if (ExtractHtmlAttrib (html.CtrlArgs, "NOWRAP", out e.TempString))
        grp[GrpLvl].ParaFlags1 |= CellFlags.PFA_NOWRAP;
    else hc.ResetUintFlag (ref grp[GrpLvl].ParaFlags1, CellFlags.PFA_NOWRAP);

    // Marks the cell open so the next CreateCell closes it, and lets the cell's text through
    // again.
    tbl.InCell = true;
    html.IgnoreText = false;
    return true;
    }


/**************************************************************/
/*
**  Get cell style properties
**     Cell width and height, OR
**     Width and height for cells with RowSpans>1
**     Gets copied in SetCellId
*/
private bool GetCellProps (hc.ClsHtml html,
                           ref hc.StrHtmlCell cell)
{
// First holds the sum of left and right padding; it is reused for the same sum from the inline
// style below.
int index;
int GrpLvl = html.GroupLevel;
int val;
hc.ClsHtmlGroup[] grp = html.group;
hc.ClsHtmlTable tbl = GetTablePtr(html);
string str;
bool CvRel = false;

    // The group's style id, used to index e.HtsStyle.
    val = grp[GrpLvl].StyId;
    index = 0;
    // Left and right style paddings are summed and halved into one symmetric padding. For example,
    // 100 and 60 give 80. The old cellpadding, converted to twips, is taken out of CellMargin and
    // the average is added. cellpadding itself is kept in screen units.
    if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_PADDINGLEFT_USED)) {
        cell.CellPaddingLeft = e.HtsStyle[val].PaddingLeft;
        index += e.HtsStyle[val].PaddingLeft;
        }
    if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_PADDINGRIGHT_USED)) {
        cell.CellPaddingRight = e.HtsStyle[val].PaddingRight;
        index += e.HtsStyle[val].PaddingRight;
        }
    if (index > 0) {
        index /= 2;
        cell.CellMargin -= ScrToTwipsX (cell.cellpadding);
        cell.cellpadding = TwipsToScrX (index);
        cell.CellMargin += index;
        }

    // Top and bottom paddings are converted to screen units; SetCellId converts them back for
    // tern.
    if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_PADDINGTOP_USED))
        cell.CellPaddingTop = TwipsToScrY (e.HtsStyle[val].PaddingTop);
    if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_PADDINGBOT_USED))
        cell.CellPaddingBot = TwipsToScrY (e.HtsStyle[val].PaddingBot);

    // At least 1, because the width adjustments below multiply by ColSpan.
    if (tbl.ColSpan < 1)
        tbl.ColSpan = 1;

        // The style width wins over the width attribute. A positive width grows by twice the
        // spacing plus padding for each spanned column: spacing 2, padding 1 and ColSpan 3 add
        // ScrToTwipsX(6)*3. A zero or negative width is left unchanged, and no width at all gives
        // 0, meaning automatic.
        if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_WIDTH_USED)) {
        cell.CellWidth = grp[GrpLvl].width;
        if (cell.CellWidth > 0)
                    cell.CellWidth += (ScrToTwipsX(2*(cell.cellspacing + cell.cellpadding)))*tbl.ColSpan;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "width", out e.TempString)) {
        cell.CellWidth = SizeToTwips(e.TempString, true, true, ref CvRel);
        if (cell.CellWidth > 0) // ignore 0 width
                    cell.CellWidth += (ScrToTwipsX(2*(cell.cellspacing + cell.cellpadding)))*tbl.ColSpan;
        }
    else cell.CellWidth = 0;

    int height, len;
    // A height on a single-row cell only raises the row height, so the row takes its tallest cell.
    // On a row-spanning cell, a positive height is kept as SpanHeight for SetCellId. Attribute
    // heights ending in '%' are skipped, and the others are read as screen units.
    if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_HEIGHT_USED)) {
        height = grp[GrpLvl].height;
        if (tbl.RowSpan == 1 && height > tbl.RowHeight)
            tbl.RowHeight = height;
        if (tbl.RowSpan > 1 && height > 0)
            tbl.cell.SpanHeight = height;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "height", out e.TempString)) {
        len = e.TempString.Length;
        if (len > 0 && e.TempString[len-1] != '%') {
            height = ToInt (e.TempString);
            height = ScrToTwipsX(height);
            if (tbl.RowSpan == 1 && height > tbl.RowHeight)
                tbl.RowHeight = height;
            if (tbl.RowSpan > 1 && height > 0)
                tbl.cell.SpanHeight = height;
            }
        }

    // A style color wins and resets the text background to white. An explicit white from an
    // attribute becomes CLR_WHITE_FORCE, so CreateCell's rule that plain white means unset does
    // not drop it. "transparent" leaves the color as it was.
    if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_BKCOLOR_USED)) {
        cell.CellBackColor = grp[GrpLvl].StyBkColor;
        grp[GrpLvl].TextBkColor = CalvoTia.TE.tc.CLR_WHITE;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "bgcolor", out e.TempString)) {
        cell.CellBackColor = ExtractColor (e.TempString);
        if (IsSameColor (cell.CellBackColor, CalvoTia.TE.tc.CLR_WHITE))
            cell.CellBackColor = CalvoTia.TE.tc.CLR_WHITE_FORCE;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "background-color", out e.TempString)) {
        if (strcmpi (e.TempString, "transparent") != 0) {
            cell.CellBackColor = ExtractColor (e.TempString);
            if (IsSameColor (cell.CellBackColor, CalvoTia.TE.tc.CLR_WHITE))
                cell.CellBackColor = CalvoTia.TE.tc.CLR_WHITE_FORCE;
            }
        }

    if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_COL_USED)) {
        grp[GrpLvl].TextColor = grp[GrpLvl].StyColor;
        }

    // Either attribute becomes a picture id through InsertHtmlPict. Without one, PictId is reset
    // to 0 so a template picture does not carry over.
    if (ExtractHtmlAttrib (html.CtrlArgs, "background", out e.TempString) ||
        ExtractHtmlAttrib (html.CtrlArgs, "background-image", out e.TempString)) {
        str = e.TempString;
        cell.PictId = InsertHtmlPict (str, 0);
        }
    else cell.PictId = 0;

    // A style alignment is taken from the group's paragraph flags, keeping only the alignment
    // bits. Otherwise align or text-align are mapped to justification bits.
    if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_JUST_USED)) {
        hc.ResetUintFlag (ref cell.CellAlign, CellFlags.PFA_ALIGN);
        cell.CellAlign = grp[GrpLvl].ParaFlags & CellFlags.PFA_ALIGN;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "align", out e.TempString)
         || ExtractHtmlAttrib (html.CtrlArgs, "text-align", out e.TempString)) {
        hc.ResetUintFlag (ref cell.CellAlign, CellFlags.PFA_ALIGN);
        if (OurCmp (e.TempString, "center")) cell.CellAlign |= CellFlags.PFA_CJUST;
        if (OurCmp (e.TempString, "middle")) cell.CellAlign |= CellFlags.PFA_CJUST;
        if (OurCmp (e.TempString, "right"))  cell.CellAlign |= CellFlags.PFA_RJUST;
        if (OurCmp (e.TempString, "justify"))cell.CellAlign |= CellFlags.PFA_JUST;
        if (OurCmp (e.TempString, "left"))   cell.CellAlign |= CellFlags.PFA_LJUST;
        }

    int vert;
    // Style codes map as 3 to center, 2 to bottom and 4 to base text; every other code gives 0.
    // Without a style value, the valign attribute is used, and with neither the row's vertical
    // alignment is inherited.
    if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_VALIGN_USED)) {
        vert = grp[GrpLvl].sty.valign;
        if (vert == 1)
            cell.CellVertAlign = 0;
        else if (vert == 3)
            cell.CellVertAlign = CellFlags.RROW_VA_CENTER;
        else if (vert == 2)
            cell.CellVertAlign = CellFlags.RROW_VA_BOTTOM;
        else if (vert == 4)
            cell.CellVertAlign = CellFlags.RROW_VA_BASETEXT;
        else cell.CellVertAlign = 0;
        }
    else if (ExtractHtmlAttrib (html.CtrlArgs, "valign", out e.TempString)) {
        if (OurCmp (e.TempString, "center")) cell.CellVertAlign = CellFlags.RROW_VA_CENTER;
        else if (OurCmp (e.TempString, "middle")) cell.CellVertAlign = CellFlags.RROW_VA_CENTER;
        else if (OurCmp (e.TempString, "bottom")) cell.CellVertAlign = CellFlags.RROW_VA_BOTTOM;
        else cell.CellVertAlign = 0;
        }
    else cell.CellVertAlign = tbl.row.CellVertAlign;

    /****************
    find cell border properties
    ***************/
    string s1, s2;
    int width;
    bool fore, back;
    System.Drawing.Color clr;
// The table's rules setting gives default widths of 20 on all sides, top and bottom, or left and
// right, and turns off 3D borders. Later steps can override these.
if (tbl.rules == 1) {   //all
    cell.Border3D = false;
    cell.CellRightWidth = cell.CellLeftWidth
        = cell.CellBotWidth = cell.CellTopWidth = 20;
    } 
else if (tbl.rules == 2) {  //row
    cell.Border3D = false;
    cell.CellBotWidth = cell.CellTopWidth = 20;
    }
else if (tbl.rules == 3) { //column
    cell.Border3D = false;
    cell.CellRightWidth = cell.CellLeftWidth = 20;
    }

 // If any per-side border appears in the style, all four widths are zeroed first, so sides not
 // named end up with no border. The general width and color are applied next, and the per-side
 // values after them, so per-side values win. The mask adds distinct bits, which equals ORing
 // them.
 if (True(grp[GrpLvl].StyProp2Used & (
              CellFlags.HTSPROP2_BRDRTOP_USED
            + CellFlags.HTSPROP2_BRDRBOT_USED
            + CellFlags.HTSPROP2_BRDRLEFT_USED
            + CellFlags.HTSPROP2_BRDRRIGHT_USED))) {
    cell.Border3D = false;
    cell.CellRightWidth = cell.CellLeftWidth
        = cell.CellBotWidth = cell.CellTopWidth = 0;
    }
  if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_BORDERWID_USED)) {
    cell.CellRightWidth = cell.CellLeftWidth
        = cell.CellBotWidth = cell.CellTopWidth
        = grp[GrpLvl].sty.BorderWidth;
    }
  if (True(grp[GrpLvl].StyPropUsed & CellFlags.HTSPROP_BORDERCOLOR_USED)) {
    cell.CellRightColor = cell.CellLeftColor
        = cell.CellBotColor = cell.CellTopColor
        = grp[GrpLvl].sty.BorderColor;
    }
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRTOP_USED))
      cell.CellTopWidth = grp[GrpLvl].sty.BrdrTopWidth;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRBOT_USED))
      cell.CellBotWidth = grp[GrpLvl].sty.BrdrBotWidth;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRLEFT_USED))
      cell.CellLeftWidth = grp[GrpLvl].sty.BrdrLeftWidth;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRRIGHT_USED))
      cell.CellRightWidth = grp[GrpLvl].sty.BrdrRightWidth;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRTOPCOLOR_USED))
      cell.CellTopColor = grp[GrpLvl].sty.BrdrTopColor;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRBOTCOLOR_USED))
      cell.CellBotColor = grp[GrpLvl].sty.BrdrBotColor;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRLEFTCOLOR_USED))
      cell.CellLeftColor = grp[GrpLvl].sty.BrdrLeftColor;
  if (True(grp[GrpLvl].StyProp2Used & CellFlags.HTSPROP2_BRDRRIGHTCOLOR_USED))
      cell.CellRightColor = grp[GrpLvl].sty.BrdrRightColor;

  if (html.IsFakeTag) { // no border for fake Word tags
      cell.CellRightWidth = cell.CellLeftWidth
            = cell.CellBotWidth = cell.CellTopWidth = 0;
        }

  // The inline style attribute is read last, so its values override the style and attribute values
  // above. Padding is averaged the same way as the style padding.
  if (ExtractHtmlAttrib (html.CtrlArgs, "style", out str)) {
    index = 0;
    if (ExtractSpanStyleAttrib (str, "padding-left", out s2)) {
        cell.CellPaddingLeft = SizeToTwips(s2, true, true, ref CvRel);
        index += SizeToTwips(s2, true, true, ref CvRel);
        }
    if (ExtractSpanStyleAttrib (str, "padding-right", out s2)) {
        cell.CellPaddingRight = SizeToTwips(s2, true, true, ref CvRel);
        index += SizeToTwips(s2, true, true, ref CvRel);
        }
    if (index > 0) {
        index /= 2;
        cell.CellMargin -= ScrToTwipsX (cell.cellpadding);
        cell.cellpadding = TwipsToScrX (index);
        cell.CellMargin += index;
        }
    if (ExtractSpanStyleAttrib (str, "padding-top", out s2)) {
        height = SizeToTwips(s2, true, true, ref CvRel);
        cell.CellPaddingTop = TwipsToScrY (height);
        }
    if (ExtractSpanStyleAttrib (str, "padding-bot", out s2)) {
        height = SizeToTwips(s2, true, true, ref CvRel);
        cell.CellPaddingBot = TwipsToScrY (height);
        }

    // Unlike the attribute width, this adds only the cell spacing, multiplied by ColSpan.
    if (ExtractSpanStyleAttrib (str, "width", out s1)) {
        cell.CellWidth = SizeToTwips(s1, true, true, ref CvRel);
        if (cell.CellWidth > 0)
                    cell.CellWidth += (ScrToTwipsX (2*cell.cellspacing))*tbl.ColSpan;
        }

    // Same height rule as above: the single-row height raises RowHeight, and a row-spanning height
    // becomes SpanHeight.
    if (ExtractSpanStyleAttrib (str, "height", out s2)) {
        height = SizeToTwips(s2, true, true, ref CvRel);
        if (tbl.RowSpan == 1 && height > tbl.RowHeight)
            tbl.RowHeight = height;
        if (tbl.RowSpan > 1 && height > 0)
            tbl.cell.SpanHeight = height;
        }

    // "tb-rl" gives a text angle of 270; SetCellId passes any non-zero angle to tern.
    if (ExtractSpanStyleAttrib (str, "writing-mode", out s2)) {
        if (OurCmp(s2, "tb-rl"))
            tbl.cell.TextAngle = 270;
        else tbl.cell.TextAngle = 0;
        }

    // Only "hidden" changes IsHidden; other values do not clear it.
    if (ExtractSpanStyleAttrib (str, "visibility", out s2)) {
        if (OurCmp(s2, "hidden"))
            tbl.cell.IsHidden = true;
        }
    // GetStyBorder reports through fore and back whether a width and a color were found, and each
    // is applied to all four sides only when found.
    if (ExtractSpanStyleAttrib (str, "border", out s1)) {
      s2 = s1;
      GetStyBorder (html, s2, out fore, out width, out back, out clr);
      if (fore) {
        cell.CellRightWidth = cell.CellLeftWidth
            = cell.CellBotWidth = cell.CellTopWidth = width;
        cell.Border3D = false;
        }
      if (back) {
        cell.CellRightColor = cell.CellLeftColor
            = cell.CellBotColor = cell.CellTopColor = clr;
        }
      }

    // The per-side shorthands override single sides after the general border, and always turn off
    // 3D, even when nothing was parsed.
    if (ExtractSpanStyleAttrib (str, "border-top", out s1)) {
      s2 = s1;
      GetStyBorder (html, s2, out fore, out width, out back, out clr);
      if (fore)
          cell.CellTopWidth = width;
      if (back)
          cell.CellTopColor = clr;
      cell.Border3D = false;
      }
    if (ExtractSpanStyleAttrib (str, "border-bottom", out s1)) {
      s2 = s1;
      GetStyBorder (html, s2, out fore, out width, out back, out clr);
      if (fore)
          cell.CellBotWidth = width;
      if (back)
          cell.CellBotColor = clr;
      cell.Border3D = false;
      }
    if (ExtractSpanStyleAttrib (str, "border-left", out s1)) {
      s2 = s1;
      GetStyBorder (html, s2, out fore, out width, out back, out clr);
      if (fore)
          cell.CellLeftWidth = width;
      if (back)
          cell.CellLeftColor = clr;
      cell.Border3D = false;
      }
    if (ExtractSpanStyleAttrib (str, "border-right", out s1)) {
      s2 = s1;
      GetStyBorder (html, s2, out fore, out width, out back, out clr);
      if (fore)
          cell.CellRightWidth = width;
      if (back)
          cell.CellRightColor = clr;
      cell.Border3D = false;
      }

    // The mso-border-*-alt widths come after the border shorthands and so replace their widths.
    if (ExtractSpanStyleAttrib (str, "mso-border-alt", out s1)) {
        cell.CellRightWidth = cell.CellLeftWidth = cell.CellBotWidth
            = cell.CellTopWidth = ExtractBorderWidth (html, s1);
        cell.Border3D = false;
        }
    if (ExtractSpanStyleAttrib (str, "mso-border-top-alt", out s1)) {
        cell.CellTopWidth = ExtractBorderWidth (html, s1);
        cell.Border3D = false;
        }
    if (ExtractSpanStyleAttrib (str, "mso-border-bottom-alt", out s1)) {
        cell.CellBotWidth = ExtractBorderWidth (html, s1);
        cell.Border3D = false;
        }
    if (ExtractSpanStyleAttrib (str, "mso-border-left-alt", out s1)) {
        cell.CellLeftWidth = ExtractBorderWidth (html, s1);
        cell.Border3D = false;
        }
    if (ExtractSpanStyleAttrib (str, "mso-border-right-alt", out s1)) {
        cell.CellRightWidth = ExtractBorderWidth (html, s1);
        cell.Border3D = false;
        }

    // background-color is used unless it is "transparent". The background shorthand counts as a
    // color only when it has neither "transparent" nor "url".
    if (ExtractSpanStyleAttrib (str, "background-color", out s1)) {
        if (strcmpi (s1, "transparent") != 0)
            cell.CellBackColor = ExtractColor (s1);
        }
    if (ExtractSpanStyleAttrib (str, "background", out s1)) {
        if (s1.IndexOf("transparent") < 0 && s1.IndexOf("url") < 0) {
            cell.CellBackColor = ExtractColor (s1);
            }
        }

    // A url value in background or background-image becomes the cell picture.
    if (ExtractSpanStyleAttrib (str, "background", out s2)
        || ExtractSpanStyleAttrib (str, "background-image", out s2)) {
        if (s2.StartsWith ("url"))
            cell.PictId = InsertHtmlPict (s2, 0);
        }
    // Used only while the width is still 0. It adds spacing and padding once, not per spanned
    // column.
    if (cell.CellWidth == 0
        && ExtractSpanStyleAttrib (str, "width", out s1)) {
        cell.CellWidth = SizeToTwips(s1, true, true, ref CvRel);
        if (cell.CellWidth > 0) // ignore 0 width
                    cell.CellWidth += ScrToTwipsX(2 * (cell.cellspacing + cell.cellpadding));
        }

    // The inline text-align replaces any earlier alignment; an unknown value leaves it cleared.
    if (ExtractSpanStyleAttrib (str, "text-align", out e.TempString)) {
        hc.ResetUintFlag (ref cell.CellAlign, CellFlags.PFA_ALIGN);
        if (OurCmp (e.TempString, "center")) cell.CellAlign |= CellFlags.PFA_CJUST;
        else if (OurCmp (e.TempString, "middle")) cell.CellAlign |= CellFlags.PFA_CJUST;
        else if (OurCmp (e.TempString, "right"))  cell.CellAlign |= CellFlags.PFA_RJUST;
        else if (OurCmp (e.TempString, "justify"))cell.CellAlign |= CellFlags.PFA_JUST;
        else if (OurCmp (e.TempString, "left"))   cell.CellAlign |= CellFlags.PFA_LJUST;
        }

    // Called only when the tag has a style attribute.
    ReadFontStyles (html);
    }

  // Returns true on every path.
  return true;
  }



/**********************************************************************/
/*
**  Creates cells from rows spanned by columns above.
*/
internal bool CreateColSpanCells (hc.ClsHtml html)
{
// Each pass emits one filler cell for a column covered by a row span from above. RowSpan 0 marks
// the cell as a filler, ColSpan and width come from the span head, and the cell marker is sent at
// once because fillers have no content. Example: a cell at column 0 with ROWSPAN=3 and COLSPAN=2
// stores 2 and 2. The next row emits a filler (count 1, not last) and moves CurCol to 2. The row
// after that emits the last filler (count 0).
hc.ClsHtmlTable tbl = GetTablePtr(html);

    while (tbl.CurCol < tbl.TotalCols
           && tbl.TblRowSpan[tbl.CurCol] > 0) {
        tbl.RowSpan = 0;
        tbl.ColSpan = tbl.TblColSpan [tbl.CurCol];
        tbl.cell.CellWidth = tbl.TblRowSpanWidth [tbl.CurCol];

        if (!SetCellId(html))
            return false;
        if (!SendMarker (html, tern.CellChar, true))
            return false;

        // TerSetSpannedCellProp is told whether this filler is the last row of the span.
        tbl.TblRowSpan [tbl.CurCol]--;
        tern.TerSetSpannedCellProp (tbl.CellId,
                        tbl.TblRowSpan [tbl.CurCol] == 0);
        tbl.CurCol += tbl.TblColSpan [tbl.CurCol];
        }
    return true;
    }

/**********************************************************************/
/*
**  SUMMARY:  Sets indents and list flags
**            at the start of a list item
*/
internal bool SetOpenList (hc.ClsHtml html, int ListType, bool IsDt)
{
int GrpLvl;
hc.ClsHtmlGroup[] grp = html.group;

    /*
     *  set the first indent, which for a bulleted item is negative,
     *  and the left indent of the item
     */
    GrpLvl = html.GroupLevel;

    // For list type 2 the first line is pulled back by 260 while the left indent grows by 260, so
    // the first line stays at the old indent and wrapped lines hang. Because && binds tighter than
    // ||, type 5 also gets the +260 only when IsDt is true.
    if (ListType == 2)
        grp[GrpLvl].FirstIndent = -260;
    else grp[GrpLvl].FirstIndent = 0;

    // The indent at the first item is saved in InitIndent, and later items restart from it so the
    // +260 does not build up item by item.
    if (!grp[GrpLvl].InOpenList)
        grp[GrpLvl].InitIndent = grp[GrpLvl].LeftIndent;
    else grp[GrpLvl].LeftIndent = grp[GrpLvl].InitIndent;

    if (ListType == 2 || ListType == 5 && IsDt)
        grp[GrpLvl].LeftIndent += 260;

    // Records the list type and level 1 and flags a new list; InOpenList makes the next item reuse
    // InitIndent.
    SetFlagListType (ref grp[GrpLvl].AuxFlags, ListType);
    SetFlagListLevel (ref grp[GrpLvl].AuxFlags, 1);
    grp[GrpLvl].AuxFlags |= CellFlags.PLIST_NEW_LIST;
    grp[GrpLvl].InOpenList = true;
    return true;
    }

/**********************************************************************/
/*
**  Get table pointer for current table or row
*/
internal hc.ClsHtmlTable GetTablePtr (hc.ClsHtml html)
{
// Outside a table, level 0 is used. Nesting deeper than MAX_TABLE_LEVELS collapses onto the last
// slot, so TableLevel 25 gives index 18.
int TabLvl = 0;

    if (html.InTable) {
        TabLvl = html.TableLevel;
        if (TabLvl >= CellFlags.MAX_TABLE_LEVELS)
            TabLvl = CellFlags.MAX_TABLE_LEVELS-1;
        }
    return html.table[TabLvl];
    }

/**********************************************************************/
/*
**  Set table cell paragraph id
**  For ancestor id, use the ancestor in the html table level ABOVE the
**  current one being generated, since we have already moved
**  to the next level when this is being called.
*/
internal bool SetCellId (hc.ClsHtml html)
{
int flags = 0;
hc.ClsHtmlGroup grp;
int AlignId;
int ph, pb;
hc.ClsHtmlTable ptbl = GetTablePtr(html);

    grp = html.group[html.GroupLevel];

    // Cell flags are built from th (header) or table, plus 3D, the vertical-alignment bits and
    // hidden.
    if (OurCmp (html.CurWord, "th")) flags = CellFlags.CELF_HEADER;
    else flags = CellFlags.CELF_TABLE;

    if (ptbl.cell.Border3D) flags |= CellFlags.CELF_3D;
    flags |= ptbl.cell.CellVertAlign;

    if (ptbl.cell.IsHidden) flags |= CellFlags.CELF_HIDDEN;

    /*************
    send cell to Tern
    *************/
    AlignId = ptbl.TableAlign;
    // The alignment falls back from the table alignment, to 1 when the paragraph has SPF_CENTER,
    // to 1 inside a center tag, and otherwise 0.
    if (AlignId == 0)
        AlignId = True(html.SetParaFlags & CellFlags.SPF_CENTER)? 1 : 0;
    if (AlignId == 0)
        AlignId = grp.InCenterTag? 1 : 0;

    // tern receives the NewRow flag and the previous CellId and returns the new id. Every tern
    // call below keys on the new id, so it must be stored first.
    ptbl.CellId =
        tern.TerCreateCellId (ptbl.NewRow, ptbl.CellId,
                           AlignId, ptbl.RowIndent + 0,
                           ptbl.RowHeight,
                           ptbl.cell.CellWidth,
                           0,
                           ptbl.cell.CellLeftWidth,
                           ptbl.cell.CellRightWidth,
                           ptbl.cell.CellTopWidth,
                           ptbl.cell.CellBotWidth,
                           ptbl.RowSpan, ptbl.ColSpan, flags);

    // Only the first cell of a row is created with NewRow set.
    ptbl.NewRow = false;

    // Top-level tables pass 0 as ancestor.
    int AncestorId = 0;
    if (html.TableLevel > 0)
        AncestorId = html.table[html.TableLevel-1].CellId;

    // A CellMargin of -1 means unset and is sent as 0.
    int pad = ptbl.cell.CellMargin;
    if (pad == -1)
        pad = 0;

    // For cells without 3D borders, each side's padding is the largest of the margin, the border
    // width and the explicit padding. It is sent only if a side exceeds the margin. Example:
    // margin 40, left border 20, left padding 100 and nothing on the right give 100 and 40, which
    // are sent.
    if (!True (flags & CellFlags.CELF_3D)) {
        int PadL = pad, PadR = pad;
        if (ptbl.cell.CellLeftWidth > pad)
            PadL = ptbl.cell.CellLeftWidth;
        if (ptbl.cell.CellPaddingLeft > PadL)
            PadL = ptbl.cell.CellPaddingLeft;
        if (ptbl.cell.CellRightWidth > pad)
            PadR = ptbl.cell.CellRightWidth;
        if (ptbl.cell.CellPaddingRight > PadR)
            PadR = ptbl.cell.CellPaddingRight;

        if (PadL > pad || PadR > pad)
            tern.TerSetHtmlCellPaddingH (ptbl.CellId, PadL, PadR);
        }

    // Back color, margin and ancestor are sent for every cell.
    tern.TerSetCellInfo2 (ptbl.CellId, ptbl.cell.CellBackColor, pad, AncestorId);

    if (True(ptbl.TableWidth)) {
        tern.TerSetHtmlTblWidth (ptbl.CellId, ptbl.TableWidth);
        }

    // set cell border colors if border is set
    if (!IsSameColor (ptbl.cell.CellTopColor, hc.CLR_BLACK)
        || !IsSameColor (ptbl.cell.CellBotColor, hc.CLR_BLACK)
        || !IsSameColor (ptbl.cell.CellLeftColor, hc.CLR_BLACK)
        || !IsSameColor (ptbl.cell.CellRightColor, hc.CLR_BLACK)
        || ptbl.cell.CellTopWidth != 0 || ptbl.cell.CellBotWidth != 0
        || ptbl.cell.CellLeftWidth != 0 || ptbl.cell.CellRightWidth != 0) {
        tern.TerSetCellBorderColor (ptbl.CellId,
            ptbl.cell.CellTopColor, ptbl.cell.CellBotColor,
            ptbl.cell.CellLeftColor, ptbl.cell.CellRightColor);
        }
    if (ptbl.cell.cellspacing > 0) // set cellspacing
        tern.TerSetHtmlTblCellSpacing (ptbl.CellId, ScrToTwipsX (ptbl.cell.cellspacing));

    // set cell padding
    if (ptbl.cell.CellPaddingTop < 0)
        ph = ptbl.tbl.CellMargin;
    else ph = ScrToTwipsX (ptbl.cell.CellPaddingTop);
    // A negative top or bottom padding means unset and falls back to the table's CellMargin;
    // otherwise the screen value is converted to twips.
    if (ptbl.cell.CellPaddingBot < 0)
        pb = ptbl.tbl.CellMargin;
    else pb = ScrToTwipsX (ptbl.cell.CellPaddingBot);
    tern.TerSetHtmlCellPadding (ptbl.CellId, ph, pb);

    if (True(e.HtsFlags2 & CellFlags.HTSFLAG2_CELLKEEP_PART)) // keep contents on one page
        tern.TerSetRowKeep (ptbl.CellId, true, false);

    if (ptbl.rtl) // set right to left table
        tern.TerSetRowFlags (ptbl.CellId, CellFlags.RROW_RIGHT2LEFT, 0, false);

    // AUTOFIT is always set. Then exactly one of LINE_FIXED and LINE_AUTO is set, with the other
    // passed as the second argument.
    tern.TerSetRowFlags (ptbl.CellId, CellFlags.RROW_AUTOFIT, 0, false);
    if (ptbl.LayoutFixed) // fixed table layout
        tern.TerSetRowFlags (ptbl.CellId, CellFlags.RROW_LINE_FIXED, CellFlags.RROW_LINE_AUTO, false);
    else tern.TerSetRowFlags (ptbl.CellId, CellFlags.RROW_LINE_AUTO, CellFlags.RROW_LINE_FIXED, false);

    // set cell background picture
    if (ptbl.cell.PictId > 0)
        tern.TerSetCellParam (-ptbl.CellId, CellFlags.CELLPROP_BKGND_PICT, ptbl.cell.PictId, false);
    // set table background picture
    if (ptbl.TblPictId > 0)
        tern.TerSetCellParam (-ptbl.CellId, CellFlags.CELLPROP_TABLE_BKGND_PICT, ptbl.TblPictId, false);
    // set text angle ("writing-mode" style property)
    if (ptbl.cell.TextAngle != 0)
        tern.TerSetCellParam (-ptbl.CellId, CellFlags.CELLPROP_TEXT_ANGLE, ptbl.cell.TextAngle, false);

    // Uses the span height that GetCellProps stored for cells spanning several rows.
    if (ptbl.RowSpan > 1 && ptbl.cell.SpanHeight > 0)
        tern.TerSetHtmlCellHeight (ptbl.CellId, ptbl.cell.SpanHeight);

    // Returns true on every path.
    return true;
    }





/**********************************************************************/
/*
**  SUMMARY:  Send end of cell, row, or paragraph marker
*/
internal bool SendMarker (hc.ClsHtml html, char MarkerChar, bool UseParaSpacing)
{
hc.ClsHtmlGroup grp;
int GrpLvl, type, hdr;
int orgspb, orgspa;
int oldsz = 0, oldPointSize = 0, oldsty = 0;
System.Drawing.Color oldcol = CalvoTia.TE.tc.CLR_BLACK;
bool rV;
hc.ClsHtmlTable tbl = GetTablePtr(html);

    GrpLvl = html.GroupLevel;
    grp = html.group[GrpLvl];

    // The original spacing is saved because the adjustments below last only for this marker and
    // are restored after SendHtmlText.
    orgspb = grp.SpaceBefore;
    orgspa = grp.SpaceAfter;

    // For list types 1 and 2 at list level 1, a tag outside "ol,ul,li,div,td" gets the default
    // paragraph spacing. Otherwise, when the list group's counter is 2 and ListMargin is set,
    // space-before becomes the first font's point size times 20, so 10 gives 200.
    type = GetFlagListType(grp.AuxFlags);
    if ((type == 1 || type == 2) && grp.ListLevel == 1) {
        int gl;
        bool fore;
        string s2;
        gl = grp.ListGroupIndex;
        fore = true;
        s2 = html.CurWord.ToLower();
        if (IsWordInList("ol,ul,li,div,td", s2)) fore = false;
        if (fore) {
            grp.SpaceAfter = e.ParaSpaceAfter;
            grp.SpaceBefore = e.ParaSpaceBefore;
            }
        else {
            if (html.group[gl].ListCounter == 2
                && grp.ListMargin)
                grp.SpaceBefore = e.HtsFont[0].PointSize * 20;
            }
        }
    else {  // not list, check para spacing
        int su;
        // A paragraph marker with paragraph spacing, not closing a div, gets spacing unless the
        // misc flag is 2. A line break zeroes it; otherwise start/end flags and the default
        // spacing are set. Headers move half the space-after into space-before: 100 and 100 become
        // 150 and 50.
        if (UseParaSpacing && MarkerChar == e.ParaChar && !html.DivEnding) {
            hdr = GetFlagHdr (grp.AuxFlags);
            su = GetFlagMisc (grp.AuxFlags);
            if (su != 2) {
                if (html.LineBreak) {  // line break on header only
                    grp.SpaceBefore = grp.SpaceAfter = 0;
                    }
                else {
                    grp.ParaFlags |= CellFlags.PFA_STARTPARA | CellFlags.PFA_ENDPARA;
                    grp.SpaceAfter = e.ParaSpaceAfter;
                    grp.SpaceBefore = e.ParaSpaceBefore;
                    if (hdr > 0) {
                        grp.SpaceBefore += e.ParaSpaceBefore/2;
                        grp.SpaceAfter -= e.ParaSpaceAfter/2;
                        }
                    }
                }
            }
        else if (tbl.InCell) {    // no <p> in table cells
            grp.ParaFlags = hc.ResetUintFlag (ref grp.ParaFlags,
                      CellFlags.PFA_STARTPARA + CellFlags.PFA_ENDPARA);
            grp.SpaceBefore = grp.SpaceAfter = 0;
            }
        }

    // Bullets smaller than 12 get a minimum space-before of (12-size)*20, so size 8 gives 80.
    if (type == 2 && html.BltSize > 0 && html.BltSize < 12) { // set minimum bullet
        int mn = (12-html.BltSize) * 20;
        if (grp.SpaceBefore < mn)
            grp.SpaceBefore = mn;
        }

    /*
     *  keep the spacing given by the style
     */
    if (True (grp.StyPropUsed & CellFlags.HTSPROP_SPACEBEFORE_USED)
        || True (grp.GrpStyPropUsed & CellFlags.HTSPROP_SPACEBEFORE_USED)) {
        // Spacing given by the style wins over everything above and drops the matching paragraph
        // flag.
        grp.SpaceBefore = orgspb;
        grp.ParaFlags = hc.ResetUintFlag(ref grp.ParaFlags, CellFlags.PFA_STARTPARA);
        }
    if (True (grp.StyPropUsed & CellFlags.HTSPROP_SPACEAFTER_USED)
        || True (grp.GrpStyPropUsed & CellFlags.HTSPROP_SPACEAFTER_USED)) {
        grp.SpaceAfter = orgspa;
        grp.ParaFlags = hc.ResetUintFlag (ref grp.ParaFlags, CellFlags.PFA_ENDPARA);
        }

    // DivEnding affects only this one marker.
    html.DivEnding = false;

    // A cell marker closes the cell but keeps the row open; a row marker closes the row.
    if (MarkerChar == tern.CellChar) {
        GetTablePtr(html).InCell = false;
        tbl.InRow = true;
        }
    if (MarkerChar == tern.RowChar)
        GetTablePtr(html).InRow = false;

    // For list types 1 and 2, the bullet color, size, style and font face are applied just for the
    // marker and restored after it is sent.
    var oldFontFace = grp.FontFace;
    if (type == 2 || type == 1) { // override default point size and
                    //style and color for bullet character
        oldcol = grp.TextColor;
        oldsz = grp.FontSize;
        oldPointSize = grp.PointSize;
        oldsty = grp.style;
        grp.TextColor = grp.BulletColor;
        grp.PointSize = html.BltSize;
        grp.style = html.BltStyle;
        if (True(html.BltFontFace) && html.BltFontFace.Length > 0) grp.FontFace = html.BltFontFace;
        }

    // The marker goes into the output buffer and is flushed by SendHtmlText, whose result is the
    // method's return value.
    html.OutBuf += MarkerChar;
    html.OutBufLen++;

    rV = SendHtmlText (html);

    grp.SpaceBefore = orgspb;
    grp.SpaceAfter = orgspa;

    if (type == 2 || type == 1) { // restore default point size
        grp.TextColor = oldcol;
        grp.FontSize = oldsz;
        grp.PointSize = oldPointSize;
        grp.style = oldsty;
        grp.FontFace = oldFontFace;
        }


    // When the style requests a page break, a form feed is sent after the marker and the flag is
    // cleared so the break is emitted once.
    html.LastBreakDeleted = false;
    if (True (grp.StyPropUsed & CellFlags.HTSPROP_PAGEBREAK_USED)) {
        html.OutBuf += CellFlags.PAGE_CHAR;
        html.OutBufLen++;
        SendHtmlText (html);
        grp.StyPropUsed = hc.ResetUintFlag (ref grp.StyPropUsed, CellFlags.HTSPROP_PAGEBREAK_USED);
        }

    return rV;
}

    }
}
