/*
 * Moves past-surgery records between the ClinicalPastSurgeries table and the MDS lines of an HL7
 * message. Each HL7ClinicalPastSurgeriesSegment holds one record as HL7Field objects that Fill
 * builds, either from a stored row or from one numbered MDS line. Its Save hands the fields to the
 * base segment and then copies the resulting key back. HL7ClinicalPastSurgeriesSegments builds the
 * patient's whole list from either source. Its Save writes each segment under one patient id, then
 * deletes stored rows that were not part of that pass, always skipping rows typed "none
 * indicated".
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Maps one past surgery between a ClinicalPastSurgeries row and one MDS line of an HL7
    /// message.
    /// </summary>
    public class HL7ClinicalPastSurgeriesSegment : HL7Segment
    {
        /// <summary>
        /// Sets the inherited table and key column names; both constructors call this before
        /// anything else.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalPastSurgeries";
            idField = "CPastSurgeryId";
        }

        /// <summary>
        /// Column names, one per HL7Field. FIELDS_DESCRIPTION holds the matching labels, which are
        /// passed as the second HL7Field argument.
        /// </summary>
        private class FIELDS
        {
            public static string CPastSurgeryId = "CPastSurgeryId";
            public static string ExternalId = "ExternalId";
            public static string PatientId = "PatientId";
            public static string Name = "Name";
            public static string City = "City";
            public static string State = "State";
            public static string StartDate = "StartDate";
            public static string Reason = "Reason";
            public static string Comment = "Comment";                        
        }

        private class FIELDS_DESCRIPTION
        {
            public static string CPastSurgeryId = "CPastSurgeryId";
            public static string ExternalId = "ExternalId";
            public static string PatientId = "PatientId";
            public static string Name = "Name";
            public static string City = "City";
            public static string State = "State";
            public static string StartDate = "Start Date";
            public static string Reason = "Reason";
            public static string Comment = "Comment";
        }

        /// <summary>
        /// These are set only by Fill, which both constructors call, so none is null once
        /// construction returns.
        /// </summary>
        public HL7Field CPastSurgeryId;
        public HL7Field ExternalId;
        public HL7Field PatientId;
        public HL7Field Name;
        public HL7Field City;
        public HL7Field State;
        public HL7Field StartDate;
        public HL7Field Reason;
        public HL7Field Comment;

        /// <summary>
        /// Backing values that Fill copies into the fields. After Fill, changes go through the
        /// HL7Field objects, and Save keeps only the key in step.
        /// </summary>
        private int nCPastSurgeryId;
        private int nExternalId;
        private int nPatientId;
        private string strName = "";
        private string strCity = "";
        private string strState = "";
        /// <summary>
        /// Any year of 1900 or earlier means "no date"; such a date is never marked modified.
        /// </summary>
        private DateTime dtStartDate = new DateTime(1900, 1, 1);
        private string strReason = "";
        private string strComment = "";

        /// <summary>
        /// Builds a segment from a stored row with no fields marked modified.
        /// </summary>
        public HL7ClinicalPastSurgeriesSegment(int nCPastSurgeryId, int nPatientId, string strName, string strCity, string strState, DateTime dtStartDate, string strReason, string strComment, int nExternalId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = nCPastSurgeryId;
            this.nCPastSurgeryId = nCPastSurgeryId;
            this.nPatientId = nPatientId;
            this.strName = strName;
            this.strCity = strCity;
            this.strState = strState;
            this.dtStartDate = dtStartDate;
            this.strReason = strReason;
            this.strComment = strComment;
            this.nExternalId = nExternalId;
            // No SetAsModified calls follow here, unlike the message constructor.
            Fill();
        }

        /// <summary>
        /// Reads the MDS line numbered ocurrence (counting from 1). Unlike hospitalizations, a
        /// missing start date stays at 1900 and is not saved.
        /// </summary>
        public HL7ClinicalPastSurgeriesSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);

            this.nPatientId = nPatientId;
            // Columns 2 through 9 of the chosen MDS line map onto the record; column 1 is not
            // read.
            this.strName = getHL7Field("MDS", 2, 0, ocurrence);
            this.strCity = getHL7Field("MDS", 3, 0, ocurrence);
            this.strState = getHL7Field("MDS", 4, 0, ocurrence);

            string dtStartDateValue = getHL7Field("MDS", 5, 0, ocurrence);
            // Only 14, 12 or 8 character timestamps are parsed; other lengths keep the default.
            if (dtStartDateValue.Length == 14)
            {
                // ParseExact throws FormatException when a value of an accepted length holds
                // non-digits or an impossible date, so one bad timestamp stops the whole segment
                // from being built.
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMddHHmmss", null);
            }
            else if (dtStartDateValue.Length == 12)
            {
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMddHHmm", null);
            }
            else if (dtStartDateValue.Length == 8)
            {
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMdd", null);
            }

            this.strReason = getHL7Field("MDS", 6, 0, ocurrence);
            this.strComment = getHL7Field("MDS", 7, 0, ocurrence);
            // This parsed id becomes the base id, which decides between update and insert.
            this.nCPastSurgeryId = HL7Data.intParse(getHL7Field("MDS", 8, 0, ocurrence));
            // Like the key and PatientId, ExternalId is never marked modified in this constructor.
            this.nExternalId = HL7Data.intParse(getHL7Field("MDS", 9, 0, ocurrence));

            this.id = nCPastSurgeryId;

            // Fill must come after every value is set, because each field captures its value when
            // created.
            Fill();

            // Only non-empty values are marked modified. An empty MDS column stays unmarked, just
            // as a 1900 start date does.
            if (strName.Length > 0)
            {
                Name.SetAsModified();
            }

            if (strCity.Length > 0)
            {
                City.SetAsModified();
            }

            if (strState.Length > 0)
            {
                State.SetAsModified();
            }

            if (dtStartDate.Year > 1900)
            {
                StartDate.SetAsModified();
            }

            if (strReason.Length > 0)
            {
                Reason.SetAsModified();
            }

            if (strComment.Length > 0)
            {
                Comment.SetAsModified();
            }
        }

        /// <summary>
        /// Registers the nine fields through addField and keeps each returned reference in its
        /// public handle.
        /// </summary>
        private void Fill()
        {
            CPastSurgeryId = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.CPastSurgeryId, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.CPastSurgeryId, nCPastSurgeryId));
            PatientId = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.PatientId, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.PatientId, nPatientId));
            ExternalId = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.ExternalId, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.ExternalId, nExternalId));
            Name = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.Name, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.Name, strName));
            City = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.City, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.State, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.State, strState));
            StartDate = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.StartDate, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.StartDate, dtStartDate));
            Reason = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.Reason, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.Reason, strReason));
            Comment = addField(new HL7Field(HL7ClinicalPastSurgeriesSegment.FIELDS.Comment, HL7ClinicalPastSurgeriesSegment.FIELDS_DESCRIPTION.Comment, strComment));
        }

        /// <summary>
        /// Copies the key assigned by the base save back so the collection can tell which rows were
        /// written.
        /// </summary>
        public override void Save()
        {
            base.Save();
            nCPastSurgeryId = id;
            CPastSurgeryId.Value = id;
        }
    }

    /// <summary>
    /// All past-surgery segments for one patient, from the database or from a message.
    /// </summary>
    public class HL7ClinicalPastSurgeriesSegments : List<HL7Segment>
    {
        private DataAccessClient _dataAccessClient;

        /// <summary>
        /// Builds one segment per stored row. Unlike the family history list, it takes no server
        /// config and filters the same way for every service type.
        /// </summary>
        public HL7ClinicalPastSurgeriesSegments(int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;

            DataSet ds = dataAccessClient.ClinicalPastSurgeries.GetByPatientId(nPatientId);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Rows typed "none indicated" are skipped as placeholders.
                    if (Convert.ToString(dr["Type"]).ToLower() != "none indicated")
                    {
                        // Convert.ToInt32 and Convert.ToDateTime throw on a DBNull column, while
                        // Convert.ToString turns one into an empty string.
                        int nCPastSurgeryId = Convert.ToInt32(dr["CPastSurgeryId"]);
                        string strName = Convert.ToString(dr["Name"]);
                        string strCity = Convert.ToString(dr["City"]);
                        string strState = Convert.ToString(dr["State"]);
                        DateTime dtStartDate = Convert.ToDateTime(dr["StartDate"]);
                        DateTime dtEndDate = Convert.ToDateTime(dr["EndDate"]);
                        string strReason = Convert.ToString(dr["Reason"]);
                        string strComment = Convert.ToString(dr["Comment"]);
                        int nExternalId = Convert.ToInt32(dr["ExternalId"]);

                        Add(new HL7ClinicalPastSurgeriesSegment(nCPastSurgeryId, nPatientId, strName, strCity, strState, dtStartDate, strReason, strComment, nExternalId, dataAccessClient));
                    }
                }
            }
        }

        public HL7ClinicalPastSurgeriesSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            // Occurrences are numbered from 1 up to the MDS line count, so a message with no MDS
            // lines gives an empty list.
            int ocurrences = HL7Segment.CountMessageLines(messageText, "MDS");
            for (int ocurrence = 1; ocurrence <= ocurrences; ocurrence++)
            {
                Add(new HL7ClinicalPastSurgeriesSegment(messageText, ocurrence, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// Saves every segment for nPatientId, then deletes stored rows not saved in this pass.
        /// Placeholder rows are never deleted.
        /// </summary>
        public void Save(int nPatientId)
        {
            // Ids are collected after each Save, so a row that was just inserted adds its new key
            // and survives the delete pass below.
            List<int> listCPastSurgeryId = new List<int>();
            foreach (HL7ClinicalPastSurgeriesSegment cps in this)
            {
                // Every segment is forced onto nPatientId, whatever patient it was built with.
                if ((int)cps.PatientId.Value != nPatientId)
                {
                    cps.PatientId.Value = nPatientId;
                }
                cps.Save();

                listCPastSurgeryId.Add((int)cps.CPastSurgeryId.Value);
            }

            // The query runs after all saves, so it also returns rows that were just inserted. For
            // example, with stored ids 5 and 7, a message that updates 5 and inserts 9 gives the
            // list {5, 9}. The query returns 5, 7 and 9, and only 7 is deleted. An empty list
            // deletes every non-placeholder row for the patient.
            DataSet ds = _dataAccessClient.ClinicalPastSurgeries.GetByPatientId(nPatientId);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // This is the same test the loader uses: lowercased but not trimmed. A
                    // placeholder row is therefore never deleted here and never loaded there.
                    if (Convert.ToString(dr["Type"]).ToLower() != "none indicated")
                    {
                        int nCPastSurgeryId = Convert.ToInt32(dr["CPastSurgeryId"]);
                        if (!listCPastSurgeryId.Contains(nCPastSurgeryId))
                        {
                            _dataAccessClient.ClinicalPastSurgeries.Delete(nPatientId, nCPastSurgeryId);
                            // Each delete resets the surgical history tracing parameter, when
                            // tracing is present.
                            _dataAccessClient.TracingClient?.ResetParameter(JaltaLio.Tracing.TracingParameter.CurrentClinicalPastSurgerieId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last match on ExternalId, or null.
        /// </summary>
        public HL7ClinicalPastSurgeriesSegment FindByExternalID(int iExternalID)
        {
            // The loop never breaks, which is why the last match wins. With ExternalIds 3, 8 and 3
            // and iExternalID 3, the third segment is returned.
            HL7ClinicalPastSurgeriesSegment segment = null;
            foreach (HL7ClinicalPastSurgeriesSegment s in this)
            {
                if ((int)s.ExternalId.Value == iExternalID)
                {
                    segment = s;
                }
            }
            return segment;
        }
    }
}
