/*
 * Maintains a link table that records, for a charge detail line, which patient discounts must not
 * be applied to it. Rows are pairs of PatientChargeDetailId and PatientDiscountId, each with its
 * own Id. The methods insert pairs, copy a pair onto new ids, test whether a pair exists, and
 * delete pairs by row ids, by charge line, by a bill's discounts, or by sibling lines of a bill.
 * Every method runs one or more parameterised statements through the shared Client, and no method
 * keeps state between calls.
 */
namespace JaltaLio.DataAccess.Database {
    using JaltaLio.DataAccess;
    using JaltaLio.DataAccess.Database.Common;
    using System.Collections.Generic;
    using System.Data;
    
    
    /// <summary>
    /// Each method is independent. Callers that replace a line's skip list are expected to delete
    /// the old pairs before inserting new ones, because Insert itself never removes anything.
    /// </summary>
    public class PatientChargeDetailSkipPatientDiscounts : DataAccessObject, IPatientChargeDetailSkipPatientDiscounts {
        
        /// <summary>
        /// Returns the Id of one matching pair. LIMIT 1 picks a single row if duplicates exist.
        /// </summary>
        public int GetId(int nPatientChargeDetailId, int nPatientDiscountId) {
			string sql = @"SELECT Id FROM PatientChargeDetailSkipPatientDiscounts WHERE PatientChargeDetailId = ?PatientChargeDetailId AND PatientDiscountId = ?PatientDiscountId LIMIT 1";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?PatientDiscountId", nPatientDiscountId }
            };
			return Client.GetValue<int>(sql, dict);
		}
        
        public System.Data.DataTable GetByPatientChargeDetailId(int nPatientChargeDetailId) {
			string sql = @"SELECT * FROM PatientChargeDetailSkipPatientDiscounts WHERE PatientChargeDetailId = ?PatientChargeDetailId";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
			return Client.GetDataTable(sql, dict);
		}
        
        /// <summary>
        /// Inserts one pair per list entry, each as a separate statement through Client's accessor
        /// rather than through this instance directly. An empty list inserts nothing. Repeated ids
        /// in the list produce repeated insert calls.
        /// </summary>
        public void Insert(int nPatientChargeDetailId, List<int> lstPatientDiscountsIdsToSkip) {
			foreach (var nPatientDiscountId in lstPatientDiscountsIdsToSkip) {
				Client.PatientChargeDetailSkipPatientDiscounts.Insert(nPatientChargeDetailId, nPatientDiscountId);
			}
		}
        
        /// <summary>
        /// Returns whatever Client.Execute reports for the single-row insert.
        /// </summary>
        public int Insert(int nPatientChargeDetailId, int nPatientDiscountId) {
			string sql = @"INSERT INTO PatientChargeDetailSkipPatientDiscounts (PatientChargeDetailId, PatientDiscountId) VALUES (?PatientChargeDetailId, ?PatientDiscountId);";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?PatientDiscountId", nPatientDiscountId }
            };
			return Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// The list is bound under the double-question-mark key so that it fills the IN(...) list
        /// as a whole.
        /// </summary>
        public void DeleteByIds(List<int> lstIds) {
			string sql = @"DELETE FROM PatientChargeDetailSkipPatientDiscounts WHERE Id IN(??Ids)";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "??Ids", lstIds }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// Removes skip pairs from the other lines of the same bill or quote and charge type. The
        /// line passed in is spared, as are user-entered lines and lines already tied to a payment
        /// (PatientBillPaymentId must be 0).
        /// </summary>
        public void Delete(int nBillQuoteFlag, int nPatientBillQuoteId, int nChargeTypeId, int nPatientChargeDetailId) {
			string sql = @"DELETE FROM PatientChargeDetailSkipPatientDiscounts
                            WHERE PatientChargeDetailId IN 
                                (SELECT PatientChargeDetailId FROM patientchargedetail 
                                WHERE billquoteflag = ?billquoteflag 
                                    AND patientbillquoteid = ?patientbillquoteid
                                    AND chargetypeid = ?chargetypeid 
                                    AND patientchargedetailid != ?patientchargedetailid
                                    AND NOT UserEntry
                                    AND PatientBillPaymentId = 0);";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?billquoteflag", nBillQuoteFlag },
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?chargetypeid", nChargeTypeId },
                { "?patientchargedetailid", nPatientChargeDetailId }
            };
			Client.Execute(sql, dict);
		}
        
        public void DeleteByPatientChargeDetailId(int nPatientChargeDetailId) {
			string sql = @"DELETE FROM PatientChargeDetailSkipPatientDiscounts WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// The match is made through the discount's bill, not the charge line's bill. Every pair
        /// whose discount belongs to the given bill or quote is removed, whichever line it points
        /// to.
        /// </summary>
        public void DeleteByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag) {
			string sql = @"DELETE FROM PatientChargeDetailSkipPatientDiscounts WHERE PatientDiscountId IN (SELECT PatientDiscountId FROM PatientDiscounts WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag);";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// INSERT ... SELECT creates the new pair only if the old pair exists, so copying a pair
        /// that was never skipped does nothing. If the old pair appears twice, two new rows are
        /// written.
        /// </summary>
        public void Copy(int nOldPatientChargeDetailId, int nOldPatientDiscountId, int nNewPatientChargeDetailId, int nNewPatientDiscountId) {
			string sql = @"INSERT INTO PatientChargeDetailSkipPatientDiscounts (PatientChargeDetailId, PatientDiscountId)
                                SELECT ?NewPatientChargeDetailId, ?NewPatientDiscountId FROM PatientChargeDetailSkipPatientDiscounts 
                                    WHERE PatientChargeDetailId = ?OldPatientChargeDetailId AND PatientDiscountId = ?OldPatientDiscountId;";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?NewPatientChargeDetailId", nNewPatientChargeDetailId },
                { "?NewPatientDiscountId", nNewPatientDiscountId },
                { "?OldPatientChargeDetailId", nOldPatientChargeDetailId },
                { "?OldPatientDiscountId", nOldPatientDiscountId }
            };
			Client.Execute(sql, dict);
		}
        
        /// <summary>
        /// Any positive Id counts as skipped. The same query without LIMIT is answered with the
        /// single value Client returns.
        /// </summary>
        public bool IsSkipped(int nPatientChargeDetailId, int nPatientDiscountId) {
			string sql = @"SELECT Id FROM PatientChargeDetailSkipPatientDiscounts WHERE PatientChargeDetailId = ?PatientChargeDetailId AND PatientDiscountId = ?PatientDiscountId";
			Dictionary<string, object> dict = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId },
                { "?PatientDiscountId", nPatientDiscountId }
            };
			if ((Client.GetValue<int>(sql, dict) > 0)) {
				return true;
			}
			return false;
		}
    }
}
