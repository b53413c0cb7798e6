/*
 * Builds an HL7 segment for one provider. The constructor names the Providers table and ProviderId
 * key, stores the requested id, reads the row through the data access client and copies each
 * column into a typed backing value. Fill then wraps every value in an HL7Field registered through
 * addField and kept in the public member of the same name. One value, ExternalId_Npi_ProviderId,
 * is not a column but is derived from External_Id, Npi and the id. The order matters: the id is
 * set before that derivation, and the row is read before Fill, because each HL7Field is created
 * from the backing value at that moment.
 */
namespace JaltaLio.DataAccess.Database
{
    public class HL7ProvidersSegment : HL7Segment
    {
        /// <summary>
        /// Column names used to index the DataRow and passed as each HL7Field's name.
        /// ExternalId_Npi_ProviderId is only used as a field name, because the constructor never
        /// reads a column by it.
        /// </summary>
        private class FIELDS
        {
            static public string Provider = "Provider";
            static public string License = "License";
            static public string FirstName = "FirstName";
            static public string Middle = "Middle";
            static public string LastName = "LastName";
            static public string Email = "Email";
            static public string Upin = "Upin";
            static public string Address = "Address";
            static public string City = "City";
            static public string State = "State";
            static public string Zip = "Zip";
            static public string Zip4 = "Zip4";
            static public string Country = "Country";
            static public string Phone = "Phone";
            static public string Fax = "Fax";
            static public string UserId = "UserId";
            static public string Npi = "Npi";
            static public string CellPhone = "CellPhone";
            static public string HomePhone = "HomePhone";
            static public string AltWorkPhone = "AltWorkPhone";
            static public string TaxId = "TaxId";
            static public string MainSpecialtyId = "MainSpecialtyId";
            static public string CountryId = "CountryId";
            static public string ProviderCredentialId = "ProviderCredentialId";
            static public string HL7OutgoingFolder = "HL7OutgoingFolder";
            static public string HL7IncomingFolder = "HL7IncomingFolder";
            static public string HL7OutgoingFolderDefault = "HL7OutgoingFolderDefault";
            static public string HL7IncomingFolderDefault = "HL7IncomingFolderDefault";
            static public string External_Id = "External_Id";
            static public string ExternalId_Npi_ProviderId = "ExternalId_Npi_ProviderId";
        }

        /// <summary>
        /// Readable labels passed as each HL7Field's second argument. Most add spaces to the column
        /// name, Zip4 becomes Expanded Zip, and External_Id and ExternalId_Npi_ProviderId stay
        /// unchanged.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            static public string Provider = "Provider";
            static public string License = "License";
            static public string FirstName = "First Name";
            static public string Middle = "Middle";
            static public string LastName = "Last Name";
            static public string Email = "Email";
            static public string Upin = "Upin";
            static public string Address = "Address";
            static public string City = "City";
            static public string State = "State";
            static public string Zip = "Zip";
            static public string Zip4 = "Expanded Zip";
            static public string Country = "Country";
            static public string Phone = "Phone";
            static public string Fax = "Fax";
            static public string UserId = "User Id";
            static public string Npi = "Npi";
            static public string CellPhone = "Cell Phone";
            static public string HomePhone = "Home Phone";
            static public string AltWorkPhone = "Alt Work Phone";
            static public string TaxId = "Tax Id";
            static public string MainSpecialtyId = "Main Specialty Id";
            static public string CountryId = "Country Id";
            static public string ProviderCredentialId = "Provider Credential Id";
            static public string HL7OutgoingFolder = "HL7 Outgoing Folder";
            static public string HL7IncomingFolder = "HL7 Incoming Folder";
            static public string HL7OutgoingFolderDefault = "HL7 Outgoing Folder Default";
            static public string HL7IncomingFolderDefault = "HL7 Incoming Folder Default";
            static public string External_Id = "External_Id";
            static public string ExternalId_Npi_ProviderId = "ExternalId_Npi_ProviderId";
        }

