using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.LabsCPL
{
    /// <summary>
    /// An incoming result message read line by line into one header, one patient, one common order
    /// and the order details, results and notes beneath it.
    /// </summary>
    public class IncomingORUMessage : HL7Message
    {
        #region Public Properties

        /// <summary>
        /// MSH Segment - A container for the Header Information.
        /// </summary>
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }

        /// <summary>
        /// PID Segment - A container for the Patient Information.
        /// </summary>
        [HL7Data(null, 0, 0, 0)]
        public PatientInfo Patient { get; set; }

        /// <summary>
        /// ORC Segment - A container for the Common Order Information.
        /// </summary>
        [HL7Data("ORC", 0, 0, 0)]
        public ORUCommonOrderInfo CommonOrder { get; set; }

        /// <summary>
        /// NTE Segment - A container for the Notes and Comments Information.
        /// </summary>
        [HL7Data("NTE", 0, 0, 0)]
        public List<NotesCommentsInfo> NotesComments { get; set; }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// A method to parse the HL7 Data Lines
        /// </summary>
        /// <param name="hl7Lines">HL7 Data Lines</param>
        public void Parse(string[] hl7Lines)
        {
            // These locals track the open order, detail and result so that later OBR, OBX and NTE
            // lines attach to the most recent parent.
            string segmentId = "";
            ORUCommonOrderInfo commonOrder = null;
            ORUOrderDetailInfo orderDetail = null;
            ObservationResult observationResult = null;

            // Iterate over the HL7 lines
            foreach (string hl7Line in hl7Lines)
            {
                // Skip lines too short to hold a Segment Id
                if (hl7Line == null || hl7Line.Length < 3)
                    continue;

                // Get the Segment Id first
                segmentId = hl7Line.Substring(0, 3);

                // Check the Segment Id
                switch (segmentId)
                {
                    // Parse the MSH Segment
                    case "MSH":
                        // A repeated MSH or PID replaces the earlier one, so only the last of each
                        // is kept.
                        this.Header = new HeaderInfo();
                        this.parseProperties(hl7Line, this.Header);
                        break;
                    // Parse the PID Segment
                    case "PID":
                        this.Patient = new PatientInfo();
                        this.parseProperties(hl7Line, this.Patient);
                        break;
                    // Parse the ORC Segment
                    case "ORC":
                        // Only the first ORC is parsed; a later ORC leaves the common order as it
                        // is but closes the current detail and result.
                        if (this.CommonOrder == null)
                        {
                            this.CommonOrder = new ORUCommonOrderInfo();
                            this.parseProperties(hl7Line, this.CommonOrder);
                            commonOrder = this.CommonOrder;
                            commonOrder.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        // Clearing these sends an NTE that follows an ORC to the common order
                        // instead of an earlier result.
                        orderDetail = null;
                        observationResult = null;
                        break;
                    // Parse the OBR Segment
                    case "OBR":
                        ORUOrderDetailInfo oUOrderDetailInfo = new ORUOrderDetailInfo();
                        this.parseProperties(hl7Line, oUOrderDetailInfo);
                        // The ORC is optional, so an OBR with no ORC before it gets an empty
                        // common order to hold its details.
                        if (commonOrder == null)
                        {
                            this.CommonOrder = new ORUCommonOrderInfo();
                            commonOrder = this.CommonOrder;
                            commonOrder.OrderDetailInfo = new List<ORUOrderDetailInfo>();
                        }
                        commonOrder.OrderDetailInfo.Add(oUOrderDetailInfo);
                        orderDetail = oUOrderDetailInfo;
                        orderDetail.Results = new List<ObservationResult>();
                        // A new OBR starts with no open result, so an NTE straight after it goes
                        // to the common order, not to the previous OBR's last result.
                        observationResult = null;
                        break;
                    // Parse the OBX Segment
                    case "OBX":
                        ObservationResult obsResult = new ObservationResult();
                        this.parseProperties(hl7Line, obsResult);
                        // Relies on an OBR having come before this line to set orderDetail.
                        orderDetail.Results.Add(obsResult);
                        // For an embedded document ("ED"), the report is stored as Base64 text and
                        // decoded into bytes here; text that is not valid Base64 makes
                        // Convert.FromBase64String throw.
                        if (obsResult.DataType == "ED")
                            obsResult.btPDFData = Convert.FromBase64String(obsResult.PDFData);
                        observationResult = obsResult;
                        break;
                    // Parse the NTE Segment
                    case "NTE":
                        NotesCommentsInfo notesComments = new NotesCommentsInfo();
                        this.parseProperties(hl7Line, notesComments);
                        // A note goes to the latest result if there is one, otherwise to the
                        // common order; a note before any ORC or OBR goes to the message.
                        if (observationResult != null)
                        {
                            // Note lists are created on first use, so they are null on any result
                            // or order that has no notes.
                            if (observationResult.NotesComments == null)
                                observationResult.NotesComments = new List<NotesCommentsInfo>();
                            observationResult.NotesComments.Add(notesComments);
                        }
                        else if (commonOrder != null)
                        {
                            if (commonOrder.NotesComments == null)
                                commonOrder.NotesComments = new List<NotesCommentsInfo>();
                            commonOrder.NotesComments.Add(notesComments);
                        }
                        else
                        {
                            if (this.NotesComments == null)
                                this.NotesComments = new List<NotesCommentsInfo>();
                            this.NotesComments.Add(notesComments);
                        }
                        break;
                }
            } // foreach
        } // Parse

        #endregion

        #endregion
    } // IncomingORUMessage
}
