/*
 * Builds a C-CDA clinical document for one patient and appointment and returns it as serialized
 * XML. GetXml first reads display options from the optional DataSet. It then pulls patient,
 * address, appointment, provider, facility, taxonomy and procedure rows through Client and stores
 * the results in instance fields shared across the partial class. Next it creates one
 * POCD_MT000040ClinicalDocument and runs the header builder chosen by the transition-care flag,
 * then a fixed sequence of builder calls, then loadComponents and Serialize. Because data passes
 * through fields rather than arguments, every lookup must finish before the first builder runs.
 * The header and authenticator builders shown here read only the language code and the captured
 * timestamp, and the other builders shown use only constants.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        /// <summary>
        /// These are set at the start of GetXml. Instance fields keep their values between calls on
        /// the same object, so any field a call does not reassign still holds what an earlier call
        /// left.
        /// </summary>
        private int _nPatientId = 0;                           private int _nApptId = 0;
        private int _nCountMedication = 0;
        /// <summary>
        /// _bTransitionCare picks the header variant. The two address flags copy GetXml's local
        /// provider and facility address options so those choices outlive the method.
        /// </summary>
        private bool _bTransitionCare = false;                 private bool _bShowProviderAddress = false;            private bool _bShowFacilityAddress = false;
        /// <summary>
        /// _PatientDobDate keeps the birth date as a DateTime alongside the yyyyMMdd string in
        /// _PatientDob. The appointment times here and below are assigned only when the appointment
        /// row is found.
        /// </summary>
        private DateTime _PatientDobDate;                      private DateTime _dtApptCheckIn;
        private DateTime _dtApptCheckOut;                      private DateTime _dtApptDate;
        /// <summary>
        /// _ApptProviderId comes from the appointment row and is the key used to fetch the
        /// provider. Without an appointment row it keeps its previous value, which is zero on a
        /// fresh instance.
        /// </summary>
        private int _ApptProviderId;                           private int _ApptDuration;
        /// <summary>
        /// Captured once per GetXml call, so the document effectiveTime and the authenticator time
        /// carry the same instant.
        /// </summary>
        private DateTime _dtCurrentDateTime;
        /// <summary>
        /// Returns the document XML. ds may be null; then every Show flag stays false and the
        /// details they gate are skipped. When ds is given, it must contain tables named
        /// Demographics, Provider and Facility, because each is read without a null check.
        /// </summary>
        public string GetXml(int nPatientId, int nApptId, DataSet ds, bool bTransitionCare)
        {
            _nApptId = nApptId;
            _nPatientId = nPatientId;
            _bTransitionCare = bTransitionCare;
            // Holds the provider taxonomy key. If no provider row is found it stays zero and is
            // still passed to ListTaxonomies.GetById below.
            int taxonomyId = 0;

            _dtCurrentDateTime = DateTime.Now;

            // #Demographics 
            bool bShowDemographics = false;
            bool bShowLanguage = false;
            bool bShowRace = false;
            bool bShowEthnicity = false;
            if (ds != null)
            {
                if (ds.Tables["Demographics"].Rows.Count > 0)
                {
                    DataTable dtDemographics = ds.Tables["Demographics"];
                    // The filter keeps only enabled rows of group 1, so each matching case sets
                    // its flag to true, and a disabled or absent option leaves the flag false.
                    // Example: with rows id 1 and 3 enabled, demographics and ethnicity are shown
                    // but race and language are not.
                    foreach (DataRow dr in dtDemographics.Select(" value = true AND ParentId = " + 1.ToString()))
                    {
                        // Ids outside 1 to 4 are ignored.
                        switch (Convert.ToInt32(dr["id"]))
                        {
                            case 1:
                                bShowDemographics = (bool)dr["value"];
                                break;
                            case 2:
                                bShowRace = (bool)dr["value"];
                                break;
                            case 3:
                                bShowEthnicity = (bool)dr["value"];
                                break;
                            case 4:
                                bShowLanguage = (bool)dr["value"];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            //_PatientPersonalInfo
            var dr_PatientPersonalInfo = Client.PatientPersonalInfo.GetPersonalInfoByPatientId(_nPatientId);
            // Language and the ssn value are read whatever the options say. Sex, language code,
            // race and ethnicity are filled only when their flags are on.
            if (dr_PatientPersonalInfo != null)
            {
                _strLanguage = Convert.ToString(dr_PatientPersonalInfo["Language"]);
                _PatientSnn = dr_PatientPersonalInfo["ssn"].ToString();
                if (bShowDemographics)
                    _PatientSex = dr_PatientPersonalInfo["sex"].ToString();
                // Any sex value other than F names the patient Male, so M, U and blank all give
                // Male.
                if (bShowDemographics)
                    _PatientSexName = dr_PatientPersonalInfo["sex"].ToString() == "F" ? "Female" : "Male";

                // The code comes from the iso_code639_2b column of the row matching the patient's
                // language name. If no row matches, _strLanguageCode is not assigned here.
                if (bShowLanguage)
                {
                    var dr_PatientLanguage = Client.PatientLanguages.GetByLanguage(_strLanguage);
                    if (dr_PatientLanguage != null)
                        _strLanguageCode = Convert.ToString(dr_PatientLanguage["iso_code639_2b"]);
                }

                if (bShowRace)
                {
                    var dr_PatientRace = Client.PatientRaces.GetRacesByPatientId(nPatientId);
                    if (dr_PatientRace != null)
                    {
                        // Only the first entry of the comma-separated race list is used. For
                        // White,Asian the race is White, and its value is looked up by that
                        // description.
                        string[] arr_races = dr_PatientRace.Split(',');
                        _PatientRace = arr_races[0];
                        _PatientRaceValue = Client.Races.GetRaceValueByDescription(_PatientRace);
                    }
                }

                // The ethnicity text comes from the personal-info row, and its coded value from a
                // lookup by that text.
                if (bShowEthnicity)
                {
                    _PatientEthnicity = dr_PatientPersonalInfo["ethnicity"].ToString();
                    _PatientEthnicityValue = Client.Ethnics.GetEthnicValueByDescription(_PatientEthnicity);
                }

                // Maps the stored status text to a one-letter code and a display name, and Unknown
                // clears both. Matching is exact and case-sensitive, so text not listed, such as
                // single, leaves both fields unchanged.
                switch (dr_PatientPersonalInfo["maritalstatus"].ToString())
                {
                    case "Single":
                        _PatientMaritalStatus = "S";
                        _PatientMaritalStatusName = "Never Married";
                        break;
                    case "Married":
                        _PatientMaritalStatus = "M";
                        _PatientMaritalStatusName = "Married";
                        break;
                    case "Divorced":
                        _PatientMaritalStatus = "D";
                        _PatientMaritalStatusName = "Divorced";
                        break;
                    case "Widowed":
                        _PatientMaritalStatus = "W";
                        _PatientMaritalStatusName = "Widowed";
                        break;
                    case "Legally Separated":
                        _PatientMaritalStatus = "L";
                        _PatientMaritalStatusName = "Legally Separated";
                        break;
                    case "Unknown":
                        _PatientMaritalStatus = "";
                        _PatientMaritalStatusName = "";
                        break;
                    default:
                        break;
                }
            }

            //_PatientPresentAddress
            var dr_PatientPresentAddress = Client.PatientPresentAddress.GetByPatientId(_nPatientId, true);
            if (dr_PatientPresentAddress != null)
            {
                // Home phone takes priority over cell and is tagged HP; the cell is tagged MC. If
                // both are empty, neither phone field is assigned.
                if (Convert.ToString(dr_PatientPresentAddress["homephone"]) != string.Empty)
                {
                    _PatientHomeOrCellPhone = "tel:" + Convert.ToDouble(Regex.Replace(Convert.ToString(dr_PatientPresentAddress["homephone"]), @"\D", "")).ToString("(###) ###-####");
                    _PatientHomeOrCellPhoneUse = "HP";
                }
                else if (Convert.ToString(dr_PatientPresentAddress["cell"]) != string.Empty)
                {
                    _PatientHomeOrCellPhone = "tel:" + Convert.ToDouble(Regex.Replace(Convert.ToString(dr_PatientPresentAddress["cell"]), @"\D", "")).ToString("(###) ###-####");
                    _PatientHomeOrCellPhoneUse = "MC";
                }
                // Address parts are copied unconditionally, since the patient address has no
                // display option, unlike provider and facility addresses.
                _PatientAddress = Convert.ToString(dr_PatientPresentAddress["Address"]);
                _PatientApt = Convert.ToString(dr_PatientPresentAddress["Apt"]);
                _PatientCity = Convert.ToString(dr_PatientPresentAddress["City"]);
                _PatientState = Convert.ToString(dr_PatientPresentAddress["State"]);
                _PatientZip = Convert.ToString(dr_PatientPresentAddress["Zip"]);
                _PatientCountry = Convert.ToString(dr_PatientPresentAddress["Country"]);
                _PatientCountryCode = Convert.ToString(dr_PatientPresentAddress["CountryCode"]);
            }

            //Patients
            var dr_Patients = Client.Patients.GetById(nPatientId, true);
            if (dr_Patients != null)
            {
                _PatientFirstName = Convert.ToString(dr_Patients["firstname"]);
                _PatientLastName = Convert.ToString(dr_Patients["lastname"]);
                // The birth date is kept both as a yyyyMMdd string and as a DateTime.
                _PatientDob = Convert.ToDateTime(dr_Patients["dob"]).ToString("yyyyMMdd");
                _PatientDobDate = Convert.ToDateTime(dr_Patients["dob"]);
            }

            //_patientAppointment
            var dr_patientAppointment = Client.PatientAppointments.GetById(_nApptId, false, false, true);
            // Appointment values drive the later lookups: the provider id selects the provider
            // row, the facility name selects the service facility, and the appointment date
            // selects the clinical procedure.
            if (dr_patientAppointment != null)
            {
                _ApptDuration = Convert.ToInt32(dr_patientAppointment["apptduration"]);
                _dtApptDate = Convert.ToDateTime(dr_patientAppointment["apptdate"]);
                _dtApptCheckIn = Convert.ToDateTime(dr_patientAppointment["checkintime"]);
                _dtApptCheckOut = Convert.ToDateTime(dr_patientAppointment["checkouttime"]);
                _ApptFacility = Convert.ToString(dr_patientAppointment["facility"]);
                _ApptProvider = Convert.ToString(dr_patientAppointment["provider"]);
                _ApptProviderId = Convert.ToInt32(dr_patientAppointment["providerid"]);
            }

            //#ProviderInformationRecipients
            bool bShowProviderName = false;
            bool bShowProviderAddress = false;
            bool bShowProviderPhone = false;
            if (ds != null)
            {
                if (ds.Tables["Provider"].Rows.Count > 0)
                {
                    DataTable dtProvider = ds.Tables["Provider"];
                    // Uses the same scheme as the demographics options, with group 2 and ids 1 to
                    // 3 for name, address and phone.
                    foreach (DataRow dr in dtProvider.Select(" value = true AND ParentId = " + 2.ToString()))
                    {
                        switch (Convert.ToInt32(dr["id"]))
                        {
                            case 1:
                                bShowProviderName = (bool)dr["value"];
                                break;
                            case 2:
                                bShowProviderAddress = (bool)dr["value"];
                                break;
                            case 3:
                                bShowProviderPhone = (bool)dr["value"];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Kept in a field so the address choice survives beyond this method.
            _bShowProviderAddress = bShowProviderAddress;
            int provCountryId = 0;

            //Providers
            var dr_Providers = Client.Providers.GetById(_ApptProviderId);
            // NPI and taxonomy id are always read from the provider row; phone, address and name
            // only when enabled. An empty phone yields an empty string rather than a tel: value.
            if (dr_Providers != null)
            {
                if (bShowProviderPhone)
                    _ApptProviderPhone = Convert.ToString(dr_Providers["Phone"]) != string.Empty ? "tel:" + Convert.ToDouble(Regex.Replace(Convert.ToString(dr_Providers["Phone"]), @"\D", "")).ToString("(###) ###-####") : "";
                if (bShowProviderAddress)
                {
                    _ApptProviderAddress = Convert.ToString(dr_Providers["Address"]);
                    _ApptProviderCity = Convert.ToString(dr_Providers["City"]);
                    _ApptProviderState = Convert.ToString(dr_Providers["State"]);
                    _ApptProviderZip = Convert.ToString(dr_Providers["Zip"]);
                    _ApptProviderCountry = Convert.ToString(dr_Providers["Country"]);
                    // The country id is set only when the address is shown, so the country lookup
                    // below runs only in that case and only for a positive id.
                    provCountryId = Convert.ToInt32(dr_Providers["Countryid"]);
                }
                if (bShowProviderName)
                {
                    _ApptProviderFisrtName = Convert.ToString(dr_Providers["FirstName"]);
                    _ApptProviderLastName = Convert.ToString(dr_Providers["LastName"]);
                }
                _ApptProviderNpi = Convert.ToString(dr_Providers["npi"]);
                taxonomyId = Convert.ToInt32(dr_Providers["TaxonomyId"]);
            }
            if (provCountryId > 0)
                _ApptProviderCountryCode = Client.Countries.GetIso3166Alpha2ById(provCountryId);

            // Runs even when taxonomyId is zero, but the code and type are taken only if a row
            // comes back.
            var dr_Taxonomy = Client.ListTaxonomies.GetById(taxonomyId);
            if (dr_Taxonomy != null)
            {
                _ApptProviderTaxonomyCode = dr_Taxonomy["code"].ToString();
                _ApptProviderTaxonomyType = dr_Taxonomy["type"].ToString();
            }

            //#FacilityInformationRecipients
            bool bShowFacilityName = false;
            bool bShowFacilityAddress = false;
            bool bShowFacilityPhone = false;
            if (ds != null)
            {
                if (ds.Tables["Facility"].Rows.Count > 0)
                {
                    DataTable dtFacility = ds.Tables["Facility"];
                    // Group 3 options for facility name, address and phone, read the same way as
                    // the provider group.
                    foreach (DataRow dr in dtFacility.Select(" value = true AND ParentId = " + 3.ToString()))
                    {
                        switch (Convert.ToInt32(dr["id"]))
                        {
                            case 1:
                                bShowFacilityName = (bool)dr["value"];
                                break;
                            case 2:
                                bShowFacilityAddress = (bool)dr["value"];
                                break;
                            case 3:
                                bShowFacilityPhone = (bool)dr["value"];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            _bShowFacilityAddress = bShowFacilityAddress;
            int facCountryId = 0;
            int servFacilityTaxonomyid = 0;

            //ServiceFacilities
            var dr_ServiceFacilities = Client.ServiceFacilities.GetByName(_ApptFacility, true, false);
            // The facility is found by the name string from the appointment. A name with no
            // matching row leaves all facility fields as they were.
            if (dr_ServiceFacilities != null)
            {
                int servicefacilityid = Convert.ToInt32(dr_ServiceFacilities["servicefacilityid"]);
                servFacilityTaxonomyid = Convert.ToInt32(dr_ServiceFacilities["taxonomyid"]);
                _ApptFacilityNpi = Convert.ToString(dr_ServiceFacilities["npinumber"]);
                _ApptFacilityTaxId = Convert.ToString(dr_ServiceFacilities["taxid"]);
                if (bShowFacilityName)
                    _ApptFacilityName = Convert.ToString(dr_ServiceFacilities["name"]);
                if (bShowFacilityAddress)
                {
                    _ApptFacilityAddress = Convert.ToString(dr_ServiceFacilities["address"]);
                    _ApptFacilityCity = Convert.ToString(dr_ServiceFacilities["city"]);
                    _ApptFacilityState = Convert.ToString(dr_ServiceFacilities["state"]);
                    _ApptFacilityZip = Convert.ToString(dr_ServiceFacilities["zip"]);
                    _ApptFacilityCountry = Convert.ToString(dr_ServiceFacilities["country"]);
                    facCountryId = Convert.ToInt32(dr_ServiceFacilities["CountryId"]);
                }
                if (bShowFacilityPhone)
                    _ApptFacilityPhone = Convert.ToString(dr_ServiceFacilities["phone"]) != string.Empty ? "tel:" + Convert.ToDouble(Regex.Replace(Convert.ToString(dr_ServiceFacilities["phone"]), @"\D", "")).ToString("(###) ###-####") : "";
            }
            // Overwrites the country name read above, in the same field, with the value
            // GetIso3166Alpha2ById returns for the id. The provider instead keeps the name and
            // stores the looked-up value in _ApptProviderCountryCode.
            if (facCountryId > 0)
                _ApptFacilityCountry = Client.Countries.GetIso3166Alpha2ById(facCountryId);

            // Unlike the provider taxonomy lookup, this one is skipped when the id is zero.
            if (servFacilityTaxonomyid > 0)
            {
                var dr_ListTaxonomySF = Client.ListTaxonomies.GetById(servFacilityTaxonomyid);
                if (dr_ListTaxonomySF != null)
                {
                    _ApptFacilityTaxonomyCode = dr_ListTaxonomySF["code"].ToString();
                    _ApptFacilityTaxonomyType = dr_ListTaxonomySF["type"].ToString();
                }
            }

            // Procedure code and description come from the patient's clinical procedure on the
            // appointment date. With no appointment row, the date keeps its previous value, which
            // is DateTime.MinValue on a fresh instance.
            var dr_ClinicalProcedure = Client.ClinicalProcedures.GetByPatientIdAndDate(nPatientId, _dtApptDate);
            if (dr_ClinicalProcedure != null)
            {
                _ApptProcedureCode = Convert.ToString(dr_ClinicalProcedure["proccode"]);
                _ApptProcedureDescription = Convert.ToString(dr_ClinicalProcedure["description"]);
            }

            // A single document object is built up in place by the calls below, and moodCode is
            // left null.
            POCD_MT000040ClinicalDocument ccda = new POCD_MT000040ClinicalDocument();
            ccda.moodCode = null;

            try
            {
                // Exactly one header builder runs: the CCD header for transition care, or the
                // progress-note header otherwise.
                if (_bTransitionCare)  //Transition Care
                    getHeaderSectionTransitionCare(ref ccda);
                else                //Subsequent Care
                    getHeaderSection(ref ccda);

                // The remaining builders run in a fixed order after the header, and loadComponents
                // is the only one given ds for its section options.
                getRecordTarget(ref ccda);
                getAuthor(ref ccda);
                getDataEntered(ref ccda);
                getEncounter(ref ccda);
                getInformant(ref ccda);
                getParticipant(ref ccda);
                getInFulfillmentOf(ref ccda);
                getAuthorization(ref ccda);
                getCustodian(ref ccda);
                getInformationRecipient(ref ccda);
                getLegalAuthenticator(ref ccda);
                getAuthenticator(ref ccda);
                getDocumentationOf(ref ccda);
                loadComponents(ref ccda, ds);
                // Serialize turns the finished object into the XML string returned to the caller.
                string strXml = ccda.Serialize();

                return strXml;
            }
            catch (Exception e)
            {
                // Any exception from the builders or from serialization reaches the caller, so no
                // partial XML is returned.
                throw e;
            }
        }

        #region Section Population
        // 2.16.840.1.113883.1.3 POCD_HD000040
        // 2.16.840.1.113883.3.88.11.32.1 Document Header template
        // 2.16.840.1.113883.10.20.22.1.1 Document Header template

        //Transition Care
        private void getHeaderSectionTransitionCare(ref POCD_MT000040ClinicalDocument cda)
        {
            // The language falls back to nullFlavor NI when no code was found; any non-empty code
            // replaces it.
            CS _csLang = new CS { nullFlavor = "NI" };
            if (_strLanguageCode != "")
                _csLang = new CS { code = _strLanguageCode };

            cda.realmCode = new CS[]
            { 
                new CS { code = "US" }
            };
            cda.typeId = new POCD_MT000040InfrastructureRoottypeId
            {
                root = "2.16.840.1.113883.1.3",
                extension = "POCD_HD000040"
            };
            cda.templateId = new II[]
            { 
                new II{ root = "2.16.840.1.113883.10.20.22.1.1" },          // 2015 C-CDA Template (15)
                new II{ root = "2.16.840.1.113883.10.20.22.1.2" }           // Continuity of Care Document(CCD) template (8)
            };
            // The document id uses a fixed root and extension, so every generated document carries
            // the same id.
            cda.id = new II
            {
                root = "2.16.840.1.113883.19.5.99999.1",
                extension = "TT988"
            };
            // The LOINC code and the title set this transition-of-care header apart from the
            // subsequent-care one, which otherwise sets the same fields.
            cda.code = new CE
            {
                codeSystem = "2.16.840.1.113883.6.1",
                codeSystemName = "LOINC",
                code = "34133-9",
                displayName = "Summarization of Episode Note"
            };
            cda.title = new ST
            {
                Text = new string[] { "Transition of Care Summary" }
            };
            // The format yyyyMMddHHmmss.ffff gives fourteen digits through the seconds, a dot,
            // then four fractional-second digits.
            cda.effectiveTime = new TS
            {
                value = _dtCurrentDateTime.ToString("yyyyMMddHHmmss.ffff")
            };
            cda.confidentialityCode = new CE
            {
                code = "N",
                codeSystem = "2.16.840.1.113883.5.25"
            };
            cda.languageCode = _csLang;
            // setId is marked UNK and versionNumber is fixed at 1 for every document.
            cda.setId = new II
            {
                nullFlavor = "UNK"
            };
            cda.versionNumber = new INT
            {
                value = "1"
            };
        }
        //Subsequent Care
        private void getHeaderSection(ref POCD_MT000040ClinicalDocument cda)
        {
            // Same steps as the transition-care header; only the second templateId, the LOINC code
            // and display name, and the title differ.
            CS _csLang = new CS { nullFlavor = "NI" };
            if (_strLanguageCode != "")
                _csLang = new CS { code = _strLanguageCode };

            cda.realmCode = new CS[]
            { 
                new CS { code = "US" }
            };
            cda.typeId = new POCD_MT000040InfrastructureRoottypeId
            {
                root = "2.16.840.1.113883.1.3",
                extension = "POCD_HD000040"
            };
            cda.templateId = new II[]
            { 
                new II{ root = "2.16.840.1.113883.10.20.22.1.1" },      // 2015 C-CDA Template (15)
                new II{ root = "2.16.840.1.113883.10.20.22.1.9" }       // Progress note (30)
            };
            cda.id = new II
            {
                root = "2.16.840.1.113883.19.5.99999.1",
                extension = "TT988"
            };
            cda.code = new CE
            {
                codeSystem = "2.16.840.1.113883.6.1",
                codeSystemName = "LOINC",
                code = "11506-3",
                displayName = "Subsequent Evaluation Note"
            };
            cda.title = new ST
            {
                Text = new string[] { "Clinical Summary" }
            };
            cda.effectiveTime = new TS
            {
                value = _dtCurrentDateTime.ToString("yyyyMMddHHmmss.ffff")
            };
            cda.confidentialityCode = new CE
            {
                code = "N",
                codeSystem = "2.16.840.1.113883.5.25"
            };
            cda.languageCode = _csLang;
            cda.setId = new II
            {
                nullFlavor = "UNK"
            };
            cda.versionNumber = new INT
            {
                value = "1"
            };
        }
        /// <summary>
        /// Fills dataEnterer with a fixed identifier under the same root used by the authenticator
        /// and informant. Code, address, telecom and name are all marked UNK, and no patient or
        /// appointment data is used.
        /// </summary>
        private void getDataEntered(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.dataEnterer = new POCD_MT000040DataEnterer()
            {
                assignedEntity = new POCD_MT000040AssignedEntity()
                {
                    id = new II[]
                {
                    new II
                    {
                        root = "2.16.840.1.113883.4.6",
                        extension = "999999943252"
                    }
                },
                    code = new CE
                    {
                        nullFlavor = "UNK"
                    },
                    addr = new AD[]
                {
                    new AD
                    {
                        nullFlavor = "UNK"
                    }
                },
                    telecom = new TEL[]
                {
                    new TEL
                    {
                        nullFlavor = "UNK"
                    }
                },
                    assignedPerson = new POCD_MT000040Person()
                    {
                        name = new PN[]
                    {
                        new PN
                        {
                            nullFlavor = "UNK"
                        }
                    }
                    }
                }
            };
        }
        /// <summary>
        /// Adds one recipient whose person name and organization name are both UNK. None of the
        /// provider or facility fields gathered in GetXml appear here.
        /// </summary>
        private void getInformationRecipient(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.informationRecipient = new POCD_MT000040InformationRecipient[]
            {
                new POCD_MT000040InformationRecipient()
                {
                    intendedRecipient = new POCD_MT000040IntendedRecipient()
                    {
                        informationRecipient = new POCD_MT000040Person()
                        {
                            name = new PN[]
                        {
                            new PN
                            {
                                nullFlavor = "UNK"
                            }
                        }
                        },
                        receivedOrganization = new POCD_MT000040Organization()
                        {
                            name = new ON[]
                        {
                            new ON
                            {
                                nullFlavor = "UNK"
                            }
                        }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Adds one authenticator signed with code S at the captured document time. It has a fixed
        /// identifier, and every other detail is UNK.
        /// </summary>
        private void getAuthenticator(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.authenticator = new POCD_MT000040Authenticator[]
            { 
                new POCD_MT000040Authenticator
                {
                    time = new TS{ value = _dtCurrentDateTime.ToString("yyyyMMddHHmmss.ffff") },
                    signatureCode = new CS{ code = "S" },
                    assignedEntity = new POCD_MT000040AssignedEntity
                    {
                        id = new II[]
                        {
                            new II
                            {
                                extension = "999999999",
                                root = "2.16.840.1.113883.4.6"
                            }
                        },
                        code = new CE
                        {
                            nullFlavor = "UNK"
                        },
                        addr = new AD[]
                        {
                            new AD
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        telecom = new TEL[]
                        {
                            new TEL
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        assignedPerson = new POCD_MT000040Person
                        {
                            name = new PN[]
                            {
                                new PN
                                {
                                    nullFlavor = "UNK"
                                }
                            }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Adds two informants. The first is an assigned entity with a fixed identifier; the second
        /// is a related person, classCode PRS, with no id and with code, address, telecom and name
        /// all UNK.
        /// </summary>
        private void getInformant(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.informant = new POCD_MT000040Informant12[]
            {	
                new POCD_MT000040Informant12
                {
                    Item = new POCD_MT000040AssignedEntity
                    {
                        id = new II[]
                        {
                            new II
                            {
                                extension = "KP00017",
                                root = "2.16.840.1.113883.4.6"
                            }
                        },
                        code = new CE
                        {
                            nullFlavor = "UNK"
                        },
                        addr = new AD[]
                        {
                            new AD
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        telecom = new TEL[]
                        {
                            new TEL
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        assignedPerson = new POCD_MT000040Person
                        {
                            name = new PN[]
                            {
                                new PN
                                {
                                    nullFlavor = "UNK"
                                }
                            }
                        }
                    }
                },
                new POCD_MT000040Informant12
                {
                    Item = new POCD_MT000040RelatedEntity
                    {
                        classCode = "PRS",
                        code = new CE
                        {
                            nullFlavor = "UNK"
                        },
                        addr = new AD[]
                        {
                            new AD
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        telecom = new TEL[]
                        {
                            new TEL
                            {
                                nullFlavor = "UNK"
                            }
                        },
                        relatedPerson = new POCD_MT000040Person
                        {
                            name = new PN[]
                            {
                                new PN
                                {
                                    nullFlavor = "UNK"
                                }
                            }
                        }
                    }
                }
            };
        }
        #endregion
    }
}
