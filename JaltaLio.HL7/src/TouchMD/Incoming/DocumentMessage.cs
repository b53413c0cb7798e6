/*
 * Describes an inbound ADT A08 document message as tagged properties. DocumentMessage groups MSH,
 * EVN, PID, PV1 and TXA data with a list of OBX records. Unlike the outgoing TouchMD classes,
 * every date here is a plain string with no format pattern, so values stay as text and the PID-30
 * flag is the only bool. Group properties carry a null segment and zero positions, and only the
 * leaf members name a segment, field and component.
 */
using System.Collections.Generic;

namespace JaltaLio.HL7.TouchMD.Incoming
{
    public class DocumentMessage : HL7Message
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
        public ClinicalDocumentInfo Document { get; set; }

        /// <summary>
        /// TXA metadata and the OBX rows sit in separate groups, even though both TXA-3 and OBX-5
        /// map to properties named DocumentContent.
        /// </summary>
        [HL7Data(null, 0, 0, 0)]
        public ClinicalDocumentContent DocumentContent { get; set; }

    }

    /// <summary>
    /// This inbound header maps no MSH-7 timestamp, but it does map MSH-16 to MessageText, which
    /// the outgoing headers leave out.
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

        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ADT", null)]
        public string MessageType { get; set; }

        /// <summary>
        /// The A08 literal here must match the one on EventInfo.EventType.
        /// </summary>
        [HL7Data("MSH", 9, 2, 0)]
        [HL7Format(null, null, "A08", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P", null)]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.6", null)]
        public string VersionId { get; set; }

        [HL7Data("MSH", 16, 0, 0)]
        public string MessageText { get; set; }
    }

    /// <summary>
    /// Only EVN-1 and EVN-4 are mapped, so no event timestamp is kept from the incoming message.
    /// </summary>
    public class EventInfo
    {
        [HL7Data("EVN", 1, 0, 0)]
        [HL7Format(null, null, "A08", null)]
        public string EventType { get; set; }

        [HL7Data("EVN", 4, 0, 0)]
        [HL7Format(null, null, "01", null)]
        public string EventReason { get; set; }
    }

    /// <summary>
    /// Uses the same PID positions as the outgoing TouchMD PatientInfo, with two differences: dates
    /// stay as strings, and there are no PID-13 or PID-14 contact mappings.
    /// </summary>
    public class PatientInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        /// <summary>
        /// InternalId and ExternalId are components 1 and 2 of the single PID-3 field, not two
        /// separate fields.
        /// </summary>
        [HL7Data("PID", 3, 1, 0)]
        public string InternalId { get; set; }

        [HL7Data("PID", 3, 2, 0)]
        public string ExternalId { get; set; }

        /// <summary>
        /// PID-5 components 1 to 4 hold, in order, last name, first name, middle name and title.
        /// </summary>
        [HL7Data("PID", 5, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("PID", 5, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("PID", 5, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("PID", 5, 4, 0)]
        public string Title { get; set; }

        /// <summary>
        /// Raw text, so no yyyyMMdd pattern is applied, unlike the outgoing DateOfBirth.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        public string DateOfBirth { get; set; }

        [HL7Data("PID", 8, 0, 0)]
        public string Sex { get; set; }

        [HL7Data("PID", 10, 1, 0)]
        public string RaceCode { get; set; }

        [HL7Data("PID", 10, 2, 0)]
        public string RaceDescription { get; set; }

        /// <summary>
        /// PID-11 runs from component 1 to component 7. Zip4 takes component 6, and component 7
        /// carries the literal H.
        /// </summary>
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

        [HL7Data("PID", 11, 7, 0)]
        [HL7Format(null, null, "H", null)]
        public string AddressTypeCode { get; set; }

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

        [HL7Data("PID", 29, 0, 0)]
        public string DeathDate { get; set; }

        /// <summary>
        /// The format passes Y as its first argument and null as its second, while the outgoing
        /// PatientInfo passes both Y and N. As a bool, this property cannot represent an absent
        /// value the way the string fields can.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", null, false, null)]
        public bool DeathDateIndicator { get; set; }
    }

    /// <summary>
    /// PV1-7 and PV1-8 share one component layout: components 1 to 5 hold the id and name parts,
    /// and component 10 holds the name type literal L.
    /// </summary>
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
        /// PV1-35, PV1-44 and PV1-45 stay as text here, whereas the outgoing AppointmentInfo maps
        /// them as nullable DateTime values with a pattern.
        /// </summary>
        [HL7Data("PV1", 35, 0, 0)]
        public string AppointmentDeletedDate { get; set; }

        /// <summary>
        /// The facility id and name are components 1 and 2 of PV1-39.
        /// </summary>
        [HL7Data("PV1", 39, 1, 0)]
        public string ServiceFacilityNPI { get; set; }

        [HL7Data("PV1", 39, 2, 0)]
        public string ServiceFacilityName { get; set; }

        [HL7Data("PV1", 44, 0, 0)]
        public string AppointmentCheckInDate { get; set; }

        [HL7Data("PV1", 45, 0, 0)]
        public string AppointmentCheckOutDate { get; set; }
    }

    /// <summary>
    /// Maps TXA fields 1 to 4, 12 and 16, and SetId carries the literal 1.
    /// </summary>
    public class ClinicalDocumentInfo
    {
        [HL7Data("TXA", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("TXA", 2, 0, 0)]
        public string DocumentType { get; set; }

        [HL7Data("TXA", 3, 0, 0)]
        public string DocumentContent { get; set; }

        [HL7Data("TXA", 4, 0, 0)]
        public string DocumentDate { get; set; }

        [HL7Data("TXA", 12, 0, 0)]
        public string DocumentDescriptionId { get; set; }

        [HL7Data("TXA", 16, 0, 0)]
        public string DocumentName { get; set; }
    }

    public class ClinicalDocumentContent
    {
        /// <summary>
        /// Tagged with segment OBX at field 0, unlike the group properties, which use a null
        /// segment. The tags on DocumentRecord itself address OBX-1 and OBX-5.
        /// </summary>
        [HL7Data("OBX", 0, 0, 0)]
        public List<DocumentRecord> DocumentRecord { get; set; }
    }

    public class DocumentRecord
    {
        /// <summary>
        /// The same SetId literal 1 is declared for every record, whatever its place in the list.
        /// </summary>
        [HL7Data("OBX", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("OBX", 5, 0, 0)]
        public string DocumentContent { get; set; }
    }
}
