/*
 * Holds one clinical problem record for a patient, built either from stored values or from one DG1
 * line of an HL7 message. The message constructor picks a layout: MyPrinoRix messages go to
 * processMyJaltaLioMessage unless DG1-2 is "I9", and those, like every other service type, go to
 * processDefaultMessage. Each processor sets the private members, calls Fill, then flags fields
 * with SetAsModified or SetAsNotModified. Save replaces a 1900-01-01 entry date with server time
 * and adopts the CProblemId field as the id when none is set, then copies the id left after
 * base.Save back into the member and field.
 */
using JaltaLio.Tracing;
using System;

namespace JaltaLio.DataAccess.Database
{
    public class HL7ClinicalProblemsSegment : HL7Segment
    {
        public HL7Field CProblemId;
        private int _nCProblemId;

        public HL7Field PatientId;
        private int _nPatientId;

        public HL7Field EntryDate;
        /// <summary>
        /// The 1900-01-01 default means "no date"; the processors and Save replace a missing entry
        /// date with server time.
        /// </summary>
        private DateTime _dtEntryDate = new DateTime(1900, 1, 1);

        public HL7Field EndDate;
        /// <summary>
        /// Unlike the entry date, a missing end date keeps this 1900-01-01 default.
        /// </summary>
        private DateTime _dtEndDate = new DateTime(1900, 1, 1);

        public HL7Field ProblemId;
        private int _nProblemId;

        public HL7Field Problem;
        private string _strProblem = "";

        public HL7Field Comments;
        private string _strComments = "";

        public HL7Field ExternalId;
        private int _nExternalId;

        public HL7Field ActiveProblem;
        /// <summary>
        /// No member of this class assigns it after initialization, so Fill always records 1 here.
        /// </summary>
        private int _nACtiveProblem = 1;

        private void Initialize()
        {
            table = "ClinicalProblems";
            idField = "CProblemId";
        }

        /// <summary>
        /// Builds the segment from stored values; id and _nCProblemId both take the given record
        /// id.
        /// </summary>
        public HL7ClinicalProblemsSegment(int nCProblemId, int nPatientId, DateTime dtEntryDate, DateTime dtEndDate, int nProblemId, string strProblem, string strComments, int nExternalId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            this.id = nCProblemId;
            this._nCProblemId = nCProblemId;
            this._nPatientId = nPatientId;
            this._dtEntryDate = dtEntryDate;
            this._dtEndDate = dtEndDate;
            this._nProblemId = nProblemId;
            this._strProblem = strProblem;
            this._strComments = strComments;
            this._nExternalId = nExternalId;
            Fill();
        }

