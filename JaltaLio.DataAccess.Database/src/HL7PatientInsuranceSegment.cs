/*
 * Builds one patient insurance record for HL7 exchange, either from values the caller passes or
 * from an IN1/IN2 segment pair read out of a message. Each constructor first sets the table and id
 * names, then fills the public backing values and derives extra ones: full and nine-digit zips,
 * lookup texts, the relationship category, benefit flags, plan classification and coordination of
 * benefits. It then calls Fill, which wraps every backing value in an HL7Field registered through
 * addField. The message constructor then calls SetAsModified on a subset of those fields, and the
 * server's service type decides which subset.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Segment for one PatientInsurance row, held in two layers: the underscore-prefixed backing
    /// values the constructors compute, and the public HL7Field members that Fill creates from
    /// them. The HL7Field members are null until Fill runs at the end of a constructor.
    /// </summary>
    public class HL7PatientInsuranceSegment : HL7Segment
    {
        /// <summary>
        /// Fields for the plan and the policy. Each is assigned only by Fill and is null before
        /// then, which is why every SetAsModified call in the constructors comes after Fill.
        /// </summary>
        public HL7Field PatientId;
        public HL7Field InsuranceType;
        public HL7Field InsuranceTypeText;
        public HL7Field Company;
        public HL7Field Code;
        public HL7Field IngenixId;
        public HL7Field Policy;
        public HL7Field InsGroup;
        public HL7Field Address;
        public HL7Field City;
        public HL7Field State;
        public HL7Field Country;
        public HL7Field Zip;
        public HL7Field Zip4;
        public HL7Field Zip9Digits;
        public HL7Field ZipFull;
        public HL7Field Phone;
        public HL7Field Extension;
        public HL7Field Fax;
        public HL7Field EffectiveDt;
        public HL7Field ExpiresDt;
        public HL7Field InbDeductible;
        public HL7Field InbDeductibleMet;
        public HL7Field InbVerifyDate;
        public HL7Field InbVerifyStaff;
        public HL7Field InsuranceId;
        public HL7Field PatientInsuranceId;
        public HL7Field Notes;
        public HL7Field GroupName;

        /// <summary>
        /// Fields for the insured person and that person's employer. In the message constructor's
        /// first branch they get SetAsModified only when _nInsuredType equals 2.
        /// </summary>
        public HL7Field InsuredType;
        public HL7Field InsuredTypeText;
        public HL7Field iRelationship;
        public HL7Field iRelationshipPelraTo;
        public HL7Field PatientInsuredRelationshipId;
        public HL7Field iLastname;
        public HL7Field iFirstname;
        public HL7Field iMiddleInitial;
        public HL7Field iDob;
        public HL7Field iSsn;
        public HL7Field iAddress;
        public HL7Field iApt;
        public HL7Field iCity;
        public HL7Field iState;
        public HL7Field iZip;
        public HL7Field iZip4;
        public HL7Field iZip9Digits;
        public HL7Field iZipFull;
        public HL7Field Sex;
        public HL7Field iHomePhone;
        public HL7Field iCell;
        public HL7Field iOccupation;
        public HL7Field EmployeeStatus;
        public HL7Field EmployeeStatusText;
        public HL7Field iEmployer;
        public HL7Field iEmployerAddress;
        public HL7Field iEmployerCity;
        public HL7Field iEmployerState;
        public HL7Field iEmployerZip;
        public HL7Field iEmployerZip4;
        public HL7Field iEmployerZip9Digits;
        public HL7Field iEmployerZipFull;
        public HL7Field iEmployerPhone;
        public HL7Field iExt1;
        public HL7Field iEmployerFax;

        /// <summary>
        /// In the values constructor the Id2 members are set to 1 or 0 from a lookup row's Code. In
        /// the message constructor they are read straight from the message and drive the lookup the
        /// other way, from flag to row.
        /// </summary>
        public HL7Field ExternalId;
        public HL7Field InsuredAssignBenefitId;
        public HL7Field InsuredAssignBenefitId2;
        public HL7Field InsuredAssignBenefitText;
        public HL7Field PatientReleaseInformationId;
        public HL7Field PatientReleaseInformationId2;
        public HL7Field PatientReleaseInformationText;

        /// <summary>
        /// Plan classification strings. They are filled only by the values constructor, through the
        /// plan's classification id; both message paths leave them empty.
        /// </summary>
        public HL7Field PlanClassification;
        public HL7Field PlanClassificationCode;

        /// <summary>
        /// Coordination-of-benefits values, set only in the values constructor: a CO or IN marker
        /// and a priority string of 1, 2 or 3.
        /// </summary>
        public HL7Field CoordinationOfBenefits;
        public HL7Field CoordinationOfBenefitsPriority;

        /// <summary>
        /// Key names passed as the first argument to each HL7Field in Fill. Most match the member
        /// name, but InsuredAssignBenefitText and PatientReleaseInformationText map to keys without
        /// the Text suffix. When matching a key, check here rather than the member name.
        /// </summary>
        private class FIELDS
        {
            public FIELDS() { }
            public static string PatientId = "PatientId";
            public static string InsuranceType = "InsuranceType";
            public static string InsuranceTypeText = "InsuranceTypeText";
            public static string Company = "Company";
            public static string Code = "Code";
            public static string IngenixId = "IngenixId";
            public static string Policy = "Policy";
            public static string InsGroup = "InsGroup";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Zip9Digits = "Zip9Digits";
            public static string ZipFull = "ZipFull";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string Extension = "Extension";
            public static string EffectiveDt = "EffectiveDt";
            public static string ExpiresDt = "ExpiresDt";
            public static string InbDeductible = "InbDeductible";
            public static string InbDeductibleMet = "InbDeductibleMet";
            public static string InbVerifyDate = "InbVerifyDate";
            public static string InbVerifyStaff = "InbVerifyStaff";
            public static string InsuranceId = "InsuranceId";
            public static string PatientInsuranceId = "PatientInsuranceId";
            public static string Notes = "Notes";
            public static string GroupName = "GroupName";
            public static string InsuredType = "InsuredType";
            public static string InsuredTypeText = "InsuredTypeText";
            public static string iRelationship = "iRelationship";
            public static string iRelationshipPelraTo = "iRelationshipPelraTo";
            public static string PatientInsuredRelationshipId = "PatientInsuredRelationshipId";
            public static string iLastname = "iLastname";
            public static string iFirstname = "iFirstname";
            public static string iMiddleInitial = "iMiddleInitial";
            public static string iDob = "iDob";
            public static string iSsn = "iSsn";
            public static string iAddress = "iAddress";
            public static string iApt = "iApt";
            public static string iCity = "iCity";
            public static string iState = "iState";
            public static string iZip = "iZip";
            public static string iZip4 = "iZip4";
            public static string iZip9Digits = "iZip9Digits";
            public static string iZipFull = "iZipFull";
            public static string Sex = "Sex";
            public static string iHomePhone = "iHomePhone";
            public static string iCell = "iCell";
            public static string iOccupation = "iOccupation";
            public static string EmployeeStatus = "EmployeeStatus";
            public static string EmployeeStatusText = "EmployeeStatusText";
            public static string iEmployer = "iEmployer";
            public static string iEmployerAddress = "iEmployerAddress";
            public static string iEmployerCity = "iEmployerCity";
            public static string iEmployerState = "iEmployerState";
            public static string iEmployerZip = "iEmployerZip";
            public static string iEmployerZip4 = "iEmployerZip4";
            public static string iEmployerZip9Digits = "iEmployerZip9Digits";
            public static string iEmployerZipFull = "iEmployerZipFull";
            public static string iEmployerPhone = "iEmployerPhone";
            public static string iExt1 = "iExt1";
            public static string iEmployerFax = "iEmployerFax";
            public static string ExternalId = "ExternalId";
            public static string InsuredAssignBenefitId = "InsuredAssignBenefitId";
            public static string InsuredAssignBenefitId2 = "InsuredAssignBenefitId2";
            public static string InsuredAssignBenefitText = "InsuredAssignBenefit";
            public static string PatientReleaseInformationId = "PatientReleaseInformationId";
            public static string PatientReleaseInformationId2 = "PatientReleaseInformationId2";
            public static string PatientReleaseInformationText = "PatientReleaseInformation";

            public static string PlanClassification = "PlanClassification";
            public static string PlanClassificationCode = "PlanClassificationCode";

            public static string CoordinationOfBenefits = "CoordinationOfBenefits";
            public static string CoordinationOfBenefitsPriority = "CoordinationOfBenefitsPriority";
        }

        /// <summary>
        /// Readable labels passed as the second argument in Fill. Labels are not unique: Zip and
        /// Zip9Digits share one label, as do each Id and Id2 pair. A label therefore cannot stand
        /// in for a key.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public FIELDS_DESCRIPTION() { }
            public static string PatientId = "Patient Id";
            public static string InsuranceType = "Type";
            public static string InsuranceTypeText = "Type Text";
            public static string Company = "Company";
            public static string Code = "Code";
            public static string IngenixId = "IngenixId";
            public static string Policy = "Policy or ID #";
            public static string InsGroup = "Group #";
            public static string Address = "Address";
            public static string City = "City";
            public static string State = "State";
            public static string Country = "Country";
            public static string Zip = "Zip";
            public static string Zip4 = "Zip4";
            public static string Zip9Digits = "Zip";
            public static string ZipFull = "Full Zip";
            public static string Phone = "Phone";
            public static string Fax = "Fax";
            public static string Extension = "Extension";
            public static string EffectiveDt = "Effective Date";
            public static string ExpiresDt = "Expires Date";
            public static string InbDeductible = "In-Network Benefits Deductible";
            public static string InbDeductibleMet = "In-Network Benefits Deductible Met";
            public static string InbVerifyDate = "In-Network Benefits Verify Date";
            public static string InbVerifyStaff = "In-Network Benefits Verify Staff";
            public static string InsuranceId = "Insurance Plan Id";
            public static string PatientInsuranceId = "Patient Insurance Id";
            public static string Notes = "Notes";
            public static string GroupName = "Group Name";
            public static string InsuredType = "Insured Type";
            public static string InsuredTypeText = "Insured Type Text";
            public static string iRelationship = "Insured Relationship";
            public static string iRelationshipPelraTo = "Insured Relationship PelraTo";
            public static string PatientInsuredRelationshipId = "Patient Insured Relationship Id";
            public static string iLastname = "Insured Last Name";
            public static string iFirstname = "Insured First Name";
            public static string iMiddleInitial = "Insured Middle Initial";
            public static string iDob = "Insured DOB";
            public static string iSsn = "Insured SSN";
            public static string iAddress = "Insured Address";
            public static string iApt = "Insured Apt #";
            public static string iCity = "Insured City";
            public static string iState = "Insured State";
            public static string iZip = "Insured Zip";
            public static string iZip4 = "Insured Zip4";
            public static string iZip9Digits = "Insured Zip";
            public static string iZipFull = "Insured Full Zip";
            public static string Sex = "Insured Sex";
            public static string iHomePhone = "Insured Home Phone";
            public static string iCell = "Insured Cell Phone";
            public static string iOccupation = "Insured Occupation";
            public static string EmployeeStatus = "Insured Employee Status";
            public static string EmployeeStatusText = "Insured Employee Status Text";
            public static string iEmployer = "Insured Employer";
            public static string iEmployerAddress = "Insured Employer Address";
            public static string iEmployerCity = "Insured Employer City";
            public static string iEmployerState = "Insured Employer State";
            public static string iEmployerZip = "Insured Employer Zip";
            public static string iEmployerZip4 = "Insured Employer Zip4";
            public static string iEmployerZip9Digits = "Insured Employer Zip";
            public static string iEmployerZipFull = "Insured Employer Full Zip";
            public static string iEmployerPhone = "Insured Employer Phone";
            public static string iExt1 = "Insured Employer Phone Extension";
            public static string iEmployerFax = "Insured Employer Fax";
            public static string ExternalId = "External Id";
            public static string InsuredAssignBenefitId = "Insured Assign Benefit Id";
            public static string InsuredAssignBenefitId2 = "Insured Assign Benefit Id";
            public static string InsuredAssignBenefitText = "Insured Assign Benefit";
            public static string PatientReleaseInformationId = "Patient Release Information Id";
            public static string PatientReleaseInformationId2 = "Patient Release Information Id";
            public static string PatientReleaseInformationText = "Patient Release Information";

            public static string PlanClassification = "PlanClassification";
            public static string PlanClassificationCode = "PlanClassificationCode";

            public static string CoordinationOfBenefits = "CoordinationOfBenefits";
            public static string CoordinationOfBenefitsPriority = "CoordinationOfBenefitsPriority";
        }

        /// <summary>
        /// Points the base at the PatientInsurance table and its PatientInsuranceId column. Both
        /// constructors call it before anything else, so table and idField are set before id is
        /// assigned or Fill runs.
        /// </summary>
        private void Initialize()
        {
            this.table = "PatientInsurance";
            this.idField = "PatientInsuranceId";
        }

        /// <summary>
        /// Backing values, public and read by Fill. Strings start empty and numbers at 0, so a
        /// value a constructor never sets still reaches Fill as empty or zero rather than null.
        /// </summary>
        public int _nPatientId = 0;
        public int _nInsuranceType = 0;
        /// <summary>
        /// Mirrors _nInsuranceType. The values constructor derives this text from the id, and the
        /// message constructor derives the id from this text.
        /// </summary>
        public string _strInsuranceTypeText = "";
        public string _strCompany = "";
        public string _strCode = "";
        public string _strIngenixId = "";
        public string _strPolicy = "";
        public string _strInsGroup = "";
        public string _strAddress = "";
        public string _strCity = "";
        public string _strState = "";
        public string _strCountry = "";
        public string _strZip = "";
        public string _strZip4 = "";
        public string _strZip9Digits = "";
        public string _strZipFull = "";
        public string _strPhone = "";
        public string _strExtension = "";
        public string _strFax = "";
        /// <summary>
        /// 1900-01-01 is the unset date. In the message constructor a date whose parse fails keeps
        /// it, and the second branch flags a date only when its Year is above 1900.
        /// </summary>
        public DateTime _dtEffectiveDt = new DateTime(1900, 1, 1);
        public DateTime _dtExpiresDt = new DateTime(1900, 1, 1);
        public double _dInbDeductible = 0;
        public double _dInbDeductibleMet = 0;
        public DateTime _dtInbVerifyDate = new DateTime(1900, 1, 1);
        public string _strInbVerifyStaff = "";
        public int _nInsuranceId = 0;
        public int _nPatientInsuranceId = 0;
        public string _strNotes = "";
        public string _strGroupName = "";

        public int _nInsuredType = 0;
        public string _strInsuredTypeText = "";
        /// <summary>
        /// Holds free relationship text or a list description. The next field holds the SELF,
        /// CHILD, SPOUSE or OTHER category that the values constructor derives from it.
        /// </summary>
        public string _strInsuredRelationship = "";
        public string _strInsuredRelationshipPelraTo = "";
        public int _nPatientInsuredRelationshipId = 0;
        public string _strInsuredLastname = "";
        public string _strInsuredFirstname = "";
        public string _strInsuredMiddleInitial = "";
        public DateTime _dtInsuredDob = new DateTime(1900, 1, 1);
        public string _strInsuredSsn = "";
        public string _strInsuredAddress = "";
        public string _strInsuredApt = "";
        public string _strInsuredCity = "";
        public string _strInsuredState = "";
        public string _strInsuredZip = "";
        public string _strInsuredZip4 = "";
        public string _strInsuredZip9Digits = "";
        public string _strInsuredZipFull = "";
        /// <summary>
        /// A space is the unset value for the single-character sex and employee status.
        /// </summary>
        public char _cInsuredSex = ' ';
        public string _strInsuredHomePhone = "";
        public string _strInsuredCell = "";
        public string _strInsuredOccupation = "";
        public char _cInsuredEmployeeStatus = ' ';
        public string _strInsuredEmployeeStatusText = "";
        public string _strInsuredEmployer = "";
        public string _strInsuredEmployerAddress = "";
        public string _strInsuredEmployerCity = "";
        public string _strInsuredEmployerState = "";
        public string _strInsuredEmployerZip = "";
        public string _strInsuredEmployerZip4 = "";
        public string _strInsuredEmployerZip9Digits = "";
        public string _strInsuredEmployerZipFull = "";
        public string _strInsuredEmployerPhone = "";
        public string _strInsuredEmployerPhoneExtension = "";
        public string _strInsuredEmployerFax = "";

        public int _nExternalId = 0;
        public int _nInsuredAssignBenefit = 0;
        public int _nInsuredAssignBenefit2 = 0;
        public string _strInsuredAssignBenefit = "";
        public int _nPatientReleaseInformation = 0;
        public int _nPatientReleaseInformation2 = 0;
        public string _strPatientReleaseInformation = "";

        public string _strPlanClassification = "";
        public string _strPlanClassificationCode = "";

        public string _strCoordinationOfBenefits = "";
        public string _strCoordinationOfBenefitsPriority = "";

        /// <summary>
        /// Builds the segment from caller values, adds every derived value, and then calls Fill. It
        /// makes several DataAccessClient lookups: the insurance type's description and code, the
        /// assign-benefit and release-information rows, the insurance plan and its classification,
        /// and the patient's insurance count. strNotes and strInsuredRelationship are dereferenced,
        /// and the zip strings go to Regex.IsMatch, which throws on null, so none of them may be
        /// null.
        /// </summary>
        public HL7PatientInsuranceSegment(int nPatientId, int nInsuranceType, string strCompany, string strCode, string strPolicy, string strInsGroup, string strAddress, string strCity, string strState, string strCountry, string strZip, string strZip4, string strPhone, string strExtension, string strFax, DateTime dtEffectiveDt, DateTime dtExpiresDt, double dInbDeductible, double dInbDeductibleMet, DateTime dtInbVerifyDate, string strInbVerifyStaff, int nInsuranceId, int nPatientInsuranceId, string strNotes, string strGroupName, int nInsuredType, string strInsuredRelationship, int nPatientInsuredRelationshipId, string strInsuredLastname, string strInsuredFirstname, string strInsuredMiddleInitial, DateTime dtInsuredDob, string strInsuredSsn, string strInsuredAddress, string strInsuredApt, string strInsuredCity, string strInsuredState, string strInsuredZip, string strInsuredZip4, char cInsuredSex, string strInsuredHomePhone, string strInsuredCell, string strInsuredOccupation, char cInsuredEmployeeStatus, string strInsuredEmployer, string strInsuredEmployerAddress, string strInsuredEmployerCity, string strInsuredEmployerState, string strInsuredEmployerZip, string strInsuredEmployerZip4, string strInsuredEmployerPhone, string strInsuredEmployerPhoneExtension, string strInsuredEmployerFax, int nExternalId, int nInsuredAssignBenefitId, int nPatientReleaseInformationId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            this.Initialize();

            // id and _nPatientInsuranceId take the same parameter. id goes to the base, and the
            // other feeds the PatientInsuranceId field in Fill.
            this.id = nPatientInsuranceId;
            this._nPatientId = nPatientId;
            this._nInsuranceType = nInsuranceType;
            // The type text is looked up from the type id rather than passed in, so it always
            // matches the list entry for nInsuranceType.
            this._strInsuranceTypeText = this._dataAccessClient.ListPatientInsuranceTypes.GetDescriptionById(this._nInsuranceType);
            this._strCompany = strCompany;
            this._strCode = strCode;
            this._strPolicy = strPolicy;
            this._strInsGroup = strInsGroup;
            this._strAddress = strAddress;
            this._strCity = strCity;
            this._strState = strState;
            this._strCountry = strCountry;
            this._strZip = strZip;
            this._strZip4 = strZip4;
            // The full zip is a plain concatenation with no separator: 12345 and 6789 give
            // 123456789, and an empty Zip4 leaves it equal to Zip.
            this._strZipFull = this._strZip + this._strZip4;
            this._strPhone = strPhone;
            this._strExtension = strExtension;
            this._strFax = strFax;
            this._dtEffectiveDt = dtEffectiveDt;
            this._dtExpiresDt = dtExpiresDt;
            this._dInbDeductible = dInbDeductible;
            this._dInbDeductibleMet = dInbDeductibleMet;
            this._dtInbVerifyDate = dtInbVerifyDate;
            this._strInbVerifyStaff = strInbVerifyStaff;
            this._nInsuranceId = nInsuranceId;
            this._nPatientInsuranceId = nPatientInsuranceId;
            // Flattens line breaks into spaces. Environment.NewLine and \r\n are replaced first so
            // that a CRLF pair becomes one space; replacing a lone \r or \n first would leave two
            // spaces. For example, "a\r\nb" becomes "a b" and "a\nb\rc" becomes "a b c".
            this._strNotes = strNotes.Replace(Environment.NewLine, " ");
            this._strNotes = this._strNotes.Replace("\r\n", " ");
            this._strNotes = this._strNotes.Replace("\r", " ");
            this._strNotes = this._strNotes.Replace("\n", " ");
            this._strGroupName = strGroupName;

            this._nInsuredType = nInsuredType;
            // The insured type text comes from a base helper keyed by the type number, not from
            // the caller.
            this._strInsuredTypeText = this.getPatientInsuredTypeText(this._nInsuredType);
            this._strInsuredRelationship = strInsuredRelationship;
            this._nPatientInsuredRelationshipId = nPatientInsuredRelationshipId;
            this._strInsuredLastname = strInsuredLastname;
            this._strInsuredFirstname = strInsuredFirstname;
            this._strInsuredMiddleInitial = strInsuredMiddleInitial;
            this._dtInsuredDob = dtInsuredDob;
            this._strInsuredSsn = strInsuredSsn;
            this._strInsuredAddress = strInsuredAddress;
            this._strInsuredApt = strInsuredApt;
            this._strInsuredCity = strInsuredCity;
            this._strInsuredState = strInsuredState;
            this._strInsuredZip = strInsuredZip;
            this._strInsuredZip4 = strInsuredZip4;
            // Same separator-free concatenation as the plan zip.
            this._strInsuredZipFull = this._strInsuredZip + this._strInsuredZip4;
            this._cInsuredSex = cInsuredSex;
            this._strInsuredHomePhone = strInsuredHomePhone;
            this._strInsuredCell = strInsuredCell;
            this._strInsuredOccupation = strInsuredOccupation;
            this._cInsuredEmployeeStatus = cInsuredEmployeeStatus;
            // The status char is turned into a one-character string for the base text lookup, so
            // the space default is passed as " ".
            this._strInsuredEmployeeStatusText = this.getPatientEmployerAddressEmployeeStatusText(this._cInsuredEmployeeStatus.ToString());
            this._strInsuredEmployer = strInsuredEmployer;
            this._strInsuredEmployerAddress = strInsuredEmployerAddress;
            this._strInsuredEmployerCity = strInsuredEmployerCity;
            this._strInsuredEmployerState = strInsuredEmployerState;
            this._strInsuredEmployerZip = strInsuredEmployerZip;
            this._strInsuredEmployerZip4 = strInsuredEmployerZip4;
            // Same concatenation for the employer zip.
            this._strInsuredEmployerZipFull = this._strInsuredEmployerZip + this._strInsuredEmployerZip4;
            this._strInsuredEmployerPhone = strInsuredEmployerPhone;
            this._strInsuredEmployerPhoneExtension = strInsuredEmployerPhoneExtension;
            this._strInsuredEmployerFax = strInsuredEmployerFax;

            this._nExternalId = nExternalId;

            // The id is kept as given, and the lookup below only derives the description and the
            // 1/0 flag. When the id is 0 or negative, or no row is found, the text stays empty and
            // the flag ends at 0.
            this._nInsuredAssignBenefit = nInsuredAssignBenefitId;
            string strIABCode = "";
            if (nInsuredAssignBenefitId > 0)
            {
                DataRow drow = this._dataAccessClient.ListInsuredAssignBenefits.GetById(nInsuredAssignBenefitId);
                if (drow != null)
                {
                    strIABCode = Convert.ToString(drow["Code"]);
                    this._strInsuredAssignBenefit = Convert.ToString(drow["Description"]);
                }
            }
            // The code is upper-cased, so Y and y both give 1. Any other code, including the empty
            // default, gives 0.
            if (strIABCode.ToUpper() == "Y")
                this._nInsuredAssignBenefit2 = 1;
            else
                this._nInsuredAssignBenefit2 = 0;

            // Same pattern as assign-benefit: keep the id, derive the description and a 1/0 flag
            // from the row.
            this._nPatientReleaseInformation = nPatientReleaseInformationId;
            string strPRICode = "";
            if (nPatientReleaseInformationId > 0)
            {
                DataRow drow = this._dataAccessClient.ListPatientReleaseInformations.GetById(nPatientReleaseInformationId);
                if (drow != null)
                {
                    strPRICode = Convert.ToString(drow["Code"]);
                    this._strPatientReleaseInformation = Convert.ToString(drow["Description"]);
                }
            }
            // Unlike the assign-benefit check, the code is compared as it is, so only an
            // upper-case Y gives 1.
            if (strPRICode == "Y")
                this._nPatientReleaseInformation2 = 1;
            else
                this._nPatientReleaseInformation2 = 0;

            // The nine-digit zip is built only from digits. Zip must be exactly five digits, and
            // Zip4 is appended only when it is exactly four. 12345 with 6789 gives 123456789,
            // 12345 with 67 gives 12345, and 1234 leaves it empty whatever Zip4 holds.
            if (Regex.IsMatch(strZip, @"^\d\d\d\d\d$"))
            {
                this._strZip9Digits = strZip;
                if (Regex.IsMatch(strZip4, @"^\d\d\d\d$"))
                    this._strZip9Digits += strZip4;
            }

            // Folds the free-text relationship into four categories, ignoring case. Empty or self
            // gives SELF, child gives CHILD, spouse gives SPOUSE, and anything else, such as
            // Parent, gives OTHER. Only exact words match, so "Self " with a trailing space
            // becomes OTHER.
            if (strInsuredRelationship == "" || strInsuredRelationship.ToUpper() == "SELF")
                this._strInsuredRelationshipPelraTo = "SELF";
            else
            {
                if (strInsuredRelationship.ToUpper() == "CHILD")
                    this._strInsuredRelationshipPelraTo = "CHILD";
                else
                {
                    if (strInsuredRelationship.ToUpper() == "SPOUSE")
                        this._strInsuredRelationshipPelraTo = "SPOUSE";
                    else
                        this._strInsuredRelationshipPelraTo = "OTHER";
                }
            }

            // Same five-plus-four digit rule for the insured's zip.
            if (Regex.IsMatch(strInsuredZip, @"^\d\d\d\d\d$"))
            {
                this._strInsuredZip9Digits = strInsuredZip;
                if (Regex.IsMatch(strInsuredZip4, @"^\d\d\d\d$"))
                    this._strInsuredZip9Digits += strInsuredZip4;
            }

            // Same rule again for the employer's zip.
            if (Regex.IsMatch(strInsuredEmployerZip, @"^\d\d\d\d\d$"))
            {
                this._strInsuredEmployerZip9Digits = strInsuredEmployerZip;
                if (Regex.IsMatch(strInsuredEmployerZip4, @"^\d\d\d\d$"))
                    this._strInsuredEmployerZip9Digits += strInsuredEmployerZip4;
            }

            // nTempInt holds the plan's classification id. It stays 0 when the plan row is
            // missing, and that skips the classification lookup below.
            int nTempInt = 0;
            // The plan row is fetched by _nInsuranceId even when that id is 0. A null result
            // leaves the plan-derived string and the classification strings empty.
            DataRow drInsurance = this._dataAccessClient.InsurancePlans.GetById(this._nInsuranceId);
            if (drInsurance != null)
            {
                this._strIngenixId = Convert.ToString(drInsurance["IngenixPlanId"]);
                nTempInt = Convert.ToInt32(drInsurance["PlanClassificationId"]);
            }

            if (nTempInt > 0)
            {
                // The classification row supplies both classification strings, from its Code and
                // Description columns.
                DataRow drow = this._dataAccessClient.ListInsurancePlanClassifications.GetById(nTempInt);
                if (drow != null)
                {
                    this._strPlanClassification = Convert.ToString(drow["Code"]);
                    this._strPlanClassificationCode = Convert.ToString(drow["Description"]);
                }
            }

            // More than one insurance row for the patient gives CO; zero or one gives IN. The
            // count is read at construction time, so it reflects the table as it stands then.
            this._strCoordinationOfBenefits = (this._dataAccessClient.PatientInsurance.GetCountByPatientId(this._nPatientId) > 1 ? "CO" : "IN");
            // The priority comes from the insurance type's code: P gives 1, S gives 2 and T gives
            // 3. The three independent ifs test one value, so at most one matches, and any other
            // code leaves the priority empty.
            string strTempCode = this._dataAccessClient.ListPatientInsuranceTypes.GetCodeById(this._nInsuranceType);
            if (strTempCode == "P")
                this._strCoordinationOfBenefitsPriority = "1";

            if (strTempCode == "S")
                this._strCoordinationOfBenefitsPriority = "2";

            if (strTempCode == "T")
                this._strCoordinationOfBenefitsPriority = "3";

            // Fill runs last because it reads every backing value, including the derived ones
            // above. Calling it earlier would wrap the defaults instead.
            this.Fill();
        }

        /// <summary>
        /// Builds the segment from an HL7 message for a known patient. ocurrence is passed to every
        /// getHL7Field call so that all reads target the same repetition of the segment. The
        /// server's service type picks one of two field layouts, and each layout has its own rule
        /// for which fields get SetAsModified after Fill. nPatientId is stored as given, and the
        /// row id is resolved from the database when the message does not supply it.
        /// </summary>
        public HL7PatientInsuranceSegment(string messageText, int ocurrence, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            this.Initialize();

            // Loads the message text; every getHL7Field read below comes after this call.
            this.setHL7MessageLines(messageText);
            this._nPatientId = nPatientId;
            // Branch for the service type tested here. It reads IN1 and IN2 by field and component
            // index, splits zips, strips phones, converts texts to list ids, and then resolves the
            // plan and the row.
            if (hl7MessageServer.servicetype == (int)ServiceType.NewCropHL7Service)
            {
                // Field 3 carries two ids, in components 0 and 1. Each conversion sits inside an
                // empty catch, so a blank or non-numeric value leaves the id at 0 instead of
                // stopping the parse.
                try { this._nExternalId = Convert.ToInt32(getHL7Field("IN1", 3, 0, ocurrence)); } catch { }
                try { this._nPatientInsuranceId = Convert.ToInt32(getHL7Field("IN1", 3, 1, ocurrence)); } catch { }
                this._strCompany = getHL7Field("IN1", 4, 0, ocurrence);
                this._strAddress = getHL7Field("IN1", 5, 0, ocurrence);
                this._strCity = getHL7Field("IN1", 5, 2, ocurrence);
                this._strState = getHL7Field("IN1", 5, 3, ocurrence);
                // The full zip arrives in one component and is split at five characters. 123456789
                // gives Zip 12345 and Zip4 6789, and 1234 gives Zip 1234 with an empty Zip4. An
                // empty value leaves both empty, and Zip9Digits is not computed on this path.
                this._strZipFull = getHL7Field("IN1", 5, 4, ocurrence);
                if (this._strZipFull != "")
                {
                    if (this._strZipFull.Length <= 5)
                    {
                        this._strZip = this._strZipFull;
                    }
                    else if (this._strZipFull.Length > 5)
                    {
                        this._strZip = this._strZipFull.Substring(0, 5);
                        this._strZip4 = this._strZipFull.Substring(5);
                    }
                }
                // Parentheses and hyphens are removed from fax and phone, but spaces are kept:
                // (555) 123-4567 becomes 555 1234567.
                this._strFax = getHL7Field("IN1", 7, 5, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                this._strPhone = getHL7Field("IN1", 7, 6, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                this._strExtension = getHL7Field("IN1", 7, 7, ocurrence);
                this._strInsGroup = getHL7Field("IN1", 8, 0, ocurrence);
                this._strGroupName = getHL7Field("IN1", 9, 0, ocurrence);
                // Dates must be exactly yyyyMMdd. Anything else, including an empty field, is
                // swallowed and leaves 1900-01-01. ParseExact with a null provider uses the
                // current culture.
                try { this._dtEffectiveDt = DateTime.ParseExact(getHL7Field("IN1", 12, 0, ocurrence), "yyyyMMdd", null); } catch { }
                try { this._dtExpiresDt = DateTime.ParseExact(getHL7Field("IN1", 13, 0, ocurrence), "yyyyMMdd", null); } catch { }
                // The type arrives as text and is mapped back to an id by its description. Empty
                // text leaves the type at 0.
                this._strInsuranceTypeText = getHL7Field("IN1", 15, 0, ocurrence);
                if (this._strInsuranceTypeText != "")
                {
                    this._nInsuranceType = this._dataAccessClient.ListPatientInsuranceTypes.GetIdByDescription(this._strInsuranceTypeText);
                }
                this._strInsuredLastname = getHL7Field("IN1", 16, 0, ocurrence);
                this._strInsuredFirstname = getHL7Field("IN1", 16, 1, ocurrence);
                this._strInsuredMiddleInitial = getHL7Field("IN1", 16, 2, ocurrence);
                // In field 17, component 0 is the insured type text and component 1 the
                // relationship text. A base helper maps the type text to a number.
                this._strInsuredTypeText = getHL7Field("IN1", 17, 0, ocurrence);
                this._strInsuredRelationship = getHL7Field("IN1", 17, 1, ocurrence);
                if (this._strInsuredTypeText != "")
                {
                    this._nInsuredType = this.getPatientInsuredTypeByText(this._strInsuredTypeText);
                }
                // A positive id in component 2 wins, and its list description replaces the
                // relationship text. Otherwise the text is kept, and only when _nInsuredType is 2
                // is it turned into an id by description. For any other insured type the id stays
                // 0.
                try { this._nPatientInsuredRelationshipId = Convert.ToInt32(getHL7Field("IN1", 17, 2, ocurrence)); } catch { }
                if (this._nPatientInsuredRelationshipId > 0)
                {
                    this._strInsuredRelationship = this._dataAccessClient.ListRelationships.GetDescriptionById(this._nPatientInsuredRelationshipId);
                }
                else
                {
                    this._strInsuredRelationship = getHL7Field("IN1", 17, 1, ocurrence);
                    if (this._nInsuredType == 2)
                    {
                        this._nPatientInsuredRelationshipId = this._dataAccessClient.ListRelationships.GetIdByDescription(this._strInsuredRelationship);
                    }
                }
                try { this._dtInsuredDob = DateTime.ParseExact(getHL7Field("IN1", 18, 0, ocurrence), "yyyyMMdd", null); } catch { }
                this._strInsuredAddress = getHL7Field("IN1", 19, 0, ocurrence);
                this._strInsuredApt = getHL7Field("IN1", 19, 1, ocurrence);
                this._strInsuredCity = getHL7Field("IN1", 19, 2, ocurrence);
                this._strInsuredState = getHL7Field("IN1", 19, 3, ocurrence);
                // Same five-character split for the insured's full zip.
                this._strInsuredZipFull = getHL7Field("IN1", 19, 4, ocurrence);
                if (this._strInsuredZipFull != "")
                {

                    if (this._strInsuredZipFull.Length <= 5)
                    {
                        this._strInsuredZip = this._strInsuredZipFull;
                    }
                    else if (this._strInsuredZipFull.Length > 5)
                    {
                        this._strInsuredZip = this._strInsuredZipFull.Substring(0, 5);
                        this._strInsuredZip4 = this._strInsuredZipFull.Substring(5);
                    }
                }
                // On this path Code and Policy come from fields 35 and 36. The other branch reads
                // Code from field 3 instead.
                this._strCode = getHL7Field("IN1", 35, 0, ocurrence);
                this._strPolicy = getHL7Field("IN1", 36, 0, ocurrence);
                // Employee status arrives as text and a base helper reduces it to the status char.
                // Empty text leaves the space default.
                this._strInsuredEmployeeStatusText = getHL7Field("IN1", 42, 0, ocurrence);
                if (this._strInsuredEmployeeStatusText != "")
                {
                    this._cInsuredEmployeeStatus = this.getPatientEmployerAddressEmployeeStatusByText(this._strInsuredEmployeeStatusText);
                }
                // Sex is taken only when the field is exactly one character. Empty values, or
                // longer ones such as MALE, leave the space default.
                string strSex = getHL7Field("IN1", 43, 0, ocurrence);
                if (strSex != "" && strSex.Length == 1)
                {
                    this._cInsuredSex = strSex[0];
                }
                this._strInsuredEmployerAddress = getHL7Field("IN1", 44, 0, ocurrence);
                this._strInsuredEmployerCity = getHL7Field("IN1", 44, 2, ocurrence);
                this._strInsuredEmployerState = getHL7Field("IN1", 44, 3, ocurrence);
                // Same five-character split for the employer's full zip.
                this._strInsuredEmployerZipFull = getHL7Field("IN1", 44, 4, ocurrence);
                if (this._strInsuredEmployerZipFull != "")
                {

                    if (this._strInsuredEmployerZipFull.Length <= 5)
                    {
                        this._strInsuredEmployerZip = this._strInsuredEmployerZipFull;
                    }
                    else if (this._strInsuredEmployerZipFull.Length > 5)
                    {
                        this._strInsuredEmployerZip = this._strInsuredEmployerZipFull.Substring(0, 5);
                        this._strInsuredEmployerZip4 = this._strInsuredEmployerZipFull.Substring(5);
                    }
                }
                // Notes are taken as given; unlike the values constructor, this path does not
                // flatten line breaks.
                this._strNotes = getHL7Field("IN1", 50, 0, ocurrence);
                // The flag drives the lookup backwards. A flag of 1 selects code Y, and any other
                // value, including 0 after a failed parse, selects N. The matching row supplies
                // the id and description, and if none matches both keep their defaults.
                try { this._nInsuredAssignBenefit2 = Convert.ToInt32(getHL7Field("IN1", 51, 0, ocurrence)); } catch { }
                string strIABCode = (this._nInsuredAssignBenefit2 == 1 ? "Y" : "N");
                DataRow drow = this._dataAccessClient.ListInsuredAssignBenefits.GetByCode(strIABCode);
                if (drow != null)
                {
                    this._nInsuredAssignBenefit = Convert.ToInt32(drow["InsuredAssignBenefitId"]);
                    this._strInsuredAssignBenefit = Convert.ToString(drow["Description"]);
                }
                // Release information is looked up only for a positive flag: 1 selects code Y, and
                // 2 or more selects I. A flag of 0, or a failed parse, skips the lookup and leaves
                // the id and text unset.
                try { this._nPatientReleaseInformation2 = Convert.ToInt32(getHL7Field("IN1", 52, 0, ocurrence)); } catch { }
                if (this._nPatientReleaseInformation2 > 0)
                {
                    string strPRICode = (this._nPatientReleaseInformation2 == 1 ? "Y" : "I");
                    DataRow drow2 = this._dataAccessClient.ListPatientReleaseInformations.GetByCode(strPRICode);
                    if (drow2 != null)
                    {
                        this._nPatientReleaseInformation = Convert.ToInt32(drow2["PatientReleaseInformationId"]);
                        this._strPatientReleaseInformation = Convert.ToString(drow2["Description"]);
                    }
                }
                // IN2 is read with the same occurrence index as IN1, so the two segments are
                // paired by position.
                this._strInsuredSsn = getHL7Field("IN2", 3, 0, ocurrence);
                // The employer name comes from IN2, while the employer address, city, state and
                // zip come from IN1 field 44.
                this._strInsuredEmployer = getHL7Field("IN2", 4, 0, ocurrence);
                this._strInsuredOccupation = getHL7Field("IN2", 47, 0, ocurrence);
                // In field 64, component 0 is the home phone and component 1 the cell. Both get
                // the same character stripping as the IN1 phones.
                this._strInsuredHomePhone = getHL7Field("IN2", 64, 0, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                this._strInsuredCell = getHL7Field("IN2", 64, 1, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                this._strInsuredEmployerPhone = getHL7Field("IN2", 65, 0, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                this._strInsuredEmployerPhoneExtension = getHL7Field("IN2", 65, 1, ocurrence);
                this._strInsuredEmployerFax = getHL7Field("IN2", 65, 2, ocurrence).Replace("(", "").Replace(")", "").Replace("-", "");
                // The plan id is looked up only when company, address and city are all present;
                // otherwise it stays 0.
                if (this._strCompany != "" && this._strAddress != "" && this._strCity != "")
                {
                    this._nInsuranceId = this._dataAccessClient.InsurancePlans.GetIdByCompany(this._strCompany, this._strAddress, this._strCity);
                }
                // When the message carries an external id but no row id, the row is found by
                // patient and external id. A row id from the message takes precedence and skips
                // this lookup.
                if (this._nExternalId > 0 && this._nPatientInsuranceId <= 0)
                {
                    this._nPatientInsuranceId = this._dataAccessClient.PatientInsurance.GetIdByPatientIdAndExternalId(this._nPatientId, this._nExternalId);
                }
                // id is set before Fill so the base holds the resolved row id, which is 0 when
                // nothing was found.
                this.id = this._nPatientInsuranceId;
                // Fill must come before the SetAsModified calls, because the HL7Field members are
                // null until Fill assigns them.
                this.Fill();
                // On this path the plan, policy, benefit, release, relationship and type fields
                // get SetAsModified whatever their content, including empty or zero values.
                this.InsuranceId.SetAsModified();
                this.InsuranceType.SetAsModified();
                this.Company.SetAsModified();
                this.Code.SetAsModified();
                this.Policy.SetAsModified();
                this.InsGroup.SetAsModified();
                this.EffectiveDt.SetAsModified();
                this.ExpiresDt.SetAsModified();
                this.Address.SetAsModified();
                this.City.SetAsModified();
                this.State.SetAsModified();
                this.Zip.SetAsModified();
                this.Zip4.SetAsModified();
                this.Phone.SetAsModified();
                this.Extension.SetAsModified();
                this.Fax.SetAsModified();
                this.Notes.SetAsModified();
                this.GroupName.SetAsModified();
                this.ExternalId.SetAsModified();
                this.InsuredAssignBenefitId.SetAsModified();
                this.PatientReleaseInformationId.SetAsModified();
                this.iRelationship.SetAsModified();
                this.PatientInsuredRelationshipId.SetAsModified();
                this.InsuredType.SetAsModified();
                this.InsuredTypeText.SetAsModified();
                // The insured person's own fields get SetAsModified only for insured type 2. For
                // any other type Fill still builds them, but they are not flagged.
                if (this._nInsuredType == 2)
                {
                    this.iLastname.SetAsModified();
                    this.iFirstname.SetAsModified();
                    this.iMiddleInitial.SetAsModified();
                    this.iDob.SetAsModified();
                    this.Sex.SetAsModified();
                    this.iSsn.SetAsModified();
                    this.iAddress.SetAsModified();
                    this.iApt.SetAsModified();
                    this.iCity.SetAsModified();
                    this.iState.SetAsModified();
                    this.iZip.SetAsModified();
                    this.iZip4.SetAsModified();
                    this.iHomePhone.SetAsModified();
                    this.iCell.SetAsModified();
                    this.iOccupation.SetAsModified();
                    this.EmployeeStatus.SetAsModified();
                    this.iEmployer.SetAsModified();
                    this.iEmployerAddress.SetAsModified();
                    this.iEmployerCity.SetAsModified();
                    this.iEmployerState.SetAsModified();
                    this.iEmployerZip.SetAsModified();
                    this.iEmployerZip4.SetAsModified();
                    this.iEmployerPhone.SetAsModified();
                    this.iExt1.SetAsModified();
                    this.iEmployerFax.SetAsModified();
                }
            }
            else
            {
                // Every other service type uses a smaller field set with different indexes. Field
                // 3 feeds Code rather than ids, notes come from field 14, and fields 29, 30 and 37
                // feed the verify date, the verify staff and the deductible.
                this._strCompany = getHL7Field("IN1", 4, 0, ocurrence);
                this._strCode = getHL7Field("IN1", 3, 0, ocurrence);
                this._strPolicy = getHL7Field("IN1", 36, 0, ocurrence);
                this._strAddress = getHL7Field("IN1", 5, 0, ocurrence);
                this._strCity = getHL7Field("IN1", 5, 2, ocurrence);
                this._strState = getHL7Field("IN1", 5, 3, ocurrence);
                // The zip component goes straight into Zip without splitting, so a nine-digit
                // value stays whole in Zip.
                this._strZip = getHL7Field("IN1", 5, 4, ocurrence);
                // These dates use the 14-character yyyyMMddHHmmss format. An 8-digit date fails
                // the exact parse and keeps the 1900 default, so it is not flagged below.
                try { this._dtEffectiveDt = DateTime.ParseExact(getHL7Field("IN1", 12, 0, ocurrence), "yyyyMMddHHmmss", null); } catch { }
                try { this._dtExpiresDt = DateTime.ParseExact(getHL7Field("IN1", 13, 0, ocurrence), "yyyyMMddHHmmss", null); } catch { }
                string strTemp = getHL7Field("IN1", 37, 0, ocurrence);
                if (strTemp != "")
                {
                    try { this._dInbDeductible = Convert.ToDouble(strTemp); } catch { }
                }
                try { this._dtInbVerifyDate = DateTime.ParseExact(getHL7Field("IN1", 29, 0, ocurrence), "yyyyMMddHHmmss", null); } catch { }
                this._strInbVerifyStaff = getHL7Field("IN1", 30, 0, ocurrence);
                this._strNotes = getHL7Field("IN1", 14, 0, ocurrence);
                this._strGroupName = getHL7Field("IN1", 9, 0, ocurrence);

                // The row is resolved by patient, plan id and company. The plan id is looked up
                // only when company, address and city are all present. Otherwise it stays 0.
                if (this._strCompany != "" && this._strAddress != "" && this._strCity != "")
                {
                    this._nInsuranceId = this._dataAccessClient.InsurancePlans.GetIdByCompany(this._strCompany, this._strAddress, this._strCity);
                }
                // _nPatientInsuranceId is never read from the message on this path, so this test
                // always passes and the lookup always runs. It uses a plan id of 0 when the plan
                // lookup above was skipped.
                if (this._nPatientInsuranceId <= 0)
                {
                    this._nPatientInsuranceId = this._dataAccessClient.PatientInsurance.GetIdByPatientIdAndInsuranceId(nPatientId, this._nInsuranceId, this._strCompany);
                }
                // As in the other branch, id takes the resolved row id, or 0, before Fill.
                this.id = this._nPatientInsuranceId;
                // Fill again comes before the flagging, for the same null reason.
                this.Fill();
                // Here a field gets SetAsModified only when it carries a value: a non-empty
                // string, an amount above 0, or a date past the year 1900, which rules out the
                // 1900-01-01 default. An empty field in the message therefore leaves its field
                // unflagged.
                if (this._strCompany.Length > 0)
                    this.Company.SetAsModified();
                if (this._strCode.Length > 0)
                    this.Code.SetAsModified();
                if (this._strPolicy.Length > 0)
                    this.Policy.SetAsModified();
                if (this._strInsGroup.Length > 0)
                    this.InsGroup.SetAsModified();
                if (this._strAddress.Length > 0)
                    this.Address.SetAsModified();
                if (this._strCity.Length > 0)
                    this.City.SetAsModified();
                if (this._strState.Length > 0)
                    this.State.SetAsModified();
                if (this._strCountry.Length > 0)
                    this.Country.SetAsModified();
                if (this._strZip.Length > 0)
                    this.Zip.SetAsModified();
                if (this._strZip4.Length > 0)
                    this.Zip4.SetAsModified();
                if (this._strPhone.Length > 0)
                    this.Phone.SetAsModified();
                if (this._strFax.Length > 0)
                    this.Fax.SetAsModified();
                if (this._dtEffectiveDt.Year > 1900)
                    this.EffectiveDt.SetAsModified();
                if (this._dtExpiresDt.Year > 1900)
                    this.ExpiresDt.SetAsModified();
                if (this._dInbDeductible > 0)
                    this.InbDeductible.SetAsModified();
                if (this._dInbDeductibleMet > 0)
                    this.InbDeductibleMet.SetAsModified();
                if (this._dtInbVerifyDate.Year > 1900)
                    this.InbVerifyDate.SetAsModified();
                if (this._strInbVerifyStaff.Length > 0)
                    this.InbVerifyStaff.SetAsModified();
                // InsuranceId needs both a plan id that was found and a company name before it is
                // flagged.
                if (this._nInsuranceId > 0 && this._strCompany.Length > 0)
                    this.InsuranceId.SetAsModified();
                if (this._strNotes.Length > 0)
                    this.Notes.SetAsModified();
                if (this._strGroupName.Length > 0)
                    this.GroupName.SetAsModified();
            }
        }

        /// <summary>
        /// Creates one HL7Field per backing value, keyed from FIELDS and labelled from
        /// FIELDS_DESCRIPTION. It passes each field to addField and stores the returned field in
        /// the matching public member. The extra true argument is passed for the text, full and
        /// nine-digit zip, relationship-category, Id2 flag, classification,
        /// coordination-of-benefits and plan-derived values.
        /// </summary>
        private void Fill()
        {
            this.PatientId = this.addField(new HL7Field(FIELDS.PatientId, FIELDS_DESCRIPTION.PatientId, this._nPatientId));
            this.InsuranceType = this.addField(new HL7Field(FIELDS.InsuranceType, FIELDS_DESCRIPTION.InsuranceType, this._nInsuranceType));
            this.InsuranceTypeText = this.addField(new HL7Field(FIELDS.InsuranceTypeText, FIELDS_DESCRIPTION.InsuranceTypeText, this._strInsuranceTypeText, true));
            this.Company = this.addField(new HL7Field(FIELDS.Company, FIELDS_DESCRIPTION.Company, this._strCompany));
            this.Code = this.addField(new HL7Field(FIELDS.Code, FIELDS_DESCRIPTION.Code, this._strCode));
            this.Policy = this.addField(new HL7Field(FIELDS.Policy, FIELDS_DESCRIPTION.Policy, this._strPolicy));
            this.InsGroup = this.addField(new HL7Field(FIELDS.InsGroup, FIELDS_DESCRIPTION.InsGroup, this._strInsGroup));
            this.Address = this.addField(new HL7Field(FIELDS.Address, FIELDS_DESCRIPTION.Address, this._strAddress));
            this.City = this.addField(new HL7Field(FIELDS.City, FIELDS_DESCRIPTION.City, this._strCity));
            this.State = this.addField(new HL7Field(FIELDS.State, FIELDS_DESCRIPTION.State, this._strState));
            this.Country = this.addField(new HL7Field(FIELDS.Country, FIELDS_DESCRIPTION.Country, this._strCountry));
            this.Zip = this.addField(new HL7Field(FIELDS.Zip, FIELDS_DESCRIPTION.Zip, this._strZip));
            this.Zip4 = this.addField(new HL7Field(FIELDS.Zip4, FIELDS_DESCRIPTION.Zip4, this._strZip4));
            this.Zip9Digits = this.addField(new HL7Field(FIELDS.Zip9Digits, FIELDS_DESCRIPTION.Zip9Digits, this._strZip9Digits, true));
            this.ZipFull = this.addField(new HL7Field(FIELDS.ZipFull, FIELDS_DESCRIPTION.ZipFull, this._strZipFull, true));
            this.Phone = this.addField(new HL7Field(FIELDS.Phone, FIELDS_DESCRIPTION.Phone, this._strPhone));
            this.Extension = this.addField(new HL7Field(FIELDS.Extension, FIELDS_DESCRIPTION.Extension, this._strExtension));
            this.Fax = this.addField(new HL7Field(FIELDS.Fax, FIELDS_DESCRIPTION.Fax, this._strFax));
            this.EffectiveDt = this.addField(new HL7Field(FIELDS.EffectiveDt, FIELDS_DESCRIPTION.EffectiveDt, this._dtEffectiveDt));
            this.ExpiresDt = this.addField(new HL7Field(FIELDS.ExpiresDt, FIELDS_DESCRIPTION.ExpiresDt, this._dtExpiresDt));
            this.InbDeductible = this.addField(new HL7Field(FIELDS.InbDeductible, FIELDS_DESCRIPTION.InbDeductible, this._dInbDeductible));
            this.InbDeductibleMet = this.addField(new HL7Field(FIELDS.InbDeductibleMet, FIELDS_DESCRIPTION.InbDeductibleMet, this._dInbDeductibleMet));
            this.InbVerifyDate = this.addField(new HL7Field(FIELDS.InbVerifyDate, FIELDS_DESCRIPTION.InbVerifyDate, this._dtInbVerifyDate));
            this.InbVerifyStaff = this.addField(new HL7Field(FIELDS.InbVerifyStaff, FIELDS_DESCRIPTION.InbVerifyStaff, this._strInbVerifyStaff));
            this.InsuranceId = this.addField(new HL7Field(FIELDS.InsuranceId, FIELDS_DESCRIPTION.InsuranceId, this._nInsuranceId));
            this.PatientInsuranceId = this.addField(new HL7Field(FIELDS.PatientInsuranceId, FIELDS_DESCRIPTION.PatientInsuranceId, this._nPatientInsuranceId));
            this.Notes = this.addField(new HL7Field(FIELDS.Notes, FIELDS_DESCRIPTION.Notes, this._strNotes));
            this.GroupName = this.addField(new HL7Field(FIELDS.GroupName, FIELDS_DESCRIPTION.GroupName, this._strGroupName));

            this.InsuredType = this.addField(new HL7Field(FIELDS.InsuredType, FIELDS_DESCRIPTION.InsuredType, this._nInsuredType));
            this.InsuredTypeText = this.addField(new HL7Field(FIELDS.InsuredTypeText, FIELDS_DESCRIPTION.InsuredTypeText, this._strInsuredTypeText, true));
            this.iRelationship = this.addField(new HL7Field(FIELDS.iRelationship, FIELDS_DESCRIPTION.iRelationship, this._strInsuredRelationship));
            // The relationship category comes from the values constructor. The message constructor
            // never sets it, so it is empty on both message paths.
            this.iRelationshipPelraTo = this.addField(new HL7Field(FIELDS.iRelationshipPelraTo, FIELDS_DESCRIPTION.iRelationshipPelraTo, this._strInsuredRelationshipPelraTo, true));
            this.PatientInsuredRelationshipId = this.addField(new HL7Field(FIELDS.PatientInsuredRelationshipId, FIELDS_DESCRIPTION.PatientInsuredRelationshipId, this._nPatientInsuredRelationshipId));
            this.iLastname = this.addField(new HL7Field(FIELDS.iLastname, FIELDS_DESCRIPTION.iLastname, this._strInsuredLastname));
            this.iFirstname = this.addField(new HL7Field(FIELDS.iFirstname, FIELDS_DESCRIPTION.iFirstname, this._strInsuredFirstname));
            this.iMiddleInitial = this.addField(new HL7Field(FIELDS.iMiddleInitial, FIELDS_DESCRIPTION.iMiddleInitial, this._strInsuredMiddleInitial));
            this.iDob = this.addField(new HL7Field(FIELDS.iDob, FIELDS_DESCRIPTION.iDob, this._dtInsuredDob));
            this.iSsn = this.addField(new HL7Field(FIELDS.iSsn, FIELDS_DESCRIPTION.iSsn, this._strInsuredSsn));
            this.iAddress = this.addField(new HL7Field(FIELDS.iAddress, FIELDS_DESCRIPTION.iAddress, this._strInsuredAddress));
            this.iApt = this.addField(new HL7Field(FIELDS.iApt, FIELDS_DESCRIPTION.iApt, this._strInsuredApt));
            this.iCity = this.addField(new HL7Field(FIELDS.iCity, FIELDS_DESCRIPTION.iCity, this._strInsuredCity));
            this.iState = this.addField(new HL7Field(FIELDS.iState, FIELDS_DESCRIPTION.iState, this._strInsuredState));
            this.iZip = this.addField(new HL7Field(FIELDS.iZip, FIELDS_DESCRIPTION.iZip, this._strInsuredZip));
            this.iZip4 = this.addField(new HL7Field(FIELDS.iZip4, FIELDS_DESCRIPTION.iZip4, this._strInsuredZip4));
            this.iZip9Digits = this.addField(new HL7Field(FIELDS.iZip9Digits, FIELDS_DESCRIPTION.iZip9Digits, this._strInsuredZip9Digits, true));
            this.iZipFull = this.addField(new HL7Field(FIELDS.iZipFull, FIELDS_DESCRIPTION.iZipFull, this._strInsuredZipFull, true));
            this.Sex = this.addField(new HL7Field(FIELDS.Sex, FIELDS_DESCRIPTION.Sex, this._cInsuredSex));
            this.iHomePhone = this.addField(new HL7Field(FIELDS.iHomePhone, FIELDS_DESCRIPTION.iHomePhone, this._strInsuredHomePhone));
            this.iCell = this.addField(new HL7Field(FIELDS.iCell, FIELDS_DESCRIPTION.iCell, this._strInsuredCell));
            this.iOccupation = this.addField(new HL7Field(FIELDS.iOccupation, FIELDS_DESCRIPTION.iOccupation, this._strInsuredOccupation));
            this.EmployeeStatus = this.addField(new HL7Field(FIELDS.EmployeeStatus, FIELDS_DESCRIPTION.EmployeeStatus, this._cInsuredEmployeeStatus));
            this.EmployeeStatusText = this.addField(new HL7Field(FIELDS.EmployeeStatusText, FIELDS_DESCRIPTION.EmployeeStatusText, this._strInsuredEmployeeStatusText, true));
            this.iEmployer = this.addField(new HL7Field(FIELDS.iEmployer, FIELDS_DESCRIPTION.iEmployer, this._strInsuredEmployer));
            this.iEmployerAddress = this.addField(new HL7Field(FIELDS.iEmployerAddress, FIELDS_DESCRIPTION.iEmployerAddress, this._strInsuredEmployerAddress));
            this.iEmployerCity = this.addField(new HL7Field(FIELDS.iEmployerCity, FIELDS_DESCRIPTION.iEmployerCity, this._strInsuredEmployerCity));
            this.iEmployerState = this.addField(new HL7Field(FIELDS.iEmployerState, FIELDS_DESCRIPTION.iEmployerState, this._strInsuredEmployerState));
            this.iEmployerZip = this.addField(new HL7Field(FIELDS.iEmployerZip, FIELDS_DESCRIPTION.iEmployerZip, this._strInsuredEmployerZip));
            this.iEmployerZip4 = this.addField(new HL7Field(FIELDS.iEmployerZip4, FIELDS_DESCRIPTION.iEmployerZip4, this._strInsuredEmployerZip4));
            this.iEmployerZip9Digits = this.addField(new HL7Field(FIELDS.iEmployerZip9Digits, FIELDS_DESCRIPTION.iEmployerZip9Digits, this._strInsuredEmployerZip9Digits, true));
            this.iEmployerZipFull = this.addField(new HL7Field(FIELDS.iEmployerZipFull, FIELDS_DESCRIPTION.iEmployerZipFull, this._strInsuredEmployerZipFull, true));
            this.iEmployerPhone = this.addField(new HL7Field(FIELDS.iEmployerPhone, FIELDS_DESCRIPTION.iEmployerPhone, this._strInsuredEmployerPhone));
            this.iExt1 = this.addField(new HL7Field(FIELDS.iExt1, FIELDS_DESCRIPTION.iExt1, this._strInsuredEmployerPhoneExtension));
            this.iEmployerFax = this.addField(new HL7Field(FIELDS.iEmployerFax, FIELDS_DESCRIPTION.iEmployerFax, this._strInsuredEmployerFax));

            this.ExternalId = this.addField(new HL7Field(FIELDS.ExternalId, FIELDS_DESCRIPTION.ExternalId, this._nExternalId));
            // Id carries the list row id, Id2 the flag, and Text the row's description.
            this.InsuredAssignBenefitId = this.addField(new HL7Field(FIELDS.InsuredAssignBenefitId, FIELDS_DESCRIPTION.InsuredAssignBenefitId, this._nInsuredAssignBenefit));
            this.InsuredAssignBenefitId2 = this.addField(new HL7Field(FIELDS.InsuredAssignBenefitId2, FIELDS_DESCRIPTION.InsuredAssignBenefitId2, this._nInsuredAssignBenefit2, true));
            this.InsuredAssignBenefitText = this.addField(new HL7Field(FIELDS.InsuredAssignBenefitText, FIELDS_DESCRIPTION.InsuredAssignBenefitText, this._strInsuredAssignBenefit, true));
            this.PatientReleaseInformationId = this.addField(new HL7Field(FIELDS.PatientReleaseInformationId, FIELDS_DESCRIPTION.PatientReleaseInformationId, this._nPatientReleaseInformation));
            this.PatientReleaseInformationId2 = this.addField(new HL7Field(FIELDS.PatientReleaseInformationId2, FIELDS_DESCRIPTION.PatientReleaseInformationId2, this._nPatientReleaseInformation2, true));
            this.PatientReleaseInformationText = this.addField(new HL7Field(FIELDS.PatientReleaseInformationText, FIELDS_DESCRIPTION.PatientReleaseInformationText, this._strPatientReleaseInformation, true));

            this.PlanClassification = this.addField(new HL7Field(FIELDS.PlanClassification, FIELDS_DESCRIPTION.PlanClassification, this._strPlanClassification, true));
            this.PlanClassificationCode = this.addField(new HL7Field(FIELDS.PlanClassificationCode, FIELDS_DESCRIPTION.PlanClassificationCode, this._strPlanClassificationCode, true));

            this.CoordinationOfBenefits = this.addField(new HL7Field(FIELDS.CoordinationOfBenefits, FIELDS_DESCRIPTION.CoordinationOfBenefits, this._strCoordinationOfBenefits, true));
            this.CoordinationOfBenefitsPriority = this.addField(new HL7Field(FIELDS.CoordinationOfBenefitsPriority, FIELDS_DESCRIPTION.CoordinationOfBenefitsPriority, this._strCoordinationOfBenefitsPriority, true));

            // The plan-derived string from the values constructor; it is empty on both message
            // paths.
            this.IngenixId = this.addField(new HL7Field(FIELDS.IngenixId, FIELDS_DESCRIPTION.IngenixId, this._strIngenixId, true));
        }

        /// <summary>
        /// Adds nothing of its own; it only delegates to base.Save.
        /// </summary>
        public override void Save()
        {
            base.Save();

        }

    }
}
