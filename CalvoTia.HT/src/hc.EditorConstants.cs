/*
 * Holds the editor-side constants of the HTML package and two colour helpers. Most values are
 * aliases of the MYF, PF and SPROP groups rather than new numbers, so the menu's style and
 * paragraph values and the style-class bits equal the reader's bits, and changing those groups
 * changes these too.
 */
using System;
using System.Drawing;

namespace CalvoTia.HT
{
    public partial class hc
    {
        /// <summary>
        /// A point is 20 twips, so a 12 pt size is 240 twips.
        /// </summary>
        internal const int TWIPS_PER_PT = 20;
        // HtsFlags bit set while the document is being printed
        internal const int HTS_PRINTING = 0x40000000;
        internal const int HTS2_ASYNCDOWNLOAD = 0x20;
        internal const int HTSF_HT_MODIFIED_IS_OK = 0x800;
        internal const int MAX_ATTR_COUNT = 30;
        internal const int WM_MBUTTONUP = 0x0208;
        // GrpStyPropUsed bits
        internal const int GrpStyBeforeSpace = 1;
        /// <summary>
        /// The two bits are separate, so a used-value of 3 means that both the space before and the
        /// space after were set.
        /// </summary>
        internal const int GrpStyAfterSpace = 2;

        // the editor's character style and paragraph flags and commands, as the menu reads them
        internal const int TE_CHR_NORMAL = 0;
        /// <summary>
        /// Each TE_CHR_ value is the matching MYF group bit, so a menu style can be tested directly
        /// against a group's style bits.
        /// </summary>
        internal const int TE_CHR_UNDER = (int)MYF.UNDERLINE, TE_CHR_BOLD = (int)MYF.BOLD, TE_CHR_ITALIC = (int)MYF.ITALIC, TE_CHR_STRIKE = (int)MYF.STRIKE;
        internal const int TE_CHR_SUPRSCR = (int)MYF.SUP, TE_CHR_SUBSCR = (int)MYF.SUB, TE_CHR_HAS_LINK = (int)MYF.LINK;
        /// <summary>
        /// The alignment values are the PF paragraph bits themselves, so they can be tested
        /// directly against a paragraph's flags.
        /// </summary>
        internal const int TE_PARA_LEFT = (int)PF.LEFT, TE_PARA_CENTER = (int)PF.CENTER, TE_PARA_RIGHT = (int)PF.RIGHT, TE_PARA_JUSTIFY = (int)PF.JUSTIFY;
        internal const int TE_PARF_FORM = PARA_FORM, TE_PARF_DT = PARA_DT, TE_PARF_LIST_ELEM = PARA_BEGIN_LI;
        internal const int TERF_IN_TABLE = 0x1;
        internal const int TERM_PUSHED = 1;
        internal const int TERM_CUT = 1001, TERM_COPY = 1002, TERM_PREVIEW = 1003, TERM_PRINT_SETUP = 1004, TERM_SET_COLOR_DLG = 1005;
        internal const int TERM_SHOW_HIDDEN = 1006, TERM_SHOW_PARA_MARK = 1007, TERM_CELLS_ROW = 1008, TERM_CELLS_COL = 1009;

        // list box width limits of a select field, in characters
        internal static class ID
        {
            internal const int LIST_MIN_WIDTH = 4;
            internal const int LIST_MAX_WIDTH = 80;
        }

        // frame parameters for TerSetFrameParam
        internal enum eFPARM { FP_OPAQUE = 1, FP_ZONEID = 2 }

        /// <summary>
        /// A Windows COLORREF (0x00BBGGRR) as a Color.
        /// </summary>
        internal static Color ToColor(int rgb)
        {
            // The red byte is the lowest one. For 0x00336699 this gives red 0x99, green 0x66 and
            // blue 0x33, and the alpha is 255.
            return Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF);
        }

        internal static bool IsSameColor(Color x, Color y)
        {
            // Comparing ARGB values lets a named colour such as Color.Black match an equal colour
            // built from numbers, which Color's own equality does not do. Alpha still counts.
            return x.ToArgb() == y.ToArgb();
        }