        public HL7ClinicalProblemsSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);
            this._nPatientId = nPatientId;

            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                // A DG1-2 of "I9" sends a MyPrinoRix message through the default layout instead of
                // the MyPrinoRix one.
                if (getHL7Field("DG1", 2, 0, ocurrence) == "I9")
                    processDefaultMessage(ocurrence);
                else
                    processMyJaltaLioMessage(ocurrence);
            }
            else
            {
                processDefaultMessage(ocurrence);
            }
        }

        /// <summary>
        /// Default layout: DG1-4 holds problem text (component 0) and comments (component 1), DG1-5
        /// holds entry and end dates, DG1-6 the record id and DG1-7 the external id.
        /// </summary>
        private void processDefaultMessage(int ocurrence)
        {
            this._strProblem = getHL7Field("DG1", 4, 0, ocurrence);
            // Empty problem text skips the lookup and leaves _nProblemId at 0.
            if (this._strProblem != "")
            {
                this._nProblemId = getProblemId(this._strProblem, true);
            }

            this._strComments = getHL7Field("DG1", 4, 1, ocurrence);

            // The format is chosen by length: 14 digits include seconds, 12 stop at minutes, 8 are
            // date only. Any other length leaves the default. ParseExact is not guarded, so a
            // string of the right length in the wrong form throws out of the constructor.
            string strEntryDate = getHL7Field("DG1", 5, 0, ocurrence);
            if (strEntryDate.Length == 14)
                this._dtEntryDate = DateTime.ParseExact(strEntryDate, "yyyyMMddHHmmss", null);
            else if (strEntryDate.Length == 12)
                this._dtEntryDate = DateTime.ParseExact(strEntryDate, "yyyyMMddHHmm", null);
            else if (strEntryDate.Length == 8)
                this._dtEntryDate = DateTime.ParseExact(strEntryDate, "yyyyMMdd", null);

            // Runs before the record lookup below, so a message without an entry date is matched
            // using the current server time.
            if (_dtEntryDate.Year <= 1900)
            {
                this._dtEntryDate = this._dataAccessClient.JaltaLioClock.GetServerDateTime();
            }

            string strEndDate = getHL7Field("DG1", 5, 1, ocurrence);
            if (strEndDate.Length == 14)
                this._dtEndDate = DateTime.ParseExact(strEndDate, "yyyyMMddHHmmss", null);
            else if (strEndDate.Length == 12)
                this._dtEndDate = DateTime.ParseExact(strEndDate, "yyyyMMddHHmm", null);
            else if (strEndDate.Length == 8)
                this._dtEndDate = DateTime.ParseExact(strEndDate, "yyyyMMdd", null);

            this._nCProblemId = HL7Data.intParse(getHL7Field("DG1", 6, 0, ocurrence));
            // When the message gives no positive record id, the existing record is searched by
            // patient, problem id and entry date.
            if (this._nCProblemId <= 0)
            {
                //the segment in the file was not saved, so the clinicalproblemsegment ID was never updated, so try to
                //find it by searching for problemids and entry dates...
                this._nCProblemId = this._dataAccessClient.ClinicalProblems.GetIdByProblemIdAndEntryDate(this._nPatientId, this._nProblemId, this._dtEntryDate);
            }
            this.id = this._nCProblemId;

            this._nExternalId = HL7Data.intParse(getHL7Field("DG1", 7, 0, ocurrence));

            // CProblemId, PatientId, Problem and ActiveProblem are not flagged in this layout.
            Fill();
            this.ProblemId.SetAsModified();
            this.EntryDate.SetAsModified();
            this.EndDate.SetAsModified();
            this.Comments.SetAsModified();
            this.ExternalId.SetAsModified();
        }

        /// <summary>
        /// MyPrinoRix layout: DG1-2 problem id, DG1-3 comments, DG1-4 record id, DG1-5 external id,
        /// DG1-6 entry date. The problem text is looked up from the id. The base id is not set
        /// here; Save adopts the CProblemId value later.
        /// </summary>
        private void processMyJaltaLioMessage(int ocurrence)
        {
            this._nProblemId = HL7Data.intParse(getHL7Field("DG1", 2, 0, ocurrence));
            this._strProblem = this._dataAccessClient.Problems.GetProblemById(this._nProblemId);
            this._strComments = getHL7Field("DG1", 3, 0, ocurrence);
            this._nCProblemId = HL7Data.intParse(getHL7Field("DG1", 4, 0, ocurrence));

            this._nExternalId = HL7Data.intParse(getHL7Field("DG1", 5, 0, ocurrence));
            string strEntryDate = getHL7Field("DG1", 6, 0, ocurrence);
            // A date that fails to parse, or falls in 1900 or earlier, becomes the current server
            // time.
            try
            {
                this._dtEntryDate = DateTime.ParseExact(strEntryDate, "yyyyMMdd", null);
                if (_dtEntryDate.Year <= 1900)
                {
                    this._dtEntryDate = this._dataAccessClient.JaltaLioClock.GetServerDateTime();
                }
            }
            catch
            {
                this._dtEntryDate = this._dataAccessClient.JaltaLioClock.GetServerDateTime();
            }

            Fill();
            this.ProblemId.SetAsModified();
            this.Comments.SetAsModified();
            this.ActiveProblem.SetAsModified();
            this.EntryDate.SetAsModified();
            this.ExternalId.SetAsModified();
            // CProblemId and EndDate are explicitly unflagged here, while ActiveProblem is
            // flagged.
            this.CProblemId.SetAsNotModified();
            this.EndDate.SetAsNotModified();
        }
        private class FIELDS
        {
            public static string CProblemId = "CProblemId";
            public static string PatientId = "PatientId";
            public static string EntryDate = "EntryDate";
            public static string EndDate = "EndDate";
            public static string ProblemId = "ProblemId";
            public static string Problem = "Problem";
            public static string Comments = "Comments";
            public static string ExternalId = "ExternalId";
            public static string ActiveProblem = "ActiveProblem";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string CProblemId = "Clinical Problem Id";
            public static string PatientId = "Patient Id";
            public static string EntryDate = "Entry Date";
            public static string EndDate = "End Date";
            public static string ProblemId = "Problem Id";
            public static string Problem = "Problem";
            public static string Comments = "Comments";
            public static string ExternalId = "External Id";
            public static string ActiveProblem = "Active Problem";
        }

        /// <summary>
        /// Creates a fresh HL7Field for each member from its current value; the fields are null
        /// until this runs, so every flag call must follow it.
        /// </summary>
        private void Fill()
        {

            CProblemId = addField(new HL7Field(FIELDS.CProblemId, FIELDS_DESCRIPTION.CProblemId, _nCProblemId));
            PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, this._nPatientId));
            EntryDate = addField(new HL7Field(FIELDS.EntryDate, FIELDS_DESCRIPTION.EntryDate, this._dtEntryDate));
            EndDate = addField(new HL7Field(FIELDS.EndDate, FIELDS_DESCRIPTION.EndDate, this._dtEndDate));
            ProblemId = addField(new HL7Field(FIELDS.ProblemId, FIELDS_DESCRIPTION.ProblemId, this._nProblemId));
            Problem = addField(new HL7Field(FIELDS.Problem, FIELDS_DESCRIPTION.Problem, this._strProblem, true));
            Comments = addField(new HL7Field(FIELDS.Comments, FIELDS_DESCRIPTION.Comments, this._strComments));
            ExternalId = addField(new HL7Field(FIELDS.ExternalId, FIELDS_DESCRIPTION.ExternalId, this._nExternalId));
            ActiveProblem = addField(new HL7Field(FIELDS.ActiveProblem, FIELDS_DESCRIPTION.ActiveProblem, this._nACtiveProblem));
        }

        /// <summary>
        /// Catches a 1900 entry date from any source before saving. The comparison is made on the
        /// date value itself, 1900-01-01.
        /// </summary>
        public override void Save()
        {
            // Only the date part is compared, so 1900-01-01 with any time of day is still
            // replaced.
            DateTime dtEntryDate = Convert.ToDateTime(EntryDate.Value);
            dtEntryDate = dtEntryDate.Date;
            if (dtEntryDate == new DateTime(1900, 1, 1))
            {
                EntryDate.Value = _dataAccessClient.JaltaLioClock.GetServerDateTime();
                EntryDate.SetAsModified();
            }

            // Covers segments whose base id was never set, such as those from
            // processMyJaltaLioMessage, so the record id carried in CProblemId is used.
            if (this.id == 0 && Convert.ToInt32(CProblemId.Value) > 0)
            {
                this.id = Convert.ToInt32(CProblemId.Value);
            }

            base.Save();
            // Copies whatever id base.Save leaves back into both the member and the field, keeping
            // them in step with the base id.
            this._nCProblemId = this.id;
            CProblemId.Value = this.id;
        }
    }
}
