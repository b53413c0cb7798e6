/*
 * Loads one ProviderCredentials row by id through the data access client and exposes its id,
 * initials and description as named HL7Field members of an HL7Segment. The constructor sets the
 * base table and key column, reads the row, and then builds the fields from the values it read.
 */
namespace JaltaLio.DataAccess.Database
{
    public class HL7ProviderCredentialSegment : HL7Segment
    {
        private class FIELDS
        {
            static public string ProviderCredentialId = "ProviderCredentialId";
            static public string Initials = "Initials";
            static public string Description = "Description";
        }

        private class FIELDS_DESCRIPTION
        {
            static public string ProviderCredentialId = "ProviderCredentialId";
            static public string Initials = "Initials";
            static public string Description = "Description";
        }

        public HL7Field ProviderCredentialId;
        public HL7Field Initials;
        public HL7Field Description;

        private void Initialize()
        {
            table = "ProviderCredentials";
            idField = "ProviderCredentialId";
        }

        private int nProviderCredentialId = 0;
        private string strInitials = string.Empty;
        private string strDescription = string.Empty;

        public HL7ProviderCredentialSegment(int nProviderCredentialId, JaltaLio.DataAccess.Database.DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();

            this.id = nProviderCredentialId;

            // When no row comes back, the three values keep their defaults of 0 and empty strings
            // and Fill still runs, so the segment always gets its three fields.
            System.Data.DataRow dr = _dataAccessClient.ProviderCredentials.GetById(nProviderCredentialId);

            if (dr != null)
            {
                // The constructor parameter has the same name as this field, so the this. prefix
                // is what stores the value read from the row instead of overwriting the argument.
                this.nProviderCredentialId = System.Convert.ToInt32(dr[FIELDS.ProviderCredentialId]);
                strInitials = System.Convert.ToString(dr[FIELDS.Initials]);
                strDescription = System.Convert.ToString(dr[FIELDS.Description]);
            }

            Fill();
        }

        private void Fill()
        {
            ProviderCredentialId = addField(new HL7Field(FIELDS.ProviderCredentialId, FIELDS_DESCRIPTION.ProviderCredentialId, nProviderCredentialId));
            Initials = addField(new HL7Field(FIELDS.Initials, FIELDS_DESCRIPTION.Initials, strInitials));
            Description = addField(new HL7Field(FIELDS.Description, FIELDS_DESCRIPTION.Description, strDescription));
        }

        public override void Save()
        {
            // Empty
        }
    }
}
