/*
 * Builds three header sections of a CDA clinical document from appointment, facility, provider and
 * patient data held by the CdaDocument instance: the encompassing encounter, the custodian
 * organization and the legal authenticator. Each method writes its own property of the passed
 * document and reads nothing the others write, so they can run in any order once the instance
 * fields and _nPatientId are set. All three follow one pattern: each optional value starts as a
 * component flagged with nullFlavor "NI" and is swapped for a text-bearing component only when its
 * source string is non-empty, so the output keeps a fixed shape when data is missing. Only the
 * encounter section reads from the database, through the patient's responsible-party row.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using JaltaLio.DataAccess.Database;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        /// <summary>
        /// Fills cda.componentOf with the appointment as an encompassing encounter: its id,
        /// procedure code, start and end time, facility, a responsible party built from the
        /// patient's responsible-party record, and one encounter participant named from the patient
        /// name fields. Any earlier componentOf is replaced.
        /// </summary>
        private void getEncounter(ref POCD_MT000040ClinicalDocument cda)
        {
            // Empty strings mark "no data"; they stay empty when no responsible-party row is
            // found, which leaves every NI placeholder below in place.
            string patientLastName = "";
            string patientFirstName = "";
            string patientPhone = "";
            string patientAddress = "";           
            string patientCity = "";
            string patientState = "";
            string patientZip = "";
            string patientCountry = "";
            string patientCountryCode = "";

            // Each address part and the phone get an "NI" placeholder first; the streetL and ...S
            // variables point at the placeholder until a non-empty value replaces it, so the
            // telecom and the five-part address below never hold null entries.
            adxpstreetAddressLine addrL = new adxpstreetAddressLine();
            addrL.nullFlavor = "NI";
            adxpstreetAddressLine streetL = addrL;
            adxpcity cityL = new adxpcity();
            cityL.nullFlavor = "NI";
            adxpcity cityS = cityL;

            adxpstate stateL = new adxpstate();
            stateL.nullFlavor = "NI";
            adxpstate stateS = stateL;
            adxppostalCode zipL = new adxppostalCode();
            zipL.nullFlavor = "NI";
            adxppostalCode zipS = zipL;
            adxpcountry countryL = new adxpcountry();
            countryL.nullFlavor = "NI";
            adxpcountry countryS = countryL;
            TEL tel = new TEL();
            tel.nullFlavor = "NI";
            TEL telS = tel;

            // Convert.ToString turns a DBNull column into an empty string, so a null column
            // behaves like a missing value and keeps its placeholder.
            DataRow dr = Client.PatientRespParty.GetByPatientId(_nPatientId, true);
            if (dr != null)
            {
                patientFirstName = Convert.ToString(dr["firstname"]);
                patientLastName = Convert.ToString(dr["lastname"]);
                patientPhone = Convert.ToString(dr["homephone"]);
                patientAddress = Convert.ToString(dr["address"]);
                patientCity = Convert.ToString(dr["city"]);
                patientState = Convert.ToString(dr["state"]);
                patientZip = Convert.ToString(dr["zip"]);
                patientCountry = Convert.ToString(dr["country"]);
                patientCountryCode = Convert.ToString(dr["CountryCode"]);
            }
            if (patientPhone != "")
            {
                patientPhone = "tel:" + Convert.ToDouble(Regex.Replace(patientPhone, @"\D", "")).ToString("(###) ###-####");
                TEL telPhone = new TEL();
                telPhone.use = new string[] { "HP" };
                telPhone.value = patientPhone;
                telS = telPhone;
            }
            if (patientAddress != "")
            {
                adxpstreetAddressLine streetAddr = new adxpstreetAddressLine();
                streetAddr.Text = new string[] { patientAddress };
                streetL = streetAddr;
            }
            if (patientCity != "")
            {
                adxpcity cityAddr = new adxpcity();
                cityAddr.Text = new string[] { patientCity };
                cityS = cityAddr;
            }
            if (patientState != "")
            {
                adxpstate stateAddr = new adxpstate();
                stateAddr.Text = new string[] { patientState };
                stateS = stateAddr;
            }
            if (patientZip != "")
            {
                adxppostalCode zipAddr = new adxppostalCode();
                zipAddr.Text = new string[] { patientZip };
                zipS = zipAddr;
            }
            // The country part takes the CountryCode column, not the country name column.
            if (patientCountryCode != "")
            {
                adxpcountry countryAddr = new adxpcountry();
                countryAddr.Text = new string[] { patientCountryCode };
                countryS = countryAddr;
            }

            cda.componentOf = new POCD_MT000040Component1();
            // The encounter id carries _nApptId as its extension. effectiveTime holds low then
            // high, matching the two ItemsElementName entries; high is the appointment start plus
            // _ApptDuration minutes, so a 09:30 start with a duration of 45 ends at 10:15, both
            // written as yyyyMMddHHmmss.ffff. The responsible party's name is one text string of
            // last name, a space, then first name, while the encounter participant's name is split
            // into given and family parts taken from instance fields rather than the database row.
            cda.componentOf.encompassingEncounter = new POCD_MT000040EncompassingEncounter() { 
                                                        id = new II[] { new II { root = "2.16.840.1.113883.19", extension = _nApptId.ToString() } },
                                                        code = new CE { code= _ApptProcedureCode, codeSystem = "2.16.840.1.113883.6.12", 
                                                                        codeSystemName = "CPT-4", displayName = _ApptProcedureDescription },
                                                        effectiveTime = new IVL_TS { ItemsElementName = new ItemsChoiceType2[] { ItemsChoiceType2.low, ItemsChoiceType2.high }, 
                                                                                    Items = new QTY[] { new IVXB_TS { value = _dtApptDate.ToString("yyyyMMddHHmmss.ffff") },
                                                                                                        new IVXB_TS { value = _dtApptDate.AddMinutes(_ApptDuration).ToString("yyyyMMddHHmmss.ffff")}}},
                                                        location = new POCD_MT000040Location { healthCareFacility = 
                                                                                                new POCD_MT000040HealthCareFacility { 
                                                                                                    id = new II[] { new II{ root = "2.16.540.1.113883.19.2",
                                                                                                                            extension = _ApptFacilityNpi} }}},
                                                        responsibleParty = new POCD_MT000040ResponsibleParty {
                                                            assignedEntity = new POCD_MT000040AssignedEntity {
                                                                id = new II[1] { new II { root = "2.16.840.1.113883.4.6"} },
                                                                assignedPerson = new POCD_MT000040Person { 
                                                                                    name = new PN[1] { new PN{ Text=new string[1] { patientLastName + " " + patientFirstName } } } },
                                                                telecom = new TEL[1] { telS },
                                                                addr = new AD[1] { new AD {Items = new ADXP[5] { streetL, cityS,stateS,zipS,countryS }}}
                                                            }                 
                                                        },
                                                        encounterParticipant = new POCD_MT000040EncounterParticipant[1] {new POCD_MT000040EncounterParticipant
                                                        { assignedEntity = new POCD_MT000040AssignedEntity {
                                                        id = new II[1] { new II { root = "2.16.840.1.113883.4.6"} },
                                                        assignedPerson = new POCD_MT000040Person {
                                                        name = new PN[1] { new PN { Items = new ENXP[2] { new engiven { Text = new string[1] { _PatientFirstName } }, new enfamily { Text = new string[1] { _PatientLastName } } } } } } } }}};
        }
        /// <summary>
        /// Fills cda.custodian with the appointment facility as the custodian organization, using
        /// _ApptFacilityNpi as the id extension. Name and phone fall back to "NI" when their fields
        /// are empty.
        /// </summary>
        private void getCustodian(ref POCD_MT000040ClinicalDocument cda)
        {
            // The whole address stays a single "NI" AD unless _bShowFacilityAddress is set; when
            // set, it becomes a five-part address even if every part is still an NI placeholder.
            AD facilityAddrPhone = new AD();
            facilityAddrPhone.nullFlavor = "NI";
            ON facilityName = new ON();
            facilityName.nullFlavor = "NI";
            TEL facilityPhone = new TEL();
            facilityPhone.nullFlavor = "NI";
            if (_ApptFacilityName != "")
            {
                ON facilityNameText = new ON();
                facilityNameText.Text = new string[1] { _ApptFacilityName };
                facilityName = facilityNameText;
            }
            // The facility phone is copied as given, with use "WP", without the digit reformatting
            // the patient phone gets.
            if (_ApptFacilityPhone != "")
            {
                TEL facPhone = new TEL();
                facPhone.use = new string[1] { "WP" };
                facPhone.value = _ApptFacilityPhone;
                facilityPhone = facPhone;
            }
            if (_bShowFacilityAddress)
            {
                adxpstreetAddressLine addrL = new adxpstreetAddressLine();
                addrL.nullFlavor = "NI";
                adxpstreetAddressLine streetL = addrL;
                adxpcity cityL = new adxpcity();
                cityL.nullFlavor = "NI";
                adxpcity cityS = cityL;
                adxpstate stateL = new adxpstate();
                stateL.nullFlavor = "NI";
                adxpstate stateS = stateL;
                adxppostalCode zipL = new adxppostalCode();
                zipL.nullFlavor = "NI";
                adxppostalCode zipS = zipL;
                adxpcountry countryL = new adxpcountry();
                countryL.nullFlavor = "NI";
                adxpcountry countryS = countryL;

                // Each non-empty facility field replaces its placeholder and empty ones stay NI; a
                // facility with only a city yields street NI, the city text, then NI for state,
                // postal code and country.
                if (_ApptFacilityAddress != "")
                {
                    adxpstreetAddressLine streetAddr = new adxpstreetAddressLine();
                    streetAddr.Text = new string[] { _ApptFacilityAddress };
                    streetL = streetAddr;
                }
                if (_ApptFacilityCity != "")
                {
                    adxpcity cityAddr = new adxpcity();
                    cityAddr.Text = new string[] { _ApptFacilityCity };
                    cityS = cityAddr;
                }
                if (_ApptFacilityState != "")
                {
                    adxpstate stateAddr = new adxpstate();
                    stateAddr.Text = new string[] { _ApptFacilityState };
                    stateS = stateAddr;
                }
                if (_ApptFacilityZip != "")
                {
                    adxppostalCode zipAddr = new adxppostalCode();
                    zipAddr.Text = new string[] { _ApptFacilityZip };
                    zipS = zipAddr;
                }
                if (_ApptFacilityCountry != "")
                {
                    adxpcountry countryAddr = new adxpcountry();
                    countryAddr.Text = new string[] { _ApptFacilityCountry };
                    countryS = countryAddr;
                }
                // The item order street, city, state, postal code, country is the same as in the
                // other two addresses built here.
                AD fAddress = new AD()
                {
                    use = new string[] {"WP"},
                    Items = new ADXP[] { streetL, cityS,stateS,zipS, countryS }
                };
                facilityAddrPhone = fAddress;
            }

            cda.custodian = new POCD_MT000040Custodian
            {
                assignedCustodian = new POCD_MT000040AssignedCustodian
                {
                    representedCustodianOrganization = new POCD_MT000040CustodianOrganization
                    {
                        id = new II[] { new II { extension = _ApptFacilityNpi, root = "2.16.840.1.113883.4.6" } },
                        name = facilityName,
                        telecom = facilityPhone,
                        addr = facilityAddrPhone
                    }
                }
            };
        }
        /// <summary>
        /// Fills cda.legalAuthenticator, signed at _dtCurrentDateTime with signature code "S",
        /// naming the appointment provider as the assigned person.
        /// </summary>
        private void getLegalAuthenticator(ref POCD_MT000040ClinicalDocument cda)
        {
            // Given and family parts start as "NI" and are replaced separately, so a provider with
            // only a last name gets an NI given part followed by the family text.
            engiven enGiven = new engiven();
            enGiven.nullFlavor = "NI";
            engiven givenName = enGiven;
            enfamily enFamily = new enfamily();
            enFamily.nullFlavor = "NI";
            enfamily famName = enFamily;
            AD adAddress = new AD();
            adAddress.nullFlavor = "NI";
            AD adrAddress = adAddress;

            if (_ApptProviderFisrtName != "")
            {
                engiven provGiven = new engiven();
                provGiven.Text = new string[] { _ApptProviderFisrtName };
                givenName = provGiven;
            }
            if (_ApptProviderLastName != "")
            {
                enfamily provFamily = new enfamily();
                provFamily.Text = new string[] { _ApptProviderLastName };
                famName = provFamily;
            }
            // As in getCustodian, the address is a single NI AD unless _bShowProviderAddress is
            // set, and then always has five parts.
            if (_bShowProviderAddress)
            {
                adxpstreetAddressLine addrL = new adxpstreetAddressLine();
                addrL.nullFlavor = "NI";
                adxpstreetAddressLine streetL = addrL;
                adxpcity cityL = new adxpcity();
                cityL.nullFlavor = "NI";
                adxpcity cityS = cityL;
                adxpstate stateL = new adxpstate();
                stateL.nullFlavor = "NI";
                adxpstate stateS = stateL;
                adxppostalCode zipL = new adxppostalCode();
                zipL.nullFlavor = "NI";
                adxppostalCode zipS = zipL;
                adxpcountry countryL = new adxpcountry();
                countryL.nullFlavor = "NI";
                adxpcountry countryS = countryL;
                if (_ApptProviderAddress != "")
                {
                    adxpstreetAddressLine streetAddr = new adxpstreetAddressLine();
                    streetAddr.Text = new string[] { _ApptProviderAddress };
                    streetL = streetAddr;
                }
                if (_ApptProviderCity != "")
                {
                    adxpcity cityAddr = new adxpcity();
                    cityAddr.Text = new string[] { _ApptProviderCity };
                    cityS = cityAddr;
                }
                if (_ApptProviderState != "")
                {
                    adxpstate stateAddr = new adxpstate();
                    stateAddr.Text = new string[] { _ApptProviderState };
                    stateS = stateAddr;
                }
                if (_ApptProviderZip != "")
                {
                    adxppostalCode zipAddr = new adxppostalCode();
                    zipAddr.Text = new string[] { _ApptProviderZip };
                    zipS = zipAddr;
                }
                // The country part uses the provider's country code field.
                if (_ApptProviderCountryCode != "")
                {
                    adxpcountry countryAddr = new adxpcountry();
                    countryAddr.Text = new string[] { _ApptProviderCountryCode };
                    countryS = countryAddr;
                }

                AD provAddress = new AD()
                {
                    use = new string[] { "WP" },
                    Items = new ADXP[] { streetL, cityS,stateS,zipS,countryS }
                };
                adrAddress = provAddress;
            }

            // Unlike the name and address, the telecom has no NI fallback: it always has use "WP"
            // and takes _ApptProviderPhone as its value, whatever it holds. The id extension and
            // the "UNK" code are fixed values, not read from any field. The name lists the given
            // part before the family part.
            cda.legalAuthenticator = new POCD_MT000040LegalAuthenticator
            {
                time = new TS { value = _dtCurrentDateTime.ToString("yyyyMMddHHmmss.ffff") },
                signatureCode = new CS { code = "S" },
                assignedEntity = new POCD_MT000040AssignedEntity
                {
                    id = new II[1] { new II { root = "2.16.840.1.113883.4.6", extension = "999999999" } },
                    code = new CE { nullFlavor = "UNK" },
                    addr = new AD[1] { adrAddress },
                    telecom = new TEL[1] { new TEL { use = new string[1] { "WP" }, value = _ApptProviderPhone } },
                    assignedPerson = new POCD_MT000040Person { name = new PN[1] { new PN { Items = new ENXP[2] { givenName, famName } } } }
                }
            };
        }
    }
}
