/*
 * Reads and writes the single settings row of the GlobalSettings table, the row whose
 * globalsettingsid is 1, through the inherited Client. Getters work in one of two ways. Some run a
 * narrow SELECT and convert one column with Client.GetValue. Others load the whole row through
 * GetById and convert one field, returning 0, false or an empty string when no row comes back.
 * Nearly every setter runs a parameterized UPDATE with Client.Execute, then calls
 * Client.DataSetCaching.Update and, when Client.CacheClient is set, ClearCache, both under the
 * name GlobalSettings. A few setters have no WHERE clause and write every row, the
 * field-encryption methods skip the cache steps, and UpdateApptReminderSettings also pushes mail
 * settings to Client.EmailSendingInterface.
 */
using JaltaLio.Cryptography;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Declares no fields of its own, so instances carry no state between calls; every method works
    /// through Client, which is not declared here and is reached through the DataAccessObject base.
    /// </summary>
    public class GlobalSettings : DataAccessObject, IGlobalSettings
    {
        /// <summary>
        /// Fetches the data set by its name through Client.GetDataSetByName instead of running a
        /// query here; GlobalSettings is the same name every setter later passes to
        /// DataSetCaching.Update and ClearCache.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("GlobalSettings");
        }

        /// <summary>
        /// SELECT * returns every column of the settings row. The single-field helpers further down
        /// (document headers, text reminder id, auto-response message, email server id, CareCredit
        /// flag, check-in flow id) all call this, so each of them fetches the full row to read one
        /// value, and each falls back to its default when this returns null.
        /// </summary>
        public DataRow GetById()
        {
            string strComm = @"SELECT * 
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetDataRow(strComm);
        }

        /// <summary>
        /// The row carries only the eight columns named in the SELECT, so a caller that indexes it
        /// by any other column name gets an ArgumentException from the DataRow indexer; use GetById
        /// when more fields are needed.
        /// </summary>
        public DataRow GetDefaultValues()
        {
            string strComm = @"SELECT DefaultProviderFromAppt, DefaultFacilityFromAppt, DefaultProviderId, DefaultFacilityId, DefaultProductFacilityId, DefaultCarrierId, ChartIdBasedInternalId, PatientNumberBasedInternalId
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetDataRow(strComm);
        }

        /// <summary>
        /// The row holds only CultureId; GetCultureIdById returns the same value already converted
        /// to an int instead of wrapped in a row.
        /// </summary>
        public DataRow GetForMergeTags()
        {
            string strComm = @"SELECT CultureId FROM GlobalSettings WHERE globalsettingsid = 1";
            return Client.GetDataRow(strComm);
        }

        /// <summary>
        /// Reads one column with GetValue&lt;int&gt; instead of loading the whole row; there is no
        /// id argument, and the row is always the fixed id 1. UpdateDefaultFacilityId writes this
        /// column.
        /// </summary>
        public int GetDefaultFacilityIdById()
        {
            string strComm = @"SELECT DefaultFacilityId 
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Same single-column pattern as GetDefaultFacilityIdById, for the DefaultProviderId that
        /// UpdateDefaultProviderId writes and GetDefaultValues also returns.
        /// </summary>
        public int GetDefaultProviderIdById()
        {
            string strComm = @"SELECT DefaultProviderId 
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Always queries the database; the overload that takes an int can skip the query.
        /// UpdateENSAccountDefault writes this column.
        /// </summary>
        public int GetDefaultEnsAccountIdById()
        {
            string strComm = @"SELECT DefaultEnsAccountId 
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Reads back the value UpdateFacilityDiscountReasonId stores, as an int through GetValue.
        /// </summary>
        public int GetFacilityDiscountReasonIdById()
        {
            string strComm = @"SELECT FacilityDiscountReasonId FROM GlobalSettings WHERE globalsettingsid = 1";
            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Returns the caller's id whenever it is greater than -1 and queries only otherwise. For
        /// example, 7 returns 7 and 0 returns 0 without touching the database, while -1 or -5 both
        /// read the stored DefaultEnsAccountId. A caller who wants the stored default must
        /// therefore pass a negative number, not 0.
        /// </summary>
        public int GetDefaultEnsAccountIdById(int nDefaultEnsAccountId)
        {
            if (nDefaultEnsAccountId > -1) return nDefaultEnsAccountId;

            string strComm = @"SELECT DefaultEnsAccountId FROM GlobalSettings WHERE globalsettingsid = 1";
            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Reads the flag UpdateAutoSkipStepsWithoutConsent writes, converted through
        /// GetValue&lt;bool&gt;.
        /// </summary>
        public bool GetAutoSkipStepsWithoutConsentById()
        {
            string strComm = @"SELECT AutoSkipStepsWithoutConsent FROM GlobalSettings WHERE globalsettingsid = 1";
            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// Makes two round trips: GetCultureIdById fetches the stored id, then
        /// Client.Cultures.GetCodeById maps that id to a code. The result therefore follows
        /// whatever culture id was last stored, not the current thread's culture.
        /// </summary>
        public string GetCultureCode()
        {
            // Get the current culture settings
            int nCultureId = GetCultureIdById();
            return Client.Cultures.GetCodeById(nCultureId);
        }

        /// <summary>
        /// Returns as an int the same CultureId that GetForMergeTags returns inside a row;
        /// GetCultureCode builds on this value.
        /// </summary>
        public int GetCultureIdById()
        {
            // Get the current culture settings
            string strComm = @"SELECT CultureId FROM GlobalSettings WHERE globalsettingsid = 1";

            return Client.GetValue<int>(strComm);
        }

        /// <summary>
        /// Internal, so only code in this assembly can read the flag here, while the matching
        /// UpdateConsultCreditAsDiscount setter is public.
        /// </summary>
        internal bool GetConsultCreditAsDiscount()
        {
            string strComm = @"SELECT ConsultCreditAsDiscount FROM GlobalSettings WHERE globalsettingsid = 1";

            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// Goes through GetById and returns 0 when no row comes back. Convert.ToInt32 throws
        /// InvalidCastException if the column holds DBNull, since a null is not mapped to a default
        /// here.
        /// </summary>
        public int GetUseDocumentHeadersFromById()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
            {
                // Clamps negative stored values to 0, converting the field twice. A stored -1
                // gives 0, a stored 0 gives 0 and a stored 2 gives 2, so callers never see a value
                // below zero.
                if (Convert.ToInt32(drGlobalSettings["UseDocumentHeadersFrom"]) < 0) return 0;
                return Convert.ToInt32(drGlobalSettings["UseDocumentHeadersFrom"]);
            }
            else
                return 0;
        }

        /// <summary>
        /// Unlike GetUseDocumentHeadersFromById, this applies no clamp, so a negative stored id
        /// comes back as it is. A missing row gives 0, and a DBNull column makes Convert.ToInt32
        /// throw. UpdateDocumentHeaderDefault writes this column.
        /// </summary>
        public int GetDefaultDocumentHeaderIdById()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToInt32(drGlobalSettings["DefaultDocumentHeaderId"]);
            else
                return 0;
        }

        /// <summary>
        /// The OR is evaluated by the database across the six useaward columns listed, so the
        /// result is true when any one of them is set and false only when all six are off.
        /// UseReferral and AccrueIfPointsUsed, which UpdateAwardPoints also writes, take no part in
        /// this test.
        /// </summary>
        public bool IsBillAwardPointsEnabled()
        {
            string strComm = @"SELECT useawardprocedurepoints OR useawardproductspoints OR useawardorpoints OR useawardanesthesiapoints OR useawardassistantpoints OR useawardrecoverypoints FROM GlobalSettings WHERE globalsettingsid = 1";

            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// The row id is a literal 1 in the SQL, so only the role id is bound, under the key
        /// ?nRoleId that matches its placeholder.
        /// </summary>
        public void UpdateEmergencyAccessRole(int nRoleId)
        {
            string strComm = @"UPDATE globalsettings SET EmergencyAccessRoleId = ?nRoleId WHERE globalsettingsid = 1";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nRoleId", nRoleId } };

            // Runs the UPDATE before either cache call, so anything reloaded under the
            // GlobalSettings name is read after the new value is stored; swapping the order could
            // cache the old value.
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            // CacheClient is optional, so ClearCache is called only when one is present, while
            // DataSetCaching.Update runs unconditionally.
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sets both ends of the sending window in one statement rather than two, so the stored
        /// start and end always change together. The row id is bound as ?GlobalSettingsId with the
        /// value 1 instead of being written into the SQL.
        /// </summary>
        public void UpdateSendingTime(DateTime dtSendingTimeFrom, DateTime dtSendingTimeTo)
        {
            string strComm = @"UPDATE GlobalSettings SET SendingTimeFrom = ?SendingTimeFrom, SendingTimeTo = ?SendingTimeTo WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SendingTimeFrom", dtSendingTimeFrom }, { "?SendingTimeTo", dtSendingTimeTo }, { "?GlobalSettingsId", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The column written is ChargesDiagnoseProcedureAddToClinical, spelled differently from
        /// the method name, so search by the column when tracing who reads it.
        /// </summary>
        public void UpdateDiagnosesAndProceduresToCLinicalInfo(bool bAddAutomatically)
        {
            string strComm = @"UPDATE GlobalSettings SET ChargesDiagnoseProcedureAddToClinical=?bAddAutomatically WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?bAddAutomatically", bAddAutomatically }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// No dedicated getter in this class reads ExportImageAsJPEG; GetById and Get return it
        /// among all the other columns.
        /// </summary>
        public void UpdateExportImageAsJPEG(bool bExportImageAsJPEG)
        {
            string strComm = @"UPDATE GlobalSettings SET ExportImageAsJPEG=?ExportImageAsJPEG WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ExportImageAsJPEG", bExportImageAsJPEG }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same UPDATE-then-refresh pattern as the other single-flag setters, for
        /// UsePrePrintedEnvelope.
        /// </summary>
        public void UpdateUsePrePrintedEnvelope(bool bUsePrePrintedEnvelope)
        {
            string strComm = @"UPDATE GlobalSettings SET UsePrePrintedEnvelope=?UsePrePrintedEnvelope WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?UsePrePrintedEnvelope", bUsePrePrintedEnvelope }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// DefaultProviderFromAppt is one of the eight columns GetDefaultValues returns, next to
        /// the DefaultProviderId written by UpdateDefaultProviderId.
        /// </summary>
        public void UpdateDefaultProviderFromAppointment(bool bDefaultProviderFromAppt)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultProviderFromAppt=?DefaultProviderFromAppt WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?DefaultProviderFromAppt", bDefaultProviderFromAppt }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// DefaultFacilityFromAppt is returned by GetDefaultValues alongside DefaultFacilityId and
        /// DefaultProductFacilityId.
        /// </summary>
        public void UpdateDefaultFacilityFromAppointment(bool bDefaultFacilityFromAppt)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultFacilityFromAppt=?DefaultFacilityFromAppt WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?DefaultFacilityFromAppt", bDefaultFacilityFromAppt }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sets the colored-buttons flag and eight section color strings in one statement. The
        /// strings are stored as passed with no check here, so a caller that sends an empty value
        /// for one section overwrites that section's stored color too.
        /// </summary>
        public void UpdateSectionColors(bool bUseColoredButtons, string strWorkflowColor, string strPatientsColor, string strSchedulingColor, string strPrescriptionsColor, string strPhotoShootColor, string strDiagnosticsColor, string strChargesColor, string strAdministrationColor)
        {
            string strComm = @"UPDATE GlobalSettings SET UseColoredButtons=?usecoloredbuttons, WorkflowColor=?workflowcolor, PatientsColor=?patientscolor, SchedulingColor=?schedulingcolor, PrescriptionsColor=?prescriptionscolor, PhotoShootColor=?photoshootcolor, DiagnosticsColor=?diagnosticscolor, ChargesColor=?chargescolor, AdministrationColor=?administrationcolor WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?usecoloredbuttons", bUseColoredButtons }, { "?workflowcolor", strWorkflowColor }, { "?patientscolor", strPatientsColor }, { "?schedulingcolor", strSchedulingColor }, { "?prescriptionscolor", strPrescriptionsColor }, { "?photoshootcolor", strPhotoShootColor }, { "?diagnosticscolor", strDiagnosticsColor }, { "?chargescolor", strChargesColor }, { "?administrationcolor", strAdministrationColor }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The document and metadata storage location ids change together in one UPDATE, so neither
        /// can be saved without the other.
        /// </summary>
        public void UpdateDefaultStorageIds(int nDefaultDocumentStorageLocationId, int nDefaultMetaDataStorageLocationId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultDocumentStorageLocationId=?defaultdocumentstoragelocationid, DefaultMetaDataStorageLocationId=?defaultmetadatastoragelocationid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultdocumentstoragelocationid", nDefaultDocumentStorageLocationId }, { "?defaultmetadatastoragelocationid", nDefaultMetaDataStorageLocationId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// GetDefaultCheckInApptFlowIdById at the end of the class reads this column back through
        /// GetById.
        /// </summary>
        public void UpdateDefaultCheckInApptFlowId(int nApptFlowStatusId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultCheckInApptFlowId=?defaultcheckinapptflowid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultcheckinapptflowid", nApptFlowStatusId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the DefaultProviderId that GetDefaultProviderIdById and GetDefaultValues read.
        /// </summary>
        public void UpdateDefaultProviderId(int nProviderId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultProviderId=?defaultproviderid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultproviderid", nProviderId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the DefaultFacilityId that GetDefaultFacilityIdById and GetDefaultValues read.
        /// </summary>
        public void UpdateDefaultFacilityId(int nFacilityId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultFacilityId=?defaultfacilityid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultfacilityid", nFacilityId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// DefaultProductFacilityId is a separate column from DefaultFacilityId, although both
        /// setters take a facility id; GetDefaultValues returns both.
        /// </summary>
        public void UpdateDefaultProductFacilityId(int nFacilityId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultProductFacilityId = ?DefaultProductFacilityId WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?DefaultProductFacilityId", nFacilityId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// No getter in this class reads DefaultTreatmentPathwayId on its own; it is reachable
        /// through GetById or Get.
        /// </summary>
        public void UpdateDefaultTreatmentPathwayId(int nTreatmentPathwayId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultTreatmentPathwayId=?defaulttreatmentpathwayid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaulttreatmentpathwayid", nTreatmentPathwayId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The id is bound under ?GlobalSettingsId with the value 1, matching the WHERE
        /// placeholder.
        /// </summary>
        public void UpdateCustomerId(int nCustomerId)
        {
            string strComm = @"UPDATE GlobalSettings SET CustomerId = ?CustomerId WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?CustomerId", nCustomerId }, { "?GlobalSettingsId", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The enable flag and the key are written together in one statement, and the key string is
        /// stored exactly as passed.
        /// </summary>
        public void UpdateSureScripts(bool bSureScriptsEnable, string strSureScriptsKey)
        {
            string strComm = @"UPDATE GlobalSettings SET SureScriptsEnable = ?SureScriptsEnable, SureScriptsKey = ?SureScriptsKey WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?SureScriptsEnable", bSureScriptsEnable }, { "?SureScriptsKey", strSureScriptsKey }, { "?GlobalSettingsId", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Saves the reminder mail settings and refreshes the caches. Then, only when SMTPPort
        /// parses as an Int32, it registers an account with Client.EmailSendingInterface and sends
        /// it the SMTP settings. A port of "587" passes, but "" or "smtp" leaves the database
        /// updated and skips the outside calls without any error. SMTPEnableSsl is an int here, not
        /// a bool.
        /// </summary>
        public void UpdateApptReminderSettings
            (
                string EmailFrom,
                string EmailDisplayName,
                string SMTPUserName,
                string SMTPPort,
                string SMTPServer,
                int SMTPEnableSsl,
                string SMTPPassword,
                int nReminderActionReferToFriendTemplateId,
                bool bIncludeConfirmedAppointments
            )
        {
            string strComm = @"UPDATE GlobalSettings SET EmailFrom=?EmailFrom, EmailDisplayName=?EmailDisplayName, SMTPUserName=?SMTPUserName, SMTPPort=?SMTPPort, SMTPServer=?SMTPServer, SMTPEnableSsl=?SMTPEnableSsl, SMTPPassword=?SMTPPassword, ReminderActionReferToFriendTemplateId=?ReminderActionReferToFriendTemplateId, ApptReminderIncludeConfirmedAppointments = ?ApptReminderIncludeConfirmedAppointments WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?EmailFrom", EmailFrom },
                { "?EmailDisplayName", EmailDisplayName },
                { "?SMTPUserName", SMTPUserName },
                { "?SMTPPort", SMTPPort },
                { "?SMTPServer", SMTPServer },
                { "?SMTPEnableSsl", SMTPEnableSsl },
                { "?SMTPPassword", SMTPPassword },
                { "?ReminderActionReferToFriendTemplateId", nReminderActionReferToFriendTemplateId },
                { "?ApptReminderIncludeConfirmedAppointments", bIncludeConfirmedAppointments },
                { "?globalsettingsid", 1 }
            };

            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");

            int nSMTPPort;

            // TryParse gates the whole outside-service step: the database write above has already
            // happened whether or not the port is numeric.
            if (Int32.TryParse(SMTPPort, out nSMTPPort))
            {
                // Type 1 and two empty token strings are the fallbacks used when no email server
                // row is found for user id 0.
                int nEmailServerType = 1;
                string strJsonToken = "", strAPIKey = "";
                // Looks up the email server row for user id 0; it is not chosen by the
                // EmailServerId column that UpdateEmailServerId stores.
                DataRow drEmailServer = Client.EmailServers.GetByUserId(0);
                if (drEmailServer != null)
                {
                    // Convert.ToInt32 throws InvalidCastException if EmailServerType is DBNull,
                    // which would abort the method after the database write has succeeded.
                    nEmailServerType = Convert.ToInt32(drEmailServer["EmailServerType"]);
                    // The JsonToken column carries the Google OAuth2 token for Gmail servers and the
                    // Microsoft token for Microsoft servers. Any other type sends both as empty strings.
                    if (nEmailServerType == (int)EmailServerType.Gmail)
                        strJsonToken = Convert.ToString(drEmailServer["JsonToken"]);
                    else if (nEmailServerType == (int)EmailServerType.Microsoft)
                        strAPIKey = Convert.ToString(drEmailServer["JsonToken"]);
                }

                // PostAccount is called with the logged-in practice membership user name, and its
                // returned id is what PutAccountEmailSettings needs, so the two calls must stay in
                // this order. The parsed port, not the original string, is what goes out, together
                // with the password exactly as passed to this method.
                int nOAuthId = Client.EmailSendingInterface.PostAccount(Client.LoggedPracticeMembershipUserName);
                Client.EmailSendingInterface.PutAccountEmailSettings(nOAuthId, SMTPServer, nSMTPPort, SMTPEnableSsl, SMTPUserName, SMTPPassword, nEmailServerType, strJsonToken, strAPIKey);
            }
        }

        /// <summary>
        /// The message text is stored as passed; GetTextNowAutoResponseMessage reads it back and
        /// returns an empty string when no row exists.
        /// </summary>
        public void UpdateTextNowAutoResponseMessage(string strTextNowAutoResponseMessage)
        {
            string strComm = @"UPDATE GlobalSettings SET TextNowAutoResponseMessage=?TextNowAutoResponseMessage WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?TextNowAutoResponseMessage", strTextNowAutoResponseMessage }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes only the enabled flag; UpdateCblPathElements saves the connection details
        /// separately, so enabling here does not check that they are filled in.
        /// </summary>
        public void UpdateCblPathEnable(bool bEnable)
        {
            string strComm = @"UPDATE GlobalSettings SET CblPathEnabled = ?CblPathEnabled WHERE GlobalSettingsId=?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?CblPathEnabled", bEnable } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes eight CblPath columns in one statement. The strings are stored untrimmed, unlike
        /// in UpdateDPathElements. Dictionary entries are keyed by placeholder name and listed in a
        /// different order from the SQL.
        /// </summary>
        public void UpdateCblPathElements(string strCblPathClientId, string strCblPathClientName, string strCblPathDirectory, string strCblPathResultsDirectory, int nCblPathProcessingID, int nCblPathDefaultUserForResults, int CBLPathOutgoingHL7MessageServerId, int CBLPathIncomingHL7MessageServerId)
        {
            string strComm = @"UPDATE GlobalSettings SET CblPathClientId = ?CblPathClientId, CblPathClientName = ?CblPathClientName, CblPathDirectory = ?CblPathDirectory, CblPathProcessingID = ?CblPathProcessingID, CblPathResultsDirectory = ?CblPathResultsDirectory, CblPathDefaultUserForResults = ?CblPathDefaultUserForResults, CBLPathOutgoingHL7MessageServerId = ?CBLPathOutgoingHL7MessageServerId, CBLPathIncomingHL7MessageServerId = ?CBLPathIncomingHL7MessageServerId WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?CblPathClientId", strCblPathClientId }, { "?CblPathClientName", strCblPathClientName }, { "?CblPathDirectory", strCblPathDirectory }, { "?CblPathResultsDirectory", strCblPathResultsDirectory }, { "?CblPathProcessingID", nCblPathProcessingID }, { "?CblPathDefaultUserForResults", nCblPathDefaultUserForResults }, { "?CBLPathOutgoingHL7MessageServerId", CBLPathOutgoingHL7MessageServerId }, { "?CBLPathIncomingHL7MessageServerId", CBLPathIncomingHL7MessageServerId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes only LabCorpEnabled; the fifteen detail columns are saved by
        /// UpdateLabCorpElements.
        /// </summary>
        public void UpdateLabCorpEnable(bool bEnable)
        {
            string strComm = @"UPDATE GlobalSettings SET LabCorpEnabled = ?LabCorpEnabled WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?LabCorpEnabled", bEnable } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sets fifteen LabCorp columns in one statement: customer identity and address, orders and
        /// results directories, connecting method, processing id, default user for results, and the
        /// outgoing and incoming HL7 server ids. Strings are stored untrimmed.
        /// </summary>
        public void UpdateLabCorpElements(string strLabCorpCustomerSiteId, string strLabCorpCustomerIdNumber, string strLabCorpCustomerName, string strLabCorpOrdersDirectory, string strLabCorpResultsDirectory, int nLabCorpConnectingMethod, int nLabCorpProcessingID, string strLabCorpCustomerAddress, string strLabCorpCustomerCity, string strLabCorpCustomerState, string strLabCorpCustomerZip, string strLabCorpCustomerPhone, int nLabCorpDefaultUserForResults, int LabCorpOutgoingHL7MessageServerId, int LabCorpIncomingHL7MessageServerId)
        {
            string strComm = @"UPDATE GlobalSettings SET LabCorpCustomerSiteId = ?LabCorpCustomerSiteId, LabCorpCustomerIdNumber = ?LabCorpCustomerIdNumber, LabCorpCustomerName = ?LabCorpCustomerName, LabCorpOrdersDirectory = ?LabCorpOrdersDirectory, LabCorpResultsDirectory =?LabCorpResultsDirectory, LabCorpConnectingMethod = ?LabCorpConnectingMethod, LabCorpProcessingID = ?LabCorpProcessingID, LabCorpCustomerAddress = ?LabCorpCustomerAddress, LabCorpCustomerCity = ?LabCorpCustomerCity, LabCorpCustomerState = ?LabCorpCustomerState, LabCorpCustomerZip = ?LabCorpCustomerZip, LabCorpCustomerPhone = ?LabCorpCustomerPhone, LabCorpDefaultUserForResults = ?LabCorpDefaultUserForResults, LabCorpOutgoingHL7MessageServerId = ?LabCorpOutgoingHL7MessageServerId, LabCorpIncomingHL7MessageServerId = ?LabCorpIncomingHL7MessageServerId WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?LabCorpCustomerSiteId", strLabCorpCustomerSiteId }, { "?LabCorpCustomerIdNumber", strLabCorpCustomerIdNumber }, { "?LabCorpCustomerName", strLabCorpCustomerName }, { "?LabCorpOrdersDirectory", strLabCorpOrdersDirectory }, { "?LabCorpResultsDirectory", strLabCorpResultsDirectory }, { "?LabCorpConnectingMethod", nLabCorpConnectingMethod }, { "?LabCorpProcessingID", nLabCorpProcessingID }, { "?LabCorpCustomerAddress", strLabCorpCustomerAddress }, { "?LabCorpCustomerCity", strLabCorpCustomerCity }, { "?LabCorpCustomerState", strLabCorpCustomerState }, { "?LabCorpCustomerZip", strLabCorpCustomerZip }, { "?LabCorpCustomerPhone", strLabCorpCustomerPhone }, { "?LabCorpDefaultUserForResults", nLabCorpDefaultUserForResults }, { "?LabCorpOutgoingHL7MessageServerId", LabCorpOutgoingHL7MessageServerId }, { "?LabCorpIncomingHL7MessageServerId", LabCorpIncomingHL7MessageServerId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes only DPathEnabled; the connection details come from UpdateDPathElements.
        /// </summary>
        public void UpdateDPathEnable(bool bEnable)
        {
            string strComm = @"UPDATE GlobalSettings SET DPathEnabled = ?DPathEnabled WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?DPathEnabled", bEnable } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes eight DPath columns in one statement.
        /// </summary>
        public void UpdateDPathElements(string strDPathClientName, string strDPathAccountNumber, string strDPathOrdersDirectory, string strDPathResultsDirectory, int nDPathProcessingID, int nDPathDefaultUserForResults, int DPathOutgoingHL7MessageServerId, int DPathIncomingHL7MessageServerId)
        {
            string strComm = @"UPDATE GlobalSettings SET DPathClientName = ?DPathClientName, DPathAccountNumber = ?DPathAccountNumber, DPathOrdersDirectory = ?DPathOrdersDirectory, DPathResultsDirectory = ?DPathResultsDirectory, DPathProcessingID = ?DPathProcessingID, DPathDefaultUserForResults = ?DPathDefaultUserForResults, DPathOutgoingHL7MessageServerId = ?DPathOutgoingHL7MessageServerId, DPathIncomingHL7MessageServerId = ?DPathIncomingHL7MessageServerId WHERE GlobalSettingsId = ?GlobalSettingsId";

            // Each of the four string arguments is trimmed, so "  ABC " is stored as "ABC"; a null
            // argument makes Trim throw NullReferenceException before Execute runs, so nothing is
            // written.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?DPathClientName", strDPathClientName.Trim() }, { "?DPathAccountNumber", strDPathAccountNumber.Trim() }, { "?DPathOrdersDirectory", strDPathOrdersDirectory.Trim() }, { "?DPathResultsDirectory", strDPathResultsDirectory.Trim() }, { "?DPathProcessingID", nDPathProcessingID }, { "?DPathDefaultUserForResults", nDPathDefaultUserForResults }, { "?DPathOutgoingHL7MessageServerId", DPathOutgoingHL7MessageServerId }, { "?DPathIncomingHL7MessageServerId", DPathIncomingHL7MessageServerId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes ForceStickyNoteRemainOpen, bound under the key ?bval.
        /// </summary>
        public void UpdateForceStickyNoteRemainOpen(bool bval)
        {
            string strComm = @"UPDATE GlobalSettings SET ForceStickyNoteRemainOpen=?bval WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?bval", bval }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Reads back the flag UpdateTaskShowIconForOnlyNewAlerts writes, with a single-column
        /// query.
        /// </summary>
        public bool GetTaskShowIconForOnlyNewAlerts()
        {
            string strComm = @"SELECT TaskShowIconForOnlyNewAlerts 
                            FROM GlobalSettings
                            WHERE globalsettingsid = 1";
            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// Internal, like GetConsultCreditAsDiscount, while its setter UpdateAutoCloseCashDrawer is
        /// public.
        /// </summary>
        internal bool GetAutoCloseCashDrawer()
        {
            string strComm = @"SELECT AutoCloseCashDrawer FROM GlobalSettings WHERE globalsettingsid = 1";

            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// The dictionary lists ?GlobalSettingsId first, but each entry is keyed by its placeholder
        /// name.
        /// </summary>
        public void UpdateTaskShowIconForOnlyNewAlerts(bool bChecked)
        {
            string strComm = @"UPDATE GlobalSettings SET TaskShowIconForOnlyNewAlerts = ?TaskShowIconForOnlyNewAlerts WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?GlobalSettingsId", 1 }, { "?TaskShowIconForOnlyNewAlerts", bChecked } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// User name, password and URL are written as given. PhrPassword is not among the three
        /// columns EncryptFields rewrites.
        /// </summary>
        public void UpdatePhrConnectionStrings(string strPhrUserName, string strPhrPassword, string strPhrUrl)
        {
            string strComm = @"UPDATE globalsettings SET PhrUserName = ?PhrUserName, PhrPassword = ?PhrPassword, PhrUrl = ?PhrUrl WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PhrUserName", strPhrUserName }, { "?PhrPassword", strPhrPassword }, { "?PhrUrl", strPhrUrl }, { "?GlobalSettingsId", 1 }
            };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes four MyFax columns; the myfaxpassword and myfaxapisecret columns that
        /// EncryptFields rewrites are not touched here.
        /// </summary>
        public void UpdateMyfaxSettings(string MyFaxBillingCode, string MyFaxFrom, int MyFaxWorkFlowDocumentViewId, int MyFaxCoverPageDocumentTemplateId)
        {
            string strComm = @"UPDATE GlobalSettings SET MyFaxBillingCode = ?MyFaxBillingCode, MyFaxFrom = ?MyFaxFrom, MyFaxWorkFlowDocumentViewId = ?MyFaxWorkFlowDocumentViewId, 
                                                    MyFaxCoverPageDocumentTemplateId = ?MyFaxCoverPageDocumentTemplateId WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?MyFaxBillingCode", MyFaxBillingCode }, { "?MyFaxFrom", MyFaxFrom }, { "?MyFaxWorkFlowDocumentViewId", MyFaxWorkFlowDocumentViewId }, { "?MyFaxCoverPageDocumentTemplateId", MyFaxCoverPageDocumentTemplateId }, { "?globalsettingsid", 1 }
            };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The row id is a literal in the SQL, so only the culture value is bound.
        /// GetCultureIdById, GetForMergeTags and GetCultureCode read the same CultureId column.
        /// </summary>
        public void UpdateDefaultCultureId(int nCultureId)
        {
            string strComm = @"UPDATE GlobalSettings SET CultureId = ?CultureId WHERE GlobalSettingsId=1";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?Cultureid", nCultureId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes EnableTimeClock, a different column from the TimeClockEnabled that
        /// UpdatePracticeOperationsOthers and UpdateJaltaLioVariables write.
        /// </summary>
        public void UpdateEnableTimeClock(bool bEnableTimeClock)
        {
            string strComm = @"UPDATE GlobalSettings SET EnableTimeClock=?bEnableTimeClock WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?bEnableTimeClock", bEnableTimeClock }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The statement has no WHERE clause, so the four Canfield columns are set on every row of
        /// globalsettings. CanfieldSyncPatientsAuto is bound as a bool here and as an int by
        /// UpdateJaltaLioVariables.
        /// </summary>
        public void UpdateDirectIntegrations(bool bCanfieldEnabled, bool bCanfieldSyncPatientsAuto, string strCanfieldUsername, string strCanfieldPassword)
        {
            string strComm = @"UPDATE globalsettings SET CanfieldEnabled=?CanfieldEnabled, CanfieldSyncPatientsAuto=?CanfieldSyncPatientsAuto, CanfieldUsername=?CanfieldUsername, CanfieldPassword=?CanfieldPassword;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?CanfieldEnabled", bCanfieldEnabled }, { "?CanfieldSyncPatientsAuto", bCanfieldSyncPatientsAuto }, { "?CanfieldUsername", strCanfieldUsername }, { "?CanfieldPassword", strCanfieldPassword }
            };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes thirteen columns in one statement with no WHERE clause, so every row receives
        /// them. Ten of these columns are also written by UpdateJaltaLioVariables, and whichever of
        /// the two runs last determines the stored values.
        /// </summary>
        public void UpdatePracticeOperationsOthers(bool bEmergencyAccessEnabled, bool bTimeClockEnabled, bool bGiftCardValidationEnabled, int nAppendToNameDocument, bool bImportTiffAsScannedDocument, bool bChartIdBasedInternalId, bool bPatientNumberBasedInternalId, bool bChartIDInBlueBar, string strPhotoNOWDirectory, string strPhotoNOWDefaultTab, bool bDisableVisualStylesInHeader, bool bClinicalRecordsRequiredOnNewDate, bool bAcceptGratuityEnabled)
        {
            string strComm = @"UPDATE globalsettings SET EmergencyAccessEnabled=?EmergencyAccessEnabled, TimeClockEnabled=?TimeClockEnabled, GiftCardValidationEnabled=?GiftCardValidationEnabled, AppendToNameDocument=?AppendToNameDocument, ImportTiffAsScannedDocument=?ImportTiffAsScannedDocument, 
                                                                    ChartIdBasedInternalId=?ChartIdBasedInternalId, PatientNumberBasedInternalId=?PatientNumberBasedInternalId, ChartIDInBlueBar=?ChartIDInBlueBar, PhotoNOWDirectory=?PhotoNOWDirectory, PhotoNOWDefaultTab=?PhotoNOWDefaultTab, DisableVisualStylesInHeader=?DisableVisualStylesInHeader, ClinicalRecordsRequiredOnNewDate=?ClinicalRecordsRequiredOnNewDate, AcceptGratuityEnabled = ?AcceptGratuityEnabled";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?EmergencyAccessEnabled", bEmergencyAccessEnabled }, { "?TimeClockEnabled", bTimeClockEnabled }, { "?GiftCardValidationEnabled", bGiftCardValidationEnabled }, { "?AppendToNameDocument", nAppendToNameDocument }, { "?ImportTiffAsScannedDocument", bImportTiffAsScannedDocument }, { "?ChartIdBasedInternalId", bChartIdBasedInternalId }, { "?PatientNumberBasedInternalId", bPatientNumberBasedInternalId }, { "?ChartIDInBlueBar", bChartIDInBlueBar }, { "?PhotoNOWDirectory", strPhotoNOWDirectory }, { "?PhotoNOWDefaultTab", strPhotoNOWDefaultTab }, { "?DisableVisualStylesInHeader", bDisableVisualStylesInHeader }, { "?ClinicalRecordsRequiredOnNewDate", bClinicalRecordsRequiredOnNewDate }, { "?AcceptGratuityEnabled", bAcceptGratuityEnabled }
            };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Stores CMS1500AccountNo as an int for the row with id 1.
        /// </summary>
        public void UpdateCMS1500AccountNo(int nCMS1500AccountNo)
        {
            string strComm = @"UPDATE GlobalSettings SET CMS1500AccountNo=?CMS1500AccountNo WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?CMS1500AccountNo", nCMS1500AccountNo }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Same single-flag pattern, for DisablePaymentDateCalendar.
        /// </summary>
        public void UpdateDisablePaymentDateCalendar(bool bDisablePaymentDateCalendar)
        {
            string strComm = @"UPDATE GlobalSettings SET DisablePaymentDateCalendar=?DisablePaymentDateCalendar WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?DisablePaymentDateCalendar", bDisablePaymentDateCalendar }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The statement has no WHERE clause, so every row gets the id; both
        /// GetDefaultEnsAccountIdById overloads read it back from the row with id 1.
        /// </summary>
        public void UpdateENSAccountDefault(int nENSAccountId)
        {
            string strComm = @"UPDATE globalsettings SET DefaultEnsAccountId=?nENSAccounID";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nENSAccounID", nENSAccountId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes eight numeric values and eight flags in one statement. The numbers are the six
        /// award point amounts, ReferralAwardPointsValue and valueAwardPoint. The flags are the six
        /// useaward switches, UseReferral and AccrueIfPointsUsed. GetAwardPointsValues returns
        /// these same sixteen columns, and IsBillAwardPointsEnabled tests six of the flags.
        /// </summary>
        public void UpdateAwardPoints(double nAwardProcedurePoints, double nAwardproductspoints, double nAwardorPoints, double nAwardAnesthesiaPoints, double nAwardAssistantPoints, double nAwardRecoveryPoints, double nReferralAwardPointsValue, bool bUseAwardProcedurePoints, bool bUseAwardproductspoints, bool bUseAwardorPoints, bool bUseAwardAnesthesiaPoints, bool bUseAwardAssistantPoints, bool bUseAwardRecoveryPoints, bool bUseReferral, bool bAccrueIfPointsUsed, double valueAwardPoint)
        {
            string strComm = @"UPDATE 
                                            globalsettings 
                                        SET 
                                            AwardProcedurePoints = ?nAwardProcedurePoints,
                                            Awardproductspoints = ?nAwardproductspoints,
                                            AwardorPoints = ?nAwardorPoints,
                                            AwardAnesthesiaPoints = ?nAwardAnesthesiaPoints,
                                            AwardAssistantPoints = ?nAwardAssistantPoints,
                                            AwardRecoveryPoints = ?nAwardRecoveryPoints, 
                                            ReferralAwardPointsValue =?nReferralAwardPointsValue,
                                            useAwardProcedurePoints = ?useAwardProcedurePoints, 
                                            useAwardproductspoints = ?useAwardproductspoints, 
                                            useAwardorPoints = ?useAwardorPoints, 
                                            useAwardAnesthesiaPoints = ?useAwardAnesthesiaPoints, 
                                            useAwardAssistantPoints = ?useAwardAssistantPoints, 
                                            useAwardRecoveryPoints = ?useAwardRecoveryPoints,
                                            UseReferral = ?bUseReferral,
                                            AccrueIfPointsUsed = ?bAccrueIfPointsUsed,
                                            valueAwardPoint = ?valueAwardPoint 
                                        WHERE 
                                            globalsettingsid = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nAwardProcedurePoints", nAwardProcedurePoints }, { "?nAwardproductspoints", nAwardproductspoints }, { "?nAwardorPoints", nAwardorPoints }, { "?nAwardAnesthesiaPoints", nAwardAnesthesiaPoints }, { "?nAwardAssistantPoints", nAwardAssistantPoints }, { "?nAwardRecoveryPoints", nAwardRecoveryPoints }, { "?nReferralAwardPointsValue", nReferralAwardPointsValue }, { "?useAwardProcedurePoints", bUseAwardProcedurePoints }, { "?useAwardproductspoints", bUseAwardproductspoints }, { "?useAwardorPoints", bUseAwardorPoints }, { "?useAwardAnesthesiaPoints", bUseAwardAnesthesiaPoints }, { "?useAwardAssistantPoints", bUseAwardAssistantPoints }, { "?useAwardRecoveryPoints", bUseAwardRecoveryPoints }, { "?bUseReferral", bUseReferral }, { "?bAccrueIfPointsUsed", bAccrueIfPointsUsed }, { "?valueAwardPoint", valueAwardPoint }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the column GetFacilityDiscountReasonIdById reads.
        /// </summary>
        public void UpdateFacilityDiscountReasonId(int nFacilityDiscountReasonId)
        {
            string strComm = @"UPDATE GlobalSettings SET FacilityDiscountReasonId=?FacilityDiscountReasonId WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?FacilityDiscountReasonId", nFacilityDiscountReasonId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the flag that the internal GetConsultCreditAsDiscount reads.
        /// </summary>
        public void UpdateConsultCreditAsDiscount(bool bConsultCreditAsDiscount)
        {
            string strComm = @"UPDATE globalsettings SET ConsultCreditAsDiscount = ?ConsultCreditAsDiscount WHERE globalsettingsid = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ConsultCreditAsDiscount", bConsultCreditAsDiscount }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the flag that the internal GetAutoCloseCashDrawer reads.
        /// </summary>
        public void UpdateAutoCloseCashDrawer(bool bAutoCloseCashDrawer)
        {
            string strComm = @"UPDATE GlobalSettings SET AutoCloseCashDrawer=?AutoCloseCashDrawer WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?AutoCloseCashDrawer", bAutoCloseCashDrawer }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The statement has no WHERE clause, so every row gets the document view id.
        /// </summary>
        public void UpdatePatientDocumentViewForPhotoSerach(int nPatientDocumentViewId)
        {
            string strComm = @"UPDATE globalsettings SET PatientDocumentViewForPhotoSerach=?PatientDocumentViewForPhotoSerach;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientDocumentViewForPhotoSerach", nPatientDocumentViewId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The statement has no WHERE clause, so every row gets the header id;
        /// GetDefaultDocumentHeaderIdById reads it from the row with id 1.
        /// </summary>
        public void UpdateDocumentHeaderDefault(int nDefaultDocumentHeaderId)
        {
            string strComm = @"UPDATE globalsettings SET DefaultDocumentHeaderId=?nDefaultDocumentHeaderId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nDefaultDocumentHeaderId", nDefaultDocumentHeaderId } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Also has no WHERE clause. Any value is stored, but GetUseDocumentHeadersFromById clamps
        /// negatives on read, so writing -1 here reads back as 0.
        /// </summary>
        public void UpdateUseDocumentHeadersFrom(int nUseDocumentHeadersFrom)
        {
            string strComm = @"UPDATE globalsettings SET UseDocumentHeadersFrom=?UseDocumentHeadersFrom;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?UseDocumentHeadersFrom", nUseDocumentHeadersFrom } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes the flag GetAutoSkipStepsWithoutConsentById reads.
        /// </summary>
        public void UpdateAutoSkipStepsWithoutConsent(bool bAutoSkipSteps)
        {
            string strComm = @"UPDATE GlobalSettings SET autoskipstepswithoutconsent = ?autoskipstepswithoutconsent WHERE GlobalSettingsId = ?GlobalSettingsId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?autoskipstepswithoutconsent", bAutoSkipSteps }, { "?GlobalSettingsId", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Despite the method name, the column written is DefaultReminderActionApptConfirmId.
        /// </summary>
        public void UpdateDefaultEmailApptConfirmReasonId(int nApptConfirmReasonId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultReminderActionApptConfirmId=?defaultapptconfirmreasonid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultapptconfirmreasonid", nApptConfirmReasonId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The column written is DefaultTextReminderActionApptConfirmId, which
        /// GetDefaultTextReminderActionApptConfirmIdById reads back.
        /// </summary>
        public void UpdateDefaultTextApptConfirmReasonId(int nApptConfirmReasonId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultTextReminderActionApptConfirmId=?defaultapptconfirmreasonid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultapptconfirmreasonid", nApptConfirmReasonId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The column written is DefaultApptReasonConfirmId, separate from the email and text
        /// reminder columns set by the two methods above.
        /// </summary>
        public void UpdateDefaultApptConfirmReasonId(int nApptConfirmReasonId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultApptReasonConfirmId=?defaultapptconfirmreasonid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultapptconfirmreasonid", nApptConfirmReasonId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// The column written is DefaultApptReasonCancelId.
        /// </summary>
        public void UpdateDefaultApptCancelReasonId(int nApptCancelReasonId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultApptReasonCancelId=?defaultapptcancelreasonid WHERE GlobalSettingsId=?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?defaultapptcancelreasonid", nApptCancelReasonId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Single-flag setter for EventTypeRemindersInserted.
        /// </summary>
        public void UpdateEventTypeRemindersInserted(bool bEventTypeRemindersInserted)
        {
            string strComm = @"UPDATE GlobalSettings SET EventTypeRemindersInserted = ?EventTypeRemindersInserted WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?EventTypeRemindersInserted", bEventTypeRemindersInserted }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Single-flag setter for EventTypeRemindersSentErrorsUpdated, bound from bValue.
        /// </summary>
        public void UpdateEventTypeRemindersSentErrorsUpdated(bool bValue)
        {
            string strComm = @"UPDATE GlobalSettings SET EventTypeRemindersSentErrorsUpdated = ?EventTypeRemindersSentErrorsUpdated WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?EventTypeRemindersSentErrorsUpdated", bValue }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Single-flag setter for CreateInvoicePromptOnCancelNoShow.
        /// </summary>
        public void UpdateCreateInvoicePromptOnCancelNoShow(bool bCreateInvoicePromptOnCancelNoShow)
        {
            string strComm = @"UPDATE GlobalSettings SET CreateInvoicePromptOnCancelNoShow = ?CreateInvoicePromptOnCancelNoShow WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?CreateInvoicePromptOnCancelNoShow", bCreateInvoicePromptOnCancelNoShow }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Writes eighteen columns for the row with id 1, which is a literal in the SQL. It
        /// overlaps UpdatePracticeOperationsOthers on ten columns, UpdateDirectIntegrations on the
        /// four Canfield columns and UpdateServerDirectory on ServerDirectory.
        /// CanfieldSyncPatientsAuto is bound as an int here.
        /// </summary>
        public void UpdateJaltaLioVariables(bool bEmergencyAccessEnabled, bool bTimeClockEnabled, bool bGiftCardValidationEnabled, int nAppendToNameDocument, bool bImportTiffAsScannedDocument, bool bChartIdBasedInternalId, bool bPatientNumberBasedInternalId, bool bChartIDInBlueBar, string strPhotoNOWDirectory, string strPhotoNOWDefaultTab, bool bCompassEnabled, bool bCanfieldEnabled, int nCanfieldSyncPatientsAuto, string strCanfieldUsername, string strCanfieldPassword, bool bDocumentTemplateCache, string strServerDirectory, string strLicenseKey)
        {
            string strComm = @"UPDATE globalsettings SET
                            EmergencyAccessEnabled          = ?EmergencyAccessEnabled, 
                            TimeClockEnabled                = ?TimeClockEnabled, 
                            GiftCardValidationEnabled       = ?GiftCardValidationEnabled, 
                            AppendToNameDocument            = ?AppendToNameDocument, 
                            ImportTiffAsScannedDocument     = ?ImportTiffAsScannedDocument, 
                            ChartIdBasedInternalId          = ?ChartIdBasedInternalId, 
                            PatientNumberBasedInternalId    = ?PatientNumberBasedInternalId, 
                            ChartIDInBlueBar                = ?ChartIDInBlueBar, 
                            PhotoNOWDirectory               = ?PhotoNOWDirectory, 
                            PhotoNOWDefaultTab              = ?PhotoNOWDefaultTab, 
                            CompassEnabled                  = ?CompassEnabled, 
                            CanfieldEnabled                 = ?CanfieldEnabled, 
                            CanfieldSyncPatientsAuto        = ?CanfieldSyncPatientsAuto, 
                            CanfieldUsername                = ?CanfieldUsername, 
                            CanfieldPassword                = ?CanfieldPassword,
                            DocumentTemplateCache           = ?DocumentTemplateCache, 
                            ServerDirectory                 = ?ServerDirectory, 
                            LicenseKey                      = ?LicenseKey
                        WHERE globalsettingsid = 1;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?EmergencyAccessEnabled", bEmergencyAccessEnabled }, { "?TimeClockEnabled", bTimeClockEnabled }, { "?GiftCardValidationEnabled", bGiftCardValidationEnabled }, { "?AppendToNameDocument", nAppendToNameDocument }, { "?ImportTiffAsScannedDocument", bImportTiffAsScannedDocument }, { "?ChartIdBasedInternalId", bChartIdBasedInternalId }, { "?PatientNumberBasedInternalId", bPatientNumberBasedInternalId }, { "?ChartIDInBlueBar", bChartIDInBlueBar }, { "?PhotoNOWDirectory", strPhotoNOWDirectory }, { "?PhotoNOWDefaultTab", strPhotoNOWDefaultTab }, { "?CompassEnabled", bCompassEnabled }, { "?CanfieldEnabled", bCanfieldEnabled }, { "?CanfieldSyncPatientsAuto", nCanfieldSyncPatientsAuto }, { "?CanfieldUsername", strCanfieldUsername }, { "?CanfieldPassword", strCanfieldPassword }, { "?DocumentTemplateCache", bDocumentTemplateCache }, { "?ServerDirectory", strServerDirectory }, { "?LicenseKey", strLicenseKey }
            };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// ServerDirectory is also among the columns UpdateJaltaLioVariables writes, so either call
        /// replaces the other's value.
        /// </summary>
        public void UpdateServerDirectory(string strServerDirectory)
        {
            string strComm = @"UPDATE GlobalSettings SET ServerDirectory = ?ServerDirectory WHERE GlobalSettingsId = ?globalsettingsid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?ServerDirectory", strServerDirectory }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Reads the flag that UpdateFieldsEncrypted sets.
        /// </summary>
        public bool FieldsEncrypted()
        {
            string strComm = @"SELECT FieldsEncrypted FROM GlobalSettings WHERE globalsettingsid = 1";
            return Client.GetValue<bool>(strComm);
        }

        /// <summary>
        /// Sets the flag to 1; no method in this class sets it back to 0. Unlike the other setters,
        /// it calls neither DataSetCaching.Update nor ClearCache.
        /// </summary>
        public void UpdateFieldsEncrypted()
        {
            string strComm = @"UPDATE GlobalSettings SET FieldsEncrypted = 1 WHERE GlobalSettingsId = ?globalsettingsid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);
        }

        /// <summary>
        /// Loads the full row, passes each of smtppassword, myfaxpassword and myfaxapisecret
        /// through Crypto.DecryptString and then Crypto.EncryptString, and writes all three results
        /// back in one UPDATE. It does nothing when the row is missing, and it does not set
        /// FieldsEncrypted; UpdateFieldsEncrypted does that separately.
        /// </summary>
        public void EncryptFields()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
            {
                // All three values are decrypted before any is encrypted or written, so an
                // exception thrown by Crypto at this stage leaves the stored columns unchanged.
                string strSMTPPassword = Crypto.DecryptString(Convert.ToString(drGlobalSettings["smtppassword"]));
                string strMyFaxPassword = Crypto.DecryptString(Convert.ToString(drGlobalSettings["myfaxpassword"]));
                string strMyFaxAPISecret = Crypto.DecryptString(Convert.ToString(drGlobalSettings["myfaxapisecret"]));

                string strSMTPNewValue = Crypto.EncryptString(strSMTPPassword);
                string strMyFaxNewValue = Crypto.EncryptString(strMyFaxPassword);
                string strMyFaxAPISecretNewValue = Crypto.EncryptString(strMyFaxAPISecret);

                // The three values are saved in one statement, so either all of them change or
                // none do.
                updateEncryptedFields(strSMTPNewValue, strMyFaxNewValue, strMyFaxAPISecretNewValue);
            }
            
        }

        /// <summary>
        /// Private, and EncryptFields is its only caller in this class. Like UpdateFieldsEncrypted,
        /// it leaves the GlobalSettings caches untouched.
        /// </summary>
        private void updateEncryptedFields(string strSMTPPassword, string strMyFaxPassword, string strMyFaxAPISecret)
        {
            string strComm = @"UPDATE GlobalSettings SET smtppassword = ?smtppassword, myfaxpassword = ?myfaxpassword, myfaxapisecret = ?myfaxapisecret WHERE GlobalSettingsId = ?globalsettingsid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?smtppassword", strSMTPPassword }, { "?myfaxpassword", strMyFaxPassword }, { "?myfaxapisecret", strMyFaxAPISecret }, { "?globalsettingsid", 1 } };
            
            Client.Execute(strComm, parameters);
        }

        public DataRow GetAwardPointsValues()
        {
            // If the first SELECT throws for any reason, the catch runs a second SELECT that is
            // identical except that it returns a literal 0 named AccrueIfPointsUsed. Callers get a
            // column by that name either way.
            try
            {
                string strComm = @"
                    SELECT awardprocedurepoints, awardproductspoints, awardorpoints, awardanesthesiapoints, 
                        awardassistantpoints, awardrecoverypoints, ReferralAwardPointsValue,useawardprocedurepoints, 
                        useawardproductspoints, useawardorpoints, useawardanesthesiapoints, useawardassistantpoints, 
                        useawardrecoverypoints, UseReferral, AccrueIfPointsUsed, valueawardpoint  
                    FROM globalsettings 
                    WHERE globalsettingsid = 1
                    ";
                return Client.GetDataRow(strComm);
            }
            catch 
            {
                string strComm = @"
                    SELECT awardprocedurepoints, awardproductspoints, awardorpoints, awardanesthesiapoints, 
                        awardassistantpoints, awardrecoverypoints, ReferralAwardPointsValue,useawardprocedurepoints, 
                        useawardproductspoints, useawardorpoints, useawardanesthesiapoints, useawardassistantpoints, 
                        useawardrecoverypoints, UseReferral, 0 AS AccrueIfPointsUsed, valueawardpoint  
                    FROM globalsettings 
                    WHERE globalsettingsid = 1
                    ";
                // An exception from this fallback query is not caught and propagates to the
                // caller.
                return Client.GetDataRow(strComm);
            }
        }

        /// <summary>
        /// Single-flag setter for FixedOldReminderService.
        /// </summary>
        public void UpdateFixedOldReminderService(bool bFixedOldReminderService)
        {
            string strComm = @"UPDATE GlobalSettings SET FixedOldReminderService = ?FixedOldReminderService WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?FixedOldReminderService", bFixedOldReminderService }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Returns 0 when no row exists, while Convert.ToInt32 throws InvalidCastException on
        /// DBNull. The value is written by UpdateDefaultTextApptConfirmReasonId.
        /// </summary>
        public int GetDefaultTextReminderActionApptConfirmIdById()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToInt32(drGlobalSettings["DefaultTextReminderActionApptConfirmId"]);
            else
                return 0;
        }

        /// <summary>
        /// Convert.ToString turns a DBNull column into an empty string, and a missing row also
        /// gives an empty string, so callers cannot tell the two apart.
        /// </summary>
        public string GetTextNowAutoResponseMessage()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToString(drGlobalSettings["TextNowAutoResponseMessage"]);
            else
                return string.Empty;
        }

        /// <summary>
        /// Reads back what UpdateEmailServerId writes, or 0 when no row exists.
        /// </summary>
        public int GetEmailServerId()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToInt32(drGlobalSettings["EmailServerId"]);
            else
                return 0;
        }

        /// <summary>
        /// Stores the EmailServerId that GetEmailServerId reads.
        /// </summary>
        public void UpdateEmailServerId(int nEmailServerId)
        {
            string strComm = @"UPDATE GlobalSettings SET EmailServerId = ?EmailServerId WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?EmailServerId", nEmailServerId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Sets the four default image ids (male and female, injectable and laser treatment) in one
        /// statement.
        /// </summary>
        public void UpdateDefaultMaleFemaleImages(int nDefaultMaleInjectableImageId, int nDefaultFemaleInjectableImageId, int nDefaultMaleLaserTreatmentImageId, int nDefaultFemaleLaserTreatmentImageId)
        {
            string strComm = @"UPDATE GlobalSettings SET DefaultMaleInjectableImageId = ?DefaultMaleInjectableImageId, DefaultFemaleInjectableImageId = ?DefaultFemaleInjectableImageId, DefaultMaleLaserTreatmentImageId = ?DefaultMaleLaserTreatmentImageId, DefaultFemaleLaserTreatmentImageId = ?DefaultFemaleLaserTreatmentImageId WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?DefaultMaleInjectableImageId", nDefaultMaleInjectableImageId }, { "?DefaultFemaleInjectableImageId", nDefaultFemaleInjectableImageId }, { "?DefaultMaleLaserTreatmentImageId", nDefaultMaleLaserTreatmentImageId }, { "?DefaultFemaleLaserTreatmentImageId", nDefaultFemaleLaserTreatmentImageId }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Returns false when no row comes back. Otherwise Convert.ToBoolean converts the stored
        /// CareCreditEnableQuickScreen value, which UpdateCareCreditEnableQuickScreen writes.
        /// </summary>
        public bool GetCareCreditEnableQuickScreenById()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToBoolean(drGlobalSettings["CareCreditEnableQuickScreen"]);
            else
                return false;
        }

        /// <summary>
        /// Single-flag setter for CareCreditEnableQuickScreen.
        /// </summary>
        public void UpdateCareCreditEnableQuickScreen(bool bCareCreditEnableQuickScreen)
        {
            string strComm = @"UPDATE GlobalSettings SET CareCreditEnableQuickScreen = ?CareCreditEnableQuickScreen WHERE GlobalSettingsId = ?globalsettingsid";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?CareCreditEnableQuickScreen", bCareCreditEnableQuickScreen }, { "?globalsettingsid", 1 } };
            Client.Execute(strComm, parameters);

            Client.DataSetCaching.Update("GlobalSettings");
            if (Client.CacheClient != null)
                Client.CacheClient.ClearCache("GlobalSettings");
        }

        /// <summary>
        /// Reads the token from the application configuration, not from the database. If the
        /// GooglePlacesApiToken key is absent, AppSettings returns null and the ToString call
        /// throws NullReferenceException.
        /// </summary>
        public string GetGooglePlacesAPIToken()
        {
            return ConfigurationManager.AppSettings["GooglePlacesApiToken"].ToString();
        }

        /// <summary>
        /// Reads the column UpdateDefaultCheckInApptFlowId writes, through GetById. A missing row
        /// gives 0, and a DBNull value makes Convert.ToInt32 throw.
        /// </summary>
        public int GetDefaultCheckInApptFlowIdById()
        {
            DataRow drGlobalSettings = GetById();
            if (drGlobalSettings != null)
                return Convert.ToInt32(drGlobalSettings["DefaultCheckInApptFlowId"]);
            else
                return 0;
        }
    }
}
