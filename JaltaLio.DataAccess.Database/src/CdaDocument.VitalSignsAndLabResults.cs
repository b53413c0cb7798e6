/*
 * Builds two sections of an HL7 CDA clinical document, vital signs and laboratory results, from
 * arrays of DataRows. Each section gets coded entries plus a narrative table made by getHead,
 * getBody and getTable. getVitalSigns reads every measured value from one clinical vital signs
 * record, found by the first row's id, and each row's FieldId only picks which observation to
 * emit. getLabResults does three lookups per row (test result, LOINC row, unit abbreviation) and
 * wraps one observation in one organizer per row. In both sections a running index ties each
 * observation's text reference to the table row built with that same index.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Data;
using JaltaLio.Cda;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
  public partial class CdaDocument : DataAccessObject, ICdaDocument
  {
        /// <summary>
        /// Returns a component holding the vital signs section. drVitalSigns must hold at least one
        /// row, because the values come from the record whose id is in its first row, and reading
        /// element 0 of an empty array throws. The cda argument is not read here.
        /// </summary>
        private POCD_MT000040Component3 getVitalSigns(ref POCD_MT000040ClinicalDocument cda, DataRow[] drVitalSigns)
        {
            // Next free slot in both entry1 and tbodyC, and also the number in each "#vit"
            // reference. It must advance in step with both arrays, which is why the FieldId 4
            // branch bumps it once inside the branch as well as once at the end of the loop.
            int i = 0;
            POCD_MT000040Component3 component3 = new POCD_MT000040Component3();

            // One slot more than the row count for each FieldId 4 row, and at least one, because
            // FieldId 4 emits two observations, systolic and diastolic. For example, rows with
            // FieldIds 1, 2, 4 fill four slots of a four-slot array. Any unknown FieldId leaves a
            // null slot behind.
            POCD_MT000040Component4[] entry1 = new POCD_MT000040Component4[drVitalSigns.Count() + Math.Max(1, drVitalSigns.Count(r => Convert.ToInt32(r["FieldId"]) == 4))];
            // Both are assigned inside each branch's object initializer but only the array slot is
            // kept; the locals just hold the last object built.
            POCD_MT000040Component4 component4;
            POCD_MT000040Observation observation;

            // These stay empty when the record lookup returns null, so the observations and table
            // rows then carry empty values and an empty date instead of failing.
            string strFormatVitalSignsDate = "";
            string strVitalSignsDate = "";
            string strHeight = "";
            string strWeight = "";
            string strBmi = "";
            string strBpSystolic = "";
            string strBpDiastolic = "";
            // A single lookup for the whole section, so every row reads from this same record. Two
            // rows with the same FieldId therefore emit the same value twice, in two slots.
            DataRow drCVS = Client.ClinicalVitalSigns.GetById(Convert.ToInt32(drVitalSigns[0]["id"]));
            if (drCVS != null)
            {
                // Two renderings of the one entry date: the compact yyyyMMdd form goes into every
                // effectiveTime, and the dashed form goes into the table heading.
                strFormatVitalSignsDate = Convert.ToDateTime(drCVS["entrydate"]).ToString("yyyyMMdd");
                strVitalSignsDate = Convert.ToDateTime(drCVS["entrydate"]).ToString("yyyy-MM-dd");
                strHeight = Convert.ToDouble(drCVS["height"]).ToString();
                strWeight = Convert.ToDouble(drCVS["weight"]).ToString();
                strBmi = Convert.ToDouble(drCVS["bmi"]).ToString();
                strBpSystolic = Convert.ToDouble(drCVS["bpsystolic"]).ToString();
                strBpDiastolic = Convert.ToDouble(drCVS["bpdiastolic"]).ToString();
            }

            StrucDocTr[] theadC;
            StrucDocTr[] tbodyC;
            string[] idsC;

            // The heading is a label and the date joined by "|" into one string handed to getHead.
            theadC = getHead(string.Format("Date/Time:|{0}", strVitalSignsDate));

            // Same length as entry1 so both arrays share index i; any slot that entry1 leaves null
            // stays null here too.
            tbodyC = new StrucDocTr[entry1.Length];
            // The "vit" prefix matches the "#vit" references in the observations; this array and
            // the current i are passed to getBody for every row.
            idsC = new string[] { "vit", "" };

            // Rows are handled in input order, so observations and table rows follow the row
            // order, not the FieldId order.
            foreach (DataRow dr in drVitalSigns)
            {
                if (Convert.ToInt32(dr["FieldId"]) == 1)
                {
                    // FieldId 1 is height. The observation's text reference is "#vit" plus the
                    // current slot, the same slot whose table row is built just below.
                    entry1[i] = component4 = new POCD_MT000040Component4()
                    {
                        Item = observation = new POCD_MT000040Observation()
                        {
                            classCode = "OBS",
                            moodCode = x_ActMoodDocumentObservation.EVN,
                            templateId = new II[] 
                            {
                                new II() { root = "2.16.840.1.113883.10.20.22.4.27" }
                            },
                            id = new II[] { new II() { root = "c6f88321-67ad-11db-bd13-0800200c9a66" } },
                            code = new CD()
                            {
                                code = "8302-2",
                                codeSystem = "2.16.840.1.113883.6.1",
                                codeSystemName = "LOINC",
                                displayName = "Height"
                            },
                            text = new ED()
                            {
                                reference = new TEL()
                                {
                                    value = "#vit" + i.ToString()
                                }
                            },
                            statusCode = new CS() { code = "completed" },
                            effectiveTime = new IVL_TS() { value = strFormatVitalSignsDate },
                            value = new ANY[] 
                            {
                                new PQ() 
                                {
                                    // The stored number is sent as is, with the unit fixed to
                                    // "in"; no unit conversion happens here.
                                    value = strHeight,
                                    unit = "in"
                                } 
                            },
                            interpretationCode = new CE[] 
                            {
                                new CE()
                                {
                                    // The interpretation is "N" regardless of the measured value;
                                    // no range check is made before writing it.
                                    code = "N",
                                    codeSystem = "2.16.840.1.113883.5.83"
                                }
                            }
                        }
                    };
                    // Narrative row text is the label and the value split by "|", put in slot i.
                    // For example, a height of 70 gives "Height|70 inches".
                    tbodyC[i] = getBody(string.Format("{0}|{1} inches", "Height", strHeight), idsC, i);
                }
                else if (Convert.ToInt32(dr["FieldId"]) == 2)
                {
                    // FieldId 2 is weight, built the same way as height but with LOINC code 3141-9
                    // and unit "lb".
                    entry1[i] = component4 = new POCD_MT000040Component4()
                    {
                        Item = observation = new POCD_MT000040Observation()
                        {
                            classCode = "OBS",
                            moodCode = x_ActMoodDocumentObservation.EVN,
                            templateId = new II[] 
                            {
                                new II() { root = "2.16.840.1.113883.10.20.22.4.27" }
                            },
                            id = new II[] { new II() { root = "c6f88321-67ad-11db-bd13-0800200c9a66" } },
                            code = new CD()
                            {
                                code = "3141-9",
                                codeSystem = "2.16.840.1.113883.6.1",
                                codeSystemName = "LOINC",
                                displayName = "Weight"
                            },
                            text = new ED()
                            {
                                reference = new TEL()
                                {
                                    value = "#vit" + i.ToString()
                                }
                            },
                            statusCode = new CS() { code = "completed" },
                            effectiveTime = new IVL_TS() { value = strFormatVitalSignsDate },
                            value = new ANY[] 
                            {
                                new PQ() 
                                {
                                    // Sent as stored, with the unit fixed to "lb".
                                    value = strWeight,
                                    unit = "lb"
                                } 
                            },
                            interpretationCode = new CE[] 
                            {
                                new CE()
                                {
                                    code = "N",
                                    codeSystem = "2.16.840.1.113883.5.83"
                                }
                            }
                        }
                    };
                    // For example, a weight of 180 gives "Weight|180 lbs" in slot i.
                    tbodyC[i] = getBody(string.Format("{0}|{1} lbs", "Weight", strWeight), idsC, i);
                }
                else if (Convert.ToInt32(dr["FieldId"]) == 3)
                {
                    // FieldId 3 is BMI, built the same way as the others except that its quantity
                    // carries no unit.
                    entry1[i] = component4 = new POCD_MT000040Component4()
                    {
                        Item = observation = new POCD_MT000040Observation()
                        {
                            classCode = "OBS",
                            moodCode = x_ActMoodDocumentObservation.EVN,
                            templateId = new II[] 
                            {
                                new II() { root = "2.16.840.1.113883.10.20.22.4.27" }
                            },
                            id = new II[] { new II() { root = "c6f88321-67ad-11db-bd13-0800200c9a66" } },
                            code = new CD()
                            {
                                code = "39156-5",
                                codeSystem = "2.16.840.1.113883.6.1",
                                codeSystemName = "LOINC",
                                displayName = "BMI"
                            },
                            text = new ED()
                            {
                                reference = new TEL()
                                {
                                    value = "#vit" + i.ToString()
                                }
                            },
                            statusCode = new CS() { code = "completed" },
                            effectiveTime = new IVL_TS() { value = strFormatVitalSignsDate },
                            value = new ANY[] 
                            {
                                new PQ() 
                                {
                                    // Only the value is set on this quantity, so no unit attribute
                                    // is written for BMI.
                                    value = strBmi
                                } 
                            },
                            interpretationCode = new CE[] 
                            {
                                new CE()
                                {
                                    code = "N",
                                    codeSystem = "2.16.840.1.113883.5.83"
                                }
                            }
                        }
                    };
                    // Row text has no unit suffix. For example, a BMI of 24.5 gives "BMI|24.5".
                    tbodyC[i] = getBody(string.Format("{0}|{1}", "BMI", strBmi), idsC, i);
                }
                else if (Convert.ToInt32(dr["FieldId"]) == 4)
                {
                    // FieldId 4 emits two observations from one row: systolic in slot i and
                    // diastolic in slot i+1, each with its own table row.
                    entry1[i] = component4 = new POCD_MT000040Component4()
                    {
                        Item = observation = new POCD_MT000040Observation()
                        {
                            classCode = "OBS",
                            moodCode = x_ActMoodDocumentObservation.EVN,
                            templateId = new II[] 
                            {
                                new II() { root = "2.16.840.1.113883.10.20.22.4.27" }
                            },
                            id = new II[] { new II() { root = "c6f88321-67ad-11db-bd13-0800200c9a66" } },
                            code = new CD()
                            {
                                code = "8480-6",
                                codeSystem = "2.16.840.1.113883.6.1",
                                codeSystemName = "LOINC",
                                displayName = "BP Systolic"
                            },
                            text = new ED()
                            {
                                reference = new TEL()
                                {
                                    value = "#vit" + i.ToString()
                                }
                            },
                            statusCode = new CS() { code = "completed" },
                            effectiveTime = new IVL_TS() { value = strFormatVitalSignsDate },
                            value = new ANY[] 
                            {
                                new PQ() 
                                {
                                    // Systolic value from the shared record, with the unit fixed
                                    // to "mmHg".
                                    value = strBpSystolic,
                                    unit = "mmHg"
                                } 
                            },
                            interpretationCode = new CE[] 
                            {
                                new CE()
                                {
                                    code = "N",
                                    codeSystem = "2.16.840.1.113883.5.83"
                                }
                            }
                        }
                    };
                    // Systolic table row in slot i. For example, 120 gives "BP Systolic|120 mmHg".
                    tbodyC[i] = getBody(string.Format("{0}|{1} mmHg", "BP Systolic", strBpSystolic), idsC, i);
                    // Moves to the diastolic slot. Together with the increment at the end of the
                    // loop, a FieldId 4 row uses two slots. For example, rows with FieldIds 4 then
                    // 1 put systolic in slot 0, diastolic in 1 and height in 2, in an array of
                    // length 2+1=3.
                    i++;
                    // Built after the increment, so its "#vit" reference carries the new i and
                    // points at its own table row, not the systolic one.
                    entry1[i] = component4 = new POCD_MT000040Component4()
                    {
                        Item = observation = new POCD_MT000040Observation()
                        {
                            classCode = "OBS",
                            moodCode = x_ActMoodDocumentObservation.EVN,
                            templateId = new II[] 
                            {
                                new II() { root = "2.16.840.1.113883.10.20.22.4.27" }
                            },
                            id = new II[] { new II() { root = "c6f88321-67ad-11db-bd13-0800200c9a66" } },
                            code = new CD()
                            {
                                code = "8462-4",
                                codeSystem = "2.16.840.1.113883.6.1",
                                codeSystemName = "LOINC",
                                displayName = "BP Diastolic"
                            },
                            text = new ED()
                            {
                                reference = new TEL()
                                {
                                    value = "#vit" + i.ToString()
                                }
                            },
                            statusCode = new CS() { code = "completed" },
                            effectiveTime = new IVL_TS() { value = strFormatVitalSignsDate },
                            value = new ANY[] 
                            {
                                new PQ() 
                                {
                                    // Diastolic value from the same record, also with the unit
                                    // "mmHg".
                                    value = strBpDiastolic,
                                    unit = "mmHg"
                                } 
                            },
                            interpretationCode = new CE[] 
                            {
                                new CE()
                                {
                                    code = "N",
                                    codeSystem = "2.16.840.1.113883.5.83"
                                }
                            }
                        }
                    };
                    // Diastolic table row in the slot just after the systolic one.
                    tbodyC[i] = getBody(string.Format("{0}|{1} mmHg", "BP Diastolic", strBpDiastolic), idsC, i);
                }
                // Runs for every row, including ones that no branch matched, which is how those
                // rows use up a slot without filling it.
                i++;
            }

            // The section has one entry, and that entry wraps one organizer whose components are
            // the whole entry1 array. The narrative table built from theadC and tbodyC becomes the
            // section text.
            component3.section = new POCD_MT000040Section()
            {
                templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.4.1" } },
                code = new CE()
                {
                    code = "8716-3",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Vital Signs"
                },
                title = new ST() { Text = new string[] { "Vital Signs" } },
                entry = new POCD_MT000040Entry[]
                    {
                        new POCD_MT000040Entry()
                        {
                            // The organizer groups every observation under one CLUSTER. In its
                            // effectiveTime, ItemsElementName pairs with Items by position, so the
                            // single date is written as the interval's high bound.
                            typeCode = x_ActRelationshipEntry.DRIV,
                            Item = new POCD_MT000040Organizer()
                            {
                                classCode = x_ActClassDocumentEntryOrganizer.CLUSTER,
                                moodCode = "EVN",
                                templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.4.26" } },
                                id = new II[] { new II() { root = "c6f88320-67ad-11db-bd13-0800200c9a66" } },
                                code = new CD()
                                {
                                    code = "46680005",
                                    codeSystem = "2.16.840.1.113883.6.96",
                                    codeSystemName = "SNOMED-CT",
                                    displayName = "Vital Signs"
                                },
                                statusCode = new CS() { code = "completed" },
                                effectiveTime = new IVL_TS()
                                {
                                    Items = new QTY[] 
                                    { 
                                        new IVXB_TS() { value = strFormatVitalSignsDate } 
                                    },
                                    ItemsElementName = new ItemsChoiceType2[] { ItemsChoiceType2.high }
                                },
                                component = entry1
                            }
                        }
                    },
                text = getTable(theadC, tbodyC)
            };

            return component3;
        }

        /// <summary>
        /// Returns a vital signs section with the same templateId, code and title as getVitalSigns,
        /// but flagged with nullFlavor "NI", with no entries, and with one "No Information"
        /// paragraph instead of a table. It reads no data.
        /// </summary>
        private POCD_MT000040Component3 getVitalSignsNull()
        {
            POCD_MT000040Component3 component3 = new POCD_MT000040Component3()
            {
                section = new POCD_MT000040Section()
                {
                    templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.4.1" } },
                    code = new CE()
                    {
                        code = "8716-3",
                        codeSystem = "2.16.840.1.113883.6.1",
                        codeSystemName = "LOINC",
                        displayName = "Vital Signs"
                    },
                    title = new ST() { Text = new string[] { "Vital Signs" } },
                    nullFlavor = "NI",
                    text = new StrucDocText()
                    {
                        Items = new StrucDocParagraph[] { new StrucDocParagraph() { Text = new string[] { "No Information"}}}
                    }
                }
            };

            return component3;
        }

        /// <summary>
        /// Returns the lab results section with exactly one entry per row in drLabResults. An empty
        /// array gives zero entries and a table with only its head row. The cda argument is not
        /// read.
        /// </summary>
        private POCD_MT000040Component3 getLabResults(ref POCD_MT000040ClinicalDocument cda, DataRow[] drLabResults)
        {
            // Shared index for entry1, tbodyC and the "#result" references; it is raised once per
            // row at the end of the loop.
            int i = 0;
            POCD_MT000040Component3 component3 = new POCD_MT000040Component3();
            // Unlike the vital signs array, this has exactly one slot per row, and every row fills
            // its slot.
            POCD_MT000040Entry[] entry1 = new POCD_MT000040Entry[drLabResults.Count()];

            // Passed along with the heading to getHead; it is used only there.
            int[] heightWeightsector = { 2 };

            StrucDocTr[] theadC = getHead("LABORATORY INFORMATION", heightWeightsector);
            StrucDocTr[] tbodyC = new StrucDocTr[drLabResults.Count()];
            // The "result" prefix matches the "#result" text references. This array and the
            // current i are passed to getBody for every row.
            string[] idsC = new string[] { "result", "",  "" };

            foreach (DataRow dr in drLabResults)
            {
                // These are reset for each row, so a failed lookup leaves 0 or "" instead of the
                // previous row's values.
                Int32 nTestNameTableId = 0;
                Int32 UnitOfMeasureId = 0;
                string abbreviation = "";
                string PanelLoincNum = "";
                string LoincDescription = "";
                string PanelLoincCommonName = "";
                string loincNum = "";
                string longCommonName = "";
                string strFormatTestDate = "";
                string strTestDate = "";
                string strNumericalResult = "";
                string ReferenceRange = "";
                DataRow drTestResult;
                // First of three lookups per row: the test result by the row's id, then the LOINC
                // row by the result's TestNameId2, then the unit abbreviation by its
                // UnitOfMeasureId.
                drTestResult = Client.TestResults.GetById(Convert.ToInt32(dr["id"]));

                // When the result is null, the ids stay 0, and the LOINC and unit lookups below
                // still run with id 0.
                if (drTestResult != null)
                {
                    PanelLoincNum = Convert.ToString(drTestResult["PanelLoincNum"]);
                    LoincDescription = Convert.ToString(drTestResult["LoincDescription"]);
                    PanelLoincCommonName = Convert.ToString(drTestResult["PanelLoincCommonName"]);
                    nTestNameTableId = Convert.ToInt32(drTestResult["TestNameId2"]);
                    // effectiveTime keeps the time to the minute, while the table shows only the
                    // date. For example, a test taken at 14:05 gets a value ending in "1405".
                    strFormatTestDate = Convert.ToDateTime(drTestResult["TestDate"]).ToString("yyyyMMddHHmm");
                    strTestDate = Convert.ToDateTime(drTestResult["TestDate"]).ToString("yyyy-MM-dd");
                    // Formatted with the current culture, like the vital sign values.
                    strNumericalResult = Convert.ToDouble(drTestResult["numericalresult"]).ToString();
                    UnitOfMeasureId = Convert.ToInt32(drTestResult["UnitOfMeasureId"]);
                    ReferenceRange = Convert.ToString(drTestResult["ReferenceRange"]);
                }

                // The LOINC row is found through the test result's TestNameId2, not through any
                // column of the input row. Its number and long name code the observation itself.
                DataRow drLoinc = Client.Loinc.GetById(nTestNameTableId);
                if (drLoinc != null)
                {
                    loincNum = Convert.ToString(drLoinc["loinc_num"]);
                    longCommonName = Convert.ToString(drLoinc["long_common_name"]);
                }

                // Whatever string this returns becomes the unit on the observation's quantity,
                // unchanged.
                abbreviation = Client.ListLabUnitOfMeasure.GetAbbrevationById(UnitOfMeasureId);

                // Row text is the description, then the value and the date after "|". For example,
                // a result of 5.4 reads "<description>|5.4 on <yyyy-MM-dd date>".
                tbodyC[i] = getBody(string.Format("{0}|{1} on {2}", LoincDescription, strNumericalResult, strTestDate), idsC, i);

                // A BATTERY organizer coded with the panel's LOINC number and common name. It
                // holds exactly one observation, coded with the test's own LOINC number.
                entry1[i] = new POCD_MT000040Entry()
                        {
                            typeCode = x_ActRelationshipEntry.DRIV,
                            Item = new POCD_MT000040Organizer()
                            {
                                classCode = x_ActClassDocumentEntryOrganizer.BATTERY,
                                moodCode = "EVN",
                                templateId = new II[] 
                                {
                                    new II() { root = "2.16.840.1.113883.10.20.22.4.1" } 
                                },
                                id = new II[] { new II() { root = "7d5a92b9-67af-11db-bd13-0800200c9a66" } },
                                code = new CD()
                                {
                                    code = PanelLoincNum,
                                    codeSystem = "2.16.840.1.113883.6.1",
                                    codeSystemName = "LOINC",
                                    displayName = PanelLoincCommonName
                                },
                                statusCode = new CS() { code = "completed" },
                                component = new POCD_MT000040Component4[]
                                {
                                    new POCD_MT000040Component4()
                                    {
                                        // The observation's "#result" reference uses the same i as
                                        // the table row built above, which links the coded result
                                        // to its narrative line.
                                        Item = new POCD_MT000040Observation()
                                        {
                                            classCode = "OBS",
                                            moodCode = x_ActMoodDocumentObservation.EVN,
                                            templateId = new II[] 
                                    {
                                        new II() { root = "2.16.840.1.113883.10.20.22.4.2" } 
                                    },
                                            id = new II[] { new II() { root = "107c2dc0-67a5-11db-bd13-0800200c9a66" } },
                                            code = new CD()
                                            {
                                                code = loincNum,
                                                codeSystem = "2.16.840.1.113883.6.1",
                                                codeSystemName = "LOINC",
                                                displayName = longCommonName
                                            },
                                            text = new ED()
                                            {
                                                reference = new TEL()
                                                {
                                                    value = "#result" + i.ToString()
                                                }
                                            },
                                            statusCode = new CS() { code = "completed" },
                                            effectiveTime = new IVL_TS() { value = strFormatTestDate },
                                            value = new ANY[] 
                                    {
                                        new PQ() 
                                        { 
                                            // Numeric result paired with the looked-up unit
                                            // abbreviation.
                                            value = strNumericalResult,
                                            unit = abbreviation
                                        } 
                                    },
                                            interpretationCode = new CE[] 
                                    {
                                        new CE()
                                        {
                                            // Interpretation is "N" regardless of the result or
                                            // its reference range.
                                            code = "N",
                                            codeSystem = "2.16.840.1.113883.5.83"
                                        }
                                    },
                                            referenceRange = new POCD_MT000040ReferenceRange[]
                                    {
                                        new POCD_MT000040ReferenceRange()
                                        {
                                            // The reference range is copied as free text, not
                                            // split into low and high bounds. It is empty when the
                                            // column is empty or the test result lookup failed.
                                            observationRange = new POCD_MT000040ObservationRange()
                                            {
                                              text = new ED()
                                              {
                                                  Text = new string[] { ReferenceRange }
                                              }
                                            }
                                        }
                                    }
                                        }
                                    }
                                }
                            }
                        };
                // One slot per row, so entry1 and tbodyC are full when the loop ends.
                i++;
            }

            // The section lists entry1 directly as its entries. Its title "Laboratory Results"
            // differs from the code's displayName.
            component3.section = new POCD_MT000040Section()
            {
                templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.3.1" } },
                code = new CE()
                {
                    code = "30954-2",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "RELEVANT DIAGNOSTIC TESTS AND/OR LABORATORY DATA"
                },
                title = new ST() { Text = new string[] { "Laboratory Results" } },
                entry = entry1,
                text = getTable(theadC, tbodyC)
            };

            return component3;
        }


        /// <summary>
        /// Returns a lab results section with the same templateId, code and title as getLabResults,
        /// but flagged "NI", with no entries, and with a "No Information" paragraph as its text. It
        /// reads no data.
        /// </summary>
        private POCD_MT000040Component3 getLabResultsNull()
        {
            POCD_MT000040Component3 component3 = new POCD_MT000040Component3()
            {
                section = new POCD_MT000040Section()
                {
                    templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.3.1" } },
                    code = new CE()
                    {
                        code = "30954-2",
                        codeSystem = "2.16.840.1.113883.6.1",
                        codeSystemName = "LOINC",
                        displayName = "RELEVANT DIAGNOSTIC TESTS AND/OR LABORATORY DATA"
                    },
                    title = new ST() { Text = new string[] { "Laboratory Results" } },
                    nullFlavor = "NI",
                    text = new StrucDocText()
                    {
                        Items = new StrucDocParagraph[] { new StrucDocParagraph() { Text = new string[] { "No Information"}}}
                    }
                }
            };

            return component3;
        }
    }
}
