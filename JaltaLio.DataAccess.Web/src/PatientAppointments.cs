/*
 * Wraps the appointment endpoints of a web service as typed C# methods that return a DataSet,
 * DataTable, DataRow, scalar or nothing. Every method takes the same path: it copies its
 * parameters into a Dictionary<string, dynamic> keyed by name, then passes that dictionary, a
 * route beginning with "PatientAppointments" and an HTTP verb string to the inherited Client. The
 * Client method chosen (GetDataSet, GetDataTable, GetDataRow, Execute<T> or Execute) decides the
 * result shape. The class keeps no fields, so calls do not depend on one another and need no set
 * order. Several operations come in pairs where the longer overload adds telehealth values and
 * targets a different route.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Each public method only builds a request and returns what Client gives back. None checks its
	/// arguments, so nulls, zero ids, negative counts and reversed date ranges are sent as given.
	/// Any checking or error reporting happens in Client or at the endpoint.
	/// </summary>
	public class PatientAppointments : DataAccessObject, IPatientAppointments
	{
		/// <summary>
		/// Sends one patient id to the GetPatientForListView route over GET; a call with 42
		/// produces the single pair nPatientId = 42. GetForListView is a separate route that takes
		/// the same id plus display flags.
		/// </summary>
		public DataSet GetPatientForListView(int nPatientId)
		{

            // A collection initializer calls Add once per entry, so a repeated key would throw
            // ArgumentException when the method runs, not when it is built. Every initializer in
            // this class must keep its keys unique.
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId}
            };

            // The endpoint sees the key strings in the dictionary, not the C# parameter names.
            // Renaming a parameter leaves the request unchanged, but editing a key string changes
            // what the endpoint receives.
            return Client.GetDataSet("PatientAppointments/GetPatientForListView", "GET", arguments);
		}

		/// <summary>
		/// Packs the day, three provider strings, a facility name and three visibility flags into
		/// one GET. The flags are passed as plain booleans and nothing is filtered here, so leaving
		/// out office, cancelled or deleted appointments depends on the endpoint acting on them.
		/// </summary>
		public DataSet GetAppointmentsForDailyWorkflow(DateTime dtAppts,
			string strProvider, 
			string strTokenProvider1,
			string strTokenProvider2, 
			string strFacilityName,
			bool bShowOfficeAppts,
			bool bShowCancelledAppointments,
			bool bShowDeletedAppointments)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtAppts", dtAppts},
                {"strProvider", strProvider},
                {"strTokenProvider1", strTokenProvider1},
                {"strTokenProvider2", strTokenProvider2},
                {"strFacilityName", strFacilityName},
                {"bShowOfficeAppts", bShowOfficeAppts},
                {"bShowCancelledAppointments", bShowCancelledAppointments},
                {"bShowDeletedAppointments", bShowDeletedAppointments}
            };

			return Client.GetDataSet("PatientAppointments/GetAppointmentsForDailyWorkflow", "GET", arguments);
		}

		/// <summary>
		/// Optional parameters still appear in the request. GetForListView(7) sends nPatientId = 7,
		/// the three flags as false and strCulturePhoneFormat at its default, so the endpoint
		/// always gets five keys, whatever the caller supplies.
		/// </summary>
		public DataSet GetForListView(int nPatientId, bool bIncludeLabelPatientInfoText2 = false, bool bShowConsentContactNumbers = false, bool bIncludePatientNumber = false, string strCulturePhoneFormat = "")
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"bIncludeLabelPatientInfoText2", bIncludeLabelPatientInfoText2},
                {"bShowConsentContactNumbers", bShowConsentContactNumbers},
                {"bIncludePatientNumber", bIncludePatientNumber},
                {"strCulturePhoneFormat",strCulturePhoneFormat}
            };

            return Client.GetDataSet("PatientAppointments/GetForListView", "GET", arguments);
		}
		
		/// <summary>
		/// nApptType defaults to -1 and is always sent. GetPatientForComboBox(42) produces
		/// nPatientId = 42 and nApptType = -1, so the endpoint cannot tell an omitted type from an
		/// explicit -1. The trailing comma after the last entry is legal C#.
		/// </summary>
		public DataSet GetPatientForComboBox(int nPatientId, int nApptType = -1)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"nApptType", nApptType},
            };

			return Client.GetDataSet("PatientAppointments/GetPatientForComboBox", "GET", arguments);
		}
		
		/// <summary>
		/// Unlike GetPatientForComboBox, nApptType has no default here, so every caller must name a
		/// type along with the patient id and the treatment-plan appointment id.
		/// </summary>
		public DataSet GetNextForComboBox(int nPatientId, int nApptType, int nNextAppointmentIdTreatmentPlan)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"nApptType", nApptType},
                {"nNextAppointmentIdTreatmentPlan",nNextAppointmentIdTreatmentPlan}
            };

            return Client.GetDataSet("PatientAppointments/GetNextForComboBox", "GET", arguments);
		}

		/// <summary>
		/// dtDateFrom and dtDateTo are sent unchanged, with their time parts. A pair where the
		/// start comes after the end is not swapped or rejected here.
		/// </summary>
		public DataSet GetForComboBox(DateTime dtDateFrom, DateTime dtDateTo)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtDateFrom", dtDateFrom},
                {"dtDateTo", dtDateTo}
            };

            return Client.GetDataSet("PatientAppointments/GetForComboBox", "GET", arguments);
		}

		/// <summary>
		/// Uses POST even though it returns data, as GetLastNameRangeForListView and GetForSync
		/// also do. The two ArrayList filters are placed in the dictionary as object references
		/// next to the date bounds.
		/// </summary>
		public DataSet GetDateRangeForListView(DateTime dtStartIn, DateTime dtEndIn, ArrayList alAppDRFacility, ArrayList alAppDRProvider)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtStartIn", dtStartIn},
                {"dtEndIn", dtEndIn},
                {"alAppDRFacility", alAppDRFacility},
                {"alAppDRProvider", alAppDRProvider}
    };

            return Client.GetDataSet("PatientAppointments/GetDateRangeForListView", "POST", arguments);
		}

		/// <summary>
		/// Sends the two last-name bounds as given, with no trimming, case change or ordering. The
		/// facility and provider ArrayLists travel as dictionary values, in the same way as in
		/// GetDateRangeForListView.
		/// </summary>
		public DataSet GetLastNameRangeForListView(string strLastName1, string strLastName2, ArrayList alFacility, ArrayList alProvider)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"strLastName1", strLastName1},
                {"strLastName2", strLastName2},
                {"alFacility", alFacility},
                {"alProvider", alProvider}
            };

            return Client.GetDataSet("PatientAppointments/GetLastNameRangeForListView", "POST", arguments);
		}

		/// <summary>
		/// The only method here that passes null in place of an argument dictionary. Client
		/// therefore receives null, not an empty dictionary, for this route.
		/// </summary>
		public DataSet GetRangesForListView()
		{
			return Client.GetDataSet("PatientAppointments/GetRangesForListView", "GET", null);
		}

		/// <summary>
		/// nLimit is sent without clamping, so zero or a negative value reaches the endpoint
		/// unchanged. The trailing comma after the last entry is legal C#.
		/// </summary>
		public DataSet GetForGridView(DateTime dtDateFrom, string strProvider, string strFacility, int nPatientId, int nLimit)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtDateFrom", dtDateFrom},
                {"strProvider", strProvider},
                {"strFacility", strFacility},
                {"nPatientId", nPatientId},
                {"nLimit", nLimit},
            };

            return Client.GetDataSet("PatientAppointments/GetForGridView", "GET", arguments);
		}

		/// <summary>
		/// Takes the same provider, facility and patient filters as GetForGridView, but replaces
		/// nLimit with an end date and targets its own GridView route.
		/// </summary>
		public DataSet GetDateRangeForGridView(DateTime dtDateFrom, DateTime dtDateTo, string strProvider, string strFacility, int nPatientId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtDateFrom", dtDateFrom},
                {"dtDateTo", dtDateTo},
                {"strProvider", strProvider},
                {"strFacility", strFacility},
                {"nPatientId", nPatientId}
            };

            return Client.GetDataSet("PatientAppointments/GetDateRangeForGridView", "GET", arguments);
		}

		/// <summary>
		/// A one-key GET. The patient id is the only input, and the route name alone selects which
		/// clinical records come back.
		/// </summary>
		public DataSet GetClinicalRecordsForCurrent(int nPatientId)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId}
            };

            return Client.GetDataSet("PatientAppointments/GetClinicalRecordsForCurrent", "GET", arguments);
		}

		/// <summary>
		/// Unlike the other range queries that carry an ArrayList, this one uses GET. How the
		/// resource-id list is encoded for that verb is left to Client.
		/// </summary>
		public DataSet GetByDatesAndResourceIds(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResourceIds)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtStartDate", dtStartDate},
                {"dtEndDate", dtEndDate},
                {"lstResourceIds", lstResourceIds}
            };

            return Client.GetDataSet("PatientAppointments/GetByDatesAndResourceIds", "GET", arguments);
		}

		/// <summary>
		/// The four booleans are independent keys. Office and online can both be false, or both
		/// true, in the same request, and this method does not reconcile them.
		/// </summary>
		public DataSet GetAppointmentsByDates(DateTime dtStart, DateTime dtEnd, bool bShowKeepApptCancel, bool bShowKeepApptDeleted, bool bShowOfficeAppts, bool bShowOnlineAppts)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtStart", dtStart},
                {"dtEnd", dtEnd},
                {"bShowKeepApptCancel", bShowKeepApptCancel},
                {"bShowKeepApptDeleted", bShowKeepApptDeleted},
                {"bShowOfficeAppts", bShowOfficeAppts},
                {"bShowOnlineAppts", bShowOnlineAppts}
            };

            return Client.GetDataSet("PatientAppointments/GetAppointmentsByDates", "GET", arguments);
		}

		/// <summary>
		/// Calls GetDataTable rather than GetDataSet, so callers get a single table for the patient
		/// and start date, not a set of tables.
		/// </summary>
		public DataTable GetForDeletePatientWarning(int nPatientId, DateTime dtStartDate)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"dtStartDate", dtStartDate}
            };

            return Client.GetDataTable("PatientAppointments/GetForDeletePatientWarning", "GET", arguments);
        }

		/// <summary>
		/// Both date pairs are sent even when the matching bAny flag is true; the dates are never
		/// dropped here. Because they are non-nullable DateTime parameters, callers must still pass
		/// a value, such as default(DateTime). Providers and facilities go as single strings, not
		/// as the ArrayList filters used by other methods.
		/// </summary>
		public DataSet GetFromMyAppointmentNow(
			bool bAnyCreateDate,
			DateTime dtCreateDateStart,
			DateTime dtCreateDateEnd,
			bool bAnyApptDate,
			DateTime dtApptDateStart,
			DateTime dtApptDateEnd,
			string strProviders,
			string strFacilities)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"bAnyCreateDate", bAnyCreateDate},
                {"dtCreateDateStart", dtCreateDateStart},
                {"dtCreateDateEnd", dtCreateDateEnd},
                {"bAnyApptDate", bAnyApptDate},
                {"dtApptDateStart", dtApptDateStart},
                {"dtApptDateEnd", dtApptDateEnd},
                {"strProviders", strProviders},
                {"strFacilities", strFacilities}
    };

            return Client.GetDataSet("PatientAppointments/GetFromMyAppointmentNow", "GET", arguments);

        }

		/// <summary>
		/// dtAppt keeps its time part when sent, and whether the match uses only the date is not
		/// decided here. The result comes through GetDataTable as one table.
		/// </summary>
		public DataTable GetByPatientIdAndApptDate(int nPatientId, DateTime dtAppt)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"dtAppt", dtAppt}
            };

           return Client.GetDataTable("PatientAppointments/GetByPatientIdAndApptDate", "GET", arguments);
           
        }

		/// <summary>
		/// The user-id list is sent over POST as it stands. An empty list or a null reference
		/// reaches Client unchanged.
		/// </summary>
		public DataSet GetForSync(List<int> lstUserId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"lstUserId", lstUserId}
            };

			return Client.GetDataSet("PatientAppointments/GetForSync", "POST", arguments);
		}

		/// <summary>
		/// Shares the bare "PatientAppointments" route with the 11-parameter Insert (POST), the
		/// 25-parameter Update (PUT) and the 5-parameter Delete (DELETE), so the verb alone selects
		/// the operation. bWithDeleted defaults to true, so GetById(9) also asks for a deleted
		/// appointment, and the result comes back as one DataRow.
		/// </summary>
		public DataRow GetById(int nApptId, bool bWithDeleted = true, bool bShowFacilityAddress = false, bool bShowProvider = false)
		{

            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"bWithDeleted", bWithDeleted},
                {"bShowFacilityAddress", bShowFacilityAddress},
                {"bShowProvider",bShowProvider}
            };

            return Client.GetDataRow("PatientAppointments", "GET", arguments); ;
		}
		
		/// <summary>
		/// Execute&lt;int&gt; turns the response into an int id. bGetMostRecentIfNotFound is only
		/// passed on, so the value returned when no appointment matches dtAppt is set by the
		/// endpoint.
		/// </summary>
		public int GetIdByDate(int nPatientId, DateTime dtAppt, bool bGetMostRecentIfNotFound)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"dtAppt", dtAppt},
                {"bGetMostRecentIfNotFound", bGetMostRecentIfNotFound}
            };

            return Client.Execute<int>("PatientAppointments/GetIdByDate", "GET", arguments);
		}

		/// <summary>
		/// Gets an int id for a single patient. Choosing between today's appointment and a later
		/// one happens at the endpoint, not in this method.
		/// </summary>
		public int GetTodayOrNextIdByPatientId(int nPatientId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId}
            };

            return Client.Execute<int>("PatientAppointments/GetTodayOrNextIdByPatientId", "GET", arguments);
		}

		/// <summary>
		/// Execute&lt;DateTime&gt; returns a DateTime value. As with GetById, bWithDeleted defaults
		/// to true, so GetApptDateById(9) also looks at deleted appointments.
		/// </summary>
		public DateTime GetApptDateById(int nApptId, bool bWithDeleted = true)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"bWithDeleted", bWithDeleted}
            };

            return Client.Execute<DateTime>("PatientAppointments/GetApptDateById", "GET", arguments);
		}

		/// <summary>
		/// Sends the same id and bWithDeleted pair as GetApptDateById and GetFacilityById; only the
		/// route and the string result type differ.
		/// </summary>
		public string GetProviderById(int nApptId, bool bWithDeleted = true)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"bWithDeleted", bWithDeleted}
            };

            return Client.Execute<string>("PatientAppointments/GetProviderById", "GET", arguments);
		}

		/// <summary>
		/// Mirrors GetProviderById on its own route. Both default bWithDeleted to true.
		/// </summary>
		public string GetFacilityById(int nApptId, bool bWithDeleted = true)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"bWithDeleted", bWithDeleted}
            };

            return Client.Execute<string>("PatientAppointments/GetFacilityById", "GET", arguments);
		}

		/// <summary>
		/// The shortest of three Insert overloads. None of the three has optional parameters, so C#
		/// picks one by argument count: 11 arguments bind here (POST to the bare route), 27 bind
		/// the InsertInformation form and 30 bind InsertInformation2. The new id is read back
		/// through Execute&lt;int&gt;.
		/// </summary>
		public int Insert(
			int nPatientId,			
			string strExternalApptId,
			DateTime dtAppt,
			int nDuration,
			string strProvider,
			string strReason,
			bool bApproved,
			string strCreateSystem,
			string strComments,
			string strFacility,
			int nServiceFacilityId
			)
		{
            // Each of the 11 parameters maps one to one to a key of the same spelling. Event type,
            // treatment plan, confirmation and audit values are not sent by this overload.
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"strExternalApptId", strExternalApptId},
                {"dtAppt", dtAppt},
                {"nDuration", nDuration},
                {"strProvider", strProvider},
                {"strReason", strReason},
                {"bApproved", bApproved},
                {"strCreateSystem", strCreateSystem},
                {"strComments", strComments},
                {"strFacility", strFacility},
                {"nServiceFacilityId", nServiceFacilityId}
            };

            return Client.Execute<int>("PatientAppointments", "POST", arguments);
		}

		/// <summary>
		/// Takes 25 arguments and sends PUT to the bare "PatientAppointments" route. nApptId
		/// selects the row but sits after dtConfirmed in the initializer; a dictionary is looked up
		/// by key, so an entry's position does not matter. With no optional parameters, this
		/// overload binds only when exactly 25 arguments are given.
		/// </summary>
		public void Update(			
			int nApptId,
			DateTime dtAppt,
			int nDuration,
			string strProvider,
			string strReason,
			bool bApproved,
			string strComments,
			string strFacility,
			int nEventTypeId,
			int nPatientTreatmentPlanId,
			DateTime dtConfirmed,
			int nReasonId,
			int nPatientId,
			int nServiceFacilityId,
			string strComputerName,
			string strUserName,
			int nProviderId,
			DateTime dtJaltaLioClock,
			int nCoordinatorId,
			bool bSettingProcAppt,
			int nOldCoordinatorId,
			List<int> listAssignedApptResourcesIds,
			List<int> listProcedureCategoryIds,
			int nFormPatientTreatmentPlanId,
			int nNextAppointmentId
			)
		{
            // nCoordinatorId and nOldCoordinatorId are both sent, as are the two id lists. The
            // lists go in as references and may be null or empty, with no check here.
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtAppt", dtAppt},
                {"nDuration", nDuration},
                {"strProvider", strProvider},
                {"strReason", strReason},
                {"bApproved", bApproved},
                {"strComments", strComments},
                {"strFacility", strFacility},
                {"nEventTypeId", nEventTypeId},
                {"nPatientTreatmentPlanId", nPatientTreatmentPlanId},
                {"dtConfirmed", dtConfirmed},
                {"nApptId", nApptId},
                {"nReasonId", nReasonId},
                {"nPatientId", nPatientId},
                {"nServiceFacilityId", nServiceFacilityId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nProviderId", nProviderId},
                {"dtJaltaLioClock", dtJaltaLioClock},
                {"nCoordinatorId", nCoordinatorId},
                {"bSettingProcAppt", bSettingProcAppt},
                {"nOldCoordinatorId", nOldCoordinatorId},
                {"listAssignedApptResourcesIds", listAssignedApptResourcesIds},
                {"listProcedureCategoryIds", listProcedureCategoryIds},
                {"nFormPatientTreatmentPlanId", nFormPatientTreatmentPlanId},
                {"nNextAppointmentId", nNextAppointmentId}
            };

            Client.Execute("PatientAppointments", "PUT", arguments);
		}

		/// <summary>
		/// Sends the same 25 keys plus bIsTelehealthEnabled, bIsEventTypeTelehealth and
		/// nProviderUserId, using PUT to "PatientAppointments/Update" instead of the bare route. It
		/// binds only when all 28 arguments are supplied.
		/// </summary>
		public void Update(
			int nApptId,
			DateTime dtAppt,
			int nDuration,
			string strProvider,
			string strReason,
			bool bApproved,
			string strComments,
			string strFacility,
			int nEventTypeId,
			int nPatientTreatmentPlanId,
			DateTime dtConfirmed,
			int nReasonId,
			int nPatientId,
			int nServiceFacilityId,
			string strComputerName,
			string strUserName,
			int nProviderId,
			DateTime dtJaltaLioClock,
			int nCoordinatorId,
			bool bSettingProcAppt,
			int nOldCoordinatorId,
			List<int> listAssignedApptResourcesIds,
			List<int> listProcedureCategoryIds,
			int nFormPatientTreatmentPlanId,
			int nNextAppointmentId,
			bool bIsTelehealthEnabled,
			bool bIsEventTypeTelehealth,
			int nProviderUserId
			)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtAppt", dtAppt},
                {"nDuration", nDuration},
                {"strProvider", strProvider},
                {"strReason", strReason},
                {"bApproved", bApproved},
                {"strComments", strComments},
                {"strFacility", strFacility},
                {"nEventTypeId", nEventTypeId},
                {"nPatientTreatmentPlanId", nPatientTreatmentPlanId},
                {"dtConfirmed", dtConfirmed},
                {"nApptId", nApptId},
                {"nReasonId", nReasonId},
                {"nPatientId", nPatientId},
                {"nServiceFacilityId", nServiceFacilityId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nProviderId", nProviderId},
                {"dtJaltaLioClock", dtJaltaLioClock},
                {"nCoordinatorId", nCoordinatorId},
                {"bSettingProcAppt", bSettingProcAppt},
                {"nOldCoordinatorId", nOldCoordinatorId},
                {"listAssignedApptResourcesIds", listAssignedApptResourcesIds},
                {"listProcedureCategoryIds", listProcedureCategoryIds},
                {"nFormPatientTreatmentPlanId", nFormPatientTreatmentPlanId},
                {"nNextAppointmentId", nNextAppointmentId},
                {"bIsTelehealthEnabled", bIsTelehealthEnabled},
                {"bIsEventTypeTelehealth", bIsEventTypeTelehealth},
                {"nProviderUserId", nProviderUserId}
            };

            Client.Execute("PatientAppointments/Update", "PUT", arguments);
		}

		/// <summary>
		/// The new name comes first and the old name second. Both are strings, so passing them in
		/// reverse order still compiles and requests the opposite rename.
		/// </summary>
		public void UpdateProviderName(string strProviderNewName, string strProviderOldName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"strProviderNewName", strProviderNewName},
                {"strProviderOldName", strProviderOldName}
            };

            Client.Execute("PatientAppointments/UpdateProviderName", "PUT", arguments);
		}

		/// <summary>
		/// Same shape as UpdateProviderName, new name before old. Reversing the arguments compiles
		/// and reverses the rename.
		/// </summary>
		public void UpdateFacilityName(string strFacilityNewName, string strFacilityOldName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"strFacilityNewName", strFacilityNewName},
                {"strFacilityOldName", strFacilityOldName}
            };

            Client.Execute("PatientAppointments/UpdateFacilityName", "PUT", arguments);
		}

		/// <summary>
		/// nPatientId defaults to 0 and dtApptDate to null, and both are always placed in the
		/// dictionary. UpdateConfirmed(5, 2, pc, user) therefore sends nPatientId = 0 and a null
		/// dtApptDate instead of leaving those keys out.
		/// </summary>
		public void UpdateConfirmed(int nApptId, int nReasonId, string strComputerName, string strUserName, int nPatientId = 0, DateTime? dtApptDate = null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nReasonId", nReasonId},
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nPatientId", nPatientId},
                {"dtApptDate",dtApptDate}
            };

            Client.Execute("PatientAppointments/UpdateConfirmed", "PUT", arguments);
		}

		/// <summary>
		/// Sends only the appointment id and the audit pair of computer and user name; unlike
		/// UpdateConfirmed, no reason id is involved.
		/// </summary>
		public void UpdateClearConfirmed(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/UpdateClearConfirmed", "PUT", arguments);
		}

		/// <summary>
		/// The patient key is spelled nPatientID with a capital D, unlike nPatientId elsewhere, and
		/// is sent with that spelling. The two ids are both int, so swapping them at a call site
		/// still compiles.
		/// </summary>
		public void UpdateSelectCorrectPatient(int nApptId, int nPatientID, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientID", nPatientID},
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/UpdateSelectCorrectPatient", "PUT", arguments);
		}

		/// <summary>
		/// strApptFlow is passed as free text. This method checks nothing about which flow values
		/// are allowed.
		/// </summary>
		public void UpdateFlow(int nApptId, string strApptFlow, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strApptFlow", strApptFlow},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/UpdateFlow", "PUT", arguments);
		}

		/// <summary>
		/// The amount goes as a double, so values such as 0.10 are not held exactly in binary.
		/// Unlike most updates here, no computer or user name is sent.
		/// </summary>
		public void UpdatePayment(int nApptId, double dAmountCollected, string strCollectionMethod, string strTransactionId, int nPaymentType)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dAmountCollected", dAmountCollected},
                {"strCollectionMethod", strCollectionMethod},
                {"strTransactionId", strTransactionId},
                {"nApptId", nApptId},
                {"nPaymentType", nPaymentType}
            };

            Client.Execute("PatientAppointments/UpdatePayment", "PUT", arguments);
		}

		/// <summary>
		/// nPatientId is required but dtApptDate is optional. CheckOut(5, pc, user, 12) sends
		/// dtApptDate as null.
		/// </summary>
		public void CheckOut(int nApptId, string strComputerName, string strUserName, int nPatientId, DateTime? dtApptDate = null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nPatientId", nPatientId},
                {"dtApptDate", dtApptDate}
            };

            Client.Execute("PatientAppointments/CheckOut", "PUT", arguments);
		}

		/// <summary>
		/// Returns one DataRow through GetDataRow, using GET. It sends both nPatientId and
		/// nSelectedPatientId, and the whole Dictionary&lt;int, Tuple&lt;int, string&gt;&gt; goes
		/// as a single argument value under the key "dictionary".
		/// </summary>
		public DataRow CheckIn(int nPatientId, int nApptId, string strApptFlow, string strComputerName, string strUserName, int nSelectedPatientId, int nPatientCommunicationControl_nTreatmentPlanID, Dictionary<int, Tuple<int, string>> dictionary)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"nApptId", nApptId},
                {"strApptFlow", strApptFlow},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nSelectedPatientId", nSelectedPatientId},
                {"nPatientCommunicationControl_nTreatmentPlanID", nPatientCommunicationControl_nTreatmentPlanID},
                {"dictionary", dictionary}
            };

            return Client.GetDataRow("PatientAppointments/CheckIn", "GET", arguments);
		}

		/// <summary>
		/// Needs only the appointment id; no computer or user name goes with this request.
		/// </summary>
		public void ClearRemindersSent(int nApptId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId}
            };

            Client.Execute("PatientAppointments/ClearRemindersSent", "PUT", arguments);
		}

		/// <summary>
		/// One of several clear-flag methods with the same three keys (id, computer, user). Only
		/// the route tells them apart, so calling the wrong method clears a different flag with no
		/// error here.
		/// </summary>
		public void ClearCheckedOutFlag(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/ClearCheckedOutFlag", "PUT", arguments);
		}

		/// <summary>
		/// The 3-argument form targets ClearCancelledFlag. Adding the two telehealth booleans
		/// selects the overload below, which targets ClearCancelledFlag2.
		/// </summary>
		public void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/ClearCancelledFlag", "PUT", arguments);
		}

		/// <summary>
		/// The telehealth keys are spelled IsTelehealthEnabled and IsEventTypeTelehealth, without
		/// the b prefix used by Update and Insert, and are sent exactly as spelled.
		/// </summary>
		public void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"IsTelehealthEnabled", IsTelehealthEnabled},
                {"IsEventTypeTelehealth", IsEventTypeTelehealth}
            };

            Client.Execute("PatientAppointments/ClearCancelledFlag2", "PUT", arguments);
		}

		/// <summary>
		/// Targets ClearNoShowFlag with the id and audit pair. Supplying the two telehealth
		/// booleans binds the overload below instead.
		/// </summary>
		public void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/ClearNoShowFlag", "PUT", arguments);
		}

		/// <summary>
		/// Same keys as the telehealth ClearCancelledFlag, sent to the route ClearNoShowFlag2.
		/// </summary>
		public void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"IsTelehealthEnabled", IsTelehealthEnabled},
                {"IsEventTypeTelehealth", IsEventTypeTelehealth}
            };

            Client.Execute("PatientAppointments/ClearNoShowFlag2", "PUT", arguments);
		}

		/// <summary>
		/// Has no telehealth overload, so clearing the checked-in flag always uses this 3-key
		/// request.
		/// </summary>
		public void ClearCheckedInFlag(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/ClearCheckedInFlag", "PUT", arguments);
		}

		/// <summary>
		/// Base form targeting ClearDeletedUserIdFlag. Passing two extra booleans switches to the
		/// ClearDeletedUserIdFlag2 overload below.
		/// </summary>
		public void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName}
            };

            Client.Execute("PatientAppointments/ClearDeletedUserIdFlag", "PUT", arguments);
		}

		/// <summary>
		/// Sends the two telehealth booleans under the unprefixed keys shared by the other "2"
		/// routes.
		/// </summary>
		public void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, bool IsEventTypeTelehealth)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"IsTelehealthEnabled", IsTelehealthEnabled},
                {"IsEventTypeTelehealth", IsEventTypeTelehealth}
            };

            Client.Execute("PatientAppointments/ClearDeletedUserIdFlag2", "PUT", arguments);
		}

		/// <summary>
		/// Returns the endpoint's bool through Execute&lt;bool&gt;. Overload choice example:
		/// Cancel(5, false, 3, false, pc, user, 12) binds here, with dtApptDate null. Cancel(5,
		/// false, 3, false, pc, user, 12, true, false) binds Cancel2, because a bool in the eighth
		/// position cannot convert to DateTime?.
		/// </summary>
		public bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled, string strComputerName, string strUserName, int nPatientId, DateTime? dtApptDate=null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"bNoShow", bNoShow},
                {"nApptId", nApptId},
                {"nReasonApptCancelID", nReasonApptCancelID},
                {"bRescheduled", bRescheduled},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nPatientId", nPatientId},
                {"dtApptDate", dtApptDate}
            };

            return Client.Execute<bool>("PatientAppointments/Cancel", "PUT", arguments);
		}

		/// <summary>
		/// Sends the same keys as Cancel plus the two telehealth booleans, targeting the Cancel2
		/// route.
		/// </summary>
		public bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled, string strComputerName, string strUserName, int nPatientId, bool IsTelehealthEnabled, bool IsEventTypeTelehealth, DateTime? dtApptDate = null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"bNoShow", bNoShow},
                {"nApptId", nApptId},
                {"nReasonApptCancelID", nReasonApptCancelID},
                {"bRescheduled", bRescheduled},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nPatientId", nPatientId},
                {"IsTelehealthEnabled", IsTelehealthEnabled},
                {"IsEventTypeTelehealth", IsEventTypeTelehealth},
                {"dtApptDate", dtApptDate}
            };

            return Client.Execute<bool>("PatientAppointments/Cancel2", "PUT", arguments);
		}

		/// <summary>
		/// Sends DELETE to the bare route. Delete(5, pc, user) binds here with nPatientId 0 and
		/// dtApptDate null. Delete(5, pc, user, true, false) binds the telehealth overload, since
		/// bool does not convert to int.
		/// </summary>
		public void Delete(int nApptId, string strComputerName, string strUserName, int nPatientId=0, DateTime? dtApptDate = null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nPatientId", nPatientId},
                {"dtApptDate", dtApptDate}
            };

            Client.Execute("PatientAppointments", "DELETE", arguments);
		}

		/// <summary>
		/// Targets "PatientAppointments/Delete" rather than the bare route. nPatientId and
		/// dtApptDate stay optional and are still sent at 0 and null when omitted.
		/// </summary>
		public void Delete(int nApptId, string strComputerName, string strUserName, bool IsTelehealthEnabled, 
            bool IsEventTypeTelehealth, int nPatientId = 0, DateTime? dtApptDate = null )
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"IsTelehealthEnabled", IsTelehealthEnabled},
                {"IsEventTypeTelehealth", IsEventTypeTelehealth},
                {"nPatientId", nPatientId},
                {"dtApptDate", dtApptDate}
            };

            Client.Execute("PatientAppointments/Delete", "DELETE", arguments);
		}
		/// <summary>
		/// The key bInludeDeleted matches the parameter's spelling and is sent that way, so the
		/// endpoint receives exactly that name.
		/// </summary>
		public DataSet GetByDateAndResource(DateTime dtStart, DateTime dtEnd, int nApptResourceId, bool bInludeDeleted, bool bIncludeCancelled)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"dtStart", dtStart},
                {"dtEnd", dtEnd},
                {"nApptResourceId", nApptResourceId},
                {"bInludeDeleted", bInludeDeleted},
                {"bIncludeCancelled", bIncludeCancelled}
            };

            return Client.GetDataSet("PatientAppointments/GetByDateAndResource", "GET", arguments);
		}

		/// <summary>
		/// With 27 arguments, this overload adds event type, treatment plan, confirmation,
		/// coordinator, resource and audit values to the basic insert, and posts to
		/// InsertInformation. It returns the int that Execute&lt;int&gt; yields.
		/// </summary>
		public int Insert(
		int nPatientId,
		string strExternalApptId,
		DateTime dtAppt,
		int nDuration,
		string strProvider,
		string strReason,
		bool bApproved,
		string strCreateSystem,
		string strComments,
		string strFacility,
		int nEventTypeId,
		int nPatientTreatmentPlanId,
		DateTime dtConfirmed,
		int nReasonId,
		int nServiceFacilityId,
		int nConfirmedUserId,
		string strComputerName,
		string strUserName,
		int nProviderId,
		DateTime dtJaltaLioClock,
		int nCoordinatorId,
		bool bSettingProcAppt,
		int nOldCoordinatorId,
		List<int> listAssignedApptResourcesIds,
		List<int> listProcedureCategoryIds,
		int nFormPatientTreatmentPlanId,
		int nNextAppointmentId	
			)
		{
            // Unlike Update, nConfirmedUserId, strExternalApptId and strCreateSystem are sent
            // here, and nApptId is not, since the row does not exist yet.
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"strExternalApptId", strExternalApptId},
                {"dtAppt", dtAppt},
                {"nDuration", nDuration},
                {"strProvider", strProvider},
                {"strReason", strReason},
                {"bApproved", bApproved},
                {"strCreateSystem", strCreateSystem},
                {"strComments", strComments},
                {"strFacility", strFacility},
                {"nEventTypeId", nEventTypeId},
                {"nPatientTreatmentPlanId", nPatientTreatmentPlanId},
                {"dtConfirmed", dtConfirmed},
                {"nReasonId", nReasonId},
                {"nServiceFacilityId", nServiceFacilityId},
                {"nConfirmedUserId", nConfirmedUserId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nProviderId", nProviderId},
                {"dtJaltaLioClock", dtJaltaLioClock},
                {"nCoordinatorId", nCoordinatorId},
                {"bSettingProcAppt", bSettingProcAppt},
                {"nOldCoordinatorId", nOldCoordinatorId},
                {"listAssignedApptResourcesIds", listAssignedApptResourcesIds},
                {"listProcedureCategoryIds", listProcedureCategoryIds},
                {"nFormPatientTreatmentPlanId", nFormPatientTreatmentPlanId},
                {"nNextAppointmentId", nNextAppointmentId}
            };

            return Client.Execute<int>("PatientAppointments/InsertInformation", "POST", arguments);
		}

		/// <summary>
		/// With 30 arguments, this overload sends the 27 keys of the overload above plus
		/// bIsTelehealthEnabled, bIsEventTypeTelehealth and nProviderUserId, and posts to
		/// InsertInformation2.
		/// </summary>
		public int Insert(
		int nPatientId,
		string strExternalApptId,
		DateTime dtAppt,
		int nDuration,
		string strProvider,
		string strReason,
		bool bApproved,
		string strCreateSystem,
		string strComments,
		string strFacility,
		int nEventTypeId,
		int nPatientTreatmentPlanId,
		DateTime dtConfirmed,
		int nReasonId,
		int nServiceFacilityId,
		int nConfirmedUserId,
		string strComputerName,
		string strUserName,
		int nProviderId,
		DateTime dtJaltaLioClock,
		int nCoordinatorId,
		bool bSettingProcAppt,
		int nOldCoordinatorId,
		List<int> listAssignedApptResourcesIds,
		List<int> listProcedureCategoryIds,
		int nFormPatientTreatmentPlanId,
		int nNextAppointmentId,
		bool bIsTelehealthEnabled,
		bool bIsEventTypeTelehealth,
		int nProviderUserId
		)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"strExternalApptId", strExternalApptId},
                {"dtAppt", dtAppt},
                {"nDuration", nDuration},
                {"strProvider", strProvider},
                {"strReason", strReason},
                {"bApproved", bApproved},
                {"strCreateSystem", strCreateSystem},
                {"strComments", strComments},
                {"strFacility", strFacility},
                {"nEventTypeId", nEventTypeId},
                {"nPatientTreatmentPlanId", nPatientTreatmentPlanId},
                {"dtConfirmed", dtConfirmed},
                {"nReasonId", nReasonId},
                {"nServiceFacilityId", nServiceFacilityId},
                {"nConfirmedUserId", nConfirmedUserId},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"nProviderId", nProviderId},
                {"dtJaltaLioClock", dtJaltaLioClock},
                {"nCoordinatorId", nCoordinatorId},
                {"bSettingProcAppt", bSettingProcAppt},
                {"nOldCoordinatorId", nOldCoordinatorId},
                {"listAssignedApptResourcesIds", listAssignedApptResourcesIds},
                {"listProcedureCategoryIds", listProcedureCategoryIds},
                {"nFormPatientTreatmentPlanId", nFormPatientTreatmentPlanId},
                {"nNextAppointmentId", nNextAppointmentId},
                {"bIsTelehealthEnabled", bIsTelehealthEnabled},
                {"bIsEventTypeTelehealth", bIsEventTypeTelehealth},
                {"nProviderUserId", nProviderUserId}
            };

            return Client.Execute<int>("PatientAppointments/InsertInformation2", "POST", arguments);
        }

		/// <summary>
		/// dictionary defaults to null and is still placed in the request as a null value. The
		/// endpoint's answer comes back as a bool through Execute&lt;bool&gt;, using POST.
		/// </summary>
		public bool AfterCreated(int nAppointmentId, int nPatientCommunicationControl_nTreatmentPlanID, bool bSettingNextAppt, bool bSettingProcAppt, DateTime dtJaltaLioClock, string strComputerName, string strUserName, Dictionary<int, Tuple<int, string>> dictionary= null)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nAppointmentId", nAppointmentId},
                {"nPatientCommunicationControl_nTreatmentPlanID", nPatientCommunicationControl_nTreatmentPlanID},
                {"bSettingNextAppt", bSettingNextAppt},
                {"bSettingProcAppt", bSettingProcAppt},
                {"dtJaltaLioClock", dtJaltaLioClock},
                {"strComputerName", strComputerName},
                {"strUserName", strUserName},
                {"dictionary", dictionary}
            };

            return Client.Execute<bool>("PatientAppointments/AfterCreated", "POST", arguments);
		}

		/// <summary>
		/// None of the 12 parameters is optional, so every caller supplies them all. bAdding is
		/// sent together with nApptId, and which of the two the endpoint relies on is not decided
		/// here.
		/// </summary>
		public DataSet GetInformationForAddEdit(int nApptId, int nPatientId, bool bAdding, bool bSettingNextAppt, bool bSettingProcAppt, int nTreatmentPlanID, bool bIncludeLabelPatientInfoText2, bool bShowConsentContactNumbers, bool bIncludePatientNumber, string strCulturePhoneFormat, bool bIncludePatApptResources, bool bIncludeProcedureOfInterestsByPatApptId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nApptId", nApptId},
                {"nPatientId", nPatientId},
                {"bAdding", bAdding},
                {"bSettingNextAppt", bSettingNextAppt},
                {"bSettingProcAppt", bSettingProcAppt},
                {"nTreatmentPlanID", nTreatmentPlanID},
                {"bIncludeLabelPatientInfoText2", bIncludeLabelPatientInfoText2},
                {"bShowConsentContactNumbers", bShowConsentContactNumbers},
                {"bIncludePatientNumber", bIncludePatientNumber},
                {"strCulturePhoneFormat", strCulturePhoneFormat},
                {"bIncludePatApptResources", bIncludePatApptResources},
                {"bIncludeProcedureOfInterestsByPatApptId", bIncludeProcedureOfInterestsByPatApptId}
            };

            return Client.GetDataSet("PatientAppointments/GetInformationForAddEdit", "GET", arguments);
		}

        
        /// <summary>
        /// Sends an event type and a treatment-plan id and returns the int that Execute&lt;int&gt;
        /// yields.
        /// </summary>
        public int GetNextAppointmentId(int nEventTypeId, int nPatientTreatmentPlanId)
        {
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nEventTypeId", nEventTypeId},
                {"nPatientTreatmentPlanId", nPatientTreatmentPlanId}
            };

            return Client.Execute<int>("PatientAppointments/GetNextAppointmentId", "GET", arguments);
        }

	
		/// <summary>
		/// An explicit interface implementation, so it has no public access through the class.
		/// Calling x.GetPrepaidItemsByPatientId(1) on a PatientAppointments variable is a compile
		/// error, while ((IPatientAppointments)x).GetPrepaidItemsByPatientId(1) works.
		/// </summary>
		DataSet IPatientAppointments.GetPrepaidItemsByPatientId(int nPatientId)
		{
            Dictionary<string, dynamic> arguments = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId}
            };

            return Client.GetDataSet("PatientAppointments/GetPrepaidItemsByPatientId", "GET", arguments);
		}

		
	}
}
