/*
 * Declares the segment models for CPL lab messages. These cover result-side classes for an order,
 * its tests and their observations. They also cover an outgoing order message with header,
 * patient, insurance, guarantor, order, test, diagnosis and note segments. Each mapped property is
 * tied to a segment and a field position through HL7Data, and dates and codes are set through
 * HL7Format. None of these classes reads or writes message text itself. Lists model repeating
 * segments, and OrderDetailInfo nests its own list of OBX question-and-answer entries.
 */
using System;

namespace JaltaLio.HL7.LabsCPL
{
    /// <summary>
    /// Holds the order header for results. It maps the same ORC fields and codes as CommonOrderInfo
    /// and adds lists for the OBR tests and NTE notes under the order.
    /// </summary>
    public class ORUCommonOrderInfo
    {
        [HL7Data("ORC", 1, 0, 0)]
        [HL7Format(null, null, "NW", null)]
        public string OrderControl { get; set; }

        [HL7Data("ORC", 2, 0, 0)]
        public string OrderNumber { get; set; }        

        [HL7Data("ORC", 5, 0, 0)]
        public string Prioirity { get; set; }

        [HL7Data("ORC", 9, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime TransactionDate { get; set; }

        [HL7Data("ORC", 12, 1, 0)]
        public string ProviderID { get; set; }
        [HL7Data("ORC", 12, 2, 0)]
        public string LastName { get; set; }
        [HL7Data("ORC", 12, 3, 0)]
        public string FirstName { get; set; }
        [HL7Data("ORC", 12, 4, 0)]
        public string MiddleName { get; set; }
        [HL7Data("ORC", 12, 5, 0)]
        public string Suffix { get; set; }

        [HL7Data("OBR", 0, 0, 0)]
        public System.Collections.Generic.List<ORUOrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data("NTE", 0, 0, 0)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }
    }

