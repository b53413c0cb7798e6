/*
 * Wraps the remote calls for HL7 message server records. Each method packs its arguments into a
 * dictionary whose keys are the names sent to the inherited Client, then picks a resource path
 * such as "HL7MessageServers/UpdateTotalErrorsById" and an HTTP verb. Insert and every PUT method
 * then clear the client's "HL7MessageServers" cache whenever a CacheClient exists. The other POSTs
 * (SaveHL7Data and the two NeedSync checks) and the two reads clear nothing. The class declares no
 * fields of its own, so its methods can be called in any order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Implements IHL7MessageServers on top of DataAccessObject, whose Client member carries out
    /// every request below.
    /// </summary>
    public class HL7MessageServers : DataAccessObject, IHL7MessageServers
    {
        /// <summary>
        /// Fetches the data set registered under the name "HL7MessageServers" with no parameters,
        /// so any filtering of rows happens after the call.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("HL7MessageServers");
        }

        /// <summary>
        /// Creates a server record by POSTing every setting at once and returns the Int32 that
        /// Client.Execute&lt;Int32&gt; yields. No parameter has a default, so callers supply every
        /// value.
        /// </summary>
        public System.Int32 Insert(
          System.String servicename,
          System.Int32 servicetype,
          System.Int32 MessageType,
          System.Int32 mappingsHL7messageserviceid,
          System.String externalinfo,
          System.String practiceinfo,
          System.String launchcode,
          System.Boolean UseADT,
          System.Boolean UseSCH,
          System.Boolean UseZZZ,
          System.Boolean UseDFT,
          System.Boolean UseORM,
          System.Boolean UseORB,
          System.Boolean UseVXU,
          System.Boolean UseREF,
          System.Boolean UseMDM,
          System.Boolean UseQBP,
          System.Boolean UseZIN,
          System.Boolean UseZBA,
          System.Boolean SaveChargesToChargeCapture,
          System.Boolean SendChargeType,
          System.Boolean ExportEmail,
          System.Boolean IgnoreReferringDoctors,
          System.Boolean SendADTBeforeDFT,
          System.Boolean CollaborateMDInsurance,
          System.Boolean ProcessPV1,
          System.Boolean UsingXlink,
          System.Boolean HL7Certification,
          System.String ADTPatientCreate,
          System.String ADTPatientModify,
          System.String Username,
          System.String Password,
          System.String HostAddress,
          System.Int32 HostPort,
          System.String Directory,
          System.String Domain,
          System.String Url,
          System.Int32 DefaultUserId,
          System.Int32 QueueMessages,
          System.Int32 PollingTime,
          System.Boolean OnlySendWithButton,
          System.Boolean Disabled,
          System.Int32 PingTime,
          System.Int32 nManualSyncPort,
          System.String strManualSyncHost,
          bool bRemoveProcessedMessage,
          int nRemoveProcessedMessageAfterDays
        )
        {
            // Keys must stay unique: the collection initializer calls Add for each pair, and a
            // repeated key throws ArgumentException before any request is made. The key string,
            // not the C# parameter name, is what the client receives, so renaming a parameter
            // changes nothing sent while renaming a key does.
            var parameters = new Dictionary<string, dynamic>
      {          {"servicename", servicename},
          {"servicetype", servicetype},
          {"MessageType", MessageType},
          {"mappingsHL7messageserviceid", mappingsHL7messageserviceid},
          {"externalinfo", externalinfo},
          {"practiceinfo", practiceinfo},
          {"launchcode", launchcode},
          {"UseADT", UseADT},
          {"UseSCH", UseSCH},
          {"UseZZZ", UseZZZ},
          {"UseDFT", UseDFT},
          {"UseORM", UseORM},
          {"UseORB", UseORB},
          {"UseVXU", UseVXU},
          {"UseREF", UseREF},
          {"UseMDM", UseMDM},
          {"UseQBP", UseQBP},
          {"UseZIN", UseZIN},
          {"UseZBA", UseZBA},
          {"SaveChargesToChargeCapture", SaveChargesToChargeCapture},
          {"SendChargeType", SendChargeType},
          {"ExportEmail", ExportEmail},
          {"IgnoreReferringDoctors", IgnoreReferringDoctors},
          {"SendADTBeforeDFT", SendADTBeforeDFT},
          {"CollaborateMDInsurance", CollaborateMDInsurance},
          {"ProcessPV1", ProcessPV1},
          {"UsingXlink", UsingXlink},
          {"HL7Certification", HL7Certification},
          {"ADTPatientCreate", ADTPatientCreate},
          {"ADTPatientModify", ADTPatientModify},
          {"Username", Username},
          {"Password", Password},
          {"HostAddress", HostAddress},
          {"HostPort", HostPort},
          {"Directory", Directory},
          {"Domain", Domain},
          {"Url", Url},
          {"DefaultUserId", DefaultUserId},
          {"QueueMessages", QueueMessages},
          {"PollingTime", PollingTime},
          {"OnlySendWithButton", OnlySendWithButton},
          {"Disabled", Disabled},
          {"PingTime", PingTime},
          {"nManualSyncPort", nManualSyncPort },
          {"strManualSyncHost", strManualSyncHost},
          {"bRemoveProcessedMessage", bRemoveProcessedMessage},
          {"nRemoveProcessedMessageAfterDays", nRemoveProcessedMessageAfterDays}
      };
            // The cache is cleared only after Execute returns; if the call throws, the exception
            // propagates, the cache is left untouched and no value is returned.
            var retVal = Client.Execute<Int32>("HL7MessageServers", "POST", parameters);
            // CacheClient may be null, in which case there is nothing to invalidate and the result
            // is returned directly.
            if (null != Client.CacheClient)
                Client.CacheClient.ClearCache("HL7MessageServers");

            return retVal;
        }

    /// <summary>
    /// Overwrites one server's settings with a PUT. It takes the same settings as Insert plus the
    /// record id, and every value passed is sent, so a caller changing one field supplies the
    /// others as well.
    /// </summary>
    public void Update(
          System.Int32 hl7messageserverid,
          System.String servicename,
          System.Int32 servicetype,
          System.Int32 MessageType,
          System.Int32 mappingsHL7messageserviceid,
          System.String externalinfo,
          System.String practiceinfo,
          System.String launchcode,
          System.Boolean UseADT,
          System.Boolean UseSCH,
          System.Boolean UseZZZ,
          System.Boolean UseDFT,
          System.Boolean UseORM,
          System.Boolean UseORB,
          System.Boolean UseVXU,
          System.Boolean UseREF,
          System.Boolean UseMDM,
          System.Boolean UseQBP,
          System.Boolean UseZIN,
          System.Boolean UseZBA,
          System.Boolean SaveChargesToChargeCapture,
          System.Boolean SendChargeType,
          System.Boolean ExportEmail,
          System.Boolean IgnoreReferringDoctors,
          System.Boolean SendADTBeforeDFT,
          System.Boolean CollaborateMDInsurance,
          System.Boolean ProcessPV1,
          System.Boolean UsingXlink,
          System.Boolean HL7Certification,
          System.String ADTPatientCreate,
          System.String ADTPatientModify,
          System.String Username,
          System.String Password,
          System.String HostAddress,
          System.Int32 HostPort,
          System.String Directory,
          System.String Domain,
          System.String Url,
          System.Int32 DefaultUserId,
          System.Int32 QueueMessages,
          System.Int32 PollingTime,
          System.Boolean OnlySendWithButton,
          System.Boolean Disabled,
          System.Int32 PingTime,
          System.Int32 nManualSyncPort,
          System.String strManualSyncHost,
          bool bRemoveProcessedMessage,
          int nRemoveProcessedMessageAfterDays
        )
    {
        // The id goes in after Disabled under the key "HL7MessageServerid", cased differently from
        // the parameter. The default string comparer of Dictionary is ordinal and case-sensitive,
        // so this exact spelling is what the client gets.
        var parameters = new Dictionary<string, dynamic>
      {          {"servicename", servicename},
          {"servicetype", servicetype},
          {"MessageType", MessageType},
          {"mappingsHL7messageserviceid", mappingsHL7messageserviceid},
          {"externalinfo", externalinfo},
          {"practiceinfo", practiceinfo},
          {"launchcode", launchcode},
          {"UseADT", UseADT},
          {"UseSCH", UseSCH},
          {"UseZZZ", UseZZZ},
          {"UseDFT", UseDFT},
          {"UseORM", UseORM},
          {"UseORB", UseORB},
          {"UseVXU", UseVXU},
          {"UseREF", UseREF},
          {"UseMDM", UseMDM},
          {"UseQBP", UseQBP},
          {"UseZIN", UseZIN},
          {"UseZBA", UseZBA},
          {"SaveChargesToChargeCapture", SaveChargesToChargeCapture},
          {"SendChargeType", SendChargeType},
          {"ExportEmail", ExportEmail},
          {"IgnoreReferringDoctors", IgnoreReferringDoctors},
          {"SendADTBeforeDFT", SendADTBeforeDFT},
          {"CollaborateMDInsurance", CollaborateMDInsurance},
          {"ProcessPV1", ProcessPV1},
          {"UsingXlink", UsingXlink},
          {"HL7Certification", HL7Certification},
          {"ADTPatientCreate", ADTPatientCreate},
          {"ADTPatientModify", ADTPatientModify},
          {"Username", Username},
          {"Password", Password},
          {"HostAddress", HostAddress},
          {"HostPort", HostPort},
          {"Directory", Directory},
          {"Domain", Domain},
          {"Url", Url},
          {"DefaultUserId", DefaultUserId},
          {"QueueMessages", QueueMessages},
          {"PollingTime", PollingTime},
          {"OnlySendWithButton", OnlySendWithButton},
          {"Disabled", Disabled},
          {"HL7MessageServerid", hl7messageserverid},
          {"PingTime", PingTime},
          {"nManualSyncPort", nManualSyncPort},
          {"strManualSyncHost", strManualSyncHost},
          {"bRemoveProcessedMessage", bRemoveProcessedMessage},
          {"nRemoveProcessedMessageAfterDays", nRemoveProcessedMessageAfterDays}
      };
        // The untyped Execute returns nothing, so success is known only by the absence of an
        // exception; the cache clear that follows matches Insert.
        Client.Execute("HL7MessageServers", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Sends only the three template ids and the invite URL label and URL for one server to their
    /// own sub-path. These values can change without resending the full settings list that Update
    /// needs.
    /// </summary>
    public void UpdateInviteInfo(
          System.Int32 nHL7MessageServerid,
          System.Int32 nTemplateIdInvite,
          System.Int32 nTemplateIdNotification,
          System.Int32 nTemplateIdClinSumNotification,
          System.String strUrlInviteLabel,
          System.String strNewUrlInvite
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHL7MessageServerid", nHL7MessageServerid},
          {"nTemplateIdInvite", nTemplateIdInvite},
          {"nTemplateIdNotification", nTemplateIdNotification},
          {"nTemplateIdClinSumNotification", nTemplateIdClinSumNotification},
          {"strUrlInviteLabel", strUrlInviteLabel},
          {"strNewUrlInvite", strNewUrlInvite}
      };
        Client.Execute("HL7MessageServers/UpdateInviteInfo", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same pattern as UpdateInviteInfo, for four HTML template ids. Each is a non-nullable Int32,
    /// so every call sends all four values.
    /// </summary>
    public void UpdateHtmlTemplates(
          System.Int32 nHL7MessageServerid,
          System.Int32 nHtmlTemplateIdGrantAccess,
          System.Int32 nHtmlTemplateIdPatientRepresentative,
          System.Int32 nHtmlTemplateIdUsernameRetrieval,
          System.Int32 nHtmlTemplateIdResetPassword
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHL7MessageServerid", nHL7MessageServerid},
          {"nHtmlTemplateIdGrantAccess", nHtmlTemplateIdGrantAccess},
          {"nHtmlTemplateIdPatientRepresentative", nHtmlTemplateIdPatientRepresentative},
          {"nHtmlTemplateIdUsernameRetrieval", nHtmlTemplateIdUsernameRetrieval},
          {"nHtmlTemplateIdResetPassword", nHtmlTemplateIdResetPassword}
      };
        Client.Execute("HL7MessageServers/UpdateHtmlTemplates", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// First of a run of one-argument methods that differ only in the sub-path they PUT to. Each
    /// sends just the server id; no time value is passed from this side.
    /// </summary>
    public void UpdateRegistrationFieldInfoLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        // The key here is "nHl7MessageServerId" with a lower-case l, unlike the
        // "nHL7MessageServerid" key in UpdateInviteInfo. Each path gets the spelling written in
        // its own method.
        Client.Execute("HL7MessageServers/UpdateRegistrationFieldInfoLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT as UpdateRegistrationFieldInfoLastSynched, aimed at the family history
    /// descriptions path.
    /// </summary>
    public void UpdateFamilyHistoryDescriptionsLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateFamilyHistoryDescriptionsLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT, aimed at the social history descriptions path.
    /// </summary>
    public void UpdateSocialHistoryDescriptionsLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateSocialHistoryDescriptionsLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT, aimed at the consent forms path.
    /// </summary>
    public void UpdateConsentFormsLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateConsentFormsLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// The path ends in "LastSynced" rather than "LastSynched". The string must match as written,
    /// so its spelling cannot be aligned with the neighbouring methods without changing the path.
    /// </summary>
    public void UpdateHtmlTemplatesLastSynced(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateHtmlTemplatesLastSynced", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT, aimed at the occupations path.
    /// </summary>
    public void UpdateOccupationsLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateOccupationsLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT, aimed at the users path.
    /// </summary>
    public void UpdateUsersLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateUsersLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT, aimed at the medical conditions path.
    /// </summary>
    public void UpdateMedicalConditionsLastSynched(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateMedicalConditionsLastSynched", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Its path is also spelled "LastSynced"; otherwise it matches the other id-only updates.
    /// </summary>
    public void UpdateMyJaltaLioInsurancePlansLastSynced(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateMyJaltaLioInsurancePlansLastSynced", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT with the "LastSynced" spelling, for the referring doctors path.
    /// </summary>
    public void UpdateMyJaltaLioReferringDoctorsLastSynced(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateMyJaltaLioReferringDoctorsLastSynced", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Same id-only PUT with the "LastSynced" spelling, for the referral sources path.
    /// </summary>
    public void UpdateMyJaltaLioReferralSourcesLastSynced(
          System.Int32 nHl7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId}
      };
        Client.Execute("HL7MessageServers/UpdateMyJaltaLioReferralSourcesLastSynced", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Passes the server id and nIncrement as given. The value is not checked here, so zero or
    /// negative numbers reach the service unchanged.
    /// </summary>
    public void UpdateTotalErrorsById(
          System.Int32 nHl7MessageServerId,
          System.Int32 nIncrement
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId},
          {"nIncrement", nIncrement}
      };
        Client.Execute("HL7MessageServers/UpdateTotalErrorsById", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Counterpart for the message total, with no check on nIncrement either. Counting both errors
    /// and messages takes two calls, and each call clears the cache once.
    /// </summary>
    public void UpdateTotalMessagesById(
          System.Int32 nHl7MessageServerId,
          System.Int32 nIncrement
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId},
          {"nIncrement", nIncrement}
      };
        Client.Execute("HL7MessageServers/UpdateTotalMessagesById", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Sends the given practice id for one server to its own path, then clears the cache as the
    /// other PUTs do.
    /// </summary>
    public void UpdateMyJaltaLioPracticeIdById(
          System.Int32 nHl7MessageServerId,
          System.Int32 nMyJaltaLioPracticeId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHl7MessageServerId", nHl7MessageServerId},
          {"nMyJaltaLioPracticeId", nMyJaltaLioPracticeId}
      };
        Client.Execute("HL7MessageServers/UpdateMyJaltaLioPracticeIdById", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }

    /// <summary>
    /// Generic save that names the target table and id column at run time, POSTs dicParameters as a
    /// nested value and returns the Int32 from the service. It clears no cache, so cached
    /// "HL7MessageServers" data stays as it was even when strTable names that table.
    /// </summary>
    public System.Int32 SaveHL7Data(
          System.String strTable,
          System.String strIdFieldName,
          System.Int32 nIdFieldValue,
          System.Collections.Generic.Dictionary<System.String, System.Object> dicParameters
        )
    {
        // dicParameters is added as a single entry rather than merged in, so its own keys cannot
        // collide with strTable, strIdFieldName or nIdFieldValue.
        var parameters = new Dictionary<string, dynamic>
      {          {"strTable", strTable},
          {"strIdFieldName", strIdFieldName},
          {"nIdFieldValue", nIdFieldValue},
          {"dicParameters", dicParameters}
      };
        return Client.Execute<Int32>("HL7MessageServers/SaveHL7Data", "POST", parameters);
    }

    /// <summary>
    /// Sends the patient and server ids by POST and returns the bool that Execute&lt;bool&gt;
    /// yields. No cache is cleared afterwards.
    /// </summary>
    public System.Boolean MPNProblemsTableNeedSync(
          System.Int32 nPatientId,
          System.Int32 nHL7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nPatientId", nPatientId},
          {"nHL7MessageServerId", nHL7MessageServerId}
      };
        return Client.Execute<bool>("HL7MessageServers/MPNProblemsTableNeedSync", "POST", parameters);
    }

    /// <summary>
    /// Same request shape as MPNProblemsTableNeedSync, aimed at the occupation path.
    /// </summary>
    public System.Boolean MPNOccupationTableNeedSync(
          System.Int32 nPatientId,
          System.Int32 nHL7MessageServerId
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nPatientId", nPatientId},
          {"nHL7MessageServerId", nHL7MessageServerId}
      };
        return Client.Execute<bool>("HL7MessageServers/MPNOccupationTableNeedSync", "POST", parameters);
    }

    /// <summary>
    /// Takes no parameters and returns a single DataRow. It uses the GetDataRow overload without a
    /// verb, unlike the other row reads in these classes, which pass "POST" or "GET".
    /// </summary>
    public DataRow GetPelraToMessagesCount()
    {
        return Client.GetDataRow("HL7MessageServers/GetPelraToMessagesCount");
    }

    /// <summary>
    /// Sends the on/off flag for one server as given, so passing false is sent as a real update and
    /// still clears the cache.
    /// </summary>
    public void UpdateEnabledNewMyJaltaLio(
          System.Int32 nHL7MessageServerId,
          System.Boolean bEnabled
        )
    {
        var parameters = new Dictionary<string, dynamic>
      {          {"nHL7MessageServerId", nHL7MessageServerId},
          {"bEnabled", bEnabled}
      };
        Client.Execute("HL7MessageServers/UpdateEnabledNewMyJaltaLio", "PUT", parameters);
        if (null != Client.CacheClient)
            Client.CacheClient.ClearCache("HL7MessageServers");
    }
    }
}
