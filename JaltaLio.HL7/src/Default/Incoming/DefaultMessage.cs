/*
 * Maps the MSH header of an incoming HL7 message onto HeaderInfo through HL7Data tags. It takes
 * sending and receiving application and facility from MSH-3 to MSH-6, and the message code from
 * component 1 of MSH-9.
 */
namespace JaltaLio.HL7.Default.Incoming {
    public class DefaultMessage : HL7Message {
        /// <summary>
        /// A null segment with zero positions, here and on each nested-class property in these
        /// files, tags a property whose type carries its own HL7Data tags.
        /// </summary>
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }
    }
    public class HeaderInfo {
        [HL7Data("MSH", 3, 0, 0)]
        public string SendingApplication { get; set; }
        [HL7Data("MSH", 4, 0, 0)]
        public string SendingFacility { get; set; }
        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }
        [HL7Data("MSH", 9, 1, 0)]
        public string MessageType { get; set; }
    }
}
