/*
 * Builds the clinical text blocks that fill data-point placeholders in a document. The single-row
 * getters each fetch one snippet template from Client.Snippets, replace its <tag> placeholders
 * with values from DataRow columns, and return the filled text plus a trailing space, or an empty
 * string when the row is null or the template is empty. The list builders repeat that for each row
 * and join the pieces with newlines or a configured separator, and the injectable builders first
 * group rows by distinct Item id so each id becomes a numbered treatment. GetStringNonZero and
 * GetStringNonZeroCM render missing or zero values as "---". The injectable image routine writes
 * into a FullTextControl in two passes: it inserts numbered image placeholders first and only then
 * swaps each one for its image.
 */
using System;
using System.Collections.Immutable;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using NodaTime;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Returns one filled chief-complaint template per row, with "\n" between rows. Returns an
        /// empty string when the template is empty or the table is null or has no rows.
        /// </summary>
        public string GetClinicalChiefComplaintsString(DataTable dataTable)
        {
            // The same template text is reused for every row. Each copy is appended to the
            // accumulated output and then filled.
            string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.ChiefComplaint);
            string strData = "";

            // The table is checked for null and for rows before it is read. strTemplate is not
            // null-checked; its length is read directly.
            if (strTemplate.Length > 0 && dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The newline goes only between entries. For example, with two rows the output
                    // is "entry1\nentry2", with no leading or trailing break.
                    if (strData.Length > 0)
                    {
                        strData += "\n";
                    }

                    // The template is appended before the replacements, so each Replace below runs
                    // over the whole accumulated string. Earlier rows have already had their
                    // placeholders substituted, so only the newly appended copy still holds them.
                    strData += strTemplate;

                    // Each placeholder is replaced only when the accumulated text contains it.
                    // Templates that omit a tag never read the matching column.
                    if (strData.Contains("<ChiefComplaint.Date>"))
                    {
                        // The date goes through GetDateFormat, while the other fields are inserted
                        // as Convert.ToString of the column value.
                        strData = strData.Replace("<ChiefComplaint.Date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.Date>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.ChiefComplaint>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.ChiefComplaint>", Convert.ToString(dataRow["Complaint"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.ChiefComplaint>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.Comments>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.Comments>", Convert.ToString(dataRow["Comments"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.Comments>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.Size>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.Size>", Convert.ToString(dataRow["Size"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.Size>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.Location>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.Location>", Convert.ToString(dataRow["Location"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.Location>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.PathologyDate>"))
                    {
                        // The three pathology fields read lower-case column names: pathologydate,
                        // pathologytype and pathologycomments. The date is inserted as raw text
                        // and is not passed through GetDateFormat.
                        strData = strData.Replace("<ChiefComplaint.PathologyDate>", Convert.ToString(dataRow["pathologydate"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.PathologyDate>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.PathologyType>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.PathologyType>", Convert.ToString(dataRow["pathologytype"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.PathologyType>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.PathologyComments>"))
                    {
                        strData = strData.Replace("<ChiefComplaint.PathologyComments>", Convert.ToString(dataRow["pathologycomments"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.PathologyComments>", string.Empty);
                    }

                    if (strData.Contains("<ChiefComplaint.PathologySite>"))
                    {
                        // The PathologySite tag is filled from the "Site" column.
                        strData = strData.Replace("<ChiefComplaint.PathologySite>", Convert.ToString(dataRow["Site"]));
                    }
                    else
                    {
                        strData.Replace("<ChiefComplaint.PathologySite>", string.Empty);
                    }
                }
            }

            // The result is an empty string when the guard above fails, and otherwise the joined
            // entries.
            return strData;
        }

        /// <summary>
        /// Concatenates GetProduct output for every row and follows each with " \n". Because
        /// GetProduct adds its own trailing space, each line ends with two spaces before the break.
        /// The table is read without a null check.
        /// </summary>
        private string GetCurrentProducts(DataTable dataTable, DataSet dataSet)
        {
            string strData = "";
            foreach (DataRow dataRow in dataTable.Rows)
            {
                strData += GetProduct(dataRow, dataSet);
                strData += " \n";
            }
            return strData;
        }

        /// <summary>
        /// Joins GetProduct output for every row with a separator chosen by the ProductsInventory
        /// snippet's insert-line-break setting. When the setting is on, the separator is a blank
        /// line ("\n\n"); otherwise it is ", ".
        /// </summary>
        private string GetHistoryProducts(DataTable dataTable, DataSet dataSet)
        {
            string strData = "";
            string strSeparator = ", ";
            if (Client.Snippets.GetInsertLineBreakByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.ProductsInventory))
            {
                strSeparator = "\n\n";
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The separator goes only between entries. For example, with rows A, B and C and
                // the comma setting, the result is "A , B , C ", where each space before a comma
                // comes from GetProduct's trailing space.
                if (strData.Length > 0)
                {
                    strData += strSeparator;
                }
                strData += GetProduct(dataRow, dataSet);
            }
            return strData;
        }
        /// <summary>
        /// Fills the ProductsInventory template from one product row. It returns "" when the row is
        /// null or the template is null or empty. The DataSet parameter is not read here.
        /// </summary>
        public string GetProduct(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.ProductsInventory);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    // DateUsed uses ToShortDateString rather than GetDateFormat, so it follows the
                    // current culture's short date pattern.
                    strTemplate = this.ReplaceString(strTemplate, "<product.dateused>", Convert.ToDateTime(dataRow["DateUsed"]).ToShortDateString());
                    strTemplate = this.ReplaceString(strTemplate, "<product.quantity>", Convert.ToString(dataRow["Qty"]));
                    strTemplate = this.ReplaceString(strTemplate, "<product.manufacturer>", Convert.ToString(dataRow["RecipientOrganization"]));
                    strTemplate = this.ReplaceString(strTemplate, "<product.product>", Convert.ToString(dataRow["ProductName"]));
                    strTemplate = this.ReplaceString(strTemplate, "<product.style>", Convert.ToString(dataRow["Style"]));
                    // The format string has separate positive and negative sections, each with a
                    // thousands separator and two decimals. For example, 1234.5 gives "1,234.50"
                    // and -1234.5 gives "-1,234.50".
                    strTemplate = this.ReplaceString(strTemplate, "<product.cost>", Convert.ToDouble(dataRow["Cost"]).ToString("#,##0.00;-#,##0.00"));
                    strTemplate = this.ReplaceString(strTemplate, "<product.lotnumber>", Convert.ToString(dataRow["LotNumber"]));
                    strTemplate = this.ReplaceString(strTemplate, "<product.serialnumber>", Convert.ToString(dataRow["SerialNumber"]));
                    // The trailing space keeps this entry apart from whatever text the caller
                    // places next to it.
                    return strTemplate + " ";
                }
            }

            return "";
        }
        /// <summary>
        /// Fills the Appointment template from one appointment row and adds the facility details
        /// from the DataSet. It returns "" when the row is null or the template is empty.
        /// </summary>
        public string GetAppointment(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.Appointment);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    // apptdate is used three times: as a formatted date, as a short time, and as a
                    // word date.
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.date>", GetDateFormat(Convert.ToDateTime(dataRow["apptdate"])));
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.time>", Convert.ToDateTime(dataRow["apptdate"]).ToShortTimeString());
                    // apptduration is converted to an int and passed to GetDuration for display.
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.duration>", GetDuration(Convert.ToInt32(dataRow["apptduration"])));
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.provider>", Convert.ToString(dataRow["provider"]));
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.reason>", Convert.ToString(dataRow["reason"]));
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.comments>", Convert.ToString(dataRow["comments"]));
                    // The "MMMM d, yyyy" pattern writes the full month name, the day without a
                    // leading zero, and a four-digit year.
                    strTemplate = this.ReplaceString(strTemplate, "<appointment.worddate>", Convert.ToDateTime(dataRow["apptdate"]).ToString("MMMM d, yyyy"));

                    // The facility row is looked up in the DataSet by the table name
                    // "PatientAppointmentsFacilityName". It is the same for every appointment and
                    // does not depend on the appointment row.
                    DataRow drFacility = dataSet.FirstOrDefaultByTableName("PatientAppointmentsFacilityName");

                    // When no facility row is found, all seven facility placeholders are replaced
                    // with empty text instead of values.
                    if (drFacility != null)
                    {
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Name>", Convert.ToString(drFacility["Name"]));
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Address>", Convert.ToString(drFacility["address"]));
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.City>", Convert.ToString(drFacility["city"]));
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.State>", Convert.ToString(drFacility["state"]));
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Zip>", Convert.ToString(drFacility["zip"]));
                        // Phone and fax are read as strings and passed through GetPhoneFromString
                        // for display.
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Phone>", GetPhoneFromString(Convert.ToString(drFacility["phone"])));
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Fax>", GetPhoneFromString(Convert.ToString(drFacility["fax"])));
                    }
                    else
                    {
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Name>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Address>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.City>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.State>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Zip>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Phone>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<Facility.Fax>", "");
                    }

                    return strTemplate + " ";
                }
            }

            return "";
        }
        /// <summary>
        /// Fills the ProblemList template from one problem row. Problems whose text is "none
        /// indicated" get only the problem and date tags filled; the detail tags are left blank.
        /// </summary>
        public string GetProblem(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.ProblemList);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    var strData = string.Empty;
                    // The problem text is kept in strData so the "none indicated" test below can
                    // read it.
                    strData = Convert.ToString(dataRow["Problem"]);

                    strTemplate = this.ReplaceString(strTemplate, "<problem.problem>", strData);
                    // <problem.date> is filled from EntryDate in both branches.
                    strTemplate = this.ReplaceString(strTemplate, "<problem.date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));

                    // The test ignores case and surrounding whitespace, so " None Indicated " also
                    // takes the blank-details branch.
                    if (strData.ToLower().Trim() != "none indicated")
                    {
                        // The start date is filled from the same EntryDate column as
                        // <problem.date>.
                        strTemplate = this.ReplaceString(strTemplate, "<problem.startdate>", GetDateFormat(Convert.ToDateTime((dataRow["EntryDate"]))));

                        // An EndDate year of 1900 or earlier counts as no end date and is written
                        // as empty text.
                        if (Convert.ToDateTime(dataRow["EndDate"]).Year <= 1900)
                        {
                            strTemplate = this.ReplaceString(strTemplate, "<problem.enddate>", "");
                        }
                        else
                        {
                            strTemplate = this.ReplaceString(strTemplate, "<problem.enddate>", GetDateFormat(Convert.ToDateTime(dataRow["EndDate"])));
                        }

                        strTemplate = this.ReplaceString(strTemplate, "<problem.comments>", Convert.ToString(dataRow["Comments"]));
                        // ActiveProblem is converted to bool and rendered through
                        // CreateBoolString.
                        strTemplate = this.ReplaceString(strTemplate, "<problem.active>", CreateBoolString(Convert.ToBoolean(dataRow["ActiveProblem"])));

                        // An injury date is written only when its year is after 1901; otherwise
                        // the placeholder is replaced with empty text.
                        if (Convert.ToDateTime(dataRow["InjuryDate"]).Year > 1901)
                        {
                            strTemplate = this.ReplaceString(strTemplate, "<problem.injurydate>", GetDateFormat(Convert.ToDateTime((dataRow["InjuryDate"]))));
                        }
                        else
                        {
                            strTemplate = this.ReplaceString(strTemplate, "<problem.injurydate>", "");
                        }

                        strTemplate = this.ReplaceString(strTemplate, "<problem.claimnumber>", Convert.ToString(dataRow["ClaimNumber"]));
                        strTemplate = this.ReplaceString(strTemplate, "<problem.claimdescription>", Convert.ToString(dataRow["ClaimDescription"]));
                    }
                    else
                    {
                        // The placeholders are blanked here, so a "none indicated" entry reads
                        // none of the detail columns.
                        strTemplate = this.ReplaceString(strTemplate, "<problem.startdate>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.enddate>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.comments>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.active>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.injurydate>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.claimnumber>", "");
                        strTemplate = this.ReplaceString(strTemplate, "<problem.claimdescription>", "");
                    }

                    // After either branch, the same seven detail placeholders are passed to
                    // ReplaceString with empty text once more, before the result is returned.
                    strTemplate = this.ReplaceString(strTemplate, "<problem.startdate>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.enddate>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.comments>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.active>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.injurydate>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.claimnumber>", "");
                    strTemplate = this.ReplaceString(strTemplate, "<problem.claimdescription>", "");

                    return strTemplate + " ";
                }
            }

            return "";
        }
        /// <summary>
        /// Fills the VitalSigns template from one row. Numeric readings pass through
        /// GetStringNonZero, so a zero reading shows as "---".
        /// </summary>
        public string GetVitalSigns(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.VitalSigns);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // Date and time both come from entrydate; the time uses the current culture's
                    // short time pattern.
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.time>", Convert.ToDateTime(dataRow["entrydate"]).ToShortTimeString());
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.skintype>", Convert.ToString(dataRow["skintype"]));

                    // Only the exact culture code "en-AU" selects metric output from the heightcm
                    // and weightkg columns. Every other code reads height and weight in imperial
                    // columns.
                    if (CultureCode == "en-AU")
                    {
                        // Metric height is truncated to a whole number. For example, 172 in
                        // heightcm becomes "172 cms".
                        strTemplate = this.ReplaceString(strTemplate, "<VitalSigns.Height>", Convert.ToInt32(dataRow["heightcm"]).ToString() + " cms");
                        strTemplate = this.ReplaceString(strTemplate, "<VitalSigns.Weight>", Convert.ToDouble(dataRow["weightkg"]).ToString() + " kgs");
                    }
                    else
                    {
                        // Height is stored in inches and split into feet and inches with integer
                        // division and remainder. For example, 70 becomes 70/12 = 5 and 70%12 =
                        // 10, giving 5' 10".
                        strTemplate = this.ReplaceString(strTemplate, "<VitalSigns.Height>", (Convert.ToInt32(dataRow["height"]) / 12).ToString() + "' " + (Convert.ToInt32(dataRow["height"]) % 12).ToString() + "\"");
                        strTemplate = this.ReplaceString(strTemplate, "<VitalSigns.Weight>", Convert.ToDouble(dataRow["weight"]).ToString() + " lbs");
                    }
                    // Each side is checked for zero separately. For example, 120 systolic and 0
                    // diastolic gives "120/---".
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.bloodpressure>", GetStringNonZero(Convert.ToInt32(dataRow["bpsystolic"]).ToString()) + "/" + GetStringNonZero(Convert.ToInt32(dataRow["bpdiastolic"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.pulse>", GetStringNonZero(Convert.ToInt32(dataRow["pulse"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.respiratory>", GetStringNonZero(Convert.ToInt32(dataRow["respiratory"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.OxygenSaturation>", GetStringNonZero(Convert.ToDouble(dataRow["OSPercent"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.temperature>", GetStringNonZero(Convert.ToDouble(dataRow["temp"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.tempmethod>", Convert.ToString(dataRow["tempmethod"]));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.bmi>", GetStringNonZero(Convert.ToDouble(dataRow["bmi"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.bsa>", GetStringNonZero(Convert.ToDouble(dataRow["bsa"]).ToString()));
                    // Both spellings, hemoglobin and hemoglobine, are filled from the single
                    // Hemoglobine column, so a template can use either one.
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.hemoglobin>", GetStringNonZero(Convert.ToDouble(dataRow["Hemoglobine"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.hemoglobine>", GetStringNonZero(Convert.ToDouble(dataRow["Hemoglobine"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.bfpercentage>", GetStringNonZero(Convert.ToDouble(dataRow["BFPercent"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.headcircumference>", GetStringNonZero(Convert.ToDouble(dataRow["head"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.waistcircumference>", GetStringNonZero(Convert.ToDouble(dataRow["waist"]).ToString()));
                    strTemplate = this.ReplaceString(strTemplate, "<vitalsigns.ph>", GetStringNonZero(Convert.ToDouble(dataRow["ph"]).ToString()));

                    return strTemplate + " ";
                }
            }

            return "";
        }

        /// <summary>
        /// Returns "---" for null, empty, or the exact string "0", and returns every other value
        /// unchanged. Only that exact text counts as zero: "0.00" or "0.0" passes through as
        /// written.
        /// </summary>
        private string GetStringNonZero(string strValue)
        {
            if (strValue == null || strValue.Length == 0 || strValue.CompareTo("0") == 0)
            {
                return "---";
            }
            return strValue;

        }

        /// <summary>
        /// Uses the same zero test as GetStringNonZero but adds " cm" to real values. For example,
        /// "42" becomes "42 cm" and "0" becomes "---" with no unit.
        /// </summary>
        public string GetStringNonZeroCM(string strValue)
        {
            if (strValue == null || strValue.Length == 0 || strValue.CompareTo("0") == 0)
            {
                return "---";
            }
            return strValue + " cm";

        }

        /// <summary>
        /// Renders injectable rows grouped by distinct Item id. When more than one id is present,
        /// each group gets a "TREATMENT #n" header. It returns "" when the template is empty or no
        /// rows produced output.
        /// </summary>
        public string GetInjectableData(DataTable dataTable, DataSet dataSet)
        {
            string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.Injectables);

            if (!string.IsNullOrEmpty(strTemplate))
            {
                string strData = "";
                string strDataTemp = "";
                if (dataTable != null && dataTable.Rows.Count > 0)
                {

                    // Distinct keeps the ids in the order they first appear, so treatment numbers
                    // follow row order. For example, Item values 7, 7 and 3 give #1 for id 7 and
                    // #2 for id 3.
                    var strInjectableId = dataTable.AsEnumerable().Select(r =>
                    {
                        return Convert.ToInt32(r["Item"]);
                    }).Distinct().ToList();

                    for (int i = 0; i < strInjectableId.Count; i++)
                    {

                        // With a single distinct id, no header is written and the rows are listed
                        // directly.
                        if (strInjectableId.Count > 1)
                        {
                            strDataTemp += string.Format("\nTREATMENT #{0}\n", i + 1);
                        }

                        // DataTable.Select filters with an expression built from the integer id,
                        // such as "Item = 7", so each group holds only that id's rows, in table
                        // order.
                        foreach (DataRow dataRow in dataTable.Select(string.Format("Item = {0}",strInjectableId[i])))
                        {
                            // Each row starts from a fresh copy of the unfilled template, so
                            // values from earlier rows do not carry over.
                            strData = strTemplate;
                            strData = this.ReplaceString(strData, "<injectable.date>", GetDateFormat(Convert.ToDateTime(dataRow["EntryDate"])));
                            strData = this.ReplaceString(strData, "<injectable.injectable>", Convert.ToString(dataRow["Injectable"]));
                            strData = this.ReplaceString(strData, "<injectable.lotnumber>", Convert.ToString(dataRow["LotNumber"]));
                            // ExpirationDate uses ToShortDateString, while EntryDate goes through
                            // GetDateFormat.
                            strData = this.ReplaceString(strData, "<injectable.expirationdate>", Convert.ToDateTime(dataRow["ExpirationDate"]).ToShortDateString());
                            strData = this.ReplaceString(strData, "<injectable.dilution>", Convert.ToString(dataRow["Dilution"]));
                            strData = this.ReplaceString(strData, "<injectable.site>", Convert.ToString(dataRow["Site"]));
                            // Units goes through GetStringNonZero, so an empty or exact "0" value
                            // shows as "---".
                            strData = this.ReplaceString(strData, "<injectable.units>", GetStringNonZero(Convert.ToString(dataRow["Units"])));
                            strData = this.ReplaceString(strData, "<injectable.comment>", Convert.ToString(dataRow["Comments"]));
                            // TotalUnits uses the same two-decimal, thousands-separated format as
                            // product cost.
                            strData = this.ReplaceString(strData, "<injectable.totalunits>", Convert.ToDouble(dataRow["TotalUnits"]).ToString("#,##0.00;-#,##0.00"));

                            strDataTemp += strData + " \n";
                        }
                    }
                }

                // When the table is null or empty, strDataTemp stays empty and the method falls
                // through to return "".
                if (strDataTemp.Length > 0)
                {
                    return strDataTemp;
                }
            }

            return "";
        }

        /// <summary>
        /// Replaces the &lt;datapoint.mrinjectableimage&gt; placeholder in the control. The detail
        /// table takes priority: one image per distinct Item id is inserted when it has rows.
        /// Otherwise the first Item of the id table supplies a single image. With neither, the
        /// placeholder is cleared.
        /// </summary>
        private void GetInjectableImage(DataTable dataTable, DataTable dataTableInjectableId, FullTextControl fullTextControl)
        {

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                var strInjectableId = dataTable.AsEnumerable().Select(r =>
                {
                    return Convert.ToInt32(r["Item"]);
                }).Distinct().ToList();


                // Builds one numbered placeholder per id, with the same "TREATMENT #n" headers as
                // GetInjectableData when there are several ids, so text and images line up by
                // number.
                string strData = "";
                for (int i = 0; i < strInjectableId.Count; i++)
                {

                    if (strInjectableId.Count > 1)
                    {
                        strData += string.Format("\nTREATMENT #{0}\n", i + 1);
                    }

                    strData += string.Format("<injectable.mrinjectableimage{0}> \n\n", i + 1);
                    
                }

                // The numbered placeholders must be in the document before the loop below runs
                // ReplaceImage on them. Reversing these two steps would leave no targets to
                // replace.
                fullTextControl.ReplaceReturn("<datapoint.mrinjectableimage>", strData);

                for (int i = 0; i < strInjectableId.Count; i++)
                {
                    // Numbering is i + 1, matching the placeholders written above. For example,
                    // the second distinct id fills <injectable.mrinjectableimage2>.
                    fullTextControl.ReplaceImage(string.Format("<injectable.mrinjectableimage{0}>", i + 1), GetInjectableImage(strInjectableId[i]));

                }

                // The early return stops the id-table fallback from running once the detail table
                // has produced images.
                return;
            }

            if (dataTableInjectableId != null && dataTableInjectableId.Rows.Count > 0)
            {
                // Only the first row's Item is used. Any further rows in this table are not shown.
                var nInjectableId = Convert.ToInt32(dataTableInjectableId.Rows.FirstOrDefault()["Item"]);
                fullTextControl.ReplaceImage("<datapoint.mrinjectableimage>", GetInjectableImage(nInjectableId));
                return;
            }

            // Reached only when both tables are null or empty. The placeholder is replaced with
            // empty text.
            fullTextControl.ReplaceReturn("<datapoint.mrinjectableimage>", "");
        }

        /// <summary>
        /// Fetches the stored image for one injectable record from Client.ClinicalInjectables by
        /// its id.
        /// </summary>
        private Image GetInjectableImage(int nClinicalInjectableId)
        {
            return Client.ClinicalInjectables.GetImage(nClinicalInjectableId);
        }

        /// <summary>
        /// Builds the laser procedure header from the row and then appends one LaserAreas entry per
        /// area row. Each entry is followed by a space. It returns "" when the procedure row is
        /// null or the procedure template is empty.
        /// </summary>
        public string GetLaserTreatmentData(DataRow dataRow, DataTable dataTable, DataSet dataSet)
        {
            string strDataTemp = "";
            string strData = "";

            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.LaserProcedures);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.technician>", Convert.ToString(dataRow["tech"]));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.treatmenttype>", Convert.ToString(dataRow["treatmenttype"]));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.tattoos>", Convert.ToString(dataRow["tattoos"]));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.permmakeup>", Convert.ToString(dataRow["permmakeup"]));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.eyewearworn>", Convert.ToString(dataRow["cosmeticsremoved"]));
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.photostaken>", Convert.ToString(dataRow["photostaken"]));
                    // Skin type and its level are combined as "type - level".
                    strTemplate = this.ReplaceString(strTemplate, "<lasertreatment.skintype>", Convert.ToString(dataRow["skintype"]) + " - " + Convert.ToString(dataRow["skintypelevel"]));

                    // The filled header is saved before strTemplate is reused for the area
                    // template. Area entries are appended after it.
                    strDataTemp = strTemplate;
                    strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.LaserAreas);

                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow2 in dataTable.Rows)
                        {
                            strData = strTemplate;
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.area>", Convert.ToString(dataRow2["area"]));
                            // The "#" and "/" in these tag names are part of the placeholder text
                            // itself.
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.treatment#>", Convert.ToString(dataRow2["treatmentnumber"]));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.j/cm2>", Convert.ToString(dataRow2["jcm2"]));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.msec>", GetStringNonZero(Convert.ToString(dataRow2["msec"])));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.htz>", GetStringNonZero(Convert.ToString(dataRow2["htz"])));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.spots>", GetStringNonZero(Convert.ToString(dataRow2["spots"])));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.spotsize>", GetStringNonZero(Convert.ToString(dataRow2["spotsize"])));
                            // The pulses tag is filled from the "pulse" column of the area row.
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.pulses>", GetStringNonZero(Convert.ToString(dataRow2["pulse"])));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.eyewearworn>", Convert.ToString(dataRow2["eyewearworn"]));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.erythema>", Convert.ToString(dataRow2["erythema"]));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.discomfortlevel>", Convert.ToString(dataRow2["discomfortlevel"]));
                            // complications is converted to bool and rendered through
                            // CreateBoolString.
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.complications>", CreateBoolString(Convert.ToBoolean(dataRow2["complications"])));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.comments>", Convert.ToString(dataRow2["comments"]));
                            strData = this.ReplaceString(strData, "<lasertreatmentarea.followup>", Convert.ToString(dataRow2["followup"]));

                            strDataTemp += strData + " ";
                        }
                    }

                    // strDataTemp already holds the filled header, so this returns the header even
                    // when there are no area rows.
                    if (strDataTemp.Length > 0)
                    {
                        return strDataTemp;
                    }
                }
            }

            return "";
        }
        /// <summary>
        /// Returns the stored image for the row's Item id from Client.ClinicalLaserTreatments, or
        /// null when no row is given.
        /// </summary>
        private Image GetLaserTreatmentImage(DataRow dataRow)
        {
            if (dataRow != null)
            {
                return Client.ClinicalLaserTreatments.GetImage(Convert.ToInt32(dataRow["Item"]));
            }
            return null;
        }
        /// <summary>
        /// Fills the PreOpMeasurements template from one measurement row. The same values are
        /// supplied under both the "pre-oplipo." and "pre-op." tag prefixes, so a template written
        /// with either prefix is filled.
        /// </summary>
        public string GetPreOpLipoMeasurement(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                string strTemplate = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.PreOpMeasurements);

                if (!string.IsNullOrEmpty(strTemplate))
                {
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // Length measurements go through GetStringNonZeroCM, so a real value gets "
                    // cm" and a zero shows as "---" with no unit.
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.lowerabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.waist>", GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.upperabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.epigastric>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.umbilical>", GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.rightthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.leftthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.rightknee>", GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.leftknee>", GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.rightarm>", GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.leftarm>", GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                    // Weight uses GetStringNonZero, so it is shown without a unit.
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.weight>", GetStringNonZero(Convert.ToString(dataRow["weight"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.breast>", GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.chest>", GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.hip>", GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.leftcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.rightcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.leftankle>", GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.rightankle>", GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.comments>", Convert.ToString(dataRow["comments"]));
                    // The "%" is added after the zero check, so a zero percentage shows as "---%"
                    // and 25 shows as "25%".
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.percentoffat>", GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                    strTemplate = this.ReplaceString(strTemplate, "<pre-oplipo.percentofwater>", GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

                    // This second block repeats the same column mapping under the shorter
                    // "pre-op." prefix.
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.lowerabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.waist>", GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.upperabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.epigastric>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.umbilical>", GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.rightthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.leftthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.rightknee>", GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.leftknee>", GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.rightarm>", GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.leftarm>", GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.weight>", GetStringNonZero(Convert.ToString(dataRow["weight"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.breast>", GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.chest>", GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.hip>", GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.leftcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.rightcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.leftankle>", GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.rightankle>", GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.comments>", Convert.ToString(dataRow["comments"]));
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.percentoffat>", GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                    strTemplate = this.ReplaceString(strTemplate, "<pre-op.percentofwater>", GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

                    // The trailing space keeps this block apart from adjacent text, as with the
                    // other single-row getters.
                    return strTemplate + " ";
                }
            }

            return "";
        }
    }
}
