/*
 * Builds the Problems and Procedures sections of an HL7 CDA clinical document from database rows.
 * getProblems and getProcedures go through the given rows in order and re-read each full record
 * from Client by the row's "id". For each row they fill one coded entry and one narrative item at
 * the same index i, so the "#problem"/"#Proc" references in an entry line up with its narrative
 * position. The section header codes are fixed and shared with the matching Null builders. Those
 * builders return the same header with nullFlavor "NI" and a "No Information" paragraph. Problem
 * ages depend on the _PatientDobDate field being set before getProblems runs.
 */
using Newtonsoft.Json;
using JaltaLio.Cda;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        /// <summary>
        /// Returns a Problem List component with one concern-act entry per row in drProblems, plus
        /// an ordered narrative list in the same order. An empty array gives a section with zero
        /// entries and an empty list, not the nullFlavor form that getProblemsNull produces.
        /// </summary>
        private POCD_MT000040Component3 getProblems(ref POCD_MT000040ClinicalDocument cda, DataRow[] drProblems)
        {
            POCD_MT000040Component3 problems = new POCD_MT000040Component3();
            // Both arrays are sized to the row count and filled at the same index i, so entry i
            // and list item i always describe the same row.
            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[drProblems.Count()];
            StrucDocItem[] strucDocItemData = new StrucDocItem[drProblems.Count()];

            int i = 0;
            foreach (DataRow row in drProblems)
            {
                // These are reset to empty on every pass. If a lookup below finds nothing, the
                // entry is still built, but its codes, dates and texts stay empty instead of
                // carrying over from the previous row.
                string effectiveTime = "";
                string age = "";
                string statusCode = "";
                string statusText = "";
                string healthStatusCode = "";
                string healthStatusText = "";
                string snomedCode = "";
                string snomedCodeSystem = "";
                int healthStatuseId = 0;
                string healthStatusValueCode = "";
                string healthStatusValueText = "";
                DataRow problem;

                // The passed rows only supply the id; the fields used come from this fresh lookup.
                // Convert.ToInt32 throws on a missing or DBNull id, which aborts the whole
                // section.
                problem = Client.ClinicalDiagnoses.GetById(Convert.ToInt32(row["id"]));
                if (problem != null)
                {
                    // Convert.ToDateTime throws on DBNull, so a diagnosis with no EntryDate stops
                    // the build rather than skipping that row.
                    DateTime dtime = Convert.ToDateTime(problem["EntryDate"]);
                    // The compact yyyyMMdd form is the value written into both effectiveTime low
                    // bounds of this entry.
                    effectiveTime = dtime.ToString("yyyyMMdd");
                    snomedCode = Convert.ToString(problem["diagcode"]);
                    // Despite its name, this holds the diagnosis description. It serves as the
                    // display name of the coded value and as the narrative text.
                    snomedCodeSystem = Convert.ToString(problem["description"]);

                    // Age at onset is whole days divided by 365, with integer truncation. For
                    // example, 10,957 days gives 30, and 14,610 days (40 years including 10 leap
                    // days) gives 40. An entry date earlier than the birth date gives a negative
                    // age.
                    TimeSpan ts = dtime - _PatientDobDate;
                    int differenceInYears = ts.Days / 365;
                    // The "n0" format adds culture-specific group separators and no decimals. For
                    // realistic ages this is just the plain integer text.
                    age = differenceInYears.ToString("n0");
                    healthStatuseId = Convert.ToInt32(problem["HealthStatusId"]);
                    // The Active flag picks the paired text and code that go into the Status
                    // observation. Anything not true, including a false stored value, becomes
                    // Inactive.
                    if (Convert.ToBoolean(problem["Active"]))
                    {
                        statusText = "Active";
                        statusCode = "55561003";
                    }
                    else
                    {
                        statusText = "Inactive";
                        statusCode = "73425007";
                    }
                }

                // The code mapping is only tried when the diagnosis supplied a code. Otherwise the
                // fallback below runs with an empty code.
                if (snomedCode.Length > 0)
                {
                    // This reuses the problem variable for the mapping row. The diagnosis fields
                    // were already copied out above, so overwriting it loses nothing.
                    problem = Client.ICD_Snomed.GetByCode(snomedCode);
                    if (problem != null)
                    {
                        healthStatusCode = problem["Snomed_Cid"].ToString();
                        healthStatusText = "2.16.840.1.113883.6.96";
                    }
                }

                // This runs when there is no mapping row or the mapped value is empty. The
                // diagnosis code itself is then used under a different code-system OID, so the
                // coded value always names the system its code came from.
                if (healthStatusCode.Length == 0)
                {
                    healthStatusCode = snomedCode;
                    healthStatusText = "2.16.840.1.113883.6.103";
                }

                // A missing health-status row leaves the code and description empty. The Health
                // Status observation is still emitted with those blanks.
                DataRow healthStatus = Client.ListHealthStatus.GetById(healthStatuseId);
                if (healthStatus != null)
                {
                    healthStatusValueCode = Convert.ToString(healthStatus["code"]);
                    healthStatusValueText = Convert.ToString(healthStatus["description"]);
                }

                // The narrative item is built from the same description, status text, health
                // status and index that the entry uses. Every "#problem" plus i reference inside
                // the entry points into this narrative, so both must keep the same i.
                StrucDocItem strucDocItem = getListItem(snomedCodeSystem, statusText, healthStatusValueText, i);
                strucDocItemData[i] = strucDocItem;


                // The outer concern act has a low bound equal to the entry date and a high bound
                // of nullFlavor NA. It wraps a single SUBJ problem observation, which carries
                // three nested observations.
                entries[i] = new POCD_MT000040Entry
                {
                    typeCode = x_ActRelationshipEntry.DRIV,
                    Item = new POCD_MT000040Act
                    {
                        classCode = x_ActClassDocumentEntryAct.ACT,
                        moodCode = x_DocumentActMood.EVN,
                        templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.3" } },
                        id = new II[] { new II { root = "ec8a6ff8-ed4b-4f7e-82c3-e98e58b45de7" } },
                        code = new CD { code = "CONC", codeSystem = "2.16.840.1.113883.5.6", codeSystemName = "Concern" },
                        statusCode = new CS { code = "completed" },
                        effectiveTime = new IVL_TS
                        {
                            Items = new QTY[]
                            {
                                new IVXB_TS
                                {
                                    // XmlSerializer pairs Items with ItemsElementName by position,
                                    // so the first value is written as low and the second as high.
                                    // Reordering one array without the other swaps the element
                                    // names.
                                    value = effectiveTime,
                                },
                                new IVXB_TS
                                {
                                    nullFlavor = "NA",
                                }
                            },
                            ItemsElementName = new ItemsChoiceType2[]
                            {
                                ItemsChoiceType2.low,
                                ItemsChoiceType2.high
                            }
                        },
                        entryRelationship = new POCD_MT000040EntryRelationship[]
                        {
                            new POCD_MT000040EntryRelationship
                            {
                                typeCode = x_ActRelationshipEntryRelationship.SUBJ,
                                Item = new POCD_MT000040Observation
                                {
                                    classCode = "OBS",
                                    moodCode = x_ActMoodDocumentObservation.EVN,
                                    templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.4" } },
                                    id = new II[] { new II { root = "ab1791b0-5c71-11db-b0de-0800200c9a66" } },
                                    code = new CD
                                    {
                                        code = "409586006",
                                        codeSystem = "2.16.840.1.113883.6.96",
                                        displayName = "Complaint"
                                    },
                                    statusCode = new CS { code = "completed" },
                                    text = new ED { reference = new TEL { value = "#problem" + i.ToString() } },
                                    value = new ANY[] { new CD { code = healthStatusCode,
                                        displayName = snomedCodeSystem,
                                        codeSystem = healthStatusText} },
                                    effectiveTime = new IVL_TS
                                    {
                                        Items = new QTY[]
                                        {
                                            new IVXB_TS
                                            {
                                                // The observation's onset is the same entry-date
                                                // string as the act's low bound. Its high bound is
                                                // likewise NA.
                                                value = effectiveTime,
                                            },
                                            new IVXB_TS
                                            {
                                                nullFlavor = "NA",
                                            }
                                        },
                                        ItemsElementName = new ItemsChoiceType2[]
                                        {
                                            ItemsChoiceType2.low,
                                            ItemsChoiceType2.high
                                        }
                                    },
                                    entryRelationship = new POCD_MT000040EntryRelationship[]
                                    {
                                        new POCD_MT000040EntryRelationship
                                        {
                                            typeCode = x_ActRelationshipEntryRelationship.SUBJ,
                                            inversionIndSpecified = true,
                                            inversionInd = true,
                                            Item = new POCD_MT000040Observation
                                            {
                                                classCode = "OBS",
                                                moodCode = x_ActMoodDocumentObservation.EVN,
                                                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.31" } },
                                                code = new CD { code = "445518008", codeSystem = "2.16.840.1.113883.6.96", displayName = "Age at Onset" },
                                                value = new ANY[]{ new PQ { value = age, unit="a" }},
                                                statusCode = new CS { code = "completed" }
                                            },
                                        },
                                        new POCD_MT000040EntryRelationship
                                        {
                                            typeCode = x_ActRelationshipEntryRelationship.SUBJ,
                                            inversionIndSpecified = true,
                                            inversionInd = true,
                                            Item = new POCD_MT000040Observation
                                            {
                                                classCode = "OBS",
                                                moodCode = x_ActMoodDocumentObservation.EVN,
                                                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.6" } },
                                                code = new CD { code = "33999-4", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC", displayName = "Status" },
                                                statusCode = new CS { code = "completed" },
                                                value = new ANY[]{ new CD { code = statusCode, codeSystem = "2.16.840.1.113883.6.96", displayName = statusText, codeSystemName = "SNOMED CT" } },
                                                text = new ED { reference = new TEL { value = "#problem" + i.ToString() } },
                                            }
                                        },
                                        new POCD_MT000040EntryRelationship
                                        {
                                            typeCode = x_ActRelationshipEntryRelationship.REFR,
                                            inversionIndSpecified = true,
                                            inversionInd = true,
                                            Item = new POCD_MT000040Observation
                                            {
                                                classCode = "OBS",
                                                moodCode = x_ActMoodDocumentObservation.EVN,
                                                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.5" } },
                                                code = new CD { code = "11323-3", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC", displayName = "Health Status" },
                                                value = new ANY[]{ new CD { code = healthStatusValueCode, codeSystem = "2.16.840.1.113883.6.96", displayName = healthStatusValueText, codeSystemName = "SNOMED CT" } },
                                                statusCode = new CS { code = "completed" },
                                                text = new ED { reference = new TEL { value = "#problem" + i.ToString() } },
                                            }
                                        }
                                    }
                                }
                            }
                        },
                    }
                };

                // The index only advances after both arrays have been filled for this row. This
                // keeps the entries, the narrative items and the reference suffixes aligned.
                i++;
            }

            // This alias refers to the same object as problems, so setting its section fills in
            // the component that is returned.
            POCD_MT000040Component3 strucDocOtherDataObj = problems;
            strucDocOtherDataObj.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.2.5.1" } },
                code = new CE
                {
                    code = "11450-4",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Problem List"
                },
                title = new ST { Text = new string[] { "Problems" } },
                entry = entries,
                text = new StrucDocText
                {
                    Items = new StrucDocList[]
                    {
                        new StrucDocList
                        {
                            // An ordered list keeps the narrative numbered in row order, matching
                            // the entry order.
                            listType = StrucDocListListType.ordered,
                            item = strucDocItemData
                        }
                    }
                }
            };

            // The returned component holds this row-built section and nothing else.
            return problems;
        }
        /// <summary>
        /// Produces the Problem List section header with the same template and LOINC code as
        /// getProblems, but with nullFlavor NI, no entries and a single "No Information" paragraph.
        /// </summary>
        private POCD_MT000040Component3 getProblemsNull()
        {
            POCD_MT000040Component3 problems = new POCD_MT000040Component3();

            problems.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.2.5.1" } },
                code = new CE
                {
                    code = "11450-4",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Problem List"
                },
                title = new ST { Text = new string[] { "Problems" } },
                nullFlavor = "NI",
                text = new StrucDocText
                {
                    Items = new StrucDocParagraph[]
                    {
                        new StrucDocParagraph
                        {
                            Text = new string[]{ "No Information"}
                        }
                    }
                }
            };

            return problems;
        }
        /// <summary>
        /// Returns a Procedures component with one procedure observation per row and a two-column
        /// narrative table. Index i ties table row i to entry i and to its "#Proc" reference.
        /// </summary>
        private POCD_MT000040Component3 getProcedures(ref POCD_MT000040ClinicalDocument cda, DataRow[] drProcedures)
        {
            POCD_MT000040Component3 procedures = new POCD_MT000040Component3();
            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[drProcedures.Count()];
            // The pipe splits the header into "Procedure" and "Date" columns. Each body row below
            // is given the same pipe-separated layout with two values.
            StrucDocTr[] heading = getHead("Procedure|Date");
            StrucDocTr[] trBodies = new StrucDocTr[drProcedures.Count()];
            // The same two strings are passed to getBody for every row, together with that row's
            // index.
            string[] itemArrayData = new string[] { "Proc", "" };

            int i = 0;
            foreach (DataRow row in drProcedures)
            {
                string effectiveTime = "";
                string date = "";
                string procCode = "";
                string procDesc = "";
                // Every procedure code is labelled CPT-4 under this OID, whatever value ProcCode
                // holds.
                string codeSystemName = "CPT-4";
                string codeSystem = "2.16.840.1.113883.6.12";
                DataRow procedure;

                // When the procedure is not found, the code, description and both dates stay
                // empty. A table row and an entry are still emitted for it.
                procedure = Client.ClinicalProcedures.GetById(Convert.ToInt32(row["id"]));
                if (procedure != null)
                {
                    procCode = Convert.ToString(procedure["ProcCode"]);
                    procDesc = Convert.ToString(procedure["Description"]);

                    // The same entrydate is converted twice. The compact yyyyMMdd form goes into
                    // the entry's effectiveTime, and the hyphenated yyyy-MM-dd form is shown in
                    // the table.
                    DateTime dtime = Convert.ToDateTime(procedure["entrydate"]);
                    effectiveTime = dtime.ToString("yyyyMMdd");

                    dtime = Convert.ToDateTime(procedure["entrydate"]);
                    date = dtime.ToString("yyyy-MM-dd");
                }

                // The table row text is description, then a pipe, then date, matching the two
                // heading columns.
                trBodies[i] = getBody(string.Format("{0}|{1}", procDesc, date), itemArrayData, i);

                // Each entry is a single observation with the procedure as its code. Its
                // originalText points at "#Proc" plus i, and its value and target site are
                // nullFlavor UNK.
                entries[i] = new POCD_MT000040Entry
                {
                    typeCode = x_ActRelationshipEntry.DRIV,

                    Item = new POCD_MT000040Observation
                    {
                        classCode = "OBS",
                        moodCode = x_ActMoodDocumentObservation.EVN,
                        templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.13" } },
                        id = new II[] { new II { @extension = "123456789", root = "2.16.840.1.113883.19" } },
                        code = new CD
                        {
                            code = procCode,
                            codeSystem = codeSystem,
                            codeSystemName = codeSystemName,
                            displayName = procDesc,
                            originalText = new ED { reference = new TEL { value = "#Proc" + i.ToString() } }
                        },
                        statusCode = new CS { code = "completed" },
                        effectiveTime = new IVL_TS { value = effectiveTime },
                        value = new ANY[] { new CD { nullFlavor = "UNK" } },
                        targetSiteCode = new CD[] { new CD { nullFlavor = "UNK" } },
                        performer = new POCD_MT000040Performer2[]
                        {
                            new POCD_MT000040Performer2
                            {
                                // The performer carries fixed identifiers, and its address,
                                // telecom and organization name are all UNK. No performer data is
                                // read from the procedure row.
                                assignedEntity = new POCD_MT000040AssignedEntity
                                {
                                    id = new II[] { new II { @extension = "1234", root = "2.16.840.1.113883.19.5" } },
                                    addr = new AD[] { new AD { nullFlavor="UNK" } },
                                    telecom = new TEL[] { new TEL { nullFlavor="UNK" } },
                                    representedOrganization = new POCD_MT000040Organization
                                    {
                                        id = new II[] { new II { root = "2.16.840.1.113883.19.5" } },
                                        name = new ON[] { new ON { nullFlavor="UNK" } },
                                        addr = new AD[] { new AD { nullFlavor="UNK" } },
                                        telecom = new TEL[] { new TEL { nullFlavor="UNK" } }
                                    }
                                }
                            }
                        }
                    }
                };

                i++;
            }

            // This alias is the same object as procedures, so the section assigned here is the one
            // that gets returned.
            POCD_MT000040Component3 strucDocOtherDataObj = procedures;
            strucDocOtherDataObj.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.2.7.1" } },
                code = new CE
                {
                    code = "47519-4",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Procedures"
                },
                title = new ST { Text = new string[] { "Procedures" } },
                entry = entries,
                text = getTable(heading, trBodies)
            };

            // The section pairs the entries with the table built by getTable from the heading and
            // body rows.
            return procedures;
        }
        /// <summary>
        /// Produces the Procedures section header, matching getProcedures in template and LOINC
        /// code, but with nullFlavor NI, no entries and a "No Information" paragraph in place of a
        /// table.
        /// </summary>
        private POCD_MT000040Component3 getProceduresNull()
        {
            POCD_MT000040Component3 procedures = new POCD_MT000040Component3();

            procedures.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.2.7.1" } },
                code = new CE
                {
                    code = "47519-4",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Procedures"
                },
                title = new ST { Text = new string[] { "Procedures" } },
                nullFlavor = "NI",
                text = new StrucDocText
                {
                    Items = new StrucDocParagraph[]
                    {
                        new StrucDocParagraph
                        {
                            Text = new string[]{ "No Information"}
                        }
                    }
                }
            };

            return procedures;
        }
    }
}
