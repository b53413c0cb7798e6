/*
 * Outgoing IN1 segment, derived from the empty InsuranceInfo base so it can sit in
 * PatientMessage's Insurance list beside IN2 entries. The company address, the insured's name and
 * address, and the employer address (IN1-5, 16, 19 and 44) are split by component; phone, plan
 * type and the other fields are mapped whole. Dates are nullable DateTime values with a
 * yyyyMMddHHmmss format.
 */
using System;

namespace JaltaLio.HL7.PelraTo.Outgoing
{
    public class InsuranceInfo1 : InsuranceInfo
    {
        [HL7Data("IN1", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SeqId { get; set; }

        /// <summary>
        /// Code sits at IN1-3 here, one field later than the incoming DravaRen class's Code at
        /// IN1-2.
        /// </summary>
        [HL7Data("IN1", 3, 0)]
        public string Code { get; set; }

        [HL7Data("IN1", 4, 0)]
        public string Company { get; set; }

        [HL7Data("IN1", 5, 1, 0)]
        public string Address { get; set; }

        [HL7Data("IN1", 5, 3, 0)]
        public string City { get; set; }

        [HL7Data("IN1", 5, 4, 0)]
        public string State { get; set; }

        [HL7Data("IN1", 5, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("IN1", 7, 0)]
        public string Phone { get; set; }

        [HL7Data("IN1", 8, 0)]
        public string InsGroup { get; set; }

        [HL7Data("IN1", 9, 0)]
        public string GroupName { get; set; }

        [HL7Data("IN1", 11, 0)]
        public string iEmployer { get; set; }

        /// <summary>
        /// Being nullable, a missing effective date, expiry date or insured birth date can be left
        /// null instead of taking DateTime's default value.
        /// </summary>
        [HL7Data("IN1", 12, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? EffectiveDate { get; set; }

        [HL7Data("IN1", 13, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? ExpiresDate { get; set; }

        /// <summary>
        /// IN1-15 is one string here, while the incoming class splits it into a code and a
        /// description.
        /// </summary>
        [HL7Data("IN1", 15, 0)]
        public string InsuranceTypeText { get; set; }

        [HL7Data("IN1", 16, 1, 0)]
        public string iLastname { get; set; }

        [HL7Data("IN1", 16, 2, 0)]
        public string iFirstname { get; set; }

        [HL7Data("IN1", 16, 3, 0)]
        public string iMiddleInitial { get; set; }

        [HL7Data("IN1", 17, 0)]
        public string iRelationship { get; set; }

        [HL7Data("IN1", 18, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? iDateOfBirth { get; set; }

        [HL7Data("IN1", 19, 1, 0)]
        public string iAddress { get; set; }

        [HL7Data("IN1", 19, 2, 0)]
        public string iApt { get; set; }

        [HL7Data("IN1", 19, 3, 0)]
        public string iCity { get; set; }

        [HL7Data("IN1", 19, 4, 0)]
        public string iState { get; set; }

        [HL7Data("IN1", 19, 5, 0)]
        public string iZip { get; set; }

        [HL7Data("IN1", 36, 0)]
        public string Policy { get; set; }

        [HL7Data("IN1", 43, 0)]
        public string Sex { get; set; }

        [HL7Data("IN1", 44, 1, 0)]
        public string iEmployerAddress { get; set; }

        [HL7Data("IN1", 44, 3, 0)]
        public string iEmployerCity { get; set; }

        [HL7Data("IN1", 44, 4, 0)]
        public string iEmployerState { get; set; }

        [HL7Data("IN1", 44, 5, 0)]
        public string iEmployerZip { get; set; }
    }
}