        /// <summary>
        /// Public handles to the registered fields, which stay null until Fill runs at the end of
        /// the constructor.
        /// </summary>
        public HL7Field Provider;
        public HL7Field License;
        public HL7Field FirstName;
        public HL7Field Middle;
        public HL7Field LastName;
        public HL7Field Email;
        public HL7Field Upin;
        public HL7Field Address;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field Country;
        public HL7Field Phone;
        public HL7Field Fax;
        public HL7Field UserId;
        public HL7Field Npi;
        public HL7Field CellPhone;
        public HL7Field HomePhone;
        public HL7Field AltWorkPhone;
        public HL7Field TaxId;
        public HL7Field MainSpecialtyId;
        public HL7Field CountryId;
        public HL7Field ProviderCredentialId;
        public HL7Field HL7OutgoingFolder;
        public HL7Field HL7IncomingFolder;
        public HL7Field HL7OutgoingFolderDefault;
        public HL7Field HL7IncomingFolderDefault;
        public HL7Field External_Id;
        public HL7Field ExternalId_Npi_ProviderId;

        /// <summary>
        /// Sets the base class's table and key column.
        /// </summary>
        private void Initialize()
        {
            table = "Providers";
            idField = "ProviderId";
        }

        /// <summary>
        /// Defaults that remain when no row is found: 0 for ids, false for the flags and empty
        /// strings for text.
        /// </summary>
        int nUserId = 0;
        int nMainSpecialtyId = 0;
        int nCountryId = 0;
        int nProviderCredentialId = 0;

        bool bHL7OutgoingFolderDefault = false;
        bool bHL7IncomingFolderDefault = false;

        string strProvider = string.Empty;
        string strLicense = string.Empty;
        string strFirstName = string.Empty;
        string strMiddle = string.Empty;
        string strLastName = string.Empty;
        string strEmail = string.Empty;
        string strUpin = string.Empty;
        string strAddress = string.Empty;
        string strCity = string.Empty;
        string strState = string.Empty;
        string strZip = string.Empty;
        string strZip4 = string.Empty;
        string strCountry = string.Empty;
        string strPhone = string.Empty;
        string strFax = string.Empty;
        string strNpi = string.Empty;
        string strCellPhone = string.Empty;
        string strHomePhone = string.Empty;
        string strAltWorkPhone = string.Empty;
        string strTaxId = string.Empty;
        string strHL7OutgoingFolder = string.Empty;
        string strHL7IncomingFolder = string.Empty;
        string strExternal_Id = string.Empty;
        string strExternalId_Npi_ProviderId = string.Empty;

