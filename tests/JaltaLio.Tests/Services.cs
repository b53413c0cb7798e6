using System;
using System.Configuration;
using System.Linq;
using JaltaLio.DataAccess.Database;

namespace System.Runtime.CompilerServices
{
    // net48 lacks the attribute; the compiler takes one of the program's own.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace JaltaLio.Tests
{
    /// <summary>
    /// What the test process starts before any test, as a program does at its start: the booking service stand-in at
    /// App.config's address, and a first Database client, which reads the service addresses of App.config once for the
    /// process (005's static constructors) before a test changes the configuration (System.Web's takes it over, and
    /// drops App.config's values: the practice job tests set them again from AppConfig).
    /// </summary>
    static class Services
    {
        internal static PartnerServices.BookingService Booking;

        /// <summary>App.config's appSettings, as "key=value".</summary>
        internal static String[] AppConfig;

        /// <summary>A value of App.config's appSettings.</summary>
        internal static String Setting(String name) => AppConfig.Where(s => s.StartsWith(name + "=")).Select(s => s.Substring(name.Length + 1)).FirstOrDefault();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            PaymentJobs.WebHost.Start();
            AppConfig = ConfigurationManager.AppSettings.AllKeys.Select(k => k + "=" + ConfigurationManager.AppSettings[k]).ToArray();
            Booking = new PartnerServices.BookingService(ConfigurationManager.AppSettings["JaltaLioBookingApiUrl"]);
            new DataAccessClient().Dispose();
        }
    }
}
