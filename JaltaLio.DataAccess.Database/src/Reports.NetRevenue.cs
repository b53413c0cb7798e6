/*
 * Builds MySQL report queries over locked, non-voided invoice charge lines and returns their
 * results as DataSets for net-revenue reports. Each method starts from one SQL template and
 * splices optional provider, facility and coordinator ID filters into it by text replacement on
 * the "WHERE 0=0" marker. It then fills the ?Fields and, where present, ?Limit placeholders and
 * runs the SQL through Client, with the dates bound as ?date1 and ?date2. Every method calls
 * RefreshPatientChargeDetailProcedureAndFacility before querying, and all three templates join
 * tmp_PatientChargeDetailProcedureAndFacility for provider and facility IDs. The first two methods
 * run one filtered template twice with different aggregates and return two tables; the third
 * unions nine one-row queries into a single table with one column per month.
 */
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess.Database;
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        /// <summary>
        /// Returns a DataSet with two tables grouped by product: "tabla1" holds each product's
        /// charge total less prorated write-offs, and "tabla3" holds its summed quantity. Both
        /// tables share the same provider, facility, coordinator, bill-date and limit filters, and
        /// both keep only groups whose Total is above zero.
        /// </summary>
        public DataSet GetNetRevenueByInvoiceProduct(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
        {
            DataSet ds = new DataSet();

            string strFields = "";
            string strSQL = "";

            // The inner query yields one row per product charge line: the INNER JOINs to Products
            // and to the Systemlist entry labelled 'Product' drop any other kind of line.
            // NoInsuranceWriteOffs spreads the bill's 'write-off' payments over its unpaid lines
            // in proportion to each line's amount. For example, a line of 200 on a bill whose
            // lines total 1000, with write-offs of 50, gets 200 / 1000 * 50 = 10. A line with a
            // nonzero PatientBillPaymentId gets 0. With no write-off rows the subquery returns no
            // row, and MySQL returns NULL when dividing by zero; in both cases the IFNULL turns
            // the result into 0.
            string strSQLTemplate = @"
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
                            IFNULL(Products.ProductId, 0) AS ProductId,
                            IFNULL(Products.ProductName, '') AS ProductName,
                            PatientChargeDetail.Quantity AS Quantity,
                            PatientChargeDetail.TotalAmount AS TotalAmount,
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
                            INNER JOIN Products ON (PatientChargeDetail.ProcedureProductId = Products.ProductId)
                            INNER JOIN Systemlist ON (Systemlist.Systemlistid = PatientChargeDetail.ChargeTypeId AND Systemlist.Systemlistgrouplabel = 'Charge Item Type' AND Systemlist.Systemlistlabel = 'Product')
                            LEFT JOIN tmp_PatientChargeDetailProcedureAndFacility ON (PatientChargeDetail.PatientChargeDetailId = tmp_PatientChargeDetailProcedureAndFacility.PatientChargeDetailId)
                            LEFT JOIN Providers ON (tmp_PatientChargeDetailProcedureAndFacility.ProviderId = Providers.ProviderId)
                            LEFT JOIN ServiceFacilities ON (tmp_PatientChargeDetailProcedureAndFacility.ServiceFacilityId = ServiceFacilities.ServiceFacilityId)
                            LEFT JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanId1 = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN Coordinators ON (PatientTreatmentPlans.CoordinatorId = Coordinators.CoordinatorId)
                        WHERE 
                            PatientBills.DeletedUserId = 0
                            AND PatientBills.InvoiceType NOT IN (3,4,5)
                            AND PatientBills.Locked = 1
                            AND PatientBills.Voided = 0
                            AND Patients.DeletedUserId = 0
                            AND IFNULL(PatientTreatmentPlans.DeletedUserId, 0) = 0
                            AND IFNULL(Products.ProductId, 0) > 0 AND IFNULL(Systemlist.Systemlistid, 0) > 0
                    )
                    AS Temp
                    WHERE 0=0
                    GROUP BY
                        ProductId
                    ORDER
                        BY Total DESC
                    ?Limit
                )
                AS Temp2
                WHERE
                    Total > 0
                ";

            //---------------------------------------------------------------
            //-- Build up the 2 data tables
            //-- { ProductName, TotalAmount }, { ProductName, Qty }
            //---------------------------------------------------------------

            if (!string.IsNullOrEmpty(strProviders))
            {
                // The template holds "WHERE 0=0" exactly once, on the outer query over Temp. Each
                // replacement keeps the marker at the front of its output, so later replacements
                // still find it and stack their conditions with AND. The IDs are tested against
                // the IFNULL'd columns, so lines with no provider, facility or coordinator carry
                // 0.
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND ProviderId IN(" + SanitizeIdList(strProviders) + ") ");
            }
            // Same marker replacement as the provider filter, tested against ServiceFacilityId
            // taken from the tmp table row for the charge line.
            if (!string.IsNullOrEmpty(strFacilities))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilityId IN(" + SanitizeIdList(strFacilities) + ") ");
            }
            // Same marker replacement, tested against CoordinatorId reached through the bill's
            // PatientTreatmentPlanId1 plan.
            if (!string.IsNullOrEmpty(strCoordinators))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND CoordinatorId IN(" + SanitizeIdList(strCoordinators) + ") ");
            }

            // The date range is always added. DATE() on both sides drops the time of day, so both
            // end days are included whole; dtStart and dtEnd are bound later as parameters and not
            // spliced into the text.
            strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND DATE(BillDate) BETWEEN DATE(?date1) AND DATE(?date2) ");

            string sLimit = "";
            // With nLimit of zero or less, ?Limit becomes empty and every product group is
            // returned.
            if (nLimit > 0)
            {
                // LIMIT sits inside Temp2, after ORDER BY Total DESC but before the outer "Total >
                // 0" filter. With nLimit 5, the top five groups are taken first, and any of them
                // with Total of zero or less are then dropped, so fewer than five rows can come
                // back.
                sLimit = "LIMIT " + nLimit.ToString();
            }
            // ?Limit and ?Fields are template markers replaced in the text. Only ?date1 and ?date2
            // stay in the SQL for parameter binding.
            strSQLTemplate = strSQLTemplate.Replace("?Limit", sLimit);

            // Net revenue per product is the sum of TotalAmount minus NoInsuranceWriteOffs over
            // its lines. Any replacement for ?Fields must define a column named Total, because the
            // template's ORDER BY and the outer WHERE both refer to it.
            strFields = "ProductName, SUM(TotalAmount - NoInsuranceWriteOffs) AS Total";
            // strSQLTemplate itself is left with ?Fields in place so the second query can be built
            // from the same filtered text.
            strSQL = strSQLTemplate.Replace("?Fields", strFields);
            // The same parameter dictionary serves both queries run below.
            Dictionary<string, object> prepStmtVals = new Dictionary<string, object>
            {
                {"?date1", dtStart},
                {"?date2", dtEnd}
            };

            // Called before either query runs; the template's provider and facility IDs come from
            // tmp_PatientChargeDetailProcedureAndFacility.
            RefreshPatientChargeDetailProcedureAndFacility();

            // Copy() returns a table that belongs to no DataSet, which lets Tables.Add take it.
            DataTable dt1 = Client.GetDataTable(strSQL, prepStmtVals).Copy();
            dt1.TableName = "tabla1";

            ds.Tables.Add(dt1);

            // Second pass over the same filtered rows, with the same grouping, ordering and limit,
            // but ranking products by summed Quantity instead of net amount.
            strFields = "ProductName, SUM(Quantity) AS Total";
            strSQL = strSQLTemplate.Replace("?Fields", strFields);

            // The ordering and limit are applied to quantity here, so this table can list
            // different products from "tabla1".
            DataTable dt3 = Client.GetDataTable(strSQL, prepStmtVals).Copy();
            dt3.TableName = "tabla3";

            ds.Tables.Add(dt3);

            return ds;
        }

        /// <summary>
        /// Returns a DataSet with two tables grouped by the referral source label: "tabla1" holds
        /// net revenue after refunds, adjustments and write-offs, and "tabla2" holds the count of
        /// distinct patients. Both tables share the same filters, limit and positive-Total rule as
        /// the product report.
        /// </summary>
        public DataSet GetNetRevenueByReferralSource(DateTime dtStart, DateTime dtEnd, string strProviders, string strFacilities, string strCoordinators, int nLimit)
        {
            DataSet ds = new DataSet();

            string strFields = "";
            string strSQL = "";

            // Each inner row is a charge line paired with a referral source row for its bill.
            // Because that join is INNER, bills without a referral row are dropped. A bill with
            // several distinct referral rows contributes each line once per source.
            // RefSourceLabel_Detail shows the label alone when RefSourceId is 0 or less and the
            // label is 'None Selected'; otherwise it shows "label / detail". InsuranceRefunds
            // negates the refund payment details for the line, so a detail of -50 gives 50, and it
            // is nonzero only on bills of InvoiceType 4 or 5. Adjustments sums units * amount, and
            // InsuranceWriteOffs sums the patient and insurance write-off columns.
            string strSQLTemplate = @"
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
                            Patients.PatientId AS PatientId,
                            PatientBills.BillDate AS BillDate,
                            vpatientbillsreferralsourcedata.RefSourceId AS RefSourceId,
                            vpatientbillsreferralsourcedata.RefSourceLabel AS RefSourceLabel,
                            vpatientbillsreferralsourcedata.RefSourceDetail AS RefSourceDetail,
                            CONCAT(vpatientbillsreferralsourcedata.RefSourceId, '-', vpatientbillsreferralsourcedata.RefSourceDetail) AS RefSourceId_Detail,
                            IF(vpatientbillsreferralsourcedata.RefSourceId <= 0 AND vpatientbillsreferralsourcedata.RefSourceLabel = 'None Selected', vpatientbillsreferralsourcedata.RefSourceLabel, CONCAT(vpatientbillsreferralsourcedata.RefSourceLabel, ' / ', vpatientbillsreferralsourcedata.RefSourceDetail)) AS RefSourceLabel_Detail,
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
                            INNER JOIN ( SELECT * FROM vpatientbillsreferralsourcedata GROUP BY PatientBillId, PatientId, RefSourceId, RefSourceLabel, RefSourceDetail ORDER BY PatientId, PatientBillId ) AS vpatientbillsreferralsourcedata ON (vpatientbillsreferralsourcedata.PatientBillId = PatientBills.PatientBillId)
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
                                        ELSE 1=0
                                    END
                            )
                    )
                    AS Temp
                    WHERE 0=0
                    GROUP BY
                        RefSourceLabel_Detail
                    ORDER
                        BY Total DESC, RefSourceLabel_Detail ASC
                    ?Limit
                )
                AS Temp2
                WHERE
                    Total > 0
                ";

            //---------------------------------------------------------------
            //-- Build up the 2 data tables
            //-- { Label, Total }, { Label, Patients }
            //---------------------------------------------------------------

            if (!string.IsNullOrEmpty(strProviders))
            {
                // Same stacking filter replacements as in the product report; each keeps "WHERE
                // 0=0" so the next one still matches.
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND ProviderId IN(" + SanitizeIdList(strProviders) + ") ");
            }
            if (!string.IsNullOrEmpty(strFacilities))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilityId IN(" + SanitizeIdList(strFacilities) + ") ");
            }
            if (!string.IsNullOrEmpty(strCoordinators))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND CoordinatorId IN(" + SanitizeIdList(strCoordinators) + ") ");
            }

            // The bill-date range is added on every call, inclusive of both end days.
            strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND DATE(BillDate) BETWEEN DATE(?date1) AND DATE(?date2) ");

            string sLimit = "";
            // The LIMIT falls before the outer "Total > 0" filter, so it caps the ranked groups
            // before the non-positive ones are removed.
            if (nLimit > 0)
            {
                sLimit = "LIMIT " + nLimit.ToString();
            }
            strSQLTemplate = strSQLTemplate.Replace("?Limit", sLimit);

            // Net per source is TotalAmount minus InsuranceRefunds, Adjustments,
            // InsuranceWriteOffs and NoInsuranceWriteOffs, summed per label. For example, a line
            // of 500 with a refund of 50, adjustments of 20, write-offs of 30 and no prorated
            // write-off adds 400.
            strFields = "RefSourceLabel_Detail, SUM(TotalAmount - InsuranceRefunds - Adjustments - InsuranceWriteOffs - NoInsuranceWriteOffs) AS Total";
            strSQL = strSQLTemplate.Replace("?Fields", strFields);
            Dictionary<string, object> prepStmtVals = new Dictionary<string, object>
            {
                {"?date1", dtStart},
                {"?date2", dtEnd}
            };

            // Run before the queries, since the template joins
            // tmp_PatientChargeDetailProcedureAndFacility for provider and facility IDs.
            RefreshPatientChargeDetailProcedureAndFacility();

            // As in the product report, Copy() detaches the table so it can be added to this
            // DataSet.
            DataTable dt1 = Client.GetDataTable(strSQL, prepStmtVals).Copy();
            dt1.TableName = "tabla1";

            ds.Tables.Add(dt1);

            // COUNT(DISTINCT PatientId) counts a patient once per source, however many lines or
            // bills they have under it. Ties in the count are ordered by label.
            strFields = "RefSourceLabel_Detail, COUNT(DISTINCT(PatientId)) AS Total";
            strSQL = strSQLTemplate.Replace("?Fields", strFields);

            DataTable dt2 = Client.GetDataTable(strSQL, prepStmtVals).Copy();
            dt2.TableName = "tabla2";

            ds.Tables.Add(dt2);

            return ds;
        }

        /// <summary>
        /// Returns one table, "tabla1", of received, unpaid charge lines on locked bills of
        /// InvoiceType 2, pivoted into one column per calendar month of the range. Its nine rows
        /// are built from one template that differs only in the Systemlist label filter and the
        /// aggregate fields used.
        /// </summary>
        public DataSet GetCosmeticSurgeriesNetRevenueByReceivedDate(DateTime dtStart, DateTime dtEnd, string strProviders, string strSurgeonFacilities, string strOrFacilities, string strCoordinators)
        {
            string strSQL = "";
            string strFields = "";
            string strFields2 = "";
            string strFields3 = "";

            DateTime Date1 = dtStart;
            // The loop walks calendar months starting on the first of dtStart's month, and it
            // stops once a month start passes dtEnd. Each month adds one column to all three
            // field lists.
            for (Date1 = (new DateTime(dtStart.Year, dtStart.Month, 1)); Date1 <= dtEnd; Date1 = Date1.AddMonths(1))
            {
                // d and d2 clip each month to the requested range. When the range runs from the
                // 15th of one month to the 10th of the month two later, it gives three columns:
                // the first covers the 15th to that month's last day, the middle one covers the
                // whole month, and the last covers the 1st to the 10th.
                DateTime d = Date1;
                // Going to the first of the next month and back one day gives this month's last
                // day, whatever its length.
                DateTime d2 = Date1.AddMonths(1).AddDays(-1);
                if (d < dtStart) d = dtStart;
                if (d2 > dtEnd) d2 = dtEnd;

                // The three lists gain columns in step, so a separator is needed in all of them
                // whenever the first one already has a column.
                if (strFields.Length > 0)
                {
                    strFields = strFields + ", ";
                    strFields2 = strFields2 + ", ";
                    strFields3 = strFields3 + ", ";
                }
                // Each column sums TotalAmount for lines received within that month's clipped
                // bounds and 0 otherwise. The alias is the month name and year formatted with the
                // current culture, so the column headers follow the thread's culture.
                strFields = strFields + "IFNULL(SUM(IF(DATE(PatientChargeDetail.ReceivedDate) BETWEEN '" + d.ToString("yyyy-MM-dd") + "' AND '" + d2.ToString("yyyy-MM-dd") + "', PatientChargeDetail.TotalAmount, 0)), 0) AS `" + Date1.ToString("MMMM yyyy") + "`";
                // The hours list multiplies Quantity by ExpNumHours per line within the month.
                strFields2 = strFields2 + "IFNULL(SUM(IF(DATE(PatientChargeDetail.ReceivedDate) BETWEEN '" + d.ToString("yyyy-MM-dd") + "' AND '" + d2.ToString("yyyy-MM-dd") + "', PatientChargeDetail.Quantity * PatientChargeDetail.ExpNumHours, 0)), 0) AS `" + Date1.ToString("MMMM yyyy") + "`";
                // The cases list counts distinct bills with a line received that month; the IF
                // yields null outside the month, and COUNT skips nulls.
                strFields3 = strFields3 + "IFNULL(COUNT(DISTINCT(IF(DATE(PatientChargeDetail.ReceivedDate) BETWEEN '" + d.ToString("yyyy-MM-dd") + "' AND '" + d2.ToString("yyyy-MM-dd") + "', PatientBills.PatientBillId, null))), 0) AS `" + Date1.ToString("MMMM yyyy") + "`";
            }

            // A SELECT with aggregates and no GROUP BY returns exactly one row. Each of the nine
            // queries built from this template therefore adds one row to the union. Filters here
            // go straight onto joined table columns. Surgeon facilities come through the tmp
            // table, while OR facilities come from PatientBills.ProcFacilityId. The outer
            // ReceivedDate range matches the clipped month bounds, so together the month columns
            // cover every row the WHERE keeps.
            string strSQLTemplate = @"
                        SELECT
                            ?Fields
                        FROM 
                            PatientChargeDetail
                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                            INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                            INNER JOIN Systemlist ON (Systemlist.Systemlistid = PatientChargeDetail.ChargeTypeId AND Systemlist.Systemlistgrouplabel = 'Charge Item Type')
                            LEFT JOIN Procedures ON (PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                            LEFT JOIN Products ON (PatientChargeDetail.ProcedureProductId = Products.ProductId)
                            LEFT JOIN tmp_PatientChargeDetailProcedureAndFacility ON (PatientChargeDetail.PatientChargeDetailId = tmp_PatientChargeDetailProcedureAndFacility.PatientChargeDetailId)
                            LEFT JOIN Providers ON (tmp_PatientChargeDetailProcedureAndFacility.ProviderId = Providers.ProviderId)
                            LEFT JOIN ServiceFacilities AS SurgeonFacilities ON (SurgeonFacilities.ServiceFacilityId = tmp_PatientChargeDetailProcedureAndFacility.ServiceFacilityId)
                            LEFT JOIN ServiceFacilities AS OrFacilities ON (OrFacilities.ServiceFacilityId = PatientBills.ProcFacilityId)
                            LEFT JOIN PatientTreatmentPlans ON (PatientBills.PatientTreatmentPlanId1 = PatientTreatmentPlans.PatientTreatmentPlanId)
                            LEFT JOIN Coordinators ON (PatientTreatmentPlans.CoordinatorId = Coordinators.CoordinatorId)
                        WHERE 0=0
                            AND PatientBills.InvoiceType IN (2)
                            AND PatientBills.Locked = 1
                            AND PatientBills.Voided = 0
                            AND PatientBills.DeletedUserId = 0
                            AND PatientChargeDetail.Received = 1
                            AND DATE(PatientChargeDetail.ReceivedDate) BETWEEN DATE(?date1) AND DATE(?date2)
                            AND PatientChargeDetail.PatientBillPaymentId = 0
                            AND Patients.DeletedUserId = 0
                            AND IFNULL(PatientTreatmentPlans.DeletedUserId, 0) = 0
                        ";

            // Each filter is spliced after the single "WHERE 0=0" and keeps the marker, because
            // the nine label filters below are added by the same replacement.
            if (!string.IsNullOrEmpty(strProviders))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN(" + SanitizeIdList(strProviders) + ") ");
            }
            if (!string.IsNullOrEmpty(strSurgeonFacilities))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND SurgeonFacilities.ServiceFacilityId IN(" + SanitizeIdList(strSurgeonFacilities) + ") ");
            }
            if (!string.IsNullOrEmpty(strOrFacilities))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND OrFacilities.ServiceFacilityId IN(" + SanitizeIdList(strOrFacilities) + ") ");
            }
            if (!string.IsNullOrEmpty(strCoordinators))
            {
                strSQLTemplate = strSQLTemplate.Replace("WHERE 0=0", "WHERE 0=0 AND Coordinators.CoordinatorId IN(" + SanitizeIdList(strCoordinators) + ") ");
            }

            //---------------------------------------------------------------

            string strSQLT = @"
                    ?SurgeonFees

                    UNION ALL

                    ?ProductFees

                    UNION ALL

                    ?ORFees

                    UNION ALL

                    ?AnesthesiaFees

                    UNION ALL
                    
                    ?RecoveryFees

                    UNION ALL

                    ?AssistantFees

                    UNION ALL

                    ?TotalFees

                    UNION ALL

                    ?NumberHours

                    UNION ALL

                    ?Cases
                    ";

            // Each fee row uses the money fields, narrowed to one Systemlist label within the
            // 'Charge Item Type' group joined in the template.
            string strSQL1 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Procedure'");
            string strSQL2 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Product'");
            string strSQL3 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'OR Fee'");
            string strSQL4 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Anesthesia'");
            string strSQL5 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Recovery'");
            string strSQL6 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Assistant'");
            // The total row matches any of the six labels, so each month's value in it equals the
            // sum of that month's six fee rows above it.
            string strSQL7 = strSQLTemplate.Replace("?Fields", strFields).Replace("WHERE 0=0", @"WHERE 0=0 AND ( SystemList.Systemlistlabel = 'Procedure'  OR 
                                                                                                                            SystemList.Systemlistlabel = 'Product'    OR
                                                                                                                            SystemList.Systemlistlabel = 'OR Fee'     OR
                                                                                                                            SystemList.Systemlistlabel = 'Anesthesia' OR
                                                                                                                            SystemList.Systemlistlabel = 'Recovery'   OR
                                                                                                                            SystemList.Systemlistlabel = 'Assistant'  )");
            // Hours and case counts cover only 'Procedure' lines, using the second and third field
            // lists.
            string strSQL8 = strSQLTemplate.Replace("?Fields", strFields2).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Procedure'");
            string strSQL9 = strSQLTemplate.Replace("?Fields", strFields3).Replace("WHERE 0=0", "WHERE 0=0 AND SystemList.Systemlistlabel = 'Procedure'");

            // Each placeholder holds a full SELECT; the placeholders are replaced one at a time
            // into a copy of the union text.
            strSQL = strSQLT;
            strSQL = strSQL.Replace("?SurgeonFees", strSQL1);
            strSQL = strSQL.Replace("?ProductFees", strSQL2);
            strSQL = strSQL.Replace("?ORFees", strSQL3);
            strSQL = strSQL.Replace("?AnesthesiaFees", strSQL4);
            strSQL = strSQL.Replace("?RecoveryFees", strSQL5);
            strSQL = strSQL.Replace("?AssistantFees", strSQL6);
            strSQL = strSQL.Replace("?TotalFees", strSQL7);
            strSQL = strSQL.Replace("?NumberHours", strSQL8);
            strSQL = strSQL.Replace("?Cases", strSQL9);

            //---------------------------------------------------------------
            //-- The data is returned as 1 Table, one row per fee type, hours and cases :
            //-- { "Month1", "Month2", ...}
            //---------------------------------------------------------------

            Dictionary<string, object> prepStmtVals = new Dictionary<string, object>
            {
                {"?date1", dtStart},
                {"?date2", dtEnd}
            };

            // Called before the query runs, since the template joins
            // tmp_PatientChargeDetailProcedureAndFacility for provider and surgeon facility IDs.
            RefreshPatientChargeDetailProcedureAndFacility();

            // The single unioned statement runs through GetDataSet, here with the nCommandTimeout
            // value.
            DataSet ds = Client.GetDataSet(strSQL, prepStmtVals, nCommandTimeout);
            // The table is renamed only when a DataSet with at least one table came back;
            // otherwise ds is returned as received, which may be null.
            if (ds != null && ds.Tables.Count > 0)
            {
                ds.Tables[0].TableName = "tabla1";
            }

            return ds;
        }
    }
}
