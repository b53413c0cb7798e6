using System;
using System.Drawing;

namespace CalvoTia.TE
{
    /// <summary>
    /// Constants and small record types of the editor control, shared by its helpers and by the
    /// HTML add-on (which names this class tc).
    /// </summary>
    public class tc
    {
        public static Color CLR_WHITE = Color.White;
        public static Color CLR_BLACK = Color.Black;
        // Automatic color: no color was chosen (same value as the add-on's hc.CLR_AUTO).
        public static Color CLR_AUTO = Color.FromArgb(255, 1, 1, 1);
        // An explicit white that must be kept, where plain white means "no background".
        public static Color CLR_WHITE_FORCE = Color.FromArgb(254, 255, 255, 255);

        /// <summary>
        /// Clears the given bits in flags in place and also returns the new value.
        /// </summary>
        public static int ResetUintFlag(ref int flags, int flag)
        {
            flags &= ~flag;
            return flags;
        }

        // Date and time of a tracked change.
        public class ClsDateTime
        {
            public DateTime time;

            public ClsDateTime Copy() { return new ClsDateTime { time = time }; }

            public static bool Same(ClsDateTime x, ClsDateTime y)
            {
                if (x == null || y == null) return x == y;
                return x.time == y.time;
            }
        }

        public class ClsRtfColor
        {
            public Color color;
        }

        // State of one RTF output pass: the color table, flags, the output kind and the text written.
        public class ClsRtfOut
        {
            public ClsRtfColor[] color = new ClsRtfColor[0];
            public int TotalColors;
            public int flags;
            public int output;
            public System.Text.StringBuilder text = new System.Text.StringBuilder();
            public int LineLen;
        }

        // Tab and character position info of a screen line.
        public class ClsTabw
        {
            public int type;
            public int[] CharFlags;
            public int CharFlagsLen;
            public int FrameCharPos;
            public int FrameScrWidth;
            public int FrameSpaceWidth;
        }

        // The control's state and the current input field, as GetTerFields hands them out.
        public class StrTerField
        {
            public int TotalLines, TotalFonts, CurLine, CurCol, LineLen, pfmt, ParaCellId;
            public int[] font = new int[0];
            public int HilightType, HilightBegRow, HilightBegCol, HilightEndRow, HilightEndCol, MouseX, MouseY;
            public int LinkStyle, ParaSpaceBefore, ParaSpaceAfter, ParaSpaceBetween;
            public bool modified, HtmlMode, LinkDblClick, ModifyProtectColor, ShowProtectCaret, ShowTableGridLines, ShowHiddenText, ShowParaMark;
            public Color LinkColor = Color.Blue, TextBkColor = Color.White;
            public Rectangle TerWinRect;
        }

        public class StrHyperlink
        {
            public string code;
        }
    }
}
