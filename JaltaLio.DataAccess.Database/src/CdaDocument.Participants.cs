/*
 * Fills five parts of a CDA clinical document (participant, inFulfillmentOf, authorization,
 * recordTarget and author) from instance fields of the partial CdaDocument class. Each private get
 * method takes the document by ref and assigns exactly one array-valued property, replacing
 * whatever it held before. None of them changes instance fields or reads what another has written,
 * so they can run in any order. Patient and provider fields that equal the empty string become
 * elements carrying a nullFlavor instead of a value. Several parts are filled entirely with fixed
 * codes and identifiers.
 */
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        /// <summary>
        /// Writes a single participant whose codes, address, phone and name are all fixed
        /// placeholders; only the time interval depends on state, coming from _dtCurrentDateTime.
        /// </summary>
        private void getParticipant(ref POCD_MT000040ClinicalDocument cda)
        {
            // Items and ItemsElementName are parallel arrays: index 0 is tagged low and index 1
            // high, so their order must match. Both ends use the same yyyyMMdd day, so a current
            // time on 5 March 2024 gives low = high = "20240305".
            cda.participant = new POCD_MT000040Participant1[] {
                new POCD_MT000040Participant1() {
                    // typeCode, classCode and code are literal values, and the associated person's
                    // address, phone and name are all nullFlavor "UNK", so this entry never
                    // reflects patient data.
                    typeCode = "IND",
                    time = new IVL_TS {
                        Items = new QTY[]{
                            new IVXB_TS() {value = _dtCurrentDateTime.ToString("yyyyMMdd") },
                            new IVXB_TS() {value = _dtCurrentDateTime.ToString("yyyyMMdd") }
                       },
                        ItemsElementName = new ItemsChoiceType2[]{ ItemsChoiceType2.low, ItemsChoiceType2.high }
                    },
                    associatedEntity = new POCD_MT000040AssociatedEntity()
                    {
                        classCode = "NOK",
                        code = new CE() { code = "MTH", codeSystem = "2.16.840.1.113883.5.111" },
                        addr = new AD[] { new AD() { nullFlavor = "UNK" } },
                        telecom = new TEL[] { new TEL() { nullFlavor = "UNK" } },
                        associatedPerson = new POCD_MT000040Person() { name = new PN[] { new PN() { nullFlavor = "UNK" } }}
                    }
                }
            };
        }

        /// <summary>
        /// Reads no instance state, so every document gets the same single order, with the same
        /// root and extension identifier.
        /// </summary>
        private void getInFulfillmentOf(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.inFulfillmentOf = new POCD_MT000040InFulfillmentOf[] {
                new POCD_MT000040InFulfillmentOf()
                {
                    // The order carries only classCode, moodCode and one identifier. It has no
                    // code or other fields.
                    order = new POCD_MT000040Order()
                    {
                        classCode = "ACT",
                        moodCode = "RQO",
                        id = new II[]{ new II() { root = "2.16.840.1.113883.19", extension = "12345-67890"  } }
                    }
                }
            };
        }

        /// <summary>
        /// Adds one authorization whose consent has a fixed id root, an unknown code (nullFlavor
        /// "UNK") and status "completed". No instance field is read.
        /// </summary>
        private void getAuthorization(ref POCD_MT000040ClinicalDocument cda)
        {
            cda.authorization = new POCD_MT000040Authorization[] {
                new POCD_MT000040Authorization()
                {
                    typeCode = "AUTH",
                    consent = new POCD_MT000040Consent()
                    {
                        id = new II[] { new II() { root = "629deb70-5306-11df-9879-0800200c9a66" } },
                        code = new CE() { nullFlavor = "UNK" },
                        statusCode = new CS() { code ="completed"}
                    }
                }
            };
        }

        /// <summary>
        /// Builds each optional coded value and address part as a local that starts with nullFlavor
        /// "NI" and is replaced only when its source field is not the empty string. It then
        /// assembles them into one recordTarget that replaces cda.recordTarget.
        /// </summary>
        private void getRecordTarget(ref POCD_MT000040ClinicalDocument cda)
        {
            // Ethnic Group
            CE eEthnicGroup = new CE() { nullFlavor = "NI" };
            // Only "H" and "N" produce a code, mapping to "2135-2" and "2186-5" respectively, with
            // _PatientEthnicity as display text. Any other non-empty value, or null (which is not
            // equal to ""), leaves the NI placeholder.
            if (_PatientEthnicityValue != "")
            {
                if (_PatientEthnicityValue == "H")
                    eEthnicGroup = new CE() { code = "2135-2", displayName = _PatientEthnicity, codeSystem = "2.16.840.1.113883.6.238", codeSystemName = "Race and Ethnicity" };
                else if (_PatientEthnicityValue == "N")
                    eEthnicGroup = new CE() { code = "2186-5", displayName = _PatientEthnicity, codeSystem = "2.16.840.1.113883.6.238", codeSystemName = "Race and Ethnicity" };
            }

            // Administrative Gender
            CE eAdministrativeGender = new CE() { nullFlavor = "NI" };
            // Only _PatientSex is tested, so _PatientSexName is used as the display name even if
            // it is empty.
            if (_PatientSex != "")
                eAdministrativeGender = new CE() { code = _PatientSex, codeSystem = "2.16.840.1.113883.5.1", displayName = _PatientSexName };

            // Race Code
            CE eRaceCode = new CE() { nullFlavor = "NI" };
            // Both the display text and the code must be non-empty; if either is "", the race
            // stays NI.
            if (_PatientRace != "" && _PatientRaceValue != "")
                eRaceCode = new CE() { code = _PatientRaceValue, displayName = _PatientRace, codeSystem = "2.16.840.1.113883.6.238", codeSystemName = "Race and Ethnicity" };

            // Language Communication
            CS eStrLanguageCode = new CS() { nullFlavor = "NI" };
            // The language element carries only the code text, without a code system.
            if (_strLanguageCode != "")
                eStrLanguageCode = new CS() { code = _strLanguageCode };

            // Patient Address
            adxpstreetAddressLine eAdxpStreetAddressLine = new adxpstreetAddressLine() { nullFlavor = "NI" };
            // Either field alone is enough to fill the line. They are always joined with one
            // space, so "12 Oak St" with an empty apartment gives "12 Oak St " and an empty
            // address with "4B" gives " 4B".
            if (_PatientAddress != "" || _PatientApt != "")
            {
                eAdxpStreetAddressLine = new adxpstreetAddressLine();
                eAdxpStreetAddressLine.Text = new string[] { _PatientAddress + " " + _PatientApt };
            }

            // City, state, postal code and country below follow the same pattern: NI by default
            // and a single text value when the field is non-empty.
            adxpcity eAdxpCity = new adxpcity() { nullFlavor = "NI" };
            if (_PatientCity != "")
            {
                eAdxpCity = new adxpcity();
                eAdxpCity.Text = new string[] { _PatientCity };
            }

            adxpstate eAdxpState = new adxpstate() { nullFlavor = "NI" };
            if (_PatientState != "")
            {
                eAdxpState = new adxpstate();
                eAdxpState.Text = new string[] { _PatientState };
            }

            adxppostalCode eAdxpPostalCode = new adxppostalCode() { nullFlavor = "NI" };
            if (_PatientZip != "")
            {
                eAdxpPostalCode = new adxppostalCode();
                eAdxpPostalCode.Text = new string[] { _PatientZip };
            }

            adxpcountry eAdxpCountry = new adxpcountry() { nullFlavor = "NI" };
            if (_PatientCountryCode != "")
            {
                eAdxpCountry = new adxpcountry();
                eAdxpCountry.Text = new string[] { _PatientCountryCode };
            }

            // The address always holds five parts in the order street, city, state, postal code,
            // country. Each part is either its text or an NI placeholder, so missing data never
            // shortens the list.
            cda.recordTarget = new POCD_MT000040RecordTarget[] {
                new POCD_MT000040RecordTarget() {
                    // Unlike the guarded values above, the two ids, the phone, first and last
                    // name, birthTime and marital status are copied straight from fields without
                    // an empty check. The first id turns the numeric _nPatientId into text, and
                    // the second uses _PatientSnn as is.
                    patientRole = new POCD_MT000040PatientRole()
                    {
                        id = new II[] {
                            new II() { root = "2.16.840.1.113883.19.5.99999.2", extension = _nPatientId.ToString() },
                            new II() { root = "2.16.840.1.113883.4.1", extension = _PatientSnn }
                        },
                        addr = new AD[] {
                            new AD() {
                                // "HP" is the only use code on the patient address. The phone's
                                // use comes from _PatientHomeOrCellPhoneUse instead.
                                use = new string[]{ "HP" },
                                Items = new ADXP[] {
                                    eAdxpStreetAddressLine,
                                    eAdxpCity,
                                    eAdxpState,
                                    eAdxpPostalCode,
                                    eAdxpCountry
                                }
                            }
                        },
                        telecom = new TEL[] {
                            new TEL() { use = new string[] { _PatientHomeOrCellPhoneUse }, value = _PatientHomeOrCellPhone }
                        },
                        patient = new POCD_MT000040Patient()
                        {
                            name = new PN[] {
                                new PN() {
                                    // The name is marked "L". Prefix and suffix are always NI, and
                                    // given and family names are written in that order after them.
                                    use = new string[] { "L" },
                                    Items = new ENXP[] {
                                        new enprefix() { nullFlavor = "NI" },
                                        new ensuffix() { nullFlavor = "NI" },
                                        new engiven() { Text = new string[] { _PatientFirstName } },
                                        new enfamily() { Text = new string[] { _PatientLastName } }
                                    }
                                }
                            },
                            administrativeGenderCode = eAdministrativeGender,
                            birthTime = new TS { value = _PatientDob },
                            birthplace = new POCD_MT000040Birthplace() { place = new POCD_MT000040Place() { addr = new AD() { nullFlavor = "UNK" } } },
                            maritalStatusCode = new CE() { code = _PatientMaritalStatus, displayName = _PatientMaritalStatusName, codeSystem = "2.16.840.1.113883.5.2", codeSystemName = "MaritalStatusCode" },
                            raceCode = eRaceCode,
                            ethnicGroupCode = eEthnicGroup,
                            languageCommunication = new POCD_MT000040LanguageCommunication[] {
                                new POCD_MT000040LanguageCommunication()
                                {
                                    // Proficiency "G"/"Good" and preferenceInd true are constants.
                                    // valueSpecified is set alongside value, following the
                                    // XmlSerializer "Specified" convention, so the boolean is
                                    // actually emitted.
                                    languageCode = eStrLanguageCode,
                                    proficiencyLevelCode = new CE() { code = "G", displayName="Good", codeSystem = "2.16.840.1.113883.5.61", codeSystemName = "LanguageAbilityProficiency" },
                                    preferenceInd = new BL() { value = true, valueSpecified = true },
                                    modeCode = new CE() { nullFlavor = "NI" }
                                }
                            },
                            religiousAffiliationCode = new CE() { nullFlavor = "NI" },
                            guardian = new POCD_MT000040Guardian[] {
                                new POCD_MT000040Guardian()
                                {
                                    // The guardian and the provider organization below are all
                                    // placeholders (NI or UNK). The organization has only an id
                                    // root and no extension.
                                    code = new CE() { nullFlavor = "NI" },
                                    addr = new AD[] { new AD() { nullFlavor = "UNK" } },
                                    telecom = new TEL[] { new TEL() { nullFlavor = "UNK" } },
                                    Item = new POCD_MT000040Person() { name = new PN[] { new PN() { nullFlavor = "NI" } } }
                                }
                            }
                        }
                    },
                    providerOrganization = new POCD_MT000040Organization()
                    {
                        id = new II[] { new II() { root = "2.16.840.1.113883.4.6" } },
                        name = new ON[] { new ON() { nullFlavor = "UNK" } },
                        telecom = new TEL[] { new TEL() { nullFlavor = "UNK" } },
                        addr = new AD[] {new AD() { nullFlavor = "UNK" }}
                    }
                }
            };
        }

        /// <summary>
        /// Builds the single author from the appointment provider fields. Name parts and phone fall
        /// back to nullFlavor "UNK", while address parts fall back to "NI". It replaces cda.author.
        /// </summary>
        private void getAuthor(ref POCD_MT000040ClinicalDocument cda)
        {
            // The first name is tested through _ApptProviderFisrtName, so the given-name element
            // is UNK whenever that field is "".
            engiven eProviderFirstName = new engiven() { nullFlavor = "UNK" };
            if (_ApptProviderFisrtName != "")
            {
                eProviderFirstName = new engiven();
                eProviderFirstName.Text = new string[] { _ApptProviderFisrtName };
            }

            enfamily eProviderLastName = new enfamily() { nullFlavor = "UNK" };
            if (_ApptProviderLastName != "")
            {
                eProviderLastName = new enfamily();
                eProviderLastName.Text = new string[] { _ApptProviderLastName };
            }

            TEL eProviderPhone = new TEL() { nullFlavor = "UNK" };
            if (_ApptProviderPhone != "")
            {
                // A supplied phone is tagged with use "WP". Without one, the UNK element from
                // above is kept.
                eProviderPhone = new TEL() { use = new string[] { "WP" }, value = _ApptProviderPhone };
            }


            // These five NI parts are only used when the address is shown; otherwise they are
            // discarded.
            adxpstreetAddressLine eProviderAddressLine = new adxpstreetAddressLine() { nullFlavor = "NI" };
            adxpcity eProviderCity = new adxpcity() { nullFlavor = "NI" };
            adxpstate eProviderState = new adxpstate() { nullFlavor = "NI" };
            adxppostalCode eProviderZip = new adxppostalCode() { nullFlavor = "NI" };
            adxpcountry eProviderCountry = new adxpcountry() { nullFlavor = "NI" };
            // Used unchanged when _bShowProviderAddress is false: the author then has one address
            // that is wholly UNK rather than five NI parts.
            AD eProviderAddress = new AD() { nullFlavor = "UNK" };
            // Inside this block each part is filled independently. For example, a city alone gives
            // a work address with an NI street, the city text, then NI state, zip and country.
            if (_bShowProviderAddress)
            {
                if (_ApptProviderAddress != "")
                {
                    eProviderAddressLine = new adxpstreetAddressLine();
                    eProviderAddressLine.Text = new string[] { _ApptProviderAddress };
                }

                if (_ApptProviderCity != "")
                {
                    eProviderCity = new adxpcity();
                    eProviderCity.Text = new string[] { _ApptProviderCity };
                }

                if (_ApptProviderState != "")
                {
                    eProviderState = new adxpstate();
                    eProviderState.Text = new string[] { _ApptProviderState };
                }

                if (_ApptProviderZip != "")
                {
                    eProviderZip = new adxppostalCode();
                    eProviderZip.Text = new string[] { _ApptProviderZip };
                }

                if (_ApptProviderCountryCode != "")
                {
                    eProviderCountry = new adxpcountry();
                    eProviderCountry.Text = new string[] { _ApptProviderCountryCode };
                }

                // The parts follow the same street, city, state, zip, country order as the patient
                // address, under use "WP".
                eProviderAddress = new AD()
                {
                    use = new string[] { "WP" },
                    Items = new ADXP[]{
                      eProviderAddressLine,
                      eProviderCity,
                      eProviderState,
                      eProviderZip,
                      eProviderCountry
                    }
                };
            }

            // The NPI extension, taxonomy code and taxonomy type display are written without empty
            // checks, so an empty field appears as an empty value rather than a nullFlavor.
            cda.author = new POCD_MT000040Author[] {
                new POCD_MT000040Author()
                {
                    // The pattern yields, for example, "20240305143007.0123": the text after the
                    // dot is fractional seconds ("ffff"); no time zone offset is written.
                    time = new TS { value = _dtCurrentDateTime.ToString("yyyyMMddHHmmss.ffff") },
                    assignedAuthor = new POCD_MT000040AssignedAuthor()
                    {
                        id = new II[] { new II() { root = "2.16.840.1.113883.4.6", extension =_ApptProviderNpi }  },
                        code = new CE() { code = _ApptProviderTaxonomyCode, codeSystem = "2.16.840.1.113883.6.101", displayName = _ApptProviderTaxonomyType },
                        addr = new AD[] { eProviderAddress },
                        telecom = new TEL[] { eProviderPhone },
                        Item = new POCD_MT000040Person()
                        {
                            name = new PN[] {
                                new PN() {
                                    // Only the given and family parts are listed, in that order.
                                    // The author name has no prefix, suffix or use code, unlike
                                    // the patient name.
                                    Items = new ENXP[] {
                                        eProviderFirstName,
                                        eProviderLastName
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
