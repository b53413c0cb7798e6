/*
 * Reads and writes patient membership rows, each tied to a charge line on a bill or quote, with
 * parameterized SQL run through Client. InsertToPatient prices a membership with
 * CalculatePatientChargeDetailCost and CalculatePatientChargeDetailTaxes, sets its period with
 * CalculateEndDate, then creates the charge line, the membership row and the plan's sales
 * packages. Batch queries such as GetToAddMonthlyInvoices, GetToAddSalesPackages,
 * GetToApplyAutoPayments, GetToSendPreChargeReminders and GetByDateToCancel select due rows, which
 * the Update, Clear and Cancel methods then change. After a full payment,
 * UpdateAfterFullPaidByPatientBillId activates the chain, clears the decline and clears the prior
 * row's payment date, in that order. Many calls go through Client.PatientMembershipPlans rather
 * than this instance, so the only state shared between calls is the database and Client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
        #region PatientMembershipPlans

        /// <summary>
        /// Data access for patient membership plans. Renewals of one membership form a chain of
        /// rows that share OriginalPatientMembershipPlanId, and the first row of a chain points at
        /// its own Id. Number and TotalNumber give each row's position in the chain and the chain's
        /// length.
        /// </summary>
        public class PatientMembershipPlans : DataAccessObject, IPatientMembershipPlans
        {
                /// <summary>
                /// Returns the Ids of memberships that are active, not cancelled, and whose date
                /// range covers today's server date. Only the date part is compared, so a plan
                /// ending today still counts.
                /// </summary>
                public DataTable GetActice()
                {
                        // BETWEEN includes both ends, and DATE() strips the time on every side, so
                        // a StartDate or EndDate stored with a time of day still matches the whole
                        // day. The query has no join to charge lines, bills or patients, so it
                        // does not check the bill or quote flag, deletion or balances. Any row
                        // with Active 1 and Cancelled 0 whose period covers the date is returned.
                        const string strSql = "SELECT Id FROM PatientMembershipPlans " +
                                              "WHERE Active = 1 AND Cancelled = 0 AND DATE(?Date) " +
                                              "BETWEEN DATE(StartDate) AND DATE(EndDate)";
                        // The date comes from Client.JaltaLioClock and is passed as a parameter.
                        // Other queries in this class, such as AreThereActiveByPatientId and the
                        // grid, use the database's CURDATE() instead, so the two clocks decide
                        // "today" separately.
                        var parameters = new Dictionary<string, object> { { "?Date", Client.JaltaLioClock.GetServerDateTime() } };
                        // Only the Id column is returned.
                        // CancelActiveMembershipsIfMembershipDisabledForPractice reads each Id and
                        // cancels that row with UpdateAsCancelledById.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns one row for each chain that has a billed row with Number and TotalNumber
                /// both 0, so each such chain is renumbered only once. Rows with
                /// OriginalPatientMembershipPlanId 0 have no chain and are left out.
                /// </summary>
                private DataTable GetToUpdateNumberFields()
                {
                        //Get all the active membership plans that have numbers equal to 0
                        //and groups the results to avoid running all queries several times
                        string strSql = @"SELECT
                            PatMemPlans.OriginalPatientMembershipPlanId
                        FROM PatientMembershipPlans AS PatMemPlans
                        INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?Bill)
                        WHERE PatMemPlans.OriginalPatientMembershipPlanId > 0 AND PatMemPlans.Number = 0 AND PatMemPlans.TotalNumber = 0
                        GROUP BY PatMemPlans.OriginalPatientMembershipPlanId
                        ORDER BY PatMemPlans.OriginalPatientMembershipPlanId";
                        // Restricting to charge lines with the bill flag means memberships that
                        // exist only on quotes are never picked for renumbering, even if their
                        // Number and TotalNumber are 0.
                        var parameters = new Dictionary<string, object> { { "?Bill", BillQuoteFlags.Bill } };
                        // A chain is listed if at least one of its billed rows still has zeros.
                        // UpdateNumberFields then rewrites every row of that chain, including rows
                        // that already had numbers. Example: a chain with rows numbered 1 and 2
                        // plus a new row at 0 gets all three renumbered.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns every row of one chain in Id order. UpdateNumberFields takes this order
                /// as the renewal sequence.
                /// </summary>
                private DataTable GetByOriginalPatientMembershipPlanId(int nOriginalPatientMembershipPlanId)
                {
                        // Only the three columns that UpdateNumberFields reads are selected. There
                        // is no bill or quote filter, so every row sharing the original Id is
                        // included in the count and the numbering.
                        string strSql = @"SELECT
                            PatMemPlans.Id, PatMemPlans.PaymentPlan, PatMemPlans.CreateMonthlyInvoice
                        FROM PatientMembershipPlans AS PatMemPlans
                        WHERE PatMemPlans.OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId
                        ORDER BY PatMemPlans.Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId }
                     };
                        // Called only with Ids taken from GetToUpdateNumberFields, which filters
                        // OriginalPatientMembershipPlanId > 0, so an Id of 0 never reaches this
                        // query from that path.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns memberships whose scheduled cancellation date has been reached on or
                /// before the given day and that are not cancelled yet. A NULL DateToCancel never
                /// matches the comparison, so unscheduled memberships are never returned.
                /// </summary>
                public DataTable GetByDateToCancel(DateTime dtDate)
                {
                        // The test is on or before, so a job that missed several days still finds
                        // every overdue cancellation. Active is not tested, so an inactive
                        // membership with a reached date is cancelled too. No join to bills or
                        // patients is made, so deleted invoices do not exclude a row.
                        string strSql = "SELECT Id FROM PatientMembershipPlans " +
                                        "WHERE Cancelled = 0 AND DATE(DateToCancel) <= DATE(?Date)";
                        // dtDate is passed with its time of day, but DATE() in the SQL drops it,
                        // so any time on the given day behaves the same.
                        var parameters = new Dictionary<string, object> { { "?Date", dtDate } };
                        // CancelMembershipsScheduledToCancel walks these Ids and cancels each one
                        // with the date it was given, not the stored DateToCancel.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns the monthly chains that still need another monthly invoice. The chain
                /// must be monthly with CreateMonthlyInvoice set. Its current period must end on or
                /// before dtEndDate, it must not be cancelled, and its Number must be below
                /// TotalNumber. For each chain, the row also carries the prior invoice's facility,
                /// provider, nurse and seller fields for the next invoice.
                /// </summary>
                public DataSet GetToAddMonthlyInvoices(DateTime dtEndDate, int nBillQuoteFlags)
                {
                        // The innermost query lists each chain's rows with the latest EndDate
                        // first and then the highest Id. The NOT EXISTS test keeps only the row
                        // of each chain with no later EndDate and, on the same EndDate, no higher
                        // Id. The WHERE then tests that row's Cancelled, Number and EndDate, so a cancelled latest
                        // row removes the whole chain, even if earlier rows are not cancelled.
                        string strSql = string.Format(
                                                      @"SELECT
                                  Pt.PatientId AS PatientId,
                                  IFNULL(Ppi.COtherProviderId, 0) AS PatientCOtherProviderId,
                                  PatMemPlans.Id AS PatMemPlanId,
                                  PatMemPlans.PaymentPlan AS PatMemPaymentPlan,
                                  PatMemPlans.StartDate AS PatMemPlanStartDate,
                                  PatMemPlans.EndDate AS PatMemPlanEndDate,
                                  PatMemPlans.AddSalesPackagesMonthly AS PatMemPlanAddSalesPackagesMonthly,
                                  PatMemPlans.CreateMonthlyInvoice AS PatMemPlanCreateMonthlyInvoice,
                                  PatMemPlans.AwardPoints AS PatMemPlanAwardPoints,
                                  PatMemPlans.OriginalMonthlyCost AS PatMemPlanOriginalMonthlyCost,
                                  PatMemPlans.Number AS PatMemPlanNumber,
                                  PatMemPlans.TotalNumber AS PatMemPlanTotalNumber,
                                  PatMemPlans.ChargeMonthDay AS PatMemPlanChargeMonthDay,
                                  PatMemPlans.OriginalPatientMembershipPlanId AS PatMemPlanOriginalPatientMembershipPlanId,
                                  PatMemPlans.NextDateToApplyPayment AS PatMemPlanNextDateToApplyPayment,
                                  PatMemPlans.AutoPay AS PatMemPlanAutoPay,
                                  PatMemPlans.AutoPayUserId AS PatMemPlanAutoPayUserId,
                                  PatMemPlans.AutoPayDate AS PatMemPlanAutoPayDate,
                                  PatMemPlans.Active AS PatMemPlanActive,
                                  PatMemPlans.ActiveUserId AS PatMemPlanActiveUserId,
                                  PatMemPlans.ActiveDate AS PatMemPlanActiveDate,
                                  Pcd.PriceEach AS PatMemPlanPrice,
                                  Pcd.Tax1 AS PatMemPlanTax1,
                                  Pcd.TaxTypeId1 AS PatMemPlanTaxTypeId1,
                                  Pcd.TaxAmount1 AS PatMemPlanTaxAmount1,
                                  Pcd.Tax2 AS PatMemPlanTax2,
                                  Pcd.TaxTypeId2 AS PatMemPlanTaxTypeId2,
                                  Pcd.TaxAmount2 AS PatMemPlanTaxAmount2,
                                  MemPlans.Id AS MembershipPlanId,
                                  MemPlans.MonthlyCost AS MembershipPlanMonthlyCost,
                                  MemPlans.Name AS MembershipPlanName,
                                  PtBills.ProcFacilityId AS PriorInvoiceProcFacilityId,
                                  PtBills.ProductFacilityId AS PriorInvoiceProductFacilityId,
                                  PtBills.ProviderId AS PriorInvoiceProviderId,
                                  PtBills.IncomeFacilityId AS PriorInvoiceIncomeFacilityId,
                                  PtBills.PatientTreatmentPlanId1 AS PriorInvoicePatientTreatmentPlanId1,
                                  PtBills.RecoveryFacilityId AS PriorInvoiceRecoveryFacilityId,
                                  PtBills.NurseId AS PriorInvoiceNurseId,
                                  PtBills.SellerId AS PriorInvoiceSellerId
                                FROM
                                (
                                  SELECT
                                    t2.*
                                  FROM
                                  (
                                    SELECT
                                      t1.Id,
                                      t1.PatientChargeDetailId,
                                      t1.MembershipPlanId,
                                      t1.PaymentPlan,
                                      t1.StartDate,
                                      t1.EndDate,
                                      t1.AddSalesPackagesMonthly,
                                      t1.CreateMonthlyInvoice,
                                      t1.AwardPoints,
                                      t1.OriginalMonthlyCost,
                                      t1.Number,
                                      t1.TotalNumber,
                                      t1.ChargeMonthDay,
                                      t1.OriginalPatientMembershipPlanId,
                                      t1.NextDateToApplyPayment,
                                      t1.AutoPay,
                                      t1.AutoPayUserId,
                                      t1.AutoPayDate,
                                      t1.Active,
                                      t1.ActiveUserId,
                                      t1.ActiveDate,
                                      IFNULL(t1.Cancelled, 0) AS Cancelled
                                    FROM PatientMembershipPlans AS t1
                                    WHERE
                                      t1.PaymentPlan = ?MembershipPlanPaymentPlanMonthly AND
                                      t1.CreateMonthlyInvoice = 1
                                    ORDER BY
                                      t1.OriginalPatientMembershipPlanId, t1.EndDate DESC, t1.Id DESC
                                  ) AS t2
                                  WHERE
                                    NOT EXISTS (
                                      SELECT 1 FROM PatientMembershipPlans AS t3
                                      WHERE t3.OriginalPatientMembershipPlanId = t2.OriginalPatientMembershipPlanId AND
                                        t3.PaymentPlan = ?MembershipPlanPaymentPlanMonthly AND
                                        t3.CreateMonthlyInvoice = 1 AND
                                        (t3.EndDate > t2.EndDate OR (t3.EndDate = t2.EndDate AND t3.Id > t2.Id))
                                    ) AND
                                    t2.Cancelled = 0 AND t2.Number < t2.TotalNumber AND DATE(t2.EndDate) <= DATE(?EndDate)
                                  ORDER BY
                                    t2.OriginalPatientMembershipPlanId
                                ) AS PatMemPlans
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag)
                                INNER JOIN PatientBills AS PtBills ON(PtBills.PatientBillId = Pcd.PatientBillQuoteId)
                                INNER JOIN Patients AS Pt ON(Pt.PatientId = PtBills.PatientId)
                                LEFT JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pt.PatientId)
                                INNER JOIN MembershipPlans AS MemPlans ON(MemPlans.Id = PatMemPlans.MembershipPlanId)
                                WHERE
                                  Pt.DeletedUserId = 0
                                  AND PtBills.DeletedUserId = 0
                                ORDER BY
                                  PatMemPlans.OriginalPatientMembershipPlanId"
                                                     );

                        // Only the date part of dtEndDate is passed, so any time of day on the end
                        // date does not exclude a plan.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", nBillQuoteFlags },
                        { "?MembershipPlanPaymentPlanMonthly", MembershipPlanPaymentPlan.Monthly },
                        { "?EndDate", dtEndDate.Date }
                     };
                        // The result is a DataSet, and the rows are in its first table. INNER
                        // JOINs drop a chain when its latest row has no charge line with the given
                        // flag, no bill, no patient or no MembershipPlans row. The LEFT JOIN keeps
                        // patients without a PatientPersonalInfo row, whose COtherProviderId
                        // becomes 0. Example: a chain has row 5 and row 9, and 9 has the later
                        // EndDate. Only 9 is tested. With Number 2, TotalNumber 12, Cancelled 0
                        // and an EndDate on or before dtEndDate, the chain is returned with 9's
                        // fields and its invoice's prior-invoice columns.
                        return Client.GetDataSet(strSql, parameters);
                }

                /// <summary>
                /// Returns plans whose included sales packages are due by dtDate. Only active,
                /// uncancelled plans with AddSalesPackagesMonthly set qualify, and both the invoice
                /// and the patient must not be deleted. A NULL NextDateToAddSalesPackages means no
                /// more packages are due for that plan. Rows are ordered by due date so the oldest
                /// come first.
                /// </summary>
                public DataSet GetToAddSalesPackages(DateTime dtDate, int nBillQuoteFlags)
                {
                        // AddSalesPackageAtZeroCost is stored as NULL when false, so IFNULL turns
                        // it into 0 for callers.
                        string strSql = @"SELECT
                                Pt.PatientId AS PatientId,
                                IFNULL(Ppi.COtherProviderId, 0) AS PatientCOtherProviderId,
                                PatMemPlans.Id AS PatMemPlanId,
                                PatMemPlans.NextDateToAddSalesPackages AS PatMemPlanNextDateToAddSalesPackages,
                                IFNULL(PatMemPlans.AddSalesPackageAtZeroCost, 0) AS PatMemPlanAddSalesPackageAtZeroCost,
                                PatMemPlans.EndDate AS PatMemPlanEndDate,
                                PatMemPlans.MembershipPlanId AS PatMemPlanMembershipPlanId,
                                PatMemPlans.PaymentPlan AS PatMemPlanPaymentPlan,
                                Pb.PatientBillId AS PatientBillId,
                                Pb.ProviderId AS PatientBillProviderId,
                                Pb.IncomeFacilityId AS PatientBillIncomeFacilityId,
                                Pb.SellerId AS PatientBillSellerId
                            FROM PatientMembershipPlans AS PatMemPlans
                            INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag)
                            INNER JOIN PatientBills AS Pb ON(Pb.PatientBillId = Pcd.PatientBillQuoteId)
                            INNER JOIN Patients AS Pt ON(Pt.PatientId = Pb.PatientId)
                            LEFT JOIN PatientPersonalInfo AS Ppi ON(Ppi.PatientId = Pt.PatientId)
                            WHERE PatMemPlans.NextDateToAddSalesPackages IS NOT NULL
                                AND DATE(PatMemPlans.NextDateToAddSalesPackages) <= ?dtDate
                                AND PatMemPlans.Active = 1
                                AND PatMemPlans.Cancelled = 0
                                AND PatMemPlans.AddSalesPackagesMonthly = 1
                                AND Pb.DeletedUserId = 0
                                AND Pt.DeletedUserId = 0
                            ORDER BY
                                PatMemPlans.NextDateToAddSalesPackages, Id";

                        // ?dtDate is compared directly with DATE(NextDateToAddSalesPackages), so
                        // only the date part of dtDate is passed. A time of day on dtDate would
                        // otherwise turn the value into a datetime and change the comparison.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", nBillQuoteFlags },
                        { "?dtDate", dtDate.Date }
                     };
                        // Each plan appears at most once per run, with its single due date. When
                        // AddInvoiceSalesPackages handles an annual row, it moves that date on by
                        // one month. So a plan several months behind keeps matching on later runs
                        // while its new date is still on or before dtDate.
                        return Client.GetDataSet(strSql, parameters);
                }

                /// <summary>
                /// Returns auto-pay memberships with a charge date on or after dtDate where at
                /// least one of the text or email pre-charge reminders has not been sent yet. The
                /// Number &lt; TotalNumber test skips the last row of a chain, because no further
                /// charge follows it.
                /// </summary>
                public DataTable GetToSendPreChargeReminders(DateTime dtDate)
                {
                        // The date test is on or after dtDate, so reminders cover upcoming charges
                        // including today's, with no upper limit. A charge months away is still
                        // returned, and the caller must decide how far ahead to remind. Both sent
                        // flags come back as 0 or their stored value. The caller can tell which
                        // channel is still pending, and a row drops out once both are set. Only
                        // patient deletion is checked, and the bill's deletion flag is not tested.
                        string strSql = @"
                            SELECT 
                                PatMemPlans.Id, 
                                PatMemPlans.MembershipPlanId, 
                                PatMemPlans.NextDateToApplyPayment, 
                                PatMemPlans.DateToCancel, 
                                Pt.PatientId, 
                                MemPlans.AnnualCost AS AnnualCost, 
                                MemPlans.MonthlyCost AS MonthlyCost, 
                                IFNULL(PatMemPlans.PreChargeRemTextSent, 0) AS PreChargeRemTextSent, 
                                IFNULL(PatMemPlans.PreChargeRemEmailSent, 0) AS PreChargeRemEmailSent 
                            FROM PatientMembershipPlans AS PatMemPlans 
                            INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                            INNER JOIN PatientBills AS Pb ON(Pb.PatientBillId = Pcd.PatientBillQuoteId) 
                            INNER JOIN Patients AS Pt ON(Pt.PatientId = Pb.PatientId) 
                            INNER JOIN MembershipPlans AS MemPlans ON(MemPlans.Id = PatMemPlans.MembershipPlanId) 
                            WHERE 
                                DATE(PatMemPlans.NextDateToApplyPayment) IS NOT NULL AND 
                                DATE(PatMemPlans.NextDateToApplyPayment) >= ?dtDate AND 
                                PatMemPlans.AutoPay = 1 AND 
                                PatMemPlans.Cancelled = 0 AND 
                                PatMemPlans.Number < PatMemPlans.TotalNumber AND 
                                (IFNULL(PatMemPlans.PreChargeRemTextSent, 0) = 0 OR IFNULL(PatMemPlans.PreChargeRemEmailSent, 0) = 0) AND 
                                Pt.DeletedUserId = 0 
                        ";

                        // Only the date part of dtDate is bound. The charge line must be on a
                        // bill, so memberships that exist only on quotes are never reminded.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?dtDate", dtDate.Date },
                        { "?BillFlag", BillQuoteFlags.Bill }
                     };
                        // The two update methods for reminder texts and emails write the sent
                        // flags this query reads back.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns the invoices to charge for auto-pay. A payment date comes due on a row
                /// of the chain, called the prior row here. The charge goes to the invoice of the
                /// next row in the same chain, which is the smallest Id greater than the prior
                /// row's Id.
                /// </summary>
                public DataTable GetToApplyAutoPayments(DateTime dtDate)
                {
                        // The inner query finds rows whose payment date has come due, with
                        // auto-pay on and not cancelled. The join pairs each of them with every
                        // later row of its chain, and MIN(Id) per chain picks the next one.
                        // Example: chain rows 10, 11 and 12, with row 10 due, give BaseTable Id 11
                        // and PriorPatMemPlanId 10. The outer filters then need row 11 to have
                        // auto-pay on and not be cancelled. It must not be declined, unless
                        // DeclinedReason is exactly the one retry text. Its invoice must not be
                        // deleted and must still owe money. The last row of a chain has no later
                        // Id, so it never produces a match as the prior row.
                        string strSql = @"
                            SELECT 
                                PatMemPlans.Id, 
                                PatMemPlans.MembershipPlanId, 
                                BaseTable.PriorPatMemPlanId, 
                                BaseTable.NextDateToApplyPayment, 
                                Pt.PatientId, 
                                Pb.PatientBillId, 
                                Pb.BillDate AS PatientBillBillDate,
                                Pb.InvoiceType AS PatientBillInvoiceType, 
                                Pb.BalanceDue AS PatientBillBalanceDue, 
                                Pb.Locked AS PatientBillLocked,
                                Pb.ProviderId,
                                Pb.IncomeFacilityId
                            FROM PatientMembershipPlans AS PatMemPlans 
                            INNER JOIN( 
                                SELECT MIN(PatientMembershipPlans.Id) AS Id, PriorPatMemPlans.Id AS PriorPatMemPlanId, PriorPatMemPlans.NextDateToApplyPayment AS NextDateToApplyPayment 
                                FROM PatientMembershipPlans 
                                INNER JOIN( 
                                    SELECT Id, OriginalPatientMembershipPlanId, NextDateToApplyPayment 
                                    FROM PatientMembershipPlans 
                                    WHERE !ISNULL(NextDateToApplyPayment) 
                                    AND DATE(NextDateToApplyPayment) <= DATE(?dtDate) 
                                    AND AutoPay = 1 
                                    AND Cancelled = 0 
                                ) AS PriorPatMemPlans ON(PriorPatMemPlans.OriginalPatientMembershipPlanId = PatientMembershipPlans.OriginalPatientMembershipPlanId AND PatientMembershipPlans.Id > PriorPatMemPlans.Id) 
                                GROUP BY PatientMembershipPlans.OriginalPatientMembershipPlanId 
                            ) AS BaseTable ON(BaseTable.Id = PatMemPlans.Id) 
                            INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                            INNER JOIN PatientBills AS Pb ON(Pb.PatientBillId = Pcd.PatientBillQuoteId) 
                            INNER JOIN Patients AS Pt ON(Pt.PatientId = Pb.PatientId)
                            WHERE 
                                PatMemPlans.AutoPay = 1 AND 
                                PatMemPlans.Cancelled = 0 AND 
                                (PatMemPlans.Declined = 0 OR (PatMemPlans.Declined = 1 AND PatMemPlans.DeclinedReason = 'The credit card data was not retrieved.')) AND 
                                Pb.DeletedUserId = 0 AND 
                                Pb.BalanceDue > 0 AND 
                                Pt.DeletedUserId = 0 
                        ";

                        // Both date parts are compared with DATE(), so binding dtDate.Date keeps
                        // the due test on whole days.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?dtDate", dtDate.Date },
                        { "?BillFlag", BillQuoteFlags.Bill }
                     };
                        // After the invoice is paid in full,
                        // ClearNextDateToApplyPaymentByPatientBillIdPaid clears the prior row's
                        // date, and the Pb.BalanceDue > 0 test already keeps paid invoices out in
                        // the meantime.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns every column of one row, or whatever Client.GetDataRow gives when the Id
                /// does not exist.
                /// </summary>
                public DataRow GetAllDataById(int nId)
                {
                        string strSql = @"SELECT * FROM PatientMembershipPlans WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object> { { "?Id", nId } };
                        // Update reads PatientChargeDetailId from this row, and
                        // GetPriorPatientMembershipPlanById reads OriginalPatientMembershipPlanId
                        // from it, both without a null check.
                        return Client.GetDataRow(strSql, parameters);
                }

                /// <summary>
                /// Returns display and cancellation data for one membership, including TotalPaid on
                /// its invoice. The GROUP BY on the key keeps the result to one row even if the
                /// joins repeat it.
                /// </summary>
                public DataRow GetById(int nId, int nBillQuoteFlags)
                {
                        // AmountPaid is the whole invoice's TotalPaid, not only the membership
                        // line's share. PatientId and PatientBillId come from the bill, which
                        // GetDataToCancelById and CancelAutoPayById read next. The join goes from
                        // the charge line's PatientBillQuoteId to PatientBills, and every caller
                        // in this class passes the bill flag.
                        string strSql = @"SELECT PatMemPlans.Id AS PatientMembershipPlanId, PatMemPlans.OriginalPatientMembershipPlanId AS OriginalPatientMembershipPlanId, Pcd.Description AS PlanName, PatMemPlans.StartDate AS StartDate, PatMemPlans.EndDate AS EndDate, PatMemPlans.DateToCancel AS DateToCancel, Pb.TotalPaid AS AmountPaid, Pb.PatientId AS PatientId, Pb.PatientBillId AS PatientBillId  
                            FROM PatientMembershipPlans AS PatMemPlans 
                            INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                            INNER JOIN PatientBills AS Pb ON(Pb.PatientBillId = Pcd.PatientBillQuoteId) 
                            WHERE PatMemPlans.Id = ?Id 
                            GROUP BY PatMemPlans.Id";
                        // The flag is bound as given, so a caller passing the quote flag matches
                        // charge lines on quotes against PatientBills Ids.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", nBillQuoteFlags },
                        { "?Id", nId }
                     };
                        // GetDataToCancelById and CancelAutoPayById index the returned row
                        // directly, so a missing membership makes them fail at their first
                        // Convert.
                        return Client.GetDataRow(strSql, parameters);
                }

                /// <summary>
                /// Finds the membership on a given bill or quote, through the first charge line of
                /// that document that matches BillQuoteFlag. MembershipsCount is the number of rows
                /// in the membership's chain.
                /// </summary>
                public DataRow GetInfoById(int nBillQuoteFlag, int nPatientBillQuoteId)
                {
                        // The subquery takes one charge line of the document. With no ORDER BY,
                        // the one used when several lines match is whichever the database returns
                        // first. The outer WHERE then needs that line to carry a membership, or no
                        // row comes back. MembershipsCount counts every row sharing the original
                        // Id, whatever its bill or quote flag.
                        string strSql = @"SELECT
                          Id, PaymentPlan, CreateMonthlyInvoice, OriginalPatientMembershipPlanId,
                          StartDate, EndDate, Active, Cancelled, AutoPay, ChargeMonthDay, DateToCancel,
                          (SELECT COUNT(PatMemPlans.Id) FROM PatientMembershipPlans AS PatMemPlans WHERE PatMemPlans.OriginalPatientMembershipPlanId = PatientMembershipPlans.OriginalPatientMembershipPlanId) AS MembershipsCount,
                          PatientChargeDetailId, MembershipPlanId
                        FROM
                          PatientMembershipPlans
                        WHERE
                          PatientChargeDetailId = (SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE BillQuoteFlag = ?BillQuoteFlag AND PatientBillQuoteId = ?PatientBillQuoteId LIMIT 1)";
                        // The flag and document Id are bound separately, so the same method serves
                        // bills and quotes. Most callers here pass the bill flag with a bill Id.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillQuoteFlag", nBillQuoteFlag },
                        { "?PatientBillQuoteId", nPatientBillQuoteId }
                     };
                        // UpdateAsAutoPayFromPatientBillId, UpdateAsDeclinedByPatientBillId,
                        // ClearDeclinedByPatientBillId and
                        // ClearNextDateToApplyPaymentByPatientBillIdPaid index this row without a
                        // null check. ResetPatientChargeDetailTaxesByPatientBillQuoteId checks it
                        // for null first.
                        return Client.GetDataRow(strSql, parameters);
                }

                /// <summary>
                /// Returns every membership row whose charge line is on the given bill. Quote lines
                /// are excluded.
                /// </summary>
                private DataTable GetByPatientBillId(int nPatientBillId)
                {
                        // The IN list covers every bill charge line of the invoice. A bill
                        // carrying several membership lines therefore returns several rows, of
                        // which UpdateAsActiveFromPatientBillId reads only the first.
                        string strSql = @"SELECT * FROM PatientMembershipPlans 
                            WHERE PatientChargeDetailId IN(SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag)";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PatientBillId", nPatientBillId },
                        { "?BillQuoteFlag", BillQuoteFlags.Bill }
                     };
                        // SELECT * returns all columns, but the only caller reads just
                        // OriginalPatientMembershipPlanId.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Builds the data a cancellation screen needs. The tables are: the membership, the
                /// chain invoices that carry unearned income, and the patient's earliest
                /// non-membership invoice within this membership's date range. A missing membership
                /// Id fails at the first Convert, before any other query runs.
                /// </summary>
                public DataSet GetDataToCancelById(int nId)
                {
                        // The DataSet gets three tables in a fixed order under fixed names. The
                        // caller finds them by the names given to AddDataTables.
                        var ds = new DataSet();

                        // Called through Client with the bill flag, so a membership that exists
                        // only on a quote yields no row, and the Convert below then fails.
                        DataRow drPatientMembershipPlan = Client.PatientMembershipPlans.GetById(nId, BillQuoteFlags.Bill);
                        ds.AddDataTables(drPatientMembershipPlan, "PatientMembershipPlans");

                        int nOriginalPatientMembershipPlanId = Convert.ToInt32(drPatientMembershipPlan["OriginalPatientMembershipPlanId"]);
                        // The chain's original Id selects invoices across every renewal of the
                        // membership, not only the invoice of the row being cancelled. Each
                        // returned invoice later becomes a row of dtInvoicesWithUnearnedIncome in
                        // Cancel, with an action chosen by the caller.
                        ds.AddDataTables(Client.PatientBills.GetWithUnearnedIncomeByOriginalPatientMembershipPlanId(nOriginalPatientMembershipPlanId), "Invoices");

                        int nPatientId = Convert.ToInt32(drPatientMembershipPlan["PatientId"]);
                        // The date range is this row's own StartDate and EndDate as stored, not
                        // the chain's first start date and not the computed end the grid shows.
                        DateTime dtStartDate = Convert.ToDateTime(drPatientMembershipPlan["StartDate"]);
                        DateTime dtEndDate = Convert.ToDateTime(drPatientMembershipPlan["EndDate"]);
                        // The earliest invoice of the patient within this period that is not a
                        // membership invoice is stored as PriorMostRecentInvoice for the
                        // cancellation screen.
                        ds.AddDataTables(Client.PatientBills.GetEarliestInvoiceButMembershipByDateRange(nPatientId, dtStartDate, dtEndDate), "PriorMostRecentInvoice");

                        // The caller receives three tables: PatientMembershipPlans, Invoices and
                        // PriorMostRecentInvoice.
                        return ds;
                }

                /// <summary>
                /// Builds the membership grid for one status filter, optional facility and plan
                /// filters, and a date range.
                /// </summary>
                public DataSet GetForUltraGrid(MembershipStatus eStatus, DateTime dtStartDate, DateTime dtEndDate, List<int> lstFacilitiesIds, List<int> lstMembershipsPlansIds)
                {
                        // StartDate is taken from the first row of the chain, so a renewed
                        // membership shows when the chain began, not when the current period
                        // began.
                        const string strSqlTmpl = @"SELECT    MemPlan.id AS MembershipPlanId,
                                    MemPlan.Name AS MembershipPlan,
                                    IF(PtMemPlan.PaymentPlan = ?MembershipPlanPaymentPlanAnnual, 'Annual', 'Monthly') AS PaymentPlan,
                                    CASE
                                        WHEN PtMemPlan.Cancelled
                                            THEN 'Cancelled'
                                        WHEN PtMemPlan.Active AND CURDATE() BETWEEN
                                                                  (SELECT DATE(PatientMembershipPlans.StartDate) FROM PatientMembershipPlans WHERE PtMemPlan.OriginalPatientMembershipPlanId = PatientMembershipPlans.id) AND
                                                                  CASE
                                                                      WHEN PtMemPlan.DateToCancel IS NOT NULL
                                                                        THEN PtMemPlan.DateToCancel
                                                                      WHEN PtMemPlan.totalNumber = PtMemPlan.Number
                                                                        THEN PtMemPlan.EndDate
                                                                      WHEN DAY(PtMemPlan.StartDate) = DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 0) MONTH))
                                                                        THEN DATE_ADD(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH), INTERVAL -1 DAY)
                                                                      ELSE 
                                                                        LAST_DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH))
                                                                   END
                                            THEN 'Active'
                                        WHEN DATE(PtMemPlan.EndDate) < CURDATE()
                                            THEN 'Expired'
                                        WHEN PtMemPlan.Declined
                                            THEN 'Declined'
                                        WHEN !PtMemPlan.Active AND DATE(PtMemPlan.StartDate) <= CURDATE() AND DATE(PtMemPlan.EndDate) >= CURDATE()
                                            THEN 'Inactive - Not Paid'
                                        WHEN PtMemPlan.Active AND DATE(PtMemPlan.StartDate) > CURDATE()
                                            THEN 'Inactive - Paid'
                                        ELSE ''
                                    END AS Status,
                                    PtBill.PatientBillId,
                                    FORMAT(PtBill.BalanceDue, 2) AS BalanceDue,
                                    PtBill.InvoiceType,
                                    PtBill.Locked,
                                    (SELECT DATE(PatientMembershipPlans.StartDate) FROM PatientMembershipPlans WHERE PtMemPlan.OriginalPatientMembershipPlanId = PatientMembershipPlans.id) AS StartDate,
                                    CASE
                                      WHEN PtMemPlan.DateToCancel IS NOT NULL
                                        THEN PtMemPlan.DateToCancel
                                      WHEN PtMemPlan.totalNumber = PtMemPlan.Number
                                        THEN PtMemPlan.EndDate
                                      WHEN DAY(PtMemPlan.StartDate) = DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 0) MONTH))
                                        THEN DATE_ADD(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH), INTERVAL -1 DAY)
                                      ELSE 
                                        LAST_DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH))
                                    END AS EndDate,
                                    PtBill.BillDate AS InvoiceDate,
                                    ServiceFacilities.Name AS Facility,
                                    CASE
                                        WHEN PtMemPlan.Cancelled OR PtMemPlan.PaymentPlan = ?MembershipPlanPaymentPlanAnnual OR (PtMemPlan.PaymentPlan = ?MembershipPlanPaymentPlanMonthly AND !PtMemPlan.CreateMonthlyInvoice) OR PtMemPlan.Number = PtMemPlan.TotalNumber
                                            THEN NULL
                                        ELSE
                                            CASE
                                                WHEN PriorPtMemPlan.NextDateToApplyPayment IS NOT NULL
                                                    THEN DATE_FORMAT(PriorPtMemPlan.NextDateToApplyPayment,'%m/%d/%Y')
                                                WHEN PtMemPlan.NextDateToApplyPayment IS NOT NULL
                                                    THEN DATE_FORMAT(PtMemPlan.NextDateToApplyPayment,'%m/%d/%Y')
                                                ELSE
                                                    CASE
                                                        WHEN (DATE(PtMemPlan.StartDate) <= CURDATE() AND DATE(PtMemPlan.EndDate) >= CURDATE())
                                                            THEN DATE_FORMAT(DATE_ADD(PtMemPlan.EndDate, INTERVAL 1 DAY),'%m/%d/%Y')
                                                        ELSE NULL
                                                    END
                                            END
                                    END AS NextDateToApplyPayment,
                                    pat.PatientId,
                                    pat.MyJaltaLioId,
                                    IFNULL(ppi.PatientNumber, '') AS PatientNumber,
                                    pat.LastName,
                                    pat.FirstName,
                                    CONCAT(pat.LastName, ', ', pat.FirstName) AS PatientName,
                                    pat.DOB AS Dob,
                                    IF(PtMemPlan.AutoPay = 1, 'Yes', 'No') AS AutoPay,
                                    '' SecurePay,
                                    DATE_FORMAT(PtMemPlan.CancelledDate ,'%m/%d/%Y') CancelledDate,
                                    IF(PtMemPlan.CancelledReason = 'Disabled by JaltaLio', 'Disabled by JaltaLio', IFNULL(IF(TRIM(CONCAT(Users.FirstName, ' ', Users.LastName)) != '', CONCAT(Users.FirstName, ' ', Users.LastName), Users.Username), '')) AS CancelledUser
                                FROM MembershipPlans AS MemPlan
                                INNER JOIN PatientMembershipPlans AS PtMemPlan ON(PtMemPlan.MembershipPlanId = MemPlan.Id)
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = 0)
                                INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId AND PtBill.DeletedUserId = 0)
                                INNER JOIN Patients AS pat ON(pat.PatientId = PtBill.PatientId)
                                LEFT JOIN ServiceFacilities ON (ServiceFacilities.ServiceFacilityId = PtBill.IncomeFacilityId)
                                LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = pat.PatientId)
                                LEFT JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = pat.PatientId)
                                LEFT JOIN PatientConsent AS PatCon ON(PatCon.PatientId = pat.PatientId)
                                LEFT JOIN Users ON (PtMemPlan.CancelledUserId = Users.UserId)
                                LEFT JOIN PatientMembershipPlans AS PriorPtMemPlan ON(PtMemPlan.OriginalPatientMembershipPlanId = PriorPtMemPlan.OriginalPatientMembershipPlanId AND PriorPtMemPlan.Number = PtMemPlan.Number - 1)
                                WHERE pat.DeletedUserId = 0
                                    ?Where ";

                        // The status and list filters are spliced into the template by plain text
                        // replacement of ?Where, not passed as a query parameter. The date
                        // placeholders inside them stay as parameters and are filled in below.
                        string strWhere = "";

                        // Active: both ends of the requested range must fall inside the membership
                        // period, and the membership must be active and not cancelled.
                        if (eStatus == MembershipStatus.Active_Memberships)
                        {
                                // Example: a requested range from the 5th to the 20th matches a
                                // period running from the 1st to the end of that month. It does
                                // not match one starting on the 10th, because the range start lies
                                // outside it. IFNULL makes a NULL Active or Cancelled count as 0.
                                strWhere += "AND DATE(?StartDate) BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) AND DATE(?EndDate) BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) AND IFNULL(PtMemPlan.Active, 0) = 1 AND IFNULL(PtMemPlan.Cancelled, 0) = 0 ";
                        }
                        else if (eStatus == MembershipStatus.Expired)
                        {
                                // Expired: the period ended before the range start, and the row is
                                // the last one of its chain.
                                strWhere += "AND IFNULL(PtMemPlan.Cancelled, 0) = 0 AND DATE(PtMemPlan.EndDate) < DATE(?StartDate) AND PtMemPlan.Number = PtMemPlan.TotalNumber ";
                        }
                        else if (eStatus == MembershipStatus.Inactive_Not_Paid)
                        {
                                // Only the range start must fall inside the period, and ?EndDate
                                // is not used. The period must also end after the database's
                                // today, and Active must be 0 or NULL, which lists unpaid rows
                                // that are still current.
                                strWhere += "AND DATE(?StartDate) BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) AND IFNULL(PtMemPlan.Active, 0) = 0 AND IFNULL(PtMemPlan.Cancelled, 0) = 0 AND DATE(PtMemPlan.EndDate) > CURDATE() ";
                        }
                        else if (eStatus == MembershipStatus.Cancelled_Memberships)
                        {
                                // This filter tests the day the cancellation was stamped, not the
                                // membership period. A membership cancelled during the range is
                                // listed even if its period lies entirely outside the range.
                                strWhere += "AND IFNULL(PtMemPlan.Cancelled, 0) = 1 AND DATE(PtMemPlan.CancelledDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate) ";
                        }
                        else if (eStatus == MembershipStatus.Recurring_Payments_Due)
                        {
                                // Next invoice: uses the prior row's payment date when it exists.
                                // Otherwise it uses the day after EndDate of a current monthly
                                // invoicing row that is not the last in its chain. The result must
                                // fall within the range.
                                strWhere += "AND IFNULL(PtMemPlan.Cancelled, 0) = 0 AND IF(PriorPtMemPlan.NextDateToApplyPayment IS NOT NULL, DATE(PriorPtMemPlan.NextDateToApplyPayment) BETWEEN DATE(?StartDate) AND DATE(?EndDate), IF(PtMemPlan.PaymentPlan = ?MembershipPlanPaymentPlanMonthly AND PtMemPlan.CreateMonthlyInvoice AND PtMemPlan.Number != PtMemPlan.TotalNumber AND (DATE(PtMemPlan.StartDate) <= CURDATE() AND DATE(PtMemPlan.EndDate) >= CURDATE()) AND DATE_ADD(PtMemPlan.EndDate, INTERVAL 1 DAY) BETWEEN DATE(?StartDate) AND DATE(?EndDate), 1=1, 1=0)) ";
                        }
                        else if (eStatus == MembershipStatus.Recurring_Payments_Declined)
                        {
                                // Rows are chosen by when the decline was recorded. A decline
                                // cleared by ClearDeclinedByPatientBillId sets Declined to 0, so
                                // the row drops out of this list even though a DeclinedDate is
                                // still stored.
                                strWhere += "AND PtMemPlan.Declined = 1 AND DATE(PtMemPlan.DeclinedDate) BETWEEN DATE(?StartDate) AND DATE(?EndDate) AND IFNULL(PtMemPlan.Cancelled, 0) = 0 ";
                        }

                        // The Id lists are joined from integers, so the spliced text holds only
                        // digits and commas. An empty list adds no filter.
                        string strFacilitiesIds = string.Join(",", lstFacilitiesIds);
                        // string.Join of an empty list gives an empty string, so this test is the
                        // empty-list check and adds no facility filter. A null list makes
                        // string.Join throw before any query runs.
                        if (strFacilitiesIds != "")
                        {
                                // The filter uses the bill's IncomeFacilityId, not any facility on
                                // the charge line, matching the Facility column shown in the grid.
                                strWhere += "AND PtBill.IncomeFacilityId IN(" + strFacilitiesIds + ") ";
                        }

                        // Joined from integers as the facility list is, so the spliced text holds
                        // only digits and commas.
                        string strMembershipsPlansIds = string.Join(",", lstMembershipsPlansIds);
                        if (strMembershipsPlansIds != "")
                        {
                                // MemPlan.Id is the plan definition's Id, so this narrows the grid
                                // to memberships of the listed plans.
                                strWhere += "AND MemPlan.Id IN(" + strMembershipsPlansIds + ") ";
                        }

                        // When no filter applies, a neutral condition replaces ?Where so the
                        // placeholder text is not left in the SQL.
                        if (strWhere == "")
                        {
                                // This runs only when no status matched one of the branches above
                                // and both lists were empty, so every non-deleted patient's
                                // memberships are listed.
                                strWhere = "AND 0=0 ";
                        }

                        // Replace substitutes the ?Where text in the template before the
                        // parameters are built. The Contains checks below then see whichever date
                        // placeholders the chosen filters brought in.
                        string strSql = strSqlTmpl.Replace("?Where", strWhere);

                        // Both payment plan values are always bound, because the template always
                        // uses them. They label the PaymentPlan column and test which rows show a
                        // next payment date. The NextDateToApplyPayment column is NULL for
                        // cancelled rows, annual rows, monthly rows without invoicing and the last
                        // row of a chain. Otherwise it shows the prior row's date, then the row's
                        // own date, then the day after EndDate when the period covers today. The
                        // prior row here is the one with Number one lower, not the one with the
                        // next lower Id.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?MembershipPlanPaymentPlanAnnual", MembershipPlanPaymentPlan.Annual },
                        { "?MembershipPlanPaymentPlanMonthly", MembershipPlanPaymentPlan.Monthly }
                     };
                        // Date parameters are added only when the final SQL references them,
                        // because some statuses use neither date.
                        if (strSql.Contains("?StartDate"))
                        {
                                // Expired and Inactive - Not Paid bring in only ?StartDate, so
                                // only that date is bound for them. When no status filter applies,
                                // neither date is added.
                                parameters.Add("?StartDate", dtStartDate.Date);
                        }
                        if (strSql.Contains("?EndDate"))
                        {
                                // Active, Cancelled, both Recurring filters and any status using
                                // the range end bind ?EndDate here.
                                parameters.Add("?EndDate", dtEndDate.Date);
                        }

                        // The Status column checks its cases in order. A cancelled row is
                        // Cancelled. Otherwise it is Active when it is active and today falls
                        // between the chain's first StartDate and the computed EndDate. Otherwise
                        // it is Expired when EndDate is before today, then Declined. Inactive -
                        // Not Paid applies when the row is not active but covers today, and
                        // Inactive - Paid when it is active but starts later. An empty text covers
                        // everything else. CancelledUser shows the user's full name, or the user
                        // name when the full name is blank, except for the one fixed reason text.
                        return Client.GetDataSet(strSql, parameters);
                }

                /// <summary>
                /// Builds one row of values used to fill link fields for a charge notice. An Id of
                /// 0 or less returns null without querying.
                /// </summary>
                public DataRow GetToReplaceLinkFieldsById(int nId, DateTime? dtChargeDate, double dChargeAmount, string strChargeCard)
                {
                        // A non-positive Id returns null straight away without querying, the same
                        // result a caller gets when the query finds no row.
                        if (nId <= 0) return null;

                        // Constant columns give the row ChargeDate, ChargeAmount and ChargeCard
                        // fields, which are overwritten below with the caller's values.
                        string strSql = @"SELECT PatMemPlans.Id AS Id, Pcd.Description AS Name, '2000-01-01 00:00:00' AS ChargeDate, 0 AS ChargeAmount, '' AS ChargeCard 
                            FROM PatientMembershipPlans AS PatMemPlans 
                            INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PatMemPlans.PatientChargeDetailId) 
                            WHERE PatMemPlans.Id = ?Id 
                            GROUP BY PatMemPlans.Id";
                        var parameters = new Dictionary<string, object> { { "?Id", nId } };
                        // The join has no bill or quote flag, so a membership on a quote is found
                        // as well as one on a bill.
                        DataRow dr = Client.GetDataRow(strSql, parameters);
                        // The row is changed only in memory. The three assignments below are not
                        // written back to the database.
                        if (dr != null)
                        {
                                // Only the last four characters of the card text are kept.
                                // Example: "4111111111111111" becomes "1111". Text of four
                                // characters or fewer is kept whole.
                                if (strChargeCard != "" && strChargeCard.Length > 4)
                                {
                                        strChargeCard = strChargeCard.Substring(strChargeCard.Length - 4);
                                }

                                dr["ChargeDate"] = dtChargeDate;
                                dr["ChargeAmount"] = dChargeAmount;
                                // Id and Name come from the database, while ChargeDate,
                                // ChargeAmount and ChargeCard come from the caller. The constant
                                // columns only gave the row fields to hold them.
                                dr["ChargeCard"] = strChargeCard;
                        }

                        return dr;
                }

                /// <summary>
                /// The name is the charge line's Description, so it carries the "Annual " or
                /// "Monthly " prefix set by InsertToPatient and Update. UpdateAsCancelledById puts
                /// it into the award points note.
                /// </summary>
                private string GetNameById(int nId)
                {
                        string strSql = @"SELECT Pcd.Description AS PatientMembershipPlanName FROM PatientChargeDetail AS Pcd
                        INNER JOIN PatientMembershipPlans AS PatMemPlans ON(PatMemPlans.PatientChargeDetailId = Pcd.PatientChargeDetailId)
                        WHERE PatMemPlans.Id = ?Id
                        ";
                        var parameters = new Dictionary<string, object> { { "?Id", nId } };
                        return Client.GetValue<string>(strSql, parameters);
                }

                /// <summary>
                /// True when the patient has at least one billed membership that is active, not
                /// cancelled, and covers today's database date.
                /// </summary>
                public bool AreThereActiveByPatientId(int nPatientId)
                {
                        bool bRetVal = false;

                        // CURDATE() is the database's date, unlike GetActice, which binds the app
                        // clock. The ORDER BY does not change the answer, because only the row
                        // count is used.
                        string strSql = @"SELECT 
                                PtMemPlan.Id 
                            FROM 
                                PatientMembershipPlans AS PtMemPlan 
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                                INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId) 
                            WHERE 
                                PtBill.PatientId = ?PatientId 
                                AND CURDATE() BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) 
                                AND PtMemPlan.Active = 1 
                                AND PtMemPlan.Cancelled = 0 
                            ORDER BY 
                                PtMemPlan.StartDate, PtMemPlan.Id ";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", BillQuoteFlags.Bill },
                        { "?PatientId", nPatientId }
                     };
                        // The whole matching table is loaded and only its row count is checked.
                        // Any single row gives true, and an empty result gives false.
                        if (Client.GetDataTable(strSql, parameters).Rows.Count > 0)
                        {
                                bRetVal = true;
                        }

                        return bRetVal;
                }

                /// <summary>
                /// Returns the data for the patient label: the membership code text, personal info
                /// fields (empty strings when the patient has no personal info row), and the list
                /// of active memberships.
                /// </summary>
                public DataSet GetToUpdatePatientLabel(int nPatientId)
                {
                        var ds = new DataSet();

                        // The code text uses the bill flag, so a membership only on a quote never
                        // marks the label.
                        string strCodeText = GetCodeTextByPatientId(nPatientId, BillQuoteFlags.Bill);
                        string nickName = "";
                        string patientNumber = "";
                        string strAuthAppMiddleInitial = "";
                        string strChartId = "";
                        // A null row leaves all four strings empty. A row whose column holds
                        // DBNull also gives an empty string, because Convert.ToString turns DBNull
                        // into an empty string.
                        DataRow drPatientPersonalInfo = Client.PatientPersonalInfo.GetFieldsForPatientLabelByPatientId(nPatientId);
                        if (drPatientPersonalInfo != null)
                        {
                                nickName = Convert.ToString(drPatientPersonalInfo["NickName"]);
                                patientNumber = Convert.ToString(drPatientPersonalInfo["PatientNumber"]);
                                // The value is read from the middleinitial column and exposed
                                // under the AuthAppMiddleInitial name below.
                                strAuthAppMiddleInitial = Convert.ToString(drPatientPersonalInfo["middleinitial"]);
                                strChartId = Convert.ToString(drPatientPersonalInfo["ChartId"]);
                        }

                        // The five strings are grouped into one anonymous object, which ToDataRow
                        // turns into the single Result row.
                        var result = new
                        {
                                CodeText = strCodeText,
                                NickName = nickName,
                                PatientNumber = patientNumber,
                                AuthAppMiddleInitial = strAuthAppMiddleInitial,
                                ChartId = strChartId
                        };
                        ds.AddDataTables(result.ToDataRow(), "Result");

                        // This second table uses the same rule as the code text: billed, active,
                        // not cancelled and covering the database's today.
                        ds.AddDataTables(GetActiveByPatientId(nPatientId), "PatientActiveMemberships");

                        return ds;
                }

                /// <summary>
                /// Returns the code of the patient's earliest active membership. When more than one
                /// is active, a "*" is appended and the loop stops after the first row. Example:
                /// codes "GOLD" and "VIP" give "GOLD*". With none active it returns an empty
                /// string.
                /// </summary>
                public string GetCodeTextByPatientId(int nPatientId, int nBillQuoteFlags)
                {
                        string strCodeText = "";

                        string strSql = @"SELECT 
                                MemPlan.Code 
                            FROM 
                                MembershipPlans AS MemPlan 
                                INNER JOIN PatientMembershipPlans AS PtMemPlan ON(PtMemPlan.MembershipPlanId = MemPlan.Id) 
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                                INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId) 
                            WHERE 
                                PtBill.PatientId = ?PatientId 
                                AND CURDATE() BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) 
                                AND PtMemPlan.Active = 1 
                                AND PtMemPlan.Cancelled = 0 
                            ORDER BY 
                                PtMemPlan.StartDate, PtMemPlan.Id ";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", nBillQuoteFlags },
                        { "?PatientId", nPatientId }
                     };
                        // The null and table-count checks cover an empty or missing result, which
                        // leaves the code text empty.
                        DataSet ds = Client.GetDataSet(strSql, parameters);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                                // A NULL Code converts to an empty string. So the result is empty
                                // when one such membership is active, or just "*" when it is first
                                // among several.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                        strCodeText = Convert.ToString(dr["Code"]);

                                        if (ds.Tables[0].Rows.Count > 1)
                                        {
                                                strCodeText += "*";
                                                break;
                                        }
                                }
                        }

                        return strCodeText;
                }

                /// <summary>
                /// Lists the patient's current active billed memberships. StartDate comes from the
                /// first row of the chain, and EndDate uses the same rule as the grid query.
                /// </summary>
                public DataTable GetActiveByPatientId(int nPatientId)
                {
                        // EndDate comes from a CASE. DateToCancel wins, and the last row of a
                        // chain keeps its EndDate. Otherwise the end is StartDate plus
                        // (TotalNumber − Number + 1) months, less one day, when that month has the
                        // same day number. When it does not, the last day of that month is used.
                        // Example: Number 3 of 12 starting on the 15th gives 10 months later, on
                        // the 14th. A start on the 31st landing in a 30-day month gives that
                        // month's last day. The inner join to the chain's first row supplies
                        // StartDate, so a row whose original Id points nowhere is left out.
                        string strSql = @"SELECT 
                                PtMemPlan.Id AS Id,
                                Pcd.Description AS Name,
                                IF(PtMemPlan.PaymentPlan = ?MembershipPlanPaymentPlanAnnual, 'Annual', 'Monthly') AS Renewal,
                                'Active' AS Status,
                                OriginalPtMemPlan.StartDate AS StartDate,
                                CASE
                                    WHEN PtMemPlan.DateToCancel IS NOT NULL
                                    THEN PtMemPlan.DateToCancel
                                    WHEN PtMemPlan.totalNumber = PtMemPlan.Number
                                    THEN PtMemPlan.EndDate
                                    WHEN DAY(PtMemPlan.StartDate) = DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 0) MONTH))
                                    THEN DATE_ADD(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH), INTERVAL -1 DAY)
                                    ELSE 
                                    LAST_DAY(DATE_ADD(PtMemPlan.StartDate, INTERVAL IF(PtMemPlan.totalNumber > PtMemPlan.Number, (PtMemPlan.totalNumber - PtMemPlan.Number + 1), 1) MONTH))
                                END AS EndDate
                            FROM PatientMembershipPlans AS PtMemPlan 
                                INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                                INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId) 
                                INNER JOIN PatientMembershipPlans AS OriginalPtMemPlan ON(OriginalPtMemPlan.Id = PtMemPlan.OriginalPatientMembershipPlanId)
                            WHERE 
                                PtBill.PatientId = ?PatientId 
                                AND CURDATE() BETWEEN DATE(PtMemPlan.StartDate) AND DATE(PtMemPlan.EndDate) 
                                AND PtMemPlan.Active = 1 
                                AND PtMemPlan.Cancelled = 0 
                            ORDER BY 
                                PtMemPlan.StartDate, PtMemPlan.Id";
                        // Only the annual value is bound, because Renewal shows 'Annual' for that
                        // value and 'Monthly' for every other plan value.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?MembershipPlanPaymentPlanAnnual", MembershipPlanPaymentPlan.Annual },
                        { "?BillFlag", BillQuoteFlags.Bill },
                        { "?PatientId", nPatientId }
                     };
                        // Callers get one row per matching membership, ordered by the row's own
                        // StartDate and then Id.
                        return Client.GetDataTable(strSql, parameters);
                }

                /// <summary>
                /// Returns the chain row just before the given one, that is the highest smaller Id
                /// with the same original Id. For the first row of a chain it returns whatever
                /// GetDataRow gives for no match.
                /// </summary>
                public DataRow GetPriorPatientMembershipPlanById(int nId)
                {
                        var dr = GetAllDataById(nId);
                        // The given row's chain key confines the search below to the same chain.
                        // The Convert fails when the given Id has no row.
                        int nOriginalPatientMembershipPlanId = Convert.ToInt32(dr["OriginalPatientMembershipPlanId"]);
                        // Prior here means the next lower Id, not Number − 1 as in the grid's
                        // prior-row join. Example: chain Ids 10, 14 and 20 with nId 20 give row
                        // 14, and nId 10 finds nothing.
                        string strSql = "SELECT * FROM PatientMembershipPlans WHERE OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId AND Id < ?Id ORDER BY Id DESC LIMIT 1";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId },
                        { "?Id", nId }
                     };
                        // ClearNextDateToApplyPaymentByPatientBillIdPaid treats a null result as
                        // no prior row.
                        return Client.GetDataRow(strSql, parameters);
                }

                /// <summary>
                /// Inserts one membership row and returns its new Id, which Client.Execute is
                /// relied on to return for an INSERT. When bIsOriginalPatientMembershipPlan is set,
                /// the row is made the head of its own chain by pointing
                /// OriginalPatientMembershipPlanId at itself. This must run after the insert,
                /// because the Id is not known before.
                /// </summary>
                public int Insert(int nPatientChargeDetailId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, bool bAddSalesPackagesMonthly, bool bCreateMonthlyInvoice, double dAwardPoints, double? dOriginalMonthlyCost, DateTime dtStartDate, DateTime dtEndDate, int nNumber, int nTotalNumber, int nChargeMonthDay, bool bIsOriginalPatientMembershipPlan, bool bAddSalesPackageAtZeroCost)
                {
                        // CreatedDate uses the database's NOW(), while CreatedUserId is the
                        // logged-in user. OriginalPatientMembershipPlanId, NextDateToApplyPayment,
                        // AutoPay and Active are not in the column list, so the new row takes the
                        // table's defaults for them.
                        const string strSql = @"INSERT INTO PatientMembershipPlans (PatientChargeDetailId, MembershipPlanId, PaymentPlan, AddSalesPackagesMonthly, CreateMonthlyInvoice, AwardPoints, OriginalMonthlyCost, StartDate, EndDate, Number, TotalNumber, ChargeMonthDay, CreatedUserId, CreatedDate, AddSalesPackageAtZeroCost) VALUES 
                            (?PatientChargeDetailId, ?MembershipPlanId, ?PaymentPlan, ?AddSalesPackagesMonthly, ?CreateMonthlyInvoice, ?AwardPoints, ?OriginalMonthlyCost, ?StartDate, ?EndDate, ?Number, ?TotalNumber, ?ChargeMonthDay, ?CreatedUserId, NOW(), ?AddSalesPackageAtZeroCost)";
                        // PaymentPlan is bound as its int value here. Update binds the enum
                        // itself, and InsertFromBill binds an int supplied by the caller.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PatientChargeDetailId", nPatientChargeDetailId },
                        { "?MembershipPlanId", nMembershipPlanId },
                        { "?PaymentPlan", (int)eMembershipPlanPaymentPlan },
                        { "?AddSalesPackagesMonthly", bAddSalesPackagesMonthly },
                        { "?CreateMonthlyInvoice", bCreateMonthlyInvoice },
                        { "?AwardPoints", dAwardPoints },
                        { "?OriginalMonthlyCost", dOriginalMonthlyCost },
                        { "?StartDate", dtStartDate },
                        { "?EndDate", dtEndDate },
                        { "?Number", nNumber },
                        { "?TotalNumber", nTotalNumber },
                        { "?ChargeMonthDay", nChargeMonthDay },
                        { "?CreatedUserId", Client.LoggedUserId },
                        { "?AddSalesPackageAtZeroCost", bAddSalesPackageAtZeroCost ? (bool?)true : null }
                     };
                        // The returned value is used as the new row's Id: it becomes the chain key
                        // below and is returned to the caller.
                        int nId = Client.Execute(strSql, parameters);
                        if (bIsOriginalPatientMembershipPlan)
                        {
                                // Pointing the row at itself makes it a chain head. Queries such
                                // as the grid's StartDate subquery then find the chain's start by
                                // looking up the row whose Id equals the original Id.
                                updatePatientMembershipPlanOriginalPatientMembershipPlanId(nId, nId);
                        }

                        return nId;
                }

                /// <summary>
                /// Inserts a renewal row that copies the chain fields as given, including the
                /// original Id, auto-pay and active state. It does not touch
                /// OriginalPatientMembershipPlanId afterwards.
                /// </summary>
                public int InsertFromBill(int nPatientChargeDetailId, int nMembershipPlanId, int nMembershipPlanPaymentPlan, bool bAddSalesPackagesMonthly, bool bCreateMonthlyInvoice, double dAwardPoints, double? dOriginalMonthlyCost, DateTime dtStartDate, DateTime dtEndDate, int nNumber, int nTotalNumber, int nChargeMonthDay, int nCreatedUserId, int nOriginalPatientMembershipPlanId, DateTime? dtNextDateToApplyPayment, bool bAutoPay, int? nAutoPayUserId, DateTime? dtAutoPayDate, bool bActive, int? nActiveUserId, DateTime? dtActiveDate, bool bAddSalesPackageAtZeroCost)
                {
                        // Unlike Insert, the caller supplies the created user, the chain's
                        // original Id, the next payment date, and the auto-pay and active state
                        // with their users and dates. A renewal row therefore joins an existing
                        // chain carrying that state, with no follow-up update.
                        const string strSql = @"INSERT INTO PatientMembershipPlans (PatientChargeDetailId, MembershipPlanId, PaymentPlan, AddSalesPackagesMonthly, CreateMonthlyInvoice, AwardPoints, OriginalMonthlyCost, StartDate, EndDate, Number, TotalNumber, ChargeMonthDay, CreatedUserId, CreatedDate, OriginalPatientMembershipPlanId, NextDateToApplyPayment, AutoPay, AutoPayUserId, AutoPayDate, Active, ActiveUserId, ActiveDate, AddSalesPackageAtZeroCost) 
                            VALUES (?PatientChargeDetailId, ?MembershipPlanId, ?PaymentPlan, ?AddSalesPackagesMonthly, ?CreateMonthlyInvoice, ?AwardPoints, ?OriginalMonthlyCost, ?StartDate, ?EndDate, ?Number, ?TotalNumber, ?ChargeMonthDay, ?CreatedUserId, NOW(), ?OriginalPatientMembershipPlanId, ?NextDateToApplyPayment, ?AutoPay, ?AutoPayUserId, ?AutoPayDate, ?Active, ?ActiveUserId, ?ActiveDate, ?AddSalesPackageAtZeroCost)";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PatientChargeDetailId", nPatientChargeDetailId },
                        { "?MembershipPlanId", nMembershipPlanId },
                        { "?PaymentPlan", nMembershipPlanPaymentPlan },
                        { "?AddSalesPackagesMonthly", bAddSalesPackagesMonthly },
                        { "?CreateMonthlyInvoice", bCreateMonthlyInvoice },
                        { "?AwardPoints", dAwardPoints },
                        { "?OriginalMonthlyCost", dOriginalMonthlyCost },
                        { "?StartDate", dtStartDate },
                        { "?EndDate", dtEndDate },
                        { "?Number", nNumber },
                        { "?TotalNumber", nTotalNumber },
                        { "?ChargeMonthDay", nChargeMonthDay },
                        { "?CreatedUserId", nCreatedUserId },
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId },
                        { "?NextDateToApplyPayment", dtNextDateToApplyPayment },
                        { "?AutoPay", bAutoPay },
                        { "?AutoPayUserId", nAutoPayUserId },
                        { "?AutoPayDate", dtAutoPayDate },
                        { "?Active", bActive },
                        { "?ActiveUserId", nActiveUserId },
                        { "?ActiveDate", dtActiveDate },
                        { "?AddSalesPackageAtZeroCost", bAddSalesPackageAtZeroCost ? (bool?)true : null }
                     };
                        // The result of Client.Execute is returned as is, which Insert relies on
                        // to be the new Id.
                        return Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Adds a membership to a bill or quote. It creates the charge line with cost and
                /// taxes, then the membership row, then the plan's sales packages.
                /// </summary>
                public void InsertToPatient(int nPatientId, int nBillQuoteFlag, int nPatientBillQuoteID, int nPatientBillQuoteSellerId, int nPatientBillQuoteProviderId, int nPatientBillQuoteIncomeFacilityId, DateTime dtStartDate, int nNumber, int nTotalNumber, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, int nChargeMonthDay, bool bUpdateBillQuoteWithSalesPackageInfo, bool bAwardPointsForInsuranceInvoices)
                {
                        string strName = "";
                        bool bAddSalesPackageAtZeroCost = false;
                        bool bCreateMonthlyInvoice = false;
                        double dAwardPoints = 0;
                        double? dOriginalMonthlyCost = null;
                        // The plan row is read once. Tax1, Tax2 and AddSalesPackagesMonthly are
                        // taken from it before the payment plan branch, so both branches see the
                        // plan's values.
                        DataRow drMembershipPlan = Client.MembershipPlans.GetById(nMembershipPlanId);
                        bool bAddSalesPackagesMonthly = Convert.ToBoolean(drMembershipPlan["AddSalesPackagesMonthly"]);
                        bool bMembershipTax1 = Convert.ToBoolean(drMembershipPlan["Tax1"]);
                        bool bMembershipTax2 = Convert.ToBoolean(drMembershipPlan["Tax2"]);

                        // Annual plans never create monthly invoices. When the plan includes
                        // monthly sales packages, those packages are added at zero cost, because
                        // the annual price already covers them.
                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                        {
                                strName = "Annual ";
                                bCreateMonthlyInvoice = false;
                                if (bAddSalesPackagesMonthly)
                                {
                                        bAddSalesPackageAtZeroCost = true;
                                }
                        }
                        else if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly)
                        {
                                strName = "Monthly ";
                                bCreateMonthlyInvoice = Convert.ToBoolean(drMembershipPlan["CreateMonthlyInvoice"]);
                                dAwardPoints = Convert.ToDouble(drMembershipPlan["MonthlyAwardPoints"]);
                                // For monthly plans the plan's award points and current monthly
                                // cost are stored on the membership. AddSalesPackagesMonthly keeps
                                // the plan's value, while the zero-cost flag stays false.
                                dOriginalMonthlyCost = Convert.ToDouble(drMembershipPlan["MonthlyCost"]);
                        }

                        // No original monthly cost is passed, so the charge uses the plan's
                        // current monthly or annual cost less its sales packages.
                        Client.PatientMembershipPlans.CalculatePatientChargeDetailCost(nMembershipPlanId, eMembershipPlanPaymentPlan, out double dCost, out double dCostToTax);

                        // Tax1 and Tax2 are passed by ref and come back false when no tax amount
                        // resulted, so the charge line never shows a tax flag with a zero amount.
                        Client.PatientMembershipPlans.CalculatePatientChargeDetailTaxes(dCostToTax, nPatientBillQuoteIncomeFacilityId, ref bMembershipTax1, ref bMembershipTax2, out int nTaxTypeId1, out double dTaxAmount1, out int nTaxTypeId2, out double dTaxAmount2);

                        // CalculateEndDate throws for a payment plan other than Annual or Monthly,
                        // so nothing below runs in that case. Example: a monthly start on the 15th
                        // ends on the 14th of the next month.
                        DateTime dtEndDate = Client.PatientMembershipPlans.CalculateEndDate(eMembershipPlanPaymentPlan, dtStartDate);

                        // The prefix set above is followed by the plan name, for example "Annual "
                        // followed by the plan name. The result becomes the charge line's
                        // Description, which other methods later read as the membership name.
                        strName += Convert.ToString(drMembershipPlan["Name"]);
                        // The charge line is created first because the membership row stores its
                        // Id. The same period dates and tax results are written to both.
                        int nPatientChargeDetailId = Client.PatientChargeDetail.InsertPatientMembershipDetail(nPatientBillQuoteID, nBillQuoteFlag, dCost, strName, dtStartDate, dtEndDate, bMembershipTax1, nTaxTypeId1, dTaxAmount1, bMembershipTax2, nTaxTypeId2, dTaxAmount2);

                        // Only rows on a bill start a chain. Quote rows keep
                        // OriginalPatientMembershipPlanId unset.
                        bool bIsOriginalPatientMembershipPlan = false;
                        if (nBillQuoteFlag == BillQuoteFlags.Bill)
                        {
                                bIsOriginalPatientMembershipPlan = true;
                        }

                        // nNumber and nTotalNumber are stored exactly as the caller gave them, and
                        // nothing here checks that the number stays within the total.
                        int nPatientMembershipPlanId = Client.PatientMembershipPlans.Insert(nPatientChargeDetailId, nMembershipPlanId, eMembershipPlanPaymentPlan, bAddSalesPackagesMonthly, bCreateMonthlyInvoice, dAwardPoints, dOriginalMonthlyCost, dtStartDate, dtEndDate, nNumber, nTotalNumber, nChargeMonthDay, bIsOriginalPatientMembershipPlan, bAddSalesPackageAtZeroCost);

                        if (nBillQuoteFlag == BillQuoteFlags.Bill)
                        {
                                // Bills get the packages due at the start date, and the next
                                // package date is then set for later monthly runs.
                                Client.PatientMembershipPlans.AddInvoiceSalesPackages(nPatientBillQuoteID, nPatientMembershipPlanId, dtStartDate, dtEndDate, nMembershipPlanId, eMembershipPlanPaymentPlan, bUpdateBillQuoteWithSalesPackageInfo, bAwardPointsForInsuranceInvoices, false);
                        }
                        else if (nBillQuoteFlag == BillQuoteFlags.Quote)
                        {
                                // Quotes get their packages once, with a count of 12 each for
                                // annual plans, and no next package date is written.
                                Client.PatientMembershipPlans.AddQuoteSalesPackages(nPatientBillQuoteID, nPatientMembershipPlanId, dtStartDate, nMembershipPlanId, eMembershipPlanPaymentPlan, bUpdateBillQuoteWithSalesPackageInfo, false);
                        }
                }

                /// <summary>
                /// Rewrites a billed membership for a possibly different plan, payment plan or
                /// start date, then rebuilds its invoice.
                /// </summary>
                public void Update(int nId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, DateTime dtStartDate, int nNumber, int nTotalNumber, int nChargeMonthDay, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
                {
                        // The new plan's row drives every derived field. From the old membership
                        // only its charge line Id is read, further below.
                        DataRow drMembershipPlan = Client.MembershipPlans.GetById(nMembershipPlanId);

                        bool bAddSalesPackagesMonthly = false;
                        bool bCreateMonthlyInvoice = false;
                        bool bAddSalesPackageAtZeroCost = false;
                        double dAwardPoints = 0;
                        double? dOriginalMonthlyCost = null;
                        // The flags are reset to defaults first, so fields that do not apply to
                        // the new payment plan are cleared, not left from the old plan.
                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly)
                        {
                                // Monthly updates take invoicing, award points and the monthly
                                // cost from the plan, while AddSalesPackagesMonthly stays false.
                                bCreateMonthlyInvoice = Convert.ToBoolean(drMembershipPlan["CreateMonthlyInvoice"]);
                                dAwardPoints = Convert.ToDouble(drMembershipPlan["MonthlyAwardPoints"]);
                                dOriginalMonthlyCost = Convert.ToDouble(drMembershipPlan["MonthlyCost"]);
                        }
                        else if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                        {
                                // Only annual updates copy AddSalesPackagesMonthly from the plan.
                                // InsertToPatient copies it for monthly plans too, so the same
                                // plan can store different values depending on which method wrote
                                // the row.
                                bAddSalesPackagesMonthly = Convert.ToBoolean(drMembershipPlan["AddSalesPackagesMonthly"]);
                                if (bAddSalesPackagesMonthly)
                                {
                                        bAddSalesPackageAtZeroCost = true;
                                }
                        }

                        bool bMembershipTax1 = Convert.ToBoolean(drMembershipPlan["Tax1"]);
                        bool bMembershipTax2 = Convert.ToBoolean(drMembershipPlan["Tax2"]);

                        // The period is recomputed from the new start date, and both the
                        // membership row and the charge line get the same EndDate.
                        DateTime dtEndDate = Client.PatientMembershipPlans.CalculateEndDate(eMembershipPlanPaymentPlan, dtStartDate);
                        // Sales packages are reissued from the start date, so the next package
                        // date goes back to the start of the period.
                        DateTime dtNextDateToAddSalesPackages = dtStartDate;
                        // The Edited flag, user and server time are stamped.
                        // OriginalPatientMembershipPlanId, auto-pay, active and cancelled state
                        // are not in the SET list, so they keep their old values.
                        const string strSql = @"UPDATE PatientMembershipPlans SET MembershipPlanId = ?MembershipPlanId, PaymentPlan = ?PaymentPlan, AddSalesPackagesMonthly = ?AddSalesPackagesMonthly, CreateMonthlyInvoice = ?CreateMonthlyInvoice, AwardPoints = ?AwardPoints, OriginalMonthlyCost = ?OriginalMonthlyCost,
                            StartDate = ?StartDate, EndDate = ?EndDate, Number = ?Number, TotalNumber = ?TotalNumber, ChargeMonthDay = ?ChargeMonthDay, NextDateToAddSalesPackages = ?NextDateToAddSalesPackages, 
                            AddSalesPackageAtZeroCost = ?AddSalesPackageAtZeroCost, Edited = ?Edited, EditedUserId = ?EditedUserId, EditedDate = ?EditedDate
                            WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?MembershipPlanId", nMembershipPlanId },
                        { "?PaymentPlan", eMembershipPlanPaymentPlan },
                        { "?AddSalesPackagesMonthly", bAddSalesPackagesMonthly },
                        { "?CreateMonthlyInvoice", bCreateMonthlyInvoice },
                        { "?AwardPoints", dAwardPoints },
                        { "?OriginalMonthlyCost", dOriginalMonthlyCost },
                        { "?StartDate", dtStartDate },
                        { "?EndDate", dtEndDate },
                        { "?Number", nNumber },
                        { "?TotalNumber", nTotalNumber },
                        { "?ChargeMonthDay", nChargeMonthDay },
                        { "?NextDateToAddSalesPackages", dtNextDateToAddSalesPackages },
                        { "?AddSalesPackageAtZeroCost", bAddSalesPackageAtZeroCost ? (bool?)true : null },
                        { "?Edited", true },
                        { "?EditedUserId", Client.LoggedUserId },
                        { "?EditedDate", Client.JaltaLioClock.GetServerDateTime() },
                        { "?Id", nId }
                     };
                        // The membership row is written first. The charge line, the invoice's
                        // other lines and the totals are then rebuilt from the same computed
                        // values.
                        Client.Execute(strSql, parameters);

                        //Updates the patient charge detail
                        int nPatientChargeDetailId = Convert.ToInt32(Client.PatientMembershipPlans.GetAllDataById(nId)["PatientChargeDetailId"]);

                        // The charge line description is the payment plan label followed by the
                        // plan name, for example "Monthly " followed by the plan name.
                        string strName = "";
                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                        {
                                strName = "Annual ";
                        }
                        else if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly)
                        {
                                strName = "Monthly ";
                        }

                        strName += Convert.ToString(drMembershipPlan["Name"]);

                        // The bill Id comes from the membership's own charge line, so the invoice
                        // rebuilt is always the one that already holds this membership.
                        int nPatientBillQuoteId = Convert.ToInt32(Client.PatientChargeDetail.GetById(nPatientChargeDetailId)["PatientBillQuoteId"]);
                        // Taxes use the bill's current income facility, and an Id of 0 there
                        // yields no taxes.
                        int nPatientBillQuoteIncomeFacilityId = Client.PatientBills.GetIncomeFacilityIdById(nPatientBillQuoteId);
                        Client.PatientMembershipPlans.CalculatePatientChargeDetailCost(nMembershipPlanId, eMembershipPlanPaymentPlan, out double dCost, out double dCostToTax);
                        // The tax flags come back false when their amount is not positive, and the
                        // charge line is written with those final flags.
                        Client.PatientMembershipPlans.CalculatePatientChargeDetailTaxes(dCostToTax, nPatientBillQuoteIncomeFacilityId, ref bMembershipTax1, ref bMembershipTax2, out int nTaxTypeId1, out double dTaxAmount1, out int nTaxTypeId2, out double dTaxAmount2);

                        Client.PatientChargeDetail.UpdatePatientMembershipDetail(nPatientChargeDetailId, dCost, strName, dtStartDate, dtEndDate, bMembershipTax1, nTaxTypeId1, dTaxAmount1, bMembershipTax2, nTaxTypeId2, dTaxAmount2);
                        // Every other line on the invoice is removed before the packages are added
                        // again. Adding them first would let this delete remove them.
                        // Recalculating the totals last then covers the final set of lines.
                        Client.PatientChargeDetail.DeleteByPatientBillQuoteIdButMembership(nPatientBillQuoteId, BillQuoteFlags.Bill);
                        // The true argument asks the package copy to update the bill with package
                        // info. Packages due at the start date are added, and an annual plan's
                        // next package date moves on a month.
                        Client.PatientMembershipPlans.AddInvoiceSalesPackages(nPatientBillQuoteId, nId, dtNextDateToAddSalesPackages, dtEndDate, nMembershipPlanId, eMembershipPlanPaymentPlan, true, bAwardPointsForInsuranceInvoices, false);
                        // This recalculation runs after the delete and the package copy, so the
                        // invoice totals reflect only the membership line plus the new packages.
                        Client.PatientBills.Calculate(nPatientBillQuoteId, false, false, false, false, false, false, false, false, false, true, false, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }

                /// <summary>
                /// Fills Number and TotalNumber for chains where they were never set. Rows are
                /// numbered 1, 2, 3… in Id order. A monthly invoicing chain gets TotalNumber 12, or
                /// its row count when it has more than 12 rows. Every other chain gets 1.
                /// </summary>
                public void UpdateNumberFields()
                {
                        // Each chain that still needs numbers appears once in this table.
                        DataTable dtPatientMembershipPlanIds = GetToUpdateNumberFields();
                        foreach (DataRow dr in dtPatientMembershipPlanIds.Rows)
                        {
                                int nOriginalPatientMembershipPlanId = Convert.ToInt32(dr["OriginalPatientMembershipPlanId"]);
                                // Every row of the chain comes back in Id order, billed or quoted,
                                // so rows on quotes are numbered too.
                                DataTable dt = GetByOriginalPatientMembershipPlanId(nOriginalPatientMembershipPlanId);
                                // Numbering restarts at 1 for each chain and counts up by one per
                                // row.
                                int number = 1;
                                foreach (DataRow dr2 in dt.Rows)
                                {
                                        int nId = Convert.ToInt32(dr2["Id"]);
                                        MembershipPlanPaymentPlan eMembershipPlanPaymentPlan = (MembershipPlanPaymentPlan)Convert.ToInt32(dr2["PaymentPlan"]);
                                        bool bCreateMonthlyInvoice = Convert.ToBoolean(dr2["CreateMonthlyInvoice"]);

                                        int nTotalNumber = 1;
                                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly && bCreateMonthlyInvoice)
                                        {
                                                nTotalNumber = 12;
                                                // Example: a monthly invoicing chain of 5 rows gets
                                                // TotalNumber 12 on every row, and one of 14 rows
                                                // gets 14. The test uses each row's own PaymentPlan
                                                // and CreateMonthlyInvoice, so the total is decided
                                                // row by row.
                                                if (dt.Rows.Count > 12)
                                                {
                                                        nTotalNumber = dt.Rows.Count;
                                                }
                                        }

                                        // Every row of the chain is written, overwriting numbers
                                        // already set on some of them. One UPDATE is issued per
                                        // row.
                                        UpdateNumberFieldsById(number, nTotalNumber, nId);
                                        number++;
                                }

                                dt.Clear();
                                // The per-chain table is cleared and disposed before the next
                                // chain is loaded.
                                dt.Dispose();
                                dt = null;
                        }

                        dtPatientMembershipPlanIds.Clear();
                        dtPatientMembershipPlanIds.Dispose();
                        dtPatientMembershipPlanIds = null;
                }

                private void UpdateNumberFieldsById(int nNumber, int nTotalNumber, int nId)
                {
                        // Overwrites both counters on one row. Callers must pass values that keep
                        // Number within TotalNumber for the Number < TotalNumber tests elsewhere
                        // to work.
                        string strSql = "UPDATE PatientMembershipPlans SET Number = ?Number, TotalNumber = ?TotalNumber WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?Number", nNumber },
                        { "?TotalNumber", nTotalNumber },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// A null date stops further monthly sales package additions for this plan, because
                /// GetToAddSalesPackages skips NULL dates.
                /// </summary>
                public void UpdateNextDateToAddSalesPackages(int nPatientMembershipPlanId, DateTime? dtNextDateToAddSalesPackages)
                {
                        // A date here schedules the next package addition, and null ends
                        // additions. Only this column is changed.
                        string strSql = @"UPDATE PatientMembershipPlans SET NextDateToAddSalesPackages = ?NextDateToAddSalesPackages WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?NextDateToAddSalesPackages", dtNextDateToAddSalesPackages },
                        { "?Id", nPatientMembershipPlanId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Runs after an invoice is fully paid. It may activate the chain, clears the
                /// decline on this membership, and clears the pending payment date on the prior row
                /// so the auto-pay query stops selecting it.
                /// </summary>
                public void UpdateAfterFullPaidByPatientBillId(int nPatientBillId, bool bAwardPointsForInsuranceInvoices)
                {
                        // Activation runs first and reads this bill's membership through
                        // GetByPatientBillId.
                        UpdateAsActiveFromPatientBillId(nPatientBillId, bAwardPointsForInsuranceInvoices);
                        // Clearing the decline lets the row qualify again in
                        // GetToApplyAutoPayments for later due dates. This step looks the
                        // membership up again through GetInfoById.
                        ClearDeclinedByPatientBillId(nPatientBillId);
                        // The last step clears the prior row's pending date so the paid invoice is
                        // not targeted again.
                        ClearNextDateToApplyPaymentByPatientBillIdPaid(nPatientBillId);
                }

                /// <summary>
                /// Activates every inactive, uncancelled row of the chain, but only once no such
                /// row has a balance left. With no membership on the bill it does nothing.
                /// </summary>
                public void UpdateAsActiveFromPatientBillId(int nPatientBillId, bool bAwardPointsForInsuranceInvoices)
                {
                        DataTable dt = Client.PatientMembershipPlans.GetByPatientBillId(nPatientBillId);

                        if (dt.Rows.Count > 0)
                        {
                                // Only the first membership row found on the bill decides which
                                // chain is checked and activated.
                                int nOriginalPatientMembershipPlanId = Convert.ToInt32(dt.Rows[0]["OriginalPatientMembershipPlanId"]);

                                // Example: a chain has row A active and rows B and C inactive,
                                // with balances 0 and 25. The sum is 25, so nothing is activated.
                                // Once C's balance reaches 0, B and C are both activated in the
                                // same statement.
                                if (HaveAllInvoicesBeenPaidByOriginalPatientMembershipPlanId(nOriginalPatientMembershipPlanId))
                                {
                                        // Only inactive, uncancelled rows change, so rows already
                                        // active keep their first ActiveUserId and ActiveDate. The
                                        // new ActiveDate is the database's NOW().
                                        const string strSql = "UPDATE PatientMembershipPlans SET Active = ?Active, ActiveUserId = ?ActiveUserId, ActiveDate = NOW() WHERE OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId AND Active = 0 AND Cancelled = 0";
                                        var parameters = new Dictionary<string, object>
                                 {
                                        { "?Active", true },
                                        { "?ActiveUserId", Client.LoggedUserId },
                                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId }
                                 };
                                        Client.Execute(strSql, parameters);
                                }
                        }

                        // The table is cleared and disposed whether or not a chain was activated.
                        dt.Clear();
                        dt.Dispose();
                        dt = null;
                }

                /// <summary>
                /// Sums the balance due on the non-void, non-deleted invoices of the chain's
                /// inactive and uncancelled rows. An empty set sums to 0 and counts as all paid.
                /// </summary>
                public bool HaveAllInvoicesBeenPaidByOriginalPatientMembershipPlanId(int nOriginalPatientMembershipPlanId)
                {
                        // Void and deleted invoices are left out, so their balances never block
                        // activation. Only bill charge lines count, so balances on quotes are
                        // ignored.
                        const string strSql = @"SELECT IFNULL(SUM(pb.BalanceDue), 0) AS TotalBalanceDue 
                        FROM PatientBills AS pb
                        INNER JOIN PatientChargeDetail AS pcd ON(pcd.PatientBillQuoteId = pb.PatientBillId AND pcd.BillQuoteFlag = ?Bill)
                        INNER JOIN PatientMembershipPlans AS pmp ON(pmp.PatientChargeDetailId = pcd.PatientChargeDetailId)
                        WHERE pmp.OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId AND pmp.Active = 0 AND pmp.Cancelled = 0
                        AND pb.DeletedUserId = 0 AND pb.Voided = 0
                        ";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?Bill", BillQuoteFlags.Bill },
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId }
                     };
                        // Only a positive total blocks activation. A zero or negative total, as
                        // when payments exceed charges, counts as all paid.
                        if (Client.GetValue<double>(strSql, parameters) > 0)
                        {
                                return false;
                        }
                        else
                        {
                                return true;
                        }
                }

                /// <summary>
                /// Turns auto-pay on for the membership on the given bill and for the later rows of
                /// its chain. If the bill has no membership, the Convert below fails.
                /// </summary>
                public void UpdateAsAutoPayFromPatientBillId(int nPatientBillId)
                {
                        var dr = GetInfoById(BillQuoteFlags.Bill, nPatientBillId);
                        int nId = Convert.ToInt32(dr["Id"]);
                        int nOriginalPatientMembershipPlanId = Convert.ToInt32(dr["OriginalPatientMembershipPlanId"]);

                        // Example: chain rows 10, 11 and 12, with this bill holding row 11. Rows
                        // 11 and 12 get auto-pay and a next payment date, and row 10 is left
                        // unchanged.
                        UpdateAutoPay(nId, nOriginalPatientMembershipPlanId, true);
                }

                /// <summary>
                /// Turns auto-pay off from this membership onward. It then clears the AutoPay flag
                /// on all the patient's billed memberships whose invoice date is on or before this
                /// membership's invoice date.
                /// </summary>
                public void CancelAutoPayById(int nId)
                {
                        var dr = GetById(nId, BillQuoteFlags.Bill);
                        // This is the same Id that was passed in, read back from the joined row
                        // together with the chain, patient and bill Ids.
                        int nPatientMembershipPlanId = Convert.ToInt32(dr["PatientMembershipPlanId"]);
                        int nOriginalPatientMembershipPlanId = Convert.ToInt32(dr["OriginalPatientMembershipPlanId"]);
                        int nPatientId = Convert.ToInt32(dr["PatientId"]);
                        int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);

                        // Clears AutoPay and the next payment date on this row and the later rows
                        // of its chain.
                        UpdateAutoPay(nPatientMembershipPlanId, nOriginalPatientMembershipPlanId, false);
                        // This step is not limited to one chain. Any billed membership of the
                        // patient whose bill date is on or before this bill's date loses AutoPay,
                        // but keeps its NextDateToApplyPayment.
                        RemoveAutoPayOldInvoices(nPatientId, nPatientBillId);
                }

                /// <summary>
                /// Applies to this row and to every later row of the same chain (Id &gt;= nId),
                /// never to earlier ones. Turning auto-pay on sets the next payment date to the day
                /// after each row's own EndDate, for example EndDate 2024-03-31 gives 2024-04-01.
                /// Turning it off clears that date.
                /// </summary>
                private void UpdateAutoPay(int nId, int nOriginalPatientMembershipPlanId, bool bAutoPay)
                {
                        // The ?NextDateToApplyPayment text is replaced with SQL before execution,
                        // so it is never bound, and no parameter entry for it is added below.
                        string strSql = "UPDATE PatientMembershipPlans SET AutoPay = ?AutoPay, AutoPayUserId = ?AutoPayUserId, AutoPayDate = ?AutoPayDate, NextDateToApplyPayment = ?NextDateToApplyPayment WHERE Id >= ?Id AND OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId";
                        if (bAutoPay)
                        {
                                // DATE_ADD uses each row's own EndDate, so one statement gives
                                // every affected row its own next payment date.
                                strSql = strSql.Replace("?NextDateToApplyPayment", "DATE_ADD(EndDate, INTERVAL 1 DAY)");
                        }
                        else
                        {
                                // The literal null clears the date, so GetToApplyAutoPayments and
                                // IsThereAutoPayByPatientId no longer select these rows.
                                strSql = strSql.Replace("?NextDateToApplyPayment", "null");
                        }

                        // AutoPayUserId and AutoPayDate are stamped both when auto-pay is turned
                        // on and when it is turned off.
                        var parameters = new Dictionary<string, object>
                     {
                        { "?AutoPay", bAutoPay },
                        { "?AutoPayUserId", Client.LoggedUserId },
                        { "?AutoPayDate", Client.JaltaLioClock.GetServerDateTime() },
                        { "?Id", nId },
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// True when the patient has a pending auto-pay membership in a chain that has no
                /// cancelled row. For the last row of a chain, it also requires that the invoice
                /// still has a balance.
                /// </summary>
                public bool IsThereAutoPayByPatientId(int nPatientId)
                {
                        // The count subquery looks at every row of the chain, whatever its bill or
                        // quote flag. A single cancelled row anywhere in the chain therefore
                        // removes all its rows from the result.
                        string strSql = @"SELECT 
                            PtMemPlan.Id 
                        FROM PatientMembershipPlans AS PtMemPlan 
                        INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag) 
                        INNER JOIN PatientBills AS PtBill ON(PtBill.PatientBillId = Pcd.PatientBillQuoteId) 
                        WHERE PtMemPlan.AutoPay = 1 AND 
                            PtMemPlan.Cancelled = 0 AND 
                            PtMemPlan.NextDateToApplyPayment IS NOT NULL AND 
                            PtBill.PatientId = ?PatientId AND
                            (SELECT COUNT(id) FROM PatientMembershipPlans AS PtMemPlan2
                              WHERE PtMemPlan2.OriginalPatientMembershipPlanId = PtMemPlan.OriginalPatientMembershipPlanId 
                                AND PtMemPlan2.Cancelled = 1) = 0 AND
                            (IF(PtMemPlan.Number = PtMemPlan.TotalNumber, PtBill.BalanceDue > 0, 1=1))
                        ";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", BillQuoteFlags.Bill },
                        { "?PatientId", nPatientId }
                     };
                        // The whole table is loaded and only its row count is checked, so one
                        // matching membership is enough for true.
                        if (Client.GetDataTable(strSql, parameters).Rows.Count > 0)
                        {
                                return true;
                        }
                        else
                        {
                                return false;
                        }
                }

                /// <summary>
                /// Marks the membership on the given bill as declined, with the reason text.
                /// GetToApplyAutoPayments reads that text when deciding whether to retry.
                /// </summary>
                public void UpdateAsDeclinedByPatientBillId(int nPatientBillId, DateTime dtDeclinedDate, string strDeclinedReason)
                {
                        var dr = GetInfoById(BillQuoteFlags.Bill, nPatientBillId);

                        // The logged-in user is stored as the decliner. GetToApplyAutoPayments
                        // retries a declined row only when this reason equals its one fixed text
                        // exactly.
                        UpdateDeclinedById(Convert.ToInt32(dr["Id"]), true, dtDeclinedDate, strDeclinedReason);
                }

                /// <summary>
                /// The declining user is recorded only when the decline is set. Clearing a decline
                /// stores a NULL user.
                /// </summary>
                public void UpdateDeclinedById(int nId, bool bDeclined, DateTime dtDeclinedDate, string strDeclinedReason)
                {
                        string strSql = "UPDATE PatientMembershipPlans SET Declined = ?Declined, DeclinedUserId = ?DeclinedUserId, DeclinedDate = ?DeclinedDate, DeclinedReason = ?DeclinedReason WHERE Id = ?Id";
                        // The user stays null when a decline is being cleared.
                        int? nDeclinedUserId = null;
                        if (bDeclined)
                        {
                                nDeclinedUserId = Client.LoggedUserId;
                        }

                        var parameters = new Dictionary<string, object>
                     {
                        { "?Declined", bDeclined },
                        { "?DeclinedUserId", nDeclinedUserId },
                        { "?DeclinedDate", dtDeclinedDate },
                        { "?DeclinedReason", strDeclinedReason },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Clears the decline with a fixed placeholder date and a NULL reason.
                /// </summary>
                public void ClearDeclinedByPatientBillId(int nPatientBillId)
                {
                        var dr = GetInfoById(BillQuoteFlags.Bill, nPatientBillId);

                        int nId = Convert.ToInt32(dr["Id"]);
                        // Declined 0 lets the row qualify again in GetToApplyAutoPayments, and
                        // drops it from the grid's declined filter.
                        UpdateDeclinedById(nId, false, new DateTime(2000, 1, 1), null);
                }

                /// <summary>
                /// Clears the pending payment date on the chain row before the one on this bill.
                /// That earlier row is where GetToApplyAutoPayments found the due date.
                /// </summary>
                public void ClearNextDateToApplyPaymentByPatientBillIdPaid(int nPatientBillId)
                {
                        var dr = GetInfoById(BillQuoteFlags.Bill, nPatientBillId);

                        int nId = Convert.ToInt32(dr["Id"]);
                        // The prior row is the next lower Id in the same chain, the row that
                        // GetToApplyAutoPayments reported as PriorPatMemPlanId.
                        DataRow drPriorMembershipPlan = GetPriorPatientMembershipPlanById(nId);

                        // A null result, as for the first row of a chain, skips the clear, and
                        // nothing else changes.
                        if (drPriorMembershipPlan != null)
                        {
                                nId = Convert.ToInt32(drPriorMembershipPlan["Id"]);
                                ClearNextDateToApplyPaymentById(nId);
                        }
                }

                private void ClearNextDateToApplyPaymentById(int nId)
                {
                        // Binds a null value, where UpdateAutoPay splices the text null into the
                        // SQL instead.
                        string strSql = "UPDATE PatientMembershipPlans SET NextDateToApplyPayment = ?NextDateToApplyPayment WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?NextDateToApplyPayment", null },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                public void UpdatePreChargeReminderTextFieldsById(int nId, bool bSent, DateTime dtDateTime, string strMessage)
                {
                        // PreChargeRemTextSent is the flag GetToSendPreChargeReminders reads, so
                        // passing bSent false keeps the row listed for the text channel. Flag,
                        // time and message are overwritten together.
                        string strSql = "UPDATE PatientMembershipPlans SET PreChargeRemTextSent = ?PreChargeRemTextSent, PreChargeRemTextDateTime = ?PreChargeRemTextDateTime, PreChargeRemTextMessage = ?PreChargeRemTextMessage WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PreChargeRemTextSent", bSent },
                        { "?PreChargeRemTextDateTime", dtDateTime },
                        { "?PreChargeRemTextMessage", strMessage },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                public void UpdatePreChargeReminderEmailFieldsById(int nId, bool bSent, DateTime dtDateTime, string strMessage)
                {
                        // Same as the text setter, for the email channel. A row leaves the
                        // reminder query only once both this flag and the text flag are set.
                        string strSql = "UPDATE PatientMembershipPlans SET PreChargeRemEmailSent = ?PreChargeRemEmailSent, PreChargeRemEmailDateTime = ?PreChargeRemEmailDateTime, PreChargeRemEmailMessage = ?PreChargeRemEmailMessage WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PreChargeRemEmailSent", bSent },
                        { "?PreChargeRemEmailDateTime", dtDateTime },
                        { "?PreChargeRemEmailMessage", strMessage },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                public void UpdatePostPaymentConfirmationTextFieldsById(int nId, bool bSent, DateTime dtDateTime, string strMessage)
                {
                        // The post-payment text confirmation's flag, time and message are
                        // overwritten together, with nothing else on the row changed.
                        string strSql = "UPDATE PatientMembershipPlans SET PostPmtConTextSent = ?PostPmtConTextSent, PostPmtConTextDateTime = ?PostPmtConTextDateTime, PostPmtConTextMessage = ?PostPmtConTextMessage WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PostPmtConTextSent", bSent },
                        { "?PostPmtConTextDateTime", dtDateTime },
                        { "?PostPmtConTextMessage", strMessage },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                public void UpdatePostPaymentConfirmationEmailFieldsById(int nId, bool bSent, DateTime dtDateTime, string strMessage)
                {
                        // Same as the text confirmation setter, for the email channel.
                        string strSql = "UPDATE PatientMembershipPlans SET PostPmtConEmailSent = ?PostPmtConEmailSent, PostPmtConEmailDateTime = ?PostPmtConEmailDateTime, PostPmtConEmailMessage = ?PostPmtConEmailMessage WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?PostPmtConEmailSent", bSent },
                        { "?PostPmtConEmailDateTime", dtDateTime },
                        { "?PostPmtConEmailMessage", strMessage },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// A null date removes a scheduled cancellation. The user and server time of the
                /// change are recorded either way.
                /// </summary>
                public void UpdateDateToCancelById(DateTime? dtDateToCancel, int nId)
                {
                        // Cancelled is not set here. GetByDateToCancel finds the row once the
                        // stored date is reached, and the grid shows this date as the row's
                        // EndDate.
                        string strSql = "UPDATE PatientMembershipPlans SET DateToCancel = ?DateToCancel, DateToCancelUserId = ?DateToCancelUserId, DateToCancelDate = ?DateToCancelDate WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?DateToCancel", dtDateToCancel },
                        { "?DateToCancelUserId", Client.LoggedUserId },
                        { "?DateToCancelDate", Client.JaltaLioClock.GetServerDateTime() },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Cancels every membership on the given bill or quote, stamping the database's
                /// current time. Award points are not touched here.
                /// </summary>
                public void UpdateAsCancelledFromPatientBillQuote(int nBillQuoteFlag, int nPatientBillQuoteId)
                {
                        // Unlike UpdateAsCancelledById, no reason is set and the award points
                        // record is left alone. Every membership on any charge line of the
                        // document with the given flag is cancelled.
                        string strSql = @"UPDATE PatientMembershipPlans SET Cancelled = ?Cancelled, CancelledUserId = ?CancelledUserId, CancelledDate = NOW() WHERE PatientChargeDetailId IN( 
                                    SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag)";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?Cancelled", true },
                        { "?CancelledUserId", Client.LoggedUserId },
                        { "?PatientBillQuoteId", nPatientBillQuoteId },
                        { "?BillQuoteFlag", nBillQuoteFlag }
                     };
                        // CancelledDate is the database's NOW(), not the app clock used elsewhere
                        // for cancellation stamps.
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Cancels each membership whose scheduled date has been reached, using dtDate as
                /// the cancellation date and "Scheduled cancellation" as the reason.
                /// </summary>
                public void CancelMembershipsScheduledToCancel(DateTime dtDate)
                {
                        DataTable dt = Client.PatientMembershipPlans.GetByDateToCancel(dtDate);

                        // The row count check only skips the loop, and the table is cleared and
                        // disposed either way.
                        if (dt.Rows.Count > 0)
                        {
                                foreach (DataRow dr in dt.Rows)
                                {
                                        int nPatientMembershipPlanId = Convert.ToInt32(dr["Id"]);
                                        // dtDate becomes CancelledDate, not the stored
                                        // DateToCancel. A run later than scheduled stamps its own
                                        // date, and UpdateAsCancelledById also removes each row's
                                        // award points.
                                        Client.PatientMembershipPlans.UpdateAsCancelledById(nPatientMembershipPlanId, dtDate, "Scheduled cancellation");
                                }
                        }

                        dt.Clear();
                        dt.Dispose();
                        dt = null;
                }

                /// <summary>
                /// When memberships are disabled for the practice, every currently active
                /// membership is cancelled with the reason "Disabled by JaltaLio". The grid shows
                /// that reason text in place of a user name.
                /// </summary>
                public void CancelActiveMembershipsIfMembershipDisabledForPractice()
                {
                        // Nothing happens when memberships are enabled for the practice.
                        if (!Client.Practices.IsMembershipsEnabled())
                        {
                                DataTable dt = Client.PatientMembershipPlans.GetActice();

                                if (dt.Rows.Count > 0)
                                {
                                        // One timestamp is taken for the whole batch, so every row
                                        // cancelled in this run gets the same CancelledDate.
                                        DateTime dtDate = Client.JaltaLioClock.GetServerDateTime();

                                        foreach (DataRow dr in dt.Rows)
                                        {
                                                int nPatientMembershipPlanId = Convert.ToInt32(dr["Id"]);
                                                Client.PatientMembershipPlans.UpdateAsCancelledById(nPatientMembershipPlanId, dtDate, "Disabled by JaltaLio");
                                        }
                                }

                                dt.Clear();
                                dt.Dispose();
                                dt = null;
                        }
                }

                /// <summary>
                /// Cancels a membership and settles its unearned income for each invoice, either by
                /// forfeiting it or by refunding it. A cancellation date in the future only
                /// schedules the cancellation. The result row carries Success, the message, any
                /// warning, and the cash drawer data.
                /// </summary>
                public DataRow Cancel(int nPatientMembershipPlanId, DateTime dtCancelledDate, int nRefundMethodId, string strRefundMethod, int nPayeezyRefundTransactionId, DataTable dtInvoicesWithUnearnedIncome, bool bAwardPointsForInsuranceInvoices, string strMachineName, string strComputerName, string strComputerUserName)
                {
                        string strMessage = "";
                        string strWarning = "";

                        int nPaymentProcessingStatus = 0;
                        int nCashDrawerId = 0;
                        // A null or empty table skips all refund and forfeit work and goes
                        // straight to cancelling or scheduling at the end.
                        if (dtInvoicesWithUnearnedIncome != null && dtInvoicesWithUnearnedIncome.Rows.Count > 0)
                        {
                                //reviews if there is any unearned refund, if so then retrieves the cash drawer info
                                //to refund in cash
                                double dTotalUnearnedIncomeRefund = 0;
                                // This first pass only totals the rows marked for refund, and
                                // forfeit rows add nothing. Example: rows refund 40, forfeit 25
                                // and refund 10 give 50.
                                foreach (DataRow dr in dtInvoicesWithUnearnedIncome.Rows)
                                {
                                        double dUnearnedIncome = Convert.ToDouble(dr["UnearnedIncome"]);
                                        if (Convert.ToInt32(dr["CancelPatientMembershipPlanAction"]) == (int)CancelPatientMembershipPlanAction.Refund)
                                        {
                                                dTotalUnearnedIncomeRefund += dUnearnedIncome;
                                        }
                                }

                                // A cash refund needs an open cash drawer when payment processing
                                // reports status 1. The check runs before any invoice is changed,
                                // so the early return below leaves everything as it was.
                                if (dTotalUnearnedIncomeRefund > 0 && strRefundMethod == "Cash")
                                {
                                        // Only a status of 1 leads to the drawer check. With any
                                        // other status, a cash refund goes on with no drawer
                                        // lookup or update.
                                        nPaymentProcessingStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(1, strMachineName);
                                        if (nPaymentProcessingStatus == 1)
                                        {
                                                bool bAutoCloseCashDrawer = Client.GlobalSettings.GetAutoCloseCashDrawer();
                                                nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoCloseCashDrawer, strMachineName);
                                                // A drawer Id below 1 means no drawer was found for
                                                // this machine.
                                                if (nCashDrawerId < 1)
                                                {
                                                        strWarning = "There is no cash drawer currently open for this cashier. Please go to Back Office | Financial | Payment Processing Mgmt to open your daily cash drawer.";
                                                        // The early result has Success false with the
                                                        // message in Warning, while Error is still empty.
                                                        return new
                                                        {
                                                                Success = false,
                                                                Error = strMessage,
                                                                Warning = strWarning,
                                                                PaymentProcessingStatus = nPaymentProcessingStatus,
                                                                CashDrawerId = nCashDrawerId
                                                        }.ToDataRow("Result");
                                                }

                                                // The drawer is charged once with the total of all
                                                // the refund rows, not once per invoice.
                                                Client.CashDrawer.Update(nCashDrawerId, 0, dTotalUnearnedIncomeRefund, 0);
                                        }
                                }

                                //It builds the refund in the involved invoices
                                foreach (DataRow dr in dtInvoicesWithUnearnedIncome.Rows)
                                {
                                        int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
                                        double dUnearnedIncome = Convert.ToDouble(dr["UnearnedIncome"]);
                                        var eCancelPatientMembershipPlanAction = (CancelPatientMembershipPlanAction)Convert.ToInt32(dr["CancelPatientMembershipPlanAction"]);

                                        string strComments = "";

                                        // Only the three fields used below are read. PatientId
                                        // feeds the credit and total-paid updates, and InvoiceType
                                        // and Version decide the discount update.
                                        DataRow drPatientBill = Client.PatientBills.GetFieldsValuesById(nPatientBillId, "PatientId, InvoiceType, Version");
                                        int nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
                                        int nInvoiceType = Convert.ToInt32(drPatientBill["InvoiceType"]);
                                        int nVersion = Convert.ToInt32(drPatientBill["Version"]);

                                        // Only lines not yet received are fetched, and the forfeit
                                        // and refund splits below spread the unearned income over
                                        // these lines alone.
                                        DataSet ds = Client.PatientChargeDetail.GetNotReceivedByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

                                        // Each invoice row carries its own action, so one
                                        // cancellation can forfeit some invoices and refund
                                        // others.
                                        if (eCancelPatientMembershipPlanAction == CancelPatientMembershipPlanAction.Forfeit)
                                        {
                                                //Forfeits all income items not received
                                                if (ds.Tables[0].Rows.Count > 0)
                                                {
                                                        // The unearned income is spread over the invoice's
                                                        // unreceived lines in proportion to their amounts.
                                                        // Example: lines of 60 and 40 with 50 unearned give
                                                        // 30 and 20. Each line is then forfeited by the
                                                        // percentage that share is of its own amount: 30/60
                                                        // = 50%. Lines of zero or negative amount are
                                                        // skipped.
                                                        double dPatientChargeDetailTotalAmount = Convert.ToDouble(ds.Tables[0].Compute("Sum(TotalAmount)", ""));

                                                        foreach (DataRow drPcd in ds.Tables[0].Rows)
                                                        {
                                                                int nPatientChargeDetailId = Convert.ToInt32(drPcd["PatientChargeDetailId"]);
                                                                double dTotalAmount = Convert.ToDouble(drPcd["TotalAmount"]);

                                                                if (dTotalAmount <= 0)
                                                                {
                                                                        continue;
                                                                }

                                                                // Example continued: 60 out of 100 is 60%, so 50 ×
                                                                // 0.60 gives 30.00 after rounding to cents. The
                                                                // total sums every unreceived line, including zero
                                                                // and negative ones that the loop skips. Lines of
                                                                // 60, 40 and −20 give a total of 80, so the 60 line
                                                                // takes 75%.
                                                                double dTotalAmountPercent = (dTotalAmount / dPatientChargeDetailTotalAmount) * 100;
                                                                double dUnearnedIncomeToApplyToTotalAmount = Math.Round(dUnearnedIncome * (dTotalAmountPercent / 100), 2);

                                                                //Determines the percentage to forfeits from the unearned income
                                                                //to this total amount
                                                                double dForfeits = dUnearnedIncomeToApplyToTotalAmount / dTotalAmount * 100;

                                                                //Forfeits this item
                                                                Client.PatientChargeDetail.ForfeitById(nPatientChargeDetailId, true, dtCancelledDate, dForfeits);
                                                        }

                                                        // The invoice is recalculated once after all its
                                                        // lines are forfeited, and only when it had
                                                        // unreceived lines.
                                                        Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                                                }
                                        }
                                        else if (eCancelPatientMembershipPlanAction == CancelPatientMembershipPlanAction.Refund)
                                        {
                                                //Refund the unearned income for this invoice
                                                int nPatientBillPaymentId = -1;
                                                // A single refund payment of -UnearnedIncome is
                                                // recorded on the invoice. The per-line refunds
                                                // below are attached to it.
                                                int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Refund");
                                                // The payment amount is the negated unearned income,
                                                // so 50 unearned records −50. Its Id links the
                                                // credit and every per-line refund below to this one
                                                // payment.
                                                int nRefundPatientBillPaymentId = Client.PatientBillPayments.InsertRefund(nPatientBillPaymentId, nPatientBillId, dtCancelledDate, 0, nRefundMethodId, -dUnearnedIncome, strComments, 0, 0, 0, false, 0, "", "", "", nPaymentTypeId, false, "", nPayeezyRefundTransactionId);

                                                // For a refund taken as credit, the same positive
                                                // amount is also added to the patient's credit.
                                                if (strRefundMethod == "Credit")
                                                {
                                                        //If the refund is made as credit then it inserts a patient credit
                                                        //of the amount refunded
                                                        Client.PatientCreditDetail.Insert(nRefundPatientBillPaymentId, nPatientBillId, dUnearnedIncome, nPatientBillId, nPatientId);
                                                }

                                                // The total stays 0 when nothing is unreceived, and
                                                // the loop below then runs zero times. Only the
                                                // refund payment and any credit are recorded in that
                                                // case.
                                                double dPatientChargeDetailTotalAmount = 0;
                                                if (ds.Tables[0].Rows.Count > 0)
                                                {
                                                        dPatientChargeDetailTotalAmount = Convert.ToDouble(ds.Tables[0].Compute("Sum(TotalAmount)", ""));
                                                }

                                                foreach (DataRow drPcd in ds.Tables[0].Rows)
                                                {
                                                        int nPatientChargeDetailId = Convert.ToInt32(drPcd["PatientChargeDetailId"]);
                                                        // All of these columns are converted before the
                                                        // amount check, so a DBNull in any of them throws
                                                        // even for a line that would be skipped.
                                                        int nChargeTypeId = Convert.ToInt32(drPcd["ChargeTypeId"]);
                                                        int nMedicalProcedureId = Convert.ToInt32(drPcd["ProcedureProductId"]);
                                                        string strDescription = "Refund: " + Convert.ToString(drPcd["Description"]);
                                                        double dTotalAmount = Convert.ToDouble(drPcd["TotalAmount"]);
                                                        double dTotalDiscount = Convert.ToDouble(drPcd["TotalDiscount"]);
                                                        bool bTax1 = Convert.ToBoolean(drPcd["Tax1"]);
                                                        bool bTax2 = Convert.ToBoolean(drPcd["Tax2"]);
                                                        double dTaxAmount1 = Convert.ToDouble(drPcd["TaxAmount1"]);
                                                        double dTaxAmount2 = Convert.ToDouble(drPcd["TaxAmount2"]);
                                                        double dTaxAmount = Convert.ToDouble(drPcd["TaxAmount"]);
                                                        int nExpNumHours = Convert.ToInt32(drPcd["ExpNumHours"]);
                                                        int nIncomeUserId = Convert.ToInt32(drPcd["IncomeUserId"]);
                                                        int nIncomeFacilityId = Convert.ToInt32(drPcd["IncomeFacilityId"]);
                                                        int nSellerId = Convert.ToInt32(drPcd["SellerUserId"]);
                                                        int nInventoryByConsignmentId = Convert.ToInt32(drPcd["InventoryByConsignmentId"]);

                                                        if (dTotalAmount <= 0)
                                                        {
                                                                continue;
                                                        }

                                                        double dAmountToApply = 0;
                                                        bool bTaxable = false;
                                                        // The line's share of the unearned income is found
                                                        // as in the forfeit case. The line's taxes and
                                                        // discount are then scaled by share/amount. Example:
                                                        // a 30 share of a 60 line with 6.00 tax gives 3.00
                                                        // tax.
                                                        double dTotalAmountPercent = (dTotalAmount / dPatientChargeDetailTotalAmount) * 100;
                                                        // The share is rounded to cents, and the tax and
                                                        // discount parts below are scaled from this rounded
                                                        // value.
                                                        double dUnearnedIncomeToApplyToTotalAmount = Math.Round(dUnearnedIncome * (dTotalAmountPercent / 100), 2);
                                                        double dTaxToApply = 0;
                                                        double dTaxToApply1 = 0;
                                                        double dTaxToApply2 = 0;

                                                        // When the share covers the whole line, the three
                                                        // tax values are taken unscaled. Otherwise each is
                                                        // scaled by share divided by line amount.
                                                        if (dTotalAmount == dUnearnedIncomeToApplyToTotalAmount)
                                                        {
                                                                dTaxToApply = dTaxAmount1;
                                                                dTaxToApply1 = dTaxAmount2;
                                                                dTaxToApply2 = dTaxAmount;
                                                        }
                                                        else
                                                        {
                                                                dTaxToApply = (dUnearnedIncomeToApplyToTotalAmount / dTotalAmount) * dTaxAmount1;
                                                                dTaxToApply1 = (dUnearnedIncomeToApplyToTotalAmount / dTotalAmount) * dTaxAmount2;
                                                                dTaxToApply2 = (dUnearnedIncomeToApplyToTotalAmount / dTotalAmount) * dTaxAmount;
                                                        }

                                                        double dDiscountAmount = 0;
                                                        // The discount is scaled by the share net of tax
                                                        // over the line amount net of tax. Example: share
                                                        // 30, tax share 3, a 60 line with tax 6 and discount
                                                        // 9 give 9 × 27/54 = 4.50. A zero discount skips the
                                                        // division.
                                                        if (dTotalDiscount > 0)
                                                        {
                                                                dDiscountAmount = dTotalDiscount * ((dUnearnedIncomeToApplyToTotalAmount - dTaxToApply2) / (dTotalAmount - dTaxAmount));
                                                        }

                                                        //Inserts a refund for each item
                                                        Client.PatientChargeDetail.InsertRefund(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailId, nChargeTypeId, nMedicalProcedureId, -dAmountToApply, -dUnearnedIncomeToApplyToTotalAmount, -dDiscountAmount, -dUnearnedIncomeToApplyToTotalAmount, nExpNumHours, nIncomeUserId, nIncomeFacilityId, dtCancelledDate, bTax1, bTax2, -dTaxToApply, -dTaxToApply1, -dTaxToApply2, nSellerId, strDescription, nRefundPatientBillPaymentId, bTaxable, nPatientChargeDetailId, nInventoryByConsignmentId, null, ChargeTypes.Product);

                                                        //Attaches this item to refund payment
                                                        Client.PatientBillPaymentDetail.InsertItemRefund(nPatientBillId, nRefundPatientBillPaymentId, nPatientChargeDetailId, dUnearnedIncomeToApplyToTotalAmount);
                                                }

                                                // The totals are updated only after every refund
                                                // line exists, so they include all of them.
                                                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                                                //Saves the modifications in patient charge detail
                                                //if the invoice has version 2 or if is a recurring
                                                bool bRecurring = (nInvoiceType == 4 || nInvoiceType == 5);
                                                // Invoice types 4 and 5 at version 2 or later also
                                                // get their discount totals recomputed.
                                                if (nVersion >= 2 && bRecurring)
                                                {
                                                        Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                                                }

                                                // TotalPaid is recomputed with the new refund
                                                // payment included.
                                                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);

                                                // A claim processing entry of −UnearnedIncome with
                                                // the status text Success is logged for the invoice.
                                                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dUnearnedIncome, "Success", 0, "", "", "Payment", "");
                                        }

                                        // The per-invoice DataSet is disposed before the next
                                        // invoice is handled.
                                        ds.Clear();
                                        ds.Dispose();
                                        ds = null;
                                }
                        }

                        // Only the date parts are compared. Today or an earlier date cancels now,
                        // and a later date sets DateToCancel for
                        // CancelMembershipsScheduledToCancel to apply.
                        if (dtCancelledDate.Date <= Client.JaltaLioClock.GetServerDateTime().Date)
                        {
                                // An immediate cancel stores a null reason, and
                                // UpdateAsCancelledById also removes the award points record.
                                Client.PatientMembershipPlans.UpdateAsCancelledById(nPatientMembershipPlanId, dtCancelledDate, null);
                                strMessage = "The membership was cancelled successfully.";
                        }
                        else
                        {
                                // Refunds and forfeits above have already been applied even though
                                // the cancellation is only scheduled. Cancelled stays 0 until
                                // CancelMembershipsScheduledToCancel reaches the date.
                                Client.PatientMembershipPlans.UpdateDateToCancelById(dtCancelledDate, nPatientMembershipPlanId);
                                // ToShortDateString formats the date with the current culture's
                                // short date pattern.
                                strMessage = string.Format("The membership will be cancelled on {0}.", dtCancelledDate.ToShortDateString());
                        }

                        // On success, the outcome text is returned in the Error field and Success
                        // is true.
                        return new
                        {
                                Success = true,
                                Error = strMessage,
                                Warning = strWarning,
                                PaymentProcessingStatus = nPaymentProcessingStatus,
                                CashDrawerId = nCashDrawerId
                        }.ToDataRow("Result");
                }

                /// <summary>
                /// Marks one membership cancelled and removes its award points record. The record
                /// is first rewritten with zero points and a "Membership … Cancelled" note, then
                /// deleted.
                /// </summary>
                public void UpdateAsCancelledById(int nId, DateTime dtCancelledDate, string strCancelledReason)
                {
                        // CancelledReason may be null, as from Cancel, or a fixed text from the
                        // scheduled or practice-wide batch paths.
                        string strSql = @"UPDATE PatientMembershipPlans SET Cancelled = ?Cancelled, CancelledUserId = ?CancelledUserId, CancelledDate = ?CancelledDate, CancelledReason = ?CancelledReason WHERE Id = ?Id";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?Cancelled", true },
                        { "?CancelledUserId", Client.LoggedUserId },
                        { "?CancelledDate", dtCancelledDate },
                        { "?CancelledReason", strCancelledReason },
                        { "?Id", nId }
                     };
                        Client.Execute(strSql, parameters);

                        //Deletes membership awards points
                        int nAwardPointId = Client.PatientAwardPoints.GetByPatientMembershipPlanId(nId);
                        // An Id of 0 or less means the membership has no award points record, and
                        // then only the cancel flags are written.
                        if (nAwardPointId > 0)
                        {
                                // Example: a charge line description of "Monthly Gold" gives the
                                // note "Membership Monthly Gold Cancelled".
                                string strInfo = string.Format("Membership {0} Cancelled", GetNameById(nId));
                                Client.PatientAwardPoints.UpdateById(nAwardPointId, strInfo, 0, 0, 0);
                                // The record is deleted right after being zeroed, so the zeroed
                                // values and note are what remain on the deleted record.
                                Client.PatientAwardPoints.Delete(nAwardPointId);
                        }
                }

                private void updatePatientMembershipPlanOriginalPatientMembershipPlanId(int nPatientMembershipPlanId, int nOriginalPatientMembershipPlanId)
                {
                        // Called only from Insert, right after the INSERT, to make the new row the
                        // head of its own chain.
                        string strSql = "UPDATE PatientMembershipPlans SET OriginalPatientMembershipPlanId = ?OriginalPatientMembershipPlanId WHERE Id = ?PatientMembershipPlanId";
                        var parameters = new Dictionary<string, object>
                     {
                        { "?OriginalPatientMembershipPlanId", nOriginalPatientMembershipPlanId },
                        { "?PatientMembershipPlanId", nPatientMembershipPlanId }
                     };
                        Client.Execute(strSql, parameters);
                }

                /// <summary>
                /// Adds the plan's sales packages that are due on the given date to an invoice,
                /// then recalculates the invoice. Afterwards it sets the next package date.
                /// </summary>
                public void AddInvoiceSalesPackages(int nPatientBillId, int nPatientMembershipPlanId, DateTime dtPatientMembershipPlanNextDateToAddSalesPackages, DateTime dtPatientMembershipPlanEndDate, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, bool bUpdateBillQuoteWithSalesPackageInfo, bool bAwardPointsForInsuranceInvoices, bool bAddSalesPackageAtZeroCost)
                {
                        // The packages are chosen for the plan as of the given date, and the same
                        // date drives the next-date step below.
                        DataTable dtSalesPackages = Client.MembershipPlanSalesPackage.GetForMembershipPlan(nMembershipPlanId, dtPatientMembershipPlanNextDateToAddSalesPackages);

                        // The count is kept because the table is disposed before the next-date
                        // decision below uses it.
                        int nTotalCount = dtSalesPackages.Rows.Count;

                        if (dtSalesPackages.Rows.Count > 0)
                        {
                                foreach (DataRow dr in dtSalesPackages.Rows)
                                {
                                        int nSalesPackageId = Convert.ToInt32(dr["SalesPackageId"]);
                                        string strSalesPackageName = Convert.ToString(dr["SalesPackageName"]);
                                        // A grouping row ties each package copy to this bill and
                                        // this membership before its lines are copied in.
                                        int nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientBillId, nSalesPackageId, nPatientMembershipPlanId);

                                        //Adds sales package
                                        Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientBillId, BillQuoteFlags.Bill, nSalesPackageId, nGroupedSalesPackageId, bUpdateBillQuoteWithSalesPackageInfo, false, Client.JaltaLioClock.GetServerDateTime().Date, nPatientMembershipPlanId, 1, bAddSalesPackageAtZeroCost);
                                }

                                string strComputerName = "";
                                string strComputerUserName = "";
                                // The invoice is recalculated once after all packages are added,
                                // and only when there were packages. An empty computer name and
                                // user are passed.
                                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                        }

                        dtSalesPackages.Clear();
                        dtSalesPackages.Dispose();
                        dtSalesPackages = null;

                        // Monthly plans, or dates with no packages, stop further additions. An
                        // annual plan moves on one month and stops once that reaches the end date.
                        // Example: next date 2024-01-10 with EndDate 2025-01-09 gives 2024-02-10.
                        // From 2024-12-10 the next date would be 2025-01-10, so it stops.
                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly || nTotalCount <= 0)
                        {
                                Client.PatientMembershipPlans.UpdateNextDateToAddSalesPackages(nPatientMembershipPlanId, null);
                        }
                        else if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                        {
                                DateTime dtNextDateToAddSalesPackages = dtPatientMembershipPlanNextDateToAddSalesPackages.AddMonths(1);
                                // Only dates are compared, and reaching EndDate itself stops
                                // further additions. A next date equal to EndDate stores null.
                                if (dtNextDateToAddSalesPackages.Date >= dtPatientMembershipPlanEndDate.Date)
                                {
                                        Client.PatientMembershipPlans.UpdateNextDateToAddSalesPackages(nPatientMembershipPlanId, null);
                                }
                                else
                                {
                                        // The stored date is one month after the given date, not
                                        // after today, so a late run keeps the monthly schedule.
                                        Client.PatientMembershipPlans.UpdateNextDateToAddSalesPackages(nPatientMembershipPlanId, dtNextDateToAddSalesPackages.Date);
                                }
                        }
                }

                /// <summary>
                /// Adds the plan's sales packages to a quote. For an annual plan each package is
                /// added with a count of 12, covering the whole year at once. Monthly gets 1.
                /// </summary>
                public void AddQuoteSalesPackages(int nPatientQuoteId, int nPatientMembershipPlanId, DateTime dtPatientMembershipPlanStartDate, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, bool bUpdateBillQuoteWithSalesPackageInfo, bool bAddSalesPackageAtZeroCost)
                {
                        // The packages are chosen as of the membership's start date.
                        DataTable dtSalesPackages = Client.MembershipPlanSalesPackage.GetForMembershipPlan(nMembershipPlanId, dtPatientMembershipPlanStartDate);

                        int nTotalCount = dtSalesPackages.Rows.Count;

                        if (dtSalesPackages.Rows.Count > 0)
                        {
                                foreach (DataRow dr in dtSalesPackages.Rows)
                                {
                                        int nSalesPackageId = Convert.ToInt32(dr["SalesPackageId"]);
                                        string strSalesPackageName = Convert.ToString(dr["SalesPackageName"]);
                                        int nGroupedSalesPackageId = Client.GroupedSalesPackages.Insert(nPatientQuoteId, nSalesPackageId, nPatientMembershipPlanId);

                                        int nCount = 1;
                                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                                        {
                                                nCount = 12;
                                        }

                                        //Adds sales package
                                        Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientQuoteId, BillQuoteFlags.Quote, nSalesPackageId, nGroupedSalesPackageId, bUpdateBillQuoteWithSalesPackageInfo, false, Client.JaltaLioClock.GetServerDateTime().Date, nPatientMembershipPlanId, nCount, bAddSalesPackageAtZeroCost);
                                }

                                string strComputerName = "";
                                string strComputerUserName = "";
                                // The quote is recalculated once after all packages are added.
                                // Unlike the invoice version, no next package date is written, so
                                // a quote gets its packages only this once.
                                Client.PatientQuotes.Calculate(nPatientQuoteId, false, false, false, false, false, false, false, false, strComputerName, strComputerUserName);
                        }

                        dtSalesPackages.Clear();
                        dtSalesPackages.Dispose();
                        dtSalesPackages = null;
                }

                /// <summary>
                /// Returns the last day of the period. Annual: start plus one year, minus a day,
                /// for example 2024-03-01 gives 2025-02-28. Monthly: start plus one month, minus a
                /// day, for example 2024-01-15 gives 2024-02-14. When the next month has no such
                /// day, the last day of the next month is used, for example 2024-01-31 gives
                /// 2024-02-29. Any other payment plan throws.
                /// </summary>
                public DateTime CalculateEndDate(MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, DateTime dtStartDate)
                {
                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Annual)
                        {
                                // AddYears on 29 February gives 28 February of the next year, so
                                // the period ends on the 27th.
                                return dtStartDate.AddYears(1).AddDays(-1);
                        }
                        else if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly)
                        {
                                // AddMonths clamps to the last day of the target month, so a
                                // different day number means the start day does not exist in the
                                // next month.
                                if (dtStartDate.AddMonths(1).Day == dtStartDate.Day)
                                {
                                        return dtStartDate.AddMonths(1).AddDays(-1);
                                }
                                else
                                {
                                        int nYear = dtStartDate.Year;
                                        int nMonth = dtStartDate.Month + 1;
                                        if (nMonth > 12)
                                        {
                                                nMonth = 1;
                                                nYear += 1;
                                        }

                                        // The last day of the month after the start is used as the
                                        // end date.
                                        int nDay = DateTime.DaysInMonth(nYear, nMonth);
                                        return new DateTime(nYear, nMonth, nDay);
                                }
                        }

                        // No plan value other than Annual or Monthly has a rule, so callers such
                        // as InsertToPatient and Update stop here before writing anything.
                        throw new Exception("Unknown membership payment plan.");
                }

                /// <summary>
                /// The membership line is priced net of its included sales packages, and negative
                /// results are raised to 0. Monthly: cost 100 with packages 30 gives 70, and 70 is
                /// taxed. Annual: cost 1000 gives a line of 970, but the taxable base subtracts
                /// twelve months of packages: 1000 - 360 = 640.
                /// </summary>
                public void CalculatePatientChargeDetailCost(int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, out double dCost, out double dCostToTax, double? dOriginalMonthlyCost = null)
                {
                        dCost = 0;
                        dCostToTax = 0;

                        // The package total is read before the plan row and is subtracted from
                        // both the monthly and the annual cost below.
                        double dMembershipSalesPackagesTotalCost = Client.MembershipPlanSalesPackage.GetSalesPackagesTotalCostByMembershipId(nMembershipPlanId);
                        DataRow drMembershipPlan = Client.MembershipPlans.GetById(nMembershipPlanId);
                        // A supplied original monthly cost overrides the plan's current one, so a
                        // renewal can keep the price it started with.
                        double dMembershipMonthlyCost = dOriginalMonthlyCost != null ? (double)dOriginalMonthlyCost : Convert.ToDouble(drMembershipPlan["MonthlyCost"]);
                        // The annual cost is read for every plan but used only in the annual
                        // branch.
                        double dMembershipAnnualCost = Convert.ToDouble(drMembershipPlan["AnnualCost"]);

                        if (eMembershipPlanPaymentPlan == MembershipPlanPaymentPlan.Monthly)
                        {
                                dCost = dMembershipMonthlyCost - dMembershipSalesPackagesTotalCost;
                                dCostToTax = dCost;
                        }
                        else
                        {
                                dCost = dMembershipAnnualCost - dMembershipSalesPackagesTotalCost;
                                dCostToTax = dMembershipAnnualCost - (dMembershipSalesPackagesTotalCost * 12);
                        }

                        // Each value is raised to 0 on its own. Example: annual 300 with packages
                        // of 30 gives a line of 270, but a taxable base of 300 − 360 = −60, which
                        // becomes 0 and so no tax.
                        if (dCost < 0)
                        {
                                dCost = 0;
                        }

                        if (dCostToTax < 0)
                        {
                                dCostToTax = 0;
                        }
                }

                /// <summary>
                /// Taxes need a positive base, an income facility, and at least one tax flag set.
                /// The tax types come from the facility's membership tax fields, and each amount is
                /// base × rate/100 rounded to cents. Example: 640 at 8.25 gives 52.80. A missing
                /// facility, tax type or rate leaves the amount at 0.
                /// </summary>
                public void CalculatePatientChargeDetailTaxes(double dMembershipCostToTax, int nPatientBillQuoteIncomeFacilityId, ref bool bMembershipTax1, ref bool bMembershipTax2, out int nTaxTypeId1, out double dTaxAmount1, out int nTaxTypeId2, out double dTaxAmount2)
                {
                        nTaxTypeId1 = 0;
                        dTaxAmount1 = 0;
                        nTaxTypeId2 = 0;
                        dTaxAmount2 = 0;

                        // The non-short-circuit | binds tighter than &&, so this reads as a
                        // positive base and a positive facility Id and at least one tax flag.
                        if (dMembershipCostToTax > 0 && nPatientBillQuoteIncomeFacilityId > 0 && bMembershipTax1 | bMembershipTax2)
                        {
                                //Gets information from facility
                                DataRow drFacility = Client.ServiceFacilities.GetById(nPatientBillQuoteIncomeFacilityId);
                                // A missing facility row leaves both tax types and amounts at 0,
                                // and both flags then end false below.
                                if (drFacility != null)
                                {
                                        nTaxTypeId1 = Convert.ToInt32(drFacility["MembershipTaxType1"]);
                                        // Both tax type Ids are set even when the matching flag is
                                        // false, so a type Id can come back with a zero amount.
                                        nTaxTypeId2 = Convert.ToInt32(drFacility["MembershipTaxType2"]);

                                        if (bMembershipTax1 && nTaxTypeId1 > 0)
                                        {
                                                //Gets tax amount1
                                                DataRow drTaxType = Client.TaxTypes.GetById(nTaxTypeId1);
                                                if (drTaxType != null)
                                                {
                                                        // The rate is a percentage, and a zero or negative
                                                        // rate leaves the amount at 0.
                                                        double dTaxRate = Convert.ToDouble(drTaxType["Value"]);
                                                        if (dTaxRate > 0)
                                                        {
                                                                dTaxAmount1 = Math.Round(dMembershipCostToTax * (dTaxRate / 100), 2);
                                                                if (dTaxAmount1 < 0)
                                                                {
                                                                        dTaxAmount1 = 0;
                                                                }
                                                        }
                                                }
                                        }

                                        if (bMembershipTax2 && nTaxTypeId2 > 0)
                                        {
                                                //Gets tax amount2
                                                DataRow drTaxType = Client.TaxTypes.GetById(nTaxTypeId2);
                                                if (drTaxType != null)
                                                {
                                                        double dTaxRate = Convert.ToDouble(drTaxType["Value"]);
                                                        if (dTaxRate > 0)
                                                        {
                                                                dTaxAmount2 = Math.Round(dMembershipCostToTax * (dTaxRate / 100), 2);
                                                                if (dTaxAmount2 < 0)
                                                                {
                                                                        dTaxAmount2 = 0;
                                                                }
                                                        }
                                                }
                                        }
                                }
                        }

                        // Either flag ends false whenever its amount is not positive.
                        if (dTaxAmount1 <= 0)
                        {
                                // Flags are cleared here even when the caller passed them true, so
                                // the charge line never shows a tax without an amount.
                                bMembershipTax1 = false;
                        }

                        if (dTaxAmount2 <= 0)
                        {
                                bMembershipTax2 = false;
                        }
                }

                /// <summary>
                /// Recalculates the taxes on the membership line of a bill or quote, for example
                /// after its income facility changed. The line's price, description and dates are
                /// kept as they are, and only the tax fields are replaced. Without a membership or
                /// charge line it does nothing.
                /// </summary>
                public void ResetPatientChargeDetailTaxesByPatientBillQuoteId(int nId, int nBillQuoteFlag)
                {
                        // nId is the bill or quote Id, not a membership Id.
                        DataRow drPatientMembershipPlan = GetInfoById(nBillQuoteFlag, nId);
                        if (drPatientMembershipPlan != null)
                        {
                                int nPatientChargeDetailId = Convert.ToInt32(drPatientMembershipPlan["PatientChargeDetailId"]);
                                int nMembershipPlanId = Convert.ToInt32(drPatientMembershipPlan["MembershipPlanId"]);
                                MembershipPlanPaymentPlan eMembershipPlanPaymentPlan = (MembershipPlanPaymentPlan)Convert.ToInt32(drPatientMembershipPlan["PaymentPlan"]);

                                DataRow drPatientChargeDetail = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);
                                if (drPatientChargeDetail != null)
                                {
                                        int nPatientBillQuoteIncomeFacilityId = 0;
                                        if (nBillQuoteFlag == BillQuoteFlags.Bill)
                                        {
                                                // For bills the income facility is read straight
                                                // from the bill.
                                                nPatientBillQuoteIncomeFacilityId = Client.PatientBills.GetIncomeFacilityIdById(nId);
                                        }
                                        else if (nBillQuoteFlag == BillQuoteFlags.Quote)
                                        {
                                                DataRow drQuote = Client.PatientQuotes.GetProviderIdAndFacilityIdById(nId);
                                                if (drQuote != null)
                                                {
                                                        // A quote with no row keeps facility 0, which gives
                                                        // no taxes and clears both flags.
                                                        nPatientBillQuoteIncomeFacilityId = Convert.ToInt32(drQuote["IncomeFacilityId"]);
                                                }
                                        }

                                        double dPatientChargeDetailPriceEach = Convert.ToDouble(drPatientChargeDetail["PriceEach"]);
                                        string strPatientChargeDetailDescription = Convert.ToString(drPatientChargeDetail["Description"]);
                                        DateTime dtPatientChargeDetailStartDate = Convert.ToDateTime(drPatientChargeDetail["StartDate"]);
                                        // The line's stored price, description and dates are read
                                        // so they can be written back unchanged.
                                        DateTime dtEndDate = Convert.ToDateTime(drPatientChargeDetail["EndDate"]);

                                        bool bMembershipTax1 = false;
                                        bool bMembershipTax2 = false;
                                        DataRow drMembershipPlan = Client.MembershipPlans.GetById(nMembershipPlanId);
                                        if (drMembershipPlan != null)
                                        {
                                                bMembershipTax1 = Convert.ToBoolean(drMembershipPlan["Tax1"]);
                                                // A missing plan row leaves both flags false, so no
                                                // taxes are computed.
                                                bMembershipTax2 = Convert.ToBoolean(drMembershipPlan["Tax2"]);
                                        }

                                        // The taxable base is recomputed from the plan's current
                                        // costs, while the price written back is the line's stored
                                        // PriceEach.
                                        Client.PatientMembershipPlans.CalculatePatientChargeDetailCost(nMembershipPlanId, eMembershipPlanPaymentPlan, out double dCost, out double dCostToTax);
                                        Client.PatientMembershipPlans.CalculatePatientChargeDetailTaxes(dCostToTax, nPatientBillQuoteIncomeFacilityId, ref bMembershipTax1, ref bMembershipTax2, out int nTaxTypeId1, out double dTaxAmount1, out int nTaxTypeId2, out double dTaxAmount2);
                                        Client.PatientChargeDetail.UpdatePatientMembershipDetail(nPatientChargeDetailId, dPatientChargeDetailPriceEach, strPatientChargeDetailDescription, dtPatientChargeDetailStartDate, dtEndDate, bMembershipTax1, nTaxTypeId1, dTaxAmount1, bMembershipTax2, nTaxTypeId2, dTaxAmount2);
                                }
                        }
                }


                /// <summary>
                /// Returns the data for deciding whether award points may be added for a monthly
                /// membership invoice. It includes whether the invoice already holds award-point or
                /// write-off payments, and whether it is deleted. Only invoice type 6 with a
                /// membership line and positive AwardPoints qualifies.
                /// </summary>
                public DataRow CanAwardPointsBeAddedByPatientBillId(int nPatientBillId)
                {
                        // The two subqueries return 1 or 0 and ignore deleted payments. LIMIT 1
                        // keeps a single row when several monthly membership lines match the bill.
                        string strSql = @"SELECT Pb.PatientId, PatMemPlans.Id AS PatientMembershipPlanId, PatMemPlans.AwardPoints AS PatientMembershipPlanAwardPoints, PatMemPlans.Cancelled AS PatientMembershipPlanCancelled, Pcd.Description AS InvoiceItemDescription, Pb.TotalCost AS InvoiceTotalCost, Pb.BalanceDue AS InvoiceBalanceDue, Pb.Locked AS InvoiceLocked, IF(Pb.DeletedUserId > 0, 1, 0) AS InvoiceDeleted, 
                        (SELECT IF(COUNT(PatientBillPaymentId) > 0, 1, 0) FROM PatientBillPayments WHERE PatientBillId = Pb.PatientBillId AND PaymentMethodId = ?AwardPointsPaymentMethodId AND DeletedUserId = 0) AS InvoiceHasAwardPointsPayments, 
                        (SELECT IF(COUNT(PatientBillPaymentId) > 0, 1, 0) FROM PatientBillPayments WHERE PatientBillId = Pb.PatientBillId AND PaymentTypeId = ?WriteOffsPaymentTypeId AND PaymentMethodId = ?WriteOffsPaymentMethodId AND DeletedUserId = 0) AS InvoiceHasWriteOffsPayments,
                        PatMemPlans.StartDate
                        FROM PatientBills AS Pb
                        INNER JOIN PatientChargeDetail AS Pcd ON(Pcd.PatientBillQuoteId = Pb.PatientBillId AND Pcd.BillQuoteFlag = ?Bill AND Pcd.ChargeTypeId = ?MembershipChargeType)
                        INNER JOIN PatientMembershipPlans AS PatMemPlans ON(PatMemPlans.PatientChargeDetailId = Pcd.PatientChargeDetailId)
                        INNER JOIN MembershipPlans AS MemPlans ON(MemPlans.Id = PatMemPlans.MembershipPlanId)
                        WHERE Pb.PatientBillId = ?PatientBillId AND 
                            Pb.InvoiceType = ?MembershipInvoiceType AND 
                            PatMemPlans.PaymentPlan = ?MembershipPlanPaymentPlanMonthly AND 
                            PatMemPlans.AwardPoints > 0 
                        LIMIT 1 
                        ";

                        // These payment methods and types are created on first use, so the lookup
                        // always has Ids to compare against.
                        int nAwardPointsPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Award Points", "Award Points", true);
                        int nWriteOffsPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
                        // The write-off check needs both the payment type and the payment method
                        // to match.
                        int nWriteOffsPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Write-Off", "Write-Off", true);

                        var parameters = new Dictionary<string, object>
                     {
                        { "?AwardPointsPaymentMethodId", nAwardPointsPaymentMethodId },
                        { "?WriteOffsPaymentTypeId", nWriteOffsPaymentTypeId },
                        { "?WriteOffsPaymentMethodId", nWriteOffsPaymentMethodId },
                        { "?Bill", BillQuoteFlags.Bill },
                        { "?MembershipChargeType", ChargeTypes.Membership },
                        { "?PatientBillId", nPatientBillId },
                        { "?MembershipInvoiceType", 6 },
                        { "?MembershipPlanPaymentPlanMonthly", MembershipPlanPaymentPlan.Monthly }
                     };
                        // No row comes back when the bill is not type 6, has no monthly membership
                        // line, or that line's AwardPoints is 0.
                        return Client.GetDataRow(strSql, parameters);
                }

                private void RemoveAutoPayOldInvoices(int nPatientId, int nPatientBillId)
                {
                        // Every billed membership of the patient whose bill date is on or before
                        // the given bill's date loses AutoPay, including that bill's own and any
                        // on the same day. Only the AutoPay flag changes, so the user, date and
                        // next payment fields stay as they were.
                        string strSql = @"UPDATE PatientMembershipPlans AS PtMemPlan
                            INNER JOIN PatientChargeDetail AS Pcd ON (Pcd.PatientChargeDetailId = PtMemPlan.PatientChargeDetailId AND Pcd.BillQuoteFlag = ?BillFlag)
                            INNER JOIN PatientBills AS PtBill ON (PtBill.PatientBillId = Pcd.PatientBillQuoteId)
                        SET PtMemPlan.AutoPay = 0
                            WHERE PtBill.PatientId = ?PatientId AND PtMemPlan.AutoPay = 1 AND
                                DATE(PtBill.billdate) <= (SELECT DATE(billdate) FROM patientbills WHERE patientbillid = ?PatientBillId);";

                        var parameters = new Dictionary<string, object>
                     {
                        { "?BillFlag", BillQuoteFlags.Bill },
                        { "?PatientId", nPatientId },
                        { "?PatientBillId", nPatientBillId }
                     };
                        // The statement runs once and may change rows across several chains of the
                        // same patient.
                        Client.Execute(strSql, parameters);
                }

        }

        #endregion PatientMembershipPlans
}
