/*
 * Describes an outgoing HL7 ADT message as three groups hung on OutgoingPatientMessage by
 * null-segment HL7Data tags: HeaderInfo for MSH, EventInfo for EVN and PatientInfo for PID. Each
 * property is tied by HL7Data to a segment, a field and, where given, a component number.
 * HL7Format adds one of three things to a field: a DateTime pattern, a pair of texts for a bool,
 * or a fixed third-argument text such as ADT, P or 2.3.1.
 */
using System;

namespace JaltaLio.HL7.Default.OutgoingPatientMessage {
    public class OutgoingPatientMessage : HL7Message {
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public EventInfo Event { get; set; }
        [HL7Data(null, 0, 0, 0)]
        public PatientInfo Patient { get; set; }
    }
    public class HeaderInfo {
        /// <summary>
        /// Sending application fields take "JaltaLio" and "GUID" through their HL7Format argument.
        /// </summary>
        [HL7Data("MSH", 3, 1, 0)]
        [HL7Format(null, null, "JaltaLio")]
        public string SendingApplicationNamespaceId { get; set; }
        /// <summary>
        /// MSH-3 is split here into components 1 to 3, unlike the incoming header, which tags the
        /// whole field with component 0.
        /// </summary>
        [HL7Data("MSH", 3, 2, 0)]
        [HL7Format(null, null, "JaltaLio")]
        public string SendingApplicationUniversalId { get; set; }
        [HL7Data("MSH", 3, 3, 0)]
        [HL7Format(null, null, "GUID")]
        public string SendingApplicationUniversalIdType { get; set; }
        [HL7Data("MSH", 4, 1, 0)]
        public string SendingFacilityName { get; set; }
        [HL7Data("MSH", 4, 2, 0)]
        public string SendingFacilityId { get; set; }
        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }
        /// <summary>
        /// The pattern yields 14 digits, from a four-digit year down to seconds, in the HL7
        /// timestamp layout.
        /// </summary>
        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// MSH-9 component 1 is the message code and component 2, EventType, is the trigger event,
        /// so together they form the message type pair.
        /// </summary>
        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ADT")]
        public string MessageType { get; set; }
        [HL7Data("MSH", 9, 2, 0)]
        public string EventType { get; set; }
        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }
        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P")]
        public string ProcessingId { get; set; }
        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.3.1")]
        public string VersionId { get; set; }
    }
    public class EventInfo {
        [HL7Data("EVN", 1, 0, 0)]
        [HL7Format(null, null, "2.3.1")]
        public string EventType { get; set; }
        /// <summary>
        /// This tag takes three arguments instead of the four used elsewhere; components 1 and 2 of
        /// EVN-2 hold the timestamp and the VersionId text.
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
    public class PatientInfo {
        [HL7Data("PID", 1, 0, 0)]
        public string SetId { get; set; }
        [HL7Data("PID", 2, 0, 0)]
        public string ExternalId { get; set; }
        [HL7Data("PID", 3, 0, 0)]
        public string InternalId { get; set; }
        /// <summary>
        /// PID-5 is the patient name, with component 1 the family name, 2 the given name and 3 the
        /// middle name.
        /// </summary>
        [HL7Data("PID", 5, 1)]
        public string LastName { get; set; }
        [HL7Data("PID", 5, 2)]
        public string FirstName { get; set; }
        [HL7Data("PID", 5, 3)]
        public string MiddleName { get; set; }
        /// <summary>
        /// The date has no time part: eight digits for year, month and day.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime DateOfBirth { get; set; }
        [HL7Data("PID", 8, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public string Sex { get; set; }
        [HL7Data("PID", 29, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime DeathDate { get; set; }
        /// <summary>
        /// Y and N are the two texts given for this bool, the yes and no values HL7 uses for
        /// PID-30.
        /// </summary>
        [HL7Data("PID", 30, 0, 0)]
        [HL7Format("Y", "N")]
        public bool DeathDateIndicator { get; set; }

    }
}
