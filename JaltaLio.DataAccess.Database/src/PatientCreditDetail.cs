/*
 * Records patient credit amounts in PatientCreditDetail, each row tied to a bill (PatientBillId),
 * a payment (PatientBillPaymentId, 0 when there is none) and the bill the credit was applied to
 * (PatientBillIdApplied). Rows are only marked deleted: DeletedUserId and DeletedDate are stamped
 * with the logged-in user and the time, and every read filters on DeletedUserId = 0. Sums by bill,
 * by patient and by applied bill give balances, and the list queries group the remaining positive
 * credit per bill. The overload that deletes by payment also asks Client.PatientBills to recompute
 * totals for each affected bill.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class PatientCreditDetail : DataAccessObject, IPatientCreditDetail
	{
        /// <summary>
        /// Stamps the row with Client.LoggedUserId and the database's NOW(). The value returned is
        /// whatever Client.Execute returns for the insert.
        /// </summary>
        public int Insert(int nPatientBillPaymentId, int nPatientBillId, double dCreditAmount, int nPatientBillIdApplied, int nPatientId)
		{
			string strSql = "INSERT INTO PatientCreditDetail(PatientBillPaymentId, PatientBillId, Amount, UserId, Date, PatientBillIdApplied, PatientId) VALUES(?PatientBillPaymentId, ?PatientBillId, ?Amount, ?UserId, NOW(), ?PatientBillIdApplied, ?PatientId)";

			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillPaymentId", nPatientBillPaymentId }, { "?PatientBillId", nPatientBillId }, { "?Amount", dCreditAmount }, { "?UserId", Client.LoggedUserId }, { "?PatientBillIdApplied", nPatientBillIdApplied }, { "?PatientId", nPatientId }
			};

			return Client.Execute(strSql, values);
		}

		/// <summary>
		/// Replaces the amount and resets Date to now; UserId keeps the value it had at insert.
		/// </summary>
		public void Update( int nPatientCreditDetailId, double dCreditAmount )
		{
			string strSql = "UPDATE PatientCreditDetail SET Amount = ?Amount, Date = NOW() WHERE PatientCreditDetailId = ?PatientCreditDetailId";

			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?Amount", dCreditAmount }, { "?PatientCreditDetailId", nPatientCreditDetailId }
			};
			Client.Execute(strSql, values);
		}

		/// <summary>
		/// Marks as deleted only this bill's rows with no payment (PatientBillPaymentId = 0), so
		/// payment-linked rows stay live.
		/// </summary>
		public void Delete( int nPatientBillId )
		{
			string strSql = "UPDATE PatientCreditDetail SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientBillId = ?patientbillid AND PatientBillPaymentId = 0";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?userid", Client.LoggedUserId }, { "?patientbillid", nPatientBillId }
			};
			Client.Execute(strSql, values);
		}

		/// <summary>
		/// Marks as deleted every live row applied to the given bill; the DeletedUserId = 0 filter
		/// leaves earlier deletion stamps unchanged.
		/// </summary>
		public void DeleteByPatientBillIdApplied( int nPatientBillId )
		{
			string strSql = "UPDATE PatientCreditDetail SET DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE PatientBillIdApplied = ?PatientBillId AND DeletedUserId = 0;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?DeletedUserId", Client.LoggedUserId }, { "?PatientBillId", nPatientBillId }
			};
			Client.Execute(strSql, values);
		}

		/// <summary>
		/// Order matters: the affected bill ids are read first, because once the rows are marked
		/// deleted, the query's DeletedUserId = 0 filter would no longer return them.
		/// </summary>
		public void DeleteByPatientBillPaymentId( int nPatientBillPaymentId, bool bAwardPointsForInsuranceInvoices )
		{
			DataSet ds = Client.PatientCreditDetail.GetPatientBillIdByPatientBillPaymentId(nPatientBillPaymentId);
			Client.PatientCreditDetail.DeleteByPatientBillPaymentId(nPatientBillPaymentId);

			// Each bill gets its total paid recomputed through Client.PatientBills after its
			// credit rows are marked. A bill id comes back once per row, so a bill with two rows
			// is recomputed twice.
			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				int nPatientBillId = Convert.ToInt32(row[0]);
				int nPatientId = Client.PatientBills.GetPatientIdById(nPatientBillId);
				Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
			}

			ds.Clear();
			ds.Dispose();
			ds = null;
		}

		/// <summary>
		/// Only marks the rows; it does not recompute bill totals, which the overload above does.
		/// </summary>
		public void DeleteByPatientBillPaymentId( int nPatientBillPaymentId )
		{
			string strSql = "UPDATE PatientCreditDetail SET DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE PatientBillPaymentId = ?PatientBillPaymentId AND DeletedUserId = 0;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?DeletedUserId", Client.LoggedUserId }, { "?PatientBillPaymentId", nPatientBillPaymentId }
			};
			Client.Execute(strSql, values);
		}

		/// <summary>
		/// Lists bills whose credit was applied to the given bill, leaving out that bill's own
		/// self-applied rows.
		/// </summary>
		public DataSet GetPatientBillIdByPatientBillIdApplied(int nPatientBillId)
		{
			string strSql = "SELECT PatientBillId FROM PatientCreditDetail WHERE PatientBillIdApplied = ?PatientBillId AND DeletedUserId = 0 AND PatientBillId != ?PatientBillId;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillId", nPatientBillId }
			};
			return Client.GetDataSet(strSql, values);
		}

		public DataSet GetPatientBillIdByPatientBillPaymentId(int nPatientBillPaymentId)
		{
			string strSql = "SELECT PatientBillId FROM PatientCreditDetail WHERE PatientBillPaymentId = ?PatientBillPaymentId AND DeletedUserId = 0;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.GetDataSet(strSql, values);
		}

		/// <summary>
		/// IFNULL turns an empty sum into 0, so a bill with no live rows returns 0 instead of null.
		/// </summary>
		public double GetTotalCredit( int nPatientBillId )
		{
			string strSql = @"
                SELECT IFNULL(SUM(Amount),0)
                FROM PatientCreditDetail
                WHERE PatientBillId = ?patientbillid
                    AND DeletedUserId = 0";

			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?patientbillid", nPatientBillId }
			};

			return Client.GetValue<double>(strSql, values);
		}

		/// <summary>
		/// Same sum keyed by patient instead of bill, giving the patient's net credit across all
		/// bills.
		/// </summary>
		public double GetCreditBalance( int nPatientId )
		{
			string strSql = @"
                SELECT IFNULL(SUM(Amount),0)
                FROM PatientCreditDetail
                WHERE PatientId = ?patientid
                    AND DeletedUserId = 0";

			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?patientid", nPatientId }
			};

			return Client.GetValue<double>(strSql, values);
		}

		/// <summary>
		/// Finds the bill's live row that has no payment, which is the same set of rows that Delete
		/// marks.
		/// </summary>
		public int GetIdByPatientBillId( int nPatientBillId )
		{
			string strSql = "SELECT PatientCreditDetailId FROM PatientCreditDetail WHERE PatientBillId = ?PatientBillId AND PatientBillPaymentId = 0 AND DeletedUserId = 0";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillId", nPatientBillId }
			};
			return Client.GetValue<int>(strSql, values);
		}

		/// <summary>
		/// Returns one row per bill that still has credit for the patient, for display. Rows from
		/// the given payment are left out of the sum, and the joined subquery marks as Checked the
		/// bills this payment already has rows for. Bills that are themselves marked deleted show
		/// in Gray, and InvoiceType codes outside 0 to 6 come back as NULL. Amount is rounded per
		/// row before summing, then formatted as text with two decimals, and only bills whose sum
		/// is above 0 are kept.
		/// </summary>
		public DataSet GetForListView(int nPatientBillPaymentId, int nPatientId, int nPatientBillId)
		{
			string strSql = @"
                SELECT 
	                PatientCreditDetail.PatientBillId, 
	                BillDate, 
	                BillName, 
	                CASE InvoiceType
		                WHEN 0 THEN 'Immediate Sale'
		                WHEN 1 THEN 'Prepaid Packages'
		                WHEN 2 THEN 'Surgery'
		                WHEN 3 THEN 'Gift Card'
		                WHEN 4 THEN 'Professional (Insurance)'
		                WHEN 5 THEN 'Institutional (Insurance)'
		                WHEN 6 THEN 'Membership'
	                END
	                AS InvoiceType, 
	                FORMAT(SUM(ROUND(PatientCreditDetail.Amount, 2)), 2) AS Amount, 
	                SelectedBills.PatientBillId IS NOT NULL AS Checked,
	                IF(PatientBills.DeletedUserId!=0, 'Gray', 'Black') AS Color,
                    PatientBills.PatientId AS Tag1
                FROM PatientCreditDetail
                INNER JOIN PatientBills ON (PatientCreditDetail.PatientBillId = PatientBills.PatientBillId)
                LEFT JOIN ( SELECT 
			                PatientBillId
		                FROM PatientCreditDetail
		                WHERE PatientCreditDetail.PatientId = ?PatientId
			                AND PatientBillPaymentId = ?PatientBillPaymentId
			                AND DeletedUserId = 0) AS SelectedBills ON SelectedBills.PatientBillId = PatientCreditDetail.PatientBillId
                WHERE PatientCreditDetail.DeletedUserId = 0
	                AND PatientCreditDetail.PatientId = ?PatientId
	                AND PatientBillPaymentId != ?PatientBillPaymentId
	                AND PatientCreditDetail.PatientBillId != ?PatientBillId
                GROUP BY PatientCreditDetail.PatientBillId
                HAVING SUM(ROUND(PatientCreditDetail.Amount, 2)) > 0
                ORDER BY BillDate, BillName DESC, PatientBills.PatientBillId";

            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?PatientBillPaymentId", nPatientBillPaymentId }, { "?PatientBillId", nPatientBillId }, { "?PatientId", nPatientId }
            };

            return Client.GetDataSet(strSql, values);
        }

        /// <summary>
        /// Same selection as GetForListView without the display columns. Amount is rounded after
        /// summing and stays numeric, and the HAVING clause on that alias drops bills with no
        /// positive balance.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, int nNotPatientBillPaymentId, int nNotPatientBillId)
        {
            string strSql = @"
                SELECT 
                    cred.PatientId, 
	                cred.PatientBillId, 
	                pb.BillDate, 
	                pb.BillName, 
	                ROUND(IFNULL(SUM(cred.Amount), 0), 2) AS Amount 
                FROM PatientCreditDetail AS cred
                INNER JOIN PatientBills AS pb ON (cred.PatientBillId = pb.PatientBillId)
                WHERE cred.PatientId = ?PatientId 
	                AND cred.DeletedUserId = 0 
	                AND cred.PatientBillPaymentId != ?PatientBillPaymentId
	                AND cred.PatientBillId != ?PatientBillId
                GROUP BY cred.PatientBillId
                HAVING Amount > 0
                ORDER BY pb.BillDate, pb.BillName DESC, pb.PatientBillId";

            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?PatientId", nPatientId }, { "?PatientBillPaymentId", nNotPatientBillPaymentId }, { "?PatientBillId", nNotPatientBillId }
            };

			return Client.GetDataSet(strSql, values);
        }

		/// <summary>
		/// Sums this bill's rows that were applied to other bills and negates the result: rows of
		/// -20 and -5 sum to -25, so 25 is returned.
		/// </summary>
		public double GetCreditUsedByPatientBillId(int nPatientBillId)
		{
			string strSql = @"SELECT
                                IFNULL(SUM(Amount), 0)
                            FROM 
                                PatientCreditDetail
                            WHERE 
                                PatientBillId = ?PatientBillId
                                AND PatientBillIdApplied != ?PatientBillId
                                AND DeletedUserId = 0;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillId", nPatientBillId }
			};
			return Client.GetValue<double>(strSql, values) * -1;
		}

		/// <summary>
		/// Sums only the rows whose credit is applied to the bill itself, without negating.
		/// </summary>
		public double GetCreditByPatientBillId(int nPatientBillId)
		{
			string strSql = @"SELECT
                                IFNULL(SUM(Amount), 0)
                            FROM 
                                PatientCreditDetail
                            WHERE 
                                PatientBillId = ?PatientBillId
                                AND PatientBillIdApplied = ?PatientBillId
                                AND DeletedUserId = 0;";
			Dictionary<string, object> values = new Dictionary<string, object>() {
				{ "?PatientBillId", nPatientBillId }
			};
			return Client.GetValue<double>(strSql, values);
		}

		/// <summary>
		/// True when at least one live, non-zero row of this bill is applied to a different bill;
		/// rows with a zero amount do not count.
		/// </summary>
		public bool HasPatientBillCreditBeenUsed(int nPatientBillId)
        {
            string strSql = "SELECT COUNT(PatientCreditDetailId) FROM PatientCreditDetail WHERE PatientBillId = ?PatientBillId AND Amount != 0 AND DeletedUserId = 0 AND PatientBillIdApplied != ?PatientBillId";

            Dictionary<string, object> values = new Dictionary<string, object>() {
                { "?PatientBillId", nPatientBillId }
            };

            if (Client.GetValue<int>(strSql, values) > 0)
            {
                return true;
            }

            return false;
        }
	}
}
