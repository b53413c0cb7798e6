/*
 * Exposes a patient's insurance records through the inherited Client. Each method packs its
 * arguments into a named-parameter dictionary and passes it with a route under "PatientInsurance"
 * and a verb string. Reads return one of three shapes: a DataSet from GetDataSet for lists and
 * combo-box sources, a DataRow from GetDataRow for one record, or a typed scalar from Execute<T>
 * for a single id, name or flag. Writes use Execute with POST, PUT or DELETE, and Insert returns
 * an int. UpdateVerificationId writes a PatientInsuranceVerificationId against a record, and
 * GetPatientInsuranceVerificationIdById reads an int back for a record id.
 */
namespace JaltaLio.DataAccess.Web
{
	using JaltaLio.DataAccess;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Data;

	public class PatientInsurance : DataAccessObject, IPatientInsurance, IDataAccessObject
	{
		/// <summary>
		/// This method and GetInfoByPatientId both send only nPatientId and differ only in
		/// sub-route. The columns of each returned DataSet therefore come from whatever that route
		/// yields, not from anything chosen here.
		/// </summary>
		public DataSet GetPatientForListView(int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId }
			};
			return this.Client.GetDataSet("PatientInsurance/GetPatientForListView", "GET", dictionary);
		}

		public DataSet GetInfoByPatientId(int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId }
			};
			return this.Client.GetDataSet("PatientInsurance/GetInfoByPatientId", "GET", dictionary);
		}

		/// <summary>
		/// All four values are always sent, including both exclusion flags. The booleans travel as
		/// boxed bool objects in the dictionary, not as text, and nPatientInsuranceId goes even
		/// when a caller has no record in mind, because an int parameter cannot be left out.
		/// </summary>
		public DataSet GetPatientAndPatientInsuranceForComboBox(int nPatientId, int nPatientInsuranceId, bool bExcludePrimary, bool bExcludeSecondary)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "bExcludePrimary", bExcludePrimary },
				{ "bExcludeSecondary", bExcludeSecondary }
			};
			return this.Client.GetDataSet("PatientInsurance/GetPatientAndPatientInsuranceForComboBox", "GET", dictionary);
		}

		/// <summary>
		/// Sends nBillId alongside nPatientId in every call. Both are plain ints, so there is no
		/// way to send just one of them from this method.
		/// </summary>
		public DataSet GetBalances(int nPatientId, int nBillId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nBillId", nBillId }
			};
			return this.Client.GetDataSet("PatientInsurance/GetBalances", "GET", dictionary);
		}

		/// <summary>
		/// Returns a single DataRow for the record, while GetForSelectionById takes the same id and
		/// returns a whole DataSet from its own sub-route.
		/// </summary>
		public DataRow GetById(int nPatientInsuranceId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientInsuranceId", nPatientInsuranceId }
			};
			return this.Client.GetDataRow("PatientInsurance", "GET", dictionary);
		}

		public DataSet GetForSelectionById(int nPatientInsuranceId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientInsuranceId", nPatientInsuranceId }
			};
			return this.Client.GetDataSet("PatientInsurance/GetForSelectionById", "GET", dictionary);
		}

		/// <summary>
		/// The scalar readers call Execute&lt;T&gt; with GET, so the result comes straight back as
		/// int, string or bool instead of as rows. Callers get back exactly the T they asked for,
		/// here an int.
		/// </summary>
		public int GetPatientInsuranceVerificationIdById(int nPatientInsuranceId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientInsuranceId", nPatientInsuranceId }
			};
			return this.Client.Execute<int>("PatientInsurance/GetPatientInsuranceVerificationIdById", "GET", dictionary, 0);
		}

		/// <summary>
		/// nType is sent as a bare int alongside the patient id, and the company comes back as a
		/// string from Execute&lt;string&gt;.
		/// </summary>
		public string GetCompanyByPatientIdAndType(int nPatientId, int nType)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nType", nType }
			};
			return this.Client.Execute<string>("PatientInsurance/GetCompanyByPatientIdAndType", "GET", dictionary, 0);
		}

		/// <summary>
		/// The route segment must stay spelled exactly as written here, whatever the method itself
		/// is renamed to, because the string is what selects the route.
		/// </summary>
		public int GetPrimaryDefautlIdByPatientId(int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId }
			};
			return this.Client.Execute<int>("PatientInsurance/GetPrimaryDefautlIdByPatientId", "GET", dictionary, 0);
		}

		/// <summary>
		/// Sends both the record id and the patient id, and returns the bool from
		/// Execute&lt;bool&gt; unchanged.
		/// </summary>
		public bool IsCode(int nPatientInsuranceId, int nPatientId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "nPatientId", nPatientId }
			};
			return this.Client.Execute<bool>("PatientInsurance/IsCode", "GET", dictionary, 0);
		}

		/// <summary>
		/// Sends only nInsuredType, the company name and nInsuranceId with the patient id, and
		/// returns the int from the POST. All the other fields exist only in UpdateInsurance and
		/// UpdateInsured2, and each of those needs an nPatientInsuranceId to address the record.
		/// </summary>
		public int Insert(int nPatientId, int nInsuredType, string strCompany, int nInsuranceId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nInsuredType", nInsuredType },
				{ "strCompany", strCompany },
				{ "nInsuranceId", nInsuranceId }
			};
			return this.Client.Execute<int>("PatientInsurance", "POST", dictionary, 0);
		}

		/// <summary>
		/// Sends the insured person's fields under plain keys such as strLastName on the
		/// UpdateInsured2 sub-route. UpdateInsurance sends the same kind of fields under
		/// strInsured-prefixed keys on its own sub-route, so the two key sets cannot be swapped.
		/// The two ids sit at the end of the dictionary, but only the keys identify them.
		/// </summary>
		public void UpdateInsured2(int nPatientId, int nPatientInsuranceId, int nInsuredType, string strRelationship, string strNickName, string strLastName, string strFirstName, string strMI, DateTime dtDOB, string strSSN, string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strHomePhone, string strCell, string strEmployer, string strEmployerAddress, string strEmployerCity, string strEmployerState, string strEmployerZip, string strEmployerZip4, string strEmployerPhone, string strEmployerFax, string strOccupation, string strExtension, int nRelationship, string strSex, string strEmployeeStatus, DateTime dtRetiredDate, int nOccupationId)
		{
			// DateTime is a value type, so dtDOB and dtRetiredDate are always present. A caller
			// with no real date must still pass some DateTime, and that value is sent as given.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nInsuredType", nInsuredType },
				{ "strRelationship", strRelationship },
				{ "strNickName", strNickName },
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "strMI", strMI },
				{ "dtDOB", dtDOB },
				{ "strSSN", strSSN },
				{ "strAddress", strAddress },
				{ "strApt", strApt },
				{ "strCity", strCity },
				{ "strState", strState },
				{ "strZip", strZip },
				{ "strZip4", strZip4 },
				{ "strHomePhone", strHomePhone },
				{ "strCell", strCell },
				{ "strEmployer", strEmployer },
				{ "strEmployerAddress", strEmployerAddress },
				{ "strEmployerCity", strEmployerCity },
				{ "strEmployerState", strEmployerState },
				{ "strEmployerZip", strEmployerZip },
				{ "strEmployerZip4", strEmployerZip4 },
				{ "strEmployerPhone", strEmployerPhone },
				{ "strEmployerFax", strEmployerFax },
				{ "strOccupation", strOccupation },
				{ "strExtension", strExtension },
				{ "nRelationship", nRelationship },
				{ "strSex", strSex },
				{ "strEmployeeStatus", strEmployeeStatus },
				{ "dtRetiredDate", dtRetiredDate },
				{ "nOccupationId", nOccupationId },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "nPatientId", nPatientId }
			};
			this.Client.Execute("PatientInsurance/UpdateInsured2", "PUT", dictionary, 0);
		}

		/// <summary>
		/// Writes the policy, both the INB and ONB groups and the insured person in a single PUT.
		/// Every parameter is required and every key is always sent, so a caller changing one field
		/// still has to supply values for all the others.
		/// </summary>
		public void UpdateInsurance(int nPatientId, int nPatientInsuranceId, int nType, string strCompany, string strCode, string strPolicy, string strGroup, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, DateTime dtEffective, DateTime dtExpires, string strExtension, int nInsuredType, int nInsuranceId, string strNotes, int nMedicareSecondaryIndicatorId, int nSecondaryIDTypeId, string strGroupName, int visitsallowed, string strReferralNumber, int nInsuredAssignBenefitId, int nPatientReleaseInformationId, double dINBDeductible, double dINBDeductibleMet, double dINBCoPay, double dINBCoInsurance, bool bINBReferralNeeded, bool bINBPreExisting, bool bINBPreCertOPProc, bool bINBPreCertIPProc, string strINBPhone, string strINBExt, string strINBFax, string strINBVerifyInsRep, DateTime dtINBVerifyDate, string strINBVerifyStaff, double dONBDeductible, double dONBDeductibleMet, double dONBCoPay, double dONBCoInsurance, bool bONBReferralNeeded, bool bONBPreExisting, bool bONBPreCertOPProc, bool bONBPreCertIPProc, string strONBPhone, string strONBExt, string strONBFax, string strONBVerifyInsRep, DateTime dtONBVerifyDate, string strONBVerifyStaff, string strInsuredRelationship, string strInsuredNickName, string strInsuredLastName, string strInsuredFirstName, string strInsuredMI, DateTime dtInsuredDOB, string strInsuredSSN, string strInsuredAddress, string strInsuredApt, string strInsuredCity, string strInsuredState, string strInsuredZip, string strInsuredZip4, string strInsuredHomePhone, string strInsuredCell, string strInsuredEmployer, string strInsuredEmployerAddress, string strInsuredEmployerCity, string strInsuredEmployerState, string strInsuredEmployerZip, string strInsuredEmployerZip4, string strInsuredEmployerPhone, string strInsuredEmployerFax, string strInsuredOccupation, string strInsuredExtension, int nInsuredRelationship, string strInsuredSex, string strInsuredEmployeeStatus, DateTime dtInsuredRetiredDate, int nInsuredOccupationId, string strLabCorpPayerCode)
		{
			// Keys mirror the parameter names one for one, including visitsallowed with no type
			// prefix. Because the dictionary holds untyped objects, a key that is dropped,
			// misspelled or given the wrong value still compiles and only changes what is sent.
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nPatientInsuranceId", nPatientInsuranceId },
				{ "nType", nType },
				{ "strCompany", strCompany },
				{ "strCode", strCode },
				{ "strPolicy", strPolicy },
				{ "strGroup", strGroup },
				{ "strAddress", strAddress },
				{ "strCity", strCity },
				{ "strState", strState },
				{ "strZip", strZip },
				{ "strZip4", strZip4 },
				{ "strPhone", strPhone },
				{ "strFax", strFax },
				{ "dtEffective", dtEffective },
				{ "dtExpires", dtExpires },
				{ "strExtension", strExtension },
				{ "nInsuredType", nInsuredType },
				{ "nInsuranceId", nInsuranceId },
				{ "strNotes", strNotes },
				{ "nMedicareSecondaryIndicatorId", nMedicareSecondaryIndicatorId },
				{ "nSecondaryIDTypeId", nSecondaryIDTypeId },
				{ "strGroupName", strGroupName },
				{ "visitsallowed", visitsallowed },
				{ "strReferralNumber", strReferralNumber },
				{ "nInsuredAssignBenefitId", nInsuredAssignBenefitId },
				{ "nPatientReleaseInformationId", nPatientReleaseInformationId },
				{ "dINBDeductible", dINBDeductible },
				{ "dINBDeductibleMet", dINBDeductibleMet },
				{ "dINBCoPay", dINBCoPay },
				{ "dINBCoInsurance", dINBCoInsurance },
				{ "bINBReferralNeeded", bINBReferralNeeded },
				{ "bINBPreExisting", bINBPreExisting },
				{ "bINBPreCertOPProc", bINBPreCertOPProc },
				{ "bINBPreCertIPProc", bINBPreCertIPProc },
				{ "strINBPhone", strINBPhone },
				{ "strINBExt", strINBExt },
				{ "strINBFax", strINBFax },
				{ "strINBVerifyInsRep", strINBVerifyInsRep },
				{ "dtINBVerifyDate", dtINBVerifyDate },
				{ "strINBVerifyStaff", strINBVerifyStaff },
				{ "dONBDeductible", dONBDeductible },
				{ "dONBDeductibleMet", dONBDeductibleMet },
				{ "dONBCoPay", dONBCoPay },
				{ "dONBCoInsurance", dONBCoInsurance },
				{ "bONBReferralNeeded", bONBReferralNeeded },
				{ "bONBPreExisting", bONBPreExisting },
				{ "bONBPreCertOPProc", bONBPreCertOPProc },
				{ "bONBPreCertIPProc", bONBPreCertIPProc },
				{ "strONBPhone", strONBPhone },
				{ "strONBExt", strONBExt },
				{ "strONBFax", strONBFax },
				{ "strONBVerifyInsRep", strONBVerifyInsRep },
				{ "dtONBVerifyDate", dtONBVerifyDate },
				{ "strONBVerifyStaff", strONBVerifyStaff },
				{ "strInsuredRelationship", strInsuredRelationship },
				{ "strInsuredNickName", strInsuredNickName },
				{ "strInsuredLastName", strInsuredLastName },
				{ "strInsuredFirstName", strInsuredFirstName },
				{ "strInsuredMI", strInsuredMI },
				{ "dtInsuredDOB", dtInsuredDOB },
				{ "strInsuredSSN", strInsuredSSN },
				{ "strInsuredAddress", strInsuredAddress },
				{ "strInsuredApt", strInsuredApt },
				{ "strInsuredCity", strInsuredCity },
				{ "strInsuredState", strInsuredState },
				{ "strInsuredZip", strInsuredZip },
				{ "strInsuredZip4", strInsuredZip4 },
				{ "strInsuredHomePhone", strInsuredHomePhone },
				{ "strInsuredCell", strInsuredCell },
				{ "strInsuredEmployer", strInsuredEmployer },
				{ "strInsuredEmployerAddress", strInsuredEmployerAddress },
				{ "strInsuredEmployerCity", strInsuredEmployerCity },
				{ "strInsuredEmployerState", strInsuredEmployerState },
				{ "strInsuredEmployerZip", strInsuredEmployerZip },
				{ "strInsuredEmployerZip4", strInsuredEmployerZip4 },
				{ "strInsuredEmployerPhone", strInsuredEmployerPhone },
				{ "strInsuredEmployerFax", strInsuredEmployerFax },
				{ "strInsuredOccupation", strInsuredOccupation },
				{ "strInsuredExtension", strInsuredExtension },
				{ "nInsuredRelationship", nInsuredRelationship },
				{ "strInsuredSex", strInsuredSex },
				{ "strInsuredEmployeeStatus", strInsuredEmployeeStatus },
				{ "dtInsuredRetiredDate", dtInsuredRetiredDate },
				{ "nInsuredOccupationId", nInsuredOccupationId },
				{ "strLabCorpPayerCode", strLabCorpPayerCode }
			};
			this.Client.Execute("PatientInsurance/UpdateInsurance", "PUT", dictionary, 0);
		}

		/// <summary>
		/// These parameter names lack the n prefix used elsewhere in this class, and the keys
		/// follow them. PatientInsuranceVerificationId and PatientInsuranceId are therefore sent
		/// spelled exactly this way.
		/// </summary>
		public void UpdateVerificationId(int PatientInsuranceId, int PatientInsuranceVerificationId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "PatientInsuranceVerificationId", PatientInsuranceVerificationId },
				{ "PatientInsuranceId", PatientInsuranceId }
			};
			this.Client.Execute("PatientInsurance/UpdateVerificationId", "PUT", dictionary, 0);
		}

		/// <summary>
		/// Sends nPatientId along with the record id. It targets the "PatientInsurance/Delete"
		/// sub-route rather than the bare "PatientInsurance" route that Insert uses with POST.
		/// </summary>
		public void Delete(int nPatientId, int nPatientInsuranceId)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{ "nPatientId", nPatientId },
				{ "nPatientInsuranceId", nPatientInsuranceId }
			};
			this.Client.Execute("PatientInsurance/Delete", "DELETE", dictionary, 0);
		}
	}
}
