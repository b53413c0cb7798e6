using System;
using System.IO;
using CalvoTia.SSL;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // CalvoTia.SSL's debug print helpers: StcDiskPrintf appends a stamped line to its log file.
        static void RegisterSsl()
        {
            Job("debug-print", "TEXT...   (append TEXT to the debug log file)", args =>
            {
                if (!Ssl.StcDiskPrintf(args)) return 1;
                Console.WriteLine("written to " + Path.GetFullPath("c:\\temp\\wpn.log"));
                return 0;
            });
        }
    }
}
