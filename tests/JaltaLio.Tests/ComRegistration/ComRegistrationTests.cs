/*
 * Checks that DllRegistration.RegisterDlls registers each component copied into a folder and
 * reports progress once per file, in a fixed order. The test builds a fresh temp tree, points the
 * ComRegistryFolder variable at a registry folder and puts the test output directory first on
 * PATH. It then waits on the returned task and compares the collected reports and the files left
 * under the registry folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SolsaZa;
using Xunit;

namespace JaltaLio.Tests.ComRegistration
{
    public class ComRegistrationTests
    {
        /// <summary>
        /// Collects progress reports in arrival order; the lock keeps concurrent Report calls from
        /// adding to the List at once, since List is not thread-safe.
        /// </summary>
        class Reports : List<DllRegistrationProgress>, IProgress<DllRegistrationProgress>
        {
            public void Report(DllRegistrationProgress p) { lock (this) Add(p); }
        }

        // COM registration as the example runs it: the components in a folder whose name holds a space, one loaded in
        // this process and one through regsvr32.exe found on PATH (the stand-ins of stubs/Win32 beside the tests).
        [Fact]
        public void RegistersBothComponentsInOrder()
        {
            string here = Path.GetDirectoryName(typeof(ComRegistrationTests).Assembly.Location);
            string root = Path.Combine(Path.GetTempPath(), "t022"), folder = Path.Combine(root, "com folder"), registry = Path.Combine(root, "registry");
            // Deleting the whole tree first keeps a registry file left by an earlier run from
            // satisfying the assertions below.
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(folder);
            foreach (var name in new[] { "XShow40.ocx", "Redemption64.dll" })
                File.Copy(Path.Combine(here, "com", name), Path.Combine(folder, name));
            Environment.SetEnvironmentVariable("ComRegistryFolder", registry);
            // Environment changes are process-wide, so the directory is prepended only when it is
            // not already first; otherwise PATH would grow each time this runs in the same
            // process.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(here + Path.PathSeparator))
                Environment.SetEnvironmentVariable("PATH", here + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            var reports = new Reports();
            DllRegistration.RegisterDlls(folder, reports, new CancellationTokenSource()).Wait();

            // Value counts finished files, 1 then 2, so the ocx must be reported before the dll.
            Assert.Equal(new[] { 1, 2 }, reports.ConvertAll(r => r.Value));
            Assert.Equal(new[] { Path.Combine(folder, "XShow40.ocx"), Path.Combine(folder, "Redemption64.dll") }, reports.ConvertAll(r => r.FileName));
            Assert.All(reports, r => Assert.Equal(2, r.Maximum));
            // Each component is expected to leave a file named after it in the registry folder,
            // holding its full path, space included.
            Assert.Equal(Path.Combine(folder, "XShow40.ocx"), File.ReadAllText(Path.Combine(registry, "XShow40.ocx")).Trim());
            Assert.Equal(Path.Combine(folder, "Redemption64.dll"), File.ReadAllText(Path.Combine(registry, "Redemption64.dll")).Trim());
        }
    }
}
