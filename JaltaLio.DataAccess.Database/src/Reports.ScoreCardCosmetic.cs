/*
 * Builds the accounts-receivable scorecard for a practice, either as one row of summed figures or
 * as a row-level listing behind a single figure. GetPracticeScoreCardCosmetic first writes five
 * base SQL texts (charges, payments, discounts, write-offs and refunds), each narrowed by the same
 * provider and facility lists. It then splices them into one balance template with date conditions
 * for the opening balance, the period activity, the ending balance and five aging buckets. The
 * summary runs each of those texts as a scalar query through Client, while a chosen column
 * rewrites one of them into a detail query, so totals and listings share the same filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports
    {
        #region AR Scorecard

            /// <summary>
            /// Returns the empty table unless cosmeticItem is Total; cosmeticColumn then picks the
            /// one-row summary (No_Column) or one detail listing. dtStart and dtEnd bound the
            /// report only when bAnyDate is false. With bAnyDate true, the period queries lose
            /// their date limits and the aging buckets count back from the database's CURRENT_DATE
            /// instead of dtEnd. strProviders and strServiceFacilities are id lists for IN clauses.
            /// chargeTypeId only matters to the Charges listing, where it decides which lines may
            /// fall back to a procedure code.
            /// </summary>
            public DataTable GetPracticeScoreCardCosmetic( DateTime dtStart, DateTime dtEnd, string strProviders, string strServiceFacilities, bool bAnyDate, Cosmetic_Items cosmeticItem, Cosmetic_Columns cosmeticColumn, int chargeTypeId )
            {
                //initial empty value
                DataTable dtblTotals = new DataTable();

                // The returned lists are tested with Length and pasted verbatim inside IN (...) in
                // every query below. An empty result therefore drops that filter entirely rather
                // than matching nothing, and the strings must not be null by the time Length is
                // read.
                strProviders = ToSafeIdList( strProviders );
                strServiceFacilities = ToSafeIdList( strServiceFacilities );

                //get charges query
                string strTotalCharges = @"SELECT
                                                IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total
                                            FROM
                                                PatientChargeDetail
                                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                            INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                            LEFT JOIN Procedures ON PatientChargeDetail.ProcedureProductid = Procedures.ProcedureId
                                            LEFT JOIN vpatientchargedetaildescriptions ON PatientChargeDetail.PatientChargeDetailId = vpatientchargedetaildescriptions.PatientChargeDetailId
                                            WHERE
                                                PatientChargeDetail.BillQuoteFlag = 0 AND
                                                PatientBills.DeletedUserId = 0 AND
                                                PatientBills.Voided = 0 AND
                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                Patients.DeletedUserId = 0";

                // The charges text sums TotalPrice of bill lines (BillQuoteFlag 0) on bills that
                // are not deleted, not voided and not invoice type 4 or 5, for patients not
                // deleted. Provider and facility come in through LEFT JOINs, so a bill without a
                // matching row stays counted until a list filter is added, at which point its NULL
                // id fails the IN test.
                if (strProviders.Length > 0)
                {
                    strTotalCharges += " AND Providers.ProviderId IN (" + strProviders + ")";
                }

                // Each base text gets the same two optional filters appended. Later date
                // conditions are appended after them with AND, which is why every base text ends
                // in a plain AND-joined WHERE clause.
                if (strServiceFacilities.Length > 0)
                {
                    strTotalCharges += " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
                }

                //get payments query
                string strTotalPayments = @"SELECT
                                                IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total
                                            FROM
                                                PatientBillPayments
                                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                                            INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                            LEFT JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                                            LEFT JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)
                                            WHERE
                                                PatientBills.DeletedUserId = 0 AND
                                                PatientBills.Voided = 0 AND
                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                Patients.DeletedUserId = 0 AND
                                                PatientBillPayments.DeletedUserId = 0 AND
                                                PatientBillPayments.Refund = 0 AND
                                                IFNULL(PaymentTypes.Label, '') != 'refund' AND
                                                IFNULL(PaymentMethods.Label, '') != 'refund' AND
                                                PatientBillPayments.WriteOff = 0 AND
                                                IFNULL(PaymentTypes.Label, '') != 'write-off' AND
                                                IFNULL(PaymentMethods.Label, '') != 'write-off'";

                // The payments text sums Amount over payments that are not deleted and are neither
                // refunds nor write-offs, whether marked by their own flag or by the label of
                // their payment type or method. IFNULL turns a missing type or method into an
                // empty label; without it the != comparison would yield NULL and silently drop
                // those payments.
                if (strProviders.Length > 0)
                {
                    strTotalPayments += " AND Providers.ProviderId IN (" + strProviders + ")";
                }

                if (strServiceFacilities.Length > 0)
                {
                    strTotalPayments += " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
                }

                // The adjustments template adds the discounts and write-offs sums: two one-row
                // selects joined by UNION ALL and summed, e.g. 40 of discounts and 15 of
                // write-offs give 55. The discounts text made next is produced by swapping the
                // select expression inside strTotalCharges. It has to be created after the
                // provider and facility conditions were appended to that string, or it would not
                // inherit them.
                string strTotalAdjusments = "SELECT SUM(Total) AS Total FROM ( ?DiscountsQuery UNION ALL ?WriteOffsQuery ) AS Total";

                //get all total discounts
                string strTotalDiscounts = strTotalCharges.Replace("IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total", "IFNULL(SUM(PatientChargeDetail.TotalDiscount), 0) AS Total");

                // Write-offs use the payment joins and exclusions, but keep only rows that are not
                // refunds and that are write-offs by flag, type label or method label. The OR
                // group is parenthesised so that the appended AND filters apply to all three
                // alternatives rather than only the last.
                string strTotalWriteOffs = @"SELECT
                                                IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total
                                            FROM
                                                PatientBillPayments
                                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                                            INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                            LEFT JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                                            LEFT JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)
                                            WHERE
                                                PatientBills.DeletedUserId = 0 AND
                                                PatientBills.Voided = 0 AND
                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                Patients.DeletedUserId = 0 AND
                                                PatientBillPayments.DeletedUserId = 0 AND
                                                PatientBillPayments.Refund = 0 AND
                                                IFNULL(PaymentTypes.Label, '') != 'refund' AND
                                                IFNULL(PaymentMethods.Label, '') != 'refund' AND
                                                (
                                                    PatientBillPayments.WriteOff = 1 OR
                                                    PaymentTypes.Label = 'write-off' OR
                                                    PaymentMethods.Label = 'write-off'
                                                )";

                // Same optional list filters as the charges and payments texts, so every balance
                // component is narrowed to the same providers and facilities.
                if (strProviders.Length > 0)
                {
                    strTotalWriteOffs += " AND Providers.ProviderId IN (" + strProviders + ")";
                }

                if (strServiceFacilities.Length > 0)
                {
                    strTotalWriteOffs += " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
                }

                //get all total refunds
                string strTotalRefunds = @"SELECT
                                                IFNULL(SUM(IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount)), 0) AS Total
                                            FROM
                                                PatientBillPayments
                                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientBillPayments.PatientBillId)
                                            INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                            LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                            LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                            LEFT JOIN PaymentTypes ON (PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId)
                                            LEFT JOIN PaymentMethods ON (PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId)
                                            WHERE
                                                PatientBills.DeletedUserId = 0 AND
                                                PatientBills.Voided = 0 AND
                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                Patients.DeletedUserId = 0 AND
                                                PatientBillPayments.DeletedUserId = 0 AND
                                                PatientBillPayments.WriteOff = 0 AND
                                                IFNULL(PaymentTypes.Label, '') != 'write-off' AND
                                                IFNULL(PaymentMethods.Label, '') != 'write-off' AND
                                                (
                                                    PatientBillPayments.Refund = 1 OR
                                                    PaymentTypes.Label = 'refund' OR
                                                    PaymentMethods.Label = 'refund'
                                                )";

                // Refunds are summed as absolute values, so -25 and 25 both add 25, and entry sign
                // does not matter. Refunds exclude write-offs and write-offs exclude refunds,
                // while payments exclude both. A row flagged both refund and write-off therefore
                // meets none of the three filters.
                if (strProviders.Length > 0)
                {
                    strTotalRefunds += " AND Providers.ProviderId IN (" + strProviders + ")";
                }

                if (strServiceFacilities.Length > 0)
                {
                    strTotalRefunds += " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")";
                }

                // Every balance figure is this template with its four tokens replaced by
                // date-limited base texts. Example: charges 500, payments 300, adjustments 50,
                // refunds 20 give 500 - 300 - 50 + 20 = 170. The exact shape "SELECT (" ... ") -
                // (" ... ") + (" ... ") AS Total" is also what the detail branch takes apart
                // later, so edits here must keep it.
                string strTotalBalance = "SELECT (?Charges) - (?Payments) - (?Adjusments) + (?Refunds) AS Total";
                // The opening balance counts everything dated strictly before dtStart.
                string filtersBefore = strTotalBalance;

                if (!bAnyDate)
                {
                    // Each component is dated by its own column: charges and discounts by the
                    // bill's BillDate, payments, write-offs and refunds by PaymentDate. DATE()
                    // drops the time part, so a payment at any time on dtStart's day counts in the
                    // period, not in the opening balance.
                    filtersBefore = filtersBefore.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) < DATE(?dtStart)");
                    filtersBefore = filtersBefore.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) < DATE(?dtStart)");
                    filtersBefore = filtersBefore.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) < DATE(?dtStart)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) < DATE(?dtStart)"));
                    filtersBefore = filtersBefore.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) < DATE(?dtStart)");
                }
                else
                {
                    // Without a date range, the opening balance compares against a fixed earliest
                    // date instead of ?dtStart, so it only takes in rows dated before that cutoff.
                    filtersBefore = filtersBefore.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) < DATE('0001-01-01')");
                    filtersBefore = filtersBefore.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) < DATE('0001-01-01')");
                    filtersBefore = filtersBefore.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) < DATE('0001-01-01')").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) < DATE('0001-01-01')"));
                    filtersBefore = filtersBefore.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) < DATE('0001-01-01')");
                }

                // The period charges cover dtStart through dtEnd inclusive on calendar days. With
                // bAnyDate they cover all dates.
                string strChargesQuery = strTotalCharges;

                if (!bAnyDate)
                {
                    strChargesQuery += " AND DATE(PatientBills.BillDate) >= DATE(?dtStart) AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)";
                }

                // Period payments use the same inclusive day range on PaymentDate.
                string strPaymentsQuery = strTotalPayments;

                if (!bAnyDate)
                {
                    strPaymentsQuery += " AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)";
                }

                string strAdjusmentsQuery = strTotalAdjusments;
                // Period discounts are derived from strChargesQuery after its date range was
                // appended, so they carry the same BillDate limits as period charges.
                string strDiscountsQuery = strChargesQuery.Replace("IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total", "IFNULL(SUM(PatientChargeDetail.TotalDiscount), 0) AS Total");
                string strWriteOffsQuery = strTotalWriteOffs;

                if (!bAnyDate)
                {
                    strWriteOffsQuery += " AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)";
                }

                // The two placeholders sit in the template text, and each Replace swaps the one
                // occurrence of its token for a full subquery. This turns the template into a
                // runnable sum of period discounts and write-offs.
                strAdjusmentsQuery = strAdjusmentsQuery.Replace("?DiscountsQuery", strDiscountsQuery);
                strAdjusmentsQuery = strAdjusmentsQuery.Replace("?WriteOffsQuery", strWriteOffsQuery);

                // Period refunds use the same PaymentDate range as payments and write-offs.
                string strRefundsQuery = strTotalRefunds;

                if (!bAnyDate)
                {
                    strRefundsQuery += " AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)";
                }

                // The ending balance counts everything dated on or before dtEnd. With a date
                // range, opening balance + period charges - period payments - period adjustments +
                // period refunds equals this figure, since each component's rows before dtStart
                // plus those from dtStart to dtEnd are exactly its rows up to dtEnd.
                string strBalanceFilter = strTotalBalance;

                if (!bAnyDate)
                {
                    strBalanceFilter = strBalanceFilter.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)");
                    strBalanceFilter = strBalanceFilter.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)");
                    strBalanceFilter = strBalanceFilter.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)"));
                    strBalanceFilter = strBalanceFilter.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)");
                }
                else
                {
                    // With bAnyDate the ending balance is the all-time balance for the chosen
                    // providers and facilities.
                    strBalanceFilter = strBalanceFilter.Replace("?Charges", strTotalCharges);
                    strBalanceFilter = strBalanceFilter.Replace("?Payments", strTotalPayments);
                    strBalanceFilter = strBalanceFilter.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts).Replace("?WriteOffsQuery", strTotalWriteOffs));
                    strBalanceFilter = strBalanceFilter.Replace("?Refunds", strTotalRefunds);
                }

                // Both counters are reused by every bucket below and pasted into the SQL as text
                // after INTERVAL -n DAY. Each bucket's query is built right after its own pair is
                // set, so the order of assignment and use matters.
                int iDays = 0;
                int iDays2 = 0;

                //queries of accounts receivable periods, set for BETWEEN 0 AND 30
                string strChargesPeriod = strTotalBalance;
                iDays = 0;
                iDays2 = 30;
                if (!bAnyDate)
                {
                    // With dtEnd as day D, this bucket keeps rows dated D-30 through D inclusive,
                    // since BETWEEN includes both ends. All five components are limited to that
                    // window, so each payment or refund is aged by its own PaymentDate rather than
                    // by the bill's date. With a date range, the bucket is not limited by dtStart.
                    strChargesPeriod = strChargesPeriod.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod = strChargesPeriod.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod = strChargesPeriod.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod = strChargesPeriod.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                }
                else
                {
                    // Same 0-30 window, but counted back from the database's current date, because
                    // no dtEnd applies when bAnyDate is true.
                    strChargesPeriod = strChargesPeriod.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod = strChargesPeriod.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod = strChargesPeriod.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod = strChargesPeriod.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                }

                //queries of accounts receivable periods, set for BETWEEN 31 AND 60
                string strChargesPeriod2 = strTotalBalance;
                // Days 31 to 60 before the end day: with end day D, the window runs from D-60 to
                // D-31, starting right after the 0-30 bucket so no day is counted twice.
                iDays = 31;
                iDays2 = 60;
                if (!bAnyDate)
                {
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                }
                else
                {
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod2 = strChargesPeriod2.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                }

                //queries of accounts receivable periods, set for BETWEEN 61 AND 90
                string strChargesPeriod3 = strTotalBalance;
                // Days 61 to 90, i.e. D-90 through D-61.
                iDays = 61;
                iDays2 = 90;
                if (!bAnyDate)
                {
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                }
                else
                {
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod3 = strChargesPeriod3.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                }

                //queries of accounts receivable periods, set for BETWEEN 91 AND 120
                string strChargesPeriod4 = strTotalBalance;
                // Days 91 to 120, i.e. D-120 through D-91.
                iDays = 91;
                iDays2 = 120;
                if (!bAnyDate)
                {
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                }
                else
                {
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesPeriod4 = strChargesPeriod4.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) BETWEEN DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays2.ToString() + " DAY) AND DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                }

                //queries of accounts receivable periods, set for BETWEEN more than 120 days
                string strChargesOver = strTotalBalance;
                // Only iDays is used in this block. The strict < keeps D-121 and earlier, so the
                // five buckets cover every day up to the end day exactly once. With a date range
                // they therefore add up to the ending balance.
                iDays = 120;
                iDays2 = 0;
                if (!bAnyDate)
                {
                    strChargesOver = strChargesOver.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) < DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesOver = strChargesOver.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesOver = strChargesOver.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) < DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesOver = strChargesOver.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(?dtEnd), INTERVAL -" + iDays.ToString() + " DAY)");
                }
                else
                {
                    strChargesOver = strChargesOver.Replace("?Charges", strTotalCharges + " AND DATE(PatientBills.BillDate) < DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesOver = strChargesOver.Replace("?Payments", strTotalPayments + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                    strChargesOver = strChargesOver.Replace("?Adjusments", strTotalAdjusments.Replace("?DiscountsQuery", strTotalDiscounts + " AND DATE(PatientBills.BillDate) < DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)").Replace("?WriteOffsQuery", strTotalWriteOffs + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)"));
                    strChargesOver = strChargesOver.Replace("?Refunds", strTotalRefunds + " AND DATE(PatientBillPayments.PaymentDate) < DATE_ADD(DATE(CURRENT_DATE), INTERVAL -" + iDays.ToString() + " DAY)");
                }

                // The keys match the ?dtStart and ?dtEnd tokens left in the SQL text. Both are
                // passed to every query, whether or not that query's text still refers to them.
                Dictionary<string, object> dctParameters = new Dictionary<string, object>()
                {
                    { "?dtStart", dtStart },
                    { "?dtEnd", dtEnd },
                };

                // Any other cosmeticItem skips all querying and returns the empty table.
                if ( cosmeticItem == Cosmetic_Items.Total )
                {
                    // No_Column yields the summary row; any other column yields the rows behind
                    // one figure.
                    if ( cosmeticColumn == Cosmetic_Columns.No_Column )
                    {
                        // Runs the eleven scalar queries one after another, each as its own call,
                        // and turns the single anonymous object into a one-row table. Its property
                        // names become the column names the caller reads.
                        dtblTotals = ( new[]
                        {
                            new
                            {
                                // Every figure stays a double, so cents are kept.
                                PreviousBalance = Client.GetValue<double>( filtersBefore, dctParameters ),
                                SumChargesBalance = Client.GetValue<double>( strChargesQuery, dctParameters ),
                                SumPaymentsBalance = Client.GetValue<double>( strPaymentsQuery, dctParameters ),
                                AdjustmentsBalance = Client.GetValue<double>( strAdjusmentsQuery, dctParameters ),
                                SumRefundsBalance = Client.GetValue<double>( strRefundsQuery, dctParameters ),
                                PatientBalance = Client.GetValue<double>( strBalanceFilter, dctParameters ),
                                Payments0To30Amount = Client.GetValue<double>( strChargesPeriod, dctParameters ),
                                Payments31To60Amount = Client.GetValue<double>( strChargesPeriod2, dctParameters ),
                                Payments61To90 = Client.GetValue<double>( strChargesPeriod3, dctParameters ),
                                Payments91To120 = Client.GetValue<double>( strChargesPeriod4, dctParameters ),
                                SumChargesOver120 = Client.GetValue<double>( strChargesOver, dctParameters )
                            }
                        }).ToDataTable();
                    }
                    else
                    {
                        // Stays empty when cosmeticColumn matches no case below, which later skips
                        // running a query.
                        string strSqlCommand = string.Empty;

                        switch ( cosmeticColumn )
                        {
                            // These seven columns all show a balance-shaped figure, so their
                            // detail listing is produced by rewriting the matching balance query
                            // instead of writing new SQL.
                            case Cosmetic_Columns.Beginning_AR:
                            case Cosmetic_Columns.End_AR:
                            case Cosmetic_Columns.Current:
                            case Cosmetic_Columns.End_31_60:
                            case Cosmetic_Columns.End_61_90:
                            case Cosmetic_Columns.End_91_120:
                            case Cosmetic_Columns.End_120_More:
                                {
                                    // Beginning_AR maps to the opening balance, End_AR to the
                                    // ending balance, Current to the 0-30 bucket and the others to
                                    // their matching aging bucket.
                                    if ( cosmeticColumn == Cosmetic_Columns.Beginning_AR ) strSqlCommand = filtersBefore;
                                    else if ( cosmeticColumn == Cosmetic_Columns.End_AR ) strSqlCommand = strBalanceFilter;
                                    else if ( cosmeticColumn == Cosmetic_Columns.Current ) strSqlCommand = strChargesPeriod;
                                    else if ( cosmeticColumn == Cosmetic_Columns.End_31_60 ) strSqlCommand = strChargesPeriod2;
                                    else if ( cosmeticColumn == Cosmetic_Columns.End_61_90 ) strSqlCommand = strChargesPeriod3;
                                    else if ( cosmeticColumn == Cosmetic_Columns.End_91_120 ) strSqlCommand = strChargesPeriod4;
                                    else if ( cosmeticColumn == Cosmetic_Columns.End_120_More ) strSqlCommand = strChargesOver;

                                    if ( strSqlCommand != string.Empty )
                                    {
                                        string strSelectPrefix = "SELECT (";
                                        string strTotalSuffix = ") AS Total";

                                        // Each selected text starts as the balance template.
                                        // Stripping "SELECT (" and the trailing ") AS Total"
                                        // leaves the four component subqueries joined by ") - ("
                                        // and ") + (".
                                        if ( strSqlCommand.StartsWith( strSelectPrefix ) )
                                        {
                                            strSqlCommand = strSqlCommand.Remove( 0, strSelectPrefix.Length );
                                        }

                                        if ( strSqlCommand.EndsWith( strTotalSuffix ) )
                                        {
                                            strSqlCommand = strSqlCommand.Remove( strSqlCommand.Length - strTotalSuffix.Length );
                                        }

                                        // Trace: "SELECT (C) - (P) - (A) + (R) AS Total" is cut to
                                        // "C) - (P) - (A) + (R", and these two replacements give
                                        // "C UNION ALL P UNION ALL A UNION ALL R". This works only
                                        // while none of the base texts contain ") - (" or ") + ("
                                        // themselves.
                                        strSqlCommand = strSqlCommand.Replace( ") - (", " UNION ALL " );
                                        strSqlCommand = strSqlCommand.Replace( ") + (", " UNION ALL " );

                                        // Each of the five field lists returns the same twelve
                                        // columns in the same order, with its own measure filled
                                        // and zeros elsewhere, so the UNION ALL branches line up.
                                        // The outer SUMs then pick each measure apart. A column
                                        // added to one list must be added to all five in the same
                                        // place.
                                        string strChargesFields = @"PatientBills.PatientBillId AS PatientBillId,
                                                    PatientBills.BillDate,
                                                    PatientBills.BillName,
                                                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                    Patients.DOB AS PatientDOB,
                                                    IFNULL(Providers.Provider, '') AS Provider,
                                                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                    PatientChargeDetail.TotalPrice AS Charges,
                                                    0 AS Payments,
                                                    0 AS Discounts,
                                                    0 AS WriteOffs,
                                                    0 AS Refunds";

                                        // Payments fill only the Payments column.
                                        string strPaymentsFields = @"PatientBills.PatientBillId  AS PatientBillId,
                                                    PatientBills.BillDate,
                                                    PatientBills.BillName,
                                                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                    Patients.DOB AS PatientDOB,
                                                    IFNULL(Providers.Provider, '') AS Provider,
                                                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                    0 AS Charges,
                                                    PatientBillPayments.Amount AS Payments,
                                                    0 AS Discounts,
                                                    0 AS WriteOffs,
                                                    0 AS Refunds";

                                        // Discounts fill only the Discounts column, taking each
                                        // line's stored TotalDiscount.
                                        string strDiscountsFields = @"PatientBills.PatientBillId AS PatientBillId,
                                                    PatientBills.BillDate,
                                                    PatientBills.BillName,
                                                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                    Patients.DOB AS PatientDOB,
                                                    IFNULL(Providers.Provider, '') AS Provider,
                                                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                    0 AS Charges,
                                                    0 AS Payments,
                                                    PatientChargeDetail.TotalDiscount AS Discounts,
                                                    0 AS WriteOffs,
                                                    0 AS Refunds";

                                        // Write-offs fill only the WriteOffs column, keeping
                                        // Amount as stored.
                                        string strWriteOffsFields = @"PatientBills.PatientBillId  AS PatientBillId,
                                                        PatientBills.BillDate,
                                                        PatientBills.BillName,
                                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                        Patients.DOB AS PatientDOB,
                                                        IFNULL(Providers.Provider, '') AS Provider,
                                                        IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                        0 AS Charges,
                                                        0 AS Payments,
                                                        0 AS Discounts,
                                                        PatientBillPayments.Amount AS WriteOffs,
                                                        0 AS Refunds";

                                        // Refunds repeat the absolute-value rule of the summed
                                        // refunds text, so a refund adds the same amount here as
                                        // in the total.
                                        string strRefundsFields = @"PatientBills.PatientBillId AS PatientBillId,
                                                    PatientBills.BillDate,
                                                    PatientBills.BillName,
                                                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                    Patients.DOB AS PatientDOB,
                                                    IFNULL(Providers.Provider, '') AS Provider,
                                                    IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                    0 AS Charges,
                                                    0 AS Payments,
                                                    0 AS Discounts,
                                                    0 AS WriteOffs,
                                                    IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount) AS Refunds";

                                        // Each sum expression is swapped for row-level fields. The
                                        // payments and write-offs branches share the same sum
                                        // text, and the payments branch comes earlier in the
                                        // composed string. So the payments fields must be placed
                                        // first: once that branch is rewritten, the next match is
                                        // the write-offs branch, which is what the call after the
                                        // discounts one relies on.
                                        strSqlCommand = ReplaceOnlyFirstMatch( strSqlCommand, "IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total", strChargesFields );
                                        strSqlCommand = ReplaceOnlyFirstMatch( strSqlCommand, "IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total", strPaymentsFields );
                                        strSqlCommand = ReplaceOnlyFirstMatch( strSqlCommand, "IFNULL(SUM(PatientChargeDetail.TotalDiscount), 0) AS Total", strDiscountsFields );
                                        strSqlCommand = ReplaceOnlyFirstMatch( strSqlCommand, "IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total", strWriteOffsFields );
                                        // After this call all five branches return row-level
                                        // columns, but the adjustments part is still wrapped in
                                        // its SUM(Total) select.
                                        strSqlCommand = ReplaceOnlyFirstMatch( strSqlCommand, "IFNULL(SUM(IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount)), 0) AS Total", strRefundsFields );

                                        // This removes the adjustments wrapper, "SELECT SUM(Total)
                                        // AS Total FROM ( D UNION ALL W ) AS Total", leaving D
                                        // UNION ALL W as two more flat branches. Only the
                                        // wrapper's closing carries a space before ") AS Total",
                                        // and the template's own closing was already cut off
                                        // earlier, so this removal touches nothing else.
                                        strSqlCommand = strSqlCommand.Replace( "SELECT SUM(Total) AS Total FROM (", "" );
                                        strSqlCommand = strSqlCommand.Replace( " ) AS Total", "" );

                                        // Groups all branch rows per bill and recomputes the
                                        // balance with the template's signs. Example: a bill with
                                        // charges 300, a payment of 100, discount 20, write-off 10
                                        // and no refunds shows Adjustments 30 and Balance 170.
                                        // Because every row keeps the date condition of the chosen
                                        // figure, the listing shows each bill's share of that
                                        // figure.
                                        strSqlCommand = @"SELECT
                                        PatientBillId,
                                        BillDate,
                                        BillName,
                                        PatientName,
                                        PatientDOB,
                                        Provider,
                                        Facility,
                                        SUM(Charges) AS SumCharges,
                                        SUM(Payments) AS SumPayments,
                                        (SUM(Discounts) + SUM(WriteOffs)) AS Adjustments,
                                        SUM(Refunds) AS SumRefunds,
                                        (SUM(Charges) - SUM(Payments) - SUM(Discounts) - SUM(WriteOffs) + SUM(Refunds)) AS Balance
                                    FROM
                                    (" + strSqlCommand + ") AS Result GROUP BY PatientBillId";
                                    }
                                }
                                break;

                            // The Charges listing reuses the period charges query, so it covers
                            // the same rows as SumChargesBalance, one row per charge line.
                            case Cosmetic_Columns.Charges:
                                {
                                    // StartDate comes back as text: NULL when the start year is
                                    // 1900 or earlier, a single month/day/year when only the end
                                    // year is that early, otherwise start and end joined by a
                                    // hyphen. The code column prefers ProcCode. An empty ProcCode
                                    // falls back to the procedure's CptCode only for lines whose
                                    // ChargeTypeId equals the given chargeTypeId, and to an empty
                                    // string otherwise.
                                    string strFields = @"PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
                                                        PatientBills.PatientBillId AS PatientBillId,
                                                        PatientBills.BillDate AS BillDate,
                                                        PatientBills.BillName AS BillName,
                                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                        Patients.DOB AS PatientDOB,
                                                        IFNULL(Providers.Provider, '') AS Provider,
                                                        IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                        IF(YEAR(PatientChargeDetail.StartDate) <= 1900, NULL, IF(YEAR(PatientChargeDetail.EndDate) <= 1900, DATE_FORMAT(PatientChargeDetail.StartDate, '%m/%d/%Y'), CONCAT(DATE_FORMAT(PatientChargeDetail.StartDate, '%m/%d/%Y'), '-', DATE_FORMAT(PatientChargeDetail.EndDate, '%m/%d/%Y')))) AS StartDate,
                                                        IFNULL( IF( PatientChargeDetail.ProcCode != '', PatientChargeDetail.ProcCode, IF(PatientChargeDetail.ChargeTypeId = ?ChargeTypeId, IFNULL(Procedures.CptCode, ''), '') ), '') AS CptCpde,
                                                        IFNULL(vpatientchargedetaildescriptions.Description, '') AS Description,
                                                        PatientChargeDetail.TotalPrice AS Charge";

                                    // The token is replaced by the integer's text before the
                                    // fields are spliced in, so the value ends up as a literal in
                                    // the SQL rather than as one of the passed parameters.
                                    strFields = strFields.Replace("?ChargeTypeId", chargeTypeId.ToString());

                                    // Start and end dates are sorted through the table columns,
                                    // not the formatted StartDate alias, so they order
                                    // chronologically rather than as text.
                                    string strOrderBy = " ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, PatientChargeDetail.StartDate, PatientChargeDetail.EndDate, CptCpde, Description, Charge";
                                    // Replacing the sum expression with plain fields turns the
                                    // aggregate into a row listing with the same joins and WHERE
                                    // clause. The ORDER BY is appended last, after all WHERE
                                    // conditions.
                                    strSqlCommand = strChargesQuery.Replace("IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS Total", strFields) + strOrderBy;
                                }
                                break;

                            // The Payments listing mirrors SumPaymentsBalance: the same period
                            // query, one row per payment, with the type and method labels blanked
                            // when missing.
                            case Cosmetic_Columns.Payments:
                                {
                                    string strFields = @"PatientBillPayments.PatientBillPaymentId,
                                                        PatientBills.PatientBillId AS PatientBillId,
                                                        PatientBills.BillDate AS BillDate,
                                                        PatientBills.BillName AS BillName,
                                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                        Patients.DOB AS PatientDOB,
                                                        IFNULL(Providers.Provider, '') AS Provider,
                                                        IFNULL(ServiceFacilities.Name, '') AS Facility,
                                                        PatientBillPayments.PaymentDate AS PaymentDate,
                                                        IFNULL(PaymentTypes.Label,'') AS PaymentType,
                                                        IFNULL(PaymentMethods.Label,'') AS PaymentMethod,
                                                        PatientBillPayments.Amount AS PaymentAmount,
                                                        IFNULL(PatientBillPayments.Comments,'') AS PaymentComments";

                                    string strOrderBy = " ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, PaymentDate, PaymentType, PaymentMethod, PaymentAmount, PaymentComments";
                                    // The sum text must match strTotalPayments exactly, or the
                                    // replacement finds nothing and the query stays a single
                                    // total.
                                    strSqlCommand = strPaymentsQuery.Replace("IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total", strFields) + strOrderBy;
                                }
                                break;

                            // The Adjustments listing combines discount rows rebuilt from
                            // PatientDiscounts with the period write-off rows. All three SELECTs
                            // return the same fourteen columns in the same order for the UNION
                            // ALL.
                            case Cosmetic_Columns.Adjustments:
                                {
                                    // The trailing comma is part of the text, so the basic fields
                                    // can be dropped between the type columns and the id column of
                                    // each field list.
                                    string strBasicFields = @"PatientBills.PatientBillId AS PatientBillId,
                                                               PatientBills.BillDate AS BillDate,
                                                               PatientBills.BillName AS BillName,
                                                               CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                               Patients.DOB AS PatientDOB,
                                                               IFNULL(Providers.Provider, '') AS Provider,
                                                               IFNULL(ServiceFacilities.Name, '') AS Facility,";

                                    // Discount amount by scheme: scheme 2 is a percentage of the
                                    // line price (price 200 at 10 gives 20), scheme 4 is the value
                                    // itself, scheme 6 is value times quantity (5 by 3 gives 15),
                                    // and any other scheme gives 0.
                                    string strAdjustmentDiscountFields = @"1 AS AdjustmentTypeId,
                                                                          'Discount' AS AdjustmentType," + strBasicFields +
                                                                          @"PatientDiscounts.PatientDiscountId AS AdjustmentId,
                                                                          IF(YEAR(PatientChargeDetail.StartDate) > 1900, PatientChargeDetail.StartDate, NULL) AS AdjustmentDate,
                                                                          IF(PatientDiscounts.Discountschemeid = 2, (PatientChargeDetail.TotalPrice * PatientDiscounts.DiscountValue) / 100, IF(PatientDiscounts.Discountschemeid = 4, PatientDiscounts.DiscountValue, IF(PatientDiscounts.Discountschemeid = 6, PatientDiscounts.DiscountValue * PatientChargeDetail.Quantity, 0) ) ) AS AdjustmentAmount,
                                                                          IFNULL(ReasonDiscount.Label, '') AS AdjustmentReason,
                                                                          PatientDiscounts.DiscountNote AS AdjustmentComments";

                                    string strAdjustmentOldDiscountFields = @"1 AS AdjustmentTypeId,
                                                                            'Discount' AS AdjustmentType,
                                                                            PatientBillId,
                                                                            BillDate,
                                                                            BillName,
                                                                            PatientName,
                                                                            PatientDOB,
                                                                            Provider,
                                                                            Facility,
                                                                            PatientChargeDetailId AS AdjustmentId,
                                                                            IF(YEAR(PatientChargeDetailStartDate) > 1900, PatientChargeDetailStartDate, NULL) AS AdjustmentDate,
                                                                            ( ChargeTotalDiscount - IndividualDiscount - AllDiscount ) AS AdjustmentAmount,
                                                                            'Old Discount' AS AdjustmentReason,
                                                                            '' AS AdjustmentComments";

                                    // Write-off rows are typed 2 so they sort after all discounts,
                                    // and their date is the payment date, nulled when the year is
                                    // 1900 or earlier.
                                    string strAdjustmentWriteOffsFields = @"2 AS AdjustmentTypeId,
                                                                           'Write-Off' AS AdjustmentType," + strBasicFields +
                                                                           @"PatientBillPayments.PatientBillPaymentId AS AdjustmentId,
                                                                           IF(YEAR(PatientBillPayments.PaymentDate) > 1900, PatientBillPayments.PaymentDate, NULL) AS AdjustmentDate,
                                                                           PatientBillPayments.Amount AS AdjustmentAmount,
                                                                           '' AS AdjustmentReason,
                                                                           PatientBillPayments.Comments AS AdjustmentComments";

                                    #region Discounts[V9]

                                    // Three branches. The first gives discounts attached to a
                                    // charge line. The second gives bill-level discounts
                                    // (PatientChargeDetailId 0), joined to every line of the bill
                                    // priced above zero and computed with that line's price: a
                                    // bill-level 10% on lines of 100 and 50 yields rows of 10 and
                                    // 5. The third gives one residual row per line. Before the
                                    // final rounding filter, the three add up per line to its
                                    // stored TotalDiscount, the figure the Adjustments total uses.
                                    string strDiscounts = @"SELECT
                                                                ?Fields
                                                            FROM
                                                                PatientDiscounts
                                                                INNER JOIN PatientChargeDetail ON (PatientChargeDetail.PatientChargeDetailId = PatientDiscounts.PatientChargeDetailId)
                                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                                                INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                                                LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                                                LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                                                LEFT JOIN Procedures ON PatientChargeDetail.ProcedureProductid = Procedures.ProcedureId
                                                                LEFT JOIN vpatientchargedetaildescriptions ON PatientChargeDetail.PatientChargeDetailId = vpatientchargedetaildescriptions.PatientChargeDetailId
                                                                LEFT JOIN ReasonDiscount ON ReasonDiscount.ReasonDiscountId = PatientDiscounts.DiscountReasonId
                                                            WHERE
                                                                PatientChargeDetail.BillQuoteFlag = 0 AND
                                                                PatientBills.DeletedUserId = 0 AND
                                                                PatientBills.Voided = 0 AND
                                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                                Patients.DeletedUserId = 0
                                                                ?Providers
                                                                ?ServiceFacilities
                                                                ?Dates

                                                            UNION ALL

                                                            SELECT
                                                                ?Fields
                                                            FROM
                                                                PatientDiscounts
                                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientDiscounts.PatientBillQuoteId AND PatientDiscounts.BillQuoteFlag = 0)
                                                                INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0 AND PatientChargeDetail.TotalPrice > 0)
                                                                INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                                                LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                                                LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                                                LEFT JOIN Procedures ON PatientChargeDetail.ProcedureProductid = Procedures.ProcedureId
                                                                LEFT JOIN vpatientchargedetaildescriptions ON PatientChargeDetail.PatientChargeDetailId = vpatientchargedetaildescriptions.PatientChargeDetailId
                                                                LEFT JOIN ReasonDiscount ON ReasonDiscount.ReasonDiscountId = PatientDiscounts.DiscountReasonId
                                                            WHERE
                                                                PatientDiscounts.PatientChargeDetailId = 0 AND
                                                                PatientBills.DeletedUserId = 0 AND
                                                                PatientBills.Voided = 0 AND
                                                                PatientBills.InvoiceType NOT IN (4, 5) AND
                                                                Patients.DeletedUserId = 0
                                                                ?Providers
                                                                ?ServiceFacilities
                                                                ?Dates

                                                            UNION ALL

                                                            SELECT
                                                                ?OldDiscountsFields
                                                            FROM
                                                                (
                                                                    SELECT
                                                                        Charges.PatientChargeDetailId AS PatientChargeDetailId,
                                                                        Charges.StartDate AS PatientChargeDetailStartDate,
                                                                        PatientBills.PatientBillId AS PatientBillId,
                                                                        PatientBills.BillDate AS BillDate,
                                                                        PatientBills.BillName AS BillName,
                                                                        CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                                                                        Patients.DOB AS PatientDOB,
                                                                        IFNULL(Providers.Provider, '') AS Provider,
                                                                        IFNULL(ServiceFacilities.Name, '') AS Facility,

                                                                        (
                                                                            SELECT
                                                                                IFNULL(SUM(PatientChargeDetail.TotalDiscount), 0) AS SumDiscount
                                                                            FROM
                                                                                PatientChargeDetail
                                                                            INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                                                            WHERE
                                                                                PatientChargeDetail.PatientChargeDetailId = Charges.PatientChargeDetailId

                                                                        ) AS ChargeTotalDiscount,

                                                                        (
                                                                            SELECT
                                                                                IFNULL(SUM( IF(PatientDiscounts.Discountschemeid = 2, (PatientChargeDetail.TotalPrice * PatientDiscounts.DiscountValue) / 100, IF(PatientDiscounts.Discountschemeid = 4, PatientDiscounts.DiscountValue, IF(PatientDiscounts.Discountschemeid = 6, PatientDiscounts.DiscountValue * PatientChargeDetail.Quantity, 0) ) ) ), 0) AS SumDiscount
                                                                            FROM
                                                                                PatientDiscounts
                                                                                INNER JOIN PatientChargeDetail ON (PatientChargeDetail.PatientChargeDetailId = PatientDiscounts.PatientChargeDetailId)
                                                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                                                                            WHERE
                                                                                PatientChargeDetail.PatientChargeDetailId = Charges.PatientChargeDetailId

                                                                        ) AS IndividualDiscount,

                                                                        (
                                                                            SELECT
                                                                                IFNULL(SUM( IF(PatientDiscounts.Discountschemeid = 2, (PatientChargeDetail.TotalPrice * PatientDiscounts.DiscountValue) / 100, IF(PatientDiscounts.Discountschemeid = 4, PatientDiscounts.DiscountValue, IF(PatientDiscounts.Discountschemeid = 6, PatientDiscounts.DiscountValue * PatientChargeDetail.Quantity, 0) ) ) ), 0) AS SumDiscount
                                                                            FROM
                                                                                PatientDiscounts
                                                                                INNER JOIN PatientBills ON (PatientBills.PatientBillId = PatientDiscounts.PatientBillQuoteId AND PatientDiscounts.BillQuoteFlag = 0)
                                                                                INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0 AND PatientChargeDetail.TotalPrice > 0)
                                                                            WHERE
                                                                                PatientDiscounts.PatientChargeDetailId = 0 AND
                                                                                PatientChargeDetail.PatientChargeDetailId = Charges.PatientChargeDetailId
                                                                        ) AS AllDiscount

                                                                    FROM
                                                                        PatientChargeDetail AS Charges
                                                                        INNER JOIN PatientBills ON (PatientBills.PatientBillId = Charges.PatientBillQuoteId AND Charges.BillQuoteFlag = 0)
                                                                        INNER JOIN Patients ON (Patients.PatientId = PatientBills.PatientId)
                                                                        LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                                                                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                                                                        LEFT JOIN Procedures ON Charges.ProcedureProductid = Procedures.ProcedureId
                                                                        LEFT JOIN vpatientchargedetaildescriptions ON Charges.PatientChargeDetailId = vpatientchargedetaildescriptions.PatientChargeDetailId
                                                                    WHERE
                                                                        Charges.BillQuoteFlag = 0 AND
                                                                        PatientBills.DeletedUserId = 0 AND
                                                                        PatientBills.Voided = 0 AND
                                                                        PatientBills.InvoiceType NOT IN (4, 5) AND
                                                                        Patients.DeletedUserId = 0
                                                                        ?Providers
                                                                        ?ServiceFacilities
                                                                        ?Dates
                                                                    ORDER BY
                                                                        Charges.PatientChargeDetailId

                                                                ) AS PatientBillChargeDetailDiscounts";

                                    // string.Replace substitutes every occurrence, so one call
                                    // fills the token in all three branches. An empty replacement
                                    // removes the token, leaving each WHERE clause ending at
                                    // Patients.DeletedUserId = 0.
                                    if ( strProviders.Length > 0 )
                                    {
                                        strDiscounts = strDiscounts.Replace( "?Providers", " AND Providers.ProviderId IN (" + strProviders + ")" );
                                    }
                                    else
                                    {
                                        strDiscounts = strDiscounts.Replace( "?Providers", "" );
                                    }

                                    if ( strServiceFacilities.Length > 0 )
                                    {
                                        strDiscounts = strDiscounts.Replace( "?ServiceFacilities", " AND ServiceFacilities.ServiceFacilityId IN (" + strServiceFacilities + ")" );
                                    }
                                    else
                                    {
                                        strDiscounts = strDiscounts.Replace( "?ServiceFacilities", "" );
                                    }

                                    // Discount rows are dated by the bill's BillDate, the same
                                    // rule the period discounts total uses. The inserted text
                                    // still contains ?dtStart and ?dtEnd, which are bound from
                                    // dctParameters when the query runs.
                                    if ( !bAnyDate )
                                    {
                                        strDiscounts = strDiscounts.Replace( "?Dates", " AND DATE(PatientBills.BillDate) >= DATE(?dtStart) AND DATE(PatientBills.BillDate) <= DATE(?dtEnd)" );
                                    }
                                    else
                                    {
                                        strDiscounts = strDiscounts.Replace( "?Dates", "" );
                                    }

                                    // The field lists are filled in after the filter tokens, so
                                    // none of the filter text can change them. ?Fields appears
                                    // twice and both occurrences are replaced.
                                    strDiscounts = strDiscounts.Replace( "?Fields", strAdjustmentDiscountFields );
                                    strDiscounts = strDiscounts.Replace( "?OldDiscountsFields", strAdjustmentOldDiscountFields );

                                    #endregion

                                    // Starts from the period adjustments query built earlier, so
                                    // write-off rows get the same dtStart to dtEnd PaymentDate
                                    // range as the Adjustments total, or no date limit when
                                    // bAnyDate is true.
                                    string strWriteOffs = strAdjusmentsQuery;

                                    string strIdentificator = "UNION ALL";
                                    // The write-offs subquery contains no UNION ALL of its own, so
                                    // the last occurrence is the one separating it from the
                                    // discounts part.
                                    int iIndex = strWriteOffs.LastIndexOf(strIdentificator);
                                    
                                    if ( iIndex >= 0 )
                                    {
                                        // Skips the nine characters of "UNION ALL" plus the
                                        // following space, keeping just the write-offs select with
                                        // its conditions.
                                        strWriteOffs = strWriteOffs.Substring(iIndex + strIdentificator.Length + 1);
                                    }

                                    // This is the wrapper's closing left at the end. Once it is
                                    // removed, the write-offs select can stand alone in a new
                                    // UNION ALL.
                                    string strBracket = " ) AS Total";

                                    if (strWriteOffs.EndsWith(strBracket))
                                    {
                                        strWriteOffs = strWriteOffs.Remove(strWriteOffs.Length - strBracket.Length);
                                    }

                                    // Turns the write-offs sum into one row per write-off payment
                                    // with the adjustment columns.
                                    strWriteOffs = strWriteOffs.Replace("IFNULL(SUM(PatientBillPayments.Amount), 0) AS Total", strAdjustmentWriteOffsFields);

                                    if ( strDiscounts != string.Empty )
                                    {
                                        strSqlCommand = strDiscounts;
                                    }

                                    if ( strWriteOffs != string.Empty )
                                    {
                                        if ( strSqlCommand != string.Empty )
                                        {
                                            // Blank lines around UNION ALL only separate the
                                            // parts. What matters is that the keyword sits between
                                            // the discounts part and the write-offs select.
                                            strSqlCommand += System.Environment.NewLine + System.Environment.NewLine + "UNION ALL";
                                        }

                                        strSqlCommand += System.Environment.NewLine + System.Environment.NewLine + strWriteOffs;
                                    }

                                    if ( strSqlCommand != string.Empty )
                                    {
                                        // Only rows whose amount rounds to more than zero at two
                                        // decimals are kept, so residuals such as 0.004, zero rows
                                        // and negative rows drop out. The order puts discounts
                                        // before write-offs, then groups by bill.
                                        strSqlCommand = "SELECT * FROM ( " + strSqlCommand + " ) AS Adjustments WHERE ROUND(AdjustmentAmount, 2) > 0 ORDER BY AdjustmentTypeId, BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, AdjustmentDate, AdjustmentAmount, AdjustmentReason, AdjustmentComments";
                                    }
                                }
                                break;

                            // The Refunds listing mirrors SumRefundsBalance: the same period
                            // query, one row per refund, with the amount shown as a positive
                            // number.
                            case Cosmetic_Columns.Refunds:
                                {
                                    string strFields = @"PatientBillPayments.PatientBillPaymentId,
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
                                                        IFNULL(PatientBillPayments.Comments,'') AS RefundComments";

                                    string strOrderBy = " ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, RefundDate, RefundMethod, RefundAmount, RefundComments";
                                    // The search text has to match the refunds sum expression
                                    // exactly, including the IF for negative amounts, or the
                                    // listing stays a single total.
                                    strSqlCommand = strRefundsQuery.Replace("IFNULL(SUM(IF(PatientBillPayments.Amount < 0, PatientBillPayments.Amount * -1, PatientBillPayments.Amount)), 0) AS Total", strFields) + strOrderBy;
                                }
                                break;
                        }

                        // Every detail case ends here. The table comes from whichever query the
                        // case built, with both dates passed as parameters.
                        if ( strSqlCommand != string.Empty )
                        {
                            dtblTotals = Client.GetDataTable( strSqlCommand, dctParameters );
                        }
                    }
                }

                // Holds the one-row summary, the detail rows, or the initial empty table.
                return dtblTotals;
            }

        #endregion
    }
}
