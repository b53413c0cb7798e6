/*
 * Registers the "db-inventory" job, which reads its first argument as a command and runs it
 * against the practice database. The commands add a vendor or a service location, add a product
 * with its vendor and its stock at one location, put a quantity on order, record a receipt, or
 * make an immediate sale. A sale adds an invoice line, pays the balance due in cash and locks the
 * invoice. Every command except vendor and location then prints the stock table of the location it
 * touched. The handler returns 1 for an unknown command or too few arguments and 0 once a command
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.Example
{
    static partial class Program
    {
        // JaltaLio.DataAccess.Database: inventory. A vendor and a location that keeps stock, a product bought from the
        // vendor with its stock on hand there, a quantity put on order and received, a sale on a locked invoice that draws
        // the stock down, and the stock per location read back.
        static void RegisterInventory()
        {
            // The handler's return value is the job's result: 1 when the command or its argument
            // count doesn't match, 0 after a command ran.
            Job("db-inventory", "vendor NAME | location NAME | product NAME VENDORID LOCATIONID ONHAND COST PRICE | order LOCATIONID PRODUCTID QUANTITY | receive LOCATIONID PRODUCTID | sell PATIENTID LOCATIONID PRODUCTID QUANTITY | stock LOCATIONID   (vendors, products, orders, receipts, sales and stock per location)", args =>
            {
                // Every command takes at least one argument after its name, so "stock" without a
                // LOCATIONID is refused here.
                if (args.Length < 2) return 1;
                // The client is disposed when the block ends, including on the early return from
                // the sell branch.
                using (var client = OpenDatabase())
                {
                    // The machine and user names go along with the product insert, order, receipt,
                    // invoice line and lock calls.
                    var computer = Environment.MachineName;
                    var user = Environment.UserName;
                    if (args[0] == "vendor")
                        Console.WriteLine("vendor " + client.Recipients.InsertVendor(args[1], "", "", "", args[1], "", false, "", "", "", "", "", "", "", "", 0));
                    else if (args[0] == "location")
                        Console.WriteLine("location " + client.ServiceFacilities.Insert(args[1], "", "", "", "", "", "", "", "", false, true, "", "", "", "", "", "", "", "", ""));
                    else if (args[0] == "product" && args.Length >= 7)
                    {
                        // The product arguments are name, VENDORID (args[2]), LOCATIONID
                        // (args[3]), ONHAND (args[4]), COST (args[5]) and PRICE (args[6]). For
                        // example, "product Gauze 5 2 10 1.50 3.00" means vendor 5, location 2, 10
                        // on hand, cost 1.50 and price 3.00. The invariant culture makes "1.50"
                        // parse with a dot on any machine.
                        var location = Int32.Parse(args[3]);
                        var cost = Double.Parse(args[5], CultureInfo.InvariantCulture);
                        // COST fills both cost positions. The vendor list holds the one vendor
                        // marked true, and the stock list holds one entry: the location with
                        // ONHAND and two zeros.
                        var product = client.Products.Insert(0, 0, 0, args[1], "", false, false, false, false, 0, 0, 0, "", "", false, location, false,
                            Double.Parse(args[6], CultureInfo.InvariantCulture), cost, cost, "each", Int32.Parse(args[2]), 1, "each", 1, 0, "", false, false, client.LoggedUserId,
                            new List<Tuple<int, bool>> { Tuple.Create(Int32.Parse(args[2]), true) },
                            new List<Tuple<int, double, double, double>> { Tuple.Create(location, Double.Parse(args[4], CultureInfo.InvariantCulture), 0d, 0d) }, computer, user);
                        Console.WriteLine("product " + product);
                    }
                    else if (args[0] == "order" && args.Length >= 4)
                        client.InventoryByLocation.UpdateOnOrder(Int32.Parse(args[1]), Int32.Parse(args[2]), Double.Parse(args[3], CultureInfo.InvariantCulture), computer, user);
                    else if (args[0] == "receive" && args.Length >= 3)
                        client.InventoryByLocation.UpdateRecive(Int32.Parse(args[1]), new List<int> { Int32.Parse(args[2]) }, computer, user);
                    else if (args[0] == "sell" && args.Length >= 5)
                    {
                        // An immediate sale: the product at its price on an invoice of the location, paid in cash and locked,
                        // which takes the quantity out of the location's stock.
                        var patient = Int32.Parse(args[1]);
                        // The sell arguments are PATIENTID, LOCATIONID, PRODUCTID and QUANTITY, in
                        // that order.
                        var location = Int32.Parse(args[2]);
                        var product = Int32.Parse(args[3]);
                        var quantity = Double.Parse(args[4], CultureInfo.InvariantCulture);
                        // A null row means the product can't be put on an invoice, and the job
                        // returns 1 before any bill is made.
                        var item = client.Products.GetToAddOnInvoiceById(product);
                        if (item == null)
                        {
                            Console.WriteLine("product " + product + " not found");
                            return 1;
                        }
                        // The unit price comes from the product's ClientCost column, not from the
                        // command line.
                        var price = Convert.ToDouble(item["ClientCost"]);
                        // The same type number is used to create the bill and, later, to lock it.
                        var type = BillingInvoiceTypes.GetInvoiceTypeNumber(BillingInvoiceTypes.ImmediateSale);
                        var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, type, 0, "", "", 0);
                        client.PatientChargeDetail.InsertInvoiceProduct(bill, product, DateTime.Now, DateTime.Now, quantity, price, client.LoggedUserId, location, client.LoggedUserId, false, computer, user, false);
                        // Warnings are checked after the line is on the bill, with the location
                        // passed in both location positions. They are printed only when the text
                        // is not empty.
                        var warnings = client.InventoryByLocation.GetWarningsByProductId(product, location, location, 0, bill, 0);
                        if (warnings != "") Console.WriteLine(warnings);
                        // The amount paid is the balance due read after the line was added, so the
                        // payment covers the whole bill. The "Payment" type and "Cash" method are
                        // looked up by label, or created if they don't exist.
                        client.PatientBillPayments.Insert(0, bill, DateTime.Now, client.PaymentTypes.GetIdOrCreateByLabel("Payment"), client.PaymentMethods.GetIdOrCreateByLabel("Cash", "Cash", false),
                            client.PatientBills.GetBalanceDueById(bill), "", 0, 0, 0, 0, 0, 0, "", "", "", 0, "", 0, "", 0);
                        client.PatientBills.LockInvoiceProcess(patient, bill, type, DateTime.Now, false, computer, user, false);
                        // The bill is read back after the lock, so the printed totals and the lock
                        // flag are the stored ones.
                        var row = client.PatientBills.GetById(bill);
                        Console.WriteLine(row["BillName"] + ": total " + row["TotalCost"] + ", paid " + row["TotalPaid"] + ", locked " + row["Locked"]);
                    }
                    else if (args[0] != "stock") return 1;

                    // Vendor and location print only their result. Product, order, receive, sell
                    // and stock reach the stock listing.
                    if (args[0] != "vendor" && args[0] != "location")
                    {
                        // The location sits at a different argument position for each command:
                        // args[1] for stock, order and receive, args[2] for sell, and args[3] for
                        // product. For example, "sell 7 2 15 1" lists location 2.
                        var location = Int32.Parse(args[0] == "stock" || args[0] == "order" || args[0] == "receive" ? args[1] : args[0] == "sell" ? args[2] : args[3]);
                        Console.WriteLine("stock at " + client.ServiceFacilities.GetNameById(location) + ":");
                        Print(client.InventoryByLocation.GetByLocationAndType(location, 0, 0, 0, false).Tables[0], "productid", "productname", "lastcost", "clientcost", "OnHand", "OnOrder");
                    }
                }
                return 0;
            });
        }
    }
}
