/*
 * Builds the employer and address part of a patient record as a set of named HL7Field values. The
 * values come either from the patient's PatientEmployerAddress row or from an incoming HL7
 * message. Each constructor first fills the private backing values and then calls Fill to wrap
 * them as fields, so fields can be marked modified only after Fill. The database path also builds
 * a nine-digit zip and looks up a missing occupation id by its description. The message path reads
 * NK2 for one server type and only PID-14 for all others, and Save hands off to the base segment.
 */
using JaltaLio.Storage;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace JaltaLio.DataAccess.Database
{
    public class HL7PatientEmployerAddressSegment : HL7Segment
    {
        /// <summary>
        /// Public handles to the fields that Fill creates. They stay null until Fill runs, so any
        /// code that touches them must come after it.
        /// </summary>
        public HL7Field Employer, Address, City, State, Country, CountryCode, Zip, Zip4, Zip9Digits, Phone, Fax, Occupation, Ext, PhoneIntl, FaxIntl,
            OccupationId, EmployeeStatus, EmployeeStatusText, RetiredDate;

        /// <summary>
        /// Column names read from the PatientEmployerAddress row, also passed to HL7Field as the
        /// field names.
        /// </summary>
        class FIELDS
        {
            public static string Employer = "Employer";
            public static string Address= "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string CountryCode = "CountryCode";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Zip9Digits = "Zip9Digits";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string Occupation = "Occupation";
            public static string Ext = "Ext";
            public static string PhoneIntl = "PhoneIntl";
            public static string FaxIntl = "FaxIntl";
            public static string OccupationId = "OccupationId";
            public static string EmployeeStatus = "EmployeeStatus";
            public static string EmployeeStatusText = "EmployeeStatusText";
            public static string RetiredDate = "RetiredDate";
        }
        /// <summary>
        /// Display labels paired with each field name; EmployeeStatus and EmployeeStatusText share
        /// the same label.
        /// </summary>
        class FIELDS_DESCRIPTION
        {
            public static string Employer = "Employer";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string CountryCode = "CountryCode";
            public static string Zip = "Zip";
            public static string Zip4 = "Expanded Zip";
            public static string Zip9Digits = "Zip9Digits";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string Occupation = "Occupation";
            public static string Ext = "Phone Ext";
            public static string PhoneIntl = "Phone Intl";
            public static string FaxIntl = "Fax Intl";
            public static string OccupationId = "Occupation Id";
            public static string EmployeeStatus = "Employee Status";
            public static string EmployeeStatusText = "Employee Status";
            public static string RetiredDate = "Retired Date";
        }

        /// <summary>
        /// Sets the table name and key column name held by the base segment; both constructors call
        /// this before doing anything else.
        /// </summary>
        void Initialize()
        {
            this.table = "PatientEmployerAddress";
            this.idField = "PatientId";
        }

        /// <summary>
        /// Backing values gathered by the constructors and turned into fields by Fill. The initial
        /// values here are what a field gets when neither a row nor a message supplies one.
        /// </summary>
        private string strEmployer = string.Empty;
        private string strAddress = string.Empty;
        private string strCity = string.Empty;
        private string strState = string.Empty;
        private string strCountry = string.Empty;
        private string strCountryCode = string.Empty;
        private string strZip = string.Empty;
        private string strZip4 = string.Empty;
        private string strZip9Digits = string.Empty;
        private string strPhone = string.Empty;
        private string strFax = string.Empty;
        private string strOccupation = string.Empty;
        private string strExt = string.Empty;
        private string strPhoneIntl = string.Empty;
        private string strFaxIntl = string.Empty;
        private int nOccupationId = 0;
        private char cEmployeeStatus = ' ';
        private string strEmployeeStatusText = "";
        /// <summary>
        /// This default retired date is the same value that parseMessageMyJaltaLio resets to.
        /// </summary>
        private DateTime dtRetiredDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Loads the patient's stored row. When there is no row, every backing value keeps its
        /// default, yet the status text is still derived and Fill still runs, so the segment always
        /// ends up with its full set of fields.
        /// </summary>
        public HL7PatientEmployerAddressSegment(int patientId, DataAccessClient dataAccessClient) : base (dataAccessClient)
        {
            Initialize();

            id = patientId;

            DataRow drPatientEmployer = _dataAccessClient.PatientEmployerAddress.GetByPatientId(patientId, true);

            if (drPatientEmployer != null)
            {
                strEmployer = Convert.ToString(drPatientEmployer[FIELDS.Employer]);
                strAddress = Convert.ToString(drPatientEmployer[FIELDS.Address]);
                strCity = Convert.ToString(drPatientEmployer[FIELDS.City]);
                strState = Convert.ToString(drPatientEmployer[FIELDS.State]);
                strCountry = Convert.ToString(drPatientEmployer[FIELDS.Country]);
                strCountryCode = Convert.ToString(drPatientEmployer[FIELDS.CountryCode]);
                strZip = Convert.ToString(drPatientEmployer[FIELDS.Zip]);
                strZip4 = Convert.ToString(drPatientEmployer[FIELDS.Zip4]);
                // Zip9Digits is set only when the zip is exactly five digits, and the extension is
                // appended only when it is exactly four digits. For example, "12345" with "6789"
                // gives "123456789", "12345" with "67" gives "12345", and a zip of "1234-5" leaves
                // Zip9Digits empty.
                if (Regex.IsMatch(strZip, "^\\d{5}$"))
                {
                    strZip9Digits = strZip;
                    if (Regex.IsMatch(strZip4, "^\\d{4}$"))
                    {
                        strZip9Digits += strZip4;
                    }
                }
                strPhone = Convert.ToString(drPatientEmployer[FIELDS.Phone]);
                strFax = Convert.ToString(drPatientEmployer[FIELDS.Fax]);
                strOccupation = Convert.ToString(drPatientEmployer[FIELDS.Occupation]);
                // A DBNull id is read as 0, so a null id falls into the description lookup
                // below.
                nOccupationId = drPatientEmployer.IsNull(FIELDS.OccupationId) ? 0 : Convert.ToInt32(drPatientEmployer[FIELDS.OccupationId]);
                // An occupation that has text but no positive id gets its id from a lookup by
                // description.
                if ((strOccupation != "") && (nOccupationId <= 0))
                {
                    nOccupationId = _dataAccessClient.Occupation.GetIdByDescription(strOccupation);
                }
                strExt = Convert.ToString(drPatientEmployer[FIELDS.Ext]);
                strPhoneIntl = Convert.ToString(drPatientEmployer[FIELDS.PhoneIntl]);
                strFaxIntl = Convert.ToString(drPatientEmployer[FIELDS.FaxIntl]);
                // Only a stored status exactly one character long is taken; an empty or longer
                // value leaves the blank default in place.
                if (drPatientEmployer[FIELDS.EmployeeStatus].ToString().Length == 1)
                {
                    cEmployeeStatus = Convert.ToChar(drPatientEmployer[FIELDS.EmployeeStatus]);
                }
                dtRetiredDate = Convert.ToDateTime(drPatientEmployer[FIELDS.RetiredDate]);
            }
            // The status text is derived from the status character rather than read from the row,
            // and this runs even when no row was found.
            strEmployeeStatusText = getPatientEmployerAddressEmployeeStatusText(cEmployeeStatus.ToString());

            Fill();
        }


        /// <summary>
        /// Builds the segment from message text. The patient id comes from the caller, not from the
        /// message.
        /// </summary>
        public HL7PatientEmployerAddressSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();

            setHL7MessageLines(messageText);
            id = nPatientId;

            // The MyJaltaLio source carries the full employer data in NK2. Any other source
            // supplies only a phone number, taken from PID-14.
            if (hl7MessageServer.servicetype == (int)ServiceType.MyPrinoRix)
            {
                // Fill must come before the SetAsModified calls below, since the fields do not
                // exist until it runs. Country, CountryCode, Zip4, Zip9Digits, PhoneIntl, FaxIntl,
                // EmployeeStatusText and RetiredDate are left unmarked.
                parseMessageMyJaltaLio();
                Fill();
                Employer.SetAsModified();
                Address.SetAsModified();
                City.SetAsModified();
                State.SetAsModified();
                Zip.SetAsModified();
                Phone.SetAsModified();
                Ext.SetAsModified();
                Fax.SetAsModified();
                Occupation.SetAsModified();
                OccupationId.SetAsModified();
                EmployeeStatus.SetAsModified();
            }
            else
            {
                // Brackets and dashes are removed but spaces are kept, so "(555) 010-2000" becomes
                // "555 0102000".
                strPhone = getHL7Field("PID", 14, 0).Replace("(", "").Replace(")", "").Replace("-", "");

                Fill();

                // Phone is marked modified only when PID-14 held a value; every other field stays
                // unmarked on this path.
                if (strPhone.Length > 0)
                {
                    Phone.SetAsModified();
                }
            }
        }

        /// <summary>
        /// Reads NK2 components as follows: field 2 is the employer, and field 4 holds the address
        /// with city, state and zip in components 2 to 4. Field 5 holds the phone with extension
        /// and fax, field 9 the occupation text and id, and field 10 the status text. Country,
        /// Zip4, Zip9Digits and the international numbers are not read and keep their defaults.
        /// </summary>
        private void parseMessageMyJaltaLio()
        {
            strEmployer = getHL7Field("NK2", 2, 0);
            strAddress = getHL7Field("NK2", 4, 0);
            strCity = getHL7Field("NK2", 4, 2);
            strState = getHL7Field("NK2", 4, 3);
            strZip = getHL7Field("NK2", 4, 4);

            // The phone and fax are cleaned the same way as the PID-14 phone: brackets and dashes
            // are removed and spaces are kept.
            strPhone = getHL7Field("NK2", 5, 0).Replace("(", "").Replace(")", "").Replace("-", "");
            strExt = getHL7Field("NK2", 5, 1);
            strFax = getHL7Field("NK2", 5, 2).Replace("(", "").Replace(")", "").Replace("-", ""); ;
            strOccupation = getHL7Field("NK2", 9, 0);
            // A missing or non-numeric id makes the conversion throw. The empty catch then leaves
            // nOccupationId at 0, so the description lookup below can supply the id.
            try
            {
                nOccupationId = Convert.ToInt32(getHL7Field("NK2", 9, 1));
            }
            catch { }
            if ((strOccupation != "") && (nOccupationId <= 0))
            {
                nOccupationId = _dataAccessClient.Occupation.GetIdByDescription(strOccupation);
            }
            strEmployeeStatusText = getHL7Field("NK2", 10, 0).Trim();
            // Matching is done on the trimmed, lower-cased text, so "Full-Time" maps to '1'. Text
            // that is not listed leaves cEmployeeStatus blank, while strEmployeeStatusText keeps
            // the raw trimmed text either way.
            switch (strEmployeeStatusText.ToLower())
            {
                case "active duty military":
                    cEmployeeStatus = '6';
                    break;
                case "full-time":
                    cEmployeeStatus = '1';
                    break;
                case "not employed":
                    cEmployeeStatus = '3';
                    break;
                case "part-time":
                    cEmployeeStatus = '2';
                    break;
                case "self employed":
                    cEmployeeStatus = '4';
                    break;
                case "retired":
                    cEmployeeStatus = '5';
                    break;
                case "unknown":
                    cEmployeeStatus = '9';
                    break;
            }
            // The retired date is not taken from the message; it is reset to the default.
            dtRetiredDate = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Creates one field per backing value and registers each through addField, replacing the
        /// public handles. The fields receive the backing values as they are at call time, so each
        /// constructor must finish setting those values first.
        /// </summary>
        private void Fill()
        {
            Employer = addField(new HL7Field(FIELDS.Employer, FIELDS_DESCRIPTION.Employer, strEmployer));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            CountryCode = addField(new HL7Field(FIELDS.CountryCode, FIELDS_DESCRIPTION.CountryCode, strCountryCode));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            Zip9Digits = addField(new HL7Field(FIELDS.Zip9Digits, FIELDS_DESCRIPTION.Zip9Digits, strZip9Digits));
            Phone = addField(new HL7Field(FIELDS.Phone, FIELDS_DESCRIPTION.Phone, strPhone));
            Fax = addField(new HL7Field(FIELDS.Fax, FIELDS_DESCRIPTION.Fax, strFax));
            Occupation = addField(new HL7Field(FIELDS.Occupation, FIELDS_DESCRIPTION.Occupation, strOccupation));
            Ext = addField(new HL7Field(FIELDS.Ext, FIELDS_DESCRIPTION.Ext, strExt));
            PhoneIntl = addField(new HL7Field(FIELDS.PhoneIntl, FIELDS_DESCRIPTION.PhoneIntl, strPhoneIntl));
            FaxIntl = addField(new HL7Field(FIELDS.FaxIntl, FIELDS_DESCRIPTION.FaxIntl, strFaxIntl));
            OccupationId = addField(new HL7Field(FIELDS.OccupationId, FIELDS_DESCRIPTION.OccupationId, nOccupationId));
            EmployeeStatus = addField(new HL7Field(FIELDS.EmployeeStatus, FIELDS_DESCRIPTION.EmployeeStatus, cEmployeeStatus));
            EmployeeStatusText = addField(new HL7Field(FIELDS.EmployeeStatusText, FIELDS_DESCRIPTION.EmployeeStatusText, strEmployeeStatusText, true));
            RetiredDate = addField(new HL7Field(FIELDS.RetiredDate, FIELDS_DESCRIPTION.RetiredDate, dtRetiredDate));
        }

        /// <summary>
        /// Adds nothing beyond the base segment's save.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }

    }
}
