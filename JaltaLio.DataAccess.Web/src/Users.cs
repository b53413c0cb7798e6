/*
 * Wraps the Users resource and its sub-routes behind the IUsers interface. Each method copies its
 * arguments into a string-keyed dictionary, under keys that mostly repeat the parameter names, and
 * hands a route such as "Users/UpdatePassword", a verb string and that dictionary to the inherited
 * Client. Reads go through GetDataSet, GetDataRow, GetDataSetByName or typed Execute<T>; other
 * calls go through Execute. Most PUT and POST calls, and two of the id getters, then clear the
 * "Users" entry of Client.CacheClient when one is configured; several calls, such as Replace,
 * CopyToAllGroupPractices and UpdateCognito, skip that step. The class declares no fields, so all
 * shared state lives in Client.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Users : DataAccessObject, IUsers
    {
        /// <summary>
        /// The name passed here is the same "Users" string that the write methods pass to
        /// ClearCache; whether a cached copy is returned is decided inside Client.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Users");
        }

        /// <summary>
        /// Sends only the practice id, with POST, and returns the list of strings that Client
        /// produces from the response; this call does not clear the Users cache entry.
        /// </summary>
        public List<string> UpdatePasswordsByPractice(string strPracticeId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strPracticeId"] = strPracticeId;

            return Client.Execute<List<string>>("Users/UpdatePasswordsByPractice", "POST", htParameters);
        }

        public int GetSignatureStorageIdById(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // The result is captured before the cache is cleared, so the value returned is the one
            // fetched by this request; if Execute throws, the clear never runs.
            int nRetVal = Client.Execute<int>("Users/GetSignatureStorageIdById", "GET", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
            return nRetVal;
        }

        public int GetEmailNowSignatureStorageIdById(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // Follows the same fetch, then clear, then return order as GetSignatureStorageIdById,
            // against its own route.
            int nRetVal = Client.Execute<int>("Users/GetEmailNowSignatureStorageIdById", "GET", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
            return nRetVal;
        }

        public DataRow GetDictionaryStorageIdById(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // Here the Users entry is cleared before the row is requested, the reverse of the two
            // signature getters, so it is cleared even if GetDataRow then throws.
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
            return Client.GetDataRow("Users/GetDictionaryStorageIdById", "GET", htParameters);
        }

        public DataSet GetAdditionalDataToLoadUser(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // Returns a whole data set for one user and leaves the cache alone.
            return Client.GetDataSet("Users/GetAdditionalDataToLoadUser", "GET", htParameters);
        }

        public int Insert(string strUserName, string strPassword, string strEmail)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strUserName"] = strUserName;
            htParameters["strPassword"] = strPassword;
            htParameters["strEmail"] = strEmail;

            // The int from the POST is returned as Client gives it; the cache is cleared only
            // after that call has returned.
            int nRetVal = Client.Execute<int>("Users", "POST", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
            return nRetVal;
        }

        //Summary: Multiple parameter signature method.
        public void Update(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, string strMobileAddress, bool bDisabled, int nDefaultPatientView, int nDefaultWorkflowView, bool bLimitByProvider, bool bLimitByFacility, int nAutoTimeout, string strLanguageCode, int nPathwayScheduleView, int nAutoDrugCheck, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData, string strUserTitle, int nDefaultDocumentTab, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode, int nCultureId, string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strRampUserId, string strRampPassword, string strDirectMessageEmail, string strCalendarName, string strGoogleAddress, bool bAllSyncAppointmentResources, bool bCommunicationAdmin, bool bSyncAdditionalFields, string strSMTPUser, string strSMTPPassword, bool bUseEmailAsOutgoingEmail)
        {
            // Set the parameters for the API call
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // The first twelve keys are set with the indexer and the rest with Add. Add throws
            // ArgumentException when a key already exists, while the indexer overwrites, so any
            // name added twice below would fail at runtime.
            htParameters["strName"] = strName;
            htParameters["strFirstName"] = strFirstName;
            htParameters["strLastName"] = strLastName;
            htParameters["strEmail"] = strEmail;
            htParameters["strMobileAddress"] = strMobileAddress;
            htParameters["bDisabled"] = bDisabled;
            htParameters["nDefaultPatientView"] = nDefaultPatientView;
            htParameters["nDefaultWorkflowView"] = nDefaultWorkflowView;
            htParameters["bLimitByProvider"] = bLimitByProvider;
            htParameters["bLimitByFacility"] = bLimitByFacility;
            htParameters["nAutoTimeout"] = nAutoTimeout;
            htParameters["strLanguageCode"] = strLanguageCode;
            // A dictionary is looked up by key, so placing nUserId among the later Add calls
            // instead of first does not change what is sent.
            htParameters.Add("nUserId", nUserId);
            htParameters.Add("nPathwayScheduleView", nPathwayScheduleView);
            htParameters.Add("nAutoDrugCheck", nAutoDrugCheck);
            htParameters.Add("bLimitProviderFinancial", bLimitProviderFinancial);
            htParameters.Add("bLimitProviderClinical", bLimitProviderClinical);
            htParameters.Add("bLimitProviderAccessRights", bLimitProviderAccessRights);
            htParameters.Add("bLimitProviderReportData", bLimitProviderReportData);
            htParameters.Add("bLimitFacilityFinancial", bLimitFacilityFinancial);
            htParameters.Add("bLimitFacilityClinical", bLimitFacilityClinical);
            htParameters.Add("bLimitFacilityAccessRights", bLimitFacilityAccessRights);
            htParameters.Add("bLimitFacilityReportData", bLimitFacilityReportData);
            htParameters.Add("strUserTitle", strUserTitle);
            htParameters.Add("nDefaultDocumentTab", nDefaultDocumentTab);
            htParameters.Add("strTOPSUserId", strTOPSUserId);
            htParameters.Add("strTOPSPassword", strTOPSPassword);
            htParameters.Add("strTOPSPracticeCode", strTOPSPracticeCode);
            htParameters.Add("nCultureId", nCultureId);
            htParameters.Add("strDravaRenUsername", strDravaRenUsername);
            htParameters.Add("strDravaRenPassword", strDravaRenPassword);
            htParameters.Add("strModernizingMedicineUser", strModernizingMedicineUser);
            htParameters.Add("strModernizingMedicinePassword", strModernizingMedicinePassword);
            htParameters.Add("strRampUserId", strRampUserId);
            htParameters.Add("strRampPassword", strRampPassword);
            htParameters.Add("strDirectMessageEmail", strDirectMessageEmail);
            htParameters.Add("strCalendarName", strCalendarName);
            htParameters.Add("strGoogleAddress", strGoogleAddress);
            htParameters.Add("bAllSyncAppointmentResources", bAllSyncAppointmentResources);
            htParameters.Add("bCommunicationAdmin", bCommunicationAdmin);
            htParameters.Add("bSyncAdditionalFields", bSyncAdditionalFields);
            htParameters.Add("strSMTPUser", strSMTPUser);
            htParameters.Add("strSMTPPassword", strSMTPPassword);
            // After this line all 44 parameters sit under a key spelled exactly like the
            // parameter, which is what the receiving side must match.
            htParameters.Add("bUseEmailAsOutgoingEmail", bUseEmailAsOutgoingEmail);

            // Call the API
            Client.Execute("Users", "PUT", htParameters);

            // An exception from the PUT skips the clear, so the cache is only invalidated after a
            // call that returned.
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends a per-tab subset of the user fields. It also carries bFinancialAdmin,
        /// bAllowIphone, bAllowIpad and strNewPassword, none of which the full Update method sends.
        /// </summary>
        public void UpdateUserTab(int nUserId, string strName, string strFirstName, string strLastName, string strEmail, bool bUseEmailAsOutgoingEmail, string strUserTitle, string strSMTPUser, int nCultureId, string strSMTPPassword, bool bDisabled, string strMobileAddress, int nDefaultWorkflowView, int nDefaultPatientView, int nDefaultDocumentTab, int nPathwayScheduleView, int nAutoDrugCheck, string strLanguageCode, int nAutoTimeout, bool bCommunicationAdmin, bool bFinancialAdmin, bool bAllowIphone, bool bAllowIpad, string strNewPassword)
        {
            // Set the parameters for the API call
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // Unlike Update, every key here is set with the indexer, so a repeated name would
            // silently replace the earlier value instead of throwing.
            htParameters["nUserId"] = nUserId;
            htParameters["strName"] = strName;
            htParameters["strFirstName"] = strFirstName;
            htParameters["strLastName"] = strLastName;
            htParameters["strEmail"] = strEmail;
            htParameters["bUseEmailAsOutgoingEmail"] = bUseEmailAsOutgoingEmail;
            htParameters["strUserTitle"] = strUserTitle;
            htParameters["strSMTPUser"] = strSMTPUser;
            htParameters["nCultureId"] = nCultureId;
            htParameters["strSMTPPassword"] = strSMTPPassword;
            htParameters["bDisabled"] = bDisabled;
            htParameters["strMobileAddress"] = strMobileAddress;
            htParameters["nDefaultWorkflowView"] = nDefaultWorkflowView;
            htParameters["nDefaultPatientView"] = nDefaultPatientView;
            htParameters["nDefaultDocumentTab"] = nDefaultDocumentTab;
            htParameters["nPathwayScheduleView"] = nPathwayScheduleView;
            htParameters["nAutoDrugCheck"] = nAutoDrugCheck;
            htParameters["strLanguageCode"] = strLanguageCode;
            htParameters["nAutoTimeout"] = nAutoTimeout;
            htParameters["bCommunicationAdmin"] = bCommunicationAdmin;
            htParameters["bFinancialAdmin"] = bFinancialAdmin;
            htParameters["bAllowIphone"] = bAllowIphone;
            htParameters["bAllowIpad"] = bAllowIpad;
            htParameters["strNewPassword"] = strNewPassword;

            // Call the API
            Client.Execute("Users/UpdateUserTab", "PUT", htParameters);

            // Clear cache if applicable
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Carries only the user id and the five provider-limit flags, so none of the facility,
        /// login or profile fields are part of this request.
        /// </summary>
        public void UpdateProvidersTab(int nUserId, bool bLimitByProvider, bool bLimitProviderFinancial, bool bLimitProviderClinical, bool bLimitProviderAccessRights, bool bLimitProviderReportData)
        {
            // Set the parameters for the API call
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["bLimitByProvider"] = bLimitByProvider;
            htParameters["bLimitProviderFinancial"] = bLimitProviderFinancial;
            htParameters["bLimitProviderClinical"] = bLimitProviderClinical;
            htParameters["bLimitProviderAccessRights"] = bLimitProviderAccessRights;
            htParameters["bLimitProviderReportData"] = bLimitProviderReportData;

            // Call the API
            Client.Execute("Users/UpdateProvidersTab", "PUT", htParameters);

            // Clear cache if applicable
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }


        /// <summary>
        /// Mirrors UpdateProvidersTab with the five facility-limit flags and its own route.
        /// </summary>
        public void UpdateFacilitiesTab(int nUserId, bool bLimitByFacility, bool bLimitFacilityFinancial, bool bLimitFacilityClinical, bool bLimitFacilityAccessRights, bool bLimitFacilityReportData)
        {
            // Set the parameters for the API call
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["bLimitByFacility"] = bLimitByFacility;
            htParameters["bLimitFacilityFinancial"] = bLimitFacilityFinancial;
            htParameters["bLimitFacilityClinical"] = bLimitFacilityClinical;
            htParameters["bLimitFacilityAccessRights"] = bLimitFacilityAccessRights;
            htParameters["bLimitFacilityReportData"] = bLimitFacilityReportData;

            // Call the API
            Client.Execute("Users/UpdateFacilitiesTab", "PUT", htParameters);

            // Clear cache if applicable
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends the external login and sync fields. Unlike Update, it adds three telehealth name
        /// and email fields and leaves out the Ramp and SMTP credentials.
        /// </summary>
        public void UpdateTOPSLoginTab(int nUserId, string strTOPSUserId, string strTOPSPassword, string strTOPSPracticeCode, string strDravaRenUsername, string strDravaRenPassword, string strModernizingMedicineUser, string strModernizingMedicinePassword, string strDirectMessageEmail, string strCalendarName, bool bSyncAdditionalFields, string strGoogleAddress, bool bAllSyncAppointmentResources, string strTelehealthFirstName, string strTelehealthLastName, string strTelehealthEmailAddress)
        {
            // Set the parameters for the API call
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["strTOPSUserId"] = strTOPSUserId;
            htParameters["strTOPSPassword"] = strTOPSPassword;
            htParameters["strTOPSPracticeCode"] = strTOPSPracticeCode;
            htParameters["strDravaRenUsername"] = strDravaRenUsername;
            htParameters["strDravaRenPassword"] = strDravaRenPassword;
            htParameters["strModernizingMedicineUser"] = strModernizingMedicineUser;
            htParameters["strModernizingMedicinePassword"] = strModernizingMedicinePassword;
            htParameters["strDirectMessageEmail"] = strDirectMessageEmail;
            htParameters["strCalendarName"] = strCalendarName;
            htParameters["bSyncAdditionalFields"] = bSyncAdditionalFields;
            htParameters["strGoogleAddress"] = strGoogleAddress;
            htParameters["bAllSyncAppointmentResources"] = bAllSyncAppointmentResources;
            htParameters["strTelehealthFirstName"] = strTelehealthFirstName;
            htParameters["strTelehealthLastName"] = strTelehealthLastName;
            htParameters["strTelehealthEmailAddress"] = strTelehealthEmailAddress;

            // Call the API
            Client.Execute("Users/UpdateTOPSLoginTab", "PUT", htParameters);

            // Clear cache if applicable
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// dbClusters is optional; when the caller omits it, the key is still stored, with a null
        /// value.
        /// </summary>
        public void UpdatePasswordInAllGroupPractices(int nUserId, string strPassword, Dictionary<string, string> dbClusters = null)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["strPassword"] = strPassword;
            // The key is written even when dbClusters is null, so the request always includes an
            // entry for it.
            htParameters["dbClusters"] = dbClusters;

            Client.Execute("Users/UpdatePasswordInAllGroupPractices", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends only the user id and password, without a dbClusters entry, and clears the Users
        /// cache entry after the PUT returns.
        /// </summary>
        public void UpdatePassword(int nUserId, string strPassword)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["strPassword"] = strPassword;

            Client.Execute("Users/UpdatePassword", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// No user id is passed. The request parameters do not say which user this applies to; the
        /// same is true of the default report and default favorite updates below.
        /// </summary>
        public void UpdateSchedulerPrinter(string strDefaultSchedulerPrinter)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strDefaultSchedulerPrinter"] = strDefaultSchedulerPrinter;

            Client.Execute("Users/UpdateSchedulerPrinter", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends only the report id, then clears the Users cache entry after the PUT returns.
        /// </summary>
        public void UpdateDefaultSchedulerReport(int nReportId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nReportId"] = nReportId;

            Client.Execute("Users/UpdateDefaultSchedulerReport", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends only the favorite id, then clears the Users cache entry after the PUT returns.
        /// </summary>
        public void UpdateDefaultFavorite(int nDefaultFavoriteId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nDefaultFavoriteId"] = nDefaultFavoriteId;

            Client.Execute("Users/UpdateDefaultFavorite", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void UpdateIsEnrolled(int nUserID, bool isEnrolled)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // The key is spelled nUserID here, and the dictionary uses the default case-sensitive
            // comparer, so it is a different key from the nUserId used by the other methods.
            htParameters["nUserID"] = nUserID;
            htParameters["isEnrolled"] = isEnrolled;

            Client.Execute("Users/UpdateIsEnrolled", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        /// <summary>
        /// Sends the user id and the time-clock flag, then clears the Users cache entry.
        /// </summary>
        public void UpdateTimeClock(int nUserId, bool bEnableTimeClock)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["bEnableTimeClock"] = bEnableTimeClock;

            Client.Execute("Users/UpdateTimeClock", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void DeleteEmailNowSignature(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // The removal is requested with the verb string "PUT"; Client receives whatever string
            // is passed here.
            Client.Execute("Users/DeleteEmailNowSignature", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void DeleteSignatureStorageId(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // Like DeleteEmailNowSignature, this sends the user id with "PUT" and then clears the
            // Users cache entry.
            Client.Execute("Users/DeleteSignatureStorageId", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public DataSet GetForPracticesApp(string strPracticeName)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strPracticeName"] = strPracticeName;

            // Returns a data set filtered by practice name and does not touch the cache.
            return Client.GetDataSet("Users/GetForPracticesApp", "GET", htParameters);
        }

        /// <summary>
        /// bRetrieveReceivedCounts defaults to true. All five values, including the boxed DateTime
        /// arguments, go into one dictionary, and a single DataRow comes back.
        /// </summary>
        public DataRow GetAllValuesForNotificationBarIcons(DateTime dtPatientTreatmentPlanStepRangeEndDate, DateTime dtPatientClinicalRemindersStart, DateTime dtPatientClinicalRemindersEnd, bool bShowAllSecureMessages, bool bRetrieveReceivedCounts = true)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["dtPatientTreatmentPlanStepRangeEndDate"] = dtPatientTreatmentPlanStepRangeEndDate;
            htParameters["dtPatientClinicalRemindersStart"] = dtPatientClinicalRemindersStart;
            htParameters["dtPatientClinicalRemindersEnd"] = dtPatientClinicalRemindersEnd;
            htParameters["bShowAllSecureMessages"] = bShowAllSecureMessages;
            htParameters["bRetrieveReceivedCounts"] = bRetrieveReceivedCounts;

            return Client.GetDataRow("Users/GetAllValuesForNotificationBarIcons", "GET", htParameters);
        }

        public DataRow GetTasksPtComValuesForNotificationBarIcons()
        {
            // An empty dictionary is passed rather than null, so Client receives a parameter
            // collection that holds no entries.
            Dictionary<string, object> htParameters = new Dictionary<string, object>();

            return Client.GetDataRow("Users/GetTasksPtComValuesForNotificationBarIcons", "GET", htParameters);
        }

        public bool IsPasswordValid(string strPassword)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strPassword"] = strPassword;

            // The route is "Users/IsValidatePassword" with POST; the bool from Client is returned
            // unchanged and the cache is not touched.
            bool bIsValidate = Client.Execute<bool>("Users/IsValidatePassword", "POST", htParameters);
            return bIsValidate;
        }

        public void UpdateReleaseNotesNoShow(bool bReleaseNotesNoShow)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // Carries only the flag with no user id, then clears the Users cache entry after the
            // PUT.
            htParameters["bReleaseNotesNoShow"] = bReleaseNotesNoShow;

            Client.Execute("Users/UpdateReleaseNotesNoShow", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void UpdateTermsAndConditionsAgree(bool bTermsAndConditionsAgree)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // Carries only the flag with no user id, then clears the Users cache entry after the
            // PUT.
            htParameters["bTermsAndConditionsAgree"] = bTermsAndConditionsAgree;

            Client.Execute("Users/UpdateTermsAndConditionsAgree", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void DismissLoginAnnouncementScreen()
        {
            // Uses the Execute overload without a parameter dictionary and does not clear the
            // cache.
            Client.Execute("Users/DismissLoginAnnouncementScreen", "PUT");
        }

        public void CloseOpenedRecords(string strComputerName)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strComputerName"] = strComputerName;

            // Keyed by computer name rather than user id; no cache entry is cleared afterwards.
            Client.Execute("Users/CloseOpenedRecords", "PUT", htParameters);
        }

        public bool Disable(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // The cache is cleared whether Client returns true or false; only an exception from
            // Execute skips the clear.
            bool bRetValue = Client.Execute<bool>("Users/Disable", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
            return bRetValue;
        }

        public void Replace(int nOldUserId, int nNewUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nOldUserId"] = nOldUserId;
            htParameters["nNewUserId"] = nNewUserId;

            // Sends both ids in one PUT and does not clear the Users cache entry.
            Client.Execute("Users/Replace", "PUT", htParameters);
        }

        public void TelehealthEnroll(int nUserId, string strEmail, string strFirstName, string strLastName)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["strEmail"] = strEmail;
            htParameters["strFirstName"] = strFirstName;
            htParameters["strLastName"] = strLastName;

            // Enrollment is sent with POST, while the other telehealth calls below use PUT; both
            // then clear the Users cache entry.
            Client.Execute("Users/TelehealthEnroll", "POST", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void TelehealthUpdate(int nUserId, string strEmail, string strFirstName, string strLastName)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["strEmail"] = strEmail;
            htParameters["strFirstName"] = strFirstName;
            htParameters["strLastName"] = strLastName;

            // Sends the same four fields as TelehealthEnroll, but with PUT to its own route.
            Client.Execute("Users/TelehealthUpdate", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void TelehealthEnable(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            // Sends only the user id, then clears the Users cache entry.
            Client.Execute("Users/TelehealthEnable", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void TelehealthDisable(int nUserId, bool disabledPractice)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            // The flag travels under the key "disabledPractice", without the b prefix the other
            // boolean keys use, so the receiver must match that exact name.
            htParameters["disabledPractice"] = disabledPractice;

            Client.Execute("Users/TelehealthDisable", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public string TelehealthAuthorizeURL()
        {
            // Sends a GET with no parameters and returns the string from Client as it is.
            string redirectURL = Client.Execute<string>("Users/TelehealthAuthorizeURL", "GET");
            return redirectURL;
        }

        public void UpdateEmailServerId(int nUserId, int nEmailServerId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["nEmailServerId"] = nEmailServerId;

            // Sends the user id and the email server id, then clears the Users cache entry.
            Client.Execute("Users/UpdateEmailServerId", "PUT", htParameters);

            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("Users");
            }
        }

        public void CopyToAllGroupPractices(string strUserName, string strPassword, Dictionary<string, string> dbClusters = null)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strUserName"] = strUserName;
            htParameters["strPassword"] = strPassword;
            // As in UpdatePasswordInAllGroupPractices, a null dbClusters is still sent as a key.
            // This call is keyed by user name rather than user id and does not clear the cache.
            htParameters["dbClusters"] = dbClusters;

            Client.Execute("Users/CopyToAllGroupPractices", "PUT", htParameters);
        }
        
        public void UpdateCognito(string strUserName, string strPassword)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["strUserName"] = strUserName;
            htParameters["strPassword"] = strPassword;

            // Sends the user name and password with PUT and does not clear the cache.
            Client.Execute("Users/UpdateCognito", "PUT", htParameters);
        }

        public void SetupEmailSending()
        {
            // Sends a POST with no parameter dictionary and does not clear the cache.
            Client.Execute("Users/SetupEmailSending", "POST");
        }

        public void UpdateHasUserRegistration(string membershipUserName, int userId, bool value)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            // These keys, membershipUserName, userId and value, lack the type prefixes used
            // elsewhere in this class, so the receiving side has to match exactly these names.
            htParameters["membershipUserName"] = membershipUserName;
            htParameters["userId"] = userId;
            htParameters["value"] = value;

            Client.Execute("Users/UpdateHasUserRegistration", "PUT", htParameters);
        }

        public void UpdatePhoneNumber(string membershipUserName, int userId, string phoneNumber)
        {
            // Uses the same unprefixed key style as UpdateHasUserRegistration and, like it, leaves
            // the Users cache entry in place.
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["membershipUserName"] = membershipUserName;
            htParameters["userId"] = userId;
            htParameters["phoneNumber"] = phoneNumber;

            Client.Execute("Users/UpdatePhoneNumber", "PUT", htParameters);
        }
    }
}
