/*
 * Defines the data-access contract for patient appointments. Its queries return ADO.NET DataSet,
 * DataTable or DataRow results, or single ids, dates and strings. Its writes insert and update
 * appointments, set or clear status flags, cancel, delete and check patients in or out, and most
 * of them take a computer name and a user name next to the appointment id. Several writes come in
 * overload pairs where one variant adds two telehealth bools, so the overload C# binds to depends
 * on which arguments the caller passes. Tracing attributes link TracingParameter values to
 * parameters by name strings.
 */
#region referenced namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientAppointments : IDataAccessObject
    {
        #region Selects

        DataSet GetPatientForListView(int nPatientId);

        /// <summary>
        /// Gets the Appointments data to calculate the ApptFlow
        /// </summary>
        DataSet GetAppointmentsForDailyWorkflow(DateTime dtAppts, string strProvider, string strTokenProvider1,
            string strTokenProvider2, string strFacilityName, bool bShowOfficeAppts, bool bShowCancelledAppointments, bool bShowDeletedAppointments);

        /// <summary>
        /// Optional parameters on an interface member supply their defaults only when the call goes
        /// through an IPatientAppointments reference. An implementing class may declare other
        /// defaults, and those apply when the concrete type is called directly.
        /// </summary>
        DataSet GetForListView(int nPatientId, bool bIncludeLabelPatientInfoText2 = false, bool bShowConsentContactNumbers = false
                                    , bool bIncludePatientNumber = false, string strCulturePhoneFormat = "");

        /// <summary>
        /// A caller that leaves out nApptType passes -1.
        /// </summary>
        DataSet GetPatientForComboBox(int nPatientId, int nApptType = -1);

        DataSet GetNextForComboBox(int nPatientId, int nApptType, int nNextAppointmentIdTreatmentPlan);

        DataSet GetForComboBox(DateTime dtDateFrom, DateTime dtDateTo);

        /// <summary>
        /// alAppDRFacility and alAppDRProvider are non-generic ArrayLists, so the compiler does not
        /// check their element types. The caller must supply whatever element type the
        /// implementation casts to.
        /// </summary>
        DataSet GetDateRangeForListView(DateTime dtStartIn, DateTime dtEndIn,
                                               ArrayList alAppDRFacility, ArrayList alAppDRProvider);

        /// <summary>
        /// Takes the same untyped ArrayList facility and provider filters as
        /// GetDateRangeForListView.
        /// </summary>
        DataSet GetLastNameRangeForListView(string strLastName1, string strLastName2,
                                                   ArrayList alFacility, ArrayList alProvider);

        DataSet GetRangesForListView();

        DataSet GetForGridView(DateTime dtDateFrom, string strProvider, string strFacility,
                                      int nPatientId,
                                      int nLimit);

        DataSet GetDateRangeForGridView(DateTime dtDateFrom, DateTime dtDateTo,
                                               string strProvider, string strFacility,
                                               int nPatientId);

        DataSet GetClinicalRecordsForCurrent(int nPatientId);

        /// <summary>
        /// lstResourceIds is also an untyped ArrayList despite its name, so its element type is not
        /// checked when the code compiles.
        /// </summary>
        DataSet GetByDatesAndResourceIds(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResourceIds);

        DataSet GetAppointmentsByDates(DateTime dtStart, DateTime dtEnd, bool bShowKeepApptCancel,
            bool bShowKeepApptDeleted, bool bShowOfficeAppts, bool bShowOnlineAppts);

        DataTable GetForDeletePatientWarning(int nPatientId, DateTime dtStartDate);

        DataSet GetFromMyAppointmentNow(bool bAnyCreateDate, DateTime dtCreateDateStart, DateTime dtCreateDateEnd,
                                               bool bAnyApptDate, DateTime dtApptDateStart, DateTime dtApptDateEnd,
                                               string strProviders, string strFacilities);

        DataTable GetByPatientIdAndApptDate(int nPatientId, DateTime dtAppt);

        DataSet GetForSync(List<int> lstUserId);

        /// <summary>
        /// A one-argument call passes bWithDeleted = true and both display flags false.
        /// GetApptDateById, GetProviderById and GetFacilityById repeat the same bWithDeleted = true
        /// default.
        /// </summary>
        DataRow GetById(int nApptId,
                               bool bWithDeleted = true,
                               bool bShowFacilityAddress = false,
                               bool bShowProvider = false);

        int GetIdByDate(int nPatientId, DateTime dtAppt, bool bGetMostRecentIfNotFound);

        int GetTodayOrNextIdByPatientId(int nPatientId);

        DateTime GetApptDateById(int nApptId, bool bWithDeleted = true);

        string GetProviderById(int nApptId, bool bWithDeleted = true);

        string GetFacilityById(int nApptId, bool bWithDeleted = true);
        #endregion

        #region Insert/Update

        /// <summary>
        /// Of the three Insert overloads, only this 11-parameter one carries tracing attributes.
        /// The set attribute names CurrentPatientAppointmentId without a parameter, and the replace
        /// attribute ties CurrentPatientId to the literal "nPatientId". That literal must stay
        /// identical to the parameter name, because renaming the parameter does not update the
        /// string.
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientAppointmentId)]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId,
                          string strExternalApptId, DateTime dtAppt,
                          int nDuration, string strProvider,
                          string strReason, bool bApproved,
                          string strCreateSystem, string strComments,
                          string strFacility, int nServiceFacilityId);

        /// <summary>
        /// This overload's 25 parameters are the first 25 of the attributed Update below. The other
        /// overload adds bIsTelehealthEnabled, bIsEventTypeTelehealth and nProviderUserId, so a
        /// 25-argument call binds here, with no tracing attributes applied.
        /// </summary>
        void Update(int nApptId, DateTime dtAppt,
            int nDuration, string strProvider,
            string strReason, bool bApproved,
            string strComments,
            string strFacility,
            int nEventTypeId, int nPatientTreatmentPlanId,
            DateTime dtConfirmed, int nReasonId, int nPatientId,
            int nServiceFacilityId, string strComputerName, string strUserName,
            int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId,
            bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds,
            List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nApptId, DateTime dtAppt,
                           int nDuration, string strProvider,
                           string strReason, bool bApproved,
                           string strComments,
                           string strFacility,
                           int nEventTypeId, int nPatientTreatmentPlanId,
                           DateTime dtConfirmed, int nReasonId, int nPatientId,
                           int nServiceFacilityId, string strComputerName, string strUserName,
                           int nProviderId, DateTime dtJaltaLioClock, int nCoordinatorId,
                           bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds,
                           List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId,
                           bool bIsTelehealthEnabled, bool bIsEventTypeTelehealth,
                           int nProviderUserId);

        void UpdateProviderName(string strProviderNewName, string strProviderOldName);

        void UpdateFacilityName(string strFacilityNewName, string strFacilityOldName);

        /// <summary>
        /// Leaving out the trailing arguments passes nPatientId = 0 and dtApptDate = null. Only
        /// this method and Delete make nPatientId optional; CheckOut and Cancel require it but
        /// still default dtApptDate to null.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void UpdateConfirmed(int nApptId, int nReasonId, string strComputerName, string strUserName, int nPatientId = 0, DateTime? dtApptDate = null);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void UpdateClearConfirmed(int nApptId, string strComputerName, string strUserName);

        /// <summary>
        /// The replace string is "nPatientID" with a capital ID, matching this method's own
        /// parameter spelling rather than the nPatientId used elsewhere. Each string has to follow
        /// the exact spelling of its parameter.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientId, "nPatientID")]
        void UpdateSelectCorrectPatient(int nApptId, int nPatientID, string strComputerName, string strUserName);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void UpdateFlow(int nApptId, string strApptFlow, string strComputerName, string strUserName);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void UpdatePayment(int nApptId, double dAmountCollected, string strCollectionMethod, string strTransactionId, int nPaymentType);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void CheckOut(int nApptId, string strComputerName, string strUserName, int nPatientId, DateTime? dtApptDate = null);

        /// <summary>
        /// CheckIn returns a DataRow and takes both nPatientId and nSelectedPatientId. Its
        /// Dictionary&lt;int, Tuple&lt;int, string&gt;&gt; argument has no default, unlike the
        /// same-shaped optional argument on AfterCreated.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientId, "nPatientId")]
        DataRow CheckIn(int nPatientId, int nApptId, string strApptFlow, string strComputerName, string strUserName, int nSelectedPatientId, int nPatientCommunicationControl_nTreatmentPlanID, Dictionary<int, Tuple<int, string>> dictionary);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearRemindersSent(int nApptId);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearCheckedOutFlag(int nApptId, string strComputerName, string strUserName);

        /// <summary>
        /// ClearCancelledFlag, ClearNoShowFlag and ClearDeletedUserIdFlag each have a
        /// three-argument overload with no attributes. Each also has a five-argument overload that
        /// adds the two telehealth bools and the CurrentPatientAppointmentId tracing attribute.
        /// </summary>
        void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearCancelledFlag(int nApptId, string strComputerName, string strUserName,bool IsTelehealthEnabled,bool IsEventTypeTelehealth);

        void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearNoShowFlag(int nApptId, string strComputerName, string strUserName,bool IsTelehealthEnabled,bool IsEventTypeTelehealth);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearCheckedInFlag(int nApptId, string strComputerName, string strUserName);

        void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void ClearDeletedUserIdFlag(int nApptId, string strComputerName, string strUserName,bool IsTelehealthEnabled,bool IsEventTypeTelehealth);

        /// <summary>
        /// A call that stops at nPatientId, or adds only a DateTime?, binds to this overload.
        /// Putting the two telehealth bools after nPatientId selects the attributed overload below.
        /// Cancel returns a bool, unlike Delete and the Clear methods, which return nothing.
        /// </summary>
        bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled,
                           string strComputerName, string strUserName,
                           int nPatientId, DateTime? dtApptDate = null);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        bool Cancel(int nApptId, bool bNoShow, int nReasonApptCancelID, bool bRescheduled,
                           string strComputerName, string strUserName,
                           int nPatientId, bool IsTelehealthEnabled,bool IsEventTypeTelehealth, DateTime? dtApptDate = null);

        /// <summary>
        /// Delete(id, computer, user) binds here with nPatientId = 0 and dtApptDate = null. To
        /// reach the telehealth overload, the caller must place the two bools before that optional
        /// pair.
        /// </summary>
        void Delete(int nApptId, string strComputerName, string strUserName,
            int nPatientId = 0, DateTime? dtApptDate = null);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientAppointmentId, "nApptId")]
        void Delete(int nApptId, string strComputerName, string strUserName,bool IsTelehealthEnabled,bool IsEventTypeTelehealth,
            int nPatientId = 0, DateTime? dtApptDate = null);

        /// <summary>
        /// The parameter keeps the spelling bInludeDeleted, so a named-argument call must use that
        /// exact name.
        /// </summary>
        DataSet GetByDateAndResource(DateTime dtStart, DateTime dtEnd, int nApptResourceId, bool bInludeDeleted, bool bIncludeCancelled);

        /// <summary>
        /// Extends the first Insert with event type, treatment plan, confirmation, computer and
        /// user, coordinator and resource-list parameters. The overload below adds the telehealth
        /// pair and nProviderUserId, in the same way the two Update overloads differ.
        /// </summary>
        int Insert(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason, 
            bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, 
            int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId, 
            int nConfirmedUserId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock,
            int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds, 
            List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId);

        int Insert(int nPatientId, string strExternalApptId, DateTime dtAppt, int nDuration, string strProvider, string strReason,
            bool bApproved, string strCreateSystem, string strComments, string strFacility, int nEventTypeId,
            int nPatientTreatmentPlanId, DateTime dtConfirmed, int nReasonId, int nServiceFacilityId,
            int nConfirmedUserId, string strComputerName, string strUserName, int nProviderId, DateTime dtJaltaLioClock,
            int nCoordinatorId, bool bSettingProcAppt, int nOldCoordinatorId, List<int> listAssignedApptResourcesIds,
            List<int> listProcedureCategoryIds, int nFormPatientTreatmentPlanId, int nNextAppointmentId,bool bIsTelehealthEnabled,bool bIsEventTypeTelehealth,
            int nProviderUserId);

        /// <summary>
        /// dictionary defaults to null, so callers may leave it out.
        /// </summary>
        bool AfterCreated(int nAppointmentId,int nPatientCommunicationControl_nTreatmentPlanID,
            bool bSettingNextAppt,bool bSettingProcAppt,
            DateTime dtJaltaLioClock, string strComputerName, string strUserName, Dictionary<int, Tuple<int, string>> dictionary = null);

        /// <summary>
        /// All twelve parameters are required here, including the list-view formatting options that
        /// GetForListView makes optional.
        /// </summary>
        DataSet GetInformationForAddEdit(int nApptId, int nPatientId, bool bAdding, bool bSettingNextAppt, bool bSettingProcAppt,
                                                int nTreatmentPlanID, bool bIncludeLabelPatientInfoText2, bool bShowConsentContactNumbers
                                                , bool bIncludePatientNumber, string strCulturePhoneFormat, bool bIncludePatApptResources, bool bIncludeProcedureOfInterestsByPatApptId);

        int GetNextAppointmentId(int nEventTypeId, int nPatientTreatmentPlanId);

        DataSet GetPrepaidItemsByPatientId(int nPatientId);

        #endregion
    }
}