        internal partial class ClsHtsStyle
        {
            // PropUsed/EmUsed bits: the SPROP_ values
            internal const int LEFT_INDENT = SPROP_LEFT_INDENT, RIGHT_INDENT = SPROP_RIGHT_INDENT, INIT_INDENT = SPROP_INIT_INDENT;
            /// <summary>
            /// These aliases make every PropUsed bit tested through this class the same bit as its
            /// SPROP_ value.
            /// </summary>
            internal const int ITALIC_PROP = SPROP_ITALIC, SMALLCAPS_PROP = SPROP_SCAPS, BOLD_PROP = SPROP_BOLD, TWIPS_SIZE = SPROP_TWIPS_SIZE;
            internal const int TYPEFACE = SPROP_TYPE_FACE, TEXT_COLOR = SPROP_COLOR, BKGND_COLOR = SPROP_BK_COLOR, UNDERLINE_PROP = SPROP_ULINE;
            internal const int STRIKEOUT_PROP = SPROP_STRIKE, VALIGN = SPROP_VALIGN, SUPERSCRIPT_PROP = SPROP_SUPSCR, SUBSCRIPT_PROP = SPROP_SUBSCR;
            internal const int CAPITALIZE_PROP = SPROP_CAPS, ALIGNMENT = SPROP_TEXT_ALIGN, CELL_WIDTH = SPROP_WIDTH, CELL_HEIGHT = SPROP_HEIGHT;
            internal const int SPACE_BEFORE = SPROP_SPACE_BEF, SPACE_AFTER = SPROP_SPACE_AFT, BORDER_WIDTH = SPROP_BORDER_WIDTH, BORDER_COLOR = SPROP_BORDER_COLOR;
            internal const int HIDDEN_PROP = SPROP_HIDDEN, PAGINATE_BEFORE = SPROP_PAGE_BREAK_BEF, PAGINATE_AFTER = SPROP_PAGE_BREAK_AFT, EXPAND = SPROP_EXPAND;
            // Prop2Used bits: the SPROP2_ values
            internal const int BRDR_TOP_WIDTH = SPROP2_BRDR_TOP_WIDTH, BRDR_TOP_COLOR = SPROP2_BRDR_TOP_COLOR, BRDR_BOT_WIDTH = SPROP2_BRDR_BOT_WIDTH, BRDR_BOT_COLOR = SPROP2_BRDR_BOT_COLOR;
            internal const int BRDR_LEFT_WIDTH = SPROP2_BRDR_LEFT_WIDTH, BRDR_LEFT_COLOR = SPROP2_BRDR_LEFT_COLOR, BRDR_RIGHT_WIDTH = SPROP2_BRDR_RIGHT_WIDTH, BRDR_RIGHT_COLOR = SPROP2_BRDR_RIGHT_COLOR;
            internal const int CELL_PADDING_LEFT = SPROP2_PADDING_LEFT, CELL_PADDING_RIGHT = SPROP2_PADDING_RIGHT, CELL_PADDING_TOP = SPROP2_PADDING_TOP, CELL_PADDING_BOTTOM = SPROP2_PADDING_BOT;
            internal const int LIST_TYPE = SPROP2_LIST_STYLE_TYPE;
            // FontStyles bits: the group style bits
            internal const int UNDERLINE = (int)MYF.UNDERLINE, BOLD = (int)MYF.BOLD, ITALIC = (int)MYF.ITALIC, STRIKEOUT = (int)MYF.STRIKE;
            /// <summary>
            /// CAPITALIZE and SMALLCAPS sit above the MYF style bits from UNDERLINE to LINK, so
            /// they can share one FontStyles value with them without overlap.
            /// </summary>
            internal const int SUPERSCRIPT = (int)MYF.SUP, SUBSCRIPT = (int)MYF.SUB, HIDDEN = (int)MYF.HIDDEN, CAPITALIZE = 0x10000, SMALLCAPS = 0x20000;
            // text direction (flow)
            internal const int NORMAL = 0, RIGHT2LEFT = 2;
            // alignment values: the ParaFlags alignment bits
            internal const int LEFTALIGNED = (int)PF.LEFT, RIGHTALIGNED = (int)PF.RIGHT, CENTERALIGNED = (int)PF.CENTER, JUSTIFIED = (int)PF.JUSTIFY;
            /// <summary>
            /// Vertical alignment reuses the VALIGN_ values, unlike the horizontal values above,
            /// which are paragraph flag bits.
            /// </summary>
            internal const int TOPALIGN = VALIGN_TOP, BOTTOMALIGN = VALIGN_BOT, MIDDLEALIGN = VALIGN_MIDDLE, BASELINEALIGN = VALIGN_BASELINE;
        }
    }
}
