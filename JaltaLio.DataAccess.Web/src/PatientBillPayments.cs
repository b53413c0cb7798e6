/*
 * Forwards patient bill payment operations to a remote endpoint through the inherited Client.
 * These cover regular payments, insurance payments, write-offs, refunds and gift card checks.
 * Every method puts its arguments into a fresh name-to-value dictionary, picks a route under
 * "PatientBillPayments" and an HTTP verb, and returns what Client hands back: a scalar, a DataRow,
 * a DataSet, or nothing. The class holds no fields of its own, so it enforces no call order. The
 * GetTo... reads and the matching writes are separate round trips that the caller sequences.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Client comes from DataAccessObject and is the only collaborator. No method checks its
	/// arguments or the result it gets back, so what happens on an unknown id, a null table or a
	/// failed call is left to Client and the endpoint.
	/// </summary>
	public class PatientBillPayments : DataAccessObject, JaltaLio.DataAccess.IPatientBillPayments
	{
		/// <summary>
		/// Sends one payment id with GET and converts the reply through Execute&lt;int&gt;. No
		/// default is substituted here when the payment has no gift card, so the caller gets
		/// whatever int the endpoint returns.
		/// </summary>
		public int GetGiftCardIdById (int nPatientBillPaymentId)
		{
			// Each key is spelled exactly like its parameter name. The collection initializer
			// calls Add, so a second entry with the same key would throw ArgumentException the
			// moment the method runs. Keep this in mind when adding parameters anywhere in the
			// class.
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.Execute<int> ("PatientBillPayments/GetGiftCardIdById", "GET", parameters);
		}

		/// <summary>
		/// Asks the used-or-not question for one bill and one payment method. HasGiftCardBeenUsed
		/// below asks it for a gift certificate id instead of a bill.
		/// </summary>
		public bool HasPatientBillGiftCardBeenUsed (int nPatientBillId, int nPaymentMethodId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nPaymentMethodId", nPaymentMethodId }
			};
			return Client.Execute<bool> ("PatientBillPayments/HasPatientBillGiftCardBeenUsed", "GET", parameters);
		}

		public bool HasGiftCardBeenUsed (int nPatientMoneyGiftCertificateId, int nPaymentMethodId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId },
				{ "nPaymentMethodId", nPaymentMethodId }
			};
			return Client.Execute<bool> ("PatientBillPayments/HasGiftCardBeenUsed", "GET", parameters);
		}

		/// <summary>
		/// Both ids go out as GET parameters, and the int reply is returned as it comes. Nothing
		/// here treats a zero or negative answer specially.
		/// </summary>
		public int GetPatientBillLastInsurancePaymentId (int nPatientBillId, int nPatientBillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.Execute<int> ("PatientBillPayments/GetPatientBillLastInsurancePaymentId", "GET", parameters);
		}

		/// <summary>
		/// The row comes back unchecked, so a caller reading its columns must handle whatever
		/// GetDataRow yields for an id that matches nothing.
		/// </summary>
		public DataRow GetById (int nPatientBillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.GetDataRow ("PatientBillPayments/GetById", "GET", parameters);
		}

		/// <summary>
		/// Returns the endpoint's bool answer for the single bill id, with no local caching, so
		/// every call is a fresh round trip.
		/// </summary>
		public bool HasPatientBillPayments (int nPatientBillId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId }
			};
			return Client.Execute<bool> ("PatientBillPayments/HasPatientBillPayments", "GET", parameters);
		}

		/// <summary>
		/// Uses PUT through the untyped Execute, so the caller gets no row or count back to confirm
		/// the change.
		/// </summary>
		public void UpdatePatientInsuranceId (int nPatientBillPaymentId, int nPatientInsuranceId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientInsuranceId", nPatientInsuranceId }
			};
			Client.Execute ("PatientBillPayments/UpdatePatientInsuranceId", "PUT", parameters);
		}

		/// <summary>
		/// Loads the DataSet used before entering a payment. It is scoped by bill, patient and
		/// batch check; the batch check id is passed through as given.
		/// </summary>
		public DataSet GetToInsert (int nPatientBillId, int nPatientId, int nPaymentBatchCheckId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientId", nPatientId },
				{ "nPaymentBatchCheckId", nPaymentBatchCheckId }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToInsert", "GET", parameters);
		}

		/// <summary>
		/// Creates a payment in one POST that carries every argument, including three DataTables
		/// (credits to apply, payment details, gratuity details) passed as whole tables. Many
		/// neighbouring parameters share a type, so swapping two ints, doubles or bools at a call
		/// site still compiles and sends the wrong values under the right keys.
		/// </summary>
		public DataRow Insert (int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, string strPaymentMethod, double dAmount, string strComments, int nPatientMoneyGiftCertificateId, int nBatchCheckId, int nPatientInsuranceId, double dChangeGiven, double dUnearnedIncome, int nCCPayment, string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, int nPayeezyTransactionId, int nPayrixTransactionId, DataTable dtCreditsToApply, string strMachineName, bool bIncreaseGiftCardBalance, bool bDecreaseGiftCardAmount, bool bIncreaseGiftCardAmount, DataTable dtPatientBillPaymentDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bPatientMembershipPlanSetAutoPay, double dGratuity, DataTable dtGratuityDetails, string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus)
		{
			// Dictionary entries are keyed by name, so their order need not follow the signature:
			// nPayrixTransactionId sits near the end here rather than beside
			// nPayeezyTransactionId. To add an input, add both the parameter and a key spelled the
			// same way.
			var parameters = new Dictionary<string, object> {
				{ "nPaymentProcessingId", nPaymentProcessingId },
				{ "nPatientBillId", nPatientBillId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "nPaymentTypeId", nPaymentTypeId },
				{ "nPaymentMethodId", nPaymentMethodId },
				{ "strPaymentMethod", strPaymentMethod },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "nPatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId },
				{ "nBatchCheckId", nBatchCheckId },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "dChangeGiven", dChangeGiven },
				{ "dUnearnedIncome", dUnearnedIncome },
				{ "nCCPayment", nCCPayment },
				{ "strCCPaymentId", strCCPaymentId },
				{ "strCCPaymentOrderId", strCCPaymentOrderId },
				{ "strCCPaymentEmployeeId", strCCPaymentEmployeeId },
				{ "nPayeezyTransactionId", nPayeezyTransactionId },
				{ "dtCreditsToApply", dtCreditsToApply },
				{ "strMachineName", strMachineName },
				{ "bIncreaseGiftCardBalance", bIncreaseGiftCardBalance },
				{ "bDecreaseGiftCardAmount", bDecreaseGiftCardAmount },
				{ "bIncreaseGiftCardAmount", bIncreaseGiftCardAmount },
				{ "dtPatientBillPaymentDetails", dtPatientBillPaymentDetails },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
				{ "bPatientMembershipPlanSetAutoPay", bPatientMembershipPlanSetAutoPay },
				{ "dGratuity", dGratuity },
				{ "dtGratuityDetails", dtGratuityDetails },
				{ "strCareCreditTransactionId", strCareCreditTransactionId },
				{ "nPayrixTransactionId", nPayrixTransactionId },
				{ "nCherryJaltaLioId", nCherryJaltaLioId },
				{ "strPaymentStatus", strPaymentStatus },
			};
			// The route name is not the method name, so renaming the method leaves the endpoint
			// untouched. Pointing at another route only means changing this string.
			return Client.GetDataRow ("PatientBillPayments/Insert2", "POST", parameters);
		}

		/// <summary>
		/// Fetches the data for entering an insurance payment, scoped by bill and the batch check
		/// currently open. Unlike GetToInsert, it sends no patient id.
		/// </summary>
		public DataSet GetToInsertInsurancePayment (int nPatientBillId, int nCurrentBatchCheckIdOpened)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nCurrentBatchCheckIdOpened", nCurrentBatchCheckIdOpened }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToInsertInsurancePayment", "GET", parameters);
		}

		/// <summary>
		/// Loads an existing insurance payment for editing, identified only by its payment id.
		/// </summary>
		public DataSet GetToUpdateInsurancePayment (int nPatientBillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToUpdateInsurancePayment", "GET", parameters);
		}

		/// <summary>
		/// Stores a void transaction id against a payment with PUT. Nothing is returned, so the
		/// caller cannot read back the stored value from this call.
		/// </summary>
		public void UpdatePayeezyVoidTransactionId (int nPatientBillPaymentId, int nPayeezyVoidTransactionId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPayeezyVoidTransactionId", nPayeezyVoidTransactionId }
			};
			Client.Execute ("PatientBillPayments/UpdatePayeezyVoidTransactionId", "PUT", parameters);
		}

		/// <summary>
		/// Takes no arguments, so it uses the GetDataSet overload without a parameter dictionary.
		/// The whole filtering of which payments count as in processing happens at the endpoint.
		/// </summary>
		public DataSet GetCherryPaymentsInProcessing ()
		{
			return Client.GetDataSet ("PatientBillPayments/GetCherryPaymentsInProcessing", "GET");
		}

		/// <summary>
		/// Loads an existing regular payment for editing. It sends the patient id alongside the
		/// payment id, whereas GetToUpdateInsurancePayment sends the payment id alone.
		/// </summary>
		public DataSet GetToUpdate (int nPatientBillPaymentId, int nPatientId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToUpdate", "GET", parameters);
		}

		/// <summary>
		/// Mirrors Insert but targets an existing payment by nPatientBillPaymentId. It takes no
		/// nPaymentProcessingId. Its gift card inputs also differ: it takes nGiftCardId and only
		/// bIncreaseGiftCardAmount, with no nPatientMoneyGiftCertificateId,
		/// bIncreaseGiftCardBalance or bDecreaseGiftCardAmount.
		/// </summary>
		public DataRow Update (int nPatientBillPaymentId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, string strPaymentMethod, double dAmount, string strComments, int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, int nCCPayment, string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, int nPayeezyTransactionId, int nPayrixTransactionId, DataTable dtCreditsToApply, string strMachineName, bool bIncreaseGiftCardAmount, DataTable dtPatientBillPaymentDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bPatientMembershipPlanSetAutoPay, double dChangeGiven, double dUnearnedIncome, double dGratuity, DataTable dtGratuityDetails, string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus)
		{
			// Same keyed-by-name rule as in Insert. dChangeGiven and dUnearnedIncome appear later
			// here than in the signature, which does not affect lookup by key.
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "nPaymentTypeId", nPaymentTypeId },
				{ "nPaymentMethodId", nPaymentMethodId },
				{ "strPaymentMethod", strPaymentMethod },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "nGiftCardId", nGiftCardId },
				{ "nBatchCheckId", nBatchCheckId },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "nCCPayment", nCCPayment },
				{ "strCCPaymentId", strCCPaymentId },
				{ "strCCPaymentOrderId", strCCPaymentOrderId },
				{ "strCCPaymentEmployeeId", strCCPaymentEmployeeId },
				{ "nPayeezyTransactionId", nPayeezyTransactionId },
				{ "dtCreditsToApply", dtCreditsToApply },
				{ "strMachineName", strMachineName },
				{ "bIncreaseGiftCardAmount", bIncreaseGiftCardAmount },
				{ "dtPatientBillPaymentDetails", dtPatientBillPaymentDetails },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
				{ "bPatientMembershipPlanSetAutoPay", bPatientMembershipPlanSetAutoPay },
				{ "dChangeGiven", dChangeGiven },
				{ "dUnearnedIncome", dUnearnedIncome },
				{ "dGratuity", dGratuity },
				{ "dtGratuityDetails", dtGratuityDetails },
				{ "strCareCreditTransactionId", strCareCreditTransactionId },
				{ "nPayrixTransactionId", nPayrixTransactionId },
				{ "nCherryJaltaLioId", nCherryJaltaLioId },
				{ "strPaymentStatus", strPaymentStatus },
			};
			// Sends the update with PUT and returns the endpoint's DataRow, the same result type
			// as Insert.
			return Client.GetDataRow ("PatientBillPayments/Update5", "PUT", parameters);
		}

		/// <summary>
		/// bUpdatePatientBillAsBillToPatient is a nullable bool. When it has no value, boxing it
		/// into the object dictionary produces a null reference, so null, not false, is what gets
		/// passed.
		/// </summary>
		public DataRow UpdateInsurancePayment (int nPatientBillPaymentId, bool bAddingPayment, DateTime dtPaymentDate, DateTime dtCheckDate, string strCheckNumber, double dAmount, int nPatientInsuranceId, int nPaymentMethodId, DataTable dtPatientBillPaymentDetails, bool? bUpdatePatientBillAsBillToPatient, bool bWasOKClicked, int nCurrentBatchCheckIdOpened, bool bAwardPointsForInsuranceInvoices)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "bAddingPayment", bAddingPayment },
				{ "dtPaymentDate", dtPaymentDate },
				{ "dtCheckDate", dtCheckDate },
				{ "strCheckNumber", strCheckNumber },
				{ "dAmount", dAmount },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "nPaymentMethodId", nPaymentMethodId },
				{ "dtPatientBillPaymentDetails", dtPatientBillPaymentDetails },
				{ "bUpdatePatientBillAsBillToPatient", bUpdatePatientBillAsBillToPatient },
				{ "bWasOKClicked", bWasOKClicked },
				{ "nCurrentBatchCheckIdOpened", nCurrentBatchCheckIdOpened },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
			};
			// PUT, like Update, with the DataRow returned unchanged to the caller.
			return Client.GetDataRow ("PatientBillPayments/UpdateInsurancePayment", "PUT", parameters);
		}

		/// <summary>
		/// This five-argument overload returns a DataRow. The one-argument overload below uses the
		/// bare route and returns nothing. Overload resolution picks by argument list, so
		/// Delete(id) never reaches this route.
		/// </summary>
		public DataRow Delete (int nPatientBillPaymentId, string strMachineName, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "strMachineName", strMachineName },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
			};
			return Client.GetDataRow ("PatientBillPayments/Delete3", "DELETE", parameters);
		}

		/// <summary>
		/// Sends only the id with DELETE to the base "PatientBillPayments" route, with no machine,
		/// computer or user names. Any reply is discarded.
		/// </summary>
		public void Delete (int nPatientBillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId }
			};
			Client.Execute ("PatientBillPayments", "DELETE", parameters);
		}

		/// <summary>
		/// Sends the payment, bill and patient ids together in one GET and returns the DataSet
		/// unchanged. None of the three is checked for zero first.
		/// </summary>
		public DataSet GetToInsertUpdateInsuranceWriteOff (int nPatientBillPaymentId, int nPatientBillId, int nPatientId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToInsertUpdateInsuranceWriteOff", "GET", parameters);
		}

		/// <summary>
		/// Creates a write-off with POST and returns the int from Execute&lt;int&gt;. Both
		/// bWithDetail and dtWriteOffDetails are always sent, so whether the table is used is
		/// decided at the endpoint, not here.
		/// </summary>
		public int InsertWriteOff (int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, bool bWithDetail, bool bUpdateInvoiceItemsDiscount, int nPatientId, bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "bWithDetail", bWithDetail },
				{ "bUpdateInvoiceItemsDiscount", bUpdateInvoiceItemsDiscount },
				{ "nPatientId", nPatientId },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "dtWriteOffDetails", dtWriteOffDetails },
			};
			return Client.Execute<int> ("PatientBillPayments/InsertWriteOff", "POST", parameters);
		}

		/// <summary>
		/// Sends both dOldAmount and dNewAmount rather than their difference. For example, changing
		/// a 50.00 write-off to 30.00 passes 50 and 30, not -20.
		/// </summary>
		public void UpdateWriteOff (int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount, string strComments, int nPatientId, bool bAwardPointsForInsuranceInvoices)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "dOldAmount", dOldAmount },
				{ "dNewAmount", dNewAmount },
				{ "strComments", strComments },
				{ "nPatientId", nPatientId },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
			};
			Client.Execute ("PatientBillPayments/UpdateWriteOff", "PUT", parameters);
		}

		/// <summary>
		/// Insurance counterpart of UpdateWriteOff. It also sends a write-off detail table and
		/// carries no comments, and it likewise passes the old and new amounts separately.
		/// </summary>
		public void UpdateInsuranceWriteOff (int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount, bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientId", nPatientId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "dOldAmount", dOldAmount },
				{ "dNewAmount", dNewAmount },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "dtWriteOffDetails", dtWriteOffDetails },
			};
			Client.Execute ("PatientBillPayments/UpdateInsuranceWriteOff", "PUT", parameters);
		}

		/// <summary>
		/// Sends the removed write-off's amount, date and comments along with its ids, all with
		/// DELETE and no return value.
		/// </summary>
		public void DeleteWriteOff (int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nPatientId, bool bAwardPointsForInsuranceInvoices)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId },
				{ "dtPaymentDate", dtPaymentDate },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "nPatientId", nPatientId },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
			};
			Client.Execute ("PatientBillPayments/DeleteWriteOff", "DELETE", parameters);
		}

		/// <summary>
		/// Returns refund setup data for one payment on one bill. Both ids are sent together.
		/// </summary>
		public DataSet GetToInsertRefund (int nPatientBillPaymentId, int nPatientBillId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToInsertRefund", "GET", parameters);
		}

		/// <summary>
		/// Ties the new refund to the original payment through nPatientBillPaymentId. The later
		/// refund methods instead address the refund row itself through
		/// nPatientBillPaymentIdRefund, so the two ids must not be mixed up.
		/// </summary>
		public DataRow InsertRefund (int nPatientBillId, int nPatientBillPaymentId, int nRefundMethodId, string strRefundMethod, DateTime dtDate, double dAmount, string strComments, bool bRefundCreditAmount, int nCCRefund, string strCCRefundId, string strCCRefundOrderId, string strCCRefundEmployeeId, int nPayeezyRefundTransactionId, int nPayrixRefundTransactionId, int nGiftCardId, DataTable dtRefundItems, bool bRefundFromTrade, string strMachineName, string strComputerName, string strComputerUserName, bool bAwardPointsForInsuranceInvoices, string strCareCreditTransactionId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nRefundMethodId", nRefundMethodId },
				{ "strRefundMethod", strRefundMethod },
				{ "dtDate", dtDate },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "bRefundCreditAmount", bRefundCreditAmount },
				{ "nCCRefund", nCCRefund },
				{ "strCCRefundId", strCCRefundId },
				{ "strCCRefundOrderId", strCCRefundOrderId },
				{ "strCCRefundEmployeeId", strCCRefundEmployeeId },
				{ "nPayeezyRefundTransactionId", nPayeezyRefundTransactionId },
				{ "nPayrixRefundTransactionId", nPayrixRefundTransactionId },
				{ "nGiftCardId", nGiftCardId },
				{ "dtRefundItems", dtRefundItems },
				{ "bRefundFromTrade", bRefundFromTrade },
				{ "strMachineName", strMachineName },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strCareCreditTransactionId", strCareCreditTransactionId },
			};
			// POST returning a DataRow, in the same shape as Insert.
			return Client.GetDataRow ("PatientBillPayments/InsertRefund2", "POST", parameters);
		}

		/// <summary>
		/// Creates a refund of a write-off and returns the int from Execute&lt;int&gt;. Unlike
		/// InsertRefund, it carries no refund method, comments or machine names.
		/// </summary>
		public int InsertWriteOffRefund (int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtDate, double dAmount, bool bAwardPointsForInsuranceInvoices)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentId", nPatientBillPaymentId },
				{ "nPatientBillId", nPatientBillId },
				{ "nPatientId", nPatientId },
				{ "dtDate", dtDate },
				{ "dAmount", dAmount },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
			};
			return Client.Execute<int> ("PatientBillPayments/InsertWriteOffRefund", "POST", parameters);
		}

		/// <summary>
		/// Keyed by the refund's own id, not by the id of the payment it refunds.
		/// </summary>
		public DataSet GetToUpdateRefund (int nPatientBillPaymentIdRefund)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentIdRefund", nPatientBillPaymentIdRefund }
			};
			return Client.GetDataSet ("PatientBillPayments/GetToUpdateRefund", "GET", parameters);
		}

		/// <summary>
		/// Unlike InsertRefund, this takes nBatchCheckId and has no card-processor transaction ids
		/// and no bRefundFromTrade. Those values are not resent on update.
		/// </summary>
		public DataRow UpdateRefund (int nPatientBillPaymentIdRefund, int nRefundMethodId, string strRefundMethod, DateTime dtDate, double dAmount, string strComments, bool bRefundCreditAmount, int nGiftCardId, int nBatchCheckId, DataTable dtRefundItems, string strMachineName, string strComputerName, string strComputerUserName, bool bAwardPointsForInsuranceInvoices, string strCareCreditTransactionId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentIdRefund", nPatientBillPaymentIdRefund },
				{ "nRefundMethodId", nRefundMethodId },
				{ "strRefundMethod", strRefundMethod },
				{ "dtDate", dtDate },
				{ "dAmount", dAmount },
				{ "strComments", strComments },
				{ "bRefundCreditAmount", bRefundCreditAmount },
				{ "nGiftCardId", nGiftCardId },
				{ "nBatchCheckId", nBatchCheckId },
				{ "dtRefundItems", dtRefundItems },
				{ "strMachineName", strMachineName },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strCareCreditTransactionId", strCareCreditTransactionId },
			};
			return Client.GetDataRow ("PatientBillPayments/UpdateRefund", "PUT", parameters);
		}

		/// <summary>
		/// The signature puts bAwardPointsForInsuranceInvoices before the machine names, unlike the
		/// five-argument Delete, where it comes after strMachineName. Argument order at call sites
		/// differs between the two.
		/// </summary>
		public DataRow DeleteRefund (int nPatientBillPaymentIdRefund, bool bAwardPointsForInsuranceInvoices, string strMachineName, string strComputerName, string strComputerUserName)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentIdRefund", nPatientBillPaymentIdRefund },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strMachineName", strMachineName },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName },
			};
			return Client.GetDataRow ("PatientBillPayments/DeleteRefund2", "DELETE", parameters);
		}

		/// <summary>
		/// Converts the reply to double through Execute&lt;double&gt; and returns it without
		/// rounding.
		/// </summary>
		public double GetPatientLifetimeByPatientId (int nPatientId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientId", nPatientId }
			};
			return Client.Execute<double> ("PatientBillPayments/GetPatientLifetimeByPatientId", "GET", parameters);
		}

		/// <summary>
		/// The key keeps the lowercase "b" of the parameter name. The default dictionary comparer
		/// is case-sensitive, so this exact spelling is what gets passed.
		/// </summary>
		public int GetPatientBillIdById (int nPatientbillPaymentId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientbillPaymentId", nPatientbillPaymentId }
			};
			return Client.Execute<int> ("PatientBillPayments/GetPatientBillIdById", "GET", parameters);
		}

		/// <summary>
		/// Keyed by bill id, whereas GetDataToUpdateInvoiceRefundAfterTrade below is keyed by the
		/// refund's own id.
		/// </summary>
		public DataRow GetDataToAddInvoiceRefundAfterTrade (int nPatientBillId)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillId", nPatientBillId }
			};
			return Client.GetDataRow ("PatientBillPayments/GetDataToAddInvoiceRefundAfterTrade", "GET", parameters);
		}

		public DataRow GetDataToUpdateInvoiceRefundAfterTrade (int nPatientBillPaymentIdRefund)
		{
			var parameters = new Dictionary<string, object> {
				{ "nPatientBillPaymentIdRefund", nPatientBillPaymentIdRefund }
			};
			return Client.GetDataRow ("PatientBillPayments/GetDataToUpdateInvoiceRefundAfterTrade", "GET", parameters);
		}
	}
}
