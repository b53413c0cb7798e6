/*
 * Loads one patient's responsible-party data, either from the stored PatientRespParty row or from
 * the GT1 segment of an incoming HL7 message, and exposes each value as a named HL7Field. Both
 * constructors first call Initialize to set the base table and key column, fill private backing
 * values, and then call Fill, which wraps every backing value in an HL7Field through addField and
 * stores it in the matching public member. The database path also derives nine-digit zip codes, a
 * normalized relationship and a status text. The HL7 path varies its field mapping by the server's
 * service type, and after Fill it calls SetAsModified only on fields the message actually
 * supplied. Save hands straight off to the base class.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Relies on the HL7Segment members table, idField, id, _dataAccessClient, addField,
    /// getHL7Field, setHL7MessageLines and getPatientEmployerAddressEmployeeStatusText.
    /// </summary>
    public class HL7PatientRespPartySegment : HL7Segment
    {
        /// <summary>
        /// Each public field is null until Fill runs; afterwards it holds the HL7Field built from
        /// the matching backing value. Both constructors call Fill, so these are set once
        /// construction finishes.
        /// </summary>
        public HL7Field RelationShip;
        public HL7Field RelationShipPelraTo;
        public HL7Field LastName;
        public HL7Field FirstName;
        public HL7Field MiddleInitial;
        public HL7Field NickName;
        public HL7Field DOB;
        public HL7Field SSN;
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
        public HL7Field Employer;
        public HL7Field EmployerAddress;
        public HL7Field EmployerCity;
        public HL7Field EmployerState;
        public HL7Field EmployerCountry;
        public HL7Field EmployerCountryCode;
        public HL7Field EmployerZip;
        public HL7Field EmployerZip4;
        public HL7Field EmployerZip9Digits;
        public HL7Field EmployerPhone;
        public HL7Field EmployerFax;
        public HL7Field Occupation;
        public HL7Field Ext1;
        public HL7Field HomePhoneIntl;
        public HL7Field CellIntl;
        public HL7Field EmployerPhoneIntl;
        public HL7Field EmployerFaxIntl;
        public HL7Field EmployeeStatus;
        public HL7Field EmployeeStatusText;
        public HL7Field RelationShipId;
        public HL7Field Sex;
        public HL7Field RetiredDate;
        public HL7Field PatientInsuredRelationShipId;
        public HL7Field EntityType;

        /// <summary>
        /// Column names, used as DataRow keys in the database constructor and as each HL7Field's
        /// name in Fill, so a renamed column must be changed here.
        /// </summary>
        private class FIELDS
        {
            public static string RelationShip = "RelationShip";
            public static string RelationShipPelraTo = "RelationShipPelraTo";
            public static string LastName = "LastName";
            public static string FirstName = "FirstName";
            public static string MiddleInitial = "MiddleInitial";
            public static string NickName = "NickName";
            public static string DOB = "DOB";
            public static string SSN = "SSN";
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
            public static string Employer = "Employer";
            public static string EmployerAddress = "EmployerAddress";
            public static string EmployerCity = "EmployerCity";
            public static string EmployerState = "EmployerState";
            public static string EmployerCountry = "EmployerCountry";
            public static string EmployerCountryCode = "EmployerCountryCode";
            public static string EmployerZip = "EmployerZip";
            public static string EmployerZip4 = "EmployerZip4";
            public static string EmployerZip9Digits = "EmployerZip9Digits";
            public static string EmployerPhone = "EmployerPhone";
            public static string EmployerFax = "EmployerFax";
            public static string Occupation = "Occupation";
            public static string Ext1 = "Ext1";
            public static string HomePhoneIntl = "HomePhoneIntl";
            public static string CellIntl = "CellIntl";
            public static string EmployerPhoneIntl = "EmployerPhoneIntl";
            public static string EmployerFaxIntl = "EmployerFaxIntl";
            public static string EmployeeStatus = "EmployeeStatus";
            public static string EmployeeStatusText = "EmployeeStatusText";
            public static string RelationShipId = "RelationShipId";
            public static string Sex = "Sex";
            public static string RetiredDate = "RetiredDate";
            public static string PatientInsuredRelationShipId = "PatientInsuredRelationShipId";
            public static string EntityType = "EntityType";
        }

        /// <summary>
        /// Display labels passed to each HL7Field with its name. Some differ from the name and some
        /// repeat: Zip and Zip9Digits both read "Zip", and EmployeeStatus and EmployeeStatusText
        /// share "Employee Status".
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string RelationShip = "Relationship";
            public static string RelationShipPelraTo = "RelationShipPelraTo";
            public static string LastName = "Last Name";
            public static string FirstName = "First Name";
            public static string MiddleInitial = "Middle Initial";
            public static string NickName = "Nick Name";
            public static string DOB = "DOB";
            public static string SSN = "SSN";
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
            public static string Employer = "Employer";
            public static string EmployerAddress = "Employer Address";
            public static string EmployerCity = "Employer City";
            public static string EmployerState = "Employer State";
            public static string EmployerCountry = "Employer Country";
            public static string EmployerCountryCode = "Employer Country Code";
            public static string EmployerZip = "Employer Zip";
            public static string EmployerZip4 = "Employer Expanded Zip";
            public static string EmployerZip9Digits = "EmployerZip9Digits";
            public static string EmployerPhone = "Employer Phone";
            public static string EmployerFax = "Employer Fax";
            public static string Occupation = "Employer Occupation";
            public static string Ext1 = "Employer Phone Ext1";
            public static string HomePhoneIntl = "Home Phone Intl";
            public static string CellIntl = "Cell Intl";
            public static string EmployerPhoneIntl = "Employer Phone Intl";
            public static string EmployerFaxIntl = "Employer Fax Intl";
            public static string EmployeeStatus = "Employee Status";
            public static string EmployeeStatusText = "Employee Status";
            public static string RelationShipId = "Relation Ship Id";
            public static string Sex = "Sex";
            public static string RetiredDate = "Employer Retired Date";
            public static string PatientInsuredRelationShipId = "Patient Insured Relation Ship Id";
            public static string EntityType = "Entity Type";
        }

        /// <summary>
        /// 0 doubles as "not given" for both ids, which is why the HL7 constructor marks them only
        /// when they are greater than 0.
        /// </summary>
        private int nRelationShipId;
        private int nPatientInsuredRelationShipId;

        /// <summary>
        /// Sets the base table and key column names. Both constructors call it first, before id is
        /// assigned or any data is read.
        /// </summary>
        private void Initialize()
        {
            table = "PatientRespParty";
            idField = "PatientId";
        }

        /// <summary>
        /// Backing values read by Fill. Empty strings, the 1900-01-01 dates, the space characters
        /// and -1 for the entity type are the "not supplied" markers that the HL7 constructor tests
        /// before calling SetAsModified.
        /// </summary>
        private string strRelationShip = string.Empty;
        private string strRelationShipPelraTo = string.Empty;
        private string strLastName = string.Empty;
        private string strFirstName = string.Empty;
        private string strMiddleInitial = string.Empty;
        private string strNickName = string.Empty;
        /// <summary>
        /// A date counts as supplied only when its year is after 1900, so a real date falling in
        /// 1900 looks the same as the default.
        /// </summary>
        private DateTime dtDOB = new DateTime(1900, 1, 1);
        private string strSSN = string.Empty;
        private string strAddress = string.Empty;
        private string strApt = string.Empty;
        private string strCity = string.Empty;
        private string strState = string.Empty;
        private string strCountry = string.Empty;
        private string strCountryCode = string.Empty;
        private string strZip = string.Empty;
        private string strZip4 = string.Empty;
        private string strZip9Digits = string.Empty;
        private string strHomePhone = string.Empty;
        private string strCell = string.Empty;
        private string strEmployer = string.Empty;
        private string strEmployerAddress = string.Empty;
        private string strEmployerCity = string.Empty;
        private string strEmployerState = string.Empty;
        private string strEmployerCountry = string.Empty;
        private string strEmployerCountryCode = string.Empty;
        private string strEmployerZip = string.Empty;
        private string strEmployerZip4 = string.Empty;
        private string strEmployerZip9Digits = string.Empty;
        private string strEmployerPhone = string.Empty;
        private string strEmployerFax = string.Empty;
        private string strOccupation = string.Empty;
        private string strExt1 = string.Empty;
        private string strHomePhoneIntl = string.Empty;
        private string strCellIntl = string.Empty;
        private string strEmployerPhoneIntl = string.Empty;
        private string strEmployerFaxIntl = string.Empty;
        /// <summary>
        /// A space means no status code. It changes only from a one-character stored value or from
        /// GT1-20.
        /// </summary>
        private char cEmployeeStatus = ' ';
        private string strEmployeeStatusText = string.Empty;
        private char cSex = ' ';
        private DateTime dtRetiredDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// -1 means no entity type; the HL7 constructor assigns 0 for a self relationship.
        /// </summary>
        private int nEntityType = -1;

        /// <summary>
        /// Loads values from the stored row. If GetByPatientId returns null, every backing value
        /// keeps its default and Fill still runs, so all public fields exist with default values.
        /// No field is marked modified on this path.
        /// </summary>
        public HL7PatientRespPartySegment(int patientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = patientId;

            DataRow row = _dataAccessClient.PatientRespParty.GetByPatientId(patientId, true);
            if (row != null)
            {

                // Convert.ToString turns a DBNull column into an empty string, so null text
                // columns match the empty defaults.
                strRelationShip = Convert.ToString(row[FIELDS.RelationShip]);
                strLastName = Convert.ToString(row[FIELDS.LastName]);
                strFirstName = Convert.ToString(row[FIELDS.FirstName]);
                strMiddleInitial = Convert.ToString(row[FIELDS.MiddleInitial]);
                dtDOB = Convert.ToDateTime(row[FIELDS.DOB]);
                strSSN = Convert.ToString(row[FIELDS.SSN]);
                strAddress = Convert.ToString(row[FIELDS.Address]);
                strApt = Convert.ToString(row[FIELDS.Apt]);
                strCity = Convert.ToString(row[FIELDS.City]);
                strState = Convert.ToString(row[FIELDS.State]);
                strCountry = Convert.ToString(row[FIELDS.Country]);
                strCountryCode = Convert.ToString(row[FIELDS.CountryCode]);
                strZip = Convert.ToString(row[FIELDS.Zip]);
                strZip4 = Convert.ToString(row[FIELDS.Zip4]);
                strHomePhone = Convert.ToString(row[FIELDS.HomePhone]);
                strCell = Convert.ToString(row[FIELDS.Cell]);
                strEmployer = Convert.ToString(row[FIELDS.Employer]);
                strEmployerAddress = Convert.ToString(row[FIELDS.EmployerAddress]);
                strEmployerCity = Convert.ToString(row[FIELDS.EmployerCity]);
                strEmployerState = Convert.ToString(row[FIELDS.EmployerState]);
                strEmployerCountry = Convert.ToString(row[FIELDS.EmployerCountry]);
                strEmployerCountryCode = Convert.ToString(row[FIELDS.EmployerCountryCode]);
                strEmployerZip = Convert.ToString(row[FIELDS.EmployerZip]);
                strEmployerZip4 = Convert.ToString(row[FIELDS.EmployerZip4]);
                strEmployerPhone = Convert.ToString(row[FIELDS.EmployerPhone]);
                strEmployerFax = Convert.ToString(row[FIELDS.EmployerFax]);
                strOccupation = Convert.ToString(row[FIELDS.Occupation]);
                strExt1 = Convert.ToString(row[FIELDS.Ext1]);
                strHomePhoneIntl = Convert.ToString(row[FIELDS.HomePhoneIntl]);
                strCellIntl = Convert.ToString(row[FIELDS.CellIntl]);
                strEmployerPhoneIntl = Convert.ToString(row[FIELDS.EmployerPhoneIntl]);
                strEmployerFaxIntl = Convert.ToString(row[FIELDS.EmployerFaxIntl]);
                // Only a value of exactly one character becomes the status code. For example, "2"
                // gives '2', while "12" or an empty value keeps the space default.
                if (row[FIELDS.EmployeeStatus].ToString().Length == 1)
                {
                    cEmployeeStatus = Convert.ToChar(row[FIELDS.EmployeeStatus]);
                }
                // The text is looked up from the code even when the code stayed a space, in which
                // case the lookup receives " ".
                strEmployeeStatusText = getPatientEmployerAddressEmployeeStatusText(cEmployeeStatus.ToString());
                // RelationShipId is read only here; the HL7 constructor never assigns
                // nRelationShipId, so it stays 0 there.
                nRelationShipId = Convert.ToInt32(row[FIELDS.RelationShipId]);
                if (row[FIELDS.Sex].ToString().Length == 1)
                {
                    cSex = Convert.ToChar(row[FIELDS.Sex]);
                }
                dtRetiredDate = Convert.ToDateTime(row[FIELDS.RetiredDate]);
                nPatientInsuredRelationShipId = Convert.ToInt32(row[FIELDS.PatientInsuredRelationShipId]);
                nEntityType = Convert.ToInt32(row[FIELDS.EntityType]);
                // NickName is loaded only in this constructor; the HL7 path leaves it empty and
                // never marks it.
                strNickName = Convert.ToString(row[FIELDS.NickName]);


                // Zip9Digits is built only from a five-digit zip, and Zip4 is appended only when
                // it is exactly four digits. "12345" with "6789" gives "123456789", and "12345"
                // with "67" gives "12345". A Zip of "12345-6789" fails the pattern, so Zip9Digits
                // stays empty.
                if (Regex.IsMatch(strZip, "^\\d{5}$"))
                {
                    strZip9Digits = strZip;

                    if (Regex.IsMatch(strZip4, "^\\d{4}$"))
                    {
                        strZip9Digits = strZip9Digits + strZip4;
                    }
                }

                // Applies the same rule to the employer address, producing EmployerZip9Digits.
                if (Regex.IsMatch(strEmployerZip, "^\\d{5}$"))
                {
                    strEmployerZip9Digits = strEmployerZip;

                    if (Regex.IsMatch(strEmployerZip4, "^\\d{4}$"))
                    {
                        strEmployerZip9Digits = strEmployerZip9Digits + strEmployerZip4;
                    }
                }

                // Normalizes the free-text relationship to one of four values, ignoring case.
                // Empty or "self" gives SELF, "Child" gives CHILD and "spouse" gives SPOUSE.
                // Anything else gives OTHER, including "Parent" or " self" with a leading space,
                // since nothing is trimmed.
                if ((strRelationShip == "") || (strRelationShip.ToUpper() == "SELF"))
                {
                    strRelationShipPelraTo = "SELF";
                }
                else if (strRelationShip.ToUpper() == "CHILD")
                {
                    strRelationShipPelraTo = "CHILD";
                }
                else if (strRelationShip.ToUpper() == "SPOUSE")
                {
                    strRelationShipPelraTo = "SPOUSE";
                }
                else
                {
                    strRelationShipPelraTo = "OTHER";
                }

            }
            // Runs whether or not a row was found, so the public fields are always created from
            // the current backing values.
            Fill();
        }

        /// <summary>
        /// Parses GT1 from raw HL7 text. The third argument of getHL7Field picks the component
        /// within a field; for example, components 0, 1 and 2 of GT1-3 are read as last, first and
        /// middle name. Values missing from the message keep their defaults.
        /// </summary>
        public HL7PatientRespPartySegment(string messageText, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient): base(dataAccessClient)
        {
            Initialize();

            id = patientId;

            // Takes the message text before any getHL7Field read below; no other call in this
            // constructor receives messageText.
            setHL7MessageLines(messageText);

            // Stays empty unless a PelraTo feed supplies GT1-21; the entity type is resolved from
            // it further down.
            string strEntityTypeHL7 = string.Empty;

            // GT1-11 is read twice: component 1 as the relationship text here, and component 0 as
            // the numeric insured relationship id further down.
            strRelationShip = getHL7Field("GT1", 11, 1);
            strLastName = getHL7Field("GT1", 3, 0);
            strFirstName = getHL7Field("GT1", 3, 1);
            strMiddleInitial = getHL7Field("GT1", 3, 2);
            // A value that is not exactly yyyyMMdd, such as "198002151230" or an empty field, is
            // swallowed. dtDOB then keeps 1900-01-01, so DOB is not marked modified.
            try
            {
                dtDOB = DateTime.ParseExact(getHL7Field("GT1", 8, 0), "yyyyMMdd", null);
            }
            catch
            { }
            strSSN = getHL7Field("GT1", 12, 0);
            strAddress = getHL7Field("GT1", 5, 0);
            strApt = getHL7Field("GT1", 5, 1);
            strCity = getHL7Field("GT1", 5, 2);
            strState = getHL7Field("GT1", 5, 3);
            strZip = getHL7Field("GT1", 5, 4);
            // Parentheses and hyphens are stripped but spaces are kept. "(555)123-4567" becomes
            // "5551234567", while "(555) 123-4567" becomes "555 1234567".
            strHomePhone = getHL7Field("GT1", 6, 0).Replace("(", "").Replace(")", "").Replace("-", "");

            // A tilde separates repeated values in HL7, so only the first repetition is kept. The
            // stripping above has already run on the whole string.
            if (strHomePhone.Contains("~"))
            {
                strHomePhone = strHomePhone.Split('~')[0];
            }

            // Cell is read only for HL7_PelraTo feeds. For other feeds it stays empty and is never
            // marked.
            if (hl7MessageServer.servicetype == (int)ServiceType.PelraTo)
            {
                strCell = getHL7Field("GT1", 7, 0).Replace("(", "").Replace(")", "").Replace("-", "");
            }


            // GT1-51 is preferred; GT1-16 is used only when GT1-51 is empty.
            strEmployer = getHL7Field("GT1", 51, 0);
            if (strEmployer.Length == 0)
            {
                strEmployer = getHL7Field("GT1", 16, 0);
            }
            strEmployerAddress = getHL7Field("GT1", 17, 0);
            strEmployerCity = getHL7Field("GT1", 17, 2);
            strEmployerState = getHL7Field("GT1", 17, 3);
            strEmployerZip = getHL7Field("GT1", 17, 4);
            strEmployerPhone = getHL7Field("GT1", 18, 0).Replace("(", "").Replace(")", "").Replace("-", "");

            // HL7_PelraTo feeds send the extension and fax as later components of GT1-18,
            // occupation in GT1-19 and entity type in GT1-21. Other feeds take occupation from
            // GT1-49 and send no entity type.
            if (hl7MessageServer.servicetype == (int)ServiceType.PelraTo)
            {
                // The extension and fax get the same parenthesis and hyphen stripping as the phone
                // numbers.
                strExt1 = getHL7Field("GT1", 18, 1).Replace("(", "").Replace(")", "").Replace("-", "");
                strEmployerFax = getHL7Field("GT1", 18, 2).Replace("(", "").Replace(")", "").Replace("-", "");
                strOccupation = getHL7Field("GT1", 19, 0);
                strEntityTypeHL7 = getHL7Field("GT1", 21, 0);
            }
            else
            {
                strOccupation = getHL7Field("GT1", 49, 0);
            }

            // Trimmed raw status text from GT1-20. Unlike the database constructor, it is kept as
            // sent rather than derived from the code.
            strEmployeeStatusText = getHL7Field("GT1", 20, 0).Trim();
            if (strEmployeeStatusText.Length > 0)
            {
                if (hl7MessageServer.servicetype == (int)ServiceType.PelraTo)
                {

                    // The text is compared in lower case, so "Full-Time" maps to '1'. Any wording
                    // not listed leaves cEmployeeStatus at ' '.
                    switch (strEmployeeStatusText.ToLower())
                    {
                        case "full-time":
                            cEmployeeStatus = '1';
                            break;
                        case "part-time":
                            cEmployeeStatus = '2';
                            break;
                        case "not employed":
                            cEmployeeStatus = '3';
                            break;
                        case "self employed":
                            cEmployeeStatus = '4';
                            break;
                        case "active duty military":
                            cEmployeeStatus = '6';
                            break;
                        case "retired":
                            cEmployeeStatus = '5';
                            break;
                        case "unknown":
                            cEmployeeStatus = '9';
                            break;
                    }
                }
                else
                {
                    // Feeds other than PelraTo take the first character of the text as the code,
                    // e.g. "F" or "2".
                    cEmployeeStatus = strEmployeeStatusText[0];
                }

            }

            // Only the first character of GT1-9 is kept. An empty field leaves the space default,
            // which stops Sex from being marked.
            string strSex = getHL7Field("GT1", 9, 0);
            if (strSex.Length > 0)
            {
                cSex = strSex[0];
            }
            // An empty or non-numeric component leaves the id at 0, which is not marked modified.
            try
            {
                nPatientInsuredRelationShipId = Convert.ToInt32(getHL7Field("GT1", 11, 0));
            }
            catch
            {
            }

            // The entity type comes from the first of three sources: an explicit numeric GT1-21, 0
            // for a self relationship, or the stored row's entitytype when some other relationship
            // is given. If GT1-21 is non-empty but unparsable, the value stays -1, because the
            // other two sources are else branches.
            if ((strEntityTypeHL7.Trim() != ""))
            {

                try
                {
                    nEntityType = Convert.ToInt32(strEntityTypeHL7.Trim());
                }
                catch
                {
                }

            }
            else if (strRelationShip.Trim().ToLower() == "self")
            {
                // The relationship is trimmed and lowered here, so " Self " counts as self, unlike
                // in the database constructor's mapping.
                nEntityType = 0;
            }
            else if (strRelationShip.Trim().ToLower() != "")
            {
                // Copies entitytype from the existing record for this patient; with no stored row
                // the value stays -1.
                DataRow row = _dataAccessClient.PatientRespParty.GetByPatientId(patientId, false);
                if (row != null)
                {
                    nEntityType = Convert.ToInt32(row["entitytype"]);
                }
            }

            // Must run before the SetAsModified calls, because the public fields are null until
            // Fill assigns them.
            Fill();
            // Each field is marked only when the message gave it a value other than its default: a
            // non-empty string, a year after 1900, an id above 0 or a non-space character.
            if (strRelationShip.Length > 0)
            {
                RelationShip.SetAsModified();
            }
            if (strLastName.Length > 0)
            {
                LastName.SetAsModified();
            }
            if (strFirstName.Length > 0)
            {
                FirstName.SetAsModified();
            }
            if (strMiddleInitial.Length > 0)
            {
                MiddleInitial.SetAsModified();
            }
            // DOB is marked only after a successful parse, since a failed parse leaves the year at
            // 1900.
            if (dtDOB.Year > 1900)
            {
                DOB.SetAsModified();
            }
            if (strSSN.Length > 0)
            {
                SSN.SetAsModified();
            }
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
            if (strCountry.Length > 0)
            {
                Country.SetAsModified();
            }
            if (strZip.Length > 0)
            {
                Zip.SetAsModified();
            }
            if (strZip4.Length > 0)
            {
                Zip4.SetAsModified();
            }
            if (strHomePhone.Length > 0)
            {
                HomePhone.SetAsModified();
            }
            if (strCell.Length > 0)
            {
                Cell.SetAsModified();
            }
            if (strEmployer.Length > 0)
            {
                Employer.SetAsModified();
            }
            if (strEmployerAddress.Length > 0)
            {
                EmployerAddress.SetAsModified();
            }
            if (strEmployerCity.Length > 0)
            {
                EmployerCity.SetAsModified();
            }
            if (strEmployerState.Length > 0)
            {
                EmployerState.SetAsModified();
            }
            if (strEmployerCountry.Length > 0)
            {
                EmployerCountry.SetAsModified();
            }
            if (strEmployerZip.Length > 0)
            {
                EmployerZip.SetAsModified();
            }
            if (strEmployerZip4.Length > 0)
            {
                EmployerZip4.SetAsModified();
            }
            if (strEmployerPhone.Length > 0)
            {
                EmployerPhone.SetAsModified();
            }
            if (strEmployerFax.Length > 0)
            {
                EmployerFax.SetAsModified();
            }
            if (strOccupation.Length > 0)
            {
                Occupation.SetAsModified();
            }
            if (strExt1.Length > 0)
            {
                Ext1.SetAsModified();
            }
            if (strHomePhoneIntl.Length > 0)
            {
                HomePhoneIntl.SetAsModified();
            }
            if (strCellIntl.Length > 0)
            {
                CellIntl.SetAsModified();
            }
            if (strEmployerPhoneIntl.Length > 0)
            {
                EmployerPhoneIntl.SetAsModified();
            }
            if (strEmployerFaxIntl.Length > 0)
            {
                EmployerFaxIntl.SetAsModified();
            }
            if (strEmployeeStatusText.Length > 0)
            {
                // The mark depends on the text, not the code, so PelraTo wording outside the
                // mapping is still marked while the code stays blank.
                EmployeeStatus.SetAsModified();
            }
            if (nRelationShipId > 0)
            {
                RelationShipId.SetAsModified();
            }
            if (cSex != ' ')
            {
                Sex.SetAsModified();
            }
            if (dtRetiredDate.Year > 1900)
            {
                RetiredDate.SetAsModified();
            }
            if (nPatientInsuredRelationShipId > 0)
            {
                PatientInsuredRelationShipId.SetAsModified();
            }
            // The entity type is marked only when it was resolved and the message also carried a
            // last or first name.
            if (nEntityType != -1)
            {
                if (strLastName.Length > 0 || strFirstName.Length > 0)
                {
                    EntityType.SetAsModified();
                }
            }
        }

        /// <summary>
        /// Creates one HL7Field per backing value and keeps what addField returns in the matching
        /// public member. The constructor overload follows the backing type: string, DateTime, char
        /// or int. Strings are immutable and the others are value types, so changing a backing
        /// field after Fill does not change the HL7Field built from it.
        /// </summary>
        private void Fill()
        {
            RelationShip = addField(new HL7Field(FIELDS.RelationShip, FIELDS_DESCRIPTION.RelationShip, strRelationShip));
            // The last argument, true, is passed only for RelationShipPelraTo, CountryCode, the two
            // Zip9Digits fields and EmployeeStatusText.
            RelationShipPelraTo = addField(new HL7Field(FIELDS.RelationShipPelraTo, FIELDS_DESCRIPTION.RelationShipPelraTo, strRelationShipPelraTo, true));
            LastName = addField(new HL7Field(FIELDS.LastName, FIELDS_DESCRIPTION.LastName, strLastName));
            FirstName = addField(new HL7Field(FIELDS.FirstName, FIELDS_DESCRIPTION.FirstName, strFirstName));
            MiddleInitial = addField(new HL7Field(FIELDS.MiddleInitial, FIELDS_DESCRIPTION.MiddleInitial, strMiddleInitial));
            NickName = addField(new HL7Field(FIELDS.NickName, FIELDS_DESCRIPTION.NickName, strNickName));
            // DOB and RetiredDate are passed as DateTime values, so the 1900-01-01 default goes in
            // as is when no date was found.
            DOB = addField(new HL7Field(FIELDS.DOB, FIELDS_DESCRIPTION.DOB, dtDOB));
            SSN = addField(new HL7Field(FIELDS.SSN, FIELDS_DESCRIPTION.SSN, strSSN));
            Address = addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, strAddress));
            Apt = addField(new HL7Field(FIELDS.Apt, FIELDS_DESCRIPTION.Apt, strApt));
            City = addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, strCity));
            State = addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, strState));
            Country = addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, strCountry));
            CountryCode = addField(new HL7Field(FIELDS.CountryCode, FIELDS_DESCRIPTION.CountryCode, strCountryCode, true));
            Zip = addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, strZip));
            Zip4 = addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, strZip4));
            Zip9Digits = addField(new HL7Field(FIELDS.Zip9Digits, FIELDS_DESCRIPTION.Zip9Digits, strZip9Digits, true));
            HomePhone = addField(new HL7Field(FIELDS.HomePhone, FIELDS_DESCRIPTION.HomePhone, strHomePhone));
            Cell = addField(new HL7Field(FIELDS.Cell, FIELDS_DESCRIPTION.Cell, strCell));
            Employer = addField(new HL7Field(FIELDS.Employer, FIELDS_DESCRIPTION.Employer, strEmployer));
            EmployerAddress = addField(new HL7Field(FIELDS.EmployerAddress, FIELDS_DESCRIPTION.EmployerAddress, strEmployerAddress));
            EmployerCity = addField(new HL7Field(FIELDS.EmployerCity, FIELDS_DESCRIPTION.EmployerCity, strEmployerCity));
            EmployerState = addField(new HL7Field(FIELDS.EmployerState, FIELDS_DESCRIPTION.EmployerState, strEmployerState));
            EmployerCountry = addField(new HL7Field(FIELDS.EmployerCountry, FIELDS_DESCRIPTION.EmployerCountry, strEmployerCountry));
            EmployerCountryCode = addField(new HL7Field(FIELDS.EmployerCountryCode, FIELDS_DESCRIPTION.EmployerCountryCode, strEmployerCountryCode, true));
            EmployerZip = addField(new HL7Field(FIELDS.EmployerZip, FIELDS_DESCRIPTION.EmployerZip, strEmployerZip));
            EmployerZip4 = addField(new HL7Field(FIELDS.EmployerZip4, FIELDS_DESCRIPTION.EmployerZip4, strEmployerZip4));
            EmployerZip9Digits = addField(new HL7Field(FIELDS.EmployerZip9Digits, FIELDS_DESCRIPTION.EmployerZip9Digits, strEmployerZip9Digits, true));
            EmployerPhone = addField(new HL7Field(FIELDS.EmployerPhone, FIELDS_DESCRIPTION.EmployerPhone, strEmployerPhone));
            EmployerFax = addField(new HL7Field(FIELDS.EmployerFax, FIELDS_DESCRIPTION.EmployerFax, strEmployerFax));
            Occupation = addField(new HL7Field(FIELDS.Occupation, FIELDS_DESCRIPTION.Occupation, strOccupation));
            Ext1 = addField(new HL7Field(FIELDS.Ext1, FIELDS_DESCRIPTION.Ext1, strExt1));
            HomePhoneIntl = addField(new HL7Field(FIELDS.HomePhoneIntl, FIELDS_DESCRIPTION.HomePhoneIntl, strHomePhoneIntl));
            CellIntl = addField(new HL7Field(FIELDS.CellIntl, FIELDS_DESCRIPTION.CellIntl, strCellIntl));
            EmployerPhoneIntl = addField(new HL7Field(FIELDS.EmployerPhoneIntl, FIELDS_DESCRIPTION.EmployerPhoneIntl, strEmployerPhoneIntl));
            EmployerFaxIntl = addField(new HL7Field(FIELDS.EmployerFaxIntl, FIELDS_DESCRIPTION.EmployerFaxIntl, strEmployerFaxIntl));
            // The code and its text become two separate fields. The database constructor derives
            // the text from the code, while the HL7 constructor passes the raw GT1-20 text.
            EmployeeStatus = addField(new HL7Field(FIELDS.EmployeeStatus, FIELDS_DESCRIPTION.EmployeeStatus, cEmployeeStatus));
            EmployeeStatusText = addField(new HL7Field(FIELDS.EmployeeStatusText, FIELDS_DESCRIPTION.EmployeeStatusText, strEmployeeStatusText, true));
            RelationShipId = addField(new HL7Field(FIELDS.RelationShipId, FIELDS_DESCRIPTION.RelationShipId, nRelationShipId));
            Sex = addField(new HL7Field(FIELDS.Sex, FIELDS_DESCRIPTION.Sex, cSex));
            RetiredDate = addField(new HL7Field(FIELDS.RetiredDate, FIELDS_DESCRIPTION.RetiredDate, dtRetiredDate));
            PatientInsuredRelationShipId = addField(new HL7Field(FIELDS.PatientInsuredRelationShipId, FIELDS_DESCRIPTION.PatientInsuredRelationShipId, nPatientInsuredRelationShipId));
            // -1 is passed through when no entity type was resolved.
            EntityType = addField(new HL7Field(FIELDS.EntityType, FIELDS_DESCRIPTION.EntityType, nEntityType));
        }

        /// <summary>
        /// Delegates unchanged to the base save. This class contributes only the table and idField
        /// from Initialize and the fields registered by Fill.
        /// </summary>
        public override void Save()
        {
            base.Save();
        }
    }
}
