/*
 * Describes one outgoing IN2 segment as a subclass of InsuranceInfo, pairing IN2-1 with the
 * constant 1 and binding fields 2, 3 and 63 as strings.
 */
using JaltaLio.HL7;

namespace JaltaLio.HL7.Compass.Outgoing
{
    public class InsuranceInfo2 : InsuranceInfo
    {
        [HL7Data(Segment.IN2, 1)]
        [HL7Format(ConstValue = "1")]
        public string SeqId { set; get; }
        [HL7Data(Segment.IN2, 2)]
        public string iSsn { set; get; }

        [HL7Data(Segment.IN2, 3)]
        public string iEmployer { set; get; }
        [HL7Data(Segment.IN2, 63)]
        public string iHomePhone { set; get; }
    }
}
