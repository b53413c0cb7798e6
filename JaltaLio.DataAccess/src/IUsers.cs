/*
 * Declares the data-access contract for user records. It covers lookups by user id that return
 * scalar ids, rows or data sets, inserts and disables, and many targeted updates to settings,
 * passwords and external logins. Data passes as ADO.NET DataRow and DataSet objects. The broad
 * Update sets every field in one call, while each Update*Tab method writes one group of fields, so
 * a caller can save one screen tab without supplying the others.
 */
using System;
using System.Collections.Generic;
using JaltaLio.Tracing;

using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Also inherits IDataAccessObject and IDataAccessCacheObject, so an implementation must
    /// satisfy their members as well as the ones listed here.
    /// </summary>
    public interface IUsers : IDataAccessObject, IDataAccessCacheObject
	{
        #region "methods"
        int GetSignatureStorageIdById(int nUserId);
        int GetEmailNowSignatureStorageIdById(int nUserId);
        /// <summary>
        /// Returns a whole DataRow rather than an int like the two lookups above, so callers read
        /// the column they need from the row.
        /// </summary>
        DataRow GetDictionaryStorageIdById(int nUserId);
        DataSet GetAdditionalDataToLoadUser(int nUserId);
        List<string> UpdatePasswordsByPractice(string strPracticeId);
        int Insert(string strUserName, string strPassword, string strEmail);
        /// <summary>
        /// Most of this long positional list is runs of bool and string parameters, so two swapped
        /// arguments still compile; named arguments at call sites guard against that. The order
        /// also differs from UpdateUserTab, where strUserTitle and nCultureId sit in other places.
        /// </summary>
        void Update(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, string strMobileAddress, bool bDisabled, int nDefaultPatientView, int nDefaultWorkflowView, bool bLimitByProvider, bool bLimitByFacility, int nAutoTimeout, string strLanguageCode, int nPathwayScheduleView, int nAutoDrugCheck, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData, string strUserTitle, int nDefaultDocumentTab, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode, int nCultureId, string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strRampUserId, string strRampPassword, string strDirectMessageEmail, string strCalendarName, string strGoogleAddress, bool bAllSyncAppointmentResources, bool bCommunicationAdmin, bool bSyncAdditionalFields, string strSMTPUser, string strSMTPPassword, bool bUseEmailAsOutgoingEmail);
        /// <summary>
        /// Carries fields that Update lacks, such as bFinancialAdmin, bAllowIphone, bAllowIpad and
        /// strNewPassword. It leaves out the provider, facility and external-login fields, which
        /// the three tab methods below cover.
        /// </summary>
        void UpdateUserTab(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, bool bUseEmailAsOutgoingEmail, string strUserTitle, string strSMTPUser, int nCultureId, string strSMTPPassword, bool bDisabled, string strMobileAddress, int nDefaultWorkflowView, int nDefaultPatientView, int nDefaultDocumentTab, int nPathwayScheduleView, int nAutoDrugCheck, string strLanguageCode, int nAutoTimeout, bool bCommunicationAdmin, bool bFinancialAdmin,bool bAllowIphone, bool bAllowIpad, string strNewPassword);
        void UpdateProvidersTab(int nUserId, bool bLimitByProvider, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData);
        void UpdateFacilitiesTab(int nUserId, bool bLimitByFacility, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData);
        void UpdateTOPSLoginTab(int nUserId, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode,string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strDirectMessageEmail, string strCalendarName,bool bSyncAdditionalFields, string strGoogleAddress, bool bAllSyncAppointmentResources, string strTelehealthFirstName, string strTelehealthLastName, string strTelehealthEmailAddress);
        /// <summary>
        /// dbClusters defaults to null, and optional values are compiled into each call site from
        /// this interface type, so a changed default takes effect in callers only once they are
        /// recompiled.
        /// </summary>
        void UpdatePasswordInAllGroupPractices(int nUserId, string strPassword, Dictionary<string, string> dbClusters = null);
        void UpdatePassword(int nUserId, string strPassword);
        /// <summary>
        /// This setter and several below take no user id, so the caller does not choose which user
        /// they change.
        /// </summary>
        void UpdateSchedulerPrinter(string strDefaultSchedulerPrinter);
        void UpdateDefaultSchedulerReport(int nReportId);
        void UpdateDefaultFavorite(int nDefaultFavoriteId);
        void UpdateIsEnrolled(int nUserID, bool isEnrolled);
        void UpdateTimeClock(int nUserId, bool bEnableTimeClock);
        void DeleteEmailNowSignature(int nUserId);
        void DeleteSignatureStorageId(int nUserId);
        DataSet GetForPracticesApp(string strPracticeName);
        /// <summary>
        /// Two DateTime ranges sit side by side as positional parameters of one type, so start and
        /// end dates can be swapped without a compile error.
        /// </summary>
        DataRow GetAllValuesForNotificationBarIcons(DateTime dtPatientTreatmentPlanStepRangeEndDate, DateTime dtPatientClinicalRemindersStart, DateTime dtPatientClinicalRemindersEnd, bool bShowAllSecureMessages, bool bRetrieveReceivedCounts = true);
        DataRow GetTasksPtComValuesForNotificationBarIcons();
        bool IsPasswordValid(string strPassword);
        void UpdateReleaseNotesNoShow(bool bReleaseNotesNoShow);
        void UpdateTermsAndConditionsAgree(bool bTermsAndConditionsAgree);
        void DismissLoginAnnouncementScreen();
        void CloseOpenedRecords(string strComputerName);
        bool Disable(int nUserId);
        void Replace(int nOldUserId, int nNewUserId);
        void TelehealthEnroll(int nUserId, string strEmail, string strFirstName, string strLastName);
        void TelehealthUpdate(int nUserId, string strEmail, string strFirstName, string strLastName);
        void TelehealthEnable(int nUserId);
        void TelehealthDisable(int nUserId, bool disabledPractice);
        string TelehealthAuthorizeURL();
        void UpdateEmailServerId(int nUserId, int nEmailServerId);
        void CopyToAllGroupPractices(string strUserName, string strPassword, Dictionary<string, string> dbClusters = null);
        void UpdateCognito(string strUserName, string strPassword);
        void SetupEmailSending();
        void UpdateHasUserRegistration(string membershipUserName, int userId, bool value);
        void UpdatePhoneNumber(string membershipUserName, int userId, string phoneNumber);
        #endregion
    }
}
