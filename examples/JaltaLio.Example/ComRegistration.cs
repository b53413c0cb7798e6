using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using SolsaZa;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // SolsaZa: registers the components found in a folder, one loaded here and one through regsvr32.exe.
        // Off Windows, regsvr32.exe and the components are the stand-ins built beside this program (stubs/Win32):
        // the folder com/ here holds both, and the components record themselves under the setting ComRegistryFolder.
        static void RegisterComRegistration()
        {
            Job("com-register", "FOLDER   (register XShow40.ocx and Redemption64.dll found in FOLDER)", args =>
            {
                if (args.Length < 1) return 1;
                var registry = ConfigurationManager.AppSettings["ComRegistryFolder"] ?? Environment.GetEnvironmentVariable("ComRegistryFolder")
                    ?? Path.Combine(Path.GetTempPath(), "jaltalio-stubs", "comregistry");
                Environment.SetEnvironmentVariable("ComRegistryFolder", registry);
                // regsvr32.exe is looked for on PATH; the stand-in's is beside this program.
                var here = AppDomain.CurrentDomain.BaseDirectory;
                if (File.Exists(Path.Combine(here, "regsvr32.exe")))
                    Environment.SetEnvironmentVariable("PATH", here + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

                try
                {
                    DllRegistration.RegisterDlls(args[0], new PrintProgress(), new CancellationTokenSource()).Wait();
                }
                catch (AggregateException e)
                {
                    Console.WriteLine("stopped: " + e.InnerException.Message);
                    return 2;
                }
                Console.WriteLine("registered (" + registry + "):");
                if (Directory.Exists(registry))
                    foreach (var record in Directory.GetFiles(registry).OrderBy(f => f))
                        Console.WriteLine("  " + Path.GetFileName(record) + "  from " + File.ReadAllText(record).Trim());
                return 0;
            });
        }

        // Prints each report as it is made, on the registering thread.
        class PrintProgress : IProgress<DllRegistrationProgress>
        {
            public void Report(DllRegistrationProgress p) => Console.WriteLine(p.Method + " " + p.Value + " of " + p.Maximum + ": " + p.FileName);
        }
    }
}
