/*
 * Reads and updates claim, payment and balance fields on patient bills. Every method builds a SQL
 * string whose ?-prefixed placeholders must match the keys of an argument dictionary, then runs it
 * through the shared Client. No other instance state is involved. UpdateTotalPaidById drives the
 * rest: it reads the bill, payments, charge lines, adjustments and credit records, writes
 * TotalPaid, BalanceDue and CreditBalance, then calls the dues, gratuity, award-point and
 * membership updates in that order. The claim queue works as a cycle: GetUnsentClaims lists
 * insurance invoices not yet sent, MarkClaimAsSentById sets ClaimSent, and the bill can then
 * appear in GetSentClaims.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;

/// <summary>
/// PatientBills Class
/// </summary>
namespace JaltaLio.DataAccess.Database
{
	public partial class PatientBills : DataAccessObject, IPatientBills
	{
		/// <summary>
		/// Overwrites the full set of claim form fields for one bill in a single statement.
		/// AcceptAssignment is not among them, so that column keeps whatever UpdateClaimDetails
		/// last wrote.
		/// </summary>
		public void UpdateClaimDetails2(int nPatientBillId, Boolean EmergencyBasis, int PatientPrecertificationId, int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, int OrderingPhysicianCOtherProviderId, int UsePhysicianForCMS1500, Boolean bOutsideLab, double dOutsideLabCharges, DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, Boolean bHospitalization, String strClaimNote, Boolean bForTrackingPurposesOnly, int nDelayReasonCodeId, int nClaimNoteReferenceCodeId, String strClaimNumber1, String strClaimNumber2, int nPlaceOfServiceId)
		{
			String strQuery = @"
                        UPDATE patientbills SET
                            EmergencyBasis = ?EmergencyBasis,
                            PatientPrecertificationId = ?PatientPrecertificationId,
                            ReferringProviderCOtherProviderId = ?ReferringProviderCOtherProviderId,
                            AttendingPhysicianCOtherProviderId = ?AttendingPhysicianCOtherProviderId,
                            OrderingPhysicianCOtherProviderId = ?OrderingPhysicianCOtherProviderId,
                            UsePhysicianForCMS1500 = ?UsePhysicianForCMS1500,
                            OutsideLab = ?OutsideLab,
                            OutsideLabCharges = ?OutsideLabCharges,
                            HospitalizationDateFrom = ?HospitalizationDateFrom,
                            HospitalizationDateTo = ?HospitalizationDateTo,
                            Hospitalization = ?Hospitalization,
                            ClaimNote=?claimnote, 
                            ForTrackingPurposesOnly = ?ForTrackingPurposesOnly, 
                            DelayReasonCodeId = ?DelayReasonCodeId, 
                            ClaimNoteReferenceCodeId = ?ClaimNoteReferenceCodeId, 
                            ClaimNumber1 = ?ClaimNumber1, 
                            ClaimNumber2 = ?ClaimNumber2,
                            PlaceOfServiceId = ?PlaceOfServiceId
                        WHERE patientbillid = ?patientbillid;";

			// Each key must match a placeholder in the query exactly, including the lowercase
			// ?claimnote, or that column gets no value.
			Dictionary<string, object> args = new Dictionary<string, object>
			{
				["?EmergencyBasis"] = EmergencyBasis,
				["?PatientPrecertificationId"] = PatientPrecertificationId,
				["?ReferringProviderCOtherProviderId"] = ReferringProviderCOtherProviderId,
				["?AttendingPhysicianCOtherProviderId"] = AttendingPhysicianCOtherProviderId,
				["?OrderingPhysicianCOtherProviderId"] = OrderingPhysicianCOtherProviderId,
				["?UsePhysicianForCMS1500"] = UsePhysicianForCMS1500,
				["?OutsideLab"] = bOutsideLab,
				["?OutsideLabCharges"] = dOutsideLabCharges,
				["?HospitalizationDateFrom"] = dtHospitalizationDateFrom,
				["?HospitalizationDateTo"] = dtHospitalizationDateTo,
				["?Hospitalization"] = bHospitalization,
				["?claimnote"] = strClaimNote,
				["?ForTrackingPurposesOnly"] = bForTrackingPurposesOnly,
				["?DelayReasonCodeId"] = nDelayReasonCodeId,
				["?ClaimNoteReferenceCodeId"] = nClaimNoteReferenceCodeId,
				["?ClaimNumber1"] = strClaimNumber1,
				["?ClaimNumber2"] = strClaimNumber2,
				["?PlaceOfServiceId"] = nPlaceOfServiceId,
				["?patientbillid"] = nPatientBillId
			};

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Narrow claim update that writes only AcceptAssignment and the outside-lab flag and
		/// charge, leaving hospitalization and the other claim fields untouched.
		/// </summary>
		public void UpdateClaimDetails(int nPatientBillId, Boolean AcceptAssignment, Boolean bOutsideLab, double dOutsideLabCharges)
		{
			String strQuery = @"UPDATE patientbills SET AcceptAssignment = ?AcceptAssignment, OutsideLab = ?OutsideLab, OutsideLabCharges = ?OutsideLabCharges WHERE patientbillid = ?patientbillid;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?AcceptAssignment"] = AcceptAssignment;
			args["?OutsideLab"] = bOutsideLab;
			args["?OutsideLabCharges"] = dOutsideLabCharges;
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Same as the shorter overload but also writes the hospitalization flag and its from/to
		/// dates in one statement.
		/// </summary>
		public void UpdateClaimDetails(int nPatientBillId, Boolean AcceptAssignment, Boolean bOutsideLab, double dOutsideLabCharges, DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, Boolean bHospitalization)
		{
			String strQuery = @"UPDATE patientbills SET AcceptAssignment = ?AcceptAssignment, OutsideLab = ?OutsideLab, OutsideLabCharges = ?OutsideLabCharges, HospitalizationDateFrom = ?HospitalizationDateFrom, HospitalizationDateTo = ?HospitalizationDateTo, Hospitalization = ?Hospitalization WHERE patientbillid = ?patientbillid;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?AcceptAssignment"] = AcceptAssignment;
			args["?OutsideLab"] = bOutsideLab;
			args["?OutsideLabCharges"] = dOutsideLabCharges;
			args["?HospitalizationDateFrom"] = dtHospitalizationDateFrom;
			args["?HospitalizationDateTo"] = dtHospitalizationDateTo;
			args["?Hospitalization"] = bHospitalization;
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Changes only the precertification link of the bill; UpdateClaimDetails2 writes the same
		/// column along with the other claim fields.
		/// </summary>
		public void UpdatePatientPrecertificationIdById(int nPatientBillId, int nPatientPrecertificationId)
		{
			String strQuery = @"UPDATE patientbills SET PatientPrecertificationId = ?PatientPrecertificationId WHERE patientbillid = ?patientbillid;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?PatientPrecertificationId"] = nPatientPrecertificationId;
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Stores the first claim result text in the ClaimResult column.
		/// </summary>
		public void UpdateClaimResult1ById(int nPatientBillId, String strClaimResult1)
		{
			String strQuery = @"UPDATE patientbills SET ClaimResult = ?ClaimResult WHERE patientbillid = ?patientbillid;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?ClaimResult"] = strClaimResult1;
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Bulk form of UpdateClaimResult1ById that sets the same ClaimResult text on every bill
		/// whose id is in the list.
		/// </summary>
		private void UpdateClaimResult1ByIds(List<int> lstPatientBillIds, String strClaimResult1)
		{
			// The doubled ?? prefix marks a list placeholder inside IN (...), and the dictionary
			// key carries the same doubled prefix.
			String strQuery = @"UPDATE patientbills SET ClaimResult = ?ClaimResult WHERE PatientBillId IN (??lstPatientBillIds)";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?ClaimResult"] = strClaimResult1;
			args["??lstPatientBillIds"] = lstPatientBillIds;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Stores the second claim result text in the ClaimResult2 column, separate from
		/// ClaimResult.
		/// </summary>
		public void UpdateClaimResult2ById(int nPatientBillId, String strClaimResult2)
		{
			String strQuery = @"UPDATE patientbills SET ClaimResult2 = ?ClaimResult2 WHERE patientbillid = ?patientbillid;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?ClaimResult2"] = strClaimResult2;
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}

		/// <summary>
		/// Lists the charge lines of one bill together with any patient and insurance write-offs
		/// already recorded against the given payment.
		/// </summary>
		public DataSet GetWriteOffItems(int nPatientId, int nPatientBillId, int nPaymentID)
		{
			// Refreshes the patient's insurance activity detail across a date range wide enough to
			// cover any bill before the query joins vInsuranceActivityDetail.
			Client.Reports.UpdateZInsuranceActivityDetail(1, new DateTime(1900, 1, 1), new DateTime(2999, 1, 1), nPatientId);
			// Only bill lines (BillQuoteFlag = 0) are included. Write-offs come from the given
			// payment only and default to 0. The insurancedue and patientdue columns are always
			// the formatted string 0.00, and tmpvalue1 and tmpvalue2 are always 0. GROUP BY keeps
			// one row per charge line even if a joined table repeats it.
			String strQuery = @"
                    SELECT 
						patientchargedetail.patientchargedetailid,
                        patientchargedetail.patientchargedetailid AS patientchargedetailid2,
                        DATE(patientchargedetail.StartDate) AS StartDate,
						IFNULL(vpatientchargedetaildescriptions.description, '') AS description,
						CONCAT(Modifier1,' ',Modifier2,' ',Modifier3,' ',Modifier4) AS Modifiers,
                        FORMAT(quantity, 2) AS quantity,
                        FORMAT(totalprice, 2) AS totalprice,
                        FORMAT(0, 2) AS insurancedue,
                        IFNULL(patientbillwriteoffdetail.InsuranceWriteOff, 0) AS InsuranceWriteOff,
                        FORMAT(0, 2) AS patientdue,
                        IFNULL(patientbillwriteoffdetail.PatientWriteOff, 0) AS PatientWriteOff,
                        0 AS tmpvalue1,
                        0 AS tmpvalue2
                    FROM PatientBills
                        INNER JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = 0)
                        LEFT JOIN vpatientchargedetaildescriptions ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                        LEFT JOIN patientbillwriteoffdetail ON (PatientChargeDetail.PatientChargeDetailId = patientbillwriteoffdetail.PatientChargeDetailId AND patientbillwriteoffdetail.PatientBillPaymentId = ?PaymentID)
                        LEFT JOIN vInsuranceActivityDetail ON (PatientChargeDetail.PatientChargeDetailId = vInsuranceActivityDetail.PatientChargeDetailId)
                    WHERE PatientBills.PatientBillId = ?billid
                    GROUP BY PatientChargeDetail.PatientChargeDetailId;";

			Dictionary<String, Object> args = new Dictionary<String, Object>();
			args["?billid"] = nPatientBillId;
			args["?PaymentID"] = nPaymentID;

			return Client.GetDataSet(strQuery, args, 30, null, null);
		}

		/// <summary>
		/// Chooses who the next statement for an insurance invoice goes to.
		/// </summary>
		public DataRow GetBillToPatientAndPatientInsuranceId(int nPatientBillId, int nPatientInsuranceId1, int nPatientInsuranceId2, int nPatientInsuranceCount)
		{
			// BillToPatient is true if the bill's own flag is set, or if exactly one insurance
			// exists and a live payment from insurance 1 is already on the bill.
			// PatientInsuranceId is the first of insurance 1 and insurance 2 that has no live
			// payment yet, else 0. Example: count 2 and only insurance 1 has paid gives id2. A
			// voided, deleted or non-type-4/5 bill matches no row.
			String strQuery = @"
                SELECT `patientbills`.`patientbillid` AS `PatientBillId`,
                    ((`patientbills`.`BillToPatient` = 1) or ((?nPatientInsuranceCount = 1) and (sum(if((?nPatientInsuranceId1 = `patientbillpayments`.`PatientInsuranceId`),1,0)) > 0))) AS `BillToPatient`,
                    (case
                        when (sum(if((?nPatientInsuranceId1 = `patientbillpayments`.`PatientInsuranceId`),1,0)) = 0) then ?nPatientInsuranceId1
                        when (sum(if((?nPatientInsuranceId2 = `patientbillpayments`.`PatientInsuranceId`),1,0)) = 0) then ?nPatientInsuranceId2
                        else 0 end)
                    AS `PatientInsuranceId`
                FROM (`patientbills`
                    left join `patientbillpayments` on((`patientbills`.`patientbillid` = `patientbillpayments`.`patientbillid`)
                        and (`patientbillpayments`.`deleteduserid` = 0)))
                WHERE ((`patientbills`.`deleteduserid` = 0)
                    and (`patientbills`.`Voided` = 0)
                    and (`patientbills`.`InvoiceType` in (4,5))
                    and (`patientbills`.`PatientBillId` = ?nBillId))
                GROUP BY `patientbills`.`patientbillid`;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?nPatientInsuranceId1"] = nPatientInsuranceId1;
			args["?nPatientInsuranceId2"] = nPatientInsuranceId2;
			args["?nPatientInsuranceCount"] = nPatientInsuranceCount;
			args["?nBillId"] = nPatientBillId;

			return Client.GetDataRow(strQuery, args);
		}

		/// <summary>
		/// Returns the bill columns that UpdateTotalPaidById reads before it recomputes totals.
		/// </summary>
		public DataRow GetByIdForUpdateTotalPaid(int nPatientBillId)
		{
			String strQuery = @"SELECT totalcost, locked, patientid, billdate, billname, InvoiceType, Voided, balancedue FROM patientbills WHERE patientbillid = ?patientbillid;";

			Dictionary<String, Object> args = new Dictionary<String, object>();
			args["?patientbillid"] = nPatientBillId;

			return Client.GetDataRow(strQuery, args);
		}

		/// <summary>
		/// Recomputes a bill's payment totals. It reads the bill and its total paid, works out the
		/// credit from open charge lines when the bill is locked and not voided, and subtracts
		/// adjustments. It then stores the bill's credit balance in the credit detail table,
		/// derives the balance due, writes the bill row, and finally updates dues, gratuity,
		/// optional award points and membership status.
		/// </summary>
		public void UpdateTotalPaidById(int nPatientBillId, int nPatientId, int nBillQuoteFlag, Boolean bCalculateAwardPoints = false, Boolean bAwardPointsForInsuranceInvoices = false)
		{

			String strQuery;
			Dictionary<String, Object> args = new Dictionary<String, object>();

			//get various information about bill and prior credit
			Boolean bLocked = false;
			int nInvoiceType = 0;
			// These defaults remain if the bill row is not found: server date, not locked, not
			// voided, type 0 and zero cost. Without the lock, no charge-line credit is computed.
			DateTime dtBillDate = Client.JaltaLioClock.GetServerDateTime().Date;
			String strBillDescription = "";
			double dTotalCost = 0.0;
			Boolean bVoided = false;
			double dTotalPaid = 0.0;
			double dBalanceDue = 0.0;
			double dCreditBalance = 0.0;
			double dPriorCreditBalance = 0.0;
			double dCreditApplied = 0.0;

			DataRow dr = Client.PatientBills.GetByIdForUpdateTotalPaid(nPatientBillId);
			if (dr != null)
			{

				//get bill info
				dTotalCost = Convert.ToDouble(dr["totalcost"]);
				bLocked = Convert.ToBoolean(dr["locked"]);
				dtBillDate = Convert.ToDateTime(dr["billdate"]);
				// For bill 12 named Exam with cost 1234.5 this gives "Invoice 12: Exam $1,234.50".
				// It is used only when award points are calculated.
				strBillDescription = "Invoice " + nPatientBillId.ToString() + ": " + dr["billname"].ToString() + " $" + dTotalCost.ToString("#,##0.00");
				nInvoiceType = Convert.ToInt32(dr["invoicetype"]);
				bVoided = Convert.ToBoolean(dr["voided"]);

			}

			//get total paid
			dTotalPaid = Client.PatientBillPayments.GetTotalPaidRoundByPatientBillId(nPatientBillId);

			// The charges counted are lines not received, not forfeited and not tied to a payment,
			// with their tax included.
			if (bLocked == true && bVoided == false)
			{//only accumulate credit if bill is locked and not voided

				//first, accumulate chargedetaildue
				double dChargedetailDue = 0.0;

				//get charges
				strQuery = "SELECT IFNULL(SUM(TotalAmount), 0) + IFNULL(SUM(TaxAmount), 0) FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag AND Received = 0 AND PatientBillPaymentId = 0 AND PatientBillPaymentIdDetail = 0 AND IFNULL(Forfeited, 0) = 0;";
				args = new Dictionary<String, object>();
				args["?PatientBillId"] = nPatientBillId;
				args["?BillQuoteFlag"] = nBillQuoteFlag;
				dChargedetailDue += Client.GetValue<double>(strQuery, args);

				//get refunds
				strQuery = @"SELECT IFNULL(SUM(RefundItem.TotalAmount), 0)
                                    FROM PatientChargeDetail AS RefundItem
                                        INNER JOIN PatientChargeDetail AS RefundedItem ON(RefundedItem.PatientChargeDetailId = RefundItem.PatientBillPaymentIdDetail)
                                    WHERE RefundItem.PatientBillQuoteId = ?PatientBillId AND RefundItem.BillQuoteFlag = ?BillQuoteFlag 
                                            AND (RefundItem.PatientBillPaymentId > 0 OR RefundItem.PatientBillPaymentIdDetail > 0) AND RefundedItem.Received = 0 AND IFNULL(RefundedItem.Forfeited, 0) = 0;";
				// A refund row is a charge detail row whose PatientBillPaymentIdDetail points at
				// the refunded row. This self-join adds a refund's amount only when the refunded
				// line is itself still unreceived and unforfeited.
				args = new Dictionary<String, object>();
				args["?PatientBillId"] = nPatientBillId;
				args["?BillQuoteFlag"] = nBillQuoteFlag;
				dChargedetailDue += Client.GetValue<double>(strQuery, args);

				if (nInvoiceType == 2)
				{//memberships can only accumulate credit if total paid > accepted items, or is fully refunded

					if (dTotalPaid > 0)
					{//only allowable if there is at least some amount paid

						//accumulate accepted amount (received and forfeited)
						double dChargedetailAccepted = 0.0;
						// Accepted lines are the ones received or forfeited, with tax and
						// excluding payment-linked rows. The next query adds refunds of such
						// lines.
						strQuery = "SELECT IFNULL(SUM(TotalAmount), 0) + IFNULL(SUM(TaxAmount), 0) FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag AND (Received = 1 OR IFNULL(Forfeited, 0) = 1) AND PatientBillPaymentId = 0 AND PatientBillPaymentIdDetail = 0;";
						args = new Dictionary<String, object>();
						args["?PatientBillId"] = nPatientBillId;
						args["?BillQuoteFlag"] = nBillQuoteFlag;
						dChargedetailAccepted += Client.GetValue<double>(strQuery, args);

						//accumulate accepted refunds
						strQuery = @"SELECT IFNULL(SUM(RefundItem.TotalAmount), 0)
                                    FROM PatientChargeDetail AS RefundItem
                                        INNER JOIN PatientChargeDetail AS RefundedItem ON(RefundedItem.PatientChargeDetailId = RefundItem.PatientBillPaymentIdDetail)
                                    WHERE RefundItem.PatientBillQuoteId = ?PatientBillId AND RefundItem.BillQuoteFlag = ?BillQuoteFlag 
                                            AND (RefundItem.PatientBillPaymentId > 0 OR RefundItem.PatientBillPaymentIdDetail > 0) AND (RefundedItem.Received = 1 OR IFNULL(RefundedItem.Forfeited, 0) = 1);";
						args = new Dictionary<String, object>();
						args["?PatientBillId"] = nPatientBillId;
						args["?BillQuoteFlag"] = nBillQuoteFlag;
						dChargedetailAccepted += Client.GetValue<double>(strQuery, args);

						//total paid should cover at minimum the amount of accepted items
						double dApplicableTotalPaid = dTotalPaid;
						// Example: paid 100, due 30, accepted 50. Applicable paid is capped at 80,
						// so the credit applied is 80 - 50 = 30. If paid were only 40, it would
						// not exceed the accepted 50 and no credit is applied.
						if (dApplicableTotalPaid > dChargedetailDue + dChargedetailAccepted)
						{
							dApplicableTotalPaid = dChargedetailDue + dChargedetailAccepted;
						}

						//if total paid covers all accepted, the remainder can apply towards credit
						if (dApplicableTotalPaid > dChargedetailAccepted)
						{
							dCreditApplied = dApplicableTotalPaid - dChargedetailAccepted;
						}

					}
				}
				else
				{
					// For every non-membership type, the whole open charge amount counts as
					// applied credit.
					dCreditApplied = dChargedetailDue;
				}

			}



			//based on total adjustments
			double dTotalAdjustments;
			// The combined adjustments and write-offs reduce the effective cost, both here for
			// credit and below for the balance due.
			dTotalAdjustments = Client.PatientBills.GetAdjustmentsById(nPatientBillId);


			if (bVoided == true)
			{//bill is voided...no balance due

				// On a voided bill, everything paid becomes credit, whatever the cost.
				dCreditBalance = dTotalPaid;

			}
			else if (dTotalPaid > dTotalCost - dTotalAdjustments)
			{

				// Example: cost 200, adjustments 20, paid 200. The effective cost is 180, so the
				// credit balance is 20. If paid is at or below the effective cost, the credit
				// stays 0.
				dCreditBalance = dTotalPaid - (dTotalCost - dTotalAdjustments);

			}




			//update prior credit balance on patientcreditdetail table

			//get existing patientcreditdetailid
			int nPatientCreditDetailId;
			// Each bill keeps one credit detail row: an id above 0 is updated in place, otherwise
			// a new row is inserted with this bill's credit balance.
			nPatientCreditDetailId = Client.PatientCreditDetail.GetIdByPatientBillId(nPatientBillId);

			if (nPatientCreditDetailId > 0)
			{//update existing credit entry
				Client.PatientCreditDetail.Update(nPatientCreditDetailId, dCreditBalance);
			}
			else
			{//insert credit entry
				Client.PatientCreditDetail.Insert(0, nPatientBillId, dCreditBalance, nPatientBillId, nPatientId);
			}
			// Read after the write above, so this total already includes the credit balance just
			// stored for this bill.
			dPriorCreditBalance = Client.PatientCreditDetail.GetTotalCredit(nPatientBillId);


			//get balance due and write to db and update status code
			double dPatientBalanceDue = 0.0;
			double dInsuranceBalanceDue = 0.0;

			// Insurance invoices (types 4 and 5) take all three dues from GetPatientInsuranceDue.
			// If that returns no row, the dues and the balance due stay 0.
			if (nInvoiceType == 4 || nInvoiceType == 5)
			{

				DataRow drInsurance = Client.PatientBills.GetPatientInsuranceDue(nPatientBillId);
				if (drInsurance != null)
				{
					dPatientBalanceDue = Convert.ToDouble(drInsurance["TotalDue"]);
					dInsuranceBalanceDue = Convert.ToDouble(drInsurance["TotalAllowedAfterPJ"]);
					dBalanceDue = Convert.ToDouble(drInsurance["TotalPrice"]);
				}

			}
			else
			{

				if (bVoided == true)
				{//bill is voided...no balance due

					// A negative balance here is clamped to 0 below, so a voided non-insurance
					// bill always ends with zero balance due.
					dBalanceDue = -dTotalPaid;

				}
				else
				{

					// Example: cost 200, adjustments 20, paid 150 gives 30 due. Paid 200 gives
					// -20, which is clamped to 0.
					dBalanceDue = dTotalCost - dTotalAdjustments - dTotalPaid;

				}

			}

			// The CreditBalance column receives the applied credit plus the total from the credit
			// detail table, not dCreditBalance directly. Example: 30 applied and 20 total credit
			// store 50.
			dCreditApplied += dPriorCreditBalance;

			//balance due should not be negative
			if (dBalanceDue < 0.0)
			{
				dBalanceDue = 0.0;
			}

			//update bill table
			strQuery = @"UPDATE patientbills SET TotalPaid = ?totalpaid, BalanceDue = ?balancedue, CreditBalance = ?creditbalance, lastmodified = NOW() WHERE patientbillid=?patientbillid;";
			args = new Dictionary<String, object>();
			args["?totalpaid"] = dTotalPaid;
			args["?balancedue"] = dBalanceDue;
			args["?creditbalance"] = dCreditApplied;				//this will be the balance shown on the invoice
			args["?patientbillid"] = nPatientBillId;

			Client.Execute(strQuery, args);

			//set PatientBalanceDue= BalanceDue if this is not an insurance invoice
			if (!(nInvoiceType == 4 || nInvoiceType == 5))
			{
				// For non-insurance bills the patient owes the whole clamped balance, and the
				// insurance due stays 0.
				dPatientBalanceDue = dBalanceDue;
			}




			// Runs after the bill row is written, so the dues and the gratuity calculation that
			// follows work from the new totals.
			Client.PatientBills.UpdateDuesById(nPatientBillId, dBalanceDue, dPatientBalanceDue, dInsuranceBalanceDue);


			Client.PatientBills.CalculateGratuity(nPatientBillId);

			if (bCalculateAwardPoints == true)
			{
				// Receives the clamped balance due and the lock state read earlier, so points
				// follow the same values just written to the bill.
				UpdatePatientBillAwardPoints(nPatientBillId, strBillDescription, dtBillDate, dBalanceDue, bLocked, nInvoiceType, bAwardPointsForInsuranceInvoices);

			}


			//set membership tracker to fully paid if waiting for payment
			if (nInvoiceType == 6 && dBalanceDue == 0.0 && dTotalCost > 0.0)
			{
				// Only type 6 bills with a positive cost and a balance clamped to exactly 0 mark
				// the membership as fully paid, so zero-cost bills never trigger it.
				Client.PatientMembershipPlans.UpdateAfterFullPaidByPatientBillId(nPatientBillId, bAwardPointsForInsuranceInvoices);
			}


		}

		/// <summary>
		/// Adds two totals for one bill: the adjustments on live payments (units times amount per
		/// adjustment line) and the sum of live payments whose method is labelled Write-Off.
		/// </summary>
		public double GetAdjustmentsById(int nPatientBillId)
		{
			double dValue = 0.0;
			String strQuery = @"SELECT
                            PatientBills.PatientBillId,
                            IFNULL((
                                SELECT
                                    IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                                FROM PatientBillPaymentDetailAdjustments 
                                INNER JOIN patientbillpayments ON (
                                    PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid 
                                    AND patientbillpayments.deleteduserid = 0 )
                                INNER JOIN PatientChargeDetail ON (
                                    PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                                WHERE patientbillpayments.patientbillid = PatientBills.PatientBillId ), 
                                0) AS Adjustments,
                            IFNULL(
                                (
                                    SELECT
                                        IFNULL(SUM(Amount), 0) AS SumWriteOffs
                                    FROM
                                        PatientBillPayments
                                    INNER JOIN PaymentMethods ON PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId AND PaymentMethods.Label = 'Write-Off'
                                    WHERE
                                        PatientBillPayments.PatientBillId = PatientBills.PatientBillId AND
                                        PatientBillPayments.DeletedUserId = 0
                                ), 0) AS WriteOffs
                        FROM
                            PatientBills
                        WHERE
                            PatientBills.PatientBillId = ?PatientBillId;";
			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?PatientBillId"] = nPatientBillId;

			DataRow dr = Client.GetDataRow(strQuery, args);

			if (dr != null)
			{
				// Example: adjustments 15 and write-offs 10 return 25. If no bill row is found,
				// the result stays 0.
				dValue = Convert.ToDouble(dr["Adjustments"]) + Convert.ToDouble(dr["WriteOffs"]);
			}

			return dValue;
		}

		public Boolean HasOpenInvoiceDuebyPatientId(int nPatientId)
		{
			// Counts the patient's non-deleted bills with a positive balance due and reports
			// whether there is at least one.
			String strQuery = @"SELECT COUNT(*) AS count FROM patientbills WHERE patientid = ?patientid AND deleteduserid=0 AND balancedue > 0 ORDER BY billdate DESC LIMIT 1;";
			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?patientid"] = nPatientId;

			return Client.GetValue<int>(strQuery, args) > 0;
		}

		public DataRow GetOpenInvoiceDuebyPatientId(int nPatientId)
		{
			// Returns the id and balance of the patient's newest non-deleted bill by bill date
			// that still has a positive balance due.
			String strQuery = @"SELECT patientbillid, balancedue FROM patientbills WHERE patientid = ?patientid AND deleteduserid=0 AND balancedue > 0 ORDER BY billdate DESC LIMIT 1;";
			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?patientid"] = nPatientId;

			return Client.GetDataRow(strQuery, args);
		}

		public int GetMostRecentOpenInvoiceByPatientId(int nPatientId, int nPatientTreatmentPlanId)
		{
			// Returns the newest non-deleted bill for the patient and treatment plan, by bill date
			// and then by higher id. Lock state and balance are not checked.
			String strQuery = @"SELECT patientbillid FROM patientbills where patientid = ?patientid and PatientTreatmentPlanId1 = ?nPatientTreatmentPlanId AND deleteduserid = 0 order by billdate desc, patientbillid desc limit 1;";

			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?patientid"] = nPatientId;
			args["?nPatientTreatmentPlanId"] = nPatientTreatmentPlanId;

			return Client.GetValue<int>(strQuery, args);
		}

		public int GetTodayOpenInvoiceByPatientId(int nPatientId, DateTime dtDate)
		{
			// Finds the highest-id unlocked, non-deleted bill of type 0, 1 or 2 for the patient
			// whose bill date falls on the given calendar day.
			String strQuery = @"SELECT patientbillid FROM patientbills WHERE patientid = ?patientid AND InvoiceType IN (0, 1, 2) AND DATE(billdate) = ?billdate AND locked = 0 AND deleteduserid = 0 ORDER BY patientbillid DESC LIMIT 1;";
			Dictionary<String, object> args = new Dictionary<String, object>();
			args["?patientid"] = nPatientId;
			args["?billdate"] = dtDate;

			return Client.GetValue<int>(strQuery, args);
		}

		public DataSet GetSentClaims(DateTime dtStartIn, DateTime dtEndIn)
		{
			// Lists sent, error-free insurance claims (types 4 and 5). A claim qualifies when
			// either its claim batch creation date or its bill date lies in the range. The payer
			// name comes from the insurance plan, or from the patient's insurance record when the
			// plan has no company.
			String strQuery = @"
                SELECT DISTINCT 
                    PatientBills.PatientBillId, 
                    '' AS spacetmp, 
                    DATE(PatientBills.BillDate) AS billdate, 
                    FORMAT(PatientBills.TotalCost, 2) AS totalcost,
                    IFNULL(ClaimBatch.BatchNumber,'') AS BatchNumber,
                    CONCAT(IFNULL(Patients.LastName,''), ', ', IFNULL(Patients.FirstName,'')) AS patientname,
                    DATE(Patients.DOB) AS dob, 
                    IFNULL(PatientBills.BillName,'') AS billname, 
                    IFNULL(ServiceFacilities.Name,'') AS facility,
                    IFNULL(Providers.Provider,'') AS provider, 
                    IF (IFNULL(InsurancePlans.Company,'') = '', IFNULL(PatientInsurance.Company,''), IFNULL(InsurancePlans.Company,'')) AS payer,
                    IF(PatientBills.ResendStatus = 1, 'Success', IF(PatientBills.ResendStatus = 2, 'Error', '')) AS resenddescription,
                    PatientBills.BalanceDue, 
                    InvoiceType, 
                    IFNULL(PatientInsurance.Company,'') AS PatInsCompany, 
                    IFNULL(InsurancePlans.Company,'') AS InsPlanCompany,
                    PatientBills.ResendStatus,
                    Patients.patientid as Tag1
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    LEFT JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                    LEFT JOIN ClaimBatch ON ClaimBatch.ClaimBatchId=PatientBills.ClaimBatchId
                    LEFT JOIN PatientInsurance ON PatientBills.PatientInsuranceId = PatientInsurance.PatientInsuranceId
                    LEFT JOIN InsurancePlans ON PatientInsurance.InsuranceId = InsurancePlans.InsurancePlanId
                WHERE PatientBills.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0
                    AND PatientBills.InvoiceType IN(4, 5)
                    AND PatientBills.ClaimSent = 1
                    AND !PatientBills.ClaimError
                    AND ((ClaimBatch.CreationDate>?date1 AND ClaimBatch.CreationDate<?date2) 
                        OR (PatientBills.BillDate>?date3 AND PatientBills.BillDate<?date4)) 
                ORDER BY PatientBills.BillDate, PatientBills.BillName, ServiceFacilities.Name;";

			// The start is widened to midnight and the end to 23:59:59 of the given days. The two
			// bounds are passed twice because each placeholder is used once.
			DateTime dtStart = new DateTime(dtStartIn.Year, dtStartIn.Month, dtStartIn.Day, 0, 0, 0);
			DateTime dtEnd = new DateTime(dtEndIn.Year, dtEndIn.Month, dtEndIn.Day, 23, 59, 59);
			Dictionary<String, Object> args = new Dictionary<String, Object>();
			args["?date1"] = dtStart;
			args["?date2"] = dtEnd;
			args["?date3"] = dtStart;
			args["?date4"] = dtEnd;

			return Client.GetDataSet(strQuery, args, 30, null, null);
		}

		public DataSet GetUnsentClaims()
		{
			// Lists insurance invoices not yet sent that are not marked tracking-only. These are
			// the bills MarkClaimAsSentById later moves out of this list.
			String strQuery = @"
                SELECT DISTINCT 
                    PatientBills.PatientBillId, 
                    '' AS spaceTmp,
                    DATE(PatientBills.BillDate) AS billdate, 
                    FORMAT(PatientBills.TotalCost, 2) AS totalcost,
                    CONCAT(IFNULL(Patients.LastName,''), ', ', IFNULL(Patients.FirstName,'')) AS patientname,
                    DATE(Patients.DOB) AS dob,
                    IFNULL(PatientBills.BillName,'') AS billname, 
                    IFNULL(ServiceFacilities.Name,'') AS facility,
                    IFNULL(Providers.Provider,'') AS provider, 
                    InvoiceType,
                    PatientBills.BalanceDue,
                    Patients.patientid as Tag1
                FROM PatientBills
                    INNER JOIN Patients ON(PatientBills.PatientId = Patients.PatientId)
                    LEFT JOIN PatientPersonalInfo ON(PatientPersonalInfo.PatientId = Patients.PatientId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId)
                    LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId)
                WHERE PatientBills.DeletedUserId = 0
                    AND Patients.DeletedUserId = 0
                    AND PatientBills.InvoiceType IN(4, 5)
                    AND PatientBills.ClaimSent = 0
                    AND PatientBills.ForTrackingPurposesOnly = 0
                ORDER BY PatientBills.BillDate, PatientBills.BillName, ServiceFacilities.Name;";

			return Client.GetDataSet(strQuery, null, 30, null, null);
		}

		public void MarkClaimAsSentById(int nPatientBillId)
		{
			// Setting ClaimSent removes the bill from GetUnsentClaims. It appears in GetSentClaims
			// only if ClaimError is also false and a batch or bill date falls in the requested
			// range.
			String strQuery = @"UPDATE PatientBills SET ClaimSent = 1 WHERE PatientBillID = ?PatientBillId;";
			Dictionary<String, Object> args = new Dictionary<String, Object>();
			args["?PatientBillId"] = nPatientBillId;

			Client.Execute(strQuery, args);
		}
	}
}
