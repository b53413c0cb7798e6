/*
 * Registers three command-line jobs against the practice database: a time clock that sets hourly
 * pay rates and opens and closes work sessions, a user commission with an optional sliding scale,
 * and an invoice paid with a gratuity that is then shared among providers. Each job opens a client
 * with OpenDatabase, disposes it through using, and returns 1 on a usage error, 2 on a refusal and
 * 0 otherwise. UserId and RefusedUser are shared by all three jobs, so a user name is checked
 * before its id is used. Numbers are parsed with the invariant culture, so decimals take a dot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.Example
{
    static partial class Program
    {
        /// <summary>A user of the practice by user name; 0 when there is none.</summary>
        static int UserId(DataAccessClient client, String userName) => client.Users.GetIdByUsername(userName);

        /// <summary>Prints the refusal of a user name that is not a user of the practice; true when it is not.</summary>
        static bool RefusedUser(DataAccessClient client, String userName)
        {
            // Only a positive id counts as a user; 0 and any negative value are refused.
            if (UserId(client, userName) > 0) return false;
            Console.WriteLine("refused: " + userName + " is not a user of the practice");
            return true;
        }

        // JaltaLio.DataAccess.Database: time clock, payroll and commissions. Staff clock in and out at a location and
        // are paid by the hour at their pay rate there; a user earns a commission on what they sell or provide, flat or
        // on a sliding scale; the gratuity paid on an invoice is shared among the providers who earned it.
        static void RegisterPayroll()
        {
            // The first argument picks the sub-command, and each branch checks its own argument
            // count; an unknown or short sub-command falls through to return 1.
            Job("db-timeclock", "rate USERNAME LOCATIONID RATE | in USERNAME LOCATIONID | out SESSIONID | list YYYY-MM-DD YYYY-MM-DD   (pay rates, clock-in and clock-out with the worked time and pay)", args =>
            {
                // No sub-command takes fewer than two arguments, so this rejects the call before a
                // database connection is opened.
                if (args.Length < 2) return 1;
                using (var client = OpenDatabase())
                {
                    if (args[0] == "rate" && args.Length >= 4)
                    {
                        if (RefusedUser(client, args[1])) return 2;
                        var user = UserId(client, args[1]);
                        // The location is args[2] and the rate args[3], but the call takes the pay
                        // first and the facility last; for example, "rate ann 3 25.5" stores 25.5
                        // an hour at location 3.
                        client.TimeClockPayRates.UpdateUserPayPerHour(user, Double.Parse(args[3], CultureInfo.InvariantCulture), Int32.Parse(args[2]));
                        // The rate is read back from the database rather than echoed from the
                        // argument, so the printed value, formatted to two decimals, is what was
                        // stored.
                        Console.WriteLine(args[1] + " is paid " + client.TimeClockPayRates.GetPayRateByUserIdAndFacilityId(user, Int32.Parse(args[2])).ToString("0.00", CultureInfo.InvariantCulture) + " an hour at " + client.ServiceFacilities.GetNameById(Int32.Parse(args[2])));
                    }
                    else if (args[0] == "in" && args.Length >= 3)
                    {
                        if (RefusedUser(client, args[1])) return 2;
                        var user = UserId(client, args[1]);
                        // Only a session left open on this machine's name blocks clocking in, so a
                        // session still open under another machine name does not stop this one.
                        if (client.TimeClockSesions.GetUserLastSessionStillOpenOnSystem(user, Environment.MachineName))
                        {
                            Console.WriteLine("refused: " + args[1] + " is clocked in on " + Environment.MachineName);
                            return 2;
                        }
                        // The printed id is the SESSIONID that "out" takes.
                        Console.WriteLine("session " + client.TimeClockSesions.InsertInfo(Int32.Parse(args[2]), user, Environment.MachineName));
                    }
                    else if (args[0] == "out")
                    {
                        // The length check at the top already guarantees args[1] exists here.
                        var session = Int32.Parse(args[1]);
                        // Only an open session (its stop time still 1900) is clocked out.
                        var open = client.TimeClockSesions.GetById(session);
                        // An id with no row gives null and is refused as well, as is any session
                        // whose stop time is later than the year 1900.
                        if (open == null || Convert.ToDateTime(open["StopTime"]).Year > 1900)
                        {
                            Console.WriteLine("refused: session " + session + " is not open");
                            return 2;
                        }
                        // The update itself sets the stop time and worked time, so the row is read
                        // again to print the values it stored.
                        client.TimeClockSesions.UpdateStopTimeAndWorkedTime(session);
                        PrintRow("session", client.TimeClockSesions.GetById(session), "TimeClockSesionId", "StartTime", "StopTime", "WorkedTime", "PayRate", "TotalPay");
                    }
                    else if (args[0] == "list" && args.Length >= 3)
                        Print(client.TimeClockSesions.GetForListView(0, 0, false, ParseDate(args[1]), ParseDate(args[2])).Tables[0], "TimeClockSesionId", "name", "FacilityName", "StartTime", "StopTime", "workedHours", "payrate", "totalPay");
                    else return 1;
                }
                return 0;
            });

            Job("db-commission", "USERNAME seller|provider PERCENT [FROM-TO=PERCENT...]   (a commission of the user on what they sell or provide, a flat percent or a sliding scale of the period's sales)", args =>
            {
                // The user, the type and the base percent are required; tiers are optional.
                if (args.Length < 3) return 1;
                using (var client = OpenDatabase())
                {
                    if (RefusedUser(client, args[0])) return 2;
                    var user = UserId(client, args[0]);
                    // Any word other than "seller" selects the Provider type.
                    var type = client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommissionType, args[1] == "seller" ? "Seller" : "Provider");
                    // Each tier "FROM-TO=PERCENT" is split on '=' and then on '-'; for example,
                    // "0-1000=5" gives the range 0 to 1000 at 5 percent. A tier with no '=' throws
                    // at t[1], and one with no '-' throws at Range[1] when it is inserted.
                    var tiers = args.Skip(3).Select(t => t.Split('=')).Select(t => new { Range = t[0].Split('-'), Percent = Double.Parse(t[1], CultureInfo.InvariantCulture) }).ToList();
                    // From 1: on the item's price; Calc 1: a percent, 2: a sliding scale.
                    var commission = client.UserCommissions.Insert(user, type, true, true, true, true, 1, tiers.Count > 0 ? 2 : 1, Double.Parse(args[2], CultureInfo.InvariantCulture),
                        DateTime.Today, false, new DateTime(1900, 1, 1), false, new List<int>(), new List<int>(), new List<int>(), new List<int>());
                    // The tiers are stored under the id of the commission just inserted, so the
                    // commission row must exist first.
                    foreach (var tier in tiers)
                        client.UserCommissionSliding.Insert(commission, tier.Percent, Double.Parse(tier.Range[0], CultureInfo.InvariantCulture), Double.Parse(tier.Range[1], CultureInfo.InvariantCulture));
                    Console.WriteLine("commissions:");
                    // This lists every commission in the database, not only this user's.
                    Print(client.UserCommissions.Get().Tables[0], "UserCommissionId", "UserId", "CommissionTypeId", "From", "Calc", "Percent", "DateStart");
                    Console.WriteLine("commission " + commission + " sliding scale:");
                    Print(client.UserCommissionSliding.GetByUserCommissionId(commission).Tables[0], "SlidingStart", "SlidingEnd", "Percent");
                }
                return 0;
            });

            Job("db-gratuity", "PATIENTID PROCEDURE PRICE GRATUITY USERNAME=AMOUNT...   (an invoice paid with a gratuity, which is assigned to the providers of the users named)", args =>
            {
                // The patient, procedure, price and gratuity are required, plus at least one
                // USERNAME=AMOUNT share.
                if (args.Length < 5) return 1;
                var patient = Int32.Parse(args[0]);
                var price = Double.Parse(args[2], CultureInfo.InvariantCulture);
                using (var client = OpenDatabase())
                {
                    var computer = Environment.MachineName;
                    var shares = new List<BillingProvidersGratuity>();
                    // Every name is checked in this first pass before anything is written, so a
                    // refused name leaves no provider, procedure or invoice behind.
                    foreach (var share in args.Skip(4).Select(a => a.Split('=')))
                        if (RefusedUser(client, share[0])) return 2;
                    foreach (var share in args.Skip(4).Select(a => a.Split('=')))
                    {
                        // Each user's provider, added the first time.
                        var provider = client.Providers.GetIdByName(share[0]);
                        // A provider is looked up by the user name, and when none exists, one is
                        // created under that name and linked to the user's id.
                        if (provider <= 0)
                            provider = client.Providers.Insert(share[0], "", share[0], "", "", "", "", "", "", "", "", "", "", "", "", false, UserId(client, share[0]), 0, 0, 0, "", "", "", "", "", "", 0, 0, false, "", "", false, false, "");
                        // The share amount is the part after '='; for example, "ann=5" gives a
                        // gratuity share of 5.
                        shares.Add(new BillingProvidersGratuity { ProviderId = provider, Gratuity = Double.Parse(share[1], CultureInfo.InvariantCulture) });
                    }
                    var type = BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale);
                    // Each run inserts a new procedure at the given price for the invoice line.
                    var procedure = client.Procedures.Insert(0, args[1], "", true, "", false, false, 0, price, 0, 0, 0, "", false);
                    var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, type, 0, "", "", 0);
                    // The charge line is credited to the user behind the first share's provider.
                    var income = client.Providers.GetUserIdById(shares[0].ProviderId);
                    client.PatientChargeDetail.InsertInvoiceProcedure(bill, procedure, DateTime.Now, DateTime.Now, 1, 0, price, income, 0, client.LoggedUserId, false, computer, Environment.UserName, true);
                    // The payment carries the whole gratuity; the assignment shares it out.
                    client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), client.PaymentMethods.GetIdOrCreateByLabel("Cash", "Cash", false),
                        client.PatientBills.GetBalanceDueById(bill), "", 0, 0, 0, 0, 0, 0, "", "", "", Double.Parse(args[3], CultureInfo.InvariantCulture), "", 0, "", 0);
                    // The invoice is locked after the payment is recorded and before the gratuity
                    // is assigned.
                    client.PatientBills.LockInvoiceProcess(patient, bill, type, DateTime.Now, false, computer, Environment.UserName, false);
                    // Only an exception of exactly the Exception type is caught and printed as a
                    // refusal; derived exception types propagate.
                    try
                    {
                        client.Billing.AssignInvoiceGratuity(client.LoggedPracticeMembershipUserName, client.LoggedUserName, bill, patient, shares);
                    }
                    catch (Exception e) when (e.GetType() == typeof(Exception))
                    {
                        Console.WriteLine("refused: " + e.Message);
                        return 2;
                    }
                    // The bill is read again so that the printed total and paid amounts reflect
                    // the charge and the payment.
                    var row = client.PatientBills.GetById(bill);
                    Console.WriteLine(row["BillName"] + ": total " + row["TotalCost"] + ", paid " + row["TotalPaid"]);
                    Console.WriteLine("gratuity:");
                    Print(client.PatientBillPaymentGratuity.GetByPatientBillId(bill).Tables[0], "ProviderId", "Provider", "TotalGratuity");
                }
                return 0;
            });
        }
    }
}
