using System;
using System.Configuration;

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
    /// What the test process starts before any test, as a program does at its start: System.Web, in the way its web host
    /// starts it (so that it keeps the test program's configuration), and the booking service stand-in at App.config's
    /// address.
    /// </summary>
    static class Services
    {
        internal static PartnerServices.BookingService Booking;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            PaymentJobs.WebHost.Start();
            Booking = new PartnerServices.BookingService(ConfigurationManager.AppSettings["JaltaLioBookingApiUrl"]);
        }
    }
}
