/*
 * Declares the properties of an incoming document message. DocumentMessage groups three holder
 * objects: PID identifiers, TXA document metadata, and a list of OBX records. Holder properties
 * carry a null segment and all-zero numbers, while leaf properties name a segment and a position.
 */
using System.Collections.Generic;

namespace JaltaLio.HL7.DravaRen.Incoming
{
    public class DocumentMessage : HL7Message
    {
        [HL7Data(null, 0, 0, 0)]
        public PatientDocumentInfo Patient { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public ClinicalDocumentInfo Document { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public ClinicalDocumentContent DocumentContent { get; set; }
    }

    public class PatientDocumentInfo
    {
        [HL7Data("PID", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("PID", 3, 1, 0)]
        public string InternalId { get; set; }
        [HL7Data("PID", 3, 2, 0)]
        public string ExternalId { get; set; }
    }

    public class ClinicalDocumentInfo
    {
        [HL7Data("TXA", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("TXA", 2, 0, 0)]
        public string DocumentType { get; set; }
        /// <summary>
        /// Three members here are named DocumentContent: the message property, this TXA 3 string,
        /// and OBX 5 on DocumentRecord. They are distinct values.
        /// </summary>
        [HL7Data("TXA", 3, 0, 0)]
        public string DocumentContent { get; set; }
        [HL7Data("TXA", 4, 0, 0)]
        public string DocumentDate { get; set; }
        [HL7Data("TXA", 12, 0, 0)]
        public string DocumentDescriptionId { get; set; }
        [HL7Data("TXA", 16, 0, 0)]
        public string DocumentName { get; set; }
    }

    public class ClinicalDocumentContent
    {
        /// <summary>
        /// The list is tagged OBX with zero positions. Each DocumentRecord element carries its own
        /// OBX 1 and OBX 5 tags.
        /// </summary>
        [HL7Data("OBX", 0, 0, 0)]
        public List<DocumentRecord> DocumentRecord { get; set; }
    }

    public class DocumentRecord
    {
        [HL7Data("OBX", 1, 0, 0)]
        [HL7Format(null, null, "1")]
        public string SetId { get; set; }
        [HL7Data("OBX", 5, 0, 0)]
        public string DocumentContent { get; set; }
    }
}
