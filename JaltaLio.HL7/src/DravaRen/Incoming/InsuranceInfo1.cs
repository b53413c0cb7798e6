/*
 * Maps an incoming IN1 (insurance) segment onto properties, each tagged by HL7Data with the
 * segment name followed by field and component positions, so ("IN1", 5, 3, 0) points at IN1-5.3.
 * Composite fields such as the company address (IN1-5), the insured's name (IN1-16), the insured's
 * address (IN1-19) and the employer address (IN1-44) are split into one property per component.
 * Other fields are kept whole at component 0. Only EffectiveDate is typed, as a DateTime with a
 * yyyyMMdd format; every other value, dates included, stays a string.
 */
using System;

namespace JaltaLio.HL7.DravaRen.Incoming
{
    public class InsuranceInfo1
    {
        /// <summary>
        /// HL7Format's third argument here is the literal "1", the same value the other segment
        /// classes pair with their set or sequence ID.
        /// </summary>
        [HL7Data("IN1", 1, 0)]
        [HL7Format(null, null, "1", null)]
        public string SeqId { get; set; }

        [HL7Data("IN1", 2, 0)]
        public string Code { get; set; }

        [HL7Data("IN1", 3, 0)]
        public string IngenixId { get; set; }

        [HL7Data("IN1", 4, 0)]
        public string Company { get; set; }

        /// <summary>
        /// Components 1, 3, 4 and 5 of IN1-5 are mapped. Component 2, the second address line in
        /// HL7's XAD type, is not, unlike the insured's address below, which keeps it as iApt.
        /// </summary>
        [HL7Data("IN1", 5, 1, 0)]
        public string Address { get; set; }

        [HL7Data("IN1", 5, 3, 0)]
        public string City { get; set; }

        [HL7Data("IN1", 5, 4, 0)]
        public string State { get; set; }

        [HL7Data("IN1", 5, 5, 0)]
        public string Zip { get; set; }

        /// <summary>
        /// IN1-7 is split here into components 1 and 2, whereas the outgoing IN1 class maps the
        /// whole field to a single Phone.
        /// </summary>
        [HL7Data("IN1", 7, 1, 0)]
        public string Phone { get; set; }

        [HL7Data("IN1", 7, 2, 0)]
        public string PhoneType { get; set; }

        [HL7Data("IN1", 8, 0)]
        public string InsGroup { get; set; }

        [HL7Data("IN1", 9, 0)]
        public string GroupName { get; set; }

        [HL7Data("IN1", 11, 0)]
        public string Employee { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an absent value cannot be held as null; ExpiresDate
        /// and the insured's birth date stay strings with no format.
        /// </summary>
        [HL7Data("IN1", 12, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime EffectiveDate  { get; set; }

        [HL7Data("IN1", 13, 0)]
        public string ExpiresDate { get; set; }

        [HL7Data("IN1", 14, 0)]
        public string Notes { get; set; }

        [HL7Data("IN1", 15, 1, 0)]
        public string PlanClassificationCode { get; set; }

        [HL7Data("IN1", 15, 2, 0)]
        public string PlanClassification { get; set; }

        [HL7Data("IN1", 16, 1, 0)]
        public string iLastname { get; set; }

        [HL7Data("IN1", 16, 2, 0)]
        public string iFirstname { get; set; }

        [HL7Data("IN1", 16, 3, 0)]
        public string iMiddleInitial { get; set; }

        [HL7Data("IN1", 17, 0)]
        public string iRelationship { get; set; }

        [HL7Data("IN1", 18, 0)]
        public string iDateOfBirth { get; set; }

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

        [HL7Data("IN1", 21, 0)]
        public string CoordinationOfBenefits { get; set; }

        [HL7Data("IN1", 22, 0)]
        public string CoordinationOfBenefitsPriority { get; set; }

        [HL7Data("IN1", 36, 0)]
        public string Policy { get; set; }

        [HL7Data("IN1", 29, 0)]
        public string VerifyDate { get; set; }

        [HL7Data("IN1", 30, 0)]
        public string VerifyStaff { get; set; }

        [HL7Data("IN1", 37, 0)]
        public string Deductible { get; set; }

        [HL7Data("IN1", 42, 0)]
        public string EmployeeStatusText { get; set; }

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

        [HL7Data("IN1", 46, 0)]
        public string PatientInsuranceId { get; set; }
    }
}
