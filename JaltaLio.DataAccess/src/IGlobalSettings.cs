/*
 * Declares the write side of program-wide settings: one Update method per setting, or per group of
 * settings that are saved together, plus one read method for a token string. Grouped methods take
 * every value of their group in one call, and no parameter is optional, so a caller cannot leave
 * one value out. Any implementer also carries the members of IDataAccessObject and
 * IDataAccessCacheObject.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IGlobalSettings : IDataAccessObject, IDataAccessCacheObject
    {
        void UpdateEmergencyAccessRole(int nRoleId);
        /// <summary>
        /// Both ends of the window are full DateTime values passed as a pair, so changing one end
        /// still requires passing the other.
        /// </summary>
        void UpdateSendingTime(DateTime dtSendingTimeFrom, DateTime dtSendingTimeTo);
        void UpdateDiagnosesAndProceduresToCLinicalInfo(bool bAddAutomatically);
        void UpdateExportImageAsJPEG(bool bExportImageAsJPEG);
        void UpdateUsePrePrintedEnvelope(bool bUsePrePrintedEnvelope);
        void UpdateDefaultProviderFromAppointment(bool bDefaultProviderFromAppt);
        void UpdateDefaultFacilityFromAppointment(bool bDefaultFacilityFromAppt);
        /// <summary>
        /// One bool, then eight color strings in a fixed section order. Because all eight share the
        /// string type, two swapped arguments still compile, so named arguments are the safer way
        /// to call it.
        /// </summary>
        void UpdateSectionColors(bool bUseColoredButtons, string strWorkflowColor, string strPatientsColor, string strSchedulingColor, string strPrescriptionsColor, string strPhotoShootColor, string strDiagnosticsColor, string strChargesColor, string strAdministrationColor);
        void UpdateDefaultStorageIds(int nDefaultDocumentStorageLocationId, int nDefaultMetaDataStorageLocationId);
        void UpdateDefaultCheckInApptFlowId(int nApptFlowStatusId);
        void UpdateDefaultProviderId(int nProviderId);
        void UpdateDefaultFacilityId(int nFacilityId);
        void UpdateDefaultProductFacilityId(int nFacilityId);
        void UpdateDefaultTreatmentPathwayId(int nTreatmentPathwayId);
        void UpdateCustomerId(int nCustomerId);
        void UpdateSureScripts(bool bSureScriptsEnable, string strSureScriptsKey);
        /// <summary>
        /// The SMTP port arrives as a string and the SSL switch as an int, not a bool, so callers
        /// convert to these types first. The template id and the bool at the end sit after the mail
        /// fields in the same call.
        /// </summary>
        void UpdateApptReminderSettings(string EmailFrom, string EmailDisplayName, string SMTPUserName, string SMTPPort, string SMTPServer, int SMTPEnableSsl, string SMTPPassword, int nReminderActionReferToFriendTemplateId, bool bIncludeConfirmedAppointments);
        void UpdateTextNowAutoResponseMessage(string strTextNowAutoResponseMessage);
        /// <summary>
        /// Saves only the on/off switch, while the directories and ids go through
        /// UpdateCblPathElements, so the switch and the details change independently. The same
        /// split holds for UpdateLabCorpEnable and UpdateDPathEnable.
        /// </summary>
        void UpdateCblPathEnable(bool bEnable);
        /// <summary>
        /// Eight positional values: four strings, then four ints, of which the last two are named
        /// as outgoing and incoming message server ids.
        /// </summary>
        void UpdateCblPathElements(string strCblPathClientId, string strCblPathClientName, string strCblPathDirectory, string strCblPathResultsDirectory, int nCblPathProcessingID, int nCblPathDefaultUserForResults, int CBLPathOutgoingHL7MessageServerId, int CBLPathIncomingHL7MessageServerId);
        void UpdateLabCorpEnable(bool bEnable);
        /// <summary>
        /// Fifteen positional values: five strings, two ints, five more strings for the customer's
        /// address and phone, then three ints. The runs of adjacent strings mean misordered
        /// arguments still compile.
        /// </summary>
        void UpdateLabCorpElements(string strLabCorpCustomerSiteId, string strLabCorpCustomerIdNumber, string strLabCorpCustomerName, string strLabCorpOrdersDirectory, string strLabCorpResultsDirectory, int nLabCorpConnectingMethod, int nLabCorpProcessingID, string strLabCorpCustomerAddress, string strLabCorpCustomerCity, string strLabCorpCustomerState, string strLabCorpCustomerZip, string strLabCorpCustomerPhone, int nLabCorpDefaultUserForResults, int LabCorpOutgoingHL7MessageServerId, int LabCorpIncomingHL7MessageServerId);
        void UpdateDPathEnable(bool bEnable);
        void UpdateDPathElements(string strDPathClientName, string strDPathAccountNumber, string strDPathOrdersDirectory, string strDPathResultsDirectory, int nDPathProcessingID, int nDPathDefaultUserForResults, int DPathOutgoingHL7MessageServerId, int DPathIncomingHL7MessageServerId);
        void UpdateForceStickyNoteRemainOpen(bool bval);
        void UpdateTaskShowIconForOnlyNewAlerts(bool bChecked);
        void UpdatePhrConnectionStrings(string strPhrUserName, string strPhrPassword, string strPhrUrl);
        void UpdateMyfaxSettings(string MyFaxBillingCode, string MyFaxFrom, int MyFaxWorkFlowDocumentViewId, int MyFaxCoverPageDocumentTemplateId);
        void UpdateDefaultCultureId(int nCultureId);
        /// <summary>
        /// UpdatePracticeOperationsOthers also takes a time clock flag, so this setting can be
        /// written through either method.
        /// </summary>
        void UpdateEnableTimeClock(bool bEnableTimeClock);
        void UpdateDirectIntegrations(bool bCanfieldEnabled, bool bCanfieldSyncPatientsAuto, string strCanfieldUsername, string strCanfieldPassword);
        /// <summary>
        /// Thirteen values in this order: three bools, an int, four bools, two strings and three
        /// bools.
        /// </summary>
        void UpdatePracticeOperationsOthers(bool bEmergencyAccessEnabled, bool bTimeClockEnabled, bool bGiftCardValidationEnabled, int nAppendToNameDocument, bool bImportTiffAsScannedDocument, bool bChartIdBasedInternalId, bool bPatientNumberBasedInternalId, bool bChartIDInBlueBar, string strPhotoNOWDirectory, string strPhotoNOWDefaultTab, bool bDisableVisualStylesInHeader, bool bClinicalRecordsRequiredOnNewDate, bool bAcceptGratuityEnabled);
        void UpdateCMS1500AccountNo(int nCMS1500AccountNo);
        void UpdateDisablePaymentDateCalendar(bool bDisablePaymentDateCalendar);
        void UpdateENSAccountDefault(int nENSAccountId);
        /// <summary>
        /// Sixteen values: seven point amounts as doubles, eight bool switches, then one more
        /// double. By name the last bool, bAccrueIfPointsUsed, has no matching amount, so the
        /// doubles and bools do not pair up by position.
        /// </summary>
        void UpdateAwardPoints(double nAwardProcedurePoints, double nAwardproductspoints, double nAwardorPoints, double nAwardAnesthesiaPoints, double nAwardAssistantPoints, double nAwardRecoveryPoints, double nReferralAwardPointsValue, bool bUseAwardProcedurePoints, bool bUseAwardproductspoints, bool bUseAwardorPoints, bool bUseAwardAnesthesiaPoints, bool bUseAwardAssistantPoints, bool bUseAwardRecoveryPoints, bool bUseReferral, bool bAccrueIfPointsUsed, double valueAwardPoint);
        void UpdateFacilityDiscountReasonId(int nFacilityDiscountReasonId);
        void UpdateConsultCreditAsDiscount(bool bConsultCreditAsDiscount);
        void UpdateAutoCloseCashDrawer(bool bAutoCloseCashDrawer);
        void UpdatePatientDocumentViewForPhotoSerach(int nPatientDocumentViewId);
        void UpdateDocumentHeaderDefault(int nDefaultDocumentHeaderId);
        void UpdateUseDocumentHeadersFrom(int nUseDocumentHeadersFrom);
        void UpdateAutoSkipStepsWithoutConsent(bool bAutoSkipSteps);
        void UpdateDefaultEmailApptConfirmReasonId(int nApptConfirmReasonId);
        void UpdateDefaultTextApptConfirmReasonId(int nApptConfirmReasonId);
        void UpdateDefaultApptConfirmReasonId(int nApptConfirmReasonId);
        void UpdateDefaultApptCancelReasonId(int nApptCancelReasonId);
        void UpdateEventTypeRemindersSentErrorsUpdated(bool bValue);
        void UpdateCreateInvoicePromptOnCancelNoShow(bool bCreateInvoicePromptOnCancelNoShow);
        void UpdateEmailServerId(int nEmailServerId);
        /// <summary>
        /// Four image ids in male and female pairs, injectables first and laser treatments second.
        /// All four are ints, so only their order tells them apart.
        /// </summary>
        void UpdateDefaultMaleFemaleImages(int nDefaultMaleInjectableImageId, int nDefaultFemaleInjectableImageId, int nDefaultMaleLaserTreatmentImageId, int nDefaultFemaleLaserTreatmentImageId);
        void UpdateCareCreditEnableQuickScreen(bool bCareCreditEnableQuickScreen);

        /// <summary>
        /// The only member here that returns a value; every other member is void and takes the new
        /// value in.
        /// </summary>
        string GetGooglePlacesAPIToken();
    }
}
