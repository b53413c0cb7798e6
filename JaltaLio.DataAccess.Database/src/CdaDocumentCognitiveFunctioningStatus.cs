/*
 * Builds the functional status part of a CDA document from rows keyed by "id", or an "NI"
 * placeholder with a "No Information" paragraph. Each row's full record is looked up in Client and
 * turned into one block of free text. That text is wrapped in its own nested section, and the
 * returned component's section holds only those nested sections.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using JaltaLio.Cda;
using static System.String;

namespace JaltaLio.DataAccess.Database
{
    public partial class CdaDocument : DataAccessObject
    {
        /// <summary>
        /// Each input row yields one nested Component5 section, in input order, with the functional
        /// status template id, LOINC code and title. A row whose lookup returns null still yields a
        /// section, with empty text.
        /// </summary>
        private POCD_MT000040Component3 getCognitiveFunctioningStatus(ref POCD_MT000040ClinicalDocument cda,
                                                                       DataRow[]                         drCognitiveFunctioningStatus)
        {
            var nCount = 0;

            //Mapping done according to https://www.hl7.org/ccdasearch/PathwaysToMatch.html?templateId=2.16.840.1.113883.10.20.22.2.14&elementPath=section//CONTENT%5B@root='1.3.6.1.4.1.19376.1.5.3.1.3.33'%5D%7Csection/entry/act/entryRelationship/observation@templateId

            #region SECTION

            var component3 = new POCD_MT000040Component3();

            // Sized to the input count; nCount fills each slot once.
            var component5 = new POCD_MT000040Component5[drCognitiveFunctioningStatus.Count()];
            
            #endregion

            #region functional_cognitive_status

            foreach (var dr in drCognitiveFunctioningStatus)
            {
                var functional_cognitive_status = "";

                var dr_ClinicalCognitiveFunctioningStatus =
                    Client.ClinicalCognitiveFunctioningStatus.GetById(Convert.ToInt32(dr["id"]));

                if (dr_ClinicalCognitiveFunctioningStatus != null)
                {
                    // NoImpairment must convert to an integer. Exactly 1 gives "No Impairment" and
                    // skips the per-area checks; any other value lists the filled areas instead.
                    var nonImpairment = Convert.ToInt32(dr_ClinicalCognitiveFunctioningStatus["NoImpairment"]);
                    if (nonImpairment == 1)
                    {
                        functional_cognitive_status = "No Impairment";
                    }
                    else
                    {
                        // Convert.ToString turns a DBNull column into an empty string, so null and
                        // empty columns are both skipped. Each filled area adds "Difficulty <area>
                        // <value>" and a newline. For example, seeing "mild" and walking "with
                        // cane" give "Difficulty seeing mild\nDifficulty walking with cane\n".
                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["seeing"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty seeing " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["seeing"])+ "\n";
                        }
 

                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["hearing"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty hearing " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["hearing"])+ "\n";
                        }
 

                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["walking"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty walking " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["walking"])+ "\n";
                        }
 

                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["remembering"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty remembering " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["remembering"])+ "\n";
                        }


                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["selfcare"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty selfcare " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["selfcare"])+ "\n";
                        }

                        if (Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["communicating"]).Length > 0)
                        {
                            functional_cognitive_status += "Difficulty communicating " + Convert.ToString(dr_ClinicalCognitiveFunctioningStatus["communicating"])+ "\n";
                        }
                    }
                }


                // The status text goes into the section's Text as one string, while the
                // placeholder uses a paragraph item.
                component5[nCount] = new POCD_MT000040Component5
                {
                    section =new POCD_MT000040Section()
                    {
                        templateId = new[]
                        {
                            new II
                            {
                                root = "2.16.840.1.113883.10.20.22.2.14"
                            }
                        },
                        code = new CE
                        {
                            code         = "47420-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                            displayName = "Functional Status"
                        },
                        title = new ST { Text = new[] { "Functional Status" } },
                        text = new StrucDocText

                        {
                            Text = new[] {functional_cognitive_status}
                        }



                    }
                };

                nCount += 1;
            }

            // The outer section gets only the nested components. Template id, code and title are
            // set on each inner section instead.
            component3.section = new POCD_MT000040Section
            {
                component = component5
            };

            return component3;
            
            #endregion
        }

        /// <summary>
        /// Returns a new component whose section has the functional status template and LOINC code,
        /// nullFlavor "NI" and one "No Information" paragraph.
        /// </summary>
        private POCD_MT000040Component3 getCognitiveFunctioningStatusNull()
        {
            var component3 = new POCD_MT000040Component3();

            component3.section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = "2.16.840.1.113883.10.20.22.2.14" }
                },
                code = new CE
                {
                    code         = "47420-5", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                    displayName = "Functional Status"
                },
                title = new ST
                {
                    Text = new[] { "Functional Status" }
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
