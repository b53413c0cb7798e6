/*
 * Holds one clinical allergy record for a patient, built either from stored values (first
 * constructor) or from one AL1 line of an HL7 message text (second constructor). Both paths set
 * the plain members first and then call Fill, which wraps each value in an HL7Field registered
 * through addField. Fill must therefore run only after every value is final, and SetAsModified
 * calls come after it. The AL1 layout read depends on the server config's servicetype: MyPrinoRix
 * carries ids and yes/no flags, and any other type carries descriptive text that is resolved to
 * ids. The private helpers turn stored ids into descriptions through _dataAccessClient.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
	public class HL7ClinicalAllergiesSegment : HL7Segment
	{
        public HL7Field CAllergyId;
		public HL7Field PatientId;
		/// <summary>
		/// The 1900-01-01 default means "no date"; the non-MyPrinoRix message path checks Year &gt;
		/// 1900 to decide whether to match an existing record and whether to flag EntryDate.
		/// </summary>
		public System.DateTime dtEntryDate = new System.DateTime(1900, 1, 1);
		public HL7Field EntryDate;
		public string strAllergy = "";
		public HL7Field Allergy;
		public HL7Field SeverityID;
		public string strSeverity = "";
		public HL7Field Severity;
        public HL7Field ReactionID;
        public string strReaction = "";
		public HL7Field Reaction;
		/// <summary>
		/// Stored as 1 or 0 rather than bool; both constructors convert their input to these two
		/// values.
		/// </summary>
		public int nActive = 1;
		public HL7Field Active;
		/// <summary>
		/// The non-MyPrinoRix message path never assigns this, so Fill records the default of 1
		/// there.
		/// </summary>
		public int nExternalID = 1;
		public HL7Field ExternalID;
		public HL7Field Medication;
		public string strComments = "";
		public HL7Field Comments;
		public HL7Field CompositeAllergyID;
		public string strDrugDbTypeId = "";
		public HL7Field DrugDBTypeId;
		public HL7Field AllergyTypeId;
		public string strAllergyType = "";
		public HL7Field AllergyType;

        /// <summary>
        /// These raw values are what Fill copies into the HL7Fields; changing one after Fill does
        /// not change the matching field.
        /// </summary>
        public int nCAllergyId;
		public int nPatientId;
        public int nSeverityId;
        public int nReactionId;
		public int nMedication;
		public int nCompositeAllergyId;
		public int nAllergyTypeId;

        /// <summary>
        /// Every constructor calls this first, so the table and id column names are set before any
        /// field is built.
        /// </summary>
        private void Initialize()
        {
            table = "ClinicalAllergies";
            idField = "CAllergyId";
        }

        /// <summary>
        /// Builds the segment from stored values; the bool flags become 1 or 0, and id and
        /// nCAllergyId both take the given record id.
        /// </summary>
        public HL7ClinicalAllergiesSegment(HL7MessageServerConfig hL7MessageServerConfig, int nCAllergyId, int nPatientId, DateTime dtEntryDate, int nAllergyTypeId, string strAllergy, string strSeverity, string strReaction, string strAllergyType, bool bActive, int nExternalId, bool bMedication, int nReactionId, int nSeverityId, string strComments, int nCompositeAllergyId, string strDrugDbTypeId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            this.id = nCAllergyId;
            this.nCAllergyId = nCAllergyId;
            this.nPatientId = nPatientId;
            this.dtEntryDate = dtEntryDate;
            this.nAllergyTypeId = nAllergyTypeId;
            this.strAllergy = strAllergy;
            this.strSeverity = strSeverity;
            this.strReaction = strReaction;
            this.strAllergyType = strAllergyType;
            if (bActive == false)
                this.nActive = 0;
            else
                this.nActive = 1;
            this.nReactionId = nReactionId;
            this.nSeverityId = nSeverityId;
            if (bMedication == false)
                this.nMedication = 0;
            else
                this.nMedication = 1;
            this.strComments = strComments;
            this.nCompositeAllergyId = nCompositeAllergyId;
            this.strDrugDbTypeId = strDrugDbTypeId;

            // The config may be null here. For MyPrinoRix, the passed type text is replaced by the
            // trimmed description of nAllergyTypeId, or "" when that id is 0 or less.
            if (hL7MessageServerConfig != null)
            {
                if (hL7MessageServerConfig.servicetype == (int)ServiceType.MyPrinoRix)
                {
                    this.strAllergyType = GetAllergyType();
                }
            }

            // Assigned before Fill so the ExternalID field picks up the given value.
            this.nExternalID = nExternalId;
            Fill();
        }

        /// <summary>
        /// Parses the AL1 line chosen by ocurrence. Unlike the first constructor, hl7MessageServer
        /// is dereferenced without a null check, so it must not be null.
        /// </summary>
        public HL7ClinicalAllergiesSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);
            this.nPatientId = nPatientId;

            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                this.strAllergy = getHL7Field("AL1", 2, 0, ocurrence);

                // Expects eight digits, year, month and day. If parsing throws, the exception is
                // swallowed and dtEntryDate keeps its 1900-01-01 default.
                try
                {
                    this.dtEntryDate = DateTime.ParseExact(getHL7Field("AL1", 3, 0, ocurrence), "yyyyMMdd", null);
                }
                catch
                { }

                // Only "true" or "yes", in any letter case, give 1; any other text, including
                // empty, gives 0.
                string activeValue = getHL7Field("AL1", 4, 0, ocurrence);
                if (activeValue.ToLower() == "true" || activeValue.ToLower() == "yes")
                    nActive = 1;
                else
                    nActive = 0;

                this.nCAllergyId = HL7Data.intParse(getHL7Field("AL1", 5, 0, ocurrence));
                this.nExternalID = HL7Data.intParse(getHL7Field("AL1", 6, 0, ocurrence));
                this.nSeverityId = HL7Data.intParse(getHL7Field("AL1", 7, 0, ocurrence));
                // Looked up after nSeverityId is set; an id of 0 or less yields "". Reaction text
                // below follows the same rule.
                this.strSeverity = GetAllergySeverity();
                this.nReactionId = HL7Data.intParse(getHL7Field("AL1", 8, 0, ocurrence));
                this.strReaction = GetAllergyReaction();
                string medication = getHL7Field("AL1", 9, 0, ocurrence);
                if (medication.ToLower() == "true" || medication.ToLower() == "yes")
                    nMedication = 1;
                else
                    nMedication = 0;
                this.strComments = getHL7Field("AL1", 10, 0, ocurrence);
                this.nCompositeAllergyId = HL7Data.intParse(getHL7Field("AL1", 11, 0, ocurrence));
                string drugDBTypeId = getHL7Field("AL1", 12, 0, ocurrence);
                // An empty field leaves strDrugDbTypeId at its "" default instead of overwriting
                // it.
                if (!string.IsNullOrEmpty(drugDBTypeId))
                {
                    this.strDrugDbTypeId = drugDBTypeId;
                }

                // A message without its own record id is matched to an existing record by patient
                // and allergy text, and the result becomes the segment id.
                if (this.nCAllergyId == 0)
                {
                    this.nCAllergyId = _dataAccessClient.ClinicalAllergies.GetIdByPatientIdAndAllergy(this.nPatientId, strAllergy, false);
                }
                this.id = this.nCAllergyId;
                Fill();

                // Only these fields are flagged; CAllergyId, PatientId, AllergyTypeId, SeverityID
                // and ReactionID are left as Fill created them.
                this.EntryDate.SetAsModified();
                this.Allergy.SetAsModified();
                this.Severity.SetAsModified();
                this.Comments.SetAsModified();
                this.ExternalID.SetAsModified();
                this.Reaction.SetAsModified();
                this.Active.SetAsModified();
                this.Medication.SetAsModified();
                this.CompositeAllergyID.SetAsModified();
                this.DrugDBTypeId.SetAsModified();
            }
            else
            {
                // In this layout AL1-2 to AL1-5 hold type, allergy, severity and reaction as text,
                // not ids.
                this.strAllergyType = getHL7Field("AL1", 2, 0, ocurrence);
                this.strAllergy = getHL7Field("AL1", 3, 0, ocurrence);
                this.strSeverity = getHL7Field("AL1", 4, 0, ocurrence);
                this.strReaction = getHL7Field("AL1", 5, 0, ocurrence);
                // Type text is resolved to an id; when no match is found (0 or less), a new
                // allergy type is inserted with that text and its returned id is used. Empty text
                // leaves nAllergyTypeId at 0.
                if (this.strAllergyType.Length > 0)
                {
                    this.nAllergyTypeId = _dataAccessClient.AllergyTypes.GetIdByDescription(this.strAllergyType);
                    if (this.nAllergyTypeId <= 0)
                        this.nAllergyTypeId = _dataAccessClient.AllergyTypes.Insert(this.strAllergyType, "", false);
                }
                try
                {
                    // Expects fourteen digits down to seconds; on failure dtEntryDate stays
                    // 1900-01-01, which makes the lookup below give 0.
                    this.dtEntryDate = DateTime.ParseExact(getHL7Field("AL1", 6, 0, ocurrence), "yyyyMMddHHmmss", null);
                }
                catch
                { }

                // In this format an existing record is matched only by patient and entry date. A
                // date that failed to parse matches no existing record.
                this.nCAllergyId = this.dtEntryDate.Year > 1900 ? _dataAccessClient.ClinicalAllergies.GetIdByPatientIdAndDate(nPatientId, this.dtEntryDate) : 0;

                this.id = this.nCAllergyId;
                Fill();

                // Only values the message actually supplied are flagged, so blank AL1 fields and
                // unparsed dates are not marked.
                if (this.dtEntryDate.Year > 1900)
                    this.EntryDate.SetAsModified();
                if (this.nAllergyTypeId > 0)
                    this.AllergyTypeId.SetAsModified();
                if (this.strAllergy.Length > 0)
                    this.Allergy.SetAsModified();
                if (this.strSeverity.Length > 0)
                    this.Severity.SetAsModified();
                if (this.strReaction.Length > 0)
                    this.Reaction.SetAsModified();
            }
        }

        /// <summary>
        /// Column names passed to HL7Field; ExternalID maps to "ExternalId" and CompositeAllergyID
        /// to "CompositeAllergyId".
        /// </summary>
        private class FIELDS
        {
            public static string CAllergyId = "CAllergyId";
            public static string PatientId = "PatientId";
            public static string EntryDate = "EntryDate";
            public static string Allergy = "Allergy";
            public static string SeverityId = "SeverityId";
            public static string Severity = "Severity";
            public static string ReactionId = "ReactionId";
            public static string Reaction = "Reaction";
            public static string Active = "Active";
            public static string ExternalID = "ExternalId";
            public static string Medication = "Medication";
            public static string Comments = "Comments";
            public static string CompositeAllergyID = "CompositeAllergyId";
            public static string DrugDBTypeId = "DrugDBTypeId";
            public static string AllergyTypeId = "AllergyTypeId";
            public static string AllergyType = "AllergyType";
        }

        /// <summary>
        /// Readable labels paired with the FIELDS names in Fill.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string CAllergyId = "Clinical Allergy Id";
            public static string PatientId = "Patient Id";
            public static string EntryDate = "Entry Date";
            public static string Allergy = "Allergy";
            public static string SeverityId = "Severity ID";
            public static string Severity = "Severity";
            public static string ReactionId = "Reaction ID";
            public static string Reaction = "Reaction";
            public static string Active = "Active";
            public static string ExternalID = "External Id";
            public static string Medication = "Medication";
            public static string Comments = "Comments";
            public static string CompositeAllergyID = "CompositeAllergyId";
            public static string DrugDBTypeId = "Drug DB Type";
            public static string AllergyTypeId = "Allergy Type Id";
            public static string AllergyType = "Allergy Type";
        }

        /// <summary>
        /// Creates a fresh HL7Field for each member from its current value and keeps it in the
        /// matching public field; until this runs those fields are null, so SetAsModified calls
        /// must follow it.
        /// </summary>
        private void Fill()
        {
			CAllergyId = addField(new HL7Field(FIELDS.CAllergyId, FIELDS_DESCRIPTION.CAllergyId, nCAllergyId));
			PatientId = addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));            
			EntryDate = addField(new HL7Field(FIELDS.EntryDate, FIELDS_DESCRIPTION.EntryDate, dtEntryDate));
			AllergyTypeId = addField(new HL7Field(FIELDS.AllergyTypeId, FIELDS_DESCRIPTION.AllergyTypeId, nAllergyTypeId));
			Allergy = addField(new HL7Field(FIELDS.Allergy, FIELDS_DESCRIPTION.Allergy, strAllergy));
			Severity = addField(new HL7Field(FIELDS.Severity, FIELDS_DESCRIPTION.Severity, strSeverity));
            Reaction = addField(new HL7Field(FIELDS.Reaction, FIELDS_DESCRIPTION.Reaction, strReaction));
            AllergyType = addField(new HL7Field(FIELDS.AllergyType, FIELDS_DESCRIPTION.AllergyType, strAllergyType, true));
            Active = addField(new HL7Field(FIELDS.Active, FIELDS_DESCRIPTION.Active, nActive));
			ExternalID = addField(new HL7Field(FIELDS.ExternalID, FIELDS_DESCRIPTION.ExternalID, nExternalID));
            SeverityID = addField(new HL7Field(FIELDS.SeverityId, FIELDS_DESCRIPTION.SeverityId, nSeverityId, true));
            ReactionID = addField(new HL7Field(FIELDS.ReactionId, FIELDS_DESCRIPTION.ReactionId, nReactionId, true));
            Comments = addField(new HL7Field(FIELDS.Comments, FIELDS_DESCRIPTION.Comments, strComments));
			Medication = addField(new HL7Field(FIELDS.Medication, FIELDS_DESCRIPTION.Medication, nMedication));			
			CompositeAllergyID = addField(new HL7Field(FIELDS.CompositeAllergyID, FIELDS_DESCRIPTION.CompositeAllergyID, nCompositeAllergyId));			
			DrugDBTypeId = addField(new HL7Field(FIELDS.DrugDBTypeId, FIELDS_DESCRIPTION.DrugDBTypeId, strDrugDbTypeId));			
        }

        /// <summary>
        /// Used only for MyPrinoRix in the first constructor; returns the trimmed stored
        /// description, or "" when nAllergyTypeId is 0 or less.
        /// </summary>
        private string GetAllergyType()
        {
            if (nAllergyTypeId > 0)
            {
                string strAllergyType = _dataAccessClient.AllergyTypes.GetDescriptionById(nAllergyTypeId);
                strAllergyType = strAllergyType.Trim();
                return strAllergyType;
            }
            else
                return "";
        }

        /// <summary>
        /// Maps the type description to a two-letter code by substring, in this order.
        /// "miscellaneous contraindication" is tested before "miscellaneous" so the longer text
        /// wins. For example "Drug Allergy" lowers to "drug allergy", contains "drug", and returns
        /// "DA". No match, or an id of 0 or less, returns "".
        /// </summary>
        private string GetHl7AllergyTypeCode()
        {
            if (nAllergyTypeId > 0)
            {
                string strAllergyType = _dataAccessClient.AllergyTypes.GetDescriptionById(nAllergyTypeId);
                strAllergyType = strAllergyType.Trim().ToLower();
                if (strAllergyType.Contains("animal"))
                    return "AA";
                else if (strAllergyType.Contains("drug"))
                    return "DA";
                else if (strAllergyType.Contains("environmental"))
                    return "EA";
                else if (strAllergyType.Contains("food"))
                    return "FA";
                else if (strAllergyType.Contains("miscellaneous contraindication"))
                    return "MC";
                else if (strAllergyType.Contains("miscellaneous"))
                    return "MA";
                else if (strAllergyType.Contains("plant"))
                    return "PA";
                else if (strAllergyType.Contains("pollen"))
                    return "LA";
            }
            
            return "";
        }

        /// <summary>
        /// Returns the stored severity text for nSeverityId, or "" when the id is 0 or less.
        /// </summary>
        private string GetAllergySeverity()
        {
            string strSeverity = "";
            if (nSeverityId > 0)
            {
                strSeverity = _dataAccessClient.AllergySeverities.GetAllergySeverityById(nSeverityId);
            }
            else
                strSeverity = "";
            return strSeverity;
        }

        /// <summary>
        /// Returns the stored reaction text for nReactionId, or "" when the id is 0 or less.
        /// </summary>
        private string GetAllergyReaction()
        {
            string strReaction = "";

            if (nReactionId > 0)
            {
                strReaction = _dataAccessClient.AllergyReactions.GetAllergyReactionById(nReactionId);
            }

            return strReaction;
        }

        /// <summary>
        /// Adds nothing to the base save; field flags set in the constructors are all this class
        /// contributes.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }
    }
}
