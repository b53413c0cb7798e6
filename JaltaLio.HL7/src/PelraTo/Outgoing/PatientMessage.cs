/*
 * Outgoing patient message built from nested objects: an MSH header, an EVN event, a PID patient,
 * a GT1 guarantor, a list of insurance entries and a PV1 visit. The properties on PatientMessage
 * carry a null segment and zero positions, and each nested class names its own segment and
 * positions. Insurance is typed as List<InsuranceInfo>, so InsuranceInfo1 (IN1) and InsuranceInfo2
 * (IN2) objects share one list. The header and event timestamps are non-nullable DateTime values;
 * the other dates are nullable, each formatted by its HL7Format pattern.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.PelraTo.Outgoing
{
    public class PatientMessage : HL7Message
    {
        [HL7Data(null, 0, 0)]
        public HeaderInfo Header { get; set; }

        [HL7Data(null, 0, 0)]
        public EventInfo Event { get; set; }

        [HL7Data(null, 0, 0)]
        public PatientInfo Patient { get; set; }

        [HL7Data(null, 0, 0)]
        public PatientGeneralInfo PatientGeneral { get; set; }

        [HL7Data(null, 0, 0)]
        public List<InsuranceInfo> Insurance { get; set; }

        [HL7Data(null, 0, 0)]
        public ProviderInfo Provider { get; set; }
    }

    /// <summary>
    /// The literals ADT, A04, P and 2.3 fill MSH-9.1, MSH-9.2, MSH-11 and MSH-12, while the EVN-1
    /// literal below is A08.
    /// </summary>
    public class HeaderInfo
    {
        [HL7Data("MSH", 3, 0)]
        public string SendingApplication { get; set; }

        [HL7Data("MSH", 4, 0)]
        public string SendingFacilityName { get; set; }

        [HL7Data("MSH", 5, 0)]
        public string RecevingApplication { get; set; }

        [HL7Data("MSH", 6, 0)]
        public string RecevingFacility { get; set; }

        [HL7Data("MSH", 7, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("MSH", 9, 1)]
        [HL7Format(null, null, "ADT", null)]
        public string MessageType { get; set; }

        [HL7Data("MSH", 9, 2)]
        [HL7Format(null, null, "A04", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0)]
        [HL7Format(null, null, "P", null)]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12, 0)]
        [HL7Format(null, null, "2.3", null)]
        public string VersionId { get; set; }
    }

    public class EventInfo
    {
        [HL7Data("EVN", 1, 0)]
        [HL7Format(null, null, "A08", null)]
        public string EventType { get; set; }

        /// <summary>
        /// EVN-2 is split into components: the time goes in component 1 and the literal "S" in
        /// component 2. In HL7's TS type that component is the degree of precision, and "S" means
        /// seconds, matching the fourteen-digit yyyyMMddHHmmss pattern.
        /// </summary>
        [HL7Data("EVN", 2, 1)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("EVN", 2, 2)]
        [HL7Format(null, null, "S", null)]
        public string VersionId { get; set; }

        [HL7Data("EVN", 4, 0)]
        [HL7Format(null, null, "01", null)]
        public string EventReason { get; set; }
    }

    public class PatientInfo
    {

        [HL7Data("PID", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("PID", 2, 0)]
        public string ExternalId { get; set; }

        [HL7Data("PID", 3, 0)]
        public string InternalId { get; set; }

        [HL7Data("PID", 5, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("PID", 5, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("PID", 5, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("PID", 5, 4, 0)]
        public string Title { get; set; }

        /// <summary>
        /// This is the only yyyyMMdd date in this file; the guarantor's birth date in GT1-8 uses
        /// the fourteen-digit yyyyMMddHHmmss pattern.
        /// </summary>
        [HL7Data("PID", 7, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DateOfBirth { get; set; }

        [HL7Data("PID", 8, 0)]
        public string Sex { get; set; }

        [HL7Data("PID", 9, 0)]
        public string NickName { get; set; }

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

        /// <summary>
        /// PID-13 maps to a list of ContactInfo, each mapping components 1 and 4 of the field. This
        /// fits HL7's repeating PID-13, where each repetition holds a number and, in component 4,
        /// an email address.
        /// </summary>
        [HL7Data("PID", 13, 0)]
        public List<ContactInfo> PatientContact { get; set; }

        /// <summary>
        /// PID-14, 15 and 16 are taken whole here, while the incoming PelraTo class splits them
        /// into components.
        /// </summary>
        [HL7Data("PID", 14, 0)]
        public string WorkPhone { get; set; }

        [HL7Data("PID", 15, 0)]
        public string LanguageDescription { get; set; }

        [HL7Data("PID", 16, 0)]
        public string MaritalStatusCode { get; set; }

        [HL7Data("PID", 19, 0)]
        public string SocialSecurityNumber { get; set; }

        [HL7Data("PID", 22, 1, 0)]
        public string EthnicGroupCode { get; set; }

        [HL7Data("PID", 22, 2, 0)]
        public string EthnicGroupDescription { get; set; }
    }

    public class ProviderInfo
    {
        [HL7Data("PV1", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        /// <summary>
        /// PV1 carries only the set ID literal and this nullable date in PV1-25.
        /// </summary>
        [HL7Data("PV1", 25, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? LastVisitDate { get; set; }
    }

    /// <summary>
    /// Maps GT1 (guarantor) fields: the name (GT1-3) and address (GT1-5) are split by component,
    /// while phones, birth date, sex, relationship and SSN are kept whole.
    /// </summary>
    public class PatientGeneralInfo
    {
        [HL7Data("GT1", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("GT1", 3, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("GT1", 3, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("GT1", 3, 3, 0)]
        public string MiddleName { get; set; }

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

        [HL7Data("GT1", 6, 0)]
        public string PatientHomePhone { get; set; }

        [HL7Data("GT1", 7, 0)]
        public string PatientEmployerPhone { get; set; }

        [HL7Data("GT1", 8, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? DateOfBirth { get; set; }

        [HL7Data("GT1", 9, 0)]
        public string Sex { get; set; }

        [HL7Data("GT1", 11, 0)]
        public string RelationShip { get; set; }

        [HL7Data("GT1", 12, 0)]
        public string SSN { get; set; }
    }

    public class ContactInfo
    {
        [HL7Data("PID", 13, 1, 0)]
        public string Number { get; set; }

        [HL7Data("PID", 13, 4, 0)]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// In HL7's CE type, component 1 of a coded value is the identifier and component 3 the name of
    /// its coding system.
    /// </summary>
    public class DiagInfo
    {
        [HL7Data("FT1", 19, 1, 0)]
        public string DiagCode { get; set; }

        [HL7Data("FT1", 19, 3, 0)]
        public string DiagCodeVersion { get; set; }
    }
}
