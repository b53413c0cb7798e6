using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Other-provider link bound to the clinicalotherproviders table, keyed by CotherProviderId.
    /// </summary>
    public class HL7ClinicalOtherProviderSegment : HL7Segment
    {
        //Define each fieldname as a constant for easy reference
        private class FIELDS
        {
            public static string PatientId = "PatientId";
            public static string ReferringDoctorId = "ReferringDoctorId";
        }

        //Define each field descriptionname as a constant for easy reference
        private class FIELDS_DESCRIPTION
        {
            public static string PatientId = "PatientId";
            public static string ReferringDoctorId = "ReferringDoctorId";
        }

        //Fields definition with a *sensible default value*
        private int nPatientId = 0;
        private int nReferringDoctorId = 0;

        //Public strongly typed fields
        public HL7Field PatientId;
        public HL7Field ReferringDoctorId;

        void Initialize()
        {
            //Info object set up
            table = "clinicalotherproviders";
            idField = "CotherProviderId";
        }

        //Create an other provider HL7 segment from a clinical other provider record in the database
        public HL7ClinicalOtherProviderSegment(int nCotherProviderId, DataAccessClient dataAccessClient)
            : base (dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //If we have a database row at hand...
            DataRow drClinicalOtherProvider = _dataAccessClient.ClinicalOtherProviders.GetById(nCotherProviderId);
            // If no row is found, PatientId and ReferringDoctorId stay 0 and id is left unset.
            if (null != drClinicalOtherProvider)
            {
                //Fill its values with those obtained by querying a clinical other provider
                nPatientId = Convert.ToInt32(drClinicalOtherProvider["PatientId"]);
                nReferringDoctorId = Convert.ToInt32(drClinicalOtherProvider["ReferringDoctorId"]);
                this.id = nCotherProviderId;
            }

            //Pump values into public member instances
            Fill();
        }

        //Create an other provider HL7 segment from a hl7 message
        public HL7ClinicalOtherProviderSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient)
            : base (dataAccessClient)
        {
            //Setup this object info
            Initialize();

            //Load an internal messageLines array from hl7 segment data
            setHL7MessageLines(messageText);

            //Bind this segment to the given patient
            nPatientId = patientId;

            //Pump values into public member instances
            Fill();

            // Only PatientId is flagged as modified. ReferringDoctorId is left as it was.
            PatientId.SetAsModified();
        }

        void Fill()
        {
            //Load values into *visible, modifiable, non read only* HL7 fields
            PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, nPatientId));
            ReferringDoctorId = this.addField(new HL7Field(FIELDS.ReferringDoctorId, FIELDS_DESCRIPTION.ReferringDoctorId, nReferringDoctorId));
        }

        //Wrapper for the actual database Save call
        public override void Save()
        {
            //Call the base Save method
            base.Save();
        }
    }
}
