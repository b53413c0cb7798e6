/*
 * Declares the storage contract for HL7 message server definitions. Insert and Update take the
 * same long list of settings: Insert returns the new id, and Update takes the id first. The two
 * must be kept in step whenever a setting is added. A run of LastSynched and LastSynced methods
 * each take only a server id, and two counters take an increment. SaveHL7Data writes a dictionary
 * of values into a named table by id field, and two MPN checks answer per patient and server.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServers : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Forty-seven positional parameters, 24 of them bools, so an argument in the wrong slot
        /// still compiles. The twelve Use flags run in a fixed order, one per message code.
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentHL7MessageServerId)]
        int Insert(string servicename, int servicetype, int MessageType, int mappingsHL7messageserviceid, string externalinfo, string practiceinfo, string launchcode, bool UseADT, bool UseSCH, bool UseZZZ, bool UseDFT, bool UseORM, bool UseORB, bool UseVXU, bool UseREF, bool UseMDM, bool UseQBP, bool UseZIN, bool UseZBA, bool SaveChargesToChargeCapture, bool SendChargeType, bool ExportEmail, bool IgnoreReferringDoctors, bool SendADTBeforeDFT, bool CollaborateMDInsurance, bool ProcessPV1, bool UsingXlink, bool HL7Certification, string ADTPatientCreate, string ADTPatientModify, string Username, string Password, string HostAddress, int HostPort, string Directory, string Domain, string Url, int DefaultUserId, int QueueMessages, int PollingTime, bool OnlySendWithButton, bool Disabled, int PingTime, int nManualSyncPort, string strManualSyncHost, bool bRemoveProcessedMessage, int nRemoveProcessedMessageAfterDays);
        /// <summary>
        /// Must receive the same 47 settings as Insert, in the same order, after the server id.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void Update(int hl7messageserverid, string servicename, int servicetype, int MessageType, int mappingsHL7messageserviceid, string externalinfo, string practiceinfo, string launchcode, bool UseADT, bool UseSCH, bool UseZZZ, bool UseDFT, bool UseORM, bool UseORB, bool UseVXU, bool UseREF, bool UseMDM, bool UseQBP, bool UseZIN, bool UseZBA, bool SaveChargesToChargeCapture, bool SendChargeType, bool ExportEmail, bool IgnoreReferringDoctors, bool SendADTBeforeDFT, bool CollaborateMDInsurance, bool ProcessPV1, bool UsingXlink, bool HL7Certification, string ADTPatientCreate, string ADTPatientModify, string Username, string Password, string HostAddress, int HostPort, string Directory, string Domain, string Url, int DefaultUserId, int QueueMessages, int PollingTime, bool OnlySendWithButton, bool Disabled, int PingTime, int nManualSyncPort, string strManualSyncHost, bool bRemoveProcessedMessage, int nRemoveProcessedMessageAfterDays);
        /// <summary>
        /// Takes three template ids, then a label and a URL string for invites, with the server id
        /// first like the other per-server updates.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateInviteInfo(int nHL7MessageServerid, int nTemplateIdInvite, int nTemplateIdNotification, int nTemplateIdClinSumNotification, string strUrlInviteLabel, string strNewUrlInvite);
        /// <summary>
        /// Four html template ids in one call. All are ints, so their order must match the
        /// signature.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateHtmlTemplates(int nHL7MessageServerid, int nHtmlTemplateIdGrantAccess, int nHtmlTemplateIdPatientRepresentative, int nHtmlTemplateIdUsernameRetrieval, int nHtmlTemplateIdResetPassword);
        /// <summary>
        /// Like the other LastSynched and LastSynced methods below, takes only a server id, so
        /// whatever value it stores is not supplied by the caller.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateRegistrationFieldInfoLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateFamilyHistoryDescriptionsLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateSocialHistoryDescriptionsLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateConsentFormsLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateHtmlTemplatesLastSynced(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateOccupationsLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateUsersLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateMedicalConditionsLastSynched(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateMyJaltaLioInsurancePlansLastSynced(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateMyJaltaLioReferringDoctorsLastSynced(int nHl7MessageServerId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateMyJaltaLioReferralSourcesLastSynced(int nHl7MessageServerId);
        /// <summary>
        /// Takes an increment rather than a total, as does UpdateTotalMessagesById.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateTotalErrorsById(int nHl7MessageServerId, int nIncrement);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateTotalMessagesById(int nHl7MessageServerId, int nIncrement);
        /// <summary>
        /// Stores one int practice id for the whole server. IHL7MessageServerPracticeIds, by
        /// contrast, keeps a practice id string for each provider on a server.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateMyJaltaLioPracticeIdById(int nHl7MessageServerId, int nMyJaltaLioPracticeId);
        /// <summary>
        /// Generic writer: the table and id column come as strings, the values come as a
        /// name-to-object dictionary, and an int is returned. Names passed as strings are not
        /// checked at compile time, so a misspelled table or column shows up only when the call
        /// runs.
        /// </summary>
        int SaveHL7Data(string strTable, string strIdFieldName, int nIdFieldValue, Dictionary<string, object> dicParameters);
        /// <summary>
        /// Takes a patient and a server and answers with a bool, as does
        /// MPNOccupationTableNeedSync.
        /// </summary>
        bool MPNProblemsTableNeedSync(int nPatientId, int nHL7MessageServerId);
        bool MPNOccupationTableNeedSync(int nPatientId, int nHL7MessageServerId);
        /// <summary>
        /// Returns a row rather than a number, so a count is read from the row's columns.
        /// </summary>
        DataRow GetPelraToMessagesCount();
        /// <summary>
        /// The caller passes the state to store for the server.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void UpdateEnabledNewMyJaltaLio(int nHL7MessageServerId, bool bEnabled);
    }
}
