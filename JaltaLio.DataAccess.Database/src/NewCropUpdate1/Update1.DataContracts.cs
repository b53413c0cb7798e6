/*
 * Declares the XML-serialized request and response contracts of the Update1 web service. Requests
 * carry Credentials and AccountRequest and, depending on the call, a PatientRequest or a
 * PrescriptionHistoryRequest. Each response wrapper pairs a Result, which holds the status, with
 * an array or a detail object that the caller reads only after checking that status. The
 * XmlElement and XmlArray attributes with their Order values fix the element names and their
 * sequence, so the property names and orders here make up the wire format. Types with no members
 * serialize as empty elements.
 */
namespace JaltaLio.DataAccess.Database.NewCropUpdate1 {
    using System.Xml.Serialization;

    // Data contracts of the Update1 web service: the members the callers read and write. The
    // result types that only stand in the service interface carry no members here.

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class Credentials {
        /// <summary>
        /// Element names default to the property names, so renaming PartnerName, Name or Password
        /// renames the XML element the service expects.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string PartnerName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }
        /// <summary>
        /// The password goes into the request body as plain text; any protection it gets on the
        /// wire comes from the endpoint's binding.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Password { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class AccountRequest {
        /// <summary>
        /// AccountId and SiteId together pick the account and site that a call acts on; both are
        /// strings, so no format is checked here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AccountId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SiteId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class Result {
        /// <summary>
        /// StatusType has no Unknown override here; a response missing this element leaves Status
        /// at default(StatusType), which is Unknown, the first member.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public StatusType Status { get; set; }
        /// <summary>
        /// Message is free text that accompanies Status.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Message { get; set; }
        /// <summary>
        /// XmlResponse is a plain string, so any structured content in it reaches the caller
        /// unparsed.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string XmlResponse { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientRequest {
        /// <summary>
        /// PatientId is the only member the callers set on a patient request.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string PatientId { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientInformationRequester {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PrescriptionHistoryRequest {
        /// <summary>
        /// StartHistory and EndHistory are non-nullable DateTime values, so one left unset
        /// serializes as DateTime.MinValue rather than being omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime StartHistory { get; set; }
        /// <summary>
        /// Nothing here checks that EndHistory falls after StartHistory; a reversed range goes to
        /// the service as it is.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime EndHistory { get; set; }
        /// <summary>
        /// The three status filters are strings and are sent as set, with no validation against a
        /// fixed list on this side.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string PrescriptionStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string PrescriptionSubStatus { get; set; }
        /// <summary>
        /// PrescriptionArchiveStatus is the last element, Order 4, of the history request.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string PrescriptionArchiveStatus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientAllergyExtendedDetailV4Result {
        /// <summary>
        /// The member is named result in lower case, and since the element name defaults to the
        /// property name, the element is result, not Result.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Result result { get; set; }
        /// <summary>
        /// XmlArray wraps the items in a container element named after the property. A response
        /// without that element leaves the array null, and an empty container gives a zero-length
        /// array, so callers must handle both.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public PatientAllergyExtendedDetailV4[] patientAllergyExtendedDetailV4 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientAllergyExtendedDetailV4 {
        /// <summary>
        /// All allergy fields are strings, so identifiers such as CompositeAllergyId are compared
        /// as text, not as numbers.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CompositeAllergyId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string AllergySourceId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string AllergyName { get; set; }
        /// <summary>
        /// AllergySeverityName carries the severity as a name, not a code, so it is used as it
        /// comes back.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string AllergySeverityName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string AllergyNotes { get; set; }
        /// <summary>
        /// ConceptId is meaningful only together with ConceptType, which says which kind of concept
        /// the id belongs to.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string ConceptId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string ConceptType { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientFreeFormAllergyExtendedDetailResult {
        /// <summary>
        /// Same shape as the coded-allergy wrapper: a status Result first, then the list, in that
        /// Order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Result result { get; set; }
        /// <summary>
        /// Null when the response has no container element; zero-length when the container is
        /// empty.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public PatientFreeFormAllergyExtendedDetail[] patientFreeFormAllergyExtendedDetail { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientFreeFormAllergyExtendedDetail {
        /// <summary>
        /// Free-form allergies carry an ExternalId and plain-text fields instead of the concept
        /// pair of the coded entries.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ExternalId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Name { get; set; }
        /// <summary>
        /// SeverityName and Notes are free text with no fixed set of values here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string SeverityName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Notes { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalListDetailResultV4 {
        /// <summary>
        /// The renewal list follows the same wrapper pattern: check result.Status before reading
        /// the array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Result result { get; set; }
        /// <summary>
        /// The array's element type, RenewalDetailV4, is declared outside this namespace, so its
        /// members do not appear here.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public RenewalDetailV4[] renewalListDetailArray { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DownloadDetailResult {
        /// <summary>
        /// This wrapper holds a single DownloadDetail instead of an array; it may be null when the
        /// response omits the element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Result result { get; set; }
        /// <summary>
        /// Read downloadDetail only after result.Status is OK, because a failed call can leave it
        /// empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DownloadDetail downloadDetail { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DownloadDetail {
        /// <summary>
        /// LatestDownloadUrl is kept as a string and is not validated as a URI here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string LatestDownloadUrl { get; set; }
        /// <summary>
        /// Year, month and day come back as three separate strings. Building a date means parsing
        /// each one; for example, "2" and "02" are both valid month text but differ as strings.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string LatestDownloadYear { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string LatestDownloadMonth { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string LatestDownloadDay { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RegisterPrescriberDetailV2Result {
        /// <summary>
        /// Prescriber registrations follow the wrapper pattern, with one entry per network in the
        /// array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Result result { get; set; }
        /// <summary>
        /// Null or zero-length in the same two cases as the other XmlArray members.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public RegisterPrescriberDetailV2[] registerPrescriberDetailV2Array { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RegisterPrescriberDetailV2 {
        /// <summary>
        /// NetworkMask and NetworkName are kept as strings; their content is not interpreted here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NetworkMask { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string NetworkName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RegistrationStatus { get; set; }
        /// <summary>
        /// StartDateTime and StopDateTime are strings, unlike the DateTime members of
        /// PrescriptionHistoryRequest, so any date arithmetic needs explicit parsing.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string StartDateTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string StopDateTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class AccountStatusDetailV2Result { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class CheckCancelRxStatusResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class CheckCancelRxStatusV2Result { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class CompleteBatchResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class CounselingMessageDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class CreateRxChangeApprovalResponseResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DateTimeCompositeType { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DigitalSigningBatchResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DigitalSigningReturnDetail { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugAllergyDetailResultV2 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugDiseaseDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugDiseaseDetailResultV2 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugFormularyDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugFormularyFavoriteDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugHistoryDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DrugHistoryDetailV3Result { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class DuplicateDrugTherapyResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class EligibilityDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class EligibilityDetailResultV3 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class FormularyCoverageDetailResultV3 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class GetRxChangeDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class GetRxChangeStatusResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class GetRxChangesSummaryResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class GetRxFillDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class GetRxFillSummaryResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class HealthplanDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class MessageTransactionStatusResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PDMPReviewDateByPatientDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientAllergyExtendedDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientDrugDetailResult4 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PatientDrugDetailResult5 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PharmacyDetailResultV2 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PharmacyDetailResultV4 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class PharmacyDetailResultV5 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RegistryDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalDetailResultV5 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalListSummaryResultV4 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalResponseDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalSummaryResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RenewalSummaryResultV2 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class ReportDetailResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class ReportDownloadResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RxBatchPrescriptionResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RxBatchRenewalResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RxBatchRenewalResultV2 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class RxChangeDeliveryStatusResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class SendCancelRxResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class StateDrugScheduleOverridesResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class TransmissionSummaryResult { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public partial class TwoFactorAuthentication { }

    /// <summary>
    /// XmlSerializer writes enum members by name, so the numeric values never travel. A name the
    /// service sends that is not listed here makes deserialization of the whole response fail.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public enum StatusType {
        /// <summary>
        /// Unknown comes first and so has the value 0, which makes it the default status of an
        /// unset Result.
        /// </summary>
        Unknown,
        /// <summary>
        /// OK is the only member that marks success; callers compare against it instead of testing
        /// for Fail.
        /// </summary>
        OK,
        Fail,
        /// <summary>
        /// NotFound is separate from Fail, so a missing record can be handled apart from a failed
        /// call.
        /// </summary>
        NotFound,
    }

    /// <summary>
    /// The two query kinds are serialized as their member names, DateRange and Quarter.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://secure.newcropaccounts.com/V7/webservices")]
    public enum TimePeriodQueryType {
        /// <summary>
        /// Adding or reordering members changes their in-process numeric values but not their XML
        /// names.
        /// </summary>
        DateRange,
        Quarter,
    }
}
