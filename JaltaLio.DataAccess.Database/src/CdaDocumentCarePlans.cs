/*
 * Builds the plan-of-care section of a CDA clinical document, either filled from three lists of
 * data rows or as a "No Information" placeholder. The filled path looks up each care plan, future
 * scheduled test and referral by its "id" column. It then writes one narrative table row and one
 * structured entry per record into a single section. One counter runs across all three loops and
 * keeps entry positions and "#care" text references distinct, while each list's own row array
 * restarts at zero. The helpers getHead, getBody and getTableCarePlanTransitionOfCare shape the
 * narrative table.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using JaltaLio.Cda;
using static System.String;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject,ICdaDocument
    {
        /// <summary>
        /// Returns a new component whose section has the plan-of-care template id and LOINC code,
        /// nullFlavor "NI" and one "No Information" paragraph, with no entries. Its title names
        /// diagnostic tests pending and future appointments, unlike the title of the filled
        /// section.
        /// </summary>
        private POCD_MT000040Component3 getCarePlanNull()
        {
            var component3 = new POCD_MT000040Component3();

            component3.section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II {root = @"2.16.840.1.113883.10.20.22.2.10"}
                },
                code =
                    new CE
                    {
                        code         = "18776-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                        displayName = "Plan of Care"
                    },
                title = new ST
                {
                    Text = new[] {"Care Plan, Diagnostic Tests Pending, Future Appointments, Referrals to Other Providers"}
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

        /// <summary>
        /// Only the "id" column of each input row is read; the full record comes from a Client
        /// lookup. When a lookup returns null, a row and an entry are still written with empty
        /// text, so the entry count always equals the total number of input rows.
        /// </summary>
        private POCD_MT000040Component3 getCarePlanTransitionCare(ref POCD_MT000040ClinicalDocument cda,
                                                                   DataRow[]                         drCarePlan,
                                                                   DataRow[]                         drReferralOtherProviders,
                                                                   DataRow[]                         drFutureScheduledTests)
        {
            // nCount never resets, so it is both the index into entry and the suffix of each
            // "#care" reference. nItem indexes the current list's row array and is reset before
            // each loop.
            var nCount = 0;
            var nItem  = 0;

            //Mapping done according to https://www.hl7.org/ccdasearch/PathwaysToMatch.html?templateId=2.16.840.1.113883.10.20.22.2.10&elementPath=section//CONTENT%5B@root='1.3.6.1.4.1.19376.1.5.3.1.3.33'%5D%7Csection/entry/act/entryRelationship/observation@templateId

            #region SECTION
            var total = drCarePlan.Count() + drReferralOtherProviders.Count() + drFutureScheduledTests.Count();

            var component3 = new POCD_MT000040Component3();

            // Sized to the sum of the three list lengths, and each loop writes entry[nCount] once
            // per row, so every slot is filled. Example: 2 care plans, 1 test and 3 referrals give
            // 6 slots, with care plans at 0–1, the test at 2 and referrals at 3–5.
            var entry = new POCD_MT000040Entry[total];

            #endregion

            #region TABLE

            // One header row with the two cells "Planned Activity" and "Planned Date", split on
            // '|'. Each getBody text below likewise puts '|' between its activity and date parts.
            var strucDocTrHead = getHead("Planned Activity|Planned Date");

            var strucDocTrCarePlans               = new StrucDocTr[drCarePlan.Count()];
            var strucDocTrReferralOtherProviders  = new StrucDocTr[drReferralOtherProviders.Count()];
            var strucDocTrFutureScheduledTests    = new StrucDocTr[drFutureScheduledTests.Count()];

            // Passed with nCount to every getBody call. Its first element matches the "care"
            // prefix that care-plan entries put before nCount in their text reference.
            var idCarePlan = new string[] {"care", ""};

            foreach (var dr in drCarePlan)
            {
                var snomed      = "";
                var goals       = "";
                var instruccion = "";
                var date        = "";

                // Each input row's "id" must convert to an integer. A null result leaves snomed,
                // goals, instruccion and date empty.
                var dr_CarePlan = Client.ClinicalCarePlans.GetById(Convert.ToInt32(dr["id"]));
                if (dr_CarePlan != null)
                {
                    snomed      = Convert.ToString(dr_CarePlan["Snomed"]);
                    goals       = Convert.ToString(dr_CarePlan["Goal"]);
                    instruccion = Convert.ToString(dr_CarePlan["Instruccions"]);
                    // The "date" column must convert to a DateTime for any found plan; it is shown
                    // in yyyy-MM-dd form.
                    date        = Convert.ToDateTime(dr_CarePlan["date"]).ToString("yyyy-MM-dd");
                }

                strucDocTrCarePlans[nItem] =
                    getBody(string.Format("Gloal:{0} [SNOMED CT:{1}] Instructions:{2}|{3}", goals, snomed,
                                          instruccion, date), idCarePlan, nCount);

                // Care-plan entries are intent-mood acts marked DRIV, with status "completed".
                // They are coded with the plan's SNOMED value and the code system this file pairs
                // with SNOMED, and use the goal as display name.
                entry[nCount] = new POCD_MT000040Entry
                {
                    typeCode = x_ActRelationshipEntry.DRIV,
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
                            code         = snomed, codeSystem = "2.16.840.1.113883.6.96",
                            displayName = goals
                        },
                        statusCode = new CS { code = "completed" },
                        text = new ED
                        {
                            reference = new TEL
                            {
                                value = "#care" + nCount
                            }
                        }
                    }
                };

                // Both counters advance together; nCount carries on into the next loop, while
                // nItem is reset.
                nCount += 1;
                nItem  += 1;
            }

            // The test rows start at index 0 of their own array, while nCount goes on from the
            // care-plan count.
            nItem = 0;

            foreach (var dr in drFutureScheduledTests)
            {
                var testName = "";
                var snomed   = "";
                var loinc    = "";
                var cpt      = "";
                var date     = "";
                var dt       = "";
                var code     = "";
                // The LOINC OID is the default code system. It stays, with an empty code, when the
                // lookup fails or no code column is filled.
                var codeSystem = "2.16.840.1.113883.6.1";

                var dr_FutureScheduled_Tests = Client.ClinicalFutureScheduledTests.GetById(Convert.ToInt32(dr["id"]));

                if (dr_FutureScheduled_Tests != null)
                {
                    // The trailing space separates the name from the bracketed codes added below.
                    // For example, name "X", empty SNOMED, LOINC "A1" and CPT "B2" give "X
                    // [LOINC:A1][CPT:B2]" with code "B2".
                    testName = Convert.ToString(dr_FutureScheduled_Tests["TestName"]) + " ";
                    snomed   = Convert.ToString(dr_FutureScheduled_Tests["Snomed"]);
                    loinc    = Convert.ToString(dr_FutureScheduled_Tests["Loinc"]);
                    cpt      = Convert.ToString(dr_FutureScheduled_Tests["Cpt"]);
                    // The same date in two forms: yyyyMMdd for the entry's effectiveTime and
                    // yyyy-MM-dd for the table row.
                    date     = Convert.ToDateTime(dr_FutureScheduled_Tests["Date"]).ToString("yyyyMMdd");
                    dt       = Convert.ToDateTime(dr_FutureScheduled_Tests["Date"]).ToString("yyyy-MM-dd");
                    code     = "";
                    // The code checks SNOMED, then LOINC, then CPT. Every present code is appended
                    // to the display name, but each later one overwrites code. So CPT wins over
                    // LOINC, and LOINC wins over SNOMED. The entry's codeSystem follows the
                    // code that is kept.
                    if (snomed.Length > 0)
                    {
                        testName += string.Format("[SNOMED-CT:{0}]", snomed);
                        code     =  snomed;
                        codeSystem = "2.16.840.1.113883.6.96";
                    }

                    if (loinc.Length > 0)
                    {
                        testName += string.Format("[LOINC:{0}]", loinc);
                        code     =  loinc;
                        codeSystem = "2.16.840.1.113883.6.1";
                    }

                    if (cpt.Length > 0)
                    {
                        testName += string.Format("[CPT:{0}]", cpt);
                        code     =  cpt;
                        codeSystem = "2.16.840.1.113883.6.12";
                    }
                }


                // When the lookup failed, both parts are empty and the row text is just "|".
                strucDocTrFutureScheduledTests[nItem] =
                    getBody(string.Format("{0}|{1}", testName, dt), idCarePlan, nCount);

                // Test entries are acts in ARQRESULT mood with status "New", a fixed id root and
                // an effectiveTime holding one timestamp. Unlike care-plan entries, they set no
                // typeCode and no text reference.
                entry[nCount] = new POCD_MT000040Entry
                {
                    Item = new POCD_MT000040Act
                    {
                        classCode = x_ActClassDocumentEntryAct.ACT,
                        moodCode  = x_DocumentActMood.ARQRESULT,
                        templateId = new[]
                        {
                            new II
                            {
                                root = "2.16.840.1.113883.10.20.22.4.39"
                            }
                        },
                        id = new[]
                        {
                            new II
                            {
                                root = "9a6d1bac-17d3-4195-89a4-1121bc809a5c"
                            }
                        },
                        code = new CD
                        {
                            code         = code, codeSystem = codeSystem,
                            displayName = testName
                        },
                        statusCode = new CS { code = "New" },
                        effectiveTime = new IVL_TS
                        {
                            Items = new QTY[]{new TS
                            {
                                value = date
                            }},
                            ItemsElementName = new ItemsChoiceType2[1]
                        }
                    }
                };

                nCount += 1;
                nItem  += 1;
            }


            // Reset again for the referral rows; nCount now equals the number of care plans plus
            // tests.
            nItem = 0;

            foreach (var dr in drReferralOtherProviders)
            {
                var header = "";
                var date   = "";


                var dr_ReferralOtherProviders = Client.ClinicalReferralsOtherProviders.GetById(Convert.ToInt32(dr["id"]));

                if (dr_ReferralOtherProviders != null)
                {
                    // Joins referred-to, address, city, state, zip, phone and reason in that
                    // order. The same text serves as the table row and as the entry's own text.
                    header = string.Format("Referrals to Other Providers - {0} {1}, {2},{3}, {4} {5} {6}",
                                           Convert.ToString(dr_ReferralOtherProviders["ReferredTo"]),
                                           Convert.ToString(dr_ReferralOtherProviders["Address"]),
                                           Convert.ToString(dr_ReferralOtherProviders["city"]),
                                           Convert.ToString(dr_ReferralOtherProviders["state"]),
                                           Convert.ToString(dr_ReferralOtherProviders["zip"]),
                                           Convert.ToString(dr_ReferralOtherProviders["phone"]),
                                           Convert.ToString(dr_ReferralOtherProviders["reason"])
                                         );


                    date = Convert.ToDateTime(dr_ReferralOtherProviders["Date"]).ToString("yyyy-MM-dd");
                }


                // This format puts spaces around '|', so both split parts keep a space.
                strucDocTrReferralOtherProviders[nItem] = getBody(string.Format("{0} | {1}", header, date), idCarePlan, nCount);

                // Referrals become encounter entries in RQO mood with class "ENC", status "New"
                // and the same fixed id root as test entries. Their narrative is placed directly
                // in the entry text rather than referenced.
                entry[nCount] = new POCD_MT000040Entry
                {
                    Item = new POCD_MT000040Encounter
                    {
                       classCode = "ENC",
                        moodCode   = x_DocumentEncounterMood.RQO,
                        templateId = new[]
                        {
                            new II
                            {
                                root =
                                    "2.16.840.1.113883.10.20.22.4.40"
                            }
                        },
                        id = new[]
                        {
                            new II
                            {
                                root =
                                    "9a6d1bac-17d3-4195-89a4-1121bc809a5c"
                            }
                        },
                        statusCode = new CS { code = "New" },
                        text = new ED { Text = new[] { header } }
                    }
                
                
                };



                nCount += 1;
                nItem  += 1;
            }

            #endregion
            var component3_section = component3;
            // Reuses the plan-of-care template and LOINC code and attaches all entries. The table
            // is built from the header and the row arrays, passed in the order care plans,
            // referrals, tests.
            var section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = @"2.16.840.1.113883.10.20.22.2.10" }
                },
                code =
                    new CE
                    {
                        code         = "18776-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                        displayName = "Plan of Care"
                    },
                title = new ST
                {
                    Text = new[] { "Care Plan, Future Scheduled Tests, Referrals to Other Providers" }
                },
                entry = entry,
                text  = getTableCarePlanTransitionOfCare(strucDocTrHead, strucDocTrCarePlans,
                                                         strucDocTrReferralOtherProviders,
                                                         strucDocTrFutureScheduledTests)
            };

            // component3_section is the same object as component3, so the section set here is what
            // the method returns.
            component3_section.section = section;

            return component3;
        }

        /// <summary>
        /// Returns the same shape as getCarePlanNull: a new component with an "NI" section, one "No
        /// Information" paragraph and no entries.
        /// </summary>
        private POCD_MT000040Component3 getCarePlanTransitionCareNull()
        {
            var component3 = new POCD_MT000040Component3();

            component3.section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = @"2.16.840.1.113883.10.20.22.2.10" }
                },
                code =
                    new CE
                    {
                        code         = "18776-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                        displayName = "Plan of Care"
                    },
                title = new ST
                {
                    Text = new[]
                        {"Care Plan, Diagnostic Tests Pending, Future Appointments, Referrals to Other Providers"}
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
