/*
 * Declares the patients data-access contract on IDataAccessObject. It covers name and id lookups,
 * clinical, contact and communication reads for list views, request/response search, duplicate and
 * add calls, inserts, updates, merge and delete. Reads mostly return DataSet, DataRow or
 * DataTable, while single-value getters return int, bool, DateTime or string. Tracing attributes
 * tie CurrentPatientId to nPatientId on Insert (Set form), the Update* members and Delete. The
 * merge pair and the members declared after Delete carry none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Patients.Add;
using JaltaLio.DataAccess.Patients.Duplicates;
using JaltaLio.DataAccess.Patients.Search;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Patients</c> DAO interface
	/// </summary>
	public interface IPatients : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		DataSet GetCanfieldForListView(string strLastName, string strFirstName);
		DataSet GetForFillListView(string strLastName, string strFirstName);
		DataSet GetForAddressBookListView(int nCurrentPatientId, string strFilter);
		DataSet GetWithMyJaltaLioId();
		DataSet GetForExports();
		DataSet GetIdAll();
		DataSet GetClinicalInformationCurrentMedicalForListViews(int nPatientId, string strCultureCode);
		DataSet GetClinicalInformationAestheticsForListViews(int nPatientId);
		DataSet GetClinicalInformationMedicalHistoryForListViews(int nPatientId);
		DataSet GetClinicalInformationCarePlanForListViews(int nPatientId);
		DataSet GetClinicalSummaries(int nPatientId, int nApptId);
		DataSet GetCommunicationsHub(int nPatientId);
		DataSet GetSelfInformation(int nPatientId);
		/// <summary>
		/// Returns an array of DataSets rather than one, so callers index into it.
		/// </summary>
		DataSet[] GetRegistrationInformation(int nPatientId);
		DataSet GetContactInformation(int nPatientId);
		DataSet GetConsentInformation(int nPatientId);
		DataTable GetForCareCreditById(int nPatientId);
		/// <summary>
		/// Declared among the select methods but writes; bUpdateZip decides, by name, whether
		/// strZip and strZip4 are applied.
		/// </summary>
		void UpdateForCareCredit(int nPatientId, bool bUpdateZip, string strZip, string strZip4);
		/// <summary>
		/// Search, Duplicates and Add take request objects and return response objects from the
		/// Patients.Search, Patients.Duplicates and Patients.Add namespaces instead of raw
		/// DataSets.
		/// </summary>
		SearchResponse Search(SearchRequest request);
		DuplicatesResponse Duplicates(DuplicatesRequest request);
		AddResponse Add(AddRequest request);
		DataSet Select(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices);
		/// <summary>
		/// Same leading parameters as Select, plus a list of patient ids.
		/// </summary>
		DataSet Select2(int nPatientId, string strSystem, bool bAwardPointsForInsuranceInvoices, List<int> lstMostRecentPatient);
		DataSet GetGeneralInformation(int nPatientId);
		DataSet GetContactInformationDetails(int nPatientId);
		DataSet GetAllByFirstAndLastName(string strFirstName, string strLastName);
		DataSet GetSearchPatients(bool bUndeletedPatient, string strSearch);
		DataSet GetForBatchProcessing(List<int> lstPatientIds);
		/// <summary>
		/// bShowAll defaults to true here and in GetByPatientId, so a one-argument call takes that
		/// setting.
		/// </summary>
		DataRow GetById(int nPatientId, bool bShowAll = true);
		DataSet GetFillForListView(string strLastName, string strFirstName, string strFormerName, DateTime dtDOB, int nOtherType, string strOtherValue);
		DataTable GetForSelectPatientContextMenu(List<int> lstPatientIds);
		DataRow GetByPatientId(int nPatientId, bool bShowAll = true);
		DataRow GetPatientNameAndAddress(int nPatientId);
		int GetCountByPatientCanfield(string strLastName, string strFirstName);
		int GetIdByPatientCanfield(string strLastName, string strFirstName);
		int GetIdByLastNameAndFirstNameAndDob(string strLastName, string strFirstName, DateTime dtDOB);
		int GetIdByPatientNum(string strPatientNum);
		bool Exists(int nPatientId);
		bool GetPatientAlertById(int nPatientId);
		/// <summary>
		/// Returns a non-nullable DateTime, so the signature gives no null for a missing date.
		/// </summary>
		DateTime GetDobById(int nPatientId);		
		int GetMyJaltaLioIdById(int nPatientId);
		int GetIdByMyJaltaLioId(int nMyJaltaLioId);
		string GetNameById(int nPatientId);
		#endregion

		#region Insert Methods
		/// <summary>
		/// The Set form names no argument. The two bool flags choose, by name, between chart-id
		/// kinds.
		/// </summary>
		[TracingParameterSet(TracingParameter.CurrentPatientId)]
		int Insert(string strLastName, string strFirstName, DateTime dtDOB, bool bInternalChartId, bool bMedSoftChartId);
		#endregion

		#region Update Methods
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void Update(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB);
		/// <summary>
		/// The signature fixes neither the length nor the index order of changed, so callers must
		/// fill the array in the order the implementation reads it.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateChanged(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed);
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateUndeleted(int nPatientId);
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateLastUpdated(int nPatientId);
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateMyJaltaLioId(int nPatientId, int iMyJaltaLioID);
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateAlertById(int nPatientId, int nCheck);
		/// <summary>
		/// This and UpdateMergePatient take from and to patient ids and carry no tracing
		/// attributes. The merge time is passed in by the caller as jaltaLioClockDateTime.
		/// </summary>
		DataRow GetPatientsMergeValidations(int nFromPatientId, int nToPatientId);
		void UpdateMergePatient(int nFromPatientId, int nToPatientId, DateTime jaltaLioClockDateTime);
		/// <summary>
		/// The old-value parameters are optional, with dtOldDOB nullable, and are paired by name
		/// with bAddClinicalAuditTrail, which defaults to false.
		/// </summary>
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void UpdateNamesAndDates(int nPatientId, string strLastName, string strFirstName, DateTime dtDOB, DateTime dtDeathDate, bool[] changed, bool bAddClinicalAuditTrail = false, string strOldLastName = null, string strOldFirstName = null, DateTime? dtOldDOB = null);
		#endregion

		#region Delete Methods
		[TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
		void Delete(int nPatientId);
		#endregion

		DataSet GetCommunicationCounts(int nPatientId, bool bShowAllSecureMessages);
		DataSet GetClinicalInformationCounts(int nPatientId);
		/// <summary>
		/// Besides the patient id, two communication type ids and nine positional bool flags
		/// follow, so named arguments help keep them straight.
		/// </summary>
		DataSet GetDataForMainWindowIcons(int nPatientId, int communicationTypeIdAlert, int communicationTypeIdSevereAlert, bool bAwardPointsForInsuranceInvoices, bool bMedications, bool bSurgery, bool bAllergies, bool bWarning, bool bContactInfo, bool bInsurance, bool bBalanceDues);
		/// <summary>
		/// Takes the same strSystem argument as Select.
		/// </summary>
		void Unselect(int nPatientId, string strSystem);
		/// <summary>
		/// Every parameter after the id is optional, with false flags and an empty phone-format
		/// string by default.
		/// </summary>
		DataRow GetForLabelById(int nPatientId, bool bIncludeLabelPatientInfoText2 = false, bool bShowConsentContactNumbers = false, bool bIncludePatientNumber = false, string strCulturePhoneFormat = "", bool bIncludeTextPageAvailable = false, bool bIncludeTextPageInfo = false);
		DataRow GetMyJaltaLioSyncInformationById(int nPatientId);
		int AddInvoiceItemById(int nPatientId, int nChargeType, int nId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
		DataSet GetForDataGridView(List<int> listPatientIds);
		DataSet GetInfoForPhotoManagement(int nPatientId);
		DataSet GetPatientInfoForCSV(List<int> lstPatientId);
		DataSet GetPatientInfoForFilters(List<int> lstPatientId);
		/// <summary>
		/// Unlike Insert, this insert carries no tracing attribute.
		/// </summary>
		int InsertConsolidated(string strLastName, string strFirstName, DateTime dtDOB, string strMiddleName, string strTitle, string strNickName, string strEmail, string strSex, string strCell, int nProcedureCategoryId, string strNotes);
		DataSet GetDataForLabOrder(int nPatientId);
		DataSet GetDataForCanfield(int nPatientId);
		/// <summary>
		/// Returns a DataRow keyed on an external id plus name and birth date;
		/// AddOrUpdateFromCanfield then takes an nPatientId with the full demographic set.
		/// </summary>
		DataRow GetIdToAddOrUpdateFromCanfield(string strCanfieldId, string strLastName, string strFirstName, DateTime dtDob);
		DataRow AddOrUpdateFromCanfield(int nPatientId, string strLastName, string strFirstName, string strMiddleInitial, DateTime dtDOB, string strGender, string strRace, string strSSN, bool bInternalChartId, bool bMedSoftChartId, string strAddress1, string strAddress2, string strCity, string strState, string strPostalCode, string strPhone, string strPhone2, string strCanfieldId);
		DataRow GetDataForCherry(int nPatientId);
		#endregion
	}
}
