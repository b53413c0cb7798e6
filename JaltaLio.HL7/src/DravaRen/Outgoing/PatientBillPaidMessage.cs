/*
 * Models a billing message in which header, event and patient groups come first, followed by a
 * list of ChargeDetailInfo items. Every member of those items addresses a field of the FT1
 * segment.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.DravaRen.Outgoing
{
    public class PatientBillPaidMessage : HL7Message
    {
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public EventInfo Event { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public PatientInfo Patient { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public List<ChargeDetailInfo> ChargeDetails { get; set; }
    }

    public class ChargeDetailInfo
    {
        [HL7Data("FT1", 1, 0, 0)]
        public string SeqId { get; set; }

        [HL7Data("FT1", 2, 0, 0)]
        public string ChargeId { get; set; }

        /// <summary>
        /// Date-only pattern, so 8 digits with no time part.
        /// </summary>
        [HL7Data("FT1", 4, 0, 0)]
        [HL7Format("yyyyMMdd")]
        public DateTime? ChargeDate { get; set; }

        /// <summary>
        /// Kept as a string, so the amount is carried as whatever text the caller supplies and this
        /// class applies no numeric format.
        /// </summary>
        [HL7Data("FT1", 11, 0, 0)]
        public string ChargeAmount { get; set; }

        /// <summary>
        /// FT1-20 is one composite field. Components 1 to 5 carry the identifier and the name
        /// parts, and component 10 carries the name type.
        /// </summary>
        [HL7Data("FT1", 20, 1, 0)]
        public string ProviderNPI { get; set; }

        [HL7Data("FT1", 20, 2, 0)]
        public string ProviderLastName { get; set; }

        [HL7Data("FT1", 20, 3, 0)]
        public string ProviderFirstName { get; set; }

        [HL7Data("FT1", 20, 4, 0)]
        public string ProviderMiddleName { get; set; }

        [HL7Data("FT1", 20, 5, 0)]
        public string ProviderSuffix { get; set; }

        /// <summary>
        /// L is the HL7 name type code for a legal name.
        /// </summary>
        [HL7Data("FT1", 20, 10, 0)]
        [HL7Format(null, null, "L", null)]
        public string ProviderNameTypeCode { get; set; }
    }
}
