/*
 * Typed WCF proxy for a remote sync service, plus the data contracts it exchanges. Each client
 * method hands its arguments unchanged to the Channel of ClientBase and returns the reply, so
 * endpoint, binding, timeouts and faults all come from the base class and its configuration. Calls
 * cover practice-level list uploads, patient lookups and password resets, and patient sync by date
 * and by HL7 text. The contract classes carry the records; their Name and Namespace values must
 * match the service's for DataContractSerializer to bind them.
 */
namespace JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Client of the MyJaltaLio sync service: the operations the callers use. The address and the
    /// user name credentials are set by the caller from its settings.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MyJaltaLioMyJaltaLioSyncServiceClient : System.ServiceModel.ClientBase<IMyJaltaLioMyJaltaLioSyncService>
    {
        /// <summary>
        /// With no arguments ClientBase takes the endpoint configured for the contract; the caller
        /// can still change the endpoint address and ClientCredentials before the first call opens
        /// the channel.
        /// </summary>
        public MyJaltaLioMyJaltaLioSyncServiceClient()
        {
        }

        /// <summary>
        /// These three strings travel as ordinary message parameters, separate from any
        /// ClientCredentials on the channel, and the returned int is whatever the service sends
        /// back.
        /// </summary>
        public int GetPracticeMemberId(string strUserName, string strPassword, string strMembershipUserName)
        {
            return base.Channel.GetPracticeMemberId(strUserName, strPassword, strMembershipUserName);
        }

        /// <summary>
        /// The whole array goes out in one message with no splitting or filtering here, so a large
        /// array must fit within the binding's message size limits.
        /// </summary>
        public void UpdateReferralSources(int practiceId, ReferralSource[] refSources)
        {
            base.Channel.UpdateReferralSources(practiceId, refSources);
        }

        public void UpdateReferralSourceItems(int practiceId, ReferralSourceItem[] refSourceItems)
        {
            base.Channel.UpdateReferralSourceItems(practiceId, refSourceItems);
        }

        public PatientOnlineInformation GetPatientOnlineInformation(int practiceId, int jaltaLioId)
        {
            return base.Channel.GetPatientOnlineInformation(practiceId, jaltaLioId);
        }

        public bool ResetPatientPassword(int practiceId, int jaltaLioId)
        {
            return base.Channel.ResetPatientPassword(practiceId, jaltaLioId);
        }

        /// <summary>
        /// dtLastDownload goes out as given: DataContractSerializer writes a UTC value with Z, a
        /// Local value with its offset and an Unspecified one with neither, so the Kind decides how
        /// the service reads the cut-off.
        /// </summary>
        public PatientSync[] GetUpdates(int nPracticeId, System.DateTime dtLastDownload)
        {
            return base.Channel.GetUpdates(nPracticeId, dtLastDownload);
        }

        public string GetPatientUpdates(int nPracticeId, int nJaltaLioId)
        {
            return base.Channel.GetPatientUpdates(nPracticeId, nJaltaLioId);
        }

        /// <summary>
        /// The HL7 message goes as one string; the returned SyncResponse carries Result,
        /// ErrorMessage and both ids for the caller to inspect.
        /// </summary>
        public SyncResponse SynchronizePatient(int nPracticeId, string strHL7Message)
        {
            return base.Channel.SynchronizePatient(nPracticeId, strHL7Message);
        }

        public bool UpdatePatientSyncInfo(int nPracticeId, int nPatientId)
        {
            return base.Channel.UpdatePatientSyncInfo(nPracticeId, nPatientId);
        }

        public bool UpdatePatientDoNotRequireEmailAuthentication(int nPracticeId, int nPatientId, bool bDoNotRequireEmailAuthentication)
        {
            return base.Channel.UpdatePatientDoNotRequireEmailAuthentication(nPracticeId, nPatientId, bDoNotRequireEmailAuthentication);
        }

        public void UpdateMedicalConditions(int nPracticeId, MedicalCondition[] medicalConditions)
        {
            base.Channel.UpdateMedicalConditions(nPracticeId, medicalConditions);
        }

        public void UpdateFamilyHistoryDescriptions(int nPracticeId, FamilyHistoryDescription[] familyHistoryDescriptions)
        {
            base.Channel.UpdateFamilyHistoryDescriptions(nPracticeId, familyHistoryDescriptions);
        }

        public void UpdateSocialHistoryDescriptions(int nPracticeId, SocialHistoryDescription[] socialHistoryDescriptions)
        {
            base.Channel.UpdateSocialHistoryDescriptions(nPracticeId, socialHistoryDescriptions);
        }

        /// <summary>
        /// pnEnum is sent as a raw int; nothing here checks its range.
        /// </summary>
        public void UpdatePracticeConfigRequired(int practiceId, int pnEnum, bool bValue)
        {
            base.Channel.UpdatePracticeConfigRequired(practiceId, pnEnum, bValue);
        }

        public void UpdateEnabledNewMyJaltaLio(int practiceId, bool bEnabled)
        {
            base.Channel.UpdateEnabledNewMyJaltaLio(practiceId, bEnabled);
        }
    }

    [DataContract(Name="ArgumentFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class ArgumentFault
    {
        /// <summary>
        /// Each of these two contracts carries only a Message string.
        /// </summary>
        [DataMember] public string Message { get; set; }
    }

    [DataContract(Name="UnexpectedFault", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class UnexpectedFault
    {
        [DataMember] public string Message { get; set; }
    }

    [DataContract(Name="PatientOnlineInformation", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class PatientOnlineInformation
    {
        [DataMember] public int MyJaltaLioId { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool Registered { get; set; }
        [DataMember] public int PasswordResets { get; set; }
        /// <summary>
        /// LastUpdated is a value type, so it is always serialized; an unset value goes out as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember] public System.DateTime LastUpdated { get; set; }
    }

    [DataContract(Name="PatientSync", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class PatientSync
    {
        /// <summary>
        /// Each entry pairs a patient id with an update time, the shape GetUpdates returns.
        /// </summary>
        [DataMember] public int PatientId { get; set; }
        [DataMember] public System.DateTime LastUpdated { get; set; }
    }

    [DataContract(Name="SyncResponse", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class SyncResponse
    {
        /// <summary>
        /// Result and ErrorMessage are free strings; the two ids come back as plain ints.
        /// </summary>
        [DataMember] public string Result { get; set; }
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public int MyJaltaLioId { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }

    [DataContract(Name="ReferralSource", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class ReferralSource
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public int RefSourceType { get; set; }
        [DataMember] public bool Disabled { get; set; }
    }

    [DataContract(Name="ReferralSourceItem", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class ReferralSourceItem
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public int RefSourceId { get; set; }
        [DataMember] public string ItemName { get; set; }
        [DataMember] public bool Disabled { get; set; }
    }

    [DataContract(Name="MedicalCondition", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class MedicalCondition
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public bool Disabled { get; set; }
    }

    [DataContract(Name="FamilyHistoryDescription", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class FamilyHistoryDescription
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public string IllnessName { get; set; }
        /// <summary>
        /// NoEnabled is a plain flag, sent as it stands.
        /// </summary>
        [DataMember] public bool NoEnabled { get; set; }
    }

    [DataContract(Name="SocialHistoryDescription", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class SocialHistoryDescription
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public string Comments { get; set; }
        /// <summary>
        /// Detail nests an array of detail records; with default DataContract settings a null array
        /// is written as a nil element rather than left out.
        /// </summary>
        [DataMember] public SocialHistoryDescriptionDetail[] Detail { get; set; }
    }

    [DataContract(Name="SocialHistoryDescriptionDetail", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class SocialHistoryDescriptionDetail
    {
        [DataMember] public int JaltaLioId { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public string Recode { get; set; }
    }

    [DataContract(Name="ReferringDoctor", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class ReferringDoctor
    {
    }

    [DataContract(Name="InsurancePlan", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class InsurancePlan
    {
    }

    [DataContract(Name="ConsentDocument", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class ConsentDocument
    {
    }

    [DataContract(Name="RegistrationField", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class RegistrationField
    {
    }

    [DataContract(Name="Occupation", Namespace="http://schemas.datacontract.org/2004/07/MyJaltaLioMessageService")]
    public partial class Occupation
    {
    }
}
