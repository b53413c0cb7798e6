/*
 * Describes the incoming insurance-list message as a tree of classes whose properties carry
 * HL7Data attributes giving a segment, a field and, where present, a component. InsurancesMessage
 * groups three parts: an MSH header, an EVN event block and an Insurance wrapper whose list holds
 * InsuranceRecord entries, each built from ZIN fields. HL7Format attaches a date pattern or a
 * constant to a field. The header and the EVN block both carry the same UPD event.
 */
using JaltaLio.HL7;
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.Compass.Incoming
{
    public class InsurancesMessage : HL7Message
    {
        [HL7Data(null)]
        public InsuranceHeaderInfo InsuranceHeader { set; get; }

        [HL7Data(null)]
        public InsuranceEventInfo InsuranceEvent { set; get; }

        [HL7Data(null)]
        public Insurance Insurance { get; set; }

    }

    public class InsuranceHeaderInfo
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
        /// MSH-9 is split by component: component 1 is paired with the message code ZIN, and
        /// component 2 with the event UPD, the same event that EVN-1 below is paired with.
        /// </summary>
        [HL7Data(Segment.MSH, 9, 1)]
        [HL7Format(ConstValue = "ZIN")]
        public string MessageType { set; get; }
        [HL7Data(Segment.MSH, 9, 2)]
        [HL7Format(ConstValue = "UPD")]
        public string EventType { set; get; }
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

    public class InsuranceEventInfo
    {
        [HL7Data(Segment.EVN, 1)]
        [HL7Format(ConstValue = "UPD")]
        public string EventType { set; get; }

        /// <summary>
        /// EVN fields 2 and 3 are not bound; only the event type and the reason code, fixed at 01,
        /// are mapped.
        /// </summary>
        [HL7Data(Segment.EVN, 4)]
        [HL7Format(ConstValue = "01")]
        public string EventReason { set; get; }
    }

    public class Insurance
    {
        [HL7Data(Segment.ZIN)]
        public List<InsuranceRecord> InsuranceRecord { get; set; }
    }

    public class InsuranceRecord
    {
        /// <summary>
        /// The ZIN fields start at 2, so field 1 is not read.
        /// </summary>
        [HL7Data(Segment.ZIN, 2)]
        public string Code { set; get; }
        [HL7Data(Segment.ZIN, 3)]
        public string Company { set; get; }
        [HL7Data(Segment.ZIN, 4)]
        public string Address1 { set; get; }
        [HL7Data(Segment.ZIN, 5)]
        public string Address2 { set; get; }
        [HL7Data(Segment.ZIN, 6)]
        public string City { set; get; }
        [HL7Data(Segment.ZIN, 7)]
        public string State { set; get; }
        [HL7Data(Segment.ZIN, 8)]
        public string Zip { set; get; }
        /// <summary>
        /// ZIN field 9 is skipped, so Phone comes from field 10.
        /// </summary>
        [HL7Data(Segment.ZIN, 10)]
        public string Phone { set; get; }
        [HL7Data(Segment.ZIN, 11)]
        public string IngenixPlanId { set; get; }
    }
}
