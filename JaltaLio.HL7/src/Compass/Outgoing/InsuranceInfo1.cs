/*
 * Describes one outgoing IN1 insurance segment as a subclass of InsuranceInfo, with each property
 * tied by HL7Data to an IN1 field and, where given, a component. Three dates are nullable DateTime
 * values with the yyyyMMdd pattern, so a record can carry no effective, expiry or birth date. The
 * rest are strings, and IN1-1 is paired with the constant 1.
 */
using JaltaLio.HL7;
using System;

namespace JaltaLio.HL7.Compass.Outgoing
{
    public class InsuranceInfo1 : InsuranceInfo
    {
        [HL7Data(Segment.IN1, 1)]
        [HL7Format(ConstValue = "1")]
        public string SeqId { get; set; }
        [HL7Data(Segment.IN1, 2)]
        public string Code { get; set; }
        [HL7Data(Segment.IN1, 3)]
        public string IngenixId { get; set; }
        [HL7Data(Segment.IN1, 4)]
        public string Company { get; set; }
        [HL7Data(Segment.IN1, 5, 1)]
        public string Address { get; set; }
        [HL7Data(Segment.IN1, 5, 3)]
        public string City { get; set; }
        [HL7Data(Segment.IN1, 5, 4)]
        public string State { get; set; }
        [HL7Data(Segment.IN1, 5, 5)]
        public string Zip { get; set; }
        /// <summary>
        /// Phone is bound to all of IN1-7 with no component index, while the incoming class splits
        /// IN1-7 into number and type.
        /// </summary>
        [HL7Data(Segment.IN1, 7)]
        public string Phone { get; set; }
        [HL7Data(Segment.IN1, 8)]
        public string InsGroup { get; set; }
        [HL7Data(Segment.IN1, 9)]
        public string GroupName { get; set; }
        /// <summary>
        /// Nullable, with yyyyMMdd as the pattern: a set value is expressed as year, month and day
        /// digits, and null allows for no date at all.
        /// </summary>
        [HL7Data(Segment.IN1, 12)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime? EffectiveDate { get; set; }
        [HL7Data(Segment.IN1, 13)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime? ExpiresDate { get; set; }
        [HL7Data(Segment.IN1, 15, 1)]
        public string PlanClassificationCode { get; set; }
        [HL7Data(Segment.IN1, 15, 2)]
        public string PlanClassification { get; set; }

        /// <summary>
        /// The i-prefixed properties cover IN1-16 to IN1-19 and IN1-44, at the same positions and
        /// under the same names as the incoming IN1 class.
        /// </summary>
        [HL7Data(Segment.IN1, 16, 1)]
        public string iLastname { get; set; }
        [HL7Data(Segment.IN1, 16, 2)]
        public string iFirstname { get; set; }
        [HL7Data(Segment.IN1, 16, 3)]
        public string iMiddleInitial { get; set; }
        [HL7Data(Segment.IN1, 17)]
        public string iRelationship { get; set; }
        [HL7Data(Segment.IN1, 18)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime? iDateOfBirth { get; set; }
        [HL7Data(Segment.IN1, 19, 1)]
        public string iAddress { get; set; }
        [HL7Data(Segment.IN1, 19, 2)]
        public string iApt { get; set; }
        [HL7Data(Segment.IN1, 19, 3)]
        public string iCity { get; set; }
        [HL7Data(Segment.IN1, 19, 4)]
        public string iState { get; set; }
        [HL7Data(Segment.IN1, 19, 5)]
        public string iZip { get; set; }
        [HL7Data(Segment.IN1, 21)]
        public string CoordinationOfBenefits { get; set; }
        [HL7Data(Segment.IN1, 22)]
        public string CoordinationOfBenefitsPriority { get; set; }
        /// <summary>
        /// IN1-23 to IN1-35 and IN1-37 to IN1-41 have no property here, nor does IN1-45.
        /// </summary>
        [HL7Data(Segment.IN1, 36)]
        public string Policy { get; set; }
        [HL7Data(Segment.IN1, 42)]
        public string EmployeeStatusText { get; set; }
        [HL7Data(Segment.IN1, 43)]
        public string Sex { get; set; }
        [HL7Data(Segment.IN1, 44, 1)]
        public string iEmployerAddress { get; set; }
        [HL7Data(Segment.IN1, 44, 3)]
        public string iEmployerCity { get; set; }
        [HL7Data(Segment.IN1, 44, 4)]
        public string iEmployerState { get; set; }
        [HL7Data(Segment.IN1, 44, 5)]
        public string iEmployerZip { get; set; }
        [HL7Data(Segment.IN1, 46)]
        public string PatientInsuranceId { get; set; }
    }
}
