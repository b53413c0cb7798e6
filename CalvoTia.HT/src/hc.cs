/*
 * Shared definitions and low-level helpers for an HTML component built around an Htn instance.
 * Constants supply slot numbers, flag bits, command ids, error codes and TIFF tags. Static fields
 * hold state shared by the whole process, such as the open-window table, character-set arrays and
 * a string cache. An hc is constructed with its Htn, and SetRef must run once that Htn's component
 * objects exist; after that, the unit converters read screen resolution from the Htn and the
 * helpers can reach the components. The rest are C-style helpers for zero-terminated char arrays
 * and array copying and growth, plus the classes and structs that hold parse, group, table and
 * output state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using static CalvoTia.HT.COp;
using static CalvoTia.HT.Htn;


namespace CalvoTia.HT
{
	public partial class hc
	{
		/// <summary>
		/// Slot indexes 0 through 19 for the named text styles. FONT_TOTAL (20) is one past the
		/// last slot and sizes the static FontDesc array, so a new slot must go before FONT_TOTAL
		/// and FONT_TOTAL must be raised with it.
		/// </summary>
		public const int FONT_TEXT = 0;
		public const int FONT_H1 = 1;
		public const int FONT_H2 = 2;
		public const int FONT_H3 = 3;
		public const int FONT_H4 = 4;
		public const int FONT_H5 = 5;
		public const int FONT_H6 = 6;
		public const int FONT_H7 = 7;
		public const int FONT_ADDRESS = 8;
		public const int FONT_QUOTE = 9;
		public const int FONT_MENU = 10;
		public const int FONT_DIR = 11;
		public const int FONT_PRE = 12;
		public const int FONT_EXAMPLE = 13;
		public const int FONT_VAR = 14;
		public const int FONT_KBD = 15;
		public const int FONT_SAMP = 16;
		public const int FONT_TR = 17;
		public const int FONT_HV = 18;
		public const int FONT_TT = 19;
		public const int FONT_TOTAL = 20;

		public const int HTML_FILE = 0;
		public const int HTML_BUF = 1;
		public const int HTML_FILE_DLG = 2;

		public const int STRONG = 2;
		public const int EMPHASIZE = 4;
		public const int CITE = 4;

		/// <summary>
		/// PICT_UNKNOWN is 0, so a zeroed format field reads as unknown; PICT_NONE (7) comes after
		/// the real formats 1 to 6.
		/// </summary>
		public const int PICT_UNKNOWN = 0;
		public const int PICT_BMP = 1;
		public const int PICT_GIF = 2;
		public const int PICT_WMF = 3;
		public const int PICT_TIFF = 4;
		public const int PICT_JPG = 5;
		public const int PICT_PNG = 6;
		public const int PICT_NONE = 7;

		public const int METHOD_GET = 0;
		public const int METHOD_POST = 1;

		public const int FTYPE_TEXT = 0;
		public const int FTYPE_RADIO = 1;
		public const int FTYPE_SUBMIT = 2;
		public const int FTYPE_RESET = 3;
		public const int FTYPE_TEXTAREA = 4;
		public const int FTYPE_CHECKBOX = 5;
		public const int FTYPE_HIDDEN = 6;
		public const int FTYPE_PASSWORD = 7;
		public const int FTYPE_IMAGE = 8;
		public const int FTYPE_SELECT = 9;

		/// <summary>
		/// The list kinds 0 to 5 fit in three bits. PARA_FORM, PARA_BEGIN_LI and PARA_DT are the
		/// single bits 2^12, 2^13 and 2^14, so they can be OR-ed onto a flag word without touching
		/// those small values.
		/// </summary>
		public const int PARA_LIST_NONE = 0;
		public const int PARA_LIST_OL = 1;
		public const int PARA_LIST_UL = 2;
		public const int PARA_LIST_MENU = 3;
		public const int PARA_LIST_DIR = 4;
		public const int PARA_LIST_DL = 5;
		public const int PARA_BLOCKQUOTE = 1;
		public const int PARA_ADDRESS = 2;
		public const int PARA_HR = 3;
		public const int PARA_PRE = 4;
		public const int PARA_FORM = 4096;
		public const int PARA_BEGIN_LI = 8192;
		public const int PARA_DT = 16384;

		/// <summary>
		/// The Unicode soft hyphen, U+00AD.
		/// </summary>
		public const char HTML_HYPH_CHAR = '\u00AD';

		public const int TERM_DT = 1;
		public const int TERM_DD = 2;

		public const int RFLAG_NO_HDR = 1;

		/// <summary>
		/// Each HFLAG_ value is a distinct power of two from 2^0 to 2^30, so any set of them
		/// combines with | into one int. The only bit left above them is the sign bit.
		/// </summary>
		public const int HFLAG_OUTPUT_DEF_FONT = 1;
		public const int HFLAG_NO_TAG_FONT = 2;
		public const int HFLAG_NO_PICT_PATH = 4;
		public const int HFLAG_NO_DIV = 8;
		public const int HFLAG_SAVE_CELL_WIDTH = 16;
		public const int HFLAG_NO_FORM_SHADING = 32;
		public const int HFLAG_NO_TOGGLE_MSG = 64;
		public const int HFLAG_FIXED_VSCROLL = 128;
		public const int HFLAG_PRESERVE_SPACES = 256;
		public const int HFLAG_SAVE_PICT_AS_WMF = 512;
		public const int HFLAG_NO_SCRIPT = 1024;
		public const int HFLAG_ROUND_BULLET = 2048;
		public const int HFLAG_NO_SPAN_TAG = 4096;
		public const int HFLAG_WRITE_LINK_STYLE = 8192;
		public const int HFLAG_NO_INTERNET = 16384;
		public const int HFLAG_NO_HEAD = 32768;
		public const int HFLAG_NO_BODY = 65536;
		public const int HFLAG_NO_FONT = 131072;
		public const int HFLAG_NO_STYLE = 262144;
		public const int HFLAG_NO_LIST_MARGIN = 524288;
		public const int HFLAG_OUTPUT_DEF_FONTSIZE = 1048576;
		public const int HFLAG_OUTPUT_DEF_FONTCOLOR = 2097152;
		public const int HFLAG_NO_XLATE_LINK = 4194304;
		public const int HFLAG_NO_HTML = 8388608;
		public const int HFLAG_WELL_FORMED = 16777216;
		public const int HFLAG_XML = 33554432;
		public const int HFLAG_NO_CSS = 67108864;
		public const int HFLAG_SAVE_CELL_WIDTH_PCT = 134217728;
		public const int HFLAG_SET_CELL_SPACE = 268435456;
		public const int HFLAG_COPY_CELL_PCT = 536870912;
		public const int HFLAG_WRITE_NUM_CHAR_CODE = 1073741824;

		/// <summary>
		/// A second set of power-of-two bits that restarts at 1. HFLAG2_DOCTYPE and
		/// HFLAG_OUTPUT_DEF_FONT are both 1, so HFLAG_ and HFLAG2_ values must be kept in separate
		/// ints and never tested against the wrong one.
		/// </summary>
		public const int HFLAG2_DOCTYPE = 1;
		public const int HFLAG2_OLD_HLINK = 32;
		public const int HFLAG2_FLASH_SUPPORT = 64;
		public const int HFLAG2_XLATE_SINGLE_QUOTE = 256;
		public const int HFLAG2_KEEP_ROW_TOGETHER = 512;
		public const int HFLAG2_EXPAND_TEXTBOX = 1024;
		public const int HFLAG2_SAVE_PICT_AS_BMP = 2048;
		public const int HFLAG2_WRITE_DIR = 4096;
		public const int HFLAG2_DONT_POSITION_OBJECTS = 8192;
		public const int HFLAG2_NO_CRLF = 16384;
		public const int HFLAG2_NO_NESTED_OBJECT = 32768;
		public const int HFLAG2_SKIP_DELETED_TEXT = 65536;
		public const int HFLAG2_NO_COMBOBOX = 131072;
		public const int HFLAG2_NO_FIXED_TABLE_LAYOUT = 262144;
		public const int HFLAG2_NO_FILE_PREFIX = 524288;
		public const int HFLAG2_SAVE_PICT_AS_JPG = 1048576;
		public const int HFLAG2_SELECT_PRINT_MEDIA = 2097152;
		public const int HFLAG2_NO_FLOATING_OBJECTS = 4194304;
		public const int HFLAG2_DONT_WRITE_IMAGE_BORDER = 8388608;
		public const int HFLAG2_INPUT_FIELD_TO_TEXT_BOX = 16777216;

		public const int HMETA_HTTP_EQUIV = 1;
		public const int HMETA_NAME = 2;

		public const int TAG_EMPTY = 0;
		public const int TAG_CELL_QFN = 1;
		public const int TAG_PICT_SIZE = 2;
		public const int TAG_META = 3;
		public const int TAG_PICT_USEMAP = 4;
		public const int TAG_USER = 5;

		public const int HALIGN_LEFT = 3;
		public const int HALIGN_RIGHT = 4;

		/// <summary>
		/// Distinct power-of-two bits, so several can be combined with | and tested one at a time
		/// with &amp;.
		/// </summary>
		public const int USF_TABLE_LEVEL_2 = 1;
		public const int USF_TABLE_LEVEL_N = 2;
		public const int USF_MULTIPLE_FRAMESETS = 4;
		public const int USF_FRAMESET_AND_TEXT = 8;
		public const int USF_SCRIPT = 16;

		/// <summary>
		/// Command ids run from 12096 to 12179. HTM_FIRST_COMMAND and HTM_LAST_COMMAND bound the
		/// whole range, and HTM_FIRST_EDIT_COMMAND (12112) starts the editing subset. A command
		/// added past 12179 therefore also needs HTM_LAST_COMMAND moved, or range checks built on
		/// these bounds will leave it out.
		/// </summary>
		public const int HTM_FIRST_COMMAND = 12096;
		public const int HTM_CLOSE = 12096;
		public const int HTM_PRINT_OPTIONS = 12097;
		public const int HTM_PRINT_PREVIEW = 12098;
		public const int HTM_COPY = 12099;
		public const int HTM_SAVE = 12100;
		public const int HTM_SAVE_AS = 12101;
		public const int HTM_NEW = 12102;
		public const int HTM_OPEN = 12103;
		public const int HTM_EDITOR = 12104;
		public const int HTM_VIEWER = 12105;
		public const int HTM_SHOW_HIDDEN = 12106;
		public const int HTM_SHOW_PARA_MARK = 12107;
		public const int HTM_FONTS = 12108;
		public const int HTM_LINK = 12109;
		public const int HTM_PRINT = 12110;
		public const int HTM_REFORMAT = 12111;
		public const int HTM_FIRST_EDIT_COMMAND = 12112;
		public const int HTM_HDR1 = 12112;
		public const int HTM_HDR2 = 12113;
		public const int HTM_HDR3 = 12114;
		public const int HTM_HDR4 = 12115;
		public const int HTM_HDR5 = 12116;
		public const int HTM_HDR6 = 12117;
		public const int HTM_HDR7 = 12118;
		public const int HTM_BLOCKQUOTE = 12119;
		public const int HTM_PRE = 12121;
		public const int HTM_TT = 12122;
		public const int HTM_ADDRESS = 12123;
		public const int HTM_PARA_NORMAL = 12124;
		public const int HTM_LEFT = 12125;
		public const int HTM_RIGHT = 12126;
		public const int HTM_CENTER = 12127;
		public const int HTM_JUSTIFY = 12128;
		public const int HTM_BOLD = 12129;
		public const int HTM_ITALIC = 12130;
		public const int HTM_ULINE = 12131;
		public const int HTM_SUPSCR = 12132;
		public const int HTM_SUBSCR = 12133;
		public const int HTM_STRIKE = 12134;
		public const int HTM_CHAR_NORMAL = 12135;
		public const int HTM_LIST_OL = 12136;
		public const int HTM_LIST_UL = 12137;
		public const int HTM_LIST_LVL1 = 12138;
		public const int HTM_LIST_LVL2 = 12139;
		public const int HTM_LIST_LVL3 = 12140;
		public const int HTM_LIST_LVL4 = 12141;
		public const int HTM_LIST_LVL5 = 12142;
		public const int HTM_LIST_LVL6 = 12143;
		public const int HTM_LIST_LVL7 = 12144;
		public const int HTM_NEW_LIST_ITEM = 12145;
		public const int HTM_LIST_DT = 12146;
		public const int HTM_LIST_DD = 12147;
		public const int HTM_EXAMPLE = 12148;
		public const int HTM_KBD = 12149;
		public const int HTM_SAMP = 12150;
		public const int HTM_VAR = 12151;
		public const int HTM_CHAR_TYPE_NORMAL = 12152;
		public const int HTM_INSERT_RULE = 12153;
		public const int HTM_EDIT_RULE = 12154;
		public const int HTM_INSERT_PICT = 12155;
		public const int HTM_INSERT_LINK = 12156;
		public const int HTM_EDIT_FORM_ID = 12157;
		public const int HTM_PARA_FORM = 12158;
		public const int HTM_SET_FORM_ID = 12159;
		public const int HTM_INSERT_TEXT_FIELD = 12160;
		public const int HTM_INSERT_BUTTON_FIELD = 12161;
		public const int HTM_INSERT_IMAGE_FIELD = 12162;
		public const int HTM_INSERT_SELECT_FIELD = 12163;
		public const int HTM_ADD_SELECT_ITEM = 12164;
		public const int HTM_DEL_SELECT_ITEM = 12165;
		public const int HTM_TBL_CREATE = 12166;
		public const int HTM_TBL_INSERT_ROW = 12167;
		public const int HTM_TBL_APPEND_ROW = 12168;
		public const int HTM_TBL_DELETE_ROW = 12169;
		public const int HTM_TBL_INSERT_COL = 12170;
		public const int HTM_TBL_APPEND_COL = 12171;
		public const int HTM_TBL_DELETE_COL = 12172;
		public const int HTM_CUT = 12173;
		public const int HTM_FONT_COLOR = 12174;
		public const int HTM_FONT_SIZE = 12175;
		public const int HTM_EDIT_LINK = 12176;
		public const int HTM_TBL_CELL_WIDTH_FLAG = 12177;
		public const int HTM_PARA_SPACE = 12178;
		public const int HTM_TBL_CELL_COLOR = 12179;
		public const int HTM_LAST_COMMAND = 12179;

		/// <summary>
		/// Error codes 1 to 15. None of them is 0, so 0 stays distinct from every error.
		/// </summary>
		public const int HERR_MEM = 1;
		public const int HERR_INIT = 2;
		public const int HERR_EOF = 3;
		public const int HERR_SYNTAX = 4;
		public const int HERR_IO = 5;
		public const int HERR_OPEN = 6;
		public const int HERR_GIF = 7;
		public const int HERR_LZW = 8;
		public const int HERR_WMF = 9;
		public const int HERR_TIFF = 10;
		public const int HERR_VERSION = 11;
		public const int HERR_PICT = 12;
		public const int HERR_FORM = 13;
		public const int HERR_JPEG = 14;
		public const int HERR_SCRIPT = 15;

		/// <summary>
		/// The Win32 WM_USER base value (0x400); message numbers from it upward are free for
		/// private window messages.
		/// </summary>
		internal const int WM_USER = 1024;

		public const int HTS_TITLE = 3274;
		public const int HTS_LINK = 3275;
		public const int HTS_PICTURE = 3276;
		public const int HTS_FORM = 3277;
		public const int HTS_PICT_ID = 3278;
		public const int HTS_BASE = 3279;
		public const int HTS_LINK_URL = 3280;
		public const int HTS_LINK_INFO = 3281;
		public const int HTS_BK_PICT = 3282;
		public const int HTS_INT_LINK = 3283;
		public const int HTS_FRAME_FILE = 3284;
		public const int HTS_FRAME_NAME = 3285;
		public const int HTS_SAVE_PICTURE = 3286;

		/// <summary>
		/// Fixed capacities used in this file. MAX_OPEN_WINS sizes OpenHtn, MAX_COLS each table's
		/// span arrays, MAX_TABLE_LEVELS and MAX_TABLE_STACKS the table arrays in ClsHtml,
		/// MAX_LIST_LEVELS the list arrays in ClsHtmlOut, and MAX_ANIM_GIFS the delay array of
		/// StrAnim. Other limits here are not used by the code shown.
		/// </summary>
		internal const int MAX_HTML_GROUPS = 100;
		internal const int MAX_HUFF_CODES = 104;
		internal const int MAX_HUFF_UNIQUE_CODES = 91;
		internal const int MAX_FIELDS_PER_FORM = 100;
		internal const int MAX_FORMS = 100;
		internal const int MAX_FIELDS = 200;
		internal const int MAX_LIST_ITEMS = 50;
		internal const int MAX_OPEN_WINS = 200;
		internal const int MAX_COLS = 300;
		internal const int MAX_FONT_SIZE = 7;
		internal const int MAX_ANIM_GIFS = 100;
		internal const int MAX_TABLE_LEVELS = 19;
		internal const int MAX_TABLE_STACKS = 19;
		internal const int MAX_OUT_TABLE_LEVELS = 20;
		internal const int MAX_LIST_LEVELS = 9;
		internal const int MAX_CACHE = 1000;
		internal const int MAX_CHARSETS = 20;
		internal const int MAX_SPC_WORDS = 300;
		internal const int MAX_ELE_NAME_LEN = 30;
		internal const int NOT_AVAIL = 99999;
		internal const int DEF_BORDER_WIDTH = 15;

		internal const int RULES_NONE = 0;
		internal const int RULES_ALL = 1;
		internal const int RULES_ROWS = 2;
		internal const int RULES_COLS = 3;

		/// <summary>
		/// TFRAME_ALL (15) is the OR of the four edge bits 1|2|4|8. TFRAME_VOID (16) is a separate
		/// bit outside that mask, so testing against TFRAME_ALL never sees it.
		/// </summary>
		internal const int TFRAME_TOP = 1;
		internal const int TFRAME_BOT = 2;
		internal const int TFRAME_LEFT = 4;
		internal const int TFRAME_RIGHT = 8;
		internal const int TFRAME_ALL = 15;
		internal const int TFRAME_VOID = 16;

		/// <summary>
		/// SPROP_ values are powers of two from 2^0 to 2^27. The SPROP2_ values below restart at 1,
		/// so the two sets overlap and need separate ints; ClsHtsStyle has both PropUsed and
		/// Prop2Used.
		/// </summary>
		internal const int SPROP_LEFT_INDENT = 1;
		internal const int SPROP_RIGHT_INDENT = 2;
		internal const int SPROP_INIT_INDENT = 4;
		internal const int SPROP_ITALIC = 8;
		internal const int SPROP_SCAPS = 16;
		internal const int SPROP_BOLD = 32;
		internal const int SPROP_TWIPS_SIZE = 64;
		internal const int SPROP_TYPE_FACE = 128;
		internal const int SPROP_COLOR = 256;
		internal const int SPROP_BK_COLOR = 512;
		internal const int SPROP_ULINE = 1024;
		internal const int SPROP_STRIKE = 2048;
		internal const int SPROP_VALIGN = 4096;
		internal const int SPROP_SUPSCR = 8192;
		internal const int SPROP_SUBSCR = 16384;
		internal const int SPROP_CAPS = 32768;
		internal const int SPROP_TEXT_ALIGN = 65536;
		internal const int SPROP_WIDTH = 131072;
		internal const int SPROP_HEIGHT = 262144;
		internal const int SPROP_RIGHT_JUSTIFY = 524288;
		internal const int SPROP_SPACE_BEF = 1048576;
		internal const int SPROP_SPACE_AFT = 2097152;
		internal const int SPROP_BORDER_WIDTH = 4194304;
		internal const int SPROP_BORDER_COLOR = 8388608;
		internal const int SPROP_HIDDEN = 16777216;
		internal const int SPROP_PAGE_BREAK_BEF = 33554432;
		internal const int SPROP_PAGE_BREAK_AFT = 67108864;
		internal const int SPROP_EXPAND = 134217728;

		internal const int SPROP2_BRDR_TOP_WIDTH = 1;
		internal const int SPROP2_BRDR_TOP_COLOR = 2;
		internal const int SPROP2_BRDR_BOT_WIDTH = 4;
		internal const int SPROP2_BRDR_BOT_COLOR = 8;
		internal const int SPROP2_BRDR_LEFT_WIDTH = 16;
		internal const int SPROP2_BRDR_LEFT_COLOR = 32;
		internal const int SPROP2_BRDR_RIGHT_WIDTH = 64;
		internal const int SPROP2_BRDR_RIGHT_COLOR = 128;
		internal const int SPROP2_PADDING_LEFT = 256;
		internal const int SPROP2_PADDING_RIGHT = 512;
		internal const int SPROP2_PADDING_TOP = 1024;
		internal const int SPROP2_PADDING_BOT = 2048;
		internal const int SPROP2_BORDERS_OFF = 4096;
		internal const int SPROP2_LIST_STYLE_TYPE = 8192;

		internal const int LIST_INHERIT = -1;

		internal const int VALIGN_NONE = 0;
		internal const int VALIGN_TOP = 1;
		internal const int VALIGN_BOT = 2;
		internal const int VALIGN_MIDDLE = 3;
		internal const int VALIGN_BASELINE = 4;

		internal const int HTML_END_FILE = 1;
		internal const int HTML_SYNTAX_ERROR = 2;
		internal const int UCHAR = 1;
		internal const int FONT_BASE = 100;
		internal const int JSCRIPT = 1;

		internal const int PARA_BITS_LIST_LEVEL = 3;
		internal const int PARA_BITS_LIST_TYPE = 3;
		internal const int PARA_BITS_HDR = 3;
		internal const int PARA_BITS_MISC = 3;
		internal const int PARA_BITS_EXTRA = 4;

		internal const int FIRST_FIELD_ID = 2000;
		internal const double PI = 3.1415926535;

		internal const int HTML_BUF_LEN = 4096;
		internal const int HTML_LINE_LEN = 80;
		internal const int HTML_BEGIN = 1;
		internal const int HTML_END = 2;
		internal const int HTML_CONTROL = 3;
		internal const int HTML_TEXT = 4;
		internal const int HTML_PICT = 5;
		internal const int HTML_FIELD = 6;
		internal const int HTML_FILE_INCOMPLETE = 1;

		internal const int PARA_SPACE_AFTER = 270;
		internal const int PARA_SPACE_BEFORE = 135;
		internal const int DEF_TAB_WIDTH = 260;
		internal const int MAX_INIT_TAGS = 50;

		internal const int LIST_OL = 1;
		internal const int LIST_UL = 2;
		internal const int LIST_MENU = 3;
		internal const int LIST_DIR = 4;
		internal const int LIST_DL = 5;

		internal const string NAME_PREFIX = "NAME=";
		internal const string NAME_SUFFIX = "ENDNAME";

		/// <summary>
		/// TIFF field type codes 1 to 12 and tag numbers as defined by the TIFF 6.0 format, for
		/// example 256 for image width, 257 for height and 273 for strip offsets. The compression
		/// codes 1, 2, 5 and 32773 are TIFF's values for no compression, CCITT modified Huffman,
		/// LZW and PackBits.
		/// </summary>
		internal const int TIF_BYTE = 1;
		internal const int TIF_ASCII = 2;
		internal const int TIF_SHORT = 3;
		internal const int TIF_LONG = 4;
		internal const int TIF_RATIONAL = 5;
		internal const int TIF_SBYTE = 6;
		internal const int TIF_UNDEFINED = 7;
		internal const int TIF_SSHORT = 8;
		internal const int TIF_SLONG = 9;
		internal const int TIF_SRATIONAL = 10;
		internal const int TIF_FLOAT = 11;
		internal const int TIF_DOUBLE = 12;
		internal const int TIF_BITS_PER_SAMPLE = 258;
		internal const int TIF_COLOR_MAP = 320;
		internal const int TIF_COMPRESSION = 259;
		internal const int TIF_HEIGHT = 257;
		internal const int TIF_WIDTH = 256;
		internal const int TIF_PHOTO_INTERPRET = 262;
		internal const int TIF_RESOLUTION = 296;
		internal const int TIF_ROWS_PER_STRIP = 278;
		internal const int TIF_SAMPLES_PER_PIXEL = 277;
		internal const int TIF_STRIP_BYTE_COUNTS = 279;
		internal const int TIF_STRIP_OFFSETS = 273;
		internal const int TIF_CMP_NONE = 1;
		internal const int TIF_CMP_HUFFMAN = 2;
		internal const int TIF_CMP_LZW = 5;
		internal const int TIF_CMP_PACKBITS = 32773;
		internal const int TIF_MAX_IN_BUF_SIZE = 320000;

		internal const int RUN_NONE = 0;
		internal const int RUN_WHITE = 1;
		internal const int RUN_BLACK = 2;

		internal const int HTS_HIT_ENTER = 1000;
		internal const int HTS_HIT_SPACE = 1002;
		internal const int HTS_LBUTTONDOWN = 1003;

		/// <summary>
		/// These reuse the values 2, 4 and 8, which the public set also uses for HFLAG_NO_TAG_FONT,
		/// HFLAG_NO_PICT_PATH and HFLAG_NO_DIV. They must therefore be stored in a different flag
		/// word from that set.
		/// </summary>
		internal const int HFLAG_IN_CAPTION = 2;
		internal const int HFLAG_IN_SCRIPT = 4;
		internal const int HFLAG_IN_STYLE = 8;

		/// <summary>
		/// Distinct power-of-two bits from 1 to 64, combinable with |.
		/// </summary>
		internal const int HFFLAG_BORDER = 1;
		internal const int HFFLAG_ROW = 2;
		internal const int HFFLAG_COL = 4;
		internal const int HFFLAG_REL = 8;
		internal const int HFFLAG_PCT = 16;
		internal const int HFFLAG_NORESIZE = 32;
		internal const int HFFLAG_NOSCROLL = 64;

		internal const int HOFLAG_IN_REFORMAT = 1;

		internal const char TAB = '\t';
		internal const char QUOTE = '"';
		internal const int FORM_SHADING = 5000;
		internal const int HFRAME_MARGIN = 0;

		/// <summary>
		/// Indexes into the EleLevel arrays of ClsHtml and ClsHtmlOut. ELE_COUNT (3) is the length
		/// both constructors allocate, so a new element kind goes before it and raises it.
		/// </summary>
		internal const int ELE_A = 0;
		internal const int ELE_FONT = 1;
		internal const int ELE_FONT_IN_A = 2;
		internal const int ELE_COUNT = 3;

		public static Color CLR_WHITE = Color.White;
		public static Color CLR_BLACK = Color.Black;
		/// <summary>
		/// ARGB(255,1,1,1) is one step from black in each colour channel. It looks almost black on
		/// screen, but it compares unequal to CLR_BLACK, so it can serve as its own distinct value.
		/// </summary>
		public static Color CLR_AUTO = Color.FromArgb(255, 1, 1, 1);

		/// <summary>
		/// Every static field from here on is shared by all hc instances in the process, not kept
		/// per window.
		/// </summary>
		internal static bool GlbInitDone = false;
		internal static IntPtr hHtsInst;
		internal static string[] FontDesc = new string[FONT_TOTAL];
		/// <summary>
		/// Room for MAX_OPEN_WINS (200) Htn references, with TotalOpenWins kept alongside as their
		/// count.
		/// </summary>
		internal static Htn[] OpenHtn = new Htn[MAX_OPEN_WINS];
		internal static int TotalOpenWins;
		/// <summary>
		/// Initialized from the CLR_AUTO of CalvoTia.TE.tc, not from this class's CLR_AUTO.
		/// </summary>
		internal static Color DefBkColor = CalvoTia.TE.tc.CLR_AUTO;
		internal static int[] FontSize = new int[MAX_FONT_SIZE];
		internal static string LinkPath;

		internal static bool eval = true;
		internal static bool expired = false;
		internal static int EvalDaysRemaining = 15;
		internal static int EvalDaysUsed = 0;
		internal static string LicenseKey = "<LICENSE_KEY>";
		internal static int EvalCounter = 0;

		internal static int HtsGlbFlags;
		internal static int HtsGlbFlags2;

		/// <summary>
		/// Two arrays of the same length MAX_CHARSETS (20), with TotalCharSets as their shared
		/// count.
		/// </summary>
		internal static string[] HtmlCharSet = new string[MAX_CHARSETS];
		internal static int[] WinCharSet = new int[MAX_CHARSETS];
		internal static int TotalCharSets;

		/// <summary>
		/// A string array and an int array, both MAX_SPC_WORDS (300) long, with TotalSpcWords as
		/// their shared count.
		/// </summary>
		internal static string[] SpcWord = new string[MAX_SPC_WORDS];
		internal static int[] SpcVal = new int[MAX_SPC_WORDS];
		internal static int TotalSpcWords;

		/// <summary>
		/// MaxCache starts equal to the array length MAX_CACHE (1000). StrCache is a struct, so
		/// every slot already holds a default value whose url and name are null, before anything is
		/// stored.
		/// </summary>
		internal static int MaxCache = MAX_CACHE;
		internal static StrCache[] cache = new StrCache[MAX_CACHE];
		internal static int TotalCache;

		/// <summary>
		/// Property names of the scripting window object, in a fixed order and ending with an empty
		/// entry.
		/// </summary>
		internal static string[] WindowProps = new string[] {
			"closed", "defaultStatus", "document", "frames", "history", "length",
			"location", "name", "offscreenBuffering", "opener", "parent", "self",
			"status", "top", "window", "ssFrameNames", "" };

		/// <summary>
		/// Property names of the scripting document object, in a fixed order and ending with an
		/// empty entry.
		/// </summary>
		internal static string[] DocProps = new string[] {
			"alinkColor", "anchor", "anchors", "applet", "applets", "area", "bgColor",
			"cookie", "domain", "embeds", "fgColor", "form", "forms", "image", "images",
			"lastModified", "link", "links", "linkColor", "plugin", "plugins", "referrer",
			"title", "URL", "vlinkColor", "ssFormNames", "ssFormCount", "" };

		/// <summary>
		/// Property names of the scripting navigator object, in a fixed order and ending with an
		/// empty entry.
		/// </summary>
		internal static string[] NavigatorProps = new string[] {
			"appCodeName", "AppMinorVersion", "appName", "appVersion", "browserLanguage",
			"ConnectionSpeed", "cookieEnabled", "cpuClass", "onLine", "Language",
			"mimeTypes", "platform", "plugins", "systemLanguage", "userAgent",
			"userLanguage", "userProfile", "" };

		/// <summary>
		/// Per-instance links to the sibling component objects. The constructor sets e, and the
		/// rest stay null until SetRef copies them from e.
		/// </summary>
		internal Htn e = null;
		internal CalvoTia.TE.Tern tern = null;
		internal COp op = null;
		internal CEdit edit = null;
		internal  CInit init = null;
		internal CMisc misc = null;
		internal  CScr scr = null;
		internal CIn inp = null;
		internal COut outp = null;
		internal CMnu mnu = null;
		internal CImg img = null;

		/// <summary>
		/// Stores only the owning Htn; every other reference field stays null. SetRef must
		/// therefore run before any method that uses misc, edit or the other components;
		/// TraceStack, for example, calls misc.
		/// </summary>
		internal hc(Htn Htn) { e = Htn; }
		/// <summary>
		/// Copies the component references out of e so that methods here can reach them directly.
		/// It needs e's own fields already filled in, and it always returns true.
		/// </summary>
		internal bool SetRef()
		{
			tern = e.tern;
			edit = e.edit;
			init = e.init;
			misc = e.misc;
			scr = e.scr;
			inp = e.inp;
			outp = e.outp;
			mnu = e.mnu;
			img = e.img;
			return true;
		}

		/// <summary>
		/// Points to screen pixels through MulDiv, at e.ScrResX pixels per 72 points. At 96 pixels
		/// per inch, 10 points gives 960/72 = 13 with remainder 24; 48 is below 72, so the result
		/// stays 13. The Y versions use ScrResY, and the reverse converters swap the two factors.
		/// </summary>
		internal int PointsToScrX(int x)
		{ return MulDiv(x, e.ScrResX, 72); }

		internal int ScrToPointsX(int x)
		{ return MulDiv(x, 72, e.ScrResX); }

		internal int PointsToScrY(int x)
		{ return MulDiv(x, e.ScrResY, 72); }

		internal int ScrToPointsY(int x)
		{ return MulDiv(x, 72, e.ScrResY); }

		/// <summary>
		/// Twips to pixels at 1440 twips per inch. With ScrResX at 96, 1440 twips gives exactly 96.
		/// 100 twips gives 9600/1440 = 6 with remainder 960; 1920 is at least 1440, so the result
		/// rounds up to 7.
		/// </summary>
		internal int TwipsToScrX(int x)
		{ return MulDiv(x, e.ScrResX, 1440); }

		internal int ScrToTwipsX(int x)
		{ return MulDiv(x, 1440, e.ScrResX); }

		internal int TwipsToScrY(int x)
		{ return MulDiv(x, e.ScrResY, 1440); }

		internal int ScrToTwipsY(int x)
		{ return MulDiv(x, 1440, e.ScrResY); }

		/// <summary>
		/// There are 635 EMUs per twip, since 914,400 EMUs per inch divided by 1,440 twips per inch
		/// is 635. Integer division truncates, so 1000 EMUs become 1 twip.
		/// </summary>
		internal int EmuToTwips(int x)
		{ return x / 635; }

		/// <summary>
		/// The product is an int, so input above 3,381,863 twips no longer fits after multiplying
		/// by 635.
		/// </summary>
		internal int TwipsToEmu(int x)
		{ return x * 635; }

		internal float TwipsToInches(int x) //1440 twips per inch
		{ return x / 1440f; }

		/// <summary>
		/// The product is cast to int before it is returned as a float, so fractions of a twip are
		/// dropped: 0.5 inch gives 720 and 0.0001 inch gives 0.
		/// </summary>
		internal float InchesToTwips(double x)
		{ return (int)(x * 1440); }

		/// <summary>
		/// x*254/144000 equals x/1440 inches times 2.54, so 1440 twips gives 2.54 cm.
		/// </summary>
		internal float TwipsToCm(int x) //567 twips per Cm
		{ return x * 254f / 144000f; }

		/// <summary>
		/// The cast truncates toward zero instead of rounding: 2 cm is about 1133.86 twips before
		/// the cast, so the result is 1133.
		/// </summary>
		internal int CmToTwips(double x) //567
		{ return (int)(x * 1440 * 100 / 254); }

		internal float PointsToInches(int x)
		{ return x / 72f; }

		/// <summary>
		/// The cast truncates: 1.5 inches gives 108 points, and 0.01 inch gives 0.
		/// </summary>
		internal int InchesToPoints(float x)
		{ return (int)(x * 72); }

		/// <summary>
		/// 20 twips per point: 240 twips gives 12 points.
		/// </summary>
		internal float TwipsToPoints(int x)
		{ return x / 20f; }

		/// <summary>
		/// The cast truncates: 10.52 points is 210.4 twips before the cast and becomes 210.
		/// </summary>
		internal int PointsToTwips(float x)
		{ return (int)(x * 20); }

		/// <summary>
		/// Takes whole millimetres: 254 mm gives 10 inches.
		/// </summary>
		internal float MmToInches(int x) //25.4mm = 1 inch
		{ return x / 25.4f; }

		internal float InchesToMm(float x)
		{ return (float)(x * 25.4f); }

		internal float CmToInches(float x)
		{ return (float)(x / 2.54f); }

		internal float InchesToCm(float x)
		{ return (float)(x * 2.54f); }




		/// <summary>
		/// Clears the bits of flag in the caller's variable through ref and also returns the new
		/// value: 0b1011 with flag 0b0010 becomes 0b1001. ResetLongFlag behaves the same way.
		/// </summary>
		internal static int ResetUintFlag(ref int flags, int flag)
		{
			flags &= ~flag;
			return flags;
		}

		internal static int ResetLongFlag(ref int flags, int flag)
		{
			flags &= ~flag;
			return flags;
		}

		/// <summary>
		/// Works on a copy, so the caller's variable is unchanged; only the return value carries
		/// the result.
		/// </summary>
		internal static int ResetFlag(int flags, int flag)
		{
			flags &= ~flag;
			return flags;
		}

		/// <summary>
		/// x becomes the high byte and y the low byte: MakeWord(0x12, 0x34) is 0x1234.
		/// </summary>
		internal ushort MakeWord(byte x, byte y)
		{ return (ushort)((x << 8) | y); }

		/// <summary>
		/// Only the ASCII range a to z counts; accented lower-case letters return false.
		/// </summary>
		internal bool IsLcChar(char x)
		{
			return (x >= 'a' && x <= 'z');
		}

		/// <summary>
		/// The True and False overloads give C-style truth tests. An int is true when it is
		/// nonzero, a reference when it is not null, and an IntPtr when it is not IntPtr.Zero, so
		/// values of many kinds can be tested the same way.
		/// </summary>
		internal bool True(int x)
		{
			return x != 0;
		}

		internal bool False(int x)
		{
			return x == 0;
		}

		internal bool True(bool x)
		{
			return x;
		}

		internal bool False(bool x)
		{
			return !x;
		}

		internal bool True(string x)
		{
			return x != null;
		}

		internal bool False(string x)
		{
			return x == null;
		}


		internal bool True(ClsFrame x)
		{
			return x != null;
		}

		internal bool False(ClsFrame x)
		{
			return x == null;
		}

		internal bool True(Graphics x)
		{
			return x != null;
		}

		internal bool False(Graphics x)
		{
			return x == null;
		}

		internal bool True(Bitmap x)
		{
			return x != null;
		}

		internal bool False(Bitmap x)
		{
			return x == null;
		}

		internal bool True(Pen x)
		{
			return x != null;
		}

		internal bool False(Pen x)
		{
			return x == null;
		}

		internal bool True(Brush x)
		{
			return x != null;
		}

		internal bool False(Brush x)
		{
			return x == null;
		}

		internal bool True(Cursor x)
		{
			return x != null;
		}

		internal bool False(Cursor x)
		{
			return x == null;
		}

		internal bool True(Control x)
		{
			return x != null;
		}

		internal bool False(Control x)
		{
			return x == null;
		}

		internal bool True(Region x)
		{
			return x != null;
		}

		internal bool False(Region x)
		{
			return x == null;
		}

		internal bool True(Font x)
		{
			return x != null;
		}

		internal bool False(Font x)
		{
			return x == null;
		}

		internal bool True(InputLanguage x)
		{
			return x != null;
		}

		internal bool False(InputLanguage x)
		{
			return x == null;
		}


		internal bool True(char[] x)
		{
			return x != null;
		}

		internal bool False(char[] x)
		{
			return x == null;
		}

		internal bool True(byte[] x)
		{
			return x != null;
		}

		internal bool False(byte[] x)
		{
			return x == null;
		}

		internal bool True(int[] x)
		{
			return x != null;
		}

		internal bool False(int[] x)
		{
			return x == null;
		}

		internal bool True(UInt16[] x)
		{
			return x != null;
		}

		internal bool False(UInt16[] x)
		{
			return x == null;
		}

		internal bool True(IntPtr x)
		{
			return x != IntPtr.Zero;
		}

		internal bool False(IntPtr x)
		{
			return x == IntPtr.Zero;
		}



		internal bool True(ClsCaption x)
		{
			return x != null;
		}

		internal bool False(ClsCaption x)
		{
			return x == null;
		}

		/// <summary>
		/// Multiplies, then divides with half-up rounding when the product is not negative. For
		/// example, 7*3/2 is 21/2 = 10 with remainder 1, and 1*2 &gt;= 2, so the result is 11. For
		/// a negative product the remainder is negative and never passes the test, so -21/2 gives
		/// -10, truncated toward zero. The product is formed in int, so x*y must fit in 32 bits,
		/// and a z of 0 throws DivideByZeroException.
		/// </summary>
		internal int MulDiv(int x, int y, int z)
		{
			int remainder;
			int result;
			int temp;

			temp = x * y;
			result = temp / z;

			remainder = temp % z;
			if (remainder * 2 >= z) result++;
			return result;
		}

		/// <summary>
		/// Rounds to the nearest multiple of step, with halves going away from zero; it works on
		/// the absolute value and then restores the sign. RoundInt(7,5) is 5*((7+2)/5) = 5,
		/// RoundInt(8,5) is 10, and RoundInt(-8,5) is -10. step must not be zero.
		/// </summary>
		internal int RoundInt(int val, int step)
		{
			int result;
			bool neg = false;
			if (val < 0)
			{
				val = -val;
				neg = true;
			}
			result = step * ((val + (step / 2)) / step);
			if (neg == true) return -result;
			else return result;
		}

		/// <summary>
		/// The scan stops only at a zero character, so InStr must contain a terminating zero.
		/// </summary>
		internal bool lstrchr(char[] InStr, char chr)
		{
			int x;
			for (x = 0; InStr[x] != 0; x++)
			{
				if (InStr[x] == chr) return true;
			}
			return false;
		}

		/// <summary>
		/// Swaps the two variables through ref and always returns true.
		/// </summary>
		internal bool SwapInts(ref int pVal1, ref int pVal2)
		{
			int Val1;
			Val1 = pVal1;
			pVal1 = pVal2;
			pVal2 = Val1;
			return true;
		}

		/// <summary>
		/// RECT stores right and bottom edges, computed as X+Width and Y+Height. FromRect and
		/// ToRectangle convert back with Rectangle.FromLTRB, so a round trip gives back the same
		/// rectangle.
		/// </summary>
		internal RECT ToRect(Rectangle rect)
		{
			RECT OurRect = new RECT();
			OurRect.left = rect.X;
			OurRect.top = rect.Y;
			OurRect.right = rect.X + rect.Width;
			OurRect.bottom = rect.Y + rect.Height;
			return OurRect;
		}

		internal Rectangle FromRect(RECT OurRect)
		{
			return(Rectangle.FromLTRB(OurRect.left, OurRect.top,
							OurRect.right, OurRect.bottom));
		}

		internal Rectangle ToRectangle(RECT OurRect)
		{
			return(Rectangle.FromLTRB(OurRect.left, OurRect.top,
							OurRect.right, OurRect.bottom));
		}

		/// <summary>
		/// Because OurRect is an out parameter, all four fields are assigned; nothing from the
		/// caller's previous value is kept.
		/// </summary>
		internal void SetRect(out RECT OurRect, int x, int y, int right, int bottom)
		{
			OurRect.left = x;
			OurRect.top = y;
			OurRect.right = right;
			OurRect.bottom = bottom;
		}

		/// <summary>
		/// Returns the index of the first zero character, or the array length if there is none, and
		/// 0 for null. For {'a','b','\0','x'} the result is 2.
		/// </summary>
		internal int lstrlen(char[] str)
		{
			if (False(str)) return 0;

			int x;
			int end = str.Length;
			for (x = 0; x < end; x++)
			{
				if (str[x] == 0) break;
			}
			return x;
		}

		/// <summary>
		/// Copies str2 up to its terminator into str1 and writes a zero after it, so str1 needs at
		/// least lstrlen(str2)+1 slots. An empty or null str2 only sets str1[0] to zero.
		/// </summary>
		internal void lstrcpy(char[] str1, char[] str2)
		{
			int x;
			int end = lstrlen(str2);
			if (end > 0)
			{
				for (x = 0; x < end; x++) str1[x] = str2[x];
				str1[x] = (char)0;
			}
			else str1[0] = (char)0;
		}

		/// <summary>
		/// Writes str2 starting at str1's current terminator and then terminates again, so str1
		/// needs room for both lengths plus one. An empty or null str2 leaves str1 unchanged.
		/// </summary>
		internal void lstrcat(char[] str1, char[] str2)
		{
			int x;
			int end = lstrlen(str2);
			if (end > 0)
			{
				int start = lstrlen(str1);
				for (x = 0; x < end; x++) str1[start + x] = str2[x];
				str1[start + x] = (char)0;
			}
		}

		/// <summary>
		/// Makes a one-character string from a character code: 65 gives "A". The char cast keeps
		/// only the low 16 bits of val.
		/// </summary>
		internal string ToStr(int val)
		{
			return new String((char)val, 1);
		}

		/// <summary>
		/// Lower-case hexadecimal with no prefix or padding: 255 gives "ff".
		/// </summary>
		internal string hex(int val)
		{
			return String.Format("{0:x}", val);
		}

		/// <summary>
		/// Copies count elements front to back, starting at index 0 of each array. For overlapping
		/// ranges within one array, FarMoveOl keeps the data correct instead.
		/// </summary>
		internal void FarMove(int[] src, int[] dest, int count)
		{
			for (int x = 0; x < count; x++)
			{
				dest[x] = src[x];
			}
		}

		internal void FarMove(char[] src, char[] dest, int count)
		{
			for (int x = 0; x < count; x++)
			{
				dest[x] = src[x];
			}
		}

		internal void FarMove(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
		{
			for (int x = 0; x < count; x++)
			{
				dest[DestIdx + x] = src[SrcIdx + x];
			}
		}

		internal void FarMove(UInt16[] src, int SrcIdx, UInt16[] dest, int DestIdx, int count)
		{
			for (int x = 0; x < count; x++)
			{
				dest[DestIdx + x] = src[SrcIdx + x];
			}
		}

		/// <summary>
		/// Moves count chars within one array and keeps overlapping ranges correct by copying
		/// backward when the destination lies after the source. Shifting "abc" from index 0 to
		/// index 1 front to back would give "aaaa"; copying backward gives "aabc".
		/// </summary>
		internal void FarMoveOl(char[] ele, int SrcIdx, int DestIdx, int count)
		{
			int x;
			if (DestIdx > SrcIdx)
			{
				for (x = count - 1; x >= 0; x--)
				{ ele[DestIdx + x] = ele[SrcIdx + x]; }
			}
			else
			{
				for (x = 0; x < count; x++)
				{ ele[DestIdx + x] = ele[SrcIdx + x]; }
			}
		}

		/// <summary>
		/// The same backward-or-forward choice as the char version, applied to UInt16 elements.
		/// </summary>
		internal void FarMoveOl(UInt16[] ele, int SrcIdx, int DestIdx, int count)
		{
			int x;
			if (DestIdx > SrcIdx)
			{
				for (x = count - 1; x >= 0; x--)
				{ ele[DestIdx + x] = ele[SrcIdx + x]; }
			}
			else
			{
				for (x = 0; x < count; x++)
				{ ele[DestIdx + x] = ele[SrcIdx + x]; }
			}
		}

		/// <summary>
		/// Goes through a temporary copy, so src and dest may be the same array with overlapping
		/// ranges. Each call allocates count elements.
		/// </summary>
		internal void FarMoveOl(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
		{
			char[] temp = new char[count];
			int x;

			for (x = 0; x < count; x++)
			{ temp[x] = src[SrcIdx + x]; }
			for (x = 0; x < count; x++)
			{ dest[DestIdx + x] = temp[x]; }
		}

		internal void FarMoveOl(UInt16[] src, int SrcIdx, UInt16[] dest, int DestIdx, int count)
		{
			UInt16[] temp = new UInt16[count];
			int x;

			for (x = 0; x < count; x++)
			{ temp[x] = src[SrcIdx + x]; }
			for (x = 0; x < count; x++)
			{ dest[DestIdx + x] = temp[x]; }
		}

		/// <summary>
		/// Sets indexes start through start+len-1 to val; a len of 0 changes nothing.
		/// </summary>
		internal void FarMemSet(UInt16[] obj, UInt16 val, int start, int len)
		{
			for (int x = start; x < start + len; x++)
			{
				obj[x] = val;
			}
		}

		/// <summary>
		/// Returns a new array of length count holding the first min(count, old length) elements;
		/// any extra slots keep their zero default. OldObj must not be null. The old array is not
		/// changed, so callers must switch to the returned one.
		/// </summary>
		internal byte[] ReAlloc(byte[] OldObj, int count)
		{
			byte[] NewObj = new byte[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			return NewObj;
		}

		internal UInt16[] ReAlloc(UInt16[] OldObj, int count)
		{
			UInt16[] NewObj = new UInt16[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			return NewObj;
		}

		internal int[] ReAlloc(int[] OldObj, int count)
		{
			int[] NewObj = new int[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			return NewObj;
		}

		internal char[] ReAlloc(char[] OldObj, int count)
		{
			char[] NewObj = new char[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			return NewObj;
		}

		/// <summary>
		/// For class element types, the slots past the old length are filled with new instances, so
		/// the grown part of the result has no null entries. Existing objects are carried over by
		/// reference, not cloned. When count is smaller than the old length, the filling loop does
		/// not run.
		/// </summary>
		internal ClsSelectItem[] ReAlloc(ClsSelectItem[] OldObj, int count)
		{
			ClsSelectItem[] NewObj = new ClsSelectItem[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsSelectItem();
			}
			return NewObj;
		}

		internal ClsField[] ReAlloc(ClsField[] OldObj, int count)
		{
			ClsField[] NewObj = new ClsField[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsField();
			}
			return NewObj;
		}

		internal ClsForm[] ReAlloc(ClsForm[] OldObj, int count)
		{
			ClsForm[] NewObj = new ClsForm[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsForm();
			}
			return NewObj;
		}

		internal ClsFrame[] ReAlloc(ClsFrame[] OldObj, int count)
		{
			ClsFrame[] NewObj = new ClsFrame[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsFrame();
			}
			return NewObj;
		}

		internal ClsTag[] ReAlloc(ClsTag[] OldObj, int count)
		{
			ClsTag[] NewObj = new ClsTag[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsTag();
			}
			return NewObj;
		}

		internal ClsHtsStyle[] ReAlloc(ClsHtsStyle[] OldObj, int count)
		{
			ClsHtsStyle[] NewObj = new ClsHtsStyle[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsHtsStyle();
			}
			return NewObj;
		}

		internal ClsHtmlGroup[] ReAlloc(ClsHtmlGroup[] OldObj, int count)
		{
			ClsHtmlGroup[] NewObj = new ClsHtmlGroup[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new ClsHtmlGroup();
			}
			return NewObj;
		}

		/// <summary>
		/// StrCache is a struct, so new StrCache() writes the same default value the slot already
		/// had, and the kept entries are copied by value.
		/// </summary>
		internal StrCache[] ReAlloc(StrCache[] OldObj, int count)
		{
			StrCache[] NewObj = new StrCache[count];
			for (int x = 0; x < count && x < OldObj.Length; x++)
			{
				NewObj[x] = OldObj[x];
			}
			for (int x = OldObj.Length; x < count; x++)
			{
				NewObj[x] = new StrCache();
			}
			return NewObj;
		}



		/// <summary>
		/// Returns a new array holding the elements from idx to the end; an idx equal to the length
		/// gives an empty array. The three-argument overload copies exactly len elements starting
		/// at idx.
		/// </summary>
		internal ushort[] CopyArray(ushort[] ar, int idx)
		{
			int x;
			int len = ar.Length;
			int newlen = len - idx;
			ushort[] val = new ushort[newlen];
			for (x = idx; x < len; x++)
			{ val[x - idx] = ar[x]; }
			return val;
		}

		internal ushort[] CopyArray(ushort[] ar, int idx, int len)
		{
			int x;
			ushort[] val = new ushort[len];
			for (x = 0; x < len; x++)
			{ val[x] = ar[x + idx]; }
			return val;
		}

		internal char[] CopyArray(char[] ar, int idx)
		{
			int x;
			int len = ar.Length;
			int newlen = len - idx;
			char[] val = new char[newlen];
			for (x = idx; x < len; x++)
			{ val[x - idx] = ar[x]; }
			return val;
		}

		internal char[] CopyArray(char[] ar, int idx, int len)
		{
			int x;
			char[] val = new char[len];
			for (x = 0; x < len; x++)
			{ val[x] = ar[x + idx]; }
			return val;
		}

		/// <summary>
		/// Grows dest by len through ReAlloc and copies src[idx] to src[idx+len-1] onto its end.
		/// With a 3-char dest and len 2, the result has 5 chars. The result is a new array; dest
		/// itself is left as it was.
		/// </summary>
		internal char[] AppendArray(char[] src, int idx, int len, char[] dest)
		{
			int x;
			int before = dest.Length;
			char[] val = ReAlloc(dest, before + len);
			for (x = 0; x < len; x++)
			{ val[before + x] = src[x + idx]; }
			return val;
		}

		/// <summary>
		/// Prints the call stack through misc.OurPrintf, starting at frame 1 so that TraceStack
		/// itself is left out; this is why the printed count is FrameCount-1. misc must already
		/// have been set by SetRef.
		/// </summary>
		internal void TraceStack()
		{
			System.Diagnostics.StackTrace StackTrc = new System.Diagnostics.StackTrace();
			int FrameCount = StackTrc.FrameCount;
			misc.OurPrintf("***************************");
			misc.OurPrintf("Frame Count:", FrameCount - 1);
			for (int i = 1; i < FrameCount; i++)
			{
				System.Diagnostics.StackFrame Frame = StackTrc.GetFrame(i);
				System.Reflection.MethodBase Method = Frame.GetMethod();
				misc.OurPrintf("  Method:", Method.Name);
			}
		}


		/// <summary>
		/// Pairs a label with one value of type int, string or object, depending on which
		/// constructor ran; the other value fields keep their defaults. ToString returns item, so
		/// any text display of a box, such as a Windows Forms list control, shows only the label.
		/// </summary>
		internal class ClsBox
		{
			internal string item;
			internal int value;
			internal string TextValue;
			internal object ObjectValue;

			public ClsBox(string ArgItem, int ArgValue)
			{
				item = ArgItem;
				value = ArgValue;
			}

			public ClsBox(string ArgItem, string ArgValue)
			{
				item = ArgItem;
				TextValue = ArgValue;
			}

			public ClsBox(string ArgItem, object ArgValue)
			{
				item = ArgItem;
				ObjectValue = ArgValue;
			}

			public override string ToString()
			{ return item; }
		}

		internal class ClsSelectItem
		{
			internal bool selected;
			internal string pValue;
			internal string pText;

			/// <summary>
			/// Returns the same instance unchanged; the init methods of ClsForm, ClsField and
			/// ClsFrame do the same.
			/// </summary>
			internal ClsSelectItem init()
			{
				return this;
			}
		}

		internal struct StrAnim
		{
			internal int AnimLoops;
			internal int AnimPicts;
			internal int[] delay;
			internal int InitDelay;

			/// <summary>
			/// Called on a struct variable, it assigns delay (MAX_ANIM_GIFS, 100 entries) in place
			/// and returns a copy, and both share the same array. Called on a value that is not a
			/// variable, only the returned copy keeps the array.
			/// </summary>
			internal StrAnim init()
			{
				delay = new int[MAX_ANIM_GIFS];
				return this;
			}
		}

		//Font information saved on a stack when a group begins with 
		//nondefault font information and popped when the group ends.
		internal struct StrStackFont
		{
			internal Color TextColor;
			internal Color TextBkColor;
			internal int FontSize;
			internal int PointSize;
			internal string FontFace;
			internal int GroupLevel;
			internal int style;

			/// <summary>
			/// Returns a copy of the struct unchanged.
			/// </summary>
			internal StrStackFont init()
			{
				return this;
			}
		}

		//This structure describes how text can be formatted by indicating in which typeface, 
		//point size, text style (for example, italic or boldface), and text color the text 
		//should be drawn.
		internal struct StrFont
		{
			internal bool InUse;
			internal int FontId;
			internal string typeface;
			internal int PointSize;
			internal int style;
			internal Color TextColor;
			internal Color TextBkColor;
			internal StrFont init()
			{
				return this;
			}
		}

		internal partial class ClsHtsStyle
		{
			internal string element;
			internal string parent;
			internal string EleClass;
			internal string EleId;

			internal int PropUsed;
			internal int Prop2Used;
			internal int EmUsed;
			internal int Em2Used;

			//character properties
			internal string TypeFace;
			internal int TwipsSize;
			internal int FontStyles;
			internal int expand;

			//paragraph properties
			internal int SpaceBefore;
			internal int SpaceAfter;
			internal int SpaceBetween;
			internal int LeftIndent;
			internal int FirstIndent;
			internal int RightIndent;
			internal int InitIndent;
			internal int shading;
			internal int ParaFlags; //alignment, list
			internal int ParaFlags1; //rtl, ltr
			internal int flow; // char and para direction

			internal int BltChar;
			internal int ListType;
			internal int valign;
			internal Color color;
			internal Color BkColor;
			internal int width;
			internal int height;

			internal int BorderWidth;
			internal Color BorderColor;

			internal int BrdrTopWidth;
			internal int BrdrBotWidth;
			internal int BrdrLeftWidth;
			internal int BrdrRightWidth;
			internal Color BrdrTopColor;
			internal Color BrdrBotColor;
			internal Color BrdrLeftColor;
			internal Color BrdrRightColor;

			internal int PaddingLeft;
			internal int PaddingRight;
			internal int PaddingTop;
			internal int PaddingBot;

			/// <summary>
			/// MemberwiseClone makes a shallow copy. The fields declared in this part are ints,
			/// Colors and strings, which need no deeper copy.
			/// </summary>
			internal ClsHtsStyle Copy()
			{
				ClsHtsStyle Copy = (ClsHtsStyle)this.MemberwiseClone();
				return Copy;
			}
		}

		//form data
		internal class ClsForm
		{
			internal string name;
			internal int method;
			internal int FieldCount;
			internal string action;
			internal bool IsDefForm;

			internal ClsForm init()
			{
				return this;
			}
		}

		//form element data
		internal class ClsField
		{
			internal int type;
			internal string name;
			internal int FormId;
			internal int FieldNo;

			internal int iData;        //textarea, text, password, hidden, image data
			internal string pData;      //textarea, text, password, hidden, image data
			/// <summary>
			/// Grown through the ClsSelectItem overload of ReAlloc, which fills new slots with
			/// fresh items.
			/// </summary>
			internal ClsSelectItem[] pItem;

			internal string OnClick;
			internal string OnChange;

			//text and password data
			internal int size;
			internal int MaxLength;

			//Edit data
			internal int CtlId;
			internal Control ctl;
			internal string CtlName;

			//textarea data
			internal int rows;
			internal int cols;
			internal int x;
			internal int y;

			//select data 
			internal bool multiple;
			internal int MaxItems;

			internal int pict;

			internal ClsField init()
			{
				return this;
			}
		}

		public class ClsFrame
		{
			internal bool IsFrameSet;
			internal int TotalFrames;
			internal int MaxFrames;
			/// <summary>
			/// The nested frames of this node, with parent pointing back up. Growing this array
			/// through ReAlloc gives fresh ClsFrame nodes in the new slots.
			/// </summary>
			internal ClsFrame[] child;
			internal ClsFrame parent;
			internal int size;
			internal int x;
			internal int y;
			internal int height;
			internal int width;
			internal Htn htn;
			internal string name;
			internal string src;
			internal string target;
			internal int flags;

			internal ClsFrame init()
			{ return this;}
		}

		//used in COut::ReformatHtmlTags
		internal class ClsTag
		{
			internal int type;
			internal int id;
			internal int int1;
			internal int int2;
			internal string data1;
			internal string data2;
		}

		//Caption data
		internal class ClsCaption
		{
			internal string pText;
			internal int FontId;
			internal int ParaId;
			/// <summary>
			/// Links captions into a singly linked list; ClsHtmlTable keeps its head in pCapFirst
			/// and its tail in pCapLast.
			/// </summary>
			internal  ClsCaption pNext;
		}



		internal class ClsHtml
		{
			internal FileStream hFile;
			internal char[] buf;    //the input buffer
			internal int BufLen;  //the length of the data read into the buf array
			internal int BufIndex;  //the index of the current character at buf.
			//This is the output buffer.
			internal string OutBuf;
			internal int OutBufLen;
			//This is the text, or control word buffer, data that needs to be retained after
			//the call to PeekChar in NextChar.
			internal char[] text;
			internal int TextLen;
			internal int TextIndex;
			internal char CurChar;
			internal char[] stack;
			internal int StackLen;
			internal string CurWord;
			internal string CtrlArgs;
			internal string PrevWord;   //previous word
			internal int CurCharSet;
			internal int NewCharSet;
			internal bool CharSetFound;
			internal bool IsUTF8;
			internal int WordLen;
			internal bool GroupBegin;
			internal bool GroupEnd;
			internal bool IsControlWord;
			internal bool IgnoreText;

			internal bool SubEntry;
			internal bool eof;

			internal bool IgnoreCrLfInControlWord;
			internal string param;
			internal int IntParam;
			internal double DoubleParam;
			internal int GroupLevel;
			internal ClsHtmlGroup[] group;

			internal StrStackFont[] StackFont;
			internal int LastStackFont;

			internal int TotalColors;
			internal bool InBody;
			internal bool InHead;
			internal bool InTitle;
			internal bool ParaEnded;
			internal bool LineBreak;
			internal bool DivEnding;
			internal int CurForm;
			internal int CurField;
			internal int SetParaFlags;
			internal int ResetParaFlags;
			internal bool NonSpaceTextWritten; //Used to determine whether or not to delete
																				 //a break after text is written or just leave it.
			internal bool DelDblSpace;
			internal bool LastBreakDeleted;
			internal int LastPfmt;
			internal int ListCount;
			internal bool IsFakeTag;

			//Data for calculating if a new page has been reached and keeping track of page numbers.
			internal int PageBeginY;
			internal int PageHeight;

			internal int LeftMarg;
			internal bool InRtlLocale;
			internal bool TableFound;
			internal bool InTable;
			internal int TableLevel;
			internal ClsHtmlTable[] table; //There can be a maximum of MAX_TABLE_LEVELS nested tables
			internal ClsHtmlTableStack[] TableStack;
			internal int TableStackCount;

			internal Color BltColor;
			internal int BltSize;
			internal int BltStyle;
			internal string BltFontFace;
			internal bool IgnoreScript;
			internal int flags;
			internal int FilePos;
			internal string dest;
			internal int[] EleLevel; //anchor/hlink, font, font in anchor
			internal int WinWidth;
			internal int MapId;

			//input type='image'
			internal int FieldId;
			internal string FieldCode;

			internal bool AnchorTextFound;
			internal bool InParaGroup;
			internal int ParaGroupLevel;
			internal bool IsUnicodeFile;

			//for monitoring UTF-32
			internal int LastFID;

			internal byte[] pBase64;
			internal int Base64Len;

			/// <summary>
			/// Allocates stack and text at 300 chars each. buf, group and StackFont are left null,
			/// so they must be assigned before use. It builds MAX_TABLE_LEVELS (19) tables plus
			/// MAX_TABLE_STACKS (19) stack entries, and each stack entry builds its own 19 tables.
			/// One ClsHtml therefore creates 19 + 19*19 = 380 ClsHtmlTable objects, each with three
			/// 300-int arrays.
			/// </summary>
			public ClsHtml()
			{
				stack = new char[300];
				text = new char[300];

				table = new ClsHtmlTable[MAX_TABLE_LEVELS];
				for (int x = 0; x < MAX_TABLE_LEVELS; x++)
					table[x] = new ClsHtmlTable();
				TableStack = new ClsHtmlTableStack[MAX_TABLE_STACKS];
				for (int x = 0; x < MAX_TABLE_STACKS; x++)
					TableStack[x] = new ClsHtmlTableStack();
				EleLevel = new int[ELE_COUNT];
				for (int x = 0; x < ELE_COUNT; x++)
					EleLevel[x] = 0;
			}
		}

		//data needed for each HTML table used in ParseHtml
		internal class ClsHtmlTable
		{
			internal bool InCell;
			internal bool InRow;
			internal bool SaveCaption;
			internal int RowSpan;
			internal int ColSpan;
			internal int CellId;            //This is used to do a lookup at the Cell attributes
																			//on for cells that don't have row/column spans greater than one
			internal bool NewRow;
			internal bool RowOpened;

			internal int[] TblRowSpan;
			internal int[] TblRowSpanWidth; //widths of cells in this span (RowSpan > 1)
			internal int[] TblColSpan;      //This holds the attributes for each cell in the current row,
																			//this is passed to the output routine when the row is ended.
																			//Since a cell can't be in more than one row at one time, and we support
																			//nested tables, there should be MAX_TABLE_LEVEL of these arrays.

			internal int TableWidth;
			internal int TotalGrpCols;
			internal int TotalCols;
			internal int CurCol;


			internal int rules;
			internal int tframe;
			internal bool rtl;
			internal bool LayoutFixed;

			internal Color TableBorderColor;
			internal int TableBorderWidth;
			internal int TableAlign;

			internal int RowHeight;
			internal int RowIndent;

			internal ClsCaption pCapFirst; //first table caption
			internal ClsCaption pCapLast;  //last table caption

			internal int StyId;
			internal int TblPictId;
			internal StrHtmlCell tbl;
			internal StrHtmlCell[] col;
			internal StrHtmlCell thead;
			internal StrHtmlCell row;
			internal StrHtmlCell cell;

			/// <summary>
			/// The three span arrays are MAX_COLS (300) long, so column indexes 0 to 299 are valid.
			/// col is left null until a caller assigns it.
			/// </summary>
			public ClsHtmlTable()
			{
				TblRowSpan = new int[MAX_COLS];
				TblRowSpanWidth = new int[MAX_COLS];
				TblColSpan = new int[MAX_COLS];
				int x;
				for (x = 0; x < MAX_COLS; x++) TblColSpan[x] = TblRowSpanWidth[x] = TblRowSpan[x] = 0;
				col = null;
			}
		}

		//data for a stack of tables
		internal class ClsHtmlTableStack
		{
			internal bool InTable;
			internal int TableLevel;
			internal ClsHtmlTable[] table;

			/// <summary>
			/// Each stack entry owns its own full set of MAX_TABLE_LEVELS tables, separate from the
			/// objects in ClsHtml.table.
			/// </summary>
			public ClsHtmlTableStack()
			{
				table = new ClsHtmlTable[MAX_TABLE_LEVELS];
				for (int x = 0; x < MAX_TABLE_LEVELS; x++) table[x] = new ClsHtmlTable();
			}
		}

		internal class ClsSaveHtml
		{
			/// <summary>
			/// These five fields match the token fields of the same names and types in ClsHtml.
			/// </summary>
			internal string CurWord;
			internal string CtrlArgs;
			internal bool GroupBegin;
			internal bool GroupEnd;
			internal bool IsControlWord;
		}

		//group data needed by ParseHtml

		internal class ClsHtmlGroup
		{
			internal ClsHtml html;		    //This html structure associated with the current group when
																		//last opened.  This is only needed for opening CSS files.
			internal string ControlWord;
			internal bool IgnoreText;
			internal int ControlCount;	    //the number of control words in this group
			internal int InnerObjectLevel;
			internal StrSaveGroup SaveGroup;

			//character properties
			internal int font;
			internal int style;
			internal Color TextColor;
			internal Color TextBkColor;
			internal int expand;
			internal int CharFlow;
			internal int OverrideFontId; // FontId to override anything done.

			//paragraph properties
			internal int SpaceBefore;
			internal int SpaceAfter;
			internal int SpaceBetween;
			internal int LeftIndent;
			internal int FirstIndent;
			internal int RightIndent;
			internal int InitIndent;
			internal int shading;

			internal int ParaFlags;     //alignment, list, others
			internal int ParaFlags1;    //rtl, ltr
			internal int AuxFlags;      // Special Paragraph Flags to optimize Table processing.
			internal int ParaAux1Id;    // Aux1 Buffer Index

			internal int ParaWidth;
			internal int ParaHeight;

			internal int ParaFlow;
			internal int DivId;
			internal Color ParaBkColor;
			internal Color ParaBorderColor;
			internal int ParaBorderSpace;
			internal int GrpStyPropUsed;
			internal int GrpStyProp2Used;
			internal  bool InCenterTag;
			internal int InsertBefCell;
			internal int InsertBefFrame;

			//list attributes
			internal int ListType;    //numbered, bulleted, menu, etc.

			internal int ListLevel;   //level of the list
			internal int ListStart;   //element start value
			internal int ListCounter; //current counter
			internal  int ListGroupIndex;
			internal int ListNumType; //stnAUC

			internal int ListIndent;     // used for the indentation of the list.
			internal int ListMarginLeft; // the size in characters that this para should be indented.
			internal int ListMarginLeftAdj; // the size in characters that this para will be being indented
																		// because of a preceding DD.
			internal bool ListTextWritten; // Keeps track of whether this has been written yet or not
			internal bool ListMargin; // Whether or not to ignore list margin left

			//api font stuff
			internal Color BulletColor;
			internal int BltId;

			internal bool InPreFormat;

			//hyperlink anchors
			internal bool InAnchor;
			internal bool InLinkAnchor;
			internal bool InOpenList;

			internal int ListId;
			internal int ListOrId;

			internal int FontSize;    //logical font size from -7 to +7 module;
			internal int PointSize;   //actual size in points
			internal string FontFace;
			internal int StyPropUsed;
			internal int StyProp2Used;
			internal Color StyColor;
			internal Color StyBkColor;

			internal int width; //special work area for storing width and height
			internal int height; //always points

			internal string EleClass;
			internal string EleName;
			internal string EleId;
			internal int StyId;

			internal  bool InTHead;
			internal int IgnoredLevels;
			internal Color DivBkColor;
			internal int DivRtl;

			internal int ParaFID;
			internal int PictId;

			internal ClsFrame FrameSet;
			internal ClsHtsStyle sty;
			internal string CopyCtrlArgs;
			internal bool TextAftObject;

			internal bool ParaAftObject;

			internal bool DivToTable;
			internal int DivGroup;
			internal bool InlineDiv;
			internal bool HasNestedInlineText;

			internal bool HiddenTblRow;

			/// <summary>
			/// Shallow-clones the group, then gives the copy its own style object: a fresh
			/// ClsHtsStyle when sty is null, otherwise sty.Copy(). Other references, such as html
			/// and FrameSet, stay shared with the original. SaveGroup is a struct, so its values
			/// are copied.
			/// </summary>
			internal ClsHtmlGroup Copy()
			{
				ClsHtmlGroup Copy = (ClsHtmlGroup)this.MemberwiseClone();
				if (sty == null) Copy.sty = new ClsHtsStyle();
				else Copy.sty = sty.Copy();
				return Copy;
			}
		}

		//html output data
		internal class ClsHtmlOut
		{
			internal int output;
			internal StreamWriter oFile;
			internal char[] buf;
			internal int BufLen;
			internal int BufIndex;
			internal char[] text;
			internal int TextLen;
			internal int MaxTextLen;
			internal bool WritingTag;
			internal bool CheckFlush;
			internal bool NoCrLfOnFlush;
			internal bool NoIndent;
			internal int GroupLevel;
			internal int TagFontId;
			internal int TagCharStyles;
			internal int TagParaStyles;
			internal Color TagTextColor;
			internal Color TagTextBkColor;
			internal bool IgnoreText;
			internal bool InPreformat;
			internal int TableIndent;
			internal int IndentLevel;
			internal int[] EleLevel;
			internal ClsHtmlTableOut[] table;
			internal int[] ListType;
			internal char[] ListNumType;
			internal int[] ListId;
			internal int[] ListLeftIndent;
			internal bool[] ListLiUsesFont;
			internal bool[] ListLiUsesDiv;
			internal int ListLevel;
			internal int CharSetIdx;
			internal int line;
			internal bool ParaIsEmpty;
			internal bool HasDevWrapper;
			internal bool NoXlateSpace;
			internal int CurFlow;
			internal int PrevFlow;
			internal int ParaFlow;
			internal bool IsMixPara;
			internal bool ForceFontTag;
			internal int NegIndent;
			internal char CurChar;
			internal bool WritingTableEnclosure;
			internal int TerFlags8;

			/// <summary>
			/// The list arrays have MAX_LIST_LEVELS+1 = 10 entries, indexes 0 through 9. table gets
			/// 19 ClsHtmlTableOut objects built up front. buf and text are not allocated here.
			/// </summary>
			internal ClsHtmlOut()
			{
				EleLevel = new int[ELE_COUNT];
				table = new ClsHtmlTableOut[MAX_TABLE_LEVELS];
				for (int x = 0; x < MAX_TABLE_LEVELS; x++) table[x] = new ClsHtmlTableOut();
				ListType = new int[MAX_LIST_LEVELS + 1];
				ListId = new int[MAX_LIST_LEVELS + 1];
				ListLeftIndent = new int[MAX_LIST_LEVELS + 1];
				ListLiUsesFont = new bool[MAX_LIST_LEVELS + 1];
				ListLiUsesDiv = new bool[MAX_LIST_LEVELS + 1];
				ListNumType = new char[MAX_LIST_LEVELS + 1];
			}
		}

		//table data used while writing html
		internal class ClsHtmlTableOut
		{
			internal int cellspacing;
			internal int cellpadding;
			internal int cellpaddingScr;
			internal bool CellIsEmpty;
			internal int TableAlign;
			internal bool InFirstRow;
			internal bool CellInPara;
			internal bool LayoutFixed;
			internal int ColCount;
			/// <summary>
			/// Stays null until assigned, since ClsHtmlTableOut has no constructor that allocates
			/// it.
			/// </summary>
			internal int[] ColWidth;
		}

		internal struct StrCache
		{
			internal string url;
			internal string name;
		}

		//data needed for each HTML table cell used in ParseHtml
		internal struct StrHtmlCell
		{
			internal int OrigCellSpacing;
			internal int cellspacing;
			internal int cellpadding;

			internal int CellWidth;   //These variables hold the attributes for each cell in the current
																//row being parsed.  After each cell is parsed, these values are stored in 
																//the row values that hold all of the attributes for the cells in this row, and then
																//reset for the next cell.

			internal int CellPaddingTop;
			internal int CellPaddingBot;
			internal int CellPaddingLeft;
			internal int CellPaddingRight;
			internal int CellLeftWidth;
			internal int CellRightWidth;
			internal int CellTopWidth;
			internal int CellBotWidth;
			internal Color CellLeftColor;
			internal Color CellRightColor;
			internal Color CellTopColor;
			internal Color CellBotColor;
			internal int CellMargin;
			internal Color CellBackColor;
			internal int CellVertAlign;
			internal bool Border3D;
			internal int CellAlign;      //align left, center, right
			internal int PictId;

			internal int SpanHeight; //for case where RowSpan > 1

			internal bool IsHidden;
			internal int TextAngle;
		}

		internal struct StrSaveGroup
		{
			//saved character properties
			internal int font;
			internal int style;
			internal Color TextColor;
			internal Color TextBkColor;
			internal int expand;
			internal int CharFlow;

			// Saved paragraph properties
			internal int SpaceBefore;
			internal int SpaceAfter;
			internal int SpaceBetween;
			internal int LeftIndent;
			internal int FirstIndent;
			internal int RightIndent;
			internal int InitIndent;
			internal int shading;

			internal int ParaFlags; // Alignment, list, others
			internal int ParaFlags1;    // rtl, ltr
			internal int AuxFlags; // Special Paragraph Flags to optimize Table processing.
			internal int ParaAux1Id; // Aux1 Buffer Index

			internal int ParaWidth;
			internal int ParaHeight;

			internal int ParaFlow;
			internal int DivId;
			internal Color ParaBkColor;
			internal Color ParaBorderColor;
			internal int ParaBorderSpace;
			internal int GrpStyPropUsed;
			internal int GrpStyProp2Used;
		}
	}
}
