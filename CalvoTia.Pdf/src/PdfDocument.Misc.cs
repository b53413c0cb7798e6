/*
 * Helpers for a PDF-producing document class and a companion utility class. They cover a fixed hex
 * byte block, screen and metafile DPI measurement, debug and log output, number and string
 * conversion, file reading and writing, and evaluation-license checks. The DPI probe records a
 * line into an enhanced metafile and replays it through a callback that reads the world transform,
 * so the metafile, MetaGr and hMetaDC fields are shared between GetRealDpiMeta and
 * DpiEnhMetafileProc during one call. PdfDocument's print methods forward to CMisc, which joins
 * the arguments with spaces and sends the text to a log file or to the edit child of a DBWin
 * window. License state lives in Context: CheckEval sets eval, expired and the trial-day counts,
 * and DrawEval and SetLicenseKey act on them.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;

using CalvoTia.SSL;

namespace CalvoTia.Pdf
{
    public partial class PdfDocument : DrawingOperations
    {
        /// <summary>
        /// Returns a constant text block of hex byte pairs, sixteen per line, each line ending in
        /// CRLF; nothing is computed, so changing the content means editing the literals.
        /// </summary>
        private string GetColorProfile()
        {
            string  clrProf;

            clrProf = "";

            clrProf += "00 00 02 30 41 44 42 45 02 10 00 00 6D 6E 74 72 " + "\r\n"; 
            clrProf += "52 47 42 20 58 59 5A 20 07 D0 00 08 00 0B 00 13 " + "\r\n"; 
            clrProf += "00 33 00 3B 61 63 73 70 41 50 50 4C 00 00 00 00 " + "\r\n"; 
            clrProf += "6E 6F 6E 65 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 F6 D6 00 01 00 00 00 00 D3 2D " + "\r\n"; 
            clrProf += "41 44 42 45 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 0A 63 70 72 74 00 00 00 FC 00 00 00 32 " + "\r\n"; 
            clrProf += "64 65 73 63 00 00 01 30 00 00 00 6B 77 74 70 74 " + "\r\n"; 
            clrProf += "00 00 01 9C 00 00 00 14 62 6B 70 74 00 00 01 B0 " + "\r\n"; 
            clrProf += "00 00 00 14 72 54 52 43 00 00 01 C4 00 00 00 0E " + "\r\n"; 
            clrProf += "67 54 52 43 00 00 01 D4 00 00 00 0E 62 54 52 43 " + "\r\n"; 
            clrProf += "00 00 01 E4 00 00 00 0E 72 58 59 5A 00 00 01 F4 " + "\r\n"; 
            clrProf += "00 00 00 14 67 58 59 5A 00 00 02 08 00 00 00 14 " + "\r\n"; 
            clrProf += "62 58 59 5A 00 00 02 1C 00 00 00 14 74 65 78 74 " + "\r\n"; 
            clrProf += "00 00 00 00 43 6F 70 79 72 69 67 68 74 20 32 30 " + "\r\n"; 
            clrProf += "30 30 20 41 64 6F 62 65 20 53 79 73 74 65 6D 73 " + "\r\n"; 
            clrProf += "20 49 6E 63 6F 72 70 6F 72 61 74 65 64 00 00 00 " + "\r\n"; 
            clrProf += "64 65 73 63 00 00 00 00 00 00 00 11 41 64 6F 62 " + "\r\n"; 
            clrProf += "65 20 52 47 42 20 28 31 39 39 38 29 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 00 00 00 00 00 00 58 59 5A 20 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 F3 51 00 01 00 00 00 01 16 CC " + "\r\n"; 
            clrProf += "58 59 5A 20 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n"; 
            clrProf += "02 33 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n"; 
            clrProf += "02 33 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n"; 
            clrProf += "02 33 00 00 58 59 5A 20 00 00 00 00 00 00 9C 18 " + "\r\n"; 
            clrProf += "00 00 4F A5 00 00 04 FC 58 59 5A 20 00 00 00 00 " + "\r\n"; 
            clrProf += "00 00 34 8D 00 00 A0 2C 00 00 0F 95 58 59 5A 20 " + "\r\n"; 
            clrProf += "00 00 00 00 00 00 26 31 00 00 10 2F 00 00 BE 9C " + "\r\n";

            return clrProf;
        }

		/// <summary>
		/// Reads the AppliedDPI value from the current user's desktop WindowMetrics registry key;
		/// any failure, such as a missing key giving a null key object or a value that is not a
		/// boxed int, is swallowed and yields 0, so 0 means the value could not be read.
		/// </summary>
		private int GetRealDpi()
		{
            int     dpi = 0;

            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop\\WindowMetrics", true);
                dpi = (int)rk.GetValue("AppliedDPI");
                rk.Close();
            }
            catch (Exception)
            {
            }

			return dpi;
		}

		/// <summary>
		/// Measures the resolution in effect by recording a line into a 5 by 5 inch enhanced
		/// metafile and replaying it; DpiEnhMetafileProc sets RealDpiX and RealDpiY as a side
		/// effect, and the method returns true unless a call throws.
		/// </summary>
		private bool GetRealDpiMeta()
		{
            const int       unitsPerInch = 300;
            const int       inchX   = 5;
            const int       inchY   = 5;
            // With MetafileFrameUnit.Document each unit is 1/300 inch, so the frame is 1500 by
            // 1500 units, which is 5 by 5 inches.
            Rectangle       rectf   = new Rectangle( 0, 0, inchX * unitsPerInch, inchY * unitsPerInch );

            // Create the emf file.
            IntPtr          hDC = Win32.GetDC(IntPtr.Zero);
            // The metafile is kept in a field because the enumeration callback replays each record
            // through it; it must stay alive until the enumeration below has finished.
            metafile        = new Metafile(hDC, rectf, MetafileFrameUnit.Document, EmfType.EmfOnly);

            // For some reason we have to render something into the metafile to get the calls below to work.
            // Throw-away context for setting up the metafile.
            Graphics        tg          = Graphics.FromImage(metafile);

            IntPtr          thDC        = tg.GetHdc();
            // This call records the EmfLineTo record that DpiEnhMetafileProc reacts to when it
            // computes the resolution.
            Win32.LineTo(thDC, 100, 100);			    // no-op call.

            tg.ReleaseHdc(thDC);
            tg.Dispose();

            // Get metafile resolution.
            MetafileHeader      mh = metafile.GetMetafileHeader();
            // Playback size in pixels at the metafile's reported resolution, e.g. a DpiX of 96
            // gives 5 * 96 = 480 pixels across.
            int                 tbmpx = (int)(inchX * mh.DpiX);
            int                 tbmpy = (int)(inchY * mh.DpiY);

            // Create a dummy bitmap that we will play the metafiles into.
            hMetaDC = Win32.CreateCompatibleDC( hDC );
            IntPtr  hDummyBmp   = Win32.CreateCompatibleBitmap( hDC, tbmpx, tbmpy );
            IntPtr  hOldBmp     = Win32.SelectObject( hMetaDC, hDummyBmp );

            MetaGr              = Graphics.FromHdc( hMetaDC );
            Graphics.EnumerateMetafileProc  proc = new Graphics.EnumerateMetafileProc( DpiEnhMetafileProc );
            
			// Replays every record into the memory DC, calling DpiEnhMetafileProc once per record;
			// the callback must be done before MetaGr and the metafile are released below.
			MetaGr.EnumerateMetafile( metafile, new Rectangle( 0, 0, tbmpx, tbmpy ), proc );
            MetaGr.Dispose();
            
            // The DC's original bitmap is put back before the dummy is deleted, since GDI does not
            // delete a bitmap that is still selected into a DC.
            Win32.SelectObject( hMetaDC, hOldBmp );
            Win32.DeleteObject( hDummyBmp );
            GdiDeleteDC( hMetaDC );

            metafile.Dispose();
            Win32.ReleaseDC( IntPtr.Zero, hDC );

			return true;
		}

		/// <summary>
		/// Imports DeleteDC under another name; it frees the memory DC made with
		/// CreateCompatibleDC.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
		private static extern bool GdiDeleteDC(IntPtr hdc);

		/// <summary>
		/// Enumeration callback for GetRealDpiMeta. On a line record it divides the screen
		/// resolution by the world-transform scale and rounds to nearest, e.g. ScrResX 96 and eM11
		/// 0.8 give (int)(120 + 0.5) = 120. Every record is then played, and true is returned so
		/// enumeration goes on.
		/// </summary>
		internal bool DpiEnhMetafileProc(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
		{
            PdfConverter.ClsPdfOut   pdf = pPdf;

            byte[]      recdata = null;

            if (type == EmfPlusRecordType.EmfPolyline16 || type == EmfPlusRecordType.EmfLineTo)
            {
                XFORM   curXform = GetWorldTransform();

                RealDpiX = (int)(ScrResX / curXform.eM11 + 0.5);
                RealDpiY = (int)(ScrResY / curXform.eM22 + 0.5);
            }

            // Record parameters are copied from unmanaged memory into a managed array because
            // PlayRecord takes a byte array; records without data are played with null.
            if (pData != IntPtr.Zero)
            {
                recdata = new byte[DataSize];
                Marshal.Copy(pData, recdata, 0, DataSize);
            }
            metafile.PlayRecord(type, flags, DataSize, recdata);
            return true;
        }

        /// <summary>
        /// Reports a metafile record's type name. In debug mode it goes to the log file with the
        /// record number. Otherwise it is written as a PDF comment when WriteToPdf is set, or else
        /// sent to the debug window without the number.
        /// </summary>
        internal void DispMetaRecType(EmfPlusRecordType id, bool WriteToPdf)
        {
            string              idtxt = null;
            PdfConverter.ClsPdfOut           pdf = pPdf;

            idtxt = id.ToString();

            if (PropDebug)
            {
                idtxt += " (" + RecNo.ToString() + ")";
			    LogPrintf( "dmrt, ", idtxt );
            }
            else if (WriteToPdf)
            {
                // A percent sign starts a comment in PDF content, so the record name lands in the
                // output without changing what is drawn.
                WritePdfText( pdf, " ", true );
                WritePdfText( pdf, "%", false );
                WritePdfText( pdf, idtxt + " (" + RecNo.ToString() + ")", true );
            }
            else
			    DbPrintf( idtxt );
		}

        /// <summary>
        /// Joins the arguments with single spaces, writing "null object" for each null one, and
        /// emits the text as a PDF comment the same way DispMetaRecType does; it always returns
        /// true.
        /// </summary>
        public bool WriteComment( params object[] msg )
        {
			string	    text = "";
            PdfConverter.ClsPdfOut   pdf = pPdf;

			foreach (Object mx in msg)
			{
				if (text.Length > 0)
					text += " ";
				if (mx != null)
					text += mx.ToString();
				else
					text += "null object";
			}

            WritePdfText( pdf, " ", true );
            WritePdfText( pdf, "%", false );
            WritePdfText( pdf, text, true );

            return true;
        }

		/// <summary>
		/// DbPrintf and OurPrintf both forward to the same CMisc method, which writes to the DBWin
		/// window; LogPrintf writes to the log file instead.
		/// </summary>
		public bool DbPrintf( params object[] msg )
		{
			return misc.OurPrintf( msg );
		}

		public bool OurPrintf( params object[] msg )
		{
			return misc.OurPrintf( msg );
		}

		public bool LogPrintf( params object[] msg )
		{
			return misc.LogPrintf( msg );
		}

		/// <summary>
		/// Static entry point for callers without a document instance; it uses CMisc's static path
		/// and so never touches misc.
		/// </summary>
		public static bool StcPrintf( params object[] msg )
		{
			return CMisc.StcPrintf( msg );
		}
	}

	internal class	CMisc : DrawingOperations	// Assorted...
	{
		/// <summary>
		/// Standard Windows edit-control messages that OurPrintf uses to append text: set
		/// selection, scroll the caret into view, replace selection.
		/// </summary>
		private const int EM_SETSEL      = 0x00B1;
		private const int EM_SCROLLCARET = 0x00B7;
		private const int EM_REPLACESEL  = 0x00C2;

		internal CMisc( PdfDocument pdn ) : base( pdn )
		{
		}

		/// <summary>
		/// Maps a GDI character set to its ANSI code page through TranslateCharsetInfo and reports
		/// whether that code page can use more than one byte per character, judged by GetCPInfo's
		/// MaxCharSize; when the mapping fails it returns false and pCodePage stays 0.
		/// </summary>
		internal bool IsMbcsCharSet( int CharSet, out int pCodePage )
		{
			pCodePage = 0;

			CHARSETINFO		charsetInfo;

			if (TranslateCharsetInfo( CharSet, out charsetInfo, 1 /* TCI_SRCCHARSET */ ))
			{
				pCodePage = charsetInfo.ciACP;
				CPINFO			cpInfo = new CPINFO();

				GetCPInfo(charsetInfo.ciACP, out cpInfo );
				return cpInfo.MaxCharSize > 1;
			}
			else
				return false;
		}

		// *
		// * MemToFileBytes( string file, byte[] data )
		// * writes the bytes to a new file, replacing an existing one.
		// *
		internal bool MemToFileBytes( string file, byte[] data )
		{
			FileStream			fs    = null;

			// The name is trimmed first, so a name made only of blanks counts as empty and returns
			// false.
			file = file.Trim();

			if (file.Length == 0)
				return false;
			// An existing file is deleted first because FileMode.CreateNew refuses to open a file
			// that already exists.
			if (File.Exists( file ))
				File.Delete( file );
			// Any exception while creating or writing becomes false; on success the whole array is
			// written and true is returned.
			try
			{
				fs = new FileStream( file, FileMode.CreateNew, FileAccess.Write );
				fs.Write( data, 0, data.Length );
				fs.Close();
			}
			catch (System.Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Ordinal comparison by UTF-16 code unit: the first differing character decides, otherwise
		/// the shorter string sorts first. For example, "ab" against "abc" gives -1, and "b"
		/// against "abc" gives 1.
		/// </summary>
		internal int CompareStrings( string str1, string str2 )
		{
			int slen1 = str1.Length;
			int slen2 = str2.Length;

			int slen = (slen1 < slen2 ? slen1 : slen2);

			int		i;
			for (i = 0; i < slen; i++)
			{
				if (str1[i] < str2[i])
					return -1;
				else if (str2[i] < str1[i])
					return  1;
			}

			if (slen1 < slen2)
				return -1;
			else if (slen2 < slen1)
				return 1;
			else
				return 0;
		}

		// *
		// * strcmpi is the case insensitive version of CompareStrings
		// *
		internal int strcmpi( string str1, string str2 )
		{
			// String.Compare with ignoreCase true uses the current culture, so this order can
			// differ by locale while CompareStrings does not.
			return String.Compare( str1, str2, true );
		}

		// *
		// * FloatToStr: write the floating point number to a string
		// * with 'dec' decimal places (default = 5).
		// *
		internal	string FloatToStr( float nbr )
		{
			return FloatToStr(nbr, 5);
		}

		/// <summary>
		/// Builds the text by hand from the integer part and a fraction rounded to dec digits.
		/// Example: 3.14159 with dec 2 gives exp 3; the fraction times 100 is 14.159, so i is 14,
		/// the remainder is below 0.5, and the result is "3.14".
		/// </summary>
		internal string FloatToStr( float nbr, int dec )
		{
			int		exp, i, n;
            string  digits;
			string	value = "";

            if (nbr < 0.0f)
            {
                value += '-';
                nbr = -nbr;
            }
			// exp receives the truncated integer part; the sign was stripped above, so it is never
			// negative here.
			exp = (int)nbr;

			if (dec > 0)
			{
                nbr -= exp;

				n = 1;
				for (i=0; i < dec; i++)
					n *= 10;
				float	dtmp = nbr * n;
				i = (int)dtmp;
				nbr = dtmp - i;				// nbr now left with fraction
				// Rounds half up on the first dropped digit; when rounding reaches n the integer
				// part carries. For example, 1.999 with dec 2 gives i 99 with a remainder near
				// 0.9, so i becomes 100, exp becomes 2 and i 0, printed as "2".
				if (nbr >= 0.5)				// round the integer value accordingly
					i++;
				if (i >= n)
				{
					exp++;
					i = 0;
				}
			}
			else
				i = 0;

            // Zero parts print nothing. With exp 0 no digit comes before the point, so 0.25 with
            // dec 2 gives ".25". With i 0 no point is written, so 2.0 gives "2".
            if (dec > 0)
            {
                if (exp > 0)
                {
                    digits = exp.ToString();
                    value += digits;
                }
                if (i > 0)
                {
                    value += ".";
                    digits = i.ToString();
                    int     glen = digits.Length;
                    // Leading zeros keep the fraction's place value, e.g. 3.05 with dec 2 gives i
                    // 5, padded to "05", so "3.05"; trailing zeros stay, so 2.5 gives "2.50".
                    if (glen < dec)
                    {
                       for (i = glen; i < dec; i++)
                          digits = "0" + digits;
                    }
                    value += digits;
                }
            }
            else
            {
                // With dec 0 or less the fraction is dropped without rounding, so 2.7 gives "2".
                if (exp > 0)
                {
                    digits = exp.ToString();
                    value += digits;
                }
            }

            // A negative number that rounds to nothing leaves only the sign, which is cleared so
            // the result is "0", e.g. -0.001 with dec 2.
            if (value == "-")
                value = "";
            if (value == "")
                value = "0";
			return value;
		}

		// *
		// * GetFileLength() takes a complete path for the file and returns
		// * the file length or -1 if the file doesn't exist.
		// *
		// *    ex:  int		nbytes = GetFileLength( "multi6.wmf" );
		// *    -->  int		nbytes = 13026;
		// *
		internal int GetFileLength( string FlName )
		{
			StreamReader	sr;
			Stream			s;
			int				len = -1;

			// Opening throws for a missing or unreadable file, which is reported as -1.
			try
			{
				sr = new StreamReader( FlName );
			}
			catch (System.Exception)
			{
				return len;
			}

			s = sr.BaseStream;
			// Seeking to the end returns the end offset, which equals the file length in bytes.
			len = (int)s.Seek( 0, SeekOrigin.End );

			sr.Close();
            return len;
		}

		// *
		// * FileToMemBytes( string file, out int pSize ) trys to read in the entire file of arbitrary length.
		// * Returns the file's bytes or null on failure.
		// *
		internal byte[] FileToMemBytes( string file, out int pSize )
		{
			byte[]			data  = null;
			FileStream	    fs    = null;

			// pSize is set to 0 first, so every early null return leaves it at 0.
			pSize = 0;
			if (file.Length == 0)
				return null;
            else if (!File.Exists(file))
				return null;
			// Only IOException is handled below; other exceptions from opening or reading, such as
			// UnauthorizedAccessException, reach the caller.
			try
			{
				fs = new FileStream( file, FileMode.Open, FileAccess.Read );
				// A zero-length file returns null with pSize 0, the same as a failure, so only a
				// non-null result means data was read.
				pSize = (int)fs.Length;
                if (pSize == 0)
                {
					if (fs != null)
						fs.Close();
					return null;
                }
				data = new byte[pSize];
				fs.Read( data, 0, pSize );
				fs.Close();
			}
			catch (System.IO.IOException)
			{
				// *
				// * Failure alert.
				// *
				if (fs != null)
					fs.Close();
				return null;
			}

			return data;
		}

        // *
        // * PdcSetFlags( bool set, int flags )
        // * sets or resets the given bits in PdcFlags.
        // * returns new setting of PdcFlags
        // *
        public int PdcSetFlags( bool set, int flags )
        {
            // Setting ORs the bits in, e.g. flags 0x2 on 0x5 gives 0x7; clearing delegates to
            // ResetUintFlag and stores its result.
            if (set)
                this.Context.PdcFlags |= flags;
            else
                this.Context.PdcFlags = PdfConverter.ResetUintFlag( ref this.Context.PdcFlags, flags );

            return this.Context.PdcFlags;
        }

        /// <summary>
        /// Overload that discards the error flag, so a failed parse and a parsed "0" both give 0.
        /// </summary>
        internal int ToInt( string txt )
        {
            bool    error;
            return ToInt( txt, out error );
        }
	    /// <summary>
	    /// Any conversion exception yields 0 with error true; Convert.ToInt32 turns a null string
	    /// into 0 without error.
	    /// </summary>
	    internal int ToInt( string txt, out bool error )
        {
            error = false;
            try
            {
                return Convert.ToInt32( txt );
            }
            catch (System.Exception)
            {
                error = true;
                return 0;
            }
        }

        internal double ToDouble( string txt )
        {
            bool    error;
            return ToDouble( txt, out error );
        }
	    internal double ToDouble( string txt, out bool error )
        {
            error = false;
            try
            {
                return Convert.ToDouble( txt );;
            }
            catch (System.Exception)
            {
                error = true;
                return 0.0;
            }
        }

		// *
		// * OurPrintf()
		// * Joins the arguments with spaces and sends the text to the DBWin debug window.
		// *
		// * The most common arguments are:
		// *    ("Pre-Text.", "Value =", 50)   --- Where the args are separated by a space char.
		// *
		public bool OurPrintf( params object[] msg )
		{
			string	    text = "";

			// A null argument contributes the text "null object", so (null, 5) gives "null object
			// 5".
			foreach (Object mx in msg)
			{
				if (text.Length > 0)
					text += " ";
				if (mx != null)
					text += mx.ToString();
				else
					text += "null object";
			}

			return OurPrintf( text, false );
		}

		// *
		// * LogPrintf()
		// *
		// * Ouput function similar to OurPrintf that writes to a log file.
		// *
		public bool LogPrintf( params object[] msg )
		{
			string	    text = "";

			// Same joining as OurPrintf; the true flag sends the text to the log file instead of
			// the window.
			foreach (Object mx in msg)
			{
				if (text.Length > 0)
					text += " ";
				if (mx != null)
					text += mx.ToString();
				else
					text += "null object";
			}

			return OurPrintf( text, true );
		}

		// *
		// * Static Printf
		// *
		public static bool StcPrintf( params object[] msg )
		{
			// Same joining, but static, so it runs without a CMisc instance and always targets the
			// DBWin window.
			string		text = "";

			foreach (Object mx in msg)
			{
				if (text.Length > 0)
					text += " ";
				if (mx != null)
					text += mx.ToString();
				else
					text += "null object";
			}

			return OurPrintf( text, false );
		}

		// *
		// * OurPrintf()
		// *
		// * Writes the message to the log file or to the DBWin debug window.
		// *
		private static unsafe bool OurPrintf( object msg, bool LogIt )
		{
			string		sMsg;
			IntPtr 		win;
			IntPtr 		hwnd;
			// Log output goes to this fixed path; each call opens it for append, writes one line
			// and closes it again.
			string		logFile = "c:\\temp\\pdn.log";

			sMsg = msg.ToString();
			if (LogIt)
			{
				StreamWriter      writer = null;
				try
				{
					// Encoding.ASCII writes characters outside ASCII as question marks; if the
					// writer cannot be created, false is returned and nothing is logged.
					writer = new StreamWriter( logFile, true, System.Text.Encoding.ASCII );
				}
				catch (System.Exception)
				{
					return false;
				}

				// Each log line is the current local time, then " --> ", then the message.
				writer.Write( DateTime.Now );
				writer.Write( " --> " );

				writer.WriteLine( sMsg );

				writer.Close();
			}
			else
			{
				win = (IntPtr)0;
				// When no DBWin window or no child window exists, the message is dropped and the
				// method still returns true.
				win = DrawingOperations.Win32.FindWindow("DBWin", null);
				if (win != (IntPtr)0)
				{
					win = DrawingOperations.Win32.GetWindow( win, DrawingOperations.GetWindowTypes.GW_CHILD );
					if (win != (IntPtr)0)
					{
						hwnd = win;

						uint	            n, dblEOL;
						bool				bDblLine;

						bDblLine = false;
						dblEOL = (uint)sMsg.Length;
						// Finds the first control character; n ends at its index, or at the length
						// if there is none.
						for (n=0; n < dblEOL; n++)
						{
							if (sMsg[(int)n] < ' ')
								break;
						}
						// When that index is below 32, the message is written as is and a separate
						// CRLF follows; otherwise CRLF is appended to the message itself. For
						// example, "Value = 50" has length 10 and takes the separate-CRLF path.
						if (n < 32)
							bDblLine = true;
						if (!bDblLine)
							sMsg += "\r\n";		// terminate the line with CRLF.

        				// A selection at 32767 lands at the end of any shorter text in the edit
        				// control, so EM_REPLACESEL appends instead of overwriting; EM_SCROLLCARET
        				// then brings the new text into view.
        				Win32.SendMessage( hwnd, EM_SETSEL, (IntPtr)32767, (IntPtr)32767 );
		        		Win32.SendMessage( hwnd, EM_REPLACESEL, (IntPtr)0, sMsg );
        		        Win32.SendMessage( hwnd, EM_SCROLLCARET, (IntPtr)0, (IntPtr)0 );

						if (bDblLine)
						{
							sMsg = "\r\n";				// write a second CRLF
							Win32.SendMessage( hwnd, EM_SETSEL, (IntPtr)32767, (IntPtr)32767 );
							Win32.SendMessage( hwnd, EM_REPLACESEL, (IntPtr)0, sMsg );
							Win32.SendMessage( hwnd, EM_SCROLLCARET, (IntPtr)0, (IntPtr)0 );
						}
					}
				}
			}

			return true;
		}

        ///<summary>
        /// DrawEval() - returns false if expired
        ///</summary>
        internal bool DrawEval()
        {
            // Outside evaluation mode nothing is shown; InDrawEval stops a second message while
            // the first is still open.
            if (!this.Context.eval)
                return true;
            if (this.Context.InDrawEval)
                return true;

            if (!this.Context.expired)
            {
                // Unless EvalCounter was below zero, the increment makes it at least 1, so the
                // check passes, the counter returns to 0 and the message is shown on this call.
                Context.EvalCounter++;
                if (Context.EvalCounter < 1)
                    return true;
                Context.EvalCounter = 0;
            }

            Context.InDrawEval = true;
            string msg = "";
            msg += "License key not set! WinPDF Converter (v15) is now running in the demo mode.\n\n";
            msg += "Please visit our web site: www.pdfconverter.example to purchase the product.\n";
            msg += "\n";
            msg += "If you have already purchased a license for this product, please use the \n";
            msg += "LicenseKey property to set your license key.  The license key is available\n";
            msg += "in the distribution file called key.txt.";
            msg += "\n";
            msg += "\n";
            msg += "\n";
            msg += "Thank you.";

            // In server mode no dialog appears: only an expired session records error code 32 and
            // a text, which differs depending on whether LicenseYYMM is set.
            if (this.Context.InServer)
            {
                if (Context.expired)
                {
                    Context.LastError = 32;
                    if (this.Context.LicenseYYMM != 0)
                        Context.LastMsgText = "License Expired!";
                    else
                        Context.LastMsgText = "EVALUATION EXPIRED!";
                }
            }
            else
            {
                // The title reads LicenseYYMM as year 2000 plus the value divided by 100, with the
                // month as the remainder.
                if (Context.expired && this.Context.LicenseYYMM != 0)
                    ShowMessage(msg, "License Expiired on year: " + (2000 + Context.LicenseYYMM / 100).ToString() + ", month: " + (Context.LicenseYYMM % 100).ToString(), MessageBoxButtons.OK);
                else
                    ShowMessage(msg, Context.expired ? "Evaluation Session Expired!" : "Evaluation Message", MessageBoxButtons.OK);
            }

            Context.InDrawEval = false;

            // Only an expired state returns false; showing the message alone still returns true.
            return Context.expired ? false : true;
        }

        /// <summary>
        /// Thin wrapper over MessageBox.Show that returns the button the user pressed.
        /// </summary>
        internal DialogResult ShowMessage(string msg1, string msg2, MessageBoxButtons buttons)
        {
            DialogResult  result = MessageBox.Show(msg1, msg2, buttons);
            return result;
        }

        /// <summary>
        /// Records code in LastError. When the lowest bit of PdcFlags is set or the code runs in
        /// server mode, the description goes to LastMsgText; otherwise it is shown in a message
        /// box. Always returns false.
        /// </summary>
        internal bool PrintError(int code, string desc)
        {
            bool    minVerbose = false;

            if ((Context.PdcFlags & 1) != 0 || Context.InServer)
                minVerbose = true;

            Context.LastError    = code;
            if (minVerbose)
                Context.LastMsgText = desc;
            else
                MessageBox.Show(desc, "Error", MessageBoxButtons.OK);

            return false;           // true means it is now non-recoverable.
        }

        internal bool CheckEval(bool KeyProvided, string key)
        {
            bool    fileHack = false;


            // Returns true at once when evaluation mode is already off; a null or empty key counts
            // as not provided.
            if (!Context.eval)
                return true;
            if (key == null || key.Length == 0)
                KeyProvided = false;
            if (!KeyProvided)
            {
                // Without a key and with InIE false, a key is read from a fixed file path and cut
                // to LicKey's length; fileHack then skips the Ssl.SslLicValid call below.
                if (!Context.InIE)
                {
                    string      FileNetName = @"k:\pdn\key.txt";
                    if (File.Exists(FileNetName))
                    {
                        StreamReader        fp = null;
                
                        if ((fp = new StreamReader(FileNetName)) != null)
                        {
                            key = fp.ReadToEnd();
                            fp.Close();
                            if (key.Length > Context.LicKey.Length)
                                key = key.Substring(0, Context.LicKey.Length);
                            fileHack = true;
                        }
                    }
                }
            }
            // The key is matched against LicKey in three segments: characters 0-3, 5-9 and 11-15.
            if (key != null && key.Length >= Context.LicKey.Length)      // 20, 21 or 23
            {
                if (key.Substring(0, 4) == Context.LicKey.Substring(0, 4) &&
                    key.Substring(5, 5) == Context.LicKey.Substring(5, 5) &&
                    key.Substring(11, 5) == Context.LicKey.Substring(11, 5))
                {
                    Context.LicenseYYMM = 0;
                    // For a key that was not read from the file, whose character 16 is not 'Z' and
                    // which has at least 23 characters, a false result from Ssl.SslLicValid sets
                    // eval and expired and returns false. Every other matching key turns
                    // evaluation mode off and returns true.
                    if (!fileHack && key[16] != 'Z' && key.Length >= 20+3)
                    {
                        if (!Ssl.SslLicValid(key, ref Context.LicenseYYMM))
                        {
                            Context.eval    = Context.expired = true;
                            return false;
                        }
                    }
                    Context.eval    = false;
                    Context.expired = false;
                    return true;
                }
            }

             // check registry key for evaluation...
            if (Context.InIE)
                return false;

            // The trial start is kept as DateTime ticks in this current-user registry key and read
            // back through its string form; this path always returns false.
            string          RegKey = "Software\\CalvoTia\\Pdn15\\Eval";
            RegistryKey     hpk, hsk;
            Object          val = null;
            DateTime        dt = DateTime.Now;

            hpk = Registry.CurrentUser;
            hsk = null;
            // A missing key leaves hsk null, so GetValue throws and the exception is swallowed; a
            // missing value leaves val null. Either way the key is created and today's ticks are
            // stored as the start.
            try
            {
                hsk = hpk.OpenSubKey(RegKey, true);
                val = hsk.GetValue("Date");
                dt = new DateTime(Convert.ToInt64(val.ToString()));
            }
            catch (System.Exception)
            {
            }
            if (hsk == null || val == null)     // File read or key failure, it must be the first try...
            {
                hsk = hpk.CreateSubKey(RegKey);
                dt = DateTime.Today;
                hsk.SetValue("Date", dt.Ticks);
            }
            hsk.Close();

            // Counts whole days since the stored start; expired becomes true once 15 or more days
            // have passed, e.g. a start 15 days ago gives 0 remaining and expired true.
            Context.EvalDaysUsed      = (DateTime.Today - dt).Days;
            Context.EvalDaysRemaining = 15 - Context.EvalDaysUsed;
            Context.expired           = (Context.EvalDaysRemaining > 0) ? false : true;

            return false;
        }

        internal bool SetLicenseKey(string key)
        {
            // at this point, only the key is used...
            CheckEval(true, key);

            // Shows a message box when evaluation mode is still on and the key is not the empty
            // string, which includes a null key; returns true when evaluation mode is off
            // afterwards.
            if (Context.eval && key != "")
                MessageBox.Show("Invalid Product License Key!");

            return !Context.eval;
        }
	}
}
