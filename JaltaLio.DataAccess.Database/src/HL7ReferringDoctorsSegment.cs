/*
 * Loads one referring-doctor row by id through the data access client and exposes its columns as
 * HL7Field objects on an HL7Segment. The constructor sets the base table and key names, copies
 * each column of the row into a private backing value, and derives a combined identifier and its
 * type. Fill then wraps every backing value in an HL7Field registered with addField. Fill must
 * come last because each field is built from the backing value as it stands at that moment. Saving
 * is left entirely to the base class.
 */
using System;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// A referring-doctor segment whose public HL7Field members are assigned only in Fill, so they
    /// stay null until the constructor has finished.
    /// </summary>
    public class HL7ReferringDoctorsSegment : HL7Segment
    {
        //HL7 fields
        public HL7Field Name;
        public HL7Field Email;
        public HL7Field Upin;
        public HL7Field Address;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Country;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field Phone;
        public HL7Field Fax;
        public HL7Field FirstName;
        public HL7Field Middle;
        public HL7Field LastName;
        public HL7Field Npi;
        public HL7Field CellPhone;
        public HL7Field HomePhone;
        public HL7Field AltWorkPhone;
        public HL7Field MainProviderSpecialtyId;
        public HL7Field External_Id;
        public HL7Field Npi_ExternalId_Id;
        public HL7Field IdType;


        //Fields
        string strName = string.Empty;
        string strEmail = string.Empty;
        string strUpin = string.Empty;
        string strAddress = string.Empty;
        string strCity = string.Empty;
        string strState = string.Empty;
        string strCountry = string.Empty;
        string strZip = string.Empty;
        string strZip4 = string.Empty;
        string strPhone = string.Empty;
        string strFax = string.Empty;
        string strFirstName = string.Empty;
        string strMiddle = string.Empty;
        string strLastName = string.Empty;
        string strNpi = string.Empty;
        string strCellPhone = string.Empty;
        string strHomePhone = string.Empty;
        string strAltWorkPhone = string.Empty;
        /// <summary>
        /// Stays zero when no row is found, just as the string backing values stay empty in that
        /// case.
        /// </summary>
        int nMainProviderSpecialtyId;
        string strExternal_Id = string.Empty;
        string strNpi_ExternalId_Id = string.Empty;
        string strIdType = string.Empty;


        /// <summary>
        /// Reads the row for referringDoctorId and builds the fields. When GetById returns null, no
        /// column is read and every backing value keeps its default. Fill still registers all
        /// fields, so the segment exists with empty strings and a zero specialty id.
        /// </summary>
        public HL7ReferringDoctorsSegment(int referringDoctorId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            // Initialize runs before any reading so the base table and key names are in place. The
            // id is set before the lookup because the identifier fallback below uses it.
            Initialize();
            id = referringDoctorId;

            DataRow item = _dataAccessClient.ReferringDoctors.GetById(referringDoctorId);

            if (item != null)
            {
                strName = Convert.ToString(item[FIELDS.Name]);
                strEmail = Convert.ToString(item[FIELDS.Email]);
                strUpin = Convert.ToString(item[FIELDS.Upin]);
                strAddress = Convert.ToString(item[FIELDS.Address]);
                strCity = Convert.ToString(item[FIELDS.City]);
                strState = Convert.ToString(item[FIELDS.State]);
                strCountry = Convert.ToString(item[FIELDS.Country]);
                strZip = Convert.ToString(item[FIELDS.Zip]);
                strZip4 = Convert.ToString(item[FIELDS.Zip4]);
                strPhone = Convert.ToString(item[FIELDS.Phone]);
                strFax = Convert.ToString(item[FIELDS.Fax]);
                strFirstName = Convert.ToString(item[FIELDS.FirstName]);
                strMiddle = Convert.ToString(item[FIELDS.Middle]);
                strLastName = Convert.ToString(item[FIELDS.LastName]);
                strNpi = Convert.ToString(item[FIELDS.Npi]);
                strCellPhone = Convert.ToString(item[FIELDS.CellPhone]);
                strHomePhone = Convert.ToString(item[FIELDS.HomePhone]);
                strAltWorkPhone = Convert.ToString(item[FIELDS.AltWorkPhone]);
                // A DBNull MainProviderSpecialtyId keeps the default of zero. The string columns
                // read as empty strings instead.
                nMainProviderSpecialtyId = item.IsNull(FIELDS.MainProviderSpecialtyId) ? 0 : Convert.ToInt32(item[FIELDS.MainProviderSpecialtyId]);
                strExternal_Id = Convert.ToString(item[FIELDS.External_Id]);
                // The derived identifier prefers Npi, then External_Id, then the record id. Only
                // the Npi branch sets IdType; the other two branches leave it empty.
                strIdType = "";
                // For example, Npi 1234567890 gives Npi_ExternalId_Id 1234567890 with IdType NPI.
                // An empty Npi with External_Id AB12 gives AB12 and no IdType. Both empty for
                // referring doctor 42 gives 42.
                if (strNpi.Length > 0)
                {
                    strNpi_ExternalId_Id = strNpi;
                    strIdType = "NPI";
                }
                else if (strExternal_Id.Length > 0)
                {
                    strNpi_ExternalId_Id = strExternal_Id;
                }
                else
                {
                    // Uses the id passed to the constructor, not a column of the row.
                    strNpi_ExternalId_Id = id.ToString();
                }
            }
            // Runs whether or not the row was found.
            Fill();
        }

        /// <summary>
        /// Names the table and key column held by the base class for this segment.
        /// </summary>
        private void Initialize()
        {
            table = "ReferringDoctors";
            idField = "ReferringDoctorId";
        }

        /// <summary>
        /// Each addField result is kept in the matching public member. Each HL7Field receives the
        /// backing value as it stands now, so assigning a new value to a backing field afterwards
        /// does not change the fields already built.
        /// </summary>
        void Fill()
        {
            Name = addField(new HL7Field(FIELDS.Name, FIELDS_DESCRIPTION.Name, strName));
            Email = addField(new HL7Field(FIELDS.Email, FIELDS_DESCRIPTION.Email, strEmail));
            Upin = addField(new HL7Field(FIELDS.Upin, FIELDS_DESCRIPTION.Upin, strUpin));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            Phone = addField(new HL7Field(FIELDS.Phone, FIELDS_DESCRIPTION.Phone, strPhone));
            Fax = addField(new HL7Field(FIELDS.Fax, FIELDS_DESCRIPTION.Fax, strFax));
            FirstName = addField(new HL7Field(FIELDS.FirstName, FIELDS_DESCRIPTION.FirstName, strFirstName));
            Middle = addField(new HL7Field(FIELDS.Middle, FIELDS_DESCRIPTION.Middle, strMiddle));
            LastName = addField(new HL7Field(FIELDS.LastName, FIELDS_DESCRIPTION.LastName, strLastName));
            Npi = addField(new HL7Field(FIELDS.Npi, FIELDS_DESCRIPTION.Npi, strNpi));
            CellPhone = addField(new HL7Field(FIELDS.CellPhone, FIELDS_DESCRIPTION.CellPhone, strCellPhone));
            HomePhone = addField(new HL7Field(FIELDS.HomePhone, FIELDS_DESCRIPTION.HomePhone, strHomePhone));
            AltWorkPhone = addField(new HL7Field(FIELDS.AltWorkPhone, FIELDS_DESCRIPTION.AltWorkPhone, strAltWorkPhone));
            // The only field here that is built from an integer rather than a string.
            MainProviderSpecialtyId = addField(new HL7Field(FIELDS.MainProviderSpecialtyId, FIELDS_DESCRIPTION.MainProviderSpecialtyId, nMainProviderSpecialtyId));
            External_Id = addField(new HL7Field(FIELDS.External_Id, FIELDS_DESCRIPTION.External_Id, strExternal_Id));
            Npi_ExternalId_Id = addField(new HL7Field(FIELDS.Npi_ExternalId_Id, FIELDS_DESCRIPTION.Npi_ExternalId_Id, strNpi_ExternalId_Id));
            IdType = addField(new HL7Field(FIELDS.IdType, FIELDS_DESCRIPTION.IdType, strIdType));
        }

        /// <summary>
        /// Adds nothing to the base save.
        /// </summary>
        public override void Save()
        {
            base.Save();

        }

        /// <summary>
        /// Holds the column names used both to index the DataRow in the constructor and as the
        /// field names passed to HL7Field. The DataRow lookups depend on these matching the
        /// database columns.
        /// </summary>
        private class FIELDS
        {
            public static string Name = "Name";
            public static string Email = "Email";
            public static string Upin = "Upin";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string FirstName = "FirstName";
            public static string Middle = "Middle";
            public static string LastName = "LastName";
            public static string Npi = "Npi";
            public static string CellPhone = "CellPhone";
            public static string HomePhone = "HomePhone";
            public static string AltWorkPhone = "AltWorkPhone";
            public static string MainProviderSpecialtyId = "MainProviderSpecialtyId";
            public static string External_Id = "External_Id";
            /// <summary>
            /// Npi_ExternalId_Id and IdType are never read from the row; they are only derived in
            /// the constructor.
            /// </summary>
            public static string Npi_ExternalId_Id = "Npi_ExternalId_Id";
            public static string IdType = "IdType";
        }

        /// <summary>
        /// Human-readable labels passed as the second HL7Field argument. Several differ from the
        /// column names, such as Expanded Zip for Zip4.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string Name = "Name";
            public static string Email = "Email";
            public static string Upin = "Upin";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Expanded Zip";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string FirstName = "First Name";
            public static string Middle = "Middle Name";
            public static string LastName = "Last Name";
            public static string Npi = "Npi";
            public static string CellPhone = "Cell Phone";
            public static string HomePhone = "HomeP hone";
            public static string AltWorkPhone = "Alt Work Phone";
            public static string MainProviderSpecialtyId = "Main Provider Specialty Id";
            public static string External_Id = "External_Id";
            public static string Npi_ExternalId_Id = "Npi_ExternalId_Id";
            public static string IdType = "IdType";
        }
    }

}
