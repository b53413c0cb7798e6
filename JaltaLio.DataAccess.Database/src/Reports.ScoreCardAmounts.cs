/*
 * Builds report queries as SQL text for net revenue per patient, practice score-card totals and
 * conversion figures. Each query runs through Client with bound date parameters and returns either
 * a single total or tables. Optional provider, facility and coordinator filters arrive as
 * comma-separated id strings, which ToSafeIdList reduces to plain integers. They are spliced in by
 * replacing the "WHERE 0=0" marker, and each replacement keeps that marker so the next one can
 * chain after it. The net revenue and conversion data reports call Refresh methods before
 * querying.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using MimeKit;
using NLog;
using JaltaLio.MailExtension;
using System.Data.SqlTypes;
using TZConvert = TimeZoneConverter.TZConvert;
using JaltaLio.Tracing;
using System.Globalization;

namespace JaltaLio.DataAccess.Database {
    public partial class Reports : DataAccessObject, IReports {
        /// <summary>
        /// Returns three tables built from the same filtered per-patient base query; only the
        /// ?Fields list differs. tabla1 holds each patient's net total, tabla2 that total divided
        /// by the number of distinct bills, and tabla3 the bill count. Net per charge line is
        /// TotalAmount minus insurance refunds, adjustments, insurance write-offs and a prorated
        /// share of non-insurance write-offs. Rows are grouped by patient, sorted by Total
        /// descending and cut to nLimit when positive. Only after that are they filtered to Total
        /// &gt; 0, so fewer than nLimit rows can come back.
        /// </summary>
        public DataSet GetNetRevenueByPatient(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit) {
            DataSet dataSet = new DataSet();
            // strFields and str1 are overwritten for each of the three passes below; str1 holds
            // the finished SQL of the current pass.
            string strFields = "";
            string str1 = "";
            strProviders = ToSafeIdList(strProviders);
            strFacilities = ToSafeIdList(strFacilities);
            strCoordinators = ToSafeIdList(strCoordinators);
            // The innermost select yields one row per charge line of a locked, unvoided,
            // non-deleted bill whose InvoiceType is not 3. Provider and facility come from
            // tmp_PatientChargeDetailProcedureAndFacility and the coordinator from the bill's
            // first treatment plan, each 0 when absent. Refunds count only for InvoiceType 4 or 5.
            // On other invoice types, lines typed Procedure or Product are kept only when the
            // referenced row exists. NoInsuranceWriteOffs splits a bill's write-off payments by
            // line amount: a 200 line among unpaid lines totalling 1000, with 50 written off,
            // carries 200 / 1000 * 50 = 10.
            string sCommand = @"
                SELECT
                    *
                FROM
                (
                    SELECT
                        ?Fields
                    FROM
                    (
                        SELECT
                            Patients.PatientId AS PatientId,
                            Patients.lastname AS PatientLastname,
                            Patients.firstname AS PatientFirstname,
                            Patients.dob AS PatientDob,
                            PatientBills.PatientBillId AS PatientBillId,
                            PatientBills.BillDate AS BillDate,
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
                            LEFT JOIN Systemlist ON (Systemlist.Systemlistid = PatientChargeDetail.ChargeTypeId AND Systemlist.Systemlistgrouplabel = 'Charge Item Type' AND (Systemlist.Systemlistlabel = 'Procedure' OR Systemlist.Systemlistlabel = 'Product'))
                            LEFT JOIN Procedures ON (PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                            LEFT JOIN Products ON (PatientChargeDetail.ProcedureProductId = Products.ProductId)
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
                            AND IF( PatientBills.InvoiceType IN(4,5), 1=1,
                                    CASE IFNULL(Systemlist.Systemlistlabel, '')
                                        WHEN 'Procedure' THEN Procedures.ProcedureId > 0
                                        WHEN 'Product' THEN Products.ProductId > 0
                                        ELSE 1=1
                                    END
                            )
                    )
                    AS Temp
                    WHERE 0=0
                    GROUP BY
                        PatientId
                    ORDER
                        BY Total DESC
                    ?Limit
                )
                AS Temp2
                WHERE
                    Total > 0
                ";
            // The only "WHERE 0=0" in this query sits on the Temp level, so these filters test the
            // aliased ProviderId, ServiceFacilityId and CoordinatorId columns, where 0 stands for
            // a missing link. A line without a provider is therefore left out whenever a provider
            // filter is set, unless the list contains 0.
            if (!string.IsNullOrEmpty(strProviders))
                sCommand = sCommand.Replace("WHERE 0=0", "WHERE 0=0 AND ProviderId IN(" + strProviders + ") ");
            if (!string.IsNullOrEmpty(strFacilities))
                sCommand = sCommand.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilityId IN(" + strFacilities + ") ");
            if (!string.IsNullOrEmpty(strCoordinators))
                sCommand = sCommand.Replace("WHERE 0=0", "WHERE 0=0 AND CoordinatorId IN(" + strCoordinators + ") ");
            // The date range is always applied, on the calendar date of BillDate and inclusive at
            // both ends. Each replacement inserts right after the marker, so this one ends up
            // first in the chain, which does not change the result.
            sCommand = sCommand.Replace("WHERE 0=0", "WHERE 0=0 AND DATE(BillDate) BETWEEN DATE(?date1) AND DATE(?date2) ");
            string str2 = "";
            // ?Limit becomes "LIMIT n" only for a positive nLimit and disappears otherwise, so
            // zero or a negative value keeps every patient before the Total > 0 cut.
            if (nLimit > 0)
                str2 = "LIMIT " + nLimit.ToString();
            // str3 is the fully filtered template. Each pass below replaces ?Fields on a new
            // string returned by Replace, leaving str3 unchanged for the next pass.
            string str3 = sCommand.Replace("?Limit", str2);

            // Example: a patient with two bills netting 300 and 100 gets Total 400 in this pass,
            // 400 / 2 = 200 in the second pass and 2 in the third.
            strFields = "CONCAT(PatientLastname, ' ', PatientFirstname) AS Patients, PatientDob, SUM(TotalAmount - InsuranceRefunds - Adjustments - InsuranceWriteOffs - NoInsuranceWriteOffs) AS Total";
            str1 = str3.Replace("?Fields", strFields);
            // The same parameter map serves all three queries, since each binds only ?date1 and
            // ?date2.
            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?date1", dtStart},
                { "?date2", dtEnd}
            };
            // Runs before the first query because the inner select joins
            // tmp_PatientChargeDetailProcedureAndFacility for provider and facility; this single
            // call comes before all three passes.
            RefreshPatientChargeDetailProcedureAndFacility();
            // Copy gives a DataTable owned by no DataSet, which DataSet.Tables.Add requires. The
            // name set next identifies the table inside the returned DataSet.
            DataTable data1 = Client.GetDataTable(str1, mapParams).Copy();
            data1.TableName = "tabla1";
            dataSet.Tables.Add(data1);

            // Dividing by COUNT(DISTINCT PatientBillId) gives the average net per bill. ORDER BY,
            // LIMIT and Total > 0 now apply to that average, so the patient set and order can
            // differ from tabla1.
            strFields = "CONCAT(PatientLastname, ' ', PatientFirstname) AS Patients, PatientDob, (SUM(TotalAmount - InsuranceRefunds - Adjustments - InsuranceWriteOffs - NoInsuranceWriteOffs) / COUNT(DISTINCT(PatientBillId))) AS Total";
            str1 = str3.Replace("?Fields", strFields);
            DataTable data2 = Client.GetDataTable(str1, mapParams).Copy();
            data2.TableName = "tabla2";
            dataSet.Tables.Add(data2);

            // The base rows are not filtered on net amount, so a patient whose net is zero or
            // negative still appears here with a positive bill count.
            strFields = "CONCAT(PatientLastname, ' ', PatientFirstname) AS Patients, PatientDob, COUNT(DISTINCT(PatientBillId)) AS Total";
            str1 = str3.Replace("?Fields", strFields);
            DataTable data3 = Client.GetDataTable(str1, mapParams).Copy();
            data3.TableName = "tabla3";
            dataSet.Tables.Add(data3);

            return dataSet;
        }

        /// <summary>
        /// Sums TotalPrice of charge lines on InvoiceType 4 or 5 bills dated within the range,
        /// excluding voided and deleted bills and deleted patients. Provider and facility filters
        /// use the bill's ProviderId and IncomeFacilityId. bIncludePatient false limits the sum to
        /// patients having any PatientInsurance row, and bIncludeInsurance false to patients with
        /// none. With both false the two conditions exclude each other, and the result is 0 through
        /// IFNULL.
        /// </summary>
        public double GetPracticeScoreCardInsuranceChargeAmount(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance) {
            strProviderIds = ToSafeIdList(strProviderIds);
            strServiceFacilityIds = ToSafeIdList(strServiceFacilityIds);
            string strCmd = @"
                SELECT IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total
                FROM PatientChargeDetail
                    INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                    LEFT JOIN Procedures ON PatientChargeDetail.ProcedureProductid = Procedures.ProcedureId
                    LEFT JOIN vpatientchargedetaildescriptions ON PatientChargeDetail.PatientChargeDetailId = vpatientchargedetaildescriptions.PatientChargeDetailId
                WHERE 0=0 
                    AND PatientChargeDetail.BillQuoteFlag = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.InvoiceType IN (4, 5)
                    AND Patients.DeletedUserId = 0
                    AND DATE(PatientBills.BillDate) >= DATE(?dtStart) AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)
                ";

            // ToSafeIdList returns a string in every case, so Length can be read without a null
            // check.
            if (strProviderIds.Length > 0) {
                // Providers is left-joined, so a bill with no matching provider carries NULL here
                // and fails IN, the same as a bill for another provider.
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds + ")");
            }

            if (strServiceFacilityIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilityIds + ")");
            }

            if (bIncludePatient == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId IN (SELECT PatientId FROM PatientInsurance)");
            }

            if (bIncludeInsurance == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId NOT IN (SELECT PatientId FROM PatientInsurance)");
            }

            // The names ?dtStart and ?dtEnd match this query's placeholders, unlike the ?date1 and
            // ?date2 used by the net revenue and conversion reports.
            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?dtStart", dtStart},
                { "?dtEnd",dtEnd}
            };

            // IFNULL in the SELECT turns an empty match into 0, so GetValue<double> receives a
            // number.
            return Client.GetValue<double>(strCmd, mapParams);
        }

        /// <summary>
        /// Sums payment amounts dated within the range on InvoiceType 4 or 5 bills. Refunds and
        /// write-offs are left out, whether they are flagged on the payment or named by its type or
        /// method label. Here the patient and insurance flags test the payment's InsurancePayment
        /// column, not whether the patient has a PatientInsurance row.
        /// </summary>
        public double GetPracticeScoreCardInsurancePaymentAmount(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance) {
            strProviderIds = ToSafeIdList(strProviderIds);
            strServiceFacilityIds = ToSafeIdList(strServiceFacilityIds);
            // The label tests wrap the left-joined labels in IFNULL because NULL != 'refund' is
            // not true in SQL. Without it, payments with no matching type or method row would be
            // dropped from the total.
            string strCmd = @"
                SELECT IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total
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
                    AND PatientBillPayments.Refund = 0
                    AND IFNULL(PaymentTypes.Label, '') != 'refund'
                    AND IFNULL(PaymentMethods.Label, '') != 'refund'
                    AND PatientBillPayments.WriteOff = 0
                    AND IFNULL(PaymentTypes.Label, '') != 'write-off'
                    AND IFNULL(PaymentMethods.Label, '') != 'write-off'
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)
            ";

            if (strProviderIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds + ")");
            }

            if (strServiceFacilityIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilityIds + ")");
            }

            // With both flags false the query requires InsurancePayment = 1 AND InsurancePayment =
            // 0, which no row satisfies, so the result is 0.
            if (bIncludePatient == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBillPayments.InsurancePayment = 1");
            }

            if (bIncludeInsurance == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBillPayments.InsurancePayment = 0");
            }

            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?dtStart", dtStart},
                { "?dtEnd",dtEnd}
            };

            return Client.GetValue<double>(strCmd, mapParams);
        }

        /// <summary>
        /// Adds three kinds of reduction for InvoiceType 4 or 5 bills within the payment date
        /// range. These are line adjustments (units times amount) from insurance payments, the
        /// largest discount recorded per charge line, and payments marked as write-offs. The first
        /// branch carries "AND 1=0" and contributes nothing unless bIncludeInsurance is true. The
        /// outer query sums every row of the UNION ALL.
        /// </summary>
        public double GetPracticeScoreCardInsuranceAdjustmentAmount(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance) {
            strProviderIds = ToSafeIdList(strProviderIds);
            strServiceFacilityIds = ToSafeIdList(strServiceFacilityIds);
            // In the discount branch, GROUP BY PatientChargeDetailId with MAX makes each charge
            // line count its largest Discount once, even when several payments record it.
            // Discounts of 20, 20 and 15 across three payments on one line add 20. The write-off
            // branch takes a payment when its WriteOff flag is set or either label equals
            // 'write-off', and skips refunds.
            string strCmd = @"
                SELECT SUM(Total) AS Total 
                FROM ( 

                    SELECT
                        PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount AS Total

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
                        AND PatientBillPayments.InsurancePayment = 1
                        AND PatientBills.DeletedUserId = 0
                        AND PatientBills.Voided = 0
                        AND PatientBills.InvoiceType IN (4, 5)
                        AND Patients.DeletedUserId = 0
                        AND PatientChargeDetail.BillQuoteFlag = 0
                        AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)
                        AND 1=0

                    UNION ALL 

                    SELECT
                        IFNULL(MAX(PatientBillPaymentDetail.Discount), 0) AS Total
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

                    UNION ALL 

                    SELECT
                        IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total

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
                        AND PatientBillPayments.Refund = 0
                        AND IFNULL(PaymentTypes.Label, '') != 'refund'
                        AND IFNULL(PaymentMethods.Label, '') != 'refund'
                        AND (PatientBillPayments.WriteOff = 1 OR PaymentTypes.Label = 'write-off' OR PaymentMethods.Label = 'write-off')
                        AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)

                ) AS Total";

            // String.Replace swaps every occurrence, and this query has three "WHERE 0=0" markers,
            // one per branch. Each filter below therefore reaches all three branches alike.
            if (strProviderIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds + ")");
            }

            if (strServiceFacilityIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilityIds + ")");
            }

            if (bIncludePatient == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId IN (SELECT PatientId FROM PatientInsurance)");
            }

            if (bIncludeInsurance == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId NOT IN (SELECT PatientId FROM PatientInsurance)");
            }

            // Removing "AND 1=0" enables the insurance-adjustment branch. When bIncludeInsurance
            // is false that branch stays empty, leaving only discounts and write-offs in the sum.
            if (bIncludeInsurance == true) {
                strCmd = strCmd.Replace("AND 1=0", "");
            }

            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?dtStart", dtStart},
                { "?dtEnd",dtEnd}
            };

            return Client.GetValue<double>(strCmd, mapParams);
        }

        /// <summary>
        /// Sums refund payments in the range as positive numbers: an amount of -75 counts as 75 and
        /// an amount of 40 as 40. Write-off payments are excluded. A refund qualifies when it is
        /// flagged Refund = 1 or its type or method label is 'refund'.
        /// </summary>
        public double GetPracticeScoreCardInsuranceRefundAmount(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance) {
            strProviderIds = ToSafeIdList(strProviderIds);
            strServiceFacilityIds = ToSafeIdList(strServiceFacilityIds);
            // The final condition has the form A OR (B AND NOT A), since AND binds before OR. A is
            // a flagged refund whose original payment was an insurance payment, and B is any
            // flagged or labelled refund, so the whole condition equals A OR B. The flags below
            // narrow it to one side.
            string strCmd = @"
                SELECT
                    IFNULL(SUM(IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount)), 0) AS Total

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
                ";

            if (strProviderIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + strProviderIds + ")");
            }

            if (strServiceFacilityIds.Length > 0) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilityIds + ")");
            }

            // bIncludePatient false adds A alone, keeping only refunds of insurance payments.
            if (bIncludePatient == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND (PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1))");
            }

            // bIncludeInsurance false adds B AND NOT A, keeping refunds not traced to an insurance
            // payment. With both flags false the query requires A and NOT A together, so nothing
            // matches and the total is 0.
            if (bIncludeInsurance == false) {
                strCmd = strCmd.Replace("WHERE 0=0", "WHERE 0=0 AND (PatientBillPayments.Refund = 1 OR PaymentTypes.Label = 'refund' OR PaymentMethods.Label = 'refund') AND NOT (PatientBillPayments.Refund = 1 AND PatientBillPayments.PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE InsurancePayment = 1))");
            }

            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?dtStart", dtStart},
                { "?dtEnd",dtEnd}
            };

            return Client.GetValue<double>(strCmd, mapParams);
        }

        /// <summary>
        /// The SQL comes from getConversionQueryCount, built from the id lists, the RefDetailNames
        /// text and the logged-in user's id. Only the two dates are bound as parameters, so the
        /// built text has to refer to them as ?date1 and ?date2.
        /// </summary>
        public double GetConversionQueryCount(ConversionQueries queryId, DateTime dtStart, DateTime dtEnd, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds, List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames) {
            string strCmd = this.getConversionQueryCount(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, Client.LoggedUserId);
            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?date1", dtStart},
                { "?date2", dtEnd}
            };
            return Client.GetValue<double>(strCmd, mapParams);
        }

        /// <summary>
        /// Same flow as GetConversionQueryCount, with the SQL text taken from
        /// getConversionQueryDaysToConvert and a single double read back.
        /// </summary>
        public double GetConversionQueryDaysToConvert(ConversionQueries queryId, DateTime dtStart, DateTime dtEnd, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds, List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames) {
            string strCmd = this.getConversionQueryDaysToConvert(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, Client.LoggedUserId);
            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?date1", dtStart},
                { "?date2", dtEnd}
            };
            return Client.GetValue<double>(strCmd, mapParams);
        }
        /// <summary>
        /// Calls the consult and surgery Refresh methods for the same date range before building
        /// and running the query, then returns every row as a DataTable. The count and days methods
        /// above do not make these calls.
        /// </summary>
        public DataTable GetConversionQueryData(ConversionQueries queryId, DateTime dtStart, DateTime dtEnd, List<int> nCoordinatorIds, List<int> nProviderIds, List<int> nRefSourceIds, List<int> nRefDetailIds, List<int> nProceduresOfinterestIds, string RefDetailNames) {
            Client.Reports.RefreshConversionTemporaryTableConsults(true, dtStart, dtEnd);
            Client.Reports.RefreshConversionTemporaryTableSurgeries(true, dtStart, dtEnd);
            string strCmd = this.getConversionQueryData(queryId, nCoordinatorIds, nProviderIds, nRefSourceIds, nRefDetailIds, nProceduresOfinterestIds, RefDetailNames, Client.LoggedUserId);
            Dictionary<string, object> mapParams = new Dictionary<string, object>() {
                { "?date1", dtStart},
                { "?date2", dtEnd}
            };
            return Client.GetDataTable(strCmd, mapParams);
        }

        /// <summary>
        /// Turns a comma-separated id list into digits-only text that can be pasted into an IN
        /// (...) clause. Null or empty input is returned as an empty string, so callers skip the
        /// filter. Tokens that do not parse as a long are dropped, and each kept id is
        /// rewritten in invariant form: "3, x ,07" becomes "3,7".
        /// </summary>
        private static string ToSafeIdList(string strIds) {
            if (string.IsNullOrEmpty(strIds))
                return "";
            List<string> ids = new List<string>();
            // Split on ',' keeps empty tokens, such as the one between two adjacent commas. They
            // fail TryParse and are dropped, so "1,,2" becomes "1,2".
            foreach (string strId in strIds.Split(',')) {
                long nId;
                // NumberStyles.Integer accepts a leading sign, so "-4" is kept as "-4" and "+5" is
                // written back as "5". Only digits and a minus sign reach the SQL text.
                if (long.TryParse(strId.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nId))
                    ids.Add(nId.ToString(CultureInfo.InvariantCulture));
            }
            // When the input was non-empty but no token parsed, "NULL" is returned rather than "".
            // Callers then still add their filter, and IN (NULL) matches no row instead of the
            // filter disappearing.
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }
    }
}
