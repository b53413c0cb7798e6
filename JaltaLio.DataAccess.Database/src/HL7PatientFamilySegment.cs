/*
 * Maps one patient's family members between PatientFamily rows and HL7Field values held by the
 * HL7Segment base. A segment is built either from a stored row, with nothing marked modified, or
 * from a family-member line in a message. The message path matches an existing member by name and
 * date of birth and then marks the fields it read. Save runs the base save and copies the
 * resulting id back into both the field and the backing value. HL7PatientFamilySegments builds the
 * list either way, and FindByDOB picks from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Maps one family member between a PatientFamily row and one family-member NK1 line:
    /// NK1|seq|^FamilyMember^|Relationship||||FM^FAMILY MEMBER|DOB||Comments|ReleaseResults
    /// (the layout getNK1Line writes).
    /// </summary>
    public class HL7PatientFamilySegment : HL7Segment
    {
        /// <summary>
        /// Sets the table and id column before anything else; both constructors call it first.
        /// </summary>
        private void Initialize()
        {
            table = "PatientFamily";
            idField = "FamilyMemberId";
        }

        /// <summary>
        /// Column names in PatientFamily; each HL7Field created in Fill is tied to one of them.
        /// </summary>
        private class FIELDS
        {
            public static string FamilyMemberId = "FamilyMemberId";
            public static string PatientId = "PatientId";
            public static string FamilyMember = "FamilyMember";
            public static string Relationship = "Relationship";
            public static string DOB = "DOB";
            public static string Comments = "Comments";
            public static string ReleaseResults = "ReleaseResults";
        }

        /// <summary>
        /// Display labels paired with the column names above.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string FamilyMemberId = "Family Member Id";
            public static string PatientId = "Patient Id";
            public static string FamilyMember = "Family Member";
            public static string Relationship = "Relationship";
            public static string DOB = "Date of Birth";
            public static string Comments = "Comments";
            public static string ReleaseResults = "Release Results";
        }

        public HL7Field FamilyMemberId;
        public HL7Field PatientId;
        public HL7Field FamilyMember;
        public HL7Field Relationship;
        public HL7Field DOB;
        public HL7Field Comments;
        public HL7Field ReleaseResults;

        /// <summary>
        /// Family members are matched by this date of birth; 1900-01-01 means none was given.
        /// </summary>
        public DateTime dtDOB = new DateTime(1900, 1, 1);
        /// <summary>
        /// Backing values that Fill wraps into the HL7Field members; they must be set before Fill
        /// runs.
        /// </summary>
        private int nFamilyMemberId;
        private int nPatientId;
        private string strFamilyMember = "";
        private string strRelationship = "";
        private string strComments = "";
        private bool bReleaseResults;

        /// <summary>
        /// Built from a stored row, so no field is marked modified.
        /// </summary>
        public HL7PatientFamilySegment(int nFamilyMemberId, int nPatientId, string strFamilyMember, string strRelationship, DateTime dtDOB, string strComments, bool bReleaseResults, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = nFamilyMemberId;
            this.nFamilyMemberId = nFamilyMemberId;
            this.nPatientId = nPatientId;
            this.strFamilyMember = strFamilyMember;
            this.strRelationship = strRelationship;
            this.dtDOB = dtDOB;
            this.strComments = strComments;
            this.bReleaseResults = bReleaseResults;
            Fill();
        }

        /// <summary>
        /// Reads the family-member NK1 line at the zero-based index. A stored member of the
        /// patient with the same name and date of birth is updated; otherwise one is added.
        /// </summary>
        public HL7PatientFamilySegment(string messageText, int index, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            // The message lines must be loaded before any getHL7Field call below.
            setHL7MessageLines(messageText);
            this.nPatientId = nPatientId;
            // The name is read from component 1 of field 2; the other values come from component 0
            // of their fields.
            this.strFamilyMember = getHL7Field("NK3", 2, 1, index);
            this.strRelationship = getHL7Field("NK3", 3, 0, index);
            DateTime dt;
            // Only an exact 8-digit yyyyMMdd value replaces the 1900 placeholder. An empty field,
            // or one with a time appended, leaves the placeholder.
            if (DateTime.TryParseExact(getHL7Field("NK3", 8, 0, index), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                this.dtDOB = dt;
            this.strComments = getHL7Field("NK3", 10, 0, index);
            // Only "1" means release; any other text, including "Y" or "true", gives false.
            this.bReleaseResults = getHL7Field("NK3", 11, 0, index) == "1";

            // A match needs the same name (case-sensitive), a non-null stored DOB and the same
            // calendar day. The loop does not stop, so the last matching row wins. No match leaves
            // the id at 0.
            DataTable dataTable = _dataAccessClient.PatientFamily.GetByPatientId(nPatientId);
            foreach (DataRow dr in dataTable.Rows)
                if (Convert.ToString(dr["FamilyMember"]) == strFamilyMember && !dr.IsNull("DOB") && Convert.ToDateTime(dr["DOB"]).Date == dtDOB.Date)
                    this.nFamilyMemberId = Convert.ToInt32(dr["FamilyMemberId"]);

            this.id = nFamilyMemberId;
            Fill();

            // Every value read from the message is marked modified except the DOB. The DOB is
            // marked only when a real one was parsed, so the placeholder is never flagged.
            FamilyMember.SetAsModified();
            Relationship.SetAsModified();
            if (dtDOB.Year > 1900) DOB.SetAsModified();
            Comments.SetAsModified();
            ReleaseResults.SetAsModified();
            PatientId.SetAsModified();
        }

        /// <summary>
        /// Each addField call registers the field with the base and returns it, which is how the
        /// public members get their values.
        /// </summary>
        private void Fill()
        {
            FamilyMemberId = addField(new HL7Field(FIELDS.FamilyMemberId, FIELDS_DESCRIPTION.FamilyMemberId, nFamilyMemberId));
            PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            FamilyMember = addField(new HL7Field(FIELDS.FamilyMember, FIELDS_DESCRIPTION.FamilyMember, strFamilyMember));
            Relationship = addField(new HL7Field(FIELDS.Relationship, FIELDS_DESCRIPTION.Relationship, strRelationship));
            DOB = addField(new HL7Field(FIELDS.DOB, FIELDS_DESCRIPTION.DOB, dtDOB));
            Comments = addField(new HL7Field(FIELDS.Comments, FIELDS_DESCRIPTION.Comments, strComments));
            ReleaseResults = addField(new HL7Field(FIELDS.ReleaseResults, FIELDS_DESCRIPTION.ReleaseResults, bReleaseResults));
        }

        /// <summary>
        /// After the base save, whatever id holds is copied into both the backing value and the
        /// FamilyMemberId field.
        /// </summary>
        public override void Save()
        {
            base.Save();
            nFamilyMemberId = id;
            FamilyMemberId.Value = id;
        }
    }

    /// <summary>
    /// The family members of one patient, loaded from the database or read from the message.
    /// </summary>
    public class HL7PatientFamilySegments : List<HL7Segment>
    {
        /// <summary>
        /// One segment per stored row. A null DOB becomes the same 1900 placeholder that the
        /// message constructor defaults to.
        /// </summary>
        public HL7PatientFamilySegments(int nPatientId, DataAccessClient dataAccessClient)
        {
            DataTable dataTable = dataAccessClient.PatientFamily.GetByPatientId(nPatientId);
            foreach (DataRow dr in dataTable.Rows)
                Add(new HL7PatientFamilySegment(Convert.ToInt32(dr["FamilyMemberId"]), nPatientId, Convert.ToString(dr["FamilyMember"]), Convert.ToString(dr["Relationship"]),
                    dr.IsNull("DOB") ? new DateTime(1900, 1, 1) : Convert.ToDateTime(dr["DOB"]), Convert.ToString(dr["Comments"]), Convert.ToBoolean(dr["ReleaseResults"]), dataAccessClient));
        }

        public HL7PatientFamilySegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            // Counts only lines that carry the family-member marker, so index runs over those
            // lines alone.
            int lines = HL7Segment.CountMessageLines(messageText, "NK1", "FM^FAMILY MEMBER");
            for (int index = 0; index < lines; index++)
                Add(new HL7PatientFamilySegment(messageText, index, hl7MessageServer, nPatientId, dataAccessClient));
        }

        /// <summary>
        /// The last member born on that day, or null.
        /// </summary>
        public HL7PatientFamilySegment FindByDOB(DateTime dtDOB)
        {
            // Compares calendar days only and keeps scanning, so the last match is returned.
            // Members with the placeholder DOB match a query for that day.
            HL7PatientFamilySegment segment = null;
            foreach (HL7PatientFamilySegment s in this)
                if (s.dtDOB.Date == dtDOB.Date)
                    segment = s;
            return segment;
        }
    }
}
