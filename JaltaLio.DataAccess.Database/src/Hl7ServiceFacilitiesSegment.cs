/*
 * Builds a service-facility segment either from one row loaded by id or from HL7 message text, and
 * exposes the values as HL7Field objects on an HL7Segment. Both constructors call Initialize first
 * to set the base table and key names, and both end with Fill, which wraps each backing value in
 * an HL7Field registered with addField. The id constructor copies the row's columns into private
 * backing values and derives a combined external identifier. The message constructor hands the
 * text to setHL7MessageLines and leaves the backing values at their defaults. Saving is left to
 * the base class.
 */
using System;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class Hl7ServiceFacilitiesSegment : HL7Segment
    {

        //HL7 fields
        public HL7Field ServiceFacilityId;
        public HL7Field Name;
        public HL7Field Address;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Country;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field Phone;
        public HL7Field Fax;
        public HL7Field NpiNumber;
        public HL7Field TaxId;
        public HL7Field EnsAccountId;
        public HL7Field PlaceOfServiceId;
        public HL7Field External_Id;
        public HL7Field ExternalId_ServiceFacilityId;


        //Fields
        int nServiceFacilityId;
        string strName = string.Empty;
        string strAddress = string.Empty;
        string strCity = string.Empty;
        string strState = string.Empty;
        string strCountry = string.Empty;
        string strZip = string.Empty;
        string strZip4 = string.Empty;
        string strPhone = string.Empty;
        string strFax = string.Empty;
        string strNpiNumber = string.Empty;
        string strTaxId = string.Empty;
        int nEnsAccountId;
        int nPlaceOfServiceId;
        string strExternalId = string.Empty;
        string strExternalId_ServiceFacilityId = string.Empty;


        /// <summary>
        /// When GetById returns null, no column is read. Fill then registers every field with zero
        /// or empty values, including an empty ExternalId_ServiceFacilityId.
        /// </summary>
        public Hl7ServiceFacilitiesSegment(int serviceFacilityId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();
            id = serviceFacilityId;

            DataRow item = _dataAccessClient.ServiceFacilities.GetById(serviceFacilityId);

            if (item != null)
            {

                // The three integer columns are converted with no DBNull check, so they need
                // non-null values in the row; Convert.ToInt32 cannot convert DBNull.
                nServiceFacilityId = Convert.ToInt32(item[FIELDS.ServiceFacilityId]);
                strName = Convert.ToString(item[FIELDS.Name]);
                strAddress = Convert.ToString(item[FIELDS.Address]);
                strCity = Convert.ToString(item[FIELDS.City]);
                strState = Convert.ToString(item[FIELDS.State]);
                strCountry = Convert.ToString(item[FIELDS.Country]);
                strZip = Convert.ToString(item[FIELDS.Zip]);
                strZip4 = Convert.ToString(item[FIELDS.Zip4]);
                strPhone = Convert.ToString(item[FIELDS.Phone]);
                strFax = Convert.ToString(item[FIELDS.Fax]);
                strNpiNumber = Convert.ToString(item[FIELDS.NpiNumber]);
                strTaxId = Convert.ToString(item[FIELDS.TaxId]);
                nEnsAccountId = Convert.ToInt32(item[FIELDS.EnsAccountId]);
                nPlaceOfServiceId = Convert.ToInt32(item[FIELDS.PlaceOfServiceId]);
                strExternalId = Convert.ToString(item[FIELDS.External_Id]);
                // The combined identifier is External_Id when that is non-empty, otherwise the
                // ServiceFacilityId read from the row. For example, External_Id FAC-9 gives FAC-9,
                // while an empty External_Id on facility 17 gives 17. This segment has no IdType
                // field.
                strExternalId_ServiceFacilityId = strExternalId;
                if (strExternalId_ServiceFacilityId.Length == 0)
                {
                    // Takes the value from the row's column rather than from the constructor
                    // argument passed to GetById.
                    strExternalId_ServiceFacilityId = nServiceFacilityId.ToString();
                }
            }
            Fill();
        }

        /// <summary>
        /// Builds the segment from message text. This constructor never sets id and reads no row,
        /// so Fill sees only the default backing values.
        /// </summary>
        public Hl7ServiceFacilitiesSegment(string messageText, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();

            setHL7MessageLines(messageText);

            Fill();
        }

        /// <summary>
        /// The key column name is given in lower case here, unlike the ServiceFacilityId column
        /// name used when reading the row.
        /// </summary>
        private void Initialize()
        {
            table = "ServiceFacilities";
            idField = "servicefacilityid";
        }

        /// <summary>
        /// Each HL7Field takes the backing value at this moment, and the result of addField is kept
        /// in the matching public member. ServiceFacilityId, EnsAccountId and PlaceOfServiceId are
        /// built from integers; the rest are built from strings.
        /// </summary>
        void Fill()
        {
            ServiceFacilityId = addField(new HL7Field(FIELDS.ServiceFacilityId, FIELDS_DESCRIPTION.ServiceFacilityId, nServiceFacilityId));
            Name = addField(new HL7Field(FIELDS.Name, FIELDS_DESCRIPTION.Name, strName));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            Phone = addField(new HL7Field(FIELDS.Phone, FIELDS_DESCRIPTION.Phone, strPhone));
            Fax = addField(new HL7Field(FIELDS.Fax, FIELDS_DESCRIPTION.Fax, strFax));
            NpiNumber = addField(new HL7Field(FIELDS.NpiNumber, FIELDS_DESCRIPTION.NpiNumber, strNpiNumber));
            TaxId = addField(new HL7Field(FIELDS.TaxId, FIELDS_DESCRIPTION.TaxId, strTaxId));
            EnsAccountId = addField(new HL7Field(FIELDS.EnsAccountId, FIELDS_DESCRIPTION.EnsAccountId, nEnsAccountId));
            PlaceOfServiceId = addField(new HL7Field(FIELDS.PlaceOfServiceId, FIELDS_DESCRIPTION.PlaceOfServiceId, nPlaceOfServiceId));
            External_Id = addField(new HL7Field(FIELDS.External_Id, FIELDS_DESCRIPTION.External_Id, strExternalId));
            ExternalId_ServiceFacilityId = addField(new HL7Field(FIELDS.ExternalId_ServiceFacilityId, FIELDS_DESCRIPTION.ExternalId_ServiceFacilityId, strExternalId_ServiceFacilityId));

        }

        /// <summary>
        /// Adds nothing to the base save.
        /// </summary>
        public override void Save()
        {
            base.Save();

        }

        /// <summary>
        /// Holds the column names used to index the DataRow and as HL7Field names.
        /// ExternalId_ServiceFacilityId is never read from the row and is only derived.
        /// </summary>
        private class FIELDS
        {
            public static string ServiceFacilityId = "ServiceFacilityId";
            public static string Name = "Name";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string NpiNumber = "NpiNumber";
            public static string TaxId = "TaxId";
            public static string EnsAccountId = "EnsAccountId";
            public static string PlaceOfServiceId = "PlaceOfServiceId";
            public static string External_Id = "External_Id";
            public static string ExternalId_ServiceFacilityId = "ExternalId_ServiceFacilityId";
        }

        /// <summary>
        /// Labels passed as the second HL7Field argument. NpiNumber is labelled Npi, and Zip4 is
        /// labelled Expanded Zip.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string ServiceFacilityId = "ServiceFacilityId";
            public static string Name = "Name";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Expanded Zip";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string NpiNumber = "Npi";
            public static string TaxId = "Tax Id";
            public static string EnsAccountId = "Ens Account Id";
            public static string PlaceOfServiceId = "Place of Service Id";
            public static string External_Id = "External Id";
            public static string ExternalId_ServiceFacilityId = "ExternalId_ServiceFacilityId";
        }
    }
}
