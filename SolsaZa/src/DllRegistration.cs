/*
 * Registers a fixed list of COM library files found in a folder, reporting progress per file and
 * checking for cancellation before each one. RegisterDlls walks the list, skips files that do not
 * exist, reports a DllRegistrationProgress, then runs the registration on a thread-pool task so
 * the caller is not blocked. One listed file goes through a silent regsvr32 process whose exit
 * code is checked. The others are loaded in-process, and their exported DllRegisterServer or
 * DllUnregisterServer entry is called through a delegate. A failure throws, which ends the loop
 * and reaches the awaiting caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SolsaZa
{
    /// <summary>
    /// Progress payload sent once per file that exists, before that file is registered.
    /// </summary>
    public class DllRegistrationProgress
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        /// <summary>
        /// Value is the one-based position in the file list, not a count of files processed.
        /// </summary>
        public int Value { get; set; }

        public string Method { get; set; }
        public string FileName { get; set; }
    }

    class DllRegistration
    {
        const string RegisterFlag = "";
        const string UnregisterFlag = "/u";

        // Declare the Dll registration function using P/Invoke

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate UInt32 DllRegUnRegAPI();

        /// <summary>
        /// LPStr marshals the path as an ANSI string.
        /// </summary>
        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string strLibraryName);

        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "FreeLibrary")]
        private static extern Int32 FreeLibrary(IntPtr hModule);

        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        // Main Dll registration function

        private static void RegisterDll(string filePath, string flag)
        {
            Boolean fRegister;

            // Only the exact unregister flag selects unregistration; any other value registers.
            if (flag == UnregisterFlag)
                fRegister = false;
            else
                fRegister = true;

            // Load a dll module for exports processing

            IntPtr hModule = LoadLibrary(filePath);
            // A zero handle means the module could not be loaded.
            if (hModule == IntPtr.Zero)
            {
                string strError = string.Format("Unable to load DLL : {0:S}.", filePath);
                throw new Exception(strError);
            }

            IntPtr pRegUnRegAPI = IntPtr.Zero;

            // To find out registration or unregistration procedure

            if (fRegister == true)
                pRegUnRegAPI = GetProcAddress(hModule, "DllRegisterServer");
            else
                pRegUnRegAPI = GetProcAddress(hModule, "DllUnregisterServer");

            if (pRegUnRegAPI == IntPtr.Zero)
            {
                string strWarning = string.Format("Unable to get required API from DLL. {0:S}", filePath);
                return;
            }

            // Call DLL's Register/Unregister process

            DllRegUnRegAPI lpfnAddr = (DllRegUnRegAPI)Marshal.GetDelegateForFunctionPointer
                                    (pRegUnRegAPI, typeof(DllRegUnRegAPI));

            // The export returns an HRESULT, so zero means success.
            UInt32 ret = lpfnAddr();

            if (ret == 0)
            {
                if (fRegister == true)
                    Console.WriteLine("Registration Successful.");
                else
                    Console.WriteLine("Unregistration Successful.");
            }
            else
            {
                Console.WriteLine("Error occurred : {0:X}.", ret);
                // The module is freed here because the throw below skips the later FreeLibrary
                // call.
                FreeLibrary(hModule);
                throw new Exception(string.Format("Error occurred : {0:X}.", ret));
            }

            // Free dll module

            FreeLibrary(hModule);
            hModule = IntPtr.Zero;

        }

        /// <summary>
        /// Cancellation is checked only between files, so a registration already running is not
        /// interrupted.
        /// </summary>
        public static async Task RegisterDlls(string strFolder, IProgress<DllRegistrationProgress> progress, CancellationTokenSource cancellationTokenSource)
        {
            string[] strDlls = { "XShow40.ocx", "Redemption64.dll" };
            for (int i = 0; i < strDlls.Length; i++)
            {
                // For example, with both files present the second reports Value 2 of Maximum 2; a
                // missing first file is skipped without a report, so the report sequence starts at
                // 2.
                string strFullDll = Path.Combine(strFolder, strDlls[i]);

                if (File.Exists(strFullDll))
                {
                    // A null token source means the run cannot be cancelled.
                    if (cancellationTokenSource != null)
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            throw new OperationCanceledException();
                        }
                    }

                    var progressReport = new DllRegistrationProgress
                    {
                        Minimum = 1,
                        Maximum = strDlls.Length,
                        Value = i + 1,
                        Method = "Registering",
                        FileName = strFullDll
                    };

                    progress.Report(progressReport);

                    // This one file is registered out of process, while every other entry is
                    // loaded into the current process.
                    if (strDlls[i] == "Redemption64.dll")
                    {
                        await Task.Run(() => RunRegsvr32(strFullDll, RegisterFlag));
                    }
                    else
                    {
                        await Task.Run(() => RegisterDll(strFullDll, RegisterFlag));
                    }
                }
            }
        }

        private static void RunRegsvr32(string filePath, string flag)
        {
            // The /s switch keeps regsvr32 from showing message boxes, so the process runs
            // silently; the quoted path allows spaces.
            string arg = flag + " /s \"" + filePath + "\"";

            Process regsvr32Process = new Process();
            regsvr32Process.StartInfo.FileName = "regsvr32.exe";
            regsvr32Process.StartInfo.Arguments = arg;
            regsvr32Process.StartInfo.UseShellExecute = false;
            regsvr32Process.StartInfo.CreateNoWindow = true;
            regsvr32Process.StartInfo.RedirectStandardOutput = true;
            regsvr32Process.Start();

            // Blocks this worker thread until regsvr32 ends, so the exit code can be read.
            regsvr32Process.WaitForExit();
            int exitCode = regsvr32Process.ExitCode;
            regsvr32Process.Close();
            // A non-zero exit code is turned into an exception so RegisterDlls stops at this file.
            if (exitCode != 0)
                throw new Exception(string.Format("Error occurred : regsvr32 exit code {0}.", exitCode));
        }
    }
}