    /// <summary>
    /// Holds one test from an OBR line. Compared with OrderDetailInfo, it lacks the OBR-27 priority
    /// and the AOE list.
    /// </summary>
    public class ORUOrderDetailInfo
    {
        [HL7Data("OBR", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBR", 2, 0, 0)]
        public string OrderNumber { get; set; }
        [HL7Data("OBR", 4, 1, 0)]
        public string TestCode { get; set; }            // (62209-7)^Test Battery^LN
        [HL7Data("OBR", 4, 2, 0)]
        public string TestCodeName { get; set; }            // (62209-7)^Test Battery^LN

        [HL7Data("OBR", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ObservationDate { get; set; }

        [HL7Data("OBR", 11, 0, 0)]
        [HL7Format(null, null, "A", null)]
        public string SpecimanActionCode { get; set; }

        [HL7Data("OBR", 14, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ReceivedDate { get; set; }

        [HL7Data("OBR", 16, 1, 0)]
        public string ProviderID { get; set; }
        [HL7Data("OBR", 16, 2, 0)]
        public string LastName { get; set; }
        [HL7Data("OBR", 16, 3, 0)]
        public string FirstName { get; set; }
        [HL7Data("OBR", 16, 4, 0)]
        public string MiddleName { get; set; }
        [HL7Data("OBR", 16, 5, 0)]
        public string Suffix { get; set; }

        [HL7Data("OBR", 22, 0, 0)]
        public string ResultDateTime { get; set; }

        [HL7Data("OBX", 0, 0, 0)]
        public System.Collections.Generic.List<ObservationResult> Results { get; set; }

    }

    /// <summary>
    /// Holds one OBX result. Component 1 of OBX-5 is the plain value. For an ED value, components
    /// 3, 4 and 5 hold the data subtype, the encoding and the encoded data, which are read into
    /// PDF, Encoding and PDFData.
    /// </summary>
    public class ObservationResult
    {
        [HL7Data("OBX", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBX", 2, 0, 0)]
        public string DataType { get; set; }
        [HL7Data("OBX", 3, 1, 0)]
        public string ObservationID { get; set; }      // wbcc
        [HL7Data("OBX", 3, 2, 0)]
        public string ObservationName { get; set; }     // White blood count
        [HL7Data("OBX", 4, 0, 0)]
        public string SubID { get; set; }

        [HL7Data("OBX", 5, 1, 0)]
        public string ObservationValue { get; set; }

        [HL7Data("OBX", 5, 3, 0)]
        public string PDF { get; set; }
        [HL7Data("OBX", 5, 4, 0)]
        public string Encoding { get; set; }
        [HL7Data("OBX", 5, 5, 0)]
        public string PDFData { get; set; }

        [HL7Data("OBX", 6, 0, 0)]
        public string Units { get; set; }

        [HL7Data("OBX", 7, 0, 0)]
        public string ReferenceRange { get; set; }

        [HL7Data("OBX", 8, 0, 0)]
        public string AbnormalFlags { get; set; }

        [HL7Data("OBX", 11, 0, 0)]
        public string ResultStatus { get; set; }

        [HL7Data("OBX", 14, 0, 0)]
        public string DateOfObservation { get; set; }

        [HL7Data("OBX", 15, 0, 0)]
        public string PerformingLab { get; set; }

        [HL7Data("NTE", 0, 0, 0)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }




        /// <summary>
        /// Holds decoded bytes. It has no HL7Data attribute, and nothing in these classes fills it
        /// from PDFData.
        /// </summary>
        public byte[] btPDFData { get; set; }

    }

    /// <summary>
    /// Models an order message that holds one object or list per segment group. Insurance, order
    /// detail, diagnosis and notes are lists. Here Diagnosis is declared after the order details.
    /// </summary>
    public class OutgoingORMMessage : HL7Message
    {
        [HL7Data(null)]
        public HeaderInfo Header { get; set; }
        [HL7Data(null)]
        public PatientInfo Patient { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<InsuranceInfo> Insurance { get; set; }
        [HL7Data(null)]
        public GuarantorInfo Guarantor { get; set; }
        [HL7Data(null)]
        public CommonOrderInfo CommonOrder { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<OrderDetailInfo> OrderDetailInfo { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<DiagnosisInfo> Diagnosis { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }
    }

    /// <summary>
    /// Holds the message header. MSH-5 and MSH-6 carry no HL7Format code, while the sending
    /// application, message type, event, processing and version fields do.
    /// </summary>
    public class HeaderInfo
    {
        [HL7Data("MSH", 3, 0, 0)]
        [HL7Format(null, null, "JaltaLio", null)]
        public string SendingApplicationNamespaceId { get; set; }
        [HL7Data("MSH", 4, 0, 0)]
        public string SendingFacilityName { get; set; }

        [HL7Data("MSH", 5, 0, 0)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RecevingFacility { get; set; }

        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime Timestamp { get; set; }

        [HL7Data("MSH", 9, 1, 0)]
        [HL7Format(null, null, "ORM", null)]
        public string MessageType { get; set; }
        [HL7Data("MSH", 9, 2, 0)]
        [HL7Format(null, null, "O01", null)]
        public string EventType { get; set; }

        [HL7Data("MSH", 10, 0, 0)]
        public string MessageControl { get; set; }

        [HL7Data("MSH", 11, 0, 0)]
        [HL7Format(null, null, "P", null)]
        public string ProcessingId { get; set; }

        [HL7Data("MSH", 12, 0, 0)]
        [HL7Format(null, null, "2.3", null)]
        public string VersionId { get; set; }
    }

    /// <summary>
    /// Holds the patient from PID. PID-2 and PID-3 give the external and internal IDs, and PID-5
    /// splits into last, first and middle name.
    /// </summary>
    public class PatientInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("PID", 2, 0, 0)]
        public string ExternalId { get; set; }

        [HL7Data("PID", 3, 0, 0)]
        public string InternalId { get; set; }

        [HL7Data("PID", 5, 1, 0)]
        public string LastName { get; set; }
        [HL7Data("PID", 5, 2, 0)]
        public string FirstName { get; set; }
        [HL7Data("PID", 5, 3, 0)]
        public string MiddleName { get; set; }

        /// <summary>
        /// An empty date of birth reads as 19000101.
        /// </summary>
        [HL7Data("PID", 7, 0, 0)]
        [HL7Format(format: "yyyyMMdd", defaultValue: "19000101")]
        public DateTime DateOfBirth { get; set; }

        [HL7Data("PID", 8, 0, 0)]
        public string Sex { get; set; }

        [HL7Data("PID", 15, 0, 0)]
        public string BillType { get; set; }

    }

    /// <summary>
    /// Holds the order header for an outgoing order. It maps the same ORC fields and codes as
    /// ORUCommonOrderInfo but has no child lists, because the tests sit in the message's own
    /// OrderDetailInfo list.
    /// </summary>
    public class CommonOrderInfo
    {
        [HL7Data("ORC", 1, 0, 0)]
        [HL7Format(null, null, "NW", null)]
        public string OrderControl { get; set; }

        [HL7Data("ORC", 2, 0, 0)]
        public string OrderNumber { get; set; }
        
        [HL7Data("ORC", 5, 0, 0)]
        public string Prioirity { get; set; }

        [HL7Data("ORC", 9, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime TransactionDate { get; set; }

        [HL7Data("ORC", 12, 1, 0)]
        public string ProviderID { get; set; }
        [HL7Data("ORC", 12, 2, 0)]
        public string LastName { get; set; }
        [HL7Data("ORC", 12, 3, 0)]
        public string FirstName { get; set; }
        [HL7Data("ORC", 12, 4, 0)]
        public string MiddleName { get; set; }
        [HL7Data("ORC", 12, 5, 0)]
        public string Suffix { get; set; }
    }

    /// <summary>
    /// Holds one ordered test from OBR. OBR-27 component 6 gives Priority, which is separate from
    /// the ORC-5 value in CommonOrderInfo.
    /// </summary>
    public class OrderDetailInfo
    {
        [HL7Data("OBR", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBR", 2, 0, 0)]
        public string OrderNumber { get; set; }
        [HL7Data("OBR", 4, 1, 0)]
        public string TestCode { get; set; }            // (62209-7)^Test Battery^LN
        [HL7Data("OBR", 4, 2, 0)]
        public string TestCodeName { get; set; }            // (62209-7)^Test Battery^LN

        [HL7Data("OBR", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ObservationDate { get; set; }

        [HL7Data("OBR", 11, 0, 0)]
        [HL7Format(null, null, "A", null)]
        public string SpecimanActionCode { get; set; }

        [HL7Data("OBR", 14, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ReceivedDate { get; set; }

        [HL7Data("OBR", 16, 1, 0)]
        public string ProviderID { get; set; }
        [HL7Data("OBR", 16, 2, 0)]
        public string LastName { get; set; }
        [HL7Data("OBR", 16, 3, 0)]
        public string FirstName { get; set; }
        [HL7Data("OBR", 16, 4, 0)]
        public string MiddleName { get; set; }
        [HL7Data("OBR", 16, 5, 0)]
        public string Suffix { get; set; }

        [HL7Data("OBR", 22, 0, 0)]
        public string ResultDateTime { get; set; }

        [HL7Data("OBR", 27, 6, 0)]
        public string Priority { get; set; }

        [HL7Data(null)]
        public System.Collections.Generic.List<OBXAOE> AOEs { get; set; }

    }

    /// <summary>
    /// Holds insurance from IN1. IN1-5 and IN1-19 are split into street, city, state and zip at
    /// components 1, 3, 4 and 5, and component 2 is not mapped.
    /// </summary>
    public class InsuranceInfo
    {
        [HL7Data("IN1", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("IN1", 3, 0, 0)]
        public string CompanyID { get; set; }

        [HL7Data("IN1", 4, 0, 0)]
        public string CompanyName { get; set; }

        [HL7Data("IN1", 5, 1, 0)]
        public string StreetAddress { get; set; }
        [HL7Data("IN1", 5, 3, 0)]
        public string City { get; set; }
        [HL7Data("IN1", 5, 4, 0)]
        public string State { get; set; }
        [HL7Data("IN1", 5, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("IN1", 7, 0, 0)]
        public string Phone { get; set; }

        [HL7Data("IN1", 8, 0, 0)]
        public string Group { get; set; }


        [HL7Data("IN1", 16, 1, 0)]
        public string LastName { get; set; }
        [HL7Data("IN1", 16, 2, 0)]
        public string FirstName { get; set; }
        [HL7Data("IN1", 16, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("IN1", 17, 0, 0)]
        public string InsuredRelationship { get; set; }

        /// <summary>
        /// DateofBirth is a raw string, so no date pattern or default applies, unlike
        /// PatientInfo.DateOfBirth.
        /// </summary>
        [HL7Data("IN1", 18, 0, 0)]
        public string DateofBirth { get; set; }

        [HL7Data("IN1", 19, 1, 0)]
        public string PatientStreetAddress { get; set; }
        [HL7Data("IN1", 19, 3, 0)]
        public string PatientCity { get; set; }
        [HL7Data("IN1", 19, 4, 0)]
        public string PatientState { get; set; }
        [HL7Data("IN1", 19, 5, 0)]
        public string PatientZip { get; set; }

        [HL7Data("IN1", 36, 0, 0)]
        public string PolicyNumber { get; set; }

        [HL7Data("IN1", 43, 0, 0)]
        public string Gender { get; set; }

    }

    /// <summary>
    /// Holds the guarantor from GT1. The GT1-5 address adds Country at component 6 to the usual
    /// street, city, state and zip.
    /// </summary>
    public class GuarantorInfo
    {
        [HL7Data("GT1", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("GT1", 3, 1, 0)]
        public string LastName { get; set; }
        [HL7Data("GT1", 3, 2, 0)]
        public string FirstName { get; set; }
        [HL7Data("GT1", 3, 3, 0)]
        public string MiddleName { get; set; }

        [HL7Data("GT1", 5, 1, 0)]
        public string StreetAddress { get; set; }
        [HL7Data("GT1", 5, 3, 0)]
        public string City { get; set; }
        [HL7Data("GT1", 5, 4, 0)]
        public string State { get; set; }
        [HL7Data("GT1", 5, 5, 0)]
        public string Zip { get; set; }
        [HL7Data("GT1", 5, 6, 0)]
        public string Country { get; set; }

        [HL7Data("GT1", 6, 0, 0)]
        public string Phone { get; set; }

        [HL7Data("GT1", 12, 0, 0)]
        public string SSN { get; set; }

    }

    /// <summary>
    /// Holds a diagnosis from DG1. DG1-3 splits into the code and the description at components 1
    /// and 2.
    /// </summary>
    public class DiagnosisInfo
    {
        [HL7Data("DG1", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("DG1", 3, 1, 0)]
        public string DiagnosisCode { get; set; }

        [HL7Data("DG1", 3, 2, 0)]
        public string DiagnosisDescription { get; set; }

    }

    /// <summary>
    /// Holds a note from NTE. NTE-2 is not mapped, and NTE-3 holds the text.
    /// </summary>
    public class NotesCommentsInfo
    {
        [HL7Data("NTE", 1, 0, 0)]
        public string SetID { get; set; }

        [HL7Data("NTE", 3, 0, 0)]
        public string NoteText { get; set; }
    }

    /// <summary>
    /// Holds a question-and-answer entry sent as OBX under a test. OBX-3 gives the test code and
    /// the question, and OBX-5 gives the answer.
    /// </summary>
    public class OBXAOE
    {
        [HL7Data("OBX", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBX", 2, 0, 0)]
        public string DataType { get; set; }
        [HL7Data("OBX", 3, 1, 0)]
        public string TestCode { get; set; }
        [HL7Data("OBX", 3, 2, 0)]
        public string Question { get; set; }
         
        /// <summary>
        /// Answer maps OBX-5 with component 0, while ObservationResult reads component 1 of the
        /// same field.
        /// </summary>
        [HL7Data("OBX", 5, 0, 0)]
        public string Answer { get; set; }
    }
}
