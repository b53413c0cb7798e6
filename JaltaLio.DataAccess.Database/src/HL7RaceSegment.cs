/*
 * Builds an HL7 race segment for the Races table with three description-and-code pairs: plain,
 * PelraTo and Compass. The patient-id constructor reads that patient's race row and replaces the
 * defaults when a row exists. It then calls Fill to wrap the values in HL7Field objects. The
 * message constructor loads the message lines and calls Fill. Initialize runs first in both
 * constructors and Fill runs last.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7RaceSegment : HL7Segment
    {
        /// <summary>
        /// Field keys used when each HL7Field is created in Fill.
        /// </summary>
        private class FIELDS
        {
            public static string Description = "Description";
            public static string RaceValue = "RaceValue";
            public static string DescriptionPelraTo = "DescriptionPelraTo";
            public static string RaceValuePelraTo = "RaceValuePelraTo";
            public static string DescriptionCompass = "DescriptionCompass";
            public static string RaceValueCompass = "RaceValueCompass";
        }
        public HL7Field Description;
        public HL7Field RaceValue;
        public HL7Field DescriptionPelraTo;
        public HL7Field RaceValuePelraTo;
        public HL7Field DescriptionCompass;
        public HL7Field RaceValueCompass;

        /// <summary>
        /// Display labels paired with the keys in Fill.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string Description = "Race Description";
            public static string RaceValue = "Race Value";
            public static string DescriptionPelraTo = "Description PelraTo";
            public static string RaceValuePelraTo = "RaceValue PelraTo";
            public static string DescriptionCompass = "Description Compass";
            public static string RaceValueCompass = "RaceValue Compass";
        }


        /// <summary>
        /// Points the base segment at the Races table keyed by RaceId; both constructors call it
        /// before anything else.
        /// </summary>
        void Initialize()
        {
            table = "Races";
            idField = "RaceId";
        }

        /// <summary>
        /// Defaults kept when the patient has no race row; the PelraTo pair starts equal to the
        /// plain pair.
        /// </summary>
        string strDescription = "Other Race";
        string strRaceValue = "2131-1";
        string strDescriptionPelraTo = "Other";
        string strRaceValuePelraTo = "2131-1";
        string strDescriptionCompass = "Unknown";
        string strRaceValueCompass = "U";


        public HL7RaceSegment(int nPatientId, JaltaLio.DataAccess.Database.DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();

            // id stays 0 here; nPatientId only selects the race row and is not the segment id.
            id = 0;

            // A null row leaves all six values at their defaults.
            DataRow raceRow = _dataAccessClient.PatientRaces.GetByPatientId( nPatientId);
            if (raceRow != null)
            {
                strDescription = Convert.ToString(raceRow["Description"]);
                strRaceValue = Convert.ToString(raceRow["RaceValue"]);
                // The PelraTo pair reuses the plain description and race value; only the Compass
                // code comes from its own column.
                strDescriptionPelraTo = Convert.ToString(raceRow["Description"]);
                strRaceValuePelraTo = Convert.ToString(raceRow["RaceValue"]);
                // The Compass description reuses the Description column, while its code comes from
                // CompassCode.
                strDescriptionCompass = Convert.ToString(raceRow["Description"]);
                strRaceValueCompass = Convert.ToString(raceRow["CompassCode"]);
            }

            // Runs after the lookup because each HL7Field takes its value when it is created.
            Fill();
        }


        public HL7RaceSegment(string messageText, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();

            setHL7MessageLines(messageText);


            Fill();
        }

        /// <summary>
        /// Creates the six fields from the current str values and keeps each object returned by
        /// addField in its public field.
        /// </summary>
        private void Fill()
        {
            Description = addField(new HL7Field(FIELDS.Description, FIELDS_DESCRIPTION.Description, strDescription));

            RaceValue = addField(new HL7Field(FIELDS.RaceValue, FIELDS_DESCRIPTION.RaceValue, strRaceValue));


             DescriptionPelraTo = addField(new HL7Field(FIELDS.DescriptionPelraTo, FIELDS_DESCRIPTION.DescriptionPelraTo, strDescriptionPelraTo, true));

             RaceValuePelraTo = addField(new HL7Field(FIELDS.RaceValuePelraTo, FIELDS_DESCRIPTION.RaceValuePelraTo, strRaceValuePelraTo, true));

            DescriptionCompass = addField(new HL7Field(FIELDS.DescriptionCompass, FIELDS_DESCRIPTION.DescriptionCompass, strDescriptionCompass, true));

            RaceValueCompass = addField(new HL7Field(FIELDS.RaceValueCompass, FIELDS_DESCRIPTION.RaceValueCompass, strRaceValueCompass, true));
        }

        /// <summary>
        /// Adds nothing to the base save.
        /// </summary>
        public override void Save()
        {

            base.Save();
        }
    }
}
