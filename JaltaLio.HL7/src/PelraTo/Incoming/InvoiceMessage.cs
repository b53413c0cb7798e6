/*
 * Describes an incoming message carrying FT1 (financial transaction) lines as a tree of classes
 * whose properties hold HL7Data locations. InvoiceMessage holds one object for each of the MSH
 * header, the EVN event, the PID patient and the PV1 visit, plus an object wrapping the list of
 * FT1 lines. Nearly all values are strings taken from a whole field or a single component.
 * HL7Format adds a date pattern for the MSH timestamp and fixed literals for message type, event,
 * processing ID, version, set IDs and patient class. HeaderInfo, EventInfo, PatientInfo and
 * ProviderInfo are also declared in the Outgoing namespace with different mappings; inside this
 * namespace the names resolve to the classes below.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.PelraTo.Incoming
{
    /// <summary>
    /// Each property carries a null segment and zero positions, while the segment names sit on the
    /// properties of the nested classes.
    /// </summary>
    public class InvoiceMessage : HL7Message
    {
        [HL7Data(null, 0, 0)]
        public HeaderInfo Header { get; set; }

        [HL7Data(null, 0, 0)]
        public EventInfo Event { get; set; }

        [HL7Data(null, 0, 0)]
        public PatientInfo Patient { get; set; }

        [HL7Data(null, 0, 0)]
        public ProviderInfo Provider { get; set; }

        [HL7Data(null, 0, 0)]
        public InvoiceInfo InvoiceInfo { get; set; }
    }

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

        /// <summary>
        /// The timestamp is typed as DateTime with a fourteen-digit pattern: four digits for the
        /// year, then two each for month, day, hour, minute and second.
        /// </summary>
        [HL7Data("MSH", 7, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// MSH-9 is split into its first two components, so for the text ADT^A08 component 1 holds
        /// ADT and component 2 holds A08.
        /// </summary>
        [HL7Data("MSH", 9, 1)]
        [HL7Format(null, null, "ADT", null)]
        public string MessageType { get; set; }

        [HL7Data("MSH", 9, 2)]
        [HL7Format(null, null, "A08", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0)]
        [HL7Format(null, null, "P", null)]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12, 0)]
        [HL7Format(null, null, "2.6", null)]
        public string VersionId { get; set; }

        [HL7Data("MSH", 16, 0)]
        public string MessageText { get; set; }
    }

    /// <summary>
    /// EVN-1 carries the same A08 literal as MSH-9.2, and EVN-4 (event reason) carries the literal
    /// "01".
    /// </summary>
    public class EventInfo
    {
        [HL7Data("EVN", 1, 0)]
        [HL7Format(null, null, "A08", null)]
        public string EventType { get; set; }

        [HL7Data("EVN", 4, 0)]
        [HL7Format(null, null, "01", null)]
        public string EventReason { get; set; }
    }

    public class PatientInfo
    {

        [HL7Data("PID", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        /// <summary>
        /// PID-2 maps to InternalId and PID-3 to ExternalId. The outgoing PatientInfo assigns these
        /// two names the other way round, so copying by name between them moves values between
        /// PID-2 and PID-3.
        /// </summary>
        [HL7Data("PID", 2, 0)]
        public string InternalId { get; set; }

        [HL7Data("PID", 3, 0)]
        public string ExternalId { get; set; }

        [HL7Data("PID", 5, 1, 0)]
        public string LastName { get; set; }

        [HL7Data("PID", 5, 2, 0)]
        public string FirstName { get; set; }

        [HL7Data("PID", 5, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("PID", 5, 4, 0)]
        public string Title { get; set; }

        [HL7Data("PID", 7, 0)]
        public string DateOfBirth { get; set; }

        [HL7Data("PID", 8, 0)]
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
        [HL7Format(null, null, "H", null)]
        public string AddressTypeCode { get; set; }

        /// <summary>
        /// Components 1, 3, 4, 6, 7 and 9 of PID-13 are flat properties here, whereas the outgoing
        /// PatientInfo maps PID-13 to a list of ContactInfo.
        /// </summary>
        [HL7Data("PID", 13, 1, 0)]
        public string HomePhone1 { get; set; }

        [HL7Data("PID", 13, 3, 0)]
        public string Email1 { get; set; }

        [HL7Data("PID", 13, 4, 0)]
        public string Cell { get; set; }

        [HL7Data("PID", 13, 6, 0)]
        public string HomePhone2 { get; set; }

        [HL7Data("PID", 13, 7, 0)]
        public string HomePhone3 { get; set; }

        [HL7Data("PID", 13, 9, 0)]
        public string HomePhone4 { get; set; }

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

        [HL7Data("PID", 17, 0)]
        public string Religion { get; set; }

        [HL7Data("PID", 18, 0)]
        public string ChartId { get; set; }

        [HL7Data("PID", 19, 0)]
        public string SSN { get; set; }

        [HL7Data("PID", 22, 1, 0)]
        public string EthnicGroupCode { get; set; }

        [HL7Data("PID", 22, 2, 0)]
        public string EthnicGroupDescription { get; set; }

        [HL7Data("PID", 29, 0)]
        public string DeathDate { get; set; }

        /// <summary>
        /// This is a bool rather than a string. HL7Format receives "Y" as its first argument and
        /// false as its third, for PID-30, which HL7 defines as the Y/N death indicator.
        /// </summary>
        [HL7Data("PID", 30, 0)]
        [HL7Format("Y", null, false, null)]
        public bool DeathDateIndicator { get; set; }
    }

    /// <summary>
    /// PV1-3 and PV1-7 are split into ID and name components, and PV1-50 is kept whole. PV1-1 and
    /// PV1-2 carry the literals "1" and "O"; "O" is HL7's outpatient class code.
    /// </summary>
    public class ProviderInfo
    {
        [HL7Data("PV1", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("PV1", 2, 0)]
        [HL7Format(null, null, "O", null)]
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

        [HL7Data("PV1", 50, 0)]
        public string ServiceFacilityExternalId2 { get; set; }
    }

    /// <summary>
    /// The list is tagged with FT1 at field 0 rather than a field number, and it is a list because
    /// FT1 may repeat once per charge line.
    /// </summary>
    public class InvoiceInfo
    {
        [HL7Data("FT1", 0, 0)]
        public List<InvoiceInfoRecord> InvoiceRecord { get; set; }
    }

    /// <summary>
    /// Holds one FT1 line. FT1-7, FT1-16 and FT1-20 are split by component, while dates, quantity
    /// and diagnosis codes stay whole strings.
    /// </summary>
    public class InvoiceInfoRecord
    {
        [HL7Data("FT1", 1, 0)]
        public string SeqId { get; set; }

        [HL7Data("FT1", 4, 0)]
        public string BillStartDate { get; set; }

        [HL7Data("FT1", 5, 0)]
        public string BillEndDate { get; set; }

        [HL7Data("FT1", 7, 1, 0)]
        public string ProcedureCode { get; set; }

        [HL7Data("FT1", 7, 2, 0)]
        public string ProcedureName { get; set; }

        [HL7Data("FT1", 7, 3, 0)]
        public string ProcedureType { get; set; }

        [HL7Data("FT1", 10, 0)]
        public string Quantity { get; set; }

        [HL7Data("FT1", 16, 1, 0)]
        public string IncomeFacilityExternalId { get; set; }

        [HL7Data("FT1", 16, 2, 0)]
        public string IncomeFacilityName { get; set; }

        /// <summary>
        /// FT1-19 is kept as one string here, while the outgoing DiagInfo class addresses its
        /// components 1 and 3 separately.
        /// </summary>
        [HL7Data("FT1", 19, 0)]
        public string Diagcodes { get; set; }

        [HL7Data("FT1", 20, 1, 0)]
        public string ProviderExternalId { get; set; }

        [HL7Data("FT1", 20, 2, 0)]
        public string ProviderLastName { get; set; }

        [HL7Data("FT1", 20, 3, 0)]
        public string ProviderFirstName { get; set; }

        [HL7Data("FT1", 26, 0)]
        public string Modifier1 { get; set; }
    }
}