        public HL7ProvidersSegment(int providerId, JaltaLio.DataAccess.Database.DataAccessClient dataAccessClient)
            : base( dataAccessClient)
        {
            // Initialize runs first, so the table and key column are set even when the row is
            // missing.
            Initialize();

            // The id is set before the lookup because the ExternalId_Npi_ProviderId fallback below
            // reads it.
            this.id = providerId;

            // _dataAccessClient is not declared in this class, so it is inherited from HL7Segment,
            // which receives it through the base constructor call.
            System.Data.DataRow dr = _dataAccessClient.Providers.GetById(providerId);

            // A null row leaves every backing value at its default and skips the fallback chain,
            // so ExternalId_Npi_ProviderId stays empty instead of falling back to the id.
            if (dr != null)
            {
                // Text columns go through Convert.ToString, which turns DBNull into an empty
                // string, so the Length checks below treat null columns as missing.
                strProvider = System.Convert.ToString(dr[FIELDS.Provider]);
                strLicense = System.Convert.ToString(dr[FIELDS.License]);
                strFirstName = System.Convert.ToString(dr[FIELDS.FirstName]);
                strMiddle = System.Convert.ToString(dr[FIELDS.Middle]);
                strLastName = System.Convert.ToString(dr[FIELDS.LastName]);
                strEmail = System.Convert.ToString(dr[FIELDS.Email]);
                strUpin = System.Convert.ToString(dr[FIELDS.Upin]);
                strAddress = System.Convert.ToString(dr[FIELDS.Address]);
                strCity = System.Convert.ToString(dr[FIELDS.City]);
                strState = System.Convert.ToString(dr[FIELDS.State]);
                strZip = System.Convert.ToString(dr[FIELDS.Zip]);
                strZip4 = System.Convert.ToString(dr[FIELDS.Zip4]);
                strCountry = System.Convert.ToString(dr[FIELDS.Country]);
                strPhone = System.Convert.ToString(dr[FIELDS.Phone]);
                strFax = System.Convert.ToString(dr[FIELDS.Fax]);
                // Integer columns use Convert.ToInt32, which throws on DBNull, so a null UserId,
                // MainSpecialtyId, CountryId or ProviderCredentialId ends construction with an
                // exception.
                nUserId = System.Convert.ToInt32(dr[FIELDS.UserId]);
                strNpi = System.Convert.ToString(dr[FIELDS.Npi]);
                strCellPhone = System.Convert.ToString(dr[FIELDS.CellPhone]);
                strHomePhone = System.Convert.ToString(dr[FIELDS.HomePhone]);
                strAltWorkPhone = System.Convert.ToString(dr[FIELDS.AltWorkPhone]);
                strTaxId = System.Convert.ToString(dr[FIELDS.TaxId]);
                nMainSpecialtyId = System.Convert.ToInt32(dr[FIELDS.MainSpecialtyId]);
                nCountryId = System.Convert.ToInt32(dr[FIELDS.CountryId]);
                nProviderCredentialId = System.Convert.ToInt32(dr[FIELDS.ProviderCredentialId]);
                strHL7OutgoingFolder = System.Convert.ToString(dr[FIELDS.HL7OutgoingFolder]);
                strHL7IncomingFolder = System.Convert.ToString(dr[FIELDS.HL7IncomingFolder]);
                // Convert.ToBoolean also throws on DBNull. A numeric column converts nonzero to
                // true, and a string column must read true or false.
                bHL7OutgoingFolderDefault = System.Convert.ToBoolean(dr[FIELDS.HL7OutgoingFolderDefault]);
                bHL7IncomingFolderDefault = System.Convert.ToBoolean(dr[FIELDS.HL7IncomingFolderDefault]);
                strExternal_Id = System.Convert.ToString(dr[FIELDS.External_Id]);
                // Picks the first non-empty value among External_Id, Npi and the provider id. For
                // example, an empty External_Id with Npi 1234567890 gives 1234567890, and both
                // empty with id 42 gives 42. Only a zero-length string counts as missing, so an
                // External_Id made of spaces is kept.
                strExternalId_Npi_ProviderId = strExternal_Id;
                if (strExternalId_Npi_ProviderId.Length == 0)
                {
                    strExternalId_Npi_ProviderId = strNpi;
                }
                if (strExternalId_Npi_ProviderId.Length == 0)
                {
                    // id.ToString() is never empty, so whenever a row was found this value ends up
                    // non-empty.
                    strExternalId_Npi_ProviderId = id.ToString();
                }
            }

            Fill();
        }

