/*
 * Outgoing IN2 fields (sequence literal, insured SSN, employer phone), derived from InsuranceInfo
 * so PatientMessage.Insurance can hold them.
 */
namespace JaltaLio.HL7.PelraTo.Outgoing
{
    public class InsuranceInfo2 : InsuranceInfo
    {
        [HL7Data("IN2", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SeqId { get; set; }

        [HL7Data("IN2", 2, 0)]
        public string iSsn { get; set; }

        [HL7Data("IN2", 50, 0)]
        public string iEmployerPhone { get; set; }
    }
}
