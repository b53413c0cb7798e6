/*
 * Describes the incoming balance message as a tree of classes whose properties carry HL7Data
 * attributes naming a segment, a field number and, where given, a component. BalancesMessage
 * groups a header built from MSH fields with a BalanceInfo holding a list of BalanceRecord
 * entries, whose members all point at ZBA fields. HL7Format adds a date pattern or a constant that
 * a field is paired with.
 */
using JaltaLio.HL7;
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.Compass.Incoming
{
    public class BalancesMessage : HL7Message
    {
        /// <summary>
        /// Both group properties take HL7Data(null), so they name no segment themselves; the
        /// segment and field positions sit on the members of their classes.
        /// </summary>
        [HL7Data(null)]
        public BalanceHeaderInfo BalanceHeader { set; get; }

        [HL7Data(null)]
        public BalanceInfo BalanceInfo { set; get; }

    }

    public class BalanceHeaderInfo
    {

        [HL7Data(Segment.MSH, 3)]
        public string SendingApplication { set; get; }

        [HL7Data(Segment.MSH, 4)]
        public string SendingFacilityName { set; get; }

        [HL7Data(Segment.MSH, 5)]
        public string RecevingApplication { set; get; }

        [HL7Data(Segment.MSH, 6)]
        public string RecevingFacility { set; get; }

        [HL7Data(Segment.MSH, 7)]
        [HL7Format(Format = "yyyyMMdd")]
        public DateTime Timestamp { set; get; }

        /// <summary>
        /// Bound to the whole of MSH-9 with no component index, unlike the other incoming headers,
        /// which split MSH-9 into message code and event.
        /// </summary>
        [HL7Data(Segment.MSH, 9)]
        [HL7Format(ConstValue = "ZBA")]
        public string MessageType { set; get; }

        [HL7Data(Segment.MSH, 10)]
        public string MessageControl { set; get; }
        [HL7Data(Segment.MSH, 11)]
        [HL7Format(ConstValue = "P")]
        public string ProcessingId { set; get; }
        [HL7Data(Segment.MSH, 12)]
        [HL7Format(ConstValue = "2.6")]
        public string VersionId { set; get; }


        [HL7Data(Segment.MSH, 16)]
        public string MessageText { get; set; }
    }

    public class BalanceInfo
    {
        [HL7Data(Segment.ZBA)]
        public List<BalanceRecord> BalanceRecord { get; set; }
    }

    public class BalanceRecord
    {
        /// <summary>
        /// Binding starts at ZBA field 2, so field 1 is not read, and the amounts are kept as
        /// strings with no number format.
        /// </summary>
        [HL7Data(Segment.ZBA, 2)]
        public string PatientId { set; get; }
        [HL7Data(Segment.ZBA, 3)]
        public string InsuranceBalanceDue { set; get; }
        [HL7Data(Segment.ZBA, 4)]
        public string PatientBalanceDue { set; get; }
        [HL7Data(Segment.ZBA, 5)]
        public string DelinquentBalanceDue { set; get; }
        [HL7Data(Segment.ZBA, 6)]
        public string ThirdPartyNote { set; get; }
    }
}
