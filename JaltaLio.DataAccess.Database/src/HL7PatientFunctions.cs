/*
 * Maps a patient's present address and emergency contact between database rows and inbound HL7
 * message text, as two HL7Segment subclasses. Each class has two constructors. One reads a DataRow
 * through the data access client by patient id. The other parses PID or NK1 components from
 * message text, with parsing rules chosen by the message server configuration. Both paths gather
 * values into private strings and then call Fill, which wraps each value in an HL7Field registered
 * through addField. Save runs through base.Save, using the table and id column that Initialize
 * sets first in every constructor.
 */
using System; 
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;

using Amazon;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Requests;
using Google.Apis.Services;

using Newtonsoft.Json.Linq;


using JaltaLio.DataAccess.Database;


namespace JaltaLio.DataAccess.Database
{
    #region HL7PatientPresentAddressSegment

    /// <summary>
    /// Segment for the PatientPresentAddress table, keyed by PatientId; it can be built from the
    /// stored row or from a PID segment.
    /// </summary>
    public class HL7PatientPresentAddressSegment : HL7Segment
    {
        /// <summary>
        /// Sets the table and key column names; each constructor calls this first.
        /// </summary>
        private void Initialize()
        {
            table = "PatientPresentAddress";
            idField = "PatientId";
        }

        /// <summary>
        /// Public handles to the registered fields; they stay null until Fill runs, so nothing may
        /// touch them earlier in a constructor.
        /// </summary>
        public HL7Field Address;
        public HL7Field Apt;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Country;
        public HL7Field CountryCode;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field Zip9Digits;
        public HL7Field HomePhone;
        public HL7Field Cell;
        public HL7Field HomePhoneIntl; 
        public HL7Field CellIntl; 
        public HL7Field Carrier;
        public HL7Field CarrierName;

        /// <summary>
        /// Values collected before Fill; they start empty, so fields that a constructor never reads
        /// are registered as empty strings rather than null.
        /// </summary>
        private string strAddress = String.Empty;
        private string strApt = String.Empty;
        private string strCity = String.Empty;
        private string strState = String.Empty;
        private string strCountry = String.Empty;
        private string strCountryCode = String.Empty;
        private string strZip = String.Empty;
        private string strZip4 = String.Empty;
        private string strZip9Digits = String.Empty;
        private string strHomePhone = String.Empty;
        private string strCell = String.Empty;
        private string strHomePhoneIntl = String.Empty;
        private string strCellIntl = String.Empty;
        private string strCarrier = String.Empty;
        private string strCarrierName = String.Empty;

        /// <summary>
        /// Column names used both to index the DataRow and to name each HL7Field, so a change here
        /// affects reading and saving alike.
        /// </summary>
        private class FIELDS
        {
            public static string Address = "Address";
            public static string Apt = "Apt";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string CountryCode = "CountryCode";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Zip9Digits = "Zip9Digits";
            public static string HomePhone = "HomePhone";
            public static string Cell = "Cell";
            public static string HomePhoneIntl = "HomePhoneIntl";
            public static string CellIntl = "CellIntl";
            public static string Carrier = "Carrier";
            public static string CarrierName = "CarrierName";
        }

        /// <summary>
        /// Human-readable labels passed to each HL7Field alongside the column name; Zip9Digits
        /// shares the label Zip.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string Address = "Address";
            public static string Apt = "Apt";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string CountryCode = "CountryCode";
            public static string Zip = "Zip";
            public static string Zip4 = "Expanded Zip";
            public static string Zip9Digits = "Zip";
            public static string HomePhone = "Home Phone";
            public static string Cell = "Cell";
            public static string HomePhoneIntl = "Home Phone Intl";
            public static string CellIntl = "Cell Intl";
            public static string Carrier = "Cell Carrier";
            public static string CarrierName = "Carrier Name";
        }

