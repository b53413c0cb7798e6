/*
 * Maps patient family-history entries between stored rows, HL7 FMH message lines and HL7Field
 * objects. Each HL7ClinicalFamilyHistorySegment holds one entry. The row-based constructor takes
 * values the list class has read. The message-based constructor parses one FMH occurrence and
 * looks up its ids. Both end in Fill, which wraps the private values in fields.
 * HL7ClinicalFamilyHistorySegments builds the list from either source, and its Save writes each
 * segment under one patient, then deletes that patient's stored entries whose ids were not written
 * in the same pass.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7ClinicalFamilyHistorySegment : HL7Segment
    {
        /// <summary>
        /// Sets the inherited table and idField names and a first EntryDate from the server clock.
        /// Both constructors call it before anything else and then set the date again.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalFamilyHistory";
            idField = "ClinicalFamilyHistoryId";
            dtEntryDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
        }
        private class FIELDS
        {
            public static string ClinicalFamilyHistoryId = "ClinicalFamilyHistoryId";
            public static string PatientId = "PatientId";
            public static string EntryDate = "EntryDate";
            public static string FamilyHistoryDescriptionId = "FamilyHistoryDescriptionId";
            public static string Relationship = "Relationship";
            public static string FamilyHistoryDescription = "FamilyHistoryDescription";
            public static string FamilyHistoryDescriptionDisabled = "FamilyHistoryDescriptionDisabled";
        }

        private class FIELDS_DESCRIPTION
        {
            public static string ClinicalFamilyHistoryId = "Clinical Family History Id";
            public static string PatientId = "Patient Id";
            public static string EntryDate = "Entry Date";
            public static string FamilyHistoryDescriptionId = "Family History Description Id";
            public static string Relationship = "Relationship";
            public static string FamilyHistoryDescription = "Family History Description";
            public static string FamilyHistoryDescriptionDisabled = "Family History Description Disabled";
        }

        /// <summary>
        /// These field objects are created by Fill and stay null until it has run, so any
        /// SetAsModified call must come after Fill.
        /// </summary>
        public HL7Field ClinicalFamilyHistoryId;
        public HL7Field PatientId;
        public HL7Field EntryDate;
        public HL7Field FamilyHistoryDescriptionId;
        public HL7Field Relationship;
        public HL7Field FamilyHistoryDescription;
        public HL7Field FamilyHistoryDescriptionDisabled;

        /// <summary>
        /// Fill copies these backing values into the HL7Field objects. Reassigning one later does
        /// not change the field that was already built from it.
        /// </summary>
        private int nClinicalFamilyHistoryId;
        private int nPatientId;
        private DateTime dtEntryDate;
        private int nFamilyHistoryDescriptionId;
        private string strRelationship = "";
        private int nFamilyHistoryDescriptionDisabled;
        private string strFamilyHistoryDescription = "";

     

        /// <summary>
        /// Builds a segment from an already stored row. The description text is fetched by
        /// FamilyHistoryDescriptionId, and EntryDate is the current server time rather than a value
        /// from the row.
        /// </summary>
        public HL7ClinicalFamilyHistorySegment(int nClinicalFamilyHistoryId, int nPatientId, int nFamilyHistoryDescriptionId,
            string strRelationship, int _nFamilyHistoryDescriptionDisabled, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
          
            id = nClinicalFamilyHistoryId;

            this.nClinicalFamilyHistoryId = nClinicalFamilyHistoryId;
            this.nPatientId = nPatientId;
            this.dtEntryDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            this.nFamilyHistoryDescriptionId = nFamilyHistoryDescriptionId;
            this.strRelationship = strRelationship;
            this.strFamilyHistoryDescription = _dataAccessClient.FamilyHistoryDescription.GetDescriptionById(nFamilyHistoryDescriptionId);
            this.nFamilyHistoryDescriptionDisabled = _nFamilyHistoryDescriptionDisabled;
            
            Fill();
        }

        /// <summary>
        /// Builds a segment from FMH line number ocurrence, counted from 1. Field 2 is the
        /// description text and field 3 the relationship. The description id is looked up from the
        /// text, and the entry id is looked up from patient, description id and relationship and
        /// becomes id.
        /// </summary>
        public HL7ClinicalFamilyHistorySegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);

            this.nPatientId = nPatientId;
            dtEntryDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            this.strFamilyHistoryDescription = getHL7Field("FMH", 2, 0, ocurrence);
            this.strRelationship = getHL7Field("FMH", 3, 0, ocurrence);
            this.nFamilyHistoryDescriptionId = _dataAccessClient.FamilyHistoryDescription.GetIdByDescription(strFamilyHistoryDescription);

            this.nClinicalFamilyHistoryId = _dataAccessClient.ClinicalFamilyHistory.GetIdByDescription(nPatientId, nFamilyHistoryDescriptionId, strRelationship);
            this.id = nClinicalFamilyHistoryId;

            Fill();

            // Only description id and relationship are flagged as modified here.
            FamilyHistoryDescriptionId.SetAsModified();
            Relationship.SetAsModified();
        }

        /// <summary>
        /// Creates one HL7Field per column from the current private values and registers each
        /// through addField. Only the disabled flag gets the extra true argument.
        /// </summary>
        private void Fill()
        {
            ClinicalFamilyHistoryId = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.ClinicalFamilyHistoryId, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.ClinicalFamilyHistoryId, nClinicalFamilyHistoryId));
            PatientId = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.PatientId, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.PatientId, nPatientId));
            EntryDate = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.EntryDate, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.EntryDate, dtEntryDate));
            FamilyHistoryDescriptionId = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.FamilyHistoryDescriptionId, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.FamilyHistoryDescriptionId, nFamilyHistoryDescriptionId));
            Relationship = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.Relationship, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.Relationship, strRelationship));            
            FamilyHistoryDescription = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.FamilyHistoryDescription, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.FamilyHistoryDescription, strFamilyHistoryDescription));
            FamilyHistoryDescriptionDisabled = addField(new HL7Field(HL7ClinicalFamilyHistorySegment.FIELDS.FamilyHistoryDescriptionDisabled, HL7ClinicalFamilyHistorySegment.FIELDS_DESCRIPTION.FamilyHistoryDescriptionDisabled, nFamilyHistoryDescriptionDisabled, true));
        }

        /// <summary>
        /// In both constructors the description text is derived from FamilyHistoryDescriptionId, so
        /// its modified flag is cleared before the base save. Afterwards id is copied back into the
        /// private value and the ClinicalFamilyHistoryId field, where the list Save reads it.
        /// </summary>
        public override void Save()
        {            
            FamilyHistoryDescription.SetAsNotModified();            
            base.Save();
            nClinicalFamilyHistoryId = id;
            ClinicalFamilyHistoryId.Value = id;                       
        }
    }

  

    /// <summary>
    /// Save and FindByDescriptionAndRelationship cast every element to
    /// HL7ClinicalFamilyHistorySegment, so adding any other HL7Segment type makes them throw
    /// InvalidCastException.
    /// </summary>
    public class HL7ClinicalFamilyHistorySegments : List<HL7Segment>
    {
        private DataAccessClient _dataAccessClient;

        public HL7ClinicalFamilyHistorySegments(int nPatientId, HL7MessageServerConfig hL7MessageServerConfig, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;

            DataSet ds = dataAccessClient.ClinicalFamilyHistory.GetByPatientId(nPatientId, true);
            if(ds != null && ds.Tables.Count > 0)
            {
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    int nClinicalFamilyHistoryId = Convert.ToInt32(dr["ClinicalFamilyHistoryId"]);
                    int nFamilyHistoryDescriptionId = Convert.ToInt32(dr["FamilyHistoryDescriptionId"]);
                    string strRelationship = Convert.ToString(dr["Relationship"]);
                    string strComments = dr["Comments"].ToString();
                    int nFamilyHistoryDescriptionDisabled = Convert.ToInt32(dr["FamilyHistoryDescriptionDisabled"]);

                    // For the service type tested here, a row is left out when it has no
                    // description id and its comment is "none indicated", ignoring case and
                    // surrounding spaces.
                    if (hL7MessageServerConfig.servicetype == (int)ServiceType.ezCare)
                    {
                        if (nFamilyHistoryDescriptionId == 0 && strComments.Trim().ToLower() == "none indicated")
                            continue;
                    }

                    if (hL7MessageServerConfig.servicetype == (int)ServiceType.ezCare)
                    {
                        // The trimmed lower-case relationship plus "|" is searched for as a
                        // substring of the list. " Mother" becomes "mother|", which is found, so "
                        // Mother" is kept unchanged. "uncle|" is not found, so the value is
                        // emptied. Tails of listed names also match, so "grandmother" is kept.
                        if("father|mother|brother|sister|child|maternal grandmother|maternal grandfather|paternal grandmother|paternal grandfather|son|daughter|".IndexOf(strRelationship.ToLower().Trim()+"|") == -1)
                            strRelationship = "";
                    }
                    Add(new HL7ClinicalFamilyHistorySegment(nClinicalFamilyHistoryId, nPatientId, nFamilyHistoryDescriptionId, strRelationship, nFamilyHistoryDescriptionDisabled, dataAccessClient));
                }
            }
        }

        public HL7ClinicalFamilyHistorySegments(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            // Creates one segment per FMH line; a message with no FMH lines yields an empty list.
            int ocurrences = HL7Segment.CountMessageLines(messageText, "FMH");
            for (int ocurrence = 1; ocurrence <= ocurrences; ocurrence++)
            {
                Add(new HL7ClinicalFamilyHistorySegment(messageText, ocurrence, hl7MessageServer, nPatientId, dataAccessClient));
            }
        }

        /// <summary>
        /// Saves every segment under nPatientId, first moving any segment that carries another
        /// patient id, and collects the id each save leaves behind. Then every stored row of that
        /// patient whose id was not collected is deleted. An empty list therefore deletes every row
        /// the lookup returns.
        /// </summary>
        public void Save(int nPatientId)
        {
            List<int> listClinicalFamilyHistoryId = new List<int>();
            foreach (HL7ClinicalFamilyHistorySegment cfh in this)
            {                                              
                if((int)cfh.PatientId.Value != nPatientId)
                {
                    cfh.PatientId.Value = nPatientId;
                }

                cfh.Save();
                listClinicalFamilyHistoryId.Add((int)cfh.ClinicalFamilyHistoryId.Value);
            }

            DataSet ds = _dataAccessClient.ClinicalFamilyHistory.GetByPatientId(nPatientId, false);
            if(ds != null && ds.Tables.Count > 0)
            {
                foreach(DataRow dr in ds.Tables[0].Rows)
                {
                    int nClinicalFamilyHistoryId = Convert.ToInt32(dr["ClinicalFamilyHistoryId"]);
                    if (!listClinicalFamilyHistoryId.Contains(nClinicalFamilyHistoryId))
                    {
                        _dataAccessClient.ClinicalFamilyHistory.Delete(nPatientId, nClinicalFamilyHistoryId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first segment whose description text and relationship both equal the
        /// arguments under case-sensitive comparison, or null when none does.
        /// </summary>
        public HL7ClinicalFamilyHistorySegment FindByDescriptionAndRelationship(string strDescription, string strRelationship)
        {
            HL7ClinicalFamilyHistorySegment segment = null;
            foreach (HL7ClinicalFamilyHistorySegment s in this)
            {
                if ((string)s.FamilyHistoryDescription.Value == strDescription &&
                    (string)s.Relationship.Value == strRelationship)
                {
                    segment = s;
                    break;
                }
            }
            return segment;
        }
    }
}
