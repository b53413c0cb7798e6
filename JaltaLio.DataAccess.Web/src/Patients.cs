/*
 * Gives the rest of the program one method per patient operation, and every method works the same
 * way. It copies its arguments into a new dictionary keyed by fixed strings, then hands that
 * dictionary to Client together with a route string that starts with "Patients" and an HTTP verb
 * name. Client's GetDataSet, GetDataSets, GetDataTable, GetDataRow, Execute<T> or plain Execute
 * does the work, and the method returns that call's result unchanged. No method checks its
 * arguments, keeps state or reshapes the result, so the methods can be called in any order. The
 * key strings, the route and the verb are what reach Client, so renaming a C# parameter changes
 * nothing that is sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.DataAccess.Patients.Search;
using JaltaLio.DataAccess.Patients.Duplicates;
using JaltaLio.DataAccess.Patients.Add;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Holds no fields of its own; every member is a stateless pass-through to Client, so a new
	/// operation is added by copying one method and changing its keys, route, verb and the Client
	/// method that matches the return type.
	/// </summary>
	public class Patients : DataAccessObject, IPatients
	{
		/// <summary>
		/// Sends the last and first names under the keys strLastName and strFirstName with GET, and
		/// returns Client's DataSet as is.
		/// </summary>
		public DataSet GetCanfieldForListView(string strLastName, string strFirstName)
		{
			// The collection initializer calls Add for each entry, so a repeated key would throw
			// ArgumentException when the method runs, not when it compiles; each dictionary in
			// this class lists distinct keys.
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName }
			};
			// The route string, not the method name, selects the operation; the two are kept
			// identical here but differ in a few methods further down.
			return Client.GetDataSet("Patients/GetCanfieldForListView", "GET", parameters);
		}

		/// <summary>
		/// Takes the same two keys as the method above but uses a different route, so the result
		/// sets of the two can differ even for identical names.
		/// </summary>
		public DataSet GetForFillListView(string strLastName, string strFirstName)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName }
			};
			return Client.GetDataSet("Patients/GetForFillListView", "GET", parameters);
		}

		public DataSet GetForAddressBookListView(int nCurrentPatientId, string strFilter)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nCurrentPatientId", nCurrentPatientId },
				{ "strFilter", strFilter }
			};
			return Client.GetDataSet("Patients/GetForAddressBookListView", "GET", parameters);
		}

		/// <summary>
		/// An empty, non-null dictionary is still passed, so Client receives the same argument
		/// shape as in the methods that have parameters.
		/// </summary>
		public DataSet GetWithMyJaltaLioId()
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
			};
			return Client.GetDataSet("Patients/GetWithMyJaltaLioId", "GET", parameters);
		}

		/// <summary>
		/// Uses the route Patients/GetAll, not one named after the method, so a search for the
		/// route text will not find this method by name.
		/// </summary>
		public DataSet GetForExports()
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
			};
			return Client.GetDataSet("Patients/GetAll", "GET", parameters);
		}

		/// <summary>
		/// Like the two methods above, it sends no filter at all, so the size of the result depends
		/// only on what the route returns.
		/// </summary>
		public DataSet GetIdAll()
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
			};
			return Client.GetDataSet("Patients/GetIdAll", "GET", parameters);
		}

		/// <summary>
		/// The only one of the clinical list-view methods that also sends a culture code; the other
		/// three send nPatientId alone.
		/// </summary>
		public DataSet GetClinicalInformationCurrentMedicalForListViews(int nPatientId, string strCultureCode)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strCultureCode", strCultureCode }
			};
			return Client.GetDataSet("Patients/GetClinicalInformationCurrentMedicalForListViews", "GET", parameters);
		}

		public DataSet GetClinicalInformationAestheticsForListViews(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetClinicalInformationAestheticsForListViews", "GET", parameters);
		}

		public DataSet GetClinicalInformationMedicalHistoryForListViews(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetClinicalInformationMedicalHistoryForListViews", "GET", parameters);
		}

		public DataSet GetClinicalInformationCarePlanForListViews(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetClinicalInformationCarePlanForListViews", "GET", parameters);
		}

		/// <summary>
		/// Sends both the patient id and the appointment id, each under its own key.
		/// </summary>
		public DataSet GetClinicalSummaries(int nPatientId, int nApptId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "nApptId", nApptId }
			};
			return Client.GetDataSet("Patients/GetClinicalSummaries", "GET", parameters);
		}

		public DataSet GetCommunicationsHub(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetCommunicationsHub", "GET", parameters);
		}

		public DataSet GetSelfInformation(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetSelfInformation", "GET", parameters);
		}

		/// <summary>
		/// The only method that calls GetDataSets and returns an array. How many sets it holds and
		/// in what order is decided by Client's result, not here.
		/// </summary>
		public DataSet[] GetRegistrationInformation(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSets("Patients/GetRegistrationInformation", "GET", parameters);
		}

		public DataSet GetContactInformation(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSet("Patients/GetContactInformation", "GET", parameters);
		}

		public DataSet GetConsentInformation(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSet("Patients/GetConsentInformation", "GET", parameters);
		}

		/// <summary>
		/// Returns a single DataTable rather than a DataSet, through GetDataTable.
		/// </summary>
		public DataTable GetForCareCreditById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataTable("Patients/GetForCareCreditById", "GET", parameters);
		}

		/// <summary>
		/// Both zip values are sent whatever bUpdateZip holds; the flag travels beside them and is
		/// not checked here, so a false flag with filled zips still sends the zips.
		/// </summary>
		public void UpdateForCareCredit(int nPatientId, bool bUpdateZip, string strZip, string strZip4)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "bUpdateZip", bUpdateZip },
				{ "strZip", strZip },
				{ "strZip4", strZip4 },
			};
			Client.Execute("Patients/UpdateForCareCredit", "PUT", parameters);
		}

		/// <summary>
		/// Wraps the whole request object under the single key "request" and posts it. The response
		/// is typed through Execute&lt;SearchResponse&gt;, the same pattern that Duplicates and Add
		/// follow.
		/// </summary>
		public SearchResponse Search(SearchRequest request)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "request", request }
			};
			return Client.Execute<SearchResponse>("Patients/Search", "POST", parameters);
		}

		/// <summary>
		/// Same single "request" key and POST as Search, typed to DuplicatesResponse.
		/// </summary>
		public DuplicatesResponse Duplicates(DuplicatesRequest request)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "request", request }
			};
			return Client.Execute<DuplicatesResponse>("Patients/Duplicates", "POST", parameters);
		}

		/// <summary>
		/// Same pattern again, typed to AddResponse, and posted to Patients/Add rather than the
		/// bare Patients route that Insert uses.
		/// </summary>
		public AddResponse Add(AddRequest request)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "request", request }
			};
			return Client.Execute<AddResponse>("Patients/Add", "POST", parameters);
		}

		/// <summary>
		/// Sends the id, system string and points flag with GET; Select2 below adds a list under a
		/// fourth key and switches to POST.
		/// </summary>
		public DataSet Select(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strSystem", strSystem },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices }
			};
			return Client.GetDataSet("Patients/Select", "GET", parameters);
		}

		/// <summary>
		/// Every method in this class that takes a List&lt;int&gt; sends it with POST, and this one
		/// follows that pattern. A null list is stored in the dictionary as null, because nothing
		/// here checks it.
		/// </summary>
		public DataSet Select2(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices, List<int> lstMostRecentPatient)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strSystem", strSystem },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "lstMostRecentPatient", lstMostRecentPatient }
			};
			return Client.GetDataSet("Patients/Select2", "POST", parameters);
		}

		public DataSet GetGeneralInformation(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSet("Patients/GetGeneralInformation", "GET", parameters);
		}

		public DataSet GetContactInformationDetails(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSet("Patients/GetContactInformationDetails", "GET", parameters);
		}

		/// <summary>
		/// The parameters come in first-then-last order, opposite to most methods here. Each value
		/// is stored under the key of its own name, so swapping the two arguments at a call site
		/// would send each name under the wrong key.
		/// </summary>
		public DataSet GetAllByFirstAndLastName(string strFirstName, string strLastName)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
			};
			return Client.GetDataSet("Patients/GetAllByFirstAndLastName", "GET", parameters);
		}

		/// <summary>
		/// Sends the undeleted flag and the free-text search string; the string is passed as given,
		/// with no trimming or null check.
		/// </summary>
		public DataSet GetSearchPatients(bool bUndeletedPatient, string strSearch)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "bUndeletedPatient", bUndeletedPatient },
				{ "strSearch", strSearch },
			};
			return Client.GetDataSet("Patients/GetSearchPatients", "GET", parameters);
		}

		/// <summary>
		/// The list goes under the key lstPatientIds. Sister methods use lstPatientId,
		/// listPatientIds and lstMostRecentPatient, so a key cannot be copied from one method to
		/// another.
		/// </summary>
		public DataSet GetForBatchProcessing(List<int> lstPatientIds)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "lstPatientIds", lstPatientIds },
			};
			return Client.GetDataSet("Patients/GetForBatchProcessing", "POST", parameters);
		}

		/// <summary>
		/// bShowAll defaults to true, so a call that gives only the id still sends both keys.
		/// GetByPatientId below takes the same keys but a different route.
		/// </summary>
		public DataRow GetById(int nPatientId, bool bShowAll = true)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "bShowAll", bShowAll }
			};
			return Client.GetDataRow("Patients/GetById", "GET", parameters);
		}

		/// <summary>
		/// Not the same call as GetForFillListView despite the close name. It sends six keys,
		/// including a non-nullable date of birth, so a caller always supplies some DateTime.
		/// </summary>
		public DataSet GetFillForListView(string strLastName, string strFirstName, string strFormerName, DateTime dtDOB, int nOtherType, string strOtherValue)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "strFormerName", strFormerName },
				{ "dtDOB", dtDOB },
				{ "nOtherType", nOtherType },
				{ "strOtherValue", strOtherValue },
			};
			return Client.GetDataSet("Patients/GetFillForListView", "GET", parameters);
		}

		/// <summary>
		/// Posts the id list and returns one DataTable through GetDataTable, not a DataSet.
		/// </summary>
		public DataTable GetForSelectPatientContextMenu(List<int> lstPatientIds)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "lstPatientIds", lstPatientIds }
			};
			return Client.GetDataTable("Patients/GetForSelectPatientContextMenu", "POST", parameters);
		}

		/// <summary>
		/// Identical keys and default to GetById, but it reaches the route Patients/GetByPatientId,
		/// so the two can return different rows.
		/// </summary>
		public DataRow GetByPatientId(int nPatientId, bool bShowAll = true)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "bShowAll", bShowAll }
			};
			return Client.GetDataRow("Patients/GetByPatientId", "GET", parameters);
		}

		public DataRow GetPatientNameAndAddress(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataRow("Patients/GetPatientNameAndAddress", "GET", parameters);
		}

		/// <summary>
		/// Returns an int through Execute&lt;int&gt; with GET; the count comes straight from Client
		/// with no post-processing.
		/// </summary>
		public int GetCountByPatientCanfield(string strLastName, string strFirstName)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName }
			};
			return Client.Execute<int>("Patients/GetCountByPatientCanfield", "GET", parameters);
		}

		/// <summary>
		/// Same two keys as the count method above but a different route, returning a single id as
		/// an int.
		/// </summary>
		public int GetIdByPatientCanfield(string strLastName, string strFirstName)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName }
			};
			return Client.Execute<int>("Patients/GetIdByPatientCanfield", "GET", parameters);
		}

		/// <summary>
		/// Adds the date of birth under dtDOB to the two name keys.
		/// </summary>
		public int GetIdByLastNameAndFirstNameAndDob(string strLastName, string strFirstName, DateTime dtDOB)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
			};
			return Client.Execute<int>("Patients/GetIdByLastNameAndFirstNameAndDob", "GET", parameters);
		}

		/// <summary>
		/// Looks a patient up by a patient-number string rather than the numeric id.
		/// </summary>
		public int GetIdByPatientNum(string strPatientNum)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strPatientNum", strPatientNum }
			};
			return Client.Execute<int>("Patients/GetIdByPatientNum", "GET", parameters);
		}

		/// <summary>
		/// The bool comes straight from Execute&lt;bool&gt;; this method does no comparison of its
		/// own.
		/// </summary>
		public bool Exists(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.Execute<bool>("Patients/Exists", "GET", parameters);
		}

		/// <summary>
		/// Reads the alert state as a bool, while UpdateAlertById below writes it as an int named
		/// nCheck.
		/// </summary>
		public bool GetPatientAlertById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.Execute<bool>("Patients/GetPatientAlertById", "GET", parameters);
		}

		/// <summary>
		/// Returns a non-nullable DateTime from Execute&lt;DateTime&gt;, so the return type has no
		/// null to signal a missing date.
		/// </summary>
		public DateTime GetDobById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.Execute<DateTime>("Patients/GetDobById", "GET", parameters);
		}

		/// <summary>
		/// Inverse of GetIdByMyJaltaLioId below: this one maps the patient id to the other id, and
		/// that one maps back.
		/// </summary>
		public int GetMyJaltaLioIdById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.Execute<int>("Patients/GetMyJaltaLioIdById", "GET", parameters);
		}

		public int GetIdByMyJaltaLioId(int nMyJaltaLioId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nMyJaltaLioId", nMyJaltaLioId },
			};
			return Client.Execute<int>("Patients/GetIdByMyJaltaLioId", "GET", parameters);
		}

		/// <summary>
		/// The name string comes from Execute&lt;string&gt; and is returned without formatting.
		/// </summary>
		public string GetNameById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.Execute<string>("Patients/GetNameById", "GET", parameters);
		}

		/// <summary>
		/// Insert, Update and Delete all use the bare route "Patients"; only the verb (POST, PUT,
		/// DELETE) tells them apart. The two chart-id flags are sent as given, and the new id is
		/// returned as an int.
		/// </summary>
		public int Insert(string strLastName, string strFirstName, DateTime dtDOB, bool bInternalChartId, bool bMedSoftChartId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
				{ "bInternalChartId", bInternalChartId },
				{ "bMedSoftChartId", bMedSoftChartId }
			};
			return Client.Execute<int>("Patients", "POST", parameters);
		}

		/// <summary>
		/// nPatientId is added last, but entries are found by key, not position, so their order in
		/// the initializer does not matter.
		/// </summary>
		public void Update(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
				{ "nPatientId", nPatientId }
			};
			Client.Execute("Patients", "PUT", parameters);
		}

		/// <summary>
		/// Shares its first six keys with UpdateNamesAndDates but uses a different route. The
		/// changed array is passed as-is, with no length or content check here.
		/// </summary>
		public void UpdateChanged(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
				{ "dtDeathDate", dtDeathDate },
				{ "changed", changed },
			};
			Client.Execute("Patients/UpdateChanged", "PUT", parameters);
		}

		/// <summary>
		/// PUT with only the patient id, like UpdateLastUpdated below.
		/// </summary>
		public void UpdateUndeleted(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			Client.Execute("Patients/UpdateUndeleted", "PUT", parameters);
		}

		public void UpdateLastUpdated(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			Client.Execute("Patients/UpdateLastUpdated", "PUT", parameters);
		}

		/// <summary>
		/// The key keeps the casing "iMyJaltaLioID", which differs from the method parameter naming
		/// used elsewhere.
		/// </summary>
		public void UpdateMyJaltaLioId(int nPatientId, int iMyJaltaLioID)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "iMyJaltaLioID", iMyJaltaLioID }
			};
			Client.Execute("Patients/UpdateMyJaltaLioId", "PUT", parameters);
		}
		
		/// <summary>
		/// The route is Patients/UpdateAlertByPatientId, which differs from this method's name.
		/// </summary>
		public void UpdateAlertById(int nPatientId, int nCheck)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "nCheck", nCheck }
			};
			Client.Execute("Patients/UpdateAlertByPatientId", "PUT", parameters);
		}

		/// <summary>
		/// Takes the same from and to ids, under the same keys, as UpdateMergePatient, and returns
		/// a single DataRow.
		/// </summary>
		public DataRow GetPatientsMergeValidations(int nFromPatientId, int nToPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nFromPatientId", nFromPatientId },
				{ "nToPatientId", nToPatientId }
			};
			return Client.GetDataRow("Patients/GetPatientsMergeValidations", "GET", parameters);
		}

		/// <summary>
		/// The timestamp is supplied by the caller and sent under jaltaLioClockDateTime; this
		/// method does not read any clock itself.
		/// </summary>
		public void UpdateMergePatient(int nFromPatientId, int nToPatientId, DateTime jaltaLioClockDateTime)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nFromPatientId", nFromPatientId },
				{ "nToPatientId", nToPatientId },
				{ "jaltaLioClockDateTime", jaltaLioClockDateTime }
			};
			Client.Execute("Patients/UpdateMergePatient", "PUT", parameters);
		}

		/// <summary>
		/// The four audit parameters are optional. When they are left out, the dictionary still
		/// holds the keys, with false or null values. dtOldDOB is nullable, so unlike dtDOB it can
		/// be sent as null.
		/// </summary>
		public void UpdateNamesAndDates(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed, bool bAddClinicalAuditTrail = false, string strOldLastName = null, string strOldFirstName = null, DateTime? dtOldDOB = null)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
				{ "dtDeathDate", dtDeathDate },
				{ "changed", changed },
				{ "bAddClinicalAuditTrail", bAddClinicalAuditTrail },
				{ "strOldLastName", strOldLastName },
				{ "strOldFirstName", strOldFirstName },
				{ "dtOldDOB", dtOldDOB }
			};
			Client.Execute("Patients/UpdateNamesAndDates", "PUT", parameters);
		}

		/// <summary>
		/// DELETE on the bare Patients route with only the id; this method returns nothing.
		/// </summary>
		public void Delete(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			Client.Execute("Patients", "DELETE", parameters);
		}

		/// <summary>
		/// Sends the secure-message flag with the id and returns the counts as a DataSet.
		/// </summary>
		public DataSet GetCommunicationCounts(int nPatientId, bool bShowAllSecureMessages)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "bShowAllSecureMessages", bShowAllSecureMessages }
			};
			return Client.GetDataSet("Patients/GetCommunicationCounts", "GET", parameters);
		}

		public DataSet GetClinicalInformationCounts(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetClinicalInformationCounts", "GET", parameters);
		}

		/// <summary>
		/// Sends eleven values. The two communication type ids are ints from the caller, and each
		/// of the seven section flags goes under its own key, so adding a flag means adding a
		/// parameter, an entry and the route's matching key.
		/// </summary>
		public DataSet GetDataForMainWindowIcons(
			int nPatientId, 
			int communicationTypeIdAlert, 
			int communicationTypeIdSevereAlert, 
			bool bAwardPointsForInsuranceInvoices, 
			bool bMedications,
			bool bSurgery,
			bool bAllergies,
			bool bWarning,
			bool bContactInfo,
			bool bInsurance,
			bool bBalanceDues
		)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "communicationTypeIdAlert", communicationTypeIdAlert },
				{ "communicationTypeIdSevereAlert", communicationTypeIdSevereAlert },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "bMedications", bMedications },
				{ "bSurgery", bSurgery },
				{ "bAllergies", bAllergies },
				{ "bWarning", bWarning },
				{ "bContactInfo", bContactInfo },
				{ "bInsurance", bInsurance },
				{ "bBalanceDues", bBalanceDues }
			};
			return Client.GetDataSet("Patients/GetDataForMainWindowIcons", "GET", parameters);
		}

		/// <summary>
		/// Uses the same nPatientId and strSystem keys as Select, with PUT and no return value.
		/// </summary>
		public void Unselect(int nPatientId, string strSystem)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strSystem", strSystem }
			};
			Client.Execute("Patients/Unselect", "PUT", parameters);
		}

		/// <summary>
		/// Every parameter after the id is optional. The last two entries are listed in the reverse
		/// of the parameter order, which is harmless only because each value is stored under its
		/// own name.
		/// </summary>
		public DataRow GetForLabelById(int nPatientId, bool bIncludeLabelPatientInfoText2 = false, bool bShowConsentContactNumbers = false, bool bIncludePatientNumber = false, string strCulturePhoneFormat = "", bool bIncludeTextPageAvailable = false, bool bIncludeTextPageInfo = false)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "bIncludeLabelPatientInfoText2", bIncludeLabelPatientInfoText2 },
				{ "bShowConsentContactNumbers", bShowConsentContactNumbers },
				{ "bIncludePatientNumber", bIncludePatientNumber },
				{ "strCulturePhoneFormat", strCulturePhoneFormat },
				{ "bIncludeTextPageInfo", bIncludeTextPageInfo },
				{ "bIncludeTextPageAvailable", bIncludeTextPageAvailable }
			};
			return Client.GetDataRow("Patients/GetForLabelById", "GET", parameters);
		}

		/// <summary>
		/// Returns one DataRow of sync information for the patient.
		/// </summary>
		public DataRow GetMyJaltaLioSyncInformationById(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataRow("Patients/GetMyJaltaLioSyncInformationById", "GET", parameters);
		}

		/// <summary>
		/// The computer name and user name come from the caller and are not read here. The int
		/// result is whatever Execute&lt;int&gt; returns from the POST.
		/// </summary>
		public int AddInvoiceItemById(int nPatientId, int nChargeType, int nId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "nChargeType", nChargeType },
				{ "nId", nId },
				{ "bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
				{ "strComputerName", strComputerName },
				{ "strComputerUserName", strComputerUserName }
			};
			return Client.Execute<int>("Patients/AddInvoiceItemById", "POST", parameters);
		}

		/// <summary>
		/// The list key is spelled listPatientIds here, unlike the lst... keys elsewhere.
		/// </summary>
		public DataSet GetForDataGridView(List<int> listPatientIds)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "listPatientIds", listPatientIds }
			};
			return Client.GetDataSet("Patients/GetForDataGridView", "POST", parameters);
		}

		public DataSet GetInfoForPhotoManagement(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetInfoForPhotoManagement", "GET", parameters);
		}

		/// <summary>
		/// Uses the key lstPatientId, singular, like GetPatientInfoForFilters below.
		/// </summary>
		public DataSet GetPatientInfoForCSV(List<int> lstPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "lstPatientId", lstPatientId }
			};
			return Client.GetDataSet("Patients/GetPatientInfoForCSV", "POST", parameters);
		}

		public DataSet GetPatientInfoForFilters(List<int> lstPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "lstPatientId", lstPatientId }
			};
			return Client.GetDataSet("Patients/GetPatientInfoForFilters", "POST", parameters);
		}

		/// <summary>
		/// Sends eleven keys in one POST and returns an int, unlike Insert, which sends five to the
		/// bare Patients route.
		/// </summary>
		public int InsertConsolidated(string strLastName, string strFirstName, DateTime dtDOB, string strMiddleName, string strTitle, string strNickName, string strEmail, string strSex, string strCell, int nProcedureCategoryId, string strNotes)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDOB", dtDOB },
				{ "strMiddleName", strMiddleName },
				{ "strTitle", strTitle },
				{ "strNickName", strNickName },
				{ "strEmail", strEmail },
				{ "strSex", strSex },
				{ "strCell", strCell },
				{ "nProcedureCategoryId", nProcedureCategoryId },
				{ "strNotes", strNotes },
			};
			return Client.Execute<int>("Patients/InsertConsolidated", "POST", parameters);
		}

		/// <summary>
		/// A single-key GET for one patient, returned as a DataSet.
		/// </summary>
		public DataSet GetDataForLabOrder(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
			};
			return Client.GetDataSet("Patients/GetDataForLabOrder", "GET", parameters);
		}

		public DataSet GetDataForCanfield(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataSet("Patients/GetDataForCanfield", "GET", parameters);
		}

		/// <summary>
		/// The date key is spelled dtDob here, while AddOrUpdateFromCanfield and the other methods
		/// use dtDOB.
		/// </summary>
		public DataRow GetIdToAddOrUpdateFromCanfield(string strCanfieldId, string strLastName, string strFirstName, DateTime dtDob)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "strCanfieldId", strCanfieldId },
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "dtDob", dtDob },
			};
			return Client.GetDataRow("Patients/GetIdToAddOrUpdateFromCanfield", "GET", parameters);
		}

		/// <summary>
		/// The only GetDataRow call that uses POST. It sends eighteen values, among them strSSN and
		/// two chart-id flags, each under its own key and without any validation.
		/// </summary>
		public DataRow AddOrUpdateFromCanfield(int nPatientId, string strLastName, string strFirstName, string strMiddleInitial, DateTime dtDOB, string strGender, string strRace, string strSSN, bool bInternalChartId, bool bMedSoftChartId, string strAddress1, string strAddress2, string strCity, string strState, string strPostalCode, string strPhone, string strPhone2, string strCanfieldId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId },
				{ "strLastName", strLastName },
				{ "strFirstName", strFirstName },
				{ "strMiddleInitial", strMiddleInitial },
				{ "dtDOB", dtDOB },
				{ "strGender", strGender },
				{ "strRace", strRace },
				{ "strSSN", strSSN },
				{ "bInternalChartId", bInternalChartId },
				{ "bMedSoftChartId", bMedSoftChartId },
				{ "strAddress1", strAddress1 },
				{ "strAddress2", strAddress2 },
				{ "strCity", strCity },
				{ "strState", strState },
				{ "strPostalCode", strPostalCode },
				{ "strPhone", strPhone },
				{ "strPhone2", strPhone2 },
				{ "strCanfieldId", strCanfieldId }
			};
			return Client.GetDataRow("Patients/AddOrUpdateFromCanfield", "POST", parameters);
		}

		/// <summary>
		/// Fetches one DataRow for the patient with GET.
		/// </summary>
		public DataRow GetDataForCherry(int nPatientId)
		{
			Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
			{
				{ "nPatientId", nPatientId }
			};
			return Client.GetDataRow("Patients/GetDataForCherry", "GET", parameters);
		}
	}
}
