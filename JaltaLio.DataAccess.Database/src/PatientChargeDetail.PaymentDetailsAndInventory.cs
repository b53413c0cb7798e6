/*
 * Maintains patient charge-detail rows, which are the line items of a bill or a quote. It rewrites
 * a quote line's costs and taxes, reads charge lines alongside a chosen payment for list views,
 * and records unearned income. It also adds gift-card and sales-package lines and moves inventory
 * for product lines and refunds. Most methods build SQL with "?name" placeholders and a parameter
 * Dictionary for Client.Execute, GetDataSet, GetDataTable or GetList; the rest delegate to sibling
 * objects on Client. Writers usually change the rows first and then call Calculate on the owning
 * bill or quote, so its totals are computed from the new values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// This code is a complete replacement of the UpdateQuoteCostsById in SP [?schema].usp_updatequotecostsbyid
        /// </summary>
        public void UpdateQuoteCostsById(int nPatientChargeDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            // The stored row is read before anything is written, so the old PriceEach and
            // TotalDiscount can be passed to the dependent recalculation as the current values
            // alongside the new totals.
            var detail = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);
            int nPatientBillQuoteId = Convert.ToInt32(detail["PatientBillQuoteId"]);
            int nChargeTypeId = Convert.ToInt32(detail["ChargeTypeId"]);
            double dPriceEach = Convert.ToDouble(detail["PriceEach"]);
            double dTotalDiscountCurr = Convert.ToDouble(detail["TotalDiscount"]);
            bool bUserEntry = Convert.ToBoolean(detail["UserEntry"]);

            //Calculate total of the items that are not managed manually. Example: The anesthesia cost will depends in the surgery cost.
            if (nChargeTypeId == ChargeTypes.ORFee)
            {
                // Only OR fee and anesthesia lines trigger this bill-quote-wide cost update; the
                // two branches differ only in the charge type passed, and every other charge type
                // skips straight to the row update.
                Client.PatientChargeDetail.UpdateCostsByPatientBillQuoteId(nPatientBillQuoteId, BillQuoteFlags.Quote, ChargeTypes.ORFee, bUserEntry, dTotalPrice, dTotalDiscount, dPriceEach, dTotalDiscountCurr);
            }
            else if (nChargeTypeId == ChargeTypes.Anesthesia)
            {
                Client.PatientChargeDetail.UpdateCostsByPatientBillQuoteId(nPatientBillQuoteId, BillQuoteFlags.Quote, ChargeTypes.Anesthesia, bUserEntry, dTotalPrice, dTotalDiscount, dPriceEach, dTotalDiscountCurr);
            }

            //Update the charge detail
            string query = @"
                UPDATE PatientChargeDetail SET
                    Quantity = ?qty, 
                    PriceEach = ?priceeach, 
                    TotalPrice = ?totalprice, 
                    TotalDiscount = ?totaldiscount, 
                    TotalAmount = ?totalamount, 
                    tax1 = ?tax1,
                    tax2 = ?tax2
                WHERE patientchargedetailid = ?patientchargedetailid;";

            // Quantity is forced to 1 and PriceEach is set to the whole total, so the line becomes
            // one unit carrying the full amount; e.g. a total price of 450 is stored as qty 1,
            // price each 450. TotalAmount comes from dTotalFee as given and is not derived from
            // price minus discount here.
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                {"?qty", 1},
                {"?priceeach", dTotalPrice },
                {"?totalprice", dTotalPrice },
                {"?totaldiscount",  dTotalDiscount},
                {"?totalamount",  dTotalFee},
                {"?tax1",  bTax1},
                {"?tax2",  bTax2},
                {"?patientchargedetailid", nPatientChargeDetailId}
            };

            // The row must be written before the discount rows and the quote Calculate below, so
            // that the recalculation reads the new price, discount and tax flags.
            Client.Execute(query, dic);

            //Update the charge detail related discounts.
            Client.PatientDiscounts.Insert(nPatientChargeDetailId, dtDiscounts);
            // Both the discount table and the list of bill-quote discounts to skip are stored
            // against this charge detail id after the row update.
            Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, lstBillQuoteDiscountsToSkip);

            //Recalculate bill quote
            Client.PatientQuotes.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// This code is a complete replacement of the UpdateQuoteTaxesByPatientBillQuoteId in SP [?schema].usp_updatequotetaxesbypatientbillquoteid
        /// </summary>
        public void UpdateQuoteTaxesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, bool resetProcedureTaxes, bool resetProductTaxes, bool resetRecoveryTaxes)
        {
            // Resetting runs only when at least one category flag is set; with all three false,
            // the existing tax settings are kept but tax types and amounts are still refreshed.
            if (resetProcedureTaxes || resetProductTaxes || resetRecoveryTaxes)
            {
                resetQuoteTaxesByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, resetProcedureTaxes, resetProductTaxes, resetRecoveryTaxes);
            }

            // The order matters: tax types are assigned first and the tax amounts are computed
            // afterwards from those types.
            updateQuoteTaxTypesByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);
            updateTaxAmountsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag);
        }

        /// <summary>
        /// Returns one row per charge line of the bill or quote with a positive total price,
        /// ordered by charge type and then id. The LEFT JOINs keep lines with no detail for the
        /// given payment or nothing paid, and show them as 0. The FORMAT(...,2) columns come back
        /// as formatted strings. totalpaidoriginal stays numeric: the total paid minus this
        /// payment's part, e.g. 300 paid in all with 100 from this payment gives 200.
        /// </summary>
        public DataSet GetPaymentDetailsForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            string query = @"
                SELECT 
                    patientchargedetail.patientchargedetailid,
                    patientchargedetail.ProcCode, 
                    patientchargedetail.description, 
                    TRIM(CONCAT(Modifier1, ' ', Modifier2, ' ', Modifier3, ' ', Modifier4)) AS modifiers,
                    FORMAT(patientchargedetail.totalprice, 2) AS totalprice,
                    FORMAT(IFNULL(patientbillpaymentdetail.allowed, 0), 2) AS Allowed, 
                    FORMAT(IFNULL(patientbillpaymentdetail.payment, 0), 2) AS Payment, 
                    FORMAT(IFNULL(patientbillpaymentdetail.adjustoff, 0), 2) AS AdjustOff, 
                    FORMAT(IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0), 2) AS TotalPaid, 
                    FORMAT((patientchargedetail.totalprice - IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0)), 2) AS remaining,
                    (IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0) - IFNULL(patientbillpaymentdetail.payment, 0)) AS totalpaidoriginal
                FROM patientchargedetail
                    LEFT JOIN patientbillpaymentdetail 
                        ON(patientchargedetail.patientchargedetailid = patientbillpaymentdetail.patientchargedetailid
                            AND patientbillpaymentdetail.PatientBillPaymentId = ?PaymentId)
                    LEFT JOIN vpatientchargedetailtotalpaid
                        ON(patientchargedetail.patientchargedetailid = vpatientchargedetailtotalpaid.patientchargedetailid)
                WHERE patientchargedetail.patientbillquoteid = ?PatientBillID
                    AND patientchargedetail.billquoteflag = ?BillQuoteFlag
                    AND patientchargedetail.totalprice > 0
                ORDER BY chargetypeid, patientchargedetailid;";

            // The bill id, flag and payment id are bound by name to the placeholders in the query
            // above.
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                {"?PatientBillID", nPatientBillQuoteId},
                {"?BillQuoteFlag", nBillQuoteFlag},
                {"?PaymentID", nPatientBillPaymentId}
            };

            return Client.GetDataSet(query, dic);
        }

        /// <summary>
        /// Variant for a second list view. It returns the start date as mm/dd/yyyy text and a
        /// description from the descriptions view, empty when there is none. Quantity, TotalPrice
        /// and Payment stay numeric rather than formatted. Row filtering and ordering match
        /// GetPaymentDetailsForListView.
        /// </summary>
        public DataSet GetPaymentDetails2ForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            string query = @"
                SELECT
                    PatientChargeDetail.PatientChargeDetailId,
                    DATE_FORMAT(patientchargedetail.StartDate,'%m/%d/%Y') AS StartDate,
                    IFNULL(vpatientchargedetaildescriptions.description, '') AS Description,
                    TRIM(CONCAT(Modifier1, ' ', Modifier2, ' ', Modifier3, ' ', Modifier4)) AS modifiers,
                    PatientChargeDetail.Quantity,
                    PatientChargeDetail.TotalPrice, 
                    IFNULL(PatientBillPaymentDetail.Payment, 0) AS Payment
                FROM PatientChargeDetail
                    LEFT JOIN vpatientchargedetaildescriptions
                            ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                    LEFT JOIN PatientBillPaymentDetail
                        ON(PatientChargeDetail.PatientChargeDetailId = PatientBillPaymentDetail.PatientChargeDetailId
                            AND PatientBillPaymentDetail.PatientBillPaymentId = ?PaymentId)
                WHERE PatientChargeDetail.PatientBillQuoteId = ?PatientBillId
                    AND PatientChargeDetail.BillQuoteFlag = ?BillQuoteFlag
                    AND PatientChargeDetail.TotalPrice > 0
                ORDER BY
                    ChargeTypeId, PatientChargeDetailId;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                {"?PatientBillId", nPatientBillQuoteId},
                {"?BillQuoteFlag", nBillQuoteFlag},
                {"?PaymentId", nPatientBillPaymentId}
            };

            return Client.GetDataSet(query, dic);
        }

        /// <summary>
        /// Computes how much of the amounts paid on one charge line exceeds the line's TotalAmount,
        /// and writes that excess for the given payment. dPayment is the part of TotalPaid that
        /// comes from this payment.
        /// </summary>
        public void UpdatePaymentDetailUnearnedIncome(int nPatientBillQuoteId, int nPatientChargeDetailId, int nPatientBillPaymentId, double dPayment)
        {
            //Chk for unearned income -------------------------------------------------------
            double dPaidAmt = 0.0;
            double dTotalAmt = 0.0;
            double dUnearnedAmt = 0.0;

            string querySQL = @"
                SELECT pcd.TotalAmount, vista.totalpaid 
                FROM patientchargedetail as pcd 
                    INNER JOIN vpatientchargedetailtotalpaid as vista ON pcd.patientchargedetailid = vista.patientchargedetailid 
                WHERE pcd.patientchargedetailid = ?nPatientChargeDetailId";

            var dicParams = new Dictionary<string, object>
            {
                { "?nPatientChargeDetailId", nPatientChargeDetailId }
            };

            // The INNER JOIN needs a row in the total-paid view. When nothing comes back, both
            // amounts stay 0, no unearned amount arises and nothing is written.
            var row = Client.GetDataRow(querySQL, dicParams);

            if (row != null)
            {
                dTotalAmt = Convert.ToDouble(row["Totalamount"]);
                dPaidAmt = Convert.ToDouble(row["TotalPaid"]);
            }

            // Example with TotalAmount 100 and TotalPaid 130. A payment of 50 leaves 80 without
            // it, which is under 100, so only the excess of 30 is unearned. A payment of 20 leaves
            // 110, already over 100, so the whole 20 is unearned.
            if (dPaidAmt > dTotalAmt)
            {
                if (dPaidAmt - dPayment < dTotalAmt)
                {
                    dUnearnedAmt = dPaidAmt - dTotalAmt; // amount will be > 0 
                }
                else
                {
                    dUnearnedAmt = dPayment; // dTotal is already not zero in this case, can create zero payment 
                }
            }

            //If (unearned amount <=0) nothing
            if (dUnearnedAmt > 0)
            {
                // Only a positive unearned amount is written; when paid does not exceed the total,
                // the payment detail is left untouched.
                Client.PatientBillPaymentDetail.Update(nPatientBillQuoteId, nPatientBillPaymentId, nPatientChargeDetailId, dUnearnedAmt);
            }
        }

        /// <summary>
        /// Adds a one-unit product line for the gift-card product to a bill and then records the
        /// gift-card fund, linked to that new charge line.
        /// </summary>
        public void InsertGiftCardFunds(int nPatientBillId, string strGiftCardId, double dTotalPrice, int nPatientIdFor)
        {
            // The product id is looked up first because the new charge line is stored as an
            // ordinary product line pointing at the gift-card product.
            int nProductId = Client.Products.GetIdForGiftCard();

            string query = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, Quantity, PriceEach, 
                    TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId, UserEntry)
                VALUES 
                    (?patientbillid, ?procedureproductid, ?qty, ?priceeach, 
                    ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid, 1);";

            // The line carries no discount and no tax, so TotalAmount equals the price. Income
            // user and facility are -1, and UserEntry is written as the literal 1 in the SQL.
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                {"?patientbillid", nPatientBillId},
                {"?ProcedureProductId", nProductId},
                {"?qty", 1},
                {"?priceeach", dTotalPrice},
                {"?totalprice", dTotalPrice},
                {"?totaldiscount", 0.0},
                {"?totalamount", dTotalPrice},
                {"?tax1", false},
                {"?tax2", false},
                {"?incomeuserid", -1},
                {"?incomefacilityid", -1},
                {"?billquoteflag", BillQuoteFlags.Bill},
                {"?chargetypeid", ChargeTypes.Product}
            };

            // The value returned by Execute is used as the new charge detail id, which the fund
            // record below refers to.
            int nPatientChargeDetailId = Client.Execute(query, dic);

            // The fund records both nPatientIdFor and the bill's own patient, which is looked up
            // here; the two may differ.
            int nPatientId = Client.PatientBills.GetPatientIdById(nPatientBillId);

            // dTotalPrice is passed for two amount arguments, so the fund is created with the same
            // value in both.
            Client.GiftCards.InsertFund(nPatientIdFor, strGiftCardId, dTotalPrice, dTotalPrice, Client.LoggedUserId, nPatientId, nPatientBillId, nPatientChargeDetailId, 2);
        }

        /// <summary>
        /// Returns one diagnosis code per charge line of the bill or quote, duplicates included, in
        /// the order the database returns them. Returns an empty list when there are no rows or no
        /// table.
        /// </summary>
        public List<int> GetDiagCodesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            var diag_codes = new List<int>();

            string query = "SELECT diagcode FROM patientchargedetail WHERE patientbillquoteid = ?patientbillquoteid AND billquoteflag = ?billquoteflag;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                {"?patientbillquoteid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };

            var table = Client.GetDataTable(query, dic);

            if (table != null && table.Rows.Count > 0)
            {
                diag_codes = (from row in table.AsEnumerable()
                              select row.Field<int>("diagcode")).ToList();

            }

            return diag_codes;
        }

        /// <summary>
        /// Sets only Multiplier and MedicareFee on one charge line; the overload below also writes
        /// PriceEach.
        /// </summary>
        public void UpdateMultiplierMedicareFeeById(int nPatientChargeDetailId, double dMultiplier, double dMedicareFees)
        {
            string query = "UPDATE patientchargedetail SET Multiplier = ?dMultiplier, MedicareFee = ?dMedicareFees WHERE Patientchargedetailid = ?nChargeDetailId;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                 {"?dMultiplier", dMultiplier},
                 {"?dMedicareFees", dMedicareFees},
                 {"?nChargeDetailId", nPatientChargeDetailId}
            };

            Client.Execute(query, dic);
        }

        /// <summary>
        /// Same update as the overload above, plus PriceEach. Nothing else on the line, such as
        /// TotalPrice, is recalculated here.
        /// </summary>
        public void UpdateMultiplierMedicareFeeById(int nPatientChargeDetailId, double dMultiplier, double dMedicareFees, double dPrice)
        {
            string query = "UPDATE patientchargedetail SET Multiplier = ?dMultiplier, MedicareFee = ?dMedicareFees, PriceEach = ?PriceEach WHERE Patientchargedetailid = ?nChargeDetailId;";

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                 {"?dMultiplier", dMultiplier},
                 {"?dMedicareFees", dMedicareFees},
                 {"?nChargeDetailId", nPatientChargeDetailId},
                 {"?PriceEach", dPrice}
            };

            Client.Execute(query, dic);
        }

        /// <summary>
        /// Adds the lines of a sales package to a bill or quote and can record the package on it.
        /// It then post-processes the newly added lines: hidden discount, and date, seller and
        /// provider from itemsList. Returns the ids of the added procedure and product lines only;
        /// other charge types are processed but not returned.
        /// </summary>
        public List<int> CopyFromSalesPackageDetails(int nPatientBillQuoteId, int nBillQuoteFlag,
                                                    int nSalesPackageId, int nGroupedSalesPackageId, bool bUpdateBillQuoteWithSalesPackageInfo, bool bUpdateBillQuoteWithSalesPackageInfoIfNotSet,
                                                    DateTime? dtDetailsStartDate = null, int nPatientMembershipPlanId = 0, int nAmountItemsMultiplier = 1, bool bAddSalesPackageAtZeroCost = false, List<BillingInvoiceItemsPackage> itemsList = null)
        {
            List<int> lstSolvedIds = new List<int>();

            // The number of lines added is kept so that exactly that many most recent lines can be
            // fetched back below.
            int nNumAdded = AddFromSalesPackageDetails(nPatientBillQuoteId, nBillQuoteFlag, nSalesPackageId, nGroupedSalesPackageId, dtDetailsStartDate, nPatientMembershipPlanId, nAmountItemsMultiplier, bAddSalesPackageAtZeroCost);

            //Update the sales package Id.
            if (bUpdateBillQuoteWithSalesPackageInfo)
            {
                // Both update options can be true at once, in which case both run. A flag that is
                // neither Bill nor Quote updates nothing.
                if (nBillQuoteFlag == BillQuoteFlags.Bill)
                {
                    Client.PatientBills.UpdateSalesPackagesById(nPatientBillQuoteId, nSalesPackageId);
                }
                else if (nBillQuoteFlag == BillQuoteFlags.Quote)
                {
                    Client.PatientQuotes.UpdateBySalesPackageId(nPatientBillQuoteId, nSalesPackageId);
                }
            }

            //Update the sales package Id if it is not set.
            if (bUpdateBillQuoteWithSalesPackageInfoIfNotSet)
            {
                if (nBillQuoteFlag == BillQuoteFlags.Bill)
                {
                    Client.PatientBills.UpdateSalesPackagesByIdIfNotSet(nPatientBillQuoteId, nSalesPackageId);
                }
                else if (nBillQuoteFlag == BillQuoteFlags.Quote)
                {
                    Client.PatientQuotes.UpdateBySalesPackageIdIfNotSet(nPatientBillQuoteId, nSalesPackageId);
                }
            }

            // When nothing was added, the post-processing is skipped and an empty list is
            // returned.
            if (nNumAdded > 0)
            {
                //Get the last items added.
                DataSet ds = Client.PatientChargeDetail.GetLastItemsAdded(nPatientBillQuoteId, nBillQuoteFlag, nNumAdded);

                // Each row is one of the lines just added, carrying the package detail id it came
                // from.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int nSalesPackageDetailId = Convert.ToInt32(dr["SalesPackageDetailId"]);
                    int nPatientChargeDetailId = Convert.ToInt32(dr["PatientChargeDetailId"]);
                    int nChargeTypeId = Convert.ToInt32(dr["ChargeTypeId"]);

                    if (nChargeTypeId == ChargeTypes.Procedure || nChargeTypeId == ChargeTypes.Product)
                    {
                        lstSolvedIds.Add(nPatientChargeDetailId);
                    }

                    double dQty = Convert.ToDouble(dr["Quantity"]);
                    double dTotalPrice = Convert.ToDouble(dr["TotalPrice"]);

                    //Calculate the sales package hidden discount and update the item.
                    double dDiscount = Client.PatientDiscounts.GetDiscountByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, dQty, dTotalPrice);
                    // A discount is applied only when the computed package discount for this
                    // quantity and price is positive.
                    if (dDiscount > 0)
                    {
                        Client.PatientChargeDetail.UpdateAddDiscountById(nPatientChargeDetailId, dDiscount);
                    }

                    // itemsList is optional. It is matched by package detail id, and the first
                    // match supplies the service date, seller and provider; lines with no match
                    // keep their values.
                    if(itemsList != null)
                    {
                        var detailTmp = itemsList.FirstOrDefault(i => i.Id == nSalesPackageDetailId);
                        if(detailTmp != null)
                        {
                            Client.PatientChargeDetail.UpdatePackageDateSellerProviderByInvoiceIdSalesPackageId(nPatientChargeDetailId, detailTmp.ServiceDate, detailTmp.SellerId, detailTmp.ProviderId);
                        }
                    }
                
                }

                // The DataSet is cleared and disposed once all rows are processed.
                ds.Clear();
                ds.Dispose();
                ds = null;
            }

            return lstSolvedIds;
        }

        /// <summary>
        /// The two "?Exlude…"/"?Exclude…" tokens are not bound as parameters. They are replaced in
        /// the SQL text with fixed conditions before the query runs, and "1=1" keeps the WHERE
        /// valid when a filter is off.
        /// </summary>
        private List<int> GetIdsByGroupedSalesPackageId(int nGroupedSalesPackageId, bool bExludeTradedItems, bool bExcludeForfeitedItems)
        {
            string querySQL = @"SELECT patientchargedetailid FROM patientchargedetail WHERE groupedsalespackageid = ?nGroupedSalesPackageId AND ?ExludeTradedItems AND ?ExcludeForfeitedItems";

            string condition = "1=1";
            if (bExludeTradedItems)
            {
                condition = "IFNULL(Traded, 0) = 0";
            }
            querySQL = querySQL.Replace("?ExludeTradedItems", condition);

            condition = "1=1";
            if (bExcludeForfeitedItems)
            {
                // A line counts as forfeited if any of the three forfeit columns is set; NULL is
                // treated as 0.
                condition = "IFNULL(Forfeited, 0) = 0 AND IFNULL(ForfeitItem, 0) = 0 AND IFNULL(ForfeitedItem, 0) = 0";
            }
            querySQL = querySQL.Replace("?ExcludeForfeitedItems", condition);

            var dicParams = new Dictionary<string, object>
            {
                { "?nGroupedSalesPackageId", nGroupedSalesPackageId }
            };

            // Returns the matching charge detail ids of the grouped package.
            return Client.GetList<int>(querySQL, dicParams);
        }

        /// <summary>
        /// Lists the charge lines of one package, matched on both the package and the grouped
        /// package ids, in charge-type then id order. It can leave out traded lines.
        /// </summary>
        public List<int> GetIdsWithSalesPackages(int nPatientBillQuoteId, int nBillQuoteFlag, int nSalesPackageId, int nGroupedSalesPackageId, bool bExludeTradedItems)
        {
            var lstIds = new List<int>();

            string querySQL = @" 
                SELECT patientchargedetail.patientchargedetailid
                FROM patientchargedetail
                        WHERE patientbillquoteid = ?billid
                    AND billquoteflag = ?billquoteflag
                    AND salespackageid = ?salespackageid
                    AND groupedsalespackageid = ?nGroupedSalesPackageId
                    AND ?ExludeTradedItems
                ORDER BY chargetypeid, patientchargedetailid;";

            // Same textual token replacement as in GetIdsByGroupedSalesPackageId; only the traded
            // filter exists here.
            string condition = "1=1";
            if (bExludeTradedItems)
            {
                condition = "IFNULL(Traded, 0) = 0";
            }
            querySQL = querySQL.Replace("?ExludeTradedItems", condition);

            var dicParams = new Dictionary<string, object>
            {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?salespackageid", nSalesPackageId },
                { "?nGroupedSalesPackageId", nGroupedSalesPackageId }
            };

            var table = Client.GetDataTable(querySQL, dicParams);

            // An empty list is returned when nothing matches.
            if (table != null && table.Rows.Count > 0)
            {
                lstIds = (from row in table.AsEnumerable()
                          select row.Field<int>("patientchargedetailid")).ToList();

            }

            return lstIds;
        }

        /// <summary>
        /// Loads the bill's product lines and applies them to inventory through the overload below.
        /// </summary>
        public void UpdateInventory(int nPatientBillId, bool reduceInventory, int nAdjutmentReasonId, int nRefundAdjutmentReasonId, bool bItemUpdatedInInventoryValue, string strComputerName, string strComputerUserName)
        {
            //Get the product items by PatientBillId.
            DataSet dsProductItems = GetProductItemsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, false);

            UpdateInventory(nPatientBillId, dsProductItems, reduceInventory, nAdjutmentReasonId, nRefundAdjutmentReasonId, bItemUpdatedInInventoryValue, strComputerName, strComputerUserName);
        }

        /// <summary>
        /// Walks every product row in the DataSet and adjusts inventory for each with a reason
        /// chosen per row. The DataSet is cleared and disposed at the end, so callers must not use
        /// it afterwards.
        /// </summary>
        public void UpdateInventory(int nPatientBillId, DataSet dsProductItems, bool reduceInventory, int nAdjutmentReasonId, int nRefundAdjutmentReasonId, bool bItemUpdatedInInventoryValue, string strComputerName, string strComputerUserName)
        {
            // The "Trade" reason id is looked up at most once per call and then reused for every
            // traded row.
            int nAdjOnHandReasonsIdForTrade = 0;

            foreach (DataRow dr in dsProductItems.Tables[0].Rows)
            {
                int nPatientChargeDetailId = Convert.ToInt32(dr["PatientChargeDetailId"]);
                int nProductId = Convert.ToInt32(dr["ProcedureProductId"]);
                int nIncomeFacilityId = Convert.ToInt32(dr["Incomefacilityid"]);

                double dQty = Convert.ToDouble(dr["Quantity"]);
                int nInventoryByConsignmentId = Convert.ToInt32(dr["InventoryByConsignmentId"]);
                int nPatientBillPaymentId = Convert.ToInt32(dr["PatientBillPaymentId"]);
                bool bRefundTrade = Convert.ToBoolean(dr["RefundTrade"]);
                // The reason starts at the default for each row. Rows tied to a payment switch to
                // the refund reason, and refund-trade rows override both with the trade reason.
                int nRowAdjutmentReasonId = nAdjutmentReasonId;

                // Lines tied to a payment are adjusted under the refund reason. The reason
                // variable is scoped to the row.
                if (nPatientBillPaymentId > 0)
                {
                    nRowAdjutmentReasonId = nRefundAdjutmentReasonId;
                }

                if (bRefundTrade)
                {
                    if (nAdjOnHandReasonsIdForTrade <= 0)
                    {
                        nAdjOnHandReasonsIdForTrade = Client.AdjOnHandReasons.InsertIfNeeded("Trade", true, false);
                    }
                    nRowAdjutmentReasonId = nAdjOnHandReasonsIdForTrade;
                }

                // reduceInventory, the quantity and the consignment id are passed through
                // unchanged; only the reason is chosen per row.
                updateItemInventory(reduceInventory, dQty, nIncomeFacilityId, nProductId, nRowAdjutmentReasonId, nInventoryByConsignmentId, nPatientChargeDetailId, bItemUpdatedInInventoryValue, strComputerName, strComputerUserName);
            }

            // The DataSet passed in is cleared and disposed after the loop.
            dsProductItems.Clear();
            dsProductItems.Dispose();
            dsProductItems = null;
        }

        /// <summary>
        /// Applies the refunded product lines of a payment back to inventory.
        /// </summary>
        public void UpdateRefundInventory(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProduct, int nPatientBillPaymentId, bool reduceInventory, int nAdjutmentReasonId, bool bItemUpdatedInInventoryValue, string strComputerName, string strComputerUserName)
        {
            // Invoice type and lock state are read once, before the loop, and apply to every row.
            int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId);
            bool bLocked = Client.PatientBills.IsLockedById(nPatientBillQuoteId);

            DataSet dsProductItems = Client.PatientChargeDetail.GetRefundProductItemsByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProduct, nPatientBillPaymentId);
            foreach (DataRow dr in dsProductItems.Tables[0].Rows)
            {
                int nPatientChargeDetailId = Convert.ToInt32(dr["PatientChargeDetailId"]);
                int nProductId = Convert.ToInt32(dr["ProcedureProductId"]);
                int nIncomeFacilityId = Convert.ToInt32(dr["Incomefacilityid"]);

                // The quantity is negated so the refund runs opposite to the original sale, e.g. a
                // refunded quantity of 2 is passed as -2.
                double dQty = Convert.ToDouble(dr["Quantity"]) * -1;
                int nInventoryByConsignmentId = Convert.ToInt32(dr["InventoryByConsignmentId"]);
                bool bRefundedItemUpdatedInInventory = Convert.ToBoolean(dr["RefundedItemUpdatedInInventory"]);

                // For invoice types 1 and 2, a row is applied only when its
                // RefundedItemUpdatedInInventory flag is set. For every other type, all rows are
                // applied only when the bill is locked, and none otherwise.
                if ((nInvoiceType == 1) || (nInvoiceType == 2))
                {
                    if (bRefundedItemUpdatedInInventory == true)
                    {
                        updateItemInventory(reduceInventory, dQty, nIncomeFacilityId, nProductId, nAdjutmentReasonId, nInventoryByConsignmentId, nPatientChargeDetailId, bItemUpdatedInInventoryValue, strComputerName, strComputerUserName);
                    }
                }
                else
                {
                    if (bLocked)
                    {
                        updateItemInventory(reduceInventory, dQty, nIncomeFacilityId, nProductId, nAdjutmentReasonId, nInventoryByConsignmentId, nPatientChargeDetailId, bItemUpdatedInInventoryValue, strComputerName, strComputerUserName);
                    }
                }
            }

            // The DataSet is cleared and disposed after all rows are handled.
            dsProductItems.Clear();
            dsProductItems.Dispose();
            dsProductItems = null;
        }

        /// <summary>
        /// Trades one procedure line for a new one. It inserts the new procedure line, tags it with
        /// the membership plan and links the traded line to it through TradeById. It then
        /// recalculates the bill and returns the new line's id.
        /// </summary>
        public int TradeInvoiceProcedure(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded, int nPatientBillId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
                    int nDiagCode, int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bUpdateAsFixed,
                    DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // The new line is inserted first because TradeById and the membership-plan update both
            // need its id.
            int nPatientChargeDetailIdTrade = Client.PatientChargeDetail.InsertInvoiceProcedure(nPatientBillId, nProcedureId, dQuantity, dExpNumHours, dPriceEach, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2, nDiagCode, nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strManualDescription, bUpdateAsFixed, dtNewRelatedDiagnosis, dtDiscounts, lstBillQuoteDiscountsToSkip, false, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false);

            Client.PatientChargeDetail.UpdatePatientMembershipPlanIdById(nPatientChargeDetailIdTrade, nPatientMembershipPlanId);

            int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);
            // The bill's invoice type is read here and passed into TradeById.
            Client.PatientChargeDetail.TradeById(nPatientBillId, nInvoiceType, nPatientChargeDetailIdTraded, nPatientChargeDetailIdTrade, strComputerName, strComputerUserName);

            // The bill is recalculated after the trade is recorded. The flag set passed differs
            // from the one in TradeInvoiceProduct.
            Client.PatientBills.Calculate(nPatientBillId, true, true, true, true, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            
            return nPatientChargeDetailIdTrade;
        }

        /// <summary>
        /// Product counterpart of TradeInvoiceProcedure. It takes cost and consignment data for the
        /// new line, and the other steps run in the same order.
        /// </summary>
        public int TradeInvoiceProduct(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded, int nPatientBillId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2,
                int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bIsConsignment, List<int> lstInventoryByConsignmentIds,
                DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // The new line's id from this insert is what the membership-plan update and TradeById
            // use.
            int nPatientChargeDetailIdTrade = Client.PatientChargeDetail.InsertInvoiceProduct(nPatientBillId, nProductId, dQuantity,  dPriceEach, dCost, dTotalPrice, dTotalDiscount, dTotalFee, bTax1, bTax2, nIncomeUserId, nIncomeFacilityId, dtStart, dtEnd, nSellerUserId, strManualDescription, bIsConsignment, lstInventoryByConsignmentIds, dtDiscounts, lstBillQuoteDiscountsToSkip, false, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

            Client.PatientChargeDetail.UpdatePatientMembershipPlanIdById(nPatientChargeDetailIdTrade, nPatientMembershipPlanId);
            int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);
            Client.PatientChargeDetail.TradeById(nPatientBillId, nInvoiceType, nPatientChargeDetailIdTraded, nPatientChargeDetailIdTrade, strComputerName, strComputerUserName);

            // Recalculates the bill after the product trade, with the first four flags false where
            // the procedure trade passes true.
            Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

            return nPatientChargeDetailIdTrade;
        }
    }
}
