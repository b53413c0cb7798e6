/*
 * Incoming IN2 fields: insured SSN, employer and home phone, each kept whole at component 0.
 */
namespace JaltaLio.HL7.DravaRen.Incoming
{
    public class InsuranceInfo2
    {
        [HL7Data("IN2", 2, 0)]
        public string SSN { get; set; }

        [HL7Data("IN2", 3, 0)]
        public string Employer { get; set; }

        [HL7Data("IN2", 63, 0)]
        public string HomePhone { get; set; }
    }
}
