/*
 * Checks a license key's expiry against a YYMM value fetched over HTTP, and sends diagnostic text
 * either to a log file or to a debug window. SslLicValid builds a file name from the key,
 * downloads a short digit string, and compares its month count plus a grace period with today's
 * month count. IsDev and HasKey use registry lookups to decide whether an expired key with an
 * ordinary month still passes. The printf family joins its arguments into one space-separated
 * string and passes it to the private OurPrintf, whose flag picks file logging or window output.
 * MulDiv is a rounded multiply-divide helper.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CalvoTia.SSL
{
	///////////////////////////////////
	// License Support
	///////////////////////////////////
	
	public class Ssl
	{
		public const int SSLFLAG_RETURN_MSG_ID = 1;
		public const int SSLFLAG_FIRST_MSG_ONLY = 2;

		public const int MSG_FILE_NOT_FOUND = 1;
		public const int MSG_READ_ERROR = 3;
		public const int MSG_WRITE_ERROR = 4;
		public const int MSG_MEMORY_LOCK = 5;
		public const int MSG_OTHER = 99;

	    public static bool SslLicValid(string key, ref int LicenseYYMM)
		{
			// returns:
			//
			//    TRUE  -> key is valid, or the expiry could not be checked
			//    FALSE -> key is expired
			//
			//		checks license file vs current date.
			//		the file name is built from key[16] and key.Substring(18)

			//		LicenseYYMM is set to YYMM portion of license (ex. 0608, 0705, 0801)
			//		when the key is expired

			//    NOTE!! months 21-32 are treated as months 1-12.
			string url="";
			string fname="";
			LicenseYYMM = 0;

			/* if key[16] is 0-9 use smo, otherwise use srab ... */
			if (!(key[16] < '0' || key[16] > '9')) // right char
			{
				// The key needs at least 18 characters, and key[17] is never read; a key with '7'
				// at position 16 and tail "AB" gives "smo7AB", while a non-digit there gives
				// "srab" plus the tail.
				fname = "smo" + key[16] + key.Substring(18);
			}
			else
			{
				fname = "srab" + key.Substring(18);
			}

			fname += ".htm";
			// the licence address is a setting (CALVOTIA_LICENSE_URL), so a run can point it elsewhere
			url = Environment.GetEnvironmentVariable("CALVOTIA_LICENSE_URL") ?? "http://www.licensing.example/lic_exp/";
			url += fname;

			WebClient client = new WebClient ();
			byte [] b=null;

			try{
				b = client.DownloadData(url);
			}catch(System.Exception)
			{
				return(true); // any error, give them the benifit of the doubt
			}

			client.Dispose();
            
			UTF8Encoding  encoding = new UTF8Encoding();
			String  temp = encoding.GetString(b);

			// Bodies of 5 to 10 characters keep only their first four, so "0805xx" reads as 805.
			if(temp.Length<4 || temp.Length>10) // num chars read must be at least 4
            	return(true);  
			if(temp.Length>4) // cap at 4 bytes
            	temp = temp.Substring(0,4);

			int res = Convert.ToInt32(temp);
            
            int yy = res/100;
            int mm,mm2,expireMm;

			// Both hold res mod 100; mm2 keeps the raw month for the developer check below, while
			// mm is normalized.
			mm = mm2 = (int) (res - ((int) (res/100) * 100));  // pull off 2 low order digit mm

            
			if(mm>=21 && mm<=32) // months 21-32 map to 1-12
                mm -= 20;

            // The 21-32 shift runs first, so only raw values above 32 or from 13 to 20 are clamped
            // to 12; a month of 0 stays 0.
            if(mm>32)
                mm = 12;
            
			if(mm>12 && mm<21)
				mm = 12;

			// For "0805", yy is 8, mm is 5 and expireMm is 8*12+5+3 = 104.
			expireMm = yy * 12 + mm + 3;  // three month grace
            
			int todayy = DateTime.Today.Year; // CLOCK
			int todaym = DateTime.Today.Month;

            // Counted from year 2000 the same way, so that key stays valid while today's count is
            // below 104.
            int   today = (int) (todayy-2000) * 12 + todaym;
		    
			if(today < expireMm)
				return(true);

			// An expired key whose raw month was 1-12 still passes unless IsDev finds a developer
			// tool; months written as 21-32 or out of range are reported expired on any machine.
			if(mm2>0 && mm2<13 && !Ssl.IsDev())
				return(true);
			
			// Uses the normalized month, so "0825" reports 805.
			LicenseYYMM = yy * 100 + mm;	// set LicenseYYMM to defeacto YYMM

			return(false);
	    }


		/// <summary>
		/// True as soon as any of the four paths exists under either hive.
		/// </summary>
		static bool IsDev()
		{
			if(Ssl.HasKey("Software\\Microsoft\\VisualStudio"))
				return(true);
			if(Ssl.HasKey("Software\\Embarcadero\\BDS"))
				return(true);
			if(Ssl.HasKey("Software\\Microsoft\\VisualForPro"))
				return(true);
			if(Ssl.HasKey("Software\\Microsoft\\Visual Basic"))
				return(true);

			return(false);		
		}
     
		static bool HasKey(string key)
		{
			RegistryKey regkey = null;

			try{
				// OpenSubKey returns null for a missing key, so Close throws and the catch falls
				// through to the CurrentUser attempt.
				regkey = Registry.LocalMachine.OpenSubKey(key,false);
				regkey.Close();
				return(true);
			}catch(Exception){}

			try{
				regkey = Registry.CurrentUser.OpenSubKey(key,false);
				regkey.Close();
				return(true);
			}catch(Exception){}

			return(false);
		}

		/////////////////////////
		// helpers but public
		/////////////////////////

		internal class Win32 {
            /// <summary>
            /// Used by OurPrintf to append text to the first child window of a top-level window
            /// with class "DBWin".
            /// </summary>
            [DllImport("user32.dll", EntryPoint="FindWindow", CharSet=CharSet.Auto)]
			internal static extern IntPtr FindWindow(string ClsName,string WinName);
            [DllImport("user32.dll", EntryPoint="GetWindow", CharSet=CharSet.Unicode)]  
			internal static extern IntPtr GetWindow(IntPtr hWnd, int cmd);
            [DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
			internal static extern bool SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
			internal static extern bool SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, string lParam);

			internal const int GW_CHILD=5;
			internal const int EM_SETSEL=0x00B1; 
			internal const int EM_SCROLLCARET=0x00B7; 
			internal const int EM_REPLACESEL=0xC2; 
            
		}

		/// <summary>
		/// Any nonzero value counts as true; False is its exact inverse.
		/// </summary>
		internal bool True(int val)
		{
			if(val==0)
				return(false);
			return(true);
		}

		internal bool False(int val)
		{
			if(val==0)
				return(true);
			return(false);
		}

		/// <summary>
		/// Arguments are joined with single spaces, and a null argument becomes "null object";
		/// output goes to the window path.
		/// </summary>
		public bool OurPrintf(params object[] msg)
		{		
			string complete = "";
			foreach(object o in msg)
			{	if(complete.Length > 0) complete += " "; 
				if(o != null) complete += o.ToString();
				else complete += "null object";
			}
			return(Ssl.OurPrintf((object) complete,false));
		}

        
		/// <summary>
		/// Same joining as OurPrintf, but the result is appended to the log file.
		/// </summary>
		public static bool StcDiskPrintf(params object[] msg)
		{		
			string complete = "";
			foreach(object o in msg)
			{	if(complete.Length > 0) complete += " "; 
				if(o != null) complete += o.ToString();
				else complete += "null object";
			}
			return(Ssl.OurPrintf((object) complete,true));
		}

		public bool DiskPrintf(params object[] msg)
		{		
			return(this.LogPrintf(msg));
		}

		public bool LogPrintf(params object[] msg)
		{		
			string complete = "";
			foreach(object o in msg)
			{	if(complete.Length > 0) complete += " "; 
				if(o != null) complete += o.ToString();
				else complete += "null object";
			}
			return(Ssl.OurPrintf((object) complete,true));
		}

        
		public static bool StcPrintf(params object[] msg)
		{		
			string complete = "";
			foreach(object o in msg)
			{	if(complete.Length > 0) complete += " "; 
				if(o != null) complete += o.ToString();
				else complete += "null object";
			}
			return(Ssl.OurPrintf((object) complete,false));
		}

        private static unsafe bool OurPrintf(object msg, bool LogIt)
		{
			StreamWriter SW;
			DateTime td;
			
			string msgs = msg.ToString();
			string fname="c:\\temp\\wpn.log";

			// Returns false only when the file cannot be opened for append; each entry is the
			// local timestamp, " --> " and the message, written as ASCII.
			if(LogIt)
            {
                SW=null;
                try
                {
                    SW = new StreamWriter(fname,true,Encoding.ASCII);
                }
                catch(System.Exception)
				{
					return(false);
				}
				td = DateTime.Now;
				string tstr = td.ToString();
                SW.Write(tstr);          
                SW.Write(" --> ");          
                SW.WriteLine(msgs);          
                SW.Close();
            }
			else
			{
				IntPtr h=IntPtr.Zero;
				IntPtr window=Win32.FindWindow("DBWin",null);
				if(window!=h) 
				{
					window=Win32.GetWindow(window, Win32.GW_CHILD);
					if(window!=h)  
					{
						bool shortmsg=false;
						int len=msgs.Length;
						int i;
						// i stops at the first control character, or at the length if there is
						// none.
						for(i=0;i<len;i++)
						{
							if((int) msgs[i] < 32)
								break;
						}
						// When i is under 32, the text is sent unchanged and the line break is
						// sent as a second insert; otherwise CRLF is appended first. For example,
						// "ok" gives i = 2.
						if(i<32)
							shortmsg=true;
						if(!shortmsg)
						{
							msgs += "\r\n";
						}
						// A selection at 0x7fff puts the caret at the end of any shorter text, so
						// EM_REPLACESEL appends and EM_SCROLLCARET scrolls it into view.
						Win32.SendMessage(window, Win32.EM_SETSEL, (System.IntPtr) 0x7fff, (System.IntPtr) 0x7fff);
						Win32.SendMessage(window, Win32.EM_REPLACESEL, (System.IntPtr) 0, (string) msgs);
						Win32.SendMessage(window, Win32.EM_SCROLLCARET, (System.IntPtr) 0, (System.IntPtr) 0);
						if(shortmsg)
						{
							msgs = "\r\n";
							Win32.SendMessage(window, Win32.EM_SETSEL, (System.IntPtr) 0x7fff, (System.IntPtr) 0x7fff);
							Win32.SendMessage(window, Win32.EM_REPLACESEL, (System.IntPtr) 0, (string) msgs);
							Win32.SendMessage(window, Win32.EM_SCROLLCARET, (System.IntPtr) 0, (System.IntPtr) 0);
						}
					}
				}
				else
				{
					// Used only when no DBWin window exists; if one exists without a child window,
					// nothing is shown and true is still returned.
					MessageBox.Show(msgs,"",MessageBoxButtons.OK);
				}
			}
			
			return(true);
		}

		internal int MulDiv(int x,int y,int z)
		{			
			long tr,ro;
			// The 64-bit product keeps x*y from overflowing before the divide.
			long tempx = (long) x * (long) y;

			tr = tempx / z;
			ro = tempx % z;

			// Rounds half up for positive results: MulDiv(5,3,2) is 15/2 = 7 remainder 1, and 2 >=
			// 2 gives 8; MulDiv(7,3,4) stays 5.
			if(ro * 2 >= z)
				tr++;

			// A z of zero throws DivideByZeroException at the divide above.
			return((int) tr);
		}
	}
}
