/*
 * Reads charge lines of a patient bill for a report that needs amounts, seller, provider and
 * received status, and checks whether a bill or quote holds any prepaid sales package item. Each
 * method builds parameterised SQL with a dictionary whose keys match the ?name placeholders in the
 * text, then hands both to the shared Client. The two methods share no state and may be called in
 * any order.
 */
namespace JaltaLio.DataAccess.Database {
    using JaltaLio.DataAccess;
    using JaltaLio.DataAccess.Database.Common;
    using System.Collections.Generic;
    using System.Data;
    
    
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail {
        
        /// <summary>
        /// Returns one row per PatientChargeDetail line of the given bill and charge type. The
        /// bill/quote flag is fixed to BillQuoteFlags.Bill, so quotes are never returned here.
        /// </summary>
        public System.Data.DataTable GetItemsForCoverWell(int nPatientBillQuoteId, int chargeType) {
			// When the line is tied to a payment (PatientBillPaymentId > 0) or is a refund trade,
			// the amounts are rebuilt from TotalAmount. For TotalAmount 110, TaxAmount 10 and
			// TotalDiscount 5, ChargeAmt = 110 - 10 + 5 = 105 and NetAmt = 100. Otherwise
			// ChargeAmt is TotalPrice and NetAmt is TotalAmount as stored. Seller comes from the
			// bill's seller when the line has SellerUserId 0, and from the line's own seller
			// otherwise. MySQL CONCAT yields NULL if either name part is NULL. Received is 'Y'
			// only when ReceivedDate falls after year 1900.
			string sql = @"
                        SELECT 
	                        PatientChargeDetail.ProcedureProductid,
                            PatientChargeDetail.Description AS ProcedureProductName,
                            PatientChargeDetail.Quantity,
                            IF(PatientChargeDetail.PatientBillPaymentId > 0 OR IFNULL(PatientChargeDetail.RefundTrade, 0) = 1, PatientChargeDetail.TotalAmount - PatientChargeDetail.TaxAmount + PatientChargeDetail.TotalDiscount, PatientChargeDetail.TotalPrice) AS ChargeAmt,
	                        PatientChargeDetail.Totaldiscount AS DiscountAmt,
                            IF(PatientChargeDetail.PatientBillPaymentId > 0 OR IFNULL(PatientChargeDetail.RefundTrade, 0) = 1, PatientChargeDetail.TotalAmount - PatientChargeDetail.TaxAmount, PatientChargeDetail.TotalAmount) AS NetAmt,
                            PatientChargeDetail.Taxamount AS TaxAmt,
                            IF(PatientChargeDetail.SellerUserId = 0, CONCAT(PBSeller.FirstName, ' ', PBSeller.LastName), CONCAT(PCDSeller.FirstName, ' ', PCDSeller.LastName)) AS Seller,
                            IFNULL(Providers.provider, '') AS Provider,
                            IF(YEAR(PatientChargeDetail.ReceivedDate) > 1900, 'Y', 'N') AS Received,
                            PatientChargeDetail.ReceivedDate AS ReceivedDate
                        FROM PatientChargeDetail
                        LEFT JOIN Users AS PCDSeller ON PCDSeller.UserId = PatientChargeDetail.SellerUserId
                        LEFT JOIN PatientBills ON PatientBills.PatientBillId = PatientChargeDetail.Patientbillquoteid
                        LEFT JOIN Users AS PBSeller ON PBSeller.UserId = PatientBills.SellerId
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
                        WHERE PatientChargeDetail.BillQuoteFlag = ?BillQuoteFlag
                          AND PatientChargeDetail.Patientbillquoteid = ?patientbillid
                          AND PatientChargeDetail.ChargeTypeId = ?Chargetypeid";
			// Every placeholder in the SQL must have a key here with the same spelling, including
			// the leading '?'.
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?patientbillid", nPatientBillQuoteId },
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?Chargetypeid", chargeType }
            };
			// The result set is passed back unchanged, with no row filtering or post-processing in
			// C#.
			System.Data.DataTable dt = Client.GetDataTable(sql, dict);
			return dt;
		}
        
        /// <summary>
        /// Returns true when at least one charge line on the given bill or quote belongs to a sales
        /// package whose type is 1 (Prepaid). Unlike GetItemsForCoverWell, the caller chooses the
        /// bill/quote flag.
        /// </summary>
        public bool HasSalesPackagePrepaidPackageType(int nPatientBillQuoteId, int nBillQuoteFlag) {
			// Because the WHERE fixes a single Patientbillquoteid, the GROUP BY produces at most
			// one row. That row's COUNT equals the number of matching lines.
			string sql = @"
                SELECT COUNT(1)
                FROM PatientChargeDetail pcd
                INNER JOIN SalesPackagesTypes sp
                ON pcd.SalesPackageId = sp.SalesPackagesId
                WHERE 1=1
                AND pcd.Patientbillquoteid = ?billid
                AND	  pcd.billquoteflag = ?billquoteflag
                AND   sp.TYPE = 1 /*Prepaid*/
                GROUP BY Patientbillquoteid";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?billid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
			// Any count above zero, such as 3 prepaid lines, gives true.
			bool bResult = (Client.GetValue<int>(sql, dict) > 0);
			return bResult;
		}
    }
}
