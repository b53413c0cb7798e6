/*
 * Lays out an outgoing ADT A04 patient message as tagged properties. Its MSH and EVN mappings
 * match the DravaRen PatientMessage, and its dates are typed with yyyyMMdd or yyyyMMddHHmmss
 * patterns. PatientInfo adds PID-13 as a list of ContactInfo, whose empty base lets one list hold
 * both PhoneInfo and EmailInfo items, and PID-14 as a single WorkPhoneInfo.
 * ProceduresOfInterestInfo maps PV2 and holds ProcedureOfInterestInfo items that all address
 * PV2-2. Group properties carry a null segment, and only leaf members name a position.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.TouchMD.Outgoing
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
        public AppointmentInfo Appointment { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public ProceduresOfInterestInfo ProceduresOfInterest { get; set; }
    }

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
        /// Not nullable, so this holds DateTime's default value when the caller never sets it.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ADT", null)]
        public string MessageType { get; set; }

        /// <summary>
        /// The A04 literal here and on EventInfo.EventType must change together.
        /// </summary>
        [HL7Data("MSH", 9, 2, 0)]
        [HL7Format(null, null, "A04", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P", null)]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.6", null)]
        public string VersionId { get; set; }
    }

    public class EventInfo
    {
        [HL7Data("EVN", 1, 0, 0)]
        [HL7Format(null, null, "A04", null)]
        public string EventType { get; set; }

        /// <summary>
        /// EVN-2 holds the timestamp in component 1 and the literal S in component 2.
        /// </summary>
        [HL7Data("EVN", 2, 1, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("EVN", 2, 2, 0)]
        [HL7Format(null, null, "S", null)]
        public string VersionId { get; set; }

        [HL7Data("EVN", 4, 0, 0)]
        [HL7Format(null, null, "01", null)]
        public string EventReason { get; set; }
    }

    public class PatientInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        /// <summary>
        /// InternalId and ExternalId are components 1 and 2 of the single PID-3 field.
        /// </summary>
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
        /// Date-only pattern of 8 digits. The property is nullable, so an unknown birth date can be
        /// null instead of DateTime's default.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DateOfBirth { get; set; }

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
        public string Zip4 { get; set; }

        /// <summary>
        /// Component 7 of PID-11 carries the literal H, and Zip4 sits in component 6.
        /// </summary>
        [HL7Data("PID", 11, 7, 0)]
        [HL7Format(null, null, "H", null)]
        public string AddressTypeCode { get; set; }

        /// <summary>
        /// Component 0 addresses PID-13 as a whole. ContactInfo itself maps nothing, so the class
        /// of each item decides which components it fills.
        /// </summary>
        [HL7Data("PID", 13, 0, 0)]
        public List<ContactInfo> PatientContact { get; set; }

        /// <summary>
        /// A single object rather than a list, so only one work number is mapped into PID-14.
        /// </summary>
        [HL7Data("PID", 14, 0, 0)]
        public WorkPhoneInfo PatientWorkPhone { get; set; }

        [HL7Data("PID", 15, 1, 0)]
        public string LanguageCode { get; set; }

        [HL7Data("PID", 15, 2, 0)]
        public string LanguageDescription { get; set; }

        [HL7Data("PID", 16, 1, 0)]
        public string MaritalStatusCode { get; set; }

        [HL7Data("PID", 16, 2, 0)]
        public string MaritalStatusDescription { get; set; }

        [HL7Data("PID", 22, 1, 0)]
        public string EthnicGroupCode { get; set; }

        [HL7Data("PID", 22, 2, 0)]
        public string EthnicGroupDescription { get; set; }

        /// <summary>
        /// Nullable and date-only, so the 8-digit value is present only when the date is set.
        /// </summary>
        [HL7Data("PID", 29, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DeathDate { get; set; }

        /// <summary>
        /// Passes Y and N as the first two format arguments and false as the third, where the
        /// incoming PatientInfo passes only Y.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", "N", false, null)]
        public bool DeathDateIndicator { get; set; }
    }

    public class AppointmentInfo
    {
        [HL7Data("PV1", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("PV1", 7, 1, 0)]
        public string ProviderNPI { get; set; }

        [HL7Data("PV1", 7, 2, 0)]
        public string ProviderLastName { get; set; }

        [HL7Data("PV1", 7, 3, 0)]
        public string ProviderFirstName { get; set; }

        [HL7Data("PV1", 7, 4, 0)]
        public string ProviderMiddleName { get; set; }

        [HL7Data("PV1", 7, 5, 0)]
        public string ProviderSuffix { get; set; }

        /// <summary>
        /// PV1-7 and PV1-8 share one layout: components 1 to 5 hold the id and name parts, and
        /// component 10 holds the name type literal L.
        /// </summary>
        [HL7Data("PV1", 7, 10, 0)]
        [HL7Format(null, null, "L", null)]
        public string ProviderNameTypeCode { get; set; }

        [HL7Data("PV1", 8, 1, 0)]
        public string ReferringProviderNPI { get; set; }

        [HL7Data("PV1", 8, 2, 0)]
        public string ReferringProviderLastName { get; set; }

        [HL7Data("PV1", 8, 3, 0)]
        public string ReferringProviderFirstName { get; set; }

        [HL7Data("PV1", 8, 4, 0)]
        public string ReferringProviderMiddleName { get; set; }

        [HL7Data("PV1", 8, 5, 0)]
        public string ReferringProviderSuffix { get; set; }

        [HL7Data("PV1", 8, 10, 0)]
        [HL7Format(null, null, "L", null)]
        public string ReferringProviderNameTypeCode { get; set; }

        /// <summary>
        /// Date only, 8 digits, whereas the check-in and check-out dates below keep the time as
        /// well, giving 14 digits.
        /// </summary>
        [HL7Data("PV1", 35, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? AppointmentDeletedDate { get; set; }

        [HL7Data("PV1", 39, 1, 0)]
        public string ServiceFacilityNPI { get; set; }

        [HL7Data("PV1", 39, 2, 0)]
        public string ServiceFacilityName { get; set; }

        [HL7Data("PV1", 44, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentCheckInDate { get; set; }

        [HL7Data("PV1", 45, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentCheckOutDate { get; set; }
    }

    /// <summary>
    /// Maps the PV2 segment: the set id, a procedure list in field 2, the reason, dates, the
    /// appointment type, and referral data.
    /// </summary>
    public class ProceduresOfInterestInfo
    {
        [HL7Data("PV2", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        /// <summary>
        /// Both this list and the members of its element type name PV2-2. Each
        /// ProcedureOfInterestInfo supplies components 1 and 2.
        /// </summary>
        [HL7Data("PV2", 2, 0, 0)]
        public List<ProcedureOfInterestInfo> ProceduresOfInterest { get; set; }

        [HL7Data("PV2", 3, 1, 0)]
        public string AppointmentReason { get; set; }

        /// <summary>
        /// The pattern yields 14 digits on a 24-hour clock, and a null value means no appointment
        /// date is set.
        /// </summary>
        [HL7Data("PV2", 8, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentDate { get; set; }

        /// <summary>
        /// PV2-12 holds an id/description pair in components 1 and 2.
        /// </summary>
        [HL7Data("PV2", 12, 1, 0)]
        public string AppointmentTypeId { get; set; }

        [HL7Data("PV2", 12, 2, 0)]
        public string AppointmentTypeDescription { get; set; }

        /// <summary>
        /// PV2-13 holds two id/description pairs, in components 1 to 2 and 3 to 4.
        /// </summary>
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

    public class ProcedureOfInterestInfo
    {
        [HL7Data("PV2", 2, 1, 0)]
        public string Id { get; set; }

        [HL7Data("PV2", 2, 2, 0)]
        public string Description { get; set; }
    }

    /// <summary>
    /// Has no members. It serves as the common element type of PatientContact, so phone and email
    /// entries share one PID-13 list.
    /// </summary>
    public class ContactInfo
    {

    }

    /// <summary>
    /// PhoneInfo and EmailInfo both map PID-13 components 2 and 3. Component 5 is CountryCode here
    /// but EmailAddress in EmailInfo, so the class of each item determines what occupies component
    /// 5.
    /// </summary>
    public class PhoneInfo : ContactInfo
    {
        [HL7Data("PID", 13, 2, 0)]
        public string Code { get; set; }

        [HL7Data("PID", 13, 3, 0)]
        public string Type { get; set; }

        [HL7Data("PID", 13, 5, 0)]
        public string CountryCode { get; set; }

        [HL7Data("PID", 13, 6, 0)]
        public string AreaCode { get; set; }

        [HL7Data("PID", 13, 7, 0)]
        public string Number { get; set; }
    }

    /// <summary>
    /// Fills only components 2, 3 and 5 of PID-13, and leaves the area code and number components
    /// unmapped.
    /// </summary>
    public class EmailInfo : ContactInfo
    {
        [HL7Data("PID", 13, 2, 0)]
        public string Code { get; set; }

        [HL7Data("PID", 13, 3, 0)]
        public string Type { get; set; }

        [HL7Data("PID", 13, 5, 0)]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Same components as PhoneInfo, but on PID-14, plus an extension in component 8.
    /// </summary>
    public class WorkPhoneInfo
    {
        [HL7Data("PID", 14, 2, 0)]
        public string Code { get; set; }

        [HL7Data("PID", 14, 3, 0)]
        public string Type { get; set; }

        [HL7Data("PID", 14, 5, 0)]
        public string CountryCode { get; set; }

        [HL7Data("PID", 14, 6, 0)]
        public string AreaCode { get; set; }

        [HL7Data("PID", 14, 7, 0)]
        public string Number { get; set; }

        [HL7Data("PID", 14, 8, 0)]
        public string Extension { get; set; }
    }
}
