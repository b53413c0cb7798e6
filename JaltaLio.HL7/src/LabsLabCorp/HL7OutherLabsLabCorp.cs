/*
 * Turns the lines of an incoming ORU result message into a tree of objects. Parse takes each
 * line's first three characters as the segment id, creates the matching object, has
 * parseProperties fill it from the line, and hangs it under its parent. Three locals carry state
 * from line to line: the current order (ORC), order detail (OBR) and result (OBX). Each new ORC or
 * OBR clears the levels below it. ZEF lines add encapsulated data to the latest ED-typed OBX, and
 * ZPS lines collect at message level.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsLabCorp
{
    /// <summary>
    /// Message root. Header and Patient hold the last MSH and PID read. The three lists stay null
    /// until a matching segment arrives, so callers must check each one for null.
    /// </summary>
    public class IncomingORUMessage : HL7Message
    {
        public IncomingORUMessage() { }
        [HL7Data]
        public HeaderInfo Header { get; set; }

        [HL7Data]
        public PatientInfo Patient { get; set; }

        /// <summary>
        /// Holds only NTE lines read before any ORC, OBR or OBX. Later notes go to the current
        /// order or result.
        /// </summary>
        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        /// <summary>
        /// One entry per ORC line, in message order. If an OBR comes before any ORC, this instead
        /// holds a single blank order made for it.
        /// </summary>
        [HL7Data("ORC")]
        public List<ORUCommonOrderInfo> CommonOrder { get; set; }

        /// <summary>
        /// Every ZPS line is appended here, whatever order or result is current.
        /// </summary>
        [HL7Data("ZPS")]
        public List<PlaceOfServiceZPS> PlaceOfService { get; set; }

        /// <summary>
        /// Segments are read in order; an OBR with no ORC before it goes under an empty order, and
        /// an OBX needs a prior OBR, or a null reference is thrown.
        /// </summary>
        public void Parse(string[] hl7Lines)
        {
            string strSegment = "";
            // These three locals are the current ORC, OBR and OBX. They decide where each
            // following child segment is attached.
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
                // For "OBX|1|..." this yields "OBX". Ids are compared case-sensitively, and any id
                // not listed falls to default and is ignored.
                strSegment = hl7Line.Substring(0, 3);
                switch (strSegment)
                {
                    case "MSH":
                        // A second MSH or PID replaces the earlier object rather than adding to
                        // it.
                        this.Header = new HeaderInfo();
                        parseProperties(hl7Line, this.Header);
                        break;
                    case "PID":
                        this.Patient = new PatientInfo();
                        parseProperties(hl7Line, this.Patient);
                        break;
                    case "ORC":
                        if (this.CommonOrder == null)
                        {
                            this.CommonOrder = new List<ORUCommonOrderInfo>();
                        }
                        // Each ORC becomes the new current order with an empty OBR list of its
                        // own, so the OBRs after it are not mixed with those of the previous
                        // order.
                        ORUCommonOrderInfo _orderInfo = new ORUCommonOrderInfo();
                        parseProperties(hl7Line, _orderInfo);
                        orderInfo = _orderInfo;
                        this.CommonOrder.Add(_orderInfo);
                        orderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();


                        // Clearing the OBR and OBX context makes an NTE right after this ORC
                        // attach to the order rather than to a result of the previous order.
                        orderDetailInfo = null;
                        observationResultTemp = null;
                        break;
                    case "OBR":
                        ORUOrderDetailInfo _orderDetailInfo = new ORUOrderDetailInfo();
                        parseProperties(hl7Line, _orderDetailInfo);
                        // An OBR before any ORC gets a blank order as its parent. That order keeps
                        // collecting OBRs until an ORC line arrives.
                        if (orderInfo == null)
                        {
                            orderInfo = new ORUCommonOrderInfo();
                            orderInfo.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                            this.CommonOrder = new List<ORUCommonOrderInfo> { orderInfo };
                        }
                        orderInfo.OrderDetailInfo.Add(_orderDetailInfo);
                        orderDetailInfo = _orderDetailInfo;
                        // Each OBR starts its own result list. Clearing the current result makes
                        // NTE lines directly after the OBR go to the order, not to the last OBX of
                        // the previous OBR.
                        orderDetailInfo.Results = new List<ObservationResult>();
                        observationResultTemp = null;
                        break;
                    case "OBX":
                        ObservationResult _observationResult = new ObservationResult();
                        parseProperties(hl7Line, _observationResult);
                        orderDetailInfo.Results.Add(_observationResult);
                        // Only an OBX whose DataType is "ED" gets an EncapsulatedData list. That
                        // list is what lets later ZEF lines be kept.
                        if (_observationResult.DataType == "ED")
                        {
                            _observationResult.EncapsulatedData = new List<EncapsulatedDataZEF>();
                        }
                        // Becomes the parent of the NTE and ZEF lines that follow, until the next
                        // OBX, OBR or ORC.
                        observationResultTemp = _observationResult;
                        break;
                    case "ZEF":
                        // A ZEF after a non-ED OBX is dropped here because that list is null. A
                        // ZEF needs an OBX since the last ORC or OBR, because otherwise the
                        // current result is null.
                        if (observationResultTemp.EncapsulatedData == null)
                        {
                            break;
                        }
                        EncapsulatedDataZEF encapsulatedDataZEF = new EncapsulatedDataZEF();
                        parseProperties(hl7Line, encapsulatedDataZEF);
                        observationResultTemp.EncapsulatedData.Add(encapsulatedDataZEF);
                        // Each ZEF's EmdeddedData is appended in line order. Data split over ZEF
                        // lines holding A, B and C ends up as A+B+C in strPDFData.
                        observationResultTemp.strPDFData+=encapsulatedDataZEF.EmdeddedData;
                        break;
                    case "NTE":
                        NotesCommentsInfo notesCommentsInfo = new NotesCommentsInfo();
                        parseProperties(hl7Line, notesCommentsInfo);
                        // For ORC, OBR, NTE, OBX, NTE, the first note goes to the order and the
                        // second to the OBX. A note before any ORC, OBR or OBX goes to the
                        // message.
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
                    case "ZPS":
                        PlaceOfServiceZPS placeOfServiceZPS = new PlaceOfServiceZPS();
                        parseProperties(hl7Line, placeOfServiceZPS);
                        if (this.PlaceOfService == null)
                        {
                            this.PlaceOfService = new List<PlaceOfServiceZPS>();
                        }
                        this.PlaceOfService.Add(placeOfServiceZPS);
                        break;
                    default:
                        break;
                }
            }
        }


    }


    /// <summary>
    /// Order-level ORC fields, plus the OBR details and notes that Parse attaches. Parse sets
    /// OrderDetailInfo for every order it creates. NotesComments stays null until a note is routed
    /// here.
    /// </summary>
    public class ORUCommonOrderInfo
    {
        [HL7Format(FillTextRight = "NW")]
        [HL7Data("ORC", 1)]
        public string OrderControl { get; set; }

        /// <summary>
        /// In HL7 terms these are ORC-2.1 and ORC-2.2, so the order number and its second component
        /// land in separate properties. ORC-3 is split the same way.
        /// </summary>
        [HL7Data("ORC", 2,1)]
        public string OrderNumber { get; set; }

        [HL7Data("ORC", 2,2)]
        public string AllicationInstId { get; set; }

        [HL7Data("ORC", 3, 1)]
        public string FillerAccessionId { get; set; }

        [HL7Data("ORC", 3, 2)]
        public string OwnerofAccession { get; set; }

        /// <summary>
        /// The .NET pattern has twelve digits, year down to minute, with no seconds. The LabTech
        /// order classes in the document use fourteen digits with seconds.
        /// </summary>
        [HL7Data("ORC", 9)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// ORC-12 components 1 to 5 give the ordering provider's id and name parts.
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

        /// <summary>
        /// Parse fills this list with every OBR read while this order is current.
        /// </summary>
        [HL7Data("OBR")]
        public List<ORUOrderDetailInfo> OrderDetailInfo { get; set; }

        [HL7Data("NTE")]
        public List<NotesCommentsInfo> NotesComments { get; set; }

    }
    /// <summary>
    /// One OBR line, plus the OBX results that follow it until the next OBR or ORC.
    /// </summary>
    public class ORUOrderDetailInfo
    {
        [HL7Data("OBR", 1)]
        public string SetID { get; set; }

        [HL7Data("OBR", 2,1)]
        public string OrderNumber { get; set; }

        [HL7Data("OBR", 2, 2)]
        public string ApplicationInstID { get; set; }

        [HL7Data("OBR", 3,1)]
        public string InternalAccessionId { get; set; }

        [HL7Data("OBR", 3, 2)]
        public string Application { get; set; }

        /// <summary>
        /// OBR-4 holds the test code, its name and coding system in components 1 to 3. Components 4
        /// and 5 hold the LOINC code and its text.
        /// </summary>
        [HL7Data("OBR", 4, 1)]
        public string TestCode { get; set; }

        [HL7Data("OBR", 4, 2)]
        public string TestCodeName { get; set; }

        [HL7Data("OBR", 4, 3)]
        public string CodingSystem { get; set; }

        [HL7Data("OBR", 4, 4)]
        public string LOINC { get; set; }

        [HL7Data("OBR", 4, 5)]
        public string LOINCText { get; set; }

        [HL7Data("OBR", 7)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime ObservationDate { get; set; }

        [HL7Data("OBR", 9)]
        public string Volume { get; set; }

        [HL7Data("OBR", 11)]
        [HL7Format(FillTextRight = "A")]
        public string SpecimanActionCode { get; set; }

        [HL7Data("OBR", 13,1)]
        public string RelevantClinicalInfo { get; set; }


        [HL7Data("OBR", 14)]
        [HL7Format("yyyyMMddHHmm")]
        public DateTime ReceivedDate { get; set; }

        [HL7Data("OBR", 15)]
        public string Source { get; set; }

        /// <summary>
        /// OBR-16 gives the ordering provider's id and name in components 1 to 4. Component 8 is
        /// mapped to SourceTable.
        /// </summary>
        [HL7Data("OBR", 16,1)]
        public string ProviderID { get; set; }

        [HL7Data("OBR", 16, 2)]
        public string LastName { get; set; }

        [HL7Data("OBR", 16, 3)]
        public string FirstName { get; set; }

        [HL7Data("OBR", 16,4)]
        public string MiddleName { get; set; }
       
        [HL7Data("OBR", 16, 8)]
        public string SourceTable { get; set; }

        [HL7Data("OBR", 18)]
        public string AlternateSpecimenId { get; set; }

        /// <summary>
        /// OBR-20 is split into three components.
        /// </summary>
        [HL7Data("OBR", 20,1)]
        public string ProducerField { get; set; }

        [HL7Data("OBR", 20, 2)]
        public string MicroBiology { get; set; }

        [HL7Data("OBR", 20, 3)]
        public string MicroCodingSystem { get; set; }

        [HL7Data("OBR", 22)]
        [HL7Format("yyyyMMddHHmm")]
        public string ResultDateTime { get; set; }

        [HL7Data("OBR", 24)]
        public string FacilitySection { get; set; }

        [HL7Data("OBR", 25)]
        public string ResultStatus { get; set; }

        /// <summary>
        /// OBR-26 components 1 and 2 point to a parent result and its sub-id.
        /// </summary>
        [HL7Data("OBR", 26,1)]
        public string ParentResult { get; set; }

        [HL7Data("OBR", 26, 2)]
        public string SubIdNumber { get; set; }


        [HL7Data("OBR", 29)]
        public string LinkToParentOrder { get; set; }

        /// <summary>
        /// Parse creates a fresh list for each OBR and adds each following OBX to it.
        /// </summary>
        [HL7Data("OBX")]
        public List<ObservationResult> Results { get; set; }


    }

}
