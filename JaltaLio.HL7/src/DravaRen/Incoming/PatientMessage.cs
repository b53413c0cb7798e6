/*
 * Declares the properties of an incoming patient message. PatientMessage holds ten holder objects,
 * each gathering the values of one HL7 v2 segment: MSH, EVN, PID, PV1, PV2, PD1, NK1 and GT1, plus
 * lists for IN1 and IN2. Holder properties carry a null segment with all-zero numbers, which sets
 * them apart from leaf tags that name a segment and positions such as PID 5.1. Some tags add
 * HL7Format with a date pattern, a literal such as "ADT", or markers for a bool. Leaf values are
 * strings except for three DateTime, two DateTime? and one bool property.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.DravaRen.Incoming
{
    public class PatientMessage : HL7Message
    {
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public EventInfo Event { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public PatientInfo Patient { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public ProviderInfo Provider { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public ProceduresOfInterestInfo ProceduresOfInterest { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public PrimaryCareProviderInfo PrimaryCareProvider { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public PatientEmergencyContactInfo PatientEmergencyContact { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public PatientGeneralInfo PatientGeneral { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public InsurancePatient1 Insurance1 { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public InsurancePatient2 Insurance2 { get; set; }
    }

    /// <summary>
    /// Maps MSH 3 through 12, skipping 8. MSH 9 is split into 9.1 and 9.2, and their literals "ADT"
    /// and "A04" sit in separate attributes from the "A04" on EventInfo.EventType. A different
    /// event code therefore has to be written in both classes for them to agree.
    /// </summary>
    public class HeaderInfo
    {
        [HL7Data("MSH", 3, 0, 0)]
        public string SendingApplication { get; set; }

        [HL7Data("MSH", 4, 0, 0)]
        public string SendingFacilityName { get; set; }

        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }

        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }

        /// <summary>
        /// This property is a non-nullable DateTime, so it holds DateTime.MinValue until assigned.
        /// The pattern yyyyMMddHHmmss is fourteen digits: four for the year, then two each for
        /// month, day, hour, minute and second.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ADT")]
        public string MessageType { get; set; }

        [HL7Data("MSH", 9, 2, 0)]
        [HL7Format(null, null, "A04")]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P")]
        public string ProcessingId { get; set; }

        /// <summary>
        /// The literal "2.6" is kept as a string, not a number.
        /// </summary>
        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.6")]
        public string VersionId { get; set; }
    }

    public class EventInfo
    {
        [HL7Data("EVN", 1, 0, 0)]
        [HL7Format(null, null, "A04")]
        public string EventType { get; set; }

        /// <summary>
        /// EVN 2 is split so that part 1 is a timestamp with the same fourteen-digit pattern as MSH
        /// 7.
        /// </summary>
        [HL7Data("EVN", 2, 1, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// This VersionId is EVN 2.2 with literal "S". It is a separate value from
        /// HeaderInfo.VersionId, which is MSH 12.
        /// </summary>
        [HL7Data("EVN", 2, 2, 0)]
        [HL7Format(null, null, "S")]
        public string VersionId { get; set; }

        /// <summary>
        /// As a string, the literal "01" keeps its leading zero.
        /// </summary>
        [HL7Data("EVN", 4, 0, 0)]
        [HL7Format(null, null, "01")]
        public string EventReason { get; set; }
    }

    /// <summary>
    /// Flattens PID into positional strings. Composite values such as name (5), race (10), address
    /// (11), language (15), marital status (16) and ethnic group (22) are split into numbered
    /// parts, each with its own property.
    /// </summary>
    public class PatientInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }

        [HL7Data("PID", 3, 1, 0)]
        public string InternalId { get; set; }

        [HL7Data("PID", 3, 2, 0)]
        public string ExternalId { get; set; }

        [HL7Data("PID", 5, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("PID", 5, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("PID", 5, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("PID", 5, 4, 0)]
        public string Title { get; set; }

        /// <summary>
        /// The pattern yyyyMMdd is eight digits with no time. The property is non-nullable, unlike
        /// the DateTime? in the outgoing PatientInfo, so it holds DateTime.MinValue until assigned.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime DateOfBirth { get; set; }

        [HL7Data("PID", 8, 0, 0)]
        public string Sex { get; set; }

        [HL7Data("PID", 10, 1, 0)]
        public string RaceCode { get; set; }

        [HL7Data("PID", 10, 2, 0)]
        public string RaceDescription { get; set; }

        [HL7Data("PID", 11, 1, 0)]
        public string Address { get; set; }

        [HL7Data("PID", 11, 2, 0)]
        public string Apt { get; set; }

        [HL7Data("PID", 11, 3, 0)]
        public string City { get; set; }

        [HL7Data("PID", 11, 4, 0)]
        public string State { get; set; }

        [HL7Data("PID", 11, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("PID", 11, 6, 0)]
        public string Country { get; set; }

        [HL7Data("PID", 11, 7, 0)]
        [HL7Format(null, null, "H")]
        public string AddressTypeCode { get; set; }

        /// <summary>
        /// Email, HomePhone and Cell are tagged PID 13.4, 13.10 and 13.16, so a single PID 13 value
        /// feeds three properties. The outgoing model instead keeps PID 13 as a list of typed
        /// ContactInfo entries.
        /// </summary>
        [HL7Data("PID", 13, 4, 0)]
        public string Email { get; set; }

        [HL7Data("PID", 13, 10, 0)]
        public string HomePhone { get; set; }

        [HL7Data("PID", 13, 16, 0)]
        public string Cell { get; set; }

        /// <summary>
        /// CellPhone1 to CellPhone3 take PID 14 parts 1, 6 and 7. Parts 2 to 5 have no property
        /// here.
        /// </summary>
        [HL7Data("PID", 14, 1, 0)]
        public string CellPhone1 { get; set; }

        [HL7Data("PID", 14, 6, 0)]
        public string CellPhone2 { get; set; }

        [HL7Data("PID", 14, 7, 0)]
        public string CellPhone3 { get; set; }

        [HL7Data("PID", 15, 1, 0)]
        public string LanguageCode { get; set; }

        [HL7Data("PID", 15, 2, 0)]
        public string LanguageDescription { get; set; }

        [HL7Data("PID", 16, 1, 0)]
        public string MaritalStatusCode { get; set; }

        [HL7Data("PID", 16, 2, 0)]
        public string MaritalStatusDescription { get; set; }

        [HL7Data("PID", 17, 0, 0)]
        public string Religion { get; set; }

        [HL7Data("PID", 18, 0, 0)]
        public string ChartId { get; set; }

        [HL7Data("PID", 19, 0, 0)]
        public string SSN { get; set; }

        [HL7Data("PID", 22, 1, 0)]
        public string EthnicGroupCode { get; set; }

        [HL7Data("PID", 22, 2, 0)]
        public string EthnicGroupDescription { get; set; }

        /// <summary>
        /// DeathDate is a raw string with no date pattern. The outgoing PatientInfo types the same
        /// PID 29 as DateTime? with yyyyMMdd.
        /// </summary>
        [HL7Data("PID", 29, 0, 0)]
        public string DeathDate { get; set; }

        /// <summary>
        /// Only "Y" and false are given to HL7Format here. The outgoing PatientInfo passes "N" in
        /// the second slot where this passes null. As a bool, the property is false until set.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", null, false)]
        public bool DeathDateIndicator { get; set; }
    }

    /// <summary>
    /// PV1 3, 7 and 8 are each split into parts. Fields 7 and 8 use the same part numbers (1 for
    /// the id, 2 to 4 for names, 7 for UPIN), so the two provider blocks mirror each other.
    /// </summary>
    public class ProviderInfo
    {
        [HL7Data("PV1", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }

        /// <summary>
        /// Code carries the literal "O" in its format attribute, like the "1" on SetId.
        /// </summary>
        [HL7Data("PV1", 2, 0, 0)]
        [HL7Format(null, null, "O")]
        public string Code { get; set; }

        [HL7Data("PV1", 3, 1, 0)]
        public string ServiceFacilityExternalId { get; set; }

        [HL7Data("PV1", 3, 2, 0)]
        public string ServiceFacilityName { get; set; }

        [HL7Data("PV1", 7, 1, 0)]
        public string ProviderExternalId { get; set; }

        [HL7Data("PV1", 7, 2, 0)]
        public string ProviderLastName { get; set; }

        [HL7Data("PV1", 7, 3, 0)]
        public string ProviderFirstName { get; set; }

        [HL7Data("PV1", 7, 4, 0)]
        public string ProviderMiddleName { get; set; }

        [HL7Data("PV1", 7, 7, 0)]
        public string ProviderUPIN { get; set; }

        [HL7Data("PV1", 8, 1, 0)]
        public string ExtReferringProviderId { get; set; }

        [HL7Data("PV1", 8, 2, 0)]
        public string ReferringProviderLastName { get; set; }

        [HL7Data("PV1", 8, 3, 0)]
        public string ReferringProviderFirstName { get; set; }

        [HL7Data("PV1", 8, 4, 0)]
        public string ReferringProviderMiddleName { get; set; }

        [HL7Data("PV1", 8, 7, 0)]
        public string ReferringProviderUPIN { get; set; }
    }

    /// <summary>
    /// Here PV2 2 is one plain string, whereas the outgoing ProceduresOfInterestInfo holds it as a
    /// list of id and description pairs.
    /// </summary>
    public class ProceduresOfInterestInfo
    {
        [HL7Data("PV2", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }

        [HL7Data("PV2", 2, 0, 0)]
        public string ProceduresOfInterest { get; set; }

        [HL7Data("PV2", 3, 1, 0)]
        public string AppointmentReason { get; set; }

        /// <summary>
        /// Unlike the header timestamps, the PV2 dates are DateTime?, so they can stay null when no
        /// value is set.
        /// </summary>
        [HL7Data("PV2", 8, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentDate { get; set; }

        [HL7Data("PV2", 12, 1, 0)]
        public string AppointmentTypeId { get; set; }

        [HL7Data("PV2", 12, 2, 0)]
        public string AppointmentTypeDescription { get; set; }

        [HL7Data("PV2", 13, 1, 0)]
        public string ReferralSourceId { get; set; }

        [HL7Data("PV2", 13, 2, 0)]
        public string ReferralSourceDescription { get; set; }

        [HL7Data("PV2", 13, 3, 0)]
        public string ReferralDetailId { get; set; }

        [HL7Data("PV2", 13, 4, 0)]
        public string ReferralDetailDescription { get; set; }

        [HL7Data("PV2", 46, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentConfirmationDate { get; set; }
    }

    /// <summary>
    /// Only PD1 4.1 and 4.2 are mapped: the last and first name.
    /// </summary>
    public class PrimaryCareProviderInfo
    {
        [HL7Data("PD1", 4, 1, 0)]
        public string PrimaryCareProviderLastName { get; set; }

        [HL7Data("PD1", 4, 2, 0)]
        public string PrimaryCareProviderFirstName { get; set; }
    }

    /// <summary>
    /// NK1 2 and 4 are split into parts. NK1 5 is taken whole, and NK1 6 is split into parts 1 and
    /// 3, with part 2 unmapped.
    /// </summary>
    public class PatientEmergencyContactInfo
    {
        [HL7Data("NK1", 2, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("NK1", 2, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("NK1", 2, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("NK1", 2, 4, 0)]
        public string NickName { get; set; }

        [HL7Data("NK1", 3, 0, 0)]
        public string RelationShip { get; set; }

        [HL7Data("NK1", 4, 1, 0)]
        public string Address { get; set; }

        [HL7Data("NK1", 4, 2, 0)]
        public string Apt { get; set; }

        [HL7Data("NK1", 4, 3, 0)]
        public string City { get; set; }

        [HL7Data("NK1", 4, 4, 0)]
        public string State { get; set; }

        [HL7Data("NK1", 4, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("NK1", 5, 0, 0)]
        public string HomePhone { get; set; }

        [HL7Data("NK1", 6, 1, 0)]
        public string CellPhone { get; set; }

        [HL7Data("NK1", 6, 3, 0)]
        public string WorkPhone { get; set; }
    }

    /// <summary>
    /// Maps GT1. Unlike PatientInfo, DateOfBirth here is a string at GT1 8, so no date pattern
    /// applies to it.
    /// </summary>
    public class PatientGeneralInfo
    {
        [HL7Data("GT1", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }

        [HL7Data("GT1", 3, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("GT1", 3, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("GT1", 3, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("GT1", 4, 0, 0)]
        public string NickName { get; set; }

        [HL7Data("GT1", 5, 1, 0)]
        public string Address { get; set; }

        [HL7Data("GT1", 5, 2, 0)]
        public string Apt { get; set; }

        [HL7Data("GT1", 5, 3, 0)]
        public string City { get; set; }

        [HL7Data("GT1", 5, 4, 0)]
        public string State { get; set; }

        [HL7Data("GT1", 5, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("GT1", 5, 6, 0)]
        public string CountryCode { get; set; }

        /// <summary>
        /// PatientHomePhone1 to PatientHomePhone3 take GT1 6 parts 1, 6 and 7, the same split used
        /// for the cell phones at PID 14.
        /// </summary>
        [HL7Data("GT1", 6, 1, 0)]
        public string PatientHomePhone1 { get; set; }

        [HL7Data("GT1", 6, 6, 0)]
        public string PatientHomePhone2 { get; set; }

        [HL7Data("GT1", 6, 7, 0)]
        public string PatientHomePhone3 { get; set; }

        /// <summary>
        /// GT1 7 uses parts 1, 2, 6 and 7, which adds part 2 compared with the home phones above.
        /// </summary>
        [HL7Data("GT1", 7, 1, 0)]
        public string PatientCellPhone1 { get; set; }

        [HL7Data("GT1", 7, 2, 0)]
        public string PatientCellPhone2 { get; set; }

        [HL7Data("GT1", 7, 6, 0)]
        public string PatientCellPhone3 { get; set; }

        [HL7Data("GT1", 7, 7, 0)]
        public string PatientCellPhone4 { get; set; }

        [HL7Data("GT1", 8, 0, 0)]
        public string DateOfBirth { get; set; }

        [HL7Data("GT1", 9, 0, 0)]
        public string Sex { get; set; }

        [HL7Data("GT1", 11, 1, 0)]
        public string RelationShip1 { get; set; }

        [HL7Data("GT1", 11, 2, 0)]
        public string RelationShip2 { get; set; }

        [HL7Data("GT1", 12, 0, 0)]
        public string SSN { get; set; }

        [HL7Data("GT1", 14, 0, 0)]
        public string RetiredDate { get; set; }

        [HL7Data("GT1", 16, 0, 0)]
        public string Employer { get; set; }

        [HL7Data("GT1", 17, 1, 0)]
        public string EmployerAddress { get; set; }

        [HL7Data("GT1", 17, 3, 0)]
        public string EmployerCity { get; set; }

        [HL7Data("GT1", 17, 4, 0)]
        public string EmployerState { get; set; }

        [HL7Data("GT1", 17, 5, 0)]
        public string EmployerZip { get; set; }

        [HL7Data("GT1", 17, 6, 0)]
        public string EmployerCountryCode { get; set; }

        /// <summary>
        /// EmployerFax, EmployerPhone1, EmployerPhone2 and Ext1 all come from GT1 18, at parts 1,
        /// 6, 7 and 8.
        /// </summary>
        [HL7Data("GT1", 18, 1, 0)]
        public string EmployerFax { get; set; }

        [HL7Data("GT1", 18, 6, 0)]
        public string EmployerPhone1 { get; set; }

        [HL7Data("GT1", 18, 7, 0)]
        public string EmployerPhone2 { get; set; }

        [HL7Data("GT1", 18, 8, 0)]
        public string Ext1 { get; set; }

        [HL7Data("GT1", 20, 0, 0)]
        public string EmployeeStatusText { get; set; }

        [HL7Data("GT1", 49, 0, 0)]
        public string Occupation { get; set; }
    }

    /// <summary>
    /// The list is tagged IN1 with zero positions, the same shape as the OBX list in
    /// DocumentMessage. IN1 and IN2 are held in separate holders on PatientMessage.
    /// </summary>
    public class InsurancePatient1
    {
        [HL7Data("IN1", 0, 0, 0)]
        public List<InsuranceInfo1> InsuranceRecord1 { get; set; }
    }

    public class InsurancePatient2
    {
        [HL7Data("IN2", 0, 0, 0)]
        public List<InsuranceInfo2> InsuranceRecord2 { get; set; }
    }
}
