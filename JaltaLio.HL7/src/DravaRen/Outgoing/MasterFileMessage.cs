/*
 * Describes a master-file message as properties tagged with HL7 segment positions.
 * MasterFileMessage holds a header and a list of MasterFileInfo groups, and each group pairs its
 * MFI fields with one MFE entry and a list of ZL7 rows. Properties tagged with a null segment and
 * zero positions are only groups; the leaf members name the segment, field and component.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.HL7.DravaRen.Outgoing
{
    public class MasterFileMessage : HL7Message
    {
        [HL7Data(null, 0, 0, 0)]
        public HeaderInfo Header { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public List<MasterFileInfo> MasterFile { get; set; }
    }

    public class MasterFileInfo
    {
        /// <summary>
        /// MFI-1 is a single field split into two components: the id goes in component 1 and the
        /// name in component 2.
        /// </summary>
        [HL7Data("MFI", 1, 1, 0)]
        public string MasterFileId { get; set; }

        [HL7Data("MFI", 1, 2, 0)]
        public string MasterFileName { get; set; }

        /// <summary>
        /// REP here and MUP on MFE-1 are the HL7 master-file event codes for replacing the file and
        /// for updating a record.
        /// </summary>
        [HL7Data("MFI", 3, 0, 0)]
        [HL7Format(null, null, "REP", null)]
        public string EventCode { get; set; }

        /// <summary>
        /// Nullable, so an unset date stays null. The pattern gives 14 digits on a 24-hour clock,
        /// where the date-only yyyyMMdd gives 8.
        /// </summary>
        [HL7Data("MFI", 4, 0, 0)]
        [HL7Format("yyyyMMddHHmmss")]
        public DateTime? MessageDate { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public MasterFileEntryInfo MasterFileEntry { get; set; }

        [HL7Data(null, 0, 0, 0)]
        public List<MasterFileRecordInfo> MasterFileRecords { get; set; }
    }

    public class MasterFileEntryInfo
    {
        [HL7Data("MFE", 1, 0, 0)]
        [HL7Format(null, null, "MUP", null)]
        public string EventCode { get; set; }
    }

    /// <summary>
    /// ZL7 is a Z segment, and HL7 leaves the content of Z segments to local agreement. All four
    /// properties are components 1 to 4 of its field 1.
    /// </summary>
    public class MasterFileRecordInfo
    {
        [HL7Data("ZL7", 1, 1, 0)]
        public string RecordId { get; set; }

        [HL7Data("ZL7", 1, 2, 0)]
        public string RecordName { get; set; }

        [HL7Data("ZL7", 1, 3, 0)]
        public string RecordName2 { get; set; }

        [HL7Data("ZL7", 1, 4, 0)]
        public string RecordName3 { get; set; }
    }
}
