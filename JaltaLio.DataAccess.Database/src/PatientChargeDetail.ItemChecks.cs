/*
 * Reads a bill's or quote's charge lines from the PatientChargeDetail table for a list view, for
 * diagnosis updates and for inventory work. Each method builds one SQL text, binds its values
 * through a dictionary keyed by the '?name' placeholders, and passes both to Client, which returns
 * a DataSet, a DataTable or a single value. Several methods share one filter for lines that still
 * count against stock: lines not tied to a payment, lines tied to one with AddBackInventory set,
 * or lines marked RefundTrade. Two methods edit the query text itself before binding, one to set
 * the sort order and one to add an optional Received filter.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Builds the list-view rows for one bill. It first takes the bill's charge lines. Then,
        /// through UNION ALL, it adds one synthetic row per gratuity on the bill's payments with
        /// DeletedUserId 0, with patientchargedetailid 0, chargetypeid 1000 and IsGratuity 1. UNION
        /// ALL pairs columns by position, so both SELECT lists must keep the same count and order.
        /// IncomeFacility comes from the line's own IncomeFacilityId when that is set for charge
        /// types 5 and 6, with type 6 falling back to the bill's ProductFacilityId. Types 7, 8 and
        /// 11 use the bill's procedure facility, type 9 uses its recovery facility, and everything
        /// else uses the bill's IncomeFacilityId.
        /// </summary>
        public DataSet GetByPatientBillIdForListView(int nPatientBillId)
        {
            // For lines tied to a payment or marked RefundTrade, TotalPrice and TotalAmount are
            // rebuilt without tax. For example, TotalAmount 110, TaxAmount 10 and TotalDiscount 5
            // give TotalPrice 105 and TotalAmount 100. Other lines show their stored values.
            // Adjustments sums units times amount, and WriteOffs sums patient plus insurance
            // write-offs; both count only payments with DeletedUserId 0. HasRefund is 1 when
            // another line with a nonzero payment id points at this one through
            // PatientBillPaymentIdDetail. IsAppliedInPayments is 1 when a nonzero payment detail
            // on a non-deleted payment targets the line.
            string sQuery = @"
                SELECT * FROM
                (
                    SELECT 
                        patientchargedetail.patientchargedetailid, 
                        patientchargedetail.quantity,
                        IFNULL(vpatientchargedetaildescriptions.description, '') AS description, 
                        IF(patientchargedetail.PatientBillPaymentId > 0 OR IFNULL(patientchargedetail.RefundTrade, 0) = 1, patientchargedetail.TotalAmount - patientchargedetail.TaxAmount + patientchargedetail.TotalDiscount, patientchargedetail.TotalPrice) AS TotalPrice, 
                        patientchargedetail.totaldiscount, 
                        IF(patientchargedetail.PatientBillPaymentId > 0 OR IFNULL(patientchargedetail.RefundTrade, 0) = 1, patientchargedetail.TotalAmount - patientchargedetail.TaxAmount, patientchargedetail.TotalAmount) AS TotalAmount, 
                        patientchargedetail.chargetypeid, 
                        patientchargedetail.tax1, 
                        patientchargedetail.tax2, 
                        patientchargedetail.taxamount,
                        patientchargedetail.received, 
                        patientchargedetail.receiveddate, 
                        patientchargedetail.patientbillpaymentid, 
                        IFNULL(providers.provider, '') AS provider, 
                        IFNULL(ServiceFacilities.Name, '') AS IncomeFacility,
                        patientchargedetail.InmediateSale, 
                        IFNULL(vPatientChargeDetailTotalPaid.Totalpaid, 0) AS Totalpaid,
                        0 AS Balance,
                        patientchargedetail.Modifier1, 
                        patientchargedetail.Modifier2, 
                        patientchargedetail.Modifier3, 
                        patientchargedetail.Modifier4, 
                        patientchargedetail.DiagCode, 
                        patientchargedetail.multiplier, 
                        patientchargedetail.medicarefee,
                        patientchargedetail.StartDate, 
                        patientchargedetail.EndDate,
                        IFNULL( IF( patientchargedetail.ProcCode != '', patientchargedetail.ProcCode, IF(patientchargedetail.ChargeTypeId = ?ChargeTypesProcedure, IFNULL(Procedures.CptCode, ''), '') ), '') AS CptCpde,
                        IFNULL(
                        (
                            SELECT
                                IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                            FROM PatientBillPaymentDetailAdjustments
                            INNER JOIN patientbillpayments ON (
                                PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid
                                AND patientbillpayments.deleteduserid = 0 )
                            WHERE
                                PatientBillPaymentDetailAdjustments.patientchargedetailid = patientchargedetail.patientchargedetailid
                        ), 0) AS Adjustments,
                        IFNULL(
                        (
                            SELECT
                                IFNULL(SUM(IFNULL((PatientBillWriteOffDetail.PatientWriteOff + PatientBillWriteOffDetail.InsuranceWriteOff), 0 )), 0) AS WriteOffs
                            FROM
                                PatientBillWriteOffDetail
                            INNER JOIN PatientBillPayments ON (
                                PatientBillWriteOffDetail.PatientBillPaymentid = PatientBillPayments.PatientBillPaymentid
                                AND PatientBillPayments.DeletedUserid = 0 )
                            WHERE
                                PatientBillWriteOffDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId
                        ), 0) AS WriteOffs,
                        PatientBills.diagcode1, 
                        PatientBills.diagcode2, 
                        PatientBills.diagcode3, 
                        PatientBills.diagcode4, 
                        PatientBills.diagcode5, 
                        PatientBills.diagcode6, 
                        PatientBills.diagcode7, 
                        PatientBills.diagcode8, 
                        IFNULL(patientchargedetail.Traded, 0) AS ItemTraded, 
                        IFNULL(patientchargedetail.RefundTrade, 0) AS ItemRefundTrade,
                        IF((SELECT COUNT(RefundItems.PatientChargeDetailId) AS COUNT FROM PatientChargeDetail AS RefundItems WHERE RefundItems.PatientBillPaymentId != 0 AND RefundItems.PatientBillPaymentIdDetail = patientchargedetail.patientchargedetailid) > 0, 1, 0) AS HasRefund,
                        patientchargedetail.ProcedureProductid,
                        IFNULL(Products.ProductType, 0) AS ProductType,
                        IFNULL(GiftCards.patientmoneygiftcertificateid, 0) AS PatientMoneyGiftCertificateId,
                        IF((SELECT COUNT(PmtDetail.PatientBillPaymentDetailId) FROM PatientBillPaymentDetail AS PmtDetail INNER JOIN PatientBillPayments AS Pmts ON(Pmts.PatientBillPaymentId = PmtDetail.PatientBillPaymentId) WHERE PmtDetail.PatientChargeDetailId = patientchargedetail.patientchargedetailid AND PmtDetail.Payment != 0 AND Pmts.DeletedUserId = 0) > 0, 1, 0) AS IsAppliedInPayments,
                        patientchargedetail.PatientMembershipPlanId,
                        IFNULL(patientchargedetail.Traded, 0) AS Traded,
                        IFNULL(patientchargedetail.RefundTrade, 0) AS RefundTrade,
                        IFNULL(GiftCards.MoneyGiftCertificateId, '') AS MoneyGiftCertificateId,
                        IFNULL(patientchargedetail.Forfeited, 0) AS Forfeited,
                        IFNULL(patientchargedetail.ForfeitItem, 0) AS ForfeitItem,
                        IFNULL(patientchargedetail.ForfeitedItem, 0) AS ForfeitedItem,
                        0 AS IsGratuity,
                        CASE
                            WHEN patientchargedetail.chargetypeid = ?ChargeTypesProcedure THEN 1
                            WHEN patientchargedetail.chargetypeid = ?ChargeTypesProduct THEN 2
                            ELSE patientchargedetail.chargetypeid - 3
                        END AS OrderNumber
                    FROM patientchargedetail
                    INNER JOIN PatientBills ON(PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId)
                    LEFT JOIN vpatientchargedetaildescriptions ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                    LEFT JOIN PatientChargeDetail AS OriginalPatientChargeDetail ON(OriginalPatientChargeDetail.PatientChargeDetailId = IF(PatientChargeDetail.ForFeitItem = 1, PatientChargeDetail.ForFeitItemId, IF(PatientChargeDetail.ForfeitedItem = 1, PatientChargeDetail.ForfeitedItemId, 0)))
                    LEFT JOIN Providers AS ProvidersByIncomeUserId ON(ProvidersByIncomeUserId.UserId = PatientChargeDetail.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND PatientChargeDetail.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                    LEFT JOIN providers ON(providers.ProviderId =
                      IFNULL(
                        CASE
                          WHEN PatientBills.InvoiceType = 0 THEN
                            CASE
                              WHEN (PatientChargeDetail.ChargeTypeId = 5 /*Procedure*/ OR PatientChargeDetail.ChargeTypeId = 6 /*Product*/) AND PatientChargeDetail.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                              ELSE PatientBills.ProviderId
                            END
                          WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
                            CASE
                              WHEN PatientChargeDetail.ForfeitItem = 1 OR PatientChargeDetail.ForfeitedItem = 1 THEN IF(OriginalPatientChargeDetail.Received = 0 AND PatientChargeDetail.IncomeUserId > 0, ProvidersByIncomeUserId.ProviderId, PatientBills.ProviderId)
                              WHEN PatientChargeDetail.Received = 1 AND PatientChargeDetail.ChargeTypeId != 40 /*Membership*/ THEN PatientChargeDetail.ReceivedProviderId
                              WHEN PatientChargeDetail.Received = 0 AND (PatientChargeDetail.ChargeTypeId = 5 /*Procedure*/ OR PatientChargeDetail.ChargeTypeId = 6 /*Product*/) AND PatientChargeDetail.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                              ELSE PatientBills.ProviderId
                          END
                          ELSE PatientBills.ProviderId
                        END
                      , 0)
                    )
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId =
                      IFNULL(
                        CASE
                          WHEN PatientChargeDetail.ChargeTypeId = 5 /*Procedure*/ AND PatientChargeDetail.IncomeFacilityId > 0 THEN PatientChargeDetail.IncomeFacilityId
                          WHEN PatientChargeDetail.ChargeTypeId = 6 /*Product*/ THEN
                            CASE
                              WHEN PatientChargeDetail.IncomeFacilityId > 0 THEN PatientChargeDetail.IncomeFacilityId
                              ELSE PatientBills.ProductFacilityId
                            END
                          WHEN PatientChargeDetail.ChargeTypeId = 7 /*OR Fee*/ OR PatientChargeDetail.ChargeTypeId = 8 /*Anesthesia*/ OR PatientChargeDetail.ChargeTypeId = 11 /*Assistant*/ THEN PatientBills.ProcFacilityId
                          WHEN PatientChargeDetail.ChargeTypeId = 9 /*Recovery*/ THEN PatientBills.RecoveryFacilityId
                          ELSE PatientBills.IncomeFacilityId
                        END
                      , 0)
                    )
                    LEFT JOIN vPatientChargeDetailTotalPaid ON(patientchargedetail.patientchargedetailId = vPatientChargeDetailTotalPaid.patientchargedetailId)
                    LEFT JOIN Procedures ON(patientchargedetail.ChargeTypeId = ?ChargeTypesProcedure AND patientchargedetail.ProcedureProductid = Procedures.ProcedureId)
                    LEFT JOIN Products ON(patientchargedetail.ChargeTypeId = ?ChargeTypesProduct AND patientchargedetail.ProcedureProductid = Products.ProductId)
                    LEFT JOIN GiftCards ON(GiftCards.patientchargedetailid = patientchargedetail.patientchargedetailId)
                    WHERE patientchargedetail.patientbillquoteid = ?billid
                        AND patientchargedetail.billquoteflag = ?billquoteflag
                    GROUP BY PatientChargeDetail.PatientChargeDetailId 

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
                        IFNULL(servfac.Name, '') AS IncomeFacility, 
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
                        '' AS CptCpde,
                        0 AS Adjustments,
                        0 AS WriteOffs,
                        '' AS diagcode1, 
                        '' AS diagcode2, 
                        '' AS diagcode3, 
                        '' AS diagcode4, 
                        '' AS diagcode5, 
                        '' AS diagcode6, 
                        '' AS diagcode7, 
                        '' AS diagcode8, 
                        0 AS ItemTraded, 
                        0 AS ItemRefundTrade,
                        0 AS HasRefund,
                        0 AS ProcedureProductid,
                        0 AS ProductType,
                        0 AS PatientMoneyGiftCertificateId,
                        0 AS IsAppliedInPayments,
                        0 AS PatientMembershipPlanId,
                        0 AS Traded,
                        0 AS RefundTrade,
                        '' AS MoneyGiftCertificateId,
                        0 AS Forfeited,
                        0 AS ForfeitItem,
                        0 AS ForfeitedItem,
                        1 AS IsGratuity,
                        3 AS OrderNumber
                    FROM PatientBillPaymentGratuity AS gr
                    INNER JOIN PatientBillPayments AS pmt ON(pmt.PatientBillPaymentId = gr.PatientBillPaymentId)
                    INNER JOIN Providers AS prov ON(prov.ProviderId = gr.ProviderId)
                    INNER JOIN PatientBills AS pb ON(pb.PatientBillId = pmt.PatientBillId)
                    LEFT JOIN ServiceFacilities AS servfac ON(servfac.ServiceFacilityId = pb.IncomeFacilityId)
                    WHERE pmt.PatientBillId = ?billid
                        AND pmt.DeletedUserId = 0
                ) AS Table1
                ORDER BY ?OrderBy
                ";

            // Only the sort order depends on this value; the provider join inside the query reads
            // PatientBills.InvoiceType on its own. In that join, type 0 takes the enabled provider
            // linked to the line's IncomeUserId for charge types 5 and 6, and the bill's provider
            // otherwise. Types 1, 2 and 6 use ReceivedProviderId for received lines other than
            // type 40. They use the income-user provider for unreceived type 5 or 6 lines, and for
            // forfeit lines whose original item is unreceived. Any other invoice type uses the
            // bill's provider. When the chosen provider is NULL, the join uses provider id 0
            // rather than the bill's provider.
            int nInvoiceTypeId = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);

            string sOrderByFilter = "";

            // Invoice type 4 lists rows by price, highest first, then by charge type and line id.
            if(nInvoiceTypeId == 4)
            {
                sOrderByFilter = "totalprice DESC, chargetypeid, patientchargedetailid";
            }
            else
            {
                // OrderNumber ranks procedures 1, products 2 and gratuity rows 3, and puts any
                // other charge type at its id minus 3. For example, a type id of 7 lands at 4,
                // after the gratuity rows. Line id breaks ties.
                sOrderByFilter = "OrderNumber, patientchargedetailid";
            }

            // The ORDER BY clause is filled by text substitution rather than bound as a parameter,
            // since a bound value would sort by a constant. The substituted text comes from one of
            // the two literals above.
            sQuery = sQuery.Replace("?OrderBy", sOrderByFilter);

            // ?billid filters both halves of the union: charge lines match it by
            // PatientBillQuoteId and gratuities by the payment's PatientBillId. The flag is fixed
            // to Bill, so lines flagged as quotes are left out. GROUP BY on the line id keeps one
            // row per charge line even when a left join matches more than once.
            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillId },
                { "?billquoteflag", BillQuoteFlags.Bill },
                { "?ChargeTypesProcedure", ChargeTypes.Procedure },
                { "?ChargeTypesProduct", ChargeTypes.Product }
            };

            return Client.GetDataSet(sQuery, accountQueryParameters);
        }

        /// <summary>
        /// Returns the id and Diagcode of the bill's procedure lines that carry a diagnosis
        /// (Diagcode above 0). It excludes lines tied to a payment and lines that point at another
        /// line through PatientBillPaymentIdDetail.
        /// </summary>
        public DataTable GetInvoiceProceduresToUpdateRelatedDiagnoses(int nPatientBillId)
        {
            string sQuery =
                @"SELECT PatientChargeDetailId, Diagcode FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag AND ChargeTypeId = ?ChargeTypeId AND Diagcode > 0 AND PatientBillPaymentId = 0 AND PatientBillPaymentIdDetail = 0;";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?PatientBillId", nPatientBillId },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?ChargeTypeId", ChargeTypes.Procedure }
            };

            return Client.GetDataTable(sQuery, accountQueryParameters);
        }

        /// <summary>
        /// True when the bill or quote has at least one product line that still counts for stock:
        /// unpaid, tied to a payment with AddBackInventory set, or marked RefundTrade. Unlike the
        /// list query, the flag comes from the caller, so quotes can be checked as well as bills.
        /// </summary>
        public bool HasProductItems(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string sQuery = @"
                SELECT COUNT(pcd.PatientChargeDetailId)
                FROM patientchargedetail AS pcd
                WHERE pcd.patientbillquoteid = ?billid
                    AND pcd.billquoteflag = ?billquoteflag
                    AND pcd.Chargetypeid = ?Chargetypeid
                    AND (pcd.PatientBillPaymentId = 0 OR (pcd.PatientBillPaymentId != 0 AND pcd.AddBackInventory) OR IFNULL(pcd.RefundTrade, 0) = 1)
                GROUP BY pcd.patientbillquoteid";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?Chargetypeid", ChargeTypes.Product }
            };

            // Get the data
            return Client.GetValue<int>(sQuery, accountQueryParameters) > 0;
        }

        /// <summary>
        /// Does the same count as HasProductItems, but for procedure lines and without the
        /// AddBackInventory branch. A procedure line tied to a payment counts only when it is
        /// marked RefundTrade.
        /// </summary>
        public bool HasProcedureItems(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string sQuery = @"
                SELECT COUNT(pcd.PatientChargeDetailId)
                FROM patientchargedetail AS pcd
                WHERE pcd.patientbillquoteid = ?billid
                    AND pcd.billquoteflag = ?billquoteflag
                    AND pcd.Chargetypeid = ?Chargetypeid
                    AND (pcd.PatientBillPaymentId = 0 OR IFNULL(pcd.RefundTrade, 0) = 1)
                GROUP BY pcd.patientbillquoteid";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?Chargetypeid", ChargeTypes.Procedure }
            };

            // Get the data
            return Client.GetValue<int>(sQuery, accountQueryParameters) > 0;
        }

        /// <summary>
        /// Narrows the product check to lines whose stored Description equals one fixed text,
        /// keeping the same stock filter. The match uses the line's own Description column, not the
        /// view-built description that the list query shows.
        /// </summary>
        public bool HasCoverWellItem(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string sQuery = @"
                SELECT COUNT(pcd.PatientChargeDetailId)
                FROM patientchargedetail AS pcd
                WHERE pcd.patientbillquoteid = ?billid
                    AND pcd.billquoteflag = ?billquoteflag
                    AND pcd.Chargetypeid = ?Chargetypeid
                    AND pcd.Description = ?Description
                    AND (pcd.PatientBillPaymentId = 0 OR (pcd.PatientBillPaymentId != 0 AND pcd.AddBackInventory) OR IFNULL(pcd.RefundTrade, 0) = 1)
                GROUP BY pcd.patientbillquoteid";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?Chargetypeid", ChargeTypes.Product },
                { "?Description", "CoverWell by InjectSure Protection" }
            };

            // Get the data
            return Client.GetValue<int>(sQuery, accountQueryParameters) > 0;
        }

        /// <summary>
        /// True when any line of the bill or quote has Received 0. Unlike the other checks, there
        /// is no charge type or payment filter here, so lines tied to payments count too.
        /// </summary>
        public bool HasNotReceivedItems(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string sQuery = @"SELECT COUNT(pcd.PatientChargeDetailId) 
                            FROM PatientChargeDetail AS pcd 
                            WHERE pcd.PatientBillQuoteId = ?nPatientBillQuoteId AND pcd.BillQuoteFlag = ?nBillQuoteFlag AND pcd.Received = 0";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?nPatientBillQuoteId", nPatientBillQuoteId },
                { "?nBillQuoteFlag", nBillQuoteFlag }
            };

            // Get the data
            return Client.GetValue<int>(sQuery, accountQueryParameters) > 0;
        }

        /// <summary>
        /// Returns the product lines that still count for stock, ordered by charge type and id,
        /// with the product, facility, quantity and consignment columns an inventory pass works
        /// from. RefundTrade comes back as 0 when NULL, and PatientBillPaymentId tells paid rows
        /// apart from unpaid ones.
        /// </summary>
        public DataSet GetProductItemsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, bool bOnlyNotReceived)
        {
            string sQuery = @"
                SELECT PatientChargeDetailId, ProcedureProductId, IncomeFacilityId, Quantity, InventoryByConsignmentId, PatientBillPaymentId, IFNULL(RefundTrade, 0) AS RefundTrade
                FROM patientchargedetail
                WHERE 1=1 AND patientbillquoteid = ?billid
                    AND billquoteflag = ?billquoteflag
                    AND Chargetypeid = ?Chargetypeid
                    AND (PatientBillPaymentId = 0 OR (PatientBillPaymentId != 0 AND AddBackInventory) OR IFNULL(RefundTrade, 0) = 1)
                GROUP BY PatientChargeDetail.PatientChargeDetailId                    
                ORDER BY chargetypeid, patientchargedetailid;";

            // The optional filter is spliced in by replacing the '1=1' marker, which appears once
            // in the text, so the WHERE clause becomes '1=1 AND Received = 0'. Renaming the marker
            // or adding a second one would change what gets replaced.
            if(bOnlyNotReceived)
            {
                sQuery = sQuery.Replace("1=1", "1=1 AND Received = 0");
            }

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?Chargetypeid", ChargeTypes.Product }
            };

            // Get the data
            return Client.GetDataSet(sQuery, accountQueryParameters);
        }

        /// <summary>
        /// Sums Quantity over the bill's product lines for one product at one facility that still
        /// count for stock and have UpdatedInInventory 0. The line given by
        /// nCurrentPatientChargeDetailId is left out of the sum. A line with IncomeFacilityId 0
        /// counts as being at the default facility. For example, with nFacilityId 3 and
        /// nDefaultFacilityId 3, lines at 3 and at 0 are summed; with nFacilityId 5 and default 3,
        /// only lines at 5 are.
        /// </summary>
        public double GetQuantityByProductIdAndFacilityId(int nPatientBillId, int nProductId, int nFacilityId, int nDefaultFacilityId, int nCurrentPatientChargeDetailId)
        {
            string sQuery = @"
                SELECT SUM(Quantity)
                FROM PatientChargeDetail
                WHERE PatientBillQuoteId = ?nPatientBillId
                    AND BillQuoteFlag = ?BillQuoteFlag
                    AND ChargeTypeId = ?ChargeTypeId
                    AND (PatientBillPaymentId = 0 OR (PatientBillPaymentId != 0 AND AddBackInventory) OR IFNULL(RefundTrade, 0) = 1)
                    AND ProcedureProductId = ?ProductId
                    AND (IncomefacilityId = ?FacilityId OR (IncomefacilityId = 0 AND ?FacilityId = ?DefaultFacilityId))
                    AND UpdatedInInventory = 0
                    AND PatientChargeDetailId != ?CurrentPatientChargeDetailId
                ";

            // The bill flag is fixed here, unlike the checks above that take nBillQuoteFlag, so
            // only bill lines are summed.
            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?nPatientBillId", nPatientBillId },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?ChargeTypeId", ChargeTypes.Product },
                { "?ProductId", nProductId },
                { "?FacilityId", nFacilityId },
                { "?DefaultFacilityId", nDefaultFacilityId },
                { "?CurrentPatientChargeDetailId", nCurrentPatientChargeDetailId }
            };

            return Client.GetValue<double>(sQuery, accountQueryParameters);
        }

        /// <summary>
        /// Returns lines of the given charge type on one payment that have AddBackInventory 1. Each
        /// line is joined through PatientBillPaymentIdDetail to the line it refers to.
        /// RefundedItemUpdatedInInventory reports that referred line's UpdatedInInventory, or 0
        /// when the reference matches no line. The other columns match the inventory columns of
        /// GetProductItemsByPatientBillQuoteId. The charge type is a parameter here rather than
        /// fixed to products.
        /// </summary>
        public DataSet GetRefundProductItemsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nPatientBillPaymentId)
        {
            string sQuery = @"
                SELECT pcd.PatientChargeDetailId, pcd.ProcedureProductId, pcd.IncomeFacilityId, pcd.Quantity, pcd.InventoryByConsignmentId, IFNULL(RefundedItem.UpdatedInInventory, 0) AS RefundedItemUpdatedInInventory
                FROM PatientChargeDetail AS pcd
                LEFT JOIN PatientChargeDetail AS RefundedItem ON (RefundedItem.PatientChargeDetailId = pcd.PatientBillPaymentIdDetail)
                WHERE pcd.PatientBillQuoteId = ?billid
                    AND pcd.BillQuoteFlag = ?billquoteflag
                    AND pcd.ChargeTypeId = ?Chargetypeid
                    AND pcd.PatientBillPaymentId = ?PatientBillPaymentId
                    AND pcd.AddBackInventory = 1
                GROUP BY pcd.PatientChargeDetailId                    
                ORDER BY pcd.chargetypeid, pcd.patientchargedetailid;";

            Dictionary<string, object> accountQueryParameters = new Dictionary<string, object> {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?Chargetypeid", nChargeType },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };

            // Get the data
            return Client.GetDataSet(sQuery, accountQueryParameters);
        }
    }
}
