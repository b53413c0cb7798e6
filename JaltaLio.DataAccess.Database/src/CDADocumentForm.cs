/*
 * Builds CDA section components for chief complaints, social history and allergies from arrays of
 * DataRow, as part of the partial CdaDocument class. Each filled builder walks its rows in order
 * and uses each row's "id" to fetch the full record through Client lookups. It then writes one
 * coded item per row into arrays pre-sized to the row count, indexed by a running cursor. The
 * social history and allergy builders also build a narrative table through getHead, getBody and
 * getTable, using the same cursor so table rows and coded entries line up by index. Each builder
 * has a Null counterpart that returns the same section header marked with nullFlavor "NI" and a
 * "No Information" paragraph.
 */
using System;
using System.Linq;
using System.Net.Mail;
using JaltaLio.Cryptography;
using System.Data;
using System.Net.NetworkInformation;
using JaltaLio.Log;
using Cda = JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject , ICdaDocument
    {
        /// <summary>
        /// Function to get the data from the chief complaint datatable to relevant Chief complaint node
        /// </summary>
        /// <param name="cda"></param>
        /// <param name="drChiefCompliants"></param>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getChiefCompliants(ref Cda.POCD_MT000040ClinicalDocument cda, DataRow[] drChiefCompliants)
        {
            // Unlike the other builders, this one gives each complaint its own nested section
            // inside an outer section that carries no template, code or title. The cursor is the
            // write index into cc and advances once per input row, so cc ends up exactly as long
            // as drChiefCompliants and in the same order.
            int cursor = 0;
            Cda.POCD_MT000040Component3 chiefcomlainSection = new Cda.POCD_MT000040Component3();
            // Sized from the row count so every slot is filled by the loop below; an empty input
            // yields an empty component array, and a null input makes Count() throw
            // ArgumentNullException.
            Cda.POCD_MT000040Component5[] cc = new Cda.POCD_MT000040Component5[drChiefCompliants.Count()];

            foreach (DataRow dr in drChiefCompliants)
            {
                // Defaults used when the detail record cannot be found: the id stays 0 and the
                // comment text stays empty.
                int ccId = 0;
                string ccName = "";
                string comments = "";

                // The incoming row only supplies the key; the complaint id and free-text comments
                // come from the record fetched here.
                var drChiefCompliant = Client.ClinicalChiefComplaints.GetById(Convert.ToInt32(dr["id"])); ;

                // Without this check, reading columns from a missing record would fail. When it is
                // null, the name lookup below still runs, using ccId 0.
                if (drChiefCompliant != null)
                {
                    // Convert.ToInt32 throws InvalidCastException if the column holds DBNull, so a
                    // stored complaint without a complaint id stops the whole section build.
                    ccId = Convert.ToInt32(drChiefCompliant["chiefComplaintId"]);
                    comments = Convert.ToString(drChiefCompliant["Comments"]);
                }

                // Turns the numeric complaint id into its display name; this is the text that
                // appears in the section narrative.
                ccName = Client.ChiefComplaints.GetComplaintById(ccId);

                // Every complaint gets an identical template, LOINC code and title; only the
                // narrative text differs between entries.
                cc[cursor] = new Cda.POCD_MT000040Component5
                {
                    section = new Cda.POCD_MT000040Section
                    {
                        templateId = new Cda.II[1] { new Cda.II
                        {
                            // The same template root appears in getChiefCompliantsNull, so the
                            // filled and empty forms of the section stay interchangeable.
                            root = "1.3.6.1.4.1.19376.1.5.3.1.1.13.2.1" //IHE Chief Complaint template 
                        } },
                        code = new Cda.CE
                        {
                            code = "10154-3",
                            codeSystem = "2.16.840.1.113883.6.1",
                            codeSystemName = "LOINC",
                            displayName = "Chief Complaint"
                        },
                        title = new Cda.ST
                        {
                            Text = new string[1] { "Chief Complaint" }
                        },
                        text = new Cda.StrucDocText
                        {
                            Text = new string[1] { ccName + " " + comments }
                        }
                    }
                };
                // Must stay at the end of the loop body so that the next row writes the next array
                // slot.
                cursor++;

            }

            // The outer section only wraps the per-complaint sections; the document-level
            // template, code and title live on each nested section instead.
            chiefcomlainSection.section = new Cda.POCD_MT000040Section
            {
                component = cc
            };

            return chiefcomlainSection;
        }

        /// <summary>
        /// Function to get the data from the chief complaint datatable to relevant Chief complaint node
        /// </summary>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getChiefCompliantsNull()
        {
            // Returns a chief complaint section with the same template, code and title as the
            // filled sub-sections. It adds nullFlavor "NI" and a single paragraph reading "No
            // Information" in place of any entries, and it takes no input and reads nothing from
            // Client.
            Cda.POCD_MT000040Component3 chiefcomlainSection = new Cda.POCD_MT000040Component3
            {
                section = new Cda.POCD_MT000040Section
                {
                    templateId = new Cda.II[1] { new Cda.II
                        {
                            root = "1.3.6.1.4.1.19376.1.5.3.1.1.13.2.1" //IHE Chief Complaint template 
                        } },
                    code = new Cda.CE
                    {
                        code = "10154-3",
                        codeSystem = "2.16.840.1.113883.6.1",
                        codeSystemName = "LOINC",
                        displayName = "Chief Complaint"
                    },
                    title = new Cda.ST
                    {
                        Text = new string[1] { "Chief Complaint" }
                    },
                    nullFlavor = "NI",
                    text = new Cda.StrucDocText
                    {
                        Items = new object[] { new Cda.StrucDocParagraph { Text = new string[1] { "No Information" } } }
                    }
                }
            };

            // A new object graph is built on every call, so callers can attach or change it
            // without affecting other documents.
            return chiefcomlainSection;
        }

        /// <summary>
        /// Function to get the data from the Social history datatable to relevant Social history history node
        /// </summary>
        /// <param name="cda"></param>
        /// <param name="drSocialHistory"></param>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getSocialHistory(ref Cda.POCD_MT000040ClinicalDocument cda, DataRow[] drSocialHistory)
        {
            // Builds the social history section: one smoking status observation per input row plus
            // a three-column narrative table. The same cursor indexes comp, tr and the getBody
            // call, so entry n and table row n always describe the same record.
            int cursor = 0;
            Cda.POCD_MT000040Component3 socialHistorySection = new Cda.POCD_MT000040Component3();
            // Both arrays are sized from the input row count, so each row produces exactly one
            // entry and one table row. Empty input gives a section with no entries and a
            // header-only table.
            Cda.POCD_MT000040Entry[] comp = new Cda.POCD_MT000040Entry[drSocialHistory.Count()];
            // The header is passed as one pipe-separated string, and its three columns must match
            // the three values formatted into each body row below.
            Cda.StrucDocTr[] th = getHead("Social History Element - SNOMED Code (if Available)|Description|Effective Dates");
            Cda.StrucDocTr[] tr = new Cda.StrucDocTr[drSocialHistory.Count()];
            // One class name per table column, in column order; only the first column is given a
            // name here.
            String[] classNames = new string[3] { "soc", "", "" };

            // Rows are processed in input order, and that order is carried into both the entries
            // and the table.
            foreach (DataRow dr in drSocialHistory)
            {

                //getting values from the sub database
                int smokingId = 0;
                // These stay empty when a lookup fails, so the entry and table row are still
                // written, with blank code, description and date.
                string smokingSnomekID = "";
                string smokingDescription = "";
                string effectiveDateStr = "";
                string onlyDate = "";

                // The input row only provides the key; entry date and smoking status id come from
                // the record fetched here.
                var drSocialHistoryRow = Client.ClinicalSocialHistory.GetById(Convert.ToInt32(dr["id"])); ;

                if (drSocialHistoryRow != null)
                {
                    // The same entry date is formatted twice: as the compact eight-digit form
                    // required for the CDA timestamp, and as a dashed date for the human-readable
                    // table.
                    effectiveDateStr = Convert.ToDateTime(drSocialHistoryRow["entrydate"]).ToString("yyyyMMdd");
                    onlyDate = Convert.ToDateTime(drSocialHistoryRow["entrydate"]).ToString("yyyy-MM-dd");
                    // If the record is missing, smokingId stays 0 and the status lookup below is
                    // still made with 0.
                    smokingId = Convert.ToInt32(drSocialHistoryRow["smokingstatusid"]);
                }


                // Resolves the status id into a SNOMED code and a label. Both feed the coded value
                // and the narrative cell, so a missing status leaves both empty.
                var drSmokingStatus = Client.SmokingStatus.GetById(smokingId);
                if (drSmokingStatus != null)
                {
                    smokingSnomekID = Convert.ToString(drSmokingStatus["snomed"]);
                    smokingDescription = Convert.ToString(drSmokingStatus["label"]);
                }

                // Columns are joined with "|" in the same order as the header: code, label, dashed
                // date. A value containing "|" would therefore shift the cells.
                tr[cursor] = getBody(string.Format("{0}|{1}|{2}", smokingSnomekID, smokingDescription, onlyDate), classNames, cursor);

                // Each entry holds a single observation whose value is the status code and label
                // resolved above.
                comp[cursor] = new Cda.POCD_MT000040Entry
                {
                    typeCode = Cda.x_ActRelationshipEntry.DRIV,
                    Item = new Cda.POCD_MT000040Observation
                    {
                        classCode = "OBS",
                        moodCode = Cda.x_ActMoodDocumentObservation.EVN,

                        templateId = new Cda.II[1] { new Cda.II
                        {
                            // This template root is the one distinguishing the smoking
                            // observation; the surrounding code and status are fixed values.
                            root = "2.16.840.1.113883.10.20.22.4.78"
                        } },
                        code = new Cda.CD
                        {
                            code = "ASSERTION",
                            codeSystem = "2.16.840.1.113883.5.4",
                            codeSystemName = "ACTCODE"
                        },
                        statusCode = new Cda.CS
                        {
                            code = "completed"
                        },
                        effectiveTime = new Cda.IVL_TS
                        {
                            Items = new Cda.QTY[1] { new Cda.IVXB_TS
                            {
                                // Only a low bound is written, with the eight-digit date; when the
                                // record was not found, this is an empty string.
                                value = effectiveDateStr
                            } },
                            ItemsElementName = new Cda.ItemsChoiceType2[1]
                        {
                            Cda.ItemsChoiceType2.low
                        }
                        },
                        value = new Cda.ANY[1] { new Cda.CD {
                            // The same code and label shown in the first two table cells, so the
                            // coded and narrative forms carry the same values.
                            code = smokingSnomekID,
                            displayName = smokingDescription,
                            codeSystem="2.16.840.1.113883.6.96"
                        } }
                    }
                };
                // Advances the shared index after both the table row and the entry are stored.
                cursor++;
            }

            // The section header is written after the loop, and the table is assembled from the
            // header row plus all collected body rows.
            socialHistorySection.section = new Cda.POCD_MT000040Section
            {
                templateId = new Cda.II[1] { new Cda.II
                        {
                             // The same template root and LOINC code are repeated in
                             // getSocialHistoryNull; keep them in step when changing either.
                             root = "2.16.840.1.113883.10.20.22.2.17"
                        } },
                code = new Cda.CE
                {
                    code = "29762-2",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Social History"
                },
                title = new Cda.ST
                {
                    Text = new string[1] { "Social History" }
                },
                entry = comp,
                text = getTable(th, tr)
            };
            // The returned component is fully built; nothing is written into the cda argument.
            return socialHistorySection;
        }

        /// <summary>
        /// Function to get the data from the Social history datatable to relevant Social history history node
        /// </summary>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getSocialHistoryNull()
        {
            // Returns a social history section with the header used by getSocialHistory but no
            // entries or table. nullFlavor "NI" and a "No Information" paragraph mark the absence
            // of data.
            Cda.POCD_MT000040Component3 socialHistorySection = new Cda.POCD_MT000040Component3
            {
                section = new Cda.POCD_MT000040Section
                {
                    templateId = new Cda.II[1]
                        {
                            new Cda.II
                            {
                                // Must match the template root of the filled section, so that
                                // either form stands in the same slot.
                                root = "2.16.840.1.113883.10.20.22.2.17"
                            }
                        },
                    code = new Cda.CE
                    {
                        code = "29762-2",
                        codeSystem = "2.16.840.1.113883.6.1",
                        codeSystemName = "LOINC",
                        displayName = "Social History"
                    },
                    title = new Cda.ST
                    {
                        Text = new string[1] { "Social History" }
                    },
                    nullFlavor = "NI",
                    text = new Cda.StrucDocText
                    {
                        Items = new object[] { new Cda.StrucDocParagraph
                        {
                            Text = new string[1] { "No Information" }
                        } }
                    }
                }
            };
            // No input and no Client lookups; the result is the same on every call.
            return socialHistorySection;
        }

        /// <summary>
        /// Function to get the data from the Allergies datatable to relevant Allergies node
        /// </summary>
        /// <param name="cda"></param>
        /// <param name="drAllergies"></param>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getAllergies(ref Cda.POCD_MT000040ClinicalDocument cda, DataRow[] drAllergies)
        {
            // Builds the allergy section: for each row, an act wrapping an allergy observation
            // with a substance participant, a reaction observation and a nested severity
            // observation, plus a four-column table row. The cursor ties each table row to the
            // "#reaction" and "#severity" references written into that row's entry.
            int cursor = 0;
            Cda.POCD_MT000040Component3 allergiesSection = new Cda.POCD_MT000040Component3();
            // Pre-sized to the input row count; every slot is written by the loop, so entry order
            // follows the input rows.
            Cda.POCD_MT000040Entry[] comp = new Cda.POCD_MT000040Entry[drAllergies.Count()];
            // Four pipe-separated columns; each body row below must format values in this order:
            // substance, reaction, severity, status.
            Cda.StrucDocTr[] th = getHead("Substance|Reaction|severity|Status");
            Cda.StrucDocTr[] tr = new Cda.StrucDocTr[drAllergies.Count()];
            // One class name per column, passed to getBody together with the row index. The names
            // "reaction" and "severity" match the prefixes of the text references built in the
            // entry.
            String[] classNames = new string[4] { "product", "reaction", "severity", "" };

            // Each input row supplies only the id; all allergy details come from the record
            // fetched next.
            foreach (DataRow dr in drAllergies)
            {

                //getting values from the sub database

                var drAllergy = Client.ClinicalAllergies.GetById(Convert.ToInt32(dr["id"]));

                // Filled by the Active branch below, except the two code fields, which are filled
                // by the Client lookups after it.
                string drAllergystatus = null;
                string drAllergyDate = null;
                string drAllergyReactionSnomedCt = null;
                string drAllergyDrugCode = null;
                // This one-element array is shared by the act's and the allergy observation's
                // effectiveTime. Setting it once here decides whether both dates are written as a
                // low or a high bound.
                Cda.ItemsChoiceType2[] effectiveChoice = new Cda.ItemsChoiceType2[1];

                // Used as the plain value of effectiveTime on the act and on the reaction
                // observation. The same eight-digit date is also produced for drAllergyDate in
                // both branches below.
                string dEntryDate = Convert.ToDateTime(drAllergy["EntryDate"]).ToString("yyyyMMdd");
                // These three strings appear both in the table cells and as display names in the
                // coded entry; reaction and product are also used as keys for code lookups.
                string drAllergyReaction = drAllergy["reaction"].ToString();
                string drProduct = drAllergy["Allergy"].ToString();
                string drSeverity = drAllergy["Severity"].ToString();
                // Second-and-fraction timestamp of the entry date, formatted
                // "yyyyMMddHHmmss.ffff". It is used as the high bound of the reaction
                // observation's effectiveTime, whose low bound is the eight-digit date.
                string drAllergyID = Convert.ToDateTime(drAllergy["EntryDate"]).ToString("yyyyMMddHHmmss.ffff");



                // An Active value of 1 marks the allergy as ongoing: status "active" and the entry
                // date as the start (low) of the interval. Any other value gives status
                // "completed" with the entry date as the end (high). A DBNull value throws here.
                if (Convert.ToInt32(drAllergy["Active"]) == 1)
                {
                    drAllergystatus = "active";
                    drAllergyDate = Convert.ToDateTime(drAllergy["EntryDate"]).ToString("yyyyMMdd");
                    // Because effectiveChoice is shared, this single assignment also sets the
                    // element name used by the nested allergy observation.
                    effectiveChoice[0] = Cda.ItemsChoiceType2.low;
                }
                else
                {
                    drAllergystatus = "completed";
                    drAllergyDate = Convert.ToDateTime(drAllergy["EntryDate"]).ToString("yyyyMMdd");
                    // The date is the same in both branches; only the status and the bound type
                    // change.
                    effectiveChoice[0] = Cda.ItemsChoiceType2.high;

                }

                // Maps the reaction text to a SNOMED code by its description. The code is placed
                // on the reaction observation value, with the free text kept as its display name.
                drAllergyReactionSnomedCt = Client.AllergyReactions.GetSnomedByDescription(drAllergyReaction);
                // Maps the product name to a concept code. It is written into the RxNorm-labelled
                // code of the substance participant, with the name as display text.
                drAllergyDrugCode = Client.ListMedicationDrugClass.GetConceptCodeByConceptName(drProduct);

                // Table row n is built with the same cursor n that forms the "#reaction" and
                // "#severity" references below. For the first row, those references read
                // "#reaction0" and "#severity0".
                tr[cursor] = getBody(string.Format("{0}|{1}|{2}|{3}", drProduct, drAllergyReaction, drSeverity, drAllergystatus), classNames, cursor);

                // Nesting from the outside in: act, then allergy observation (SUBJ, inverted),
                // then reaction observation (MFST, inverted), then severity observation (SUBJ,
                // inverted).
                comp[cursor] = new Cda.POCD_MT000040Entry
                {
                    typeCode = Cda.x_ActRelationshipEntry.DRIV,
                    Item = new Cda.POCD_MT000040Act
                    {
                        classCode = Cda.x_ActClassDocumentEntryAct.ACT,
                        moodCode = Cda.x_DocumentActMood.EVN,
                        templateId = new Cda.II[1] { new Cda.II
                        {
                            // The outer act also repeats the section's LOINC code and takes its
                            // status from the Active branch.
                            root = "2.16.840.1.113883.10.20.22.4.30"
                        } },
                        id = new Cda.II[1]
                        {
                            new Cda.II
                            {
                                // This id root is a fixed literal, so every allergy act in every
                                // document carries the same id.
                                root = "36e3e930-7b14-11db-9fe6-0800200c9a66"
                            }
                        },
                        code = new Cda.CD
                        {
                            code = "48765-2",
                            codeSystem = "2.16.840.1.113883.6.1",
                            codeSystemName = "LOINC",
                            displayName = "Allergies and Adverse Reactions"
                        },
                        statusCode = new Cda.CS
                        {
                            code = drAllergystatus
                        },
                        effectiveTime = new Cda.IVL_TS
                        {
                            value = dEntryDate,
                            Items = new Cda.QTY[1] { new Cda.IVXB_TS
                            {
                                // For an active allergy, this value is written as a low bound;
                                // otherwise it is a high bound, following effectiveChoice.
                                value = drAllergyDate
                            } },
                            ItemsElementName = effectiveChoice
                        },
                        entryRelationship = new Cda.POCD_MT000040EntryRelationship[1]
                        {
                            new Cda.POCD_MT000040EntryRelationship
                            {
                                // SUBJ with inversionInd set makes the allergy observation the
                                // subject of the act that contains it.
                                typeCode = Cda.x_ActRelationshipEntryRelationship.SUBJ,
                                inversionIndSpecified = true,
                                inversionInd = true,
                                Item = new Cda.POCD_MT000040Observation
                                {
                                    classCode = "OBS",
                                    moodCode = Cda.x_ActMoodDocumentObservation.EVN,
                                    templateId = new Cda.II[1]
                                    {
                                        new Cda.II
                                        {
                                            // The allergy observation is built the same way for
                                            // every row; only its effective date, participant code
                                            // and nested reaction differ.
                                            root = "2.16.840.1.113883.10.20.22.4.7"
                                        }
                                    },
                                    id = new Cda.II[1]
                                    {
                                        new Cda.II
                                        {
                                            // Fixed literal id, identical across rows, like the
                                            // other ids in this entry.
                                            root = "4adc1020-7b14-11db-9fel-0800200c9a66"
                                        }
                                    },
                                    code = new Cda.CD
                                    {
                                        code = "ASSERTION",
                                        codeSystem = "2.16.840.1.113883.5.4"
                                    },
                                    statusCode = new Cda.CS
                                    {
                                        code = "completed"
                                    },
                                    effectiveTime = new Cda.IVL_TS
                                    {
                                        Items = new Cda.QTY[1] { new Cda.IVXB_TS
                                    {
                                        // The same date and the same shared bound choice as the
                                        // outer act, so the two intervals always agree.
                                        value = drAllergyDate
                                    } },
                                        ItemsElementName = effectiveChoice
                                    },
                                    value = new Cda.ANY[1] { new Cda.CD
                                    {
                                        // The observation value is a constant SNOMED concept, the
                                        // same for every allergy. The specific substance is
                                        // carried by the participant below instead.
                                        code = "419511003",
                                        displayName = "Propensity to adverse reactions to drug",
                                        codeSystemName = "SNOMED CT",
                                        codeSystem = "2.16.840.1.113883.6.96"
                                    } },
                                    participant = new Cda.POCD_MT000040Participant2[1]
                                    {
                                        new Cda.POCD_MT000040Participant2
                                        {
                                            // The substance participant carries the product code
                                            // from the concept lookup and the product name. Its
                                            // originalText points at the reaction reference for
                                            // this row, not at a product reference.
                                            typeCode = "CSM",
                                            participantRole = new Cda.POCD_MT000040ParticipantRole
                                            {
                                                classCode = "MANU",
                                                Item = new Cda.POCD_MT000040PlayingEntity
                                                {
                                                    classCode = "MMAT",
                                                    code = new Cda.CE
                                                    {
                                                        code = drAllergyDrugCode,
                                                        displayName = drProduct,
                                                        codeSystem = "2.16.840.1.113883.6.88",
                                                        codeSystemName = "RxNorm",
                                                        originalText = new Cda.ED
                                                        {
                                                            reference = new Cda.TEL { value = "#reaction"+cursor }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    },
                                    entryRelationship = new Cda.POCD_MT000040EntryRelationship[1]
                                    {
                                        new Cda.POCD_MT000040EntryRelationship
                                        {
                                            // MFST with inversionInd set attaches the reaction as
                                            // a manifestation of the allergy observation.
                                            typeCode = Cda.x_ActRelationshipEntryRelationship.MFST,
                                            inversionIndSpecified = true,
                                            inversionInd = true,
                                            Item = new Cda.POCD_MT000040Observation
                                            {
                                                classCode = "OBS",
                                                moodCode = Cda.x_ActMoodDocumentObservation.EVN,
                                                templateId = new Cda.II[1]
                                                {
                                                    new Cda.II
                                                    {
                                                        // The reaction observation's code is marked
                                                        // nullFlavor "NA"; its meaning comes from the SNOMED
                                                        // value and the text reference.
                                                        root = "2.16.840.1.113883.10.20.22.4.9"
                                                    }
                                                },
                                                id = new Cda.II[1]
                                                {
                                                    new Cda.II
                                                    {
                                                        // Fixed literal id; it differs from the allergy
                                                        // observation's id only in its last characters.
                                                        root = "4adc1020-7b14-11db-9fel-0800200c9a64"
                                                    }
                                                },
                                                code = new Cda.CD
                                                {
                                                    nullFlavor = "NA"
                                                },
                                                statusCode = new Cda.CS
                                                {
                                                    code = "completed"
                                                },
                                                value = new Cda.ANY[1] { new Cda.CD
                                                {
                                                    // This can be whatever GetSnomedByDescription
                                                    // returns for text it cannot match, while
                                                    // displayName still carries the original reaction
                                                    // text.
                                                    code = drAllergyReactionSnomedCt,
                                                    displayName = drAllergyReaction,
                                                    codeSystem="2.16.840.1.113883.6.96"
                                                } },
                                                text = new Cda.ED
                                                {
                                                    reference = new Cda.TEL { value = "#reaction"+cursor }
                                                },
                                                effectiveTime = new Cda.IVL_TS
                                                {
                                                    value = dEntryDate,
                                                    Items = new Cda.QTY[2] { new Cda.IVXB_TS
                                                {
                                                    // Unlike the outer intervals, this one always has
                                                    // both bounds: the eight-digit date as low and the
                                                    // full time stamp as high. For an entry at
                                                    // 14:05:09.1234, the high bound is the same eight
                                                    // digits followed by "140509.1234".
                                                    value = drAllergyDate
                                                },
                                                new Cda.IVXB_TS
                                                    {
                                                        value = drAllergyID
                                                    }},
                                                    ItemsElementName = new Cda.ItemsChoiceType2[2]
                                                    {
                                                        Cda.ItemsChoiceType2.low,
                                                        Cda.ItemsChoiceType2.high
                                                    }
                                                },
                                                entryRelationship = new Cda.POCD_MT000040EntryRelationship[1]
                                                {
                                                    new Cda.POCD_MT000040EntryRelationship
                                                    {
                                                        // The severity observation is nested as the subject
                                                        // of the reaction observation, so each reaction
                                                        // carries its own severity.
                                                        typeCode = Cda.x_ActRelationshipEntryRelationship.SUBJ,
                                                        inversionIndSpecified = true,
                                                        inversionInd = true,
                                                        Item = new Cda.POCD_MT000040Observation
                                                        {
                                                            classCode = "OBS",
                                                            moodCode = Cda.x_ActMoodDocumentObservation.EVN,
                                                            templateId = new Cda.II[1]
                                                            {
                                                                new Cda.II
                                                                {
                                                                    // The code and the coded value here are fixed for
                                                                    // every row; only displayName, taken from the
                                                                    // Severity column, and the "#severity" reference
                                                                    // vary.
                                                                    root = "2.16.840.1.113883.10.20.22.4.8"
                                                                }
                                                            },
                                                            code = new Cda.CD
                                                            {
                                                                code = "SEV",
                                                                displayName = "Severity Observation",
                                                                codeSystem = "2.16.840.1.113883.5.4",
                                                                codeSystemName = "ActCode"
                                                            },
                                                            text = new Cda.ED
                                                            {
                                                                reference = new Cda.TEL { value = "#severity"+cursor }
                                                            },
                                                            statusCode = new Cda.CS
                                                            {
                                                                code = "completed"
                                                            },
                                                            value = new Cda.ANY[1] { new Cda.CD
                                                            {
                                                                // The value code is a constant, so rows with
                                                                // different severity text share one code and differ
                                                                // only in displayName.
                                                                code = "371924009",
                                                                displayName = drSeverity,
                                                                codeSystem = "2.16.840.1.113883.6.96",
                                                                codeSystemName = "SNOMED CT"
                                                            } },
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
                // Advances the index shared by tr, comp and the reference suffixes; moving it
                // earlier would make the references point at the next row.
                cursor++;
            }

            // The section is assembled after the loop from the collected entries and the narrative
            // table built from th and tr.
            allergiesSection.section = new Cda.POCD_MT000040Section
            {
                templateId = new Cda.II[1] { new Cda.II
                        {
                             // The same template root and LOINC code are used in getAllergiesNull;
                             // change both together.
                             root = "2.16.840.1.113883.10.20.22.2.6.1"
                        } },
                code = new Cda.CE
                {
                    code = "48765-2",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "Allergies and Adverse Reactions"
                },
                title = new Cda.ST
                {
                    Text = new string[1] { "Allergies" }
                },
                entry = comp,
                text= getTable(th, tr)
            };
            // The cda argument is neither read nor written; all output is in the returned
            // component.
            return allergiesSection;
        }

        /// <summary>
        /// Function to get the data from the Allergies datatable to relevant Allergies node
        /// </summary>
        /// <returns></returns>
        private Cda.POCD_MT000040Component3 getAllergiesNull()
        {
            // Returns the allergy section header used by getAllergies, with no entries or table.
            // nullFlavor "NI" and a "No Information" paragraph mark the missing data instead.
            Cda.POCD_MT000040Component3 allergiesSection = new Cda.POCD_MT000040Component3
            {
                section = new Cda.POCD_MT000040Section
                {
                    templateId = new Cda.II[1] { new Cda.II
                        {
                             // Kept identical to the filled section's root, so the empty form fits
                             // wherever the filled one would.
                             root = "2.16.840.1.113883.10.20.22.2.6.1"
                        } },
                    code = new Cda.CE
                    {
                        code = "48765-2",
                        codeSystem = "2.16.840.1.113883.6.1",
                        codeSystemName = "LOINC",
                        displayName = "Allergies and Adverse Reactions"
                    },
                    title = new Cda.ST
                    {
                        Text = new string[1] { "Allergies" }
                    },
                    nullFlavor = "NI",
                    text = new Cda.StrucDocText
                    {
                        Items = new object[] { new Cda.StrucDocParagraph
                        {
                            // The only narrative content; there are no entry elements alongside
                            // it.
                            Text = new string[1] { "No Information" }
                        } }
                    }
                }
            };
            // A fresh instance is built per call and depends on no stored data.
            return allergiesSection;
        }

    }
}
