/*
 * Describes an outgoing ORM order message for the LabTech lab as classes whose properties are
 * tagged with a segment id and a field, and optionally a component, position such as MSH-9.1 or
 * OBR-16.3. Some tags also carry date patterns and FillTextRight text. OutgoingORMMessage groups
 * one header, patient, guarantor and common order with lists of insurances, order details,
 * diagnoses and notes. Each order detail carries its own list of OBX question-and-answer entries.
 * The incoming ORU parser in the same namespace also uses HeaderInfo, PatientInfo and
 * NotesCommentsInfo. No method here builds message text.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsLabTech
{
    /// <summary>
    /// Each property has a bare [HL7Data] tag. The segment ids and positions are on the properties
    /// of the nested classes.
    /// </summary>
    public class OutgoingORMMessage : HL7Message
    {
        [HL7Data]
        public HeaderInfo Header { get; set; }

        [HL7Data]
        public PatientInfo Patient { get; set; }

        [HL7Data]
        public List<InsuranceInfo> Insurance { get; set; }

        [HL7Data]
        public GuarantorInfo Guarantor { get; set; }

        [HL7Data]
        public CommonOrderInfo CommonOrder { get; set; }

        [HL7Data]
        public List<OrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data]
        public List<DiagnosisInfo> Diagnosis { get; set; }

        [HL7Data]
        public List<NotesCommentsInfo> NotesComments { get; set; }
    }


    /// <summary>
    /// MSH fields 3 to 12. The incoming LabTech parser also fills this class from MSH lines.
    /// </summary>
    public class HeaderInfo
    {
        [HL7Data("MSH", 3)]
        [HL7Format(FillTextRight = "JaltaLio")]
        public string SendingApplicationNamespaceId { get; set; }

        [HL7Data("MSH", 4)]
        public string SendingFacilityName { get; set; }

        [HL7Data("MSH", 5)]
        public string RecevingApplication { get; set; }

        [HL7Data("MSH", 6)]
        public string RecevingFacility { get; set; }

        /// <summary>
        /// The fourteen-digit .NET pattern runs from year down to second.
        /// </summary>
        [HL7Data("MSH", 7)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// MSH-9 is split into message type (component 1) and event type (component 2).
        /// </summary>
        [HL7Data("MSH", 9, 1)]
        [HL7Format(FillTextRight = "ORM")]
        public string MessageType { get; set; }
        [HL7Data("MSH", 9, 2)]
        [HL7Format(FillTextRight = "O01")]
        public string EventType { get; set; }

        [HL7Data("MSH", 10)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11)]
        [HL7Format(FillTextRight = "P")]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12)]
        [HL7Format(FillTextRight = "2.3")]
        public string VersionId { get; set; }

    }

    /// <summary>
    /// Patient fields from PID. The incoming LabTech parser fills this from PID lines, and outgoing
    /// orders carry it too.
    /// </summary>
    public class PatientInfo
    {

       [HL7Data("PID", 1)]
       [HL7Format(FillTextRight = "1")]
        public string SetId { get; set; }

       [HL7Data("PID", 2)]      
        public string ExternalId { get; set; }

       [HL7Data("PID", 3)]
        public string InternalId { get; set; }

       /// <summary>
       /// PID-5 components 1 to 3 are last, first and middle name.
       /// </summary>
       [HL7Data("PID", 5, 1)]
        public string LastName { get; set; }

       [HL7Data("PID", 5, 2)]
        public string FirstName { get; set; }

       [HL7Data("PID", 5, 3)]
        public string MiddleName { get; set; }

       /// <summary>
       /// The eight-digit pattern is year, month and day, with no time part.
       /// </summary>
       [HL7Data("PID", 7)]
       [HL7Format("yyyyMMdd", FillTextRight = "19000101")]
        public DateTime DateOfBirth { get; set; }

        
       [HL7Data("PID", 8)]
        public string Sex { get; set; }

        [HL7Data("PID", 15)]
        public string BillType { get; set; }
    }

    /// <summary>
    /// Order-level ORC fields for an outgoing order. ORC-2 is one whole field here, unlike the
    /// LabCorp incoming order class, which splits it into two components.
    /// </summary>
    public class CommonOrderInfo
    {
        [HL7Format(FillTextRight = "NW")]
        [HL7Data("ORC", 1)]
        public string OrderControl { get; set; }

        [HL7Data("ORC", 2)]       
        public string OrderNumber { get; set; }

        [HL7Data("ORC", 5)]
        public string Prioirity { get; set; }

        /// <summary>
        /// The fourteen-digit pattern includes seconds.
        /// </summary>
        [HL7Data("ORC", 9)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime TransactionDate { get; set; }
       
        [HL7Data("ORC", 12,1)]
        public string ProviderID { get; set; }

        [HL7Data("ORC", 12,2)]
        public string LastName { get; set; }

        [HL7Data("ORC", 12,3)]
        public string FirstName { get; set; }

        [HL7Data("ORC", 12,4)]
        public string MiddleName { get; set; }
        [HL7Data("ORC", 12, 5)]
        public string Suffix { get; set; }

    }

    /// <summary>
    /// One OBR per ordered test, with the ordering provider in OBR-16 components 1 to 5 and the AOE
    /// entries for that test.
    /// </summary>
    public class OrderDetailInfo
    {
        [HL7Data("OBR", 1)]
        public string SetID { get; set; }

        [HL7Data("OBR", 2)]    
        public string OrderNumber { get; set; }

        [HL7Data("OBR", 4, 1)]
        public string TestCode { get; set; }

        [HL7Data("OBR", 4, 2)]
        public string TestCodeName { get; set; }

        /// <summary>
        /// Both OBR dates use the same fourteen-digit pattern as ORC-9.
        /// </summary>
        [HL7Data("OBR", 7)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ObservationDate { get; set; }

        [HL7Data("OBR", 11)]
        [HL7Format(FillTextRight = "A")]
        public string SpecimanActionCode { get; set; }

        [HL7Data("OBR", 14)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ReceivedDate { get; set; }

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

        [HL7Data("OBR", 22)]       
        public string ResultDateTime { get; set; }

        /// <summary>
        /// Component 6 of OBR-27, which is the priority part of the quantity/timing field in HL7
        /// 2.3.
        /// </summary>
        [HL7Data("OBR", 27, 6)]
        public string Priority { get; set; }


        /// <summary>
        /// A bare [HL7Data] tag, as on the message root. Each OBXAOE maps one OBX line.
        /// </summary>
        [HL7Data]
        public List<OBXAOE> AOEs { get; set; }


    }

    /// <summary>
    /// One IN1 insurance segment. IN1-5 and IN1-19 are addresses with the street in component 1 and
    /// city, state and zip in components 3 to 5. Component 2 is not mapped.
    /// </summary>
    public class InsuranceInfo
    {
        [HL7Data("IN1", 1)]
        public string SetID { get; set; }

        [HL7Data("IN1", 2)]
        public string CompanyCode { get; set; }

        [HL7Data("IN1", 3)]
        public string CompanyID { get; set; }

        [HL7Data("IN1", 4)]
        public string CompanyName { get; set; }

        [HL7Data("IN1", 5, 1)]
        public string StreetAddress { get; set; }

        [HL7Data("IN1", 5, 3)]
        public string City { get; set; }

        [HL7Data("IN1", 5, 4)]
        public string State { get; set; }

        [HL7Data("IN1", 5, 5)]
        public string Zip { get; set; }

        [HL7Data("IN1", 7)]
        public string Phone { get; set; }

        [HL7Data("IN1", 8)]
        public string Group { get; set; }

        /// <summary>
        /// IN1-16 components 1 to 3 give the insured person's name parts.
        /// </summary>
        [HL7Data("IN1", 16, 1)]
        public string LastName { get; set; }

        [HL7Data("IN1", 16, 2)]
        public string FirstName { get; set; }

        [HL7Data("IN1", 16, 3)]
        public string MiddleName { get; set; }

        [HL7Data("IN1", 17)]
        public string InsuredRelationship { get; set; }

        /// <summary>
        /// Kept as a plain string with no date pattern, unlike PatientInfo.DateOfBirth.
        /// </summary>
        [HL7Data("IN1", 18)]
        public string DateofBirth { get; set; }

        [HL7Data("IN1", 19, 1)]
        public string PatientStreetAddress { get; set; }

        [HL7Data("IN1", 19, 3)]
        public string PatientCity { get; set; }

        [HL7Data("IN1", 19, 4)]
        public string PatientState { get; set; }

        [HL7Data("IN1", 19, 5)]
        public string PatientZip { get; set; }

        [HL7Data("IN1", 36)]
        public string PolicyNumber { get; set; }

        [HL7Data("IN1", 43)]
        public string Gender { get; set; }
    }

    /// <summary>
    /// One GT1 guarantor segment. The name is in GT1-3 components 1 to 3, and the address is in
    /// GT1-5 with component 2 skipped and country in component 6.
    /// </summary>
    public class GuarantorInfo
    {
        [HL7Data("GT1", 1)]
        public string SetID { get; set; }

        [HL7Data("GT1", 3,1)]
        public string LastName { get; set; }

        [HL7Data("GT1", 3, 2)]
        public string FirstName { get; set; }

        [HL7Data("GT1", 3, 3)]
        public string MiddleName { get; set; }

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

        [HL7Data("GT1", 6)]
        public string Phone { get; set; }

        [HL7Data("GT1", 12)]
        public string SSN { get; set; }
    }

    /// <summary>
    /// One DG1 segment. DG1-3 carries the code in component 1 and its description in component 2.
    /// </summary>
    public class DiagnosisInfo
    {
        [HL7Data("DG1",1)]
        public string SetID { get; set; }

        [HL7Data("DG1", 3,1)]
        public string DiagnosisCode { get; set; }

        [HL7Data("DG1", 3,2)]
        public string DiagnosisDescription { get; set; }

    }

    /// <summary>
    /// NTE-1 and NTE-3, with NTE-2 not mapped. The incoming parser attaches these at message, order
    /// or result level.
    /// </summary>
    public class NotesCommentsInfo
    {
        [HL7Data("NTE",1)]
        public string SetID { get; set; }

        [HL7Data("NTE",3)]
        public string NoteText { get; set; }
    }

    /// <summary>
    /// One question-and-answer pair sent as an OBX line. OBX-3 holds the test code and question
    /// text, and OBX-5 holds the answer as one field.
    /// </summary>
    public class OBXAOE
    {
        [HL7Data("OBX", 1)]
        public string SetID { get; set; }

        [HL7Data("OBX", 2)]
        public string DataType { get; set; }

        [HL7Data("OBX", 3, 1)]
        public string TestCode { get; set; }

        [HL7Data("OBX", 3, 2)]
        public string Question { get; set; }

        [HL7Data("OBX", 5)]
        public string Answer { get; set; }

    }
}
