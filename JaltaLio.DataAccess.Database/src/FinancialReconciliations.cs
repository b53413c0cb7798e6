/*
 * Produces the four tables of a financial reconciliation for one date range: payments collected by
 * payment method, fees and tax by procedure category, fees and tax by product category, and fees
 * and tax by charge type with a grand total. Each query method starts from fixed SQL and splices
 * in optional facility and user conditions by rewriting its WHERE keyword. It also widens the end
 * date by one day and runs the query through Client.GetDataTable. GetForListViews calls all four
 * with the same arguments and gathers the results in one DataSet. Every query counts only locked,
 * non-voided, non-deleted bills of non-deleted patients and leaves out invoice types 4 and 5.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class FinancialReconciliations : DataAccessObject, IFinancialReconciliations, IDataAccessObject
    {
        /// <summary>
        /// Sums payments, not charges, and filters on PaymentDate rather than BillDate, so its
        /// range can cover different bills than the three charge queries. Payments whose method has
        /// no PaymentMethods row fall into one group reported with id 0 and an empty label.
        /// </summary>
        public DataTable GetPaymentsAmountCollected(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            string sCommand = @"
                SELECT 
                    IFNULL(PaymentMethods.PaymentMethodId, 0) AS PaymentMethodId,
                    IFNULL(PaymentMethods.Label, '') AS Label,
                    SUM(PatientBillPayments.Amount) AS AmountCollected
                FROM PatientBillPayments
                    INNER JOIN PatientBills ON (PatientBillPayments.PatientBillId = PatientBills.PatientBillId)
                    INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId AND Patients.DeletedUserId = 0)
                    LEFT JOIN Providers ON (PatientBills.ProviderId = Providers.ProviderId)
                    LEFT JOIN ServiceFacilities ON (PatientBills.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                    LEFT JOIN PaymentTypes ON (PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId)
                    LEFT JOIN PaymentMethods ON (PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId)
                WHERE PatientBillPayments.DeletedUserId = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Voided = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType NOT IN (4,5)
                    AND PatientBillPayments.PaymentDate >= ?dtFrom AND PatientBillPayments.PaymentDate < ?dtTo
                GROUP BY PaymentMethods.PaymentMethodId
                ORDER BY PaymentMethods.Label
                ";

            //Filters
            if (nFacilityId > 0)
            {
                // string.Replace changes every "WHERE" in the text, so the query must hold that
                // word exactly once. The new condition goes first and the original conditions
                // follow its AND. This filters by the bill's income facility, while the charge
                // queries filter by the charge line's location.
                sCommand = sCommand.Replace("WHERE", "WHERE PatientBills.IncomeFacilityId = ?nFacilityId AND");
            }

            if (nUserId > 0)
            {
                // Runs after the facility replace, so with both filters the text reads "WHERE
                // PatientBillPayments.UserId = ?nUserId AND PatientBills.IncomeFacilityId =
                // ?nFacilityId AND ...".
                sCommand = sCommand.Replace("WHERE", "WHERE PatientBillPayments.UserId = ?nUserId AND");
            }

            // Adding a day and comparing with < makes dtTo inclusive: a dtTo at midnight of the
            // last day becomes midnight of the next day, so the whole last day counts. Both filter
            // parameters are always sent, though they appear in the SQL only when above zero.
            var args = new Dictionary<string, object>
            {
                { "?dtFrom", dtFrom },
                { "?dtTo", dtTo.AddDays(1) },
                { "?nFacilityId", nFacilityId },
                { "?nUserId", nUserId }
            };

            return Client.GetDataTable(sCommand, args);
        }

        public DataTable GetProcedureCategories(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            // Totals procedure charge lines (ChargeTypeId 5, which GetTotals labels 'Procedure')
            // by category, with uncategorised lines grouped under an empty name. TotalFees uses
            // TotalAmount alone when a line is negative or has a nonzero PatientBillPaymentId or
            // PatientBillPaymentIdDetail, and is not forfeited; otherwise it adds the tax. So a
            // 100.00 line with 8.00 tax counts 108.00, and an unforfeited -20.00 line counts
            // -20.00. Each line is rounded to two places before summing, and HAVING drops
            // categories that net to zero.
            string sCommand = @"
                SELECT
                    IF(PatientBills.InvoiceType IN(4,5), 'Insurance', IFNULL(ProcedureCategories.Name, '')) AS ProcedureCategoryName,
                    SUM(ROUND(PatientChargeDetail.TaxAmount, 2)) AS TotalTax,
                    SUM(ROUND(IF((PatientChargeDetail.TotalAmount < 0 OR PatientChargeDetail.PatientBillPaymentId != 0 OR PatientChargeDetail.PatientBillPaymentIdDetail != 0) AND IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0, PatientChargeDetail.TotalAmount, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount), 2)) AS TotalFees
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN vPatientChargeDetailLocations ON(vPatientChargeDetailLocations.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = vPatientChargeDetailLocations.FacilityId)
                    LEFT JOIN Procedures ON(PatientChargeDetail.ProcedureProductId = Procedures.ProcedureId)
                    LEFT JOIN ProcedureCategories ON(ProcedureCategories.ProcedureCategoryId = Procedures.ProcedureCategoryId)
                WHERE Patients.DeletedUserId = 0
                    AND PatientBills.BillDate >= ?dtFrom AND PatientBills.BillDate < ?dtTo
                    AND PatientBills.Voided = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType NOT IN (4,5)
                    AND PatientChargeDetail.ChargeTypeId = 5
                GROUP BY ProcedureCategoryName
                HAVING TotalFees != 0
                ORDER BY ProcedureCategoryName;
                ";

            //Filters
            if (nFacilityId > 0)
            {
                // Filters on the charge line's location through vPatientChargeDetailLocations.
                // That view is inner-joined, so lines without a location row are excluded whether
                // or not this filter applies.
                sCommand = sCommand.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId = ?nFacilityId AND");
            }

            if (nUserId > 0)
            {
                // Matches SellerUserId on the charge line, whereas the payments query matches the
                // payment's UserId.
                sCommand = sCommand.Replace("WHERE", "WHERE PatientChargeDetail.SellerUserId = ?nUserId AND");
            }

            var args = new Dictionary<string, object>
            {
                { "?dtFrom", dtFrom },
                { "?dtTo", dtTo.AddDays(1) },
                { "?nFacilityId", nFacilityId },
                { "?nUserId", nUserId }
            };
            return Client.GetDataTable(sCommand, args);
        }

        /// <summary>
        /// Has the same shape as GetProcedureCategories for ChargeTypeId 6, joining Products
        /// instead of Procedures. It also drops InvoiceType 3, the bills whose type 6 lines
        /// GetTotals reports as 'Gift Card', so gift cards stay out of the product categories.
        /// </summary>
        public DataTable GetProductCategories(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            string sCommand = @"
                SELECT
                    IFNULL(ProductCategories.Name, '') AS ProductCategoryName,
                    SUM(ROUND(PatientChargeDetail.TaxAmount, 2)) AS TotalTax,
                    SUM(ROUND(IF((PatientChargeDetail.TotalAmount < 0 OR PatientChargeDetail.PatientBillPaymentId != 0 OR PatientChargeDetail.PatientBillPaymentIdDetail != 0) AND IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0, PatientChargeDetail.TotalAmount, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount), 2)) AS TotalFees
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN vPatientChargeDetailLocations ON(vPatientChargeDetailLocations.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = vPatientChargeDetailLocations.FacilityId)
                    LEFT JOIN Products ON(PatientChargeDetail.ProcedureProductId = Products.ProductId)
                    LEFT JOIN ProductCategories ON(ProductCategories.ProductCategoryId = Products.ProductCategoryId)
                WHERE Patients.DeletedUserId = 0
                    AND PatientBills.BillDate >= ?dtFrom AND PatientBills.BillDate < ?dtTo
                    AND PatientBills.Voided = 0
                    AND patientbills.DeletedUserId = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType != 3
                    AND PatientBills.InvoiceType NOT IN (4,5)
                    AND PatientChargeDetail.ChargeTypeId = 6
                GROUP BY ProductCategoryName
                HAVING TotalFees != 0
                ORDER BY ProductCategoryName;
                ";

            //Filters
            if (nFacilityId > 0)
            {
                sCommand = sCommand.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId = ?nFacilityId AND");
            }

            if (nUserId > 0)
            {
                sCommand = sCommand.Replace("WHERE", "WHERE PatientChargeDetail.SellerUserId = ?nUserId AND");
            }

            var args = new Dictionary<string, object>
            {
                { "?dtFrom", dtFrom },
                { "?dtTo", dtTo.AddDays(1) },
                { "?nFacilityId", nFacilityId },
                { "?nUserId", nUserId }
            };
            return Client.GetDataTable(sCommand, args);
        }

        /// <summary>
        /// Groups charge lines by a label taken from ChargeTypeId, with type 6 split into Product
        /// and Gift Card by InvoiceType. Charge types not in the CASE get a NULL label and group
        /// together. WITH ROLLUP appends a grand-total row whose ChargeType is also NULL, so a NULL
        /// label can mean either. HAVING then drops any group, including the total, whose fees net
        /// to zero.
        /// </summary>
        public DataTable GetTotals(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            string sCommand = @"
                SELECT
                    CASE
                      WHEN PatientChargeDetail.ChargeTypeId = 5 THEN 'Procedure'
                      WHEN PatientChargeDetail.ChargeTypeId = 6 AND PatientBills.InvoiceType != 3 THEN 'Product'
                      WHEN PatientChargeDetail.ChargeTypeId = 6 AND PatientBills.InvoiceType = 3 THEN 'Gift Card'
                      WHEN PatientChargeDetail.ChargeTypeId = 7 THEN 'OR Fee'
                      WHEN PatientChargeDetail.ChargeTypeId = 8 THEN 'Anesthesia'
                      WHEN PatientChargeDetail.ChargeTypeId = 9 THEN 'Recovery'
                      WHEN PatientChargeDetail.ChargeTypeId = 11 THEN 'Assistant'
                      WHEN PatientChargeDetail.ChargeTypeId = 40 THEN 'Membership'
                    END AS ChargeType,
                    SUM(ROUND(PatientChargeDetail.TaxAmount, 2)) AS TotalTax,
                    SUM(ROUND(IF((PatientChargeDetail.TotalAmount < 0 OR PatientChargeDetail.PatientBillPaymentId != 0 OR PatientChargeDetail.PatientBillPaymentIdDetail != 0) AND IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0, PatientChargeDetail.TotalAmount, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount), 2)) AS TotalFees
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                    INNER JOIN vPatientChargeDetailLocations ON(vPatientChargeDetailLocations.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = vPatientChargeDetailLocations.FacilityId)
                WHERE Patients.DeletedUserId = 0
                    AND PatientBills.BillDate >= ?dtFrom AND PatientBills.BillDate < ?dtTo
                    AND PatientBills.Voided = 0
                    AND PatientBills.DeletedUserId = 0
                    AND PatientBills.Locked = 1
                    AND PatientBills.InvoiceType NOT IN (4,5)
                GROUP BY ChargeType
                WITH ROLLUP
                HAVING TotalFees != 0;
                ";

            //Filters
            if (nFacilityId > 0)
            {
                sCommand = sCommand.Replace("WHERE", "WHERE ServiceFacilities.ServiceFacilityId = ?nFacilityId AND");
            }

            if (nUserId > 0)
            {
                sCommand = sCommand.Replace("WHERE", "WHERE PatientChargeDetail.SellerUserId = ?nUserId AND");
            }

            var args = new Dictionary<string, object>
            {
                { "?dtFrom", dtFrom },
                { "?dtTo", dtTo.AddDays(1) },
                { "?nFacilityId", nFacilityId },
                { "?nUserId", nUserId }
            };
            return Client.GetDataTable(sCommand, args);
        }

        /// <summary>
        /// Runs the four queries one after another with identical arguments, so every table
        /// reflects the same range and filters; each is added under the name given here.
        /// </summary>
        public DataSet GetForListViews(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            DataSet dsResults = new DataSet();

            dsResults.AddDataTables(GetPaymentsAmountCollected(dtFrom, dtTo, nFacilityId, nUserId), "PaymentsAmountCollected");
            dsResults.AddDataTables(GetProcedureCategories(dtFrom, dtTo, nFacilityId, nUserId), "ProcedureCategories");
            dsResults.AddDataTables(GetProductCategories(dtFrom, dtTo, nFacilityId, nUserId), "ProductCategories");
            dsResults.AddDataTables(GetTotals(dtFrom, dtTo, nFacilityId, nUserId), "Totals");
            return dsResults;
        }
    }
}