        /// <summary>
        /// Creates one HL7Field per entry in FIELDS from its name, label and current backing value,
        /// and stores what addField returns in the matching public member. The int and bool values
        /// are passed as they are, not converted to text here.
        /// </summary>
        private void Fill()
        {
            Provider = addField(new HL7Field(FIELDS.Provider, FIELDS_DESCRIPTION.Provider, strProvider));
            License = addField(new HL7Field(FIELDS.License, FIELDS_DESCRIPTION.License, strLicense));
            FirstName = addField(new HL7Field(FIELDS.FirstName, FIELDS_DESCRIPTION.FirstName, strFirstName));
            Middle = addField(new HL7Field(FIELDS.Middle, FIELDS_DESCRIPTION.Middle, strMiddle));
            LastName = addField(new HL7Field(FIELDS.LastName, FIELDS_DESCRIPTION.LastName, strLastName));
            Email = addField(new HL7Field(FIELDS.Email, FIELDS_DESCRIPTION.Email, strEmail));
            Upin = addField(new HL7Field(FIELDS.Upin, FIELDS_DESCRIPTION.Upin, strUpin));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            Phone = addField(new HL7Field(FIELDS.Phone, FIELDS_DESCRIPTION.Phone, strPhone));
            Fax = addField(new HL7Field(FIELDS.Fax, FIELDS_DESCRIPTION.Fax, strFax));
            UserId = addField(new HL7Field(FIELDS.UserId, FIELDS_DESCRIPTION.UserId, nUserId));
            Npi = addField(new HL7Field(FIELDS.Npi, FIELDS_DESCRIPTION.Npi, strNpi));
            CellPhone = addField(new HL7Field(FIELDS.CellPhone, FIELDS_DESCRIPTION.CellPhone, strCellPhone));
            HomePhone = addField(new HL7Field(FIELDS.HomePhone, FIELDS_DESCRIPTION.HomePhone, strHomePhone));
            AltWorkPhone = addField(new HL7Field(FIELDS.AltWorkPhone, FIELDS_DESCRIPTION.AltWorkPhone, strAltWorkPhone));
            TaxId = addField(new HL7Field(FIELDS.TaxId, FIELDS_DESCRIPTION.TaxId, strTaxId));
            MainSpecialtyId = addField(new HL7Field(FIELDS.MainSpecialtyId, FIELDS_DESCRIPTION.MainSpecialtyId, nMainSpecialtyId));
            CountryId = addField(new HL7Field(FIELDS.CountryId, FIELDS_DESCRIPTION.CountryId, nCountryId));
            // Uses the same column name that the ProviderCredentials segment uses as its key. Here
            // it is read as an integer, with 0 when the row is missing.
            ProviderCredentialId = addField(new HL7Field(FIELDS.ProviderCredentialId, FIELDS_DESCRIPTION.ProviderCredentialId, nProviderCredentialId));
            HL7OutgoingFolder = addField(new HL7Field(FIELDS.HL7OutgoingFolder, FIELDS_DESCRIPTION.HL7OutgoingFolder, strHL7OutgoingFolder));
            HL7IncomingFolder = addField(new HL7Field(FIELDS.HL7IncomingFolder, FIELDS_DESCRIPTION.HL7IncomingFolder, strHL7IncomingFolder));
            // The two folder-default flags are stored as bools, whether or not the matching folder
            // paths are empty.
            HL7OutgoingFolderDefault = addField(new HL7Field(FIELDS.HL7OutgoingFolderDefault, FIELDS_DESCRIPTION.HL7OutgoingFolderDefault, bHL7OutgoingFolderDefault));
            HL7IncomingFolderDefault = addField(new HL7Field(FIELDS.HL7IncomingFolderDefault, FIELDS_DESCRIPTION.HL7IncomingFolderDefault, bHL7IncomingFolderDefault));
            External_Id = addField(new HL7Field(FIELDS.External_Id, FIELDS_DESCRIPTION.External_Id, strExternal_Id));
            // Built last from the derived value, not from a column, so a segment whose row was
            // missing gets an empty string here.
            ExternalId_Npi_ProviderId = addField(new HL7Field(FIELDS.ExternalId_Npi_ProviderId, FIELDS_DESCRIPTION.ExternalId_Npi_ProviderId, strExternalId_Npi_ProviderId));
        }

        /// <summary>
        /// Adds nothing of its own and only forwards to HL7Segment.Save.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }
    }
}
