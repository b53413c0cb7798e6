/*
 * Builds three reports by starting each from a fixed SQL template and splicing optional filters
 * into its text through string replacement before running it through Client. Every filter is
 * injected by replacing the marker text WHERE 0=0 (and, for the adjustment report, AND 1=0), so
 * each marker must stay spelled exactly as written in every part of the query that should be
 * filtered. Date bounds always travel as ?-named parameters, while id lists pass through
 * ToSafeIdList and are concatenated into the SQL text. The net-revenue method runs one template
 * three times with different aggregate columns and returns the results as three tables of one
 * DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Returns adjustment rows for invoice types 4 and 5 whose payment date is in range, built
        /// from three UNION ALL branches with one column layout: line adjustments on insurance
        /// payments (type 0), charge-line discounts (type 1) and whole-payment write-offs (type 2).
        /// AdjustmentTypeId leads the ORDER BY, so the three kinds come out in that order, each
        /// sorted by bill date and bill. strProviderIds and strServiceFacilityIds must not be null,
        /// since their Length is read; an empty string means no filter.
        /// </summary>
        public DataSet GetPracticeScoreCardInsuranceAdjustmentDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
        {
            // The first branch ends with AND 1=0, so it returns nothing unless that text is
            // removed below. The discount branch groups by charge line and reports the largest
            // Discount among that line's payment details, kept only when it rounds to more than 0.
            // The write-off branch takes payments flagged WriteOff or labelled write-off by type
            // or method, and excludes anything flagged or labelled as a refund. Every branch
            // compares DATE() of PaymentDate with DATE() of both bounds, so the range covers whole
            // days inclusively and the time of day in dtStart or dtEnd is ignored.
            string strQuery = @"
                SELECT
                    0 AS AdjustmentTypeId,
                    'Adjustment' AS AdjustmentType,
                    PatientBills.PatientBillId AS PatientBillId,
                    PatientBills.BillDate AS BillDate,
                    PatientBills.BillName AS BillName,
                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                    Patients.DOB AS PatientDOB,
                    IFNULL(Providers.Provider, '') AS Provider,
                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                    PatientBillPaymentDetailAdjustments.PatientBillPaymentDetailAdjustmentId AS AdjustmentId,
                    PatientBillPayments.PaymentDate AS AdjustmentDate,
                    (PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount) AS AdjustmentAmount,
                    IFNULL(ListClaimAdjustmentReasons.Description, '') AS AdjustmentReason,
                    '' AS AdjustmentComments

                FROM PatientBillPaymentDetailAdjustments
                    LEFT JOIN {SharedTablesPrefix}ListClaimAdjustmentReasons ON (ListClaimAdjustmentReasons.ClaimAdjustmentReasonId = PatientBillPaymentDetailAdjustments.ClaimAdjustmentReasonId)
                    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetailAdjustments.PatientBillPaymentId)
                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                    INNER JOIN PatientChargeDetail ON (PatientChargeDetail.PatientChargeDetailId = PatientBillPaymentDetailAdjustments.PatientChargeDetailId)
                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)

                WHERE 0=0
                    AND PatientBillPayments.DeletedUserId = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (4, 5)
                    AND PatientChargeDetail.BillQuoteFlag = 0
                    AND Patients.DeletedUserId = 0
                    AND ROUND(PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount, 2) > 0
                    AND PatientBillPayments.InsurancePayment = 1
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)
                    AND 1=0
                    
                UNION ALL 

                SELECT
                    1 AS AdjustmentTypeId,
                    'Discount' AS AdjustmentType,
                    PatientBills.PatientBillId AS PatientBillId,
                    PatientBills.BillDate AS BillDate,
                    PatientBills.BillName AS BillName,
                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                    Patients.DOB AS PatientDOB,
                    IFNULL(Providers.Provider, '') AS Provider,
                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                    PatientBillPaymentDetail.PatientBillPaymentDetailID AS AdjustmentId,
                    PatientBillPayments.PaymentDate AS AdjustmentDate,
                    IFNULL(MAX(PatientBillPaymentDetail.Discount), 0) AS AdjustmentAmount,
                    '' AS AdjustmentReason,
                    '' AS AdjustmentComments

                FROM
                    PatientBillPaymentDetail
                    INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId)
                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                    INNER JOIN PatientChargeDetail ON (PatientChargeDetail.PatientChargeDetailId = PatientBillPaymentDetail.PatientChargeDetailId)
                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)

                WHERE 0=0
                    AND PatientBillPayments.DeletedUserId = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (4, 5)
                    AND PatientChargeDetail.BillQuoteFlag = 0
                    AND Patients.DeletedUserId = 0
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)
                GROUP BY PatientBillPaymentDetail.PatientChargeDetailId 
                HAVING ROUND(IFNULL(MAX(PatientBillPaymentDetail.Discount), 0), 2) > 0

                UNION ALL 

                SELECT
                    2 AS AdjustmentTypeId,
                    'Write-Off' AS AdjustmentType,
                    PatientBills.PatientBillId AS PatientBillId,
                    PatientBills.BillDate AS BillDate,
                    PatientBills.BillName AS BillName,
                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                    Patients.DOB AS PatientDOB,
                    IFNULL(Providers.Provider, '') AS Provider,
                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                    PatientBillPayments.PatientBillPaymentId AS AdjustmentId,
                    PatientBillPayments.PaymentDate AS AdjustmentDate,
                    PatientBillPayments.Amount AS AdjustmentAmount,
                    '' AS AdjustmentReason,
                    PatientBillPayments.Comments AS AdjustmentComments

                FROM PatientBillPayments
                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                    LEFT JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                    LEFT JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)

                WHERE 0=0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBillPayments.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (4, 5)
                    AND Patients.DeletedUserId = 0
                    AND PatientBillPayments.Refund = 0
                    AND IFNULL(PaymentTypes.Label, '') != 'refund'
                    AND IFNULL(PaymentMethods.Label, '') != 'refund'
                    AND (PatientBillPayments.WriteOff = 1 OR PaymentTypes.Label = 'write-off' OR PaymentMethods.Label = 'write-off')
                    AND ROUND(PatientBillPayments.Amount, 2) > 0
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)

                ORDER BY AdjustmentTypeId, BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, 
                    AdjustmentDate, AdjustmentAmount, AdjustmentReason, AdjustmentComments
                ";

            // String.Replace changes every occurrence, so this filter lands in all three branches;
            // because Providers is a LEFT JOIN, bills with no provider drop out once the filter is
            // on.
            if (strProviderIds.Length > 0)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + ToSafeIdList(strProviderIds) + ")");
            }

            // Each filter is inserted directly after WHERE 0=0, so stacked filters end up in
            // reverse order of application, which is harmless because they are all joined by AND.
            if (strServiceFacilityIds.Length > 0)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + ToSafeIdList(strServiceFacilityIds) + ")");
            }

            // Leaving out patient scope keeps only patients who have at least one PatientInsurance
            // row.
            if (!bIncludePatient)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId IN (SELECT PatientId FROM PatientInsurance)");
            }

            // Leaving out insurance scope keeps only patients with no PatientInsurance row; if
            // bIncludePatient is also false, the two clauses contradict each other and the result
            // is empty.
            if (!bIncludeInsurance)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId NOT IN (SELECT PatientId FROM PatientInsurance)");
            }

            // Only when insurance is included is the marker removed, which enables the adjustment
            // branch; for example, bIncludePatient true and bIncludeInsurance false returns just
            // the discounts and write-offs of uninsured patients.
            if (bIncludeInsurance)
            {
                strQuery = strQuery.Replace("AND 1=0", "");
            }

            // Keys match the ?dtStart and ?dtEnd markers that appear in all three branches.
            Dictionary<string, object> dctParams = new Dictionary<string, object>
            {
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd }
            };

            return Client.GetDataSet(strQuery, dctParams, nCommandTimeout);
        }
        /// <summary>
        /// Lists refunds for invoice types 4 and 5 in the date range, one row per refund payment,
        /// sorted by bill and then by refund details. Write-offs are excluded whether they are
        /// flagged or labelled. As in the adjustment report, strProviderIds and
        /// strServiceFacilityIds must be non-null, with an empty string meaning no filter, and the
        /// two bool flags narrow the result by splicing clauses after WHERE 0=0.
        /// </summary>
        public DataSet GetPracticeScoreCardInsuranceRefundDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
        {
            // RefundAmount reports the magnitude, so an Amount of -25.00 and one of 25.00 both
            // show as 25.00. The last condition has the form A OR (B AND NOT A). A is a flagged
            // refund whose original payment was an insurance payment. B is any payment flagged or
            // labelled refund. Because AND binds tighter than OR, the condition admits every
            // refund, split into the insurance and non-insurance groups that the flags below
            // choose between. The label tests use IFNULL, so payments with no type or method are
            // not excluded by them.
            string strQuery = @"
                SELECT
                    PatientBillPayments.PatientBillPaymentId,
                    PatientBills.PatientBillId AS PatientBillId,
                    PatientBills.BillDate AS BillDate,
                    PatientBills.BillName AS BillName,
                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                    Patients.DOB AS PatientDOB,
                    IFNULL(Providers.Provider, '') AS Provider,
                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                    PatientBillPayments.PaymentDate AS RefundDate,
                    IFNULL(PaymentMethods.Label,'') AS RefundMethod,
                    IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount) AS RefundAmount,
                    IFNULL(PatientBillPayments.Comments,'') AS RefundComments

                FROM PatientBillPayments
                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                    LEFT JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                    LEFT JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)

                WHERE 0=0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (4, 5)
                    AND Patients.DeletedUserId = 0
                    AND PatientBillPayments.DeletedUserId = 0
                    AND PatientBillPayments.WriteOff = 0
                    AND IFNULL(PaymentTypes.Label, '') != 'write-off'
                    AND IFNULL(PaymentMethods.Label, '') != 'write-off'
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)
                    AND ((PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1)) OR (PatientBillPayments.Refund = 1 OR PaymentTypes.Label = 'refund' OR PaymentMethods.Label = 'refund') AND NOT (PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1)))

                ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, 
                    RefundDate, RefundMethod, RefundAmount, RefundComments
                ";

            // As in the adjustment report, the provider and facility filters drop refunds on bills
            // that have no provider or facility, because both tables are LEFT JOINed.
            if (strProviderIds.Length > 0)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + ToSafeIdList(strProviderIds) + ")");
            }

            if (strServiceFacilityIds.Length > 0)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + ToSafeIdList(strServiceFacilityIds) + ")");
            }

            // Leaving out patient scope keeps only group A, refunds whose original payment was an
            // insurance payment; here the flags classify each refund payment rather than the
            // patient.
            if (!bIncludePatient)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND (PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1))");
            }

            // Leaving out insurance scope keeps only B AND NOT A: refunds not tied back to an
            // insurance payment, including those marked only by a refund label. With both flags
            // false, the clauses contradict each other and nothing is returned.
            if (!bIncludeInsurance)
            {
                strQuery = strQuery.Replace("WHERE 0=0", "WHERE 0=0 AND (PatientBillPayments.Refund = 1 OR PaymentTypes.Label = 'refund' OR PaymentMethods.Label = 'refund') AND NOT (PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1))");
            }

            Dictionary<string, object> dctParams = new Dictionary<string, object>
            {
                { "?dtStart", dtStart },
                { "?dtEnd", dtEnd }
            };

            return Client.GetDataSet(strQuery, dctParams, nCommandTimeout);
        }
        /// <summary>
        /// Ranks procedures by net revenue, revenue per hour and count performed on locked bills
        /// dated in the range, and returns tables tabla1, tabla2 and tabla3 in that order. All
        /// three share one template whose ?Fields and ?Limit placeholders are replaced as text.
        /// Each table is ordered and limited by its own Total, so the three tables may list
        /// different procedures. A null or empty id string means no filter, and an nLimit of 0 or
        /// less means no LIMIT.
        /// </summary>
        public DataSet GetNetRevenueByInvoiceProcedure(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
        {
            DataSet dsReport = new DataSet();

            string strFields = "";
            string strQuery = "";
            string strQueryNetRevenueByService = "";

            // The innermost query yields one row per charge line on locked, non-voided bills other
            // than invoice type 3. Correlated subqueries compute four deductions: refunded
            // payments (only on types 4 and 5), adjustments as units times amount, write-off
            // detail amounts, and, for other bill types, a proportional share of bill-level
            // write-offs. That share is the line's TotalAmount over the total of the bill's unpaid
            // lines, times the payments labelled write-off by both type and method. For example, a
            // 60 line on a 200 bill with 50 written off gets 15. Types 4 and 5 use ProcCode as the
            // name; other types need a matching procedure whose charge type is Procedure.
            strQueryNetRevenueByService = @"
                SELECT
                    *
                FROM
                (
                    SELECT
                        ?Fields
                    FROM
                    (
                        SELECT
                            PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
                            PatientBills.BillDate AS BillDate,
                            IFNULL(Procedures.ProcedureId, 0) AS ProcedureId,
                            PatientChargeDetail.ProcCode AS ProcCode,
                            CASE PatientBills.InvoiceType
                                WHEN 4 THEN PatientChargeDetail.ProcCode
                                WHEN 5 THEN PatientChargeDetail.ProcCode
                                ELSE IFNULL(Procedures.Name, '')
                            END AS ProcedureName,
                            PatientChargeDetail.Quantity AS Quantity,
                            PatientChargeDetail.ExpNumHours AS HoursEach,
                            PatientChargeDetail.TotalAmount AS TotalAmount,
                            IFNULL(
                            (
                              SELECT
                                SUM(IFNULL(PatientBillPaymentDetail.Payment, 0) * -1) AS Refund
                              FROM
                                PatientBillPaymentDetail
                                INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId)
                              WHERE
                                PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId
                                AND PatientBillPayments.Refund = 1
                                AND PatientBillPayments.DeletedUserId = 0
                                AND PatientBills.InvoiceType IN (4,5)
                            ), 0) AS InsuranceRefunds,
                            IFNULL(
                            (
                                SELECT
                                    IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                                FROM
                                    PatientBillPaymentDetailAdjustments
                                INNER JOIN patientbillpayments ON (PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid AND patientbillpayments.deleteduserid = 0)
                                WHERE
                                    PatientBillPaymentDetailAdjustments.patientchargedetailid = patientchargedetail.patientchargedetailid
                            ), 0) AS Adjustments,
                            IFNULL(
                            (
                                SELECT
                                    IFNULL(SUM(IFNULL((PatientBillWriteOffDetail.PatientWriteOff + PatientBillWriteOffDetail.InsuranceWriteOff), 0 )), 0) AS WriteOffs
                                FROM
                                    PatientBillWriteOffDetail
                                INNER JOIN PatientBillPayments ON (PatientBillWriteOffDetail.PatientBillPaymentid = PatientBillPayments.PatientBillPaymentid AND PatientBillPayments.DeletedUserid = 0)
                                WHERE
                                    PatientBillWriteOffDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId
                            ), 0) AS InsuranceWriteOffs,
                            IFNULL(
                            (
                                SELECT
                                (
                                    IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount, 0)
                                    /
                                    (
                                        SELECT
                                            IFNULL(SUM(Items.TotalAmount), 0) AS ItemsTotal
                                        FROM
                                            PatientChargeDetail AS Items
                                        WHERE
                                            Items.PatientBillQuoteId = PatientChargeDetail.PatientBillQuoteId
                                            AND Items.BillQuoteFlag = 0
                                            AND Items.PatientBillPaymentId = 0
                                    )
                                    *
                                    SUM(PatientBillPayments.Amount)
                                )
                                AS WriteOffs
                                FROM
                                    PatientBillPayments
                                    INNER JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                                    INNER JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)
                                    INNER JOIN PatientBills AS Invoices ON (Invoices.PatientBillId = PatientBillPayments.PatientBillId AND Invoices.InvoiceType NOT IN (4,5))
                                WHERE
                                    PatientBillPayments.PatientBillId = PatientBills.PatientBillId
                                    AND PatientBillPayments.DeletedUserId = 0
                                    AND LOWER(PaymentTypes.Label) = 'write-off'
                                    AND LOWER(PaymentMethods.Label) = 'write-off'
                                GROUP BY
                                    PatientBillPayments.PatientBillId
                            ), 0) AS NoInsuranceWriteOffs,
                            IFNULL(Providers.ProviderId, 0) AS ProviderId,
                            IFNULL(ServiceFacilities.ServiceFacilityId, 0) AS ServiceFacilityId,
                            IFNULL(Coordinators.CoordinatorId, 0) AS CoordinatorId
                        FROM 
                            PatientChargeDetail
                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                            INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                            LEFT JOIN Procedures ON (PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                            LEFT JOIN Systemlist ON (Systemlist.Systemlistid = PatientChargeDetail.ChargeTypeId AND Systemlist.Systemlistgrouplabel = 'Charge Item Type' AND Systemlist.Systemlistlabel = 'Procedure')
                            LEFT JOIN tmp_PatientChargeDetailProcedureAndFacility ON (PatientChargeDetail.PatientChargeDetailId = tmp_PatientChargeDetailProcedureAndFacility.PatientChargeDetailId)
                            LEFT JOIN Providers ON (tmp_PatientChargeDetailProcedureAndFacility.ProviderId = Providers.ProviderId)
                            LEFT JOIN ServiceFacilities ON (tmp_PatientChargeDetailProcedureAndFacility.ServiceFacilityId = ServiceFacilities.ServiceFacilityId)
                            LEFT JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanId1 = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN Coordinators ON (PatientTreatmentPlans.CoordinatorId = Coordinators.CoordinatorId)
                        WHERE 
                            PatientBills.DeletedUserId = 0
                            AND PatientBills.InvoiceType NOT IN (3)
                            AND PatientBills.Locked = 1
                            AND PatientBills.Voided = 0
                            AND Patients.DeletedUserId = 0
                            AND IFNULL(PatientTreatmentPlans.DeletedUserId, 0) = 0
                            AND CASE PatientBills.InvoiceType
                                WHEN 4 THEN PatientChargeDetail.ProcCode != ''
                                WHEN 5 THEN PatientChargeDetail.ProcCode != ''
                                ELSE IFNULL(Procedures.ProcedureId, 0) > 0 AND IFNULL(Systemlist.Systemlistid, 0) > 0
                            END
                    )
                    AS Temp
                    WHERE 0=0
                    GROUP BY
                        ProcedureId, ProcCode
                    ORDER
                        BY Total DESC
                    ?Limit
                )
                AS Temp2
                WHERE
                    Total > 0
                ";

            // Only the Temp level has WHERE 0=0, so every filter applies to individual charge
            // lines before they are grouped. ProviderId comes from
            // tmp_PatientChargeDetailProcedureAndFacility and is 0 when no match is found.
            // IsNullOrEmpty means null is accepted here, unlike in the two methods above.
            if (!string.IsNullOrEmpty(strProviders))
            {
                strQueryNetRevenueByService = strQueryNetRevenueByService.Replace("WHERE 0=0", "WHERE 0=0 AND ProviderId IN(" + ToSafeIdList(strProviders) + ") ");
            }

            // Facility id also comes from the tmp table, not from the bill's IncomeFacilityId.
            if (!string.IsNullOrEmpty(strFacilities))
            {
                strQueryNetRevenueByService = strQueryNetRevenueByService.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilityId IN(" + ToSafeIdList(strFacilities) + ") ");
            }

            // The coordinator is reached through the bill's PatientTreatmentPlanId1 plan, and
            // lines whose plan is deleted are already excluded.
            if (!string.IsNullOrEmpty(strCoordinators))
            {
                strQueryNetRevenueByService = strQueryNetRevenueByService.Replace("WHERE 0=0", "WHERE 0=0 AND CoordinatorId IN(" + ToSafeIdList(strCoordinators) + ") ");
            }

            // The date filter is always added. It uses BETWEEN on DATE() values, so both bounds
            // are inclusive whole days, and it tests BillDate rather than payment dates as the
            // scorecard reports do.
            strQueryNetRevenueByService = strQueryNetRevenueByService.Replace("WHERE 0=0", "WHERE 0=0 AND DATE(BillDate) BETWEEN DATE(?date1) AND DATE(?date2) ");

            string strLimitFields = "";
            // For example, nLimit 10 gives LIMIT 10; zero or a negative value leaves the
            // placeholder empty and returns every group.
            if (nLimit > 0)
            {
                strLimitFields = "LIMIT " + nLimit;
            }

            // LIMIT runs inside Temp2 after ORDER BY Total DESC, and Total > 0 is tested outside
            // it. Since non-positive totals sort last, that filter only shortens the list when
            // fewer than nLimit groups have a positive total.
            strQueryNetRevenueByService = strQueryNetRevenueByService.Replace("?Limit", strLimitFields);

            // Net revenue per procedure is the charge totals minus all four deductions, summed
            // over the lines grouped under each ProcedureId and ProcCode pair.
            strFields = "ProcedureName, SUM(TotalAmount - InsuranceRefunds - Adjustments - InsuranceWriteOffs - NoInsuranceWriteOffs) AS Total";

            // strQueryNetRevenueByService keeps its ?Fields placeholder, so each of the three
            // queries is built from the same template; assigning the result back to it would leave
            // later replacements nothing to replace.
            strQuery = strQueryNetRevenueByService.Replace("?Fields", strFields);

            Dictionary<string, object> _dctParams = new Dictionary<string, object>
            {
                {"?date1", dtStart},
                {"?date2", dtEnd }
            };

            // Called once, before any of the three queries, because the inner query joins
            // tmp_PatientChargeDetailProcedureAndFacility for provider and facility ids.
            RefreshPatientChargeDetailProcedureAndFacility();

            // Copy gives a table with no owning DataSet, which DataSet.Tables.Add requires.
            DataTable dtNetRevenueByService = Client.GetDataTable(strQuery, _dctParams).Copy();
            dtNetRevenueByService.TableName = "tabla1";
            dsReport.Tables.Add(dtNetRevenueByService);

            // Revenue per hour is the same net total divided by the summed Quantity times
            // HoursEach. For example, 900 over 3 units of 2 hours each gives 150. Ranking and the
            // limit now follow this ratio instead of revenue.
            strFields = "ProcedureName, ( SUM(TotalAmount - InsuranceRefunds - Adjustments - InsuranceWriteOffs - NoInsuranceWriteOffs) / IFNULL(SUM(Quantity * HoursEach), 0) ) AS Total";
            strQuery = strQueryNetRevenueByService.Replace("?Fields", strFields);

            DataTable dtAverageRevenueByHour = Client.GetDataTable(strQuery, _dctParams).Copy();
            dtAverageRevenueByHour.TableName = "tabla2";
            dsReport.Tables.Add(dtAverageRevenueByHour);

            // Procedures performed is Quantity less the units counted as refunded, using
            // ROUND(TotalAmount / Quantity) as the unit price. For example, 4 units totalling 400
            // count as 3 when 50 is refunded (any refund below one unit counts as 1), 2 when 180
            // is refunded (ROUND(1.8) is 2), and 0 once refunds reach 400.
            strFields = "ProcedureName, SUM( Quantity - IF(InsuranceRefunds > 0, IF(InsuranceRefunds >= TotalAmount, Quantity, IF(InsuranceRefunds < ROUND(TotalAmount / Quantity), 1, ROUND(InsuranceRefunds / ROUND(TotalAmount / Quantity)))), 0) )"
                            + "AS Total";
            strQuery = strQueryNetRevenueByService.Replace("?Fields", strFields);

            DataTable dtNumberOfProceduresPerformed = Client.GetDataTable(strQuery, _dctParams).Copy();
            dtNumberOfProceduresPerformed.TableName = "tabla3";
            dsReport.Tables.Add(dtNumberOfProceduresPerformed);

            return dsReport;
        }
    }
}
