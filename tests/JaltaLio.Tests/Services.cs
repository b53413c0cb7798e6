using System;
using System.Configuration;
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
    /// process (005's static constructors) before a test changes the configuration (System.Web's takes it over).
    /// </summary>
    static class Services
    {
        internal static PartnerServices.BookingService Booking;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            Booking = new PartnerServices.BookingService(ConfigurationManager.AppSettings["JaltaLioBookingApiUrl"]);
            new DataAccessClient().Dispose();
        }
    }
}
