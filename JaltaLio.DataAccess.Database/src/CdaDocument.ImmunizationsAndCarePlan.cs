/*
 * Builds the two clinical-document sections for immunizations and the plan of care from patient
 * data rows. Each builder walks its input rows, reloads the full record for each one through the
 * Client lookups, and fills two parallel structures: a human-readable table row made by getBody
 * and a coded POCD_MT000040Entry. A shared counter keeps the row index and the entry slot in step.
 * The finished rows go to getTable or getTableCarePlan as the section narrative, and the entries
 * go into the section's entry list. getImmunizationsNull builds the immunization section with no
 * entries, using a "No Information" paragraph and a null flavor instead.
 */
using System;
using System.Linq;
using System.Data;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject, ICdaDocument
    {
        #region HIstory of Immunization [11369-6]

        /// <summary>
        /// Get History of Immunizations (entry)
        /// </summary>
        /// <param name="cda">cda</param>
        /// <param name="drImmunizations">Immunizations</param>
        private POCD_MT000040Component3 getImmunizations(ref POCD_MT000040ClinicalDocument cda, DataRow[] drImmunizations)
        {

            // nCount is the slot for both Entries and tableBody and the suffix of the "#immun"
            // text reference, so all three stay aligned for each input row.
            int nCount = 0;
            POCD_MT000040Component3 mt000040Component3 = new POCD_MT000040Component3();
            // Both arrays are sized to the number of input rows, and every row fills one slot even
            // when its lookups find nothing, so no slot is left null.
            POCD_MT000040Entry[] Entries = new POCD_MT000040Entry[drImmunizations.Count()];

            // The three header columns match the three pipe-separated values passed to getBody
            // below: description, display date and the fixed word "Completed".
            StrucDocTr[] tableHead = getHead("Vaccine|Date|Status");
            StrucDocTr[] tableBody = new StrucDocTr[drImmunizations.Count()];
            // The same rowBody array and the current nCount go to getBody for every row; the
            // entry's "#immun" reference below uses that prefix and index too.
            string[] rowBody = { "immun", "", "" };

            // An empty input array gives a section with empty Entries and tableBody arrays rather
            // than null ones.
            foreach (var item in drImmunizations)
            {
                 int nRouteId = 0, 
                     nVaccineId = 0;

                 string sTime = "", 
                        sTimeSpan = "", 
                        sQty = "",
                        sUnit = "",
                        sCode = "",
                        sDescription = "",
                        sRouteCode = "",
                        sRouteDescription = "",
                        sLotNumber = "";

               // Only the input row's "id" is used; the full record is reloaded with the patient
               // id. A DBNull or non-numeric id makes Convert.ToInt32 throw, which ends the whole
               // section build.
               DataRow drImmunization = Client.ClinicalImmunizations.GetById(Convert.ToInt32(item["id"]), this._nPatientId);

               // When the lookup returns null, every value keeps its empty default and both ids
               // stay 0. The vaccine and route lookups are then skipped, but a table row and an
               // entry are still produced with empty codes.
               if (drImmunization != null)
               {
                   nRouteId = Convert.ToInt32(drImmunization["AdministeredRouteId"]);
                   nVaccineId = Convert.ToInt32(drImmunization["VaccineId"]);
                   // The same start date is formatted twice: yyyyMMdd for the coded effectiveTime
                   // and yyyy-MM-dd for the table. A DBNull start date makes Convert.ToDateTime
                   // throw.
                   sTime = Convert.ToDateTime(drImmunization["VaccineStartDate"]).ToString("yyyyMMdd");
                   sTimeSpan = Convert.ToDateTime(drImmunization["VaccineStartDate"]).ToString("yyyy-MM-dd");
                   sQty = Convert.ToString(drImmunization["AdministeredAmount"]).ToString();
                   sUnit = Convert.ToString(drImmunization["AdministeredUnit"]).ToString();
                   sLotNumber = Convert.ToString(drImmunization["VaccineLotNumber"]);
               }

               // The vaccine lookup supplies the code and description used in the table text, the
               // material code and the original text. A missing vaccine row leaves them empty;
               // Convert.ToString returns an empty string for DBNull columns.
               if (nVaccineId > 0)
               {
                   DataRow drVaccine = Client.Vaccines.GetById(nVaccineId);
                   if (drVaccine != null)
                   {
                       sCode = Convert.ToString(drVaccine["CVXCode"]);
                       sDescription = Convert.ToString(drVaccine["Description"]);
                       string sVaccineName = Convert.ToString(drVaccine["VaccineName"]);
                   }
               }

               // A route id of 0 or a missing route row leaves routeCode with empty code and
               // displayName but still set to the fixed code system.
               if (nRouteId > 0)
               {
                   DataRow drRoute = Client.ListImmRoutes.GetById(nRouteId);
                   if (drRoute != null)
                   {
                       sRouteCode = Convert.ToString(drRoute["Code"]);
                       sRouteDescription = Convert.ToString(drRoute["Description"]);
                   }
               }


               //Body
               tableBody[nCount] = getBody(string.Format("{0}|{1}|{2}", sDescription, sTimeSpan, "Completed"), rowBody, nCount);

               //Entry
                Entries[nCount] = new POCD_MT000040Entry
                 {
                     typeCode = x_ActRelationshipEntry.DRIV,
                     Item = new POCD_MT000040SubstanceAdministration
                                {
                                    classCode = "SBADM",
                                    negationIndSpecified = true,
                                    negationInd = false,
                                    moodCode = x_DocumentSubstanceMood.EVN,

                                    templateId = new II[]{new II{ root="2.16.840.1.113883.10.20.22.4.52"}},
                                    id = new II[] { new II() { root = "e6flba43-c9ed-4b9b-9f12-f435d8ad8f92" } },
                                    text = new ED { reference = new TEL { value = "#immun"+nCount.ToString()} },
                                    statusCode = new CS { code = "completed" },
                                    effectiveTime = new SXCM_TS[] { new SXCM_TS() { value = sTime } },
                                    routeCode = new CE { code =sRouteCode, codeSystem="2.16.840.1.113883.3.26.1.1",
                                        codeSystemName="National Cancer Institute (NCI) Thesaurus",
                                        displayName=sRouteDescription},
                                   
                                    doseQuantity = new IVL_PQ { value = sQty, unit = sUnit },
                                    performer = new POCD_MT000040Performer2[] { 
                                                        new POCD_MT000040Performer2 
                                                            { 
                                                                assignedEntity = new POCD_MT000040AssignedEntity
                                                                { 
                                                                     id = new II[] { new II() { extension = "1234", root ="2.16.840.1.113883.19.5"} },
                                                                     addr = new AD[] { new AD { nullFlavor = "UNK" } },
                                                                     telecom = new TEL[] { new TEL { nullFlavor = "UNK" } },
                                                                     representedOrganization = new POCD_MT000040Organization
                                                                     {
                                                                         id = new II[] { new II() { root = "2.16.840.1.113883.19.5" } },
                                                                         name = new ON[] { new ON { nullFlavor = "UNK" } },
                                                                         addr = new AD[] { new AD { nullFlavor = "UNK" } },
                                                                         telecom = new TEL[] { new TEL { nullFlavor = "UNK" } },
                                                                     },

                                                                }
                                                            }
                                                },

                                    consumable = new POCD_MT000040Consumable
                                    {
                                        manufacturedProduct = new POCD_MT000040ManufacturedProduct
                                        {
                                            classCode = RoleClassManufacturedProduct.MANU,
                                            classCodeSpecified=true,
                                            templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.4.54" } },
                                            Item =  new POCD_MT000040Material {
                                                code=new CE 
                                                {
                                                     code=sCode,
                                                     codeSystem="2.16.840.1.113883.12.292",
                                                     displayName=sDescription,
                                                     codeSystemName="CVX",
                                                     originalText=new ED
                                                                        {
                                                                            Text=new String[]{sDescription},
                                                                            reference= new TEL { value = "#immun"+nCount.ToString()}
                                                                        }
                                                            },
                                                lotNumberText=new ST{Text=new String[]{sLotNumber}}
                                                                },
                                            manufacturerOrganization=new POCD_MT000040Organization
                                            {
                                                 name=new ON[]{new ON{nullFlavor="UNK"}}
                                            }
                                        }
                                    }




                                }
                 };
               // The increment comes after both the body row and the entry are written, so index n
               // in each array refers to the same input row.
               nCount++;
            }
            

            POCD_MT000040Component3 Component3 = mt000040Component3;
            // The section takes the filled Entries and the table made from the header and body
            // rows; both arrays are used at their full input-row length.
            Component3.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.2.1" } },
                code = new CE { code="11369-6", codeSystem="2.16.840.1.113883.6.1", codeSystemName="LOINC", displayName="History of Immunizations" },
                title =new ST{Text=new String[]{"Immunzations"}}, //if adding empty text AC-02-005 error is fired.
                entry = Entries,
                text = getTable(tableHead,tableBody)
            };
            return Component3;

        }

         /// <summary>
        /// Empty History of Immunizations(return Null)
        /// </summary>
        private POCD_MT000040Component3 getImmunizationsNull()
        {
            // Uses the same template id, LOINC code and title as getImmunizations but sets no
            // entry array. The narrative is a single fixed paragraph instead of a table.
            POCD_MT000040Component3 mt000040Component3 = new POCD_MT000040Component3();
            POCD_MT000040Component3 Component3 = mt000040Component3;
            Component3.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II() { root = "2.16.840.1.113883.10.20.22.2.2.1" } },
                code = new CE { code = "11369-6", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC", displayName = "History of Immunizations" },
                title = new ST { Text = new String[] { "Immunzations" } }, //if adding empty text AC-02-005 error is fired.
                nullFlavor="NI",//this avoiods AC-02-004 v
                text = new StrucDocText
                {
                    Items = new StrucDocParagraph[] { new StrucDocParagraph { Text = new String[] { "No Information" } } }
                }
            };
            return Component3;
        }

        #endregion

        #region Plan of Care [18776-5]


        /// <summary>
        /// Get Plan of Care
        /// </summary>
        private POCD_MT000040Component3 getCarePlan(ref POCD_MT000040ClinicalDocument cda, DataRow[] drCarePlan, DataRow[] drDiagTestPending, DataRow[] drFutureAppointments, DataRow[] drReferralOtherProviders, DataRow[] drFutureScheduledTests)
        {
            // nIdx is never reset. It runs across all five loops as the slot in the shared entries
            // array and as the index handed to getBody, so every row in the section has a distinct
            // index.
            int nIdx = 0;
            // nTableBodyIdx is reset to 0 before each group because each group writes to its own
            // body array.
            int nTableBodyIdx = 0;

            // entries is sized to the total of the five inputs. Example: 2 care plans, 1 pending
            // test and 3 scheduled tests give nLen 6 before appointments and referrals are added.
            // nIdx then fills slots 0–1, 2 and 3–5, while nTableBodyIdx runs 0–1, 0 and 0–2.
            int nLen = drCarePlan.Count() + drDiagTestPending.Count() + drFutureAppointments.Count() + drReferralOtherProviders.Count() + drFutureScheduledTests.Count();

            POCD_MT000040Component3 mt000040Component3 = new POCD_MT000040Component3();
            POCD_MT000040Entry[] entries = new POCD_MT000040Entry[nLen];


           //Create Table Content
           StrucDocTr[] tableHead = getHead("Planned Activity|Planned Date");
           // Each group has its own body array sized to its input count. They are passed to
           // getTableCarePlan in the order 1 to 5, which is not the order the loops fill the
           // entries: care plans, pending tests, scheduled tests, appointments, referrals.
           StrucDocTr[] tableBody1 = new StrucDocTr[drCarePlan.Count()];
           StrucDocTr[] tableBody2 = new StrucDocTr[drDiagTestPending.Count()];
           StrucDocTr[] tableBody3 = new StrucDocTr[drFutureAppointments.Count()];
           StrucDocTr[] tableBody4 = new StrucDocTr[drReferralOtherProviders.Count()];
           StrucDocTr[] tableBody5 = new StrucDocTr[drFutureScheduledTests.Count()];

           // All five groups share this rowBody with the "care" prefix. Only the care-plan entries
           // carry a "#care" text reference, and it uses the same nIdx given to getBody.
           string[] rowBody = { "care", "" };
           //patient Active Cares
           foreach (var item in drCarePlan)
           {

               string sSnomed = "", sGoal = "", sInstruction = "", sDate = "";

               // Unlike the immunization lookup, this one passes only the row id and no patient
               // id.
               DataRow drCarePlan_ = Client.ClinicalCarePlans.GetById(Convert.ToInt32(item["id"]));
               if (drCarePlan_ != null)
               {
                   sSnomed = Convert.ToString(drCarePlan_["Snomed"]);
                   sGoal = Convert.ToString(drCarePlan_["Goal"]);
                       sInstruction = Convert.ToString(drCarePlan_["Instruccions"]);
                       // The care-plan date is used only in the table text; the Act entry below
                       // has no effectiveTime. A DBNull date makes Convert.ToDateTime throw.
                       sDate = Convert.ToDateTime(drCarePlan_["date"]).ToString("yyyy-MM-dd");

               }

               //Body
               tableBody1[nTableBodyIdx] = getBody(string.Format("Gloal:{0} [SNOMED CT:{1}] Instructions:{2}|{3}", sGoal, sSnomed, sInstruction, sDate), rowBody, nIdx);


                   //Entry
                   entries[nIdx] = new POCD_MT000040Entry
                   {
                       typeCode = JaltaLio.Cda.x_ActRelationshipEntry.DRIV,
                       Item = new POCD_MT000040Act
                       {
                           classCode = JaltaLio.Cda.x_ActClassDocumentEntryAct.ACT,
                           moodCode = JaltaLio.Cda.x_DocumentActMood.INT,
                           templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.20" } },
                           code = new CE
                           {
                               code = sSnomed,
                               codeSystem = "2.16.840.1.113883.6.96",
                               displayName = sGoal
                           },
                           statusCode = new CS { code = "completed" },
                           text = new ED { reference = new TEL { value = "#care" + nIdx.ToString() } }
                       }
                   };
                   // Both counters advance together for care plans, so here nTableBodyIdx equals
                   // nIdx because this group starts at 0.
                   nIdx++;
                   nTableBodyIdx++;
               }
           

           //patient diagnostic Tests pending
           nTableBodyIdx = 0;
           // Pending tests continue nIdx from where the care-plan loop stopped and write their
           // rows to tableBody2 from index 0.
           foreach (var item in drDiagTestPending)
           {
               string sLoinc = "", sDescription = "", sTime = "", sTimeSpan = "";

               // A null lookup leaves the LOINC code, description and both dates empty, yet the
               // row and the entry are still written.
               DataRow drDiagTestPending_ = Client.ClinicalDiagTestsPending.GetById(Convert.ToInt32(item["id"]));
               if (drDiagTestPending_ != null)
               {
                   sLoinc = Convert.ToString(drDiagTestPending_["Loinc"]);
                   sDescription = Convert.ToString(drDiagTestPending_["Description"]);
                   // yyyyMMdd feeds the entry's effectiveTime value and yyyy-MM-dd feeds the table
                   // text.
                   sTime = Convert.ToDateTime(drDiagTestPending_["date"]).ToString("yyyyMMdd");
                   sTimeSpan = Convert.ToDateTime(drDiagTestPending_["date"]).ToString("yyyy-MM-dd");
               }

               //Body
               tableBody2[nTableBodyIdx] = getBody(string.Format("LOINC :{0} Descriptions:{1}|{2}", sLoinc, sDescription, sTimeSpan), rowBody, nIdx);

               //Entry
               entries[nIdx] = new POCD_MT000040Entry
               {
                   Item = new POCD_MT000040Act
                   {
                       classCode = JaltaLio.Cda.x_ActClassDocumentEntryAct.ACT,
                       moodCode = JaltaLio.Cda.x_DocumentActMood.EVN,
                       templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.39" } },
                       id = new II[] { new II { root = "9a6d1bac-17d3-4195-89a4-1121bc809a5c" } },
                       code = new CD
                       {
                           code = sLoinc,
                           codeSystem = "2.16.840.1.113883.6.1",
                           displayName = sDescription
                       },
                       statusCode = new CS { code = "New" },
                       effectiveTime = new IVL_TS { Items = new QTY[] { new TS { value = sTime } }, ItemsElementName = new ItemsChoiceType2[1] }
                   }
               };


               // After this loop, nIdx equals the care-plan count plus the pending-test count,
               // which is where the scheduled tests start in entries.
               nIdx++;
               nTableBodyIdx++;
           }


           // patient Future Scheduled Tests
           nTableBodyIdx = 0;
           // Scheduled tests are filled before appointments and referrals in entries, but their
           // rows go into tableBody5.
           foreach (var item in drFutureScheduledTests)
           {
               // sCodeSystem starts as the same code system used for LOINC in the section code, so
               // a test with no code at all keeps that system with an empty st.
               string sTestName = "", sSnomed = "", sLoinc = "", sCPT = "", sDate = "", sTimeSpan = "", st="", sCodeSystem = "2.16.840.1.113883.6.1";


               DataRow drFutureScheduledTest = Client.ClinicalFutureScheduledTests.GetById(Convert.ToInt32(item["id"]));
               if (drFutureScheduledTest != null)
               {
                   // The trailing space separates the test name from the code tags appended below.
                   // Example: name "A" with LOINC "1" becomes "A [LOINC:1]", and that text is both
                   // the table text and the entry's displayName.
                   sTestName = Convert.ToString(drFutureScheduledTest["TestName"]) + " ";
                   sSnomed = Convert.ToString(drFutureScheduledTest["Snomed"]);
                   sLoinc = Convert.ToString(drFutureScheduledTest["Loinc"]);
                   sCPT = Convert.ToString(drFutureScheduledTest["Cpt"]);
                   sDate = Convert.ToDateTime(drFutureScheduledTest["Date"]).ToString("yyyyMMdd");
                   sTimeSpan = Convert.ToDateTime(drFutureScheduledTest["Date"]).ToString("yyyy-MM-dd");
                   // st is reset for each record so that a test with no codes does not carry over
                   // a code; the declaration in the loop already starts it empty.
                   st="";

                   // When more than one code is present, the last non-empty code wins for st, in
                   // the order SNOMED, LOINC, CPT. For example, Snomed "X" and Cpt "Y" give st =
                   // "Y" while the test name shows both tags. The entry's code system follows
                   // the code that was chosen.
                   if (sSnomed.Length > 0) { sTestName += string.Format("[SNOMED-CT:{0}]", sSnomed);  st=sSnomed; sCodeSystem = "2.16.840.1.113883.6.96"; }
                   if (sLoinc.Length > 0) { sTestName += string.Format("[LOINC:{0}]", sLoinc); st=sLoinc; sCodeSystem = "2.16.840.1.113883.6.1"; }
                   if (sCPT.Length > 0) { sTestName += string.Format("[CPT:{0}]", sCPT); st = sCPT; sCodeSystem = "2.16.840.1.113883.6.12"; }
               }

               //table body
               tableBody5[nTableBodyIdx] = getBody(string.Format("{0}|{1}", sTestName, sTimeSpan), rowBody, nIdx);

               //Plan Entry
               //Future Scheduled tests
               entries[nIdx] = new POCD_MT000040Entry
               {
                   Item = new POCD_MT000040Act
                   {
                       classCode = JaltaLio.Cda.x_ActClassDocumentEntryAct.ACT,
                       moodCode = JaltaLio.Cda.x_DocumentActMood.EVN,
                       templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.39" } },
                       id = new II[] { new II { root = "9a6d1bac-17d3-4195-89a4-1121bc809a5c" } },
                       code = new CD
                       {
                           code = st,
                           codeSystem = sCodeSystem,
                           displayName = sTestName,

                       },
                       statusCode = new CS { code = "New" },
                       effectiveTime = new IVL_TS { Items = new QTY[] { new TS { value = sDate } }, ItemsElementName = new ItemsChoiceType2[1] }
                   }
               };

               // Like the other loops, every scheduled test takes one entry slot and one
               // tableBody5 row whether or not its record was found.
               nIdx++;
               nTableBodyIdx++;
           }

           //Future Apointments Entry
           nTableBodyIdx = 0;
          

           // Appointments become Encounter entries in INT mood, and their rows go to tableBody3.
           foreach (var item in drFutureAppointments)
           {
               string sName = "", sDate = "", sTime = "", sReason = "";

               // The three boolean arguments are passed as they stand; the returned row must have
               // reason, apptdate, FirstName and LastName columns.
               DataRow drFutureAppointment = Client.PatientAppointments.GetById(Convert.ToInt32(item["id"]), false, false, true);
               if (drFutureAppointment != null)
               {
                   sReason = Convert.ToString(drFutureAppointment["reason"]);
                   sTime = Convert.ToDateTime(drFutureAppointment["apptdate"]).ToString("yyyyMMdd");
                   sDate = Convert.ToDateTime(drFutureAppointment["apptdate"]).ToString("yyyy-MM-dd");
                   // sName already ends with the reason, and the table row format adds the reason
                   // again. Example: names "A" and "B" with reason "R" give the row text "A B R -
                   // R | " followed by the date.
                   sName=Convert.ToString(drFutureAppointment["FirstName"])+" "+Convert.ToString(drFutureAppointment["LastName"])+" "+sReason;
               }

               //table body
               
               tableBody3[nTableBodyIdx] = getBody(string.Format("{0} - {1} | {2}", sName,sReason, sDate), rowBody, nIdx);

               //Plan Entry

               //future Appointments
               entries[nIdx] = new POCD_MT000040Entry
               {
                   Item = new POCD_MT000040Encounter
                   {
                       classCode = "ENC",
                       moodCode = JaltaLio.Cda.x_DocumentEncounterMood.INT,
                       templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.40" } },
                       id = new II[] { new II { root = "9a6d1bac-17d3-4195-89a4-1121bc809b4d" } },
                       statusCode = new CS { code = "New" },
                       text=new ED
                       {
                           Text=new String[]{sName}
                       },
                       effectiveTime = new IVL_TS { Items = new QTY[] { new TS { value = sTime } }, ItemsElementName = new ItemsChoiceType2[1] }
                   }
               };
               // The appointment's yyyyMMdd date is the entry's effectiveTime, and its yyyy-MM-dd
               // date is the table's planned date.
               nIdx++;
               nTableBodyIdx++;
           }

           //Referrals to Other Providers Entry
           nTableBodyIdx = 0;

           // Referrals are filled last in entries and their rows go to tableBody4. When this loop
           // ends, nIdx equals nLen, so every slot has been filled.
           foreach (var item in drReferralOtherProviders)
           {
               string sName = "", sDate = "";

               DataRow drReferralOtherProvider = Client.ClinicalReferralsOtherProviders.GetById(Convert.ToInt32(item["id"]));
               if (drReferralOtherProvider != null)
               {
                   // Seven columns are joined into one free-text string with fixed separators.
                   // Empty columns still leave their separators, so a record with only ReferredTo
                   // set gives "Referrals to Other Providers - X , ,,  " with trailing spaces.
                   sName = string.Format("Referrals to Other Providers - {0} {1}, {2},{3}, {4} {5} {6}",
                       Convert.ToString(drReferralOtherProvider["ReferredTo"]),
                       Convert.ToString(drReferralOtherProvider["Address"]),
                       Convert.ToString(drReferralOtherProvider["city"]),
                       Convert.ToString(drReferralOtherProvider["state"]),
                       Convert.ToString(drReferralOtherProvider["zip"]),
                       Convert.ToString(drReferralOtherProvider["phone"]),
                       Convert.ToString(drReferralOtherProvider["reason"])
                       );

                   // The referral date appears only in the table text; the Encounter entry below
                   // has no effectiveTime.
                   sDate = Convert.ToDateTime(drReferralOtherProvider["Date"]).ToString("yyyy-MM-dd");
               }

               //table body
               tableBody4[nTableBodyIdx] = getBody(string.Format("{0} | {1}", sName, sDate), rowBody, nIdx);

               //Plan Entry

               //Referrals to other providers
               entries[nIdx] = new POCD_MT000040Entry
               {
                   Item = new POCD_MT000040Encounter
                   {
                       classCode = "ENC",
                       moodCode = JaltaLio.Cda.x_DocumentEncounterMood.ARQ,
                       templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.4.39" } },
                       id = new II[] { new II { root = "9a6d1bac-17d3-4195-89a4-1121bc809a5c" } },
                       statusCode = new CS { code = "New" },
                       text = new ED
                       {
                           Text = new String[] {sName}
                       }
                       
                   }
               };
               // As in the other loops, a missing referral record still takes a slot, with empty
               // name and date.
               nIdx++;
               nTableBodyIdx++;
           }


            POCD_MT000040Component3 Component3 = mt000040Component3;
            // The section takes all nLen entries and a narrative built by getTableCarePlan from
            // the shared header and the five body arrays.
            Component3.section = new POCD_MT000040Section
            {
                templateId = new II[] { new II { root = "2.16.840.1.113883.10.20.22.2.10" } },
                code = new CE { code = "18776-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC", displayName = "Plan of Care" },
                title = new ST { Text = new String[] { "Care Plan, Future Scheduled Tests, Diagnostic Tests Pending, Future Appointments, Referrals to Other Providers" } },
                entry = entries,
                text = getTableCarePlan(tableHead,tableBody1,tableBody2,tableBody3,tableBody4,tableBody5)
            };

            // mt000040Component3 and Component3 refer to the same object, so the returned value
            // carries the section set just above.
            return mt000040Component3;
            
        }
        #endregion

    }
}
