/*
 * Gives the HTML add-on's helpers a common base. The Htn each one is built with goes on to CFct.
 * The base also declares the native RECT and TEXTMETRIC layouts and the user32 and gdi32 imports
 * those helpers call. Three of the imports are re-exposed as static methods, so derived classes
 * such as COut can call them without the Win32 prefix.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalvoTia.HT
{
    /// <summary>
    /// Base of the add-on's helper classes (CEdit, CIn, CInit, CMisc, CScr, CMnu, CImg, COut): sits
    /// on the facade CFct and holds the Win32 declarations and the RECT that the helpers call.
    /// </summary>
    public class COp : CFct
    {
        /// <summary>
        /// The constructor only hands Htn to CFct. Being internal, it can be called only from this
        /// assembly and from the test assembly named in InternalsVisibleTo.
        /// </summary>
        internal COp(Htn Htn) : base(Htn) { }

        /// <summary>
        /// Sequential layout keeps the four ints in declaration order, so the struct matches the
        /// native RECT when it is passed to Win32 calls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;
        }

        /// <summary>
        /// Fields follow the native TEXTMETRIC order. With CharSet.Auto the four char fields
        /// marshal as 2-byte characters on Unicode Windows, which matches the wide GetTextMetrics
        /// that the Auto import of that function binds to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct TEXTMETRIC
        {
            public int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
            public char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
            public byte tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
        }

        internal static class Win32
        {
            [DllImport("user32.dll")]
            internal static extern bool MessageBeep(int type);
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr FindWindow(string className, string windowName);
            [DllImport("user32.dll")]
            internal static extern IntPtr GetWindow(IntPtr hWnd, int cmd);
            /// <summary>
            /// Two SendMessage overloads are declared. This one carries a numeric or handle lParam.
            /// The next one marshals a string lParam in the CharSet.Auto width, for messages that
            /// take text.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
            [DllImport("user32.dll")]
            internal static extern int GetWindowLong(IntPtr hWnd, int index);
            [DllImport("user32.dll")]
            internal static extern int GetSystemMetrics(int index);
            [DllImport("gdi32.dll")]
            internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
            [DllImport("gdi32.dll")]
            internal static extern bool DeleteDC(IntPtr hdc);
            [DllImport("gdi32.dll")]
            internal static extern IntPtr GetStockObject(int index);
            [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
            internal static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC tm);
            [DllImport("gdi32.dll")]
            internal static extern int GetDeviceCaps(IntPtr hdc, int index);
            [DllImport("gdi32.dll")]
            internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
        }

        /// <summary>
        /// These static forwards let derived helpers call the three imports unqualified. Each
        /// returns exactly what the native call returns.
        /// </summary>
        internal static bool MessageBeep(int type) { return Win32.MessageBeep(type); }
        internal static int GetDeviceCaps(IntPtr hdc, int index) { return Win32.GetDeviceCaps(hdc, index); }
        internal static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return Win32.SelectObject(hdc, obj); }
    }
}
