/*
 * Reads charge lines (PatientChargeDetail rows) for bills and quotes and returns them as counts,
 * lists of ids, DataSets and totals for invoice screens and for tracking prepaid items. Each
 * method builds a SQL string with named placeholders and a matching parameter dictionary. It then
 * passes both to one of Client's GetValue, GetList or GetDataSet methods.
 * GetInvoiceItemsByPatientBillId gathers several Client lookups, including
 * GetPackageItemsByPatientBillId from this class, into one DataSet of named tables.
 * GetPrepaidItemsByPatientId calls GetPrepaidPatientBillIdsByPatientId first and runs its own
 * query only when that call yields at least one bill id.
 */
using JaltaLio.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Counts the charge rows of one bill or quote, selected by id plus BillQuoteFlag, and
        /// reports whether there is at least one, whatever the charge type. The joins and ORDER BY
        /// leave the filter unchanged, since the WHERE clause only tests the two parameters.
        /// </summary>
        public bool InsuranceInvoicesHasProcedures(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // The interpolation holes hold string literals, so they put the placeholder text such
            // as ?billid into the SQL. The actual values travel only through the parameter
            // dictionary.
            string strQuery = $@"
                    SELECT 
                        COUNT(*) AS count
                    FROM patientchargedetail
                        LEFT JOIN vpatientchargedetaildescriptions
                            ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                        LEFT JOIN providers ON (patientchargedetail.ReceivedProviderId = providers.ProviderId)
                        LEFT JOIN vPatientChargeDetailTotalPaid ON (patientchargedetail.patientchargedetailId = vPatientChargeDetailTotalPaid.patientchargedetailId)
                    WHERE patientbillquoteid = {"?billid"}
                        AND billquoteflag = {"?billquoteflag"}
                    ORDER BY  patientchargedetail.GroupedSalesPackageId, chargetypeid, vpatientchargedetaildescriptions.description;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?billid", nPatientBillQuoteId }, { "?billquoteflag", nBillQuoteFlag }
            };

            // COUNT(*) comes back as an int and is compared with zero: a count of 3 gives true and
            // a count of 0 gives false.
            return Client.GetValue<int>(strQuery, parameters) > 0;
        }

        /// <summary>
        /// Builds one DataSet for an invoice view from several separate lookups, each stored under
        /// a fixed table name that callers use to find it.
        /// </summary>
        public DataSet GetInvoiceItemsByPatientBillId(int nPatientBillId)
        {
            // The patient id is needed for the insurance count and the balances below. Both of
            // those calls receive whatever this lookup returns for the bill.
            var patientId = Client.PatientBills.GetPatientIdById(nPatientBillId);

            // Collects three independent figures into one anonymous object so they can become a
            // single row. Receipt of products is checked with the Bill flag, not a quote flag.
            var counters = new
            {
                HasReceivedProducts = Client.PatientChargeDetail.HasReceivedProducts(nPatientBillId, BillQuoteFlags.Bill),
                InsuranceCount = Client.PatientInsurance.GetCountByPatientId(patientId),
                PatientBillInsurancePaymentsCount = Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillId)
            };

            var ds = new DataSet();
            // The table names Result, PackageItems, PatientChargeDetail and
            // PatientInsuranceBalances are what consumers read by. Renaming any of them changes
            // the shape the caller sees.
            ds.AddDataTables(counters.ToDataRow(), "Result");
            ds.AddDataTables(Client.PatientChargeDetail.GetPackageItemsByPatientBillId(nPatientBillId), "PackageItems");
            ds.AddDataTables(Client.PatientChargeDetail.GetByPatientBillIdForListView(nPatientBillId), "PatientChargeDetail");
            // Only the first table of the balances DataSet is copied in, so any further tables
            // GetBalances returns are not included.
            ds.AddDataTables(Client.PatientInsurance.GetBalances(patientId, nPatientBillId).Tables[0], "PatientInsuranceBalances");

            return ds;
        }

        /// <summary>
        /// Returns each bill id of the patient that still holds at least one unreceived,
        /// unforfeited charge line with no refund line pointing at it. Only locked, undeleted,
        /// unvoided bills of InvoiceType 1, 2 or 6 count, and the patient must not be deleted.
        /// </summary>
        public List<int> GetPrepaidPatientBillIdsByPatientId(int nPatientId)
        {
            // The LEFT JOIN to RefundItems together with IFNULL(RefundItems.PatientChargeDetailId,
            // 0) = 0 keeps only charge rows that no other row references through
            // PatientBillPaymentIdDetail. DISTINCT makes a bill with several such rows appear
            // once. BillQuoteFlag = 0 sits in the join, so quote rows never match.
            string strQuery = $@"
                SELECT
                    DISTINCT PatientBills.PatientBillId
                FROM PatientBills
                    INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN vPatientChargeDetailDescriptions ON(vPatientChargeDetailDescriptions.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    INNER JOIN vPatientChargeDetailLocations ON(vPatientChargeDetailLocations.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientId  = PatientPersonalInfo.PatientId)
                    LEFT JOIN Procedures ON(PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                    LEFT JOIN ProcedureCategories ON(ProcedureCategories.ProcedureCategoryId = Procedures.ProcedureCategoryId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = vPatientChargeDetailLocations.FacilityId)
                    LEFT JOIN PatientChargeDetail AS RefundItems ON(PatientChargeDetail.PatientChargeDetailId = RefundItems.PatientBillPaymentIdDetail)
                WHERE Patients.DeletedUserId = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (1, 2, 6)
                    AND Patients.PatientId = {"?nPatientId"}
                    AND PatientChargeDetail.Received = 0
                    AND IFNULL(PatientChargeDetail.Forfeited, 0) = 0
                    AND IFNULL(RefundItems.PatientChargeDetailId, 0) = 0
                ";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nPatientId", nPatientId }
            };

            // Yields an empty list when no bill qualifies, which GetPrepaidItemsByPatientId checks
            // before building its IN list.
            return Client.GetList<int>(strQuery, parameters);
        }

        /// <summary>
        /// Summarises the patient's remaining prepaid items per bill, date and item name. It reuses
        /// the bill-id query above to restrict the main query to bills that still have something
        /// open.
        /// </summary>
        public DataSet GetPrepaidItemsByPatientId(int nPatientId)
        {
            var lstPatientBillIds = GetPrepaidPatientBillIdsByPatientId(nPatientId);
            // With no qualifying bills the method returns null rather than an empty DataSet, so
            // callers must test for null. It also never sends an IN clause with an empty list.
            if (lstPatientBillIds.Count <= 0)
            {
                return null;
            }

            // Unlike the id query, this one keeps received rows so they can be counted as used.
            // Each row's quantity is rounded to two decimals before summing. For example, a bill
            // whose item has a received row of 2 and an unreceived row of 3 gives purchased 5,
            // used 2 and remaining 3, and is kept. If both rows were received, remaining would be
            // 0 and HAVING would drop the group.
            string strQuery = $@"
                SELECT
                    DATE(PatientBills.BillDate) AS ItemDate,
                    vPatientChargeDetailDescriptions.Description AS ItemName,
                    SUM(ROUND(PatientChargeDetail.Quantity, 2)) AS QuantityPurchased,
                    SUM(IF(PatientChargeDetail.Received = 1, ROUND(PatientChargeDetail.Quantity, 2), 0)) AS QuantityUsed,
                    SUM(IF(PatientChargeDetail.Received = 0, ROUND(PatientChargeDetail.Quantity, 2), 0)) AS QuantityRemaining
                FROM PatientBills
                    INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN vPatientChargeDetailDescriptions ON(vPatientChargeDetailDescriptions.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    INNER JOIN vPatientChargeDetailLocations ON(vPatientChargeDetailLocations.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN PatientPersonalInfo ON(Patients.PatientId  = PatientPersonalInfo.PatientId)
                    LEFT JOIN Procedures ON(PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                    LEFT JOIN ProcedureCategories ON(ProcedureCategories.ProcedureCategoryId = Procedures.ProcedureCategoryId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = vPatientChargeDetailLocations.FacilityId)
                    #LEFT JOIN PatientChargeDetail AS OriginalItems ON(OriginalItems.PatientChargeDetailId = IF(IFNULL(PatientChargeDetail.ForfeitItemId, 0) > 0, PatientChargeDetail.ForfeitItemId, PatientChargeDetail.PatientBillPaymentIdDetail))
                    LEFT JOIN PatientChargeDetail AS RefundItems ON(PatientChargeDetail.PatientChargeDetailId = RefundItems.PatientBillPaymentIdDetail)
                WHERE Patients.DeletedUserId = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (1, 2, 6)
                    AND Patients.PatientId = {"?nPatientId"}
                    AND IFNULL(PatientChargeDetail.Forfeited, 0) = 0
                    AND IFNULL(RefundItems.PatientChargeDetailId, 0) = 0
                    AND PatientBills.PatientBillId IN ( {"??PatientBillIds"} )
                GROUP BY PatientBills.PatientBillId, ItemDate, ItemName
                HAVING QuantityRemaining > 0
                ORDER BY ItemDate DESC, ItemName
                ";

            // The same patient id goes to both the id query and this query. The list from the
            // first query fills the ??PatientBillIds placeholder.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nPatientId", nPatientId },
                { "??PatientBillIds", lstPatientBillIds }
            };

            return Client.GetDataSet(strQuery, parameters, 30);
        }

        /// <summary>
        /// Returns every charge row of one bill, plus one synthetic row for each gratuity on the
        /// bill's undeleted payments, in a single sorted result. Gratuity rows have id 0, charge
        /// type 1000, received 1, IsGratuity 1 and OrderNumber 1000, so they sort after all real
        /// rows.
        /// </summary>
        public DataSet GetPackageItemsByPatientBillId(int nPatientBillId)
        {
            // OrderNumber puts grouped-package rows first (0), then non-package rows without a
            // payment (1), then non-package rows with a payment (2). For InvoiceType 1, 2 or 6 the
            // provider comes from one of four sources. A forfeit row takes the income user's
            // provider only when the original item is unreceived and IncomeUserId > 0, otherwise
            // the bill's provider. A received non-membership row takes ReceivedProviderId. An
            // unreceived procedure or product with an income user takes that user's enabled
            // provider. Anything else takes the bill's provider. The income facility is also
            // picked by charge type, falling back to the bill's IncomeFacilityId. Both halves of
            // the UNION ALL match by column position, so a column added to one must be added to
            // the other.
            string strQuery = $@"
                    SELECT * FROM
                    (
                        SELECT 
                            pcd.patientchargedetailid, 
                            pcd.quantity,
                            IFNULL(vpatientchargedetaildescriptions.description, '') AS description, 
                            pcd.totalprice, 
                            pcd.totaldiscount, 
                            pcd.totalamount, 
                            pcd.chargetypeid, 
                            pcd.tax1, 
                            pcd.tax2, 
                            pcd.taxamount,
                            pcd.received, 
                            pcd.receiveddate, 
                            pcd.patientbillpaymentid, 
                            IFNULL(providers.provider, '') AS Provider, 
                            pcd.InmediateSale, 
                            IFNULL(vPatientChargeDetailTotalPaid.Totalpaid, 0) AS Totalpaid,
                            pcd.totalamount - IFNULL(vPatientChargeDetailTotalPaid.Totalpaid, 0),
                            pcd.Modifier1, 
                            pcd.Modifier2, 
                            pcd.Modifier3, 
                            pcd.Modifier4, 
                            pcd.DiagCode, 
                            pcd.multiplier, 
                            pcd.medicarefee,
                            pcd.StartDate, 
                            pcd.EndDate, 
                            pcd.salespackageid, 
                            pcd.GroupedSalesPackageId, 
                            pcd.procedureproductid, 
                            pcd.description AS ManualDescription,
                            IFNULL(gsp.PatientMembershipPlanId, 0) AS GrpSalesPckPatientMembershipPlanId,
                            0 AS IsGratuity,
                            CASE
                                WHEN pcd.GroupedSalesPackageId > 0 THEN 0
                                WHEN pcd.GroupedSalesPackageId <= 0 AND pcd.patientbillpaymentid <= 0 THEN 1
                                WHEN pcd.GroupedSalesPackageId <= 0 AND pcd.patientbillpaymentid > 0 THEN 2
                                ELSE 3
                            END AS OrderNumber, 
                            IFNULL(ServiceFacilities.Name, '') AS IncomeFacility 
                        FROM patientchargedetail AS pcd
                            LEFT JOIN vpatientchargedetaildescriptions ON(pcd.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                            INNER JOIN PatientBills ON(pcd.PatientBillQuoteId = PatientBills.PatientBillId)
                            LEFT JOIN PatientChargeDetail AS OriginalPatientChargeDetail ON(OriginalPatientChargeDetail.PatientChargeDetailId = IF(pcd.ForFeitItem = 1, pcd.ForFeitItemId, IF(pcd.ForfeitedItem = 1, pcd.ForfeitedItemId, 0)))
                            LEFT JOIN Providers AS ProvidersByIncomeUserId ON(ProvidersByIncomeUserId.UserId = pcd.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND pcd.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                            LEFT JOIN providers ON(providers.ProviderId =
                                IFNULL(
                                    CASE
                                        WHEN PatientBills.InvoiceType = 0 THEN
                                            CASE
                                                WHEN (pcd.ChargeTypeId = 5 /*Procedure*/ OR pcd.ChargeTypeId = 6 /*Product*/) AND pcd.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                                ELSE PatientBills.ProviderId
                                            END
                                        WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
                                            CASE
                                                WHEN pcd.ForfeitItem = 1 OR pcd.ForfeitedItem = 1 THEN IF(OriginalPatientChargeDetail.Received = 0 AND pcd.IncomeUserId > 0, ProvidersByIncomeUserId.ProviderId, PatientBills.ProviderId)
                                                WHEN pcd.Received = 1 AND pcd.ChargeTypeId != 40 /*Membership*/ THEN pcd.ReceivedProviderId
                                                WHEN pcd.Received = 0 AND (pcd.ChargeTypeId = 5 /*Procedure*/ OR pcd.ChargeTypeId = 6 /*Product*/) AND pcd.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                                ELSE PatientBills.ProviderId
                                            END
                                        ELSE PatientBills.ProviderId
                                    END
                                , 0)
                            )
                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId =
                                IFNULL(
                                    CASE
                                        WHEN pcd.ChargeTypeId = 5 /*Procedure*/ AND pcd.IncomeFacilityId > 0 THEN pcd.IncomeFacilityId
                                        WHEN pcd.ChargeTypeId = 6 /*Product*/ THEN
                                            CASE
                                                WHEN pcd.IncomeFacilityId > 0 THEN pcd.IncomeFacilityId
                                                ELSE PatientBills.ProductFacilityId
                                            END
                                        WHEN pcd.ChargeTypeId = 7 /*OR Fee*/ OR pcd.ChargeTypeId = 8 /*Anesthesia*/ OR pcd.ChargeTypeId = 11 /*Assistant*/ THEN PatientBills.ProcFacilityId
                                        WHEN pcd.ChargeTypeId = 9 /*Recovery*/ THEN PatientBills.RecoveryFacilityId
                                        ELSE PatientBills.IncomeFacilityId
                                    END
                              , 0)
                            )
                            LEFT JOIN vPatientChargeDetailTotalPaid ON (pcd.patientchargedetailId = vPatientChargeDetailTotalPaid.patientchargedetailId)
                            LEFT JOIN GroupedSalesPackages AS gsp ON(gsp.groupedsalespackageid = pcd.GroupedSalesPackageId)
                        WHERE pcd.patientbillquoteid = {"?billid"}
                            AND pcd.billquoteflag = {"?billquoteflag"}

                        UNION ALL

                        SELECT 
                            0 AS patientchargedetailid, 
                            1 AS quantity,
                            'Gratuity' AS description, 
                            gr.Amount AS totalprice, 
                            0 AS totaldiscount, 
                            gr.Amount AS totalamount, 
                            1000 AS chargetypeid, 
                            0 AS tax1, 
                            0 AS tax2, 
                            0 AS taxamount,
                            1 AS received, 
                            pmt.PaymentDate AS receiveddate, 
                            pmt.PatientBillPaymentId AS patientbillpaymentid, 
                            prov.Provider AS provider,
                            0 AS InmediateSale, 
                            0 AS Totalpaid,
                            0 AS Balance,
                            '' AS Modifier1, 
                            '' AS Modifier2, 
                            '' AS Modifier3, 
                            '' AS Modifier4, 
                            0 AS DiagCode, 
                            0 AS multiplier, 
                            0 AS medicarefee,
                            pmt.PaymentDate AS StartDate, 
                            '1900-01-01 00:00:00' AS EndDate,
                            0 AS salespackageid, 
                            0 AS GroupedSalesPackageId, 
                            0 AS procedureproductid, 
                            'Gratuity' AS ManualDescription,
                            0 AS GrpSalesPckPatientMembershipPlanId,
                            1 AS IsGratuity,
                            1000 AS OrderNumber, 
                            IFNULL(servfac.Name, '') AS IncomeFacility 
                        FROM PatientBillPaymentGratuity AS gr
                        INNER JOIN PatientBillPayments AS pmt ON(pmt.PatientBillPaymentId = gr.PatientBillPaymentId)
                        INNER JOIN Providers AS prov ON(prov.ProviderId = gr.ProviderId)
                        INNER JOIN PatientBills AS pb ON(pb.PatientBillId = pmt.PatientBillId)
                        LEFT JOIN ServiceFacilities AS servfac ON(servfac.ServiceFacilityId = pb.IncomeFacilityId)
                        WHERE pmt.PatientBillId = {"?billid"}
                            AND pmt.DeletedUserId = 0
                    ) AS Table1
                    ORDER BY OrderNumber, GroupedSalesPackageId, chargetypeid, description
                    ";

            // BillQuoteFlag is fixed to Bill here, so quote rows never appear. The gratuity half
            // uses only ?billid, which is filtered on the payment's bill.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?billid", nPatientBillId }, { "?billquoteflag", BillQuoteFlags.Bill }
            };

            return Client.GetDataSet(strQuery, parameters, 30);
        }
        
        /// <summary>
        /// Returns the still-open original charge lines of a bill or quote. These are rows that are
        /// not received, not linked to a payment, not themselves refund lines, and not forfeited,
        /// traded or refund-traded. Each row's quantity, amounts and taxes have the totals of
        /// refund rows pointing at it added in.
        /// </summary>
        public DataSet GetNotReceivedByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // The refund subquery groups rows by the line they point to and skips RefundTrade
            // rows. The sums are added as stored: Quantity 3 with refunds summing to -1 gives 2.
            // TotalAmount adds the item's own TaxAmount, but from refunds it adds only their
            // TotalAmount. For example, an item with amount 90 and tax 9 plus refunds totalling
            // -30 shows 69. Items with no refund rows get 0 through IFNULL.
            string strQuery = @"
                SELECT
                    Item.PatientChargeDetailId,
                    Item.ChargeTypeId,
                    Item.ProcedureProductId,
                    (Item.Quantity + IFNULL(Refunds.RefundsTotalQuantity, 0)) AS Quantity,
                    Item.Description,
                    (Item.TotalAmount + Item.TaxAmount + IFNULL(Refunds.RefundsTotalAmount, 0)) AS TotalAmount,
                    (Item.TotalDiscount + IFNULL(Refunds.RefundsTotalDiscount, 0)) AS TotalDiscount,
                    Item.Tax1,
                    Item.Tax2,
                    (Item.TaxAmount1 + IFNULL(Refunds.RefundsTaxAmount1, 0)) AS TaxAmount1,
                    (Item.TaxAmount2 + IFNULL(Refunds.RefundsTaxAmount2, 0)) AS TaxAmount2,
                    (Item.TaxAmount + IFNULL(Refunds.RefundsTaxAmount, 0)) AS TaxAmount,
                    Item.ExpNumHours,
                    Item.IncomeUserId,
                    Item.IncomeFacilityId,
                    Item.SellerUserId,
                    Item.InventoryByConsignmentId
                FROM PatientChargeDetail AS Item
                LEFT JOIN
                (
                    SELECT
                        RefundItem.PatientBillPaymentIdDetail, 
                        SUM(RefundItem.Quantity) AS RefundsTotalQuantity, 
                        SUM(RefundItem.TotalAmount) AS RefundsTotalAmount,
                        SUM(RefundItem.TotalDiscount) AS RefundsTotalDiscount,
                        SUM(RefundItem.TaxAmount1) AS RefundsTaxAmount1,
                        SUM(RefundItem.TaxAmount2) AS RefundsTaxAmount2,
                        SUM(RefundItem.TaxAmount) AS RefundsTaxAmount
                    FROM PatientChargeDetail AS RefundItem
                    WHERE RefundItem.PatientBillQuoteId = ?PatientBillId
                        AND RefundItem.BillQuoteFlag = ?BillFlag
                        AND RefundItem.PatientBillPaymentIdDetail > 0
                        AND IFNULL(RefundItem.RefundTrade, 0) = 0
                    GROUP BY
                        RefundItem.PatientBillPaymentIdDetail
                ) AS Refunds ON (Refunds.PatientBillPaymentIdDetail = Item.PatientChargeDetailId)
                WHERE Item.PatientBillQuoteId = ?PatientBillId
                    AND Item.BillQuoteFlag = ?BillFlag
                    AND Item.Received = 0
                    AND Item.PatientBillPaymentId = 0
                    AND Item.PatientBillPaymentIdDetail = 0
                    AND IFNULL(Item.Forfeited, 0) = 0
                    AND IFNULL(Item.Traded, 0) = 0
                    AND IFNULL(Item.RefundTrade, 0) = 0;";

            // The same two values fill the placeholders in both the outer query and the refund
            // subquery, so the refunds come from the same bill or quote and flag.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillQuoteId }, { "?BillFlag", nBillQuoteFlag }
            };

            return Client.GetDataSet(strQuery, parameters, 30);
        }

        /// <summary>
        /// Adds up the TotalPrice of every charge row of one bill or quote, with no filter on
        /// received, forfeited or refunded state.
        /// </summary>
        public double GetTotalPriceByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // SUM over no rows yields NULL, and IFNULL turns that into 0, so a bill with no charge
            // rows returns 0 rather than failing the conversion to double.
            string strQuery = "SELECT IFNULL(SUM(TotalPrice), 0) AS TotalPrice FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag }
            };

            return Client.GetValue<double>(strQuery, parameters);
        }
    }
}
