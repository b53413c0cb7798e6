/*
 * Builds the reason-for-visit and chief-complaint section as a one-column narrative table, or an
 * "NI" placeholder. Each input row's "id" looks up a clinical chief complaint. Its
 * chiefComplaintId is then turned into a description by a second Client lookup.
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
        /// Produces table rows only, with no structured entries: one row per input row, in input
        /// order.
        /// </summary>
        private POCD_MT000040Component3 getReasonForVisit(ref POCD_MT000040ClinicalDocument cda, DataRow[] drChiefCompliants)
        {
            var nCount = 0;
            #region SECTION

            var component3 = new POCD_MT000040Component3();

            #endregion

            #region TABLE
            var strucDocTrHead = getHead("Description");

            var strucDocTr = new StrucDocTr[drChiefCompliants.Count()];

            var id = new[] { "" };

            foreach (var dr in drChiefCompliants)
            {
                // Stays 0 when the first lookup returns null, and GetComplaintById is still called
                // with that 0.
                var chiefId = 0;
                var description = "";
                var comments = "";

                var dr_ClinicalChiefComplaint = Client.ClinicalChiefComplaints.GetById(Convert.ToInt32(dr["id"]));

                if (dr_ClinicalChiefComplaint != null)
                {
                    chiefId     = Convert.ToInt32(dr_ClinicalChiefComplaint["chiefComplaintId"]);
                    comments    = Convert.ToString(dr_ClinicalChiefComplaint["Comments"]);
                }

                description = Client.ChiefComplaints.GetComplaintById(chiefId);

                // The row text is the description, a space, then the comments. With no '|' it
                // fills the single "Description" column, and id holds one empty string.
                strucDocTr[nCount] = getBody(string.Format("{0}", description + " " + comments), id, nCount);


                nCount += 1;
            }
            #endregion

            // The section has the reason-for-visit template and LOINC code; getTable combines the
            // header row with the body rows.
            var section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = "2.16.840.1.113883.10.20.22.2.13" }
                },
                code = new CE
                {
                    code         = "46239-0", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                    displayName = "REASON FOR VISIT + CHIEF COMPLAINT"
                },
                title = new ST
                {
                    Text = new[] { "Reason for visit/chief complaint" }
                },
                text = getTable(strucDocTrHead, strucDocTr)
            };

            component3.section = section;

            return component3;
        }

        /// <summary>
        /// Returns a new component with the same template, code and title, nullFlavor "NI" and one
        /// "No Information" paragraph.
        /// </summary>
        private POCD_MT000040Component3 getReasonForVisitNull()
        {
            var component3 = new POCD_MT000040Component3();

            component3.section = new POCD_MT000040Section
            {
                templateId = new II[]
                {
                    new II { root = "2.16.840.1.113883.10.20.22.2.13" }
                },
                code = new CE
                {
                    code         = "46239-0", codeSystem = "2.16.840.1.113883.6.1", codeSystemName = "LOINC",
                    displayName = "REASON FOR VISIT + CHIEF COMPLAINT"
                },
                title = new ST
                {
                    Text = new[] { "Reason for visit/chief complaint" }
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
