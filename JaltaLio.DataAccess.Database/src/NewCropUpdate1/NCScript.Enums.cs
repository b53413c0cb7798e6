using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace JaltaLio.DataAccess.Database.NewCropUpdate1
{
[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum CancelResponseCodeDetailV2Type
{
    Unknown,
    PatientUnknownToThePrescriber,
    PatientNeverUnderPrescriberCare,
    PatientNoLongerUnderPrescriberCare,
    RequestAlreadyRespondedToByOtherMeans,
    UnableToCancelPrescriptionTransferred,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum CancelResponseCodeType
{
    Unknown,
    PatientUnknownToThePrescriber,
    PatientNeverUnderPrescriberCare,
    PatientNoLongerUnderPrescriberCare,
    PatientHasRequestedRefillTooSoon,
    MedicationNeverPrescribedForThePatient,
    PatientShouldContactPrescriberFirst,
    RefillNotAppropriate,
    PatientHasPickedUpPrescription,
    PatientHasPickedUpPartialFillOfPrescription,
    PatientHasNotPickedUpPrescriptionDrugReturnedToStock,
    ChangeNotAppropriate,
    PatientNeedsAppointment,
    PrescriberNotAssociatedWithThisPracticeOrLocation,
    NoAttemptWillBeMadeToObtainPriorAuthorization,
    DeniedNewPrescriptionToFollow,
    RequestAlreadyRespondedToByOtherMeans,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum CancelResponseCodeV2Type
{
    Accept,

    Deny,

    UnableToProcess,

    Undetermined,

    ApprovedWithChanges,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum CompleteBatchStatusType
{
    Succeeded,

    Failed,

    WaitingForProviderInput,

    OTPInvalid,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum DiagnosisType
{
    ICD9,

    ICD9CM,

    ICD10,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DigitalSigningDetailSigningStatusType
{
    Success,

    Warning,

    Failure,

    Active,

    Suspended,

    NotAttempted,

    Indeterminate,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DigitalSigningDetailYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DigitalSigningProviderType
{
    Provider1,

    Provider2,

    Provider3,

    Provider4,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DigitalSigningReturnFormatType
{
    NcpdpDigitalSignature,

    NcpdpDrugCoverageStatusCodeSI,

    Indeterminate,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DigitalSigningYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DrugHistoryDxType
{
    Unknown,

    ICD10,

    ICD11,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DrugHistorySourceType
{
    Unknown,

    Prescriber,

    PharmacyInferred,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DrugScheduleDestinationValueType
{
    None,

    StateCode,

    NCPDP,

    NPI,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum DrugScheduleDrugConceptType
{
    None,

    FDB,

    Multum,

    NDC,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum HealthplanType
{
    Summary,

    Detail,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum HeightUnitType
{
    IN,

    IN_I,

    CM,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum InsuranceServiceProviderType
{
    Medicare,

    Medicaid,

    BCBS,

    Other,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum MessagingEntityType
{
    Unknown,

    LicensedPrescriber,

    Staff,

    InterestedParty,

    SupervisingDoctor,

    MidlevelPrescriber,

    Account,

    Location,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum MessagingNetworkType
{
    SureScripts,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum MessagingProtocolType
{
    Direct,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum NcpdpMessageCompressionType
{
    None,

    GZIP,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum NcpdpMessageFormatType
{
    Unknown,

    EDIFACT,

    XML,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum NcpdpMessageFormatVersion
{
    Unknown,

    V106,

    V2017071,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum NcpdpStatusEnum
{
    Unknown,

    Error,

    Status,

    Verify,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum NotificationMessageType
{
    RxBatchSigningComplete,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum PersonNamePrefix
{
    [XmlEnum("Ms.")]
    Ms,

    [XmlEnum("Ms")]
    Ms1,

    Miss,

    [XmlEnum("Mr.")]
    Mr,

    [XmlEnum("Mr")]
    Mr1,

    [XmlEnum("Mrs.")]
    Mrs,

    [XmlEnum("Mrs")]
    Mrs1,

    [XmlEnum("Dr.")]
    Dr,

    [XmlEnum("Dr")]
    Dr1,

    [XmlEnum("Sr.")]
    Sr,

    [XmlEnum("Sr")]
    Sr1,

    [XmlEnum("Sra.")]
    Sra,

    [XmlEnum("Sra")]
    Sra1,

    Fr,

    Rev,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum PersonNameSuffix
{
    DDS,

    DO,

    Jr,

    LVN,

    MD,

    NP,

    PA,

    RN,

    Sr,

    I,

    II,

    III,

    PhD,

    PharmD,

    RPh,

    MA,

    OD,

    CNP,

    CNM,

    RPAC,

    FACC,

    FACP,

    LPN,

    [XmlEnum("Jr.")]
    Jr1,

    [XmlEnum("Sr.")]
    Sr1,

    [XmlEnum("Esq.")]
    Esq,

    [XmlEnum("Esq")]
    Esq1,

    IV,

    DPM,

    PAC,

    CNS,

    RD,

    CRNP,

    FNP,

    ANP,

    GNP,

    PNP,

    APRN,

    ARNP,

    ABOC,

    JR,

    SR,

    PHD,

    PHARMD,

    RPH,

    [XmlEnum("JR.")]
    JR1,

    [XmlEnum("SR.")]
    SR1,

    [XmlEnum("ESQ.")]
    ESQ,

    [XmlEnum("ESQ")]
    ESQ1,

    NB,

    V,

    VI,

    DMD,

    ND,

    DNP,

    [XmlEnum("FNP-BC")]
    FNPBC,

    [XmlEnum("PMHNP-BC")]
    PMHNPBC,

    DVM,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum PharmacyVersionNumberType
{
    Unknown,

    UnlistedVersion,

    V42,

    V81,

    V106,

    V106MU2,

    V6,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum PrescriberNetwork
{
    SureScripts,

    RxHub,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum PrescriberStatus
{
    Active,

    Inactive,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum PrescriptionTransmissionQueryType
{
    PrescriptionIDs,

    PrescriptionGuid,

    TransactionGuid,

    TransactionDetailGuid,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum PriorityType
{
    Primary,

    Secondary,

    Tertiary,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum RelationshipType
{
    Self,

    Spouse,

    Child,

    Employer,

    Unknown,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RenewalDigitalSigningProviderType
{
    Provider1,

    Provider2,

    Provider3,

    Provider4,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RenewalDigitalSigningYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RenewalTransactionDetailStatusType
{
    None,

    Success,

    Fail,

    Queued,

    Unknown,

    Verified,

    OK,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum ResponseCodeType
{
    Accept,

    Deny,

    UnableToProcess,

    Undetermined,

    ApprovedWithChanges,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxBatchCompletionStatusType
{
    Cancel,

    Continue,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxBatchDetailYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxBatchRenewalDetailSigningStatusType
{
    Success,

    Warning,

    Failure,

    Active,

    Suspended,

    NotAttempted,

    Indeterminate,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxBatchRenewalDetailYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxBatchSummaryQueuedStatusType
{
    Unknown,

    None,

    Some,

    All,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeDigitalSigningProviderType
{
    Provider1,

    Provider2,

    Provider3,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeDigitalSigningYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeRequestType
{
    Unknown,

    TherapeuticInterchange,

    GenericSubstitution,

    PriorAuthorization,

    DrugUseEvaluation,

    ScriptClarification,

    OutOfStock,

    PrescriberAuthorizationRequired,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeResponseDetailSigningStatusType
{
    Success,

    Warning,

    Failure,

    Active,

    Suspended,

    NotAttempted,

    Indeterminate,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeResponseDetailYesNoType
{
    No,

    Yes,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxChangeTransactionType
{
    Unknown,

    NewRx,

    Renewal,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
public enum RxFillTransactionType
{
    Unknown,

    NewRx,

    Renewal,

    Change,
}
}

// Enums of the NCScript schema that the request builders in the parent namespace use as well.
namespace JaltaLio.DataAccess.Database
{
[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum AllergySeverityType
{
    Unspecified,

    Mild,

    Moderate,

    Severe,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum DrugDatabaseType
{
    FDA,

    FDB,

    RXNORM,

    Z,

    Y,

    MULTUM,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum DrugSubstitutionType
{
    DispenseAsWritten,

    SubstitutionAllowed,
}

[System.Serializable()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://secure.newcropaccounts.com/interfaceV7:NCStandard")]
public enum GenderType
{
    M,

    F,

    U,
}
}
