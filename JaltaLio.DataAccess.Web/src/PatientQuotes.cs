/*
 * Wraps each patient quote operation as one call through Client: a method builds a new dictionary
 * of named values, pairs it with a route under PatientQuotes and a verb string, and returns what
 * the chosen Client method gives back (nothing, a DataRow, a DataSet or a typed value). No state
 * is kept between calls. Lock and UnLock are independent calls on the same quote id, and the class
 * keeps no lock state, so pairing them is left to the caller. Insert returns an int id that the
 * other quote methods take as nPatientQuoteId.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{

	#region class PatientQuotes

	public class PatientQuotes : DataAccessObject, IPatientQuotes
	{
		#region Constructors

		public PatientQuotes()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Deletes a patient quote
		/// </summary>
		public void Delete(int nPatientQuoteId)
		{
			// Delete uses the bare PatientQuotes route with DELETE, and Update uses the same route
			// with PUT, so only the verb string tells the two apart.
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			Client.Execute("PatientQuotes", "DELETE", parameters);
		}


		public void Lock(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			// Lock and UnLock differ only in the route suffix: both send the single quote id with
			// PUT and return no value.
			Client.Execute("PatientQuotes/Lock", "PUT", parameters);
		}

		public void UnLock(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			Client.Execute("PatientQuotes/UnLock", "PUT", parameters);
		}

		public DataRow GetMessagesBeforeUpdate(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);

			// Returns one DataRow for the quote id, read with GET, while Update takes the same id
			// and returns its own DataRow from a PUT.
			return Client.GetDataRow("PatientQuotes/GetMessagesBeforeUpdate", "GET", parameters);
		}

		/// <summary>
		/// Sends the whole quote record, twenty-two named values, in one PUT to the bare
		/// PatientQuotes route and returns the DataRow that Client.GetDataRow builds from the
		/// reply.
		/// </summary>
		public DataRow Update(int nPatientQuoteId, int nTreatmentPlanId, string strQuoteName, DateTime dtQuoteExpires, DateTime dtLastChanged,
int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId,
			int nRecoveryFacilityNights, double dConsultCredit, double dDeposit, double dOther,
			int nAssistantId, string strComments, int nIncomeFacilityId, int nSellerId, int nQuoteType, bool bUpdatePromotionalDiscounts, string strComputerName, string strComputerUserName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			// The key here is nTreatmentPlanId, while Insert and GetDataToInsert send
			// nPatientTreatmentPlanId. Keep each key spelled as it is, because the key text
			// travels with the value.
			parameters.Add("nTreatmentPlanId", nTreatmentPlanId);
			parameters.Add("strQuoteName", strQuoteName);
			parameters.Add("dtQuoteExpires", dtQuoteExpires);
			parameters.Add("dtLastChanged", dtLastChanged);
			parameters.Add("nProviderProcedureId", nProviderProcedureId);
			parameters.Add("nProductLocationId", nProductLocationId);
			parameters.Add("nORLocationId", nORLocationId);
			parameters.Add("nAnesthesiologistId", nAnesthesiologistId);
			parameters.Add("nRecoveryLocationId", nRecoveryLocationId);
			parameters.Add("nRecoveryFacilityNights", nRecoveryFacilityNights);
			parameters.Add("dConsultCredit", dConsultCredit);
			parameters.Add("dDeposit", dDeposit);
			parameters.Add("dOther", dOther);
			parameters.Add("nAssistantId", nAssistantId);
			parameters.Add("strComments", strComments);
			parameters.Add("nIncomeFacilityId", nIncomeFacilityId);
			parameters.Add("nSellerId", nSellerId);
			// Quote type goes out here as a plain int under nQuoteType, whereas Insert sends a
			// QuoteTypes enum under eQuoteType.
			parameters.Add("nQuoteType", nQuoteType);
			parameters.Add("bUpdatePromotionalDiscounts", bUpdatePromotionalDiscounts);
			parameters.Add("strComputerName", strComputerName);
			parameters.Add("strComputerUserName", strComputerUserName);
			// GetDataRow is paired with PUT here, so one call both writes the record and returns a
			// row.
			return Client.GetDataRow("PatientQuotes", "PUT", parameters);
		}

		public void UpdateCommentsById(int nPatientQuoteId, string strComments)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			parameters.Add("strComments", strComments);
			// Sends only the id and the comments, so it is a narrower write than Update, which
			// sends strComments together with every other field.
			Client.Execute("PatientQuotes/UpdateCommentsById", "PUT", parameters);
		}

		public DataSet GetByPatientIdForListView(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.GetDataSet("PatientQuotes/GetByPatientIdForListView", "GET", parameters);
		}

		public DataSet GetDataToInsert(int nPatientId, int nPatientTreatmentPlanId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			parameters.Add("nPatientTreatmentPlanId", nPatientTreatmentPlanId);
			// Takes the same patient and treatment plan ids that Insert sends, but no quote id,
			// because Insert is the call that returns one.
			return Client.GetDataSet("PatientQuotes/GetDataToInsert", "GET", parameters);
		}

		public int Insert(int nPatientId, int nPatientAppointmentId, DateTime dtQuoteDate, int nPatientTreatmentPlanId,
			string strQuoteName, QuoteTypes eQuoteType, int nRecoveryFacilityNights,
			int nSalesPackageId, int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan, string strComputerName, string strComputerUserName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			parameters.Add("nPatientAppointmentId", nPatientAppointmentId);
			parameters.Add("dtQuoteDate", dtQuoteDate);
			parameters.Add("nPatientTreatmentPlanId", nPatientTreatmentPlanId);
			parameters.Add("strQuoteName", strQuoteName);
			// eQuoteType and eMembershipPlanPaymentPlan are stored in the dictionary as enum
			// values without being cast to int here. How they are written out depends on Client.
			parameters.Add("eQuoteType", eQuoteType);
			parameters.Add("nRecoveryFacilityNights", nRecoveryFacilityNights);
			parameters.Add("nSalesPackageId", nSalesPackageId);
			parameters.Add("nMembershipPlanId", nMembershipPlanId);
			parameters.Add("eMembershipPlanPaymentPlan", eMembershipPlanPaymentPlan);
			parameters.Add("strComputerName", strComputerName);
			parameters.Add("strComputerUserName", strComputerUserName);
			// The int read from the POST reply is the id that Delete, Update, GetById and the
			// other quote methods expect as nPatientQuoteId.
			return Client.Execute<int>("PatientQuotes/Insert", "POST", parameters);
		}

		public DataRow GetById(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			return Client.GetDataRow("PatientQuotes/GetById", "GET", parameters);
		}

		public DataSet GetByIdWithDetails(int nPatientQuoteId, int nBillQuoteFlag)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			// nBillQuoteFlag is passed through unchanged as an int, and GetItemsByIdForListView
			// takes the same id-and-flag pair.
			parameters.Add("nBillQuoteFlag", nBillQuoteFlag);
			return Client.GetDataSet("PatientQuotes/GetByIdWithDetails", "GET", parameters);
		}

		public DataSet GetByPatientIdForPrint(int nPatientId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientId", nPatientId);
			return Client.GetDataSet("PatientQuotes/GetByPatientIdForPrint", "GET", parameters);
		}

		public void UpdateDiscountReasonById(int nPatientQuoteId, int nDiscountReasonId, string strDiscountNote)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			parameters.Add("nDiscountReasonId", nDiscountReasonId);
			parameters.Add("strDiscountNote", strDiscountNote);
			Client.Execute("PatientQuotes/UpdateDiscountReasonById", "PUT", parameters);
		}

		public void UpdateQuoteActiveById(int nPatientQuoteId, bool bValue)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			parameters.Add("bValue", bValue);
			Client.Execute("PatientQuotes/UpdateQuoteActiveById", "PUT", parameters);
		}

		public DataRow GetDiscountReasonIdAndCommentsById(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			return Client.GetDataRow("PatientQuotes/GetDiscountReasonIdAndCommentsById", "GET", parameters);
		}

		public int GetPatientTreatmentPlanIdById(int nPatientQuoteId)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			// Uses Execute<int> with GET instead of GetDataRow, so the reply is read directly as a
			// single int.
			return Client.Execute<int>("PatientQuotes/GetPatientTreatmentPlanIdById", "GET", parameters);
		}

		public DataSet GetItemsByIdForListView(int nPatientQuoteId, int nBillQuoteFlag)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			parameters.Add("nBillQuoteFlag", nBillQuoteFlag);
			return Client.GetDataSet("PatientQuotes/GetItemsByIdForListView", "GET", parameters);
		}

		public void AddSalesPackage(int nPatientQuoteId, int nSalePackageId, string strComputerName, string strComputerUserName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("nPatientQuoteId", nPatientQuoteId);
			// The key is nSalePackageId here, while Insert sends nSalesPackageId. Keep both
			// spellings as they are.
			parameters.Add("nSalePackageId", nSalePackageId);
			parameters.Add("strComputerName", strComputerName);
			parameters.Add("strComputerUserName", strComputerUserName);
			// Like Insert and Update, this write carries strComputerName and strComputerUserName
			// next to the data values.
			Client.Execute("PatientQuotes/AddSalesPackage", "POST", parameters);
		}

		#endregion
	}

	#endregion

}