        /// <summary>
        /// Loads the stored address row for patientId. If there is no row, all values stay empty,
        /// but the carrier lookup and Fill still run.
        /// </summary>
        public HL7PatientPresentAddressSegment(int patientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            // Stays 0 when there is no row or the stored carrier is not an integer.
            int nCarrier = 0;

            Initialize();
            id = patientId;

            DataRow drPatientPresentAddress = _dataAccessClient.PatientPresentAddress.GetByPatientId(patientId, true);
            // Convert.ToString turns a DBNull column into an empty string, so later Length and
            // regex checks never see null.
            if (drPatientPresentAddress != null)
            {
                strAddress = Convert.ToString(drPatientPresentAddress[FIELDS.Address]);
                strApt = Convert.ToString(drPatientPresentAddress[FIELDS.Apt]);
                strCity = Convert.ToString(drPatientPresentAddress[FIELDS.City]);
                strState = Convert.ToString(drPatientPresentAddress[FIELDS.State]);
                strCountry = Convert.ToString(drPatientPresentAddress[FIELDS.Country]);
                strCountryCode = Convert.ToString(drPatientPresentAddress[FIELDS.CountryCode]);
                strZip = Convert.ToString(drPatientPresentAddress[FIELDS.Zip]);
                strZip4 = Convert.ToString(drPatientPresentAddress[FIELDS.Zip4]);
                strHomePhone = Convert.ToString(drPatientPresentAddress[FIELDS.HomePhone]);
                strCell = Convert.ToString(drPatientPresentAddress[FIELDS.Cell]);
                strHomePhoneIntl = Convert.ToString(drPatientPresentAddress[FIELDS.HomePhoneIntl]);
                strCellIntl = Convert.ToString(drPatientPresentAddress[FIELDS.CellIntl]);
                strCarrier = Convert.ToString(drPatientPresentAddress[FIELDS.Carrier]);

                // Builds the nine-digit zip only from a plain five-digit Zip. "12345" with Zip4
                // "6789" gives "123456789"; with Zip4 "678" it gives "12345"; "12345-6789" fails
                // the pattern and leaves Zip9Digits empty.
                if (System.Text.RegularExpressions.Regex.IsMatch(strZip, @"^\d{5}$"))
                {
                    strZip9Digits = strZip;

                    if (System.Text.RegularExpressions.Regex.IsMatch(strZip4, @"^\d{4}$"))
                    {
                        strZip9Digits += strZip4;
                    }
                }
            }

            // An empty or non-numeric carrier parses as 0, and the return value is ignored, so
            // GetNameById is called with 0 in that case.
            Int32.TryParse(strCarrier, out nCarrier); 

            // CarrierName comes from the carrier table, not from the address row.
            strCarrierName = _dataAccessClient.Carriers.GetNameById(nCarrier); 

            // Fill must come last because each HL7Field takes its value when it is constructed.
            Fill();
        }

        /// <summary>
        /// Parses the address from PID field 11 and the phones from PID fields 13 to 15 of
        /// messageText; the patient id is assigned only after parsing.
        /// </summary>
        public HL7PatientPresentAddressSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();

            // Must run before any getHL7Field call, since those read from the lines stored here.
            setHL7MessageLines(messageText);

            // Components 0 to 5 of PID-11 give street, apartment, city, state, zip and country in
            // that order.
            strAddress = getHL7Field("PID", 11, 0);

            strApt = getHL7Field("PID", 11, 1);

            strCity = getHL7Field("PID", 11, 2);

            strState = getHL7Field("PID", 11, 3);

            strZip = getHL7Field("PID", 11, 4);

            strCountry = getHL7Field("PID", 11, 5);

