/*
 * Lays out the segments of an order message as model classes, one per HL7 segment: IN1 insurance,
 * GT1 guarantor, DG1 diagnosis, ORC common order, OBR order detail, NTE notes and OBX rows. Each
 * property is bound by HL7Data to a field and, where given, a component, and HL7Format adds a
 * DateTime pattern or a fixed text. OrderDetailInfo reaches its OBX rows through the AOEs list. No
 * other class in this file refers to another.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsBioRef {
    #region Senc Msgs
    public class InsuranceInfo {
        [HL7Data("IN1", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("IN1", 4, 0, 0)]
        public string CompanyName { get; set; }
        /// <summary>
        /// IN1-5 is an address: component 1 is the street, 3 the city, 4 the state and 5 the zip.
        /// Component 2, the second address line in HL7, has no property.
        /// </summary>
        [HL7Data("IN1", 5, 1, 0)]
        public string StreetAddress { get; set; }
        [HL7Data("IN1", 5, 3)]
        public string City { get; set; }
        [HL7Data("IN1", 5, 4)]
        public string State { get; set; }
        [HL7Data("IN1", 5, 5)]
        public string Zip { get; set; }
        [HL7Data("IN1", 7, 0, 0)]
        public string Phone { get; set; }
        [HL7Data("IN1", 8, 0, 0)]
        public string Group { get; set; }
        /// <summary>
        /// IN1-16 is the insured's name, split into family, given and middle name as components 1
        /// to 3.
        /// </summary>
        [HL7Data("IN1", 16, 1)]
        public string LastName { get; set; }
        [HL7Data("IN1", 16, 2)]
        public string FirstName { get; set; }
        [HL7Data("IN1", 16, 3)]
        public string MiddleName { get; set; }
        [HL7Data("IN1", 17, 0, 0)]
        public string InsuredRelationship { get; set; }
        /// <summary>
        /// This field is kept as a string with no HL7Format pattern, unlike the DateTime fields in
        /// the order classes.
        /// </summary>
        [HL7Data("IN1", 18, 0, 0)]
        public string DateofBirth { get; set; }
        /// <summary>
        /// IN1-19 reuses the street, city, state and zip component numbers of IN1-5.
        /// </summary>
        [HL7Data("IN1", 19, 1)]
        public string PatientStreetAddress { get; set; }
        [HL7Data("IN1", 19, 3)]
        public string PatientCity { get; set; }
        [HL7Data("IN1", 19, 4)]
        public string PatientState { get; set; }
        [HL7Data("IN1", 19, 5)]
        public string PatientZip { get; set; }
        /// <summary>
        /// IN1-36 is the policy number field of the HL7 insurance segment.
        /// </summary>
        [HL7Data("IN1", 36, 0, 0)]
        public string PolicyNumber { get; set; }
        [HL7Data("IN1", 47, 0, 0)]
        public string BillType { get; set; }
        [HL7Data("IN1", 49, 0, 0)]
        public string PolicyNumber2 { get; set; }
    }
    public class GuarantorInfo {
        [HL7Data("GT1", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("GT1", 3, 1)]
        public string LastName { get; set; }
        [HL7Data("GT1", 3, 2)]
        public string FirstName { get; set; }
        [HL7Data("GT1", 3, 3)]
        public string MiddleName { get; set; }
        /// <summary>
        /// GT1-5 follows the same address layout as IN1-5, with component 6 added for the country.
        /// </summary>
        [HL7Data("GT1", 5, 1)]
        public string StreetAddress { get; set; }
        [HL7Data("GT1", 5, 3)]
        public string City { get; set; }
        [HL7Data("GT1", 5, 4)]
        public string State { get; set; }
        [HL7Data("GT1", 5, 5)]
        public string Zip { get; set; }
        [HL7Data("GT1", 5, 6)]
        public string Country { get; set; }
        [HL7Data("GT1", 6, 0, 0)]
        public string Phone { get; set; }
        [HL7Data("GT1", 11, 0, 0)]
        public string Relationship { get; set; }
        [HL7Data("GT1", 19, 0, 0)]
        public string EmployerID { get; set; }
    }
    public class DiagnosisInfo {
        [HL7Data("DG1", 1, 0, 0)]
        public string SetID { get; set; }
        /// <summary>
        /// HL7Format gives the fixed text I10 for DG1-2, the diagnosis coding method.
        /// </summary>
        [HL7Data("DG1", 2, 0, 0)]
        [HL7Format(null, null, "I10")]
        public string CodingSystem { get; set; }
        [HL7Data("DG1", 3, 0, 0)]
        public string DiagnosisCode { get; set; }
        [HL7Data("DG1", 4, 0, 0)]
        public string DiagnosisDescription { get; set; }
    }
    public class CommonOrderInfo {
        /// <summary>
        /// NW is the HL7 order control code for a new order.
        /// </summary>
        [HL7Data("ORC", 1, 0, 0)]
        [HL7Format(null, null, "NW")]
        public string OrderControl { get; set; }
        [HL7Data("ORC", 2, 0, 0)]
        public string OrderNumber { get; set; }
        /// <summary>
        /// The pattern gives twelve digits, from the year down to minutes with no seconds, unlike
        /// the 14-digit MSH timestamp in the patient message.
        /// </summary>
        [HL7Data("ORC", 9, 0, 0)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// ORC-12 is the ordering provider: component 1 is the ID, followed by family, given and
        /// middle name and suffix. OBR-16 in OrderDetailInfo repeats this layout.
        /// </summary>
        [HL7Data("ORC", 12, 1)]
        public string ProviderID { get; set; }
        [HL7Data("ORC", 12, 2)]
        public string LastName { get; set; }
        [HL7Data("ORC", 12, 3)]
        public string FirstName { get; set; }
        [HL7Data("ORC", 12, 4)]
        public string MiddleName { get; set; }
        [HL7Data("ORC", 12, 5)]
        public string Suffix { get; set; }
        [HL7Data("ORC", 15, 0, 0)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime EffectiveDate { get; set; }
    }
    public class OrderDetailInfo {
        [HL7Data("OBR", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBR", 2, 0, 0)]
        public string OrderNumber { get; set; }
        /// <summary>
        /// OBR-4 pairs the test code in component 1 with its name in component 2.
        /// </summary>
        [HL7Data("OBR", 4, 1)]
        public string TestCode { get; set; }
        [HL7Data("OBR", 4, 2)]
        public string TestCodeName { get; set; }
        [HL7Data("OBR", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime ObservationDate { get; set; }
        [HL7Data("OBR", 13, 0, 0)]
        [HL7Format(null, null, "NG")]
        public string Fasting { get; set; }
        [HL7Data("OBR", 15, 1)]
        public string SpecimenSource { get; set; }
        [HL7Data("OBR", 16, 1)]
        public string ProviderID { get; set; }
        [HL7Data("OBR", 16, 2)]
        public string LastName { get; set; }
        [HL7Data("OBR", 16, 3)]
        public string FirstName { get; set; }
        [HL7Data("OBR", 16, 4)]
        public string MiddleName { get; set; }
        [HL7Data("OBR", 16, 5)]
        public string Suffix { get; set; }
        /// <summary>
        /// Like the nested-class tags this has a null segment, but it takes only two arguments and
        /// sits on a list; each OBXAOE element carries its own OBX tags.
        /// </summary>
        [HL7Data(null, 0)]
        public List<OBXAOE> AOEs { get; set; }
    }
    public class NotesCommentsInfo {
        [HL7Data("NTE", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("NTE", 3, 0, 0)]
        public string NoteText { get; set; }
    }
    /// <summary>
    /// Holds one OBX row: OBX-1 is the set number and OBX-2 the value type. OBX-3 gives the code
    /// and description as components 1 and 2, and OBX-5 holds the value kept in Answer.
    /// </summary>
    public class OBXAOE {
        [HL7Data("OBX", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBX", 2, 0, 0)]
        public string DataType { get; set; }
        [HL7Data("OBX", 3, 1)]
        public string AOECode { get; set; }
        [HL7Data("OBX", 3, 2)]
        public string AOEDescription { get; set; }
        [HL7Data("OBX", 5, 0, 0)]
        public string Answer { get; set; }
    }
    #endregion
}
