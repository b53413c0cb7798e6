using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Consent form entry stored in the clinicaldocuments table. The record is keyed by its
    /// description column, not by a numeric id.
    /// </summary>
    public class HL7PatientConsentFormsSegment : HL7Segment
    {
        //Define each fieldname as a constant for easy reference
        private class FIELDS
        {
            public static string PatientId = "PatientId";
            public static string FormId = "FormId";
            public static string FormName = "Description";
            public static string Datesigned = "createddate";
            public static string SignedForm = "SignedFormData";
        }

        //Define each field descriptionname as a constant for easy reference
        private class FIELDS_DESCRIPTION
        {
            public static string PatientId = "PatientId";
            public static string FormId = "FormId";
            public static string FormName = "Description";
            public static string Datesigned = "Created Date";
            public static string SignedForm = "SignedFormData";
        }

        //Fields definition with a *sensible default value*
        private int nPatientId = 0;
        private int nFormId = 0;
        /// <summary>
        /// 2000-01-01 stands for "no signed date" when the column is null. The message constructor
        /// keeps it if the date cannot be parsed.
        /// </summary>
        private DateTime dtDateSigned = new DateTime(2000, 1, 1);
        private string strFormName = "";
        private string strSignedForm = "";

        //Public strongly typed fields
        public HL7Field PatientId;
        public HL7Field DateSigned;
        public HL7Field FormName;
        public HL7Field FormId;
        public HL7Field SignedForm;

        void Initialize()
        {
            //Info object set up
            table         = "clinicaldocuments";
            idField       = "description";
        }

        //Create a consent form HL7 segment from a patient consent document in the database
        public HL7PatientConsentFormsSegment(int patientId, DataRow dataRow, DataAccessClient dataAccessClient)
            : base (dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //If we have a database row at hand...
            if (null != dataRow)
            {
                //Fill its values with those obtained by querying a patient consent document
                this.id = patientId;
                nPatientId = Convert.ToInt32(dataRow[FIELDS.PatientId]);
                if (dataRow[FIELDS.Datesigned] != DBNull.Value)
                    dtDateSigned = Convert.ToDateTime(dataRow[FIELDS.Datesigned]);
                else
                    dtDateSigned = new DateTime(2000, 1, 1);
                nFormId = Convert.ToInt32(dataRow[FIELDS.FormId]);
                strFormName = dataRow[FIELDS.FormName].ToString();
                strSignedForm = "";
            }

            //Pump values into public member instances
            Fill();
        }

        //Create a consent form segment from a hl7 message
        public HL7PatientConsentFormsSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base (dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //Load an internal messageLines array from hl7 segment data
            setHL7MessageLines(messageText);

            //Pass a patient parameter for saving completition
            this.nPatientId = nPatientId;

            //Get the data for the date component of this segment occurrence from the *local messageLines array*
            strFormName = getHL7Field("ZCF", 3, 0, ocurrence);
            string strDt = getHL7Field("ZCF", 4, 0, ocurrence);
            try
            {
                // Only the exact form yyyyMMddHHmm is accepted. Any other text, including an empty
                // one, keeps the default date.
                dtDateSigned = DateTime.ParseExact(strDt, "yyyyMMddHHmm", null);
            }
            catch
            {
            }
            string strFormId = getHL7Field("ZCF", 2, 0, ocurrence);
            // Convert.ToInt32 returns 0 for a null string but throws on empty or non-numeric text.
            nFormId = Convert.ToInt32(strFormId);
            strSignedForm = getHL7Field("ZCF", 5, 0, ocurrence);

            //Pump values into public member instances
            Fill();
            // The signed form data is never marked as modified, so it is not written on save. Each
            // other field is marked only when it holds a value.
            SignedForm.SetAsNotModified();
            // Both the default 2000-01-01 and any parsed date have a year later than 1900, so
            // DateSigned is always marked as modified.
            if (dtDateSigned.Year > 1900)
                DateSigned.SetAsModified();
            if (strFormName != "")
                FormName.SetAsModified();
            if (nFormId > 0)
                FormId.SetAsModified();
        }

        void Fill()
        {
            //Load values into *visible, modifiable, non read only* HL7 fields
            PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            DateSigned = this.addField(new HL7Field(FIELDS.Datesigned, FIELDS_DESCRIPTION.Datesigned, dtDateSigned));
            FormName = this.addField(new HL7Field(FIELDS.FormName, FIELDS_DESCRIPTION.FormName, strFormName));
            FormId = this.addField(new HL7Field(FIELDS.FormId, FIELDS_DESCRIPTION.FormId, nFormId));
            SignedForm = this.addField(new HL7Field(FIELDS.SignedForm, FIELDS_DESCRIPTION.SignedForm, strSignedForm));
        }
   }
}
