/*
 * Reads and writes rows of the HL7MessageServers table through the inherited Client, which runs
 * the queries and holds a named data set cache and an optional cache client. Get is served from
 * the cached data set. The other reads run their own queries, and many of them skip rows whose
 * Disabled flag is set. Most write methods end by refreshing the "HL7MessageServers" data set and
 * clearing the same key in the cache client, so later Get calls see the change. The password
 * re-encryption helpers and the generic SaveHL7Data writer do not refresh them. Insert and Update
 * for the MyPrinoRix service type also look up a practice member id from the credentials and store
 * it through UpdateMyJaltaLioPracticeIdById.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JaltaLio.Cryptography;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// In every query, each key in the parameter dictionary is spelled exactly as its ?Name
    /// placeholder appears in the SQL text, leading question mark included.
    /// </summary>
    public class HL7MessageServers : DataAccessObject, IHL7MessageServers
    {
        /// <summary>
        /// Returns the whole table from the data set cache under the same name that the write
        /// methods refresh; every other read here queries the table directly instead.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServers");
        }
        /// <summary>
        /// Selects enabled rows whose ServiceType is one of the fixed codes in the IN list and
        /// returns only the listed columns. A service type must be added to that list to be
        /// returned here.
        /// </summary>
        public DataTable GetToMoveToPracticesApp()
        {
            string strQuery = @"SELECT Hl7MessageServerId, ServiceType, ServiceName, ExternalInfo, PracticeInfo, SaveChargesToChargeCapture, Disabled
                                    FROM HL7MessageServers
                                    WHERE ServiceType IN(1, 2, 10, 12, 6, 7, 11, 13)
                                        AND NOT Disabled";

            return Client.GetDataTable(strQuery);
        }
        /// <summary>
        /// Filters to enabled rows of one service type. UpdateNewUrlInvite treats a result of zero
        /// or less as meaning there is no enabled server of that type.
        /// </summary>
        public int GetIdByServiceType(int nServiceType)
        {
            string strQuery = @"SELECT * FROM HL7MessageServers WHERE ServiceType = ?ServiceType AND Disabled = 0";
            var parameters = new Dictionary<string, object>
            {
                {"?ServiceType", nServiceType}
            };
            return Client.GetValue<int>(strQuery, parameters);
        }
        /// <summary>
        /// Looks up by primary id without any Disabled filter, so disabled servers are returned as
        /// well.
        /// </summary>
        public DataRow GetById(int id)
        {
            string strQuery = @"SELECT * FROM HL7MessageServers WHERE HL7MessageServerId = ?HL7MessageServerId";
            var parameters = new Dictionary<string, object>
            {
                {"?HL7MessageServerId", id}
            };
            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Get active HL7 servers
        /// </summary>
        public DataTable GetActiveServers()
        {
            // Disabled = 0 keeps enabled rows, the same rows the NOT Disabled and !Disabled
            // filters in the other queries keep.
            string strQuery = "SELECT * FROM HL7MessageServers WHERE Disabled = 0";
            return Client.GetDataTable(strQuery);
        }
        /// <summary>
        /// Each argument feeds the column of the same name. The last four arguments carry n, str
        /// and b prefixes but are written to ManualSyncPort, ManualSyncHost, RemoveProcessedMessage
        /// and RemoveProcessedMessageAfterDays.
        /// </summary>
        public int Insert(string servicename, int servicetype, int MessageType, int mappingsHL7messageserviceid, string externalinfo, string practiceinfo, string launchcode, bool UseADT, bool UseSCH, bool UseZZZ, bool UseDFT, bool UseORM, bool UseORB, bool UseVXU, bool UseREF, bool UseMDM, bool UseQBP, bool UseZIN, bool UseZBA, bool SaveChargesToChargeCapture, bool SendChargeType, bool ExportEmail, bool IgnoreReferringDoctors, bool SendADTBeforeDFT, bool CollaborateMDInsurance, bool ProcessPV1, bool UsingXlink, bool HL7Certification, string ADTPatientCreate, string ADTPatientModify, string Username, string Password, string HostAddress, int HostPort, string Directory, string Domain, string Url, int DefaultUserId, int QueueMessages, int PollingTime, bool OnlySendWithButton, bool Disabled, int PingTime, int nManualSyncPort, string strManualSyncHost, bool bRemoveProcessedMessage, int nRemoveProcessedMessageAfterDays)
        {
            // The column list and the VALUES list pair up by position, so a new column must go at
            // the same place in both lists and also get an entry in the parameter dictionary
            // below.
            string strQuery = @"INSERT INTO HL7MessageServers (
                            servicename,
                            servicetype,
                            MessageType,
                            mappingsHL7messageserviceid,
                            externalinfo,
                            practiceinfo,
                            launchcode,
                            UseADT,
                            UseSCH,
                            UseZZZ,
                            UseDFT,
                            UseORM,
                            UseORB,
                            UseVXU,
                            UseREF,
                            UseMDM,
                            UseQBP,
                            UseZIN,
                            UseZBA,
                            SaveChargesToChargeCapture,
                            SendChargeType,
                            ExportEmail,
                            IgnoreReferringDoctors,
                            SendADTBeforeDFT,
                            CollaborateMDInsurance,
                            ProcessPV1,
                            UsingXlink,
                            HL7Certification,
                            ADTPatientCreate,
                            ADTPatientModify,
                            Username,
                            Password,
                            HostAddress,
                            HostPort,
                            Directory,
                            Domain,
                            Url,
                            DefaultUserId,
                            QueueMessages,
                            PollingTime,
                            OnlySendWithButton,
                            Disabled,
                            PingTime,
ManualSyncPort, ManualSyncHost, RemoveProcessedMessage, RemoveProcessedMessageAfterDays)
                            VALUES (
                            ?servicename,
                            ?servicetype,
                            ?MessageType,
                            ?mappingsHL7messageserviceid,
                            ?externalinfo,
                            ?practiceinfo,
                            ?launchcode,
                            ?UseADT,
                            ?UseSCH,
                            ?UseZZZ,
                            ?UseDFT,
                            ?UseORM,
                            ?UseORB,
                            ?UseVXU,
                            ?UseREF,
                            ?UseMDM,
                            ?UseQBP,
                            ?UseZIN,
                            ?UseZBA,
                            ?SaveChargesToChargeCapture,
                            ?SendChargeType,
                            ?ExportEmail,
                            ?IgnoreReferringDoctors,
                            ?SendADTBeforeDFT,
                            ?CollaborateMDInsurance,
                            ?ProcessPV1,
                            ?UsingXlink,
                            ?HL7Certification,
                            ?ADTPatientCreate,
                            ?ADTPatientModify,
                            ?Username,
                            ?Password,
                            ?HostAddress,
                            ?HostPort,
                            ?Directory,
                            ?Domain,
                            ?Url,
                            ?DefaultUserId,
                            ?QueueMessages,
                            ?PollingTime,
                            ?OnlySendWithButton,
                            ?Disabled,
                            ?PingTime,
?ManualSyncPort, ?ManualSyncHost, ?RemoveProcessedMessage, ?RemoveProcessedMessageAfterDays)";

            // Each key must match a placeholder in the INSERT text. Reordering entries here is
            // harmless, because matching is by name and not by position.
            var parameters = new Dictionary<string, object>
            {
                {"?servicename",servicename},
                {"?servicetype",servicetype},
                {"?MessageType",MessageType},
                {"?mappingsHL7messageserviceid",mappingsHL7messageserviceid},
                {"?externalinfo",externalinfo},
                {"?practiceinfo",practiceinfo},
                {"?launchcode",launchcode},
                {"?UseADT",UseADT},
                {"?UseSCH",UseSCH},
                {"?UseZZZ",UseZZZ},
                {"?UseDFT",UseDFT},
                {"?UseORM",UseORM},
                {"?UseORB",UseORB},
                {"?UseVXU",UseVXU},
                {"?UseREF",UseREF},
                {"?UseMDM",UseMDM},
                {"?UseQBP",UseQBP},
                {"?UseZIN",UseZIN},
                {"?UseZBA",UseZBA},
                {"?SaveChargesToChargeCapture",SaveChargesToChargeCapture},
                {"?SendChargeType",SendChargeType},
                {"?ExportEmail",ExportEmail},
                {"?IgnoreReferringDoctors",IgnoreReferringDoctors},
                {"?SendADTBeforeDFT",SendADTBeforeDFT},
                {"?CollaborateMDInsurance",CollaborateMDInsurance},
                {"?ProcessPV1",ProcessPV1},
                {"?UsingXlink",UsingXlink},
                {"?HL7Certification",HL7Certification},
                {"?ADTPatientCreate",ADTPatientCreate},
                {"?ADTPatientModify",ADTPatientModify},
                {"?Username",Username},
                {"?Password",Password},
                {"?HostAddress",HostAddress},
                {"?HostPort",HostPort},
                {"?Directory",Directory},
                {"?Domain",Domain},
                {"?Url",Url},
                {"?DefaultUserId",DefaultUserId},
                {"?QueueMessages",QueueMessages},
                {"?PollingTime",PollingTime},
                {"?OnlySendWithButton",OnlySendWithButton},
                {"?Disabled",Disabled},
                {"?PingTime", PingTime },
                {"?ManualSyncPort", nManualSyncPort},
                {"?ManualSyncHost",strManualSyncHost},
                {"?RemoveProcessedMessage", bRemoveProcessedMessage},
                {"?RemoveProcessedMessageAfterDays", nRemoveProcessedMessageAfterDays}
            };

            // Whatever Execute returns is treated as the new row's id. It is used for the practice
            // id update and is also this method's return value.
            int newId = Client.Execute(strQuery, parameters);

            // The practice member id is looked up only for the MyJaltaLio service type and only
            // when both username and password are non-blank after trimming. Any failure in the
            // lookup or in storing its result is ignored, so the inserted row stays even without a
            // practice id.
            if (servicetype == (int)ServiceType.MyPrinoRix && !string.IsNullOrEmpty(Username.Trim()) && !string.IsNullOrEmpty(Password.Trim()))
            {
                try
                {
                    int nPracticeMemberId = Client.MyJaltaLio.GetPracticeMemberId(Username, Password);
                    UpdateMyJaltaLioPracticeIdById(newId, nPracticeMemberId);
                }
                catch { }
            }

            // The caches are refreshed after the optional practice id write, so this refresh
            // reflects both the insert and that update. UpdateMyJaltaLioPracticeIdById also
            // refreshes them on its own.
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
            return newId;
        }
        /// <summary>
        /// Overwrites every column in the SET list for row hl7messageserverid, so callers must pass
        /// the current values of fields they do not mean to change. Counters, the LastSynched
        /// timestamps, the template ids and MyJaltaLioPracticeId are not in the list and are left
        /// untouched.
        /// </summary>
        public void Update(int hl7messageserverid, string servicename, Int32 servicetype, Int32 MessageType, Int32 mappingsHL7messageserviceid, String externalinfo, String practiceinfo, String launchcode, Boolean UseADT, Boolean UseSCH, Boolean UseZZZ, Boolean UseDFT, Boolean UseORM, Boolean UseORB, Boolean UseVXU, Boolean UseREF, Boolean UseMDM, Boolean UseQBP, Boolean UseZIN, Boolean UseZBA, Boolean SaveChargesToChargeCapture, Boolean SendChargeType, Boolean ExportEmail, Boolean IgnoreReferringDoctors, Boolean SendADTBeforeDFT, Boolean CollaborateMDInsurance, Boolean ProcessPV1, Boolean UsingXlink, Boolean HL7Certification, String ADTPatientCreate, String ADTPatientModify, String Username, String Password, String HostAddress, Int32 HostPort, String Directory, String Domain, String Url, Int32 DefaultUserId, Int32 QueueMessages, Int32 PollingTime, Boolean OnlySendWithButton, Boolean Disabled, int PingTime, int nManualSyncPort,
           string strManualSyncHost, bool bRemoveProcessedMessage, int nRemoveProcessedMessageAfterDays)
        {

            // The WHERE placeholder is spelled ?HL7MessageServerid, and the dictionary key below
            // uses that same spelling.
            String strQuery = @"
                UPDATE HL7MessageServers SET servicename = ?servicename, servicetype = ?servicetype, MessageType = ?MessageType, mappingsHL7messageserviceid = ?mappingsHL7messageserviceid, externalinfo = ?externalinfo, practiceinfo = ?practiceinfo, launchcode = ?launchcode, UseADT = ?UseADT, UseSCH = ?UseSCH, UseZZZ = ?UseZZZ, UseDFT = ?UseDFT, UseORM = ?UseORM, UseORB = ?UseORB, UseVXU = ?UseVXU, UseREF = ?UseREF, UseMDM = ?UseMDM, UseQBP = ?UseQBP, UseZIN = ?UseZIN, UseZBA = ?UseZBA, SaveChargesToChargeCapture = ?SaveChargesToChargeCapture, SendChargeType = ?SendChargeType, ExportEmail = ?ExportEmail, IgnoreReferringDoctors = ?IgnoreReferringDoctors, SendADTBeforeDFT = ?SendADTBeforeDFT, CollaborateMDInsurance = ?CollaborateMDInsurance, ProcessPV1 = ?ProcessPV1, UsingXlink = ?UsingXlink, HL7Certification = ?HL7Certification, ADTPatientCreate = ?ADTPatientCreate, ADTPatientModify = ?ADTPatientModify, Username = ?Username, Password = ?Password, HostAddress = ?HostAddress, HostPort = ?HostPort, Directory = ?Directory, Domain = ?Domain, Url = ?Url, DefaultUserId = ?DefaultUserId, QueueMessages = ?QueueMessages, PollingTime= ?PollingTime, OnlySendWithButton = ?OnlySendWithButton, Disabled = ?Disabled, PingTime = ?PingTime, ManualSyncPort = ?ManualSyncPort, ManualSyncHost = ?ManualSyncHost, 
                    RemoveProcessedMessage                        = ?RemoveProcessedMessage,
                    RemoveProcessedMessageAfterDays               = ?RemoveProcessedMessageAfterDays
                WHERE HL7MessageServerID = ?HL7MessageServerid";

            var parameters = new Dictionary<string, object>
            {
                {"?servicename", servicename},
                {"?servicetype", servicetype},
                {"?MessageType", MessageType},
                {"?mappingsHL7messageserviceid", mappingsHL7messageserviceid},
                {"?externalinfo", externalinfo},
                {"?practiceinfo", practiceinfo},
                {"?launchcode", launchcode},
                {"?UseADT", UseADT},
                {"?UseSCH", UseSCH},
                {"?UseZZZ", UseZZZ},
                {"?UseDFT", UseDFT},
                {"?UseORM", UseORM},
                {"?UseORB", UseORB},
                {"?UseVXU", UseVXU},
                {"?UseREF", UseREF},
                {"?UseMDM", UseMDM},
                {"?UseQBP", UseQBP},
                {"?UseZIN", UseZIN},
                {"?UseZBA", UseZBA},
                {"?SaveChargesToChargeCapture", SaveChargesToChargeCapture},
                {"?SendChargeType", SendChargeType},
                {"?ExportEmail", ExportEmail},
                {"?IgnoreReferringDoctors", IgnoreReferringDoctors},
                {"?SendADTBeforeDFT", SendADTBeforeDFT},
                {"?CollaborateMDInsurance", CollaborateMDInsurance},
                {"?ProcessPV1", ProcessPV1},
                {"?UsingXlink", UsingXlink},
                {"?HL7Certification", HL7Certification},
                {"?ADTPatientCreate", ADTPatientCreate},
                {"?ADTPatientModify", ADTPatientModify},
                {"?Username", Username},
                {"?Password", Password},
                {"?HostAddress", HostAddress},
                {"?HostPort", HostPort},
                {"?Directory", Directory},
                {"?Domain", Domain},
                {"?Url", Url},
                {"?DefaultUserId", DefaultUserId},
                {"?QueueMessages", QueueMessages},
                {"?PollingTime", PollingTime},
                {"?OnlySendWithButton", OnlySendWithButton},
                {"?Disabled", Disabled},
                {"?HL7MessageServerid", hl7messageserverid},
                {"?PingTime", PingTime },
                {"?ManualSyncPort", nManualSyncPort },
                {"?ManualSyncHost", strManualSyncHost },
                {"?RemoveProcessedMessage", bRemoveProcessedMessage},
                {"?RemoveProcessedMessageAfterDays", nRemoveProcessedMessageAfterDays}
            };

            Client.Execute(strQuery, parameters);

            // Any exception raised inside this block is discarded, including one from Trim. A
            // failed lookup therefore leaves the row updated, with its previous practice id kept.
            if (servicetype == (int)ServiceType.MyPrinoRix)
            {
                try
                {
                    if (!string.IsNullOrEmpty(Username.Trim()) && !string.IsNullOrEmpty(Password.Trim()))
                    {
                        // A new practice id is fetched and stored only when the stored one is
                        // below 1. For example, a stored 0 triggers the lookup and the write,
                        // while a stored 42 is kept as it is.
                        if (this.getMyJaltaLioPracticeIdById(hl7messageserverid) < 1)
                        {
                            int nPracticeMemberId = Client.MyJaltaLio.GetPracticeMemberId(Username, Password);
                            UpdateMyJaltaLioPracticeIdById(hl7messageserverid, nPracticeMemberId);
                        }
                        else
                        {
                            Client.MyJaltaLio.GetPracticeMemberId(Username, Password);
                        }
                    }
                }
                catch { }
            }

            // The caches are refreshed whether the practice id step ran, was skipped or failed.
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Writes the invite and notification template ids and the invite URL fields of one server.
        /// None of these is in Update's SET list, so Update leaves them as set here. NewUrlInvite
        /// can also be overwritten for every MyPrinoRix row by UpdateNewUrlInvite.
        /// </summary>
        public void UpdateInviteInfo(int nHL7MessageServerid, int nTemplateIdInvite, int nTemplateIdNotification, int nTemplateIdClinSumNotification, string strUrlInviteLabel, string strNewUrlInvite)
        {
            String strQuery = @"
                UPDATE HL7MessageServers SET 
                    TemplateIdInvite = ?TemplateIdInvite,
                    TemplateIdNotification = ?TemplateIdNotification,
                    TemplateIdClinSumNotification = ?TemplateIdClinSumNotification,
                    UrlInviteLabel = ?UrlInviteLabel,
                    NewUrlInvite = ?NewUrlInvite
                WHERE HL7MessageServerID = ?HL7MessageServerid";

            var parameters = new Dictionary<string, object>
            {
                {"?TemplateIdInvite", nTemplateIdInvite},
                {"?TemplateIdNotification", nTemplateIdNotification},
                {"?TemplateIdClinSumNotification", nTemplateIdClinSumNotification},
                {"?UrlInviteLabel", strUrlInviteLabel},
                {"?NewUrlInvite", strNewUrlInvite},
                {"?HL7MessageServerid", nHL7MessageServerid}
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Copies MyJaltaLioPlusUrl from the Urls row with Id 1 into NewUrlInvite. It does nothing
        /// when that row is missing, when no enabled MyJaltaLio server exists, or when the server
        /// table has no NewUrlInvite column.
        /// </summary>
        public void UpdateNewUrlInvite()
        {
            DataRow oUrl = Client.GetDataRow("SELECT MyJaltaLioPlusUrl FROM {PracticesPrefix}Urls WHERE Urls.Id = 1");

            if (oUrl != null)
            {
                // Convert.ToString turns a DBNull into an empty string, so a NULL
                // MyJaltaLioPlusUrl is written as an empty NewUrlInvite rather than being skipped.
                string strMyJaltaLioPlusUrl = Convert.ToString(oUrl["MyJaltaLioPlusUrl"]);

                // Each listed field is checked against the server row's columns before it is used,
                // so a name the table lacks is dropped instead of producing a failing UPDATE.
                List<string> afieldToUpdate = new List<string>()
                {
                    "NewUrlInvite"
                }; 

                int UpdateMyJaltaLioServicetype = (int)ServiceType.MyPrinoRix;

                // The id itself is not used in the UPDATE. It only shows that an enabled
                // MyPrinoRix server exists and provides a row whose Table exposes the column set.
                int hl7messageserverid = GetIdByServiceType(UpdateMyJaltaLioServicetype);

                if (hl7messageserverid > 0)
                {
                    DataRow drServer = GetById(hl7messageserverid);

                    System.Text.StringBuilder sbParameters = new System.Text.StringBuilder();

                    foreach (string strField in afieldToUpdate)
                    {
                        // With the one listed field, the builder ends up holding
                        // HL7MessageServers.NewUrlInvite = ?MyJaltaLioPlusUrl. Any further fields
                        // would all share that same parameter.
                        if (drServer.Table.Columns.Contains(strField))
                        {
                            if (sbParameters.Length > 0)
                            {
                                sbParameters.Append(", ");
                            }

                            sbParameters.Append("HL7MessageServers." + strField + " = ?MyJaltaLioPlusUrl");
                        }

                    }

                    // An empty builder means none of the listed columns exist, and then both the
                    // UPDATE and the cache refresh are skipped.
                    if (sbParameters.Length > 0)
                    {

                        // The WHERE clause filters by service type, not by the id found above, so
                        // every MyJaltaLio row receives the URL, disabled ones included.
                        string strQuery = @"
                        UPDATE HL7MessageServers SET 
                            " + sbParameters.ToString() + @"
                        WHERE servicetype = ?servicetype";

                        var parameters = new Dictionary<string, object>
                        {
                            {"?servicetype", UpdateMyJaltaLioServicetype},
                            {"?MyJaltaLioPlusUrl", strMyJaltaLioPlusUrl}
                        };

                        Client.Execute(strQuery, parameters);
                        Client.DataSetCaching.Update("HL7MessageServers");
                        Client.CacheClient?.ClearCache("HL7MessageServers");
                    }
                }
            }
        }
        /// <summary>
        /// Writes four HTML template ids for one server. They are not in Update's SET list, so a
        /// later Update does not reset them.
        /// </summary>
        public void UpdateHtmlTemplates(int nHL7MessageServerid, int nHtmlTemplateIdGrantAccess, int nHtmlTemplateIdPatientRepresentative, int nHtmlTemplateIdUsernameRetrieval, int nHtmlTemplateIdResetPassword)
        {
            string strQuery = @"
                UPDATE HL7MessageServers SET 
                    HtmlTemplateIdGrantAccess = ?HtmlTemplateIdGrantAccess,
                    HtmlTemplateIdPatientRepresentative = ?HtmlTemplateIdPatientRepresentative,
                    HtmlTemplateIdUsernameRetrieval = ?HtmlTemplateIdUsernameRetrieval,
                    HtmlTemplateIdResetPassword = ?HtmlTemplateIdResetPassword
                WHERE HL7MessageServerID = ?HL7MessageServerid";

            var parameters = new Dictionary<string, object>
            {
                {"?HtmlTemplateIdGrantAccess", nHtmlTemplateIdGrantAccess},
                {"?HtmlTemplateIdPatientRepresentative", nHtmlTemplateIdPatientRepresentative},
                {"?HtmlTemplateIdUsernameRetrieval", nHtmlTemplateIdUsernameRetrieval},
                {"?HtmlTemplateIdResetPassword", nHtmlTemplateIdResetPassword},
                {"?HL7MessageServerid", nHL7MessageServerid}
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// NOW() is evaluated by the database, so the stamp follows the database server's clock,
        /// not the application's. The other LastSynched setters below work the same way on their
        /// own columns.
        /// </summary>
        public void UpdateRegistrationFieldInfoLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET RegistrationFieldInfoLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Stamps FamilyHistoryDescriptionsLastSynched for one server and then refreshes the
        /// caches, the same sequence as the other LastSynched setters.
        /// </summary>
        public void UpdateFamilyHistoryDescriptionsLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET FamilyHistoryDescriptionsLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Stamps SocialHistoryDescriptionsLastSynched with the database time for the given server
        /// only.
        /// </summary>
        public void UpdateSocialHistoryDescriptionsLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET SocialHistoryDescriptionsLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Stamps ConsentFormsLastSynched with the database time for the given server only.
        /// </summary>
        public void UpdateConsentFormsLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET ConsentFormsLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// The column here is spelled HtmlTemplatesLastSynced, without the h used in several other
        /// timestamp columns, and the SQL must match the schema's spelling.
        /// </summary>
        public void UpdateHtmlTemplatesLastSynced(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET HtmlTemplatesLastSynced = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// OccupationsLastSynched is the timestamp that MPNOccupationTableNeedSync compares with
        /// the newest occupation change. After calling this, that check returns false until the
        /// occupation table changes again.
        /// </summary>
        public void UpdateOccupationsLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET OccupationsLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Stamps UsersLastSynched with the database time for the given server only.
        /// </summary>
        public void UpdateUsersLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET UsersLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// MedicalConditionsLastSynched is the timestamp that MPNProblemsTableNeedSync compares
        /// with the newest Problems change. Calling this after a sync makes that check false until
        /// Problems is modified again.
        /// </summary>
        public void UpdateMedicalConditionsLastSynched(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET MedicalConditionsLastSynched = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Writes InsurancePlansLastSynced, a column name without the MyJaltaLio prefix that the
        /// method name carries.
        /// </summary>
        public void UpdateMyJaltaLioInsurancePlansLastSynced(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET InsurancePlansLastSynced = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Writes ReferringDoctorsLastSynced with the database time for one server.
        /// </summary>
        public void UpdateMyJaltaLioReferringDoctorsLastSynced(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET ReferringDoctorsLastSynced = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Writes ReferralSourcesLastSynced with the database time for one server.
        /// </summary>
        public void UpdateMyJaltaLioReferralSourcesLastSynced(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE HL7MessageServers SET ReferralSourcesLastSynced = NOW() WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Unlike the LastSynched setters, the stored time comes from the caller rather than NOW(),
        /// so it reflects whatever clock and time zone the caller used.
        /// </summary>
        public void UpdateMyJaltaLioLastPatientsDownload(int nHl7MessageServerId, DateTime dtMyJaltaLioLastPatientsDownload)
        {
            string strQuery =
                "UPDATE HL7MessageServers SET MyJaltaLioLastPatientsDownload = ?MyJaltaLioLastPatientsDownload WHERE HL7MessageServerID = ?HL7MessageServerID";
            var parameters = new Dictionary<string, object>()
            {
                { "?HL7MessageServerID", nHl7MessageServerId },
                { "?MyJaltaLioLastPatientsDownload", dtMyJaltaLioLastPatientsDownload }
            };

            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// The addition happens inside the UPDATE, so no separate read of the old count is needed.
        /// A negative nIncrement lowers the count, and under SQL arithmetic a NULL TotalErrors
        /// stays NULL.
        /// </summary>
        public void UpdateTotalErrorsById(int nHl7MessageServerId, int nIncrement)
        {
            string strQuery = "UPDATE Hl7MessageServers SET TotalErrors = TotalErrors + ?Increment WHERE Hl7MessageServerId = ?Hl7MessageServerId;";
            var parameters = new Dictionary<string, object>
            {
                {"?Increment",nIncrement},
                {"?Hl7MessageServerId",nHl7MessageServerId}
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Adds nIncrement to TotalMessages in a single UPDATE, following the same rules as
        /// UpdateTotalErrorsById.
        /// </summary>
        public void UpdateTotalMessagesById(int nHl7MessageServerId, int nIncrement)
        {
            string strQuery = "UPDATE Hl7MessageServers SET TotalMessages = TotalMessages + ?Increment WHERE Hl7MessageServerId = ?Hl7MessageServerId;";
            var parameters = new Dictionary<string, object>
            {
                {"?Increment",nIncrement },
                {"?Hl7MessageServerId",nHl7MessageServerId}
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Stores the practice id that Insert and Update obtain from a credential lookup. Update
        /// reads it back through getMyJaltaLioPracticeIdById and replaces it only while it is below
        /// 1.
        /// </summary>
        public void UpdateMyJaltaLioPracticeIdById(int nHl7MessageServerId, int nMyJaltaLioPracticeId)
        {
            string strQuery = "UPDATE Hl7MessageServers SET MyJaltaLioPracticeId = ?MyJaltaLioPracticeId WHERE Hl7MessageServerId = ?Hl7MessageServerId;";
            var parameters = new Dictionary<string, object>
            {
                {"?MyJaltaLioPracticeId",nMyJaltaLioPracticeId },
                {"?Hl7MessageServerId",nHl7MessageServerId}
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// After this call the row no longer appears in GetActiveServers, GetIdByServiceType,
        /// GetByServiceType, GetMyJaltaLioPracticeIdByServiceType or GetToMoveToPracticesApp, but
        /// GetById and GetToUpdateMPNPlusByServiceType still return it.
        /// </summary>
        public void UpdateAsDisabledById(int nHl7MessageServerId)
        {
            string strQuery = "UPDATE Hl7MessageServers SET Disabled = ?Disabled WHERE Hl7MessageServerId = ?Hl7MessageServerId";
            var parameters = new Dictionary<string, object>
            {
                {"?Disabled", true },
                {"?Hl7MessageServerId", nHl7MessageServerId}
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
        /// <summary>
        /// Builds an INSERT when nIdFieldValue is 0 or less and an UPDATE otherwise. Each
        /// dictionary key is used both as a column name and as a placeholder name. For example,
        /// keys Name and Age with id 0 give INSERT INTO T ( Name, Age ) VALUES ( ?Name, ?Age ). The
        /// same keys with id 5 and id field Id give UPDATE T SET Name = ?Name, Age = ?Age WHERE Id
        /// = ?Id.
        /// </summary>
        public int SaveHL7Data(string strTable, string strIdFieldName, int nIdFieldValue, Dictionary<string, object> dicParameters)
        {
            // Starts as true so that the insert path returns Execute's result. Only the update
            // branch sets it to false.
            bool bInserted = true;
            string strQueryInsertFields = string.Empty;
            string strQueryInsertValues = string.Empty;
            string strQueryUpdateFields = string.Empty;
            var parameters = new Dictionary<string, object>();

            foreach(var pair in dicParameters)
            {
                // Every key becomes a parameter whichever branch is later chosen.
                parameters.Add("?" + pair.Key, pair.Value);

                if (nIdFieldValue <= 0)
                {
                    if(strQueryInsertFields != string.Empty)
                    {
                        strQueryInsertFields += ", ";
                    }

                    if(strQueryInsertValues != string.Empty)
                    {
                        strQueryInsertValues += ", ";
                    }

                    strQueryInsertFields += pair.Key;
                    strQueryInsertValues += "?"+ pair.Key;
                }
                else
                {
                    if(strQueryUpdateFields != string.Empty)
                    {
                        strQueryUpdateFields += ", ";
                    }

                    strQueryUpdateFields += pair.Key + " = ?" + pair.Key;
                }
            }

            string strQuery = "";
            // An empty dicParameters leaves all the field lists empty, so neither branch matches.
            // The method then returns nIdFieldValue unchanged without touching the table.
            if(nIdFieldValue <= 0 && strQueryInsertFields != string.Empty && strQueryInsertValues != string.Empty)
            {
                strQuery = string.Format("INSERT INTO {0} ( {1} ) VALUES ( {2} )", strTable, strQueryInsertFields, strQueryInsertValues);
            }
            else if(nIdFieldValue > 0 && strQueryUpdateFields != string.Empty)
            {
                bInserted = false;

                // Ensures a row with this id exists before the UPDATE runs. An id the table lacks
                // is therefore created first and then filled, instead of the UPDATE matching
                // nothing.
                this.insertHL7DataRecordIfNotExists(strTable, strIdFieldName, nIdFieldValue);

                strQuery = string.Format("UPDATE {0} SET {1} WHERE {2} = ?{3}", strTable, strQueryUpdateFields, strIdFieldName, strIdFieldName);

                // In the update case dicParameters must not already contain strIdFieldName as a
                // key, because Dictionary.Add throws ArgumentException on a duplicate key.
                parameters.Add("?" + strIdFieldName, nIdFieldValue);
            }

            if(strQuery != string.Empty)
            {
                if(bInserted)
                {
                    // On insert the result comes from Execute, the same value Insert above uses as
                    // the new row's id.
                    nIdFieldValue = Client.Execute(strQuery, parameters);
                }
                else
                {
                    Client.Execute(strQuery, parameters);
                }
            }

            // For an update this is the id the caller passed in. For an empty dictionary it is
            // also the unchanged input.
            return nIdFieldValue;
        }
        public bool MPNProblemsTableNeedSync(int nPatientId, int nHL7MessageServerId)
        {
            // IFNULL gives both timestamps the same fallback date. A server that was never synced,
            // checked against a Problems table with no lastmodified values, therefore compares
            // equal and yields false.
            string strQuery = @"SELECT IFNULL(MedicalConditionsLastSynched,'2000-01-01') As lastsynched, 
                                        IFNULL((SELECT MAX(lastmodified) FROM Problems),'2000-01-01') As lastmodified, 
                                            IFNULL((SELECT MAX(problemid) FROM clinicalproblems WHERE patientid = ?patientid),0) As problemid
                                                FROM hl7messageservers WHERE hl7messageserverid = ?hl7messageserverid";
            var parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId },
                {"?hl7messageserverid", nHL7MessageServerId}
            };

            bool bNeedSync = false;

            DateTime dtLastSynched = new DateTime(2000, 1, 1);
            DateTime dtLastModified = new DateTime(2000, 1, 1);
            int nProblemId = 0;
            bool bFound = false;

            DataRow odrProblem = Client.GetDataRow(strQuery, parameters);
            // A null row means there is no server with that id. The defaults then remain, and
            // bFound keeps the result false.
            if(odrProblem != null)
            {
                dtLastSynched = Convert.ToDateTime(odrProblem["lastsynched"]);
                dtLastModified = Convert.ToDateTime(odrProblem["lastmodified"]);
                nProblemId = Convert.ToInt32(odrProblem["problemid"]);
                bFound = true;
            }
            // All three conditions must hold: the server row exists, its sync time is strictly
            // earlier than the newest Problems change, and the patient has at least one clinical
            // problem. For example, problemid 0 gives false even when Problems changed after the
            // last sync.
            if(bFound && dtLastSynched < dtLastModified && nProblemId > 0)
            {
                bNeedSync = true;
            }

            return bNeedSync;
        }
        public bool MPNOccupationTableNeedSync(int nPatientId, int nHL7MessageServerId)
        {
            // occupationid comes from the patient's patientemployeraddress row. A patient without
            // that row, or with occupationid 0, gets 0, and the method returns false.
            string strQuery = @"SELECT IFNULL(OccupationsLastSynched,'2000-01-01') As lastsynched, 
                                        IFNULL((SELECT MAX(lastmodified) FROM occupation),'2000-01-01') As lastmodified, 
                                            IFNULL((SELECT occupationid FROM patientemployeraddress WHERE patientid = ?patientid),0) As occupationid
                                                FROM hl7messageservers WHERE hl7messageserverid = ?hl7messageserverid";
            var parameters = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId },
                {"?hl7messageserverid", nHL7MessageServerId}
            };

            bool bNeedSync = false;

            DateTime dtLastSynched = new DateTime(2000, 1, 1);
            DateTime dtLastModified = new DateTime(2000, 1, 1);
            int nOccupationId = 0;
            bool bFound = false;

            DataRow odrOccupation = Client.GetDataRow(strQuery, parameters);
            if(odrOccupation != null)
            {
                dtLastSynched = Convert.ToDateTime(odrOccupation["lastsynched"]);
                dtLastModified = Convert.ToDateTime(odrOccupation["lastmodified"]);
                nOccupationId = Convert.ToInt32(odrOccupation["occupationid"]);
                bFound = true;
            }
            // The same three-way test as the Problems check: the server exists, the occupation
            // table changed after the last sync, and the patient has an occupation id above 0.
            if(bFound && dtLastSynched < dtLastModified && nOccupationId > 0)
            {
                bNeedSync = true;
            }

            return bNeedSync;
        }
        private void insertHL7DataRecordIfNotExists(string strTable, string strIdField, int nId)
        {
            // strIdField is used both as the column name and as the placeholder name, matching the
            // naming that SaveHL7Data uses for its UPDATE.
            string strQuery = string.Format("SELECT * FROM {0} WHERE {1} = ?{2}", strTable, strIdField, strIdField);
            var parameters = new Dictionary<string, object>()
            {
                { "?" + strIdField, nId }
            };
            DataRow odrResult = Client.GetDataRow(strQuery, parameters);

            // A missing row is created holding only the id column, so its other columns take their
            // table defaults until the UPDATE that follows fills them. The select and the insert
            // run as separate statements.
            if(odrResult == null)
            {
                strQuery = string.Format("INSERT INTO {0} ( {1} ) VALUES ( ?{2} )", strTable, strIdField, strIdField);

                Client.Execute(strQuery, parameters);
            }
        }
        /// <summary>
        /// Wraps the two PelraTo counts in a single DataRow with OutgoingMessages and ErrorMessages
        /// fields. Outgoing messages count only once they are older than one minute.
        /// </summary>
        public DataRow GetPelraToMessagesCount()
        {
            // Each count comes from its own Client accessor. The anonymous object's property names
            // become the field names of the returned row.
            return new
            {
                OutgoingMessages = Client.HL7MessageServerOutgoingMessages.CountPelraToMessagesOlderThanOneMinute(),
                ErrorMessages = Client.HL7MessageServerErrorMessages.CountNewPelraToMessages()
            }.ToDataRow();
        }
        /// <summary>
        /// Each stored password is passed through Crypto.DecryptString and then
        /// Crypto.EncryptString, and each row gets its own UPDATE. The HL7MessageServers caches are
        /// not refreshed by this method.
        /// </summary>
        public void EncryptFields()
        {
            DataTable odtFields = this.getFieldsToEncrypt();
            if(odtFields != null && odtFields.Rows.Count > 0)
            {
                foreach(DataRow odrField in odtFields.Rows)
                {
                    Int32 nHl7MessageServerId = Convert.ToInt32(odrField["hl7messageserverid"]);

                    string strEncrypted = Crypto.EncryptString(Crypto.DecryptString(Convert.ToString(odrField["password"])));

                    this.updateEncryptedFields(nHl7MessageServerId, strEncrypted);
                }
            }
        }
        /// <summary>
        /// Used only by Update, to decide whether a practice id is already stored for the server.
        /// </summary>
        private int getMyJaltaLioPracticeIdById(int nHL7MessageServerId)
        {
            string strQuery = "SELECT MyJaltaLioPracticeId FROM HL7MessageServers WHERE HL7MessageServerId = ?HL7MessageServerId";
            var parameters = new Dictionary<string, object>()
            {
                {"?HL7MessageServerId", nHL7MessageServerId }
            };
            return Client.GetValue<int>(strQuery, parameters);
        }
        private DataTable getFieldsToEncrypt()
        {
            // Rows whose password is empty or only spaces are left out, so EncryptFields does not
            // rewrite them.
            string strQuery = "SELECT hl7messageserverid, password FROM hl7messageservers WHERE LENGTH(TRIM(password)) > 0;";

            return Client.GetDataTable(strQuery);
        }
        /// <summary>
        /// Writes one row's password without refreshing the HL7MessageServers caches, unlike the
        /// public update methods.
        /// </summary>
        private void updateEncryptedFields(int nHl7MessageServerId, string strPassword)
        {
            string strQuery = "UPDATE hl7messageservers SET password = ?password WHERE hl7messageserverid = ?hl7messageserverid;";
            var parameters = new Dictionary<string, object>()
            {
                {"?password", strPassword},
                {"?hl7messageserverid", nHl7MessageServerId }
            };

            Client.Execute(strQuery, parameters);
        }
        public DataRow GetByServiceType(int nServiceType)
        {
            // Returns an enabled row of the given service type with all its columns. Disabled rows
            // of the same type are excluded by !Disabled.
            string strQuery = @"SELECT *
                        FROM HL7MessageServers
                        WHERE !Disabled
                            AND servicetype = ?nServiceType";
            var parameters = new Dictionary<string, object>
            {
                { "?nServiceType", nServiceType }
            };
            return Client.GetDataRow(strQuery, parameters);
        }
        public int GetMyJaltaLioPracticeIdByServiceType(int nServiceType)
        {
            // Reads only the practice id column from enabled rows of the given service type.
            string strQuery = @"SELECT myjaltaliopracticeid
                        FROM HL7MessageServers
                        WHERE !Disabled
                            AND servicetype = ?nServiceType";
            var parameters = new Dictionary<string, object>
            {
                { "?nServiceType", nServiceType }
            };

            return Client.GetValue<int>(strQuery, parameters);
        }
        public DataRow GetToUpdateMPNPlusByServiceType(int nServiceType)
        {
            // Applies no Disabled filter and returns the Disabled column, so callers can find a
            // server of this type and see for themselves whether it is disabled.
            string strQuery = @"SELECT myjaltaliopracticeid, hl7messageserverid, Disabled 
                        FROM HL7MessageServers
                        WHERE servicetype = ?nServiceType";
            var parameters = new Dictionary<string, object>
            {
                { "?nServiceType", nServiceType }
            };

            return Client.GetDataRow(strQuery, parameters);
        }
        /// <summary>
        /// Sets the EnabledNewMyJaltaLio flag on one server only, leaving Disabled as it is.
        /// </summary>
        public void UpdateEnabledNewMyJaltaLio(int nHL7MessageServerId, bool bEnabled)
        {
            string strQuery = "UPDATE HL7MessageServers SET EnabledNewMyJaltaLio = ?EnabledNewMyJaltaLio WHERE HL7MessageServerID = ?HL7MessageServerid;";
            var parameters = new Dictionary<string, object>()
            {
                {"?EnabledNewMyJaltaLio", bEnabled},
                {"?HL7MessageServerid", nHL7MessageServerId }
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("HL7MessageServers");
            Client.CacheClient?.ClearCache("HL7MessageServers");
        }
    }
}
