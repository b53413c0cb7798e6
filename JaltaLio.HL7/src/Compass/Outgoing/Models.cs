/*
 * Maps outgoing HL7 v2 messages onto plain properties. Each leaf property has an HL7Data attribute
 * that names a segment, a field and a component. Some also have an HL7Format attribute with a date
 * pattern, yes/no text or a fixed value such as "ADT" or "2.6". AckMessage and PatientMessage
 * derive from HL7Message and hold section objects under HL7Data attributes with a null segment
 * name, so the segment comes from each section's own properties. Whole fields use the form (field,
 * 0, 0) and single components use (field, n), and list item classes repeat their parent's segment
 * and field. No code here builds text: the classes only hold values and position metadata.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.Compass.Outgoing {
    /// <summary>
    /// Acknowledgement built from MSH, MSA and ERR segments.
    /// </summary>
    public class AckMessage : HL7Message {
        /// <summary>
        /// The three sections have a null segment name, so their segments come from their own
        /// property attributes: MSH for Header, MSA for Ack and ERR for AckError.
        /// </summary>
        [HL7Data(null, 0, 0)]
        public HeaderAckInfo Header { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public AckInfo Ack { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public AckErrorInfo AckError { get; set; }
    }
    /// <summary>
    /// Matches HeaderInfo position for position from MSH-3 to MSH-12, except for the date-only
    /// Timestamp and the fixed "ACK" message code; no property maps MSH-8.
    /// </summary>
    public class HeaderAckInfo {
        [HL7Data("MSH", 3, 0, 0)]
        public string SendingApplication { get; set; }
        [HL7Data("MSH", 4, 0, 0)]
        public string SendingFacilityName { get; set; }
        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }
        /// <summary>
        /// The acknowledgement timestamp holds the date only (yyyyMMdd), unlike HeaderInfo, which
        /// keeps time to the second.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// MSH-9 is a composite field, with the message code in component 1 and the trigger event
        /// in component 2, so the fixed "ACK" and "A04" together form ACK^A04 under the usual ^
        /// component separator.
        /// </summary>
        [HL7Data("MSH", 9, 1)]
        [HL7Format(null, null, "ACK")]
        public string MessageType { get; set; }
        [HL7Data("MSH", 9, 2)]
        [HL7Format(null, null, "A04")]
        public string EventType { get; set; }
        /// <summary>
        /// MSH-10 is this acknowledgement's own control id; the id of the message being answered
        /// goes in AckInfo.MessageControl, which is MSA-2.
        /// </summary>
        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }
        /// <summary>
        /// The fixed "P" is the HL7 processing id for production and "2.6" is the version id;
        /// HeaderInfo fixes the same two values.
        /// </summary>
        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P")]
        public string ProcessingId { get; set; }
        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.6")]
        public string VersionId { get; set; }
    }
    public class AckInfo {
        /// <summary>
        /// MSA-1 holds the HL7 acknowledgement code, such as AA for accepted, AE for error or AR
        /// for rejected; it has no HL7Format value, so it stays empty unless it is set.
        /// </summary>
        [HL7Data("MSA", 1, 0, 0)]
        public string Result { get; set; }
        [HL7Data("MSA", 2, 0, 0)]
        public string MessageControl { get; set; }
    }
    /// <summary>
    /// ERR field 1 holds the error text as one unsplit string.
    /// </summary>
    public class AckErrorInfo {
        /// <summary>
        /// Only ERR-1 is mapped, so every other ERR field stays empty.
        /// </summary>
        [HL7Data("ERR", 1, 0, 0)]
        public string ErrorText { get; set; }
    }
    /// <summary>
    /// ChargeInfo and Insurance are lists, so the message can carry several FT1 and insurance
    /// entries.
    /// </summary>
    public class PatientMessage : HL7Message {
        /// <summary>
        /// The section properties cover MSH, EVN, PID, PV1 and GT1 in that order of declaration,
        /// followed by the FT1 charge list.
        /// </summary>
        [HL7Data(null, 0, 0)]
        public HeaderInfo Header { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public EventInfo Event { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public PatientInfo Patient { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public ProviderInfo Provider { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public PatientGeneralInfo PatientGeneral { get; set; }
        /// <summary>
        /// A null segment name means the list items supply their own segment fields.
        /// </summary>
        [HL7Data(null, 0)]
        public List<ChargeInfoDetail> ChargeInfo { get; set; }
        [HL7Data(null, 0)]
        public List<InsuranceInfo> Insurance { get; set; }
    }
    /// <summary>
    /// MSH header for the ADT message, where the fixed values make MSH-9 ADT^A04; the sender,
    /// receiver and MessageControl fields have no fixed value and stay empty unless set.
    /// </summary>
    public class HeaderInfo {
        [HL7Data("MSH", 3, 0, 0)]
        public string SendingApplication { get; set; }
        [HL7Data("MSH", 4, 0, 0)]
        public string SendingFacilityName { get; set; }
        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }
        /// <summary>
        /// yyyyMMddHHmmss gives 14 digits, against the 8 of yyyyMMdd; because the property is a
        /// non-nullable DateTime, an unset value is DateTime.MinValue, not null.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }
        [HL7Data("MSH", 9, 1)]
        [HL7Format(null, null, "ADT")]
        public string MessageType { get; set; }
        [HL7Data("MSH", 9, 2)]
        [HL7Format(null, null, "A04")]
        public string EventType { get; set; }
        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }
        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P")]
        public string ProcessingId { get; set; }
        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.6")]
        public string VersionId { get; set; }
    }
    /// <summary>
    /// EVN-1 repeats the "A04" fixed in HeaderInfo.EventType, so changing the trigger event means
    /// changing both attributes.
    /// </summary>
    public class EventInfo {
        [HL7Data("EVN", 1, 0, 0)]
        [HL7Format(null, null, "A04")]
        public string EventType { get; set; }
        /// <summary>
        /// EVN-2 is split into two components: component 1 holds the 14-digit timestamp and
        /// component 2 holds the fixed "S" in VersionId.
        /// </summary>
        [HL7Data("EVN", 2, 1)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }
        [HL7Data("EVN", 2, 2)]
        [HL7Format(null, null, "S")]
        public string VersionId { get; set; }
        [HL7Data("EVN", 4, 0, 0)]
        [HL7Format(null, null, "01")]
        public string EventReason { get; set; }
    }
    /// <summary>
    /// PatientInfo SetId takes "1" through HL7Format; note field 2 is InternalId and field 3 is
    /// ExternalId here, the reverse of the 2.3.1 model.
    /// </summary>
    public class PatientInfo {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("PID", 2, 0, 0)]
        public string InternalId { get; set; }
        [HL7Data("PID", 3, 0, 0)]
        public string ExternalId { get; set; }
        /// <summary>
        /// The PID-5 name parts take components 1 to 3, while Title uses the three-number form (5,
        /// 4, 0), unlike its neighbours.
        /// </summary>
        [HL7Data("PID", 5, 1)]
        public string LastName { get; set; }
        [HL7Data("PID", 5, 2)]
        public string FirstName { get; set; }
        [HL7Data("PID", 5, 3)]
        public string MiddleName { get; set; }
        [HL7Data("PID", 5, 4, 0)]
        public string Title { get; set; }
        /// <summary>
        /// DateOfBirth and DeathDate are nullable here, so an unknown date can be left null instead
        /// of DateTime.MinValue.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DateOfBirth { get; set; }
        [HL7Data("PID", 8, 0, 0)]
        public string Sex { get; set; }
        [HL7Data("PID", 10, 1)]
        public string RaceCode { get; set; }
        [HL7Data("PID", 10, 2)]
        public string RaceDescription { get; set; }
        /// <summary>
        /// PID-11 components 1 to 5 follow the HL7 address order of street, other designator, city,
        /// state and postal code; country, component 6, is not mapped here.
        /// </summary>
        [HL7Data("PID", 11, 1)]
        public string Address { get; set; }
        [HL7Data("PID", 11, 2)]
        public string Apt { get; set; }
        [HL7Data("PID", 11, 3)]
        public string City { get; set; }
        [HL7Data("PID", 11, 4)]
        public string State { get; set; }
        [HL7Data("PID", 11, 5)]
        public string Zip { get; set; }
        /// <summary>
        /// Each ContactInfo fills components 1 and 4 of field 13, which keeps several phone and
        /// email entries apart.
        /// </summary>
        [HL7Data("PID", 13, 0)]
        public List<ContactInfo> PatientContact { get; set; }
        [HL7Data("PID", 14, 0, 0)]
        public string WorkPhone { get; set; }
        [HL7Data("PID", 15, 1)]
        public string LanguageCode { get; set; }
        [HL7Data("PID", 15, 2)]
        public string LanguageDescription { get; set; }
        [HL7Data("PID", 16, 1)]
        public string MaritalStatusCode { get; set; }
        [HL7Data("PID", 16, 2)]
        public string MaritalStatusDescription { get; set; }
        [HL7Data("PID", 19, 0, 0)]
        public string SocialSecurityNumber { get; set; }
        [HL7Data("PID", 22, 1)]
        public string EthnicGroupCode { get; set; }
        [HL7Data("PID", 22, 2)]
        public string EthnicGroupDescription { get; set; }
        [HL7Data("PID", 29, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DeathDate { get; set; }
        /// <summary>
        /// This is a plain bool paired with the HL7Format values "Y" and "N", matching the yes/no
        /// indicator of PID-30; unlike DeathDate it cannot be null and defaults to false.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", "N")]
        public bool DeathDateIndicator { get; set; }
    }
    /// <summary>
    /// The fixed "O" in PV1-2 is the HL7 patient class for outpatient, and SetId is fixed to "1".
    /// </summary>
    public class ProviderInfo {
        [HL7Data("PV1", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("PV1", 2, 0, 0)]
        [HL7Format(null, null, "O")]
        public string Code { get; set; }
        /// <summary>
        /// PV1-3 location puts the facility's external id in component 1 and its name in component
        /// 2.
        /// </summary>
        [HL7Data("PV1", 3, 1)]
        public string ServiceFacilityExternalId { get; set; }
        [HL7Data("PV1", 3, 2)]
        public string ServiceFacilityName { get; set; }
        /// <summary>
        /// The PV1-7 components 1 to 4 hold the provider id and name parts and components 7 and 8
        /// follow; no property maps components 5 and 6, so they stay empty.
        /// </summary>
        [HL7Data("PV1", 7, 1)]
        public string ProviderExternalId { get; set; }
        [HL7Data("PV1", 7, 2)]
        public string ProviderLastName { get; set; }
        [HL7Data("PV1", 7, 3)]
        public string ProviderFirstName { get; set; }
        [HL7Data("PV1", 7, 4)]
        public string ProviderMiddleName { get; set; }
        /// <summary>
        /// Component 8 takes "NPI" through HL7Format, naming the identifier type of the provider
        /// number in component 7.
        /// </summary>
        [HL7Data("PV1", 7, 7)]
        public string ProviderNPI { get; set; }
        [HL7Data("PV1", 7, 8)]
        [HL7Format(null, null, "NPI")]
        public string ProviderCode { get; set; }
        /// <summary>
        /// PV1-8 carries the referring NPI in component 1 and the name in components 2 to 4, and
        /// has no identifier-type component, unlike PV1-7.
        /// </summary>
        [HL7Data("PV1", 8, 1)]
        public string ReferringProviderNPI { get; set; }
        [HL7Data("PV1", 8, 2)]
        public string ReferringProviderLastName { get; set; }
        [HL7Data("PV1", 8, 3)]
        public string ReferringProviderFirstName { get; set; }
        [HL7Data("PV1", 8, 4)]
        public string ReferringProviderMiddleName { get; set; }
    }
    /// <summary>
    /// Guarantor GT1 segment for the patient message; SetId takes "1" through HL7Format.
    /// </summary>
    public class PatientGeneralInfo {
        [HL7Data("GT1", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("GT1", 3, 1)]
        public string LastName { get; set; }
        [HL7Data("GT1", 3, 2)]
        public string FirstName { get; set; }
        [HL7Data("GT1", 3, 3)]
        public string MiddleName { get; set; }
        /// <summary>
        /// GT1-5 maps all six address components, including country in component 6, where PID-11
        /// stops at component 5.
        /// </summary>
        [HL7Data("GT1", 5, 1)]
        public string Address { get; set; }
        [HL7Data("GT1", 5, 2)]
        public string Apt { get; set; }
        [HL7Data("GT1", 5, 3)]
        public string City { get; set; }
        [HL7Data("GT1", 5, 4)]
        public string State { get; set; }
        [HL7Data("GT1", 5, 5)]
        public string Zip { get; set; }
        [HL7Data("GT1", 5, 6)]
        public string CountryCode { get; set; }
        [HL7Data("GT1", 6, 0, 0)]
        public string PatientHomePhone { get; set; }
        [HL7Data("GT1", 7, 0, 0)]
        public string PatientCellPhone { get; set; }
        [HL7Data("GT1", 8, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DateOfBirth { get; set; }
        [HL7Data("GT1", 9, 0, 0)]
        public string Sex { get; set; }
        [HL7Data("GT1", 11, 0, 0)]
        public string RelationShip { get; set; }
        [HL7Data("GT1", 12, 0, 0)]
        public string SSN { get; set; }
        [HL7Data("GT1", 16, 0, 0)]
        public string Employer { get; set; }
        /// <summary>
        /// GT1-17 skips component 2, so the employer address has no apartment or suite part.
        /// </summary>
        [HL7Data("GT1", 17, 1)]
        public string EmployerAddress { get; set; }
        [HL7Data("GT1", 17, 3)]
        public string EmployerCity { get; set; }
        [HL7Data("GT1", 17, 4)]
        public string EmployerState { get; set; }
        [HL7Data("GT1", 17, 5)]
        public string EmployerZip { get; set; }
        [HL7Data("GT1", 17, 6)]
        public string EmployerCountryCode { get; set; }
        /// <summary>
        /// Employer phone is component 1 of field 18 and the extension is component 8.
        /// </summary>
        [HL7Data("GT1", 18, 1)]
        public string EmployerPhone { get; set; }
        [HL7Data("GT1", 18, 8)]
        public string Ext1 { get; set; }
        [HL7Data("GT1", 20, 0, 0)]
        public string EmployeeStatusText { get; set; }
        [HL7Data("GT1", 49, 0, 0)]
        public string Occupation { get; set; }
    }
    /// <summary>
    /// Item class for PatientInfo.PatientContact; its attributes repeat the parent's PID field 13,
    /// so each entry's number and email land as components of that field.
    /// </summary>
    public class ContactInfo {
        [HL7Data("PID", 13, 1)]
        public string Number { get; set; }
        [HL7Data("PID", 13, 4)]
        public string EmailAddress { get; set; }
    }
    /// <summary>
    /// One FT1 charge line; Code takes "CG" through HL7Format and the date fields differ in format,
    /// date only for BillDate and to the second for Timestamp.
    /// </summary>
    public class ChargeInfoDetail {
        /// <summary>
        /// Unlike the SetId fields elsewhere, SeqId has no fixed value, so each charge line's
        /// sequence number is empty unless set on that item.
        /// </summary>
        [HL7Data("FT1", 1, 0, 0)]
        public string SeqId { get; set; }
        [HL7Data("FT1", 2, 0, 0)]
        public string PatientBillId { get; set; }
        [HL7Data("FT1", 4, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? BillDate { get; set; }
        /// <summary>
        /// BillDate is nullable, but Timestamp is a plain DateTime, so an unset Timestamp becomes
        /// DateTime.MinValue instead of being left empty.
        /// </summary>
        [HL7Data("FT1", 5, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }
        [HL7Data("FT1", 7, 0, 0)]
        [HL7Format(null, null, "CG")]
        public string Code { get; set; }
        [HL7Data("FT1", 8, 0, 0)]
        public string BillName { get; set; }
        /// <summary>
        /// Quantity and Amount are strings, so any number formatting, such as decimal places, is up
        /// to the code that fills them.
        /// </summary>
        [HL7Data("FT1", 10, 0, 0)]
        public string Quantity { get; set; }
        [HL7Data("FT1", 11, 0, 0)]
        public string Amount { get; set; }
        [HL7Data("FT1", 16, 0, 0)]
        public string FacilityName { get; set; }
        [HL7Data("FT1", 18, 0, 0)]
        public string PatientType { get; set; }
        /// <summary>
        /// Each DiagInfo fills components 1 and 3 of field 19, so one charge can list several
        /// diagnoses.
        /// </summary>
        [HL7Data("FT1", 19, 0, 0)]
        public List<DiagInfo> Diags { get; set; }
        [HL7Data("FT1", 25, 0, 0)]
        public string ProcCode { get; set; }
        /// <summary>
        /// Each ModifierInfo fills component 1 of field 26, so a procedure can carry several
        /// modifiers.
        /// </summary>
        [HL7Data("FT1", 26, 0, 0)]
        public List<ModifierInfo> Modifiers { get; set; }
    }
    /// <summary>
    /// Item class for ChargeInfoDetail.Diags; no property maps component 2 of FT1-19, so each entry
    /// carries only the code and the code version.
    /// </summary>
    public class DiagInfo {
        [HL7Data("FT1", 19, 1)]
        public string DiagCode { get; set; }
        [HL7Data("FT1", 19, 3)]
        public string DiagCodeVersion { get; set; }
    }
    /// <summary>
    /// Item class for ChargeInfoDetail.Modifiers; each entry fills a single component of FT1-26.
    /// </summary>
    public class ModifierInfo {
        [HL7Data("FT1", 26, 1)]
        public string Modifier { get; set; }
    }
    public class InsuranceInfo {

    }
}
