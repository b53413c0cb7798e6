/*
 * Builds two parts of a CDA clinical document from the appointment, provider and facility values
 * held in this object's fields and from a DataSet of clinical summary rows. getDocumentationOf
 * writes the documentationOf entry: a service event with a CPT-4 procedure code, the appointment's
 * start and end times, and one performer with the provider's name, address and phone and the
 * facility the provider represents. loadComponents walks twelve sections in a fixed order. For
 * each section it checks the ClinicalSummaryTypes table to see whether the section is switched on,
 * picks that section's rows from the Data or VitalSigns table, and hands them to a per-section
 * builder or to its Null counterpart. The _bTransitionCare flag is read by both methods: it picks
 * the performer's function code and also which care plan builder runs. getAssetment builds a bare
 * assessments section with a template id, a LOINC code and a title, but no entries.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Hosting;
using JaltaLio.Cda;
using JaltaLio.Log;
using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database

{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        /// <summary>
        /// Replaces cda.documentationOf with a one-element array, so any earlier value is lost.
        /// Each name part and each whole address starts as a nullFlavor NI placeholder. A
        /// placeholder is swapped for real content only when its input is present, so the element
        /// tree keeps the same shape however much data there is.
        /// </summary>
        void getDocumentationOf(ref POCD_MT000040ClinicalDocument cda)
        {

            // Both branches of the _bTransitionCare check below assign these, so the empty initial
            // values never reach the document.
            string sFunctionCode = "";
            string sFunctionCodeDescription = "";
            // Name
            engiven giProvider = new engiven() { nullFlavor = "NI" };
            enfamily gfProvider = new enfamily() { nullFlavor = "NI" };
            // Address
            AD frmProvider = new AD() { nullFlavor = "NI" };
            // frmProvider and orgAddress stay whole-address NI unless their show flags are set.
            // The two are independent, so either one can be detailed while the other stays NI.
            AD orgAddress = new AD() { nullFlavor = "NI" };

            // Only the empty string counts as missing here. Any other value, whitespace included,
            // becomes the name text.
            if (_ApptProviderFisrtName != "")
            {
                giProvider = new engiven { Text = new string[] { _ApptProviderFisrtName } };
            }
            if (_ApptProviderLastName != "")
            {
                gfProvider = new enfamily { Text = new string[] { _ApptProviderLastName } };
            }

            // Transition-of-care documents label the performer as the referring provider (RP), and
            // all other documents as the consulting provider (CP). Both the code and its
            // description go into the performer's functionCode.
            if (this._bTransitionCare)
            {
                sFunctionCode = "RP";
                sFunctionCodeDescription = "Referring Provider";
            }
            else
            {
                sFunctionCode = "CP";
                sFunctionCodeDescription = "Consulting Provider";
            }
            // With the flag off, no provider address parts are emitted at all. With it on, the
            // city, state, postal code and country each fall back to NI on their own. So a missing
            // state leaves only that part as NI while the rest carry text.
            if (_bShowProviderAddress)
            {
                adxpstreetAddressLine addrSL = new adxpstreetAddressLine { Text = new string[] { _ApptProviderAddress } };
                adxpcity addrCity = new adxpcity() { nullFlavor = "NI" };
                adxpstate addrState = new adxpstate() { nullFlavor = "NI" };
                adxppostalCode addrPstCode = new adxppostalCode() { nullFlavor = "NI" };
                adxpcountry addrCountry = new adxpcountry() { nullFlavor = "NI" };
                //PStreet Address
                if (_ApptProviderAddress != "")
                {
                    addrSL = new adxpstreetAddressLine { Text = new string[] { _ApptProviderAddress } };
                }
                if (_ApptProviderCity != "")
                {
                    addrCity = new adxpcity { Text = new string[] { _ApptProviderCity } };
                }
                if (_ApptProviderState != "")
                {
                    addrState = new adxpstate { Text = new string[] { _ApptProviderState } };
                }
                if (_ApptProviderZip != "")
                {
                    addrPstCode = new adxppostalCode { Text = new string[] { _ApptProviderZip } };
                }
                if (_ApptProviderCountryCode != "")
                {
                    addrCountry = new adxpcountry { Text = new string[] { _ApptProviderCountryCode } };
                }
                // The parts must stay in this order (street, city, state, postal code, country)
                // because the ADXP array is serialized in array order. The use code WP marks it as
                // a work place address.
                frmProvider = new AD()
                {
                    use = new string[] { "WP" },
                    Items = new ADXP[]
                    {
                        addrSL,
                        addrCity,
                        addrState,
                        addrPstCode,
                        addrCountry
                    }
                };
            }
            
            // Facility Address
            if(_bShowFacilityAddress)
            {
                // Same pattern as the provider address, but built from the facility fields, and
                // here every part, the street line included, starts as NI. The result is placed
                // under representedOrganization, not under the performer's own addr.
                adxpstreetAddressLine addrSL = new adxpstreetAddressLine() { nullFlavor = "NI" };
                adxpcity addrCity = new adxpcity() { nullFlavor = "NI" };
                adxpstate addrState = new adxpstate() { nullFlavor = "NI" };
                adxppostalCode addrPstCode = new adxppostalCode() { nullFlavor = "NI" };
                adxpcountry addrCountry = new adxpcountry() { nullFlavor = "NI" };
                //Facility Street Address
                if (_ApptFacilityAddress != "")
                {
                    addrSL = new adxpstreetAddressLine { Text = new string[] { _ApptFacilityAddress } };
                }
                if (_ApptFacilityCity != "")
                {
                    addrCity = new adxpcity { Text = new string[] { _ApptFacilityCity } };
                }
                if (_ApptFacilityState != "")
                {
                    addrState = new adxpstate { Text = new string[] { _ApptFacilityState } };
                }
                if (_ApptFacilityZip != "")
                {
                    addrPstCode = new adxppostalCode { Text = new string[] { _ApptFacilityZip } };
                }
                if (_ApptFacilityCountry != "")
                {
                    addrCountry = new adxpcountry { Text = new string[] { _ApptFacilityCountry } };
                }
                orgAddress = new AD()
                {
                    use = new string[] { "WP" },
                    Items = new ADXP[]
                    {
                        addrSL,
                        addrCity,
                        addrState,
                        addrPstCode,
                        addrCountry
                    }
                };
            }

            // The service event and the performer share the same time interval. Low is _dtApptDate
            // and high is that time plus _ApptDuration minutes, both formatted as
            // yyyyMMddHHmmss.ffff. For example, a start of 09:30:00 with a duration of 45 gives a
            // high value whose time part reads 101500.0000. Each IVL_TS pairs Items with
            // ItemsElementName by position: index 0 becomes low and index 1 becomes high. The two
            // arrays must therefore keep the same length and order.
            cda.documentationOf = new POCD_MT000040DocumentationOf[]
            {
                new POCD_MT000040DocumentationOf()
                {
                    typeCode = "DOC",
                    serviceEvent = new POCD_MT000040ServiceEvent()
                    {
                        classCode = "PCPR",
                        code = new CE()
                        {
                            code = _ApptProcedureCode,
                            codeSystem = "2.16.840.1.113883.6.12", 
                            codeSystemName = "CPT-4", 
                            displayName = _ApptProcedureDescription
                        },
                        effectiveTime = new IVL_TS()
                        {
                            Items = new QTY[]
                            {
                                new IVXB_TS(){value = _dtApptDate.ToString("yyyyMMddHHmmss.ffff")},
                                new IVXB_TS(){ value = _dtApptDate.AddMinutes(_ApptDuration).ToString("yyyyMMddHHmmss.ffff")}
                            },
                            ItemsElementName = new ItemsChoiceType2[]
                            {
                                ItemsChoiceType2.low,
                                ItemsChoiceType2.high
                            }
                        },
                        performer = new POCD_MT000040Performer1[]
                        {
                            new POCD_MT000040Performer1()
                            {
                                // The function code and its text come from the RP or CP choice
                                // made at the top of the method.
                                typeCode = x_ServiceEventPerformer.PRF,//<performer typeCode="PRF">
                                functionCode = new CE()
                                {
                                    code = sFunctionCode,
                                    codeSystem = "2.16.840.1.113883.5.88",
                                    codeSystemName = "ParticipationFunction",
                                    originalText = new ED()
                                    {
                                        Text = new string[]{ sFunctionCodeDescription}
                                    }
                                },
                                time = new IVL_TS()
                                {
                                    Items = new QTY[]
                                    {
                                        new IVXB_TS(){value = _dtApptDate.ToString("yyyyMMddHHmmss.ffff")},
                                        new IVXB_TS(){ value = _dtApptDate.AddMinutes(_ApptDuration).ToString("yyyyMMddHHmmss.ffff")}
                                    },
                                    ItemsElementName = new ItemsChoiceType2[]
                                    {
                                        ItemsChoiceType2.low,
                                        ItemsChoiceType2.high
                                    }
                                },
                                assignedEntity = new POCD_MT000040AssignedEntity()
                                {//<assignedEntity>
                                    id = new II[]
                                    {
                                        new II(){
                                            // The identifier root and extension are fixed, as is
                                            // the provider taxonomy code below. Every generated
                                            // document therefore carries the same assigned entity
                                            // id and code, whichever provider is named.
                                            root = "2.16.840.1.113883.4.6",
                                            extension = "PseudoMD-1"
                                        }
                                    },
                                    code = new CE()
                                    {
                                        code ="200000000X",
                                        displayName ="Allopathic and Osteopathic Physicians",
                                        codeSystemName = "Provider Codes",
                                        codeSystem = "2.16.840.1.113883.6.101"
                                    },
                                    assignedPerson = new POCD_MT000040Person()
                                    {//<assignedPerson>
                                        name = new PN[]
                                        {
                                            new PN()
                                            {
                                                // Item order sets the serialized name order: the
                                                // fixed prefix Dr., then the given name, then the
                                                // family name. The prefix is emitted even when both
                                                // names are NI.
                                                Items = new ENXP[]
                                                {
                                                    new enprefix{ Text = new string[]{"Dr."}},
                                                    giProvider,
                                                    gfProvider
                                                }
                                            }
                                        }
                                    },//</assignedPerson>
                                    addr = new AD[]
                                    {
                                        frmProvider
                                    },
                                    telecom = new TEL[]
                                    {
                                        new TEL()
                                        {
                                            // The provider phone is copied as is, without the
                                            // empty-string check applied to names and addresses.
                                            // An empty field therefore gives an empty value rather
                                            // than a nullFlavor.
                                            use = new string[]{ "WP"},
                                            value = _ApptProviderPhone
                                        }
                                    },
                                    representedOrganization = new POCD_MT000040Organization()
                                    {//<representedOrganization>
                                        id = new II[]
                                        {
                                            new II()
                                            {
                                                // The organization id is fixed; only the name, phone
                                                // and address vary with the facility.
                                                root = "2.16.840.1.113883.19.5.9999.1393"
                                            }
                                        },
                                        name = new ON[]
                                        {
                                            new ON()
                                            {
                                                // The facility name is used without an empty check,
                                                // unlike the facility address parts.
                                                Text = new string[]{_ApptFacility}
                                            }
                                        },
                                        telecom = new TEL[]
                                        {
                                            new TEL()
                                            {
                                                use = new string[]{ "WP"},
                                                value = _ApptFacilityPhone
                                            }
                                        },
                                        addr = new AD[]
                                        {
                                            orgAddress
                                        }
                                    }//</representedOrganization>
                                }//</assignedEntity>
                            }
                        }//</performer>
                    }//</serviceEvent>
                }//</documentationOf
            };
        }
        /// <summary>
        /// Returns a new component whose section holds only a template id, LOINC code 51848-0 with
        /// its display name, and an ASSESSMENTS title. It has no narrative text and no entries, and
        /// it neither reads nor changes cda.
        /// </summary>
        POCD_MT000040Component3 getAssetment(ref POCD_MT000040ClinicalDocument cda)
        {
            POCD_MT000040Component3 cmp3 = new POCD_MT000040Component3();
            cmp3.section = new POCD_MT000040Section()
            {
                templateId = new II[] {
                    new II() { root = "2.16.840.1.113883.10.20.22.2.8" }
                },
                code = new CE()
                {
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    code = "51848-0",
                    displayName = "ASSESSMENTS"
                },
                title = new ST()
                {
                    Text = new string[] { "ASSESSMENTS" }
                }
            };
            return cmp3;
        }
        /// <summary>
        /// Fills cda.component with a structured body whose sections come in this order: reason for
        /// visit, social history, allergies, medications, problems, procedures, vital signs, lab
        /// results, immunizations, cognitive functioning status, care plan and clinical
        /// instructions. A null ds is allowed and yields the Null form of every section. A non-null
        /// ds must contain the ClinicalSummaryTypes, VitalSigns and Data tables. If one is missing,
        /// Tables[...] returns null and the following Rows access throws.
        /// </summary>
        void loadComponents(ref POCD_MT000040ClinicalDocument cda, DataSet ds)
        {
            // Index of the next free slot in cmp3. Each of the twelve section blocks writes one
            // component and advances the index by exactly one, whichever branch runs, so it ends
            // at 12.
            int iCmp = 0;
            bool bMedication = false;
            bool bMedicationAdmin = false;
            // These flags short-circuit on a null ds, so no later Select runs against a missing
            // DataSet. Each flag is also false when its table has no rows.
            bool bMainTagExists = ds != null && ds.Tables["ClinicalSummaryTypes"].Rows.Count > 0;
            bool bVitalSigns = ds != null && ds.Tables["VitalSigns"].Rows.Count > 0;
            bool bData = ds != null && ds.Tables["Data"].Rows.Count > 0;
            // Fixed capacity of 20 slots. Only the first twelve are filled; the rest stay null but
            // remain part of the array handed to the structured body. Adding more than eight
            // further sections would index past the end and throw IndexOutOfRangeException.
            POCD_MT000040Component3[] cmp3 = new POCD_MT000040Component3[20];
                //Reason for visit
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = 'true' AND id = " + (int)CommonClinicalSummaryTypes.ReasonForVisit).Count<DataRow>() > 0)
                {
                // A section is built only with both a ClinicalSummaryTypes row that has value true
                // and the section's id, and Data rows that have value true and the section's id as
                // ParentId. A section that is switched on but has zero matching rows falls back to
                // the Null builder, the same as a switched-off one.
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.ReasonForVisit);
                    if (drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getReasonForVisit(ref cda, drsD);
                    else
                    {
                        cmp3[iCmp] = getReasonForVisitNull();
                    }
                    iCmp++;
                }
                else
                {
                    // A switched-off section, a null ds or an empty Data table all end here. The
                    // slot is still taken, so the section appears in its Null form.
                    cmp3[iCmp] = getReasonForVisitNull();
                    iCmp++;
                }
                //Social History
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.SocialHistory).Count<DataRow>() > 0)
                {
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.SocialHistory);
                    if (drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getSocialHistory(ref cda, drsD);
                    else
                        cmp3[iCmp] = getSocialHistoryNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getSocialHistoryNull();
                    iCmp++;
                }
                //Allergies
                if (bMainTagExists && bData &&
                ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Allergies).Count<DataRow>() > 0)
                {
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Allergies);
                    if (drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getAllergies(ref cda, drsD);
                    else
                        cmp3[iCmp] = getAllergiesNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getAllergiesNull();
                    iCmp++;
                }

                // Unlike the other sections, the two medication switches are read without
                // requiring Data rows. An enabled medication section with an empty Data table
                // therefore still enters the branch below and lands on the Null builder there.
                if (bMainTagExists &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Medication).Count<DataRow>() > 0)
                {
                    bMedication = true;
                }
                if (bMainTagExists &&
                        ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.MedicationAdministration).Count<DataRow>() > 0)
                {
                bMedicationAdmin = true;
                }
                // Medications and medication administration share one section. getMedications2
                // receives both switches and both row sets, and it is called when either set has
                // rows. For example, medication on with 0 rows and administration on with 2 rows
                // gives a total of 2 and a full section.
                if (bMedication || bMedicationAdmin)
                {
                    //Medications
                    if (bData)
                    {
                    // Both selects run even when only one switch is on. The rows of a switched-off
                    // kind are still passed along, together with its false flag.
                    DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Medication);
                    DataRow[] drsAdmDrugs = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.MedicationAdministration);
                        if ((drsD.Count<DataRow>() + drsAdmDrugs.Count<DataRow>()) > 0)
                            cmp3[iCmp] = getMedications2(ref cda, bMedication, drsD, bMedicationAdmin, drsAdmDrugs);
                        else
                            cmp3[iCmp] = getMedications2Null();
                    }
                    else
                    {
                        cmp3[iCmp] = getMedications2Null();
                    }
                    iCmp++;
                }
                else if (!bMedication && !bMedicationAdmin)
                {
                    // This condition always holds when the first one fails, so a medications slot
                    // is written on every call.
                    cmp3[iCmp] = getMedications2Null();
                    iCmp++;
                }
                //Problem
                if (bMainTagExists && bData && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Problems).Count<DataRow>() > 0)
                {
                    DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Problems);
                    if(drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getProblems(ref cda, drsD);
                    else
                        cmp3[iCmp] = getProblemsNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getProblemsNull();
                    iCmp++;
                }
                //Procedures
                if (bMainTagExists && bData && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Procedures).Count<DataRow>() > 0)
                {
                // Procedures, lab results and immunizations follow the same switch-plus-rows rule
                // and fill slots 5, 7 and 8.
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Procedures);
                    if(drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getProcedures(ref cda, drsD);
                    else
                        cmp3[iCmp] = getProceduresNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getProceduresNull();
                    iCmp++;
                }
                //Vital Signs
                if (bMainTagExists && bVitalSigns && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.VitalSigns).Count<DataRow>() > 0)
                {
                // Vital signs read the separate VitalSigns table and depend on bVitalSigns instead
                // of bData. They can therefore be filled even when the Data table is empty.
                DataRow[] drsD = ds.Tables["VitalSigns"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.VitalSigns);
                    if(drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getVitalSigns(ref cda, drsD);
                    else
                        cmp3[iCmp] = getVitalSignsNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getVitalSignsNull();
                    iCmp++;
                }
                //Lab Results
                if (bMainTagExists && bData && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.LabResults).Count<DataRow>() > 0)
                {
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.LabResults);
                    if(drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getLabResults(ref cda, drsD);
                    else
                        cmp3[iCmp] = getLabResultsNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getLabResultsNull();
                    iCmp++;
                }
                //Immunizations
                if (bMainTagExists && bData && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Immunizations).Count<DataRow>() > 0)
                {
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Immunizations);
                    if (drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getImmunizations(ref cda, drsD);
                    else
                        cmp3[iCmp] = getImmunizationsNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getImmunizationsNull();
                    iCmp++;
                }

                //Cognitive Functioning Status
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.CognitiveFunctioningStatus).Count<DataRow>() > 0)
                {
                // Cognitive functioning status follows the same rule and fills slot 9; the care
                // plan takes slot 10.
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.CognitiveFunctioningStatus);
                    if (drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getCognitiveFunctioningStatus(ref cda, drsD);
                    else
                        cmp3[iCmp] = getCognitiveFunctioningStatusNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getCognitiveFunctioningStatusNull();
                    iCmp++;
                }

                // Defaults for the five care plan inputs. When the Data table has rows, each
                // starts as the rows whose ParentId is -1; otherwise each is null. A part switched
                // on below replaces its default with its own value-true rows, and a part that
                // stays off keeps the default.
                DataRow[] drPlanOfCare = bData ? ds.Tables["Data"].Select(" ParentId = -1") : null;
                DataRow[] drEncounters = bData ? ds.Tables["Data"].Select(" ParentId = -1") : null;
                DataRow[] drProCon = bData ? ds.Tables["Data"].Select(" ParentId = -1") : null;
                DataRow[] drAssment = bData ? ds.Tables["Data"].Select(" ParentId = -1") : null;
                DataRow[] drGoals = bData ? ds.Tables["Data"].Select(" ParentId = -1") : null;
                // Set when any of the five care plan parts is switched on. Every branch that sets
                // it also requires bData, so when it is true none of the row arrays is null. When
                // it is false, the && in the check below keeps the Length reads from running on
                // those nulls.
                bool bCarePlans = false;

                //Care Plans
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.CarePlans).Count<DataRow>() > 0)
                {
                    // Only the plan-of-care rows come from the CarePlans id. Encounters, problems
                    // and concerns, assessments and goals follow with their own ids.
                    drPlanOfCare = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.CarePlans);
                    bCarePlans = true;
                }

                //Encounters
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Encounters).Count<DataRow>() > 0)
                {
                    drEncounters = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Encounters);
                    bCarePlans = true;
                }

                //Problems and Concerns
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.ProblemsAndConcerns).Count<DataRow>() > 0)
                {
                    drProCon = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.ProblemsAndConcerns);
                    bCarePlans = true;
                }
                //Assessments
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Assessments).Count<DataRow>() > 0)
                {
                    drAssment = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Assessments);
                    bCarePlans = true;
                }
                //Goals
                if (bMainTagExists && bData &&
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.Goals).Count<DataRow>() > 0)
                {
                    drGoals = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.Goals);
                    bCarePlans = true;
                }
                // Transition-of-care documents use a different care plan builder. That builder
                // takes only plan of care, assessments and goals, and never uses the encounter and
                // problems-and-concerns rows. With no rows for the builder, the section takes its
                // "No Information" form, as the other sections do.
                if (bCarePlans && drPlanOfCare.Length + drAssment.Length + drGoals.Length
                    + (this._bTransitionCare ? 0 : drEncounters.Length + drProCon.Length) > 0)
                {
                    // Example: take a document with only Encounters switched on, 3 encounter rows,
                    // and defaults that select no rows. If it is not a transition-of-care
                    // document, the sum is 3 and getCarePlan runs. On a transition-of-care
                    // document the same data sums to 0 and the section takes its Null form.
                    if (this._bTransitionCare)
                    {
                        cmp3[iCmp] = getCarePlanTransitionCare(ref cda, drPlanOfCare, drAssment, drGoals);
                    }
                    else
                    {
                        cmp3[iCmp] = getCarePlan(ref cda, drPlanOfCare, drEncounters, drProCon, drAssment, drGoals);
                    }
                    iCmp++;
                }
                else
                {
                    // The Null builder also follows the document type, so transition-of-care
                    // documents get their own empty care plan form.
                    if (this._bTransitionCare)
                        cmp3[iCmp] = getCarePlanTransitionCareNull();
                    else
                        cmp3[iCmp] = getCarePlanNull();
                    iCmp++;
                }

                //Clinical Instructions
                if (bMainTagExists && bData && 
                    ds.Tables["ClinicalSummaryTypes"].Select("value = true AND id = " + (int)CommonClinicalSummaryTypes.ClinicalInstructions).Count<DataRow>() > 0)
                {
                // Clinical instructions come last and fill slot 11, the final slot written.
                DataRow[] drsD = ds.Tables["Data"].Select(" value = true AND ParentId = " + (int)CommonClinicalSummaryTypes.ClinicalInstructions);
                    if(drsD.Count<DataRow>() > 0)
                        cmp3[iCmp] = getClinicalInstructions(ref cda, drsD);
                    else
                        cmp3[iCmp] = getClinicalInstructionsNull();
                    iCmp++;
                }
                else
                {
                    cmp3[iCmp] = getClinicalInstructionsNull();
                    iCmp++;
                }

                    // Replaces any existing cda.component. The whole 20-slot array, null tail
                    // included, becomes the body's component list, in the order the sections were
                    // written above.
                    cda.component = new POCD_MT000040Component2()
                    {
                        Item = new POCD_MT000040StructuredBody() { component = cmp3 }
                    };
        }
        
    }

}
