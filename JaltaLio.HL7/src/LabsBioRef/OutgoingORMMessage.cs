/*
 * Turns lab messages in HL7 pipe-delimited text into typed objects. An incoming result message is
 * parsed line by line into a header, a patient and a tree of order, test and observation objects.
 * An outgoing order message is held as one object or list per segment group. Each property carries
 * an HL7Data attribute naming its segment and position, and some also carry an HL7Format attribute
 * with a date pattern or a code. Parse hands each line and a fresh object to the inherited
 * parseProperties, and it keeps cursors to the latest order, test and result so that each OBX and
 * NTE joins the right parent.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsBioRef
{

    /// <summary>
    /// Parse builds the result message in a single pass and does not clear earlier values. A second
    /// call on the same object keeps the old header, patient and notes. Because the cursors start
    /// empty, that call skips a leading ORC, since CommonOrder is already set, and opens a fresh
    /// empty order at the first OBR.
    /// </summary>
    public class IncomingORUMessage : HL7Message
    {
        [HL7Data(null)]
        public HeaderInfo Header { get; set; }
        [HL7Data(null)]
        public PatientInfo Patient { get; set; }

        [HL7Data("ORC")]
        public ORUCommonOrderInfo CommonOrder { get; set; }

        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        public void Parse(string[] hl7Lines)
        {
            string lineSegment = "";
            // These cursors point to the open order, the latest OBR test and the latest OBX
            // result. Each OBX and NTE is attached through them, so the places where they are
            // reset decide where later segments land.
            ORUCommonOrderInfo currentOrderInfo = null;
            ORUOrderDetailInfo currentOrderDetailInfo = null;
            ObservationResult currentOrderResult = null;

            foreach (string hl7Line in hl7Lines)
            {
                // Lines that are null or shorter than three characters are skipped, because
                // Substring(0, 3) would throw on them. The segment id is the first three
                // characters, so a line such as MSH|... gives MSH.
                if (hl7Line == null || hl7Line.Length < 3)
                    continue;
                lineSegment = hl7Line.Substring(0,3);
                switch (lineSegment)
                {
                    case "MSH":
                        // A repeated MSH or PID replaces the earlier object instead of adding one.
                        Header = new HeaderInfo();
                        parseProperties(hl7Line, Header);
                        break;
                    case "PID":
                        Patient = new PatientInfo();
                        parseProperties(hl7Line, Patient);
                        break;
                    case "ORC":
                        // Only the first ORC is parsed and opens the order, and a later ORC is not
                        // parsed. If an OBR has already opened an empty order, this check sees
                        // CommonOrder as set and the ORC fields stay unread.
                        if (CommonOrder == null)
                        {
                            CommonOrder = new ORUCommonOrderInfo();
                            parseProperties(hl7Line, CommonOrder);
                            currentOrderInfo = CommonOrder;
                            // The test list is created here so that the OBR case can add to it
                            // without a null check.
                            currentOrderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        // Clearing both cursors makes an NTE that follows this ORC attach to the
                        // order, not to a result from before it.
                        currentOrderDetailInfo = null;
                        currentOrderResult = null;
                        break;
                    case "OBR":
                        // Every OBR is added to the order opened by the first ORC. When no ORC came
                        // before it, an empty order is opened to hold it.
                        if (currentOrderInfo == null)
                        {
                            CommonOrder = new ORUCommonOrderInfo();
                            currentOrderInfo = CommonOrder;
                            currentOrderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        // Each OBR becomes a new test with an empty result list, so the OBX lines
                        // after it attach to this test.
                        ORUOrderDetailInfo newDetail = new ORUOrderDetailInfo();
                        parseProperties(hl7Line, newDetail);
                        currentOrderInfo.OrderDetailInfo.Add(newDetail);
                        currentOrderDetailInfo = newDetail;
                        currentOrderDetailInfo.Results = new List<ObservationResult>();
                        // With no current result, an NTE directly after an OBR goes to the order's
                        // notes, not to this test, because the note routing has no test-level
                        // target.
                        currentOrderResult = null;
                        break;
                    case "OBX":
                        // An OBX joins the test opened by the latest OBR, so results that follow a
                        // second OBR go to that second test.
                        ObservationResult result = new ObservationResult();
                        parseProperties(hl7Line, result);
                        currentOrderDetailInfo.Results.Add(result);
                        
                        // For data type ED, the text read into PDFData is base64-decoded into
                        // btPDFData, and for any other type btPDFData stays null. The result is
                        // already in the list at this point. If Convert.FromBase64String throws
                        // FormatException on malformed text, Parse stops, the result stays in the
                        // list and btPDFData stays null.
                        if (result.DataType == "ED")
                        {
                            result.btPDFData = Convert.FromBase64String(result.PDFData);
                        }
                        // From here on, NTE lines attach to this result until the next OBX, OBR or
                        // ORC.
                        currentOrderResult = result;
                        break;
                    case "NTE":
                        NotesCommentsInfo noteInfo = new NotesCommentsInfo();
                        parseProperties(hl7Line, noteInfo);
                        // A note goes to the latest result if there is one, otherwise to the
                        // order. Before any ORC there is neither, so the note goes to the message.
                        // The note list is created on first use, so it is null when there are no
                        // notes.
                        if(currentOrderResult != null)
                        {
                            if(currentOrderResult.NotesComments == null)
                            {
                                currentOrderResult.NotesComments = new List<NotesCommentsInfo>();
                            }
                            currentOrderResult.NotesComments.Add(noteInfo);
                        }
                        else if(currentOrderInfo != null)
                        {
                            if(currentOrderInfo.NotesComments == null)
                            {
                                currentOrderInfo.NotesComments = new List<NotesCommentsInfo>();
                            }
                            currentOrderInfo.NotesComments.Add(noteInfo);
                        }
                        else
                        {
                            if(NotesComments == null)
                            {
                                NotesComments = new List<NotesCommentsInfo>();
                            }
                            NotesComments.Add(noteInfo);
                        }
                        break;
                    // Segments other than MSH, PID, ORC, OBR, OBX and NTE are ignored, so a PV1
                    // line in an incoming message is not read.
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds the order header read from the first ORC. The two numbers after the segment name
    /// follow field and component positions, so ORC-12 components 1 to 5 give the provider ID and
    /// the name parts.
    /// </summary>
    public class ORUCommonOrderInfo
    {
        [HL7Data("ORC", 1, 0, 0)]
        [HL7Format(null, null, "RE", null)]
        public string OrderControl { get; set; }

        [HL7Data("ORC", 2, 0, 0)]
        public string OrderNumber { get; set; }

        [HL7Data("ORC", 5, 0, 0)]
        public string Status { get; set; }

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

        [HL7Data("ORC", 15, 0, 0)]
        public string EffectiveDate { get; set; }

        [HL7Data("OBR", 0, 0, 0)]
        public System.Collections.Generic.List<ORUOrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data("NTE", 0, 0, 0)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }
    }

    /// <summary>
    /// Holds one test from an OBR line. OBR-4 components 1 and 2 split the test identifier into its
    /// code and its name.
    /// </summary>
    public class ORUOrderDetailInfo
    {
        [HL7Data("OBR", 1, 0, 0)]
        public string SetID { get; set; }
        [HL7Data("OBR", 2, 0, 0)]
        public string OrderNumber { get; set; }

        [HL7Data("OBR", 3, 0, 0)]
        public string FillerNumber { get; set; }

        [HL7Data("OBR", 4, 1, 0)]
        public string TestCode { get; set; }            // (62209-7)^Test Battery^LN
        [HL7Data("OBR", 4, 2, 0)]
        public string TestCodeName { get; set; }            // (62209-7)^Test Battery^LN

        [HL7Data("OBR", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime ObservationDate { get; set; }

        /// <summary>
        /// ReceivedDate reads OBR-14 with the same fourteen-digit pattern as ObservationDate.
        /// </summary>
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

        /// <summary>
        /// ResultDateTime and ResultStatus are kept as raw strings, so no date pattern is applied
        /// to them.
        /// </summary>
        [HL7Data("OBR", 22, 0, 0)]
        public string ResultDateTime { get; set; }
        
        [HL7Data("OBR", 25, 0, 0)]
        public string ResultStatus { get; set; }

        /// <summary>
        /// Parse creates this list when it reads the OBR, and each OBX that follows adds one entry
        /// until the next OBR.
        /// </summary>
        [HL7Data("OBX", 0, 0, 0)]
        public System.Collections.Generic.List<ObservationResult> Results { get; set; }

    }

    /// <summary>
    /// Holds one OBX result. OBX-5 is split into components: component 1 is the plain value, and
    /// for an ED value components 4 and 5 hold the encoding and the encoded data.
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
        
        [HL7Data("OBX", 5, 4, 0)]
        public string Encoding { get; set; }
        /// <summary>
        /// Holds the encoded text. Parse decodes it into btPDFData only when DataType is ED.
        /// </summary>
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

        /// <summary>
        /// Parse creates this list on the first NTE after this OBX. It is null when no note
        /// follows.
        /// </summary>
        [HL7Data("NTE", 0, 0, 0)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }




        /// <summary>
        /// Holds the decoded bytes of PDFData. This property has no HL7Data attribute and is set
        /// only by Parse.
        /// </summary>
        public byte[] btPDFData { get; set; }

    }

    /// <summary>
    /// Models an order message with one property per segment group. No parsing code is shown for
    /// it, so its contents come from whoever fills it. Repeating segments, such as insurance,
    /// diagnosis, order detail and notes, are held as lists.
    /// </summary>
    public class OutgoingORMMessage : HL7Message
    {
        [HL7Data(null)]
        public HeaderInfo Header { get; set; }
        [HL7Data(null)]
        public PatientInfo Patient { get; set; }
        [HL7Data(null)]
        public PatientVisit Visit { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<InsuranceInfo> Insurance { get; set; }
        [HL7Data(null)]
        public GuarantorInfo Guarantor { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<DiagnosisInfo> Diagnosis { get; set; }
        [HL7Data(null)]
        public CommonOrderInfo CommonOrder { get; set; }
        [HL7Data(null)]
        public System.Collections.Generic.List<OrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data(null)]
        public System.Collections.Generic.List<NotesCommentsInfo> NotesComments { get; set; }
    }

    /// <summary>
    /// Holds the message header. Several fields carry a code as the third HL7Format argument, for
    /// example ORM and O01 on the two components of MSH-9 and 2.3 on MSH-12.
    /// </summary>
    public class HeaderInfo
    {
        [HL7Data("MSH", 3, 0, 0)]
        [HL7Format(null, null, "JaltaLio", null)]
        public string SendingApplicationNamespaceId { get; set; }
        [HL7Data("MSH", 4, 0, 0)]
        public string SndBioRefAccountNum { get; set; }

        [HL7Data("MSH", 5, 0, 0)]
        [HL7Format(null, null, "BIOR", null)]
        public string RecevingApplication { get; set; }
        [HL7Data("MSH", 6, 0, 0)]
        public string RcvBioRefAccountNum { get; set; }

        [HL7Data("MSH", 7, 0, 0)]
        [HL7Format("yyyyMMddHHmm")]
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
    /// Holds the patient identity from PID. PID-5 is split into last, first and middle name, PID-11
    /// into address parts, and PID-13 into phone, use code, phone type and email.
    /// </summary>
    public class PatientInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1", null)]
        public string SetId { get; set; }

        [HL7Data("PID", 2, 0, 0)]
        public string PatientIDExternal { get; set; }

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

        [HL7Data("PID", 10, 0, 0)]
        public string Race { get; set; }

        [HL7Data("PID", 11, 1, 0)]
        public string AddressLine1 { get; set; }
        [HL7Data("PID", 11, 2, 0)]
        public string AddressLine2 { get; set; }
        [HL7Data("PID", 11, 3, 0)]
        public string City { get; set; }
        [HL7Data("PID", 11, 4, 0)]
        public string State { get; set; }
        [HL7Data("PID", 11, 5, 0)]
        public string Zip { get; set; }

        [HL7Data("PID", 13, 1, 0)]
        [HL7Format(null, null, null, "Y")]
        public string Phone { get; set; }
        [HL7Data("PID", 13, 2, 0)]
        [HL7Format(null, null, null, "Y")]
        public string UseCode { get; set; }
        [HL7Data("PID", 13, 3, 0)]
        [HL7Format(null, null, null, "Y")]
        public string PhoneType { get; set; }
        [HL7Data("PID", 13, 4, 0)]
        [HL7Format(null, null, null, "Y")]
        public string Email { get; set; }

        [HL7Data("PID", 18, 1, 0)]
        [HL7Format(null, null, null, "Y")]
        public string AccountNumber { get; set; }

        [HL7Data("PID", 22, 0, 0)]
        [HL7Format(null, null, null, "Y")]
        public string Ethnicity { get; set; }

    }

    /// <summary>
    /// Holds the visit segment PV1. PV1-2 carries O as its HL7Format code.
    /// </summary>
    public class PatientVisit
    {
        [HL7Data("PV1", 1, 0, 0)]
        public string SetId { get; set; }

        [HL7Data("PV1", 2, 0, 0)]
        [HL7Format(null, null, "O", null)]
        public string PatientClass { get; set; }

        [HL7Data("PV1", 3, 0, 0)]
        public string BioRefAccountNum { get; set; }

        [HL7Data("PV1", 7, 0, 0)]
        public string AttendingDoctor { get; set; }


    } 
}
