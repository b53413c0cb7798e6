/*
 * Builds three practice score card detail reports as DataSets, each from one SQL text run through
 * base.Client.GetDataSet with named parameters and the shared nCommandTimeout. Each method adds
 * its optional filters by replacing the "WHERE 0=0" marker with itself plus an extra AND clause,
 * so filters pile up in front of the fixed conditions. The balance report first makes four calls
 * (UpdateZInsuranceActivityDetail and three Refresh methods), then sums per bill over
 * tInsuranceActivityDetail, with its Balance column chosen by a bucket name. The charge report
 * lists charge lines on bills dated in a range. The payment report lists payments dated in a
 * range, leaving out refunds and write-offs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class Reports : DataAccessObject, IReports, IDataAccessObject
    {
        /// <summary>
        /// Returns one row per locked, non-voided, non-deleted bill of invoice type 4 or 5, with
        /// charge, payment, adjustment and refund totals and one Balance figure picked by
        /// strBalanceName; HAVING drops bills whose Balance is zero.
        /// </summary>
        public DataSet GetPracticeScoreCardInsuranceBalanceDetails(DateTime dtDate, string strProviderIds, string strServiceFacilityIds, string strBalanceName)
        {            
            // Runs before the three refresh calls and before the query, with a start of 1900-01-01
            // and the report date as the end; the refresh calls that follow run in this fixed
            // order.
            this.UpdateZInsuranceActivityDetail(1, new DateTime(1900, 1, 1), dtDate, 0);

            this.RefreshInsuranceActivityDetail();
            this.RefreshInsuranceDebtors();
            // Of the three refresh calls only this one takes the report date; the query below
            // reads tInsuranceActivityDetail and tInsuranceActivityDetailBills.
            this.RefreshInsuranceActivityDetailBills(dtDate);

            // SumCharges totals the bill's non-quote charge lines with its own subquery, so the
            // joined activity rows don't multiply it. SumPayments turns negative Payment amounts
            // positive (-50 gives 50). SumRefunds turns positive Payment amounts negative (20
            // gives -20). Adjustments adds units*amount from adjustments on non-deleted insurance
            // payments, plus each charge line's largest discount (MAX per charge line, so a charge
            // paid in several rows counts once), plus write-offs with their sign flipped. Example:
            // 2*15=30, discounts 5 and 3 give 8, write-off -10 gives 10, so 48. ROUND(BalanceDue)
            // drops bills under half a unit, such as 0.40.
            string strSql = @"
                SELECT
                    PatientBills.PatientBillId AS PatientBillId,
                    PatientBills.BillDate AS BillDate,
                    PatientBills.BillName AS BillName,
                    CONCAT(Patients.LastName,', ',Patients.FirstName) AS PatientName,
                    Patients.DOB AS PatientDOB,
                    IFNULL(Providers.Provider, '') AS Provider,
                    IFNULL(ServiceFacilities.Name, '') AS Facility,

                    (
                        SELECT 
                            IFNULL(SUM(Items.TotalPrice), 0) AS Total 
                        FROM 
                            PatientChargeDetail AS Items 
                        WHERE 
                            Items.PatientBillQuoteId = PatientBills.PatientBillId AND 
                            Items.BillQuoteFlag = 0 
                        GROUP BY 
                            Items.PatientBillQuoteId 
                    ) AS SumCharges,

                    SUM(IF(vInsuranceActivityDetail.DetailType = 'Payment' AND vInsuranceActivityDetail.Amount < 0, vInsuranceActivityDetail.Amount * -1, 0) ) AS SumPayments,

                    IFNULL(
                    (
                        IFNULL(
                        (
                            SELECT 
                                IFNULL( SUM((pbpda.units * pbpda.amount)), 0) AS Total 
                            FROM PatientBillPaymentDetailAdjustments AS pbpda 
                                INNER JOIN PatientBillPayments ON (PatientBillPayments.PatientBillPaymentId = pbpda.PatientBillPaymentId) 
                            WHERE 
                                PatientBillPayments.PatientBillId = PatientBills.PatientBillId AND 
                                PatientBillPayments.DeletedUserId = 0 AND 
                                PatientBillPayments.InsurancePayment = 1 
                            GROUP BY 
                                PatientBillPayments.PatientBillId
                        ), 0)

                        +

                        IFNULL(
                        (
                            SELECT SUM(ItemInsuranceDiscount) AS InvoiceInsuranceDiscount FROM 
                            (
                                SELECT
                                    pbp.PatientBillId AS PatientBillId,
                                    IFNULL(MAX(pbpd.Discount), 0) AS ItemInsuranceDiscount
                                FROM
                                    PatientBillPaymentDetail AS pbpd
                                    INNER JOIN PatientBillPayments AS pbp ON (pbp.PatientBillPaymentId = pbpd.PatientBillPaymentId)
                                    INNER JOIN PatientChargeDetail AS pcd ON (pcd.PatientChargeDetailId = pbpd.PatientChargeDetailId)
                                WHERE 
                                    pbp.DeletedUserId = 0 AND 
                                    pcd.BillQuoteFlag = 0 
                                GROUP BY pbpd.PatientChargeDetailId 
                            ) AS Total 
                            WHERE
                                PatientBillId = PatientBills.PatientBillId
                            GROUP BY 
                                PatientBillId
                        ), 0)

                    ) + SUM(IF(vInsuranceActivityDetail.DetailType = 'Patient Write-Off' OR vInsuranceActivityDetail.DetailType = 'Insurance Write-Off', vInsuranceActivityDetail.Amount * -1, 0) ), 0) AS Adjustments,

                    SUM(IF(vInsuranceActivityDetail.DetailType = 'Payment' AND vInsuranceActivityDetail.Amount > 0, vInsuranceActivityDetail.Amount * -1, 0) ) AS SumRefunds,
                    ?Balance

                FROM PatientBills
                    LEFT JOIN Providers ON (PatientBills.ProviderId = Providers.ProviderId)
                    LEFT JOIN ServiceFacilities ON (PatientBills.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN vPatientBillInsuranceDiags2 ON (PatientChargeDetail.PatientChargeDetailId = vpatientbillinsurancediags2.PatientChargeDetailId)
                    INNER JOIN tInsuranceActivityDetail AS vInsuranceActivityDetail ON (PatientChargeDetail.PatientChargeDetailId = vInsuranceActivityDetail.PatientChargeDetailId)

                WHERE 0=0 
                    AND IFNULL(vInsuranceActivityDetail.Amount, 0) != 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType IN (4,5)
                    AND vInsuranceActivityDetail.ModifiesBalance = 1
                    AND DATE(vInsuranceActivityDetail.DetailDate) <= DATE(?dtDate)
                    AND PatientBills.PatientBillId IN (SELECT patientbillid FROM tInsuranceActivityDetailBills) AND (ROUND(PatientBills.BalanceDue)!=0)

                GROUP BY PatientBills.PatientBillId
                HAVING Balance != 0
                ";            

            // An empty string means no provider filter. A null string throws on Length, so callers
            // must pass an empty string rather than null.
            if(strProviderIds.Length > 0)
            {
                // Providers is LEFT JOINed, but this WHERE condition drops bills that have no
                // provider once the filter is on. The list goes through SanitizeIdList before it
                // is joined into the SQL text.
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + SanitizeIdList(strProviderIds) + ")");
            }

            // Runs after the provider filter and inserts its clause right after the marker. With
            // both filters the text reads "WHERE 0=0 AND ServiceFacilities... AND Providers... AND
            // ..." and the original conditions follow.
            if (strServiceFacilityIds.Length > 0)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + SanitizeIdList(strServiceFacilityIds) + ")");
            }
            
            // Fills the ?Balance placeholder with one SUM over the activity amounts. The date
            // windows are inclusive, counted back from the report date D. For example, 31_60
            // covers D-60 through D-31, and 0_30 covers D-30 through D, so the windows don't
            // overlap. 120_Greater takes only dates strictly before D-120, so the day D-120 itself
            // falls in 91_120.
            switch(strBalanceName)
            {
                // The Patient buckets count only activity rows with Insurance = 0.
                case "PatientBalance_0_30":
                    strSql = strSql.Replace("?Balance", "IFNULL(SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0) AS Balance");
                    break;

                case "PatientBalance_31_60":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 31 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "PatientBalance_61_90":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 61 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "PatientBalance_91_120":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 91 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "PatientBalance_120_Greater":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY) AND vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                // Has no date window; the WHERE clause already limits every row to dates on or
                // before the report date, so this gives the whole patient share at that date.
                case "PatientBalanceDue":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(vInsuranceActivityDetail.Insurance = 0, vInsuranceActivityDetail.Amount, 0)), 0) AS Balance");
                    break;

                // The Insurance buckets mirror the patient ones but count only rows with Insurance
                // = 1.
                case "InsuranceBalance_0_30":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "InsuranceBalance_31_60":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 31 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "InsuranceBalance_61_90":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 61 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "InsuranceBalance_91_120":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 91 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "InsuranceBalance_120_Greater":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY) AND vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "InsuranceBalanceDue":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(vInsuranceActivityDetail.Insurance = 1, vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                // The plain Balance buckets use the same windows but no Insurance condition, so
                // each one equals the patient and insurance buckets for that window added
                // together.
                case "Balance_0_30":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 30 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL 0 DAY), vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "Balance_31_60":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 60 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 31 DAY), vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "Balance_61_90":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 90 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 61 DAY), vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "Balance_91_120":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) BETWEEN DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY) AND DATE_ADD(DATE(?dtDate), INTERVAL - 91 DAY), vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                case "Balance_120_Greater":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(IF(DATE(vInsuranceActivityDetail.DetailDate) < DATE_ADD(DATE(?dtDate), INTERVAL - 120 DAY), vInsuranceActivityDetail.Amount, 0)), 0 ) AS Balance");
                    break;

                // Sums every amount that passed the WHERE clause, patient and insurance alike.
                case "BalanceDue":
                    strSql = strSql.Replace("?Balance", "IFNULL( SUM(vInsuranceActivityDetail.Amount), 0 ) AS Balance");
                    break;
            }

            // The single ?dtDate value is bound to every place it appears: the WHERE date limit
            // and any date window spliced in above.
            Dictionary<string, Object> parameters = new Dictionary<string, object>{ { "?dtDate", dtDate } };
            return base.Client.GetDataSet(strSql, parameters, this.nCommandTimeout);
        }

        /// <summary>
        /// Returns one row per non-quote charge line (BillQuoteFlag = 0) on bills of invoice type 4
        /// or 5 whose bill date falls from dtStart to dtEnd. DATE() drops the time part, so both
        /// end days count in full.
        /// </summary>
        public DataSet GetPracticeScoreCardInsuranceChargeDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
        {
            // StartDate treats years up to 1900 as empty. With no start date it returns NULL. With
            // a start date and an empty end date it gives one "MM/DD/YYYY" date. With both dates
            // it gives "start-end". CptCpde takes ProcCode when it is not empty; otherwise it uses
            // the procedure's CptCode, but only for charges of the Procedure type, and an empty
            // string for any other type. The alias is spelled CptCpde in both SELECT and ORDER BY,
            // so a rename must change both.
            string strSql = @"
                SELECT
                    PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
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
                    PatientChargeDetail.TotalPrice AS Charge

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

                ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, 
                    PatientChargeDetail.StartDate, PatientChargeDetail.EndDate, CptCpde, Description, Charge
                ";

            // Same provider filter as the balance report: an empty string skips it, and bills with
            // no provider drop out when it is on.
            if (strProviderIds.Length > 0)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + SanitizeIdList(strProviderIds) + ")");
            }

            if (strServiceFacilityIds.Length > 0)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + SanitizeIdList(strServiceFacilityIds) + ")");
            }

            // Without patient rows, only patients who have a PatientInsurance row are kept.
            if(!bIncludePatient)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId IN (SELECT PatientId FROM PatientInsurance)");
            }

            // Without insurance rows, only patients with no PatientInsurance row are kept. If both
            // flags are false, both clauses apply together and no row can match. The test is per
            // patient, not per charge line.
            if (!bIncludeInsurance)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Patients.PatientId NOT IN (SELECT PatientId FROM PatientInsurance)");
            }

            // ?ChargeTypeId is the Procedure charge type, which the CptCpde column compares
            // against when ProcCode is empty.
            Dictionary<string, Object> parameters = new Dictionary<string, object>{ { "?ChargeTypeId", Reports.ChargeTypes.Procedure }, { "?dtStart", dtStart }, { "?dtEnd", dtEnd } };
            return base.Client.GetDataSet(strSql, parameters, this.nCommandTimeout);
        }

        /// <summary>
        /// Returns one row per non-deleted payment whose payment date falls from dtStart to dtEnd,
        /// inclusive by date, on non-voided bills of invoice type 4 or 5.
        /// </summary>
        public DataSet GetPracticeScoreCardInsurancePaymentDetails(DateTime dtStart, DateTime dtEnd, string strProviderIds, string strServiceFacilityIds, bool bIncludePatient, bool bIncludeInsurance)
        {
            // Refunds and write-offs are left out three ways: by their flag, by the payment type
            // label, and by the payment method label. The labels are wrapped in IFNULL because a
            // payment with no type or method would otherwise compare NULL != 'refund', which gives
            // NULL and would drop the row.
            string strSql = @"
                SELECT
                    PatientBillPayments.PatientBillPaymentId,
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
                    IFNULL(PatientBillPayments.Comments,'') AS PaymentComments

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
                    AND IFNULL(PaymentTypes.Label,'') != 'refund' 
                    AND IFNULL(PaymentMethods.Label,'') != 'refund' 
                    AND PatientBillPayments.WriteOff = 0 
                    AND IFNULL(PaymentTypes.Label,'') != 'write-off' 
                    AND IFNULL(PaymentMethods.Label,'') != 'write-off'
                    AND DATE(PatientBillPayments.PaymentDate) >= DATE(?dtStart) AND DATE(PatientBillPayments.PaymentDate) <= DATE(?dtEnd)

                ORDER BY BillDate, PatientBillId, PatientName, PatientDOB, BillName, Provider, Facility, 
                    PaymentDate, PaymentType, PaymentMethod, PaymentAmount, PaymentComments
                ";

            // Provider and facility filters work as in the other two methods and stack in front of
            // the fixed conditions.
            if (strProviderIds.Length > 0)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND Providers.ProviderId IN (" + SanitizeIdList(strProviderIds) + ")");
            }

            if (strServiceFacilityIds.Length > 0)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND ServiceFacilities.ServiceFacilityId IN (" + SanitizeIdList(strServiceFacilityIds) + ")");
            }

            // This test is per payment, not per patient as in the charge report. Leaving out
            // patient rows keeps only payments flagged InsurancePayment = 1.
            if(!bIncludePatient)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBillPayments.InsurancePayment = 1");
            }

            // Leaving out insurance rows keeps only payments with InsurancePayment = 0. With both
            // flags false, the two clauses contradict each other and the result is empty.
            if(!bIncludeInsurance)
            {
                strSql = strSql.Replace("WHERE 0=0", "WHERE 0=0 AND PatientBillPayments.InsurancePayment = 0");
            }

            // Binds both ends of the date range; no charge type is needed because this query has
            // no ?ChargeTypeId placeholder.
            Dictionary<string, Object> parameters = new Dictionary<string, object>{ { "?dtStart", dtStart }, { "?dtEnd", dtEnd } };
            return base.Client.GetDataSet(strSql, parameters, this.nCommandTimeout);
        }
    }
}
