/*
 * Maps a patient's past hospitalizations between stored rows, HL7 MDH message lines and HL7Field
 * objects. Each HL7ClinicalHospitalizationsSegment holds one stay. One constructor takes values
 * already read from a row. The other parses one MDH occurrence, fills in missing dates and flags
 * the non-empty values as modified. Both finish in Fill, which wraps the private values in fields.
 * HL7ClinicalHospitalizationsSegments loads a patient's stays from either source and finds one by
 * external id. Its Save writes every segment under one patient and deletes the stored stays it did
 * not write, leaving "none indicated" rows in place.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7ClinicalHospitalizationsSegment : HL7Segment
    {
        /// <summary>
        /// Sets the inherited table and idField names; both constructors call it first.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalHospitalizations";
            idField = "CHospitalizationId";
        }
        private class FIELDS
        {
            public static string CHospitalizationId = "CHospitalizationId";                                   
            public static string PatientId = "PatientId";
            public static string Name = "Name";
            public static string Type = "Type";
            public static string City = "City";
            public static string State = "State";
            public static string StartDate = "StartDate";
            public static string EndDate = "EndDate";
            public static string Reason = "Reason";
            public static string Comment = "Comment";
            public static string ExternalID = "ExternalID";
            public static string Date = "Date";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string CHospitalizationId = "CHospitalizationId";
            public static string PatientId = "PatientId";
            public static string Name = "Name";
            public static string Type = "Type";
            public static string City = "City";
            public static string State = "State";
            public static string StartDate = "Start Date";
            public static string EndDate = "End Date";
            public static string Reason = "Reason";
            public static string Comment = "Comment";
            public static string ExternalID = "ExternalID";
            public static string Date = "Date";
        }

        public HL7Field CHospitalizationId;
        public HL7Field PatientId;
        public HL7Field Name;
        public HL7Field Type;
        public HL7Field City;
        public HL7Field State;
        public HL7Field StartDate;
        public HL7Field EndDate;
        public HL7Field Reason;
        public HL7Field Comment;
        public HL7Field ExternalID;        
        public HL7Field Date;

        /// <summary>
        /// Fill copies these backing values into the HL7Field objects. Both dates default to a
        /// year-1900 value, which the message constructor treats as missing through its Year &lt;=
        /// 1900 tests.
        /// </summary>
        private int nCHospitalizationId;
        private int nExternalID;
        private int nPatientId;
        private string strName = "";
        private string strType = "";
        private string strCity = "";
        private string strState = "";
        private DateTime dtStartDate = new DateTime(1900, 1, 1);
        private DateTime dtEndDate = new DateTime(1900, 1, 1);
        private string strReason = "";
        private string strComment = "";
        /// <summary>
        /// Holds the start year as text and is set from dtStartDate in both constructors.
        /// </summary>
        private string strDate = "";

        /// <summary>
        /// Builds a segment from stored values. Date becomes the start year as text, so a start
        /// date in year 2015 gives "2015".
        /// </summary>
        public HL7ClinicalHospitalizationsSegment(int nCHospitalizationId, int nPatientId, int nExternalId, string strName, string strType, 
                                                  string strCity, string strState, DateTime dtStartDate, DateTime dtEndDate, string strReason, 
                                                  string strComment, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();

            id = nCHospitalizationId;

            this.nCHospitalizationId = nCHospitalizationId;
            this.nPatientId = nPatientId;
            this.strName = strName;
            this.strType = strType;
            this.strCity = strCity;
            this.strState = strState;
            this.dtStartDate = dtStartDate;
            this.dtEndDate = dtEndDate;
            this.strReason = strReason;
            this.strComment = strComment;
            this.nExternalID = nExternalId;
            strDate = dtStartDate.Year.ToString();
            Fill();
        }

        /// <summary>
        /// Builds a segment from MDH line number ocurrence, counted from 1. Fields 2 to 9 hold
        /// name, type, city, state, start date, end date, reason and comment. Fields 10 and 11 hold
        /// the stay id and the external id.
        /// </summary>
        public HL7ClinicalHospitalizationsSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);

            this.nPatientId = nPatientId;
            this.strName = getHL7Field("MDH", 2, 0, ocurrence);
            this.strType = getHL7Field("MDH", 3, 0, ocurrence);
            this.strCity = getHL7Field("MDH", 4, 0, ocurrence);
            this.strState = getHL7Field("MDH", 5, 0, ocurrence);

            // A start date is parsed only when it has 14, 12 or 8 characters: year, month and day,
            // optionally followed by hours and minutes, or hours, minutes and seconds. Any other
            // length, including empty, leaves the 1900 default. A value of a matching length that
            // does not fit the pattern makes ParseExact throw FormatException.
            string dtStartDateValue = getHL7Field("MDH", 6, 0, ocurrence);            
            if(dtStartDateValue.Length == 14)
            {                
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMddHHmmss", null);
            } else if (dtStartDateValue.Length == 12)
            {                
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMddHHmm", null);
            } else if (dtStartDateValue.Length == 8)
            {                
                this.dtStartDate = DateTime.ParseExact(dtStartDateValue, "yyyyMMdd", null);
            }

            // The end date follows the same length rules as the start date.
            string dtEndDateValue = getHL7Field("MDH", 7, 0, ocurrence);
            if (dtEndDateValue.Length == 14)
            {                
                this.dtEndDate = DateTime.ParseExact(dtEndDateValue, "yyyyMMddHHmmss", null);
            }
            else if (dtEndDateValue.Length == 12)
            {                
                this.dtEndDate = DateTime.ParseExact(dtEndDateValue, "yyyyMMddHHmm", null);
            }
            else if(dtEndDateValue.Length == 8)
            {                
                this.dtEndDate = DateTime.ParseExact(dtEndDateValue, "yyyyMMdd", null);
            }      
            
            // A missing start date becomes the current server time, and a missing end date then
            // copies the start date. A line with neither date therefore gets both set to now.
            if(dtStartDate.Year <= 1900)
            {
                dtStartDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            }
            
            if(dtEndDate.Year <= 1900)
            {
                this.dtEndDate = dtStartDate;
            }

            this.strReason = getHL7Field("MDH", 8, 0, ocurrence);
            this.strComment = getHL7Field("MDH", 9, 0, ocurrence);
            // Field 10 gives the stay id that becomes id below; field 11 gives the external id
            // that FindByExternalID matches on.
            this.nCHospitalizationId = HL7Data.intParse(getHL7Field("MDH", 10, 0, ocurrence));
            this.nExternalID = HL7Data.intParse(getHL7Field("MDH", 11, 0, ocurrence));
            // This is computed after the date fallbacks, so Date holds the server year when no
            // start date was sent.
            this.strDate = dtStartDate.Year.ToString();

            this.id = nCHospitalizationId;
            
            // Fill must run before the SetAsModified calls below because it creates the field
            // objects they use.
            Fill();

            // Only fields that received a value are flagged as modified. The id, patient, external
            // id and Date fields are never flagged here.
            if(strName.Length > 0)
            {
                Name.SetAsModified();
            }

            if(strType.Length > 0)
            {
                Type.SetAsModified();
            }

            if(strCity.Length > 0)
            {
                City.SetAsModified();
            }

            if(strState.Length > 0)
            {
                State.SetAsModified();
            }

            // The two date checks test the values left by the fallbacks above, not the raw message
            // text.
            if(dtStartDate.Year > 1900)
            {
                StartDate.SetAsModified();
            }

            if(dtEndDate.Year > 1900)
            {
                EndDate.SetAsModified();
            }
         
            if(strReason.Length > 0)
            {
                Reason.SetAsModified();
            }

            if(strComment.Length > 0)
            {
                Comment.SetAsModified();
            }
        }

        /// <summary>
        /// Creates one HL7Field per column from the current private values via addField. Only Date
        /// gets the extra true argument.
        /// </summary>
        private void Fill()
        {
            CHospitalizationId = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.CHospitalizationId, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.CHospitalizationId, nCHospitalizationId));
            PatientId = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.PatientId, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.PatientId, nPatientId));
            Name = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.Name, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.Name, strName));
            Type = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.Type, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.Type, strType));
            City = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.City, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.State, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.State, strState));
            StartDate = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.StartDate, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.StartDate, dtStartDate));
            EndDate = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.EndDate, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.EndDate, dtEndDate));
            Reason = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.Reason, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.Reason, strReason));
            Comment = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.Comment, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.Comment, strComment));
            ExternalID = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.ExternalID, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.ExternalID, nExternalID));
            Date = addField(new HL7Field(HL7ClinicalHospitalizationsSegment.FIELDS.Date, HL7ClinicalHospitalizationsSegment.FIELDS_DESCRIPTION.Date, strDate,true));
        }

        /// <summary>
        /// Copies id, as left by the base save, back into the private value and the
        /// CHospitalizationId field, where the list Save reads it.
        /// </summary>
        public override void Save()
        {
            base.Save();
            nCHospitalizationId = id;
            CHospitalizationId.Value = id;
        }
    }

    /// <summary>
    /// Save and FindByExternalID cast every element to HL7ClinicalHospitalizationsSegment, so any
    /// other segment type in the list throws InvalidCastException.
    /// </summary>
    public class HL7ClinicalHospitalizationsSegments : List<HL7Segment>
    {
        private DataAccessClient _dataAccessClient;

        public HL7ClinicalHospitalizationsSegments (int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;

            DataSet ds = dataAccessClient.ClinicalHospitalizations.GetByPatientId(nPatientId, false);
            if(ds != null && ds.Tables.Count > 0)
            {
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    // Rows whose Type is "none indicated" in any letter case are skipped. Spaces
                    // are not trimmed, so " none indicated" is still loaded.
                    if(Convert.ToString(dr["Type"]).ToLower() != "none indicated" )
                    {
                        // Convert.ToString turns a database null into an empty string.
                        // Convert.ToInt32 and Convert.ToDateTime throw InvalidCastException on
                        // one, so the id, date and ExternalID columns need values.
                        int nCHospitalizationId = Convert.ToInt32(dr["CHospitalizationId"]);
                        string strName = Convert.ToString(dr["Name"]);
                        string strType = Convert.ToString(dr["Type"]);
                        string strCity = Convert.ToString(dr["City"]);
                        string strState = Convert.ToString(dr["State"]);
                        DateTime dtStartDate = Convert.ToDateTime(dr["StartDate"]);
                        DateTime dtEndDate = Convert.ToDateTime(dr["EndDate"]);
                        string strReason = Convert.ToString(dr["Reason"]);
                        string strComment = Convert.ToString(dr["Comment"]);
                        int nExternalId = Convert.ToInt32(dr["ExternalID"]);
                                             

                        Add(new HL7ClinicalHospitalizationsSegment(nCHospitalizationId, nPatientId, nExternalId, strName, strType, strCity, strState, dtStartDate, dtEndDate, strReason, strComment,dataAccessClient));
                    }
                }
            }
        }

        public HL7ClinicalHospitalizationsSegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            // Creates one segment per MDH line; no MDH lines gives an empty list.
            int ocurrences = HL7Segment.CountMessageLines(messageText, "MDH");
            for (int ocurrence = 1; ocurrence <= ocurrences; ocurrence++)
            {
                Add(new HL7ClinicalHospitalizationsSegment(messageText, ocurrence, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// The loop never stops early, so when several segments share the external id the last one
        /// is returned. It returns null when none matches.
        /// </summary>
        public HL7ClinicalHospitalizationsSegment FindByExternalID(int iExternalID)
        {
            HL7ClinicalHospitalizationsSegment segment = null;
            foreach(HL7ClinicalHospitalizationsSegment s in this)
            {
                if((int)s.ExternalID.Value == iExternalID)
                {
                    segment = s;                    
                }
            }
            return segment;
        }

        /// <summary>
        /// Saves every segment under nPatientId, moving any segment with another patient id first,
        /// and records the id each save leaves behind. Then each stored row of that patient whose
        /// id was not recorded is deleted. "None indicated" rows are the exception: the loading
        /// constructor skips them, so they never appear in the list and are kept.
        /// </summary>
        public void Save(int nPatientId)
        {
            List<int> listCHospitalizationId = new List<int>();
            foreach (HL7ClinicalHospitalizationsSegment ch in this)
            {                         
                if((int)ch.PatientId.Value != nPatientId)
                {
                    ch.PatientId.Value = nPatientId;
                }
                ch.Save();

                listCHospitalizationId.Add((int)ch.CHospitalizationId.Value);
            }

            DataSet ds = _dataAccessClient.ClinicalHospitalizations.GetByPatientId(nPatientId, false);
            if(ds != null && ds.Tables.Count > 0)
            {
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    if(Convert.ToString(dr["Type"]).ToLower() != "none indicated")
                    {
                        int nCHospitalizationId = Convert.ToInt32(dr["CHospitalizationId"]);
                        if (!listCHospitalizationId.Contains(nCHospitalizationId))
                        {
                            _dataAccessClient.ClinicalHospitalizations.Delete(nPatientId, nCHospitalizationId);
                        }
                    }
                }
            }            
        }
    }
}
