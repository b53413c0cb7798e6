/*
 * Reads and writes the application's global settings through a shared client. Get fetches them as
 * a DataSet by name, and GetGooglePlacesAPIToken reads a single string with a GET. Every other
 * method sends one group of settings as a PUT. Each update packs its arguments into a dictionary
 * keyed by the parameter names and posts it to a route made of "GlobalSettings/" and the method's
 * own name. It then clears the "GlobalSettings" cache entry when a cache client exists. The clear
 * runs only after Execute returns, so a failed request leaves the cache as it was and the
 * exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Implements IGlobalSettings on top of DataAccessObject and keeps no fields of its own. No
    /// method depends on another having run first, and nothing is batched: changing two groups of
    /// settings takes two PUTs and two cache clears, and either may fail on its own.
    /// </summary>
    public class GlobalSettings : DataAccessObject, IGlobalSettings
    {
        /// <summary>
        /// Returns whatever the client yields for the dataset name "GlobalSettings". Every update
        /// below passes that same string to ClearCache, so renaming it in one place without the
        /// others would leave the name read here and the key cleared out of step.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("GlobalSettings");
        }

        /// <summary>
        /// Sends one role id under the key "nRoleId". Zero, negative or unknown ids are not checked
        /// here; the endpoint decides what they mean.
        /// </summary>
        public void UpdateEmergencyAccessRole(int nRoleId)
        {
            // The key strings are the field names the endpoint receives and match the parameter
            // names exactly, casing included. Renaming a parameter leaves its key unchanged, but
            // editing a key changes what is sent. The initializer adds each entry in turn, so a
            // repeated key would throw before any request went out.
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nRoleId", nRoleId }
            };

            // Execute runs before the cache clear. If it throws, nothing here catches it, the
            // clear below is skipped, and the caller gets the exception.
            this.Client.Execute("GlobalSettings/UpdateEmergencyAccessRole", "PUT", oProperties);
            // Because of the null-conditional call, with no cache client configured nothing is
            // cleared and no exception is raised. If ClearCache itself throws, the PUT has already
            // been sent, so the caller sees an error for a change that already reached the
            // endpoint.
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Both bounds go out as DateTime values. Nothing checks that From comes before To, so a
        /// window of 08:00 to 20:00 and a reversed one of 20:00 to 08:00 are forwarded alike, and
        /// the date part is not removed.
        /// </summary>
        public void UpdateSendingTime(DateTime dtSendingTimeFrom, DateTime dtSendingTimeTo)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "dtSendingTimeFrom", dtSendingTimeFrom },
                 { "dtSendingTimeTo", dtSendingTimeTo }
            };

            this.Client.Execute("GlobalSettings/UpdateSendingTime", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The route copies the method name's mixed casing "CLinical" exactly. Changing that
        /// spelling in the route alone would send the request to a different path.
        /// </summary>
        public void UpdateDiagnosesAndProceduresToCLinicalInfo(bool bAddAutomatically)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bAddAutomatically", bAddAutomatically }
            };

            this.Client.Execute("GlobalSettings/UpdateDiagnosesAndProceduresToCLinicalInfo", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag. True and false both go through this same PUT; no separate call clears
        /// the setting.
        /// </summary>
        public void UpdateExportImageAsJPEG(bool bExportImageAsJPEG)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bExportImageAsJPEG", bExportImageAsJPEG }
            };

            this.Client.Execute("GlobalSettings/UpdateExportImageAsJPEG", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// One flag, sent under a key that matches the parameter name.
        /// </summary>
        public void UpdateUsePrePrintedEnvelope(bool bUsePrePrintedEnvelope)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bUsePrePrintedEnvelope", bUsePrePrintedEnvelope }
            };

            this.Client.Execute("GlobalSettings/UpdateUsePrePrintedEnvelope", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The key uses the short form "Appt" while the route spells out "Appointment". The key and
        /// the route are independent strings and each must stay as written.
        /// </summary>
        public void UpdateDefaultProviderFromAppointment(bool bDefaultProviderFromAppt)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bDefaultProviderFromAppt", bDefaultProviderFromAppt }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultProviderFromAppointment", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same shape as the provider version above, but with the facility flag and its own route.
        /// </summary>
        public void UpdateDefaultFacilityFromAppointment(bool bDefaultFacilityFromAppt)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bDefaultFacilityFromAppt", bDefaultFacilityFromAppt }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultFacilityFromAppointment", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Every call carries the flag and all eight colour strings together, so changing one
        /// colour means supplying the current values of the other seven. The strings are forwarded
        /// without parsing, and a null or badly formed colour is not caught here.
        /// </summary>
        public void UpdateSectionColors(bool bUseColoredButtons, string strWorkflowColor, string strPatientsColor, string strSchedulingColor, string strPrescriptionsColor, string strPhotoShootColor, string strDiagnosticsColor, string strChargesColor, string strAdministrationColor)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bUseColoredButtons", bUseColoredButtons },
                 { "strWorkflowColor", strWorkflowColor },
                 { "strPatientsColor", strPatientsColor },
                 { "strSchedulingColor", strSchedulingColor },
                 { "strPrescriptionsColor", strPrescriptionsColor },
                 { "strPhotoShootColor", strPhotoShootColor },
                 { "strDiagnosticsColor", strDiagnosticsColor },
                 { "strChargesColor", strChargesColor },
                 { "strAdministrationColor", strAdministrationColor }
            };

            this.Client.Execute("GlobalSettings/UpdateSectionColors", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Both storage location ids go out in one request. Because both are ints, swapping them in
        /// a positional call compiles without complaint.
        /// </summary>
        public void UpdateDefaultStorageIds(int nDefaultDocumentStorageLocationId, int nDefaultMetaDataStorageLocationId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nDefaultDocumentStorageLocationId", nDefaultDocumentStorageLocationId },
                 { "nDefaultMetaDataStorageLocationId", nDefaultMetaDataStorageLocationId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultStorageIds", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The route says ApptFlowId while the key says nApptFlowStatusId. Only the key name is
        /// what the payload carries.
        /// </summary>
        public void UpdateDefaultCheckInApptFlowId(int nApptFlowStatusId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nApptFlowStatusId", nApptFlowStatusId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultCheckInApptFlowId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one provider id with no range check.
        /// </summary>
        public void UpdateDefaultProviderId(int nProviderId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nProviderId", nProviderId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultProviderId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// UpdateDefaultProductFacilityId below sends the same key "nFacilityId". Only the route
        /// tells the endpoint which default to change.
        /// </summary>
        public void UpdateDefaultFacilityId(int nFacilityId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nFacilityId", nFacilityId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultFacilityId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Identical payload to UpdateDefaultFacilityId. The route alone selects the product
        /// facility default.
        /// </summary>
        public void UpdateDefaultProductFacilityId(int nFacilityId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nFacilityId", nFacilityId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultProductFacilityId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one pathway id with no check.
        /// </summary>
        public void UpdateDefaultTreatmentPathwayId(int nTreatmentPathwayId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nTreatmentPathwayId", nTreatmentPathwayId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultTreatmentPathwayId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one customer id. As in every update here, the cache is cleared only after the PUT
        /// returns.
        /// </summary>
        public void UpdateCustomerId(int nCustomerId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nCustomerId", nCustomerId }
            };

            this.Client.Execute("GlobalSettings/UpdateCustomerId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The flag and the key string always travel together, so even disabling sends a key value,
        /// which may be null.
        /// </summary>
        public void UpdateSureScripts(bool bSureScriptsEnable, string strSureScriptsKey)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bSureScriptsEnable", bSureScriptsEnable },
                 { "strSureScriptsKey", strSureScriptsKey }
            };

            this.Client.Execute("GlobalSettings/UpdateSureScripts", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// SMTPPort is a string and SMTPEnableSsl is an int, and both are forwarded without
        /// conversion or range check. The first seven keys carry no type prefix, unlike the last
        /// two, and all of them must still match exactly. The password string goes into the
        /// dictionary as given.
        /// </summary>
        public void UpdateApptReminderSettings(string EmailFrom, string EmailDisplayName, string SMTPUserName, string SMTPPort, string SMTPServer, int SMTPEnableSsl, string SMTPPassword, int nReminderActionReferToFriendTemplateId, bool bIncludeConfirmedAppointments)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "EmailFrom", EmailFrom },
                 { "EmailDisplayName", EmailDisplayName },
                 { "SMTPUserName", SMTPUserName },
                 { "SMTPPort", SMTPPort },
                 { "SMTPServer", SMTPServer },
                 { "SMTPEnableSsl", SMTPEnableSsl },
                 { "SMTPPassword", SMTPPassword },
                 { "nReminderActionReferToFriendTemplateId", nReminderActionReferToFriendTemplateId },
                 { "bIncludeConfirmedAppointments", bIncludeConfirmedAppointments }
            };

            this.Client.Execute("GlobalSettings/UpdateApptReminderSettings", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The message is sent whole. Length and emptiness are not checked, so an empty string is
        /// forwarded as it is.
        /// </summary>
        public void UpdateTextNowAutoResponseMessage(string strTextNowAutoResponseMessage)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "strTextNowAutoResponseMessage", strTextNowAutoResponseMessage }
            };

            this.Client.Execute("GlobalSettings/UpdateTextNowAutoResponseMessage", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// UpdateCblPathEnable, UpdateLabCorpEnable and UpdateDPathEnable all send the key
        /// "bEnable". Only the route tells the endpoint which integration is being switched.
        /// </summary>
        public void UpdateCblPathEnable(bool bEnable)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bEnable", bEnable }
            };

            this.Client.Execute("GlobalSettings/UpdateCblPathEnable", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Enabling and configuring are separate PUTs, each followed by its own cache clear. This
        /// call carries four strings and then four ints. The two HL7 server id keys start with
        /// "CBLPath", while the others start with "strCblPath" or "nCblPath".
        /// </summary>
        public void UpdateCblPathElements(string strCblPathClientId, string strCblPathClientName, string strCblPathDirectory, string strCblPathResultsDirectory, int nCblPathProcessingID, int nCblPathDefaultUserForResults, int CBLPathOutgoingHL7MessageServerId, int CBLPathIncomingHL7MessageServerId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "strCblPathClientId", strCblPathClientId },
                 { "strCblPathClientName", strCblPathClientName },
                 { "strCblPathDirectory", strCblPathDirectory },
                 { "strCblPathResultsDirectory", strCblPathResultsDirectory },
                 { "nCblPathProcessingID", nCblPathProcessingID },
                 { "nCblPathDefaultUserForResults", nCblPathDefaultUserForResults },
                 { "CBLPathOutgoingHL7MessageServerId", CBLPathOutgoingHL7MessageServerId },
                 { "CBLPathIncomingHL7MessageServerId", CBLPathIncomingHL7MessageServerId }
            };

            this.Client.Execute("GlobalSettings/UpdateCblPathElements", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Shares the "bEnable" key with the other two enable calls; the route picks LabCorp.
        /// </summary>
        public void UpdateLabCorpEnable(bool bEnable)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bEnable", bEnable }
            };

            this.Client.Execute("GlobalSettings/UpdateLabCorpEnable", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends fifteen values: ten strings and five ints, with zip and phone kept as strings. The
        /// parameters come in runs of one type (five strings, two ints, five strings, three ints),
        /// so swapping two positional arguments within a run compiles silently.
        /// </summary>
        public void UpdateLabCorpElements(string strLabCorpCustomerSiteId, string strLabCorpCustomerIdNumber, string strLabCorpCustomerName, string strLabCorpOrdersDirectory, string strLabCorpResultsDirectory, int nLabCorpConnectingMethod, int nLabCorpProcessingID, string strLabCorpCustomerAddress, string strLabCorpCustomerCity, string strLabCorpCustomerState, string strLabCorpCustomerZip, string strLabCorpCustomerPhone, int nLabCorpDefaultUserForResults, int LabCorpOutgoingHL7MessageServerId, int LabCorpIncomingHL7MessageServerId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "strLabCorpCustomerSiteId", strLabCorpCustomerSiteId },
                 { "strLabCorpCustomerIdNumber", strLabCorpCustomerIdNumber },
                 { "strLabCorpCustomerName", strLabCorpCustomerName },
                 { "strLabCorpOrdersDirectory", strLabCorpOrdersDirectory },
                 { "strLabCorpResultsDirectory", strLabCorpResultsDirectory },
                 { "nLabCorpConnectingMethod", nLabCorpConnectingMethod },
                 { "nLabCorpProcessingID", nLabCorpProcessingID },
                 { "strLabCorpCustomerAddress", strLabCorpCustomerAddress },
                 { "strLabCorpCustomerCity", strLabCorpCustomerCity },
                 { "strLabCorpCustomerState", strLabCorpCustomerState },
                 { "strLabCorpCustomerZip", strLabCorpCustomerZip },
                 { "strLabCorpCustomerPhone", strLabCorpCustomerPhone },
                 { "nLabCorpDefaultUserForResults", nLabCorpDefaultUserForResults },
                 { "LabCorpOutgoingHL7MessageServerId", LabCorpOutgoingHL7MessageServerId },
                 { "LabCorpIncomingHL7MessageServerId", LabCorpIncomingHL7MessageServerId }
            };

            this.Client.Execute("GlobalSettings/UpdateLabCorpElements", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Shares the "bEnable" key with the CblPath and LabCorp enable calls; the route picks
        /// DPath.
        /// </summary>
        public void UpdateDPathEnable(bool bEnable)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bEnable", bEnable }
            };

            this.Client.Execute("GlobalSettings/UpdateDPathEnable", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same shape as the CblPath elements call: four strings, then four ints, ending with
        /// outgoing and incoming HL7 server ids whose keys have no type prefix.
        /// </summary>
        public void UpdateDPathElements(string strDPathClientName, string strDPathAccountNumber, string strDPathOrdersDirectory, string strDPathResultsDirectory, int nDPathProcessingID, int nDPathDefaultUserForResults, int DPathOutgoingHL7MessageServerId, int DPathIncomingHL7MessageServerId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "strDPathClientName", strDPathClientName },
                 { "strDPathAccountNumber", strDPathAccountNumber },
                 { "strDPathOrdersDirectory", strDPathOrdersDirectory },
                 { "strDPathResultsDirectory", strDPathResultsDirectory },
                 { "nDPathProcessingID", nDPathProcessingID },
                 { "nDPathDefaultUserForResults", nDPathDefaultUserForResults },
                 { "DPathOutgoingHL7MessageServerId", DPathOutgoingHL7MessageServerId },
                 { "DPathIncomingHL7MessageServerId", DPathIncomingHL7MessageServerId }
            };

            this.Client.Execute("GlobalSettings/UpdateDPathElements", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The key is the generic "bval", so the setting is chosen only by the route.
        /// </summary>
        public void UpdateForceStickyNoteRemainOpen(bool bval)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bval", bval }
            };

            this.Client.Execute("GlobalSettings/UpdateForceStickyNoteRemainOpen", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sent under the generic key "bChecked", so, as with bval, the route alone names the
        /// setting.
        /// </summary>
        public void UpdateTaskShowIconForOnlyNewAlerts(bool bChecked)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bChecked", bChecked }
            };

            this.Client.Execute("GlobalSettings/UpdateTaskShowIconForOnlyNewAlerts", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The user name, password and URL are sent together as plain strings. Nothing here checks
        /// the URL's form or changes the password.
        /// </summary>
        public void UpdatePhrConnectionStrings(string strPhrUserName, string strPhrPassword, string strPhrUrl)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "strPhrUserName", strPhrUserName },
                 { "strPhrPassword", strPhrPassword },
                 { "strPhrUrl", strPhrUrl }
            };

            this.Client.Execute("GlobalSettings/UpdatePhrConnectionStrings", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends two strings and then two ids. The route spells "Myfax" while the keys spell
        /// "MyFax", and each must stay as written.
        /// </summary>
        public void UpdateMyfaxSettings(string MyFaxBillingCode, string MyFaxFrom, int MyFaxWorkFlowDocumentViewId, int MyFaxCoverPageDocumentTemplateId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "MyFaxBillingCode", MyFaxBillingCode },
                 { "MyFaxFrom", MyFaxFrom },
                 { "MyFaxWorkFlowDocumentViewId", MyFaxWorkFlowDocumentViewId },
                 { "MyFaxCoverPageDocumentTemplateId", MyFaxCoverPageDocumentTemplateId }
            };

            this.Client.Execute("GlobalSettings/UpdateMyfaxSettings", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one culture id as an int, with no lookup or check here.
        /// </summary>
        public void UpdateDefaultCultureId(int nCultureId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nCultureId", nCultureId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultCultureId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// UpdatePracticeOperationsOthers also sends a time clock flag, under the different key
        /// "bTimeClockEnabled" and a different route. Which stored value each one writes is decided
        /// by the endpoint.
        /// </summary>
        public void UpdateEnableTimeClock(bool bEnableTimeClock)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bEnableTimeClock", bEnableTimeClock }
            };

            this.Client.Execute("GlobalSettings/UpdateEnableTimeClock", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The four values are two flags and two credential strings, all with keys carrying the
        /// Canfield prefix. The password is forwarded as given.
        /// </summary>
        public void UpdateDirectIntegrations(bool bCanfieldEnabled, bool bCanfieldSyncPatientsAuto, string strCanfieldUsername, string strCanfieldPassword)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bCanfieldEnabled", bCanfieldEnabled },
                 { "bCanfieldSyncPatientsAuto", bCanfieldSyncPatientsAuto },
                 { "strCanfieldUsername", strCanfieldUsername },
                 { "strCanfieldPassword", strCanfieldPassword }
            };

            this.Client.Execute("GlobalSettings/UpdateDirectIntegrations", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends thirteen values: ten flags, one int and two strings. bChartIdBasedInternalId and
        /// bPatientNumberBasedInternalId are independent parameters, and nothing here stops both
        /// from being true. nAppendToNameDocument is an int and is not range-checked.
        /// </summary>
        public void UpdatePracticeOperationsOthers(bool bEmergencyAccessEnabled, bool bTimeClockEnabled, bool bGiftCardValidationEnabled, int nAppendToNameDocument, bool bImportTiffAsScannedDocument, bool bChartIdBasedInternalId, bool bPatientNumberBasedInternalId, bool bChartIDInBlueBar, string strPhotoNOWDirectory, string strPhotoNOWDefaultTab, bool bDisableVisualStylesInHeader, bool bClinicalRecordsRequiredOnNewDate, bool bAcceptGratuityEnabled)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bEmergencyAccessEnabled", bEmergencyAccessEnabled },
                 { "bTimeClockEnabled", bTimeClockEnabled },
                 { "bGiftCardValidationEnabled", bGiftCardValidationEnabled },
                 { "nAppendToNameDocument", nAppendToNameDocument },
                 { "bImportTiffAsScannedDocument", bImportTiffAsScannedDocument },
                 { "bChartIdBasedInternalId", bChartIdBasedInternalId },
                 { "bPatientNumberBasedInternalId", bPatientNumberBasedInternalId },
                 { "bChartIDInBlueBar", bChartIDInBlueBar },
                 { "strPhotoNOWDirectory", strPhotoNOWDirectory },
                 { "strPhotoNOWDefaultTab", strPhotoNOWDefaultTab },
                 { "bDisableVisualStylesInHeader", bDisableVisualStylesInHeader },
                 { "bClinicalRecordsRequiredOnNewDate", bClinicalRecordsRequiredOnNewDate },
                 { "bAcceptGratuityEnabled", bAcceptGratuityEnabled }
            };

            this.Client.Execute("GlobalSettings/UpdatePracticeOperationsOthers", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one int account number. Leading zeros cannot survive in an int, so a value such as
        /// 0042 arrives as 42.
        /// </summary>
        public void UpdateCMS1500AccountNo(int nCMS1500AccountNo)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nCMS1500AccountNo", nCMS1500AccountNo }
            };

            this.Client.Execute("GlobalSettings/UpdateCMS1500AccountNo", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag.
        /// </summary>
        public void UpdateDisablePaymentDateCalendar(bool bDisablePaymentDateCalendar)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bDisablePaymentDateCalendar", bDisablePaymentDateCalendar }
            };

            this.Client.Execute("GlobalSettings/UpdateDisablePaymentDateCalendar", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one account id as the default, with no check that it exists.
        /// </summary>
        public void UpdateENSAccountDefault(int nENSAccountId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nENSAccountId", nENSAccountId }
            };

            this.Client.Execute("GlobalSettings/UpdateENSAccountDefault", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends sixteen values: eight doubles and eight flags. The amounts are doubles even though
        /// their names start with n, so fractional values such as 1.5 pass through unchanged. Seven
        /// amounts come first, then eight flags, then valueAwardPoint last. The bUse flags match
        /// the amounts by name, while bAccrueIfPointsUsed and valueAwardPoint have no partner.
        /// </summary>
        public void UpdateAwardPoints(double nAwardProcedurePoints, double nAwardproductspoints, double nAwardorPoints, double nAwardAnesthesiaPoints, double nAwardAssistantPoints, double nAwardRecoveryPoints, double nReferralAwardPointsValue, bool bUseAwardProcedurePoints, bool bUseAwardproductspoints, bool bUseAwardorPoints, bool bUseAwardAnesthesiaPoints, bool bUseAwardAssistantPoints, bool bUseAwardRecoveryPoints, bool bUseReferral, bool bAccrueIfPointsUsed, double valueAwardPoint)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nAwardProcedurePoints", nAwardProcedurePoints },
                 { "nAwardproductspoints", nAwardproductspoints },
                 { "nAwardorPoints", nAwardorPoints },
                 { "nAwardAnesthesiaPoints", nAwardAnesthesiaPoints },
                 { "nAwardAssistantPoints", nAwardAssistantPoints },
                 { "nAwardRecoveryPoints", nAwardRecoveryPoints },
                 { "nReferralAwardPointsValue", nReferralAwardPointsValue },
                 { "bUseAwardProcedurePoints", bUseAwardProcedurePoints },
                 { "bUseAwardproductspoints", bUseAwardproductspoints },
                 { "bUseAwardorPoints", bUseAwardorPoints },
                 { "bUseAwardAnesthesiaPoints", bUseAwardAnesthesiaPoints },
                 { "bUseAwardAssistantPoints", bUseAwardAssistantPoints },
                 { "bUseAwardRecoveryPoints", bUseAwardRecoveryPoints },
                 { "bUseReferral", bUseReferral },
                 { "bAccrueIfPointsUsed", bAccrueIfPointsUsed },
                 { "valueAwardPoint", valueAwardPoint }
            };

            this.Client.Execute("GlobalSettings/UpdateAwardPoints", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one discount reason id.
        /// </summary>
        public void UpdateFacilityDiscountReasonId(int nFacilityDiscountReasonId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "nFacilityDiscountReasonId", nFacilityDiscountReasonId }
            };

            this.Client.Execute("GlobalSettings/UpdateFacilityDiscountReasonId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag.
        /// </summary>
        public void UpdateConsultCreditAsDiscount(bool bConsultCreditAsDiscount)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bConsultCreditAsDiscount", bConsultCreditAsDiscount }
            };

            this.Client.Execute("GlobalSettings/UpdateConsultCreditAsDiscount", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag. A failed PUT leaves the cache untouched, as with every update here.
        /// </summary>
        public void UpdateAutoCloseCashDrawer(bool bAutoCloseCashDrawer)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bAutoCloseCashDrawer", bAutoCloseCashDrawer }
            };

            this.Client.Execute("GlobalSettings/UpdateAutoCloseCashDrawer", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The route keeps the method's spelling "PhotoSerach" exactly. Correcting it in only the
        /// route or only the name would break the match.
        /// </summary>
        public void UpdatePatientDocumentViewForPhotoSerach(int nPatientDocumentViewId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nPatientDocumentViewId", nPatientDocumentViewId }
            };

            this.Client.Execute("GlobalSettings/UpdatePatientDocumentViewForPhotoSerach", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one header id. UpdateUseDocumentHeadersFrom below is a separate PUT and clears the
        /// cache a second time.
        /// </summary>
        public void UpdateDocumentHeaderDefault(int nDefaultDocumentHeaderId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nDefaultDocumentHeaderId", nDefaultDocumentHeaderId }
            };

            this.Client.Execute("GlobalSettings/UpdateDocumentHeaderDefault", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }
        /// <summary>
        /// This is an int choice rather than a flag. Its allowed values are not checked here.
        /// </summary>
        public void UpdateUseDocumentHeadersFrom(int nUseDocumentHeadersFrom)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nUseDocumentHeadersFrom", nUseDocumentHeadersFrom }
            };

            this.Client.Execute("GlobalSettings/UpdateUseDocumentHeadersFrom", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The key "bAutoSkipSteps" is shorter than the route name, and the two are independent
        /// strings.
        /// </summary>
        public void UpdateAutoSkipStepsWithoutConsent(bool bAutoSkipSteps)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                 { "bAutoSkipSteps", bAutoSkipSteps }
            };

            this.Client.Execute("GlobalSettings/UpdateAutoSkipStepsWithoutConsent", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The email, text and general confirm-reason calls all send the key
        /// "nApptConfirmReasonId". Only their routes tell them apart.
        /// </summary>
        public void UpdateDefaultEmailApptConfirmReasonId(int nApptConfirmReasonId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nApptConfirmReasonId", nApptConfirmReasonId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultEmailApptConfirmReasonId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same key as the email version; the route selects the text default.
        /// </summary>
        public void UpdateDefaultTextApptConfirmReasonId(int nApptConfirmReasonId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nApptConfirmReasonId", nApptConfirmReasonId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultTextApptConfirmReasonId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same key again; this route is the general confirm default.
        /// </summary>
        public void UpdateDefaultApptConfirmReasonId(int nApptConfirmReasonId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nApptConfirmReasonId", nApptConfirmReasonId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultApptConfirmReasonId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one cancel reason id.
        /// </summary>
        public void UpdateDefaultApptCancelReasonId(int nApptCancelReasonId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nApptCancelReasonId", nApptCancelReasonId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultApptCancelReasonId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The key is the generic "bValue", so the route alone names the setting.
        /// </summary>
        public void UpdateEventTypeRemindersSentErrorsUpdated(bool bValue)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "bValue", bValue }
            };

            this.Client.Execute("GlobalSettings/UpdateEventTypeRemindersSentErrorsUpdated", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag.
        /// </summary>
        public void UpdateCreateInvoicePromptOnCancelNoShow(bool bCreateInvoicePromptOnCancelNoShow)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "bCreateInvoicePromptOnCancelNoShow", bCreateInvoicePromptOnCancelNoShow }
            };

            this.Client.Execute("GlobalSettings/UpdateCreateInvoicePromptOnCancelNoShow", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one server id, with no check that it exists.
        /// </summary>
        public void UpdateEmailServerId(int nEmailServerId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nEmailServerId", nEmailServerId }
            };

            this.Client.Execute("GlobalSettings/UpdateEmailServerId", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The four image ids follow male then female within each treatment. Because all four are
        /// ints, a swapped positional argument compiles without error.
        /// </summary>
        public void UpdateDefaultMaleFemaleImages(int nDefaultMaleInjectableImageId, int nDefaultFemaleInjectableImageId, int nDefaultMaleLaserTreatmentImageId, int nDefaultFemaleLaserTreatmentImageId)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "nDefaultMaleInjectableImageId", nDefaultMaleInjectableImageId },
                { "nDefaultFemaleInjectableImageId", nDefaultFemaleInjectableImageId },
                { "nDefaultMaleLaserTreatmentImageId", nDefaultMaleLaserTreatmentImageId },
                { "nDefaultFemaleLaserTreatmentImageId", nDefaultFemaleLaserTreatmentImageId }
            };

            this.Client.Execute("GlobalSettings/UpdateDefaultMaleFemaleImages", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sends one flag.
        /// </summary>
        public void UpdateCareCreditEnableQuickScreen(bool bCareCreditEnableQuickScreen)
        {
            Dictionary<string, object> oProperties = new Dictionary<string, object>
            {
                { "bCareCreditEnableQuickScreen", bCareCreditEnableQuickScreen }
            };

            this.Client.Execute("GlobalSettings/UpdateCareCreditEnableQuickScreen", "PUT", oProperties);
            Client.CacheClient?.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Read-only: it sends a GET with no payload and clears no cache. The token comes straight
        /// from Execute&lt;string&gt; rather than from the DataSet that Get returns, and nothing
        /// here stores it.
        /// </summary>
        public string GetGooglePlacesAPIToken()
        {
            return Client.Execute<string>("GlobalSettings/GetGooglePlacesAPIToken", "GET");
        }
    }
}
