/*
 * Holds one patient race entry, stored in the PatientRaces table keyed by PatientRaceId. It is
 * built either from a database row or from the ZPR line at a given occurrence in an HL7 message.
 * Both constructors first call Initialize to set the table and id column, then set the backing
 * values, and finally call Fill to turn those values into HL7Field objects. Save passes straight
 * to the base class.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientRaceSegment : HL7Segment
    {
        /// <summary>
        /// Column names, used both as DataRow keys and as the names of the HL7Fields.
        /// </summary>
        private class FIELDS
        {
            public static string PatientRaceId = "PatientRaceId";
            public static string PatientId = "PatientId";
            public static string RaceId = "RaceId";
            public static string RaceValue = "RaceValue";
            public static string Description = "Description";
        }
        /// <summary>
        /// Readable labels paired with each column name in Fill.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string PatientRaceId = "Patient Race Id";
            public static string PatientId = "Patient Id";
            public static string RaceId = "Race Id";
            public static string RaceValue = "Race Value";
            public static string Description = "Race";
        }

        public HL7Field PatientRaceId;
        public HL7Field PatientId;
        public HL7Field RaceId;
        public HL7Field RaceValue;
        public HL7Field Description;

        /// <summary>
        /// Backing values read by Fill, so they must be set before Fill runs.
        /// </summary>
        int nPatientRaceId;
        int nPatientId;
        int nRaceId;


        /// <summary>
        /// Sets the table and id column on the base class; both constructors call it first.
        /// </summary>
        void Initialize()
        {
            this.table = "PatientRaces";
            this.idField = "PatientRaceId";
        }
        string strRaceValue = "";
        string strDescription = "";

        public HL7PatientRaceSegment(int patientId, DataRow dataRow, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();

            // With a null row all values stay at 0 or empty and id is not set, but Fill still
            // builds every field.
            if (dataRow != null)
            {
                nPatientRaceId = System.Convert.ToInt32(dataRow[HL7PatientRaceSegment.FIELDS.PatientRaceId]);
                nPatientId = System.Convert.ToInt32(dataRow[HL7PatientRaceSegment.FIELDS.PatientId]);
                nRaceId = System.Convert.ToInt32(dataRow[HL7PatientRaceSegment.FIELDS.RaceId]);
                strRaceValue = dataRow[HL7PatientRaceSegment.FIELDS.RaceValue].ToString().Trim();
                strDescription = dataRow[HL7PatientRaceSegment.FIELDS.Description].ToString().Trim();

                // Gives the base class the row's key, so Save is tied to this existing record.
                this.id = this.nPatientRaceId;
            }

            Fill();
        }

        public HL7PatientRaceSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();



            // leer de message:
            setHL7MessageLines(messageText);
            // The patient id comes from the caller, not from the message.
            this.nPatientId = nPatientId;
            // Race value and description are components 0 and 1 of field 2 on the ZPR line at this
            // occurrence.
            strRaceValue = getHL7Field("ZPR", 2, 0, ocurrence);
            strDescription = getHL7Field("ZPR", 2, 1, ocurrence);

            // buscar id de la raza
            if (strDescription.Trim().Length > 0)
            {
                // The race id is looked up only for a nonblank description; otherwise nRaceId
                // stays 0.
                nRaceId = _dataAccessClient.Races.GetIdByDescriptionAndRaceValue(strDescription, strRaceValue);
            }

            // nPatientRaceId is never set in this constructor, so a segment built from a message
            // always has id 0.
            this.id = this.nPatientRaceId;

            Fill();
        }

        private void Fill()
        {
            // Field order follows these calls, and the public fields keep references to the same
            // objects added to the segment.
            PatientRaceId = addField(new HL7Field(HL7PatientRaceSegment.FIELDS.PatientRaceId, HL7PatientRaceSegment.FIELDS_DESCRIPTION.PatientRaceId, nPatientRaceId, true));
            PatientId = addField(new HL7Field(HL7PatientRaceSegment.FIELDS.PatientId, HL7PatientRaceSegment.FIELDS_DESCRIPTION.PatientId, nPatientId));
            RaceId = addField(new HL7Field(HL7PatientRaceSegment.FIELDS.RaceId, HL7PatientRaceSegment.FIELDS_DESCRIPTION.RaceId, nRaceId));
            RaceValue = addField(new HL7Field(HL7PatientRaceSegment.FIELDS.RaceValue, HL7PatientRaceSegment.FIELDS_DESCRIPTION.RaceValue, strRaceValue, true));
            Description = addField(new HL7Field(HL7PatientRaceSegment.FIELDS.Description, HL7PatientRaceSegment.FIELDS_DESCRIPTION.Description, strDescription, true));

        }

        public override void Save()
        {
            base.Save();

        }
    }
}