            // The branches are tested in order: certification, then Cerner, then AVA service type,
            // then the default. A server matching more than one takes only the first.
            if (hl7MessageServer.HL7Certification)
            {
                // In certification mode both phones come from component 5 and are kept
                // unformatted.
                strHomePhone = getHL7Field("PID", 13, 5);

                strCell = getHL7Field("PID", 14, 5);
            }
            else if (hl7MessageServer.externalinfo == "Cerner")
            {
                // Strips parentheses and hyphens only: "(555)123-4567" becomes "5551234567", while
                // spaces and dots are kept.
                strHomePhone = getHL7Field("PID", 13, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                // The cell number is read from component 2 of the home-phone field PID-13, not
                // from PID-14.
                strCell = getHL7Field("PID", 13, 2).Replace("(", "").Replace(")", "").Replace("-", "");
                if (strCell.Length > 0)
                {
                    try
                    {
                        // Keeps the second '~'-separated part. If there is no '~', indexing
                        // throws, the empty catch swallows it, and strCell keeps the stripped
                        // component value.
                        strCell = strCell.Split('~')[1];
                    }
                    catch { };
                }
            }
            else if (hl7MessageServer.servicetype == (int)ServiceType.AVA)
            {
                // The AVA branch reads home from PID-13 and cell from PID-14, both with the same
                // punctuation stripping.
                strHomePhone = getHL7Field("PID", 13, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                strCell = getHL7Field("PID", 14, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                // Only this branch fills the carrier. The name comes from PID-14 component 1 and
                // the id from a name lookup, so strCarrier becomes non-empty and is forced
                // modified below.
                strCarrierName = getHL7Field("PID", 14, 1);
                strCarrier = _dataAccessClient.Carriers.GetIdByName(strCarrierName).ToString();
            }
            else
            {
                // The default branch takes home phone from PID-13 and cell from PID-15, both
                // unformatted.
                strHomePhone = getHL7Field("PID", 13, 0);

                strCell = getHL7Field("PID", 15, 0);
            }

            id = nPatientId;

            // Fill has to precede the SetAsModified calls below, since those use the field objects
            // it creates.
            Fill();

            // force update for any new data coming in
            // default save only performs updates on modified fields
            // SPECIAL HANDLING: if a patient present address field was not modified -- and there is data sent in the
            //   hl7 segment, we must FORCE the update on that field
            if (strAddress.Length > 0)
            {
                Address.SetAsModified();
            }
            if (strApt.Length > 0)
            {
                Apt.SetAsModified();
            }
            if (strCity.Length > 0)
            {
                City.SetAsModified();
            }
            if (strState.Length > 0)
            {
                State.SetAsModified();
            }
            if (strZip.Length > 0)
            {
                Zip.SetAsModified();
            }
            // Country, CountryCode, Zip4 and the international phones are not in this list and
            // keep the modified state Fill gives them.
            if (strHomePhone.Length > 0)
            {
                HomePhone.SetAsModified();
            }
            if (strCell.Length > 0)
            {
                Cell.SetAsModified();
            }
            if (strCarrier.Length > 0)
            {
                Carrier.SetAsModified();
            }
        }

        /// <summary>
        /// Creates and registers one HL7Field per value and stores each in its public handle. It
        /// must run exactly once per constructor, after all strings are final.
        /// </summary>
        private void Fill()
        {
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            Apt = addField(new HL7Field(FIELDS.Apt, FIELDS_DESCRIPTION.Apt, strApt));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            CountryCode = addField(new HL7Field(FIELDS.CountryCode, FIELDS_DESCRIPTION.CountryCode, strCountryCode));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            // Only Zip9Digits is built with the extra true argument to HL7Field.
            Zip9Digits = addField(new HL7Field(FIELDS.Zip9Digits, FIELDS_DESCRIPTION.Zip9Digits, strZip9Digits, true));
            HomePhone = addField(new HL7Field(FIELDS.HomePhone, FIELDS_DESCRIPTION.HomePhone, strHomePhone));
            Cell = addField(new HL7Field(FIELDS.Cell, FIELDS_DESCRIPTION.Cell, strCell));
            HomePhoneIntl = addField(new HL7Field(FIELDS.HomePhoneIntl, FIELDS_DESCRIPTION.HomePhoneIntl, strHomePhoneIntl));
            CellIntl = addField(new HL7Field(FIELDS.CellIntl, FIELDS_DESCRIPTION.CellIntl, strCellIntl));
            Carrier = addField(new HL7Field(FIELDS.Carrier, FIELDS_DESCRIPTION.Carrier, strCarrier));
            CarrierName = addField(new HL7Field(FIELDS.CarrierName, FIELDS_DESCRIPTION.CarrierName, strCarrierName)); // don't save
        }
        /// <summary>
        /// Clears CarrierName's modified flag before base.Save whenever it has a value, so the
        /// looked-up or parsed name is not written as a column.
        /// </summary>
        public override void Save()
        {
            if (CarrierName != null && CarrierName.Value != null)
            {
                CarrierName.SetAsNotModified();
            }
            base.Save();
        }
    }

    #endregion HL7PatientPresentAddress

    #region HL7PatientEmergencyContactSegment

    /// <summary>
    /// Segment for the PatientEmergencyContact table, keyed by PatientId; it is built from the
    /// stored row or from an NK1 segment.
    /// </summary>
    public class HL7PatientEmergencyContactSegment : HL7Segment
    {
        /// <summary>
        /// Sets the table and key column names; both constructors call it before anything else.
        /// </summary>
        private void Initialize()
        {
            table = "PatientEmergencyContact";
            idField = "PatientId";
        }

        /// <summary>
        /// Field handles assigned by Fill and null until then.
        /// </summary>
        public HL7Field RelationShip;
        public HL7Field RelationShipID;
        public HL7Field LastName;
        public HL7Field FirstName;
        public HL7Field MiddleInitial;
        public HL7Field NickName;
        public HL7Field Address;
        public HL7Field Apt;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Country;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field HomePhone;
        public HL7Field WorkPhone;
        public HL7Field HomePhoneIntl;
        public HL7Field WorkPhoneIntl;
        public HL7Field CellPhoneIntl;
        public HL7Field CellPhone;
        

        /// <summary>
        /// Collected values, empty by default so that unread fields reach Fill as empty strings.
        /// </summary>
        private string strRelationShip = string.Empty;
        private string strRelationShipID = string.Empty;
        private string strLastName = string.Empty;
        private string strFirstName = string.Empty;
        private string strMiddleInitial = string.Empty;
        private string strNickName = string.Empty;
        private string strAddress = string.Empty;
        private string strApt = string.Empty;
        private string strCity = string.Empty;
        private string strState = string.Empty;
        private string strCountry = string.Empty;
        private string strZip = string.Empty;
        private string strZip4 = string.Empty;
        private string strHomePhone = string.Empty;
        private string strWorkPhone = string.Empty;
        private string strHomePhoneIntl = string.Empty;
        private string strWorkPhoneIntl = string.Empty;
        private string strCellPhoneIntl = string.Empty;
        private string strCellPhone = string.Empty;

        /// <summary>
        /// Column names used to index the DataRow and to name each HL7Field.
        /// </summary>
        private class FIELDS
        {
            public static string RelationShip = "RelationShip";
            /// <summary>
            /// The relationship id is stored in the PatientInsuredRelationShipId column.
            /// </summary>
            public static string RelationShipID = "PatientInsuredRelationShipId";
            public static string LastName = "LastName";
            public static string FirstName = "FirstName";
            public static string MiddleInitial = "MiddleInitial";
            public static string NickName = "NickName";
            public static string Address = "Address";
            public static string Apt = "Apt";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string HomePhone = "HomePhone";
            public static string WorkPhone = "WorkPhone";
            public static string HomePhoneIntl = "HomePhoneIntl";
            public static string WorkPhoneIntl = "WorkPhoneIntl";
            public static string CellPhoneIntl = "CellPhoneIntl";
            public static string CellPhone = "CellPhone";
        }

        /// <summary>
        /// Display labels paired with the column names in Fill.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string RelationShip = "Relationship";
            public static string RelationShipID = "PatientInsuredRelationShipId";
            public static string LastName = "Last Name";
            public static string FirstName = "First Name";
            public static string MiddleInitial = "Middle Initial";
            public static string NickName = "Nick Name";
            public static string Address = "Address";
            public static string Apt = "Apt";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Expanded Zip";
            public static string HomePhone = "Home Phone";
            public static string WorkPhone = "Work Phone";
            public static string HomePhoneIntl = "Home Phone Intl";
            public static string WorkPhoneIntl = "Work Phone Intl";
            public static string CellPhoneIntl = "Cell Phone Intl";
            public static string CellPhone = "Cell Phone";
        }

        /// <summary>
        /// Loads the stored emergency contact for patientId. With no row, every value stays empty
        /// and Fill registers empty fields.
        /// </summary>
        public HL7PatientEmergencyContactSegment(int patientId, HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = patientId;

            DataRow drPatientEmergencyContact = _dataAccessClient.PatientEmergencyContact.GetByPatientId(patientId);

            if (drPatientEmergencyContact != null)
            {
                // DBNull columns become empty strings through Convert.ToString.
                strRelationShip = Convert.ToString(drPatientEmergencyContact[FIELDS.RelationShip]);
                strRelationShipID = Convert.ToString(drPatientEmergencyContact[FIELDS.RelationShipID]);
                strLastName = Convert.ToString(drPatientEmergencyContact[FIELDS.LastName]);
                strFirstName = Convert.ToString(drPatientEmergencyContact[FIELDS.FirstName]);
                strMiddleInitial = Convert.ToString(drPatientEmergencyContact[FIELDS.MiddleInitial]);
                strNickName = Convert.ToString(drPatientEmergencyContact[FIELDS.NickName]);
                strAddress = Convert.ToString(drPatientEmergencyContact[FIELDS.Address]);
                strApt = Convert.ToString(drPatientEmergencyContact[FIELDS.Apt]);
                strCity = Convert.ToString(drPatientEmergencyContact[FIELDS.City]);
                strState = Convert.ToString(drPatientEmergencyContact[FIELDS.State]);
                strCountry = Convert.ToString(drPatientEmergencyContact[FIELDS.Country]);
                strZip = Convert.ToString(drPatientEmergencyContact[FIELDS.Zip]);
                strZip4 = Convert.ToString(drPatientEmergencyContact[FIELDS.Zip4]);
                strHomePhone = Convert.ToString(drPatientEmergencyContact[FIELDS.HomePhone]);
                strWorkPhone = Convert.ToString(drPatientEmergencyContact[FIELDS.WorkPhone]);
                strHomePhoneIntl = Convert.ToString(drPatientEmergencyContact[FIELDS.HomePhoneIntl]);
                strWorkPhoneIntl = Convert.ToString(drPatientEmergencyContact[FIELDS.WorkPhoneIntl]);
                strCellPhoneIntl = Convert.ToString(drPatientEmergencyContact[FIELDS.CellPhoneIntl]);
                strCellPhone = Convert.ToString(drPatientEmergencyContact[FIELDS.CellPhone]);
            }

            Fill();
        }

        /// <summary>
        /// Parses the contact from the NK1 segment of messageText. Unlike the address segment, the
        /// id is set before parsing and no field is forced modified afterwards.
        /// </summary>
        public HL7PatientEmergencyContactSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = patientId;

            // Loads the message lines that the getHL7Field calls below read from.
            setHL7MessageLines(messageText);

            // NK1-3 is the relationship, and NK1-2 components 0 to 2 are last, first and middle
            // name.
            strRelationShip = getHL7Field("NK1", 3, 0);

            strLastName = getHL7Field("NK1", 2, 0);

            strFirstName = getHL7Field("NK1", 2, 1);

            strMiddleInitial = getHL7Field("NK1", 2, 2);

            // NK1-4 components 0 to 5 give street, apartment, city, state, zip and country, in the
            // same layout as the PID address.
            strAddress = getHL7Field("NK1", 4, 0);

            strApt = getHL7Field("NK1", 4, 1);

            strCity = getHL7Field("NK1", 4, 2);

            strState = getHL7Field("NK1", 4, 3);

            strZip = getHL7Field("NK1", 4, 4);

            strCountry = getHL7Field("NK1", 4, 5);
            // HL7 uses a quoted empty string "" as an explicit null, so it is mapped to an empty
            // country here. Only the country gets this treatment.
            if (strCountry == "\"\"")
            {
                strCountry = "";
            }

            // Only AVA servers get punctuation stripping and a relationship id; other servers
            // leave strRelationShipID empty.
            if (hl7MessageServer.servicetype == (int)ServiceType.AVA)
            {
                strHomePhone = getHL7Field("NK1", 5, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                strCellPhone = getHL7Field("NK1", 6, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                // Work phone is component 2 of NK1-6, the same field whose component 0 holds the
                // cell phone.
                strWorkPhone = getHL7Field("NK1", 6, 2).Replace("(", "").Replace(")", "").Replace("-", "");

                // A trimmed, case-insensitive "Other Relationship" is rewritten to "Other". This
                // is the text both looked up and stored in RelationShip.
                if (strRelationShip.Trim().ToLower() == "other relationship")
                {
                    strRelationShip = "Other";
                }
                // The description lookup's result is stored as a string in the id field.
                strRelationShipID = _dataAccessClient.ListRelationships.GetIdByDescription(strRelationShip).ToString();

            }
            else
            {
                // Non-AVA servers keep the phone values exactly as sent.
                strHomePhone = getHL7Field("NK1", 5, 0);
                strCellPhone = getHL7Field("NK1", 6, 0);
                strWorkPhone = getHL7Field("NK1", 6, 2);
            }

            Fill();
        }

        /// <summary>
        /// Registers one HL7Field per collected value; it must run after every string is final,
        /// because each field keeps the value it is given.
        /// </summary>
        private void Fill()
        {
            RelationShip = addField(new HL7Field(FIELDS.RelationShip, FIELDS_DESCRIPTION.RelationShip, strRelationShip));
            RelationShipID = addField(new HL7Field(FIELDS.RelationShipID, FIELDS_DESCRIPTION.RelationShipID, strRelationShipID));
            LastName = addField(new HL7Field(FIELDS.LastName, FIELDS_DESCRIPTION.LastName, strLastName));
            FirstName = addField(new HL7Field(FIELDS.FirstName, FIELDS_DESCRIPTION.FirstName, strFirstName));
            MiddleInitial = addField(new HL7Field(FIELDS.MiddleInitial, FIELDS_DESCRIPTION.MiddleInitial, strMiddleInitial));
            NickName = addField(new HL7Field(FIELDS.NickName, FIELDS_DESCRIPTION.NickName, strNickName));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            Apt = addField(new HL7Field(FIELDS.Apt, FIELDS_DESCRIPTION.Apt, strApt));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            HomePhone = addField(new HL7Field(FIELDS.HomePhone, FIELDS_DESCRIPTION.HomePhone, strHomePhone));
            WorkPhone = addField(new HL7Field(FIELDS.WorkPhone, FIELDS_DESCRIPTION.WorkPhone, strWorkPhone));
            HomePhoneIntl = addField(new HL7Field(FIELDS.HomePhoneIntl, FIELDS_DESCRIPTION.HomePhoneIntl, strHomePhoneIntl));
            WorkPhoneIntl = addField(new HL7Field(FIELDS.WorkPhoneIntl, FIELDS_DESCRIPTION.WorkPhoneIntl, strWorkPhoneIntl));
            CellPhoneIntl = addField(new HL7Field(FIELDS.CellPhoneIntl, FIELDS_DESCRIPTION.CellPhoneIntl, strCellPhoneIntl));
            CellPhone = addField(new HL7Field(FIELDS.CellPhone, FIELDS_DESCRIPTION.CellPhone, strCellPhone));
        }

        /// <summary>
        /// Adds nothing to base.Save: no field is held back from saving or forced modified, unlike
        /// the address segment.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }
    }
    #endregion HL7PatientEmergencyContactSegment
}
