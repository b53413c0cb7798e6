/*
 * Reads and rewrites the charge lines of a patient bill or quote. It builds the rows behind an
 * insurance balance view and a refund list, and it recomputes prices, income facility, zeroed
 * non-printing products and the operating-room fee line with its discounts and taxes. Each method
 * picks its rows by bill or quote id, usually with the bill/quote flag, and sends its SQL through
 * Client, which also supplies lookups for payments, credits, procedures, discounts and facility
 * settings. UpdateORCost gathers procedure charges into CostDetail objects and derives one total
 * cost, then spreads cost and discount across them in proportion. It then updates, inserts or
 * deletes the OR fee line before writing each procedure's share back.
 */
#region Usings
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Database.Common;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


#endregion

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Returns one DataSet of signed balance rows for each charge line of a single bill: the
        /// charge, insurance payments, payments, patient and insurance write-offs, adjustments and
        /// a prorated share of used credit. The first six parts only take bills that are neither
        /// deleted nor voided, with InvoiceType 4 or 5, and charge lines with Billquoteflag 0. The
        /// adjustments part filters by bill id alone, and the credit part by bill id and
        /// Billquoteflag 0. The three strings below are SQL fragments chosen by the insurance
        /// count.
        /// </summary>
        public DataSet GetInsuranceBalanceItems(int nPatientBillQuoteId, int nPatientInsuranceId, bool bBillToPatient, int nPatientInsuranceCount)
        {
            // When both the patient and insurance are responsible for payment,
            // Use Total Price because the Total Amount item does not include any patient payment that has not been distributed yet.
            string strPriceField = "ifnull(max(`patientbillpaymentdetail`.`Allowed`), `patientchargedetail`.`Totalprice`)";
            // Extra condition spliced inside the first part's payment join; when empty, every
            // non-deleted insurance payment of the bill joins.
            string strAdditionalFilter = "";
            // Amount of the Adjustments rows; stays the literal 0 unless the nested branch below
            // picks the summed adjustments.
            string strAddTotalAmount = "0";

            // Three outcomes. More than one insurance with more than one insurance payment
            // switches to TotalAmount plus adjustments. More than one insurance with at most one
            // such payment keeps the default: the largest joined Allowed, falling back to
            // Totalprice. One or no insurance narrows the join to the last insurance payment.
            if (nPatientInsuranceCount > 1)
            {
                // When this count is 0 or 1, strPriceField keeps its max(Allowed) default, with no
                // join filter and zero adjustments.
                if (Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillQuoteId) > 1)
                {
                    // The charge row then uses the stored TotalAmount as is, with no Allowed value
                    // from any payment.
                    strPriceField = "`patientchargedetail`.`TotalAmount`";
                    // Each adjustment contributes -(units × amount); units 2 and amount 15 give
                    // -30. The inner IFNULL turns a null product into 0 and the outer one turns an
                    // empty group into 0, grouped per charge detail in the adjustments part.
                    strAddTotalAmount = "IFNULL(SUM(IFNULL(-(PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0)";                    
                }
            }
            else
            {
                // Looked up only in this branch; the id is concatenated into the filter as an
                // integer literal rather than bound as a parameter.
                int nLastInsurancePaymentId = Client.PatientBillPayments.GetLastInsurancePatientBillPaymentId(nPatientBillQuoteId);
                // No max here: the filter below leaves at most one payment joined, so each charge
                // group reads Allowed from that payment's detail, or Totalprice when the charge
                // has none in it.
                strPriceField = "ifnull(`patientbillpaymentdetail`.`Allowed`, `patientchargedetail`.`Totalprice`)";
                // The leading "and" is needed because this text replaces ?ChargeFilter right after
                // `InsurancePayment` = 1 inside the join condition.
                strAdditionalFilter = "and `patientbillpayments`.`patientbillpaymentid` = " + nLastInsurancePaymentId.ToString();
            }

            // Both credit figures feed the Item Used Credit part. Its amount is -(used ×
            // (TotalPrice - TotalDiscount - paid) / credit): with credit 100, used 40, and a line
            // of price 60, discount 10 and nothing paid, it gives -(40 × 50 / 100) = -20. With
            // credit 0, MySQL division yields NULL and the IFNULL makes the amount 0.
            double dPatientBillCreditUsed = Client.PatientCreditDetail.GetCreditUsedByPatientBillId(nPatientBillQuoteId);
            double dPatientBillCredit = Client.PatientCreditDetail.GetCreditByPatientBillId(nPatientBillQuoteId);

            // Eight SELECTs joined by UNION ALL, each producing the same nine columns so they
            // stack. An insurance payment on a charge appears three times: summed and negated in
            // the second part under the label Charge, positive per payment as Insurance Charge,
            // and negated per payment as Payment. The Payment part also includes non-insurance
            // payments, with Insurance taken from the payment's own flag. Every row sets
            // ModifiesBalance to 1.
            var strQuery = @"
                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    ?ChargeAmount AS `Amount`,
                    ?nPatientInsuranceId AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    if((?bBillToPatient = 1),0,1) AS `Insurance`,
                    _latin1'Charge' AS `DetailType`,
                    `patientbills`.`billdate` AS `RealDetailDate`
                from ((((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`))))
                    left join `patientbillpayments` on(((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0)
                        and (`patientbillpayments`.`InsurancePayment` = 1 ?ChargeFilter))))
                    left join `patientbillpaymentdetail` on(((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)
                        and (`patientbillpayments`.`patientbillpaymentid` = `patientbillpaymentdetail`.`patientbillpaymentid`))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5)))
                group by `patientchargedetail`.`Patientchargedetailid`

                union all

                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    -ifnull(sum(`patientbillpaymentdetail`.`Payment`), 0) AS `Amount`,
                    ?nPatientInsuranceId AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    if((?bBillToPatient = 1),0,1) AS `Insurance`,
                    _latin1'Charge' AS `DetailType`,
                    `patientbills`.`billdate` AS `RealDetailDate`
                from ((((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`))))
                    left join `patientbillpayments` on(((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0)
                        and (`patientbillpayments`.`InsurancePayment` = 1))))
                    left join `patientbillpaymentdetail` on(((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)
                        and (`patientbillpayments`.`patientbillpaymentid` = `patientbillpaymentdetail`.`patientbillpaymentid`))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5)))
                group by `patientchargedetail`.`Patientchargedetailid`

                union all

                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    `patientbillpaymentdetail`.`Payment` AS `Amount`,
                    `patientbillpayments`.`PatientInsuranceId` AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    1 AS `Insurance`,
                    _latin1'Insurance Charge' AS `DetailType`,
                    `patientbillpayments`.`paymentdate` AS `RealDetailDate`
                from (((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`)))
                    join `patientbillpayments` on(((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0)
                        and (`patientbillpayments`.`InsurancePayment` = 1))))
                    join `patientbillpaymentdetail` on(((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)
                    and (`patientbillpayments`.`patientbillpaymentid` = `patientbillpaymentdetail`.`patientbillpaymentid`))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5)))

                union all

                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    -(`patientbillpaymentdetail`.`Payment`) AS `Amount`,
                    `patientbillpayments`.`PatientInsuranceId` AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    `patientbillpayments`.`InsurancePayment` AS `Insurance`,
                    _latin1'Payment' AS `DetailType`,
                    `patientbillpayments`.`paymentdate` AS `RealDetailDate`
                from (((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`)))
                    join `patientbillpaymentdetail` on((`patientchargedetail`.`Patientchargedetailid` = `patientbillpaymentdetail`.`patientchargedetailid`)))
                    join `patientbillpayments` on(((`patientbillpaymentdetail`.`patientbillpaymentid` = `patientbillpayments`.`patientbillpaymentid`)
                        and (`patientbillpayments`.`deleteduserid` = 0))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5)))

                union all

                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    -(`patientbillwriteoffdetail`.`PatientWriteOff`) AS `Amount`,
                    0 AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    0 AS `Insurance`,
                    _latin1'Patient Write-Off' AS `DetailType`,
                    `patientbillpayments`.`paymentdate` AS `RealDetailDate`
                from (((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`)))
                    join `patientbillpayments` on(((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0))))
                    join `patientbillwriteoffdetail` on(((`patientchargedetail`.`Patientchargedetailid` = `patientbillwriteoffdetail`.`patientchargedetailid`)
                        and (`patientbillpayments`.`patientbillpaymentid` = `patientbillwriteoffdetail`.`patientbillpaymentid`))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5)))

                union all

                select `patientbills`.`patientbillid` AS `patientbillid`,
                    `patientchargedetail`.`Patientchargedetailid` AS `PatientChargeDetailId`,
                    cast(`patientbills`.`billdate` as date) AS `DetailDate`,
                    -(`patientbillwriteoffdetail`.`InsuranceWriteOff`) AS `Amount`,
                    ?nPatientInsuranceId AS `PatientInsuranceId`,
                    1 AS `ModifiesBalance`,
                    1 AS `Insurance`,
                    _latin1'Insurance Write-Off' AS `DetailType`,
                    `patientbillpayments`.`paymentdate` AS `RealDetailDate`
                from ((((`patientchargedetail`
                    join `patientbills` on((`patientchargedetail`.`Patientbillquoteid` = `patientbills`.`patientbillid`))))
                    join `patientbillpayments` on(((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0))))
                    join `patientbillwriteoffdetail` on(((`patientchargedetail`.`Patientchargedetailid` = `patientbillwriteoffdetail`.`patientchargedetailid`)
                        and (`patientbillpayments`.`patientbillpaymentid` = `patientbillwriteoffdetail`.`patientbillpaymentid`))))
                where ((`patientchargedetail`.`Billquoteflag` = 0)
                    and (`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`PatientBillId` = ?nBillId)
                    and (`patientbills`.`InvoiceType` in (4,5))) 

                union all

                SELECT 
                    PatientBills.PatientBillId AS PatientBillId, 
                    PatientBillPaymentDetailAdjustments.PatientChargeDetailId AS PatientChargeDetailId, 
                    CAST(`PatientBills`.`BillDate` AS DATE) AS `DetailDate`, 
                    ?Adjustments AS `Amount`, 
                    ?nPatientInsuranceId AS `PatientInsuranceId`, 
                    1 AS `ModifiesBalance`, 
                    1 AS `Insurance`, 
                    _latin1'Adjustments' AS `DetailType`, 
                    `PatientBills`.`BillDate` AS `RealDetailDate` 
                FROM PatientBillPaymentDetailAdjustments 
                INNER JOIN PatientBillPayments ON ( 
                    PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid 
                    AND patientbillpayments.deleteduserid = 0 ) 
                INNER JOIN PatientBills ON (PatientBillPayments.PatientBillId = PatientBills.PatientBillId)
                WHERE PatientBills.PatientBillId = ?nBillId
                GROUP BY 
                    PatientBillPaymentDetailAdjustments.PatientChargeDetailId

                union all

                SELECT
                    PatientChargeDetail.PatientBillQuoteId AS PatientBillId,
                    PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
                    PatientBills.BillDate AS DetailDate,
                    IFNULL(-(?dPatientBillCreditUsed * (PatientChargeDetail.TotalPrice - PatientChargeDetail.TotalDiscount - IFNULL(SUM(PatientBillPaymentDetail.Payment), 0)) / ?dPatientBillCredit), 0) AS Amount,
                    0 AS PatientInsuranceId,
                    1 AS ModifiesBalance,
                    0 AS Insurance,
                    'Item Used Credit' AS DetailType,
                    PatientBills.BillDate AS RealDetailDate
                FROM PatientChargeDetail
                INNER JOIN PatientBills ON(PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId)
                LEFT JOIN PatientBillPayments ON(PatientBills.PatientBillId = PatientBillPayments.PatientBillId AND PatientBillPayments.DeletedUserId = 0)
                LEFT JOIN PatientBillPaymentDetail ON(PatientChargeDetail.PatientChargeDetailId = PatientBillPaymentDetail.PatientChargeDetailId AND PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId)
                WHERE PatientChargeDetail.PatientBillQuoteId = ?nBillId
                    AND PatientChargeDetail.Billquoteflag = 0
                GROUP BY
                    PatientChargeDetail.PatientChargeDetailId;";

            // Plain text substitution, not parameter binding: these placeholders carry SQL
            // expressions, so they must be swapped in before Client.GetDataSet binds the named
            // values below. The order of the three Replace calls does not matter, because no
            // placeholder name contains another.
            strQuery = strQuery.Replace("?ChargeAmount", strPriceField);
            strQuery = strQuery.Replace("?ChargeFilter", strAdditionalFilter);
            strQuery = strQuery.Replace("?Adjustments", strAddTotalAmount);

            // ?nBillId appears in every part. ?nPatientInsuranceId fills PatientInsuranceId in the
            // two Charge parts, the insurance write-off part and the adjustments part.
            // ?bBillToPatient sets Insurance to 0 in the two Charge parts when billing the
            // patient, else 1.
            var parameters = new Dictionary<string, object>
            {
                {"?bBillToPatient", bBillToPatient},
                {"?nPatientInsuranceId", nPatientInsuranceId},
                {"?dPatientBillCreditUsed", dPatientBillCreditUsed},
                {"?dPatientBillCredit", dPatientBillCredit},
                {"?nBillId", nPatientBillQuoteId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Lists the original charge lines of a bill or quote that can be refunded against one
        /// payment, each paired with what that payment already refunds. Original lines have
        /// PatientBillPaymentId 0. Refund lines are rows on the same bill and flag that carry the
        /// payment id and point back through PatientBillPaymentIdDetail.
        /// </summary>
        public DataSet GetItemsToRefundForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            // Quantity2 and TotalAmount2 flip the sign of the linked refund line. With no refund
            // line, TotalAmount2 falls back to the flipped payment detail amount for that charge
            // and payment, then to 0. Traded, refund-trade and forfeited lines are excluded, with
            // NULL counting as 0. Product lines for the cover-well product are excluded, while
            // other charge types pass through the 1=1 branch of the IF. Rows are sorted by charge
            // type, then id.
            string strQuery = @"
                SELECT 
                    PatientChargeDetail.PatientChargeDetailId, 
                    IFNULL(vPatientChargeDetailDescriptions.Description, '') AS Description, 
                    PatientChargeDetail.Quantity, 
                    PatientChargeDetail.TotalAmount, 
                    PatientChargeDetail.TaxAmount,
                    IFNULL(-PatientChargeDetail2.Quantity, 0) AS Quantity2, 
                    IFNULL(-PatientChargeDetail2.TotalAmount, IFNULL(-PatientBillPaymentDetail.Payment, 0)) AS TotalAmount2,
                    IFNULL(PatientChargeDetail2.AddBackInventory, 0) AS AddBackInventory,
                    PatientChargeDetail.ChargeTypeId
                FROM PatientChargedetail
                    LEFT JOIN vPatientChargeDetailDescriptions ON(PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailDescriptions.PatientChargeDetailId)
                    LEFT JOIN PatientChargeDetail AS PatientChargeDetail2 ON(
                        PatientChargeDetail2.PatientBillquoteId = ?billid AND
                        PatientChargeDetail2.BillQuoteFlag = ?billquoteflag AND
                        PatientChargeDetail2.PatientBillPaymentId = ?patientbillpaymentid AND
                        PatientChargeDetail2.PatientBillPaymentIdDetail = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN PatientBillPaymentDetail ON(
                        PatientBillPaymentDetail.PatientBillId = ?patientbillid2 AND
                        PatientBillPaymentDetail.PatientBillPaymentId = ?patientbillpaymentid2 AND 
                        PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                WHERE PatientChargeDetail.PatientBillQuoteId = ?billid
                    AND PatientChargeDetail.BillQuoteFlag = ?billquoteflag
                    AND PatientChargeDetail.PatientBillPaymentId = 0
                    AND IFNULL(PatientChargeDetail.Traded, 0) = 0
                    AND IFNULL(PatientChargeDetail.RefundTrade, 0) = 0
                    AND IFNULL(PatientChargeDetail.Forfeited, 0) = 0
                    AND IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0
                    AND IFNULL(PatientChargeDetail.ForfeitedItem, 0) = 0
                    AND IF(PatientChargeDetail.ChargeTypeId = ?nChargeTypeProduct, PatientChargeDetail.ProcedureProductId NOT IN (?nProductCoverWell), 1=1)
                ORDER BY PatientChargeDetail.ChargeTypeId, PatientChargeDetail.PatientChargeDetailId";

            // A single id is passed, so NOT IN (?nProductCoverWell) tests each product line
            // against that one value.
            int nProductCoverWellId = Client.Products.GetIdForCoverWell();

            // ?billid and ?billquoteflag each appear twice in the text under one name. The
            // payment-detail join uses the separately named ?patientbillid2 and
            // ?patientbillpaymentid2, which carry the same values.
            var parameters = new Dictionary<string, object>
            {
                {"?billid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?patientbillpaymentid", nPatientBillPaymentId},
                {"?patientbillid2", nPatientBillQuoteId},
                {"?patientbillpaymentid2", nPatientBillPaymentId},
                {"?nChargeTypeProduct", ChargeTypes.Product},
                {"?nProductCoverWell", nProductCoverWellId}
            };

            return Client.GetDataSet(strQuery, parameters);
        }

        /// <summary>
        /// Sets the income facility on every charge line of one charge type in a bill or quote; no
        /// other column changes.
        /// </summary>
        public void UpdateIncomeLocationByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nFacilityId)
        {
            string strQuery = @"
                UPDATE patientchargedetail SET IncomeFacilityId = ?facilityid
                    WHERE patientbillquoteid = ?billid AND billquoteflag = ?billquoteflag AND Chargetypeid = ?Chargetypeid;";
            var parameters = new Dictionary<string, object>
            {
                {"?billid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?Chargetypeid", nChargeType},
                {"?facilityid", nFacilityId}
            };
            // Runs the update without reporting how many lines it touched.
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Recomputes line totals from quantity and unit price for every original line
        /// (PatientBillPaymentId 0) of a bill or quote, keeping the stored TotalDiscount.
        /// </summary>
        public void UpdateProcedureCostsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // MySQL applies single-table UPDATE assignments left to right, so TotalAmount reads
            // the new TotalPrice. Quantity 3, PriceEach 20 and TotalDiscount 5 give TotalPrice 60
            // and TotalAmount 55. Swapping the two assignments would make TotalAmount use the old
            // price.
            string strQuery = @"
                UPDATE PatientChargeDetail SET
                    TotalPrice = Quantity * PriceEach, 
                    TotalAmount = TotalPrice - TotalDiscount
                WHERE PatientBillQuoteId = ?patientbillid AND 
                    BillQuoteFlag = ?billquoteflag AND 
                    PatientBillPaymentId = 0;";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag}
            };
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Zeroes price, hours, discount and tax fields on the lines of one charge type in a bill
        /// or quote whose ProcedureProductId matches a product flagged DontPrint.
        /// </summary>
        public void UpdateDontPrintByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType)
        {
            // Multi-table UPDATE: the join to Products in WHERE selects the rows, and only
            // PatientChargeDetail columns are written. Lines with no matching product row stay
            // unchanged.
            string strQuery = @"
                UPDATE PatientChargeDetail, Products SET
                    PatientChargeDetail.PriceEach = 0,
                    PatientChargeDetail.ExpNumHours = 0,
                    PatientChargeDetail.TotalPrice = 0,
                    PatientChargeDetail.TotalDiscount = 0,
                    PatientChargeDetail.TotalAmount = 0,
                    PatientChargeDetail.Tax1 = 0,
                    PatientChargeDetail.Tax2 = 0,
                    PatientChargeDetail.TaxAmount1 = 0,
                    PatientChargeDetail.TaxAmount2 = 0,
                    PatientChargeDetail.TaxAmount = 0
                WHERE PatientChargeDetail.ProcedureProductId = Products.ProductId
                    AND Products.DontPrint = 1
                    AND PatientChargeDetail.BillQuoteFlag = ?billquoteflag
                    AND PatientChargeDetail.ChargeTypeId = ?chargetypeid
                    AND PatientChargeDetail.PatientBillQuoteId = ?patientbillid;";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillid", nPatientBillQuoteId},
                {"?billquoteflag", nBillQuoteFlag},
                {"?chargetypeid", nChargeType}
            };
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Recalculates line value, discount total and amount for the lines from
        /// getUpdatePriceItems, using the procedure fee and expected hours for the given provider
        /// and facility. Lines flagged fixed are skipped, as are lines whose expected hours come
        /// back 0 or less. Stored discounts are only read and re-evaluated here, never rewritten.
        /// </summary>
        public void UpdatePrice(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int nProviderId, int nFacilityId)
        {
            // A null or empty table means no line is updated.
            DataTable dt = getUpdatePriceItems(nPatientBillQuoteId, nBillQuoteFlag, nChargeType);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!Convert.ToBoolean(dr["fixed"]))
                        {
                            // Column 0 of the row is taken as the charge line id; the other values
                            // are read by name.
                            int nPatientChargeDetailId = Convert.ToInt32(dr[0]);
                            int nProcedureId = Convert.ToInt32(dr["procedureproductid"]);
                            double nQuantity = Convert.ToDouble(dr["quantity"]);
                            double nExpNumHours = Client.Procedures.GetExpNumHoursByIdAndProviderAndServiceFacility(nProcedureId, nProviderId, nFacilityId, false);
                            // Both lookups run for every non-fixed line, before the hours check
                            // decides whether the line changes.
                            double nFees = Client.Procedures.GetFeesByIdAndProviderAndServiceFacility(nProcedureId, nProviderId, nFacilityId);

                            if (nExpNumHours > 0)
                            {
                                DataSet sds = Client.PatientDiscounts.GetAll(nPatientBillQuoteId, nBillQuoteFlag, nPatientChargeDetailId);
                                double nOldTotalDiscounts = 0;
                                // The value passed on as price-each is quantity times fee:
                                // quantity 2 and fee 50 give 100. Percentage discounts below are
                                // taken of this figure.
                                double nPriceEach = nQuantity * nFees;
                                foreach (DataRow sdr in sds.Tables[0].Rows)
                                {
                                    double nPatientDiscountValue = 0;
                                    int nPatientDiscountSchemeId = Convert.ToInt32(sdr["discountschemeid"]);
                                    double nPatientDiscountValue2 = Convert.ToDouble(sdr["discountvalue"]);
                                    // Scheme 0 is a percentage of the line value, 1 a flat amount
                                    // and 2 an amount per unit; any other scheme id adds nothing.
                                    // With line value 100 and quantity 2, scheme 0 value 10 gives
                                    // 10, scheme 1 value 7 gives 7, and scheme 2 value 5 gives 10.
                                    if (nPatientDiscountSchemeId == 0)
                                    {
                                        nPatientDiscountValue = nPriceEach * (nPatientDiscountValue2 / 100.0);
                                    }
                                    else if (nPatientDiscountSchemeId == 1)
                                    {
                                        nPatientDiscountValue = nPatientDiscountValue2;
                                    }
                                    else if (nPatientDiscountSchemeId == 2)
                                    {
                                        nPatientDiscountValue = nPatientDiscountValue2 * nQuantity;
                                    }
                                    nOldTotalDiscounts += nPatientDiscountValue;
                                }
                                // Continuing the example: 100 - 27 = 73. Discounts larger than the
                                // value give a negative amount.
                                double nTotalAmount = nPriceEach - nOldTotalDiscounts;

                                // Writes fee, hours, line value, discount total and amount to the
                                // line in one call.
                                updatePriceItem(nPatientChargeDetailId, nFees, nExpNumHours, nPriceEach, nOldTotalDiscounts, nTotalAmount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the operating-room fee line of a bill or quote from its procedure charges. It
        /// derives a total OR cost, either from an hour-based table or from each procedure's
        /// facility cost depending on the facility's OR fee type. It spreads cost and discount
        /// across the procedure lines by share, then updates, inserts or deletes the OR fee line
        /// and records facility discounts on it.
        /// </summary>
        public void UpdateORCost(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeORFee, int nProviderId, int nFacilityId,
            bool bDontAdd, DateTime dtInvoiceDate, int nChargeTypeAnesthesia, int nChargeTypeProduct, int nPatientId, int nGiftCardHistoryAction, string strComputerName,
            string strComputerUserName)
        {
            // Sum of procedure hours in hour-based mode; it is used as a duration, not money.
            double nCost = 0;
            // A value of 1 selects facility-cost mode. Any other value, including 0 when the
            // facility has no OR discount row, selects hour-based mode.
            int nCostType = 0;
            double nTotalFees = 0.0;
            int nSlidingScaleType = 0;
            double nSlidingScale1 = 0;
            double nSlidingScale2 = 0;
            double nSlidingScale3 = 0;
            double nSlidingScale4 = 0;
            double nSlidingScale5 = 0;
            // Position among procedure lines with a nonzero facility cost; it picks one of the
            // five sliding-scale percentages.
            int nIndex = 0;
            // Holds the total OR cost throughout; every proportional share below divides by it.
            double nTotalDiscount = 0;
            // Sum of the per-line sliding-scale discounts in facility-cost mode. It is later added
            // to the OR fee line's discount and recorded as an amount discount.
            double nAddTotalDiscount = 0;
            bool bDefaultTax1 = false;
            bool bDefaultTax2 = false;
            // Id of an existing OR fee line; it stays 0 when the bill has none, which steers the
            // later update, delete or insert.
            int nPatientChargeDetailIdORFee = 0;
            double nPatientDiscount = 0;

            // One entry per procedure line, carrying its id, price, hours and facility cost plus
            // the cost and discount shares computed for it.
            List<CostDetail> cds = new List<CostDetail>();

            // A missing row leaves every scale setting at 0, which means hour-based mode and no
            // per-line sliding-scale discount.
            DataRow dr = getORDiscountsByFacilityId(nFacilityId);
            if (dr != null)
            {
                nCostType = Convert.ToInt32(dr["orfeetype"]);
                nSlidingScaleType = Convert.ToInt32(dr["ordiscountschemeid"]);
                nSlidingScale1 = Convert.ToDouble(dr["ordiscount1"]);
                nSlidingScale2 = Convert.ToDouble(dr["ordiscount2"]);
                nSlidingScale3 = Convert.ToDouble(dr["ordiscount3"]);
                nSlidingScale4 = Convert.ToDouble(dr["ordiscount4"]);
                nSlidingScale5 = Convert.ToDouble(dr["ordiscount5"]);
            }

            DataTable sdt = getORProcedureCharges(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure, nFacilityId);
            if (sdt != null)
            {
                if (sdt.Rows.Count > 0)
                {
                    foreach (DataRow sdr in sdt.Rows)
                    {
                        CostDetail cd = new CostDetail();
                        cd.Id = Convert.ToInt32(sdr["patientchargedetailid"]);
                        cd.Price = Convert.ToDouble(sdr["priceeach"]);
                        cd.Hours = Convert.ToDouble(sdr["hours"]);
                        cd.Cost = 0.0;
                        cd.Discount = 0.0;
                        cd.FacilityCost = Convert.ToDouble(sdr["facilitycost"]);

                        nTotalFees += cd.Price;
                        // Hour-based mode sums hours; facility-cost mode sums each facility cost
                        // straight into the total.
                        if (nCostType != 1)
                        {
                            nCost += cd.Hours;
                        }
                        else
                        {
                            nTotalDiscount += cd.FacilityCost;
                        }

                        cds.Add(cd);
                    }
                }
            }

            if (nCostType != 1)
            {
                if (nCost > 0)
                {
                    // Hours are counted in quarter-hour steps, shifted to a 0-based index and
                    // clamped to 0..39. For example, 1.5 hours gives 6 - 1 = 5, 0.1 hours gives -1
                    // clamped to 0, and 10 hours or more gives 39.
                    int nTime = (int)(nCost / 0.25);
                    nTime = nTime - 1;
                    if (nTime < 0)
                    {
                        nTime = 0;
                    }
                    if (nTime > 39)
                    {
                        nTime = 39;
                    }
                    // The value is read from column 2 plus the index, so index 5 reads column 7.
                    // If the facility has no row, the total stays 0 and every share computes to 0.
                    DataRow drORCost = Client.ORCost.GetByServiceFacilityId(nFacilityId);
                    if (drORCost != null)
                    {
                        nTotalDiscount = Convert.ToDouble(drORCost[2 + nTime]);
                    }
                    // Each line gets total × its hours ÷ total hours: a total of 300 over lines of
                    // 1 and 2 hours gives 100 and 200. The nCost > 0 check guards this division.
                    foreach (CostDetail cd in cds)
                    {
                        cd.Cost = (((nTotalDiscount * cd.Hours) / nCost));
                    }
                }
            }
            else
            {
                foreach (CostDetail cd in cds)
                {
                    // Lines with zero facility cost are skipped entirely: they keep Cost and
                    // Discount at 0 and do not advance the position.
                    if (cd.FacilityCost != 0)
                    {
                        nIndex++;
                        double nCostDiscount = 0;
                        // Only scheme 3 gives per-line percentages. The sixth and later qualifying
                        // lines match no case and get 0 percent. A facility cost of 200 at 10
                        // percent gives a discount of 20.
                        if (nSlidingScaleType == 3)
                        {
                            double nSlidingScale = 0.0;
                            switch (nIndex)
                            {
                                case 1:
                                    nSlidingScale = nSlidingScale1;
                                    break;
                                case 2:
                                    nSlidingScale = nSlidingScale2;
                                    break;
                                case 3:
                                    nSlidingScale = nSlidingScale3;
                                    break;
                                case 4:
                                    nSlidingScale = nSlidingScale4;
                                    break;
                                case 5:
                                    nSlidingScale = nSlidingScale5;
                                    break;
                            }
                            nCostDiscount = (nSlidingScale * cd.FacilityCost) / 100.0;
                            nAddTotalDiscount += nCostDiscount;
                        }
                        // In this mode each line's cost share is its own facility cost, which was
                        // already summed into the total.
                        cd.Cost = cd.FacilityCost;
                        cd.Discount = nCostDiscount;
                    }
                }
            }

            //Add Taxes
            dr = Client.ServiceFacilities.GetById(nFacilityId);
            if (dr != null)
            {
                int nTaxType1 = Convert.ToInt32(dr["ORTaxType1"]);
                int nTaxType2 = Convert.ToInt32(dr["ORTaxType2"]);
                bool bDefaultTax = Convert.ToBoolean(dr["DefaultTaxOR"]);
                bool bDefaultTax11 = Convert.ToBoolean(dr["DefaultTaxOR1"]);
                bool bDefaultTax21 = Convert.ToBoolean(dr["DefaultTaxOR2"]);

                // When neither OR tax type is set, the single DefaultTaxOR flag drives tax 1 and
                // tax 2 is off. Otherwise each flag needs both its own default and a tax type
                // above 0.
                if (nTaxType1 < 1 && nTaxType2 < 1)
                {
                    bDefaultTax1 = bDefaultTax;
                    bDefaultTax2 = false;
                }
                else
                {
                    bDefaultTax1 = bDefaultTax11 && nTaxType1 > 0;
                    bDefaultTax2 = bDefaultTax21 && nTaxType2 > 0;
                }
            }

            // An existing OR fee line overrides the facility defaults with its own tax flags, so
            // the line keeps the flags it already has.
            DataRow drTaxDetail = getTaxDetailByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeORFee);
            if (drTaxDetail != null)
            {
                nPatientChargeDetailIdORFee = Convert.ToInt32(drTaxDetail["patientchargedetailid"]);
                bDefaultTax1 = Convert.ToBoolean(drTaxDetail["tax1"]);
                bDefaultTax2 = Convert.ToBoolean(drTaxDetail["tax2"]);
            }

            // For an existing line these steps run in order: unlink skipped discounts and delete
            // duplicated cost items, drop discounts not entered by a user, then read the remaining
            // discount total. The total is therefore taken after the removals.
            if (nPatientChargeDetailIdORFee > 0)
            {
                Client.PatientChargeDetailSkipPatientDiscounts.Delete(nBillQuoteFlag, nPatientBillQuoteId,
                    nChargeTypeORFee, nPatientChargeDetailIdORFee);
                deleteDuplicatedCostItems(nPatientChargeDetailIdORFee, nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeORFee);
            }

            if (nPatientChargeDetailIdORFee > 0)
            {
                Client.PatientDiscounts.DeleteNotUserEntry(nPatientChargeDetailIdORFee);
            }

            if (nPatientChargeDetailIdORFee > 0)
            {
                // The fetched discount is spread over procedure lines by cost share: a discount of
                // 30 on a total of 300 gives a line of cost 100 an extra 10. The zero check below
                // stops the division when there is no cost.
                nPatientDiscount = Client.PatientDiscounts.GetTotalDiscount(nPatientBillQuoteId, nBillQuoteFlag,
                    nPatientChargeDetailIdORFee, 1, nTotalDiscount);

                if (nTotalDiscount != 0)
                {
                    foreach (CostDetail cd in cds)
                    {
                        cd.Discount += (nPatientDiscount * cd.Cost / nTotalDiscount);
                    }
                }
            }

            // The number of procedure charges on the bill selects the facility's OR sliding
            // discount percentage for that count and cost type.
            int nCount = countByPatientBillQuoteIdAndChageType(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeProcedure);

            double nORSlidingScale = getORSlidingDiscount(nFacilityId, nCount, nCostType);
            // A percentage of the total cost: 300 at 5 percent gives 15, spread by cost share the
            // same way as above.
            double nAddORDiscount = nTotalDiscount * nORSlidingScale / 100.0;
            if (nTotalDiscount != 0)
            {
                foreach (CostDetail cd in cds)
                {
                    cd.Discount += (nAddORDiscount * cd.Cost / nTotalDiscount);
                }
            }
            // The OR fee line's discount ends up as the remaining recorded discounts plus this
            // sliding discount plus the per-line facility-cost discounts.
            nPatientDiscount += nAddORDiscount;
            nPatientDiscount += nAddTotalDiscount;

            if (nPatientChargeDetailIdORFee > 0)
            {
                // An existing line is kept and updated when it has a positive cost or is linked to
                // other items. Otherwise it is removed through this class's Delete, with the
                // passed charge types, patient and computer details. The | operator evaluates both
                // sides.
                bool bIsConnected = isPatientChargeDetailTiedToOtherItems(nPatientChargeDetailIdORFee);
                if (nTotalDiscount > 0 | bIsConnected)
                {
                    updateCostItemById(nPatientChargeDetailIdORFee, nTotalDiscount, nPatientDiscount, bDefaultTax1, bDefaultTax2, nProviderId,
                        nFacilityId);
                }
                else
                {
                    this.Delete(new List<int> { nPatientChargeDetailIdORFee }, nBillQuoteFlag, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeProcedure,
                        nChargeTypeProduct, nPatientId, nGiftCardHistoryAction, strComputerName, strComputerUserName);
                }
            }
            else if ((nBillQuoteFlag == 0 && nTotalDiscount > 0 && !bDontAdd) || (nBillQuoteFlag == 1 && nTotalDiscount > 0))
            {
                // A new OR fee line is created only with a positive cost, and for flag 0 only when
                // bDontAdd is false; any flag other than 0 or 1 never inserts. The returned id
                // enables the discount inserts below.
                nPatientChargeDetailIdORFee = insertCostItem(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeORFee, dtInvoiceDate,
                    nTotalDiscount, nPatientDiscount, bDefaultTax1, bDefaultTax2, nProviderId, nFacilityId);
            }

            // Discount records need the line id, so they come after the update or insert. The
            // sliding discount is stored as its percentage with 0 as the second argument. The next
            // insert stores the facility-cost discounts as an amount with 1 there. Both use the
            // facility discount reason from global settings.
            if (nPatientChargeDetailIdORFee > 0 && nAddORDiscount > 0)
            {

                int nFacilityDiscountReasonId = Client.GlobalSettings.GetFacilityDiscountReasonIdById();

                Client.PatientDiscounts.Insert(nPatientChargeDetailIdORFee, 0, nORSlidingScale,
                    nFacilityDiscountReasonId, "", false, 0, 0, 0, 0, 0, 0, 0);
            }

            if (nPatientChargeDetailIdORFee > 0 && nAddTotalDiscount > 0)
            {
                int nFacilityDiscountReasonId = Client.GlobalSettings.GetFacilityDiscountReasonIdById();

                Client.PatientDiscounts.Insert(nPatientChargeDetailIdORFee, 1, nAddTotalDiscount,
                    nFacilityDiscountReasonId, "", false, 0, 0, 0, 0, 0, 0, 0);
            }

            // Writes each procedure line's cost and discount share last, including lines whose
            // shares stayed 0.
            foreach (CostDetail cd in cds)
            {
                updateORCostDiscountById(cd.Id, cd.Cost, cd.Discount);
            }
        }
    }
}
