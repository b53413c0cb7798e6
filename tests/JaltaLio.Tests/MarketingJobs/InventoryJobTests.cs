/*
 * Tests stock for one product at one location. The constructor creates a vendor, a facility and a
 * product that keeps stock at that facility. Each test then drives order, receive, invoice or
 * warning calls against that stock and checks the quantities read back. The location and product
 * ids are set once in the constructor and read by every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;
using JaltaLio.Tests.DatabaseMoreJobs;
using Xunit;

namespace JaltaLio.Tests.MarketingJobs
{
    /// <summary>The inventory job (db-inventory): stock of a product at a location, ordered, received and sold.</summary>
    [Collection("service databases")]
    public class InventoryJobTests : PracticeJobTest
    {
        readonly int location, product;

        public InventoryJobTests() : base("t028i", "membership")
        {
            var vendor = client.Recipients.InsertVendor("Derm Supply", "", "", "", "Derm Supply", "", false, "", "", "", "", "", "", "", "", 0);
            location = client.ServiceFacilities.Insert("Main Office", "", "", "", "", "", "", "", "", false, true, "", "", "", "", "", "", "", "", "");
            // 10 on hand, a low-stock warning at 4.
            product = client.Products.Insert(0, 0, 0, "Sunscreen", "", false, false, false, false, 0, 0, 0, "", "", false, location, false, 30, 12.5, 12.5, "each", vendor, 1, "each", 1, 0, "", false, false, 1,
                new List<Tuple<int, bool>> { Tuple.Create(vendor, true) }, new List<Tuple<int, double, double, double>> { Tuple.Create(location, 10d, 0d, 4d) }, "pc", "user");
        }

        /// <summary>
        /// Reads the stock row anew on each call, so every assert sees the latest step. Single
        /// throws unless the location lists exactly one row.
        /// </summary>
        DataRow Stock() => client.InventoryByLocation.GetByLocationAndType(location, 0, 0, 0, false).Tables[0].Rows.Cast<DataRow>().Single();

        [Fact]
        public void StockIsOrderedReceivedAndSoldDown()
        {
            // Ordering 24 raises only OnOrder. OnHand stays at the starting 10.
            client.InventoryByLocation.UpdateOnOrder(location, product, 24, "pc", "user");
            Assert.Equal(new[] { 10d, 24d }, new[] { Convert.ToDouble(Stock()["OnHand"]), Convert.ToDouble(Stock()["OnOrder"]) });
            // Receiving moves the on-order quantity into stock: 10 + 24 = 34 on hand, with 0 left
            // on order.
            client.InventoryByLocation.UpdateRecive(location, new List<int> { product }, "pc", "user");
            Assert.Equal(new[] { 34d, 0d }, new[] { Convert.ToDouble(Stock()["OnHand"]), Convert.ToDouble(Stock()["OnOrder"]) });

            var patient = client.Patients.Insert("Doe", "Jane", new DateTime(1980, 2, 15), true, false);
            var bill = client.PatientBills.InsertFromBilling(patient, DateTime.Now, 0, 0, "", "", 0);
            // Adding 3 units at 30 to the open bill leaves stock untouched. Only locking the
            // invoice takes them out, 34 - 3 = 31, and the bill total is 3 × 30 = 90.
            client.PatientChargeDetail.InsertInvoiceProduct(bill, product, DateTime.Now, DateTime.Now, 3, 30, 1, location, 1, false, "pc", "user", false);
            Assert.Equal(34d, Convert.ToDouble(Stock()["OnHand"]));
            client.PatientBills.LockInvoiceProcess(patient, bill, 0, DateTime.Now, false, "pc", "user", false);
            Assert.Equal(31d, Convert.ToDouble(Stock()["OnHand"]));
            Assert.Equal(90d, Convert.ToDouble(client.PatientBills.GetById(bill)["TotalCost"]));
        }

        [Fact]
        public void OrderAtALocationWithoutStockOfTheProductIsKeptAndReceived()
        {
            // A second facility where the product was given no starting stock. Ending with 24 on
            // hand shows that the order and the receipt both work from zero there.
            var other = client.ServiceFacilities.Insert("Downtown", "", "", "", "", "", "", "", "", false, true, "", "", "", "", "", "", "", "", "");
            client.InventoryByLocation.UpdateOnOrder(other, product, 24, "pc", "user");
            client.InventoryByLocation.UpdateRecive(other, new List<int> { product }, "pc", "user");

            var stock = client.InventoryByLocation.GetByLocationAndType(other, 0, 0, 0, false).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { 24d, 0d }, new[] { Convert.ToDouble(stock["OnHand"]), Convert.ToDouble(stock["OnOrder"]) });
        }

        [Fact]
        public void SaleDownToTheLowStockLevelWarns()
        {
            // Selling 5 of 10 leaves 5, above the warning level of 4, so there is no warning.
            // Selling 6 leaves 4, which reaches that level. A location id other than the product's
            // stock location gets the no-inventory message.
            Assert.Equal("", client.InventoryByLocation.GetWarningsByProductId(product, location, location, 5, 0, 0));
            Assert.Equal("Quantity on hand for will be 4 after locking this invoice.", client.InventoryByLocation.GetWarningsByProductId(product, location, location, 6, 0, 0));
            Assert.Equal("Selected product does not keep inventory at selected location.", client.InventoryByLocation.GetWarningsByProductId(product, location + 1, location, 1, 0, 0));
        }
    }
}
