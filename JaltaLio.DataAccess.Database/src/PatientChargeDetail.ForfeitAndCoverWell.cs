/*
 * Forfeits and restores invoice charge lines in the PatientChargeDetail table, runs a few bulk
 * updates and lookups on an invoice's lines, and keeps an invoice's cover well product line priced
 * from the items associated with it. A forfeit reads one line and scales its amounts by a
 * percentage. It then inserts a negated copy tagged ForfeitItem and a positive copy tagged
 * ForfeitedItem, each pointing back at the original through its own item id column, and finally
 * flags the original as Forfeited. An undo walks from any of those three rows back to the
 * original, deletes the first two linked rows it finds and clears the flag. The public forfeit and
 * undo entry points finish by recalculating the invoice through Client.PatientBills.
 * RecalculateCoverWell adds or removes the cover well line depending on the action, then prices it
 * as a percentage of the associated lines' quantity times unit price.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using JaltaLio.DataAccess;

    /// <summary>
    /// PatientChargeDetail
    /// </summary>
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        #region Controller method(s)

        /// <summary>
        /// Forfeit a particular invoice detail item
        /// </summary>
        /// <param name="nPatientChargeDetailId"></param>
        /// <param name="bUserEntry"></param>
        /// <param name="dtDate"></param>
        /// <param name="bAwardPointsForInsuranceInvoices"></param>
        /// <param name="strComputerName"></param>
        /// <param name="strComputerUserName"></param>
        public void ForfeitById(int nPatientChargeDetailId, bool bUserEntry, DateTime dtDate, bool bAwardPointsForInsuranceInvoices, string strComputerName,
            string strComputerUserName)
        {
            // Runs the whole forfeit at 100 percent, so both inserted rows carry the line's full
            // amounts. It runs before the recalculation below, so that recalculation works on an
            // invoice that already holds the inserted rows.
            ForfeitById(nPatientChargeDetailId, bUserEntry, dtDate, 100.00);

            // Reads the original line again only for its PatientBillQuoteId. The forfeit does not
            // change that column: the only update made to the original sets the three Forfeited
            // columns.
            int nInvoiceId = Convert.ToInt32(this.Client.PatientChargeDetail.GetById(nPatientChargeDetailId)["PatientBillQuoteId"]);
            // Recalculates the invoice with a fixed set of flags, passing on only the award-points
            // setting and the computer names. UndoForfeitById passes the same set.
            this.Client.PatientBills.Calculate(nInvoiceId, false, false, false, false, false, false, false,
                false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Does the database work of a forfeit but does not recalculate the invoice, unlike the
        /// overload above. dPercentage is a percentage, not a fraction: 100 forfeits the whole line
        /// and 50 forfeits half of it. The writes come in a fixed order: the negated row, then the
        /// positive row, then the Forfeited flag on the original.
        /// </summary>
        public void ForfeitById(int nPatientChargeDetailId, bool bUserEntry, DateTime dtDate, double dPercentage)
        {
            // either service or received date

            // this date will be used because it might be diferent than than
            // the current date and will check its balances to see if they are
            // correct
            DateTime dtStartDate = dtDate;
            // Both new rows get dtDate as their start and end date, not the original line's dates.
            DateTime dtEndDate = dtDate;

            // Both new rows are written as received on dtDate, with a received provider id of 0.
            bool bReceived = true;
            DateTime dtReceivedDate = dtDate;
            int nReceivedProviderId = 0;

            // Every column below is read through Convert. A DBNull in any numeric or boolean
            // column therefore throws an InvalidCastException before anything is written, while
            // Description turns DBNull into an empty string.
            DataRow drPatientChargeDetail = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);

            // The invoice id and the bill/quote flag are copied unchanged, so both new rows land
            // on the same invoice as the original.
            int nPatientBillQuoteId = Convert.ToInt32(drPatientChargeDetail["PatientBillQuoteId"]);
            int nBillQuoteFlag = Convert.ToInt32(drPatientChargeDetail["BillQuoteFlag"]);
            // The charge type is copied to both new rows and also picks the label of the positive
            // row further down.
            int nChargeTypeId = Convert.ToInt32(drPatientChargeDetail["ChargeTypeId"]);
            double dQuantity = Convert.ToDouble(drPatientChargeDetail["Quantity"]);
            double dPriceEach = Convert.ToDouble(drPatientChargeDetail["PriceEach"]);
            double dTotalPrice = Convert.ToDouble(drPatientChargeDetail["TotalPrice"]);
            double dTotalDiscount = Convert.ToDouble(drPatientChargeDetail["TotalDiscount"]);
            // Tax flags and tax type ids are copied as they are; only the tax amounts are scaled.
            bool bTax1 = Convert.ToBoolean(drPatientChargeDetail["Tax1"]);
            int nTaxTypeId1 = Convert.ToInt32(drPatientChargeDetail["TaxTypeId1"]);
            double dTaxAmount1 = Convert.ToDouble(drPatientChargeDetail["TaxAmount1"]);
            bool bTax2 = Convert.ToBoolean(drPatientChargeDetail["Tax2"]);
            int nTaxTypeId2 = Convert.ToInt32(drPatientChargeDetail["TaxTypeId2"]);
            double dTaxAmount2 = Convert.ToDouble(drPatientChargeDetail["TaxAmount2"]);
            double dTaxAmount = Convert.ToDouble(drPatientChargeDetail["TaxAmount"]);
            double dTotalAmount = Convert.ToDouble(drPatientChargeDetail["TotalAmount"]);
            // Product, income user, facility, seller and package ids are not scaled and carry over
            // to both new rows.
            int nProcedureProductId = Convert.ToInt32(drPatientChargeDetail["ProcedureProductId"]);
            string strDescription = Convert.ToString(drPatientChargeDetail["Description"]);
            double dExpNumHours = Convert.ToDouble(drPatientChargeDetail["ExpNumHours"]);
            double dCost = Convert.ToDouble(drPatientChargeDetail["Cost"]);
            int nIncomeUserId = Convert.ToInt32(drPatientChargeDetail["IncomeUserId"]);
            int nIncomeFacilityId = Convert.ToInt32(drPatientChargeDetail["IncomeFacilityId"]);
            int nSellerUserId = Convert.ToInt32(drPatientChargeDetail["SellerUserId"]);
            int nGroupedSalesPackageId = Convert.ToInt32(drPatientChargeDetail["GroupedSalesPackageId"]);
            int nSalesPackageId = Convert.ToInt32(drPatientChargeDetail["SalesPackageId"]);
            double dORCost = Convert.ToDouble(drPatientChargeDetail["ORCost"]);
            double dORDiscount = Convert.ToDouble(drPatientChargeDetail["ORDiscount"]);
            double dAnesthesiaCost = Convert.ToDouble(drPatientChargeDetail["AnesthesiaCost"]);
            double dAnesthesiaDiscount = Convert.ToDouble(drPatientChargeDetail["AnesthesiaDiscount"]);

            // Forfeiting an item changes the amount of the item, and since the PatientChargeDetail records this data,
            // we must calculate the percentages of each field and assign the new value to each of them.
            dQuantity = Math.Round(dQuantity * (dPercentage / 100),2);
            // Math.Round with two digits and no rounding mode sends a midpoint to the even digit,
            // and it works on a double. A scaled value can therefore differ by a cent from
            // rounding half up.
            dPriceEach = Math.Round(dPriceEach * (dPercentage / 100),2);
            // Example at 50 percent: a Quantity of 3 becomes 1.5 and a TotalPrice of 45.00 becomes
            // 22.50. At 100 percent every value keeps its amount.
            dTotalPrice = Math.Round(dTotalPrice * (dPercentage / 100),2);
            dTotalDiscount = Math.Round(dTotalDiscount * (dPercentage / 100),2);
            dTaxAmount1 = Math.Round(dTaxAmount1 * (dPercentage / 100),2);
            dTaxAmount2 = Math.Round(dTaxAmount2 * (dPercentage / 100),2);
            // TaxAmount is scaled and rounded on its own rather than added up from TaxAmount1 and
            // TaxAmount2, so after rounding it need not equal their sum.
            dTaxAmount = Math.Round(dTaxAmount * (dPercentage / 100),2);
            // TotalAmount is also scaled from its stored value, not recomputed from price,
            // discount and tax.
            dTotalAmount = Math.Round(dTotalAmount * (dPercentage / 100),2);
            dExpNumHours = Math.Round(dExpNumHours * (dPercentage / 100),2);
            dCost = Math.Round(dCost * (dPercentage / 100),2);
            // OR and anesthesia costs and discounts follow the same scaling and rounding.
            dORCost = Math.Round(dORCost * (dPercentage / 100),2);
            dORDiscount = Math.Round(dORDiscount * (dPercentage / 100),2);
            dAnesthesiaCost = Math.Round(dAnesthesiaCost * (dPercentage / 100),2);
            dAnesthesiaDiscount = Math.Round(dAnesthesiaDiscount * (dPercentage / 100),2);
            // Writes the negated copy: each scaled amount is passed with its sign flipped, so on
            // the invoice it offsets the original line. For example, a TotalAmount of 110.00
            // forfeited at 100 percent gives -110.00 here. The last argument links this row to the
            // original through ForfeitItemId.
            InsertForfeit(nPatientBillQuoteId,
                nBillQuoteFlag,
                nChargeTypeId,
                dtStartDate,
                dtEndDate,
                -dQuantity,
                -dPriceEach,
                -dTotalPrice,
                -dTotalDiscount,
                bTax1,
                nTaxTypeId1,
                -dTaxAmount1,
                bTax2,
                nTaxTypeId2,
                -dTaxAmount2,
                -dTaxAmount,
                -dTotalAmount,
                nProcedureProductId,
                "Forfeit: " + strDescription,
                -dExpNumHours,
                -dCost,
                nIncomeUserId,
                nIncomeFacilityId,
                nSellerUserId,
                nGroupedSalesPackageId,
                nSalesPackageId,
                bUserEntry,
                bReceived,
                dtReceivedDate,
                nReceivedProviderId,
                -dORCost,
                -dORDiscount,
                -dAnesthesiaCost,
                -dAnesthesiaDiscount,
                nPatientChargeDetailId);

            // Builds the label for the positive copy, which is inserted next with the same scaled
            // values unsigned and linked through ForfeitedItemId. Procedures get "Forfeited
            // Procedure" and products get "Forfeited Product". Any other charge type gets
            // "Forfeited " followed by the original description.
            string strForfeitedItem = "Forfeited ";

            if (nChargeTypeId == ChargeTypes.Procedure)
                strForfeitedItem = strForfeitedItem + "Procedure";
            else if (nChargeTypeId == ChargeTypes.Product)
                strForfeitedItem = strForfeitedItem + "Product";
            else
                strForfeitedItem = strForfeitedItem + strDescription;

            // and update it
            InsertForfeited(nPatientBillQuoteId,
                nBillQuoteFlag,
                nChargeTypeId,
                dtStartDate,
                dtEndDate,
                dQuantity,
                dPriceEach,
                dTotalPrice,
                dTotalDiscount,
                bTax1,
                nTaxTypeId1,
                dTaxAmount1,
                bTax2,
                nTaxTypeId2,
                dTaxAmount2,
                dTaxAmount,
                dTotalAmount,
                nProcedureProductId,
                strForfeitedItem,
                dExpNumHours,
                dCost,
                nIncomeUserId,
                nIncomeFacilityId,
                nSellerUserId,
                nGroupedSalesPackageId,
                nSalesPackageId,
                bUserEntry,
                bReceived,
                dtReceivedDate,
                nReceivedProviderId,
                dORCost,
                dORDiscount,
                dAnesthesiaCost,
                dAnesthesiaDiscount,
                nPatientChargeDetailId);

            // Marks the original last, stamped with dtDate and the logged-in user. UndoForfeitById
            // finds the original through this flag or through the two linked rows.
            UpdateForfeitedById(true, dtDate, Client.LoggedUserId, nPatientChargeDetailId);
        }

        /// <summary>
        /// Inserts a negative transaction to forfeit an item
        /// </summary>
        private int InsertForfeit(int nPatientBillQuoteId,
                                                           int nBillQuoteFlag,
                                                           int nChargeTypeId,
                                                           DateTime dtStartDate,
                                                           DateTime dtEndDate,
                                                           double dQuantity,
                                                           double dPriceEach,
                                                           double dTotalPrice,
                                                           double dTotalDiscount,
                                                           bool bTax1,
                                                           int nTaxTypeId1,
                                                           double dTaxAmount1,
                                                           bool bTax2,
                                                           int nTaxTypeId2,
                                                           double dTaxAmount2,
                                                           double dTaxAmount,
                                                           double dTotalAmount,
                                                           int nProcedureProductId,
                                                           string strDescription,
                                                           double dExpNumHours,
                                                           double dCost,
                                                           int nIncomeUserId,
                                                           int nIncomeFacilityId,
                                                           int nSellerUserId,
                                                           int nGroupedSalesPackageId,
                                                           int nSalesPackageId,
                                                           bool bUserEntry,
                                                           bool bReceived,
                                                           DateTime dtReceivedDate,
                                                           int nReceivedProviderId,
                                                           double dORCost,
                                                           double dORDiscount,
                                                           double dAnesthesiaCost,
                                                           double dAnesthesiaDiscount,
                                                           int nForfeitItemId)
        {
            // Uses the same columns as an ordinary line, plus ForfeitItem and ForfeitItemId, which
            // tie this row to the line it offsets.
            string sql = @"INSERT INTO PatientChargeDetail (PatientBillQuoteId, BillQuoteFlag, ChargeTypeId, StartDate, EndDate, Quantity, PriceEach, TotalPrice, TotalDiscount, Tax1, TaxTypeId1, TaxAmount1, Tax2, TaxTypeId2, TaxAmount2, TaxAmount, TotalAmount, ProcedureProductId, Description, ExpNumHours, Cost, IncomeUserId, IncomeFacilityId, SellerUserId, GroupedSalesPackageId, SalesPackageId, UserEntry, Received, ReceivedDate, ReceivedProviderId, ORCost, ORDiscount, AnesthesiaCost, AnesthesiaDiscount, ForfeitItem, ForfeitItemId) 
                            VALUES (?PatientBillQuoteId, ?BillQuoteFlag, ?ChargeTypeId, ?StartDate, ?EndDate, ?Quantity, ?PriceEach, ?TotalPrice, ?TotalDiscount, ?Tax1, ?TaxTypeId1, ?TaxAmount1, ?Tax2, ?TaxTypeId2, ?TaxAmount2, ?TaxAmount, ?TotalAmount, ?ProcedureProductId, ?Description, ?ExpNumHours, ?Cost, ?IncomeUserId, ?IncomeFacilityId, ?SellerUserId, ?GroupedSalesPackageId, ?SalesPackageId, ?UserEntry, ?Received, ?ReceivedDate, ?ReceivedProviderId, ?ORCost, ?ORDiscount, ?AnesthesiaCost, ?AnesthesiaDiscount, ?ForfeitItem, ?ForfeitItemId)";

            // ForfeitItem is always true here, and ForfeitItemId holds the original line's id.
            // GetForfeitItemsById finds this row through that column when a forfeit is undone.
            Dictionary<string, object> parameters = new Dictionary<string, object>{
                {"?PatientBillQuoteId", nPatientBillQuoteId},
                {"?BillQuoteFlag", nBillQuoteFlag},
                {"?ChargeTypeId", nChargeTypeId},
                {"?StartDate", dtStartDate},
                {"?EndDate", dtEndDate},
                {"?Quantity", dQuantity},
                {"?PriceEach", dPriceEach},
                {"?TotalPrice", dTotalPrice},
                {"?TotalDiscount", dTotalDiscount},
                {"?Tax1", bTax1},
                {"?TaxTypeId1", nTaxTypeId1},
                {"?TaxAmount1", dTaxAmount1},
                {"?Tax2", bTax2},
                {"?TaxTypeId2", nTaxTypeId2},
                {"?TaxAmount2", dTaxAmount2},
                {"?TaxAmount", dTaxAmount},
                {"?TotalAmount", dTotalAmount},
                {"?ProcedureProductId", nProcedureProductId},
                {"?Description", strDescription},
                {"?ExpNumHours", dExpNumHours},
                {"?Cost", dCost},
                {"?IncomeUserId", nIncomeUserId},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?SellerUserId", nSellerUserId},
                {"?GroupedSalesPackageId", nGroupedSalesPackageId},
                {"?SalesPackageId", nSalesPackageId},
                {"?UserEntry", bUserEntry},
                {"?Received", bReceived},
                {"?ReceivedDate", dtReceivedDate},
                {"?ReceivedProviderId", nReceivedProviderId},
                {"?ORCost", dORCost},
                {"?ORDiscount", dORDiscount},
                {"?AnesthesiaCost", dAnesthesiaCost},
                {"?AnesthesiaDiscount", dAnesthesiaDiscount},
                {"?ForfeitItem", true},
                {"?ForfeitItemId", nForfeitItemId}
            };

            // Returns whatever Client.Execute gives back; ForfeitById does not use the value.
            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Inserts a negative transaction to forfeited an item
        /// </summary>
        private int InsertForfeited(int nPatientBillQuoteId,
                                                              int nBillQuoteFlag,
                                                              int nChargeTypeId,
                                                              DateTime dtStartDate,
                                                              DateTime dtEndDate,
                                                              double dQuantity,
                                                              double dPriceEach,
                                                              double dTotalPrice,
                                                              double dTotalDiscount,
                                                              bool bTax1,
                                                              int nTaxTypeId1,
                                                              double dTaxAmount1,
                                                              bool bTax2,
                                                              int nTaxTypeId2,
                                                              double dTaxAmount2,
                                                              double dTaxAmount,
                                                              double dTotalAmount,
                                                              int nProcedureProductId,
                                                              string strDescription,
                                                              double dExpNumHours,
                                                              double dCost,
                                                              int nIncomeUserId,
                                                              int nIncomeFacilityId,
                                                              int nSellerUserId,
                                                              int nGroupedSalesPackageId,
                                                              int nSalesPackageId,
                                                              bool bUserEntry,
                                                              bool bReceived,
                                                              DateTime dtReceivedDate,
                                                              int nReceivedProviderId,
                                                              double dORCost,
                                                              double dORDiscount,
                                                              double dAnesthesiaCost,
                                                              double dAnesthesiaDiscount,
                                                              int nForfeitedItemId)
        {
            // Differs from InsertForfeit only in writing ForfeitedItem and ForfeitedItemId instead
            // of ForfeitItem and ForfeitItemId. ForfeitById passes the amounts here unsigned.
            string sql = @"INSERT INTO PatientChargeDetail (PatientBillQuoteId, BillQuoteFlag, ChargeTypeId, StartDate, EndDate, Quantity, PriceEach, TotalPrice, TotalDiscount, Tax1, TaxTypeId1, TaxAmount1, Tax2, TaxTypeId2, TaxAmount2, TaxAmount, TotalAmount, ProcedureProductId, Description, ExpNumHours, Cost, IncomeUserId, IncomeFacilityId, SellerUserId, GroupedSalesPackageId, SalesPackageId, UserEntry, Received, ReceivedDate, ReceivedProviderId, ORCost, ORDiscount, AnesthesiaCost, AnesthesiaDiscount, ForfeitedItem, ForfeitedItemId) 
                            VALUES (?PatientBillQuoteId, ?BillQuoteFlag, ?ChargeTypeId, ?StartDate, ?EndDate, ?Quantity, ?PriceEach, ?TotalPrice, ?TotalDiscount, ?Tax1, ?TaxTypeId1, ?TaxAmount1, ?Tax2, ?TaxTypeId2, ?TaxAmount2, ?TaxAmount, ?TotalAmount, ?ProcedureProductId, ?Description, ?ExpNumHours, ?Cost, ?IncomeUserId, ?IncomeFacilityId, ?SellerUserId, ?GroupedSalesPackageId, ?SalesPackageId, ?UserEntry, ?Received, ?ReceivedDate, ?ReceivedProviderId, ?ORCost, ?ORDiscount, ?AnesthesiaCost, ?AnesthesiaDiscount, ?ForfeitedItem, ?ForfeitedItemId)";

            // ForfeitedItem is always true, and ForfeitedItemId points at the original line; this
            // is the second link column that GetForfeitItemsById searches.
            Dictionary<string, object> parameters = new Dictionary<string, object>{
                {"?PatientBillQuoteId", nPatientBillQuoteId},
                {"?BillQuoteFlag", nBillQuoteFlag},
                {"?ChargeTypeId", nChargeTypeId},
                {"?StartDate", dtStartDate},
                {"?EndDate", dtEndDate},
                {"?Quantity", dQuantity},
                {"?PriceEach", dPriceEach},
                {"?TotalPrice", dTotalPrice},
                {"?TotalDiscount", dTotalDiscount},
                {"?Tax1", bTax1},
                {"?TaxTypeId1", nTaxTypeId1},
                {"?TaxAmount1", dTaxAmount1},
                {"?Tax2", bTax2},
                {"?TaxTypeId2", nTaxTypeId2},
                {"?TaxAmount2", dTaxAmount2},
                {"?TaxAmount", dTaxAmount},
                {"?TotalAmount", dTotalAmount},
                {"?ProcedureProductId", nProcedureProductId},
                {"?Description", strDescription},
                {"?ExpNumHours", dExpNumHours},
                {"?Cost", dCost},
                {"?IncomeUserId", nIncomeUserId},
                {"?IncomeFacilityId", nIncomeFacilityId},
                {"?SellerUserId", nSellerUserId},
                {"?GroupedSalesPackageId", nGroupedSalesPackageId},
                {"?SalesPackageId", nSalesPackageId},
                {"?UserEntry", bUserEntry},
                {"?Received", bReceived},
                {"?ReceivedDate", dtReceivedDate},
                {"?ReceivedProviderId", nReceivedProviderId},
                {"?ORCost", dORCost},
                {"?ORDiscount", dORDiscount},
                {"?AnesthesiaCost", dAnesthesiaCost},
                {"?AnesthesiaDiscount", dAnesthesiaDiscount},
                {"?ForfeitedItem", true},
                {"?ForfeitedItemId", nForfeitedItemId}
            };

            return Client.Execute(sql, parameters);
        }


        /// <summary>
        /// Sets the three forfeit status columns on one line, found by its primary key. ForfeitById
        /// passes true with its dtDate, and UndoForfeitById passes false with the server time. Both
        /// pass the logged-in user, so the date and user record the latest change either way.
        /// </summary>
        private void UpdateForfeitedById(bool? bForfeited, DateTime? dtForfeitedDate, int? nForfeitedUserId, int nPatientChargeDetailId)
        {
            string sql = @"UPDATE PatientChargeDetail SET Forfeited = ?Forfeited, ForfeitedDate = ?ForfeitedDate, ForfeitedUserId = ?ForfeitedUserId WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                { "?Forfeited", bForfeited},
                { "?ForfeitedDate", dtForfeitedDate},
                { "?ForfeitedUserId", nForfeitedUserId},
                { "?PatientChargeDetailId", nPatientChargeDetailId},
            };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Restores a forfeited line, starting from the original or from either of its two linked
        /// rows, then recalculates the invoice. Throws when the given line is none of these.
        /// </summary>
        public void UndoForfeitById(int nPatientChargeDetailId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // Stays 0 when no branch below matches, and the check that follows turns that into an
            // exception.
            int nForfeitedId = 0;
            DataRow drPatientChargeDetail = GetById(nPatientChargeDetailId);

            // The invoice id is taken before anything is deleted, because the row passed in may
            // itself be one of the rows removed below.
            int nInvoiceId = Convert.ToInt32(drPatientChargeDetail["PatientBillQuoteId"]);

            // The checks run in this order: the original itself first, then a negated row through
            // ForfeitItemId, then a positive row through ForfeitedItemId. Each flag is tested for
            // DBNull first because Convert.ToBoolean throws on it. Passing a negated row whose
            // ForfeitItemId is 812 resolves to 812.
            if (drPatientChargeDetail["Forfeited"] != DBNull.Value && Convert.ToBoolean(drPatientChargeDetail["Forfeited"]))
                nForfeitedId = nPatientChargeDetailId;
            else if (drPatientChargeDetail["ForfeitItem"] != DBNull.Value && Convert.ToBoolean(drPatientChargeDetail["ForfeitItem"]))
                nForfeitedId = Convert.ToInt32(drPatientChargeDetail["ForfeitItemId"]);
            else if (drPatientChargeDetail["ForfeitedItem"] != DBNull.Value && Convert.ToBoolean(drPatientChargeDetail["ForfeitedItem"]))
                nForfeitedId = Convert.ToInt32(drPatientChargeDetail["ForfeitedItemId"]);

            // Also stops a linked row whose item id column holds 0 or a negative value.
            if (nForfeitedId <= 0)
                throw new Exception("The original forfeited item was not found.");
            
            // Lists every row whose ForfeitItemId or ForfeitedItemId equals the original's id.
            // After one forfeit these are the negated row and the positive row.
            List<int> lstForfeitItems = GetForfeitItemsById(nForfeitedId);

            // Only the first two ids are deleted, in list order. With an empty list the indexing
            // throws ArgumentOutOfRangeException before any deletion. With a single id, the first
            // Delete runs and then the second index throws.
            Delete(lstForfeitItems[0]);
            Delete(lstForfeitItems[1]);

            // Clears the flag on the original and stamps it with the server clock, whereas
            // ForfeitById stamps the caller's dtDate.
            UpdateForfeitedById(false, Client.JaltaLioClock.GetServerDateTime(), Client.LoggedUserId, nForfeitedId);
            // Runs after the deletions and the flag update, with the same fixed flags as the
            // forfeit path.
            Client.PatientBills.Calculate(nInvoiceId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        private List<int> GetForfeitItemsById(int nPatientChargeDetailId)
        {
            // Matches either link column, so one query returns both rows of a forfeit pair.
            string sql = @"SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE ForfeitItemId = ?PatientChargeDetailId OR ForfeitedItemId = ?PatientChargeDetailId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId}
            };
            return Client.GetList<int>(sql, parameters);
        }

        /// <summary>
        /// Sets the seller user Id depending on the sales package and product/procedure seller user id as appropriate
        /// </summary>
        /// <param name="nPatientBillQuoteId"></param>
        /// <param name="nBillQuoteFlag"></param>
        /// <param name="nChargeType"></param>
        /// <param name="nSellerUserId"></param>
        public void UpdateSellerUserIdByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nSellerUserId)
        {
            // Sets the seller on every line of the bill or quote that has the given charge type
            // and bill/quote flag, not on a single line.
            string sql = @"
                UPDATE patientchargedetail SET SellerUserId = ?selleruserid
                    WHERE patientbillquoteid = ?billid AND billquoteflag = ?billquoteflag AND Chargetypeid = ?Chargetypeid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?billid", nPatientBillQuoteId},
                { "?billquoteflag", nBillQuoteFlag},
                { "?Chargetypeid", nChargeType},
                { "?selleruserid", nSellerUserId },
            };

            this.Client.Execute(sql, parameters);
        }


        /// <summary>
        /// Set all the facility incomes
        /// </summary>
        /// <param name="nPatientBillQuoteId"></param>
        /// <param name="nBillQuoteFlag"></param>
        /// <param name="nIncomeFacilityId"></param>
        public void UpdateGiftCardIncomeFacilityId(int nPatientBillQuoteId, int nBillQuoteFlag, int nIncomeFacilityId)
        {
            // if no facilityid passed then get it
            if (nIncomeFacilityId <= 0)
                nIncomeFacilityId = Client.PatientBills.GetIncomeFacilityIdById(nPatientBillQuoteId);

            // update patient bill items facilities 
            string sql = @"UPDATE patientchargedetail SET incomefacilityid = ?incomefacilityid WHERE patientbillquoteid = ?billid AND billquoteflag = ?billquoteflag;";
            // Updates every line of the bill or quote with this flag, whatever its charge type. A
            // facility id of 0 or less has already been replaced with the bill's own income
            // facility above.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?incomefacilityid", nIncomeFacilityId},
                { "?billid", nPatientBillQuoteId},
                { "?billquoteflag", nBillQuoteFlag}
            };

            this.Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Returns true when every id in lstIds is a bill line of the given invoice, by comparing a
        /// row count with the list length. A repeated id makes the result false: {5, 5} can match
        /// at most one row, and 1 is not 2.
        /// </summary>
        public bool DoAllBelongToTheInvoice(List<int> lstIds, int nPatientBillId)
        {
            // BillQuoteFlag is fixed to Bill, so quote lines never count toward the total. ??Ids
            // receives the whole list for the IN clause.
            string sql = @"SELECT COUNT(PatientChargeDetailId) FROM PatientChargeDetail WHERE PatientChargeDetailId IN(??Ids) AND PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillFlag";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "??Ids", lstIds},
                { "?PatientBillQuoteId", nPatientBillId},
                { "?BillFlag", BillQuoteFlags.Bill}
            };

            // Example: for ids {10, 11, 12}, where 12 belongs to another invoice, the count is 2,
            // which is not 3, so the result is false.
            return Client.GetValue<int>(sql, parameters) == lstIds.Count;
        }

        /// <summary>
        /// Updates one line, found by PatientChargeDetailId. The service date goes into StartDate,
        /// the seller into SellerUserId and the provider into IncomeUserId. EndDate is left
        /// unchanged.
        /// </summary>
        public void UpdatePackageDateSellerProviderByInvoiceIdSalesPackageId(int patientChargeDetailId, DateTime serviceDate
            , int sellerId, int providerId)
        {
            string sql = @"UPDATE PatientChargeDetail SET StartDate = ?ServiceDate, SellerUserId = ?SellerId, IncomeUserId = ?ProviderId WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?ServiceDate", serviceDate},
                { "?SellerId", sellerId},
                { "?ProviderId", providerId},
                { "?PatientChargeDetailId", patientChargeDetailId}
            };

            Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Returns a row holding only Quantity and PatientBillQuoteId for one line, whatever its
        /// bill/quote flag.
        /// </summary>
        public DataRow GetPatientBillQuantityById(int nPatientChargeDetailId)
        {
            string sql = @"SELECT Quantity, PatientBillQuoteId FROM PatientChargeDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId}
            };

            return Client.GetDataRow(sql, parameters);
        }

        #endregion

        /// <summary>
        /// Gets all charges from an invoice with an associatedcoverwell value on the procedure or the product
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <returns></returns>
        private DataTable GetAssociatedWithCoverWellByPatientBillId(int nPatientBillId)
        {
            // Each left join carries a charge type condition, so a product line can only match
            // Products and a procedure line only Procedures. The other side is NULL, which IFNULL
            // turns into 0. A product flagged 1 gives 1 + 0 = 1 and is kept, while a line of any
            // other charge type matches neither table, sums to 0 and is dropped.
            string sql = "SELECT " +
                            "PatientChargeDetail.Procedureproductid, " +
                            "PatientChargeDetail.ChargeTypeId, " +
                            "PatientChargeDetail.Quantity, " +
                            "PatientChargeDetail.Priceeach, " +
	                        "IFNULL(Products.AssociatedWithCoverWell, 0) + " +
                            "IFNULL(Procedures.AssociatedWithCoverWell, 0) AS AssociatedWithCoverWell " +
                        "FROM PatientChargeDetail " +
                        "LEFT JOIN Products ON PatientChargeDetail.Procedureproductid = Products.ProductId AND PatientChargeDetail.ChargeTypeId = ?Product " +
                        "LEFT JOIN Procedures ON PatientChargeDetail.Procedureproductid = Procedures.ProcedureId AND PatientChargeDetail.ChargeTypeId = ?Procedure " +
                        "WHERE BillQuoteFlag = ?BillQuoteFlag " +
                            "AND Patientbillquoteid = ?patientbillid " +
                            "AND IFNULL(Products.AssociatedWithCoverWell, 0) + " +
                                "IFNULL(Procedures.AssociatedWithCoverWell, 0) > 0";

            // The charge type constants fill the two join conditions, and only bill lines of the
            // invoice are read, not quote lines.
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?Product", ChargeTypes.Product },
                { "?Procedure", ChargeTypes.Procedure },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?patientbillid", nPatientBillId }
            };

            // Each row carries Quantity and Priceeach, which RecalculateCoverWell multiplies
            // together to price the cover well line.
            return Client.GetDataTable(sql, parameters);
        }

        /// <summary>
        /// Gets thecoverwell product associated with the invoice (if any).
        /// 
        /// NOTE: the ProdutId is passed for performance, since we need to use the search to determine if the invoice even has cover well
        /// items.
        /// </summary>
        /// <param name="nPatientBillId"></param>
        /// <param name="Procedureproductid"></param>
        /// <returns></returns>
        public int GetCoverWellProductId(int nPatientBillId, int Procedureproductid)
        {
            // Finds the invoice's bill line with the given product id. RecalculateCoverWell passes
            // the cover well product's id here and treats a result of 0 as meaning the invoice has
            // no such line.
            string sql = "SELECT " +
	                        "PatientChargeDetailId " +
                        "FROM PatientChargeDetail " +
                        "WHERE BillQuoteFlag = ?BillQuoteFlag " +
                            "AND Patientbillquoteid = ?patientbillid " +
                            "AND ChargeTypeId = ?Product " +
                            "AND Procedureproductid = ?Procedureproductid";

            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?Product", ChargeTypes.Product },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?patientbillid", nPatientBillId },
                { "?Procedureproductid", Procedureproductid }
            };

            return Client.GetValue<int>(sql, parameters);
        }

        /// <summary>
        /// This function will recalculate the cover well amount in the patient invoice to keep the 
        /// consistency and prevents the users from trying to circumvent this rule programmatically
        /// </summary>
        /// <param name="nPatientBillId"></param>
        /// <param name="nInvoiceType"></param>
        /// <param name="action"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        /// <param name="nIncomeUserId"></param>
        /// <param name="nIncomeFacilityId"></param>
        /// <param name="nSellerUserId"></param>
        /// <param name="bAwardPointsForInsuranceInvoices"></param>
        /// <param name="strComputerName"></param>
        /// <param name="strComputerUserName"></param>
        /// <returns>determined if the invoice needs to be recalculated because of the cover well associated</returns>
        private bool RecalculateCoverWell(int nPatientBillId, int nInvoiceType, Actions action, DateTime? dtStart = null, DateTime? dtEnd = null,
            int nIncomeUserId = 0, int nIncomeFacilityId = 0, int nSellerUserId = 0, bool bAwardPointsForInsuranceInvoices = false,
            string strComputerName = "", string strComputerUserName = "")
        {
            // Stays false unless the invoice type, feature and version checks pass and the action
            // is BeforeInsert, Delete or AfterInsert.
            bool result = false;

            // Only invoice types 0 and 1 are handled; any other type returns false without reading
            // or changing anything.
            if (nInvoiceType == 0 || nInvoiceType == 1)
            {
                // determines if this feature is enable or not
                if (this.Client.Practices.IsCoverWellEnabled() && this.Client.Versions.IsVersionOrMajor("222.1"))
                {
                    // Cleared only when the Delete branch removes the cover well line, since no
                    // line is then left to price.
                    bool continueChecking = true;
                    // The associated items, the cover well product and the existing cover well
                    // line are all read before the action branches. The branches treat a line id
                    // of 0 as meaning no cover well line exists.
                    DataTable dtItems = this.GetAssociatedWithCoverWellByPatientBillId(nPatientBillId);
                    // This product row supplies the ProductId, the two default tax flags,
                    // productname and CoverWellPercentCharge used below.
                    DataRow drCoverWellItem = this.Client.Products.GetCoverWellProduct();
                    int nCoverWellPatientChargeDetailId = this.GetCoverWellProductId(nPatientBillId,
                        Convert.ToInt32(drCoverWellItem["ProductId"]));

                    // BeforeInsert adds a cover well line only when associated items exist and no
                    // cover well line is there yet, so a repeated call does not add a second one.
                    if (action == Actions.BeforeInsert)
                    {
                        // at this point we will know the amount or the procedures or products for sure
                        result = true;

                        // validate to add a new cover well item 
                        if (dtItems.Rows.Count > 0 && nCoverWellPatientChargeDetailId == 0)
                        {
                            // Inserts the line at quantity 1 with every amount at 0; the repricing
                            // below sets the real price, using the id returned here. The start and
                            // end dates fall back to DateTime.Now, the local clock, when the
                            // caller gives none.
                            nCoverWellPatientChargeDetailId = InsertInvoiceProduct(nPatientBillId,
                                Convert.ToInt32(drCoverWellItem["ProductId"]), // Procedureproductid
                                1, // quantity
                                0, // dPriceEach
                                0, // dTotalPrice
                                0, // total discount
                                0, // total amount
                                0, // total tax
                                Convert.ToBoolean(drCoverWellItem["DefaultTaxProduct"]), // tax1
                                Convert.ToBoolean(drCoverWellItem["DefaultTaxProduct2"]), // tax2
                                nIncomeUserId, // incomeUserId
                                nIncomeFacilityId, // incomeFacilityId
                                dtStart ?? DateTime.Now, // startDate
                                dtEnd ?? DateTime.Now, // endDate
                                nSellerUserId, // sellerUserId
                                Convert.ToString(drCoverWellItem["productname"]), //strComment
                                false, // done - user entry
                                new List<int>(), // lstTaxTypeIds
                                new DataTable(), // dtCharges
                                new List<int>(), // lstQuantity
                                false, // increaseInventory
                                bAwardPointsForInsuranceInvoices, // bAwardPointsForInsuranceInvoices
                                strComputerName,
                                strComputerUserName,
                                true
                            );
                        }
                    }
                    else if (action == Actions.Delete)
                    {
                        // at this point we will know the amount or the procedures or products for sure
                        result = true;

                        // check for deleting the cover well item
                        if (dtItems.Rows.Count == 0 && nCoverWellPatientChargeDetailId > 0)
                        {
                            // Removes the cover well line once no associated item remains. The
                            // last two arguments are fixed flags passed through to
                            // DeleteInvoiceItems.
                            this.DeleteInvoiceItems(new List<int> { nCoverWellPatientChargeDetailId }, bAwardPointsForInsuranceInvoices, strComputerName,
                                strComputerUserName, true, false);
                            // Skips the repricing, since the line it would update has just been
                            // deleted.
                            continueChecking = false;
                        }
                    }
                    else if (action == Actions.AfterInsert)
                    {
                        // we still dont have the procedures or products association so we cant determine their associatedcoverwell value
                        result = true;
                    }
                     
                    // Runs for every action that gets this far, including an action other than the
                    // three handled above; for such an action the result still stays false.
                    if (continueChecking)
                    {
                        // recalculate the cover well total
                        double dPercentage = Convert.ToDouble(drCoverWellItem["CoverWellPercentCharge"]) / 100;
                        // dPercentage is already a fraction at this point, so a stored charge of
                        // 10 has become 0.1.
                        double dTotal = 0;

                        // Sums quantity times unit price times the fraction over every associated
                        // line. Only Quantity and Priceeach are selected, so discounts and tax
                        // play no part.
                        foreach (DataRow item in dtItems.Rows)
                        {
                            double dQuantity = Convert.ToDouble(item["Quantity"]);
                            double dPriceEach = Convert.ToDouble(item["Priceeach"]);

                            // Example at 10 percent: lines of 2 × 50.00 and 1 × 30.00 add 10.00
                            // and 3.00, for a total of 13.00.
                            dTotal += dQuantity * dPriceEach * dPercentage;
                        }
                        // Rounds once on the sum rather than per line. The same total then goes in
                        // as unit price, total price and total amount, which fits a line of
                        // quantity 1 like the one inserted above.
                        dTotal = Math.Round(dTotal, 2);

                        // update the patient bill item                    
                        updatePriceItem(nCoverWellPatientChargeDetailId,
                            dTotal, // new unit price
                            0, // 0 to not adjust but it might be adjusted in the calculate 
                            dTotal, // new total price,
                            0, // 0 to not adjust but it might be adjusted in the calculate 
                            dTotal // new total amount
                        );
                    }
                }
            }

            return result;
        }
    }
}
