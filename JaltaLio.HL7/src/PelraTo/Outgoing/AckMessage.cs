/*
 * Outgoing acknowledgment made of an MSH header, an MSA segment with the result code and the
 * control ID being answered, and an ERR segment with error text. The properties on AckMessage
 * carry no segment; each nested class names its own.
 */
using System;

namespace JaltaLio.HL7.PelraTo.Outgoing
{
    public class AckMessage : HL7Message
    {
        [HL7Data(null, 0, 0)]
        public HeaderAckInfo Header { get; set; }

        [HL7Data(null, 0, 0)]
        public AckInfo Ack { get; set; }

        [HL7Data(null, 0, 0)]
        public AckErrorInfo AckError { get; set; }
    }

    /// <summary>
    /// Defaults to an ACK^A04 header with version 2.6, while the outgoing patient header uses 2.3.
    /// </summary>
    public class HeaderAckInfo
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
        [HL7Format(null, null, "ACK", null)]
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
        [HL7Format(null, null, "2.6", null)]
        public string VersionId { get; set; }
    }

    public class AckInfo
    {
        /// <summary>
        /// In HL7, MSA-1 holds the acknowledgment code, such as AA, AE or AR; here it is a free
        /// string with no literal attached.
        /// </summary>
        [HL7Data("MSA", 1, 0)]
        public string Result { get; set; }

        /// <summary>
        /// HL7 requires MSA-2 to echo the MSH-10 control ID of the message being acknowledged.
        /// </summary>
        [HL7Data("MSA", 2, 0)]
        public string MessageControl { get; set; }
    }

    public class AckErrorInfo
    {
        [HL7Data("ERR", 1, 0)]
        public string ErrorText { get; set; }
    }
}
