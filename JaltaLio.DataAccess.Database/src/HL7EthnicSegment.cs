/*
 * Builds an HL7 ethnicity segment for the Ethnics table with three description-and-code pairs: a
 * plain pair, a PelraTo pair limited to H, N or U, and a Compass pair. The description constructor
 * looks the ethnicity up by description and overwrites the Unknown defaults when a row is found.
 * It then derives the PelraTo pair from the plain code and calls Fill, which turns the string
 * fields into HL7Field objects. In each constructor Initialize runs first and Fill runs last,
 * because Fill reads the values as they stand at that moment.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class HL7EthnicSegment : HL7Segment
    {
        /// <summary>
        /// Field keys; Description and EthnicValue are also the row columns read in the description
        /// constructor.
        /// </summary>
        private class FIELDS
        {
            public static string Description = "Description";
            public static string EthnicValue = "EthnicValue";
            public static string DescriptionPelraTo = "DescriptionPelraTo";
            public static string EthnicValuePelraTo = "EthnicValuePelraTo";
            public static string DescriptionCompass = "DescriptionCompass";
            public static string EthnicValueCompass = "EthnicValueCompass";
        }
        public HL7Field Description;
        public HL7Field EthnicValue;
        public HL7Field DescriptionPelraTo;
        public HL7Field EthnicValuePelraTo;
        public HL7Field DescriptionCompass;
        public HL7Field EthnicValueCompass;

        /// <summary>
        /// Display labels passed to each HL7Field along with its key.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string Description = "Ethnic Description";
            public static string EthnicValue = "Ethnic Value";
            public static string DescriptionPelraTo = "Description PelraTo";
            public static string EthnicValuePelraTo = "Ethnic Value PelraTo";
            public static string DescriptionCompass = "DescriptionCompass";
            public static string EthnicValueCompass = "EthnicValueCompass";
        }


        /// <summary>
        /// Points the base segment at the Ethnics table and its EthnicId key column; both
        /// constructors call this before anything else.
        /// </summary>
        void Initialize()
        {
            table = "Ethnics";
            idField = "EthnicId";
        }

        /// <summary>
        /// Defaults that stay in place when no ethnicity row matches, so Fill publishes them
        /// unchanged in that case.
        /// </summary>
        string strDescription = "Unknown";
        string strEthnicValue = "U";
        string strDescriptionPelraTo = "Unknown";
        string strEthnicValuePelraTo = "U";
        string strDescriptionCompass = "Unknown";
        string strEthnicValueCompass = "Unknown";


        public HL7EthnicSegment(string description, DataAccessClient dataAccessClient) : base( dataAccessClient)
        {
            Initialize();

            // The segment id stays 0; only the Ethnics lookup below fills in the values.
            id = 0;

            {
                DataRow ethnicRow = _dataAccessClient.Ethnics.GetByDescription( description);
                if (ethnicRow != null)
                {
                    strDescription = Convert.ToString(ethnicRow[FIELDS.Description]);
                    strEthnicValue = Convert.ToString(ethnicRow[FIELDS.EthnicValue]);
                    // The Compass description comes from the same Description column as the plain
                    // one; only the Compass code has its own column, CompassCode.
                    strDescriptionCompass = Convert.ToString(ethnicRow["Description"]);
                    strEthnicValueCompass = Convert.ToString(ethnicRow["CompassCode"]);
                    // The PelraTo pair accepts only H or N; any other stored value, including an
                    // empty one, maps to Unknown / "U".
                    switch (strEthnicValue)
                    {
                        case "H":
                            strDescriptionPelraTo = "Hispanic or Latino";
                            strEthnicValuePelraTo = "H";
                            break;
                        case "N":
                            strDescriptionPelraTo = "Not Hispanic or Latino";
                            strEthnicValuePelraTo = "N";
                            break;
                        default:
                            strDescriptionPelraTo = "Unknown";
                            strEthnicValuePelraTo = "U";
                            break;
                    }
                }
            }

            // Runs after the lookup and the PelraTo mapping because each HL7Field gets its string
            // at construction, so later reassignments of the str fields would not reach it.
            Fill();
        }


        public HL7EthnicSegment(string messageText, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();

            setHL7MessageLines(messageText);


            Fill();
        }

        /// <summary>
        /// Creates the six fields from the current str values and registers each one through
        /// addField, keeping the returned object in the matching public field.
        /// </summary>
        private void Fill()
        {
            Description = addField(new HL7Field(FIELDS.Description, FIELDS_DESCRIPTION.Description, strDescription));

            EthnicValue = addField(new HL7Field(FIELDS.EthnicValue, FIELDS_DESCRIPTION.EthnicValue, strEthnicValue));


            DescriptionPelraTo = addField(new HL7Field(FIELDS.DescriptionPelraTo, FIELDS_DESCRIPTION.DescriptionPelraTo, strDescriptionPelraTo, true));

            EthnicValuePelraTo = addField(new HL7Field(FIELDS.EthnicValuePelraTo, FIELDS_DESCRIPTION.EthnicValuePelraTo, strEthnicValuePelraTo, true));

            DescriptionCompass = addField(new HL7Field(FIELDS.DescriptionCompass, FIELDS_DESCRIPTION.DescriptionCompass, strDescriptionCompass, true));

            EthnicValueCompass = addField(new HL7Field(FIELDS.EthnicValueCompass, FIELDS_DESCRIPTION.EthnicValueCompass, strEthnicValueCompass, true));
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
