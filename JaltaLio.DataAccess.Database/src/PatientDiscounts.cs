/*
 * Stores and prices discounts on patient charge items. Each discount row belongs either to one
 * charge detail or to a whole bill or quote, which is identified by an id plus a flag. Totals are
 * computed in SQL from a scheme id, a value, the item quantity and the item price. Skip rows in
 * PatientChargeDetailSkipPatientDiscounts exclude a bill-wide discount from chosen items. Adding
 * or removing a bill-wide discount re-totals each eligible item and then recalculates the bill or
 * quote. Partial receipt of invoice items splits discounts into in-memory DataTables shaped for
 * the DataTable overload of Insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every query runs through the inherited Client. Each SQL string names its parameters with a
    /// leading ? and the dictionary built beside it supplies them under those names. Several
    /// methods go through Client.PatientDiscounts, Client.PatientChargeDetail or
    /// Client.PatientChargeDetailSkipPatientDiscounts rather than calling members of this instance
    /// directly.
    /// </summary>
    public class PatientDiscounts : DataAccessObject, IPatientDiscounts
    {
        /// <summary>
        /// Removes every item-level discount of one charge detail, whether user-entered or not.
        /// Bill-wide discounts and skip rows for that item stay. Insert(int, DataTable) calls this
        /// first, so an item's discounts are replaced rather than appended to.
        /// </summary>
        public void DeleteByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            string strSql = @"DELETE FROM PatientDiscounts WHERE PatientChargeDetailId = ?patientchargedetailid;";

            Dictionary<string, object> values = new Dictionary<string, object>()
            {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Deletes the discounts one id at a time through DeleteById, one statement per id. An
        /// empty list does nothing, and a repeated id just runs a second delete that matches no
        /// row.
        /// </summary>
        public void Delete(List<int> nPatientDiscountIds)
        {
            foreach (int nPatientDiscountId in nPatientDiscountIds)
            {
                DeleteById(nPatientDiscountId);
            }
        }

        /// <summary>
        /// Sums the discounts for one charge detail and flag. These are its own discounts plus the
        /// bill-wide discounts of its bill or quote, less any the item skips. Each is priced with
        /// the item's stored TotalPrice and Quantity. UpdatePatientBillQuoteDiscountAll rounds the
        /// result to cents and writes it back to the item.
        /// </summary>
        public double CalculateTotalDiscountByPatientChargeDetailId(int nPatientChargeDetailId, int nBillQuoteFlag)
        {
            // The OR in the first join matches item-level rows by detail id and bill-wide rows by
            // bill/quote id and flag. A matching skip row makes that discount count as 0. Scheme 2
            // is a percentage of TotalPrice: price 200 and value 15 give 30. Scheme 6 is per unit:
            // quantity 3 and value 5 give 15. Scheme 4, or any other id, counts the value as it
            // is. With no discounts the left join yields NULL values, the SUM is NULL and IFNULL
            // turns it into 0.
            string sql = @"SELECT
                          IFNULL(
                            SUM(
                              IF(IFNULL(SkippedDiscounts.Id, 0) > 0, 0 /*If skipped then do not count it*/,
                                CASE Discounts.DiscountSchemeId
                                  WHEN 2 THEN Items.TotalPrice * Discounts.DiscountValue / 100.0
                                  WHEN 4 THEN Discounts.DiscountValue
                                  WHEN 6 THEN Items.Quantity * Discounts.DiscountValue
                                  ELSE Discounts.DiscountValue
                                END
                              )
                            )
                          , 0) AS TotalDiscount
                        FROM PatientChargeDetail AS Items
                        LEFT JOIN PatientDiscounts AS Discounts ON((Discounts.PatientChargeDetailId = Items.PatientChargeDetailId) OR (Discounts.PatientBillQuoteId = Items.PatientBillQuoteId AND Discounts.BillQuoteFlag = Items.BillQuoteFlag))
                        LEFT JOIN PatientChargeDetailSkipPatientDiscounts AS SkippedDiscounts ON(SkippedDiscounts.PatientChargeDetailId = Items.PatientChargeDetailId AND SkippedDiscounts.PatientDiscountId = Discounts.PatientDiscountId)
                        WHERE
                          Items.PatientChargeDetailId = ?PatientChargeDetailId AND
                          Items.BillQuoteFlag = ?BillQuoteFlag
                        GROUP BY
                          Items.PatientChargeDetailId";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };

            // Grouping by the single item id gives at most one row, whose TotalDiscount column is
            // read as a double.
            return Client.GetValue<double>(sql, values);
        }

        /// <summary>
        /// Runs the same query as the two-argument overload. Percent and per-unit discounts,
        /// however, use the quantity and total price passed in instead of the stored item columns.
        /// This lets a caller price a quantity or price that is not yet saved. The item row is
        /// still looked up by id and flag, and its bill/quote id still selects the bill-wide
        /// discounts.
        /// </summary>
        public double CalculateTotalDiscountByPatientChargeDetailId(int nPatientChargeDetailId, int nBillQuoteFlag, double dItemQuantity, double dItemTotalPrice)
        {
            string sql = @"SELECT
                          IFNULL(
                            SUM(
                              IF(IFNULL(SkippedDiscounts.Id, 0) > 0, 0 /*If skipped then do not count it*/,
                                CASE Discounts.DiscountSchemeId
                                  WHEN 2 THEN ?ItemTotalPrice * Discounts.DiscountValue / 100.0
                                  WHEN 4 THEN Discounts.DiscountValue
                                  WHEN 6 THEN ?ItemQuantity * Discounts.DiscountValue
                                  ELSE Discounts.DiscountValue
                                END
                              )
                            )
                          , 0) AS TotalDiscount
                        FROM PatientChargeDetail AS Items
                        LEFT JOIN PatientDiscounts AS Discounts ON((Discounts.PatientChargeDetailId = Items.PatientChargeDetailId) OR (Discounts.PatientBillQuoteId = Items.PatientBillQuoteId AND Discounts.BillQuoteFlag = Items.BillQuoteFlag))
                        LEFT JOIN PatientChargeDetailSkipPatientDiscounts AS SkippedDiscounts ON(SkippedDiscounts.PatientChargeDetailId = Items.PatientChargeDetailId AND SkippedDiscounts.PatientDiscountId = Discounts.PatientDiscountId)
                        WHERE
                          Items.PatientChargeDetailId = ?PatientChargeDetailId AND
                          Items.BillQuoteFlag = ?BillQuoteFlag
                        GROUP BY
                          Items.PatientChargeDetailId";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?ItemTotalPrice", dItemTotalPrice },
                { "?ItemQuantity", dItemQuantity }
            };

            return Client.GetValue<double>(sql, values);
        }

        /// <summary>
        /// Adds the item-level discounts of the charge detail to every discount stored on the bill
        /// or quote, both priced with the quantity and total price given. The sum is then rounded
        /// to cents. Neither query joins the skip table, so a bill-wide discount the item skips
        /// still counts here. Example: 10% of 80 on the item plus a flat 5 on the bill gives 13.00.
        /// </summary>
        public double GetTotalDiscount(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId, double dQuantity, double dTotalPrice)
        {
            double nTotalDiscount = 0;

            // Se obtiene todo el descuento.
            nTotalDiscount += getDiscountByPatientChargeDetailId(nPatientChargeDetailId, dQuantity, dTotalPrice);
            nTotalDiscount += getDiscountByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, dQuantity, dTotalPrice);

            // Math.Round(x, 2) uses the .NET default midpoint rule (to even), as do the other
            // roundings to cents in this class.
            return Math.Round(nTotalDiscount, 2);
        }

        /// <summary>
        /// Exposes only the bill-wide part of GetTotalDiscount, already rounded to cents, with the
        /// same quantity and price pricing.
        /// </summary>
        public double GetDiscountByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, double dQuantity, double dTotalPrice)
        {
            return getDiscountByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, dQuantity, dTotalPrice);
        }

        /// <summary>
        /// Duplicates each item-level discount of one charge detail onto another charge detail.
        /// Scheme, value, reason, note, package ids, user-entry flag, membership and promotion
        /// links are all kept. PatientBillQuoteId, BillQuoteFlag and IntegrationId are not in the
        /// column list, so the copies do not carry them over. With no source rows, nothing is
        /// inserted.
        /// </summary>
        public void CopyByPatientChargeDetailId(int nPatientChargeDetailId, int nNewPatientChargeDetailId)
        {
            string strSql = @"
                    INSERT INTO PatientDiscounts 
                        (PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, salespackageid, salespackagedetailid, UserEntry, PatientMembershipPlanId, PromotionalDiscountId)
                    SELECT
                        ?newpatientchargedetailid, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, salespackageid, salespackagedetailid, UserEntry, PatientMembershipPlanId, PromotionalDiscountId
                    FROM PatientDiscounts
                    WHERE PatientChargeDetailId = ?patientchargedetailid;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?newpatientchargedetailid", nNewPatientChargeDetailId },
                    { "?patientchargedetailid", nPatientChargeDetailId }
                };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Returns the ids of the bill-wide discounts stored under one bill or quote and flag, in
        /// the order the database returns them. The result is an empty list, never null, when there
        /// are none. The DataTable is disposed once it has been read.
        /// </summary>
        public List<int> GetIdsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            var nPatientDiscountIds = new List<int>();
            string strSql = @"SELECT patientdiscountid FROM PatientDiscounts WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";
            var values = new Dictionary<string, object>
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };

            using (var dt = Client.GetDataTable(strSql, values))
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        nPatientDiscountIds.Add(Convert.ToInt32(row["patientdiscountid"]));
                    }
                }
            }

            return nPatientDiscountIds;
        }

        /// <summary>
        /// Clones each listed discount onto the given bill or quote. Then, for every pair in
        /// dicOldPatientChargeDetails, it copies the skip link over to the clone. Each key is
        /// passed beside the old discount id and each value beside the new one. A discount skipped
        /// by an old item thus ends up skipped by that item's counterpart. With n discounts and m
        /// pairs this makes n times m Copy calls.
        /// </summary>
        public void CopyByOldIds(int nPatientBillQuoteId, int nBillQuoteFlag, List<int> nOldPatientDiscountIds, Dictionary<int, int> dicOldPatientChargeDetails)
        {
            foreach (int nOldPatientDiscountId in nOldPatientDiscountIds)
            {
                // copyByOldId keeps the old row's PatientChargeDetailId. Its Execute result is
                // used here as the new discount's id for the skip-link copies.
                int nNewPatientDiscountId = copyByOldId(nPatientBillQuoteId, nBillQuoteFlag, nOldPatientDiscountId);

                foreach (KeyValuePair<int, int> pair in dicOldPatientChargeDetails)
                {
                    Client.PatientChargeDetailSkipPatientDiscounts.Copy(pair.Key, nOldPatientDiscountId, pair.Value, nNewPatientDiscountId);
                }
            }
        }

        /// <summary>
        /// Turns a sales package's discounts into discount rows for the charge details of one bill
        /// or quote that point at that package's details. Each package discount is joined to its
        /// package detail and then to every charge detail with the same package detail id, so one
        /// row is inserted per pair. A package detail used by two items gives each item its own
        /// copy. The new rows are tied to the item by PatientChargeDetailId, and the column list
        /// sets no bill/quote id.
        /// </summary>
        public void CopyFromSalesPackageDiscounts(int nSalesPackageId, int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = @"
                    INSERT INTO patientdiscounts(
                        Patientdiscountid, Patientchargedetailid,
                        Discountschemeid, Discountvalue, Discountreasonid, Expnumhours,
                        Discountnote, Integrationid, salespackageid, salespackagedetailid, UserEntry)
                    SELECT
                        NULL, patientchargedetail.patientchargedetailid,
                        salespackagediscounts.Discountschemeid, salespackagediscounts.Discountvalue, salespackagediscounts.Discountreasonid, salespackagediscounts.Expnumhours,
                        salespackagediscounts.Discountnote, salespackagediscounts.Integrationid, patientchargedetail.salespackageid, salespackagediscounts.salespackagedetailid, salespackagediscounts.UserEntry
                    FROM salespackagediscounts
                        INNER JOIN salespackagedetails ON(salespackagediscounts.salespackagedetailid = salespackagedetails.salespackagedetailid)
                        INNER JOIN patientchargedetail ON(patientchargedetail.salespackagedetailid = salespackagedetails.salespackagedetailid)
                    WHERE salespackagedetails.salespackageid = ?salespackageid
                        AND Patientbillquoteid = ?Patientbillquoteid
                        AND billquoteflag = ?billquoteflag;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?SalesPackageId", nSalesPackageId },
                    { "?Patientbillquoteid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag }
                };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Replaces the item-level discounts of one charge detail with the rows of dtDiscounts.
        /// Existing ones are deleted first, then each row goes through the scalar Insert, which
        /// maps DiscountType to a scheme. Rows need DiscountType, DiscountValue, DiscountReasonId,
        /// DiscountNote, PatientMembershipPlanId, PromotionalDiscountId, and UserEntry or
        /// DiscountUserEntry. Five further columns are optional and default to 0. An empty table
        /// just clears the item. Tables built by AddPatientDiscountValuesAsDataRowToDataTable have
        /// this shape.
        /// </summary>
        public void Insert(int nPatientChargeDetailId, DataTable dtDiscounts)
        {
            Client.PatientDiscounts.DeleteByPatientChargeDetailId(nPatientChargeDetailId);

            foreach (DataRow drDiscount in dtDiscounts.Rows)
            {
                int nDiscountType = Convert.ToInt32(drDiscount["DiscountType"]);
                double dDiscountValue = Convert.ToDouble(drDiscount["DiscountValue"]);
                int nDiscountReasonId = Convert.ToInt32(drDiscount["DiscountReasonId"]);
                string strDiscountNote = Convert.ToString(drDiscount["DiscountNote"]);
                // DiscountUserEntry wins when both columns exist. Otherwise UserEntry must be
                // present, or the DataRow indexer throws.
                bool userEntry = Convert.ToBoolean(drDiscount.Table.Columns.Contains("DiscountUserEntry") ? drDiscount["DiscountUserEntry"] : drDiscount["UserEntry"]);
                int nPatientMembershipPlanId = Convert.ToInt32(drDiscount["PatientMembershipPlanId"]);
                int nPromotionalDiscountId = Convert.ToInt32(drDiscount["PromotionalDiscountId"]);
                // Optional columns fall back to 0 only when the column is absent. A present column
                // holding DBNull makes Convert.ToInt32 throw.
                int nPatientBillQuoteId = drDiscount.Table.Columns.Contains("PatientBillQuoteId") ? Convert.ToInt32(drDiscount["PatientBillQuoteId"]) : 0;
                int nBillQuoteFlag = drDiscount.Table.Columns.Contains("BillQuoteFlag") ? Convert.ToInt32(drDiscount["BillQuoteFlag"]) : 0;
                int nIntegrationId = drDiscount.Table.Columns.Contains("IntegrationId") ? Convert.ToInt32(drDiscount["IntegrationId"]) : 0;
                int nSalesPackageId = drDiscount.Table.Columns.Contains("SalesPackageId") ? Convert.ToInt32(drDiscount["SalesPackageId"]) : 0;
                int nSalesPackageDetailId = drDiscount.Table.Columns.Contains("SalesPackageDetailId") ? Convert.ToInt32(drDiscount["SalesPackageDetailId"]) : 0;

                // The row's own PatientBillQuoteId and flag are stored together with
                // nPatientChargeDetailId. A copied row can therefore carry both an item id and a
                // bill id.
                Client.PatientDiscounts.Insert(nPatientChargeDetailId, nDiscountType, dDiscountValue, nDiscountReasonId, strDiscountNote, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, nPatientBillQuoteId, nBillQuoteFlag, nIntegrationId, nSalesPackageId, nSalesPackageDetailId);
            }
        }

        /// <summary>
        /// Writes one discount row and returns what Client.Execute returns.
        /// InsertPatientBillQuoteDiscountAll uses that result as the new PatientDiscountId. Callers
        /// make a bill-wide discount by passing charge detail 0 with a bill/quote id and flag. An
        /// item-level discount gets a detail id and usually bill/quote id 0. This method stores
        /// whatever combination it is given.
        /// </summary>
        public int Insert(int nPatientChargeDetailId, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool userEntry, int nPatientMembershipPlanId, int nPromotionalDiscountId, int nPatientBillQuoteId, int nBillQuoteFlag, int nIntegrationId, int nSalesPackageId, int nSalesPackageDetailId)
        {
            // Callers pass a PatientDiscountType, which is stored as the matching
            // PatientDiscountScheme. GetDiscountTypeByDiscountSchemeId does the reverse. A value
            // matching none of the three cases is stored unchanged as the scheme id.
            switch (nDiscountType)
            {
                case (int)PatientDiscountType.Amount: nDiscountType = (int)PatientDiscountScheme.Flat; break;
                case (int)PatientDiscountType.Percent: nDiscountType = (int)PatientDiscountScheme.Percent; break;
                case (int)PatientDiscountType.PerItem: nDiscountType = (int)PatientDiscountScheme.FlatEach; break;
            }

            string strSql = @"
                    INSERT INTO PatientDiscounts
                        (PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, UserEntry, PatientMembershipPlanId, PromotionalDiscountId, PatientBillQuoteid, BillQuoteflag, IntegrationId, SalesPackageId, SalesPackageDetailId) 
                    VALUES 
                        (?patientchargedetailid, ?discounttype, ?discountvalue, ?discountreasonid, ?discountnote, ?userentry, ?PatientMembershipPlanId, ?PromotionalDiscountId, ?patientbillquoteid, ?billquoteflag, ?IntegrationId, ?SalesPackageId, ?SalesPackageDetailId);";

            var values = new Dictionary<string, object>
            {
                { "?patientchargedetailid", nPatientChargeDetailId },
                { "?discounttype", nDiscountType },
                { "?discountvalue", dDiscountValue },
                { "?discountreasonid", nDiscountReasonId },
                { "?discountnote", strDiscountNote },
                { "?userentry", userEntry },
                { "?PatientMembershipPlanId", nPatientMembershipPlanId },
                { "?PromotionalDiscountId", nPromotionalDiscountId },
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?IntegrationId", nIntegrationId },
                { "?SalesPackageId", nSalesPackageId },
                { "?SalesPackageDetailId", nSalesPackageDetailId }
            };

            return Client.Execute(strSql, values);
        }

        /// <summary>
        /// Uses the same type-to-scheme mapping as Insert but writes only item-level columns. The
        /// bill/quote id, flag, integration and package columns are left out of the insert, and no
        /// id is returned.
        /// </summary>
        public void InsertFromBill(int nPatientChargeDetailId, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool userEntry, int nPatientMembershipPlanId, int nPromotionalDiscountId)
        {
            switch (nDiscountType)
            {
                case (int)PatientDiscountType.Amount: nDiscountType = (int)PatientDiscountScheme.Flat; break;
                case (int)PatientDiscountType.Percent: nDiscountType = (int)PatientDiscountScheme.Percent; break;
                case (int)PatientDiscountType.PerItem: nDiscountType = (int)PatientDiscountScheme.FlatEach; break;
            }

            string strSql = @"
                    INSERT INTO PatientDiscounts (PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, UserEntry, PatientMembershipPlanId, PromotionalDiscountId) 
                    VALUES (?patientchargedetailid, ?discounttype, ?discountvalue, ?discountreasonid, ?discountnote, ?userentry, ?PatientMembershipPlanId, ?PromotionalDiscountId)";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?patientchargedetailid", nPatientChargeDetailId },
                    { "?discounttype", nDiscountType },
                    { "?discountvalue", dDiscountValue },
                    { "?discountreasonid", nDiscountReasonId },
                    { "?discountnote", strDiscountNote },
                    { "?userentry", userEntry },
                    { "?PatientMembershipPlanId", nPatientMembershipPlanId },
                    { "?PromotionalDiscountId", nPromotionalDiscountId },
                };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Drops only those item-level discounts of one charge detail whose UserEntry is false, and
        /// keeps those entered by a user.
        /// </summary>
        public void DeleteNotUserEntry(int nPatientChargeDetailId)
        {
            string strSql = "DELETE FROM PatientDiscounts WHERE PatientChargeDetailId = ?nPatientChargeDetailId AND NOT UserEntry;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?nPatientChargeDetailId", nPatientChargeDetailId }
                };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Adds one discount to a whole bill or quote and returns a DataSet with a Result table
        /// carrying a Message. The discount is stored as user-entered with charge detail 0, then
        /// every eligible item is re-totalled. Items whose price the new total discount would
        /// exceed get a skip row instead, and their descriptions go into the message. The bill or
        /// quote is then recalculated through PatientBills or PatientQuotes according to the flag.
        /// Any other flag skips that step.
        /// </summary>
        public DataSet InsertPatientBillQuoteDiscountAll(int nPatientBillQuoteId, int nBillQuoteFlag, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // Se inserta el descuento.
            int nPatientDiscountId = Client.PatientDiscounts.Insert(0, nDiscountType, dDiscountValue, nDiscountReasonId, strDiscountNote, true, 0, 0, nPatientBillQuoteId, nBillQuoteFlag, 0, 0, 0);
            DataTable dtNotAppliedToItems = null;

            // Se actualiza.
            Client.PatientDiscounts.UpdatePatientBillQuoteDiscountAll(nPatientBillQuoteId, nBillQuoteFlag, true, nPatientDiscountId, out dtNotAppliedToItems);

            if (nBillQuoteFlag == BillQuoteFlags.Bill)
            {
                Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }
            else if (nBillQuoteFlag == BillQuoteFlags.Quote)
            {
                Client.PatientQuotes.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);
            }

            string strDescriptions = string.Empty;

            // Example: skipped items A and B give "…to the following items: A, B.". With no
            // skipped items, Message stays the empty string.
            if (dtNotAppliedToItems != null && dtNotAppliedToItems.Rows.Count > 0)
            {
                strDescriptions = string.Join(", ", dtNotAppliedToItems.AsEnumerable().Select(r => Convert.ToString(r["Description"])).ToArray());

                // A single skipped item with an empty description joins to an empty string and
                // produces no message.
                if (strDescriptions != string.Empty)
                {
                    strDescriptions = "The total discount cannot exceed the total price. The discount could not be applied to the following items: " + strDescriptions + ".";
                }
            }

            DataSet dsResult = new DataSet();
            // The message is wrapped as a one-row table and added to dsResult under the name
            // Result.
            DataAccessCacheExtensions.AddDataTables(dsResult, new { Message = strDescriptions }.ToDataRow(), "Result");
            return dsResult;
        }

        /// <summary>
        /// Removes every bill-wide discount of a bill or quote, together with its skip rows. It
        /// then re-totals each eligible item with bAdded false, so no skip rows are created.
        /// Deleting must come first because the update reads the discounts back from the database;
        /// each item then loses the bill-wide share of its discount. Finally the bill or quote is
        /// recalculated, as in InsertPatientBillQuoteDiscountAll.
        /// </summary>
        public void DeletePatientBillQuoteDiscountAll(int nPatientBillQuoteId, int nBillQuoteFlag, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // Se eliminan los descuentos.
            Client.PatientDiscounts.DeleteByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);

            // Se actualiza.
            Client.PatientDiscounts.UpdatePatientBillQuoteDiscountAll(nPatientBillQuoteId, nBillQuoteFlag, false, 0, out _);

            if (nBillQuoteFlag == BillQuoteFlags.Bill)
            {
                Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }
            else if (nBillQuoteFlag == BillQuoteFlags.Quote)
            {
                Client.PatientQuotes.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);
            }
        }

        /// <summary>
        /// Re-totals every eligible item of a bill or quote from the discounts currently stored,
        /// and writes TotalDiscount and TotalAmount back per item. Suppose bAdded is true and
        /// nPatientDiscountId is positive. An item whose amount would go negative then gets a skip
        /// row for that discount and is reported in dtNotAppliedToItems, and its stored totals are
        /// left as they were. With bAdded false, every eligible item is written whatever the sign
        /// of its amount.
        /// </summary>
        private void UpdatePatientBillQuoteDiscountAll(int nPatientBillQuoteId, int nBillQuoteFlag, bool bAdded, int nPatientDiscountId, out DataTable dtNotAppliedToItems)
        {
            dtNotAppliedToItems = new DataTable();
            // The two columns are what InsertPatientBillQuoteDiscountAll reads, by the Description
            // name, when it builds its message.
            dtNotAppliedToItems.Columns.AddRange(new DataColumn[] { new DataColumn("PatientChargeDetailId", typeof(int)), new DataColumn("Description", typeof(string)) });

            // Se obtienen los datos de los items.
            DataSet dsItemsData = Client.PatientChargeDetail.GetByPatientBillQuoteIdForUpdateTotals(nPatientBillQuoteId, nBillQuoteFlag);

            // Se actualizan los descuentos por cada uno de los items que son independientes.
            if (dsItemsData != null && dsItemsData.Tables.Count > 0 && dsItemsData.Tables[0].Rows.Count != 0)
            {
                DataTable dtItemsData = dsItemsData.Tables[0];

                for (int i = 0; i < dtItemsData.Rows.Count; i++)
                {
                    // Se obtienen los datos del item actual.
                    bool bTraded = Convert.ToBoolean(dtItemsData.Rows[i]["Traded"]);
                    bool bRefundTrade = Convert.ToBoolean(dtItemsData.Rows[i]["RefundTrade"]);
                    int nChargeTypeId = Convert.ToInt32(dtItemsData.Rows[i]["ChargeTypeId"]);
                    string strDescription = Convert.ToString(dtItemsData.Rows[i]["Description"]);

                    // Si el item actual no es un "traded item", un "refund trade item", una "membresía" ni es un item de tipo "Loyalty Protection Plan", entonces es un item independiente que tiene sus propios descuentos.
                    if (!bTraded && !bRefundTrade && nChargeTypeId != ChargeTypes.Membership && strDescription != "CoverWell by InjectSure Protection")
                    {
                        int nPatientChargeDetailId = Convert.ToInt32(dtItemsData.Rows[i]["PatientChargeDetailId"]);
                        double dTotalPrice = Convert.ToDouble(dtItemsData.Rows[i]["TotalPrice"]);
                        double dTotalDiscount = Convert.ToDouble(dtItemsData.Rows[i]["TotalDiscount"]);
                        bool userEntry = Convert.ToBoolean(dtItemsData.Rows[i]["UserEntry"]);

                        // Se calcula el descuento total.
                        double nNewTotalDiscount = Math.Round(CalculateTotalDiscountByPatientChargeDetailId(nPatientChargeDetailId, nBillQuoteFlag), 2);
                        double nNewTotalAmount = dTotalPrice - nNewTotalDiscount;

                        // The skip row is what makes CalculateTotalDiscountByPatientChargeDetailId
                        // count this discount as 0 for the item on later calls.
                        if (bAdded && nPatientDiscountId > 0 && nNewTotalAmount < 0)
                        {
                            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, nPatientDiscountId);
                            dtNotAppliedToItems.Rows.Add(nPatientChargeDetailId, strDescription);
                        }
                        else
                        {
                            // Se actualiza el descuento total con el nuevo valor.
                            Client.PatientChargeDetail.UpdateTotalDiscountTotalAmountById(nPatientChargeDetailId, nNewTotalDiscount, nNewTotalAmount);

                            // Si el descuento está asociado a una comisión, entonces se actualizará el descuento-comisión con el nuevo valor.
                            if (nChargeTypeId == ChargeTypes.ORFee || nChargeTypeId == ChargeTypes.Anesthesia)
                            {
                                if (!userEntry)
                                    Client.PatientChargeDetail.UpdateCostsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeId, userEntry, dTotalPrice, nNewTotalDiscount, dTotalPrice, dTotalDiscount);
                            }
                        }
                    }
                }
            }

            // Se limpian los valores.
            dsItemsData.Clear();
            dsItemsData.Dispose();
            dsItemsData = null;
        }

        /// <summary>
        /// Deletes the skip rows of the bill or quote through
        /// PatientChargeDetailSkipPatientDiscounts, then its bill-wide discounts. Item-level
        /// discounts of its items stay.
        /// </summary>
        public void DeleteByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteflag)
        {
            // Se eliminan los items saltados.
            Client.PatientChargeDetailSkipPatientDiscounts.DeleteByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteflag);

            string strSql = "DELETE FROM PatientDiscounts WHERE PatientBillQuoteid = ?patientbillquoteid AND BillQuoteflag = ?billquoteflag;";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteflag }
            };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// True when at least one row is stored with this bill/quote id and flag. Discounts stored
        /// only against an item id do not count.
        /// </summary>
        public bool HasDiscount(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = "SELECT COUNT(*) AS count FROM Patientdiscounts WHERE Patientbillquoteid = ?patientbillquoteid AND billquoteflag = ?billquoteflag;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag }
                };

            return Client.GetValue<int>(strSql, values) > 0;
        }

        /// <summary>
        /// Returns every column of the bill-wide discounts of a bill or quote, whether any item
        /// skips them or not. GetForInvoiceItemUndoPartialReceive compares against this full list.
        /// </summary>
        private DataTable GetAllByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = @"SELECT 
                            pd.*
                        FROM PatientDiscounts AS pd
                        WHERE 
                            pd.PatientBillQuoteId = ?PatientBillQuoteId 
                            AND pd.BillQuoteflag = ?BillQuoteflag";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteflag", nBillQuoteFlag }
            };

            return Client.GetDataTable(strSql, values);
        }

        /// <summary>
        /// Lists the bill-wide discounts of a bill or quote in the same column layout as
        /// getByPatientChargeDetailId, with HasDiscountAllBillQuote true. Discounts the given
        /// charge detail skips are left out. The stored scheme id is remapped: 2 to 0, 4 to 1,
        /// anything else to 2.
        /// </summary>
        public DataSet GetByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId)
        {
            // The skip join is limited to the given item, so a discount skipped only by other
            // items still appears. IFNULL(Id, 0) = 0 keeps just the rows with no matching skip.
            string strSql = @"
                    SELECT 
                        CASE PatientDiscounts.DiscountSchemeId
                          WHEN 2 THEN 0
                          WHEN 4 THEN 1
                          ELSE 2
                        END AS DiscountSchemeId,
                        PatientDiscounts.DiscountValue, PatientDiscounts.DiscountReasonId, PatientDiscounts.DiscountNote, ReasonDiscount.Label, 
                        PatientDiscounts.UserEntry, PatientDiscounts.PatientMembershipPlanId, PatientDiscounts.PromotionalDiscountId, PatientDiscounts.PatientDiscountId,
                        true AS HasDiscountAllBillQuote
                    FROM PatientDiscounts 
                        LEFT JOIN ReasonDiscount ON(ReasonDiscount.ReasonDiscountId = PatientDiscounts.DiscountReasonId)
                        LEFT JOIN PatientChargeDetailSkipPatientDiscounts ON (PatientChargeDetailSkipPatientDiscounts.PatientDiscountId = PatientDiscounts.PatientDiscountId 
                                                                                AND PatientChargeDetailSkipPatientDiscounts.PatientChargeDetailId = ?PatientChargeDetailId)
                    WHERE Patientbillquoteid = ?patientbillquoteid AND 
                        billquoteflag = ?billquoteflag AND 
                        IFNULL(PatientChargeDetailSkipPatientDiscounts.Id, 0) = 0;";

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag },
                    { "?PatientChargeDetailId", nPatientChargeDetailId }
                };

            return Client.GetDataSet(strSql, values);
        }

        /// <summary>
        /// Works like the two-argument overload but drops the discounts skipped by
        /// nSkippedByPatientChargeDetailId. GetForInvoiceItemReceived uses it so that bill
        /// discounts the item already skips are left out of the split.
        /// </summary>
        private DataTable GetAllByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nSkippedByPatientChargeDetailId)
        {
            string strSql = @"SELECT 
                            pd.*
                        FROM PatientDiscounts AS pd
                        LEFT JOIN PatientChargeDetailSkipPatientDiscounts AS pcdspd ON (pcdspd.PatientDiscountId = pd.PatientDiscountId AND pcdspd.PatientChargeDetailId = ?PatientChargeDetailId)
                        WHERE 
                            pd.PatientBillQuoteId = ?PatientBillQuoteId 
                            AND pd.BillQuoteflag = ?BillQuoteflag
                            AND IFNULL(pcdspd.Id, 0) = 0";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteflag", nBillQuoteFlag },
                { "?PatientChargeDetailId", nSkippedByPatientChargeDetailId }
            };

            return Client.GetDataTable(strSql, values);
        }

        /// <summary>
        /// Returns the raw scheme ids and values, without remapping, of the item-level discounts of
        /// one charge detail that have PromotionalDiscountId above 0.
        /// </summary>
        public DataSet GetPromotionalDiscountsByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            string strSql = "SELECT PatientDiscountId, DiscountSchemeId, DiscountValue FROM PatientDiscounts WHERE PatientChargeDetailId = ?PatientChargeDetailId AND PromotionalDiscountId > 0;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?PatientChargeDetailId", nPatientChargeDetailId }
                };

            return Client.GetDataSet(strSql, values);
        }

        /// <summary>
        /// Counts promotional discounts whose PatientChargeDetailId matches an item of the bill or
        /// quote through the inner join. Rows stored with charge detail 0 find no item and are not
        /// counted.
        /// </summary>
        public bool HasPromotionalDiscount(int nPatientBillQuoteId, int nBillQuoteflag)
        {
            string strSql = @"
                    SELECT 
                        COUNT(PatDisc.PatientDiscountId) AS count
                    FROM PatientDiscounts AS PatDisc
                        INNER JOIN PatientChargeDetail AS pcd ON(pcd.PatientChargeDetailId = PatDisc.PatientChargeDetailId)
                    WHERE pcd.BillQuoteFlag = ?BillQuoteFlag AND 
                            pcd.PatientBillQuoteId = ?PatientBillQuoteId AND 
                                PatDisc.PromotionalDiscountId > 0;";

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "?BillQuoteFlag", nBillQuoteflag },
                    { "?PatientBillQuoteId", nPatientBillQuoteId }
                };

            return Client.GetValue<int>(strSql, values) > 0;
        }

        /// <summary>
        /// Returns the item's own discounts followed by the bill-wide ones it does not skip, in one
        /// table. Rows are appended by ItemArray, so both queries must keep the same columns in the
        /// same order. HasDiscountAllBillQuote tells the two kinds apart. Each query must return at
        /// least one table for the Tables[0] lookups.
        /// </summary>
        public DataSet GetAll(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId)
        {
            DataSet dsResult = getByPatientChargeDetailId(nPatientChargeDetailId);
            DataSet dsGet = GetByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId);

            if (dsGet.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsGet.Tables[0].Rows)
                {
                    dsResult.Tables[0].Rows.Add(dr.ItemArray);
                }
            }

            return dsResult;
        }

        /// <summary>
        /// Lists the item-level discounts of every item on a bill, each with its charge detail id,
        /// the remapped scheme id and HasDiscountAllBillQuote false. The WHERE clause filters on
        /// PatientBillQuoteId only, so items match by id whatever their BillQuoteFlag.
        /// </summary>
        public DataTable GetAllByPatientBillId(int nPatientBillId)
        {
            string strSql = @"SELECT
                    pcd.patientchargedetailid,
                    CASE pd.DiscountSchemeId
                        WHEN 2 THEN 0
                        WHEN 4 THEN 1
                        ELSE 2
                    END AS DiscountSchemeId,
                    pd.DiscountValue, pd.DiscountReasonId, pd.DiscountNote, rd.Label,
                    pd.UserEntry, pd.PatientMembershipPlanId, pd.PromotionalDiscountId, pd.PatientDiscountId,
                    false AS HasDiscountAllBillQuote
                FROM patientchargedetail pcd
                    INNER JOIN patientdiscounts pd
                    ON pcd.patientchargedetailid = pd.patientchargedetailid
                    LEFT JOIN ReasonDiscount rd ON(rd.ReasonDiscountId = pd.DiscountReasonId)
                WHERE pcd.patientbillquoteid = ?PatientBillQuoteId;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?PatientBillQuoteId", nPatientBillId }
                };

            return Client.GetDataTable(strSql, values);
        }

        /// <summary>
        /// Lists the item-level discounts of one bill's items, ordered by charge detail. Each row
        /// has its reason label, empty when there is none, and the Amount it contributes. The flag
        /// is fixed to BillQuoteFlags.Bill. This remap differs from the other listings: 6 becomes
        /// 2, and any id other than 2, 4 or 6 becomes 1.
        /// </summary>
        public DataSet GetInvoiceItemsDiscountsByPatientBillId(int nPatientBillId)
        {
            // Amount uses the same pricing as CalculateTotalDiscountByPatientChargeDetailId,
            // without skips: TotalPrice 80 with scheme 2 and value 25 gives 20. Because of the
            // inner join, discounts stored with charge detail 0 do not appear.
            string sql = @"SELECT 
                            pd.PatientDiscountId, 
                            pd.PatientChargedetailId, 
                            CASE pd.DiscountSchemeId 
                                WHEN 2 THEN 0 
                                WHEN 4 THEN 1 
                                WHEN 6 THEN 2 
                                ELSE 1 
                            END AS DiscountSchemeId, 
                            pd.DiscountValue, 
                            pd.DiscountReasonId, 
                            pd.DiscountNote, 
                            pd.IntegrationId, 
                            pd.UserEntry, 
                            pd.PatientMembershipPlanId, 
                            pd.PromotionalDiscountId, 
                            IFNULL(rd.Label, '') AS Reason, 
                            CASE pd.DiscountSchemeId 
                                WHEN 2 THEN pcd.TotalPrice * DiscountValue / 100.0 
                                WHEN 4 THEN DiscountValue 
                                WHEN 6 THEN pcd.Quantity * DiscountValue 
                                ELSE DiscountValue 
                            END AS Amount 
                        FROM PatientDiscounts AS pd 
                        INNER JOIN PatientChargeDetail AS pcd ON(pcd.PatientChargeDetailId = pd.PatientChargeDetailId AND pcd.PatientBillQuoteId = ?PatientBillId AND pcd.BillQuoteFlag = ?BillFlag) 
                        LEFT JOIN ReasonDiscount AS rd ON(rd.ReasonDiscountId = pd.DiscountReasonId) 
                        ORDER BY pd.PatientChargeDetailId";

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "?PatientBillId", nPatientBillId },
                    { "?BillFlag", BillQuoteFlags.Bill }
                };

            return Client.GetDataSet(sql, values);
        }

        /// <summary>
        /// Deletes one discount row by key. Skip rows that reference it are not touched here.
        /// </summary>
        public void DeleteById(int nPatientDiscountId)
        {
            string strSql = "DELETE FROM PatientDiscounts WHERE PatientDiscountId = ?PatientDiscountId;";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientDiscountId", nPatientDiscountId }
            };

            Client.Execute(strSql, values);
        }

        /// <summary>
        /// Prices the discounts stored under one charge detail with the quantity and total price
        /// supplied. Scheme 2 is a percentage, scheme 6 is per unit, and anything else is a flat
        /// value. Example: total price 80 with a 10 percent and a flat 3 discount gives 11.00. With
        /// no rows the SUM is NULL and IFNULL yields 0.
        /// </summary>
        private double getDiscountByPatientChargeDetailId(int nPatientChargeDetailId, double dQuantity, double dTotalPrice)
        {
            string strSql = @"
                    SELECT 
                        IFNULL(SUM(IF(discountschemeid = 2, ?totalprice * discountvalue / 100.0, IF(discountschemeid = 6, ?quantity * discountvalue, discountvalue * 1.0))), 0) AS discount
                    FROM patientdiscounts
                    WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?patientchargedetailid", nPatientChargeDetailId },
                { "?quantity", dQuantity },
                { "?totalprice", dTotalPrice }
            };

            return Math.Round(Client.GetValue<double>(strSql, values), 2);
        }

        /// <summary>
        /// Prices the discounts stored under the bill or quote id and flag the same way.
        /// nTotalDiscount starts at 0 and is never changed, so the result is just the rounded query
        /// value.
        /// </summary>
        private double getDiscountByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, double dQuantity, double dTotalPrice)
        {
            double nTotalDiscount = 0;

            string strSql = @"
                    SELECT 
                        IFNULL(SUM(IF(discountschemeid = 2, ?totalprice * discountvalue / 100.0, IF(discountschemeid = 6, ?quantity * discountvalue, discountvalue * 1.0))), 0) AS discount
                    FROM patientdiscounts
                    WHERE patientbillquoteid = ?patientbillquoteid AND billquoteflag = ?billquoteflag;";

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?quantity", dQuantity },
                    { "?totalprice", dTotalPrice },
                    { "?billquoteflag", nBillQuoteFlag }
                };

            return Math.Round(nTotalDiscount + Client.GetValue<double>(strSql, values), 2);
        }

        /// <summary>
        /// Inserts a copy of one discount with PatientBillQuoteid and BillQuoteflag replaced and
        /// the item id kept. Integration and package ids are not copied. If the old id matches no
        /// row, nothing is inserted.
        /// </summary>
        private int copyByOldId(int nPatientBillQuoteId, int nBillQuoteFlag, int nOldPatientDiscountId)
        {
            string strSql = @"
                    INSERT INTO PatientDiscounts 
                        (PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, PatientBillQuoteid, BillQuoteflag, UserEntry, PatientMembershipPlanId, PromotionalDiscountId)
                    SELECT PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, ?PatientBillQuoteid, ?BillQuoteflag, UserEntry, PatientMembershipPlanId, PromotionalDiscountId
                    FROM PatientDiscounts
                    WHERE PatientDiscountId = ?OldPatientDiscountId;";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?PatientBillQuoteid", nPatientBillQuoteId },
                    { "?BillQuoteflag", nBillQuoteFlag },
                    { "?OldPatientDiscountId", nOldPatientDiscountId }
                };

            return Client.Execute(strSql, values);
        }

        /// <summary>
        /// Lists one charge detail's own discounts with their reason label and
        /// HasDiscountAllBillQuote false. The column list mirrors GetByPatientBillQuoteId, so
        /// GetAll can append rows by position.
        /// </summary>
        private DataSet getByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            string strSql = @"
                    SELECT 
                        CASE PatientDiscounts.DiscountSchemeId
                          WHEN 2 THEN 0
                          WHEN 4 THEN 1
                          ELSE 2
                        END AS DiscountSchemeId,
                        PatientDiscounts.DiscountValue, PatientDiscounts.DiscountReasonId, PatientDiscounts.DiscountNote, ReasonDiscount.Label, 
                        PatientDiscounts.UserEntry, PatientDiscounts.PatientMembershipPlanId, PatientDiscounts.PromotionalDiscountId, PatientDiscounts.PatientDiscountId,
                        false AS HasDiscountAllBillQuote
                    FROM PatientDiscounts 
                        LEFT JOIN ReasonDiscount ON(ReasonDiscount.ReasonDiscountId = PatientDiscounts.DiscountReasonId)
                    WHERE PatientDiscounts.patientchargedetailid = ?patientchargedetailid
                    ORDER BY DiscountSchemeId, DiscountValue;";

            Dictionary<string, object> values = new Dictionary<string, object>
                {
                    { "?patientchargedetailid", nPatientChargeDetailId }
                };

            return Client.GetDataSet(strSql, values);
        }

        /// <summary>
        /// Returns all columns of every row with this PatientChargeDetailId. The split methods read
        /// the package, integration and bill/quote columns from it.
        /// </summary>
        private DataTable GetAllByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            string strSql = @"SELECT * FROM PatientDiscounts WHERE PatientChargedetailId = ?PatientChargedetailId";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?PatientChargedetailId", nPatientChargeDetailId },
                };

            return Client.GetDataTable(strSql, values);
        }

        /// <summary>
        /// Runs GetForInvoiceItemReceived with bReceivedQuantityExceeded false and new bill 0. It
        /// returns the split between the received part and the remainder. In that mode
        /// dtNewInvoiceDiscounts never gets rows, and it is dropped here.
        /// </summary>
        public void GetForInvoiceItemPartialReceived(int nPatientBillId, int nPatientChargeDetailId, double dPriceEach, double dCurrentQuantity, double dReceivedQuantity, out double dPartialItemTotalDiscount, out DataTable dtPartialItemDiscounts, out List<int> lstPartialItemBillQuoteDiscountsToSkip, out double dOriginalItemNewTotalDiscount, out DataTable dtOriginalItemNewDiscounts, out List<int> lstOriginalItemNewBillQuoteDiscountsToSkip)
        {
            DataTable dtNewInvoiceDiscounts;
            Client.PatientDiscounts.GetForInvoiceItemReceived(nPatientBillId, nPatientChargeDetailId, dPriceEach, dCurrentQuantity, dReceivedQuantity, false, 0, out dtNewInvoiceDiscounts, out dPartialItemTotalDiscount, out dtPartialItemDiscounts, out lstPartialItemBillQuoteDiscountsToSkip, out dOriginalItemNewTotalDiscount, out dtOriginalItemNewDiscounts, out lstOriginalItemNewBillQuoteDiscountsToSkip);
        }
        /// <summary>
        /// Runs the same split with bReceivedQuantityExceeded true and nNewPatientBillId. The
        /// discounts for the received quantity come back as the new item's. The bill percent and
        /// per-unit discounts to recreate on the new bill come back in dtNewInvoiceDiscounts. The
        /// remainder outputs are discarded.
        /// </summary>
        public void GetForInvoiceItemExceededReceive(int nPatientBillId, int nPatientChargeDetailId, double dPriceEach, double dCurrentQuantity, double dReceivedQuantity, int nNewPatientBillId, out DataTable dtNewInvoiceDiscounts, out double dNewItemTotalDiscount, out DataTable dtNewItemDiscounts)
        {

            List<int> lstPartialItemBillQuoteDiscountsToSkip;
            double dOriginalItemNewTotalDiscount;
            DataTable dtOriginalItemNewDiscounts;
            List<int> lstOriginalItemNewBillQuoteDiscountsToSkip;
            Client.PatientDiscounts.GetForInvoiceItemReceived(nPatientBillId, nPatientChargeDetailId, dPriceEach, dCurrentQuantity, dReceivedQuantity, true, nNewPatientBillId, out dtNewInvoiceDiscounts, out dNewItemTotalDiscount, out dtNewItemDiscounts, out lstPartialItemBillQuoteDiscountsToSkip, out dOriginalItemNewTotalDiscount, out dtOriginalItemNewDiscounts, out lstOriginalItemNewBillQuoteDiscountsToSkip);
        }

        /// <summary>
        /// Splits one invoice item's discounts between the received quantity, the partial item, and
        /// what is left on the original item. Each side gets a total discount and a DataTable of
        /// discount rows shaped for Insert(int, DataTable). Item-level discounts are split first,
        /// then the bill discounts the item does not skip. Finally, every bill discount the item
        /// already skips is added to the partial item's skip list. Percent and per-unit values are
        /// kept on both sides, while flat amounts are divided per unit.
        /// </summary>
        public void GetForInvoiceItemReceived(int nPatientBillId, int nPatientChargeDetailId, double dPriceEach, double dCurrentQuantity, double dReceivedQuantity, bool bReceivedQuantityExceeded, int nNewPatientBillId, out DataTable dtNewInvoiceDiscounts, out double dPartialItemTotalDiscount, out DataTable dtPartialItemDiscounts, out List<int> lstPartialItemBillQuoteDiscountsToSkip, out double dOriginalItemNewTotalDiscount, out DataTable dtOriginalItemNewDiscounts, out List<int> lstOriginalItemNewBillQuoteDiscountsToSkip)
        {
            dtNewInvoiceDiscounts = new DataTable();
            dPartialItemTotalDiscount = 0;
            dtPartialItemDiscounts = new DataTable();
            lstPartialItemBillQuoteDiscountsToSkip = new List<int>();
            // The remainder quantity is the absolute difference, rounded to two places. Current 5
            // with received 2 gives 3; received 7 against 5 gives 2, the excess.
            double dOriginalItemNewQuantity = Math.Abs(Math.Round(dCurrentQuantity - dReceivedQuantity, 2));
            dOriginalItemNewTotalDiscount = 0;
            dtOriginalItemNewDiscounts = new DataTable();
            lstOriginalItemNewBillQuoteDiscountsToSkip = new List<int>();

            // Descuentos del item
            DataTable dtPatientDiscounts = GetAllByPatientChargeDetailId(nPatientChargeDetailId);
            if (dtPatientDiscounts != null && dtPatientDiscounts.Rows.Count > 0)
            {
                foreach (DataRow dtDiscountRow in dtPatientDiscounts.Rows)
                {
                    int nPatientDiscountId = Convert.ToInt32(dtDiscountRow["PatientDiscountId"]);
                    int nDiscountSchemeId = Convert.ToInt32(dtDiscountRow["DiscountSchemeId"]);
                    double dDiscountValue = Convert.ToDouble(dtDiscountRow["DiscountValue"]);
                    int nDiscountReasonId = Convert.ToInt32(dtDiscountRow["DiscountReasonId"]);
                    string strDiscountNote = Convert.ToString(dtDiscountRow["DiscountNote"]);
                    int nIntegrationId = Convert.ToInt32(dtDiscountRow["IntegrationId"]);
                    int nSalesPackageId = Convert.ToInt32(dtDiscountRow["SalesPackageId"]);
                    int nSalesPackageDetailId = Convert.ToInt32(dtDiscountRow["SalesPackageDetailId"]);
                    int nOldPatientBillQuoteId = Convert.ToInt32(dtDiscountRow["PatientBillQuoteId"]);
                    int nOldBillQuoteFlag = Convert.ToInt32(dtDiscountRow["BillQuoteFlag"]);
                    bool userEntry = Convert.ToBoolean(dtDiscountRow["UserEntry"]);
                    int nPatientMembershipPlanId = Convert.ToInt32(dtDiscountRow["PatientMembershipPlanId"]);
                    int nPromotionalDiscountId = Convert.ToInt32(dtDiscountRow["PromotionalDiscountId"]);

                    double dPartialItemDiscountValue = 0;
                    double dOriginalItemNewDiscountValue = 0;
                    // Rows with value 0 or below add nothing to either total and produce no output
                    // row.
                    if (dDiscountValue > 0)
                    {
                        if (nDiscountSchemeId == (int)PatientDiscountScheme.Percent)
                        {
                            // Agregar el valor del descuento al nuevo item
                            dPartialItemDiscountValue = dDiscountValue;
                            // Example: price each 50, received 2 and value 10 give 10.00 for the
                            // partial item. With a remainder of 3, the original gets 15.00.
                            dPartialItemTotalDiscount += Math.Round((dReceivedQuantity * dPriceEach) * (dDiscountValue * 1.0 / 100.0), 2);

                            // Modificar el porcentaje de descuento para el item original
                            dOriginalItemNewDiscountValue = dDiscountValue;
                            dOriginalItemNewTotalDiscount += Math.Round((dOriginalItemNewQuantity * dPriceEach) * (dDiscountValue * 1.0 / 100.0), 2);
                        }
                        else if (nDiscountSchemeId == (int)PatientDiscountScheme.Flat)
                        {
                            // Dividir el valor del descuento entre la cantidad total del item original para obtener el valor del descuento por cada uno de los items.
                            // Al obtener el valor redondeando, la suma de estos valores podría no ser igual al total del descuento.
                            double dDiscountAmountByItem = Math.Round(dDiscountValue / dCurrentQuantity, 2);

                            // Multiplicar el descuento por cada item por la cantidad recibida para poder tener el valor exacto del desceunto para el item nuevo.
                            dPartialItemDiscountValue = Math.Round(dReceivedQuantity * dDiscountAmountByItem, 2);
                            dPartialItemTotalDiscount += dPartialItemDiscountValue;

                            // El descuento para el item original será el resultado de la resta del descuento y el descuento calculado para el item nuevo.
                            dOriginalItemNewDiscountValue = Math.Round(dDiscountValue - dPartialItemDiscountValue, 2);
                            dOriginalItemNewTotalDiscount += dOriginalItemNewDiscountValue;
                        }
                        else if (nDiscountSchemeId == (int)PatientDiscountScheme.FlatEach)
                        {
                            // Agregar el valor del descuento al nuevo item
                            dPartialItemDiscountValue = dDiscountValue;
                            // Example: 4 a unit with received 2 gives 8.00 to the partial item. A
                            // remainder of 3 gives 12.00 to the original.
                            dPartialItemTotalDiscount += Math.Round(dReceivedQuantity * dDiscountValue, 2);

                            // Modificar el porcentaje de descuento para el item original
                            dOriginalItemNewDiscountValue = dDiscountValue;
                            dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewQuantity * dDiscountValue, 2);
                        }
                        else
                            throw new Exception("Discount type not supported");

                        // Unknown schemes have already thrown, so the cast lands on one of the
                        // three handled schemes. One row is added to each side even if that side's
                        // value is 0.
                        AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dPartialItemDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, nOldPatientBillQuoteId, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtPartialItemDiscounts);
                        AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dOriginalItemNewDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, nOldPatientBillQuoteId, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtOriginalItemNewDiscounts);
                    }
                }
            }

            // Descuentos del la factura
            DataTable dtPatientBillQuoteDiscounts = GetAllByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailId);
            // Percent and per-unit bill discounts only add to the two totals. When the excess
            // moves to a new bill, they also queue a full-value copy with nNewPatientBillId. A
            // flat bill discount is split per unit like an item-level one. Both parts become rows
            // with bill id 0, and its id goes on both skip lists, which the skip join in the total
            // query uses to count a discount as 0 for an item.
            if (dtPatientBillQuoteDiscounts != null && dtPatientBillQuoteDiscounts.Rows.Count > 0)
            {
                foreach (DataRow dtDiscountRow in dtPatientBillQuoteDiscounts.Rows)
                {
                    int nPatientDiscountId = Convert.ToInt32(dtDiscountRow["PatientDiscountId"]);
                    int nDiscountSchemeId = Convert.ToInt32(dtDiscountRow["DiscountSchemeId"]);
                    double dDiscountValue = Convert.ToDouble(dtDiscountRow["DiscountValue"]);
                    int nDiscountReasonId = Convert.ToInt32(dtDiscountRow["DiscountReasonId"]);
                    string strDiscountNote = Convert.ToString(dtDiscountRow["DiscountNote"]);
                    int nIntegrationId = Convert.ToInt32(dtDiscountRow["IntegrationId"]);
                    int nSalesPackageId = Convert.ToInt32(dtDiscountRow["SalesPackageId"]);
                    int nSalesPackageDetailId = Convert.ToInt32(dtDiscountRow["SalesPackageDetailId"]);
                    int nOldPatientBillQuoteId = Convert.ToInt32(dtDiscountRow["PatientBillQuoteId"]);
                    int nOldBillQuoteFlag = Convert.ToInt32(dtDiscountRow["BillQuoteFlag"]);
                    bool userEntry = Convert.ToBoolean(dtDiscountRow["UserEntry"]);
                    int nPatientMembershipPlanId = Convert.ToInt32(dtDiscountRow["PatientMembershipPlanId"]);
                    int nPromotionalDiscountId = Convert.ToInt32(dtDiscountRow["PromotionalDiscountId"]);

                    if (dDiscountValue > 0)
                    {
                        if (nDiscountSchemeId == (int)PatientDiscountScheme.Percent)
                        {
                            // Descuento total para la factura
                            // Agregar el valor del descuento al nuevo item
                            // Se obtienen todos los descuentos de la factura aunque estos hayan sido salteados.
                            dPartialItemTotalDiscount += Math.Round((dReceivedQuantity * dPriceEach) * (dDiscountValue * 1.0 / 100.0), 2);

                            // Modificar el porcentaje de descuento para el item original
                            dOriginalItemNewTotalDiscount += Math.Round((dOriginalItemNewQuantity * dPriceEach) * (dDiscountValue * 1.0 / 100.0), 2);

                            // The copy keeps the full percentage and the original flag. Only the
                            // bill id changes, to nNewPatientBillId.
                            if (bReceivedQuantityExceeded)
                            {
                                // Se agregan los descuentos de la factura que se tienen que crear de nuevo para la nueva factura generada por el excedente del recibido contra la cantidad del item.
                                // Se obtienen todos los descuentos de la factura aunque estos hayan sido salteados.
                                AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, nNewPatientBillId, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtNewInvoiceDiscounts);
                            }
                        }
                        else if (nDiscountSchemeId == (int)PatientDiscountScheme.Flat)
                        {
                            // Dividir el valor del descuento entre la cantidad total del item original para obtener el valor del descuento por cada uno de los items.
                            // Al obtener el valor redondeando, la suma de estos valores podría no ser igual al total del descuento.
                            double dDiscountAmountByItem = Math.Round(dDiscountValue / dCurrentQuantity, 2);

                            // Multiplicar el descuento por cada item por la cantidad recibida para poder tener el valor exacto del desceunto para el item nuevo.
                            double dPartialItemDiscountValue = Math.Round(dReceivedQuantity * dDiscountAmountByItem, 2);

                            // Descuento total para la factura
                            // Agregar el valor del descuento al nuevo item
                            dPartialItemTotalDiscount += dPartialItemDiscountValue;

                            // Se marca el descuento para que sea salteado y no sea validado.
                            lstPartialItemBillQuoteDiscountsToSkip.Add(nPatientDiscountId);

                            // Se agrega el descuento a la lista de descuentos que serán insertados para el item nuevo generado por la recepción parcial del item original.
                            // El id de factura será 0 porque aún no se crea la factura. Se asigna hasta cuando la factura se guarda.
                            // 0 = nPatientBillQuoteId
                            AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dPartialItemDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, 0, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtPartialItemDiscounts);

                            // Otener el descuento para el item original.
                            double dOriginalItemNewDiscountValue = Math.Round(dDiscountValue - dPartialItemDiscountValue, 2);

                            // Modificar el porcentaje de descuento para el item original
                            dOriginalItemNewTotalDiscount += dOriginalItemNewDiscountValue;

                            // Se marca el descuento para que sea salteado y no sea validado.
                            lstOriginalItemNewBillQuoteDiscountsToSkip.Add(nPatientDiscountId);

                            // Se agrega el descuento a la lista de descuentos que serán insertados para el item que paso de manera parcial la recepción.
                            // 0 = nPatientBillQuoteId
                            AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dOriginalItemNewDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, 0, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtOriginalItemNewDiscounts);
                        }
                        else if (nDiscountSchemeId == (int)PatientDiscountScheme.FlatEach)
                        {
                            // Example: 2 a unit with received 3 adds 6.00 to the partial total. A
                            // remainder of 1 adds 2.00 to the original total.
                            dPartialItemTotalDiscount += Math.Round(dReceivedQuantity * dDiscountValue, 2);
                            dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewQuantity * dDiscountValue, 2);

                            if (bReceivedQuantityExceeded)
                            {
                                AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, dDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, nNewPatientBillId, nOldBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtNewInvoiceDiscounts);
                            }
                        }
                        else
                            throw new Exception("Discount type not supported");
                    }
                }
            }

            // Se obtienen todos los descuentos de la factura que al recibir el item de manera parcial hayan sido salteados para el item.
            // Esto es para que para el item original al que se le saco unidades para hacer la recepción parcia esos descuentos no sean validados que no sean mayores al total del item.
            // Para el item parcial recibido solo se mandaran los descuentos que le corresponden, estos son los descuentos especificos para el.
            DataTable dtSkippedPatientBillQuoteDiscounts = Client.PatientChargeDetailSkipPatientDiscounts.GetByPatientChargeDetailId(nPatientChargeDetailId);
            // These skipped discounts were left out of the loop above, because that query excludes
            // them. None of them is already in the list. Only the partial item's list receives
            // them.
            if (dtSkippedPatientBillQuoteDiscounts != null && dtSkippedPatientBillQuoteDiscounts.Rows.Count > 0)
            {
                foreach (DataRow dtDiscountRow in dtSkippedPatientBillQuoteDiscounts.Rows)
                {
                    // Se obtienen el id del descuento.
                    int nPatientDiscountId = Convert.ToInt32(dtDiscountRow["PatientDiscountId"]);

                    // Se agrega el descuento a la lista.
                    lstPartialItemBillQuoteDiscountsToSkip.Add(nPatientDiscountId);
                }
            }
        }
        /// <summary>
        /// Appends one discount as a row whose columns match what Insert(int, DataTable) reads,
        /// converting the scheme back to a discount type. A table with no columns yet is replaced
        /// by an empty clone of the new row's table, which is why it is passed by ref. Later calls
        /// reuse that schema. An unsupported scheme throws in GetDiscountTypeByDiscountSchemeId
        /// before anything is added.
        /// </summary>
        private void AddPatientDiscountValuesAsDataRowToDataTable(PatientDiscountScheme eDiscountScheme, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, int nIntegrationId, int nSalesPackageId, int nSalesPackageDetailId, int nPatientBillQuoteId, int nBillQuoteFlag, bool bUserEntry, int nPatientMembershipPlanId, int nPromotionalDiscountId, ref DataTable dataTable)
        {
            DataRow dataRow = new { DiscountType = GetDiscountTypeByDiscountSchemeId(eDiscountScheme), DiscountValue = dDiscountValue, DiscountReasonId = nDiscountReasonId, DiscountNote = strDiscountNote, IntegrationId = nIntegrationId, SalesPackageId = nSalesPackageId, SalesPackageDetailId = nSalesPackageDetailId, PatientBillQuoteId = nPatientBillQuoteId, BillQuoteFlag = nBillQuoteFlag, UserEntry = bUserEntry, PatientMembershipPlanId = nPatientMembershipPlanId, PromotionalDiscountId = nPromotionalDiscountId }.ToDataRow();

            // Se valida que el data table tenga las columnas. En caso de no tenerlas se clona el datrow para copiar las columnas.
            if (dataTable.Columns.Count <= 0)
            {
                dataTable = dataRow.Table.Clone();
            }

            // Se agrega la fila con los datos.
            dataTable.ImportRow(dataRow);
        }

        /// <summary>
        /// Reverses the type-to-scheme switch in Insert, InsertFromBill and Update. Any other
        /// scheme throws instead of passing through.
        /// </summary>
        private int GetDiscountTypeByDiscountSchemeId(PatientDiscountScheme eDiscountScheme)
        {
            if (eDiscountScheme == PatientDiscountScheme.Flat)
                return (int)PatientDiscountType.Amount;
            else if (eDiscountScheme == PatientDiscountScheme.Percent)
                return (int)PatientDiscountType.Percent;
            else if (eDiscountScheme == PatientDiscountScheme.FlatEach)
                return (int)PatientDiscountType.PerItem;

            throw new Exception("Discount type not supported.");
        }

        /// <summary>
        /// Rebuilds the original item's discounts after a partial receipt is undone, with the
        /// partial quantity folded back into dOriginalItemNewQuantity. Percent and per-unit item
        /// discounts keep their values. Flat ones are paired by position with the partial item's
        /// flat discounts, and each pair is summed. Bill discounts the original item does not skip
        /// are then added to the total. Skip links that should go are returned as ids in
        /// lstOriginalItemSkippedDiscountsToDelete, not deleted here.
        /// </summary>
        public void GetForInvoiceItemUndoPartialReceive(int nPatientBillId, int nPartialPatientChargeDetailId, int nOriginalPatientChargeDetailId, double dOriginalItemNewQuantity, double dPriceEach, out double dOriginalItemNewTotalDiscount, out DataTable dtOriginalItemNewDiscounts, out List<int> lstOriginalItemSkippedDiscountsToDelete)
        {
            // This rounds to cents, and every percent calculation below uses that value.
            double dOriginalItemNewSubTotal = Math.Round(dOriginalItemNewQuantity * dPriceEach, 2);

            dOriginalItemNewTotalDiscount = 0;
            dtOriginalItemNewDiscounts = new DataTable();
            lstOriginalItemSkippedDiscountsToDelete = new List<int>();

            // Se obtienen todos los descuentos del item original.
            DataTable dtOriginalItemAllDiscounts = GetAllByPatientChargeDetailId(nOriginalPatientChargeDetailId);

            // Se obtienen los descuentos del item original para formar uno base.
            DataTable dtPartialItemDiscounts = GetAllByPatientChargeDetailId(nPartialPatientChargeDetailId);

            // Se obtienen todos los descuentos de la factura
            DataTable dtBillDiscounts = GetAllByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

            // Se obtienen los descuentos del item original.
            int nDiscountedPartialItemIncrement = 0;
            // nDiscountedPartialItemIncrement counts the flat discounts seen so far here. The k-th
            // flat discount of the original pairs with the k-th flat discount of the partial item.
            // The pairing relies on both tables listing their flat discounts in corresponding
            // order.
            for (int i = 0; i < dtOriginalItemAllDiscounts.Rows.Count; i++)
            {
                DataRow drOriginalDiscount = dtOriginalItemAllDiscounts.Rows[i];

                int nPatientDiscountId = Convert.ToInt32(drOriginalDiscount["PatientDiscountId"]);
                int nDiscountSchemeId = Convert.ToInt32(drOriginalDiscount["DiscountSchemeId"]);
                double nDiscountValue = Convert.ToDouble(drOriginalDiscount["DiscountValue"]);
                int nDiscountReasonId = Convert.ToInt32(drOriginalDiscount["DiscountReasonId"]);
                string strDiscountNote = Convert.ToString(drOriginalDiscount["DiscountNote"]);
                int nIntegrationId = Convert.ToInt32(drOriginalDiscount["IntegrationId"]);
                int nSalesPackageId = Convert.ToInt32(drOriginalDiscount["SalesPackageId"]);
                int nSalesPackageDetailId = Convert.ToInt32(drOriginalDiscount["SalesPackageDetailId"]);
                int nPatientBillQuoteId = Convert.ToInt32(drOriginalDiscount["PatientBillQuoteId"]);
                int nBillQuoteFlag = Convert.ToInt32(drOriginalDiscount["BillQuoteFlag"]);
                bool userEntry = Convert.ToBoolean(drOriginalDiscount["UserEntry"]);
                int nPatientMembershipPlanId = Convert.ToInt32(drOriginalDiscount["PatientMembershipPlanId"]);
                int nPromotionalDiscountId = Convert.ToInt32(drOriginalDiscount["PromotionalDiscountId"]);

                // Discounts with value 0 or below are dropped from the rebuilt list and add
                // nothing to the total.
                if (nDiscountValue > 0)
                {
                    double nOriginalItemNewDiscountValue = 0;

                    if (nDiscountSchemeId == (int)PatientDiscountScheme.Percent)
                    {
                        // Si el descuento es de porcentaje entonces el item original solo va a aumentar la cantidad con la que había empezado, por lo que el descuento se mantiene.
                        nOriginalItemNewDiscountValue = nDiscountValue;

                        // Calcular el nuevo descuento con el nuevo sub total.
                        dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewSubTotal * (nDiscountValue * 1.0 / 100.0), 2);
                    }
                    else if (nDiscountSchemeId == (int)PatientDiscountScheme.Flat)
                    {
                        // Se le aumenta el valor del descuento con el que había quedado el item parcial.
                        nDiscountedPartialItemIncrement++;
                        // If the partial item has fewer flat discounts, this one keeps its own
                        // value. Example: a 1st flat of 6.67 here and a 1st flat of 3.33 on the
                        // partial item sum to 10.00.
                        nOriginalItemNewDiscountValue = nDiscountValue;

                        // Se valida si el item parcial obtuvo su descuento, para sumarle ese mismo descuento al item original.
                        bool bOriginalItemPatientDiscountIsNowPartial = false;
                        int nPartialItemPatientDiscountCurrentIncrement = 0;
                        for (int j = 0; j < dtPartialItemDiscounts.Rows.Count; j++)
                        {
                            // Only the partial item's flat discounts advance the position counter.
                            // Its percent and per-unit rows are passed over.
                            if (Convert.ToInt32(dtPartialItemDiscounts.Rows[j]["DiscountSchemeId"]) == (int)PatientDiscountScheme.Flat)
                            {
                                nPartialItemPatientDiscountCurrentIncrement++;

                                if (nDiscountedPartialItemIncrement == nPartialItemPatientDiscountCurrentIncrement)
                                {
                                    nOriginalItemNewDiscountValue = Math.Round(nDiscountValue + Convert.ToDouble(dtPartialItemDiscounts.Rows[j]["DiscountValue"]), 2);

                                    // Se necesita saber si este descuento salteado debe ser validado.
                                    // Se valida que este descuento pueda ser validado.
                                    for (int k = 0; k < dtBillDiscounts.Rows.Count; k++)
                                    {
                                        int nPatientBillQuoteDiscountSchemeId = Convert.ToInt32(dtBillDiscounts.Rows[k]["DiscountSchemeId"]);
                                        double nPatientBillQuoteDiscountValue = Convert.ToDouble(dtBillDiscounts.Rows[k]["DiscountValue"]);

                                        // The bill discount is matched by exact equality of the
                                        // two rounded doubles. Because of the break below, only
                                        // the first flat bill discount with that value is
                                        // examined, whether it turns out skipped or not.
                                        if (nPatientBillQuoteDiscountSchemeId == (int)PatientDiscountScheme.Flat && nPatientBillQuoteDiscountValue == nOriginalItemNewDiscountValue)
                                        {
                                            int nPatientBillQuoteDiscountId = Convert.ToInt32(dtBillDiscounts.Rows[k]["PatientDiscountId"]);

                                            // Se valida que este descuento haya sido salteado por el item parcial y este mismo.
                                            if (Client.PatientChargeDetailSkipPatientDiscounts.IsSkipped(nOriginalPatientChargeDetailId, nPatientBillQuoteDiscountId) && Client.PatientChargeDetailSkipPatientDiscounts.IsSkipped(nPartialPatientChargeDetailId, nPatientBillQuoteDiscountId))
                                            {
                                                // Se obtiene el id de la relacion de el cargo y el descuento que será borrada.
                                                int nPatientChargeDetailSkipPatientDiscountId = Client.PatientChargeDetailSkipPatientDiscounts.GetId(nOriginalPatientChargeDetailId, nPatientBillQuoteDiscountId);

                                                lstOriginalItemSkippedDiscountsToDelete.Add(nPatientChargeDetailSkipPatientDiscountId);

                                                bOriginalItemPatientDiscountIsNowPartial = true;
                                            }

                                            break;
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                        // Agregar el valor del descuento total del original.
                        dOriginalItemNewTotalDiscount += nOriginalItemNewDiscountValue;

                        // Continuing only leaves out the item-level row; the amount is already in
                        // the total. The bill loop below will not add the bill discount again,
                        // because its skip link still exists at that point.
                        if (bOriginalItemPatientDiscountIsNowPartial)
                            continue;
                    }
                    else if (nDiscountSchemeId == (int)PatientDiscountScheme.FlatEach)
                    {
                        // Si el descuento es por item entonces el item original solo va a aumentar la cantidad con la que había empezado, por lo que el valor del descuento se mantiene.
                        nOriginalItemNewDiscountValue = nDiscountValue;

                        // Calcular el nuevo descuento con la nueva cantidad.
                        dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewQuantity * nDiscountValue, 2);
                    }
                    else
                        throw new Exception("Discount type not supported");

                    // Rebuilt rows keep the original discount's bill/quote id and flag, unlike the
                    // receive split, which writes 0 for flat bill shares.
                    AddPatientDiscountValuesAsDataRowToDataTable((PatientDiscountScheme)nDiscountSchemeId, nOriginalItemNewDiscountValue, nDiscountReasonId, strDiscountNote, nIntegrationId, nSalesPackageId, nSalesPackageDetailId, nPatientBillQuoteId, nBillQuoteFlag, userEntry, nPatientMembershipPlanId, nPromotionalDiscountId, ref dtOriginalItemNewDiscounts);
                }
            }

            // Se obtienen todos los descuentos de la factura donde el item será de nuevo actualizado.
            for (int i = 0; i < dtBillDiscounts.Rows.Count; i++)
            {
                // Each bill discount the original item does not skip adds its priced value to the
                // total, using the rounded subtotal and the new quantity. No row is added to
                // dtOriginalItemNewDiscounts for it.
                DataRow drPatientBillQuoteDiscount = dtBillDiscounts.Rows[i];
                int nPatientBillQuoteDiscountId = Convert.ToInt32(drPatientBillQuoteDiscount["PatientDiscountId"]);
                int nPatientBillQuoteDiscountSchemeId = Convert.ToInt32(drPatientBillQuoteDiscount["DiscountSchemeId"]);
                double nPatientBillQuoteDiscountValue = Convert.ToDouble(drPatientBillQuoteDiscount["DiscountValue"]);

                // Se valida que el item no tenga este descuento salteado.
                // Un item se salta un descuento o por que el mismo item tiene un descuento igual o por que el item parcial tiene o tenia el mismo descuento.
                // En este caso el descuento es tomado como para el item original por lo que se agrega de nuevo el valor de el descuento al nuevo calculo del item.
                if (!Client.PatientChargeDetailSkipPatientDiscounts.IsSkipped(nOriginalPatientChargeDetailId, nPatientBillQuoteDiscountId))
                {
                    // Example: a new subtotal of 150 with a 10 percent bill discount adds 15.00. A
                    // per-unit 2 on quantity 3 adds 6.00.
                    if (nPatientBillQuoteDiscountSchemeId == (int)PatientDiscountScheme.Percent)
                    {
                        dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewSubTotal * (nPatientBillQuoteDiscountValue * 1.0 / 100.0), 2);
                    }
                    else if (nPatientBillQuoteDiscountSchemeId == (int)PatientDiscountScheme.Flat)
                    {
                        // An amount discount counts in full, whatever the quantity. The quantity
                        // is used only by the percent and per-item schemes, the price only by percent.
                        dOriginalItemNewTotalDiscount += nPatientBillQuoteDiscountValue;
                    }
                    else if (nPatientBillQuoteDiscountSchemeId == (int)PatientDiscountScheme.FlatEach)
                    {
                        dOriginalItemNewTotalDiscount += Math.Round(dOriginalItemNewQuantity * nPatientBillQuoteDiscountValue, 2);
                    }
                    else
                        throw new Exception("Discount type not supported");
                }
            }
        }

        /// <summary>
        /// True only when the discount has PatientBillQuoteId 0 and belongs to the given charge
        /// detail, and that item lies on the given bill or quote with the given flag.
        /// </summary>
        public bool Exists(int nPatientDiscountId, int nPatientChargeDetailId, int nPatientBillQuoteId, int nPatientBillQuoteFlag)
        {
            string sql = @"SELECT pd.PatientDiscountId 
                        FROM PatientDiscounts AS pd 
                        INNER JOIN PatientChargeDetail AS pcd ON(pcd.PatientChargeDetailId = pd.PatientChargeDetailId AND pcd.PatientBillQuoteId = ?PatientBillQuoteId AND pcd.BillQuoteFlag = ?BillQuoteFlag) 
                        WHERE pd.PatientDiscountId = ?PatientDiscountId AND pd.PatientChargeDetailId = ?PatientChargeDetailId AND pd.PatientBillQuoteId = 0";

            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PatientDiscountId", nPatientDiscountId },
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nPatientBillQuoteFlag },
            };

            return Client.GetValue<int>(sql, values) > 0;
        }


        /// <summary>
        /// Overwrites every editable column of one discount by id, with the same type-to-scheme
        /// mapping as Insert. Callers pass current values for any field they keep.
        /// PatientChargeDetailId is not in the SET list, so an update never moves a discount to
        /// another item.
        /// </summary>
        public void Update(int nPatientDiscountId, int nDiscountType, double dDiscountValue, int nDiscountReasonId, string strDiscountNote, bool userEntry, int nPatientMembershipPlanId, int nPromotionalDiscountId, int nPatientBillQuoteId, int nBillQuoteFlag, int nIntegrationId, int nSalesPackageId, int nSalesPackageDetailId)
        {
            switch (nDiscountType)
            {
                case (int)PatientDiscountType.Amount: nDiscountType = (int)PatientDiscountScheme.Flat; break;
                case (int)PatientDiscountType.Percent: nDiscountType = (int)PatientDiscountScheme.Percent; break;
                case (int)PatientDiscountType.PerItem: nDiscountType = (int)PatientDiscountScheme.FlatEach; break;
            }

            string strSql = @"UPDATE PatientDiscounts SET 
                            DiscountSchemeId = ?discounttype, 
                            DiscountValue = ?discountvalue, 
                            DiscountReasonId = ?discountreasonid, 
                            DiscountNote = ?discountnote, 
                            UserEntry = ?userentry, 
                            PatientMembershipPlanId = ?PatientMembershipPlanId, 
                            PromotionalDiscountId = ?PromotionalDiscountId, 
                            PatientBillQuoteid = ?patientbillquoteid, 
                            BillQuoteflag = ?billquoteflag, 
                            IntegrationId = ?IntegrationId, 
                            SalesPackageId = ?SalesPackageId, 
                            SalesPackageDetailId = ?SalesPackageDetailId
                        WHERE PatientDiscountId = ?PatientDiscountId";

            Dictionary<string, object> values = new Dictionary<string, object>()
                {
                    { "?discounttype", nDiscountType },
                    { "?discountvalue", dDiscountValue },
                    { "?discountreasonid", nDiscountReasonId },
                    { "?discountnote", strDiscountNote },
                    { "?userentry", userEntry },
                    { "?PatientMembershipPlanId", nPatientMembershipPlanId },
                    { "?PromotionalDiscountId", nPromotionalDiscountId },
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag },
                    { "?IntegrationId", nIntegrationId },
                    { "?SalesPackageId", nSalesPackageId },
                    { "?SalesPackageDetailId", nSalesPackageDetailId },
                    { "?PatientDiscountId", nPatientDiscountId },
                };

            Client.Execute(strSql, values);
        }
    }
}
