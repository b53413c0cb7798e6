/*
 * Fills placeholder tokens in snippet templates with values from DataRows to build the text blocks
 * of a medical-record document. The templates are fetched from Client.Snippets by category and
 * object id. Methods that take a FullTextControl edit that editor in place: they fill vital signs,
 * blank implant tokens, paste pictures and insert hyperlinks. The single-row builders either run
 * ReplaceString over a plain string or load the template into a short-lived FullTextControl, and
 * most of them then blank every token they know. List builders walk a table's rows and join the
 * single-row results with a separator. Age and AgeYears compute display ages from two dates, and
 * ResizeImage fits a picture onto a fixed-size white canvas for insertPatientFace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Generates Past Surgeries String
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public string GetPastSurgery(DataRow dataRow, DataSet dataSet)
        {
            // Returns one past-surgery sentence from the template with category 1 and object id
            // 30, or an empty string when dataRow is null or the template is empty; a filled
            // result always ends with one space.
            string strText = "";
            if (dataRow != null)
            {
                // Newlines in the template become spaces so each surgery stays on one line when
                // GetAllPastSurgeries joins several with ", ".
                strText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 30).Replace("\n", " ");
                if (!string.IsNullOrEmpty(strText))
                {

                    string strSurgeryName = Convert.ToString(dataRow["type"]);
                    strText = ReplaceString(strText, "<pastsurgicalhistory.type>", strSurgeryName);
                    // The check ignores case and surrounding spaces, so " None Indicated " also
                    // takes the blank branch; the type token itself is filled before the check in
                    // both branches.
                    if (strSurgeryName.ToLower().Trim() != "none indicated")
                    {
                        strText = ReplaceString(strText, "<pastsurgicalhistory.multisitecare>", CreateBoolString(Convert.ToBoolean(dataRow["multisitecare"])));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.name>", Convert.ToString(dataRow["name"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.address>", Convert.ToString(dataRow["address"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.city>", Convert.ToString(dataRow["city"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.state>", Convert.ToString(dataRow["state"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.zipcode>", Convert.ToString(dataRow["zipcode"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.other>", Convert.ToString(dataRow["other"]));
                        // Phone and fax go through GetPhoneFromString, the same helper
                        // GetOtherProvider uses for its phone and fax tokens.
                        strText = ReplaceString(strText, "<pastsurgicalhistory.phone>", GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.fax>", GetPhoneFromString(Convert.ToString(dataRow["fax"])));
                        // Only the year of each date is shown, and surgerydate reuses the
                        // startdate year. Convert.ToDateTime rejects DBNull, so startdate and
                        // enddate must hold dates in this branch and in the other.
                        strText = ReplaceString(strText, "<pastsurgicalhistory.startdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                        strText = ReplaceString(strText, "<pastsurgicalhistory.enddate>", Convert.ToDateTime(dataRow["enddate"]).Year.ToString());
                        strText = ReplaceString(strText, "<pastsurgicalhistory.reason>", Convert.ToString(dataRow["reason"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.comment>", Convert.ToString(dataRow["comment"]));
                        strText = ReplaceString(strText, "<pastsurgicalhistory.surgerydate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());

                    }
                    else
                    {
                        // A row with no surgery keeps its start and end years but blanks every
                        // contact field and writes the fixed text None Indicated as the reason.
                        strText = ReplaceString(strText, "<pastsurgicalhistory.multisitecare>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.name>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.address>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.city>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.state>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.zipcode>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.other>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.phone>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.fax>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.startdate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                        strText = ReplaceString(strText, "<pastsurgicalhistory.enddate>", Convert.ToDateTime(dataRow["enddate"]).Year.ToString());
                        strText = ReplaceString(strText, "<pastsurgicalhistory.reason>", "None Indicated");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.comment>", "");
                        strText = ReplaceString(strText, "<pastsurgicalhistory.surgerydate>", Convert.ToDateTime(dataRow["startdate"]).Year.ToString());
                    }

                    // Second pass blanks any of these tokens still in the text after the branch
                    // above, so the returned sentence carries no raw placeholder.
                    strText = ReplaceString(strText, "<pastsurgicalhistory.multisitecare>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.name>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.address>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.city>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.state>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.zipcode>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.other>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.phone>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.fax>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.startdate>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.enddate>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.reason>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.comment>", "");
                    strText = ReplaceString(strText, "<pastsurgicalhistory.surgerydate>", "");
                    return strText + " ";
                }
            }

            return "";
        }

        /// <summary>
        /// Builds the other-provider text from template category 1, object id 21. dataRow is a link
        /// row holding the relationship, comments and referringdoctorid; the provider's own details
        /// come from a second lookup through Client.ReferringDoctors. Returns the filled text plus
        /// one space, or an empty string when the row is null, the template is empty or the control
        /// holds no text after loading it.
        /// </summary>
        public string GetOtherProvider(DataRow dataRow, DataSet dataSet)
        {

            if (dataRow != null)
            {

                string strText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 21);
                if (!string.IsNullOrEmpty(strText))
                {
                    // The control lives only for this call and is disposed when the using block
                    // ends, after getText has been read.
                    using (var fullTextControl = new FullTextControl(Client))
                    {
                        fullTextControl.Clear();
                        fullTextControl.setText(strText);
                        if (fullTextControl.getText().Length > 0)
                        {
                            // LoadPatient runs on the control with dataSet before any
                            // otherprovider token is filled.
                            LoadPatient(fullTextControl, dataSet, false);

                            int referringdoctorid = 0;
                            // Convert.ToInt32 throws on DBNull, so referringdoctorid must hold a
                            // number before any provider lookup can happen.
                            referringdoctorid = Convert.ToInt32(dataRow["referringdoctorid"]);

                            // Relationship and comments are read from the link row here because
                            // dataRow is reassigned to the provider record just below; moving
                            // these after the lookup would read the wrong row.
                            fullTextControl.Replace("<otherprovider.relationship>", Convert.ToString(dataRow["relationship"]));
                            fullTextControl.Replace("<otherprovider.comment>", Convert.ToString(dataRow["comments"]));

                            dataRow = null;
                            // When GetById returns null, the else branch blanks every provider
                            // token instead.
                            dataRow = Client.ReferringDoctors.GetById(referringdoctorid);

                            if (dataRow != null)
                            {

                                {
                                    fullTextControl.Replace("<otherprovider.name>", dataRow["name"].ToString());
                                    fullTextControl.Replace("<otherprovider.email>", dataRow["email"].ToString());
                                    fullTextControl.Replace("<otherprovider.upin>", dataRow["upin"].ToString());
                                    fullTextControl.Replace("<otherprovider.address>", dataRow["address"].ToString());
                                    fullTextControl.Replace("<otherprovider.city>", dataRow["city"].ToString());
                                    fullTextControl.Replace("<otherprovider.state>", dataRow["state"].ToString());


                                    // Zip example: zip "12345" and zip4 " 6789 " become "12345"
                                    // and "-6789", giving 12345-6789; an empty zip4 gives just
                                    // 12345 with no dash. Dashes typed into either column are
                                    // removed first.
                                    string zip = dataRow["zip"].ToString().Trim();
                                    string zip4 = dataRow["zip4"].ToString().Trim();

                                    zip = zip.Replace("-", "");
                                    zip4 = zip4.Trim().Length > 0 ? "-" + zip4.Trim().Replace("-", "") : "";

                                    fullTextControl.Replace("<otherprovider.zip>", zip + zip4);
                                    fullTextControl.Replace("<otherprovider.phone>", GetPhoneFromString(dataRow["phone"].ToString()));
                                    fullTextControl.Replace("<otherprovider.fax>", GetPhoneFromString(dataRow["fax"].ToString()));
                                    fullTextControl.Replace("<otherprovider.firstname>", dataRow["firstname"].ToString());
                                    fullTextControl.Replace("<otherprovider.mi>", dataRow["middle"].ToString());
                                    fullTextControl.Replace("<otherprovider.lastname>", dataRow["lastname"].ToString());
                                }
                            }
                            else
                            {

                                fullTextControl.Replace("<otherprovider.name>", "");
                                fullTextControl.Replace("<otherprovider.email>", "");
                                fullTextControl.Replace("<otherprovider.upin>", "");
                                fullTextControl.Replace("<otherprovider.address>", "");
                                fullTextControl.Replace("<otherprovider.city>", "");
                                fullTextControl.Replace("<otherprovider.state>", "");
                                fullTextControl.Replace("<otherprovider.zip>", "");
                                fullTextControl.Replace("<otherprovider.phone>", "");
                                fullTextControl.Replace("<otherprovider.fax>", "");
                                fullTextControl.Replace("<otherprovider.firstname>", "");
                                fullTextControl.Replace("<otherprovider.mi>", "");
                                fullTextControl.Replace("<otherprovider.lastname>", "");

                            }


                            return fullTextControl.getText() + " ";
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Builds the chief-complaint text from template category 1, object id 25, after
        /// LoadPatient fills patient tokens. Unlike the past-surgery, other-provider and supplement
        /// builders, the result has no trailing space. Returns an empty string when the row is null
        /// or the template is empty.
        /// </summary>
        public string GetChiefComplaint(DataRow dataRow, DataSet dataSet)
        {

            if (dataRow != null)
            {

                string strText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 25);
                if (!string.IsNullOrEmpty(strText))
                {
                    using (var fullTextControl = new FullTextControl(Client))
                    {
                        fullTextControl.Clear();
                        fullTextControl.setText(strText);
                        LoadPatient(fullTextControl, dataSet, false);

                        // EntryDate must hold a date; Convert.ToDateTime rejects DBNull before
                        // GetDateFormat formats it.
                        fullTextControl.Replace("<chiefcomplaint.date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));
                        fullTextControl.Replace("<chiefcomplaint.chiefcomplaint>", Convert.ToString(dataRow["Complaint"]));
                        fullTextControl.Replace("<chiefcomplaint.comments>", Convert.ToString(dataRow["Comments"]));

                        // The unit is added only to a non-empty size, so "2.5" shows as "2.5 cm",
                        // while a DBNull or empty size leaves the token blank rather than a bare "
                        // cm".
                        string size = Convert.ToString(dataRow["Size"]);
                        if (size != string.Empty)
                        {
                            size += " cm";
                        }

                        fullTextControl.Replace("<chiefcomplaint.size>", size);
                        fullTextControl.Replace("<chiefcomplaint.location>", Convert.ToString(dataRow["Location"]));
                        fullTextControl.Replace("<chiefcomplaint.pathologydate>", Convert.ToString(dataRow["pathologydate"]));
                        fullTextControl.Replace("<chiefcomplaint.pathologytype>", Convert.ToString(dataRow["pathologytype"]));
                        fullTextControl.Replace("<chiefcomplaint.pathologycomments>", Convert.ToString(dataRow["pathologycomments"]));
                        // The pathologysite token takes the Site column, not a pathology-prefixed
                        // one.
                        fullTextControl.Replace("<chiefcomplaint.pathologysite>", Convert.ToString(dataRow["Site"]));


                        // Blanks any complaint token left after the fill above, so the output
                        // carries no raw placeholder.
                        fullTextControl.Replace("<chiefcomplaint.date>", "");
                        fullTextControl.Replace("<chiefcomplaint.chiefcomplaint>", "");
                        fullTextControl.Replace("<chiefcomplaint.comments>", "");
                        fullTextControl.Replace("<chiefcomplaint.size>", "");
                        fullTextControl.Replace("<chiefcomplaint.location>", "");
                        fullTextControl.Replace("<chiefcomplaint.pathologydate>", "");
                        fullTextControl.Replace("<chiefcomplaint.pathologytype>", "");
                        fullTextControl.Replace("<chiefcomplaint.pathologycomments>", "");
                        fullTextControl.Replace("<chiefcomplaint.pathologysite>", "");
                        return fullTextControl.getText();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Gets all past surgeries in the data table
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public string GetAllPastSurgeries(DataTable dataTable, DataSet dataSet)
        {
            // Joins one GetPastSurgery result per row with ", "; a null table gives "". Since each
            // result ends in a space, two rows A and B give "A , B ".
            var strPastSurgeries = "";
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The separator is added only once the text is non-empty, so leading rows
                    // whose template yields "" add no comma.
                    if (strPastSurgeries.Length > 0)
                    {
                        strPastSurgeries += ", ";
                    }

                    strPastSurgeries += GetPastSurgery(dataRow, dataSet);

                }
            }
            return strPastSurgeries;
        }

        /// <summary>
        /// Same joining as GetAllPastSurgeries, with each row rendered by GetPathology; a null
        /// table gives "".
        /// </summary>
        public string GetCurrentPathology(DataTable dataTable, DataSet dataSet)
        {

            var strPathology = "";
            if (dataTable != null)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (strPathology.Length > 0)
                    {
                        strPathology += ", ";
                    }

                    strPathology += GetPathology(dataRow, dataSet);

                }
            }
            return strPathology;
        }

        /// <summary>
        /// Fills mrvitalsigns tokens in fullTextControl from the first row of dataTable only. It
        /// then blanks every listed token whether or not a row was found, so a null or empty table
        /// leaves those tokens removed.
        /// </summary>
        public void GetMRVitalSigns(DataTable dataTable, FullTextControl fullTextControl)
        {
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // Most tokens are replaced only when TextExists finds them, so the column
                        // conversion for a token the template lacks is never evaluated. Height and
                        // weight below are replaced without that check.
                        if (fullTextControl.TextExists("<mrvitalsigns.date>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));

                        }
                        if (fullTextControl.TextExists("<mrvitalsigns.time>"))
                        {
                            // Time is shown as 24-hour hours and minutes, e.g. 14:05.
                            fullTextControl.Replace("<mrvitalsigns.time>", string.Format("{0:HH:mm}", Convert.ToDateTime(dataRow["entrydate"])));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.skintype>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.skintype>", Convert.ToString(dataRow["skintype"]));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.Hemoglobin>"))
                        {
                            // The token is spelled Hemoglobin but the column is Hemoglobine.
                            // Numeric vitals are converted to text and then passed through
                            // GetStringNonZero.
                            fullTextControl.Replace("<mrvitalsigns.Hemoglobin>", GetStringNonZero(Convert.ToDouble(dataRow["Hemoglobine"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.pulse>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.pulse>", GetStringNonZero(Convert.ToInt32(dataRow["pulse"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.bloodpressure>"))
                        {
                            // Systolic and diastolic go through GetStringNonZero separately and
                            // are joined with a slash, e.g. 120 and 80 give 120/80.
                            fullTextControl.Replace("<mrvitalsigns.bloodpressure>", string.Concat(GetStringNonZero(Convert.ToInt32(dataRow["bpsystolic"]).ToString()), "/",
                                                                                GetStringNonZero(Convert.ToInt32(dataRow["bpdiastolic"]).ToString())));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.respiratory>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.respiratory>", GetStringNonZero(Convert.ToInt32(dataRow["respiratory"]).ToString()));

                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.OxygenSaturation>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.OxygenSaturation>", GetStringNonZero(Convert.ToDouble(dataRow["OSPercent"]).ToString()));

                        }
                        if (fullTextControl.TextExists("<mrvitalsigns.temperature>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.temperature>", GetStringNonZero(Convert.ToDouble(dataRow["temp"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.tempmethod>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.tempmethod>", Convert.ToString(dataRow["tempmethod"]));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.bmi>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.bmi>", GetStringNonZero(Convert.ToDouble(dataRow["bmi"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.bsa>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.bsa>", GetStringNonZero(Convert.ToDouble(dataRow["bsa"]).ToString()));

                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.bfpercentage>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.bfpercentage>", GetStringNonZero(Convert.ToDouble(dataRow["BFPercent"]).ToString()));

                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.headcircumference>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.headcircumference>", GetStringNonZero(Convert.ToDouble(dataRow["head"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.waistcircumference>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.waistcircumference>", GetStringNonZero(Convert.ToDouble(dataRow["waist"]).ToString()));
                        }

                        if (fullTextControl.TextExists("<mrvitalsigns.ph>"))
                        {
                            fullTextControl.Replace("<mrvitalsigns.ph>", GetStringNonZero(Convert.ToDouble(dataRow["ph"]).ToString()));
                        }

                        // CultureCode en-AU switches height and weight to the metric columns
                        // heightcm and weightkg, with cms and kgs suffixes; any other culture uses
                        // inches and pounds.
                        if (CultureCode == "en-AU")
                        {
                            fullTextControl.Replace("<mrvitalsigns.height>", Convert.ToInt32(dataRow["heightcm"]).ToString() + " cms");
                        }
                        else
                        {
                            // Height in inches becomes feet and inches by integer division and
                            // remainder: 70 gives 5' 10".
                            fullTextControl.Replace("<mrvitalsigns.height>", (Convert.ToInt32(dataRow["height"]) / 12).ToString()
                                                                     + "' " + (Convert.ToInt32(dataRow["height"]) % 12).ToString() + "\"");
                        }


                        if (CultureCode == "en-AU")
                        {
                            fullTextControl.Replace("<mrvitalsigns.weight>", Convert.ToDouble(dataRow["weightkg"]).ToString() + " kgs");
                        }
                        else
                        {
                            fullTextControl.Replace("<mrvitalsigns.weight>", Convert.ToDouble(dataRow["weight"]).ToString() + " lbs");
                        }

                        // The break stops after the first row, so later rows never fill tokens.
                        break;
                    }

                }
            }
            // This blanking runs on every call, including a null or empty table. It also clears
            // head and waist tokens that the fill above never sets.
            fullTextControl.Replace("<mrvitalsigns.date>", "");
            fullTextControl.Replace("<mrvitalsigns.time>", "");
            fullTextControl.Replace("<mrvitalsigns.skintype>", "");
            fullTextControl.Replace("<mrvitalsigns.Hemoglobin>", "");
            fullTextControl.Replace("<mrvitalsigns.pulse>", "");
            fullTextControl.Replace("<mrvitalsigns.bloodpressure>", "");
            fullTextControl.Replace("<mrvitalsigns.respiratory>", "");
            fullTextControl.Replace("<mrvitalsigns.OxygenSaturation>", "");

            fullTextControl.Replace("<mrvitalsigns.temperature>", "");
            fullTextControl.Replace("<mrvitalsigns.tempmethod>", "");
            fullTextControl.Replace("<mrvitalsigns.bmi>", "");
            fullTextControl.Replace("<mrvitalsigns.bsa>", "");
            fullTextControl.Replace("<mrvitalsigns.height>", "");
            fullTextControl.Replace("<mrvitalsigns.weight>", "");
            fullTextControl.Replace("<mrvitalsigns.bfpercentage>", "");
            fullTextControl.Replace("<mrvitalsigns.head>", "");
            fullTextControl.Replace("<mrvitalsigns.headcircumference>", "");

            fullTextControl.Replace("<mrvitalsigns.waist>", "");
            fullTextControl.Replace("<mrvitalsigns.waistcircumference>", "");
            fullTextControl.Replace("<mrvitalsigns.ph>", "");


        }

        /// <summary>
        /// Blanks thirteen implant tokens for each side, MRRightImplant and MRLeftImplant, without
        /// reading any data.
        /// </summary>
        public void CleanMRImplant(FullTextControl fullTextControl)
        {
            fullTextControl.Replace("<MRRightImplant.Date>", "");
            fullTextControl.Replace("<MRRightImplant.Surgeon>", "");
            fullTextControl.Replace("<MRRightImplant.Side>", "");
            fullTextControl.Replace("<MRRightImplant.Manufacturer>", "");
            fullTextControl.Replace("<MRRightImplant.Product>", "");
            fullTextControl.Replace("<MRRightImplant.Volume>", "");
            fullTextControl.Replace("<MRRightImplant.Style>", "");
            fullTextControl.Replace("<MRRightImplant.CatalogNumber>", "");
            fullTextControl.Replace("<MRRightImplant.LotNumber>", "");
            fullTextControl.Replace("<MRRightImplant.Serialnumber>", "");
            fullTextControl.Replace("<MRRightImplant.Implanted>", "");
            fullTextControl.Replace("<MRRightImplant.FillVolume>", "");
            fullTextControl.Replace("<MRRightImplant.Comment>", "");

            fullTextControl.Replace("<MRLeftImplant.Date>", "");
            fullTextControl.Replace("<MRLeftImplant.Surgeon>", "");
            fullTextControl.Replace("<MRLeftImplant.Side>", "");
            fullTextControl.Replace("<MRLeftImplant.Manufacturer>", "");
            fullTextControl.Replace("<MRLeftImplant.Product>", "");
            fullTextControl.Replace("<MRLeftImplant.Volume>", "");
            fullTextControl.Replace("<MRLeftImplant.Style>", "");
            fullTextControl.Replace("<MRLeftImplant.CatalogNumber>", "");
            fullTextControl.Replace("<MRLeftImplant.LotNumber>", "");
            fullTextControl.Replace("<MRLeftImplant.Serialnumber>", "");
            fullTextControl.Replace("<MRLeftImplant.Implanted>", "");
            fullTextControl.Replace("<MRLeftImplant.FillVolume>", "");
            fullTextControl.Replace("<MRLeftImplant.Comment>", "");
        }


        #region Supplements


        /// <summary>
        /// Gets all current supplements for patient
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public string GetCurrentSupplements(DataTable dataTable, DataSet dataSet)
        {
            // dataTable must not be null here. The separator is ", " unless the line-break setting
            // for category 1, object id 33 is on, in which case each supplement starts on a new
            // line.
            string strSupplements = "";
            string strSeparator = ", ";

            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId(1, 33))
            {
                strSeparator = "\n";
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                if (strSupplements.Length > 0)
                {
                    strSupplements += strSeparator;
                }

                // GetSupplement turns template newlines into spaces, so with the line-break
                // setting each entry's template text sits on its own line.
                strSupplements += (GetSupplement(dataRow, dataSet));
            }

            return strSupplements;
        }

        /// <summary>
        /// Fills the Supplement tokens from template category 1, object id 33, the same id whose
        /// line-break setting GetCurrentSupplements reads. Returns the text plus a space, or "" for
        /// a null row or empty template. Unlike the other builders, tokens left unfilled are not
        /// blanked here.
        /// </summary>
        public string GetSupplement(DataRow dataRow, DataSet dataSet)
        {

            if (dataRow != null)
            {

                string strText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId(1, 33).Replace("\n", " ");
                if (!string.IsNullOrEmpty(strText))
                {
                    strText = ReplaceString(strText, "<Supplement.Name>", Convert.ToString(dataRow["Description"]));
                    // EntryDate must hold a date, since Convert.ToDateTime rejects DBNull.
                    strText = ReplaceString(strText, "<Supplement.Date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));
                    strText = ReplaceString(strText, "<Supplement.Brand>", Convert.ToString(dataRow["Brand"]));
                    strText = ReplaceString(strText, "<Supplement.Instructions>", Convert.ToString(dataRow["Instructions"]));

                    return strText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Returns a display age on OnDate: whole years when at least one, otherwise months,
        /// otherwise days, and "" when DOB is after OnDate. Because months always falls between 0
        /// and 11, one of the branches below always returns once DOB &lt;= OnDate.
        /// </summary>
        public static string Age(DateTime DOB, DateTime OnDate)
        {
            if (DOB <= OnDate)
            {
                int dobMonth = DOB.Month;
                int nowMonth = OnDate.Month;
                int dobYear = DOB.Year;
                int nowYear = OnDate.Year;

                // Years count one less when OnDate falls before the birthday in its year: DOB in
                // June and OnDate in May give nowYear - dobYear - 1.
                double years = (nowMonth > dobMonth || (nowMonth == dobMonth && OnDate.Day >= DOB.Day)) ? (nowYear - dobYear) : ((nowYear - dobYear) - 1);

                // Months past the last birthday month, with the year wrap. DOB in October and
                // OnDate in March, with OnDate.Day after DOB.Day, gives (3 - 10 + 12) % 12 = 5.
                double months = (nowMonth - dobMonth + 12 - (OnDate.Day < DOB.Day ? 1 : 0)) % 12;


                double dayCount = 0;
                // The try guards the DaysInMonth calls; if anything in it throws, dayCount keeps
                // its value of 0 and an age is still returned.
                try
                {
                    // The day remainder is only worked out when the day differs;
                    // otherwise dayCount stays 0.
                    if (OnDate.Day != DOB.Day)
                    {
                        // A matching day of month leaves dayCount at 0.
                        if (OnDate.Day > DOB.Day)
                        {
                            dayCount = OnDate.Day - DOB.Day;
                        }
                        else if (OnDate.Month == 1)
                        {
                            // When OnDate.Day comes before DOB.Day, the days borrow the length of
                            // the month before OnDate; in January that is December of the prior
                            // year, since Month + 11 is 12.
                            dayCount = (DateTime.DaysInMonth(OnDate.Year - 1, OnDate.Month + 11)) - DOB.Day + OnDate.Day;
                        }
                        else
                        {
                            // Example: DOB.Day 20 and OnDate on day 5 of March in a non-leap year
                            // give 28 - 20 + 5 = 13 days.
                            dayCount = (DateTime.DaysInMonth(OnDate.Year, OnDate.Month - 1)) - DOB.Day + OnDate.Day;
                        }
                    }
                }
                catch (Exception)
                {


                }

                // years is 0 or more here, and exactly 1 gets the singular "1 yr"; 2 gives "2
                // yrs".
                if (years > 1)
                {
                    return years.ToString() + " yrs";
                }
                else if (years == 1)
                {
                    return "1 yr";
                }
                else if (months > 1)
                {
                    return months.ToString() + " months";
                }
                else if (months == 1)
                {
                    // Only the one-month case adds days, giving text such as "1 months and 13
                    // days". Two or more months show months alone, and under one month shows days
                    // alone.
                    return months.ToString() + " months and " + dayCount.ToString() + " days";
                }
                else if (months == 0)
                {
                    return dayCount.ToString() + " days";
                }
            }
            return "";
        }

        /// <summary>
        /// Whole years on OnDate with the same birthday rule as Age, but without its DOB &lt;=
        /// OnDate check. A DOB after OnDate therefore gives a negative count, e.g. -1 for a DOB
        /// exactly one year later.
        /// </summary>
        public static string AgeYears(DateTime DOB, DateTime OnDate)
        {
            int dobMonth = DOB.Month;
            int nowMonth = OnDate.Month;
            int dobYear = DOB.Year;
            int nowYear = OnDate.Year;

            double years = (nowMonth > dobMonth || (nowMonth == dobMonth && OnDate.Day >= DOB.Day)) ? (nowYear - dobYear) : ((nowYear - dobYear) - 1);
            return years.ToString() ?? "";
        }

        /// <summary>
        /// Fits the image into a 172 by 124 canvas and pastes it at the cursor through insertImage,
        /// then disposes the resized bitmap. insertImage hands the editor a new Bitmap made from
        /// it, not t itself.
        /// </summary>
        public void insertPatientFace(System.Drawing.Image img, FullTextControl fullTextControl)
        {
            var t = ResizeImage(img, 172, 124);
            insertImage(t, fullTextControl);
            t.Dispose();
        }

        /// <summary>
        /// Returns a new width by height bitmap with a white background and the image centred on
        /// it, scaled down with its aspect ratio kept. Images that already fit are drawn at their
        /// own size, centred, and never enlarged.
        /// </summary>
        public static Image ResizeImage(Image image, int width, int height)
        {
            int maxWidth = width;
            int maxHeight = height;

            if (image.Height > maxHeight || image.Width > maxWidth)
            {
                // ratioX is the height ratio and ratioY the width ratio, and the smaller one
                // governs. Example: a 344 wide, 124 high image in a 172 by 124 box gives ratioX 1
                // and ratioY 0.5, so the height becomes 62 and the width stays 172.
                double ratioX = (double)maxHeight / image.Height;
                double ratioY = (double)maxWidth / image.Width;
                if (ratioY < ratioX)
                {
                    maxHeight = (int)(image.Height * ratioY);
                }
                else
                {
                    maxWidth = (int)(image.Width * ratioX);
                }

                // Clamped to at least 1 pixel so a very thin image still gets a drawable
                // rectangle; a 2000 wide, 1 high image would otherwise get height 0.
                if (maxHeight <= 0)
                    maxHeight = 1;
                if (maxWidth <= 0)
                    maxWidth = 1;

            }
            else
            {
                maxHeight = image.Height;
                maxWidth = image.Width;
            }
            var destImage = new Bitmap(width, height);

            var graphics = Graphics.FromImage(destImage);
            graphics.Clear(Color.White); // White background
            // Centring offsets use integer division; in the 172 by 62 example the image is drawn
            // at x 0, y 31.
            graphics.DrawImage(image, new Rectangle((width - maxWidth) / 2, (height - maxHeight) / 2, maxWidth, maxHeight));

            return destImage;
        }

        /// <summary>
        /// Pastes img as a picture at the current editor cursor and sets point size 10. It then
        /// moves the cursor to one position past where it was before the paste.
        /// </summary>
        public void insertImage(System.Drawing.Image img, FullTextControl fullTextControl)
        {
            int cursor_pos = 0;
            int cursor_len = -1;

            // cursor_pos receives the current position, which is kept and used after the paste;
            // cursor_len starts at -1 and is passed by ref.
            fullTextControl.tern1.GetTerCursorPos(out cursor_pos, ref cursor_len);

            // The editor receives a new Bitmap built from img rather than img itself.
            var i2 = new System.Drawing.Bitmap(img);
            fullTextControl.tern1.TerPastePicture(null, i2, 0, 2, true);
            fullTextControl.tern1.SetTerPointSize(10, true);
            fullTextControl.tern1.SetTerCursorPos(cursor_pos + 1, -1, true);

        }
        #endregion

        #region Insert Link

        /// <summary>
        /// Returns the ReferringDoctorId of every row whose Relationship equals strRelationship. A
        /// null or empty table gives an empty list, and a DBNull id makes Convert.ToInt32 throw.
        /// </summary>
        private List<int> GetReferringsDoctorIds(DataTable dataTable, string strRelationship)
        {
            List<int> rids = new List<int>();

            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    DataRow[] rows;

                    // Single quotes are doubled for the DataTable.Select filter syntax, so
                    // Mother's becomes 'Mother''s'; a null relationship is matched as an empty
                    // string.
                    rows = dataTable.Select(string.Format("Relationship = '{0}'", (strRelationship ?? string.Empty).Replace("'", "''")));

                    foreach (DataRow dataRow in rows)
                    {
                        rids.Add(Convert.ToInt32(dataRow["ReferringDoctorId"]));
                    }

                }
            }

            return rids;
        }

        /// <summary>
        /// Puts a hyperlink showing strUrlLabel and pointing at strUrl in place of every occurrence
        /// of strLinkField in the document. When either the label or the URL is empty nothing
        /// changes and the fields stay.
        /// </summary>
        private void insertHyperlink(string strLinkField, string strUrlLabel, string strUrl, FullTextControl fullTextControl)
        {
            if (strUrlLabel != "" && strUrl != "")
            {
                // Searching starts from the top of the document, and the cursor is put back at the
                // top after the loop.
                fullTextControl.tern1.SetTerCursorPos(0, -1, false);
                int pos = -1;

                // Each pass finds the next occurrence and gets its position, or -1 when none
                // remain, which ends the loop.
                while ((pos = fullTextControl.tern1.TerSearchReplace2(strLinkField, "", 2, 0, -1)) != -1)
                {
                    // The link is inserted just after the field text. The field's own range, pos
                    // to pos + length - 1, is then replaced with an empty string, so the next
                    // search does not find the same field again.
                    fullTextControl.tern1.SetTerCursorPos(pos + strLinkField.Length, -1, false);
                    fullTextControl.tern1.TerInsertHyperlink(strUrlLabel, strUrl, -1, false);
                    fullTextControl.tern1.TerSearchReplace2(strLinkField, "", 4, pos, pos + strLinkField.Length - 1);

                }
                fullTextControl.tern1.SetTerCursorPos(0, -1, false);
            }
        }

        #endregion
    }
}
