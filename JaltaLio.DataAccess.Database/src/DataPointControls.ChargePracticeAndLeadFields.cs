/*
 * Fills merge tags in document templates with charge, referring doctor, logged-in user, practice
 * and lead data, and builds inline text for single allergy, immunization, diagnosis,
 * hospitalization and procedure rows. The Load methods edit a FullTextControl in place. Most of
 * them look up a row through Client and replace each known tag with a field value; where no row
 * comes back, they replace the same tags with empty strings so no raw tag is left behind. The Get
 * methods read a snippet mask from Client.Snippets, turn its newlines into spaces, substitute tags
 * with ReplaceString, and return the text with a trailing space, or "" when the row or the mask is
 * missing. No state is kept between calls, and only LoadPatientCharge chains lookups: its charge
 * row supplies the provider and facility ids it loads next.
 */
using JaltaLio.Cda;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Fills charge-capture tags from the first PatientCharges row, then the provider and
        /// procedure-location tags from rows found by ids that row supplies, and finally calls
        /// addChargeItemLinkFields. The dataSet must hold a PatientCharges table, because the table
        /// indexer is read without a check.
        /// </summary>
        public void LoadPatientCharge(FullTextControl fullTextControl, DataSet dataSet)
        {
            // Both ids stay -1 when the table has no rows, so the provider and facility lookups
            // below still run, with -1; whenever they return null, the else branches blank those
            // tags.
            int procfacilityid = -1;
            int providerid = -1;

            // Sentinel for a charge that was never sent to PM; a sentdate stored as exactly
            // 1900-01-01 00:00 counts as unsent.
            DateTime minDate = new DateTime(1900, 1, 1, 0, 0, 0);
            
            //Set the enocunter controls
            var drCharge = DataAccessCacheExtensions.FirstOrDefault(dataSet.Tables["PatientCharges"].Rows);
            // With no charge row none of these tags is filled here, and the clearing pass below
            // empties them all.
            if (drCharge != null)
            {
                fullTextControl.Replace("<chargecapture.name>", drCharge["chargename"].ToString());
                // chargedate is converted without a DBNull check, so a charge row with no date
                // throws here.
                fullTextControl.Replace("<chargecapture.date>", GetDateFormat(Convert.ToDateTime(drCharge["chargedate"])));
                // The sentinel's Date is midnight, so only a sentdate of exactly 1900-01-01 00:00
                // skips the replacement and leaves the tag for the clearing pass; any other value
                // is written with the culture's default DateTime format, time included.
                if (minDate.Date != Convert.ToDateTime(drCharge["sentdate"]))
                {
                    fullTextControl.Replace("<chargecapture.sendtopm>", Convert.ToDateTime(drCharge["sentdate"]).ToString());
                }
                // These ids drive the provider and service facility lookups after this block; a
                // DBNull in either column throws on conversion.
                procfacilityid = Convert.ToInt32(drCharge["procfacilityid"]);     //Procedure Location
                providerid = Convert.ToInt32(drCharge["providerid"]);            //Provider
                // The eight diagnosis slots are copied as stored, and an empty slot yields an
                // empty string.
                fullTextControl.Replace("<chargecapture.diag.code1>", drCharge["diagcode1"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code2>", drCharge["diagcode2"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code3>", drCharge["diagcode3"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code4>", drCharge["diagcode4"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code5>", drCharge["diagcode5"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code6>", drCharge["diagcode6"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code7>", drCharge["diagcode7"].ToString());
                fullTextControl.Replace("<chargecapture.diag.code8>", drCharge["diagcode8"].ToString());

            }

            //Clear whatever charge fields were not filled
            fullTextControl.Replace("<chargecapture.name>", "");
            fullTextControl.Replace("<chargecapture.date>", "");
            // With a charge row present, sendtopm is the tag that can still reach this point, when
            // the sentinel check above skipped it.
            fullTextControl.Replace("<chargecapture.sendtopm>", "");
            fullTextControl.Replace("<chargecapture.diag.code1>", "");
            fullTextControl.Replace("<chargecapture.diag.code2>", "");
            fullTextControl.Replace("<chargecapture.diag.code3>", "");
            fullTextControl.Replace("<chargecapture.diag.code4>", "");
            fullTextControl.Replace("<chargecapture.diag.code5>", "");
            fullTextControl.Replace("<chargecapture.diag.code6>", "");
            fullTextControl.Replace("<chargecapture.diag.code7>", "");
            fullTextControl.Replace("<chargecapture.diag.code8>", "");

            // Looks up the provider by the charge's id, or by -1 when there was no charge row.
            DataRow drB = Client.Providers.GetById(providerid);

            // Without a provider row, every provider tag is blanked so none stays raw in the
            // document.
            if (drB != null)
            {
                fullTextControl.Replace("<chargecapture.provider.name>", drB["Provider"].ToString());
                fullTextControl.Replace("<chargecapture.provider.license>", drB["License"].ToString());
                fullTextControl.Replace("<chargecapture.provider.address>", drB["Address"].ToString());
                fullTextControl.Replace("<chargecapture.provider.city>", drB["City"].ToString());
                fullTextControl.Replace("<chargecapture.provider.state>", drB["State"].ToString());
                // Both parts are trimmed and stripped of dashes before joining, so Zip "12345" and
                // Zip4 "6789" give "12345-6789", while an empty Zip4 leaves just "12345" with no
                // trailing dash.
                fullTextControl.Replace("<chargecapture.provider.zip>", drB["Zip"].ToString().Trim().Replace("-", "") + (drB["Zip4"].ToString().Trim().Length > 0 ? "-" + drB["Zip4"].ToString().Trim().Replace("-", "") : ""));
                fullTextControl.Replace("<chargecapture.provider.phone>", GetPhoneFromString(drB["Phone"].ToString()));
                fullTextControl.Replace("<chargecapture.provider.fax>", GetPhoneFromString(drB["Fax"].ToString()));
            }
            else
            {
                fullTextControl.Replace("<chargecapture.provider.name>", "");
                fullTextControl.Replace("<chargecapture.provider.license>", "");
                fullTextControl.Replace("<chargecapture.provider.address>", "");
                fullTextControl.Replace("<chargecapture.provider.city>", "");
                fullTextControl.Replace("<chargecapture.provider.state>", "");
                fullTextControl.Replace("<chargecapture.provider.zip>", "");
                fullTextControl.Replace("<chargecapture.provider.phone>", "");
                fullTextControl.Replace("<chargecapture.provider.fax>", "");
            }

            //Service Facility (Procedure Location)
            var drSF = Client.ServiceFacilities.GetById(procfacilityid);
            // Same fill-or-blank pattern as the provider, here for the facility where the
            // procedure was done, keyed by procfacilityid.
            if (drSF != null)
            {
                // Convert.ToString turns a DBNull column into an empty string, so missing facility
                // values print as blanks rather than failing.
                fullTextControl.Replace("<chargecapture.proclocation.name>", Convert.ToString(drSF["name"]));
                fullTextControl.Replace("<chargecapture.proclocation.address>", Convert.ToString(drSF["address"]));
                fullTextControl.Replace("<chargecapture.proclocation.city>", Convert.ToString(drSF["city"]));
                fullTextControl.Replace("<chargecapture.proclocation.state>", Convert.ToString(drSF["state"]));
                // Same zip join as for the provider: dashes are removed from both parts, and the
                // hyphen is added only when zip4 is non-empty after trimming.
                fullTextControl.Replace("<chargecapture.proclocation.zip>", Convert.ToString(drSF["zip"]).Trim().Replace("-", "") + (Convert.ToString(drSF["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(drSF["zip4"]).Trim().Replace("-", "") : ""));
                fullTextControl.Replace("<chargecapture.proclocation.phone>", GetPhoneFromString(Convert.ToString(drSF["phone"])));
                fullTextControl.Replace("<chargecapture.proclocation.fax>", GetPhoneFromString(Convert.ToString(drSF["fax"])));
            }
            else
            {
                fullTextControl.Replace("<chargecapture.proclocation.name>", "");
                fullTextControl.Replace("<chargecapture.proclocation.address>", "");
                fullTextControl.Replace("<chargecapture.proclocation.city>", "");
                fullTextControl.Replace("<chargecapture.proclocation.state>", "");
                fullTextControl.Replace("<chargecapture.proclocation.zip>", "");
                fullTextControl.Replace("<chargecapture.proclocation.phone>", "");
                fullTextControl.Replace("<chargecapture.proclocation.fax>", "");
            }

            // Gets the same control and dataSet and runs only after the charge, provider and
            // facility tags have all been handled.
            addChargeItemLinkFields(fullTextControl, dataSet);
        }
        /// <summary>
        /// Fills the referral tags from the referring doctor with the given id, or blanks all
        /// twelve of them when no doctor row is found.
        /// </summary>
        public void LoadReferralDoctor(FullTextControl fullTextControl, int nReferringDoctorId)
        {
            DataRow drB = Client.ReferringDoctors.GetById(nReferringDoctorId);

            if (drB != null)
            {
                fullTextControl.Replace("<referral.name>", drB["name"].ToString());
                fullTextControl.Replace("<referral.email>", drB["email"].ToString());
                fullTextControl.Replace("<referral.upin>", drB["upin"].ToString());
                fullTextControl.Replace("<referral.address>", drB["address"].ToString());
                fullTextControl.Replace("<referral.city>", drB["city"].ToString());
                fullTextControl.Replace("<referral.state>", drB["state"].ToString());
                string strZip = drB["zip"].ToString().Trim();
                string strZip4 = drB["zip4"].ToString().Trim();
                // For example, zip "12345-" loses its dash, giving "12345" when zip4 is empty, or
                // "12345-6789" with zip4 "6789".
                fullTextControl.Replace("<referral.zip>", strZip.Replace("-", "") + (strZip4.Length > 0 ? "-" + strZip4.Replace("-", "") : ""));
                fullTextControl.Replace("<referral.phone>", GetPhoneFromString(drB["phone"].ToString()));
                fullTextControl.Replace("<referral.fax>", GetPhoneFromString(drB["fax"].ToString()));
                fullTextControl.Replace("<referral.firstname>", drB["firstname"].ToString());
                // The mi tag is fed from the middle column.
                fullTextControl.Replace("<referral.mi>", drB["middle"].ToString());
                fullTextControl.Replace("<referral.lastname>", drB["lastname"].ToString());
            }
            else
            {
                fullTextControl.Replace("<referral.name>", "");
                fullTextControl.Replace("<referral.email>", "");
                fullTextControl.Replace("<referral.upin>", "");
                fullTextControl.Replace("<referral.address>", "");
                fullTextControl.Replace("<referral.city>", "");
                fullTextControl.Replace("<referral.state>", "");
                fullTextControl.Replace("<referral.zip>", "");
                fullTextControl.Replace("<referral.phone>", "");
                fullTextControl.Replace("<referral.fax>", "");
                fullTextControl.Replace("<referral.firstname>", "");
                fullTextControl.Replace("<referral.mi>", "");
                fullTextControl.Replace("<referral.lastname>", "");
            }
        }
        /// <summary>
        /// Fills the system tags for the logged-in user and the current server time: the stored
        /// signature image or a signed-by text line, several date formats, the time, and the user's
        /// name, email and title.
        /// </summary>
        public void LoadSystemFields(FullTextControl fullTextControl)
        {

            // Read once, so the signature line and every date and time tag below show the same
            // moment.
            DateTime now = Client.JaltaLioClock.GetServerDateTime();
            // Starts and ends with a newline so the signed-by line stands on its own line wherever
            // the tag appears.
            string strUserSigText = "\nElectronically signed by " + Client.Users.GetFullNameById(Client.LoggedUserId) + " on " + now.ToShortDateString() + " at " + now.ToShortTimeString() + "\n";

            byte[] imageByteArray = Client.Users.GetSignatureByIdFromStorage(Client.LoggedUserId);

            // Image insertion is tried only when the user has a non-empty stored signature;
            // otherwise every signature tag gets only the text line below.
            if (imageByteArray != null && imageByteArray.Length > 0)
            {
                int nStartPosition = 0;
                // TerSearchReplace2 returns a position for the next tag at or after
                // nStartPosition, or -1 when none is found, which ends the loop.
                while ((nStartPosition = fullTextControl.tern1.TerSearchReplace2("<system.usersignature>", "", 2, nStartPosition, -1)) != -1)
                {
                    // The image goes in at the caret, so the caret has to be moved to the found
                    // position first.
                    fullTextControl.tern1.TerSetCaretPos(nStartPosition);    //Insert at the cursor position

                    // A fresh stream for each match means each one decodes its own Bitmap; the
                    // stream is disposed as soon as insertSignatureImage returns, so whatever that
                    // method does with the Bitmap has to be finished by then.
                    using (MemoryStream ms = new MemoryStream(imageByteArray))
                    {
                        fullTextControl.insertSignatureImage(Bitmap.FromStream(ms));
                    }
                    // Moves the search start by the tag's length so the next search begins beyond
                    // this spot instead of finding the same position again.
                    nStartPosition += "<system.usersignature>".Length;
                }
            }
            imageByteArray = null; //Not needed anymore
            // Any signature tag still in the text becomes the signed-by line; ReplaceNoTrim is
            // used here instead of Replace, and the value's leading and trailing newlines are part
            // of it.
            fullTextControl.ReplaceNoTrim("<system.usersignature>", strUserSigText);
            fullTextControl.Replace("<system.date>", GetDateFormat(now));
            // Month name, day without a leading zero, and four-digit year; longdatewithoutday
            // below uses the same pattern, while longdate uses the culture's long date pattern.
            fullTextControl.Replace("<system.worddate>", now.ToString("MMMM d, yyyy"));
            fullTextControl.Replace("<system.longdate>", now.ToLongDateString());
            fullTextControl.Replace("<system.longdatewithoutday>", now.ToString("MMMM d, yyyy"));
            fullTextControl.Replace("<system.time>", now.ToShortTimeString());
            // Each user tag calls its own lookup for Client.LoggedUserId, the same user whose
            // signature was inserted above.
            fullTextControl.Replace("<system.username>", Client.Users.GetFullNameById(Client.LoggedUserId));
            fullTextControl.Replace("<system.useremail>", Client.Users.GetEmailById(Client.LoggedUserId)); 
            fullTextControl.Replace("<system.usertitle>", Client.Users.GetUserTitleById(Client.LoggedUserId));
        }
        /// <summary>
        /// Replaces the two practice tags with the display name and phone number given by the
        /// caller; nothing is looked up.
        /// </summary>
        public void LoadPractice(FullTextControl fullTextControl, string strPracticeDisplayName, string strPracticePhoneNumber)

        {
            // A prefix check skips both replacements when no text starting with "<Practice" is
            // present.
            if (fullTextControl.TextExists("<Practice"))
            {
                fullTextControl.Replace("<Practice.Name>", strPracticeDisplayName);
                fullTextControl.Replace("<Practice.PhoneNumber>", strPracticePhoneNumber);
            }
        }
        /// <summary>
        /// Fills the lead tags from the lead row with the given id.
        /// </summary>
        public void LoadRampLead(FullTextControl fullTextControl, int nRampLeadId)

        {
            // The lead row is fetched only when some "<RAMPLead" text is present, so templates
            // without lead tags cost no lookup.
            if (fullTextControl.TextExists("<RAMPLead"))
            {
                // A null row sends control to the else branch, which blanks all ten lead tags.
                var dr = Client.RampLeads.GetAllById(nRampLeadId);

                if (dr != null)
                {

                    // ReceivedDateTime and DOB are converted without a DBNull check, so a lead
                    // missing either value throws; DOB prints as a short date.
                    fullTextControl.Replace("<RAMPLead.ReceivedDateTime>", GetDateFormat(Convert.ToDateTime(dr["ReceivedDateTime"])));
                    fullTextControl.Replace("<RAMPLead.FirstName>", Convert.ToString(dr["FirstName"]));
                    fullTextControl.Replace("<RAMPLead.MiddleName>", Convert.ToString(dr["MiddleName"]));
                    fullTextControl.Replace("<RAMPLead.LastName>", Convert.ToString(dr["LastName"]));
                    fullTextControl.Replace("<RAMPLead.DOB>", Convert.ToDateTime(dr["DOB"]).ToShortDateString());
                    fullTextControl.Replace("<RAMPLead.Cell>", Convert.ToString(dr["Cell"]));
                    fullTextControl.Replace("<RAMPLead.Email>", Convert.ToString(dr["Email"]));
                    fullTextControl.Replace("<RAMPLead.RefSource>", Convert.ToString(dr["RefSourceLabel"]));
                    fullTextControl.Replace("<RAMPLead.RefDetail>", Convert.ToString(dr["RefSourceItemName"]));
                    fullTextControl.Replace("<RAMPLead.ProceduresofInterest>", Convert.ToString(dr["ProcedureOfInterests"]));
                }
                else
                {
                    fullTextControl.Replace("<RAMPLead.ReceivedDateTime>", "");
                    fullTextControl.Replace("<RAMPLead.FirstName>", "");
                    fullTextControl.Replace("<RAMPLead.MiddleName>", "");
                    fullTextControl.Replace("<RAMPLead.LastName>", "");
                    fullTextControl.Replace("<RAMPLead.DOB>", "");
                    fullTextControl.Replace("<RAMPLead.Cell>", "");
                    fullTextControl.Replace("<RAMPLead.Email>", "");
                    fullTextControl.Replace("<RAMPLead.RefSource>", "");
                    fullTextControl.Replace("<RAMPLead.RefDetail>", "");
                    fullTextControl.Replace("<RAMPLead.ProceduresofInterest>", "");
                }
            }
        }

        /// <summary>
        /// Returns custom str with allergy fields replaces from snippet layout
        /// </summary>
        public string GetAllergy(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                // Newlines in the mask become spaces so each entry stays on one line inside the
                // surrounding text.
                string strFullText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.Allergies).Replace("\n", " "); //Snippet mask

                if (!String.IsNullOrEmpty(strFullText))
                {                    
                    string strAllergy = Convert.ToString(dataRow["allergy"]);

                    strFullText = ReplaceString(strFullText, "<allergy.allergy>", strAllergy);
                    strFullText = ReplaceString(strFullText, "<allergy.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));

                    // An allergy text containing either marker takes the else branch, which blanks
                    // drug class and reaction instead of filling them; the search is
                    // case-sensitive, so a marker in other casing does not match.
                    if (strAllergy.IndexOf("(NKDA)") == -1 && strAllergy.IndexOf("(NNMA)") == -1)
                    {
                        strFullText = ReplaceString(strFullText, "<allergy.drugClass>", Convert.ToString(dataRow["drugclass"]));
                        strFullText = ReplaceString(strFullText, "<allergy.reaction>", Convert.ToString(dataRow["reaction"]));
                    }
                    else
                    {
                        strFullText = ReplaceString(strFullText, "<allergy.drugclass>", "");
                        strFullText = ReplaceString(strFullText, "<allergy.reaction>", "");
                    }
                    return strFullText + " ";
                }
            }
            return "";
        }
        /// <summary>
        /// Returns custom str with Immunization fields replaces from snippet layout
        /// </summary>
        public string GetImmunization(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strFullText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.PatientImmunization).Replace("\n", " "); //Snippet mask

                if (!String.IsNullOrEmpty(strFullText))
                {                    
                    string strImmunization = Convert.ToString(dataRow["immunization"]);

                    //Check against vaccineId to see if Up to Date 
                    if (Convert.ToInt32(dataRow["immunizationid"]) == 0 && Convert.ToInt32(dataRow["VaccineId"]) == 0 &&  Convert.ToString(dataRow["ManufacturerName"]) == "Up to Date")
                    {
                        // A placeholder row, with immunizationid and VaccineId both 0 and
                        // ManufacturerName exactly "Up to Date", prints that phrase in place of
                        // its immunization column.
                        strImmunization = "Up to Date";
                    }

                    strFullText = ReplaceString(strFullText, "<immunization.immunization>", strImmunization);

                    // A date in year 1900 or earlier counts as unset and prints as empty; for
                    // example, a stored 1900-01-01 gives "", while any later date gives its short
                    // date form.
                    if (Convert.ToDateTime(dataRow["fecha1"]).Year > 1900)
                        strFullText = ReplaceString(strFullText, "<immunization.date1>", Convert.ToDateTime(dataRow["fecha1"]).ToShortDateString());
                    else
                        strFullText = ReplaceString(strFullText, "<immunization.date1>", "");

                    // Same unset rule for the second date.
                    if (Convert.ToDateTime(dataRow["fecha2"]).Year > 1900)
                        strFullText = ReplaceString(strFullText, "<immunization.date2>", Convert.ToDateTime(dataRow["fecha2"]).ToShortDateString());
                    else
                        strFullText = ReplaceString(strFullText, "<immunization.date2>", "");

                    // Same unset rule for the third date.
                    if (Convert.ToDateTime(dataRow["fecha3"]).Year > 1900)
                        strFullText = ReplaceString(strFullText, "<immunization.date3>", Convert.ToDateTime(dataRow["fecha3"]).ToShortDateString());
                    else
                        strFullText = ReplaceString(strFullText, "<immunization.date3>", "");

                    return strFullText + " ";
                }
            }
            return "";
        }
        /// <summary>
        /// Returns custom str with Diagnosis fields replaces from snippet layout
        /// </summary>
        public string GetDiagnosis(DataRow dataRow, DataSet dataSet)
        {

            if (dataRow != null)
            {
                string strFullText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.Diagnoses).Replace("\n", " "); //Snippet mask

                if (!String.IsNullOrEmpty(strFullText))
                {
                    string strDescCustom = "";
                    string strDesc = "";
                    string strDescShort = "";

                    strFullText = ReplaceString(strFullText, "<diagnosis.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    strFullText = ReplaceString(strFullText, "<diagnosis.code>", Convert.ToString(dataRow["diagcode"]));

                    string strICDVersion = Convert.ToString(dataRow["diagcode"]);

                    strDesc = Convert.ToString(dataRow["description"]);
                    strDescShort = Convert.ToString(dataRow["description"]);
                    strDescCustom = Convert.ToString(dataRow["description"]);

                    // The match ignores case and surrounding spaces, so "  Up To Date " qualifies;
                    // in either branch, all three description tags receive the row's description
                    // column.
                    if (strDesc.ToLower().Trim()  == "none indicated" || strDesc.ToLower().Trim()  == "up to date")
                    {
                        /*We are specifying custom desc this way because of the existing implementation */
                        strFullText = ReplaceString(strFullText, "<diagnosis.customdesc>", strDesc);
                        strFullText = ReplaceString(strFullText, "<diagnosis.shortdesc>", strDesc);
                        strFullText = ReplaceString(strFullText, "<diagnosis.description>", strDesc);
                    }
                    else
                    {
                        strFullText = ReplaceString(strFullText, "<diagnosis.customdesc>", strDescCustom);
                        strFullText = ReplaceString(strFullText, "<diagnosis.shortdesc>", strDescShort);
                        strFullText = ReplaceString(strFullText, "<diagnosis.description>", strDesc);
                    }

                    return strFullText + " ";
                }
            }
            return "";
        }
        /// <summary>
        /// Returns custom str with Hospitalization fields replaces from snippet layout
        /// </summary>
        public string GetHospitalization(DataRow dataRow, DataSet dataSet)
        {

            if (dataRow != null)
            {
                string strFullText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.PatientHospitalization).Replace("\n", " "); //Snippet mask

                if (!String.IsNullOrEmpty(strFullText))
                {
                    string strHospitalization = "";
                    strHospitalization = dataRow["type"].ToString();
                    strFullText = ReplaceString(strFullText, "<hospitalization.type>", strHospitalization);
                    // A "none indicated" type, in any case and ignoring surrounding spaces, blanks
                    // the location, contact and comment tags, puts the start date's year in all
                    // three date tags, and sets reason to the fixed text "None Indicated".
                    if (strHospitalization.ToLower().Trim() == "none indicated")
                    {
                        strFullText = ReplaceString(strFullText, "<hospitalization.multisitecare>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.name>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.address>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.city>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.state>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.zipcode>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.other>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.phone>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.fax>", "");
                        // Only the year is printed, and enddate here also takes the start date's
                        // year.
                        strFullText = ReplaceString(strFullText, "<hospitalization.startdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.enddate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.reason>", "None Indicated");
                        strFullText = ReplaceString(strFullText, "<hospitalization.comment>", "");
                        strFullText = ReplaceString(strFullText, "<hospitalization.hospitalizationdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                    }
                    else
                    {
                        // multisitecare goes through CreateBoolString; a DBNull in that column
                        // throws in Convert.ToBoolean.
                        strFullText = ReplaceString(strFullText, "<hospitalization.multisitecare>", CreateBoolString(Convert.ToBoolean(dataRow["multisitecare"])));
                        strFullText = ReplaceString(strFullText, "<hospitalization.name>", dataRow["name"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.address>", dataRow["address"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.city>", dataRow["city"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.state>", dataRow["state"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.zipcode>", dataRow["zipcode"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.other>", dataRow["other"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.phone>", GetPhoneFromString(dataRow["phone"].ToString()));
                        strFullText = ReplaceString(strFullText, "<hospitalization.fax>", GetPhoneFromString(dataRow["fax"].ToString()));
                        // Start, end and hospitalization dates print only the year, so a start
                        // date in 2019 shows "2019"; hospitalizationdate repeats the start year.
                        strFullText = ReplaceString(strFullText, "<hospitalization.startdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.enddate>", Convert.ToDateTime(dataRow["enddate"]).Year.ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.reason>", dataRow["reason"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.comment>", dataRow["comment"].ToString());
                        strFullText = ReplaceString(strFullText, "<hospitalization.hospitalizationdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                    }

                    // This clearing pass over the same fourteen tags empties any that remain in
                    // the mask after the branch above, so no raw hospitalization tag is returned.
                    strFullText = ReplaceString(strFullText, "<hospitalization.multisitecare>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.name>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.address>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.city>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.state>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.zipcode>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.other>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.phone>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.fax>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.startdate>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.enddate>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.reason>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.comment>", "");
                    strFullText = ReplaceString(strFullText, "<hospitalization.hospitalizationdate>", "");

                    return strFullText + " ";
                }
            }
            return "";
        }
        /// <summary>
        /// Returns custom str with Procedure fields replaces from snippet layout
        /// </summary>
        public string GetProcedure(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strCPT = "";
                string strDesc = "";
                string strDescCustom = "";
                string strDescShort = "";
                string strFullText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, 
                    (int)DataPointSnippetObjectId.Procedure).Replace("\n", " "); //Snippet mask

                if (!String.IsNullOrEmpty(strFullText))
                {
                    strFullText = ReplaceString(strFullText, "<procedure.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    strFullText = ReplaceString(strFullText, "<procedure.code>", Convert.ToString(dataRow["proccode"]));

                    // The four modifiers are joined with single spaces and trimmed only at the
                    // ends, so "25" with the rest empty gives "25", while "25", "", "59", "" gives
                    // "25  59" with a double space inside.
                    string strModifier = Convert.ToString(dataRow["modifier1"]) + " " + Convert.ToString(dataRow["modifier2"]) + " " + Convert.ToString(dataRow["modifier3"]) +
                        " " + Convert.ToString(dataRow["modifier4"]);
                    strFullText = ReplaceString(strFullText, "<procedure.modifiers>", strModifier.Trim());

                    //Descriptions
                    strCPT = Convert.ToString(dataRow["proccode"]);
                    // strDesc and strDescCustom both start as the row's description; strDescShort
                    // starts empty and is filled only by the lookups below.
                    strDesc = Convert.ToString(dataRow["description"]);
                    strDescCustom = Convert.ToString(dataRow["description"]);

                    strFullText = ReplaceString(strFullText, "<procedure.elapsedtime>", GetElapsedTime(Convert.ToDateTime(dataRow["entrydate"])));
                    strFullText = ReplaceString(strFullText, "<procedure.gspreopdays>", GetStringNonZero(Convert.ToString(dataRow["gspreopdays"])));
                    strFullText = ReplaceString(strFullText, "<procedure.gspostopdays>", GetStringNonZero(Convert.ToString(dataRow["gspostopdays"])));
                    strFullText = ReplaceString(strFullText, "<procedure.diagnosiscode>", Convert.ToString(dataRow["icd9cm_code"]));
                    strFullText = ReplaceString(strFullText, "<procedure.comments>", Convert.ToString(dataRow["comments"]));

                    // First lookup: a custom entry for the code supplies the short description
                    // from its long_desc column, and replaces strDesc with its full_desc when that
                    // is non-empty.
                    DataRow drCustom = Client.CustomCpts.GetByCPTCode(strCPT);
                    if (drCustom != null)
                    {
                        strDescShort = Convert.ToString(drCustom["long_desc"]);
                        if (Convert.ToString(drCustom["full_desc"]).Length > 0)
                            strDesc = Convert.ToString(drCustom["full_desc"]);
                    }
                    // The CPT master table is consulted only when there was no custom entry or its
                    // long_desc was empty.
                    if (strDescShort.Length == 0)
                    {
                        // Reassigns the dataRow parameter, so from here on dataRow is a lookup row
                        // and no longer the procedure row; any further procedure columns must be
                        // read before this point.
                        dataRow = Client.Cpt.GetByCTPCode(strCPT); //Now check the cpt master table
                        if (dataRow != null)
                        {
                            strDescShort = dataRow["short_desc"].ToString();

                            if (dataRow["full_desc"].ToString().Length > 0)
                                strDesc = dataRow["full_desc"].ToString();
                        }
                    }
                    // The HCPCS table is checked only when neither the custom entry nor the CPT
                    // master table gave a short description.
                    dataRow = strDescShort.Length == 0 ? Client.HCPCS.GetByCode(strCPT) : null; //Now check the HCPCS table
                    if (dataRow != null)
                    {
                        strDescShort = dataRow["short_desc"].ToString();

                        if (dataRow["full_desc"].ToString().Length > 0)
                            strDesc = dataRow["full_desc"].ToString();
                    }
                    // The custom description falls back to the resolved full description only when
                    // the row's own description was empty; for example, row description "", no
                    // custom entry, and CPT master short "X" and full "Y" give customdesc "Y",
                    // shortdesc "X" and description "Y".
                    if (strDescCustom.Length == 0)
                        strDescCustom = strDesc;

                    strFullText = ReplaceString(strFullText, "<procedure.customdesc>", strDescCustom);  
                    strFullText = ReplaceString(strFullText, "<procedure.shortdesc>", strDescShort);
                    strFullText = ReplaceString(strFullText, "<procedure.description>", strDesc);

                    return strFullText + " ";
                }
            }
            // Reached when the row is null or the snippet mask is empty.
            return "";
        }

    }
}
