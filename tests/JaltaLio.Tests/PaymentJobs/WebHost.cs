using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace JaltaLio.Tests.PaymentJobs
{
    /// <summary>
    /// The web host that the Database back end runs in, for this test program: the application folder and virtual path that a host records
    /// for the app domain, which System.Web's cache reads its settings by. System.Web takes the configuration over when
    /// it starts (the web parts' tests and a request context start it), and in the test's app domain it then reads no
    /// appSettings: it is started here first, and the test program's configuration is kept, so that the settings that
    /// the Database back end reads once per process are there whenever it reads them. The test assembly's start (Services) calls it first.
    /// </summary>
    static class WebHost
    {
        internal static void Start()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(Object).Assembly.Location));
            var configuration = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var appSettings = ConfigurationManager.AppSettings;
            var system = configuration.GetValue(null);
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            configuration.SetValue(null, system);
        }
    }
}
