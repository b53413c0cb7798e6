/*
 * Declares the prescribe service's data as classes of plain auto-properties plus two enums; none
 * holds logic, so callers fill and read every value. Prescriber, StaffUser and Location each tie
 * to a Practice through PracticeId and carry JaltaLioId beside a JaltaLioIdOverride string. Dates
 * that may be missing are nullable DateTime, while non-nullable ones read as DateTime.MinValue
 * when never set. The enums are stored as numbers, so their members' values must stay fixed.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    // Data of the prescribe service: the rows it keeps for practices, prescribers, staff and
    // locations, and what it sends to and reads back from the e-prescribing web services.

    /// <summary>
    /// The prescriber as the prescribe service stores it (prescribeservice.prescribers).
    /// </summary>
    public class Prescriber
    {
        public int PrescriberId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Middle { get; set; }
        public string DeaNumber { get; set; }
        /// <summary>
        /// DeaActive and DeaExpirationDate are both non-nullable, so a prescriber without a DEA
        /// number still holds false and DateTime.MinValue.
        /// </summary>
        public bool DeaActive { get; set; }
        public DateTime DeaExpirationDate { get; set; }
        public string NpiNumber { get; set; }
        public string Upin { get; set; }
        public string LicenseState { get; set; }
        public string LicenseNumber { get; set; }
        public string FreeFormCredentials { get; set; }
        /// <summary>
        /// A plain int that is 0 when not set; the override is a separate string, and nothing here
        /// links the two.
        /// </summary>
        public int JaltaLioId { get; set; }
        public string JaltaLioIdOverride { get; set; }
        public int PracticeId { get; set; }
        /// <summary>
        /// Nullable, unlike Patient.DateOfBirth, so an unknown birth date can stay null.
        /// </summary>
        public DateTime? DOB { get; set; }
        public string Email { get; set; }
        public int Credential { get; set; }
        /// <summary>
        /// These fields repeat practice details on the prescriber row itself, apart from the
        /// Practice record that PracticeId points to.
        /// </summary>
        public string PracticeAddress { get; set; }
        public string PracticePhone { get; set; }
        public string PracticeFax { get; set; }
        public string PracticeEmail { get; set; }
        public string PracticeWebsite { get; set; }
        public string PracticeCity { get; set; }
        public string PracticeState { get; set; }
        public string PracticeZip { get; set; }
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// An unset status reads as IdentityProofingStatus.Empty, the member numbered 0.
        /// </summary>
        public IdentityProofingStatus Status { get; set; }
        public bool Disabled { get; set; }
        public string User { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>
    /// A staff user of the prescribe service: names plus the same id and practice link as
    /// Prescriber, with no credentials.
    /// </summary>
    public class StaffUser
    {
        public int StaffUserId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int JaltaLioId { get; set; }
        public string JaltaLioIdOverride { get; set; }
        public int PracticeId { get; set; }
    }

    /// <summary>
    /// A practice location with its own address and phone fields, shaped like those of Practice but
    /// with no Apt.
    /// </summary>
    public class Location
    {
        public int LocationId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Zip4 { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public int JaltaLioId { get; set; }
        public string JaltaLioIdOverride { get; set; }
        public int PracticeId { get; set; }
    }

    /// <summary>
    /// The patient sent with a prescription script.
    /// </summary>
    public class Patient
    {
        public int JaltaLioId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Middle { get; set; }
        public string PatientNumber { get; set; }
        public string Memo { get; set; }
        public string Address { get; set; }
        public string Apt { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Zip4 { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string CellPhone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Non-nullable, so a patient sent without a birth date carries DateTime.MinValue.
        /// </summary>
        public DateTime DateOfBirth { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Height and weight are text with their units in separate properties, so no conversion
        /// happens here.
        /// </summary>
        public string Height { get; set; }
        public string HeightUnits { get; set; }
        public string Weight { get; set; }
        public string WeightUnits { get; set; }
    }

    /// <summary>
    /// A coded allergy of a patient; PatientFreeTextAllergy holds the same text, severity and
    /// comment without the concept or id fields.
    /// </summary>
    public class PatientAllergy
    {
        public int AllergyId { get; set; }
        public string Allergy { get; set; }
        public DateTime EntryDate { get; set; }
        public string ConceptType { get; set; }
        /// <summary>
        /// An int here, while Allergy.ConceptId is a string.
        /// </summary>
        public int ConceptId { get; set; }
        public string Severity { get; set; }
        public string Comment { get; set; }
        public int JaltaLioId { get; set; }
        public string DBTypeId { get; set; }
    }

    public class PatientFreeTextAllergy
    {
        public string Allergy { get; set; }
        public string Severity { get; set; }
        public string Comment { get; set; }
        public int JaltaLioId { get; set; }
    }

    public class PatientMedication
    {
        /// <summary>
        /// Text, as is every PrescriptionGuid in this file.
        /// </summary>
        public string PrescriptionGuid { get; set; }
        public DateTime PrescribedDate { get; set; }
        public string PrescriberName { get; set; }
        public string Dispense { get; set; }
        public string AdditionalInstructions { get; set; }
        /// <summary>
        /// RefillCount is an int here, whereas PrescriptionDetail.Refills and RefillRequest.Refills
        /// are strings.
        /// </summary>
        public int RefillCount { get; set; }
        public int DrugId { get; set; }
        public string DrugName { get; set; }
        public int JaltaLioId { get; set; }
        public string DBTypeId { get; set; }
    }

    public class Pharmacy
    {
        public string Guid { get; set; }
        /// <summary>
        /// The Guid string and the nullable ID are separate keys, and either can be set without the
        /// other.
        /// </summary>
        public int? ID { get; set; }
        public string Status { get; set; }
        public string NCPDP { get; set; }
        public string Store { get; set; }
        public string StoreName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Telephone1 { get; set; }
        public string Telephone2 { get; set; }
        public string Fax { get; set; }
        public string PhoneAlt1 { get; set; }
        public string PhoneAlt2 { get; set; }
        public string PhoneAlt3 { get; set; }
        public string PhoneAlt4 { get; set; }
        public string PhoneAlt5 { get; set; }
        public string City { get; set; }
        /// <summary>
        /// StateID is nullable and StateAbbr is separate text, so both forms of the state can be
        /// held together.
        /// </summary>
        public int? StateID { get; set; }
        public string Zip { get; set; }
        public DateTime? TouchDate { get; set; }
        public string StateAbbr { get; set; }
        public int? TypeID { get; set; }
        public int? DetailTypeID { get; set; }
    }

    public class Allergy
    {
        /// <summary>
        /// The only required number of an allergy entry; every other field is text or a nullable
        /// date.
        /// </summary>
        public int CompositeAllergyId { get; set; }
        public string Source { get; set; }
        public string ConceptId { get; set; }
        public string ConceptType { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public DateTime? TouchDate { get; set; }
    }

    /// <summary>
    /// Pairs a DrugID with its DrugInfo text, the same two values Medication holds among its other
    /// columns.
    /// </summary>
    public class MedicationInfo
    {
        public int DrugID { get; set; }
        public string DrugInfo { get; set; }
    }

    public class ProviderCredential
    {
        public int ProviderCredentialId { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A license row with its own Id, tied to a prescriber by PrescriberId and kept apart from
    /// Prescriber.LicenseNumber.
    /// </summary>
    public class PrescriberLicense
    {
        public int Id { get; set; }
        public int PrescriberId { get; set; }
        public string License { get; set; }
    }

    public class PrescriberLocationNetwork
    {
        public int PrescriberLocationNetworkId { get; set; }
        public int PrescriberLocationId { get; set; }
        public int NetworkId { get; set; }
        public string RegistrationStatus { get; set; }
        /// <summary>
        /// Start and stop times are nullable, so either end of the registration period may be
        /// absent.
        /// </summary>
        public DateTime? StartDateTime { get; set; }
        public DateTime? StopDateTime { get; set; }
    }

    public class RegisterPrescriberLocationResult
    {
        /// <summary>
        /// Error and Warning are independent flags, each with its own message, so a result may
        /// carry both or neither.
        /// </summary>
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public bool Warning { get; set; }
        public string WarningMessage { get; set; }
    }

    /// <summary>
    /// A prescription of the daily script report.
    /// </summary>
    public class Prescription
    {
        public string PrescriptionGuid { get; set; }
        public string Type { get; set; }
        public DateTime PrescriptionDate { get; set; }
        /// <summary>
        /// Kept as a string beside PrescriptionGuid; Type is also free text, not an enum of this
        /// file.
        /// </summary>
        public string RefillRequestGuid { get; set; }
    }

    /// <summary>
    /// A prescription of the patient's medication history, as the prescriptions download reads it.
    /// </summary>
    public class PrescriptionDetail
    {
        public string PrescriptionGuid { get; set; }
        /// <summary>
        /// OriginalPrescriptionGuid and OrderGuid are further guids kept as text next to
        /// PrescriptionGuid.
        /// </summary>
        public string OriginalPrescriptionGuid { get; set; }
        public string OrderGuid { get; set; }
        public DateTime PrescriptionDate { get; set; }
        public string Archive { get; set; }
        public int PrescriberId { get; set; }
        /// <summary>
        /// A second prescriber id beside PrescriberId; it is non-nullable like that id, so an
        /// absent value reads as 0.
        /// </summary>
        public int PrescriberMidLevelId { get; set; }
        public string PrescriberName { get; set; }
        public int UserId { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// DrugId is text here, while Medication, MedicationInfo and PatientMedication hold the
        /// drug id as an int.
        /// </summary>
        public string DrugId { get; set; }
        public string DrugInfo { get; set; }
        public string Dispense { get; set; }
        public string ScheduleLevel { get; set; }
        public string ScheduleLevel2 { get; set; }
        public string Instructions { get; set; }
        public string AdditionalInstructions { get; set; }
        public string Refills { get; set; }
        public string Status { get; set; }
        public string Destination { get; set; }
        public string PharmacyNCPDP { get; set; }
        public string DrugTypeId { get; set; }
        public string PrintLeaflet { get; set; }
        public int CMedicationId { get; set; }
        public string NDC { get; set; }
    }

    /// <summary>
    /// A renewal request a pharmacy sent, as the refill requests download reads it.
    /// </summary>
    public class RefillRequest
    {
        /// <summary>
        /// The request id is text, unlike the int PrescriberId, LocationId and PatientId beside it.
        /// </summary>
        public string RefillRequestId { get; set; }
        public DateTime Date { get; set; }
        public int PrescriberId { get; set; }
        public string PrescriberName { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int PatientId { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        /// <summary>
        /// PatientDOB is non-nullable here, so a missing birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime PatientDOB { get; set; }
        public string DrugInfo { get; set; }
        public string PharmacyNCPDP { get; set; }
        public string Dispense { get; set; }
        public string Refills { get; set; }
    }

    public class RefillRequestStatus
    {
        public string ResponseCode { get; set; }
        public string ResponseCodeDetail { get; set; }
        public string ResponseFreeText { get; set; }
        /// <summary>
        /// ResponseDateTime is nullable, so a status may carry no time.
        /// </summary>
        public DateTime? ResponseDateTime { get; set; }
        public string SentStatus { get; set; }
        public string SentStatusMessage { get; set; }
        public string PrescriptionGuid { get; set; }
    }

    /// <summary>
    /// Identity proofing state of a prescriber, stored as its number in the Status column.
    /// </summary>
    public enum IdentityProofingStatus
    {
        /// <summary>
        /// Members take 0 to 6 in declaration order because none has an explicit value. Adding or
        /// moving one renumbers every later member and changes what stored Status numbers mean.
        /// </summary>
        Empty,
        Requested,
        Filled,
        Confirmed,
        Disabled,
        NotFound,
        Call,
    }

    /// <summary>
    /// Kind of a logged prescription script request, stored as its number.
    /// </summary>
    public enum RXOrderXmlRequestType
    {
        /// <summary>
        /// Numbering starts at 1, so a stored 0 matches no member.
        /// </summary>
        NEW_RX_REQUEST = 1,
        RESPOND_TO_REFILL_REQUEST = 2,
    }
}
