using System;

namespace CalvoTia.HT
{
    // Flag and value groups of the HTML reader (CIn). Where hc holds the same value under another
    // name, the member is set from it.

    // paragraph flags of a group (ClsHtmlGroup.ParaFlags) and of the editor's paragraphs
    [Flags]
    internal enum PF
    {
        CENTER = 0x1, RIGHT = 0x2, LEFT = 0x400, JUSTIFY = 0x800,
        BORDER_TOP = 0x10, BORDER_BOT = 0x20, BORDER_LEFT = 0x40, BORDER_RIGHT = 0x80,
        BORDERS = 0x000100F0, SHADING = 0x200, DIRMASK = 0x3000, ADDRESS = 0x4000, LIST1_NP = 0x8000,
    }

    // character style bits of a group (ClsHtmlGroup.style, as the other files set them by value)
    // and the font kinds of a group (ClsHtmlGroup.font: the hc FONT_ index)
    internal enum MYF
    {
        UNDERLINE = 0x1, BOLD = 0x2, ITALIC = 0x4, STRIKE = 0x8, SUP = 0x10, SUB = 0x20, HIDDEN = 0x40, LINK = 16384,
        H1 = hc.FONT_H1, H2 = hc.FONT_H2, H3 = hc.FONT_H3, H4 = hc.FONT_H4, H5 = hc.FONT_H5, H6 = hc.FONT_H6, H7 = hc.FONT_H7,
        ADDRESS = hc.FONT_ADDRESS, BLOCKQUOTE = hc.FONT_QUOTE, MENU = hc.FONT_MENU, DIR = hc.FONT_DIR, PRE = hc.FONT_PRE,
        CODE = hc.FONT_EXAMPLE, VAR = hc.FONT_VAR, KBD = hc.FONT_KBD, SAMP = hc.FONT_SAMP, HV = hc.FONT_HV, TTY = hc.FONT_TT,
    }

    internal enum eLIST { NONE = hc.PARA_LIST_NONE, DECIMAL = hc.PARA_LIST_OL, BULLET = hc.PARA_LIST_UL, MENU = hc.PARA_LIST_MENU, DIR = hc.PARA_LIST_DIR, DEFINITION = hc.PARA_LIST_DL }
    internal enum eLIST_TYPE { BULLET_OFF = 0, BULLET_DISC = 1, BULLET_HOLLOW = 2, BULLET_LINE = 3, BULLET_BLANK = 4 }
    internal enum eLIST_PARAM { START = 1 }
    internal enum eLTYP { DECIMAL = 0, ALPHAUC = 1, ALPHALC = 2, ROMANUC = 3, ROMANLC = 4, ZERO = 5 }

    [Flags]
    internal enum ePROP
    {
        FACE = hc.SPROP_TYPE_FACE, TSIZE = hc.SPROP_TWIPS_SIZE, COLOR = hc.SPROP_COLOR, BKGD = hc.SPROP_BK_COLOR,
        ALIGN = hc.SPROP_TEXT_ALIGN, COLWID = hc.SPROP_WIDTH, MARTOP = hc.SPROP_SPACE_BEF, NOSPACE = hc.SPROP_SPACE_AFT,
    }
    internal enum ePROP2 { LIST = hc.SPROP2_LIST_STYLE_TYPE }

    // paragraph kinds of a group (ClsHtmlGroup.ParaType-style values)
    internal enum eMISC
    {
        NONE = 0, BLOCKQUOTE = hc.PARA_BLOCKQUOTE, ADDRESS = hc.PARA_ADDRESS, HR = hc.PARA_HR, PRE = hc.PARA_PRE,
        ADR_CONT = 5, DLIST = 6, FORM_CELL = 7, LI = hc.PARA_BEGIN_LI, DT = hc.PARA_DT,
    }

    [Flags]
    internal enum eTRULES { ABOVE = hc.TFRAME_TOP, BELOW = hc.TFRAME_BOT, LEFT = hc.TFRAME_LEFT, RIGHT = hc.TFRAME_RIGHT, DELETE = hc.TFRAME_VOID }
    internal enum TBA { LEFT = 1, CENTER = 2, RIGHT = 4, JUSTIFY = 8 }
    internal enum eCDIR { AUTO = 0, LEFT = 1, RTL = 2 }
    internal enum eCELLV { CELL_TOP = 1, CELL_MIDDLE = 2, CELL_BOTTOM = 4 }
    internal enum eFIELD
    {
        TEXT = hc.FTYPE_TEXT, RADIO = hc.FTYPE_RADIO, BUTTON = hc.FTYPE_SUBMIT, RESET = hc.FTYPE_RESET, TEXTA = hc.FTYPE_TEXTAREA,
        CHECK = hc.FTYPE_CHECKBOX, HIDDEN = hc.FTYPE_HIDDEN, PASSWORD = hc.FTYPE_PASSWORD, IMBUTTON = hc.FTYPE_IMAGE, SELECT = hc.FTYPE_SELECT, TOP = 10,
    }
    internal enum eST { TAB_LIMIT = hc.MAX_TABLE_LEVELS, COL_LIMIT = hc.MAX_COLS, TABLES = hc.USF_TABLE_LEVEL_N, SCRIPT = hc.USF_SCRIPT }
    // marker characters the reader sends to the editor
    internal enum eKey { LINE = 0xF, FF = 0xC, FTM = 0x11, FTR = 0x12, FTC = 0x13, FIELD = 0x1F }
    internal enum eCHR { SPC_NBRK = 0xA0 }
    internal enum ePARAGRAPH { PICTURE = 0x10000, FORM_ELE = 0x20000 }
    internal enum eHTS { HEB_LIST = 0x1000, NO_CSS1 = 0x2000, UTF8_ESC = 0x4000 }
    internal enum eHTS2 { ABSMODE = 0x10 }
    internal enum eOT { RECT = 1 }
    internal enum eSORT { CUR_HORZ = 1, INNER_TOP = 2, INNER_BOT = 3, INNER_HORZ = 4, MARGIN_RIGHT = 5 }
    [Flags]
    internal enum PROP1
    {
        FROM_CURPAR = 0x1, POST_TABLE = 0x2, BELOW_TEXT = 0x4, NOBORDER = 0x8, NOWORDCROSS = 0x10,
        LEFT_ZONE = 0x20, RIGHT_ZONE = 0x40, VERT_PROP = 0x80, INNER_HORZ_PROP = 0x100,
    }
    internal enum TERF6 { FULL_RULELINE = 0x100 }

    // Windows character sets of the editor's fonts
    internal static class TerHeader
    {
        internal const int ANSI_CHARSET = 0, SHIFTJIS_CHARSET = 128, HANGEUL_CHARSET = 129, GB2312_CHARSET = 134, CHINESEBIG5_CHARSET = 136;
        internal const int GREEK_CHARSET = 161, TURKISH_CHARSET = 162, HEBREW_CHARSET = 177, ARABIC_CHARSET = 178, BALTIC_CHARSET = 186;
        internal const int RUSSIAN_CHARSET = 204, THAI_CHARSET = 222, EE_CHARSET = 238;
    }

    // kinds of character highlighting (the type TerGetFontParam returns)
    internal enum HtlChetInfo { HIL_NONE = 0, HIL_ICON = 1, HIL_EXAMPLE = 2, HIL_KBD = 3, HIL_SAMP = 4, HIL_VAR = 5, HIL_TT = 6 }
    internal enum ThlHtml { HTH_FORM_FIELD = 3, HTS_GENERIC_LIST_FIELD = 20 }
}
