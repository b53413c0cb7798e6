/*
 * Declares outgoing HL7 v2 segment classes: PID in PatientInfo, PV1 in AppointmentInfo and PV2 in
 * ProceduresOfInterestInfo. They use the same HL7Data and HL7Format attributes as the incoming
 * classes. Where the incoming side flattens a composite field into strings, these classes nest
 * objects. PID 13 is a list of ContactInfo subclasses, PID 14 is a WorkPhoneInfo, and PV2 2 is a
 * list of ProcedureOfInterestInfo, each nested type tagging its own parts of that field. Dates
 * here are nullable.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.DravaRen.Outgoing
{
    /// <summary>
    /// This class has the same name as the incoming PatientInfo but lives in a different namespace.
    /// Code that imports both namespaces must qualify which one it means.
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
        /// <summary>
        /// Zip4 takes PID 11.6, the part that the incoming PatientInfo names Country.
        /// </summary>
        [HL7Data("PID", 11, 6, 0)]
        public string Zip4 { get; set; }
        [HL7Data("PID", 11, 7, 0)]
        [HL7Format(null, null, "H")]
        public string AddressTypeCode { get; set; }
        /// <summary>
        /// Tagged PID 13 with part 0, like the OBX and IN1 lists. Elements are typed ContactInfo,
        /// but only the PhoneInfo and EmailInfo subclasses declare PID 13 parts, so each element's
        /// concrete type decides which parts it carries.
        /// </summary>
        [HL7Data("PID", 13, 0, 0)]
        public List<ContactInfo> PatientContact { get; set; }
        /// <summary>
        /// PID 14 is a single WorkPhoneInfo rather than a list, so only one work number fits.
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
        /// Nullable with an eight-digit yyyyMMdd pattern, whereas the incoming DeathDate is a plain
        /// string.
        /// </summary>
        [HL7Data("PID", 29, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? DeathDate { get; set; }
        /// <summary>
        /// Passes "Y" and "N" along with false. As a bool, the property is false until set.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", "N", false)]
        public bool DeathDateIndicator { get; set; }
    }

    /// <summary>
    /// PV1 7 and 8 both use parts 1 to 5 plus part 10, whose literal is "L". Part 1 is named NPI
    /// here, where the incoming ProviderInfo takes its id from part 1 and UPIN from part 7.
    /// </summary>
    public class AppointmentInfo
    {
        [HL7Data("PV1", 1, 0, 0)]
        [HL7Format(null, null, "1")]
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
        [HL7Data("PV1", 7, 10, 0)]
        [HL7Format(null, null, "L")]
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
        [HL7Format(null, null, "L")]
        public string ReferringProviderNameTypeCode { get; set; }
        [HL7Data("PV1", 14, 1, 0)]
        public string ReferralSourceId { get; set; }
        [HL7Data("PV1", 14, 2, 0)]
        public string ReferralDetail { get; set; }
        [HL7Data("PV1", 14, 3, 0)]
        public string ReferralSourceDescription { get; set; }
        /// <summary>
        /// PV1 35 uses yyyyMMdd, eight digits with no time, while check-in and check-out at PV1 44
        /// and 45 use the fourteen-digit yyyyMMddHHmmss.
        /// </summary>
        [HL7Data("PV1", 35, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? AppointmentDeletedDate { get; set; }
        /// <summary>
        /// The service facility is at PV1 39 here, whereas the incoming ProviderInfo reads it from
        /// PV1 3.
        /// </summary>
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

    public class ProceduresOfInterestInfo
    {
        [HL7Data("PV2", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        /// <summary>
        /// Each ProcedureOfInterestInfo element is tagged PV2 2.1 and 2.2, so one element supplies
        /// one id and its description.
        /// </summary>
        [HL7Data("PV2", 2, 0, 0)]
        public List<ProcedureOfInterestInfo> ProceduresOfInterest { get; set; }
        [HL7Data("PV2", 3, 1, 0)]
        public string AppointmentReason { get; set; }
        [HL7Data("PV2", 8, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? AppointmentDate { get; set; }
        [HL7Data("PV2", 12, 1, 0)]
        public string AppointmentTypeId { get; set; }
        [HL7Data("PV2", 12, 2, 0)]
        public string AppointmentTypeDescription { get; set; }
        /// <summary>
        /// AppointmentId at PV2 12.3 has no counterpart in the incoming PV2 class.
        /// </summary>
        [HL7Data("PV2", 12, 3, 0)]
        public string AppointmentId { get; set; }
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
    /// An empty base type with no members. It gives the PID 13 list one element type, so phone and
    /// email entries can share it.
    /// </summary>
    public class ContactInfo
    {
    }

    /// <summary>
    /// Shares PID 13 parts 2 and 3 with EmailInfo. Here part 5 is CountryCode, whereas EmailInfo
    /// puts the address in part 5.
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
    /// Declares only parts 2, 3 and 5, so an email entry carries no area code or number.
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
    /// Uses the same part numbers as PhoneInfo but tagged against PID 14, and adds part 8 for the
    /// extension.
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
