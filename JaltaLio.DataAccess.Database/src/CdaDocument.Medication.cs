/*
 * Builds the Medications section of a CDA clinical document from medication data rows. It produces
 * both coded substance-administration entries and a four-column table (Medication, Start Date, End
 * Date, Fill Instructions). For each incoming row, the full medication record is fetched again by
 * id through Client.ClinicalMedications, and its name, instructions, entry date, RxNorm code and
 * Active flag drive one entry and one table row. getMedications handles a single list,
 * getMedications2 joins an ordinary list and an active list by calling getMedicationsEntries for
 * each, and getMedications2Null yields a section marked "No Information". The shared
 * _nCountMedication field numbers the "#Med" references and is advanced once per row, so its value
 * before each call decides where the numbering starts.
 */
using JaltaLio.Cda;
using JaltaLio.Tracing;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument, IDataAccessObject
    {
        /// <summary>
        /// Builds a complete medication section from one array of rows. Entries and table rows
        /// share the local index i, while the entry text reference "#Med" continues from the
        /// current _nCountMedication, which this method does not reset.
        /// </summary>
        private POCD_MT000040Component3 getMedications(ref POCD_MT000040ClinicalDocument cda, DataRow[] drMedications)
        {
            int i = 0;

            POCD_MT000040Component3 rt = new POCD_MT000040Component3();
            // entries and body are sized to the row count, so the loop fills every slot. An empty
            // input array gives a section whose entry and table-body arrays are both empty.
            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[drMedications.Count<DataRow>()];

            // The header is one pipe-separated string whose four columns match the four values
            // joined for each row below.
            StrucDocTr[] head = getHead("Medication|Start Date|End Date|Fill Instructions");
            StrucDocTr[] body = new StrucDocTr[drMedications.Count<DataRow>()];

            // One value per column, passed to getBody with every row; only the first column gets
            // "Med".
            string[] cs = new string[4] { "Med", "", "", "" };

            foreach (DataRow drMedication in drMedications)
            {
                // Values start as null so that an id with no matching record still produces a row
                // and an entry. string.Format prints null as empty, so such a row becomes "|||"
                // and the entry has no dates.
                string sName = null;
                string sInstructions = null;
                string sStartDate = null;
                string sEndDate = null;
                string sStartDate2 = null;
                string sEndDate2 = null;
                string sRxNormCode = null;
                // eff becomes the high bound of the effective-time interval. It is set only when a
                // record is found; otherwise it has neither a value nor a nullFlavor.
                IVXB_TS eff = new IVXB_TS();

                // The input row supplies only the id, and every displayed field comes from this
                // lookup. Convert.ToInt32 throws if "id" is DBNull or not numeric.
                DataRow Medication = Client.ClinicalMedications.GetById(Convert.ToInt32(drMedication["id"]));
                if (Medication != null)
                {
                    sName = Convert.ToString(Medication["medName"]);
                    sInstructions = Convert.ToString(Medication["instructions"]);
                    // The same date is formatted twice: yyyyMMdd for the coded timestamp and
                    // yyyy-MM-dd for the readable table cell. Convert.ToDateTime throws if
                    // entrydate is DBNull.
                    sStartDate = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyyMMdd");
                    sStartDate2 = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyy-MM-dd");
                    sRxNormCode = Convert.ToString(Medication["RxNormCode"]);
                    int medicationid = Convert.ToInt32(Medication["medicationid"]);
                    // When Active is false, the high bound takes a value from the same entrydate
                    // column as the start, and the End Date cell is filled. When Active is true,
                    // the high bound carries nullFlavor "NA" and the End Date cell stays empty.
                    if (Convert.ToBoolean(Medication["Active"]) == false)
                    {
                        sEndDate = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyyMMdd");
                        sEndDate2 = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyy-MM-dd");
                        eff.value = sEndDate;
                    }
                    else
                    {
                        eff.nullFlavor = "NA";
                    }
                }

                // The row string has exactly four pipe-separated fields in header order.
                // _nCountMedication is passed alongside it; this is the same counter value used
                // for this entry's "#Med" text reference.
                body[i] = getBody(string.Format("{0}|{1}|{2}|{3}", sName, sStartDate2, sEndDate2, sInstructions), cs, _nCountMedication);

                // Each entry wraps a substance administration with intent mood and status
                // "completed". Most coded attributes are present but carry nullFlavor "NI", so
                // only the text, effective time and consumable are filled from the record.
                entries[i] = new POCD_MT000040Entry()
                {
                    typeCode = x_ActRelationshipEntry.DRIV,

                    Item = new POCD_MT000040SubstanceAdministration()
                    {
                        classCode = "SBADM",
                        moodCode = x_DocumentSubstanceMood.INT,
                        templateId = new II[]
                        {
                            new II
                            {
                                root = "2.16.840.1.113883.10.20.22.4.16"
                            }
                        },
                        code = new CD()
                        {
                            nullFlavor = "NI",
                        },
                        routeCode = new CE()
                        {
                            nullFlavor = "NI",
                        },
                        approachSiteCode = new CD[]
                        {
                            new CD()
                            {
                                nullFlavor = "NI",
                            }
                        },
                        rateQuantity = new IVL_PQ()
                        {
                            nullFlavor = "NI",
                        },
                        maxDoseQuantity = new RTO_PQ_PQ()
                        {
                            nullFlavor = "NI",

                            numerator = new PQ()
                            {
                                nullFlavor = "NI"
                            },
                            denominator = new PQ()
                            {
                                nullFlavor = "NI"
                            },
                        },
                        administrationUnitCode = new CE()
                        {
                            nullFlavor = "NI"
                        },
                        repeatNumber = new IVL_INT()
                        {
                            nullFlavor = "NI",
                        },
                        id = new II[]
                         {
                            new II
                            {
                                // The same literal id root is written into every entry this method
                                // creates.
                                root = "cbdb33f0-6cde-11db-9fel-0800200c9a66"
                            }
                        },
                        text = new ED()
                        {
                            reference = new TEL()
                            {
                                value = "#Med" + _nCountMedication.ToString()
                            },

                            Text = new string[] { sName + " " + sInstructions },
                        },
                        statusCode = new CS() { code = "completed" },

                        doseQuantity = new IVL_PQ()
                        {
                            nullFlavor = "NA",
                        },

                        effectiveTime = new SXCM_TS[]
                         {
                            new PIVL_TS()
                            {
                                // The first effectiveTime element is a periodic timestamp with a
                                // fixed 6 h period for every medication, not read from the record.
                                // The second element is the low/high interval built from
                                // sStartDate and eff.
                                @operator = SetOperator.A,
                                institutionSpecified1 = true,

                                period =new PQ()
                                {
                                    value = "6",
                                    unit = "h",
                                }
                            },
                            new IVL_TS()
                            {
                                Items = new QTY[] { new IVXB_TS() { value = sStartDate }, eff },
                                ItemsElementName = new ItemsChoiceType2[] { ItemsChoiceType2.low, ItemsChoiceType2.high },
                            },
                        },

                        consumable = new POCD_MT000040Consumable
                        {
                            typeCode = null,

                            manufacturedProduct = new POCD_MT000040ManufacturedProduct
                            {
                                classCode = RoleClassManufacturedProduct.MANU,
                                classCodeSpecified = true,
                                templateId = new II[]
                                {
                                    new II
                                    {
                                        // The consumable's material code pairs the record's RxNorm
                                        // code and name with the code system root given beside it.
                                        root = "2.16.840.1.113883.10.20.22.4.23"
                                    }
                                },
                                id = new II[]
                                {
                                    new II
                                    {
                                        root = "2a620155-9d11-439e-92b3-5d9815ff4ee8"
                                    }
                                },

                                Item = new POCD_MT000040Material
                                {
                                    classCode = "MMAT",

                                    code = new CE
                                    {
                                        code = sRxNormCode,
                                        codeSystem = "2.16.840.1.113883.6.88",
                                        displayName = sName,

                                        originalText = new ED
                                        {
                                            reference = new TEL
                                            {
                                                value = "#Med" + i.ToString()
                                            },
                                        }
                                    },
                                },
                            },
                        },
                    },
                };

                // i indexes the local arrays from 0. _nCountMedication keeps counting across
                // calls, so a later call continues the "#Med" numbering where this one stopped.
                i++;
                _nCountMedication++;
            }

            // componentMeds refers to the same object as rt, so assigning its section fills the
            // component that is returned.
            POCD_MT000040Component3 componentMeds = rt;
            // entry and text use arrays filled in the same order, so table row k and entry k
            // describe the same medication.
            componentMeds.section = new POCD_MT000040Section
            {
                classCode = null,
                moodCode = null,
                templateId = new II[]
                {
                    new II{ root = "2.16.840.1.113883.10.20.22.2.1.1" }
                },
                code = new CE
                {
                    code = "10160-0",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "History of Medication Use"
                },

                title = new ST
                {
                    Text = new string[] { "Medications" }
                },

                entry = entries,
                text = getTable(head, body),
            };


            return rt;
        }

        /// <summary>
        /// Combines two row lists into one section: ordinary medications first, then active ones,
        /// each included only when its flag is true. _nCountMedication is reset to 0, so "#Med"
        /// numbering runs across both lists in that order. For example, 3 medications and 2 active
        /// ones get #Med0 to #Med2, then #Med3 to #Med4.
        /// </summary>
        private POCD_MT000040Component3 getMedications2(ref POCD_MT000040ClinicalDocument cda, bool bMedications, DataRow[] drMedications, bool bActiveMedicatios, DataRow[] drActiveMedications)
        {
            int i = 0;
            int j = 0;
            // Both arrays must be non-null, because Count throws ArgumentNullException on null.
            // The combined arrays are sized for both lists whatever the flags are, so a skipped
            // list leaves null slots at the end. For example, 3 medications, 2 active and
            // bMedications false gives entries[0..1] filled and entries[2..4] null, and the same
            // for body.
            int nRowCount = drMedications.Count<DataRow>() + drActiveMedications.Count<DataRow>();

            POCD_MT000040Component3 rt = new POCD_MT000040Component3();

            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[nRowCount];
            StrucDocTr[] head = getHead("Medication|Start Date|End Date|Fill Instructions");
            StrucDocTr[] body = new StrucDocTr[nRowCount];

            // Per-list row buffers. getMedicationsEntries fills them through its ref parameter,
            // and this method then copies them into body.
            StrucDocTr[] bodyMedications = new StrucDocTr[drMedications.Count<DataRow>()];
            StrucDocTr[] bodyActiveMedications = new StrucDocTr[drActiveMedications.Count<DataRow>()];

            // The reset makes both calls to getMedicationsEntries share one numbering that starts
            // at 0; getMedications does not reset the counter.
            _nCountMedication = 0;

            if (bMedications == true)
            {
                // getMedicationsEntries returns one entry per input row in row order, so j walks
                // bodyMedications in step with the entries while i counts positions in the
                // combined arrays.
                foreach (POCD_MT000040Entry medication in getMedicationsEntries(drMedications, ref bodyMedications))
                {
                    entries[i] = medication;
                    body[i] = bodyMedications[j];

                    i++;
                    j++;
                }
            }

            if (bActiveMedicatios == true)
            {
                // j restarts for the active list's own buffer, while i continues right after the
                // last ordinary medication.
                j = 0;
                foreach (POCD_MT000040Entry activeMedications in getMedicationsEntries(drActiveMedications, ref bodyActiveMedications))
                {
                    entries[i] = activeMedications;
                    body[i] = bodyActiveMedications[j];

                    i++;
                    j++;
                }
            }

            // Same section header as getMedications; only the way entries and rows are gathered
            // differs.
            POCD_MT000040Component3 componentMeds = rt;
            componentMeds.section = new POCD_MT000040Section
            {
                classCode = null,
                moodCode = null,
                templateId = new II[]
               {
                    new II{ root = "2.16.840.1.113883.10.20.22.2.1.1" }
               },
                code = new CE
                {
                    code = "10160-0",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "History of Medication Use"
                },

                title = new ST
                {
                    Text = new string[] { "Medications" }
                },

                entry = entries,
                text = getTable(head, body),
            };


            return rt;
        }

        /// <summary>
        /// Returns a medications section with nullFlavor "NI" and a single "No Information"
        /// paragraph instead of entries and a table. It keeps the template id, LOINC code and title
        /// of the populated versions and does not touch _nCountMedication.
        /// </summary>
        private POCD_MT000040Component3 getMedications2Null()
        {
            POCD_MT000040Component3 rt = new POCD_MT000040Component3();

            POCD_MT000040Component3 componentMeds = rt;
            componentMeds.section = new POCD_MT000040Section
            {
                classCode = null,
                moodCode = null,
                templateId = new II[]
               {
                    new II{ root = "2.16.840.1.113883.10.20.22.2.1.1" }
               },
                code = new CE
                {
                    code = "10160-0",
                    codeSystem = "2.16.840.1.113883.6.1",
                    codeSystemName = "LOINC",
                    displayName = "History of Medication Use"
                },

                title = new ST
                {
                    Text = new string[] { "Medications" }
                },

                nullFlavor = "NI",
                text = new StrucDocText
                {
                    Items = new object[]
                    {
                        new StrucDocParagraph
                        {
                            Text= new string[] { "No Information" },
                        },
                    }
                }
            };


            return rt;
        }

        /// <summary>
        /// Builds one entry per row and writes the matching table row into the caller's body array
        /// at the same index. body must have at least as many slots as drMedications has rows, or
        /// the assignment throws IndexOutOfRangeException. Each row uses one value of
        /// _nCountMedication for its table row, its text reference and its originalText reference
        /// alike.
        /// </summary>
        private POCD_MT000040Entry[] getMedicationsEntries(DataRow[] drMedications, ref StrucDocTr[] body)
        {
            int i = 0;



            // The returned array holds exactly one entry per row, which getMedications2 relies on
            // when it indexes its row buffers with j.
            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[drMedications.Count<DataRow>()];

            string[] cs = new string[4] { "Med", "", "", "" };

            // Rows are handled in array order, so entries[k] and body[k] always come from
            // drMedications[k].
            foreach (DataRow drMedication in drMedications)
            {
                string sName = null;
                string sInstructions = null;
                string sStartDate = null;
                string sEndDate = null;
                string sStartDate2 = null;
                string sEndDate2 = null;
                string sRxNormCode = null;
                IVXB_TS eff = new IVXB_TS();

                // The input row supplies only the id, and all other values come from this record.
                // Convert.ToInt32 throws if "id" is DBNull or not numeric.
                DataRow Medication = Client.ClinicalMedications.GetById(Convert.ToInt32(drMedication["id"]));
                // With no record, every value stays null: the table row becomes "|||", and eff is
                // left with neither a value nor a nullFlavor.
                if (Medication != null)
                {
                    sName = Convert.ToString(Medication["medName"]);
                    sInstructions = Convert.ToString(Medication["instructions"]);
                    // Pipes inside the instructions become spaces so the joined row string keeps
                    // exactly four pipe-separated fields; for example, "1 tab | daily" becomes "1
                    // tab   daily". Convert.ToString returns an empty string for DBNull, so
                    // Replace runs on a string here.
                    sInstructions = sInstructions.Replace("|", " ");
                    // yyyyMMdd feeds the coded low and high timestamps; yyyy-MM-dd feeds the table
                    // cells. Convert.ToDateTime throws on a DBNull entrydate.
                    sStartDate = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyyMMdd");
                    sStartDate2 = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyy-MM-dd");
                    sRxNormCode = Convert.ToString(Medication["RxNormCode"]);
                    int medicationid = Convert.ToInt32(Medication["medicationid"]);
                    // An inactive medication gets its end date from the same entrydate column as
                    // its start. An active one leaves the End Date cell empty and marks the
                    // interval's high bound "NA".
                    if (Convert.ToBoolean(Medication["Active"]) == false)
                    {
                        sEndDate = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyyMMdd");
                        sEndDate2 = Convert.ToDateTime(Medication["entrydate"]).ToString("yyyy-MM-dd");
                        eff.value = sEndDate;
                    }
                    else
                    {
                        eff.nullFlavor = "NA";
                    }
                }

                // The four fields follow the header order, and the counter passed here is the same
                // number used in both "#Med" references of this entry.
                body[i] = getBody(string.Format("{0}|{1}|{2}|{3}", sName, sStartDate2, sEndDate2, sInstructions), cs, _nCountMedication);

                // Same entry layout as in getMedications: most coded attributes carry nullFlavor
                // "NI", and only the text, effective time and consumable come from the record.
                entries[i] = new POCD_MT000040Entry()
                {
                    typeCode = x_ActRelationshipEntry.DRIV,

                    Item = new POCD_MT000040SubstanceAdministration()
                    {
                        classCode = "SBADM",
                        moodCode = x_DocumentSubstanceMood.INT,
                        templateId = new II[]
                        {
                            new II
                            {
                                root = "2.16.840.1.113883.10.20.22.4.16"
                            }
                        },
                        code = new CD()
                        {
                            nullFlavor = "NI",
                        },
                        routeCode = new CE()
                        {
                            nullFlavor = "NI",
                        },
                        approachSiteCode = new CD[]
                        {
                            new CD()
                            {
                                nullFlavor = "NI",
                            }
                        },
                        rateQuantity = new IVL_PQ()
                        {
                            nullFlavor = "NI",
                        },
                        maxDoseQuantity = new RTO_PQ_PQ()
                        {
                            nullFlavor = "NI",

                            numerator = new PQ()
                            {
                                nullFlavor = "NI"
                            },
                            denominator = new PQ()
                            {
                                nullFlavor = "NI"
                            },
                        },
                        administrationUnitCode = new CE()
                        {
                            nullFlavor = "NI"
                        },
                        repeatNumber = new IVL_INT()
                        {
                            nullFlavor = "NI",
                        },
                        id = new II[]
                         {
                            new II
                            {
                                root = "cbdb33f0-6cde-11db-9fel-0800200c9a66"
                            }
                        },
                        text = new ED()
                        {
                            reference = new TEL()
                            {
                                value = "#Med" + _nCountMedication.ToString()
                            },

                            Text = new string[] { sName + " " + sInstructions },
                        },
                        statusCode = new CS() { code = "completed" },

                        doseQuantity = new IVL_PQ()
                        {
                            nullFlavor = "NA",
                        },

                        effectiveTime = new SXCM_TS[]
                         {
                            new PIVL_TS()
                            {
                                // Fixed periodic timing of 6 h for every entry, followed by the
                                // low/high interval from sStartDate and eff.
                                @operator = SetOperator.A,
                                institutionSpecified1 = true,

                                period =new PQ()
                                {
                                    value = "6",
                                    unit = "h",
                                }
                            },
                            new IVL_TS()
                            {
                                Items = new QTY[] { new IVXB_TS() { value = sStartDate }, eff },
                                ItemsElementName = new ItemsChoiceType2[] { ItemsChoiceType2.low, ItemsChoiceType2.high },
                            },
                        },

                        consumable = new POCD_MT000040Consumable
                        {
                            typeCode = null,

                            manufacturedProduct = new POCD_MT000040ManufacturedProduct
                            {
                                classCode = RoleClassManufacturedProduct.MANU,
                                classCodeSpecified = true,
                                templateId = new II[]
                                {
                                    new II
                                    {
                                        // The material code carries the RxNorm code and name, and
                                        // its originalText points at the same "#Med" number as the
                                        // entry text.
                                        root = "2.16.840.1.113883.10.20.22.4.23"
                                    }
                                },
                                id = new II[]
                                {
                                    new II
                                    {
                                        root = "2a620155-9d11-439e-92b3-5d9815ff4ee8"
                                    }
                                },

                                Item = new POCD_MT000040Material
                                {
                                    classCode = "MMAT",

                                    code = new CE
                                    {
                                        code = sRxNormCode,
                                        codeSystem = "2.16.840.1.113883.6.88",
                                        displayName = sName,

                                        originalText = new ED
                                        {
                                            reference = new TEL
                                            {
                                                value = "#Med" + _nCountMedication.ToString()
                                            },
                                        }
                                    },
                                },
                            },
                        },
                    },
                };

                // i restarts at 0 on each call, while _nCountMedication carries on. A second call
                // from getMedications2 therefore resumes numbering after the first list.
                i++;
                _nCountMedication++;
            }

            // The caller receives the entries here; the matching table rows are already in its
            // body array.
            return entries;
        }
    }
}
