using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Social history entry bound to the clinicalsocialhistory table, built from a database row or
    /// from a ZSH message line.
    /// </summary>
    public class HL7ClinicalSocialHistorySegment : HL7Segment
    {
        //Define each fieldname as a constant for easy reference
        private class FIELDS
        {
            public static string PatientId = "PatientId";
            public static string ClinicalSocialHistoryId = "ClinicalSocialHistoryId";
            public static string SocialHistoryDescriptionId = "SocialHistoryDescriptionId";
            public static string SmokingStatusId = "SmokingStatusId";
            public static string Description = "Description";
            public static string MyJaltaLioId = "MyJaltaLioId";
            public static string EntryDate = "EntryDate";
        }

        //Define each field descriptionname as a constant for easy reference
        private class FIELDS_DESCRIPTION
        {
            public static string PatientId = "PatientId";
            public static string ClinicalSocialHistoryId = "ClinicalSocialHistoryId";
            public static string SocialHistoryDescriptionId = "SocialHistoryDescriptionId";
            public static string SmokingStatusId = "SmokingStatusId";
            public static string Description = "Description";
            public static string MyJaltaLioId = "MyJaltaLioId";
            /// <summary>
            /// The EntryDate column keeps its plain name, while its display text carries a space.
            /// </summary>
            public static string EntryDate = "Entry Date";
        }

        //Fields definition with a *sensible default value*
        private int nPatientId = 0;
        private int nClinicalSocialHistoryId = 0;
        private int nSocialHistoryDescriptionId = 0;
        private int nSmokingStatusId = 0;
        private int nMyJaltaLioId = 0;
        /// <summary>
        /// Set in Initialize to the server clock time. Neither constructor reads it from the row or
        /// the message.
        /// </summary>
        private DateTime dEntryDate;
        string strDescription = "(Undefined)";

        //Public strongly typed fields
        public HL7Field PatientId;
        public HL7Field ClinicalSocialHistoryId;
        public HL7Field SocialHistoryDescriptionId;
        public HL7Field SmokingStatusId;
        public HL7Field Description;
        public HL7Field MyJaltaLioId;
        public HL7Field EntryDate;

        /// <summary>
        /// Must run before Fill, because Fill reads dEntryDate and uses _dataAccessClient, which
        /// the base constructor supplies.
        /// </summary>
        void Initialize()
        {
            //Info object set up
            table = "clinicalsocialhistory";
            idField = "ClinicalSocialHistoryId";
            dEntryDate = _dataAccessClient.JaltaLioClock.GetServerDateTime();
        }

        //Create a social history HL7 segment from a patient social history row in the database
        public HL7ClinicalSocialHistorySegment(int patientId, DataRow dataRow, DataAccessClient dataAccessClient)
            : base (dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //If we have a database row at hand...
            if (null != dataRow)
            {
                //Fill its values with those obtained by querying a patient social history
                nPatientId = patientId;
                // Parsed through ToString, so a DBNull or non-numeric column throws
                // FormatException instead of yielding 0.
                nClinicalSocialHistoryId = Convert.ToInt32(dataRow["ClinicalSocialHistoryId"].ToString());
                nSocialHistoryDescriptionId = Convert.ToInt32(dataRow["SocialHistoryDescriptionId"].ToString());
                nSmokingStatusId = Convert.ToInt32(dataRow["SmokingStatusId"].ToString());
                nMyJaltaLioId = Convert.ToInt32(dataRow["MyJaltaLioId"].ToString());
                // Setting id to the record id links this segment to its existing
                // clinicalsocialhistory row.
                this.id = nClinicalSocialHistoryId;
            }

            //Pump values into public member instances
            Fill();
        }

        //Create a social history HL7 segment from a hl7 message
        public HL7ClinicalSocialHistorySegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //Load an internal messageLines array from hl7 segment data
            setHL7MessageLines(messageText);

            //Get the data for the number component of this segment occurrence from the *local messageLines array*
            string strClinicalSocialHistoryId = getHL7Field("ZSH", 2, 0, ocurrence);
            // The ZSH field positions do not follow the declaration order: 2 is the record id, 3
            // is MyJaltaLioId, 4 is the description id and 5 is the smoking status.
            string strSocialHistoryDescriptionId = getHL7Field("ZSH", 4, 0, ocurrence);
            string strSmokingStatusId = getHL7Field("ZSH", 5, 0, ocurrence);
            string strMyJaltaLioId = getHL7Field("ZSH", 3, 0, ocurrence);

            //Convert them to their appropiate data type
            int.TryParse(strClinicalSocialHistoryId, out nClinicalSocialHistoryId);
            int.TryParse(strSocialHistoryDescriptionId, out nSocialHistoryDescriptionId);
            int.TryParse(strSmokingStatusId, out nSmokingStatusId);
            int.TryParse(strMyJaltaLioId, out nMyJaltaLioId);

            //Pass a patient parameter for saving completition
            nPatientId = patientId;

            //Associate the date to this object Id field (used to carry it around for non db originated objects)
            this.id = nClinicalSocialHistoryId;

            //Pump values into public member instances
            Fill();
            // These are flagged as modified so they are written on save. ClinicalSocialHistoryId
            // and EntryDate are not flagged.
            PatientId.SetAsModified();
            SocialHistoryDescriptionId.SetAsModified();
            SmokingStatusId.SetAsModified();
            MyJaltaLioId.SetAsModified();
        }

        void Fill()
        {
            //Load values into *visible, modifiable, non read only* HL7 fields
            PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            ClinicalSocialHistoryId = this.addField(new HL7Field(FIELDS.ClinicalSocialHistoryId, FIELDS_DESCRIPTION.ClinicalSocialHistoryId, nClinicalSocialHistoryId));
            SocialHistoryDescriptionId = this.addField(new HL7Field(FIELDS.SocialHistoryDescriptionId, FIELDS_DESCRIPTION.SocialHistoryDescriptionId, nSocialHistoryDescriptionId));
            SmokingStatusId = this.addField(new HL7Field(FIELDS.SmokingStatusId, FIELDS_DESCRIPTION.SmokingStatusId, nSmokingStatusId));
            MyJaltaLioId = this.addField(new HL7Field(FIELDS.MyJaltaLioId, FIELDS_DESCRIPTION.MyJaltaLioId, nMyJaltaLioId));
            // EntryDate is passed the extra true flag only for an existing record (id > 0). A new
            // entry gets the field without that flag.
            if (0 < nClinicalSocialHistoryId)
                EntryDate = this.addField(new HL7Field(FIELDS.EntryDate, FIELDS_DESCRIPTION.EntryDate, dEntryDate, true));
            else
                EntryDate = this.addField(new HL7Field(FIELDS.EntryDate, FIELDS_DESCRIPTION.EntryDate, dEntryDate));
            // The description is built from the two lookup labels. For example, the labels
            // "Tobacco" and "Former smoker" give "Tobacco - Former smoker". An empty smoking label
            // leaves the description label alone.
            strDescription = _dataAccessClient.SocialHistoryDescriptions.GetLabelById(nSocialHistoryDescriptionId);
            string strSmokingStatus = _dataAccessClient.SmokingStatus.GetLabelById(nSmokingStatusId);
            if (strSmokingStatus != "")
                strDescription = string.Format ("{0} - {1}", strDescription, strSmokingStatus);
            Description = this.addField(new HL7Field(FIELDS.Description, FIELDS_DESCRIPTION.Description, strDescription, true));
        }

        //Wrapper for the actual database Save call
        public override void Save()
        {
            //Call the base Save method
            base.Save();
        }
   }
}
