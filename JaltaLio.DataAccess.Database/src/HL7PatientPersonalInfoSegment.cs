/*
 * Maps one patient's personal-information record to named HL7Field entries for the
 * PatientPersonalInfo table, keyed by PatientId. The record covers demographics, pharmacy,
 * referral source and provider links. One constructor loads current values from the patient's
 * database row. The other parses PID and PD1 segments of incoming message text, picks a field
 * layout from the server configuration, and marks which fields carry new values. Both constructors
 * gather values into private backing variables and call Fill last, which wraps them in HL7Field
 * objects. Save turns provider names and pharmacy details into ids and adjusts modified flags
 * before base.Save runs.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The public HL7Field members stay null until Fill runs at the end of a constructor. After
    /// that, Save and any caller must read and change values through these objects, because later
    /// changes to the private backing variables are not copied into them.
    /// </summary>
    public class HL7PatientPersonalInfoSegment: HL7Segment
    {
        /// <summary>
        /// Each of these is assigned in Fill from the result of addField for the matching backing
        /// variable and FIELDS column name.
        /// </summary>
        public HL7Field MiddleInitial;
        public HL7Field Email;
        public HL7Field PatientNumber;
        public HL7Field SSN;
        public HL7Field Sex;
        public HL7Field Race;
        public HL7Field MaritalStatus;
        public HL7Field ChartId;
        public HL7Field MainProviderId;
        public HL7Field MainFacilityId;
        public HL7Field Title;
        public HL7Field Ethnicity;
        public HL7Field Language;
        public HL7Field LanguageCode639_2b;
        public HL7Field Religion;
        /// <summary>
        /// CPrimaryProviderId and COtherProviderId hold clinical-other-provider record ids. The two
        /// ReferringDoctorId fields hold the referring-doctor ids those records point to. The row
        /// constructor derives the doctor id from the record id. The servicetype 9 parser goes the
        /// other way and finds or creates the record from the doctor id.
        /// </summary>
        public HL7Field CPrimaryProviderId;
        public HL7Field CPrimaryProviderReferringDoctorId;
        public HL7Field MaritalStatusValue;
        public HL7Field PrimaryCareProviderLastName;
        public HL7Field PrimaryCareProviderFirstName;
        public HL7Field FormerLastName;
        public HL7Field NickName;
        public HL7Field RequireInterpreter;
        public HL7Field Church;
        public HL7Field COtherProviderId;
        public HL7Field COtherProviderReferringDoctorId;
        public HL7Field Pharmacy;
        public HL7Field PharmacyId;
        public HL7Field PharmacyAddress;
        public HL7Field PharmacyCity;
        public HL7Field PharmacyState;
        public HL7Field PharmacyZip;
        public HL7Field PharmacyPhone;
        public HL7Field PharmacyNCPDPID;
        public HL7Field PharmacyMyPnId;
        public HL7Field PharmacyGUID;
        public HL7Field PharmacyFax;
        public HL7Field RefSourceId;
        public HL7Field ReferralSource;
        public HL7Field RefSourceObjId;
        public HL7Field ReferralSourceDetail;
        public HL7Field ReferringProvider;
        public HL7Field PrimaryCareProvider;

        /// <summary>
        /// Integer backing values default to 0. On the message path, any of them that the chosen
        /// parser does not read reaches Fill as 0.
        /// </summary>
        private int nMainProviderId;
        private int nMainFacilityId;
        private int nCPrimaryProviderId;
        private int nCPrimaryProviderReferringDoctorId;
        private int nRequireInterpreter;
        private int nCOtherProviderId;
        private int nCOtherProviderReferringDoctorId;
        private int iPharmacy;
        private int nMyPnPharmacyId;
        private int nRefSourceId;
        private int nRefSourceObjId;
        /// <summary>
        /// Selects the branch taken in SavePharmacy. It is set only by the row-loading constructor,
        /// and only when a server config is passed. Instances built from message text keep the
        /// default false.
        /// </summary>
        private bool _bForMyJaltaLio;

        /// <summary>
        /// Sets the table and key column names for this segment. Both constructors call this first,
        /// before assigning id.
        /// </summary>
        private void Initialize()
        {
            table = "PatientPersonalInfo";
            idField = "PatientId";
        }

        /// <summary>
        /// Strings start empty so the message constructor can treat Length 0 as "not supplied" and
        /// skip marking that field modified.
        /// </summary>
        private string strMiddleInitial = string.Empty;
        private string strEmail = string.Empty;
        private string strPatientNumber = string.Empty;
        private string strSSN = string.Empty;
        /// <summary>
        /// The default 'U' survives when the database Sex value is not exactly one character long
        /// or when PID-8 is empty.
        /// </summary>
        private char cSex = 'U';
        private string strRace = string.Empty;
        private string strMaritalStatus = string.Empty;
        private string strChartId = string.Empty;
        private string strTitle = string.Empty;
        private string strEthnicity = string.Empty;
        private string strLanguage = string.Empty;
        private string strLanguageCode639_2b = string.Empty;
        private string strReligion = string.Empty;
        private string strMaritalStatusValue = string.Empty;
        private string strPrimaryCareProviderLastName = string.Empty;
        private string strPrimaryCareProviderFirstName = string.Empty;
        private string strFormerLastName = "";
        private string strNickName = "";
        private string strChurch = "";
        private string strPharmacy = "";
        private string strPharmacyAddress = "";
        private string strPharmacyCity = "";
        private string strPharmacyState = "";
        private string strPharmacyZip = "";
        private string strPharmacyPhone = "";
        private string strPharmacyNCPDPID = "";
        private string strPharmacyGUID = "";
        private string strPharmacyFax = "";
        private string strReferralSource = "";
        private string strReferralSourceDetail = "";
        private string strReferringProvider = "";
        private string strPrimaryCareProvider = "";

        /// <summary>
        /// These are the column names used both to index the loaded DataRow and to name each
        /// HL7Field. Some differ from the member names: Pharmacy maps to column "PharmName" while
        /// PharmacyId maps to column "Pharmacy", so swapping them would send the name text to the
        /// id column. ReferralSourceDetail maps to "RefSourceDetail".
        /// </summary>
        private class FIELDS
        {
            public static string MiddleInitial = "MiddleInitial";
            public static string Email = "Email";
            public static string PatientNumber = "PatientNumber";
            public static string SSN = "SSN";
            public static string Sex = "Sex";
            public static string Race = "Race";
            public static string MaritalStatus = "MaritalStatus";
            public static string ChartId = "ChartId";
            public static string MainProviderId = "MainProviderId";
            public static string MainFacilityId = "MainFacilityId";
            public static string Title = "Title";
            public static string Ethnicity = "Ethnicity";
            public static string Language = "Language";
            public static string LanguageCode639_2b = "LanguageCode639_2b";
            public static string Religion = "Religion";
            public static string CPrimaryProviderId = "CPrimaryProviderId";
            public static string CPrimaryProviderReferringDoctorId = "CPrimaryProviderReferringDoctorId";
            public static string MaritalStatusValue = "MaritalStatusValue";
            public static string PrimaryCareProviderLastName = "PrimaryCareProviderLastName";
            public static string PrimaryCareProviderFirstName = "PrimaryCareProviderFirstName";
            public static string FormerLastName = "FormerLastName";
            public static string NickName = "NickName";
            public static string RequireInterpreter = "RequireInterpreter";
            public static string Church = "Church";
            public static string COtherProviderId = "COtherProviderId";
            public static string COtherProviderReferringDoctorId = "COtherProviderReferringDoctorId";
            public static string Pharmacy = "PharmName";
            public static string PharmacyId = "Pharmacy";
            public static string PharmacyAddress = "PharmAddress";
            public static string PharmacyCity = "PharmCity";
            public static string PharmacyState = "PharmState";
            public static string PharmacyZip = "PharmZip";
            public static string PharmacyPhone = "PharmPhone";
            public static string PharmacyNCPDPID = "PharmNCPDPID";
            public static string MyPnPharmacyId = "MyPnPharmacyId";
            public static string PharmacyGUID = "PharmacyGUID";
            public static string PharmacyFax = "PharmFax";
            public static string RefSourceId = "RefSourceId";
            public static string ReferralSource = "ReferralSource";
            public static string RefSourceObjId = "RefSourceObjId";
            public static string ReferralSourceDetail = "RefSourceDetail";
            public static string ReferringProvider = "ReferringProvider";
            public static string PrimaryCareProvider = "PrimaryCareProvider";
        }

        /// <summary>
        /// Human-readable labels, passed as the second HL7Field constructor argument in Fill. The
        /// shown code reads no values back from them.
        /// </summary>
        private class FIELDS_DESCRIPTION
        {
            public static string MiddleInitial = "Middle Initial";
            public static string Email = "Email";
            public static string PatientNumber = "Patient Number";
            public static string SSN = "SSN";
            public static string Sex = "Sex";
            public static string Race = "Race";
            public static string MaritalStatus = "Marital Status";
            public static string ChartId = "Chart Id";
            public static string MainProviderId = "Main Provider Id";
            public static string MainFacilityId = "Main Facility Id";
            public static string Title = "Title";
            public static string Ethnicity = "Ethnicity";
            public static string Language = "Language";
            public static string LanguageCode639_2b = "LanguageCode639_2b";
            public static string Religion = "Religion";
            public static string CPrimaryProviderId = "CPrimaryProviderId";
            public static string CPrimaryProviderReferringDoctorId = "CPrimaryProviderReferringDoctorId";
            public static string MaritalStatusValue = "Marital Status Value";
            public static string PrimaryCareProviderLastName = "PrimaryCareProviderLastName";
            public static string PrimaryCareProviderFirstName = "PrimaryCareProviderFirstName";
            public static string FormerLastName = "Former Last Name";
            public static string NickName = "Nick Name";
            public static string RequireInterpreter = "Require Interpreter";
            public static string Church = "Church";
            public static string COtherProviderId = "COtherProviderId";
            public static string COtherProviderReferringDoctorId = "COtherProviderReferringDoctorId";
            public static string Pharmacy = "Pharmacy Name";
            public static string PharmacyId = "Pharmacy ID";
            public static string PharmacyAddress = "Pharmacy Address";
            public static string PharmacyCity = "Pharmacy City";
            public static string PharmacyState = "Pharmacy State";
            public static string PharmacyZip = "Pharmacy Zip";
            public static string PharmacyPhone = "Pharmacy Phone";
            public static string PharmacyNCPDPID = "Pharmacy NCPDPID";
            public static string MyPnPharmacyId = "MyJaltaLio Pharmacy Id";
            public static string PharmacyGUID = "Pharmacy GUID";
            public static string PharmacyFax = "Pharmacy Fax";
            public static string RefSourceId = "RefSourceId";
            public static string ReferralSource = "Referral Source";
            public static string RefSourceObjId = "RefSourceObjId";
            public static string ReferralSourceDetail = "Referral Source Detail";
            public static string ReferringProvider = "Referring Provider";
            public static string PrimaryCareProvider = "Primary Care Provider";
        }

        /// <summary>
        /// Loads the stored record for patientId. The config may be null: then marital status gets
        /// no "U" default and the servicetype flag stays false. If no row is found, every value
        /// keeps its default, but the language lookup and Fill still run.
        /// </summary>
        public HL7PatientPersonalInfoSegment(int patientId, HL7MessageServerConfig hL7MessageServerConfig, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = patientId;

            // The row includes the pharmacy columns (PharmName, PharmCity and so on) as well as
            // the personal-info columns. Every name in FIELDS that is read below must exist in it,
            // or the DataRow indexer throws. Integer columns must be non-null, because
            // Convert.ToInt32 throws on DBNull.
            DataRow patientPersonalInfo = _dataAccessClient.PatientPersonalInfo.GetPersonalInfoWithPharmacyByPatientId(patientId);
            if (patientPersonalInfo != null)
            {
                strMiddleInitial = System.Convert.ToString(patientPersonalInfo[FIELDS.MiddleInitial]);
                // Only Email is trimmed. Convert.ToString turns DBNull into an empty string, so a
                // null column leaves these strings empty rather than null.
                strEmail = System.Convert.ToString(patientPersonalInfo[FIELDS.Email]).Trim();
                strPatientNumber = System.Convert.ToString(patientPersonalInfo[FIELDS.PatientNumber]);
                strSSN = System.Convert.ToString(patientPersonalInfo[FIELDS.SSN]);
                // The value is copied only if its text is exactly one character. For example, "F"
                // becomes 'F', while "" or "Female" leaves the default 'U'.
                if ((Convert.ToString(patientPersonalInfo[FIELDS.Sex])).Length == 1)
                { cSex = System.Convert.ToChar(patientPersonalInfo[FIELDS.Sex]); }
                strRace = System.Convert.ToString(patientPersonalInfo[FIELDS.Race]);
                strMaritalStatus = System.Convert.ToString(patientPersonalInfo[FIELDS.MaritalStatus]);
                strChartId = System.Convert.ToString(patientPersonalInfo[FIELDS.ChartId]);
                nMainProviderId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.MainProviderId]);
                nMainFacilityId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.MainFacilityId]);
                strTitle = System.Convert.ToString(patientPersonalInfo[FIELDS.Title]);
                strEthnicity = System.Convert.ToString(patientPersonalInfo[FIELDS.Ethnicity]);
                strLanguage = System.Convert.ToString(patientPersonalInfo[FIELDS.Language]);
                strReligion = System.Convert.ToString(patientPersonalInfo[FIELDS.Religion]);
                nCPrimaryProviderId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.CPrimaryProviderId]);
                // The referring-doctor id is looked up from the clinical provider id just read, so
                // this line must stay after the CPrimaryProviderId read. The same pairing applies
                // to COtherProviderId two steps below.
                nCPrimaryProviderReferringDoctorId = _dataAccessClient.ClinicalOtherProviders.GetReferringDoctorIdById(nCPrimaryProviderId);
                strFormerLastName = System.Convert.ToString(patientPersonalInfo[FIELDS.FormerLastName]);
                strNickName = System.Convert.ToString(patientPersonalInfo[FIELDS.NickName]);
                nRequireInterpreter = System.Convert.ToInt32(patientPersonalInfo[FIELDS.RequireInterpreter]);
                strChurch = System.Convert.ToString(patientPersonalInfo[FIELDS.Church]);
                nCOtherProviderId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.COtherProviderId]);
                nCOtherProviderReferringDoctorId = _dataAccessClient.ClinicalOtherProviders.GetReferringDoctorIdById(nCOtherProviderId);

                strPharmacy = System.Convert.ToString(patientPersonalInfo[FIELDS.Pharmacy]);
                iPharmacy = System.Convert.ToInt32(patientPersonalInfo[FIELDS.PharmacyId]);
                strPharmacyAddress = System.Convert.ToString(patientPersonalInfo[FIELDS.PharmacyAddress]);
                strPharmacyCity = System.Convert.ToString(patientPersonalInfo[FIELDS.PharmacyCity]);
                // DataRow.ToString on DBNull also gives an empty string, so these three behave
                // like the Convert.ToString reads around them.
                strPharmacyState = patientPersonalInfo[FIELDS.PharmacyState].ToString();
                strPharmacyZip = patientPersonalInfo[FIELDS.PharmacyZip].ToString();
                strPharmacyPhone = patientPersonalInfo[FIELDS.PharmacyPhone].ToString();
                strPharmacyNCPDPID = System.Convert.ToString(patientPersonalInfo[FIELDS.PharmacyNCPDPID]);
                nMyPnPharmacyId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.MyPnPharmacyId]);
                strPharmacyGUID = System.Convert.ToString(patientPersonalInfo[FIELDS.PharmacyGUID]);
                strPharmacyFax = System.Convert.ToString(patientPersonalInfo[FIELDS.PharmacyFax]);

                nRefSourceId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.RefSourceId]);
                strReferralSource = System.Convert.ToString(patientPersonalInfo[FIELDS.ReferralSource]);
                nRefSourceObjId = System.Convert.ToInt32(patientPersonalInfo[FIELDS.RefSourceObjId]);
                strReferralSourceDetail = System.Convert.ToString(patientPersonalInfo[FIELDS.ReferralSourceDetail]);
                strReferringProvider = System.Convert.ToString(patientPersonalInfo[FIELDS.ReferringProvider]);
                strPrimaryCareProvider = System.Convert.ToString(patientPersonalInfo[FIELDS.PrimaryCareProvider]);

            }
            if (nCPrimaryProviderId > 0)
            {
                strPrimaryCareProviderLastName = "";
                strPrimaryCareProviderFirstName = "";
            }
            // Derives the ISO 639-2/B code from the stored language text. If no language row
            // matches, strLanguageCode639_2b stays empty. This runs even when no personal-info row
            // was found, with an empty language string.
            DataRow language = _dataAccessClient.PatientLanguages.GetByLanguage(strLanguage);
            if (language != null)
            {
                strLanguageCode639_2b = System.Convert.ToString(language["ISO_Code639_2b"]);
            }
            // Maps the stored marital text to a one-letter code by exact, case-sensitive match.
            // For example, "Married" gives "M". Text such as "married" or "Unknown" matches
            // nothing and leaves "", which becomes "U" only when a config is present.
            strMaritalStatusValue = "";
            if (strMaritalStatus == "Single") { strMaritalStatusValue = "S"; }
            if (strMaritalStatus == "Married") { strMaritalStatusValue = "M"; }
            if (strMaritalStatus == "Divorced") { strMaritalStatusValue = "D"; }
            if (strMaritalStatus == "Widowed") { strMaritalStatusValue = "W"; }
            if (strMaritalStatus == "Legally Separated") { strMaritalStatusValue = "E"; }
            if (hL7MessageServerConfig != null)
            {
                if (strMaritalStatusValue == "") { strMaritalStatusValue = "U"; }
            }
            if (hL7MessageServerConfig != null)
            {
                // Only servicetype 9 sets the flag. Any other value, or a null config, sends
                // SavePharmacy down its other branch.
                if (hL7MessageServerConfig.servicetype == 9) { _bForMyJaltaLio = true; } else { _bForMyJaltaLio = false; }
            }
            // Fill must come last so each HL7Field captures the final backing values, including
            // the derived language and marital codes.
            Fill();
        }
        /// <summary>
        /// Reads the servicetype 9 layout from PID, using getHL7Field with a field number and a
        /// component index. It does not read patient number, chart id or PD1, so those stay empty.
        /// While parsing, it also finds or inserts clinical-other-provider records for the patient,
        /// so building the segment can write to the database.
        /// </summary>
        private void parseMessageMyJaltaLio(int nPatientId)
        {
            strMiddleInitial = getHL7Field("PID", 5, 2);
            strNickName = getHL7Field("PID", 9, 2);
            strEmail = strEmail = getHL7Field("PID", 13, 1);
            strSSN = getHL7Field("PID", 19, 0);
            // A non-empty PID-8 must be exactly one character, because Convert.ToChar on a longer
            // string throws FormatException.
            if (getHL7Field("PID", 8, 0) != "")
            {
                cSex = System.Convert.ToChar(getHL7Field("PID", 8, 0));
            }
            strRace = getHL7Field("PID", 10, 0);
            strMaritalStatus = getHL7Field("PID", 16, 0);
            // Same text-to-code mapping as the row constructor, but with no "U" default here.
            // Unmatched text leaves strMaritalStatusValue as "".
            if (strMaritalStatus == "Single") { strMaritalStatusValue = "S"; }
            if (strMaritalStatus == "Married") { strMaritalStatusValue = "M"; }
            if (strMaritalStatus == "Divorced") { strMaritalStatusValue = "D"; }
            if (strMaritalStatus == "Widowed") { strMaritalStatusValue = "W"; }
            if (strMaritalStatus == "Legally Separated") { strMaritalStatusValue = "E"; }
            strReligion = getHL7Field("PID", 17, 0);
            strChurch = getHL7Field("PID", 17, 1);
            strLanguage = getHL7Field("PID", 15, 0);
            // The interpreter flag comes from PID-15 component 1 and is accepted only when its
            // trimmed value is "0" or "1". For example, "Y" or "yes" leaves nRequireInterpreter at
            // 0.
            string strInter = getHL7Field("PID", 15, 1);
            if (strInter.Trim().Length > 0)
            {
                if (strInter.Trim() == "0" || strInter.Trim() == "1")
                {
                    nRequireInterpreter = System.Convert.ToInt32(strInter);
                }
            }
            strFormerLastName = getHL7Field("PID", 9, 1);
            strTitle = getHL7Field("PID", 9, 0);
            strEthnicity = getHL7Field("PID", 22, 0);
            // PID-26 component 1 holds the pharmacy id. Empty or "0" leaves iPharmacy unchanged.
            // Non-numeric text sets it to 0.
            string strPharmacyNewId = getHL7Field("PID", 26, 1).Trim();
            if (strPharmacyNewId != "" && strPharmacyNewId != "0")
            {
                if (!(int.TryParse(strPharmacyNewId, out iPharmacy))) { iPharmacy = 0; }
            }
            strPharmacy = getHL7Field("PID", 26, 0).Trim();
            string strPharmacyMyPnIdField = getHL7Field("PID", 26, 8).Trim();
            // Unlike the id in component 1, component 8 is converted with Convert.ToInt32. Any
            // non-empty, non-"0" value must be numeric, or the constructor throws.
            if (strPharmacyMyPnIdField != "" && strPharmacyMyPnIdField != "0")
            {
                nMyPnPharmacyId = System.Convert.ToInt32(strPharmacyMyPnIdField);
            }
            strPharmacyAddress = getHL7Field("PID", 26, 2).Trim();
            strPharmacyCity = getHL7Field("PID", 26, 3).Trim();
            strPharmacyState = getHL7Field("PID", 26, 4).Trim();
            strPharmacyZip = getHL7Field("PID", 26, 5).Trim();
            strPharmacyPhone = getHL7Field("PID", 26, 6).Trim();
            strPharmacyNCPDPID = getHL7Field("PID", 26, 7).Trim();
            strPharmacyFax = getHL7Field("PID", 26, 9).Trim();
            strReferralSource = getHL7Field("PID", 27, 0);
            strReferralSourceDetail = getHL7Field("PID", 27, 1);
            nRefSourceId = HL7Data.intParse(getHL7Field("PID", 27, 2));
            nRefSourceObjId = HL7Data.intParse(getHL7Field("PID", 27, 3));
            strReferringProvider = getHL7Field("PID", 28, 0);
            strPrimaryCareProvider = getHL7Field("PID", 28, 1);
            // Components 2 and 3 of PID-28 carry the two referring-doctor ids. The lookups below
            // depend on these being parsed first.
            nCOtherProviderReferringDoctorId = HL7Data.intParse(getHL7Field("PID", 28, 2));
            nCPrimaryProviderReferringDoctorId = HL7Data.intParse(getHL7Field("PID", 28, 3));
            // Finds the patient's clinical-other-provider record for this doctor and inserts one
            // when the lookup returns below 1. The new id is recorded on the tracing client when
            // one exists. If the doctor id is 0 or less, COtherProviderId stays 0.
            if (nCOtherProviderReferringDoctorId > 0)
            {
                nCOtherProviderId = _dataAccessClient.ClinicalOtherProviders.GetIdByReferringDoctorId(nPatientId, nCOtherProviderReferringDoctorId, true);
                if (nCOtherProviderId < 1)
                {
                    nCOtherProviderId = _dataAccessClient.ClinicalOtherProviders.Insert(nPatientId, nCOtherProviderReferringDoctorId, true, "", "");
                    _dataAccessClient.TracingClient?.SetParameter(TracingParameter.CurrentClinicalOtherProviderId, nCOtherProviderId);
                }
            }
            // Same find-or-insert as above, for the primary provider link.
            if (nCPrimaryProviderReferringDoctorId > 0)
            {
                nCPrimaryProviderId = _dataAccessClient.ClinicalOtherProviders.GetIdByReferringDoctorId(nPatientId, nCPrimaryProviderReferringDoctorId, true);
                if (nCPrimaryProviderId < 1)
                {
                    nCPrimaryProviderId = _dataAccessClient.ClinicalOtherProviders.Insert(nPatientId, nCPrimaryProviderReferringDoctorId, true, "", "");
                    _dataAccessClient.TracingClient?.SetParameter(TracingParameter.CurrentClinicalOtherProviderId, nCPrimaryProviderId);
                }
            }

        }
        /// <summary>
        /// Default layouts. The patient identifier comes from PID-2 as chart id when UsingXlink is
        /// set, otherwise from PID-3 as patient number. Three variants follow: HL7Certification, an
        /// empty externalinfo string, and any other externalinfo. Each reads SSN, marital status
        /// and email from different PID positions.
        /// </summary>
        private void parseMessageDefault(HL7MessageServerConfig hl7MessageServer, int nPatientId)
        {
            if (hl7MessageServer.UsingXlink)
            {
                strChartId = getHL7Field("PID", 2, 0);
            }
            else
            {
                strPatientNumber = getHL7Field("PID", 3, 0);
            }

            strMiddleInitial = getHL7Field("PID", 5, 2);
            if (getHL7Field("PID", 8, 0) != "")
            {
                cSex = System.Convert.ToChar(getHL7Field("PID", 8, 0));
            }
            // Certification layout: SSN from PID-19, marital text from PID-16, race and ethnicity
            // from component 0. Email from PID-13 component 3 is read only when ExportEmail is
            // set.
            if (hl7MessageServer.HL7Certification)
            {
                strSSN = getHL7Field("PID", 19, 0);
                strRace = getHL7Field("PID", 10, 0);
                strMaritalStatus = getHL7Field("PID", 16, 0);
                strEthnicity = getHL7Field("PID", 22, 0);
                if (hl7MessageServer.ExportEmail) { strEmail = getHL7Field("PID", 13, 3); }
            }
            else if (hl7MessageServer.externalinfo == "")
            {
                // Without certification or externalinfo, SSN is taken from PID-20 and marital text
                // from PID-17, one field later than the other two layouts.
                strSSN = getHL7Field("PID", 20, 0);
                strMaritalStatus = getHL7Field("PID", 17, 0);

                if (hl7MessageServer.ExportEmail) { strEmail = getHL7Field("PID", 13, 3); }
            }
            else
            {
                // This layout reads component 1 for race and ethnicity, email from PID-13
                // component 4, and chart id from PID-18. It overrides any chart id taken from
                // PID-2 above.
                strRace = getHL7Field("PID", 10, 1);
                strEmail = getHL7Field("PID", 13, 4);
                strLanguage = getHL7Field("PID", 15, 0);
                strMaritalStatusValue = getHL7Field("PID", 16, 0);
                strReligion = getHL7Field("PID", 17, 0);
                strChartId = getHL7Field("PID", 18, 0);
                strSSN = getHL7Field("PID", 19, 0);
                strEthnicity = getHL7Field("PID", 22, 1);

                // PID-16 here is a one-letter code that is turned back into text. For example, "W"
                // becomes "Widowed". A code outside U/S/M/D/W/E is kept as the marital text
                // unchanged, such as "X" giving "X".
                strMaritalStatus = strMaritalStatusValue;
                if (strMaritalStatusValue == "U") { strMaritalStatus = "Unknown"; }
                if (strMaritalStatusValue == "S") { strMaritalStatus = "Single"; }
                if (strMaritalStatusValue == "M") { strMaritalStatus = "Married"; }
                if (strMaritalStatusValue == "D") { strMaritalStatus = "Divorced"; }
                if (strMaritalStatusValue == "W") { strMaritalStatus = "Widowed"; }
                if (strMaritalStatusValue == "E") { strMaritalStatus = "Legally Separated"; }
            }
            // PD1-4 supplies the primary care provider's last and first name in every default
            // layout. The servicetype 9 parser does not read PD1.
            strPrimaryCareProviderLastName = getHL7Field("PD1", 4, 0);
            strPrimaryCareProviderFirstName = getHL7Field("PD1", 4, 1);
        }
        /// <summary>
        /// Builds an incoming segment from message text for nPatientId. hl7MessageServer must not
        /// be null, because servicetype is read right away. This constructor sets id to
        /// nPatientId, which anything that depends on id, such as the provider links in Save, uses.
        /// </summary>
        public HL7PatientPersonalInfoSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int nPatientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            // Initialize and id must be set before parsing, because the servicetype 9 parser uses
            // nPatientId to link provider records.
            Initialize();
            id = nPatientId;
            // Loads the message text. Every getHL7Field call below depends on this running first.
            setHL7MessageLines(messageText);

            if (hl7MessageServer.servicetype == 9)
            {
                parseMessageMyJaltaLio(nPatientId);
            }
            else
            {
                parseMessageDefault(hl7MessageServer, nPatientId);
            }

            Fill();
            // Fields are marked modified only when the parsed text is non-empty, so an absent
            // value leaves that field unmarked. Parsed fields not listed here, such as Title,
            // NickName, Church and the pharmacy details, are not marked by this constructor.
            if (strMiddleInitial.Length > 0) { MiddleInitial.SetAsModified(); }
            if (strEmail.Length > 0) { Email.SetAsModified(); }
            if (strPatientNumber.Length > 0) { PatientNumber.SetAsModified(); }
            if (strSSN.Length > 0) { SSN.SetAsModified(); }
            // cSex starts at 'U', so Sex is marked modified only when PID-8 supplies a value;
            // otherwise the default is not written.
            if (getHL7Field("PID", 8, 0) != "") { Sex.SetAsModified(); }
            if (strRace.Length > 0) { Race.SetAsModified(); }
            if (strMaritalStatus.Length > 0) { MaritalStatus.SetAsModified(); }
            if (strChartId.Length > 0) { ChartId.SetAsModified(); }
            if (strEthnicity.Length > 0) { Ethnicity.SetAsModified(); }
            if (strLanguage.Length > 0) { Language.SetAsModified(); }
            if (strReligion.Length > 0) { Religion.SetAsModified(); }
            // RefSourceId and ReferralSourceDetail are marked even when they hold 0 or "".
            // RefSourceObjId is marked only when positive.
            RefSourceId.SetAsModified();
            ReferralSourceDetail.SetAsModified();
            if (nRefSourceObjId > 0) { RefSourceObjId.SetAsModified(); }
            // Both provider links are marked unconditionally, but
            // SavePrimaryCareAndReferringProvider writes the links through its own update calls
            // and then clears these flags.
            COtherProviderId.SetAsModified();
            CPrimaryProviderId.SetAsModified();
        }

        /// <summary>
        /// Wraps each backing value in an HL7Field using its FIELDS column and FIELDS_DESCRIPTION
        /// label, then keeps the addField result in the public member. Seven fields pass a fourth
        /// argument of true; keep that argument when editing them.
        /// </summary>
        private void Fill()
        {
            MiddleInitial = addField(new HL7Field(FIELDS.MiddleInitial, FIELDS_DESCRIPTION.MiddleInitial, strMiddleInitial));
            Email = addField(new HL7Field(FIELDS.Email, FIELDS_DESCRIPTION.Email, strEmail));
            PatientNumber = addField(new HL7Field(FIELDS.PatientNumber, FIELDS_DESCRIPTION.PatientNumber, strPatientNumber));
            SSN = addField(new HL7Field(FIELDS.SSN, FIELDS_DESCRIPTION.SSN, strSSN));
            // Sex is built from the char cSex, unlike the string fields around it.
            Sex = addField(new HL7Field(FIELDS.Sex, FIELDS_DESCRIPTION.Sex, cSex));
            Race = addField(new HL7Field(FIELDS.Race, FIELDS_DESCRIPTION.Race, strRace));
            MaritalStatus = addField(new HL7Field(FIELDS.MaritalStatus, FIELDS_DESCRIPTION.MaritalStatus, strMaritalStatus));
            ChartId = addField(new HL7Field(FIELDS.ChartId, FIELDS_DESCRIPTION.ChartId, strChartId));
            MainProviderId = addField(new HL7Field(FIELDS.MainProviderId, FIELDS_DESCRIPTION.MainProviderId, nMainProviderId));
            MainFacilityId = addField(new HL7Field(FIELDS.MainFacilityId, FIELDS_DESCRIPTION.MainFacilityId, nMainFacilityId));
            Title = addField(new HL7Field(FIELDS.Title, FIELDS_DESCRIPTION.Title, strTitle));
            Ethnicity = addField(new HL7Field(FIELDS.Ethnicity, FIELDS_DESCRIPTION.Ethnicity, strEthnicity));
            Language = addField(new HL7Field(FIELDS.Language, FIELDS_DESCRIPTION.Language, strLanguage));
            LanguageCode639_2b = addField(new HL7Field(FIELDS.LanguageCode639_2b, FIELDS_DESCRIPTION.LanguageCode639_2b, strLanguageCode639_2b, true));
            Religion = addField(new HL7Field(FIELDS.Religion, FIELDS_DESCRIPTION.Religion, strReligion));
            CPrimaryProviderId = addField(new HL7Field(FIELDS.CPrimaryProviderId, FIELDS_DESCRIPTION.CPrimaryProviderId, nCPrimaryProviderId));
            CPrimaryProviderReferringDoctorId = addField(new HL7Field(FIELDS.CPrimaryProviderReferringDoctorId, FIELDS_DESCRIPTION.CPrimaryProviderReferringDoctorId, nCPrimaryProviderReferringDoctorId, true));
            MaritalStatusValue = addField(new HL7Field(FIELDS.MaritalStatusValue, FIELDS_DESCRIPTION.MaritalStatusValue, strMaritalStatusValue, true));
            PrimaryCareProviderLastName = addField(new HL7Field(FIELDS.PrimaryCareProviderLastName, FIELDS_DESCRIPTION.PrimaryCareProviderLastName, strPrimaryCareProviderLastName, true));
            PrimaryCareProviderFirstName = addField(new HL7Field(FIELDS.PrimaryCareProviderFirstName, FIELDS_DESCRIPTION.PrimaryCareProviderFirstName, strPrimaryCareProviderFirstName, true));
            FormerLastName = addField(new HL7Field(FIELDS.FormerLastName, FIELDS_DESCRIPTION.FormerLastName, strFormerLastName));
            NickName = addField(new HL7Field(FIELDS.NickName, FIELDS_DESCRIPTION.NickName, strNickName));
            RequireInterpreter = addField(new HL7Field(FIELDS.RequireInterpreter, FIELDS_DESCRIPTION.RequireInterpreter, nRequireInterpreter));
            Church = addField(new HL7Field(FIELDS.Church, FIELDS_DESCRIPTION.Church, strChurch));
            COtherProviderId = addField(new HL7Field(FIELDS.COtherProviderId, FIELDS_DESCRIPTION.COtherProviderId, nCOtherProviderId));
            COtherProviderReferringDoctorId = addField(new HL7Field(FIELDS.COtherProviderReferringDoctorId, FIELDS_DESCRIPTION.COtherProviderReferringDoctorId, nCOtherProviderReferringDoctorId, true));
            Pharmacy = addField(new HL7Field(FIELDS.Pharmacy, FIELDS_DESCRIPTION.Pharmacy, strPharmacy));
            PharmacyId = addField(new HL7Field(FIELDS.PharmacyId, FIELDS_DESCRIPTION.PharmacyId, iPharmacy));
            PharmacyAddress = addField(new HL7Field(FIELDS.PharmacyAddress, FIELDS_DESCRIPTION.PharmacyAddress, strPharmacyAddress));
            PharmacyCity = addField(new HL7Field(FIELDS.PharmacyCity, FIELDS_DESCRIPTION.PharmacyCity, strPharmacyCity));
            PharmacyState = addField(new HL7Field(FIELDS.PharmacyState, FIELDS_DESCRIPTION.PharmacyState, strPharmacyState));
            PharmacyZip = addField(new HL7Field(FIELDS.PharmacyZip, FIELDS_DESCRIPTION.PharmacyZip, strPharmacyZip));
            PharmacyPhone = addField(new HL7Field(FIELDS.PharmacyPhone, FIELDS_DESCRIPTION.PharmacyPhone, strPharmacyPhone));
            PharmacyNCPDPID = addField(new HL7Field(FIELDS.PharmacyNCPDPID, FIELDS_DESCRIPTION.PharmacyNCPDPID, strPharmacyNCPDPID));
            // This member's column is "MyPnPharmacyId", not a name derived from PharmacyMyPnId.
            PharmacyMyPnId = addField(new HL7Field(FIELDS.MyPnPharmacyId, FIELDS_DESCRIPTION.MyPnPharmacyId, nMyPnPharmacyId));
            PharmacyGUID = addField(new HL7Field(FIELDS.PharmacyGUID, FIELDS_DESCRIPTION.PharmacyGUID, strPharmacyGUID));
            PharmacyFax = addField(new HL7Field(FIELDS.PharmacyFax, FIELDS_DESCRIPTION.PharmacyFax, strPharmacyFax));
            RefSourceId = addField(new HL7Field(FIELDS.RefSourceId, FIELDS_DESCRIPTION.RefSourceId, nRefSourceId));
            ReferralSource = addField(new HL7Field(FIELDS.ReferralSource, FIELDS_DESCRIPTION.ReferralSource, strReferralSource, true));
            RefSourceObjId = addField(new HL7Field(FIELDS.RefSourceObjId, FIELDS_DESCRIPTION.RefSourceObjId, nRefSourceObjId));
            ReferralSourceDetail = addField(new HL7Field(FIELDS.ReferralSourceDetail, FIELDS_DESCRIPTION.ReferralSourceDetail, strReferralSourceDetail));
            ReferringProvider = addField(new HL7Field(FIELDS.ReferringProvider, FIELDS_DESCRIPTION.ReferringProvider, strReferringProvider));
            PrimaryCareProvider = addField(new HL7Field(FIELDS.PrimaryCareProvider, FIELDS_DESCRIPTION.PrimaryCareProvider, strPrimaryCareProvider));
        }

        /// <summary>
        /// The provider and pharmacy helpers run first because they write linked records and change
        /// values and modified flags on this segment before base.Save runs.
        /// </summary>
        public override void Save()
        {
            SavePrimaryCareAndReferringProvider();
            SavePharmacy();
            base.Save();
        }

        private void SavePrimaryCareAndReferringProvider()
        {
            // Reads the name from the HL7Field rather than the backing string, so a caller's
            // change to PrimaryCareProvider.Value is used. This runs on every Save. An empty name
            // gives -1, which is passed to UpdatePrimaryProvider as is.
            strPrimaryCareProvider = PrimaryCareProvider.Value.ToString().Trim();
            int nPrimaryCareProvider = getReferringDoctorId(strPrimaryCareProvider);
            _dataAccessClient.PatientPersonalInfo.UpdatePrimaryProvider(id, nPrimaryCareProvider);
            // The link has just been written directly, so its flags are cleared, including those
            // set unconditionally by the message constructor.
            CPrimaryProviderId.SetAsNotModified();
            PrimaryCareProvider.SetAsNotModified();

            // Same resolution for the referring provider, whose result is written as the patient's
            // other-provider link.
            strReferringProvider = ReferringProvider.Value.ToString().Trim();
            int nReferringProvider = getReferringDoctorId(strReferringProvider);
            _dataAccessClient.PatientPersonalInfo.UpdateOtherProvider(id, nReferringProvider);
            CPrimaryProviderReferringDoctorId.SetAsNotModified();
            ReferringProvider.SetAsNotModified();
            COtherProviderId.SetAsNotModified();
        }

        /// <summary>
        /// Turns a doctor name into this patient's clinical-other-provider id and returns -1 for an
        /// empty name. It tries an exact name lookup first, then a last/first split, and inserts a
        /// referring doctor if both fail. In each path, the doctor id is then replaced by the
        /// patient's clinical record id, inserting that record when missing.
        /// </summary>
        private int getReferringDoctorId(string strReferringDoctor)
        {
            int nReturn = -1;
            if (strReferringDoctor.Length > 0)
            {
                nReturn = _dataAccessClient.ReferringDoctors.GetIdByName(strReferringDoctor);
                if (nReturn < 1)
                {
                    string strFirstName = "";
                    string strLastName = "";
                    // Splits "last, first" at the comma. For example, "Smith, John" gives last
                    // "Smith" and first "John", while "Smith" alone gives last "Smith" with an
                    // empty first name. Only the first two parts are used, so "Smith, John, Jr"
                    // ignores "Jr".
                    if (strReferringDoctor.Contains(","))
                    {
                        string[] arrPrimaryCareProvider = strReferringDoctor.Split(',');
                        if (arrPrimaryCareProvider.Length >= 2)
                        {
                            strLastName = arrPrimaryCareProvider[0].Trim(); //(last,first)
                            strFirstName = arrPrimaryCareProvider[1].Trim();
                        }
                        else
                        {
                            strLastName = strReferringDoctor;
                        }
                    }
                    else
                    {
                        strLastName = strReferringDoctor;
                    }
                    nReturn = _dataAccessClient.ReferringDoctors.GetIdByLastNameFirstName(strLastName, strFirstName);
                    if (nReturn < 1)
                    {
                        // The full original text is stored along with the split names. The new
                        // doctor id is then linked to this patient, and nReturn is replaced by
                        // that clinical record id.
                        nReturn = _dataAccessClient.ReferringDoctors.Insert(strReferringDoctor, "", "", "", "", "", "", "", "", "", "", false, strFirstName, "", strLastName, "", "", "", "", "", "", false, 0, 0, 0);
                        nReturn = _dataAccessClient.ClinicalOtherProviders.Insert(id, nReturn, false, "", "");
                        // The ?. call skips tracing when no tracing client is set, and the insert
                        // result is still returned.
                        _dataAccessClient.TracingClient?.SetParameter(TracingParameter.CurrentClinicalOtherProviderId, nReturn);
                    }
                    else
                    {
                        // The doctor exists under last/first. The code reuses the patient's
                        // existing clinical record for that doctor, or creates one when the lookup
                        // returns below 1.
                        if (_dataAccessClient.ClinicalOtherProviders.GetIdByReferringDoctorId(id, nReturn, true) < 1)
                        {
                            nReturn = _dataAccessClient.ClinicalOtherProviders.Insert(id, nReturn, false, "", "");
                            _dataAccessClient.TracingClient?.SetParameter(TracingParameter.CurrentClinicalOtherProviderId, nReturn);
                        }
                        else
                        {
                            nReturn = _dataAccessClient.ClinicalOtherProviders.GetIdClinicalId(id, nReturn);
                        }

                    }
                }
                else
                {
                    // The exact-name match takes the same reuse-or-create path as the last/first
                    // match above.
                    if (_dataAccessClient.ClinicalOtherProviders.GetIdByReferringDoctorId(id, nReturn, true) < 1)
                    {
                        nReturn = _dataAccessClient.ClinicalOtherProviders.Insert(id, nReturn, false, "", "");
                        _dataAccessClient.TracingClient?.SetParameter(TracingParameter.CurrentClinicalOtherProviderId, nReturn);
                    }
                    else
                    {
                        nReturn = _dataAccessClient.ClinicalOtherProviders.GetIdClinicalId(id, nReturn);
                    }
                }
            }
            return nReturn;
        }

        /// <summary>
        /// Resolves pharmacy details into PharmacyId and, on the servicetype 9 path, PharmacyGUID.
        /// Either way, it ends by clearing the modified flags on the descriptive pharmacy columns
        /// and setting them on PharmacyId, PharmacyGUID and PharmacyMyPnId.
        /// </summary>
        private void SavePharmacy()
        {
            PharmacyMyPnId.SetAsModified();
            if (_bForMyJaltaLio)
            {
                string strMyPnPharmGuid = "";
                string ncpdpid = PharmacyNCPDPID.Value.ToString();
                if (ncpdpid.Length > 0)
                {
                    // Looks up the GUID by NCPDP id in the local prescribe-service pharmacy table.
                    // If it is missing there, the pharmacy row is fetched from Prescribe by NCPDP,
                    // copied into the local table, and its Guid is used. Nullable numeric and date
                    // columns are passed as null when DBNull.
                    strMyPnPharmGuid = _dataAccessClient.PharmaciesFromPrescribeService.GetPharmacyGuidByPharmacyNCPDP(ncpdpid);
                    if (strMyPnPharmGuid.Length == 0)
                    {
                        DataRow drPharmacy = _dataAccessClient.Prescribe.GetPharmacyByNCPDP(ncpdpid);
                        if (drPharmacy != null)
                        {
                            _dataAccessClient.PharmaciesFromPrescribeService.Insert(Convert.ToString(drPharmacy["Guid"]), (drPharmacy.IsNull("ID") ? null : Convert.ToInt32(drPharmacy["ID"])),
                            Convert.ToString(drPharmacy["Status"]), Convert.ToString(drPharmacy["NCPDP"]), Convert.ToString(drPharmacy["Store"]), Convert.ToString(drPharmacy["StoreName"]),
                            Convert.ToString(drPharmacy["Address1"]), Convert.ToString(drPharmacy["Address2"]), Convert.ToString(drPharmacy["Telephone1"]), Convert.ToString(drPharmacy["Telephone2"]),
                            Convert.ToString(drPharmacy["Fax"]), Convert.ToString(drPharmacy["PhoneAlt1"]), Convert.ToString(drPharmacy["PhoneAlt2"]), Convert.ToString(drPharmacy["PhoneAlt3"]),
                            Convert.ToString(drPharmacy["PhoneAlt4"]), Convert.ToString(drPharmacy["PhoneAlt5"]), Convert.ToString(drPharmacy["City"]), (drPharmacy.IsNull("StateID") ? null : Convert.ToInt32(drPharmacy["StateID"])),
                            Convert.ToString(drPharmacy["Zip"]), (drPharmacy.IsNull("TouchDate") ? null : Convert.ToDateTime(drPharmacy["TouchDate"])), Convert.ToString(drPharmacy["StateAbbr"]),
                            (drPharmacy.IsNull("TypeID") ? null : Convert.ToInt32(drPharmacy["TypeID"])),
                            (drPharmacy.IsNull("DetailTypeID") ? null : Convert.ToInt32(drPharmacy["DetailTypeID"])));
                            strMyPnPharmGuid = Convert.ToString(drPharmacy["Guid"]);
                        }
                    }
                }
                // The GUID is assigned even when empty. An empty or unresolved NCPDPID therefore
                // replaces any GUID loaded with the record by "".
                PharmacyGUID.Value = strMyPnPharmGuid;
                if (strMyPnPharmGuid.Length == 0)
                {
                    // Without a GUID, the id is re-resolved only if name, address or city changed.
                    // The order is: NCPDPID lookup, then name/city/address lookup, then insert.
                    // For example, a name with no NCPDPID and no match is inserted, and its new id
                    // is stored. An insert result of 0 or less stores 0.
                    if (Pharmacy.Modified || PharmacyAddress.Modified || PharmacyCity.Modified)
                    {
                        PharmacyId.SetAsModified();
                        // An empty pharmacy name clears the link by storing 0.
                        if (Pharmacy.Value.ToString() == "")
                        {
                            PharmacyId.Value = 0;
                        }
                        else
                        {
                            int nPharmacyId = 0;
                            if (PharmacyNCPDPID.Value.ToString() != "")
                            {
                                nPharmacyId = _dataAccessClient.Pharmacies.GetIdByNCPDPID(PharmacyNCPDPID.Value.ToString());
                            }
                            if (nPharmacyId > 0)
                            {
                                PharmacyId.Value = nPharmacyId;
                            }
                            else
                            {
                                if (Pharmacy.Value.ToString() != "")
                                {
                                    nPharmacyId = _dataAccessClient.Pharmacies.GetIdByNameAndCity(Pharmacy.Value.ToString(), PharmacyCity.Value.ToString(), PharmacyAddress.Value.ToString());
                                    if (nPharmacyId <= 0)
                                    {
                                        nPharmacyId = _dataAccessClient.Pharmacies.Insert(Pharmacy.Value.ToString(), PharmacyCity.Value.ToString(), "", PharmacyAddress.Value.ToString(), PharmacyPhone.Value.ToString(), PharmacyFax.Value.ToString(), false);
                                    }
                                    if (nPharmacyId > 0)
                                    {
                                        PharmacyId.Value = nPharmacyId;
                                    }
                                    else
                                    {
                                        PharmacyId.Value = 0;
                                    }
                                }
                                else
                                {
                                    PharmacyId.Value = 0;
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                // Outside servicetype 9, the pharmacy is matched by name only. An empty name
                // stores -1 rather than 0.
                PharmacyId.SetAsModified();
                if (Pharmacy.Value.ToString() != "")
                {
                    int nPharmacyId = _dataAccessClient.Pharmacies.GetIdByName(Pharmacy.Value.ToString());
                    // Only a lookup result of exactly 0 triggers an insert, and that insert passes
                    // city and address but empty phone and fax. Any other lookup result, including
                    // a negative one, is stored as the id.
                    if (nPharmacyId == 0)
                    {
                        nPharmacyId = _dataAccessClient.Pharmacies.Insert(Pharmacy.Value.ToString(), PharmacyCity.Value.ToString(), "", PharmacyAddress.Value.ToString(), "", "", false);
                        PharmacyId.Value = nPharmacyId;
                    }
                    else
                    {
                        PharmacyId.Value = nPharmacyId;
                    }
                }
                else
                {
                    PharmacyId.Value = -1;
                }
            }

            // These columns are cleared so that, of the pharmacy columns, only the ids and GUID
            // stay flagged after this method. PharmacyGUID is flagged even on the non-servicetype
            // 9 path, where its value was not changed here.
            Pharmacy.SetAsNotModified();
            PharmacyAddress.SetAsNotModified();
            PharmacyCity.SetAsNotModified();
            PharmacyState.SetAsNotModified();
            PharmacyPhone.SetAsNotModified();
            PharmacyZip.SetAsNotModified();
            PharmacyNCPDPID.SetAsNotModified();
            PharmacyFax.SetAsNotModified();
            PharmacyId.SetAsModified();
            PharmacyGUID.SetAsModified();
        }
    }
}
