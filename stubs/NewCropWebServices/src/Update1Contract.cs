// Stands for the e-prescribing Update1 web service (not to be had): its SOAP contract as the
// service side sees it, for the operations the callers use, and the data it sends and takes.
using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace NewCropWebServices
{
    [ServiceContract(Namespace = Update1.Namespace, Name = "Update1Soap")]
    public interface IUpdate1
    {
        [OperationContract(Action = Update1.Namespace + "/GetPatientFullMedicationHistory6", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Result GetPatientFullMedicationHistory6(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PrescriptionHistoryRequest prescriptionHistoryRequest, PatientInformationRequester patientInformationRequester, string patientIdType, string includeSchema);

        [OperationContract(Action = Update1.Namespace + "/GetPatientAllergyHistoryV4", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        PatientAllergyExtendedDetailV4Result GetPatientAllergyHistoryV4(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester);

        [OperationContract(Action = Update1.Namespace + "/GetPatientFreeFormAllergyHistory", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        PatientFreeFormAllergyExtendedDetailResult GetPatientFreeFormAllergyHistory(Credentials credentials, AccountRequest accountRequest, PatientRequest patientRequest, PatientInformationRequester patientInformationRequester);

        [OperationContract(Action = Update1.Namespace + "/GetAllRenewalRequestsDetailV4", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        RenewalListDetailResultV4 GetAllRenewalRequestsDetailV4(Credentials credentials, AccountRequest accountRequest, string locationId, string licensedPrescriberId, string renewalRequestDate);

        [OperationContract(Action = Update1.Namespace + "/GetDailyScriptReportV3", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Result GetDailyScriptReportV3(Credentials credentials, AccountRequest accountRequest, string reportDateCCYYMMDD, int startHour, int endHour, string status, string transmissionType, string prescriptionType, string prescriptionSubType, string includeSchema);

        [OperationContract(Action = Update1.Namespace + "/GetRenewalResponseStatus", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        Result GetRenewalResponseStatus(Credentials credentials, AccountRequest accountRequest, string renewalRequestIdentifier, string includeSchema);

        [OperationContract(Action = Update1.Namespace + "/GetMostRecentDownloadUrl", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        DownloadDetailResult GetMostRecentDownloadUrl(Credentials credentials, AccountRequest accountRequest, int desiredData);

        [OperationContract(Action = Update1.Namespace + "/RegisterLicensedPrescriberV2", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        RegisterPrescriberDetailV2Result RegisterLicensedPrescriberV2(Credentials credentials, AccountRequest accountRequest, string xmlIn);
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class Credentials
    {
        [XmlElement(Order = 0)] public string PartnerName { get; set; }
        [XmlElement(Order = 1)] public string Name { get; set; }
        [XmlElement(Order = 2)] public string Password { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class AccountRequest
    {
        [XmlElement(Order = 0)] public string AccountId { get; set; }
        [XmlElement(Order = 1)] public string SiteId { get; set; }
    }

    public enum StatusType { Unknown, OK, Fail, NotFound }

    [XmlType(Namespace = Update1.Namespace)]
    public class Result
    {
        [XmlElement(Order = 0)] public StatusType Status { get; set; }
        [XmlElement(Order = 1)] public string Message { get; set; }
        [XmlElement(Order = 2)] public string XmlResponse { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class PatientRequest
    {
        [XmlElement(Order = 0)] public string PatientId { get; set; }
    }

    /// <summary>
    /// This stub's requester type has no members, unlike the service's own type, which names the
    /// requesting user by a user type and id. When a request is read here, any requester elements a
    /// caller sends are dropped, because the XmlSerializer skips elements the type does not define.
    /// </summary>
    [XmlType(Namespace = Update1.Namespace)]
    public class PatientInformationRequester { }

    [XmlType(Namespace = Update1.Namespace)]
    public class PrescriptionHistoryRequest
    {
        [XmlElement(Order = 0)] public DateTime StartHistory { get; set; }
        [XmlElement(Order = 1)] public DateTime EndHistory { get; set; }
        [XmlElement(Order = 2)] public string PrescriptionStatus { get; set; }
        [XmlElement(Order = 3)] public string PrescriptionSubStatus { get; set; }
        [XmlElement(Order = 4)] public string PrescriptionArchiveStatus { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class PatientAllergyExtendedDetailV4Result
    {
        [XmlElement(Order = 0)] public Result result { get; set; }
        [XmlArray(Order = 1)] public PatientAllergyExtendedDetailV4[] patientAllergyExtendedDetailV4 { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class PatientAllergyExtendedDetailV4
    {
        [XmlElement(Order = 0)] public string CompositeAllergyId { get; set; }
        [XmlElement(Order = 1)] public string AllergySourceId { get; set; }
        [XmlElement(Order = 2)] public string AllergyName { get; set; }
        [XmlElement(Order = 3)] public string AllergySeverityName { get; set; }
        [XmlElement(Order = 4)] public string AllergyNotes { get; set; }
        [XmlElement(Order = 5)] public string ConceptId { get; set; }
        [XmlElement(Order = 6)] public string ConceptType { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class PatientFreeFormAllergyExtendedDetailResult
    {
        [XmlElement(Order = 0)] public Result result { get; set; }
        [XmlArray(Order = 1)] public PatientFreeFormAllergyExtendedDetail[] patientFreeFormAllergyExtendedDetail { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class PatientFreeFormAllergyExtendedDetail
    {
        [XmlElement(Order = 0)] public string ExternalId { get; set; }
        [XmlElement(Order = 1)] public string Name { get; set; }
        [XmlElement(Order = 2)] public string SeverityName { get; set; }
        [XmlElement(Order = 3)] public string Notes { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class RenewalListDetailResultV4
    {
        [XmlElement(Order = 0)] public Result result { get; set; }
        [XmlArray(Order = 1)] public RenewalDetailV4[] renewalListDetailArray { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class RenewalDetailV4
    {
        [XmlElement(Order = 0)] public string RenewalRequestGuid { get; set; }
        [XmlElement(Order = 1)] public string ReceivedTimestamp { get; set; }
        [XmlElement(Order = 2)] public string ExternalLocationId { get; set; }
        [XmlElement(Order = 3)] public string ExternalDoctorId { get; set; }
        [XmlElement(Order = 4)] public string ExternalPatientId { get; set; }
        [XmlElement(Order = 5)] public string ExternalPrescriptionId { get; set; }
        [XmlElement(Order = 6)] public string NcpdpId { get; set; }
        [XmlElement(Order = 7)] public string LocationName { get; set; }
        [XmlElement(Order = 8)] public string PrescriberFullName { get; set; }
        [XmlElement(Order = 9)] public string PatientFirstName { get; set; }
        [XmlElement(Order = 10)] public string PatientLastName { get; set; }
        [XmlElement(Order = 11)] public string PatientDOB { get; set; }
        [XmlElement(Order = 12)] public string DrugInfo { get; set; }
        [XmlElement(Order = 13)] public string NumberOfRefills { get; set; }
        [XmlElement(Order = 14)] public string Quantity { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class RegisterPrescriberDetailV2Result
    {
        [XmlElement(Order = 0)] public Result result { get; set; }
        [XmlArray(Order = 1)] public RegisterPrescriberDetailV2[] registerPrescriberDetailV2Array { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class RegisterPrescriberDetailV2
    {
        [XmlElement(Order = 0)] public string NetworkMask { get; set; }
        [XmlElement(Order = 1)] public string NetworkName { get; set; }
        [XmlElement(Order = 2)] public string RegistrationStatus { get; set; }
        [XmlElement(Order = 3)] public string StartDateTime { get; set; }
        [XmlElement(Order = 4)] public string StopDateTime { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class DownloadDetailResult
    {
        [XmlElement(Order = 0)] public Result result { get; set; }
        [XmlElement(Order = 1)] public DownloadDetail downloadDetail { get; set; }
    }

    [XmlType(Namespace = Update1.Namespace)]
    public class DownloadDetail
    {
        [XmlElement(Order = 0)] public string LatestDownloadUrl { get; set; }
        [XmlElement(Order = 1)] public string LatestDownloadYear { get; set; }
        [XmlElement(Order = 2)] public string LatestDownloadMonth { get; set; }
        [XmlElement(Order = 3)] public string LatestDownloadDay { get; set; }
    }
}
