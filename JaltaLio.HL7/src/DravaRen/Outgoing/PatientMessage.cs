/*
 * Lays out an ADT A04 patient message as tagged properties. PatientMessage groups a header, an
 * event segment, patient data, appointment data and procedures of interest. HeaderInfo and
 * EventInfo map the MSH and EVN fields, and several of those fields take fixed literals from their
 * format attribute. These MSH and EVN mappings match the outgoing TouchMD ones field for field.
 */
using System;

namespace JaltaLio.HL7.DravaRen.Outgoing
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
        /// Not nullable, unlike the optional dates elsewhere, so this holds DateTime's default
        /// value when the caller never sets it.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// MSH-9 is split into the message type in component 1 and the trigger event in component
        /// 2. The A04 literal must stay in step with EventInfo.EventType.
        /// </summary>
        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ADT", null)]
        public string MessageType { get; set; }

        [HL7Data("MSH", 9, 2, 0)]
        [HL7Format(null, null, "A04", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }

        /// <summary>
        /// P and 2.6 are fixed literals for the processing id in MSH-11 and the HL7 version in
        /// MSH-12.
        /// </summary>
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
        /// EVN-2 is split into the timestamp in component 1 and a second component that carries the
        /// literal S.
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
}
