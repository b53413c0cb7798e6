/*
 * Parses an incoming ORU result message from the LabTech lab into one order tree. Parse walks the
 * lines in order, picks each segment by its first three characters, has parseProperties fill a new
 * object, and attaches it to the current ORC, OBR or OBX kept in locals. Unlike the LabCorp parser
 * in the document, it keeps a single common order and decodes the Base64 text of each ED-typed OBX
 * into bytes at once. It also ignores ZEF and ZPS lines. HeaderInfo, PatientInfo and
 * NotesCommentsInfo come from the outgoing-message file in the same namespace.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JaltaLio.HL7.LabsLabTech
{
    /// <summary>
    /// Header and Patient hold the last MSH and PID read. CommonOrder is the first ORC, or a blank
    /// order made for an OBR that came first. NotesComments stays null unless an NTE comes before
    /// any ORC, OBR and OBX.
    /// </summary>
    public class IncomingORUMessage : HL7Message
    {


        public IncomingORUMessage() { }
        [HL7Data]
        public HeaderInfo Header { get; set; }

        [HL7Data]
        public PatientInfo Patient { get; set; }
        [HL7Data("ORC")]
        public ORUCommonOrderInfo CommonOrder { get; set; }
        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }


        /// <summary>
        /// Reads segments in order and builds the tree as it goes; an OBR with no ORC before it goes
        /// under an empty order, and each OBX must follow an OBR, or the current parent is null and the add throws.
        /// </summary>
        public void Parse(string[] hl7Lines)
        {
            string strSegment = "";
            // Current ORC, OBR and OBX. The next child segment is attached to whichever of these
            // is set.
            ORUCommonOrderInfo orderInfo = null;
            ORUOrderDetailInfo orderDetailInfo = null;
            ObservationResult observationResultTemp = null;
            foreach (var hl7Line in hl7Lines)
            {
                // Lines under three characters, empty ones included, are skipped.
                if (hl7Line.Length < 3)
                {
                    continue;
                }
                // Ids are matched case-sensitively, and any id not listed falls to default and is
                // skipped.
                strSegment = hl7Line.Substring(0, 3);
                switch (strSegment)
                {
                    case "MSH":
                        this.Header = new HeaderInfo();
                        parseProperties(hl7Line, this.Header);
                        break;
                    case "PID":
                        this.Patient = new PatientInfo();
                        parseProperties(hl7Line, this.Patient);
                        break;
                    case "ORC":
                        // Only the first ORC is parsed and stored. A later ORC is not read, but it
                        // still clears the current OBR and OBX, so the OBRs after it join the
                        // first order.
                        if (this.CommonOrder == null)
                        {
                            this.CommonOrder = new ORUCommonOrderInfo();
                            parseProperties(hl7Line, this.CommonOrder);
                            orderInfo = this.CommonOrder;
                            orderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        // Clearing these makes an NTE right after an ORC attach to the order
                        // rather than to a result of an earlier OBR.
                        orderDetailInfo = null;
                        observationResultTemp = null;
                        break;
                    case "OBR":
                        ORUOrderDetailInfo _orderDetailInfo = new ORUOrderDetailInfo();
                        parseProperties(hl7Line, _orderDetailInfo);
                        // An OBR before any ORC gets a blank order, which is also stored as
                        // CommonOrder. A later ORC then finds CommonOrder set, so its fields are
                        // never read.
                        if (orderInfo == null)
                        {
                            orderInfo = this.CommonOrder = new ORUCommonOrderInfo();
                            orderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        orderInfo.OrderDetailInfo.Add(_orderDetailInfo);
                        orderDetailInfo = _orderDetailInfo;
                        // Each OBR starts its own result list. Clearing the current result sends
                        // the NTE lines right after the OBR to the order.
                        orderDetailInfo.Results = new List<ObservationResult>();
                        observationResultTemp = null;
                        break;
                    case "OBX":
                        ObservationResult _observationResult = new ObservationResult();
                        parseProperties(hl7Line, _observationResult);
                        orderDetailInfo.Results.Add(_observationResult);
                        // For type ED, OBX-5 component 5 must be valid Base64, where every four
                        // characters give up to three bytes. Otherwise Convert.FromBase64String
                        // throws FormatException, or ArgumentNullException if PDFData is null, and
                        // Parse stops there.
                        if (_observationResult.DataType=="ED")
                        {
                            _observationResult.btPDFData = Convert.FromBase64String(_observationResult.PDFData);
                        }
                        // Becomes the parent of the NTE lines that follow, until the next OBX, OBR
                        // or ORC.
                        observationResultTemp = _observationResult;
                        break;
                    case "NTE":
                        NotesCommentsInfo notesCommentsInfo = new NotesCommentsInfo();
                        parseProperties(hl7Line, notesCommentsInfo);
                        // A note belongs to the most recent OBX if there is one, otherwise to the
                        // order; an NTE before any ORC goes to the message.
                        if (observationResultTemp != null)
                        {
                            if (observationResultTemp.NotesComments == null)
                            {
                                observationResultTemp.NotesComments = new List<NotesCommentsInfo>();
                            }
                            observationResultTemp.NotesComments.Add(notesCommentsInfo);
                        }
                        else if (orderInfo != null)
                        {
                            if (orderInfo.NotesComments == null)
                            {
                                orderInfo.NotesComments = new List<NotesCommentsInfo>();
                            }
                            orderInfo.NotesComments.Add(notesCommentsInfo);
                        }
                        else
                        {
                            if (this.NotesComments == null)
                            {
                                this.NotesComments = new List<NotesCommentsInfo>();
                            }
                            this.NotesComments.Add(notesCommentsInfo);
                        }
                        break;
                    default:
                        break;
                }
            }
        }


    }


    /// <summary>
    /// The same ORC positions as the outgoing CommonOrderInfo, plus the OBR list and notes that
    /// Parse fills.
    /// </summary>
    public class ORUCommonOrderInfo
    {
        [HL7Format(FillTextRight = "NW")]
        [HL7Data("ORC", 1)]
        public string OrderControl { get; set; }

        [HL7Data("ORC", 2)]
        public string OrderNumber { get; set; }

        [HL7Data("ORC", 5)]
        public string Prioirity { get; set; }

        [HL7Data("ORC", 9)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime TransactionDate { get; set; }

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

        /// <summary>
        /// Parse creates this list when the order is created and adds every later OBR to it.
        /// </summary>
        [HL7Data("OBR")]
        public List<ORUOrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }  

    }


    /// <summary>
    /// The same OBR positions as the outgoing OrderDetailInfo, minus OBR-27.6 and the AOE list,
    /// plus the OBX results that follow this OBR.
    /// </summary>
    public class ORUOrderDetailInfo
    {
        [HL7Data("OBR", 1)]
        public string SetID { get; set; }

        [HL7Data("OBR", 2)]
        public string OrderNumber { get; set; }

        [HL7Data("OBR", 4, 1)]
        public string TestCode { get; set; }

        [HL7Data("OBR", 4, 2)]
        public string TestCodeName { get; set; }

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

        [HL7Data("OBX")]
        public List<ObservationResult> Results { get; set; }


    }

    /// <summary>
    /// One OBX line. OBX-5 is read as component 1 for ordinary values and as components 3, 4 and 5
    /// for encapsulated data, which in the HL7 ED type are data subtype, encoding and the data
    /// itself.
    /// </summary>
    public class ObservationResult
    {
        [HL7Data("OBX", 1)]
        public string SetID { get; set; }

        [HL7Data("OBX", 2)]
        public string DataType { get; set; }

        [HL7Data("OBX", 3, 1)]
        public string ObservationID { get; set; }

        [HL7Data("OBX", 3, 2)]
        public string ObservationName { get; set; }

        [HL7Data("OBX", 4)]
        public string SubID { get; set; }

        [HL7Data("OBX", 5, 1)]
        public string ObservationValue { get; set; }

        [HL7Data("OBX", 5, 3)]
        public string PDF { get; set; }
        [HL7Data("OBX", 5, 4)]
        public string Encoding { get; set; }
        /// <summary>
        /// Parse decodes this from Base64 only when DataType is "ED".
        /// </summary>
        [HL7Data("OBX", 5, 5)]
        public string PDFData { get; set; }

        [HL7Data("OBX", 6)]
        public string Units { get; set; }

        [HL7Data("OBX", 7)]
        public string ReferenceRange { get; set; }

        [HL7Data("OBX", 8)]
        public string AbnormalFlags { get; set; }

        [HL7Data("OBX", 11)]
        public string ResultStatus { get; set; }

        [HL7Data("OBX", 14)]
        public string DateOfObservation { get; set; }

        [HL7Data("OBX", 15, 1)]
        public string PerformingLabID { get; set; }

        [HL7Data("OBX", 15, 2)]
        public string PerformingLabName { get; set; }

        /// <summary>
        /// Null until an NTE follows this OBX.
        /// </summary>
        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        /// <summary>
        /// Not tied to any segment. Parse sets it from PDFData for ED results and leaves it null
        /// for all others.
        /// </summary>
        public byte[] btPDFData { get; set; }


    }
}
