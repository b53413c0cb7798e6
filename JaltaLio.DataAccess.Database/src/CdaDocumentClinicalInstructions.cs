/*
 * Builds the Clinical Instructions section of the CDA document in two forms: a populated one and a
 * "No Information" one. For each input row, getClinicalInstructions looks up the instruction
 * record by id through Client. From that record it builds a narrative table row with getBody and a
 * coded Act entry, and getHead and getTable assemble the table. getClinicalInstructionsNull
 * returns a section with nullFlavor "NI", one paragraph and no entries.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using JaltaLio.Cda;
using static System.String;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject ,ICdaDocument
    {
        /// <summary>
        /// One table row and one coded entry are built per instruction, both indexed by nCount. The
        /// entry text references "#ins" + nCount, which must match the id that getBody gives the
        /// row.
        /// </summary>
        private POCD_MT000040Component3 getClinicalInstructions(ref POCD_MT000040ClinicalDocument cda,
                                                                 DataRow[]                         drClinicalInstructions)
        {
            // nCount is the single index for the row slot, the entry slot and the row id suffix,
            // so all three stay aligned. Both arrays are sized to the input count, so each slot is
            // filled exactly once; empty input gives a section with zero entries.
            var nCount = 0;

            //Mapping done according to https://www.hl7.org/ccdasearch/PathwaysToMatch.html?templateId=2.16.840.1.113883.10.20.22.2.45&elementPath=section//CONTENT%5B@root='1.3.6.1.4.1.19376.1.5.3.1.3.33'%5D%7Csection/entry/act/entryRelationship/observation@templateId

            #region SECTION
            var entry     = new POCD_MT000040Entry[drClinicalInstructions.Count()];

            #endregion

            #region TABLE
            // The header has two columns, and every body string below uses the same "|" separator
            // between the instruction text and the date.
            var strucDocTrHead = getHead("Instructions|Date");
            var strucDocTr     = new StrucDocTr[drClinicalInstructions.Count()];

            // The "ins" prefix here and the "#ins" reference in the entry text must change
            // together, or the entries stop pointing at their rows.
            var id = new[] { "ins", "" };

            foreach (var dr in drClinicalInstructions)
            {
                var instructions = "";
                var date         = "";

                // A missing record still produces a row and an entry, with empty instructions and
                // an empty date.
                var dr_ClinicalInstruction = Client.ClinicalInstructions.GetById(Convert.ToInt32(dr["id"]));
                if (dr_ClinicalInstruction != null)
                {
                    instructions = Convert.ToString(dr_ClinicalInstruction["ClinicalInstruccion"]);
                    // A DBNull date leaves the date empty.
                    if (!Convert.IsDBNull(dr_ClinicalInstruction["date"]))
                        date   = Convert.ToDateTime(dr_ClinicalInstruction["date"]).ToString("yyyy-MM-dd");
                }

                // For instructions "Drink fluids" with a DBNull date, the cell string is "Drink
                // fluids|", so the date column is empty but still present.
                strucDocTr[nCount] = getBody(string.Format("{0}|{1}", instructions,date), id, nCount);

                // Every entry carries the same fixed SNOMED CT code and display name; only the
                // text differs. The text holds both the reference to the table row and an inline
                // copy of the instructions.
                entry[nCount] = new POCD_MT000040Entry
                {
                    Item = new POCD_MT000040Act
                    {
                        classCode = x_ActClassDocumentEntryAct.ACT,
                        moodCode  = x_DocumentActMood.INT,
                        templateId = new[]
                        {
                            new II
                            {
                                root =
                                    "2.16.840.1.113883.10.20.22.4.20"
                            }
                        },
                        code = new CE
                        {
                            code         = "171044003", codeSystem = "2.16.840.1.113883.6.96",
                            displayName = "Instructions"
                        },
                        statusCode = new CS { code = "completed" },
                        text = new ED
                        {
                            reference = new TEL
                            {
                                value = "#ins" + nCount
                            },
                            Text = new[] { instructions }
                        }
                    }
                };

                // nCount is incremented only after both the row and the entry are written, so the
                // next record fills the next slot in both arrays.
                nCount += 1;
            }
            #endregion

            // This section never sets nullFlavor, even when every lookup failed and all rows are
            // empty.
            var section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = @"2.16.840.1.113883.10.20.22.2.45" }
                },
                code = new CE
                {
                    code         = "69730-0", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                    displayName = "Instructions"
                },
                title = new ST
                {
                    Text = new[] { "Clinical Instructions" }
                },
                entry = entry,
                text  = getTable(strucDocTrHead, strucDocTr)
            };

            var component3 = new POCD_MT000040Component3();

            component3.section = section;

            return component3;
        }
        /// <summary>
        /// "No Information" variant of the instructions section: nullFlavor "NI", a single
        /// paragraph, and no entries.
        /// </summary>
        private POCD_MT000040Component3 getClinicalInstructionsNull()
        {
            var component3 = new POCD_MT000040Component3();

            // The template id, LOINC code and title match the populated section, so both variants
            // identify the same section type; keep them in sync when either one changes.
            component3.section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = @"2.16.840.1.113883.10.20.22.2.45" }
                },
                code = new CE
                {
                    code         = "69730-0", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                    displayName = "Instructions"
                },
                title = new ST
                {
                    Text = new[] { "Clinical Instructions" }
                },
                nullFlavor = "NI",
                text = new StrucDocText
                {
                    Items = new object[]
                    {
                        new StrucDocParagraph { Text = new[] { "No Information" } }
                    }
                }
            };

            return component3;
        }
    }
}
